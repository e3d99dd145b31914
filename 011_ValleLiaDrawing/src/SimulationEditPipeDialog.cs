using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Edits the length of a pipe and the pressure loss per metre of its interval. An empty box
	/// gives the default value back.
	/// </summary>
	public class SimulationEditPipeDialog : InputDialogBase
	{
		private readonly TextBox lengthBox;
		private readonly TextBox pressureBox;
		private readonly double defaultLength;
		private readonly double defaultPressureUnit;

		public SimulationEditPipeDialog(double length, double pressureUnit, double defaultLength, double defaultPressureUnit)
			: base("配管の編集")
		{
			this.defaultLength = defaultLength;
			this.defaultPressureUnit = defaultPressureUnit;
			lengthBox = AddNumberRow("長さ (m)", length, false);
			AddNumberRow("既定の長さ (m)", defaultLength, true);
			pressureBox = AddNumberRow("単位抵抗 (kPa/m)", pressureUnit, false);
			AddNumberRow("既定の単位抵抗 (kPa/m)", defaultPressureUnit, true);
		}

		public double Length => ReadNumber(lengthBox) ?? defaultLength;

		public double PressureUnit => ReadNumber(pressureBox) ?? defaultPressureUnit;

		protected override bool IsValidInput()
		{
			return (lengthBox.Text.Length == 0 || (ReadNumber(lengthBox) ?? -1) >= 0)
				&& (pressureBox.Text.Length == 0 || (ReadNumber(pressureBox) ?? -1) >= 0);
		}
	}
}
