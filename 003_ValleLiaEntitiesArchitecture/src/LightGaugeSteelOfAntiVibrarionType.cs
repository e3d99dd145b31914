/*
 * Models a light-gauge steel anti-vibration member (振止め) as a thin wrapper around one SteelOfCType
 * primitive. The primitive holds all geometry and pen state, so every property reads from it or
 * writes to it. Each setter that changes a stored value calls Backup first and returns early when
 * the value is unchanged. Heights are reported relative to a floor through FloorHeightSetting, and
 * parameters are read and written by name through GetParameter and SetParameter. Drawing, export
 * and hidden-line output go through GetPrimitives, which clips the member along a base line and
 * rebuilds trimmed copies of the primitive. Trackers, MeasureMove, ModifyOnAxis and Stretch then
 * edit its length, size and position.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Drawing;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 軽量鉄骨振止め
    /// </summary>
    [Serializable]
    public class LightGaugeSteelOfAntiVibrarionType
        : CommonEntity,
            IMove,
            IRotate,
            IScale,
            IReverse,
            ICreatePrimitiveList,
            IMeasure,
            IModifyOnAxis,
            IDeleteRange,
            IRoute,
            IRouteInfomation,
            IFrameRoute,
            IBaseFloorName,
            IStretch
    {
        /// <summary>
        /// The single shape that owns this member's geometry, cut settings, pen and hatch state and
        /// 3D colour. It is never replaced after construction: Copy and Read fill it in place.
        /// Drawing and clipping code either hands it out directly or works on clones of it.
        /// </summary>
        private SteelOfCType primitive;
        /// <summary>
        /// The floor name set explicitly by the user or by Read. When it is null or empty, the
        /// BaseFloorName getter works a name out from the base point's height each time it is asked
        /// and does not store the result here.
        /// </summary>
        private string baseFloorName;
        /// <summary>
        /// Prepended to the link text returned by GetDefaultItemNameLinkText.
        /// </summary>
        private const string ItemNamePrefix = "";

        /// <summary>
        /// Creates the primitive up front so that every accessor can dereference it without a null
        /// check. Copy and Read later overwrite its contents rather than swapping in a new
        /// instance.
        /// </summary>
        public LightGaugeSteelOfAntiVibrarionType()
            : base()
        {
            primitive = new SteelOfCType();
        }

        /// <summary>
        /// 法線ベクター
        /// </summary>
        public Point Normal
        {
            // The entity's normal is the primitive's YVector, used unchanged. Vector and YVector,
            // by contrast, are the primitive's axes negated.
            get
            {
                Point point = primitive.YVector;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 方向ベクター
        /// </summary>
        public Point Vector
        {
            // The member's length direction is the negated primitive normal. For example, a
            // primitive normal of (0,0,-1) yields a Vector of (0,0,1).
            get
            {
                Point point = -primitive.Normal;

                GC.KeepAlive(this);
                return point;
            }
            // Compares against the current derived Vector so that no Backup happens on a no-op. It
            // then stores the negation back into primitive.Normal, which keeps the getter's sign
            // flip consistent.
            set
            {
                if (Vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                Point normal = -value;

                primitive.Normal = normal;

                GC.KeepAlive(this);
            }
        }

        public Point YVector
        {
            // The entity's YVector is the primitive's Vector negated. It is the axis along which
            // HeightB is measured in StartPoint, EndPoint and MeasureMove.
            get
            {
                Point point = -primitive.Vector;

                GC.KeepAlive(this);
                return point;
            }
            // Mirrors the getter: the incoming value is negated before it is written to
            // primitive.Vector. Reading YVector straight after setting it therefore returns the
            // same value.
            set
            {
                if (YVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                Point vector = -value;

                primitive.Vector = vector;

                GC.KeepAlive(this);

            }
        }

        // -----  --------
        #region - 色・線種等 -

        /// <summary>
        /// 色
        /// </summary>
        public override short PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            // Every appearance setter follows the same pattern: it returns when the value is
            // unchanged, so Backup runs only for a real change, and then writes straight through
            // to the primitive.
            set
            {
                if (primitive.PenColor == value)
                {
                    return;
                }
                Backup();

                primitive.PenColor = value;
            }
        }

        /// <summary>
        /// 太さ
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            // Same compare, Backup and write-through pattern as PenColor.
            set
            {
                if (primitive.PenWidth == value)
                {
                    return;
                }
                Backup();

                primitive.PenWidth = value;
            }
        }

        /// <summary>
        /// 線種
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            // Same compare, Backup and write-through pattern as PenColor.
            set
            {
                if (primitive.PenPattern == value)
                {
                    return;
                }
                Backup();

                primitive.PenPattern = value;
            }
        }

        /// <summary>
        /// ハッチング名ID
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            // Changing the style also resets the pitch to that style's default pitch from
            // Application.HatchStyles. Any custom pitch is therefore dropped when the style
            // changes.
            set
            {
                if (primitive.HatchStyle == value)
                {
                    return;
                }
                Backup();

                primitive.HatchStyle = value;
                primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                GC.KeepAlive(this);

            }
        }

        /// <summary>
        /// ハッチング種別
        /// </summary>
        public override short HatchStyleType
        {
            // The type is not stored anywhere. It is looked up from the current style ID every
            // time, so it always agrees with HatchStyle.
            get
            {
                short type = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);

                GC.KeepAlive(this);
                return type;
            }
            // Resolves the requested type, together with the current effective pitch, to the
            // nearest style ID. The setter exits without Backup when that ID is the one already
            // stored.
            set
            {
                short hatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (primitive.HatchStyle == hatchStyle)
                {
                    return;
                }

                Backup();
                primitive.HatchStyle = hatchStyle;

                SteelOfCType p = primitive;
                short newStyle = p.HatchStyle;

                // A positive style that arrives with a stored pitch below 0.1 (treated as unset)
                // gets the style's default pitch. An existing custom pitch is kept.
                if (newStyle > 0 && p.HatchPitch < 0.1f)
                {
                    float pitch = Application.HatchStyles.GetHatchPitch(newStyle);
                    primitive.HatchPitch = pitch;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public override float HatchPitch
        {
            // A stored pitch below 0.1 counts as unset. In that case the style's default pitch is
            // reported instead, so callers never see a near-zero pitch.
            get
            {
                float pitch = primitive.HatchPitch;
                if (pitch < 0.1f)
                {
                    short id = primitive.HatchStyle;
                    pitch = Application.HatchStyles.GetHatchPitch(id);
                }

                GC.KeepAlive(this);
                return pitch;
            }
            // Values below 0.1 are silently ignored, which keeps the stored pitch usable by the
            // getter. After storing the new pitch, the style ID is re-resolved from the current
            // type and the new pitch.
            set
            {
                if (primitive.HatchPitch == value)
                {
                    return;
                }
                if (value < 0.1f)
                {
                    return;
                }
                Backup();

                primitive.HatchPitch = value;
                // Reads HatchStyleType and HatchPitch through the properties, so this uses the
                // freshly stored pitch and the type derived from the old style ID.
                primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハッチング幅
        /// </summary>
        public override short HatchWidth
        {
            // A stored width of 0 is reported as 1. A width of 0 never reaches callers.
            get
            {
                short d = primitive.HatchWidth;
                return (short)(d == 0 ? 1 : d);
            }
            // Zero is rejected without Backup, which matches the getter's rule that a width is
            // never 0.
            set
            {
                if (primitive.HatchWidth == value)
                {
                    return;
                }
                if (value == 0)
                {
                    return;
                }
                Backup();

                primitive.HatchWidth = value;
            }
        }

        /// <summary>
        /// 表示フラグ
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags flags = primitive.Paint;

                GC.KeepAlive(this);
                return flags;
            }
            // Compares the whole flag value. Setting an identical combination of flags records no
            // Backup.
            set
            {
                if (primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                primitive.Paint = value;

                GC.KeepAlive(this);

            }
        }

        /// <summary>
        /// ３ＤＣＧ色
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            // Same compare, Backup and write-through pattern as PenColor.
            set
            {
                if (primitive.CGColor == value)
                {
                    return;
                }
                Backup();

                primitive.CGColor = value;
            }
        }
        #endregion

        // -----  -----  --------
        #region - 寸法等 -

        /// <summary>
        /// 長さ
        /// </summary>
        public double Depth
        {
            // Length is taken from the primitive's bounding box depth, not from primitive.Depth.
            // The two can therefore differ when the primitive's shape extends beyond its nominal
            // depth.
            get
            {
                Box box = primitive.GetBoundingBox();
                GC.KeepAlive(this);
                return box.Depth;
            }
            // The value is rounded by Calc.RoundEntity before the comparison. A request that
            // rounds to the current bounding-box depth changes nothing.
            set
            {
                value = Calc.RoundEntity(value);

                if (this.Depth == value)
                {
                    return;
                }
                Backup();
                primitive.Depth = value;
                // After the first assignment, the gap between the requested value and the measured
                // bounding-box depth is added on. For example, asking for 1000 when the box then
                // measures 990 gives dif 10 and a primitive depth of 1010.
                double dif = value - Depth;
                primitive.Depth = primitive.Depth + dif;
            }
        }

        /// <summary>
        /// 厚み
        /// </summary>
        public double Thickness
        {
            get
            {
                return primitive.ThicknessA;
            }
            // A single thickness drives both ThicknessA and ThicknessB. The getter reads only
            // ThicknessA, and CheckParameters and the SizeT1/SizeT2 parameters both rely on that.
            set
            {
                value = Calc.RoundEntity(value);

                if (primitive.ThicknessA == value)
                {
                    return;
                }
                Backup();
                primitive.ThicknessA = value;
                primitive.ThicknessB = value;
            }
        }

        /// <summary>
        /// Ａ寸法
        /// </summary>
        public double HeightA
        {
            get
            {
                return primitive.HeightA;
            }
            // Rounded first. The comparison goes through the property getter, which is the same as
            // comparing primitive.HeightA.
            set
            {
                value = Calc.RoundEntity(value);

                if (this.HeightA == value)
                {
                    return;
                }
                Backup();
                primitive.HeightA = value;
            }
        }

        /// <summary>
        /// Ｂ寸法
        /// </summary>
        public double HeightB
        {
            get
            {
                return primitive.HeightB;
            }
            // Rounded first, then written through only on a real change.
            set
            {
                value = Calc.RoundEntity(value);

                if (primitive.HeightB == value)
                {
                    return;
                }
                Backup();
                primitive.HeightB = value;
            }
        }

        /// <summary>
        /// The reported height depends on orientation. A member whose Vector is not near 0° or 180°
        /// from the Z axis reports its top height (IntervalFromTop). A vertical member reports the
        /// floor-relative height of its base point.
        /// </summary>
        public double Interval
        {
            get
            {
                Point v = Vector;
                Point xy = Point.ZVector;

                //設置水平だったときは、用途により基点が異なる
                double aTz = Point.Angle(v, xy);
                // Both near-parallel cases (0°) and near-antiparallel cases (180°) count as
                // vertical. Every other angle takes the top-height path.
                if (!Calc.IsNearZero(aTz) && !Calc.IsNearValue(aTz, 180))
                {
                    GC.KeepAlive(this);
                    return IntervalFromTop;
                }
                // For a vertical member, the base point's Z together with BaseFloorName are passed
                // to FloorHeightSetting.GetReviceHeightFromFloor, and the result is returned as
                // the height.
                double value = FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return value;
            }
            // Uses the same orientation test as the getter, so the value is written to whatever
            // quantity the getter reports. A non-vertical member delegates to the IntervalFromTop
            // setter, which rounds the value.
            set
            {
                this.Backup();

                Point xy1 = Point.ZVector;
                var aTz = Point.Angle(Vector, xy1);		// 垂直からの角度
                if (!Calc.IsNearZero(aTz) && !Calc.IsNearValue(aTz, 180))
                {
                    this.IntervalFromTop = value;
                    return;
                }
                // For a vertical member, only the base point's Z moves, by the gap between
                // requested and current height. For example, a current height of 2400 and a target
                // of 2500 raise Z by 100.
                double dif = value - this.Interval;
                primitive.BasePoint.Z = primitive.BasePoint.Z + dif;
            }
        }

        /// <summary>
        /// Finds the highest of the eight corners from PointArray and converts its Z to a height
        /// relative to BaseFloorName.
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                PointArray ps = this.PointArray;
                Point point = ps[0];
                // The scan starts at index 1 because corner 0 seeds the running maximum. It
                // depends on PointArray always holding exactly eight points.
                for (int x = 1; x < 8; x++)
                {
                    Point temp = ps[x];
                    if (point.Z < temp.Z)
                    {
                        point = ps[x];
                    }
                }

                double value = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return value;
            }
            // The value is rounded, then the whole member is shifted vertically by the difference
            // from the current top height. Size and shape are unchanged, and only BasePoint.Z
            // moves.
            set
            {
                value = Calc.RoundEntity(value);

                this.Backup();
                // Example: a top currently at 2500 above the floor with a request of 2400 gives
                // dif -100, so the base point drops by 100.
                double dif = value - this.IntervalFromTop;
                primitive.BasePoint.Z = primitive.BasePoint.Z + dif;
            }
        }

        /// <summary>
        /// The mirror of IntervalFromTop: it picks the lowest of the eight corners by Z and reports
        /// that corner's height relative to the floor.
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                PointArray ps = this.PointArray;
                Point point = ps[0];
                for (int x = 1; x < 8; x++)
                {
                    Point temp = ps[x];
                    if (point.Z > temp.Z)
                    {
                        point = ps[x];
                    }
                }

                double value = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);

                GC.KeepAlive(this);
                return value;
            }
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();

                // Shifts BasePoint.Z by the difference, so the lowest corner lands at the
                // requested floor-relative height.
                double dif = value - this.IntervalFromBottom;
                primitive.BasePoint.Z = primitive.BasePoint.Z + dif;
            }

        }

        /// <summary>
        /// 基準階名
        /// </summary>
        public virtual string BaseFloorName
        {
            // An explicit floor name wins. Without one, FloorHeightSetting.GetReviceHeight fills
            // in a name from the base point's Z, and the height it reports through the ref
            // argument is discarded.
            get
            {
                string floorName = this.baseFloorName;
                if (string.IsNullOrEmpty(floorName))
                {
                    Point point = this.BasePoint;
                    double dummy = 0.0;
                    FloorHeightSetting.GetReviceHeight(point.Z, ref floorName, ref dummy);
                }

                GC.KeepAlive(this);
                return floorName;
            }
            // Storing a name pins the floor, so later moves no longer change the reported floor.
            // Storing null or an empty name brings back the height-based lookup.
            set
            {
                if (this.baseFloorName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                this.baseFloorName = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Builds the size label from the table item's fields as H = HeightB, B = HeightA and T =
        /// Thickness. The setter uses the same mapping in reverse, so the two stay in step.
        /// </summary>
        public string LightGaugeSteelSize
        {
            get
            {
                LightGaugeSteelSizeTable.Item item = new LightGaugeSteelSizeTable.Item();
                item.H = this.HeightB;
                item.B = this.HeightA;
                item.T = this.Thickness;

                string text = item.ToDisplayString();

                GC.KeepAlive(this);
                return text;
            }
            // Goes through the HeightA, HeightB and Thickness property setters. Each value is
            // therefore rounded, and each setter may record its own Backup.
            set
            {
                LightGaugeSteelSizeTable.Item item = LightGaugeSteelSizeTable.Item.Parse(value);
                this.HeightA = item.B;
                this.HeightB = item.H;
                this.Thickness = item.T;

            }
        }

        /// <summary>
        /// 使用変更前
        /// </summary>
        public bool HaveBrokenLine
        {
            // Plain pass-through to the primitive's flag, with the usual compare-and-Backup guard.
            get
            {
                return primitive.HaveBrokenLine;
            }
            set
            {
                if (primitive.HaveBrokenLine == value)
                {
                    return;
                }
                Backup();

                primitive.HaveBrokenLine = value;
            }
        }

        /// <summary>
        /// 品番文字列。
        /// </summary>
        public string FormatedItemName
        {
            // The display format is read from the application settings under a fixed key. When no
            // setting exists, the default link text from GetDefaultItemNameLinkText is used, and
            // the format is then expanded against this entity's properties.
            get
            {

                string propertyText = Application.Settings.GetString("StaticSettings.Architecture.NameFormatAntiVibrarionLightGaugeSteel", GetDefaultItemNameLinkText());

                GC.KeepAlive(this);
                return this.GetPropertyTextByFormat(propertyText);
            }
        }

        /// <summary>
        /// サイズ表示文字列。
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string brace = "t";
                string brace_2 = "×";
                string brace_3 = "×";
                string space = "　";

                string result = "振止め" + space + "" + HeightB + brace_3 + HeightA + brace_2 + "" + Thickness + brace;

                GC.KeepAlive(this);
                return result;
            }
        }


        #endregion

        // -----  -----  --------
        #region - 座標等 -

        /// <summary>
        /// 基点
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return primitive.BasePoint;
            }
            // Replaces the primitive's base point only when it differs. Move, Rotate and the other
            // transforms change the primitive directly instead of going through this setter.
            set
            {
                if (primitive.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                primitive.BasePoint = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 全体の８頂点座標
        /// </summary>
        public PointArray PointArray
        {
            // Always returns exactly eight points in a fixed order: lower left-top, lower
            // left-bottom, lower right-top, lower right-bottom, then the same four for the upper
            // side. IntervalFromTop and IntervalFromBottom index 0–7 on that basis.
            get
            {
                PointArray ps = new PointArray();

                Point lpL = this.LeftTopPointOfLower;
                ps.Add(lpL);

                Point p3L = this.LeftBottomPointOfLower;
                ps.Add(p3L);

                Point rpL = this.RightTopPointOfLower;
                ps.Add(rpL);

                Point p4L = this.RightBottomPointOfLower;
                ps.Add(p4L);

                Point lpU = this.LeftTopPointOfUpper;
                ps.Add(lpU);

                Point lpU_2 = this.LeftBottomPointOfUpper;
                ps.Add(lpU_2);

                Point r = this.RightTopPointOfUpper;
                ps.Add(r);

                Point r_2 = this.RightBottomPointOfUpper;
                ps.Add(r_2);

                GC.KeepAlive(this);
                return ps;
            }
        }

        // --------------------

        /// <summary>
        /// 下側左上点
        /// </summary>
        public Point LeftTopPointOfLower
        {
            // Each of the eight corner accessors reads one fixed slot of primitive.Edges (10, 11,
            // 2, 3, 9, 8, 1, 0). GetParameter, CreateSearchPoints and GetPrimitives also index
            // those same slots directly, so any change to the mapping has to be made in all of
            // them.
            get
            {
                Point point = primitive.Edges[10];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側左下点
        /// </summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                Point point = primitive.Edges[11];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側右上点
        /// </summary>
        public Point RightTopPointOfLower
        {
            get
            {
                Point point = primitive.Edges[2];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側右下点
        /// </summary>
        public Point RightBottomPointOfLower
        {
            get
            {
                Point point = primitive.Edges[3];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側左頂点
        /// </summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[9];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側左底点
        /// </summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[8];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側右頂点
        /// </summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[1];

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側右底点
        /// </summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[0];

                GC.KeepAlive(this);
                return point;
            }
        }

        // --------------------

        /// <summary>
        /// 上側下側中点
        /// </summary>
        public Point BottomPointOfUpper
        {
            // This midpoint and the next two average a pair of named corners. They are exposed as
            // snap and parameter points, and the names BottomPointOfUpper, TopPointOfLower and
            // BottomPointOfLower also appear as ModifyOnAxis cases.
            get
            {
                Point lbpU = this.LeftBottomPointOfUpper;
                Point rbpU = this.RightBottomPointOfUpper;
                Point point = (lbpU + rbpU) / 2;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側上側中点
        /// </summary>
        public Point TopPointOfLower
        {
            get
            {
                Point ltpL = this.LeftTopPointOfLower;
                Point rtpL = this.RightTopPointOfLower;
                Point point = (ltpL + rtpL) / 2;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側下側中点
        /// </summary>
        public Point BottomPointOfLower
        {
            get
            {
                Point lbpL = this.LeftBottomPointOfLower;
                Point rbpL = this.RightBottomPointOfLower;
                Point point = (lbpL + rbpL) / 2;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左側中点
        /// </summary>
        public Point LeftPoint
        {
            // The midpoint of edges 8 and 10. It anchors the "LeftPoint" tracker in
            // CreateTrackers, and ModifyOnAxis handles that tracker name by lengthening from this
            // end.
            get
            {
                PointArray ps = this.primitive.Edges;
                Point psCur8 = ps[8];		// 上側左底
                Point psCur10 = ps[10];		// 下側左上
                Point point = (psCur8 + psCur10) / 2;		// の中心点、

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右側中点
        /// </summary>
        public Point RightPoint
        {
            // The midpoint of edges 0 and 2, which is the right-hand counterpart of LeftPoint. It
            // anchors the "RightPoint" tracker.
            get
            {
                PointArray ps = this.primitive.Edges;
                Point psCur0 = ps[0];
                Point psCur2 = ps[2];
                Point point = (psCur0 + psCur2) / 2;

                GC.KeepAlive(this);
                return point;
            }
        }

        // --------------------

        /// <summary>
        /// 下側左側の中心
        /// </summary>
        public Point LeftMiddlePointOfLower
        {
            // These four accessors average the top and bottom corners of one side of one flange.
            // The pairs are joined into the OnLineCenterOfLower and OnLineCenterOfUpper lines.
            get
            {
                Point lpL = this.LeftTopPointOfLower;
                Point p3L = this.LeftBottomPointOfLower;
                Point point = (lpL + p3L) / 2;		// の中点

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側右側の中心
        /// </summary>
        public Point RightMiddlePointOfLower
        {
            get
            {
                Point rpL = this.RightTopPointOfLower;
                Point p4L = this.RightBottomPointOfLower;
                Point point = (rpL + p4L) / 2;		// の中点

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側左側の中心
        /// </summary>
        public Point LeftMiddlePointOfUpper
        {
            get
            {
                Point lpU = this.LeftTopPointOfUpper;
                Point lpU_2 = this.LeftBottomPointOfUpper;
                Point point = (lpU + lpU_2) / 2;		// の中点

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 上側右側の中心
        /// </summary>
        public Point RightMiddlePointOfUpper
        {
            get
            {
                Point r = this.RightTopPointOfUpper;
                Point r_2 = this.RightBottomPointOfUpper;
                Point point = (r + r_2) / 2;		// の中点

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 全体の左側の中心
        /// </summary>
        public Point LeftTopPointOfMiddle
        {
            // Averages the top corners of the upper and lower flanges on one end. Together with
            // RightTopPointOfMiddle it forms the OnLineCenterOfMiddle line.
            get
            {
                Point lpU = this.LeftTopPointOfUpper;
                Point lpL = this.LeftTopPointOfLower;
                Point point = (lpL + lpU) / 2;		// の中心点(通り芯位置

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 全体の右側の中点
        /// </summary>
        public Point RightTopPointOfMiddle
        {
            get
            {
                Point r = this.RightTopPointOfUpper;
                Point rpL = this.RightTopPointOfLower;
                Point point = (rpL + r) / 2;		// の中心点(通り芯位置

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 全体の左側の中心（内部
        /// </summary>
        public Point LeftTopPointOfMiddleIn
        {
            // The midpoint of edges 5 and 6, which are not otherwise named here. It pairs with
            // RightTopPointOfMiddleIn to form the OnLineCenterOfMiddleIn line.
            get
            {
                PointArray ps = this.primitive.Edges;
                Point psCur5 = ps[5];
                Point psCur6 = ps[6];
                // 左側の同等判定位置の中心の高さ
                Point point = (psCur5 + psCur6) / 2;		// の中心点(通り芯位置

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 全体の右側の中心（内部
        /// </summary>
        public Point RightTopPointOfMiddleIn
        {
            // The midpoint of edges 13 and 14, which is the right-hand partner of
            // LeftTopPointOfMiddleIn.
            get
            {
                PointArray ps = this.primitive.Edges;
                Point psCur13 = ps[13];
                Point psCur14 = ps[14];
                // 右側の同等判定位置の中心の高さ
                Point point = (psCur13 + psCur14) / 2;		// の中心点(通り芯位置

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下側頂点の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            // These interpolation helpers pass two corners to Line.Lerp with the given fraction.
            // The first corner is the segment start and the second is its end.
            Point lpL = this.LeftTopPointOfLower;

            Point rpL = this.RightTopPointOfLower;

            Point point = Line.Lerp(lpL, rpL, interpolater);

            GC.KeepAlive(this);
            return point;
        }
        /// <summary>
        /// 下側下端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            Point lpL = this.LeftBottomPointOfLower;

            Point rpL = this.RightBottomPointOfLower;

            Point point = Line.Lerp(lpL, rpL, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 下側左端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            // The arguments are reversed relative to the local names: the segment runs from the
            // lower left-top corner to the lower left-bottom corner. This is the same direction as
            // the OnLineLeftOfLower parameter.
            Point lpL = this.LeftBottomPointOfLower;

            Point rpL = this.LeftTopPointOfLower;

            Point point = Line.Lerp(rpL, lpL, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 下面右端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            Point lpL = this.RightTopPointOfLower;

            Point rpL = this.RightBottomPointOfLower;

            Point point = Line.Lerp(lpL, rpL, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 上側頂点の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            Point lpU = this.LeftTopPointOfUpper;

            Point rpU = this.RightTopPointOfUpper;

            Point point = Line.Lerp(lpU, rpU, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 上側下端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Point lpU = this.LeftBottomPointOfUpper;

            Point rpU = this.RightBottomPointOfUpper;

            Point point = Line.Lerp(lpU, rpU, interpolater);

            GC.KeepAlive(this);
            return point;
        }


        /// <summary>
        /// 上側左端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            // As on the lower side, this runs from the upper left-top corner toward the upper
            // left-bottom corner.
            Point lpU = this.LeftBottomPointOfUpper;

            Point rpU = this.LeftTopPointOfUpper;

            Point point = Line.Lerp(rpU, lpU, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 上側右端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Point lpU = this.RightTopPointOfUpper;

            Point rpU = this.RightBottomPointOfUpper;

            Point point = Line.Lerp(lpU, rpU, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 左上端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            // Runs from the upper flange's left-top corner down to the lower flange's left-top
            // corner.
            Point lpL = this.LeftTopPointOfLower;

            Point lpU = this.LeftTopPointOfUpper;

            Point point = Line.Lerp(lpU, lpL, interpolater);

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 右上端の位置を補間する
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Point this[double interpolater]
        {
            // The IndexerName attribute gives this indexer the name OnLineRightTopPoint in place
            // of Item. It interpolates from the upper right-top corner to the lower right-top
            // corner.
            get
            {
                Point rpL = this.RightTopPointOfLower;

                Point rpU = this.RightTopPointOfUpper;

                Point point = Line.Lerp(rpU, rpL, interpolater);

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>開始点</summary>
        public virtual Point StartPoint
        {
            // Starts at the base point and steps back half the length along Vector, half of
            // HeightB along YVector and half of HeightA along Normal. For example, with base
            // (0,0,0), Vector (1,0,0), YVector (0,1,0), Normal (0,0,1), Depth 1000, HeightB 25 and
            // HeightA 19, the result is (-500,-12.5,-9.5).
            get
            {
                Point normal = this.Normal;
                Point p1 = normal * this.HeightA * 0.5;

                Point yvector = this.YVector;
                Point p2 = yvector * this.HeightB * 0.5;

                Point vector = this.Vector;
                Point p3 = vector * this.Depth * 0.5;

                Point point = this.BasePoint;
                point -= p3;
                point -= p2;
                point -= p1;

                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>終了点</summary>
        public virtual Point EndPoint
        {
            // Uses the same offsets as StartPoint except that the length term is added. With the
            // StartPoint example values it gives (500,-12.5,-9.5), so the two points differ only
            // along Vector.
            get
            {
                Point normal = this.Normal;
                Point p1 = normal * this.HeightA * 0.5;

                Point yvector = this.YVector;
                Point p2 = yvector * this.HeightB * 0.5;

                Point vector = this.Vector;
                Point p3 = vector * this.Depth * 0.5;

                Point point = this.BasePoint;
                point += p3;
                point -= p2;
                point -= p1;

                GC.KeepAlive(this);
                return point;
            }
        }
        #endregion

        // ----------
        #region - ビューポートクリップ -
        /// <summary>
        /// ビューポートクリップ時のカット方式
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            // Line cutting makes GetPrimitives clip this member along the single base line from
            // GetClipBaseLine, rather than as a solid.
            get
            {
                return ViewportClip.CutTypes.LineCut;
            }
        }

        /// <summary>
        /// Returns the smallest signed length among sixteen edge-to-edge segments of the primitive.
        /// ModifyOnAxis and Stretch use it to find out whether a new length would fold the shape
        /// over.
        /// </summary>
        protected double GetMinSteelLength()
        {
            // from[i] and to[i] form pairs of slots in primitive.Edges. Both arrays must stay the
            // same length, because the loop walks them together.
            int[] from = new int[]
            {
                8,
                9,
                10,
                11,
                27,
                24,
                26,
                25,

                27,
                24,
                26,
                25,

                14,
                18,
                13,
                19,
            };

            int[] to = new int[]
            {
                0,
                1,
                2,
                3,
                23,
                20,
                22,
                21,

                6,
                16,
                5,
                17,

                23,
                20,
                21,
                22,
            };

            // Seeded with double.MaxValue, so any measured segment replaces it. A positive result
            // means every pair still runs forward along Vector.
            double len = double.MaxValue;

            PointArray matrix = this.primitive.Edges;
            Point p1 = new Point();
            Point p2 = new Point();
            Line line = new Line();

            for (int i = 0; i < from.Length; i++)
            {
                p1 = matrix[from[i]];
                line.S = p1;
                p2 = matrix[to[i]];
                line.E = p2;

                Point v = line.Vector;
                Point op = this.Vector;
                double angle = op.Angle(v);

                // A segment pointing more than 90° away from Vector has turned backwards, so its
                // length counts as negative. For example, a reversed pair 5 long makes the result
                // -5, even if every other pair is 100 or more.
                if (angle > 90.0)
                {
                    if (len > -line.Length())
                    {
                        len = -line.Length();
                    }
                }
                else
                {
                    if (len > line.Length())
                    {
                        len = line.Length();
                    }
                }
            }

            GC.KeepAlive(this);
            return len;
        }

        /// <summary>
        /// Depth minus the minimum signed segment length. Stretch uses it as the shortest length it
        /// will allow. For example, Depth 1000 with a minimum segment of 960 gives 40.
        /// </summary>
        protected double GetEdgeLength()
        {
            return Depth - GetMinSteelLength();
        }

        /// <summary>
        /// ビューポートクリップの基準線
        /// </summary>
        /// <returns></returns>
        private Line GetClipBaseLine()
        {
            // Builds a line of the primitive's own depth, centred on the base point along the
            // primitive's normal. GetPrimitives and IntersectsViewportClipBox both test against
            // this same line, so visibility and clipping agree.
            var s = this.primitive;

            Point offset = (s.Normal * (s.Depth * 0.5));
            Point v = (s.BasePoint + offset);

            // 左端
            Point v1 = (this.primitive.BasePoint - offset);

            Line line = new Line(v1, v);

            GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// ビューポートでのクリップ結果
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipCheck"></param>
        /// <param name="clipped"></param>
        /// <returns></returns>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // The ref flag is cleared first and is set to true only when trimmed copies replace
            // the original primitive.
            clipped = false;
            PrimitiveList ps = new PrimitiveList();
            Line baseLine = this.GetClipBaseLine();

            var clipResult = this.GetClipLineResult(this.ClipCutType, this.IsPrivateViewport, baseLine, drawingSurface, clipCheck, ref clipped);
            // No clip results means nothing is visible in this viewport, and an empty list is
            // returned. Callers then add nothing for this member.
            if (clipResult.Count == 0)
            {
                GC.KeepAlive(this);
                return ps;
            }
            // When any result reports SW 0, the whole member is drawn. The live primitive goes
            // into the list without cloning, so callers that change what they receive clone it
            // first.
            if (clipResult.ContainsSW(0))
            {
                ps.Add(this.primitive);
            }
            else
            {
                // Otherwise each visible segment becomes its own clone of the primitive, whose cut
                // ends and depth are rewritten to match that segment.
                PointArray m = this.primitive.Edges;

                for (int i = 0; i < clipResult.Count; i++)
                {
                    ViewportClipBox.ClipLineResult result = clipResult[i];
                    Line l = result.Line;
                    SteelOfCType cp = (SteelOfCType)(this.primitive.Clone());

                    // 右で切られた
                    if (result.SW == 1 || result.SW == 3)
                    {
                        // Stays true until an edge from the first index list projects past the
                        // segment start. A false value keeps the primitive's existing lower-end
                        // cut and restores the start to the base line's original start.
                        bool newStartCut = true;
                        double length = l.Length();

                        int[] indexes = new int[]
                        {
                            0,
                            1,
                            2,
                            3,
                            4,
                            5,
                            6,
                            7,

                            16,
                            17,


                            20,
                            21,
                            22,
                            23,
                        };

                        for (int j = 0; j < indexes.Length; j++)
                        {
                            if (!newStartCut)
                            {
                                break;
                            }
                            if (indexes[j] >= 0)
                            {
                                int k = indexes[j];
                                if (k < m.Count)
                                {
                                    Point end = m[k];

                                    Point d = l.Project(end) - l.S;
                                    // Tests the component, along the negated primitive normal, of
                                    // the offset from the segment start to the edge's projection.
                                    // A negative component ends the scan.
                                    if (-this.primitive.Normal.ComponentsOfVector(d) < 0.0)
                                    {
                                        newStartCut = false;
                                        SteelOfCType sp = this.primitive;

                                        Point offset = (sp.Normal * (sp.Depth * 0.5));
                                        l.S = (this.primitive.BasePoint - offset);
                                    }
                                }
                            }
                        }
                        // A new cut at the start: the clone's lower-end cut settings are all
                        // cleared. The start is then pulled to any edge from the second list whose
                        // projection lies on the negative side of it along the primitive normal.
                        if (newStartCut)
                        {
                            cp.CutTypeOfLower = SteelOfCType.CutTypeFlag.None;
                            cp.CutTopOfLower = 0.0;
                            cp.CutCenterOfLower = 0.0;
                            cp.CutBottomOfLower = 0.0;
                            cp.CutAngleOfLower = 0.0;

                            int[] indexes2 = new int[]
                            {
                                8,
                                9,
                                10,
                                11,

                                12,
                                13,
                                14,
                                15,

                                18,
                                19,

                                24,
                                25,
                                26,
                                27,
                            };

                            for (int j = 0; j < indexes2.Length; j++)
                            {
                                if (indexes2[j] >= 0)
                                {
                                    int l2 = indexes2[j];
                                    if (l2 < m.Count)
                                    {
                                        Point end2 = m[l2];
                                        Point v = l.Project(end2);
                                        Point d2 = v - l.S;
                                        if (this.primitive.Normal.ComponentsOfVector(d2) < 0.0)
                                        {
                                            l.S = v;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 左側につきぬけているか
                    if (result.SW == 2 || result.SW == 3)
                    {
                        // The same procedure for the other end, used when SW is 2 or 3. The two
                        // index lists swap roles, the segment end is tested, and the upper-end cut
                        // settings are cleared when no edge reaches past it.
                        bool newEndCut = true;
                        double length = l.Length();

                        int[] indexes2 = new int[]
                        {
                            8,
                            9,
                            10,
                            11,

                            12,
                            13,
                            14,
                            15,

                            18,
                            19,

                            24,
                            25,
                            26,
                            27,
                        };

                        for (int j = 0; j < indexes2.Length; j++)
                        {
                            if (!newEndCut)
                            {
                                break;
                            }
                            if (indexes2[j] >= 0)
                            {
                                int k = indexes2[j];
                                if (k < m.Count)
                                {
                                    Point end = m[k];

                                    Point d = l.Project(end) - l.E;
                                    // The signs here are the reverse of the start-side test,
                                    // because this end of the base line lies on the opposite side
                                    // of the base point along the primitive normal.
                                    if (this.primitive.Normal.ComponentsOfVector(d) < 0.0)
                                    {
                                        newEndCut = false;
                                        SteelOfCType sp = this.primitive;

                                        Point offset = (sp.Normal * (sp.Depth * 0.5));
                                        l.E = (this.primitive.BasePoint + offset);
                                    }
                                }
                            }
                        }
                        if (newEndCut)
                        {
                            cp.CutTypeOfUpper = SteelOfCType.CutTypeFlag.None;
                            cp.CutTopOfUpper = 0.0;
                            cp.CutCenterOfUpper = 0.0;
                            cp.CutBottomOfUpper = 0.0;
                            cp.CutAngleOfUpper = 0.0;

                            int[] indexes = new int[]
                            {
                                0,
                                1,
                                2,
                                3,

                                4,
                                5,
                                6,
                                7,

                                16,
                                17,

                                20,
                                21,
                                22,
                                23,
                            };

                            for (int j = 0; j < indexes.Length; j++)
                            {
                                if (indexes[j] >= 0)
                                {
                                    int l2 = indexes[j];
                                    if (l2 < m.Count)
                                    {
                                        Point end2 = m[l2];
                                        Point v = l.Project(end2);
                                        Point d2 = v - l.E;
                                        if (-this.primitive.Normal.ComponentsOfVector(d2) < 0.0)
                                        {
                                            l.E = v;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The clone's depth becomes the trimmed segment's length, so each copy spans
                    // only its visible part.
                    cp.Depth = l.Length();

                    Point middle = l.Middle;
                    SteelOfCType sp2 = this.primitive;
                    Point v2 = sp2.BasePoint + sp2.Normal;
                    // Projects the segment's middle onto the line through the original base point
                    // along the primitive normal. This keeps each clone on the member's axis even
                    // if the clip segment was off it.
                    Point v3 = Line.Project(this.primitive.BasePoint, v2, middle);

                    cp.BasePoint = v3;

                    ps.Add(cp);
                }


                // Set only on the trimmed path. When a result reports SW 0, the flag stays false,
                // even if other results were cut.
                clipped = true;
            }

            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// ビューポートクリップ結果
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipCheck"></param>
        /// <returns></returns>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        {
            // A convenience overload for callers that do not need to know whether clipping
            // happened. The flag is discarded.
            bool dummy_clipped = false;
            var psSW = this.GetPrimitives(drawingSurface, clipCheck, ref dummy_clipped);

            return psSW;
        }

        #endregion

        // ----------
        #region - 文字列取得 -
        /// <summary>
        /// アイテム名既定文字列
        /// </summary>
        public static string GetDefaultItemNameLinkText()
        {
            // Used as the fallback format for FormatedItemName when the application settings hold
            // no custom format.
            return ItemNamePrefix + GetLinkText("Parts.型番", "c0");
        }
        #endregion

        // ----------
        #region - IEntity メンバ -
        /// <summary>
        /// 種類コード
        /// </summary>
        public override string EntityType
        {
            get
            {
                // The fixed type code identifying this entity kind to the rest of the application.
                return "Architecture.LightGaugeSteelOfAntiVibrarionType.LightGaugeSteelOfAntiVibrarionType";
            }
        }

        /// <summary>
        /// GUIDの使用
        /// </summary>
        public override bool EnableGUID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 拾い属性による集計を使用
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 区画属性の使用
        /// </summary>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregateFile skips the group-key check. A file that lacks this group
            // produces null, which means the member is left out of the totals.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("LightGaugeSteel_Wall.AntiVibrarionType"))
            {
                GC.KeepAlive(this);
                return null;
            }

            AggregateData[] datas = new AggregateData[1];

            AggregateDataLightGaugeSteel data = new AggregateDataLightGaugeSteel();
            datas[0] = data;

            data.GroupKey = "LightGaugeSteel_Wall.AntiVibrarionType";
            // The assort group is looked up under the "LightGaugeSteel" category with the same
            // group key assigned just above.
            data.AssortGroup = this.GetAggregateGroupName("LightGaugeSteel", data.GroupKey);

            // When the layer cannot be found, the layer name is left as an empty string rather
            // than null.
            Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }
            data.Layer = layerName;
            data.Floor = this.BaseFloorName;
            data.Item = "振止め";
            data.Size = this.LightGaugeSteelSize;
            // The length is the bounding-box Depth rounded to two decimals. Each member always
            // counts as quantity 1, so totals add whole pieces.
            data.Length = Calc.Round(this.Depth, 2);

            this.SetAggregateCustomPropertyZoneData(arg, data);

            // 数量
            data.Value = 1;

            GC.KeepAlive(this);
            return datas;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            // Creates a fresh instance, so it has its own primitive, then fills it through Copy.
            // The clone never shares a primitive with the source.
            LightGaugeSteelOfAntiVibrarionType c = new LightGaugeSteelOfAntiVibrarionType();
            c.Copy(this);

            return c;
        }

        /// <summary>
        /// 複写
        /// </summary>
        /// <param name="sourceEntity"></param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is always copied. Geometry and the explicit floor name are copied only
            // when the source is the same type, and any other source leaves the primitive as it
            // was.
            base.Copy(sourceEntity);

            var l = sourceEntity as LightGaugeSteelOfAntiVibrarionType;
            if (l != null)
            {
                this.primitive.Copy(l.primitive);
                this.baseFloorName = l.baseFloorName;
            }
        }

        /// <summary>
        /// 入力
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(DictionaryReader reader)
        {
            // Reads base data, then the primitive with no key prefix, then "BaseFloorName". Write
            // emits the same pieces in the same order.
            base.Read(reader);
            primitive.Read(reader, "");

            reader.ReadString("BaseFloorName", ref baseFloorName);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 出力
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes the raw field, so an unset floor name is saved as unset and is derived again
            // from height after loading.
            base.Write(writer);
            primitive.Write(writer, "");

            writer.WriteString("BaseFloorName", baseFloorName);

            GC.KeepAlive(this);
        }
        #endregion

        // ----------
        #region - ParameterLink -

        /// <summary>
        /// パラメータ読込
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first. Only names it does not know fall through to this
            // switch, which matches the normalised name.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            string originalName = name;
            // The raw name is kept in originalName because the default branch still needs its
            // bracketed argument. For example, an interpolation value in brackets after an OnLine
            // name.
            name = StringConvert.GetParameterName(name);

            switch (name)
            {
                case "Normal":
                    {
                        Point p = this.Normal;
                        value = p.ToString();
                        break;
                    }
                case "Vector":
                    {
                        Point p = this.Vector;
                        value = p.ToString();
                        break;
                    }
                case "YVector":
                    {
                        Point p = this.YVector;
                        value = p.ToString();
                        break;
                    }
                case "PenColor":
                    {
                        short s = this.PenColor;
                        value = s.ToString();
                        break;
                    }
                case "PenWidth":
                    {
                        short s = this.PenWidth;
                        value = s.ToString();
                        break;
                    }
                case "PenPattern":
                    {
                        short s = this.PenPattern;
                        value = s.ToString();
                        break;
                    }
                case "HatchStyleType":
                    {
                        short s = this.HatchStyleType;
                        value = s.ToString();
                        break;
                    }
                case "HatchPitch":
                    {
                        float f = this.HatchPitch;
                        value = f.ToString();
                        break;
                    }
                case "HatchWidth":
                    {
                        short s = this.HatchWidth;
                        value = s.ToString();
                        break;
                    }
                case "Paint":
                    {
                        PaintFlags p = this.Paint;
                        value = p.ToString();
                        break;
                    }
                case "CGColor":
                    {
                        uint u = this.CGColor;
                        value = u.ToString();
                        break;
                    }
                // A constant label that SetParameter has no case for. GetPropertyState marks it
                // read-only.
                case "LightGaugeSteelType":
                    {
                        value = "振止め";
                        break;
                    }
                case "Length":
                    {
                        double n = this.Depth;
                        value = n.ToString();
                        break;
                    }
                // SizeT1 and SizeT2 both report the same single Thickness, because the Thickness
                // setter writes both primitive thicknesses.
                case "SizeT1":
                    {
                        double n = this.Thickness;
                        value = n.ToString();
                        break;
                    }
                case "SizeT2":
                    {
                        double n = this.Thickness;
                        value = n.ToString();
                        break;
                    }
                case "SizeA":
                    {
                        double n = this.HeightA;
                        value = n.ToString();
                        break;
                    }
                case "SizeB":
                    {
                        double n = this.HeightB;
                        value = n.ToString();
                        break;
                    }
                // Height and Height_NoCommand both report Interval rounded by Calc.RoundEntity.
                // TopHeight and BottomHeight use the top and bottom corner heights.
                case "Height":
                    {
                        double n = Calc.RoundEntity(this.Interval);
                        value = n.ToString();
                        break;
                    }
                case "Height_NoCommand":
                    {
                        double n = Calc.RoundEntity(this.Interval);
                        value = n.ToString();
                        break;
                    }
                case "TopHeight":
                    {
                        double n = Calc.RoundEntity(this.IntervalFromTop);
                        value = n.ToString();
                        break;
                    }
                case "BottomHeight":
                    {
                        double n = Calc.RoundEntity(this.IntervalFromBottom);
                        value = n.ToString();
                        break;
                    }
                // The _Meter variants divide the rounded value by 1000. For example, a Height of
                // 2400 is reported as 2.4.
                case "Height_Meter":
                    {
                        double n = Calc.RoundEntity(this.Interval) * 0.001;
                        value = n.ToString();
                        break;
                    }
                case "TopHeight_Meter":
                    {
                        double n = Calc.RoundEntity(this.IntervalFromTop) * 0.001;
                        value = n.ToString();
                        break;
                    }
                case "BottomHeight_Meter":
                    {
                        double n = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
                        value = n.ToString();
                        break;
                    }
                case "BaseFloorName":
                    {
                        value = this.BaseFloorName;
                        break;
                    }
                case "HaveBrokenLine":
                    {
                        bool b = this.HaveBrokenLine;
                        value = b.ToString();
                        break;
                    }
                // OldFormatedSize, FormatedSize, PartsItemName and 型番 all return the same
                // FormatedSize string. Only 名称 uses the configurable FormatedItemName.
                case "OldFormatedSize":
                    {
                        value = this.FormatedSize;
                        break;
                    }
                case "FormatedSize":
                    {
                        value = this.FormatedSize;
                        break;
                    }
                case "PartsItemName":
                    {
                        value = this.FormatedSize;
                        break;
                    }
                case "LightGaugeSteelSizeAntiVibrarion":
                    {
                        value = this.LightGaugeSteelSize;
                        break;
                    }
                case "名称":
                    {
                        value = this.FormatedItemName;
                        break;
                    }
                case "型番":
                    {
                        value = this.FormatedSize;
                        break;
                    }
                case "BasePoint":
                    {
                        Point p = this.BasePoint;
                        value = p.ToString();
                        break;
                    }
                case "LeftTopPointOfLower":
                    {
                        Point p = this.LeftTopPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "LeftBottomPointOfLower":
                    {
                        Point p = this.LeftBottomPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "RightTopPointOfLower":
                    {
                        Point p = this.RightTopPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "RightBottomPointOfLower":
                    {
                        Point p = this.RightBottomPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "LeftTopPointOfUpper":
                    {
                        Point p = this.LeftTopPointOfUpper;
                        value = p.ToString();
                        break;
                    }
                case "LeftBottomPointOfUpper":
                    {
                        Point p = this.LeftBottomPointOfUpper;
                        value = p.ToString();
                        break;
                    }
                case "RightTopPointOfUpper":
                    {
                        Point p = this.RightTopPointOfUpper;
                        value = p.ToString();
                        break;
                    }
                case "RightBottomPointOfUpper":
                    {
                        Point p = this.RightBottomPointOfUpper;
                        value = p.ToString();
                        break;
                    }
                case "BottomPointOfUpper":
                    {
                        Point p = this.BottomPointOfUpper;
                        value = p.ToString();
                        break;
                    }
                case "TopPointOfLower":
                    {
                        Point p = this.TopPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "BottomPointOfLower":
                    {
                        Point p = this.BottomPointOfLower;
                        value = p.ToString();
                        break;
                    }
                case "LeftPoint":
                    {
                        Point p = this.LeftPoint;
                        value = p.ToString();
                        break;
                    }
                case "RightPoint":
                    {
                        Point p = this.RightPoint;
                        value = p.ToString();
                        break;
                    }
                default:
                    {
                        // Any unmatched name is treated as a possible on-line point. The bracketed
                        // fraction is parsed first, defaulting to 0, and is then applied to the
                        // edge pair chosen by the name.
                        double interpolater = StringConvert.GetParameterBracketToDouble(originalName, 0);
                        PointArray ps = this.primitive.Edges;

                        // Each case below interpolates between two fixed edge slots. The start and
                        // end slots match the line CreateSearchPoints registers under the same
                        // name, so a given fraction gives the same point in both places.
                        if (name == "OnLineLeftOfUpper")
                        {
                            Point p2 = ps[8];
                            Point p = Line.Lerp(ps[9], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfUpperIn")
                        {
                            Point p2 = ps[15];
                            Point p = Line.Lerp(ps[18], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfLower")
                        {
                            Point p2 = ps[11];
                            Point p = Line.Lerp(ps[10], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfLowerIn")
                        {
                            Point p2 = ps[12];
                            Point p = Line.Lerp(ps[19], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfUpper")
                        {
                            Point p2 = ps[0];
                            Point p = Line.Lerp(ps[1], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfUpperIn")
                        {
                            Point p2 = ps[7];
                            Point p = Line.Lerp(ps[16], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfLower")
                        {
                            Point p2 = ps[3];
                            Point p = Line.Lerp(ps[2], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfLowerIn")
                        {
                            Point p2 = ps[4];
                            Point p = Line.Lerp(ps[17], p2, interpolater);
                            value = p.ToString();
                            break;
                        }

                        if (name == "OnLineRightOfMiddleBottom")
                        {
                            Point p2 = ps[3];
                            Point p = Line.Lerp(ps[0], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfMiddleCenterB")
                        {
                            Point p2 = ps[22];
                            Point p = Line.Lerp(ps[23], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfMiddleCenterT")
                        {
                            Point p2 = ps[21];
                            Point p = Line.Lerp(ps[20], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineRightOfMiddleTop")
                        {
                            Point p2 = ps[2];
                            Point p = Line.Lerp(ps[1], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfMiddleBottom")
                        {
                            Point p2 = ps[11];
                            Point p = Line.Lerp(ps[8], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfMiddleCenterB")
                        {
                            Point p2 = ps[26];
                            Point p = Line.Lerp(ps[27], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfMiddleCenterT")
                        {
                            Point p2 = ps[25];
                            Point p = Line.Lerp(ps[24], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineLeftOfMiddleTop")
                        {
                            Point p2 = ps[10];
                            Point p = Line.Lerp(ps[9], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfUpperB")
                        {
                            Point p2 = ps[23];
                            Point p = Line.Lerp(ps[27], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfUpperT")
                        {
                            Point p2 = ps[20];
                            Point p = Line.Lerp(ps[24], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfLowerB")
                        {
                            Point p2 = ps[22];
                            Point p = Line.Lerp(ps[26], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfLowerT")
                        {
                            Point p2 = ps[21];
                            Point p = Line.Lerp(ps[25], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineBottomOfLower")
                        {
                            Point p2 = ps[3];
                            Point p = Line.Lerp(ps[11], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineBottomOfLowerIn")
                        {
                            Point p2 = ps[4];
                            Point p = Line.Lerp(ps[12], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineTopOfLower")
                        {
                            Point p2 = ps[2];
                            Point p = Line.Lerp(ps[10], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineTopOfLowerIn")
                        {
                            Point p2 = ps[17];
                            Point p = Line.Lerp(ps[19], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineBottomOfUpper")
                        {
                            Point p2 = ps[0];
                            Point p = Line.Lerp(ps[8], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineBottomOfUpperIn")
                        {
                            Point p2 = ps[7];
                            Point p = Line.Lerp(ps[15], p2, interpolater);
                            value = p.ToString();
                            break;

                        }
                        if (name == "OnLineTopOfUpper")
                        {
                            Point p2 = ps[1];
                            Point p = Line.Lerp(ps[9], p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineTopOfUpperIn")
                        {
                            Point p2 = ps[16];
                            Point p = Line.Lerp(ps[18], p2, interpolater);
                            value = p.ToString();
                            break;
                        }

                        // The centre-line cases interpolate between the computed midpoints, not
                        // raw edge slots, and so follow the same lines as their search-line
                        // counterparts.
                        if (name == "OnLineCenterOfLower")
                        {
                            Point p2 = this.RightMiddlePointOfLower;
                            Point p = Line.Lerp(this.LeftMiddlePointOfLower, p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfUpper")
                        {
                            Point p2 = this.RightMiddlePointOfUpper;
                            Point p = Line.Lerp(this.LeftMiddlePointOfUpper, p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfMiddle")
                        {
                            Point p2 = this.RightTopPointOfMiddle;
                            Point p = Line.Lerp(this.LeftTopPointOfMiddle, p2, interpolater);
                            value = p.ToString();
                            break;
                        }
                        if (name == "OnLineCenterOfMiddleIn")
                        {
                            Point p2 = this.RightTopPointOfMiddleIn;
                            Point p = Line.Lerp(this.LeftTopPointOfMiddleIn, p2, interpolater);
                            value = p.ToString();
                            break;
                        }

                        // A name that matches nothing returns false and leaves value untouched.
                        GC.KeepAlive(this);
                        return false;
                    }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// パラメータ設定
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetParameter(string name, string value)
        {
            // The name is matched exactly as passed. The property setters do the rounding, the
            // Backup and the no-change checks.
            if (base.SetParameter(name, value))
            {
                return true;
            }

            switch (name)
            {
                #region - 設定 -

                // Normal has no case here, so it is read-only through parameters. Vector and
                // YVector go through their setters, which negate the value before storing it.
                case "Vector":
                    {
                        Point p = Point.Parse(value);
                        this.Vector = p;
                        break;
                    }
                case "YVector":
                    {
                        Point p = Point.Parse(value);
                        this.YVector = p;
                        break;
                    }
                case "PenColor":
                    {
                        this.PenColor = StringConvert.ToInt16(value);
                        break;
                    }
                case "PenWidth":
                    {
                        this.PenWidth = StringConvert.ToInt16(value);
                        break;
                    }
                case "PenPattern":
                    {
                        this.PenPattern = StringConvert.ToInt16(value);
                        break;
                    }
                case "HatchStyleType":
                    {
                        this.HatchStyleType = StringConvert.ToInt16(value);
                        break;
                    }
                case "HatchPitch":
                    {
                        this.HatchPitch = StringConvert.ToSingle(value);
                        break;
                    }
                case "HatchWidth":
                    {
                        this.HatchWidth = StringConvert.ToInt16(value);
                        break;
                    }
                case "Paint":
                    {
                        this.Paint = StringConvert.ToEnum<PaintFlags>(value);
                        break;
                    }
                case "CGColor":
                    {
                        this.CGColor = StringConvert.ToUInt32(value);
                        break;
                    }
                case "Length":
                    {
                        this.Depth = StringConvert.ToDouble(value);
                        break;
                    }
                case "SizeT1":
                    {
                        this.Thickness = StringConvert.ToDouble(value);
                        break;
                    }
                case "SizeT2":
                    {
                        this.Thickness = StringConvert.ToDouble(value);
                        break;
                    }
                case "SizeA":
                    {
                        this.HeightA = StringConvert.ToDouble(value);
                        break;
                    }
                case "SizeB":
                    {
                        this.HeightB = StringConvert.ToDouble(value);
                        break;
                    }
                // Both height names go through Interval, so a non-vertical member has its top
                // height set rather than its base height.
                case "Height":
                    {
                        this.Interval = StringConvert.ToDouble(value);
                        break;
                    }
                case "Height_NoCommand":		// "Height"
                    {
                        this.Interval = StringConvert.ToDouble(value);
                        break;
                    }
                case "TopHeight":
                    {
                        this.IntervalFromTop = StringConvert.ToDouble(value);
                        break;
                    }
                case "BottomHeight":
                    {
                        this.IntervalFromBottom = StringConvert.ToDouble(value);
                        break;
                    }
                case "BaseFloorName":
                    {
                        this.BaseFloorName = value;
                        break;
                    }
                // Parses a size label and updates HeightA, HeightB and Thickness together through
                // the LightGaugeSteelSize setter.
                case "LightGaugeSteelSizeAntiVibrarion":
                    {
                        this.LightGaugeSteelSize = value;
                        break;
                    }
                case "HaveBrokenLine":
                    {
                        this.HaveBrokenLine = StringConvert.ToBoolean(value);
                        break;
                    }
                // -----

                case "BasePoint":
                    {
                        Point p = Point.Parse(value);
                        this.BasePoint = p;
                        break;
                    }
                // Unknown names return false without changing anything.
                default:
                    GC.KeepAlive(this);
                    return false;
                #endregion

            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 設定不備の確認
        /// </summary>
        /// <param name="errs"></param>
        /// <returns></returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Runs every check instead of stopping at the first failure, so errs gathers all
            // messages. A null errs still gives the combined result.
            bool b = true;
            // Lengths, thicknesses and sizes below 0.01 count as zero or negative.
            if (this.Depth < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            // The t1 and t2 checks both test the same Thickness, because one value drives both
            // primitive thicknesses. A bad thickness therefore adds two messages.
            if (this.Thickness < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズt1に0以下の数値は指定できません");
                }
            }
            if (this.Thickness < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズt2に0以下の数値は指定できません");
                }
            }

            if (this.HeightA < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }
            if (this.HeightB < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズBに0以下の数値は指定できません");
                }
            }

            // HeightA must be at least twice the thickness. For example, a thickness of 1.6 needs
            // HeightA of 3.2 or more. ModifyOnAxis enforces the same floor when dragging
            // TopPointOfLower.
            double sizeT2 = this.Thickness * 2;
            if (this.HeightA < sizeT2)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります");
                }
            }
            // HeightB must be at least the thickness. MeasureMove and ModifyOnAxis clamp to this
            // same floor.
            if (this.HeightB < this.Thickness)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります");
                }
            }

            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// 他モジュールの持つパラメータの参照名を取得する
        /// </summary>
        /// <returns></returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Names that other entities may link to. The list is the property-ID list without
            // Route.LightGaugeSteelType and Geometry.BasePoint.
            StringCollection ps = base.GetParameterNamesOfParameterLink();

            ps.Add("Design.PenColor");
            ps.Add("Design.PenWidth");
            ps.Add("Design.PenPattern");
            ps.Add("Design.HatchStyleType");
            ps.Add("Design.HatchPitch");
            ps.Add("Design.HatchWidth");
            ps.Add("Design.Paint");
            ps.Add("Design.CGColor");
            ps.Add("Route.Length");
            ps.Add("Route.Height_NoCommand");
            ps.Add("Route.TopHeight");
            ps.Add("Route.BottomHeight");
            ps.Add("Route.BaseFloorName");
            ps.Add("Route.LightGaugeSteelSizeAntiVibrarion");
            ps.Add("Display.HaveBrokenLine");
            ps.Add("FormatedString.FormatedSize");

            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// プロパティIDの列挙
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The property IDs shown for editing. Each one has a matching case in
            // GetPropertyState.
            StringCollection ps = base.GetPropertyIDs(arg);

            ps.Add("Design.PenColor");
            ps.Add("Design.PenWidth");
            ps.Add("Design.PenPattern");
            ps.Add("Design.HatchStyleType");
            ps.Add("Design.HatchPitch");
            ps.Add("Design.HatchWidth");
            ps.Add("Design.Paint");
            ps.Add("Design.CGColor");
            ps.Add("Route.LightGaugeSteelType");
            ps.Add("Route.Length");
            ps.Add("Route.Height_NoCommand");
            ps.Add("Route.TopHeight");
            ps.Add("Route.BottomHeight");
            ps.Add("Route.BaseFloorName");
            ps.Add("Route.LightGaugeSteelSizeAntiVibrarion");
            ps.Add("Display.HaveBrokenLine");
            ps.Add("FormatedString.FormatedSize");
            ps.Add("Geometry.BasePoint");

            GC.KeepAlive(this);
            return ps;
        }

        /// <summary>
        /// 別状態のアイテムはnull以外を返す
        /// </summary>
        /// <param name="propertyID"></param>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Only IDs the base class leaves at None are decided here. An ID not listed keeps
            // None.
            DbEntity.PropertyState state = base.GetPropertyState(propertyID);
            if (state == DbEntity.PropertyState.None)
            {
                switch (propertyID)
                {
                    case "Design.PenColor":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Design.PenWidth":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Design.PenPattern":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Design.HatchStyleType":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Design.HatchPitch":
                        // Pitch and width are editable only while a hatch type above 0 is in use.
                        // Otherwise they are shown read-only.
                        state = (this.HatchStyleType > 0) ? DbEntity.PropertyState.Normal : DbEntity.PropertyState.ReadOnly;
                        break;
                    case "Design.HatchWidth":
                        state = (this.HatchStyleType > 0) ? DbEntity.PropertyState.Normal : DbEntity.PropertyState.ReadOnly;
                        break;
                    case "Design.Paint":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Design.CGColor":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.LightGaugeSteelType":
                        state = DbEntity.PropertyState.ReadOnly;
                        break;
                    case "Route.Length":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.Height_NoCommand":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.TopHeight":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.BottomHeight":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.BaseFloorName":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.LightGaugeSteelSizeAntiVibrarion":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Display.HaveBrokenLine":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "FormatedString.FormatedSize":
                        state = DbEntity.PropertyState.ReadOnly;
                        break;

                    case "Geometry.BasePoint":
                        state = DbEntity.PropertyState.Normal;
                        break;
                }
            }

            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// 測定アイテム名一覧取得
        /// </summary>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // Offers the four long flange edges, top and bottom of each flange, as measurement
            // lines. The names match the on-line cases in GetParameter and CreateSearchPoints.
            StringCollection col = new StringCollection();

            col.Add("Line." + "OnLineTopOfUpper");
            col.Add("Line." + "OnLineBottomOfUpper");
            col.Add("Line." + "OnLineTopOfLower");
            col.Add("Line." + "OnLineBottomOfLower");

            GC.KeepAlive(this);
            return col;
        }
        #endregion

        // ----------
        #region - IDrawEntity メンバ -
        /// <summary>
        /// 描画用のエンティティを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic draw entity means the base class has decided not to draw, and null is
            // passed back unchanged.
            DrawEntity de = this.CreateBasicDrawEntity(drawingSurface);
            if (de == null)
            {
                return null;
            }

            // Check mode computes one colour from the base point.
            // GetDrawingsComparisonAndCheckModePrimitive then applies it to every drawn primitive.
            Color checkColor = Color.Empty;
            if (this.CheckMode)
            {
                Point basePoint = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(basePoint);
            }

            bool fClipped = false;
            #region - モード -
            // Drawing in a temporary colour skips the clip check, so this member is drawn whole.
            // Otherwise the viewport clip is applied.
            byte clipCheck = (byte)(de.TemporaryColor ? 0 : 1);
            PrimitiveList ps = this.GetPrimitives(drawingSurface, clipCheck == 1, ref fClipped);
            // When clipping removed something and the surface asks to show clipped parts, the
            // unclipped shape is drawn first from clones. Those clones have pen colour 1000 and
            // HL_NoneHiddenLine set, and the clipped result is drawn over them.
            if (fClipped && this.IsShowClipped(drawingSurface))
            {
                PrimitiveList ps2 = this.GetPrimitives(drawingSurface, false);
                foreach (Primitive p in ps2)
                {
                    Primitive p2 = p.Clone();
                    p2.HL_NoneHiddenLine = true;
                    p2.SetPenColor((short)1000);
                    p2.AddDrawItemsToDrawEntity(de, drawingSurface);
                }
            }
            // Each visible piece may be replaced by a comparison or check-mode variant before its
            // draw items are added.
            foreach (Primitive p in ps)
            {
                Primitive sourcePrimitive = this.GetDrawingsComparisonAndCheckModePrimitive(p, checkColor);
                sourcePrimitive.AddDrawItemsToDrawEntity(de, drawingSurface);
            }
            #endregion

            GC.KeepAlive(this);
            return de;
        }

        /// <summary>
        /// エクスポート用ビューポートのプリミティブの作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Export always applies the viewport clip. It clones each piece before any colour
            // change, so the live primitive, which GetPrimitives can return directly, is never
            // recoloured.
            ExportPrimitives p = this.CreateBasicExportPrimitives(drawingSurface);
            if (p == null)
            {
                return null;
            }

            Color checkColor = Color.Empty;
            if (this.CheckMode)
            {
                Point basePoint = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(basePoint);
            }

            #region - モード -
            PrimitiveList ps = this.GetPrimitives(drawingSurface, true);
            foreach (Primitive p2 in ps)
            {
                Primitive primitive = p2.Clone();

                if (this.CheckMode)
                {
                    primitive.SetPenColor(checkColor);
                }
                p.Add(primitive);
            }
            #endregion

            GC.KeepAlive(this);
            return p;
        }
        #endregion

        // ----------
        #region - ICreateSearchPoint -
        /// <summary>
        /// 参照データの作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Registers named snap points and snap lines. The names match GetParameter cases, so a
            // snapped point can be read back by name, for example in MeasureMove.
            SearchPoints sps = new SearchPoints();

            sps.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            sps.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            sps.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            sps.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);

            sps.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            sps.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            sps.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            sps.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);

            sps.AddPoint("LeftPoint", this.LeftPoint, drawingSurface);
            sps.AddPoint("RightPoint", this.RightPoint, drawingSurface);

            // -----

            PointArray ps = this.primitive.Edges;


            // Each line is built as Line(p2, p). Its start is therefore the second slot written,
            // for example slot 2 and then slot 3 for OnLineRightOfLower.
            Point p;
            p = ps[3];
            Point p2 = ps[2];
            Line l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfLower", l, drawingSurface);


            p = ps[2];
            p2 = ps[10];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineTopOfLower", l, drawingSurface);

            p = ps[11];
            p2 = ps[10];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfLower", l, drawingSurface);

            p = ps[3];
            p2 = ps[11];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineBottomOfLower", l, drawingSurface);

            p = ps[0];
            p2 = ps[1];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfUpper", l, drawingSurface);

            p = ps[1];
            p2 = ps[9];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineTopOfUpper", l, drawingSurface);

            p = ps[8];
            p2 = ps[9];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfUpper", l, drawingSurface);

            p = ps[0];
            p2 = ps[8];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineBottomOfUpper", l, drawingSurface);



            p = ps[3];
            p2 = ps[0];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfMiddleBottom", l, drawingSurface);

            p = ps[2];
            p2 = ps[1];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfMiddleTop", l, drawingSurface);

            p = ps[10];
            p2 = ps[9];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfMiddleTop", l, drawingSurface);

            p = ps[11];
            p2 = ps[8];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfMiddleBottom", l, drawingSurface);


            // The "In" lines use the inner edge slots. Their start and end slots match the
            // corresponding "In" cases in GetParameter.
            p = ps[4];
            p2 = ps[17];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfLowerIn", l, drawingSurface);

            p = ps[17];
            p2 = ps[19];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineTopOfLowerIn", l, drawingSurface);

            p = ps[12];
            p2 = ps[19];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfLowerIn", l, drawingSurface);

            p = ps[4];
            p2 = ps[12];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineBottomOfLowerIn", l, drawingSurface);

            p = ps[7];
            p2 = ps[16];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfUpperIn", l, drawingSurface);

            p = ps[16];
            p2 = ps[18];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineTopOfUpperIn", l, drawingSurface);

            p = ps[15];
            p2 = ps[18];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfUpperIn", l, drawingSurface);

            p = ps[7];
            p2 = ps[15];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineBottomOfUpperIn", l, drawingSurface);




            // The centre-line slots (20–27) are the same ones the clip code and GetMinSteelLength
            // use, so all three must change together.
            p = ps[23];
            p2 = ps[27];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfUpperB", l, drawingSurface);

            p = ps[20];
            p2 = ps[24];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfUpperT", l, drawingSurface);

            p = ps[22];
            p2 = ps[26];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfLowerB", l, drawingSurface);
            p = ps[21];
            p2 = ps[25];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfLowerT", l, drawingSurface);

            p = ps[22];
            p2 = ps[23];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfMiddleCenterB", l, drawingSurface);

            p = ps[21];
            p2 = ps[20];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineRightOfMiddleCenterT", l, drawingSurface);

            p = ps[26];
            p2 = ps[27];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfMiddleCenterB", l, drawingSurface);

            p = ps[25];
            p2 = ps[24];
            l = new Line(p2, p);
            sps.AddOnLine("OnLineLeftOfMiddleCenterT", l, drawingSurface);

            // The last four lines join computed midpoints rather than raw slots, running from the
            // left-side point to the right-side point.
            p = this.RightMiddlePointOfLower;
            p2 = this.LeftMiddlePointOfLower;
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfLower", l, drawingSurface);

            p = this.RightMiddlePointOfUpper;
            p2 = this.LeftMiddlePointOfUpper;
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfUpper", l, drawingSurface);

            p = this.RightTopPointOfMiddle;
            p2 = this.LeftTopPointOfMiddle;
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfMiddle", l, drawingSurface);

            p = this.RightTopPointOfMiddleIn;
            p2 = this.LeftTopPointOfMiddleIn;
            l = new Line(p2, p);
            sps.AddOnLine("OnLineCenterOfMiddleIn", l, drawingSurface);

            GC.KeepAlive(this);
            return sps;
        }
        #endregion

        // ----------
        #region - ICreateTracker メンバ -
        /// <summary>
        /// トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Creates two axis trackers at the ends, then one rotate tracker and one move tracker
            // at the base point. The tracker names are the ones ModifyOnAxis switches on.
            Trackers ts = new Trackers();

            // 左側
            Tracker t;
            // The left tracker drags along -Vector and the right one along +Vector. ModifyOnAxis
            // receives a positive value as lengthening from that end.
            Point axis = this.Vector * -1;		// 負数

            Point startPoint = this.LeftPoint;
            Point axAnchorPoint = this.LeftPoint;
            t = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", axAnchorPoint, startPoint, axis);
            ts.Add(t);

            // 右側
            axis = this.Vector;

            startPoint = this.RightPoint;
            axAnchorPoint = this.RightPoint;
            t = this.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", axAnchorPoint, startPoint, axis);
            ts.Add(t);



            // The rotation is about the base point. Its reference angle comes from the normal and
            // Vector, so the dial starts aligned with the member.
            Point rotateCenter = this.BasePoint;
            Point rorateNormal = this.Normal;
            Point rotateBase = this.Vector;
            t = this.CreateRotateTracker(drawingSurface, rotateCenter, this.GetRotateTrackerAngle(rorateNormal, rotateBase, null));
            ts.Add(t);

            Point point = this.BasePoint;
            t = this.CreateMoveTracker(drawingSurface, point);
            ts.Add(t);

            GC.KeepAlive(this);
            return ts;
        }
        #endregion

        #region - IHiddenEntity メンバ -
        /// <summary>
        /// 隠線図形エンティティの作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="gap"></param>
        /// <returns></returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // The hidden-line entity uses the clipped pieces, so hidden-line output matches what
            // CreateDrawEntity shows in the viewport.
            HiddenEntity he = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (he == null)
            {
                return null;
            }
            PrimitiveList ps = this.GetPrimitives(drawingSurface, true);
            foreach (Primitive p in ps)
            {
                p.AddHiddenItemsToHiddenEntity(he, drawingSurface);
            }

            GC.KeepAlive(this);
            return he;
        }
        #endregion

        #region - IShadingEntity メンバ -

        /// <summary>影エンティティの作成</summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // 影に対応していないもの・影対象外クラスは、 return null;
            ShadingEntity se = base.CreateBasicShadingEntity(shadingDocument);
            // Shading uses the unclipped primitive. Null from the base class means this member
            // casts no shading.
            if (se == null)
            {
                return null;
            }
            // Check mode shades a clone with the check colour so the stored CG colour is left
            // alone. Otherwise the live primitive is used.
            if (this.CheckMode)
            {
                Primitive p = this.primitive.Clone();
                Point basePoint = this.BasePoint;
                Color displayCheckColor = this.GetDisplayCheckColor(basePoint);
                p.SetCGColor(displayCheckColor);
                p.AddShadingItemsToShadingEntity(se, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(se, (ShadingCreateSettings)shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return se;
        }

        #endregion

        // ----------
        #region - IModify メンバ -
        /// <summary>
        /// インスタンバウンディングボックスの取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only the centre is set: the midpoint of the upper right-top and upper left-bottom
            // corners. The box's size is left at its default.
            Box box = new Box();

            Point lbpU = this.LeftBottomPointOfUpper;
            Point center = (this.RightTopPointOfUpper + lbpU) * 0.5;

            box.Center = center;
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// バウンディングボックス取得
        /// </summary>
        /// <returns></returns>
        public override Box GetBoundingBox()
        {
            // The real extent used for general queries comes from the primitive. The Depth getter
            // reads the same box.
            Box box = this.primitive.GetBoundingBox();

            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// バウンディングボックスが指定ビューポートボックスと交差しているか
        /// </summary>
        /// <param name="clipBox"></param>
        /// <returns></returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Tests the same base line that GetPrimitives clips. A member counts as intersecting
            // only when that line crosses the clip box.
            bool isect;

            Line baseLine = this.GetClipBaseLine();
            isect = clipBox.Intersects(baseLine);

            GC.KeepAlive(this);
            return isect;
        }
        #endregion

        #region - IExpSelManagerable メンバ - 

        /// <summary>Expフォルダ内のグループ分けに使用できる名前</summary>
        public override bool IsExpSelItem()
        {
            // Always takes part in Exp folder grouping, grouped by floor, then entity type, then
            // size.
            return true;
        }

        /// <summary>Expフォルダ内のグループ分け時、使用するフロア名</summary>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }

        /// <summary>Expフォルダ内のグループ分け時の、属グループ名</summary>
        public override string GetExpSelGroup()
        {
            return this.EntityType;
        }

        /// <summary>Expフォルダ内のグループ分け時の、属グループ内の属アイテム名</summary>
        public override string GetExpSelItem()
        {
            // Combines the type code with HeightA × HeightB × Thickness. For example, 19, 25 and
            // 0.5 give the type code, a backslash, then "19×25×0.5".
            string text = EntityType + "\\" + HeightA + "×" + HeightB + "×" + Thickness;

            GC.KeepAlive(this);
            return text;
        }


        #endregion

        // ----------
        #region - IInterference メンバ -
        /// <summary>
        /// 干渉探査用法線取得
        /// </summary>
        /// <returns></returns>
        public override Point GetInterferenceNormal()
        {
            // Interference checks use the same Normal and Vector as everything else on the entity,
            // not the primitive's raw axes.
            return this.Normal;
        }

        /// <summary>
        /// 干渉探査用方向ベクター取得
        /// </summary>
        /// <returns></returns>
        public override Point GetInterferenceVector()
        {
            return this.Vector;
        }
        #endregion

        // ----------
        #region - IMove メンバ -
        /// <summary>
        /// 平行移動
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Move(MoveArg arg)
        {
            // One Backup covers the whole move, and the primitive shifts directly without going
            // through the BasePoint setter.
            this.Backup();

            primitive.Move(arg.MoveVector);

            GC.KeepAlive(this);
        }
        #endregion

        // ----------
        #region - IRotate メンバ -
        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Rotate(RotateArg arg)
        {
            // Translates so that arg.BasePoint sits at the origin, applies the matrix, then
            // translates back. The rotation therefore turns about arg.BasePoint rather than the
            // world origin.
            this.Backup();

            // 基点にあわせる
            Point v = -arg.BasePoint;
            primitive.Move(v);

            // 回転
            primitive.Rotate(arg.RotateMatrix);

            // 基点に戻す
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion

        // ----------
        #region - IScale メンバ -
        /// <summary>
        /// 拡大
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Scale(ScaleArg arg)
        {
            // Scales about arg.BasePoint by the same translate, apply and translate-back sequence
            // as Rotate. Dropping either move would scale about the origin.
            this.Backup();

            // 基点にあわせる
            Point v = -arg.BasePoint;
            primitive.Move(v);

            // 拡大
            primitive.Scale(arg.Scale);

            // 基点に戻す
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion

        #region - IReverse メンバ -
        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Reverse(ReverseArg arg)
        {
            // Mirrors about arg.BasePoint along the selected axes, using the same translate-in,
            // apply, translate-out order.
            this.Backup();

            // 基点にあわせる
            Point v = -arg.BasePoint;
            primitive.Move(v);

            // 反転
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            // 基点に戻す
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion

        // ----------
        #region - IMeasure メンバ -
        /// <summary>
        /// 移動による計測値編集
        /// </summary>
        /// <param name="arg"></param>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Resizes the member so that the point named by MovePointName moves while
            // BasePointName stays put. Both names are resolved to coordinates through
            // GetParameter.
            string s = null;

            // The same point for both names gives no measurable distance, so nothing changes.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Backup is recorded before the names are resolved. A later false return still follows
            // the Backup.
            this.Backup();

            s = null;
            // A name GetParameter does not know makes the call fail. Names can include a bracketed
            // fraction for on-line points.
            if (!this.GetParameter(arg.BasePointName, ref s))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point bp = Point.Parse(s);

            if (!this.GetParameter(arg.MovePointName, ref s))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point mp = Point.Parse(s);

            Point v = this.Vector;
            Point n = this.Normal;

            // Only multi-axis measures are handled. Any other axis type leaves the entity
            // unchanged.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (arg.GetAxisType(n, v) > MeasureArg.AxisTypes.AXIS_Y)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Models the member's side face as a rectangle: width is the length along Vector,
            // height is HeightB, and its centre is offset from the base point by half of HeightB
            // against YVector.
            Rectangle rect = new Rectangle();
            Point p = (this.YVector * -1) * (this.HeightB * 0.5);
            rect.Center = (this.BasePoint + p);
            rect.Width = this.Depth;
            rect.Height = this.HeightB;
            rect.Normal = this.Normal;
            rect.Vector = this.Vector;

            if (!arg.MeasureMoveRectangle(ref rect, bp, mp))
            {
                GC.KeepAlive(this);
                return false;
            }

            // The height is clamped to at least the thickness, the same floor CheckParameters
            // requires for HeightB.
            if (rect.Height < this.Thickness)
            {
                rect.Height = this.Thickness;
            }

            // Length and HeightB are written through their setters, so both are rounded and
            // recorded as changes.
            this.Depth = rect.Width;
            this.HeightB = rect.Height;

            // The new base point is the midpoint of the rectangle's first two edge points.
            Point p2 = (rect.get_Edge(0) + rect.get_Edge(1)) / 2;
            this.BasePoint = p2;

            GC.KeepAlive(this);
            return true;
        }
        #endregion

        // -----
        #region - ICreatePrimitiveList -
        /// <summary>
        /// プリミティブリストの作成
        /// </summary>
        /// <returns></returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // Returns a clone, so callers can change the list without touching this entity's
            // geometry.
            PrimitiveList list = new PrimitiveList();

            list.Add(this.primitive.Clone());

            GC.KeepAlive(this);
            return list;
        }
        #endregion

        // -----
        #region - IModifyOnAxis -
        /// <summary>
        /// 指定軸上での編集
        /// </summary>
        /// <param name="arg"></param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Handles dragging an end tracker (LeftPoint, RightPoint) or a size tracker
            // (TopPointOfLower, BottomPointOfUpper, BottomPointOfLower). Other names only record
            // the Backup.
            this.Backup();

            switch (arg.Name)
            {
                case "LeftPoint":
                case "RightPoint":
                    // Centre mode grows both ends equally, so the length changes by twice the
                    // dragged value. For example, Depth 1000 and Value 50 give 1100.
                    if (arg.basePointIsCenter)
                    {
                        double dif = arg.Value * 2;
                        double length = this.Depth + dif;
                        // The new depth is applied to the primitive before GetMinSteelLength, so
                        // the fold check measures the new shape and not the old one.
                        primitive.Depth = length;

                        // A negative minimum means some segment turned backwards. Subtracting it
                        // lengthens the member by that amount so the shape stays unfolded.
                        double minValue = this.GetMinSteelLength();
                        // マイナス値になったら補正する
                        if (minValue < 0)
                        {
                            length = length - minValue;
                        }
                        this.Depth = length;
                    }
                    else
                    {
                        // One-end mode keeps the other end fixed. The original length is kept so
                        // the base point can be shifted by half of the change.
                        double orgLength = this.Depth;

                        double dif = arg.Value;
                        double length = this.Depth + dif;
                        primitive.Depth = length;

                        double minValue = this.GetMinSteelLength();
                        // マイナス値になったら補正する
                        if (minValue < 0)
                        {
                            length = length - minValue;
                        }

                        // 右側を操作している？
                        if (arg.Name == "RightPoint")
                        {
                            // 右から移動していたら
                            Point of = this.Vector * ((orgLength - length) * 0.5);
                            // Example: orgLength 1000 and length 1100 give of = Vector × -50, so
                            // the base point moves 50 along +Vector. The right end then advances
                            // 100 while the left end stays put.
                            Point v = this.BasePoint - of;
                            this.BasePoint = v;
                        }
                        else
                        {
                            // 左から移動していたら
                            Point of = this.Vector * ((orgLength - length) * 0.5);
                            // Example: the same values move the base point 50 along -Vector, so
                            // the left end extends 100 and the right end stays put.
                            Point v = this.BasePoint + of;
                            this.BasePoint = v;
                        }

                        this.Depth = length;
                    }
                    break;
                case "TopPointOfLower":
                    {
                        double value = arg.Value;

                        // HeightA is updated from the dragged value through
                        // Calc.GetAboveMinimumValue, then held at no less than twice the
                        // thickness.
                        this.HeightA = Calc.GetAboveMinimumValue(false, this.HeightA, value);

                        // 相当位置が逆転したら「アップ位置にバウンド」
                        double minVal = this.Thickness * 2;
                        if (this.HeightA < minVal)
                        {
                            this.HeightA = this.Thickness * 2;
                        }

                        break;
                    }
                case "BottomPointOfUpper":
                case "BottomPointOfLower":
                    {
                        double value = arg.Value;

                        // Both bottom trackers change HeightB, which is then held at no less than
                        // the thickness.
                        this.HeightB = Calc.GetAboveMinimumValue(false, this.HeightB, value);
                        // 相当位置が逆転したら「アップ位置にバウンド」
                        if (this.HeightB < this.Thickness)
                        {
                            this.HeightB = this.Thickness;
                        }
                        break;
                    }
            }

            GC.KeepAlive(this);
        }
        #endregion

        // ----------
        #region - IRoute メンバ -
        /// <summary>
        /// ルート案内基点を取得
        /// </summary>
        /// <param name="connectCenter"></param>
        /// <returns></returns>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // The midpoint of StartPoint and EndPoint, which is the base point offset by half of
            // HeightB and half of HeightA. The connectCenter flag does not change the result.
            Point ep = this.EndPoint;
            Point sp = this.StartPoint;
            Point point = (sp + ep) * 0.5;

            GC.KeepAlive(this);
            return point;
        }
        #endregion

        // ----------
        #region - IFrameRoute -
        /// <summary>
        /// ルート方向ベクターを取得
        /// </summary>
        /// <returns></returns>
        public virtual Point GetFrameRouteVector()
        {
            // Route tools use the same axes as the rest of the entity: Vector along the length and
            // Normal across it.
            return this.Vector;
        }

        /// <summary>
        /// ルート法線ベクターを取得
        /// </summary>
        /// <returns></returns>
        public virtual Point GetFrameRouteNormal()
        {
            return this.Normal;
        }

        /// <summary>
        /// 形状幅取得（ルート平面図形の案内に使用)
        /// </summary>
        /// <returns></returns>
        public virtual double GetFrameShapeWidth()
        {
            // Width for route guidance is HeightB and height is HeightA. This is the same pairing
            // StartPoint and EndPoint use for the YVector and Normal offsets.
            return this.HeightB;
        }

        /// <summary>
        /// 形状高さ取得（ルート平面図形の案内に使用)
        /// </summary>
        /// <returns></returns>
        public virtual double GetFrameShapeHeight()
        {
            return this.HeightA;
        }

        /// <summary>
        /// ルート案内文字列の基点文字列
        /// </summary>
        /// <returns></returns>
        public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
        {
            // Route guidance text is always centred.
            return ValleLia.Drawing.Text.Alignment.Center;
        }
        #endregion

        // ----------
        #region - IStretch メンバ -
        /// <summary>
        /// ストレッチ
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Stretch(StretchArg arg)
        {
            // Stretches one end by the component of the move along the member.
            // arg.SelectRange.StretchDirection decides whether to act, and through isPlus which
            // end is being stretched.
            double length;

            bool isPlus = false;
            Point start, end, p;

            end = this.EndPoint;
            start = this.StartPoint;
            // The member changes only when the selection range grips it. Otherwise the whole
            // method does nothing.
            if (arg.SelectRange.StretchDirection(start, end, ref isPlus))
            {
                start = this.StartPoint;
                end = this.EndPoint;

                Point dif = end - start;
                Point v = dif.UnitVector();
                // Only the part of the move vector along the member counts. Sideways motion is
                // ignored.
                double component = arg.MoveVector.ComponentsOfVector(v);

                double dist;

                // isPlus reverses the sign. For example, a component of 200 shortens the member by
                // 200 when isPlus is true and lengthens it by 200 when it is false.
                if (isPlus)
                {
                    dist = -component;
                }
                else
                {
                    dist = component;
                }

                length = this.Depth + dist;

                // Holds the length at no less than GetEdgeLength, so stretching cannot shrink the
                // member below its edge-pair span.
                double minLen = this.GetEdgeLength();

                if (length < minLen)
                {
                    length = minLen;
                }

                // delete?
                if (length < 0.01)
                {
                    // A result under 0.01 deletes the member and returns immediately, leaving
                    // position and length untouched.
                    this.Delete();
                    return;
                }

                // Shifts the base point by half the length change so that the end opposite the
                // dragged one stays put. For example, Depth 1000, isPlus false and component 200
                // give length 1200 and a shift of 100 along Vector, so StartPoint stays at -500.
                Point of = (this.Vector * ((this.Depth - length) * 0.5));
                if (isPlus)
                {
                    p = of;
                }
                else
                {
                    p = -of;
                }
                Point v2 = this.BasePoint + p;
                this.BasePoint = v2;

                this.Depth = length;
            }

        }
        #endregion

        // ----------
        #region - IStaticUpdate メンバ -

        /// <summary>指定の図形と自身が近接したものか</summary>
        public override bool IsNearShape(Entity entity)
        {
            // Only another anti-vibration member can count as near. Any other entity type returns
            // false.
            var sEntity = entity as LightGaugeSteelOfAntiVibrarionType;
            if (sEntity == null)
            {
                return false;
            }

            // check values
            // 基点(端点・中心)・ベクトル・法線ベクトル・長さ、が一致するとき近接とみなす

            SteelOfCType a, b;
            a = this.primitive;
            b = sEntity.primitive;

            // An external member is compared at its placed position. A clone is moved by its
            // ExternalBasePoint so the stored primitive is not changed.
            if ( this.IsExternal )
            {
	            a = (SteelOfCType) a.Clone();
	            a.Move( this.ExternalBasePoint );
            }

            if ( entity.IsExternal )
			{
                b = (SteelOfCType)b.Clone();
				b.Move(entity.ExternalBasePoint);
			}

            // The primitives decide nearness themselves with a tolerance of 0.001. The Japanese
            // comment above names base point, vector, normal and length as the values expected to
            // match.
            if (!a.IsNear(b, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            
            return true;
        }

        #endregion
    }

}
