/*
 * Plain holder for an offset point and three axis vectors.
 */
namespace ValleLia.Shading
{
	using ValleLia.Math;

	public class BillboardPlane
	{
		public PointF Offset;
		public PointF XVector;
		public PointF YVector;
		public PointF ZVector;

		public BillboardPlane()
		{
		}
	}
}
