/*
 * Holds a vertex position as three floats in sequential layout, filled either from the X, Y and Z
 * of a PointF or from separate values.
 */
using System;
using System.Runtime.InteropServices;

using ValleLia.Math;


namespace ValleLia.Shading
{
	/// <summary>
	/// 位置情報の構造体
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct POSITION_ONLY
	{
		public float x, y, z;

		public POSITION_ONLY(ValleLia.Math.PointF p)
		{
			this.x = p.X;
			this.y = p.Y;
			this.z = p.Z;
		}
		public POSITION_ONLY(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
