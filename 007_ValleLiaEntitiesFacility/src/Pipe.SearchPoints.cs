/*
 * Builds the snap and search geometry that a pipe offers on a drawing surface, and carries
 * per-viewport data over when a viewport is copied. CreateSearchPoints works from the two end
 * chained items (keys 1 and 2). It adds named points and lines for flow direction, ends, covers
 * and single-line extensions, then either refrigerant outlines (with an early return) or
 * circular-duct circumference, flange and ridge geometry. GetVerticalBasePoints gives a center and
 * four side points for a pipe running along Z in a viewport that looks along Z. CopyViewportInfo
 * mirrors hide areas, purpose mark points and section-mark membership from a source viewport onto
 * a copy.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	//配管パイプクラス
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		#region override

		/// <summary>
		/// Returns null for any surface that is not two-dimensional, or when either end chained
		/// item is missing. Otherwise it fills one SearchPoints object in stages, and the names
		/// given to AddPoint/AddOnLine are the keys callers see. Every return path calls
		/// GC.KeepAlive(this) first, so the entity stays reachable until the method has finished.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			if (drawingSurface.Type != DrawingSurfaceType.TwoDimensional)
			{
				GC.KeepAlive(this);
				return null;
			}
			// Item 1 is paired with StartPoint and item 2 with EndPoint throughout, as the
			// EdgePointS/EdgePointE checks below show.
			ChainedItem chainedItem = this.items[1];
			ChainedItem chainedItem2 = this.items[2];
			SearchPoints searchPoints;
			Point point;
			Point point2;
			if (chainedItem != null && chainedItem2 != null)
			{
				searchPoints = new SearchPoints();
				point = this.StartPoint;
				point2 = this.EndPoint;
				Point ptFlowInPoint = point;
				Point ptFlowOutPoint = point2;
				// Purpose flow reversal only swaps which geometric end is labelled inflow and
				// which outflow; the pipe's own start and end are unchanged.
				bool flowReversed = false;
				Purpose purpose = FindEntity(base.PurposeID) as Purpose;
				if (purpose != null && purpose.IsFlowReverse())
				{
					ptFlowInPoint = this.EndPoint;
					ptFlowOutPoint = this.StartPoint;
					flowReversed = true;
				}
				// Trace of the ordering: when the start end is free and the end end is connected,
				// EndPoint is added first whether or not flow is reversed (unreversed:
				// FlowOutPoint = EndPoint first; reversed: FlowInPoint = EndPoint first). In every
				// other case StartPoint is added first. The labels always follow the flow
				// direction.
				if (!chainedItem.ConnectEnd && chainedItem2.ConnectEnd)
				{
					if (!flowReversed)
					{
						searchPoints.AddPoint("FlowOutPoint", ptFlowOutPoint, drawingSurface);
						searchPoints.AddPoint("FlowInPoint", ptFlowInPoint, drawingSurface);
					}
					else
					{
						searchPoints.AddPoint("FlowInPoint", ptFlowInPoint, drawingSurface);
						searchPoints.AddPoint("FlowOutPoint", ptFlowOutPoint, drawingSurface);
					}
				}
				else if (!flowReversed)
				{
					searchPoints.AddPoint("FlowInPoint", ptFlowInPoint, drawingSurface);
					searchPoints.AddPoint("FlowOutPoint", ptFlowOutPoint, drawingSurface);
				}
				else
				{
					searchPoints.AddPoint("FlowOutPoint", ptFlowOutPoint, drawingSurface);
					searchPoints.AddPoint("FlowInPoint", ptFlowInPoint, drawingSurface);
				}
				// An end point is offered separately only for unit charts, or when the end is
				// connected and its chained item's point is not near the pipe's own end point, so
				// coincident points are not added twice.
				if (this.IsUnitChart() || (chainedItem.ConnectEnd && !point.IsNear(chainedItem.Point)))
				{
					searchPoints.AddPoint("EdgePointS", chainedItem.Point, drawingSurface);
				}
				if (this.IsUnitChart() || (chainedItem2.ConnectEnd && !point2.IsNear(chainedItem2.Point)))
				{
					searchPoints.AddPoint("EdgePointE", chainedItem2.Point, drawingSurface);
				}
				// Each cover area adds points whose names carry the cover's list index i, so
				// covers of the same type stay distinct, for example CoverPointS[0] and
				// CoverPointS[2].
				CoverAreaList coverList = this.coverList;
				if (coverList != null && coverList.Count > 0)
				{
					for (int i = 0; i < this.coverList.Count; i++)
					{
						if (this.coverList[i].type == CoverArea.CoverAreaType.SayaKan)
						{
							Point ptCoverSideStart = default(Point);
							Point ptCoverSideEnd = default(Point);
							double coverLength = 0.0;
							// GetCoverAreaSidePoint fills both side points through ref; when it
							// returns false this cover contributes nothing.
							if (this.GetCoverAreaSidePoint(i, ref ptCoverSideStart, ref ptCoverSideEnd, ref coverLength))
							{
								searchPoints.AddPoint("CoverPointS[" + i + "]", ptCoverSideStart, drawingSurface);
								searchPoints.AddPoint("CoverPointE[" + i + "]", ptCoverSideEnd, drawingSurface);
							}
						}
						else if (this.coverList[i].type == CoverArea.CoverAreaType.CeilingCap)
						{
							// Ceiling caps give a single pierce point instead of a pair of side
							// points.
							Point ptPiercePoint = this.coverList[i].Point;
							searchPoints.AddPoint("CoverPoint[" + i + "]", ptPiercePoint, drawingSurface);
						}
						else if (this.coverList[i].type == CoverArea.CoverAreaType.Fireproof)
						{
							Point ptCoverSideStart2 = default(Point);
							Point ptCoverSideEnd2 = default(Point);
							double fireproofLength = 0.0;
							if (this.GetCoverAreaSidePoint(i, ref ptCoverSideStart2, ref ptCoverSideEnd2, ref fireproofLength))
							{
								searchPoints.AddPoint("FireproofPointS[" + i + "]", ptCoverSideStart2, drawingSurface);
								searchPoints.AddPoint("FireproofPointE[" + i + "]", ptCoverSideEnd2, drawingSurface);
							}
						}
						else if (this.coverList[i].type == CoverArea.CoverAreaType.UBpenet)
						{
							Point ptPiercePoint = this.coverList[i].Point;
							Point ptEndPoint = this.EndPoint;
							Point ptStartPoint = this.StartPoint;
							// When IsBendCover reports nonzero, GetBendmidPoint overwrites
							// ptPiercePoint through ref before it is added.
							if (IsBendCover(ptPiercePoint, ptStartPoint, ptEndPoint) != 0)
							{
								Point ptPipeEndPoint = this.EndPoint;
								Point ptPipeStartPoint = this.StartPoint;
								this.GetBendmidPoint(drawingSurface, ptPipeStartPoint, ptPipeEndPoint, ref ptPiercePoint);
							}
							searchPoints.AddPoint("UBpenetPoint[" + i + "]", ptPiercePoint, drawingSurface);
						}
					}
				}
				// The whole run from StartPoint to EndPoint is always offered as a line, whatever
				// branch follows.
				searchPoints.AddOnLine("OnLine", point, point2, drawingSurface);
				// In plan mode with single-line depiction, the container node's expanded search
				// line gives extension segments. Each one is added only if it is not degenerate,
				// that is, only when the pipe end is not already near the line end.
				if (this.canSingleDepiction(drawingSurface) && Application.PlanMode)
				{
					ContainerNode containerNode = base.GetContainerNode();
					if (containerNode != null)
					{
						Line line = default(Line);
						base.GetExpandSearchLine(containerNode, ref line);
						if (!point.IsNear(line.S))
						{
							searchPoints.AddOnLine("OnSingleLine1", point, line.S, drawingSurface);
						}
						if (!point2.IsNear(line.E))
						{
							searchPoints.AddOnLine("OnSingleLine2", point2, line.E, drawingSurface);
						}
					}
				}
				// Refrigerant pipe types 2 and 3 return from inside this block, so they never
				// reach the circular-duct, flange or ridge stages below.
				if (Size != null)
				{
					if (Size.IsRefrigerantPipe2Type() || Size.IsRefrigerantPipe3Type())
					{
						// The start item's direction is mapped into surface coordinates; IsNearXY
						// then tells whether the pipe lies in the viewing plane or runs across it.
						Point vector = chainedItem.Vector;
						if (drawingSurface != null)
						{
							Matrix transformMatrix = drawingSurface.TransformMatrix;
							vector *= transformMatrix;
						}
						if (vector.IsNearXY())
						{
							// Outline points sit half the size away from each end center: plus or
							// minus Height/2 along Normal and Width/2 along YVector. With Height
							// 20 the top point is 10 along Normal from the item point.
							Point ptTopPointOfLower = chainedItem.Point + (chainedItem.Normal * chainedItem.Size.Height * 0.5);
							searchPoints.AddPoint("TopPointOfLower", ptTopPointOfLower, drawingSurface);
							Point ptBottomPointOfLower = chainedItem.Point - (chainedItem.Normal * chainedItem.Size.Height * 0.5);
							searchPoints.AddPoint("BottomPointOfLower", ptBottomPointOfLower, drawingSurface);
							Point ptRightPointOfLower = chainedItem.Point + (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("RightPointOfLower", ptRightPointOfLower, drawingSurface);
							Point ptLeftPointOfLower = chainedItem.Point - (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("LeftPointOfLower", ptLeftPointOfLower, drawingSurface);
							Point ptTopPointOfUpper = chainedItem2.Point + (chainedItem2.Normal * chainedItem2.Size.Height * 0.5);
							searchPoints.AddPoint("TopPointOfUpper", ptTopPointOfUpper, drawingSurface);
							Point ptBottomPointOfUpper = chainedItem2.Point - (chainedItem2.Normal * chainedItem2.Size.Height * 0.5);
							searchPoints.AddPoint("BottomPointOfUpper", ptBottomPointOfUpper, drawingSurface);
							Point ptRightPointOfUpper = chainedItem2.Point + (chainedItem2.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("RightPointOfUpper", ptRightPointOfUpper, drawingSurface);
							Point ptLeftPointOfUpper = chainedItem2.Point - (chainedItem2.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("LeftPointOfUpper", ptLeftPointOfUpper, drawingSurface);
							// The four corner points per end combine both offsets. The points at
							// item 2 use item 1's Normal and YVector together with item 2's sizes.
							Point ptUpperPoint = chainedItem.Point + (chainedItem.Normal * chainedItem.Size.Height * 0.5) + (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("UpperPoint1", ptUpperPoint, drawingSurface);
							Point ptUpperPoint2 = chainedItem.Point + (chainedItem.Normal * chainedItem.Size.Height * 0.5) - (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("UpperPoint2", ptUpperPoint2, drawingSurface);
							Point ptUpperPoint3 = chainedItem.Point - (chainedItem.Normal * chainedItem.Size.Height * 0.5) - (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("UpperPoint3", ptUpperPoint3, drawingSurface);
							Point ptUpperPoint4 = chainedItem.Point - (chainedItem.Normal * chainedItem.Size.Height * 0.5) + (chainedItem.YVector * chainedItem.Size.Width * 0.5);
							searchPoints.AddPoint("UpperPoint4", ptUpperPoint4, drawingSurface);
							Point ptLowerPoint = chainedItem2.Point + (chainedItem.Normal * chainedItem2.Size.Height * 0.5) + (chainedItem.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("LowerPoint1", ptLowerPoint, drawingSurface);
							Point ptLowerPoint2 = chainedItem2.Point + (chainedItem.Normal * chainedItem2.Size.Height * 0.5) - (chainedItem.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("LowerPoint2", ptLowerPoint2, drawingSurface);
							Point ptLowerPoint3 = chainedItem2.Point - (chainedItem.Normal * chainedItem2.Size.Height * 0.5) - (chainedItem.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("LowerPoint3", ptLowerPoint3, drawingSurface);
							Point ptLowerPoint4 = chainedItem2.Point - (chainedItem.Normal * chainedItem2.Size.Height * 0.5) + (chainedItem.YVector * chainedItem2.Size.Width * 0.5);
							searchPoints.AddPoint("LowerPoint4", ptLowerPoint4, drawingSurface);
						}
						else if (!this.canSingleDepiction(drawingSurface))
						{
							Point normal = chainedItem.Normal;
							Point yVector10 = chainedItem.YVector;
							if (drawingSurface != null)
							{
								Matrix transformMatrix2 = drawingSurface.TransformMatrix;
								normal *= transformMatrix2;
								Matrix transformMatrix3 = drawingSurface.TransformMatrix;
								yVector10 *= transformMatrix3;
							}
							// If neither axis lies in the view plane, or the two end normals are
							// not parallel, only the center line is added.
							if ((!normal.IsNearXY() && !yVector10.IsNearXY()) || !chainedItem.Normal.IsParallel(chainedItem2.Normal))
							{
								searchPoints.AddOnLine("OnLine", point, point2, drawingSurface);
							}
							else
							{
								// A Normal that points out of the view plane gives top and bottom
								// edge lines, each running from the start item to the end item at
								// half the start item's height. Otherwise the center line is used
								// instead.
								if (!normal.IsNearXY())
								{
									Point ptOnLineTopCenter = chainedItem2.Point + (chainedItem.Normal * chainedItem.Size.Height * 0.5);
									Point ptOnLineTopCenter2 = chainedItem.Point + (chainedItem.Normal * chainedItem.Size.Height * 0.5);
									searchPoints.AddOnLine("OnLineTopCenter", ptOnLineTopCenter2, ptOnLineTopCenter, drawingSurface);
									Point ptOnLineBottomCenter = chainedItem2.Point - (chainedItem.Normal * chainedItem.Size.Height * 0.5);
									Point ptOnLineBottomCenter2 = chainedItem.Point - (chainedItem.Normal * chainedItem.Size.Height * 0.5);
									searchPoints.AddOnLine("OnLineBottomCenter", ptOnLineBottomCenter2, ptOnLineBottomCenter, drawingSurface);
								}
								else
								{
									searchPoints.AddOnLine("OnLine", point, point2, drawingSurface);
								}
								// The same rule applies to YVector, using half the width for the
								// right and left edge lines.
								if (!yVector10.IsNearXY())
								{
									Point ptOnLineRightCenter = chainedItem2.Point + (chainedItem.YVector * chainedItem.Size.Width * 0.5);
									Point ptOnLineRightCenter2 = chainedItem.Point + (chainedItem.YVector * chainedItem.Size.Width * 0.5);
									searchPoints.AddOnLine("OnLineRightCenter", ptOnLineRightCenter2, ptOnLineRightCenter, drawingSurface);
									Point ptOnLineLeftCenter = chainedItem2.Point - (chainedItem.YVector * chainedItem.Size.Width * 0.5);
									Point ptOnLineLeftCenter2 = chainedItem.Point - (chainedItem.YVector * chainedItem.Size.Width * 0.5);
									searchPoints.AddOnLine("OnLineLeftCenter", ptOnLineLeftCenter2, ptOnLineLeftCenter, drawingSurface);
								}
								else
								{
									searchPoints.AddOnLine("OnLine", point, point2, drawingSurface);
								}
							}
						}
						GC.KeepAlive(this);
						return searchPoints;
					}
				}
				// Circular ducts not drawn as a single line get points at 0, 90, 180 and 270
				// degrees. UpperPoint1 to UpperPoint4 come from the lower circumference and
				// LowerPoint1 to LowerPoint4 from the upper one.
				if (this.IsCircleDuct() && !this.canSingleDepiction(drawingSurface))
				{
					Point ptUpperPoint5 = this.get_OnLineCircumOfLower(0.0);
					searchPoints.AddPoint("UpperPoint1", ptUpperPoint5, drawingSurface);
					Point ptUpperPoint6 = this.get_OnLineCircumOfLower(90.0);
					searchPoints.AddPoint("UpperPoint2", ptUpperPoint6, drawingSurface);
					Point ptUpperPoint7 = this.get_OnLineCircumOfLower(180.0);
					searchPoints.AddPoint("UpperPoint3", ptUpperPoint7, drawingSurface);
					Point ptUpperPoint8 = this.get_OnLineCircumOfLower(270.0);
					searchPoints.AddPoint("UpperPoint4", ptUpperPoint8, drawingSurface);
					Point ptLowerPoint5 = this.get_OnLineCircumOfUpper(0.0);
					searchPoints.AddPoint("LowerPoint1", ptLowerPoint5, drawingSurface);
					Point ptLowerPoint6 = this.get_OnLineCircumOfUpper(90.0);
					searchPoints.AddPoint("LowerPoint2", ptLowerPoint6, drawingSurface);
					Point ptLowerPoint7 = this.get_OnLineCircumOfUpper(180.0);
					searchPoints.AddPoint("LowerPoint3", ptLowerPoint7, drawingSurface);
					Point ptLowerPoint8 = this.get_OnLineCircumOfUpper(270.0);
					searchPoints.AddPoint("LowerPoint4", ptLowerPoint8, drawingSurface);
					// When flange type is enabled, every chained item that has a flange adds its
					// flange rectangle's four extreme points. The names carry the item No, and
					// each AddPoint call passes true as its extra argument.
					if (base.EnablePropertyFlangeType)
					{
						// Walking the enumerator by hand visits every chained item value once, the
						// same as a foreach over the dictionary values.
						Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = this.items.Dictionary.Values.GetEnumerator();
						if (enumerator.MoveNext())
						{
							do
							{
								ChainedItem current = enumerator.Current;
								if (!Flange.IsNoFlange(this, current, drawingSurface))
								{
									Rectangle rect = default(Rectangle);
									if (Flange.GetFlangeRectangle(this, current, ref rect))
									{
										Point ptTopFlangePoint = rect.Top;
										searchPoints.AddPoint("TopFlangePoint" + "(" + current.No + ")", ptTopFlangePoint, drawingSurface, true);
										Point ptLeftFlangePoint = rect.Left;
										searchPoints.AddPoint("LeftFlangePoint" + "(" + current.No + ")", ptLeftFlangePoint, drawingSurface, true);
										Point ptBottomFlangePoint = rect.Bottom;
										searchPoints.AddPoint("BottomFlangePoint" + "(" + current.No + ")", ptBottomFlangePoint, drawingSurface, true);
										Point ptRightFlangePoint = rect.Right;
										searchPoints.AddPoint("RightFlangePoint" + "(" + current.No + ")", ptRightFlangePoint, drawingSurface, true);
									}
								}
							}
							while (enumerator.MoveNext());
						}
					}
				}
				// The direction test is repeated here because the refrigerant branch, which made
				// it earlier, has already returned.
				Point vector2 = chainedItem.Vector;
				if (drawingSurface != null)
				{
					Matrix transformMatrix4 = drawingSurface.TransformMatrix;
					vector2 *= transformMatrix4;
				}
				// In-plane pipes that are not circular ducts get the same eight circumference
				// points here; circular ducts took theirs in the block above.
				if (vector2.IsNearXY())
				{
					if (!this.IsCircleDuct())
					{
						Point ptUpperPoint9 = this.get_OnLineCircumOfLower(0.0);
						searchPoints.AddPoint("UpperPoint1", ptUpperPoint9, drawingSurface);
						Point ptUpperPoint10 = this.get_OnLineCircumOfLower(90.0);
						searchPoints.AddPoint("UpperPoint2", ptUpperPoint10, drawingSurface);
						Point ptUpperPoint11 = this.get_OnLineCircumOfLower(180.0);
						searchPoints.AddPoint("UpperPoint3", ptUpperPoint11, drawingSurface);
						Point ptUpperPoint12 = this.get_OnLineCircumOfLower(270.0);
						searchPoints.AddPoint("UpperPoint4", ptUpperPoint12, drawingSurface);
						Point ptLowerPoint9 = this.get_OnLineCircumOfUpper(0.0);
						searchPoints.AddPoint("LowerPoint1", ptLowerPoint9, drawingSurface);
						Point ptLowerPoint10 = this.get_OnLineCircumOfUpper(90.0);
						searchPoints.AddPoint("LowerPoint2", ptLowerPoint10, drawingSurface);
						Point ptLowerPoint11 = this.get_OnLineCircumOfUpper(180.0);
						searchPoints.AddPoint("LowerPoint3", ptLowerPoint11, drawingSurface);
						Point ptLowerPoint12 = this.get_OnLineCircumOfUpper(270.0);
						searchPoints.AddPoint("LowerPoint4", ptLowerPoint12, drawingSurface);
					}
				}
				else if (!this.canSingleDepiction(drawingSurface))
				{
					// A direction perpendicular to the pipe as seen on the surface: the direction
					// is projected, turned with Vertical, and mapped back through
					// TransformReverseMatrix into model coordinates. Without a surface, YVector is
					// used as is.
					Point point7 = chainedItem.YVector;
					if (drawingSurface != null)
					{
						Point point8 = chainedItem.Vector;
						Matrix transformMatrix5 = drawingSurface.TransformMatrix;
						point8 *= transformMatrix5;
						point7 = point8.Vertical();
						Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
						point7 *= transformReverseMatrix;
					}
					Point yVector11 = chainedItem.YVector;
					// The ridge angle is the angle from YVector to that perpendicular, measured
					// with the pipe direction as the plane's reference. It is folded into 0 to 360
					// and its opposite is taken 180 degrees away; for example 300 gives
					// Revise360(480) = 120. Both are rounded so they give stable ridge names.
					double ridgeAngle = Plane.GetAngle(Point.Empty, chainedItem.Vector, yVector11, point7);
					ridgeAngle = Angle.Revise360(ridgeAngle);
					double oppositeAngle = Angle.Revise360(ridgeAngle + 180.0);
					ridgeAngle = Calc.Round(ridgeAngle);
					oppositeAngle = Calc.Round(oppositeAngle);
					Point point9 = this.get_OnLineCircumOfUpper(ridgeAngle);
					Point point10 = this.get_OnLineCircumOfLower(ridgeAngle);
					// Each ridge is a line along the pipe, joining the lower and upper
					// circumference points at the same angle.
					Line line2 = new Line(point10, point9);
					searchPoints.AddOnLine(PrmName.get_OnLineRidges(ridgeAngle), line2, drawingSurface);
					Point point11 = this.get_OnLineCircumOfUpper(oppositeAngle);
					Point point12 = this.get_OnLineCircumOfLower(oppositeAngle);
					Line line3 = new Line(point12, point11);
					searchPoints.AddOnLine(PrmName.get_OnLineRidges(oppositeAngle), line3, drawingSurface);
					// Insulation ridges are added only when insulation is displayed on this
					// surface, its thickness is positive and the insulation property is enabled.
					if (this.IsInsulationDisp(drawingSurface) && this.InsulationThickness > 0.0 && !this.canSingleDepiction(drawingSurface) && this.EnablePropertyInsulation)
					{
						Point point13 = this.get_OnLineCircumOfUpperInsulation(ridgeAngle);
						Point point14 = this.get_OnLineCircumOfLowerInsulation(ridgeAngle);
						Line line4 = new Line(point14, point13);
						searchPoints.AddOnLine(PrmName.get_OnLineRidgesInsulation(ridgeAngle), line4, drawingSurface);
						Point point15 = this.get_OnLineCircumOfUpperInsulation(oppositeAngle);
						Point point16 = this.get_OnLineCircumOfLowerInsulation(oppositeAngle);
						Line line5 = new Line(point16, point15);
						searchPoints.AddOnLine(PrmName.get_OnLineRidgesInsulation(oppositeAngle), line5, drawingSurface);
					}
				}
				GC.KeepAlive(this);
				return searchPoints;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Answers only for a viewport whose normal is parallel to Z and a pipe whose item 1
		/// direction is also parallel to Z; otherwise it returns null. The result holds the item
		/// point followed by four side points.
		/// </summary>
		public override PointArray GetVerticalBasePoints(Viewport viewport)
		{
			Point zVector = Point.ZVector;
			Point normal = viewport.Normal;
			if (!normal.IsParallel(zVector))
			{
				GC.KeepAlive(this);
				return null;
			}
			ChainedItem chainedItem = base.get_ChainedItem(1);
			if (chainedItem != null)
			{
				Point zVector2 = Point.ZVector;
				if (chainedItem.Vector.IsParallel(zVector2))
				{
					PointArray pointArray = new PointArray();
					Point yVector = chainedItem.YVector;
					Point normal2 = chainedItem.Normal;
					Point yVector2 = Point.YVector;
					Point yVector3 = Point.YVector;
					// Swaps the two cross-section axes when ComponentsOfVector reports a smaller
					// magnitude against world Y for YVector than for Normal. After this, yVector
					// is the axis that reports the larger magnitude.
					if (System.Math.Abs(yVector2.ComponentsOfVector(yVector)) < System.Math.Abs(yVector3.ComponentsOfVector(normal2)))
					{
						normal2 = chainedItem.YVector;
						yVector = chainedItem.Normal;
					}
					// Order of the result: center, then the sides along +yVector, +normal2,
					// -yVector and -normal2.
					pointArray.Add(chainedItem.Point);
					Point sidePoint = chainedItem.GetSidePoint(yVector);
					pointArray.Add(sidePoint);
					Point sidePoint2 = chainedItem.GetSidePoint(normal2);
					pointArray.Add(sidePoint2);
					Point oppositeOn = chainedItem.GetSidePoint(-yVector);
					pointArray.Add(oppositeOn);
					Point sidePoint3 = chainedItem.GetSidePoint(-normal2);
					pointArray.Add(sidePoint3);
					GC.KeepAlive(this);
					return pointArray;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// The base copy runs first, then a backup is taken before any of this entity's
		/// per-viewport maps are changed.
		/// </summary>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			base.Backup(BackupHiddenLinesMode.ExistOnly);
			if (this.hideAreas != null)
			{
				// Any entry already held for the copy is removed first. If the source has no
				// entry, the copy ends with none, and Add never meets a key that is already there.
				if (this.hideAreas.ContainsKey(copyViewportID))
				{
					this.hideAreas.Remove(copyViewportID);
				}
				if (this.hideAreas.ContainsKey(sourceViewportID))
				{
					// The copy gets a Clone of the source's entry, not the source's own object.
					this.hideAreas.Add(copyViewportID, this.hideAreas[sourceViewportID].Clone());
				}
			}
			if (this.purposeMarkPoints != null)
			{
				if (this.purposeMarkPoints.ContainsKey(copyViewportID))
				{
					this.purposeMarkPoints.Remove(copyViewportID);
				}
				if (this.purposeMarkPoints.ContainsKey(sourceViewportID))
				{
					this.purposeMarkPoints.Add(copyViewportID, this.purposeMarkPoints[sourceViewportID].Clone());
				}
			}
			// Section-mark membership is changed only when it differs. The copy then joins or
			// leaves the set so that it matches the source.
			if (ContainsPipeSectionMarkViews(sourceViewportID) != ContainsPipeSectionMarkViews(copyViewportID))
			{
				if (ContainsPipeSectionMarkViews(sourceViewportID))
				{
					AddPipeSectionMarkViews(copyViewportID);
				}
				else
				{
					RemovePipeSectionMarkViews(copyViewportID);
				}
			}
		}
		#endregion
	}
}
