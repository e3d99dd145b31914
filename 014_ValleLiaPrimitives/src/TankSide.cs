/*
 * Models one side wall of a tank as a 3D primitive. The wall is a panel standing on BasePoint,
 * reaching LeftWidth along -Vector and RightWidth along +Vector and rising Height along YVector
 * (Normal × Vector). It can have side grooves pressed back along -Normal, top grooves cut down
 * from the top edge, square or rounded ends with plates, a base plate and a top slope. Every
 * derived point and mesh is rebuilt from the public fields on demand: CreatePolyMesh slices the
 * face into vertical quad strips at arc division points and offsets each strip corner with the
 * groove, edge and slope component methods. Drawing, hidden-line, shading, explode and mesh output
 * all start from that polygon mesh and differ only in how they transform and filter it, while
 * Read, Write, GetParameter, SetParameter and Copy carry the fields.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Lengths come from multiplying the fields onto Normal, Vector and YVector, so those
    /// directions need unit length for Height, the widths and the fixed profile sizes to act as
    /// distances. Nothing is cached: every point property and mesh is recomputed from the current
    /// fields, so changing Normal or Vector moves every derived point at once, and YVector follows
    /// from them through the cross product.
    /// </summary>
    [Serializable]
    public class TankSide : Primitive
    {
        #region 列挙型
        /// <summary>
        /// エッジの形式を示す列挙型です。
        /// </summary>
        public enum EdgeTypeFlag
        {
            /// <summary>
            /// With None, CreatePolyMesh adds no vertical plate and CreatePolyMesh_BasePlate builds
            /// its plain rectangle. BasePlateLine treats None like a square edge, and the arc and
            /// vertical-plate line properties return a default Math.Line or Math.Arc.
            /// </summary>
            None = 0x00,
            /// <summary>タンク側面左エッジ</summary>
            LeftEdge = 0x01,
            /// <summary>タンク側面左R</summary>
            LeftR = 0x02,
            /// <summary>タンク側面右エッジ</summary>
            RightEdge = 0x03,
            /// <summary>タンク側面右R</summary>
            RightR = 0x04,
            /// <summary>
            /// Values 5 to 9 match no case in this class. They get no vertical plate or rounded
            /// corner, the plain base plate rectangle, default lines and arcs from the plate
            /// properties, and an empty mesh from the edge switch in CreatePolyMeshForCG.
            /// CreatePolyMesh still calls the vertical-plate builder for them because they differ
            /// from None, but that builder adds nothing.
            /// </summary>
            Edge1 = 5,
            Edge2 = 6,
            Edge3 = 7,
            Edge4 = 8,
            NoEdge = 9,
        }
        /// <summary>
        /// 勾配形式を示す列挙型です。
        /// </summary>
        public enum SlopeTypeFlag
        {
            /// <summary>タンク背部</summary>
            Back = 0x00,
            /// <summary>タンク前部</summary>
            Front = 0x01,
            /// <summary>タンク右部</summary>
            Right = 0x02,
            /// <summary>タンク左部</summary>
            Left = 0x03,
            /// <summary>
            /// When SlopeNum and SlopeDen are both nonzero, only Left and Right feed Slope and only
            /// Front and Back feed SlopeFront. Values 4 to 7 leave both at 0, so the top stays
            /// level, and Reverse leaves these values unchanged.
            /// </summary>
            BottomLeft = 4,
            BottomRight = 5,
            None = 6,
            Top = 7,
        }
        /// <summary>
        /// 形鋼の形式を示す列挙型です。
        /// </summary>
        public enum GrooveTypeFlag
        {
            /// <summary>
            /// None is the only value that skips the groove branches; any other value makes
            /// CreatePolyMesh_Main collect arc points and add groove offsets.
            /// </summary>
            None = 00,
            /// <summary>Ｖ型溝</summary>
            V3 = 0x01,
            /// <summary>Ｗ型シルバーバン195×98㎜</summary>
            W1 = 0x02,
            /// <summary>
            /// The arc builders configure arcs only for V3 and W1, so HalfCut and Triangle get
            /// default Math.Arc objects there, and the depth helpers use W1Height for any type that
            /// is not V3.
            /// </summary>
            HalfCut = 3,
            Triangle = 4,
        }
        #endregion

#pragma warning disable 1591
        /// <summary>
        /// Pairs a shading vertex index with the face normal it was created for.
        /// AddShadingItemsToShadingEntity keeps a list of these per polygon-mesh vertex, so that
        /// faces with close normals reuse one shading vertex.
        /// </summary>
        public class IndexAndNormalForShading
        {
            /// <summary>
            /// Position of the vertex inside the ShadingItem, taken as VertexCount - 1 right after
            /// AddVertex.
            /// </summary>
            public int Index;
            /// <summary>
            /// Normal of the face that first created this shading vertex; a later face reuses Index
            /// only if its own normal passes the cos 45° test against this one.
            /// </summary>
            public Math.Point Normal;

            public IndexAndNormalForShading()
            {
            }

        }
        /// <summary>
        /// Bottom point of the panel's centre line. Every derived point is an offset from it, so
        /// Move changes only this field.
        /// </summary>
        public Math.Point BasePoint;
        /// <summary>
        /// Depth direction. Side grooves, vertical end plates and the back part of the base plate
        /// extend toward -Normal, and the front part of the base plate extends PlateB toward
        /// +Normal.
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// Width direction: the right end lies along +Vector and the left end along -Vector, and
        /// CreatePolyMesh_Main sorts its slices along it.
        /// </summary>
        public Math.Point Vector;
        /// <summary>
        /// Pen index, width and pattern are copied into every line item this primitive emits.
        /// PenColor also selects the palette colour when Read finds no CGColor entry.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// HatchStyle 0 turns hatching off. Otherwise HatchStyle and HatchPitch look up the pattern
        /// in Application.HatchStyles, and HatchWidth goes through GetDrawingHatchPenWidth.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Colour of the ShadingItem built in AddShadingItemsToShadingEntity; Read derives it from
        /// PenColor when the entry is missing.
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// W1 groove profile used by the GetArcSide* and GetArcTop* builders. Half of W1MaxWidth
        /// (97.5) and half of W1MinWidth (60) are the RidgePoints offsets, and W1Height (98) is the
        /// floor depth returned at the groove centre. The centre arcs have radius 30 with centres
        /// 98 - 30 = 68 along Normal, and the outer arcs have radius 20 with centres 20 along
        /// Normal.
        /// </summary>
        private static double W1MaxWidth = 195;
        private static double W1MinWidth = 120;
        private static double W1Height = 98;
        private static double W1CenterRadius = 30;
        private static double W1SideRadius = 20;
        /// <summary>
        /// W1Angle is the sweep of all four W1 arcs. W1CenterArc and W1SideArc place the arc
        /// centres sideways: the centre arcs sit 60 - 20.64 = 39.36 from the groove axis, and the
        /// outer arcs sit 97.5 + 14 = 111.5 from it.
        /// </summary>
        private static double W1Angle = 70;
        private static double W1CenterArc = 20.64;
        private static double W1SideArc = 14;

        /// <summary>
        /// V3 groove profile. Both centre arcs share one centre on the groove axis, 70 - 25 = 45
        /// along Normal with radius 25, so their far point reaches V3Height (70). The outer arcs
        /// have radius 31, centres 31 along Normal and 129 / 2 = 64.5 to each side. V3Angle is the
        /// sweep of all four arcs, and half of V3Ridge (42.5) places the two RidgePoints.
        /// </summary>
        private static double V3Width = 129;
        private static double V3Height = 70;
        private static double V3Angle = 70;
        private static double V3CenterRadius = 25;
        private static double V3SideRadius = 31;
        private static double V3Ridge = 85;

        /// <summary>
        /// PlateA is how far the base plate reaches back along -Normal from the bottom line, and
        /// PlateB how far it reaches forward along +Normal. PlateB is also the width of the side
        /// strips beyond square ends and the radius of their corner arcs.
        /// </summary>
        private static double PlateA = 110;
        private static double PlateB = 40;

        /// <summary>
        /// Depth of the vertical end plates along -Normal, and of the base plate's side strips.
        /// Rounded ends get a flat plate only while Radius is below it.
        /// </summary>
        private static double EdgePlate = 100;

        /// <summary>
        /// Panel height along YVector. CheckParameters rejects values below 0.01, and both Scale
        /// overloads may change it.
        /// </summary>
        public double Height;
        /// <summary>
        /// Extent from BasePoint along -Vector (RightWidth along +Vector). CheckParameters accepts
        /// 0 but not negatives, Reverse swaps the two, and the rounded-end arcs are centred Radius
        /// inside these ends.
        /// </summary>
        public double LeftWidth;
        public double RightWidth;
        /// <summary>
        /// Shift of the top groove's axis along Vector from the centre line, positive to the right.
        /// Only the top groove uses it; the side groove stays on the centre line. Reverse negates
        /// it.
        /// </summary>
        public double GrooveOffset;
        /// <summary>
        /// Groove running the full height of the face. Its arcs lie in a plane with normal YVector,
        /// and it pushes both the top and bottom strip corners toward -Normal.
        /// </summary>
        public GrooveTypeFlag SideGrooveType;
        /// <summary>
        /// Groove cut down into the top edge at GrooveOffset. Its arcs lie in a plane with normal
        /// Normal, and it lowers only the top strip corners along -YVector.
        /// </summary>
        public GrooveTypeFlag TopGrooveType;
        /// <summary>
        /// Selects the end treatment: square ends with flat plates (LeftEdge, RightEdge), rounded
        /// ends of Radius (LeftR, RightR), or none. It drives the vertical plate, the base plate
        /// shape, the edge arcs and the silhouette lines.
        /// </summary>
        public EdgeTypeFlag EdgeType;
        /// <summary>
        /// Rounding radius for LeftR and RightR. It is compared with EdgePlate to decide whether a
        /// flat plate follows the rounding and with PlateA to shape the base plate, and it is added
        /// to PlateB for the rounded base plate arc.
        /// </summary>
        public double Radius;
        /// <summary>
        /// Adds the base plate mesh and search lines. Outside the centre-of-gravity path it also
        /// turns on the bottom edge lines (q2) of the strips and vertical plates.
        /// </summary>
        public bool BasePlate;
        /// <summary>
        /// When set, and outside the centre-of-gravity path, the top edges of the strips and
        /// vertical plates are drawn (q1).
        /// </summary>
        public bool TopRidge;
        /// <summary>
        /// SlopeNum / SlopeDen is the slope ratio; if either part is 0, every slope branch is
        /// skipped.
        /// </summary>
        public double SlopeDen;
        public double SlopeNum;
        /// <summary>
        /// Chooses which property the ratio feeds: Left and Right tilt the top across the width
        /// through Slope, Front and Back tilt it with depth through SlopeFront.
        /// </summary>
        public SlopeTypeFlag SlopeType;
#pragma warning restore 1591

        /// <summary>
        /// 2D用プリミティブかどうかを示す値です。
        /// <br>2Dプリミティブの場合「true」、3Dの場合「false」を示します。</br>
        /// </summary>
        public override bool Is2D { get => false; }

        /// <summary>
        /// Y方向ベクトル
        /// </summary>
        public Math.Point YVector { get => Math.Point.Cross(Normal, Vector); }

        /// <summary>
        /// 横方向の傾き値
        /// </summary>
        public double Slope
        {
            // Signed rise per unit of width across the panel: Right gives +num/den and Left gives
            // -num/den. For SlopeNum 1 and SlopeDen 10 with Right, Slope is 0.1, so RightTopPoint
            // rises 0.1 per unit of RightWidth and LeftTopPoint drops the same per unit of
            // LeftWidth.
            get
            {
                double res, den, num;
                num = SlopeNum;
                den = SlopeDen;
                // Returns 1 when either part is 0. Every shown caller that multiplies by Slope
                // first checks that both parts are nonzero, so this value does not reach those
                // formulas.
                if ((num == 0) || (den == 0)) return 1;
                res = 0;
                // Front and Back contribute through SlopeFront instead; the remaining slope types
                // leave res at 0.
                switch (SlopeType)
                {
                    case SlopeTypeFlag.Left:
                        res = -(num / den);
                        break;
                    case SlopeTypeFlag.Right:
                        res = (num / den);
                        break;
                }
                return res;
            }
        }

        /// <summary>
        /// 前後の傾き値
        /// </summary>
        public double SlopeFront
        {
            // Signed front-to-back slope, used to move points in proportion to their depth along
            // Normal: Front gives +num/den and Back gives -num/den. With Front 1/10, the top back
            // corner of a vertical plate 100 deep along -Normal is moved 10 down along YVector.
            get
            {
                double res, den, num;
                num = SlopeNum;
                den = SlopeDen;
                // Unlike Slope, a zero part yields 0, so callers can multiply by SlopeFront
                // without a guard, as the vertical-plate builders do.
                if ((num == 0) || (den == 0)) return 0;
                res = 0;
                switch (SlopeType)
                {
                    case SlopeTypeFlag.Back:
                        res = -(num / den);
                        break;
                    case SlopeTypeFlag.Front:
                        res = (num / den);
                        break;
                }
                return res;
            }
        }

        /// <summary>
        /// 天頂の座標
        /// </summary>
        public Math.Point TopPoint { get { var height = YVector * Height; var point = BasePoint + height; GC.KeepAlive(this); return point; } }
        /// <summary>
        /// 底面の座標
        /// </summary>
        public Math.Point BottomPoint { get => BasePoint; }

        /// <summary>
        /// 立面左端中央の座標
        /// </summary>
        public Math.Point LeftPoint
        {
            // Midpoint of the left end at half of Height. It uses the level height even when a
            // slope moves LeftTopPoint.
            get
            {
                var vert = YVector * (Height * 0.5);
                var hol = -Vector * LeftWidth;
                var point = BasePoint + hol + vert;
                // GC.KeepAlive only keeps this instance reachable up to this call; it does not
                // affect the point returned.
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 立面右端中央の座標
        /// </summary>
        public Math.Point RightPoint
        {
            get
            {
                var vert = YVector * (Height * 0.5);
                var hol = Vector * RightWidth;
                var point = BasePoint + hol + vert;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 立面高さの中間の座標
        /// </summary>
        public Math.Point CenterPoint
        {
            // Half-height point on the centre line through BasePoint, offered as a snap point by
            // AddSearchPoints.
            get
            {
                var vert = YVector * (Height * 0.5);
                var point = BasePoint + vert;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左下の座標
        /// </summary>
        public Math.Point LeftBottomPoint
        {
            // Bottom of the left end. The base plate, vertical plate and edge-line members all
            // build from this corner and RightBottomPoint.
            get
            {
                var hol = -Vector * LeftWidth;
                var point = BasePoint + hol;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左上の座標
        /// </summary>
        public Math.Point LeftTopPoint
        {
            // Top of the left end including the side slope. Example: Slope 0.1 (Right) and
            // LeftWidth 1000 put it 100 below Height; with the Left type, Slope is -0.1 and it
            // sits 100 above.
            get
            {
                var height = YVector * Height;
                var hol = -Vector * LeftWidth;
                if ((SlopeNum != 0) && (SlopeDen != 0))
                {
                    // The subtraction mirrors the addition in RightTopPoint, so one Slope value
                    // tilts the whole top line about the level top of the centre line.
                    height -= YVector * (Slope * LeftWidth);
                }
                var point = BasePoint + hol + height;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右下の座標
        /// </summary>
        public Math.Point RightBottomPoint
        {
            get
            {
                var hol = Vector * RightWidth;
                var point = BasePoint + hol;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右上の座標
        /// </summary>
        public Math.Point RightTopPoint
        {
            // Top of the right end including the side slope; with Slope 0.1 and RightWidth 500 it
            // sits 50 above Height.
            get
            {
                var height = YVector * Height;
                var hol = Vector * RightWidth;
                if ((SlopeNum != 0) && (SlopeDen != 0))
                {
                    height += YVector * (Slope * RightWidth);
                }
                var point = BasePoint + hol + height;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右上の座標
        /// </summary>
        public Math.Point PlaneRightTopPoint
        {
            // Level counterpart of RightTopPoint. CreatePolyMesh_Main slices the panel on the line
            // between the two Plane points and adds the slope afterwards per strip corner, so
            // these points must stay unsloped.
            get
            {
                var height = YVector * Height;
                var hol = Vector * RightWidth;
                var point = BasePoint + hol + height;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左上の座標
        /// </summary>
        public Math.Point PlaneLeftTopPoint
        {
            // Level counterpart of LeftTopPoint and the other end of the reference top line, which
            // ArcDrawItem and AddAngleRidgeLine also project onto.
            get
            {
                var height = YVector * Height;
                var hol = -Vector * LeftWidth;
                var point = BasePoint + hol + height;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 底面中心軸のオフセットした中心軸座標
        /// </summary>
        public Math.Point OffsetBasePoint
        {
            // Bottom of the top-groove axis, GrooveOffset along Vector from BasePoint; a negative
            // GrooveOffset moves it left.
            get
            {
                var vert = Vector * GrooveOffset;
                var point = BasePoint + vert;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// ヒダの中心の天頂
        /// </summary>
        public Math.Point OffsetTopPoint
        {
            // Level top of the top-groove axis. TopGrooveComponentTop measures lateral distances
            // from the line between this point and OffsetBasePoint.
            get
            {
                var vert = YVector * Height;
                var point = OffsetBasePoint + vert;
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// ヒダの中心の底面
        /// </summary>
        public Math.Point OffsetBottomPoint
        {
            get
            {
                var point = OffsetBasePoint;
                return point;
            }
        }

        /// <summary>
        /// ヒダの中心の天頂
        /// </summary>
        public Math.Point SlopeOffsetTopPoint
        {
            // Top-groove axis point with the side slope applied, offered as a snap point. Example:
            // Slope 0.1 and GrooveOffset 200 put it 20 above OffsetTopPoint, and GrooveOffset -200
            // puts it 20 below.
            get
            {
                if ((SlopeNum != 0) && (SlopeDen != 0))
                {
                    var height = YVector * (Slope * GrooveOffset);
                    var point = OffsetTopPoint + height;
                    GC.KeepAlive(this);
                    return point;
                }
                return OffsetTopPoint;
            }
        }

        /// <summary>
        /// 立面に作成する折り返しの外角の頂点群
        /// </summary>
        public PointArray RidgePoints
        {
            // Level top points at the fold lines of the side groove. CreatePolyMesh_Main adds them
            // to its slice points and, when they survive projection, draws the strip edges through
            // them; any SideGrooveType other than V3 or W1 returns an empty array.
            get
            {
                var points = new PointArray();
                var tpoint = TopPoint;
                switch (SideGrooveType)
                {
                    case GrooveTypeFlag.V3:
                        {
                            // V3 yields two points, 42.5 to each side of TopPoint.
                            double width = V3Ridge * 0.5;
                            var hol = Vector * width;
                            Math.Point point;
                            point = tpoint + hol;
                            points.Add(point);
                            point = tpoint - hol;
                            points.Add(point);
                        }
                        break;
                    case GrooveTypeFlag.W1:
                        {
                            // W1 yields four points, 97.5 and 60 to each side of TopPoint, in the
                            // order +max, -max, +min, -min.
                            double width = W1MaxWidth * 0.5;
                            var hol = Vector * width;
                            width = W1MinWidth * 0.5;
                            var hol1 = Vector * width;
                            Math.Point point;
                            point = tpoint + hol;
                            points.Add(point);
                            point = tpoint - hol;
                            points.Add(point);
                            point = tpoint + hol1;
                            points.Add(point);
                            point = tpoint - hol1;
                            points.Add(point);
                        }
                        break;
                }
                return points;
            }
        }

        public Math.Line BasePlateLine
        {
            // Front edge of the base plate, PlateB (40) in front of the bottom corners along
            // +Normal. It is a default Math.Line when BasePlate is off or EdgeType is one of Edge1
            // to NoEdge.
            get
            {
                Math.Line line = new Math.Line();
                if (!BasePlate) return line;
                switch (EdgeType)
                {
                    case EdgeTypeFlag.None:
                    case EdgeTypeFlag.LeftEdge:
                    case EdgeTypeFlag.RightEdge:
                        {
                            var vert = Normal * PlateB;
                            var point = LeftBottomPoint + vert;
                            line.S = point;
                            vert = Normal * PlateB;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    // With a rounded left end the front edge starts Radius to the right, where the
                    // arc from BasePlateArc takes over; RightR shortens the other end the same
                    // way.
                    case EdgeTypeFlag.LeftR:
                        {
                            var hol = Vector * Radius;
                            var vert = Normal * PlateB;
                            var point = LeftBottomPoint + vert + hol;
                            line.S = point;
                            vert = Normal * PlateB;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        {
                            var vert = Normal * PlateB;
                            var point = LeftBottomPoint + vert;
                            line.S = point;
                            var hol = -Vector * Radius;
                            vert = Normal * PlateB;
                            point = RightBottomPoint + vert + hol;
                            line.E = point;
                        }
                        break;
                }
                return line;
            }
        }

        public Math.Arc BasePlateArc
        {
            // Quarter arc of the base plate outline at the chosen end, in the bottom plane (normal
            // YVector). Square ends use radius PlateB around the bottom corner, and rounded ends
            // use PlateB + Radius around the rounding centre. None and the other types return a
            // default arc.
            get
            {
                Math.Arc arc = new Math.Arc();
                if (!BasePlate) return arc;
                switch (EdgeType)
                {
                    // Left ends start at 180 and right ends at 270, each sweeping 90: the same
                    // angles the base plate meshes divide into fans.
                    case EdgeTypeFlag.LeftEdge:
                        {
                            var point = LeftBottomPoint;
                            arc.Radius = PlateB;
                            arc.StartAngle = 180;
                            arc.SweepAngle = 90;
                            arc.Center = point;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                        }
                        break;
                    case EdgeTypeFlag.RightEdge:
                        {
                            var point = RightBottomPoint;
                            arc.Radius = PlateB;
                            arc.StartAngle = 270;
                            arc.SweepAngle = 90;
                            arc.Center = point;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                        }
                        break;
                    case EdgeTypeFlag.LeftR:
                        {
                            // The centre is Radius right of and Radius behind the left bottom
                            // corner. GetArcEdgeLDraw uses the same centre for the rounded end
                            // itself, so the plate arc is concentric with the rounding.
                            var vert = -Normal * Radius;
                            var hol = Vector * Radius;
                            var point = LeftBottomPoint + hol + vert;
                            double radius = Radius;
                            arc.Radius = PlateB + radius;
                            arc.StartAngle = 180;
                            arc.SweepAngle = 90;
                            arc.Center = point;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        {
                            var vert = -Normal * Radius;
                            var hol = -Vector * Radius;
                            var point = RightBottomPoint + hol + vert;
                            double radius = Radius;
                            arc.Radius = PlateB + radius;
                            arc.StartAngle = 270;
                            arc.SweepAngle = 90;
                            arc.Center = point;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                        }
                        break;
                }
                return arc;
            }
        }

        public Math.Line BasePlateVerticalLine
        {
            // Outer side edge of the base plate strip beside an end, PlateB beyond the end along
            // Vector, running back to EdgePlate (100) deep. It starts at the bottom line for
            // square ends and at Radius deep for rounded ends.
            get
            {
                Math.Line line = new Math.Line();
                if (!BasePlate) return line;
                switch (EdgeType)
                {
                    case EdgeTypeFlag.LeftEdge:
                        {
                            var vert = -Vector * PlateB;
                            var point = LeftBottomPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            var hol = -Vector * PlateB;
                            point = LeftBottomPoint + hol + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightEdge:
                        {
                            var hol = Vector * PlateB;
                            var point = RightBottomPoint + hol;
                            line.S = point;
                            var vert = -Normal * EdgePlate;
                            hol = Vector * PlateB;
                            point = RightBottomPoint + hol + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.LeftR:
                        {
                            var vert = -Normal * Radius;
                            var hol = -Vector * PlateB;
                            var point = LeftBottomPoint + hol + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            hol = -Vector * PlateB;
                            point = LeftBottomPoint + hol + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        {
                            var vert = -Normal * Radius;
                            var hol = Vector * PlateB;
                            var point = RightBottomPoint + hol + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            hol = Vector * PlateB;
                            point = RightBottomPoint + hol + vert;
                            line.E = point;
                        }
                        break;
                }
                return line;
            }
        }

        public Math.Line VerticalPlateEdgeLine
        {
            // Back edge of the vertical end plate: a line from the top to the bottom of the panel
            // at the chosen end. Its top uses LeftTopPoint or RightTopPoint, so it includes the
            // side slope but not SlopeFront.
            get
            {
                Math.Line line = new Math.Line();
                switch (EdgeType)
                {
                    case EdgeTypeFlag.LeftR:
                        // When EdgePlate does not exceed Radius there is no flat plate, so the
                        // line is placed on the rounding instead. It runs through the start of a
                        // quarter arc of radius Radius, built once at the top corner and then
                        // moved to the bottom corner by changing only its centre.
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * EdgePlate;
                            var point = LeftTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = LeftBottomPoint + vert;
                            line.E = point;
                        }
                        else
                        {
                            Math.Arc arc = new Math.Arc();
                            var vert = -Normal * Radius;
                            var hol = Vector * Radius;
                            var center = LeftTopPoint + hol + vert;
                            arc.Radius = Radius;
                            arc.StartAngle = 180;
                            arc.SweepAngle = 90;
                            arc.Center = center;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                            var point1 = arc.S;
                            line.S = point1;
                            vert = -Normal * Radius;
                            hol = Vector * Radius;
                            center = LeftBottomPoint + hol + vert;
                            arc.Center = center;
                            var point2 = arc.S;
                            line.E = point2;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * EdgePlate;
                            var point = RightTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        else
                        {
                            Math.Arc arc = new Math.Arc();
                            var vert = -Normal * Radius;
                            var hol = -Vector * Radius;
                            var center = RightTopPoint + hol + vert;
                            arc.Radius = Radius;
                            arc.StartAngle = 270;
                            arc.SweepAngle = 90;
                            arc.Center = center;
                            arc.Normal = YVector;
                            arc.Vector = Vector;
                            // The right-end arc runs from 270 to 360, so its end point E is used
                            // instead of S.
                            var point1 = arc.E;
                            line.S = point1;
                            vert = -Normal * Radius;
                            hol = -Vector * Radius;
                            center = RightBottomPoint + hol + vert;
                            arc.Center = center;
                            var point2 = arc.E;
                            line.E = point2;
                        }
                        break;
                    case EdgeTypeFlag.LeftEdge:
                        {
                            var vert = -Normal * EdgePlate;
                            var point = LeftTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = LeftBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightEdge:
                        {
                            var vert = -Normal * EdgePlate;
                            var point = RightTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                }
                return line;
            }
        }

        public Math.Line VerticalPlateTopLine
        {
            // Top edge of the vertical plate, going back along -Normal from the end's top corner
            // to EdgePlate deep. For rounded ends it starts Radius deep, and it stays a default
            // line when EdgePlate does not exceed Radius.
            get
            {
                Math.Line line = new Math.Line();
                switch (EdgeType)
                {
                    case EdgeTypeFlag.LeftEdge:
                        {
                            var point = LeftTopPoint;
                            line.S = point;
                            var vert = -Normal * EdgePlate;
                            point = LeftTopPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightEdge:
                        {
                            var point = RightTopPoint;
                            line.S = point;
                            var vert = -Normal * EdgePlate;
                            point = RightTopPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.LeftR:
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * Radius;
                            var point = LeftTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = LeftTopPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * Radius;
                            var point = RightTopPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = RightTopPoint + vert;
                            line.E = point;
                        }
                        break;
                }
                return line;
            }
        }

        public Math.Line VerticalPlateBottomLine
        {
            // Bottom counterpart of VerticalPlateTopLine, with the same start depths and the same
            // default result for rounded ends when EdgePlate does not exceed Radius.
            get
            {
                Math.Line line = new Math.Line();
                switch (EdgeType)
                {
                    case EdgeTypeFlag.LeftEdge:
                        {
                            var point = LeftBottomPoint;
                            line.S = point;
                            var vert = -Normal * EdgePlate;
                            point = LeftBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightEdge:
                        {
                            var point = RightBottomPoint;
                            line.S = point;
                            var vert = -Normal * EdgePlate;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.LeftR:
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * Radius;
                            var point = LeftBottomPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = LeftBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                    case EdgeTypeFlag.RightR:
                        if (EdgePlate > Radius)
                        {
                            var vert = -Normal * Radius;
                            var point = RightBottomPoint + vert;
                            line.S = point;
                            vert = -Normal * EdgePlate;
                            point = RightBottomPoint + vert;
                            line.E = point;
                        }
                        break;
                }
                return line;
            }
        }

        /// <summary>
        /// ポリゴンメッシュを作成します。
        /// </summary>
        /// <param name="cg"><see cref="TankSide"/>の重心を調べるのに使用されるフラグです。</param>
        /// <param name="ridgHideFlag"><see cref="TankSide"/>の立面に折り返しの見える部分に折り返しの外角を追加しないフラグです。</param>
        private Math.PolygonMesh CreatePolyMesh(bool cg, bool ridgHideFlag)
        {
            // Assembles the mesh in a fixed order: the face strips, then the vertical plate, then
            // the base plate. AddDrawItemsToDrawEntity inspects the last face of this mesh, so
            // this order decides which face that is.
            Math.PolygonMesh res = new Math.PolygonMesh();
            res.Add(CreatePolyMesh_Main(cg, ridgHideFlag));
            // Any value other than None reaches the vertical-plate builder, which decides per type
            // whether it adds anything.
            if (EdgeType != EdgeTypeFlag.None)
            {
                res.Add(CreatePolyMesh_VerticalPlate(cg));
            }
            if (BasePlate)
            {
                res.Add(CreatePolyMesh_BasePlate());
            }
            return res;
        }

        /// <summary>
        /// ポリゴンメッシュを作成します。
        /// </summary>
        private Math.PolygonMesh CreatePolyMeshForCG()
        {
            // Builds a second, inset copy of the panel for shading by temporarily editing the
            // fields. BasePoint moves one unit along -Normal, the plate-end width and Radius
            // shrink by one, the vertical plate is moved one unit inward along Vector, and the
            // base plate one unit up. Each edit is undone right after the builder call it serves,
            // and every face is reversed at the end.
            var res = new Math.PolygonMesh();
            switch (EdgeType)
            {
                // None only needs the shift along -Normal, because there is no vertical plate to
                // move.
                case EdgeTypeFlag.None:
                    {
                        var hol = Normal * 1.0;
                        // The shift must be reverted before any other builder runs, because every
                        // derived point reads BasePoint. Code placed between a shift and its
                        // restore sees the moved geometry.
                        BasePoint -= hol;
                        res = CreatePolyMesh_Main(true, true);
                        hol = Normal * 1.0;
                        BasePoint += hol;
                    }
                    break;
                case EdgeTypeFlag.RightEdge:
                    {
                        var hol = Normal * 1.0;
                        BasePoint -= hol;
                        // RightWidth and Radius shrink by one only around the main mesh. Both are
                        // restored before the vertical plate is built, and that plate is moved
                        // separately.
                        RightWidth -= 1.0;
                        Radius -= 1.0;
                        res = CreatePolyMesh_Main(true, true);
                        hol = Normal * 1.0;
                        BasePoint += hol;
                        RightWidth += 1.0;
                        Radius += 1.0;
                        // Vector * -1 moves BasePoint left, inward for a right-end plate; the
                        // left-end branch below moves it along +Vector instead.
                        hol = Vector * -1.0;
                        BasePoint += hol;
                        res.Add(CreatePolyMesh_VerticalPlate(true));
                        hol = Vector * -1.0;
                        BasePoint -= hol;
                    }
                    break;
                // LeftEdge and LeftR share this branch, so a square left end also has Radius
                // decreased and restored around the main mesh.
                case EdgeTypeFlag.LeftEdge:
                case EdgeTypeFlag.LeftR:
                    {
                        {
                            var hol = Normal * 1.0;
                            BasePoint -= hol;
                            LeftWidth -= 1.0;
                            Radius -= 1.0;
                            res = CreatePolyMesh_Main(true, true);
                            hol = Normal * 1.0;
                            BasePoint += hol;
                            Radius += 1.0;
                            LeftWidth += 1.0;
                            hol = Vector * 1.0;
                            BasePoint += hol;
                            res.Add(CreatePolyMesh_VerticalPlate(true));
                            hol = Vector * 1.0;
                            BasePoint -= hol;
                        }
                    }
                    break;
                case EdgeTypeFlag.RightR:
                    {
                        var hol = Normal * 1.0;
                        BasePoint -= hol;
                        RightWidth -= 1.0;
                        Radius -= 1.0;
                        res = CreatePolyMesh_Main(true, true);
                        hol = Normal * 1.0;
                        BasePoint += hol;
                        RightWidth += 1.0;
                        Radius += 1.0;
                        hol = -Vector * 1.0;
                        BasePoint += hol;
                        res.Add(CreatePolyMesh_VerticalPlate(true));
                        hol = -Vector * 1.0;
                        BasePoint -= hol;
                    }
                    break;
            }

            // The inset copy's base plate is lifted one unit along YVector instead of being moved
            // along Normal.
            if (BasePlate)
            {
                var vert = YVector * 1.0;
                BasePoint += vert;
                res.Add(CreatePolyMesh_BasePlate());
                vert = YVector * 1.0;
                BasePoint -= vert;
            }

            // Every face of the inset copy is reversed, including its plates. The guard keeps the
            // do-while from calling ReverseAtFace(0) on an empty mesh.
            int ix = 0;
            if (res.FaceCount > 0)
            {
                do
                {
                    res.ReverseAtFace(ix);
                    ix++;
                }
                while (ix < res.FaceCount);
            }

            return res;
        }

        /// <summary>
        /// Builds the face of the panel as a strip of quads. Slice positions come from the two
        /// level top corners and the divided groove and edge arcs; each is projected onto the level
        /// top and bottom lines, and both lists are sorted along Vector. Every neighbouring pair
        /// becomes one quad whose corners are then pushed by the groove, edge and slope offset
        /// methods. cg hides the top and bottom edges, and ridgHideFlag stops ridge-point edges
        /// from being drawn.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_Main(bool cg, bool ridgHideFlag)
        {
            PointArray pointsPrev, tgp;
            int fPrev, fCurr;
            int ix;

            Math.PolygonMesh mesh = new Math.PolygonMesh();
            int ig;
            PointArray hideRidgePoint;

            // 山折りの稜線作図フラグ
            Math.Mesh.FaceEdgeFlags q1, q2;
            // q1 flags each strip's top edge and q2 its bottom edge; in the centre-of-gravity path
            // both stay hidden.
            q1 = Math.Mesh.FaceEdgeFlags.Hide;
            q2 = Math.Mesh.FaceEdgeFlags.Hide;
            if (!cg)
            {
                q1 = TopRidge ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
                q2 = BasePlate ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
            }

            // 稜線用頂点の作成
            PointArray pts = new PointArray();
            {
                Math.Point p2, p3, p4, p5, p6;
                // The two level corners are added first, so the strip reaches both ends of the
                // panel even when there are no arcs.
                p6 = PlaneRightTopPoint;
                pts.Add(p6);
                p6 = PlaneLeftTopPoint;
                pts.Add(p6);

                // Arc points are gathered in the order R, CR, CL, L. The order does not matter,
                // because both lists are sorted along Vector later.
                if (SideGrooveType != GrooveTypeFlag.None)
                {
                    Math.Point p1;
                    Math.Arc arc;
                    p1 = TopPoint;
                    arc = GetArcSideR(p1);
                    var arrr = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcSideCR(p1);
                    var arrCr = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcSideL(p1);
                    var arrl = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcSideCL(p1);
                    var arrCl = arc.Divide();
                    pts.Add(arrr);
                    pts.Add(arrCr);
                    pts.Add(arrCl);
                    pts.Add(arrl);
                }
                // Top-groove arcs lie in the vertical plane, but only their lateral position
                // survives the projection onto the top line. Their division points therefore only
                // add slice positions; the depth comes later from TopGrooveComponentTop.
                if (TopGrooveType != GrooveTypeFlag.None)
                {
                    Math.Point p1;
                    Math.Arc arc;
                    p1 = TopPoint;
                    arc = GetArcTopR(p1);
                    var arrr = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcTopL(p1);
                    var arrl = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcTopCR(p1);
                    var arrCr = arc.Divide();
                    p1 = TopPoint;
                    arc = GetArcTopCL(p1);
                    var arrCl = arc.Divide();
                    pts.Add(arrr);
                    pts.Add(arrCr);
                    pts.Add(arrCl);
                    pts.Add(arrl);
                }
                // Rounded ends add slice positions across the rounding, so EdgeComponentTop and
                // EdgeComponentBottom can follow the arc over several strips.
                if (EdgeType == EdgeTypeFlag.LeftR)
                {
                    Math.Point p1;
                    Math.Arc arc;
                    p1 = TopPoint;
                    arc = GetArcEdgeL(p1);
                    var arcl = arc.Divide();
                    pts.Add(arcl);
                }
                if (EdgeType == EdgeTypeFlag.RightR)
                {
                    Math.Point p1;
                    Math.Arc arc;
                    p1 = TopPoint;
                    arc = GetArcEdgeR(p1);
                    var arcr = arc.Divide();
                    pts.Add(arcr);
                }
                // RemoveNearPoint runs before RidgePoints are appended, so the ridge points are
                // not merged away and keep the exact values compared below.
                pts.RemoveNearPoint(true);
                pts.Add(RidgePoints);
                hideRidgePoint = new PointArray();
                pointsPrev = new PointArray();
                tgp = new PointArray();
                // Each candidate becomes a slice: its projection onto the level top line goes to
                // pointsPrev and its projection onto the bottom line to tgp. Both lines run along
                // Vector, so a top point and its bottom point share the same position along
                // Vector.
                for (ix = 0; ix < pts.Count; ix++)
                {
                    var tpp = pts[ix];
                    p2 = PlaneLeftTopPoint;
                    p3 = Math.Line.Project(PlaneRightTopPoint, p2, tpp);
                    p4 = PlaneLeftTopPoint;
                    // Projections outside the top segment are dropped. This discards arc points
                    // beyond a narrow side, for example parts of the W1 outer arcs, centred 111.5
                    // from the groove axis, on a side only 100 wide.
                    if (Math.Line.IsOnLine(PlaneRightTopPoint, p4, p3))
                    {
                        pointsPrev.Add(p3);
                        p5 = LeftBottomPoint;
                        p6 = pts[ix];
                        var bte = Math.Line.Project(RightBottomPoint, p5, p6);
                        tgp.Add(bte);
                        for (ig = 0; ig < RidgePoints.Count; ig++)
                        {
                            // A slice that came from a ridge point is remembered by its projected
                            // top point; the strip loop compares its corners with these to decide
                            // which vertical edges to draw.
                            if (RidgePoints[ig] == pts[ix]) hideRidgePoint.Add(p3);
                        }
                    }
                }
            }
            // Sorting both lists by the same key keeps top and bottom slices aligned index by
            // index, so pointsPrev[i] and tgp[i] form one vertical edge.
            pointsPrev.Sort(Vector);
            tgp.Sort(Vector);
            fPrev = 0;
            // Fewer than two slices give an empty mesh. Otherwise the loop walks the neighbouring
            // pairs (fPrev, i2) = (0, 1), (1, 2), … up to the last slice.
            if (pointsPrev.Count > 1)
            {
                int i2 = 1;
                Math.PolygonMesh.Vertex vt2, vt3, vt4, vt5;
                do
                {
                    var p3 = pointsPrev[i2];
                    var p2 = pointsPrev[fPrev];
                    var ba = tgp[fPrev];
                    var bb = tgp[i2];
                    // Side-groove depth applies to both the top and the bottom corners, since the
                    // groove runs the full height. Each offset is computed from the unmodified
                    // slice point, not from the already shifted p3 and p2.
                    if (SideGrooveType != GrooveTypeFlag.None)
                    {
                        var p1 = pointsPrev[i2];
                        var temp = SideGrooveComponentTop(p1);
                        p3 += temp;
                        var p6 = pointsPrev[fPrev];
                        temp = SideGrooveComponentTop(p6);
                        p2 += temp;
                        var fd = tgp[fPrev];
                        temp = SideGrooveComponentBottom(fd);
                        ba += temp;
                        var fh = tgp[i2];
                        temp = SideGrooveComponentBottom(fh);
                        bb += temp;
                    }
                    // The top groove moves only the top corners, down along -YVector; the bottom
                    // corners keep their positions.
                    if (TopGrooveType != GrooveTypeFlag.None)
                    {
                        var p1 = pointsPrev[i2];
                        var temp = TopGrooveComponentTop(p1);
                        p3 += temp;
                        var p6 = pointsPrev[fPrev];
                        temp = TopGrooveComponentTop(p6);
                        p2 += temp;
                    }
                    // Rounded ends push both the top and the bottom corners back along -Normal,
                    // following the quarter arc near each end.
                    if ((EdgeType == EdgeTypeFlag.LeftR) || (EdgeType == EdgeTypeFlag.RightR))
                    {
                        Math.Point p1;
                        p1 = pointsPrev[i2];
                        var temp = EdgeComponentTop(p1);
                        p3 += temp;
                        var p6 = pointsPrev[fPrev];
                        temp = EdgeComponentTop(p6);
                        p2 += temp;
                        var fd = tgp[fPrev];
                        temp = EdgeComponentBottom(fd);
                        ba += temp;
                        var fh = tgp[i2];
                        temp = EdgeComponentBottom(fh);
                        bb += temp;
                    }
                    // A front or back slope moves only the top corners, in proportion to their
                    // depth. SlopeFrontComponent recomputes the side-groove and edge depths itself
                    // from the unshifted point.
                    if (((SlopeNum != 0) && (SlopeDen != 0)) &&
                        ((SlopeType == SlopeTypeFlag.Front) || (SlopeType == SlopeTypeFlag.Back)))
                    {
                        Math.Point p1;
                        p1 = pointsPrev[i2];
                        var temp = SlopeFrontComponent(p1);
                        p3 += temp;
                        var p6 = pointsPrev[fPrev];
                        temp = SlopeFrontComponent(p6);
                        p2 += temp;
                    }
                    // A side slope moves the top corners in proportion to their distance from
                    // TopPoint. This block and the previous one test different SlopeType values,
                    // so at most one of them adds anything for a given panel.
                    if (((SlopeNum != 0) && (SlopeDen != 0)) &&
                        ((SlopeType == SlopeTypeFlag.Left) || (SlopeType == SlopeTypeFlag.Right)))
                    {
                        Math.Point p1;
                        p1 = pointsPrev[i2];
                        var temp = SlopeComponent(p1);
                        p3 += temp;
                        var p6 = pointsPrev[fPrev];
                        temp = SlopeComponent(p6);
                        p2 += temp;
                    }

                    // vt2 and vt3 are the top corners at i2 and fPrev; vt5 and vt4 are the bottom
                    // corners at fPrev and i2.
                    var pointF = (PointF)p3;
                    vt2 = mesh.AddVertex(pointF, true);
                    pointF = (PointF)p2;
                    vt3 = mesh.AddVertex(pointF, true);
                    pointF = (PointF)ba;
                    vt5 = mesh.AddVertex(pointF, true);
                    pointF = (PointF)bb;
                    vt4 = mesh.AddVertex(pointF, true);

                    Math.Mesh.FaceEdgeFlags p14;
                    Math.Mesh.FaceEdgeFlags p13;
                    // The vertical edge at slice 0 is drawn when EdgeType is LeftEdge, and the
                    // edge at the last slice (checked next) when it is RightEdge; these are the
                    // folds with the square end plates.
                    if ((fPrev == 0) && (EdgeTypeFlag.LeftEdge == EdgeType))
                    {
                        p13 = Math.Mesh.FaceEdgeFlags.CrossLine;
                    }
                    else
                    {
                        p13 = Math.Mesh.FaceEdgeFlags.Hide;
                    }
                    // fPrev + 2 == Count identifies the last strip, whose i2 edge lies at the last
                    // slice.
                    if (((fPrev + 2) == pointsPrev.Count) && (EdgeType == EdgeTypeFlag.RightEdge))
                    {
                        p14 = Math.Mesh.FaceEdgeFlags.CrossLine;
                    }
                    else
                    {
                        p14 = Math.Mesh.FaceEdgeFlags.Hide;
                    }
                    // Outside the centre-of-gravity path and unless ridgHideFlag is set, a
                    // vertical edge whose top point matches a recorded ridge point is drawn,
                    // overriding the Hide set above.
                    if (!cg && !ridgHideFlag)
                    {
                        int ic = 0;
                        if (ic < hideRidgePoint.Count)
                        {
                            Math.Point p7;
                            Math.Point p5;
                            do
                            {
                                p7 = pointsPrev[i2];
                                p14 = (hideRidgePoint[ic] == p7) ? Math.Mesh.FaceEdgeFlags.CrossLine : p14;
                                p5 = pointsPrev[fPrev];
                                p13 = (hideRidgePoint[ic] == p5) ? Math.Mesh.FaceEdgeFlags.CrossLine : p13;
                                ic++;
                            }
                            while (ic < hideRidgePoint.Count);
                        }
                    }
                    // Edge flags follow the vertex order: vt2→vt3 is the top (q1), vt3→vt5 the
                    // edge at fPrev (p13), vt5→vt4 the bottom (q2) and vt4→vt2 the edge at i2
                    // (p14). The shading code reads Flags[j] as the edge from slot j to the next.
                    mesh.AddFace(vt2, vt3, vt5, vt4, q1, p13, q2, p14);
                    fCurr = i2;
                    fPrev = fCurr;
                    i2 = fCurr + 1;
                }
                while (i2 < pointsPrev.Count);
            }
            return mesh;
        }

        /// <summary>
        /// Dispatches to the shaped base plate for each end type. None and the unmatched values get
        /// one flat rectangle at the bottom level, spanning the full width, reaching PlateA (110)
        /// back along -Normal and PlateB (40) forward along +Normal.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_BasePlate()
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            switch (EdgeType)
            {
                case EdgeTypeFlag.LeftR:
                    return CreatePolyMesh_LeftRBasePlate();
                case EdgeTypeFlag.RightR:
                    return CreatePolyMesh_RightRBasePlate();
                case EdgeTypeFlag.LeftEdge:
                    return CreatePolyMesh_LeftEdgeBasePlate();
                case EdgeTypeFlag.RightEdge:
                    return CreatePolyMesh_RightEdgeBasePlate();
            }
            PointF pt;
            Math.PolygonMesh.Vertex vt2, vt3, vt4, vt5;
            var vert = -Normal * PlateA;
            Math.Point p1 = LeftBottomPoint + vert;
            vert = Normal * PlateB;

            var p3 = LeftBottomPoint + vert;
            vert = Normal * PlateB;

            var p5 = RightBottomPoint + vert;
            vert = -Normal * PlateA;

            var p7 = RightBottomPoint + vert;
            pt = (PointF)p1;
            vt5 = mesh.AddVertex(pt, true);
            pt = (PointF)p3;
            vt4 = mesh.AddVertex(pt, true);
            pt = (PointF)p5;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)p7;
            vt2 = mesh.AddVertex(pt, true);
            // Of the rectangle's four edges, only p3→p5 is drawn: the front edge at +PlateB.
            mesh.AddFace(vt3, vt2, vt5, vt4,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine);
            return mesh;
        }

        /// <summary>
        /// Base plate for a square left end. It has four parts: the full-width rectangle, a side
        /// strip PlateB wide outside the left end running back to EdgePlate, a hidden filler behind
        /// that strip down to PlateA, and a triangle fan over a quarter circle of radius PlateB
        /// around the left bottom corner.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_LeftEdgeBasePlate()
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            PointF pt;
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4, vt5;
            Math.PolygonMesh.Vertex vt6, vt7, vt8, vt9, vt10;
            PointArray tgp;
            int ix;
            var vert = -Normal * PlateA;
            var p1 = LeftBottomPoint + vert;
            vert = Normal * PlateB;
            var p3 = LeftBottomPoint + vert;
            vert = Normal * PlateB;
            var p5 = RightBottomPoint + vert;
            vert = -Normal * PlateA;
            var p7 = RightBottomPoint + vert;
            // p9, p11, p15 and p19 are the outer points PlateB to the left of p3, p1, the bottom
            // corner and the point EdgePlate behind it.
            var hol = -Vector * PlateB;
            var p9 = p3 + hol;
            hol = -Vector * PlateB;
            var p11 = p1 + hol;
            var p13 = LeftBottomPoint;
            hol = -Vector * PlateB;
            var p15 = p13 + hol;
            vert = -Normal * EdgePlate;
            var p17 = LeftBottomPoint + vert;
            hol = -Vector * PlateB;
            var p19 = p17 + hol;
            pt = (PointF)p1;
            vt5 = mesh.AddVertex(pt, true);
            pt = (PointF)p3;
            vt4 = mesh.AddVertex(pt, true);
            pt = (PointF)p5;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)p7;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)p9;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)p11;
            vt6 = mesh.AddVertex(pt, true);
            pt = (PointF)p13;
            vt7 = mesh.AddVertex(pt, true);
            pt = (PointF)p15;
            vt8 = mesh.AddVertex(pt, true);
            pt = (PointF)p17;
            vt9 = mesh.AddVertex(pt, true);
            pt = (PointF)p19;
            vt10 = mesh.AddVertex(pt, true);
            mesh.AddFace(vt5, vt4, vt3, vt2,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            // The side strip draws its outer side edge and its edge along the panel end (p13→p17);
            // its front and back edges stay hidden.
            mesh.AddFace(vt9, vt10, vt8, vt7,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine);
            // The filler between EdgePlate and PlateA depth has all edges hidden.
            mesh.AddFace(vt5, vt6, vt10, vt9,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            // The fan pivots on the corner itself. Each pair of consecutive division points forms
            // a triangle with tgv, and only the chord on the arc is drawn, so the outline appears
            // as the arc. With fewer than two division points no fan is added.
            Math.Arc arc = new Math.Arc();
            var po1 = LeftBottomPoint;
            arc.Radius = PlateB;
            arc.StartAngle = 180;
            arc.SweepAngle = 90;
            arc.Center = po1;
            arc.Normal = YVector;
            arc.Vector = Vector;
            tgp = arc.Divide();
            pt = (PointF)po1;
            Math.PolygonMesh.Vertex tgv = mesh.AddVertex(pt, true);
            if (tgp.Count > 1)
            {
                for (ix = 1; ix < tgp.Count; ix++)
                {
                    pt = (PointF)tgp[ix - 1];
                    vt1 = mesh.AddVertex(pt, true);
                    pt = (PointF)tgp[ix];
                    vt2 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt1, vt2, tgv, null,
                        Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Mirror of the left version for a square right end: the strips and fan are built PlateB
        /// to the right of the right bottom corner, and the fan covers 270 to 360 degrees.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_RightEdgeBasePlate()
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            PointF pt;
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4, vt5;
            Math.PolygonMesh.Vertex vt6, vt7, vt8, vt9, vt10;
            PointArray tgp;
            int ix;
            var vert = -Normal * PlateA;
            var p1 = LeftBottomPoint + vert;
            vert = Normal * PlateB;
            var p3 = LeftBottomPoint + vert;
            vert = Normal * PlateB;
            var p5 = RightBottomPoint + vert;
            vert = -Normal * PlateA;
            var p7 = RightBottomPoint + vert;
            var hol = Vector * PlateB;
            var p9 = p7 + hol;
            hol = Vector * PlateB;
            var p11 = p5 + hol;
            var p13 = RightBottomPoint;
            hol = Vector * PlateB;
            var p15 = p13 + hol;
            vert = -Normal * EdgePlate;
            var p17 = RightBottomPoint + vert;
            hol = Vector * PlateB;
            var p19 = p17 + hol;
            pt = (PointF)p1;
            vt6 = mesh.AddVertex(pt, true);
            pt = (PointF)p3;
            vt5 = mesh.AddVertex(pt, true);
            pt = (PointF)p5;
            vt4 = mesh.AddVertex(pt, true);
            pt = (PointF)p7;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)p9;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)p11;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)p13;
            vt7 = mesh.AddVertex(pt, true);
            pt = (PointF)p15;
            vt8 = mesh.AddVertex(pt, true);
            pt = (PointF)p17;
            vt9 = mesh.AddVertex(pt, true);
            pt = (PointF)p19;
            vt10 = mesh.AddVertex(pt, true);
            mesh.AddFace(vt6, vt5, vt4, vt3,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            mesh.AddFace(vt7, vt8, vt10, vt9,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine);
            mesh.AddFace(vt9, vt10, vt2, vt3,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            Math.Arc arc = new Math.Arc();
            var po1 = RightBottomPoint;
            arc.Radius = PlateB;
            arc.StartAngle = 270;
            arc.SweepAngle = 90;
            arc.Center = po1;
            arc.Normal = YVector;
            arc.Vector = Vector;
            tgp = arc.Divide();
            pt = (PointF)po1;
            Math.PolygonMesh.Vertex tgv = mesh.AddVertex(pt, true);
            if (tgp.Count > 1)
            {
                for (ix = 1; ix < tgp.Count; ix++)
                {
                    pt = (PointF)tgp[ix - 1];
                    vt1 = mesh.AddVertex(pt, true);
                    pt = (PointF)tgp[ix];
                    vt2 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt1, vt2, tgv, null,
                        Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Base plate for a rounded left end, with its rectangle starting Radius right of the left
        /// end. When Radius is below PlateA, a straight band fills the column left of it from
        /// Radius deep to PlateA deep. A fan over an arc of radius PlateB + Radius around the
        /// rounding centre closes the rounded part.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_LeftRBasePlate()
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            PointF pt;
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4, vt5;
            int ix;
            PointArray tgp;
            var hol = Vector * Radius;
            var vert = -Normal * PlateA;
            var p1 = LeftBottomPoint + vert + hol;
            hol = Vector * Radius;
            vert = Normal * PlateB;
            var p3 = LeftBottomPoint + vert + hol;

            vert = Normal * PlateB;
            var p5 = RightBottomPoint + vert;
            vert = -Normal * PlateA;
            var p7 = RightBottomPoint + vert;
            pt = (PointF)p1;
            vt4 = mesh.AddVertex(pt, true);
            pt = (PointF)p3;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)p5;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)p7;
            vt1 = mesh.AddVertex(pt, true);
            mesh.AddFace(vt4, vt3, vt2, vt1,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            // The band is added only for Radius < PlateA. When Radius equals PlateA, neither this
            // band nor the extra triangles below are built, which leaves the rectangle and the
            // centred fan.
            if (Radius < PlateA)
            {
                // With a flat vertical plate (Radius < EdgePlate) the band is split at EdgePlate
                // depth, and only its outer edge between Radius and EdgePlate deep is drawn.
                // Without the plate, a single hidden quad spans Radius to PlateA.
                if (Radius < EdgePlate)
                {
                    // p1 is already Radius right of the end, so stepping Radius + PlateB back to
                    // the left reaches the column PlateB outside the end at PlateA depth.
                    hol = -Vector * (PlateB + Radius);
                    var po1 = p1 + hol;
                    var po2 = PlateA - Radius;
                    var vt = Normal * po2;
                    var ppoint = po1 + vt;
                    var poim = PlateA - Radius;
                    vt = Normal * poim;
                    var p27 = p1 + vt;
                    var poind = PlateA - EdgePlate;
                    vt = Normal * poind;
                    var p21 = po1 + vt;
                    var pop2 = PlateA - EdgePlate;
                    vt = Normal * pop2;
                    var p25 = p1 + vt;
                    pt = (PointF)p1;
                    var vt21 = mesh.AddVertex(pt, true);
                    pt = (PointF)po1;
                    var vt23 = mesh.AddVertex(pt, true);
                    pt = (PointF)ppoint;
                    var vt24 = mesh.AddVertex(pt, true);
                    pt = (PointF)p27;
                    var vt22 = mesh.AddVertex(pt, true);
                    pt = (PointF)p21;
                    var vt31 = mesh.AddVertex(pt, true);
                    pt = (PointF)p25;
                    var vt25 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt24, vt22, vt25, vt31,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine);
                    mesh.AddFace(vt21, vt23, vt31, vt25,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
                else
                {
                    hol = -Vector * (PlateB + Radius);
                    var p10 = p1 + hol;
                    vert = Normal * (PlateA - Radius);
                    var p11 = p10 + vert;
                    vert = Normal * (PlateA - Radius);
                    var p13 = p1 + vert;
                    pt = (PointF)p1;
                    var vt21 = mesh.AddVertex(pt, true);
                    pt = (PointF)p10;
                    var vt22 = mesh.AddVertex(pt, true);
                    pt = (PointF)p11;
                    var vt23 = mesh.AddVertex(pt, true);
                    pt = (PointF)p13;
                    var vt24 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt21, vt22, vt23, vt24,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
            }
            // The rounding centre p9 lies Radius right of and Radius behind the left bottom
            // corner, and the arc around it of radius PlateB + Radius is the plate's outline at
            // the rounded end.
            var po = -Normal * Radius;
            hol = Vector * Radius;
            var p9 = LeftBottomPoint + hol + po;
            var arc = new Math.Arc();
            arc.Radius = PlateB + Radius;
            arc.StartAngle = 180;
            arc.SweepAngle = 90;
            arc.Center = p9;
            arc.Normal = YVector;
            arc.Vector = Vector;
            tgp = arc.Divide();
            // When Radius exceeds PlateA, the rounding centre lies behind the plate's back edge.
            // The fan then pivots on p17 (PlateA right of and PlateA behind the corner), and two
            // triangles fill the remaining pieces.
            if (Radius > PlateA)
            {
                vert = -Normal * PlateA;
                hol = Vector * PlateA;
                var p17 = LeftBottomPoint + hol + vert;
                vert = -Normal * PlateA;
                hol = Vector * Radius;
                var p19 = LeftBottomPoint + hol + vert;
                vert = Normal * PlateB;
                hol = Vector * Radius;
                var p21 = LeftBottomPoint + hol + vert;
                vert = -Normal * Radius;
                hol = Vector * PlateA;
                var p23 = LeftBottomPoint + hol + vert;
                po = -Normal * Radius;
                hol = -Vector * PlateB;
                var p25 = LeftBottomPoint + hol + po;
                pt = (PointF)p17;
                vt1 = mesh.AddVertex(pt, true);
                pt = (PointF)p19;
                vt2 = mesh.AddVertex(pt, true);
                pt = (PointF)p21;
                vt4 = mesh.AddVertex(pt, true);
                pt = (PointF)p23;
                vt5 = mesh.AddVertex(pt, true);
                pt = (PointF)p25;
                vt3 = mesh.AddVertex(pt, true);
                mesh.AddFace(vt4, vt2, vt1, null,
                    Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                mesh.AddFace(vt1, vt5, vt3, null,
                    Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                if (tgp.Count > 1)
                {
                    for (ix = 1; ix < tgp.Count; ix++)
                    {
                        pt = (PointF)tgp[ix - 1];
                        vt2 = mesh.AddVertex(pt, true);
                        pt = (PointF)tgp[ix];
                        vt3 = mesh.AddVertex(pt, true);
                        mesh.AddFace(vt2, vt3, vt1, null,
                            Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                    }
                }
            }
            else
            {
                // Otherwise every fan triangle shares the rounding centre p9.
                pt = (PointF)p9;
                vt1 = mesh.AddVertex(pt, true);
                if (tgp.Count > 1)
                {
                    for (ix = 1; ix < tgp.Count; ix++)
                    {
                        pt = (PointF)tgp[ix - 1];
                        vt2 = mesh.AddVertex(pt, true);
                        pt = (PointF)tgp[ix];
                        vt3 = mesh.AddVertex(pt, true);
                        mesh.AddFace(vt2, vt3, vt1, null,
                            Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                    }
                }
            }
            return mesh;
        }

        /// <summary>
        /// Mirror of CreatePolyMesh_LeftRBasePlate for a rounded right end. The rectangle stops
        /// Radius short of the right end, the band and fan are built to its right, and the arc runs
        /// 270 to 360 around the right rounding centre.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_RightRBasePlate()
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            PointF pt;
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4, vt5;
            PointArray tgp;
            int ix;
            var vert = -Normal * PlateA;
            var p1 = LeftBottomPoint + vert;
            vert = Normal * PlateB;
            var p3 = LeftBottomPoint + vert;
            var hol = -Vector * Radius;
            vert = Normal * PlateB;
            var p5 = RightBottomPoint + vert + hol;
            vert = -Normal * PlateA;
            var po = -Vector * Radius;
            var p7 = RightBottomPoint + vert + po;
            pt = (PointF)p1;
            vt4 = mesh.AddVertex(pt, true);
            pt = (PointF)p3;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)p5;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)p7;
            vt1 = mesh.AddVertex(pt, true);
            mesh.AddFace(vt4, vt3, vt2, vt1,
                Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
            if (Radius < PlateA)
            {
                if (Radius < EdgePlate)
                {
                    hol = Vector * (PlateB + Radius);
                    var p9 = p7 + hol;
                    vert = Normal * (PlateA - Radius);
                    var p11 = p9 + vert;
                    vert = Normal * (PlateA - Radius);
                    var p13 = p7 + vert;
                    vert = Normal * (PlateA - EdgePlate);
                    var p15 = p9 + vert;
                    vert = Normal * (PlateA - EdgePlate);
                    var p19 = p7 + vert;
                    pt = (PointF)p7;
                    var vt21 = mesh.AddVertex(pt, true);
                    pt = (PointF)p9;
                    var vt22 = mesh.AddVertex(pt, true);
                    pt = (PointF)p11;
                    var vt23 = mesh.AddVertex(pt, true);
                    pt = (PointF)p13;
                    var vt24 = mesh.AddVertex(pt, true);
                    pt = (PointF)p15;
                    var vt25 = mesh.AddVertex(pt, true);
                    pt = (PointF)p19;
                    var vt26 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt26, vt24, vt23, vt25,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide);
                    mesh.AddFace(vt21, vt26, vt25, vt22,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
                else
                {
                    hol = Vector * (PlateB + Radius);
                    var p9 = p7 + hol;
                    vert = Normal * (PlateA - Radius);
                    var p11 = p9 + vert;
                    vert = Normal * (PlateA - Radius);
                    var p13 = p7 + vert;
                    pt = (PointF)p7;
                    var vt21 = mesh.AddVertex(pt, true);
                    pt = (PointF)p9;
                    var vt22 = mesh.AddVertex(pt, true);
                    pt = (PointF)p11;
                    var vt23 = mesh.AddVertex(pt, true);
                    pt = (PointF)p13;
                    var vt24 = mesh.AddVertex(pt, true);
                    mesh.AddFace(vt21, vt24, vt23, vt22,
                        Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                }
            }
            var arc = new Math.Arc();
            po = -Normal * Radius;
            hol = -Vector * Radius;
            var p17 = RightBottomPoint + hol + po;
            arc.Radius = PlateB + Radius;
            arc.StartAngle = 270;
            arc.SweepAngle = 90;
            arc.Center = p17;
            arc.Normal = YVector;
            arc.Vector = Vector;
            tgp = arc.Divide();
            if (Radius > PlateA)
            {
                var vim = -Normal * PlateA;
                vert = -Vector * PlateA;
                var p27 = RightBottomPoint + vert + vim;
                var vpy = -Normal * PlateA;
                vert = -Vector * Radius;
                var p25 = RightBottomPoint + vert + vpy;
                var vjy = Normal * PlateB;
                vert = -Vector * Radius;
                var p23 = RightBottomPoint + vert + vjy;
                var vab = -Normal * Radius;
                vert = -Vector * PlateA;
                var p35 = RightBottomPoint + vert + vab;
                var vao = -Normal * Radius;
                vert = Vector * PlateB;
                var p30 = RightBottomPoint + vert + vao;
                pt = (PointF)p27;
                vt4 = mesh.AddVertex(pt, true);
                pt = (PointF)p25;
                vt5 = mesh.AddVertex(pt, true);
                pt = (PointF)p23;
                vt2 = mesh.AddVertex(pt, true);
                pt = (PointF)p35;
                vt1 = mesh.AddVertex(pt, true);
                pt = (PointF)p30;
                vt3 = mesh.AddVertex(pt, true);
                mesh.AddFace(vt4, vt5, vt2, null,
                    Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                mesh.AddFace(vt3, vt1, vt4, null,
                    Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                tgp = arc.Divide();
                if (tgp.Count > 1)
                {
                    for (ix = 1; ix < tgp.Count; ix++)
                    {
                        pt = (PointF)tgp[ix - 1];
                        vt2 = mesh.AddVertex(pt, true);
                        pt = (PointF)tgp[ix];
                        vt1 = mesh.AddVertex(pt, true);
                        mesh.AddFace(vt2, vt1, vt4, null,
                            Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                    }
                }
            }
            else
            {
                pt = (PointF)p17;
                vt3 = mesh.AddVertex(pt, true);
                if (tgp.Count > 1)
                {
                    for (ix = 1; ix < tgp.Count; ix++)
                    {
                        pt = (PointF)tgp[ix - 1];
                        vt2 = mesh.AddVertex(pt, true);
                        pt = (PointF)tgp[ix];
                        vt1 = mesh.AddVertex(pt, true);
                        mesh.AddFace(vt2, vt1, vt3, null,
                            Math.Mesh.FaceEdgeFlags.CrossLine, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide, Math.Mesh.FaceEdgeFlags.Hide);
                    }
                }
            }
            return mesh;
        }

        /// <summary>
        /// Returns the flat plate for the current end type. Rounded ends get one only while Radius
        /// &lt; EdgePlate, because that plate starts Radius deep, where the rounding ends, and
        /// stops EdgePlate deep; with Radius 100 or more nothing would remain of the 100-deep
        /// plate.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_VerticalPlate(bool cg)
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            if (EdgeType == EdgeTypeFlag.LeftR)
            {
                if (Radius < EdgePlate)
                {
                    mesh.Add(CreatePolyMesh_LeftRVerticalPlate(cg));
                }
            }
            if (EdgeType == EdgeTypeFlag.RightR)
            {
                if (Radius < EdgePlate)
                {
                    mesh.Add(CreatePolyMesh_RightRVerticalPlate(cg));
                }
            }
            if (EdgeType == EdgeTypeFlag.LeftEdge)
            {
                mesh.Add(CreatePolyMesh_LeftEdgeVerticalPlate(cg));
            }
            if (EdgeType == EdgeTypeFlag.RightEdge)
            {
                mesh.Add(CreatePolyMesh_RightEdgeVerticalPlate(cg));
            }
            return mesh;
        }

        /// <summary>
        /// Flat plate behind a square left end, going from the end's corners straight back
        /// EdgePlate along -Normal. Its top back corner is lowered by SlopeFront × EdgePlate to
        /// follow a front or back slope; the top front corner already carries the side slope
        /// through LeftTopPoint.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_LeftEdgeVerticalPlate(bool cg)
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4;
            PointF pt;
            // 山折りの稜線作図フラグ
            Math.Mesh.FaceEdgeFlags q1, q2;
            q1 = Math.Mesh.FaceEdgeFlags.Hide;
            q2 = Math.Mesh.FaceEdgeFlags.Hide;
            if (!cg)
            {
                q1 = TopRidge ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
                q2 = BasePlate ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
            }
            var ira = LeftBottomPoint;
            var del = LeftTopPoint;
            var vert = -Normal * EdgePlate;
            var sad = LeftBottomPoint + vert;
            vert = -Normal * EdgePlate;
            var reu = LeftTopPoint + vert;
            var hol = -YVector * (SlopeFront * EdgePlate);
            reu += hol;

            pt = (PointF)ira;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)del;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)sad;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)reu;
            vt4 = mesh.AddVertex(pt, true);
            // The fold with the panel (ira→del) is always drawn; the top uses q1, the bottom q2,
            // and the back edge stays hidden.
            mesh.AddFace(vt1, vt2, vt4, vt3,
                Math.Mesh.FaceEdgeFlags.CrossLine, q1, Math.Mesh.FaceEdgeFlags.Hide, q2);
            return mesh;
        }

        private Math.PolygonMesh CreatePolyMesh_RightEdgeVerticalPlate(bool cg)
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4;
            PointF pt;
            // 山折りの稜線作図フラグ
            Math.Mesh.FaceEdgeFlags q1, q2;
            q1 = Math.Mesh.FaceEdgeFlags.Hide;
            q2 = Math.Mesh.FaceEdgeFlags.Hide;
            if (!cg)
            {
                q1 = TopRidge ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
                q2 = BasePlate ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
            }
            var ira = RightBottomPoint;
            var del = RightTopPoint;
            var vert = -Normal * EdgePlate;
            var sad = RightBottomPoint + vert;
            vert = -Normal * EdgePlate;
            var reu = RightTopPoint + vert;
            var hol = -YVector * (SlopeFront * EdgePlate);
            reu += hol;

            pt = (PointF)ira;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)del;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)sad;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)reu;
            vt4 = mesh.AddVertex(pt, true);
            // The vertex order is reversed relative to the left plate, so the flag positions are
            // permuted to keep the fold drawn, q2 on the bottom and q1 on the top.
            mesh.AddFace(vt2, vt1, vt3, vt4,
                Math.Mesh.FaceEdgeFlags.CrossLine, q2, Math.Mesh.FaceEdgeFlags.Hide, q1);
            return mesh;
        }

        /// <summary>
        /// Flat plate after a rounded left end, from Radius deep, where the rounding meets the end,
        /// to EdgePlate deep. Both top corners are lowered by SlopeFront times their depth, so with
        /// Front 1/10 and Radius 30 they drop 3 and 10.
        /// </summary>
        private Math.PolygonMesh CreatePolyMesh_LeftRVerticalPlate(bool cg)
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4;
            PointF pt;
            // 山折りの稜線作図フラグ
            Math.Mesh.FaceEdgeFlags q1, q2;
            q1 = Math.Mesh.FaceEdgeFlags.Hide;
            q2 = Math.Mesh.FaceEdgeFlags.Hide;
            if (!cg)
            {
                q1 = TopRidge ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
                q2 = BasePlate ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
            }
            var vert = -Normal * Radius;
            var ira = LeftBottomPoint + vert;
            vert = -Normal * Radius;
            var del = LeftTopPoint + vert;
            vert = -Normal * EdgePlate;
            var sad = LeftBottomPoint + vert;
            vert = -Normal * EdgePlate;
            var reu = LeftTopPoint + vert;
            var hol = -YVector * (SlopeFront * Radius);
            del += hol;
            hol = -YVector * (SlopeFront * EdgePlate);
            reu += hol;

            pt = (PointF)ira;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)del;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)sad;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)reu;
            vt4 = mesh.AddVertex(pt, true);
            // The edge at Radius depth joins the rounded surface without a fold, so it is hidden
            // here, unlike the fold of the square-end plates.
            mesh.AddFace(vt1, vt2, vt4, vt3,
                Math.Mesh.FaceEdgeFlags.Hide, q1, Math.Mesh.FaceEdgeFlags.Hide, q2);
            return mesh;
        }

        private Math.PolygonMesh CreatePolyMesh_RightRVerticalPlate(bool cg)
        {
            Math.PolygonMesh mesh = new Math.PolygonMesh();
            Math.PolygonMesh.Vertex vt1, vt2, vt3, vt4;
            PointF pt;

            // 山折りの稜線作図フラグ
            Math.Mesh.FaceEdgeFlags q1, q2;
            q1 = Math.Mesh.FaceEdgeFlags.Hide;
            q2 = Math.Mesh.FaceEdgeFlags.Hide;
            if (!cg)
            {
                q1 = TopRidge ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
                q2 = BasePlate ? Math.Mesh.FaceEdgeFlags.CrossLine : Math.Mesh.FaceEdgeFlags.Hide;
            }
            var vert = -Normal * Radius;
            var ira = RightBottomPoint + vert;
            vert = -Normal * Radius;
            var del = RightTopPoint + vert;
            vert = -Normal * EdgePlate;
            var sad = RightBottomPoint + vert;
            vert = -Normal * EdgePlate;
            var reu = RightTopPoint + vert;
            var hol = -YVector * (SlopeFront * Radius);
            del += hol;
            hol = -YVector * (SlopeFront * EdgePlate);
            reu += hol;

            pt = (PointF)ira;
            vt1 = mesh.AddVertex(pt, true);
            pt = (PointF)del;
            vt2 = mesh.AddVertex(pt, true);
            pt = (PointF)sad;
            vt3 = mesh.AddVertex(pt, true);
            pt = (PointF)reu;
            vt4 = mesh.AddVertex(pt, true);
            mesh.AddFace(vt2, vt1, vt3, vt4,
                Math.Mesh.FaceEdgeFlags.Hide, q2, Math.Mesh.FaceEdgeFlags.Hide, q1);
            return mesh;
        }

        /// <summary>
        /// Right outer arc of the side groove, in the horizontal plane through point. The arcs are
        /// laid out on the +Normal side, and SideGrooveComponentTop and SideGrooveComponentBottom
        /// turn their depths into offsets toward -Normal. With the 70 sweep, this arc spans 90 to
        /// 160 and the left one 20 to 90, so the pair is symmetric about 90.
        /// </summary>
        private Math.Arc GetArcSideR(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (SideGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = Normal * W1SideRadius;
                        double halfMaxWidth = W1MaxWidth * 0.5;
                        double centerOffset = W1SideArc + halfMaxWidth;
                        var hol = Vector * centerOffset;
                        var point2 = point + hol + vert;

                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = Normal * V3SideRadius;
                        double halfWidth = V3Width * 0.5;
                        var hol = Vector * halfWidth;
                        var point2 = point + hol + vert;

                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Right half of the groove's centre curve, spanning 270 to 340; GetArcSideCL spans 200 to
        /// 270, so the two meet at 270. For V3 both share one centre on the groove axis, and for W1
        /// each is offset 39.36 to its side.
        /// </summary>
        private Math.Arc GetArcSideCR(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (SideGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var centerHeight = W1Height - W1CenterRadius;
                        var vert = Normal * centerHeight;
                        double halfMinWidth = W1MinWidth * 0.5;
                        double centerOffset = halfMinWidth - W1CenterArc;
                        var hol = Vector * centerOffset;
                        var point2 = point + hol + vert;

                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var centerHeight = V3Height - V3CenterRadius;
                        var vert = Normal * centerHeight;
                        var point2 = point + vert;

                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Left outer arc, the mirror of GetArcSideR: its centre lies on the -Vector side and it
        /// spans 20 to 90.
        /// </summary>
        private Math.Arc GetArcSideL(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (SideGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = Normal * W1SideRadius;
                        double halfMaxWidth = W1MaxWidth * 0.5;
                        var hol = -Vector * (W1SideArc + halfMaxWidth);
                        var point2 = point + hol + vert;

                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = Normal * V3SideRadius;
                        double halfWidth = V3Width * 0.5;
                        var hol = -Vector * halfWidth;
                        var point2 = point + hol + vert;

                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Left centre arc spanning 200 to 270, the mirror of GetArcSideCR.
        /// </summary>
        private Math.Arc GetArcSideCL(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (SideGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var centerHeight = W1Height - W1CenterRadius;
                        var vert = Normal * centerHeight;
                        double halfMinWidth = W1MinWidth * 0.5;
                        var hol = -Vector * (halfMinWidth - W1CenterArc);
                        var point2 = point + hol + vert;

                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var centerHeight = V3Height - V3CenterRadius;
                        var vert = Normal * centerHeight;
                        var point2 = point + vert;

                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Top-groove counterpart of GetArcSideR, with the same radii and angles. The profile hangs
        /// down from point along -YVector in the plane with normal Normal, and the centre is
        /// shifted GrooveOffset along Vector so the groove is centred on OffsetTopPoint.
        /// </summary>
        private Math.Arc GetArcTopR(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (TopGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = -YVector * W1SideRadius;
                        double halfMaxWidth = W1MaxWidth * 0.5;
                        double centerOffset = W1SideArc + halfMaxWidth;
                        var hol = Vector * centerOffset;
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 + (hol + vert);

                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = -YVector * V3SideRadius;
                        double halfWidth = V3Width * 0.5;
                        var hol = Vector * halfWidth;
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Right centre arc of the top groove: for V3 it sits on the offset axis, and for W1 it
        /// sits 39.36 to the right of it.
        /// </summary>
        private Math.Arc GetArcTopCR(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (TopGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = -YVector * (W1Height - W1CenterRadius);
                        double halfMinWidth = W1MinWidth * 0.5;
                        var hol = Vector * (halfMinWidth - W1CenterArc);
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = -YVector * (V3Height - V3CenterRadius);
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 + vert;

                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        private Math.Arc GetArcTopCL(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (TopGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = -YVector * (W1Height - W1CenterRadius);
                        double halfMinWidth = W1MinWidth * 0.5;
                        double centerOffset = halfMinWidth - W1CenterArc;
                        var hol = Vector * centerOffset;
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 - hol + vert;

                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = -YVector * (V3Height - V3CenterRadius);
                        var hol = Vector * GrooveOffset;
                        var point2 = point + hol + vert;

                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        private Math.Arc GetArcTopL(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (TopGrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        var vert = -YVector * W1SideRadius;
                        double halfMaxWidth = W1MaxWidth * 0.5;
                        var hol = Vector * (W1SideArc + halfMaxWidth);
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 - hol + vert;

                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = W1Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
                case GrooveTypeFlag.V3:
                    {
                        var vert = -YVector * V3SideRadius;
                        double halfWidth = V3Width * 0.5;
                        var hol = Vector * halfWidth;
                        var hol1 = Vector * GrooveOffset;
                        var point2 = point + hol1 - hol + vert;

                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = V3Angle;
                        arc.Center = point2;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Quarter arc (0 to 90) of the rounded right end, used for mesh slicing and by
        /// EdgeComponentTop and EdgeComponentBottom. Its centre is Radius inside the right end and
        /// Radius along +Normal, the mirrored side; GetArcEdgeRDraw places the drawn arc at
        /// -Normal. Any other EdgeType returns a default arc.
        /// </summary>
        private Math.Arc GetArcEdgeR(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (EdgeType)
            {
                case EdgeTypeFlag.RightR:
                    {
                        var vert = Normal * Radius;
                        var hol = -Vector * Radius;
                        var hol1 = Vector * RightWidth;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = Radius;
                        arc.StartAngle = 0;
                        arc.SweepAngle = 90;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Left counterpart spanning 90 to 180, centred Radius right of the left end and Radius
        /// along +Normal.
        /// </summary>
        private Math.Arc GetArcEdgeL(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (EdgeType)
            {
                case EdgeTypeFlag.LeftR:
                    {
                        var vert = Normal * Radius;
                        var hol = Vector * Radius;
                        var hol1 = -Vector * LeftWidth;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = Radius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = 90;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Returns how far a top slice point must move along Normal to lie on the side groove
        /// profile. It measures the point's lateral distance from the groove axis and finds the
        /// profile segment by comparing that distance with the arc end points' distances. It then
        /// reads the depth there: the full depth on the floor, the arc's depth where a plane
        /// perpendicular to Vector through the point cuts an arc, or a linear blend on the straight
        /// flank.
        /// </summary>
        private Math.Point SideGrooveComponentTop(Math.Point point)
        {
            Math.Point res = new Math.Point();
            double height = (SideGrooveType == GrooveTypeFlag.V3) ? V3Height : W1Height;
            // The axis runs from TopPoint toward -Normal, so for points on the top line the
            // distance from it is their lateral offset along Vector.
            var depth = -Normal * height;
            Math.Line axis = new Math.Line(TopPoint, TopPoint + depth);
            Math.Arc arcR = GetArcSideR(TopPoint);
            Math.Arc arcCR = GetArcSideCR(TopPoint);
            Math.Arc arcL = GetArcSideL(TopPoint);
            Math.Arc arcCL = GetArcSideCL(TopPoint);
            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = Vector;
            Math.Point down = -Normal;
            double dist = axis.Distance(point);
            // A positive difference means the point lies on the -Vector side, which uses the left
            // arcs CL then L. The else branch uses CR then R with S and E swapped, because the
            // right arcs run the other way.
            if ((TopPoint.ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector)) > 0)
            {
                if (dist < axis.Distance(arcCL.E))
                {
                    // Inside the end of the centre arc the point is on the groove floor, which is
                    // the full profile depth toward -Normal.
                    res = -Normal * height;
                }
                else if (dist <= axis.Distance(arcCL.S))
                {
                    PointArray cross = arcCL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        // The arcs lie on the +Normal side, so taking the difference along down
                        // (-Normal) and multiplying by Normal turns a depth d into an offset of
                        // -Normal × d, matching the floor case. A cut 50 along Normal from the
                        // point returns Normal × -50.
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
                else if (dist <= axis.Distance(arcL.S))
                {
                    // Between the end of the centre arc and the start of the outer arc the profile
                    // is straight. rate runs from 0 at arcCL.S to 1 at arcL.S and the depth blends
                    // linearly, so halfway between them the depth is the mean of the two end
                    // depths.
                    double rate = (dist - axis.Distance(arcCL.S)) / (axis.Distance(arcL.S) - axis.Distance(arcCL.S));
                    double outer = arcL.S.ComponentsOfVector(down);
                    double value = (arcCL.S.ComponentsOfVector(down) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(down);
                    res = Normal * value;
                }
                else if (dist <= axis.Distance(arcL.E))
                {
                    // Beyond arcL.E, or when GetCrossPoint finds no intersection, res keeps the
                    // value it got from new Math.Point().
                    PointArray cross = arcL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            else
            {
                if (dist <= axis.Distance(arcCR.S))
                {
                    res = -Normal * height;
                }
                else if (dist <= axis.Distance(arcCR.E))
                {
                    PointArray cross = arcCR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
                else if (dist <= axis.Distance(arcR.E))
                {
                    double rate = (dist - axis.Distance(arcCR.E)) / (axis.Distance(arcR.E) - axis.Distance(arcCR.E));
                    double outer = arcR.E.ComponentsOfVector(down);
                    double value = (arcCR.E.ComponentsOfVector(down) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(down);
                    res = Normal * value;
                }
                else if (dist <= axis.Distance(arcR.S))
                {
                    PointArray cross = arcR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Same profile lookup as SideGrooveComponentTop, but the axis and arcs are built from
        /// BasePoint, so bottom slice points land on the groove at the bottom edge. The side test
        /// still uses TopPoint, which gives the same split: YVector is a cross product with Vector,
        /// so TopPoint and BasePoint have equal components along Vector.
        /// </summary>
        private Math.Point SideGrooveComponentBottom(Math.Point point)
        {
            Math.Point res = new Math.Point();
            double height = (SideGrooveType == GrooveTypeFlag.V3) ? V3Height : W1Height;
            var depth = -Normal * height;
            Math.Line axis = new Math.Line(BasePoint, BasePoint + depth);
            Math.Arc arcR = GetArcSideR(BasePoint);
            Math.Arc arcCR = GetArcSideCR(BasePoint);
            Math.Arc arcL = GetArcSideL(BasePoint);
            Math.Arc arcCL = GetArcSideCL(BasePoint);
            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = Vector;
            Math.Point down = -Normal;
            double dist = axis.Distance(point);
            if ((TopPoint.ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector)) > 0)
            {
                if (dist <= axis.Distance(arcCL.E))
                {
                    res = -Normal * height;
                }
                else if (dist <= axis.Distance(arcCL.S))
                {
                    PointArray cross = arcCL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
                else if (dist <= axis.Distance(arcL.S))
                {
                    double rate = (dist - axis.Distance(arcCL.S)) / (axis.Distance(arcL.S) - axis.Distance(arcCL.S));
                    double outer = arcL.S.ComponentsOfVector(down);
                    double value = (arcCL.S.ComponentsOfVector(down) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(down);
                    res = Normal * value;
                }
                else if (dist <= axis.Distance(arcL.E))
                {
                    PointArray cross = arcL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            else
            {
                if (dist <= axis.Distance(arcCR.S))
                {
                    res = -Normal * height;
                }
                else if (dist <= axis.Distance(arcCR.E))
                {
                    PointArray cross = arcCR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
                else if (dist <= axis.Distance(arcR.E))
                {
                    double rate = (dist - axis.Distance(arcCR.E)) / (axis.Distance(arcR.E) - axis.Distance(arcCR.E));
                    double outer = arcR.E.ComponentsOfVector(down);
                    double value = (arcCR.E.ComponentsOfVector(down) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(down);
                    res = Normal * value;
                }
                else if (dist <= axis.Distance(arcR.S))
                {
                    PointArray cross = arcR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Offset along YVector that makes the top edge follow the top groove. It mirrors
        /// SideGrooveComponentTop with up = YVector instead of down, the axis at GrooveOffset and
        /// the floor at -YVector × height. The arcs hang below point, so the difference along up is
        /// negative inside the groove and the result lowers the corner.
        /// </summary>
        private Math.Point TopGrooveComponentTop(Math.Point point)
        {
            Math.Point res = new Math.Point();
            double height = (TopGrooveType == GrooveTypeFlag.V3) ? V3Height : W1Height;
            Math.Line axis = new Math.Line(OffsetTopPoint, OffsetBasePoint);
            Math.Arc arcR = GetArcTopR(TopPoint);
            Math.Arc arcCR = GetArcTopCR(TopPoint);
            Math.Arc arcL = GetArcTopL(TopPoint);
            Math.Arc arcCL = GetArcTopCL(TopPoint);
            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = Vector;
            Math.Point up = YVector;
            double dist = axis.Distance(point);
            // The side is decided against OffsetTopPoint, so a nonzero GrooveOffset moves the
            // split between the left and right arcs along with the groove.
            if ((OffsetTopPoint.ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector)) > 0)
            {
                if (dist < axis.Distance(arcCL.E))
                {
                    res = -YVector * height;
                }
                else if (dist <= axis.Distance(arcCL.S))
                {
                    PointArray cross = arcCL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(up) - point.ComponentsOfVector(up);
                        res = YVector * value;
                    }
                }
                else if (dist < axis.Distance(arcL.S))
                {
                    double rate = (dist - axis.Distance(arcCL.S)) / (axis.Distance(arcL.S) - axis.Distance(arcCL.S));
                    double outer = arcL.S.ComponentsOfVector(up);
                    double value = (arcCL.S.ComponentsOfVector(up) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(up);
                    res = YVector * value;
                }
                else if (dist <= axis.Distance(arcL.E))
                {
                    PointArray cross = arcL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(up) - point.ComponentsOfVector(up);
                        res = YVector * value;
                    }
                }
            }
            else
            {
                if (dist < axis.Distance(arcCR.S))
                {
                    res = -YVector * height;
                }
                else if (dist <= axis.Distance(arcCR.E))
                {
                    PointArray cross = arcCR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(up) - point.ComponentsOfVector(up);
                        res = YVector * value;
                    }
                }
                else if (dist <= axis.Distance(arcR.E))
                {
                    double rate = (dist - axis.Distance(arcCR.E)) / (axis.Distance(arcR.E) - axis.Distance(arcCR.E));
                    double outer = arcR.E.ComponentsOfVector(up);
                    double value = (arcCR.E.ComponentsOfVector(up) - outer) * (1 - rate) + outer;
                    value -= point.ComponentsOfVector(up);
                    res = YVector * value;
                }
                else if (dist <= axis.Distance(arcR.S))
                {
                    PointArray cross = arcR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(up) - point.ComponentsOfVector(up);
                        res = YVector * value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Offset along Normal that bends a top slice point near a rounded end onto the rounding.
        /// The exact end point of a rounded side returns -Normal × Radius directly. Other points
        /// within Radius of that end read the depth where a plane perpendicular to Vector cuts the
        /// edge arc, mirrored to -Normal like the groove helpers, and every other point keeps the
        /// default value.
        /// </summary>
        private Math.Point EdgeComponentTop(Math.Point point)
        {
            Math.Point res = new Math.Point();
            var depth = -Normal * W1Height;
            // Only the direction of this axis matters here: points on the top line project onto
            // its start, TopPoint, so its length does not change the lateral distance.
            Math.Line axis = new Math.Line(TopPoint, TopPoint + depth);
            Math.Arc arcR = GetArcEdgeR(TopPoint);
            Math.Arc arcL = GetArcEdgeL(TopPoint);
            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = Vector;
            // The end point is matched with IsNear instead of being cut by the plane, so that
            // corner gets the full Radius depth, which is where CreatePolyMesh_RightRVerticalPlate
            // and CreatePolyMesh_LeftRVerticalPlate start.
            if (EdgeTypeFlag.RightR == EdgeType)
            {
                if (PlaneRightTopPoint.IsNear(point))
                {
                    res = -Normal * Radius;
                    return res;
                }
            }
            if (EdgeTypeFlag.LeftR == EdgeType)
            {
                if (PlaneLeftTopPoint.IsNear(point))
                {
                    res = -Normal * Radius;
                    return res;
                }
            }
            Math.Point down = -Normal;
            if ((TopPoint.ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector)) > 0)
            {
                // Example: with LeftWidth 1000 and Radius 50, points more than 950 left of the
                // centre line are placed on the arc.
                if ((LeftWidth - Radius) < axis.Distance(point))
                {
                    PointArray cross = arcL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            else
            {
                if ((RightWidth - Radius) < axis.Distance(point))
                {
                    PointArray cross = arcR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Bottom-edge version of EdgeComponentTop: the arcs and axis start at BasePoint, and the
        /// exact-end check uses the bottom corners.
        /// </summary>
        private Math.Point EdgeComponentBottom(Math.Point point)
        {
            Math.Point res = new Math.Point();
            var depth = -Normal * W1Height;
            Math.Line axis = new Math.Line(BasePoint, BasePoint + depth);
            Math.Arc arcR = GetArcEdgeR(BasePoint);
            Math.Arc arcL = GetArcEdgeL(BasePoint);
            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = Vector;
            if (EdgeTypeFlag.RightR == EdgeType)
            {
                if (RightBottomPoint.IsNear(point))
                {
                    res = -Normal * Radius;
                    return res;
                }
            }
            if (EdgeTypeFlag.LeftR == EdgeType)
            {
                if (LeftBottomPoint.IsNear(point))
                {
                    res = -Normal * Radius;
                    return res;
                }
            }
            Math.Point down = -Normal;
            if ((TopPoint.ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector)) > 0)
            {
                if ((LeftWidth - Radius) < axis.Distance(point))
                {
                    PointArray cross = arcL.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            else
            {
                if ((RightWidth - Radius) < axis.Distance(point))
                {
                    PointArray cross = arcR.GetCrossPoint(plane);
                    if (cross.Count > 0)
                    {
                        double value = cross[0].ComponentsOfVector(down) - point.ComponentsOfVector(down);
                        res = Normal * value;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Offset along YVector for the side slope at a top slice point: points left of TopPoint
        /// move by -distance × Slope, and points right of it by +distance × Slope. With Right 1/10,
        /// a point 300 left of centre drops 30, matching LeftTopPoint's formula.
        /// </summary>
        private Math.Point SlopeComponent(Math.Point point)
        {
            Math.Point cs = new Math.Point();
            Math.Point res;
            if ((SlopeNum != 0) && (SlopeDen != 0))
            {
                switch (SlopeType)
                {
                    case SlopeTypeFlag.Left:
                    case SlopeTypeFlag.Right:
                        Math.Point point1;
                        Math.Point point2;
                        point2 = TopPoint;
                        // point.Distance is the full distance to TopPoint. It equals the lateral
                        // offset because every caller passes points lying on the level top line.
                        if (((point2.ComponentsOfVector(Vector)) - point.ComponentsOfVector(Vector)) > 0)
                        {
                            point2 = TopPoint;
                            cs = -YVector * ((point.Distance(point2)) * Slope);
                        }
                        else
                        {
                            point1 = TopPoint;
                            cs = YVector * ((point.Distance(point1)) * Slope);
                        }
                        break;
                    default:
                        res = cs;
                        return res;
                }
            }
            res = cs;
            return res;
        }

        /// <summary>
        /// Offset along YVector for a front or back slope. It adds up the side-groove and
        /// rounded-edge offsets at the point, takes their component along Normal (negative for
        /// points pushed back) and scales it by SlopeFront. With Front 1/10 and a groove floor 70
        /// deep, the corner drops 7. The top groove is not included in the sum.
        /// </summary>
        private Math.Point SlopeFrontComponent(Math.Point point)
        {
            Math.Point cs = new Math.Point();
            Math.Point res;
            if ((SlopeNum != 0) && (SlopeDen != 0))
            {
                double normalComponent;
                Math.Point point1;
                switch (SlopeType)
                {
                    case SlopeTypeFlag.Front:
                    case SlopeTypeFlag.Back:
                        {
                            var sum = new Math.Point();
                            if (SideGrooveType != GrooveTypeFlag.None)
                            {
                                point1 = SideGrooveComponentTop(point);
                                sum += point1;
                            }
                            EdgeTypeFlag edgeType;
                            edgeType = EdgeType;
                            if ((edgeType == EdgeTypeFlag.LeftR) || (edgeType == EdgeTypeFlag.RightR))
                            {
                                point1 = EdgeComponentTop(point);
                                sum += point1;
                            }
                            normalComponent = sum.ComponentsOfVector(Normal);
                            cs = YVector * (SlopeFront * normalComponent);
                        }
                        break;
                    default:
                        res = cs;
                        return res;
                }
            }
            res = cs;
            return res;
        }

        /// <summary>
        /// Adds the silhouette line of a rounded end: a vertical line on the rounding at an angle
        /// chosen from the view. The angle comes from a circle of radius Radius around BasePoint in
        /// the bottom plane, transformed to the surface. The line's foot is on the drawn edge arc
        /// at the bottom, and its top is the same arc point lifted by Height plus the slope
        /// offsets.
        /// </summary>
        private void ArcDrawItem(IAddDrawItem showItem, IAddDrawItem hideItem, IDrawingSurface drawingSurface)
        {
            double angle;
            Math.Circle circle = new Math.Circle();
            circle.Center = BasePoint;
            circle.Normal = YVector;
            circle.Vector = Vector;
            circle.Radius = Radius;
            // Without a surface the circle stays in model space. Explode2D uses this case: it
            // calls with an already transformed clone and null.
            if (drawingSurface != null)
            {
                Matrix mtx;
                mtx = drawingSurface.TransformMatrix;
                circle *= mtx;
                circle *= drawingSurface.TransformScale;
            }
            // angle is the position, on the transformed circle, of the point built from
            // circle.Normal.Vertical(), normalised to 0–360. It selects where on the quarter arc
            // the line is placed.
            var vertical = circle.Normal.Vertical() * circle.Radius + circle.Center;
            angle = circle.GetAngle(vertical);
            angle = Angle.Revise360(angle);
            Math.Point d = YVector * Height;
            if (EdgeType == EdgeTypeFlag.LeftR)
            {
                Math.Arc arc = GetArcEdgeLDraw(BasePoint);
                // For LeftR: near 0 or 180 the line goes at the arc start, and near 90 or 270 at
                // its end. Inside (0, 90) or (180, 270) it goes that many degrees along the arc
                // (less 180 for the second range), and other angles draw nothing.
                if (!Calc.IsNearValue(angle, 0.0) && !Calc.IsNearValue(angle, 180.0))
                {
                    if (!Calc.IsNearValue(angle, 270.0) && !Calc.IsNearValue(angle, 90.0))
                    {
                        if ((angle > 0) && (angle < 90))
                        {
                            AddAngleRidgeLine(showItem, arc, angle, d, false, drawingSurface);
                        }
                        else if ((angle > 180) && (angle < 270))
                        {
                            AddAngleRidgeLine(showItem, arc, angle - 180, d, false, drawingSurface);
                        }
                    }
                    else
                    {
                        // The slope is evaluated in model space, at the top point projected onto
                        // the level top line, before the arc and the end point are transformed;
                        // the line is then drawn between the transformed points.
                        Math.Point top = arc.E + d;
                        Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                        Math.Point slope = SlopeFrontComponent(projected);
                        slope += SlopeComponent(projected);
                        Math.Point end = arc.E + d + slope;
                        if (drawingSurface != null)
                        {
                            Matrix mat;
                            mat = drawingSurface.TransformMatrix;
                            arc *= mat;
                            arc *= drawingSurface.TransformScale;
                            mat = drawingSurface.TransformMatrix;
                            end *= mat;
                            end *= drawingSurface.TransformScale;
                        }
                        AddShowLine(showItem, arc.E, end);
                    }
                }
                else
                {
                    Math.Point top = arc.S + d;
                    Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                    Math.Point slope = SlopeFrontComponent(projected);
                    slope += SlopeComponent(projected);
                    Math.Point end = arc.S + d + slope;
                    if (drawingSurface != null)
                    {
                        Matrix mat;
                        mat = drawingSurface.TransformMatrix;
                        arc *= mat;
                        arc *= drawingSurface.TransformScale;
                        mat = drawingSurface.TransformMatrix;
                        end *= mat;
                        end *= drawingSurface.TransformScale;
                    }
                    AddShowLine(showItem, arc.S, end);
                }
            }
            if (EdgeType == EdgeTypeFlag.RightR)
            {
                Math.Arc arc = GetArcEdgeRDraw(BasePoint);
                // RightR uses the 270–360 arc: near 90 or 270 the line goes at its start and near
                // 0 or 180 at its end. Inside (90, 180) or (270, 360), the angle less 90 or 270 is
                // measured from the arc's start with reverse set.
                if (!Calc.IsNearValue(angle, 0.0) && !Calc.IsNearValue(angle, 180.0))
                {
                    if (!Calc.IsNearValue(angle, 90.0) && !Calc.IsNearValue(angle, 270.0))
                    {
                        if ((angle > 90) && (angle < 180))
                        {
                            AddAngleRidgeLine(showItem, arc, angle - 90, d, true, drawingSurface);
                        }
                        else if ((angle > 270) && (angle < 360))
                        {
                            AddAngleRidgeLine(showItem, arc, angle - 270, d, true, drawingSurface);
                        }
                    }
                    else
                    {
                        Math.Point top = arc.S + d;
                        Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                        Math.Point slope = SlopeFrontComponent(projected);
                        slope += SlopeComponent(projected);
                        Math.Point end = arc.S + d + slope;
                        if (drawingSurface != null)
                        {
                            Matrix mat;
                            mat = drawingSurface.TransformMatrix;
                            arc *= mat;
                            arc *= drawingSurface.TransformScale;
                            mat = drawingSurface.TransformMatrix;
                            end *= mat;
                            end *= drawingSurface.TransformScale;
                        }
                        AddShowLine(showItem, arc.S, end);
                    }
                }
                else
                {
                    Math.Point top = arc.E + d;
                    Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                    Math.Point slope = SlopeFrontComponent(projected);
                    slope += SlopeComponent(projected);
                    Math.Point end = arc.E + d + slope;
                    if (drawingSurface != null)
                    {
                        Matrix mat;
                        mat = drawingSurface.TransformMatrix;
                        arc *= mat;
                        arc *= drawingSurface.TransformScale;
                        mat = drawingSurface.TransformMatrix;
                        end *= mat;
                        end *= drawingSurface.TransformScale;
                    }
                    AddShowLine(showItem, arc.E, end);
                }
            }
        }

        /// <summary>
        /// showItem is null when AddDrawItemsToDrawEntity does not build the visible lines, and
        /// then the silhouette line is skipped.
        /// </summary>
        private void AddShowLine(IAddDrawItem showItem, Math.Point s, Math.Point e)
        {
            if (showItem != null)
            {
                showItem.AddLine(s, e);
            }
        }
        
        /// <summary>
        /// Cuts the quarter arc angle degrees from its start and draws the silhouette line there.
        /// Without reverse the sweep shrinks to angle, so E is the cut point. With reverse the
        /// start moves forward by angle and the sweep becomes 90 - angle, so S is the cut point:
        /// angle 30 on a 270–360 arc gives start 300 and sweep 60.
        /// </summary>
        private void AddAngleRidgeLine(IAddDrawItem showItem, Math.Arc arc, double angle, Math.Point zv, bool reverse,
            IDrawingSurface drawingSurface)
        {
            if (!reverse)
            {
                arc.SweepAngle = angle;
            }
            else
            {
                arc.StartAngle += angle;
                arc.SweepAngle = 90 - angle;
            }
            Math.Arc ridge = arc;
            // The top of the line is the cut point lifted by zv (YVector × Height) plus the slope
            // offsets at its projection on the level top line.
            ridge.Center += zv;
            if (!reverse)
            {
                Math.Point top = ridge.E;
                Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                Math.Point slope = SlopeFrontComponent(projected);
                slope += SlopeComponent(projected);
                Math.Point end = ridge.E + slope;
                if (drawingSurface != null)
                {
                    Matrix mat;
                    mat = drawingSurface.TransformMatrix;
                    arc *= mat;
                    arc *= drawingSurface.TransformScale;
                    mat = drawingSurface.TransformMatrix;
                    end *= mat;
                    end *= drawingSurface.TransformScale;
                }
                AddShowLine(showItem, arc.E, end);
            }
            else
            {
                Math.Point top = ridge.S;
                Math.Point projected = Math.Line.Project(PlaneRightTopPoint, PlaneLeftTopPoint, top);
                Math.Point slope = SlopeFrontComponent(projected);
                slope += SlopeComponent(projected);
                Math.Point end = ridge.S + slope;
                if (drawingSurface != null)
                {
                    Matrix mat;
                    mat = drawingSurface.TransformMatrix;
                    arc *= mat;
                    arc *= drawingSurface.TransformScale;
                    mat = drawingSurface.TransformMatrix;
                    end *= mat;
                    end *= drawingSurface.TransformScale;
                }
                AddShowLine(showItem, arc.S, end);
            }
        }

        /// <summary>
        /// Drawn arc of the rounded right end at the level of point, centred Radius inside the end
        /// and Radius back along -Normal and spanning 270 to 360. Unlike GetArcEdgeR, it lies on
        /// the -Normal side because it is drawn directly rather than mirrored through an offset.
        /// </summary>
        private Math.Arc GetArcEdgeRDraw(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (EdgeType)
            {
                case EdgeTypeFlag.RightR:
                    {
                        var vert = -Normal * Radius;
                        var hol = -Vector * Radius;
                        var hol1 = Vector * RightWidth;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = Radius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = 90;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// Drawn arc of the rounded left end, centred Radius right of and Radius behind the left
        /// end and spanning 180 to 270, around the same centre as BasePlateArc for LeftR.
        /// </summary>
        private Math.Arc GetArcEdgeLDraw(Math.Point point)
        {
            Math.Arc arc = new Math.Arc();
            switch (EdgeType)
            {
                case EdgeTypeFlag.LeftR:
                    {
                        var vert = -Normal * Radius;
                        var hol = Vector * Radius;
                        var hol1 = -Vector * LeftWidth;
                        var point2 = point + hol1 + hol + vert;

                        arc.Radius = Radius;
                        arc.StartAngle = 180;
                        arc.SweepAngle = 90;
                        arc.Center = point2;
                        arc.Normal = YVector;
                        arc.Vector = Vector;
                    }
                    break;
            }
            return arc;
        }

        /// <summary>
        /// パラメータの有効性をチェックします。
        /// </summary>
        /// <param name="errs">エラーメッセージ用。</param>
        /// <returns>有効の場合、<see langword="true"/>、無効の場合、<see langword="false"/>を戻します。</returns>
        public bool CheckParameters(StringCollection errs)
        {
            // Runs every check and collects all messages rather than stopping at the first one.
            // Height must reach 0.01, while the widths and Radius only have to be non-negative, so
            // 0 passes for them. errs may be null, in which case only the return value reports the
            // result.
            bool res = true;
            if (Height < 0.01)
            {
                res = false;
                if (errs != null)
                {
                    errs.Add("縦に0以下の数値は指定できません");
                }
            }
            if (RightWidth < 0)
            {
                res = false;
                if (errs != null)
                {
                    errs.Add("横に0以下の数値は指定できません");
                }
            }
            if (LeftWidth < 0)
            {
                res = false;
                if (errs != null)
                {
                    errs.Add("横に0以下の数値は指定できません");
                }
            }
            if (Radius < 0)
            {
                res = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            return res;
        }

        /// <summary>
        ///  現在のオブジェクトと同じ型とデータを持つ新しいオブジェクトを作成します。
        /// <para>新しいオブジェクトは、現在のオブジェクトと値を共有せず、データを共有します。この方法は型に関係なく常に、入力パラメータと同じクラスとデータの新しいオブジェクトを返します。<see cref="System.Object"/> から派生した型では、浅いコピーの操作は、任意の型のクラス インスタンスを作成するのに必要なメソッドまたはコンストラクターを呼び出さずに、新しいオブジェクトを作成します。</para>
        /// <para>
        /// 新しいオブジェクトは、型が同じだけではなく内容も同じであることを保証するために、<see cref="ValleLia.Primitives.Primitive.Copy"/> メソッドを使用して、新しいオブジェクトの値を現在のオブジェクトの値と対応させる必要があります。
        /// </para>
        /// </summary>
        /// <returns>このインスタンスのコピーである新しいオブジェクト。</returns>
        public override Primitive Clone()
        {
            // Creates an empty TankSide and fills it through Copy, so a field added to the class
            // must also be added to Copy for Clone, and Explode2D through it, to carry it over.
            TankSide tKSD = new TankSide();
            tKSD.Copy(this);
            return tKSD;
        }

        /// <summary>
        /// 指定されたオブジェクトのプロパティを別のオブジェクトにコピーします。
        /// </summary>
        /// <param name="sourcePrimitive">元。</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // The base part is copied for any Primitive, but the TankSide fields only when
            // sourcePrimitive is a TankSide; a null source or another primitive type leaves them
            // unchanged.
            base.Copy(sourcePrimitive);
            if ((sourcePrimitive as TankSide) is TankSide target)
            {
                PenColor = target.PenColor;
                PenWidth = target.PenWidth;
                PenPattern = target.PenPattern;
                HatchStyle = target.HatchStyle;
                HatchPitch = target.HatchPitch;
                HatchWidth = target.HatchWidth;
                CGColor = target.CGColor;
                BasePoint = target.BasePoint;
                Normal = target.Normal;
                Vector = target.Vector;
                Height = target.Height;
                LeftWidth = target.LeftWidth;
                RightWidth = target.RightWidth;
                SideGrooveType = target.SideGrooveType;
                TopGrooveType = target.TopGrooveType;
                GrooveOffset = target.GrooveOffset;
                EdgeType = target.EdgeType;
                Radius = target.Radius;
                BasePlate = target.BasePlate;
                TopRidge = target.TopRidge;
                SlopeDen = target.SlopeDen;
                SlopeNum = target.SlopeNum;
                SlopeType = target.SlopeType;
            }
        }

        /// <summary>
        /// Reads each field under key plus a fixed suffix, and every suffix must match Write. Some
        /// suffixes differ from the field names: Height is stored as TankHeight, EdgeType as
        /// SideEdgeType and Radius as EdgeRadius.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // When no CGColor entry can be read, the colour comes from the PenColor index through
            // Application.Colors, or is set to 0 for an index the palette does not accept.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                int cindex = PenColor;
                if (Application.Colors.IsEnableIndex(cindex))
                {
                    int index = PenColor;
                    CGColor = (uint)Application.Colors[index].Color.ToArgb();
                }
                else
                {
                    CGColor = 0;
                }
            }

            reader.ReadPoint(key + "BasePoint", ref BasePoint);
            reader.ReadVector(key + "Normal", ref Normal);
            reader.ReadVector(key + "Vector", ref Vector);
            reader.ReadDouble(key + "TankHeight", ref Height);
            reader.ReadDouble(key + "LeftWidth", ref LeftWidth);
            reader.ReadDouble(key + "RightWidth", ref RightWidth);
            reader.ReadEnum<GrooveTypeFlag>(key + "SideGrooveType", ref SideGrooveType);
            reader.ReadEnum<GrooveTypeFlag>(key + "TopGrooveType", ref TopGrooveType);
            reader.ReadDouble(key + "GrooveOffset", ref GrooveOffset);
            reader.ReadEnum<EdgeTypeFlag>(key + "SideEdgeType", ref EdgeType);
            reader.ReadDouble(key + "EdgeRadius", ref Radius);
            reader.ReadBoolean(key + "BasePlate", ref BasePlate);
            reader.ReadBoolean(key + "TopRidge", ref TopRidge);
            reader.ReadDouble(key + "SlopeDen", ref SlopeDen);
            reader.ReadDouble(key + "SlopeNum", ref SlopeNum);
            reader.ReadEnum<SlopeTypeFlag>(key + "SlopeType", ref SlopeType);
        }

        /// <summary>
        /// Writes the same keys that Read reads, after the base class part under the same key.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            short penColor = PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            var penWidth = PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            var penPattern = PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            var hatchStyle = HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            var hatchPitch = HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            var hatchWidth = HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            var cgColor = CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);
            writer.WritePoint(key + "BasePoint", BasePoint);
            writer.WriteVector(key + "Normal", Normal);
            writer.WriteVector(key + "Vector", Vector);
            var height = Height;
            writer.WriteDouble(key + "TankHeight", height);
            var width = LeftWidth;
            writer.WriteDouble(key + "LeftWidth", width);
            var width1 = RightWidth;
            writer.WriteDouble(key + "RightWidth", width1);
            var sideGroove = SideGrooveType;
            writer.WriteEnum<GrooveTypeFlag>(key + "SideGrooveType", sideGroove);
            var topGroove = TopGrooveType;
            writer.WriteEnum<GrooveTypeFlag>(key + "TopGrooveType", topGroove);
            var grooveOffset = GrooveOffset;
            writer.WriteDouble(key + "GrooveOffset", grooveOffset);
            var edgeType = EdgeType;
            writer.WriteEnum<EdgeTypeFlag>(key + "SideEdgeType", edgeType);
            var radius = Radius;
            writer.WriteDouble(key + "EdgeRadius", radius);
            var basePlate = BasePlate;
            writer.WriteBoolean(key + "BasePlate", basePlate);
            var topRidge = TopRidge;
            writer.WriteBoolean(key + "TopRidge", topRidge);
            var slopeDen = SlopeDen;
            writer.WriteDouble(key + "SlopeDen", slopeDen);
            var slopeNum = SlopeNum;
            writer.WriteDouble(key + "SlopeNum", slopeNum);
            var slopeType = SlopeType;
            writer.WriteEnum<SlopeTypeFlag>(key + "SlopeType", slopeType);
        }

        /// <summary>
        /// 描画要素を<see cref="ValleLia.Drawing.DrawEntity"/>に追加します。
        /// </summary>
        /// <param name="drawEntity">追加される<see cref="ValleLia.Drawing.DrawEntity"/>オブジェクト。</param>
        /// <param name="drawingSurface">作図面。</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Builds the mesh and transforms it to the surface. It then adds the visible lines,
            // the hidden ridge lines, the silhouette lines of rounded ends, a hatch and a fill,
            // each only when its flags allow. The hatch and the fill use the mesh after its back
            // faces and unused vertices have been removed.
            GdiItem showItem, hideItem;
            Math.PolygonMesh poly;
            PointArray pts;
            GdiItem hatch;
            FillItem fill;
            int i;
            Math.PolygonMesh.Vertex v;
            int j;
            bool depend = false;
            Math.Mesh mesh;
            Tools.HatchStyle hatchStyle;

            // depend is true when Normal, after the view matrix, has almost no Z component. It is
            // passed as ridgHideFlag, so in that view the edges through RidgePoints are not drawn.
            var mtx = drawingSurface.TransformMatrix;
            var g = Normal * mtx;
            depend = Calc.IsNearZero(g.Z) ? true : false;
            poly = CreatePolyMesh(false, depend);
            mesh = poly.CreateMesh();
            if (drawingSurface != null)
            {
                var tmtx = drawingSurface.TransformMatrix;
                mesh *= tmtx;
                mesh *= drawingSurface.TransformScale;
            }

            showItem = null;
            hideItem = null;


            // The visible lines are built only when the part is shown, and only while hidden-line
            // processing has not already produced them, unless this primitive skips that
            // processing or is drawn as hidden.
            if (!NoneShowPart)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    showItem = new GdiItem();
                    showItem.Hide = HideShowPart;
                    showItem.PenColor = PenColor;
                    showItem.PenWidth = PenWidth;
                    showItem.PenPattern = PenPattern;
                    var polyline = new List<PointFArray>();
                    mesh.GetDrawLine(polyline, null);
                    showItem.AddPolyline(polyline);
                    // When CreateMesh yields fewer faces than the polygon mesh, the last polygon
                    // face is checked. If its four slots hold exactly two distinct points it has
                    // collapsed to a segment, and that segment is drawn directly, transformed the
                    // same way as the mesh.
                    if (mesh.Faces.Count < poly.FaceCount)
                    {
                        pts = new PointArray();
                        var lastIndex = poly.FaceCount - 1;
                        var lastFace = poly.Faces[lastIndex];
                        j = 0;
                        do
                        {
                            v = lastFace.Vertexs[j];
                            if (v != null)
                            {
                                var p4 = new Math.Point(v.Point.X, v.Point.Y, v.Point.Z);
                                bool exists = false;
                                for (i = 0; i < pts.Count; i++)
                                {
                                    if (pts[i] == p4)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                                if (!exists)
                                {
                                    pts.Add(p4);
                                }
                            }
                            j++;
                        }
                        while (j < 4);
                        if (pts.Count == 2)
                        {
                            if (drawingSurface != null)
                            {
                                var tmp = drawingSurface.TransformMatrix;
                                pts *= tmp;
                                pts *= drawingSurface.TransformScale;
                            }
                            showItem.AddPolyline(pts, false);
                        }
                    }

                    drawEntity.AddGdiItem(showItem);
                }
            }
            // The hidden ridge lines use the same pen settings but are flagged Hide.
            if (!NoneHidePart)
            {
                hideItem = new GdiItem();
                hideItem.Hide = true;
                hideItem.PenColor = PenColor;
                hideItem.PenWidth = PenWidth;
                hideItem.PenPattern = PenPattern;
                hideItem.AddPolyline(mesh.GetHideRidgeLine());
                drawEntity.AddGdiItem(hideItem);
            }

            // For rounded ends, ArcDrawItem appends the silhouette line to the existing show item,
            // and the existing items are then passed to AddGdiItem again.
            switch (EdgeType)
            {
                case EdgeTypeFlag.LeftR:
                case EdgeTypeFlag.RightR:
                    if ((showItem != null) || (hideItem != null))
                    {
                        ArcDrawItem(showItem, hideItem, drawingSurface);
                        if (showItem != null)
                        {
                            drawEntity.AddGdiItem(showItem);
                        }
                        if (hideItem != null)
                        {
                            drawEntity.AddGdiItem(hideItem);
                        }
                    }
                    break;
            }

            // HatchStyle 0 means no hatch, and a style that HatchStyles cannot resolve also skips
            // it.
            if (!NoneShowPart && HatchStyle != 0)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    var pitch = HatchPitch;
                    var style = HatchStyle;
                    hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
                    if (hatchStyle != null)
                    {
                        hatch = new GdiItem();
                        hatch.Hide = HideShowPart;
                        hatch.PenColor = PenColor;
                        hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                        hatch.PenPattern = 1;
                        // Hatching uses only front faces. Back faces are deleted and unused
                        // vertices purged on the shared mesh, which the fill below also uses.
                        mesh.DeleteBackFace();
                        mesh.PurgeVertex();
                        hatch.AddHatch(mesh, hatchStyle);
                        drawEntity.AddGdiItem(hatch);
                    }
                }
            }
            // These calls run again so the fill gets a trimmed mesh even when no hatch was made.
            mesh.DeleteBackFace();
            mesh.PurgeVertex();
            if (ShowPaint)
            {
                if (!drawEntity.NonePaint)
                {
                    fill = new FillItem();
                    fill.PenColor = PenColor;
                    fill.Alpha = AlphaPaint;
                    fill.Always = AlwaysPaint;
                    fill.AddMesh(mesh);
                    drawEntity.AddFillItem(fill);
                }
            }
        }

        /// <summary>
        /// 隠面消去描画要素を<see cref="ValleLia.Drawing.HiddenEntity"/>に追加します。
        /// </summary>
        /// <param name="hiddenEntity">追加される<see cref="ValleLia.Drawing.HiddenEntity"/>オブジェクト。</param>
        /// <param name="drawingSurface">作図面。</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Registers the panel with hidden-line processing: one HiddenEntityItem carries the
            // transformed mesh in each list the HL_ flags allow. When this primitive draws its own
            // lines, the item also carries the visible outline and the rounded-end silhouettes.
            HiddenEntityItem hei;
            Math.Mesh mesh;
            HiddenLine hideLine;
            int j;
            Math.Mesh.Vertex[] vs;
            int q, m;
            Math.Mesh rme;
            bool inRange;
            PointF[] pf;
            List<PointFArray> polyline;
            bool depend = false;
            Math.Mesh.Face f;
            Matrix mtx;

            mtx = drawingSurface.TransformMatrix;
            var g = Normal * mtx;
            depend = Calc.IsNearZero(g.Z) ? true : false;

            mesh = CreatePolyMesh(false, depend).CreateMesh();
            if (drawingSurface != null)
            {
                var tmtx = drawingSurface.TransformMatrix;
                mesh *= tmtx;
                mesh *= drawingSurface.TransformScale;
            }
            hei = new HiddenEntityItem();
            // HiddenLineInEntity is the inverse of HL_NotHiddenInEntity, and the cross-line pen
            // copies this primitive's pen.
            hei.HiddenLineInEntity = (!HL_NotHiddenInEntity);
            hei.HiddenLineInItem = true;
            hei.Insulation = InsulationMesh;

            hei.CrossLinePenColor = PenColor;
            hei.CrossLinePenWidth = PenWidth;
            hei.CrossLinePenPattern = PenPattern;

            // The outline is computed here only when the part is shown normally and the entity has
            // not already finished its hidden-line work.
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                hideLine = new HiddenLine();
                hideLine.PenColor = PenColor;
                hideLine.PenWidth = PenWidth;
                hideLine.PenPattern = PenPattern;
                polyline = new List<PointFArray>();
                mesh.GetDrawLine(polyline, null);
                hideLine.AddPolyline(polyline);

                switch (EdgeType)
                {
                    case EdgeTypeFlag.LeftR:
                    case EdgeTypeFlag.RightR:
                        ArcDrawItem(hideLine, null, drawingSurface);
                        break;
                }
                hei.HiddenLines.Add(hideLine);
            }
            // Back faces and unused vertices are removed before the mesh is added to any list, so
            // every list shares this one trimmed mesh object.
            mesh.DeleteBackFace();
            mesh.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                hei.HideMeshes.Add(mesh);
                if (!HL_NoneGapHideMesh)
                {
                    // With a positive Gap, each face edge is passed to Line.GetGapRange, taking
                    // four edges per face with wrap-around at (j + 1) % 4. Whenever it reports a
                    // range, the four points written into pf become one extra face in rme. Both
                    // the mesh and rme are registered as gap meshes.
                    if (hiddenEntity.Gap > 0)
                    {
                        pf = new PointF[4];
                        rme = new Math.Mesh();
                        m = mesh.Faces.Count;
                        q = 0;
                        if (q < m)
                        {
                            do
                            {
                                f = mesh.Faces[q];
                                j = 0;
                                do
                                {
                                    vs = f.Vertexs;
                                    inRange = Line.GetGapRange(vs[j].Point, vs[(j + 1) % 4].Point, hiddenEntity.Gap, pf);
                                    if (inRange)
                                    {
                                        rme.AddVertexAndFace(pf);
                                    }
                                    j++;
                                }
                                while (j < 4);
                                q++;
                            }
                            while (q < m);
                        }
                        hei.GapHideMeshes.Add(mesh);
                        hei.GapHideMeshes.Add(rme);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
            {
                hei.CrossLineMeshes.Add(mesh);
            }
            if (!HL_NoneHideMeshInEntity)
            {
                hei.HideMeshesInEntity.Add(mesh);
            }
            if (!HL_NoneCrossLineMeshInEntity)
            {
                hei.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(hei);
        }

        /// <summary>
        /// シェーディング要素を<see cref="ValleLia.Shading.ShadingEntity"/>に追加します。
        /// </summary>
        /// <param name="shadingEntity">追加される<see cref="ValleLia.Shading.ShadingEntity"/>オブジェクト。</param>
        /// <param name="createSettings">作成パラメータ</param>
        public override void AddShadingItemsToShadingEntity(Shading.ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Builds one ShadingItem from the panel and its inset copy. Faces share a vertex only
            // where the edges around it are not both drawn and their normals are close; other
            // vertices get their own copies. Drawn folds therefore stay sharp. Quads stay quads,
            // and edge lines follow the drawn edges when the settings ask for them.
            if (!NoneShowPart && !HideShowPart)
            {
                List<int> indexs;
                int i;
                ShadingItem shadingItem;
                // cg = true hides the top and bottom strip edges so they do not split shading
                // vertices; the inset copy from CreatePolyMeshForCG is appended as a mesh.
                Math.PolygonMesh poly = CreatePolyMesh(true, true);
                Math.PolygonMesh polyg = CreatePolyMeshForCG();
                poly.Add(polyg.CreateMesh());
                int j, l;
                List<bool> flags;
                List<IndexAndNormalForShading> normals;
                IndexAndNormalForShading found;
                Math.PolygonMesh.Vertex vt;
                Dictionary<int, List<IndexAndNormalForShading>> dic;
                int n;
                IndexAndNormalForShading entry;
                byte f;
                // cos 45° ≈ 0.707 is the threshold for reusing a vertex that another face created.
                var cos45 = System.Math.Cos(Angle.ToRadian(45));
                shadingItem = new ShadingItem();
                shadingItem.Color = CGColor;
                shadingItem.AlphaType = ShadingAlphaType;
                dic = new Dictionary<int, List<IndexAndNormalForShading>>();
                indexs = new List<int>(4);
                flags = new List<bool>(4);
                // Empty slots and a slot equal to the next one are skipped, so a quad with a
                // repeated vertex becomes a triangle. flags records whether the edge from each
                // kept slot to the next slot is a Line or a CrossLine.
                foreach (Math.PolygonMesh.Face fc in poly.Faces)
                {
                    indexs.Clear();
                    flags.Clear();
                    j = 0;
                    do
                    {
                        int jp;
                        if (j == 3)
                        {
                            jp = 0;
                        }
                        else
                        {
                            jp = j + 1;
                        }
                        var vts = fc.Vertexs;
                        vt = vts[j];
                        if (vt != null)
                        {
                            if (vt != vts[jp])
                            {
                                indexs.Add(vt.Index);
                                var edgeFlag = fc.Flags[j];
                                f = (edgeFlag == Math.Mesh.FaceEdgeFlags.Line || edgeFlag == Math.Mesh.FaceEdgeFlags.CrossLine) ? (byte)0x01 : (byte)0x00;
                                flags.Add(f != 0x00);
                            }
                        }
                        j++;
                    }
                    while (j < 4);
                    // Faces with fewer than three distinct corners add nothing.
                    if (indexs.Count < 3)
                    {
                        continue;
                    }
                    // The face normal comes from the first three kept corners and is normalised
                    // before the comparisons.
                    var p0 = poly.Vertexs[indexs[0]].Point;
                    var p1 = poly.Vertexs[indexs[1]].Point;
                    var p2 = poly.Vertexs[indexs[2]].Point;
                    var pc = p2 - p1;
                    var nor = PointF.Cross(p1 - p0, pc);
                    nor.Normalize();

                    for (j = 0; j < indexs.Count; j++)
                    {
                        if (j == 0)
                        {
                            l = indexs.Count - 1;
                        }
                        else
                        {
                            l = j - 1;
                        }
                        // flags[l] is the edge arriving at corner j and flags[j] the edge leaving
                        // it. When both are drawn, the corner gets a new vertex with
                        // Math.Point.Empty as its normal and is not entered in dic, so no other
                        // face shares it.
                        if (flags[j] && flags[l])
                        {
                            var pnt = Math.Point.Empty;
                            Math.Point pnt1 = poly.Vertexs[indexs[j]].Point;
                            shadingItem.AddVertex(pnt1, pnt);
                            indexs[j] = shadingItem.VertexCount - 1;
                        }
                        else
                        {
                            // Otherwise the original vertex index keys a list of the shading
                            // vertices already made for it. The first entry whose stored normal
                            // gives a Valvavan value of cos45 or more with this face's normal is
                            // reused; otherwise a new vertex is made and added to the list.
                            if (dic.ContainsKey(indexs[j]))
                            {
                                normals = dic[indexs[j]];
                            }
                            else
                            {
                                normals = new List<IndexAndNormalForShading>();
                                dic[indexs[j]] = normals;
                            }
                            found = null;
                            foreach (var nt in normals)
                            {
                                var normalF = (PointF)nt.Normal;
                                var valvavan = PointF.Valvavan(nor, normalF);
                                if (valvavan >= cos45)
                                {
                                    found = nt;
                                    break;
                                }
                            }
                            n = -1;
                            if (found != null)
                            {
                                n = found.Index;
                            }
                            if (n < 0)
                            {
                                var pnt = Math.Point.Empty;
                                Math.Point vertexPoint = poly.Vertexs[indexs[j]].Point;
                                shadingItem.AddVertex(vertexPoint, pnt);
                                n = shadingItem.VertexCount - 1;
                                entry = new IndexAndNormalForShading();
                                entry.Index = n;
                                Math.Point normalPoint = nor;
                                entry.Normal = normalPoint;
                                normals.Add(entry);
                            }
                            indexs[j] = n;
                        }
                    }
                    // indexs now holds shading-item indices, narrowed to short for AddTriangle:
                    // four indices add a quad and three add a triangle.
                    if (indexs.Count == 4)
                    {
                        short s0, s1, s2, s3;
                        s3 = (short)indexs[3];
                        s2 = (short)indexs[2];
                        s1 = (short)indexs[1];
                        s0 = (short)indexs[0];
                        shadingItem.AddTriangle(s0, s1, s2, s3);
                    }
                    else
                    {
                        short s0, s1, s2;
                        s2 = (short)indexs[2];
                        s1 = (short)indexs[1];
                        s0 = (short)indexs[0];
                        shadingItem.AddTriangle(s0, s1, s2);
                    }
                    // Edge lines are added only when the settings enable them for this entity's
                    // material: one per drawn edge, between consecutive shading indices and
                    // wrapping from the last to the first.
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        for (i = 0; i < indexs.Count; i++)
                        {
                            if (flags[i])
                            {
                                int ix;
                                short s0, s1;
                                if (i == indexs.Count - 1)
                                {
                                    ix = 0;
                                }
                                else
                                {
                                    ix = i + 1;
                                }
                                s1 = (short)indexs[ix];
                                s0 = (short)indexs[i];
                                shadingItem.AddLine(s0, s1);
                            }
                        }
                    }
                }
                // Normals are recalculated once after all faces are in, and then the item is
                // handed to the entity.
                shadingItem.ReCalcNormal(true);
                shadingEntity.Add(shadingItem);
            }
        }

        /// <summary>
        /// <see cref="PrimitiveCreator"/>に含まれるプリミティブから<see cref="Mesh"/>を作成します。
        /// </summary>
        /// <param name="divideSetting"><see cref="DivideSetting"/></param>
        /// <returns><see cref="Mesh"/></returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Returns the untransformed mesh with the top, bottom and ridge edge flags enabled as
            // the fields allow.
            return CreatePolyMesh(false,false).CreateMesh();
        }

        /// <summary>
        /// プリミティブをExplode・座標移動した新しい<see cref="PrimitiveList"/>を作成します。
        /// </summary>
        /// <param name="explode2DSettings"><see cref="Explode2DSettings"/></param>
        /// <param name="drawingSurface"><see cref="IDrawingSurface"/></param>
        /// <param name="envelopeData"><see cref="EnvelopeData"/></param>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface,
            EnvelopeData envelopeData)
        {
            // Converts the panel into 2D primitives for the surface. A transformed clone gives the
            // bounding box for the range test, and the model mesh is rotated, scaled and moved the
            // same way. Its draw lines become Polylines, rounded ends add silhouette lines through
            // the clone, and a paint primitive is added when painting applies. Nothing is produced
            // when the box lies outside the range.
            PrimitiveList res = new PrimitiveList();
            var temp = Clone();
            List<PointFArray> parr;
            PointFArray pts;
            Polyline poly;
            PrimitiveCreator pc, pc2;
            var mtx = drawingSurface.TransformMatrix;
            // The clone takes the full transform, including TransformOffset, so its box is
            // compared in surface coordinates.
            temp.Rotate(mtx);
            temp.Scale(drawingSurface.TransformScale);
            var offset = drawingSurface.TransformOffset;
            temp.Move(offset);
            var box = temp.GetBoundingBox();
            var con = explode2DSettings.Range.Contains3D(box);
            var mesh = CreatePolyMesh(false,false).CreateMesh();
            if (drawingSurface != null)
            {
                var tmp = drawingSurface.TransformMatrix;
                mesh.Rotate(tmp);
                mesh.Scale(drawingSurface.TransformScale);
                var offsetF = (PointF)drawingSurface.TransformOffset;
                mesh.Move(offsetF);
            }
            if (con != Math.Rectangle.ContainsRes.Out)
            {
                // Lines are produced only when the part is shown normally and the settings are not
                // paint-only, and only while hidden-line processing has not already drawn them,
                // unless this primitive skips it.
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        PointF mf;
                        var edg = EdgeType;
                        // ArcDrawItem runs on the already transformed clone with a null surface,
                        // so no second transform is applied, and each resulting primitive takes
                        // HL_NoneHiddenLine before its own Explode2D.
                        if (edg == EdgeTypeFlag.LeftR || edg == EdgeTypeFlag.RightR)
                        {
                            pc = new PrimitiveCreator();
                            pc.PenColor = PenColor;
                            pc.PenWidth = PenWidth;
                            pc.PenPattern = PenPattern;
                            ((TankSide)temp).ArcDrawItem(pc, null, null);
                            foreach (var prim in pc.List)
                            {
                                prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                res.AddRange(prim.Explode2D(explode2DSettings, null));
                            }
                        }
                        // Each draw line of the mesh becomes a Polyline with this primitive's pen,
                        // converted point by point from PointF.
                        parr = new List<PointFArray>();
                        mesh.GetDrawLine(parr, null);
                        foreach (var poa in parr)
                        {
                            pts = poa;
                            poly = new Polyline();
                            poly.PenColor = PenColor;
                            poly.PenWidth = PenWidth;
                            poly.PenPattern = PenPattern;
                            int ix = 0;
                            if (ix < pts.Count)
                            {
                                do
                                {
                                    mf = pts[ix];
                                    Math.Point fp = mf;
                                    poly.Points.Add(fp);
                                    ix++;
                                }
                                while (ix < pts.Count);
                            }
                            poly.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            res.AddRange(poly.Explode2D(explode2DSettings, null));
                        }
                    }
                }
                // Paint is added when ShowPaint is set, when the settings do not suppress paint
                // (or AlwaysPaint overrides them), and, in paint-only mode, only for primitives
                // without AlwaysPaint.
                if (ShowPaint)
                {
                    if (!explode2DSettings.NonePaint || AlwaysPaint)
                    {
                        if (!explode2DSettings.PaintOnly || !AlwaysPaint)
                        {
                            pc2 = new PrimitiveCreator();
                            pc2.PenColor = PenColor;
                            pc2.AlphaPaint = AlphaPaint;
                            pc2.AlwaysPaint = AlwaysPaint;
                            pc2.AddPaint(mesh);
                            foreach (var pri in pc2.List)
                            {
                                res.AddRange(pri.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
            }
            return res;
        }

        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Registers snap points and lines: BasePoint (twice), the top, the side midpoints, the
            // centre and the four corners. It then adds the groove and vertical-end lines, and the
            // plate lines listed below. The plate properties return default lines for the cases
            // they do not cover, and those are passed on as they are.
            searchPoints.AddPrimitivePoint(BasePoint, drawingSurface);
            Math.Point bottom, top;
            Math.Arc plateArc;
            Math.Line lastLine, lastLine1, lastLine2;
            Math.Point p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18;
            p18 = TopPoint;
            searchPoints.AddPrimitivePoint(p18, drawingSurface);
            p17 = BasePoint;
            searchPoints.AddPrimitivePoint(p17, drawingSurface);
            p16 = LeftPoint;
            searchPoints.AddPrimitivePoint(p16, drawingSurface);
            p15 = RightPoint;
            searchPoints.AddPrimitivePoint(p15, drawingSurface);
            p14 = CenterPoint;
            searchPoints.AddPrimitivePoint(p14, drawingSurface);
            p13 = RightTopPoint;
            searchPoints.AddPrimitivePoint(p13, drawingSurface);
            p12 = LeftTopPoint;
            searchPoints.AddPrimitivePoint(p12, drawingSurface);
            p11 = LeftBottomPoint;
            searchPoints.AddPrimitivePoint(p11, drawingSurface);
            p10 = RightBottomPoint;
            searchPoints.AddPrimitivePoint(p10, drawingSurface);
            // Only V3 and W1 top grooves add their sloped axis point.
            switch (TopGrooveType)
            {
                case GrooveTypeFlag.V3:
                case GrooveTypeFlag.W1:
                    p9 = SlopeOffsetTopPoint;
                    searchPoints.AddPrimitivePoint(p9, drawingSurface);
                    break;
            }
            // The side-groove floor line runs from top to bottom at full groove depth behind the
            // centre line; other groove types add nothing.
            switch (SideGrooveType)
            {
                case GrooveTypeFlag.V3:
                    p8 = -Normal * V3Height;
                    p7 = TopPoint + p8;
                    p6 = -Normal * V3Height;
                    p5 = BasePoint + p6;
                    searchPoints.AddPrimitiveLine(p7, p5, drawingSurface);
                    break;
                case GrooveTypeFlag.W1:
                    p4 = -Normal * W1Height;
                    p3 = TopPoint + p4;
                    p2 = -Normal * W1Height;
                    p1 = BasePoint + p2;
                    searchPoints.AddPrimitiveLine(p3, p1, drawingSurface);
                    break;
            }
            bottom = LeftBottomPoint;
            top = LeftTopPoint;
            searchPoints.AddPrimitiveLine(top, bottom, drawingSurface);
            bottom = RightBottomPoint;
            top = RightTopPoint;
            searchPoints.AddPrimitiveLine(top, bottom, drawingSurface);
            bottom = BasePoint;
            top = TopPoint;
            searchPoints.AddPrimitiveLine(top, bottom, drawingSurface);
            // The vertical-plate lines are added for every EdgeType, including the default lines
            // returned for types they do not handle.
            lastLine2 = VerticalPlateEdgeLine;
            searchPoints.AddPrimitiveLine(lastLine2, drawingSurface);
            lastLine1 = VerticalPlateTopLine;
            searchPoints.AddPrimitiveLine(lastLine1, drawingSurface);
            lastLine = VerticalPlateBottomLine;
            searchPoints.AddPrimitiveLine(lastLine, drawingSurface);
            // With a base plate, its front line, corner arc and side line are added too.
            if (BasePlate)
            {
                lastLine2 = BasePlateLine;
                searchPoints.AddPrimitiveLine(lastLine2, drawingSurface);
                plateArc = BasePlateArc;
                searchPoints.AddPrimitiveLine(plateArc, drawingSurface);
                lastLine = BasePlateVerticalLine;
                searchPoints.AddPrimitiveLine(lastLine, drawingSurface);
            }
        }

        /// <summary>
        /// 移動します。
        /// </summary>
        public override void Move(Math.Point vector)
        {
            // Only BasePoint moves, because every other point is derived from it.
            BasePoint += vector;
        }

        /// <summary>
        /// 回転します。
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            // Normal and Vector are multiplied by the same matrix as BasePoint, and YVector
            // follows from them; the sizes are not touched.
            BasePoint *= mat;
            Normal *= mat;
            Vector *= mat;
        }

        /// <summary>
        /// 指定の比率で拡大および縮小します。
        /// </summary>
        /// <param name="scaleX">X方向比率。</param>
        /// <param name="scaleY">Y方向比率。</param>
        /// <param name="scaleZ">Z方向比率。</param>
        public override void Scale(double scaleX, double scaleY, double scaleZ)
        {
            // BasePoint is scaled per axis, but Height and both widths use one factor: the one for
            // the world axis that Vector lies along. Example: Vector (1, 0, 0) with scales (2, 3,
            // 4) doubles Height and the widths. If Vector lies along no axis, the sizes stay
            // unchanged, and Radius and GrooveOffset are not scaled either way.
            BasePoint.Scale(scaleX, scaleY, scaleZ);
            if (Calc.IsNearValue(System.Math.Abs(Vector.X), 1.0))
            {
                Height *= scaleX;
                LeftWidth *= scaleX;
                RightWidth *= scaleX;
            }
            else if (Calc.IsNearValue(System.Math.Abs(Vector.Y), 1.0))
            {
                Height *= scaleY;
                LeftWidth *= scaleY;
                RightWidth *= scaleY;
            }
            else if (Calc.IsNearValue(System.Math.Abs(Vector.Z), 1.0))
            {
                Height *= scaleZ;
                LeftWidth *= scaleZ;
                RightWidth *= scaleZ;
            }
        }

        /// <summary>
        /// 拡大率を設定します。
        /// </summary>
        public override void Scale(double scale)
        {
            // Uniform scale about the origin: BasePoint and the three sizes are multiplied, while
            // Radius, GrooveOffset and the profile constants keep their values.
            BasePoint *= scale;
            Height *= scale;
            LeftWidth *= scale;
            RightWidth *= scale;
        }

        /// <summary>
        /// 反転します。
        /// </summary>
        /// <param name="x">X軸反転、反転する場合は<see langword="true"/>。</param>
        /// <param name="y">Y軸反転、反転する場合は<see langword="true"/>。</param>
        /// <param name="z">Z軸反転、反転する場合は<see langword="true"/>。</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Mirrors the panel. Vector's angle from the X axis in the XY plane picks the flag
            // that applies: between 45 and 135 the x flag, otherwise the y flag. When that flag is
            // set, Normal and Vector are negated, which leaves their cross product YVector
            // unchanged, and the slope directions are swapped.
            double th;
            Math.Point pnt;
            double ang;
            Math.Point vec = Math.Point.XVector;
            ang = Vector.AngleXY(vec);
            BasePoint.Reverse(x, y, z);
            if ((ang > 45) && (ang < 135))
            {
                if (x)
                {
                    pnt = -Normal;
                    Normal = pnt;
                    pnt = -Vector;
                    Vector = pnt;
                    switch (SlopeType)
                    {
                        case SlopeTypeFlag.Back:
                            SlopeType = SlopeTypeFlag.Front;
                            break;
                        case SlopeTypeFlag.Front:
                            SlopeType = SlopeTypeFlag.Back;
                            break;
                        case SlopeTypeFlag.Right:
                            SlopeType = SlopeTypeFlag.Left;
                            break;
                        case SlopeTypeFlag.Left:
                            SlopeType = SlopeTypeFlag.Right;
                            break;
                    }
                }
            }
            else
            {
                if (y)
                {
                    pnt = -Normal;
                    Normal = pnt;
                    pnt = -Vector;
                    Vector = pnt;
                    switch (SlopeType)
                    {
                        case SlopeTypeFlag.Back:
                            SlopeType = SlopeTypeFlag.Front;
                            break;
                        case SlopeTypeFlag.Front:
                            SlopeType = SlopeTypeFlag.Back;
                            break;
                        case SlopeTypeFlag.Right:
                            SlopeType = SlopeTypeFlag.Left;
                            break;
                        case SlopeTypeFlag.Left:
                            SlopeType = SlopeTypeFlag.Right;
                            break;
                    }
                }
            }
            // This part runs on every call, whichever flags are set. Example: LeftWidth 300,
            // RightWidth 500, GrooveOffset 100 and LeftR become 500, 300, -100 and RightR.
            th = LeftWidth;
            LeftWidth = RightWidth;
            RightWidth = th;
            GrooveOffset = -GrooveOffset;
            EdgeTypeFlag edgeType;
            edgeType = EdgeType;
            switch (edgeType)
            {
                case EdgeTypeFlag.LeftEdge:
                    EdgeType = EdgeTypeFlag.RightEdge;
                    break;
                case EdgeTypeFlag.LeftR:
                    EdgeType = EdgeTypeFlag.RightR;
                    break;
                case EdgeTypeFlag.RightEdge:
                    EdgeType = EdgeTypeFlag.LeftEdge;
                    break;
                case EdgeTypeFlag.RightR:
                    EdgeType = EdgeTypeFlag.LeftR;
                    break;
            }
        }

        /// <summary>
        /// 境界ボックスを取得します。
        /// </summary>
        /// <returns>取得した境界ボックス。</returns>
        public override Box GetBoundingBox()
        {
            // Box aligned with Normal and Vector around BasePoint, grown only to the four sloped
            // corners; groove depth, the vertical plates and the base plate do not enlarge it.
            // Explode2D uses it for its range test.
            Math.Point qpoint;
            Box box = new Box();
            box.Center = BasePoint;
            box.Normal = Normal;
            box.Vector = Vector;
            qpoint = RightTopPoint;
            box.ExpandArea(qpoint);
            qpoint = RightBottomPoint;
            box.ExpandArea(qpoint);
            qpoint = LeftTopPoint;
            box.ExpandArea(qpoint);
            qpoint = LeftBottomPoint;
            box.ExpandArea(qpoint);
            return box;
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        /// <param name="targetName">プリミティブの名称。</param>
        /// <param name="parameter">保存先</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Reads the same fields under the same key suffixes as Read, except that the hatch
            // fields are not part of this set and there is no CGColor fallback.
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "BasePoint", ref BasePoint);
            parameter.GetValue(targetName + "Normal", ref Normal);
            parameter.GetValue(targetName + "Vector", ref Vector);
            parameter.GetValue(targetName + "TankHeight", ref Height);
            parameter.GetValue(targetName + "LeftWidth", ref LeftWidth);
            parameter.GetValue(targetName + "RightWidth", ref RightWidth);
            parameter.GetValue<GrooveTypeFlag>(targetName + "SideGrooveType", ref SideGrooveType);
            parameter.GetValue<GrooveTypeFlag>(targetName + "TopGrooveType", ref TopGrooveType);
            parameter.GetValue(targetName + "GrooveOffset", ref GrooveOffset);
            parameter.GetValue<EdgeTypeFlag>(targetName + "SideEdgeType", ref EdgeType);
            parameter.GetValue(targetName + "EdgeRadius", ref Radius);
            parameter.GetValue(targetName + "BasePlate", ref BasePlate);
            parameter.GetValue(targetName + "TopRidge", ref TopRidge);
            parameter.GetValue(targetName + "SlopeDen", ref SlopeDen);
            parameter.GetValue(targetName + "SlopeNum", ref SlopeNum);
            parameter.GetValue<SlopeTypeFlag>(targetName + "SlopeType", ref SlopeType);
        }

        /// <summary>
        /// パラメータを設定します。
        /// </summary>
        /// <param name="targetName">プリミティブの名称。</param>
        /// <param name="parameter">保存先。</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Counterpart of GetParameter, writing the same keys; the hatch fields are likewise
            // left out.
            short a;
            short c = PenColor;
            parameter.SetValue(targetName + "PenColor", c);
            a = PenWidth;
            parameter.SetValue(targetName + "PenWidth", a);
            a = PenPattern;
            parameter.SetValue(targetName + "PenPattern", a);

            uint cc = CGColor;
            parameter.SetValue(targetName + "CGColor", cc);
            parameter.SetValue(targetName + "BasePoint", BasePoint);
            parameter.SetValue(targetName + "Normal", Normal);
            parameter.SetValue(targetName + "Vector", Vector);
            double b = Height;
            parameter.SetValue(targetName + "TankHeight", b);
            b = LeftWidth;
            parameter.SetValue(targetName + "LeftWidth", b);
            b = RightWidth;
            parameter.SetValue(targetName + "RightWidth", b);
            GrooveTypeFlag sideGroove = SideGrooveType;
            parameter.SetValue(targetName + "SideGrooveType", sideGroove);
            GrooveTypeFlag topGroove = TopGrooveType;
            parameter.SetValue(targetName + "TopGrooveType", topGroove);
            b = GrooveOffset;
            parameter.SetValue(targetName + "GrooveOffset", b);
            EdgeTypeFlag edgeType = EdgeType;
            parameter.SetValue(targetName + "SideEdgeType", edgeType);
            b = Radius;
            parameter.SetValue(targetName + "EdgeRadius", b);
            bool bb = BasePlate;
            parameter.SetValue(targetName + "BasePlate", bb);
            bb = TopRidge;
            parameter.SetValue(targetName + "TopRidge", bb);
            b = SlopeDen;
            parameter.SetValue(targetName + "SlopeDen", b);
            b = SlopeNum;
            parameter.SetValue(targetName + "SlopeNum", b);
            SlopeTypeFlag slopeType = SlopeType;
            parameter.SetValue(targetName + "SlopeType", slopeType);
        }

        public override void GetParametricPointParameter(string targetName, Tools.SettingsProvider parameter)
        {
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis,
            Primitive.ParameterAxis axis, string targetName, Tools.SettingsProvider parameter)
        {
        }

        /// <summary>
        /// このプリミティブの色を取得します。
        /// </summary>
        /// <returns>このプリミティブの色。</returns>
        public override short GetPenColor()
        {
            return PenColor;
        }

        /// <summary>
        /// このプリミティブの線幅を取得します。
        /// </summary>
        /// <returns>このプリミティブの線幅。</returns>
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        /// <summary>
        /// このプリミティブの線種を取得します。
        /// </summary>
        /// <returns>このプリミティブの線種。</returns>
        public override short GetPenPattern()
        {
            return PenPattern;
        }
        public override short GetHatchStyle() { return HatchStyle; }
        public override float GetHatchPitch() { return HatchPitch; }
        public override short GetHatchWidth() { return HatchWidth; }
        public override uint GetCGColor() { return CGColor; }
        /// <summary>
        /// このプリミティブの色を設定します。
        /// </summary>
        /// <param name="penColor">このプリミティブの色。</param>
        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        /// <summary>
        /// このプリミティブの線幅を設定します。
        /// </summary>
        /// <param name="penWidth">このプリミティブの線幅。</param>
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        /// <summary>
        /// このプリミティブの線種を設定します。
        /// </summary>
        /// <param name="penPattern">このプリミティブの線種。</param>
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }
        public override void SetHatchStyle(short hatchStyle) { HatchStyle = hatchStyle; }
        public override void SetHatchPitch(float hatchPitch) { HatchPitch = hatchPitch; }
        public override void SetHatchWidth(short hatchWidth) { HatchWidth = hatchWidth; }
        public override void SetCGColor(uint cgColor) { CGColor = cgColor; }
        /// <summary>
        /// このプリミティブの基点を返します。
        /// </summary>
        /// <returns>このプリミティブの基点。</returns>
        public override Math.Point GetBasePoint()
        {
            return BasePoint;
        }

        /// <summary>
        /// 指定したプリミティブが近傍にあるかどうかを調べます。
        /// </summary>
        /// <param name="primitive">比較対象のプリミティブ。</param>
        /// <param name="epsilonPoint">点間の誤差。</param>
        /// <param name="epsilonAngle">角度の誤差。</param>
        /// <param name="epsilonSize">サイズの誤差。</param>
        /// <returns>近傍にある場合は<see langword="true"/>、そうでない場合は<see langword="false"/>。</returns>
        public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            // Compares positions, directions and sizes within the given tolerances, and compares
            // the option flags and types exactly. Pen, hatch and colour fields are not compared,
            // and any primitive that is not a TankSide gives false.
            TankSide tKSD = primitive as TankSide;
            if (tKSD == null) return false;
            if (!BasePoint.IsNear(tKSD.BasePoint, epsilonPoint)) return false;
            if (!Math.Point.IsParallel(Normal, tKSD.Normal, epsilonAngle)) return false;
            if (!Math.Point.IsParallel(Vector, tKSD.Vector, epsilonAngle)) return false;
            if (!Calc.IsNearValue(Height, tKSD.Height, epsilonSize)) return false;
            if (!Calc.IsNearValue(RightWidth, tKSD.RightWidth, epsilonSize)) return false;
            if (!Calc.IsNearValue(LeftWidth, tKSD.LeftWidth, epsilonSize)) return false;
            if (!Calc.IsNearValue(GrooveOffset, tKSD.GrooveOffset, epsilonSize)) return false;
            if (!Calc.IsNearValue(Radius, tKSD.Radius, epsilonSize)) return false;
            if (!Calc.IsNearValue(SlopeDen, tKSD.SlopeDen, epsilonSize)) return false;
            if (!Calc.IsNearValue(SlopeNum, tKSD.SlopeNum, epsilonSize)) return false;
            if (BasePlate != tKSD.BasePlate) return false;
            if (TopRidge != tKSD.TopRidge) return false;
            if (SideGrooveType != tKSD.SideGrooveType) return false;
            if (TopGrooveType != tKSD.TopGrooveType) return false;
            if (EdgeType != tKSD.EdgeType) return false;
            if (SlopeType != tKSD.SlopeType) return false;
            return true;
        }

        /// <summary>
        /// 指定したプリミティブが近傍にあるかどうかを調べます。
        /// </summary>
        /// <remarks>点間、角度、サイズの誤差を同じ値で調べます。</remarks>
        /// <param name="primitive">比較対象のプリミティブ。</param>
        /// <param name="epsilon">点間、角度、サイズの誤差。</param>
        /// <returns>近傍にある場合は<see langword="true"/>、そうでない場合は<see langword="false"/>。</returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Uses one tolerance for points, angles and sizes.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }
    }
}
