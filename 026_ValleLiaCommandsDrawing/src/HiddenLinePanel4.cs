/*
 * A settings panel that edits three hidden-line gap settings held on
 * ValleLia.Application.HiddenLineSettings: a double-gap flag, a double gap value and a single gap
 * value. AcquireParameters copies the settings into the controls and then syncs the enabled state,
 * and UpdateParameters writes the control values back. The checkbox handler enables the double-gap
 * text box only while the box is checked. Dispose releases the designer container before disposing
 * the base control.
 */
namespace ValleLia.Commands.Drawing
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using CheckBox = ValleLia.Forms.Controls.CheckBox;

    public class HiddenLinePanel4 : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private CheckBox enabledGapCheckBox;
        private TextBoxWithHeadline hiddenGapTextBox;
        private TextBoxWithHeadline singleGapTextBox;
        private Container components = null;

        public HiddenLinePanel4()
        {
            // If InitializeComponent or the font setup throws, this stays false, so the finally
            // block disposes the partly built control before the exception propagates.
            bool constructed = false;

            try
            {
                this.InitializeComponent();
                global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "隙間";

                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        private void ReleaseComponents()
        {
            Container components = this.components;
            if (components != null)
                ((IDisposable)components).Dispose();

            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HiddenLinePanel4));
            this.enabledGapCheckBox   = new CheckBox();
            this.hiddenGapTextBox     = new TextBoxWithHeadline();
            this.singleGapTextBox     = new TextBoxWithHeadline();
            this.SuspendLayout();

            // enabledGapCheckBox
            //
            resources.ApplyResources(this.enabledGapCheckBox, "enabledGapCheckBox");
            this.enabledGapCheckBox.Checked      = true;
            this.enabledGapCheckBox.CheckState   = CheckState.Checked;
            this.enabledGapCheckBox.Name         = "enabledGapCheckBox";
            this.enabledGapCheckBox.UseVisualStyleBackColor         = true;
            this.enabledGapCheckBox.CheckedChanged         += new EventHandler(this.enabledGapCheckBox_CheckedChanged);

            // hiddenGapTextBox
            //
            resources.ApplyResources(this.hiddenGapTextBox, "hiddenGapTextBox");
            this.hiddenGapTextBox.ValueType   = ValleLia.Forms.Controls.ValueType.Single;
            this.hiddenGapTextBox.Name        = "hiddenGapTextBox";

            // singleGapTextBox
            //
            resources.ApplyResources(this.singleGapTextBox, "singleGapTextBox");
            this.singleGapTextBox.ValueType  = ValleLia.Forms.Controls.ValueType.Single;
            this.singleGapTextBox.Name       = "singleGapTextBox";

            // HiddenLinePanel4
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode               = AutoScaleMode.Dpi;
            this.Controls.Add(this.enabledGapCheckBox);
            this.Controls.Add(this.hiddenGapTextBox);
            this.Controls.Add(this.singleGapTextBox);
            this.Name                        = "HiddenLinePanel4";
            this.ResumeLayout(false);
        }

        public virtual void AcquireParameters()
        {
            float single;
            bool visible = global::ValleLia.Application.HiddenLineSettings.CheckDoubleLineGap;
            this.enabledGapCheckBox.Checked = visible;

            float doubleGap = global::ValleLia.Application.HiddenLineSettings.LineGapDouble;
            this.hiddenGapTextBox.ValueSingle = doubleGap;

            single = global::ValleLia.Application.HiddenLineSettings.LineGapSingle;
            this.singleGapTextBox.ValueSingle = single;
            // The handler is called directly so the double-gap box's enabled state matches the
            // loaded flag; it ignores both arguments, so nulls are fine.
            this.enabledGapCheckBox_CheckedChanged(null, null);
        }

        public virtual void UpdateParameters()
        {
            float single;
            // The flag is stored as 1 or 0 and then compared with zero, so the saved value always
            // equals Checked.
            byte checkState = (byte)(this.enabledGapCheckBox.Checked ? 1 : 0);
            global::ValleLia.Application.HiddenLineSettings.CheckDoubleLineGap = (byte)checkState != 0;

            float doubleGap = this.hiddenGapTextBox.ValueSingle;
            global::ValleLia.Application.HiddenLineSettings.LineGapDouble = doubleGap;

            single = this.singleGapTextBox.ValueSingle;
            global::ValleLia.Application.HiddenLineSettings.LineGapSingle = single;

            GC.KeepAlive(this);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus from the single gap box to the double gap box, both registered
            // with 0; the checkbox is not in the list.
            list.Add(this.singleGapTextBox, 0);
            list.Add(this.hiddenGapTextBox, 0);

            GC.KeepAlive(this);
        }

        public void enabledGapCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // An unchecked box only disables the double-gap text box, and UpdateParameters still
            // saves its value.
            this.hiddenGapTextBox.Enabled   = this.enabledGapCheckBox.Checked;
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block runs base.Dispose(true) even if releasing the components
                    // throws.
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path leaves the components container untouched.
                base.Dispose(false);
            }
        }
    }
}
