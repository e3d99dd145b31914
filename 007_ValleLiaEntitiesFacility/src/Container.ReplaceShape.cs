/*
 * Swaps the shape of the fitting placed at a container node. The main path is
 * ReplaceShape_PriorityJoint. It rejects nodes and entities that cannot take the part and collects
 * four joint-side and four route-side chained items. It may then fix normals and copy sizes, and
 * builds the new chained items. For X-shaped non-duct parts it realigns them, then applies the
 * reverse shift and the connecting-node position. Last it runs the reverse alignment, the bus-duct
 * width/height swap and a size revert. The helpers index ports through Side, rotate a node and its
 * items about the node origin, pick a connector port pair and flip a flange alignment.
 */
#region 使用する名前空間

using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.ComponentModel.Design;

using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using static ValleLia.Application;
using ValleLia.Tools;

#endregion

namespace ValleLia.Entities.Facility
{
    /// <summary>外形を取り換える共通処理</summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1506" )]
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 継手の口の側（0 から。接続口の番号は +1: 1 上流、2 下流、3 分岐、4 合流）
        /// </summary>
        private struct Side
        {
            /// <summary>
            /// Zero-based side index. The matching port number is value + 1, so Side.Branch + 1
            /// gives 3, the branch port's index in ChainedItems.
            /// </summary>
            private readonly int value;
            private Side( int value ) { this.value = value; }
            public static readonly Side Upstream = new Side( 0 );
            public static readonly Side Downstream = new Side( 1 );
            public static readonly Side Branch = new Side( 2 );
            public static readonly Side Join = new Side( 3 );
            /// <summary>
            /// With these two conversions a Side can be used directly as an int index. An
            /// expression such as Side.Join + 1 becomes the int 4 and can be stored back into a
            /// Side.
            /// </summary>
            public static implicit operator int( Side side ) { return side.value; }
            public static implicit operator Side( int value ) { return new Side( value ); }
        }

        /// <summary>
        /// バスダクトで、ノードの径に戻すサイズのリセットを利用者に確かめる必要があるとき true（そのときは戻さない）
        /// </summary>
        public bool RequiredUserConfirmSizeReset { get; set; }

        /// <summary>
        /// ダクト以外の X 形（四方）の分岐・合流の部品か
        /// </summary>
        private bool BranchOrJoinXCompanentOtherthanDuct( ContainerNode node )
        {
            // Null nodes and nodes whose shape is not X return false before any entity lookup.
            if ( node == null || !node.IsShapeX() ) {
                return false;
            }
            // A node with no facility entity counts as not a part. Duct entities are excluded by
            // the second test.
            FacilityEntity entity = FindFacilityEntity( node );
            return entity != null && !entity.IsDuct();
        }

        /// <summary>
        /// 作り直しで、口のサイズがノードで指定された径から外れたとき、同じ区分（口径名）の口だけノードの径に戻す
        /// </summary>
        private void ReplaceShape_RevisePortAndElSizeOnRemake( ContainerNode node, ChainedItems items, ChainedItem jointItem0, FacilityEntity fentity )
        {
            // With no node or no items there is nothing to revert, so the method does nothing.
            if ( node == null || items == null ) {
                return;
            }
            // An empty node size gives nothing to revert to, so the items are left as they are.
            FacilityItems.Size nodeSize = GetSize( node, fentity );
            if ( nodeSize == null || nodeSize.IsEmpty() ) {
                return;
            }
            foreach ( ChainedItem item in items.Dictionary.Values ) {
                // Only ports whose size category matches the node's are touched. Ports with a null
                // size are skipped.
                if ( item.Size == null || item.Size.Category != nodeSize.Category ) {
                    continue;
                }
                // The reference port (jointItem0's number) always follows the node; the others only
                // when they carry no size of their own.
                bool reference = jointItem0 != null && item.No == jointItem0.No;
                // The reference port is the one with jointItem0's number.
                if ( reference || item.Size.IsEmpty() ) {
                    // Sizes are compared through the document's size table, so the copy runs only
                    // when the port really differs from the node size.
                    if ( !item.Size.IsEquals( nodeSize, FacilityItems.Size.GetSizeTable( DocumentSettings ) ) ) {
                        item.Size.Copy( nodeSize );
                    }
                }
            }
            // Keeps this instance reachable until the loop above has finished.
            GC.KeepAlive( this );
        }

