using System;
using System.Windows.Forms;
using ComboBox = System.Windows.Forms.ComboBox;
using ExtendedDecorationType = ValleLia.Entities.Facility.RouteInfomationText.ExtendedDecorationType;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The context panel of the circuit number texts: the frame and the angle of the command's
	/// RouteInfomationTextCreateCircuitNumberPanel, changed here and written back to it.
	/// </summary>
	public class RouteInfomationTextCreateCircuitNumberContextPanel : FacilityChildPanel
	{
		public RouteInfomationTextCreateCircuitNumberContextPanel(RouteInfomationTextCreateCircuitNumberPanel panel,
			TextCreatePanelFormat1 panelFormat, RouteInfomationTextCreate command) : base("回路番号")
		{
			ComboBox comboBoxDecoration = AddCombo("囲み", Enum.GetNames(typeof(ExtendedDecorationType)));
			TextBox textBoxAngle = AddText("角度", panel.Angle.ToString());
			comboBoxDecoration.SelectedItem = panel.ExtendedDecoration;
			comboBoxDecoration.Enabled = panel.IsManualExtendedDecoration;
			comboBoxDecoration.SelectedIndexChanged += (sender, e) => panel.ExtendedDecoration = comboBoxDecoration.Text;
			textBoxAngle.TextChanged += (sender, e) => panel.Angle = ToDouble(textBoxAngle, panel.Angle);
		}
	}
}
