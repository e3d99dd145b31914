/*
 * Lets the user set a distance, a make-into-one flag and five pairwise combination switches, and
 * keeps them in application Settings between uses. OnShown loads the three settings keys into the
 * controls and registers the form with FormManager as a drop-down; OnClosed unregisters it and
 * writes the controls back under the same keys. The five check boxes travel as one UInt16 bit
 * mask, so the bit order used in OnShown and in OnClosed must stay the same. Pressing Escape
 * closes the form, which runs the same save path.
 */
namespace ValleLia.Commands.Common
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using CheckBox = System.Windows.Forms.CheckBox;
    using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
    using Message = System.Windows.Forms.Message;

    public class CompositeDrawingCombinationDlg : Form
    {
        private GroupBox groupBox1;
        private CheckBox checkBoxRouteToMachine;
        private CheckBox checkBoxJointToMachine;
        private CheckBox checkBoxJointToJoint;
        private CheckBox checkBoxRouteToJoint;
        private CheckBox checkBoxRouteToRoute;
        private CheckBox checkBoxMakeIntoOne;
        private TextBoxWithHeadline textBoxWithHeadlineDistance;
        private Container components;
        private HelpIcon helpIcon;

        public CompositeDrawingCombinationDlg()
        {
            // Stays false if InitializeComponent or font setup throws, so the finally block
            // disposes the half-built form before the exception propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Runs after InitializeComponent, so it replaces the None border style set there.
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                DpiHelper.SetupDefaultFont(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CompositeDrawingCombinationDlg));
            this.groupBox1 = new GroupBox();
            this.checkBoxRouteToMachine = new CheckBox();
            this.checkBoxJointToMachine = new CheckBox();
            this.checkBoxJointToJoint = new CheckBox();
            this.checkBoxRouteToJoint = new CheckBox();
            this.checkBoxRouteToRoute = new CheckBox();
            this.checkBoxMakeIntoOne = new CheckBox();
            this.textBoxWithHeadlineDistance = new TextBoxWithHeadline();
            this.helpIcon = new HelpIcon();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBoxRouteToMachine);
            this.groupBox1.Controls.Add(this.checkBoxJointToMachine);
            this.groupBox1.Controls.Add(this.checkBoxJointToJoint);
            this.groupBox1.Controls.Add(this.checkBoxRouteToJoint);
            this.groupBox1.Controls.Add(this.checkBoxRouteToRoute);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.checkBoxRouteToMachine, "checkBoxRouteToMachine");
            this.checkBoxRouteToMachine.Checked = true;
            this.checkBoxRouteToMachine.CheckState = CheckState.Checked;
            this.checkBoxRouteToMachine.Name = "checkBoxRouteToMachine";
            this.checkBoxRouteToMachine.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBoxJointToMachine, "checkBoxJointToMachine");
            this.checkBoxJointToMachine.Checked = true;
            this.checkBoxJointToMachine.CheckState = CheckState.Checked;
            this.checkBoxJointToMachine.Name = "checkBoxJointToMachine";
            this.checkBoxJointToMachine.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBoxJointToJoint, "checkBoxJointToJoint");
            this.checkBoxJointToJoint.Checked = true;
            this.checkBoxJointToJoint.CheckState = CheckState.Checked;
            this.checkBoxJointToJoint.Name = "checkBoxJointToJoint";
            this.checkBoxJointToJoint.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBoxRouteToJoint, "checkBoxRouteToJoint");
            this.checkBoxRouteToJoint.Checked = true;
            this.checkBoxRouteToJoint.CheckState = CheckState.Checked;
            this.checkBoxRouteToJoint.Name = "checkBoxRouteToJoint";
            this.checkBoxRouteToJoint.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBoxRouteToRoute, "checkBoxRouteToRoute");
            this.checkBoxRouteToRoute.Checked = true;
            this.checkBoxRouteToRoute.CheckState = CheckState.Checked;
            this.checkBoxRouteToRoute.Name = "checkBoxRouteToRoute";
            this.checkBoxRouteToRoute.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBoxMakeIntoOne, "checkBoxMakeIntoOne");
            this.checkBoxMakeIntoOne.Checked = true;
            this.checkBoxMakeIntoOne.CheckState = CheckState.Checked;
            this.checkBoxMakeIntoOne.Name = "checkBoxMakeIntoOne";
            this.checkBoxMakeIntoOne.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.textBoxWithHeadlineDistance, "textBoxWithHeadlineDistance");
            this.textBoxWithHeadlineDistance.MaxLength = 0x17;
            this.textBoxWithHeadlineDistance.Name = "textBoxWithHeadlineDistance";
            this.textBoxWithHeadlineDistance.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "CompositeDrawingCombinationDlg";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            base.Controls.Add(this.helpIcon);
            base.Controls.Add(this.textBoxWithHeadlineDistance);
            base.Controls.Add(this.checkBoxMakeIntoOne);
            base.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.None;
            base.Name = "CompositeDrawingCombinationDlg";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
            string name = "Cmd.CompositeDrawingDlg.Distance";
            Settings.set_Double(name, this.textBoxWithHeadlineDistance.ValueDouble);
            CheckBox checkBoxMakeIntoOne = this.checkBoxMakeIntoOne;
            string key = "Cmd.CompositeDrawingDlg.MakeIntoOne";
            Settings.set_Boolean(key, checkBoxMakeIntoOne.Checked);
            // Builds the combination mask with RouteToRoute 1, RouteToJoint 2, RouteToMachine 4,
            // JointToJoint 8 and JointToMachine 0x10. For example, with only RouteToRoute and
            // JointToJoint checked the stored value is 1 | 8 = 9.
            ushort option = 0;
            if (this.checkBoxRouteToRoute.Checked)
            {
                // A plain assignment is enough here because option is still 0 at this point.
                option = 1;
            }
            if (this.checkBoxRouteToJoint.Checked)
            {
                option = (ushort) (option | 2);
            }
            if (this.checkBoxRouteToMachine.Checked)
            {
                option = (ushort) (option | 4);
            }
            if (this.checkBoxJointToJoint.Checked)
            {
                option = (ushort) (option | 8);
            }
            if (this.checkBoxJointToMachine.Checked)
            {
                option = (ushort) (option | 0x10);
            }
            string str3 = "Cmd.CompositeDrawingDlg.Combination";
            Settings.set_UInt16(str3, option);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape is caught before normal key routing and closes the form, so OnClosed still
            // saves the current values; all other keys go to the base handler.
            if (keyData == Keys.Escape)
            {
                base.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registered here and removed again in OnClosed, so the registration lasts while the
            // form is shown.
            FormManager.AddDropDown(this);
            string name = "Cmd.CompositeDrawingDlg.Distance";
            // The second argument is the fallback when the key is absent: a distance of 10.0 here,
            // and make-into-one true below.
            this.textBoxWithHeadlineDistance.ValueDouble = Settings.GetDouble(name, 10.0);
            string key = "Cmd.CompositeDrawingDlg.MakeIntoOne";
            this.checkBoxMakeIntoOne.Checked = Settings.GetBoolean(key, true);
            string str3 = "Cmd.CompositeDrawingDlg.Combination";
            // The fallback 0x1f sets all five low bits, so every combination starts checked. Each
            // box reads one bit; for example, a stored 6 (binary 110) checks only RouteToJoint and
            // RouteToMachine.
            ushort combinationBits = Settings.GetUInt16(str3, 0x1f);
            this.checkBoxRouteToRoute.Checked = (combinationBits & 1) != 0;
            this.checkBoxRouteToJoint.Checked = ((byte) ((combinationBits >> 1) & 1)) != 0;
            this.checkBoxRouteToMachine.Checked = ((byte) ((combinationBits >> 2) & 1)) != 0;
            this.checkBoxJointToJoint.Checked = ((byte) ((combinationBits >> 3) & 1)) != 0;
            this.checkBoxJointToMachine.Checked = ((byte) ((combinationBits >> 4) & 1)) != 0;
        }
    }
}
