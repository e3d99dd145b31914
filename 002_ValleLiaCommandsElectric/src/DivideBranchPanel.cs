/*
 * A settings panel for choosing how a branch is divided. It offers two modes as image radio
 * buttons, branch or connector, plus two check box options. AcquireParameters loads the three
 * settings from the shared Parameters store and UpdateParameters writes them back under the same
 * keys. Every control change raises ParamChanged with null event data. A mode change also
 * re-evaluates which check boxes can be edited.
 */
namespace ValleLia.Commands.Electric
{
    using static ValleLia.Application;
    using System;
    using System.Windows.Forms;

    public class DivideBranchPanel : UserControl, ICommandChildPanel
    {
        private CheckBox reverseCheckBox;
        private CheckBox straddleEndOfUseCheckBox;
        private ValleLia.Forms.Controls.FlatRadioButton connectorRadioButton;
        private System.ComponentModel.Container components;
        private ValleLia.Forms.Controls.FlatRadioButton branchRadioButton;

        public event EventHandler ParamChanged;

        public DivideBranchPanel()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            base.Text = "Method";
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager as2 = new System.ComponentModel.ComponentResourceManager(typeof(DivideBranchPanel));
            this.reverseCheckBox = new CheckBox();
            this.straddleEndOfUseCheckBox = new CheckBox();
            this.connectorRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.branchRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            base.SuspendLayout();
            as2.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
            this.reverseCheckBox.Name = "reverseCheckBox";
            this.reverseCheckBox.UseVisualStyleBackColor = true;
            this.reverseCheckBox.CheckedChanged += new EventHandler(this.ReverseCheckBox_CheckedChanged);
            as2.ApplyResources(this.straddleEndOfUseCheckBox, "straddleEndOfUseCheckBox");
            this.straddleEndOfUseCheckBox.Name = "straddleEndOfUseCheckBox";
            this.straddleEndOfUseCheckBox.UseVisualStyleBackColor = true;
            this.straddleEndOfUseCheckBox.CheckedChanged += new EventHandler(this.StraddleEndOfUseCheckBox_CheckedChanged);
            as2.ApplyResources(this.connectorRadioButton, "connectorRadioButton");
            this.connectorRadioButton.ButtonImageKey = "Cmd.Electric.DivideBranch.Connector";
            this.connectorRadioButton.LargeImage = true;
            this.connectorRadioButton.Name = "connectorRadioButton";
            this.connectorRadioButton.ShowImage = true;
            this.connectorRadioButton.Vertical = true;
            this.connectorRadioButton.CheckedChanged += new EventHandler(this.ConnectorRadioButton_CheckedChanged);
            as2.ApplyResources(this.branchRadioButton, "branchRadioButton");
            this.branchRadioButton.ButtonImageKey = "Cmd.Electric.DivideBranch.Branch";
            this.branchRadioButton.Checked = true;
            this.branchRadioButton.LargeImage = true;
            this.branchRadioButton.Name = "branchRadioButton";
            this.branchRadioButton.ShowImage = true;
            this.branchRadioButton.TabStop = true;
            this.branchRadioButton.Vertical = true;
            this.branchRadioButton.CheckedChanged += new EventHandler(this.BranchRadioButton_CheckedChanged);
            as2.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.branchRadioButton);
            base.Controls.Add(this.connectorRadioButton);
            base.Controls.Add(this.straddleEndOfUseCheckBox);
            base.Controls.Add(this.reverseCheckBox);
            base.Name = "DivideBranchPanel";
            base.ResumeLayout(false);
        }

        public virtual void AcquireParameters()
        {
            // With no stored values, the panel opens in branch mode, not reversed, with
            // straddle-end-of-use on.
            this.IsConnectorMode = Parameters.GetBoolean("Cmd.Electric.DivideBranchPanel.IsConnectorMode", false);
            this.IsReverse = Parameters.GetBoolean("Cmd.Electric.DivideBranchPanel.IsReverse", false);
            this.IsStraddleEndOfUse = Parameters.GetBoolean("Cmd.Electric.DivideBranchPanel.IsStraddleEndOfUse", true);
            // Refreshes the enabled state directly, so the check boxes match the loaded mode
            // whether or not a change event fired.
            this.SetControlEnabled();
        }

        private void ConnectorRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ParamChanged?.Invoke(this, null);
            this.SetControlEnabled();
        }

        private void BranchRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ParamChanged?.Invoke(this, null);
            this.SetControlEnabled();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void ReverseCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Check box changes only notify listeners, because these options do not affect which
            // controls are enabled.
            this.ParamChanged?.Invoke(this, null);
        }

        private void SetControlEnabled()
        {
            // The reverse and straddle options can be edited only in branch mode. In connector
            // mode they keep their values, and UpdateParameters still saves them.
            this.reverseCheckBox.Enabled = this.branchRadioButton.Checked;
            this.straddleEndOfUseCheckBox.Enabled = this.branchRadioButton.Checked;
        }

        private void StraddleEndOfUseCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ParamChanged?.Invoke(this, null);
        }

        public virtual void UpdateParameters()
        {
            // These keys must match the ones read in AcquireParameters, or saved settings will not
            // be reloaded.
            Parameters.set_Boolean("Cmd.Electric.DivideBranchPanel.IsConnectorMode", this.IsConnectorMode);
            Parameters.set_Boolean("Cmd.Electric.DivideBranchPanel.IsReverse", this.IsReverse);
            Parameters.set_Boolean("Cmd.Electric.DivideBranchPanel.IsStraddleEndOfUse", this.IsStraddleEndOfUse);
        }

        public bool IsConnectorMode
        {
            get => 
                this.connectorRadioButton.Checked;
            set
            {
                // Both buttons are set explicitly, so exactly one mode is checked after any
                // assignment.
                this.connectorRadioButton.Checked = value;
                this.branchRadioButton.Checked = !value;
            }
        }

        public bool IsReverse
        {
            get => 
                this.reverseCheckBox.Checked;
            set => 
                this.reverseCheckBox.Checked = value;
        }

        public bool IsStraddleEndOfUse
        {
            get => 
                this.straddleEndOfUseCheckBox.Checked;
            set => 
                this.straddleEndOfUseCheckBox.Checked = value;
        }
    }
}
