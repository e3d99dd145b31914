using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Edits the name and the loss coefficient of a duct fitting; the pressure loss is the
	/// coefficient times the dynamic pressure of its interval.
	/// </summary>
	public class SimulationEditDuctJointDialog : InputDialogBase
	{
		private readonly TextBox nameBox;
		private readonly TextBox coefficientBox;
		private readonly double defaultCoefficient;
		private readonly double dynamicPressure;

		public SimulationEditDuctJointDialog(string displayName, string objectName, double coefficient, double defaultCoefficient, int count, double dynamicPressure)
			: base("継手の編集")
		{
			this.defaultCoefficient = defaultCoefficient;
			this.dynamicPressure = dynamicPressure;
			AddTextRow("部品", objectName, true);
			nameBox = AddTextRow("名称", displayName, false);
			coefficientBox = AddNumberRow("局部抵抗係数", coefficient, false);
			AddNumberRow("既定の局部抵抗係数", defaultCoefficient, true);
			AddNumberRow("個数", count, true);
			AddNumberRow("動圧 (Pa)", dynamicPressure, true);
		}

		public string DisplayName => nameBox.Text;

		public double Coefficient => ReadNumber(coefficientBox) ?? defaultCoefficient;

		public double Pressure => Coefficient * dynamicPressure;

		protected override bool IsValidInput()
		{
			return coefficientBox.Text.Length == 0 || (ReadNumber(coefficientBox) ?? -1) >= 0;
		}
	}
}
