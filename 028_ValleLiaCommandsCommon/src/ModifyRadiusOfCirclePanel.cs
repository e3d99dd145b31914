/*
 * Holds the input mode, the radius and the opposite-point option for the circle radius command,
 * either as a ribbon panel or as a context copy tied to one. Every control change goes through
 * OnChanged. The ribbon panel raises the matching event, while a context copy writes its value
 * into the ribbon panel, whose own control then raises that event. The opposite-point box is
 * enabled only by the constructor argument, and while it is disabled IsBaseOppositePoint reads
 * false. Only that option is kept in the parameters.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify radius of circle command: the radius, picked or typed (InputMode), and
    /// whether the opposite point stays (IsBaseOppositePoint, offered only where the circle has
    /// one).
    /// </summary>
    public class ModifyRadiusOfCirclePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler InputModeChanged;
        public event EventHandler RadiusChanged;
        public event EventHandler BaseOppositePointChanged;

        private CheckBox inputModeCheckBox;
        private NumericUpDown radiusBox;
        private CheckBox oppositeCheckBox;
        private ModifyRadiusOfCirclePanel contextRibbon = null;     // コンテクストパネルの元のパネル

        /// <summary>
        /// The opposite-point box is disabled by default.
        /// </summary>
        public ModifyRadiusOfCirclePanel() : this(false)
        {
        }

        public ModifyRadiusOfCirclePanel(bool enableOpposite)
        {
            this.SuspendLayout();
            this.inputModeCheckBox = new CheckBox();
            this.inputModeCheckBox.Text = "数値入力";
            this.inputModeCheckBox.SetBounds(4, 4, 90, 21);
            // Each lambda gives both the event to raise and how to copy the value, so one
            // OnChanged serves all three controls.
            this.inputModeCheckBox.CheckedChanged += (s, e) => OnChanged(InputModeChanged, c => c.InputMode = InputMode, e);
            this.radiusBox = new NumericUpDown();
            this.radiusBox.DecimalPlaces = 1;
            this.radiusBox.Minimum = 0;
            this.radiusBox.Maximum = 1000000;
            this.radiusBox.SetBounds(98, 4, 90, 21);
            this.radiusBox.ValueChanged += (s, e) => OnChanged(RadiusChanged, c => c.Radius = Radius, e);
            this.oppositeCheckBox = new CheckBox();
            this.oppositeCheckBox.Text = "反対側を基点";
            this.oppositeCheckBox.SetBounds(4, 30, 120, 21);
            // Only the constructor decides this; nothing else in the panel enables the box.
            this.oppositeCheckBox.Enabled = enableOpposite;
            this.oppositeCheckBox.CheckedChanged += (s, e) => OnChanged(BaseOppositePointChanged, c => c.IsBaseOppositePoint = IsBaseOppositePoint, e);
            this.Controls.Add(this.inputModeCheckBox);
            this.Controls.Add(this.radiusBox);
            this.Controls.Add(this.oppositeCheckBox);
            this.Name = "ModifyRadiusOfCirclePanel";
            this.Text = "半径変更";
            this.Size = new System.Drawing.Size(194, 56);
            this.ResumeLayout(false);
        }

        private void OnChanged(EventHandler handler, Action<ModifyRadiusOfCirclePanel> copy, EventArgs e)
        {
            // A context copy does not raise the event here; its setter call on the ribbon panel
            // fires the ribbon panel's own handler instead.
            if (this.contextRibbon != null)
            {
                copy(this.contextRibbon);
                return;
            }
            handler?.Invoke(this, e);
        }

        public bool InputMode
        {
            get { return this.inputModeCheckBox.Checked; }
            set { this.inputModeCheckBox.Checked = value; }
        }

        public double Radius
        {
            get { return (double)this.radiusBox.Value; }
            // Clamped to 0 through 1000000 before assignment; for example, 1500000 becomes
            // 1000000.
            set { this.radiusBox.Value = System.Math.Max(this.radiusBox.Minimum, System.Math.Min(this.radiusBox.Maximum, (decimal)value)); }
        }

        public bool IsBaseOppositePoint
        {
            // Checked alone is not enough: a checked but disabled box reads false, so a stored
            // true loaded into a panel built with enableOpposite false still reports false.
            get { return this.oppositeCheckBox.Enabled && this.oppositeCheckBox.Checked; }
            set { this.oppositeCheckBox.Checked = value; }
        }

        /// <summary>
        /// Copies the ribbon panel's values into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(ModifyRadiusOfCirclePanel control)
        {
            // The values are copied before contextRibbon is set, so they raise this copy's own
            // events and are not written back to the ribbon panel.
            InputMode = control.InputMode;
            Radius = control.Radius;
            IsBaseOppositePoint = control.IsBaseOppositePoint;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            // The handler stays attached, so a loaded value that differs from the box raises
            // BaseOppositePointChanged.
            IsBaseOppositePoint = Parameters.GetBoolean("CmdPanel.Common.ModifyRadiusOfCirclePanel.IsBaseOppositePoint", false);
        }

        public virtual void UpdateParameters()
        {
            // Writes the effective value, so a disabled box stores false.
            Parameters.set_Boolean("CmdPanel.Common.ModifyRadiusOfCirclePanel.IsBaseOppositePoint", IsBaseOppositePoint);
        }
    }
}
