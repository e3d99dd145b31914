/*
 * Lets the user pick the replace target with three radio buttons, stores that choice as one
 * integer parameter and raises OnRadioButton_Changed whenever any button's check state changes.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public partial class TextReplaceTargetPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// The stored value is 0 for radioButtonAll, 1 for radioButtonCur and 2 for radioButtonSel.
        /// </summary>
        const string PARAMETER_RADIOBUTTON_TARGET = "CmdPanel.General.TextReplaceTargetPanel.radioButton";

        public TextReplaceTargetPanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "対象";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public virtual void AcquireParameters()
        {
            // パラメーターを記憶していないときは取得した値は0になる
            int targetValue = Parameters.GetInt32(PARAMETER_RADIOBUTTON_TARGET, 0);
            // Any value other than 1 or 2, including the default 0 when nothing was saved, checks
            // radioButtonAll.
            switch (targetValue)
            {
                case 1:
                case 2:
                    radioButtonAll.Checked = false;
                    break;
                default:
                    radioButtonAll.Checked = true;
                    break;
            }
            radioButtonCur.Checked = targetValue == 1;
            radioButtonSel.Checked = targetValue == 2;
        }

        public virtual void UpdateParameters()
        {
            int targetV = 0;
            // Falls back to 0 when neither radioButtonCur nor radioButtonSel is checked.
            if (radioButtonCur.Checked)
            {
                targetV = 1;
            }
            else if (radioButtonSel.Checked)
            {
                targetV = 2;
            }
            Parameters.set_Int32(PARAMETER_RADIOBUTTON_TARGET, targetV);
        }

        /// <summary>
        /// This handler is attached to all three buttons, so one change of selection usually raises
        /// the event twice: once for the button being unchecked and once for the one being checked.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            OnRadioButton_Changed(null, null);
        }
    }
}
