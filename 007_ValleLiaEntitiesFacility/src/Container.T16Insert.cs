/*
 * Lays a requested length of T16-flagged duct along a chain of container nodes, starting from a
 * divide point, and reports the route node where a damper belongs. The outer InsertOrReplaceForT16
 * asks GetInsertT16Nodes for the nodes between the main nodes around the current route. The inner
 * overload measures them with GetRoutesLine and then either lengthens an adjacent short pipe or
 * splits the route into a new T16 short pipe. The divide point and remaining length pass by
 * reference, so each pass resumes where the last one stopped. Other members set damper parameters,
 * find or create parts subsets, split routes beside modules, rewire a gasket node and copy purpose
 * codes.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    /*------------------------------------------------------------------------------*/
    //
    //  【係】パイプ、ダクト等があるクラスです。
    //
    /*----------------------------------------------------------------------------*/
    public partial class Container : SystemEntity, IMove
                                         , IFireCompartmentRoute
    {
        /*----------------------------------------------------------------------------*/
        // 
        // 防火区画判定で行き止まりのルートを出来るだけ詳しく調情報を調査
        // ダンパーは矛盾したパイプの長さの検査もする。
        //
        private bool InvestigationFireCompartment(List<ContainerNode> nodes, Point onPoint, double investigationLength, double damperLength,
                                                    string materialPath, ref ContainerNode retRouteNode, ref Point retRouteOnPoint,
                                                    ref double retEffectivenessLangth, ref bool retDefined, string damperName,
                                                ref int errorIndex, ref int errorIndexForDamper)
        {
            // Passes a null damper route node to the overload that takes one by reference, for
            // callers that don't need it. The result and every ref output come straight from that
            // overload.
            ContainerNode damperRouteNode = null;
            return InvestigationFireCompartment(nodes, onPoint, investigationLength, damperLength,
                                            materialPath, ref retRouteNode, ref retRouteOnPoint,
                                            ref retEffectivenessLangth, ref retDefined, damperName,
                                        ref errorIndex, ref errorIndexForDamper, ref damperRouteNode);
        }
        /// <summary>
        /// Works like the overload above but forwards isFireCompartmentCheck, again with a null
        /// damper route node that the caller never sees.
        /// </summary>
        private bool InvestigationFireCompartment(List<ContainerNode> nodes, Point onPoint, double investigationLength, double damperLength,
                                                    string materialPath, ref ContainerNode retRouteNode, ref Point retRouteOnPoint,
                                                    ref double retEffectivenessLangth, ref bool retDefined, string damperName,
                                                ref int errorIndex, ref int errorIndexForDamper, bool isFireCompartmentCheck)
        {
            ContainerNode damperRouteNode = null;
            return InvestigationFireCompartment(nodes, onPoint, investigationLength, damperLength,
                                            materialPath, ref retRouteNode, ref retRouteOnPoint,
                                            ref retEffectivenessLangth, ref retDefined, damperName,
                                        ref errorIndex, ref errorIndexForDamper, ref damperRouteNode, isFireCompartmentCheck);
        }
        /// <summary>
        /// Forwards isFireCompartmentCheck as false, so every shorter overload ends in the overload
        /// that takes both the damper route node and the check flag.
        /// </summary>
        private bool InvestigationFireCompartment(List<ContainerNode> nodes, Point onPoint, double investigationLength, double damperLength,
                                                    string materialPath, ref ContainerNode retRouteNode, ref Point retRouteOnPoint,
                                                    ref double retEffectivenessLangth, ref bool retDefined, string damperName,
                                                ref int errorIndex, ref int errorIndexForDamper, ref ContainerNode damperRouteNode)
        {
            return InvestigationFireCompartment(nodes, onPoint, investigationLength, damperLength,
                                            materialPath, ref retRouteNode, ref retRouteOnPoint,
                                            ref retEffectivenessLangth, ref retDefined, damperName,
                                        ref errorIndex, ref errorIndexForDamper, ref damperRouteNode, false);
        }
        /// <summary>
        /// Starts both error indexes at -1 and chains through the first overload, so callers that
        /// don't want error positions need no ref arguments for them.
        /// </summary>
        private bool InvestigationFireCompartment(List<ContainerNode> nodes, Point onPoint,  double investigationLength,
                                                double damperLength, string materialPath, ref ContainerNode retRouteNode, ref Point retRouteOnPoint,
                                                ref double retEffectivenessLangth, ref bool retDefined, string damperName)
        {
            int errorIndex = 0;
            int errorIndexForDamper = 0;
            errorIndex = -1;//ダンパー情報
            errorIndexForDamper = -1;
            return InvestigationFireCompartment(nodes, onPoint, investigationLength, damperLength,
                                            materialPath, ref retRouteNode, ref retRouteOnPoint,
                                            ref retEffectivenessLangth, ref retDefined, damperName,
                                        ref errorIndex, ref errorIndexForDamper);
        }
        /// <summary>
        /// Returns the length of the facility part between its chained items 1 and 2. It returns 0
        /// when the node ID is 0, no entity is found or either item is missing. For a straight part
        /// (parallel item vectors), it measures from item 1's point to the projection of item 2's
        /// point onto item 1's line.
        /// </summary>
        private double GetRealLengthChainedItem1ToChainedItem2(ContainerNode node)
        {
            FacilityEntity ent;
            FacilityItems.ChainedItem chainedItem1;
            FacilityItems.ChainedItem chainedItem2;
            double length;

            if (node.ID == 0)
                return 0;

            ent = FindFacilityEntity(node);
            if (ent != null)
            {
                chainedItem1 = ent.GetChainedItem(1);
                chainedItem2 = ent.GetChainedItem(2);
                if (chainedItem1 != null && chainedItem2 != null)
                {
                    Point p;
                    Point sp;
                    Point bp;

                    if (chainedItem1.Vector.IsParallel(chainedItem2.Vector))
                    {
                        Point point1;
                        double length1;

                        point1 = chainedItem1.Project(chainedItem2.Point);
                        length1 = chainedItem1.Point.Distance(point1);

                        return length1;
                    }

                    // For a bend, the base point acts as the corner: each leg runs from an item's
                    // connection point to the base point projected onto that item's line. Legs of
                    // 100 and 80 give 180.
                    bp = ent.BasePoint;
                    sp = chainedItem1.Project(bp);

                    p = ent.BasePoint;
                    p = chainedItem2.Project(p);
                    length = chainedItem2.Point.Distance(p) + chainedItem1.Point.Distance(sp);
                    return length;
                }
            }

            return 0;
        }
        /// <summary>
        /// Returns true only when onPoint lies on the segment between the points of chained items 1
        /// and 2 and is near neither end. A point at a connection point, a node with ID 0 or a part
        /// lacking either item gives false. Here chainedItem2 holds item 1 and chainedItem1 holds
        /// item 2.
        /// </summary>
        private bool IsOnLineForRealRoute(ContainerNode node, Point onPoint)
        {
            FacilityEntity ent;
            FacilityItems.ChainedItem chainedItem1;
            FacilityItems.ChainedItem chainedItem2;

            if (node.ID == 0)
                return false;

            ent = FindFacilityEntity(node);
            if (ent != null)
            {
                chainedItem2 = ent.GetChainedItem(1);
                chainedItem1 = ent.GetChainedItem(2);
                if (chainedItem1 != null && chainedItem2 != null)
                {
                    if (!chainedItem2.Point.IsNear(onPoint) && !chainedItem1.Point.IsNear(onPoint))
                    {
                        return Line.IsOnLine(chainedItem2.Point, chainedItem1.Point, onPoint);
                    }
                    return false;
                }
            }
            return false;
        }

        //指定されたNodeを含むlineを返す
        private bool GetRoutesLine(List<ContainerNode> nodes, ContainerNode divideRouteNode, ref Line orignPointline, ref Line itemline, ref int routeIndex)
        {
            // Builds two lines along divideRouteNode's line. orignPointline runs between the
            // projections of the first and last nodes' origin points. itemline starts as a copy,
            // then swaps each end for the connection point the end node offers toward its
            // neighbour, when that chained item exists. routeIndex becomes divideRouteNode's
            // position, matched by reference, or stays -1. True is returned whenever there are at
            // least three nodes and a route, even if the route wasn't found, so callers also check
            // routeIndex.
            routeIndex = -1;
            if (nodes != null && nodes.Count >= 3 && divideRouteNode != null)
            {
                Point sp;
                Point p;
                FacilityItems.ChainedItem chainedItem1;
                int index2;
                int index1;
                int index;
                Line line;

                line = divideRouteNode.Movement.GetLine();
                sp = nodes[0].Movement.OrignPoint;
                p = line.Project(sp);
                orignPointline.S = p;
                itemline.S = orignPointline.S;
                chainedItem1 = GetChainedItem(nodes[0], nodes[1]);
                if (chainedItem1 != null)
                    itemline.S = chainedItem1.Point;

                sp = nodes[nodes.Count - 1].Movement.OrignPoint;
                p = line.Project(sp);
                orignPointline.E = p;
                itemline.E = orignPointline.E;
                index2 = nodes.Count - 2;
                index1 = nodes.Count - 1;

                chainedItem1 = GetChainedItem(nodes[index1], nodes[index2]);
                if (chainedItem1 != null)
                    itemline.E = chainedItem1.Point;

                index = 0;
                if (index < nodes.Count)
                {
                    // Stops at the first entry that is both a route and the same object as
                    // divideRouteNode; running past the end leaves routeIndex at -1.
                    while (!nodes[index].IsRoute() || !ReferenceEquals(nodes[index], divideRouteNode))
                    {
                        index++;
                        if (index >= nodes.Count)
                            break;
                    }

                    if (index < nodes.Count)
                        routeIndex = index;
                }

                return true;

            }
            return false;
        }
        //routeIndexのルートルートが含まれるlineを返す
        private bool GetRoutesLine(List<ContainerNode> nodes, int index, ref Line orignPointline, ref Line itemline)
        {
            // Cuts out the route at index together with its neighbours up to the nearest main node
            // on each side, or the list end, and measures that piece with the overload above. It
            // returns false when index is out of range or not a route, or when fewer than three
            // nodes are passed or collected. It also returns false when another route is met
            // before a main node on either side.
            if (nodes != null && nodes.Count >= 3 && index >= 0 && index < nodes.Count)
            {
                if (nodes[index].IsRoute())
                {
                    int backwardIndex;
                    int forwardIndex;
                    int routeIndex = -1;
                    List<ContainerNode> divideRouteNodes = new List<ContainerNode>();

                    divideRouteNodes.Add(nodes[index]);
                    forwardIndex = index + 1;
                    if (forwardIndex < nodes.Count)
                    {
                        while (true)
                        {
                            // The node is added before the checks, so the bounding main node ends
                            // up inside the piece.
                            divideRouteNodes.Add(nodes[forwardIndex]);
                            if (nodes[forwardIndex].IsRoute())
                            {
                                return false;
                            }
                            
                            if (nodes[forwardIndex].IsMainNode())
                            {
                                break;
                            }
                            forwardIndex++;
                            if (forwardIndex >= nodes.Count)
                            {
                                break;
                            }
                        }
                    }

                    backwardIndex = index-1;
                    if (backwardIndex >= 0)
                    {
                        while (true)
                        {
                            // Inserting at 0 keeps the piece in list order while walking
                            // backwards.
                            divideRouteNodes.Insert(0, nodes[backwardIndex]);
                            if (nodes[backwardIndex].IsRoute())
                            {
                                return false;
                            }
                            if (nodes[backwardIndex].IsMainNode())
                            {
                                break;
                            }
                            backwardIndex += -1;
                            if (backwardIndex < 0)
                            {
                                break;
                            }
                        }
                    }
                    return GetRoutesLine(divideRouteNodes, nodes[index], ref orignPointline, ref itemline, ref routeIndex);
                }
            }
          

            return false;
        }
        /// <summary>
        /// Drives the T16 layout across consecutive routes. Each pass collects the nodes around the
        /// current route, and the inner overload consumes length along them. The inner overload
        /// returns the next route to continue into, or null once the length is used up or the chain
        /// can't be followed. dividePoint and investigationLength are handed on by reference, so
        /// the next pass starts at the far end of the last part.
        /// </summary>
        private ContainerNode InsertOrReplaceForT16(List<ContainerNode> nodes, ContainerNode divideRouteNode,Point dividePoint,  double investigationLength, double gasketLength, bool t16)
        {
            ContainerNode damperRouteNode2;
            ContainerNode t;

            ContainerNode damperRouteNode = null;
            damperRouteNode2 = divideRouteNode;
            t = null;
            if (divideRouteNode != null)
            {
                do
                {
                    List<ContainerNode> insertNodes;
                    insertNodes = GetInsertT16Nodes(nodes, damperRouteNode2);
                    damperRouteNode = null;
                    damperRouteNode2 = InsertOrReplaceForT16(insertNodes, damperRouteNode2, gasketLength, ref dividePoint, ref investigationLength, ref damperRouteNode, t16);

                    // Only the first non-null damper route is kept as the result; later passes
                    // cannot overwrite it, and null is returned if none was found or
                    // divideRouteNode is null.
                    if (t == null)
                        t = damperRouteNode;
                }
                while (damperRouteNode2 != null);
            }
            return t;
        }
        //指定した長さ分がT16の部品であることを設定
        //investigationLengthが０以下の場合は、「T16:true」を設定しない。
        private ContainerNode InsertOrReplaceForT16(List<ContainerNode> nodes, ContainerNode divideRouteNode,
                                double gasketLength, ref Point dividePoint, ref double investigationLength, ref ContainerNode dumperRouteNode,
                                bool t16)
        {
            // Consumes investigationLength along nodes from dividePoint in up to three stages:
            // inside the first node's part, along the route itself, and inside the last node's
            // part. nodes runs from a main node through divideRouteNode to the next main node.
            // Along the route, the method either stretches an adjoining short pipe or splits the
            // route with DivideNode. dumperRouteNode receives the first route judged to hold the
            // damper. The route beyond the last node is returned only when length remains after
            // all three stages.
            FacilityEntity shortPipeEnt;
            FacilityEntity shortPipeEnt2;
            ContainerNode subContainerNode;
            ContainerNode subContainerNode2;
            double len;
            int index9;
            int index6;
            int index3;
            int index2;
            ContainerNode newNode;
            FacilityItems.ChainedItem chainedItem1;

            FacilityItems.ChainedItem chainedItem;

            string length1;
            string length2;

            short chainedItemNo;
            short otherChainedItemNo;
            short portNo;

            length2 = null;
            length1 = null;

            // Reset on entry, so the later null checks keep only the first damper route found in
            // this pass.
            dumperRouteNode = null;
            if (divideRouteNode != null && divideRouteNode.IsRoute())
            {
                Line line2;
                Line line1;
                int index;
                double routeIndex;
                Point point2;
                Point point1;

                line2 = default(Line);
                line1 = default(Line);
                index = -1;
                // The route must be found and must not be the first node, because the split
                // branches below read nodes[index - 1].
                if (GetRoutesLine(nodes, divideRouteNode, ref line2, ref line1, ref index) && index - 1 >= 0)
                {
                    // The last node's port facing its neighbour decides which chained item is on
                    // its far side. Port 1 means item 2 is the far end, port 2 means item 1, and
                    // any other port leaves chainedItemNo at 0.
                    index6 = nodes.Count - 2;
                    index3 = nodes.Count - 1;


                    chainedItemNo = 0;

                    portNo = (short)nodes[index3].GetPortNo(nodes[index6]);
                    if (portNo == (short)1)
                        chainedItemNo = 2;
                    else if (portNo == (short)2)
                        chainedItemNo = 1;

                    // Port of the first node facing nodes[1]; it later picks the short pipe end
                    // that must sit on the moved divide point.
                    otherChainedItemNo = (short)nodes[0].GetPortNo(nodes[1]);

                    // len, the route beyond the last node and point1 are kept for the final stage
                    // that hands over to the next pass. point1 is the last part's far connection
                    // point, falling back to the projected end.
                    len = GetRealLengthChainedItem1ToChainedItem2(nodes[nodes.Count - 1]);
                    subContainerNode2 = GetRouteNode_OtherRouteNode(nodes[nodes.Count - 1], nodes);
                    point1 = line2.E;
                    shortPipeEnt = FindFacilityEntity(nodes[nodes.Count - 1]);
                    if (shortPipeEnt != null)
                    {
                        chainedItem = shortPipeEnt.GetChainedItem(chainedItemNo);
                        if (chainedItem != null)
                            point1 = chainedItem.Point;
                    }

                    // Only an exact ShortPipe type counts; any other part is treated as having no
                    // adjustable Length here.
                    shortPipeEnt2 = FindFacilityEntity(nodes[0]);
                    if (shortPipeEnt2 != null && !(shortPipeEnt2.GetType() == typeof(ShortPipe)))
                        shortPipeEnt2 = null;

                    if (investigationLength > 0)
                    {
                        // Stage one: the divide point lies between the first node's projected
                        // origin and its connection point, that is, inside the first part, but not
                        // at the connection point.
                        if (Line.IsOnLine(line2.S, line1.S, dividePoint) && !line1.S.IsNear(dividePoint))
                        {
                            bool otherRouteKeep;
                            // otherRouteKeep ends true when the first node can't change parts, is
                            // a wedge node, or has an entity with more than two chained items. In
                            // that case the first node itself becomes the damper route; otherwise
                            // the route on its other side does.
                            if (nodes[0].Movement.CanChangeParts() && !nodes[0].IsWedgeNode())
                                index9 = 0;
                            else
                                index9 = 1;

                            otherRouteKeep = (byte)index9 != 0;

                            FacilityEntity ent2;
                            ent2 = FindFacilityEntity(nodes[0]);
                            if (ent2 != null)
                            {
                                if (t16)
                                    ent2.SetParameter("T16", "true");

                                if(!otherRouteKeep)
                                    otherRouteKeep = (byte)(ent2.ChainedItems.Count>2?1:0) != 0;//ショートは一つルートが外れるので考慮が必要。
                            }
                            // The stretch up to the connection point counts as laid, and the
                            // divide point moves there. With 500 remaining and a divide point 120
                            // before the connection point, 380 is left.
                            investigationLength -= dividePoint.Distance(line1.S);
                            dividePoint = line1.S;
                            if (dumperRouteNode == null)
                            {
                                if (otherRouteKeep)
                                {
                                    
                                    dumperRouteNode = nodes[0];
                                }
                                else
                                {
                                    dumperRouteNode = GetRouteNode_OtherRouteNode(nodes[0], nodes);
                                }

                            }

                        }

                        if (investigationLength > 0)
                        {
                            // Stage two: the divide point is on the route's item line and not yet
                            // at its far end.
                            if (line1.IsOnLine(dividePoint) && !line1.E.IsNear(dividePoint))
                            {
                                // Starting right at a real first part, the gasket length is
                                // consumed first and the divide point moves that far along the
                                // route. For example, 380 remaining with a gasket of 3 leaves 377.
                                if (line1.S.IsNear(dividePoint) && gasketLength > 0 && nodes[0].ID != 0)
                                {
                                    investigationLength -= gasketLength;
                                    point2 = line1.Vector * gasketLength;
                                    dividePoint.op_AdditionAssignment(point2);
                                }
                                double relength;
                                // relength is what the route still offers; comparing it with the
                                // remaining length decides between ending inside this route and
                                // using the whole route.
                                relength = dividePoint.Distance(line1.E);

                                if (investigationLength < relength)
                                {
                                    // The run ends inside this route. If the first part is a short
                                    // pipe touching the divide point, it is stretched instead of
                                    // the route being split, and the divide point advances by the
                                    // remaining length. With t16, a Length of 200 and 150
                                    // remaining becomes 350, and the part moves so its port facing
                                    // nodes[1] lands on the new divide point. If Length can't be
                                    // read, control falls to the split below.
                                    if (shortPipeEnt2 != null && line1.S.IsNear(dividePoint))
                                    {
                                        length1 = null;
                                        if (shortPipeEnt2.GetParameter("Length", ref length1))
                                        {
                                            if (t16)
                                            {
                                                nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                routeIndex = StringConvert.ToDouble(length1) + investigationLength;
                                                length2 = "Length";
                                                shortPipeEnt2.SetParameter(length2, routeIndex.ToString());
                                            }
                                            point2 = line1.Vector * investigationLength;
                                            point1 = dividePoint + point2;
                                            dividePoint = point1;
                                            investigationLength = 0;
                             
                                            if (t16)
                                            {
                                                chainedItem1 = shortPipeEnt2.GetChainedItem(otherChainedItemNo);
                                                if (chainedItem1 != null && !chainedItem1.Point.IsNear(dividePoint))
                                                {
                                                    point2 = dividePoint - chainedItem1.Point;
                                                
                                                    MoveNode(nodes[0], point2);
                                                    TrimNode(nodes[0]);
                                                }
                                            }
                                            if (dumperRouteNode == null)
                                                dumperRouteNode = GetRouteNode_OtherRouteNode(nodes[0], nodes);

                                            return null;
                                        }
                                    }
                                    // Otherwise the route is split at the divide point, and with
                                    // t16 the new node becomes a T16 short pipe of the remaining
                                    // length. Set(true) is applied when the route's movement
                                    // vector doesn't point the same way as the item line.
                                    subContainerNode = DivideNode(divideRouteNode, dividePoint);
                                    
                                    point2 = divideRouteNode.Movement.Vector;
                                    point1 = line1.Vector;
                                    if (!point1.IsSameDirection(point2))
                                        subContainerNode.Movement.Set(true);
                                    if (t16)
                                    {
                                        SetT16ShortPipe(subContainerNode, investigationLength);   
                                    }

                                    if (dumperRouteNode == null)
                                        dumperRouteNode = GetBetweenRouteNode(nodes[index - 1], subContainerNode);

                                    // Everything is laid, so returning null ends the outer loop.
                                    investigationLength = 0;

                                    return null;
                                }
                                else
                                {
                                    // The run covers the whole remaining route. A short pipe at
                                    // the start is stretched over it: with t16, its Length grows
                                    // by relength less the gasket (200 + 400 - 3 = 597). Its port
                                    // facing nodes[1] is then moved to the route's far end, where
                                    // the divide point now sits.
                                    if (shortPipeEnt2 != null &&  line1.S.IsNear(dividePoint))
                                    {
                                        length2 = null;
                                        
                                        if (shortPipeEnt2.GetParameter("Length", ref length2))
                                        {
                                            
                                            if (t16)
                                            {
                                                nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                routeIndex = StringConvert.ToDouble(length2);
                                                routeIndex += relength;
                                                routeIndex -= gasketLength;
                                                length1 = "Length";
                                                shortPipeEnt2.SetParameter(length1, routeIndex.ToString());
                                            }
                                            investigationLength -= relength;
                                            dividePoint = line1.E;
       
                                            if (t16)
                                            {
                                                chainedItem = shortPipeEnt2.GetChainedItem(otherChainedItemNo);
                                                if (chainedItem != null && !chainedItem.Point.IsNear(dividePoint))
                                                {
                                                    point2 = dividePoint - chainedItem.Point;
                                                    MoveNode(nodes[0], point2);
                                                    TrimNode(nodes[0]);
                                                }
                                            }
                                            if (dumperRouteNode == null)
                                                dumperRouteNode = GetRouteNode_OtherRouteNode(nodes[0], nodes);
                                        }
                                    }
                                    else if (shortPipeEnt != null && !(shortPipeEnt.GetType() != typeof(ShortPipe)))
                                    {
                                        length1 = null;
                                        
                                        if (shortPipeEnt.GetParameter("Length", ref length1))
                                        {
                                            if (t16)
                                            {
                                                nodes[nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                
                                                routeIndex = StringConvert.ToDouble(length1);
                                                routeIndex += relength;
                                                routeIndex -= gasketLength;
                                                length2 = "Length";
                                                shortPipeEnt.SetParameter(length2, routeIndex.ToString());
                                                chainedItem1 = shortPipeEnt.GetChainedItem(portNo);
                                                if (chainedItem1 != null && !chainedItem1.Point.IsNear(dividePoint))
                                                {
                                                    point2 = dividePoint - chainedItem1.Point;
                                                    MoveNode(nodes[nodes.Count - 1], point2);
                                                    TrimNode(nodes[nodes.Count - 1]);
                                                }
                                                
                                            }
                                            investigationLength -= relength;
                                            dividePoint = line1.E;

                                            if (dumperRouteNode == null)
                                            {
                                                index2 = nodes.Count - 2;
                                                // The damper route is the nearest route before the
                                                // last node, searching backwards; none found leaves
                                                // it null.
                                                while (index2 >= 0 && !nodes[index2].IsRoute())
                                                    index2 += -1;
                                                if (index2 >= 0)
                                                    dumperRouteNode = nodes[index2];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no short pipe to stretch, the route is split at the
                                        // divide point, and the new node takes the whole remaining
                                        // route as a T16 short pipe. It is shortened by the gasket
                                        // only when the last node has a facility entity.
                                        newNode = DivideNode(divideRouteNode, dividePoint);

                                        point2 = divideRouteNode.Movement.Vector;
                                        if (!line1.Vector.IsSameDirection(point2))
                                            newNode.Movement.Set(true);

                                        if (t16)
                                            if(shortPipeEnt == null)
                                            SetT16ShortPipe(newNode, relength);
                                            else
                                            SetT16ShortPipe(newNode, relength - gasketLength);

                                        investigationLength -= relength;
                                        dividePoint = line1.E;

                                        if (dumperRouteNode == null)
                                            dumperRouteNode = GetBetweenRouteNode(nodes[index - 1], newNode);
                                    }
                                }
                            }
                            // Stage three: length remains and the divide point lies between the
                            // last node's connection point and its projected origin. The last
                            // node's real length from the divide point onward counts as laid. With
                            // len 150 and the point already 40 into the part, 110 is subtracted.
                            if (investigationLength > 0 && Line.IsOnLine(line2.E, line1.E, dividePoint))
                            {
                                if (shortPipeEnt != null && t16)
                                    shortPipeEnt.SetParameter("T16", "true");

                                routeIndex = len - dividePoint.Distance(line1.E);
                                investigationLength -= routeIndex;
                                
                                if (dumperRouteNode == null)
                                {
                                    index3 = nodes.Count - 2;
                                    while (index3 >= 0 && !nodes[index3].IsRoute())
                                        index3 += -1;
                                    if (index3 >= 0)
                                        dumperRouteNode = nodes[index3];
                                }
                                // Length is still left, so the next pass starts at the last part's
                                // far connection point, on the route beyond it.
                                if (investigationLength > 0)
                                {
                                    dividePoint = point1;

                                    return subContainerNode2;
                                }
                            }
                        }
                    }
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// T16ルートの分割before
        /// </summary>
        private List<ContainerNode> GetInsertT16Nodes(List<ContainerNode> nodes, ContainerNode divideRouteNode)
        {
            // Returns the nodes from the main node before divideRouteNode, through it, to the main
            // node after it, in original order. nodes is reversed so GetRouteToMainNode can walk
            // backwards with its forward loop. That backward walk starts with divideRouteNode,
            // which is dropped before reversing so the forward walk adds it only once. nodes is
            // reversed back in both branches. When no node precedes the route, the result holds at
            // most divideRouteNode itself.
            List<ContainerNode> targetNodes;
            targetNodes = new List<ContainerNode>();
            nodes.Reverse();
            GetRouteToMainNode(nodes, divideRouteNode, targetNodes);
            if (targetNodes.Count > 1)
            {
                //上記を逆にしたのでdivideRouteNodeが存在する。
                targetNodes.RemoveAt(0);
                targetNodes.Reverse();
                nodes.Reverse();
                GetRouteToMainNode(nodes, divideRouteNode, targetNodes);

            }
            else
                nodes.Reverse();

            return targetNodes;
        }
        /// <summary>
        /// Appends divideRouteNode and every node after it to targetNodes, stopping after the first
        /// main node that is not a cut-length node. Cut-length main nodes and other routes are
        /// passed through. Without such a stop, it runs to the end of the list.
        /// </summary>
        private void GetRouteToMainNode(List<ContainerNode> nodes, ContainerNode divideRouteNode, List<ContainerNode> targetNodes)
        {
            int index2;
            int index1 = 0;
            if (0 < nodes.Count)
            {
                do
                {
                    if (nodes[index1].IsRoute() && object.ReferenceEquals(nodes[index1], divideRouteNode))
                    {
                        targetNodes.Add(nodes[index1]);

                        index2 = index1 + 1;
                        if (index1 + 1 < nodes.Count)
                        {
                            do
                            {
                                if (nodes[index2].IsRoute())
                                {
                                    targetNodes.Add(nodes[index2]);
                                }
                                else
                                {
                                    targetNodes.Add(nodes[index2]);
                                   
                                    if (nodes[index2].IsMainNode() && !IsCutLengthNode(Database, nodes[index2]))
                                        return;
                                }
                                index2 += 1;
                            }
                            while (index2 < nodes.Count);
                        }
                    }
                    index1 += 1;
                }
                while (index1 < nodes.Count);
            }
        }

        /// <summary>
        /// Returns the ID of the parts subset to use for a route in the given material, first
        /// searching existing subsets in the route's parts language, ranked by the order stored in
        /// document settings. Failing that (ID 0), it copies the route node's current subset and
        /// edits its pipe to the material. A copy left with no pipe parts is deleted and 0
        /// returned. A copy whose first pipe has a name gets a name unique among subsets, is
        /// appended to the saved order, and its ID is returned.
        /// </summary>
        private uint GetPartsSubSetID(FacilityEntity routeEnt, string materialPath)
        {
            PartsSubSet newPartsSubSetEnt;
            ValleLia.Tools.PartsSubSetOrder subsetPathOrder;
            ValleLia.Tools.PartsID searchPartsID;
            uint id;
            PartsSubSet subSet;

            searchPartsID = new ValleLia.Tools.PartsID(materialPath);
            subsetPathOrder = new ValleLia.Tools.PartsSubSetOrder();
            subsetPathOrder.Load(DocumentSettings);

            id = GetSubsetToRoutePartsID(FindPartsSubSetEntities(routeEnt.PartsID.GetPartsLanguage(), FindEntities(typeof(PartsSubSet))),
                    subsetPathOrder, searchPartsID);

            if (id == 0)
            {
                newPartsSubSetEnt = null;
                subSet = FindPartsSubSet(routeEnt.GetContainerNode().PartsSubSetID);
                if (subSet != null)
                {
                    newPartsSubSetEnt = (PartsSubSet)CreateEntity(subSet);
                    newPartsSubSetEnt.EditPartsSubSetPipe(searchPartsID, null);
                }

                if (newPartsSubSetEnt != null && newPartsSubSetEnt.IsEmptyPipeParts())
                {
                    newPartsSubSetEnt.Delete();
                }
                else if (newPartsSubSetEnt != null && newPartsSubSetEnt.Pipes != null && newPartsSubSetEnt.Pipes.Count > 0 &&
                            !String.IsNullOrEmpty(newPartsSubSetEnt.Pipes[0].Name))
                {
                    DbEntities entities;
                    string name;

                    name = newPartsSubSetEnt.Pipes[0].Name;
                    entities = FindEntities(typeof(PartsSubSet));
                    newPartsSubSetEnt.Name = newPartsSubSetEnt.GetPartsSubSetName(name, entities);

                    subsetPathOrder.Add(newPartsSubSetEnt.Name);
                    subsetPathOrder.Save(DocumentSettings);

                    id = newPartsSubSetEnt.ID;

                }
            }
            return id;
        }
        /// <summary>
        /// Turns node into a T16 short pipe through work settings: Length in its default string
        /// form, T16 on, InnerFlange off. It also gets the language-specific duct short pipe folder
        /// as work path and shape type S.
        /// </summary>
        private void SetT16ShortPipe(ContainerNode node, double length)
        {
            ValleLia.Tools.SettingsProvider prms;
            ValleLia.Tools.PartsID pid;
            prms = new ValleLia.Tools.SettingsProvider();
            string key;
            double routeIndex = length;
            key = "Length";
            prms.set_Item(key, routeIndex.ToString());
            prms.set_Item("T16", "true");
            prms.set_Item("InnerFlange", "false");
            pid = ValleLia.Tools.PartsID.GetDuctShortPipeFolderPartsID().GetPartsIDByLanguage();
            node.SetWorkPath(pid.FolderFullID);
            node.SetWorkShapeType("S");
            node.WorkDuctParameter = prms;
        }

        /// <summary>
        /// Gives routeParentNode the work settings of a damper, using damperName both as mark text
        /// and as users code. Handle angle and line display are read from application parameters
        /// whose keys come from the damper parts tree path.
        /// </summary>
        private void SetDamper(ContainerNode routeParentNode, string damperName, int typeIndex, double length)
        {
            ValleLia.Tools.PartsID partsID;

            partsID = ValleLia.Tools.PartsID.GetDuctDamperFolderPartsID().GetPartsIDByLanguage();

            var damperParm = new ValleLia.Tools.SettingsProvider();
            damperParm.set_Item("DamperMarkText", damperName);
            damperParm.set_Item("UsersCode", damperName);
            damperParm.set_Item("Length", length.ToString());

            string path;
            path = null;
            // The key prefix is the parent tree item's path with backslashes turned into dots. If
            // the item or its parent isn't found, path stays null and the keys are just Handle and
            // DisplayLine.
            var partsItem = ValleLia.Application.SpotPartsTreeSystem.FindTreeItemAll(partsID);
            if (partsItem != null)
            {
                var partsItemItem = partsItem.Parent;
                if (partsItemItem != null) {
                    path = partsItemItem.FullPath;
                    path = @"Cmd.Parts.SpotParts." + path.Replace("\\", ".");
                }
            }


            // VD is used unless the DamperType value list has a non-empty entry at typeIndex.
            var damperType = "VD";

            var itemName = "DamperType";
            var items = ValleLia.Application.ValueLists[itemName];
            if (items != null)
            {
                var type = items.get_ValueOfIndex(typeIndex);
                if (!String.IsNullOrEmpty(type))
                    damperType = type;
            }

            damperParm.set_Item("DamperType", damperType);

            int displayType;
            double angle;
     
            var elem = "Handle";
            // Handle setting, default 1: 1 gives a work angle of -90, 2 gives -180, and anything
            // else gives 0.
            displayType = ValleLia.Application.Parameters.GetInt32(path + elem, 1);
            angle = 0;
            if (displayType == 1)
                angle = -90;
            else if(displayType == 2)
                angle = -180;

            routeParentNode.SetWorkAngle(angle);

            elem = "DisplayLine";
            // DisplayLine setting, default 0: 0 gives solid lines, 1 dashed, 2 none; other values
            // leave Lines unset.
            displayType = ValleLia.Application.Parameters.GetInt32(path + elem, 0);
            if (displayType == 0)
                damperParm.set_Item("Lines", "あり(実線)");
            else if (displayType == 1)
                 damperParm.set_Item("Lines", "あり(破線)");
            else if (displayType == 2)
                 damperParm.set_Item("Lines", "なし");

            // Work path, shape type and parameters are set together, so the node describes a part
            // from the damper folder.
            routeParentNode.SetWorkPath(partsID.FolderFullID);
            routeParentNode.SetWorkShapeType("S");
            routeParentNode.WorkDuctParameter = damperParm;
            
        }
        //モジュールがショートパイプを介してフランジで接続している形状の分割。
        private void DivideUnModuleRouteNode(ContainerNode mainNode, List<ContainerNode> selectNodes, List<ContainerNode> newRoutes)
        {
            // Acts only on a main node that is both a module and a route node. Each neighbouring
            // route that isn't in selectNodes and isn't a module route is split at its midpoint,
            // and the new node's movement is marked Proxy. The route between the new node and
            // mainNode is then added to newRoutes when one exists.
            ContainerNode node1;
            ContainerNode containerNode;
            Point dividePoint;
            if (mainNode != null && IsModuleNodeAndRouteNode(mainNode))
            {
                ContainerNode node2;
                foreach (var containerNode2 in mainNode.GetAroundRouteNodes())
                {
                    node1 = containerNode2;
                    if (!selectNodes.Contains(node1) && !IsModuleRouteNode(node1))
                    {
                        Line line = node1.Movement.GetLine();
                        dividePoint = line.Middle;
                        containerNode = DivideNode(node1, dividePoint);
                        SetMovement(containerNode, "Proxy");
                        node2 = GetBetweenRouteNode(containerNode, mainNode);
                        if (node2 != null)
                            newRoutes.Add(node2);
                    }
                }
            }
        }

        //nodeToNodesの不要なnarrower（真ん中のnarrower)を削除し、先頭、終端を接続する。 
        private void ReplaceNotchToDivideNode(List<ContainerNode> nodeToNodes, uint gasketID)
        {
            // Acts only on exactly four nodes A, B, C, D, where B has ID gasketID, and only when D
            // has a branching node X on the side away from C. It then joins A and C directly and
            // moves B between D and X.
            ContainerNode downGradeBranchNode;

            if (nodeToNodes != null && nodeToNodes.Count == 4 && nodeToNodes[1].ID == gasketID)
            {
                downGradeBranchNode = nodeToNodes[3].GetNodeToBranchingNodeOfOtherNodeSide(nodeToNodes[2]);
                if (downGradeBranchNode != null)
                {
                    // Each link is stored on both of its nodes, so every ReplaceOfNodeSide has a
                    // matching call on the other end. B's neighbours become D and X, A and C point
                    // at each other, and D and X point at B.
                    nodeToNodes[1].ReplaceOfNodeSide(nodeToNodes[0], nodeToNodes[3]);
                    nodeToNodes[1].ReplaceOfNodeSide(nodeToNodes[2], downGradeBranchNode);

                    nodeToNodes[0].ReplaceOfNodeSide(nodeToNodes[1], nodeToNodes[2]);
                    nodeToNodes[2].ReplaceOfNodeSide(nodeToNodes[1], nodeToNodes[0]);

                    nodeToNodes[3].ReplaceOfNodeSide(downGradeBranchNode, nodeToNodes[1]);
                    downGradeBranchNode.ReplaceOfNodeSide(nodeToNodes[3], nodeToNodes[1]);
                }
            }
        }

        /// <summary>
        /// Copies purpose codes onto single lines. It runs only with non-empty purposes and
        /// entities and a list that is null (any purpose) or non-empty. A single line whose purpose
        /// is found takes the note text code when QuoteCode is set, otherwise the CodePartsPath in
        /// path mode, otherwise an empty code. Linked entities on the line are then backed up.
        /// </summary>
        public static void ReplacePurposeMake(DbEntities purposeEnts, DbEntities ents, List<uint> list)
        {
            if (purposeEnts != null && purposeEnts.Count != 0 && ents != null && ents.Count != 0 && (list == null || (list.Count > 0)))
            {
                SingleLine item;
                Purpose purpose;
                FacilityEntity ent;
                DbEntity dbEnt;
                foreach (DbEntity entity in ents.Values)
                {
                    ent = entity as FacilityEntity;
                    if (ent != null && (list == null || list.Contains(ent.PurposeID)))
                    {
                        purpose = (Purpose)purposeEnts.Find(ent.PurposeID);
                        if (purpose != null)
                        {
                            item = ent as SingleLine;
                            if (item != null)
                            {
                                if (purpose.QuoteCode)
                                {
                                    item.CodePartsPathMode = false;
                                    item.Code = purpose.GetNoteTextCode();
                                }
                                else if (!String.IsNullOrEmpty(purpose.CodePartsPath))
                                {
                                    item.CodePartsPathMode = true;
                                    item.Code = purpose.CodePartsPath;
                                }
                                else
                                {
                                    item.CodePartsPathMode = false;
                                    item.Code = "";
                                }

                                foreach (var id2 in item.OnLineIDs)
                                {
                                    dbEnt = item.Database.FindEntity(id2);
                                    if (dbEnt != null && dbEnt.IsLinked())
                                    {
                                        dbEnt.Backup();
                                    }
                                }

                            }
                        }
                    }
                }

                // Every entity in ents, not only those matched above, goes through
                // ReplaceStandPipeLancePurposeMark with the same list.
                foreach (DbEntity dbEntity in ents.Values)
                {
                    dbEnt = dbEntity;
                    ReplaceStandPipeLancePurposeMark(purposeEnts, dbEnt, list);
                }
            }
        }

    }
}
