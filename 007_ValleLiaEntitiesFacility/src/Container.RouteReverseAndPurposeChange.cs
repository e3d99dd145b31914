/*
 * Implements route edits on the container's node tree: reversing a route, raising child nodes,
 * splitting an elbow into two "L-45" pieces, reconciling purpose IDs, moving a diffuser-to-box
 * chain onto a layer, and lining up an edge node before a pop-in. The geometry edits change nodes
 * and then rebuild parts with CreateParts(0U, null). The purpose and layer edits call Backup
 * before most node PurposeID writes and do not rebuild parts. Pop-in takes two calls:
 * BeforPopInContainer works out a vertical move vector through its ref parameter, and
 * MovePopInContainer applies that vector to the edge entities and the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        #region ルート反転
        /// <summary>
        /// Returns false if the entity is not a FacilityEntity, has no container node, its movement
        /// can follow, or no branch-side end node exists. Otherwise it backs up, reverses parent
        /// links starting from the branch-side end node, re-flags wedges of nodes marked
        /// RemakeUnconditional, rebuilds parts and returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReverseRoute(DbEntity entity)
		{
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
			{
                return false;
			}
            ContainerNode node = facilityEntity.GetContainerNode();
            if (node != null)
			{
                // Reversal goes ahead only when the node cannot follow; a following node falls
                // through to the false return at the end.
                if (!node.Movement.CanFollow())
				{
                    ContainerNode node2 = node.FindEndNodeOfBranchSide();
                    if (node2 == null)
					{
                        GC.KeepAlive(this);
                        return false;
					}
                    Backup();
                    // Reversal starts at the branch-side end node with a null argument, and the
                    // node set walked below comes from that same end node.
                    node2.RecursionReverseRouteOfParent(null);
                    foreach (ContainerNode current in node2.GetAllNodes())
					{
                        // Nodes with ID 0U are skipped. For each node left that is flagged
                        // RemakeUnconditional, its wedge list is chained and given the same flag
                        // before the node's own chained items are set.
                        if (current.ID != 0U && current.IsOnRemakeUnconditional())
						{
                            List<ContainerNode> wedgeList = this.GetWedgeList(current);
                            this.SetWorkChainedItems(wedgeList);
                            this.SetRemakeFlag(wedgeList, ContainerNode.WorkFlag.RemakeUnconditional);
                            this.SetWorkChainedItems(current);
						}
					}
                    // Parts are rebuilt once, after every flag is set, so that all re-flagged
                    // wedges are remade together.
                    this.CreateParts(0U, null);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        #endregion
        #region 高さ調整
        /// <summary>
        /// Tilts the child nodes relative to beforeNode by the given height and rebuilds parts;
        /// this method itself makes no Backup call.
        /// </summary>
        public void AdjustHeightChild(ContainerNode node, ContainerNode beforeNode, double height)
		{
            this.TiltNodesChild(node, beforeNode, height);
            this.CreateParts(0U, null);
        }
        #endregion
        #region 曲がり分割
        /// <summary>
        /// Looks up the "L-45" part for the elbow's chained items, packing and command state. If
        /// the subset or the parts item is missing, it returns without touching any node.
        /// </summary>
        public void DivideElbow(FacilityEntity elbow)
		{
            PartsSubSet partsSubSet = elbow.GetPartsSubSet();
            if (partsSubSet == null)
			{
                GC.KeepAlive(this);
                return;
			}
            string part = "L-45";
            bool flag = false;
            PartsID partsID = partsSubSet.Find(part, elbow.ChainedItems, 1, this.IsUsePacking(elbow.PurposeID), this.IsDoubleChangeCommand(), ref flag);
            PartsItem Parts = base.Database.CachePartsSheets.GetPartsItem(partsID);
            if (Parts == null)
			{
                GC.KeepAlive(this);
                return;
			}
            // The first connection-port point and direction are read from the part's "接続口座標①" and
            // "接続口ベクトル①" properties.
            Point 接続口座標 = Point.Parse(Parts.GetPropertyValue("接続口座標①"));
            Point 接続口ベクトル = Point.Parse(Parts.GetPropertyValue("接続口ベクトル①"));
            Point a = Point.Empty;
            Point b = 接続口座標 + 接続口ベクトル;
            // v is the projection of the origin a onto the line through the port along its vector,
            // so v2 is the port's offset along that line. For example, a port at (100,0,0) with
            // vector (1,0,0) gives v = (0,0,0), v2 = (100,0,0) and length 100.
            Point v = Line.Project(接続口座標, b, a);
            Point v2 = 接続口座標 - v;
            // That length is multiplied by √2, so the example above gives val ≈ 141.42.
            double val = v2.Length() * 1.4142135623730951;
            ContainerNode containerNode = elbow.GetContainerNode();
            ContainerNode nodeA = containerNode.Parent;
            // The split point oP lies val along chained item 1's vector from that item's center
            // point, and the elbow's parent segment is divided there into a new node.
            Point v3 = elbow.get_ChainedItem(1).Vector * val;
            Point oP = elbow.get_ChainedItem(1).CenterPoint + v3;
            ContainerNode containerNode2 = this.DivideNode(nodeA, oP);
            // The parent side is rotated 45.0 about the elbow normal around oP. The origin points
            // of the elbow node and the new node are then re-derived from the moved geometry.
            Matrix matrix = Matrix.RotationV(elbow.Normal, 45.0);
            this.RotateNode(containerNode.Parent, oP, matrix);
            this.ReplaceOrignPoint(containerNode);
            this.ReplaceOrignPoint(containerNode2);
            // The elbow, its parent and the new node, together with the nodes around each, are
            // flagged Remake so that CreateParts rebuilds them all.
            containerNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);
            containerNode.Parent.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);
            containerNode2.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Remake);
            this.CreateParts(0U, null);
        }
        #endregion
        #region 用途切替
        /// <summary>
        /// For each entity that has a node, this syncs purposes to the route. A route node pushes
        /// its PurposeID to nearby main nodes. Any other node pulls the purpose of its first route
        /// node, or falls back to GetValidPurposeID.
        /// </summary>
        public void AdjustmentPurposeChangeContainer(DbEntities entities)
		{
            foreach (DbEntity current in entities.Values)
			{
                ContainerNode node = this.GetNode(current.ID);
                if (node != null)
				{
                    if (node.Movement.IsRoute())
					{
                        ContainerNode nodeA = node.GetMainNodeOfParentSide();
                        // At most two neighbours are visited: the parent-side main node when i = 0
                        // and the branch-side main node when i = 1. A null parent-side node breaks
                        // the loop, so the branch side is then not visited either.
                        for (int i = 0; i < 2; i++)
						{
                            if (nodeA == null)
							{
                                break;
							}
                            FacilityEntity facilityEntity = this.FindFacilityEntity(nodeA.ID);
                            // Only plain fittings take the route's purpose, on both the entity and
                            // the node: they must not be machines and must not be on the upper
                            // purpose layer.
                            if (facilityEntity != null && !facilityEntity.IsMachine() && !facilityEntity.IsUpPurposeLayer())
							{
                                facilityEntity.PurposeID = node.PurposeID;
                                this.Backup();
                                nodeA.PurposeID = node.PurposeID;
                            }
                            else if ((facilityEntity != null && !facilityEntity.IsUpPurposeLayer()) || nodeA.ID == 0U)
							{
                                this.Backup();
                                nodeA.PurposeID = nodeA.GetValidPurposeID();
                            }
                            nodeA = node.GetMainNodeOfBranchSide();
                        }
                    }
                    else
					{
                        // A non-route node that is a plain fitting copies the purpose of route
                        // node 0; if it has no route node, the entity is skipped.
                        FacilityEntity facilityEntity2 = this.FindFacilityEntity(node.ID);
                        if (facilityEntity2 != null && !facilityEntity2.IsMachine() && !facilityEntity2.IsUpPurposeLayer())
						{
                            ContainerNode routeNode = node.GetRouteNode(0);
                            if (routeNode == null)
							{
                                continue;
							}
                            facilityEntity2.PurposeID = routeNode.PurposeID;
                            this.Backup();
                            node.PurposeID = routeNode.PurposeID;
                            continue;
                        }
                        // Nodes whose entity is missing or on the upper purpose layer are left
                        // alone unless their ID is 0U. Every case that gets past this point resets
                        // to GetValidPurposeID.
                        if ((facilityEntity2 == null || facilityEntity2.IsUpPurposeLayer()) && node.ID != 0U)
						{
                            continue;
						}
                        this.Backup();
                        node.PurposeID = node.GetValidPurposeID();
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// removeEntities is replaced with a new collection, so the caller receives only the
        /// entries added here. Nothing happens unless the layer exists, this container has no
        /// purpose for it, the container is diffuser-to-box only, and a non-duct purpose exists.
        /// </summary>
        public void ExceptionallyLayerChangeDuctEntities(DbEntities entities, uint layerID, ref DbEntities removeEntities)
		{
            removeEntities = new DbEntities();
            FacilityEntity item = null;
            FacilityEntity item2 = null;
            FacilityEntity item3 = null;
            Layer layer = base.Database.Layers.FindLayer(layerID);
            if (layer == null)
			{
                GC.KeepAlive(this);
            }
            else
			{
                if (this.FindPurpose(layer.PurposeID) == null)
				{
                    ContainerNodeCollection allNodes = this.GetAllNodes();
                    item = null;
                    item2 = null;
                    item3 = null;
                    // The check fills item, item2 and item3 by reference; the code below reads
                    // item, then item2, then item3.
                    if (this.IsDiffuserToBoxOnlyContainer(allNodes, ref item, ref item2, ref item3))
					{
                        Purpose purpose = this.FindNonDuctPurpose();
                        if (purpose != null)
						{
                            // item is moved to the layer and the non-duct purpose only when it is
                            // among the given entities and has a node.
                            if (entities.Contains(item.ID))
							{
                                ContainerNode node = this.GetNode(item.ID);
                                if (node != null)
								{
                                    removeEntities.Add(item);
                                    item.LayerID = layerID;
                                    item.PurposeID = purpose.ID;
                                    this.Backup();
                                    node.PurposeID = purpose.ID;
                                }
                            }
                            if (entities.Contains(item2.ID))
							{
                                ContainerNode node = this.GetNode(item2.ID);
                                if (node != null)
								{
                                    removeEntities.Add(item2);
                                    item2.LayerID = layerID;
                                    item2.PurposeID = purpose.ID;
                                    this.Backup();
                                    node.PurposeID = purpose.ID;
                                    // Each single line of item2's node is taken from the given
                                    // entities, and then also added to removeEntities, or else
                                    // found in the container. In both cases it gets the layer and
                                    // purpose.
                                    for (int i = 0; i < node.SingleIDCount; i++)
									{
                                        SingleLine singleLine = null;
                                        if (entities.Contains(node.get_SingleID(i)))
										{
                                            singleLine = (entities[node.get_SingleID(i)] as SingleLine);
                                            if (singleLine != null)
											{
                                                removeEntities.Add(singleLine);
											}
										}
                                        if (singleLine == null)
										{
                                            singleLine = (this.FindEntity(node.get_SingleID(i)) as SingleLine);
                                        }
                                        if (singleLine != null)
										{
                                            singleLine.LayerID = layerID;
                                            singleLine.PurposeID = purpose.ID;
                                        }
                                    }
                                }
                                // item3's purpose, on the entity and the node, follows item2
                                // whenever item2 is among the given entities, but its layer is not
                                // changed here.
                                ContainerNode node2 = this.GetNode(item3.ID);
                                if (node2 != null)
								{
                                    item3.PurposeID = purpose.ID;
                                    node2.PurposeID = purpose.ID;
                                }
                            }
                            // item3 moves to the layer and joins removeEntities only if something
                            // else was already added and item3 itself was given.
                            if (removeEntities.Count > 0 && entities.Contains(item3.ID))
							{
                                removeEntities.Add(item3);
                                item3.LayerID = layerID;
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each entity's node and its FacilityEntity cast are passed as they come; either one can
        /// be null when the lookup or the cast fails.
        /// </summary>
        public void FreeChainedItemVectorSetContainer(DbEntities entities)
		{
            foreach (DbEntity current in entities.Values)
			{
                this.SetFreeChainedItemVector(this.GetNode(current.ID), current as FacilityEntity);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Collects the wedge-branch route entities tied to the given fittings that are not
        /// themselves in the input, with each one added once.
        /// </summary>
        public DbEntities GetWedgeSplitterRouteEntity(DbEntities entities)
		{
            DbEntities dbEntities = new DbEntities();
            foreach (DbEntity current in entities.Values)
			{
                FacilityEntity facilityEntity = current as FacilityEntity;
                if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null)
				{
                    ChainedItem _ChainedItem = facilityEntity.get_ChainedItem(1);
                    ContainerNode node = this.GetNode(facilityEntity.ID);
                    if (node != null && !node.IsShapeT() && node.Parent != null)
					{
                        ContainerNode containerNode = node.Parent.GetMainNode();
                        ContainerNode containerNode2;
                        // When the parent's main node is a wedge, the search moves up to the route
                        // node on its parent side.
                        if (!containerNode.IsWedgeNode())
						{
                            containerNode2 = containerNode;
                        }
                        else
						{
                            containerNode2 = containerNode.GetRouteNodeOfParentSide();
                        }
                        if (containerNode2 != null)
						{
                            // A splitter is looked for only on route nodes that have at least
                            // three branch nodes.
                            if (containerNode2.BranchNodeCount >= 3)
							{
                                ContainerNode wedgeSplitterNode = this.GetWedgeSplitterNode(containerNode2, containerNode, _ChainedItem);
                                if (wedgeSplitterNode != null)
								{
                                    ContainerNode wedgeBranchRouteNode = wedgeSplitterNode.GetWedgeBranchRouteNode();
                                    if (wedgeBranchRouteNode != null)
									{
                                        if (!entities.Contains(wedgeBranchRouteNode.ID))
										{
                                            if (!dbEntities.Contains(wedgeBranchRouteNode.ID))
											{
                                                DbEntity item = base.FindEntity(wedgeBranchRouteNode.ID);
                                                dbEntities.Add(item);
											}
										}
									}
								}
							}
						}
					}
				}
            }
            GC.KeepAlive(this);
            return dbEntities;
        }
        #endregion
        #region ポップイン用
        /// <summary>
        /// Before a pop-in, checks that the route accepts the edge and may snap the edge node onto
        /// it. The vertical offset still needed is returned through beforPopInMoveVector, which
        /// starts out empty, so every false return leaves it empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool BeforPopInContainer(ContainerNode routeNode, ContainerNode edgeNode, Point basePoint, Viewport viewport, DbEntities edgeEntities, ref Point beforPopInMoveVector)
		{
            Point empty = ValleLia.Math.Point.Empty;
            beforPopInMoveVector = empty;
            bool result;
            if (this.IsModuleNodeAndRouteNode(routeNode))
			{
                result = false;
            }
            else
			{
                if (routeNode == null)
				{
                    result = false;
                }
                else
				{
                    Point orignPoint;
                    if (edgeNode == null)
					{
                        orignPoint = basePoint;
                    }
                    else
					{
                        orignPoint = edgeNode.Movement.OrignPoint;
                    }
                    Matrix matrix = Matrix.Identity;
                    Matrix matrix2 = Matrix.Identity;
                    // Views whose base axis is not Z work in view space; a null viewport or a
                    // Z-axis view keeps identity matrices.
                    if (viewport != null)
					{
                        if (viewport.BaseAxis != View.Axis.Z)
						{
                            matrix = viewport.TransformMatrix;
                            matrix2 = viewport.TransformReverseMatrix;
                        }
                    }
                    Point p = default(Point);
                    double onLineInterpolaterByPopIn = this.GetOnLineInterpolaterByPopIn(orignPoint, routeNode, matrix, ref p);
                    // An interpolation value inside [0,1] means the foot point p lies within the
                    // route segment; any other value rejects the pop-in.
                    if (onLineInterpolaterByPopIn >= 0.0 && onLineInterpolaterByPopIn <= 1.0)
					{
                        Point a = p - orignPoint;
                        if (!a.IsNear())
						{
                            Point a2 = a * matrix;
                            if (edgeNode != null)
							{
                                // If the edge's offset has a horizontal part in view space, the
                                // edge node is moved. A vertical line through p is crossed with
                                // route node 0's upper vector line; the result must be a single
                                // point (S near E) and route node 0 must not be a module node.
                                if (!ValleLia.Math.Calc.IsNearZero(a2.LengthXY()))
								{
                                    ContainerNode routeNode2 = edgeNode.GetRouteNode(0);
                                    if (routeNode2 == null)
									{
                                        GC.KeepAlive(this);
                                        result = false;
                                        return result;
									}
                                    ValleLia.Math.Line a3 = default(ValleLia.Math.Line);
                                    Point b = ValleLia.Math.Point.ZVector * matrix2;
                                    Point b2 = p + b;
                                    Line upperVectorLine = routeNode2.Movement.GetUpperVectorLine();
                                    if (!upperVectorLine.GetCrossPoint(p, b2, ref a3))
									{
                                        result = false;
                                        return result;
									}
                                    if (!a3.S.IsNear(a3.E) || this.IsModuleNode(routeNode2))
									{
                                        GC.KeepAlive(this);
                                        result = false;
                                        return result;
                                    }
                                    this.Backup();
                                    Point orignPoint2 = edgeNode.Movement.OrignPoint;
                                    Point v = a3.E - orignPoint2;
                                    // The edge moves to the crossing point and is trimmed, and
                                    // then the offset is measured again from its new origin.
                                    this.MoveNode(edgeNode, v);
                                    this.TrimNode(edgeNode);
                                    Point orignPoint3 = edgeNode.Movement.OrignPoint;
                                    a = p - orignPoint3;
                                    a2 = a * matrix;
                                }
                            }
                            // Only the view-space Z part is kept, so a2 = (3,4,5) becomes (0,0,5).
                            // It is mapped back with the reverse matrix and returned only when
                            // edgeEntities is not null.
                            Point zVector = a2;
                            zVector.X = 0.0;
                            zVector.Y = 0.0;
                            if (!zVector.IsNear() && edgeEntities != null)
							{
                                zVector = zVector * matrix2;
                                beforPopInMoveVector = zVector;
                            }
                        }
                        // True is returned even when no move vector was produced, for example when
                        // p already equals the origin point.
                        GC.KeepAlive(this);
                        result = true;
                    }
                    else
					{
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A near-zero vector changes nothing. Otherwise each non-deleted IMove edge entity moves
        /// and then the container moves; nothing moves when edgeEntities is null.
        /// </summary>
        public void MovePopInContainer(DbEntities edgeEntities, Point beforPopInMoveVector)
		{
            if (beforPopInMoveVector.IsNear())
			{
                GC.KeepAlive(this);
            }
            else
			{
                MoveArg moveArg = new MoveArg();
                moveArg.MoveVector = beforPopInMoveVector;
                if (edgeEntities != null)
				{
                    foreach (DbEntity dbEntity in edgeEntities.Values)
					{
                        if (!dbEntity.IsStatusDelete)
						{
                            IMove move = dbEntity as IMove;
                            if (move != null)
							{
                                move.Move(moveArg);
                            }
                        }
                    }
                    this.Move(moveArg);
                }
            }
        }
        #endregion
	}
}
