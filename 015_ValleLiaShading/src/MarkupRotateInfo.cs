using System;
using System.Drawing;

namespace ValleLia.Shading
{
	/// <summary>
	/// 回転情報: the centre that markup items turn about, the point where the drag began and the
	/// angle in degrees (0 up to 360), all in markup coordinates.
	/// </summary>
	public class MarkupRotateInfo
	{
		public PointF CenterPoint;
		public PointF BasePoint;
		public float Angle;
	}
}
