/*
 * Keeps the settings of a PackingUpdatePanel and a PackingUpdatePanel2 in sync with this control.
 * The constructor copies their values into the radio buttons, check box and length box through
 * InitParam. After that, each control's change handler writes the new value back to the matching
 * panel. The bStarted flag stays false until InitParam finishes, so the change events raised while
 * the initial values are set are not echoed back. Either panel may be null; its controls then keep
 * their designer defaults and their changes are not forwarded.
 */
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    public partial class PackingUpdateContextPanel : UserControl
    {
        private PackingUpdatePanel panel;
        private PackingUpdatePanel2 panel2;
        /// <summary>
        /// False while the constructor loads values; the handlers write to the panels only once
        /// InitParam sets it true.
        /// </summary>
        private bool bStarted;
        //-------------------------------------------------------
        public PackingUpdateContextPanel(PackingUpdatePanel panel, PackingUpdatePanel2 panel2)
        {
            bool initialized = false;
            // If InitializeComponent, the font setup or InitParam throws, the finally block
            // disposes the half-built control before the exception propagates.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.bStarted = false;

                this.panel = panel;
                this.panel2 = panel2;

                InitParam();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    Dispose();
            }
        }
        //-------------------------------------------------------
        public int PackingMode
        {
            get
            {
                // Purpose, input and none map to 0, 1 and 2; with no button checked the getter
                // falls back to 0, the same as purpose.
                if (this.radioButtonPurpose.Checked)
                    return 0;
                if (this.radioButtonInput.Checked)
                    return 1;
                if (this.radioButtonNone.Checked)
                    return 2;
                return 0;
            }
            set
            {
                // All three are cleared first so that only the button chosen below ends up
                // checked. Each change raises radioButtonPurpose_CheckedChanged, so once bStarted
                // is true the panel can briefly receive 0 before the final value.
                this.radioButtonPurpose.Checked = false;
                this.radioButtonInput.Checked = false;
                this.radioButtonNone.Checked = false;

                switch (value)
                {
                    case 1:
                        this.radioButtonInput.Checked = true;
                        break;
                    case 2:
                        this.radioButtonNone.Checked = true;
                        break;
                    // Any value other than 1 or 2, for example 5 or -1, selects purpose.
                    default:
                        this.radioButtonPurpose.Checked = true;
                        break;
                }
            }
        }
        //-------------------------------------------------------
        public int RadioMode
        {
            get
            {
                if (this.radioButtonSingle.Checked)
                    return 0;
                if (this.radioButtonArea.Checked)
                    return 1;
                if (this.radioButtonAll.Checked)
                    return 2;
                return 0;
            }
            set
            {
                // Same scheme as PackingMode: single, area and all are 0, 1 and 2, and
                // out-of-range values select single.
                this.radioButtonSingle.Checked = false;
                this.radioButtonArea.Checked = false;
                this.radioButtonAll.Checked = false;

                switch (value)
                {
                    case 1:
                        this.radioButtonArea.Checked = true;
                        break;
                    case 2:
                        this.radioButtonAll.Checked = true;
                        break;
                    default:
                        this.radioButtonSingle.Checked = true;
                        break;
                }
            }
        }
        //-------------------------------------------------------
        public bool Reverse
        {
            get
            {
                // A hidden check box reports false whatever its checked state, and
                // checkBoxReverse_CheckedChanged then passes false on to the panel.
                if (this.checkBoxReverse.Visible)
                    return this.checkBoxReverse.Checked;
                return false;
            }
            set
            {
                this.checkBoxReverse.Checked = value;
            }
        }
        //-------------------------------------------------------
        private void InitParam()
        {
            if (panel != null)
            {
                // PackingMode is set before SetPackingLengthEnable, so the length box is enabled
                // only if the panel's mode is input.
                PackingMode = panel.PackingMode;
                textBoxWithUnitPacking.ValueDouble = panel.Length;
                SetPackingLengthEnable();
                checkBoxReverse.Enabled = panel.ReverseEnabled;
                Reverse = panel.Reverse;
            }
            if (panel2 != null)
            {
                RadioMode = panel2.RadioMode;
            }
            // From here on, every control change is written back to the panels.
            bStarted = true;
        }
        //-------------------------------------------------------
        private void SetPackingLengthEnable()
        {
            // The length can be edited only in input mode.
            textBoxWithUnitPacking.Enabled = this.radioButtonInput.Checked;
        }
        //-------------------------------------------------------
        private void textBoxWithUnitPacking_TextChanged_1(object sender, System.EventArgs e)
        {
            // Every text change, including each keystroke, pushes ValueDouble to panel.Length.
            if (bStarted && panel != null)
            {
                panel.Length = textBoxWithUnitPacking.ValueDouble;
            }
        }
        //-------------------------------------------------------
        private void radioButtonPurpose_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted && panel != null)
            {
                panel.PackingMode = PackingMode;
            }
            // Runs even before bStarted is set, so the length box follows the radio selection
            // during setup as well.
            SetPackingLengthEnable();
        }
        //-------------------------------------------------------
        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted && panel2 != null)
            {
                panel2.RadioMode = RadioMode;
            }
        }
        //-------------------------------------------------------
        private void checkBoxReverse_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted && panel != null)
            {
                panel.Reverse = Reverse;
            }
        }
        //-------------------------------------------------------
    }
}
