/*
 * Finds where a fractional distance along the wire lands, adjusts the wire's first or last point
 * toward a link point, and keeps hidden-line-difference records in step with edits. The public
 * interpolation entry flattens Bezier paths if needed and chooses between stored and gap-adjusted
 * points, then delegates the segment walk to a private helper. Hidden-line records live in
 * autoHiddenLineDiffItems, keyed by short ID. Each record is normally paired with a mirror record
 * on the other wire, linked through OtherID and a linkage item named HiddenLineDiffName plus the
 * key in parentheses. Point insertion or deletion shifts segment numbers in records on both wires
 * and drops records whose mark can no longer be built. Backup is called on a wire before its
 * records change.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
	public partial class ElectricWire :
		CommonEntity,
		IMove,
		IRotate,
		IScale,
		IReverse,
		IModifyPoint,
		IBaseFloorName,
		IDeleteRange,
		IRouteInfomation
	{
		/// <summary>
		/// Returns the point at the interpolater's share of the path and reports the segment index,
		/// that segment's direction and an on-line flag through the ref parameters. With
		/// isRealPointInterpolater true, the walk runs over the stored (or flattened) points and
		/// the result lands on the gap-adjusted path. With it false, the stored Points serve as
		/// both paths, so any gap adjustment and Bezier flattening computed above go unused.
		/// </summary>
		public Point PointsLerpToOtherOnLinePoint(IDrawingSurface drawingSurface,
												  double interpolater,
												  bool unCurve,
												  bool isRealPointInterpolater,
												  ref Point vector,
												  ref int lineNo,
												  ref bool isOnLine) {
			PointArray realPoints = Points;
			// With no drawing surface, both names refer to the same stored array, so the walk and
			// the projection use one path.
			PointArray points = realPoints;
			if (drawingSurface != null) {
				Point startGapVector = GetStartGapVector(drawingSurface);
				Point endGapVector = GetEndGapVector(drawingSurface);
				// Gap vectors shift the end points toward the linked items. Interpolation is
				// measured along the stored points (as SetArticleMarkPoint stores it), while the
				// result is projected onto this adjusted path.
				realPoints = GetLinkPoints(drawingSurface, startGapVector, endGapVector);
			}
			// Both arrays are flattened here, so lineNo then counts segments of the flattened list
			// rather than of the stored points.
			if (IsBezier && unCurve == false) {
				realPoints = this.GetBeziersPoints(GetBeziers(realPoints));
				points = this.GetBeziersPoints(GetBeziers(points));
			}
			Point ret = new Point();
			if (isRealPointInterpolater == true) {
				ret = PointsLerpToOtherOnLinePoint(points, realPoints, interpolater, ref vector, ref lineNo, ref isOnLine);
			}
			else {
				ret = PointsLerpToOtherOnLinePoint(Points, Points, interpolater, ref vector, ref lineNo, ref isOnLine);
			}
			// For a flattened Bezier, the flag is reported as true whatever the projection test
			// returned.
			if (IsBezier && unCurve == false) { isOnLine = true; }
			return ret;
		}
		/// <summary>
		/// The parameter named realPoints is the path measured by length, and the one named points
		/// is the path the result is projected onto. The public overload passes them in that order.
		/// </summary>
		private Point PointsLerpToOtherOnLinePoint(PointArray realPoints,
												   PointArray points,
												   double interpolater,
												   ref Point vector,
												   ref int lineNo,
												   ref bool isOnLine) {
			// The target distance is the interpolater's share of the whole path length. For
			// example, segments of length 3 and 4 with an interpolater of 0.5 give 3.5. The loop
			// stops at segment 1 with 3 already walked, so segmentFraction = (3.5 - 3) / 4 = 0.125.
			var length2 = this.GetLength(realPoints) * interpolater;
			// A target exactly on a joint does not break the loop, because the test is strictly
			// greater. It moves on to the next segment with fraction 0.
			double walkedLength = 0;
			int segmentIndex = 0;
			// With zero or one point the walk is skipped and segmentIndex stays 0.
			if (0 < realPoints.Count - 1) {
				do {
					var realLine = GetLine(realPoints, segmentIndex);
					var length = realLine.Length();
					var walkedEnd = length + walkedLength;
					if (walkedEnd > length2) {
						break;
					}
					walkedLength = walkedEnd;
					segmentIndex++;
				} while (segmentIndex < realPoints.Count - 1);
			}
			double segmentFraction;
			// If the target lies beyond the path end (interpolater at or above 1, or rounding),
			// the result is clamped to the end of the last segment. On a path with fewer than two
			// points, segmentIndex becomes negative here.
			if (segmentIndex >= realPoints.Count - 1) {
				segmentIndex = realPoints.Count - 2;
				segmentFraction = 1.0;
			}
			else {
				var realLine = GetLine(realPoints, segmentIndex);
				var length = realLine.Length();
				// A negative interpolater gives a negative target. The loop then stops at segment
				// 0 and the fraction is clamped to 0, so the result is the path start.
				segmentFraction = (length2 - walkedLength) / length;
				if (segmentFraction < 0.0) {
					segmentFraction = 0.0;
				}
				else if (segmentFraction > 1.0) {
					segmentFraction = 1.0;
				}
			}
			lineNo = segmentIndex;
			// The same index is used in both arrays: the point is interpolated on the measured
			// path, then projected onto the matching segment of the other path, whose direction is
			// returned in vector.
			var line = GetLine(points, segmentIndex);
			vector = line.Vector;
			var line2 = GetLine(realPoints, segmentIndex);
			var linePoint = line2.Lerp(segmentFraction);
			var ret = line.Project(linePoint);
			isOnLine = line.IsOnLine(ret);
			// GC.KeepAlive(this) keeps the instance reachable until this point; the same call
			// closes most methods here.
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Moves or extends the wire's start (start true) or end toward linkPoint. It works on a
		/// clone reversed for the end, so index 0 is always the point being adjusted, and reverses
		/// it back before assigning Points. addIndex stays -1 unless a point is inserted.
		/// </summary>
		private void AdjustmentPoint(Point linkPoint,
									 bool start,
									 bool addline,
									 bool isParallelMove,
									 ref int addIndex,
									 bool divide) {
			addIndex = -1;
			var movedPoints = Points.Clone();
			if (movedPoints.Count < 2) {
				GC.KeepAlive(this);
				return;
			}
			if (start == false) {
				movedPoints.Reverse();
			}
			Point distPoint;
			Point delta;
			Point cpP0P1;
			Point s;
			Point initProj;
			Point p;
			// The link point is projected onto the plane through the current end point with the
			// wire's Normal, so the wire stays in that plane.
			distPoint = Plane.Project(movedPoints[0], Normal, linkPoint);
			if (movedPoints[0].IsNear(distPoint) == true) {
				GC.KeepAlive(this);
				return;
			}
			// delta is the part of the move across the first segment. For example, P0=(0,0),
			// P1=(10,0) and a target of (3,2) give a projection of (3,0) and delta=(0,2). A
			// near-zero delta means the target lies on the segment's line, so only the end slides.
			cpP0P1 = Line.Project(movedPoints[0], movedPoints[1], distPoint);
			delta = distPoint - cpP0P1;
			bool deltaNear = delta.IsNear();
			if (deltaNear == true) {
				movedPoints[0] = distPoint;
			}
			else if (addline == false) {
				bool divided = false;
				// A two-point wire has no corner to bend. When the other end (GetLinkageName with
				// the opposite flag) has no linkage item and parallel moving is on, the far point
				// shifts by delta as well, keeping the direction. Otherwise only the near end
				// moves.
				if (movedPoints.Count == 2) {
					var isLinkagePoint = ContainsLinkageItem(GetLinkageName(start == false));

					if ((isLinkagePoint == false) && (isParallelMove == true)) {
						movedPoints[1] = movedPoints[1] + delta;//平行移動
					}
				}
				else {
					s = default(Point);
					// With three or more points, the first segment is shifted by delta and
					// intersected in XY with the second segment. The crossing s becomes the
					// candidate new corner.
					bool isNear = Line.GetCrossPointXY(movedPoints[0] + delta, movedPoints[1] + delta, movedPoints[1], movedPoints[2], ref s);
					if (isNear == true) {
						Point cldP0 = movedPoints[1] - movedPoints[0];
						Point cldP2 = movedPoints[2] - movedPoints[1];
						if (isParallelMove == true) {
							movedPoints[1] = s;
						}
						else if (!(cldP0.ComponentsOfVector(s - distPoint) > 0.0) || (divide && s.IsNearXY(distPoint))) {
							if (divide == true) {
								divided = true;
							}
							else {
								// The fallback reflects P1 through its XY projection onto the line
								// through P0 perpendicular to the second segment. P0→p then serves
								// as the first segment's direction, delta is recomputed, and the
								// crossing is tried again. If there is still no crossing, the
								// corner stays where it was.
								var cldLine2 = movedPoints[2] - movedPoints[1];
								cldLine2.Z = 0;
								var op = cldLine2.UnitVector();
								var cldLine2Vertical = op.Vertical();
								initProj = Line.ProjectXY(movedPoints[0], movedPoints[0] + cldLine2Vertical, movedPoints[1]);
								p = initProj - (movedPoints[1] - initProj);
								cpP0P1 = Line.Project(movedPoints[0], p, distPoint);
								delta = distPoint - cpP0P1;
								isNear = Line.GetCrossPointXY(movedPoints[0] + delta, p + delta, movedPoints[1], movedPoints[2], ref s);
								if (isNear == true) { movedPoints[1] = s; }
							}
						}
						else if (cldP2.ComponentsOfVector(movedPoints[2] - s) > 0.0 && (!divide || !movedPoints[2].IsNearXY(s))) {
							movedPoints[1] = s;
						}
						else if (divide == true) {
							divided = true;
						}
						else {
							// This mirrors the earlier fallback from the far side. P1 is reflected
							// through its projection onto the line through P2 perpendicular to the
							// first segment, and the shifted first segment is intersected with
							// p→P2.
							var cldLine0 = movedPoints[0] - movedPoints[1];
							cldLine0.Z = 0;
							var op = cldLine0.UnitVector();
							var cldLine0Vertical = op.Vertical();
							initProj = Line.ProjectXY(movedPoints[2], movedPoints[2] + cldLine0Vertical, movedPoints[1]);
							p = initProj - (movedPoints[1] - initProj);
							isNear = Line.GetCrossPointXY(movedPoints[0] + delta, movedPoints[1] + delta, p, movedPoints[2], ref s);
							if (isNear == true) { movedPoints[1] = s; }
						}
					}
					else if (movedPoints[1].IsNearXY(movedPoints[2]) == true) {
						// When there is no crossing and P1 and P2 coincide in XY, P1 is projected
						// onto the shifted first segment's line.
						movedPoints[1] = Line.ProjectXY(movedPoints[0] + delta, movedPoints[1] + delta, movedPoints[1]);
					}
				}
				// In a divide, the end is not moved to distPoint. Instead the near end's symbol
				// linkage is deleted and its gap list is cleared. The corner was not changed on
				// the paths that set divided, so the points written back keep their positions.
				if (divided == true) {
					DeleteSymbolLinkageItem(start);
					if (start == true) {
						gapSs.Clear();
					}
					else {
						gapEs.Clear();
					}
				}
				else {
					movedPoints[0] = distPoint;
				}
			}
			else {
				// In add-line mode a new point is inserted instead of moving the old one. For the
				// far end, addIndex is the last index after insertion, which is the index of that point
				// once the copy is reversed back.
				movedPoints.Insert(0, distPoint);
				addIndex = 0;
				if (start != true) {
					addIndex = movedPoints.Count - 1;
				}
			}
			// The copy is reversed back before assignment, so Points keeps its original direction.
			if (start != true) {
				movedPoints.Reverse();
			}
			Points = movedPoints;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Same as the full overload with dividing turned off.
		/// </summary>
		private void AdjustmentPoint(Point linkPoint,
									 bool start,
									 bool addline,
									 bool isParallelMove,
									 ref int addIndex) {
			AdjustmentPoint(linkPoint, start, addline, isParallelMove, ref addIndex, false);
		}
		/// <summary>
		/// Trims the first point of points onto crossLine, changing the array in place. It returns
		/// 0 when the first two points both lie on crossLine, 1 when points[0] was replaced, and -1
		/// for null, fewer than two points, or no contact.
		/// </summary>
		private int TrimingPoints(Line crossLine, PointArray points) {
			if (points != null && points.Count > 1) {
				Point p0 = points[0];
				if (crossLine.IsOnLine(p0) == true) {
					Point p1 = points[1];
					if (crossLine.IsOnLine(p1) == true) {
						GC.KeepAlive(this);
						return 0;
					}
					Point p = points[1];
					Point e = points[1];
					// p and e both hold points[1], so this chooses whichever crossLine end is
					// nearer to the second point.
					if (p.Distance(crossLine.S) < e.Distance(crossLine.E)) {
						points[0] = crossLine.S;
					}
					else {
						points[0] = crossLine.E;
					}
					GC.KeepAlive(this);
					return 1;
				}
				Point p2 = points[1];
				Point p3 = points[0];
				Line line = new Line(p3, p2);
				// When crossLine's start lies on the first segment, points[0] takes the crossLine
				// end that is farther from the old first point.
				if (line.IsOnLine(crossLine.S) == true) {
					if (line.S.Distance(crossLine.S) > line.S.Distance(crossLine.E)) {
						points[0] = crossLine.S;
					}
					else {
						points[0] = crossLine.E;
					}
					GC.KeepAlive(this);
					return 1;
				}
				return -1;
			}
			return -1;
		}
		private bool ContainsArticleMarkID(short id) {
			return GetArticleMarkItem(id) != null;
		}
		private Tracker CreateArticleMarkModifyPointTracker(IDrawingSurface drawingSurface,
															short markID,
															Point point) {
			// The tracker info is "TrackerInfo", the mark ID and the point's text, joined by bars.
			// A null basic tracker is passed on as null.
			string info = string.Format("TrackerInfo|{0}|{1}",markID,point);
			var tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Electric.ArticleMarkModifyPoint", info);
			if (tracker == null) {
				return null;
			}
			tracker.Type = TrackerType.Rhombus;
			tracker.ClientColorNo = SystemColorNo.ElectricWire;
			tracker.CursorName = "ModifyPoint";
			tracker.Mode = TrackerMode.Normal;
			return tracker;
		}
		//注記の添え字点変更トラッカー作成
		private Tracker CreateArticleMarkSubscriptModifyPointTracker(IDrawingSurface drawingSurface, short markID, Point point) {
			var info = string.Format("TrackerInfo|{0}|{1}", markID, point);
			// This differs from the article-mark tracker only in the command name it carries.
			var tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Electric.ArticleMarkSubscriptModifyPoint", info);
			if (tracker == null) return null;
			tracker.Type = TrackerType.Rhombus;
			tracker.ClientColorNo = SystemColorNo.ElectricWire;
			tracker.CursorName = "ModifyPoint";
			tracker.Mode = TrackerMode.Normal;
			return tracker;
		}
		//自動隠線図形情報取得
		private AutoHiddenLineDiffItem GetAutoHiddenLineDiffItem(short id) {
			AutoHiddenLineDiffItem item = null;
			// An ID with no record gives null, which ContainsAutoHiddenLineDiffID relies on.
			if (autoHiddenLineDiffItems.TryGetValue(id, out item) == true) {
				GC.KeepAlive(this);
				return item;
			}
			return null;
		}
		private bool ContainsAutoHiddenLineDiffID(short id) {
			return GetAutoHiddenLineDiffItem(id) != null;
		}
		//自動隠線図形ID取得
		private List<short> GetAutoHiddenLineDiffIDs(uint viewportID) {
			// Builds a new list instead of returning the keys, so callers may remove records while
			// walking the result.
			var ret = new List<short>();
			using (var enumerator = autoHiddenLineDiffItems.Keys.GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						var id = enumerator.Current;
						if (autoHiddenLineDiffItems[id].ViewportID == viewportID) {
							ret.Add(id);
						}
					} while (enumerator.MoveNext() == true);
				}
			}
			GC.KeepAlive(this);
			return ret;
		}
		//自動隠線図形ID取得
		private List<short> GetAutoHiddenLineDiffIDs() {
			// This is a snapshot of all IDs; ClearAutoHiddenLineDiffItems and the point-update
			// methods remove records while walking it.
			var ret = new List<short>();
			using (var enumerator = autoHiddenLineDiffItems.Keys.GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						var id = enumerator.Current;
						ret.Add(id);
					} while (enumerator.MoveNext() == true);
				}
			}
			GC.KeepAlive(this);
			return ret;
		}
		private short AddAutoHiddenLineDiffItem(IDrawingSurface drawingSurface,int lineNo, uint otherEntityID, int otherLineNo, Point nearPoint, bool exchange) {
			// With no drawing surface, the record gets viewport ID 0.
			uint viewportID = 0;
			if (drawingSurface != null) {
				viewportID = drawingSurface.ViewportID;
			}
			Backup();
			// Picks the smallest unused key from 1 up. For example, existing keys {1,2,4} give 3.
			short key = 1;
			if (ContainsAutoHiddenLineDiffID(key)) {
				do {
					key = (short)(key + 1);
				} while (ContainsAutoHiddenLineDiffID(key));
			}
			var electricWire = FindEntity(otherEntityID) as ElectricWire;
			var item = new AutoHiddenLineDiffItem();
			item.ID = key;
			item.ViewportID = viewportID;
			item.EntityID = otherEntityID;
			item.LineNo = lineNo;
			item.OtherLineNo = otherLineNo;
			item.Exchange = exchange;
			// MarkIndexOfLine is filled only when a mark can be built now. Otherwise it keeps its
			// default.
			if (electricWire != null) {
				HiddenLineMarkViewItem item3 = HiddenLineMarkViewItem.Create(drawingSurface, key, exchange, this, lineNo, nearPoint, electricWire, otherLineNo);
				if (item3 != null) {
					item.MarkIndexOfLine = item3.MarkIndexOfLine;
				}
			}
			autoHiddenLineDiffItems[key] = item;
			// The mirror record on the other wire swaps LineNo and OtherLineNo, points back to
			// this wire's ID, and gets its own free key there. The two records then
			// cross-reference each other through OtherID. If the other entity is not an
			// ElectricWire, only the local record is stored and OtherID is never assigned.
			if (electricWire != null) {
				AddLinkageItem("" + HiddenLineDiffName + "(" + key + ")", electricWire, null, null);
				electricWire.Backup();
				short key2 = 1;
				if (electricWire.ContainsAutoHiddenLineDiffID(key2)) {
					do {
						key2 = (short)(key2 + 1);
					} while (electricWire.ContainsAutoHiddenLineDiffID(key2));
				}
				var item4 = new AutoHiddenLineDiffItem();
				item4.ID = key2;
				item4.ViewportID = viewportID;
				item4.EntityID = ID;
				item4.LineNo = otherLineNo;
				item4.OtherLineNo = lineNo;
				item4.Exchange = exchange;
				HiddenLineMarkViewItem item5 = HiddenLineMarkViewItem.Create(drawingSurface, key, exchange, electricWire, otherLineNo, nearPoint, this, lineNo);
				if (item5 != null) {
					item4.MarkIndexOfLine = item5.MarkIndexOfLine;
				}
				electricWire.autoHiddenLineDiffItems[key2] = item4;
				electricWire.AddLinkageItem("" + HiddenLineDiffName + "(" + key2 + ")", this, null, null);
				item.OtherID = key2;
				item4.OtherID = key;
			}
			return key;
		}
		private void RemoveAutoHiddenLineDiffItem(short id) {
			var item = GetAutoHiddenLineDiffItem(id);
			if (item != null) {
				Backup();
				// The local record is removed before the mirror is handled. The mirror's own
				// removal then looks up this record, finds nothing and stops, so the mutual
				// recursion ends after one hop.
				autoHiddenLineDiffItems.Remove(id);
				DeleteLinkageItem("" + HiddenLineDiffName + "(" + id + ")");
				short otherID = item.OtherID;
				var electricWire = FindEntity(item.EntityID) as ElectricWire;
				if (otherID != 0 && electricWire != null) {
					electricWire.RemoveAutoHiddenLineDiffItem(otherID);
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Removes only this wire's record and linkage item, leaving any mirror record on the other
		/// wire in place.
		/// </summary>
		private void RemoveAutoHiddenLineDiffItemForReplacedEntityID(short id, ReplacedInformation info) {
			var item = GetAutoHiddenLineDiffItem(id);
			if (item != null) {
				Backup();
				autoHiddenLineDiffItems.Remove(id);
				DeleteLinkageItem("" + HiddenLineDiffName + "(" + id + ")");
				GC.KeepAlive(this);
			}
		}
		private void ClearAutoHiddenLineDiffItems() {
			using (var enumerator = GetAutoHiddenLineDiffIDs().GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						short id = enumerator.Current;
						RemoveAutoHiddenLineDiffItem(id);
					} while (enumerator.MoveNext() == true);
				}
			}
		}
		/// <summary>
		/// Returns true when the record should be dropped: no surface, no record, the other wire is
		/// missing, or no mark can be built from the stored line numbers and mark index.
		/// </summary>
		private bool CheckRemoveAutoHiddenLineDiffItem(IDrawingSurface drawingSurface, short id) {
			if (drawingSurface == null) {
				return true;
			}
			var autoHiddenLineDiffItem = GetAutoHiddenLineDiffItem(id);
			if (autoHiddenLineDiffItem == null) {
				return true;
			}
			var electricWire = FindEntity(autoHiddenLineDiffItem.EntityID) as ElectricWire;
			if (electricWire == null) {
				return true;
			}
			return HiddenLineMarkViewItem.Create(drawingSurface, autoHiddenLineDiffItem.ID, autoHiddenLineDiffItem.Exchange, this, autoHiddenLineDiffItem.LineNo, autoHiddenLineDiffItem.MarkIndexOfLine, electricWire, autoHiddenLineDiffItem.OtherLineNo) == null;
		}
		/// <summary>
		/// Each local record whose mark fails gets LineNo raised by one and is checked again, and
		/// it is removed if it still fails. For example, a record on segment 2 moves to 3. Records
		/// whose mark still builds are left alone. Records on each linked wire get the same
		/// treatment on OtherLineNo.
		/// </summary>
		private void UpdateHiddenLineMarksByAddPoint(int addIndex,
													 double interpolater) {
			using (var enumerator = GetAutoHiddenLineDiffIDs().GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						short itemID = enumerator.Current;
						var autoHiddenLineDiffItem = GetAutoHiddenLineDiffItem(itemID);
						if (autoHiddenLineDiffItem != null) {
							var drawingSurface = FindViewport(autoHiddenLineDiffItem.ViewportID);
							if (CheckRemoveAutoHiddenLineDiffItem(drawingSurface, itemID)) {
								autoHiddenLineDiffItem.LineNo = autoHiddenLineDiffItem.LineNo + 1;
								if (CheckRemoveAutoHiddenLineDiffItem(drawingSurface, itemID)) {
									RemoveAutoHiddenLineDiffItem(itemID);
								}
							}
						}
					} while (enumerator.MoveNext() == true);
				}
			}
			this.UpdateHiddenLineMarks();
			var linkedList = GetLinkedList();
			if (linkedList != null) {
				using (var enumerator3 = linkedList.GetEnumerator()) {
					if (enumerator3.MoveNext() == true) {
						do {
							var entityID = enumerator3.Current;
							var electricWire = FindEntity(entityID) as ElectricWire;
							if (electricWire != null) {
								// Every record on the linked wire is checked, not only those
								// pointing to this wire. Backup runs on that wire before its
								// record changes.
								using (var enumerator4 = electricWire.GetAutoHiddenLineDiffIDs().GetEnumerator()) {
									if (enumerator4.MoveNext() == true) {
										do {
											var linkedItemID = enumerator4.Current;
											var autoHiddenLineDiffItem2 = electricWire.GetAutoHiddenLineDiffItem(linkedItemID);
											if (autoHiddenLineDiffItem2 != null) {
												var drawingSurface2 = FindViewport(autoHiddenLineDiffItem2.ViewportID);
												if (electricWire.CheckRemoveAutoHiddenLineDiffItem(drawingSurface2, linkedItemID)) {
													electricWire.Backup();
													autoHiddenLineDiffItem2.OtherLineNo = autoHiddenLineDiffItem2.OtherLineNo + 1;
													if (electricWire.CheckRemoveAutoHiddenLineDiffItem(drawingSurface2, linkedItemID)) {
														electricWire.RemoveAutoHiddenLineDiffItem(linkedItemID);
													}
												}
											}
										} while (enumerator4.MoveNext() == true);
									}
								}
							}
						} while (enumerator3.MoveNext() == true);
					}
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// Mirrors UpdateHiddenLineMarksByAddPoint, but each failing record's segment number is
		/// lowered by one instead of raised.
		/// </summary>
		private void UpdateHiddenLineMarksByDeletePoint(int deleteIndex) {
			using (var enumerator = GetAutoHiddenLineDiffIDs().GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						short itemID = enumerator.Current;
						var autoHiddenLineDiffItem = GetAutoHiddenLineDiffItem(itemID);
						if (autoHiddenLineDiffItem != null) {
							var drawingSurface = FindViewport(autoHiddenLineDiffItem.ViewportID);
							if (CheckRemoveAutoHiddenLineDiffItem(drawingSurface, itemID)) {
								autoHiddenLineDiffItem.LineNo = autoHiddenLineDiffItem.LineNo - 1;
								if (CheckRemoveAutoHiddenLineDiffItem(drawingSurface, itemID)) {
									RemoveAutoHiddenLineDiffItem(itemID);
								}
							}
						}
					} while (enumerator.MoveNext() == true);
				}
			}
			this.UpdateHiddenLineMarks();
			var linkedList = GetLinkedList();
			if (linkedList != null) {
				using (var enumerator3 = linkedList.GetEnumerator()) {
					if (enumerator3.MoveNext() == true) {
						do {
							var entityID = enumerator3.Current;
							var electricWire = FindEntity(entityID) as ElectricWire;
							if (electricWire != null) {
								using (var enumerator4 = electricWire.GetAutoHiddenLineDiffIDs().GetEnumerator()) {
									if (enumerator4.MoveNext() == true) {
										do {
											var linkedItemID = enumerator4.Current;
											var autoHiddenLineDiffItem2 = electricWire.GetAutoHiddenLineDiffItem(linkedItemID);
											if (autoHiddenLineDiffItem2 != null) {
												var drawingSurface2 = FindViewport(autoHiddenLineDiffItem2.ViewportID);
												if (electricWire.CheckRemoveAutoHiddenLineDiffItem(drawingSurface2, linkedItemID)) {
													electricWire.Backup();
													autoHiddenLineDiffItem2.OtherLineNo = autoHiddenLineDiffItem2.OtherLineNo - 1;
													if (electricWire.CheckRemoveAutoHiddenLineDiffItem(drawingSurface2, linkedItemID)) {
														electricWire.RemoveAutoHiddenLineDiffItem(linkedItemID);
													}
												}
											}
										} while (enumerator4.MoveNext() == true);
									}
								}
							}
						} while (enumerator3.MoveNext() == true);
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// A null surface gives an empty list. Otherwise marks are kept only for the surface's
		/// viewport and for other wires drawn on it. The index steps back after each RemoveAt so no
		/// entry is skipped.
		/// </summary>
		private List<HiddenLineMarkViewItem> GetHiddenLineMarkViewItemsOfPrivateViewport(IDrawingSurface drawingSurface) {
			if (drawingSurface == null) {
				return new List<HiddenLineMarkViewItem>();
			}
			var list = GetHiddenLineMarkViewItemsOfPrivateViewport();
			for (int i = 0; i < list.Count; i++) {
				var item = list[i];
				var entity = FindEntity(item.OtherEntityID) as ElectricWire;
				if (entity == null || !entity.IsDraw(drawingSurface) || item.ViewportID != drawingSurface.ViewportID) {
					list.RemoveAt(i);
					i--;
				}
			}
			GC.KeepAlive(this);
			return list;
		}
		/// <summary>
		/// Each mark is built in its record's own viewport. Records whose other wire or viewport is
		/// missing, or whose mark cannot be built, are skipped.
		/// </summary>
		private List<HiddenLineMarkViewItem> GetHiddenLineMarkViewItemsOfPrivateViewport() {
			var ret = new List<HiddenLineMarkViewItem>();
			using (var enumerator = GetAutoHiddenLineDiffIDs().GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						var id = enumerator.Current;
						var item = GetAutoHiddenLineDiffItem(id);
						if (item != null) {
							HiddenLineMarkViewItem item2 = null;
							var electricWire = FindEntity(item.EntityID) as ElectricWire;
							var viewport = FindViewport(item.ViewportID);
							if (electricWire != null && viewport != null) {
								item2 = HiddenLineMarkViewItem.Create(viewport, item.ID, item.Exchange, this, item.LineNo, item.MarkIndexOfLine, electricWire, item.OtherLineNo);
							}
							if (item2 != null) {
								ret.Add(item2);
							}
						}
					} while (enumerator.MoveNext() == true);
				}
			}
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Combines automatic marks against each target wire with the stored marks, then drops
		/// hidden and zero-distance marks.
		/// </summary>
		private List<HiddenLineMarkViewItem> GetHiddenLineMarkViewItems(IDrawingSurface drawingSurface) {
			var ret = new List<HiddenLineMarkViewItem>();
			if (drawingSurface != null) {
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				Point p = Point.ZVector * transformMatrix;
				// Marks are produced only when the transformed Z axis has no XY part and does not
				// point negative, that is, when the view looks straight along Z. A null surface
				// skips this check.
				if (p.IsNearXY() == false || p.Z < 0.0) {
					GC.KeepAlive(this);
					return ret;
				}
			}
			var collection = GetHiddenLineMarkViewItemsOfPrivateViewport(drawingSurface);
			// order is shared by ref across all target wires while their automatic marks are
			// built.
			short order = -16;
			using (var enumerator = autoHiddenLineTargets.GetEnumerator()) {
				while (enumerator.MoveNext() == true)
				{
					uint current = enumerator.Current;
					var electricWire = FindEntity(current) as ElectricWire;
					if (!(electricWire == null))
					{
						if (electricWire.IsDraw(drawingSurface) == true)
						{
							var collection2 = GetAutoWiringHiddenLineMarkViewItems(drawingSurface, electricWire, ref order);
							// For each stored mark against this target, the automatic mark on the
							// same segment nearest in XY is removed, so the stored one takes its
							// place. For example, a stored mark at (5,0) with automatic marks at
							// (4,0) and (9,0) drops (4,0).
							for(int i = 0; i < collection.Count; i ++)
							{
								var item = collection[i];
								if(item.OtherEntityID == current)
								{
									var nearestDistance = 0.0;
									int nearestIndex = -1;
									for(int j = 0; j < collection2.Count; j ++)
									{
										var item2 = collection2[j];
										if(item.LineNo == item2.LineNo)
										{
											double pointDistance = item.Point.DistanceXY(item2.Point);
											if(nearestIndex == -1 || pointDistance < nearestDistance)
											{
												nearestDistance = pointDistance;
												nearestIndex = j;
											}
										}
									}
									if(nearestIndex != -1)
									{
										collection2.RemoveAt(nearestIndex);
									}
								}
							}
							ret.AddRange(collection2);
						}
					}
				}
			}
			ret.AddRange(collection);
			Point p2 = new Point();
			if (drawingSurface != null) {
				Matrix transformMatrix2 = drawingSurface.TransformMatrix;
				p2 = Point.ZVector * transformMatrix2;
			}
			// This filter runs only with a surface whose transformed Z is aligned and strictly
			// positive. Each mark point is multiplied by the reverse matrix before the other
			// wire's hidden-range test.
			if (drawingSurface != null && p2.IsNearXY() == true && p2.Z > 0.0)
			{
				for (int i = 0; i < ret.Count; i++)
				{
					var electricWire = FindEntity(ret[i].OtherEntityID) as ElectricWire;
					if (!(electricWire == null))
					{
						var point = ret[i].Point;
						Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
						point *= transformReverseMatrix;
						if (electricWire.ContainsPointInHiddenLineRanges(drawingSurface, point) == true)
						{
							ret.RemoveAt(i);
							i--;
						}
					}
				}
			}
			for (int i = 0; i < ret.Count; i++)
			{
				// Only marks whose Distance is exactly 0.0 are dropped.
				if (ret[i].Distance == 0.0)
				{
					ret.RemoveAt(i);
					i--;
				}
			}
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// Keeps the linked wires whose link point matches this entity's ID and Parameter. The
		/// unchecked cast holds because the other overload collects only ElectricWire entities.
		/// </summary>
		private DbEntities GetLinkedElectricWireEntities(DbEntity linkEntity,
														 string Parameter) {
			var collection = new DbEntities();
			using (var enumerator = GetLinkedElectricWireEntities(linkEntity).Values.GetEnumerator()) {
				if (enumerator.MoveNext() == true) {
					do {
						var current = enumerator.Current;
						var electricWire = current as ElectricWire;
						if (electricWire.IsSameLinkPoint(linkEntity.ID, Parameter) == true) {
							collection.Add(current);
						}
					} while (enumerator.MoveNext() == true);
				}
			}
			GC.KeepAlive(this);
			return collection;
		}
		private DbEntities GetLinkedElectricWireEntities(DbEntity linkEntity) {
			var dbEntitys = new DbEntities();
			// A null linked list yields an empty collection. Linked IDs that no longer resolve, or
			// that resolve to other entity types, are skipped.
			var linkedList = linkEntity.GetLinkedList();
			if (linkedList != null) {
				using (var enumerator = linkedList.GetEnumerator()) {
					if (enumerator.MoveNext() == true) {
						do {
							var entityID = enumerator.Current;
							var dbEntity = FindEntity(entityID);
							if (dbEntity != null && dbEntity is ElectricWire) {
								dbEntitys.Add(dbEntity);
							}
						} while (enumerator.MoveNext() == true);
					}
				}
			}
			GC.KeepAlive(this);
			return dbEntitys;
		}
	}
}
