/*
 * Keeps a pipe's two-ended route in step with its size, parts alignment and cover areas, and
 * answers shape and drawing questions about that route. The route is held as chained items
 * numbered 1 (start) and 2 (end) in items. Mutators call Backup before changing state, and call
 * ClearFabricate when a size, end point or center point really changes. Set(ChainedItem,
 * ChainedItem), Set(Point, Point) and both Trim overloads then re-run SetPartsAlignmentInfo on the
 * midpoint of the two ends. The cover-list helpers add, replace and look up CoverArea entries,
 * using ContainsCoverList to refuse duplicates.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		/// <summary>
		/// A null node is replaced by the pipe's own container node before both tests. The result
		/// is 0 only when the pipe is not drawn as a primitive and IsBothConnect holds for that
		/// node; otherwise it is the full GetLength.
		/// </summary>
		public double GetLengthRealLines_NoFake(ContainerNode node)
		{
			if (node == null)
			{
				node = GetContainerNode();
			}
			if (!IsDisplayPrimitive() && IsBothConnect(node))
			{
				return 0.0;
			}
			return GetLength(node);
		}

		/// <summary>
		/// PartsSubSet.GetPipeSize fills a fresh copy rather than the caller's size, and the copy
		/// is then applied through Set(Size). Returns false and changes nothing when there is no
		/// parts item.
		/// </summary>
		public bool SetPartsSystemData_Size(Size size)
		{
			Size pipeSize = new Size();
			pipeSize.Copy(size);
			PartsItem partsItem = GetPartsItem();
			if (partsItem == null)
			{
				return false;
			}
			PartsSubSet.GetPipeSize(partsItem, pipeSize);
			Set(pipeSize);
			return true;
		}

		public bool SetPartsSystemData_InsulationThickness()
		{
			string outsideText = GetPropertyValue("保温外径");
			if (!string.IsNullOrEmpty(outsideText))
			{
				// The thickness is the property value less Size.Outside, e.g. 80 with Size.Outside
				// 60 gives 20. A missing or empty property, or a result near zero, leaves
				// InsulationThickness as it was; the method returns true either way.
				double thickness = StringConvert.ToDouble(outsideText) - Size.Outside;
				if (!Calc.IsNearZero(thickness))
				{
					InsulationThickness = thickness;
				}
			}
			return true;
		}

		public override bool Set(Size size)
		{
			Backup();
			// Fabrication data is cleared only when an existing size differs from the new one
			// under the document's size table.
			if (Size != null && !Size.IsEquals(size, Size.GetSizeTable(DocumentSettings)))
			{
				ClearFabricate();
			}
			this.size.Copy(size);
			// Both end items receive the new size, and a missing item in slot 1 or 2 is created.
			// items.Update stores each item under the No set just before it.
			ChainedItem startItem = items[1];
			if (startItem == null)
			{
				startItem = new ChainedItem();
			}
			startItem.No = 1;
			startItem.Size.Copy(size);
			items.Update(startItem);
			ChainedItem endItem = items[2];
			if (endItem == null)
			{
				endItem = new ChainedItem();
			}
			endItem.No = 2;
			endItem.Size.Copy(size);
			items.Update(endItem);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Takes no point array: returns false and changes nothing.
		/// </summary>
		public bool Set(PointArray points)
		{
			return false;
		}

		/// <summary>
		/// Replaces both end items and carries the cover areas along with them. The tests below run
		/// only when both old and both new ends exist. reversed means the new ends are the old ends
		/// swapped. swapped means the old end's vector is parallel to, and points the same way as,
		/// the new start's vector.
		/// </summary>
		public bool Set(ChainedItem itemS, ChainedItem itemE)
		{
			Backup();
			bool reversed = false;
			bool swapped = false;
			bool opposite = false;
			// Holds the indexes of covers handled as bend-side covers; later, only these are
			// checked for duplicates.
			List<int> shiftedIndexes = new List<int>();
			if (get_ChainedItem(1) != null && get_ChainedItem(2) != null && itemS != null && itemE != null)
			{
				if (!get_ChainedItem(1).Point.IsNear(itemS.Point) || !get_ChainedItem(2).Point.IsNear(itemE.Point))
				{
					ClearFabricate();
				}
				if (!get_ChainedItem(1).CenterPoint.IsNear(itemS.CenterPoint) || !get_ChainedItem(2).CenterPoint.IsNear(itemE.CenterPoint))
				{
					ClearFabricate();
				}
				if (get_ChainedItem(1).Point.IsNear(itemE.Point) && get_ChainedItem(2).Point.IsNear(itemS.Point))
				{
					reversed = true;
				}
				if (get_ChainedItem(2).Vector.IsParallel(itemS.Vector, ref opposite) && !opposite)
				{
					swapped = true;
				}
				// Covers are moved only when the new ends are not simply the old ends exchanged.
				if (coverList != null && (!get_ChainedItem(1).Point.IsNear(itemE.Point) || !get_ChainedItem(2).Point.IsNear(itemS.Point)))
				{
					Point startPoint = get_ChainedItem(1).Point;
					Point endPoint = get_ChainedItem(2).Point;
					Point startCenter = get_ChainedItem(1).CenterPoint;
					Point endCenter = get_ChainedItem(2).CenterPoint;
					bool startBend = get_ChainedItem(1).IsBendConnectType();
					bool endBend = get_ChainedItem(2).IsBendConnectType();
					for (int i = 0; i < coverList.Count; i++)
					{
						Point coverPoint = CoverList[i].Point;
						// A cover that is off the line between the end points but on the
						// center-point line sits at an end. If it is on the start point to start
						// center line, it belongs to the start side, otherwise to the end side. It
						// moves by that end's offset only when the end is a bend type, e.g. a
						// start moving from (0,0,0) to (0,50,0) shifts the cover by (0,50,0). Its
						// index is recorded even when it is not moved.
						if (!Line.IsOnLine(startPoint, endPoint, coverPoint) && Line.IsOnLine(startCenter, endCenter, coverPoint))
						{
							if (Line.IsOnLine(startPoint, startCenter, coverPoint))
							{
								if (startBend)
								{
									CoverArea coverArea = coverList[i];
									Point startOffset = itemS.Point - startPoint;
									coverArea.Point = coverArea.Point + startOffset;
								}
							}
							else if (endBend)
							{
								CoverArea coverArea2 = coverList[i];
								Point endOffset = itemE.Point - endPoint;
								coverArea2.Point = coverArea2.Point + endOffset;
							}
							shiftedIndexes.Add(i);
						}
						// When the new center points differ, every cover, shifted or not, is
						// projected onto the new center line. For example, a point 10 off the line
						// lands at its foot on that line.
						if (!itemS.CenterPoint.IsNear(itemE.CenterPoint))
						{
							Point currentPoint = coverList[i].Point;
							Point endCenterPoint = itemE.CenterPoint;
							Point projectPoint = Line.Project(itemS.CenterPoint, endCenterPoint, currentPoint);
							coverList[i].Point = projectPoint;
						}
					}
				}
				// With a reversed route the hide areas are left untouched. With swapped, each new
				// end is paired with the old end it now faces.
				if (!reversed)
				{
					if (swapped)
					{
						UpdateHideArea(get_ChainedItem(2), itemS);
						UpdateHideArea(get_ChainedItem(1), itemE);
					}
					else
					{
						UpdateHideArea(get_ChainedItem(1), itemS);
						UpdateHideArea(get_ChainedItem(2), itemE);
					}
				}
			}
			else
			{
				// When either end is missing on one side, fabrication is cleared and the hide
				// areas are paired end to end.
				ClearFabricate();
				UpdateHideArea(get_ChainedItem(1), itemS);
				UpdateHideArea(get_ChainedItem(2), itemE);
			}
			itemS.No = 1;
			items.Update(itemS);
			itemE.No = 2;
			items.Update(itemE);
			// The alignment base is the midpoint of the new ends, e.g. (0,0,0) and (1000,0,0) give
			// (500,0,0). It is oriented by the end item's normal and vector.
			Point basePoint = (itemS.Point + itemE.Point) / 2;
			SetPartsAlignmentInfo(basePoint, itemE.Normal, itemE.Vector);
			RouteSetReviceHide(itemS.Point, itemE.Point);
			// Cover cleanup happens in three steps: drop duplicates of shifted covers, drop covers
			// off the new center line, then reverse the order for a reversed route.
			if (this.coverList != null)
			{
				List<int> list = new List<int>();
				for (int n = 0; n < shiftedIndexes.Count; n++)
				{
					int i = shiftedIndexes[n];
					Point shiftedPoint = CoverList[i].Point;
					// The bound runs to the end, so every cover, the last included, is tested as a
					// duplicate.
					for (int j = 0; j < this.coverList.Count; j++)
					{
						if (j == i || list.Contains(j))
						{
							continue;
						}
						// A near cover is marked for removal unless the pair is one SayaKan and
						// one Fireproof. Any other mix of types counts as a duplicate, e.g.
						// SayaKan with SayaKan, or SayaKan with a third type.
						bool sayaKanDiffers = (CoverList[i].type == CoverArea.CoverAreaType.SayaKan) != (CoverList[j].type == CoverArea.CoverAreaType.SayaKan);
						bool fireproofDiffers = (CoverList[i].type == CoverArea.CoverAreaType.Fireproof) != (CoverList[j].type == CoverArea.CoverAreaType.Fireproof);
						if (!(sayaKanDiffers && fireproofDiffers))
						{
							Point otherPoint = CoverList[j].Point;
							if (shiftedPoint.IsNear(otherPoint))
							{
								list.Add(j);
							}
						}
					}
				}
				// Sorting and then removing from the highest index down keeps earlier removals
				// from shifting indexes still waiting to be removed.
				if (list.Count > 0)
				{
					list.Sort();
				}
				for (int k = list.Count - 1; k >= 0; k += -1)
				{
					coverList.RemoveAt(list[k]);
				}
				// Uses the new center points, so a cover not projected above (when the centers
				// coincide) can still be dropped here.
				Point startCenterPoint = itemS.CenterPoint;
				Point endCenterPoint2 = itemE.CenterPoint;
				for (int i = 0; i < coverList.Count; i++)
				{
					Point coverPoint2 = CoverList[i].Point;
					if (!Line.IsOnLine(startCenterPoint, endCenterPoint2, coverPoint2))
					{
						coverList.RemoveAt(i);
						// Stepping back keeps the scan on the element that moved into the removed
						// slot.
						i--;
					}
				}
				if (reversed)
				{
					coverList.Reverse();
				}
			}
			// An input slope that no longer matches the route is cleared.
			if (!IsEqualSlopeForInputSlope())
			{
				ClearInputSlope();
			}
			return true;
		}

		/// <summary>
		/// Builds both end items from two points, clearing fabrication if either end is missing or
		/// has moved. Each end's vector points away from the other end: route0 (0,0,0) and route1
		/// (1000,0,0) give a start vector of (-1,0,0) and an end vector of (1,0,0). Each normal is
		/// the cross product of that vector with its Vertical().
		/// </summary>
		public bool Set(Point route0, Point route1)
		{
			Backup();
			if (get_ChainedItem(1) == null || get_ChainedItem(2) == null || !get_ChainedItem(1).Point.IsNear(route0) || !get_ChainedItem(2).Point.IsNear(route1))
			{
				ClearFabricate();
			}
			ChainedItem startItem = items[1];
			if (startItem == null)
			{
				startItem = new ChainedItem();
			}
			startItem.No = 1;
			startItem.Point = route0;
			startItem.Vector = (route0 - route1).UnitVector();
			Point startVertical = startItem.Vector.Vertical();
			Point startNormal = Point.Cross(startItem.Vector, startVertical);
			startItem.Normal = startNormal;
			items.Update(startItem);
			ChainedItem endItem = items[2];
			if (endItem == null)
			{
				endItem = new ChainedItem();
			}
			endItem.No = 2;
			endItem.Point = route1;
			endItem.Vector = (route1 - route0).UnitVector();
			Point endVertical = endItem.Vector.Vertical();
			Point endNormal = Point.Cross(endItem.Vector, endVertical);
			endItem.Normal = endNormal;
			items.Update(endItem);
			Point basePoint = (startItem.Point + endItem.Point) / 2;
			// Unlike Set(ChainedItem, ChainedItem), the alignment here uses the start item's
			// normal and vector.
			SetPartsAlignmentInfo(basePoint, startItem.Normal, startItem.Vector);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Trimming is delegated to items. The parts are realigned on the new midpoint only when
		/// both ends still exist afterwards. Always returns true.
		/// </summary>
		public bool Trim(short no)
		{
			Backup();
			items.Trim(no);
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			if (startItem != null && endItem != null)
			{
				Point basePoint = (startItem.Point + endItem.Point) / 2;
				SetPartsAlignmentInfo(basePoint, startItem.Normal, startItem.Vector);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same as Trim(short), but passes movePoint on to items.Trim.
		/// </summary>
		public bool Trim(short no, Point movePoint)
		{
			Backup();
			items.Trim(no, movePoint);
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			if (startItem != null && endItem != null)
			{
				Point basePoint = (startItem.Point + endItem.Point) / 2;
				SetPartsAlignmentInfo(basePoint, startItem.Normal, startItem.Vector);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The route is flat when both end points have nearly the same Z, which needs at least two
		/// chained items.
		/// </summary>
		public override bool IsFlatRoute()
		{
			if (ChainedItems != null && ChainedItems.Count > 1)
			{
				double z = ChainedItems[2].Point.Z;
				if (Calc.IsNearValue(ChainedItems[1].Point.Z, z))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The route is vertical when the start vector's Z is near +1 or -1, so it covers both
		/// upward and downward runs.
		/// </summary>
		public override bool IsVerticalRoute()
		{
			if (ChainedItems != null && ChainedItems.Count > 1 && Calc.IsNearValue(System.Math.Abs(ChainedItems[1].Vector.Z), 1.0))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// An inversion means item1's vector has a negative component along the direction from
		/// item2 to item1. For example, item1 at (0,0,0) and item2 at (1000,0,0) give a direction
		/// of (-1,0,0). A vector of (1,0,0) is then inverted, while (-1,0,0) is not. Coincident
		/// points give false. With edgeChack, a ConnectEnd on either item cancels the inversion.
		/// </summary>
		public bool IsInversionRoute(ChainedItem item1, ChainedItem item2, bool edgeChack)
		{
			if (item1 != null && item2 != null)
			{
				Point difference = item1.Point - item2.Point;
				if (difference.IsNear())
				{
					GC.KeepAlive(this);
					return false;
				}
				Point direction = difference.UnitVector();
				if (direction.ComponentsOfVector(item1.Vector) < 0.0)
				{
					if (edgeChack && (item1.ConnectEnd || item2.ConnectEnd))
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
			return false;
		}

		public bool IsInversionRoute(ChainedItem item1, ChainedItem item2)
		{
			return IsInversionRoute(item1, item2, edgeChack: false);
		}

		/// <summary>
		/// Applies the test to the stored start and end items.
		/// </summary>
		public bool IsInversionRoute(bool edgeChack)
		{
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			GC.KeepAlive(this);
			return IsInversionRoute(startItem, endItem, edgeChack);
		}

		public bool IsInversionRoute()
		{
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			GC.KeepAlive(this);
			return IsInversionRoute(startItem, endItem, edgeChack: false);
		}

		/// <summary>
		/// True only when both ends exist, the start item can weld to the end item, and the pipe
		/// length is near zero.
		/// </summary>
		public bool IsWeldConnect()
		{
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			if (startItem != null && endItem != null && startItem.canWeldConnect(endItem) && Calc.IsNearZero(Length))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A connected end is never hidden. A bend end is hidden, and a show-edge end is shown.
		/// Otherwise, the branch node at that end must be flexible and a branch or parent of the
		/// route node. The edge then hides when that node joins exactly two nodes and is not an S,
		/// S(H) or S(S) shape, or when its shape starts with T or X.
		/// </summary>
		private bool IsEdgeHide(short no, ContainerNode routenode, IDrawingSurface drawingSurface)
		{
			ChainedItem chainedItem = items[no];
			if (chainedItem.ConnectEnd)
			{
				return false;
			}
			bool hide = false;
			if (chainedItem.IsBendConnectType())
			{
				hide = true;
			}
			else
			{
				if (chainedItem.IsShowEdgeConnectType())
				{
					GC.KeepAlive(this);
					return false;
				}
				if (routenode == null)
				{
					routenode = GetContainerNode();
				}
				ContainerNode bunkiNode = GetBunkiNode(no, routenode);
				if (bunkiNode == null || !bunkiNode.Movement.IsFlexible() || !routenode.IsBranchOrParent(bunkiNode))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (bunkiNode.ParentNodeCount + bunkiNode.BranchNodeCount == 2 && bunkiNode.ShapeType != "S" && bunkiNode.ShapeType != "S(H)" && bunkiNode.ShapeType != "S(S)")
				{
					hide = true;
				}
				if (bunkiNode.ShapeType.StartsWith("T") || bunkiNode.ShapeType.StartsWith("X"))
				{
					hide = true;
				}
				else if (!hide)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			bool opposite = false;
			// The view direction is the Z axis mapped back through the surface's reverse
			// transform. A hidden edge is shown again when the end vector points the same way and
			// the branch node's entity is not drawn on this surface.
			Point viewVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			if (chainedItem.Vector.IsParallel(viewVector, ref opposite) && !opposite)
			{
				ContainerNode bunkiNode2 = GetBunkiNode(no, routenode);
				if (bunkiNode2 != null && bunkiNode2.ID != 0)
				{
					DbEntity dbEntity = FindEntity(bunkiNode2.ID);
					if (dbEntity != null && !dbEntity.IsDraw(drawingSurface))
					{
						hide = false;
					}
				}
			}
			GC.KeepAlive(this);
			return hide;
		}

		/// <summary>
		/// Applies the same hide rules as the surface overload, but without the view-direction
		/// check.
		/// </summary>
		private bool IsEdgeHide(short no, ContainerNode routenode)
		{
			ChainedItem chainedItem = items[no];
			if (!chainedItem.ConnectEnd)
			{
				if (chainedItem.IsBendConnectType())
				{
					GC.KeepAlive(this);
					return true;
				}
				if (chainedItem.IsShowEdgeConnectType())
				{
					GC.KeepAlive(this);
					return false;
				}
				if (routenode == null)
				{
					routenode = GetContainerNode();
				}
				ContainerNode bunkiNode = GetBunkiNode(no, routenode);
				if (bunkiNode != null && bunkiNode.Movement.IsFlexible() && routenode.IsBranchOrParent(bunkiNode))
				{
					if (bunkiNode.ParentNodeCount + bunkiNode.BranchNodeCount == 2 && bunkiNode.ShapeType != "S" && bunkiNode.ShapeType != "S(H)" && bunkiNode.ShapeType != "S(S)")
					{
						GC.KeepAlive(this);
						return true;
					}
					if (bunkiNode.ShapeType.StartsWith("T") || bunkiNode.ShapeType.StartsWith("X"))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		public bool IsEdgeHide(short no)
		{
			return IsEdgeHide(no, null);
		}

		/// <summary>
		/// With both ends present, the pipe is drawn when they are apart and either the route is
		/// not inverted, or both ends share the same ConnectEnd state and it is not a weld connect.
		/// With spaceCheck, a pipe of length 100 or less, near-equal included, is not drawn, e.g.
		/// 99 hides it and 150 does not. Missing ends count as drawn.
		/// </summary>
		public override bool IsDisplayPrimitive(bool spaceCheck)
		{
			ChainedItem startItem = items[1];
			ChainedItem endItem = items[2];
			if (startItem != null && endItem != null)
			{
				double distance = startItem.Point.Distance(endItem.Point);
				if (!Calc.IsNearZero(distance) && (!IsInversionRoute(startItem, endItem) || (startItem.ConnectEnd == endItem.ConnectEnd && !IsWeldConnect())))
				{
					if (spaceCheck && IsPipe() && (Calc.IsNearValue(distance, 100.0) || distance < 100.0))
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		public override bool IsShowCenterLine()
		{
			return true;
		}

		/// <summary>
		/// Each view ID is added at most once; the list is created on first use.
		/// </summary>
		public void AddPipeSectionMarkViews(uint viewID)
		{
			Backup();
			if (pipeSectionMarkViews == null)
			{
				pipeSectionMarkViews = new List<uint>();
			}
			if (!pipeSectionMarkViews.Contains(viewID))
			{
				pipeSectionMarkViews.Add(viewID);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Backup runs only when a list exists to clear.
		/// </summary>
		public void ClearPipeSectionMarkViews()
		{
			if (pipeSectionMarkViews != null)
			{
				Backup();
				pipeSectionMarkViews.Clear();
				GC.KeepAlive(this);
			}
		}

		public void RemovePipeSectionMarkViews(uint viewID)
		{
			Backup();
			if (pipeSectionMarkViews != null)
			{
				if (pipeSectionMarkViews.Contains(viewID))
				{
					pipeSectionMarkViews.Remove(viewID);
				}
				GC.KeepAlive(this);
			}
		}

		public bool ContainsPipeSectionMarkViews(uint viewID)
		{
			if (pipeSectionMarkViews == null)
			{
				return false;
			}
			bool result = pipeSectionMarkViews.Contains(viewID);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// A missing list counts as zero covers.
		/// </summary>
		public int CoverListCount()
		{
			if (CoverList == null)
			{
				return 0;
			}
			int result = CoverList.Count;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// An add that duplicates an existing entry (IsEqual to a new area built from the same
		/// arguments) is refused before Backup runs. CoverList.Add receives the pipe's vector
		/// together with the new area.
		/// </summary>
		public bool AddCoverList(Point point, double length, PartsID partsID, VecterMode mode, CoverArea.CoverAreaType coverType)
		{
			if (ContainsCoverList(point, length, partsID, mode, coverType))
			{
				return false;
			}
			Backup();
			if (CoverList == null)
			{
				coverList = new CoverAreaList();
			}
			Point vector = base.Vector;
			CoverList.Add(vector, new CoverArea(point, length, partsID, mode, coverType));
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// With pointCheck, any cover of the same type near the point also blocks the add, whatever
		/// its length or parts.
		/// </summary>
		public bool AddCoverList(Point point, double length, PartsID partsID, VecterMode mode, CoverArea.CoverAreaType coverType, bool pointCheck)
		{
			if (pointCheck && ContainsCoverList(point, coverType))
			{
				return false;
			}
			return AddCoverList(point, length, partsID, mode, coverType);
		}

		/// <summary>
		/// Removes the entry only when the list and the entry at index exist, taking a backup
		/// first.
		/// </summary>
		public bool RemoveCoverList(int index)
		{
			if (CoverList != null && CoverList[index] != null)
			{
				Backup();
				CoverList.RemoveAt(index);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Acts only when the point or length actually changes and the result would not duplicate
		/// an existing entry. The old entry is removed and a new one with the same parts, mode and
		/// type is added through CoverList.Add, rather than edited in place.
		/// </summary>
		public bool ReplaceCoverList(int index, Point point, double length)
		{
			if (CoverList == null)
			{
				return false;
			}
			CoverArea coverArea = CoverList[index];
			if (coverArea != null && (!coverArea.IsEqual(point) || !(coverArea.Length == length)))
			{
				CoverArea.CoverAreaType type = coverArea.type;
				if (!ContainsCoverList(point, length, coverArea.PartsID, coverArea.Mode, type))
				{
					Backup();
					CoverList.RemoveAt(index);
					Point vector = base.Vector;
					CoverArea.CoverAreaType coverType = coverArea.type;
					CoverList.Add(vector, new CoverArea(point, length, coverArea.PartsID, coverArea.Mode, coverType));
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With pointCheck, a move onto a point that already holds a cover of the given type is
		/// refused. type is used only for this check.
		/// </summary>
		public bool ReplaceCoverList(int index, Point point, CoverArea.CoverAreaType type, double length, bool pointCheck)
		{
			if (pointCheck && ContainsCoverList(point, type))
			{
				return false;
			}
			return ReplaceCoverList(index, point, length);
		}

		/// <summary>
		/// Uses the same remove-and-add replacement, keeping the old length, parts, mode and type.
		/// </summary>
		public bool ReplaceCoverList(int index, Point point)
		{
			if (CoverList == null)
			{
				return false;
			}
			CoverArea coverArea = CoverList[index];
			if (coverArea != null && !coverArea.IsEqual(point))
			{
				CoverArea.CoverAreaType type = coverArea.type;
				if (!ContainsCoverList(point, coverArea.Length, coverArea.PartsID, coverArea.Mode, type))
				{
					Backup();
					CoverList.RemoveAt(index);
					Point vector = base.Vector;
					CoverArea.CoverAreaType coverType = coverArea.type;
					CoverList.Add(vector, new CoverArea(point, coverArea.Length, coverArea.PartsID, coverArea.Mode, coverType));
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		public bool ReplaceCoverList(int index, Point point, CoverArea.CoverAreaType type, bool pointCheck)
		{
			if (pointCheck && ContainsCoverList(point, type))
			{
				return false;
			}
			return ReplaceCoverList(index, point);
		}

		/// <summary>
		/// Edits the length and parts in place with no duplicate check, only when they differ by
		/// IsEqual.
		/// </summary>
		public bool ReplaceCoverList(int index, double length, PartsID partsID)
		{
			if (CoverList == null)
			{
				return false;
			}
			CoverArea coverArea = CoverList[index];
			if (coverArea != null && !coverArea.IsEqual(length, partsID))
			{
				Backup();
				CoverList[index].Length = length;
				CoverList[index].PartsID = partsID;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when any cover has the type; a null or empty list gives false.
		/// </summary>
		public bool ContainsCoverList(CoverArea.CoverAreaType type)
		{
			if (CoverList != null && CoverList.Count != 0)
			{
				foreach (CoverArea coverArea in CoverList.Covers)
				{
					if (coverArea.type == type)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Matches on a near point and the same type only, ignoring length, parts and mode.
		/// </summary>
		public bool ContainsCoverList(Point point, CoverArea.CoverAreaType type)
		{
			if (CoverList != null && CoverList.Count != 0)
			{
				bool result = false;
				List<CoverArea>.Enumerator enumerator = CoverList.Covers.GetEnumerator();
				CoverArea coverArea;
				Point coverPoint;
				while (enumerator.MoveNext())
				{
					coverArea = enumerator.Current;
					coverPoint = coverArea.Point;
					if (point.IsNear(coverPoint) && coverArea.type == type)
					{
						result = true;
						break;
					}
				}
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}

		public bool ContainsCoverList(Point point, double length, PartsID partsID, VecterMode mode, CoverArea.CoverAreaType coverType)
		{
			if (CoverList != null && CoverList.Count != 0)
			{
				bool result = false;
				// The loop's step resets result to false after each miss, so only the break can
				// return true. A fresh CoverArea is built for each entry compared.
				for (List<CoverArea>.Enumerator enumerator = CoverList.Covers.GetEnumerator(); enumerator.MoveNext(); result = false)
				{
					if (enumerator.Current.IsEqual(new CoverArea(point, length, partsID, mode, coverType)))
					{
						result = true;
						break;
					}
				}
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
	}
}
