/*
 * Shows a read-only material box for the toilet connection process; SetSetting, required by
 * IAutomaticConnectionProcessPanel, does nothing here but can be overridden.
 */
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public partial class AutomaticConnectionToiletProcessPanel : UserControl, IAutomaticConnectionProcessPanel
	{
		public AutomaticConnectionToiletProcessPanel(UserControl parentPanel)
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		public virtual void SetSetting(AutomaticConnectionSetting setting)
		{
		}
	}
}
