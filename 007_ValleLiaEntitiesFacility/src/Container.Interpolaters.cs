/*
 * Helpers on the node-and-route model of a pipe or duct container. They resolve each ContainerNode
 * to the FacilityEntity behind it and read that entity's port items, sizes and settings. The
 * largest one, GetMarkInterpolater, scans a node list across one route to find a start end and an
 * end end, then computes a scale rate so single-line marks at both ends fit the route's length.
 * Other helpers compute duct cut lengths, route end lines, tilt and height offsets, minimum move
 * vectors and module data. Several overloads funnel into one worker, and the pop-in interpolators
 * project a point onto a route and then test it against the route line.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管用ノード・パス
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        /// <summary>
        /// Returns the factor by which end marks must shrink to fit along the route, or 1.0 when no
        /// shrink is needed or the ends cannot be resolved. Main nodes met before the first route
        /// node fill the start side. Once a route node is passed, every later main node reads the
        /// list's last node as the end side. The end-side reads stop at the first end that is drawn
        /// double or at real size.
        /// </summary>
        private Double GetMarkInterpolater(List<ContainerNode> nodes, IDrawingSurface drawingSurface)
        {
            Double interpolater = 1.0;
            // A list of fewer than three nodes yields 1.0 without scanning.
            if (nodes != null && nodes.Count < 3)
            {
                GC.KeepAlive(this);
                return 1.0;
            }
            // Loop state: the *Found flags record which sides were resolved, *Length and *MinRate
            // hold each side's mark length and lower bound, and gapRate/gapLength are shared by
            // both sides, so the last value written wins in the final formula.
            Int32 nodeCount = 0;
            Boolean startPointFound = false;
            Boolean endPointFound = false;
            Boolean startFound = false;
            Boolean endFound = false;
            Boolean markPointFixed = false;
            ChainedItem chainedItem = null;
            Double startLength = 0.0;
            Double endLength = 0.0;
            Double gapRate = 1.0;
            Double gapLength = 0.0;
            Double startMinRate = 1.0;
            Double endMinRate = 1.0;
            Boolean passedRoute = false;
            Double offsetLength = 0.0;
            Double shortenLength = 0.0;
            Point startPoint = new Point();
            Point endPoint = new Point();
            Point routeVector = new Point();
            ContainerNode routeNode = null;
            if (0 < nodes.Count)
            {
                do
                {
                    if (!nodes[nodeCount].Movement.IsRoute() && nodes[nodeCount].IsMainNode())
                    {
                        Int32 mainIndex = nodeCount;
                        Int32 nextIndex = nodeCount + 1;
                        // After the route, the end side is always the last node and the node
                        // before it, whatever nodeCount is.
                        if (passedRoute)
                        {
                            mainIndex = nodes.Count - 1;
                            nextIndex = nodes.Count - 2;
                        }
                        // Leaving the loop here happens only on the start side, where endFound is
                        // still false, so the method returns 1.0.
                        if (nextIndex < 0 || nodes.Count - 1 < nextIndex)
                        {
                            break;
                        }
                        // The origin point is only a fallback; the entity's mark point, a port
                        // point or a wedge cross point replaces it below.
                        Point head = nodes[mainIndex].Movement.OrignPoint;
                        Boolean isSinglePoint = false;
                        Boolean isRealSingle = false;
                        Double singleLength = 0.0;
                        Double minRate = 1.0;
                        FacilityEntity fent = FindEntity(nodes[mainIndex].ID) as FacilityEntity;
                        if (fent != null)
                        {
                            head = fent.MarkPoint;
                            Int16 portNo = (Int16)nodes[mainIndex].GetPortNo(nodes[nextIndex]);
                            isSinglePoint = fent.canSingleDepiction(drawingSurface);
                            // Fixed-part nodes take the head from the chained item of the port
                            // that faces the next node.
                            if (nodes[mainIndex].Movement.CanChangeParts() == false)
                            {
                                if (isSinglePoint && fent.CanSingleChainedItemPoint() == true)
                                {
                                    chainedItem = fent.GetSingleChainedItem(portNo, drawingSurface);
                                }
                                else
                                {
                                    chainedItem = fent.GetChainedItem(portNo);
                                    if (isSinglePoint)
                                    {
                                        if (!(chainedItem is null))
                                        {
                                            // For a single-drawn, non-real-size entity that shows
                                            // its mark, the port item's Point is rewritten in
                                            // place. The new point is the entity base point
                                            // projected onto the item plus the item vector times
                                            // the single length; e.g. a length of 3 along (1,0,0)
                                            // adds (3,0,0).
                                            if (!fent.IsRealSizeSingle(drawingSurface))
                                            {
                                                if (fent.IsShowSingleMark())
                                                {
                                                    Double num = fent.GetSingleLength(chainedItem.SingleLength, drawingSurface);
                                                    Point v1 = chainedItem.Vector * num;
                                                    Point v = fent.BasePoint;
                                                    Point v2 = chainedItem.Project(v) + v1;
                                                    chainedItem.Point = v2;
                                                }
                                            }
                                        }
                                    }
                                }
                                if ((!(chainedItem is null)))
                                {
                                    head = chainedItem.Point;
                                }
                            }
                            else
                            {
                                isRealSingle = fent.IsRealSizeSingle(drawingSurface);
                                ContainerNode parentRouteNode = nodes[mainIndex].GetWedgeParentRouteNode();
                                ContainerNode branchRouteNode = nodes[mainIndex].GetWedgeBranchRouteNode();
                                // Wedge node with both route neighbours and a single-drawn parent:
                                // the head is the cross point and gapRate is zeroed, so no gap
                                // enters the final sum.
                                if (isSinglePoint && !(parentRouteNode is null) && !(branchRouteNode is null))
                                {
                                    FacilityEntity parentEntity = FindEntity(parentRouteNode.ID) as FacilityEntity;
                                    if (!(parentEntity is null) && parentEntity.canSingleDepiction(drawingSurface))
                                    {
                                        head = nodes[mainIndex].GetWedgeCrossPoint();  //クロスのときは接続ポートのポイントは使えない
                                        gapRate = 0.0;
                                        minRate = SingleLineSetting.GetMinRate(fent.GetSymbolScaleKey());
                                        FacilityEntity branchEntity = FindEntity(branchRouteNode.ID) as FacilityEntity; //先端ダクト
                                        if ((!(branchEntity is null)) && branchEntity.IsDuct() && !branchEntity.IsFlexibleDuct())
                                        {
                                            singleLength = branchEntity.GetSingleLength(2.0, drawingSurface);
                                        }
                                    }
                                }
                                else if (isSinglePoint && !isRealSingle)
                                {
                                    if (!fent.IsShowSingleMark())
                                    {
                                        break;
                                    }
                                    minRate = SingleLineSetting.GetMinRate(fent.GetSymbolScaleKey());
                                    // On the end side, GetMarkPoint may move the head. When it
                                    // reports the point as fixed, minRate becomes 1.0, so this end
                                    // is never shrunk.
                                    if (passedRoute)
                                    {
                                        head = GetMarkPoint(fent, nodes[mainIndex], drawingSurface, head, ref markPointFixed);
                                        if (markPointFixed)
                                        {
                                            minRate = 1.0;
                                        }
                                    }
                                    if (fent.get_SingleHide(drawingSurface.ViewportID) == true)
                                    {
                                        break;
                                    }
                                    // The notch offset of 0.7 is passed to GetSingleMoveVector
                                    // only when the next node is a notch whose entity is a flange
                                    // that shows its mark.
                                    Double notchOffset = 0.0;
                                    if (nodes[nextIndex].Movement.IsNotch())
                                    {
                                        FacilityEntity notchEntity = FindFacilityEntity(nodes[nextIndex]);
                                        if (!(notchEntity is null) && notchEntity.IsFlange() && notchEntity.IsShowSingleMark())
                                        {
                                            notchOffset = 0.7;
                                        }
                                    }
                                    // A pipe bend outside single radius mode uses its port's
                                    // single length and a minRate of 1.0, which keeps it at full
                                    // length.
                                    PipeBend pipeBend = fent as PipeBend;
                                    if (!(pipeBend is null) && pipeBend.SingleRadiusMode == false)
                                    {
                                        singleLength = fent.GetSingleLength(portNo, drawingSurface);
                                        minRate = 1.0;
                                    }
                                    else
                                    {
                                        // Otherwise the length is that of the single move vector.
                                        // A vertical symbol offset shifts the head by
                                        // offsetVector*offsetLength and cuts shortenLength from
                                        // the length; e.g. 5 - 1 = 4.
                                        Point singleMoveVector = fent.GetSingleMoveVector(portNo, notchOffset, drawingSurface);
                                        singleLength = singleMoveVector.Length();
                                        Point offsetVector = new Point();
                                        GetVerticalSymbolOffsetLength(nodes[mainIndex].Movement.ShapeType, nodes[mainIndex], fent, drawingSurface, ref offsetLength, ref shortenLength, ref offsetVector);
                                        if (offsetVector.IsEmpty() == false)
                                        {
                                            Point offset = offsetVector * offsetLength;
                                            head.op_AdditionAssignment(offset);
                                            singleLength = singleLength - shortenLength;
                                        }
                                    }
                                    // A node that cannot turn gets a gap of 0.7. A turnable duct
                                    // zeroes gapRate, which cancels any gap in the formula.
                                    if (nodes[mainIndex].Movement.CanTurn() == false)
                                    {
                                        gapLength = 0.7;
                                    }
                                    if (fent.IsDuct() && nodes[mainIndex].Movement.CanTurn())
                                    {
                                        gapRate = 0.0;
                                    }
                                }
                                else
                                {
                                    // Real-size or double drawing: the head is simply the port
                                    // item's point.
                                    if (isSinglePoint && fent.get_SingleHide(drawingSurface.ViewportID) == true)
                                    {
                                        break;
                                    }
                                    ChainedItem item = fent.get_ChainedItem(portNo);
                                    if (item != null)
                                    {
                                        head = item.Point;
                                    }
                                    if (fent.IsDuct() && nodes[mainIndex].Movement.CanTurn())
                                    {
                                        gapRate = 0.0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A node without its own entity can still be a wedge. fent is replaced
                            // by the branch entity, so a non-null fent below still marks this side
                            // as found.
                            ContainerNode parentRouteNode = nodes[mainIndex].GetWedgeParentRouteNode();
                            ContainerNode branchRouteNode = nodes[mainIndex].GetWedgeBranchRouteNode();
                            if (!(parentRouteNode is null) && !(branchRouteNode is null))
                            {
                                FacilityEntity parentEntity = FindEntity(parentRouteNode.ID) as FacilityEntity;
                                fent = FindEntity(branchRouteNode.ID) as FacilityEntity;
                                if (!(parentEntity is null) && !(fent is null))
                                {
                                    isSinglePoint = parentEntity.canSingleDepiction(drawingSurface);
                                    if (isSinglePoint)
                                    {
                                        head = nodes[mainIndex].GetWedgeCrossPoint();  //クロスのときは接続ポートのポイントは使えない
                                        gapRate = 0.0;
                                        minRate = SingleLineSetting.GetMinRate(fent.GetSymbolScaleKey());
                                        if (fent.IsDuct() && !fent.IsFlexibleDuct())
                                        {
                                            singleLength = fent.GetSingleLength(2.0, drawingSurface);
                                        }
                                    }
                                }
                            }
                        }
                        if (passedRoute == false)
                        {
                            // Only the first node with an entity sets the start length and
                            // minRate. startPoint, however, keeps moving to each later
                            // double-drawn node; a single-drawn node sets it only if none was set
                            // yet.
                            if (startFound == false)
                            {
                                startFound = fent != null ? true : false;
                                startMinRate = minRate;
                                startLength = singleLength;
                            }
                            if (startPointFound == false || isSinglePoint == false)
                            {
                                startPoint = head;
                                startPointFound = true;
                            }
                        }
                        else
                        {
                            if (endFound == false)
                            {
                                endFound = fent != null ? true : false;
                                endMinRate = minRate;
                                endLength = singleLength;
                            }
                            endPoint = head;
                            endPointFound = true;
                            // The end search stops at a double-drawn or real-size end; a single
                            // symbol-scale end lets the scan continue.
                            if (isSinglePoint == false || isRealSingle == true)
                            {
                                break;
                            }
                        }
                    }
                    else if (nodes[nodeCount].Movement.IsRoute())
                    {
                        // routeVector is flipped when the preceding node lies on the route's
                        // branch side, so it points from the start side toward the end side.
                        routeNode = nodes[nodeCount];
                        routeVector = routeNode.Movement.Vector;
                        if (routeNode.IsRouteBranchSide(nodes[nodeCount - 1]))
                        {
                            routeVector = -routeVector;
                        }
                        passedRoute = true;
                    }
                    nodeCount = nodeCount + 1;
                } while (nodeCount < nodes.Count);
            }
            Double distance = 0.0;
            // Both points are projected onto the route line, and the distance is negative when the
            // end lies behind the start along routeVector.
            if (routeNode != null)
            {
                startPoint = routeNode.Movement.GetOnLinePoint(startPoint);
                endPoint = routeNode.Movement.GetOnLinePoint(endPoint);
                distance = startPoint.Distance(endPoint);
                Point direction = endPoint - startPoint;
                if (direction.ComponentsOfVector(routeVector) < 0.0)
                {
                    distance = -distance;
                }
            }
            if (startPointFound && endPointFound && startFound && endFound)
            {
                // When both mark lengths are near zero there is nothing to shrink, so 1.0 is
                // returned.
                if (!Calc.IsNearZero(startLength) || !Calc.IsNearZero(endLength))
                {
                    // The gap is divided by TransformScale to match the mark lengths; e.g. 0.7 at
                    // scale 2 gives 0.35.
                    gapLength = gapRate * gapLength / drawingSurface.TransformScale;
                    // Example: distance 6, start 4, end 4, gap 2 gives a rate of 0.6. A distance
                    // of 10 gives 1.0, which leaves the interpolater at 1.0.
                    Double rate = distance / (endLength + startLength + gapLength);
                    if (rate < 1.0)
                    {
                        interpolater = rate;
                    }
                    // The start minimum overrides the result outright; e.g. startMinRate 0.8
                    // against 0.6 returns 0.8.
                    if (startMinRate > interpolater)
                    {
                        GC.KeepAlive(this);
                        return startMinRate;
                    }
                    // When the end minimum is larger, the end keeps endMinRate and the start plus
                    // gap share what is left. Example: (6 - 4*0.8)/(4 + 0) = 0.7. A rate of 1.0 or
                    // more leaves the earlier value in place.
                    if (endMinRate > interpolater)
                    {
                        if (Calc.IsNearZero(gapLength + startLength))
                        {
                            interpolater = endMinRate;
                        }
                        else
                        {
                            rate = (distance - endLength * endMinRate) / (gapLength + startLength);
                            if (rate < 1.0)
                            {
                                interpolater = rate;
                            }
                        }
                    }
                    return interpolater;
                }
            }
            return 1.0;
        }

		/// <summary>
		/// ダクトの最大長を返す
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean GetDuctMaximumLength(FacilityEntity facilityEntity, ref double maxLength)
		{
			if (this.Nodes != null && facilityEntity != null)
			{
				if (facilityEntity.get_ChainedItem(1) != null)
				{
					facilityEntity.get_ChainedItem(1);
				}
				// Resolves the entity's own node by its ID and delegates to the node-based
				// overload.
				Boolean result = this.GetDuctMaximumLength(this.GetNode(((DbEntity)facilityEntity).ID), facilityEntity, ref maxLength);
				GC.KeepAlive(this);
				return result;
			}
			return false;
		}

		/// <summary>
		///	ダクトの最大長を返す
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetDuctMaximumLength(ContainerNode node, FacilityEntity facilityEntity, ref double maxLength)
		{
			// Returns false without touching maxLength when the node is missing or when the node's
			// parts subset has no pipe that supports cut length.
			if (node == null)
			{
				return false;
			}
			// An entity that is missing, or whose ID differs from the node's, is replaced by the
			// entity found from the node.
			if (facilityEntity == null || node.ID != ((DbEntity)facilityEntity).ID)
			{
				facilityEntity = this.FindFacilityEntity(node.ID);
			}
			PartsSubSet partsSubSet = FindPartsSubSet(node.PartsSubSetID);
			if (partsSubSet != null && (partsSubSet.Pipes != null && 0 < partsSubSet.Pipes.Count) && partsSubSet.Pipes[0].IsGetCutLength())
			{
				// First pass with size 0.0 bounds the incoming maxLength. A second pass with port
				// 1's size refines that result when the entity has a port 1 item.
				maxLength = partsSubSet.GetDuctCutLength(0.0, maxLength);
				if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null)
				{
					Double d = maxLength;
					maxLength = partsSubSet.GetDuctCutLength(facilityEntity.get_ChainedItem(1).Size, d);
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overload for callers without an entity; passing a typed null makes the worker look the
		/// entity up from the node.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetDuctMaximumLength(ContainerNode node, ref Double maxLength)
		{
			FacilityEntity facilityEntity = null;
			return this.GetDuctMaximumLength(node, facilityEntity, ref maxLength);
		}

		/// <summary>
		/// ルートの両端から端部ポイントを取り出して小口径寸法描写用の長さを取得する
		/// </summary>
		private Line GetRealLengthLineForModifyOnAxis(ContainerNode routeNode, Boolean isInsertPoint)
		{
			// Starts from the route's own line and replaces each end with the route entity's port
			// item when that side's main node is real and not a cut-length node. Port 1 replaces
			// the start and port 2 the end. isInsertPoint picks InsertPoint over Point. The entity
			// is looked up at most once for both ends.
			Line line = routeNode.Movement.GetLine();
			ContainerNode parentMainNode = routeNode.GetMainNodeOfParentSide();
			ContainerNode branchMainNode = routeNode.GetMainNodeOfBranchSide();
			FacilityEntity fent = null;

            if (parentMainNode != null && parentMainNode.ID != 0U && !Container.IsCutLengthNode(base.Database, parentMainNode))
			{
				fent = this.FindFacilityEntity(routeNode);
				if (fent != null)
				{
					ChainedItem startItem = fent.get_ChainedItem(1);
					if (startItem != null)
					{
						if (isInsertPoint)
						{
							line.S = startItem.InsertPoint;
						}
						else
						{
							line.S = startItem.Point;
						}
					}
				}
			}
			if (branchMainNode != null && branchMainNode.ID != 0U && !Container.IsCutLengthNode(base.Database, branchMainNode))
			{
				if (fent == null)
				{
					fent = this.FindFacilityEntity(routeNode);
				}
				if (fent != null)
				{
					ChainedItem endItem = fent.get_ChainedItem(2);
					if (endItem != null)
					{
						if (isInsertPoint)
						{
							line.E = endItem.InsertPoint;
						}
						else
						{
							line.E = endItem.Point;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return line;
		}

		/// <summary>
		/// 反転フラグを取り出す
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetReversFlagforEntity(ContainerNode node, FacilityEntity facilityEntity)
		{
			// A null entity is resolved from the node; returns false if none exists.
			FacilityEntity entity = facilityEntity;
			if (facilityEntity == null)
			{
				entity = this.FindFacilityEntity(node);
				if (entity == null)
				{
					return false;
				}
			}
			// True only when IsReversDirection gives a value other than 0 or 2, the entity has
			// exactly as many port items as the node has parent plus branch links, and there are
			// fewer than three links or the shape type contains "-90". E.g. result 1 with 2 items
			// and 1+1 links returns true.
			switch (this.IsReversDirection(node, entity, true))
			{
			case 0:
			case 2:
				break;
			default:
				if (entity.ChainedItems.Count == node.ParentNodeCount + node.BranchNodeCount)
				{
					if (node.ParentNodeCount + node.BranchNodeCount < 3 || node.Movement.ShapeType.Contains("-90"))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				break;
			}
			return false;
		}

        /// <summary>
        /// パッキンフォルダのパーツIDを求める
        /// </summary>
        private PartsID GetPackingFolderPartsID(SpotPartsTreeLanguage language, String kilo, Boolean innerPacking, Boolean pureWater, Boolean unionFlange, Boolean cfFlange)
		{
			// Without pure water or union flange, an empty kilo means there is no folder, so null
			// is returned before PartsID is asked.
			if (!pureWater && !unionFlange && string.IsNullOrEmpty(kilo))
			{
				GC.KeepAlive(this);
				return null;
			}
			PartsID result = PartsID.GetPackingFolderPartsID(language, kilo, innerPacking, pureWater, unionFlange, cfFlange);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Height of the base route above the target route, both points taken on the side facing
		/// baseNode; positive when the base is higher. Any null argument gives 0.0.
		/// </summary>
		private Double GetUpDownHeight(ContainerNode baseRouteNode, ContainerNode baseNode, ContainerNode targetRouteNode)
		{
			if (baseRouteNode != null && baseNode != null && targetRouteNode != null)
			{
				Point targetPoint;
				Point basePoint = baseRouteNode.GetRoutePointOfNodeSide(baseNode);
				targetPoint = targetRouteNode.GetRoutePointOfNodeSide(baseNode);
				GC.KeepAlive(this);
				Double height = basePoint.Z - targetPoint.Z;
				return height;
			}
			return 0.0;
		}

		/// <summary>
		/// ルートの末端から始端にみて傾斜を得る。　
		/// 上り勾配がプラス　下り勾配がマイナスで返す
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetRouteTilt(ContainerNode baseRouteNode, ContainerNode baseNode, ref double grade)
		{
			// grade is reset first, so it reads 0.0 whenever false is returned.
			grade = 0.0;
			if (baseRouteNode != null && baseNode != null)
			{
				if (baseRouteNode.Movement.CanTilt())
				{
					Double height;
					Point vector = baseRouteNode.Movement.Vector;
					if (!Calc.IsNearZero(vector.Z))
					{
						Point vector2 = baseRouteNode.Movement.Vector;
						// Grade is rise over horizontal run; e.g. vector (3,4,1) gives 1/5 = 0.2.
						// The sign is flipped when baseNode is on the branch side, so it is
						// measured from that node's end.
						height = vector2.Z;
						grade = height / vector2.LengthXY();
						if (baseRouteNode.IsRouteBranchSide(baseNode))
						{
							grade *= -1.0;
						}
						GC.KeepAlive(this);
						return true;
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			return false;
		}

		/// <summary>
		/// 設定による最大可能な主ルートの長さを求める
		/// </summary>
		private Double GetMaximumMainRouteLength()
		{
			Double maximumLength;
			String category = "StaticSettings.Facility.MaximumMainRouteLength";
			// Read from application settings; 3000.0 is used when the key is absent.
			maximumLength = Application.Settings.GetDouble(category, 3000.0);
			GC.KeepAlive(this);
			return maximumLength;
		}

		/// <summary>
		/// 移動ベクトルが接続エンテイティを最小長以内で移動させた場合に長さを付加して移動できるベクトルを求める
		/// </summary>
		private Point GetMinimumMoveVetor(Point moveVector, ContainerNode node, Viewport viewport)
		{
			// Extends moveVector along its own direction by a lift so the moved entity keeps room.
			// An empty vector, a null node or an unknown entity returns the vector unchanged.
			if (!moveVector.IsEmpty() && node != null)
			{
				FacilityEntity facilityEntity = this.FindFacilityEntity(node);
				if (facilityEntity != null)
				{
					Point lift = new Point(0.0, 0.0, 0.0);
					Double value = 200.0;
					ChainedItem chainedItem = null;
					// Single-drawn in plan mode, except electric entities: the lift is twice the
					// single move length.
					if (viewport != null && facilityEntity.IsSingle(viewport.ID) && Application.PlanMode && !facilityEntity.IsElectric())
					{
						Point singleMoveVector = facilityEntity.GetSingleMoveVector(1, 0.0, viewport);
						lift = moveVector.UnitVector() * singleMoveVector.Length() * 2.0;
					}
					else if (facilityEntity.IsPipeBend())
					{
						if (facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null)
						{
							// A bend whose radius is not fixed lifts by MaxBendLength + 200.0
							// minus half the port width; e.g. "300" with width 100 gives 450.
							// Without that parameter the lift stays zero. A fixed-radius bend
							// lifts by 200.0.
							if (!IsFixBendRadiusParts(facilityEntity.get_ChainedItem(1)))
							{
								String parameter = null;
								if (facilityEntity.GetParameter("MaxBendLength", ref parameter))
								{
									Double bendLength = StringConvert.ToDouble(parameter) + 200.0;
									Double addLength = bendLength - facilityEntity.get_ChainedItem(1).Size.Width * 0.5;
									lift = moveVector.UnitVector() * addLength;
								}
							}
							else
							{
								lift = moveVector.UnitVector() * value;
							}
						}
					}
					else
					{
						// When port 1 has no item or no size, the chained item of the route on
						// port 1's side is used instead.
						chainedItem = facilityEntity.get_ChainedItem(1);
						if (chainedItem == null || chainedItem.Size == null)
						{
							ContainerNode rn = node.GetRouteNodeOfPortNoSide(1);
							if (rn != null)
							{
								chainedItem = this.GetChainedItem(rn);
							}
						}
						if (chainedItem != null)
						{
							Size size = chainedItem.Size;
							if (size != null)
							{
								// Rectangular ducts use the DuctMinimumLength drawing setting.
								// Other sizes use Value1*4 + 200.0; e.g. Value1 50 gives 400,
								// turning (10,0,0) into (410,0,0). With no item found, the default
								// of 200.0 is used.
								if (size.IsRectDuctType())
								{
									String category = "StaticSettings.Facility.DuctMinimumLength";
									value = base.DrawingSettings.GetDouble(category, 200.0);
								}
								else
								{
									value = chainedItem.Size.Value1 * 4.0 + 200.0;
								}
							}
						}
						lift = moveVector.UnitVector() * value;
					}
					moveVector.op_AdditionAssignment(lift);
				}
			}
			GC.KeepAlive(this);
			return moveVector;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetEntityAttribute(ContainerNode node, ref PartsID partsID, ref String shapeType, ref ChainedItems items, ref SettingsProvider ductPartsParameters)
		{
			// All outputs are nulled first, so a false result leaves every one of them null.
			partsID = null;
			shapeType = null;
			items = null;
			ductPartsParameters = null;
			FacilityEntity fent = this.FindFacilityEntity(node);
			if (fent != null && fent.PartsID != null && fent.ChainedItems != null)
			{
				// The port items are cloned before being handed out. DuctJoint supplies its pop-in
				// parameters; any other entity gets a new empty provider.
				items = fent.ChainedItems.Clone();
				partsID = fent.PartsID;
				shapeType = fent.PartsShapeType;
				DuctJoint ductJoint;
				if ((ductJoint = (fent as DuctJoint)) != null)
				{
					ductPartsParameters = ductJoint.GetPopInPartsParameters();
				}
				else
				{
					ductPartsParameters = new SettingsProvider();
				}
				GC.KeepAlive(this);
                return true;
            }
            return false;
        }

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetEntityAttribute(ContainerNode node, ref String fullPath, ref String shapeType, ref ChainedItems items, ref SettingsProvider ductPartsParameters)
		{
			PartsID partsID = null;
			// Same lookup but hands back the parts ID as its FullID string; fullPath is left
			// unchanged on failure.
			if (this.GetEntityAttribute(node, ref partsID, ref shapeType, ref items, ref ductPartsParameters))
			{
				fullPath = partsID.FullID;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetEntityAttribute(ContainerNode node, ref PartsID partsID)
		{
			ChainedItems chainedItems = null;
			SettingsProvider settingsProvider = null;
			String shapeType = null;
			partsID = null;
			// Returns only the parts ID; the other outputs are filled and then dropped.
			Boolean result = this.GetEntityAttribute(node, ref partsID, ref shapeType, ref chainedItems, ref settingsProvider);
			return result;
		}

		/// <summary>
		/// ルート上の補間値を求める。ルート外または端部の機器が部品変更できない場合は -1 を返す
		/// </summary>
		private Double GetOnLineInterpolaterByPopIn(Point edgePoint, ContainerNode routeNode)
		{
			// Returns the parameter of edgePoint along the route line, with 0 at the start and 1
			// at the end, or -1 when the point is off the line within 0.001. An end hit exactly
			// also returns -1 when that end's main node cannot change parts; e.g. a midpoint gives
			// 0.5.
			ContainerNode containerNode = null;
			Line line = routeNode.Movement.GetLine();
			Double number = -1.0;
			Double result;
			if (!Line.IsOnLine(line.S, line.E, edgePoint, 0.001, ref number))
			{
				GC.KeepAlive(this);
				result = -1.0;
			}
			else
			{
				if (number == 0.0)
				{
					containerNode = routeNode.GetMainNodeOfParentSide();
				}
				else if (number == 1.0)
				{
					containerNode = routeNode.GetMainNodeOfBranchSide();
				}
				if (containerNode != null && !containerNode.Movement.CanChangeParts())
				{
					GC.KeepAlive(this);
					result = -1.0;
				}
				else
				{
					result = number;
				}
			}
			return result;
		}

		private Double GetOnLineInterpolaterByPopIn(Point point, ContainerNode routeNode, Matrix viewTransformMatrix, ref Point edgePoint)
		{
			if (routeNode == null)
			{
				return -1.0;
			}
			Line lowerVectorLine = routeNode.Movement.GetLowerVectorLine();
			// edgePoint receives the point snapped onto the route's lower vector line, and that
			// point is then checked by the line-based overload.
			edgePoint = point;
			Point point2 = lowerVectorLine.E * viewTransformMatrix;
			Point point3 = lowerVectorLine.S * viewTransformMatrix;
			Line line = new Line(point3, point2);
			// When the route is seen end-on, its ends coincide in view XY, so the point is
			// projected in 3D instead.
			if (line.S.IsNearXY(line.E))
			{
				Point point4 = lowerVectorLine.Project(point);
				edgePoint = point4;
			}
			else
			{
				Point point5 = edgePoint * viewTransformMatrix;
				// Otherwise the parameter is found in view XY and used to lerp along the 3D line.
				Double progress = line.GetProjectInterpolaterXY(point5);
				Point point6 = lowerVectorLine.Lerp(progress);
				edgePoint = point6;
			}
			GC.KeepAlive(this);
			return this.GetOnLineInterpolaterByPopIn(edgePoint, routeNode);
		}

		private Double GetOnLineInterpolaterByPopIn(Point point, ContainerNode routeNode, Viewport viewport, ref Point edgePoint)
		{
			if (routeNode == null)
			{
				return -1.0;
			}
			Line lowerVectorLine = routeNode.Movement.GetLowerVectorLine();
			edgePoint = point;
			// Same as the matrix overload, using the viewport transform; a null viewport leaves
			// edgePoint as the raw point.
			if (viewport != null)
			{
				Matrix transformMatrix = viewport.TransformMatrix;
				Point point2 = lowerVectorLine.E * transformMatrix;
				Matrix transformMatrix2 = viewport.TransformMatrix;
				Point point3 = lowerVectorLine.S * transformMatrix2;
				Line line = new Line(point3, point2);
				if (line.S.IsNearXY(line.E))
				{
					Point point4 = lowerVectorLine.Project(point);
					edgePoint = point4;
				}
				else
				{
					Matrix transformMatrix3 = viewport.TransformMatrix;
					Point point5 = edgePoint * transformMatrix3;
					Double progress = line.GetProjectInterpolaterXY(point5);
					Point point6 = lowerVectorLine.Lerp(progress);
					edgePoint = point6;
				}
			}
			GC.KeepAlive(this);
			return this.GetOnLineInterpolaterByPopIn(edgePoint, routeNode);
		}

		/// <summary>
		/// エルボP2型作成用ルートかどうかを調べて得る。
		/// </summary>
		private String GetShapeTypeElbow(ContainerNode node)
		{
			String shapeName = "";
			// Only a node with exactly two route links can form an elbow. The shape name is
			// derived from both routes' points and vectors at this node. A name not starting with
			// "L" becomes empty, and a null name passes through.
			if (2 == node.ParentNodeCount + node.BranchNodeCount)
			{
				ContainerNode firstRouteNode = node.GetRouteNode(0);
				ContainerNode secondRouteNode = node.GetRouteNode(1);
				if (firstRouteNode != null && secondRouteNode != null)
				{
					Point upperVector = new Point();
					Point point = node.GetVectorOfRouteNodeSide(secondRouteNode);
					Point point2 = secondRouteNode.GetRoutePointOfNodeSide(node);
					Point vectorOfRouteNodeSide = node.GetVectorOfRouteNodeSide(firstRouteNode);
					shapeName = Movement.GetPartsShapeName2(firstRouteNode.GetRoutePointOfNodeSide(node), vectorOfRouteNodeSide, point2, point, ref upperVector);
					if (shapeName != null && !shapeName.StartsWith("L"))
					{
						shapeName = "";
					}
				}
			}
			GC.KeepAlive(this);
			return shapeName;
		}

		/// <summary>
		/// 分岐・合流を抜けたルートの始点にある機器に続く分岐ダクトを求める
		/// </summary>
		private ChainedItem GetChainedItemDeviateFromRoute(FacilityEntity fentity, List<ContainerNode> nodes)
		{
			ChainedItem chainedItem = null;
			// Takes the port of the first node that faces the second node; the list needs at least
			// two nodes.
			Int16 portNo = (Int16)nodes[0].GetPortNo(nodes[1]);
			chainedItem = fentity.GetChainedItem(portNo);
			if (chainedItem == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			Point routePoint = nodes[nodes.Count - 1].GetRoutePointOfNodeSide(nodes[nodes.Count - 2]);
			// An item sitting on the last route's end point and parallel to that route continues
			// the route rather than leaving it, so null is returned.
			if (chainedItem.Point.IsNear(routePoint))
			{
				Point vector = nodes[nodes.Count - 1].Movement.Vector;
				if (chainedItem.Vector.IsParallel(vector))
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			return chainedItem;
		}

		/// <summary>
		/// 選択したパーツをAPIの情報に使うために配管レイヤの属性にモジュールでの位置情報を登録する
		/// </summary>
		private void SetModuleDataToCommonAttribute(UInt32 id)
		{
			// Does nothing for a null attribute, ID 0, an unknown entity or an entity that is
			// itself a module. Otherwise the entity's module ID and editing module are copied into
			// the common attribute.
			if (this.CommonAttribute != null && id != 0U)
			{
				FacilityEntity facilityEntity = this.FindFacilityEntity(id);
				if (facilityEntity != null)
				{
					if (facilityEntity.IsModule)
					{
						GC.KeepAlive(this);
					}
					else
					{
						this.CommonAttribute.ModuleID = facilityEntity.ModuleID;
						this.CommonAttribute.EditingModule = facilityEntity.EditingModule;
						GC.KeepAlive(this);
					}
				}
			}
		}

		/// <summary>
		/// モジュール内のエンティティを求める（単線は含まない）
		/// </summary>
		private static DbEntities GetDoubleModuleEntities(DbEntity ent)
		{
			DbEntities dbEntities = new DbEntities();
			if (ent != null)
			{
				DbEntities output = ent.GetModuleEntities();
				if (output != null)
				{
					// The entity itself is added to the module's list, then exact SingleLine
					// instances are dropped; subclasses pass because the type test is exact. A
					// null module list yields an empty collection.
					output.Add(ent);
					foreach (DbEntity entity in output)
					{
						if (entity.GetType() != typeof(SingleLine))
						{
							dbEntities.Add(entity);
						}
					}
                }
            }
            return dbEntities;
        }

		/// <summary>
		/// ルート寸法を求める
		/// </summary>
		private Size GetRouteEntitySize(ContainerNode routeNode)
		{
			FacilityEntity fentity = this.FindFacilityEntity(routeNode);
			if (fentity != null)
			{
				if (fentity.Size != null)
				{
					// Returns a new Size filled by Copy rather than the entity's own instance, or
					// null when there is no entity or size.
					Size size = new Size();
					size.Copy(fentity.Size);
					GC.KeepAlive(this);
					return size;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// モジュールのIDをノードに対応したエンテイティから取得する
		/// </summary>
		private UInt32 GetModuleID(ContainerNode node)
		{
			FacilityEntity facilityEntity = this.FindFacilityEntity(node);
			// Zero means no entity was found for the node.
			UInt32 moduleID = 0U;
			if (facilityEntity != null)
			{
				moduleID = facilityEntity.ModuleID;
			}
			GC.KeepAlive(this);
			return moduleID;
		}

		private UInt32 GetModuleBaseEntityMoveVector(FacilityEntity facilityEntity, Int32 heightBase, Double height, ref Point moveVector)
		{
			// Returns the module base entity's ID plus the Z move that brings it to the requested
			// height. Returns 0 with an empty vector for a non-module or a missing base, and also
			// when the height cannot be computed.
			FacilityEntity baseEntity = null;
			Double centerHeight = 0.0;
			Point pointZero = Point.Empty;
			moveVector = pointZero;
			if (facilityEntity == null)
			{
				GC.KeepAlive(this);
				return 0U;
			}
			if (!facilityEntity.IsModule)
			{
				GC.KeepAlive(this);
				return 0U;
			}
			baseEntity = (facilityEntity.GetModuleBaseEntity() as FacilityEntity);
			if (baseEntity == null)
			{
				GC.KeepAlive(this);
				return 0U;
			}
			if (!this.GetHeightByHeightBase(baseEntity, heightBase, height, ref centerHeight))
			{
				return 0U;
			}
			Point basePoint = baseEntity.BasePoint;
			// Only Z changes; e.g. a center height of 1200 with base Z 1000 gives a move of 200.
			moveVector.Z = centerHeight - basePoint.Z;
			UInt32 iD = ((DbEntity)baseEntity).ID;
			GC.KeepAlive(this);
			return iD;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetHeightByHeightBase(FacilityEntity fent, Int32 heightBase, Double height, ref Double centerHeight)
		{
			// Defaults to the given height, which is kept for vertical or non-route entities.
			centerHeight = height;
			if (fent == null)
			{
				return false;
			}
			Point vector = Point.ZVector;
			Point vector2 = fent.Vector;
			if (vector2.IsParallel(vector) || !fent.IsRoute())
			{
				GC.KeepAlive(this);
				return true;
			}
			ChainedItem chainedItem = fent.GetChainedItem(1);
			if (chainedItem == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// For a rectangular duct whose normal is perpendicular to Z, the width is the vertical
			// extent, so it replaces the height.
			Double sizeHeight = chainedItem.Size.Height;
			if (chainedItem.Size.IsRectDuctType())
			{
				Point zVector = Point.ZVector;
				Point normal = fent.Normal;
				if (Calc.IsNearZero(normal.ComponentsOfVector(zVector)))
				{
					sizeHeight = chainedItem.Size.Width;
				}
			}
			// Each code maps height to a center height; e.g. height 1000 with size 200 gives 900
			// for code 1, and 875 for code 4 with insulation 25. Codes outside 0 to 5 keep the
			// height and still return true.
			switch (heightBase)
			{
			case 0:
				if (chainedItem.Size.IsRectDuctType())
				{
					centerHeight = sizeHeight * 0.5 + height;
				}
				else
				{
					centerHeight = height;
				}
				break;
			case 1:
				centerHeight = height - sizeHeight * 0.5;
				break;
			case 2:
				centerHeight = height;
				break;
			case 3:
				centerHeight = sizeHeight * 0.5 + height;
				break;
			case 4:
				centerHeight = height - sizeHeight * 0.5 - fent.InsulationThickness;
				break;
			case 5:
				centerHeight = fent.InsulationThickness + (sizeHeight * 0.5 + height);
				break;
			}
			GC.KeepAlive(this);
			return true;
		}

		public Point GetVerticalSymbolOffsetVector(String shapeType, ContainerNode node, FacilityEntity facilityEntity, IDrawingSurface drawingSurface, Double intr)
		{
			Point point = new Point();
			Double offsetLength = 0.0;
			Double shortenLength = 0.0;
			// An empty offset vector is returned unchanged. Otherwise the vector is scaled by
			// offsetLength minus shortenLength*intr; e.g. 3 - 1*0.5 = 2.5.
			this.GetVerticalSymbolOffsetLength(shapeType, node, facilityEntity, drawingSurface, ref offsetLength, ref shortenLength, ref point);
			if (point.IsEmpty())
			{
				GC.KeepAlive(this);
				return point;
			}
			Point offset = point * (offsetLength - shortenLength * intr);
			GC.KeepAlive(this);
			return offset;
		}
	}
}