        /// <summary>交点部・丸箱分岐用組み込み処理メインの前半</summary>
        /// <param name="subset">フィルタリング済み部品一覧</param>
        /// <param name="node">割り当てしようとしているノード</param>
        /// <param name="fentity">割り当てしようとしているエンティティ</param>
        /// <param name="unfixedSizeFlag">サイズ未確定チェンジフラグ</param>
        /// <returns>チェーンドアイテムを返す。見つからない場合 null を返す</returns>
        private ChainedItems ReplaceShape_PriorityJoint( PartsSubSet subset, ContainerNode node, FacilityEntity fentity, ref bool unfixedSizeFlag )
        {
            ChainedItems newChainedItems;
            // Slots 0 to 3 follow the Side order (upstream, downstream, branch, join). Joint items
            // are filled by ReplaceShape_GetJointChainedItem and route items by
            // ReplaceShape_GetRouteChainedItemAndRotateNode.
            ChainedItem jointchainedItem0 = null;
            ChainedItem jointchainedItem1 = null;
            ChainedItem jointchainedItem2 = null;
            ChainedItem jointchainedItem3 = null;
            ChainedItem routechainedItem0 = null;
            ChainedItem routechainedItem1 = null;
            ChainedItem routechainedItem2 = null;
            ChainedItem routechainedItem3 = null;
            DuctParts baseDuctParts;
            jointchainedItem3 = null;
            jointchainedItem2 = null;
            jointchainedItem1 = null;

            // Cleared first, so every early return below leaves the flag false.
            unfixedSizeFlag = false;
            // Without an entity there is no part to build, so null means no replacement.
            if ( fentity == null ) {
                return null;
            }

            //2023/01/25 接続詳細部品を接続ノードへ自動配置するかのチェック
            if ( !IsConnectRouteNode( node, fentity.ChainedItems.Count ) ) {
                //接続ノード以外
                if ( !node.IsOnRemakeShape() || IsModuleNodeAndRouteNode( node ) ) {
                    //ノードのPlanModeが-1:変更又は新設以外又は -2:ユニット/モジュールの時
                    if ( (node.WorkPath == null || node.WorkPath.Count == 0) && (node.WorkFullPath == null || node.WorkFullPath.Count == 0) ) {
                        //ルートが設定されていない
                        return null;
                    }
                }
            }

            //既設部(POS,BLANK,/〈計画設定〉・4.4.1 被置き換え部品)とメイン口の径が不一致なら何もしない
            if ( !node.IsMatchPortNoForShapeType( fentity.ChainedItems.Count ) ) {
                // The main port count does not fit the node's shape type, so no part is placed.
                return null;
            }

            //2023/02/01 Laceway,Busductは、XをELBOWに変えられないようにする
            if ( fentity.IsElLaceway() && node.IsShapeX() ) {
                // Laceway and busduct entities are refused on X-shaped nodes.
                return null;
            }
            if ( fentity.IsElBusduct() && node.IsShapeX() ) {
                return null;
            }

            //交点主役の場合、サンドイッチ配置は、思い付かない 2009/12/16

            jointchainedItem0 = null;
            // All four slots are cleared before they are passed by ref, so slots the lookup leaves
            // unset stay null.
            jointchainedItem1 = null;
            jointchainedItem2 = null;
            jointchainedItem3 = null;

            // Fills the joint-side items from the node and entity.
            ReplaceShape_GetJointChainedItem( node, fentity, ref jointchainedItem0, ref jointchainedItem1, ref jointchainedItem2, ref jointchainedItem3 );

            routechainedItem0 = null;
            routechainedItem1 = null;
            routechainedItem2 = null;
            routechainedItem3 = null;

            // If the route items cannot be resolved, null is returned. This call may also set
            // unfixedSizeFlag.
            if ( !ReplaceShape_GetRouteChainedItemAndRotateNode( node, subset, jointchainedItem0, jointchainedItem1, jointchainedItem2, jointchainedItem3, ref routechainedItem0, ref routechainedItem1, ref routechainedItem2, ref routechainedItem3, ref unfixedSizeFlag ) ) {
                return null;
            }

            //2023/01/06 ノードの方向と部品のポート位置の向きが異なる場合の修正
            if ( node.IsShapeB() && routechainedItem1 != null && routechainedItem0 == null ) {
                //ノードBとルートの部品方向を修正します
                var
                    ny = jointchainedItem0.YVector;
                // This applies when the node's Y axis is parallel to route item 1's normal and the
                // size is not El category. Route item 1 then takes joint item 0's normal.
                if ( ny.IsParallel( routechainedItem1.Normal ) && !routechainedItem1.Size.IsElCategory() ) {

                    //ノードの方向とルート部品のポート位置の向きが異なる場合の修正

                    routechainedItem1.Normal = jointchainedItem0.Normal;
                    // Turning the normal would exchange a rectangular duct's sides, so width and
                    // height are swapped back.
                    if ( routechainedItem1.Size.IsRectDuctType() ) {
                        //直方体次縦横が入れ替わらないようにサイズをSwapする
                        routechainedItem1.Size.SwapWHSize();
                    }
                }
            }

            // Records whether route sizes were copied into the joint items. The size revert near
            // the end runs only when this is true.
            Boolean isSetSize = false;
            // For flanges, route item 2's size goes into joint item 1 if it exists. Otherwise
            // route item 1's size goes into joint item 0. Both need joint items 0 and 1 to carry
            // sizes.
            if ( fentity.IsFlange() ) {
                if ( jointchainedItem0 != null && jointchainedItem0.Size != null ) {
                    if ( jointchainedItem1 != null && jointchainedItem1.Size != null ) {
                        if ( routechainedItem2 != null && routechainedItem2.Size != null ) {
                            jointchainedItem1.Size.Copy( routechainedItem2.Size );
                        } else if ( routechainedItem1 != null && routechainedItem1.Size != null ) {
                            jointchainedItem0.Size.Copy( routechainedItem1.Size );
                        }
                    }
                }

            } else if ( node.IsOnRemakeAttribute() || PlanMode ) {
                // On a remade attribute or in plan mode, route sizes are copied with the last
                // argument true.
                ReplaceShape_RemakeAttributeSameSizeCopy(
                    jointchainedItem0, jointchainedItem1, jointchainedItem2, jointchainedItem3,
                    routechainedItem0, routechainedItem1, routechainedItem2, routechainedItem3,
                    true );
                isSetSize = true;
            } else if ( node.IsOnRemakeSize() && PartsSubSet.IsSameSizeOnlyParts( fentity.PartsID, fentity.GetPartsSheets() ) ) {
                // Parts that only come in one size get the same copy with the last argument false.
                ReplaceShape_RemakeAttributeSameSizeCopy(
                    jointchainedItem0, jointchainedItem1, jointchainedItem2, jointchainedItem3,
                    routechainedItem0, routechainedItem1, routechainedItem2, routechainedItem3,
                    false );
                isSetSize = true;
            }

            // Builds the replacement chained items from the eight collected items and the entity.
            newChainedItems = ReplaceShape_GetChainedItemsAndAlter( jointchainedItem0, jointchainedItem1, jointchainedItem2, jointchainedItem3, routechainedItem0, routechainedItem1, routechainedItem2, routechainedItem3, fentity );

            //ここで、属性採用ならサイズをコピーするのは、お話にならない。ので、不一致はこの後作る勢い 2013/08/27


            Side rotateSide = Side.Upstream;
            // newChainedItems is indexed by port number, so [1] is the upstream port. The
            // realignment needs it as the pivot.
            if ( newChainedItems[1] != null ) {
                //BMS10 ダクト以外で X 配置時、点対象の部品が配置されない 
                if ( node.Work.Angle.Count > 0 && BranchOrJoinXCompanentOtherthanDuct( node ) ) {
                    // Choosing the side works like this. It starts at port 3, moves to 4 if a join
                    // port exists, and to 1 if a downstream port exists. With no downstream port
                    // and a port count that does not match, it becomes 2. Example: ports 1, 3 and
                    // 4 with a matching count give 4; ports 1, 2 and 3 give 1.
                    rotateSide = Side.Branch + 1;//Branch側
                    if ( newChainedItems[3] != null ) {
                        rotateSide = Side.Join + 1;  //Join側
                    }
                    if ( newChainedItems[2] != null ) {
                        rotateSide = Side.Upstream + 1;  //Upstream側
                    } else if ( !node.IsMatchPortNoForShapeType( fentity.ChainedItems.Count ) ) {
                        rotateSide = Side.Downstream + 1;  //Downstream側
                    }
                    if ( rotateSide > 0 ) {
                        //回転用アルゴリズム
                        ValleLia.Math.Point
                            handleVector = Movement.GetHandleVector( newChainedItems[1].Vector, node.GetWorkAngle() );

                        var
                            ri = Movement.GetPartsAlignmentInfo( newChainedItems[1].Point, newChainedItems[1].Vector, handleVector );

                        node.Movement.Set( ri );
                        var
                            mat = GetMatrixforChainedItem( newChainedItems[1], newChainedItems[rotateSide], handleVector );

                        ChainedItem[]
                            items = new ChainedItem[] {
                            newChainedItems[Side.Upstream + 1],//Upstream
                            newChainedItems[Side.Branch + 1],//Branch
                            newChainedItems[Side.Join + 1]//Join
                        };
                        ReplaceShapeRevise( newChainedItems[1].Point, mat, items );
                    }
                }
            }

            // The reverse flag is captured here because Movement.Set(false) below clears the
            // movement state.
            var
                flagRev = node.Movement.ReverseFlag;
            baseDuctParts = fentity as DuctParts;
            // A reverse-route duct on a reversed node needs both chained items. All new items are
            // then shifted by the vector from ChainedItem1's point to ChainedItem2's point.
            if ( baseDuctParts != null && baseDuctParts.IsReverseRouteEntity() && flagRev && baseDuctParts.ChainedItem2 != null && baseDuctParts.ChainedItem1 != null ) {
                //ノードを回転して、形状のポート0から回転の中心位置に対してポート1から回転の中心位置への
                //ベクトルの位置にポート2を移動させているので、Pointの補正値が異なるため
                ValleLia.Math.Point
                    basevect = baseDuctParts.ChainedItem1.Point,
                    vect = baseDuctParts.ChainedItem2.Point - basevect;
                newChainedItems.Move( vect );
            }

            node.Movement.Set( false ); //落とす そうしないと上流へたたりがでる

            //2023/03/21 エルボ同士の連結ノードの配置判定を追加

            if ( node.IsShapeMatchStep() ) {
                //連結ノード（ダクトサイズ･さし幅とも異なる場合に、別途追加で置かれる連結ノード）の処理
                //本体と連結ノードの間にダクトを繋ぐ（連結ノードは、必ず親ルートノードと繋がる）
                //接続管の上流側にテーパ（本体と徐じょに大小が変化する接続本体、分岐管形状）が配置されている場合に対応

                //自分の上流ノード
                ContainerNode
                    parentRouteNode = node.GetRouteNodeOfParentSide();
                // With no parent-side route node, the first branch-side route node is used
                // instead.
                if ( parentRouteNode == null ) {
                    //自分の枝ノード
                    parentRouteNode = node.GetRouteNodeOfBranchSide( 0 );
                }
                if ( parentRouteNode != null ) {
                    //連結ノードと親ノードで繋がっているノード
                    ContainerNode
                        refNode = node.GetRouteNodeOfPortNoSide( 1 );
                    // The node on port 1 must be a different node from the parent.
                    if ( refNode != null && !object.ReferenceEquals( refNode, parentRouteNode ) ) {
                        ValleLia.Math.Point
                            routePos = refNode.GetRoutePointOfNodeSide( node ), //ノードが配置されている場所
                            nodePos = node.Movement.OrignPoint; //ノードの中心点
                        // If the node's origin is not near the route point on the port 1 node's
                        // side, the origin is moved there. The parent-side node is not moved.
                        if ( !routePos.IsNear( nodePos ) ) {
                            //連結ノードの場合、親ノードと繋がっているノードを起点に連結ノードを自動配置して自分の上流ノードの位置は動かさない。
                            node.Movement.Set( routePos );
                        }
                    }
                }
            }

            // The flag is read again, keeping the value taken before it was cleared, because the
            // connecting-node step above may have changed the movement.
            flagRev = flagRev || node.Movement.ReverseFlag;
            // Reverse alignment uses port 1 as reference and the combined flag.
            ReversePartsAlignmentInfo2( node, newChainedItems, 1, flagRev );
            // The bus-duct width/height swap runs after the alignment, which has already set the
            // final orientation.
            BusDuctChainedItemSwapWHSize( subset, node, newChainedItems );
            if ( isSetSize ) {
                //ノードで指定された径から外れる時は、S表寸法だけ戻して、尺がもともと寸法となるように 2013/02/04
                var isBusduct = fentity.IsElBusduct();
                bool
                    isModuleNodeAndRouteNode = IsModuleNodeAndRouteNode( node );
                // Remade attributes, plan mode and module route nodes always revert to the node
                // size. Elsewhere a busduct waiting for user confirmation keeps its sizes.
                if ( node.IsOnRemakeAttribute() || PlanMode || isModuleNodeAndRouteNode ) {
                    ReplaceShape_RevisePortAndElSizeOnRemake( node, newChainedItems, jointchainedItem0, fentity );
                } else if ( !(isBusduct && RequiredUserConfirmSizeReset) ) {
                    ReplaceShape_RevisePortAndElSizeOnRemake( node, newChainedItems, jointchainedItem0, fentity );
                }
            }

            // May return items that were never rotated when the X-shape branch did not apply.
            return newChainedItems;
        }


