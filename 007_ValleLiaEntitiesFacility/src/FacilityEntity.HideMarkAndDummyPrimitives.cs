/*
 * Builds drawing primitives for a facility entity and holds route-walking helpers. Duct break
 * marks are made where hidden areas for the base viewport meet the duct centreline: the
 * two-argument GetPrimitivesDuctHideMarks builds a clip list from chained items 1 and 2, then the
 * detailed overload finds, for each area's start and end, a clip segment holding that point and
 * asks GetPrimitivesDuctHideMark (or its slanted-view variant) for the mark. SetHideAreaMode and
 * IsHideAreaMode write and test one fixed set of hidden-line flags, so the two must stay in step.
 * The rest makes marker primitives and steps through ContainerNode chains to build ChainedItem
 * route data.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 施設エンティティ
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
        IMove,
        IRotate,
        IScale,
        IReverse,
        IDeleteRange,
        IModifyPieceMove,
        IModifyPieceRotate,
        IModifyPieceDelete,
        IContainerMove,
        IRouteInfomation,
        IBaseFloorName,
        IPrivateViewport,
        IElBoard,
        ISymbolSubscript,
        ISharedViewport
    {
        /// <summary>
        ///  ダクト不連続マークのプリミティブ作成
        /// </summary>
        /// <returns></returns>
        protected ValleLia.Primitives.Primitives GetPrimitivesDuctHideMarks(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLineResults, List<System.Drawing.Color> colorList, ValleLia.Entities.FacilityItems.HideAreaList hideAreaList,bool isSlantForView)
        {
            // Both stay 0 unless GetDuctHideMarkData fills them through its ref parameters.
            double markSize = 0;
            double markWidth = 0;

            // A null or empty list skips everything and returns null at the end, not an empty
            // collection, so callers must handle null.
            if (hideAreaList != null && hideAreaList.Count != 0)
            {
                // Collects the marks for every area; the keys get a suffix so entries from
                // different areas never collide.
                ValleLia.Primitives.Primitives prms = new ValleLia.Primitives.Primitives();          
                Color color;
                ValleLia.Primitives.Primitives primitives;
                Point normal = default(Point);
                Point primitiveOfNormalVector = default(Point);
                int i = 0;
                // Fills the normal, the vector fed to the cross product in
                // GetPrimitivesDuctHideMark, and the mark width and size through ref parameters;
                // every mark in this call uses these same values.
                GetDuctHideMarkData(drawingSurface,ref normal, ref primitiveOfNormalVector, ref markWidth, ref markSize);

                // When that normal is parallel to this entity's Vector, no area is processed and
                // an empty collection, not null, is returned.
                if (normal.IsParallel(this.Vector))
                {
                    // GC.KeepAlive keeps this entity reachable until this point on each return
                    // path in this file.
                    GC.KeepAlive(this);
                    return (prms);
                }

                int j;
                // Each area can add up to two marks: one at its start S and one at its end E, each
                // drawn only if a clip segment holds that point.
                foreach (HideArea area in hideAreaList.Areas)
                {
                    j = 0;

                    // With no clip segments, neither the start nor the end search runs and the
                    // area adds nothing.
                    if (0 < clipLineResults.Count)
                    {
                        for (; j < clipLineResults.Count; j++)
                        {
                            ValleLia.Drawing.ViewportClipBox.ClipLineResult clipLineResult = clipLineResults[j];
                            // A segment whose start is near the area start is skipped, and the
                            // search moves on to the next segment.
                            if (clipLineResult.S.IsNear(area.S) == false)
                            {
                                // The area start is tested against the segment from S to E; a
                                // result between 0 and 1 inclusive counts as a hit, treated here
                                // as a position on the segment.
                                double spInterpolater = ValleLia.Math.Line.GetProjectInterpolater(clipLineResult.S, clipLineResult.E, area.S);

                                if (spInterpolater >= 0 && spInterpolater <= 1)
                                    break;

                                // A segment whose end point coincides with the area start also
                                // counts as a hit, even if the value above was outside 0..1.
                                if (clipLineResult.E.IsNear(area.S))
                                    break;
                            }
                        }

                        // j equal to Count means no segment matched, so no start mark is made;
                        // otherwise j is the matched segment index, which is also used to pick the
                        // colour.
                        if (j < clipLineResults.Count)
                        {
                            // The slanted-view variant ignores normal, vector and width, and
                            // builds two marks plus a flat cube from chained item 1.
                            if (isSlantForView == false)
                            {
                                primitives = GetPrimitivesDuctHideMark(area.S, normal, primitiveOfNormalVector, markWidth, markSize);
                            }
                            else
                            {
                                primitives = GetPrimitivesDuctHideMarkForSlant(area.S, drawingSurface, markSize);
                            }


                            if (primitives != null)
                            {
                                // A default Color is empty, so the mark keeps its own colours
                                // unless colorList supplies a non-empty one.
                                color = new Color();
                                if (colorList != null)
                                {
                                    // The colour is taken by segment index, so a non-null
                                    // colorList needs at least as many entries as clipLineResults.
                                    color = colorList[j];
                                }

                                foreach (string key in primitives.Keys)
                                {
                                    if (color.IsEmpty == false)
                                    {
                                        primitives[key].SetPenColor(color);
                                        primitives[key].SetCGColor(color);
                                    }

                                    // Keys get "S" and the area index, e.g. "Polyline" in area 0
                                    // becomes "PolylineS0", so Add never meets a duplicate key.
                                    prms.Add(key + "S" + i, (ValleLia.Primitives.Primitive)primitives[key]);
                                }
                            }
                        }
                    }

                    // The end search mirrors the start search, with S and E swapped.
                    int k = 0;

                    if (0 < clipLineResults.Count)
                    {
                        for (; k < clipLineResults.Count; k++)
                        {
                            ValleLia.Drawing.ViewportClipBox.ClipLineResult clipLineResult = clipLineResults[k];

                            // A segment whose end is near the area end is skipped; a hit is a
                            // value between 0 and 1 for area.E, or a segment start that coincides
                            // with area.E.
                            if (clipLineResult.E.IsNear(area.E) == false)
                            {
                                double spInterpolater = ValleLia.Math.Line.GetProjectInterpolater(clipLineResult.S, clipLineResult.E, area.E);

                                if (spInterpolater >= 0 && spInterpolater <= 1)
                                    break;

                                if (clipLineResult.S.IsNear(area.E))
                                    break;
                            }
                        }

                        if (k < clipLineResults.Count)
                        {
                            if (isSlantForView == false)
                            {
                                primitives = GetPrimitivesDuctHideMark(area.E, normal, primitiveOfNormalVector, markWidth, markSize);
                            }
                            else
                            {
                                primitives = GetPrimitivesDuctHideMarkForSlant(area.E, drawingSurface, markSize);
                            }



                            if (primitives != null)
                            {
                                color = new Color();
                                if (colorList != null)
                                {
                                    // Indexed by k, the segment matched for the end point, which
                                    // can differ from j.
                                    color = colorList[k];
                                }

                                foreach (string key in primitives.Keys)
                                {
                                    if (color.IsEmpty == false)
                                    {
                                        primitives[key].SetPenColor(color);
                                        primitives[key].SetCGColor(color);
                                    }

                                    // "E" plus the area index, e.g. "PolylineE0", keeps end marks
                                    // apart from start marks.
                                    prms.Add(key + "E" + i, primitives[key]);
                                }
                            }
                        }
                    }

                    // i counts every area, including areas that produced no mark, so the key
                    // suffixes can skip numbers.
                    i++;
                }
                GC.KeepAlive(this);
                return (prms);
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        ///  ダクト不連続マークのプリミティブ作成
        /// </summary>
        /// <returns></returns>
        protected ValleLia.Primitives.Primitives GetPrimitivesDuctHideMarks(ValleLia.Drawing.IDrawingSurface drawingSurface, bool isSlantForView)
        {
            // Hide areas are stored per viewport, and only the list for the surface's base
            // viewport is used.
            uint baseViewportId = drawingSurface.BaseViewportID;

            // Returns null when there is no table, no entry for this viewport, or an empty table.
            if (this.HideAreas != null && this.HideAreas.ContainsKey(baseViewportId) == true && this.HideAreas.Count != 0)
            {
                ChainedItem item2 = get_ChainedItem(2); // 中心線終点 
                ChainedItem item = get_ChainedItem(1); // 中心線始点

                if (item != null && item2 != null)
                {
                    // The clip list is built from the centreline start and end points.
                    ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLineResults = new ValleLia.Drawing.ViewportClipBox.ClipLineResultList(item.Point, item2.Point);

                    // A null colour list leaves every mark with its own pen and fill colours.
                    ValleLia.Primitives.Primitives primitives = GetPrimitivesDuctHideMarks(drawingSurface, clipLineResults, null, this.HideAreas[baseViewportId],isSlantForView);
                    GC.KeepAlive(this);
                    return (primitives);
                }
                // Returns null when either centreline end is missing, without building a clip
                // list.
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ダクトの不連続部表示マークのプリミティブ作成
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesDuctHideMark(ValleLia.Math.Point point, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double width, double markSize)
        {
            ValleLia.Primitives.Primitives prms = new ValleLia.Primitives.Primitives();
            // The cross product gives the direction across the duct along which the mark's legs
            // run; it is normalised, but vector is not, so the diagonal jog scales with vector's
            // length.
            ValleLia.Math.Point upwardNormal = ValleLia.Math.Point.Cross(vector, normal);
            ValleLia.Math.Point upwardUnitVector=upwardNormal.UnitVector();

            ValleLia.Primitives.Polyline pl = new ValleLia.Primitives.Polyline();

            // With width 10 and markSize 2, modSize is 7: the mark reaches from the duct edge
            // (half width) to markSize beyond it.
            double modSize = width * 0.5 + markSize;

            ValleLia.Math.Point p0 = upwardUnitVector * modSize;
            ValleLia.Math.Point p1 = point + p0;
            // Six points form a break symbol: with unit u, vector v and the numbers above they are
            // p+7u, p+2u, p+1u+1v, p−1u−1v, p−2u, p−7u, so two straight legs joined by a diagonal
            // jog through the point.
            pl.Points.Add(p1);

            ValleLia.Math.Point p2 = upwardUnitVector * markSize;
            ValleLia.Math.Point p3 = point + p2;
            pl.Points.Add(p3);

            double vsize = markSize * 0.5;
            ValleLia.Math.Point p4 = vector * vsize;
            ValleLia.Math.Point p5 = upwardUnitVector * vsize;
            ValleLia.Math.Point p6 = point + p5 + p4;
            pl.Points.Add(p6);

            ValleLia.Math.Point p7 = vector * vsize;
            ValleLia.Math.Point p8 = upwardUnitVector * vsize;
            ValleLia.Math.Point p9 = point - p8 - p7;
            pl.Points.Add(p9);

            ValleLia.Math.Point p10 = upwardUnitVector * markSize;
            ValleLia.Math.Point p11 = point - p10;
            pl.Points.Add(p11);

            ValleLia.Math.Point p12 = upwardUnitVector * modSize;
            ValleLia.Math.Point p13 = point - p12;
            pl.Points.Add(p13);

            // The polyline is flagged not to be hidden inside its own entity, so the mark stays
            // visible over the duct body.
            pl.HL_NotHiddenInEntity = true;

            // The single key "Polyline" is the base that callers extend with suffixes.
            prms.Add("Polyline", (ValleLia.Primitives.Primitive)pl);

            GC.KeepAlive(this);
            return (prms);
        }


        /// <summary>
        /// (斜め２Ｄ用）ダクトの不連続部表示マークのプリミティブ作成
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesDuctHideMarkForSlant(ValleLia.Math.Point point, ValleLia.Drawing.IDrawingSurface drawingSurface, double markSize)
        {

            ValleLia.Primitives.Primitives prms = new ValleLia.Primitives.Primitives();

            ChainedItem chainedItem = GetChainedItem(1);

            // Without chained item 1, an empty collection is returned, never null.
            if (chainedItem == null)
            {
                return prms;
            }

            // Offsets the point by half of LUOutsideSize along the upward normal on each side;
            // with 300 the two marks sit 150 above and 150 below the point.
            Point upwardNormal =chainedItem.UpwardNormal*chainedItem.LUOutsideSize*0.5;
            var bottomP=point + upwardNormal; 
            upwardNormal = chainedItem.UpwardNormal * chainedItem.LUOutsideSize * 0.5;
            var topP=point - upwardNormal;




            // Each mark is drawn with LROutsideSize as its width, at one of the two offset points.
            ValleLia.Primitives.Primitives prmTopDummy = GetPrimitivesDuctHideMark(bottomP, chainedItem.UpwardNormal, chainedItem.Vector, chainedItem.LROutsideSize, markSize);
            foreach (string key in prmTopDummy.Keys)
            {
                // Prefix and suffix give keys such as "DuctHideMarkPolylineTop", which the caller
                // then extends with S or E and an area index.
                prms.Add("DuctHideMark" + key + "Top", prmTopDummy[key]);
            }

            ValleLia.Primitives.Primitives prmBottomDummy = GetPrimitivesDuctHideMark(topP, chainedItem.UpwardNormal, chainedItem.Vector, chainedItem.LROutsideSize, markSize);
            foreach (string key in prmBottomDummy.Keys)
            {
                prms.Add("DuctHideMark" + key + "Bottom", prmBottomDummy[key]);
            }

            //ダミーのキューブをいれる
            ValleLia.Primitives.Cube cube = new ValleLia.Primitives.Cube();
            cube.Depth = 0;
            cube.ShapeOfLower.Width = chainedItem.Size.Width;
            cube.ShapeOfLower.Height = chainedItem.Size.Height;
            cube.ShapeOfLower.Center = point;
            cube.ShapeOfLower.Normal = chainedItem.Vector;
            cube.ShapeOfLower.Vector = chainedItem.YVector;

            // Which pair of faces is hidden depends on IsSizeSwap, so the hidden faces follow the
            // side where the marks lie when width and height are swapped.
            if (!chainedItem.IsSizeSwap(chainedItem))
            {
                cube.HideShapeOfFront = true;   //上側のダクト不連続マークに合わせて面を隠す
                cube.HideShapeOfBack = true;    //下側のダクト不連続マークに合わせて面を隠す
            }
            else
            {
                cube.HideShapeOfLeft = true;
                cube.HideShapeOfRight = true;
            }

            cube.HL_NoneCrossLineMeshInEntity = true;   //エンティティー内で交線のみでる面を切る
            // The cube is added under a fixed key, so each call returns at most one cube.
            prms.Add("DuctHideMarkCube", (ValleLia.Primitives.Primitive)cube);

            GC.KeepAlive(this);
            return (prms);
        }



        /// <summary>
        /// 電気配線隠面部に電気配線がいるか？
        /// </summary>
        protected bool IsElectricWireHideArea(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            //電気機器が配線を移動させるか？
            if (IsElectricSymbolMoveWithWire())
            {
                // Only linked entities that are ElectricWire take part; any other entity is passed
                // over.
                List<uint> entityIds = GetLinkedList();

                if (entityIds != null)
                {
                    bool isHideArea = false;
                    bool isVisibled = false;

                    foreach (uint id in entityIds)
                    {
                        ElectricWire wire = FindEntity(id) as ElectricWire;

                        if (wire != null)
                        {
                            List<LinkageItem> linkageItems = wire.GetLinkageItems();

                            foreach (LinkageItem item in linkageItems)
                            {
                                // Only linkage items that point back to this entity, and only at a
                                // wire start or end, are tested.
                                if (item.ID == ID)
                                {
                                    if (item.Name == "WireStartPoint" || item.Name == "WireEndPoint")
                                    {
                                        // The test uses this entity's base point, not a point
                                        // taken from the wire.
                                        Point wireMountPoint = this.BasePoint;

                                        // A single attachment outside the wire's hidden ranges
                                        // makes the whole result false, so both loops stop early.
                                        if (wire.ContainsPointInHiddenLineRanges(drawingSurface, wireMountPoint, false) == false)
                                        {
                                            isVisibled = true;
                                            break;
                                        }

                                        // Set after each hidden attachment; it counts only if no
                                        // visible one turns up later.
                                        isHideArea = true;
                                    }
                                }
                            }
                        }

                        if (isVisibled == true)
                        {
                            break;
                        }
                    }

                    // True only when at least one attachment was found and all found were hidden;
                    // no attachments, or a visible one, gives false.
                    if (isHideArea == true && isVisibled == false)
                    {
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
            }
            // Also the result when the symbol does not move with its wire or the linked list is
            // null.
            return (false);
        }

        /// <summary>
        /// 隠面モードの設定
        /// </summary>
        protected void SetHideAreaMode(ValleLia.Primitives.Primitive prim)
        {
            // No fill, and every hidden-line and mesh flag set so that only the part that would be
            // hidden is shown; IsHideAreaMode checks this exact combination.
            prim.Paint = ValleLia.Drawing.PaintFlags.None;
            prim.NoneShowPart = false;
            prim.NoneHidePart = true;
            prim.HideShowPart = true;
            prim.HL_NoneHiddenLine = true;
            prim.HL_NoneHideMesh = true;
            prim.HL_NoneGapHideMesh = true;
            prim.HL_NoneCrossLineMesh = true;
            prim.HL_NoneHideMeshInEntity = true;
            prim.HL_NoneCrossLineMeshInEntity = true;
            prim.HL_NotHiddenInEntity = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 隠面モードの設定
        /// </summary>
        protected void SetHideAreaMode(ValleLia.Primitives.Primitives prims)
        {
            // A null or empty collection changes nothing.
            if (prims != null && prims.Count != 0)
            {
                foreach (ValleLia.Primitives.Primitive prim in prims.Values)
                {
                    SetHideAreaMode(prim);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 隠面表示モードの判断
        /// </summary>
        protected bool IsHideAreaMode(ValleLia.Primitives.Primitive prim)
        {
            // flag stands for true in every comparison below, so the test matches the values
            // SetHideAreaMode writes.
            bool flag = true;

            // Every flag must match; a primitive with any flag changed after SetHideAreaMode no
            // longer counts.
            if (prim.Paint == ValleLia.Drawing.PaintFlags.None &&
                prim.NoneShowPart == false &&
                prim.NoneHidePart == flag &&
                prim.HideShowPart == flag &&
                prim.HL_NoneHiddenLine == flag &&
                prim.HL_NoneHideMesh == flag &&
                prim.HL_NoneGapHideMesh == flag &&
                prim.HL_NoneCrossLineMesh == flag &&
                prim.HL_NoneHideMeshInEntity == flag &&
                prim.HL_NoneCrossLineMeshInEntity == flag &&
                prim.HL_NotHiddenInEntity == flag)
            {
                GC.KeepAlive(this);
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// 隠面表示モードの判断
        /// </summary>
        protected bool IsHideAreaMode(ValleLia.Primitives.Primitives prims)
        {
            // True as soon as any one primitive matches; null or empty gives false.
            if (prims != null && prims.Count != 0)
            {
                foreach (ValleLia.Primitives.Primitive prim in prims.Values)
                {
                    if (IsHideAreaMode(prim) == true)
                    {
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
            return false;
        }


        /// <summary>
        /// 基準位置のプリミティブ作成
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesBasePoint(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();

            // The marker sits at the alignment point, which is not necessarily BasePoint.
            PartsAlignmentInfo info = this.PartsAlignmentInfo;
            point.Location = info.Point;

            ValleLia.Primitives.Primitives pb = new ValleLia.Primitives.Primitives();
            pb.Add("BasePoint", (ValleLia.Primitives.Primitive)point);
            GC.KeepAlive(this);
            return (pb);
        }

        /// <summary>
        /// 接続点プリミティブの作成
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesDummyPoint(ValleLia.Math.Point point)
        {
            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();

            string key = "DummyPoint";
            // Uses the fixed key "DummyPoint", so the result holds exactly one entry.
            primitives.Add(key, GetDummyPointPrimitive(point));
            GC.KeepAlive(this);
            return (primitives);
        }

        /// <summary>
        /// 接続点プリミティブの作成
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesDummyPoint()
        {
            // The overload without a point places the marker at BasePoint.
            ValleLia.Math.Point point = BasePoint;
            return (GetPrimitivesDummyPoint(point));
        }

        /// <summary>
        /// ダミーポイントプリミティブ
        /// </summary>
        protected ValleLia.Primitives.Primitive GetDummyPointPrimitive(ValleLia.Math.Point point)
        {
            ValleLia.Primitives.Point dummy = new ValleLia.Primitives.Point();

            dummy.Location = point;
            // Point mark type None shows no mark symbol; HideShowPart is set as in the hidden-area
            // mode.
            dummy.Type = ValleLia.Drawing.PointMark.Type.None;
            dummy.PenWidth = 1;
            dummy.HideShowPart = true;
            GC.KeepAlive(this);
            return (dummy);
        }



        /// <summary>
        /// ダミー円プリミティブ
        /// </summary>
        protected ValleLia.Primitives.Primitive GetDummyCirclePrimitive(ValleLia.Entities.FacilityItems.ChainedItem item)
        {
            ValleLia.Primitives.Circle dummy = new ValleLia.Primitives.Circle();

            // The circle takes its shape from the chained item, so its size follows the item.
            dummy.Shape = item.GetCircle();
            dummy.PenWidth = 1;
            dummy.HideShowPart = true;
            GC.KeepAlive(this);
            return (dummy);
        }

        /// <summary>
        /// ダミー方形プリミティブ
        /// </summary>
        protected ValleLia.Primitives.Primitive GetDummyRectanglePrimitive(ValleLia.Entities.FacilityItems.ChainedItem item)
        {
            ValleLia.Primitives.Rectangle dummy = new ValleLia.Primitives.Rectangle();

            // As with the circle, the rectangle shape comes straight from the chained item.
            dummy.Shape = item.GetRectangle();
            dummy.PenWidth = 1;
            dummy.HideShowPart = true;
            GC.KeepAlive(this);
            return (dummy);
        }

        /// <summary>
        /// 案内情報取得
        /// </summary>
        protected ChainedItem GetRouteInformationData(ContainerNode routenode, ContainerNode beforenode, Point orignPoint, bool parent)
        {
            // Both nodes are required; null for either gives null.
            if (beforenode != null && routenode != null)
            {
                // For a trimmable movement, the item is built from the movement's line rather than
                // found among this entity's chained items.
                if (routenode.Movement.CanTrim() == true)
                {
                    ChainedItem item = new ChainedItem();

                    if (item != null)
                    {
                        // When not a parent and routenode is not a branch of beforenode, the line
                        // start and LowerVector are used; otherwise the line end and UpperVector.
                        if (parent == false && routenode.IsBranch(beforenode) == false)
                        {
                            item.Point = routenode.Movement.GetLine().S;
                            item.Vector = routenode.Movement.LowerVector;
                        }
                        else
                        {
                            item.Point = routenode.Movement.GetLine().E;
                            item.Vector = routenode.Movement.UpperVector;
                        }
                        item.Normal = routenode.Movement.Normal;
                    }
                    GC.KeepAlive(this);
                    return (item);
                }
                else
                {
                    ChainedItem item = new ChainedItem();
                    // Otherwise the chained item between the two nodes is looked up; when none is
                    // found, null is returned.
                    ChainedItem item1 = this.GetChainedItem(routenode, beforenode);

                    if (item1 != null)
                    {
                        item.Copy(item1);

                        // The copy is moved to the projection of orignPoint given by Project.
                        Point project = item.Project(orignPoint);
                        item.Point = project;
                        // Multiplication by -1 is applied to the item's vector, to reverse the
                        // direction taken from the found item.
                        item.Vector.op_MultiplicationAssignment(-1);
                        GC.KeepAlive(this);
                        return (item);
                    }
                    return null;
                }
            }
            return (null);
        }

        /// <summary>
        /// 向こう側の[プロキシー／トリム]またはブランチが見つかるまでポインタを移動
        /// </summary>
        protected void GetRouteNode(ref ContainerNode node, ref ContainerNode routenode)
        {
            // loop stops the walk; both ref nodes are updated as it goes, so the caller gets the
            // last pair reached.
            bool loop = false;

            if (node != null)
            {
                // The walk stops at a null routenode or at a trimmable movement, which is left in
                // routenode.
                while (routenode != null && loop == false)
                {
                    if (routenode.Movement.CanTrim() == false)
                    {
                        // A movement that can neither be followed nor is a proxy ends the walk at
                        // that node.
                        if (routenode.Movement.CanFollow() == false && routenode.Movement.IsProxy() == false) { loop = true; }
                        else
                        {
                            // Steps across routenode to the node on the side away from node; node
                            // then trails one step behind.
                            ContainerNode otherNode = routenode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                            if (otherNode != null)
                            {
                                node = routenode;
                                routenode = otherNode;
                            }
                            else
                            {
                                // When no node lies on the other side, only a debug message is
                                // written and the walk stops where it is.
                                Message.Debug("山田", "Assert"); loop = true;
                            }
                        }
                    }
                    else
                    {
                        loop = true;
                    }
                }
            }

            // With a null node, both refs are returned unchanged.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 自身より取り付け施設を返却する
        /// </summary>
        /// <param name="id">施設のＩＤ</param>
        /// <returns>施設エンティティ</returns>
        protected FacilityEntity FindFacilityEntity(uint id)
        {
            // Id 0 returns null without a lookup.
            if (id == 0)
                return null;

            // The "as" cast gives null when the entity found is not a FacilityEntity.
            FacilityEntity ent = FindEntity(id) as FacilityEntity;
            return (ent);
        }

    }
}
