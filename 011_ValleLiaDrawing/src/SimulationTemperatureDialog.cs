/*
 * Collects one water temperature in °C through a single number row.
 */
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Sets the water temperature of the lifting height calculation.
	/// </summary>
	public class SimulationTemperatureDialog : InputDialogBase
	{
		private readonly TextBox temperatureBox;

		public SimulationTemperatureDialog()
			: base("水温の設定")
		{
			temperatureBox = AddNumberRow("水温 (℃)", 0, false);
		}

		public double Temperature
		{
			// Unreadable text reads as 0, but IsValidInput refuses such text when the dialog
			// checks its input.
			get { return ReadNumber(temperatureBox) ?? 0; }
			// The current culture is used, so the decimal separator matches the one the user
			// types.
			set { temperatureBox.Text = value.ToString(System.Globalization.CultureInfo.CurrentCulture); }
		}

		protected override bool IsValidInput()
		{
			return ReadNumber(temperatureBox).HasValue;
		}
	}
}
