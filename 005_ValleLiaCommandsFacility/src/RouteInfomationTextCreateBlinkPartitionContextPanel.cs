using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using ExtendedDecorationTypeForBlinkPartition = ValleLia.Entities.Facility.BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The context panel of the blink partition texts: the mark, the angle and the column display
	/// of the command's RouteInfomationTextCreateBlinkPartitionPanel, changed here and written back to it.
	/// </summary>
	public class RouteInfomationTextCreateBlinkPartitionContextPanel : FacilityChildPanel
	{
		public RouteInfomationTextCreateBlinkPartitionContextPanel(RouteInfomationTextCreateBlinkPartitionPanel panel,
			TextCreatePanelFormat1 panelFormat) : base("点滅区分")
		{
			ComboBox comboBoxDecoration = AddCombo("記号", Enum.GetNames(typeof(ExtendedDecorationTypeForBlinkPartition)));
			TextBox textBoxAngle = AddText("角度", panel.Angle.ToString());
			CheckBox checkBoxColumnDisplay = AddCheck("列で表示する");
			comboBoxDecoration.SelectedItem = panel.ExtendedDecoration;
			checkBoxColumnDisplay.Checked = panel.IsColumnDisplay;
			comboBoxDecoration.SelectedIndexChanged += (sender, e) => panel.ExtendedDecoration = comboBoxDecoration.Text;
			textBoxAngle.TextChanged += (sender, e) => panel.Angle = ToDouble(textBoxAngle, panel.Angle);
			checkBoxColumnDisplay.CheckedChanged += (sender, e) => panel.IsColumnDisplay = checkBoxColumnDisplay.Checked;
		}
	}
}
