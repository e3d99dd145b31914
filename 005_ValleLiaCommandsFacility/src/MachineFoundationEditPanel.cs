/*
 * Panel of four radio buttons that selects the foundation edit mode. It raises PanelChanged
 * whenever any button's checked state changes, and remembers the last mode in a static field
 * through UpdateParameters and AcquireParameters.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public class MachineFoundationEditPanel : UserControl, ICommandChildPanel
    {
        public enum MachineFoundationEditType
        {
            MoveLine = 0,
            AddPoint = 1,
            DeletePoint = 2,
            MovePoint = 3,
        }

        private FlatRadioButton radioButtonMoveLine;
        private FlatRadioButton radioButtonMove;
        private FlatRadioButton radioButtonDelete;
        private FlatRadioButton radioButtonAdd;
        private Container components;

        /// <summary>
        /// Static, so the saved mode is shared by every panel instance and survives from one
        /// command run to the next.
        /// </summary>
        static private MachineFoundationEditType type;

        /// <summary>
        /// If building the controls throws, the partly built control is disposed and the exception
        /// rethrown.
        /// </summary>
        public MachineFoundationEditPanel()
        {
            try
            {
                InitializeComponent();
                // DPI対応
                DpiHelper.SetupDefaultFont(this);

                this.Text = "編集方法";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public event EventHandler PanelChanged;


        /// <summary>
        /// Restores the mode saved by UpdateParameters; before any save this is the enum default,
        /// MoveLine.
        /// </summary>
        public virtual void AcquireParameters()
        {
            EditType = type;
        }

        public virtual void UpdateParameters()
        {
            type = EditType;
        }

        /// <summary>
        /// The mode lives only in the radio buttons; setting it checks the matching button.
        /// </summary>
        public MachineFoundationEditType EditType
        {
            set
            {
                switch (value)
                {
                    case MachineFoundationEditType.MoveLine:
                        radioButtonMoveLine.Checked = true;
                        break;
                    case MachineFoundationEditType.AddPoint:
                        radioButtonAdd.Checked = true;
                        break;
                    case MachineFoundationEditType.DeletePoint:
                        radioButtonDelete.Checked = true;
                        break;
                    case MachineFoundationEditType.MovePoint:
                        radioButtonMove.Checked = true;
                        break;
                }
            }
            get
            {
                if (radioButtonMoveLine.Checked)
                    return MachineFoundationEditType.MoveLine;
                if (radioButtonAdd.Checked)
                    return MachineFoundationEditType.AddPoint;
                if (radioButtonDelete.Checked)
                    return MachineFoundationEditType.DeletePoint;
                // Falls back to MovePoint when none of the other three buttons is checked.
                return MachineFoundationEditType.MovePoint;
            }
        }


        private void RadioButtonMoveLine_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }


        private void RadioButtonAdd_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }


        private void RadioButtonMove_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }


        private void RadioButtonDelete_CheckedChanged(object sender, EventArgs e)
        {
            this.PanelChanged?.Invoke(this, e);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// MoveLine starts checked, so a new panel begins in edge-move mode until AcquireParameters
        /// sets the mode.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MachineFoundationEditPanel));
            this.radioButtonMoveLine = new FlatRadioButton();
            this.radioButtonMove = new FlatRadioButton();
            this.radioButtonDelete = new FlatRadioButton();
            this.radioButtonAdd = new FlatRadioButton();
            this.SuspendLayout();
            // radioButtonMoveLine
            resources.ApplyResources(this.radioButtonMoveLine, "radioButtonMoveLine");
            this.radioButtonMoveLine.ButtonImageKey = "Cmd.Architecture.FloorEdit.MoveLine";
            this.radioButtonMoveLine.Checked = true;
            this.radioButtonMoveLine.LargeImage = true;
            this.radioButtonMoveLine.Name = "radioButtonMoveLine";
            this.radioButtonMoveLine.ShowImage = true;
            this.radioButtonMoveLine.TabStop = true;
            this.radioButtonMoveLine.Vertical = true;
            this.radioButtonMoveLine.CheckedChanged += new EventHandler(this.RadioButtonMoveLine_CheckedChanged);
            // radioButtonMove
            resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.ButtonImageKey = "Cmd.Architecture.FloorEdit.MovePoint";
            this.radioButtonMove.LargeImage = true;
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.ShowImage = true;
            this.radioButtonMove.Vertical = true;
            this.radioButtonMove.CheckedChanged += new EventHandler(this.RadioButtonMove_CheckedChanged);
            // radioButtonDelete
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.ButtonImageKey = "Cmd.Architecture.FloorEdit.DeletePoint";
            this.radioButtonDelete.LargeImage = true;
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.ShowImage = true;
            this.radioButtonDelete.Vertical = true;
            this.radioButtonDelete.CheckedChanged += new EventHandler(this.RadioButtonDelete_CheckedChanged);
            // radioButtonAdd
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.ButtonImageKey = "Cmd.Architecture.FloorEdit.AddPoint";
            this.radioButtonAdd.LargeImage = true;
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.ShowImage = true;
            this.radioButtonAdd.Vertical = true;
            this.radioButtonAdd.CheckedChanged += new EventHandler(this.RadioButtonAdd_CheckedChanged);
            // MachineFoundationEditPanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonMoveLine);
            this.Controls.Add(this.radioButtonMove);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonAdd);
            this.Name = "MachineFoundationEditPanel";
            this.ResumeLayout(false);
        }

    }
}
