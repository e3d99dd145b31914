using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The second child panel of UnifyRoute: display mode, in which the picked routes show or
	/// hide their flow direction instead of being reversed.
	/// </summary>
	public class UnifyRouteDispPanel : FacilityChildPanel
	{
		private CheckBox checkBoxFlowDisplay;

		private RadioButton radioButtonShow;

		private RadioButton radioButtonHide;

		public event EventHandler Panel_Changed;

		public UnifyRouteDispPanel() : base("流れ方向の表示")
		{
			checkBoxFlowDisplay = AddCheck("流れ方向の表示を切り替える");
			radioButtonShow = AddRadio("表示");
			radioButtonHide = AddRadio("非表示", true, 80);
			radioButtonShow.Checked = true;
			radioButtonShow.Enabled = radioButtonHide.Enabled = false;
			checkBoxFlowDisplay.CheckedChanged += (sender, e) =>
			{
				radioButtonShow.Enabled = radioButtonHide.Enabled = FlowDisplayMode;
				Panel_Changed?.Invoke(this, EventArgs.Empty);
			};
			radioButtonShow.CheckedChanged += (sender, e) => Panel_Changed?.Invoke(this, EventArgs.Empty);
		}

		public bool FlowDisplayMode
		{
			get { return checkBoxFlowDisplay.Checked; }
			set { checkBoxFlowDisplay.Checked = value; }
		}

		/// <summary>true: the flow direction is shown; false: hidden.</summary>
		public bool Display
		{
			get { return radioButtonShow.Checked; }
		}
	}
}
