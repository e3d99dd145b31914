/*
 * Decides whether this facility entity can join another entity in a container, and supplies helper
 * lookups for that work. IsContainerConnectedEdgeEntity and IsContainerConnectedEntityCombination
 * screen candidates by kind, container, material and direction. IsContainerConnectedPosition then
 * tests chained-item geometry against vector and normal tolerances and reports the matched item
 * number and distance through ref parameters. GetContainerConnectedError gathers the remaining
 * incompatibilities as combined flags. CanSlopeMisalignment and
 * IsSamePartsAlignmentInfosByAddRoute let a route meet a node-type part away from its exact
 * connector, and GetConnectedVectorAndPosition uses the same test to choose which side gets
 * projected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility;

public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
{
	/// <summary>
	/// When the entity is displayed as a primitive, returns its own T16. Otherwise it looks at the
	/// first usable neighbor in each node list and adopts that neighbor's T16 if the neighbor uses
	/// T16. A usable neighbor is one found from index 1 onward that is neither a chip movement nor
	/// ID 0. The lower list is checked first, and the upper list is read only while the result is
	/// still false, so true from either side wins. Example: lower IDs [a, 0, chip, b] skip indices
	/// 1 and 2 and look up b.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsT16Route(List<ContainerNode> lowerNodes, List<ContainerNode> upperNodes)
	{
		bool result = T16;
		if (!IsDisplayPrimitive())
		{
			// Reset so that, with no qualifying neighbor on either side, the answer is false
			// rather than this entity's own flag.
			result = false;
			// Scanning starts at index 1, so element 0 is never examined and a one-element list
			// contributes nothing.
			int lowerIndex = 1;
			if (1 < lowerNodes.Count)
			{
				while (lowerIndex < lowerNodes.Count && (lowerNodes[lowerIndex].Movement.IsChip() || lowerNodes[lowerIndex].ID == 0))
				{
					lowerIndex++;
				}
				if (lowerIndex < lowerNodes.Count)
				{
					FacilityEntity facilityEntity = FindFacilityEntity(lowerNodes[lowerIndex].ID);
					if (facilityEntity != null && facilityEntity.IsUseT16())
					{
						result = facilityEntity.T16;
					}
				}
			}
			int upperIndex = 1;
			// Skipped once the lower side already produced true.
			if (!result && 1 < upperNodes.Count)
			{
				while (upperIndex < upperNodes.Count && (upperNodes[upperIndex].Movement.IsChip() || upperNodes[upperIndex].ID == 0))
				{
					upperIndex++;
				}
				if (upperIndex < upperNodes.Count)
				{
					FacilityEntity facilityEntity2 = FindFacilityEntity(upperNodes[upperIndex].ID);
					if (facilityEntity2 != null && facilityEntity2.IsUseT16())
					{
						result = facilityEntity2.T16;
					}
				}
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Returns whichever listed chained-item number lies nearest the query point, measured in the
	/// XY plane after both points are transformed by mat. Numbers with no chained item are skipped.
	/// The result is -1 when nos is empty or none of them exist. Only a strictly smaller distance
	/// replaces the current best, so ties keep the earlier number. Example: distances 5 for item 1
	/// and 3 for item 2 return 2.
	/// </summary>
	public short GetNearChainedItemNo(Point point, Matrix mat, params short[] nos)
	{
		short result = -1;
		double minDistance = 0.0;
		Point transformedPoint = point * mat;
		if (0 < nos.Length)
		{
			int index = 0;
			while (true)
			{
				ChainedItem chainedItem = GetChainedItem(nos[index]);
				if (chainedItem != null)
				{
					// A negative result doubles as the "nothing found yet" marker, so the first
					// found item seeds the minimum and the initial 0.0 is never compared.
					if (result < 0)
					{
						result = nos[index];
						Point itemPoint = chainedItem.Point * mat;
						minDistance = transformedPoint.DistanceXY(itemPoint);
					}
					else
					{
						Point itemPoint2 = chainedItem.Point * mat;
						double itemDistance = transformedPoint.DistanceXY(itemPoint2);
						if (itemDistance < minDistance)
						{
							result = nos[index];
							minDistance = itemDistance;
						}
					}
				}
				index++;
				if (index >= nos.Length)
				{
					break;
				}
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Same selection as the overload above, but with no matrix and using Distance instead of
	/// DistanceXY.
	/// </summary>
	public short GetNearChainedItemNo(Point point, params short[] nos)
	{
		short result = -1;
		if (0 < nos.Length)
		{
			int index = 0;
			double minDistance = 0.0;
			while (true)
			{
				ChainedItem chainedItem = GetChainedItem(nos[index]);
				if (chainedItem != null)
				{
					if (result < 0)
					{
						result = nos[index];
						minDistance = point.Distance(chainedItem.Point);
					}
					else
					{
						double itemDistance = point.Distance(chainedItem.Point);
						if (itemDistance < minDistance)
						{
							result = nos[index];
							minDistance = itemDistance;
						}
					}
				}
				index++;
				if (index >= nos.Length)
				{
					break;
				}
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Derives a spot-parts subkey from the entity type and the duct shape of its chained items; an
	/// empty string means no subkey. For the inline duct types, items 1 and 2 must both exist. Two
	/// non-rectangular ends give Circle. Only Canvas with one rectangular and one non-rectangular
	/// end gives RectCircle. Two rectangular ends, or a mixed pair on any other listed type, leave
	/// the key empty.
	/// </summary>
	public string GetSpotPartsSubKey()
	{
		string result = "";
		switch (EntityType)
		{
		case "Facility.AirVolume.VAV":
		case "Facility.AirVolume.CAV":
		case "Facility.Canvas.Canvas":
		case "Facility.t16.t16":
		case "Facility.ShortPipe.ShortPipe":
		case "Facility.Damper.Damper":
		case "Facility.SilentElbow.SilentElbow":
		case "Facility.Silencer.Silencer":
			{
				ChainedItem firstItem = get_ChainedItem(1);
				ChainedItem secondItem = get_ChainedItem(2);
				if (firstItem != null && secondItem != null)
				{
					if (!firstItem.Size.IsRectDuctType() && !secondItem.Size.IsRectDuctType())
					{
						result = "Circle";
					}
					else if (EntityType == "Facility.Canvas.Canvas" && firstItem.Size.IsRectDuctType() != secondItem.Size.IsRectDuctType())
					{
						result = "RectCircle";
					}
				}
				break;
			}
		// Edge joints examine item 1 only.
		case "Facility.DuctJoint.EdgeFlange":
		case "Facility.DuctJoint.EdgeWovenWire":
		{
			ChainedItem chainedItem = get_ChainedItem(1);
			if (chainedItem != null && !chainedItem.Size.IsRectDuctType())
			{
				result = "Circle";
			}
			break;
		}
		// The type string alone is not enough: the cast must succeed and the rack bend must ask
		// for the subkey.
		case "Facility.ElRackBend.RackElbow":
		{
			ElRackBend elRackBend = this as ElRackBend;
			if (elRackBend != null && elRackBend.NeedSubKeyBySpotPartsEdit())
			{
				result = "Angle";
			}
			break;
		}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Checks, in this fixed order, whether the entity still has an edge that can take a container
	/// connection. Unit charts are excluded first. Free-chained-item parts qualify even without
	/// chained items. No chained items, or all of them connected, means no free edge. After that,
	/// machines and junctions qualify, a chip qualifies only when its ContainerID is nonzero, and
	/// every other kind qualifies.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsContainerConnectedEdgeEntity()
	{
		if (IsUnitChart())
		{
			return false;
		}
		if (IsFreeChainedItemParts())
		{
			return true;
		}
		if (ChainedItems == null || ChainedItems.Count == 0)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (ChainedItems.IsAllConnect())
		{
			GC.KeepAlive(this);
			return false;
		}
		if (IsMachine())
		{
			return true;
		}
		if (IsJunction())
		{
			return true;
		}
		if (IsChip() && ContainerID == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// First rejects the pair when any of these hold: it is the same entity (matching ID and
	/// ExternalID), both have ContainerID zero, both are junctions, two non-machines differ in
	/// material, or two non-machine routes are not parallel. Otherwise it encodes the pair's kinds
	/// as one bit and tests that bit against combinationSw.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsContainerConnectedEntityCombination(FacilityEntity facilityEntity, ushort combinationSw)
	{
		if (base.ID == facilityEntity.ID && ExternalID == facilityEntity.ExternalID)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (ContainerID == 0 && facilityEntity.ContainerID == 0)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (IsJunction() && facilityEntity.IsJunction())
		{
			GC.KeepAlive(this);
			return false;
		}
		if (!IsMachine() && !facilityEntity.IsMachine() && !EqualsMaterial(facilityEntity))
		{
			return false;
		}
		if (!IsMachine() && !facilityEntity.IsMachine() && IsRoute() && facilityEntity.IsRoute())
		{
			Point vector = facilityEntity.Vector;
			Point vector2 = base.Vector;
			if (!vector2.IsParallel(vector))
			{
				GC.KeepAlive(this);
				return false;
			}
		}
		ushort combination = 0;
		// Bits for (this, other): route–route 1; route with a plain entity, either order, 2;
		// machine with a route, either order, 4; machine with a plain entity, either order, 16;
		// plain–plain 8; machine–machine 0, which no switch value can match. IsMachine is tested
		// before IsRoute. Example: this a route and other a machine gives 4, so a switch of 0x4 or
		// 0x5 passes.
		combination = (ushort)((IsMachine() ? ((!facilityEntity.IsRoute()) ? ((ushort)((!facilityEntity.IsMachine()) ? 16 : 0)) : 4) : (IsRoute() ? ((!facilityEntity.IsRoute()) ? ((ushort)(facilityEntity.IsMachine() ? 4 : 2)) : 1) : ((!facilityEntity.IsRoute()) ? ((ushort)(facilityEntity.IsMachine() ? 16 : 8)) : 2))));
		GC.KeepAlive(this);
		return (ushort)(combination & combinationSw) != 0;
	}

	/// <summary>
	/// Tests whether targetItem is close enough to an item of facilityEntity to connect. When
	/// targetItem is null, it instead tests whether any connect-end item of facilityEntity can meet
	/// a free item on this entity. Both ref outputs start at -1, and a failed test leaves them
	/// there.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsContainerConnectedPosition(ChainedItem targetItem, double vectorLength, double normalLength, FacilityEntity facilityEntity, ref short connectItemNo, ref double distance)
	{
		connectItemNo = -1;
		distance = -1.0;
		Point externalBasePoint = facilityEntity.ExternalBasePoint;
		// Adding this offset to points taken from this entity puts them in facilityEntity's
		// coordinate frame for every comparison below.
		Point offset = base.ExternalBasePoint - externalBasePoint;
		if (targetItem != null)
		{
			if (facilityEntity.IsFreeChainedItemParts())
			{
				ChainedItem freeItem = Container.GetChainedItem_FreeChainedItemParts(this, targetItem, facilityEntity);
				if (freeItem != null)
				{
					// A free item whose vector has a positive component along the target's vector
					// points the same way, so it is dropped as not facing it.
					if (freeItem.Vector.ComponentsOfVector(targetItem.Vector) > 0.0)
					{
						freeItem = null;
					}
					if (freeItem != null)
					{
						Point targetPoint = targetItem.Point + offset;
						double itemDistance = freeItem.Point.Distance(targetPoint);
						// A distance within vectorLength is a close hit and records the distance.
						// A distance within only normalLength still succeeds but leaves distance
						// at -1. Example: vectorLength 10, normalLength 50 and a distance of 30
						// return true with distance -1.
						if (itemDistance < vectorLength || Calc.IsNearValue(itemDistance, vectorLength))
						{
							distance = itemDistance;
							GC.KeepAlive(this);
							return true;
						}
						if (itemDistance < normalLength || Calc.IsNearValue(itemDistance, normalLength))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			// Slope misalignment is considered only between a route and a non-route, and either
			// side may be the one that allows it.
			bool slopeFlag = false;
			if (IsRoute() != facilityEntity.IsRoute())
			{
				slopeFlag = CanSlopeMisalignment(facilityEntity);
				if (!slopeFlag)
				{
					slopeFlag = facilityEntity.CanSlopeMisalignment(this);
				}
			}
			double centerDistance = -1.0;
			double tempDirectionAngle = -1.0;
			// A positive item number is a match. Distance is reported only when the returned angle
			// is near zero and the center distance is within vectorLength.
			short connectedNo = facilityEntity.ChainedItems.FindConnectedChainedItem(targetItem, offset, IsRoute(), vectorLength, normalLength, slopeFlag, IsMachine() || facilityEntity.IsMachine(), ref centerDistance, ref tempDirectionAngle);
			connectItemNo = connectedNo;
			if (0 < connectedNo)
			{
				if (Calc.IsNearZero(tempDirectionAngle) && (centerDistance < vectorLength || Calc.IsNearValue(centerDistance, vectorLength)))
				{
					distance = centerDistance;
				}
				GC.KeepAlive(this);
				return true;
			}
			// Fallback for two routes that overlap along one line. The target point must lie on
			// the other route's segment, and the two segments must overlap.
			if (IsRoute() && facilityEntity.IsRoute())
			{
				ChainedItem otherStart = facilityEntity.GetChainedItem(1);
				ChainedItem otherEnd = facilityEntity.GetChainedItem(2);
				Point targetPoint = targetItem.Point + offset;
				if (!Line.IsOnLine(otherStart.Point, otherEnd.Point, targetPoint))
				{
					GC.KeepAlive(this);
					return false;
				}
				ChainedItem thisStart = GetChainedItem(1);
				ChainedItem thisEnd = GetChainedItem(2);
				Line sameLine = default(Line);
				Point thisEndPoint = thisEnd.Point + offset;
				if (!Line.GetOverlapLine(thisStart.Point + offset, thisEndPoint, otherStart.Point, otherEnd.Point, ref sameLine))
				{
					GC.KeepAlive(this);
					return false;
				}
				// Rejected when the overlap equals the full length of either route while the two
				// lengths differ, meaning one run lies wholly inside the other.
				if ((Calc.IsNearValue(sameLine.Length(), thisStart.Point.Distance(thisEnd.Point)) || Calc.IsNearValue(sameLine.Length(), otherStart.Point.Distance(otherEnd.Point))) && !Calc.IsNearValue(thisStart.Point.Distance(thisEnd.Point), otherStart.Point.Distance(otherEnd.Point)))
				{
					GC.KeepAlive(this);
					return false;
				}
				bool parallelFlag = false;
				// An open end of the other route whose vector is parallel to the target's is
				// reported as the connection at distance 0, provided the flag IsParallel sets is
				// also true. The start end is tried before the end.
				if (otherStart.ConnectEnd && targetItem.Vector.IsParallel(otherStart.Vector, ref parallelFlag) && parallelFlag)
				{
					connectItemNo = otherStart.No;
					distance = 0.0;
					GC.KeepAlive(this);
					return true;
				}
				if (otherEnd.ConnectEnd && targetItem.Vector.IsParallel(otherEnd.Vector, ref parallelFlag) && parallelFlag)
				{
					connectItemNo = otherEnd.No;
					distance = 0.0;
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		// With no target item, the connect-end items of facilityEntity are tried in dictionary
		// order. Each is checked against the free item returned for it, using the same facing and
		// tolerance rules as above, and the first one that qualifies is reported.
		Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = facilityEntity.ChainedItems.Values.GetEnumerator();
		if (enumerator.MoveNext())
		{
			while (true)
			{
				ChainedItem current = enumerator.Current;
				if (current.ConnectEnd)
				{
					ChainedItem freeItem = Container.GetChainedItem_FreeChainedItemParts(facilityEntity, current, this);
					if (freeItem != null)
					{
						if (freeItem.Vector.ComponentsOfVector(current.Vector) > 0.0)
						{
							freeItem = null;
						}
						if (freeItem != null)
						{
							Point freePoint = freeItem.Point + offset;
							double itemDistance = current.Point.Distance(freePoint);
							if (itemDistance < vectorLength || Calc.IsNearValue(itemDistance, vectorLength))
							{
								connectItemNo = current.No;
								distance = itemDistance;
								GC.KeepAlive(this);
								return true;
							}
							if (itemDistance < normalLength || Calc.IsNearValue(itemDistance, normalLength))
							{
								connectItemNo = current.No;
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
				if (!enumerator.MoveNext())
				{
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the connection direction and sets both connector positions in absolute coordinates,
	/// each being the item point plus its entity's ExternalBasePoint. If this entity allows slope
	/// misalignment toward the other, the other point is projected onto this item's line and this
	/// item's vector is returned. If only the other allows it, this point is projected onto the
	/// other item's line and the other's vector is returned negated. Otherwise both raw points and
	/// this item's vector are returned.
	/// </summary>
	public Point GetConnectedVectorAndPosition(ChainedItem thisItem, FacilityEntity facilityEntity, ChainedItem facilityEntityItem, ref Point thisPoint, ref Point facilityEntityPoint)
	{
		Point externalBasePoint = base.ExternalBasePoint;
		Point externalBasePoint2 = facilityEntity.ExternalBasePoint;
		if (CanSlopeMisalignment(facilityEntity))
		{
			Point thisItemPoint = thisItem.Point + externalBasePoint;
			thisPoint = thisItemPoint;
			Point otherItemPoint = facilityEntityItem.Point + externalBasePoint2;
			Point thisDirectionPoint = thisItem.Point + thisItem.Vector + externalBasePoint;
			Point projectedPoint = Line.Project(thisItem.Point + externalBasePoint, thisDirectionPoint, otherItemPoint);
			facilityEntityPoint = projectedPoint;
			GC.KeepAlive(this);
			return thisItem.Vector;
		}
		if (facilityEntity.CanSlopeMisalignment(this))
		{
			Point thisItemPoint2 = thisItem.Point + externalBasePoint;
			Point otherDirectionPoint = facilityEntityItem.Point + facilityEntityItem.Vector + externalBasePoint2;
			Point projectedPoint2 = Line.Project(facilityEntityItem.Point + externalBasePoint2, otherDirectionPoint, thisItemPoint2);
			thisPoint = projectedPoint2;
			Point otherItemPoint2 = facilityEntityItem.Point + externalBasePoint2;
			facilityEntityPoint = otherItemPoint2;
			Point result = -facilityEntityItem.Vector;
			GC.KeepAlive(this);
			return result;
		}
		Point thisItemPoint3 = thisItem.Point + externalBasePoint;
		thisPoint = thisItemPoint3;
		Point otherItemPoint3 = facilityEntityItem.Point + externalBasePoint2;
		facilityEntityPoint = otherItemPoint3;
		GC.KeepAlive(this);
		return thisItem.Vector;
	}

	/// <summary>
	/// Every failing check adds its own flag instead of stopping at the first, so None means all
	/// checks passed. replacedInfo lets the other entity's purpose and parts-subset IDs be remapped
	/// before they are compared.
	/// </summary>
	public ContainerConnectedErrorSw GetContainerConnectedError(ChainedItem targetItem, FacilityEntity facilityEntity, short connectItemNo, ReplacedInformation replacedInfo)
	{
		ContainerConnectedErrorSw containerConnectedErrorSw = ContainerConnectedErrorSw.None;
		containerConnectedErrorSw = ((!CanContainerConnectedEntity_Purpose(facilityEntity, replacedInfo)) ? ContainerConnectedErrorSw.Purpose : ContainerConnectedErrorSw.None);
		if (!CanContainerConnectedEntity_PartsSubSet(facilityEntity, replacedInfo))
		{
			containerConnectedErrorSw |= ContainerConnectedErrorSw.PartsSubSet;
		}
		if (!CanContainerConnectedEntity_Position(targetItem, facilityEntity, connectItemNo))
		{
			containerConnectedErrorSw |= ContainerConnectedErrorSw.Position;
		}
		if (!CanContainerConnectedEntity_Size(targetItem, facilityEntity, connectItemNo))
		{
			containerConnectedErrorSw |= ContainerConnectedErrorSw.Size;
		}
		// A free-size pipe cell in auto mode on either side adds CellDepth, whatever the position
		// or size results.
		if (this is Cell cell && cell.IsPipe_FreeSizeCell() && cell.CellAutoMode)
		{
			containerConnectedErrorSw |= ContainerConnectedErrorSw.CellDepth;
		}
		if (facilityEntity is Cell cell2 && cell2.IsPipe_FreeSizeCell() && cell2.CellAutoMode)
		{
			containerConnectedErrorSw |= ContainerConnectedErrorSw.CellDepth;
		}
		// The notch test runs from each side's container, and only when the opposite entity is not
		// a route. A null targetItem is passed as item number 0 on the first side, and the second
		// side's test is skipped.
		if (!facilityEntity.IsRoute())
		{
			Container container = GetContainer();
			if (container != null)
			{
				int itemNo = ((targetItem != null) ? targetItem.No : 0);
				if (container.IsOccursNotchContainer(this, (short)itemNo, facilityEntity, connectItemNo))
				{
					containerConnectedErrorSw |= ContainerConnectedErrorSw.Proxy;
				}
			}
		}
		if (!IsRoute())
		{
			Container container2 = facilityEntity.GetContainer();
			if (container2 != null && targetItem != null && container2.IsOccursNotchContainer(facilityEntity, connectItemNo, this, targetItem.No))
			{
				containerConnectedErrorSw |= ContainerConnectedErrorSw.Proxy;
			}
		}
		return containerConnectedErrorSw;
	}

	/// <summary>
	/// True only when both entities agree on these drawing attributes. Pen pattern, pen width and
	/// base floor are always compared. Single/double, the custom properties listed for this entity
	/// type, insulation, and flow display with the same direction are compared only when their
	/// Enable flags are set. Section marks are compared only when both are pipes. The Enable flags
	/// are read from this entity only.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsConnectedRouteAttributeByCompositeDrawing(FacilityEntity facilityEntity)
	{
		if (SinglePenPattern != facilityEntity.SinglePenPattern)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (SinglePenWidth != facilityEntity.SinglePenWidth)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (BaseFloorName != facilityEntity.BaseFloorName)
		{
			GC.KeepAlive(this);
			return false;
		}
		if (EnablePropertyDoubleSingle && IsSingle() != facilityEntity.IsSingle())
		{
			GC.KeepAlive(this);
			return false;
		}
		if (EnableCustomProperty && base.CustomPropertySettings != null)
		{
			IEnumerator enumerator = base.CustomPropertySettings.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					CustomPropertySetting customPropertySetting = (CustomPropertySetting)enumerator.Current;
					if (customPropertySetting.ContainsEntityType(EntityType) && get_CustomProperty(customPropertySetting.CategoryKey, customPropertySetting.PropertyName) != facilityEntity.get_CustomProperty(customPropertySetting.CategoryKey, customPropertySetting.PropertyName))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			finally
			{
				// The enumerator is disposed in finally, so the early return inside the loop still
				// releases it.
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}
		if (EnablePropertyInsulation)
		{
			// Basic-display and auto-insulation settings are compared only while InsulationFlag is
			// off; thickness is compared either way.
			if (!InsulationFlag && (insulationBasicNotDisp != facilityEntity.insulationBasicNotDisp || IsAutoInsulation != facilityEntity.IsAutoInsulation))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (InsulationThickness != facilityEntity.InsulationThickness)
			{
				GC.KeepAlive(this);
				return false;
			}
		}
		if (EnablePropertyFlowDisp)
		{
			Point vector = base.Vector;
			if (FlowDisp != facilityEntity.FlowDisp || !vector.IsSameDirection(facilityEntity.Vector))
			{
				GC.KeepAlive(this);
				return false;
			}
		}
		Pipe pipe = this as Pipe;
		Pipe pipe2 = facilityEntity as Pipe;
		if (pipe != null && pipe2 != null && pipe.ShowSectionMark != pipe2.ShowSectionMark)
		{
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when all of these hold: this entity is a route, the other's parts data holds Node
	/// under the key shown, the other's base point lies on this route's center line, and the
	/// alignment check against that line succeeds. Before the on-line test, the base point is
	/// shifted by the ExternalBasePoint difference.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool CanSlopeMisalignment(FacilityEntity facilityEntity)
	{
		if (IsRoute() && facilityEntity.IsEqualsPartsData("動作タイプ", "Node"))
		{
			Point externalBasePoint = facilityEntity.ExternalBasePoint;
			Point offset = base.ExternalBasePoint - externalBasePoint;
			Line routeCenterLine = GetRouteCenterLine();
			Point relativeBasePoint = facilityEntity.BasePoint - offset;
			Point projectedPoint = routeCenterLine.Project(relativeBasePoint);
			if (projectedPoint.IsNear(relativeBasePoint))
			{
				bool result = facilityEntity.IsSamePartsAlignmentInfosByAddRoute(routeCenterLine);
				GC.KeepAlive(this);
				return result;
			}
		}
		GC.KeepAlive(this);
		return false;
	}

	/// <summary>
	/// Checks whether snapping one open connector onto the route line keeps the part's stored
	/// alignment. The shape-type prefix L, T or X picks which items are used. Each open end in turn
	/// takes the line vector, flipped to stay on its old side; the alignment is then recomputed and
	/// compared by normal and vector direction. The first match returns true, and missing required
	/// items return false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsSamePartsAlignmentInfosByAddRoute(Line line)
	{
		string partsShapeType = PartsShapeType;
		ChainedItem item1 = GetChainedItem(1);
		ChainedItem item2 = GetChainedItem(2);
		if (item1 != null && item2 != null)
		{
			if (partsShapeType.StartsWith("L"))
			{
				if (item1.ConnectEnd)
				{
					// Example of the flip: an old vector (1,0,0) against a line vector (-1,0,0)
					// has a negative component, so it becomes (1,0,0). The assignment updates the
					// item itself, so later branches in this call read the new vector.
					if (item1.Vector.ComponentsOfVector(line.Vector) < 0.0)
					{
						item1.Vector = -line.Vector;
					}
					else
					{
						item1.Vector = line.Vector;
					}
					PartsAlignmentInfo alignmentInfo = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item2.Vector);
					if (alignmentInfo.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				if (item2.ConnectEnd)
				{
					if (item2.Vector.ComponentsOfVector(line.Vector) < 0.0)
					{
						item2.Vector = -line.Vector;
					}
					else
					{
						item2.Vector = line.Vector;
					}
					PartsAlignmentInfo alignmentInfo2 = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item2.Vector);
					if (alignmentInfo2.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo2.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			// T shapes require item 3 and pair it with item 1, or with item 2 reversed.
			if (partsShapeType.StartsWith("T"))
			{
				ChainedItem item3 = GetChainedItem(3);
				if (item3 == null)
				{
					return false;
				}
				if (item1.ConnectEnd)
				{
					if (item1.Vector.ComponentsOfVector(line.Vector) < 0.0)
					{
						item1.Vector = -line.Vector;
					}
					else
					{
						item1.Vector = line.Vector;
					}
					PartsAlignmentInfo alignmentInfo = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item3.Vector);
					if (alignmentInfo.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				if (item2.ConnectEnd)
				{
					if (item2.Vector.ComponentsOfVector(line.Vector) < 0.0)
					{
						item2.Vector = -line.Vector;
					}
					else
					{
						item2.Vector = line.Vector;
					}
					Point reversedVector = -item2.Vector;
					PartsAlignmentInfo alignmentInfo2 = Movement.GetPartsAlignmentInfo(BasePoint, reversedVector, item3.Vector);
					if (alignmentInfo2.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo2.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				if (item3.ConnectEnd)
				{
					if (item3.Vector.ComponentsOfVector(line.Vector) < 0.0)
					{
						item3.Vector = -line.Vector;
					}
					else
					{
						item3.Vector = line.Vector;
					}
					PartsAlignmentInfo alignmentInfo3 = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item3.Vector);
					if (alignmentInfo3.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo3.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			// X shapes require items 3 and 4. Item 3 pairs with item 1 or with item 2 reversed,
			// and item 4 pairs reversed with item 1.
			if (partsShapeType.StartsWith("X"))
			{
				ChainedItem item3 = GetChainedItem(3);
				ChainedItem item4 = GetChainedItem(4);
				if (item3 != null && item4 != null)
				{
					if (item1.ConnectEnd)
					{
						if (item1.Vector.ComponentsOfVector(line.Vector) < 0.0)
						{
							item1.Vector = -line.Vector;
						}
						else
						{
							item1.Vector = line.Vector;
						}
						PartsAlignmentInfo alignmentInfo = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item3.Vector);
						if (alignmentInfo.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					if (item2.ConnectEnd)
					{
						if (item2.Vector.ComponentsOfVector(line.Vector) < 0.0)
						{
							item2.Vector = -line.Vector;
						}
						else
						{
							item2.Vector = line.Vector;
						}
						Point reversedVector = -item2.Vector;
						PartsAlignmentInfo alignmentInfo2 = Movement.GetPartsAlignmentInfo(BasePoint, reversedVector, item3.Vector);
						if (alignmentInfo2.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo2.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					if (item3.ConnectEnd)
					{
						if (item3.Vector.ComponentsOfVector(line.Vector) < 0.0)
						{
							item3.Vector = -line.Vector;
						}
						else
						{
							item3.Vector = line.Vector;
						}
						PartsAlignmentInfo alignmentInfo3 = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, item3.Vector);
						if (alignmentInfo3.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo3.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					if (item4.ConnectEnd)
					{
						if (item4.Vector.ComponentsOfVector(line.Vector) < 0.0)
						{
							item4.Vector = -line.Vector;
						}
						else
						{
							item4.Vector = line.Vector;
						}
						Point reversedVector2 = -item4.Vector;
						PartsAlignmentInfo alignmentInfo4 = Movement.GetPartsAlignmentInfo(BasePoint, item1.Vector, reversedVector2);
						if (alignmentInfo4.Normal.IsSameDirection(base.PartsAlignmentInfo.Normal) && alignmentInfo4.Vector.IsSameDirection(base.PartsAlignmentInfo.Vector))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					return false;
				}
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Purposes must match only when both entities enable the purpose property and both have a
	/// nonzero ContainerID. The other's PurposeID is first mapped through replacedInfo when the
	/// dictionary has an entry for it. In every other case the check passes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool CanContainerConnectedEntity_Purpose(FacilityEntity facilityEntity, ReplacedInformation replacedInfo)
	{
		if (EnablePropertyPurpose && facilityEntity.EnablePropertyPurpose)
		{
			if (ContainerID != 0 && facilityEntity.ContainerID != 0)
			{
				uint purposeID = facilityEntity.PurposeID;
				if (replacedInfo != null && replacedInfo.Dictionary.ContainsKey(purposeID))
				{
					purposeID = replacedInfo.Dictionary[purposeID];
				}
				return PurposeID == purposeID;
			}
			GC.KeepAlive(this);
			return true;
		}
		GC.KeepAlive(this);
		return true;
	}

	/// <summary>
	/// Follows the same pattern for parts-subset IDs, and is skipped entirely when either side is a
	/// junction.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool CanContainerConnectedEntity_PartsSubSet(FacilityEntity facilityEntity, ReplacedInformation replacedInfo)
	{
		if (!IsJunction() && !facilityEntity.IsJunction())
		{
			if (ContainerID != 0 && facilityEntity.ContainerID != 0)
			{
				uint partsSubSetID = facilityEntity.GetPartsSubSetID();
				if (replacedInfo != null && replacedInfo.Dictionary.ContainsKey(partsSubSetID))
				{
					partsSubSetID = replacedInfo.Dictionary[partsSubSetID];
				}
				if (GetPartsSubSetID() == partsSubSetID)
				{
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}
		GC.KeepAlive(this);
		return true;
	}
}
