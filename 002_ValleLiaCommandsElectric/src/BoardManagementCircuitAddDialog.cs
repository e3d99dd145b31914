/*
 * Asks for a circuit count: the combo box offers 1 to 20 and then 25 to 50 in steps of five, and
 * CircuitCount reads and writes its integer value.
 */
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    public partial class BoardManagementCircuitAddDialog : Form
    {
        public BoardManagementCircuitAddDialog()
        {
            try
            {
                this.InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // The twenty entries from this loop and the six from the next (25, 30, 35, 40, 45,
                // 50) give 26 choices.
                for (int i = 1; i <= 20; ++i)
                {
                    this.circuitCountComboBox.Items.Add(i.ToString());
                }
                for (int i = 25; i <= 50; i += 5)
                {
                    this.circuitCountComboBox.Items.Add(i.ToString());
                }
            }
            catch
            {
                // Releases the half-built form before the exception propagates.
                base.Dispose(true);
                throw;
            }
        }

        public int CircuitCount
        {
            get
            {
                return this.circuitCountComboBox.ValueInteger;
            }
            set
            {
                this.circuitCountComboBox.ValueInteger = value;
            }
        }
    }
}
