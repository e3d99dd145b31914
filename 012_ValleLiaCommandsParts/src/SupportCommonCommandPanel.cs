/*
 * Builds a panel of five command buttons and marks as checked only the one whose command string
 * matches the constructor argument; the parameter hooks do nothing.
 */
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;

namespace ValleLia.Commands.Parts
{
	public partial class SupportCommonCommandPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		public SupportCommonCommandPanel(string command)
		{
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
			this.Text = "編集方法";
			// Exact, case-sensitive string comparison: an unmatched or null command leaves all
			// five buttons unchecked.
			this.supportCreateCommandButton.Checked = command == "SupportCreate";
			this.supportEditCommandButton.Checked = command == "SupportEdit";
			this.supportDeleteCommandButton.Checked = command == "SupportDelete";
			this.supportConfirmCommandButton.Checked = command == "SupportConfirm";
			this.supportLinkCommandButton.Checked = command == "SupportLink";
		}
		#region ICommandChildPanel Members

		public virtual void AcquireParameters()
		{ }
		public virtual void UpdateParameters()
		{ }

		#endregion

	}
}
