/*
 * Builds and maintains the connection-port items (ChainedItem) of a facility entity from its parts
 * definition, and derives geometry from them. CreateChainedItem backs up link data and optionally
 * empties the shared `items` collection. It then builds one item per port of the local parts item:
 * geometry from the parameter values, a signed length along the port vector, a per-port single
 * length and the alignment revision, with CheckLink run last. ParametricMoveChainedItems
 * recomputes the existing items in place, and the Move/Revise methods pass straight through to the
 * collection. The GetHLStraightNodeVector/GetHLStraightNodeIDs pair walks container nodes
 * recursively to collect the IDs of entities joined in a straight run, keeping a second list for
 * nodes reached past a wedge. The remaining members read `items` or nearby entities: hide areas
 * per viewport, settings values, connected electric wires, an adjacent diffuser, and corner and
 * edge points of a port's rectangular section.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using ValleLia.Entities;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity,
        IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, 
        IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard,
        ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Rebuilds the port items from the parts item. The backup runs before the optional clear,
        /// so link data is captured while the old items still exist. Each new item goes through the
        /// same steps in order: copy the port definition, apply parametric geometry, apply the
        /// Joint flange change, read its single length, apply the alignment revision, then store it
        /// with items.Update.
        /// </summary>
        public void CreateChainedItem(bool copyHiddenLines, bool Clear)
        {
            //リンク情報のバックアップ
            this.Backup(copyHiddenLines);

            // With Clear false, existing entries are not removed first, and new items are only
            // merged in through items.Update.
            if (Clear)
            {
                this.items.Clear();
            }

            // Only entities with a non-empty PartsID get ports; the else branch, which the
            // Japanese comment calls pure display, builds nothing and only keeps the object
            // reachable.
            if (this.PartsID != null && !this.PartsID.IsEmpty())
            {
                //■パーツ
                ValleLia.Entities.FacilityItems.ChainedItem item;
                // Two parts items are used: the symbol parts item supplies only the per-port
                // single-length properties below, while the local parts item supplies the port
                // definitions, their geometry and the insulation property.
                PartsItem partsItem = this.GetSymbolPartsItem();
                PartsItem partsItemLocal = this.GetPartsItem();

                if (partsItemLocal != null)
                {
                    // The loop index is zero-based, but GetChainedItemPoint is called with i + 1,
                    // so port numbers in the parts item are one-based.
                    for (int i = 0; i < partsItemLocal.ChainedItems.Count; i++)
                    {
                        item = new ValleLia.Entities.FacilityItems.ChainedItem();
                        item.SetPartsChainedItem(partsItemLocal.ChainedItems[i]);

                        // When there are no parameter values or GetChainedItemPoint returns false,
                        // these defaults are never assigned, and the item keeps the point, normal,
                        // vector and length it received from SetPartsChainedItem.
                        Point point = default(Point);
                        Point normal = default(Point);
                        Point vector = default(Point);

                        // Parametric geometry is applied only when ValueParameter holds at least
                        // one parameter; a null ValueParameter or an empty list skips it.
                        if (this.ValueParameter?.Parameter != null && this.ValueParameter.Parameter.Count > 0)
                        {
                            if (partsItemLocal.GetChainedItemPoint(i + 1, this.ValueParameter, ref point, ref normal, ref vector))
                            {
                                item.Point = point;

                                //法線、局所X方向ベクトルの処理
                                item.Normal = normal;
                                item.Vector = vector;

                                //直線部設備では接続口はBasePointに対して左右プラスマイナス、[ｘ=0.0]になるケースが多い

                                if (this is Machine)
                                {
                                    // Machine ports always get Length 0, whatever their position.
                                    item.Length = 0.0;
                                }
                                else
                                {
                                    // For other entities, the port point is projected onto the
                                    // line that runs from Point.Empty along the port Vector, and
                                    // the length of the projected point becomes Length. The sign
                                    // then comes from the port point's component along Vector, so
                                    // a port lying against the vector direction is stored
                                    // negative, for example a projected length of 250 becomes
                                    // -250.
                                    Point end = Point.Empty + item.Vector;
                                    Point projected = Line.Project(Point.Empty, end, item.Point);
                                    item.Length = projected.Length();
                                    if (item.Point.ComponentsOfVector(item.Vector) < 0.0)
                                    {
                                        item.Length *= -1.0;
                                    }
                                }
                            }
                        }

                        // Joints adjust the item for a loose flange before the single length is
                        // read and the alignment is applied.
                        Joint joint = this as Joint;
                        if (joint != null)
                        {
                            joint.ChangeLooseFlangeItem(item);
                        }

                        if (partsItem != null)
                        {
                            short no = item.No;
                            // Item numbers are limited to 1 through 20 because ChainNumbers is
                            // indexed by no - 1. For example, item 3 reads the property named
                            // SingleLength followed by ChainNumbers[2]. Numbers outside the range,
                            // a missing symbol parts item or an empty property value leave
                            // SingleLength unchanged.
                            if (0 < no && no <= 20)
                            {
                                string name = SingleLength;
                                string newValue = partsItem.GetPropertyValue(name + ChainNumbers[no - 1]);
                                if (!string.IsNullOrEmpty(newValue))
                                {
                                    item.SingleLength = StringConvert.ToDouble(newValue);
                                }
                            }
                        }

                        // The alignment revision is applied last, after all raw geometry is set,
                        // so the stored item is already in aligned form.
                        PartsAlignmentInfo info = this.PartsAlignmentInfo;
                        item.PartsRevise(info);

                        this.items.Update(item);

                    }

                    // The flag is set true only when the property is present and converts to true,
                    // and is otherwise written false, so a value left over from earlier is reset.
                    // With no local parts item the flag is not touched.
                    string insulation = partsItemLocal.GetPropertyValue(Insulation);
                    if (!string.IsNullOrEmpty(insulation) && StringConvert.ToBoolean(insulation))
                    {
                        this.InsulationFlag = true;
                    }
                    else
                    {
                        this.InsulationFlag = false;
                    }
                }

                // CheckLink runs whenever PartsID is non-empty, even when no local parts item was
                // found and no items were built.
                this.CheckLink();
            }
            else
            {
                //■純表示
                GC.KeepAlive(this);
            }

        }

        /// <summary>
        /// Rebuild that always clears the existing items first.
        /// </summary>
        public override void CreateChainedItem(bool copyHiddenLines)
        {
            this.CreateChainedItem(copyHiddenLines, true);
        }

        /// <summary>
        /// Full rebuild with copyHiddenLines false and a clear.
        /// </summary>
        public override void CreateChainedItem()
        {
            this.CreateChainedItem(false);
        }

        /// <summary>
        /// Translates every port item by moveVector, then calls Round(5) on each item's Point. A
        /// null or empty collection does nothing.
        /// </summary>
        public override void MoveChainedItem(Point moveVector)
        {
            if (this.items != null && this.items.Count > 0)
            {
                this.items.Move(moveVector);

                // Rounding runs after the collection-wide move, over every key in the dictionary.
                foreach (short key in this.items.Dictionary.Keys)
                {
                    this.items[key].Point.Round(5);
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Applies the alignment revision to every item through the collection.
        /// </summary>
        public override void ReviseChainedItem(PartsAlignmentInfo info)
        {
            this.items.PartsRevise(info);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes the alignment info to the collection's PartsReRevise for all items.
        /// </summary>
        public override void ReReviseChainedItem(PartsAlignmentInfo info)
        {
            this.items.PartsReRevise(info);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recomputes point, vector and normal of the existing items in place from the current
        /// parameter values; nothing is added or removed. Unlike CreateChainedItem it needs only a
        /// non-null ValueParameter, leaves Machine lengths unchanged, and does not redo the flange
        /// or single-length steps.
        /// </summary>
        public override void ParametricMoveChainedItems()
        {
            ValleLia.Entities.FacilityItems.ChainedItem item;

            PartsItem partsItemLocal = this.GetPartsItem();

            if (partsItemLocal != null)
            {
                if (this.ValueParameter != null)
                {
                    // Item numbers 1 through Count are visited, using the same one-based numbering
                    // as GetChainedItemPoint. A number with no item yields null and is skipped,
                    // and items numbered above Count are not visited: with numbers 1, 2 and 5,
                    // Count is 3 and item 5 is left as it is.
                    for (int i = 1; i <= this.ChainedItems.Count; i++)
                    {
                        item = this.ChainedItems[(short)i];

                        if (item != null)
                        {
                            Point point = default(Point);
                            Point vector = default(Point);
                            Point normal = default(Point);


                            // When the parts item cannot give a point for this number, the item
                            // keeps its previous geometry and is not re-aligned.
                            if (partsItemLocal.GetChainedItemPoint(i, this.ValueParameter, ref point, ref normal, ref vector))
                            {
                                item.Point = point;
                                item.Vector = vector;
                                item.Normal = normal;

                                //直線部設備では接続口はBasePointに対して左右プラスマイナス、[ｘ=0.0]になるケースが多い

                                if (!(this is Machine))
                                {
                                    Point bp;
                                    Point end;
                                    Point projected;

                                    // The origin is projected onto the line through the port point
                                    // along its Vector, and Length is the distance from the port
                                    // point to that foot. For example, point (100, 50, 0) with
                                    // Vector (1, 0, 0) projects the origin to (0, 50, 0), so
                                    // Length is 100. Unlike the creation path, this value is never
                                    // negative.
                                    bp = new Point(0.0, 0.0, 0.0);
                                    //射影点
                                    end = item.Point + item.Vector;
                                    projected = Line.Project(item.Point, end, bp);

                                    //射影距離
                                    item.Length = (item.Point - projected).Length();
                                }

                                // The revision is reapplied because the raw geometry above
                                // replaced the aligned values.
                                PartsAlignmentInfo info = this.PartsAlignmentInfo;
                                item.PartsRevise(info);

                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the single value to 0 only when IsZeroParts holds; otherwise nothing changes.
        /// </summary>
        public override void SetZeroPartsSingle()
        {
            if (this.IsZeroParts())
            {
                this.SetSingle(0);
            }
        }

        /// <summary>
        /// The interference floor is the entity's aggregated base floor name.
        /// </summary>
        public override string GetInterferenceFloor()
        {
            return this.BaseFloorAggregate;
        }

        /// <summary>
        /// Finds the port line where node meets nodeNext. It tries node's own port facing nodeNext
        /// first, then nodeNext's port facing node; each try needs a positive port number and a
        /// non-zero node ID. It returns Line.Empty when both nodes are null or nothing is found.
        /// </summary>
        public Line GetHLStraightNodeVector(ContainerNode node, ContainerNode nodeNext)
        {
            if (node != null && nodeNext != null)
            {
                int no;

                no = node.GetPortNo(nodeNext);

                if (0 < no && node.ID != 0)
                {
                    Line line = this.GetHLStraightNodeVector(node.ID, no);

                    if (!line.IsEmpty)
                    {
                        GC.KeepAlive(this);
                        return line;
                    }
                }

                no = nodeNext.GetPortNo(node);

                if (0 < no && nodeNext.ID != 0)
                {
                    Line line2 = this.GetHLStraightNodeVector(nodeNext.ID, no);

                    if (!line2.IsEmpty)
                    {
                        GC.KeepAlive(this);
                        return line2;
                    }
                }

                // An ID of 0 has no entity to query, so the search moves one node further:
                // nodeNext becomes the first node of the pair, and the node beyond it on the far
                // side from node becomes the second. The recursion continues while zero IDs repeat
                // and ends with Line.Empty once that far node is null.
                if (node.ID == 0 || nodeNext.ID == 0)
                {
                    //配管以外（ダクト、冷媒）でIDが０になる式場同士はつなげる
                    var temp = nodeNext;

                    nodeNext = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);

                    GC.KeepAlive(this);

                    return this.GetHLStraightNodeVector(temp, nodeNext);
                }
            }

            GC.KeepAlive(this);

            return Line.Empty;
        }

        /// <summary>
        /// Looks up the FacilityEntity with this ID and builds a line that starts at the given
        /// port's point and extends 100 times the port Vector. If the entity or port is missing,
        /// the line is returned as default(Line) with no endpoints set.
        /// </summary>
        public Line GetHLStraightNodeVector(uint id, int portno)
        {
            Line line = default(Line);

            //設備を探して
            FacilityEntity entity = this.FindEntity(id) as FacilityEntity;

            if (entity != null)
            {
                //endpointを取得して
                var item = entity.get_ChainedItem((short)portno);

                if (item != null)
                {
                    Point vector;

                    line.S = item.Point;

                    // The factor only sets the extent of the segment; callers use its direction
                    // for parallel tests and project points onto it.
                    vector = item.Vector * 100.0;
                    line.E = item.Point + vector;
                }
            }

            GC.KeepAlive(this);

            return line;
        }

        /// <summary>
        /// Recursive walk from node away from nodeBefore that adds the IDs of straight-connected
        /// nodes to ids. ids also acts as the visited set, so each pass returns early on a node
        /// already collected. Once wedge becomes true, it is passed to every deeper call, so all
        /// later nodes also go into idsWedge. vector is the reference port line taken at the walk's
        /// origin node.
        /// </summary>
        public void GetHLStraightNodeIDs
        (
            bool start,
            bool wedge,
            ref UInt32Collection ids,
            ref UInt32Collection idsWedge,
            Line vector,
            ContainerNode node,
            ContainerNode nodeBefore
        )
        {
            // Only the first call from the public overload (start true) runs this lead-in, which
            // moves node forward before the common steps below.
            if (start)
            {
                // A non-notch route node entered from a node that is neither route nor bend gets
                // special handling. If the node beyond it is a junction whose entity is a poly
                // header or poly-header part, and the route's Pipe has a near-zero port-to-port
                // length, the route's ID is added and the walk jumps onto that junction.
                if
                (
                    node.Movement.IsNotch() == false
                    &&
                    node.IsRoute()
                    &&
                    nodeBefore.IsRoute() == false
                    &&
                    nodeBefore.IsBendNode() == false
                )
                {
                    var nodeNext = node.GetNodeToBranchingNodeOfOtherNodeSide(nodeBefore);

                    if (nodeNext != null && nodeNext.IsJunction())
                    {
                        var entity = this.FindEntity(nodeNext.ID) as FacilityEntity;
                        if (entity != null && (entity.IsPolyHeader() || entity.IsPolyHeaderParts()))
                        {
                            var eto = this.FindEntity(node.ID) as Pipe;
                            if (eto != null && Calc.IsNearZero(eto.LengthChainedItemsByConnectType))
                            {
                                if (node.ID != 0)
                                {
                                    ids.Add(node.ID);
                                }

                                node = nodeNext;
                            }
                        }
                    }
                }
                else
                {
                    // Starting from a non-route node, the walk steps along the chain of non-main,
                    // non-route nodes and collects their IDs until it reaches a main node, a route
                    // node or the end of the chain.
                    if (node.IsRoute() == false)
                    {
                        while (true)
                        {
                            //起点から設備以外のノードまで経路を保存しならが進んでいく

                            if (node.IsMainNode())
                            {
                                break;
                            }

                            var nodeNext = node.GetNodeToBranchingNodeOfOtherNodeSide(nodeBefore);

                            if (nodeNext == null || nodeNext.IsRoute())
                            {
                                break;
                            }

                            // A main node ahead ends the chain. Only when that main node is a
                            // junction is the current node collected and the walk moved onto the
                            // junction; otherwise node stays on the last intermediate node.
                            if (nodeNext.IsMainNode())
                            {
                                if (nodeNext.Movement.IsJunction())
                                {
                                    // A revisit here means this chain was already walked, so the
                                    // whole call ends.
                                    if (ids.Contains(node.ID))
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }

                                    //最後の配管からナチュラルは含めない。
                                    if (node.ID != 0)
                                    {
                                        ids.Add(node.ID);
                                    }

                                    nodeBefore = node;
                                    node = nodeNext;
                                }

                                break;
                            }

                            if (ids.Contains(node.ID))
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            //最後の配管からナチュラルは含めない。
                            if (node.ID != 0)
                            {
                                ids.Add(node.ID);
                            }

                            nodeBefore = node;
                            node = nodeNext;

                            if (nodeNext.IsRoute())
                            {
                                break;
                            }
                        }
                    }
                }
            }


            // nodeWedge is the next node the straight run continues to. A zero-ID node simply
            // passes through to its other side: first branch when entered from the parent,
            // otherwise the parent. A real node continues only when it has at most two neighbours
            // and its movement is straight.
            ContainerNode nodeWedge = null;

            if (node.ID == 0)
            {
                nodeWedge = object.ReferenceEquals(node.Parent, nodeBefore) ? node.get_Branch(0) : node.Parent;
            }
            else
            {
                if((node.ParentNodeCount + node.BranchNodeCount) <= 2 && node.Movement.IsStraight())
                {
                    nodeWedge = node.GetNodeToBranchingNodeOfOtherNodeSide(nodeBefore);
                }
            }

            // With no straight continuation but a valid reference line, the first other neighbour
            // whose port line is parallel to the reference line is chosen. Its port point must
            // also lie on the reference line, tested by projecting it and checking the result is
            // near. The Japanese comment describes this as treating what connects to a tee as the
            // wedge's straight line.
            if (!vector.IsEmpty)
            {
                //threeに繋がる物が楔の直線とみなす為、three以下の物も同列に見る

                if (nodeWedge == null)
                {
                    //孤立楔のの時
                    for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); i++)
                    {
                        var nodeOther = node.get_Node(i);

                        if (object.ReferenceEquals(nodeOther, nodeBefore) == false)
                        {
                            var to = this.GetHLStraightNodeVector(node, nodeOther);

                            if (!to.IsEmpty)
                            {
                                var tov = to.Vector;
                                if (vector.Vector.IsParallel(tov))
                                {
                                    var projected = vector.Project(to.S);

                                    if (to.S.IsNear(projected))
                                    {
                                        nodeWedge = nodeOther;
                                    }
                                }
                            }
                        }

                        if (nodeWedge != null)
                        {
                            break;
                        }
                    }
                }
            }

            // Visited guard for the node the lead-in may have moved to; this also stops the
            // recursion on cycles.
            if (ids.Contains(node.ID))
            {
                GC.KeepAlive(this);
                return;
            }

            if (node.ID != 0)
            {
                ids.Add(node.ID);
            }

            // The ports are looked up in both directions. If either side reports no port (0 or
            // less), the two nodes are not joined port to port, and the walk switches to wedge
            // mode from here on.
            int inputportno = nodeBefore.GetPortNo(node);
            int oututportno = node.GetPortNo(nodeBefore);


            if (inputportno <= 0 || oututportno <= 0)
            {
                wedge = true;
            }

            if (wedge)
            {
                if (node.ID != 0 && idsWedge.Contains(node.ID) == false)
                {
                    idsWedge.Add(node.ID);
                }
            }

            // Only on recursive calls: a node whose ShapeType starts with "B" adds its opposite
            // neighbour to both lists and ends the straight run here. The opposite neighbour is
            // the first branch when the node was entered from its parent, otherwise the parent.
            // Because of branchShape, the recursion below does not continue past it.
            bool branchShape = false;

            if (start == false)
            {
                if (node.ShapeType != null)
                {
                    string b = "B";
                    if (node.ShapeType.StartsWith(b))
                    {
                        branchShape = true;

                        uint bid = 0;

                        if (object.ReferenceEquals(node.Parent, nodeBefore))
                        {
                            if (0 < node.BranchNodeCount)
                            {
                                bid = node.get_Branch(0).ID;
                            }
                        }
                        else
                        {
                            if (node.Parent != null)
                            {
                                bid = node.Parent.ID;
                            }
                        }

                        if (bid != 0 && ids.Contains(bid) == false)
                        {
                            ids.Add(bid);
                            if (idsWedge.Contains(bid) == false)
                            {
                                idsWedge.Add(bid);
                            }
                        }
                    }
                }
            }

            // The walk continues into the straight neighbour with start false, carrying the wedge
            // state, unless that neighbour is a junction.
            if (!branchShape && nodeWedge != null && nodeWedge.Movement.IsJunction() == false)
            {
                this.GetHLStraightNodeIDs(false, wedge, ref ids, ref idsWedge, vector, nodeWedge, node);
            }

            // On a junction, every non-zero, non-route node of the poly-header group around its
            // main node is collected as well, but only when the group has more than one node.
            if (node != null && node.IsJunction())
            {
                var nodes = this.GetContainer().GetPolyHeaderNodes(node.GetMainNode().ID, false);

                if (nodes != null && nodes.Count > 1)
                {
                    foreach (ContainerNode item in nodes)
                    {
                        if (item.ID != 0 && !item.IsRoute())
                        {
                            if (!ids.Contains(item.ID))
                            {
                                ids.Add(item.ID);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);

        }

        /// <summary>
        ///  渡された情報の楔ノードまでの直線で繋がっているノードのIDリストを返す
        /// </summary>
        /// <param name="node">ルートノードを探索する際の開始ノード</param>
        /// <param name="idsWedge">楔になったノードのIDベクトルがはいるバッファー</param>
        /// <returns>直線的に繋がっているノードのIDベクトル</returns>        
        public UInt32Collection GetHLStraightNodeIDs(ContainerNode node, ref UInt32Collection idsWedge)
        {
            UInt32Collection ids = null;

            ids = new UInt32Collection();

            ids.Add(node.ID);

            for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); i++)
            {
                var nodeNext = node.get_Node(i);
                Line vector = this.GetHLStraightNodeVector(node, nodeNext);
                this.GetHLStraightNodeIDs(true, false, ref ids, ref idsWedge, vector, nodeNext, node);

                // The debug output repeats each walk into fresh collections, so it lists
                // everything that neighbour's walk reaches, even nodes an earlier walk already
                // claimed. Wedge IDs are printed with a "B" prefix, and the running index j
                // continues from the plain entries.
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("GetHLStraightNodeIDs"))
                {
                    if (i == 0)
                    {
                        string head = "\n\nID : ";

                        ValleLia.Application.Message.Debug("GetHLStraightNodeIDs", head + node.ID);
                    }

                    ValleLia.Application.Message.Debug("GetHLStraightNodeIDs", "-");
                    UInt32Collection temp = new UInt32Collection();
                    UInt32Collection temp2 = new UInt32Collection();
                    this.GetHLStraightNodeIDs(true, false, ref temp, ref temp2, vector, nodeNext, node);

                    var j = 0;
                    foreach (uint id in temp)
                    {
                        if (temp2.Contains(id))
                        {
                            continue;
                        }

                        string mid = "]\t : ";
                        string tail = "-";

                        ValleLia.Application.Message.Debug("GetHLStraightNodeIDs", "[" + i + tail + j + mid + id);

                        j++;
                    }

                    foreach (uint id in temp2)
                    {
                        string mid = "]\t : ";
                        string tail = "-";

                        ValleLia.Application.Message.Debug
                        (
                            "GetHLStraightNodeIDs",
                            "B[" + i + tail + j + mid + id
                        );

                        j++;
                    }
                }
            }

            GC.KeepAlive(this);

            return ids;
        }

        /// <summary>
        /// Same walk for callers that do not need the wedge list; that list is built and then
        /// dropped.
        /// </summary>
        public UInt32Collection GetHLStraightNodeIDs(ContainerNode node)
        {
            UInt32Collection idsWedge = null;

            idsWedge = new UInt32Collection();

            return this.GetHLStraightNodeIDs(node, ref idsWedge);
        }

        /// <summary>
        /// Returns the stored hide areas for this viewport, or null. Null is returned when the
        /// surface is not a Viewport, when the viewport normal is parallel to the entity Vector,
        /// when nothing is stored, or when the stored list is empty. Callers therefore only need a
        /// null check.
        /// </summary>
        public HideAreaList GetHideAreaList(IDrawingSurface drawingSurface)
        {
            HideAreaList hideAreaList = null;

            if (this.HideAreas != null)
            {
                Viewport viewport = drawingSurface as Viewport;

                if (viewport != null)
                {
                    Point vector1 = this.Vector;
                    Point normal = viewport.Normal;

                    if (!normal.IsParallel(vector1))
                    {
                        // External entities store their hide areas under the viewport's external
                        // base viewport ID, not the viewport's own ID.
                        if (!this.IsExternal)
                        {
                            if (this.HideAreas.ContainsKey(viewport.ID))
                            {
                                hideAreaList = this.HideAreas[viewport.ID];

                                if (hideAreaList.Count == 0)
                                {
                                    hideAreaList = null;
                                }
                            }
                        }
                        else
                        {
                            Viewport externalBaseViewport = viewport.ExternalBaseViewport;

                            if (externalBaseViewport != null && this.HideAreas.ContainsKey(externalBaseViewport.ID))
                            {
                                hideAreaList = this.HideAreas[viewport.ExternalBaseViewport.ID];

                                if (hideAreaList.Count == 0)
                                {
                                    hideAreaList = null;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return hideAreaList;
        }

        /// <summary>
        /// Looks up a parts setting in two stages. Name exchange comes first: Valves accept 略号 and
        /// all other types accept 通称, alongside 名称 and DrawingNote. A miss there falls back to the
        /// application setting at "SubSetSettings.&lt;PartsFolderFullID&gt;.&lt;key&gt;".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetPartsApplicationSettingsData(string key, ref string value)
        {
            string path;

            // An exact type comparison, so subclasses of Valve, Joint, Pipe or PipeBend do not
            // load those exchange settings.
            bool valve = (this.GetType() == typeof(Valve));

            if (key == "名称" || (!valve && key == "通称") || (valve && key == "略号") || key == "DrawingNote")
            {
                ExchangeNameSettings exchangeNameSettings = new ExchangeNameSettings();

                if (this.GetType() == typeof(Valve))
                {
                    exchangeNameSettings.LoadValve(this.DocumentSettings);
                }
                else
                if (this.GetType() == typeof(Joint))
                {
                    exchangeNameSettings.LoadJoint(this.DocumentSettings);
                }
                else if (this.GetType() == typeof(Pipe) || this.GetType() == typeof(PipeBend))
                {
                    exchangeNameSettings.LoadPipe(this.DocumentSettings);
                }

                // Other types reach Exchange with settings that loaded nothing; a true result
                // returns the exchanged value at once.
                if (exchangeNameSettings.Exchange(this.PartsID.FullID, key, ref value))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // For example, PartsFolderFullID "X" with key "名称" reads the setting
            // "SubSetSettings.X.名称".
            path = "SubSetSettings." + this.PartsFolderFullID + "." + key;

            if (ValleLia.Application.Settings.ContainsKey(path))
            {
                value = ValleLia.Application.Settings.get_String(path);

                return true;
            }

            GC.KeepAlive(this);

            return false;
        }

        /// <summary>
        /// Maps the ID of each linked ElectricWire attached at connectingPortName to a flag. The
        /// flag is false when the wire's start point is at this entity and true when its end point
        /// is. A wire is kept only when its end segment, oriented away from this entity, is
        /// parallel to vector and not reported as reversed. If no links exist, an empty dictionary
        /// is returned.
        /// </summary>
        public Dictionary<uint, bool> GetConnectedElectricWires(string connectingPortName, Point vector)
        {
            ElectricWire temp;

            Dictionary<uint, bool> idIsStartList = new Dictionary<uint, bool>();

            List<uint> linkedList = this.GetLinkedList();

            if (linkedList != null && linkedList.Count > 0)
            {
                List<ElectricWire> wires = new List<ElectricWire>();

                // A wire linked more than once is collected only once.
                foreach (uint item in this.GetLinkedList())
                {
                    temp = this.FindEntity(item) as ElectricWire;
                    if (temp != null)
                    {
                        if (!wires.Contains(temp))
                        {

                            wires.Add(temp);

                        }
                    }
                }

                LinkageItem endPoint;
                LinkageItem startPoint;

                bool valvavan = false;
                bool reverse = false;

                foreach (ElectricWire item in wires)
                {
                    // The dictionary is still empty for this wire here, because each wire appears
                    // once in the list.
                    if (idIsStartList.ContainsKey(item.ID) == false)
                    {

                        startPoint = item.GetLinkageItem("WireStartPoint");

                        if (startPoint != null)
                        {
                            if (startPoint.ID == this.ID)
                            {
                                if (startPoint.Parameter1 == connectingPortName)
                                {
                                    Line line;
                                    Point itemVector;

                                    line = item.GetLine(0);

                                    itemVector = line.Vector;

                                    // The first segment of a wire starting here already points
                                    // away from this entity; IsParallel sets reverse when the
                                    // directions are opposite, and such wires are skipped.
                                    if (itemVector.IsParallel(vector, ref reverse) && !reverse)
                                    {
                                        idIsStartList[item.ID] = false;
                                    }
                                }
                            }
                        }

                        endPoint = item.GetLinkageItem("WireEndPoint");

                        if (endPoint != null)
                        {
                            if (endPoint.ID == this.ID)
                            {
                                if (endPoint.Parameter1 == connectingPortName)
                                {
                                    Line line;
                                    Point itemVector;

                                    line = item.GetLine(item.GetLineCount() - 1);

                                    // The last segment of a wire ending here points toward this
                                    // entity, so it is negated to compare the outward direction.
                                    // When both ends of one wire qualify, this later assignment
                                    // leaves the value true.
                                    itemVector = -line.Vector;

                                    if (itemVector.IsParallel(vector, ref valvavan) && !valvavan)
                                    {
                                        idIsStartList[item.ID] = true;
                                    }
                                }
                            }
                        }
                    }
                }

                GC.KeepAlive(this);

                return idIsStartList;
            }
            else
            {
                GC.KeepAlive(this);

                return idIsStartList;
            }
        }

        /// <summary>
        /// Returns the first Diffuser adjacent in the container tree, checking the parent before
        /// the branches in index order. It returns null when the entity has no container node or no
        /// neighbour is a Diffuser.
        /// </summary>
        public Diffuser GetNextDiffuser()
        {
            ContainerNode node = this.ContainerNode;

            if (node == null)
            {
                return null;
            }
            else
            {
                if (node.Parent != null)
                {
                    Diffuser diffuser = FindEntity(node.Parent.ID) as Diffuser;

                    if (diffuser != null)
                    {
                        GC.KeepAlive(this);

                        return diffuser;
                    }
                }

                if (0 < node.BranchNodeCount)
                {
                    int i;

                    for (i = 0; i < node.BranchNodeCount; i++)
                    {
                        if (node.get_Branch(i) != null)
                        {
                            var diffuser = FindEntity(node.get_Branch(i).ID) as Diffuser;

                            if (diffuser != null)
                            {
                                return diffuser;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return null;
        }

        /// <summary>
        /// The point of the given port, or BasePoint when the port does not exist; the four corner
        /// and four edge methods below use the same fallback.
        /// </summary>
        public Point get_ConnectPoint(short chainNo)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point pt = items[chainNo].Point;

                GC.KeepAlive(this);

                return pt;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// Corner of the port's rectangular section: half the outside width along -YVector and half
        /// the outside height along Normal. For example, with width 400 and height 200, the corner
        /// is 200 along -YVector and 100 along Normal from the port point. The other three corners
        /// differ only in these signs.
        /// </summary>
        public Point get_LeftTopPoint(short chainNo)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point pt;
                Point x;
                Point z;

                x = items[chainNo].YVector * (items[chainNo].Size.WOutside * 0.5);

                double height = items[chainNo].Size.HOutside * 0.5;
                z = items[chainNo].Normal * height;

                pt = items[chainNo].Point + z - x;

                GC.KeepAlive(this);

                return pt;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        public Point get_RightTopPoint(short chainNo)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point pt;
                Point x;
                Point z;

                x = items[chainNo].YVector * (items[chainNo].Size.WOutside * 0.5);

                double height = items[chainNo].Size.HOutside * 0.5;
                z = items[chainNo].Normal * height;

                pt = items[chainNo].Point + z + x;

                GC.KeepAlive(this);

                return pt;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        public Point get_LeftBottomPoint(short chainNo)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point pt;
                Point x;
                Point z;

                x = items[chainNo].YVector * (items[chainNo].Size.WOutside * 0.5);

                double height = items[chainNo].Size.HOutside * 0.5;
                z = items[chainNo].Normal * height;

                pt = items[chainNo].Point - z - x;

                GC.KeepAlive(this);

                return pt;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        public Point get_RightBottomPoint(short chainNo)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point pt;
                Point x;
                Point z;

                x = items[chainNo].YVector * (items[chainNo].Size.WOutside * 0.5);

                double height = items[chainNo].Size.HOutside * 0.5;
                z = items[chainNo].Normal * height;

                pt = items[chainNo].Point - z + x;

                GC.KeepAlive(this);

                return pt;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// A
        ///   　　　　↑ 上辺は右上から左上へ
        /// B 
        /// 　0.0<-↓->1.0 aの値で按分して
        /// </summary>
        public Point get_OnLineTop(short chainNo, double interpolater)
        {
            // The four edge methods chain into one loop around the section: top from right to
            // left, left from top to bottom, bottom from left to right, right from bottom to top.
            // The interpolater selects a point along that edge, and 0.5 gives its midpoint.
            if (items != null && items.ContainsKey(chainNo))
            {
                Point x1 = get_RightTopPoint(chainNo);
                Point x0 = get_LeftTopPoint(chainNo);

                Point x = Line.Lerp(x1, x0, interpolater);

                GC.KeepAlive(this);

                return x;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// C
        ///   　　　　↑ 下辺は左下から右下へ
        /// D　　SVGとおなじ座標軸
        /// 　0.0<-↓->1.0 aの値で按分して
        /// </summary>
        public Point get_OnLineBottom(short chainNo, double interpolater)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point x1 = get_RightBottomPoint(chainNo);
                Point x0 = get_LeftBottomPoint(chainNo);

                Point x = Line.Lerp(x0, x1, interpolater);

                GC.KeepAlive(this);

                return x;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// B   B
        ///   　　　　↑ 左辺は左上から左下へ
        /// D　　SVGとおなじ座標軸
        /// 　0.0<-↓->1.0 aの値で按分して
        /// </summary>
        public Point get_OnLineLeft(short chainNo, double interpolater)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point x1 = get_LeftBottomPoint(chainNo);
                Point x0 = get_LeftTopPoint(chainNo);

                Point x = Line.Lerp(x0, x1, interpolater);

                GC.KeepAlive(this);

                return x;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// A
        ///   　　　　↑ 右辺は右下から右上へ
        /// C
        /// 　0.0<-↓->1.0 aの値で按分して
        /// </summary>
        public Point get_OnLineRight(short chainNo, double interpolater)
        {
            if (items != null && items.ContainsKey(chainNo))
            {
                Point x1 = get_RightBottomPoint(chainNo);
                Point x0 = get_RightTopPoint(chainNo);

                Point x = Line.Lerp(x1, x0, interpolater);

                GC.KeepAlive(this);

                return x;
            }

            GC.KeepAlive(this);

            return BasePoint;
        }

        /// <summary>
        /// This is a property.
        /// 設備の中心線延長接続口の座標を返す。
        /// </summary>
        public Point get_CenterLineExtendPoint(short chainNo)
        {
                // Returns BasePoint moved against the port Vector by the center-line length from
                // the pipe center-line table for the port's inside size in millimetres. For
                // example, with table length 50 and Vector (1, 0, 0), the result is BasePoint -
                // (50, 0, 0). PipeBends, circular ducts, refrigerant pipes and missing ports
                // return BasePoint unchanged.
                if (items != null && items.ContainsKey(chainNo))
                {
                    if (IsPipeBend())
                    {
                        return BasePoint;
                    }

                    if (this.items[chainNo].Size.IsCircleDuctType() || this.items[chainNo].Size.IsRefrigerantPipeType())
                    {
                        GC.KeepAlive(this);
                        return BasePoint;
                    }
                    else
                    {
                        Size size = items[chainNo].Size;

                        Point extPoint;
                        double length = Database.PipeCenterLine.GetLength(size.MillimeterInside);
                        extPoint = items[chainNo].Vector * length;

                        Point pt = BasePoint - extPoint;

                        GC.KeepAlive(this);

                        return pt;
                    }
                }

                return BasePoint;
        }

        /// <summary>
        /// The base implementation takes the center-line point to be BasePoint; the property is
        /// virtual, so derived entities can supply their own.
        /// </summary>
        public virtual Point CenterLinePoint
        {
            get
            {
                return this.BasePoint;
            }
        }
    }
}
