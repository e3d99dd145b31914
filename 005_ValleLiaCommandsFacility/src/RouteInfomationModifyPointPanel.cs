using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The child panel of RouteInfomationModifyPoint: whether the moved texts get a lead line. With
	/// picked texts of both kinds the box shows the third state until a point is being dragged.
	/// </summary>
	public class RouteInfomationModifyPointPanel : FacilityChildPanel
	{
		private CheckBox checkBoxCreateLine;

		private RouteInfomationModifyPointPanel parentPanel;

		public event EventHandler CheckBoxChanged;

		public RouteInfomationModifyPointPanel() : base("引出線")
		{
			checkBoxCreateLine = AddCheck("引出線を作成する");
			checkBoxCreateLine.ThreeState = true;
			checkBoxCreateLine.CheckStateChanged += (sender, e) =>
			{
				if (parentPanel != null)
				{
					parentPanel.CreateLine = CreateLine;
				}
				CheckBoxChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		public CheckState CreateLine
		{
			get { return checkBoxCreateLine.CheckState; }
			set { checkBoxCreateLine.CheckState = value; }
		}

		/// <summary>From now on the box is only checked or unchecked (an indeterminate box becomes unchecked).</summary>
		public void DisableThreeStateCheck()
		{
			if (CreateLine == CheckState.Indeterminate)
			{
				CreateLine = CheckState.Unchecked;
			}
			checkBoxCreateLine.ThreeState = false;
		}

		/// <summary>The context panel's copy: it shows the command panel's state and writes back to it.</summary>
		public void InitContextPanel(RouteInfomationModifyPointPanel panel)
		{
			checkBoxCreateLine.ThreeState = panel.checkBoxCreateLine.ThreeState;
			CreateLine = panel.CreateLine;
			parentPanel = panel;
		}
	}
}
