/*
 * Models a light-gauge C-channel steel member as a CAD entity by wrapping one CC.SteelOfCType
 * primitive and exposing its axes, section sizes, length, heights above a floor and pen, hatch and
 * render settings as properties. Each setter calls base.Backup() before it changes the primitive.
 * Named corner, mid and interpolated points are read from the primitive's Edges array and reused
 * by GetParameter, CreateSearchPoints and CreateTrackers, and MeasureMove parses those same point
 * strings back. Drawing, hidden-line and export output go through GetPrimitives, which clips the
 * member along its axis line and returns shortened clones for each visible segment. Copy, Read and
 * Write carry the primitive and the stored floor name on top of what the base class handles.
 */
#pragma warning disable 1591

namespace ValleLia.Entities.Architecture
{

    using System;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Collections.Specialized;
    using CC=ValleLia.Primitives;
    using ValleLia.Tools;
    using ValleLia.Math;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Shading;
    using Point = ValleLia.Math.Point;
    using Rectangle = ValleLia.Math.Rectangle;
    using StringCollection = System.Collections.Specialized.StringCollection;
    
    /// <summary>
    /// Each instance owns exactly one primitive for its whole life: the constructor creates it, and
    /// Copy and Read fill it in place, so the field reference is never replaced. Every edit command
    /// here (move, rotate, scale, reverse, stretch, axis modify, measure) acts on that single
    /// primitive, either directly or through the property setters.
    /// </summary>
    [Serializable]
    public class LightGaugeSteelOfCChannelType : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IStretch
    {

        /// <summary>
        /// Holds all geometry and display state except the floor name; GetPrimitives,
        /// CreateShadingEntity and IsNearShape clone it before altering a copy, so those paths
        /// leave the entity's own state as it was.
        /// </summary>
        private CC.SteelOfCType primitive;
        /// <summary>
        /// Explicit floor name. When null or empty, BaseFloorName derives a name from the base
        /// point's height for each read without storing it; Read and Write persist it under the key
        /// BaseFloorName.
        /// </summary>
        private string baseFloorName;
    
        /// <summary>
        /// Prepended by GetDefaultItemNameLinkText to the link text it builds.
        /// </summary>
        private const string ItemNamePrefix = "";

        /// <summary>
        /// Every entity gets its own primitive here, which Copy and Read later overwrite in place
        /// rather than replace.
        /// </summary>
        public LightGaugeSteelOfCChannelType()
        {
            this.primitive = new CC.SteelOfCType();
        }

        // ==============================================================================
        // 一般情報

        // ------------------------------------------------------------------------------

        /// <summary>
        /// 法線ベクトルを返します。読み取り専用です。
        /// </summary>
        public Point Normal
        {
            // The entity's normal is the primitive's YVector taken as is, while Vector and YVector
            // below are the negated primitive Normal and Vector, so the entity's three axes map
            // onto the primitive's with two sign flips.
            get
            {
                Point value = this.primitive.YVector;
                
                // System.GC.KeepAlive keeps this object reachable up to this call and has no
                // effect on the value returned; the same call follows primitive access throughout
                // the class.
                System.GC.KeepAlive(this); 

                return value; 
            }
        }

