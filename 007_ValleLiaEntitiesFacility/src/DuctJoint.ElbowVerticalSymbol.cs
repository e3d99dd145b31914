/*
 * Builds the single-line drawing for an elbow joint seen end-on, and computes a few layout values
 * for the other duct-joint shapes. The two symbol builders share one sequence: find the view
 * direction in model space, shorten the legs where a vertical mark is drawn, add that mark for an
 * unconnected joint, then clip the legs against the duct outline projected onto the view plane.
 * The results are returned as keyed primitive collections, with suffixes added to the keys so
 * entries from different sub-drawings stay separate. The remaining helpers return split points
 * along a duct side, a collar part ID, and an S-curve slope angle.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System.Resources;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
	{
		/// <summary>
		/// Returns the primitives for a single-line elbow whose legs are chained items 1 and 2,
		/// sized from item1's Size.Value1. Returns an empty collection when item2 is not IsVertical
		/// to the view direction and item1 points away from the viewer. Leg 1 runs from item1's
		/// point to BasePoint, and leg 2 runs from item2's point to BasePoint, before the
		/// adjustments below move either end.
		/// </summary>
		private ValleLia.Primitives.Primitives GetPrimitivesSingleElbowVerticalSymbol(IDrawingSurface drawingSurface, bool isConnected, string initKey, ChainedItem item1, ChainedItem item2)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			// The screen Z axis mapped back through the reverse transform gives the view direction
			// in model space; the rest of the method compares every vector against it.
			Point point = Point.ZVector;
			point *= drawingSurface.TransformReverseMatrix;
			bool isPerpendicular = item1.Vector.IsVertical(item2.Vector);
			bool canDraw = item2.Vector.IsVertical(point) || item1.Vector.ComponentsOfVector(point) >= 0.0;
			// The early return below handles a false canDraw, so from there on leg 1 starts
			// enabled only when the two legs are not IsVertical to each other.
			bool drawLeg1 = !canDraw || !isPerpendicular;
			bool drawLeg2 = true;
			Point currentPoint = GetSingleChainItemPoint(item1, drawingSurface);
			Point empty = BasePoint;
			Point currentPoint2 = GetSingleChainItemPoint(item2, drawingSurface);
			Point empty2 = BasePoint;
			if (!canDraw)
			{
				return primitives;
			}
			// This block runs only when item1 is not IsVertical to the view direction. It pulls
			// the legs back to make room for the vertical mark and works out the mark's angle.
			if (!item1.Vector.IsVertical(point))
			{
				bool towardViewer = item1.Vector.ComponentsOfVector(point) >= 0.0;
				// Half the duct size, in model units. With the paper-size setting on, half the
				// fixed vertical-duct width or height on paper is used instead, divided by
				// TransformScale to convert it to model units. The width is chosen when item1's
				// YVector is horizontal on the surface.
				double pullBack = item1.Size.Value1 * 0.5;
				if (base.SingleLineSetting.VertialDuctPaperSize)
				{
					Point yVector = item1.YVector;
					if (IsHorizontalVector(yVector, drawingSurface))
					{
						pullBack = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale * 0.5;
					}
					else
					{
						pullBack = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale * 0.5;
					}
				}
				// A zero size falls back to the default single-line length. Only a size-derived
				// value is multiplied by the viewport's single-line scale, because the paper-size
				// value is already converted.
				if (Calc.IsNearZero(pullBack))
				{
					pullBack = this.GetSingleLength(1, drawingSurface);
				}
				else if (!base.SingleLineSetting.VertialDuctPaperSize)
				{
					pullBack = this.get_SingleScale(drawingSurface.ViewportID) * pullBack;
				}
				// When the mark is hidden at this scale, no pull-back is applied and the legs meet
				// at BasePoint.
				if (IsHideMarkScale(drawingSurface, 1.0))
				{
					pullBack = 0.0;
				}
				Point yVector2 = item1.YVector;
				// The offset runs along item2 and is weighted by how much item2 lines up with
				// item1's YVector. For example, with a pull-back of 50 and item2 along YVector the
				// offset is 50, while with item2 perpendicular to YVector it is 0.
				Point value = item2.Vector * System.Math.Abs(yVector2.ComponentsOfVector(item2.Vector)) * pullBack;
				currentPoint -= value;
				// 0 or 180 degrees, depending on whether item1's YVector leans toward item2's
				// direction (or against it when item2 is IsVertical to the view).
				double markAngle;
				if (towardViewer)
				{
					if (item2.Vector.IsVertical(point))
					{
						Point point3 = -item2.Vector;
						Point yVector3 = item1.YVector;
						markAngle = ((yVector3.ComponentsOfVector(point3) >= 0.0) ? 0.0 : 180.0);
					}
					else
					{
						Point yVector4 = item1.YVector;
						markAngle = ((yVector4.ComponentsOfVector(item2.Vector) >= 0.0) ? 0.0 : 180.0);
					}
					// Toward the viewer, the end of leg 2 moves by the offset. Away from the
					// viewer, the end of leg 1 moves back instead.
					empty2 += value;
				}
				else
				{
					Point yVector5 = item1.YVector;
					markAngle = ((yVector5.ComponentsOfVector(item2.Vector) >= 0.0) ? 0.0 : 180.0);
					empty -= value;
				}
				// Only an unconnected joint gets the vertical mark. It is drawn from a copy, so
				// setting Point and flipping Vector do not change the caller's chained items.
				if (!isConnected)
				{
					ChainedItem chainedItem = new ChainedItem();
					chainedItem.Copy(item1);
					ChainedItem chainedItem2 = chainedItem;
					// When item2, not item1, lies along the view direction, the mark is based on a
					// reversed copy of item2, and its angle is measured against item1 instead.
					if (!item1.Vector.IsParallel(point) && item2.Vector.IsParallel(point))
					{
						ChainedItem chainedItem3 = new ChainedItem();
						chainedItem3.Copy(item2);
						chainedItem2 = chainedItem3;
						chainedItem3.Vector *= -1.0;
						Point yVector6 = chainedItem3.YVector;
						markAngle = ((yVector6.ComponentsOfVector(item1.Vector) >= 0.0) ? 0.0 : 180.0);
					}
					Point basePoint = BasePoint;
					chainedItem2.Point = basePoint;
					ValleLia.Primitives.Primitives primitivesSingleVMark;
					// An empty angle array is passed when item1 points straight at the viewer.
					// Otherwise the single computed angle is passed.
					if (towardViewer && item1.Vector.IsParallel(point))
					{
						double[] vAngle = new double[0];
						primitivesSingleVMark = GetPrimitivesSingleVMark(chainedItem2, this[drawingSurface.BaseViewportID], drawingSurface, vAngle);
					}
					else
					{
						double[] vAngle = new double[]
						{
							markAngle
						};
						primitivesSingleVMark = GetPrimitivesSingleVMark(chainedItem2, this[drawingSurface.BaseViewportID], drawingSurface, vAngle);
					}
					Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator = primitivesSingleVMark.Keys.GetEnumerator();
					if (enumerator.MoveNext())
					{
						do
						{
							string current = enumerator.Current;
							// initKey is appended so the mark's keys do not clash with the leg
							// entries suffixed "1" and "2".
							primitives.Add(current + initKey, primitivesSingleVMark[current]);
						}
						while (enumerator.MoveNext());
					}
				}
			}
			// The view plane through BasePoint, together with rectangle2, the duct cross-section
			// projected onto it and aligned with item1's direction. This projected outline is what
			// the legs are clipped against.
			Plane plane = default(Plane);
			plane.Point = BasePoint;
			plane.Normal = point;
			Rectangle rectangle = item1.GetRectangle();
			Rectangle rectangle2 = default(Rectangle);
			rectangle2.Center = BasePoint;
			rectangle2.Normal = point;
			rectangle2.Vector = item1.Vector;
			// The paper-size override replaces the cross-section with the fixed vertical-duct
			// sizes. Unlike the pull-back, these sizes are also multiplied by the single-line
			// scale.
			if (base.SingleLineSetting.VertialDuctPaperSize)
			{
				Point yVector7 = item1.YVector;
				if (IsHorizontalVector(yVector7, drawingSurface))
				{
					double vductH = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Width = this.get_SingleScale(drawingSurface.ViewportID) * vductH;
					double vductW = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Height = this.get_SingleScale(drawingSurface.ViewportID) * vductW;
				}
				else
				{
					double vductH2 = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Width = this.get_SingleScale(drawingSurface.ViewportID) * vductH2;
					double vductW2 = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Height = this.get_SingleScale(drawingSurface.ViewportID) * vductW2;
				}
			}
			Point bottom = rectangle.Bottom;
			Point point4 = plane.Project(bottom);
			Point top = rectangle.Top;
			Point point5 = plane.Project(top);
			Line line = new Line(point5, point4);
			// The projected height is the distance between the projected top and bottom edge
			// points, and the projected width is taken the same way from the left and right
			// points.
			rectangle2.Height = line.Length();
			Point left = rectangle.Left;
			Point point6 = plane.Project(left);
			Point right = rectangle.Right;
			Point point7 = plane.Project(right);
			Line line2 = new Line(point7, point6);
			rectangle2.Width = line2.Length();
			// Item1 points at the viewer, so leg 1 is hidden. Leg 2 is redrawn along the view
			// plane from where it crosses the projected outline to the projected base. If the
			// intersection is not On, leg 2 is hidden as well. If it is On with three or fewer
			// points, leg 2 keeps its earlier ends.
			if (item1.Vector.IsParallel(point) && item1.Vector.ComponentsOfVector(point) >= 0.0)
			{
				Point singleChainItemPoint = GetSingleChainItemPoint(item2, drawingSurface);
				Point point8 = plane.Project(singleChainItemPoint);
				Point basePoint2 = BasePoint;
				Point point9 = plane.Project(basePoint2);
				PointArray pointArray = new PointArray();
				drawLeg1 = false;
				Line line3 = new Line(point8, point9);
				if (rectangle2.Intersect3D(line3, pointArray) == Rectangle.ContainsRes.On)
				{
					if (pointArray.Count > 3)
					{
						currentPoint2 = pointArray[1];
						empty2 = point9;
					}
				}
				else
				{
					drawLeg2 = false;
				}
			}
			// This is the mirror of the case above for item2 pointing at the viewer: leg 2 is
			// hidden, and leg 1 is clipped to the outline or hidden.
			if (item2.Vector.IsParallel(point) && item2.Vector.ComponentsOfVector(point) >= 0.0)
			{
				Point singleChainItemPoint2 = GetSingleChainItemPoint(item1, drawingSurface);
				Point point10 = plane.Project(singleChainItemPoint2);
				Point basePoint3 = BasePoint;
				Point value2 = plane.Project(basePoint3);
				Point basePoint4 = BasePoint;
				rectangle2.Center = basePoint4;
				PointArray pointArray2 = new PointArray();
				drawLeg2 = false;
				Line line4 = new Line(point10, value2);
				if (rectangle2.Intersect3D(line4, pointArray2) == Rectangle.ContainsRes.On)
				{
					if (pointArray2.Count > 3)
					{
						currentPoint = pointArray2[1];
						empty = value2;
					}
				}
				else
				{
					drawLeg1 = false;
				}
			}
			// When item2 is IsVertical to the view, leg 1 starts again at item1's own point, which
			// drops the pull-back offset. Leg 1 is hidden if that point falls Between the outline
			// while item1 points away from the viewer.
			if (item2.Vector.IsVertical(point))
			{
				currentPoint = this.GetSingleChainItemPoint(item1, drawingSurface);
				if (rectangle2.Contains3D(currentPoint) == Rectangle.ContainsRes.Between && item1.Vector.ComponentsOfVector(point) < 0.0)
				{
					drawLeg1 = false;
				}
			}
			if (drawLeg1)
			{
				// The suffixes "1" and "2" keep the entries of the two legs apart when the line
				// helper returns the same keys for both.
				ValleLia.Primitives.Primitives primitivesSingleLine = this.GetPrimitivesSingleLine(currentPoint, empty, false, 1.0);
				Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator2 = primitivesSingleLine.Keys.GetEnumerator();
				if (enumerator2.MoveNext())
				{
					do
					{
						string current2 = enumerator2.Current;
						string value3 = "1";
						primitives.Add(current2 + value3, primitivesSingleLine[current2]);
					}
					while (enumerator2.MoveNext());
				}
			}
			if (drawLeg2)
			{
				ValleLia.Primitives.Primitives primitivesSingleLine2 = this.GetPrimitivesSingleLine(currentPoint2, empty2, false, 1.0);
				Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator3 = primitivesSingleLine2.Keys.GetEnumerator();
				if (enumerator3.MoveNext())
				{
					do
					{
						string current3 = enumerator3.Current;
						string value4 = "2";
						primitives.Add(current3 + value4, primitivesSingleLine2[current3]);
					}
					while (enumerator3.MoveNext());
				}
			}
			// Keeps this object reachable until the result is returned.
			GC.KeepAlive(this);
			return primitives;
		}
		/// <summary>
		/// Same steps as the method above, for the cardboard rectangular elbow. The only difference
		/// is that the non-paper pull-back is half of item1's Size.WOutside instead of Size.Value1.
		/// </summary>
		private ValleLia.Primitives.Primitives GetPrimitivesSingleCardboardRectElbowVerticalSymbol(IDrawingSurface drawingSurface, bool isConnected, string initKey, ChainedItem item1, ChainedItem item2)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			Point point = Point.ZVector;
			point *= drawingSurface.TransformReverseMatrix;
			bool isPerpendicular = item1.Vector.IsVertical(item2.Vector);
			bool canDraw = item2.Vector.IsVertical(point) || item1.Vector.ComponentsOfVector(point) >= 0.0;
			bool drawLeg1 = !canDraw || !isPerpendicular;
			bool drawLeg2 = true;
			Point currentPoint = GetSingleChainItemPoint(item1, drawingSurface);
			Point empty = BasePoint;
			Point currentPoint2 = GetSingleChainItemPoint(item2, drawingSurface);
			Point empty2 = BasePoint;
			if (!canDraw)
			{
				return primitives;
			}
			// Runs only when item1 is not IsVertical to the view direction. It shortens the legs
			// by the pull-back and sets the mark angle.
			if (!item1.Vector.IsVertical(point))
			{
				bool towardViewer = item1.Vector.ComponentsOfVector(point) >= 0.0;
				double pullBack = item1.Size.WOutside * 0.5;
				if (base.SingleLineSetting.VertialDuctPaperSize)
				{
					Point yVector = item1.YVector;
					if (IsHorizontalVector(yVector, drawingSurface))
					{
						pullBack = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale * 0.5;
					}
					else
					{
						pullBack = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale * 0.5;
					}
				}
				if (Calc.IsNearZero(pullBack))
				{
					pullBack = this.GetSingleLength(1, drawingSurface);
				}
				else if (!base.SingleLineSetting.VertialDuctPaperSize)
				{
					pullBack = this.get_SingleScale(drawingSurface.ViewportID) * pullBack;
				}
				if (IsHideMarkScale(drawingSurface, 1.0))
				{
					pullBack = 0.0;
				}
				Point yVector2 = item1.YVector;
				// The offset is the pull-back along item2, scaled by the absolute YVector·item2
				// component. It is zero when item2 is perpendicular to item1's YVector.
				Point value = item2.Vector * System.Math.Abs(yVector2.ComponentsOfVector(item2.Vector)) * pullBack;
				currentPoint -= value;
				double markAngle;
				if (towardViewer)
				{
					if (item2.Vector.IsVertical(point))
					{
						Point point3 = -item2.Vector;
						Point yVector3 = item1.YVector;
						markAngle = ((yVector3.ComponentsOfVector(point3) >= 0.0) ? 0.0 : 180.0);
					}
					else
					{
						Point yVector4 = item1.YVector;
						markAngle = ((yVector4.ComponentsOfVector(item2.Vector) >= 0.0) ? 0.0 : 180.0);
					}
					empty2 += value;
				}
				else
				{
					Point yVector5 = item1.YVector;
					markAngle = ((yVector5.ComponentsOfVector(item2.Vector) >= 0.0) ? 0.0 : 180.0);
					empty -= value;
				}
				// The mark is drawn on a copy of the chained item placed at BasePoint, with
				// initKey appended to its keys.
				if (!isConnected)
				{
					ChainedItem chainedItem = new ChainedItem();
					chainedItem.Copy(item1);
					ChainedItem chainedItem2 = chainedItem;
					if (!item1.Vector.IsParallel(point) && item2.Vector.IsParallel(point))
					{
						ChainedItem chainedItem3 = new ChainedItem();
						chainedItem3.Copy(item2);
						chainedItem2 = chainedItem3;
						chainedItem3.Vector *= -1.0;
						Point yVector6 = chainedItem3.YVector;
						markAngle = ((yVector6.ComponentsOfVector(item1.Vector) >= 0.0) ? 0.0 : 180.0);
					}
					Point basePoint = BasePoint;
					chainedItem2.Point = basePoint;
					ValleLia.Primitives.Primitives primitivesSingleVMark;
					if (towardViewer && item1.Vector.IsParallel(point))
					{
						double[] vAngle = new double[0];
						primitivesSingleVMark = GetPrimitivesSingleVMark(chainedItem2, this[drawingSurface.BaseViewportID], drawingSurface, vAngle);
					}
					else
					{
						double[] vAngle = new double[]
						{
							markAngle
						};
						primitivesSingleVMark = GetPrimitivesSingleVMark(chainedItem2, this[drawingSurface.BaseViewportID], drawingSurface, vAngle);
					}
					Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator = primitivesSingleVMark.Keys.GetEnumerator();
					if (enumerator.MoveNext())
					{
						do
						{
							string current = enumerator.Current;
							primitives.Add(current + initKey, primitivesSingleVMark[current]);
						}
						while (enumerator.MoveNext());
					}
				}
			}
			// Projects item1's cross-section onto the view plane to get the outline rectangle2,
			// which the legs are clipped against.
			Plane plane = default(Plane);
			plane.Point = BasePoint;
			plane.Normal = point;
			Rectangle rectangle = item1.GetRectangle();
			Rectangle rectangle2 = default(Rectangle);
			rectangle2.Center = BasePoint;
			rectangle2.Normal = point;
			rectangle2.Vector = item1.Vector;
			if (base.SingleLineSetting.VertialDuctPaperSize)
			{
				Point yVector7 = item1.YVector;
				if (IsHorizontalVector(yVector7, drawingSurface))
				{
					double vductH = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Width = this.get_SingleScale(drawingSurface.ViewportID) * vductH;
					double vductW = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Height = this.get_SingleScale(drawingSurface.ViewportID) * vductW;
				}
				else
				{
					double vductH2 = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Width = this.get_SingleScale(drawingSurface.ViewportID) * vductH2;
					double vductW2 = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rectangle.Height = this.get_SingleScale(drawingSurface.ViewportID) * vductW2;
				}
			}
			Point bottom = rectangle.Bottom;
			Point point4 = plane.Project(bottom);
			Point top = rectangle.Top;
			Point point5 = plane.Project(top);
			Line line = new Line(point5, point4);
			rectangle2.Height = line.Length();
			Point left = rectangle.Left;
			Point point6 = plane.Project(left);
			Point right = rectangle.Right;
			Point point7 = plane.Project(right);
			Line line2 = new Line(point7, point6);
			rectangle2.Width = line2.Length();
			// Item1 faces the viewer: leg 1 is hidden and leg 2 is clipped to the outline. Leg 2
			// is hidden when the intersection is not On.
			if (item1.Vector.IsParallel(point) && item1.Vector.ComponentsOfVector(point) >= 0.0)
			{
				Point singleChainItemPoint = GetSingleChainItemPoint(item2, drawingSurface);
				Point point8 = plane.Project(singleChainItemPoint);
				Point basePoint2 = BasePoint;
				Point point9 = plane.Project(basePoint2);
				PointArray pointArray = new PointArray();
				drawLeg1 = false;
				Line line3 = new Line(point8, point9);
				if (rectangle2.Intersect3D(line3, pointArray) == Rectangle.ContainsRes.On)
				{
					if (pointArray.Count > 3)
					{
						currentPoint2 = pointArray[1];
						empty2 = point9;
					}
				}
				else
				{
					drawLeg2 = false;
				}
			}
			// Item2 faces the viewer: leg 2 is hidden and leg 1 is clipped to the outline. Leg 1
			// is hidden when the intersection is not On.
			if (item2.Vector.IsParallel(point) && item2.Vector.ComponentsOfVector(point) >= 0.0)
			{
				Point singleChainItemPoint2 = GetSingleChainItemPoint(item1, drawingSurface);
				Point point10 = plane.Project(singleChainItemPoint2);
				Point basePoint3 = BasePoint;
				Point value2 = plane.Project(basePoint3);
				Point basePoint4 = BasePoint;
				rectangle2.Center = basePoint4;
				PointArray pointArray2 = new PointArray();
				drawLeg2 = false;
				Line line4 = new Line(point10, value2);
				if (rectangle2.Intersect3D(line4, pointArray2) == Rectangle.ContainsRes.On)
				{
					if (pointArray2.Count > 3)
					{
						currentPoint = pointArray2[1];
						empty = value2;
					}
				}
				else
				{
					drawLeg1 = false;
				}
			}
			// Resets the start of leg 1 to item1's point, and hides leg 1 when that point is
			// Between the outline and item1 points away from the viewer.
			if (item2.Vector.IsVertical(point))
			{
				currentPoint = this.GetSingleChainItemPoint(item1, drawingSurface);
				if (rectangle2.Contains3D(currentPoint) == Rectangle.ContainsRes.Between && item1.Vector.ComponentsOfVector(point) < 0.0)
				{
					drawLeg1 = false;
				}
			}
			if (drawLeg1)
			{
				ValleLia.Primitives.Primitives primitivesSingleLine = this.GetPrimitivesSingleLine(currentPoint, empty, false, 1.0);
				Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator2 = primitivesSingleLine.Keys.GetEnumerator();
				if (enumerator2.MoveNext())
				{
					do
					{
						string current2 = enumerator2.Current;
						string value3 = "1";
						primitives.Add(current2 + value3, primitivesSingleLine[current2]);
					}
					while (enumerator2.MoveNext());
				}
			}
			if (drawLeg2)
			{
				ValleLia.Primitives.Primitives primitivesSingleLine2 = this.GetPrimitivesSingleLine(currentPoint2, empty2, false, 1.0);
				Dictionary<string, Primitive>.KeyCollection.Enumerator enumerator3 = primitivesSingleLine2.Keys.GetEnumerator();
				if (enumerator3.MoveNext())
				{
					do
					{
						string current3 = enumerator3.Current;
						string value4 = "2";
						primitives.Add(current3 + value4, primitivesSingleLine2[current3]);
					}
					while (enumerator3.MoveNext());
				}
			}
			GC.KeepAlive(this);
			return primitives;
		}
		/// <summary>
		/// Returns true unless the rounded angle between vector and viewNormal falls strictly
		/// between 75 and 105 degrees. For example, 60 and 120 give true, while 80 gives false.
		/// Both bounds of each range are inclusive.
		/// </summary>
		private bool IsDrawVerticalSymbolAngle(Point vector, Point viewNormal)
		{
			double angle = Calc.Round(Point.Angle(vector, viewNormal));
			GC.KeepAlive(this);
			return angle >= 0.0 && angle <= 75.0 || (angle >= 105.0 && angle <= 180.0);
		}
		/// <summary>
		/// Returns the split points for the joint type found first in the if/else chain. Each point
		/// is offset from a chained item's point along a side vector by half the duct size minus
		/// the split width; with size 400 and split width 100 the offset is 100. The list is empty
		/// when no type matches, and the splitter case adds two points.
		/// </summary>
		private List<Point> GetDistributePoints()
		{
			List<Point> list = new List<Point>();
			Point pt = default(Point);
			if (this.IsBranch())
			{
				ChainedItem chainedItem = this.get_ChainedItem(1);
				pt = chainedItem.YVector;
				Point left = -chainedItem.Vector;
				Point normal = chainedItem.Normal;
				Point right = Point.Cross(left, normal);
				// The side vector is flipped when the cross product of the reversed item1
				// direction and its normal is 90 degrees or more away from item3's direction.
				if (right.UnitVector().Angle(this.get_ChainedItem(3).Vector) >= 90.0)
				{
					pt *= -1.0;
				}
				double value1 = (double)chainedItem.Size.Value1;
				double splitWidth = this.GetSplitWidth(3);
				Point point = pt * (value1 * 0.5 - splitWidth);
				Point pt2 = chainedItem.Point + point;
				list.Add(pt2);
			}
			else if (this.IsSeparater())
			{
				ChainedItem chainedItem2 = this.get_ChainedItem(3);
				pt = chainedItem2.YVector;
				Point left2 = this.get_ChainedItem(1).Point - chainedItem2.Point;
				// Flips item3's YVector so that it points toward item1's point.
				if (left2.ComponentsOfVector(pt) < 0.0)
				{
					pt *= -1.0;
				}
				double value1 = (double)chainedItem2.Size.Value1;
				double splitWidth = this.GetSplitWidth(1);
				Point point = pt * (value1 * 0.5 - splitWidth);
				Point pt3 = chainedItem2.Point + point;
				list.Add(pt3);
			}
			else if (this.IsSeparater2())
			{
				ChainedItem chainedItem3 = this.get_ChainedItem(1);
				double splitWidth = this.GetSplitWidth(3);
				double value1;
				// The flag at data[13] switches both the side vector (Normal instead of YVector)
				// and the size used (Value2 instead of Value1).
				if ((bool)this.data[13])
				{
					pt = chainedItem3.Normal;
					Point yVector = this.get_ChainedItem(1).YVector;
					Point left3 = -this.get_ChainedItem(1).Vector;
					Point right2 = Point.Cross(left3, yVector);
					if (right2.UnitVector().Angle(this.get_ChainedItem(2).Vector) < 90.0)
					{
						pt *= -1.0;
					}
					value1 = (double)chainedItem3.Size.Value2;
				}
				else
				{
					pt = chainedItem3.YVector;
					Point left4 = -this.get_ChainedItem(1).Vector;
					Point normal3 = this.get_ChainedItem(1).Normal;
					Point right3 = Point.Cross(left4, normal3);
					if (right3.UnitVector().Angle(this.get_ChainedItem(2).Vector) < 90.0)
					{
						pt *= -1.0;
					}
					value1 = (double)chainedItem3.Size.Value1;
				}
				Point point = pt * (value1 * 0.5 - splitWidth);
				Point currentPoint = chainedItem3.Point + point;
				list.Add(currentPoint);
			}
			else if (this.IsBranch3())
			{
				ChainedItem chainedItem4 = this.get_ChainedItem(1);
				pt = chainedItem4.YVector;
				Point currentPoint2 = this.get_ChainedItem(2).Project(this.get_ChainedItem(3).Point);
				Point left5 = this.get_ChainedItem(3).Point - currentPoint2;
				if (chainedItem4.YVector.ComponentsOfVector(left5) < 0.0)
				{
					pt *= -1.0;
				}
				double value1 = (double)chainedItem4.Size.Value1;
				double splitWidth = this.GetSplitWidth(3);
				Point point = pt * (value1 * 0.5 - splitWidth);
				Point pt4 = chainedItem4.Point + point;
				list.Add(pt4);
			}
			else if (this.IsSeparater4())
			{
				ChainedItem chainedItem5 = this.get_ChainedItem(1);
				double splitWidth = this.GetSplitWidth(3);
				double value1;
				// With the flag at data[4] set, this.Normal is used, signed by the Valvavan result
				// for the item2-to-item3 vector, together with Value2. Otherwise this.YVector and
				// Value1 are used.
				if ((bool)this.data[4])
				{
					Point normal4 = this.Normal;
					int sign;
					if (Point.Valvavan(this.get_ChainedItem(3).Point - this.get_ChainedItem(2).Point, normal4) >= 0.0)
					{
						sign = 1;
					}
					else
					{
						sign = -1;
					}
					pt = this.Normal * (double)sign;
					value1 = (double)chainedItem5.Size.Value2;
				}
				else
				{
					pt = this.YVector;
					value1 = (double)chainedItem5.Size.Value1;
				}
				Point point = pt * (value1 * 0.5 - splitWidth);
				Point pt5 = chainedItem5.Point + point;
				list.Add(pt5);
			}
			else if (this.IsSplitter())
			{
				ChainedItem chainedItem6 = this.get_ChainedItem(1);
				double value1 = (double)chainedItem6.Size.Value1;
				pt = chainedItem6.YVector;
				double splitDistance = this.GetSplitWidth(4);
				double splitWidth = this.GetSplitWidth(3);
				if (pt.Angle(this.get_ChainedItem(3).Vector) < 90.0)
				{
					pt *= -1.0;
				}
				// The first point is the duct edge moved inward by the split distance. The second
				// point is moved on by size minus (split width + split distance). For example,
				// with size 600, split distance 50 and split width 100, the points sit at +250 and
				// -200 from the centre, which puts the second point 100 in from the opposite edge.
				Point point = pt * (value1 * 0.5);
				Point pt6 = chainedItem6.Point + point;
				Point point2 = pt * splitDistance;
				pt6 -= point2;
				list.Add(pt6);
				Point point3 = pt * (value1 - (splitWidth + splitDistance));
				pt6 -= point3;
				list.Add(pt6);
			}
			GC.KeepAlive(this);
			return list;
		}
		/// <summary>
		/// Gets the T-collar folder part ID and sets its item ID to item1's inside size written
		/// twice with "×", for example "150×150". The number is formatted with the default double
		/// ToString.
		/// </summary>
		private PartsID GetCollarPartsID()
		{
			double inside = this.get_ChainedItem(1).Size.Inside;
			double inside2 = inside;
			string text = string.Concat(inside2.ToString(), "×");
			string prefix = text;
			double inside3 = inside;
			text = string.Concat(prefix, inside3.ToString());
			string itemID = text;
			PartsID duct_TCollarFolderPartsID = PartsID.GetDuctTCollarFolderPartsID();
			duct_TCollarFolderPartsID.ItemID = itemID;
			GC.KeepAlive(this);
			return duct_TCollarFolderPartsID;
		}
		/// <summary>
		/// Returns the slope of the S-curve's sloped run in degrees. That run's length is length
		/// minus both straights, and its rise is the absolute offset from GetCardBoardRectSCurve.
		/// For example, with an offset of 100, length 500 and straights of 150 and 250, the result
		/// is atan(100/100) = 45. The result is 0 only when isValid is set and the second straight
		/// exactly equals straight1.
		/// </summary>
		private double GetCardBoardSCurveAngle(double length, double straight1, bool isValid, ChainedItem chain1, ChainedItem chain2)
		{
			double cardBoardSCurveStraight = this.GetCardBoardSCurveStraight2(length, straight1, chain1, chain2);
			if (isValid && cardBoardSCurveStraight == straight1)
			{
				GC.KeepAlive(this);
				return 0.0;
			}
			double height = this.GetCardBoardRectSCurve(chain1, chain2);
			// A zero remaining run makes the division give infinity, so the result is 90 degrees
			// for a non-zero offset and NaN when the offset is also zero. A negative run gives a
			// negative angle.
			double radian = System.Math.Atan(System.Math.Abs(height) / (length - straight1 - cardBoardSCurveStraight));
			double result = Angle.ToDegree(radian);
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Uses chained items 1 and 2 and passes false for isValid, so the result always comes from
		/// the arctangent, never from the zero shortcut.
		/// </summary>
		private double GetCardBoardSCurveAngle(double length, double straight1, bool isValid)
		{
			return this.GetCardBoardSCurveAngle(length, straight1, false, this.get_ChainedItem(1), this.get_ChainedItem(2));
		}
		private double GetCardBoardSCurveAngle(double length, double straight1)
		{
			return this.GetCardBoardSCurveAngle(length, straight1, false);
		}
	}
}
