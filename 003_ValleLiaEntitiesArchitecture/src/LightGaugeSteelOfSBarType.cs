/*
 * Wraps one lipped-steel section primitive as a drawable entity for a light-gauge steel single
 * bar. Every style and size property reads from that single primitive and writes to it, and
 * setters that change a value call Backup first. The entity's axes are the primitive's axes
 * renamed and negated: entity Vector is the negated primitive Normal, YVector is the negated
 * primitive Vector, and Normal is the primitive YVector. The bar's length runs along Vector, and
 * BasePoint sits midway along it. Corner, lip and inner-edge points are taken from fixed slots of
 * the primitive's Edges array, and GetLine turns them into named lines; GetParameter,
 * CreateSearchPoints and GetMeasureIDs expose the same names, so a picked point or line can be
 * resolved back to coordinates. Drawing, export and hidden-line output go through GetPrimitives,
 * which clips the bar's axis segment against the viewport and rebuilds shortened copies of the
 * primitive, while shading uses the whole primitive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// Marked serializable, so both instance fields, the primitive and the floor name, are carried
    /// along when the runtime serializes an instance; binary serialization then also requires
    /// SteelOfLipType to be serializable.
    /// </summary>
    [Serializable()]
    public class LightGaugeSteelOfSBarType : CommonEntity
    , IMove, IRotate, IScale, IReverse
    , ICreatePrimitiveList
    , IMeasure
    , IModifyOnAxis
    , IDeleteRange, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IStretch
    {
        #region フィールド
        /// <summary>
        /// Single store for the geometry and for the pen, hatch and colour settings. Only the
        /// constructor assigns it; Copy and Read fill the existing object rather than replacing it.
        /// </summary>
        SteelOfLipType primitive;
        /// <summary>
        /// Explicitly chosen floor name. Null or empty means BaseFloorName derives the floor from
        /// the base point's height on every read. Write persists this raw value and Copy copies it.
        /// </summary>
        string baseFloorName;
        #endregion フィールド

        /// <summary>
        /// Passed to the primitive's Read and Write as the key prefix and prepended to the default
        /// item-name link text, so changing it changes the keys that stored data is read under.
        /// </summary>
        const string ItemNamePrefix = "";

        #region コンストラクタ
        //Constructor
        public LightGaugeSteelOfSBarType()
            : base()
        {
            // Created before any property can run, because every property below delegates to it.
            primitive = new SteelOfLipType();
        }
        #endregion コンストラクタ

        #region プロパティ
        /// <summary>
        /// Entity normal is the primitive's YVector, not negated. There is no setter, and
        /// SetParameter has no Normal entry either; it changes only through the transform methods
        /// or through changes to the primitive's own axes.
        /// </summary>
        public Point Normal
        {
            get
            {
                Point ret = primitive.YVector;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Length direction of the bar, exposed as the negation of the primitive's Normal.
        /// GetClipBaseLine, StartPoint and EndPoint all depend on this sign.
        /// </summary>
        public Point Vector
        {
            get
            {
                Point ret = -(primitive.Normal);
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // An equal value returns before Backup, so assigning the current direction records
                // nothing. Otherwise the negation is stored back, and reading Vector straight
                // after returns the assigned value.
                if (Vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Point vectorBack = -(value);
                primitive.Normal = vectorBack;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Cross direction of the section, exposed as the negation of the primitive's Vector.
        /// HeightB is measured along it in StartPoint, EndPoint and MeasureMove.
        /// </summary>
        public Point YVector
        {
            get
            {
                Point ret = -(primitive.Vector);
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (YVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Point normalBack = -(value);
                primitive.Vector = normalBack;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The pen, hatch-width and colour setters share one pattern: compare with the primitive's
        /// current value and call Backup only when it differs, so an unchanged assignment leaves no
        /// backup behind.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            set
            {
                if (primitive.PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }
        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                if (primitive.PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }
        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (primitive.PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }
        /// <summary>
        /// HatchStyle is the raw style ID. Changing it also overwrites HatchPitch with that style's
        /// default pitch from the application hatch table, which discards any custom pitch set
        /// earlier.
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                if (primitive.HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle = value;
                    float pitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    primitive.HatchPitch = pitch;
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// The type is not stored. Each read derives it from the current style ID through the hatch
        /// table.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short ret = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Picks the style ID nearest to the requested type at the current effective pitch.
                // If that ID equals the current one, nothing changes and no Backup is taken.
                short next = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle != next)
                {
                    Backup();
                    primitive.HatchStyle = next;
                    SteelOfLipType prim = primitive;
                    short styleID = prim.HatchStyle;
                    // A positive style whose stored pitch is below 0.1 is given the style's
                    // default pitch. A style ID of 0 or below keeps whatever pitch is stored.
                    if (styleID > 0 && prim.HatchPitch < 0.1f)
                    {
                        float pitch = Application.HatchStyles.GetHatchPitch(styleID);
                        primitive.HatchPitch = pitch;
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// A stored pitch below 0.1 counts as unset, and the getter then returns the style's
        /// default pitch. For example, a stored 0 with a style whose table pitch is 2.5 reads as
        /// 2.5, while a stored 3.0 reads as 3.0.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float pitch;
                SteelOfLipType prim = primitive;
                pitch = prim.HatchPitch;
                if (pitch < 0.1f)
                {
                    short styleID = prim.HatchStyle;
                    pitch = Application.HatchStyles.GetHatchPitch(styleID);
                }
                GC.KeepAlive(this);
                return pitch;
            }
            set
            {
                // Values below 0.1 are ignored, and so is the current value. This setter therefore
                // cannot put the pitch back into the unset range.
                if (primitive.HatchPitch != value
                    && !(value < 0.1f))
                {
                    Backup();
                    primitive.HatchPitch = value;
                    // After the new pitch is stored, the style ID is resolved again from the
                    // current type and the new effective pitch. The ID can change here even though
                    // the type stays the same.
                    primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// A stored width of 0 reads as 1. The setter rejects 0, so a zero width only reaches the
        /// primitive through other paths such as Read or Copy.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = primitive.HatchWidth;
                int retValue;
                if (hatchWidth == 0)
                {
                    retValue = 1;
                }
                else
                {
                    retValue = hatchWidth;
                }
                return (short)retValue;
            }
            set
            {
                if (primitive.HatchWidth != value
                    && value != 0)
                {
                    Backup();
                    primitive.HatchWidth = value;
                }
            }
        }
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags ret = primitive.Paint;
                GC.KeepAlive(this);
                return ret;
            }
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
        public override uint CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            set
            {
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }
        /// <summary>
        /// Length of the bar. The getter measures the primitive's bounding box instead of returning
        /// the stored primitive.Depth; Length in GetParameter and the aggregate length both use
        /// this measured value.
        /// </summary>
        public double Depth
        {
            get
            {
                Box box = primitive.GetBoundingBox();
                GC.KeepAlive(this);
                return box.Depth;
            }
            set
            {
                // Rounded with Calc.RoundEntity before the comparison, so an input that rounds to
                // the current length does nothing.
                value = Calc.RoundEntity(value);
                if (Depth != value)
                {
                    Backup();
                    primitive.Depth = value;
                    // Sets the stored depth, measures the bounding box again and adds the
                    // shortfall. For example, if 1000 is requested and the box then measures 990,
                    // dif is 10 and the stored depth becomes 1010.
                    double dif;
                    SteelOfLipType prim = primitive;
                    dif = value - Depth;
                    primitive.Depth = prim.Depth + dif;
                }
            }
        }
        /// <summary>
        /// Rounded like the other sizes but not range-checked here. CheckParameters reports values
        /// below 0.01 and the ratio rules that involve thickness.
        /// </summary>
        public double Thickness
        {
            get
            {
                return primitive.Thickness;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.Thickness != value)
                {
                    Backup();
                    primitive.Thickness = value;
                }
            }
        }
        /// <summary>
        /// Section height along Normal, used for the offsets in StartPoint and EndPoint and
        /// returned by GetFrameShapeHeight. CheckParameters requires it to be at least twice
        /// HeightLip.
        /// </summary>
        public double HeightA
        {
            get
            {
                return primitive.HeightA;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (HeightA != value)
                {
                    Backup();
                    primitive.HeightA = value;
                }
            }
        }
        /// <summary>
        /// Section width along YVector, used by StartPoint, EndPoint, MeasureMove and
        /// GetFrameShapeWidth. CheckParameters requires it to be at least twice Thickness.
        /// </summary>
        public double HeightB
        {
            get
            {
                return primitive.HeightB;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.HeightB != value)
                {
                    Backup();
                    primitive.HeightB = value;
                }
            }
        }
        /// <summary>
        /// Lip size. CheckParameters requires it to be at least Thickness, and at most half of
        /// HeightA by the HeightA rule.
        /// </summary>
        public double HeightLip
        {
            get
            {
                return primitive.HeightLip;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.HeightLip != value)
                {
                    Backup();
                    primitive.HeightLip = value;
                }
            }
        }
        /// <summary>
        /// The reported height depends on direction. When Vector is neither near 0 nor near 180
        /// degrees from the Z axis, the bar is not vertical and the top height is returned; when it
        /// is vertical, the base point's height above its floor is returned instead.
        /// </summary>
        public double Interval
        {
            get
            {
                double ang = Point.Angle(Vector, Point.ZVector);
                if (!Calc.IsNearZero(ang) && !Calc.IsNearValue(ang, 180))
                {
                    GC.KeepAlive(this);
                    return IntervalFromTop;
                }
                else
                {
                    Point basePoint = BasePoint;
                    // For a vertical bar the base point is midway along the length, so this is the
                    // height of the bar's middle relative to BaseFloorName's level.
                    double interval
                        = FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
                    GC.KeepAlive(this);
                    return interval;
                }
            }
            set
            {
                // Backup runs unconditionally, even for an unchanged value. In the non-vertical
                // branch the IntervalFromTop setter takes another one.
                Backup();
                double ang = Point.Angle(Vector, Point.ZVector);
                if (!Calc.IsNearZero(ang) && !Calc.IsNearValue(ang, 180))
                {
                    IntervalFromTop = value;
                }
                else
                {
                    // Raises or lowers the base point by the difference. For example, with 2400
                    // reported and 2500 requested, BasePoint.Z rises by 100. Unlike
                    // IntervalFromTop, this branch does not round the requested value.
                    SteelOfLipType prim = primitive;
                    double dif = value - Interval;
                    primitive.BasePoint.Z = prim.BasePoint.Z + dif;
                }
            }
        }
        /// <summary>
        /// Scans the eight corner points for the highest Z and converts it to a height above the
        /// floor. Every PointArray access rebuilds the whole eight-point array, so the loop
        /// rebuilds it many times.
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                int idx;
                Point hi = PointArray[0];
                for (idx = 1; idx < 8; idx++)
                {
                    Point pt = PointArray[idx];
                    if (hi.Z < pt.Z)
                    {
                        hi = PointArray[idx];
                    }
                }
                double height = FloorHeightSetting.GetReviceHeightFromFloor(hi.Z, BaseFloorName);
                GC.KeepAlive(this);
                return height;
            }
            // Moves the whole bar vertically by the gap between the rounded request and the
            // current top height. For example, a top at 2475 and a request of 2500 raise
            // BasePoint.Z by 25, and the bottom rises with it.
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                SteelOfLipType prim = primitive;
                double dif = value - IntervalFromTop;
                primitive.BasePoint.Z = prim.BasePoint.Z + dif;
            }
        }
        /// <summary>
        /// Same scan as IntervalFromTop, but it keeps the lowest corner.
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                int idx;
                Point lo = PointArray[0];
                for (idx = 1; idx < 8; idx++)
                {
                    Point pt = PointArray[idx];
                    if (lo.Z > pt.Z)
                    {
                        lo = PointArray[idx];
                    }
                }
                double height = FloorHeightSetting.GetReviceHeightFromFloor(lo.Z, BaseFloorName);
                GC.KeepAlive(this);
                return height;
            }
            // Shifts the whole bar so that its lowest corner reaches the requested height; the top
            // moves by the same amount.
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                SteelOfLipType prim = primitive;
                double dif = value - IntervalFromBottom;
                primitive.BasePoint.Z = prim.BasePoint.Z + dif;
            }
        }
        /// <summary>
        /// With no stored name, the floor is looked up from the base point's Z on every read and is
        /// not cached, so moving the bar can change the reported floor. A stored name stays fixed
        /// wherever the bar is moved.
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string ret = baseFloorName;
                if (string.IsNullOrEmpty(ret))
                {
                    Point basePt = BasePoint;
                    double height = 0;
                    // GetReviceHeight fills ret through its reference parameter. The height passed
                    // alongside it is not used afterwards.
                    FloorHeightSetting.GetReviceHeight(basePt.Z, ref ret, ref height);
                }
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // An equal name returns without Backup. Assigning null or empty switches the
                // property back to deriving the floor from height.
                if (baseFloorName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                baseFloorName = value;
            }
        }
        /// <summary>
        /// The size text goes through the size-table item: H is taken from HeightB and B from
        /// HeightA, and the setter maps them back the same way, so a round trip keeps each
        /// dimension in its own property.
        /// </summary>
        public string LightGaugeSteelSize
        {
            get
            {
                LightGaugeSteelSizeTable.Item item = new ValleLia.Tools.LightGaugeSteelSizeTable.Item();
                item.H = HeightB;
                item.B = HeightA;
                item.Lip = HeightLip;
                item.T = Thickness;
                string str = item.ToDisplayString();
                GC.KeepAlive(this);
                return str;
            }
            set
            {
                // The parsed values are applied through the four property setters, and each one
                // rounds and may call Backup on its own, so one assignment can call Backup up to
                // four times.
                ValleLia.Tools.LightGaugeSteelSizeTable.Item item = ValleLia.Tools.LightGaugeSteelSizeTable.Item.Parse(value);
                HeightA = item.B;
                HeightB = item.H;
                HeightLip = item.Lip;
                Thickness = item.T;
            }
        }
        public bool HaveBrokenLine
        {
            // The U1 attributes on this and the other bool members marshal the value as a single
            // byte for unmanaged callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return primitive.HaveBrokenLine;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (primitive.HaveBrokenLine != value)
                {
                    Backup();
                    primitive.HaveBrokenLine = value;
                }
            }
        }
        /// <summary>
        /// Reads a format string from the settings key, falling back to GetDefaultItemNameLinkText,
        /// and expands it through GetPropertyTextByFormat. The 名称 key of GetParameter returns this
        /// value.
        /// </summary>
        public string FormatedItemName
        {
            get
            {
                string format;
                string key = "StaticSettings.Architecture.NameFormatSBarLightGaugeSteel";
                format = Settings.GetString(key, GetDefaultItemNameLinkText());
                GC.KeepAlive(this);
                return GetPropertyTextByFormat(format);
            }
        }
        /// <summary>
        /// Builds fixed text: the single-bar label, a separator, then HeightB × HeightA × Thickness
        /// followed by t. For example, HeightB 25, HeightA 19 and Thickness 0.5 give the label plus
        /// 25×19×0.5t. The numbers use default double formatting, which follows the current
        /// culture.
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string times, x;
                string ret;
                x = "t";
                times = "×";
                ret = "\u3000";   // 全角スペース
                string nullstring =
                "シングルバー" + ret
                + HeightB + times
                + HeightA + times
                + Thickness + x;
                GC.KeepAlive(this);
                return nullstring;
            }
        }
        /// <summary>
        /// Midpoint of the bar along its length. Move and the transforms change it through the
        /// primitive, while Stretch, ModifyOnAxis and MeasureMove set it together with Depth.
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return primitive.BasePoint;
            }
            set
            {
                if (primitive.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                primitive.BasePoint = value;
            }
        }
        /// <summary>
        /// Eight corners in a fixed order: the lower flange's left top, left bottom, right top and
        /// right bottom, then the same four for the upper flange. IntervalFromTop and
        /// IntervalFromBottom index exactly these eight entries.
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                PointArray pa = new PointArray();
                Point leftTopPointOfLower = LeftTopPointOfLower;
                pa.Add(leftTopPointOfLower);
                Point leftBottomPointOfLower = LeftBottomPointOfLower;
                pa.Add(leftBottomPointOfLower);
                Point rightTopPointOfLower = RightTopPointOfLower;
                pa.Add(rightTopPointOfLower);
                Point rightBottomPointOfLower = RightBottomPointOfLower;
                pa.Add(rightBottomPointOfLower);
                Point leftTopPointOfUpper = LeftTopPointOfUpper;
                pa.Add(leftTopPointOfUpper);
                Point leftBottomPointOfUpper = LeftBottomPointOfUpper;
                pa.Add(leftBottomPointOfUpper);
                Point rightTopPointOfUpper = RightTopPointOfUpper;
                pa.Add(rightTopPointOfUpper);
                Point rightBottomPointOfUpper = RightBottomPointOfUpper;
                pa.Add(rightBottomPointOfUpper);
                GC.KeepAlive(this);
                return pa;
            }
        }
        /// <summary>
        /// Corner getters read fixed slots of primitive.Edges: 15, 16, 3 and 4 for the lower
        /// corners, 14, 13, 2 and 1 for the upper corners, and 5, 17, 0 and 12 for the lip points
        /// below. These indices must match the order in which SteelOfLipType builds Edges.
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[15];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point LeftBottomPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[16];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point RightTopPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[3];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point RightBottomPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[4];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[14];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[13];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point RightTopPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[2];
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[1];
                GC.KeepAlive(this);
                return ret;
            }

        }
        public Point LipRightPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[5];
                GC.KeepAlive(this);
                return ret;
            }

        }
        public Point LipLeftPointOfLower
        {
            get
            {
                Point ret = primitive.Edges[17];
                GC.KeepAlive(this);
                return ret;
            }

        }
        public Point LipRightPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[0];
                GC.KeepAlive(this);
                return ret;
            }

        }
        public Point LipLeftPointOfUpper
        {
            get
            {
                Point ret = primitive.Edges[12];
                GC.KeepAlive(this);
                return ret;
            }

        }
        /// <summary>
        /// Midpoint of the upper flange's bottom edge. ModifyOnAxis treats this name,
        /// BottomPointOfLower and TopPointOfLower as section-size handles.
        /// </summary>
        public Point BottomPointOfUpper
        {
            get
            {
                Point pt = RightBottomPointOfUpper;
                Point ret = (LeftBottomPointOfUpper + pt) / 2;
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point TopPointOfLower
        {
            get
            {
                Point pt = RightTopPointOfLower;
                Point ret = (LeftTopPointOfLower + pt) / 2;
                GC.KeepAlive(this);
                return ret;
            }
        }
        public Point BottomPointOfLower
        {
            get
            {
                Point pt = RightBottomPointOfLower;
                Point ret = (LeftBottomPointOfLower + pt) / 2;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Midway between the upper-left bottom corner and the lower-left top corner.
        /// CreateTrackers puts the left axis tracker here, and ModifyOnAxis treats its name as a
        /// length handle.
        /// </summary>
        public Point LeftPoint
        {
            get
            {
                Point pt = LeftTopPointOfLower;
                Point ret = (LeftBottomPointOfUpper + pt) * 0.5;
                GC.KeepAlive(this);
                return ret;
            }

        }
        /// <summary>
        /// Right-side counterpart of LeftPoint, where the right axis tracker sits.
        /// </summary>
        public Point RightPoint
        {
            get
            {
                Point pt = RightTopPointOfLower;
                Point ret = (RightBottomPointOfUpper + pt) * 0.5;
                GC.KeepAlive(this);
                return ret;
            }

        }
        /// <summary>
        /// Each get_OnLine method interpolates with Line.Lerp between the two corners of the edge
        /// in its name, starting from the left corner or, for the side edges, from the top corner.
        /// </summary>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            Point pt = RightTopPointOfLower;
            Point ret = Line.Lerp(LeftTopPointOfLower, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            Point pt = RightBottomPointOfLower;
            Point ret = Line.Lerp(LeftBottomPointOfLower, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            Point pt = LeftBottomPointOfLower;
            Point ret = Line.Lerp(LeftTopPointOfLower, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            Point pt = RightBottomPointOfLower;
            Point ret = Line.Lerp(RightTopPointOfLower, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            Point pt = RightTopPointOfUpper;
            Point ret = Line.Lerp(LeftTopPointOfUpper, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Point pt = RightBottomPointOfUpper;
            Point ret = Line.Lerp(LeftBottomPointOfUpper, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            Point pt = LeftBottomPointOfUpper;
            Point ret = Line.Lerp(LeftTopPointOfUpper, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Point pt = RightBottomPointOfUpper;
            Point ret = Line.Lerp(RightTopPointOfUpper, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Runs down the left side across both flanges, from the upper-left top corner to the
        /// lower-left top corner.
        /// </summary>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            Point pt = LeftTopPointOfLower;
            Point ret = Line.Lerp(LeftTopPointOfUpper, pt, interpolater);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// The IndexerName attribute gives this indexer the metadata name OnLineRightTopPoint. It
        /// is the right-side counterpart of get_OnLineLeftTopPoint and interpolates from
        /// RightTopPointOfUpper toward RightTopPointOfLower.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Point this[double interpolater]
        {
            get
            {
                Point pt = RightTopPointOfLower;
                Point ret = Line.Lerp(RightTopPointOfUpper, pt, interpolater);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Steps back from BasePoint by half the length along Vector, half HeightB along YVector
        /// and half HeightA along Normal. With Depth 1000, HeightB 25 and HeightA 19, it lies at
        /// BasePoint − 500·Vector − 12.5·YVector − 9.5·Normal.
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                Point edgeVector;
                Point normalVector, widthVector, depthVector;
                normalVector = Normal * HeightA * 0.5;
                widthVector = YVector * HeightB * 0.5;
                depthVector = Vector * Depth * 0.5;
                edgeVector = BasePoint - depthVector - widthVector - normalVector;
                GC.KeepAlive(this);
                return edgeVector;
            }
        }
        /// <summary>
        /// Same section offsets as StartPoint but forward along Vector, so StartPoint to EndPoint
        /// is parallel to Vector and exactly Depth long. Stretch and GetRouteInfomationBasePoint
        /// depend on that.
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                Point edgeVector;
                Point normalVector, widthVector, depthVector;
                normalVector = Normal * HeightA * 0.5;
                widthVector = YVector * HeightB * 0.5;
                depthVector = Vector * Depth * 0.5;
                edgeVector = BasePoint + depthVector - widthVector - normalVector;
                GC.KeepAlive(this);
                return edgeVector;
            }
        }
        /// <summary>
        /// Tells the clipping code to treat the bar as a line; GetPrimitives passes this type to
        /// GetClipLineResult.
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                return ViewportClip.CutTypes.Line;
            }
        }
        #endregion プロパティ

        /// <summary>
        /// Signed shortest outer line along the length: a line pointing against Vector, at more
        /// than 90 degrees, counts as negative. Lines of 980 and 1000 along Vector give 980, and a
        /// 15-long line against Vector gives −15. With no lines, the result stays at
        /// double.MaxValue.
        /// </summary>
        protected double GetMinSteelLength()
        {
            List<Line> ls = primitive.GetNormalDirOuterLines();
            double min = double.MaxValue;
            Point vector, v;
            foreach (Line line in ls)
            {
                vector = line.Vector;
                v = Vector;
                if (v.Angle(vector) > 90)
                {
                    if (min > -line.Length())
                    {
                        min = -line.Length();
                    }

                }
                else if (min > line.Length())
                {
                    min = line.Length();
                }
            }
            GC.KeepAlive(this);
            return min;
        }
        /// <summary>
        /// Depth minus that minimum. For example, Depth 1000 with a shortest outer line of 980
        /// gives 20, the smallest length Stretch allows. An empty line list makes this hugely
        /// negative, so Stretch's clamp then never takes effect.
        /// </summary>
        protected double GetEdgeLength()
        {
            return Depth - GetMinSteelLength();
        }
        /// <summary>
        /// Axis segment of the bar using the stored primitive.Depth, from BasePoint −
        /// primitive.Normal·Depth/2 to BasePoint + primitive.Normal·Depth/2. Since primitive.Normal
        /// is −Vector, S lies at the EndPoint end and E at the StartPoint end.
        /// </summary>
        Line GetClipBaseLine()
        {
            SteelOfLipType prim = primitive;
            Point vector1 = prim.Normal * (prim.Depth * 0.5);
            Point p1 = primitive.BasePoint + vector1;
            prim = primitive;
            Point vector2 = prim.Normal * (prim.Depth * 0.5);
            Point p2 = primitive.BasePoint - vector2;
            Line retLine = new Line(p2, p1);
            GC.KeepAlive(this);
            return retLine;
        }
        /// <summary>
        /// Clips the axis segment against the viewport and returns the primitives to draw. The
        /// clipped flag reports whether the per-result path built shortened copies.
        /// </summary>
        PrimitiveList GetPrimitives(
            IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)]bool clipCheck, ref bool clipped)
        {
            clipped = false;
            PrimitiveList prims = new PrimitiveList();
            Line clipBaseLine = GetClipBaseLine();
            ViewportClipBox.ClipLineResultList results =
                GetClipLineResult(ClipCutType, IsPrivateViewport, clipBaseLine, drawingSurface, clipCheck, ref clipped);
            // No clip results means nothing of the bar is visible, so an empty list is returned
            // and clipped stays false.
            if (results.Count == 0)
            {
                GC.KeepAlive(this);
                return prims;
            }
            // A result with switch 0 adds the stored primitive itself rather than a copy. Callers
            // such as GetExportPrimitives clone each piece before changing its colour.
            if (results.ContainsSW(0))
            {
                prims.Add(primitive);
            }
            else
            {
                PointArray edges = primitive.Edges;
                SteelOfLipType prim;
                for (int idx = 0; idx < results.Count; idx++)
                {
                    ViewportClipBox.ClipLineResult result = results[idx];
                    Line l = result.Line;
                    // Each result gets its own clone, whose ends, depth and base point are
                    // rewritten below while the stored primitive stays unchanged.
                    SteelOfLipType pr = (SteelOfLipType)primitive.Clone();
                    int lineSW = result.SW;
                    // Switch values 1 and 3 run the adjustment of the S end, and values 2 and 3
                    // the adjustment of the E end, so 3 adjusts both.
                    if (lineSW == 1 || lineSW == 3)
                    {
                        bool inCutEndLower = true;
                        // Projects each lower-side edge point onto the segment and measures it
                        // from S along primitive.Normal. If any projection lies past S toward the
                        // inside, S is put back at the bar's own end, and the copy keeps its lower
                        // cut shape.
                        int[] list = primitive.GetSideIndexList(true);
                        int sideIdx;
                        for (sideIdx = 0; sideIdx < list.Length; sideIdx++)
                        {
                            if (!inCutEndLower)
                            {
                                break;
                            }
                            if (list[sideIdx] >= 0)
                            {
                                int edgesIdx = list[sideIdx];
                                if (edgesIdx < edges.Count)
                                {
                                    Point edge = edges[edgesIdx];
                                    Point project = l.Project(edge);
                                    Point vector = project - l.S;
                                    double valvavan = -primitive.Normal.ComponentsOfVector(vector);
                                    if (valvavan < 0)
                                    {
                                        inCutEndLower = false;
                                        prim = primitive;
                                        Point vector2 = prim.Normal * (prim.Depth * 0.5);
                                        Point p2 = primitive.BasePoint - vector2;
                                        l.S = p2;
                                    }
                                }
                            }
                        }
                        // When no edge point lay past S, the copy gets a straight, zero-angle
                        // lower end. S is then moved onto any upper-side edge projection that lies
                        // behind it along primitive.Normal.
                        if (inCutEndLower)
                        {
                            pr.CutTypeOfLower = SteelOfLipType.CutTypeFlag.Straight;
                            pr.CutAngleOfLower = 0.0;
                            list = primitive.GetSideIndexList(false);
                            for (sideIdx = 0; sideIdx < list.Length; sideIdx++)
                            {
                                if (list[sideIdx] >= 0)
                                {
                                    int edgesIdx = list[sideIdx];
                                    if (edgesIdx < edges.Count)
                                    {
                                        Point edge = edges[edgesIdx];
                                        Point project = l.Project(edge);
                                        Point vector = project - l.S;
                                        double valvavan = primitive.Normal.ComponentsOfVector(vector);
                                        if (valvavan < 0)
                                        {
                                            l.S = project;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    int lineSW2 = result.SW;
                    if (lineSW2 == 2 || lineSW2 == 3)
                    {
                        // Mirror image of the S-end logic for E: the upper-side edge points decide
                        // whether E is reset to the bar's end, and the lower-side projections can
                        // pull E back.
                        bool inCutEndUpper = true;
                        int[] list = primitive.GetSideIndexList(false);
                        int sideIdx;
                        for (sideIdx = 0; sideIdx < list.Length; sideIdx++)
                        {
                            if (!inCutEndUpper)
                            {
                                break;
                            }
                            if (list[sideIdx] >= 0)
                            {
                                int edgesIdx = list[sideIdx];
                                if (edgesIdx < edges.Count)
                                {
                                    Point edge = edges[edgesIdx];
                                    Point project = l.Project(edge);
                                    Point vector = project - l.E;
                                    double valvavan = primitive.Normal.ComponentsOfVector(vector);
                                    if (valvavan < 0)
                                    {
                                        inCutEndUpper = false;
                                        prim = primitive;
                                        Point vector2 = prim.Normal * (prim.Depth * 0.5);
                                        Point p2 = primitive.BasePoint + vector2;
                                        l.E = p2;
                                    }
                                }
                            }
                        }
                        if (inCutEndUpper)
                        {
                            pr.CutTypeOfUpper = SteelOfLipType.CutTypeFlag.Straight;
                            pr.CutAngleOfUpper = 0.0;
                            list = primitive.GetSideIndexList(true);
                            for (sideIdx = 0; sideIdx < list.Length; sideIdx++)
                            {
                                if (list[sideIdx] >= 0)
                                {
                                    int edgesIdx = list[sideIdx];
                                    if (edgesIdx < edges.Count)
                                    {
                                        Point edge = edges[edgesIdx];
                                        Point project = l.Project(edge);
                                        Point vector = project - l.E;
                                        double valvavan = -primitive.Normal.ComponentsOfVector(vector);
                                        if (valvavan < 0)
                                        {
                                            l.E = project;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The piece takes the adjusted segment's length as its depth, and its base
                    // point becomes the segment midpoint projected onto the original axis. For
                    // example, a segment covering 200 to 700 along the axis gives depth 500
                    // centred at 450.
                    pr.Depth = l.Length();
                    Point middle = l.Middle;
                    prim = primitive;
                    Point vector3 = prim.BasePoint + prim.Normal;
                    Point newBasePoint = Line.Project(primitive.BasePoint, vector3, middle);
                    pr.BasePoint = newBasePoint;
                    prims.Add(pr);
                }
                // Set whenever this per-result path runs, even if no end was actually moved.
                clipped = true;
            }
            GC.KeepAlive(this);
            return prims;
        }
        /// <summary>
        /// Convenience overload for callers that do not need the clipped flag.
        /// </summary>
        PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)]bool clipCheck)
        {
            bool clipped = false;
            return GetPrimitives(drawingSurface, clipCheck, ref clipped);
        }
        //補助線・寸線の対象となる線を取得
        Line GetLine(GetLineFlag flag)
        {
            // Corner lines use the corner properties; inner and lip lines read Edges slots
            // directly, up to index 23, so the primitive must provide at least 24 edge points.
            PointArray pa = primitive.Edges;
            switch (flag)
            {
                case GetLineFlag.OnLineLeftOfUpper:
                    // The line starts at LeftTopPointOfUpper, held in bottomPointOfUpper, and ends
                    // at LeftBottomPointOfUpper. That order sets the direction in which
                    // GetParameter's Lerp walks along the line.
                    Point topPointOfUpper = LeftBottomPointOfUpper;
                    Point bottomPointOfUpper = LeftTopPointOfUpper;
                    Line l4 = new Line(bottomPointOfUpper, topPointOfUpper);
                    GC.KeepAlive(this);
                    return l4;
                case GetLineFlag.OnLineLeftOfUpperIn:
                    Point topPointOfUpperIn = pa[22];
                    Point bottomPointOfUpperIn = pa[21];
                    Line l3 = new Line(bottomPointOfUpperIn, topPointOfUpperIn);
                    GC.KeepAlive(this);
                    return l3;
                case GetLineFlag.OnLineLeftOfLower:
                    Point topPointOfLower = LeftBottomPointOfLower;
                    Point bottomPointOfLower = LeftTopPointOfLower;
                    Line l2 = new Line(bottomPointOfLower, topPointOfLower);
                    GC.KeepAlive(this);
                    return l2;
                case GetLineFlag.OnLineLeftOfLowerIn:
                    Point topPointOfLowerIn = pa[19];
                    Point bottomPointOfLowerIn = pa[20];
                    Line l1 = new Line(bottomPointOfLowerIn, topPointOfLowerIn);
                    GC.KeepAlive(this);
                    return l1;
                case GetLineFlag.OnLineRightOfUpper:
                    Point topPointOfRightUpper = RightBottomPointOfUpper;
                    Point bottomPointOfRightUpper = RightTopPointOfUpper;
                    Line l = new Line(bottomPointOfRightUpper, topPointOfRightUpper);
                    GC.KeepAlive(this);
                    return l;
                case GetLineFlag.OnLineRightOfUpperIn:
                    Point topPointOfRightUpperIn = pa[10];
                    Point bottomPointOfRightUpperIn = pa[9];
                    Line l5 = new Line(bottomPointOfRightUpperIn, topPointOfRightUpperIn);
                    GC.KeepAlive(this);
                    return l5;
                case GetLineFlag.OnLineRightOfLower:
                    Point topPointOfRightLower = RightBottomPointOfLower;
                    Point bottomPointOfRightLower = RightTopPointOfLower;
                    Line l6 = new Line(bottomPointOfRightLower, topPointOfRightLower);
                    GC.KeepAlive(this);
                    return l6;
                case GetLineFlag.OnLineRightOfLowerIn:
                    Point topPointOfRightLowerIn = pa[7];
                    Point bottomPointOfRightLowerIn = pa[8];
                    Line l7 = new Line(bottomPointOfRightLowerIn, topPointOfRightLowerIn);
                    GC.KeepAlive(this);
                    return l7;
                // The Middle lines join the upper and lower flanges on one side, starting at the
                // upper corner.
                case GetLineFlag.OnLineRightOfMiddleBottom:
                    Point pointOfRightMiddleBottom2 = RightBottomPointOfLower;
                    Point pointOfRightMiddleBottom1 = RightBottomPointOfUpper;
                    Line l8 = new Line(pointOfRightMiddleBottom1, pointOfRightMiddleBottom2);
                    GC.KeepAlive(this);
                    return l8;
                case GetLineFlag.OnLineRightOfMiddleCenterB:
                    Point pointOfRightMiddleCenterB2 = pa[8];
                    Point pointOfRightMiddleCenterB1 = pa[9];
                    Line l9 = new Line(pointOfRightMiddleCenterB1, pointOfRightMiddleCenterB2);
                    GC.KeepAlive(this);
                    return l9;
                case GetLineFlag.OnLineRightOfMiddleTop:
                    Point pointOfRightMiddleTop2 = RightTopPointOfLower;
                    Point pointOfRightMiddleTop1 = RightTopPointOfUpper;
                    Line l10 = new Line(pointOfRightMiddleTop1, pointOfRightMiddleTop2);
                    GC.KeepAlive(this);
                    return l10;
                case GetLineFlag.OnLineLeftOfMiddleBottom:
                    Point pointOfLeftMiddleBottom2 = LeftBottomPointOfLower;
                    Point pointOfLeftMiddleBottom1 = LeftBottomPointOfUpper;
                    Line l11 = new Line(pointOfLeftMiddleBottom1, pointOfLeftMiddleBottom2);
                    GC.KeepAlive(this);
                    return l11;
                case GetLineFlag.OnLineLeftOfMiddleCenterB:
                    Point pointOfLeftMiddleCenterB2 = pa[20];
                    Point pointOfLeftMiddleCenterB1 = pa[21];
                    Line l12 = new Line(pointOfLeftMiddleCenterB1, pointOfLeftMiddleCenterB2);
                    GC.KeepAlive(this);
                    return l12;
                case GetLineFlag.OnLineLeftOfMiddleTop:
                    Point pointOfLeftMiddleTop2 = LeftTopPointOfLower;
                    Point pointOfLeftMiddleTop1 = LeftTopPointOfUpper;
                    Line l13 = new Line(pointOfLeftMiddleTop1, pointOfLeftMiddleTop2);
                    GC.KeepAlive(this);
                    return l13;
                case GetLineFlag.OnLineBottomOfLower:
                    Point pointOfBottomLower2 = RightBottomPointOfLower;
                    Point pointOfBottomLower1 = LeftBottomPointOfLower;
                    Line l14 = new Line(pointOfBottomLower1, pointOfBottomLower2);
                    GC.KeepAlive(this);
                    return l14;
                case GetLineFlag.OnLineBottomOfLowerIn:
                    Point pointOfBottomLowerIn2 = pa[7];
                    Point pointOfBottomLowerIn1 = pa[19];
                    Line l15 = new Line(pointOfBottomLowerIn1, pointOfBottomLowerIn2);
                    GC.KeepAlive(this);
                    return l15;
                case GetLineFlag.OnLineTopOfLower:
                    Point pointOfTopLower2 = RightTopPointOfLower;
                    Point pointOfTopLower1 = LeftTopPointOfLower;
                    Line l16 = new Line(pointOfTopLower1, pointOfTopLower2);
                    GC.KeepAlive(this);
                    return l16;
                case GetLineFlag.OnLineTopOfLowerIn:
                    Point pointOfTopLowerIn2 = pa[20];
                    Point pointOfTopLowerIn1 = pa[8];
                    Line l17 = new Line(pointOfTopLowerIn1, pointOfTopLowerIn2);
                    GC.KeepAlive(this);
                    return l17;
                case GetLineFlag.OnLineBottomOfUpper:
                    Point pointOfBottomUpper2 = RightBottomPointOfUpper;
                    Point pointOfBottomUpper1 = LeftBottomPointOfUpper;
                    Line lin = new Line(pointOfBottomUpper1, pointOfBottomUpper2);
                    GC.KeepAlive(this);
                    return lin;
                case GetLineFlag.OnLineBottomOfUpperIn:
                    Point pointOfBottomUpperIn2 = pa[10];
                    Point pointOfBottomUpperIn1 = pa[22];
                    Line lin1 = new Line(pointOfBottomUpperIn1, pointOfBottomUpperIn2);
                    GC.KeepAlive(this);
                    return lin1;
                case GetLineFlag.OnLineTopOfUpper:
                    Point pointOfTopUpper2 = RightTopPointOfUpper;
                    Point pointOfTopUpper1 = LeftTopPointOfUpper;
                    Line lin2 = new Line(pointOfTopUpper1, pointOfTopUpper2);
                    GC.KeepAlive(this);
                    return lin2;
                case GetLineFlag.OnLineTopOfUpperIn:
                    Point pointOfTopUpperIn2 = pa[9];
                    Point pointOfTopUpperIn1 = pa[21];
                    Line lin3 = new Line(pointOfTopUpperIn1, pointOfTopUpperIn2);
                    GC.KeepAlive(this);
                    return lin3;

                // Lip lines use only Edges slots: the Flange1 lines use slots 0, 10, 11, 12, 22
                // and 23, and the Flange2 lines use 5, 6, 7, 17, 18 and 19.
                case GetLineFlag.LipOnLineFlange1RightIn:
                    Point topPointOfFlange1RightIn = pa[11];
                    Point bottomPointOfFlange1RightIn = pa[10];
                    Line l18 = new Line(bottomPointOfFlange1RightIn, topPointOfFlange1RightIn);
                    GC.KeepAlive(this);
                    return l18;
                case GetLineFlag.LipOnLineFlange1LeftIn:
                    Point topPointOfFlange1LeftIn = pa[23];
                    Point bottomPointOfFlange1LeftIn = pa[22];
                    Line l19 = new Line(bottomPointOfFlange1LeftIn, topPointOfFlange1LeftIn);
                    GC.KeepAlive(this);
                    return l19;
                case GetLineFlag.LipOnLineFlange2RightIn:
                    Point topPointOfFlange2RightIn = pa[7];
                    Point bottomPointOfFlange2RightIn = pa[6];
                    Line l20 = new Line(bottomPointOfFlange2RightIn, topPointOfFlange2RightIn);
                    GC.KeepAlive(this);
                    return l20;
                case GetLineFlag.LipOnLineFlange2LeftIn:
                    Point topPointOfFlange2LeftIn = pa[19];
                    Point bottomPointOfFlange2LeftIn = pa[18];
                    Line l21 = new Line(bottomPointOfFlange2LeftIn, topPointOfFlange2LeftIn);
                    GC.KeepAlive(this);
                    return l21;
                case GetLineFlag.LipOnLineFlange1RightLowerIn:
                    Point topPointOfFlange1RightLowerIn = pa[0];
                    Point bottomPointOfFlange1RightLowerIn = pa[11];
                    Line l22 = new Line(bottomPointOfFlange1RightLowerIn, topPointOfFlange1RightLowerIn);
                    GC.KeepAlive(this);
                    return l22;
                case GetLineFlag.LipOnLineFlange1LeftLowerIn:
                    Point topPointOfFlange1LeftLowerIn = pa[12];
                    Point bottomPointOfFlange1LeftLowerIn = pa[23];
                    Line l23 = new Line(bottomPointOfFlange1LeftLowerIn, topPointOfFlange1LeftLowerIn);
                    GC.KeepAlive(this);
                    return l23;
                case GetLineFlag.LipOnLineFlange2RightUpperIn:
                    Point topPointOfFlange2RightUpperIn = pa[6];
                    Point bottomPointOfFlange2RightUpperIn = pa[5];
                    Line l24 = new Line(bottomPointOfFlange2RightUpperIn, topPointOfFlange2RightUpperIn);
                    GC.KeepAlive(this);
                    return l24;
                case GetLineFlag.LipOnLineFlange2LeftUpperIn:
                    Point topPointOfFlange2LeftUpperIn = pa[18];
                    Point bottomPointOfFlange2LeftUpperIn = pa[17];
                    Line l25 = new Line(bottomPointOfFlange2LeftUpperIn, topPointOfFlange2LeftUpperIn);
                    GC.KeepAlive(this);
                    return l25;
                case GetLineFlag.LipOnLineFlange1In:
                    Point topPointOfFlange1In = pa[23];
                    Point bottomPointOfFlange1In = pa[11];
                    Line l26 = new Line(bottomPointOfFlange1In, topPointOfFlange1In);
                    GC.KeepAlive(this);
                    return l26;
                case GetLineFlag.LipOnLineFlange1Out:
                    Point topPointOfFlange1Out = pa[12];
                    Point bottomPointOfFlange1Out = pa[0];
                    Line l27 = new Line(bottomPointOfFlange1Out, topPointOfFlange1Out);
                    GC.KeepAlive(this);
                    return l27;
                case GetLineFlag.LipOnLineFlange2In:
                    Point topPointOfFlange2In = pa[18];
                    Point bottomPointOfFlange2In = pa[6];
                    Line l28 = new Line(bottomPointOfFlange2In, topPointOfFlange2In);
                    GC.KeepAlive(this);
                    return l28;
                case GetLineFlag.LipOnLineFlange2Out:
                    Point topPointOfFlange2Out = pa[17];
                    Point bottomPointOfFlange2Out = pa[5];
                    Line l29 = new Line(bottomPointOfFlange2Out, topPointOfFlange2Out);
                    GC.KeepAlive(this);
                    return l29;
                // Centre lines are built by calling GetLine again for two side lines and joining
                // their midpoints. This one runs from the midpoint of the right middle-top line to
                // the midpoint of the left one.
                case GetLineFlag.OnLineCenterOfLowerB:
                    Line lineOnLineLeftOfMiddleTop = GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
                    Point leftPointOfMiddleTop = lineOnLineLeftOfMiddleTop.Middle;

                    Line lineRightOfMiddleTop = GetLine(GetLineFlag.OnLineRightOfMiddleTop);
                    Point rightPointOfMiddleTop = lineRightOfMiddleTop.Middle;
                    Line l30 = new Line(rightPointOfMiddleTop, leftPointOfMiddleTop);
                    GC.KeepAlive(this);
                    return l30;
                case GetLineFlag.OnLineCenterOfLowerT:
                    Line lineOnLineLeftOfMiddleCenterB = GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
                    Point leftPointOfMiddleCenterB = lineOnLineLeftOfMiddleCenterB.Middle;

                    Line lineOnLineRightOfMiddleCenterB = GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
                    Point rightPointOfMiddleCenterB = lineOnLineRightOfMiddleCenterB.Middle;
                    Line l31 = new Line(rightPointOfMiddleCenterB, leftPointOfMiddleCenterB);
                    GC.KeepAlive(this);
                    return l31;
                case GetLineFlag.OnLineCenterOfUpperT:
                    Line lineOnLineRightOfUpper = GetLine(GetLineFlag.OnLineRightOfUpper);
                    Point rightPointOfUpper = lineOnLineRightOfUpper.Middle;

                    Line lineOnLineLeftOfUpper = GetLine(GetLineFlag.OnLineLeftOfUpper);
                    Point leftPointOfUpper = lineOnLineLeftOfUpper.Middle;
                    Line l32 = new Line(leftPointOfUpper, rightPointOfUpper);
                    GC.KeepAlive(this);
                    return l32;
                case GetLineFlag.OnLineCenterOfUpperB:
                    Line lineOnLineRightOfLower = GetLine(GetLineFlag.OnLineRightOfLower);
                    Point rightPointOfLower = lineOnLineRightOfLower.Middle;

                    Line lineOnLineLeftOfLower = GetLine(GetLineFlag.OnLineLeftOfLower);
                    Point leftPointOfLower = lineOnLineLeftOfLower.Middle;
                    Line l33 = new Line(leftPointOfLower, rightPointOfLower);
                    GC.KeepAlive(this);
                    return l33;

                // Unknown flags return Line.Empty instead of throwing.
                default:
                    Line line = Line.Empty;
                    GC.KeepAlive(this);
                    return line;
            }
        }
        /// <summary>
        /// Static, so it can supply the settings default without an instance; FormatedItemName
        /// passes it to Settings.GetString.
        /// </summary>
        public static string GetDefaultItemNameLinkText()
        {
            return ItemNamePrefix + GetLinkText("Parts.型番", "c0");
        }
        #region entity
        /// <summary>
        /// Type key for this entity; GetExpSelGroup returns it unchanged, and GetExpSelItem puts it
        /// in front of the size text.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Architecture.LightGaugeSteelOfSBarType.LightGaugeSteelOfSBarType";
            }
        }
        /// <summary>
        /// Enables GUIDs, aggregation and zone properties for this entity.
        /// </summary>
        public override bool EnableGUID
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        public override bool EnableAggregate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        public override bool EnableZoneProperty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns null when an aggregate file is supplied and lacks the single-bar group key; with
        /// no file, a record is always produced. The one record counts this bar once.
        /// </summary>
        public override AggregateData[]
            GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            if (aggregateFile != null)
            {
                if (!aggregateFile.ContainsGroupKey(
                    "LightGaugeSteel_Ceiling.SBarType"))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            AggregateDataLightGaugeSteel aggregateData
                = new AggregateDataLightGaugeSteel();
            AggregateData[] returnData = new AggregateData[1] { aggregateData };

            aggregateData.GroupKey = "LightGaugeSteel_Ceiling.CChannelType";

            aggregateData.AssortGroup
                = GetAggregateGroupName(
                    "LightGaugeSteel", "LightGaugeSteel_Ceiling.SBarType");

            // The layer name stays empty when the layer ID no longer resolves to a layer.
            Layer layer = FindLayer(LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            aggregateData.Layer = layerName;

            // Uses the BaseFloorName property, so a floor derived from height is reported when no
            // name is stored.
            aggregateData.Floor = BaseFloorName;

            aggregateData.Item = "シングルバー";

            aggregateData.Size = LightGaugeSteelSize;

            // The length is the bounding-box Depth passed through Calc.Round with 2 as the
            // precision argument.
            aggregateData.Length = Calc.Round(Depth, 2);

            SetAggregateCustomPropertyZoneData(arg, aggregateData);

            aggregateData.Value = 1;

            GC.KeepAlive(this);
            return returnData;
        }
        /// <summary>
        /// The clone owns its own primitive, which Copy fills from this instance's primitive.
        /// </summary>
        public override DbEntity Clone()
        {
            LightGaugeSteelOfSBarType clonentity = new LightGaugeSteelOfSBarType();
            clonentity.Copy(this);
            return clonentity;
        }
        /// <summary>
        /// Base state is copied first. When the source is another type, only that base state is
        /// copied, and this primitive and floor name keep their values.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            LightGaugeSteelOfSBarType source = sourceEntity as LightGaugeSteelOfSBarType;
            if (source != null)
            {
                primitive.Copy(source.primitive);
                baseFloorName = source.baseFloorName;
            }
        }
        /// <summary>
        /// Read order mirrors Write: base data, then the primitive under ItemNamePrefix, then the
        /// floor name.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            primitive.Read(reader, ItemNamePrefix);
            reader.ReadString("BaseFloorName", ref baseFloorName);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes the raw stored floor name, so a floor derived from height is not saved and is
        /// derived again after loading.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, ItemNamePrefix);
            writer.WriteString("BaseFloorName", baseFloorName);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Base parameters are tried first. Otherwise the name is reduced to its ID with
        /// StringConvert.GetParameterName and matched below; the method returns true once value is
        /// filled and false for an unknown ID.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            string paramID = StringConvert.GetParameterName(name);
            double param;

            // Normal is readable here, although SetParameter has no key that writes it.
            if (paramID == "Normal")
            {
                Point normal = Normal;
                value = normal.ToString();
            }
            else if (paramID == "Vector")
            {
                Point vect = Vector;
                value = vect.ToString();
            }
            else if (paramID == "YVector")
            {
                Point normal = YVector;
                value = normal.ToString();
            }
            else if (paramID == "PenColor")
            {
                short val = PenColor;
                value = val.ToString();
            }
            else if (paramID == "PenWidth")
            {
                short val = PenWidth;
                value = val.ToString();
            }
            else if (paramID == "PenPattern")
            {
                short val = PenPattern;
                value = val.ToString();
            }
            else if (paramID == "HatchStyleType")
            {
                short val = HatchStyleType;
                value = val.ToString();
            }
            else if (paramID == "HatchPitch")
            {
                float val = HatchPitch;
                value = val.ToString();
            }
            else if (paramID == "HatchWidth")
            {
                short val = HatchWidth;
                value = val.ToString();
            }
            else if (paramID == "Paint")
            {
                PaintFlags val = Paint;
                value = val.ToString();
            }
            else if (paramID == "CGColor")
            {
                uint val = CGColor;
                value = val.ToString();
            }
            else if (paramID == "LightGaugeSteelType")
            {
                // Fixed label, the same text that FormatedSize and the aggregate item use.
                value = "シングルバー";
            }
            else if (paramID == "Length")
            {
                // Length reports Depth, which is the bounding-box measure, not the stored
                // primitive depth.
                double val = Depth;
                value = val.ToString();
            }
            else if (paramID == "SizeT1")
            {
                // The size keys map SizeT1 to HeightLip, SizeT2 to Thickness, SizeA to HeightA and
                // SizeB to HeightB; SetParameter uses the same mapping.
                double val = HeightLip;
                value = val.ToString();
            }
            else if (paramID == "SizeT2")
            {
                double val = Thickness;
                value = val.ToString();
            }
            else if (paramID == "SizeA")
            {
                double val = HeightA;
                value = val.ToString();
            }
            else if (paramID == "SizeB")
            {
                double val = HeightB;
                value = val.ToString();
            }
            else if (paramID == "Height")
            {
                // Height and Height_NoCommand both report Interval, so a non-vertical bar reports
                // its top height under these keys.
                double val = Calc.RoundEntity(Interval);
                value = val.ToString();
            }
            else if (paramID == "Height_NoCommand")
            {
                double val = Calc.RoundEntity(Interval);
                value = val.ToString();
            }
            else if (paramID == "TopHeight")
            {
                double val = Calc.RoundEntity(IntervalFromTop);
                value = val.ToString();
            }
            else if (paramID == "BottomHeight")
            {
                double val = Calc.RoundEntity(IntervalFromBottom);
                value = val.ToString();
            }
            else if (paramID == "Height_Meter")
            {
                // The meter variants scale the rounded height by 0.001, so 2475 becomes 2.475.
                double val = Calc.RoundEntity(Interval) * 0.001;
                value = val.ToString();
            }
            else if (paramID == "TopHeight_Meter")
            {
                double val = Calc.RoundEntity(IntervalFromTop) * 0.001;
                value = val.ToString();
            }
            else if (paramID == "BottomHeight_Meter")
            {
                double val = Calc.RoundEntity(IntervalFromBottom) * 0.001;
                value = val.ToString();
            }
            else if (paramID == "BaseFloorName")
            {
                value = BaseFloorName;
            }
            else if (paramID == "HaveBrokenLine")
            {
                bool val = HaveBrokenLine;
                value = val.ToString();
            }
            else if (paramID == "OldFormatedSize")
            {
                // OldFormatedSize, FormatedSize, PartsItemName and 型番 all return the same
                // FormatedSize text.
                value = FormatedSize;
            }
            else if (paramID == "FormatedSize")
            {
                value = FormatedSize;
            }
            else if (paramID == "PartsItemName")
            {
                value = FormatedSize;
            }
            else if (paramID == "LightGaugeSteelSizeSBar")
            {
                value = LightGaugeSteelSize;
            }
            else if (paramID == "名称")
            {
                // 名称 is the only key that returns the settings-driven FormatedItemName.
                value = FormatedItemName;
            }
            else if (paramID == "型番")
            {
                value = FormatedSize;
            }
            else if (paramID == "BasePoint")
            {
                // The point keys from here on return the corner, lip and midpoint properties
                // formatted as strings. MeasureMove parses them back with Point.Parse.
                Point val = BasePoint;
                value = val.ToString();
            }
            else if (paramID == "LeftTopPointOfLower")
            {
                Point val = LeftTopPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "LeftBottomPointOfLower")
            {
                Point val = LeftBottomPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "RightTopPointOfLower")
            {
                Point val = RightTopPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "RightBottomPointOfLower")
            {
                Point val = RightBottomPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "LeftTopPointOfUpper")
            {
                Point val = LeftTopPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "LeftBottomPointOfUpper")
            {
                Point val = LeftBottomPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "RightTopPointOfUpper")
            {
                Point val = RightTopPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "RightBottomPointOfUpper")
            {
                Point val = RightBottomPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "BottomPointOfUpper")
            {
                Point val = BottomPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "TopPointOfLower")
            {
                Point val = TopPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "BottomPointOfLower")
            {
                Point val = BottomPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "LeftPoint")
            {
                Point val = LeftPoint;
                value = val.ToString();
            }
            else if (paramID == "RightPoint")
            {
                Point val = RightPoint;
                value = val.ToString();
            }
            else if (paramID == "LipRightPointOfLower")
            {
                Point val = LipRightPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "LipLeftPointOfLower")
            {
                Point val = LipLeftPointOfLower;
                value = val.ToString();
            }
            else if (paramID == "LipRightPointOfUpper")
            {
                Point val = LipRightPointOfUpper;
                value = val.ToString();
            }
            else if (paramID == "LipLeftPointOfUpper")
            {
                Point val = LipLeftPointOfUpper;
                value = val.ToString();
            }
            else
            {
                // The remaining IDs name lines. The number in the name's brackets, read with 0 as
                // the fallback argument, is passed to Lerp along the named line, so
                // OnLineTopOfUpper with 0.5 gives the point halfway along the upper top edge.
                param = StringConvert.GetParameterBracketToDouble(name, 0);
                PointArray pa = primitive.Edges;
                switch (paramID)
                {
                    case "OnLineLeftOfUpper":
                        Line lineOnLineLeftOfUpper
                            = GetLine(GetLineFlag.OnLineLeftOfUpper);
                        Point ptOnLineLeftOfUpper
                            = lineOnLineLeftOfUpper.Lerp(param);
                        value = ptOnLineLeftOfUpper.ToString();
                        break;
                    case "OnLineLeftOfUpperIn":
                        Line lineOnLineLeftOfUpperIn
                            = GetLine(GetLineFlag.OnLineLeftOfUpperIn);
                        Point ptOnLineLeftOfUpperIn
                            = lineOnLineLeftOfUpperIn.Lerp(param);
                        value = ptOnLineLeftOfUpperIn.ToString();
                        break;
                    case "OnLineLeftOfLower":
                        Line lineOnLineLeftOfLower
                            = GetLine(GetLineFlag.OnLineLeftOfLower);
                        Point ptOnLineLeftOfLower
                            = lineOnLineLeftOfLower.Lerp(param);
                        value = ptOnLineLeftOfLower.ToString();
                        break;
                    case "OnLineLeftOfLowerIn":
                        Line lineOnLineLeftOfLowerIn
                            = GetLine(GetLineFlag.OnLineLeftOfLowerIn);
                        Point ptOnLineLeftOfLowerIn
                            = lineOnLineLeftOfLowerIn.Lerp(param);
                        value = ptOnLineLeftOfLowerIn.ToString();
                        break;
                    case "OnLineRightOfUpper":
                        Line lineOnLineRightOfUpper
                            = GetLine(GetLineFlag.OnLineRightOfUpper);
                        Point ptOnLineRightOfUpper
                            = lineOnLineRightOfUpper.Lerp(param);
                        value = ptOnLineRightOfUpper.ToString();
                        break;
                    case "OnLineRightOfUpperIn":
                        Line lineOnLineRightOfUpperIn
                            = GetLine(GetLineFlag.OnLineRightOfUpperIn);
                        Point ptOnLineRightOfUpperIn
                            = lineOnLineRightOfUpperIn.Lerp(param);
                        value = ptOnLineRightOfUpperIn.ToString();
                        break;
                    case "OnLineRightOfLower":
                        Line lineOnLineRightOfLower
                            = GetLine(GetLineFlag.OnLineRightOfLower);
                        Point ptOnLineRightOfLower
                            = lineOnLineRightOfLower.Lerp(param);
                        value = ptOnLineRightOfLower.ToString();
                        break;
                    case "OnLineRightOfLowerIn":
                        Line lineOnLineRightOfLowerIn
                            = GetLine(GetLineFlag.OnLineRightOfLowerIn);
                        Point ptOnLineRightOfLowerIn
                            = lineOnLineRightOfLowerIn.Lerp(param);
                        value = ptOnLineRightOfLowerIn.ToString();
                        break;
                    case "OnLineRightOfMiddleBottom":
                        Line lineOnLineRightOfMiddleBottom
                            = GetLine(GetLineFlag.OnLineRightOfMiddleBottom);
                        Point ptOnLineRightOfMiddleBottom
                            = lineOnLineRightOfMiddleBottom.Lerp(param);
                        value = ptOnLineRightOfMiddleBottom.ToString();
                        break;
                    case "OnLineRightOfMiddleCenterB":
                        Line lineOnLineRightOfMiddleCenterB
                            = GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
                        Point ptOnLineRightOfMiddleCenterB
                            = lineOnLineRightOfMiddleCenterB.Lerp(param);
                        value = ptOnLineRightOfMiddleCenterB.ToString();
                        break;
                    case "OnLineRightOfMiddleTop":
                        Line lineOnLineRightOfMiddleTop
                            = GetLine(GetLineFlag.OnLineRightOfMiddleTop);
                        Point ptOnLineRightOfMiddleTop
                            = lineOnLineRightOfMiddleTop.Lerp(param);
                        value = ptOnLineRightOfMiddleTop.ToString();
                        break;
                    case "OnLineLeftOfMiddleBottom":
                        Line lineOnLineLeftOfMiddleBottom
                            = GetLine(GetLineFlag.OnLineLeftOfMiddleBottom);
                        Point ptOnLineLeftOfMiddleBottom
                            = lineOnLineLeftOfMiddleBottom.Lerp(param);
                        value = ptOnLineLeftOfMiddleBottom.ToString();
                        break;
                    case "OnLineLeftOfMiddleCenterB":
                        Line lineOnLineLeftOfMiddleCenterB
                            = GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
                        Point ptOnLineLeftOfMiddleCenterB
                            = lineOnLineLeftOfMiddleCenterB.Lerp(param);
                        value = ptOnLineLeftOfMiddleCenterB.ToString();
                        break;
                    case "OnLineLeftOfMiddleTop":
                        Line lineOnLineLeftOfMiddleTop
                            = GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
                        Point ptOnLineLeftOfMiddleTop
                            = lineOnLineLeftOfMiddleTop.Lerp(param);
                        value = ptOnLineLeftOfMiddleTop.ToString();
                        break;
                    case "OnLineBottomOfLower":
                        Line lineOnLineBottomOfLower
                            = GetLine(GetLineFlag.OnLineBottomOfLower);
                        Point ptOnLineBottomOfLower
                            = lineOnLineBottomOfLower.Lerp(param);
                        value = ptOnLineBottomOfLower.ToString();
                        break;
                    case "OnLineBottomOfLowerIn":
                        Line lineOnLineBottomOfLowerIn
                            = GetLine(GetLineFlag.OnLineBottomOfLowerIn);
                        Point ptOnLineBottomOfLowerIn
                            = lineOnLineBottomOfLowerIn.Lerp(param);
                        value = ptOnLineBottomOfLowerIn.ToString();
                        break;
                    case "OnLineTopOfLower":
                        Line lineOnLineTopOfLower
                            = GetLine(GetLineFlag.OnLineTopOfLower);
                        Point ptOnLineTopOfLower
                            = lineOnLineTopOfLower.Lerp(param);
                        value = ptOnLineTopOfLower.ToString();
                        break;
                    case "OnLineTopOfLowerIn":
                        Line lineOnLineTopOfLowerIn
                            = GetLine(GetLineFlag.OnLineTopOfLowerIn);
                        Point ptOnLineTopOfLowerIn
                            = lineOnLineTopOfLowerIn.Lerp(param);
                        value = ptOnLineTopOfLowerIn.ToString();
                        break;

                    case "OnLineBottomOfUpper":
                        Line lineOnLineBottomOfUpper
                            = GetLine(GetLineFlag.OnLineBottomOfUpper);
                        Point ptOnLineBottomOfUpper
                            = lineOnLineBottomOfUpper.Lerp(param);
                        value = ptOnLineBottomOfUpper.ToString();
                        break;
                    case "OnLineBottomOfUpperIn":
                        Line lineOnLineBottomOfUpperIn
                            = GetLine(GetLineFlag.OnLineBottomOfUpperIn);
                        Point ptOnLineBottomOfUpperIn
                            = lineOnLineBottomOfUpperIn.Lerp(param);
                        value = ptOnLineBottomOfUpperIn.ToString();
                        break;
                    case "OnLineTopOfUpper":
                        Line lineOnLineTopOfUpper
                            = GetLine(GetLineFlag.OnLineTopOfUpper);
                        Point ptOnLineTopOfUpper
                            = lineOnLineTopOfUpper.Lerp(param);
                        value = ptOnLineTopOfUpper.ToString();
                        break;
                    case "OnLineTopOfUpperIn":
                        Line lineOnLineTopOfUpperIn
                            = GetLine(GetLineFlag.OnLineTopOfUpperIn);
                        Point ptOnLineTopOfUpperIn
                            = lineOnLineTopOfUpperIn.Lerp(param);
                        value = ptOnLineTopOfUpperIn.ToString();
                        break;

                    case "LipOnLineFlange1LeftIn":
                        Line lineLipOnLineFlange1LeftIn
                            = GetLine(GetLineFlag.LipOnLineFlange1LeftIn);
                        Point ptLipOnLineFlange1LeftIn
                            = lineLipOnLineFlange1LeftIn.Lerp(param);
                        value = ptLipOnLineFlange1LeftIn.ToString();
                        break;
                    case "LipOnLineFlange1LeftLowerIn":
                        Line lineLipOnLineFlange1LeftLowerIn
                            = GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn);
                        Point ptLipOnLineFlange1LeftLowerIn
                            = lineLipOnLineFlange1LeftLowerIn.Lerp(param);
                        value = ptLipOnLineFlange1LeftLowerIn.ToString();
                        break;
                    case "LipOnLineFlange1In":
                        Line lineLipOnLineFlange1In
                            = GetLine(GetLineFlag.LipOnLineFlange1In);
                        Point ptLipOnLineFlange1In
                            = lineLipOnLineFlange1In.Lerp(param);
                        value = ptLipOnLineFlange1In.ToString();
                        break;
                    case "LipOnLineFlange1RightIn":
                        Line lineLipOnLineFlange1RightIn
                            = GetLine(GetLineFlag.LipOnLineFlange1RightIn);
                        Point ptLipOnLineFlange1RightIn
                            = lineLipOnLineFlange1RightIn.Lerp(param);
                        value = ptLipOnLineFlange1RightIn.ToString();
                        break;
                    case "LipOnLineFlange1RightLowerIn":
                        Line lineLipOnLineFlange1RightLowerIn
                            = GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn);
                        Point ptLipOnLineFlange1RightLowerIn
                            = lineLipOnLineFlange1RightLowerIn.Lerp(param);
                        value = ptLipOnLineFlange1RightLowerIn.ToString();
                        break;
                    case "LipOnLineFlange1Out":
                        Line lineLipOnLineFlange1Out
                            = GetLine(GetLineFlag.LipOnLineFlange1Out);
                        Point ptLipOnLineFlange1Out
                            = lineLipOnLineFlange1Out.Lerp(param);
                        value = ptLipOnLineFlange1Out.ToString();
                        break;
                    case "LipOnLineFlange2LeftIn":
                        Line lineLipOnLineFlange2LeftIn
                            = GetLine(GetLineFlag.LipOnLineFlange2LeftIn);
                        Point ptLipOnLineFlange2LeftIn
                            = lineLipOnLineFlange2LeftIn.Lerp(param);
                        value = ptLipOnLineFlange2LeftIn.ToString();
                        break;
                    case "LipOnLineFlange2LeftUpperIn":
                        Line lineLipOnLineFlange2LeftUpperIn
                            = GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn);
                        Point ptLipOnLineFlange2LeftUpperIn
                            = lineLipOnLineFlange2LeftUpperIn.Lerp(param);
                        value = ptLipOnLineFlange2LeftUpperIn.ToString();
                        break;
                    case "LipOnLineFlange2In":
                        Line lineLipOnLineFlange2In
                            = GetLine(GetLineFlag.LipOnLineFlange2In);
                        Point ptLipOnLineFlange2In
                            = lineLipOnLineFlange2In.Lerp(param);
                        value = ptLipOnLineFlange2In.ToString();
                        break;
                    case "LipOnLineFlange2RightIn":
                        Line lineLipOnLineFlange2RightIn
                            = GetLine(GetLineFlag.LipOnLineFlange2RightIn);
                        Point ptLipOnLineFlange2RightIn
                            = lineLipOnLineFlange2RightIn.Lerp(param);
                        value = ptLipOnLineFlange2RightIn.ToString();
                        break;
                    case "LipOnLineFlange2RightUpperIn":
                        Line lineLipOnLineFlange2RightUpperIn
                            = GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn);
                        Point ptLipOnLineFlange2RightUpperIn
                            = lineLipOnLineFlange2RightUpperIn.Lerp(param);
                        value = ptLipOnLineFlange2RightUpperIn.ToString();
                        break;
                    case "LipOnLineFlange2Out":
                        Line lineLipOnLineFlange2Out
                            = GetLine(GetLineFlag.LipOnLineFlange2Out);
                        Point ptLipOnLineFlange2Out
                            = lineLipOnLineFlange2Out.Lerp(param);
                        value = ptLipOnLineFlange2Out.ToString();
                        break;
                    case "OnLineCenterOfLowerB":
                        Line lineOnLineCenterOfLowerB
                            = GetLine(GetLineFlag.OnLineCenterOfLowerB);
                        Point ptOnLineCenterOfLowerB
                            = lineOnLineCenterOfLowerB.Lerp(param);
                        value = ptOnLineCenterOfLowerB.ToString();
                        break;
                    case "OnLineCenterOfLowerT":
                        Line lineOnLineCenterOfLowerT
                            = GetLine(GetLineFlag.OnLineCenterOfLowerT);
                        Point ptOnLineCenterOfLowerT
                            = lineOnLineCenterOfLowerT.Lerp(param);
                        value = ptOnLineCenterOfLowerT.ToString();
                        break;
                    case "OnLineCenterOfUpperT":
                        Line lineOnLineCenterOfUpperT
                            = GetLine(GetLineFlag.OnLineCenterOfUpperT);
                        Point ptOnLineCenterOfUpperT
                            = lineOnLineCenterOfUpperT.Lerp(param);
                        value = ptOnLineCenterOfUpperT.ToString();
                        break;
                    case "OnLineCenterOfUpperB":
                        Line lineOnLineCenterOfUpperB
                            = GetLine(GetLineFlag.OnLineCenterOfUpperB);
                        Point ptOnLineCenterOfUpperB
                            = lineOnLineCenterOfUpperB.Lerp(param);
                        value = ptOnLineCenterOfUpperB.ToString();
                        break;

                    // Unknown IDs return false, so callers can try other sources.
                    default:
                        GC.KeepAlive(this);
                        return false;
                } // Switch
            }
            return true;
        }
        /// <summary>
        /// Matches the raw name rather than a stripped ID, and assigns through the property
        /// setters, so rounding, Backup and hatch resolution apply. Normal, the point names and the
        /// formatted strings have no entry here and return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Vector")
            {
                Point val = Point.Parse(value);
                Vector = val;
            }
            else if (name == "YVector")
            {
                Point val = Point.Parse(value);
                YVector = val;
            }
            else if (name == "PenColor")
            {
                short val = StringConvert.ToInt16(value);
                PenColor = val;
            }
            else if (name == "PenWidth")
            {
                short val = StringConvert.ToInt16(value);
                PenWidth = val;
            }
            else if (name == "PenPattern")
            {
                short val = StringConvert.ToInt16(value);
                PenPattern = val;
            }
            else if (name == "HatchStyleType")
            {
                short val = StringConvert.ToInt16(value);
                HatchStyleType = val;
            }
            else if (name == "HatchPitch")
            {
                float val = StringConvert.ToSingle(value);
                HatchPitch = val;
            }
            else if (name == "HatchWidth")
            {
                short val = StringConvert.ToInt16(value);
                HatchWidth = val;
            }
            else if (name == "Paint")
            {
                PaintFlags val = StringConvert.ToEnum<PaintFlags>(value);
                Paint = val;
            }
            else if (name == "CGColor")
            {
                uint val = StringConvert.ToUInt32(value);
                CGColor = val;
            }
            else if (name == "Length")
            {
                // Length sets Depth through its setter, which rounds the value and makes up the
                // bounding-box shortfall.
                double val;
                val = StringConvert.ToDouble(value);
                Depth = val;
            }
            else if (name == "SizeT1")
            {
                double val;
                val = StringConvert.ToDouble(value);
                HeightLip = val;
            }
            else if (name == "SizeT2")
            {
                double val;
                val = StringConvert.ToDouble(value);
                Thickness = val;
            }
            else if (name == "SizeA")
            {
                double val;
                val = StringConvert.ToDouble(value);
                HeightA = val;
            }
            else if (name == "SizeB")
            {
                double val;
                val = StringConvert.ToDouble(value);
                HeightB = val;
            }
            else if (name == "Height")
            {
                // Height and Height_NoCommand both go to Interval, whose branch depends on whether
                // the bar is vertical.
                double val;
                val = StringConvert.ToDouble(value);
                Interval = val;
            }
            else if (name == "Height_NoCommand")
            {
                double val;
                val = StringConvert.ToDouble(value);
                Interval = val;
            }
            else if (name == "TopHeight")
            {
                double val;
                val = StringConvert.ToDouble(value);
                IntervalFromTop = val;
            }
            else if (name == "BottomHeight")
            {
                double val;
                val = StringConvert.ToDouble(value);
                IntervalFromBottom = val;
            }
            else if (name == "BaseFloorName")
            {
                // Passing null or empty here switches the floor back to being derived from height.
                BaseFloorName = value;
            }

            else if (name == "LightGaugeSteelSizeSBar")
            {
                // Size text is parsed and then split over the four size setters.
                LightGaugeSteelSize = value;
            }
            else if (name == "HaveBrokenLine")
            {
                bool val = StringConvert.ToBoolean(value);
                HaveBrokenLine = val;
            }
            else if (name == "BasePoint")
            {
                Point val = Point.Parse(value);
                BasePoint = val;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            // Returns true once the key matched, even if the setter found nothing to change.
            return true;
        }

        /// <summary>
        /// Every rule is checked, not only the first that fails. Each failure appends its message
        /// when errs is not null, and the result is false if any rule failed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            bool ret = true;
            // Each size and the length must be at least 0.01.
            if (Depth < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            if (HeightLip < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズCに0以下の数値は指定できません");
                }
            }
            if (Thickness < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズtに0以下の数値は指定できません");
                }
            }
            if (HeightA < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズHに0以下の数値は指定できません");
                }
            }
            if (HeightB < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }
            // Ratio rules: HeightA at least twice HeightLip, HeightB at least twice Thickness, and
            // HeightLip at least Thickness. For example, HeightA 19 with HeightLip 10 gives a
            // limit of 20, so the check fails.
            double limit;
            limit = HeightLip * 2;
            if (HeightA < limit)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズHとサイズCの関係は、サイズHがサイズCの二倍以上である必要があります");
                }
            }
            limit = Thickness * 2;
            if (HeightB < limit)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります");
                }
            }
            if (HeightLip < Thickness)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズCとサイズtの関係は、サイズCがサイズt以上である必要があります");
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Parameter-link names, each added after the base list. Compared with GetPropertyIDs, this
        /// list lacks Route.LightGaugeSteelType and Geometry.BasePoint.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection ret = base.GetParameterNamesOfParameterLink();
            ret.Add("Design.PenColor");
            ret.Add("Design.PenWidth");
            ret.Add("Design.PenPattern");
            ret.Add("Design.HatchStyleType");
            ret.Add("Design.HatchPitch");
            ret.Add("Design.HatchWidth");
            ret.Add("Design.Paint");
            ret.Add("Design.CGColor");
            ret.Add("Route.Length");
            ret.Add("Route.Height_NoCommand");
            ret.Add("Route.TopHeight");
            ret.Add("Route.BottomHeight");
            ret.Add("Route.BaseFloorName");
            ret.Add("Route.LightGaugeSteelSizeSBar");
            ret.Add("Display.HaveBrokenLine");
            ret.Add("FormatedString.FormatedSize");
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Property IDs offered for this entity after the base list; GetPropertyState assigns each
        /// one a state.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection ret = base.GetPropertyIDs(arg);
            ret.Add("Design.PenColor");
            ret.Add("Design.PenWidth");
            ret.Add("Design.PenPattern");
            ret.Add("Design.HatchStyleType");
            ret.Add("Design.HatchPitch");
            ret.Add("Design.HatchWidth");
            ret.Add("Design.Paint");
            ret.Add("Design.CGColor");
            ret.Add("Route.LightGaugeSteelType");
            ret.Add("Route.Length");
            ret.Add("Route.Height_NoCommand");
            ret.Add("Route.TopHeight");
            ret.Add("Route.BottomHeight");
            ret.Add("Route.BaseFloorName");
            ret.Add("Route.LightGaugeSteelSizeSBar");
            ret.Add("Display.HaveBrokenLine");
            ret.Add("FormatedString.FormatedSize");
            ret.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Fills in a state only when the base class returned None. HatchPitch and HatchWidth are
        /// read-only while HatchStyleType is 0 or below, and the steel type and formatted size are
        /// always read-only.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);
            if (state == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    if (HatchStyleType <= 0)
                    {
                        state = PropertyState.ReadOnly;
                    }
                    else
                    {
                        state = PropertyState.Normal;
                    }
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    if (HatchStyleType <= 0)
                    {
                        state = PropertyState.ReadOnly;
                    }
                    else
                    {
                        state = PropertyState.Normal;
                    }
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelType")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Length")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.Height_NoCommand")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelSizeSBar")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HaveBrokenLine")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
            }
            GC.KeepAlive(this);
            return state;
        }
        /// <summary>
        /// Offers only the four top and bottom flange edges for measuring. Each name after the
        /// Line. prefix is a line key that GetParameter resolves.
        /// </summary>
        public override StringCollection
            GetMeasureIDs(GetMeasureIDsArg arg)
        {
            StringCollection ret = new StringCollection();
            ret.Add("Line." + "OnLineTopOfUpper");
            ret.Add("Line." + "OnLineBottomOfUpper");
            ret.Add("Line." + "OnLineTopOfLower");
            ret.Add("Line." + "OnLineBottomOfLower");
            GC.KeepAlive(this);
            return ret;
        }
        public override DrawEntity
            CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Nothing is drawn when the base class does not create a draw entity.
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            Primitive drawPrimitive;
            System.Drawing.Color checkModeColor = new System.Drawing.Color();

            // The check-mode colour is computed only when CheckMode is on; otherwise the default
            // Color is passed on.
            if (CheckMode)
            {
                Point pt = BasePoint;
                checkModeColor = GetDisplayCheckColor(pt);
            }

            bool clipped = false;
            // Clip checking is requested only when the draw entity does not use a temporary
            // colour.
            byte check = (byte)(!drawEntity.TemporaryColor ? 1 : 0);
            PrimitiveList drawPrimitives
                = GetPrimitives(drawingSurface, check != 0, ref clipped);

            // When the bar was clipped and the surface shows clipped parts, the full unclipped
            // pieces are drawn first, as clones with pen colour 1000 and hidden-line suppression.
            if (clipped && IsShowClipped(drawingSurface))
            {
                foreach (Primitive pr in
                    GetPrimitives(drawingSurface, false))
                {
                    drawPrimitive = pr.Clone();
                    drawPrimitive.HL_NoneHiddenLine = true;
                    drawPrimitive.SetPenColor((short)1000);
                    drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }

            // Each visible piece goes through the drawings-comparison and check-mode helper before
            // its draw items are added.
            foreach (Primitive pr in drawPrimitives)
            {
                drawPrimitive = GetDrawingsComparisonAndCheckModePrimitive(pr, checkModeColor);
                drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return drawEntity;
        }
        /// <summary>
        /// Export always requests clip checking and clones each piece before applying the
        /// check-mode pen colour, so the stored primitive keeps its own colour.
        /// </summary>
        public override ExportPrimitives
            GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            ExportPrimitives ret = CreateBasicExportPrimitives(drawingSurface);
            if (ret == null)
            {
                return null;
            }

            Primitive drawPrimitive;
            System.Drawing.Color checkModeColor = new System.Drawing.Color();
            if (CheckMode)
            {
                Point pt = BasePoint;
                checkModeColor = GetDisplayCheckColor(pt);
            }
            foreach (Primitive pr in
                GetPrimitives(drawingSurface, true))
            {
                drawPrimitive = pr.Clone();
                if (CheckMode)
                {
                    drawPrimitive.SetPenColor(checkModeColor);
                }
                ret.Add(drawPrimitive);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Registers snap points and snap lines under the same names that GetParameter and GetLine
        /// use, so a snapped name can later be turned back into coordinates, as MeasureMove does.
        /// </summary>
        public override SearchPoints
            CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints sp = new SearchPoints();
            Point pt;
            Line line;

            pt = RightTopPointOfLower;
            sp.AddPoint("RightTopPointOfLower", pt, drawingSurface);
            pt = RightBottomPointOfLower;
            sp.AddPoint("RightBottomPointOfLower", pt, drawingSurface);
            pt = LeftTopPointOfLower;
            sp.AddPoint("LeftTopPointOfLower", pt, drawingSurface);
            pt = LeftBottomPointOfLower;
            sp.AddPoint("LeftBottomPointOfLower", pt, drawingSurface);

            pt = RightTopPointOfUpper;
            sp.AddPoint("RightTopPointOfUpper", pt, drawingSurface);
            pt = RightBottomPointOfUpper;
            sp.AddPoint("RightBottomPointOfUpper", pt, drawingSurface);
            pt = LeftTopPointOfUpper;
            sp.AddPoint("LeftTopPointOfUpper", pt, drawingSurface);
            pt = LeftBottomPointOfUpper;
            sp.AddPoint("LeftBottomPointOfUpper", pt, drawingSurface);

            pt = LipRightPointOfLower;
            sp.AddPoint("LipRightPointOfLower", pt, drawingSurface);
            pt = LipLeftPointOfLower;
            sp.AddPoint("LipLeftPointOfLower", pt, drawingSurface);
            pt = LipRightPointOfUpper;
            sp.AddPoint("LipRightPointOfUpper", pt, drawingSurface);
            pt = LipLeftPointOfUpper;
            sp.AddPoint("LipLeftPointOfUpper", pt, drawingSurface);

            pt = LeftPoint;
            sp.AddPoint("LeftPoint", pt, drawingSurface);
            pt = RightPoint;
            sp.AddPoint("RightPoint", pt, drawingSurface);
            line = GetLine(GetLineFlag.OnLineRightOfLower);
            sp.AddOnLine("OnLineRightOfLower", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineTopOfLower);
            sp.AddOnLine("OnLineTopOfLower", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfLower);
            sp.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineBottomOfLower);
            sp.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineRightOfUpper);
            sp.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineTopOfUpper);
            sp.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfUpper);
            sp.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineBottomOfUpper);
            sp.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineRightOfMiddleBottom);
            sp.AddOnLine("OnLineRightOfMiddleBottom", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineRightOfMiddleTop);
            sp.AddOnLine("OnLineRightOfMiddleTop", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
            sp.AddOnLine("OnLineLeftOfMiddleTop", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfMiddleBottom);
            sp.AddOnLine("OnLineLeftOfMiddleBottom", line, drawingSurface);

            line = GetLine(GetLineFlag.OnLineRightOfLowerIn);
            sp.AddOnLine("OnLineRightOfLowerIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineTopOfLowerIn);
            sp.AddOnLine("OnLineTopOfLowerIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfLowerIn);
            sp.AddOnLine("OnLineLeftOfLowerIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineBottomOfLowerIn);
            sp.AddOnLine("OnLineBottomOfLowerIn", line, drawingSurface);

            line = GetLine(GetLineFlag.OnLineRightOfUpperIn);
            sp.AddOnLine("OnLineRightOfUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineTopOfUpperIn);
            sp.AddOnLine("OnLineTopOfUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfUpperIn);
            sp.AddOnLine("OnLineLeftOfUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineBottomOfUpperIn);
            sp.AddOnLine("OnLineBottomOfUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
            sp.AddOnLine("OnLineRightOfMiddleCenterB", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
            sp.AddOnLine("OnLineLeftOfMiddleCenterB", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1RightIn);
            sp.AddOnLine("LipOnLineFlange1RightIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1LeftIn);
            sp.AddOnLine("LipOnLineFlange1LeftIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn);
            sp.AddOnLine("LipOnLineFlange1RightLowerIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn);
            sp.AddOnLine("LipOnLineFlange1LeftLowerIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1In);
            sp.AddOnLine("LipOnLineFlange1In", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange1Out);
            sp.AddOnLine("LipOnLineFlange1Out", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2RightIn);
            sp.AddOnLine("LipOnLineFlange2RightIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2LeftIn);
            sp.AddOnLine("LipOnLineFlange2LeftIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn);
            sp.AddOnLine("LipOnLineFlange2RightUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn);
            sp.AddOnLine("LipOnLineFlange2LeftUpperIn", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2In);
            sp.AddOnLine("LipOnLineFlange2In", line, drawingSurface);
            line = GetLine(GetLineFlag.LipOnLineFlange2Out);
            sp.AddOnLine("LipOnLineFlange2Out", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineCenterOfLowerB);
            sp.AddOnLine("OnLineCenterOfLowerB", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineCenterOfLowerT);
            sp.AddOnLine("OnLineCenterOfLowerT", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineCenterOfUpperT);
            sp.AddOnLine("OnLineCenterOfUpperT", line, drawingSurface);
            line = GetLine(GetLineFlag.OnLineCenterOfUpperB);
            sp.AddOnLine("OnLineCenterOfUpperB", line, drawingSurface);
            GC.KeepAlive(this);
            return sp;
        }
        /// <summary>
        /// Axis trackers sit at LeftPoint, pointing along −Vector, and at RightPoint, pointing
        /// along Vector; their names are the ones ModifyOnAxis handles. A rotate tracker and a move
        /// tracker are both placed at BasePoint.
        /// </summary>
        public override Trackers
            CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers ret = new Trackers();
            Tracker tracker;
            Point pt;
            Point vector, endPoint, basePoint;
            pt = Vector * -1;
            endPoint = LeftPoint;
            basePoint = LeftPoint;
            tracker
                = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", basePoint, endPoint, pt);
            ret.Add(tracker);
            vector = Vector;
            endPoint = RightPoint;
            basePoint = RightPoint;
            tracker
                = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", basePoint, endPoint, vector);
            ret.Add(tracker);
            pt = BasePoint;
            tracker
                = CreateRotateTracker(drawingSurface
                    , pt, GetRotateTrackerAngle(Normal, Vector, null));
            ret.Add(tracker);
            tracker
                = CreateMoveTracker(drawingSurface, BasePoint);
            ret.Add(tracker);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Hidden-line output uses the clipped pieces, with clip checking on.
        /// </summary>
        public override HiddenEntity
                 CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity hiddenEntity
           = CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
            {
                return null;
            }
            foreach (Primitive pr in
                GetPrimitives(drawingSurface, true))
            {
                pr.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return hiddenEntity;
        }
        /// <summary>
        /// Shading uses the whole stored primitive, not the clipped pieces. In check mode a clone
        /// receives the check colour, so the stored CG colour is left alone.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity
                = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }
            if (CheckMode)
            {
                Primitive primitive2 = primitive.Clone();
                System.Drawing.Color checkModeColor;
                Point pt = BasePoint;
                checkModeColor = GetDisplayCheckColor(pt);
                primitive2.SetCGColor(checkModeColor);
                primitive2.AddShadingItemsToShadingEntity(
                    shadingEntity, shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(
                    shadingEntity, shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return shadingEntity;
        }
        /// <summary>
        /// Sets only the centre, at the midpoint of the upper flange's right-top and left-bottom
        /// corners; the box size keeps the default from new Box().
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            Point center, pt;
            Box retValue = new Box();
            pt = LeftBottomPointOfUpper;
            center = (RightTopPointOfUpper + pt) * 0.5;
            retValue.Center = center;
            GC.KeepAlive(this);
            return retValue;
        }
        /// <summary>
        /// The overload without a surface returns the primitive's full box, the same box the Depth
        /// getter measures.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box ret = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Tests only the axis segment against the clip box, consistent with the line clip type.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool intersects;
            Line l = GetClipBaseLine();
            intersects = clipBox.Intersects(l);
            GC.KeepAlive(this);
            return intersects;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsExpSelItem()
        {
            return true;
        }
        public override string GetExpSelFloor()
        {
            return BaseFloorName;
        }
        public override string GetExpSelGroup()
        {
            return EntityType;
        }
        /// <summary>
        /// Joins EntityType, a backslash, then HeightA×HeightB×HeightLip×Thickness, for example the
        /// type key followed by 19×25×10×0.5. The order differs from FormatedSize, which puts
        /// HeightB first.
        /// </summary>
        public override string GetExpSelItem()
        {
            string ret;
            ret = EntityType
                + "\\"
                + HeightA
                + "×"
                + HeightB
                + "×"
                + HeightLip
                + "×"
                + Thickness;
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Interference checks use the entity's Normal and Vector, not the primitive's own axes.
        /// </summary>
        public override Point GetInterferenceNormal()
        {
            return Normal;
        }
        public override Point GetInterferenceVector()
        {
            return Vector;
        }
        #endregion entity

        /// <summary>
        /// Shifts the primitive by the move vector after Backup; BasePoint and every edge point
        /// move with it.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Moves arg.BasePoint to the origin, rotates, and moves back, which rotates about that
        /// point. For example, with base (100,0,0), a point at (200,0,0) turned 90 degrees about Z
        /// becomes (100,0,0), then (0,100,0), then (100,100,0).
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            Point verctorBack = -(arg.BasePoint);
            primitive.Move(verctorBack);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same translate, transform, translate pattern, so arg.BasePoint stays fixed. For example,
        /// with base (100,0,0) and a uniform scale of 2, a point at (150,0,0) ends at (200,0,0).
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            Point verctorBack = -(arg.BasePoint);
            primitive.Move(verctorBack);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Mirrors about arg.BasePoint on the flagged axes, using the same translation around the
        /// transform.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Point verctorBack = -(arg.BasePoint);
            primitive.Move(verctorBack);
            primitive.Reverse(
            arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Resizes the bar from a measured move of one named point toward another, working on a
        /// rectangle that spans the length and HeightB.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string retStr = null;
            // Identical point names mean no move, so the method returns false before any Backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Backup runs before the names are resolved, so a later false return still leaves that
            // backup behind.
            Backup();
            retStr = null;
            if (!GetParameter(arg.BasePointName, ref retStr))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Points travel as strings: GetParameter formats them and Point.Parse reads them back,
            // so only names GetParameter knows can be used.
            Point ptBase = Point.Parse(retStr);
            if (!GetParameter(arg.MovePointName, ref retStr))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point pt2 = Point.Parse(retStr);
            Point vector, movedNormal;
            vector = Vector;
            movedNormal = Normal;
            // Only moves off the member's own axes are handled here. Any move along an axis is
            // rejected.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (arg.GetAxisType(movedNormal, vector) > MeasureArg.AxisTypes.AXIS_Y)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The rectangle has width Depth along Vector and height HeightB, with its centre half
            // a HeightB away from BasePoint along −YVector.
            Rectangle area = new Rectangle();
            Point tT = -YVector * (HeightB * 0.5);
            Point basePoint = BasePoint + tT;
            area.Center = basePoint;
            area.Width = Depth;
            area.Height = HeightB;
            Point normal = Normal;
            area.Normal = normal;
            Point v = Vector;
            area.Vector = v;
            if (!arg.MeasureMoveRectangle(ref area, ptBase, pt2))
            {
                GC.KeepAlive(this);
                return false;
            }
            // A height below twice Thickness is raised to that minimum, matching CheckParameters'
            // HeightB rule; for example, Thickness 0.5 keeps HeightB at 1 or more.
            double lim = Thickness * 2;
            if (area.Height < lim)
            {
                area.Height = Thickness * 2;
            }
            // Depth and HeightB go through their setters, and then the base point is placed midway
            // between the rectangle's edges 0 and 1.
            Depth = area.Width;
            HeightB = area.Height;
            Point edge = area.get_Edge(1);
            Point pt = (area.get_Edge(0) + edge) / 2;
            BasePoint = pt;
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Returns a single clone, so callers do not alter the stored primitive.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList retValue = new PrimitiveList();

            retValue.Add(primitive.Clone());
            GC.KeepAlive(this);
            return retValue;
        }
        /// <summary>
        /// Handles the tracker names and section-handle names below. Any other name changes nothing
        /// except the Backup taken first.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();
            if ((arg.Name == "LeftPoint"
                || arg.Name == "RightPoint"))
            {
                // A centre-based edit grows both ends: an arg.Value of 50 adds 100 to the length.
                if (arg.basePointIsCenter)
                {
                    double gap = arg.Value * 2;
                    double newLength = Depth + gap;
                    // The new depth goes to the primitive first, so GetMinSteelLength measures the
                    // lengthened shape, and a negative minimum is added back. For example, 1100
                    // with a minimum of −20 becomes 1120.
                    primitive.Depth = newLength;
                    double minLength = GetMinSteelLength();
                    if (minLength < 0)
                    {
                        newLength = newLength - minLength;
                    }
                    Depth = newLength;
                }
                else
                {
                    double length = Depth;
                    double gap = arg.Value;
                    double newLength = Depth + gap;
                    primitive.Depth = newLength;
                    double minLength = GetMinSteelLength();
                    if (minLength < 0)
                    {
                        newLength = newLength - minLength;
                    }
                    // A one-ended edit keeps the opposite end fixed by moving BasePoint half the
                    // change. For example, 1000 to 1050 at RightPoint moves BasePoint 25 along
                    // Vector, so the right end moves 50 and the left end stays.
                    if (arg.Name == "RightPoint")
                    {
                        Point v = Vector * ((length - newLength) * 0.5);
                        Point newBasePoint = BasePoint - v;
                        BasePoint = newBasePoint;
                    }
                    else
                    {
                        Point v = Vector * ((length - newLength) * 0.5);
                        Point newBasePoint = BasePoint + v;
                        BasePoint = newBasePoint;
                    }
                    Depth = newLength;
                }
            }
            else if (arg.Name == "TopPointOfLower")
            {
                // Changes HeightA by arg.Value through Calc.GetAboveMinimumValue, then raises it
                // to at least twice Thickness.
                double gap = arg.Value;
                HeightA = Calc.GetAboveMinimumValue(false, HeightA, gap);
                double lim = Thickness * 2;
                if (HeightA < lim)
                {
                    HeightA = Thickness * 2;
                }
            }
            else if ((arg.Name == "BottomPointOfUpper"
                || arg.Name == "BottomPointOfLower"))
            {
                // The two bottom names change HeightB the same way, but the lower limit applied
                // here is Thickness rather than twice Thickness.
                double gap = arg.Value;
                HeightB = Calc.GetAboveMinimumValue(false, HeightB, gap);
                if (HeightB < Thickness)
                {
                    HeightB = Thickness;
                }
            }
        }
        /// <summary>
        /// Anchored midway between StartPoint and EndPoint, which is BasePoint moved −HeightB/2
        /// along YVector and −HeightA/2 along Normal. The connectCenter argument is not used.
        /// </summary>
        public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)]bool connectCenter)
        {
            Point edge, ret;
            edge = EndPoint;
            ret = (StartPoint + edge) * 0.5;
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Frame route data uses Vector and Normal as the axes, HeightB as the shape width and
        /// HeightA as the height, with text aligned to the bottom.
        /// </summary>
        public virtual Point GetFrameRouteVector()
        {
            return Vector;
        }
        public virtual Point GetFrameRouteNormal()
        {
            return Normal;
        }
        public virtual double GetFrameShapeWidth()
        {
            return HeightB;
        }
        public virtual double GetFrameShapeHeight()
        {
            return HeightA;
        }
        public virtual Alignment GetFrameRouteInfomationTextAlignment()
        {
            return Alignment.Bottom;
        }

        public virtual void Stretch(StretchArg arg)
        {
            bool expand = false;
            Point edgeVector;
            Point startPoint, endPoint;
            endPoint = EndPoint;
            startPoint = StartPoint;
            // StretchDirection decides whether the selection applies and sets expand. When it
            // returns false, the bar is left unchanged.
            if (!arg.SelectRange.StretchDirection(startPoint, endPoint, ref expand))
            {
                return;
            }
            // The end points are read again after that call, and the stretch direction is built
            // from these fresh values.
            endPoint = EndPoint;
            startPoint = StartPoint;
            Point subst = endPoint - startPoint;
            Point vector = subst.UnitVector();
            // Only the part of the move along StartPoint to EndPoint counts; any sideways movement
            // is ignored.
            double stretch = arg.MoveVector.ComponentsOfVector(vector);
            double delta;
            // The expand flag flips the sign, so the same move lengthens or shortens the bar
            // depending on which end is taken.
            if (expand)
            {
                delta = -stretch;
            }
            else
            {
                delta = stretch;
            }
            // The new length is held at or above GetEdgeLength. If it is still under 0.01, the bar
            // is deleted instead of being shrunk.
            double newLength = Depth + delta;
            double minLength = GetEdgeLength();
            if (newLength < minLength)
            {
                newLength = minLength;
            }
            if (newLength < 0.01)
            {
                Delete();
                return;
            }
            // BasePoint shifts by half the change so that one end stays put. For example, Depth
            // 1000 with a stretch of 100 and no expand gives 1100 and moves BasePoint 50 along
            // Vector, keeping StartPoint fixed; with expand the shift goes the other way and
            // EndPoint stays.
            Point vector2 = Vector * ((Depth - newLength) * 0.5);
            if (expand)
            {
                edgeVector = vector2;
            }
            else
            {
                edgeVector = -vector2;
            }
            // There is no separate Backup here; the BasePoint and Depth setters take one when
            // their values change.
            Point newBasePoint = BasePoint + edgeVector;
            BasePoint = newBasePoint;
            Depth = newLength;
        }

        /// <summary>
        /// Compares only against other single bars. An external entity's primitive is cloned and
        /// moved by its external base point so that both shapes are compared in the same space,
        /// with a tolerance of 0.001.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            SteelOfLipType prim2;
            SteelOfLipType prim1;
            LightGaugeSteelOfSBarType targetEntity
                = entity as LightGaugeSteelOfSBarType;
            if (targetEntity == null)
            {
                return false;
            }
            prim1 = primitive;
            prim2 = targetEntity.primitive;
            if (IsExternal)
            {
                prim1 = (SteelOfLipType)prim1.Clone();
                Point ptMove = ExternalBasePoint;
                prim1.Move(ptMove);
            }
            if (entity.IsExternal)
            {
                prim2 = (SteelOfLipType)prim2.Clone();
                Point ptMove = entity.ExternalBasePoint;
                prim2.Move(ptMove);
            }
            if (!prim1.IsNear(prim2, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names of the lines GetLine can build. GetParameter's line keys and the search-line names
        /// use the same spellings.
        /// </summary>
        public enum GetLineFlag
        {
            OnLineLeftOfUpper,
            OnLineLeftOfUpperIn,
            OnLineLeftOfLower,
            OnLineLeftOfLowerIn,
            OnLineRightOfUpper,
            OnLineRightOfUpperIn,
            OnLineRightOfLower,
            OnLineRightOfLowerIn,
            OnLineRightOfMiddleBottom,
            OnLineRightOfMiddleCenterB,
            OnLineRightOfMiddleTop,
            OnLineLeftOfMiddleBottom,
            OnLineLeftOfMiddleCenterB,
            OnLineLeftOfMiddleTop,
            OnLineBottomOfLower,
            OnLineBottomOfLowerIn,
            OnLineTopOfLower,
            OnLineTopOfLowerIn,
            OnLineBottomOfUpper,
            OnLineBottomOfUpperIn,
            OnLineTopOfUpper,
            OnLineTopOfUpperIn,
            LipOnLineFlange1RightIn,
            LipOnLineFlange1LeftIn,
            LipOnLineFlange2RightIn,
            LipOnLineFlange2LeftIn,
            LipOnLineFlange1RightLowerIn,
            LipOnLineFlange1LeftLowerIn,
            LipOnLineFlange2RightUpperIn,
            LipOnLineFlange2LeftUpperIn,
            LipOnLineFlange1In,
            LipOnLineFlange1Out,
            LipOnLineFlange2In,
            LipOnLineFlange2Out,
            OnLineCenterOfLowerB,
            OnLineCenterOfLowerT,
            OnLineCenterOfUpperT,
            OnLineCenterOfUpperB
        }
    }
}
