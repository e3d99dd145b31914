/*
 * Holds the radius and the input-mode choice for the bend radius command. A skipEvent flag
 * separates user edits from code: while a property setter runs, the control handlers suppress
 * their events, so only typing or clicking notifies the command. ContextRadius is the one code
 * path that both sets the value and notifies. A panel marked by SetContextForm works normally but
 * never writes its radius to the parameters.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify radius of bend command: the radius, picked or typed (InputMode).
    /// Setting Radius does not notify; typing, or a context copy's edit handed on as
    /// ContextRadius, raises RadiusChanged.
    /// </summary>
    public class ModifyRadiusOfBendPanel : UserControl, ICommandChildPanel
    {
        public event EventHandler InputModeChanged;
        public event EventHandler RadiusChanged;

        private CheckBox inputModeCheckBox;
        private NumericUpDown radiusBox;
        /// <summary>
        /// True only while a property setter runs; both control handlers check it.
        /// </summary>
        private bool skipEvent = false;
        /// <summary>
        /// Set once by SetContextForm and never cleared.
        /// </summary>
        private bool contextForm = false;

        public ModifyRadiusOfBendPanel()
        {
            this.SuspendLayout();
            this.inputModeCheckBox = new CheckBox();
            this.inputModeCheckBox.Text = "数値入力";
            this.inputModeCheckBox.SetBounds(4, 4, 90, 21);
            this.inputModeCheckBox.CheckedChanged += (s, e) => { if (!this.skipEvent) InputModeChanged?.Invoke(this, e); };
            this.radiusBox = new NumericUpDown();
            this.radiusBox.DecimalPlaces = 1;
            this.radiusBox.Minimum = 0;
            this.radiusBox.Maximum = 1000000;
            this.radiusBox.SetBounds(98, 4, 90, 21);
            this.radiusBox.ValueChanged += (s, e) => { if (!this.skipEvent) RadiusChanged?.Invoke(this, e); };
            this.Controls.Add(this.inputModeCheckBox);
            this.Controls.Add(this.radiusBox);
            this.Name = "ModifyRadiusOfBendPanel";
            this.Text = "曲げ半径変更";
            this.Size = new System.Drawing.Size(194, 30);
            this.ResumeLayout(false);
        }

        public bool InputMode
        {
            get { return this.inputModeCheckBox.Checked; }
            set
            {
                // The flag is cleared right afterwards, so a later click raises InputModeChanged
                // again.
                this.skipEvent = true;
                this.inputModeCheckBox.Checked = value;
                this.skipEvent = false;
            }
        }

        public double Radius
        {
            get { return (double)this.radiusBox.Value; }
            set
            {
                this.skipEvent = true;
                // Clamped to 0 through 1000000; for example, -5 becomes 0 and 2000000 becomes
                // 1000000.
                this.radiusBox.Value = System.Math.Max(this.radiusBox.Minimum, System.Math.Min(this.radiusBox.Maximum, (decimal)value));
                this.skipEvent = false;
            }
        }

        /// <summary>A radius typed in the context copy: shown here and applied.</summary>
        public double ContextRadius
        {
            set
            {
                Radius = value;
                // Raised after the silent set, so listeners read the new Radius and hear exactly
                // one event.
                RadiusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Marks the panel as the context copy, which stores no settings.</summary>
        public void SetContextForm()
        {
            this.contextForm = true;
        }

        public virtual void AcquireParameters()
        {
            // Set silently, so loading a stored value raises no RadiusChanged; the input mode is
            // not stored.
            Radius = Parameters.GetDouble("CmdPanel.Common.ModifyRadiusOfBendPanel.Radius", 0.0);
        }

        public virtual void UpdateParameters()
        {
            // Only panels not marked as context copies write the radius.
            if (!this.contextForm)
            {
                Parameters.set_Double("CmdPanel.Common.ModifyRadiusOfBendPanel.Radius", Radius);
            }
        }
    }
}
