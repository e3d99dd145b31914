/*
 * A panel with two buttons, one for changing the support type and one for steel reselection. Each
 * click is forwarded as its own public event, with the panel as sender. ButtonEnabled turns both
 * buttons on or off together and can only be set. The constructor sets the caption and font after
 * the designer layout.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Holds no state beyond its controls; the handlers subscribed to its two events do the actual
    /// work.
    /// </summary>
    public class SupportEditPartsPanel : UserControl
    {
        //-------------------------------------------------------------------------
        // member var
        //-------------------------------------------------------------------------

        #region Field

        private ValleLia.Forms.Controls.FlatButton changeSupportFlatButton;
        private ValleLia.Forms.Controls.FlatButton steelReselectionFlatButton;
        private System.ComponentModel.Container components;

        #endregion Field

        //-------------------------------------------------------------------------
        // constructor
        //-------------------------------------------------------------------------
        /// <summary>
        /// Create Panel
        /// </summary>
        public SupportEditPartsPanel()
        {
            // If building the controls throws, the panel is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();

                // Assigned after InitializeComponent, so this caption replaces any text the
                // resources set.
                this.Text = "支持部材";
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        //-------------------------------------------------------------------------
        // destructor
        //-------------------------------------------------------------------------
        // リソースをクリーンアップする
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //-------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportEditPartsPanel));
            this.changeSupportFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.steelReselectionFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // changeSupportFlatButton
            // 
            resources.ApplyResources(this.changeSupportFlatButton, "changeSupportFlatButton");
            this.changeSupportFlatButton.FlatStyle = false;
            this.changeSupportFlatButton.Name = "changeSupportFlatButton";
            this.changeSupportFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.RightMiddle;
            this.changeSupportFlatButton.ButtonClick += new System.EventHandler(this.ChangeSupportFlatButton_ButtonClick);
            // 
            // steelReselectionFlatButton
            // 
            resources.ApplyResources(this.steelReselectionFlatButton, "steelReselectionFlatButton");
            this.steelReselectionFlatButton.ClipText = true;
            this.steelReselectionFlatButton.FlatStyle = false;
            this.steelReselectionFlatButton.Name = "steelReselectionFlatButton";
            this.steelReselectionFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.RightMiddle;
            this.steelReselectionFlatButton.ButtonClick += new System.EventHandler(this.SteelReselectionFlatButton_ButtonClick);
            // 
            // SupportEditPartsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.steelReselectionFlatButton);
            this.Controls.Add(this.changeSupportFlatButton);
            this.Name = "SupportEditPartsPanel";
            this.ResumeLayout(false);

        }
        #endregion

        //-------------------------------------------------------------------------
        // event handler
        //-------------------------------------------------------------------------

        #region Event

        // 支持部材種別変更
        public event EventHandler SupportEditPartsPanelChangeSupportFlatButtonClick;
        protected void raise_SupportEditPartsPanelChangeSupportFlatButtonClick(object value0, EventArgs value1)
        {
            // With no subscribers, raising does nothing.
            if (SupportEditPartsPanelChangeSupportFlatButtonClick != null) SupportEditPartsPanelChangeSupportFlatButtonClick(value0, value1);
        }

        // 形鋼選定
        public event EventHandler SupportEditPartsPanelSteelReselectionFlatButtonClick;
        protected void raise_SupportEditPartsPanelSteelReselectionFlatButtonClick(object value0, EventArgs value1)
        {
            if (SupportEditPartsPanelSteelReselectionFlatButtonClick != null) SupportEditPartsPanelSteelReselectionFlatButtonClick(value0, value1);
        }

        //-------------------------------------------------------------------------
        // property
        //-------------------------------------------------------------------------
        public bool ButtonEnabled
        {
            // There is no getter, so callers cannot read the state back; one value drives both
            // buttons.
            set
            {
                this.changeSupportFlatButton.Enabled = value;
                this.steelReselectionFlatButton.Enabled = value;
            }
        }

        #endregion Event

        private void ChangeSupportFlatButton_ButtonClick(object sender, EventArgs e)
        {
            // The panel, not the button, is passed as sender; subscribers tell the two actions
            // apart by which event fired.
            this.raise_SupportEditPartsPanelChangeSupportFlatButtonClick(this, e);
        }
        private void SteelReselectionFlatButton_ButtonClick(object sender, EventArgs e)
        {
            // Forwards the steel reselection click in the same way, with the panel as sender.
            this.raise_SupportEditPartsPanelSteelReselectionFlatButtonClick(this, e);
        }
    }
}
