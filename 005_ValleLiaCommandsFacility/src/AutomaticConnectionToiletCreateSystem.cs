/*
 * Groups toilet equipment around one vertical pipe stack and works out how each group's virtual
 * main line joins the others or the stack. Groups join through AddGroup. Most calculations work
 * only on groups whose virtual main line point is activated, sorted by the nested comparer
 * relative to the stack's base point. UpdateGroupItemForSetNextGroupID links each group to a next
 * group. The combine-near-line and avoid-cross-fitting passes then read NextGroupItem and fall
 * back to the stack base point when it is null, so their results depend on whether linking ran
 * first. The metal-fitting pass and the trunk-route group use the same sorted view.
 */
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using System;

using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{

	public class AutomaticConnectionToiletCreateSystem
	{
		/// <summary>
		/// Null until InitializeEquipmentGroupForConnectToTrunkRoute runs;
		/// GetEquipmentGroupListIncludeTrunkRoute leaves it out while it is null.
		/// </summary>
		private AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute equipmentGroupForTrunkRoute;
		/// <summary>
		/// Its BasePoint is the reference point for every distance, side and sort test in this
		/// class, and its ID is returned as SystemID.
		/// </summary>
		private Pipe verticalRoute;
		private List<AutomaticConnectionToiletCreateEquipmentGroup> equipmentGroupList;
		private AutomaticConnectionToiletSettingUseType useType;
		public Pipe VerticalRoute
		{
			get
			{
				return this.verticalRoute;
			}
		}
		/// <summary>
		/// Returns the live internal list, so adding to it directly skips the SetParentSystem call
		/// that AddGroup makes.
		/// </summary>
		public List<AutomaticConnectionToiletCreateEquipmentGroup> EquipmentGroupList
		{
			get
			{
				return this.equipmentGroupList;
			}
		}
		/// <summary>
		/// Builds a new list on every read by filtering on runtime type; groups of other types are
		/// skipped, and changing the result does not change this system.
		/// </summary>
		public List<AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne> EquipmentGroupListForOnlyOne
		{
			get
			{
				AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne automaticConnectionToiletCreateEquipmentGroupForOnlyOne;
				List<AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne> list = new List<AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne>();
				foreach (AutomaticConnectionToiletCreateEquipmentGroup current in this.equipmentGroupList)
				{
					automaticConnectionToiletCreateEquipmentGroupForOnlyOne = (current as AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne);
					if (automaticConnectionToiletCreateEquipmentGroupForOnlyOne != null)
					{
						list.Add(automaticConnectionToiletCreateEquipmentGroupForOnlyOne);
					}
				}
				return list;
			}
		}
		public AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute EquipmentGroupForTrunkRoute
		{
			get
			{
				return this.equipmentGroupForTrunkRoute;
			}
		}
		public uint SystemID
		{
			get
			{
				return this.verticalRoute.ID;
			}
		}
		public AutomaticConnectionToiletSettingUseType UseType
		{
			get
			{
				return this.useType;
			}
		}
		public AutomaticConnectionToiletCreateSystem(Pipe verticalRoute, AutomaticConnectionToiletSettingUseType useType)
		{
			this.equipmentGroupList = new List<AutomaticConnectionToiletCreateEquipmentGroup>();
			this.verticalRoute = verticalRoute;
			this.useType = useType;
		}
		/// <summary>
		/// Appends without a duplicate check, so adding the same group twice lists it twice, and
		/// links the group back to this system.
		/// </summary>
		public void AddGroup(AutomaticConnectionToiletCreateEquipmentGroup equipmentGroupItem)
		{
			this.equipmentGroupList.Add(equipmentGroupItem);
			equipmentGroupItem.SetParentSystem(this);
		}
		/// <summary>
		/// Removes only the first group with a matching GroupID and does nothing when none matches;
		/// the parent link set by AddGroup is left as it was.
		/// </summary>
		public void RemoveGroup(long groupID)
		{
			int i = 0;
			while (i < this.equipmentGroupList.Count)
			{
				if (this.equipmentGroupList[i].GroupID == groupID)
				{
					this.equipmentGroupList.RemoveAt(i);
					return;
				}
				i++;
			}
		}
		/// <summary>
		/// Works on a copy, so the stored list keeps its order. Inactive groups are dropped. The
		/// rest are ordered by the comparer, using the stack base point and the orientation picked
		/// by IsTrunkVectorIsBaseVector.
		/// </summary>
		public List<AutomaticConnectionToiletCreateEquipmentGroup> GetSortedEquipmentGroupList(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			List<AutomaticConnectionToiletCreateEquipmentGroup> list = new List<AutomaticConnectionToiletCreateEquipmentGroup>();
			list.AddRange(this.equipmentGroupList);
			for (int i = 0; i < list.Count; i++)
			{
				if (!list[i].IsActivatedVirtualMainLinePoint)
				{
					// Stepping i back makes the element that shifted into slot i get checked too.
					list.RemoveAt(i);
					i--;
				}
			}
			Point basePoint = this.verticalRoute.BasePoint;
			list.Sort(new AutomaticConnectionToiletCreateSystem.PipingEquipmentGroupSortComparerForPiping(attribute, basePoint, this.IsTrunkVectorIsBaseVector(attribute)));
			return list;
		}
		/// <summary>
		/// Unlike GetSortedEquipmentGroupList, keeps the stored order of the active groups and puts
		/// the trunk-route group, if any, last.
		/// </summary>
		public List<AutomaticConnectionToiletCreateEquipmentGroup> GetEquipmentGroupListIncludeTrunkRoute(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute automaticConnectionToiletCreateEquipmentGroupForTrunkRoute;
			List<AutomaticConnectionToiletCreateEquipmentGroup> list = new List<AutomaticConnectionToiletCreateEquipmentGroup>();
			foreach (AutomaticConnectionToiletCreateEquipmentGroup current in this.equipmentGroupList)
			{
				if (current.IsActivatedVirtualMainLinePoint)
				{
					list.Add(current);
				}
			}
			automaticConnectionToiletCreateEquipmentGroupForTrunkRoute = this.equipmentGroupForTrunkRoute;
			if (automaticConnectionToiletCreateEquipmentGroupForTrunkRoute != null)
			{
				list.Add(automaticConnectionToiletCreateEquipmentGroupForTrunkRoute);
			}
			return list;
		}
		/// <summary>
		/// The active groups whose IsCrossVector matches the nearest group's orientation form the
		/// candidate targets. Every other active group is linked to one target through
		/// SetNextGroupItem. The candidates themselves get no next group here.
		/// </summary>
		public void UpdateGroupItemForSetNextGroupID(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			List<AutomaticConnectionToiletCreateEquipmentGroup> sortedEquipmentGroupList = this.GetSortedEquipmentGroupList(attribute);
			// Holds the IsCrossVector value of the group nearest the stack, as
			// IsTrunkVectorIsBaseVector reports it.
			bool isCrossVector = this.IsTrunkVectorIsBaseVector(attribute);
			List<AutomaticConnectionToiletCreateEquipmentGroup> list = new List<AutomaticConnectionToiletCreateEquipmentGroup>();
			foreach (AutomaticConnectionToiletCreateEquipmentGroup current in sortedEquipmentGroupList)
			{
				if (isCrossVector)
				{
					if (current.IsCrossVector)
					{
						list.Add(current);
					}
				}
				else
				{
					if (!current.IsCrossVector)
					{
						list.Add(current);
					}
				}
			}
			foreach (AutomaticConnectionToiletCreateEquipmentGroup current2 in sortedEquipmentGroupList)
			{
				Point basePoint = this.verticalRoute.BasePoint;
				if (!list.Contains(current2))
				{
					bool selfInverted = false;
					double selfSubDistance = 0.0;
					// Only the selfInverted flag from this call is read below; it records the
					// group's own side relative to the stack.
					current2.GetDistanceMainLineToTrunkConnectPoint(basePoint, attribute, ref selfInverted, ref selfSubDistance);
					AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup = null;
					double bestSubDistance = 0.0;
					double bestDistance = 0.0;
					// The first candidate is always taken through the null check below, which
					// overwrites these seeds.
					bool bestInverted = true;
					bool bestOvershoots = true;
					foreach (AutomaticConnectionToiletCreateEquipmentGroup current3 in list)
					{
						Line virtualMainLine = current3.GetVirtualMainLine(attribute);
						Point virtualMainLinePoint2 = current3.GetVirtualMainLinePoint(attribute);
						Point baseVector = current3.GetBaseVector(attribute);
						bool inverted = false;
						double subDistance = 0.0;
						double distance = current2.GetDistanceMainLineToTrunkConnectPoint(virtualMainLinePoint2, attribute, ref inverted, ref subDistance);
						bool overshoots = false;
						Point virtualMainLinePoint3 = current2.GetVirtualMainLinePoint(attribute);
						// The target's line ends and the stack base point are expressed as
						// Point.Valvavan values against the target's base vector, relative to this
						// group's own virtual main line point.
						double startOffset = Point.Valvavan(virtualMainLine.S - virtualMainLinePoint3, baseVector);
						double endOffset = Point.Valvavan(virtualMainLine.E - virtualMainLinePoint3, baseVector);
						double stackOffset = Point.Valvavan(this.verticalRoute.BasePoint - virtualMainLinePoint3, baseVector);
						// The target is marked as overshooting (overshoots) when its line reaches at
						// least as far as the stack, on the side where the stack lies.
						if (stackOffset < 0.0)
						{
							// Example: stackOffset -300 with ends at -50 and -400 gives nearOffset
							// -400, which is below -300, so the target overshoots.
							double nearOffset = System.Math.Min(startOffset, endOffset);
							if (nearOffset < 0.0 && nearOffset < stackOffset)
							{
								overshoots = true;
							}
						}
						else
						{
							// On this side an end exactly level with the stack (farOffset ==
							// stackOffset) already counts as overshooting, while the negative side
							// needs a strict beyond.
							double farOffset = System.Math.Max(startOffset, endOffset);
							if (farOffset >= 0.0 && farOffset >= stackOffset)
							{
								overshoots = true;
							}
						}
						// Flipping here judges each candidate's side relative to the group's own
						// inversion toward the stack.
						if (selfInverted)
						{
							inverted = !inverted;
						}
						bool shorter;
						if (distance < bestDistance)
						{
							shorter = true;
						}
						else
						{
							shorter = false;
						}
						bool closer = shorter;
						if (!closer && Calc.IsNearValue(distance, bestDistance) && subDistance < bestSubDistance)
						{
							closer = true;
						}
						bool onBetterSide;
						if (bestInverted && !inverted)
						{
							onBetterSide = true;
						}
						else
						{
							onBetterSide = false;
						}
						bool betterSide = onBetterSide;
						bool sameSide = bestInverted == inverted;
						bool fixesOvershoot;
						if (bestOvershoots && !overshoots)
						{
							fixesOvershoot = true;
						}
						else
						{
							fixesOvershoot = false;
						}
						bool beatsOvershoot = fixesOvershoot;
						bool sameOvershoot = bestOvershoots == overshoots;
						// Priority order: a non-overshooting target beats an overshooting one,
						// then a non-inverted one beats an inverted one, then shorter distance
						// wins, with near-equal distances decided by smaller subDistance. Example:
						// A overshoots at distance 100 and B does not at 500, so B replaces A. A
						// later overshooting candidate can never replace B.
						if (automaticConnectionToiletCreateEquipmentGroup == null || (beatsOvershoot || (sameOvershoot && (betterSide || (sameSide && closer)))))
						{
							automaticConnectionToiletCreateEquipmentGroup = current3;
							bestDistance = distance;
							bestSubDistance = subDistance;
							bestInverted = inverted;
							bestOvershoots = overshoots;
						}
					}
					// Stays null only when there are no candidates; the group then keeps any
					// NextGroupItem it already had.
					if (automaticConnectionToiletCreateEquipmentGroup != null)
					{
						current2.SetNextGroupItem(automaticConnectionToiletCreateEquipmentGroup);
					}
				}
			}
		}
		/// <summary>
		/// For pairs of sorted groups with parallel base vectors whose main lines lie within
		/// CombineMainLineRange of each other, the later group is shifted onto the earlier one's
		/// line when their lines toward their connect points overlap. A group can collect shifts
		/// from several earlier groups.
		/// </summary>
		public void UpdateAdjustVirtualMainLineOffsetsForCombineNearLine(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			// A zero range would allow no pair, so the pass is skipped.
			if (Calc.IsNearZero(attribute.CombineMainLineRange))
			{
				return;
			}
			List<AutomaticConnectionToiletCreateEquipmentGroup> sortedEquipmentGroupList = this.GetSortedEquipmentGroupList(attribute);
			for (int i = 0; i < sortedEquipmentGroupList.Count - 1; i++)
			{
				AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup = sortedEquipmentGroupList[i];
				for (int j = i + 1; j < sortedEquipmentGroupList.Count; j++)
				{
					AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup2 = sortedEquipmentGroupList[j];
					Point baseVector = automaticConnectionToiletCreateEquipmentGroup.GetBaseVector(attribute);
					Point baseVector2 = automaticConnectionToiletCreateEquipmentGroup2.GetBaseVector(attribute);
					if (!baseVector.IsParallelXY(baseVector2))
					{
						// The first non-parallel group ends the scan for group i; no group after
						// it is compared.
						break;
					}
					Point virtualMainLinePoint = automaticConnectionToiletCreateEquipmentGroup.GetVirtualMainLinePoint(attribute);
					Point virtualMainLinePoint2 = automaticConnectionToiletCreateEquipmentGroup2.GetVirtualMainLinePoint(attribute);
					Point virtualMainLineOffsetVector = automaticConnectionToiletCreateEquipmentGroup2.GetVirtualMainLineOffsetVector(attribute);
					// Signed Point.Valvavan value, taken along the later group's offset vector,
					// from that group's point to the earlier group's point. Adding it to the later
					// group is the shift.
					double offset = Point.Valvavan(virtualMainLinePoint - virtualMainLinePoint2, virtualMainLineOffsetVector);
					double gap = System.Math.Abs(offset);
					double combineMainLineRange = attribute.CombineMainLineRange;
					// Example: with a range of 50, a gap of 30 or a gap nearly equal to 50 goes
					// on, while a gap of 80 ends the scan for group i.
					if (gap > combineMainLineRange && !Calc.IsNearValue(gap, combineMainLineRange))
					{
						break;
					}
					// Each line runs to its next group's point, or to the stack when no next group
					// is set.
					Point end = this.verticalRoute.BasePoint;
					if (automaticConnectionToiletCreateEquipmentGroup.NextGroupItem != null)
					{
						end = automaticConnectionToiletCreateEquipmentGroup.NextGroupItem.GetVirtualMainLinePoint(attribute);
					}
					Point end2 = this.verticalRoute.BasePoint;
					if (automaticConnectionToiletCreateEquipmentGroup2.NextGroupItem != null)
					{
						end2 = automaticConnectionToiletCreateEquipmentGroup2.NextGroupItem.GetVirtualMainLinePoint(attribute);
					}
					Line virtualMainLineToTrunkConnectPoint = automaticConnectionToiletCreateEquipmentGroup.GetVirtualMainLineToTrunkConnectPoint(attribute, end);
					Line virtualMainLineToTrunkConnectPoint2 = automaticConnectionToiletCreateEquipmentGroup2.GetVirtualMainLineToTrunkConnectPoint(attribute, end2);
					// The two lines count as overlapping when any endpoint of either one projects
					// onto the other in XY.
					Point pt = virtualMainLineToTrunkConnectPoint.ProjectXY(virtualMainLineToTrunkConnectPoint2.S);
					bool isOnLine = virtualMainLineToTrunkConnectPoint.IsOnLineXY(pt);
					if (!isOnLine)
					{
						Point pt2 = virtualMainLineToTrunkConnectPoint.ProjectXY(virtualMainLineToTrunkConnectPoint2.E);
						isOnLine = virtualMainLineToTrunkConnectPoint.IsOnLineXY(pt2);
					}
					if (!isOnLine)
					{
						Point pt3 = virtualMainLineToTrunkConnectPoint2.ProjectXY(virtualMainLineToTrunkConnectPoint.S);
						isOnLine = virtualMainLineToTrunkConnectPoint2.IsOnLineXY(pt3);
					}
					if (!isOnLine)
					{
						Point pt4 = virtualMainLineToTrunkConnectPoint2.ProjectXY(virtualMainLineToTrunkConnectPoint.E);
						isOnLine = virtualMainLineToTrunkConnectPoint2.IsOnLineXY(pt4);
					}
					if (isOnLine)
					{
						automaticConnectionToiletCreateEquipmentGroup2.AddAdjustVirtualMainLineOffset(offset);
					}
				}
			}
		}
		/// <summary>
		/// Finds pairs of parallel groups whose main lines coincide and which feed the same next
		/// group. When their points lie on opposite sides of that shared end along the base vector,
		/// the later group is moved by AvoidMainLineOffset.
		/// </summary>
		public void UpdateAdjustVirtualMainLineOffsetsForAvoidCrossFitting(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			List<AutomaticConnectionToiletCreateEquipmentGroup> sortedEquipmentGroupList = this.GetSortedEquipmentGroupList(attribute);
			for (int i = 0; i < sortedEquipmentGroupList.Count - 1; i++)
			{
				AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup = sortedEquipmentGroupList[i];
				for (int j = i + 1; j < sortedEquipmentGroupList.Count; j++)
				{
					AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup2 = sortedEquipmentGroupList[j];
					Point baseVector = automaticConnectionToiletCreateEquipmentGroup.GetBaseVector(attribute);
					Point baseVector2 = automaticConnectionToiletCreateEquipmentGroup2.GetBaseVector(attribute);
					if (!baseVector.IsParallelXY(baseVector2))
					{
						break;
					}
					Point virtualMainLinePoint = automaticConnectionToiletCreateEquipmentGroup.GetVirtualMainLinePoint(attribute);
					Point virtualMainLinePoint2 = automaticConnectionToiletCreateEquipmentGroup2.GetVirtualMainLinePoint(attribute);
					Point virtualMainLineOffsetVector = automaticConnectionToiletCreateEquipmentGroup2.GetVirtualMainLineOffsetVector(attribute);
					double offset = Point.Valvavan(virtualMainLinePoint - virtualMainLinePoint2, virtualMainLineOffsetVector);
					// A pair that is offset from each other or has different next groups ends the
					// scan for group i.
					if (!Calc.IsNearZero(offset) || automaticConnectionToiletCreateEquipmentGroup.NextGroupItem != automaticConnectionToiletCreateEquipmentGroup2.NextGroupItem)
					{
						break;
					}
					Point end = this.verticalRoute.BasePoint;
					if (automaticConnectionToiletCreateEquipmentGroup.NextGroupItem != null)
					{
						end = automaticConnectionToiletCreateEquipmentGroup.NextGroupItem.GetVirtualMainLinePoint(attribute);
					}
					Point baseVector3 = automaticConnectionToiletCreateEquipmentGroup.GetBaseVector(attribute);
					// Positions of both points along the first group's base vector, measured from
					// the shared end; zero counts as the non-negative side.
					double firstAlong = Point.Valvavan(end - virtualMainLinePoint, baseVector3);
					double secondAlong = Point.Valvavan(end - virtualMainLinePoint2, baseVector3);
					bool isFirstNegative;
					if (firstAlong < 0.0)
					{
						isFirstNegative = true;
					}
					else
					{
						isFirstNegative = false;
					}
					bool firstSide = isFirstNegative;
					int secondSide;
					if (secondAlong < 0.0)
					{
						secondSide = 1;
					}
					else
					{
						secondSide = 0;
					}
					// Example: firstAlong 200 and secondAlong -100 lie on opposite sides, so the
					// offset is added; 200 and 50 lie on the same side and end the scan.
					if (firstSide == (secondSide != 0))
					{
						break;
					}
					automaticConnectionToiletCreateEquipmentGroup2.AddAdjustVirtualMainLineOffset(attribute.AvoidMainLineOffset);
				}
			}
		}
		/// <summary>
		/// Moves each sorted group's main line onto its nearest metal fitting when that fitting
		/// lies within adjustToMetalFittingDistance across the line. Groups for which
		/// GetMinDistanceMetalFittingItem returns null are skipped.
		/// </summary>
		public void UpdateAdjustVirtualMainLineOffsetsForMetalFitting(AutomaticConnectionToiletCreatePipingAttribute attribute, double adjustToMetalFittingDistance)
		{
			List<AutomaticConnectionToiletCreateEquipmentGroup> sortedEquipmentGroupList = this.GetSortedEquipmentGroupList(attribute);
			foreach (AutomaticConnectionToiletCreateEquipmentGroup current in sortedEquipmentGroupList)
			{
				AutomaticConnectionToiletCreateEquipmentItem minDistanceMetalFittingItem = current.GetMinDistanceMetalFittingItem(attribute);
				if (minDistanceMetalFittingItem != null)
				{
					Point virtualMainLinePoint = current.GetVirtualMainLinePoint(attribute);
					Point virtualMainLineOffsetVector = current.GetVirtualMainLineOffsetVector(attribute);
					double offset = Point.Valvavan(minDistanceMetalFittingItem.EntityBasePoint - virtualMainLinePoint, virtualMainLineOffsetVector);
					// The 0.001 margin lets a value equal to the limit through. Example: with a
					// limit of 50, an offset of -40 or 50.0005 is added and 60 is not.
					if (System.Math.Abs(offset) < adjustToMetalFittingDistance + 0.001)
					{
						current.AddAdjustVirtualMainLineOffset(offset);
					}
				}
			}
		}
		/// <summary>
		/// Replaces any earlier trunk-route group. Its flag is the opposite of
		/// IsTrunkVectorIsBaseVector, so call this after the groups are added and activated.
		/// </summary>
		public void InitializeEquipmentGroupForConnectToTrunkRoute(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute automaticConnectionToiletCreateEquipmentGroupForTrunkRoute = new AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute(this.verticalRoute, !this.IsTrunkVectorIsBaseVector(attribute));
			this.equipmentGroupForTrunkRoute = automaticConnectionToiletCreateEquipmentGroupForTrunkRoute;
			automaticConnectionToiletCreateEquipmentGroupForTrunkRoute.SetParentSystem(this);
		}
		/// <summary>
		/// Returns IsCrossVector of the active group whose point is nearest the stack base point,
		/// as an absolute Point.Valvavan value along that group's cross vector. On a near tie the
		/// non-cross group wins. With no active groups it returns true. Example: a cross group at
		/// 120 and then a non-cross group at 120 give false.
		/// </summary>
		public bool IsTrunkVectorIsBaseVector(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			AutomaticConnectionToiletCreateEquipmentGroup automaticConnectionToiletCreateEquipmentGroup = null;
			double nearestDistance = 0.0;
			bool nearestIsCross = true;
			foreach (AutomaticConnectionToiletCreateEquipmentGroup current in this.equipmentGroupList)
			{
				if (current.IsActivatedVirtualMainLinePoint)
				{
					Point crossVector = current.GetCrossVector(attribute);
					Point basePoint = this.verticalRoute.BasePoint;
					double signedDistance = Point.Valvavan(current.GetVirtualMainLinePoint(attribute) - basePoint, crossVector);
					double distance = System.Math.Abs(signedDistance);
					bool isCrossVector = current.IsCrossVector;
					// Before any group is chosen this compares against the 0.0 seed, but the null
					// check below takes the first group anyway.
					bool tie = Calc.IsNearValue(nearestDistance, distance);
					if (automaticConnectionToiletCreateEquipmentGroup != null)
					{
						if (!tie)
						{
							if (distance >= nearestDistance)
							{
								continue;
							}
						}
						else
						{
							if (isCrossVector || !nearestIsCross)
							{
								continue;
							}
						}
					}
					automaticConnectionToiletCreateEquipmentGroup = current;
					nearestDistance = distance;
					nearestIsCross = isCrossVector;
				}
			}
			return nearestIsCross;
		}
		/// <summary>
		/// Orders groups for piping: first by orientation, then by nearness to the stack across and
		/// then along the group's vectors.
		/// </summary>
		private class PipingEquipmentGroupSortComparerForPiping : IComparer<AutomaticConnectionToiletCreateEquipmentGroup>
		{
			private AutomaticConnectionToiletCreatePipingAttribute attribute;
			private Point verticalRoutePoint;
			private bool isTrunkVectorIsBaseVector;
			public PipingEquipmentGroupSortComparerForPiping(AutomaticConnectionToiletCreatePipingAttribute attribute, Point verticalRoutePoint, bool isTrunkVectorIsBaseVector)
			{
				this.attribute = attribute;
				this.verticalRoutePoint = verticalRoutePoint;
				this.isTrunkVectorIsBaseVector = isTrunkVectorIsBaseVector;
			}
			/// <summary>
			/// Groups whose IsCrossVector matches the trunk orientation come first. Within one
			/// orientation, a smaller absolute cross-vector distance sorts first, and near-equal
			/// ones are ordered by absolute base-vector distance. Example: cross distances 100 and
			/// 100.0 with base distances 40 and 25 put y first.
			/// </summary>
			public int Compare(AutomaticConnectionToiletCreateEquipmentGroup x, AutomaticConnectionToiletCreateEquipmentGroup y)
			{
				if (x.IsCrossVector != y.IsCrossVector)
				{
					if (this.isTrunkVectorIsBaseVector)
					{
						if (x.IsCrossVector)
						{
							return -1;
						}
						return 1;
					}
					else
					{
						if (x.IsCrossVector)
						{
							return 1;
						}
						return -1;
					}
				}
				Point virtualMainLinePoint = x.GetVirtualMainLinePoint(this.attribute);
				Point virtualMainLinePoint2 = y.GetVirtualMainLinePoint(this.attribute);
				Point crossVector = x.GetCrossVector(this.attribute);
				double crossDistanceX = System.Math.Abs(Point.Valvavan(virtualMainLinePoint - this.verticalRoutePoint, crossVector));
				Point crossVector2 = y.GetCrossVector(this.attribute);
				double crossDistanceY = System.Math.Abs(Point.Valvavan(virtualMainLinePoint2 - this.verticalRoutePoint, crossVector2));
				if (Calc.IsNearValue(crossDistanceX, crossDistanceY))
				{
					Point baseVector = x.GetBaseVector(this.attribute);
					double val = System.Math.Abs(Point.Valvavan(virtualMainLinePoint - this.verticalRoutePoint, baseVector));
					Point baseVector2 = y.GetBaseVector(this.attribute);
					double val2 = System.Math.Abs(Point.Valvavan(virtualMainLinePoint2 - this.verticalRoutePoint, baseVector2));
					return val.CompareTo(val2);
				}
				return crossDistanceX.CompareTo(crossDistanceY);
			}
		}
	}
}
