/*
 * Water property table indexed by temperature in the row headers, read from a fixed sheet name and
 * interpolated linearly between rows.
 */
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 水の動粘度
	/// </summary>
	public class WaterTable : XmlTable
	{
		public WaterTable() : base()
		{
		}
        /// <summary>
        /// Excelから取り込む
        /// </summary>
        /// <param name="filename"></param>
		public bool Load(string filename)
		{
			return Load(filename, "水の動粘度");
		}
		// 水の動粘度を温度から補間して返す
		public double GetKineticViscosity(double temperature)
		{
			double value = 0;
			// Column 2 is scaled by 1.0E-6, so a stored 1.004 gives 1.004E-6. A temperature
			// outside the rows, or a sheet without RowNumber, gives 0.
			if (GetValueWithRowRate(temperature, 2, ref value))
				return value * 1.0E-6;
			return 0;
		}
		// 水の密度（温度、水の単位体積当たり重量(gf/cm3)）を値の近くから返す
		public double GetDensity(double temperature)
		{
			double value = 0;
			// Column 0 is interpolated in the same way, not snapped to the nearest row.
			if (GetValueWithRowRate(temperature, 0, ref value))
				return value ;
			return 0;
		}
	}
}
