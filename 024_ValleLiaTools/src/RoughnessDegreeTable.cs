/*
 * Correction-factor table for one absolute roughness, read from the sheet whose name embeds that
 * roughness formatted as "0.0#", so 0.5 becomes "0.5" and 1 becomes "1.0".
 */
using System;

namespace ValleLia.Tools
{
	// 絶対粗さ表
	public class RoughnessDegreeTable : XmlTable
	{
		private double roughnessDegree;		//	表示する絶対粗さ

		public RoughnessDegreeTable( double roughnessDegree) : base()
		{
			this.roughnessDegree = roughnessDegree;
		}

        /// <summary>
        /// Excelから取り込む
        /// </summary>
        /// <param name="filename"></param>
        public bool Load(string filename)
		{
			bool isSuccess = base.Load(filename, "絶対粗さ(ε=" + System.String.Format("{0:0.0#}", roughnessDegree) + "mm)に対する補正係数");
			return isSuccess;
		}

		// 流速/管径から補正係数を返す
		public double GetRoughnessDegreeRevice( double velocity, double diameter)
		{
			double revice = 0;
			// Velocity is looked up in the column headers and diameter in the row headers. Both
			// number flags must come from the sheet or from settings, otherwise 1 is returned.
			if (GetValueWithRate(velocity, diameter, ref revice))
				return revice;
			return 1;
		}
	}
}
