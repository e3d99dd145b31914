using System;
using ValleLia.Math;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 円弧寸法情報を保持するクラスです。
	/// </summary>
	[Serializable]
	public class CurveInfo
	{
		/// <summary>
		/// 中心点です。
		/// </summary>
		public Point Center;

		/// <summary>
		/// 法線ベクトルです。
		/// </summary>
		public Point Normal;

		/// <summary>
		/// 集合線の方向ベクトルです。
		/// </summary>
		public Point Vector;

		/// <summary>
		/// X方向の半径です。
		/// </summary>
		public double XRadius;

		/// <summary>
		/// Y方向の半径です。
		/// </summary>
		public double YRadius;
	}
}
