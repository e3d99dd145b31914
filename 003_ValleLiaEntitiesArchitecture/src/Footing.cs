/*
 * Models a footing with two stages. One Cube holds the position, orientation, full height (Depth1)
 * and lower rectangle. Stored width2, height2 and depth2 describe a tapered part at the top: its
 * height, and the size of its top face. The base point is the center of the Cube's top face.
 * "Pass" points lie Depth2 below that face, and "Upper" points are the tapered top's corners built
 * around the base point. Setters, SetParameter, ModifyOnAxis and MeasureMove call Backup before
 * they change state. GetPrimitives splits the Cube into a straight block plus a CubeLean for
 * drawing, hidden-line and shading output, rebuilt each call. Named points must agree across
 * GetParameter, the search points and the trackers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// All real geometry lives in one Cube: its lower rectangle, Normal, Vector and Depth give the
    /// outline and full height. The tapered top exists only as three stored numbers applied
    /// relative to that Cube. So moving, rotating and reversing the Cube carries the tapered part
    /// along without extra bookkeeping.
    /// </summary>
    [Serializable]
    public class Footing : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IRouteInfomation, IBaseFloorName
    {
        #region データ群

        /// <summary>
        /// 直方体
        /// </summary>
        private Cube primitive;

        /// <summary>
        /// 天があるより低い横のサイズ
        /// </summary>
        private double width2;

        /// <summary>
        /// 天があるより低い縦のサイズ
        /// </summary>
        private double height2;

        /// <summary>
        /// 天があるより低い高さ
        /// </summary>
        private double depth2;

        /// <summary>
        /// ベース床名
        /// </summary>
        private string baseFloorName;

        #endregion // データ群

        #region コンストラクタ群
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Footing()
        {
            // The new Cube has whatever defaults its own constructor gives. width2, height2 and
            // depth2 start at 0, so a freshly built footing draws as a plain box until Depth2 is
            // set above zero.
            this.primitive = new Cube();
        }
        #endregion // コンストラクタ群

        #region　プロパティ群

        /// <summary>
        /// 法線方向
        /// </summary>
        public Point Normal
        {
            get
            {
                // The normal comes from the lower rectangle. BasePoint, the Depth1 setter, the
                // Pass points and the height trackers all step along it, so it decides which way
                // "up" is for this footing.
                return this.primitive.ShapeOfLower.Normal;
            }
            set
            {
                // The compare comes first so an unchanged value causes no Backup. Backup runs
                // before the write, so it sees the old state. Every other setter here follows the
                // same compare, Backup, write order except IntervalFromTop.
                if( this.primitive.ShapeOfLower.Normal != value )
                {
                    this.Backup();

                    this.primitive.ShapeOfLower.Normal = value;
                }
            }
        }

        /// <summary>
        /// X軸方向のベクトル
        /// </summary>
        public Point Vector
        {
            get
            {
                // X direction of the lower rectangle. Width1, Width2, the left/right points and
                // the left/right trackers are all measured along it.
                return this.primitive.ShapeOfLower.Vector;
            }
            set
            {
                if (this.primitive.ShapeOfLower.Vector != value)
                {
                    this.Backup();

                    this.primitive.ShapeOfLower.Vector = value;
                }
            }
        }

        /// <summary>
        /// Y軸方向のベクトル
        /// </summary>
        public Point YVector
        {
            get
            {
                // There is no setter, so SetParameter has no YVector case. Height1, Height2 and
                // the top/bottom points and trackers are measured along this direction.
                return this.primitive.ShapeOfLower.YVector;
            }
        }

        /// <summary>
        /// 線色の定義マクロ名
        /// </summary>
        public override short PenColor
        {
            get
            {
                // Styling is kept on the single Cube. GetPrimitives and GetLine copy it onto every
                // display primitive they build, so all parts of the footing share one style.
                return this.primitive.PenColor;
            }
            set
            {
                if (this.primitive.PenColor != value)
                {
                    this.Backup();

                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// 線幅の定義マクロ名
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                // Same pattern as PenColor: no Backup when the value is unchanged.
                if (this.primitive.PenWidth != value)
                {
                    this.Backup();

                    this.primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// 線種の定義マクロ名
        /// 点線、実線等の設定
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern != value)
                {
                    this.Backup();

                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチングパターンの定義マクロ名
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle != value)
                {
                    this.Backup();

                    this.primitive.HatchStyle = value;
                }
            }
        }

        /// <summary>
        /// 陰線と塗りの定義マクロ名
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                return this.primitive.Paint;
            }
            set
            {
                if (this.primitive.Paint != value)
                {
                    // CreateDrawEntity can still swap a None paint for Normal when
                    // DrawingsComparison is on. That swap goes onto rebuilt primitives and never
                    // back into this value.
                    this.Backup();

                    this.primitive.Paint = value;
                }
            }
        }

        /// <summary>
        /// ＣＧ色の定義マクロ名
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                // In CheckMode CreateShadingEntity overrides this colour on the rebuilt primitives
                // only; the stored value stays.
                if (this.primitive.CGColor != value)
                {
                    this.Backup();

                    this.primitive.CGColor = value;
                }
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 基礎の横のサイズ
        /// </summary>
        public double Width1
        {
            get
            {
                // Reads use Calc.Round, while writes are rounded with Calc.RoundEntity before the
                // compare. So the stored size is the entity-rounded one, and a write that rounds
                // to the current value does nothing.
                return Calc.Round(this.primitive.ShapeOfLower.Width);
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Width != value )
                {
                    this.Backup();

                    // Only the size is written here. ModifyOnAxis and MeasureMove shift BasePoint
                    // themselves when one side must stay where it was.
                    this.primitive.ShapeOfLower.Width = value;
                }
            }
        }

        /// <summary>
        /// 基礎の縦のサイズ
        /// </summary>
        public double Height1
        {
            get
            {
                // Height1 is measured along YVector, not along Normal; the footing's height is
                // Depth1.
                return Calc.Round(this.primitive.ShapeOfLower.Height);
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Height != value)
                {
                    this.Backup();

                    this.primitive.ShapeOfLower.Height = value;
                }
            }
        }

        /// <summary>
        /// 基礎の高さ
        /// </summary>
        public double Depth1
        {
            get
            {
                return Calc.Round(this.primitive.Depth);
            }
            set
            {
                value = Calc.RoundEntity(value);
                // The compare is against the raw Cube depth after entity rounding, so a value that
                // rounds to the stored depth is ignored.
                if (this.primitive.Depth != value)
                {
                    this.Backup();

                    // Depth is measured up from the lower face. To keep the top face, and so
                    // BasePoint, still, the lower center is pushed back along Normal by the
                    // change. This Depth1 is read before Depth is written, so it is the old
                    // height. Example: Depth1 500 set to 700 gives move = Normal*200. The lower
                    // center drops 200, and the top stays put.
                    Point move = this.Normal * (value - this.Depth1);
                    this.primitive.ShapeOfLower.Center -= move;
                    this.primitive.Depth = value;
                }
            }
        }

        /// <summary>
        /// 天があるより低い横のサイズ
        /// </summary>
        public double Width2
        {
            get
            {
                // Returns the stored value as is, while Height2 and Depth2 pass through Calc.Round
                // on the way out.
                return this.width2;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.width2 != value)
                {
                    this.Backup();

                    // Only the field changes; the Cube is untouched. The effect shows in the Upper
                    // points and the CubeLean that GetPrimitives builds.
                    this.width2 = value;
                }
            }
        }

        /// <summary>
        /// 天があるより低い縦のサイズ
        /// </summary>
        public double Height2
        {
            get
            {
                return Calc.Round(this.height2);
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.height2 != value)
                {
                    this.Backup();

                    this.height2 = value;
                }
            }
        }

        /// <summary>
        /// 天があるより低い高さ
        /// </summary>
        public double Depth2
        {
            get
            {
                return Calc.Round(this.depth2);
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Any value is accepted here. The rule Depth1 >= Depth2 is reported by
                // CheckParameters and kept by ModifyOnAxis. A Depth2 of 0 or near zero makes
                // GetPrimitives, CreateSearchPoints and CreateTrackers leave out the tapered part.
                if (this.depth2 != value)
                {
                    this.Backup();

                    this.depth2 = value;
                }
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 上端からの間隔量
        /// Z方向でベース点から床の高さまで取った量
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                // The interval is the top face center's Z turned into a height above the floor
                // named by BaseFloorName, as FloorHeightSetting computes it. The local "upper" is
                // simply the whole Cube.
                Cube upper = this.primitive;
                double result = this.FloorHeightSetting.GetReviceHeightFromFloor(upper.ShapeOfUpper.Center.Z, this.BaseFloorName);
                 
                return result;
            }
            set
            {
                value = Calc.RoundEntity(value);

                // Unlike the other setters, this one calls Backup even when the value is
                // unchanged.
                this.Backup();

                Cube upper = this.primitive;
                // Works by difference: mov is the wanted interval minus the current one, and only
                // the lower center's Z moves by it, so the Cube is shifted rather than resized.
                // Example: an interval of 300 set to 500 gives mov = 200, and the lower center's Z
                // rises by 200. The shift is along world Z, not along Normal.
                double mov = value - this.IntervalFromTop;
                this.primitive.ShapeOfLower.Center.Z = upper.ShapeOfLower.Center.Z + mov;
            }
        }

        /// <summary>
        /// ベース床名
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string baseFloorName = this.baseFloorName;

                // With no stored name, the floor is looked up from the base point's Z on every
                // read and is not stored. The offset the lookup returns is thrown away.
                if (string.IsNullOrEmpty(baseFloorName))
                {
                    double offset = 0;
                    Point basePoint = this.BasePoint;
                    this.FloorHeightSetting.GetReviceHeight(basePoint.Z , ref baseFloorName, ref offset);

                }

                return baseFloorName;
            }
            set
            {
                // Setting null or an empty string hands the property back to that lookup.
                if (this.baseFloorName != value)
                {
                    this.Backup();

                    this.baseFloorName = value;
                }
            }
        }

        /// <summary>
        /// 基点
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                // The base point is the center of the Cube's top face, not its bottom. Trackers,
                // rotation and the tapered part all hang off this point.
                Rectangle rect = this.primitive.ShapeOfUpper;
                return rect.Center;
            }

            set
            {
                Rectangle rect = this.primitive.ShapeOfUpper;
                if (rect.Center != value)
                {
                    this.Backup();

                    // Only the lower center is stored. So it is placed Normal*Depth1 below the
                    // requested point, and the whole Cube moves without changing size. Example:
                    // Normal (0,0,1), Depth1 600 and value (0,0,1000) put the lower center at
                    // (0,0,400).
                    Point distToUpper = this.Normal * this.Depth1;
                    Point posLower = value - distToUpper;

                    this.primitive.ShapeOfLower.Center = posLower;
                }
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 下部の左下点
        /// </summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                // get_Edge indices map to corners like this: 0 right-top, 1 left-top, 2
                // left-bottom, 3 right-bottom. Top and bottom mean along YVector, not along the
                // height.
                return this.primitive.ShapeOfLower.get_Edge(2);
            }
        }

        /// <summary>
        /// 下部の左上点
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(1);
            }
        }

        /// <summary>
        /// 下部の右下点
        /// </summary>
        public Point RightBottomPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(3);
            }
        }

        /// <summary>
        /// 下部の右上点
        /// </summary>
        public Point RightTopPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(0);
            }
        }

        /// <summary>
        /// 下部の中心点
        /// </summary>
        public Point CenterPointOfLower
        {
            get
            {
                // Also the origin of the downward height tracker and one end of the axis tested by
                // IntersectsViewportClipBox.
                return this.primitive.ShapeOfLower.Center;
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 間の左下点
        /// </summary>
        public Point LeftBottomPointOfPass
        {
            get
            {
                // Pass points are the top face corners moved back along Normal by Depth2, where
                // the straight block meets the tapered part. Example: Normal (0,0,1), top corner
                // at Z 1000 and Depth2 200 put the pass corner at Z 800. With Depth2 0 they equal
                // the top corners.
                Point distToUpper = this.Normal * this.Depth2;
                Point p = this.primitive.ShapeOfUpper.get_Edge(2) - distToUpper;
                return p;
            }
        }

        /// <summary>
        /// 間の左上点
        /// </summary>
        public Point LeftTopPointOfPass
        {
            get
            {
                Point distToUpper = this.Normal * this.Depth2;
                Point p = this.primitive.ShapeOfUpper.get_Edge(1) - distToUpper;
                return p;
            }
        }

        /// <summary>
        /// 間の右下点
        /// </summary>
        public Point RightBottomPointOfPass
        {
            get
            {
                Point distToUpper = this.Normal * this.Depth2;
                Point p = this.primitive.ShapeOfUpper.get_Edge(3) - distToUpper;
                return p;
            }
        }

        /// <summary>
        /// 間の右上点
        /// </summary>
        public Point RightTopPointOfPass
        {
            get
            {
                Point distToUpper = this.Normal * this.Depth2;
                Point p = this.primitive.ShapeOfUpper.get_Edge(0) - distToUpper;
                return p;
            }
        }

        /// <summary>
        /// 間の中心点
        /// </summary>
        public Point CenterPointOfPass
        {
            get
            {
                Point distToUpper = this.Normal * this.Depth2;
                // Center of the pass face. GetPrimitives uses it as the reference for the tapered
                // part's side directions.
                Point p = this.primitive.ShapeOfUpper.Center - distToUpper;
                return p;
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 上部の左下点
        /// </summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                // Upper corners are built from BasePoint with half of Width2 along Vector and half
                // of Height2 along YVector; the Cube's own top rectangle is not used. Example:
                // BasePoint (0,0,1000), Width2 400, Height2 300, Vector (1,0,0) and YVector
                // (0,1,0) give (-200,-150,1000).
                Point inLocalX = this.Vector * this.Width2 / 2;
                Point inLocalY = this.YVector * this.Height2 / 2;
                Point p = this.CenterPointOfUpper - inLocalX - inLocalY;
                return p;
            }
        }

        /// <summary>
        /// 上部の左上点
        /// </summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point inLocalX = this.Vector * this.Width2 / 2;
                Point inLocalY = this.YVector * this.Height2 / 2;
                Point p = this.CenterPointOfUpper - inLocalX + inLocalY;
                return p;
            }
        }

        /// <summary>
        /// 上部の右下点
        /// </summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point inLocalX = this.Vector * this.Width2 / 2;
                Point inLocalY = this.YVector * this.Height2 / 2;
                Point p = this.CenterPointOfUpper + inLocalX - inLocalY;
                return p;
            }
        }

        /// <summary>
        /// 上部の右上点
        /// </summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                Point inLocalX = this.Vector * this.Width2 / 2;
                Point inLocalY = this.YVector * this.Height2 / 2;
                Point p = this.CenterPointOfUpper + inLocalX + inLocalY;
                return p;
            }
        }

        /// <summary>
        /// 上部の中心点
        /// </summary>
        public Point CenterPointOfUpper
        {
            get
            {
                // Same point as BasePoint, so the tapered top is always centered on the Cube's top
                // face.
                return this.BasePoint;
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 下部の右面の中点
        /// </summary>
        public Point RightPointOfLower
        {
            get
            {
                // get_EdgeLine indices used here: 0 top, 1 left, 2 bottom, 3 right. Each side's
                // middle is the midpoint of that edge line.
                Line edge = this.primitive.ShapeOfLower.get_EdgeLine(3);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 下部の上面の中点
        /// </summary>
        public Point TopPointOfLower
        {
            get
            {
                Line edge = this.primitive.ShapeOfLower.get_EdgeLine(0);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 下部の左面の中点
        /// </summary>
        public Point LeftPointOfLower
        {
            get
            {
                Line edge = this.primitive.ShapeOfLower.get_EdgeLine(1);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 下部の下面の中点を返します
        /// </summary>
        public Point BottomPointOfLower
        {
            get
            {
                Line edge = this.primitive.ShapeOfLower.get_EdgeLine(2);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 上部の右面の中点
        /// </summary>
        public Point RightPointOfUpper
        {
            get
            {
                Point bottom = this.RightBottomPointOfUpper;
                // The upper face has no rectangle object, so its side midpoints average two
                // computed corners. Example: (200,150,z) and (200,-150,z) give (200,0,z).
                return (this.RightTopPointOfUpper + bottom) / 2;
            }
        }

        /// <summary>
        /// 上部の上面の中点
        /// </summary>
        public Point TopPointOfUpper
        {
            get
            {
                Point right = this.RightTopPointOfUpper;
                return (this.LeftTopPointOfUpper + right) / 2;
            }
        }

        /// <summary>
        /// 上部の左面の中点
        /// </summary>
        public Point LeftPointOfUpper
        {
            get
            {
                Point top = this.LeftBottomPointOfUpper;
                return (this.LeftTopPointOfUpper + top) / 2;
            }
        }

        /// <summary>
        /// 上部の下面の中点
        /// </summary>
        public Point BottomPointOfUpper
        {
            get
            {
                Point right = this.RightBottomPointOfUpper;
                return (this.LeftBottomPointOfUpper + right) / 2;
            }
        }

        //----------------------------------------------------------------
        // 線上の位置

        /// <summary>
        /// 下面の上辺上の位置
        /// </summary>
        /// <param name="interpolater">上辺上の内挿点</param>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            // Line.Lerp runs from right-top to left-top. Which end point comes first decides which
            // corner an interpolater of 0 lands on. GetParameter passes the bracketed value
            // straight in.
            Point left = this.LeftTopPointOfLower;
            Point p = Line.Lerp(this.RightTopPointOfLower, left, interpolater);
            return p;
        }

        /// <summary>
        /// 下面の左辺上の位置
        /// </summary>
        /// <param name="interpolater">左辺上の内挿点</param>
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            // Interpolates from the lower rectangle's left-top corner toward its left-bottom
            // corner.
            Point bottom = this.LeftBottomPointOfLower;
            Point p = Line.Lerp(this.LeftTopPointOfLower, bottom, interpolater);
            return p;
        }

        /// <summary>
        /// 下面の下辺上の位置
        /// </summary>
        /// <param name="interpolater">下辺上の内挿点</param>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            // Interpolates from left-bottom toward right-bottom of the lower rectangle.
            Point right = this.RightBottomPointOfLower;
            Point p = Line.Lerp(this.LeftBottomPointOfLower, right, interpolater);
            return p;
        }

        /// <summary>
        /// 下面の右辺上の位置
        /// </summary>
        /// <param name="interpolater">右辺上の内挿点</param>
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            // Interpolates from right-bottom toward right-top of the lower rectangle.
            Point top = this.RightTopPointOfLower;
            Point p = Line.Lerp(this.RightBottomPointOfLower, top, interpolater);
            return p;
        }

        /// <summary>
        /// 上面の上辺上の位置
        /// </summary>
        /// <param name="interpolater">上辺上の内挿点</param>
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            // The same four edge walks as the lower ones, but over the computed Upper corners, so
            // they follow Width2 and Height2.
            Point left = this.LeftTopPointOfUpper;
            Point p = Line.Lerp(this.RightTopPointOfUpper, left, interpolater);
            return p;
        }

        /// <summary>
        /// 上面の左辺上の位置
        /// </summary>
        /// <param name="interpolater">左辺上の内挿点</param>
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            Point bottom = this.LeftBottomPointOfUpper;
            Point p = Line.Lerp(this.LeftTopPointOfUpper, bottom, interpolater);
            return p;
        }

        /// <summary>
        /// 上面の下辺上の位置
        /// </summary>
        /// <param name="interpolater">下辺上の内挿点</param>
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Point right = this.RightBottomPointOfUpper;
            Point p = Line.Lerp(this.LeftBottomPointOfUpper, right, interpolater);
            return p;
        }

        /// <summary>
        /// 上面の右辺上の位置
        /// </summary>
        /// <param name="interpolater">右辺上の内挿点</param>
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Point top = this.RightTopPointOfUpper;
            Point p = Line.Lerp(this.RightBottomPointOfUpper, top, interpolater);
            return p;
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 下面から上面に向かう左下側辺上の位置
        /// </summary>
        /// <param name="interpolater">左下側辺上の内挿点</param>
        public Point get_OnLineLeftBottomOfCube(double interpolater)
        {
            // "Cube" edges go from a lower corner to the matching pass corner. They lie parallel
            // to Normal and cover only the straight block's height, Depth1 minus Depth2.
            Point end = this.LeftBottomPointOfPass;
            Point p = Line.Lerp(this.LeftBottomPointOfLower, end, interpolater);
            return p;
        }

        /// <summary>
        /// 下面から上面に向かう左上側辺上の位置
        /// </summary>
        /// <param name="interpolater">左上側辺上の内挿点</param>
        public Point get_OnLineLeftTopOfCube(double interpolater)
        {
            Point end = this.LeftTopPointOfPass;
            Point p = Line.Lerp(this.LeftTopPointOfLower, end, interpolater);
            return p;
        }

        /// <summary>
        /// 下面から上面に向かう右下側辺上の位置
        /// </summary>
        /// <param name="interpolater">右下側辺上の内挿点</param>
        public Point get_OnLineRightBottomOfCube(double interpolater)
        {
            Point end = this.RightBottomPointOfPass;
            Point p = Line.Lerp(this.RightBottomPointOfLower, end, interpolater);
            return p;
        }
        
        /// <summary>
        /// 下面から上面に向かう右上側辺上の位置
        /// </summary>
        /// <param name="interpolater">右上側辺上の内挿点</param>
        public Point get_OnLineRightTopOfCube(double interpolater)
        {
            Point end = this.RightTopPointOfPass;
            Point p = Line.Lerp(this.RightTopPointOfLower, end, interpolater);
            return p;
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 上面から下部に向かう左下側辺上の位置
        /// </summary>
        /// <param name="interpolater">左下側辺上の内挿点</param>
        public Point get_OnLineLeftBottomOfBend(double interpolater)
        {
            Point end = this.LeftBottomPointOfPass;
            // "Bend" edges start at an Upper corner and end at the matching Pass corner, tracing
            // the sloped edges of the tapered part. With Depth2 0 both ends share a height, though
            // GetParameter still answers for them.
            Point p = Line.Lerp(this.LeftBottomPointOfUpper, end, interpolater);
            return p;
        }
        
        /// <summary>
        /// 上面から下部に向かう左上側辺上の位置
        /// </summary>
        /// <param name="interpolater">上部を起点とした左上側辺上の内挿点</param>
        public Point get_OnLineLeftTopOfBend(double interpolater)
        {
            Point end = this.LeftTopPointOfPass;
            Point p = Line.Lerp(this.LeftTopPointOfUpper, end, interpolater);
            return p;
        }

        /// <summary>
        /// 上面から下部に向かう右下側辺上の位置
        /// </summary>
        /// <param name="interpolater">上部を起点とした右下側辺上の内挿点</param>
        public Point get_OnLineRightBottomOfBend(double interpolater)
        {
            Point end = this.RightBottomPointOfPass;
            Point p = Line.Lerp(this.RightBottomPointOfUpper, end, interpolater);
            return p;
        }

        /// <summary>
        /// 上面から下部に向かう右上側辺上の位置
        /// </summary>
        /// <param name="interpolater">上部を起点とした右上側辺上の内挿点</param>
        public Point get_OnLineRightTopOfBend(double interpolater)
        {
            Point end = this.RightTopPointOfPass;
            Point p = Line.Lerp(this.RightTopPointOfUpper, end, interpolater);
            return p;
        }

        //----------------------------------------------------------------
        // 中間部分の線上位置

        /// <summary>
        /// 右下から右上に向かう右辺の線上位置
        /// </summary>
        /// <param name="interpolater">右辺上の内挿点</param>
        public Point get_OnLineRightOfPass(double interpolater)
        {
            // Interpolates from the right-top pass corner toward the right-bottom one.
            Point bottom = this.RightBottomPointOfPass;
            Point p = Line.Lerp(this.RightTopPointOfPass, bottom, interpolater);
            return p;
        }

        /// <summary>
        /// 左上から左下に向かう左辺の線上位置
        /// </summary>
        /// <param name="interpolater">左辺線上の内挿点</param>
        public Point get_OnLineLeftOfPass(double interpolater)
        {
            // Interpolates from the left-top pass corner toward the left-bottom one.
            Point bottom = this.LeftBottomPointOfPass;
            Point p = Line.Lerp(this.LeftTopPointOfPass, bottom, interpolater);
            return p;
        }

        /// <summary>
        /// 左上から右上に向かう上辺の線上位置
        /// </summary>
        /// <param name="interpolater">上辺線上の内挿点</param>
        public Point get_OnLineTopOfPass(double interpolater)
        {
            // Interpolates from the right-top pass corner toward the left-top one, the same
            // direction as the other "top" edges.
            Point left = this.LeftTopPointOfPass;
            Point p = Line.Lerp(this.RightTopPointOfPass, left, interpolater);
            return p;

        }

        /// <summary>
        /// 底面の下辺線上の位置
        /// </summary>
        /// <param name="interpolater">値</param>
        [System.Runtime.CompilerServices.IndexerName("OnLineBottomOfPass")]
        public Point this[double interpolater]
        {
            get
            {
                // IndexerName gives this indexer the name OnLineBottomOfPass in place of Item for
                // other .NET languages. GetParameter reaches this edge through this[interpolater].
                Point right = this.RightBottomPointOfPass;
                Point p = Line.Lerp(this.LeftBottomPointOfPass, right, interpolater);
                return p;
            }
        }

        //----------------------------------------------------------------

        /// <summary>
        /// 文字列に整形したサイズ
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // Height1 comes first and only the lower sizes appear. Example: Height1 1200 and
                // Width1 900 give "1200×900". GetPropertyState marks this read-only.
                string format1 = "×";
                
                string[] datas = new string[2] 
                {
                    this.Height1.ToString() + format1,
                    this.Width1.ToString()
                };
                
                return string.Join("", datas);
            }
        }
        #endregion // プロパティ群
        
        #region メソッド群

        /// <summary>
        /// Builds fresh display primitives on every call and only reads the stored Cube. They are a
        /// straight lower block, then, when a tapered part exists, a CubeLean plus up to four edge
        /// lines where the two meet. The drawing surface decides which of those lines are kept. A
        /// null surface, as CreateShadingEntity passes, keeps all four.
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            PrimitiveList primitis = new PrimitiveList();

            Cube primitiveLower = new Cube();
            primitiveLower.PenColor = this.primitive.PenColor;
            primitiveLower.PenPattern = this.primitive.PenPattern;
            primitiveLower.PenWidth = this.primitive.PenWidth;
            primitiveLower.Paint = this.primitive.Paint;
            primitiveLower.HatchStyle = this.primitive.HatchStyle;
            primitiveLower.CGColor = this.primitive.CGColor;
            primitiveLower.ShapeOfLower = this.primitive.ShapeOfLower;
            // The straight block is the full height less the tapered part: Depth 800 with depth2
            // 200 gives a block 600 high. Its top face starts hidden and is shown again at the end
            // when no tapered part is drawn.
            primitiveLower.Depth = this.primitive.Depth - this.depth2;
            primitiveLower.HideShapeOfUpper = true;
            primitis.Add(primitiveLower);

            // Near-zero and negative Depth2 both mean no tapered part. The same test guards the
            // upper search points and trackers.
            if ( !Calc.IsNearZero(this.Depth2) && (this.Depth2 > 0 ) )
            {
                CubeLean primitiveUpper = new CubeLean();
                primitiveUpper.PenColor = this.primitive.PenColor;
                primitiveUpper.PenPattern = this.primitive.PenPattern;
                primitiveUpper.PenWidth = this.primitive.PenWidth;
                primitiveUpper.Paint = this.primitive.Paint;
                primitiveUpper.HatchStyle = this.primitive.HatchStyle;
                primitiveUpper.CGColor = this.primitive.CGColor;
                // The CubeLean sits on the straight block's top face, rises depth2 and ends in a
                // width2 by height2 top. Its bottom face is hidden because it lies on the block's
                // top.
                primitiveUpper.ShapeOfLower = primitiveLower.ShapeOfUpper;
                primitiveUpper.Depth = this.depth2;
                primitiveUpper.WidthOfUpper = this.width2;
                primitiveUpper.HeightOfUpper = this.height2;
                primitiveUpper.HideShapeOfLower = true;
                primitis.Add(primitiveUpper);

                // Outward side directions of the straight block: from its lower center to each
                // side midpoint. The pairing is ul from the top side, ur from the left, ut from
                // the bottom and ub from the right. The visibility tests below rely on exactly
                // these pairings.
                Point toLt = this.TopPointOfLower - primitive.ShapeOfLower.Center;
                Point toLl = this.LeftPointOfLower - primitive.ShapeOfLower.Center;
                Point toLb = this.BottomPointOfLower - primitive.ShapeOfLower.Center;
                Point toLr = this.RightPointOfLower - primitive.ShapeOfLower.Center;

                Point ul = toLt.UnitVector();
                Point ur = toLl.UnitVector();
                Point ut = toLb.UnitVector();
                Point ub = toLr.UnitVector();

                // Side directions of the tapered part. For each side, the pass edge midpoint is
                // formed, then Line.Project is applied with the upper side midpoint and the pass
                // center. The result is taken relative to the pass center before it is made unit
                // length.
                Point toUt = this.LeftTopPointOfPass + this.RightTopPointOfPass;
                toUt /= 2;
                toUt = Line.Project(this.TopPointOfUpper, toUt, this.CenterPointOfPass) - this.CenterPointOfPass;

                Point toUl = this.LeftTopPointOfPass + this.LeftBottomPointOfPass;
                toUl /= 2;
                toUl = Line.Project(this.LeftPointOfUpper, toUl, this.CenterPointOfPass) - this.CenterPointOfPass;

                Point toUb = this.LeftBottomPointOfPass + this.RightBottomPointOfPass;
                toUb /= 2;
                toUb = Line.Project(this.BottomPointOfUpper, toUb, this.CenterPointOfPass) - this.CenterPointOfPass;

                Point toUr = this.RightTopPointOfPass + this.RightBottomPointOfPass;
                toUr /= 2;
                toUr = Line.Project(this.RightPointOfUpper, toUr, this.CenterPointOfPass) - this.CenterPointOfPass;

                Point uut = toUt.UnitVector();
                Point uul = toUl.UnitVector();
                Point uub = toUb.UnitVector();
                Point uur = toUr.UnitVector();

                if (drawingSurface != null)
                {
                    // Each direction goes into view space through the surface's matrix and then
                    // its scale. The Z sign of the result is all the edge tests below look at.
                    ul *= drawingSurface.TransformMatrix;
                    ul *= drawingSurface.TransformScale;

                    ur *= drawingSurface.TransformMatrix;
                    ur *= drawingSurface.TransformScale;

                    ut *= drawingSurface.TransformMatrix;
                    ut *= drawingSurface.TransformScale;

                    ub *= drawingSurface.TransformMatrix;
                    ub *= drawingSurface.TransformScale;

                    uut *= drawingSurface.TransformMatrix;
                    uut *= drawingSurface.TransformScale;

                    uul *= drawingSurface.TransformMatrix;
                    uul *= drawingSurface.TransformScale;

                    uub *= drawingSurface.TransformMatrix;
                    uub *= drawingSurface.TransformScale;

                    uur *= drawingSurface.TransformMatrix;
                    uur *= drawingSurface.TransformScale;

                    // A pass edge is added when either face meeting at it has Z >= 0. For the top
                    // edge those are the tapered part's top side (uut) and the block's top side
                    // (ul).
                    if ((uut.Z >= 0) || (ul.Z >= 0))
                    {
                        Point end = this.RightTopPointOfPass;
                        Point start = this.LeftTopPointOfPass;
                        primitis.Add(this.GetLine(start, end));
                    }

                    // Left pass edge: tapered left side uul or block left side ur.
                    if ((uul.Z >= 0) || (ur.Z >= 0))
                    {
                        Point end = this.LeftBottomPointOfPass;
                        Point start = this.LeftTopPointOfPass;
                        primitis.Add(this.GetLine(start, end));
                    }

                    // Bottom pass edge: tapered bottom side uub or block bottom side ut.
                    if ((uub.Z >= 0) || (ut.Z >= 0))
                    {
                        Point end = this.RightBottomPointOfPass;
                        Point start = this.LeftBottomPointOfPass;
                        primitis.Add(this.GetLine(start, end));
                    }

                    // Right pass edge: tapered right side uur or block right side ub.
                    if ((uur.Z >= 0) || (ub.Z >= 0))
                    {
                        Point end = this.RightBottomPointOfPass;
                        Point start = this.RightTopPointOfPass;
                        primitis.Add(this.GetLine(start, end));
                    }
                }
                else
                {
                    // Without a surface no culling is possible, so all four pass edges are added:
                    // top, left, bottom, right.
                    Point end = this.RightTopPointOfPass;
                    Point start = this.LeftTopPointOfPass;

                    primitis.Add(this.GetLine(start, end));

                    start = this.LeftTopPointOfPass;
                    end = this.LeftBottomPointOfPass;

                    primitis.Add(this.GetLine(start, end));

                    start = this.LeftBottomPointOfPass;
                    end = this.RightBottomPointOfPass;

                    primitis.Add(this.GetLine(start, end));

                    start = this.RightTopPointOfPass;
                    end = this.RightBottomPointOfPass;

                    primitis.Add(this.GetLine(start, end));
                }
            }
            else
            {
                // No tapered part: the block spans Depth1 minus any near-zero depth2, and its top
                // face is shown to close the box.
                primitiveLower.HideShapeOfUpper = false;
            }

            return primitis;
        }

        /// <summary>
        /// 指定した2点を結ぶ線を得ます
        /// </summary>
        /// <param name="p1">始点</param>
        /// <param name="p2">終点</param>
        protected ValleLia.Primitives.Line GetLine(Point p1, Point p2)
        {
            // Copies the Cube's pen color, pattern, width, paint and CG color onto a new line from
            // p1 to p2.
            ValleLia.Primitives.Line primitive = new ValleLia.Primitives.Line();
            primitive.PenColor = this.primitive.PenColor;
            primitive.PenPattern = this.primitive.PenPattern;
            primitive.PenWidth = this.primitive.PenWidth;
            primitive.Paint = this.primitive.Paint;
            primitive.CGColor = this.primitive.CGColor;
            primitive.Shape.S = p1;
            primitive.Shape.E = p2;

            return primitive;
        }

        #endregion // メソッド群

        #region override メソッド群

        /// <summary>
        /// エンティティタイプを取得します
        /// プロジェクトファイルでエンティティをバイナリシリアライズで出力する際に使用します
        /// バージョンが変更になるとクラス名等を変更しますので、バージョンは文字列に含めないで下さい
        /// 各エンティティ毎に、必ずオーバーライルしてください
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Architecture.Footing.Footing";
            }
        }

        /// <summary>
        /// ツールチップメッセージを取得します
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // The text is the floor name followed by the top height with "mm" removed and a
                // sign added. If the texts read "F1" and "150mm" the result is "F1+150". With
                // "-300mm" it is "F1-300", because the negative text brings its own minus.
                string result = this.GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
                string topHeight = this.GetPropertyText(Application.PropertyInfos["Route.TopHeight"]).Replace("mm", "");

                if (StringConvert.ToDouble(topHeight) >= 0)
                {
                    result += "+" + topHeight;
                }
                else
                {
                    result += topHeight;
                }

                return result;
            }
        }

        /// <summary>
        /// コピーを作ります
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone is an empty Footing filled through Copy, so Copy decides what a clone carries.
            Footing copyEntity = new Footing();
            copyEntity.Copy(this);
            return copyEntity;
        }

        /// <summary>
        /// もう１つのオブジェクトからコピーをします
        /// </summary>
        /// <param name="sourceEntity">ソースとなるオブジェクト</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // A source that is not a Footing gets only the base copy. For a Footing, this instance
            // keeps its own Cube object and calls Copy on it.
            Footing sourcePrimitive = sourceEntity as Footing;
            if (sourcePrimitive != null)
            {
                this.primitive.Copy(sourcePrimitive.primitive);
                this.width2 = sourcePrimitive.width2;
                this.height2 = sourcePrimitive.height2;
                this.depth2 = sourcePrimitive.depth2;
                this.baseFloorName = sourcePrimitive.baseFloorName;
            }
        }

        /// <summary>
        /// 読み込みます
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // The Cube reads its values with an empty key prefix, so its keys sit next to the
            // footing's own. The four keys below must match those Write uses.
            this.primitive.Read(reader, "");
            
            reader.ReadDouble("Width2", ref this.width2);
            reader.ReadDouble("HeightSize2", ref this.height2);
            reader.ReadDouble("Depth2", ref this.depth2);
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }

        /// <summary>
        /// 書込みます
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            this.primitive.Write(writer, "");
            // Height2 is saved under HeightSize2, the same name GetParameter and SetParameter use.
            // Renaming a key here without changing Read stops saved values from coming back.
            writer.WriteDouble("Width2", this.width2);
            writer.WriteDouble("HeightSize2", this.height2);
            writer.WriteDouble("Depth2", this.depth2);
            writer.WriteString("BaseFloorName", this.baseFloorName);
        }

        /// <summary>
        /// 名称文字列からパラメータデータを取得します
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">パラメータデータ</param>
        public override bool GetParameter(string name, ref string value)
        {

            // Base parameters win: if the base class answers a name, this class never sees it.
            if ( base.GetParameter(name, ref value) )
            {
                return true;
            }

            // Most cases compare the name after StringConvert.GetParameterName. OldFormatedSize
            // and FormatedSize are compared against the raw name.
            string parameterName = StringConvert.GetParameterName(name);

            if ( parameterName == "Normal" )
            {
                value = (this.Normal).ToString();
            }
            else if (parameterName == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (parameterName == "YVector")
            {
                value = this.YVector.ToString();
            }
            else if (parameterName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameterName == "HatchStyle")
            {
                value = this.HatchStyle.ToString();
            }
            else if (parameterName == "Paint")
            {
                value = ((PaintFlags)this.Paint).ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameterName == "HeightSize1")
            {
                value = this.Height1.ToString();
            }
            else if (parameterName == "Width1")
            {
                value = this.Width1.ToString();
            }
            else if (parameterName == "Depth1")
            {
                value = this.Depth1.ToString();
            }
            else if (parameterName == "HeightSize2")
            {
                value = this.Height2.ToString();
            }
            else if (parameterName == "Width2")
            {
                value = this.Width2.ToString();
            }
            else if (parameterName == "Depth2")
            {
                value = this.Depth2.ToString();
            }
            else if (parameterName == "TopHeight")
            {
                // TopHeight is rounded with RoundEntity. The meter form scales that result by
                // 0.001, so 1500 becomes 1.5.
                value = Calc.RoundEntity(this.IntervalFromTop).ToString();
            }
            else if (parameterName == "TopHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
            }
            else if (parameterName == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (parameterName == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (name == "OldFormatedSize")
            {
                value = this.FormatedSize;
            }
            else if ( name == "FormatedSize" )
            {
                value = this.FormatedSize;
            }
            else
            {
                // Point names are checked only after the scalar ones. Every branch that matches
                // sets value and reaches the final return true.
                if ( parameterName == "LeftBottomPointOfLower")
                {
                    value = this.LeftBottomPointOfLower.ToString();
                }
                else if (parameterName == "LeftTopPointOfLower")
                {
                    value = this.LeftTopPointOfLower.ToString();
                }
                else if (parameterName == "RightBottomPointOfLower")
                {
                    value = this.RightBottomPointOfLower.ToString();
                }
                else if (parameterName == "RightTopPointOfLower")
                {
                    value = this.RightTopPointOfLower.ToString();
                }
                else if (parameterName == "CenterPointOfLower")
                {
                    value = this.CenterPointOfLower.ToString();
                }
                else if (parameterName == "LeftBottomPointOfPass")
                {
                    value = this.LeftBottomPointOfPass.ToString();
                }
                else if (parameterName == "LeftTopPointOfPass")
                {
                    value = this.LeftTopPointOfPass.ToString();
                }
                else if (parameterName == "RightBottomPointOfPass")
                {
                    value = this.RightBottomPointOfPass.ToString();
                }
                else if (parameterName == "RightTopPointOfPass")
                {
                    value = this.RightTopPointOfPass.ToString();
                }
                else if (parameterName == "CenterPointOfPass")
                {
                    value = this.CenterPointOfPass.ToString();
                }
                else if (parameterName == "LeftBottomPointOfUpper")
                {
                    value = this.LeftBottomPointOfUpper.ToString();
                }
                else if (parameterName == "LeftTopPointOfUpper")
                {
                    value = this.LeftTopPointOfUpper.ToString();
                }
                else if (parameterName == "RightBottomPointOfUpper")
                {
                    value = this.RightBottomPointOfUpper.ToString();
                }
                else if (parameterName == "RightTopPointOfUpper")
                {
                    value = this.RightTopPointOfUpper.ToString();
                }
                else if (parameterName == "CenterPointOfUpper")
                {
                    value = this.CenterPointOfUpper.ToString();
                }
                else if (parameterName == "RightPointOfLower")
                {
                    value = this.RightPointOfLower.ToString();
                }
                else if (parameterName == "TopPointOfLower")
                {
                    value = this.TopPointOfLower.ToString();
                }
                else if (parameterName == "LeftPointOfLower")
                {
                    value = this.LeftPointOfLower.ToString();
                }
                else if (parameterName == "BottomPointOfLower")
                {
                    value = this.BottomPointOfLower.ToString();
                }
                else if (parameterName == "RightPointOfUpper")
                {
                    value = this.RightPointOfUpper.ToString();
                }
                else if (parameterName == "TopPointOfUpper")
                {
                    value = this.TopPointOfUpper.ToString();
                }
                else if (parameterName == "LeftPointOfUpper")
                {
                    value = this.LeftPointOfUpper.ToString();
                }
                else if (parameterName == "BottomPointOfUpper")
                {
                    value = this.BottomPointOfUpper.ToString();
                }
                else
                {
                    // The interpolater comes from the bracket of the raw name, 0 if none is found,
                    // and is read before the edge name is matched. Names that match no case return
                    // false and leave value as it was.
                    double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);

                    if ( parameterName == "OnLineTopOfLower" )
                    {
                        value = this.get_OnLineTopOfLowerPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineLeftOfLower" )
                    {
                        value = this.get_OnLineLeftOfLowerPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineBottomOfLower" )
                    {
                        value = this.get_OnLineBottomOfLowerPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineRightOfLower" )
                    {
                        value = this.get_OnLineRightOfLowerPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineTopOfUpper" )
                    {
                        value = this.get_OnLineTopOfUpperPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineLeftOfUpper" )
                    {
                        value = this.get_OnLineLeftOfUpperPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineBottomOfUpper" )
                    {
                        value = this.get_OnLineBottomOfUpperPoint(interpolater).ToString();
                    }
                    else if ( parameterName == "OnLineRightOfUpper" )
                    {
                        value = this.get_OnLineRightOfUpperPoint(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineLeftBottomOfCube")
                    {
                        value = this.get_OnLineLeftBottomOfCube(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineLeftTopOfCube")
                    {
                        value = this.get_OnLineLeftTopOfCube(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineRightBottomOfCube")
                    {
                        value = this.get_OnLineRightBottomOfCube(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineRightTopOfCube")
                    {
                        value = this.get_OnLineRightTopOfCube(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineLeftBottomOfBend")
                    {
                        value = this.get_OnLineLeftBottomOfBend(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineLeftTopOfBend")
                    {
                        value = this.get_OnLineLeftTopOfBend(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineRightBottomOfBend")
                    {
                        value = this.get_OnLineRightBottomOfBend(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineRightTopOfBend")
                    {
                        value = this.get_OnLineRightTopOfBend(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineRightOfPass")
                    {
                        value = this.get_OnLineRightOfPass(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineLeftOfPass")
                    {
                        value = this.get_OnLineLeftOfPass(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineTopOfPass")
                    {
                        value = this.get_OnLineTopOfPass(interpolater).ToString();
                    }
                    else if (parameterName == "OnLineBottomOfPass")
                    {
                        // The pass bottom edge is reached through the indexer.
                        value = this[interpolater].ToString();
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 名称文字列からパラメータデータに値を設定します
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">パラメータデータ</param>
        public override bool SetParameter(string name, string value)
        {
            // Base parameters are tried first. Unlike GetParameter, names are compared exactly as
            // given. Each value goes through the public setter, so rounding, the change check and
            // Backup all apply.
            if ( base.SetParameter(name, value) )
            {
                return true;
            }

            if ( name == "Normal" )
            {
                // Point.Parse turns the text into a vector. YVector has no case here because it
                // cannot be set.
                this.Normal = Point.Parse(value);
            }
            else if (name == "Vector")
            {
                this.Vector = Point.Parse(value);
            }
            else if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyle")
            {
                this.HatchStyle = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "HeightSize1")
            {
                this.Height1 = StringConvert.ToDouble(value);
            }
            else if (name == "Width1")
            {
                this.Width1 = StringConvert.ToDouble(value);
            }
            else if (name == "Depth1")
            {
                this.Depth1 = StringConvert.ToDouble(value);
            }
            else if (name == "HeightSize2")
            {
                this.Height2 = StringConvert.ToDouble(value);
            }
            else if (name == "Width2")
            {
                this.Width2 = StringConvert.ToDouble(value);
            }
            else if (name == "Depth2")
            {
                this.Depth2 = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")
            {
                // TopHeight goes through IntervalFromTop, which moves the footing along world Z
                // rather than resizing it.
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "BasePoint")
            {
                // Setting BasePoint moves the whole footing so its top face center lands on the
                // parsed point.
                Point p = Point.Parse(value);
                this.BasePoint = p;
            }
            else
            {
                // Unknown names report false so the caller can tell they were not handled.
                return false;
            }

            return true;
        }

        /// <summary>
        /// ダイアログ設定値の妥当性を検証します
        /// 設定が失敗した場合はエラーメッセージ変数に設定理由を入れて返却します
        /// </summary>
        /// <param name="errs">失敗時のエラーメッセージを受ける変数</param>
        /// <returns>設定可能=true, 設定不能=false</returns>
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            // Collects every rule that fails instead of stopping at the first one. errs may be
            // null, in which case only the result is produced.
            bool result = true;

            // Plan sizes and Depth1 must be at least 0.01; for example a Height1 of 0.005 fails.
            if (this.Height1 < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("縦1に0以下の数値は指定できません");
                }
            }

            if (this.Width1 < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("横1に0以下の数値は指定できません");
                }
            }

            if (this.Depth1 < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さ1に0以下の数値は指定できません");
                }
            }

            if (this.Height2 < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("縦2に0以下の数値は指定できません");
                }
            }

            if (this.Width2 < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("横2に0以下の数値は指定できません");
                }
            }

            // Depth2 may be 0, meaning no tapered part; only negative values fail.
            if (this.Depth2 < 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さ2に0以下の数値は指定できません");
                }
            }

            // The tapered part must fit in the full height. Depth1 300 with Depth2 400 fails;
            // equal values pass.
            if( this.Depth1 < this.Depth2 )
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さ1と高さ2の関係は、高さ1が高さ2以上である必要があります");
                }
            }

            return result;
        }

        /// <summary>
        /// リンクで使用するパラメータ名称の一覧を取得します
        /// </summary>
        public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
        {
            // Adds to the base list. Link names expose CenterPointOfLower and CenterPointOfUpper,
            // while GetPropertyIDs exposes BasePoint instead.
            System.Collections.Specialized.StringCollection results = base.GetParameterNamesOfParameterLink();

            // 図形独自の名称を追加していく

            results.Add("Design.PenColor");
            results.Add("Design.PenWidth");
            results.Add("Design.PenPattern");
            results.Add("Design.HatchStyle");
            results.Add("Design.Paint");
            results.Add("Design.CGColor");

            // Height sizes use the HeightSize names, matching GetParameter, SetParameter and the
            // saved key.
            results.Add("Route.HeightSize1");
            results.Add("Route.Width1");
            results.Add("Route.Depth1");

            results.Add("Route.HeightSize2");
            results.Add("Route.Width2");
            results.Add("Route.Depth2");

            results.Add("Route.TopHeight");
            results.Add("Route.BaseFloorName");

            results.Add("Geometry.CenterPointOfLower");
            results.Add("Geometry.CenterPointOfUpper");

            results.Add("FormatedString.FormatedSize");

            return results;
        }

        /// <summary>
        /// プロパティで使用するパラメータ名称の一覧を取得します
        /// </summary>
        /// <param name="arg">取得情報引数</param>
        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Each ID added here has a branch in GetPropertyState. An ID without one keeps
            // whatever state the base returns.
            System.Collections.Specialized.StringCollection results = base.GetPropertyIDs(arg);

            // 図形独自の名称を追加していく

            results.Add("Design.PenColor");
            results.Add("Design.PenWidth");
            results.Add("Design.PenPattern");
            results.Add("Design.HatchStyle");
            results.Add("Design.Paint");
            results.Add("Design.CGColor");

            results.Add("Route.HeightSize1");
            results.Add("Route.Width1");
            results.Add("Route.Depth1");

            results.Add("Route.HeightSize2");
            results.Add("Route.Width2");
            results.Add("Route.Depth2");

            results.Add("Route.TopHeight");
            results.Add("Route.BaseFloorName");

            results.Add("Geometry.BasePoint");

            results.Add("FormatedString.FormatedSize");

            return results;
        }

        /// <summary>
        /// パラメータデータの状態を取得します
        /// </summary>
        /// <param name="propertyID">パラメー名称</param>
        /// <returns>パラメータの状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Only IDs the base leaves at None are decided here. The listed ones are editable
            // except FormatedSize, which is derived and read-only, and unlisted IDs stay None.
            PropertyState result = base.GetPropertyState(propertyID);

            if (result == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyle")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Design.Paint")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.HeightSize1")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.Width1")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.Depth1")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.HeightSize2")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.Width2")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.Depth2")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    result = PropertyState.Normal;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    result = PropertyState.ReadOnly;
                }
            }

            return result;
        }

        /// <summary>
        /// DrawEntityを作成します
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // The base builds the entity shell. Null means nothing is drawn for this surface and
            // is passed straight back.
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            // color stays at its default unless CheckMode is on, and only that mode uses it.
            Color color = new Color();
            if (this.CheckMode)
            {
                color = this.GetDisplayCheckColor();
            }

            // GetPrimitives builds new primitives per call, so the paint and color overrides below
            // change only this drawing and never the stored Cube.
            foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
            {
                // In drawing-comparison mode unpainted primitives get Normal paint. The casts
                // compare the two enum values as ushort.
                if (this.DrawingsComparison && (ushort)primitive.Paint == (ushort)PaintFlags.None)
                {
                    primitive.Paint = PaintFlags.Normal;
                }

                if (this.CheckMode)
                {
                    primitive.SetPenColor(color);
                }

                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            return drawEntity;
        }

        /// <summary>
        /// 作図点・仮想点を作成します
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Registers named snap points and lines; the names are strings GetParameter also
            // resolves.
            SearchPoints searchPoints = new SearchPoints();

            // 下部中心点
            Point pt;

            pt = this.CenterPointOfLower;
            searchPoints.AddPoint("CenterPointOfLower", pt, drawingSurface);

            pt = this.RightTopPointOfLower;
            searchPoints.AddPoint("RightTopPointOfLower", pt, drawingSurface);

            pt = this.RightBottomPointOfLower;
            searchPoints.AddPoint("RightBottomPointOfLower", pt, drawingSurface);

            pt = this.LeftTopPointOfLower;
            searchPoints.AddPoint("LeftTopPointOfLower", pt, drawingSurface);

            pt = this.LeftBottomPointOfLower;
            searchPoints.AddPoint("LeftBottomPointOfLower", pt, drawingSurface);

            pt = this.RightTopPointOfPass;
            searchPoints.AddPoint("RightTopPointOfPass", pt, drawingSurface);

            pt = this.RightBottomPointOfPass;
            searchPoints.AddPoint("RightBottomPointOfPass", pt, drawingSurface);

            pt = this.LeftTopPointOfPass;
            searchPoints.AddPoint("LeftTopPointOfPass", pt, drawingSurface);

            pt = this.LeftBottomPointOfPass;
            searchPoints.AddPoint("LeftBottomPointOfPass", pt, drawingSurface);

            Point start, end;
            Line line;

            start = this.RightTopPointOfLower;
            end = this.RightBottomPointOfLower;
            // Each Line is built with end first and start second.
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineRightOfLower", line, drawingSurface);

            start = this.LeftBottomPointOfLower;
            end = this.LeftTopPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineLeftOfLower", line, drawingSurface);

            start = this.LeftTopPointOfLower;
            end = this.RightTopPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineTopOfLower", line, drawingSurface);

            start = this.RightBottomPointOfLower;
            end = this.LeftBottomPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineBottomOfLower", line, drawingSurface);

            start = this.RightBottomPointOfPass;
            end = this.RightTopPointOfPass;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineRightOfPass", line, drawingSurface);

            start = this.LeftBottomPointOfPass;
            end = this.LeftTopPointOfPass;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineLeftOfPass", line, drawingSurface);

            start = this.LeftTopPointOfPass;
            end = this.RightTopPointOfPass;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineTopOfPass", line, drawingSurface);

            start = this.RightBottomPointOfPass;
            end = this.LeftBottomPointOfPass;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineBottomOfPass", line, drawingSurface);

            start = this.RightTopPointOfPass;
            end = this.RightTopPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineLeftBottomOfCube", line, drawingSurface);

            start = this.RightBottomPointOfPass;
            end = this.RightBottomPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineLeftTopOfCube", line, drawingSurface);

            start = this.LeftTopPointOfPass;
            end = this.LeftTopPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineRightBottomOfCube", line, drawingSurface);

            start = this.LeftBottomPointOfPass;
            end = this.LeftBottomPointOfLower;
            line = new Line(end, start);
            searchPoints.AddOnLine("OnLineRightTopOfCube", line, drawingSurface);

            // Upper points and bend edges are offered only when a tapered part exists, the same
            // test GetPrimitives uses.
            if (!Calc.IsNearZero(this.Depth2) && (this.Depth2 > 0))
            {
                pt = this.CenterPointOfUpper;
                searchPoints.AddPoint("CenterPointOfUpper", pt, drawingSurface);

                pt = this.RightTopPointOfUpper;
                searchPoints.AddPoint("RightTopPointOfUpper", pt, drawingSurface);

                pt = this.RightBottomPointOfUpper;
                searchPoints.AddPoint("RightBottomPointOfUpper", pt, drawingSurface);

                pt = this.LeftTopPointOfUpper;
                searchPoints.AddPoint("LeftTopPointOfUpper", pt, drawingSurface);

                pt = this.LeftBottomPointOfUpper;
                searchPoints.AddPoint("LeftBottomPointOfUpper", pt, drawingSurface);

                start = this.RightTopPointOfUpper;
                end = this.RightBottomPointOfUpper;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineRightOfUpper", line, drawingSurface);

                start = this.LeftBottomPointOfUpper;
                end = this.LeftTopPointOfUpper;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);

                start = this.LeftTopPointOfUpper;
                end = this.RightTopPointOfUpper;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineTopOfUpper", line, drawingSurface);

                start = this.RightBottomPointOfUpper;
                end = this.LeftBottomPointOfUpper;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);

                start = this.RightTopPointOfUpper;
                end = this.RightTopPointOfPass;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineLeftBottomOfBend", line, drawingSurface);

                start = this.RightBottomPointOfUpper;
                end = this.RightBottomPointOfPass;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineLeftTopOfBend", line, drawingSurface);

                start = this.LeftTopPointOfUpper;
                end = this.LeftTopPointOfPass;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineRightBottomOfBend", line, drawingSurface);

                start = this.LeftBottomPointOfUpper;
                end = this.LeftBottomPointOfPass;
                line = new Line(end, start);
                searchPoints.AddOnLine("OnLineRightTopOfBend", line, drawingSurface);
            }

            return searchPoints;
        }

        /// <summary>
        /// トラッカを作成します
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Each axis tracker's name is a case in ModifyOnAxis, and its vector points outward
            // from its side. That is +YVector at the top, -YVector at the bottom, -Vector at the
            // left and +Vector at the right.
            Trackers trackers = new Trackers();

            Tracker tracker;
            Point vec, org, pos;

            vec = this.YVector;
            org = this.TopPointOfLower;
            pos = this.TopPointOfLower;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", pos, org, vec);
            trackers.Add(tracker);

            // vec is reused, so negating the previous direction gives the opposite side.
            vec = -vec;
            org = this.BottomPointOfLower;
            pos = this.BottomPointOfLower;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", pos, org, vec);
            trackers.Add(tracker);

            vec = -this.Vector;
            org = this.LeftPointOfLower;
            pos = this.LeftPointOfLower;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", pos, org, vec);
            trackers.Add(tracker);

            vec = -vec;
            org = this.RightPointOfLower;
            pos = this.RightPointOfLower;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", pos, org, vec);
            trackers.Add(tracker);

            // Upper size trackers exist only when a tapered part is drawn.
            if (!Calc.IsNearZero(this.Depth2) && (this.Depth2 > 0))
            {
                vec = this.YVector;
                org = this.TopPointOfUpper;
                pos = this.TopPointOfUpper;
                tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfUpper", pos, org, vec);
                trackers.Add(tracker);

                vec = -vec;
                org = this.BottomPointOfUpper;
                pos = this.BottomPointOfUpper;
                tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfUpper", pos, org, vec);
                trackers.Add(tracker);

                vec = -this.Vector;
                org = this.LeftPointOfUpper;
                pos = this.LeftPointOfUpper;
                tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfUpper", pos, org, vec);
                trackers.Add(tracker);

                vec = -vec;
                org = this.RightPointOfUpper;
                pos = this.RightPointOfUpper;
                tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfUpper", pos, org, vec);
                trackers.Add(tracker);
            }

            // Height trackers: the top center moves along Normal and the bottom center along
            // -Normal. ModifyOnAxis treats both as a new Depth1.
            vec = this.Normal;
            org = this.CenterPointOfUpper;
            pos = this.CenterPointOfUpper;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", pos, org, vec);
            trackers.Add(tracker);

            vec = -vec;
            org = this.CenterPointOfLower;
            pos = this.CenterPointOfLower;
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", pos, org, vec);
            trackers.Add(tracker);

            Point up = this.Vector;
            Point normal = this.Normal;
            Point center = this.BasePoint;

            // Rotate and move trackers sit on BasePoint. The rotate angle is taken from Normal and
            // Vector.
            tracker = this.CreateRotateTracker(drawingSurface, center, this.GetRotateTrackerAngle(normal, up, null));
            trackers.Add(tracker);

            Point point = this.BasePoint;
            tracker = this.CreateMoveTracker(drawingSurface, point);
            trackers.Add(tracker);

            return trackers;
        }

        /// <summary>
        /// 隠線エンティティを作成します
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // 不要な線が除去された後の姿を取得します

            HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);

            if (hiddenEntity == null)
            {
                return null;
            }

            hiddenEntity.NotCrossLineInEntity = true;

            // Same per-surface rebuild as drawing, so the pass edge lines are culled the same way
            // for hidden-line output.
            foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
            {
                primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }

            return hiddenEntity;
        }

        /// <summary>
        /// 陰線計算をします
        /// </summary>
        public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
        {
            ValleLia.Shading.ShadingEntity result = this.CreateBasicShadingEntity(shadingDocument);
            if ( result == null )
            {
                return null;
            }
            
            Color color = new Color();
            if (this.CheckMode)
            {
                color = this.GetDisplayCheckColor();
            }

            // A null surface makes GetPrimitives add all four pass edge lines. The check below
            // drops them when the shading settings ask for no edge lines for this material.
            foreach (Primitive primitive in this.GetPrimitives(null))
            {
                // Exact type test, so only plain Line primitives are filtered, never the Cube or
                // CubeLean.
                if (primitive.GetType() == typeof(ValleLia.Primitives.Line))
                {
                    if (!shadingDocument.Settings.get_CreateEdgeLine(result.MaterialType))
                    {
                        continue;
                    }
                }

                if (this.CheckMode)
                {
                    // In CheckMode the CG color is replaced here, where CreateDrawEntity replaces
                    // the pen color.
                    primitive.SetCGColor(color);
                }

                primitive.AddShadingItemsToShadingEntity(result, shadingDocument.Settings);
            }

            return result;
        }
        
        /// <summary>
        /// 境界ボックスを返却します
        /// 原点が移動するため作図面でのみ使用可能です
        /// </summary>
        /// <param name="drawingSurface">座標変更のない作図面</param>
        public virtual ValleLia.Math.Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only the center is set, to BasePoint; the size stays whatever a new Box has.
            Box result = new ValleLia.Math.Box();
            Point point = this.BasePoint;
            result.Center = point;
            return result;
        }

        /// <summary>
        /// 境界ボックスを返却します
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            // The stored Cube's box, covering the lower rectangle and the full Depth1; Width2 and
            // Height2 do not enter it.
            return this.primitive.GetBoundingBox();
        }

        /// <summary>
        /// ビューポートのクリップボックスと交差しているかを判定します
        /// </summary>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            bool result;
            Point start = this.CenterPointOfLower;
            Point end = this.CenterPointOfUpper;
            // Only the axis segment from lower center to top center is tested against the clip
            // box; the corners are not.
            Line line = new Line(end, start);
            result = viewport.ClipBox.Intersects(line);
            return result;
        }

        /// <summary>
        /// 干渉計算をします場合の法線を返却します
        /// </summary>
        public override ValleLia.Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }

        /// <summary>
        /// 干渉計算をします場合のX軸方向ベクトルを返却します
        /// </summary>
        public override ValleLia.Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        /// <summary>
        /// ベース点を移動します
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            // Only the Cube moves. Pass and Upper points are computed from it, so they follow with
            // no further work.
            this.Backup();
            this.primitive.Move(arg.MoveVector);
        }

        /// <summary>
        /// ベース点中心に回転します
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();

            // Moving arg.BasePoint to the origin, rotating, then moving back rotates about
            // arg.BasePoint; the three calls must stay in this order. Normal and Vector turn too,
            // so the tapered top follows.
            Point mv = -arg.BasePoint;
            this.primitive.Move(mv);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// ベース点中心に拡大/縮尺します
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            
            // Same move, apply, move pattern, scaling the Cube about arg.BasePoint. width2,
            // height2 and depth2 keep their values.
            Point mv = -arg.BasePoint;
            this.primitive.Move(mv);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// ベース点中心に左右反転/上下反転します
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();

            // Same pattern, mirroring the Cube on the chosen axes about arg.BasePoint.
            Point mv = -arg.BasePoint;
            this.primitive.Move(mv);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
        }

        //================================================================
        /// <summary>
        /// 動点・基点の名称と座標、向きから移動寸法を計測します
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Measuring a point against itself is refused before Backup. After Backup, both points
            // are resolved through GetParameter and parsed, and a failure in either returns false.
            double depth = 0;
            Point basePoint, movePoint;
            string p = null;

            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }

            this.Backup();

            //==================================================

            // 基点名称を求め値を取得します
            p = null;
            // p is reused for both lookups, and a successful GetParameter overwrites it.
            if (!this.GetParameter(arg.BasePointName, ref p))
            {
                return false;
            }
            basePoint = Point.Parse(p);

            // 動点名称を求め値を取得します
            if (!this.GetParameter(arg.MovePointName, ref p))
            {
                return false;
            }
            movePoint = Point.Parse(p);

            // 移動の軸タイプを得ます
            MeasureArg.AxisTypes axisType = arg.GetAxisType(this.Normal, this.Vector);

            // The axis is judged against the footing's own Normal and Vector. X or Y means a plan
            // size change, Z a height change, and anything else returns false.
            if ((axisType == MeasureArg.AxisTypes.AXIS_X) || (axisType == MeasureArg.AxisTypes.AXIS_Y))
            {
                // 図の方向

                // 動点と基点が共に「下部」の場合
                if (arg.MovePointLabel.EndsWith("OfLower") && arg.BasePointLabel.EndsWith("OfLower"))
                {
                    // Both points on the lower rectangle: the Cube's top rectangle is measured,
                    // then its new size and center are applied. Setting BasePoint last moves the
                    // whole footing to the new center.
                    Rectangle rectangle = this.primitive.ShapeOfUpper;

                    if (!arg.MeasureMoveRectangle(ref rectangle, basePoint, movePoint))
                    {
                        return false;
                    }

                    this.Width1 = rectangle.Width;
                    this.Height1 = rectangle.Height;
                    this.BasePoint = rectangle.Center;
                }

                // 動点と基点が共に「上部」の場合
                else if (arg.MovePointLabel.EndsWith("OfUpper") && arg.BasePointLabel.EndsWith("OfUpper"))
                {
                    // Both points on the tapered top: the top rectangle is given width2 by height2
                    // so it matches the Upper corners before measuring.
                    Rectangle rectangle = this.primitive.ShapeOfUpper;
                    rectangle.Width = this.width2;
                    rectangle.Height = this.height2;

                    if (!arg.MeasureMoveRectangle(ref rectangle, basePoint, movePoint))
                    {
                        return false;
                    }

                    if (arg.MovePointLabel.Contains("Top"))
                    {
                        // BasePoint moves half the height change toward the moved side, so the
                        // opposite upper edge stays. Example: Height2 300 to 400 from a Top point
                        // moves BasePoint +50 along YVector. The whole footing, lower block
                        // included, moves with it. Height2 is written afterwards because the shift
                        // reads the old value.
                        Point base1 = this.YVector * (rectangle.Height - this.Height2) / 2;
                        Point newValue = this.BasePoint + base1;
                        this.BasePoint = newValue;
                    }
                    else
                    {
                        Point base1 = this.YVector * (rectangle.Height - this.Height2) / 2;
                        Point newValue = this.BasePoint - base1;
                        this.BasePoint = newValue;
                    }

                    this.Height2 = rectangle.Height;

                    // The same half-change shift for width, toward the right when the moved label
                    // contains "Right".
                    if (arg.MovePointLabel.Contains("Right"))
                    {
                        Point base1 = this.Vector * (rectangle.Width - this.Width2) / 2;
                        Point newValue = this.BasePoint + base1;
                        this.BasePoint = newValue;
                    }
                    else
                    {
                        Point base1 = this.Vector * (rectangle.Width - this.Width2) / 2;
                        Point newValue = this.BasePoint - base1;
                        this.BasePoint = newValue; ;
                    }

                    this.Width2 = rectangle.Width;
                }
            }

            else if (axisType == MeasureArg.AxisTypes.AXIS_Z)
            {
                // 高さ方向

                Rectangle rectangle = this.primitive.ShapeOfLower;

                // MeasureMoveDepth writes the measured distance into depth. When it reports false
                // nothing changes, and the method still returns true.
                if (arg.MeasureMoveDepth(rectangle, ref depth, basePoint, movePoint, false))
                {
                    // 動点と基点が異なる場合
                    // 動点が下部の場合　     (下部と上部・下部と間)
                    // 動点が上部の場合　     (上部と下部・上部と間)
                    // 動点が間の場合　       (間と下部・間と上部)


                    // 動点が「下部」の場合
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        // 基点が「上部」の場合
                        if (arg.BasePointLabel.EndsWith("OfUpper"))
                        {
                            // Lower point against a top point: the distance is the whole height,
                            // and the Depth1 setter keeps the top fixed.
                            this.Depth1 = depth;
                        }

                        // 基点が「間」の場合
                        else if (arg.BasePointLabel.EndsWith("OfPass"))
                        {
                            // Against a pass point the distance covers only the straight block, so
                            // Depth2 is added back. A depth of 400 with Depth2 200 gives Depth1
                            // 600.
                            this.Depth1 = this.Depth2 + depth;
                        }
                    }

                    // 動点が「上部」の場合
                    else if (arg.MovePointLabel.EndsWith("OfUpper"))
                    {
                        // 基点が「下部」の場合
                        if (arg.BasePointLabel.EndsWith("OfLower"))
                        {
                            // Top moved, bottom fixed: BasePoint rises by the change, lifting
                            // everything, then the Depth1 setter lowers the bottom by the same
                            // amount. Example: Depth1 500 and depth 700 lift everything 200, then
                            // drop the bottom 200, so only the top has risen.
                            Point add = this.Normal * (depth - this.Depth1);
                            Point newValue = this.BasePoint + add;
                            this.BasePoint = newValue;
                            this.Depth1 = depth;
                        }

                        // 基点が「間」の場合
                        else if (arg.BasePointLabel.EndsWith("OfPass"))
                        {
                            // Top moved against the pass level: lifting by the change and growing
                            // Depth1 by it leave the bottom and the pass level in place. Only the
                            // tapered part gets taller. Example: depth2 200 and depth 300 lift by
                            // 100 and add 100 to Depth1, and depth2 becomes 300.
                            Point add = this.Normal * (depth - this.depth2);
                            Point newValue = this.BasePoint + add;
                            this.BasePoint = newValue;

                            this.Depth1 += depth - this.depth2;
                            this.depth2 = depth;
                        }
                    }

                    // 動点が「間」の場合
                    else if (arg.MovePointLabel.EndsWith("OfPass"))
                    {
                        // 基点が「下部」の場合
                        if (arg.BasePointLabel.EndsWith("OfLower"))
                        {
                            // Pass moved against the lower face: the distance is the new straight
                            // block height, so Depth2 is what is left. Depth1 800 with depth 500
                            // gives Depth2 300.
                            this.Depth2 = this.Depth1 - depth;
                        }

                        // 基点が「上部」の場合
                        else if (arg.BasePointLabel.EndsWith("OfUpper"))
                        {
                            // Pass moved against the top: the distance is the tapered height
                            // itself, written straight to the field.
                            this.depth2 = depth;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        //================================================================
        // 印刷もと線分のプリミティブリストを作成します
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // Returns one clone of the stored Cube at full Depth1, not the split block and
            // CubeLean used for display.
            PrimitiveList result = new PrimitiveList();
            result.Add( this.primitive.Clone() );
            return result;
        }

        //================================================================
        /// <summary>
        /// 移動軸の値を変更します
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Tracker names from CreateTrackers pick the dimension. arg.Value is half a size
            // measured from the center when basePointIsCenter is set, otherwise a full size with
            // the opposite side kept. Each value passes through Calc.GetAboveMinimumValue with the
            // current size. An unknown name changes nothing after Backup.
            this.Backup();

            if ((arg.Name == "TopPointOfLower") ||
                (arg.Name == "BottomPointOfLower"))
            {
                if (arg.basePointIsCenter)
                {
                    // From the center the value is half the size, so it is doubled: 450 gives a
                    // Height1 of 900, and the center stays.
                    double value2 = arg.Value * 2;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Height1, value2);

                    this.Height1 = newValue;
                }
                else
                {
                    double value = arg.Value;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Height1, value);

                    if (arg.Name == "TopPointOfLower")
                    {
                        // One side moves, so BasePoint shifts half the change toward the dragged
                        // side before the size is written. Example: Height1 1000 to 1200 from the
                        // top shifts BasePoint +100 along YVector, keeping the bottom edge. The
                        // size must be set after the shift, since the shift reads the old value.
                        Point base1 = this.YVector * (newValue - this.Height1) / 2;
                        Point newValue2 = this.BasePoint + base1;
                        this.BasePoint = newValue2;
                    }
                    else
                    {
                        Point base1 = this.YVector * (newValue - this.Height1) / 2;
                        Point newValue2 = this.BasePoint - base1;
                        this.BasePoint = newValue2;
                    }

                    this.Height1 = newValue;
                }
            }

            else if ((arg.Name == "RightPointOfLower") ||
                (arg.Name == "LeftPointOfLower"))
            {
                if (arg.basePointIsCenter)
                {
                    double value2 = arg.Value * 2;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Width1, value2);

                    this.Width1 = newValue;
                }
                else
                {
                    double value = arg.Value;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Width1, value);

                    if (arg.Name == "RightPointOfLower")
                    {
                        // Same half-change shift along Vector for the lower width.
                        Point base1 = this.Vector * (newValue - this.Width1) / 2;
                        Point newValue2 = this.BasePoint + base1;
                        this.BasePoint = newValue2;
                    }
                    else
                    {
                        Point base1 = this.Vector * (newValue - this.Width1) / 2;
                        Point newValue2 = this.BasePoint - base1;
                        this.BasePoint = newValue2;
                    }

                    this.Width1 = newValue;
                }
            }

            else if ((arg.Name == "TopPointOfUpper") ||
                (arg.Name == "BottomPointOfUpper"))
            {
                if (arg.basePointIsCenter)
                {
                    double value2 = arg.Value * 2;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Height2, value2);

                    this.Height2 = newValue;
                }
                else
                {
                    double value = arg.Value;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Height2, value);

                    if (arg.Name == "TopPointOfUpper")
                    {
                        // Same shift for the tapered top. BasePoint moves the whole footing, so
                        // the lower block shifts with it.
                        Point base1 = this.YVector * (newValue - this.Height2) / 2;
                        Point newValue2 = this.BasePoint + base1;
                        this.BasePoint = newValue2;
                    }
                    else
                    {
                        Point base1 = this.YVector * (newValue - this.Height2) / 2;
                        Point newValue2 = this.BasePoint - base1;
                        this.BasePoint = newValue2;
                    }

                    this.Height2 = newValue;
                }
            }

            else if ((arg.Name == "RightPointOfUpper") ||
                (arg.Name == "LeftPointOfUpper"))
            {
                if (arg.basePointIsCenter)
                {
                    double value2 = arg.Value * 2;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Width2, value2);

                    this.Width2 = newValue;
                }
                else
                {
                    double value = arg.Value;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Width2, value);

                    if (arg.Name == "RightPointOfUpper")
                    {
                        // Width of the tapered top, shifted along Vector like the lower width.
                        Point base1 = this.Vector * (newValue - this.Width2) / 2;
                        Point newValue2 = this.BasePoint + base1;
                        this.BasePoint = newValue2;
                    }
                    else
                    {
                        Point base1 = this.Vector * (newValue - this.Width2) / 2;
                        Point newValue2 = this.BasePoint - base1;
                        this.BasePoint = newValue2;
                    }

                    this.Width2 = newValue;
                }
            }

            else if ((arg.Name == "CenterPointOfUpper") ||
                   (arg.Name == "CenterPointOfLower"))
            {
                if (!arg.basePointIsCenter)
                {
                    double newValue = arg.Value;
                    // Height drag from one end: Depth1 takes the new value, and Depth2 is cut down
                    // to it if it would exceed Depth1, which keeps Depth1 >= Depth2.
                    newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth1, newValue);
                    Double prevDepth1 = this.Depth1;

                    this.Depth1 = newValue;

                    if (this.Depth1 < this.Depth2)
                    {
                        this.Depth2 = newValue;
                    }

                    if (arg.Name == "CenterPointOfUpper")
                    {
                        // The Depth1 setter keeps the top still and moves the bottom. For a top
                        // drag, BasePoint then rises by the change, so the bottom returns and only
                        // the top has moved. Example: 600 to 800 from the top drops the bottom
                        // 200, then lifts everything 200.
                        Point base1 = this.Normal * (this.Depth1 - prevDepth1);
                        Point newValue2 = this.BasePoint + base1;
                        this.BasePoint = newValue2;
                    }
                }
                else
                {
                    // From the center the doubled value is the new Depth1, and BasePoint moves
                    // half the change so both ends move equally. Example: 600 to 800 drops the
                    // bottom 200 through the setter, then lifts everything 100, giving top +100
                    // and bottom -100.
                    double value2 = arg.Value * 2;
                    double newValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth1, value2);

                    Double prevDepth1 = this.Depth1;

                    this.Depth1 = newValue;

                    if (this.Depth1 < this.Depth2)
                    {
                        this.Depth2 = newValue;
                    }

                    Point base1 = this.Normal * ((this.Depth1 - prevDepth1) * 0.5);
                    Point newValue2 = this.BasePoint + base1;
                    this.BasePoint = newValue2;
                }
            }
        }

        /// <summary>
        /// ルート情報基本グループから変化点用のベース点の座標を取得する
        /// </summary>
        /// <param name="connectCenter">for 中心点合わせ</param>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // Returns BasePoint whatever connectCenter is.
            return this.BasePoint;
        }

        #endregion // メソッド群

    }
}
