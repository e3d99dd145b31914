/*
 * A settings panel that lets the user pick a preview mode from three radio buttons, switch
 * bounding box display on or off, and choose between a primitive or an entity bounding box.
 * AcquireParameters loads the three values from the application parameter store and
 * UpdateParameters writes them back under the same keys, so they round-trip between uses. Checked
 * changes on the panel's buttons and checkbox are passed on through the single RadioChanged event,
 * keeping the original control as sender.
 */
using System;

using static ValleLia.Application;

namespace ValleLia.Commands.General {
    public partial class PreviewEntityInfoPanel : System.Windows.Forms.UserControl, ICommandChildPanel {
        public enum PreviewModes {
            Default,
            CEQ,
            Revit,
        }

        public event System.EventHandler RadioChanged;

        /// <summary>
        /// The handler is copied to a local first so that a subscriber removing itself between the
        /// null check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_RadioChanged(object value0, System.EventArgs value1) {
            System.EventHandler handler = this.RadioChanged;
            if (handler != null) {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// If no mode button is checked, the getter falls back to Default.
        /// </summary>
        public PreviewModes PreviewMode {
            get {
                if (this.defaultRadioButton.Checked == true) {
                    return PreviewModes.Default;
                } else if (this.ceqRadioButton.Checked == true) {
                    return PreviewModes.CEQ;
                } else if (this.revitRadioButton.Checked == true) {
                    return PreviewModes.Revit;
                } else {
                    return PreviewModes.Default;
                }
            }
            // All three buttons are cleared first, so a value outside the enum, such as
            // (PreviewModes)5, leaves none checked and the getter then reports Default. Each clear
            // can raise RadioChanged.
            set {
                this.defaultRadioButton.Checked = false;
                this.ceqRadioButton.Checked = false;
                this.revitRadioButton.Checked = false;
                switch (value) {
                case PreviewModes.Default:
                    this.defaultRadioButton.Checked = true;
                    break;
                case PreviewModes.CEQ:
                    this.ceqRadioButton.Checked = true;
                    break;
                case PreviewModes.Revit:
                    this.revitRadioButton.Checked = true;
                    break;
                }
            }
        }

        public bool EnabledBoundingBox {
            get {
                return this.boundingBoxCheckBox.Checked;
            }
            set {
                this.boundingBoxCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// The setter writes both buttons so exactly one of the pair stays checked; the getter
        /// reads only the primitive one.
        /// </summary>
        public bool IsPrimitiveBoundingBox {
            get {
                return this.primitiveBoundingBoxRadioButton.Checked;
            }
            set {
                this.primitiveBoundingBoxRadioButton.Checked = value;
                this.entityBoundingBoxRadioButton.Checked = !value;
            }
        }

        public PreviewEntityInfoPanel() {
            // この呼び出しはデザイナで必要です。
            this.InitializeComponent();

            // InitializeComponent 呼び出しの後に初期化を追加します。
            DpiHelper.SetupDefaultFont(this);

            this.Text = "情報の種別";
        }

        public virtual void AcquireParameters() {
            string key;

            key = "CmdPanel.General.PreviewEntityInfoPanel.PreviewMode";
            this.PreviewMode = ValleLia.Application.Parameters.GetEnum<PreviewModes>(key, PreviewModes.Default);

            key = "CmdPanel.General.PreviewEntityInfoPanel.EnabledBoundingBox";
            this.EnabledBoundingBox = ValleLia.Application.Parameters.GetBoolean(key, false);

            key = "CmdPanel.General.PreviewEntityInfoPanel.IsPrimitiveBoundingBox";
            // A missing key gives false, which selects the entity bounding box.
            this.IsPrimitiveBoundingBox = ValleLia.Application.Parameters.GetBoolean(key, false);

            // Called explicitly because setting the checkbox to the value it already holds raises
            // no CheckedChanged, which would leave the enabled state unsynced.
            this.UpdateControl();
        }

        public virtual void UpdateParameters() {
            string key;

            key = "CmdPanel.General.PreviewEntityInfoPanel.PreviewMode";
            ValleLia.Application.Parameters.SetValue(key, this.PreviewMode);

            key = "CmdPanel.General.PreviewEntityInfoPanel.EnabledBoundingBox";
            ValleLia.Application.Parameters.SetValue(key, this.EnabledBoundingBox);

            key = "CmdPanel.General.PreviewEntityInfoPanel.IsPrimitiveBoundingBox";
            ValleLia.Application.Parameters.SetValue(key, this.IsPrimitiveBoundingBox);
        }

        /// <summary>
        /// The bounding box kind buttons are usable only while the checkbox is checked.
        /// </summary>
        private void UpdateControl() {
            this.entityBoundingBoxRadioButton.Enabled = this.boundingBoxCheckBox.Checked;
            this.primitiveBoundingBoxRadioButton.Enabled = this.boundingBoxCheckBox.Checked;
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e) {
            this.raise_RadioChanged(sender, e);
        }

        private void BoundingBoxCheckBox_CheckedChanged(object sender, EventArgs e) {
            // The enabled state is updated before listeners are notified, so they see it already
            // matching the checkbox.
            this.UpdateControl();
            this.raise_RadioChanged(sender, e);
        }

        private void BoundingBoxRadioButton_CheckedChanged(object sender, EventArgs e) {
            this.raise_RadioChanged(sender, e);
        }
    }
}
