/*
 * Keeps per-viewport data in step with an entity's geometry: hide areas (runs along the entity
 * between its chained items 1 and 2), purpose mark points, the private cover list, valve question
 * properties and clipping of a display line. The hide-area updaters move the end of any area that
 * sits at an old connection point to the new one. They call Backup before each change. Purpose
 * mark points are stored only when a derived class overrides PurposeMarkPoints and
 * CanPurposeMarkPoints, because the base versions return null and false. Tilt and AdjustHeight
 * apply one transform to hide areas, mark points and cover list together, and GetClipLine combines
 * shaft clipping, viewport clipping and the hide-mark flag for drawing.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Microsoft.Win32;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// Builds one hide area per hidden viewport from chained item 1 to chained item 2, but only
		/// when the given vector is parallel to that run. When it points the same way the ends are
		/// swapped, so the stored direction always opposes the vector. For example, with item 1 at
		/// (0,0), item 2 at (10,0) and vector (1,0), the area runs from (10,0) to (0,0) with
		/// direction (-1,0). With vector (-1,0) it stays (0,0) to (10,0). A non-parallel vector, no
		/// hidden viewports or a missing item gives an empty dictionary.
		/// </summary>
		public Dictionary<uint, HideAreaList> GetJointHideAreas(Point vector)
		{
			Dictionary<uint, HideAreaList> dictionary = new Dictionary<uint, HideAreaList>();
			if (hideViewportIDs != null && hideViewportIDs.Count > 0 && ChainedItems.ContainsKey(2) && ChainedItems.ContainsKey(1))
			{
				Point point = get_ChainedItem(1).Point;
				Point point2 = get_ChainedItem(2).Point;
				Point v = point2 - point;
				Point point3 = v.UnitVector();
				bool sameDirection = false;
				if (vector.IsParallel(point3, ref sameDirection))
				{
					if (sameDirection)
					{
						Calc.Swap(ref point, ref point2);
						Point v2 = point2 - point;
						point3 = v2.UnitVector();
					}
					foreach (uint value in hideViewportIDs)
					{
						if (!dictionary.ContainsKey(value))
						{
							dictionary[value] = new HideAreaList();
						}
						dictionary[value].Add(point, point2, point3);
					}
				}
			}
			// Keeps this object reachable until this point; the same call ends most methods here.
			GC.KeepAlive(this);
			return dictionary;
		}

		public void ReverseHideAreas()
		{
			if (HideAreas != null && HideAreas.Count != 0)
			{
				Backup();
				foreach (HideAreaList value in HideAreas.Values)
				{
					value.Reverse();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true when there is no dictionary, no viewport key, or only keys whose lists hold
		/// no areas; any single non-empty list makes it false.
		/// </summary>
		public bool IsHideAreaEmpty()
		{
			if (HideAreas == null)
			{
				return true;
			}
			if (HideAreas.Count == 0)
			{
				GC.KeepAlive(this);
				return true;
			}
			foreach (uint key in HideAreas.Keys)
			{
				if (HideAreas[key].Count > 0)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// For each viewport key (all keys when ids is null), moves the first area end found at
		/// oldPoint to newPoint, then goes on to the next key. At most one area per key changes. A
		/// zero-length area (S near E) at oldPoint has both ends moved so it stays a point.
		/// Otherwise S is tested before E. Nothing happens when the two points are near each other.
		/// </summary>
		public void UpdateHideArea(Point oldPoint, Point newPoint, List<uint> ids)
		{
			if (HideAreas != null && !oldPoint.IsNear(newPoint))
			{
				foreach (uint key in HideAreas.Keys)
				{
					if (ids != null && !ids.Contains(key))
					{
						continue;
					}
					int i = 0;
					if (0 >= HideAreas[key].Count)
					{
						continue;
					}
					while (true)
					{
						Point e = HideAreas[key].Areas[i].E;
						Point s = HideAreas[key].Areas[i].S;
						// A point-like area is moved whole; checking it first keeps it from being
						// stretched into a segment by moving only S.
						if (s.IsNear(e) && HideAreas[key].Areas[i].S.IsNear(oldPoint))
						{
							Backup();
							HideAreas[key].Areas[i].S = newPoint;
							HideAreas[key].Areas[i].E = newPoint;
							break;
						}
						Point e2 = HideAreas[key].Areas[i].E;
						Point s2 = HideAreas[key].Areas[i].S;
						if (!s2.IsNear(e2))
						{
							if (HideAreas[key].Areas[i].S.IsNear(oldPoint))
							{
								Backup();
								HideAreas[key].Areas[i].S = newPoint;
								break;
							}
							if (HideAreas[key].Areas[i].E.IsNear(oldPoint))
							{
								Backup();
								HideAreas[key].Areas[i].E = newPoint;
								break;
							}
						}
						i++;
						if (i >= HideAreas[key].Count)
						{
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		public void UpdateHideArea(Point oldPoint, Point newPoint)
		{
			UpdateHideArea(oldPoint, newPoint, null);
		}

		public void UpdateHideArea(ChainedItem item, Point newPoint)
		{
			if (item != null && !item.Point.IsNear(newPoint))
			{
				UpdateHideArea(item.Point, newPoint);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Handles a change of chained item. With no old item and a new item that is not
		/// ConnectEnd, point-like areas at the new point are deleted from every viewport. When the
		/// item goes from ConnectEnd to not ConnectEnd, point-like areas at both points are
		/// deleted. When the new item is ConnectEnd and the old one exists, area ends follow the
		/// point. Any other combination, including a null old item with a ConnectEnd new one,
		/// leaves the areas as they are.
		/// </summary>
		public void UpdateHideArea(ChainedItem itemOld, ChainedItem itemNew)
		{
			if (HideAreas == null || itemNew == null)
			{
				return;
			}
			if (itemOld == null)
			{
				if (!itemNew.ConnectEnd)
				{
					Backup();
					{
						foreach (uint key in HideAreas.Keys)
						{
							HideAreas[key].Delete(itemNew.Point, itemNew.Point);
						}
						return;
					}
				}
				GC.KeepAlive(this);
			}
			else if (itemOld.ConnectEnd && !itemNew.ConnectEnd)
			{
				Backup();
				foreach (uint key2 in HideAreas.Keys)
				{
					HideAreas[key2].Delete(itemOld.Point, itemOld.Point);
					HideAreas[key2].Delete(itemNew.Point, itemNew.Point);
				}
			}
			else if (itemNew.ConnectEnd)
			{
				UpdateHideArea(itemOld.Point, itemNew.Point);
			}
		}

		/// <summary>
		/// Moves area ends that sit at the current chained items 1 and 2 to the points of the new
		/// items, so those chained items must still hold the pre-trim points when this runs. Unlike
		/// UpdateHideArea, it scans every area and can move both ends of one segment.
		/// </summary>
		public void UpdateHideAreaTrimEdge(ChainedItem itemNew1, ChainedItem itemNew2)
		{
			if (HideAreas != null && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				if (itemNew1 == null && itemNew2 == null)
				{
					return;
				}
				// The direction test uses whichever new item is given: item 2 is compared with
				// itemNew2 when present, otherwise item 1 with itemNew1.
				bool sameDirection = (itemNew2 == null) ? get_ChainedItem(1).Vector.IsSameDirection(itemNew1.Vector) : get_ChainedItem(2).Vector.IsSameDirection(itemNew2.Vector);
				// When the test holds, the new items trade roles, so the original itemNew2
				// replaces ends at chained item 1 and itemNew1 replaces ends at item 2.
				if (sameDirection)
				{
					ChainedItem chainedItem = itemNew2;
					itemNew2 = itemNew1;
					itemNew1 = chainedItem;
				}
				foreach (uint key in HideAreas.Keys)
				{
					int i = 0;
					if (0 >= HideAreas[key].Count)
					{
						continue;
					}
					while (true)
					{
						Point e = HideAreas[key].Areas[i].E;
						Point s = HideAreas[key].Areas[i].S;
						if (s.IsNear(e))
						{
							if (itemNew1 != null && HideAreas[key].Areas[i].S.IsNear(get_ChainedItem(1).Point))
							{
								Backup();
								HideAreas[key].Areas[i].S = itemNew1.Point;
								HideAreas[key].Areas[i].E = itemNew1.Point;
							}
							else if (itemNew2 != null && HideAreas[key].Areas[i].S.IsNear(get_ChainedItem(2).Point))
							{
								Backup();
								HideAreas[key].Areas[i].S = itemNew2.Point;
								HideAreas[key].Areas[i].E = itemNew2.Point;
							}
						}
						else
						{
							if (itemNew1 != null)
							{
								if (HideAreas[key].Areas[i].S.IsNear(get_ChainedItem(1).Point))
								{
									Backup();
									HideAreas[key].Areas[i].S = itemNew1.Point;
								}
								else if (HideAreas[key].Areas[i].E.IsNear(get_ChainedItem(1).Point))
								{
									Backup();
									HideAreas[key].Areas[i].E = itemNew1.Point;
								}
							}
							if (itemNew2 != null)
							{
								if (HideAreas[key].Areas[i].S.IsNear(get_ChainedItem(2).Point))
								{
									Backup();
									HideAreas[key].Areas[i].S = itemNew2.Point;
								}
								else if (HideAreas[key].Areas[i].E.IsNear(get_ChainedItem(2).Point))
								{
									Backup();
									HideAreas[key].Areas[i].E = itemNew2.Point;
								}
							}
						}
						i++;
						if (i >= HideAreas[key].Count)
						{
							break;
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		public virtual void SetHideMarkHide(bool hide)
		{
		}

		/// <summary>
		/// Returns the Clone of the stored array rather than the array itself. A missing
		/// dictionary, a missing viewport key and a null entry all give null.
		/// </summary>
		public PointArray get_PurposeMarkPoints(uint viewportID)
		{
			Dictionary<uint, PointArray> purposeMarkPoints = PurposeMarkPoints;
			if (purposeMarkPoints == null)
			{
				return null;
			}
			if (!purposeMarkPoints.ContainsKey(viewportID))
			{
				GC.KeepAlive(this);
				return null;
			}
			if (purposeMarkPoints[viewportID] != null)
			{
				PointArray result = purposeMarkPoints[viewportID].Clone();
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// The base class stores nothing: the getter returns null and the setter ignores the value,
		/// so only an override keeps marks.
		/// </summary>
		public virtual Dictionary<uint, PointArray> PurposeMarkPoints
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Writes through the getter's dictionary, so the value is stored only when the override
		/// returns a live, non-null dictionary.
		/// </summary>
		public void set_PurposeMarkPoints(uint viewportID, PointArray value)
		{
			Backup();
			Dictionary<uint, PointArray> dictionary = PurposeMarkPoints;
			if (dictionary == null)
			{
				dictionary = new Dictionary<uint, PointArray>();
			}
			dictionary[viewportID] = value;
			GC.KeepAlive(this);
		}

		public virtual bool CanPurposeMarkPoints()
		{
			return false;
		}

		/// <summary>
		/// Ignored unless CanPurposeMarkPoints allows it, which the base class never does.
		/// </summary>
		public void SetPurposeMarkPoints(uint viewportID, PointArray value)
		{
			if (CanPurposeMarkPoints())
			{
				Backup();
				set_PurposeMarkPoints(viewportID, value);
			}
		}

		public void ResetPurposeMarkPoints()
		{
			if (PurposeMarkPoints != null && PurposeMarkPoints.Count != 0)
			{
				Backup();
				PurposeMarkPoints.Clear();
			}
			GC.KeepAlive(this);
		}

		public void ResetPurposeMarkPoints(uint viewportID)
		{
			if (PurposeMarkPoints != null)
			{
				if (!PurposeMarkPoints.ContainsKey(viewportID))
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				PurposeMarkPoints.Remove(viewportID);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Projects each viewport's marks onto the line from the centre of chained item 1 to the
		/// centre of chained item 2. The line is used only for route entities that have both items.
		/// When the viewport is found, the XY variant projects with that viewport's transform.
		/// Otherwise the plain variant is used.
		/// </summary>
		public virtual void RevicePurposeMarkPoints()
		{
			if (PurposeMarkPoints != null && IsRoute() && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				// Loops over a copy of the keys because set_PurposeMarkPoints writes into the same
				// dictionary during the loop.
				foreach (uint key in new List<uint>(PurposeMarkPoints.Keys))
				{
					PointArray pointArray = get_PurposeMarkPoints(key);
					if (pointArray == null)
					{
						continue;
					}
					PointArray onLinePoints = new PointArray();
					Viewport viewport = base.Database.Viewports[key];
					if (viewport != null)
					{
						Matrix transform = viewport.TransformMatrix;
						Point centerPoint = get_ChainedItem(2).CenterPoint;
						Point centerPoint2 = get_ChainedItem(1).CenterPoint;
						onLinePoints = pointArray.GetOnLineXYPoints(centerPoint2, centerPoint, transform);
					}
					else
					{
						Point centerPoint3 = get_ChainedItem(2).CenterPoint;
						Point centerPoint4 = get_ChainedItem(1).CenterPoint;
						onLinePoints = pointArray.GetOnLinePoints(centerPoint4, centerPoint3);
					}
					set_PurposeMarkPoints(key, onLinePoints);
				}
			}
		}

		/// <summary>
		/// Appends incoming marks to the existing array for a viewport key, via a clone from
		/// get_PurposeMarkPoints, or stores a clone of the incoming array when the key is new.
		/// </summary>
		public void AddPurposeMarkPoints(Dictionary<uint, PointArray> value)
		{
			if (value != null && CanPurposeMarkPoints())
			{
				foreach (uint key in value.Keys)
				{
					if (PurposeMarkPoints.ContainsKey(key))
					{
						PointArray pointArray = get_PurposeMarkPoints(key);
						pointArray.Add(value[key]);
						set_PurposeMarkPoints(key, pointArray);
					}
					else
					{
						set_PurposeMarkPoints(key, value[key].Clone());
					}
				}
				GC.KeepAlive(this);
			}
		}

		protected virtual CoverAreaList PrivateCoverList
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Accepts numbers 1 to 20 and only for an object whose exact type is Valve, since GetType
		/// is compared and derived types fail. For example, no = 3 sets property
		/// "QuestionDispChainedItem3" to "3".
		/// </summary>
		public bool SetQuestionDispChainedItemNo(int no)
		{
			if (no > 0 && no <= 20 && typeof(Valve) == GetType())
			{
				SetPropertyValue("QuestionDispChainedItem" + no, no.ToString());
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Resets each of the properties "QuestionDispChainedItem1" to "QuestionDispChainedItem20"
		/// that exists, again only for an exact Valve.
		/// </summary>
		public void CreateQuestionDispChainedItemNo()
		{
			if (typeof(Valve) != GetType())
			{
				GC.KeepAlive(this);
				return;
			}
			int i;
			for (i = 1; i <= 20; i++)
			{
				if (ContainsProperty("QuestionDispChainedItem" + i))
				{
					ResetPropertyValue("QuestionDispChainedItem" + i);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The hide areas are tilted between chained items 1 and 2. The ends of the given line are
		/// used instead when an item is missing.
		/// </summary>
		public void Tilt(Line line)
		{
			Backup();
			if (HideAreas != null)
			{
				Point p = line.S;
				Point e = line.E;
				ChainedItem chainedItem = get_ChainedItem(1);
				if (chainedItem != null)
				{
					p = chainedItem.Point;
				}
				ChainedItem chainedItem2 = get_ChainedItem(2);
				if (chainedItem2 != null)
				{
					e = chainedItem2.Point;
				}
				foreach (HideAreaList value in HideAreas.Values)
				{
					value.Tilt(line, p, e);
				}
			}
			if (PurposeMarkPoints != null)
			{
				foreach (PointArray value2 in PurposeMarkPoints.Values)
				{
					Line result = default(Line);
					foreach (Point item in value2)
					{
						Point point = item;
						// Adding the Z unit vector gives a vertical line through the mark point,
						// whose crossing with the tilt line is found next.
						Point zVector = Point.ZVector;
						Point p2 = point + zVector;
						if (Line.GetCrossPoint(point, p2, line.S, line.E, ref result))
						{
							point = result.S;
						}
					}
				}
			}
			if (PrivateCoverList != null)
			{
				PrivateCoverList.Tilt(line);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets one height for hide areas and the private cover list, after a single Backup.
		/// </summary>
		public void AdjustHeight(double height)
		{
			Backup();
			if (HideAreas != null)
			{
				foreach (HideAreaList value in HideAreas.Values)
				{
					value.AdjustHeight(height);
				}
			}
			if (PurposeMarkPoints != null)
			{
				foreach (PointArray value2 in PurposeMarkPoints.Values)
				{
					foreach (Point item in value2)
					{
						Point point = item;
						point.Z = height;
					}
				}
			}
			if (PrivateCoverList != null)
			{
				PrivateCoverList.AdjustHeight(height);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false and leaves the line unchanged unless routenode is a route. Otherwise it
		/// starts from the wedge-expanded line. When the main node on the parent side is a
		/// DuctParts that is a reverse-route entity, the start becomes the midpoint of that part's
		/// chained items 1 and 2, moved onto the route line. For example, items at (0,0,0) and
		/// (4,0,0) give (2,0,0) before that step. The branch side sets the end in the same way.
		/// </summary>
		public bool GetExpandSearchLine(ContainerNode routenode, ref Line line)
		{
			if (routenode != null && routenode.Movement.IsRoute())
			{
				line = routenode.GetLineByExpandWedgeNode();
				ContainerNode mainNodeOfParentSide = routenode.GetMainNodeOfParentSide();
				if (mainNodeOfParentSide != null)
				{
					DuctParts ductParts = base.FindEntity(mainNodeOfParentSide.ID) as DuctParts;
					if (ductParts != null && ductParts.IsReverseRouteEntity())
					{
						ChainedItem chainedItem = ductParts.get_ChainedItem(1);
						ChainedItem chainedItem2 = ductParts.get_ChainedItem(2);
						if (chainedItem != null && chainedItem2 != null)
						{
							Point point = (chainedItem.Point + chainedItem2.Point) * 0.5;
							line.S = point;
							line.S = routenode.Movement.GetOnLinePoint(line.S);
						}
					}
				}
				ContainerNode mainNodeOfBranchSide = routenode.GetMainNodeOfBranchSide();
				if (mainNodeOfBranchSide != null)
				{
					DuctParts ductParts2 = base.FindEntity(mainNodeOfBranchSide.ID) as DuctParts;
					if (ductParts2 != null && ductParts2.IsReverseRouteEntity())
					{
						ChainedItem chainedItem3 = ductParts2.get_ChainedItem(1);
						ChainedItem chainedItem4 = ductParts2.get_ChainedItem(2);
						if (chainedItem3 != null && chainedItem4 != null)
						{
							Point point3 = (chainedItem3.Point + chainedItem4.Point) * 0.5;
							line.E = point3;
							line.E = routenode.Movement.GetOnLinePoint(line.E);
						}
					}
				}
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Collects the chained items that are not ConnectEnd, or, when the entity has none, builds
		/// up to four route items from the node's parent and branches. It passes them to
		/// Container.GetShapeType. A wedge node overrides the result with "B", refined by the angle
		/// between the wedge parent's route line and chained item 2.
		/// </summary>
		public string GetShapeType(ContainerNode node)
		{
			ContainerNode containerNode = null;
			containerNode = null;
			List<ChainedItem> list = new List<ChainedItem>();
			if (ChainedItems != null && ChainedItems.Count > 0)
			{
				foreach (ChainedItem value in ChainedItems.Dictionary.Values)
				{
					if (!value.ConnectEnd)
					{
						list.Add(value);
					}
				}
			}
			else
			{
				ChainedItem chainedItem = null;
				ChainedItem chainedItem2 = null;
				ChainedItem chainedItem3 = null;
				ChainedItem chainedItem4 = null;
				ContainerNode containerNode2 = null;
				containerNode = null;
				// parentSlots counts the parent link as slot 1, so branches fill the slots after it. With
				// a parent, the first branch becomes slot 2. Without one, it takes slot 1.
				// Branches past the fourth slot are ignored.
				short parentSlots = 0;
				if (node.Parent != null)
				{
					parentSlots = 1;
					containerNode = node;
					containerNode2 = node.Parent;
					// GetRouteNode can replace both nodes through ref, so the parent test in the
					// next call uses the adjusted pair.
					GetRouteNode(ref containerNode, ref containerNode2);
					Point orignPoint = node.Movement.OrignPoint;
					chainedItem = GetRouteInformationData(containerNode2, containerNode, orignPoint, containerNode.IsParent(containerNode2));
				}
				short branchNo = 0;
				for (int i = 0; i < node.BranchNodeCount; i++)
				{
					branchNo = (short)(branchNo + 1);
					containerNode = node;
					containerNode2 = node.get_Branch(i);
					GetRouteNode(ref containerNode, ref containerNode2);
					int slot = branchNo + parentSlots;
					if (slot == 1)
					{
						Point orignPoint2 = node.Movement.OrignPoint;
						chainedItem = GetRouteInformationData(containerNode2, containerNode, orignPoint2, containerNode.IsParent(containerNode2));
					}
					if (slot == 2)
					{
						Point orignPoint3 = node.Movement.OrignPoint;
						chainedItem2 = GetRouteInformationData(containerNode2, containerNode, orignPoint3, containerNode.IsParent(containerNode2));
					}
					if (slot == 3)
					{
						Point orignPoint4 = node.Movement.OrignPoint;
						chainedItem3 = GetRouteInformationData(containerNode2, containerNode, orignPoint4, containerNode.IsParent(containerNode2));
					}
					if (slot == 4)
					{
						Point orignPoint5 = node.Movement.OrignPoint;
						chainedItem4 = GetRouteInformationData(containerNode2, containerNode, orignPoint5, containerNode.IsParent(containerNode2));
					}
				}
				if (chainedItem != null)
				{
					list.Add(chainedItem);
				}
				if (chainedItem2 != null)
				{
					list.Add(chainedItem2);
				}
				if (chainedItem3 != null)
				{
					list.Add(chainedItem3);
				}
				if (chainedItem4 != null)
				{
					list.Add(chainedItem4);
				}
			}
			string text = Container.GetShapeType(list);
			if (node.IsWedgeNode())
			{
				text = "B";
				ContainerNode wedgeParentRouteNode = node.GetWedgeParentRouteNode();
				if (wedgeParentRouteNode != null && get_ChainedItem(2) != null)
				{
					Line line = wedgeParentRouteNode.Movement.GetLine();
					double angle = Point.Angle(line.Vector, get_ChainedItem(2).Vector);
					angle = Angle.ReviseHalf180(angle);
					// After ReviseHalf180, an angle near 90 gives "B-90" and one near 45 or 135
					// gives "B-45". Any other angle, or a missing wedge parent or item 2, keeps
					// "B".
					if (Calc.IsNearValue(angle, 90.0))
					{
						text = "B-90";
					}
					else if (Calc.IsNearValue(angle, 45.0) || Calc.IsNearValue(angle, 135.0))
					{
						text = "B-45";
					}
				}
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// Clips a display line for a drawing surface. A viewport surface is used directly, and any
		/// other surface uses its BaseViewport. When floor-range checking is on and a shaft clip
		/// line exists, that line is clipped instead of the display line. The hide-mark flag then
		/// depends on the angle between the line and the surface's depth axis.
		/// </summary>
		public ViewportClipBox.ClipLineResultList GetClipLine(IDrawingSurface drawingSurface, bool clipCheck, Line clipDispLine, ref bool clipHideAreaMark, ref bool clippedByViewportClip)
		{
			ViewportClipBox.ClipLineResultList clipLineResultList = new ViewportClipBox.ClipLineResultList(clipDispLine.S, clipDispLine.E);
			clipHideAreaMark = false;
			clippedByViewportClip = false;
			Viewport viewport = null;
			Viewport viewport2 = (viewport = ((drawingSurface.Type != DrawingSurfaceType.Viewport) ? drawingSurface.BaseViewport : ((Viewport)drawingSurface)));
			bool isExternal = base.IsExternal;
			ViewportClipBox.ClipLineResultList shaftClipLine = null;
			if (viewport2 != null && CheckFloorRange)
			{
				shaftClipLine = GetShaftClipLine(viewport2, clipDispLine);
			}
			if (shaftClipLine != null)
			{
				bool clippedOfExternalBaseViewport = false;
				ViewportClipBox.ClipLineResultList result = GetClipLineResult(ClipCutType, false, shaftClipLine, drawingSurface, clipCheck, ref clippedByViewportClip, ref clippedOfExternalBaseViewport);
				Point vector = clipDispLine.Vector;
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				Point v = Point.ZVector * transformReverseMatrix;
				// The depth axis is the Z unit vector taken back through the surface's reverse
				// transform, so the angle is measured in view terms.
				double depthAxisAngle = v.Angle(vector);
				depthAxisAngle = Angle.ReviseHalf(depthAxisAngle);
				// The threshold 44.999 rather than 45 lets a line at exactly 45 degrees pass
				// despite rounding.
				if (System.Math.Abs(depthAxisAngle) > 44.999)
				{
					// On the shaft path the flag starts true and stays true when the viewport has
					// no clip that applies. On the ordinary path below it stays false in that
					// case.
					clipHideAreaMark = true;
					if (drawingSurface is Viewport viewport3 && ((viewport3.Clip != null && ((!isExternal || viewport3.ExternalBaseViewport == null) || viewport3.ExternalBaseViewportUseOriginalClip)) || (isExternal && viewport3.ExternalBaseViewport != null)))
					{
						// The viewport's own clip decides unless the entity is external and the
						// viewport has an external base viewport without the original-clip option.
						// In that case the base viewport's clip decides.
						if (viewport3.Clip != null && ((!isExternal || viewport3.ExternalBaseViewport == null) || viewport3.ExternalBaseViewportUseOriginalClip))
						{
							clipHideAreaMark = viewport3.Clip.ShowHideAreaMark;
						}
						else if (isExternal && viewport3.ExternalBaseViewport != null && viewport3.ExternalBaseViewport.Clip != null)
						{
							clipHideAreaMark = viewport3.ExternalBaseViewport.Clip.ShowHideAreaMark;
						}
					}
				}
				GC.KeepAlive(this);
				return result;
			}
			ViewportClipBox.ClipLineResultList result2 = GetClipLineResult(ClipCutType, false, clipDispLine, drawingSurface, clipCheck, ref clippedByViewportClip);
			Point vector2 = clipDispLine.Vector;
			Matrix transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
			Point point = Point.ZVector * transformReverseMatrix2;
			double angle = point.Angle(vector2);
			angle = Angle.ReviseHalf(angle);
			if (System.Math.Abs(angle) > 44.999)
			{
				if (drawingSurface is Viewport viewport4 && ((viewport4.Clip != null && ((!isExternal || viewport4.ExternalBaseViewport == null) || viewport4.ExternalBaseViewportUseOriginalClip)) || (isExternal && viewport4.ExternalBaseViewport != null)))
				{
					if (viewport4.Clip != null && ((!isExternal || viewport4.ExternalBaseViewport == null) || viewport4.ExternalBaseViewportUseOriginalClip))
					{
						clipHideAreaMark = viewport4.Clip.ShowHideAreaMark;
					}
					else if (isExternal && viewport4.ExternalBaseViewport != null && viewport4.ExternalBaseViewport.Clip != null)
					{
						clipHideAreaMark = viewport4.ExternalBaseViewport.Clip.ShowHideAreaMark;
					}
				}
			}
			GC.KeepAlive(this);
			return result2;
		}

		public ViewportClipBox.ClipLineResultList GetClipLine(IDrawingSurface drawingSurface, Line clipDispLine, ref bool clipHideAreaMark)
		{
			bool clippedByViewportClip = false;
			return GetClipLine(drawingSurface, false, clipDispLine, ref clipHideAreaMark, ref clippedByViewportClip);
		}

		/// <summary>
		/// Each out flag is true when that end of dispLine is not on clipDispLine. The result is
		/// false only when both ends are off it and clipDispLine's start is also not on dispLine.
		/// For example, two collinear segments that do not overlap give false.
		/// </summary>
		public bool ClipOnLine(Line dispLine, Line clipDispLine, ref bool oNLineS, ref bool oNLineE)
		{
			Point s = dispLine.S;
			Point e = dispLine.E;
			oNLineS = !clipDispLine.IsOnLine(s);
			oNLineE = !clipDispLine.IsOnLine(e);
			if (oNLineS && oNLineE && !dispLine.IsOnLine(clipDispLine.S))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
	}
}
