using ValleLia.Math;
using Point = ValleLia.Math.Point;
using SpotTypes = ValleLia.Commands.SpotPartsAlignmentPanel.SpotTypes;

namespace ValleLia.Commands.Facility
{
	public partial class StemCreate
	{
		/// <summary>
		/// Places the parts (as preview, or for good) between the first pick and the second as the
		/// alignment panel's kind says: one part at the first point, a row along the line, or a
		/// grid over the rectangle whose corner is the first point carried into the plane of the
		/// second (the "over" kinds space the parts the whole length apart). The rubber shows the
		/// line or rectangle.
		/// </summary>
		private void CreateEntityBase(SelectedPoint selPoint1, SelectedPoint selPoint2)
		{
			rubberItem.Clear();
			if (selPoint1 == null || selPoint2 == null)
			{
				return;
			}
			Point p1 = selPoint1.Point;
			Point p2 = selPoint2.Point;
			switch (spotType)
			{
			case SpotTypes.Line:
			case SpotTypes.OnLine:
			case SpotTypes.LineOver:
			case SpotTypes.OnLineOver:
				AddRubberLine(p1, p2);
				CreateEntityBaseLine(spotType == SpotTypes.LineOver || spotType == SpotTypes.OnLineOver, p1, p2, selPoint1);
				break;
			case SpotTypes.Rectangle:
			case SpotTypes.OnRange:
			case SpotTypes.RectangleOver:
			case SpotTypes.OnRangeOver:
				p1 = Plane.Project(p2, selPoint2.Viewport.Normal, p1);
				CreateEntityBaseRectangle(spotType == SpotTypes.RectangleOver || spotType == SpotTypes.OnRangeOver, p1, p2, selPoint1);
				break;
			default:
				AddRubberPoint(p1);
				CreateEntity(Point.BasePointRound(p1), selPoint1.Viewport, Matrix.FromPlane(selPoint1.Normal, selPoint1.Vector));
				break;
			}
		}
	}
}
