/*
 * A WinForms panel for choosing the ellipse drawing method and entering X radius, Y radius and
 * slope. Those three fields are enabled only when the method index is 1. `AcquireParameters` and
 * `UpdateParameters` load and store the field values through `Application.Parameters`. The method
 * index is kept in a static field shared by every instance. A copy made with `InitContextPanel`
 * forwards each edit to its source panel instead of raising `RadioChanged` or calling
 * `CommandOperation.RepeatTemp` itself.
 */
using System;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    public class EllipseCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private TextBoxWithHeadline textBoxWithHeadline1;
        private TextBoxWithHeadline textBoxWithHeadline2;
        private ComboBoxWithHeadline comboBoxAngle;
        internal FlatComboBox radioTypeComboBox;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Holds the last method index for the process. It is zero until `UpdateParameters` first
        /// runs.
        /// </summary>
        private static int radioTypeBackup;
        /// <summary>
        /// Set only on a context copy, where it is the source panel that edits are forwarded to.
        /// </summary>
        private EllipseCreatePanel contextRibbon;
        public event EventHandler RadioChanged;

        /// <summary>
        /// Index of the selected drawing method; the designer selects 1 by default.
        /// </summary>
        public int RadioType
        {
            get
            {
                var r = radioTypeComboBox.Selected;
                return r;
            }
            set => radioTypeComboBox.Selected = value;
        }

        public double RadiusX
        {
            get
            {
                var r = textBoxWithHeadline1.ValueDouble;
                return r;
            }
            set => textBoxWithHeadline1.ValueDouble = value;
        }

        public double RadiusY
        {
            get
            {
                var r = textBoxWithHeadline2.ValueDouble;
                return r;
            }
            set => textBoxWithHeadline2.ValueDouble = value;
        }

        public double Slope
        {
            get
            {
                var r = comboBoxAngle.ValueDouble;
                return r;
            }
            set => comboBoxAngle.ValueDouble = value;
        }

        /// <summary>
        /// If any setup step throws, the finally block disposes the half-built control before the
        /// exception leaves the constructor.
        /// </summary>
        public EllipseCreatePanel()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "作図方法";
                // The slope list is filled only when an "Angle" value list exists; otherwise the
                // combo starts empty.
                ValueList valueList = Application.ValueLists["Angle"];
                if (valueList != null)
                {
                    this.comboBoxAngle.Items.AddRange(valueList.GetValueArray());
                }
                // Four image keys match the four method items; the last two share an image.
                this.radioTypeComboBox.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
                {
                    "EllipseCenterToPoint",
                    "EllipseCenter",
                    "OnTwoPoints",
                    "OnTwoPoints"
                });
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(EllipseCreatePanel));
            this.textBoxWithHeadline1 = new TextBoxWithHeadline();
            this.textBoxWithHeadline2 = new TextBoxWithHeadline();
            this.comboBoxAngle = new ComboBoxWithHeadline();
            this.radioTypeComboBox = new FlatComboBox();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleLength;
            this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);
            resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
            this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
            this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleLength;
            this.textBoxWithHeadline2.TextChanged += new System.EventHandler(this.textBoxWithHeadline2_TextChanged);
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.DoubleLength;
            this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[]
            {
                "EllipseCenterToPoint",
                "EllipseCenter",
                "OnTwoPoints",
                "OnTwoPoints"
            };
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 1;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxAngle);
            this.Controls.Add(this.textBoxWithHeadline2);
            this.Controls.Add(this.textBoxWithHeadline1);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "EllipseCreatePanel";
            this.ResumeLayout(false);
        }

        public virtual void AcquireParameters()
        {
            // The static backup overrides the designer's default of 1. Radii default to 1000 and
            // 800 and slope to 0 when nothing is stored.
            this.RadioType = EllipseCreatePanel.radioTypeBackup;
            this.RadiusX = Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.EllipseRadiusX", 1000.0);
            this.RadiusY = Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.EllipseRadiusY", 800.0);
            this.Slope = Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.EllipseSlope", 0.0);
            // Enabled state is recomputed here because setting `RadioType` in code may not have
            // updated it.
            byte b = (byte)((this.RadioType == 1) ? 1 : 0);
            this.textBoxWithHeadline1.Enabled = (b != 0);
            byte b2 = (byte)((this.RadioType == 1) ? 1 : 0);
            this.textBoxWithHeadline2.Enabled = (b2 != 0);
            byte b3 = (byte)((this.RadioType == 1) ? 1 : 0);
            this.comboBoxAngle.Enabled = (b3 != 0);
        }

        /// <summary>
        /// Writes the method index to the static backup, and the three values to
        /// `Application.Parameters` under the keys `AcquireParameters` reads.
        /// </summary>
        public virtual void UpdateParameters()
        {
            EllipseCreatePanel.radioTypeBackup = this.RadioType;
            Application.Parameters.set_Double("CmdPanel.General.CreatePanel.EllipseRadiusX", this.textBoxWithHeadline1.ValueDouble);
            Application.Parameters.set_Double("CmdPanel.General.CreatePanel.EllipseRadiusY", this.textBoxWithHeadline2.ValueDouble);
            Application.Parameters.set_Double("CmdPanel.General.CreatePanel.EllipseSlope", this.comboBoxAngle.ValueDouble);
        }

        /// <summary>
        /// Enter moves focus only between the two radius boxes; slope is not in the group.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadline1, 0);
            list.Add(this.textBoxWithHeadline2, 0);
        }

        /// <summary>
        /// Copies the source panel's values before recording it as the source. The final call syncs
        /// enabled states to the copied method index.
        /// </summary>
        public void InitContextPanel(EllipseCreatePanel control)
        {
            this.RadioType = control.RadioType;
            this.RadiusX = control.RadiusX;
            this.RadiusY = control.RadiusY;
            this.Slope = control.Slope;
            this.contextRibbon = control;
            this.RadioTypeComboBox_SelectedChanged(null, null);
        }

        /// <summary>
        /// Index 1 enables all three inputs; any other index disables them. A context copy passes
        /// the new index to its source; only a panel without a source raises `RadioChanged`.
        /// </summary>
        private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            byte b = (byte)((this.radioTypeComboBox.Selected == 1) ? 1 : 0);
            this.textBoxWithHeadline1.Enabled = (b != 0);
            byte b2 = (byte)((this.radioTypeComboBox.Selected == 1) ? 1 : 0);
            this.textBoxWithHeadline2.Enabled = (b2 != 0);
            byte b3 = (byte)((this.radioTypeComboBox.Selected == 1) ? 1 : 0);
            this.comboBoxAngle.Enabled = (b3 != 0);
            if (this.contextRibbon != null)
            {
                this.contextRibbon.RadioType = this.RadioType;
                return;
            }
            this.RadioChanged?.Invoke(this, e);
        }

        /// <summary>
        /// On a context copy the value goes to the source panel; only the main panel calls
        /// `CommandOperation.RepeatTemp`.
        /// </summary>
        private void textBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.RadiusX = this.RadiusX;
                return;
            }
            CommandOperation.RepeatTemp();
        }

        private void comboBoxAngle_TextChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.Slope = this.Slope;
                return;
            }
            CommandOperation.RepeatTemp();
        }

        private void textBoxWithHeadline2_TextChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.RadiusY = this.RadiusY;
                return;
            }
            CommandOperation.RepeatTemp();
        }
    }
}