        #region "Parts2ShapeChange.vb"
        #region "RotateNode"

        /// <summary>
        /// ノードと付属するチェンバードアイテムを回転させる．
        /// </summary>
        /// <remarks>回転は、ノードの原点をキーに処理する</remarks>
        /// <param name="node">回転させるノード</param>
        /// <param name="mat">回転の内容が設定された回転行列</param>
        /// <param name="items">回転させるチェンバードアイテム</param>
        private void RotateNodeAndChainedItem( ContainerNode node, ValleLia.Math.Matrix mat, params ChainedItem[] items )
        {
            // Moving by the negated origin, rotating and moving back gives a rotation about the
            // node origin. Rotating alone would turn about the world origin.
            int i;
            // The origin is captured before the node moves, so every item turns about the same
            // pivot as the node.
            ValleLia.Math.Point orignPoint = node.Movement.OrignPoint;

            //回転の中心点を原点に移動
            ValleLia.Math.Point
                shiftVector = -orignPoint;

            //ノードの回転処理
            node.Movement.Move( shiftVector );
            node.Movement.Rotate( mat );

            //元に戻す
            node.Movement.Move( orignPoint );

            //items の回転処理
            for ( i = 0; i < items.Length; i++ ) {
                // Null entries in items are skipped, so callers can pass optional ports.
                if ( items[i] != null ) {
                    ValleLia.Math.Point
                        shift = -orignPoint;
                    //回転の中心点を原点に移動
                    items[i].Move( shift );
                    items[i].Rotate( mat );

                    //元に戻す
                    items[i].Move( orignPoint );
                }
            }
        }
        #endregion

