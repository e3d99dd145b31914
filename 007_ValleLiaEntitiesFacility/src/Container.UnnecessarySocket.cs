/*
 * Removes redundant socket nodes from the container's node network and adjusts the straight or
 * edge lengths of hopper, elbow and branch fittings so that one end reaches an adjacent route
 * part. The socket-removal methods scan every node flagged for remaking and join a qualifying
 * socket node's two route neighbours through ConnectNode, guided by a caller-supplied list of
 * route nodes being deleted. The public length setters share one sequence: check Nodes and the
 * entity, look up the entity's ContainerNode by ID, call Backup, compute new lengths from the
 * geometry, write only changed parameters, mark the node Remake and call CreateParts(0, null).
 * GetMaxStraightLength measures the same gap as a signed distance without changing anything, and
 * the move methods shift a joint or route node by a vector.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        /// <summary>
        /// Joins the route neighbours of "S" or "S(H)" socket nodes that are flagged for remaking,
        /// except where the node's entity is rectangular duct or both of its ports are the same
        /// size.
        /// </summary>
        private void RemoveDifferentDiameterToSameDiameterSocket(List<ContainerNode> deleteroutenodes)
        {

            foreach (ContainerNode node in nodes.GetAllNodes())
            {
                // Only nodes carrying one of the three remake flags are considered; all others
                // stay untouched.
                if (node.IsOnRemakeUnconditional() || node.IsOnRemakeSize() || node.IsOnRemakePoint())
                {
                    string shape = "S";
                    // Accepts shape "S" first and then "S(H)"; any other shape type skips the
                    // node.
                    if (node.Movement.ShapeType != shape)
                    {
                        shape = "S(H)";
                        if (node.Movement.ShapeType != shape) continue;
                    }
                    ContainerNode ec = node.GetRouteNode(0);    //ノードから出ている線
                    ContainerNode sc = node.GetRouteNode(1);    //ノードに向かっている線
                    // Proxy nodes, nodes that cannot turn and non-main nodes are left alone by
                    // this pass.
                    if (!node.Movement.IsProxy() && node.Movement.CanTurn() && node.IsMainNode())
                    {
                        FacilityEntity en = FindFacilityEntity(node);
                        if (en != null && !en.IsRectDuctParts())
                        {
                            // Both port 1 and port 2 must exist and match in size under the
                            // document's size table for the node to be kept; if either port is
                            // missing, the size check is skipped and the node may still be joined.
                            if (en.get_ChainedItem(1) != null && en.get_ChainedItem(2) != null && en.get_ChainedItem(1).IsEqualsSize(en.get_ChainedItem(2), Size.GetSizeTable(DocumentSettings)))
                            {
                                continue;
                            }
                            if (IsConnectRouteNode(ec, sc, true, true))
                            {
                                // If only the incoming neighbour sc is in the delete list, the two
                                // are swapped so that ConnectNode receives the to-be-deleted node
                                // as its second argument.
                                if (!deleteroutenodes.Contains(ec) && deleteroutenodes.Contains(sc))
                                {
                                    ContainerNode swapcn = ec;
                                    ec = sc;
                                    sc = swapcn;
                                }
                                ConnectNode(node, ec, sc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the route neighbours of shape "S" socket nodes that are flagged for remaking,
        /// either because they are proxies or because their entity is missing, is a question part
        /// or has both ports set.
        /// </summary>
        private void RemoveUnnecessitySocket(List<ContainerNode> deleteroutenodes)
        {
            foreach (ContainerNode node in nodes.GetAllNodes())
            {
                if (node.IsOnRemakeUnconditional() || node.IsOnRemakeSize() || node.IsOnRemakePoint())
                {
                    string shape = "S";
                    // Unlike the different-diameter pass, only the plain "S" shape qualifies here.
                    if (node.Movement.ShapeType != shape) continue;
                    ContainerNode ec = node.GetRouteNode(0);    //ノードから出ている線
                    ContainerNode sc = node.GetRouteNode(1);    //ノードに向かっている線
                    // A proxy node is joined whenever its two neighbours can be connected, with no
                    // entity lookup.
                    if (node.Movement.IsProxy())
                    {
                        if (IsConnectRouteNode(ec, sc, true, true))
                        {
                            if (!deleteroutenodes.Contains(ec) && deleteroutenodes.Contains(sc))
                            {
                                ContainerNode swapcn = ec;
                                ec = sc;
                                sc = swapcn;
                            }
                            ConnectNode(node, ec, sc);
                        }
                        // The continue keeps proxy nodes out of the entity test below, even when
                        // the connection check fails.
                        continue;
                    }
                    if (node.Movement.CanTurn() && node.IsMainNode())
                    {
                        var en = FindFacilityEntity(node);
                        // && binds tighter than ||, so this reads as: no entity, or a question
                        // part, or both port 1 and port 2 present.
                        if (en == null || en.IsQuestionParts() || en.get_ChainedItem(1) != null && en.get_ChainedItem(2) != null)
                        {
                            if (IsConnectRouteNode(ec, sc, true, true))
                            {
                                if (!deleteroutenodes.Contains(ec) && deleteroutenodes.Contains(sc))
                                {
                                    ContainerNode swapcn = ec;
                                    ec = sc;
                                    sc = swapcn;
                                }
                                ConnectNode(node, ec, sc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>直管長さのセット</summary>
        /// <param name="hopper">Hopper部品</param>
        /// <param name="route">Ｒｏｕｔｅ部品</param>
        /// <returns>更新の有無</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool HopperStraightLengthSetContainer(FacilityEntity hopper, FacilityEntity route)
        {
            //ガード節
            if (Nodes == null) return false;
            // Extends or strips the hopper's straight sections: with no route, both straight
            // lengths are folded out of Length; with a route, the gap to the route's facing port
            // is added to the straight length on the matching side.
            if (hopper == null) return false;

            ContainerNode node = GetNode(hopper.ID);
            // Route nodes are rejected; this method works only on fitting nodes.
            if (node == null || node.Movement.IsRoute()) { return false; }

            string value = null;
            // Length is required, and returning before Backup means a missing Length leaves
            // nothing recorded or changed.
            if (!hopper.GetParameter("Length", ref value)) { return false; }

            double length = StringConvert.ToDouble(value);
            double newlength = length;

            // Backup is taken before any node move or parameter write so the whole edit can be
            // restored together.
            Backup();

            //寸法の切り出し
            double startstraightlength = 0;
            double endstraightlength = 0;
            // A missing StraightLength1 or StraightLength2 counts as 0.
            if (hopper.GetParameter("StraightLength1", ref value))
            {
                startstraightlength = StringConvert.ToDouble(value);
            }
            if (hopper.GetParameter("StraightLength2", ref value))
            {
                endstraightlength = StringConvert.ToDouble(value);
            }
            double newstartstraightlength = startstraightlength;
            double newendstraightlength = endstraightlength;

            //移動
            Point movevector = new Point(0, 0, 0);
            // With no route, both straight sections are removed and the node shifts back along
            // port 1 by the start straight length.
            if (route == null)
            {
                ChainedItem startspi = hopper.get_ChainedItem(1);
                if (startspi != null && !hopper.IsDodgeBeam())
                {
                    // The shift is against the port 1 direction; it stays zero when there is no
                    // port 1 item or the hopper is a dodge-beam part.
                    movevector = -startspi.Vector * startstraightlength;
                }
                // Example: Length 500, StraightLength1 100, StraightLength2 50 gives a new Length
                // of 350, rounded to 4 decimals, with both straight lengths set to 0.
                newlength = Calc.Round(length - (endstraightlength + startstraightlength), 4);
                newstartstraightlength = 0;
                newendstraightlength = 0;

            }
            else
            {
                ChainedItem ep = null;
                ChainedItem sp = null;
                List<ContainerNode> nodes;
                // Tries port 1 and port 2 in turn and stops at the first side whose node chain
                // ends at the given route.
                for (int no = 1; no < 3; no++)
                {
                    nodes = node.GetNodesOfPortNoSide((short)no);
                    // The chain needs at least two nodes, and its last node must be the route
                    // entity's node.
                    if (nodes != null && nodes.Count > 1 && nodes[nodes.Count - 1].ID == route.ID)
                    {
                        // Walks from the route node back to the branching node on the far side;
                        // a null branch node is skipped below.
                        ContainerNode branchnode = nodes[nodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(nodes[nodes.Count - 2]);
                        if (branchnode != null) branchnode = branchnode.GetMainNode();
                        // A separate branching node beyond the route is given a "Node" movement
                        // with shape "S(S)" before the measurement.
                        if (branchnode != null && branchnode.IsSeparate())
                        {
                            ReplaceMovement(branchnode, "Node");
                            string shapetype = "S(S)";
                            branchnode.Movement.Set(shapetype);
                        }
                        // The route's port is found from the side it is entered on: entering at
                        // port 1 uses its port 2 item, and entering at port 2 uses its port 1
                        // item.
                        int portno = nodes[nodes.Count - 1].GetPortNo(nodes[nodes.Count - 2]);
                        if (portno == 1)
                        {
                            ep = route.get_ChainedItem(2);
                        }
                        else if (portno == 2)
                        {
                            ep = route.get_ChainedItem(1);
                        }

                        if (ep != null)
                        {
                            // sp is the hopper's own port on the side facing the route, taken from
                            // the first link of the chain.
                            int sportno = nodes[0].GetPortNo(nodes[1]);
                            sp = hopper.get_ChainedItem((short)sportno);
                            break;
                        }
                    }
                }

                if (ep != null && sp != null)
                {
                    // The gap is the offset from sp's point projected by ep to ep's point, and its
                    // length is the amount added to the straight section.
                    Point pp = ep.Project(sp.Point);
                    movevector = ep.Point - pp;
                    double cutlength = movevector.Length();
                    // A gap on port 1 lengthens StraightLength1 and keeps the move vector; a gap
                    // on port 2 lengthens StraightLength2.
                    if (sp.No == 1)
                    {
                        newstartstraightlength = cutlength + startstraightlength;
                    }
                    else
                    {
                        if (!hopper.IsDodgeBeam())
                        {
                            // On the port 2 side a hopper that is not a dodge-beam part is not
                            // moved, so only its length grows.
                            movevector = Point.Empty;
                        }
                        newendstraightlength = cutlength + endstraightlength;
                    }

                    // Example: Length 400 with a 25 gap gives 425, added to whichever straight
                    // length matched the side.
                    newlength = cutlength + length;
                }
            }

            // Dodge-beam hoppers are never moved, and a move vector that IsNear treats as zero
            // skips MoveNode and TrimNode.
            if (!hopper.IsDodgeBeam())
            {
                if (!movevector.IsNear())
                {
                    MoveNode(node, movevector);
                    TrimNode(node);
                }
            }

            //寸法設定
            if (route == null)
            {
                // Only changed values are written; with no route the straight lengths are written
                // before Length.
                if (newstartstraightlength != startstraightlength)
                {
                    hopper.SetParameter("StraightLength1", newstartstraightlength.ToString());
                }
                if (newendstraightlength != endstraightlength)
                {
                    hopper.SetParameter("StraightLength2", newendstraightlength.ToString());
                }
                if (newlength != length)
                {
                    hopper.SetParameter("Length", newlength.ToString());
                }
            }
            else
            {
                // With a route, Length is written before the straight lengths.
                if (newlength != length)
                {
                    hopper.SetParameter("Length", newlength.ToString());
                }
                if (newstartstraightlength != startstraightlength)
                {
                    hopper.SetParameter("StraightLength1", newstartstraightlength.ToString());
                }
                if (newendstraightlength != endstraightlength)
                {
                    hopper.SetParameter("StraightLength2", newendstraightlength.ToString());
                }
            }

            // The node is marked Remake and parts are rebuilt; true is returned even if no route
            // port matched and nothing changed.
            node.FlagOr = ContainerNode.WorkFlag.Remake;
            CreateParts(0, null);
            return true;
        }

        /// <summary>直管長さのセット</summary>
        /// <param name="elbow">エルボ部品</param>
        /// <param name="route">ルート部品</param>
        /// <returns>更新の有無</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool ElbowStraightLengthSetContainer(FacilityEntity elbow, FacilityEntity route)
        {
            //ガード節
            if (Nodes == null) return false;
            if (elbow == null) return false;

            // Same procedure as the hopper setter but for EdgeLength1 and EdgeLength2, and the
            // elbow node is never moved.
            ContainerNode node = GetNode(elbow.ID);
            if (node == null || node.Movement.IsRoute()) { return false; }

            // Backup is taken before the edge lengths are read, so any non-route elbow node is
            // backed up even if nothing changes.
            Backup();

            //寸法の切り出し
            double edgelengthlenght = 0;
            double sedgelength = 0;
            string value = null;
            if (elbow.GetParameter("EdgeLength1", ref value))
            {
                edgelengthlenght = StringConvert.ToDouble(value);
            }
            if (elbow.GetParameter("EdgeLength2", ref value))
            {
                sedgelength = StringConvert.ToDouble(value);
            }
            double newedgelengthlenght = edgelengthlenght;
            double newsedgelength = sedgelength;

            //移動
            if (route == null)
            {
                // With no route, both edge lengths are reset to 0.
                newedgelengthlenght = 0;
                newsedgelength = 0;
            }
            else
            {
                //寸法矯正
                ChainedItem ep = null;
                ChainedItem sp = null;
                List<ContainerNode> nodes;
                // Checks ports 1 and 2 for a chain ending at the route node, with the same
                // branching-node conversion and port pairing as the hopper setter.
                for (int no = 1; no < 3; no++)
                {
                    nodes = node.GetNodesOfPortNoSide((short)no);
                    if (nodes != null && nodes.Count > 1 && nodes[nodes.Count - 1].ID == route.ID)
                    {
                        ContainerNode branchnode = nodes[nodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(nodes[nodes.Count - 2]);
                        if (branchnode != null) branchnode = branchnode.GetMainNode();
                        if (branchnode != null && branchnode.IsSeparate())
                        {
                            ReplaceMovement(branchnode, "Node");
                            string shapetype = "S(S)";
                            branchnode.Movement.Set(shapetype);
                        }
                        int portno = nodes[nodes.Count - 1].GetPortNo(nodes[nodes.Count - 2]);
                        if (portno == 1)
                        {
                            ep = route.get_ChainedItem(2);
                        }
                        else if (portno == 2)
                        {
                            ep = route.get_ChainedItem(1);
                        }

                        if (ep != null)
                        {
                            int sportno = nodes[0].GetPortNo(nodes[1]);
                            sp = elbow.get_ChainedItem((short)sportno);
                            break;
                        }
                    }
                }

                if (ep != null && sp != null)
                {
                    // The gap between the elbow's port and the route's facing port is added to the
                    // edge length of the matching side: port 1 goes to EdgeLength1, any other port
                    // to EdgeLength2.
                    Point pp = ep.Project(sp.Point);
                    Point mv = ep.Point - pp;
                    double cutlength = mv.Length();
                    if (sp.No == 1)
                    {
                        newedgelengthlenght = cutlength + edgelengthlenght;
                    }
                    else
                    {
                        newsedgelength = cutlength + sedgelength;
                    }
                }
            }

            //寸法設定
            if (newedgelengthlenght != edgelengthlenght)
            {
                // Only edge lengths that differ from their current values are written back.
                elbow.SetParameter("EdgeLength1", newedgelengthlenght.ToString());
            }
            if (newsedgelength != sedgelength)
            {
                elbow.SetParameter("EdgeLength2", newsedgelength.ToString());
            }

            // Marks the node Remake and rebuilds parts; the result is true whenever the guards
            // pass.
            node.FlagOr = ContainerNode.WorkFlag.Remake;
            CreateParts(0, null);
            return true;
        }

        /// <summary>直管長さのセット</summary>
        /// <param name="branch">分岐部品</param>
        /// <param name="route">ルート部品</param>
        /// <returns>更新の有無</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool BranchStraightLengthSetContainer(FacilityEntity branch, FacilityEntity route)
        {
            //ガード節
            if (Nodes == null) return false;
            if (branch == null) return false;

            // Same procedure as the elbow setter but for three ports and EdgeLength1 to
            // EdgeLength3.
            ContainerNode node = GetNode(branch.ID);
            if (node == null || node.Movement.IsRoute()) { return false; }

            Backup();

            //寸法の切り出し
            double edgelengthlenght = 0;
            double sedgelength = 0;
            double tedgelength = 0;
            string value = null;
            if (branch.GetParameter("EdgeLength1", ref value))
            {
                edgelengthlenght = StringConvert.ToDouble(value);
            }
            if (branch.GetParameter("EdgeLength2", ref value))
            {
                sedgelength = StringConvert.ToDouble(value);
            }
            if (branch.GetParameter("EdgeLength3", ref value))
            {
                tedgelength = StringConvert.ToDouble(value);
            }
            double newedgelengthlenght = edgelengthlenght;
            double newsedgelength = sedgelength;
            double newtedgelength = tedgelength;

            //移動
            if (route == null)
            {
                // With no route, all three edge lengths are reset to 0.
                newedgelengthlenght = 0;
                newsedgelength = 0;
                newtedgelength = 0;
            }
            else
            {
                //寸法矯正
                ChainedItem ep = null;
                ChainedItem sp = null;
                List<ContainerNode> nodes;
                // Ports 1, 2 and 3 are searched in order for a chain that ends at the route.
                for (int no = 1; no < 4; no++)
                {
                    nodes = node.GetNodesOfPortNoSide((short)no);
                    if (nodes != null && nodes.Count > 1 && nodes[nodes.Count - 1].ID == route.ID)
                    {
                        ContainerNode branchnode = nodes[nodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(nodes[nodes.Count - 2]);
                        if (branchnode != null) branchnode = branchnode.GetMainNode();
                        if (branchnode != null && branchnode.IsSeparate())
                        {
                            ReplaceMovement(branchnode, "Node");
                            string shapetype = "S(S)";
                            branchnode.Movement.Set(shapetype);
                        }
                        int portno = nodes[nodes.Count - 1].GetPortNo(nodes[nodes.Count - 2]);
                        if (portno == 1)
                        {
                            ep = route.get_ChainedItem(2);
                        }
                        else if (portno == 2)
                        {
                            ep = route.get_ChainedItem(1);
                        }
                        else if (portno == 3)
                        {
                            // Entering the route at port 3 uses the route's port 1 item, the same
                            // as entering at port 2.
                            ep = route.get_ChainedItem(1);
                        }

                        if (ep != null)
                        {
                            int sportno = nodes[0].GetPortNo(nodes[1]);
                            sp = branch.get_ChainedItem((short)sportno);
                            break;
                        }
                    }
                }

                if (ep != null && sp != null)
                {
                    Point pp = ep.Project(sp.Point);
                    Point mv = ep.Point - pp;
                    double cutlength = mv.Length();
                    // Port 1 goes to EdgeLength1 and port 2 to EdgeLength2; any other port number,
                    // including 3, goes to EdgeLength3.
                    switch (sp.No)
                    {
                        case 1:
                            newedgelengthlenght = cutlength + edgelengthlenght;
                            break;
                        case 2:
                            newsedgelength = cutlength + sedgelength;
                            break;
                        default:
                            newtedgelength = cutlength + tedgelength;
                            break;
                    }
                }

            }

            //寸法設定
            if (newedgelengthlenght != edgelengthlenght)
            {
                // Each edge length is written only if it changed.
                branch.SetParameter("EdgeLength1", newedgelengthlenght.ToString());
            }
            if (newsedgelength != sedgelength)
            {
                branch.SetParameter("EdgeLength2", newsedgelength.ToString());
            }
            if (newtedgelength != tedgelength)
            {
                branch.SetParameter("EdgeLength3", newtedgelength.ToString());
            }

            // Marks the node Remake and rebuilds parts; the result is true whenever the guards
            // pass.
            node.FlagOr = ContainerNode.WorkFlag.Remake;
            CreateParts(0, null);
            return true;
        }

        /// <summary>直管長さの検索</summary>
        /// <param name="joint">継手部品</param>
        /// <param name="no">ポート番号</param>
        /// <returns>直管長さ</returns>
        public double GetMaxStraightLength(FacilityEntity joint, int no)
        {
            //ガード節
            if (Nodes == null) return 0;
            if (joint == null) return 0;

            // Returns the signed gap from the joint's port `no` to the first route port along that
            // side, or 0 when any lookup fails.
            ContainerNode node = GetNode(joint.ID);
            if (node == null || node.Movement.IsRoute()) { return 0; }

            List<ContainerNode> sn;
            ChainedItem ep = null;
            ChainedItem sp = null;
            List<ContainerNode> nodes = node.GetNodesOfPortNoSide((short)no);
            if (nodes != null && nodes.Count > 1)
            {
                // The chain used for measuring starts from the last node on the port side; fewer
                // than three nodes gives 0.
                sn = GetNodes_ToCutLengthNode(nodes[nodes.Count - 1]);
                if (sn != null && sn.Count > 2)
                {
                    // If the chain starts at the joint it is reversed, so the scan below runs from
                    // the far end.
                    if (sn[0].ID == node.ID)
                    {
                        sn.Reverse();
                    }
                    // ep is the port of the first route node after the start of the chain, taken
                    // on the side facing its predecessor.
                    for (int i = 0; i < sn.Count - 1; i++)
                    {
                        if (sn[i + 1].Movement.IsRoute())
                        {
                            int i2 = i + 1;
                            int portno = sn[i2].GetPortNo(sn[i]);
                            ep = GetChainedItem(sn[i2].ID, (short)portno);
                            break;
                        }
                    }
                    // No route node in the chain means there is nothing to measure.
                    if (ep == null) { return 0; }
                    int sportno = nodes[0].GetPortNo(nodes[1]);
                    sp = joint.get_ChainedItem((short)sportno);
                }
            }

            if (ep != null && sp != null)
            {
                Point pp = ep.Project(sp.Point);
                Point mv = ep.Point - pp;
                // The sign comes from the gap's component along the joint's port direction: a
                // positive component gives a positive length, and zero or negative gives a
                // negative one.
                if (sp.Vector.ComponentsOfVector(mv) > 0)
                {
                    // Example: a gap of length 12.345678 along the port direction returns
                    // 12.34568, rounded to 5 decimals.
                    double val = Calc.Round(mv.Length(), 5);
                    return val;
                }
                else
                {
                    double val = Calc.Round(-mv.Length(), 5);
                    return val;
                }
            }

            // Also reached when the port side has fewer than two nodes or sp could not be found.
            return 0;
        }

        /// <summary>ノードの移動(最小移動制限値以上であること)</summary>
        /// <param name="joint">継手部品</param>
        /// <param name="moveVector">移動量の差分ベクトル</param>
        /// <param name="remakeUnconditional">無条件再作成の指定</param>
        /// <returns>成功時はtrue,失敗(エラー)時はfalse</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool NodeMoveOnlyContainer(FacilityEntity joint, Point moveVector, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool remakeUnconditional)
        {
            //ガード節
            if (Nodes == null) return false;
            if (joint == null) return false;

            // Moves a non-route joint node and trims it, after a Backup; parts are not rebuilt
            // here.
            ContainerNode node = GetNode(joint.ID);
            if (node == null || node.Movement.IsRoute()) { return false; }

            Backup();
            // When remakeUnconditional is false, the node's flags are left as they are before the
            // move.
            if (remakeUnconditional)
            {
                node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
            // Unlike RouteNodeMoveOnlyContainer, the vector is not checked with IsNear here, so
            // MoveNode receives it as given.
            MoveNode(node, moveVector);
            TrimNode(node);

            return true;
        }

        /// <summary>ノードの移動(無条件再作成)</summary>
        /// <param name="joint">継手部品</param>
        /// <param name="moveVector">移動量の差分ベクトル</param>
        /// <returns>成功時はtrue,失敗(エラー)時はfalse</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool NodeMoveOnlyContainer(FacilityEntity joint, Point moveVector)
        {
            // This overload always requests the unconditional remake flag.
            return NodeMoveOnlyContainer(joint, moveVector, true);
        }

        /// <summary>経路ノードの移動(最小移動制限値以上であること)</summary>
        /// <param name="route">経路</param>
        /// <param name="moveVector">移動量の差分ベクトル</param>
        /// <returns>成功時はtrue,失敗(エラー)時はfalse</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]public bool RouteNodeMoveOnlyContainer(FacilityEntity route, Point moveVector)
        {
            //ガード節
            if (Nodes == null) return false;
            if (route == null) return false;
            // A vector that IsNear treats as zero returns false before any lookup or Backup.
            if (moveVector.IsNear()) { return false; }

            ContainerNode node = GetNode(route.ID);
            // Only route nodes are accepted here, the opposite of the joint methods above.
            if (node == null || !node.Movement.IsRoute()) { return false; }

            Backup();
            // The route node is always flagged for unconditional remake, and it is moved without a
            // TrimNode call.
            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            MoveNode(node, moveVector);

            return true;
        }
    }
}
