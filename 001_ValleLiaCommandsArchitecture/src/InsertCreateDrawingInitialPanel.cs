/*
 * A settings page that keeps a symbol size and a standard scale and hosts an embedded
 * InsertCreateSettingPanel bound to an InsertCreateSettings object. ImportSettings reads both
 * values and the settings object from the database settings, then builds the embedded panel.
 * ExportSettings writes the two values back, has the panel copy its controls into the settings
 * object, and saves that object. ImportSettings must run before ExportSettings, because export
 * relies on the panel and settings object that import creates. The button opens a drop-down scale
 * dialog, which can change only the standard scale.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Architecture
{
    public partial class InsertCreateDrawingInitialPanel : UserControl, ILocalSettingsPanel
    {
        ILocalSettingsDialog parentDialog = null;

        InsertCreateSettingPanel panel = null;
        InsertCreateSettings insertSettings;
        double standardScale;
        StandardScaleDialog dlgStyle = null;

        public InsertCreateDrawingInitialPanel()
        {
            InitializeComponent();
        }

        public double SymbolSize
        {
            get
            {
                // Negative input is clamped on read, so -2.5 in the box comes back as 0.0; the
                // setter stores values unclamped.
                var v = textBoxWithHeadlineSize.ValueDouble;
                if (v < 0.0)
                {
                    v = 0.0;
                }

                return v;
            }
            set
            {
                textBoxWithHeadlineSize.ValueDouble = value;
            }
        }

        public double StandardScale
        {
            get
            {
                return standardScale;
            }
            set
            {
                standardScale = value;
            }
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.SymbolSize = data.DatabaseSettings.GetDouble("CmdPanel.Architecture.InsertCreatePanel.Size", 4.0);
            // When the key is absent, the default -1.0 is kept as it is.
            this.StandardScale = data.DatabaseSettings.GetDouble("CmdPanel.Architecture.InsertCreatePanel.StandardScale", -1.0);

            // A new settings object is made on each import and filled from the same database
            // settings, so the panel built next shows the stored values.
            this.insertSettings = new InsertCreateSettings();
            this.insertSettings.Load(data.DatabaseSettings);

            CreatePanel();
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            {
                string key = "CmdPanel.Architecture.InsertCreatePanel.Size";
                data.DatabaseSettings.set_Double(key, this.SymbolSize);
            }
            {
                string key = "CmdPanel.Architecture.InsertCreatePanel.StandardScale";
                data.DatabaseSettings.set_Double(key, this.StandardScale);
            }
            // The controls must be copied into insertSettings before Save, or edits made in the
            // panel would not be written.
            this.panel.ControlToSetting();
            this.panel.PanelClosed();
            this.insertSettings.Save(data.DatabaseSettings);
        }

        /// <param name="dialog">呼び元dialog</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            this.parentDialog = dialog;
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        private void CreatePanel()
        {
            try
            {
                // Make panel

                string key = "Commands.Architecture.InsertCreateDrawingInitialPanel";
                // Removes the panel added by an earlier import; this works only while the key
                // matches the Name set below, so repeated imports do not stack panels.
                this.panel1.Controls.RemoveByKey(key);
                this.panel = new InsertCreateSettingPanel(this.insertSettings, false);
                if (this.panel != null)
                {
                    this.panel.Name = "Commands.Architecture.InsertCreateDrawingInitialPanel";
                    this.panel.Dock = DockStyle.Fill;
                    this.panel.AutoScroll = true;
                    this.panel.Visible = true;
                    // The host is sized to the new panel before it is added and docked to fill it.
                    this.panel1.Size = this.panel.Size;
                    this.panel1.Controls.Add(this.panel);
                }
            }
            catch (Exception ex)
            {
                string name = "Commands.Architecture.InsertCreateDrawingInitialPanel";
                // On failure a message is shown and the panel reference is cleared.
                ValleLia.Application.MessageBox.Show(string.Format("Page panel {0} could not make.\n({1})", name, ex.Message));
                this.panel = null;
            }
        }

        private void buttonEtc_Click(object sender, EventArgs e)
        {
            /* 1.ドロップダウン用の空ウィンドウを生成します */
            this.dlgStyle = new StandardScaleDialog();

            /* 2.表示位置を取得します */
            Size size = dlgStyle.Size;
            // The button bounds are converted to screen coordinates, because the drop-down dialog
            // is placed in screen space.
            Rectangle controlBounds = this.RectangleToScreen(this.buttonEtc.Bounds);
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(controlBounds, size);

            /* 3.ドロップダウンを表示します */
            this.dlgStyle.Bounds = bounds;

            this.dlgStyle.StandardScale = this.StandardScale;
            // The symbol size is passed as text for display only; just the scale is read back.
            this.dlgStyle.SymbolSize = this.SymbolSize.ToString();

            if (ModalDialog.Show(this.dlgStyle) == DialogResult.OK)
            {
                // The scale is taken only when the dialog returns OK; any other result leaves it
                // unchanged.
                this.StandardScale = this.dlgStyle.StandardScale;
            }
            this.dlgStyle = null;
        }
    }
}
#pragma warning restore 1591
