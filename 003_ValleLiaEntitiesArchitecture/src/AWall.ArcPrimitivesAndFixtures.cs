/*
 * Builds the drawing primitives for a wall and manages the fixtures and openings attached to it.
 * Arc walls become bent cube pieces: GetBasePrimitiveForNoClip_TypeArc derives radius and sweep
 * from the chord and arc offset, GetClipBaseArc turns that cube back into an arc, and the clip
 * builders split that arc into pieces. Straight walls become polyface solids: the
 * GetPolyfaceSolids overloads fill in defaults and funnel into the last overload, which clips the
 * face and then cuts out the wall's own openings plus automatic openings from fixtures. Fixtures
 * are linked by registering their IDs as auto-envelope targets and found again through linkage
 * items whose names start with "AutoEnvelope".
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Drawing.ViewportClipBox;
using static ValleLia.Math.Calc;
using Point2D = ValleLia.Math.Point2D;
using Point = ValleLia.Math.Point;
using PointArray = ValleLia.Math.PointArray;
using Polyface = ValleLia.Math.Polyface;
using Primitive = ValleLia.Primitives.Primitive;
using PrimitiveList = ValleLia.Primitives.PrimitiveList;
using Point2DArray = ValleLia.Math.Point2DArray;
using Point2DArrayArray = ValleLia.Math.Point2DArrayArray;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 建具が設置されている壁
    /// </summary>
    /// <remarks>
    /// 壁に設置された建具オブジェクトは、
    /// 壁オブジェクト上に建具のポリフェイスオブジェクトを作成して描画しているため
    /// 建具自体を削除した場合壁上に残しておくと良くない可能性がある
    /// </remarks>
    public partial class AWall : ArchitectureEntity,
        IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
        IMeasure, IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute,
        IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
    {
        /// <summary>
        /// 基本プリミティブの取得、クリッピング対象、
        /// TypeArcの場合取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipped"></param>
        /// <returns></returns>
        protected PrimitiveList
            GetBasePrimitivesForClip_TypeArc(IDrawingSurface drawingSurface, ref bool clipped)
        {
            PrimitiveList result = new PrimitiveList();

            // The clip base arc is derived from the unclipped bent cube, so clipping works on the
            // same curve that is drawn when no clipping happens.
            Arc arc = GetClipBaseArc();
            // clipped is passed by reference so the clip routine can set it for the caller; each
            // result in the list carries one sub-arc and its own depth.
            ClipBendResultList clist =
                GetClipBendResult(ClipCutType, false, arc, Depth, drawingSurface, true, ref clipped);
            for (int i = 0; i < clist.Count; i++)
            {
                // TypeArcの場合
                Arc narc = clist[i].Arc;

                // CubeBend生成
                var cb = new CubeBend
                {
                    //env
                    PenColor = PenColor,
                    PenPattern = PenPattern,
                    PenWidth = PenWidth,
                    HatchStyle = HatchStyle,
                    HatchPitch = HatchPitch,
                    HatchWidth = HatchWidth,
                    Paint = Paint,
                    CGColor = CGColor
                };
                // Every piece is as wide as the wall thickness; only the sweep, start frame,
                // anchor and height differ from piece to piece.
                cb.ShapeOfLower.Width = ThicknessOfWall;
                // The arc's vector and y-vector are rotated about the arc normal by the sub-arc's
                // start angle, so the piece's frame begins where this sub-arc begins rather than
                // at angle zero of the arc.
                var v = narc.Vector;
                var n = narc.YVector;
                v.RotateV(narc.Normal, narc.StartAngle);
                n.RotateV(narc.Normal, narc.StartAngle);

                // CubeShapeSet生成
                cb.ShapeOfLower.Vector = v;
                cb.ShapeOfLower.Normal = n;
                // Theta takes the sub-arc's sweep and Deflection its radius, the same pairing
                // GetBasePrimitiveForNoClip_TypeArc uses for the whole wall.
                cb.Theta = narc.SweepAngle;
                cb.Deflection = narc.Radius;
                Point center = narc.S;
                cb.ShapeOfLower.Center = center;
                // Height comes from each clip result, so pieces cut to different depths keep their
                // own heights instead of the wall's full Depth.
                cb.ShapeOfLower.Height = clist[i].Depth;

                // PrimitiveListに結果格納
                result.Add(cb);
            }
            // Keeps this wall reachable up to this point, so it is not collected while its members
            // are still being read.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 基本プリミティブの取得、非クリッピング対象、
        /// TypeArcの場合のみ
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected PrimitiveList GetBasePrimitivesForNoClip_TypeArc(IDrawingSurface drawingSurface)
        {
            PrimitiveList result = new PrimitiveList();
            // The arc is split into pieces only when this wall is a clip-cut target for the
            // surface; otherwise the single uncut bent cube from GetBasePrimitiveForNoClip_TypeArc
            // is returned.
            if (IsClipCutTarget(ClipCutType, false, drawingSurface, false))
            {
                Arc arc = GetClipBaseArc();
                // Unlike the clipped variant, this call passes false as its last argument and
                // takes no clipped flag, so nothing about the cut is reported back.
                ClipBendResultList clist =
                    GetClipBendResult(ClipCutType, false, arc, Depth, drawingSurface, false);
                for (int i = 0; i < clist.Count; i++)
                {
                    // TypeArcの場合
                    Arc narc = clist[i].Arc;

                    // CubeBend生成
                    var cb = new CubeBend
                    {
                        //env
                        PenColor = PenColor,
                        PenPattern = PenPattern,
                        PenWidth = PenWidth,
                        HatchStyle = HatchStyle,
                        HatchPitch = HatchPitch,
                        HatchWidth = HatchWidth,
                        Paint = Paint,
                        CGColor = CGColor
                    };
                    cb.ShapeOfLower.Width = ThicknessOfWall;
                    var v = narc.Vector;
                    var n = narc.YVector;
                    v.RotateV(narc.Normal, narc.StartAngle);
                    n.RotateV(narc.Normal, narc.StartAngle);

                    // CubeShapeSet生成
                    cb.ShapeOfLower.Vector = v;
                    cb.ShapeOfLower.Normal = n;
                    cb.Theta = narc.SweepAngle;
                    cb.Deflection = narc.Radius;
                    Point center = narc.S;
                    cb.ShapeOfLower.Center = center;
                    cb.ShapeOfLower.Height = clist[i].Depth;

                    // PrimitiveListに結果格納
                    result.Add(cb);
                }
            }
            else
            {
                // A one-element list keeps the return type the same as in the clipped branch.
                result.Add(GetBasePrimitiveForNoClip_TypeArc());
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 基本プリミティブを取得、非クリッピング対象、
        /// TypeArcの場合
        /// </summary>
        /// <returns></returns>
        protected CubeBend GetBasePrimitiveForNoClip_TypeArc()
        {
            // CubeBend生成
            var cb = new CubeBend
            {
                //env
                PenColor = PenColor,
                PenPattern = PenPattern,
                PenWidth = PenWidth,
                HatchStyle = HatchStyle,
                HatchPitch = HatchPitch,
                HatchWidth = HatchWidth,
                Paint = Paint,
                CGColor = CGColor
            };
            // 円弧を作る

            // 壁の幅(直線距離)＝2rsinθから中心角の1/2＝θを求める
            double offset = BreadthOfWall;
            // The chord is BreadthOfWall and OffsetOfArc is the arc's height over it, so
            // atan2(2·offset, chord) is a quarter of the central angle and theta is half of it.
            // Then L = chord / (2·sin theta) is the radius. Example: chord 2000, offset 500 gives
            // atan2(1000, 2000) = 26.57°, theta = 53.13°, sin = 0.8 and L = 1250 (check: 1250·(1 −
            // cos 53.13°) = 500).
            double arctangent = System.Math.Atan2(OffsetOfArc * 2, offset);
            double theta = arctangent * 2;
            double L = offset / (System.Math.Sin(theta) * 2d);

            double th = Angle.ToDegree(theta);
            Point start = -Vector;
            Point yv = YVector;
            Point en = -Vector;
            // A negative offset makes theta, th and L negative (offset −500 gives th −53.13, L
            // −1250). This branch makes both positive again and instead flips the start direction,
            // y-vector and end direction, so the arc bends to the other side.
            if (OffsetOfArc < 0)
            {
                th = -th;
                start = -start;
                yv = -yv;
                en = -en;
                L = L * -1;
            }
            Point normal = -Normal;
            // Start direction and y-vector are rotated by the same 90 − th degrees about the
            // reversed normal, so they keep their relative orientation; for th = 53.13 the turn is
            // 36.87 degrees.
            double deg = 90 - th;
            start.RotateV(normal, deg);
            Point xy_norm = -Normal;
            yv.RotateV(xy_norm, deg);

            // The lower shape is centred at one end of the chord, half the breadth along en from
            // BasePoint, and halfway up the wall's depth.
            cb.ShapeOfLower.Center = BasePoint +
                (en * (BreadthOfWall / 2)) +
                ((Normal * Depth) / 2);
            cb.ShapeOfLower.Width = ThicknessOfWall;
            cb.ShapeOfLower.Height = Depth;
            cb.ShapeOfLower.Vector = start;
            cb.ShapeOfLower.Normal = yv;
            // Theta is the full central angle (2·th, 106.26° in the example above) and Deflection
            // the radius, which GetClipBaseArc reads back as the arc's sweep and radius.
            cb.Theta = th * 2;
            cb.Deflection = L;
            return cb;
        }

        /// <summary>
        /// PolyfaceSolidのプリミティブ生成
        /// 複数作りたい場合は繰り返しを問う
        /// 交点オフセット、厚さオフセット込み
        /// Opningは別
        /// </summary>
        /// <returns></returns>
        protected PolyfaceSolid CreatePolyfaceSolidBase_OpningOrOffset()
        {
            // Corners of the wall's side face in the Vector/Normal plane: right bottom, right top,
            // left top, left bottom, at ±half the breadth and from BasePoint up to Depth.
            // Afterwards a positive OffsetOfDepth lowers the left top corner by that amount, and a
            // negative one lowers the right top corner by its magnitude, since Normal times a
            // negative value points down. Example: Depth 3000 and OffsetOfDepth 200 put the left
            // top at 2800, so the top edge slopes.
            PointArray points_a = new PointArray(4);
            points_a.Add(BasePoint + (Vector * (BreadthOfWall * 0.5)));
            points_a.Add(BasePoint + (Vector * (BreadthOfWall * 0.5)) + (Normal * Depth));
            points_a.Add(BasePoint - (Vector * (BreadthOfWall * 0.5)) + (Normal * Depth));
            points_a.Add(BasePoint - (Vector * (BreadthOfWall * 0.5)));

            // 下面オフセット
            if (OffsetOfDepth > 0)
            {
                //上面を厚さ方向にオフセット
                points_a[2] = points_a[2] - (Normal * OffsetOfDepth);
            }
            else if (OffsetOfDepth < 0)
            {
                //下面を厚さ方向にオフセット
                points_a[1] = points_a[1] + (Normal * OffsetOfDepth);
            }

            PolyfaceSolid ps = new PolyfaceSolid
            {
                Point = BasePoint,
                Normal = -YVector,  // 左面が正面を向くため方向を反転
                Vector = Vector,
                HatchStyle = HatchStyle,
                HatchPitch = HatchPitch,
                HatchWidth = HatchWidth,
                PenColor = PenColor,
                PenWidth = PenWidth,
                PenPattern = PenPattern,
                Paint = Paint,
                CGColor = CGColor
            };
            // The upper and lower planes set next lie half the wall thickness either side of the
            // base point along the solid's normal. GetPolyfaceSolids passes them to DividePolyface
            // as the planes bounding the solid when openings are cut.
            ps.SetPoints(points_a);

            // 交点オフセット
            ps.PlaneOfUpper.Point = ps.Point + (ps.Normal * (ThicknessOfWall * 0.5));
            ps.PlaneOfUpper.Normal = ps.Normal;
            ps.PlaneOfLower.Point = ps.Point - (ps.Normal * (ThicknessOfWall * 0.5));
            ps.PlaneOfLower.Normal = ps.Normal;
            if (OffsetOfThickness != 0)
            {
                // A non-zero OffsetOfThickness tilts both planes about −Vector by
                // atan2(OffsetOfThickness, Depth) degrees, so the wall leans by that offset over
                // its full depth. Example: 100 over 3000 gives about 1.91 degrees.
                double td = Angle.ToDegree(System.Math.Atan2(OffsetOfThickness, Depth));
                Point v = -Vector;
                ps.PlaneOfUpper.Normal.RotateV(v, td);
                Point v2 = -Vector;
                ps.PlaneOfLower.Normal.RotateV(v2, td);
            }

            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// Builds the same breadth-by-depth rectangle and thickness planes as
        /// CreatePolyfaceSolidBase_OpningOrOffset, but starting from the right top corner and
        /// without the depth or thickness offsets. offsetTHK is half the breadth along Vector.
        /// </summary>
        protected PolyfaceSolid
            CreatePolyfaceSolidForClip_TypeNormal()
        {
            PointArray vertexs = new PointArray();
            Point offsetTHK = Vector * (BreadthOfWall * 0.5);
            Point offsetD = Normal * Depth;

            Point p_FTHK = BasePoint + offsetTHK;
            Point p_BTHK = BasePoint - offsetTHK;

            vertexs.Add(p_FTHK + offsetD);
            vertexs.Add(p_BTHK + offsetD);
            vertexs.Add(p_BTHK);
            vertexs.Add(p_FTHK);

            PolyfaceSolid ps = new PolyfaceSolid
            {
                Point = BasePoint,
                Normal = -YVector,
                Vector = Vector,
                HatchStyle = HatchStyle,
                HatchPitch = HatchPitch,
                HatchWidth = HatchWidth,
                PenColor = PenColor,
                PenWidth = PenWidth,
                PenPattern = PenPattern,
                Paint = Paint,
                CGColor = CGColor
            };
            ps.SetPoints(vertexs);

            // 交点オフセット
            ps.PlaneOfUpper.Point = ps.Point + (ps.Normal * (ThicknessOfWall * 0.5));
            ps.PlaneOfUpper.Normal = ps.Normal;
            ps.PlaneOfLower.Point = ps.Point - (ps.Normal * (ThicknessOfWall * 0.5));
            ps.PlaneOfLower.Normal = ps.Normal;

            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// 塗りつぶし面を作る
        /// 不定形範囲は作らない
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        protected PaintArea
            CreatePaintArea_TypeNormal(double left, double right)
        {
            // Builds a flat rectangle at height Depth, from left to right along Vector and half
            // the wall thickness either side along YVector. Example: left −500, right 500,
            // thickness 200 give corners (500, 100), (−500, 100), (−500, −100), (500, −100) in
            // Vector/YVector terms.
            var pa = new PaintArea
            {
                PenColor = PenColor,
                PenPattern = PenPattern,
                PenWidth = PenWidth,
                Paint = Paint,
                HatchStyle = HatchStyle,
                HatchPitch = HatchPitch,
                HatchWidth = HatchWidth
            };
            Point v1 =
                BasePoint + (Vector * right) + (YVector * (ThicknessOfWall * 0.5)) + (Normal * Depth);
            pa.Points.Add(v1);
            Point v2 =
                BasePoint + (Vector * left) + (YVector * (ThicknessOfWall * 0.5)) + (Normal * Depth);
            pa.Points.Add(v2);
            Point v3 =
                BasePoint + (Vector * left) - (YVector * (ThicknessOfWall * 0.5)) + (Normal * Depth);
            pa.Points.Add(v3);
            Point v4 =
                BasePoint + (Vector * right) - (YVector * (ThicknessOfWall * 0.5)) + (Normal * Depth);
            pa.Points.Add(v4);
            // One flag is added per corner, all false, so all four edges are straight; the two
            // lists must stay the same length.
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);
            pa.IsSplines.Add(false);

            GC.KeepAlive(this);
            return pa;
        }

        /// <summary>
        /// Rebuilds the whole-wall arc from the unclipped bent cube. The radius is its Deflection,
        /// and the centre lies one radius back from the cube's lower centre along the start
        /// direction. The arc starts at angle 0 of that direction and sweeps the cube's Theta.
        /// </summary>
        protected Arc GetClipBaseArc()
        {
            CubeBend cb = GetBasePrimitiveForNoClip_TypeArc();
            double r = cb.Deflection;
            Point start_v = cb.ShapeOfLower.Vector * r;
            Point center = cb.ShapeOfLower.Center - start_v;
            Arc arc = new Arc
            {
                StartAngle = 0,
                SweepAngle = cb.Theta,
                Vector = cb.ShapeOfLower.Vector,
                Normal = -cb.ShapeOfLower.YVector,
                Radius = r,
                Center = center
            };
            GC.KeepAlive(this);
            return arc;
        }

        /// <summary>
        /// Reduces each primitive to a line in coordinates relative to BasePoint; primitives that
        /// are neither PolyfaceSolid nor Cube add nothing, so the result can be shorter than the
        /// input.
        /// </summary>
        protected List<Line> GetPrimsLineList(PrimitiveList prims)
        {
            List<Line> result = new List<Line>();
            // 基本プリミティブをLine群に変換
            foreach (Primitive p in prims)
            {
                if (typeof(PolyfaceSolid).IsInstanceOfType(p))
                {
                    PolyfaceSolid ps = (PolyfaceSolid)(object)p;
                    // ビュー上距離求める
                    // ダミー線分生成(始点：自身の絶対点、終点：絶対点からローカル位置にかけて移動)
                    Point start = BasePoint;
                    // The solid's vertices are local to its own point, so the offset of that point
                    // from BasePoint is subtracted from the maximum and minimum vertex to give the
                    // line's end and start.
                    Point max = ps.Point - start;

                    Point2D max2 = ps.GetVertexs().Maximum();
                    Point final_max = max2 - max;
                    Point2D min2 = ps.GetVertexs().Minimum();
                    Point final_min = min2 - max;
                    Line line = new Line(final_min, final_max);
                    result.Add(line);
                }
                else if (typeof(Cube).IsInstanceOfType(p))
                {
                    Cube cube = (Cube)(object)p;
                    // ビュー上距離求める
                    // ダミー線分生成(始点：自身の絶対点、終点：絶対点からローカル位置にかけて移動)

                    Point f = BasePoint;
                    // The cube's right and left lower points, taken relative to BasePoint, become
                    // x values through Point.Valvavan with Vector; y and z are 0, so the line lies
                    // on the x axis from left to right.
                    Point r = cube.ShapeOfLower.Right - f;
                    Point right_max = new Point(Point.Valvavan(r, Vector), 0, 0);
                    Point fr = BasePoint;
                    Point rr = cube.ShapeOfLower.Left - fr;

                    Point left_max = new Point(Point.Valvavan(rr, Vector), 0, 0);
                    Line line = new Line(left_max, right_max);
                    result.Add(line);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 壁形状(塗りつぶし範囲形状)が円弧かどうかを判断
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShapeArc()
        {
            // An arc-type wall still counts as straight when its offset is tiny relative to its
            // breadth: with breadth 3000 the limit is 0.3, so an offset of 0.2 returns false.
            var ret = (Type == WallType.ArcType &&
                System.Math.Abs(OffsetOfArc) >= BreadthOfWall / 10000d);
            return ret;
        }

        public DbEntities GetFixtureEntities()
        {
            // Null linkage items give a null result, while items that match nothing give an empty
            // collection; callers must handle both.
            List<LinkageItem> linkageItems = GetLinkageItems();
            if (linkageItems == null)
            {
                return null;
            }

            DbEntities dbEntities = new DbEntities();
            foreach (LinkageItem linkageItem in linkageItems)
            {
                // Only items whose names start with "AutoEnvelope" and whose ID resolves to a
                // Fixture are returned; other linkage items and unresolved IDs are skipped.
                if (!linkageItem.Name.StartsWith("AutoEnvelope")) continue;
                if (!(FindEntity(linkageItem.ID) is Fixture fixture)) continue;

                dbEntities.Add(fixture);
            }

            GC.KeepAlive(this);
            return dbEntities;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddFixture(Fixture fixture, [MarshalAs(UnmanagedType.U1)] bool compulsorily)
        {
            // A null fixture returns false before anything is registered.
            if (fixture == null)
            {
                return false;
            }

            // The ID is registered as an auto-envelope target before attaching, and the shown code
            // does not remove it when AttachToParentWall returns false; the result is the attach
            // result.
            AddAutoEnvelopeTarget(fixture.ID);
            bool ret = fixture.AttachToParentWall(compulsorily);

            GC.KeepAlive(this);
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddFixture(Fixture fixture)
        {
            // Same as the two-argument overload with compulsorily false.
            return AddFixture(fixture, false);
        }

        public void RemoveFixture(Fixture fixture)
        {
            // Only unregisters the fixture's ID; a null fixture throws when ID is read, because
            // there is no null check here.
            RemoveAutoEnvelopeTarget(fixture.ID);

            GC.KeepAlive(this);
        }

        public void MoveOpening(double x, double y)
        {
            // With no openings the method returns before Backup, so no backup is taken.
            if (openingList.Count() == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The backup is taken once, before any opening is changed, so all the shifts below
            // form one undoable step.
            Backup();

            for (int i = 0; i < openingList.Count(); i++)
            {
                // Every opening is shifted by the same x and y.
                openingList.ModifyOpeningPoints(i, x, y);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 壁を描画するためのPolyfaceSolidリストを生成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipCheck"></param>
        /// <returns></returns>
        public List<PolyfaceSolid>
            GetPolyfaceSolids(IDrawingSurface drawingSurface, 
                [MarshalAs(UnmanagedType.U1)] bool clipCheck, 
                List<Line> envelopeLines)
        {
            // Openings are cut by default.
            return GetPolyfaceSolids(drawingSurface, clipCheck, true,
                                     envelopeLines);
        }
        public List<PolyfaceSolid>
            GetPolyfaceSolids(IDrawingSurface drawingSurface,
                [MarshalAs(UnmanagedType.U1)] bool clipCheck,
                [MarshalAs(UnmanagedType.U1)] bool setOpening,  
                List<Line> envelopeLines)
        {
            // Automatic openings come from the attached fixtures.
            List<Point2DArray> autoOpeningList = GetAutoOpeningListByFixture();

            return GetPolyfaceSolids(drawingSurface, clipCheck, setOpening,
                                     autoOpeningList,
                                     envelopeLines);
        }
        public List<PolyfaceSolid>
            GetPolyfaceSolids(IDrawingSurface drawingSurface, 
                [MarshalAs(UnmanagedType.U1)] bool clipCheck, 
                [MarshalAs(UnmanagedType.U1)] bool setOpening, 
                Point2DArray autoOpening,
                List<Line> envelopeLines)
        {
            // A single automatic opening is wrapped in a one-element list so the list overload can
            // handle it.
            List<Point2DArray> autoOpeningList = new List<Point2DArray>();
            autoOpeningList.Add(autoOpening);

            var result = GetPolyfaceSolids(drawingSurface, clipCheck, setOpening,
                                           autoOpeningList,
                                           envelopeLines);

            GC.KeepAlive(this);
            return result;
        }
        public List<PolyfaceSolid>
            GetPolyfaceSolids(IDrawingSurface drawingSurface, 
                [MarshalAs(UnmanagedType.U1)] bool clipCheck,
                [MarshalAs(UnmanagedType.U1)] bool setOpening, 
                List<Point2DArray> autoOpeningList,
                List<Line> envelopeLines)
        {
            // The clip flags are local, so callers of this overload cannot see whether clipping
            // happened.
            bool clip = false;
            bool clipExternal = false;
            // The base solid includes the depth and thickness offsets from
            // CreatePolyfaceSolidBase_OpningOrOffset.
            return GetPolyfaceSolids(drawingSurface, CreatePolyfaceSolidBase_OpningOrOffset(), clipCheck, setOpening,
                                     autoOpeningList,
                                     envelopeLines,
                                     ref clip,
                                     ref clipExternal);
        }
        public List<PolyfaceSolid>
            GetPolyfaceSolids(IDrawingSurface drawingSurface, 
                PolyfaceSolid prim, 
                [MarshalAs(UnmanagedType.U1)] bool clipCheck,
                List<Line> envelopeLines, 
                ref bool clipped, ref bool clippedOfExternalBaseViewport)
        {
            // Same as the full overload, with openings cut and automatic openings taken from the
            // fixtures.
            return GetPolyfaceSolids(drawingSurface, prim, clipCheck, true,
                                     GetAutoOpeningListByFixture(),
                                     envelopeLines, 
                                     ref clipped, 
                                     ref clippedOfExternalBaseViewport);
        }
        public List<PolyfaceSolid> 
            GetPolyfaceSolids(IDrawingSurface drawingSurface, 
                PolyfaceSolid prim, 
                [MarshalAs(UnmanagedType.U1)] bool clipCheck,
                [MarshalAs(UnmanagedType.U1)] bool setOpening,
                List<Point2DArray> autoOpeningList,
                List<Line> envelopeLines,
                ref bool clipped, 
                ref bool clippedOfExternalBaseViewport)
        {
            List<PolyfaceSolid> primList = new List<PolyfaceSolid>();

            // The solid's face is clipped first, and each result carries its own polyface and the
            // openings produced by the clip; both paths below work per result.
            ClipPolyfaceResultList clistTest = GetClipPolyfaceResult(ClipCutType, false,
                prim.GetPolyface(), drawingSurface, clipCheck, ref clipped,
                                                ref clippedOfExternalBaseViewport);

            #region 開口要素を削除する壁の場合

            if (setOpening)
            {
                // The divide setting is used only to turn circular openings into polygons. Without
                // a drawing surface the application's shading setting is used; otherwise the
                // setting is chosen from the surface's transform scale.
                DivideSetting divset = null;
                if (drawingSurface == null)
                {
                    divset = Application.ShadingSettings.DivideSetting;
                }
                else
                {
                    divset = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
                }
                List<Polyface> divList = new List<Polyface>();
                for (int c = 0; c < clistTest.Count; c++)
                {
                    // Each clip piece gets its own opening list: first the clip's openings, then
                    // each opening of the wall, then the automatic openings.
                    var opList = new Point2DArrayArray();
                    opList.Add(clistTest[c].Openings);
                    OpeningList ols = openingList;
                    if (ols != null)
                    {
                        for (int i = 0; i < ols.Count(); i++)
                        {
                            if (openingList.IsCircle(i))
                            {
                                // Circular openings are built with fixed Y and Z axes and divided
                                // into points; polygonal openings that return null are skipped.
                                Point zv = Point.ZVector;
                                Point yv = Point.YVector;
                                Circle c2 = openingList.GetOpeningCircle(i, yv, zv);
                                opList.Add(new Point2DArray(c2.Divide(divset)));
                            }
                            else
                            {
                                Point2DArray p2da = openingList.GetOpeningPoints2D(i);

                                if (p2da != null)
                                    opList.Add(p2da);
                            }
                        }
                    }
                    opList.Add(autoOpeningList.ToArray());
                    Polyface pf = clistTest[c].Polyface;

                    // DividePolyface maps each sub-polyface to the openings that apply to it,
                    // bounded by the base solid's lower and upper planes and the envelope lines.
                    // Each entry is then cut, and all pieces go into one list.
                    Dictionary<Polyface, Point2DArrayArray> dic =
                        DividePolyface(drawingSurface, pf, opList,
                                           prim.PlaneOfLower, prim.PlaneOfUpper,
                                           envelopeLines);

                    foreach (var pfkey in dic.Keys)
                    {
                        divList.AddRange(pfkey.Opening(dic[pfkey], null));
                    }
                }

                // Each cut polyface becomes a clone of the base solid with only its polyface
                // replaced, so pen, hatch and thickness planes carry over; ridgelines are hidden
                // on these pieces.
                for (int i = 0; i < divList.Count; i++)
                {
                    Polyface pf = divList[i];
                    PolyfaceSolid ps = (PolyfaceSolid)prim.Clone();
                    ps.SetPolyface(pf);
                    ps.HL_NoneCrossLineMeshInEntity = true;
                    ps.HideRidgeline = true;
                    primList.Add(ps);
                }
            }
            else
            {
                // Without openings each clip piece becomes a clone directly; unlike the opening
                // path, HideRidgeline is not set here.
                for (int c = 0; c < clistTest.Count; c++)
                {
                    PolyfaceSolid ps = (PolyfaceSolid)prim.Clone();
                    ps.SetPolyface(clistTest[c].Polyface);
                    ps.HL_NoneCrossLineMeshInEntity = true;
                    primList.Add(ps);
                }
            }

            #endregion

            GC.KeepAlive(this);
            return primList;
        }
        /// <summary>
        /// 建具の留点を取得
        /// </summary>
        /// <param name="fixture"></param>
        /// <param name="includeFrame"></param>
        /// <returns></returns>
        public Point2DArray GetPointsByFixture(Fixture fixture, 
            [MarshalAs(UnmanagedType.U1)] bool includeFrame)
        {
            // A fixture with near-zero breadth (frame included) or near-zero depth returns null.
            if (!IsNearZero(fixture.BreadthIncludeFrame) &&
                  !IsNearZero(fixture.Depth))
            {
                // Each corner is taken relative to BasePoint and mapped to 2D with Point.Valvavan
                // against Vector for x and Normal for y.
                Point v = Vector;
                Point n = Normal;
                #region 建具の外周コーナーを四つ作る(ローカル)
                Point2DArray points2d = new Point2DArray();
                // includeFrame picks the corner properties ending in 2 instead of the plain ones;
                // either way the corners are added right upper, left upper, left lower, right
                // lower.
                if (includeFrame)
                {
                    // コーナー右上
                    Point p1 = fixture.RightPointOfUpper2 - BasePoint;
                    Point2D fp = new Point2D(Point.Valvavan(v, p1), Point.Valvavan(n, p1));
                    points2d.Add(fp);
                }
                else
                {
                    // コーナー右上
                    Point p1 = fixture.RightPointOfUpper - BasePoint;
                    Point2D fp = new Point2D(Point.Valvavan(v, p1), Point.Valvavan(n, p1));
                    points2d.Add(fp);
                }

                if (includeFrame)
                {
                    // コーナー左上
                    Point p2 = fixture.LeftPointOfUpper2 - BasePoint;
                    Point2D fp2 = new Point2D(Point.Valvavan(v, p2), Point.Valvavan(n, p2));
                    points2d.Add(fp2);
                }
                else
                {
                    // コーナー左上
                    Point p2 = fixture.LeftPointOfUpper - BasePoint;
                    Point2D fp2 = new Point2D(Point.Valvavan(v, p2), Point.Valvavan(n, p2));
                    points2d.Add(fp2);
                }

                if (includeFrame)
                {
                    // コーナー左下
                    Point p3 = fixture.LeftPointOfLower2 - BasePoint;
                    Point2D fp3 = new Point2D(Point.Valvavan(v, p3), Point.Valvavan(n, p3));
                    points2d.Add(fp3);
                }
                else
                {
                    // コーナー左下
                    Point p3 = fixture.LeftPointOfLower - BasePoint;
                    Point2D fp3 = new Point2D(Point.Valvavan(v, p3), Point.Valvavan(n, p3));
                    points2d.Add(fp3);
                }

                if (includeFrame)
                {
                    // コーナー右下
                    Point p4 = fixture.RightPointOfLower2 - BasePoint;
                    Point2D frl = new Point2D(Point.Valvavan(v, p4), Point.Valvavan(n, p4));
                    points2d.Add(frl);
                }
                else
                {
                    // コーナー右下
                    Point p4 = fixture.RightPointOfLower - BasePoint;
                    Point2D frl = new Point2D(Point.Valvavan(v, p4), Point.Valvavan(n, p4));
                    points2d.Add(frl);
                }
                // Consecutive near-equal corners are merged first, so a collapsed fixture can end
                // up with fewer than four points.
                points2d.RemoveContinueNearPoint(true);
                #endregion

                // The outline is turned counter-clockwise when it is clockwise, so every returned
                // outline has the same winding.
                if (points2d.IsClockwise())
                {
                    points2d.Reverse();
                }
                // Fewer than four points after merging means the outline is degenerate, and null
                // is returned as for a zero-size fixture.
                if (points2d.Count < 4)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                return points2d;
            }

            GC.KeepAlive(this);
            return null;
        }
    }
}
