using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Ribbon panel of the fabricate number delete command: which numbering data is deleted
    /// (other parts, pipe groups, single pipes; any of them). A change raises ModeChanged. A
    /// context copy (InitContextPanel) writes its changes back to the ribbon panel, whose event
    /// the command handles.
    /// </summary>
    public class YFabricateNumberDeletePanel : UserControl, ICommandChildPanel
    {
        private const string ParameterKey = "Cmd.Drawing.YFabricateNumberDeletePanel.";

        public event EventHandler ModeChanged;

        private GroupBox groupBox;
        private CheckBox otherCheckBox;
        private CheckBox pipeGroupCheckBox;
        private CheckBox pipeSingleCheckBox;

        /// <summary>
        /// The ribbon panel this context copy writes back to (null on the ribbon panel itself).
        /// </summary>
        private YFabricateNumberDeletePanel contextRibbon = null;

        public YFabricateNumberDeletePanel()
        {
            this.SuspendLayout();
            this.groupBox = new GroupBox();
            this.groupBox.Text = "内容";
            this.groupBox.SetBounds(3, 0, 200, 88);
            this.otherCheckBox = NewCheckBox("部材", 18);
            this.pipeGroupCheckBox = NewCheckBox("配管（グループ）", 40);
            this.pipeSingleCheckBox = NewCheckBox("配管（単品）", 62);
            this.otherCheckBox.Checked = true;
            this.Controls.Add(this.groupBox);
            this.Name = "YFabricateNumberDeletePanel";
            this.Text = "削除する加工情報";
            this.Size = new System.Drawing.Size(206, 92);
            this.ResumeLayout(false);
            DpiHelper.SetupDefaultFont(this);
        }

        private CheckBox NewCheckBox(string text, int top)
        {
            var checkBox = new CheckBox();
            checkBox.Text = text;
            checkBox.SetBounds(10, top, 180, 20);
            checkBox.CheckedChanged += CheckBox_CheckedChanged;
            this.groupBox.Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>Numbering data of parts other than pipes is deleted.</summary>
        public bool OtherChecked
        {
            get { return this.otherCheckBox.Checked; }
            set { this.otherCheckBox.Checked = value; }
        }

        /// <summary>Pipe group numbering data is deleted.</summary>
        public bool PipeGroupChecked
        {
            get { return this.pipeGroupCheckBox.Checked; }
            set { this.pipeGroupCheckBox.Checked = value; }
        }

        /// <summary>Single pipe numbering data is deleted.</summary>
        public bool PipeSingleChecked
        {
            get { return this.pipeSingleCheckBox.Checked; }
            set { this.pipeSingleCheckBox.Checked = value; }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.OtherChecked = this.OtherChecked;
                this.contextRibbon.PipeGroupChecked = this.PipeGroupChecked;
                this.contextRibbon.PipeSingleChecked = this.PipeSingleChecked;
                return;
            }
            ModeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Copies the ribbon panel's checks; later changes here go back to it.
        /// </summary>
        public void InitContextPanel(YFabricateNumberDeletePanel control)
        {
            this.OtherChecked = control.OtherChecked;
            this.PipeGroupChecked = control.PipeGroupChecked;
            this.PipeSingleChecked = control.PipeSingleChecked;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            this.OtherChecked = Parameters.GetBoolean(ParameterKey + "Other", true);
            this.PipeGroupChecked = Parameters.GetBoolean(ParameterKey + "PipeGroup", false);
            this.PipeSingleChecked = Parameters.GetBoolean(ParameterKey + "PipeSingle", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean(ParameterKey + "Other", this.OtherChecked);
            Parameters.set_Boolean(ParameterKey + "PipeGroup", this.PipeGroupChecked);
            Parameters.set_Boolean(ParameterKey + "PipeSingle", this.PipeSingleChecked);
        }
    }
}
