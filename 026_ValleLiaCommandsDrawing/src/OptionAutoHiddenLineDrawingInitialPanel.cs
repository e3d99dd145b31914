/*
 * Edits the auto hidden line options kept in the drawing database settings: a checkbox for whether
 * the feature is on by default, and a settings object changed through a separate dialog. Either
 * import method fills both from a provider, the settings button can replace the object while the
 * panel is open, and the matching export method writes both back under the same keys. The settings
 * field stays null until an import runs, so an export or a button click has to come after one.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionAutoHiddenLineDrawingInitialPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey, IDrawingExpressionPanel
    {
        /// <summary>
        /// Working copy of the detailed options, kept between import, dialog edits and export.
        /// </summary>
        private AutoHiddenLineSettings settings;

        public OptionAutoHiddenLineDrawingInitialPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "自動隠線";
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // A missing key reads as true, so the feature starts enabled.
            autoHiddenCheckBox.Checked = data.DatabaseSettings.GetBoolean("AutoHiddenLine.Default", true);
            settings = new AutoHiddenLineSettings();
            settings.Load(data.DatabaseSettings, "AutoHiddenLine.Settings.");
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            data.DatabaseSettings.set_Boolean("AutoHiddenLine.Default", autoHiddenCheckBox.Checked);
            settings.Save(data.DatabaseSettings, "AutoHiddenLine.Settings.");
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }

        public virtual void ImportDatabaseSettings(SettingsProvider data)
        {
            autoHiddenCheckBox.Checked = data.GetBoolean("AutoHiddenLine.Default", true);
            // A fresh object is created on each import, so edits made before a re-import are
            // dropped.
            settings = new AutoHiddenLineSettings();
            settings.Load(data, "AutoHiddenLine.Settings.");
        }

        public virtual void ExportDatabaseSettings(SettingsProvider data, ref bool drawingUpdateFlag)
        {
            // Set to true unconditionally, even when nothing changed, so this panel always reports
            // that the drawing needs updating.
            drawingUpdateFlag = true;
            data.set_Boolean("AutoHiddenLine.Default", autoHiddenCheckBox.Checked);
            settings.Save(data, "AutoHiddenLine.Settings.");
        }

        private void SettingButton_Click(object sender, EventArgs e)
        {
            var dialog = new AutoHiddenLineSettingsDialog();
            dialog.SetSettings(settings, false);
            // Only an OK result replaces the working copy; cancelling keeps the previous settings.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                settings = dialog.GetSettings();
            }
        }
    }
}