        /// <summary>
        /// 方向ベクトルを参照、設定する。
        /// </summary>
        public Point Vector
        {
            get
            {
                // Negated, so the entity's direction is opposite to the primitive's Normal; e.g. a
                // primitive Normal of (0,0,-1) reads as a Vector of (0,0,1).
                Point value = -this.primitive.Normal;
                
                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // The comparison goes through the getter, so it is made in entity terms; an
                // unchanged value takes no backup and leaves the primitive alone.
                if (this.Vector == value)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();

                    // Negated back into the primitive's convention, the inverse of the getter, so
                    // reading Vector right after setting it returns the same point.
                    Point normal = -value;
                    this.primitive.Normal = normal;

                    System.GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 図心方向ベクトルを参照、設定する。
        /// </summary>
        public Point YVector
        {
            get
            {
                // Same sign convention as Vector: the entity's YVector is the negated primitive
                // Vector.
                Point value = -this.primitive.Vector;

                System.GC.KeepAlive(this);

                return value;
            }
            set
            {
                if (this.YVector == value)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();

                    // Negated back before storage so getter and setter stay exact inverses.
                    Point vector = -value;
                    this.primitive.Vector = vector;

                    System.GC.KeepAlive(this);
                }
            }
        }

        // ==============================================================================
        // CAD共通
        // ------------------------------------------------------------------------------
        /// <summary>
        /// ペン色を参照、設定する。
        /// </summary>
        public override Int16 PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                // Backup runs only when the stored value really differs and always before the
                // primitive changes, so the backup captures the old value; most setters below
                // follow this guard-then-backup order.
                if (this.primitive.PenColor != value)
                {
                    base.Backup();

                    this.primitive.PenColor = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// ペン幅を参照、設定する。
        /// </summary>
        public override Int16 PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth != value)
                {
                    base.Backup();

                    this.primitive.PenWidth = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// ペンパターンを参照、設定する。
        /// </summary>
        public override Int16 PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern != value)
                {
                    base.Backup();

                    this.primitive.PenPattern = value;
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// ハッチスタイルを参照、設定する。
        /// </summary>
        public override Int16 HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                // Choosing a style also resets the pitch to that style's default from
                // HatchStyles.GetHatchPitch, discarding any custom pitch set before.
                if (this.primitive.HatchStyle != value)
                {
                    base.Backup();

                    this.primitive.HatchStyle = value;

                    // The style is read back from the primitive instead of using value, so the
                    // pitch is looked up for whatever the primitive actually stored.
                    Int16 hatchStyle = this.primitive.HatchStyle;
                    Single hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                    this.primitive.HatchPitch = hatchPitch;

                    System.GC.KeepAlive(this);
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// ハッチスタイルタイプを参照、設定する。
        /// </summary>
        public override Int16 HatchStyleType
        {
            get
            {
                // The type is not stored; it is derived each time from the current style ID
                // through HatchStyles.GetHatchStyleType.
                Int16 hatchStyle = this.primitive.HatchStyle;
                Int16 value = ValleLia.Application.HatchStyles.GetHatchStyleType(hatchStyle);

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // A type becomes a concrete style ID by asking HatchStyles for the ID nearest to
                // that type at the current effective pitch, i.e. HatchPitch, which falls back to
                // the style default while the stored pitch is below 0.1.
                Int16 hatchStyle = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);

                if (this.primitive.HatchStyle != hatchStyle)
                {
                    base.Backup();
                    this.primitive.HatchStyle = hatchStyle;

                    Primitives.SteelOfCType primitive = this.primitive;
                    Int16 hatchStyle2 = primitive.HatchStyle;
                    // A default pitch is filled in only when a real style is chosen (ID above
                    // zero) and the stored pitch is still below the 0.1 that counts as unset; a
                    // pitch already set is kept. E.g. stored pitch 0 with new style 3 takes style
                    // 3's default pitch.
                    if (hatchStyle2 > 0 && primitive.HatchPitch < 0.1f)
                    {
                        Single hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle2);
                        this.primitive.HatchPitch = hatchPitch;
                    }

                    System.GC.KeepAlive(this);
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// ハッチピッチを参照、設定する。
        /// </summary>
        public override Single HatchPitch
        {
            get
            {
                Single hatchPitch;
                Primitives.SteelOfCType primitive = this.primitive;

                hatchPitch = primitive.HatchPitch;

                // A stored pitch below 0.1 counts as unset, so the style's default pitch is
                // reported instead; e.g. stored 0.0 returns GetHatchPitch(style), while stored 2.5
                // returns 2.5.
                if (hatchPitch < 0.1f)
                {
                    Int16 hatchStyle = primitive.HatchStyle;
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                }

                System.GC.KeepAlive(this); 

                return hatchPitch;
            }
            set
            {
                // Values below 0.1 are ignored without a backup, matching the getter's threshold,
                // so this property cannot put the pitch back into the unset range.
                if (this.primitive.HatchPitch != value && value >= 0.1f)
                {
                    base.Backup();

                    this.primitive.HatchPitch = value;
                    // this.HatchPitch now returns the new value, so the style is moved to the ID
                    // closest to the current style type at the new pitch.
                    this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

                    System.GC.KeepAlive(this);
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// ハッチ線幅を参照、設定する。
        /// </summary>
        public override Int16 HatchWidth
        {
            get
            {
                Int32 value;
                Int16 width = this.primitive.HatchWidth;

                // A stored width of zero is reported as 1; the setter likewise ignores zero, so
                // this property never writes 0 back.
                if (width == 0)
                {
                    value = 1;
                }
                else
                {
                    value = width;
                }

                return (Int16)value; 
            }
            set
            {
                if (this.primitive.HatchWidth != value && value != 0)
                {
                    base.Backup();

                    this.primitive.HatchWidth = value;
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 陰線処理を参照、設定する
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags value = this.primitive.Paint;

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                if (this.primitive.Paint == value)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();

                    this.primitive.Paint = value;

                    System.GC.KeepAlive(this);
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// レンダリング色を参照、設定する
        /// </summary>
        public override UInt32 CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor != value)
                {
                    base.Backup();

                    this.primitive.CGColor = value;
                }
            }
        }

        // ==============================================================================
        // 経路情報

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材の長さを参照、設定する
        /// </summary>
        public Double Depth
        {
            get
            {
                // The length is read from the primitive's bounding box depth, not from
                // primitive.Depth, so the two can differ; the setter below compensates for exactly
                // that gap.
                Box bb = this.primitive.GetBoundingBox();
                Double value = bb.Depth;
 
                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // Rounding comes before the comparison, so a value that rounds to the current
                // length causes no change and no backup.
                value = Calc.RoundEntity(value);

                if (this.Depth != value)
                {
                    base.Backup();

                    // Setting primitive.Depth and then measuring the bounding box again yields the
                    // gap between the two, which is added so the box depth lands on the requested
                    // value. E.g. asking for 1000 when the box then reads 998 gives n = 2 and
                    // stores primitive.Depth 1002.
                    this.primitive.Depth = value;
                    double n = value - this.Depth;
                    this.primitive.Depth = this.primitive.Depth + n;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary> 
        /// 鋼材形状の厚さを参照、設定する
        /// </summary>
        public Double Thickness
        {
            get
            {
                // Only ThicknessA is reported; the setter writes the same value to ThicknessA and
                // ThicknessB, so through this class they stay equal, and SizeT1 and SizeT2 both
                // map to this one property.
                return this.primitive.ThicknessA;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.primitive.ThicknessA != value)
                {
                    base.Backup();

                    // Writing both fields keeps them equal, which is what lets the getter read
                    // ThicknessA alone.
                    this.primitive.ThicknessA = value;
                    this.primitive.ThicknessB = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材形状の高さｈの長さを参照、設定する
        /// </summary>
        public Double HeightA
        {
            get
            {
                return this.primitive.HeightA;
            }
            set
            {
                value = Calc.RoundEntity(value);

                // Compared through the getter after rounding. This setter does not apply the rule
                // that HeightA is at least twice Thickness; CheckParameters reports it and
                // ModifyOnAxis clamps to it.
                if (this.HeightA != value)
                {
                    base.Backup();

                    this.primitive.HeightA = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材形状の幅ｂの長さを参照、設定する
        /// </summary>
        public Double HeightB
        {
            get
            {
                return this.primitive.HeightB;
            }
            set
            {
                value = Calc.RoundEntity(value);

                // No relation to Thickness is applied here; CheckParameters reports HeightB below
                // Thickness, and ModifyOnAxis and MeasureMove raise it to Thickness.
                if (this.primitive.HeightB != value)
                {
                    base.Backup();

                    this.primitive.HeightB = value;
                }
            }
        }
        // ------------------------------------------------------------------------------
        /// <summary> 
        /// 高さを参照、設定する（高さがマイナスの時は下方向に移動）
        /// </summary>
        public Double Interval
        {
            get
            {
                Double value;

                // The member counts as vertical when its Vector is near 0° or 180° from the Z
                // axis; then the height is the base point's Z converted to a height above the base
                // floor. Any other orientation reports the top height, so a horizontal member
                // gives the same value as IntervalFromTop.
                Point z = Point.ZVector;
                Double angle = Point.Angle(this.Vector, z);

                if (Calc.IsNearZero(angle) || Calc.IsNearValue(angle, 180))
                {
                    Point bp = this.BasePoint;
                    value = base.FloorHeightSetting.GetReviceHeightFromFloor(bp.Z, this.BaseFloorName);
                }
                else
                {
                    value = this.IntervalFromTop;
                }
                
                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // The backup is taken unconditionally, even when the requested height equals the
                // current one.
                base.Backup();

                Point z = Point.ZVector;
                Double angle = Point.Angle(this.Vector, z);

                if (Calc.IsNearZero(angle) || Calc.IsNearValue(angle, 180))
                {
                    // Only the base point's Z moves, by the requested minus the current height;
                    // e.g. current 2400 and value 2500 raise it by 100. Unlike IntervalFromTop,
                    // this vertical path does not round the value.
                    this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + (value - this.Interval);
                }
                else
                {
                    // Non-vertical members defer to IntervalFromTop, which rounds the value and
                    // takes a second backup.
                    this.IntervalFromTop = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材の上端の高さを参照、設定する（高さがマイナスの時は下方向に移動）
        /// </summary>
        public Double IntervalFromTop
        {
            get
            {
                // The highest of the eight corner points from PointArray marks the top;
                // FloorHeightSetting turns its Z into a height above BaseFloorName. On equal Z the
                // earlier point is kept, which gives the same result.
                Point p1 = this.PointArray[0];

                for (Int32 i = 1; i < 8; i++)
                {
                    Point p2 = this.PointArray[i];

                    if (p1.Z < p2.Z)
                    {
                        p1 = this.PointArray[i];
                    }
                }

                Double value = base.FloorHeightSetting.GetReviceHeightFromFloor(p1.Z, this.BaseFloorName);

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // The rounded target minus the current top height shifts the base point's Z; e.g.
                // top at 2700 and value 2750 move the member up 50.
                value = Calc.RoundEntity(value);

                base.Backup();

                this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + (value - this.IntervalFromTop);
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材の下端の高さを参照、設定する（高さがマイナスの時は下方向に移動）
        /// </summary>
        public Double IntervalFromBottom
        {
            get
            {
                // Mirror of IntervalFromTop, keeping the lowest corner point instead of the
                // highest.
                Point p1 = this.PointArray[0];

                for (Int32 i = 1; i < 8; i++)
                {
                    Point p2 = this.PointArray[i];

                    if (p1.Z > p2.Z)
                    {
                        p1 = this.PointArray[i];
                    }
                }

                Double value = base.FloorHeightSetting.GetReviceHeightFromFloor(p1.Z, this.BaseFloorName);

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // Same shift as the top setter, measured against the current bottom height.
                value = Calc.RoundEntity(value);

                base.Backup();

                this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + (value - this.IntervalFromBottom);
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 基準フロア名称を参照、設定する
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                // An empty stored name is replaced, for this read only, by the floor
                // FloorHeightSetting.GetReviceHeight picks for the base point's Z; the returned
                // height is not used and the field stays empty, so the derived floor follows the
                // member when it moves.
                string value = this.baseFloorName;

                if (string.IsNullOrEmpty(value))
                {
                    Double floorHeight = 0;

                    Point z = this.BasePoint;
                    base.FloorHeightSetting.GetReviceHeight(z.Z, ref value, ref floorHeight);
                }

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // Compares the stored field, not the derived name, so setting the name that was
                // only derived still stores it explicitly and takes a backup.
                if (this.baseFloorName == value)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();

                    this.baseFloorName = value;
                }
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 鋼材サイズを参照、設定する
        /// </summary>
        public string LightGaugeSteelSize
        {
            get
            {
                // 軽量鉄骨のサイズ文字列をつくります。
                Tools.LightGaugeSteelSizeTable.Item lgss = new Tools.LightGaugeSteelSizeTable.Item();
                // The size text is built from the current HeightA, HeightB and Thickness by the
                // size table item's ToDisplayString, so it always reflects the present section.
                lgss.H = this.HeightA;
                lgss.B = this.HeightB;
                lgss.T = this.Thickness;

                string value = lgss.ToDisplayString();

                System.GC.KeepAlive(this); 

                return value;
            }
            set
            {
                // 軽量鉄骨のサイズ文字列を解析して、大きさを設定する
                Tools.LightGaugeSteelSizeTable.Item lgss = Tools.LightGaugeSteelSizeTable.Item.Parse(value);

                // Each dimension goes through its own setter, with its own rounding and backup; a
                // parsed dimension equal to the current one is left untouched.
                this.HeightA = lgss.H;
                this.HeightB = lgss.B;
                this.Thickness = lgss.T;
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 破線を表示するかしないかを参照、設定する
        /// </summary>
        public Boolean HaveBrokenLine
        {
            get
            {
                return this.primitive.HaveBrokenLine;
            }
            set
            {
                if (this.primitive.HaveBrokenLine != value)
                {
                    base.Backup();

                    this.primitive.HaveBrokenLine = value;
                }
            }
        }

        // ==============================================================================
        // 書式が設定された鋼材情報
        // ------------------------------------------------------------------------------
        /// <summary> 
        /// 書式情報が反映された名称文字列を返します。読み取り専用です。
        /// </summary>
        public string FormatedItemName
        {
            get 
            { 
                String value;
                String propertyName;
                // The name format is read from application settings under this key, with
                // GetDefaultItemNameLinkText passed as the default, and
                // base.GetPropertyTextByFormat then fills in the property references it contains.
                propertyName = "StaticSettings.Architecture.NameFormatCChannelLightGaugeSteel";
                value = ValleLia.Application.Settings.GetString(propertyName, GetDefaultItemNameLinkText());

                System.GC.KeepAlive(this); 

                return base.GetPropertyTextByFormat(value); 
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary> 
        /// サイズ表現の文字列を返します。読み取り専用です。軽量Ｃ型鋼用
        /// </summary>
        public string FormatedSize
        {
            get
            {
                String value;
                value = "チャンネル" + "\u3000" + this.HeightA + "×" + this.HeightB + "×" + this.Thickness + "t";
                
                System.GC.KeepAlive(this); 

                return value;
            }
        }

        // ==============================================================================
        // 鋼材情報

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 基点を参照、設定する
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return this.primitive.BasePoint;
            }
            set
            {
                // Stretch, ModifyOnAxis and MeasureMove reposition the member through this setter,
                // so their shifts pass this equality check and backup.
                if (this.primitive.BasePoint == value)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();

                    this.primitive.BasePoint = value;
                }
            }
        }

        /// <summary>
        /// Collects the eight corner points in a fixed order: the four ...OfLower corners (Edges
        /// 10, 11, 2, 3), then the four ...OfUpper corners (Edges 9, 8, 1, 0), the same indices the
        /// named corner properties use. IntervalFromTop and IntervalFromBottom scan exactly these
        /// eight.
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                PointArray points = new PointArray();


                Point fp = this.primitive.Edges[10];
                points.Add(fp);

                Point sp = this.primitive.Edges[11];
                points.Add(sp);

                Point tp = this.primitive.Edges[2];
                points.Add(tp);

                Point fop = this.primitive.Edges[3];
                points.Add(fop);


                Point fip = this.primitive.Edges[9];
                points.Add(fip);

                Point sip = this.primitive.Edges[8];
                points.Add(sip);

                Point tip = this.primitive.Edges[1];
                points.Add(tip);

                Point fop1 = this.primitive.Edges[0];
                points.Add(fop1);

                System.GC.KeepAlive(this); 

                return points;
            }

        }

        /// <summary>
        /// Each corner property returns one fixed Edges entry: left-top, left-bottom, right-top and
        /// right-bottom are 10, 11, 2, 3 for Lower and 9, 8, 1, 0 for Upper.
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                Point p = this.primitive.Edges[10];

                System.GC.KeepAlive(this); 

                return p;
            }
        }

        public Point LeftBottomPointOfLower
        {
            get
            {
                Point p = this.primitive.Edges[11];

                System.GC.KeepAlive(this); 

                return p;
            }
        }

        public Point RightTopPointOfLower
        {
            get
            {
                Point p = this.primitive.Edges[2];

                System.GC.KeepAlive(this); 

                return p;
            }
        }

        public Point RightBottomPointOfLower
        {
            get
            {
                Point p = this.primitive.Edges[3];

                System.GC.KeepAlive(this); 

                return p;
            }
        }

        public Point LeftTopPointOfUpper
        {
            get
            {
                Point p = this.primitive.Edges[9];

                System.GC.KeepAlive(this); 
                
                return p;
            }
        }


        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point p = this.primitive.Edges[8];

                System.GC.KeepAlive(this); 
                
                return p;
            }
        }

        public Point RightTopPointOfUpper
        {
            get
            {
                Point p = this.primitive.Edges[1];
                
                System.GC.KeepAlive(this); 
                
                return p;
            }
        }

        public Point RightBottomPointOfUpper
        {
            get
            {
                Point p = this.primitive.Edges[0];

                System.GC.KeepAlive(this); 
                
                return p;
            }
        }
        /// <summary>
        /// Midpoints of two corners. BottomPointOfUpper, TopPointOfLower and BottomPointOfLower are
        /// also names ModifyOnAxis handles, for HeightB and HeightA changes.
        /// </summary>
        public Point BottomPointOfUpper
        {
            get
            {
                Point rb = this.RightBottomPointOfUpper;
                Point bp = (this.LeftBottomPointOfUpper + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return bp;
            }
        }
        public Point TopPointOfLower
        {
            get
            {
                Point rt = this.RightTopPointOfLower;
                Point tp = (this.LeftTopPointOfLower + rt) / 2;

                System.GC.KeepAlive(this); 
                
                return tp;
            }
        }
        public Point BottomPointOfLower
        {
            get
            {
                Point rb = this.RightBottomPointOfLower;
                Point bp = (this.LeftBottomPointOfLower + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return bp;
            }
        }

        /// <summary>
        /// Midpoint of Edges 10 and 8 (LeftTopPointOfLower and LeftBottomPointOfUpper); RightPoint
        /// mirrors it with Edges 2 and 0. Both are the length-tracker positions in CreateTrackers
        /// and snap points in CreateSearchPoints.
        /// </summary>
        public Point LeftPoint
        {
            get
            {
                PointArray ptArray = this.primitive.Edges;
                Point lb = ptArray[10];
                Point lp = (ptArray[8] + lb) * 0.5;

                System.GC.KeepAlive(this); 
                
                return lp;
            }
        }

        public Point RightPoint
        {
            get
            {
                PointArray ptArray = this.primitive.Edges;
                Point rb = ptArray[2];
                Point rp = (ptArray[0] + rb) * 0.5;

                System.GC.KeepAlive(this); 
                
                return rp;
            }
        }

        /// <summary>
        /// Mid-side points; each left/right pair forms the OnLineCenterOfLower or
        /// OnLineCenterOfUpper line in GetParameter and CreateSearchPoints.
        /// </summary>
        public Point LeftMiddlePointOfLower
        {
            get
            {
                Point lb = this.LeftBottomPointOfLower;
                Point lp = (this.LeftTopPointOfLower + lb) / 2;

                System.GC.KeepAlive(this); 
                
                return lp;
            }
        }

        public Point RightMiddlePointOfLower
        {
            get
            {
                Point rb = this.RightBottomPointOfLower;
                Point rp = (this.RightTopPointOfLower + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return rp;
            }
        }

        public Point LeftMiddlePointOfUpper
        {
            get
            {
                Point lb = this.LeftBottomPointOfUpper;
                Point lp = (this.LeftTopPointOfUpper + lb) / 2;

                System.GC.KeepAlive(this); 
                
                return lp;
            }
        }

        public Point RightMiddlePointOfUpper
        {
            get
            {
                Point rb = this.RightBottomPointOfUpper;
                Point rp = (this.RightTopPointOfUpper + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return rp;
            }
        }

        /// <summary>
        /// Halfway between the Upper and Lower top-left corners; with its right counterpart it
        /// forms the OnLineCenterOfMiddle line.
        /// </summary>
        public Point LeftTopPointOfMiddle
        {
            get
            {
                Point lb = this.LeftTopPointOfUpper;
                Point lp = (this.LeftTopPointOfLower + lb) / 2;

                System.GC.KeepAlive(this); 
                
                return lp;
            }
        }

        public Point RightTopPointOfMiddle
        {
            get
            {
                Point rb = this.RightTopPointOfUpper;
                Point rp = (this.RightTopPointOfLower + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return rp;
            }
        }

        /// <summary>
        /// Uses Edges 5 and 6, which no named corner exposes; with RightTopPointOfMiddleIn (Edges
        /// 13 and 14) it forms the OnLineCenterOfMiddleIn line.
        /// </summary>
        public Point LeftTopPointOfMiddleIn
        {
            get
            {
                PointArray ptArray = this.primitive.Edges;
                Point lb = ptArray[6];
                Point lp = (ptArray[5] + lb) / 2;

                System.GC.KeepAlive(this); 
                
                return lp;
            }
        }

        public Point RightTopPointOfMiddleIn
        {
            get
            {
                PointArray ptArray = this.primitive.Edges;
                Point rb = ptArray[14];
                Point rp = (ptArray[13] + rb) / 2;

                System.GC.KeepAlive(this); 
                
                return rp;
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 下部フランジ上端補間点を返す
        /// </summary>
        public Point get_OnLineTopOfLowerPoint(Double interpolater)
        {
            // The eight flange helpers each run Line.Lerp from one named corner to another with
            // the caller's factor, e.g. 0.5 gives the midpoint of LeftTopPointOfLower and
            // RightTopPointOfLower. Their start-to-end order matches the same-named OnLine cases
            // in GetParameter (here Edges 10 to 2).
            Point rp = this.RightTopPointOfLower;
            Point op = Line.Lerp(this.LeftTopPointOfLower, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 下部フランジ下端補間点を返す
        /// </summary>
        public Point get_OnLineBottomOfLowerPoint(Double interpolater)
        {
            Point rp = this.RightBottomPointOfLower;
            Point op = Line.Lerp(this.LeftBottomPointOfLower, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 下部フランジ左側補間点を返す
        /// </summary>
        public Point get_OnLineLeftOfLowerPoint(Double interpolater)
        {
            Point lp = this.LeftBottomPointOfLower;
            Point op = Line.Lerp(this.LeftTopPointOfLower, lp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 下部フランジ右側補間点を返す
        /// </summary>
        public Point get_OnLineRightOfLowerPoint(Double interpolater)
        {
            Point rp = this.RightBottomPointOfLower;
            Point op = Line.Lerp(this.RightTopPointOfLower, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 上部フランジ上端補間点を返す
        /// </summary>
        public Point get_OnLineTopOfUpperPoint(Double interpolater)
        {
            Point rp = this.RightTopPointOfUpper;
            Point op = Line.Lerp(this.LeftTopPointOfUpper, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 上部フランジ下端補間点を返す
        /// </summary>
        public Point get_OnLineBottomOfUpperPoint(Double interpolater)
        {
            Point rp = this.RightBottomPointOfUpper;
            Point op = Line.Lerp(this.LeftBottomPointOfUpper, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 上部フランジ左側補間点を返す
        /// </summary>
        public Point get_OnLineLeftOfUpperPoint(Double interpolater)
        {
            Point lp = this.LeftBottomPointOfUpper;
            Point op = Line.Lerp(this.LeftTopPointOfUpper, lp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 上部フランジ右側補間点を返す
        /// </summary>
        public Point get_OnLineRightOfUpperPoint(Double interpolater)
        {
            Point rp = this.RightBottomPointOfUpper;
            Point op = Line.Lerp(this.RightTopPointOfUpper, rp, interpolater);

            System.GC.KeepAlive(this); 

            return op;
        }
        // ------------------------------------------------------------------------------
        /// <summary>
        /// 左上点補間点を返す
        /// </summary>
        public Point get_OnLineLeftTopPoint(Double interpolater)
        {
            // Runs from the Upper top-left corner (Edges 9) to the Lower one (Edges 10);
            // GetParameter's OnLineLeftOfMiddleTop uses the same pair in the same order.
            Point lp = this.LeftTopPointOfLower;
            Point op = Line.Lerp(this.LeftTopPointOfUpper, lp, interpolater);

            System.GC.KeepAlive(this);
            
            return op;
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 右上点補間点を返す
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Point this[Double interpolater]
        {
            get
            {
                // Exposed as an indexer named OnLineRightTopPoint; it runs from
                // RightTopPointOfUpper (Edges 1) to RightTopPointOfLower (Edges 2), the order
                // GetParameter's OnLineRightOfMiddleTop uses.
                Point lp = this.RightTopPointOfLower;
                Point op = Line.Lerp(this.RightTopPointOfUpper, lp, interpolater);

                System.GC.KeepAlive(this); 

                return op;
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 始点を返す。
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                // Steps back from the base point by half the length along Vector, half of HeightB
                // along YVector and half of HeightA along Normal; e.g. base (0,0,0), Vector
                // (1,0,0) and Depth 1000 put X at -500 before the other two offsets. EndPoint
                // differs only in adding the Vector term, so the two lie exactly Depth apart along
                // Vector.
                Point normalStart = this.Normal * this.HeightA * 0.5;
                Point yStart = this.YVector * this.HeightB * 0.5;
                Point xStart = this.Vector * this.Depth * 0.5;
                Point result = this.BasePoint - xStart - yStart - normalStart;

                System.GC.KeepAlive(this); 

                return result;
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// 終点を返す。
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                Point normalEnd = this.Normal * this.HeightA * 0.5;
                Point yEnd = this.YVector * this.HeightB * 0.5;
                Point xEnd = this.Vector * this.Depth * 0.5;
                Point result = this.BasePoint + xEnd - yEnd - normalEnd;

                System.GC.KeepAlive(this); 

                return result;
            }
        }

        // ------------------------------------------------------------------------------
        /// <summary>
        /// クリッピングモードを返します。読み取り専用です。
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // Fixed grid cut; GetPrimitives passes it to the base class's clip calculation.
                return ViewportClip.CutTypes.GridCut;
            }
        }

       
        //追加処理は最小寸法の計算機
        protected Double GetMinSteelLength()
        {
            //最小寸法を出すために
            //開始する点と終了する点を決めていきます
            Int32[] ptIntArray = { 8, 9, 10, 11, 27, 24, 26, 25, 27, 24, 26, 25, 14, 18, 13, 19 };

            // Paired position by position with ptIntArray, giving 16 Edges segments (8 to 0, 9 to
            // 1, ... 19 to 22). Each segment's length is signed negative when it points more than
            // 90° away from Vector, and the smallest signed length is returned, so a negative
            // result means at least one segment runs against the member direction.
            Int32[] ptIntArray1 = { 0, 1, 2, 3, 23, 20, 22, 21, 6, 16, 5, 17, 23, 20, 21, 22 };
            Int32 iPtIndex;
            // Starts at Double.MaxValue so each of the 16 segments can only lower it.
            Double lMinimum = Double.MaxValue;
            PointArray cPtArray = this.primitive.Edges;
            Point pt1;
            Point pt2;
            Line cLine = new Line();
            Point LineNormal;
            Point Normal;
            for (iPtIndex = 0; iPtIndex < ptIntArray.Length; iPtIndex++)
            {
                //点に入っている配列の番号を指定して
                //その指定された点をはじめと終わりに分けて出す
                pt1 = cPtArray[ptIntArray[iPtIndex]];
                cLine.S = pt1;

                pt2 = cPtArray[ptIntArray1[iPtIndex]];
                cLine.E = pt2;
                LineNormal = cLine.Vector;
                Normal = this.Vector;
                //分けた方の線の傾きが正か負かで不等式を変える
                if (Normal.Angle(LineNormal) > 90)
                {
                    // E.g. a 30-long segment at 180° to Vector counts as -30 and one at 0° as 30,
                    // so with both present the result is -30; a segment at exactly 90° counts as
                    // positive.
                    if (lMinimum > -(cLine.Length()))
                    {
                        lMinimum = -(cLine.Length());
                    }
                }
                else
                {
                    if (lMinimum > (cLine.Length()))
                    {
                        lMinimum = (cLine.Length());
                    }
                }
            }

            System.GC.KeepAlive(this); 

            return lMinimum;

        }
        //引いた際に出る最小長さ
        protected double GetEdgeLength()
        {
            // Depth minus the minimum signed segment length; Depth 1000 with a minimum of 40 gives
            // 960, with a minimum of -20 it gives 1020. Stretch uses it as the lower bound for a
            // new length.
            return this.Depth - this.GetMinSteelLength();
        }
        /// <summary>
        /// Builds the axis line through the base point along primitive.Normal with primitive.Depth
        /// as its length. Since Vector is the negated primitive Normal, S lies at BasePoint +
        /// Vector·Depth/2 and E at BasePoint - Vector·Depth/2. Clipping and
        /// IntersectsViewportClipBox both test this line, not the section outline.
        /// </summary>
        private Line GetClipBaseLine()
        {
            CC.SteelOfCType primitive = this.primitive;
            Point p1;
            Point p2;
            Line value;

            p1 = primitive.BasePoint - primitive.Normal * (primitive.Depth * 0.5);
            p2 = primitive.BasePoint + primitive.Normal * (primitive.Depth * 0.5);
            value = new Line(p1, p2);

            System.GC.KeepAlive(this); 

            return value;
        }

        /// <summary>
        /// Returns the primitives to output for one surface: none when the axis line is clipped
        /// away entirely, the live primitive itself when the line is kept whole, or one shortened
        /// clone per visible segment. clipped tells callers whether the split path ran.
        /// </summary>
        private CC.PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, Boolean clipCheck, ref Boolean clipped)
        {
            // Starts false so each early return reports no split.
            clipped = false;

            CC.PrimitiveList value = new CC.PrimitiveList();

            Line clipLine = this.GetClipBaseLine();

            ViewportClipBox.ClipLineResultList clipResults = base.GetClipLineResult(this.ClipCutType, base.IsPrivateViewport, clipLine, drawingSurface, clipCheck, ref clipped);

            // No segment survives, so an empty list goes back and clipped stays false.
            if (clipResults.Count == 0)
            {
                System.GC.KeepAlive(this); 

                return value;
            }

            // When any result carries SW 0 the live primitive itself, not a copy, is returned;
            // GetExportPrimitives and the outline pass of CreateDrawEntity clone entries before
            // recoloring them.
            if (clipResults.ContainsSW(0))
            {
                value.Add(this.primitive);
            }
            else
            {
                // The 14 indices tested on the S side; the other set (8 to 15, 18, 19, 24 to 27)
                // is used to extend S, and the two sets swap roles in the E-side block.
                Int32[] begin = new Int32[14] { 0, 1, 2, 3, 4, 5, 6, 7, 16, 17, 20, 21, 22, 23 };

                PointArray primitivePoints = this.primitive.Edges;

                for (Int32 i = 0; i < clipResults.Count; i++)
                {
                    ViewportClipBox.ClipLineResult result = clipResults[i];
                    Line newClipLine = result.Line;

                    // Each segment works on its own clone, so the cut settings, depth and base
                    // point set below never touch this.primitive.
                    CC.SteelOfCType newPrimitive = (CC.SteelOfCType)this.primitive.Clone();

                    // SW 1 and 3 run the S-side block, SW 2 and 3 the E-side block; for SW 3 both
                    // run, S side first.
                    if (result.SW == 1 || result.SW == 3)
                    {
                        Boolean proc = true;
                        Double steelLength = newClipLine.Length();

                        for (Int32 j = 0; j < begin.Length; j++)
                        {
                            if (!proc)
                                continue;

                            // Indices beyond the Edges count are skipped, so a shorter edge list
                            // just tests fewer points.
                            if (begin[j] >= 0 && begin[j] < primitivePoints.Count)
                            {
                                Point primitivePoint = primitivePoints[begin[j]];
                                Point projectStartPoint = newClipLine.Project(primitivePoint);
                                Point projectLengthOfPoint = projectStartPoint - newClipLine.S;

                                // The test takes the component along -primitive.Normal, which
                                // equals Vector, of the offset from S to the point's projection.
                                // The first negative component stops the scan and puts S back at
                                // the untrimmed end of the axis line, BasePoint -
                                // primitive.Normal·Depth/2, keeping the Lower cut settings.
                                if (-this.primitive.Normal.ComponentsOfVector(projectLengthOfPoint) < 0.0)
                                {
                                    proc = false;
                                    CC.SteelOfCType primitive = this.primitive;
                                    Point eP = primitive.Normal * (primitive.Depth*0.5);
                                    Point newBasePoint = this.primitive.BasePoint - eP;
                                    newClipLine.S = newBasePoint;
                                }
                            }
                        }

                        // Only if no tested point stopped the scan is the Lower cut removed (type
                        // None, all sizes zero) and S moved to the projection of each point of the
                        // other set whose offset has a negative component along primitive.Normal;
                        // each move shifts S, so later points are measured from the new S.
                        if (proc)
                        {
                            newPrimitive.CutTypeOfLower = CC.SteelOfCType.CutTypeFlag.None;
                            newPrimitive.CutTopOfLower = 0.0;
                            newPrimitive.CutCenterOfLower = 0.0;
                            newPrimitive.CutBottomOfLower = 0.0;
                            newPrimitive.CutAngleOfLower = 0.0;

                            Int32[] gP = new Int32[14] { 8, 9, 10, 11, 12, 13, 14, 15, 18, 19, 24, 25, 26, 27 };
                            for (Int32 j = 0; j < gP.Length; j++)
                            {
                                if (gP[j] >= 0 && gP[j] < primitivePoints.Count)
                                {
                                    Point primitivePoint = primitivePoints[gP[j]];
                                    Point projectStartPoint = newClipLine.Project(primitivePoint);
                                    Point projectLengthOfPoint = projectStartPoint - newClipLine.S;

                                    if (this.primitive.Normal.ComponentsOfVector(projectLengthOfPoint) < 0.0)
                                    {
                                        newClipLine.S = projectStartPoint;
                                    }
                                }
                            }
                        }
                    }

                    // E-side counterpart: the same two passes with the point sets swapped and the
                    // test signs reversed, clearing the Upper cut fields, and putting E back at
                    // BasePoint + primitive.Normal·Depth/2 when the scan stops early.
                    if (result.SW == 2 || result.SW == 3)
                    {
                        Boolean proc = true;
                        Double steelLength = newClipLine.Length();

                        Int32[] endPt = new Int32[14] { 8, 9, 10, 11, 12, 13, 14, 15, 18, 19, 24, 25, 26, 27 };
                        for (Int32 j = 0; j < endPt.Length; j++)
                        {
                            if (!proc)
                                continue;

                            if (endPt[j] >= 0 && endPt[j] < primitivePoints.Count)
                            {
                                Point primitivePoint = primitivePoints[endPt[j]];
                                Point projectEndPoint = newClipLine.Project(primitivePoint);
                                Point projectLengthOfPoint = projectEndPoint - newClipLine.E;

                                if (this.primitive.Normal.ComponentsOfVector(projectLengthOfPoint) < 0.0)
                                {
                                    proc = false;
                                    CC.SteelOfCType primitive = this.primitive;
                                    Point eP = primitive.Normal * (primitive.Depth * 0.5);
                                    Point newBasePoint = this.primitive.BasePoint + eP;
                                    newClipLine.E = newBasePoint;
                                }
                            }
                        }

                        if (proc)
                        {
                            newPrimitive.CutTypeOfUpper = CC.SteelOfCType.CutTypeFlag.None;
                            newPrimitive.CutTopOfUpper = 0.0;
                            newPrimitive.CutCenterOfUpper = 0.0;
                            newPrimitive.CutBottomOfUpper = 0.0;
                            newPrimitive.CutAngleOfUpper = 0.0;

                            Int32[] gP = new Int32[14] { 0, 1, 2, 3, 4, 5, 6, 7, 16, 17, 20, 21, 22, 23 };
                            for (Int32 j = 0; j < gP.Length; j++)
                            {
                                if (gP[j] >= 0 && gP[j] < primitivePoints.Count)
                                {
                                    Point primitivePoint = primitivePoints[gP[j]];
                                    Point projectEndPoint = newClipLine.Project(primitivePoint);
                                    Point projectLengthOfPoint = projectEndPoint - newClipLine.E;
                                    if (-this.primitive.Normal.ComponentsOfVector(projectLengthOfPoint) < 0.0)
                                    {
                                        newClipLine.E = projectEndPoint;
                                    }
                                }
                            }
                        }
                    }

                    // The clone's length becomes the trimmed segment length and its base point the
                    // projection of the segment middle onto the axis line, keeping the piece
                    // centred on its visible part. E.g. a 1000 member cut down to its last 400
                    // gets Depth 400 and a base point 300 from the member's base.
                    newPrimitive.Depth = newClipLine.Length();

                    Point middle = newClipLine.Middle;

                    Primitives.SteelOfCType sourcePrimitive = this.primitive;

                    Point tmp = sourcePrimitive.BasePoint + sourcePrimitive.Normal;

                    Point p = Line.Project(this.primitive.BasePoint, tmp, middle);

                    newPrimitive.BasePoint = p;

                    value.Add(newPrimitive);
                }

                // Set only on the split path, so the fully visible case reports false.
                clipped = true;
            }

            System.GC.KeepAlive(this); 

            return value;
        }
        /// <summary>
        /// Overload for callers that don't need the clipped flag.
        /// </summary>
        private CC.PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, Boolean clipCheck)
        {
            Boolean clipped = false;
            return this.GetPrimitives(drawingSurface, clipCheck, ref clipped); 
        }

        /// <summary>
        /// Builds the default name format from a link to the Parts.型番 property with the argument
        /// c0; FormatedItemName passes it as the fallback when reading the configured format.
        /// </summary>
        public static string GetDefaultItemNameLinkText()
        {
            string text = "";
            text = ItemNamePrefix + CommonEntity.GetLinkText("Parts.型番", "c0");
            return text;
        }

        /// <summary>
        /// Type key for this entity class; GetExpSelGroup and GetExpSelItem reuse it.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Architecture.LightGaugeSteelOfCChannelType.LightGaugeSteelOfCChannelType";
            }
        }

        public override bool EnableGUID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Turns aggregation on; GetAggregateData supplies the records.
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With no aggregate file the member is always counted; with one, it is counted only when
        /// the file defines the C-channel ceiling group key, and null means this entity adds
        /// nothing.
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            if (aggregateFile != null)
            {
                if (!aggregateFile.ContainsGroupKey("LightGaugeSteel_Ceiling.CChannelType"))
                {
                    System.GC.KeepAlive(this); 

                    return null;
                }
            }

            // One record per member: Value 1.0 counts the piece, Length carries Depth through
            // Calc.Round with 2, and a layer that can't be found leaves the layer name empty.
            AggregateDataLightGaugeSteel agd = new AggregateDataLightGaugeSteel();
            AggregateData[] agds = new AggregateData[] { agd };


            //集計用のデータを作成します
            agd.GroupKey = "LightGaugeSteel_Ceiling.CChannelType";
            agd.AssortGroup = this.GetAggregateGroupName("LightGaugeSteel", "LightGaugeSteel_Ceiling.CChannelType");
            Layer layer = base.FindLayer(this.LayerID);
            String layerName = "";
            if (layer != null) layerName = layer.Name;
            agd.Layer = layerName;
            agd.Floor = this.BaseFloorName;
            agd.Item = "チャンネル";
            agd.Size = this.LightGaugeSteelSize;
            agd.Length = Calc.Round(this.Depth, 2);
            base.SetAggregateCustomPropertyZoneData(arg, agd);
            agd.Value = 1.0;

            System.GC.KeepAlive(this); 

            return agds;
        }

        /// <summary>
        /// Builds a fresh entity and fills it through Copy, so anything Copy leaves out stays at
        /// its constructor state in the clone.
        /// </summary>
        public override DbEntity Clone()
        {
            LightGaugeSteelOfCChannelType clone = new LightGaugeSteelOfCChannelType();
            clone.Copy(this);
            return clone;
        }
        /// <summary>
        /// Base state is copied first; the primitive and floor name follow only when the source is
        /// also a C-channel entity, otherwise this entity keeps its own geometry.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            LightGaugeSteelOfCChannelType original = sourceEntity as LightGaugeSteelOfCChannelType;
            if (original != null)
            {
                this.primitive.Copy(original.primitive);
                this.baseFloorName = original.baseFloorName;
            }
        }

        /// <summary>
        /// Base data first, then the primitive under an empty key prefix, then BaseFloorName; Write
        /// uses the same order and keys, so the two must change together.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            this.primitive.Read(reader, "");
            reader.ReadString("BaseFloorName", ref this.baseFloorName);

            System.GC.KeepAlive(this); 
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloorName);

            System.GC.KeepAlive(this); 
        }

        /// <summary>
        /// Resolves a named value as text: base parameters first, then entity properties, named
        /// points, and finally interpolated OnLine points; false means the name is unknown and
        /// value is left untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value)
        {
            if (base.GetParameter(name, ref value))
                return true;

            // The name is reduced by StringConvert.GetParameterName before matching, so a name
            // that also carries an interpolation factor can still reach the OnLine cases below.
            String itemName = StringConvert.GetParameterName(name);

            // Edges are fetched once for the OnLine cases; points are returned as Point.ToString
            // text, which SetParameter and MeasureMove parse back with Point.Parse.
            PointArray ptArray = this.primitive.Edges;

            if (itemName == "Normal")
            {
                Point point1 = this.Normal;
                value = point1.ToString();
            }
            else if (itemName == "Vector")
            {
                Point point1 = this.Vector;
                value = point1.ToString();
            }
            else if (itemName == "YVector")
            {
                Point point1 = this.YVector;
                value = point1.ToString();
            }
            else if (itemName == "PenColor")
            {
                Int16 i16 = this.PenColor;
                value = i16.ToString();
            }
            else if (itemName == "PenWidth")
            {
                Int16 i16 = this.PenWidth;
                value = i16.ToString();
            }
            else if (itemName == "PenPattern")
            {
                Int16 i16 = this.PenPattern;
                value = i16.ToString();
            }
            else if (itemName == "HatchStyleType")
            {
                Int16 i16 = this.HatchStyleType;
                value = i16.ToString();
            }
            else if (itemName == "HatchPitch")
            {
                Single r32 = this.HatchPitch;
                value = r32.ToString();
            }
            else if (itemName == "HatchWidth")
            {
                Int16 hatchWidth = this.HatchWidth;
                value = hatchWidth.ToString();
            }
            else if (itemName == "Paint")
            {
                // Paint is written as the enum's text form, which SetParameter reads back with
                // StringConvert.ToEnum.
                Int32 i32 = (Int32)this.Paint;
                value = ((PaintFlags)i32).ToString();
            }
            else if (itemName == "CGColor")
            {
                UInt32 u32 = this.CGColor;
                value = u32.ToString();
            }
            else if (itemName == "LightGaugeSteelType")//ライトゲージ鋼材
            {
                // Fixed label, the same text FormatedSize starts with and GetAggregateData stores
                // as Item.
                value = "チャンネル";
            }
            else if (itemName == "Length")//長さ
            {
                Double d = this.Depth;
                value = d.ToString();
            }
            else if (itemName == "SizeT1")//鋼材の厚さT1
            {
                // Both thickness names report the single Thickness value.
                Double d = this.Thickness;
                value = d.ToString();
            }
            else if (itemName == "SizeT2")//鋼材の厚さT2
            {
                Double d = this.Thickness;
                value = d.ToString();
            }
            else if (itemName == "SizeA")//鋼材の高さA
            {
                Double d = this.HeightA;
                value = d.ToString();
            }
            else if (itemName == "SizeB")//鋼材の高さB
            {
                Double d = this.HeightB;
                value = d.ToString();
            }
            else if (itemName == "Height")//高さ
            {
                Double d = Calc.RoundEntity(this.Interval);
                value = d.ToString();
            }
            else if (itemName == "Height_NoCommand")
            {
                Double d = Calc.RoundEntity(this.Interval);
                value = d.ToString();
            }
            else if (itemName == "TopHeight")//上端の高さ
            {
                Double d = Calc.RoundEntity(this.IntervalFromTop);
                value = d.ToString();
            }
            else if (itemName == "BottomHeight")//底面の高さ
            {
                Double d = Calc.RoundEntity(this.IntervalFromBottom);
                value = d.ToString();
            }
            else if (itemName == "Height_Meter")//高さ
            {
                // Rounded first, then scaled by 0.001, so 2450 becomes 2.45 under the _Meter
                // names.
                Double d = Calc.RoundEntity(this.Interval) * 0.001;
                value = d.ToString();
            }
            else if (itemName == "TopHeight_Meter")//上端の高さ
            {
                Double d = Calc.RoundEntity(this.IntervalFromTop) * 0.001;
                value = d.ToString();
            }
            else if (itemName == "BottomHeight_Meter")//底面の高さ
            {
                Double d = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
                value = d.ToString();
            }
            else if (itemName == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (itemName == "HaveBrokenLine")
            {
                Boolean b = this.HaveBrokenLine;
                value = b.ToString();
            }
            else if (itemName == "OldFormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (itemName == "FormatedSize")//軽量Ｃ型鋼のサイズ情報
            {
                value = this.FormatedSize;
            }
            else if (itemName == "PartsItemName")//型番
            {
                value = this.FormatedSize;
            }
            else if (itemName == "LightGaugeSteelSizeCChannel")//ライトゲージ鋼材（Ｃ型鋼）
            {
                value = this.LightGaugeSteelSize;
            }
            else if (itemName == "名称")//設定された名称文字列を返します。
            {
                value = this.FormatedItemName;
            }
            else if (itemName == "型番")//型番
            {
                value = this.FormatedSize;
            }

            else if (itemName == "BasePoint")
            {
                Point point1 = this.BasePoint;
                value = point1.ToString();
            }
            else if (itemName == "LeftTopPointOfLower")
            {
                Point point1 = this.LeftTopPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "LeftBottomPointOfLower")
            {
                Point point1 = this.LeftBottomPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "RightTopPointOfLower")
            {
                Point point1 = this.RightTopPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "RightBottomPointOfLower")
            {
                Point point1 = this.RightBottomPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "LeftTopPointOfUpper")
            {
                Point point1 = this.LeftTopPointOfUpper;
                value = point1.ToString();
            }
            else if (itemName == "LeftBottomPointOfUpper")
            {
                Point point1 = this.LeftBottomPointOfUpper;
                value = point1.ToString();
            }
            else if (itemName == "RightTopPointOfUpper")
            {
                Point point1 = this.RightTopPointOfUpper;
                value = point1.ToString();
            }
            else if (itemName == "RightBottomPointOfUpper")
            {
                Point point1 = this.RightBottomPointOfUpper;
                value = point1.ToString();
            }
            else if (itemName == "BottomPointOfUpper")
            {
                Point point1 = this.BottomPointOfUpper;
                value = point1.ToString();
            }
            else if (itemName == "TopPointOfLower")
            {
                Point point1 = this.TopPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "BottomPointOfLower")
            {
                Point point1 = this.BottomPointOfLower;
                value = point1.ToString();
            }
            else if (itemName == "LeftPoint")
            {
                Point point1 = this.LeftPoint;
                value = point1.ToString();
            }
            else if (itemName == "RightPoint")
            {
                Point point1 = this.RightPoint;
                value = point1.ToString();
            }
            else
            {
                // Names not matched above are treated as interpolated lines: the factor t is read
                // from the full name by StringConvert.GetParameterBracketToDouble and each case
                // interpolates between two Edges entries or two derived points.
                Double t = StringConvert.GetParameterBracketToDouble(name, 0);
                
                if (itemName == "OnLineLeftOfUpper")
                {
                    // Every case lerps from the second listed point to the first, here from Edges
                    // 9 to Edges 8; the pairs and their order match the lines CreateSearchPoints
                    // registers under the same names.
                    Point value1 = ptArray[8];
                    Point value2 = ptArray[9];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfUpperIn")
                {
                    Point value1 = ptArray[15];
                    Point value2 = ptArray[18];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfLower")
                {
                    Point value1 = ptArray[11];
                    Point value2 = ptArray[10];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfLowerIn")
                {
                    Point value1 = ptArray[12];
                    Point value2 = ptArray[19];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfUpper")
                {
                    Point value1 = ptArray[0];
                    Point value2 = ptArray[1];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfUpperIn")
                {
                    Point value1 = ptArray[7];
                    Point value2 = ptArray[16];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfLower")
                {
                    Point value1 = ptArray[3];
                    Point value2 = ptArray[2];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfLowerIn")
                {
                    Point value1 = ptArray[4];
                    Point value2 = ptArray[17];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfMiddleBottom")
                {
                    Point value1 = ptArray[3];
                    Point value2 = ptArray[0];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfMiddleCenterB")
                {
                    Point value1 = ptArray[22];
                    Point value2 = ptArray[23];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfMiddleCenterT")
                {
                    Point value1 = ptArray[21];
                    Point value2 = ptArray[20];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineRightOfMiddleTop")
                {
                    Point value1 = ptArray[2];
                    Point value2 = ptArray[1];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfMiddleBottom")
                {
                    Point value1 = ptArray[11];
                    Point value2 = ptArray[8];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfMiddleCenterB")
                {
                    Point value1 = ptArray[26];
                    Point value2 = ptArray[27];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfMiddleCenterT")
                {
                    Point value1 = ptArray[25];
                    Point value2 = ptArray[24];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineLeftOfMiddleTop")
                {
                    Point value1 = ptArray[10];
                    Point value2 = ptArray[9];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfUpperB")
                {
                    Point value1 = ptArray[23];
                    Point value2 = ptArray[27];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfUpperT")
                {
                    Point value1 = ptArray[20];
                    Point value2 = ptArray[24];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfLowerB")
                {
                    Point value1 = ptArray[22];
                    Point value2 = ptArray[26];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfLowerT")
                {
                    Point value1 = ptArray[21];
                    Point value2 = ptArray[25];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineBottomOfLower")
                {
                    Point value1 = ptArray[3];
                    Point value2 = ptArray[11];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineBottomOfLowerIn")
                {
                    Point value1 = ptArray[4];
                    Point value2 = ptArray[12];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineTopOfLower")
                {
                    Point value1 = ptArray[2];
                    Point value2 = ptArray[10];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineTopOfLowerIn")
                {
                    Point value1 = ptArray[17];
                    Point value2 = ptArray[19];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineBottomOfUpper")
                {
                    Point value1 = ptArray[0];
                    Point value2 = ptArray[8];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineBottomOfUpperIn")
                {
                    Point value1 = ptArray[7];
                    Point value2 = ptArray[15];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineTopOfUpper")
                {
                    Point value1 = ptArray[1];
                    Point value2 = ptArray[9];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineTopOfUpperIn")
                {
                    Point value1 = ptArray[16];
                    Point value2 = ptArray[18];
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfLower")
                {
                    Point value1 = this.RightMiddlePointOfLower;
                    Point value2 = this.LeftMiddlePointOfLower;
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfUpper")
                {
                    Point value1 = this.RightMiddlePointOfUpper;
                    Point value2 = this.LeftMiddlePointOfUpper;
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfMiddle")
                {
                    Point value1 = this.RightTopPointOfMiddle;
                    Point value2 = this.LeftTopPointOfMiddle;
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else if (itemName == "OnLineCenterOfMiddleIn")
                {
                    Point value1 = this.RightTopPointOfMiddleIn;
                    Point value2 = this.LeftTopPointOfMiddleIn;
                    Point point1 = Line.Lerp(value2, value1, t);
                    value = point1.ToString();
                }
                else
                {
                    // Unknown name: value is not written.
                    System.GC.KeepAlive(this); 

                    return false;
                }
            }

            System.GC.KeepAlive(this); 
            
            return true;
        }

        /// <summary>
        /// Unlike GetParameter, names are compared as given, without GetParameterName, and only
        /// writable names are listed; read-only ones such as Normal, FormatedSize or the point
        /// names other than BasePoint fall through to false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value)
        {
            if (base.SetParameter(name, value))
                return true;

            if (name == "Vector")
            {
                // Parsed with Point.Parse, the inverse of the Point.ToString text GetParameter
                // produces.
                Point point1 = Point.Parse(value);
                this.Vector = point1;
            }
            else if (name == "YVector")
            {
                Point point1 = Point.Parse(value);
                this.YVector = point1;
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
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "Length")//長さ
            {
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT1")//鋼材の厚さT1
            {
                // SizeT1 and SizeT2 both write Thickness, which sets both primitive thicknesses,
                // so whichever is applied last wins.
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT2")//鋼材の厚さT2
            {
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeA")//鋼材の高さA
            {
                this.HeightA = StringConvert.ToDouble(value);
            }
            else if (name == "SizeB")//鋼材の高さB
            {
                this.HeightB = StringConvert.ToDouble(value);
            }
            else if (name == "Height")//高さ
            {
                // Height and Height_NoCommand behave identically here.
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "Height_NoCommand")
            {
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")//上端の高さ
            {
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight")//底面の高さ
            {
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "LightGaugeSteelSizeCChannel")
            {
                // The size text is parsed and split into HeightA, HeightB and Thickness by the
                // LightGaugeSteelSize setter.
                this.LightGaugeSteelSize = value;
            }
            else if (name == "HaveBrokenLine")
            {
                this.HaveBrokenLine = StringConvert.ToBoolean(value);
            }

            else if (name == "BasePoint")
            {
                Point point1 = Point.Parse(value);
                this.BasePoint = point1;
            }
            else 
            {
                System.GC.KeepAlive(this); 

                return false;
            }

            return true;
        }

        /// <summary>
        /// Every rule is checked and each failure appends its message, so one call can report
        /// several problems; errs may be null when only the verdict is wanted. Values below 0.01
        /// count as zero or less.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean CheckParameters(StringCollection errs)
        {
            Boolean returnValue = true;

            if (this.Depth < 0.01)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("長さに0以下の数値は指定できません");
            }
            if (this.Thickness < 0.01)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズt1に0以下の数値は指定できません");
            }
            if (this.Thickness < 0.01)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズt2に0以下の数値は指定できません");
            }
            if (this.HeightA < 0.01)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズAに0以下の数値は指定できません");
            }
            if (this.HeightB < 0.01)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズBに0以下の数値は指定できません");
            }

            // Section rules: HeightA must be at least twice the thickness and HeightB at least the
            // thickness; e.g. Thickness 2.3 needs HeightA ≥ 4.6 and HeightB ≥ 2.3. ModifyOnAxis
            // clamps to the same limits.
            Double result1 = this.Thickness * 2.0;
            if (this.HeightA < result1)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります");
            }
            if (this.HeightB < this.Thickness)
            {
                returnValue = false;
                if (errs != null)
                    errs.Add("サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります");
            }


            System.GC.KeepAlive(this); 
			
			return returnValue;
        }
        /// <summary>
        /// Linkable names carry a category prefix (Design, Route, Display, FormatedString); the
        /// list equals GetPropertyIDs minus Route.LightGaugeSteelType and Geometry.BasePoint.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection ids = base.GetParameterNamesOfParameterLink();
            ids.Add("Design.PenColor");
            ids.Add("Design.PenWidth");
            ids.Add("Design.PenPattern");
            ids.Add("Design.HatchStyleType");
            ids.Add("Design.HatchPitch");
            ids.Add("Design.HatchWidth");
            ids.Add("Design.Paint");
            ids.Add("Design.CGColor");

            ids.Add("Route.Length");
            ids.Add("Route.Height_NoCommand");
            ids.Add("Route.TopHeight");
            ids.Add("Route.BottomHeight");
            ids.Add("Route.BaseFloorName");
            ids.Add("Route.LightGaugeSteelSizeCChannel");

            ids.Add("Display.HaveBrokenLine");
            ids.Add("FormatedString.FormatedSize");

            System.GC.KeepAlive(this); 

            return ids;
        }
        /// <summary>
        /// After the dot each ID names a case GetParameter handles, e.g. Route.Length and Length.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection ids = base.GetPropertyIDs(arg);
            ids.Add("Design.PenColor");
            ids.Add("Design.PenWidth");
            ids.Add("Design.PenPattern");
            ids.Add("Design.HatchStyleType");
            ids.Add("Design.HatchPitch");
            ids.Add("Design.HatchWidth");
            ids.Add("Design.Paint");
            ids.Add("Design.CGColor");
                       
            ids.Add("Route.LightGaugeSteelType");
            ids.Add("Route.Length");
            ids.Add("Route.Height_NoCommand");
            ids.Add("Route.TopHeight");
            ids.Add("Route.BottomHeight");
            ids.Add("Route.BaseFloorName");
            ids.Add("Route.LightGaugeSteelSizeCChannel");

            ids.Add("Display.HaveBrokenLine");
            ids.Add("FormatedString.FormatedSize");

            ids.Add("Geometry.BasePoint");

            GC.KeepAlive(this);

            return ids;
        }

        /// <summary>
        /// Only IDs the base class leaves at None are decided here; an ID not listed keeps None.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState value = base.GetPropertyState(propertyID);
            if (value == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width are editable only while a hatch type above zero is chosen;
                    // with type 0 or below they are read-only.
                    value = this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    value = this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Design.Paint")
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    value = PropertyState.Normal;
                }

                else if (propertyID == "Route.LightGaugeSteelType")//LightGaugeSteelType
                {
                    value = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Length")//Length
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Route.Height_NoCommand")//Height
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")//HeightToTop
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")//HeightToBottom
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")//BaseFloorName
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelSizeCChannel")//鋼材サイズ
                {
                    value = PropertyState.Normal;
                }
                else if (propertyID == "Display.HaveBrokenLine")//破線を表示するかしないか
                {
                    value = PropertyState.Normal;
                }

                else if (propertyID == "FormatedString.FormatedSize")//鋼材サイズ
                {
                    value = PropertyState.ReadOnly;
                }

                else if (propertyID == "Geometry.BasePoint")
                {
                    value = PropertyState.Normal;
                }
            }

            System.GC.KeepAlive(this); 

            return value;
        }

        /// <summary>
        /// Four lines offered for measuring, each an OnLine name GetParameter resolves with an
        /// interpolation factor.
        /// </summary>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            StringCollection ids = new StringCollection();
            ids.Add("Line." + "OnLineTopOfUpper");
            ids.Add("Line." + "OnLineBottomOfUpper");
            ids.Add("Line." + "OnLineTopOfLower");
            ids.Add("Line." + "OnLineBottomOfLower");

            System.GC.KeepAlive(this); 

            return ids;
        }

        /// <summary>
        /// A null basic draw entity means nothing is drawn, and null is passed on.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
                return null;

            Boolean clipped = false;

            CC.Primitive lp;
            Color checkColor = new Color();
            // In check mode one color is derived from the base point and applied to each piece;
            // otherwise checkColor stays a default Color.
            if (this.CheckMode)
            {
                Point bp = this.BasePoint;
                checkColor = base.GetDisplayCheckColor(bp);
            }

            // clipCheck is the negation of TemporaryColor, so drawing with a temporary color skips
            // the clip check.
            CC.PrimitiveList pl =
                this.GetPrimitives(drawingSurface, (!drawEntity.TemporaryColor), ref clipped);

            // When clipping split the member and the surface asks to show clipped parts, the
            // unclipped outline is drawn first from clones with HL_NoneHiddenLine set and pen
            // color 1000, then the visible pieces.
            if (clipped && this.IsShowClipped(drawingSurface))
            {
                CC.PrimitiveList cpl = GetPrimitives(drawingSurface, false);

                foreach (CC.Primitive cp in cpl)
                {
                    lp = cp.Clone();
                    lp.HL_NoneHiddenLine = true;
                    lp.SetPenColor((Int16)1000);
                    lp.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }

            // Each visible piece passes through the base comparison/check-mode hook, which returns
            // the primitive that is actually added.
            foreach (CC.Primitive p in pl)
            {
                lp = p;

                CC.Primitive fp = base.GetDrawingsComparisonAndCheckModePrimitive(lp, checkColor);

                fp.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            System.GC.KeepAlive(this); 

            return drawEntity;
        }
        /// <summary>
        /// Export always applies the clip check, unlike drawing, which skips it for temporary
        /// colors.
        /// </summary>
        public override CC.ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            CC.ExportPrimitives cpList = base.CreateBasicExportPrimitives(drawingSurface);
            if (cpList == null)
                return null;

            CC.Primitive lp;
            Color checkColor = new Color();
            if (this.CheckMode)
            {
                Point bp = this.BasePoint;
                checkColor = base.GetDisplayCheckColor(bp);
            }

            CC.PrimitiveList pl =
                this.GetPrimitives(drawingSurface, true);

            foreach (CC.Primitive p in pl)
            {
                // Cloned because an unclipped list holds the entity's live primitive; recoloring
                // the clone leaves the entity's own pen color as it was.
                lp = p.Clone();
                if (this.CheckMode)
                {
                    lp.SetPenColor(checkColor);
                }

                cpList.Add(lp);
            }

            System.GC.KeepAlive(this); 

            return cpList;
        }

        /// <summary>
        /// Registers snap targets: ten named points, then lines whose names and start-to-end order
        /// match the OnLine cases in GetParameter, so the same names resolve through GetParameter.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();

            Point pt;
            Line cline;
            PointArray points = this.primitive.Edges;
            //右上の上の点を取得
            pt = this.RightTopPointOfLower;
            searchPoints.AddPoint("RightTopPointOfLower", pt, drawingSurface);

            //右下の上の点を取得
            pt = this.RightBottomPointOfLower;
            searchPoints.AddPoint("RightBottomPointOfLower", pt, drawingSurface);

            //左上の上の点を取得
            pt = this.LeftTopPointOfLower;
            searchPoints.AddPoint("LeftTopPointOfLower", pt, drawingSurface);

            //左下の上の点を取得
            pt = this.LeftBottomPointOfLower;
            searchPoints.AddPoint("LeftBottomPointOfLower", pt, drawingSurface);

            //右上の下の点を取得
            pt = this.RightTopPointOfUpper;
            searchPoints.AddPoint("RightTopPointOfUpper", pt, drawingSurface);

            //右下の下の点を取得
            pt = this.RightBottomPointOfUpper;
            searchPoints.AddPoint("RightBottomPointOfUpper", pt, drawingSurface);

            //左上の下の点を取得
            pt = this.LeftTopPointOfUpper;
            searchPoints.AddPoint("LeftTopPointOfUpper", pt, drawingSurface);

            //左下の下の点を取得
            pt = this.LeftBottomPointOfUpper;
            searchPoints.AddPoint("LeftBottomPointOfUpper", pt, drawingSurface);

            //左側縁の中点を取得
            pt = this.LeftPoint;
            searchPoints.AddPoint("LeftPoint", pt, drawingSurface);

            //右側縁の中点を取得
            pt = this.RightPoint;
            searchPoints.AddPoint("RightPoint", pt, drawingSurface);

            //右縁下線補間点を取得
            cline = new Line(points[2], points[3]);
            searchPoints.AddOnLine("OnLineRightOfLower", cline, drawingSurface);

            //下線上下間補間点を取得
            cline = new Line(points[10], points[2]);
            searchPoints.AddOnLine("OnLineTopOfLower", cline, drawingSurface);

            //左縁下線補間点を取得
            cline = new Line(points[10], points[11]);
            searchPoints.AddOnLine("OnLineLeftOfLower", cline, drawingSurface);

            //下線左右間補間点を取得
            cline = new Line(points[11], points[3]);
            searchPoints.AddOnLine("OnLineBottomOfLower", cline, drawingSurface);

            //右縁上線補間点を取得
            cline = new Line(points[1], points[0]);
            searchPoints.AddOnLine("OnLineRightOfUpper", cline, drawingSurface);

            //上線上下間補間点を取得
            cline = new Line(points[9], points[1]);
            searchPoints.AddOnLine("OnLineTopOfUpper", cline, drawingSurface);

            //左縁上線補間点を取得
            cline = new Line(points[9], points[8]);
            searchPoints.AddOnLine("OnLineLeftOfUpper", cline, drawingSurface);

            //上線左右間補間点を取得
            cline = new Line(points[8], points[0]);
            searchPoints.AddOnLine("OnLineBottomOfUpper", cline, drawingSurface);

            //右上縁下線補間点を取得
            cline = new Line(points[0], points[3]);
            searchPoints.AddOnLine("OnLineRightOfMiddleBottom", cline, drawingSurface);

            //右下縁上線補間点を取得
            cline = new Line(points[1], points[2]);
            searchPoints.AddOnLine("OnLineRightOfMiddleTop", cline, drawingSurface);

            //左上縁下線補間点を取得
            cline = new Line(points[9], points[10]);
            searchPoints.AddOnLine("OnLineLeftOfMiddleTop", cline, drawingSurface);

            //左下縁上線補間点を取得
            cline = new Line(points[8], points[11]);
            searchPoints.AddOnLine("OnLineLeftOfMiddleBottom", cline, drawingSurface);

            //右上中線外縁補間点を取得
            cline = new Line(points[17], points[4]);
            searchPoints.AddOnLine("OnLineRightOfLowerIn", cline, drawingSurface);

            //右中線上下間補間点を取得
            cline = new Line(points[19], points[17]);
            searchPoints.AddOnLine("OnLineTopOfLowerIn", cline, drawingSurface);

            //左上中線外縁補間点を取得
            cline = new Line(points[19], points[12]);
            searchPoints.AddOnLine("OnLineLeftOfLowerIn", cline, drawingSurface);

            //右中線左右間補間点を取得
            cline = new Line(points[12], points[4]);
            searchPoints.AddOnLine("OnLineBottomOfLowerIn", cline, drawingSurface);

            //右下中線外縁補間点を取得
            cline = new Line(points[16], points[7]);
            searchPoints.AddOnLine("OnLineRightOfUpperIn", cline, drawingSurface);

            //下中線上下間補間点を取得
            cline = new Line(points[18], points[16]);
            searchPoints.AddOnLine("OnLineTopOfUpperIn", cline, drawingSurface);

            //左下中線外縁補間点を取得
            cline = new Line(points[18], points[15]);
            searchPoints.AddOnLine("OnLineLeftOfUpperIn", cline, drawingSurface);

            //右中線左右間補間点を取得
            cline = new Line(points[15], points[7]);
            searchPoints.AddOnLine("OnLineBottomOfUpperIn", cline, drawingSurface);

            //右上中線外縁中上中心線補間点を取得
            cline = new Line(points[27], points[23]);
            searchPoints.AddOnLine("OnLineCenterOfUpperB", cline, drawingSurface);

            //右中上ウェブ左右間補間点を取得
            cline = new Line(points[24], points[20]);
            searchPoints.AddOnLine("OnLineCenterOfUpperT", cline, drawingSurface);

            //右上中線外縁中下中心線補間点を取得
            cline = new Line(points[26], points[22]);
            searchPoints.AddOnLine("OnLineCenterOfLowerB", cline, drawingSurface);

            //右中下ウェブ上下間補間点を取得
            cline = new Line(points[25], points[21]);
            searchPoints.AddOnLine("OnLineCenterOfLowerT", cline, drawingSurface);

            //右下中線外縁中中下中心線補間を取得
            cline = new Line(points[23], points[22]);
            searchPoints.AddOnLine("OnLineRightOfMiddleCenterB", cline, drawingSurface);

            //右中中ウェブ上線補間点を取得
            cline = new Line(points[20], points[21]);
            searchPoints.AddOnLine("OnLineRightOfMiddleCenterT", cline, drawingSurface);

            //左下中線外縁中下中心線補間点を取得
            cline = new Line(points[27], points[26]);
            searchPoints.AddOnLine("OnLineLeftOfMiddleCenterB", cline, drawingSurface);

            //左下中線外縁中中上中心線補間点を取得
            cline = new Line(points[24], points[25]);
            searchPoints.AddOnLine("OnLineLeftOfMiddleCenterT", cline, drawingSurface);

            //下線中心点を取得
            Point rp = this.RightMiddlePointOfLower;
            Point lp = this.LeftMiddlePointOfLower;
            cline = new Line(lp, rp);
            searchPoints.AddOnLine("OnLineCenterOfLower", cline, drawingSurface);

            //上線中心点を取得
            rp = this.RightMiddlePointOfUpper;
            lp = this.LeftMiddlePointOfUpper;
            cline = new Line(lp, rp);
            searchPoints.AddOnLine("OnLineCenterOfUpper", cline, drawingSurface);

            //中心厚み中心線上を取得
            rp = this.RightTopPointOfMiddle;
            lp = this.LeftTopPointOfMiddle;
            cline = new Line(lp, rp);
            searchPoints.AddOnLine("OnLineCenterOfMiddle", cline, drawingSurface);

            //ウェブ厚み中心線上を取得
            rp = this.RightTopPointOfMiddleIn;
            lp = this.LeftTopPointOfMiddleIn;
            cline = new Line(lp, rp);
            searchPoints.AddOnLine("OnLineCenterOfMiddleIn", cline, drawingSurface);

            System.GC.KeepAlive(this); 

            return searchPoints;
        }
        /// <summary>
        /// Length trackers sit at LeftPoint and RightPoint, pushing along -Vector and Vector; their
        /// names are the ones ModifyOnAxis dispatches on.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();

            Tracker tracker;

            Point bp;
            bp = this.LeftPoint;
            Point np = this.LeftPoint;
            Point vector = this.Vector * -1;
            tracker =
                base.CreateModifyOnAxisTracker(
                drawingSurface, "LeftPoint", np, bp, vector);
            trackers.Add(tracker);

            vector = this.Vector;
            bp = this.RightPoint;
            np = this.RightPoint;
            tracker =
                base.CreateModifyOnAxisTracker(
                drawingSurface, "RightPoint", np, bp, vector);
            trackers.Add(tracker);

            //回転のトラッカー
            Point vc = this.Vector;
            // The rotate tracker pivots on the base point with an angle the base helper derives
            // from Normal and Vector; a move tracker at the same base point follows.
            Point nf = this.Normal;
            Point sp = this.BasePoint;
            tracker =
                base.CreateRotateTracker(
                drawingSurface, sp,
                        base.GetRotateTrackerAngle(nf, vc, null));
            trackers.Add(tracker);

            //* 基点のトラッカー
            sp = this.BasePoint;
            tracker =
                base.CreateMoveTracker(
                drawingSurface, sp);
            trackers.Add(tracker);

            System.GC.KeepAlive(this); 

            return trackers;
        }
        /// <summary>
        /// Hidden-line output uses the same clipped pieces as export, always with the clip check
        /// on.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, Single gap)
        {
            HiddenEntity hiddenEntity =
                base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
                return null;

            CC.PrimitiveList pl =
                this.GetPrimitives(drawingSurface, true);

            foreach (CC.Primitive p in pl)
            {
                p.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }

            System.GC.KeepAlive(this); 

            return hiddenEntity;
        }

        /// <summary>
        /// Shading uses the unclipped primitive in both modes; in check mode a clone receives the
        /// check color, so the entity's own CG color stays unchanged.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
                return null;

            if (this.CheckMode)
            {
                CC.Primitive p = this.primitive.Clone();
                Color checkColor;
                Point bp = this.BasePoint;
                checkColor = base.GetDisplayCheckColor(bp);
                p.SetCGColor(checkColor);
                p.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }

            System.GC.KeepAlive(this); 

            return shadingEntity;
        }

        /// <summary>
        /// Only the center is set, at the midpoint of LeftBottomPointOfUpper and
        /// RightTopPointOfUpper; the size stays as a new Box has it. The parameterless override
        /// below returns the primitive's full bounding box.
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            Point ep;
            Point np;
            Box value = new Box();

            np = this.LeftBottomPointOfUpper;
            ep = (this.RightTopPointOfUpper + np) * 0.5;
            value.Center = ep;

            System.GC.KeepAlive(this); 

            return value;
        }

        public override Box GetBoundingBox()
        {
            Box bb = this.primitive.GetBoundingBox();

            System.GC.KeepAlive(this); 

            return bb;
        }
        /// <summary>
        /// Hit-testing uses the same axis line as clipping, so only that line is tested against the
        /// clip box, not the section outline.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            Boolean isHit;

            Line cLine = this.GetClipBaseLine();

            isHit = clipBox.Intersects(cLine);

            System.GC.KeepAlive(this); 

            return isHit;
        }
        
        // ==============================================================================
        // 式文字関連メソッド
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsExpSelItem()
        {
            return true;
        }
        
        // ------------------------------------------------------------------------------

        /// <summary>
        /// 選択構成において表示する検索者が指定する階を返します。
        /// </summary>
        public override string GetExpSelFloor()
        {
            // Uses BaseFloorName, so a member with no stored name reports the floor derived from
            // its height.
            return this.BaseFloorName;
        }
        
        // ------------------------------------------------------------------------------

        /// <summary>
        /// 選択構成において表示されるグループ名を返します。
        /// </summary>
        public override string GetExpSelGroup()
        {
            return this.EntityType;
        }
        
        // ------------------------------------------------------------------------------

        /// <summary>
        /// 選択構成において表示されるアイテム名を返します。
        /// </summary>
        public override string GetExpSelItem()
        {
            string result;
            // E.g. HeightA 100, HeightB 50, Thickness 2.3 give the entity type, a backslash, then
            // 100×50×2.3; unlike FormatedSize there is no label and no trailing t.
            result = this.EntityType + "\\" + this.HeightA + "×" + this.HeightB + "×" + this.Thickness;

            System.GC.KeepAlive(this); 

            return result;
        }

        /// <summary>
        /// Interference checks receive the entity's Normal and Vector, not the primitive's raw
        /// axes.
        /// </summary>
        public override Point GetInterferenceNormal()
        {
            return this.Normal;
        }

        public override Point GetInterferenceVector()
        {
            return this.Vector;
        }

        // 各コマンド実行クラスから呼ばれるメソッド
        // ------------------------------------------------------------------------------
        public virtual void Move(MoveArg arg)
        {
            // Move acts on the primitive directly, bypassing the setters, so this one backup
            // covers the whole change.
            base.Backup();

            this.primitive.Move(arg.MoveVector);

            System.GC.KeepAlive(this); 
        }

        public virtual void Rotate(RotateArg arg)
        {
            base.Backup();

            // Rotation, like the scale and reverse below, is made about arg.BasePoint by moving it
            // to the origin, transforming and moving back; e.g. a counter-clockwise 90° turn about
            // (100,0,0) takes a base point at (200,0,0) to (100,100,0).
            Point np = -arg.BasePoint;
            this.primitive.Move(np);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this); 
        }

        public virtual void Scale(ScaleArg arg)
        {
            base.Backup();

            Point np = -arg.BasePoint;
            this.primitive.Move(np);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this); 
        }

        public virtual void Reverse(ReverseArg arg)
        {
            base.Backup();

            Point np = -arg.BasePoint;
            this.primitive.Move(np);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this); 
        }

        /// <summary>
        /// Resizes the member from a measured move between two named points, using a rectangle in
        /// the member's plane built from Depth and HeightB.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean MeasureMove(MeasureArg arg)
        {
            String valueString = null;

            //平行移動属性
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }

            // The backup comes before the checks below, so a later false return still leaves a
            // backup behind.
            this.Backup();
            valueString = null;

            // Both names go through GetParameter and are parsed back, so any point or OnLine name
            // it answers can serve as base or move point.
            if (this.GetParameter(arg.BasePointName, ref valueString) == false)
            {
                return false;
            }

            Point basePoint = Point.Parse(valueString);
            if (this.GetParameter(arg.MovePointName, ref valueString) == false)
            {
                return false;
            }

            Point movePoint = Point.Parse(valueString);
            
            Point normal = this.Normal;
            Point tempVector = this.Vector;
            // Only measures with no special axis type are handled here. Any other type returns
            // false after the backup.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (arg.GetAxisType(normal, tempVector) > MeasureArg.AxisTypes.AXIS_Y)
            {
                return false;
            }

            Rectangle frameRectangle = new Rectangle();

            // The rectangle is centred half of HeightB from the base point along -YVector, Depth
            // wide and HeightB high, with Normal as its normal and Vector as its direction; e.g.
            // base (0,0,0), YVector (0,1,0), HeightB 50 centre it at (0,-25,0).
            Point bpYVector = -this.YVector * (this.HeightB * 0.5);
            Point rectBasePoint = this.BasePoint + bpYVector;

            frameRectangle.Center = rectBasePoint;
            frameRectangle.Width = this.Depth;
            frameRectangle.Height = this.HeightB;
            frameRectangle.Normal = this.Normal;

            Point vector = this.Vector;
            frameRectangle.Vector = vector;


            if (arg.MeasureMoveRectangle(ref frameRectangle, basePoint, movePoint) == false)
            {
                return false;
            }
            else
            {
                // Raising a too-small height to Thickness keeps CheckParameters' rule that HeightB
                // is at least the thickness.
                if (frameRectangle.Height < this.Thickness)//フレームの繋がらなさを防止
                    frameRectangle.Height = this.Thickness;

                // Depth and HeightB go through their setters (rounding, backup); then the base
                // point becomes the midpoint of rectangle edge points 0 and 1.
                this.Depth = frameRectangle.Width;
                this.HeightB = frameRectangle.Height;
                Point endPoint = frameRectangle.get_Edge(1);
                Point startPoint = frameRectangle.get_Edge(0);
                this.BasePoint = (startPoint + endPoint) * 0.5;
            }

            System.GC.KeepAlive(this); 

            return true;
        }

        /// <summary>
        /// Callers receive a clone, so changes to the list never reach this entity.
        /// </summary>
        public virtual  CC.PrimitiveList CreatePrimitiveList()
        {
            CC.PrimitiveList result = new CC.PrimitiveList();

            result.Add(this.primitive.Clone());

            System.GC.KeepAlive(this); 

            return result;
        }

        /// <summary>
        /// One backup up front covers the operation, although the Depth, HeightA, HeightB and
        /// BasePoint setters used below may take their own; names other than the five handled below
        /// change nothing further.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            base.Backup();

            if (arg.Name == "LeftPoint")
            {
                // With basePointIsCenter both ends move, so the drag is doubled; e.g. Value 50 on
                // a 1000 member gives 1100 with the base point unchanged.
                if (arg.basePointIsCenter == true)
                {
                    Double arg1 = arg.Value * 2.0;
                    Double lBackLength = this.Depth;
                    Double lSteelLength = lBackLength + arg1;
                    // primitive.Depth is set first so GetMinSteelLength measures the stretched
                    // shape; a negative minimum is added back, e.g. -20 turns 900 into 920. The
                    // Depth setter then applies the final value with rounding and the bounding-box
                    // correction.
                    this.primitive.Depth = lSteelLength;

                    Double result1 = GetMinSteelLength();//追加処理

                    if (result1 < 0) lSteelLength = lSteelLength - result1;
                    
                    this.Depth = lSteelLength;

                }
                else
                {
                    // One end stays fixed: the base point moves by half the length change, here
                    // along -Vector, so the right end holds; e.g. Value 100 on a 1000 member moves
                    // the base 50 along -Vector and sets Depth 1100.
                    Double arg2 = arg.Value;
                    Double lBackLength = this.Depth;
                    Double lSteelLength = this.Depth + arg2;
                    this.primitive.Depth = lSteelLength;
                  
                    Double result2 = GetMinSteelLength();//追加処理

                    if (result2 < 0) lSteelLength = lSteelLength - result2;

                    //幅が短くなった分だけ基準点を動かす
                    if (arg.Name == "RightPoint")
                    {
                        Point point1 = this.Vector * ((lBackLength - lSteelLength) * 0.5);
                        Point result3 = (this.BasePoint - point1);
                        this.BasePoint = result3;
                    }
                    else
                    {
                        Point point1 = this.Vector * ((lBackLength - lSteelLength) * 0.5);
                        Point result4 =(this.BasePoint + point1);
                        this.BasePoint = result4;
                    }

                    this.Depth = lSteelLength;
                }
            }

            else if (arg.Name == "RightPoint")
            {
                if (arg.basePointIsCenter == true)
                {
                    Double arg1 = arg.Value * 2.0;
                    Double lBackLength = this.Depth;
                    Double lSteelLength = lBackLength + arg1;
                    this.primitive.Depth = lSteelLength;

                    Double result1 = GetMinSteelLength();//追加処理
                    if (result1 < 0) lSteelLength = lSteelLength - result1;

                    this.Depth = lSteelLength;
                }
                else
                {
                    // Same as the LeftPoint case except the base point moves along +Vector, so the
                    // left end holds; e.g. Value 100 on 1000 moves it 50 along Vector.
                    Double arg2 = arg.Value;
                    Double lBackLength = this.Depth;
                    Double lSteelLength = this.Depth + arg2;
                    this.primitive.Depth = lSteelLength;

                    Double result2 = GetMinSteelLength();//追加処理
                    if (result2 < 0) lSteelLength = lSteelLength - result2;

                    //幅が短くなった分だけ基準点を動かす
                    if (arg.Name == "RightPoint")//長さの増減の基準が右と指定してあったら
                    {
                        Point point1 = this.Vector * ((lBackLength - lSteelLength) * 0.5);
                        Point result3 = (this.BasePoint - point1);
                        this.BasePoint = result3;
                    }
                    else
                    {
                        Point point1 = this.Vector * ((lBackLength - lSteelLength) * 0.5);
                        Point result4 = (this.BasePoint + point1);
                        this.BasePoint = result4;
                    }
                    this.Depth = lSteelLength;
                }
            }

            else if (arg.Name == "TopPointOfLower")
            {
                // HeightA changes through Calc.GetAboveMinimumValue and is then clamped to at
                // least twice the thickness, e.g. Thickness 1.6 keeps HeightA ≥ 3.2.
                Double lValue = arg.Value;
                this.HeightA = Calc.GetAboveMinimumValue(false, this.HeightA, lValue);
                if (this.HeightA < (this.Thickness * 2.0))
                {
                    this.HeightA = (this.Thickness * 2.0);
                }
            }
            else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower")
            {
                // Either BottomPoint name changes HeightB the same way, with Thickness as its
                // floor.
                Double lValue = arg.Value;
                this.HeightB = Calc.GetAboveMinimumValue(false, this.HeightB, lValue);
                if (this.HeightB < this.Thickness)
                {
                    this.HeightB = this.Thickness;
                }
            }
        }

        /// <summary>
        /// Midpoint of StartPoint and EndPoint, which works out to BasePoint - YVector·HeightB/2 -
        /// Normal·HeightA/2; connectCenter is not used.
        /// </summary>
        public virtual Point GetRouteInfomationBasePoint(Boolean connectCenter)
        {
            Point ep = this.EndPoint;
            Point sp = this.StartPoint;
            Point value = (sp + ep) * 0.5;
            return value;
        }

        public virtual Point GetFrameRouteVector()
        {
            return this.Vector;
        }


        public virtual Point GetFrameRouteNormal()
        {
            return this.Normal;
        }


        /// <summary>
        /// Frame shape width is HeightB; the height below is HeightA.
        /// </summary>
        public virtual Double GetFrameShapeWidth()
        {
            return this.HeightB;
        }


        public virtual double GetFrameShapeHeight()
        {
            return this.HeightA;
        }


        public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
        {
            return ValleLia.Drawing.Text.Alignment.Left;
        }
        
        // ------------------------------------------------------------------------------
        public virtual void Stretch(StretchArg arg)
        {
            Double length;
            Point moveVector;

            Double moveAngle;

            Double moveLength;
            Boolean hasKbn = false;

            // StretchDirection decides from the selection rectangle whether this member is
            // stretched and sets hasKbn; the move is then measured along the start-to-end axis.
            Rectangle selectRange = arg.SelectRange;
            Point edgePoint = this.EndPoint;
            Point beginPoint = this.StartPoint;

            if (selectRange.StretchDirection(beginPoint, edgePoint, ref hasKbn) == true)
            {
                Point zikuBeginPoint = this.StartPoint;
                Point zikuVector = (this.EndPoint - zikuBeginPoint).UnitVector();

                // moveAngle receives the scalar component of the move vector along the unit axis
                // from StartPoint to EndPoint.
                moveAngle = arg.MoveVector.ComponentsOfVector(zikuVector);

                // hasKbn flips the sign and the end that moves: with Depth 1000 and a component of
                // 200, false gives 1200 with StartPoint fixed, true gives 800 with EndPoint fixed.
                if (hasKbn == true)
                {
                    moveLength = -moveAngle;
                }
                else
                {
                    moveLength = moveAngle;
                }

                length = this.Depth + moveLength;
                
                // The new length never drops below GetEdgeLength, e.g. 960 when the minimum signed
                // segment length is 40.
                Double steelLength = GetEdgeLength();
                if (length < steelLength)
                    length = steelLength;

                // A result under 0.01 deletes the member instead of resizing it; this is still
                // reachable when GetEdgeLength itself is below 0.01.
                if (length < 0.01)
                {
                    this.Delete();
                }
                else
                {
                    // Half the length change moves the base point so the other end stays put;
                    // BasePoint is set before Depth, each through its setter.
                    Point np = this.Vector * ((this.Depth - length) * 0.5);

                    if (hasKbn == true)
                    {
                        moveVector = np;
                    }
                    else
                    {
                        moveVector = -np;
                    }

                    Point point1 = this.BasePoint + moveVector;
                    this.BasePoint = point1;
                    this.Depth = length;
                }
            }
        }
                
        /// <summary>
        /// Only another C-channel entity can match; its primitive is compared with this one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNearShape(Entity entity)
        {
            LightGaugeSteelOfCChannelType cc = entity as LightGaugeSteelOfCChannelType;

            if (cc == null)
                return false;

            CC.SteelOfCType p_this, p_target;

            p_this = this.primitive;
            p_target = cc.primitive;

            // External entities are compared at their shifted positions: the primitive is cloned
            // and moved by ExternalBasePoint, so the stored geometry is not moved.
            if (this.IsExternal)
            {
                p_this = (CC.SteelOfCType)p_this.Clone();
                Point eBasePoint = base.ExternalBasePoint;
                p_this.Move(eBasePoint);
            }

            if (entity.IsExternal)
            {

                p_target = (CC.SteelOfCType)p_target.Clone();
                Point ebp = entity.ExternalBasePoint;
                p_target.Move(ebp);

            }


            // Counts as near when the primitives' IsNear accepts them within 0.001.
            if (p_this.IsNear(p_target, 0.001) == false)
            {
                System.GC.KeepAlive(this); 

                return false;
            }

            return true;
        }
    }
}
