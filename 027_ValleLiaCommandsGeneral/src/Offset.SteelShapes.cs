/*
 * Turns the shapes produced by the offset command back into drawing entities, and builds the
 * outlines of several steel section shapes for the current view. CreateEntities takes one offset
 * figure, which is either a polyline, an arc or an elliptical arc. It can cut a polyline into
 * sections that each carry their own entity type, and it rebuilds a line, rectangle, regular
 * polygon or per-edge lines when the points still fit that type; otherwise it falls back to a
 * polyline. The GetPointsSteelOf… methods lay out a cross-section in the steel's own axes and then
 * pick what to return from how those axes line up with the viewport normal. SetOperationMessage
 * sets the prompt from whichever item is being selected.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;
using Circle = ValleLia.Entities.General.Circle;
using Ellipse = ValleLia.Entities.General.Ellipse;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Entities.General.Polyline;
using Rectangle = ValleLia.Entities.General.Rectangle;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;
using SteelOfCType = ValleLia.Entities.General.SteelOfCType;
using SteelOfLType = ValleLia.Entities.General.SteelOfLType;
using SteelOfOType = ValleLia.Entities.General.SteelOfOType;
using SteelOfTType = ValleLia.Entities.General.SteelOfTType;
using SteelOfHType = ValleLia.Entities.General.SteelOfHType;
using SteelOfIType = ValleLia.Entities.General.SteelOfIType;
using SteelOfLipType = ValleLia.Entities.General.SteelOfLipType;
using SteelOfDactorType = ValleLia.Entities.General.SteelOfDactorType;
using SteelOfFlatType = ValleLia.Entities.General.SteelOfFlatType;
using SteelOfCylinderType = ValleLia.Entities.General.SteelOfCylinderType;
using Xline = ValleLia.Entities.General.Xline;

namespace ValleLia.Commands.General {
	public partial class Offset : Command {
		/// <summary>
		/// Returns a new collection that may be empty: nothing is added for a figure of any other
		/// runtime type, or when base.CreateEntity returns null. The type check uses exact GetType
		/// equality, so subclasses of the Tie types are not matched.
		/// </summary>
		private DbEntities CreateEntities(Offset.TieFigure figure, Offset.TrimmingInfo trimmingInfo) {
			DbEntities dbEntities = new DbEntities();
			if (figure.GetType() == typeof(Offset.TiePolyline)) {
				List<Offset.TiePolyline> tiePolylines = new List<Offset.TiePolyline>();
				Offset.TiePolyline tiePolyline = (Offset.TiePolyline)figure;
				Offset.TrimmingPolylineInfo trimmingPolylineInfo = trimmingInfo as Offset.TrimmingPolylineInfo;
				// Section items cut the polyline at their PointNo. Each piece runs from the
				// previous cut to this cut inclusive, so neighbouring pieces share the cut point.
				// Example: six points with cuts at 2 and 4 give indices 0–2 with the polyline's
				// own type, 2–4 with the first item's type, and 4–5 with the second item's type.
				if (trimmingPolylineInfo != null && trimmingPolylineInfo.SectionItems.Count != 0) {
					PointArray points = tiePolyline.Points;
					Type entityType = tiePolyline.EntityType;
					int pointNo = 0;
					foreach (Offset.TrimmingPolylineInfo.SectionItem sectionItem in trimmingPolylineInfo.SectionItems) {
						PointArray pointArrays = new PointArray();
						int pointIndex = pointNo;
						// A cut that lies before the current start yields an empty piece, which
						// the count check below drops.
						if (pointNo <= sectionItem.PointNo) {
							while (pointIndex < points.Count) {
								Point item = points[pointIndex];
								pointArrays.Add(item);
								pointIndex++;
								if (pointIndex > sectionItem.PointNo) {
									break;
								}
							}
						}
						if (pointArrays.Count >= 2) {
							tiePolylines.Add(new Offset.TiePolyline(entityType, pointArrays, false));
						}
						// The next piece starts at this cut and takes this item's entity type, so
						// each item's type applies to the points after it.
						pointNo = sectionItem.PointNo;
						entityType = sectionItem.EntityType;
					}
					// Tail piece: from the last cut to the final point, using the last item's
					// entity type.
					PointArray pointArrays1 = new PointArray();
					int tailIndex = pointNo;
					if (pointNo < points.Count) {
						do {
							Point item1 = points[tailIndex];
							pointArrays1.Add(item1);
							tailIndex++;
						} while (tailIndex < points.Count);
					}
					if (pointArrays1.Count >= 2) {
						tiePolylines.Add(new Offset.TiePolyline(entityType, pointArrays1, false));
					}
				} else {
					// With no trimming info, or no section items, the figure is converted whole.
					tiePolylines.Add(tiePolyline);
				}
				foreach (Offset.TiePolyline tiePolyline1 in tiePolylines) {
					if (tiePolyline1.Points.Count < 2) {
						continue;
					}
					// Checks run from the most specific entity to the most general. Each branch
					// that creates an entity uses continue; anything that fails a check drops to
					// the polyline at the end.
					bool lineAdded = false;
					// Only open pieces can become a Line. The rectangle, polygon and steel
					// branches are else-ifs of this test, so they are reached only for closed
					// pieces.
					if (!tiePolyline1.Closed) {
						// An open two-point piece whose type is line-like becomes a plain Line. An
						// open piece with more points stays a polyline.
						if ((tiePolyline1.EntityType == typeof(Line) || tiePolyline1.EntityType == typeof(InterimLine) || tiePolyline1.EntityType == typeof(Xline) || tiePolyline1.EntityType == typeof(ArchiBaseLine)) && tiePolyline1.Points.Count == 2) {
							Line line = (Line)base.CreateEntity(typeof(Line));
							if (line != null) {
								line.StartPoint = tiePolyline1.StartPoint;
								line.EndPoint = tiePolyline1.EndPoint;
								dbEntities.Add(line);
								continue;
							}
						}
					} else if (tiePolyline1.EntityType == typeof(Rectangle) && tiePolyline1.Points.Count == 4) {
						// Rectangle test: edge 0→1 must be parallel to 3→2, and 1→2 must be
						// parallel to 0→3. Both ref flags from IsParallelXY must come back true,
						// and edge 0→1 must be vertical to 3→0 by IsVerticalXY.
						Point vector = tiePolyline1.Points[3] - tiePolyline1.Points[2];
						Point point = tiePolyline1.Points[0] - tiePolyline1.Points[3];
						bool tempAt = false;
						if (Point.IsParallelXY(tiePolyline1.Points[1] - tiePolyline1.Points[0], vector, ref tempAt)) {
							bool tempAt1 = false;
							if (Point.IsParallelXY(tiePolyline1.Points[2] - tiePolyline1.Points[1], point, ref tempAt1) && (tiePolyline1.Points[1] - tiePolyline1.Points[0]).IsVerticalXY(tiePolyline1.Points[0] - tiePolyline1.Points[3]) && tempAt && tempAt1) {
								Rectangle rectangle = (Rectangle)base.CreateEntity(typeof(Rectangle));
								if (rectangle != null) {
									// Worked example: points (0,0),(4,0),(4,2),(0,2) give Vector
									// (-1,0), Width 4 and Height 2. The base point is the midpoint
									// of the diagonal from 0 to 2, which is (2,1).
									rectangle.Vector = (tiePolyline1.Points[0] - tiePolyline1.Points[1]).UnitVectorXY();
									rectangle.Normal = Point.ZVector;
									rectangle.Width = tiePolyline1.Points[0].DistanceXY(tiePolyline1.Points[1]);
									rectangle.Height = tiePolyline1.Points[2].DistanceXY(tiePolyline1.Points[1]);
									rectangle.BasePoint = (tiePolyline1.Points[0] + tiePolyline1.Points[2]) * 0.5;
									dbEntities.Add(rectangle);
									continue;
								}
							}
						}
					} else if (tiePolyline1.EntityType == typeof(RegularPolygon) && tiePolyline1.Points.Count >= 3) {
						// The side length is measured on edge next→afterNext, so corner 0 sets the
						// reference from edge 1→2. Every edge is still compared once, because
						// indices wrap to 0 at the end.
						PointArray points1 = tiePolyline1.Points;
						// Side length, the valvavan product of consecutive edge directions, and turning
						// direction are taken from the first corner. Every other corner must match
						// them within tolerance, or the shape is not regular.
						double sideLength = 0;
						double cornerTurn = 0;
						bool turnsRight = false;
						bool isRegular = true;
						int cornerIndex = 0;
						if (0 < points1.Count) {
							do {
								// Indices wrap around, so the last corners pair with the first
								// points and closing edges are checked too.
								int nextIndex = (cornerIndex == points1.Count - 1 ? 0 : cornerIndex + 1);
								int afterNextIndex = (nextIndex == points1.Count - 1 ? 0 : nextIndex + 1);
								Point unitVectorXY = (points1[nextIndex] - points1[cornerIndex]).UnitVectorXY();
								Point point1 = (points1[afterNextIndex] - points1[nextIndex]).UnitVectorXY();
								if (cornerIndex == 0) {
									sideLength = points1[afterNextIndex].DistanceXY(points1[nextIndex]);
									cornerTurn = Point.Valvavan(point1, unitVectorXY);
									turnsRight = point1.IsRightVectorXY(unitVectorXY);
								} else if (!(point1.IsRightVectorXY(unitVectorXY) == turnsRight) || !Calc.IsNearValue(points1[afterNextIndex].DistanceXY(points1[nextIndex]), sideLength) || !Calc.IsNearValue(Point.Valvavan(point1, unitVectorXY), cornerTurn)) {
									isRegular = false;
									break;
								}
								cornerIndex++;
							} while (cornerIndex < points1.Count);
						}
						// Vector points from CenterPoint to the first vertex, and Radius is the
						// distance between them. So the rebuilt polygon keeps the first vertex
						// where it was.
						if (isRegular) {
							RegularPolygon regularPolygon = (RegularPolygon)base.CreateEntity(typeof(RegularPolygon));
							if (regularPolygon != null) {
								Point centerPoint = points1.CenterPoint;
								regularPolygon.Vector = (points1[0] - centerPoint).UnitVectorXY();
								regularPolygon.Normal = Point.ZVector;
								regularPolygon.Radius = centerPoint.DistanceXY(points1[0]);
								regularPolygon.Corners = points1.Count;
								regularPolygon.BasePoint = centerPoint;
								dbEntities.Add(regularPolygon);
								continue;
							}
						}
					} else if (tiePolyline1.EntityType == typeof(SteelOfHType) || tiePolyline1.EntityType == typeof(SteelOfCType) || tiePolyline1.EntityType == typeof(SteelOfLipType) || tiePolyline1.EntityType == typeof(SteelOfDactorType) || tiePolyline1.EntityType == typeof(SteelOfLType) || tiePolyline1.EntityType == typeof(SteelOfIType) || tiePolyline1.EntityType == typeof(SteelOfTType) || tiePolyline1.EntityType == typeof(SteelOfOType) || tiePolyline1.EntityType == typeof(SteelOfCubeType) || tiePolyline1.EntityType == typeof(SteelOfCylinderType) || tiePolyline1.EntityType == typeof(SteelOfFlatType)) {
						lineAdded = false;
						// Closed steel-section pieces become one Line per edge, including the
						// closing edge from the last point back to the first. Twelve points give
						// twelve lines.
						int edgeIndex = 0;
						if (0 < tiePolyline1.Points.Count) {
							do {
								int count = (edgeIndex == tiePolyline1.Points.Count - 1 ? 0 : edgeIndex + 1);
								Line line1 = (Line)base.CreateEntity(typeof(Line));
								if (line1 != null) {
									line1.StartPoint = tiePolyline1.Points[edgeIndex];
									line1.EndPoint = tiePolyline1.Points[count];
									dbEntities.Add(line1);
									lineAdded = true;
								}
								edgeIndex++;
							} while (edgeIndex < tiePolyline1.Points.Count);
							// If every CreateEntity call returned null, no line was added and the
							// piece falls through to the polyline.
							if (lineAdded) {
								continue;
							}
						}
					}
					// Fallback: the points are copied in order into a polyline, and the piece's
					// Closed flag is kept.
					Polyline polyline = (Polyline)base.CreateEntity(typeof(Polyline));
					if (polyline != null) {
						polyline.Closed = tiePolyline1.Closed;
						polyline.ClearPoints();
						int copyIndex = 0;
						if (0 < tiePolyline1.Points.Count) {
							do {
								Point item2 = tiePolyline1.Points[copyIndex];
								polyline.Add(item2);
								copyIndex++;
							} while (copyIndex < tiePolyline1.Points.Count);
						}
						dbEntities.Add(polyline);
					}
				}
			} else if (figure.GetType() == typeof(Offset.TieArc)) {
				// An arc figure becomes a Circle only when its entity type is Circle and it is
				// closed. Every other case keeps the start and sweep angles as an Arc.
				if (figure.EntityType != typeof(Circle) || !figure.Closed) {
					ValleLia.Entities.General.Arc arc = (ValleLia.Entities.General.Arc)base.CreateEntity(typeof(ValleLia.Entities.General.Arc));
					if (arc != null) {
						ValleLia.Math.Arc arc1 = ((Offset.TieArc)figure).Arc;
						arc.CenterPoint = arc1.Center;
						arc.Vector = arc1.Vector;
						arc.Normal = arc1.Normal;
						arc.Radius = arc1.Radius;
						arc.StartAngle = arc1.StartAngle;
						arc.SweepAngle = arc1.SweepAngle;
						dbEntities.Add(arc);
					}
				} else {
					// A circle takes only the center, axes and radius; the angles of the arc are
					// dropped.
					Circle circle = (Circle)base.CreateEntity(typeof(Circle));
					if (circle != null) {
						ValleLia.Math.Arc arc2 = ((Offset.TieArc)figure).Arc;
						circle.CenterPoint = arc2.Center;
						circle.Vector = arc2.Vector;
						circle.Normal = arc2.Normal;
						circle.Radius = arc2.Radius;
						dbEntities.Add(circle);
					}
				}
			} else if (figure.GetType() == typeof(Offset.TieEllipseArc)) {
				// The same rule as for arcs: an Ellipse is made only for a closed figure of
				// Ellipse type, and otherwise an EllipseArc.
				if (figure.EntityType != typeof(Ellipse) || !figure.Closed) {
					ValleLia.Entities.General.EllipseArc ellipseArc = (ValleLia.Entities.General.EllipseArc)base.CreateEntity(typeof(ValleLia.Entities.General.EllipseArc));
					if (ellipseArc != null) {
						ValleLia.Math.EllipseArc ellipseArc1 = ((Offset.TieEllipseArc)figure).EllipseArc;
						ellipseArc.CenterPoint = ellipseArc1.Center;
						ellipseArc.Vector = ellipseArc1.Vector;
						ellipseArc.Normal = ellipseArc1.Normal;
						ellipseArc.RadiusX = ellipseArc1.XRadius;
						ellipseArc.RadiusY = ellipseArc1.YRadius;
						ellipseArc.StartAngle = ellipseArc1.StartAngle;
						ellipseArc.SweepAngle = ellipseArc1.SweepAngle;
						dbEntities.Add(ellipseArc);
					}
				} else {
					Ellipse ellipse = (Ellipse)base.CreateEntity(typeof(Ellipse));
					if (ellipse != null) {
						ValleLia.Math.EllipseArc ellipseArc2 = ((Offset.TieEllipseArc)figure).EllipseArc;
						ellipse.CenterPoint = ellipseArc2.Center;
						ellipse.Vector = ellipseArc2.Vector;
						ellipse.Normal = ellipseArc2.Normal;
						ellipse.RadiusX = ellipseArc2.XRadius;
						ellipse.RadiusY = ellipseArc2.YRadius;
						dbEntities.Add(ellipse);
					}
				}
			}
			// Keeps this command object reachable until the entities are built.
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Builds an eight-point C-section outline, then returns what fits the view. When the depth
		/// axis lines up with the viewport normal it returns the section itself. When the y axis or
		/// the third axis lines up, it returns a four-point side rectangle. In any other view it
		/// returns an empty array.
		/// </summary>
		private PointArray GetPointsSteelOfCType(SteelOfCType steelOfCType, SelectedPoint sp) {
			PointArray pointArrays = new PointArray();
			// The local axes are the negated Vector and YVector, and their cross product is the
			// third axis, z. Depth runs along x, HeightB along y, and HeightA along -z.
			Point xVector = steelOfCType.Vector * -1;
			Point yVector = steelOfCType.YVector * -1;
			Point point = Point.Cross(xVector, yVector);
			Point ySteelOfCType = yVector * steelOfCType.HeightB;
			Point steelOfCType1 = point * steelOfCType.HeightA;
			double depth = steelOfCType.Depth * 0.5;
			Point double1 = xVector * depth;
			// The section is placed half a depth behind BasePoint along x, so the side rectangles
			// span BasePoint ± Depth/2.
			Point point1 = steelOfCType.BasePoint - double1;
			Point double2 = point1 + ySteelOfCType;
			pointArrays.Add(double2);
			pointArrays.Add(point1);
			Point steelOfCType2 = point1 - steelOfCType1;
			pointArrays.Add(steelOfCType2);
			Point steelOfCType3 = (point1 + ySteelOfCType) - steelOfCType1;
			pointArrays.Add(steelOfCType3);
			// Inner corners: with HeightB=50, HeightA=100, ThicknessA=5 and ThicknessB=7, the
			// outline in (y,z) is (50,0),(0,0),(0,-100),(50,-100),(50,-93),(5,-93),(5,-7),(50,-7).
			// That gives a web ThicknessA thick and flanges ThicknessB thick, open toward +y.
			ySteelOfCType = yVector * steelOfCType.ThicknessA;
			steelOfCType1 = point * steelOfCType.ThicknessB;
			Point item = pointArrays[3] + steelOfCType1;
			pointArrays.Add(item);
			Point item1 = (pointArrays[2] + ySteelOfCType) + steelOfCType1;
			pointArrays.Add(item1);
			Point item2 = (pointArrays[1] + ySteelOfCType) - steelOfCType1;
			pointArrays.Add(item2);
			Point item3 = pointArrays[0] - steelOfCType1;
			pointArrays.Add(item3);
			PointArray random = new PointArray();
			// Angle.ReviseHalf on the angle to the viewport normal, tested against zero, decides
			// which axis the view looks along. The first axis that passes wins.
			if (Calc.IsNearZero(Angle.ReviseHalf(xVector.Angle(sp.Viewport.Normal)))) {
				random.Add(pointArrays);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(yVector.Angle(sp.Viewport.Normal)))) {
				// Looking along y, the side view spans the web from corner 1 to corner 2 and
				// extends Depth along x.
				Point item4 = pointArrays[1];
				random.Add(item4);
				Point double3 = xVector * steelOfCType.Depth;
				Point point2 = pointArrays[1] + double3;
				random.Add(point2);
				Point double4 = xVector * steelOfCType.Depth;
				Point item5 = pointArrays[2] + double4;
				random.Add(item5);
				Point item6 = pointArrays[2];
				random.Add(item6);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(point.Angle(sp.Viewport.Normal)))) {
				// Looking along z, the side view spans the flange width from corner 0 to corner 1
				// and extends Depth along x.
				Point item7 = pointArrays[0];
				random.Add(item7);
				Point double5 = xVector * steelOfCType.Depth;
				Point point3 = pointArrays[0] + double5;
				random.Add(point3);
				Point double6 = xVector * steelOfCType.Depth;
				Point item8 = pointArrays[1] + double6;
				random.Add(item8);
				Point item9 = pointArrays[1];
				random.Add(item9);
			}
			GC.KeepAlive(this);
			return random;
		}

		/// <summary>
		/// Lipped channel: six outer corners, then six inner corners offset by a single Thickness.
		/// With HeightB=50, HeightA=100, HeightLip=15 and Thickness=3 the outline in (y,z) runs
		/// (50,-15),(50,0),(0,0),(0,-100),(50,-100),(50,-85), then
		/// (47,-85),(47,-97),(3,-97),(3,-3),(47,-3),(47,-15).
		/// </summary>
		private PointArray GetPointsSteelOfLipType(SteelOfLipType steelOfLipType, SelectedPoint sp) {
			PointArray pointArrays = new PointArray();
			Point xVector = steelOfLipType.Vector * -1;
			Point yVector = steelOfLipType.YVector * -1;
			Point point = Point.Cross(xVector, yVector);
			Point heightB = yVector * steelOfLipType.HeightB;
			Point heightA = point * steelOfLipType.HeightA;
			Point heightLip = point * steelOfLipType.HeightLip;
			double depth = steelOfLipType.Depth * 0.5;
			Point double1 = xVector * depth;
			Point point1 = steelOfLipType.BasePoint - double1;
			Point point2 = (point1 + heightB) - heightLip;
			pointArrays.Add(point2);
			Point point3 = point1 + heightB;
			pointArrays.Add(point3);
			pointArrays.Add(point1);
			Point point4 = point1 - heightA;
			pointArrays.Add(point4);
			Point point5 = (point1 + heightB) - heightA;
			pointArrays.Add(point5);
			Point point6 = ((point1 + heightB) - heightA) + heightLip;
			pointArrays.Add(point6);
			// heightB and heightA are reused here as y and z steps of one Thickness. Each inner
			// corner moves inward from the outer corner with the same index taken in reverse
			// order.
			heightB = yVector * steelOfLipType.Thickness;
			heightA = point * steelOfLipType.Thickness;
			Point item = pointArrays[5] - heightB;
			pointArrays.Add(item);
			Point item1 = (pointArrays[4] - heightB) + heightA;
			pointArrays.Add(item1);
			Point item2 = (pointArrays[3] + heightB) + heightA;
			pointArrays.Add(item2);
			Point item3 = (pointArrays[2] + heightB) - heightA;
			pointArrays.Add(item3);
			Point item4 = (pointArrays[1] - heightB) - heightA;
			pointArrays.Add(item4);
			Point item5 = pointArrays[0] - heightB;
			pointArrays.Add(item5);
			PointArray random = new PointArray();
			// The view choice works as in GetPointsSteelOfCType. The side rectangles use corners
			// 2–3, the web, and corners 1–2, the flange.
			if (Calc.IsNearZero(Angle.ReviseHalf(xVector.Angle(sp.Viewport.Normal)))) {
				random.Add(pointArrays);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(yVector.Angle(sp.Viewport.Normal)))) {
				Point item6 = pointArrays[2];
				random.Add(item6);
				Point double2 = xVector * steelOfLipType.Depth;
				Point point7 = pointArrays[2] + double2;
				random.Add(point7);
				Point double3 = xVector * steelOfLipType.Depth;
				Point item7 = pointArrays[3] + double3;
				random.Add(item7);
				Point item8 = pointArrays[3];
				random.Add(item8);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(point.Angle(sp.Viewport.Normal)))) {
				Point item9 = pointArrays[1];
				random.Add(item9);
				Point double4 = xVector * steelOfLipType.Depth;
				Point point8 = pointArrays[1] + double4;
				random.Add(point8);
				Point double5 = xVector * steelOfLipType.Depth;
				Point item10 = pointArrays[2] + double5;
				random.Add(item10);
				Point item11 = pointArrays[2];
				random.Add(item11);
			}
			GC.KeepAlive(this);
			return random;
		}

		/// <summary>
		/// Builds the same twelve-point lipped outline as GetPointsSteelOfLipType from the same
		/// properties and the same view rules. Only the input type differs.
		/// </summary>
		private PointArray GetPointsSteelOfDactorType(SteelOfDactorType steelOfLipType, SelectedPoint sp) {
			PointArray pointArrays = new PointArray();
			Point xVector = steelOfLipType.Vector * -1;
			Point yVector = steelOfLipType.YVector * -1;
			Point point = Point.Cross(xVector, yVector);
			Point heightB = yVector * steelOfLipType.HeightB;
			Point heightA = point * steelOfLipType.HeightA;
			Point heightLip = point * steelOfLipType.HeightLip;
			double depth = steelOfLipType.Depth * 0.5;
			Point double1 = xVector * depth;
			Point point1 = steelOfLipType.BasePoint - double1;
			Point point2 = (point1 + heightB) - heightLip;
			pointArrays.Add(point2);
			Point point3 = point1 + heightB;
			pointArrays.Add(point3);
			pointArrays.Add(point1);
			Point point4 = point1 - heightA;
			pointArrays.Add(point4);
			Point point5 = (point1 + heightB) - heightA;
			pointArrays.Add(point5);
			Point point6 = ((point1 + heightB) - heightA) + heightLip;
			pointArrays.Add(point6);
			heightB = yVector * steelOfLipType.Thickness;
			heightA = point * steelOfLipType.Thickness;
			Point item = pointArrays[5] - heightB;
			pointArrays.Add(item);
			Point item1 = (pointArrays[4] - heightB) + heightA;
			pointArrays.Add(item1);
			Point item2 = (pointArrays[3] + heightB) + heightA;
			pointArrays.Add(item2);
			Point item3 = (pointArrays[2] + heightB) - heightA;
			pointArrays.Add(item3);
			Point item4 = (pointArrays[1] - heightB) - heightA;
			pointArrays.Add(item4);
			Point item5 = pointArrays[0] - heightB;
			pointArrays.Add(item5);
			PointArray random = new PointArray();
			if (Calc.IsNearZero(Angle.ReviseHalf(xVector.Angle(sp.Viewport.Normal)))) {
				random.Add(pointArrays);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(yVector.Angle(sp.Viewport.Normal)))) {
				Point item6 = pointArrays[2];
				random.Add(item6);
				Point double2 = xVector * steelOfLipType.Depth;
				Point point7 = pointArrays[2] + double2;
				random.Add(point7);
				Point double3 = xVector * steelOfLipType.Depth;
				Point item7 = pointArrays[3] + double3;
				random.Add(item7);
				Point item8 = pointArrays[3];
				random.Add(item8);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(point.Angle(sp.Viewport.Normal)))) {
				Point item9 = pointArrays[1];
				random.Add(item9);
				Point double4 = xVector * steelOfLipType.Depth;
				Point point8 = pointArrays[1] + double4;
				random.Add(point8);
				Point double5 = xVector * steelOfLipType.Depth;
				Point item10 = pointArrays[2] + double5;
				random.Add(item10);
				Point item11 = pointArrays[2];
				random.Add(item11);
			}
			GC.KeepAlive(this);
			return random;
		}

		/// <summary>
		/// H-section, symmetric about BasePoint along y: HeightB is split half each side, HeightA
		/// runs along -z, and the flanges are ThicknessB thick. With HeightB=200, HeightA=400,
		/// ThicknessA=8 and ThicknessB=13, the step (200-8)/2=96 puts the web faces at y=±4, and
		/// corner 2 is (-100,-13) with corner 3 at (-4,-13).
		/// </summary>
		private PointArray GetPointsSteelOfHType(SteelOfHType steelOfHType, SelectedPoint sp) {
			PointArray pointArrays = new PointArray();
			Point xVector = steelOfHType.Vector * -1;
			Point yVector = steelOfHType.YVector * -1;
			Point point = Point.Cross(xVector, yVector);
			double heightB = steelOfHType.HeightB * 0.5;
			Point steelOfHType1 = yVector * heightB;
			Point heightA = point * steelOfHType.HeightA;
			double depth = steelOfHType.Depth * 0.5;
			Point double1 = xVector * depth;
			Point point1 = steelOfHType.BasePoint - double1;
			Point double2 = point1 + steelOfHType1;
			Point point2 = point1 - steelOfHType1;
			Point point3 = (point1 - steelOfHType1) - heightA;
			Point steelOfHType2 = (point1 + steelOfHType1) - heightA;
			// This step takes the y coordinate from the flange tip to the web face, which leaves a
			// web ThicknessA wide centered on BasePoint.
			double thicknessA = (steelOfHType.HeightB - steelOfHType.ThicknessA) * 0.5;
			Point ySteelOfHType = yVector * thicknessA;
			Point point4 = point * steelOfHType.ThicknessB;
			pointArrays.Add(double2);
			pointArrays.Add(point2);
			Point item = point2 - point4;
			pointArrays.Add(item);
			Point item1 = (point2 - point4) + ySteelOfHType;
			pointArrays.Add(item1);
			Point item2 = (point3 + point4) + ySteelOfHType;
			pointArrays.Add(item2);
			Point item3 = point3 + point4;
			pointArrays.Add(item3);
			pointArrays.Add(point3);
			pointArrays.Add(steelOfHType2);
			Point item4 = steelOfHType2 + point4;
			pointArrays.Add(item4);
			Point item5 = (steelOfHType2 + point4) - ySteelOfHType;
			pointArrays.Add(item5);
			Point item6 = (double2 - point4) - ySteelOfHType;
			pointArrays.Add(item6);
			Point item7 = double2 - point4;
			pointArrays.Add(item7);
			PointArray random = new PointArray();
			if (Calc.IsNearZero(Angle.ReviseHalf(xVector.Angle(sp.Viewport.Normal)))) {
				random.Add(pointArrays);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(yVector.Angle(sp.Viewport.Normal)))) {
				// Looking along y, the side view uses corners 1 and 6, the outer corners on one
				// side of the full height.
				Point item8 = pointArrays[1];
				random.Add(item8);
				Point double3 = xVector * steelOfHType.Depth;
				Point point5 = pointArrays[1] + double3;
				random.Add(point5);
				Point double4 = xVector * steelOfHType.Depth;
				Point item9 = pointArrays[6] + double4;
				random.Add(item9);
				Point item10 = pointArrays[6];
				random.Add(item10);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(point.Angle(sp.Viewport.Normal)))) {
				// Looking along z, the side view uses corners 0 and 1, the full flange width.
				Point item11 = pointArrays[0];
				random.Add(item11);
				Point double5 = xVector * steelOfHType.Depth;
				Point point6 = pointArrays[0] + double5;
				random.Add(point6);
				Point double6 = xVector * steelOfHType.Depth;
				Point item12 = pointArrays[1] + double6;
				random.Add(item12);
				Point item13 = pointArrays[1];
				random.Add(item13);
			}
			GC.KeepAlive(this);
			return random;
		}

		/// <summary>
		/// I-section built like the H-section, except that the inner flange faces slope. The
		/// thickness at the tip and at the web root differ by a rise taken from Offset.Tan8.
		/// </summary>
		private PointArray GetPointsSteelOfIType(SteelOfIType steelOfIType, SelectedPoint sp) {
			PointArray pointArrays = new PointArray();
			Point xVector = steelOfIType.Vector * -1;
			Point yVector = steelOfIType.YVector * -1;
			Point point = Point.Cross(xVector, yVector);
			// The rise is the flange outstand times Offset.Tan8. Example: HeightB=100 and
			// ThicknessA=5 give an outstand of 47.5, so the rise is 47.5·Tan8.
			double heightB = (steelOfIType.HeightB - steelOfIType.ThicknessA) * 0.5 * Offset.Tan8;
			// The tip thickness is ThicknessB minus half the rise, and the root thickness is
			// ThicknessB plus half the rise. ThicknessB is therefore the thickness at the middle
			// of the outstand.
			double thicknessB = steelOfIType.ThicknessB - heightB * 0.5;
			double thicknessA = steelOfIType.HeightB * 0.5;
			Point steelOfIType1 = yVector * thicknessA;
			Point heightA = point * steelOfIType.HeightA;
			double depth = steelOfIType.Depth * 0.5;
			Point double1 = xVector * depth;
			Point point1 = steelOfIType.BasePoint - double1;
			Point double2 = point1 + steelOfIType1;
			Point point2 = point1 - steelOfIType1;
			Point point3 = (point1 - steelOfIType1) - heightA;
			Point steelOfIType2 = (point1 + steelOfIType1) - heightA;
			// thicknessA is reused: it held HeightB/2 for the outer corners and now holds the
			// outstand from the flange tip to the web face.
			thicknessA = (steelOfIType.HeightB - steelOfIType.ThicknessA) * 0.5;
			Point ySteelOfIType = yVector * thicknessA;
			Point heightA1 = point * thicknessB;
			Point point4 = point * (thicknessB + heightB);
			pointArrays.Add(double2);
			pointArrays.Add(point2);
			Point item = point2 - heightA1;
			pointArrays.Add(item);
			// Corners at the web face use the root thickness (point4), and corners at the flange
			// tips use the tip thickness (heightA1).
			Point item1 = (point2 - point4) + ySteelOfIType;
			pointArrays.Add(item1);
			Point item2 = (point3 + point4) + ySteelOfIType;
			pointArrays.Add(item2);
			Point item3 = point3 + heightA1;
			pointArrays.Add(item3);
			pointArrays.Add(point3);
			pointArrays.Add(steelOfIType2);
			Point item4 = steelOfIType2 + heightA1;
			pointArrays.Add(item4);
			Point item5 = (steelOfIType2 + point4) - ySteelOfIType;
			pointArrays.Add(item5);
			Point item6 = (double2 - point4) - ySteelOfIType;
			pointArrays.Add(item6);
			Point item7 = double2 - heightA1;
			pointArrays.Add(item7);
			PointArray random = new PointArray();
			if (Calc.IsNearZero(Angle.ReviseHalf(xVector.Angle(sp.Viewport.Normal)))) {
				random.Add(pointArrays);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(yVector.Angle(sp.Viewport.Normal)))) {
				Point item8 = pointArrays[1];
				random.Add(item8);
				Point double3 = xVector * steelOfIType.Depth;
				Point point5 = pointArrays[1] + double3;
				random.Add(point5);
				Point double4 = xVector * steelOfIType.Depth;
				Point item9 = pointArrays[6] + double4;
				random.Add(item9);
				Point item10 = pointArrays[6];
				random.Add(item10);
			} else if (Calc.IsNearZero(Angle.ReviseHalf(point.Angle(sp.Viewport.Normal)))) {
				Point item11 = pointArrays[0];
				random.Add(item11);
				Point double5 = xVector * steelOfIType.Depth;
				Point point6 = pointArrays[0] + double5;
				random.Add(point6);
				Point double6 = xVector * steelOfIType.Depth;
				Point item12 = pointArrays[1] + double6;
				random.Add(item12);
				Point item13 = pointArrays[1];
				random.Add(item13);
			}
			GC.KeepAlive(this);
			return random;
		}

		/// <summary>
		/// While the entity-selection step is active, the prompt asks the user to select the lines
		/// or arcs to offset and confirm with Enter from the right-click menu. Otherwise it asks
		/// for the offset direction.
		/// </summary>
		private void SetOperationMessage() {
			if (base.SelectItem == this.selectEntity) {
				base.OperationMessage = "オフセットする線､円弧を選択して､右クリックの｢確定（Enter）｣を選択します";
			} else {
				base.OperationMessage = "オフセットする方向を指定します";
			}
		}
	}
}