        #region "Notch..."
        /// <summary>
        /// 接続管と主役の口番号の連結部よりチェンバードアイテム要素を取得する 
        /// </summary>
        /// <param name="connectornode">接続管ノード</param>
        /// <param name="mainnode">主役ノード</param>
        /// <param name="items">チェンバードアイテム</param>
        /// <param name="chainedItem0">連結部POS側のチェンバードアイテム要素</param>
        /// <param name="chainedItem1">接続管側のチェンバードアイテム要素</param>
        private void GetNotchCainedItem( ContainerNode connectornode, ContainerNode mainnode
            , ValleLia.Entities.FacilityItems.ChainedItems items, ref ChainedItem chainedItem0, ref ChainedItem chainedItem1 )
        {
            // Both outputs are cleared first, so missing input yields two nulls.
            chainedItem0 = null;
            chainedItem1 = null;
            if ( items != null && connectornode != null && mainnode != null ) {
                // k is the connector's port number toward the main node. j is the other end: 1
                // unless k is 1, then 2. For example, k = 3 gives j = 1, and k = 1 gives j = 2.
                int j, k = connectornode.GetPortNo( mainnode );
                j = (k != 1) ? 1 : 2;
                chainedItem0 = items[(short)k];
                chainedItem1 = items[(short)j];
            }
        }
        #endregion

