/*
 * Option panel for the trim command. Two radio buttons choose arc mode (RadioType 1, radius box
 * enabled) or straight mode (2, length box enabled). The main instance raises ValueReseted when a
 * value or the mode changes, and raises Enter on Return in a text box. A context copy made through
 * InitContextPanel instead pushes each change into the main instance it mirrors. AcquireParameters
 * and UpdateParameters load and save the radius, length and diameter flag in the application
 * parameters; the mode is kept only in a static field.
 */
namespace ValleLia.Commands.General
{
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using RadioButton = System.Windows.Forms.RadioButton;

    public class TrimmingRadiusPanel : UserControl, ICommandChildPanel
    {
        private RadiusTextBox radiusTextBox;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private TextBoxWithHeadline textBoxLength;
        private Container components = null;
        /// <summary>
        /// Shared by all instances and kept for the life of the process. It starts at 1, so arc
        /// mode is the default.
        /// </summary>
        private static int radioTypeBackup = 1;
        /// <summary>
        /// The main panel that this context copy mirrors into. It is null on the main panel, and
        /// that null check decides whether handlers forward values or raise ValueReseted.
        /// </summary>
        private TrimmingRadiusPanel contextRibbon;

        /// <summary>
        /// If building the controls fails, the half-built control is disposed before the exception
        /// is passed on.
        /// </summary>
        public TrimmingRadiusPanel()
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                base.Text = "作図方法";
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The radius box starts at 1000 and radioButton1 is checked, so the panel begins in arc
        /// mode until AcquireParameters loads stored values.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrimmingRadiusPanel));
            this.radiusTextBox = new RadiusTextBox();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.textBoxLength = new TextBoxWithHeadline();
            base.SuspendLayout();
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 1000.0;
            this.radiusTextBox.SelectedChanged += new EventHandler(this.radiusTextBox_SelectedChanged);
            this.radiusTextBox.TextChanged += new EventHandler(this.radiusTextBox_TextChanged);
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this.textBoxLength, "textBoxLength");
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxLength.TextChanged += new EventHandler(this.textBoxLength_TextChanged);
            resources.ApplyResources(this, "$this");
            base.AccessibleRole = AccessibleRole.None;
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.textBoxLength);
            base.Controls.Add(this.radioButton2);
            base.Controls.Add(this.radioButton1);
            base.Controls.Add(this.radiusTextBox);
            base.Name = "TrimmingRadiusPanel";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public event EventHandler Enter;

        public event EventHandler ValueReseted;

        protected void OnValueReseted(object sender, EventArgs e)
        {
            EventHandler handler = this.ValueReseted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Radius and length fall back to 500 when nothing is stored. SetEnabled then matches the
        /// enabled text box to the restored mode.
        /// </summary>
        public virtual void AcquireParameters()
        {
            // Option 1 when nothing was saved yet, because the static field starts at 1; any
            // value other than 1 selects option 2.
            this.RadioType = radioTypeBackup;
            string name = "TrimmingRadiusPanel.Radius";
            this.Radius = ValleLia.Application.Parameters.GetDouble(name, 500.0);
            name = "TrimmingRadiusPanel.Length";
            this.Length = ValleLia.Application.Parameters.GetDouble(name, 500.0);
            name = "TrimmingRadiusPanel.IsDiameter";
            this.radiusTextBox.IsDiameter = ValleLia.Application.Parameters.get_Boolean(name);
            this.SetEnabled();
        }

        /// <summary>
        /// State is copied from control before contextRibbon is set, so these assignments are not
        /// forwarded back into control. The size is fixed and converted to device units through
        /// DpiHelper.
        /// </summary>
        public void InitContextPanel(TrimmingRadiusPanel control)
        {
            this.radiusTextBox.IsDiameter = control.radiusTextBox.IsDiameter;
            this.RadioType = control.RadioType;
            this.Radius = control.Radius;
            this.Length = control.Length;
            base.SuspendLayout();
            base.Height = ValleLia.Application.DpiHelper.ToDevice(0x2c);
            base.Width = ValleLia.Application.DpiHelper.ToDevice(0xc6);
            base.ResumeLayout(false);
            this.contextRibbon = control;
            this.SetEnabled();
        }

        /// <summary>
        /// Return while either text box has focus raises Enter to confirm. The key is still passed
        /// to the base handler afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (((keyData == Keys.Return) && (this.textBoxLength.ContainsFocus || this.radiusTextBox.ContainsFocus)) && (this.Enter != null))
            {
                this.Enter(this, null);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A context copy pushes the new mode to the main panel. The main panel updates its enabled
        /// box and raises ValueReseted so the preview is rebuilt.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.SetEnabled();
            if (this.contextRibbon != null)
            {
                this.contextRibbon.RadioType = this.RadioType;
            }
            else
            {
                this.OnValueReseted(this, e);
            }
        }

        /// <summary>
        /// Only the context copy reacts; the diameter setting changes the display, not the stored
        /// value, so no rebuild is raised.
        /// </summary>
        private void radiusTextBox_SelectedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.radiusTextBox.IsDiameter = this.radiusTextBox.IsDiameter;
            }
        }

        private void radiusTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.Radius = this.Radius;
            }
            else
            {
                this.OnValueReseted(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Exactly one text box is enabled at a time: radius for arc mode, length for straight
        /// mode.
        /// </summary>
        public void SetEnabled()
        {
            this.radiusTextBox.Enabled = this.radioButton1.Checked;
            this.textBoxLength.Enabled = !this.radioButton1.Checked;
        }

        private void textBoxLength_TextChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.Length = this.Length;
            }
            else
            {
                this.OnValueReseted(this, e);
            }
        }

        /// <summary>
        /// The mode is saved only to the static field, so it is not kept across runs, unlike the
        /// three values written to Parameters.
        /// </summary>
        public virtual void UpdateParameters()
        {
            radioTypeBackup = this.RadioType;
            string name = "TrimmingRadiusPanel.Radius";
            ValleLia.Application.Parameters.set_Double(name, this.Radius);
            name = "TrimmingRadiusPanel.Length";
            ValleLia.Application.Parameters.set_Double(name, this.Length);
            RadiusTextBox textBox = this.radiusTextBox;
            name = "TrimmingRadiusPanel.IsDiameter";
            ValleLia.Application.Parameters.set_Boolean(name, textBox.IsDiameter);
        }

        public double Length
        {
            get
            {
                return this.textBoxLength.ValueDouble;
            }
            set
            {
                this.textBoxLength.ValueDouble = value;
            }
        }

        /// <summary>
        /// The getter returns only 1 or 2. The setter treats any value other than 1 as option 2.
        /// </summary>
        public int RadioType
        {
            get
            {
                if (this.radioButton1.Checked)
                {
                    return 1;
                }
                return 2;
            }
            set
            {
                if (value == 1)
                {
                    this.radioButton1.Checked = true;
                    this.radioButton2.Checked = false;
                }
                else
                {
                    this.radioButton1.Checked = false;
                    this.radioButton2.Checked = true;
                }
            }
        }

        public double Radius
        {
            get
            {
                return this.radiusTextBox.Radius;
            }
            set
            {
                this.radiusTextBox.Radius = value;
            }
        }
    }
}
