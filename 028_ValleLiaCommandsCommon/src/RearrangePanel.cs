/*
 * Offers the rearrange pitch as two numeric boxes at the same spot, one in model units and one in
 * paper units. Only one is visible at a time, according to the paper scale check box. Toggling
 * that box swaps the visible box and then raises PaperScaleChanged. Either pitch box raises
 * PitchChanged. The sleeve check box raises no event and is only read through IsSleeveExpand.
 * AcquireParameters and UpdateParameters load and store all four values.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the rearrange command: the pitch between the rearranged entities, in model units
    /// or in paper units (IsPaperScale), and whether sleeves move with the routes.
    /// </summary>
    public class RearrangePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler PaperScaleChanged;
        public event EventHandler PitchChanged;

        private CheckBox paperScaleCheckBox;
        private NumericUpDown pitchOfModelBox;
        private NumericUpDown pitchOfPaperBox;
        private CheckBox sleeveExpandCheckBox;

        public RearrangePanel()
        {
            this.SuspendLayout();
            this.paperScaleCheckBox = new CheckBox();
            this.paperScaleCheckBox.Text = "用紙寸法";
            this.paperScaleCheckBox.SetBounds(4, 4, 90, 21);
            this.paperScaleCheckBox.CheckedChanged += (s, e) =>
            {
                // Visibility is swapped before the event, so handlers already see the box that
                // matches IsPaperScale. The hidden box keeps its own value.
                this.pitchOfPaperBox.Visible = IsPaperScale;
                this.pitchOfModelBox.Visible = !IsPaperScale;
                PaperScaleChanged?.Invoke(this, e);
            };
            // The check box handler above uses both boxes, so they have to exist before Checked
            // first changes.
            this.pitchOfModelBox = NewPitchBox();
            this.pitchOfPaperBox = NewPitchBox();
            // The paper box starts hidden, matching the unchecked default.
            this.pitchOfPaperBox.Visible = false;
            this.sleeveExpandCheckBox = new CheckBox();
            this.sleeveExpandCheckBox.Text = "スリーブも移動";
            this.sleeveExpandCheckBox.SetBounds(4, 30, 120, 21);
            this.Controls.Add(this.paperScaleCheckBox);
            this.Controls.Add(this.pitchOfModelBox);
            this.Controls.Add(this.pitchOfPaperBox);
            this.Controls.Add(this.sleeveExpandCheckBox);
            this.Name = "RearrangePanel";
            this.Text = "整列";
            this.Size = new System.Drawing.Size(194, 56);
            this.ResumeLayout(false);
        }

        /// <summary>A negative pitch can be typed: the command refuses it with a message.</summary>
        private NumericUpDown NewPitchBox()
        {
            // Both boxes get the same bounds and overlap exactly, so only visibility decides which
            // one the user sees.
            NumericUpDown box = new NumericUpDown();
            box.DecimalPlaces = 1;
            box.Minimum = -1000000;
            box.Maximum = 1000000;
            box.SetBounds(98, 4, 90, 21);
            // Both boxes raise the same PitchChanged with the panel as sender, so a handler reads
            // IsPaperScale to know which pitch applies.
            box.ValueChanged += (s, e) => PitchChanged?.Invoke(this, e);
            return box;
        }

        public bool IsPaperScale
        {
            get { return this.paperScaleCheckBox.Checked; }
            set { this.paperScaleCheckBox.Checked = value; }
        }

        public double PitchOfModel
        {
            get { return (double)this.pitchOfModelBox.Value; }
            // The value is clamped to ±1,000,000; for example, 2e6 is stored as 1e6.
            set { this.pitchOfModelBox.Value = System.Math.Max(this.pitchOfModelBox.Minimum, System.Math.Min(this.pitchOfModelBox.Maximum, (decimal)value)); }
        }

        public double PitchOfPaper
        {
            get { return (double)this.pitchOfPaperBox.Value; }
            set { this.pitchOfPaperBox.Value = System.Math.Max(this.pitchOfPaperBox.Minimum, System.Math.Min(this.pitchOfPaperBox.Maximum, (decimal)value)); }
        }

        public bool IsSleeveExpand
        {
            get { return this.sleeveExpandCheckBox.Checked; }
            set { this.sleeveExpandCheckBox.Checked = value; }
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.RearrangePanel.";
            // IsPaperScale is loaded first. If it differs from the current state, the boxes swap
            // and PaperScaleChanged is raised before the pitches load, and each pitch that changes
            // then raises PitchChanged.
            IsPaperScale = Parameters.GetBoolean(name + "IsPaperScale", false);
            PitchOfModel = Parameters.GetDouble(name + "PitchOfModel", 0.0);
            PitchOfPaper = Parameters.GetDouble(name + "PitchOfPaper", 0.0);
            IsSleeveExpand = Parameters.GetBoolean(name + "IsSleeveExpand", false);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.RearrangePanel.";
            Parameters.set_Boolean(name + "IsPaperScale", IsPaperScale);
            Parameters.set_Double(name + "PitchOfModel", PitchOfModel);
            Parameters.set_Double(name + "PitchOfPaper", PitchOfPaper);
            Parameters.set_Boolean(name + "IsSleeveExpand", IsSleeveExpand);
        }
    }
}
