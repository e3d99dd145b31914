using System;

namespace ValleLia.Math
{
	public static partial class StringConvert
	{
		public static double ToDouble( string value )
		{
			double result;
			return double.TryParse( value, out result ) ? result : 0.0;
		}
	}
}
