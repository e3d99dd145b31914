using System;

namespace ValleLia.Drawing { public static partial class ElectricWireMark
{
	/// <summary>
	/// 電線部品の寸法情報です。
	/// </summary>
	[Serializable]
	public struct Size
	{
		/// <summary>
		/// 長さです。
		/// </summary>
		public float Length;

		/// <summary>
		/// 幅です。
		/// </summary>
		public float Width;

		/// <summary>
		/// 直径です。
		/// </summary>
		public float Diameter;

		/// <summary>
		/// 寸法をスケーリングします。
		/// </summary>
		/// <param name="scale">スケール</param>
		public void Scale(float scale)
		{
			// The struct is modified in place; calling this on a copy leaves the original
			// unchanged. For example, a diameter of 3 with a scale of 1.5 becomes 4.5.
			Length = (float)(Length * scale);
			Width = (float)(Width * scale);
			Diameter = (float)(Diameter * scale);
		}
	}
}
}
