/*
 * A connecting-port drawing entity built from three sub-primitives: a point marker, a main arrowed
 * segment for the port direction, and a second arrowed segment for a Y direction that is used in
 * duct mode. The entity keeps no separate position or direction fields: position lives in the
 * point's Location and direction in the main arrow's Vector. Each property setter first compares
 * the new value with the current one and returns if nothing changed. Otherwise it calls Backup()
 * before touching any field, and then pushes the value into the sub-primitives so that both arrows
 * start at the point. Length sets the main arrow's length and half of it on the Y arrow.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static System.Collections.Specialized.StringDictionary;
using static ValleLia.Databases.DbEntity;
using static ValleLia.Math.Plane;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 接続口
    /// </summary>
    [Serializable]
    public partial class ConnectingPort
        : CommonEntity, IMove, IRotate, IReverse, ICreatePrimitiveList
    {
        // ========== フィールド ==========

        /// <summary>ポイント</summary>
        private ValleLia.Primitives.Point point;

        /// <summary>矢印付き線分</summary>
        private LineArrowedPlane lineArrowed;

        /// <summary>矢印付き線分</summary>
        private LineArrowedPlane lineArrowedY;

        /// <summary>接続口長さ</summary>
        private double length;

        /// <summary>接続口No</summary>
        private int connectingPortNo;

        /// <summary>接続口終端部呼び寸法</summary>
        private double connectingPortSize;

        /// <summary>ダクトモード</summary>
        private bool ductMode;

        /// <summary>一方向モード</summary>
        private bool singleMode;

        // ========== コンストラクタ ==========

        /// <summary>コンストラクタ</summary>
        public ConnectingPort()
        {
            // -1 cannot be set through the ConnectingPortSize setter, which rejects negatives, so
            // it only arrives through the constructor, Copy or Read; CreateDrawEntity treats any
            // size of zero or below as a text size of 5.
            this.connectingPortSize = -1;

            this.point = new ValleLia.Primitives.Point();

            // The main arrow has no start mark and an arrowhead at its end, so it points away from
            // the port point along Vector.
            this.lineArrowed = new LineArrowedPlane();
            this.lineArrowed.MarkTypeS = EdgeMark.Type.None;
            this.lineArrowed.MarkTypeE = EdgeMark.Type.Arrow;
            this.lineArrowed.MarkSize.Length = 2.0f;
            this.lineArrowed.MarkSize.Width = 1.0f;
            this.lineArrowed.MarkSize.Diameter = 1.0f;
            this.lineArrowed.Normal = Math.Point.ZVector;

            // The YVector setter rebuilds an identical Y arrow when this field is null, so any
            // change to these mark settings should be made in both places.
            this.lineArrowedY = new LineArrowedPlane();
            this.lineArrowedY.MarkTypeS = EdgeMark.Type.None;
            this.lineArrowedY.MarkTypeE = EdgeMark.Type.Arrow;
            this.lineArrowedY.MarkSize.Length = 2.0f;
            this.lineArrowedY.MarkSize.Width = 1.0f;
            this.lineArrowedY.MarkSize.Diameter = 1.0f;
            this.lineArrowedY.Normal = Math.Point.ZVector;

            GC.KeepAlive(this);
        }

        // ========== プロパティ ==========

        /// <summary>ダクトモード</summary>
        public bool DuctMode
        {
            get { return this.ductMode; }
            set
            {
                // An unchanged value returns without calling Backup().
                if (this.ductMode != value)
                {
                    Backup();

                    this.ductMode = value;

                    // When duct mode is switched on and the Y arrow is missing or has a near-zero
                    // vector, it is given a default direction. If Vector is near the Z axis, the X
                    // axis is used; otherwise Vector.Vertical() is used.
                    if (value == true)
                    {
                        if (this.lineArrowedY == null || Calc.IsNearZero(this.lineArrowedY.Vector.Length()))
                        {
                            // Y軸ベクトル再設定
                            if (this.Vector.IsNear(Math.Point.ZVector))
                                this.YVector = Math.Point.XVector;
                            else
                                this.YVector = this.Vector.Vertical();

                            // 基準点設定
                            Math.Point p = this.Point;
                            // A Y arrow that the YVector setter has just created does not get the
                            // port point. Assigning through the Point property would return early
                            // because the point itself is unchanged, so the point is written to
                            // the Y arrow directly.
                            this.lineArrowedY.Point = p;
                        }
                    }
                }
            }
        }

        /// <summary>一方向モード</summary>
        public bool SingleMode
        {
            get { return this.singleMode; }
            set
            {
                if (this.singleMode != value)
                {
                    Backup();

                    this.singleMode = value;
                }
            }
        }

        /// <summary>接続口No</summary>
        public int ConnectingPortNo
        {
            get { return this.connectingPortNo; }
            set
            {
                // Values outside 1..20 are ignored without error. This range matches the 20
                // circled numerals that CreateDrawEntity picks from.
                if (this.ConnectingPortNo != value && 1 <= value && value <= 20)
                {
                    Backup();

                    this.connectingPortNo = value;
                }
            }
        }

        /// <summary>接続口終端部呼び寸法</summary>
        public double ConnectingPortSize
        {
            get { return this.connectingPortSize; }
            set
            {
                // Only non-negative sizes are accepted; a negative value leaves the current size
                // unchanged.
                if (this.ConnectingPortSize != value && !(value < 0))
                {
                    Backup();

                    this.connectingPortSize = value;
                }
            }
        }

        /// <summary>点タイプ</summary>
        public PointMark.Type PointType
        {
            get { return this.point.Type; }
            set
            {
                if (this.PointType != value)
                {
                    Backup();

                    this.point.Type = value;
                }
            }
        }

        /// <summary>長さ</summary>
        public double Length
        {
            get { return this.length; }
            set
            {
                // The Y arrow always gets half the main length. For example, a length of 10 gives
                // a main arrow of 10 and a Y arrow of 5.
                if (this.Length != value)
                {
                    Backup();

                    this.length = value;

                    this.lineArrowed.Length = value;

                    // The Y arrow can be null after copying from a source that has none, so it is
                    // checked here.
                    if (this.lineArrowedY != null)
                        this.lineArrowedY.Length = value * 0.5;
                }
            }
        }

        /// <summary>ベクトル</summary>
        public Math.Point Vector
        {
            // The main arrow's Vector is the only store of the port direction.
            get { return this.lineArrowed.Vector; }
            set
            {
                if (this.Vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                this.lineArrowed.Vector = value;
            }
        }

        /// <summary>Y軸ベクトル</summary>
        public Math.Point YVector
        {
            get
            {
                // Outside duct mode this returns Empty even if a Y arrow exists, so the setter's
                // equality test then compares against Empty.
                if (this.lineArrowedY != null && this.DuctMode)
                    return this.lineArrowedY.Vector;

                Math.Point rc = Math.Point.Empty;
                GC.KeepAlive(this);
                return rc;
            }
            set
            {
                if (this.YVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                // The Y arrow is recreated with the constructor's mark settings. It also takes the
                // pen color, width and pattern, which the getters read from the point.
                if (this.lineArrowedY == null)
                {
                    // Y軸矢印付き線分
                    this.lineArrowedY = new LineArrowedPlane();
                    this.lineArrowedY.MarkTypeS = EdgeMark.Type.None;
                    this.lineArrowedY.MarkTypeE = EdgeMark.Type.Arrow;
                    this.lineArrowedY.MarkSize.Length = 2.0f;
                    this.lineArrowedY.MarkSize.Width = 1.0f;
                    this.lineArrowedY.MarkSize.Diameter = 1.0f;
                    this.lineArrowedY.Normal = Math.Point.ZVector;
                    this.lineArrowedY.PenColor = this.PenColor;
                    this.lineArrowedY.PenWidth = this.PenWidth;
                    this.lineArrowedY.PenPattern = this.PenPattern;
                }

                this.lineArrowedY.Vector = value;
            }
        }

        /// <summary>点</summary>
        public Math.Point Point
        {
            // The setter moves the point and both arrow start points together, so they stay at one
            // location.
            get { return this.point.Location; }
            set
            {
                if (this.Point == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                this.point.Location = value;

                this.lineArrowed.Point = value;

                if (this.lineArrowedY != null)
                    this.lineArrowedY.Point = value;
            }
        }

        /// <summary>基準点を返す。</summary>
        public override Math.Point BasePoint
        {
            // Same behaviour as the Point setter.
            get { return this.point.Location; }
            set
            {
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                this.point.Location = value;

                this.lineArrowed.Point = value;

                if (this.lineArrowedY != null)
                    this.lineArrowedY.Point = value;
            }
        }

        /// <summary>線色を返す。</summary>
        public override short PenColor
        {
            get { return this.point.PenColor; }
            set
            {
                if (this.PenColor != value)
                {
                    Backup();

                    // The color is read from the point but written to the point and to both
                    // arrows.
                    this.point.PenColor = value;
                    this.lineArrowed.PenColor = value;
                    this.lineArrowedY.PenColor = value;
                }
            }
        }

        /// <summary>線幅を返す。</summary>
        public override short PenWidth
        {
            get { return this.point.PenWidth; }
            set
            {
                if (this.PenWidth != value)
                {
                    Backup();

                    this.point.PenWidth = value;
                    this.lineArrowed.PenWidth = value;
                    this.lineArrowedY.PenWidth = value;
                }
            }
        }

        /// <summary>線種を返す。</summary>
        public override short PenPattern
        {
            get { return this.point.PenPattern; }
            set
            {
                if (this.PenPattern != value)
                {
                    Backup();

                    // Only the point and the main arrow receive the pattern; the Y arrow keeps the
                    // pattern it was given when the YVector setter created it.
                    this.point.PenPattern = value;
                    this.lineArrowed.PenPattern = value;
                }
            }
        }

        // ========== メソッド ==========

        /// <summary>検索点を返す。</summary>
        /// <param name="viewport">ビューポート</param>
        protected SearchPoints GetSearchPoints(Viewport viewport)
        {
            // The one search point is keyed "Point", while CreateSearchPoints keys the same
            // location as "BasePoint".
            SearchPoints rc = new SearchPoints();

            // 基準点
            Math.Point p = this.Point;
            rc.AddPoint("Point", p, viewport);

            GC.KeepAlive(this);
            return rc;
        }
    }
}
