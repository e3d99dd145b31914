/*
 * Resizes a run of container route nodes to a given size, or shifts a run of nodes to follow a
 * moved item, and marks every node it touches with work flags for later rebuilding.
 * ReplacementSizeChange does the resizing: it treats the last node of the given list as the route
 * being changed and either works out a size-up delta or gathers an equal-size node set. It then
 * adds temporary route nodes for outside neighbours through TemporarilyCreateRouteNodes and hands
 * the set to one of the two SetWorkSizeNodes overloads, which also fill the list of changeable
 * part nodes it returns. Those part nodes then get joints and notches rebuilt or, for chambers,
 * are resized and recentred, after which the links to the temporary nodes are removed.
 * ReplacementAdjustmentSize runs this once per port of a junction, and ReplacementRoutes only
 * translates nodes without resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;


namespace ValleLia.Entities.Facility {
    //===========================================================================
    // コンテナー機器

    /// <summary>
    /// コンテナー機器
    /// </summary>
    public partial
    class Container : SystemEntity, IMove, IFireCompartmentRoute {
        /// <summary>
        /// ルート他付け替え
        /// </summary>
        /// <param name="size">付け替えるサイズ</param>
        /// <param name="nodes">ルートノードリスト</param>
        /// <param name="isSizeUp">サイズアップ true:あり false:なし 1.が鋼管で、サイズアップする場合</param>
        /// <param name="routeType">サイズ変更ルートタイプ</param>
        /// <returns>サイズ変更ノードリスト</returns>
        private List<ContainerNode> ReplacementSizeChange(Size size,
                                                          List<ContainerNode> nodes,
                                                          bool isSizeUp,
                                                          GetRouteArg.RouteType routeType ) {
            // A size change needs a size and at least two nodes, since later steps read both the
            // last and second-last node. Missing input yields an empty list rather than null, so
            // callers can pass the result straight to AddRange.
            if (size == null || nodes == null || nodes.Count < 2) {
                // KeepAlive keeps this instance reachable up to this exit point.
                GC.KeepAlive(this);
                return new List<ContainerNode>();
            }
            Size   routeSize;
            double sizeUpW        = 0;
            double sizeUpH        = 0;
            int    upUnuseSize    = 0;
            ContainerNodeCollection   temporaryRouteNode;

            // The last node in the list is the route being changed. Its facility entity supplies
            // the current size, and its PartsSubSetID selects the parts set used for the lookups
            // below.
            var fent = FindFacilityEntity(nodes[nodes.Count -1]);
            if (fent == null) {
                GC.KeepAlive(this);
                return new List<ContainerNode>();
            }
            var pss = FindEntity(nodes[nodes.Count -1].PartsSubSetID) as PartsSubSet;
            if (pss == null) {
                GC.KeepAlive(this);
                return new List<ContainerNode>();
            }
            routeSize = new Size();
            routeSize.Copy(fent.Size);

            // Without a size-up request, the change is abandoned when the given size cannot
            // replace the route's size. With a size-up request, this check is bypassed.
            if (!size.CanChangeSize(routeSize) && !isSizeUp) {
                GC.KeepAlive(this);
                return new List<ContainerNode>();
            }
            // The given size is cloned, and the clone is matched against the route's parts set by
            // ExchangeSizeByRoutePartsSubSet. A false result ends the change with an empty list.
            var selectSize = size.Clone();
            if (!ExchangeSizeByRoutePartsSubSet(selectSize, routeSize, pss)) {
                return new List<ContainerNode>();
            }

            // Size-up path: works out width and height deltas from the route's current size to the
            // selected size, by route type. Refrigerant pipes take the equal-size path instead,
            // and a type matching none of the three branches leaves both deltas at 0.
            if (isSizeUp && !routeSize.IsRefrigerantPipeType()) {
                if (routeSize.IsPipeType()) {
                    var ss1 = new Size();
                    var ss2 = new Size();
                    int   postNuType = 1;
                    // ss1 gets the smaller size and ss2 the larger, and postNuType records the
                    // direction so the deltas can be signed afterwards. Example: with route inside
                    // 50 and selected 40, ss1=40, ss2=50 and postNuType=-1.
                    if (Size.IsLess(selectSize, routeSize, Size.GetSizeTable(DocumentSettings))) {
                        ss2.Copy(routeSize);
                        ss1.Copy(selectSize);
                        postNuType = -1;
                    } else {
                        ss2.Copy(selectSize);
                        ss1.Copy(routeSize);
                    }
                    // The raw inside difference is always ss2 minus ss1, e.g. 50 - 40 = 10.
                    sizeUpW = ss2.Inside - ss1.Inside;

                    // Counts steps from ss1 towards ss2. Each pass adds 1 to ss1.Inside and passes
                    // ss1 to FindPipeWithoutUnuseSize. The loop ends when that call returns null,
                    // when ss1 equals ss2 under the size table (recording the step count), or when
                    // ss1.Inside ends a pass equal to its starting value. An inside of 0, or never
                    // reaching ss2, leaves upUnuseSize at 0.
                    int unusingNum = 1;
                    if (ss1.Inside != 0) {
                        double saveSize;
                        do {
                            saveSize = ss1.Inside;
                            ss1.Inside = ss1.Inside + 1;
                            if (pss.FindPipeWithoutUnuseSize(ss1, 0) == null) {
                                break;
                            }
                            if (ss2.IsEquals(ss1, Size.GetSizeTable(DocumentSettings))) {
                                upUnuseSize = unusingNum;
                                break;
                            }
                            ++unusingNum;
                        } while (ss1.Inside != saveSize);
                    }
                    // The step count and the delta are signed by postNuType, and width and height
                    // get the same delta because a pipe has one dimension. Example: delta 10 with
                    // postNuType -1 gives upUnuseSize negated and sizeUpW = sizeUpH = -10.
                    upUnuseSize = ( upUnuseSize * postNuType );
                    sizeUpH   = ( postNuType * sizeUpW );
                    sizeUpW   = sizeUpH;

                } else if (routeSize.IsCircleDuctType()) {
                    // A circular duct changes by the diameter difference, applied equally to width
                    // and height. The delta is negative when the duct shrinks.
                    sizeUpW = selectSize.Diameter - routeSize.Diameter;
                    sizeUpH = sizeUpW;

                } else if (routeSize.IsRectDuctType()) {
                    // A rectangular duct keeps separate deltas. Example: 400x300 to 500x300 gives
                    // sizeUpW=100 and sizeUpH=0.
                    sizeUpW = selectSize.W - routeSize.W;
                    sizeUpH = selectSize.H - routeSize.H;
                }
                // The node set is gathered by GetReplacementNodes into a fresh collection, with
                // true as the third argument. ReplacementRoutes passes false.
                temporaryRouteNode = new ContainerNodeCollection();
                GetReplacementNodes( nodes, temporaryRouteNode, true );

            } else {
                //-------------------------------------------------------------------
                // 付け替えノードテーブル作成
                var param = new GetRouteArg();

                // Equal-size path: GetNodesWithParameter searches from the route end for nodes of
                // routeSize, looking both upward and downward. The junction flag is off, and the
                // non-cell and non-poly-header junction judgements are on.
                param.SizeTypeFlag                    = GetRouteArg.SizeType.Equal;
                param.Size                            = routeSize;
                param.UpperFlag                       = true;
                param.LowerFlag                       = true;
                param.JunctionFlag                    = false;
                param.NonCellPartsJudgmentJunction    = true;
                param.NonPolyHeaderPartsJudgmentJunction = true;
                temporaryRouteNode = GetNodesWithParameter( param, nodes[nodes.Count -1] );
                // existsNodes keeps the full equal-size result, so that a non-main route can be
                // restricted to members of it.
                var existsNodes    = temporaryRouteNode;

                // For any route type other than Main, the set is rebuilt from
                // GetNextNodes_BentAndUnitCapRouteNodes, starting at the last node with the
                // second-last as reference. Nodes are taken in order only until the first one
                // missing from the equal-size set. Joint and cleanout nodes of each taken node are
                // added when they are also in that set.
                if (routeType != GetRouteArg.RouteType.Main) {
                    temporaryRouteNode = new ContainerNodeCollection();
                    var nodecountbf = nodes.Count - 2;
                    var nodecount  = nodes.Count - 1;
                    var orgboNodes = GetNextNodes_BentAndUnitCapRouteNodes( nodes[nodecount], nodes[nodecountbf] );
                    for (var mno = 0; mno < orgboNodes.Count; ++mno) {
                        if (!existsNodes.Contains(orgboNodes[mno])) {
                            break;
                        }
                        temporaryRouteNode.Add(orgboNodes[mno]);
                        var joincleans = GetJointwithCleanoutNodes(orgboNodes[mno], Database);
                        if (joincleans != null) {
                            for (var jno = 0; jno < joincleans.Count; ++jno) {
                                if (existsNodes.Contains(joincleans[jno])) {
                                    temporaryRouteNode.Add(joincleans[jno]);
                                }
                            }
                        }
                    }
                }
            }
            // A null collection at this point ends the change with an empty list.
            if (temporaryRouteNode == null) {
                return new List<ContainerNode>();
            }

            // Temporary route nodes are added to the set so it is bounded during the resize. cs
            // keeps them so they can be taken out of the result and unlinked at the end.
            List<ContainerNode> cs = TemporarilyCreateRouteNodes(temporaryRouteNode);
            temporaryRouteNode.Add(cs);

            List<ContainerNode> siz = new List<ContainerNode>();
            // The same condition as the size-up branch picks the overload. The size-up version
            // applies the deltas to each route's own current size, while the other gives each
            // route the selected size as resolved by its parts set.
            if (isSizeUp && !routeSize.IsRefrigerantPipeType()) {
                SetWorkSizeNodes(temporaryRouteNode, selectSize, upUnuseSize, sizeUpW, sizeUpH, siz);
            } else {
                SetWorkSizeNodes(temporaryRouteNode, selectSize, siz);
            }

            //-------------------------------------------------------------------
            //  編集ノード調整   結果は siz

            foreach (ContainerNode changeNode in siz) {
                // Only non-route nodes in siz are adjusted here; route nodes in the set already
                // received their work size.
                if (changeNode.IsRoute() == false) {

                    // チャンバー以外の機器
                    if (changeNode.Movement.CanChangeParts()) {

                        //-------------------------------------------------------------------
                        //チャンバー以外の付け替え可能な機器、 チャンバー以外の付け替えなしの機器をジョイントやコールキャップノッチ等を付ける
                        changeNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        // RemakeSize is OR-ed in before CreateJointAndNotch runs. Flag is then
                        // assigned plain Remake, replacing the combined value.
                        CreateJointAndNotch(changeNode, pss, 0, null);
                        changeNode.Flag   = ContainerNode.WorkFlag.Remake; //　改めて　CreateではRemakeではない、

                    } else { // チャンバーの場合、チャンバーのサイズ変更と位置移動
                        // A node that cannot change parts is handled as a chamber. If its entity
                        // is not a Chamber, it is skipped and keeps the flags set by
                        // SetWorkSizeNodes.
                        var chamber = FindEntity(changeNode.ID) as Chamber;
                        if (chamber == null ) {
                            continue;
                        }

                        // Collects the port-1 chained items of the entities on the chamber's
                        // parent and branch links, keeping one per direction. An item whose Vector
                        // is parallel to an already kept one is dropped, so two opposite ducts
                        // through the chamber count once.
                        var usedIems = new List<ChainedItem>();
                        for ( var rcnt = 0; rcnt < changeNode.ParentNodeCount + changeNode.BranchNodeCount; ++rcnt )
                        {
                            var useNode = changeNode.GetRouteNode( rcnt );
                            var fenta   = FindFacilityEntity( useNode );
                            if ( fenta == null )
                                continue;
                            if ( fenta.get_ChainedItem( 1 ) == null )
                                continue;

                            var ff = fenta.GetChainedItem( 1 );
                            var fsame = false;
                            for ( var refcnt = 0; refcnt < usedIems.Count; ++refcnt ) {
                                if ( usedIems[refcnt].Vector.IsParallel( ff.Vector ) ) {

                                    fsame = true;
                                    break;
                                }
                            }
                            if ( fsame == true ) {
                                ff = null;
                            }
                            if ( ff != null ) {
                                usedIems.Add( ff );
                            }
                        }


                        // For each chamber axis (Vector, YVector, Normal), the first kept item
                        // whose Normal is parallel to it supplies sizeUpH, and otherwise one whose
                        // YVector is parallel supplies sizeUpW. An axis that already holds a
                        // non-zero value is not changed by later items. Example: a duct grown from
                        // 400x300 to 500x300 whose YVector lies along the chamber Vector sets
                        // chambermovej to 100.
                        var chambermovenorvector = chamber.Vector;
                        double chambermovej  = 0;
                        var chambermoveyvector   = chamber.YVector;
                        double chambermovew  = 0;
                        var chambermovezvector   = chamber.Normal;
                        double chambermoveh  = 0;
                        for ( var jcnt = 0; jcnt < usedIems.Count; ++jcnt ) {
                            if ( chambermovej == 0 ) {
                                if ( chambermovenorvector.IsParallel( usedIems[jcnt].Normal ) ) {
                                    chambermovej = sizeUpH;
                                }
                                else if ( chambermovenorvector.IsParallel( usedIems[jcnt].YVector ) ) {
                                    chambermovej = sizeUpW;
                                }
                            }
                            if ( chambermovew == 0 ) {
                                if ( chambermoveyvector.IsParallel( usedIems[jcnt].Normal ) ) {
                                    chambermovew = sizeUpH;
                                }
                                else if ( chambermoveyvector.IsParallel( usedIems[jcnt].YVector ) ) {
                                    chambermovew = sizeUpW;
                                }
                            }
                            if ( chambermoveh == 0 ) {
                                if ( chambermovezvector.IsParallel( usedIems[jcnt].Normal ) ) {
                                    chambermoveh = sizeUpH;
                                }
                                else if ( chambermovezvector.IsParallel( usedIems[jcnt].YVector ) ) {
                                    chambermoveh = sizeUpW;
                                }
                            }
                        }

                        // The bounding-box median is taken before and after the resize, so the
                        // chamber can be shifted back by the movement of its centre.
                        var boxchambef = (( FacilityEntity )chamber).GetBoundingBox();
                        var chambemediumf = boxchambef.Median;


                        // Each dimension grows by the delta of its axis and is rounded by
                        // Size.RoundDuctSize: j goes to width, w to height and h to depth. An axis
                        // with a zero delta keeps its size.
                        if ( chambermovej != 0 ) {
                            chamber.NoCheckWidthSize = Size.RoundDuctSize( chamber.WidthSize + chambermovej );
                        }
                        if ( chambermovew != 0 ) {
                            chamber.NoCheckHeightSize = Size.RoundDuctSize( chamber.HeightSize + chambermovew );
                        }
                        if ( chambermoveh != 0 ) {
                            chamber.NoCheckDepthSize = Size.RoundDuctSize( chamber.DepthSize + chambermoveh );
                        }

                        var boxchamber    = (( FacilityEntity )chamber).GetBoundingBox();
                        var chambemedium  = boxchamber.Median;

                        // The move vector is the old centre minus the new centre, so MoveNode puts
                        // the resized chamber's centre back where it was. Example: if the median
                        // shifts by +50 along X, the node moves by -50.
                        var chanbermovevector =  chambemediumf - chambemedium;
                        MoveNode( changeNode, chanbermovevector );
                        changeNode.Flag   = ContainerNode.WorkFlag.Remake;
                    }
                }
            }
            // The temporary nodes made by TemporarilyCreateRouteNodes are dropped from the
            // returned list.
            foreach ( ContainerNode rno in cs ) {
                if ( siz.Contains( rno ) ) {
                    siz.Remove( rno );
                }
            }
            // For each remaining node linked to a temporary node, the port facing that node is
            // marked through SetConnectEnd when it has a chained item, and then the link is
            // removed. RemoveNode is repeated on the node it returns until it returns null. At
            // that point RemoveNodeIncludeLastNode handles the last node.
            foreach ( ContainerNode changeNode in siz ) {
                for ( int i = 0; i < changeNode.ParentNodeCount + changeNode.BranchNodeCount; i++ ) {
                    if ( cs.Contains( changeNode.GetRouteNode( i ) ) ) {
                        var bno  = changeNode.GetPortNo( changeNode.get_Node( i ) );
                        var nodeFent = FindFacilityEntity( changeNode );
                        if ( nodeFent != null ) {
                            var pno = ( short )bno;
                            if ( nodeFent.get_ChainedItem( pno ) != null ) {
                                nodeFent.SetConnectEnd( pno, true );
                            }
                        }

                        var removeNode = changeNode.get_Node( i );
                        if ( removeNode != null ) {
                            ContainerNode afterNode = null;
                            do {
                                afterNode = RemoveNode( changeNode, removeNode );
                                if ( afterNode == null ) {
                                    RemoveNodeIncludeLastNode( changeNode, removeNode );
                                }
                                removeNode = afterNode;
                            } while ( afterNode != null );
                        }
                    }
                }
            }
            return siz;
        }

        /// <summary>
        /// 一時的なルートノード作成         TemporarilyCreateRouteNodes (仮作成ルートノード作成）サイズ変更対象ノード
        /// </summary>
        /// <param name="sizeNodes">サイズ変更対象ノード</param>
        /// <returns>一時的なルートノードのリスト</returns>
        private List<ContainerNode> TemporarilyCreateRouteNodes( ContainerNodeCollection sizeNodes )
        {
            // For a route node, each main neighbour on the parent or branch side that lies outside
            // sizeNodes is passed to AddNonConnectRoute. A non-route node in the set is passed
            // itself. All results are concatenated in iteration order.
            var retNodes = new List<ContainerNode>();
            foreach ( ContainerNode changeNode in sizeNodes ) {

                if ( changeNode.IsRoute() ) {
                    if ( changeNode.GetMainNodeOfParentSide() != null ) {
                        if ( !sizeNodes.Contains( changeNode.GetMainNodeOfParentSide() ) ) {
                            retNodes.AddRange( AddNonConnectRoute( changeNode.GetMainNodeOfParentSide() ) );
                        }
                    }
                    if ( changeNode.GetMainNodeOfBranchSide() != null ) {
                        if ( !sizeNodes.Contains( changeNode.GetMainNodeOfBranchSide() ) ) {
                            retNodes.AddRange( AddNonConnectRoute( changeNode.GetMainNodeOfBranchSide() ) );
                        }
                    }
                } else {
                    retNodes.AddRange( AddNonConnectRoute( changeNode ) );
                }
            }
            GC.KeepAlive(this);
            return retNodes;
        }


        /// <summary>
        /// 作業状態の設定
        /// </summary>
        /// <param name="sizeNodes">サイズ変更対象ノード</param>
        /// <param name="size">変更サイズ</param>
        /// <param name="canChangePartNodes">変更可能な部材ノード</param>
        private void SetWorkSizeNodes( ContainerNodeCollection sizeNodes,
                                       Size                    size,
                                       List<ContainerNode>     canChangePartNodes ) {
            // pss and repsize are cached across iterations and recomputed only when the parts
            // subset changes, so consecutive route nodes on one subset are given the same repsize
            // object. If the subset is not found, repsize stays the plain clone of the size.
            PartsSubSet pss = null;
            Size repsize    = null;
            foreach ( ContainerNode changeNode in sizeNodes ) {
                if ( changeNode.IsRoute() == true ) {
                    if ( pss == null || changeNode.PartsSubSetID != pss.ID ) {
                        repsize = size.Clone();
                        pss = FindEntity( changeNode.PartsSubSetID ) as PartsSubSet;
                        if ( pss != null ) {
                            // A rectangular duct size gets its outer size updated from the parts
                            // set; any other size is resolved through FindPipeSize.
                            if ( repsize.IsRectDuctType() == true ) {
                                pss.UpdateRectDuctOutsize( repsize );
                            } else {
                                pss.FindPipeSize( repsize );
                            }
                        }
                    }
                    changeNode.SetWorkSize( repsize );
                    // The wedge nodes plus the main neighbours on both sides are candidates. Those
                    // outside the size set that can change parts are collected for joint and notch
                    // rework.
                    var wedgelist = GetWedgeList( changeNode );
                    if ( changeNode.GetMainNodeOfParentSide() != null ) {
                        wedgelist.Add( changeNode.GetMainNodeOfParentSide() );
                    }
                    if ( changeNode.GetMainNodeOfBranchSide() != null ) {
                        wedgelist.Add( changeNode.GetMainNodeOfBranchSide() );
                    }
                    if ( wedgelist != null ) {
                        foreach ( ContainerNode childNode in wedgelist ) {
                            if ( sizeNodes.Contains( childNode ) == false && childNode.Movement.CanChangeParts() ) {
                                canChangePartNodes.Add( childNode );
                            }
                        }
                    }
                    changeNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                } else {
                    // A non-route node in the set is collected only when it is a main node. Every
                    // node in the set gets RemakeSize either way.
                    if ( changeNode.IsMainNode() ) {
                        canChangePartNodes.Add( changeNode );
                    }
                    changeNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作業状態の設定
        /// </summary>
        /// <param name="sizeNodes">サイズ変更対象ノード</param>
        /// <param name="size">変更サイズ</param>
        /// <param name="sizeUp">サイズアップ段数（鋼管） 無し：０</param>
        /// <param name="sizeUpW">サイズアップ ﾜｲﾄﾞ数</param>
        /// <param name="sizeUpH">サイズアップ 高さ数</param>
        /// <param name="canChangePartNodes">変更可能な部材ノード</param>
        private void SetWorkSizeNodes( ContainerNodeCollection sizeNodes,
                                       Size                    size,
                                       int                     sizeUp,
                                       double                  sizeUpW,
                                       double                  sizeUpH,
                                       List<ContainerNode>     canChangePartNodes ) {
            // Each route node starts from its own current size: the entity's size or, without an
            // entity, its existing work size. The deltas are applied to that size rather than
            // assigning the selected size directly.
            Size befsize;
            PartsSubSet pss = null;
            foreach ( ContainerNode changeNode in sizeNodes ) {
                if ( changeNode.IsRoute() ) {
                    var ss      = size.Clone();
                    var fent = FindFacilityEntity( changeNode );
                    if ( fent != null ) {
                        befsize = new Size();
                        befsize.Copy( fent.Size );

                    } else {
                        befsize = changeNode.GetWorkSize();
                    }

                    if ( befsize != null ) {
                        if ( pss == null || changeNode.PartsSubSetID != pss.ID ) {
                            pss = FindEntity( changeNode.PartsSubSetID ) as PartsSubSet;
                        }
                        if ( pss != null ) {
                            // Table-sized pipes: a non-zero step count is passed to
                            // FindPipeWithoutUnuseSize as is. Otherwise, the larger of the two
                            // deltas is added to Inside and the result is looked up with a step
                            // count of 0. Example: inside 50 with both deltas at -10 becomes 40
                            // before the lookup.
                            if ( befsize.IsPipeType() && Size.GetSizeType( pss.GetSizeCategory() ) == SizeType.Table ) {
                                if ( sizeUp != 0 ) {
                                    pss.FindPipeWithoutUnuseSize( befsize, sizeUp );
                                } else {
                                    if ( sizeUpW > sizeUpH ) {
                                        befsize.Inside = befsize.Inside + sizeUpW;
                                    }
                                    else {
                                        befsize.Inside = befsize.Inside + sizeUpH;
                                    }
                                    pss.FindPipeWithoutUnuseSize( befsize, 0 );
                                }

                            } else if ( befsize.IsPipeType() ) {
                                // A pipe not sized by table adds sizeUpW to Value1, and rounds it
                                // unless the result already equals the selected size's Value1.
                                befsize.Value1 = befsize.Value1 + sizeUpW;
                                if ( size.Value1 != befsize.Value1 ) {
                                    befsize.RoundDuctSize();
                                }

                            } else if ( befsize.IsCircleDuctType() ) {
                                // Rounding is skipped only when the result exactly equals a
                                // circular selected size.
                                befsize.Value1 = befsize.Value1 + sizeUpW;
                                if ( size.IsCircleDuctType() == false || size.Value1 != befsize.Value1 ) {
                                    befsize.RoundDuctSize();
                                }

                            } else if ( befsize.IsRectDuctType() ) {
                                // Example: 400x300 plus deltas 100 and 0 gives 500x300, which
                                // equals a 500x300 selection, so no rounding is done before the
                                // outer size update.
                                befsize.W = befsize.W + sizeUpW;
                                befsize.H = befsize.H + sizeUpH;
                                if ( size.IsRectDuctType() == false || size.W != befsize.W || size.H != befsize.H ) {
                                    befsize.RoundDuctSize();
                                }
                                pss.UpdateRectDuctOutsize( befsize );
                            }
                        }
                        // When befsize is null, the node gets the unmodified clone of the selected
                        // size.
                        ss.Copy( befsize );
                    }
                    changeNode.SetWorkSize( ss );

                    var wedgelist = GetWedgeList( changeNode );
                    if ( changeNode.GetMainNodeOfParentSide() != null ) {
                        wedgelist.Add( changeNode.GetMainNodeOfParentSide() );
                    }
                    if ( changeNode.GetMainNodeOfBranchSide() != null ) {
                        wedgelist.Add( changeNode.GetMainNodeOfBranchSide() );
                    }
                    if ( wedgelist != null ) {
                        foreach ( ContainerNode childNode in wedgelist ) {
                            if ( sizeNodes.Contains( childNode ) == false && childNode.Movement.CanChangeParts() ) {
                                canChangePartNodes.Add( childNode );
                            }
                        }
                    }
                } else {
                    if ( changeNode.IsMainNode() ) {
                        canChangePartNodes.Add( changeNode );
                    }
                }
                // Unlike the other overload, RemakeSize is set once here after either branch, for
                // every node in the set.
                changeNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ジョイントの付替え
        /// </summary>
        /// <param name="junctionNode">　付替え対象のジョイントノード</param>
        /// <param name="fentJunction">　付替え対象のジョイントインスタンス</param>
        /// <param name="isPaste">貼り付け判定</param>
        /// <returns>付替え編集ノード　仮ノードは取っている</returns>
        private List<ContainerNode> ReplacementAdjustmentSize( ContainerNode       junctionNode,
                                                               FacilityEntity      fentJunction,
                                                               [MarshalAs(UnmanagedType.U1)] bool isPaste ) {
            // Walks each parent and branch link of the junction. The port between the first two
            // nodes of each returned list picks the junction's chained item, whose size becomes
            // the target for that route.
            if ( fentJunction == null || junctionNode == null ) {
                return new List<ContainerNode>();
            }
            var retNodes = new List<ContainerNode>();
            PartsSubSet pss = null;
            for ( var i = 0; i < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount; ++i ) {
                var routeNode     = junctionNode.GetNodesToRouteNode( i );

                if ( routeNode != null && routeNode.Count > 1 ) {
                    var portNo = ( short )routeNode[0].GetPortNo( routeNode[1] );

                    var item = fentJunction.GetChainedItem( portNo );
                    if ( item != null ) {

                        var size      = item.Size;
                        if ( size != null && size.IsEmpty() == false ) {
                            // For a rectangular item, if the far end's chained item is also
                            // rectangular and the item's Normal is parallel to the far item's
                            // YVector, SwapWHSize is called on item.Size itself. This aligns width
                            // and height with the route's orientation.
                            if ( item.Size.IsRectDuctCategory() ) {
                                var bno = routeNode.Count - 2;
                                var no = routeNode.Count - 1;
                                var noport = ( short )routeNode[no].GetPortNo( routeNode[bno] );
                                var divitem = GetChainedItem( routeNode[routeNode.Count -1].ID, noport );
                                if ( divitem != null ) {
                                    if ( divitem.Size.IsRectDuctCategory() ) {
                                        var divertior = divitem.YVector;
                                        if ( item.Normal.IsParallel( divertior ) ) {
                                            item.Size.SwapWHSize();
                                        }
                                    }
                                }
                            }
                            // When pasting, the size-up path is requested with route type None;
                            // otherwise the equal-size path runs with route type Main.
                            var chgnodes = ReplacementSizeChange(item.Size,
                                routeNode,
                                isPaste,
                                isPaste ? GetRouteArg.RouteType.None : GetRouteArg.RouteType.Main
                            );
                            retNodes.AddRange( chgnodes );
                            // The parts subset is refetched only when the route end's subset
                            // differs from the cached one. AddNotchNode is then called on the
                            // route end with the junction node.
                            if ( pss == null || pss.ID != routeNode[routeNode.Count - 1].PartsSubSetID ) {
                                pss = FindEntity( routeNode[routeNode.Count - 1].PartsSubSetID ) as PartsSubSet;
                            }
                            AddNotchNode( routeNode[routeNode.Count - 1], pss, 0, null, junctionNode, null, null, false );
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return retNodes;
        }

        /// <summary>
        /// ルート付替え
        /// </summary>
        /// <param name="selectItem">付け替えアイテム</param>
        /// <param name="nodes">ルートノード群</param>
        private void ReplacementRoutes( ChainedItem selectItem, List<ContainerNode> nodes ) {
            // The move vector runs from the route end's point on the side of the second-last node
            // to the selected item's point. A near-zero vector leaves all nodes unchanged.
            if ( selectItem == null || nodes == null || nodes.Count < 2 ) {
                GC.KeepAlive(this);
                return ;
            }
            //------------------------------------------------------------------------
            //付代え配管・ダクト終了ノード取得 (ノードの移動　返り配管ダクトノード)
            var route_node = nodes[nodes.Count -1].GetRoutePointOfNodeSide( nodes[nodes.Count -2] );

            //ウイポートの移動分の位置計算
            var movevector = selectItem.Point - route_node;

            //ノードの移動距離がほとんど変わっていない時
            if ( movevector.IsNear() ) {

                GC.KeepAlive(this);
                return ;
            }

                //-------------------------------------------------------------------
                // 付け替えノードテーブル作成
            var replacementNodes = new ContainerNodeCollection();
            GetReplacementNodes( nodes, replacementNodes, false );
            // The first node is excluded from the set, so it is not moved.
            replacementNodes.Remove( nodes[0] );

            foreach ( ContainerNode vNode in replacementNodes ) {

                // Every other node is translated by the same vector and has Remake OR-ed into its
                // flags.
                MoveNode( vNode, movevector );
                vNode.FlagOr = ContainerNode.WorkFlag.Remake;
            }
            GC.KeepAlive(this);
        }
    }
}
