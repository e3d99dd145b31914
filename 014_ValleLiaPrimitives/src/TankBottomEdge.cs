/*
 * Builds and manages a parametric 3D strip primitive laid out from BasePoint along two in-plane
 * directions: Vector for depth and YVector (Normal crossed with Vector) for width. The strip is
 * raised along Normal by a straight or circular slope, cut by W1 or V3 groove profiles at
 * fractional positions, optionally cut or stepped near its left corners, and lifted by a skirt
 * height. CreatePolyMesh samples the profile arcs, projects the samples onto the strip's two long
 * edges and stitches quads between them; drawing, hidden-line, shading, mesh and 2D export all
 * start from that mesh. Width, height and radius are coupled: the Width and Height setters
 * recompute radius and the Radius setter recomputes height, so Copy, Read, GetParameter and Scale
 * assign width first, then height, then radius. Read/Write and GetParameter/SetParameter use the
 * same key names, each prefixed by the caller's key.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Serializable primitive whose geometry is fully described by BasePoint, Normal, Vector, the
    /// private width/height/radius and the profile settings; every derived point, arc and mesh is
    /// recomputed from these on each call rather than stored.
    /// </summary>
    [Serializable]
    public class TankBottomEdge : Primitive
    {
        /// <summary>
        /// Pairs a vertex index in the ShadingItem being built with the face normal that vertex was
        /// created for; AddShadingItemsToShadingEntity keeps a list of these per polygon-mesh
        /// vertex so a later face can reuse a shading vertex whose stored normal passes the
        /// smoothness test against its own, and gets a fresh vertex otherwise.
        /// </summary>
        public class IndexAndNormalForShading
        {
            /// <summary>
            /// Index into the ShadingItem vertex list, taken from VertexCount − 1 right after
            /// AddVertex.
            /// </summary>
            public int Index;
            /// <summary>
            /// Normalized normal of the face that first created this shading vertex; later faces
            /// are compared against it.
            /// </summary>
            public Math.Point Normal;
        }

        /// <summary>
        /// Straight width of the W1 profile; with the two side arcs the full W1 groove spans 195 +
        /// 2 × 14 = 223, the value GrooveWidth and NotchGrooveWidth return, while GetGroovePoints
        /// checks groove spacing against 195 alone.
        /// </summary>
        static double W1MaxWidth = 195;
        /// <summary>
        /// Inner W1 width; the two W1 center arcs sit at ±(120 × 0.5 − 20.64) = ±39.36 from the
        /// groove point, across the strip for grooves and along Vector for notches.
        /// </summary>
        static double W1MinWidth = 120; // 玄

        /// <summary>
        /// Depth of the W1 profile: the flat-bottom offset GrooveComponentTop returns between the
        /// center arcs, the value of GrooveHeight/NotchGrooveHeight, and, plus 0.1, the 98.1
        /// candidate in VectorWidth.
        /// </summary>
        static double W1Height = 98;
        /// <summary>
        /// Radius of the two W1 center arcs; their centers are placed W1Height − W1CenterRadius =
        /// 68 in from the groove point, and 68 + 30 = 98 is the profile depth.
        /// </summary>
        static double W1CenterRadius = 30;
        /// <summary>
        /// Radius of the two W1 side arcs; for grooves their centers lie 20 along Vector from the
        /// groove point line, for notches 20 in from the strip's top or bottom end.
        /// </summary>
        static double W1SideRadius = 20;

        /// <summary>
        /// Sweep in degrees of every W1 arc; only the start angle differs between the four arcs
        /// (90, 270, 200 and 20).
        /// </summary>
        static double W1Angle = 70; // 角度は70°固定をデフォルトとする

        /// <summary>
        /// Subtracted from half of W1MinWidth to place the W1 center arcs: 60 − 20.64 = 39.36.
        /// </summary>
        static double W1CenterArc = 20.64;
        /// <summary>
        /// Pushes each W1 side-arc center beyond half of W1MaxWidth: 97.5 + 14 = 111.5 from the
        /// groove point, which is also the half notch width NotchComponent returns at a cut corner.
        /// </summary>
        static double W1SideArc = 14;

        /// <summary>
        /// Full V3 groove width; side-arc centers are placed 64.5 to each side of the groove point,
        /// and GetGroovePoints requires 129 of width per groove.
        /// </summary>
        static double V3Width = 129;
        /// <summary>
        /// Depth of the V3 profile; VectorWidth uses 70.1 and GrooveComponentTop returns 70 on the
        /// flat part.
        /// </summary>
        static double V3Height = 70;
        /// <summary>
        /// Sweep of every V3 arc, with the same start angles as the W1 arcs.
        /// </summary>
        static double V3Angle = 70; // 角度は70°固定をデフォルトとする
        /// <summary>
        /// Radius of the V3 center arcs; unlike W1 they are not shifted across the strip, both
        /// centers sit on the groove point line at 70 − 25 = 45 in.
        /// </summary>
        static double V3CenterRadius = 25;
        /// <summary>
        /// Radius of the V3 side arcs, centered 31 along Vector from the groove point line and 64.5
        /// to each side.
        /// </summary>
        static double V3SideRadius = 31;

        static double V3Ridge = 85;

        /// <summary>
        /// Edge flag that AddShadingItemsToShadingEntity treats as sharp, like BorderEdgeFlag;
        /// CreatePolyMesh itself assigns only the border and smooth flags.
        /// </summary>
        const Math.Mesh.FaceEdgeFlags SolidEdgeFlag = (Math.Mesh.FaceEdgeFlags)1;
        /// <summary>
        /// Given to the left-edge side of every quad and to the strip's first and last cross edges,
        /// so those edges count as sharp in shading.
        /// </summary>
        const Math.Mesh.FaceEdgeFlags BorderEdgeFlag = (Math.Mesh.FaceEdgeFlags)16;
        /// <summary>
        /// Given to the right-edge side and to cross edges shared by two neighbouring quads;
        /// shading welds vertices across these when the face normals agree.
        /// </summary>
        const Math.Mesh.FaceEdgeFlags SmoothEdgeFlag = (Math.Mesh.FaceEdgeFlags)256;
        /// <summary>
        /// Result of Contains3D for which Explode2D emits nothing.
        /// </summary>
        const Math.Rectangle.ContainsRes OutOfRange = (Math.Rectangle.ContainsRes)2;

        /// <summary>
        /// 基準点
        /// </summary>
        public Math.Point BasePoint;
        /// <summary>
        /// 法線方向
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// 横向き方向
        /// </summary>
        public Math.Point Vector;
        /// <summary>
        /// 色
        /// </summary>
        public short PenColor;
        /// <summary>
        /// 線幅
        /// </summary>
        public short PenWidth;
        /// <summary>
        /// 線種
        /// </summary>
        public short PenPattern;
        /// <summary>
        /// 塗りパターン
        /// </summary>
        public short HatchStyle;
        /// <summary>
        /// 塗りパターンのピッチ
        /// </summary>
        public float HatchPitch;
        /// <summary>
        /// 塗りパターンの太さ
        /// </summary>
        public short HatchWidth;
        /// <summary>
        /// 色替えに使う色
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// 下端線の表示方法
        /// </summary>
        public BottomEdgeTypeFlag BottomEdgeType;
        /// <summary>
        /// 下端線・溝（上面）の種類
        /// </summary>
        public GrooveTypeFlag GrooveType;
        /// <summary>
        /// 切込（上面）の有無
        /// </summary>
        public EdgeTypeFlag EdgeType;
        /// <summary>
        /// 下端線・溝（溝中心周辺）の種類
        /// </summary>
        public GrooveTypeFlag NotchType;
        /// <summary>
        /// 切込・角丸の半径
        /// </summary>
        public double EdgeRadius;
        /// <summary>
        /// 形状の種類
        /// false:斜め直線, true:傾斜辺を円弧で表現
        /// </summary>
        public bool ShapeType;
        /// <summary>
        /// スカート高さ
        /// </summary>
        public double SkirtHeight;
        /// <summary>
        /// 補強線１オフセット
        /// </summary>
        public double Offset1;
        /// <summary>
        /// 補強線２オフセット
        /// </summary>
        public double Offset2;

        /// <summary>
        /// 溝（中心）までの距離を底面幅で比率化した数値
        /// </summary>
        public List<double> GrooveWidths = new List<double>();

        /// <summary>
        /// Strip width along YVector, split half to each side of BasePoint; GrooveWidths fractions
        /// are multiplied by it, and width must be set before height and radius because their
        /// setters clamp against it.
        /// </summary>
        double width;
        /// <summary>
        /// Rise of the slope at half width; kept in step with radius by HeightToRadius and
        /// RadiusToHeight, and 0 together with radius 0 means a flat strip.
        /// </summary>
        double height;
        /// <summary>
        /// Radius of the slope circle used when ShapeType is true; the Radius setter keeps nonzero
        /// values at or above width.
        /// </summary>
        double radius;

        /// <summary>
        /// 面の線状形？を示すパラメータ
        /// </summary>
        public override bool Is2D => false;
        /// <summary>
        /// 横向きに直角の方向
        /// </summary>
        public Math.Point YVector { get { var result = Math.Point.Cross(Normal, Vector); GC.KeepAlive(this); return result; } }
        /// <summary>
        /// 溝の縦幅
        /// </summary>
        public double VectorWidth
        {
            // Length of the strip along −Vector from BasePoint, chosen so that the profile
            // relevant to the current BottomEdgeType fits.
            get
            {
                // Depth of the upper groove profile plus 0.1: 98.1 for W1, 70.1 for V3, 0 for
                // other types.
                double grooveWidth = 0;
                switch (GrooveType)
                {
                    case GrooveTypeFlag.W1:
                        grooveWidth = (W1Height+0.1);
                        break;
                    case GrooveTypeFlag.V3:
                        grooveWidth = (V3Height+0.1);
                        break;
                }

                // Half width of the notch profile: (195 + 28) × 0.5 = 111.5 for W1, 64.5 for V3, 0
                // otherwise.
                double notchWidth = 0;
                switch (NotchType)
                {
                    case GrooveTypeFlag.W1:
                        notchWidth = (W1MaxWidth + W1SideArc * 2) * 0.5;
                        break;
                    case GrooveTypeFlag.V3:
                        notchWidth = V3Width * 0.5;
                        break;
                }

                double assumedWidth;
                switch (BottomEdgeType)
                {
                    case BottomEdgeTypeFlag.Edge:
                        {
                            // With a corner cut (EdgeType not Edge) the larger of the groove depth
                            // and EdgeRadius is used; e.g. a W1 groove (98.1) with EdgeRadius 150
                            // gives 150, with EdgeRadius 50 gives 98.1. EdgeType Edge always takes
                            // the groove depth.
                            if( EdgeType != EdgeTypeFlag.Edge && grooveWidth < EdgeRadius)
                            {
                                assumedWidth = EdgeRadius;
                            }
                            else
                            {
                                assumedWidth = grooveWidth;
                            }
                        }
                        break;
                    case BottomEdgeTypeFlag.Partition1:
                        {
                            // Partition1 uses only the notch, so Partition1 with NotchType None
                            // comes out 0 here and falls back to 120 below.
                            assumedWidth = notchWidth;
                        }
                        break;
                    case BottomEdgeTypeFlag.Partition2:
                        {
                            // Partition2 takes the larger of the two; a W1 groove with a W1 notch
                            // gives max(98.1, 111.5) = 111.5.
                            if (grooveWidth < notchWidth)
                            {
                                assumedWidth = notchWidth;
                            }
                            else
                            {
                                assumedWidth = grooveWidth;
                            }
                        }
                        break;
                    // Bottom, None, Outside and any other value give 0.
                    default:
                        assumedWidth = 0;
                        break;
                }
                // Any zero result, such as no groove under Edge or no notch under Partition1,
                // becomes a fixed 120 so the strip keeps a nonzero length.
                if( assumedWidth == 0)
                {
                    assumedWidth = 120;
                }
                return assumedWidth;
            }
        }
        /// <summary>
        /// 溝の縦幅
        /// </summary>
        public double GrooveHeight
        {
            get
            {
                // Depth of the upper groove profile without the 0.1 margin; 0 for None and the two
                // fill types.
                switch (GrooveType)
                {
                    case GrooveTypeFlag.W1:
                        return W1Height;
                    case GrooveTypeFlag.V3:
                        return V3Height;
                }
                return 0;
            }
        }
        /// <summary>
        /// 溝の横幅
        /// </summary>
        public double GrooveWidth
        {
            get
            {
                // Full groove width including both W1 side arcs (223), or V3Width (129); 0 when
                // there is no profile.
                switch (GrooveType)
                {
                    case GrooveTypeFlag.W1:
                        return W1MaxWidth + W1SideArc * 2;
                    case GrooveTypeFlag.V3:
                        return V3Width;
                }
                return 0;
            }
        }
        /// <summary>
        /// 溝中心底面が段付きの場合の縦幅
        /// </summary>
        public double NotchGrooveHeight
        {
            get
            {
                // Same depth lookup as GrooveHeight but keyed on NotchType; the Notch setter keeps
                // this distance free at each end of the strip.
                switch (NotchType)
                {
                    case GrooveTypeFlag.W1:
                        return W1Height;
                    case GrooveTypeFlag.V3:
                        return V3Height;
                }
                return 0;
            }
        }
        /// <summary>
        /// 溝中心底面が段付きの場合の横幅
        /// </summary>
        public double NotchGrooveWidth
        {
            get
            {
                // Full notch width keyed on NotchType; NotchComponent returns half of it at a
                // matched corner.
                switch (NotchType)
                {
                    case GrooveTypeFlag.W1:
                        return W1MaxWidth + W1SideArc * 2;
                    case GrooveTypeFlag.V3:
                        return V3Width;
                }
                return 0;
            }
        }
        /// <summary>
        /// 区分数を returnする
        /// </summary>
        public int Notch
        {
            get
            {
                // The groove count is the number of stored fractions, so it stays valid after
                // Read, Reverse or direct edits have moved them away from even spacing.
                int count = GrooveWidths.Count; GC.KeepAlive(this); return(count);
            }
            set
            {
                // Only a change in count rebuilds the list; assigning the current count keeps any
                // custom positions.
                if (GrooveWidths.Count != value)
                {
                    GrooveWidths.Clear();


                    // With a notch, NotchGrooveHeight is reserved at both ends and the rest split
                    // into value + 1 gaps, so the fractions depend on width at call time; e.g.
                    // width 1000, V3 notch (70), value 3: interval (1000 − 140)/4 = 215, fractions
                    // 0.285, 0.5, 0.715.
                    if (NotchType != GrooveTypeFlag.None)
                    {
                        double interval = (width - NotchGrooveHeight * 2) / (value + 1);
                        for (int notchCode = 1; notchCode < value + 1; notchCode++)
                        {
                            double draw = (NotchGrooveHeight + notchCode * interval) / width;
                            GrooveWidths.Add(draw);
                        }
                    }
                    else
                    {
                        // Without a notch the fractions reduce to i/(value + 1): value 3 gives
                        // 0.25, 0.5, 0.75, and value 0 leaves the list empty.
                        double interval = width / (value + 1);
                        for (int notchCode = 1; notchCode < value + 1; notchCode++)
                        {
                            GrooveWidths.Add(notchCode * interval / width);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 底面描画幅
        /// </summary>
        public double Width
        {
            get => width;
            set
            {
                // Assigning a different width re-derives radius from the current height at the new
                // width; height itself is not clamped here, so a later Height assignment is what
                // enforces height ≤ width.
                if (width != value)
                {
                    width = value;
                    HeightToRadius();
                }
            }
        }
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get => height;
            set
            {
                // Values above the current width are clamped to it (width 300, value 500 → 300)
                // before radius is re-derived, which is why callers assign width before height.
                if (height != value)
                {
                    // 高さが底面幅より大きい場合は補正して追加
                    var tempWidth = width;
                    if (value > tempWidth)
                    {
                        height = tempWidth;
                    }
                    else
                    {
                        height = value;
                    }
                    HeightToRadius();
                }
            }
        }
        /// <summary>
        /// 半径
        /// </summary>
        public double Radius
        {
            get => radius;

            set
            {
                // A nonzero value below width is raised to width (width 300, value 200 → 300); 0
                // or anything at or above width is kept. Height is then recomputed from the new
                // radius, so assigning Radius after Height replaces the height just set when the
                // two disagree.
                if (radius != value)
                {
                    var tempWidth = width;
                    // 半径が底面幅より小さい場合は補正して追加
                    if (value < tempWidth && value != 0)
                    {
                        radius = tempWidth;
                    }
                    else
                    {
                        radius = value;
                    }
                    RadiusToHeight();
                }
            }
        }
        /// <summary>
        /// 最高到達点（スカートは含まない）
        /// </summary>
        public Math.Point TopPoint {
            get
            {
                // Like the other 3D corner points, the plane point is lifted along Normal by the
                // slope at that point and then by SkirtComponent; the top and bottom pair measure
                // the slope from BasePoint.
                Math.Point slope = SlopeComponentCenter(PlaneTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 最低到達点（スカートは含まない）
        /// </summary>
        public Math.Point BottomPoint
        {
            get
            {
                // Same construction as TopPoint at the other end of the width.
                Math.Point slope = SlopeComponentCenter(PlaneBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 左の最低到達点（スカートは含まない）
        /// </summary>
        public Math.Point LeftBottomPoint
        {
            get
            {
                // Left-edge points use SlopeComponentLeft, which measures the slope from
                // PlaneLeftPoint rather than from BasePoint.
                Math.Point slope = SlopeComponentLeft(PlaneLeftBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneLeftBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 左の最高到達点（スカートは含まない）
        /// </summary>
        public Math.Point LeftTopPoint
        {
            get
            {
                Math.Point slope = SlopeComponentLeft(PlaneLeftTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneLeftTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 右の最低到達点（スカートは含まない）
        /// </summary>
        public Math.Point RightBottomPoint
        {
            get
            {
                // Right-edge points measure the slope from BasePoint, matching the right-hand mesh
                // vertices built with SlopeComponentCenter.
                Math.Point slope = SlopeComponentRight(PlaneRightBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneRightBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 右の最高到達点（スカートは含まない）
        /// </summary>
        public Math.Point RightTopPoint
        {
            get
            {
                Math.Point slope = SlopeComponentRight(PlaneRightTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = PlaneRightTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 基線の位置を出す（スカートは含む）
        /// </summary>
        public Math.Point LeftCenterPoint
        {
            get
            {
                // Moves back from BasePoint by VectorWidth along Vector, the same offset as
                // PlaneLeftPoint, with no slope or skirt applied.
                Math.Point normal = Vector * VectorWidth;
                Math.Point result = BasePoint - normal;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での上端の位置
        /// </summary>
        public Math.Point PlaneTopPoint
        {
            get
            {
                // Half the width along YVector from BasePoint; GrooveWidths fractions are measured
                // from here toward PlaneBottomPoint.
                Math.Point component = YVector * (width * 0.5);
                Math.Point result = BasePoint + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での下端の位置
        /// </summary>
        public Math.Point PlaneBottomPoint
        {
            get
            {
                Math.Point component = YVector * (width * 0.5);
                Math.Point result = BasePoint - component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での左端の下端の位置
        /// </summary>
        public Math.Point PlaneLeftBottomPoint
        {
            get
            {
                // The left edge lies VectorWidth behind BasePoint along Vector; e.g. width 400 and
                // VectorWidth 120 put this at BasePoint − 120·Vector − 200·YVector.
                Math.Point yComponent = YVector * (width * 0.5);
                Math.Point component = Vector * VectorWidth;
                Math.Point result = BasePoint - component - yComponent;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での左端の上端の位置
        /// </summary>
        public Math.Point PlaneLeftTopPoint
        {
            get
            {
                Math.Point yComponent = YVector * (width * 0.5);
                Math.Point component = Vector * VectorWidth;
                Math.Point result = BasePoint - component + yComponent;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での右端の下端の位置
        /// </summary>
        public Math.Point PlaneRightBottomPoint
        {
            get
            {
                // The right edge stays on BasePoint's line, so its ends are offset only along
                // YVector.
                Math.Point component = YVector * (width * 0.5);
                Math.Point result = BasePoint - component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での右端の上端の位置
        /// </summary>
        public Math.Point PlaneRightTopPoint
        {
            get
            {
                Math.Point component = YVector * (width * 0.5);
                Math.Point result = BasePoint + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での上端の位置
        /// </summary>
        public Math.Point OffsetPlaneTopPoint
        {
            get
            {
                // Offset2 pulls the top end inward: width 400 with Offset2 20 puts this point 180
                // along YVector from BasePoint.
                Math.Point component = YVector * Offset2;
                Math.Point result = PlaneTopPoint - component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での下端の位置
        /// </summary>
        public Math.Point OffsetPlaneBottomPoint
        {
            get
            {
                // Offset1 pulls the bottom end inward by the same rule; CreatePolyMesh starts its
                // samples from these two points and drops any sample that projects outside them,
                // so the mesh covers only the part between the offsets.
                Math.Point component = YVector * Offset1;
                Math.Point result = PlaneBottomPoint + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での左端の下端の位置
        /// </summary>
        public Math.Point OffsetPlaneLeftBottomPoint
        {
            get
            {
                // The left offset pair forms the segment that CreatePolyMesh projects every sample
                // onto and tests each projection against.
                Math.Point yComponent = YVector * Offset1;
                Math.Point result = PlaneLeftBottomPoint + yComponent;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での左端の上端の位置
        /// </summary>
        public Math.Point OffsetPlaneLeftTopPoint
        {
            get
            {
                Math.Point yComponent = YVector * Offset2;
                Math.Point result = PlaneLeftTopPoint - yComponent;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での右端の下端の位置
        /// </summary>
        public Math.Point OffsetPlaneRightBottomPoint
        {
            get
            {
                Math.Point component = YVector * Offset1;
                Math.Point result = PlaneRightBottomPoint + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 平面での右端の上端の位置
        /// </summary>
        public Math.Point OffsetPlaneRightTopPoint
        {
            get
            {
                Math.Point component = YVector * Offset2;
                Math.Point result = PlaneRightTopPoint - component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 中間での左の位置
        /// </summary>
        public Math.Point PlaneLeftPoint
        {
            get
            {
                // Reference point for SlopeComponentLeft: the midpoint of the left edge.
                Math.Point component = Vector * VectorWidth;
                Math.Point result = BasePoint - component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 中間での右の位置
        /// </summary>
        public Math.Point PlaneRightPoint
        {
            get
            {
                // The right edge's midpoint is BasePoint itself.
                Math.Point component = BasePoint;
                return component;
            }
        }
        /// <summary>
        /// 左の上端を指す
        /// </summary>
        public Math.Point OffsetTopPoint
        {
            get
            {
                // Offset top and bottom points take the slope from the left edge's reference
                // (PlaneLeftPoint), whereas TopPoint and BottomPoint measure from BasePoint.
                Math.Point slope = SlopeComponentLeft(OffsetPlaneTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        public Math.Point OffsetBottomPoint
        {
            get
            {
                Math.Point slope = SlopeComponentLeft(OffsetPlaneBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        public Math.Point OffsetLeftBottomPoint
        {
            get
            {
                Math.Point slope = SlopeComponentLeft(OffsetPlaneLeftBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneLeftBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        public Math.Point OffsetLeftTopPoint
        {
            get
            {
                Math.Point slope = SlopeComponentLeft(OffsetPlaneLeftTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneLeftTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        public Math.Point OffsetRightBottomPoint
        {
            get
            {
                // Right offset points use SlopeComponentRight; AddSearchPoints offers the offset
                // points as snap targets when the matching offset is nonzero.
                Math.Point slope = SlopeComponentRight(OffsetPlaneRightBottomPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneRightBottomPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        public Math.Point OffsetRightTopPoint
        {
            get
            {
                Math.Point slope = SlopeComponentRight(OffsetPlaneRightTopPoint);
                Math.Point component = SkirtComponent;
                Math.Point result = OffsetPlaneRightTopPoint + slope + component;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// スカートの成分を returnする
        /// </summary> 
        public Math.Point SkirtComponent { get { var component = Normal * SkirtHeight; GC.KeepAlive(this); return(component); } }

        /// <summary>
        /// ポリゴンメッシュを作成する
        /// </summary>
        /// <returns></returns>
        Math.PolygonMesh CreatePolyMesh()
        {
            // Builds the strip as a single row of quads between the left and right offset edges.
            // Sample positions across the width come from the profile arcs; each is projected onto
            // both long edges, the left vertex is displaced by slope, groove, edge-cut or notch
            // offsets, while the right vertex gets only slope and skirt.
            Math.PolygonMesh result = new Math.PolygonMesh();
            // Re-derives height from radius first, so the straight-slope formula and TopPoint
            // agree with the current radius.
            RadiusToHeight();

            PointArray points = new PointArray();
            PointArray points1;
            PointArray points2;

            //各x座標に垂線を引き、z座標の値を求めて配置

            points.Add(OffsetPlaneTopPoint);
            // The two offset ends are always sampled, giving the strip its outer rows.
            points.Add(OffsetPlaneBottomPoint);

            PointArray zigzagPoints;
            if (GrooveType != GrooveTypeFlag.None )
            {
                // Empty when the grooves do not fit (width < Notch × groove width), which leaves
                // the strip without groove rows.
                zigzagPoints = GetGroovePoints();
                //溝中心間の線の移動
                for (int grooveIndex = 0; grooveIndex < zigzagPoints.Count; grooveIndex++)
                {
                    // Each groove contributes the divided points of its four arcs so that mesh
                    // rows fall on the curved parts of the profile, where GrooveComponentTop later
                    // evaluates the depth.
                    Math.Arc arrayR = GetArcTopR(zigzagPoints[grooveIndex]);
                    points1 = arrayR.Divide();
                    Math.Arc arrayL = GetArcTopL(zigzagPoints[grooveIndex]);
                    points2 = arrayL.Divide();
                    Math.Arc arrayCR = GetArcTopCR(zigzagPoints[grooveIndex]);
                    PointArray points3 = arrayCR.Divide();

                    Math.Arc arrayCL = GetArcTopCL(zigzagPoints[grooveIndex]);
                    PointArray points4 = arrayCL.Divide();
                    points.Add(points1);
                    points.Add(points3);
                    points.Add(points4);
                    points.Add(points2);
                }
            }
            // Edge mode adds corner arcs: BottomEdge or R sample GetArcEdgeTopL, TopEdge or R
            // sample GetArcEdgeBottomL; the other bottom types sample the notch arcs instead.
            if (BottomEdgeType == BottomEdgeTypeFlag.Edge)
            {
                if (EdgeType == EdgeTypeFlag.BottomEdge || EdgeType == EdgeTypeFlag.R)
                {
                    Math.Arc arc = GetArcEdgeTopL();
                    PointArray edge = arc.Divide();
                    points.Add(edge);
                }
                if (EdgeType == EdgeTypeFlag.TopEdge || EdgeType == EdgeTypeFlag.R)
                {
                    Math.Arc arc = GetArcEdgeBottomL();
                    PointArray edge = arc.Divide();
                    points.Add(edge);
                }
            }
            else
            {
                if (NotchType != GrooveTypeFlag.None)
                {
                    Math.Arc arcTopR = GetArcTopNotchR();
                    PointArray outputTopR = arcTopR.Divide();
                    Math.Arc arcTopCR = GetArcTopNotchCR();
                    PointArray outputTopCR = arcTopCR.Divide();
                    Math.Arc arcBottomL = GetArcBottomNotchL();
                    PointArray outputBottonL = arcBottomL.Divide();
                    Math.Arc arcBottomCL = GetArcBottomNotchCL();
                    PointArray outputBottonCL = arcBottomCL.Divide();
                    points.Add(outputTopR );
                    points.Add(outputTopCR);
                    points.Add(outputBottonL);
                    points.Add(outputBottonCL);
                    // Adds one sample 0.1 beyond the start of the top center notch arc (toward
                    // −YVector) and one 0.1 beyond the end of the bottom center arc (toward
                    // +YVector), giving rows just past those arc ends.
                    Math.Point yComponent = -YVector * 0.1;
                    Math.Point addPoints = arcTopCR.S + yComponent;
                    points.Add(addPoints);
                    yComponent = YVector * 0.1;
                    addPoints = arcBottomCL.E + yComponent;
                    points.Add(addPoints);
                }
            }

            // The curved slope contributes its own divided semicircle so rows follow the arc; the
            // straight slope needs no extra samples because its rise is linear in distance.
            if (ShapeType == true)
            {
                if (height != 0 || radius != 0)
                {
                    Math.Arc halfArc = GetArcSlope(BasePoint);
                    PointArray halfCirclePoints = halfArc.Divide();
                    points.Add(halfCirclePoints);
                }
            }

            Math.Point vector = -YVector;
            // Orders all samples along −YVector so consecutive entries are neighbouring rows.
            points.Sort(vector);

            PointArray workPoints1 = new PointArray();
            PointArray workPoints2 = new PointArray();

            for (int i = 0; i < points.Count; ++i)
            {
                Math.Point workPoints = points[i];
                // Each sample is projected onto the left offset edge and kept only if the
                // projection lies on that segment; the same sample's projection onto the right
                // offset edge becomes its partner, so the two lists are filled in step.
                Math.Point projectPoints = Math.Line.Project(OffsetPlaneLeftTopPoint, OffsetPlaneLeftBottomPoint, workPoints);
                if (Math.Line.IsOnLine(OffsetPlaneLeftTopPoint, OffsetPlaneLeftBottomPoint, projectPoints))
                {
                    workPoints1.Add(projectPoints);
                    Math.Point workPoints2v2 = points[i];
                    Math.Point projectPointsv2 = Math.Line.Project(OffsetPlaneRightTopPoint, OffsetPlaneRightBottomPoint, workPoints2v2);
                    workPoints2.Add(projectPointsv2);
                }
            }

            // Collapses samples lying near each other in each list before quads are built.
            workPoints1.RemoveNearPoint(true);
            workPoints2.RemoveNearPoint(true);
            int grooveCode = 0;
            int grooveCode1;
            // At least two rows are needed; with fewer the returned mesh is empty.
            if ( 1 < workPoints1.Count )
            {
                grooveCode1 = 1;
                do
                {
                    // Quad corners run left-next, left-current, right-current, right-next, which
                    // fixes the winding and the edge order the flags below refer to.
                    Math.Point left = workPoints1[grooveCode1];
                    Math.Point left2 = workPoints1[grooveCode];
                    Math.Point right = workPoints2[grooveCode];
                    Math.Point right2 = workPoints2[grooveCode1];

                    // Left vertices take the slope measured from PlaneLeftPoint, right vertices
                    // the slope measured from BasePoint.
                    if (height != 0 || radius != 0)
                    {
                        Math.Point slopePoints = SlopeComponentLeft(workPoints1[grooveCode1]);
                        left.op_AdditionAssignment(slopePoints);
                        Math.Point slopePoints2 = SlopeComponentLeft(workPoints1[grooveCode]);
                        left2.op_AdditionAssignment(slopePoints2);
                        Math.Point slopePoints3 = SlopeComponentCenter(workPoints2[grooveCode]);
                        right.op_AdditionAssignment(slopePoints3);
                        Math.Point slopePoints4 = SlopeComponentCenter(workPoints2[grooveCode1]);
                        right2.op_AdditionAssignment(slopePoints4);
                    }

                    // Groove depth is applied to the left edge only; Partition1 subtracts it,
                    // every other bottom type adds it.
                    if (GrooveType != GrooveTypeFlag.None)
                    {
                        if (BottomEdgeType == BottomEdgeTypeFlag.Partition1)
                        {
                            Math.Point slopePoints = GrooveComponentTop(workPoints1[grooveCode1]);
                            left.op_SubtractionAssignment(slopePoints);
                            Math.Point slopePoints2 = GrooveComponentTop(workPoints1[grooveCode]);
                            left2.op_SubtractionAssignment(slopePoints2);
                        }
                        else
                        {
                            Math.Point slopePoints = GrooveComponentTop(workPoints1[grooveCode1]);
                            left.op_AdditionAssignment(slopePoints);
                            Math.Point slopePoints2 = GrooveComponentTop(workPoints1[grooveCode]);
                            left2.op_AdditionAssignment(slopePoints2);
                        }
                    }
                    // Corner cuts apply only in Edge mode; in the other modes a notch profile is
                    // applied when NotchType is set. All these offsets are evaluated at the
                    // undisplaced projected point, not at the vertex already moved.
                    if (BottomEdgeType == BottomEdgeTypeFlag.Edge)
                    {
                        if (EdgeType == EdgeTypeFlag.BottomEdge || EdgeType == EdgeTypeFlag.R)
                        {
                            Math.Point pointsDiff = EdgeComponentTop(workPoints1[grooveCode1]);
                            left.op_AdditionAssignment(pointsDiff);
                            Math.Point pointsDiff2 = EdgeComponentTop(workPoints1[grooveCode]);
                            left2.op_AdditionAssignment(pointsDiff2);
                        }
                        if (EdgeType == EdgeTypeFlag.TopEdge || EdgeType == EdgeTypeFlag.R)
                        {
                            Math.Point pointsDiff = EdgeComponentBottom(workPoints1[grooveCode1]);
                            left.op_AdditionAssignment(pointsDiff);
                            Math.Point pointsDiff2 = EdgeComponentBottom(workPoints1[grooveCode]);
                            left2.op_AdditionAssignment(pointsDiff2);
                        }
                    }
                    else
                    {
                        if (NotchType != GrooveTypeFlag.None)
                        {
                            Math.Point formerPointsDiff = NotchComponent(workPoints1[grooveCode1]);
                            left.op_AdditionAssignment(formerPointsDiff);
                            Math.Point latterPointsDiff = NotchComponent(workPoints1[grooveCode]);
                            left2.op_AdditionAssignment(latterPointsDiff);
                        }
                    }
                    // The skirt lifts all four corners equally along Normal.
                    if (SkirtHeight != 0)
                    {
                        Math.Point component = SkirtComponent;
                        left.op_AdditionAssignment(component);
                        Math.Point component2 = SkirtComponent;
                        left2.op_AdditionAssignment(component2);
                        Math.Point component3 = SkirtComponent;
                        right.op_AdditionAssignment(component3);
                        Math.Point component4 = SkirtComponent;
                        right2.op_AdditionAssignment(component4);
                    }
                    PointF pointF = (PointF)left;
                    Math.PolygonMesh.Vertex polyMesh1 = result.AddVertex(pointF, true);
                    PointF pointF2 = (PointF)left2;
                    Math.PolygonMesh.Vertex polyMesh2 = result.AddVertex(pointF2, true);
                    PointF pointF3 = (PointF)right;
                    Math.PolygonMesh.Vertex polyMesh3 = result.AddVertex(pointF3, true);
                    PointF pointF4 = (PointF)right2;
                    Math.PolygonMesh.Vertex polyMesh4 = result.AddVertex(pointF4, true);
                    // Edge 0 (left side) is always a border; edge 1 is the current row and a
                    // border only on the first quad; edge 3 is the next row and a border only on
                    // the last quad (grooveCode + 2 equals the row count); the right side is
                    // smooth. E.g. 4 rows give 3 quads, the first and third carrying the outer
                    // borders.
                    Math.Mesh.FaceEdgeFlags faceEdgeFlags = ((grooveCode == 0) ? BorderEdgeFlag : SmoothEdgeFlag);
                    Math.Mesh.FaceEdgeFlags faceEdgeFlags2 = ((grooveCode + 2 == workPoints1.Count) ? BorderEdgeFlag : SmoothEdgeFlag);
                    result.AddFace(polyMesh1, polyMesh2, polyMesh3, polyMesh4, BorderEdgeFlag, faceEdgeFlags, SmoothEdgeFlag, faceEdgeFlags2);

                    // Advances to the next pair of rows.
                    grooveCode = grooveCode1;
                    grooveCode1 = grooveCode1 + 1;
                }
                while (grooveCode1 < workPoints1.Count);
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 最背面へのポリゴンメッシュを作成する
        /// </summary>
        /// <returns></returns>
        Math.PolygonMesh CreatePolyMeshForCG()
        {
            // Builds a second copy of the strip one unit further along Normal by temporarily
            // shifting BasePoint; the subtraction afterwards restores BasePoint so later calls see
            // the original position.
            Math.Point addNormal = Normal * 1.0;
            BasePoint.op_AdditionAssignment(addNormal);
            Math.PolygonMesh polyMeshHighest = CreatePolyMesh();
            Math.Point  addNormal1 = Normal * 1.0;
            BasePoint.op_SubtractionAssignment(addNormal1);
            // Reversing every face flips its winding, so this copy faces the opposite way; shading
            // merges it in as the back side.
            for (int j = 0; j < polyMeshHighest.FaceCount; j++)
            {
                polyMeshHighest.ReverseAtFace(j);
            }
            GC.KeepAlive(this);
            return polyMeshHighest;
        }

        /// <summary>
        /// 上面の上R（R78, 250度から140度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopR(Math.Point point)
        {
            // Side arc on the +YVector side of a groove point. W1: center at point + 111.5·YVector
            // + 20·Vector, radius 20, from 90° sweeping 70°, in the plane with normal Normal and
            // YVector as angle reference. V3: center at point + 64.5·YVector + 31·Vector, radius
            // 31. Other groove types get a default Arc.
            switch (GrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point arcXVector = Vector * W1SideRadius;
                        Math.Point arcCenter = point + YVector * (W1SideArc + W1MaxWidth * 0.5) + arcXVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = W1Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point arcXVector = Vector * V3SideRadius;
                        Math.Point arcCenter = point + (YVector * (V3Width * 0.5)) + arcXVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = V3Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
            }

            return new Math.Arc();
        }

        /// <summary>
        /// 上面の真ん中R（R78, 250度から140度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopCR(Math.Point point)
        {
            // Center arc on the +YVector side: W1 center at point + 39.36·YVector + 68·Vector,
            // radius 30, start 270°; V3 center at point + 45·Vector with radius 25 and no sideways
            // shift.
            switch (GrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        double yComponent = W1Height - W1CenterRadius;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point center = point + YVector * (W1MinWidth * 0.5 - W1CenterArc) + xComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = W1Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = YVector;

                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        double yComponent = V3Height - V3CenterRadius;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point center = point + xComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = V3Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
            }
            return new Math.Arc();
        }

        /// <summary>
        /// 上面の真ん中L（R78, 50度から320度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopCL(Math.Point point)
        {
            // W1 mirror of GetArcTopCR toward −YVector, starting at 200°; the V3 center is the
            // same as in GetArcTopCR.
            switch (GrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        double yComponent = W1Height - W1CenterRadius;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point center = point - YVector * (W1MinWidth * 0.5 - W1CenterArc) + xComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = W1Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        double yComponent = V3Height - V3CenterRadius;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point center = point + xComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = V3Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
            }
            return new Math.Arc();
        }

        /// <summary>
        /// 上面の左R（R78, 290度から240度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopL(Math.Point point)
        {
            // Mirror of GetArcTopR on the −YVector side, starting at 20°.
            switch (GrooveType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point arcXVector = Vector * W1SideRadius;
                        Math.Point arcCenter = point - YVector * (W1SideArc + W1MaxWidth * 0.5) + arcXVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = W1Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point arcXVector = Vector * V3SideRadius;
                        Math.Point arcCenter = point - (YVector * (V3Width * 0.5)) + arcXVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = V3Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = YVector;
                        return arc;
                    }
            }

            return new Math.Arc();
        }

        /// <summary>
        /// 傾斜
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcSlope(Math.Point point)
        {
            // Slope circle for ShapeType true: its radius is the current radius and its center
            // sits radius along Normal from the given point, so the circle passes through that
            // point. The arc lies in the plane with normal Vector, uses YVector as angle reference
            // and covers 180° from 180°; the SlopeComponent methods intersect it with a plane
            // through each sample.
            double newRadius = radius;

            Math.Arc arc = new Math.Arc();
            arc.Radius = newRadius;
            arc.StartAngle = 180;
            arc.SweepAngle = 180;
            Math.Point center = point + Normal * newRadius;
            arc.Center = center;
            arc.Normal = Vector ;
            arc.Vector = YVector;

            return arc;
        }
        /// <summary>
        /// 左上部の切り込みの円弧を返す
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcEdgeTopL()
        {
            // Quarter circle of EdgeRadius whose center is EdgeRadius further along −Vector and
            // EdgeRadius in along −YVector from PlaneLeftTopPoint; angles use Vector as reference,
            // 0° to 90°.
            Math.Arc arc = new Math.Arc();

            Math.Point component = -YVector * EdgeRadius;
            Math.Point component2 = -Vector * EdgeRadius;
            Math.Point center = PlaneLeftTopPoint + component2 + component;
            arc.Radius = EdgeRadius;
            arc.StartAngle = 0;
            arc.SweepAngle = 90;
            arc.Center = center;
            arc.Normal = Normal;
            arc.Vector = Vector;
            return arc;
        }

        /// <summary>
        /// 左下部の切り込みの円弧を返す
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcEdgeBottomL()
        {
            // Same construction at PlaneLeftBottomPoint, shifted in along +YVector and covering
            // 270° to 360°.
            Math.Arc arc = new Math.Arc();

            Math.Point component = YVector * EdgeRadius;
            Math.Point component2 = -Vector * EdgeRadius;
            Math.Point center = PlaneLeftBottomPoint + component2 + component;
            arc.Radius = EdgeRadius;
            arc.StartAngle = 270;
            arc.SweepAngle = 90;
            arc.Center = center;
            arc.Normal = Normal;
            arc.Vector = Vector;
            return arc;
        }

        /// <summary>
        /// 上面の上R（R78, 250度から140度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopNotchR()
        {
            // Notch arcs lay the profile along the left edge instead of across the strip, so
            // Vector and YVector swap roles compared with the groove arcs. W1: center at
            // PlaneLeftTopPoint + 111.5·Vector − 20·YVector, radius 20, Vector as angle reference;
            // V3 uses 64.5 and 31.
            switch (NotchType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point arcYVector = -YVector * W1SideRadius;
                        double width = W1SideArc + W1MaxWidth * 0.5;
                        Math.Point arcXVector = Vector * width;
                        Math.Point arcCenter = PlaneLeftTopPoint + arcXVector + arcYVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = W1Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = Vector;

                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point arcYVector = -YVector * V3SideRadius;
                        double width = (V3Width * 0.5);
                        Math.Point arcXVector = Vector * width;
                        Math.Point arcCenter = PlaneLeftTopPoint + arcXVector + arcYVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 90;
                        arc.SweepAngle = V3Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                        return arc;
                    }
            }
            return new Math.Arc();
        }

        /// <summary>
        /// 上面の真ん中R（R78, 250度から140度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcTopNotchCR()
        {
            // W1: center at PlaneLeftTopPoint + 39.36·Vector − 68·YVector, radius 30; V3: 45 in
            // along −YVector with no Vector shift.
            switch (NotchType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point yComponent = -YVector * (W1Height - W1CenterRadius);
                        double width = W1MinWidth * 0.5 - W1CenterArc;
                        Math.Point xComponent = Vector * width;
                        Math.Point center = PlaneLeftTopPoint + xComponent + yComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius =W1CenterRadius ;
                        arc.StartAngle = 270;
                        arc.SweepAngle = W1Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = Vector;

                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point yComponent = -YVector * (V3Height - V3CenterRadius);
                        Math.Point center = PlaneLeftTopPoint + yComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 270;
                        arc.SweepAngle = V3Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                        return arc;
                    }
            }
            return new Math.Arc();
        }

        /// <summary>
        /// 上面の左R（R78, 50度から320度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcBottomNotchL()
        {
            // Bottom-end counterpart of GetArcTopNotchR: subtracting −YVector·radius moves the
            // center 20 (W1) or 31 (V3) in along +YVector from PlaneLeftBottomPoint, start 200°.
            switch (NotchType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point arcYVector = -YVector * W1SideRadius;
                        double yComponent = W1SideArc + W1MaxWidth * 0.5;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point arcCenter = PlaneLeftBottomPoint + xComponent - arcYVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1SideRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = W1Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = Vector;

                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point arcYVector = -YVector * V3SideRadius;
                        double yComponent = V3Width * 0.5;
                        Math.Point xComponent = Vector * yComponent;
                        Math.Point arcCenter = PlaneLeftBottomPoint + xComponent - arcYVector;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3SideRadius;
                        arc.StartAngle = 200;
                        arc.SweepAngle = V3Angle;
                        arc.Center = arcCenter;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                        return arc;
                    }
            }

            return new Math.Arc();
        }

        /// <summary>
        /// 上面の真ん中R（R78, 50度から320度へ回転）
        /// </summary>
        /// <returns></returns>
        Math.Arc GetArcBottomNotchCL()
        {
            // Bottom-end center arc: center 68 (W1, also 39.36 along Vector) or 45 (V3) in along
            // +YVector from PlaneLeftBottomPoint, start 20°.
            switch (NotchType)
            {
                case GrooveTypeFlag.W1:
                    {
                        Math.Point yComponent = -YVector * (W1Height - W1CenterRadius);
                        double width = W1MinWidth * 0.5 - W1CenterArc;
                        Math.Point xComponent = Vector * width;
                        Math.Point center = PlaneLeftBottomPoint + xComponent - yComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = W1CenterRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = W1Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = Vector;

                        return arc;
                    }
                case GrooveTypeFlag.V3:
                    {
                        Math.Point yComponent = -YVector * (V3Height - V3CenterRadius);
                        Math.Point center = PlaneLeftBottomPoint - yComponent;

                        Math.Arc arc = new Math.Arc();
                        arc.Radius = V3CenterRadius;
                        arc.StartAngle = 20;
                        arc.SweepAngle = V3Angle;
                        arc.Center = center;
                        arc.Normal = Normal;
                        arc.Vector = Vector;
                        return arc;
                    }
            }
            return new Math.Arc();
        }

        /// <summary>
        /// 溝の引数点から描かれたポリゴンメッシュを構成した場合の形状の高さを出す
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point GrooveComponentTop(Math.Point point)
        {
            // Returns the offset along Vector that the groove profile imposes on a left-edge
            // sample, or a zero vector when the sample lies outside every groove or before the
            // profile begins.
            Math.Point result = new Math.Point();
            // Defaults to W1 sizes and switches only for V3; CreatePolyMesh calls this only when
            // GrooveType is not None.
            double groveWidth= W1MaxWidth + W1SideArc * 2; // W1 の場合
            double grooveWidthAndHeight = W1Height; // W1 の場合

            if (GrooveType == GrooveTypeFlag.V3)
            {
                grooveWidthAndHeight = V3Height;
                groveWidth= V3Width; // V3 の場合
            }

            double grooveZ;

            // Groove centers are recomputed on every call, that is once per left vertex.
            PointArray grooveCenter = GetGroovePoints();
            int grooveCode = -1;
            int grooveCode1;
            if (0 < grooveCenter.Count)
            {
                double halfWidth = groveWidth * 0.5;
                // A sample belongs to a groove when its distance to the center is under half the
                // full groove width (111.5 for W1, 64.5 for V3); with overlapping grooves the last
                // match wins because the loop does not stop.
                for (grooveCode1 = 0; grooveCode1 < grooveCenter.Count; grooveCode1++)
                {
                    if (grooveCenter[grooveCode1].Distance(point) < halfWidth)
                    {
                        grooveCode = grooveCode1;
                    }
                }

                if (grooveCode != -1)
                {
                    Math.Point pointTop = grooveCenter[grooveCode];
                    // The local names differ from the getter names: arcTopL holds GetArcTopR,
                    // arcTopR holds GetArcTopCR, arcBottomR holds GetArcTopL and arcBottomL holds
                    // GetArcTopCL.
                    Math.Arc arcTopL = GetArcTopR(pointTop);
                    Math.Arc arcTopR = GetArcTopCR(pointTop);
                    Math.Arc arcBottomR = GetArcTopL(pointTop);
                    Math.Arc arcBottomL = GetArcTopCL(pointTop);


                    // Cutting plane through the sample, normal to YVector, used to intersect the
                    // arcs at the sample's position across the strip.
                    Plane plane = new Plane();
                    plane.Point = point;
                    plane.Normal = YVector;

                    Math.Point p1 = PlaneLeftTopPoint;
                    Math.Point p2 = PlaneRightTopPoint;
                    // Distance from the strip's top end line (through the left and right top
                    // points) ranks the sample against the arc end points, choosing which piece of
                    // the profile it falls on.
                    Math.Line line = new Math.Line(p2, p1);

                    // Closer to the top than where the first side arc starts: no displacement.
                    if (line.Distance(point) < line.Distance(arcTopL.S))
                    {
                        GC.KeepAlive(this);
                        return result;
                    }

                    if (line.Distance(point) <= line.Distance(arcTopL.E))
                    {
                        // On the first side arc the offset is the crossing's Vector component
                        // minus the sample's; if the plane misses the arc the result stays zero.
                        PointArray crossPoints2 = arcTopL.GetCrossPoint(plane);
                        if (0 < crossPoints2.Count)
                        {
                            grooveZ = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                            result = Vector * grooveZ;
                        }
                    }
                    else if (line.Distance(point) <= line.Distance(arcTopR.E))
                    {
                        // Between the side arc's end and the center arc's end the offset is
                        // interpolated linearly: ratio 0 gives the side arc end's Vector
                        // component, ratio 1 the center arc end's, halfway their average, each
                        // minus the sample's own component.
                        double ratio = (line.Distance(point) - line.Distance(arcTopL.E)) / (line.Distance(arcTopR.E) - line.Distance(arcTopL.E));
                        double topX = arcTopR.E.ComponentsOfVector(Vector);
                        double topY = arcTopL.E.ComponentsOfVector(Vector);
                        double comRatio = (topY - topX) * (1-ratio)+topX;
                        comRatio = comRatio - point.ComponentsOfVector(Vector); 
                        result = Vector * comRatio;
                    }
                    else if (line.Distance(point) <= line.Distance(arcTopR.S))
                    {
                        PointArray crossPoints2 = arcTopR.GetCrossPoint(plane);
                        if (0 < crossPoints2.Count)
                        {
                            grooveZ = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                            result = Vector * grooveZ;
                        }
                    }
                    else if (line.Distance(point) <= line.Distance(arcBottomL.E))
                    {
                        // Between the two center arcs the profile is flat at the full depth, 98
                        // for W1 or 70 for V3.
                        result = Vector * grooveWidthAndHeight;
                    }
                    else if (line.Distance(point) <= line.Distance(arcBottomL.S))
                    {
                        PointArray crossPoints2 = arcBottomL.GetCrossPoint(plane);
                        if (0 < crossPoints2.Count)
                        {
                            grooveZ = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                            result = Vector * grooveZ;
                        }
                    }
                    else if (line.Distance(point) <= line.Distance(arcBottomR.S))
                    {
                        // Second linear piece: ratio 1 when the distance equals the start of the
                        // arc from GetArcTopCL, ratio 0 at the start of the arc from GetArcTopL,
                        // blending their Vector components in between.
                        double ratio = (line.Distance(point) - line.Distance(arcBottomR.S)) / (line.Distance(arcBottomL.S) - line.Distance(arcBottomR.S));
                        double left = arcBottomL.S.ComponentsOfVector(Vector);
                        double right = arcBottomR.S.ComponentsOfVector(Vector);
                        double comRatio = (right - left) * (1 - ratio) + left;
                        comRatio = comRatio - point.ComponentsOfVector(Vector);
                        result = Vector * comRatio;
                    }
                    else if (line.Distance(point) < line.Distance(arcBottomR.E))
                    {
                        // Past the end of the last side arc nothing matches and the offset stays
                        // zero.
                        PointArray crossPoints2 = arcBottomR.GetCrossPoint(plane);
                        if (0 < crossPoints2.Count)
                        {
                            grooveZ = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                            result = Vector * grooveZ;
                        }
                    }

                    GC.KeepAlive(this);
                    return result;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 傾斜縦方向の高さを出す（中心）
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point SlopeComponentCenter(Math.Point point)
        {
            // Offset along Normal that the slope adds at a sample, measured from BasePoint; zero
            // when both height and radius are 0.
            Math.Point result = new Math.Point();
            if (height == 0 && radius == 0)
            {
                return result;
            }

            double grooveZ;
            PointArray crossPoints;

            if (ShapeType == true)
            {
                // Curved slope: the slope circle is intersected with the plane through the sample
                // normal to YVector, and the first crossing's Normal component minus the sample's
                // is the rise; no crossing leaves zero.
                Plane plane = new Plane();
                plane.Point = point;
                plane.Normal = YVector;

                Math.Arc arc = GetArcSlope(BasePoint);
                crossPoints = arc.GetCrossPoint(plane);
                if (0 < crossPoints.Count)
                {
                    grooveZ = crossPoints[0].ComponentsOfVector(Normal);
                    grooveZ = grooveZ - point.ComponentsOfVector(Normal);
                    result = Normal * grooveZ;
                }
            }
            else
            {
                // Straight slope grows linearly with distance from BasePoint and reaches height at
                // half width: width 400, height 50, a sample 100 away gets 25. The distance is the
                // full 3D distance, so a sample offset along Vector also rises.
                double distance = BasePoint.Distance(point);
                result = Normal * ((distance / (width * 0.5)) * height);
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 傾斜縦方向の高さを出す（スカート）
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point SlopeComponentLeft(Math.Point point)
        {
            // Same computation as SlopeComponentCenter, but the circle and the linear distance are
            // taken from PlaneLeftPoint, the left edge's midpoint, so left-edge samples are
            // measured only by their position across the strip.
            Math.Point result = new Math.Point();
            if (height == 0 && radius == 0)
            {
                return result;
            }

            double grooveZ;
            PointArray crossPoints;

            if (ShapeType == true)
            {
                Plane plane = new Plane();
                plane.Point = point;
                plane.Normal = YVector;

                Math.Point centerPoint = PlaneLeftPoint;
                Math.Arc arc = GetArcSlope(centerPoint);
                crossPoints = arc.GetCrossPoint(plane);
                if (0 < crossPoints.Count)
                {
                    grooveZ = crossPoints[0].ComponentsOfVector(Normal);
                    grooveZ = grooveZ - point.ComponentsOfVector(Normal);
                    result = Normal * grooveZ;
                }
            }
            else
            {
                Math.Point centerPoint = PlaneLeftPoint;
                double distance = centerPoint.Distance(point);
                result = Normal * ((distance / (width * 0.5)) * height);
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 傾斜縦方向の高さを出す（スカート）
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point SlopeComponentRight(Math.Point point)
        {
            // Same computation as SlopeComponentCenter, referenced to BasePoint; used for the
            // right-edge 3D points.
            Math.Point result = new Math.Point();
            if (height == 0 && radius == 0)
            {
                return result;
            }

            double grooveZ;
            PointArray crossPoints;

            if (ShapeType == true)
            {
                Plane plane = new Plane();
                plane.Point = point;
                plane.Normal = YVector;

                Math.Point centerPoint = BasePoint;
                Math.Arc arc = GetArcSlope(centerPoint);
                crossPoints = arc.GetCrossPoint(plane);
                if (0 < crossPoints.Count)
                {
                    grooveZ = crossPoints[0].ComponentsOfVector(Normal);
                    grooveZ = grooveZ - point.ComponentsOfVector(Normal);
                    result = Normal * grooveZ;
                }
            }
            else
            {
                Math.Point centerPoint = BasePoint;
                double distance = centerPoint.Distance(point);
                result = Normal * ((distance / (width * 0.5)) * height);
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 切欠き部分の高さを出す
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point EdgeComponentTop(Math.Point  point)
        {
            // Offset along Vector for a left-edge sample inside the top corner cut.
            Math.Point result = new Math.Point();
            PointArray crossPoints;

            Math.Point a = PlaneLeftTopPoint;
            Math.Point a2 = PlaneTopPoint;
            Math.Line line = new Math.Line(a, a2);

            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = YVector;

            Math.Arc arc = GetArcEdgeTopL();

            // At the corner itself (IsNear PlaneLeftTopPoint) with R or BottomEdge the full
            // EdgeRadius is returned at once.
            if (EdgeType == EdgeTypeFlag.R || EdgeType == EdgeTypeFlag.BottomEdge)
            {
                Math.Point movePoints = PlaneLeftTopPoint;
                if (movePoints.IsNear(point))
                {
                    result = Vector * EdgeRadius;
                    return result;
                }
            }
            // Otherwise only samples closer than EdgeRadius to the top end line (PlaneLeftTopPoint
            // to PlaneTopPoint) are cut: the quarter arc's crossing with the sample plane gives
            // the depth, measured along −Vector and returned as a multiple of Vector.
            if(EdgeRadius > line.Distance(point) )
            {
                crossPoints = arc.GetCrossPoint(plane);
                if (0 < crossPoints.Count)
                {
                    double z = crossPoints[0].ComponentsOfVector(-Vector) - point.ComponentsOfVector(-Vector);
                    result = Vector * z;
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 切欠き部分の高さを出す
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point EdgeComponentBottom(Math.Point point)
        {
            Math.Point result = new Math.Point();
            PointArray crossPoints;

            Math.Point a = PlaneLeftBottomPoint;
            Math.Point a2 = PlaneBottomPoint;
            Math.Line line = new Math.Line(a, a2);

            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = YVector;

            Math.Arc arc = GetArcEdgeBottomL();
            // Unlike the top version, a corner match here only sets the result; the range test
            // below still runs and a crossing found there replaces it.
            if (EdgeType == EdgeTypeFlag.R || EdgeType == EdgeTypeFlag.TopEdge)
            {
                Math.Point movePoints = PlaneLeftBottomPoint;
                if (movePoints.IsNear(point))
                {
                    result = Vector * EdgeRadius;
                }
            }
            // Range is EdgeRadius from the bottom end line, PlaneLeftBottomPoint to
            // PlaneBottomPoint.
            if (EdgeRadius > line.Distance(point))
            {
                crossPoints = arc.GetCrossPoint(plane);
                if (0 < crossPoints.Count)
                {
                    double z = crossPoints[0].ComponentsOfVector(-Vector) - point.ComponentsOfVector(-Vector);
                    result = Vector * z;
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 段付き部分の高さを出す
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Math.Point NotchComponent(Math.Point point)
        {
            // Offset along Vector for a left-edge sample under a stepped notch profile at either
            // end of the strip. The top profile is tested first, then the bottom one, and a bottom
            // match overwrites whatever the top part set.
            Math.Point result = new Math.Point();

            Plane plane = new Plane();
            plane.Point = point;
            plane.Normal = YVector;

            Math.Point p1 = PlaneLeftTopPoint;
            Math.Point p2 = PlaneRightTopPoint;
            Math.Line lineTop = new Math.Line(p2, p1);

            Math.Point p3 = PlaneLeftBottomPoint;
            Math.Point p4 = PlaneRightBottomPoint;
            Math.Line lineBottom = new Math.Line(p4, p3);

            Math.Arc arcTopR = GetArcTopNotchR();
            Math.Arc arcTopCR = GetArcTopNotchCR();
            Math.Arc arcBottomL = GetArcBottomNotchL();
            Math.Arc arcBottomCL = GetArcBottomNotchCL();

            bool isCorner = false;

            // Samples at a cut corner get half the notch width, 111.5 for W1 or 64.5 for V3; the
            // top corner counts for R or BottomEdge, the bottom corner for R or TopEdge, and
            // isCorner skips the second corner test and the top profile.
            if (EdgeType == EdgeTypeFlag.R || EdgeType == EdgeTypeFlag.BottomEdge)
            {
                Math.Point movePoints = PlaneLeftTopPoint;
                if (movePoints.IsNear(point))
                {
                    double z = NotchGrooveWidth * 0.5;
                    result = Vector * z;
                    isCorner = true;
                }
            }

            if (!isCorner && (EdgeType == EdgeTypeFlag.R || EdgeType == EdgeTypeFlag.TopEdge))
            {
                Math.Point movePoints = PlaneLeftBottomPoint;
                if (movePoints.IsNear(point))
                {
                    double z = NotchGrooveWidth * 0.5;
                    result = Vector * z;
                    isCorner = true;
                }
            }

            if (!isCorner)
            {
                // Top profile, ranked by distance from the top end line: on the side arc intersect
                // it; between side arc end and center arc end interpolate (ratio 0 gives the side
                // arc end, 1 the center arc end); on the center arc intersect it; beyond that no
                // change.
                if (lineTop.Distance(point) < lineTop.Distance(arcTopR.E))
                {
                    PointArray crossPoints2 = arcTopR.GetCrossPoint(plane);
                    if (0 < crossPoints2.Count)
                    {
                        double z = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                        result = Vector * z;
                    }
                }
                else if (lineTop.Distance(point) <= lineTop.Distance(arcTopCR.E))
                {
                    double ratio = (lineTop.Distance(point) - lineTop.Distance(arcTopR.E)) / (lineTop.Distance(arcTopCR.E) - lineTop.Distance(arcTopR.E));
                    double left = arcTopR.E.ComponentsOfVector(Vector);
                    double right = arcTopCR.E.ComponentsOfVector(Vector);
                    double z = (left - right) * (1 - ratio) + right;
                    z = z - point.ComponentsOfVector(Vector);
                    result = Vector * z;
                }
                else if (lineTop.Distance(point) < lineTop.Distance(arcTopCR.S))
                {
                    PointArray crossPoints2 = arcTopCR.GetCrossPoint(plane);
                    if (0 < crossPoints2.Count)
                    {
                        double z = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                        result = Vector * z;
                    }
                }
            }

            // Bottom profile, ranked from the bottom end line, runs for every sample including
            // corners: before the side arc's start intersect the side arc; up to the center arc's
            // start interpolate (ratio 0 side arc start, 1 center arc start); up to the center
            // arc's end intersect the center arc.
            if (lineBottom.Distance(point) < lineBottom.Distance(arcBottomL.S))
            {
                PointArray crossPoints2 = arcBottomL.GetCrossPoint(plane);
                if (0 < crossPoints2.Count)
                {
                    double z = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                    result = Vector * z;
                }
            }
            else if (lineBottom.Distance(point) <= lineBottom.Distance(arcBottomCL.S))
            {
                double ratio = (lineBottom.Distance(point) - lineBottom.Distance(arcBottomL.S)) / (lineBottom.Distance(arcBottomCL.S) - lineBottom.Distance(arcBottomL.S));
                double left = arcBottomCL.S.ComponentsOfVector(Vector);
                double right = arcBottomL.S.ComponentsOfVector(Vector);
                double z = (right - left) * (1 - ratio) + left;
                z = z - point.ComponentsOfVector(Vector);
                result = Vector * z;
            }
            else if (lineBottom.Distance(point) < lineBottom.Distance(arcBottomCL.E))
            {
                PointArray crossPoints2 = arcBottomCL.GetCrossPoint(plane);
                if (0 < crossPoints2.Count)
                {
                    double z = crossPoints2[0].ComponentsOfVector(Vector) - point.ComponentsOfVector(Vector);
                    result = Vector * z;
                }
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 高さを半径に変換する
        /// </summary>
        void HeightToRadius()
        {
            // Finds the radius of the circle through the bottom midpoint and the top-end point at
            // the current height whose center lies on the Normal line through the bottom midpoint:
            // the chord's perpendicular bisector is intersected with that line. E.g. half width
            // 200, height 50: r = (200² + 50²)/(2·50) = 425.
            if (height != 0)
            {
                Math.Point midpointBottom = BasePoint + SkirtComponent;
                Math.Point midpointTop = midpointBottom + YVector * (width * 0.5) + Normal * height;
                Math.Line line = new Math.Line(midpointBottom, midpointTop);
                Math.Point midpoint = line.Middle;
                // p equals Vector; crossing the chord with it gives a direction perpendicular to
                // the chord, from which the bisector line is built.
                Math.Point p = midpoint + Vector - midpoint;
                Math.Point diffPoints1 = Math.Point.Cross(midpointBottom - midpointTop, p);
                Math.Point p2 = midpoint + diffPoints1;
                Math.Line line2 = new Math.Line(midpoint, p2);
                Math.Point p3 = Normal * height;
                Math.Point p4 = midpointBottom + p3;
                Math.Line line3 = new Math.Line(midpointBottom, p4);
                Math.Line result = default(Math.Line);
                // When GetCrossPoint reports no crossing, height and radius are both reset to 0,
                // leaving the strip flat.
                if (line2.GetCrossPoint(line3, ref result))
                {
                    radius = result.S.Distance(midpointBottom);
                }
                else
                {
                    height = 0;
                    radius = 0;
                }
            }
            else
            {
                // Height 0 forces radius 0 so the pair stays consistent.
                radius = 0;
            }
        }
        /// <summary>
        /// 半径を高さに変換する
        /// </summary>
        void RadiusToHeight()
        {
            // Measures how far TopPoint sits from PlaneTopPoint and removes the skirt, leaving the
            // slope's rise at the top end. With the curved slope this reads the rise off the
            // circle: radius 425 at half width 200 gives 425 − 375 = 50 at the lower crossing;
            // with the straight slope it returns the existing height.
            if (radius != 0)
            {
                Math.Point point = TopPoint;
                Math.Point pointLeft = PlaneTopPoint;
                double restHeight = SkirtHeight;
                height = pointLeft.Distance(point)- restHeight;
            }
            else
            {
                // Radius 0 means no slope, so height is cleared.
                height = 0;
            }
        }

        /// <summary>
        /// パラメータをチェックする
        /// </summary>
        /// <param name="errs"></param>
        /// <returns></returns>
        public bool CheckParameters(StringCollection errs)
        {
            // Runs every check without stopping at the first failure, appends one message per
            // failed check to errs when errs is not null, and returns false if any check failed.
            bool result = true;
            // Width must be at least 0.01.
            if (width < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("縦に0以下の数値は指定できません");
                }
            }
            if (height < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            // EdgeRadius is checked only when corner cuts are active, that is Edge bottom type
            // with an EdgeType other than Edge.
            if (BottomEdgeType == BottomEdgeTypeFlag.Edge && EdgeType != EdgeTypeFlag.Edge && EdgeRadius < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            if (SkirtHeight < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("スカートの高さに０以下の数値は指定できません");
                }
            }
            if (Offset1 < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("オフセット1に０以下の数値は指定できません");
                }
            }
            if (Offset2 < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("オフセット2に０以下の数値は指定できません");
                }
            }
            if (radius < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            {
                var auxR = radius;
                // A nonzero radius must be at least half the width: width 400 with radius 150
                // fails (300 < 400), radius 200 passes.
                if (0 < auxR && auxR * 2 < width)
                {
                    result = false;
                    if (errs != null)
                    {
                        errs.Add("半径と底面描画幅の関係は、半径が底面描画幅以上である必要があります");
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 溝を返す
        /// </summary>
        /// <returns></returns>
        public PointArray GetGroovePoints()
        {
            // Groove centers on the left edge line: PlaneTopPoint moved down by fraction × width
            // along −YVector and back by VectorWidth along −Vector; e.g. width 1000 and fraction
            // 0.25 put the center 250 below the top end.
            PointArray points = new PointArray();
            double groveWidth = 0;

            // The fit check uses 129 for V3 and 195 (W1MaxWidth, without side arcs) for W1; other
            // types use 0, which passes for any non-negative width.
            switch (GrooveType)
            {
                case GrooveTypeFlag.V3:
                    groveWidth = V3Width;
                    break;

                case GrooveTypeFlag.W1:
                    groveWidth = W1MaxWidth;
                    break;
            }

            double assumedWidth = width;

            // When the grooves cannot fit (width 500 with three W1 grooves needs 585), no points
            // are returned and CreatePolyMesh and GrooveComponentTop then add no groove geometry.
            if (assumedWidth < Notch * groveWidth)
            {
                return points;
            }

            for (int grooveCode = 0; grooveCode < GrooveWidths.Count; grooveCode++)
            {
                Math.Point component = -Vector * VectorWidth;
                Math.Point hightComponent = YVector * (GrooveWidths[grooveCode] * assumedWidth);
                Math.Point point = PlaneTopPoint - hightComponent + component;

                points.Add(point);
            }
            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override Primitive Clone()
        {
            // Creates an empty instance and fills it through Copy.
            TankBottomEdge result = new TankBottomEdge();
            result.Copy(this);
            return result;
        }
        /// <summary>
        /// エイリアスにソースをコピーする
        /// </summary>
        /// <param name="sourcePrimitive">コピー元</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);

            // Fields are copied only when the source is also a TankBottomEdge; otherwise only the
            // base class state is taken.
            TankBottomEdge source = sourcePrimitive as TankBottomEdge;

            if (source != null)
            {
                PenColor = source.PenColor;
                PenWidth = source.PenWidth;
                PenPattern = source.PenPattern;
                HatchStyle = source.HatchStyle;
                HatchPitch = source.HatchPitch;
                HatchWidth = source.HatchWidth;
                CGColor = source.CGColor;
                BasePoint = source.BasePoint;
                Normal = source.Normal;
                Vector = source.Vector;
                //寸法系のパラメータ
                BottomEdgeType = source.BottomEdgeType;
                GrooveType = source.GrooveType;
                EdgeType = source.EdgeType;
                NotchType = source.NotchType;
                EdgeRadius = source.EdgeRadius;
                ShapeType = source.ShapeType;
                SkirtHeight = source.SkirtHeight;
                // Width goes in first, then Height and Radius through their setters, so clamping
                // and recomputation run against the new width; setters that find their value
                // unchanged do nothing.
                double srcWidth = source.width;
                if (width != srcWidth)
                {
                    width = srcWidth;
                    HeightToRadius();
                }
                Height = source.height;
                Radius = source.radius;
                Offset1 = source.Offset1;
                Offset2 = source.Offset2;
                // A new list, so later changes to either object's groove positions do not reach
                // the other.
                GrooveWidths = new List<double>(source.GrooveWidths);
            }
        }

        /// <summary>
        /// レコードを読み込む
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="key"></param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Base class state is read first, then this class's fields under key-prefixed names.
            base.Read(reader, key); //親クラスのＲｅａｄを呼び出し
            reader.ReadInt16(key + "PenColor", ref PenColor); //外形線の色
            reader.ReadInt16(key + "PenWidth", ref PenWidth); //外形線の太さ
            reader.ReadInt16(key + "PenPattern", ref PenPattern);//外形線の線種
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);//塗りパターンＩＤ
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);//塗りパターンのピッチ
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth); //塗りパターンの太さ
            //塗りパターンに使う色
            if (reader.ReadUInt32(key + "CGColor", ref CGColor) == false)
            {
                //塗りパターンに使う色
                if (Application.Colors.IsEnableIndex(PenColor))
                {
                    // When no CGColor entry exists, the pen color's palette entry supplies it as
                    // ARGB; an index the palette rejects gives 0.
                    CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
                }
                else
                {
                    CGColor = 0;
                }
            }

            // BasePoint, Normal, Vector and SkirtHeight are read before the size fields because
            // HeightToRadius and the Height and Radius setters use them.
            reader.ReadPoint(key + "BasePoint", ref BasePoint); //基準位置
            reader.ReadVector(key + "Normal", ref Normal);//法線ＶＥＣＴＯＲ
            reader.ReadVector(key + "Vector", ref Vector);//横向きＶＥＣＴＯＲ
            reader.ReadEnum(key + "BottomEdgeType", ref BottomEdgeType); // 下端線の表示方法
            reader.ReadEnum(key + "GrooveType", ref GrooveType);  // 下端線・溝（上面）の種類
            reader.ReadEnum(key + "EdgeType", ref EdgeType);// 切込（上面）の有無
            reader.ReadEnum(key + "NotchType", ref NotchType); // 下端線・溝（溝中心周辺）の種類
            reader.ReadDouble(key + "EdgeRadius", ref EdgeRadius); // 切込・角丸の半径
            reader.ReadBoolean(key + "ShapeType", ref ShapeType); // 形状の種類
            reader.ReadDouble(key + "SkirtHeight", ref SkirtHeight); // スカート高さ
            // Width, height and radius are replayed in the same order as in Copy; a missing entry
            // leaves the temporary at 0, so a missing height or radius clears that value.
            double tempWidth = 0;
            reader.ReadDouble(key + "TankWidth", ref tempWidth);  //底面描画幅
            if (width != tempWidth)
            {
                width = tempWidth;
                HeightToRadius();
            }
            tempWidth = 0;
            reader.ReadDouble(key + "TankHeight", ref tempWidth); // 高さ
            Height = tempWidth;
            tempWidth = 0;
            reader.ReadDouble(key + "SlopeRadius", ref tempWidth); // 半径
            Radius = tempWidth;
            reader.ReadDouble(key + "Offset1", ref Offset1); // 補強線１オフセット
            reader.ReadDouble(key + "Offset2", ref Offset2); // 補強線２オフセット

            // The list is always cleared; positions are read only when a count entry exists, and
            // any missing individual entry becomes 0.
            int grooveWidthsCount = 0;
            GrooveWidths.Clear();

            if (reader.ReadInt32(key + "GrooveWidthsCount", ref grooveWidthsCount))
            {
                for (int i = 0; i < grooveWidthsCount; i++)
                {
                    double item = 0;
                    reader.ReadDouble(key + "GrooveWidths" + i.ToString(), ref item);
                    GrooveWidths.Add(item);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// レコードを書き込む
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="key"></param>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Writes the keys Read expects, using the raw width, height and radius so Read can
            // replay them through the setters.
            base.Write(writer, key);//親クラスのＷｒｉｔｅを呼び出し
            short penColor = PenColor;//外形線の色
            writer.WriteInt16(key + "PenColor", penColor);
            short penWidth = PenWidth;//外形線の太さ
            writer.WriteInt16(key + "PenWidth", penWidth);
            short penPattern = PenPattern;//外形線の線種
            writer.WriteInt16(key + "PenPattern", penPattern);
            short hatchStyle = HatchStyle;//塗りパターンＩＤ
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            float hatchPitch = HatchPitch;//塗りパターンのピッチ
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            short hatchWidth = HatchWidth;//塗りパターンの太さ
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            var cgColor = CGColor;//塗りパターンに使う色
            writer.WriteUInt32(key + "CGColor", cgColor);
            writer.WritePoint(key + "BasePoint", BasePoint);//基準位置
            writer.WriteVector(key + "Normal", Normal);//法線ＶＥＣＴＯＲ
            writer.WriteVector(key + "Vector", Vector);//横向きＶＥＣＴＯＲ

            BottomEdgeTypeFlag bottomEdgeType = BottomEdgeType;

            writer.WriteEnum(key + "BottomEdgeType", bottomEdgeType); // 下端線の表示方法
            GrooveTypeFlag grooveType = GrooveType;
            writer.WriteEnum(key + "GrooveType", grooveType);  // 下端線・溝（上面）の種類
            EdgeTypeFlag edgeType = EdgeType;
            writer.WriteEnum(key + "EdgeType", edgeType);// 切込（上面）の有無
             GrooveTypeFlag notchType = NotchType;
            writer.WriteEnum(key + "NotchType", notchType); // 下端線・溝（溝中心周辺）の種類
            double edgeRadius = EdgeRadius;
            writer.WriteDouble(key + "EdgeRadius", edgeRadius); // 切込・角丸の半径
            bool shapeType = ShapeType;
            writer.WriteBoolean(key + "ShapeType", shapeType); // 形状の種類
            double skirtHeight = SkirtHeight;
            writer.WriteDouble(key + "SkirtHeight", skirtHeight); // スカート高さ
            double tankWidth = width;
            writer.WriteDouble(key + "TankWidth", tankWidth);  //底面描画幅
            double tankHeight = height;
            writer.WriteDouble(key + "TankHeight", tankHeight); // 高さ
            double slopeRadius = radius;
            writer.WriteDouble(key + "SlopeRadius", slopeRadius); // 半径
            double offset1 = Offset1;
            writer.WriteDouble(key + "Offset1", offset1); // 補強線１オフセット
            double offset2 = Offset2;
            writer.WriteDouble(key + "Offset2", offset2); // 補強線２オフセット
            // Count first, then one GrooveWidths{i} entry per fraction, matching Read's loop.
            writer.WriteInt32(key + "GrooveWidthsCount", GrooveWidths.Count);
            for (int i = 0; i < GrooveWidths.Count; i++)
            {
                var item = i;
                writer.WriteDouble(key + "GrooveWidths" + item.ToString(), GrooveWidths[i]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示部品を追加する
        /// </summary>
        /// <param name="drawEntity">描画主体</param>
        /// <param name="drawingSurface">描画対象</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Math.Mesh mesh;
            {
                // One mesh built from CreatePolyMesh serves the visible lines, hidden lines, hatch
                // and fill; it is moved into drawing coordinates when a surface is given.
                Math.PolygonMesh polyMesh = CreatePolyMesh();
                mesh = polyMesh.CreateMesh();

                if (drawingSurface != null)
                {
                    mesh *= drawingSurface.TransformMatrix;
                    mesh *= drawingSurface.TransformScale;
                }

                if (!NoneShowPart)
                {
                    // Visible outlines are emitted when hidden-line processing has not finished
                    // for the entity, or this part opts out of it, or the part is drawn hidden.
                    if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                    {
                        GdiItem gdiItem = new GdiItem();
                        //隠面消去線描画
                        gdiItem.Hide = HideShowPart;
                        gdiItem.PenColor = PenColor;
                        gdiItem.PenWidth = PenWidth;
                        gdiItem.PenPattern = PenPattern;
                        List<PointFArray> hiddenLine = new List<PointFArray>();
                        mesh.GetDrawLine(hiddenLine, null);
                        gdiItem.AddPolyline(hiddenLine);
                        // When CreateMesh produced fewer faces than the polygon mesh, the last
                        // polygon quad is examined; if it has collapsed to exactly two distinct
                        // points it is drawn as a line segment. Its points come from the
                        // untransformed polygon mesh, so they are transformed separately below.
                        if (mesh.Faces.Count < polyMesh.FaceCount)
                        {
                            PointArray hide = new PointArray();
                            Math.PolygonMesh.Face face = polyMesh.Faces[polyMesh.FaceCount - 1];
                            for (int j = 0; j < 4; j++)
                            {
                                Math.PolygonMesh.Vertex vertex = face.Vertexs[j];
                                if (vertex != null)
                                {
                                    Math.Point point = new Math.Point(vertex.Point.X, vertex.Point.Y, vertex.Point.Z);
                                    bool found = false;
                                    for (int m = 0; m < hide.Count; m++)
                                    {
                                        if (hide[m] == point)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        hide.Add(point);
                                    }
                                }
                            }
                            if (hide.Count == 2)
                            {
                                if(drawingSurface != null)
                                {
                                    hide.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                                    hide.op_MultiplicationAssignment(drawingSurface.TransformScale);
                                }
                                gdiItem.AddPolyline(hide, false);
                            }
                        }
                        drawEntity.AddGdiItem(gdiItem);
                    }
                }

                // The hidden-part item collects the hidden ridge lines, a zero-length line at
                // every groove center and the reinforcement lines.
                if (!NoneHidePart)
                {
                    GdiItem gdiItem = new GdiItem();
                    //非表示主線描画
                    gdiItem.Hide = true;
                    gdiItem.PenColor = PenColor;
                    gdiItem.PenWidth = PenWidth;
                    gdiItem.PenPattern = PenPattern;
                    gdiItem.AddPolyline(mesh.GetHideRidgeLine());
                    //溝の稜線を追加する
                    int notch = 0;
                    if (0 < GrooveWidths.Count)
                    {
                        do
                        {
                            // Groove centers are recomputed with the same formula as
                            // GetGroovePoints but without its fit check.
                            Math.Point component = -Vector * VectorWidth;
                            double baseWidth = width;
                            Math.Point hightComponent = YVector * (GrooveWidths[notch] * baseWidth);
                            Math.Point point = PlaneTopPoint - hightComponent + component;
                            //ドローイング情報を加工
                            if (drawingSurface != null)
                            {
                                point.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                                point.op_MultiplicationAssignment(drawingSurface.TransformScale);
                            }
                            GdiItem gdiItem2 = gdiItem;
                            Math.Point p = point;
                            gdiItem2.AddLine(p, p);
                        }
                        while (++notch < GrooveWidths.Count);
                    }
                    //補強線を表示する
                    if (Offset1 != 0)
                    {
                        // A nonzero Offset1 draws the line between the left and right bottom
                        // corner points, and a nonzero Offset2 the line between the top corners.
                        Math.Point left = LeftBottomPoint;
                        Math.Point right = RightBottomPoint;
                        if (drawingSurface != null)
                        {
                            left.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            left.op_MultiplicationAssignment(drawingSurface.TransformScale);
                            right.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            right.op_MultiplicationAssignment(drawingSurface.TransformScale);
                        }
                        gdiItem.AddLine(left, right);
                    }
                    if (Offset2 != 0)
                    {
                        Math.Point left = LeftTopPoint;
                        Math.Point right = RightTopPoint;
                        if (drawingSurface != null)
                        {
                            left.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            left.op_MultiplicationAssignment(drawingSurface.TransformScale);
                            right.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            right.op_MultiplicationAssignment(drawingSurface.TransformScale);
                        }
                        gdiItem.AddLine(left, right);
                    }
                    drawEntity.AddGdiItem(gdiItem);
                }

                // Hatching needs a nonzero style ID and a style the application resolves for it;
                // back faces are removed before the hatch is built.
                if (!NoneShowPart && HatchStyle != 0)
                {
                    if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                    {
                        float hatchPitch = HatchPitch;
                        short hatchStyle = HatchStyle;
                        HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                        if (hatchStyle2 != null)
                        {
                            GdiItem gdiItem = new GdiItem();
                            gdiItem.Hide = HideShowPart;
                            gdiItem.PenColor = PenColor;
                            gdiItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                            gdiItem.PenPattern = 1;
                            mesh.DeleteBackFace();
                            mesh.PurgeVertex();
                            gdiItem.AddHatch(mesh, hatchStyle2);
                            drawEntity.AddGdiItem(gdiItem);
                        }
                    }
                }
                // Back faces are removed again whether or not hatching ran, so the fill below
                // receives the same trimmed mesh.
                mesh.DeleteBackFace();
                mesh.PurgeVertex();
            }

            // Fill is added only when the part paints and the entity does not suppress painting.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                FillItem fillItem = new FillItem();
                fillItem.PenColor = PenColor;
                fillItem.Alpha = AlphaPaint;
                fillItem.Always = AlwaysPaint;
                fillItem.AddMesh(mesh);
                drawEntity.AddFillItem(fillItem);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 隠線チェック部品を作成する
        /// </summary>
        /// <param name="hiddenEntity"></param>
        /// <param name="drawingSurface"></param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            //mesh
            Math.PolygonMesh polyMesh = CreatePolyMesh();
            // Builds the hidden-line description from the same transformed strip mesh that drawing
            // uses.
            Math.Mesh mesh = polyMesh.CreateMesh();

            if (drawingSurface != null)
            {
                mesh *= drawingSurface.TransformMatrix;
                mesh *= drawingSurface.TransformScale;
            }

            HiddenEntityItem drawItem = new HiddenEntityItem();
            // HL_NotHiddenInEntity turns off hiding against other parts of the same entity.
            drawItem.HiddenLineInEntity = (HL_NotHiddenInEntity ? false : true);
            drawItem.HiddenLineInItem = true;
            drawItem.Insulation = InsulationMesh;
            drawItem.CrossLinePenColor = PenColor;
            drawItem.CrossLinePenWidth = PenWidth;
            drawItem.CrossLinePenPattern = PenPattern;

            // Outline polylines are handed over for hidden-line removal only when the part is
            // visible, not drawn hidden, not opted out, and the entity has not finished
            // hidden-line processing.
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hiddenLine = new HiddenLine();
                hiddenLine.PenColor = PenColor;
                hiddenLine.PenWidth = PenWidth;
                hiddenLine.PenPattern = PenPattern;
                List<PointFArray> polyline = new List<PointFArray>();
                mesh.GetDrawLine(polyline, null);
                hiddenLine.AddPolyline(polyline);
                drawItem.HiddenLines.Add(hiddenLine);
            }

            // Back faces are removed before the mesh is registered in any occluder list.
            mesh.DeleteBackFace();
            mesh.PurgeVertex();

            if (!HL_NoneHideMesh)
            {
                drawItem.HideMeshes.Add(mesh);

                // With a positive gap, each of the four edges of every remaining face is passed to
                // Line.GetGapRange; each edge it accepts adds a four-vertex face to diffChange,
                // and both meshes become gap occluders.
                if (!HL_NoneGapHideMesh && 0f < hiddenEntity.Gap)
                {
                    PointF[] vertexs = new PointF[4];
                    Math.Mesh diffChange = new Math.Mesh();
                    int count = mesh.Faces.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Math.Mesh.Face tempFace = mesh.Faces[i];
                        for (int index = 0; index < 4; index++)
                        {
                            Math.Mesh.Vertex[] points = tempFace.Vertexs;

                            if (Line.GetGapRange(points[index].Point, points[(index + 1) % 4].Point, hiddenEntity.Gap, vertexs))
                            {
                                diffChange.AddVertexAndFace(vertexs);
                            }
                        }
                    }
                    drawItem.GapHideMeshes.Add(mesh);
                    drawItem.GapHideMeshes.Add(diffChange);
                }
            }

            // The same mesh instance is shared by every list the flags enable.
            if (!HL_NoneCrossLineMesh)
            {
                drawItem.CrossLineMeshes.Add(mesh);
            }

            if (!HL_NoneHideMeshInEntity)
            {
                drawItem.HideMeshesInEntity.Add(mesh);
            }

            if (!HL_NoneCrossLineMeshInEntity)
            {
                drawItem.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(drawItem);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング部品を作成する
        /// </summary>
        /// <param name="shadingEntity"></param>
        /// <param name="createSettings"></param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Shading is skipped for parts that are not shown or are drawn hidden.
            if (!NoneShowPart && !HideShowPart)
            {
                //mesh
                Math.PolygonMesh polyMesh = CreatePolyMesh();
                // Front and back copies are merged into one polygon mesh so both sides are shaded.
                Math.PolygonMesh polyMeshBack = CreatePolyMeshForCG();//背面に表示するポリゴンメッシュ
                polyMesh.Add(polyMeshBack.CreateMesh());

                // cos 45° ≈ 0.7071, the value PointF.Valvavan must reach for two face normals to
                // share a shading vertex.
                double smoothThreshold = System.Math.Cos(Angle.ToRadian(45.0));
                ShadingItem result = new ShadingItem();
                result.Color = CGColor;
                result.AlphaType = ShadingAlphaType;

                Dictionary<int, List<IndexAndNormalForShading>> dictionary = new Dictionary<int, List<IndexAndNormalForShading>>();
                List<int> facesVertexIndex = new List<int>(4);
                List<bool> sharpEdges = new List<bool>(4);
                foreach (Math.PolygonMesh.Face face in polyMesh.Faces)
                {
                    facesVertexIndex.Clear();
                    sharpEdges.Clear();
                    // Walks the four edges; a null vertex or one equal to the next is skipped, so
                    // a collapsed quad yields three indices. Each kept vertex records whether its
                    // outgoing edge carries the Solid or Border flag, which count as sharp.
                    for (int edgeIndex = 0; edgeIndex < 4; edgeIndex++)
                    {
                        int nextIndex;
                        if (edgeIndex == 3)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            nextIndex = edgeIndex + 1;
                        }
                        Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
                        Math.PolygonMesh.Vertex vertex = vertexs[edgeIndex];
                        if (vertex != null && vertex != vertexs[nextIndex])
                        {
                            facesVertexIndex.Add(vertex.Index);
                            Math.Mesh.FaceEdgeFlags faceEdgeFlags = face.Flags[edgeIndex];
                            sharpEdges.Add(faceEdgeFlags == SolidEdgeFlag || faceEdgeFlags == BorderEdgeFlag);
                        }
                    }

                    // Faces with fewer than three distinct vertices are dropped.
                    if (facesVertexIndex.Count >= 3)
                    {
                        // The face normal is the normalized cross product of (v1 − v0) and (v2 −
                        // v1) over the first three kept vertices.
                        PointF position = polyMesh.Vertexs[facesVertexIndex[1]].Point;
                        PointF normal = polyMesh.Vertexs[facesVertexIndex[2]].Point - position;
                        PointF vertex2 = polyMesh.Vertexs[facesVertexIndex[0]].Point;
                        PointF faceNormal = PointF.Cross(polyMesh.Vertexs[facesVertexIndex[1]].Point - vertex2, normal);
                        faceNormal.Normalize();
                        for (int facesIndex = 0; facesIndex < facesVertexIndex.Count; facesIndex++)
                        {
                            int prevIndex;
                            if (facesIndex == 0)
                            {
                                prevIndex = facesVertexIndex.Count - 1;
                            }
                            else
                            {
                                prevIndex = facesIndex - 1;
                            }
                            // A vertex between two sharp edges gets its own unshared shading
                            // vertex with an empty normal.
                            if (sharpEdges[facesIndex] && sharpEdges[prevIndex])
                            {
                                Math.Point normal2 = Math.Point.Empty;
                                Math.Point position2 = polyMesh.Vertexs[facesVertexIndex[facesIndex]].Point;
                                result.AddVertex(position2, normal2);
                                facesVertexIndex[facesIndex] = result.VertexCount - 1;
                                continue;
                            }
                            int vertexIndex = -1;
                            // Otherwise the list for this source vertex is searched for a shading
                            // vertex whose stored normal passes the threshold against this face's
                            // normal; the first match is reused.
                            if (!dictionary.TryGetValue(facesVertexIndex[facesIndex], out List<IndexAndNormalForShading> value))
                            {
                                value = new List<IndexAndNormalForShading>();
                                dictionary[facesVertexIndex[facesIndex]] = value;
                            }
                            foreach (IndexAndNormalForShading item in value)
                            {
                                if (PointF.Valvavan(faceNormal, (PointF)item.Normal) >= smoothThreshold)
                                {
                                    vertexIndex = item.Index;
                                    break;
                                }
                            }
                            // With no match a new shading vertex is added and remembered with this
                            // face's normal, so later faces with close normals weld to it.
                            if (vertexIndex < 0)
                            {
                                Math.Point normal3 = Math.Point.Empty;
                                Math.Point position3 = polyMesh.Vertexs[facesVertexIndex[facesIndex]].Point;
                                result.AddVertex(position3, normal3);
                                vertexIndex = result.VertexCount - 1;
                                IndexAndNormalForShading newItem = new IndexAndNormalForShading();
                                newItem.Index = vertexIndex;
                                Math.Point p = faceNormal;
                                newItem.Normal = p;
                                value.Add(newItem);
                            }
                            facesVertexIndex[facesIndex] = vertexIndex;
                        }
                        // Quads pass four indices and triangles three; indices are narrowed to
                        // short for AddTriangle.
                        if (facesVertexIndex.Count == 4)
                        {
                            result.AddTriangle((short)facesVertexIndex[0], (short)facesVertexIndex[1], (short)facesVertexIndex[2], (short)facesVertexIndex[3]);
                        }
                        else
                        {
                            result.AddTriangle((short)facesVertexIndex[0], (short)facesVertexIndex[1], (short)facesVertexIndex[2]);
                        }
                    }
                }
                // Vertex normals were added empty; ReCalcNormal computes them before the item is
                // handed to the entity.
                result.ReCalcNormal(true);
                shadingEntity.Add(result);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// メッシュを作成する
        /// </summary>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Converts the polygon mesh to a plain mesh without applying any drawing transform.
            Math.PolygonMesh polyMesh = CreatePolyMesh();
            Math.Mesh mesh = polyMesh.CreateMesh();
            GC.KeepAlive(this);
            return mesh;
        }
        /// <summary>
        /// ２次元情報を返す
        /// </summary>
        /// <param name="explode2DSettings">分解の設定</param>
        /// <param name="drawingSurface">描画平面</param>
        /// <param name="envelopeData"></param>
        /// <returns>２次元情報</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PrimitiveList list = new PrimitiveList();
            // A transformed clone supplies the bounding box for the range test, while the mesh is
            // built from this instance and then rotated, scaled and moved the same way.
            Primitive dest = Clone();
            dest.Rotate(drawingSurface.TransformMatrix);
            dest.Scale(drawingSurface.TransformScale);
            dest.Move(drawingSurface.TransformOffset);
            Box boundingBox = dest.GetBoundingBox();
            Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(boundingBox);
            var polyMesh = CreatePolyMesh();
            Math.Mesh mesh = polyMesh.CreateMesh();
            if (drawingSurface != null)
            {
                mesh.Rotate(drawingSurface.TransformMatrix);
                mesh.Scale(drawingSurface.TransformScale);
                PointF operand = (PointF)drawingSurface.TransformOffset;
                mesh.Move(operand);
            }

            // Nothing is produced when the box lies outside the range.
            if (contains != OutOfRange)
            {
                //面の分解
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    // Outline polylines are rebuilt as Polyline primitives carrying this part's
                    // pen and its HL_NoneHiddenLine flag, and each is exploded in turn.
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        List<PointFArray> hiddenLine = new List<PointFArray>();
                        mesh.GetDrawLine(hiddenLine, null);
                        foreach (PointFArray item in hiddenLine)
                        {
                            Polyline polyline = new Polyline();
                            polyline.PenColor = PenColor;
                            polyline.PenWidth = PenWidth;
                            polyline.PenPattern = (short)PenPattern;
                            int i = 0;
                            if (0 < item.Count)
                            {
                                do
                                {
                                    Math.Point p = item[i];
                                    polyline.Points.Add(p);
                                }
                                while (++i < item.Count);
                            }
                            polyline.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            list.AddRange(polyline.Explode2D(explode2DSettings, null));
                        }
                    }
                }
                // Paint is exported when the part paints and painting is not suppressed or the
                // part always paints, and it is skipped in paint-only mode for parts that always
                // paint.
                if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
                {
                    var creator = new PrimitiveCreator();
                    creator.PenColor = PenColor;
                    creator.AlphaPaint = AlphaPaint;
                    creator.AlwaysPaint = AlwaysPaint;
                    creator.AddPaint(mesh);
                    foreach (var primitive in creator.List)
                    {
                        list.AddRange(
                            primitive.Explode2D(explode2DSettings, null));
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// 捕捉点と引き出し線の情報を追加する
        /// </summary>
        /// <param name="searchPoints">捕捉点と引き出し線の情報</param>
        /// <param name="drawingSurface">座標変換情報</param>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Snap targets: BasePoint, the four 3D corners, three lines joining them, each groove
            // center and, for each nonzero offset, its two offset corner points.
            searchPoints.AddPrimitivePoint(BasePoint, drawingSurface);

            {
                Math.Point tanKBottomRightTop = RightTopPoint;
                searchPoints.AddPrimitivePoint(tanKBottomRightTop, drawingSurface);

                Math.Point tanKBottomLeftTop = LeftTopPoint;
                searchPoints.AddPrimitivePoint(tanKBottomLeftTop, drawingSurface);

                Math.Point tanKBottomLeftBottom = LeftBottomPoint;
                searchPoints.AddPrimitivePoint(tanKBottomLeftBottom, drawingSurface);

                Math.Point tanKBottomRightBottom = RightBottomPoint;
                searchPoints.AddPrimitivePoint(tanKBottomRightBottom, drawingSurface);

                searchPoints.AddPrimitiveLine(LeftTopPoint, RightTopPoint, drawingSurface);
                searchPoints.AddPrimitiveLine(RightTopPoint, RightBottomPoint, drawingSurface);
                searchPoints.AddPrimitiveLine(LeftBottomPoint, RightBottomPoint, drawingSurface);
            }

            {
                for (int i = 0; i < GrooveWidths.Count; i++)
                {
                    // Same groove-center formula as GetGroovePoints, without the fit check.
                    Math.Point diffY = -Vector * VectorWidth;
                    Math.Point grooveWidthY = YVector * (GrooveWidths[i] * width);
                    Math.Point grooveTopPoint = PlaneTopPoint - grooveWidthY + diffY;

                    searchPoints.AddPrimitivePoint(grooveTopPoint, drawingSurface);
                }
            }
            if ( Offset1 != 0 )
            {
                Math.Point offsetLBP = OffsetLeftBottomPoint;
                searchPoints.AddPrimitivePoint(offsetLBP, drawingSurface);
                Math.Point offsetRBP = OffsetRightBottomPoint;
                searchPoints.AddPrimitivePoint(offsetRBP, drawingSurface);
            }
            if(Offset2 != 0 )
            {
                Math.Point offsetLTP = OffsetLeftTopPoint;
                searchPoints.AddPrimitivePoint(offsetLTP, drawingSurface);
                Math.Point offsetRTP = OffsetRightTopPoint;
                searchPoints.AddPrimitivePoint(offsetRTP, drawingSurface);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 移動させる
        /// </summary>
        /// <param name="vector">移動ベクトル</param>
        public override void Move(Math.Point vector)
        {
            // Only BasePoint moves; directions and sizes are unchanged.
            BasePoint.op_AdditionAssignment(vector);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 回転させる
        /// </summary>
        /// <param name="mat">変換行列</param>
        public override void Rotate(Matrix mat)
        {
            // The matrix is applied to BasePoint and to both direction vectors; width, height and
            // radius are unaffected.
            BasePoint.op_MultiplicationAssignment(mat);
            Normal.op_MultiplicationAssignment(mat);
            Vector.op_MultiplicationAssignment(mat);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 拡大縮小する
        /// </summary>
        /// <param name="scaleX">X軸方向の倍率</param>
        /// <param name="scaleY">Y軸方向の倍率</param>
        /// <param name="scaleZ">Z軸方向の倍率</param>
        public override void Scale(double scaleX, double scaleY, double scaleZ)
        {
            // Sizes scale by the factor of the axis that Vector lies along (absolute component
            // near 1); if Vector lies along no axis, only BasePoint is scaled.
            BasePoint.Scale(scaleX, scaleY, scaleZ);
            // The old radius is saved because the Height and width steps below overwrite radius.
            var tempRadius = radius;

            double absV_X = System.Math.Abs(Vector.X);
            if (Calc.IsNearValue(absV_X, 1))
            {
                //独自処理
                Height = height * scaleX;
                // Height is scaled first (clamped by the old width), then width with
                // HeightToRadius, then Radius from the saved value. Vector (1,0,0), factor 2:
                // width 400 → 800, height 50 → 100, radius 425 → 850, which already equals (400² +
                // 100²)/200, so the Radius setter changes nothing.
                var tempWidth = width;
                var tmpChWidth = tempWidth * scaleX;
                if (tempWidth != tmpChWidth)
                {
                    width = tmpChWidth;
                    HeightToRadius();
                }
                Radius = tempRadius * scaleX;
                Offset1 = Offset1 * scaleX;
                Offset2 = Offset2 * scaleX;

                return;
            }
            double absV_Y = System.Math.Abs(Vector.Y);
            if (Calc.IsNearValue(absV_Y, 1))
            {
                //独自処理
                Height = height * scaleY;
                var tempWidth = width;
                var tmpChWidth = tempWidth * scaleY;
                if (tempWidth != tmpChWidth)
                {
                    width = tmpChWidth;
                    HeightToRadius();
                }
                Radius = tempRadius * scaleY;
                Offset1 = Offset1 * scaleY;
                Offset2 = Offset2 * scaleY;

                return;
            }
            double absV_Z = System.Math.Abs(Vector.Z);
            if (Calc.IsNearValue(absV_Z, 1))
            {
                //独自処理
                Height = height * scaleZ;
                var tempWidth = width;
                var tmpChWidth = tempWidth * scaleZ;
                if (tempWidth != tmpChWidth)
                {
                    width = tmpChWidth;
                    HeightToRadius();
                }
                Radius = tempRadius * scaleZ;
                Offset1 = Offset1 * scaleZ;
                Offset2 = Offset2 * scaleZ;
    
            }
        }
        /// <summary>
        /// 拡大縮小する
        /// </summary>
        /// <param name="scale">倍率</param>
        public override void Scale(double scale)
        {
            // Uniform scaling follows the same order as the per-axis version: height, width, then
            // the saved radius, with both offsets scaled as well.
            BasePoint.op_MultiplicationAssignment(scale);
            //独自処理
            var tempRadius = radius;
            Height = height * scale;
            var tempWidth = width;
            var tmpChWidth = tempWidth * scale;
            if (tempWidth != tmpChWidth)
            {
                width = tmpChWidth;
                HeightToRadius();
            }
            Radius = tempRadius * scale;
            Offset1 = Offset1 * scale;
            Offset2 = Offset2 * scale;
        }
        /// <summary>
        /// 反転する
        /// </summary>
        /// <param name="x">X成分</param>
        /// <param name="y">Y成分</param>
        /// <param name="z">Z成分</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            // The angle of Vector against the X axis in the XY plane decides which mirror applies:
            // between 45° and 135° Vector runs mostly along Y, so a Y mirror flips it; otherwise
            // an X mirror does. Flipping Vector also swaps TopEdge and BottomEdge, leaving R and
            // Edge unchanged.
            var angle = Vector.AngleXY(Math.Point.XVector);
            BasePoint.Reverse(x, y, z);
            if (angle > 45 && angle < 135)
            {
                if (y)
                {
                    Vector = -Vector;
                    switch (EdgeType)
                    {
                        case EdgeTypeFlag.TopEdge:
                            EdgeType = EdgeTypeFlag.BottomEdge;
                            break;
                        case EdgeTypeFlag.BottomEdge:
                            EdgeType = EdgeTypeFlag.TopEdge;
                            break;
                    }
                }
            }
            else
            {
                if (x)
                {
                    Vector = -Vector;
                    switch (EdgeType)
                    {
                        case EdgeTypeFlag.TopEdge:
                            EdgeType = EdgeTypeFlag.BottomEdge;
                            break;
                        case EdgeTypeFlag.BottomEdge:
                            EdgeType = EdgeTypeFlag.TopEdge;
                            break;
                    }
                }
            }
            // Groove fractions are mirrored on every call regardless of the axes: 0.25 becomes
            // 0.75.
            for (int index = 0; index < GrooveWidths.Count; index++)
            {
                var chData = 1 - GrooveWidths[index];
                GrooveWidths[index] = chData;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// BOXを返す
        /// </summary>
        /// <returns>BOX</returns>
        public override Box GetBoundingBox()
        {
            // Box oriented by Normal and Vector around BasePoint, grown to the four 3D corners,
            // which include slope and skirt but not groove or notch depth.
            Box result = new Box();
            result.Center = BasePoint;
            result.Normal = Normal;
            result.Vector = Vector;
            Math.Point p = RightTopPoint;
            result.ExpandArea(p);
            Math.Point point = RightBottomPoint;
            result.ExpandArea(point);
            Math.Point point2 = LeftTopPoint;
            result.ExpandArea(point2);
            Math.Point point3 = LeftBottomPoint;
            result.ExpandArea(point3);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// パラメータを取得する
        /// </summary>
        /// <param name="targetName">対象の名称</param>
        /// <param name="parameter">パラメータ情報</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Same keys as Read minus the hatch settings; sizes go through the same width → height
            // → radius sequence, and GrooveWidths is rebuilt only when a count is stored.
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "BasePoint", ref BasePoint);
            parameter.GetValue(targetName + "Normal", ref Normal);
            parameter.GetValue(targetName + "Vector", ref Vector);
            parameter.GetValue(targetName + "BottomEdgeType", ref BottomEdgeType);
            parameter.GetValue(targetName + "GrooveType", ref GrooveType);
            parameter.GetValue(targetName + "EdgeType", ref EdgeType);
            parameter.GetValue(targetName + "NotchType", ref NotchType);
            parameter.GetValue(targetName + "EdgeRadius", ref EdgeRadius);
            parameter.GetValue(targetName + "ShapeType", ref ShapeType);
            parameter.GetValue(targetName + "SkirtHeight", ref SkirtHeight);
            double tempWidth = 0;
            parameter.GetValue(targetName + "TankWidth", ref tempWidth);
            if (width != tempWidth)
            {
                width = tempWidth;
                HeightToRadius();
            }
            tempWidth = 0;
            parameter.GetValue(targetName + "TankHeight", ref tempWidth);
            Height = tempWidth;
            tempWidth = 0;
            parameter.GetValue(targetName + "SlopeRadius", ref tempWidth);
            Radius = tempWidth;
            parameter.GetValue(targetName + "Offset1", ref Offset1);
            parameter.GetValue(targetName + "Offset2", ref Offset2);
            int grooveWidthsCount = 0;
            GrooveWidths.Clear();
            if (parameter.GetValue(targetName + "GrooveWidthsCount", ref grooveWidthsCount))
            {
                for (int i = 0; i < grooveWidthsCount; i++)
                {
                    double item = 0;
                    parameter.GetValue(targetName + "GrooveWidths" + i.ToString(), ref item);
                    GrooveWidths.Add(item);
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// パラメータを設定する
        /// </summary>
        /// <param name="targetName">対象の名称</param>
        /// <param name="parameter">パラメータ情報</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Mirror of GetParameter; the hatch settings are not stored here.
            short penColor = PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);
            var cgColor = CGColor;
            parameter.SetValue(targetName + "CGColor", cgColor);
            parameter.SetValue(targetName + "BasePoint", BasePoint);
            parameter.SetValue(targetName + "Normal", Normal);
            parameter.SetValue(targetName + "Vector", Vector);
            BottomEdgeTypeFlag bottomEdgeType = BottomEdgeType;

            parameter.SetValue(targetName + "BottomEdgeType", bottomEdgeType); // 下端線の表示方法
            GrooveTypeFlag grooveType = GrooveType;
            parameter.SetValue(targetName + "GrooveType", grooveType);  // 下端線・溝（上面）の種類
            EdgeTypeFlag edgeType = EdgeType;
            parameter.SetValue(targetName + "EdgeType", edgeType);// 切込（上面）の有無
            bool shapeType = ShapeType;
            parameter.SetValue(targetName + "ShapeType", shapeType); // 形状の種類
            GrooveTypeFlag notchType = NotchType;
            parameter.SetValue(targetName + "NotchType", notchType); // 下端線・溝（溝中心周辺）の種類
            double edgeRadius = EdgeRadius;
            parameter.SetValue(targetName + "EdgeRadius", edgeRadius); // 切込・角丸の半径
            double skirtHeight = SkirtHeight;
            parameter.SetValue(targetName + "SkirtHeight", skirtHeight); // スカート高さ
            double tankWidth = width;
            parameter.SetValue(targetName + "TankWidth", tankWidth);  //底面描画幅
            double tankHeight = height;
            parameter.SetValue(targetName + "TankHeight", tankHeight); // 高さ
            double slopeRadius = radius;
            parameter.SetValue(targetName + "SlopeRadius", slopeRadius); // 半径
            double offset1 = Offset1;
            parameter.SetValue(targetName + "Offset1", offset1); // 補強線１オフセット
            double offset2 = Offset2;
            parameter.SetValue(targetName + "Offset2", offset2); // 補強線２オフセット
            parameter.SetValue(targetName + "GrooveWidthsCount", GrooveWidths.Count);
            for (int i = 0; i < GrooveWidths.Count; i++)
            {
                var item = i;
                parameter.SetValue(targetName + "GrooveWidths" + item.ToString(), GrooveWidths[i]);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 寸法を取得する（パラメトリックの基点用）
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }
        /// <summary>
        /// 寸法を取得する（パラメトリックの軸用）
        /// </summary>
        /// <param name="vectorBaseAxis"></param>
        /// <param name="axis"></param>
        /// <param name="targetName"></param>
        /// <param name="parameter"></param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }
        /// <summary>
        /// パラメータを取得する（色）
        /// </summary>
        /// <returns>色</returns>
        public override short GetPenColor()
        {
            return PenColor;
        }
        /// <summary>
        /// パラメータを取得する（太さ）
        /// </summary>
        /// <returns>太さ</returns>
        public override short GetPenWidth()
        {
            return PenWidth;
        }
        /// <summary>
        /// パラメータを取得する（線種）
        /// </summary>
        /// <returns>線種</returns>
        public override short GetPenPattern()
        {
            return PenPattern;
        }
        /// <summary>
        /// パラメータを取得する（塗りパターンＩＤ）
        /// </summary>
        /// <returns>塗りパターンＩＤ</returns>
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }
        /// <summary>
        /// パラメータを取得する（塗りパターンのピッチ）
        /// </summary>
        /// <returns>塗りパターンのピッチ</returns>
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }
        /// <summary>
        /// パラメータを取得する（塗りパターンの太さ）
        /// </summary>
        /// <returns>塗りパターンの太さ</returns>
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }
        /// <summary>
        /// パラメータを取得する（色替えに使う色）
        /// </summary>
        /// <returns>色替えに使う色</returns>
        public override uint GetCGColor()
        {
            return CGColor;
        }
        /// <summary>
        /// パラメータを設定する（色）
        /// </summary>
        /// <param name="penColor">色</param>
        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }
        /// <summary>
        /// パラメータを設定する（太さ）
        /// </summary>
        /// <param name="penWidth">太さ</param>
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }
        /// <summary>
        /// パラメータを設定する（線種）
        /// </summary>
        /// <param name="penPattern">線種</param>
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }
        /// <summary>
        /// パラメータを設定する（塗りパターンＩＤ）
        /// </summary>
        /// <param name="hatchStyle">塗りパターンＩＤ</param>
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }
        /// <summary>
        /// パラメータを設定する（塗りパターンのピッチ）
        /// </summary>
        /// <param name="hatchPitch">塗りパターンのピッチ</param>
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }
        /// <summary>
        /// パラメータを設定する（塗りパターンの太さ）
        /// </summary>
        /// <param name="hatchWidth">塗りパターンの太さ</param>
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }
        /// <summary>
        /// パラメータを設定する（色替えに使う色）
        /// </summary>
        /// <param name="cgColor">色替えに使う色</param>
        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }
        /// <summary>
        /// BasePointを取得する
        /// </summary>
        /// <returns></returns>
        public override Math.Point GetBasePoint()
        {
            return BasePoint;
        }
        /// <summary>
        /// 各パラメータの近さをチェックする
        /// </summary>
        /// <param name="primitive">比較対象</param>
        /// <param name="epsilonPoint">位置</param>
        /// <param name="epsilonAngle">角度</param>
        /// <param name="epsilonSize">大きさ</param>
        /// <returns>true:近い、false:遠い</returns>
        public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            // Fails for any other primitive type, then compares position, direction parallelism
            // and each size in turn, returning at the first difference; the groove count (Notch)
            // is compared but not the groove positions, and the type flags must match exactly.
            TankBottomEdge destination = primitive as TankBottomEdge;
            if (destination == null)
            {
                return false;
            }
            else
            {
                //位置
                if (!BasePoint.IsNear(destination.BasePoint, epsilonPoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                //回転（法線ＶＥＣＴＯＲ）
                if (!Math.Point.IsParallel(Normal, destination.Normal, epsilonAngle))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                //回転（横向きＶＥＣＴＯＲ）
                if (!Math.Point.IsParallel(Vector, destination.Vector, epsilonAngle))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!Calc.IsNearValue(EdgeRadius, destination.EdgeRadius, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!Calc.IsNearValue(SkirtHeight, destination.SkirtHeight, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!Calc.IsNearValue(width, destination.width, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!Calc.IsNearValue(Offset1 , destination.Offset1, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (!Calc.IsNearValue(Offset2, destination.Offset2, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!Calc.IsNearValue(Notch, destination.Notch, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!Calc.IsNearValue(height, destination.height, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!Calc.IsNearValue(radius, destination.radius, epsilonSize))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (ShapeType != destination.ShapeType)
                {

                    return false;
                }
                if (BottomEdgeType != destination.BottomEdgeType)
                {

                    return false;
                }
                if (GrooveType != destination.GrooveType)
                {

                    return false;
                }
                if (NotchType != destination.NotchType)
                {

                    return false;
                }
                if (EdgeType != destination.EdgeType)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 各パラメータの近さをチェックする（位置、角度、大きさが同じ値で判断）
        /// </summary>
        /// <param name="primitive">比較対象</param>
        /// <param name="epsilon">位置、角度、大きさ</param>
        /// <returns>true:近い、false:遠い</returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // One tolerance serves position, angle and size.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }

        #region 定数定義
        /// <summary>
        /// 下端線種別
        /// </summary>
        public enum BottomEdgeTypeFlag
        {
            /// <summary>
            /// すかし－
            /// </summary>
            Edge,
            /// <summary>
            /// すかし１
            /// </summary>
            Partition1,
            /// <summary>
            /// すかし２
            /// </summary>
            Partition2,
            /// <summary>
            /// These explicit values continue the sequence after Partition2. Edge selects the
            /// corner-cut path in CreatePolyMesh, Partition1 subtracts the groove depth, every
            /// value other than Edge takes the notch path, and these last three fall to the 120
            /// default in VectorWidth.
            /// </summary>
            Bottom = 3,
            None = 4,
            Outside = 5,
        }
        /// <summary>
        /// 溝：種別
        /// </summary>
        public enum GrooveTypeFlag
        {
            /// <summary>
            /// Only V3 and W1 have profile sizes and arcs; None and the two fill values yield zero
            /// sizes and default arcs throughout this class.
            /// </summary>
            None,
            V3,//　J2
            W1,//　H1
            InsideFill = 3,
            OutsideFill = 4,
        }
        /// <summary>
        /// 切込：種別
        /// </summary>
        public enum EdgeTypeFlag
        {
            /// <summary>
            /// ＲタイプにＲの寸法がある
            /// </summary>
            R,
            /// <summary>
            /// 上面にただある
            /// </summary>
            TopEdge,
            /// <summary>
            /// 下面にただある
            /// </summary>
            BottomEdge,
            /// <summary>
            /// すかしーにＲの寸法がある
            /// </summary>
            Edge,
            /// <summary>
            /// R enables both corner arcs, BottomEdge only the one from GetArcEdgeTopL, TopEdge
            /// only the one from GetArcEdgeBottomL, Edge neither; Reverse swaps TopEdge and
            /// BottomEdge. The values from here on have no case of their own in this class.
            /// </summary>
            BoldLine = 4,
            None = 5,
            VisibleLine = 6,
            VisibleNone = 7,
        }

        #endregion
    }
}
