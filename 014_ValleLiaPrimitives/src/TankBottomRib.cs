/*
 * Models a 3D rib whose profile lies in the plane of YVector and Normal and spans Thickness, split
 * evenly either side of BasePoint, along Vector. The profile's left edge is Height2 tall and its
 * right edge Height2 + height1, and the top between them follows a quarter arc centred straight
 * above the left top point, with radius 0 meaning a straight top. Width, height1 and radius are
 * coupled: setting width or Height1 recomputes radius through HeightToRadius, and setting Radius
 * recomputes height1 through RadiusToHeight, so width has to be in place first, an order that
 * Copy, Read, GetParameter and both Scale overloads follow. Every corner is derived from the
 * fields on each access, and drawing, hidden-line, shading, meshing and 2D explode output each
 * build a fresh PolyfaceSolid whose face is the profile trimmed by Offset1 at the left and Offset2
 * at the right. Read/Write and GetParameter/SetParameter store the coupled dimensions under the
 * keys TankWidth, TankHeight1, EdgeRadius and TankHeight2.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Linq;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Placement comes only from BasePoint, Normal and Vector, and no derived point is stored, so
    /// changing any of the public fields moves every corner the next time it is read.
    /// </summary>
    [Serializable]
    public class TankBottomRib : Primitive
    {
        /// <summary>
        /// Lower left corner of the profile on the mid-thickness plane; LeftBottomPointOfCenter
        /// returns it unchanged, and Move shifts only this point.
        /// </summary>
        public Math.Point BasePoint;
        /// <summary>
        /// Height direction: Height2, height1 and the arc center are all measured along it, and the
        /// point getters multiply it by those sizes directly, so its length scales every height.
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// Thickness direction: points named Upper sit Thickness/2 along it and points named Lower
        /// sit Thickness/2 against it; it is also the normal given to the PolyfaceSolid and both of
        /// its bounding planes.
        /// </summary>
        public Math.Point Vector;
        /// <summary>
        /// Palette index; besides being the pen color, Read uses it to derive CGColor when no
        /// CGColor value is read back.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Fill color; when Read derives it from the palette it holds the packed ARGB value of that
        /// palette color, or 0 for an index the palette does not accept.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// Total extent along Vector, split evenly around BasePoint, so the Upper and Lower faces
        /// are Thickness apart.
        /// </summary>
        public double Thickness;
        /// <summary>
        /// Height of the left edge and of the flat part both ends share; the slope adds height1 on
        /// top of it at the right end only.
        /// </summary>
        public double Height2;
        /// <summary>
        /// How far the drawn profile starts in from the left end along YVector; a nonzero value
        /// also adds a left-end outline in AddDrawItemsToDrawEntity and four extra snap points.
        /// </summary>
        public double Offset1;
        /// <summary>
        /// How far the drawn profile stops short of the right end, measured back along YVector; a
        /// nonzero value also adds a right-end outline and four extra snap points.
        /// </summary>
        public double Offset2;
        /// <summary>
        /// Extent along YVector; kept private so that changing it recomputes radius, and used as
        /// the clamp bound by both Height1 and Radius.
        /// </summary>
        private double width;
        /// <summary>
        /// Rise of the right edge above Height2, capped at width by its setter; 0 gives a flat top
        /// and forces radius to 0.
        /// </summary>
        private double height1;
        /// <summary>
        /// Radius of the sloped top arc; 0 means a straight top, otherwise the setter keeps it at
        /// least width so the arc reaches the right edge.
        /// </summary>
        private double radius;

        public override bool Is2D => false;
        #region property

        /// <summary>
        /// Y方向のベクトル
        /// </summary>
        public Math.Point YVector => Math.Point.Cross(Normal, Vector);

        /// <summary>
        /// 横
        /// </summary>
        public double Width
        {
            // Only a real change recomputes anything; height1 is kept and radius follows it, e.g.
            // width 100 with height1 20 gives radius 260.
            set
            {
                if (width != value)
                {
                    width = value;
                    HeightToRadius();
                }
            }
            get => width;
        }

        /// <summary>
        /// 上部の縦
        /// </summary>
        public double Height1
        {
            // Stores the value capped at width, then derives radius from it. Example: width 100
            // and value 150 store 100, and HeightToRadius gives (100² + 100²) / (2·100) = 100, the
            // smallest nonzero radius Radius accepts.
            set
            {
                if (height1 != value)
                {
                    // Capping the rise at the run keeps the derived radius at or above width,
                    // which RadiusToHeight and CheckParameters both rely on.
                    double maxValue = width; // 高さの最大値
                    if (value > maxValue)
                    {
                        height1 = maxValue;
                    }
                    else
                    {
                        height1 = value;
                    }
                    HeightToRadius();
                }
            }
            get => height1;
        }

        /// <summary>
        /// 直径、もしくは半径
        /// 0の場合は直線
        /// </summary>
        public double Radius
        {
            // Nonzero values below width are raised to width, while 0 passes through as a straight
            // top; height1 is then recomputed from the stored radius. Example: width 100 and value
            // 260 give height1 = 260 − √(260² − 100²) = 20; value 50 becomes 100 and gives height1
            // 100.
            set
            {
                if (radius != value)
                {
                    double minValue = width; // 半径の最小値
                    if (value < minValue && value != 0.0)
                    {
                        radius = minValue;
                    }
                    else
                    {
                        radius = value;
                    }
                    RadiusToHeight();
                }
            }
            get => radius;
        }

        /// <summary>
        /// 中心上部
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            // Center of the rectangle under the slope on the Upper face: half width along YVector,
            // half Height2 along Normal and half Thickness along Vector; height1 plays no part.
            // GetPolyfaceSolid places PlaneOfUpper here.
            get
            {
                Math.Point vecFront = Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * (Height2 * 0.5);
                Math.Point vecLeft = YVector * (width * 0.5);
                Math.Point centerPointOfUpper = BasePoint + vecFront + vecTop + vecLeft;

                GC.KeepAlive(this);
                return centerPointOfUpper;
            }
        }

        /// <summary>
        /// 中心下部
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            // Lower-face twin of CenterPointOfUpper; it anchors the PolyfaceSolid and its
            // PlaneOfLower, so the two planes lie exactly Thickness apart along Vector.
            get
            {
                Math.Point vecFront = -Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * (Height2 * 0.5);
                Math.Point vecLeft = YVector * (width * 0.5);
                Math.Point centerPointOfLower = BasePoint + vecFront + vecTop + vecLeft;

                GC.KeepAlive(this);
                return centerPointOfLower;
            }
        }

        /// <summary>
        /// 上部右の上部の点
        /// </summary>
        public Math.Point RightTopPointOfUpper
        {
            // Right end at the full Height = height1 + Height2 on the Upper face; HeightToRadius
            // builds the same point as the far end of its chord.
            get
            {
                Math.Point vecFront = Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * Height;
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecFront + vecTop + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 下部右の上部の点
        /// </summary>
        public Math.Point RightTopPointOfLower
        {
            // Lower-face twin of RightTopPointOfUpper, used for the right-end outline and as a
            // bounding box corner.
            get
            {
                Math.Point vecFront = -Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * Height;
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecFront + vecTop + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 上部左の上部の点
        /// </summary>
        public Math.Point LeftTopPointOfUpper
        {
            // Left end at Height2 on the Upper face; this is where the slope arc starts, and
            // HeightToRadius, RadiusToHeight and SlopeComponenOfUpper all build their arc from it.
            get
            {
                Math.Point vecFront = Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * Height2;
                Math.Point pointOfLeft = BasePoint + vecFront + vecTop;
                GC.KeepAlive(this);
                return pointOfLeft;
            }
        }

        /// <summary>
        /// 下部左の上部の点
        /// </summary>
        public Math.Point LeftTopPointOfLower
        {
            // Lower-face twin of LeftTopPointOfUpper, only shifted along Vector.
            get
            {
                Math.Point vecFront = -Vector * (Thickness * 0.5);
                Math.Point vecTop = Normal * Height2;
                Math.Point pointOfLeft = BasePoint + vecFront + vecTop;

                GC.KeepAlive(this);
                return pointOfLeft;
            }
        }

        /// <summary>
        /// 上部右の下部の点
        /// </summary>
        public Math.Point RightBottomPointOfUpper
        {
            // Right bottom on the Upper face; RadiusToHeight measures upward from here and uses it
            // to place the right-edge plane.
            get
            {
                Math.Point vecFront = Vector * (Thickness * 0.5);
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecFront + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 下部右の下部の点
        /// </summary>
        public Math.Point RightBottomPointOfLower
        {
            get
            {
                Math.Point vecFront = -Vector * (Thickness * 0.5);
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecFront + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 上部左の下部の点
        /// </summary>
        public Math.Point LeftBottomPointOfUpper
        {
            get
            {
                Math.Point vecFront = Vector * (Thickness * 0.5);
                Math.Point pointOfLeft = BasePoint + vecFront;

                GC.KeepAlive(this);
                return pointOfLeft;
            }
        }

        /// <summary>
        /// 下部左の下部の点
        /// </summary>
        public Math.Point LeftBottomPointOfLower
        {
            get
            {
                Math.Point vecFront = -Vector * (Thickness * 0.5);
                Math.Point pointOfLeft = BasePoint + vecFront;

                GC.KeepAlive(this);
                return pointOfLeft;
            }
        }

        /// <summary>
        /// 中心の右上の点
        /// </summary>
        public Math.Point RightTopPointOfCenter
        {
            // Right top on the mid-thickness plane at full Height, offered as a snap point.
            get
            {
                Math.Point vecTop = Normal * Height;
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecTop + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 中心の左上の点
        /// </summary>
        public Math.Point LeftTopPointOfCenter
        {
            get
            {
                Math.Point vecTop = Normal * Height2;
                Math.Point pointOfLeft = BasePoint + vecTop;

                GC.KeepAlive(this);
                return pointOfLeft;
            }
        }

        /// <summary>
        /// 中心の右下の点
        /// </summary>
        public Math.Point RightBottomPointOfCenter
        {
            get
            {
                Math.Point vecLeft = YVector * width;
                Math.Point pointOfRight = BasePoint + vecLeft;

                GC.KeepAlive(this);
                return pointOfRight;
            }
        }

        /// <summary>
        /// 中心の左下の点
        /// </summary>
        public Math.Point LeftBottomPointOfCenter
        {
            get
            {
                return BasePoint;
            }
        }

        /// <summary>
        /// オフセットした上部右上の点
        /// </summary>
        public Math.Point OffsetRightTopPointOfUpper
        {
            // Starts Offset2 back from the right end at Height2 and lifts onto the arc through
            // SlopeComponenOfUpper, so with Offset2 > 0 the corner sits on the slope, not at full
            // Height. Example: width 100, radius 260 and Offset2 40 put it 60 along YVector,
            // lifted 260 − √(260² − 60²) ≈ 7.02.
            get
            {
                Math.Point vecTop = Normal * Height2;
                Math.Point point = OffsetRightBottomPointOfUpper + vecTop;
                // 傾斜の成分
                Math.Point slopeComponent = SlopeComponenOfUpper(point);
                Math.Point offsetRightTopPointOfUpper = point + slopeComponent;

                GC.KeepAlive(this);
                return offsetRightTopPointOfUpper;
            }
        }
        /// <summary>
        /// オフセットした下部右上の点
        /// </summary>
        public Math.Point OffsetRightTopPointOfLower
        {
            // Shifted Offset2 to the left from RightTopPointOfLower; unlike the Upper version it
            // keeps the full Height and is not fitted to the arc.
            get
            {
                Math.Point vecLeft = -YVector * Offset2;
                Math.Point offsetRightTopPointOfLower = RightTopPointOfLower + vecLeft;

                GC.KeepAlive(this);
                return offsetRightTopPointOfLower;
            }
        }
        /// <summary>
        /// オフセットした上部左上の点
        /// </summary>
        public Math.Point OffsetLeftTopPointOfUpper
        {
            // Built like the right-hand corner but starting Offset1 in from the left; with Offset1
            // 0 the arc rise is 0, so the point equals LeftTopPointOfUpper.
            get
            {
                Math.Point vecTop = Normal * Height2;
                Math.Point point = OffsetLeftBottomPointOfUpper + vecTop;
                // 傾斜の成分
                Math.Point slopeComponent = SlopeComponenOfUpper(point);
                Math.Point offsetLeftTopPointOfUpper = point + slopeComponent;

                GC.KeepAlive(this);
                return offsetLeftTopPointOfUpper;
            }
        }
        /// <summary>
        /// オフセットした下部左上の点
        /// </summary>
        public Math.Point OffsetLeftTopPointOfLower
        {
            // Shifted Offset1 to the right from LeftTopPointOfLower and kept at Height2, with no
            // lift onto the arc.
            get
            {
                Math.Point vecRight = YVector * Offset1;
                Math.Point offsetLeftTopPointOfLower = LeftTopPointOfLower + vecRight;

                GC.KeepAlive(this);
                return offsetLeftTopPointOfLower;
            }
        }


        /// <summary>
        /// オフセットした上部右下の点
        /// </summary>
        public Math.Point OffsetRightBottomPointOfUpper
        {
            // Moved against YVector, so Offset2 is measured back from the right end.
            get
            {
                Math.Point vecLeft = -YVector * Offset2;
                Math.Point offsetRightBottomPointOfUpper = RightBottomPointOfUpper + vecLeft;

                GC.KeepAlive(this);
                return offsetRightBottomPointOfUpper;
            }
        }

        /// <summary>
        /// オフセットした下部右下の点
        /// </summary>
        public Math.Point OffsetRightBottomPointOfLower
        {
            get
            {
                Math.Point vecLeft = -YVector * Offset2;
                Math.Point offsetRightBottomPointOfLower = RightBottomPointOfLower + vecLeft;

                GC.KeepAlive(this);
                return offsetRightBottomPointOfLower;
            }
        }


        /// <summary>
        /// オフセットした上部左下の点
        /// </summary>
        public Math.Point OffsetLeftBottomPointOfUpper
        {
            // Moved along YVector, so Offset1 is measured in from the left end.
            get
            {
                Math.Point vecRight = YVector * Offset1;
                Math.Point offsetLeftBottomPointOfUpper = LeftBottomPointOfUpper + vecRight;

                GC.KeepAlive(this);
                return offsetLeftBottomPointOfUpper;
            }
        }
        /// <summary>
        /// オフセットした下部左下の点
        /// </summary>
        public Math.Point OffsetLeftBottomPointOfLower
        {
            get
            {
                Math.Point vecRight = YVector * Offset1;
                Math.Point offsetLeftBottomPointOfLower = LeftBottomPointOfLower + vecRight;

                GC.KeepAlive(this);
                return offsetLeftBottomPointOfLower;
            }
        }

        /// <summary>
        /// 横寸法線位置
        /// </summary>
        public Math.Point WidthPoint
        {
            // Dimension anchor halfway up the right edge's full Height.
            get
            {
                double heightPointNormal = Height * 0.5;
                Math.Point vecTop = Normal * heightPointNormal;
                Math.Point vecLeft = YVector * width;
                Math.Point point = BasePoint + vecTop + vecLeft;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上部寸法線位置
        /// </summary>
        public Math.Point Height1Point
        {
            // Dimension anchor at the right top of the mid-thickness plane, where height1 ends.
            get
            {
                Math.Point vecTop = Normal * Height;
                Math.Point vecLeft = YVector * width;
                Math.Point point = BasePoint + vecTop + vecLeft;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下部寸法線位置
        /// </summary>
        public Math.Point Height2Point
        {
            // Dimension anchor at the left top of the mid-thickness plane, where Height2 ends.
            get
            {
                Math.Point vecTop = Normal * Height2;
                Math.Point point = BasePoint + vecTop;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// オフセット寸法線位置1
        /// </summary>
        public Math.Point Offset1Point
        {
            get
            {
                Math.Point vecLeft = YVector * Offset1;
                Math.Point point = BasePoint + vecLeft;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// オフセット寸法線位置2
        /// </summary>
        public Math.Point Offset2Point
        {
            get
            {
                // width − Offset2 from the left end, i.e. Offset2 back from the right end.
                Math.Point vecLeft = YVector * (width - Offset2);
                Math.Point point = BasePoint + vecLeft;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            // Full right-edge height; the left edge stops at Height2.
            get
            {
                return height1 + Height2;
            }
        }
        #endregion
        #region Geometry
        /// <summary>
        /// Builds a new solid from the current fields on every call, so nothing is cached and any
        /// edit shows in the next output. The face outline lies on the Upper face, and the two
        /// planes placed below bound the solid Thickness apart along Vector.
        /// </summary>
        private PolyfaceSolid GetPolyfaceSolid()
        {
            PolyfaceSolid polyfaceSolid = new PolyfaceSolid();

            polyfaceSolid.PenColor = PenColor;
            polyfaceSolid.PenWidth = PenWidth;
            polyfaceSolid.PenPattern = PenPattern;
            polyfaceSolid.HatchStyle = HatchStyle;
            polyfaceSolid.HatchPitch = HatchPitch;
            polyfaceSolid.HatchWidth = HatchWidth;
            // Paint is taken from the base class rather than from a field of this class.
            polyfaceSolid.Paint = Paint;
            polyfaceSolid.CGColor = CGColor;

            // 座標を作成
            Math.Point point = CenterPointOfLower;
            polyfaceSolid.Point = point;

            // Y方向ベクトル
            Math.Point vectorXYZ = YVector;
            // YVector is the solid's in-plane direction, and Vector becomes its normal, the same
            // direction both bounding planes use.
            polyfaceSolid.Vector = vectorXYZ;

            // 法線ベクトル
            polyfaceSolid.Normal = Vector;

            // 正面を作成
            polyfaceSolid.SetPoints(GetFacePoints());

            // 接続線を隠さない
            polyfaceSolid.NotHideConnection = true;

            // 上部の面
            Math.Point upperPoint = CenterPointOfUpper;
            polyfaceSolid.PlaneOfUpper.Point = upperPoint;
            polyfaceSolid.PlaneOfUpper.Normal = Vector;

            // 下部の面
            Math.Point lowerPoint = CenterPointOfLower;
            polyfaceSolid.PlaneOfLower.Point = lowerPoint;
            polyfaceSolid.PlaneOfLower.Normal = Vector;

            // 稜線を描かない
            polyfaceSolid.HideRidgeline = true;

            return polyfaceSolid;
        }


        /// <summary>
        /// 正面を取得
        /// </summary>
        /// <returns></returns>
        private PointArray GetFacePoints()
        {
            // 点
            PointArray points = new PointArray();

            // 傾斜の円弧
            Math.Point basePoint = LeftTopPointOfUpper;
            // Takes the slope arc from the Upper left top, keeps the division points whose
            // projection falls on the segment between the two offset top corners, then closes the
            // outline with right top, right bottom, left bottom and left top, so the kept arc
            // points form the top edge and the offsets trim the ends.
            Math.Arc arc = GetArcSlope(basePoint);

            // 円弧を分割
            PointArray dividePoints = arc.Divide();

            // 分割数
            int maxDivCount = dividePoints.Count;

            // Division points outside the offset span, e.g. those within Offset1 of the left end,
            // are dropped; the exact end points are the offset corners added after the loop.
            for (int i = 0; i < maxDivCount; i++)
            {
                Math.Point divPoint = dividePoints[i];
                Math.Point right = OffsetRightTopPointOfUpper;
                Math.Point proj = Math.Line.Project(OffsetLeftTopPointOfUpper, right, divPoint);
                // This second point is the right offset corner as well, so the on-line test runs
                // along the same segment the projection used.
                Math.Point left = OffsetRightTopPointOfUpper;

                // 分割の点が直線の上にあるか
                if (Math.Line.IsOnLine(OffsetLeftTopPointOfUpper, left, proj))
                {
                    Math.Point point = dividePoints[i];
                    points.Add(point);
                }
            }

            // 右上
            Math.Point pointRightTop = OffsetRightTopPointOfUpper;
            // The order arc points, right top, right bottom, left bottom, left top ends next to
            // where the arc points began, closing the loop.
            points.Add(pointRightTop);

            // 右下
            Math.Point pointRightBottom = OffsetRightBottomPointOfUpper;
            points.Add(pointRightBottom);

            // 左下
            Math.Point pointLeftBottom = OffsetLeftBottomPointOfUpper;
            points.Add(pointLeftBottom);


            // 左上
            Math.Point pointLeftTop = OffsetLeftTopPointOfUpper;
            points.Add(pointLeftTop);

            return points;
        }

        /// <summary>
        /// 傾斜の円弧を取得
        /// </summary>
        /// <param name="point">点</param>
        /// <returns></returns>
        private Math.Arc GetArcSlope(Math.Point point)
        {
            // Places the center radius along Normal from the given point, so that point lies on
            // the circle and the arc leaves it perpendicular to Normal, then takes the quarter
            // from 270° with a 90° sweep in the plane whose normal is Vector, with YVector as its
            // reference direction.
            Math.Point vectorXYZ;
            Math.Point center;
            Math.Arc arc = default;

            // 中心座標
            Math.Point vec = Normal * radius;
            center = point + vec;

            // 円弧を作成
            arc.Radius = radius;
            arc.StartAngle = 270.0;
            arc.SweepAngle = 90.0;
            arc.Center = center;
            arc.Normal = Vector;
            vectorXYZ = YVector;
            arc.Vector = vectorXYZ;

            return arc;
        }

        /// <summary>
        /// 高さから半径を計算
        /// </summary>
        void HeightToRadius()
        {
            // With height1 0 the top is straight and radius is 0. Otherwise it finds the circle
            // through the Upper left top and right top whose center lies on the line above the
            // left top along Normal: the perpendicular bisector of that chord meets that line at
            // the center. Example: width 100, height1 20 give r = (100² + 20²) / (2·20) = 260;
            // since w² + h² ≥ 2wh, the result is never below width.
            if (height1 == 0.0)
            {
                radius = 0.0;
            }
            else
            {
                // 頂点
                Math.Point point;
                Math.Point basePoint = LeftTopPointOfUpper;
                Math.Point vec = Normal * Height;
                // Right top of the Upper face, the same point RightTopPointOfUpper gives.
                point = RightBottomPointOfUpper + vec;

                // 線
                Math.Line lineBaseHeight = new Math.Line(basePoint, point);

                // 垂直二等分線
                Math.Line lineSlope;
                Math.Point middle = lineBaseHeight.Middle;
                // Reduces to Vector; crossing the chord with it gives a direction in the profile
                // plane perpendicular to the chord.
                Math.Point p1 = middle + Vector - middle;
                Math.Point cross = Math.Point.Cross(basePoint - point, p1);
                Math.Point plus = middle + cross;
                Math.Line bisec = new Math.Line(middle, plus);
                lineSlope = bisec;

                // 垂直二等分線とTop部の法線ベクトル線の交点を求める
                Math.Point pointNormal = Normal * Height;
                Math.Point plusPointBase = basePoint + pointNormal;
                // The center has to lie on this line through the left top along Normal, which is
                // what makes the arc start perpendicular to Normal.
                Math.Line lineNormal = new Math.Line(basePoint, plusPointBase);
                Math.Line lineIntersectionPoint = default;

                // 垂直二等分線と法線ベクトルの交点
                if (lineSlope.GetCrossPoint(lineNormal, ref lineIntersectionPoint))
                {
                    // Only the start point S of the returned intersection is used as the center.
                    radius = lineIntersectionPoint.S.Distance(basePoint);
                }
                else
                {
                    // When the lines do not cross, the shape falls back to a straight top and
                    // height1 is cleared as well, so the two stay consistent.
                    height1 = 0.0;
                    radius = 0.0;
                }
            }
        }

        /// <summary>
        /// 半径から高さを計算
        /// </summary>
        void RadiusToHeight()
        {
            // Inverse of HeightToRadius: radius 0 gives height1 0, otherwise height1 is where the
            // arc crosses the plane through the right edge. Example: width 100, radius 260 cross
            // at 260 − √(260² − 100²) = 20 above Height2.
            if (radius == 0.0)
            {
                height1 = 0.0;
            }
            else
            {
                // 右下を通る面
                Plane basePlane = new Plane();
                basePlane.Point = RightBottomPointOfUpper;
                basePlane.Normal = YVector;

                // 傾斜の円弧
                Math.Point basePoint = LeftTopPointOfUpper;
                Math.Arc arc = GetArcSlope(basePoint);

                // 円弧と面の交点
                Math.Point crossPoint = arc.GetCrossPoint(basePlane)[0];
                Math.Point rightBottom = RightBottomPointOfUpper;
                // The distance from the right bottom includes Height2, which is taken off to leave
                // the rise. height1 is written to the field, so the Height1 cap is not applied and
                // HeightToRadius is not run again.
                height1 = rightBottom.Distance(crossPoint) - Height2;
            }
        }

        /// <summary>
        /// Returns the vector along Normal that lifts a point at Height2 onto the slope arc at the
        /// same YVector position. Example: radius 260 and a point 60 along YVector from the left
        /// end give a lift of 260 − √(260² − 60²) ≈ 7.02.
        /// </summary>
        Math.Point SlopeComponenOfUpper(Math.Point point)
        {
            double crosspMargin;
            Math.Point slopeComponent = default;
            // With no height and no radius there is no slope to follow, so the point stays at
            // Height2.
            if (Height == 0.0 && radius == 0.0)
            {
                return slopeComponent;
            }

            // 円弧
            Plane basePlane = new Plane();
            basePlane.Point = point;
            basePlane.Normal = YVector;
            Math.Point basePoint = LeftTopPointOfUpper;
            Math.Arc arc = GetArcSlope(basePoint);

            // クロスポイントを求める
            PointArray arcCross = arc.GetCrossPoint(basePlane);

            // A plane the arc does not reach gives no crossing, and the zero vector leaves the
            // point where it is.
            if (arcCross.Count > 0)
            {
                Math.Point crosspPoint = arcCross[0];
                // Subtracting the point's own component along Normal leaves only the height gap up
                // to the arc.
                crosspMargin = crosspPoint.ComponentsOfVector(Normal);
                crosspMargin -= point.ComponentsOfVector(Normal);
                slopeComponent = Normal * crosspMargin;
            }
            return slopeComponent;
        }
        #endregion
        #region parameter

        /// <summary>
        /// パラメータのチェック
        /// </summary>
        /// <param name="errs">エラー情報</param>
        /// <returns>true=正常</returns>
        public bool CheckParameters(StringCollection errs)
        {
            // Runs every check instead of stopping at the first, so errs collects all messages,
            // and errs may be null when only the result is needed. Width and Thickness need at
            // least 0.01, heights, offsets and radius must not be negative, and a nonzero radius
            // below width fails, e.g. width 100 with radius 80.
            bool result = true;
            if (width < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"縦に0以下の数値は指定できません");
                }
            }

            if (Thickness < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"横に0以下の数値は指定できません");
                }
            }
            if (height1 < 0.0 || Height2 < 0.0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"高さに0以下の数値は指定できません");
                }
            }

            if (Offset1 < 0.0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"オフセット1に０以下の数値は指定できません");
                }
            }

            if (Offset2 < 0.0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"オフセット2に０以下の数値は指定できません");
                }
            }

            if (radius < 0.0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"直径、もしくは半径に0以下の数値は指定できません");
                }
            }

            double tempRadius = radius;
            // This is the same lower bound the Radius setter applies to nonzero values.
            if (tempRadius > 0.0 && tempRadius < width)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add($"半径と幅の関係は、半径が幅以上である必要があります");
                }
            }

            return result;
        }

        #endregion
        #region Primitive
        /// <summary>
        ///図形の複写
        /// </summary>
        /// <returns>同じ図形</returns>
        public override ValleLia.Primitives.Primitive Clone()
        {
            // Fills an empty instance through Copy, so the clone goes through the same width-first
            // order.
            var wallPanel = new TankBottomRib();
            wallPanel.Copy(this);
            return wallPanel;
        }

        /// <summary>
        /// もう一方と同じプロパティにする
        /// </summary>
        /// <param name="sourcePrimitive">もう一方の図形</param>
        public override void Copy(ValleLia.Primitives.Primitive sourcePrimitive)
        {
            // Base state is copied first; a source of any other type copies only that part.
            base.Copy(sourcePrimitive);

            TankBottomRib tankBottomRib = sourcePrimitive as TankBottomRib;
            if (tankBottomRib != null)
            {
                PenColor = tankBottomRib.PenColor;
                PenWidth = tankBottomRib.PenWidth;
                PenPattern = tankBottomRib.PenPattern;
                HatchStyle = tankBottomRib.HatchStyle;
                HatchPitch = tankBottomRib.HatchPitch;
                HatchWidth = tankBottomRib.HatchWidth;
                CGColor = tankBottomRib.CGColor;
                BasePoint = tankBottomRib.BasePoint;
                Normal = tankBottomRib.Normal;
                Vector = tankBottomRib.Vector;

                // width goes straight to the field before Height1 and Radius, so their clamps use
                // the source's width.
                var maxWidth = tankBottomRib.width;
                if(width != maxWidth)
                {
                    width = maxWidth;
                    HeightToRadius();
                }
                Thickness = tankBottomRib.Thickness;
                // Height1 then Radius: each setter recomputes the other, ending with height1
                // derived from the source's radius, which matches the source's height1 when the
                // source's pair was consistent.
                Height1 = tankBottomRib.height1;
                Radius = tankBottomRib.radius;
                // Height2 and the offsets do not enter the width/height1/radius relation, since
                // both chord ends shift equally with Height2, so their place in this order does
                // not matter.
                Height2 = tankBottomRib.Height2;
                Offset1 = tankBottomRib.Offset1;
                Offset2 = tankBottomRib.Offset2;
            }
        }

        /// <summary>
        /// テキストファイルからパラメーターを読み込む
        /// ドット区切りで部品ごとに分割してあります
        /// TankBottomRib.PenColorのように指定
        /// </summary>
        /// <param name="reader">読み込みクラス</param>
        /// <param name="key">追加キーワード</param>
        public override void Read(ValleLia.Tools.DictionaryReader reader, string key)
        {
            // Reads in the order Write writes; each key is the caller's key followed by a field
            // name, while the coupled dimensions use TankWidth, TankHeight1, EdgeRadius and
            // TankHeight2.
            base.Read(reader, key);

            reader.ReadInt16(key + nameof(PenColor), ref PenColor);
            reader.ReadInt16(key + nameof(PenWidth), ref PenWidth);
            reader.ReadInt16(key + nameof(PenPattern), ref PenPattern);
            reader.ReadInt16(key + nameof(HatchStyle), ref HatchStyle);
            reader.ReadSingle(key + nameof(HatchPitch), ref HatchPitch);
            reader.ReadInt16(key + nameof(HatchWidth), ref HatchWidth);
            // When no CGColor is read back, the fill is taken from the palette color at PenColor,
            // or set to 0 for an index the palette does not accept, so PenColor has to be read
            // before this.
            if (!reader.ReadUInt32(key + nameof(CGColor), ref CGColor))
            {
                int index = PenColor;
                if (Application.Colors.IsEnableIndex(index))
                {
                    index = PenColor;
                    CGColor = (uint)Application.Colors[index].Color.ToArgb();

                }
                else
                {
                    CGColor = 0;
                }
            }
            reader.ReadPoint(key + nameof(BasePoint), ref BasePoint);
            reader.ReadVector(key + nameof(Normal), ref Normal);
            reader.ReadVector(key + nameof(Vector), ref Vector);
            // These locals start at 0 and are applied as the reader leaves them: width through the
            // field and HeightToRadius, then Height1 and Radius through their setters, in the
            // order their clamps need.
            double maxWidth = 0.0;
            reader.ReadDouble(key + "TankWidth", ref maxWidth);
            if (width != maxWidth)
            {
                width = maxWidth;
                HeightToRadius();
            }
            reader.ReadDouble(key + nameof(Thickness), ref Thickness);
            double value = 0;
            reader.ReadDouble(key + "TankHeight1", ref value);
            Height1 = value;
            value = 0;
            reader.ReadDouble(key + "EdgeRadius", ref value);
            Radius = value;
            reader.ReadDouble(key + "TankHeight2", ref Height2);
            reader.ReadDouble(key + nameof(Offset1), ref Offset1);
            reader.ReadDouble(key + nameof(Offset2), ref Offset2);
        }

        /// <summary>
        /// テキストファイルにパラメーターを書き込む
        /// ドット区切りで部品ごとに分割してあります
        /// TankBottomRib.PenColorのように指定
        /// </summary>
        /// <param name="writer">書き込みクラス</param>
        /// <param name="key">追加キーワード</param>
        public override void Write(ValleLia.Tools.DictionaryWriter writer, string key)
        {
            // Writes the coupled dimensions from their backing fields under the same keys Read
            // expects, so a round trip restores width before height1 and radius.
            base.Write(writer, key);

            writer.WriteInt16(key + nameof(PenColor), PenColor);
            writer.WriteInt16(key + nameof(PenWidth), PenWidth);
            writer.WriteInt16(key + nameof(PenPattern), PenPattern);
            writer.WriteInt16(key + nameof(HatchStyle), HatchStyle);
            writer.WriteSingle(key + nameof(HatchPitch), HatchPitch);
            writer.WriteInt16(key + nameof(HatchWidth), HatchWidth);
            uint cgColor = CGColor;
            writer.WriteUInt32(key + nameof(CGColor), cgColor);

            writer.WritePoint(key + nameof(BasePoint), BasePoint);
            writer.WriteVector(key + nameof(Normal), Normal);
            writer.WriteVector(key + nameof(Vector), Vector);
            double maxWidth = width;
            writer.WriteDouble(key + "TankWidth", maxWidth);
            double thickness = Thickness;
            writer.WriteDouble(key + nameof(Thickness), thickness);
            double height1Copy = height1;
            writer.WriteDouble(key + "TankHeight1", height1Copy);
            double radiusCopy = radius;
            writer.WriteDouble(key + "EdgeRadius", radiusCopy);
            double height2 = Height2;
            writer.WriteDouble(key + "TankHeight2", height2);
            double offset1 = Offset1;
            writer.WriteDouble(key + nameof(Offset1), offset1);
            double offset2 = Offset2;
            writer.WriteDouble(key + nameof(Offset2), offset2);
        }

        /// <summary>
        /// 図形を描くために必要なデータを追加する
        /// </summary>
        /// <param name="drawEntity">図形を描くために必要なデータ</param>
        /// <param name="drawingSurface">図形を描くサーフェス（追加する場合はnull)</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {

            // The solid supplies the drawn shape; the extra GDI lines below are added unless
            // NoneHidePart is set.
            GetPolyfaceSolid().AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

            if (!NoneHidePart)
            {

                // GDIを使い表示
                GdiItem item = new GdiItem();

                // The item is marked Hide and draws with this rib's own pen color, width and
                // pattern.
                item.Hide = true;
                // 接続線の色の設定
                item.PenColor = PenColor;
                // 接続線の太さの設定
                item.PenWidth = PenWidth;
                // 接続線の線種の設定
                item.PenPattern = PenPattern;

                // 接続線の表示 オフセットがないなら表示準備しない
                if (Offset1 != 0)
                {
                    Math.Point leftTop = LeftTopPointOfUpper;
                    Math.Point leftBottom = LeftBottomPointOfUpper;
                    Math.Point downLeftTop = LeftTopPointOfLower;
                    Math.Point downLeftBottom = LeftBottomPointOfLower;

                    Matrix inverseMatrix;
                    // With a surface, each point is taken through its TransformMatrix and then its
                    // TransformScale; without one, model coordinates are used as they are.
                    if (drawingSurface != null)
                    {
                        inverseMatrix = drawingSurface.TransformMatrix;
                        leftTop *= inverseMatrix;
                        leftTop *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        leftBottom *= inverseMatrix;
                        leftBottom *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        downLeftTop *= inverseMatrix;
                        downLeftTop *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        downLeftBottom *= inverseMatrix;
                        downLeftBottom *= drawingSurface.TransformScale;
                    }

                    item.AddLine(leftTop, leftBottom);
                    item.AddLine(leftBottom, downLeftBottom);
                    item.AddLine(leftTop, downLeftTop);
                    item.AddLine(downLeftTop, downLeftBottom);
                }

                // 接続線の表示
                if (Offset2 != 0)
                {
                    Matrix inverseMatrix;
                    Math.Point rightTop = RightTopPointOfUpper;
                    Math.Point rightBottom = RightBottomPointOfUpper;
                    Math.Point rightTopLower = RightTopPointOfLower;
                    Math.Point rightBottomLower = RightBottomPointOfLower;

                    if (drawingSurface != null )
                    {
                        inverseMatrix = drawingSurface.TransformMatrix;
                        rightTop *= inverseMatrix;
                        rightTop *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        rightBottom *= inverseMatrix;
                        rightBottom *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        rightTopLower *= inverseMatrix;
                        rightTopLower *= drawingSurface.TransformScale;
                        inverseMatrix = drawingSurface.TransformMatrix;
                        rightBottomLower *= inverseMatrix;
                        rightBottomLower *= drawingSurface.TransformScale;
                    }

                    item.AddLine(rightTop, rightBottom);
                    item.AddLine(rightBottom, rightBottomLower);
                    item.AddLine(rightTop, rightTopLower);
                    item.AddLine(rightTopLower, rightBottomLower);
                }

                drawEntity.AddGdiItem(item);
            }
        }

        /// <summary>
        /// 3D用シェーディング図形を描くために必要なデータを追加する
        /// </summary>
        /// <param name="hiddenEntity">3D用シェーディング図形を描くために必要なデータ</param>
        /// <param name="drawingSurface">3D用シェーディング図形を描くサーフェス（追加する場合はnull)</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Hidden-line data comes from a freshly built solid, as in the other output methods.
            GetPolyfaceSolid().AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
        }

        /// <summary>
        /// 3Dシェーディング図形を描くために必要なデータを追加する
        /// </summary>
        /// <param name="shadingEntity">図形を描くために必要なデータ</param>
        /// <param name="createSettings">作成の設定</param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            GetPolyfaceSolid().AddShadingItemsToShadingEntity(shadingEntity, createSettings);
        }

        /// <summary>
        /// メッシュを作成する
        /// </summary>
        /// <param name="divideSetting">分割数</param>
        /// <returns>作成したメッシュ</returns>
        public override ValleLia.Math.Mesh CreateMesh(ValleLia.Math.DivideSetting divideSetting)
        {
            return GetPolyfaceSolid().CreateMesh(divideSetting);
        }

        /// <summary>
        /// 図形を構成する線を作成する(主に2Dで使用)
        /// </summary>
        /// <param name="explode2DSettings">2D線をばらす設定</param>
        /// <param name="envelopeData">外部システムからのデータ(システム間情報)</param>
        /// <returns>図形を構成する線のリスト</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // The 2D lines are the solid's own, so they follow the outline trimmed by the offsets.
            PrimitiveList primitiveList = GetPolyfaceSolid().Explode2D(explode2DSettings, envelopeData);

            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// 座標等を追加していく
        /// </summary>
        /// <param name="searchPoints">スナップ点リスト</param>
        /// <param name="drawingSurface">図形を描くサーフェス（追加する場合はnull)</param>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Snap points: the base point and the corners of the mid-thickness plane, then the
            // Upper and Lower corners; offset corners are added only for a nonzero offset.
            searchPoints.AddPrimitivePoint(BasePoint, drawingSurface);

            Math.Point point;

            point = RightTopPointOfCenter;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = RightBottomPointOfCenter;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = LeftTopPointOfCenter;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = BasePoint;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = RightTopPointOfUpper;
            searchPoints.AddPrimitivePoint(point, drawingSurface);
            point = RightTopPointOfLower;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = LeftTopPointOfUpper;
            searchPoints.AddPrimitivePoint(point, drawingSurface);
            point = LeftTopPointOfLower;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = RightBottomPointOfUpper;
            searchPoints.AddPrimitivePoint(point, drawingSurface);
            point = RightBottomPointOfLower;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            point = LeftBottomPointOfUpper;
            searchPoints.AddPrimitivePoint(point, drawingSurface);
            point = LeftBottomPointOfLower;
            searchPoints.AddPrimitivePoint(point, drawingSurface);

            if (Offset1 != 0)
            {
                point = OffsetLeftTopPointOfUpper;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetLeftBottomPointOfUpper;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetLeftTopPointOfLower;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetLeftBottomPointOfLower;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            if (Offset2 != 0)
            {
                point = OffsetRightTopPointOfUpper;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetRightBottomPointOfUpper;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetRightTopPointOfLower;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
                point = OffsetRightBottomPointOfLower;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
        }

        /// <summary>
        /// 図形を平行移動する
        /// </summary>
        /// <param name="vector">平行量</param>
        public override void Move(Math.Point vector)
        {
            // Only BasePoint shifts; directions and sizes stay, and every derived point follows.
            BasePoint += vector;
        }

        /// <summary>
        /// 図形を回転する
        /// </summary>
        /// <param name="mat">回転方向の行列</param>
        public override void Rotate(Matrix mat)
        {
            // Turning BasePoint and both directions moves the whole shape, since YVector is
            // recomputed from Normal and Vector on each read.
            BasePoint *= mat;
            Normal *= mat;
            Vector *= mat;
        }

        /// <summary>
        /// 図形を拡大する
        /// </summary>
        /// <param name="scaleX">X方向拡大率</param>
        /// <param name="scaleY">Y方向拡大率</param>
        /// <param name="scaleZ">Z方向拡大率</param>
        public override void Scale(double scaleX, double scaleY, double scaleZ)
        {
            // BasePoint is scaled per axis, and the sizes use the factor of whichever axis Vector
            // is nearly aligned with; if Vector lies along none of X, Y or Z, only BasePoint
            // changes.
            BasePoint.Scale(scaleX, scaleY, scaleZ);

            double tempWidth = width;
            if (Calc.IsNearValue(System.Math.Abs(Vector.X), 1))
            {
                double newWidth = tempWidth * scaleX;
                if (tempWidth != newWidth)
                {
                    // Width first, so the Height1 cap sees the new width. Example: width 100,
                    // height1 20, radius 260 scaled by 2: width 200 first gives radius 1010 for
                    // the old height1, then Height1 40 gives 520, twice the old radius.
                    width = newWidth;
                    HeightToRadius();
                }
                Thickness *= scaleX;
                Height1 = height1 * scaleX;
                Height2 = Height2 * scaleX;
                Offset1 = Offset1 * scaleX;
                Offset2 = Offset2 * scaleX;
            }
            else if (Calc.IsNearValue(System.Math.Abs(Vector.Y), 1))
            {
                double newWidth = tempWidth * scaleY;
                if (tempWidth != newWidth)
                {
                    width = newWidth;
                    HeightToRadius();
                }
                Thickness *= scaleY;
                Height1 = height1 * scaleY;
                Height2 = Height2 * scaleY;
                Offset1 = Offset1 * scaleY;
                Offset2 = Offset2 * scaleY;
            }
            else if (Calc.IsNearValue(System.Math.Abs(Vector.Z), 1))
            {
                double newWidth = tempWidth * scaleZ;
                if (tempWidth != newWidth)
                {
                    width = newWidth;
                    HeightToRadius();
                }
                Thickness *= scaleZ;
                Height1 = height1 * scaleZ;
                Height2 = Height2 * scaleZ;
                Offset1 = Offset1 * scaleZ;
                Offset2 = Offset2 * scaleZ;
            }
        }

        /// <summary>
        /// 図形を拡大する
        /// </summary>
        /// <param name="scale">拡大率</param>
        public override void Scale(double scale)
        {
            // Uniform version: every size uses the same factor, in the same width-first order as
            // the per-axis overload.
            BasePoint *= scale;

            double tempWidth = width;
            double newWidth = tempWidth * scale;
            if (tempWidth != newWidth)
            {
                width = newWidth;
                HeightToRadius();
            }

            Thickness *= scale;
            Height1 = height1 * scale;
            Height2 = Height2 * scale;
            Offset1 = Offset1 * scale;
            Offset2 = Offset2 * scale;
        }

        /// <summary>
        /// 図形を反転する
        /// </summary>
        /// <param name="x">X方向反転</param>
        /// <param name="y">Y方向反転</param>
        /// <param name="z">Z方向反転</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Only BasePoint and, for the matching flag, Vector change. Flipping Vector reverses
            // YVector = Normal × Vector, which mirrors the width direction: with Normal along Z, a
            // Vector near Y puts the width along X, so the X flag flips it, and otherwise the Y
            // flag does.
            Math.Point xvec = Math.Point.XVector;
            double angle = Vector.AngleXY(xvec);

            BasePoint.Reverse(x, y, z);

            if (angle > 45 && angle < 135)
            {
                if (x)
                {
                    Math.Point negVec = -Vector;
                    Vector = negVec;
                }
            }
            else
            {
                if (y)
                {
                    Math.Point negVec = -Vector;
                    Vector = negVec;
                }
            }
        }

        /// <summary>
        /// 回りを囲む直方体の状態(最小座標と最大座標)を取得
        /// </summary>
        /// <returns>回りを囲む直方体</returns>
        public override Box GetBoundingBox()
        {
            Box box = new Box();
            Math.Point point;

            // The box is set on BasePoint with this rib's directions, then widened by four corners
            // that together reach 0 and width along YVector, 0 and Height along Normal and both
            // faces along Vector; the arc rises from Height2 to Height, so it stays inside.
            box.Center = BasePoint;
            box.Normal = Normal;
            box.Vector = Vector;

            point = RightTopPointOfUpper;
            box.ExpandArea(point);

            point = LeftBottomPointOfUpper;
            box.ExpandArea(point);

            point = RightBottomPointOfLower;
            box.ExpandArea(point);

            point = LeftTopPointOfLower;
            box.ExpandArea(point);

            return box;
        }

        /// <summary>
        /// 図形寸法情報をパラメータファイルから取得
        /// </summary>
        /// <param name="targetName">対象となる具体的な名前</param>
        /// <param name="parameter">パラメータファイル</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Uses Read's key names and its width-first order, but reads CGColor directly with no
            // palette fallback.
            parameter.GetValue(targetName + nameof(PenColor), ref PenColor);
            parameter.GetValue(targetName + nameof(PenWidth), ref PenWidth);
            parameter.GetValue(targetName + nameof(PenPattern), ref PenPattern);
            parameter.GetValue(targetName + nameof(CGColor), ref CGColor);

            parameter.GetValue(targetName + nameof(BasePoint), ref BasePoint);
            parameter.GetValue(targetName + nameof(Normal), ref Normal);
            parameter.GetValue(targetName + nameof(Vector), ref Vector);
            double maxWidth = 0;
            parameter.GetValue(targetName + "TankWidth", ref maxWidth);
            if (width != maxWidth)
            {
                width = maxWidth;
                HeightToRadius();
            }
            parameter.GetValue(targetName + nameof(Thickness), ref Thickness);
            double preView = 0.0;
            parameter.GetValue(targetName + "TankHeight1", ref preView);
            Height1 = preView;
            preView = 0.0;
            parameter.GetValue(targetName + "EdgeRadius", ref preView);
            Radius = preView;
            parameter.GetValue(targetName + "TankHeight2", ref Height2);
            parameter.GetValue(targetName + nameof(Offset1), ref Offset1);
            parameter.GetValue(targetName + nameof(Offset2), ref Offset2);
        }

        /// <summary>
        /// ユーザー指定寸法情報をパラメータファイルに保存
        /// </summary>
        /// <param name="targetName">対象となる具体的な名前</param>
        /// <param name="parameter">パラメータファイル</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Uses Write's key names, so GetParameter can read these values back.
            short penColor = PenColor;
            parameter.SetValue<short>(targetName + nameof(PenColor), penColor);
            short penWidth = PenWidth;
            parameter.SetValue<short>(targetName + nameof(PenWidth), penWidth);
            short penPattern = PenPattern;
            parameter.SetValue<short>(targetName + nameof(PenPattern), penPattern);
            uint cgColor = CGColor;
            parameter.SetValue<uint>(targetName + nameof(CGColor), cgColor);

            parameter.SetValue<Math.Point>(targetName + nameof(BasePoint), BasePoint);
            parameter.SetValue<Math.Point>(targetName + nameof(Normal), Normal);
            parameter.SetValue<Math.Point>(targetName + nameof(Vector), Vector);
            double maxWidth = width;
            parameter.SetValue<double>(targetName + "TankWidth", maxWidth);
            double thickness = Thickness;
            parameter.SetValue<double>(targetName + nameof(Thickness), thickness);
            double height1Copy = height1;
            parameter.SetValue<double>(targetName + "TankHeight1", height1Copy);
            double radiusCopy = radius;
            parameter.SetValue<double>(targetName + "EdgeRadius", radiusCopy);
            double height2 = Height2;
            parameter.SetValue<double>(targetName + "TankHeight2", height2);
            double offset1 = Offset1;
            parameter.SetValue<double>(targetName + nameof(Offset1), offset1);
            double offset2 = Offset2;
            parameter.SetValue<double>(targetName + nameof(Offset2), offset2);
        }

        /// <summary>
        /// 図形寸法情報をParametricモードパラメータファイルから取得
        /// </summary>
        /// <param name="targetName">対象となる具体的な名前</param>
        /// <param name="parameter">パラメータファイル</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// 図形寸法情報をParametricモード軸原点寸法パラメータファイルから取得
        /// 複写で使用
        /// </summary>
        /// <param name="vectorBaseAxis">軸原点とベクトル</param>
        /// <param name="targetName">対象となる具体的な名前</param>
        /// <param name="parameter">パラメータファイル</param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// 色を取得
        /// </summary>
        /// <returns>色</returns>
        public override short GetPenColor()
        {
            return PenColor;
        }

        /// <summary>
        /// 線幅を取得
        /// </summary>
        /// <returns>線幅</returns>
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        /// <summary>
        /// 線種を取得
        /// </summary>
        /// <returns>線種</returns>
        public override short GetPenPattern()
        {
            return PenPattern;
        }

        /// <summary>
        /// ハッチングスタイルを取得
        /// </summary>
        /// <returns>ハッチングスタイル</returns>
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを取得
        /// </summary>
        /// <returns>ハッチングピッチ</returns>
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        /// <summary>
        /// ハッチング線幅を取得
        /// </summary>
        /// <returns>ハッチング線幅</returns>
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        /// <summary>
        /// 塗りつぶし色を取得
        /// </summary>
        /// <returns>塗りつぶし色</returns>
        public override uint GetCGColor()
        {
            return CGColor;
        }

        /// <summary>
        /// 色を指定
        /// </summary>
        /// <param name="penColor">色</param>
        public override void SetPenColor(short penColor)
        {
            // Changing PenColor leaves CGColor unchanged; only Read derives a fill from the
            // palette.
            PenColor = penColor;
        }

        /// <summary>
        /// 線幅を指定
        /// </summary>
        /// <param name="penWidth">線幅</param>
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        /// <summary>
        /// 線種を指定
        /// </summary>
        /// <param name="penPattern">線種</param>
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        /// <summary>
        /// ハッチングスタイルを指定
        /// </summary>
        /// <param name="hatchStyle">ハッチングスタイル</param>
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを指定
        /// </summary>
        /// <param name="hatchPitch">ハッチングピッチ</param>
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        /// <summary>
        /// ハッチング線幅を指定
        /// </summary>
        /// <param name="hatchWidth">ハッチング線幅</param>
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        /// <summary>
        /// 塗りつぶし色を指定
        /// </summary>
        /// <param name="cgColor">塗りつぶし色</param>
        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// 基点を取得
        /// </summary>
        /// <returns>基点</returns>
        public override Math.Point GetBasePoint()
        {
            return BasePoint;
        }

        /// <summary>
        /// 似ているかどうかを取得
        /// </summary>
        /// <param name="primitive">比較する図形</param>
        /// <param name="epsilonPoint">座標誤差</param>
        /// <param name="epsilonAngle">角度誤差</param>
        /// <param name="epsilonSize">大きさ誤差</param>
        /// <returns>true=似ている</returns>
        public override bool IsNear(ValleLia.Primitives.Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            // Returns false at the first mismatch: type, base point within epsilonPoint, Normal
            // and Vector parallel within epsilonAngle, then every size within epsilonSize. height1
            // and radius are both compared even though, with width, each follows from the other.
            TankBottomRib tankBottomRib = primitive as TankBottomRib;
            if (tankBottomRib == null)
            {
                return false;
            }

            if (!BasePoint.IsNear(tankBottomRib.BasePoint, epsilonPoint))
            {
                return false;
            }
            if (!Math.Point.IsParallel(Normal, tankBottomRib.Normal, epsilonAngle))
            {
                return false;
            }
            if (!Math.Point.IsParallel(Vector, tankBottomRib.Vector, epsilonAngle))
            {
                return false;
            }

            var tempWidth = tankBottomRib.width;
            var firstTemp = width;
            if (!Calc.IsNearValue(firstTemp, tempWidth, epsilonSize))
            {
                return false;
            }
            if (!Calc.IsNearValue(Thickness, tankBottomRib.Thickness, epsilonSize))
            {
                return false;
            }
            if (!Calc.IsNearValue(Height2, tankBottomRib.Height2, epsilonSize))
            {
                return false;
            }
            if (!Calc.IsNearValue(Offset1, tankBottomRib.Offset1, epsilonSize))
            {
                return false;
            }
            if (!Calc.IsNearValue(Offset2, tankBottomRib.Offset2, epsilonSize))
            {
                return false;
            }
            var tempheight1 = tankBottomRib.height1;
            var firstheight1 = height1;
            if (!Calc.IsNearValue(firstheight1, tempheight1, epsilonSize))
            {
                return false;
            }

            var tempRadius = tankBottomRib.radius;
            var firstRadius = radius;
            if (!Calc.IsNearValue(firstRadius, tempRadius, epsilonSize))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 似ているかどうかを取得
        /// </summary>
        /// <param name="primitive">比較する図形</param>
        /// <param name="epsilon">誤差</param>
        /// <returns>true=似ている</returns>
        public override bool IsNear(ValleLia.Primitives.Primitive primitive, double epsilon)
        {
            // One tolerance serves points, angles and sizes alike.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }
        #endregion
        static double W1MaxWidth = 195.0;
        static double W1MinWidth = 120.0;
        static double W1Height = 98.0;
        static double W1CenterRadius = 30.0;
        static double W1SideRadius = 20.0;
        static double W1Angle = 70.0;
        static double W1CenterArc = 20.64;
        static double W1SideArc = 14.0;

        static double V3Width = 129.0;
        static double V3Height = 70.0;
        static double V3Angle = 70.0;
        static double V3CenterRadius = 25.0;
        static double V3SideRadius = 31.0;
        static double V3Ridge = 85.0;

        /// <summary>
        /// IndexAndNormalForShadingクラス
        /// </summary>
        public class IndexAndNormalForShading
        {
            public int Index;
            public Point Normal;
        }
    }
}
