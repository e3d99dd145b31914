/*
 * Holds the rectangle where a measured point is drawn and its depth. Clone returns a copy with the
 * rectangle shifted by an offset and the depth unchanged.
 */
using System;

using ValleLia.Math;
using ValleLia.Drawing;


namespace ValleLia.Shading
{
	/// <summary>
	/// 計測点の表示情報のデータ集合
	/// </summary>
	public class ShadingMeasurePointInfo
	{
		public ValleLia.Math.Rectangle Rectangle;//対象点を描く、描画領域の矩形
		public double Depth;               //深度情報

		public ShadingMeasurePointInfo Clone(ValleLia.Math.Point offset)
		{
			ShadingMeasurePointInfo retVal = new ShadingMeasurePointInfo();
			retVal.Rectangle = this.Rectangle;
			retVal.Depth = this.Depth;
			retVal.Rectangle += offset;
			return (retVal);
		}
	}
}
