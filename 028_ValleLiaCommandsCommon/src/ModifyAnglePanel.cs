/*
 * Holds one angle in degrees for the modify angle command, either as the ribbon panel or as a
 * context copy linked to one. In the ribbon panel, each change of the box raises InputModeChanged
 * and then AngleChanged. In a context copy, the change is written into the ribbon panel's Angle,
 * and the ribbon panel's own box then raises those events. Values loaded by InitContext or
 * AcquireParameters are set with the handler detached, so they raise nothing.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify angle command: the angle typed in degrees. Typing switches the command
    /// to input mode (InputModeChanged) and then applies the angle (AngleChanged).
    /// </summary>
    public class ModifyAnglePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler InputModeChanged;
        public event EventHandler AngleChanged;

        private NumericUpDown angleBox;
        /// <summary>
        /// Null in the ribbon panel; InitContext sets it in a context copy.
        /// </summary>
        private ModifyAnglePanel contextRibbon = null;  // コンテクストパネルの元のパネル

        public ModifyAnglePanel()
        {
            this.SuspendLayout();
            Label label = new Label();
            label.Text = "角度";
            label.SetBounds(4, 6, 40, 21);
            this.angleBox = new NumericUpDown();
            this.angleBox.DecimalPlaces = 2;
            this.angleBox.Minimum = -360;
            this.angleBox.Maximum = 360;
            this.angleBox.SetBounds(48, 4, 90, 21);
            this.angleBox.ValueChanged += AngleBox_ValueChanged;
            this.Controls.Add(label);
            this.Controls.Add(this.angleBox);
            this.Name = "ModifyAnglePanel";
            this.Text = "角度変更";
            this.Size = new System.Drawing.Size(144, 30);
            this.ResumeLayout(false);
        }

        private void AngleBox_ValueChanged(object sender, EventArgs e)
        {
            // Setting the ribbon panel's Angle fires its ValueChanged, so the command hears the
            // change once, from the ribbon panel.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.Angle = Angle;
                return;
            }
            InputModeChanged?.Invoke(this, e);
            AngleChanged?.Invoke(this, e);
        }

        /// <summary>Angle in degrees.</summary>
        public double Angle
        {
            get { return (double)this.angleBox.Value; }
            // Clamped to -360 through 360 before assignment, because NumericUpDown rejects values
            // outside its range; for example, 400 becomes 360.
            set { this.angleBox.Value = System.Math.Max(this.angleBox.Minimum, System.Math.Min(this.angleBox.Maximum, (decimal)value)); }
        }

        /// <summary>
        /// Copies the ribbon panel's angle into this context panel; later edits here go to it.
        /// </summary>
        public void InitContext(ModifyAnglePanel control)
        {
            // Detached so that copying the ribbon panel's angle raises no events; contextRibbon is
            // set only afterwards.
            this.angleBox.ValueChanged -= AngleBox_ValueChanged;
            Angle = control.Angle;
            this.angleBox.ValueChanged += AngleBox_ValueChanged;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            this.angleBox.ValueChanged -= AngleBox_ValueChanged;
            // Defaults to 0.0 when nothing is stored; the detached handler keeps loading from
            // raising AngleChanged.
            Angle = Parameters.GetDouble("CmdPanel.Common.ModifyAnglePanel.Angle", 0.0);
            this.angleBox.ValueChanged += AngleBox_ValueChanged;
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Double("CmdPanel.Common.ModifyAnglePanel.Angle", Angle);
        }
    }
}
