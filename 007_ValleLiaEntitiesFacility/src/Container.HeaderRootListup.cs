/*
 * Builds the plastic-pipe header tree used by the independent piping sheet, and chooses the node
 * sets used to refresh pipe data before listing. HeaderRootListup first scans the header entities
 * in entitylist, storing an EdaAttribute for each header, header port and first reached route in
 * edaAttrDic, and collects one PassNodelist slot per outgoing branch. It then expands those slots
 * level by level into rootList and records each new slot's header-level ancestor number in NElist,
 * before handing everything to CalcLengthRange. LeaveNodelist and seachuint keep nodes and
 * bend-route followers from being listed twice, and backDataRouteNo is a running counter shared by
 * ref with CreateEdaAttr and GetHeaderEndRoot. PackingUpdateAll and PackingUpdateArea only pick
 * the nodes to rescan (around one entity, the whole container, or the path between two entities)
 * and pass them to PackingUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;

using FE = ValleLia.Entities.Facility;
using SC = System.Collections;
using SD = System.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {

        //　独立配管シート対象部位から対象ノードを検索後、貫通物ノードの経路ノードすべてを独立配管シートで扱う
        //
        //　引数
        //  entitylist 対象部位と貫通物　０番目から処理ツリー順
        //  rootList　持ち出しシートに貫通物ノードを記載して貫通物のＩＤリストに変換する
        //  edaattrdic 貫通物と持ち出しノードの属性
        public int HeaderRootListup(ref List<FE.FacilityEntity> entitylist, ref List<List<DbEntity>[]> rootList,
                                    ref Dictionary<string, EdaAttribute> edaAttrDic, ref int backDataRouteNo)
        {
            // count is the return value; it gains one per L header and L90 part, the lengthed
            // ports of T and C headers, what GetHeaderEndRoot returns, and one per branch slot
            // expanded from the second pass on.
            int count = 0;
            // LeaveNodelist holds every node already placed in the tree, with header and part
            // nodes added first; the expansion passes check it so a node reached twice is listed
            // only once.
            List<ContainerNode> LeaveNodelist = new List<ContainerNode>();
            // PassNodelist is the frontier: one slot per outgoing branch, null where a slot has no
            // usable branch, in header port order; its positions index rootents, strlist and
            // N2elist in each pass.
            List<ContainerNode> PassNodelist = new List<ContainerNode>();
            // ent gathers the header-level entities, and the upstream chain of the first header is
            // inserted in front of them; it becomes rootList level 0.
            List<DbEntity> ent = new List<DbEntity>();
            // LeaveNodelist2 stays null for L headers and parts; each T or C header replaces it
            // with a new empty list that is passed to CreateEdaAttr and GetHeaderEndRoot for that
            // header only.
            List<uint> LeaveNodelist2 = null;

            // mainheader is true only while entitylist[0] is processed; it decides whether
            // direction comes from the next entity or from the parent port.
            bool mainheader = true;

            int i = 0;
            int k;
            Pipe p;
            FacilityEntity bent;
            ContainerNode node = null;
            EdaAttribute edaAttr;
            EdaAttribute edaAttr2;

            // With an empty entitylist no attribute is made, level 0 gets an empty ent, the while
            // loop below never runs, and CalcLengthRange still runs.
            if (0 < entitylist.Count)
            {
                FacilityEntity ent1;
                FacilityEntity ent2;
                FacilityEntity nextent;
                ContainerNode bnode;
                ContainerNode[] bnodes;
                List<DbEntity> partsvec;

                int entsU = 0;
                int upper;
                int lower;
                int port;
                bool mainflow;

                do
                {
                    ent1 = entitylist[i];

                    // nextent is null for the last entity, so IsNormal is then called with a null
                    // second argument.
                    nextent = null;
                    if (i < (entitylist.Count - 1))
                    {
                        nextent = entitylist[i + 1];
                    }

                    // Entities that are neither a poly header nor a header part are skipped
                    // entirely: they join neither ent, LeaveNodelist nor edaAttrDic.
                    if (ent1.IsPolyHeader())
                    {
                        ent.Add(ent1);

                        LeaveNodelist.Add(ent1.ContainerNode);

                        // T and C headers take the multi-port branch further below; L and other
                        // single headers are handled here.
                        if (!ent1.IsPolyHeader_T() && !ent1.IsPolyHeader_C())
                        {
                            if (ent1.IsPolyHeader_L())
                            {
                                // The L header's own attribute is keyed by the bare ID; its
                                // direction comes from the vectors of ports 1 and 2 in an order
                                // chosen below.
                                edaAttr = new EdaAttribute();
                                node = ent1.ContainerNode;
                                // The first header orders the two vectors by IsNormal and by the
                                // port branch 0 leaves from, while a later header orders them by
                                // the port that faces its parent.
                                if (mainheader)
                                {
                                    ent2 = null;
                                    if (i < (entitylist.Count - 1))
                                    {
                                        ent2 = entitylist[i + 1];
                                    }

                                    if (IsNormal(ent1, ent2))
                                    {
                                        // In the normal case, branch 0 leaving at port 1 passes
                                        // (1, 2) and otherwise (2, 1); the non-normal case below
                                        // uses the opposite order for the same port test.
                                        if (1 == node.GetPortNo(node.get_Branch(0)))
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                            ent1.get_ChainedItem(2).Vector);
                                        }
                                        else
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                            ent1.get_ChainedItem(1).Vector);
                                        }
                                        // inNo is set only in this normal case; in every other
                                        // case it keeps whatever value a new EdaAttribute has.
                                        edaAttr.inNo = 1;
                                    }
                                    else
                                    {
                                        if (1 == node.GetPortNo(node.get_Branch(0)))
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                            ent1.get_ChainedItem(1).Vector);
                                        }
                                        else
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                            ent1.get_ChainedItem(2).Vector);
                                        }
                                    }
                                }
                                else
                                {
                                    // For a later header, a parent at port 1 passes (2, 1) and any
                                    // other parent port passes (1, 2), the same order as a
                                    // non-normal main header with branch 0 at port 1.
                                    if (1 == node.GetPortNo(node.Parent))
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                        ent1.get_ChainedItem(1).Vector);
                                    }
                                    else
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                        ent1.get_ChainedItem(2).Vector);
                                    }
                                }

                                // A null parent marks this attribute as a root for the parent
                                // climb done later in the expansion passes.
                                edaAttr.parent = null;
                                edaAttr.ID = ent1.ID;
                                edaAttr.LengthRange = 0;
                                // The indexer overwrites any earlier entry with the same key, so
                                // an ID met twice keeps only its last attribute.
                                edaAttrDic[ent1.ID.ToString()] = edaAttr;

                                //●ポリスタートの次のポリ管を取得する
                                //ポリ管が取得できたらポリ管開始ノードを登録。
                                //取得できなければ登録なし

                                if (mainheader && IsNormal(ent1, nextent))
                                {
                                    // The first header that is normal with respect to the next
                                    // entity continues in that entity, so it adds an empty slot
                                    // instead of a branch; the slot keeps position counts equal to
                                    // the later header ports.
                                    PassNodelist.Add(null);
                                }
                                else
                                {
                                    node = node.get_Branch(0);    //接続ノード
                                    // Non-route nodes such as fittings are skipped by following
                                    // branch 0 until a route node or the end of the chain.
                                    while (null != node && !node.Movement.IsRoute())
                                    {
                                        node = node.get_Branch(0);
                                    }

                                    // p stays null when the walk ran off the end of the chain,
                                    // which sends this header to the null slot below.
                                    p = null;
                                    if (null != node)
                                    {
                                        p = this.FindEntity(node.ID) as Pipe;
                                    }

                                    if (null != p && p.IsPolyPipe())
                                    {
                                        // This adds the route node found by the walk, the same
                                        // node CreateEdaAttr gets.
                                        PassNodelist.Add(node);
                                        // Where the multi-port path passes a port number, -1 is
                                        // passed here, and null takes the place of LeaveNodelist2.
                                        CreateEdaAttr(-1,
                                                      ent1.ContainerNode,
                                                      node,
                                                      null,
                                                      ref edaAttrDic,
                                                      ref backDataRouteNo);
                                    }
                                    else
                                    {
                                        PassNodelist.Add(null);
                                    }

                                }
                                // Each L header adds one to count whether its slot is a node or
                                // null.
                                count = count + 1;
                            }
                            else
                            {
                                // Headers that are neither T, C nor L get a bare-ID entry with no
                                // flow direction and LengthRange 0, and add no PassNodelist slot
                                // and no count.
                                edaAttr = new EdaAttribute();
                                edaAttr.parent = null;
                                edaAttr.ID = ent1.ID;
                                edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;   //貫通部はラインで切っているので流れ方向は持たない
                                edaAttr.LengthRange = 0;
                                edaAttrDic[ent1.ID.ToString()] = edaAttr;
                            }
                        }
                        else
                        {
                            // A new list per T or C header, so nodes passed to CreateEdaAttr and
                            // GetHeaderEndRoot for one header don't carry over to the next.
                            LeaveNodelist2 = new List<uint>();

                            ContainerNode header = ent1.ContainerNode;     //コンテナノード

                            //持ち出しノードを登録
                            edaAttr = new EdaAttribute();
                            edaAttr.parent = null;
                            edaAttr.ID = ent1.ID;
                            edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;   //貫通部はラインで切っているので流れ方向は持たない
                            edaAttr.LengthRange = 0;
                            // This bare-ID attribute is still held in edaAttr until the port loop,
                            // so the inNo values set in the branches below are stored on it.
                            edaAttrDic[ent1.ID.ToString()] = edaAttr;

                            // upper is the port facing the parent and decides where flow enters
                            // the header; ports 1 and 2 are the straight-through ends.
                            upper = header.GetPortNo(header.Parent);
                            if (upper == 1)
                            {
                                if (IsNormal(ent1, nextent))
                                {
                                    edaAttr.inNo = 1;
                                    // With entry at port 1 and a normal continuation, flow runs
                                    // straight and ports keep their numbering (mainflow true).
                                    mainflow = true;             //ヘッダは直線的でよい
                                }
                                else
                                {
                                    // Entry at port 1 without a normal continuation treats the
                                    // flow as reversed: mainflow is false and inNo keeps its
                                    // initial value.
                                    mainflow = false;
                                }

                            }
                            else if (true == ent1.IsPolyHeader_T() && upper == 2)
                            {
                                // A T entered at port 2 mirrors the port-1 rule: a normal
                                // continuation sets inNo 2 with mainflow false, otherwise mainflow
                                // is true; a C entered at port 2 goes to the branch below instead.
                                if (IsNormal(ent1, nextent))
                                {
                                    edaAttr.inNo = 2;
                                    mainflow = false;
                                }
                                else
                                {
                                    mainflow = true;             //ヘッダは直線的でよい
                                }
                            }
                            else
                            {
                                //上流方向に対して枝専用のEdaAttr.inNoの値を決める

                                if (ent1.IsPolyHeader_T())
                                {
                                    // The entry port vector is negated to get the flow direction
                                    // into the header, which is then compared with port 1's
                                    // direction.
                                    if (EdaAttribute.EntityDirection.Up == GetHeaderDirection(ent1.get_ChainedItem((short)upper).Vector * -1, ent1.get_ChainedItem(1).Vector))
                                    {
                                        // When the flow into the entry port points Up relative to
                                        // port 1's vector, ports keep their numbering and inNo is
                                        // the entry port itself.
                                        mainflow = true;
                                        edaAttr.inNo = upper;
                                    }
                                    else
                                    {
                                        mainflow = false;
                                        // With the flow reversed, ports are mirrored: for a T with
                                        // N ports, port p maps to N + 3 - p, so with N = 5 port 3
                                        // maps to 5 and port 5 to 3. For other headers the offset
                                        // is 2, and with N = 5 port 2 maps to 5.
                                        edaAttr.inNo = ent1.ChainedItems.Count + (3 - upper);
                                    }
                                }
                                else
                                {
                                    if (EdaAttribute.EntityDirection.Up == GetHeaderDirection(ent1.get_ChainedItem((short)upper).Vector * -1, ent1.get_ChainedItem(1).Vector))
                                    {
                                        mainflow = true;
                                        edaAttr.inNo = upper;
                                    }
                                    else
                                    {
                                        mainflow = false;
                                        // Example for a non-T header with N = 4 ports: entry at
                                        // port 3 gives inNo 4 + 2 - 3 = 3, and entry at port 4
                                        // gives 2.
                                        edaAttr.inNo = ent1.ChainedItems.Count + (2 - upper);
                                    }
                                }
                            }

                            // entsU is reset per header; it ends as N - 2 for a T (ports 3 to N)
                            // and N - 1 for a C (ports 2 to N), so a 4-port T adds 2 and a 4-port
                            // C adds 3.
                            entsU = 0;
                            //持ち出しノードの昇順にポリ管のノードを登録
                            for (port = 1; port <= ent1.ChainedItems.Count; port++)
                            {
                                // Each port gets its own attribute, separate from the bare-ID
                                // entry made above.
                                edaAttr = new EdaAttribute();
                                if (1 == port)
                                {
                                    edaAttr.parent = null;
                                    edaAttr.ID = ent1.ID;
                                    edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;   //貫通部はラインで切っているので流れ方向は持たない
                                    edaAttr.LengthRange = 0;
                                    // Per-port attributes use the key "ID-port", such as "12-3",
                                    // apart from the bare-ID header key, so StartsWith on an ID
                                    // also matches these keys.
                                    edaAttrDic[ent1.ID.ToString() + "-" + port.ToString()] = edaAttr;
                                }
                                else if (2 == port)
                                {
                                    //ポリＴの場合は除外　持ち出し側は検索すべきではない
                                    edaAttr.parent = null;
                                    edaAttr.ID = ent1.ID;
                                    if (ent1.IsPolyHeader_T())
                                    {
                                        edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;   //貫通部はラインで切っているので流れ方向は持たない
                                        edaAttr.LengthRange = 0;
                                    }
                                    else
                                    {
                                        // With entry at port 1, port 2's direction compares the
                                        // flow entering at port 1 with port 2's vector; any other
                                        // entry port sets port 2 to Down.
                                        if (upper == 1)
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector * -1, ent1.get_ChainedItem(2).Vector);
                                        }
                                        else
                                        {
                                            edaAttr.EntDirection = EdaAttribute.EntityDirection.Down;
                                        }
                                        edaAttr.LengthRange = 1;
                                        // entsU counts the ports that carry a length; it is added
                                        // to count once the header is done.
                                        entsU++;
                                    }
                                    edaAttrDic[ent1.ID.ToString() + "-" + port.ToString()] = edaAttr;
                                }
                                else
                                {
                                    edaAttr.parent = null;
                                    edaAttr.ID = ent1.ID;

                                    if (ent1.IsPolyHeader_T())
                                    {
                                        // lower is the mirrored port number and is read only when
                                        // mainflow is false, in place of port.
                                        lower = ent1.ChainedItems.Count + (3 - port);
                                    }
                                    else
                                    {
                                        lower = ent1.ChainedItems.Count + (2 - port);
                                    }

                                    // Entry at port 1 and entry at port 2 take the same steps:
                                    // flow in through port 1 (mainflow) or port 2 (reversed) is
                                    // compared with the vector of the current port or of its
                                    // mirror.
                                    if (upper == 1)
                                    {
                                        if (mainflow)
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector * -1, ent1.get_ChainedItem((short)port).Vector);
                                        }
                                        else
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector * -1, ent1.get_ChainedItem((short)lower).Vector);
                                        }
                                    }
                                    else if (upper == 2)
                                    {
                                        if (mainflow)
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector * -1, ent1.get_ChainedItem((short)port).Vector);
                                        }
                                        else
                                        {
                                            edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector * -1, ent1.get_ChainedItem((short)lower).Vector);
                                        }

                                    }
                                    else
                                    {
                                        // For entry at a side port, the entry port itself, or the
                                        // port that mirrors to it when mainflow is false, is Down;
                                        // other ports are Down if parallel in XY to the entry
                                        // port's vector and Up otherwise.
                                        if (mainflow && upper == port)
                                        {
                                            edaAttr.EntDirection = EdaAttribute.EntityDirection.Down;
                                        }
                                        else if (!mainflow && upper == lower)
                                        {
                                            edaAttr.EntDirection = EdaAttribute.EntityDirection.Down;
                                        }
                                        else
                                        {
                                            Point pt1 = ent1.get_ChainedItem((short)upper).Vector;
                                            Point pt2 = new Point();
                                            if (mainflow)
                                            {
                                                pt2 = ent1.get_ChainedItem((short)port).Vector;
                                            }
                                            else
                                            {
                                                pt2 = ent1.get_ChainedItem((short)lower).Vector;
                                            }

                                            if (pt1.IsParallelXY(pt2))
                                            {
                                                edaAttr.EntDirection = EdaAttribute.EntityDirection.Down;
                                            }
                                            else
                                            {
                                                edaAttr.EntDirection = EdaAttribute.EntityDirection.Up;
                                            }
                                        }
                                    }
                                    // Every port from 3 up carries length and is counted in entsU,
                                    // whatever direction it got.
                                    edaAttr.LengthRange = 1;
                                    edaAttrDic[ent1.ID.ToString() + "-" + port.ToString()] = edaAttr;
                                    entsU++;

                                }
                            }

                            // bnodes is indexed by port minus 1 after any mirroring, so it holds
                            // one entry per port; a port number above ChainedItems.Count would be
                            // out of range.
                            bnodes = new ContainerNode[ent1.ChainedItems.Count];

                            //ポリヘッダ係留点に繋がっている枝ルートルートの取得
                            node = ent1.ContainerNode;         //見出し主管のノード
                            // Each branch of the header node is walked once, and the port it
                            // leaves from picks its slot in bnodes.
                            for (int j2 = 0; j2 < node.BranchNodeCount; ++j2)
                            {
                                // Example for a 5-port T with mainflow false: a branch at port 3
                                // goes to slot 5 + 3 - 3 = 5, that is bnodes[4], and one at port 1
                                // goes to slot 2.
                                port = node.GetPortNo(node.get_Branch(j2));
                                // Branch ports are mirrored in the same way as lower above, so
                                // bnodes lines up with the per-port attributes.
                                if (mainflow == false)
                                {
                                    if (true == ent1.IsPolyHeader_T())
                                    {
                                        if (2 == port)
                                        {
                                            port = 1;
                                        }
                                        else if (1 == port)
                                        {
                                            port = 2;
                                        }
                                        else
                                        {
                                            port = ent1.ChainedItems.Count + (3 - port);
                                        }
                                    }
                                    else
                                    {
                                        // For non-T headers port 1 is never mirrored; with N = 4,
                                        // port 2 maps to 4 and port 4 to 2.
                                        if (port > 1)
                                        {
                                            port = ent1.ChainedItems.Count + (2 - port);
                                        }
                                    }
                                }

                                // The walk follows branch 0 from the node attached at this port
                                // until a usable route, a stop node or the end of the chain.
                                bnode = node.get_Branch(j2);
                                while (null != bnode)     //接続ノード在りの場合
                                {
                                    // bent is only used by the stop test for non-route nodes
                                    // below.
                                    bent = this.FindEntity(bnode.ID) as FacilityEntity;

                                    //●ポリ管枝をポリ管ツリーに組み込む
                                    if (bnode.Movement.IsRoute())
                                    {
                                        p = this.FindEntity(bnode.ID) as Pipe;
                                        if (null == p || !p.IsPolyPipe())
                                        {
                                            // A non-plastic route ends this branch and its slot
                                            // stays null.
                                            bnodes[port - 1] = null;
                                            break;
                                        }

                                        // A near-zero route is passed over, and the walk goes on
                                        // to the next node to find a route with real length.
                                        if (!IsNearZeroRoute(p))
                                        {
                                            bnodes[port - 1] = bnode;
                                            // CreateEdaAttr gets the mapped port number, the
                                            // header node and the first plastic route with real
                                            // length, together with this header's LeaveNodelist2.
                                            CreateEdaAttr(port, node, bnode, LeaveNodelist2, ref edaAttrDic, ref backDataRouteNo);
                                            break;
                                        }
                                    }
                                    else if ((null != bent) && (bnode.Movement.IsJunction() || (true == bent.IsPolyHeader()) || (true == bent.IsPolyHeaderParts())))
                                    {
                                        // A junction, another header or a header part ends the
                                        // walk with bnode still set, so the slot keeps the null it
                                        // got when bnodes was created.
                                        break;
                                    }

                                    bnode = bnode.get_Branch(0);
                                }

                                // Running off the chain leaves bnode null, and the slot is set
                                // null.
                                if (null == bnode)
                                {
                                    bnodes[port - 1] = null;
                                }
                            }

                            //近傍に繋がっているポリ管のノードを登録
                            k = 3;
                            // Side slots start at port 3 for a T, whose port 2 is handled
                            // separately below, and at port 2 for a C; port 1 (bnodes[0]) feeds
                            // only the upstream chain of the first header.
                            if (true == ent1.IsPolyHeader_C())
                            {
                                k = 2;
                            }

                            // A header with fewer ports than the starting index adds no side
                            // slots.
                            if (k <= ent1.ChainedItems.Count)
                            {
                                // k turns from a port number into a bnodes index; a 5-port T adds
                                // bnodes[2], [3] and [4], and a 3-port C adds bnodes[1] and [2].
                                k--;
                                do
                                {
                                    // The slot is added whether null or not, so a header adds
                                    // exactly as many slots as entsU counts: one per lengthed
                                    // port.
                                    ContainerNode node2 = bnodes[k];
                                    if (null != node2)
                                    {
                                        PassNodelist.Add(node2);
                                    }
                                    else
                                    {
                                        PassNodelist.Add(null);
                                    }


                                    k++;
                                }
                                while (k + 1 <= ent1.ChainedItems.Count);
                            }

                            // Only the first header gets the upstream chain toward its trunk root,
                            // through port 1, and it is placed ahead of it.
                            if ((mainheader == true) && (null != bnodes[0]))
                            {

                                // Only a T, or a C whose mainflow is true, gets the upstream
                                // chain; a reversed C adds nothing for port 1.
                                if (true == ent1.IsPolyHeader_T() || (true == ent1.IsPolyHeader_C() && (true == mainflow)))
                                {

                                    partsvec = new List<DbEntity>();
                                    List<ContainerNode> tmpnVec = new List<ContainerNode>();
                                    //ポリヘッドと接続しているポリ管ルートを取得
                                    //根元（合流口）から先頭のルートに至るポリ管ルートのリスト
                                    node = bnodes[0];

                                    // upper is reused to hold GetHeaderEndRoot's return value,
                                    // which is added to count only if partsvec came back
                                    // non-empty; the key passed is port 1's attribute key.
                                    upper = GetHeaderEndRoot(node, partsvec, ref LeaveNodelist2, ref tmpnVec, ref edaAttrDic, ent1.ID.ToString() + "-1", ref backDataRouteNo);

                                    if (partsvec.Count > 0)
                                    {
                                        k = partsvec.Count - 1;
                                        // k is Count - 1 and Count is above zero here, so this
                                        // guard always holds.
                                        if (k >= 0)
                                        {
                                            do
                                            {
                                                // Inserting from last to first at index 0 keeps
                                                // partsvec's order at the front of ent; PassNodelist
                                                // gets the same treatment so both lists stay
                                                // parallel.
                                                ent.Insert(0, partsvec[k]);
                                                k--;
                                            }
                                            while (k >= 0);
                                        }

                                        if (tmpnVec.Count > 0)
                                        {
                                            k = tmpnVec.Count - 1;
                                            if (k >= 0)
                                            {
                                                do
                                                {
                                                    PassNodelist.Insert(0, tmpnVec[k]);
                                                    k--;
                                                }
                                                while (k >= 0);
                                            }
                                        }
                                        count += upper;
                                    }
                                }
                            }


                            //ポリＴの場合２番目はup/down所属となるので次の処理で対応する
                            ContainerNode rnode;
                            // On a T, port 2 goes to the up or down group, so its chain is added
                            // directly to PassNodelist instead of as a side slot.
                            if (ent1.IsPolyHeader_T() && null != bnodes[1])
                            {
                                // The entity at T port 2 continues the chain directly instead of
                                // becoming a side slot.
                                rnode = bnodes[1];
                                partsvec = new List<DbEntity>();
                                // PassNodelist itself is passed here instead of a temporary list,
                                // and count gains the return value without any check on partsvec.
                                upper = GetHeaderEndRoot(rnode, partsvec, ref LeaveNodelist2, ref PassNodelist, ref edaAttrDic, ent1.ID.ToString() + "-2", ref backDataRouteNo);
                                count += upper;
                            }

                            // The header's lengthed ports are added to count last.
                            count += entsU;
                        }
                    }
                    else if (ent1.IsPolyHeaderParts())
                    {
                        // A header part joins ent and LeaveNodelist in the same way as a header.
                        ent.Add(ent1);

                        LeaveNodelist.Add(ent1.ContainerNode);

                        edaAttr = new EdaAttribute();
                        ContainerNode node3 = ent1.ContainerNode;
                        // Only an L90 part has a flow direction and adds to count; other parts are
                        // plain pass-throughs.
                        if (true == node3.IsShapeL90())
                        {
                            // An L90 part orders the port 1 and 2 vectors by the same rules as an
                            // L header: IsNormal and branch 0 for the first entity, the parent
                            // port for later ones.
                            if (mainheader)
                            {
                                ent2 = nextent;

                                if (IsNormal(ent1, ent2))
                                {
                                    if (1 == node3.GetPortNo(node3.get_Branch(0)))
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                        ent1.get_ChainedItem(2).Vector);
                                    }
                                    else
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                        ent1.get_ChainedItem(1).Vector);
                                    }
                                    // As for the L header, inNo is set only when the first entity
                                    // is normal to the next one.
                                    edaAttr.inNo = 1;
                                }
                                else
                                {
                                    if (1 == node3.GetPortNo(node3.get_Branch(0)))
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                        ent1.get_ChainedItem(1).Vector);
                                    }
                                    else
                                    {
                                        edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                        ent1.get_ChainedItem(2).Vector);
                                    }
                                }
                            }
                            else
                            {
                                // A parent at port 1 passes (2, 1), and any other parent port
                                // passes (1, 2).
                                if (1 == node3.GetPortNo(node3.Parent))
                                {
                                    edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(2).Vector,
                                                                    ent1.get_ChainedItem(1).Vector);
                                }
                                else
                                {
                                    edaAttr.EntDirection = GetHeaderDirection(ent1.get_ChainedItem(1).Vector,
                                                                    ent1.get_ChainedItem(2).Vector);
                                }
                            }
                            count += 1;
                        }
                        else
                        {
                            edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;  //貫通部はラインで切っているので流れ方向は持たない。ヘッダのみ流れ方向を持つ
                        }

                        //持ち出しノードの登録
                        edaAttr.parent = null;  //根元であることを意味する
                        edaAttr.ID = ent1.ID;
                        edaAttr.LengthRange = 0;
                        // The part's entry is stored under its bare ID after the direction is
                        // chosen, overwriting any earlier entry for that ID.
                        edaAttrDic[ent1.ID.ToString()] = edaAttr;

                        if (true == node3.IsShapeL90())
                        {
                            //ポリヘッダ係留点の（横方向の）自下流に繋がっている枝ルートルートの取得
                            if (mainheader == true && IsNormal(ent1, nextent))
                            {
                                // The first part normal to the next entity continues into it, so
                                // it takes an empty slot, the same as the L header case.
                                PassNodelist.Add(null);
                            }
                            else
                            {
                                // The walk starts from the part's branch 0 and skips non-route
                                // nodes, as for the L header.
                                node = node3.get_Branch(0);    //接続ノード
                                while (null != node && !node.Movement.IsRoute())
                                {
                                    node = node.get_Branch(0);
                                }

                                p = null;
                                if (null != node)
                                {
                                    p = this.FindEntity(node.ID) as Pipe;
                                }

                                // Unlike the header case, this adds the route node itself and also
                                // skips near-zero routes.
                                if (null != p && p.IsPolyPipe() && !IsNearZeroRoute(p))
                                {
                                    PassNodelist.Add(node);
                                    CreateEdaAttr(-1,
                                                  node3,
                                                  node,
                                                  null,
                                                  ref edaAttrDic,
                                                  ref backDataRouteNo);
                                }
                                else
                                {
                                    PassNodelist.Add(null);
                                }

                            }
                        }

                    }

                    // Only entitylist[0] is treated as the main header; every later entity takes
                    // its direction from its parent port.
                    mainheader = false;
                    // Entities are visited strictly in list order, which fixes the order of ent
                    // and of the header-level slots.
                    i++;
                }
                while (i < entitylist.Count);
            }

            // rootList entry 0 is always the single header-level list, even when entitylist is
            // empty, so callers can index by level.
            List<DbEntity>[] rootents = new List<DbEntity>[1];
            rootents[0] = ent;
            // Add appends, so if rootList already holds entries this call's level 0 follows them
            // instead of sitting at index 0.
            rootList.Add(rootents);

            // NElist keeps one list per level, parallel to rootList, holding for each slot the
            // number of the header-level slot it descends from.
            List<List<int>> NElist = new List<List<int>>();
            List<int> N2elist = new List<int>();

            i = 0;
            if (0 < PassNodelist.Count)
            {
                // Example: four header-level slots give N2elist [1, 2, 3, 4], null slots included.
                do
                {
                    // The header level numbers its slots 1 to n in PassNodelist order; deeper
                    // levels inherit these numbers through NElist.
                    N2elist.Add(i + 1);
                    ++i;
                }
                while (i < PassNodelist.Count);
            }

            NElist.Add(N2elist);

            // i is now the pass number starting at 1; it selects NElist[i - 1], decides between
            // reusing and creating attributes, and is passed to GetHeaderDirection.
            i = 1;

            // strlist starts empty and is only read from pass 2 on, after strlist2 of the previous
            // pass has replaced it.
            List<String> strlist = new List<String>();
            List<String> strlist2;

            // seachuint collects the follower IDs of bend routes across all passes, and any entity
            // found there is not recorded again.
            List<uint> seachuint = new List<uint>();
            List<uint> tmp2Id;

            // Each pass turns the current frontier into one rootList array and builds the next
            // frontier in tmpN2list.
            while (PassNodelist.Count > 0)
            {
                strlist2 = new List<String>();
                N2elist = new List<int>();
                //●持ち出しノード順序との整合性のために順序に注意

                //次の持ち出しのリスト
                List<ContainerNode> tmpN2list = new List<ContainerNode>();

                edaAttr = null;
                // rootents has one element per slot; null slots and slots already in LeaveNodelist
                // leave their element null, so rootList arrays may hold null lists.
                rootents = new List<DbEntity>[PassNodelist.Count];

                // j is the slot position within PassNodelist and the index into rootents, strlist
                // and the previous NElist level.
                int j = 0;

                ContainerNode node4;
                uint Id;

                //持ち出しノードの数だけ

                foreach (ContainerNode sonombu in PassNodelist)
                {
                    if (null != sonombu)
                    {
                        node4 = sonombu;
                        // node trails one step behind node4 during the walk, so
                        // GetNumberingNodeOfOtherNodeSide knows which side it came from; it starts
                        // as the slot node itself.
                        node = sonombu;
                        ////持ち出しノードにつながっているルートを集計する

                        if (!LeaveNodelist.Contains(sonombu))
                        {
                            // Id is the reference entity passed to GetHeaderDirection along this
                            // slot's chain; it stays 0 until an entity with a flow direction is
                            // recorded.
                            Id = 0;
                            // rnA collects the entities recorded for this slot, the slot's own
                            // entity first and then the chain behind it.
                            List<DbEntity> rnA = new List<DbEntity>();
                            // The slot node is marked as taken before the walk, so the walk and
                            // later passes stop on it.
                            LeaveNodelist.Add(sonombu);

                            bent = this.FindEntity(sonombu.ID) as FacilityEntity;

                            if ((null != bent) && (!seachuint.Contains(bent.ID)))
                            {
                                // GetBendRouteIDs may return null or a single ID, and neither adds
                                // anything to seachuint.
                                tmp2Id = bent.GetBendRouteIDs();

                                if ((null != tmp2Id) && (tmp2Id.Count > 1))
                                {

                                    // Index 0 is the root of the bend route and is dropped so only
                                    // the followers are marked as already searched; a list of one
                                    // element adds nothing.
                                    tmp2Id.RemoveAt(0);                                                  //根っこの要素は除く
                                    seachuint.AddRange(tmp2Id);
                                }

                                // An entity already claimed by another bend route, with no plastic
                                // pipe, or of near-zero length is not recorded, so it gets no
                                // attribute and no BackDataNo.
                                if (!seachuint.Contains(bent.ID) && this.IsContainPolyPipe(bent) && (false == this.IsNearZeroRoute(bent)))
                                {
                                    // Only entities that pass all three tests are added to rnA;
                                    // others are still walked past.
                                    rnA.Add(bent);

                                    if (i == 1)
                                    {
                                        // On the first pass the header-level attribute already
                                        // exists, keyed by the bare entity ID, so it is reused
                                        // rather than recreated; a missing key throws
                                        // KeyNotFoundException here.
                                        edaAttr = edaAttrDic[bent.ID.ToString()];
                                    }
                                    else
                                    {
                                        edaAttr = new EdaAttribute();

                                        // strlist holds, per position j, the key of the node that
                                        // produced this pass's node in the previous pass; its
                                        // order must match PassNodelist, which is why tmpN2list
                                        // and strlist2 are filled together below.
                                        edaAttr2 = edaAttrDic[strlist[j]];
                                        edaAttr.parent = edaAttr2;
                                        edaAttr2.branches.Add(edaAttr);

                                        edaAttr.ID = bent.ID;
                                        // Direction for a slot entity is asked with reference ID 0
                                        // and the current pass number.
                                        edaAttr.EntDirection = this.GetHeaderDirection(sonombu, ref edaAttrDic, 0, i);
                                        if (bent.ContainerNode.Movement.IsRoute())
                                        {
                                            edaAttr.LengthRange = 1;
                                            // backDataRouteNo is shared by ref across all calls,
                                            // so each recorded route gets the next number in
                                            // discovery order; reordering the passes changes the
                                            // numbering.
                                            backDataRouteNo++;
                                            edaAttr.BackDataNo = backDataRouteNo;
                                        }
                                        else
                                        {
                                            edaAttr.LengthRange = 0;
                                        }
                                        edaAttrDic[bent.ID.ToString()] = edaAttr;

                                        // An entity with direction Non leaves Id at 0, so the
                                        // chain behind it is also given no reference entity.
                                        if (EdaAttribute.EntityDirection.Non != edaAttr.EntDirection)
                                        {
                                            Id = bent.ID;
                                            if (EdaAttribute.EntityDirection.Right == edaAttr.EntDirection)
                                            {
                                                var wattr2 = edaAttr;
                                                var wattr = edaAttr.parent;
                                                if (null != wattr)
                                                {
                                                    wattr2 = wattr;
                                                    // The loop climbs parent links until an attribute
                                                    // whose parent is null, the root that the header
                                                    // stage created.
                                                    while (null != (wattr = wattr2.parent))
                                                    {
                                                        wattr2 = wattr;
                                                    }
                                                }
                                                // The check guards the entitylist[0] read below,
                                                // since the header stage may have produced no
                                                // entities.
                                                if (0 < entitylist.Count)
                                                {
                                                    if (EdaAttribute.EntityDirection.Down == wattr2.EntDirection)
                                                    {
                                                        uint entsid = wattr2.ID;
                                                        if (entitylist[0].ID == entsid)
                                                        {
                                                            bool entf = false;
                                                            // Walks the later non-route entities once the root
                                                            // is the first entity and flows Down: the first
                                                            // matching-direction key gets its LengthRange
                                                            // raised, and on the next non-route entity one count
                                                            // is taken back from the first key.
                                                            for (int entl = 1; entl < entitylist.Count; entl++)
                                                            {
                                                                if (entitylist[entl].IsRoute())
                                                                {
                                                                    continue;
                                                                }

                                                                if (entf)
                                                                {
                                                                    // Dictionary key order is not guaranteed by the
                                                                    // framework, so "first" is whichever key enumeration
                                                                    // yields first; with no insertions removed it is
                                                                    // normally the earliest added entry.
                                                                    string first = edaAttrDic.Keys.FirstOrDefault();
                                                                    if (null != first)
                                                                    {
                                                                        edaAttrDic[first].LengthRange--;
                                                                        break;
                                                                    }
                                                                    continue;
                                                                }

                                                                foreach (var wo in edaAttrDic.Keys)
                                                                {
                                                                    if (wo.StartsWith(entitylist[entl].ID.ToString()))
                                                                    {
                                                                        var wo2 = edaAttrDic[wo];
                                                                        if (wo2.EntDirection == wattr2.EntDirection)
                                                                        {
                                                                            wo2.LengthRange++;
                                                                            entf = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                            // The chain walk starts from the slot node's branch 0; with no branch
                            // the slot records only its own entity.
                            node4 = node4.get_Branch(0);

                            if (null != node4)     //接続ノード在りの場合
                            {
                                // A junction ends the chain and is neither added to LeaveNodelist
                                // nor recorded.
                                while (!node4.Movement.IsJunction())
                                {
                                    // A node already in LeaveNodelist stops the walk, which keeps
                                    // a loop or a shared node from being listed twice.
                                    if (LeaveNodelist.Contains(node4))
                                    {
                                        break;
                                    }

                                    LeaveNodelist.Add(node4);

                                    bent = this.FindEntity(node4.ID) as FacilityEntity;

                                    if ((null != bent) && (!seachuint.Contains(bent.ID)))
                                    {
                                        //●ポリ管枝をポリ管ツリーに組み込む

                                        if (bent.IsRoute())
                                        {
                                            p = this.FindEntity(bent.ID) as Pipe;
                                            // A non-plastic route ends the chain; entities
                                            // recorded before it stay in rnA.
                                            if (null == p || (true != p.IsPolyPipe()))
                                            {
                                                break;
                                            }
                                        }

                                        // Bend-route followers are marked here as well, so a chain
                                        // that passes a bend route's root skips the followers
                                        // later in this pass and in later passes.
                                        tmp2Id = bent.GetBendRouteIDs();

                                        if ((null != tmp2Id) && (tmp2Id.Count > 1))
                                        {
                                            tmp2Id.RemoveAt(0);                                                  //根っこの要素は除く
                                            seachuint.AddRange(tmp2Id);
                                        }

                                        if (!seachuint.Contains(bent.ID) && this.IsContainPolyPipe(bent) && (false == this.IsNearZeroRoute(bent)))
                                        {
                                            rnA.Add(bent);

                                            edaAttr2 = new EdaAttribute();
                                            // Each recorded entity is parented to the previous
                                            // one, so the chain forms a single line of attributes
                                            // below the slot's attribute.
                                            edaAttr2.parent = edaAttr;                                            //持ち出しノードの枝ノード

                                            if (null != edaAttr)
                                            {
                                                edaAttr.branches.Add(edaAttr2);
                                            }

                                            edaAttr2.ID = bent.ID;
                                            // Chain entities take their direction relative to Id,
                                            // the first directed entity of this slot, or 0 if
                                            // there is none yet.
                                            edaAttr2.EntDirection = this.GetHeaderDirection(node4, ref edaAttrDic, Id, i);
                                            if (bent.ContainerNode.Movement.IsRoute())
                                            {
                                                edaAttr2.LengthRange = 1;
                                                backDataRouteNo++;
                                                edaAttr2.BackDataNo = backDataRouteNo;
                                            }
                                            else
                                            {
                                                edaAttr2.LengthRange = 0;
                                            }
                                            edaAttrDic[bent.ID.ToString()] = edaAttr2;

                                            // Id keeps the first entity on this branch that has a
                                            // flow direction, and later entities take their
                                            // direction relative to it.
                                            if ((0 == Id) && (EdaAttribute.EntityDirection.Non != edaAttr2.EntDirection))
                                            {
                                                Id = bent.ID;
                                            }

                                            edaAttr = edaAttr2;
                                        }
                                    }

                                    // lcount is tmpN2list's size before the call, so a change
                                    // after it shows whether side branches were added at
                                    // beforenode.
                                    int lcount = tmpN2list.Count;
                                    ContainerNode beforenode = node4;
                                    // GetNumberingNodeOfOtherNodeSide may append side branches to
                                    // tmpN2list; a changed count marks beforenode as their parent,
                                    // whose ID is kept in strlist2 for the next pass.
                                    node4 = node4.GetNumberingNodeOfOtherNodeSide(node, tmpN2list);
                                    node = beforenode;

                                    if (lcount != tmpN2list.Count)
                                    {
                                        strlist2.Add(beforenode.ID.ToString());
                                    }


                                    // A null next node means the chain has no continuation, and
                                    // the walk for this slot ends.
                                    if (null == node4)
                                    {
                                        break;
                                    }

                                }
                            }

                            // rnA is stored even when empty, which tells this slot apart from a
                            // skipped one that stays null.
                            rootents[j] = rnA;

                            // N2elist is padded with the previous level's entry at j until it is
                            // as long as tmpN2list, so every new branch carries its ancestor's
                            // number; with edalist shorter than j this throws
                            // ArgumentOutOfRangeException.
                            List<int> edalist = NElist[i - 1];

                            int jj = N2elist.Count;
                            if (jj < tmpN2list.Count)
                            {
                                do
                                {
                                    // Example: previous level [1, 2, 3], slot 0 adds one branch
                                    // and slot 2 adds two, giving N2elist [1, 3, 3].
                                    N2elist.Add(edalist[j]);

                                    jj++;
                                }
                                while (jj < tmpN2list.Count);
                            }
                            j = j + 1;
                            // Only branches below the first pass add to the return count;
                            // header-level items were already counted while scanning entitylist.
                            if (i > 1)
                            {
                                ++count;
                            }
                        }
                        else
                        {
                            // A slot already in LeaveNodelist records nothing and adds to neither
                            // count nor N2elist; only j advances.
                            j = j + 1;
                        }

                    }
                    else
                    {
                        // A null slot still advances j so rootents, strlist and N2elist indexes
                        // stay aligned with PassNodelist positions; skipping this would shift
                        // every later entry to the wrong parent.
                        j = j + 1;
                    }
                }

                // Each pass adds one array to rootList and one list to NElist, so the two stay the
                // same length.
                rootList.Add(rootents);
                NElist.Add(N2elist);

                // The branches found in this pass become the next frontier, and strlist2 becomes
                // the parent keys that pass reads.
                PassNodelist = tmpN2list;
                strlist = strlist2;

                i = i + 1;
                // Expansion stops after three passes beyond the header level (i runs 1 to 3), so
                // branches deeper than that are never added to rootList or NElist even if
                // PassNodelist is still non-empty.
                if (i > 3)
                {
                    break;
                }
            }//while(PassNodelist.Count > 0)

            // Lengths are computed only after all levels are collected, because they depend on the
            // full parent and child structure in rootList and NElist.
            CalcLengthRange(ref rootList, NElist, ref edaAttrDic);

            // count is independent of rootList's size; it sums the header-level counts and the
            // branch slots from pass 2 on.
            return count;
        }



        //------------------------------------------------------
        //独立配管シート用
        //------------------------------------------------------
        /// <summary>
        /// リストアップの前処理として使用する
        /// エンティティが更新されたときにポリ管情報を更新する
        /// (追加なら最新のエンティティ情報　削除なら削除するエンティティ情報を更新対象として渡す。)
        /// </summary>
        public bool PackingUpdateAll(FacilityEntity fent, bool reverse)
        {
            //全ポリ管から情報を再取得する
            //再取得エリアはfentの該当コンテナを使用する。
            //fent entityがnullの場合はコンテナ全て

            ContainerNodeCollection scannodes;
            // For a given entity, the scan covers both directions from its node, with junctions
            // included, instead of the whole container.
            if (fent != null)
            {
                // The scan is set up to follow the route both downstream and upstream from the
                // entity's node, with junctions added to the result.
                GetRouteArg arg = new GetRouteArg();
                arg.JunctionFlag = false;
                arg.LowerFlag = true;
                arg.UpperFlag = true;
                arg.AddJunction = true;
                scannodes = GetNodesWithParameter(arg, fent.ContainerNode);
            }
            else
            {
                // A null entity rescans every node in the container.
                scannodes = this.GetAllNodes();
            }

            // The reverse flag is passed through unchanged, and PackingUpdate's result is returned
            // as is.
            bool rt = this.PackingUpdate(scannodes, reverse);
            return rt;

        }
        public bool PackingUpdateArea(FacilityEntity fent1, FacilityEntity fent2, bool reverse)
        {
            //全ポリ管から情報を再取得する
            //再取得エリアはfent1とfent2で指定した範囲

            ContainerNodeCollection scannodes = null;
            // If either entity or its node is missing, or no path is found between them, scannodes
            // stays null and PackingUpdate gets null.
            if (fent1 != null && fent2 != null)
            {
                List<ContainerNode> work;
                // Both nodes are looked up in this container by entity ID; an entity with no node
                // here leaves the scan set null.
                ContainerNode cnode1 = this.GetNode(fent1.ID);
                ContainerNode cnode2 = this.GetNode(fent2.ID);
                if (cnode1 != null && cnode2 != null)
                {
                    //目的のスキャンエリアをリストアップ
                    work = cnode1.GetBetweenNodes(cnode2);
                    // A null result from GetBetweenNodes leaves scannodes null.
                    if (work != null)
                    {
                        // The collection holds only the nodes GetBetweenNodes returned for the
                        // path from cnode1 to cnode2.
                        scannodes = new ContainerNodeCollection();
                        scannodes.Add(work);
                    }
                }
            }
            // Keeps this container alive until PackingUpdate is called, while the scan collection
            // is built from its nodes.
            GC.KeepAlive(this);
            // PackingUpdate gets null here whenever the area could not be resolved, with the same
            // reverse flag.
            bool rt = this.PackingUpdate(scannodes, reverse);
            return rt;

        }
    }
}
