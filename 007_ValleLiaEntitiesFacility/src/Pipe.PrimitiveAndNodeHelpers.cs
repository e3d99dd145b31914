/*
 * Part of the Pipe class that builds what a pipe segment draws, decides whether a pipe end shows a
 * section mark, and sums the lengths used for measurement lines. GetPrimitivesPipe picks a
 * rounded-rectangle solid for the refrigerant pipe 2 and 3 size types and a cylinder otherwise.
 * The solid-shape builders size their two end faces from ChainedItems[1] (start) and
 * ChainedItems[2] (end). GetCoverPipeHideAreaList snaps a pipe's hide areas to the segment ends
 * and keeps only those that meet a clip line. The node helpers walk the ContainerNode graph from a
 * chained end through its parent or branch 0, and the GetBendLength* methods add up Pipe and bend
 * lengths across an entity collection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;
using System.Linq;

namespace ValleLia.Entities.Facility {
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness {
        #region GetCoverPipeHideAreaList
        /// <summary>
        /// 非表示エリアの端を始終点に合わせて補正し、
        /// 切り口と重ならない非表示エリアを除外して返す
        /// </summary>
        ValleLia.Entities.FacilityItems.HideAreaList GetCoverPipeHideAreaList(Point s, Point e, ValleLia.Drawing.IDrawingSurface drawingSurface, Pipe pipe, ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLineResults) {
            // The hide areas come from the pipe argument, not from this instance. The start and
            // end edits below are applied to the clone in ns, not to hal.
            ValleLia.Entities.FacilityItems.HideAreaList hal = pipe.GetHideAreaList(drawingSurface);
            ValleLia.Entities.FacilityItems.HideAreaList ns = null;
            if (hal != null) {
                //複製
                ns = hal.Clone();
            }
            // GC.KeepAlive keeps this instance reachable up to this call. The same call is placed
            // before returns throughout the class's helpers.
            System.GC.KeepAlive(this);
            //
            if (ns != null) {
                // hideS and hideE are passed by ref to ClipOnLine on every iteration of the first
                // filtering branch, so their values carry over from one call to the next.
                bool hideS = false, hideE = false;
                Line oldArea;
                Line oldClip;
                Line newArea;
                // Each area's ends are snapped to the segment ends. The start moves to s when s
                // lies on the area, or when ChainedItems[1]'s point lies on both the area and the
                // segment s–e. For example, an area from (10,0) to (90,0) on a segment from (0,0)
                // to (100,0) is unchanged unless s or the chained point lies on it. The end side
                // does the same with e and ChainedItems[2].
                foreach (ValleLia.Entities.FacilityItems.HideArea ha in ns.Areas) {
                    bool framechgS = false;
                    bool framechgE = false;
                    // 始点側
                    if (!Line.IsOnLine(ha.S, ha.E, s)) {
                        if (pipe.ChainedItems[1] != null && Line.IsOnLine(ha.S, ha.E, pipe.ChainedItems[1].Point) && Line.IsOnLine(s, e, pipe.ChainedItems[1].Point)) {
                            framechgS = true;
                        }
                    } else {
                        framechgS = true;
                    }
                    // 終点側
                    if (!Line.IsOnLine(ha.S, ha.E, e)) {
                        if (pipe.ChainedItems[2] != null && Line.IsOnLine(ha.S, ha.E, pipe.ChainedItems[2].Point) && Line.IsOnLine(s, e, pipe.ChainedItems[2].Point)) {
                            framechgE = true;
                        }
                    } else {
                        framechgE = true;
                    }
                    // The start and end checks are both made before either end is moved, so moving
                    // S does not affect the end-side test for the same area.
                    if (framechgS) {
                        ha.S = s;
                    }
                    if (framechgE) {
                        ha.E = e;
                    }
                }
                // 切り口と重ならない非表示エリアを削除
                if (!clipLineResults.ContainsSW(0)) {
                    for (int c = 0; c < ns.Count; c++) {
                        bool keep = false;
                        foreach (ValleLia.Drawing.ViewportClipBox.ClipLineResult clip in clipLineResults) {
                            oldClip = clip.Line;
                            oldArea = new Line(ns[c].S, ns[c].E);
                            if (ClipOnLine(oldArea, oldClip, ref hideS, ref hideE)) {
                                keep = true;
                                break;
                            }
                        }
                        if (!keep) {
                            // After RemoveAt, the next area moves down into index c. Decrementing
                            // c makes the loop look at that index again instead of skipping the
                            // area.
                            ns.RemoveAt(c--);
                        }
                    }
                } else {
                    // In this branch an area is kept if it crosses or overlaps any clip line, or
                    // if its two ends are near that clip line's two ends in the same order.
                    for (int c = 0; c < ns.Count; c++) {
                        bool keep = false;
                        foreach (ValleLia.Drawing.ViewportClipBox.ClipLineResult clip in clipLineResults) {
                            oldClip = new Line(clip.Line.S, clip.Line.E);
                            newArea = new Line(ns[c].S, ns[c].E);
                            if (newArea.IsCrossOverLine(oldClip) || (ns[c].S.IsNear(clip.Line.S) && ns[c].E.IsNear(clip.Line.E))) {
                                keep = true;
                                break;
                            }
                        }
                        if (!keep) {
                            ns.RemoveAt(c--);
                        }
                    }
                }
                // An empty result is turned into null, so callers get null both when the pipe had
                // no hide areas and when every area was removed.
                if (ns.Count == 0) {
                    ns = null;
                }
            }
            return ns;
        }
        #endregion

        #region Get
        /// <summary>
        /// パイプの直線プリミティブを取得
        /// </summary>
        ValleLia.Primitives.Primitive GetPrimitivesPipe(Point s, double length, double radius,
                        Point normal, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower,
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper,
                         ValleLia.Drawing.IDrawingSurface drawingSurface) {
            // When size is null the cylinder path is used. For the rounded-rectangle path, radius
            // and drawingSurface are not passed on, because the cross-section comes from the
            // chained items' sizes.
            if (this.size != null) {
                if (this.size.IsRefrigerantPipe2Type() || this.size.IsRefrigerantPipe3Type()) {
                    return GetPrimitiveRoundedRectangleSolid(s, length, normal, hideShapeOfLower, hideShapeOfUpper);
                }
            }
            return GetPrimitivesCylinder(s, length, radius, normal, hideShapeOfLower, hideShapeOfUpper, drawingSurface);
        }

        /// <summary>
        /// 円のプリミティブを取得
        /// </summary>
        ValleLia.Primitives.Primitive GetPrimitivesCylinder(Point s, double length, double radius,
                        Point normal, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower,
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper,
                        ValleLia.Drawing.IDrawingSurface drawingSurface) {
            // The cylinder is described by its lower circle, centred at s and facing along normal,
            // plus a depth of length. The upper end therefore lies length along that direction.
            ValleLia.Primitives.Cylinder primitive = new ValleLia.Primitives.Cylinder();

            primitive.ShapeOfLower.Radius = radius;
            primitive.ShapeOfLower.Center = s;
            primitive.ShapeOfLower.Normal = normal;
            // Vertical() supplies the reference direction that the lower circle's Vector needs.
            Point v = primitive.ShapeOfLower.Normal.Vertical();
            primitive.ShapeOfLower.Vector = v;
            primitive.Depth = length;
            primitive.HideShapeOfLower = hideShapeOfLower;
            primitive.HideShapeOfUpper = hideShapeOfUpper;

            // The T16 hatch is added only after the geometry is set, because SetT16HatchPipe
            // receives the finished primitive.
            if (T16) {
                this.SetT16HatchPipe(primitive, drawingSurface);
            }
            return primitive;
        }
        /// <summary>
        /// 四角すい型プリミティブを取得
        /// </summary>
        ValleLia.Primitives.Primitive GetPrimitiveCubeLean(Point s, double length,
                        Point normal, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower,
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper) {
            // The lower face gets its size and orientation from ChainedItems[1], and the upper
            // face gets its size from ChainedItems[2]. The lower face's normal is this.Vector, not
            // the normal argument.
            ValleLia.Primitives.CubeLean primitive = new ValleLia.Primitives.CubeLean();

            ValleLia.Entities.FacilityItems.ChainedItem citem1 = this.ChainedItems[1];
            ValleLia.Entities.FacilityItems.ChainedItem citem2 = this.ChainedItems[2];
            if (citem1 != null && citem2 != null) {
                primitive.ShapeOfLower.Width = citem1.Size.Width;
                primitive.ShapeOfLower.Height = citem1.Size.Height;
                primitive.ShapeOfLower.Center = s;
                primitive.ShapeOfLower.Normal = this.Vector;
                primitive.ShapeOfLower.Vector = citem1.YVector;
                primitive.Depth = length;

                Point citem2vec = citem2.YVector;
                // Upper dimensions are expressed in the lower face's frame. When the two YVectors
                // are not parallel, width and height are swapped. For example, an end item of 200
                // wide by 100 high with a non-parallel YVector gives HeightOfUpper 200 and
                // WidthOfUpper 100.
                if (citem1.YVector.IsParallel(citem2vec)) {
                    primitive.HeightOfUpper = citem2.Size.Height;
                    primitive.WidthOfUpper = citem2.Size.Width;
                } else {
                    primitive.HeightOfUpper = citem2.Size.Width;
                    primitive.WidthOfUpper = citem2.Size.Height;
                }
                primitive.HideShapeOfLower = hideShapeOfLower;
                primitive.HideShapeOfUpper = hideShapeOfUpper;
                primitive.HideShapeOfFront = false;
                primitive.HideShapeOfBack = false;
                primitive.HideShapeOfLeft = false;
                primitive.HideShapeOfRight = false;
                primitive.OffsetOfXVector = 0;
                primitive.OffsetOfYVector = 0;
                return primitive;
            }
            // If either chained item is null, a CubeLean with none of its dimensions set is
            // returned rather than null.
            return primitive; // citem-null 
        }

        /// <summary>
        /// RoundedRectangleSolidのプリミティブを取得
        /// </summary>
        ValleLia.Primitives.Primitive GetPrimitiveRoundedRectangleSolid(Point s, double length,
                        Point normal, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower,
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper) {
            ValleLia.Primitives.RoundedRectangleSolid primitive = new ValleLia.Primitives.RoundedRectangleSolid();

            ValleLia.Entities.FacilityItems.ChainedItem citem1 = this.ChainedItems[1];
            ValleLia.Entities.FacilityItems.ChainedItem citem2 = this.ChainedItems[2];
            // Unlike the CubeLean builder, this one also requires both chained items to have a
            // Size, because it reads Size.MinOutsideSize as well as the width and height.
            if (citem1 != null && citem2 != null && citem1.Size != null && citem2.Size != null) {
                // 寸法設定
                primitive.SolidType = ValleLia.Primitives.RoundedRectangleSolid.SolidTypeFlag.Circumscribed;  // 外接
                primitive.ShapeOfLower.Width = citem1.Size.Width;
                primitive.ShapeOfLower.Height = citem1.Size.Height;
                primitive.ShapeOfLower.Center = s;
                primitive.ShapeOfLower.Normal = normal;
                primitive.ShapeOfLower.Vector = citem1.YVector;

                // 終端の寸法計算
                primitive.ShapeOfUpper.Width = citem2.Size.Width;
                primitive.ShapeOfUpper.Height = citem2.Size.Height;
                // The upper face centre is s moved along normal by length. For example, s=(0,0,0),
                // normal=(1,0,0) and length=500 place it at (500,0,0).
                Point v = normal * length;
                Point e = s + v;   // 終端の位置
                primitive.ShapeOfUpper.Center = e;
                primitive.ShapeOfUpper.Normal = normal;
                // The upper face uses the lower item's YVector. The end item's width and height
                // are therefore swapped below when its own YVector is not parallel to that
                // direction.
                primitive.ShapeOfUpper.Vector = citem1.YVector;
                Point citem2vec = citem2.YVector;
                if (!citem1.YVector.IsParallel(citem2vec)) {
                    primitive.ShapeOfUpper.Width = citem2.Size.Height;
                    primitive.ShapeOfUpper.Height = citem2.Size.Width;
                }

                // 非表示、非表示部高さ
                primitive.HideShapeOfLower = hideShapeOfLower;
                // A hidden end face gets a short straight section of 0.1, set only when that face
                // is hidden.
                if (hideShapeOfLower) {
                    primitive.StraightOfLower = 0.1;
                }
                primitive.HideShapeOfUpper = hideShapeOfUpper;
                if (hideShapeOfUpper) {
                    primitive.StraightOfUpper = 0.1;
                }

                // 角丸設定
                double round = citem1.Size.MinOutsideSize * 0.45;
                primitive.RoundOfLower = round;
                primitive.RoundOfUpper = round;
                return primitive;
            }
            return primitive; // citem-null
        }

        /// <summary>
        /// 配管中心線プリミティブを取得
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="extendS">始点側にのばす距離</param>
        /// <param name="extendE">終点側にのばす距離</param>
        /// <param name="centerPenColor"></param>
        /// <param name="centerPenWidth"></param>
        /// <param name="centerPenPattern"></param>
        /// <returns>配管中心線プリミティブのインスタンス</returns>
        ValleLia.Primitives.Primitive GetPrimitivesPipeCenterline(Point s, Point e, double extendS, double extendE,
            short centerPenColor, short centerPenWidth, short centerPenPattern) {
            // The direction is the unit vector from s toward e. The line is extended backwards
            // past s by extendS and forwards past e by extendE.
            Point c = (e - s).UnitVector();

            ValleLia.Primitives.Line primitive = new ValleLia.Primitives.Line();
            // 線を伸ばす
            Point ole = c * extendS;
            // Worked example: s=(0,0), e=(100,0), extendS=10 and extendE=20 give a line from
            // (-10,0) to (120,0).
            Point cs = s - ole;
            primitive.Shape.S = cs;
            Point ole2 = c * extendE;
            Point ce = e + ole2;
            primitive.Shape.E = ce;
            // 中心線の色・太さ・パターンを設定
            primitive.PenColor = centerPenColor;
            primitive.PenWidth = centerPenWidth;
            primitive.PenPattern = centerPenPattern;
            // The route centre-line hidden-line attributes are applied after the pen colour, width
            // and pattern have been set.
            SetRouteCenterLineHLAttribute(primitive);
            return primitive;
        }
        #endregion

        #region SetPrimitiveParameter
        /// <summary>
        /// Sets fixed visibility and hidden-line flags on the primitive it is given. It returns the
        /// same instance, so it can be wrapped around a builder call.
        /// </summary>
        ValleLia.Primitives.Primitive SetPrimitiveParameter(ValleLia.Primitives.Primitive primitive) {
            primitive.NoneShowPart = false;
            primitive.NoneHidePart = true;
            primitive.HideShowPart = false;
            primitive.HL_NoneHiddenLine = true;
            primitive.HL_NoneHideMesh = false;
            primitive.HL_NoneGapHideMesh = false;
            primitive.HL_NoneCrossLineMesh = false;
            primitive.HL_NoneHideMeshInEntity = true;
            primitive.HL_NoneCrossLineMeshInEntity = true;
            primitive.HL_NotHiddenInEntity = true;
            return primitive;
        }
        #endregion

        #region Node
        /// <summary>
        /// 単線モード(断面記号にする)となるエンドを返す
        /// </summary>
        /// <param name="no">チェーンアイテム番号</param>
        /// <param name="routenode">処理対象のルートノード</param>
        /// <returns>単線モードとなるエンド</returns>
        ValleLia.Entities.FacilityItems.ChainedItem GetSingleEdgeChainedItem(Int16 no, ValleLia.Drawing.IDrawingSurface drawingSurface, ContainerNode routenode) {
            // Only chained item numbers 1 and 2 are handled, and any other number returns null. A
            // connected end (ConnectEnd) is returned as is. An unconnected end is returned only
            // when IsSingleEdgeSymbol accepts its branch node and route node, and is dropped to
            // null otherwise.
            ValleLia.Entities.FacilityItems.ChainedItem ret = null;
            if (no == 1) {
                ret = this.items[1];
                if (ret != null && !ret.ConnectEnd) {
                    ContainerNode bunkiNode = this.GetBunkiNode(1, routenode);
                    ContainerNode routeNode2 = this.GetRouteNode(1, routenode);
                    if (!this.IsSingleEdgeSymbol(bunkiNode, routeNode2, drawingSurface)) {
                        ret = null;
                    }
                }
            } else if (no == 2) {
                ret = this.items[2];
                if (ret != null && !ret.ConnectEnd) {
                    ContainerNode bunkiNode = this.GetBunkiNode(2, routenode);
                    ContainerNode routeNode2 = this.GetRouteNode(2, routenode);
                    if (!this.IsSingleEdgeSymbol(bunkiNode, routeNode2, drawingSurface)) {
                        ret = null;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 分岐点のコンテナノードからチェーンアイテム番号に該当する分岐点ノードを返す
        /// </summary>
        /// <param name="no">チェーンアイテム番号</param>
        /// <param name="routenode">処理対象のルートノード</param>
        /// <returns>分岐点ノード</returns>
        ContainerNode GetBunkiNode(Int16 no, ContainerNode routenode) {
            // The routenode argument is used only when it belongs to this pipe. A null or foreign
            // node is replaced by this pipe's own container node.
            ContainerNode node = routenode;
            if (routenode == null || routenode.ID != this.ID) {
                node = this.GetContainerNode();
            }
            // Number 1 goes to the parent's main node and number 2 to branch 0's main node. When
            // that neighbour is missing, or the number is anything else, the node found above is
            // returned unchanged.
            if (no == 1) {
                if (node != null && node.Parent != null) {
                    node = node.Parent.GetMainNode();
                }
            } else if (no == 2) {
                // 分岐側は[0]
                if (node != null && node.Branch(0) != null) {
                    node = node.Branch(0).GetMainNode();
                }
            }
            return node;
        }

        /// <summary>
        /// 単線モード(断面記号にする)となるエンドのコンテナノードを返す
        /// </summary>
        /// <param name="no">チェーンアイテム番号</param>
        /// <param name="routenode">処理対象のルートノード</param>
        /// <returns>分岐点ノード</returns>
        ContainerNode GetRouteNode(Int16 no, ContainerNode routenode) {
            // Resolves the starting node the same way as GetBunkiNode. It then moves to the route
            // node on the parent side for number 1, or on branch 0's side for number 2, and
            // otherwise returns the node unchanged.
            ContainerNode node = routenode;
            if (routenode == null || routenode.ID != this.ID) {
                node = this.GetContainerNode();
            }
            if (no == 1) {
                if (node != null && node.Parent != null) {
                    node = node.GetRouteNodeOfParentSide();
                }
            } else if (no == 2) {
                // 分岐側は[0]
                if (node != null && node.Branch(0) != null) {
                    node = node.GetRouteNodeOfBranchSide(0);
                }
            }
            return node;
        }

        /// <summary>
        /// 　チェーンアイテム1 or 2 に繋がっているノードが分岐点のとき
        /// 　分岐点エンティティを返す
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        FacilityEntity GetBunkiEntity(Int16 no) {
            // Passing null makes GetBunkiNode start from this pipe's own container node. A node ID
            // of 0 is treated as having no entity, so null is returned.
            ContainerNode node = this.GetBunkiNode(no, null);
            if (node != null && node.ID != 0) {
                FacilityEntity ret = this.FindEntity(node.ID) as FacilityEntity;
                System.GC.KeepAlive(this);
                return ret;
            }
            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 明示寸法を返す
        /// </summary>
        /// <returns></returns>
        double GetDrawOutSize() {
            // Reads size.OutDiameter directly, so this needs size to be non-null.
            double ret = this.size.OutDiameter;
            return ret;
        }

        /// <summary>
        /// 明示寸法を返す
        /// </summary>
        /// <returns></returns>
        double GetDrawPipeSize() {
            double ret;
            // Rectangular duct and refrigerant pipe sizes use their largest outside dimension. All
            // other sizes use Value1. Like GetDrawOutSize, this requires size to be non-null.
            if (this.size.IsRectDuctType() || this.size.IsRefrigerantPipeType()) {
                ret = size.MaxOutsideSize;
            } else {
                ret = this.size.Value1;
            }
            return ret;
        }

        /// <summary>
        /// 引数のアイテムの断面記号を表示するか評価する
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="item">評価する小口管</param>
        /// <param name="hide">呼び出し元に返す片隠れ画</param>
        /// <returns>true:表示する、false:表示しない</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool IsDispDuctSectionMark(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Entities.FacilityItems.ChainedItem item, ContainerNode thisNode, ref bool hide) {
            // hide is cleared first, so every return path leaves a defined value in it, including
            // the early returns.
            hide = false;
            if (item == null) {
                return false;
            }
            ContainerNode thisContainerNode = thisNode;
            ContainerNode parentOrBranchNode = null;
            // A connected end always shows its mark, and nothing is walked.
            if (item.ConnectEnd) {
                return true;
            }
            if (thisNode == null || thisNode.ID != this.ID) {
                thisContainerNode = this.ContainerNode;
            }
            if (thisContainerNode != null) {
                // Item number 2 walks toward the parent. Any other number walks toward branch 0.
                if (item.No == 2) {
                    parentOrBranchNode = thisContainerNode.Parent;
                } else {
                    parentOrBranchNode = thisContainerNode.Branch(0);
                }
            }
            ContainerNode nextNode;
            Pipe pipe;
            // checkList holds the nodes already passed, seeded with the first neighbour, so the
            // walk stops instead of circling when it reaches a node it has seen.
            List<ContainerNode> checkList = new List<ContainerNode>();
            checkList.Add(parentOrBranchNode);
            // Records whether each non-route node passed on the way is drawn. This later decides
            // whether a mark found at the end of the walk counts as hidden.
            List<bool> isDisp = new List<bool>();

            if (thisContainerNode != null) {
                // Each step asks the current node for the straight-through node on the side away
                // from the previous node. It then shifts the previous and current nodes forward by
                // one.
                while (parentOrBranchNode != null) {
                    nextNode = thisContainerNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(parentOrBranchNode);
                    if (nextNode == null || checkList.Contains(thisContainerNode)) {
                        break;
                    }
                    checkList.Add(thisContainerNode);
                    parentOrBranchNode = thisContainerNode;
                    thisContainerNode = nextNode;
                    // Only route nodes with a non-zero ID are looked up as entities here. A route
                    // entity that is a Duct, or not a Pipe, lets the walk continue without
                    // recording anything.
                    if (nextNode.ID != 0 && nextNode.Movement.IsRoute()) {
                        ValleLia.Databases.DbEntity ent = this.FindEntity(nextNode.ID);
                        if (ent != null && !(ent is Duct) && ((pipe = ent as Pipe) != null)) {
                            // ダクトではないので終了する
                            if (pipe.IsDraw(drawingSurface) && pipe.get_ShowSectionMark(drawingSurface.BaseViewportID)) {
                                // The mark is suppressed when the next pipe is drawn and already
                                // shows its own section mark, and either has no start item or its
                                // start item fully laps over this item under the document's size
                                // table.
                                if (pipe.ChainedItems[1] == null || pipe.ChainedItems[1].IsLapOver_Full(item, FacilityItems.Size.GetSizeTable(this.DocumentSettings))) {
                                    System.GC.KeepAlive(this);
                                    return false;
                                }
                            }
                            // When no drawn node has been passed and the next pipe itself is not
                            // drawn, hide is set. The walk then continues beyond that pipe and
                            // clears hide at the first drawn entity it finds.
                            if (!isDisp.Contains(true) && !pipe.IsDraw(drawingSurface)) {
                                // 非表示
                                hide = true;
                                while (parentOrBranchNode != null) {
                                    nextNode = nextNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(parentOrBranchNode);
                                    if (nextNode == null || checkList.Contains(thisContainerNode)) {
                                        break;
                                    }
                                    checkList.Add(thisContainerNode);
                                    parentOrBranchNode = thisContainerNode;
                                    thisContainerNode = nextNode;
                                    ContainerNode checkNode;
                                    // Wedge nodes with ID 0 have no entity of their own, so their
                                    // parent route node is looked up instead.
                                    if (nextNode.ID == 0 && nextNode.IsWedgeNode()) {
                                        checkNode = nextNode.GetWedgeParentRouteNode();
                                    } else {
                                        checkNode = nextNode;
                                    }
                                    ValleLia.Databases.DbEntity checkEnt = this.FindEntity(checkNode.ID);
                                    if (checkEnt != null && checkEnt.IsDraw(drawingSurface)) {
                                        hide = false;
                                        break;
                                    }
                                }
                            }
                            System.GC.KeepAlive(this);
                            // Reaching a non-duct pipe ends the walk with the mark shown, unless
                            // it was suppressed above. hide keeps whatever the inner walk left.
                            return true;
                        }
                    } else {
                        // Nodes that are not route nodes with an ID only add their drawn state to
                        // isDisp, with wedge nodes resolved to their parent route node.
                        ContainerNode checkNode;
                        if (nextNode.ID == 0 && nextNode.IsWedgeNode()) {
                            checkNode = nextNode.GetWedgeParentRouteNode();
                        } else {
                            checkNode = nextNode;
                        }
                        ValleLia.Databases.DbEntity testEnt = this.FindEntity(checkNode.ID);
                        if (testEnt != null) {
                            isDisp.Add(testEnt.IsDraw(drawingSurface));
                        }
                    }
                }
            }
            // The walk ended without meeting a non-duct pipe. The mark is hidden only when every
            // recorded node is undrawn, and hide stays false when nothing was recorded.
            if (isDisp.Count > 0) {
                hide = !isDisp.Contains(true);
            }
            return true;    // 途切れたら常に表示する
        }

        /// <summary>
        /// 引数のアイテムの断面記号を表示するか評価する
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="item">評価する小口管</param>
        /// <returns>true:表示する、false:表示しない</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool IsDispPipeSectionMark(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Entities.FacilityItems.ChainedItem item, ContainerNode thisNode) {
            // Same walk as IsDispDuctSectionMark, with no hidden-state output. The first Pipe
            // entity reached ends the walk: the mark is suppressed only when that pipe is drawn
            // and shows its own section mark, and it is shown otherwise.
            if (item == null) {
                return false;
            }
            ContainerNode thisContainerNode = thisNode;
            ContainerNode parentOrBranchNode = null;
            if (item.ConnectEnd) {
                return true;
            }
            if (thisNode == null || thisNode.ID != this.ID) {
                thisContainerNode = this.ContainerNode;
            }
            if (thisContainerNode != null) {
                if (item.No == 2) {
                    parentOrBranchNode = thisContainerNode.Parent;
                } else {
                    parentOrBranchNode = thisContainerNode.Branch(0);
                }
            }
            ContainerNode nextNode;
            Pipe pipe;
            List<ContainerNode> checkList = new List<ContainerNode>();
            checkList.Add(parentOrBranchNode);

            if (thisContainerNode != null) {
                while (parentOrBranchNode != null) {
                    nextNode = thisContainerNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(parentOrBranchNode);
                    if (nextNode == null || checkList.Contains(thisContainerNode)) {
                        break;
                    }
                    checkList.Add(thisContainerNode);
                    parentOrBranchNode = thisContainerNode;
                    thisContainerNode = nextNode;
                    if (nextNode.ID != 0 && nextNode.Movement.IsRoute()) {
                        ValleLia.Databases.DbEntity ent = this.FindEntity(nextNode.ID);
                        if (ent != null && ((pipe = ent as Pipe) != null)) {
                            if (pipe.IsDraw(drawingSurface) && pipe.get_ShowSectionMark(drawingSurface.BaseViewportID)) {
                                System.GC.KeepAlive(this);
                                return false;
                            }
                            break;
                        }
                    }
                }
                return true;    // 途切れたら常に表示する
            }
            return true;    // 途切れたら常に表示する
        }

        /// <summary>
        /// 引数の配管を使用して共板フランジ幅の計算に必要な測定線の長さを計算する
        /// </summary>
        /// <returns>共板フランジ幅の計算に必要な測定線の長さ（実寸法線）</returns>
        double GetBendLengthRealLines(ValleLia.Databases.DbEntities ents) {
            // Adds LengthRealLines for each Pipe and Length for each PipeBend and ElPipeBend. Any
            // other entity returns 0 at once and discards the partial sum. A null or empty
            // collection also gives 0.
            double length = 0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        ElPipeBend elPipeBend = ent as ElPipeBend;
                        if (elPipeBend == null) {
                            // 配管または分岐接続部でないなら終了
                            return 0;
                        } else {
                            length = elPipeBend.Length + length;
                        }
                    } else {
                        length = pipeBend.Length + length;
                    }
                } else {
                    length = pipe.LengthRealLines + length;
                }
            }

            // ポリ配管の場合、測定線のサイズを10の位で切り上げ
            if (this.IsPolyPipe()) {
                string settingName = "PolyCenterLengthSettings.PolyRoundUp10mm";
                // The rounding is on unless the setting is stored as false, since true is passed
                // as the default to GetBoolean.
                if (ValleLia.Application.Settings.GetBoolean(settingName, true)) {
                    length = ValleLia.Math.Calc.RoundUp(length, -1);
                }
            }
            System.GC.KeepAlive(this);
            return length;
        }

        /// <summary>
        /// 引数の配管を使用して共板フランジ幅の計算に必要な測定線の長さを計算する（フェイク配管なし）
        /// </summary>
        /// <returns>共板フランジ幅の計算に必要な測定線の長さ（実寸法線）</returns>
        internal static double GetBendLengthRealLinesWithoutFakedLength(ValleLia.Databases.DbEntities ents) {
            // Static form that sums LengthRealLines_NoFake for pipes and applies no poly-pipe
            // rounding, so its result can differ from GetBendLengthRealLines for poly pipes.
            double length = 0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        ElPipeBend elPipeBend = ent as ElPipeBend;
                        if (elPipeBend == null) {
                            // 配管または分岐接続部でないなら終了
                            return 0;
                        } else {
                            length = elPipeBend.Length + length;
                        }
                    } else {
                        length = pipeBend.Length + length;
                    }
                } else {
                    length = pipe.LengthRealLines_NoFake + length;
                }
            }
            return length;
        }

        /// <summary>
        /// 引数の配管を使用して共板フランジ幅の計算に必要な測定線の長さを計算する。
        /// </summary>
        /// <param name="ents">対象となる配管群</param>
        /// <param name="isModule">モジュールの場合はtrue</param>
        /// <returns>共板フランジ幅の計算に必要な測定線の長さ（中心寸法線）[mm]</returns>
        double GetBendLengthCenterLines(ValleLia.Databases.DbEntities ents, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isModule) {
            // ElPipeBend entries are skipped rather than ending the sum. PipeBend lengths count
            // only when IsCenterLengthBendByRealLength is true, and any other entity type returns
            // 0.
            double length = 0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        if (!(ent is ElPipeBend)) {
                            return 0;
                        }
                        //ElPipeBendはカウントしない
                        continue;
                    } else {
                        if (this.IsCenterLengthBendByRealLength()) {
                            length = pipeBend.Length + length;
                        }
                    }
                } else {
                    // isModule selects ModuleLengthCenterLines instead of LengthCenterLines for
                    // each pipe's contribution.
                    if (isModule) {
                        length = pipe.ModuleLengthCenterLines + length;
                    } else {
                        length = pipe.LengthCenterLines + length;
                    }
                    // GetPolyPipeCenterLengthMinusBendConnect receives the running total, not just
                    // this pipe's length, and its result replaces the total.
                    if (this.IsCenterLengthBendByRealLength()) {
                        length = pipe.GetPolyPipeCenterLengthMinusBendConnect(length);
                    }
                }
            }

            // ポリ配管の場合、測定線のサイズを10の位で切り上げ
            if (this.IsPolyPipe()) {
                string settingName = "PolyCenterLengthSettings.PolyRoundUp10mm";
                if (ValleLia.Application.Settings.GetBoolean(settingName, true)) {
                    length = ValleLia.Math.Calc.RoundUp(length, -1);
                }
            }
            System.GC.KeepAlive(this);
            return length;
        }
        /// <summary>
        /// 引数の配管を使用して測定線の長さを計算する
        /// </summary>
        /// <param name="ents"></param>
        /// <returns>測定線の長さ（中心寸法線）</returns>
        double GetBendLengthCenterLines(ValleLia.Databases.DbEntities ents) {
            // Uses the non-module centre lengths.
            return GetBendLengthCenterLines(ents, false);
        }

        /// <summary>
        /// 引数の配管を使用して共板フランジ幅の計算に必要な測定線の長さを計算する（フェイク配管なし）
        /// </summary>
        /// <returns>共板フランジ幅の計算に必要な測定線の長さ（中心寸法線）</returns>
        double GetBendLengthCenterLinesWithoutFakedLength(ValleLia.Databases.DbEntities ents) {
            // Same rules as GetBendLengthCenterLines, using LengthCenterLines_NoFake for pipes and
            // including the poly-pipe rounding.
            double length = 0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        if (!(ent is ElPipeBend)) {
                            return 0;
                        }
                        //ElPipeBendはカウントしない
                        continue;
                    } else {
                        if (this.IsCenterLengthBendByRealLength()) {
                            length = pipeBend.Length + length;
                        }
                    }
                } else {
                    length = pipe.LengthCenterLines_NoFake + length;
                    if (this.IsCenterLengthBendByRealLength()) {
                        length = pipe.GetPolyPipeCenterLengthMinusBendConnect(length);
                    }
                }
            }

            // ポリ配管の場合、測定線のサイズを10の位で切り上げ
            if (this.IsPolyPipe()) {
                string settingName = "PolyCenterLengthSettings.PolyRoundUp10mm";
                if (ValleLia.Application.Settings.GetBoolean(settingName, true)) {
                    length = ValleLia.Math.Calc.RoundUp(length, -1);
                }
            }
            return length;
        }

        /// <summary>
        /// 引数の配管を使用してパッキン幅の計算に必要な測定線の長さを計算する
        /// </summary>
        /// <param name="ents"></param>
        /// <returns>パッキン幅の計算に必要な測定線の長さ（中心寸法線）</returns>
        double GetBendLengthCenterLinesWithoutPacking(ValleLia.Databases.DbEntities ents) {
            // Same rules as GetBendLengthCenterLinesWithoutFakedLength, but each pipe contributes
            // LengthCenterLines_NoFakeWithoutPacking.
            double length = 0.0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        if (!(ent is ElPipeBend)) {
                            // 配管または分岐接続部でないなら終了
                            return 0;
                        }
                        //ElPipeBendはカウントしない
                        continue;

                    } else {
                        if (this.IsCenterLengthBendByRealLength()) {
                            length = pipeBend.Length + length;
                        }
                    }
                } else {
                    length = pipe.LengthCenterLines_NoFakeWithoutPacking + length;
                    if (this.IsCenterLengthBendByRealLength()) {
                        length = pipe.GetPolyPipeCenterLengthMinusBendConnect(length);
                    }
                }
            }

            // ポリ配管の場合、測定線のサイズを10の位で切り上げ
            if (this.IsPolyPipe()) {
                string settingName = "PolyCenterLengthSettings.PolyRoundUp10mm";
                if (ValleLia.Application.Settings.GetBoolean(settingName, true)) {
                    length = ValleLia.Math.Calc.RoundUp(length, -1);
                }
            }
            return length;
        }
        /// <summary>
        /// 引数の配管を使用して伸首寸法計算に使用する寸法線の長さを計算する
        /// </summary>
        /// <returns>伸首寸法計算に必要な寸法線の長さ（中心寸法線）</returns>
        double GetBendLengthCenterLinesToFlange(ValleLia.Databases.DbEntities ents) {
            // Same rules again, with each pipe contributing LengthCenterLines_NoFakeToFlange.
            double length = 0;
            if (ents == null) {
                return 0;
            }
            foreach (ValleLia.Databases.DbEntity ent in ents.Values) {
                Pipe pipe = ent as Pipe;
                if (pipe == null) {
                    PipeBend pipeBend = ent as PipeBend;
                    if (pipeBend == null) {
                        if (!(ent is ElPipeBend)) {
                            return 0;
                        }
                        //ElPipeBendはカウントしない
                        continue;
                    } else {
                        if (this.IsCenterLengthBendByRealLength()) {
                            length = pipeBend.Length + length;
                        }
                    }
                } else {
                    length = pipe.LengthCenterLines_NoFakeToFlange + length;
                    if (this.IsCenterLengthBendByRealLength()) {
                        length = pipe.GetPolyPipeCenterLengthMinusBendConnect(length);
                    }
                }
            }

            // ポリ配管の場合、測定線のサイズを10の位で切り上げ
            if (this.IsPolyPipe()) {
                string settingName = "PolyCenterLengthSettings.PolyRoundUp10mm";
                if (ValleLia.Application.Settings.GetBoolean(settingName, true)) {
                    length = ValleLia.Math.Calc.RoundUp(length, -1);
                }
            }
            return length;
        }


        /// <summary>
        /// 引数の配管の線分を返す
        /// </summary>
        /// <param name="ent"></param>
        /// <returns>実寸法線の線分</returns>
        ValleLia.Math.Line GetBendLengthRealLine(ValleLia.Databases.DbEntity ent) {
            // Returns Line.Empty for null or a non-Pipe entity. For a pipe the ends come from its
            // own container node.
            ValleLia.Math.Line line = Line.Empty;
            if (ent == null) {
                System.GC.KeepAlive(this);
                return line;
            }

            // 配管でない場合は空の線分が帰ってくる
            Pipe pipe = ent as Pipe;
            if (pipe != null) {

                ContainerNode myNode = pipe.GetContainerNode();
                line.S = pipe.GetStartPoint(myNode);    // 中心線分ではなく実寸法線分を取得する
                line.E = pipe.GetEndPoint(myNode);
                // A pipe that does not display a primitive and is connected at both ends also
                // gives Line.Empty, even though its ends were already read.
                if (!pipe.IsDisplayPrimitive() && pipe.IsBothConnect(myNode)) {
                    // 両端接続部ならEmptyを返しておく
                    ValleLia.Math.Line nrt = Line.Empty;
                    System.GC.KeepAlive(this);
                    return nrt;
                }
            }
            System.GC.KeepAlive(this);
            return line;
        }


        /// <summary>
        /// 引数の配管の線分を返す
        /// </summary>
        /// <param name="ent"></param>
        /// <returns>中心寸法線の線分</returns>
        ValleLia.Math.Line GetBendLengthCenterLine(ValleLia.Databases.DbEntity ent) {
            // Returns Line.Empty for null or a non-Pipe entity, and otherwise the pipe's
            // CenterLines_NoFake.
            ValleLia.Math.Line line = Line.Empty;
            if (ent == null) {
                System.GC.KeepAlive(this);
                return line;
            }

            // 配管でない場合は空の線分が帰ってくる
            Pipe pipe = ent as Pipe;
            if (pipe != null) {
                line = pipe.CenterLines_NoFake;
            }
            System.GC.KeepAlive(this);
            return line;
        }


        /// <summary>
        /// フレキネクタのサイズ設定で使用する配管の長さを10単位で切り上げして返す
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        double ReviceFlexibleLength(double length) {
            // Truncates to whole tens and adds one ten when more than 0.001 is left over. For
            // example, 123 gives 12 tens plus 3, so the result is 130. 120.0005 stays 120, because
            // 0.0005 is within the tolerance.
            int iLen = (int)(length / 10);
            if (length - iLen * 10.0 > 0.001) {
                iLen = iLen + 1;
            }
            return (iLen * 10.0);
        }
        #endregion
    }
}
