/*
 * Command panel with a start button and two radio buttons that choose between the current
 * selection and all entities. It passes clicks and radio changes on to a command through its
 * ButtonStartClick and RadioButtonCheckedChanged events. SetButtonEnable lets the command report
 * whether anything is selected. In all-entities mode the start button stays enabled; in selection
 * mode it follows what SetButtonEnable reports.
 */
namespace ValleLia.Commands.Common
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using RadioButton = System.Windows.Forms.RadioButton;

    public class CompositionDividePanel : UserControl, ICommandChildPanel
    {
        private FlatButton buttonStart;
        private RadioButton radioButtonSel;
        private RadioButton radioButtonAll;
        private Container components;

        /// <summary>
        /// Synchronized accessors lock the instance while handlers are added or removed.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler ButtonStartClick;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler RadioButtonCheckedChanged;

        public CompositionDividePanel()
        {
            // If InitializeComponent or font setup throws, the finally block disposes the partly
            // built panel.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "分解";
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

        /// <summary>
        /// AcquireParameters and UpdateParameters do nothing here; being virtual, a derived panel
        /// can override them.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            this.raise_ButtonStartClick(this, null);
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CompositionDividePanel));
            this.radioButtonSel = new RadioButton();
            this.radioButtonAll = new RadioButton();
            this.buttonStart = new FlatButton();
            base.SuspendLayout();
            resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            this.radioButtonSel.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonStart.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.buttonStart.Click += new EventHandler(this.buttonStart_Click);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.buttonStart);
            base.Controls.Add(this.radioButtonSel);
            base.Controls.Add(this.radioButtonAll);
            base.Name = "CompositionDividePanel";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected void raise_ButtonStartClick(object value0, EventArgs value1)
        {
            // The delegate is copied before the null check, so a handler removed in between cannot
            // lead to a call on null.
            EventHandler buttonStartClick = this.ButtonStartClick;
            if (buttonStartClick != null)
            {
                buttonStartClick(value0, value1);
            }
        }

        protected void raise_RadioButtonCheckedChanged(object value0, EventArgs value1)
        {
            EventHandler radioButtonCheckedChanged = this.RadioButtonCheckedChanged;
            if (radioButtonCheckedChanged != null)
            {
                radioButtonCheckedChanged(value0, value1);
            }
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Selection mode turns the start button off until SetButtonEnable reports a selection.
            // A switch between the two radio buttons fires this once for each button, so
            // subscribers see two events.
            this.buttonStart.Enabled = this.radioButtonAll.Checked;
            this.raise_RadioButtonCheckedChanged(this, null);
        }

        public void SetButtonEnable([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            // In selection mode only the button follows enable. In all-entities mode, enable true
            // checks the selection radio, whose CheckedChanged disables the button, and the next
            // line re-enables it. Enable false leaves the selection radio unchecked and the button
            // on.
            if (this.radioButtonSel.Checked && this.buttonStart.Enabled != enable)
            {
                this.buttonStart.Enabled = enable;
            }
            else if (this.radioButtonAll.Checked)
            {
                this.radioButtonSel.Checked = enable;
                this.buttonStart.Enabled = true;
            }
        }

        public virtual void UpdateParameters()
        {
        }

        public bool IsAll
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.radioButtonAll.Checked;
            }
        }
    }
}
