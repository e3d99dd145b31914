/*
 * Builds the drawable shapes of an electrical route (rack, busduct, duct or raceway) from its
 * start and end chained items, and keeps its route state in step when it is edited, copied or
 * stored. GetPrimitives picks a builder by surface type and ShowType, falls back to a single point
 * mark for a route it cannot draw, and may merge crossing marks and debug shapes into the result.
 * GetPrimitivesHiddenEntity builds simplified beam and girder boxes for racks, split around hide
 * areas and clipped to the viewport. The Set methods back up the entity before replacing end items
 * or sizes. Copy, Read and Write carry the busduct fields, the hide-area dictionary and the
 * both-sides flag, and Read must use the same keys and per-index prefixes that Write emits.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Math;
using System.Collections.Generic;
using DisplayLevels = ValleLia.Entities.Facility.FacilityEntity.DisplayLevelFlag;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 電気ラックのクラス
    /// </summary>
    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport
    {
        /// <summary>
        /// 図形の取得
        /// </summary>
        /// <param name="drawingSurface">作画面インターフェイス</param>
        /// <param name="thisNode">図面ブロック部分</param>
        /// <param name="clipCheck">クリップチェックを行う場合はtrue</param>
        /// <param name="clipped">図形を処理したかどうか</param>
        /// <returns>図形一覧</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool clipCheck, ref bool clipped)
        {
            // Starts as null and stays null unless a branch below builds shapes; a null result at
            // the end is replaced by the question-mark shapes.
            var primitives = default(ValleLia.Primitives.Primitives);

            // Without a parts item nothing is built, and control drops to the question-mark shapes
            // at the bottom.
            ValleLia.Databases.PartsItem partsItem = GetPartsItem();
            if (partsItem != null)
            {
                // A parts item with no parts and no property data has nothing to draw from, so the
                // question-mark shapes are returned at once.
                if (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas())
                {
                    System.GC.KeepAlive(this);
                    return GetQuestionPrimitives(drawingSurface);
                }

                // Item 1 is the start and item 2 the end, matching the numbers that Set assigns to
                // itemS and itemE; if either is missing, the question-mark shapes are returned.
                var item1 = items[1];
                var item2 = items[2];
                if (item1 != null && item2 != null)
                {
                    primitives = null;
                    var line = new ValleLia.Math.Line(item1.Point, item2.Point);
                    bool display;
                    // Real geometry is built only for a route of non-zero length, and for an
                    // inverted route only when both ends have the same connected state; every
                    // other case takes the point-mark branch.
                    if (!Calc.IsNearZero(line.Length()) && (!IsInversionRoute() || item1.ConnectEnd == item2.ConnectEnd))
                    {
                        if (primitives == null || primitives.Count == 0)
                        {
                            // Interference surfaces always get the interference shapes, whatever
                            // the ShowType is.
                            if (drawingSurface.Type == DrawingSurfaceType.Interference)
                            {
                                primitives = GetPrimitivesInterference();
                            }
                            else
                            {
                                // A ShowType outside these three cases leaves primitives null, so
                                // unless crossing marks are merged in below, the question-mark
                                // shapes are returned.
                                switch (ShowType)
                                {
                                    case ShowTypes.Rack:
                                        primitives = GetPrimitivesRack(drawingSurface, ref thisNode, clipCheck, ref clipped);
                                        break;
                                    case ShowTypes.Busduct:
                                        primitives = GetPrimitivesBusduct(drawingSurface, clipCheck, ref clipped);
                                        break;
                                    case ShowTypes.Laceway:
                                    case ShowTypes.Duct:
                                        primitives = GetPrimitivesDuct(drawingSurface, clipCheck, ref clipped);
                                        break;
                                }
                            }
                        }

                        // The display flag decides whether crossing marks are merged in. It is
                        // always true for an inverted route; otherwise it is true only when the
                        // minimum-length check for this kind passes and the surface is not in
                        // OverLap create mode.
                        if (IsInversionRoute() || (
                                ((this.IsElBusduct() && IsMinimumLengthElBusDuct()) ||
                                (this.IsElRack() && IsMinimumLengthElRack()) ||
                                (this.IsElDuct() && IsMinimumLengthElDuct()) ||
                                (this.IsElLaceway() && IsMinimumLengthElRaceway())) &&
                            drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OverLap))
                        {
                            display = true;
                        }
                        else
                        {
                            display = false;
                        }
                    }
                    else
                    {
                        // ルートを描けない場合は、点を表示する
                        var point = new ValleLia.Primitives.Point();
                        // The mark sits on the start point by default.
                        point.Location = item1.Point;
                        // When the start end is connected the valvavan moves to the end point, so the
                        // mark sits on the free end.
                        if (item1.ConnectEnd)
                        {
                            point.Location = item2.Point;
                        }
                        point.Type = PointMark.Type.Valvavan;
                        point.PenWidth = 1;
                        point.HideShowPart = true;

                        // The mark becomes the only shape, stored under the key "point".
                        primitives = new ValleLia.Primitives.Primitives();
                        primitives.Add("point", point);

                        // In this branch display becomes true only when the minimum-length check
                        // for this kind passes, neither end is connected, and the surface is not
                        // in OverLap create mode.
                        display = false;
                        if (this.IsElBusduct())
                        {
                            if (IsMinimumLengthElBusDuct())
                            {
                                if (!item1.ConnectEnd && !item2.ConnectEnd && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OverLap)
                                    display = true;
                                else
                                    display = false;
                            }
                        }
                        else if (this.IsElRack())
                        {
                            if (IsMinimumLengthElRack())
                            {
                                if (!item1.ConnectEnd && !item2.ConnectEnd && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OverLap)
                                    display = true;
                                else
                                    display = false;
                                // For racks there is one more rule: a zero-length route whose two
                                // ends have different connect type names never gets crossing
                                // marks, even when the check above set display to true.
                                if (Calc.IsNearZero(line.Length()) && (!display || item1.ConnectTypeName != item2.ConnectTypeName))
                                {
                                    display = false;
                                }
                            }
                        }
                        else if (IsElDuct())
                        {
                            if (IsMinimumLengthElDuct())
                            {
                                if (!item1.ConnectEnd && !item2.ConnectEnd && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OverLap)
                                    display = true;
                                else
                                    display = false;
                            }
                        }
                        else if (IsElLaceway() && IsMinimumLengthElRaceway())
                        {
                            if (!item1.ConnectEnd && !item2.ConnectEnd && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OverLap)
                                display = true;
                            else
                                display = false;
                        }
                    }

                    if (display)
                    {
                        // 干渉と、装置番号表示に交点を表示する。
                        var primitives1 = GetOverLapCrossPrimitives(drawingSurface);
                        // Crossing shapes are copied key by key into the existing set, or become
                        // the whole set when nothing was built.
                        if (primitives1 != null)
                        {
                            if (primitives != null)
                            {
                                foreach (var key in primitives1.Keys)
                                    primitives.Add(key, primitives1[key]);
                            }
                            else
                            {
                                primitives = primitives1;
                            }
                        }
                    }
                    // This happens when the ShowType matched no builder and no crossing marks were
                    // added.
                    if (primitives == null)
                    {
                        System.GC.KeepAlive(this);
                        return GetQuestionPrimitives(drawingSurface);
                    }

                    // Developer debug overlay: each interference shape is recoloured with pen 3
                    // and added under "prim" plus the current count, so the keys grow as shapes
                    // are added (with 5 shapes present, the first becomes "prim5" and the next
                    // "prim6").
                    if (ValleLia.Application.Debug &&
                        ValleLia.Application.get_Debug("開発者") &&
                        drawingSurface.Type != DrawingSurfaceType.Interference)
                    {
                        var interferenceItem = GetInterferenceItem(null, false, false);
                        if (interferenceItem != null)
                        {
                            foreach (var primitive in interferenceItem.Primitives)
                            {
                                primitive.SetPenColor(3);
                                string key = "prim";
                                primitives.Add($"{key}{primitives.Count}", primitive);
                            }
                        }
                    }

                    // GC.KeepAlive keeps this instance reachable until the shapes are returned.
                    System.GC.KeepAlive(this);
                    return primitives;
                }
            }
            System.GC.KeepAlive(this);
            return GetQuestionPrimitives(drawingSurface);
        }

        /// <summary>
        /// 図形の取得
        /// </summary>
        /// <param name="drawingSurface">作画面インターフェイス</param>
        /// <param name="thisNode">図面ブロック部分</param>
        /// <returns>図形一覧</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // Clipping is turned off, and the clipped flag reported by the full overload is
            // discarded.
            bool thisClipped = false;
            return GetPrimitives(drawingSurface, ref thisNode, false, ref thisClipped);
        }

        /// <summary>
        /// 図形の取得
        /// </summary>
        /// <param name="drawingSurface">作画面インターフェイス</param>
        /// <returns>図形一覧</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // No container node is passed, so the full overload receives a null node by reference.
            ContainerNode thisNode = null;
            return GetPrimitives(drawingSurface, ref thisNode);
        }

        /// <summary>
        /// 非表示領域の図形
        /// </summary>
        /// <param name="drawingSurface">作画面</param>
        /// <returns>図形群</returns>
        public override ValleLia.Primitives.Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
        {
            // 隠すボックスに重なっている場合は、表示しない
            if ((object)drawingSurface != null)
            {
                // An entity that overlaps a hide box on this surface produces no hidden-entity
                // shapes.
                if (ContainsHideAreas(drawingSurface))
                {
                    return null;
                }
            }

            // ラックの場合に限定(詳細表示レベルが表示判定)
            if (ShowType == ShowTypes.Rack)
            {
                // Simplified boxes are built only for racks at the Simple display level of this
                // viewport; every other case returns null.
                if (get_DisplayLevel(drawingSurface.ViewportID) == DisplayLevels.Simple)
                {
                    if (!IsDisplayPrimitive())
                    {
                        return null;
                    }

                    var chainedItemS = this.GetChainedItem(1);
                    var chainedItemE = this.GetChainedItem(2);
                    ValleLia.Math.Point vector;
                    // The direction is reversed for an inverted route, so the cube normals follow
                    // the route as it is drawn.
                    if (IsInversionRoute())
                    {
                        vector = -Vector;
                    }
                    else
                    {
                        vector = Vector;
                    }

                    // クリップ
                    ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLine;
                    ValleLia.Math.Point normal;
                    ValleLia.Math.Point yVector;
                    double height;
                    double width;
                    // If either end's first size value is smaller than its second, the rack is
                    // treated as vertical: normal and Y vector trade places, and so do height and
                    // width. For example, a start size of 300×500 gives height = RackWidth and
                    // width = RackHeight.
                    if ((chainedItemS.Size.Value1 < chainedItemS.Size.Value2) ||
                        (chainedItemE.Size.Value1 < chainedItemE.Size.Value2))
                    {
                        // V型
                        normal = YVector;
                        yVector = Normal;
                        // 高　さ
                        height = RackWidth;
                        // 幅
                        width = RackHeight;
                    }
                    else
                    {
                        // H型
                        normal = Normal;
                        yVector = YVector;
                        // 高　さ
                        height = RackHeight;
                        // 幅
                        width = RackWidth;
                    }

                    // Unless the route runs along Z, the normal is turned to point upward (a Z
                    // below 0.001 counts as zero or negative), and the Y vector is flipped with it
                    // so the pair stays consistent.
                    if (!ValleLia.Math.Point.ZVector.IsParallel(vector))
                    {
                        if (normal.Z < 0.001) // 負数か0
                        {
                            normal *= -1.0;
                            yVector *= -1.0;
                        }
                    }

                    // This setting flips both axes once more, so the girder moves to the opposite
                    // side.
                    if (ElRackBendInvertGirderPosition)
                    {
                        normal *= -1.0;
                        yVector *= -1.0;
                    }

                    // This offset centres each side beam just inside the rack edge. For example,
                    // width 600 and BeamWidth 50 give 300 − 25 = 275, so the beams sit at ±275
                    // along the Y vector.
                    var left = width * 0.5 - BeamWidth * 0.5;
                    var point = yVector * left;

                    // The full route runs from the start chained point to the end chained point.
                    var line1 = new ValleLia.Math.Line(chainedItemS.Point, chainedItemE.Point);

                    // クリップ対象
                    bool forcingDisplay = false;
                    clipLine = new ValleLia.Drawing.ViewportClipBox.ClipLineResultList();
                    // 隠す範囲の情報取得
                    var hideAreaList = GetHideAreaList(drawingSurface);
                    // Hide areas cut the route into visible gaps: route start to the first area's
                    // S, each earlier E to the next S, and the last E to the route end. The loop
                    // therefore runs Count + 1 times; two areas give three gaps. Zero-length gaps
                    // are skipped.
                    if (hideAreaList != null)
                    {
                        for (var loopCounter = 0; loopCounter <= hideAreaList.Count; loopCounter++)
                        {
                            var line = default(ValleLia.Math.Line);

                            if (loopCounter == hideAreaList.Count)
                            {
                                var p1 = hideAreaList[loopCounter - 1].E;
                                var line2 = new ValleLia.Math.Line(p1, line1.E);
                                line = line2;
                            }
                            else if (loopCounter == 0)
                            {
                                var p2 = hideAreaList[0].S;
                                var line3 = new ValleLia.Math.Line(line1.S, p2);
                                line = line3;
                            }
                            else
                            {
                                var p2 = hideAreaList[loopCounter].S;
                                var p1 = hideAreaList[loopCounter - 1].E;
                                var line2 = new ValleLia.Math.Line(p1, p2);
                                line = line2;
                            }

                            if (Calc.IsNearZero(line.Length()))
                                continue;

                            var isForcingDisplay = false;
                            // Each gap is clipped to the viewport separately, and the results are
                            // added to one list; forcingDisplay is shared by reference across the
                            // calls.
                            var result = GetClipLine(drawingSurface, true, line, ref forcingDisplay, ref isForcingDisplay);
                            if (result != null)
                            {
                                clipLine.AddRange(result);
                            }
                        }
                    }
                    else
                    {
                        bool isForcingDisplay = false;
                        // With no hide areas, the whole route is clipped in a single call.
                        clipLine = GetClipLine(drawingSurface, true, line1, ref forcingDisplay, ref isForcingDisplay);
                    }

                    // 表示図形
                    if (clipLine != null)
                    {
                        if (clipLine.Count != 0)
                        {
                            var primitives = new ValleLia.Primitives.Primitives();
                            var cnt = 1;
                            // Every clipped segment produces a left beam, a right beam and a
                            // centre girder, with keys suffixed by a 1-based counter.
                            foreach (var valleLiaPrimitive in clipLine)
                            {
                                var count = cnt.ToString();
                                cnt++;

                                ValleLia.Math.Line line;

                                // 梁
                                var cubeL = new Cube();
                                // The base face lies across the route, since its normal is the
                                // route direction, and the cube is extruded along the route for
                                // the segment length, starting at the segment start.
                                cubeL.ShapeOfLower.Normal = vector;
                                cubeL.ShapeOfLower.Vector = yVector;
                                cubeL.ShapeOfLower.Width = BeamWidth;
                                cubeL.ShapeOfLower.Height = height;
                                line = valleLiaPrimitive.Line;
                                cubeL.Depth = line.Length();
                                var centerL = valleLiaPrimitive.S + point;
                                cubeL.ShapeOfLower.Center = centerL;
                                primitives.Add($"cubeL{count}", cubeL);
                                var cubeR = new Cube();
                                cubeR.Copy(cubeL);
                                // The right beam is a copy of the left one, mirrored to the other
                                // side of the segment start.
                                var centerR = valleLiaPrimitive.S - point;
                                cubeR.ShapeOfLower.Center = centerR;
                                primitives.Add($"cubeR{count}", cubeR);
                                // 桁
                                var cubeC = new Cube();
                                cubeC.Copy(cubeL);
                                // The girder fills the space between the beams (width minus two
                                // beam widths) and is pushed along −normal by half the height
                                // difference. For example, height 100 and ChildBeamHeight 20 give
                                // an offset of 40, which puts it flush with one face.
                                cubeC.ShapeOfLower.Width = width - BeamWidth * 2.0;
                                cubeC.ShapeOfLower.Height = ChildBeamHeight;
                                var value = (height - ChildBeamHeight) * 0.5;
                                var vector2 = normal * value;
                                var centerC = valleLiaPrimitive.S - vector2;
                                cubeC.ShapeOfLower.Center = centerC;
                                primitives.Add($"cubeC{count}", cubeC);
                            }

                            // Covers are added only for a rack that has a cover type and is not
                            // both-sided.
                            if ((ShowType == ShowTypes.Rack) && (RackCoverType != RackCoverTypes.None) && !IsBothSides)
                            {
                                var matrix = drawingSurface.TransformReverseMatrix;
                                // 平面
                                ValleLia.Math.Point zVector1 = ValleLia.Math.Point.ZVector * matrix;
                                // A cover is drawn when the surface Z axis, mapped through the
                                // reverse matrix, does not lie in XY, or on floor-plan and
                                // path-plan surfaces. There is one cover per clipped segment, with
                                // 0-based keys "Cover0", "Cover1" and so on, unlike the 1-based
                                // cube keys.
                                if (!zVector1.IsNearXY() ||
                                    drawingSurface.Type == DrawingSurfaceType.FloorPlan ||
                                    drawingSurface.Type == DrawingSurfaceType.PathPlan)
                                {
                                    for (var index = 0; index < clipLine.Count; index++)
                                    {
                                        var eP = clipLine[index].E;
                                        var sP = clipLine[index].S;
                                        string key = "Cover";
                                        primitives.Add($"{key}{index}", GetPrimitiveRackCover(sP, eP));
                                    }
                                }
                            }

                            System.GC.KeepAlive(this);
                            return primitives;
                        }
                    }
                    System.GC.KeepAlive(this);
                    return null;
                }
            }
            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ３次元取り込みのために、ダミー領域を追加する
        /// </summary>
        /// <param name="drawEntity">作画済み要素</param>
        /// <param name="drawingSurface">作画面</param>
        /// <param name="thisNode">作画文脈</param>
        public override void AddDummyAreasToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, ContainerNode thisNode)
        {
            // Both route ends are read through the indexer at 0.0 and 1.0. Each is then moved into
            // surface space by the transform matrix first and the scale second.
            ValleLia.Math.Point startP = this[0.0];
            ValleLia.Math.Point endP = this[1.0];
            if (drawingSurface != null)
            {
                {
                    var withBlock = drawingSurface.TransformMatrix;
                    startP *= withBlock;

                    startP *= drawingSurface.TransformScale;
                }
                {
                    var withBlock = drawingSurface.TransformMatrix;
                    endP *= withBlock;

                    endP *= drawingSurface.TransformScale;
                }
            }

            // The two end points are registered as the search range of the drawn element.
            drawEntity.AddSearchRange((System.Drawing.PointF)startP);
            drawEntity.AddSearchRange((System.Drawing.PointF)endP);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ルートのSet関数
        /// </summary>
        /// <param name="itemS">始点</param>
        /// <param name="itemE">終点</param>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool Set(ValleLia.Entities.FacilityItems.ChainedItem itemS, ValleLia.Entities.FacilityItems.ChainedItem itemE)
        {
            // The entity is backed up before its end items are replaced.
            base.Backup();

            // Copies of the current end items are taken before items.Update overwrites them,
            // because UpdateHideArea needs the old values.
            var backItem1 = default(ValleLia.Entities.FacilityItems.ChainedItem);
            var backItem2 = default(ValleLia.Entities.FacilityItems.ChainedItem);

            // 元データ
            if (get_ChainedItem(1) != null)
            {
                {
                    var withBlock = get_ChainedItem(1);
                    backItem1 = new ValleLia.Entities.FacilityItems.ChainedItem();
                    backItem1.Copy(withBlock);
                }
            }
            if (get_ChainedItem(2) != null)
            {
                {
                    var withBlock = get_ChainedItem(2);
                    backItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
                    backItem2.Copy(withBlock);
                }
            }

            // 始点終点を逆にする必要がある場合への対処
            bool isParallel = false;
            // When the old end's vector is parallel to the new start's vector and the call reports
            // false through isParallel, the backups are swapped so that each old end is paired
            // with the matching new end.
            if (backItem2 != null && backItem2.Vector.IsParallel(itemS.Vector, ref isParallel) && !isParallel)
            {
                var tmp = backItem1;
                backItem1 = backItem2;
                backItem2 = tmp;
            }

            var hideOk = false;
            // hideOk marks a route whose ends simply traded places (old start at the new end and
            // old end at the new start); in that case the hide areas are left as they are.
            if ((backItem1 != null) && (backItem2 != null) && (itemS != null) && (itemE != null))
            {
                if (backItem1.Point.IsNear(itemE.Point) && backItem2.Point.IsNear(itemS.Point))
                {
                    hideOk = true;
                }
            }

            // Numbers 1 and 2 are assigned before Update so that the items are stored as start and
            // end.
            itemS.No = 1;
            if (!hideOk)
            {
                UpdateHideArea(backItem1, itemS);
            }
            items.Update(itemS);
            itemE.No = 2;
            if (!hideOk)
            {
                UpdateHideArea(backItem2, itemE);
            }
            items.Update(itemE);

            // The alignment reference is the route midpoint; for example, ends at (0,0,0) and
            // (1000,0,0) give (500,0,0). The end item's normal and vector are used with it.
            var vector = (itemS.Point + itemE.Point) * 0.5;
            SetPartsAlignmentInfo(vector, itemE.Normal, itemE.Vector);

            RouteSetReviceHide(itemS.Point, itemE.Point);

            return true;
        }

        /// <summary>
        /// サイズのSet関数（Entityから呼ばれる。）
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>成功／失敗</returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Set(ValleLia.Entities.FacilityItems.Size size)
        {
            // Both ends receive a copy of the size, and a missing end item is created with No 1 or
            // 2. The method always returns true.
            Backup();

            var item = items[1];
            ValleLia.Entities.FacilityItems.ChainedItem item1;
            if (item == null)
            {
                item1 = new ValleLia.Entities.FacilityItems.ChainedItem();
                item1.No = 1;
                item1.Size.Copy(size);
                items.Update(item1);
            }
            else
            {
                item.Size.Copy(size);
            }

            var item2 = items[2];
            ValleLia.Entities.FacilityItems.ChainedItem item3;
            if (item2 == null)
            {
                item3 = new ValleLia.Entities.FacilityItems.ChainedItem();
                item3.No = 2;
                item3.Size.Copy(size);
                items.Update(item3);
            }
            else
            {
                item2.Size.Copy(size);
            }
            System.GC.KeepAlive(this);
            return true;
        }

        #region IRoute 実装
        /// <summary>
        /// ルートモードか？
        /// </summary>
        /// <returns></returns>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsRoute()
        {
            // This entity always reports itself as a route.
            return true;
        }

        /// <summary>
        /// 伸縮情報取得
        /// </summary>
        /// <param name="selectPoint">選択点</param>
        /// <param name="viewport">ビューポート</param>
        /// <returns>伸縮情報</returns>
        public override ExpandRouteInfo GetExpandRouteInfo(ValleLia.Math.Point selectPoint, Viewport viewport)
        {
            // The base info (sizes and length) is filled first; only the point is then worked out
            // from the selection.
            var info = default(ExpandRouteInfo);
            info = GetExpandRouteInfo();

            var item1 = items[1];
            var item2 = items[2];
            if (item1 != null && item2 != null)
            {
                // All three points are moved to paper space so that the projection below works in
                // the 2D XY plane.
                var p10 = item1.Point * viewport.ToPaperMatrix;
                var p20 = item2.Point * viewport.ToPaperMatrix;
                var p1 = selectPoint * viewport.ToPaperMatrix;

                // When both ends coincide in XY there is no line to project onto, so the start is
                // used.
                if (p10.IsNearXY(p20))
                {
                    info.Point = p10;
                }
                else
                {
                    var pp = ValleLia.Math.Line.ProjectXY(p10, p20, p1);
                    info.Point = pp;
                    // A projection that falls outside the segment is snapped to the nearer end.
                    // For example, ends at paper x 0 and 100 with a pick projecting to x 130 give
                    // the end point p20.
                    if (!ValleLia.Math.Line.IsOnLineXY(p10, p20, info.Point))
                    {
                        if (info.Point.DistanceXY(p10) < info.Point.DistanceXY(p20))
                        {
                            info.Point = p10;
                        }
                        else
                        {
                            info.Point = p20;
                        }
                    }
                }

                // The chosen point is returned to model space.
                info.Point *= viewport.ToModelMatrix;
            }

            System.GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// 伸縮情報取得
        /// </summary>
        /// <returns>伸縮情報</returns>
        public override ExpandRouteInfo GetExpandRouteInfo()
        {
            var info = default(ExpandRouteInfo);
            info = base.GetExpandRouteInfo();

            // W and H come from the two size values, along the Y vector and the normal. L is the
            // distance between the ends and is left at its base value when either end item is
            // missing.
            info.WVector = YVector;
            info.HVector = Normal;
            info.W = Size.Value1;
            info.H = Size.Value2;

            var item1 = items[1];
            var item2 = items[2];
            if (item1 != null && item2 != null)
            {
                var vector = item1.Point - item2.Point;
                info.L = vector.Length();
            }

            System.GC.KeepAlive(this);
            return info;
        }

        #endregion
        /// <summary>
        /// プロパティ名がFlowOutPointもFlowInPoint名なら番号を置き換える
        /// </summary>
        /// <param name="propertyName">外部参照の時に使用するプロパティ名</param>
        /// <returns>FlowOutPointでIDは１、FlowInPointでIDは２にする処理</returns>
        public override short GetExternalReferencePointNo(string propertyName)
        {
            // Reversal applies only when PurposeID resolves to a Purpose that reports reversed
            // flow.
            bool isFlowChange = false;
            var purposeEntity = FindEntity(PurposeID) as Purpose;
            if (purposeEntity != null)
            {
                // 配線の用役の場合は値が逆転するようにする。
                isFlowChange = purposeEntity.IsFlowReverse();
            }

            // FlowOutPoint, FlowInPointだったら始点・終点を置き換える
            if ("FlowOutPoint" == propertyName)
            {
                // FlowOutPoint maps to 2 normally and to 1 when the flow is reversed; FlowInPoint
                // is the opposite; any other name gives 0.
                if (isFlowChange)
                {
                    System.GC.KeepAlive(this);
                    return 1;
                }
                else
                {
                    return 2;
                }
            }

            if ("FlowInPoint" == propertyName)
            {
                if (isFlowChange)
                {
                    System.GC.KeepAlive(this);
                    return 2;
                }
                else
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// ツールチップメッセージ
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string text = "";

                // 対象床／ラックの開始高さ
                if (IsFlatRoute())
                {
                    // Flat route: the floor name followed by the signed height, where a
                    // non-negative height gets a leading "+".
                    text += GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName"]);
                    var baseFloorHeight = GetPropertyText(ValleLia.Application.PropertyInfos["Route.Height"]).Replace("mm", "");
                    if (ValleLia.Math.StringConvert.ToDouble(baseFloorHeight) >= 0)
                    {
                        text += "+" + baseFloorHeight;
                    }
                    else
                    {
                        text += baseFloorHeight;
                    }
                }
                else
                {
                    //　始点側
                    var baseFloorCode1 = GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName1"]);
                    text += baseFloorCode1;
                    var baseFloorHeight1 = GetPropertyText(ValleLia.Application.PropertyInfos["Route.Height1"]).Replace(" mm", "");
                    if (ValleLia.Math.StringConvert.ToDouble(baseFloorHeight1) >= 0)
                    {
                        text += "+" + baseFloorHeight1 + "～"; // 符号付きで表示
                    }
                    else
                    {
                        text += baseFloorHeight1 + "～";
                    }
                    // 終点側
                    var baseFloorCode2 = GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName2"]);
                    if (baseFloorCode2 != baseFloorCode1)
                    {
                        text += baseFloorCode2;
                    }
                    var baseFloorHeight2 = GetPropertyText(ValleLia.Application.PropertyInfos["Route.Height2"]).Replace(" mm", "");
                    if (ValleLia.Math.StringConvert.ToDouble(baseFloorHeight2) >= 0)
                    {
                        text += "+" + baseFloorHeight2;
                    }
                    else
                    {
                        text += baseFloorHeight2;
                    }
                }

                // 長さ
                string lengthText = " " + GetPropertyText(ValleLia.Application.PropertyInfos["Route.Length"], "b0");
                text += lengthText;

                text += GetAddToolTipMessage();
                if (ValleLia.Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    text += GetDebugToolTipMessage();
                }

                System.GC.KeepAlive(this);
                return text;
            }
        }

        public override SelectBarType SelectBarType
        {
            // This type of route always selects with the floor-line select bar.
            get { return SelectBarType.FloorLine; }
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
        {
            // Base data is copied first. The rack-specific fields below are copied only when the
            // source is an ElRack.
            base.Copy(sourceEntity);

            var elrack = sourceEntity as ElRack;
            if (elrack != null)
            {
                busductSideCoverVector = elrack.busductSideCoverVector;
                busductSideCoverWidth = elrack.busductSideCoverWidth;
                busductDuctCaseWidth = elrack.busductDuctCaseWidth;
                busductIsTerminalFlange = elrack.busductIsTerminalFlange;

                // Each hide-area list is cloned into a cleared or new dictionary, so the copy
                // shares no list with the source. A source without hide areas leaves this entity
                // with none.
                if (elrack.hideAreas != null)
                {
                    var dictionary = hideAreas;
                    if (dictionary != null)
                    {
                        dictionary.Clear();
                    }
                    else
                    {
                        hideAreas = new Dictionary<uint, ValleLia.Entities.FacilityItems.HideAreaList>();
                    }

                    foreach (var key in elrack.hideAreas.Keys)
                        hideAreas.Add(key, elrack.hideAreas[key].Clone());
                }
                else
                {
                    hideAreas = null;
                }

                isBothSides = elrack.isBothSides;
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // Keys must match those in Write.
            reader.ReadEnum("BusductSideCoverVector", ref busductSideCoverVector);
            reader.ReadDouble("BusductSideCoverWidth", ref busductSideCoverWidth);
            reader.ReadDouble("BusductDuctCaseWidth", ref busductDuctCaseWidth);
            reader.ReadBoolean("BusductIsTerminalFlange", ref busductIsTerminalFlange);

            bool hasHideAreas = false;
            // Hide areas are stored under indexed keys "HideAreasKey.n" and the prefix
            // "HideAreas.n."; a stored count of zero still yields an empty, non-null dictionary.
            reader.ReadBoolean("HideAreas", ref hasHideAreas);
            if (hasHideAreas)
            {
                hideAreas = new Dictionary<uint, ValleLia.Entities.FacilityItems.HideAreaList>();
                var count = 0;
                reader.ReadInt32("HideAreasCount", ref count);
                for (var index = 0; index < count; index++)
                {
                    var key = 0u;
                    reader.ReadID("HideAreasKey." + index, ref key);
                    var hideAreaList = new ValleLia.Entities.FacilityItems.HideAreaList();
                    hideAreaList.Read(reader, "HideAreas." + index + ".");
                    hideAreas.Add(key, hideAreaList);
                }
            }
            else
            {
                hideAreas = null;
            }

            // When the IsBothSides key cannot be read, the flag falls back to false.
            if (!reader.ReadBoolean("IsBothSides", ref isBothSides))
            {
                isBothSides = false; // 両側の電線管ではない
            }
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            writer.WriteEnum("BusductSideCoverVector", busductSideCoverVector);
            writer.WriteDouble("BusductSideCoverWidth", BusductSideCoverWidth);
            writer.WriteDouble("BusductDuctCaseWidth", BusductDuctCaseWidth);
            writer.WriteBoolean("BusductIsTerminalFlange", busductIsTerminalFlange);

            // Entries are numbered in dictionary enumeration order, and the count is written after
            // them under its own key for Read to look up.
            if (hideAreas != null)
            {
                writer.WriteBoolean("HideAreas", true);
                var count = 0;
                foreach (var key in hideAreas.Keys)
                {
                    writer.WriteID("HideAreasKey." + count, key);
                    hideAreas[key].Write(writer, "HideAreas." + count + ".");
                    count++;
                }
                writer.WriteInt32("HideAreasCount", count);
            }
            else
            {
                writer.WriteBoolean("HideAreas", false);
            }

            writer.WriteBoolean("IsBothSides", isBothSides);
            System.GC.KeepAlive(this);
        }
    }
}
