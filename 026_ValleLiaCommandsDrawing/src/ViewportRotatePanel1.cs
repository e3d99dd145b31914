using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Ribbon panel of the view rotate command: the view's rotation angle in degrees. The command
    /// pushes the angle it works out from the picked points; typing in the box turns InputMode on
    /// (the command then waits for Enter) and raises AngleChanged.
    /// </summary>
    public class ViewportRotatePanel1 : UserControl, ICommandChildPanel
    {
        public event EventHandler InputModeChanged;
        public event EventHandler AngleChanged;

        private Label angleLabel;
        private NumericUpDown angleBox;
        private bool inputMode = false;

        public ViewportRotatePanel1()
        {
            this.SuspendLayout();
            this.angleLabel = new Label();
            this.angleLabel.Text = "回転角";
            this.angleLabel.SetBounds(4, 6, 50, 21);
            this.angleBox = new NumericUpDown();
            this.angleBox.DecimalPlaces = 2;
            this.angleBox.Minimum = -360;
            this.angleBox.Maximum = 360;
            this.angleBox.SetBounds(56, 4, 90, 21);
            this.angleBox.ValueChanged += AngleBox_ValueChanged;
            this.Controls.Add(this.angleLabel);
            this.Controls.Add(this.angleBox);
            this.Name = "ViewportRotatePanel1";
            this.Text = "ビューの回転角";
            this.Size = new System.Drawing.Size(152, 30);
            this.ResumeLayout(false);
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// True while the user types the angle. Raises InputModeChanged only on a real change.
        /// </summary>
        public bool InputMode
        {
            get { return this.inputMode; }
            set
            {
                if (this.inputMode != value)
                {
                    this.inputMode = value;
                    InputModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Angle in degrees. A value pushed by the command is not taken while the user types.
        /// </summary>
        public double Angle
        {
            get { return (double)this.angleBox.Value; }
            set
            {
                if (this.inputMode || this.angleBox.ContainsFocus)
                {
                    return;
                }
                this.angleBox.ValueChanged -= AngleBox_ValueChanged;
                this.angleBox.Value = System.Math.Max(this.angleBox.Minimum, System.Math.Min(this.angleBox.Maximum, (decimal)value));
                this.angleBox.ValueChanged += AngleBox_ValueChanged;
            }
        }

        /// <summary>
        /// Whether the angle box can be typed in (only once the view to rotate is known).
        /// </summary>
        public bool EnabledAngle
        {
            get { return this.angleBox.Enabled; }
            set { this.angleBox.Enabled = value; }
        }

        private void AngleBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.angleBox.ContainsFocus)
            {
                this.InputMode = true;
            }
            if (this.inputMode)
            {
                AngleChanged?.Invoke(this, e);
            }
        }

        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }
    }
}
