/*
 * Collects one pair of non-negative sizes for a sleeve setting and checks them before the dialog
 * may close with OK. The EditMode chosen in the constructor sets the titles of the two fields,
 * whether the first field can be used, and which check FormClosing runs. NominalDiameter and
 * OuterDiameter read and write the two value boxes in every mode, so in the cube and upper modes
 * they carry the long side and the thickness. In the cylinder and cube modes the caller's used
 * sizes are copied, so that a first value repeating one of them can be refused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
    public partial class OptionSleeveOuterDiameterSettingsEditDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// SleeveUpper has no first value to enter; in that mode its box shows fixed text and is
        /// disabled.
        /// </summary>
        public enum EditMode
        {
            SleeveCylinder,
            SleeveCube,
            SleeveUpper,
        };

        private List<double> usedSizelist;
        private EditMode mode;
        
        public OptionSleeveOuterDiameterSettingsEditDialog(EditMode mode, List<double> usedSizelist)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.mode = mode;
            this.Text = "Setting of outer diameter";
            // The list starts empty and is filled only in the cylinder and cube cases, so in
            // SleeveUpper mode the duplicate check has no sizes.
            this.usedSizelist = new List<double>();

            switch (mode )
            {
            case EditMode.SleeveCylinder:
                {
                    textBox1.Title = "Size";
                    textBox2.Title = "Outer diameter";
                    // The caller's list is copied item by item, so later changes to it do not
                    // affect the check.
                    foreach( double size in usedSizelist )
                    {
                        this.usedSizelist.Add( size );
                    }
                    break;
                }
            case EditMode.SleeveCube:
                {
                    textBox1.Title = "Long side";
                    textBox2.Title = "Thickness";
                    foreach( double size in usedSizelist )
                    {
                        this.usedSizelist.Add( size );
                    }
                    break;
                }
            case EditMode.SleeveUpper:
                {
                    textBox1.Title = "Long side";
                    textBox2.Title = "Thickness";
                    // The first box gets fixed text and is disabled, and its value is never
                    // checked in this mode.
                    textBox1.Text = "Over, more than";
                    textBox1.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Maps to the first box, whose title is Size or Long side depending on the mode.
        /// </summary>
        public double NominalDiameter
        {
            get
            {
                return textBox1.ValueDouble;
            }
            set
            {
                textBox1.ValueDouble = value;
            }
        }

        public double OuterDiameter
        {
            get
            {
                return textBox2.ValueDouble;
            }
            set
            {
                textBox2.ValueDouble = value;
            }
        }

        /// <summary>
        /// IMoveFocusByEnterKey
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Both boxes go into group 0, the first box before the second.
            list.Add(textBox1, 0 ); 
            list.Add(textBox2, 0 ); 
        }

        private void FormClosingErrorCheckSleeveCylinder(FormClosingEventArgs e)
        {
            // Empty boxes are reported before the range check, each with its own message. Setting
            // e.Cancel keeps the dialog open.
            if (string.IsNullOrEmpty(textBox1.Text) == true)
            {
                Application.MessageBox.ShowError("Size is not set.", this.Text);
                e.Cancel = true;
                return;
            }
            if (string.IsNullOrEmpty(textBox2.Text) == true)
            {
                Application.MessageBox.ShowError("Outer diameter is not set", this.Text);
                e.Cancel = true;
                return;
            }
            // Both values must be at least 0.01. For example, 0.005 in either box skips to the
            // error about values bigger than 0.
            if (this.NominalDiameter >= 0.01 &&
                this.OuterDiameter >= 0.01)
            {
                foreach (double size in usedSizelist)
                {
                    // A first value near any used size is refused, so with 50 already used,
                    // entering 50 again cancels the close. IsNearValue decides what counts as
                    // near.
                    if (Math.Calc.IsNearValue(this.NominalDiameter, size) == true)
                    {
                        Application.MessageBox.ShowError("Size has been already defined.", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }
                // Each check shows one message and returns at the first failure, so only one error
                // appears for each OK.
                return;
            }
            Application.MessageBox.ShowError("Please input the value that is bigger than 0.", this.Text);
            e.Cancel = true;
            return;
        }

        private void FormClosingErrorCheckSleeveCube(FormClosingEventArgs e)
        {
            // Same checks as the cylinder case, with the long side in the first box and the
            // thickness in the second.
            if (string.IsNullOrEmpty(textBox1.Text) == true)
            {
                Application.MessageBox.ShowError("Long side is not set.", this.Text);
                e.Cancel = true;
                return;
            }
            if (string.IsNullOrEmpty(textBox2.Text) == true)
            {
                Application.MessageBox.ShowError("Thickness is not set", this.Text);
                e.Cancel = true;
                return;
            }
            if (this.NominalDiameter >= 0.01 &&
                this.OuterDiameter >= 0.01)
            {
                foreach (double size in usedSizelist)
                {
                    if (Math.Calc.IsNearValue(this.NominalDiameter, size) == true)
                    {
                        Application.MessageBox.ShowError("Long side has been already defined.", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }
                return;
            }
            Application.MessageBox.ShowError("Please input the value that is bigger than 0.", this.Text);
            e.Cancel = true;
            return;
        }

        private void FormClosingErrorCheckSleeveUpper(FormClosingEventArgs e)
        {
            // Only the second box is checked here, and only a negative value is refused, so 0 is
            // accepted.
            if (this.OuterDiameter < 0.0 )
            {
                Application.MessageBox.ShowError("Please input the value that is bigger than 0.", this.Text);
                e.Cancel = true;
                return;
            }
        }

        private void OptionSleeveOuterDiameterSettingsEditDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The checks run only when the result is OK; any other result closes the dialog
            // without them.
            if (this.DialogResult == DialogResult.OK)
            {
                // Each mode has its own check, and any check that sets e.Cancel keeps the dialog
                // open with the values still entered.
                switch (mode)
                {
                case EditMode.SleeveCylinder:
                    {
                        FormClosingErrorCheckSleeveCylinder(e);
                        break;
                    }
                case EditMode.SleeveCube:
                    {
                        FormClosingErrorCheckSleeveCube(e);
                        break;
                    }
                case EditMode.SleeveUpper:
                    {
                        FormClosingErrorCheckSleeveUpper(e);
                        break;
                    }
                }
            }
        }
    }
}