        #region "FlangeConnectionType"
        /// <summary>フランジジョイント用フォーム機能：置き替え</summary>
        /// <param name="chainedItem0">連結部POS側のチェンバードアイテム要素</param>
        /// <param name="chainedItem1">接続管側のチェンバードアイテム要素</param>
        /// <param name="info">配置情報の入った構造体</param>
        /// <param name="connectornode">接続管ノード</param>
        private void FlangeConnectTypeReverse( ChainedItem chainedItem0, ChainedItem chainedItem1
            , ref ValleLia.Databases.PartsAlignmentInfo info, ContainerNode connectornode )
        {
            // The flip runs only when the POS-side item is not a flange connection and the
            // connector-side item is. The alignment vector is then negated, its point moves to
            // item 1, and the connector node's two port numbers are swapped.
            if ( chainedItem0 != null && chainedItem1 != null && connectornode != null ) {
                //フランジ連結方向のチェック
                if ( !chainedItem0.IsFlangeConnectType() && chainedItem1.IsFlangeConnectType() ) {
                    short k, j;
                    // info is passed by ref, so the caller sees the reversed vector and the moved
                    // point.
                    info.Vector = -info.Vector;
                    info.Point = chainedItem1.Point;
                    j = chainedItem1.No;
                    k = chainedItem0.No;
                    connectornode.PortNo.Swap( k, j );
                }
            }
        }
        #endregion
        #endregion
    }
}
