using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// value.Round() as the panels call it: the value rounded as Point.Round rounds coordinates
	/// (Calc.Round, three decimals).
	/// </summary>
	internal static class DoubleExtensions
	{
		public static double Round(this double value)
		{
			return Calc.Round(value);
		}
	}
}
