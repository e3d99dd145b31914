/*
 * Builds a pillar's editing handles, hidden-line and shading geometry, bounding boxes,
 * design-repository keys, IFC geometry, automatic envelope (wall-join) data and interference
 * items, and applies move and rotate edits. Most output methods start from GetPrimitives and hand
 * each returned primitive to a routine for that purpose, such as hidden items, shading items or
 * envelope checks. The envelope work has stages: EnableAutoEnvelopeTarget and GetAutoEnvelopeData
 * apply the same eligibility filters before intersecting the pillar outline with a wall outline,
 * and GetNormalizedEnvelopeData prunes lines using a per-primitive check pass. Move and Rotate
 * call Backup before changing the stored base point and direction fields.
 */
#region Using

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;

#endregion

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 柱クラス
    /// </summary>
    public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse,
        ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName,
        IBeamPenetrationAreaTarget
    {
        #region パブリックメソッド(表示処理)

        /// <summary>
        /// トラッカーを生成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフエイス</param>
        /// <returns>トラッカー</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Handles are added in creation order; the Mode set on some of them (Base or First)
            // groups them, while those left alone keep the mode the helper gave them.
            Trackers trackers = new Trackers();

            Tracker tracker;

            #region 変更トラッカー
            {
                //中心下寄りの変更トラッカー
                if (Type == PillarType.Cylinder)
                {
                    // For a cylinder, the axis direction is transformed into view space to find
                    // out whether the axis lies in the screen plane.
                    Matrix m = drawingSurface.TransformMatrix;
                    Point nx = Normal * m;

                    // A near-zero view-space Z means the axis runs across the screen, so the
                    // circular section is seen edge-on and only two radius handles, on either
                    // visible side, can be placed.
                    if (Calc.IsNearZero(nx.Z))
                    {
                        Matrix mtr = drawingSurface.TransformReverseMatrix;

                        // v is the screen direction perpendicular to the axis, mapped back to
                        // model space with the reverse matrix, so p1 and p2 land on the cylinder's
                        // visible outline at the lower end.
                        Point v = nx.Vertical() * mtr;

                        // Example: Width 400 gives a radius of 200, so p1 and p2 are 200 from
                        // CenterPointOfLower along -v and +v.
                        Point p1 = CenterPointOfLower - v * (Width * 0.5);
                        Point p2 = CenterPointOfLower + v * (Width * 0.5);

                        // Both edge-on handles reuse the Left and Right names, and they pass two
                        // extra flags (true, false) that the four-handle branch below does not
                        // pass.
                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "LeftPointOfLower",
                            p1,
                            CenterPointOfLower,
                            Normal,
                            -v,
                            Width * 0.5,
                            true,
                            false);
                        trackers.Add(tracker);

                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "RightPointOfLower",
                            p2,
                            CenterPointOfLower,
                            Normal,
                            v,
                            Width * 0.5,
                            true,
                            false);
                        trackers.Add(tracker);
                    }
                    else
                    {
                        // In every other view the section is seen face-on or at a slant, so four
                        // radius handles sit at the top, bottom, left and right of the lower
                        // circle, each dragging along its own outward direction from the current
                        // radius Width * 0.5.
                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "TopPointOfLower",
                            TopPointOfLower,
                            CenterPointOfLower,
                            Normal,
                            YVector,
                            Width * 0.5);
                        trackers.Add(tracker);

                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "BottomPointOfLower",
                            BottomPointOfLower,
                            CenterPointOfLower,
                            Normal,
                            -YVector,
                            Width * 0.5);
                        trackers.Add(tracker);

                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "LeftPointOfLower",
                            LeftPointOfLower,
                            CenterPointOfLower,
                            Normal,
                            -Vector,
                            Width * 0.5);
                        trackers.Add(tracker);

                        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface,
                            "RightPointOfLower",
                            RightPointOfLower,
                            CenterPointOfLower,
                            Normal,
                            Vector,
                            Width * 0.5);
                        trackers.Add(tracker);
                    }
                }
                else
                {
                    //中心下寄りの変更トラッカー
                    tracker = CreateModifyOnAxisTracker(drawingSurface,
                        "RightPointOfLower",
                        RightPointOfLower,
                        RightPointOfLower,
                        Vector);
                    // Non-cylinder pillars get one axis handle per side of the lower section, each
                    // moving along its outward direction (Vector, YVector or their negatives); a
                    // null result from the helper means no handle, and it is skipped.
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }

                    tracker = CreateModifyOnAxisTracker(drawingSurface,
                    "TopPointOfLower",
                    TopPointOfLower,
                    TopPointOfLower,
                    YVector);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }

                    tracker = CreateModifyOnAxisTracker(drawingSurface,
                    "LeftPointOfLower",
                    LeftPointOfLower,
                    LeftPointOfLower,
                    -Vector);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }

                    tracker = CreateModifyOnAxisTracker(drawingSurface,
                    "BottomPointOfLower",
                    BottomPointOfLower,
                    BottomPointOfLower,
                    -YVector);
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }

            //中心下寄りの変更トラッカー
            tracker = CreateModifyOnAxisTracker(drawingSurface,
                "CenterPointOfUpper",
                CenterPointOfUpper,
                CenterPointOfUpper,
                Normal);
            // The upper-centre handle moves along Normal and is marked Base, and the lower-centre
            // handle below moves along -Normal, so each end of the pillar can be dragged along the
            // axis.
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Base;
                trackers.Add(tracker);
            }

            tracker = CreateModifyOnAxisTracker(drawingSurface,
                "CenterPointOfLower",
                CenterPointOfLower,
                CenterPointOfLower,
                -Normal);
            if (tracker != null)
            {
                trackers.Add(tracker);
            }

            // The upper centre also gets a plane handle defined by Normal and Vector, marked
            // First.
            tracker = CreateModifyOnPlaneTracker(drawingSurface,
                "CenterPointOfPassUpper",
                CenterPointOfUpper,
                CenterPointOfUpper,
                Normal,
                Vector);
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.First;
                trackers.Add(tracker);
            }

            // The cut-angle handles go on the YVector sides only when the width offset is zero and
            // the height offset is not; in every other case, including both offsets zero, they go
            // on the Vector sides.
            if (OffsetOfWidth == 0 && OffsetOfHeight != 0)
            {
                //上の切口寄りの変更トラッカー
                double offsetH = Height * 0.25;
                // The handle sits a quarter of Height beyond BottomPointOfUpper along -YVector and
                // is pulled back along Normal by offsetH * tan(CutAngle), which places it on the
                // slanted cut face. Example: Height 400 and CutAngle 45 give offsetH 100 and a
                // shift of 100 along -Normal.
                Point p = BottomPointOfUpper - YVector * offsetH - Normal * offsetH * System.Math.Tan(Angle.ToRadian(CutAngle));
                // The opposite upper edge point and two directions are passed along with the
                // handle position, and the trailing 0 is the same for all four cut-angle handles.
                tracker = CreateModifyAngleTracker(drawingSurface,
                    "CutAngleBottom",
                    p,
                    TopPointOfUpper,
                    Vector,
                    -YVector,
                    0D);
                if (tracker != null)
                {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.First;
                    trackers.Add(tracker);
                }

                // This is the mirror of the handle above: the point goes beyond TopPointOfUpper
                // along +YVector and is shifted along +Normal, and it refers to the bottom edge
                // point.
                p = TopPointOfUpper + YVector * offsetH + Normal * offsetH * System.Math.Tan(Angle.ToRadian(CutAngle));
                tracker = CreateModifyAngleTracker(drawingSurface,
                    "CutAngleTop",
                    p,
                    BottomPointOfUpper,
                    -Vector,
                    YVector,
                    0D);
                if (tracker != null)
                {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.First;
                    trackers.Add(tracker);
                }
            }
            else
            {
                //上の切口寄りの変更トラッカー
                double offsetW = Width * 0.25;
                // The width case is built the same way from Width. Example: Width 600 and CutAngle
                // 30 give offsetW 150 and a shift of about 86.6 along -Normal.
                Point p = LeftPointOfUpper - Vector * offsetW - Normal * offsetW * System.Math.Tan(Angle.ToRadian(CutAngle));
                tracker = CreateModifyAngleTracker(drawingSurface,
                    "CutAngleLeft",
                    p,
                    RightPointOfUpper,
                    -YVector,
                    -Vector,
                    0D);
                if (tracker != null)
                {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.First;
                    trackers.Add(tracker);
                }

                // This mirror handle lies beyond RightPointOfUpper along +Vector, shifted along
                // +Normal, and refers to LeftPointOfUpper.
                p = RightPointOfUpper + Vector * offsetW + Normal * offsetW * System.Math.Tan(Angle.ToRadian(CutAngle));
                tracker = CreateModifyAngleTracker(drawingSurface,
                    "CutAngleRight",
                    p,
                    LeftPointOfUpper,
                    YVector,
                    Vector,
                    0D);
                if (tracker != null)
                {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.First;
                    trackers.Add(tracker);
                }
            }

            //中心寄りの移動トラッカー
            Point e = BasePoint;
            // The move handle sits at BasePoint and is marked Base like the upper-centre handle.
            tracker = CreateMoveTracker(drawingSurface, e);
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Base;
                trackers.Add(tracker);
            }
            #endregion

            //中央寄りの回転トラッカ
            Point rangeVector = Vector;
            Point t = BasePoint;
            // The rotate handle also sits at BasePoint, and its angle comes from
            // GetRotateTrackerAngle using the axis (Normal) and the width direction (Vector).
            tracker = CreateRotateTracker(drawingSurface, t, GetRotateTrackerAngle(Normal, rangeVector, null));
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Base;
                trackers.Add(tracker);
            }

            // Keeps this object reachable until the finished list is returned.
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// 隠線判定用図形を生成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <returns>隠線判定用図形</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // The shared helper builds the base hidden-line entity, and a null result returns null
            // before any envelope or primitive work is done.
            HiddenEntity hidden = CreateBasicHiddenEntity(drawingSurface, gap);

            if (hidden == null)
            {
                return null;
            }

            // The envelope data is converted with the drawing surface before being given to each
            // primitive; when there is none, the primitives receive null.
            EnvelopeData envelopeData = GetEnvelopeData(drawingSurface);

            if (envelopeData != null)
            {
                envelopeData.Transform(drawingSurface, false);
            }

            //図形リスト取得
            PrimitiveList primitives = GetPrimitives(drawingSurface, true);
            // The same GetPrimitives(drawingSurface, true) call appears in
            // GetNormalizedEnvelopeData, so hidden-line geometry and envelope checks use the same
            // primitive set.
            if (primitives != null && primitives.Count > 0)
            {
                foreach (Primitive primitive in primitives)
                {
                    primitive.AddHiddenItemsToHiddenEntity(hidden, drawingSurface, envelopeData);
                }
            }

            GC.KeepAlive(this);
            return hidden;
        }

        /// <summary>
        /// シェーデイング用図形を生成します。
        /// </summary>
        /// <param name="shadingDocument">シェーデイングドキュメント</param>
        /// <returns>シェーデイング用図形</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // The shading entity is built the same way as the hidden entity: a base entity from
            // the shared helper, then one set of items per primitive.
            ShadingEntity entity = CreateBasicShadingEntity(shadingDocument);

            if (entity == null)
            {
                return null;
            }

            // checkColor keeps its default value unless CheckMode is on; in check mode every
            // primitive's CG colour is replaced by the display check colour before its shading
            // items are added.
            Color checkColor = new Color();

            if (CheckMode)
            {
                checkColor = GetDisplayCheckColor();
            }

            PrimitiveList primitives = GetPrimitives(null);
            if (primitives != null && primitives.Count > 0)
            {
                foreach (Primitive primitive in primitives)
                {
                    if (CheckMode)
                    {
                        primitive.SetCGColor(checkColor);
                    }

                    primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
                }
            }

            GC.KeepAlive(this);
            return entity;
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// バウンディングボックスを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフエイス</param>
        /// <returns>バウンディングボックス</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // This box is built straight from the stored base point, directions and dimensions,
            // without building any primitives.
            Box box = new Box();
            box.Center = BasePoint;
            box.Vector = Vector;
            box.Normal = Normal;
            box.Width = Width;
            box.Height = Height;
            box.Depth = Depth;
            return box;
        }

        /// <summary>
        /// バウンディングボックスを取得します。
        /// </summary>
        /// <returns>バウンディングボックス</returns>
        public override Box GetBoundingBox()
        {
            // Only the first primitive's box is returned; an empty list gives a default Box.
            PrimitiveList primitives = GetPrimitives(null);
            if (primitives.Count > 0)
            {
                Box box = primitives[0].GetBoundingBox();
                GC.KeepAlive(this);
                return box;
            }

            GC.KeepAlive(this);
            return new Box();
        }

        /// <summary>
        /// 測定用バウンディングボックスを取得します。
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <param name="point">マウス座標</param>
        /// <returns>測定用バウンディングボックス</returns>
        public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
        {
            Box box = new Box();
            Point p1 = CenterPointOfUpper;
            Point p2 = CenterPointOfLower;
            // The mouse point is projected onto the axis from the lower centre to the upper centre
            // through the paper matrix, so the measure box is centred on the axis point nearest
            // the cursor.
            Point c = Line.Project(viewport.ToPaperMatrix, p2, p1, point);
            box.Center = c;
            Point normal = Normal;
            box.Normal = normal;
            Point vector = Vector;
            box.Vector = vector;
            box.Width = Width;
            box.Height = Height;
            return box;
        }

        /// <summary>
        /// 表示ビューポートのクリッピングＢＯＸ内に含まれるか確認します
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>含まれる場合は真</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            // Clip visibility is judged from the single line returned by GetClipBaseLine, not from
            // the full solid.
            Line line = GetClipBaseLine();
            bool ret = viewport.ClipBox.Intersects(line);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 設計リポジトリに含まれる部材かどうかを判定する。
        /// </summary>
        /// <returns>真：設計リポジトリに含まれる部材</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsExpSelItem()
        {
            // Every pillar counts as a design-repository item, whatever its state.
            return true;
        }

        /// <summary>
        /// エリアごとのデータベースの保存作用している時、このオブジェクトが保存または取り込む階を取得します。
        /// </summary>
        /// <returns></returns>
        public override string GetExpSelFloor()
        {
            return BaseFloorName;
        }

        /// <summary>
        /// 設計リポジトリ登録部材情報取得処理<br/>
        /// 種別名と柱の型名を返却する。
        /// </summary>
        /// <returns>設計リポジトリ登録部材情報</returns>
        public override string GetExpSelGroup()
        {
            // The group key is EntityType and the pillar type joined with a backslash.
            string n = EntityType + @"\" + Type.ToString();

            GC.KeepAlive(this);

            return n;
        }

        /// <summary>
        /// 設計リポジトリ登録部材情報取得処理<br/>
        /// 種別名、柱の型名と寸法を返却する。
        /// </summary>
        /// <returns>設計リポジトリ登録部材情報</returns>
        public override string GetExpSelItem()
        {
            // Cylinders add only Width to the key; other types add Width × Height. Example: Width
            // 300 and Height 500 give EntityType\Type\300×500.
            if (Type == PillarType.Cylinder)
            {
                string n = EntityType + @"\" + Type.ToString() + @"\" + Width.ToString();
                GC.KeepAlive(this);
                return n;
            }
            else
            {
                string n = "×";
                n = EntityType + @"\" + Type.ToString() + @"\" + Width.ToString() + n + Height.ToString();
                GC.KeepAlive(this);
                return n;
            }
        }

        /// <summary>
        /// ＩＦＣ図形リストを生成します
        /// </summary>
        /// <param name="divide">角分割</param>
        /// <returns>図形リスト</returns>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            PrimitiveList primitives = new PrimitiveList();

            foreach (Primitive primitive in GetPrimitives(null, false, false))
            {
                // Only primitives whose exact type is CubeLean and that report an IFC swept shape
                // are swapped for a plain Cube. The Cube copies pen, hatch, paint and colour and
                // is rebuilt from the pillar's BasePoint, Width, Height, Depth, Vector and Normal,
                // so the lean cut is not carried into the IFC shape.
                if (primitive.IsIfcSweptShape() && primitive.GetType() == typeof(ValleLia.Primitives.CubeLean))
                {
                    CubeLean cl = primitive as CubeLean;
                    ValleLia.Primitives.Cube c = new ValleLia.Primitives.Cube();
                    c.PenColor = cl.PenColor;
                    c.PenPattern = cl.PenPattern;
                    c.PenWidth = cl.PenWidth;
                    c.HatchStyle = cl.HatchStyle;
                    c.HatchPitch = cl.HatchPitch;
                    c.HatchWidth = cl.HatchWidth;
                    c.Paint = cl.Paint;
                    c.CGColor = cl.CGColor;
                    c.ShapeOfLower.Center = BasePoint;
                    c.ShapeOfLower.Width = Width;
                    c.ShapeOfLower.Height = Height;
                    c.Depth = Depth;
                    c.ShapeOfLower.Vector = Vector;
                    c.ShapeOfLower.Normal = Normal;
                    primitives.Add(c);
                }
                else if (typeof(ValleLia.Primitives.SteelOfOType).IsInstanceOfType(primitive))
                {
                    // Any SteelOfOType, including subclasses, whose Thickness is below
                    // epsilonEnvAuto is exported as a solid Cube copied from the primitive, with
                    // the same lower rectangle and depth; a thicker one is passed through
                    // unchanged.
                    SteelOfOType st = primitive as SteelOfOType;

                    if (st.Thickness < epsilonEnvAuto)
                    {
                        Cube c = new Cube();
                        c.Copy(primitive);
                        Rectangle r = st.ShapeOfLower;
                        c.ShapeOfLower = r;
                        c.Depth = st.Depth;
                        primitives.Add(c);

                        continue;
                    }
                    else
                    {
                        primitives.Add(primitive);
                    }

                    continue;
                }
                else
                { 
                    // All other primitives, including a CubeLean that is not a swept shape, are
                    // exported as they are.
                    primitives.Add(primitive);
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Null or empty envelope data gives null. Otherwise the caller's data is never changed: a
        /// transformed clone is checked against every primitive between StartCheck and EndCheck,
        /// and the resulting flags remove lines from a second, untransformed clone, which is what
        /// gets returned.
        /// </summary>
        public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface,
            EnvelopeData envelopeData)
        {
            if (envelopeData != null && envelopeData.IsEmpty == false)
            {
                EnvelopeData copyEnvelopeData = envelopeData.Clone();

                copyEnvelopeData.Transform(drawingSurface, false);
                copyEnvelopeData.StartCheck();

                //図形リスト取得
                PrimitiveList primitives = GetPrimitives(drawingSurface, true);//天端を含む
                if (primitives != null && primitives.Count > 0)
                {
                    foreach (Primitive primitive in primitives)
                    {
                        primitive.CheckEnvelopeData(drawingSurface, copyEnvelopeData);
                    }
                }
                bool[] disableExpand = copyEnvelopeData.EndCheck();
                // The lines are removed from a fresh clone of the original rather than from the
                // checked clone, so the result stays in the caller's coordinates.
                EnvelopeData normalizedEnvelopeData = envelopeData.Clone();
                normalizedEnvelopeData.RemoveLines(disableExpand);

                GC.KeepAlive(this);
                return normalizedEnvelopeData;
            }

            GC.KeepAlive(this);
            return null;
        }

        public override void GetAutoEnvelopeData(Viewport viewport,
            ArchitectureEntity entity,
            [MarshalAs(UnmanagedType.U1)] bool clipCheck,
            EnvelopeData envelopeData)
        {
            // H-type pillars, pillars whose axis is not vertical and pillars with any width or
            // height offset add no envelope lines; EnableAutoEnvelopeTarget applies the same
            // filters.
            if (Type == PillarType.HType)
            {
                return;
            }

            Point pillarZVector = Point.ZVector;
            Point pillarNormal = Normal;
            if (pillarNormal.IsParallel(pillarZVector) == false)
            {
                GC.KeepAlive(this);
                return;
            }

            if (OffsetOfWidth != 0 || OffsetOfHeight != 0)
            {
                return;
            }

            // Only an entity whose exact type is AWall is handled; any other entity falls through
            // and adds nothing.
            if (entity.GetType() == typeof(AWall))
            {
                AWall wall = (AWall)entity;
                Point zVector = Point.ZVector;
                Point wallNormal = wall.Normal;
                if (wallNormal.IsParallel(zVector) == false)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // A line wall with a thickness offset is skipped, just as a non-vertical wall is.
                if (wall.Type == AWall.WallType.LineType && wall.OffsetOfThickness != 0)
                {
                    //角度付きの切矩形の場合
                    GC.KeepAlive(this);
                    return;
                }

                // For an arc-shaped wall, each arc returned for the viewport (clipped when
                // clipCheck is set) is joined with the pillar's circle or polygon, using the wall
                // thickness.
                if (wall.IsShapeArc())
                {
                    //円弧の場合
                    List<Arc> arcs = wall.GetArcs(viewport, clipCheck);

                    //水平方向回りを取得
                    if (Type == PillarType.Cylinder)
                    {
                        Circle circle = GetCircle();
                        foreach (Arc arc in arcs)
                        {
                            envelopeData.AddLines(circle, arc, wall.ThicknessOfWall);
                        }
                    }
                    else
                    {
                        PointArray polygon = GetPolygonPoints();
                        foreach (Arc arc in arcs)
                        {
                            envelopeData.AddLines(polygon, arc, wall.ThicknessOfWall);
                        }
                    }
                }
                else
                {
                    //直線の場合
                    if (Type == PillarType.Cylinder)
                    {
                        //円柱の場合
                        List<PointArray> polygons = wall.GetPolygonPointsList(viewport, clipCheck);
                        // For a straight wall and a cylinder, the circle is joined with each wall
                        // polygon returned for the viewport.
                        Circle c = GetCircle();
                        foreach (PointArray polygon in polygons)
                        {
                            envelopeData.AddLines(c, polygon);
                        }
                    }
                    else if (wall.CutAngle1 == 0 && wall.CutAngle2 == 0)
                    {
                        //四角柱で角度がない場合
                        List<Rectangle> rectangles = wall.GetRectangles(viewport, clipCheck);
                        // A non-cylinder pillar and a wall with both cut angles zero are joined as
                        // rectangle to rectangle; when either cut angle is non-zero, the polygon
                        // comparison below is used.
                        Rectangle r = GetRectangle();
                        foreach (Rectangle rectangle in rectangles)
                        {
                            envelopeData.AddLines(r, rectangle);
                        }
                    }
                    else
                    {
                        //それ以外の場合
                        List<PointArray> polygons = wall.GetPolygonPointsList(viewport, clipCheck);
                        PointArray polygon = GetPolygonPoints();
                        foreach (PointArray p in polygons)
                        {
                            envelopeData.AddLines(polygon, p);
                        }
                    }
                }
                GC.KeepAlive(this);
                return;
            }

            GC.KeepAlive(this);
            return;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool EnableAutoEnvelopeTarget(ArchitectureEntity entity)
        {
            // The same filters as GetAutoEnvelopeData are checked here, but the result only
            // reports whether FindEnvelopeLine finds a join line between the pillar and the whole
            // wall outline, with no viewport clipping.
            if (Type == PillarType.HType)
            {
                return false;
            }

            Point pillarZVector = Point.ZVector;
            Point pillarNormal = Normal;
            if (pillarNormal.IsParallel(pillarZVector) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (OffsetOfWidth != 0 || OffsetOfHeight != 0)
            {
                return false;
            }

            if (entity.GetType() == typeof(AWall))
            {
                AWall wall = (AWall)entity;
                Point zVector = Point.ZVector;
                Point wallNormal = wall.Normal;
                if (wallNormal.IsParallel(zVector) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (wall.Type == AWall.WallType.LineType && wall.OffsetOfThickness != 0)
                {
                    //角度付きの切矩形の場合
                    GC.KeepAlive(this);
                    return false;
                }

                if (Type == PillarType.Cylinder)
                {
                    // The arc path here requires ArcType with a non-zero OffsetOfArc, whereas
                    // GetAutoEnvelopeData chooses its arc path by IsShapeArc.
                    if (wall.Type == AWall.WallType.ArcType && wall.OffsetOfArc != 0)
                    {
                        //湾曲
                        Arc arc = wall.GetArc();

                        bool ret = EnvelopeData.FindEnvelopeLine(GetCircle(),
                            arc,
                            wall.ThicknessOfWall);
                        GC.KeepAlive(this);
                        return ret;
                    }
                    else
                    {
                        bool ret = EnvelopeData.FindEnvelopeLine(GetCircle(),
                            wall.GetPolygonPoints());
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
                else
                {
                    if (wall.Type == AWall.WallType.ArcType && wall.OffsetOfArc != 0)
                    {
                        //湾曲
                        Arc arc = wall.GetArc();

                        bool ret = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(),
                            arc,
                            wall.ThicknessOfWall);
                        GC.KeepAlive(this);
                        return ret;
                    }
                    else if (wall.CutAngle1 == 0 && wall.CutAngle2 == 0)
                    {
                        //四角柱で角度がない場合
                        Rectangle r = wall.GetRectangle();
                        bool ret = EnvelopeData.FindEnvelopeLine(GetRectangle(), r);
                        GC.KeepAlive(this);
                        return ret;
                    }
                    else
                    {
                        bool ret = EnvelopeData.FindEnvelopeLine(GetPolygonPoints(),
                            wall.GetPolygonPoints());
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }

        public override AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
        {
            // The range box has a Z extent along the pillar's depth and an XY extent around its
            // footprint, used to find envelope candidates.
            AutoEnvelopeRangeInfo info = new AutoEnvelopeRangeInfo();
            info.Entity = this;

            //Z範囲
            Point n = Normal;
            // When Normal points down, the Z range runs from Depth below the lower centre up to
            // it; otherwise it runs upward. Both ends are pulled in by epsilonEnvAuto. Example:
            // lower Z 0, Depth 3000, pointing up gives epsilonEnvAuto to 3000 - epsilonEnvAuto.
            if (n.Z < 0)
            {
                //下向きの場合
                info.Minimum.Z = CenterPointOfLower.Z - Depth + epsilonEnvAuto;
                info.Maximum.Z = CenterPointOfLower.Z - epsilonEnvAuto;
            }
            else
            {
                info.Minimum.Z = CenterPointOfLower.Z + epsilonEnvAuto;
                info.Maximum.Z = CenterPointOfLower.Z + Depth - epsilonEnvAuto;
            }

            //XY範囲
            double rx;
            double ry;
            Point center = new Point();

            Point x = Point.XVector;
            bool isX = Vector == x;
            Point y = Point.YVector;
            bool isY = Vector == y;
            // An H-type whose Vector exactly equals the X or Y axis uses half of Width and Height
            // as its XY half-extents, swapped when Vector is Y; other H-type orientations fall
            // through to the polygon bounds.
            if (Type == PillarType.HType && (isX || isY))
            {
                //ＨＴ型のみ
                center = CenterPointOfLower;
                if (isY)
                {
                    rx = Height * 0.5;
                    ry = Width * 0.5;
                }
                else
                {
                    rx = Width * 0.5;
                    ry = Height * 0.5;
                }
            }
            else
            {
                if (Type == PillarType.Cylinder)
                {
                    Circle circle = GetCircle();
                    center = circle.Center;
                    rx = circle.Radius;
                    ry = circle.Radius;
                }
                else
                {
                    // The bounds start at the first polygon point, which makes the else-if safe:
                    // once max is at least min, a point above max can never also be below min.
                    PointArray polygons = GetPolygonPoints();
                    Point lp = polygons[0];
                    double maxX;
                    double minX;
                    maxX = minX = lp.X;
                    double maxY;
                    double minY;
                    maxY = minY = lp.Y;
                    for (int i = 1; i < polygons.Count; i++)
                    {
                        Point point = polygons[i];
                        double px = point.X;
                        if (px > maxX)
                        {
                            maxX = px;
                        }
                        else if (px < minX)
                        {
                            minX = px;
                        }
                        double py = point.Y;
                        if (py > maxY)
                        {
                            maxY = py;
                        }
                        else if (py < minY)
                        {
                            minY = py;
                        }
                    }
                    // Example: a polygon with corners (0,0), (400,0), (400,300) and (0,300) gives
                    // centre (200,150), rx 200 and ry 150.
                    center.X = (minX + maxX) * 0.5;
                    center.Y = (minY + maxY) * 0.5;
                    rx = (maxX - minX) * 0.5;
                    ry = (maxY - minY) * 0.5;
                }
            }

            double cx = center.X;
            // The XY extent is widened by epsilonEnvAuto on each side, while the Z extent above is
            // narrowed by the same amount.
            info.Minimum.X = cx - rx - epsilonEnvAuto;

            double cy = center.Y;
            info.Minimum.Y = cy - ry - epsilonEnvAuto;
            info.Maximum.X = cx + rx + epsilonEnvAuto;
            info.Maximum.Y = cy + ry + epsilonEnvAuto;
            GC.KeepAlive(this);
            return info;
        }

        public override InterferenceItem GetInterferenceItem(double[] clearances,
            [MarshalAs(UnmanagedType.U1)] bool insulation,
            [MarshalAs(UnmanagedType.U1)] bool resistCover)
        {
            InterferenceItem item = null;
            // The primitives are built on a new InterferenceDrawingSurface, with resistCover
            // passed to GetPrimitives; a null list gives a null item.
            InterferenceDrawingSurface drawingSurface = new InterferenceDrawingSurface();
            PrimitiveList polygons = GetPrimitives(drawingSurface, resistCover, false);
            if (polygons != null)
            {
                item = new InterferenceItem(this, polygons);
            }

            return item;
        }

        public override InterferenceFilterCategory InterferenceFilterCategory
        {
            get
            {
                // Every pillar reports the Pillar filter category.
                return InterferenceFilterCategory.Pillar;
            }
        }

        public override Point GetInterferenceNormal()
        {
            return Normal;
        }

        public override Point GetInterferenceVector()
        {
            return Vector;
        }

        /// <summary>
        /// 移動処理を行います。
        /// </summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup runs before any field changes; then the base point is moved and the manual
            // envelope data is moved with the same argument.
            Backup();
            basePoint += arg.MoveVector;
            MoveManualEnvelopeData(arg);
        }

        /// <summary>
        /// 回転処理を行います。
        /// </summary>
        /// <param name="arg">回転引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();

            // The base point is rotated about arg.BasePoint by moving it to the origin, applying
            // the matrix and moving it back. Example: a base at (10,0,0) turned 90° about Z around
            // (5,0,0) ends at (5,5,0).
            basePoint -= arg.BasePoint;
            basePoint *= arg.RotateMatrix;
            // normal, vector and cutVector are directions, so they take only the rotation and are
            // not shifted.
            normal *= arg.RotateMatrix;
            vector *= arg.RotateMatrix;
            cutVector *= arg.RotateMatrix;
            basePoint += arg.BasePoint;

            // The manual envelope data is rotated with the same argument after the fields are
            // updated.
            RotateManualEnvelopeData(arg);
        }

        #endregion
    }
}
