/*
 * Edits the auto hidden line options kept in local settings: a timeout value and a separate
 * settings object for the around view. Import reads both, the button lets the user change the
 * around-view object through a dialog, and export writes both back while telling the caller
 * whether the around view needs redrawing. Export and the button rely on an earlier import, since
 * aroundViewSettings is only created there.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionAutoHiddenLineGeneralPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        private AutoHiddenLineSettings settings;
        private AutoHiddenLineSettings aroundViewSettings;

        public OptionAutoHiddenLineGeneralPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "自動隠線";
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // A missing key reads as 2.0.
            timeTextBox.ValueDouble = data.LocalSettings.GetDouble("AutoHiddenLine.TimeoutTime", 2.0);
            aroundViewSettings = new AutoHiddenLineSettings();
            // Defaults are applied first and Load runs afterwards, so stored values are read onto
            // an object that already holds the around-view defaults.
            aroundViewSettings.SetDefaultForAroundView();
            aroundViewSettings.Load(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            data.LocalSettings.set_Double("AutoHiddenLine.TimeoutTime", timeTextBox.ValueDouble);
            var prevsettings = new AutoHiddenLineSettings();
            // The stored values are read before the Save below overwrites them, so the comparison
            // sees what was kept before this export.
            prevsettings.Load(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
            if (!prevsettings.IsEqual(aroundViewSettings))
            {
                // Raised only when the values differ; an unchanged export leaves the flag as it
                // was.
                status.AroundViewDrawingUpdate = true;
            }
            aroundViewSettings.Save(data.LocalSettings, "AutoHiddenLine.AroundViewSettings.");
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

        private void AroundViewSettingButton_Click(object sender, EventArgs e)
        {
            var dialog = new AutoHiddenLineSettingsDialog();
            dialog.SetSettings(aroundViewSettings, true);
            // Only an OK result replaces the working copy; cancelling keeps the previous
            // around-view settings.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                aroundViewSettings = dialog.GetSettings();
            }
        }
    }
}
