/*
 * Represents a light-gauge steel stud as a drawing entity whose shape lives in one SteelOfLipType
 * primitive, with a floor name stored beside it. Most property getters read the primitive
 * directly, and the setters write to it after calling Backup, but only when the value actually
 * changes. Named corners and named lines are read from fixed slots of primitive.Edges. The same
 * names are shared by GetParameter, CreateSearchPoints, GetMeasureIDs and MeasureMove. Drawing,
 * export and hidden-line output go through GetPrimitives, which cuts cloned primitives against
 * viewport clip results, while move, rotate, scale, reverse, axis edits and stretch change the
 * primitive in place. Read and Write must keep the same order: base data, then the primitive, then
 * BaseFloorName.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
    /// <summary>位置が固定されている軽量鉄骨(間柱型) </summary>
    [Serializable]
    public class LightGaugeSteelOfStudType : CommonEntity,
        IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure,
        IModifyOnAxis, IDeleteRange, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IStretch
    {
        #region メンバー

        /// <summary>プリミティブ</summary>
        ValleLia.Primitives.SteelOfLipType primitive = null;
        /// <summary>階制御名</summary>
        string baseFloorName = null;
        /// <summary>品名の接頭文字列</summary>
        private const string ItemNamePrefix = "";
        #endregion

        #region LineFlag

        /// <summary>ラインフラグ</summary>
        public enum GetLineFlag
        {
            /// <summary>
            /// Each value selects one segment in GetLine. The same identifiers also serve as the
            /// parameter names in GetParameter and the search-line names in CreateSearchPoints.
            /// Every value listed here has its own case in GetLine, so the default branch there is
            /// reached only by a cast from an out-of-range number.
            /// </summary>
            OnLineLeftOfUpper = 0,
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
        };
        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public LightGaugeSteelOfStudType()
        {
            // The primitive is assigned only here within this class. Copy, Read and the transform
            // methods all work on this one instance, so clones must create their own primitive
            // through this constructor before copying into it.
            this.primitive = new ValleLia.Primitives.SteelOfLipType();
        }
        #endregion

        #region プロパティ
        /// <summary>法線取得</summary>
        public ValleLia.Math.Point Normal
        {
            // The entity's axes are remapped from the primitive's axes: the entity Normal is the
            // primitive's YVector, and Vector and YVector below are the negated primitive Normal
            // and Vector. Code that mixes entity and primitive axes must apply this mapping.
            get { return this.primitive.YVector; }
        }

        /// <summary>方向取得設定</summary>
        public ValleLia.Math.Point Vector
        {
            // The member runs along the negation of the primitive's Normal, so a stud whose
            // primitive Normal is (0,0,-1) reports a Vector of (0,0,1).
            get { return -this.primitive.Normal; }
            set
            {
                // The test compares in the entity's frame before negating. An unchanged direction
                // therefore skips Backup and leaves the primitive untouched.
                if (this.Vector != value)
                {
                    this.Backup();
                    // The value is stored negated so that the getter's negation gives it back
                    // unchanged. For example, setting (1,0,0) stores (-1,0,0) in primitive.Normal.
                    ValleLia.Math.Point vector = -value;
                    this.primitive.Normal = vector;
                }
            }
        }

        /// <summary>Y方向取得設定</summary>
        public ValleLia.Math.Point YVector
        {
            // The same sign flip applies as for Vector, here between the entity YVector and
            // primitive.Vector.
            get { return -this.primitive.Vector; }
            set
            {
                if (this.YVector != value)
                {
                    this.Backup();
                    // The value is stored negated, so setting (0,1,0) writes (0,-1,0) to
                    // primitive.Vector, and the getter then reads (0,1,0) back.
                    ValleLia.Math.Point yVector = -value;
                    this.primitive.Vector = yVector;
                }
            }
        }

        /// <summary>ペン色取得設定色</summary>
        public override short PenColor
        {
            get { return this.primitive.PenColor; }
            set
            {
                // This setter and the other plain pen, paint and colour setters call Backup only
                // when the stored value differs. Assigning the same value again therefore records
                // nothing and changes nothing.
                if (this.primitive.PenColor != value)
                {
                    this.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>ペン線幅取得設定</summary>
        public override short PenWidth
        {
            get { return this.primitive.PenWidth; }
            set
            {
                if (this.primitive.PenWidth != value)
                {
                    this.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }

        /// <summary>ペン種類取得設定</summary>
        public override short PenPattern
        {
            get { return this.primitive.PenPattern; }
            set
            {
                if (this.primitive.PenPattern != value)
                {
                    this.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>ハッチング種類取得設定(641ハッチング独自ID)</summary>
        public override short HatchStyle
        {
            get { return this.primitive.HatchStyle; }
            set
            {
                if (this.primitive.HatchStyle != value)
                {
                    this.Backup();
                    this.primitive.HatchStyle = value;
                    // After the style changes, the pitch is reset to the default pitch that
                    // HatchStyles gives for the new style. Any custom pitch set earlier is
                    // discarded.
                    short hatchStyle = this.primitive.HatchStyle;
                    float p = Application.HatchStyles.GetHatchPitch(hatchStyle);
                    this.primitive.HatchPitch = p;
                }
            }
        }

        /// <summary>ハッチング種類取得設定(DWGハッチング標準ID)</summary>
        public override short HatchStyleType
        {
            get
            {
                // The primitive stores the application's own hatch ID. The getter converts it to
                // the DWG standard type through HatchStyles, so callers never see the internal ID.
                short hatchStyle = this.primitive.HatchStyle;
                return Application.HatchStyles.GetHatchStyleType(hatchStyle);
            }
            set
            {
                // The DWG type is mapped back to the internal ID closest to the current pitch.
                // Setting the same type again can still pick a different ID if the pitch has
                // changed since.
                short hatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle != hatchStyle)
                {
                    this.Backup();
                    this.primitive.HatchStyle = hatchStyle;
                    SteelOfLipType p = this.primitive;
                    short h = p.HatchStyle;
                    // A stored pitch below 0.1 counts as unset. It is filled with the style's
                    // default only when the new style is positive; zero or negative styles keep
                    // whatever pitch is stored.
                    if (h > 0 && p.HatchPitch < 0.1f)
                    {
                        float pitch = Application.HatchStyles.GetHatchPitch(h);
                        this.primitive.HatchPitch = pitch;
                    }
                }
            }
        }

        /// <summary>ハッチング間隔取得設定</summary>
        public override float HatchPitch
        {
            get
            {
                SteelOfLipType p = this.primitive;
                float pitch = p.HatchPitch;
                // A stored pitch below 0.1 counts as unset, and the getter substitutes the default
                // pitch for the current style. For example, a stored 0 under a style with default
                // pitch 2.0 reads back as 2.0.
                if (pitch < 0.1f)
                {
                    short h = p.HatchStyle;
                    pitch = Application.HatchStyles.GetHatchPitch(h);
                }
                return pitch;
            }
            set
            {
                if (this.primitive.HatchPitch != value)
                {
                    // Values below 0.1 are ignored without Backup. This keeps the "unset"
                    // convention used by the getter and by HatchStyleType from being written by a
                    // caller.
                    if (value >= 0.1f)
                    {
                        this.Backup();
                        this.primitive.HatchPitch = value;
                        // The style is looked up again from the current DWG type and the new
                        // pitch, which the getter now returns. A large pitch change can therefore
                        // also change the stored internal style ID.
                        this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    }
                }
            }
        }

        /// <summary>ハッチング線幅取得設定</summary>
        public override short HatchWidth
        {
            get
            {
                short p = this.primitive.HatchWidth;
                // A stored width of 0 reads as 1, and the setter below refuses 0. The width seen
                // through this property is therefore always nonzero.
                return (short)(p == 0 ? 1 : p);
            }
            set
            {
                if (this.primitive.HatchWidth != value)
                {
                    if (value != 0)
                    {
                        this.Backup();
                        this.primitive.HatchWidth = value;
                    }
                }
            }
        }

        /// <summary>ペイント種類取得設定</summary>
        public override PaintFlags Paint
        {
            get { return this.primitive.Paint; }
            set
            {
                // Unlike the neighbouring setters, this compares through the Paint property, which
                // returns primitive.Paint directly, so the effect is the same.
                if (this.Paint != value)
                {
                    this.Backup();
                    this.primitive.Paint = value;
                }
            }
        }

        /// <summary>CG用色取得設定</summary>
        public override uint CGColor
        {
            get { return this.primitive.CGColor; }
            set
            {
                if (this.primitive.CGColor != value)
                {
                    this.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }

        /// <summary>長さ０．１以上必須　取得設定</summary>
        public double Depth
        {
            get
            {
                // Depth is the extent that the primitive's bounding box reports, not the raw
                // primitive.Depth. The two can differ, which is why the setter corrects one
                // against the other.
                Box box = this.primitive.GetBoundingBox();
                return box.Depth;
            }
            set
            {
                // The value is rounded to entity precision before the comparison, so a request
                // that differs only beyond that precision triggers no Backup.
                value = Calc.RoundEntity(value);
                if (this.Depth != value)
                {
                    this.Backup();
                    // The primitive depth is set first. The bounding-box depth that results is
                    // then read back, and the difference is added to primitive.Depth. For example,
                    // a request of 3000 that yields a box depth of 3020 adds -20, so
                    // primitive.Depth becomes 2980. When the box is longer than the primitive by a
                    // fixed amount, this lands the box exactly on the request.
                    this.primitive.Depth = value;
                    double newCutLength = value - this.Depth;
                    this.primitive.Depth = this.primitive.Depth + newCutLength;
                }
            }
        }

        /// <summary>軸用鉄骨のサイズt取得設定</summary>
        public double Thickness
        {
            get { return this.primitive.Thickness; }
            set
            {
                // The rounding comes before the comparison here and in the other size setters.
                // Re-entering a displayed value that was already rounded is therefore a no-op.
                value = Calc.RoundEntity(value);
                if (this.primitive.Thickness != value)
                {
                    this.Backup();
                    this.primitive.Thickness = value;
                }
            }
        }

        /// <summary>軸用鉄骨のサイズH取得設定</summary>
        public double HeightA
        {
            get { return this.primitive.HeightA; }
            set
            {
                value = Calc.RoundEntity(value);
                // The comparison goes through the HeightA property, which returns
                // primitive.HeightA unchanged, so it behaves like the other size setters.
                if (this.HeightA != value)
                {
                    this.Backup();
                    this.primitive.HeightA = value;
                }
            }
        }

        /// <summary>軸用鉄骨のサイズA取得設定</summary>
        public double HeightB
        {
            get { return this.primitive.HeightB; }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.HeightB != value)
                {
                    this.Backup();
                    this.primitive.HeightB = value;
                }
            }
        }

        /// <summary>軸用鉄骨のサイズC取得設定</summary>
        public double HeightLip
        {
            get { return this.primitive.HeightLip; }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.HeightLip != value)
                {
                    this.Backup();
                    this.primitive.HeightLip = value;
                }
            }
        }

        /// <summary>下端から上端までの高さ取得設定</summary>
        public double Interval
        {
            get
            {
                // The angle is measured in degrees against world Z. Near 0 or 180 means the member
                // runs vertically, and the height is then taken at the base point rather than at
                // the top of the flanges.
                ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
                double angle = Point.Angle(this.Vector, zVector);
                if (Calc.IsNearZero(angle) || Calc.IsNearValue(angle, 180))
                {
                    // In the vertical case, BasePoint.Z is converted against BaseFloorName by
                    // FloorHeightSetting, and that result is the height.
                    return this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z,
                                                                            this.BaseFloorName);
                }
                else
                {
                    // For any member that is not vertical, Interval falls back to the height of
                    // the highest flange corner.
                    return this.IntervalFromTop;
                }
            }
            set
            {
                this.Backup();
                ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
                double angle = Point.Angle(this.Vector, zVector);
                // The same vertical test as the getter chooses the branch. A sloped or horizontal
                // member therefore hands the value to IntervalFromTop, which rounds it and calls
                // Backup again.
                if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180))
                {
                    this.IntervalFromTop = value;
                }
                else
                {
                    // The vertical member moves by the gap between the requested and current
                    // reading. For example, a request of 500 when Interval reads 300 raises
                    // BasePoint.Z by 200. This branch does not round the value first.
                    double diff = value - this.Interval;
                    this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + diff;
                }
            }
        }

        /// <summary>上端の高さ取得設定</summary>
        public double IntervalFromTop
        {
            get
            {
                // The loop scans all eight flange corners from PointArray and keeps the one with
                // the greatest Z. The loop bound of 8 matches the eight points that PointArray
                // adds. PointArray is rebuilt on every access inside the loop.
                ValleLia.Math.Point topPoint = this.PointArray[0];
                for (int i = 1; i < 8; i++)
                {
                    ValleLia.Math.Point loop = this.PointArray[i];
                    if (topPoint.Z < loop.Z)
                    {
                        topPoint = this.PointArray[i];
                    }
                }
                // Only the Z of the highest corner is used, converted against BaseFloorName. X and
                // Y of that corner do not matter.
                return this.FloorHeightSetting.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName);
            }
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();
                // The whole member is shifted vertically by the gap. For example, a top reading of
                // 2700 and a request of 2800 raises BasePoint.Z by 100, and the bottom rises by
                // the same 100.
                double diff = value - this.IntervalFromTop;
                this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + diff;
            }
        }

        /// <summary>下端の高さ取得設定</summary>
        public double IntervalFromBottom
        {
            get
            {
                // This mirrors IntervalFromTop but keeps the corner with the smallest Z.
                ValleLia.Math.Point bottomPoint = this.PointArray[0];
                for (int i = 1; i < 8; i++)
                {
                    ValleLia.Math.Point loop = this.PointArray[i];
                    if (bottomPoint.Z > loop.Z)
                    {
                        bottomPoint = this.PointArray[i];
                    }
                }
                return this.FloorHeightSetting.GetReviceHeightFromFloor(bottomPoint.Z, this.BaseFloorName);
            }
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();
                // Setting the bottom height shifts the whole member vertically, so the top height
                // changes by the same amount. The member is moved, not stretched.
                double diff = value - this.IntervalFromBottom;
                this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + diff;
            }
        }

        /// <summary>ベース床制御名</summary>
        public virtual string BaseFloorName
        {
            get
            {
                // An empty or null stored name is not cached. The name is derived from BasePoint.Z
                // on every read, so moving the member can change the floor name it reports until a
                // name is set explicitly.
                string fname = this.baseFloorName;
                if (string.IsNullOrEmpty(fname))
                {
                    double safetyHeight = 0.0;
                    Point basePoint = this.BasePoint;
                    // GetReviceHeight fills fname through its ref argument. The height that comes
                    // back in safetyHeight is not used here.
                    this.FloorHeightSetting.GetReviceHeight(basePoint.Z, ref fname, ref safetyHeight);
                }
                return fname;
            }
            set
            {
                if (this.baseFloorName != value)
                {
                    this.Backup();
                    this.baseFloorName = value;
                }
            }
        }

        /// <summary>設定テーブルによる軽量鉄骨のサイズ取得設定</summary>
        public string LightGaugeSteelSize
        {
            get
            {
                // A size table item is built from the four current dimensions and formatted by the
                // item itself. The display text therefore follows the table's own formatting
                // rules.
                LightGaugeSteelSizeTable.Item item = new LightGaugeSteelSizeTable.Item();
                item.H = HeightA;
                item.B = HeightB;
                item.Lip = HeightLip;
                item.T = Thickness;
                return item.ToDisplayString();
            }
            set
            {
                // The parsed text is applied through the four size properties rather than straight
                // to the primitive. Each part is rounded and backed up on its own, and a part that
                // is unchanged is skipped.
                ValleLia.Tools.LightGaugeSteelSizeTable.Item item = ValleLia.Tools.LightGaugeSteelSizeTable.Item.Parse(value);
                HeightA = item.H;
                HeightB = item.B;
                HeightLip = item.Lip;
                Thickness = item.T;
            }
        }

        /// <summary>線分を途切れさせる取得設定</summary>
        public bool HaveBrokenLine
        {
            get { return this.primitive.HaveBrokenLine; }
            set
            {
                if (this.primitive.HaveBrokenLine != value)
                {
                    this.Backup();
                    this.primitive.HaveBrokenLine = value;
                }
            }
        }

        /// <summary>整形後の名称取得</summary>
        public string FormatedItemName
        {
            get
            {
                // The format comes from the named setting, with GetDefaultItemNameLinkText passed
                // as the fallback. The format is then expanded against this entity's properties.
                string format = "StaticSettings.Architecture.NameFormatStudLightGaugeSteel";
                format = Settings.GetString(format,
                    LightGaugeSteelOfStudType.GetDefaultItemNameLinkText());
                return this.GetPropertyTextByFormat(format);
            }
        }

        /// <summary>整形後サイズ取得</summary>
        public string FormatedSize
        {
            get
            {
                string pointChar = "\u3000";
                string xChar = "×";
                string ttChar = "×";
                string tChar = "t";
                string statement = "スタッド" + pointChar;

                statement = statement + this.HeightA + xChar;
                statement = statement + this.HeightB + ttChar;
                statement = statement + this.Thickness + tChar;
                return statement;
            }
        }

        /// <summary>基準点取得設定</summary>
        public override Point BasePoint
        {
            get { return this.primitive.BasePoint; }
            set
            {
                // The whole member moves by replacing the base point. All corners read from Edges
                // follow it, since they come from the primitive.
                if (this.primitive.BasePoint != value)
                {
                    this.Backup();
                    this.primitive.BasePoint = value;
                }
            }
        }

        /// <summary>上下フランジの８点の点配列取得</summary>
        public PointArray PointArray
        {
            get
            {
                // The fixed order is lower LT, LB, RT, RB, then upper LT, LB, RT, RB.
                // IntervalFromTop and IntervalFromBottom loop over exactly these eight entries.
                PointArray pointArray = new PointArray();

                pointArray.Add(this.LeftTopPointOfLower);
                pointArray.Add(this.LeftBottomPointOfLower);
                pointArray.Add(this.RightTopPointOfLower);
                pointArray.Add(this.RightBottomPointOfLower);
                pointArray.Add(this.LeftTopPointOfUpper);
                pointArray.Add(this.LeftBottomPointOfUpper);
                pointArray.Add(this.RightTopPointOfUpper);
                pointArray.Add(this.RightBottomPointOfUpper);

                return pointArray;
            }
        }

        /// <summary>下フランジ左上点</summary>
        public Point LeftTopPointOfLower
        {
            // Each corner and lip property reads one fixed slot of the primitive's Edges list.
            // Their meaning depends entirely on the order in which SteelOfLipType builds its
            // edges.
            get { return this.primitive.Edges[15]; }
        }

        /// <summary>下フランジ左下点</summary>
        public Point LeftBottomPointOfLower
        {
            get { return this.primitive.Edges[16]; }
        }

        /// <summary>下フランジ右上点</summary>
        public Point RightTopPointOfLower
        {
            get { return this.primitive.Edges[3]; }
        }

        /// <summary>下フランジ右下点</summary>
        public Point RightBottomPointOfLower
        {
            get { return this.primitive.Edges[4]; }
        }

        /// <summary>上フランジ左上点</summary>
        public Point LeftTopPointOfUpper
        {
            get { return this.primitive.Edges[14]; }
        }

        /// <summary>上フランジ左下点</summary>
        public Point LeftBottomPointOfUpper
        {
            get { return this.primitive.Edges[13]; }
        }

        /// <summary>上フランジ右上点</summary>
        public Point RightTopPointOfUpper
        {
            get { return this.primitive.Edges[2]; }
        }

        /// <summary>上フランジ右下点</summary>
        public Point RightBottomPointOfUpper
        {
            get { return this.primitive.Edges[1]; }
        }

        /// <summary>リップ鉄骨右点</summary>
        public Point LipRightPointOfLower
        {
            get { return this.primitive.Edges[5]; }
        }

        /// <summary>リップ鉄骨左点</summary>
        public Point LipLeftPointOfLower
        {
            get { return this.primitive.Edges[17]; }
        }

        /// <summary>リップ鉄骨右点</summary>
        public Point LipRightPointOfUpper
        {
            get { return this.primitive.Edges[0]; }
        }

        /// <summary>リップ鉄骨左上点</summary>
        public Point LipLeftPointOfUpper
        {
            get { return this.primitive.Edges[12]; }
        }

        /// <summary>上底点</summary>
        public Point BottomPointOfUpper
        {
            get
            {
                Point right = this.RightBottomPointOfUpper;
                // This is the midpoint of the upper flange's bottom edge. The other derived points
                // below average two corners in the same way.
                return (this.LeftBottomPointOfUpper + right) * 0.5;
            }
        }

        /// <summary>下上点</summary>
        public Point TopPointOfLower
        {
            get
            {
                Point right = this.RightTopPointOfLower;
                return (this.LeftTopPointOfLower + right) * 0.5;
            }
        }

        /// <summary>下下点</summary>
        public Point BottomPointOfLower
        {
            get
            {
                Point right = this.RightBottomPointOfLower;
                return (this.LeftBottomPointOfLower + right) * 0.5;
            }
        }

        /// <summary>左点</summary>
        public Point LeftPoint
        {
            get
            {
                Point top = this.LeftTopPointOfLower;
                // The left point is halfway between the upper flange's left-bottom corner and the
                // lower flange's left-top corner. RightPoint does the same on the right, and the
                // trackers are placed at these two points.
                return (this.LeftBottomPointOfUpper + top) * 0.5;
            }
        }

        /// <summary>右点</summary>
        public Point RightPoint
        {
            get
            {
                Point top = this.RightTopPointOfLower;
                return (this.RightBottomPointOfUpper + top) * 0.5;
            }
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            Point p2 = this.RightTopPointOfLower;
            // Each of these helpers interpolates along one flange edge with Line.Lerp. The
            // interpolater picks the position between the first corner named and the second.
            return Line.Lerp(this.LeftTopPointOfLower, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            Point p2 = this.RightBottomPointOfLower;
            return Line.Lerp(this.LeftBottomPointOfLower, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            Point p2 = this.LeftBottomPointOfLower;
            return Line.Lerp(this.LeftTopPointOfLower, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            Point p2 = this.RightBottomPointOfLower;
            return Line.Lerp(this.RightTopPointOfLower, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            Point p2 = this.RightTopPointOfUpper;
            return Line.Lerp(this.LeftTopPointOfUpper, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Point p2 = this.RightBottomPointOfUpper;
            return Line.Lerp(this.LeftBottomPointOfUpper, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            Point p2 = this.LeftBottomPointOfUpper;
            return Line.Lerp(this.LeftTopPointOfUpper, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Point p2 = this.RightBottomPointOfUpper;
            return Line.Lerp(this.RightTopPointOfUpper, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            // The line runs along the left side, from the upper flange's left-top corner to the
            // lower flange's left-top corner.
            Point p2 = this.LeftTopPointOfLower;
            return Line.Lerp(this.LeftTopPointOfUpper, p2, interpolater);
        }

        /// <summary> 線上の点 </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Point this[double interpolater]
        {
            get
            {
                // The indexer is published under the name OnLineRightTopPoint. It interpolates
                // down the right side, from the upper flange's right-top corner to the lower
                // flange's right-top corner.
                Point p2 = this.RightTopPointOfLower;
                return Line.Lerp(this.RightTopPointOfUpper, p2, interpolater);
            }
        }

        /// <summary>始点取得</summary>
        public virtual Point StartPoint
        {
            get
            {
                // Both ends are offset from the base point by half HeightA against Normal and half
                // HeightB against YVector. Only the sign of the half-Depth term differs between
                // StartPoint and EndPoint, so EndPoint minus StartPoint is always Vector times
                // Depth.
                Point nOffset = this.Normal * this.HeightA * 0.5;
                Point yOffset = this.YVector * this.HeightB * 0.5;
                Point vOffset = this.Vector * this.Depth * 0.5;
                return this.BasePoint - vOffset - yOffset - nOffset;
            }
        }

        /// <summary>終点取得</summary>
        public virtual Point EndPoint
        {
            get
            {
                Point nOffset = this.Normal * this.HeightA * 0.5;
                Point yOffset = this.YVector * this.HeightB * 0.5;
                Point vOffset = this.Vector * this.Depth * 0.5;
                // For example, with BasePoint at the origin, Vector (1,0,0) and Depth 3000, the
                // end lies at x = +1500 and the start at x = -1500, with the same Y and Z offsets.
                return this.BasePoint + vOffset - yOffset - nOffset;
            }
        }
        #endregion

        #region ScaleLimits
        /// <summary> クリッピング時の切断種類取得 </summary>
        public override ViewportClip.CutTypes ClipCutType { get { return ViewportClip.CutTypes.AlwaysCut; } }
        #endregion

        #region クリッピングおよびクリセル判定メソッド
        /// <summary>１側面の最小突出し量</summary>
        protected double GetMinSteelLength()
        {
            // Each outer line in the normal direction gets a length, signed negative when its
            // direction is more than 90 degrees from Vector. The smallest signed value is kept. If
            // the list is empty, double.MaxValue comes back.
            List<Line> normalDirOuterLineList = this.primitive.GetNormalDirOuterLines();
            double minLength = double.MaxValue;
            foreach (Line line in normalDirOuterLineList)
            {
                Point prmtnVector = line.Vector;
                Point vector = this.Vector;
                // The sign comes from direction alone. For example, lines of length 5 pointing
                // with Vector and 8 pointing against it give a minimum of -8.
                if (vector.Angle(prmtnVector) > 90.0)
                {
                    if (minLength > -line.Length())
                        minLength = -line.Length();
                }
                else
                {
                    if (minLength > line.Length())
                        minLength = line.Length();
                }
            }
            return minLength;
        }

        /// <summary>突出し量加味した側面が収まるべき長さ</summary>
        protected double GetEdgeLength()
        {
            // The result is Depth minus the minimum signed overhang. Stretch uses it as a floor.
            // For example, Depth 3000 with a minimum of -8 gives 3008; an empty overhang list
            // gives a hugely negative floor, which never clamps.
            return this.Depth - this.GetMinSteelLength();
        }

        /// <summary>クリッピング比較包含関係判定用のラインを取得</summary>
        private Math.Line GetClipBaseLine()
        {
            //基準点からスチール面の法線方向へスチール奥行き半分だけ伸ばした点を
            //比較線分の一端とする
            SteelOfLipType sLips = this.primitive;
            // The comparison line spans primitive.Depth along primitive.Normal through the base
            // point. Its S end lies at BasePoint minus primitive.Normal times half depth, which is
            // BasePoint plus Vector times half depth, and its E end lies on the opposite side.
            Point startPoint = sLips.Normal * (sLips.Depth * 0.5);
                   startPoint = this.primitive.BasePoint + startPoint;

            //逆方向についても同様に実施して比較線分の他端とする
            SteelOfLipType sLipd = this.primitive;
            Point endPoint   = sLipd.Normal * (sLipd.Depth * 0.5);
                  endPoint   = this.primitive.BasePoint - endPoint;

            Math.Line clipLine = new Math.Line(endPoint, startPoint);

            return clipLine;
        }

        /// <summary>プリミティブ取得</summary>
        /// <remarks>クリッピングされた場合は切断後のプリミティブを返す</remarks>
        private PrimitiveList GetPrimitives(IDrawingSurface  drawingSurface,
                                            bool             clipCheck,
                                        out bool             clipped)
        {
            //領域外判定なので先にfalseで初期化
            clipped = false;

            // Edges are read once from the uncut primitive. Every projection in the loop below
            // uses these original corner positions, not the clone's.
            PrimitiveList primitives = new PrimitiveList();
            PointArray    edges      = this.primitive.Edges;

            //クリッピング比較用の線分
            Math.Line clipLine = this.GetClipBaseLine();

            // The viewport clip is run on the base line, and the ref argument lets
            // GetClipLineResult update clipped as well.
            ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipped2 =
            this.GetClipLineResult(this.ClipCutType,
                                                 this.IsPrivateViewport,
                                                 clipLine,
                                                 drawingSurface,
                                                 clipCheck,
                             ref clipped);
            // An empty result list returns an empty list and leaves clipped false. That means
            // nothing is drawn for a member that lies completely outside.
            if (clipped2.Count == 0)
                return primitives;

            //切断無しならプリミティブをそのまま返す
            if (clipped2.ContainsSW(0))
            {
                // If any result has SW 0, the list gets the entity's own primitive rather than a
                // clone. Callers that change the output, such as GetExportPrimitives, clone it
                // first.
                primitives.Add(this.primitive);
            }
            else
            {
                int[] zurasiCutType;

                // Each clip result yields one cloned primitive. A member split by the viewport can
                // therefore produce several pieces.
                for (int i = 0; i < clipped2.Count; i++)
                {
                    ValleLia.Drawing.ViewportClipBox.ClipLineResult rstcl2 = clipped2[i];
                    Math.Line cutPlane = rstcl2.Line;
                    SteelOfLipType pr = (SteelOfLipType)this.primitive.Clone();

                    bool  interfereOfUpper;  //干渉対象
                    bool  interfereOfLower;  //干渉対象

                    //始点側の切断
                    int iedre = rstcl2.SW;
                    // SW 1 or 3 adjusts the S end of the cut line, SW 2 or 3 adjusts the E end,
                    // and any other code leaves both ends where the clip put them.
                    if(iedre==1||iedre==3)
                    {
                        interfereOfUpper = true;

                        // The first pass walks the side indices for the true side. It skips
                        // negative indices and any index past the end of Edges.
                        zurasiCutType = primitive.GetSideIndexList(true);

                        for (int j = 0; j < zurasiCutType.Length; j++)
                        {
                            //切断範囲外が判明していれば不要
                            if (interfereOfUpper)
                            {
                                if (zurasiCutType[j] >= 0)
                                {
                                    int ind = zurasiCutType[j];
                                    if (ind < edges.Count)
                                    {
                                        Point   p0      = edges[ind];
                                        Math.Line proj2 = cutPlane;
                                        // Each corner is projected onto the cut line, and the sign
                                        // of its component along Vector relative to S is tested. A
                                        // negative value means the projection lies behind S,
                                        // toward E.
                                        Math.Point proj = proj2.Project(p0);
                                        Point nl = (proj - cutPlane.S);

                                        if (-this.primitive.Normal.ComponentsOfVector(nl) < 0.0)
                                        {
                                            // Once one corner lies behind S, the flag clears and S
                                            // snaps back to the uncut end, BasePoint plus Vector
                                            // times half depth. The loop then skips the remaining
                                            // indices.
                                            interfereOfUpper = false;

                                            SteelOfLipType sLip = primitive;
                                            Point sOffset = sLip.Normal * (sLip.Depth * 0.5);
                                            Point basePoint = primitive.BasePoint - sOffset;
                                            cutPlane.S = basePoint;
                                        }
                                    }
                                }
                            }
                        }

                        // If no corner lay behind S, the clone loses its lower cut type and angle.
                        // S is then pushed outward to the projection of each false-side corner
                        // that lies beyond it, and the last one in list order wins.
                        if (interfereOfUpper)
                        {
                            pr.CutTypeOfLower = SteelOfLipType.CutTypeFlag.None;
                            pr.CutAngleOfLower = 0.0;

                            int[] zurasiCutType2 = this.primitive.GetSideIndexList(false);
                            for (int j = 0; j < zurasiCutType2.Length; j++)
                            {
                                if (zurasiCutType2[j] >= 0)
                                {
                                    int ind = zurasiCutType2[j];
                                    if (ind < edges.Count)
                                    {
                                        Point   p0      = edges[ind];

                                        Math.Line proj2 = cutPlane;
                                        Math.Point proj = proj2.Project(p0);
                                        Point nl = (proj - cutPlane.S);

                                        // The condition means the projection lies past S along
                                        // Vector. S moves there, so the cut piece covers that
                                        // corner.
                                        if (this.primitive.Normal.ComponentsOfVector(nl) < 0.0)
                                            cutPlane.S = proj;
                                    }
                                }
                            }
                        }
                    }

                    //終点側の切断
                    int oedre = rstcl2.SW;
                    if(oedre==2||oedre==3)
                    {
                        interfereOfLower = true;

                        zurasiCutType = this.primitive.GetSideIndexList(false);
                        for (int j = 0; j < zurasiCutType.Length; j++)
                        {
                            //切断範囲外が判明していれば不要
                            if (interfereOfLower)
                            {
                                if (zurasiCutType[j] >= 0)
                                {
                                    int ind = zurasiCutType[j];
                                    if (ind < edges.Count)
                                    {
                                        Point p0 = edges[ind];

                                        Math.Line proj2 = cutPlane;
                                        Math.Point proj = proj2.Project(p0);
                                        Point nl = (proj - cutPlane.E);

                                        // This mirrors the S pass for the E end with the opposite
                                        // sign. A false-side corner projecting beyond E along
                                        // Vector snaps E back to BasePoint minus Vector times half
                                        // depth.
                                        if (this.primitive.Normal.ComponentsOfVector(nl) < 0.0)
                                        {
                                            interfereOfLower = false;

                                            SteelOfLipType sLip = primitive;
                                            Point sOffset   = sLip.Normal * (sLip.Depth * 0.5);
                                            Point basePoint = primitive.BasePoint + sOffset;
                                            cutPlane.E = basePoint;
                                        }
                                    }
                                }
                            }
                        }

                        // If E stayed cut, the clone's upper cut type and angle are cleared. E
                        // then moves to the projection of each true-side corner that lies past it
                        // against Vector.
                        if (interfereOfLower)
                        {
                            pr.CutTypeOfUpper = SteelOfLipType.CutTypeFlag.None;
                            pr.CutAngleOfUpper = 0.0;

                            int[] zurasiCutType2 = this.primitive.GetSideIndexList(true);
                            for (int j = 0; j < zurasiCutType2.Length; j++)
                            {
                                if (zurasiCutType2[j] >= 0)
                                {
                                    int ind = zurasiCutType2[j];
                                    if (ind < edges.Count)
                                    {
                                        Point p0 = edges[ind];

                                        Math.Line proj2 = cutPlane;
                                        Math.Point proj = proj2.Project(p0);
                                        Point nl = (proj - cutPlane.E);

                                        if (-this.primitive.Normal.ComponentsOfVector(nl) < 0.0)
                                            cutPlane.E = proj;
                                    }
                                }
                            }
                        }
                    }

                    // The piece is resized to the adjusted cut length and recentred. The midpoint
                    // of the cut line is projected onto the axis through the original base point.
                    // For example, with the base point at the origin and Vector along X, a cut
                    // from x = 500 to x = -1500 gives Depth 2000 and base point (-500,0,0).
                    double newLength = cutPlane.Length();

                    pr.Depth = newLength;

                    Point centerline = cutPlane.Middle;

                    //法線方向
                    SteelOfLipType ls = primitive;
                    Point nextPoint  = ls.BasePoint + ls.Normal;

                    Point nextAxisOnVec = Line.Project(this.primitive.BasePoint, nextPoint, centerline);
                    pr.BasePoint = nextAxisOnVec;

                    primitives.Add(pr);
                }
                // Clipped is set after the loop whenever cutting was attempted, even if every
                // piece ends up spanning the full length.
                clipped = true;
            }

            return primitives;
        }

        /// <summary>プリミティブ取得</summary>
        /// <remarks>デフォルトでクリッピング要求可能</remarks>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        {
            // The flag that reports clipping is discarded. Callers that need to know whether
            // cutting happened must use the three-argument overload.
            bool c = false;
            return this.GetPrimitives(drawingSurface, clipCheck, out c);
        }

        /// <summary>線取得</summary>
        private ValleLia.Math.Line GetLine(GetLineFlag flag)
        {
            PointArray edges = this.primitive.Edges;
            // Outer faces use the named corner properties, while the inner and lip lines read raw
            // Edges slots. Both depend on the same edge ordering in SteelOfLipType.
            switch (flag)
            {
                case GetLineFlag.OnLineRightOfLower:
                    {
                        Point p2 = this.RightBottomPointOfLower;
                        Point p1 = this.RightTopPointOfLower;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                // The inner counterpart of each outer face pairs two raw Edges slots. Reversing
                // the pair would reverse the segment direction, and with it the meaning of any
                // interpolated parameter.
                case GetLineFlag.OnLineRightOfLowerIn:
                    {
                        Point p2 = edges[7];
                        Point p1 = edges[8];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineTopOfLower:
                    {
                        Point p2 = this.RightTopPointOfLower;
                        Point p1 = this.LeftTopPointOfLower;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineTopOfLowerIn:
                    {
                        Point p2 = edges[20];
                        Point p1 = edges[8];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfLower:
                    {
                        Point p2 = this.LeftBottomPointOfLower;
                        Point p1 = this.LeftTopPointOfLower;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfLowerIn:
                    {
                        Point p2 = edges[19];
                        Point p1 = edges[20];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineBottomOfLower:
                    {
                        Point p2 = this.RightBottomPointOfLower;
                        Point p1 = this.LeftBottomPointOfLower;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineBottomOfLowerIn:
                    {
                        Point p2 = edges[7];
                        Point p1 = edges[19];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineRightOfUpper:
                    {
                        Point p2 = this.RightBottomPointOfUpper;
                        Point p1 = this.RightTopPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineRightOfUpperIn:
                    {
                        Point p2 = edges[10];
                        Point p1 = edges[9];
                        return new ValleLia.Math.Line(p1, p2);
                    }

                case GetLineFlag.OnLineTopOfUpper:
                    {
                        Point p2 = this.RightTopPointOfUpper;
                        Point p1 = this.LeftTopPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineTopOfUpperIn:
                    {
                        Point p2 = edges[9];
                        Point p1 = edges[21];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfUpper:
                    {
                        Point p2 = this.LeftBottomPointOfUpper;
                        Point p1 = this.LeftTopPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfUpperIn:
                    {
                        Point p2 = edges[22];
                        Point p1 = edges[21];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineBottomOfUpper:
                    {
                        Point p2 = this.RightBottomPointOfUpper;
                        Point p1 = this.LeftBottomPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineBottomOfUpperIn:
                    {
                        Point p2 = edges[10];
                        Point p1 = edges[22];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineRightOfMiddleTop:
                    {
                        Point p2 = this.RightTopPointOfLower;
                        Point p1 = this.RightTopPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineRightOfMiddleCenterB:
                    {
                        Point p2 = edges[8];
                        Point p1 = edges[9];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineRightOfMiddleBottom:
                    {
                        Point p2 = this.RightBottomPointOfLower;
                        Point p1 = this.RightBottomPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfMiddleTop:
                    {
                        Point p2 = this.LeftTopPointOfLower;
                        Point p1 = this.LeftTopPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfMiddleCenterB:
                    {
                        Point p2 = edges[20];
                        Point p1 = edges[21];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineLeftOfMiddleBottom:
                    {
                        Point p2 = this.LeftBottomPointOfLower;
                        Point p1 = this.LeftBottomPointOfUpper;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1RightIn:
                    {
                        Point p2 = edges[11];
                        Point p1 = edges[10];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1LeftIn:
                    {
                        Point p2 = edges[23];
                        Point p1 = edges[22];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2RightIn:
                    {
                        Point p2 = edges[7];
                        Point p1 = edges[6];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2LeftIn:
                    {
                        Point p2 = edges[19];
                        Point p1 = edges[18];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1RightLowerIn:
                    {
                        Point p2 = edges[0];
                        Point p1 = edges[11];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1LeftLowerIn:
                    {
                        Point p2 = edges[12];
                        Point p1 = edges[23];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2RightUpperIn:
                    {
                        Point p2 = edges[6];
                        Point p1 = edges[5];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2LeftUpperIn:
                    {
                        Point p2 = edges[18];
                        Point p1 = edges[17];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1In:
                    {
                        Point p2 = edges[23];
                        Point p1 = edges[11];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange1Out:
                    {
                        Point p2 = edges[12];
                        Point p1 = edges[0];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2In:
                    {
                        Point p2 = edges[18];
                        Point p1 = edges[6];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.LipOnLineFlange2Out:
                    {
                        Point p2 = edges[17];
                        Point p1 = edges[5];
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineCenterOfLowerB:
                    {
                        // The centre lines are built from the midpoints of other lines returned by
                        // GetLine. For this one, the middles of the left and right side lines are
                        // joined from right to left.
                        ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
                        Point p1 = l1.Middle;
                        ValleLia.Math.Line l2 = this.GetLine(GetLineFlag.OnLineRightOfMiddleTop);
                        Point p2 = l2.Middle;
                        return new ValleLia.Math.Line(p2, p1);
                    }
                case GetLineFlag.OnLineCenterOfLowerT:
                    {
                        ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
                        Point p1 = l1.Middle;
                        ValleLia.Math.Line l2 = this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
                        Point p2 = l2.Middle;
                        return new ValleLia.Math.Line(p2, p1);
                    }
                case GetLineFlag.OnLineCenterOfUpperT:
                    {
                        ValleLia.Math.Line l2 = this.GetLine(GetLineFlag.OnLineRightOfUpper);
                        Point p2 = l2.Middle;
                        ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfUpper);
                        Point p1 = l1.Middle;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                case GetLineFlag.OnLineCenterOfUpperB:
                    {
                        ValleLia.Math.Line l2 = this.GetLine(GetLineFlag.OnLineRightOfLower);
                        Point p2 = l2.Middle;
                        ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfLower);
                        Point p1 = l1.Middle;
                        return new ValleLia.Math.Line(p1, p2);
                    }
                default:
                    // Line.Empty is returned only for a value outside the enum, because every
                    // declared flag has its own case above.
                    return ValleLia.Math.Line.Empty;
            }
        }
        #endregion

        #region 公開メソッド
        /// <summary> 既定の品番整形用文字列 </summary>
        /// <remarks> Parts.型番 を既定表示 </remarks>
        public static string GetDefaultItemNameLinkText()
        {
            // The default format is a link to the Parts.型番 property with format c0.
            // FormatedItemName falls back to it when the setting is missing.
            return "" + CommonEntity.GetLinkText("Parts.型番", "c0");
        }

        /// <summary>エンティティの型取得</summary>
        public override string EntityType
        {
            // This string names the entity type. GetExpSelGroup and GetExpSelItem reuse it as
            // their grouping prefix.
            get { return "Architecture.LightGaugeSteelOfStudType.LightGaugeSteelOfStudType"; }
        }

        /// <summary>GUIDを有効にする</summary>
        public override bool EnableGUID
        {
            get { return true; }
        }

        /// <summary>集計を有効にする</summary>
        public override bool EnableAggregate
        {
            get { return true; }
        }

        /// <summary>ゾーン情報を有効にする</summary>
        public override bool EnableZoneProperty
        {
            get { return true; }
        }

        /// <summary>アグリゲーションに用いられるオブジェクト取得</summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // When an aggregate file is given but lacks this group key, null is returned and the
            // stud drops out of that aggregation. A null file does not skip it.
            if (aggregateFile != null &&
                aggregateFile.ContainsGroupKey("LightGaugeSteel_Wall.StudType") == false)
            {
                return null;
            }

            // There is exactly one record per stud. Its Value of 1 below means each entity counts
            // as one piece.
            AggregateData[] dataArray = new AggregateData[1];

            AggregateDataLightGaugeSteel data = new AggregateDataLightGaugeSteel();
            dataArray[0] = data;
            //グループキーは集計の種類で決める
            data.GroupKey = "LightGaugeSteel_Wall.StudType";
            // The assort group is resolved from a general LightGaugeSteel category and the
            // specific StudType key.
            data.AssortGroup = this.GetAggregateGroupName("LightGaugeSteel",
                                                     "LightGaugeSteel_Wall.StudType");

            ValleLia.Drawing.Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            // If the layer ID cannot be found, the layer name is recorded as an empty string
            // rather than null.
            if (layer != null)
            {
                layerName = layer.Name;
            }
            data.Layer = layerName; //レイヤー名

            //階数名称
            data.Floor = this.BaseFloorName;

            //品名
            data.Item = "スタッド";

            //サイズ
            data.Size = this.LightGaugeSteelSize;

            //長さ
            data.Length = Calc.Round(this.Depth, 2);

            //ゾーン情報があれば差し込み
            this.SetAggregateCustomPropertyZoneData(arg, data);

            // This is the count of pieces. Length carries the member length, rounded to two
            // decimals, alongside it.
            data.Value = 1;

            return dataArray;
        }

        #endregion

        #region 複製
        /// <summary>複製を返す</summary>
        public override DbEntity Clone()
        {
            // The new object gets its own primitive from the constructor, and Copy fills it. The
            // clone therefore never shares the primitive with its source.
            LightGaugeSteelOfStudType newObject =
                       new LightGaugeSteelOfStudType();
            newObject.Copy(this);
            return newObject;
        }

        /// <summary>対象の内容を複製する</summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is always copied. The primitive and floor name are copied only when the
            // source is also a LightGaugeSteelOfStudType, and for any other type only the base
            // part transfers.
            base.Copy(sourceEntity);

            LightGaugeSteelOfStudType source =
                                 sourceEntity as LightGaugeSteelOfStudType;
            if (source != null)
            {
                // The stored floor name is copied from the field, not the property, so an empty
                // name stays empty and is derived again from the copy's own Z.
                this.primitive.Copy(source.primitive);
                this.baseFloorName = source.baseFloorName;
            }
        }
        #endregion

        #region 保存読込

        /// <summary>情報を読み込む</summary>
        public override void Read(DictionaryReader reader)
        {
            // The read order must match Write: base data first, then the primitive under an empty
            // key prefix, then BaseFloorName.
            base.Read(reader);

            this.primitive.Read(reader, "");

            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }

        /// <summary>情報を保存する</summary>
        public override void Write(DictionaryWriter writer)
        {
            // The field is written, not the property, so a derived floor name is not saved. An
            // empty name reloads empty and is derived again.
            base.Write(writer);

            this.primitive.Write(writer, "");

            writer.WriteString("BaseFloorName", this.baseFloorName);
        }

        #endregion

        #region パラメーター
        /// <summary>パラメーター値取得</summary>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class is asked first, so any name it handles takes precedence over the same
            // name here.
            if (base.GetParameter(name, ref value)) { return true; }

            // The branches compare a normalised name. The bracketed number is read from the raw
            // name only in the final else branch.
            string ptName = StringConvert.GetParameterName(name);

            //一致しなければ無視する
           if (ptName == "Normal")
            {
                // Normal can be read but not written; SetParameter has no Normal branch.
                value = this.Normal.ToString();
            }

           else if (ptName == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (ptName == "YVector")
            {
                value = this.YVector.ToString();
            }

            else if (ptName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (ptName == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (ptName == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (ptName == "HatchStyleType")
            {
                value = this.HatchStyleType.ToString();
            }
            else if (ptName == "HatchPitch")
            {
                value = this.HatchPitch.ToString();
            }
            else if (ptName == "HatchWidth")
            {
                value = this.HatchWidth.ToString();
            }
            else if (ptName == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (ptName == "CGColor")
            {
                value = this.CGColor.ToString();
            }

            else if (ptName == "LightGaugeSteelType")
            {
                // The type label is fixed text. GetPropertyState marks it read-only.
                value = "スタッド";
            }

            else if (ptName == "Length")
            {
                value = this.Depth.ToString();
            }

            else if (ptName == "SizeT1")//サイズCはT1
            {
                // SizeT1 maps to the lip size C and SizeT2 to the thickness t. SetParameter uses
                // the same pairing.
                value = this.HeightLip.ToString();
            }
            else if (ptName == "SizeT2")
            {
                value = this.Thickness.ToString();
            }
            else if (ptName == "SizeA")
            {
                value = this.HeightA.ToString();
            }
            else if (ptName == "SizeB")
            {
                value = this.HeightB.ToString();
            }
            else if (ptName == "Height")
            {
                // Heights are rounded to entity precision before formatting. Height and
                // Height_NoCommand return the same value.
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (ptName == "Height_NoCommand")
            {
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (ptName == "TopHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromTop).ToString();
            }

            else if (ptName == "BottomHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (ptName == "Height_Meter")
            {
                // The meter variants scale the rounded value by 0.001, so an Interval of 2400
                // reads as 2.4.
                value = (Calc.RoundEntity(this.Interval) * (0.001)).ToString();
            }
            else if (ptName == "TopHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromTop) * (0.001)).
                         ToString();
            }

            else if (ptName == "BottomHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromBottom) * (0.001)).
                         ToString();
            }

            else if (ptName == "BaseFloorName")
            {
                // This returns the derived name when none is stored, so the text can change as the
                // member moves between floors.
                value = this.BaseFloorName;
            }
           else if (ptName == "HaveBrokenLine")
            {
                value = this.HaveBrokenLine.ToString();
            }



            else if (ptName == "OldFormatedSize")
            {
                // Four names, OldFormatedSize, FormatedSize, PartsItemName and 型番, all return the
                // same formatted size string.
                value = this.FormatedSize;
            }
            else if (ptName == "FormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (ptName == "PartsItemName")
            {
                value = this.FormatedSize;
            }
            else if (ptName == "LightGaugeSteelSizeStud")
            {
                value = this.LightGaugeSteelSize;
            }
            else if (ptName == "名称")
            {
                // This is the only name that expands the configurable name format; the others
                // return fixed formats.
                value = this.FormatedItemName;
            }
            else if (ptName == "型番")
            {
                value = FormatedSize;
            }


            else if (ptName == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }

            else if (ptName == "LeftTopPointOfLower")
            {
                value = this.LeftTopPointOfLower.ToString();
            }
            else if (ptName == "LeftBottomPointOfLower")
            {
                value = this.LeftBottomPointOfLower.ToString();
            }
            else if (ptName == "RightTopPointOfLower")
            {
                value = this.RightTopPointOfLower.ToString();
            }
            else if (ptName == "RightBottomPointOfLower")
            { 
                value = this.RightBottomPointOfLower.ToString();
            }
            else if (ptName == "LeftTopPointOfUpper")
            { 
                value = this.LeftTopPointOfUpper.ToString();
            }
            else if (ptName == "LeftBottomPointOfUpper")
            { 
                value = this.LeftBottomPointOfUpper.ToString();
            }
            else if (ptName == "RightTopPointOfUpper")
            { 
                value = this.RightTopPointOfUpper.ToString();
            }
            else if (ptName == "RightBottomPointOfUpper")
            { 
                value = this.RightBottomPointOfUpper.ToString();
            }
            else if (ptName == "BottomPointOfUpper")
            {
                value = this.BottomPointOfUpper.ToString();
            }
            else if (ptName == "TopPointOfLower")
            { 
                value = this.TopPointOfLower.ToString();
            }
            else if (ptName == "BottomPointOfLower")
            { 
                value = this.BottomPointOfLower.ToString();
            }
            else if (ptName == "LeftPoint")
            {
                value = this.LeftPoint.ToString();
            }
            else if (ptName == "RightPoint")
            { 
                value = this.RightPoint.ToString();
            }
            else if (ptName == "LipRightPointOfLower")
            {
                value = this.LipRightPointOfLower.ToString();
            }
            else if (ptName == "LipLeftPointOfLower")
            { 
                value = this.LipLeftPointOfLower.ToString();
            }
            else if (ptName == "LipRightPointOfUpper")
            { 
                value = this.LipRightPointOfUpper.ToString();
            }
            else if (ptName == "LipLeftPointOfUpper")
            {
                value = this.LipLeftPointOfUpper.ToString();
            }
            else
            {
                // For the line names that follow, the number in brackets in the raw name is the
                // interpolation value along the selected line. The value is read here before the
                // name is matched.
                double aIndex = StringConvert.GetParameterBracketToDouble(name,0 );
                if (ptName == "OnLineLeftOfUpper")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfUpper);
                    // Each branch selects a line through GetLine, interpolates at the bracket
                    // value and returns the point as text. MeasureMove parses such text back with
                    // Point.Parse.
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfLower")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfLower);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfUpper")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfUpper);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfLower")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfLower);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfMiddleBottom")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfMiddleBottom);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfMiddleCenterB")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineRightOfMiddleTop")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineRightOfMiddleTop);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfMiddleBottom")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleBottom);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfMiddleCenterB")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineLeftOfMiddleTop")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineBottomOfLower")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineBottomOfLower);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineBottomOfLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineBottomOfLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineTopOfLower")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineTopOfLower);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineTopOfLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineTopOfLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineBottomOfUpper")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineBottomOfUpper);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineBottomOfUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineBottomOfUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineTopOfUpper")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineTopOfUpper);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineTopOfUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineTopOfUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1LeftIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1LeftLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1In")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1In);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1RightIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1RightIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1RightLowerIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange1Out")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange1Out);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2LeftIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2LeftUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2In")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2In);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2RightIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2RightIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2RightUpperIn")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "LipOnLineFlange2Out")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.LipOnLineFlange2Out);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineCenterOfLowerB")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineCenterOfLowerB);
                    value = l1.Lerp(aIndex).ToString();
                }

                else if (ptName == "OnLineCenterOfLowerT")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineCenterOfLowerT);
                    value = l1.Lerp(aIndex).ToString();
                }
                else if (ptName == "OnLineCenterOfUpperT")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineCenterOfUpperT);
                    value = l1.Lerp(aIndex).ToString();
                }

                else if (ptName == "OnLineCenterOfUpperB")
                {
                    ValleLia.Math.Line l1 = this.GetLine(GetLineFlag.OnLineCenterOfUpperB);
                    value = l1.Lerp(aIndex).ToString();
                }
                else
                {
                    // False is returned only when neither the base class nor any branch here knows
                    // the name. Every matched branch falls through to return true.
                    return false;
                }
            }
            return true;
        }

        /// <summary>パラメーター値設定</summary>
        public override bool SetParameter(string name, string value)
        {
            // This side compares the raw name, with no normalisation. Writable names must
            // therefore match exactly, with no bracket part.
            if (base.SetParameter(name, value)) { return true; }

            //一致しなければ無視する
            if (name == "Vector")
            {
                // Each value is parsed and then assigned through the property setter, so rounding,
                // change checks and Backup all apply here too.
                Point pv = Point.Parse(value);
                this.Vector = pv;
            }
            else if (name == "YVector")
            {
                Point pv = Point.Parse(value);
                this.YVector = pv;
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
                // Hatch writes go through the DWG type and pitch setters. These re-resolve the
                // internal style ID instead of taking one directly.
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
            else if (name == "Length")
            {
                // Length writes go to Depth, and through it to the bounding-box correction in the
                // Depth setter.
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT1")
            {
                this.HeightLip = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT2")
            {
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeA")
            {
                this.HeightA = StringConvert.ToDouble(value);
            }
            else if (name == "SizeB")
            {
                this.HeightB = StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                // Both height names go through Interval, which moves a vertical member by its base
                // point and any other member by its top.
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "Height_NoCommand")
            {
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")
            {
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight")
            {
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "LightGaugeSteelSizeStud")
            {
                // The size text is parsed into all four dimensions at once, through
                // LightGaugeSteelSize.
                this.LightGaugeSteelSize = value;
            }
            else if (name == "HaveBrokenLine")
            {
                this.HaveBrokenLine = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                Point pv = Point.Parse(value);
                this.BasePoint = pv;
            }
            else
            {
                // Any name not listed here returns false, including read-only ones such as Normal,
                // FormatedSize and the point names.
                return false;
            }

            return true;
        }

        /// <summary> パラメーター指定妥当性チェック </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            // All checks run, and every failure message is collected rather than stopping at the
            // first. A null collection still yields the correct result without messages.
            bool isCF = true;
            // The threshold 0.01 is used as the smallest accepted positive size for every
            // dimension.
            if (this.Depth < 0.01)
            {
                isCF = false;
                if (errs != null)
                {

                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            if (this.HeightLip < 0.01)
            {
                isCF = false;
                if (errs != null)
                {

                    errs.Add("サイズCに0以下の数値は指定できません");
                }
            }
            if (this.Thickness < 0.01)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズtに0以下の数値は指定できません");
                }
            }
            if (this.HeightA < 0.01)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズHに0以下の数値は指定できません");
                }
            }
            if (this.HeightB < 0.01)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }

            // HeightA must be at least twice the lip. For example, HeightA 100 with a lip of 60
            // fails, since 100 < 120.
            double cLipSStud = this.HeightLip * 2;
            if (this.HeightA < cLipSStud)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズHとサイズCの関係は、サイズHがサイズCの二倍以上である必要があります");
                }
            }

            // HeightB must be at least twice the thickness. For example, HeightB 45 with t 0.8
            // passes, since 45 ≥ 1.6.
            double thicknessSStud = this.Thickness * 2;
            if (this.HeightB < thicknessSStud)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります");
                }
            }
            // The lip must be no thinner than the plate thickness, so a lip of 0.5 with t 0.8
            // fails.
            if (this.HeightLip < this.Thickness)
            {
                isCF = false;
                if (errs != null)
                {
                    errs.Add("サイズCとサイズtの関係は、サイズCがサイズt以上である必要があります");
                }
            }

            // True comes back only if every check above passed.
            return isCF;
        }

        /// <summary>接続するパラメーターの名称取得</summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // These names are appended to the base list, so the base class's linkable names stay
            // first.
            StringCollection names = base.GetParameterNamesOfParameterLink();
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Route.Length");
            names.Add("Route.Height_NoCommand");
            names.Add("Route.TopHeight");
            names.Add("Route.BottomHeight");
            names.Add("Route.BaseFloorName");
            names.Add("Route.Weight");
            names.Add("Route.SteelSizeLip");
            names.Add("Display.HaveBrokenLine");
            names.Add("FormatedString.FormatedSize");
            return names;
        }

        /// <summary> プロパティーIDの一覧を取得する </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // This list drives which properties are shown. Each ID added here has a matching
            // branch in GetPropertyState.
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.HatchStyleType");
            propertyIDs.Add("Design.HatchPitch");
            propertyIDs.Add("Design.HatchWidth");
            propertyIDs.Add("Design.Paint");
            propertyIDs.Add("Design.CGColor");

            propertyIDs.Add("Route.LightGaugeSteelType");
            propertyIDs.Add("Route.Length");
            propertyIDs.Add("Route.Height_NoCommand");
            propertyIDs.Add("Route.TopHeight");
            propertyIDs.Add("Route.BottomHeight");
            propertyIDs.Add("Route.BaseFloorName");
            propertyIDs.Add("Route.LightGaugeSteelSizeStud");
            propertyIDs.Add("Display.HaveBrokenLine");
            propertyIDs.Add("FormatedString.FormatedSize");

            propertyIDs.Add("Geometry.BasePoint");

            return propertyIDs;
        }

        /// <summary> プロパティーの状態を取得する </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // A state from the base class wins, and this class decides only IDs the base left as
            // None. Unknown IDs stay None.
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
                    // Pitch and hatch width are editable only while a positive hatch type is set.
                    // With no hatch they are read-only.
                    state = this.HatchStyleType <= 0 ? PropertyState.ReadOnly :
                                                       PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    state = this.HatchStyleType <= 0 ? PropertyState.ReadOnly :
                                                       PropertyState.Normal;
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
                    // The type label and the formatted size are computed values, so they are shown
                    // but cannot be edited.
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
                else if (propertyID == "Route.LightGaugeSteelSizeStud")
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
            return state;
        }

        /// <summary> 測定IDの一覧を取得する </summary>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // Only the four flange faces, top and bottom of the upper and lower flanges, are
            // offered as measurement lines. Each uses a name that GetParameter understands.
            StringCollection ids = new StringCollection();
            ids.Add("Line." + "OnLineTopOfUpper");
            ids.Add("Line." + "OnLineBottomOfUpper");
            ids.Add("Line." + "OnLineTopOfLower");
            ids.Add("Line." + "OnLineBottomOfLower");
            return ids;
        }

        #endregion
        #region 図形データ作成

        /// <summary> 図形データを作成する </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Drawing is skipped entirely when the base class returns no entity.
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null) { return null; }

            // The colour stays at its default unless check mode is on. In that case it is taken
            // from the check colour at the base point.
            System.Drawing.Color ck = new System.Drawing.Color();

            if (this.CheckMode)
            {
                Point bpc = this.BasePoint;
                ck = this.GetDisplayCheckColor(bpc);
            }
            bool clipped = false;

            // Clip checking is requested only when the draw entity is not using a temporary
            // colour.
            byte chkflg = (byte)(drawEntity.TemporaryColor ? 0:1);

            // The overload that reports clipping is used, so the full outline can also be shown
            // behind the cut pieces.
            PrimitiveList prms = this.GetPrimitives(drawingSurface,
                                                    chkflg == 1,
                                                    out clipped);
            if (clipped)
            {
                //クリッピングされている場合は切断前の全体も表示する
                if (this.IsShowClipped(drawingSurface) == true)
                {
                    // The unclipped primitives are drawn first, before the cut ones, when the
                    // surface asks to show clipped parts.
                    PrimitiveList prmsNoClip = this.GetPrimitives(drawingSurface, false);
                    foreach (Primitive prtv2 in prmsNoClip)
                    {
                        Primitive prtv = prtv2.Clone();
                        // The outline is exempt from hidden-line removal and drawn in pen colour
                        // 1000. Clones are used, so the stored primitive keeps its own settings.
                        prtv.HL_NoneHiddenLine = true;
                        prtv.SetPenColor((short)1000);
                        prtv.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }
                }
            }

            // Every piece passes through the comparison and check-mode colouring before it is
            // added to the drawing.
            foreach (Primitive prtv in prms)
            {
                //比較図・チェックモードの色を反映する
                this.GetDrawingsComparisonAndCheckModePrimitive(prtv, ck).
                    AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            return drawEntity;
        }
        #endregion

        #region DWG書き出し
        /// <summary>
        ///  ジオメトリー情報を取得する（出力用）
        /// </summary>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Export is skipped when the base class returns nothing.
            ExportPrimitives geometryPrimitive = base.CreateBasicExportPrimitives(drawingSurface);
            if (geometryPrimitive == null) { return null; }

            System.Drawing.Color ck = new System.Drawing.Color();

            if (this.CheckMode)
            {
                Point bpc = this.BasePoint;
                ck = this.GetDisplayCheckColor(bpc);
            }

            // Export always requests clip checking, unlike drawing, which depends on the
            // temporary-colour flag.
            PrimitiveList prms = this.GetPrimitives(drawingSurface,
                                                    true);
            foreach (Primitive prtv in prms)
            {
                // Each piece is cloned before recolouring. When nothing was cut, the list holds
                // the entity's own primitive, and the clone keeps SetPenColor off it.
                Primitive prtv2 = prtv.Clone();
                if (this.CheckMode)
                {
                    prtv2.SetPenColor(ck);
                }
                geometryPrimitive.Add(prtv2);
            }
            return geometryPrimitive;
        }

        #endregion

        #region プリミティブリスト

        /// <summary> プリミティブリストを作成する </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // A clone is returned, so callers can change the list without touching this entity's
            // geometry.
            PrimitiveList prms = new PrimitiveList();
            prms.Add(this.primitive.Clone());
            return prms;
        }
        #endregion

        #region 接続点の既定実装

        /// <summary> 検索点を作成する </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Fourteen named points and thirty-eight named lines are registered, one line for each
            // GetLineFlag value. Their names match the parameter names in GetParameter.
            SearchPoints searchPoints = new SearchPoints();
            searchPoints.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LipRightPointOfLower", this.LipRightPointOfLower, drawingSurface);
            searchPoints.AddPoint("LipLeftPointOfLower", this.LipLeftPointOfLower, drawingSurface);
            searchPoints.AddPoint("LipRightPointOfUpper", this.LipRightPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LipLeftPointOfUpper", this.LipLeftPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftPoint", this.LeftPoint, drawingSurface);
            searchPoints.AddPoint("RightPoint", this.RightPoint, drawingSurface);
            // Each search line is built from the same GetLine flag whose name it carries.
            searchPoints.AddOnLine("OnLineRightOfLower", this.GetLine(GetLineFlag.OnLineRightOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfLower", this.GetLine(GetLineFlag.OnLineTopOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfLower", this.GetLine(GetLineFlag.OnLineLeftOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfLower", this.GetLine(GetLineFlag.OnLineBottomOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfUpper", this.GetLine(GetLineFlag.OnLineRightOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfUpper", this.GetLine(GetLineFlag.OnLineTopOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfUpper", this.GetLine(GetLineFlag.OnLineLeftOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfUpper", this.GetLine(GetLineFlag.OnLineBottomOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfMiddleBottom", this.GetLine(GetLineFlag.OnLineRightOfMiddleBottom), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfMiddleTop", this.GetLine(GetLineFlag.OnLineRightOfMiddleTop), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfMiddleTop", this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfMiddleBottom", this.GetLine(GetLineFlag.OnLineLeftOfMiddleBottom), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfLowerIn", this.GetLine(GetLineFlag.OnLineRightOfLowerIn), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfLowerIn", this.GetLine(GetLineFlag.OnLineTopOfLowerIn), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfLowerIn", this.GetLine(GetLineFlag.OnLineLeftOfLowerIn), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfLowerIn", this.GetLine(GetLineFlag.OnLineBottomOfLowerIn), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfUpperIn", this.GetLine(GetLineFlag.OnLineRightOfUpperIn), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfUpperIn", this.GetLine(GetLineFlag.OnLineTopOfUpperIn), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfUpperIn", this.GetLine(GetLineFlag.OnLineLeftOfUpperIn), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfUpperIn", this.GetLine(GetLineFlag.OnLineBottomOfUpperIn), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfMiddleCenterB", this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfMiddleCenterB", this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1RightIn", this.GetLine(GetLineFlag.LipOnLineFlange1RightIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1LeftIn", this.GetLine(GetLineFlag.LipOnLineFlange1LeftIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1RightLowerIn", this.GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1LeftLowerIn", this.GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1In", this.GetLine(GetLineFlag.LipOnLineFlange1In), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange1Out", this.GetLine(GetLineFlag.LipOnLineFlange1Out), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2RightIn", this.GetLine(GetLineFlag.LipOnLineFlange2RightIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2LeftIn", this.GetLine(GetLineFlag.LipOnLineFlange2LeftIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2RightUpperIn", this.GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2LeftUpperIn", this.GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2In", this.GetLine(GetLineFlag.LipOnLineFlange2In), drawingSurface);
            searchPoints.AddOnLine("LipOnLineFlange2Out", this.GetLine(GetLineFlag.LipOnLineFlange2Out), drawingSurface);
            searchPoints.AddOnLine("OnLineCenterOfLowerB", this.GetLine(GetLineFlag.OnLineCenterOfLowerB), drawingSurface);
            searchPoints.AddOnLine("OnLineCenterOfLowerT", this.GetLine(GetLineFlag.OnLineCenterOfLowerT), drawingSurface);
            searchPoints.AddOnLine("OnLineCenterOfUpperT", this.GetLine(GetLineFlag.OnLineCenterOfUpperT), drawingSurface);
            searchPoints.AddOnLine("OnLineCenterOfUpperB", this.GetLine(GetLineFlag.OnLineCenterOfUpperB), drawingSurface);
            return searchPoints;
        }
        #endregion

        #region トラッカー

        /// <summary> トラッカーを作成する </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // There are four trackers: two axis trackers at the side points, one rotation tracker
            // and one move tracker, all at the base point.
            Trackers trackers = new Trackers();

            // 左側の伸縮方向は逆向き
            Point vector = this.Vector * -1;

            // 左のタグ
            Point leftOnLinePoint = this.LeftPoint;
            // The left tracker is named "LeftPoint" and pulls along negative Vector. ModifyOnAxis
            // recognises that name and moves the base point in the matching direction.
            Point leftTrackingPoint = this.LeftPoint;
            Tracker leftTracker = this.CreateModifyOnAxisTracker(
                                                                    drawingSurface,
                                                                    "LeftPoint",
                                                                    leftTrackingPoint,
                                                                    leftOnLinePoint,
                                                                    vector);
            trackers.Add(leftTracker);

            // 右のタグ
            Point rightVector = this.Vector;
            // The right tracker is named "RightPoint" and extends along positive Vector.
            Point rightOnLinePoint = this.RightPoint;
            Point rightTrackingPoint = this.RightPoint;
            Tracker rightTracker = this.CreateModifyOnAxisTracker(
                                                                    drawingSurface,
                                                                    "RightPoint",
                                                                    rightTrackingPoint,
                                                                    rightOnLinePoint,
                                                                    rightVector);
            trackers.Add(rightTracker);

            // 回転のタグ
            Point normal = this.Normal;
            Point insulationVector = this.Vector;
            // The rotation handle sits at the base point. Its angle comes from the entity Normal
            // and Vector, with no extra reference direction.
            Tracker rotateTracker = this.CreateRotateTracker(
                                                                drawingSurface,
                                                                this.BasePoint,
                                                                this.GetRotateTrackerAngle(
                                                                                                normal,
                                                                                                insulationVector,
                                                                                                null));
            trackers.Add(rotateTracker);

            Point basePoint = this.BasePoint;
            // The move handle also sits at the base point, so it moves the entity's reference
            // point directly.
            Tracker moveTracker = this.CreateMoveTracker(drawingSurface, basePoint);
            trackers.Add(moveTracker);
            return trackers;
        }
        #endregion

        #region 隠線部分リストの既定実装

        /// <summary>
        /// ジオメトリー情報を取得する（隠線用）
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface,
                                                        float gap)
        {
            // Hidden-line data is skipped when the base class returns nothing.
            HiddenEntity hidden = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hidden == null) { return null; }

            // Hidden-line output always uses the clipped pieces, matching what export produces.
            PrimitiveList prms = this.GetPrimitives(drawingSurface, true);

            foreach (Primitive prtv in prms)
            {
                prtv.AddHiddenItemsToHiddenEntity(hidden, drawingSurface);
            }

            return hidden;
        }
        #endregion

        #region CG合成データを作成する
        /// <summary>
        /// CG用の図形データを作る
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shdgEnty = this.CreateBasicShadingEntity(shadingDocument);
            if (shdgEnty == null) { return null; }

            if (this.CheckMode)
            {
                // In check mode, the CG colour is applied to a clone, so the stored primitive
                // keeps its own colour.
                Primitive prtv = this.primitive.Clone();
                System.Drawing.Color ck = new System.Drawing.Color();
                Point bpc = this.BasePoint;
                ck = this.GetDisplayCheckColor(bpc);
                prtv.SetCGColor(ck);
                prtv.AddShadingItemsToShadingEntity(shdgEnty, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                // Outside check mode, the entity's own primitive adds its shading items directly.
                this.primitive.AddShadingItemsToShadingEntity(shdgEnty, (ShadingCreateSettings)shadingDocument.Settings);
            }
            return shdgEnty;
        }
        #endregion

        #region ジオメトリ関数
        /// <summary>
        /// 上フランジの中心を中心とする矩形を取得する
        /// </summary>
        public virtual Math.Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only the centre is set, at the midpoint of the upper flange diagonal. Width, height
            // and depth keep the Box defaults.
            Math.Box bx = new Math.Box();

            Point p2 = this.RightTopPointOfUpper;
            Point p1 = this.LeftBottomPointOfUpper;
            Point c = (p2 + p1) * 0.5;
            bx.Center = c;
            return bx;
        }

        /// <summary>境界ボックス取得</summary>
        public override Box GetBoundingBox()
        {
            // This overload returns the primitive's full box. The Depth getter reads its depth
            // from the same box.
            Box box = this.primitive.GetBoundingBox();
            return box;
        }

        #endregion

        #region クリッピング判定
        /// <summary>ビューポートクリッピングボックスの何れかにクロスするならtrue</summary>
        public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
        {
            // The test uses the same base line as GetPrimitives, so this check and the clipping
            // agree on whether the member reaches a clip box.
            Math.Line clipLine = this.GetClipBaseLine();
            return clipBox.Intersects(clipLine);
        }
        #endregion

        #region 拾出し
        /// <summary>拾出し有効無効判定</summary>
        public override bool IsExpSelItem() { return true; }

        /// <summary>拾出し用の階数情報取得</summary>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }

        /// <summary>拾出し用のグループ情報取得</summary>
        public override string GetExpSelGroup()
        {
            return this.EntityType;
        }

        /// <summary>拾出し用のアイテム情報取得</summary>
        public override string GetExpSelItem()
        {
            // The key is the entity type, a backslash, then H×A×C×t. For example,
            // "…\100×45×12×0.8" for HeightA 100, HeightB 45, lip 12 and t 0.8.
            return this.EntityType + "\\" + this.HeightA + "×" +
                   this.HeightB + "×" + this.HeightLip + "×" + this.Thickness;
        }
        #endregion

        #region ナビ 参照図

        /// <summary>干渉チェック用の法線取得</summary>
        public override Point GetInterferenceNormal()
        {
            // Interference checks get the same Normal and Vector the entity exposes, not the
            // primitive's own axes.
            return this.Normal;
        }

        /// <summary>干渉チェック用の方向取得</summary>
        public override Point GetInterferenceVector()
        {
            return this.Vector;
        }
        #endregion

        #region 移動関数
        /// <summary> 移動 </summary>
        public virtual void Move(MoveArg arg)
        {
            // Backup is taken unconditionally before the primitive moves, even for a zero vector.
            this.Backup();

            this.primitive.Move(arg.MoveVector);
        }
        #endregion

        #region 回転関数

        /// <summary> 回転 </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();

            // The shape is shifted so the pivot sits at the origin, rotated, then shifted back.
            // Without the two moves, the rotation would turn about the world origin instead of
            // arg.BasePoint.
            Point offset = -arg.BasePoint;
            this.primitive.Move(offset);

            //既定の回転マトリックス
            this.primitive.Rotate(arg.RotateMatrix);

            this.primitive.Move(arg.BasePoint);
        }
        #endregion

        #region 拡大・縮小関数

        /// <summary> 拡大・縮小 </summary>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();

            // This uses the same pivot sandwich as Rotate, so scaling is centred on arg.BasePoint.
            Point offset = -arg.BasePoint;
            this.primitive.Move(offset);

            this.primitive.Scale(arg.Scale);

            this.primitive.Move(arg.BasePoint);
        }
        #endregion

        #region 反転関数

        /// <summary> 反転 </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();

            // This uses the same pivot sandwich, so the mirror planes pass through arg.BasePoint
            // rather than the origin.
            Point offset = -arg.BasePoint;
            this.primitive.Move(offset);

            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            this.primitive.Move(arg.BasePoint);
        }
        #endregion

        #region 測定関数

        /// <summary>測定による移動</summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value = null;

            // Measuring from a point to itself is refused before any Backup is taken.
            if (arg.BasePointName == arg.MovePointName)
            {
                //基準点と移動点が同じ場所を示しています
                return false;
            }

            // Backup is taken before the parameter lookups, so a later false return still leaves a
            // snapshot behind.
            this.Backup();

            //基準点
            value = null;
            // The point names are resolved through GetParameter, so any point or bracketed line
            // name it understands can serve as a measure point.
            if (this.GetParameter(arg.BasePointName, ref value) == false)
            {
                return false;
            }
            // The returned text is parsed back into a point. The same value variable is then
            // reused for the move point.
            Point bsp = Point.Parse(value);

            //移動点
            if (this.GetParameter(arg.MovePointName, ref value) == false)
            {
                return false;
            }
            Point mvp = Point.Parse(value);

            //軸方向の確認
            Point v = this.Vector;
            Point n = this.Normal;
            // Only measurements that GetAxisType reports as None are handled here. Those along the
            // member's own axes are refused.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (arg.GetAxisType(n, v) > MeasureArg.AxisTypes.AXIS_Y)
            {
                return false;
            }

            //図形の矩形
            Rectangle nrt = new Rectangle();
            // The rectangle is centred half HeightB along negative YVector from the base point. It
            // is Depth wide and HeightB high, and lies in the plane of Normal and Vector.
            Point mid = -this.YVector * (this.HeightB * 0.5);

            Point ctr = this.BasePoint + mid;
            nrt.Center = ctr;
            // Width stands for the length and Height for size A. These are the only two dimensions
            // MeasureMoveRectangle can change.
            nrt.Width = this.Depth;
            nrt.Height = this.HeightB;
            Point nnl = this.Normal;
            nrt.Normal = nnl;
            Point nvc = this.Vector;
            nrt.Vector = nvc;

            //測定による移動を行う
            if (arg.MeasureMoveRectangle(ref nrt, bsp, mvp) == false)
            {
                return false;
            }
            // A rectangle height below twice the thickness is raised to 2t before it is applied.
            // For example, t 0.8 forces at least 1.6.
            double minSteelSize = this.Thickness * 2;
            if (nrt.Height < minSteelSize)
            {
                nrt.Height = this.Thickness * 2;
            }

            //長さ,サイズA
            this.Depth = nrt.Width;
            // Both results are written through the properties, so each is rounded and backed up on
            // its own.
            this.HeightB = nrt.Height;

            // The new base point is the midpoint of rectangle edge points 0 and 1.
            Point pea = nrt.get_Edge(1);
            Point pes = nrt.get_Edge(0);
            Point pec = (pes + pea) * 0.5;
            this.BasePoint = pec;

            return true;
        }
        #endregion

        #region 軸関数

        /// <summary>軸方向編集</summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup is taken even when the tracker name matches no branch below.
            this.Backup();

            double offLen, len;
            Point ofs, mvOfs;
            double orgDepth;

            // Only the names created by CreateTrackers change the length. The other names here
            // resize the cross-section.
            if (arg.Name == "LeftPoint" || arg.Name == "RightPoint")
            {
                if (arg.basePointIsCenter == true)
                {
                    //中心基準：両側へ伸縮

                    offLen = arg.Value * 2;
                    // When the centre is the base, a drag of Value extends both ends, so the
                    // length grows by twice Value. For example, Depth 3000 and Value 100 give
                    // 3200.
                    len = (this.Depth + offLen);
                    this.primitive.Depth = len;
                    // The raw depth is set first so the overhang can be measured at the new
                    // length. A negative overhang is then added back. For example, 3200 with -20
                    // becomes 3220 before the Depth property rounds and corrects it.
                    double ccs = this.GetMinSteelLength();
                    if (ccs < 0 ) {  len = (len - ccs); }
                    this.Depth = len;
                }
                else
                {
                    //片側基準：片側へ伸縮

                    orgDepth = this.Depth;

                    // The length changes by Value once, and the overhang is corrected the same way
                    // as in the centre-based case.
                    double offLength = arg.Value;
                    len = (this.Depth + offLength);
                    this.primitive.Depth = len;
                    // The overhang is measured after the raw primitive depth has been set to the
                    // tentative length.
                    double cc = this.GetMinSteelLength();
                    if (cc < 0) { len = (len - cc); }

                    if (arg.Name == "RightPoint")
                    {
                        // When the right end moves, the base point shifts toward positive Vector
                        // by half the length change, which keeps the left end fixed. For example,
                        // 3000 to 3200 moves it by 100.
                        mvOfs = this.Vector * ((orgDepth - len) * 0.5);
                        ofs = (this.BasePoint - mvOfs);
                        this.BasePoint = ofs;
                    }
                    else
                    {
                        // When the left end moves, the base point shifts toward negative Vector by
                        // half the change, which keeps the right end fixed.
                        mvOfs = this.Vector * (orgDepth - len) * 0.5;
                        ofs = (this.BasePoint + mvOfs);
                        this.BasePoint = ofs;
                    }
                    // The final length is written through Depth last, after the base point, so the
                    // rounding and box correction act on the recentred member.
                    this.Depth = len;
                }
            }
            else
            {
                if (arg.Name == "TopPointOfLower")
                {
                    // The lower top point changes HeightA by the dragged amount, through
                    // GetAboveMinimumValue. The result is then kept at no less than twice the
                    // thickness.
                    double offHeightA = arg.Value;
                    this.HeightA = Calc.GetAboveMinimumValue(false, this.HeightA, offHeightA);
                    double minValueOnSizeStd = this.Thickness * 2;
                    if (this.HeightA < minValueOnSizeStd) {  this.HeightA = this.Thickness * 2; }
                }
                else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower")
                {
                    // Either flange bottom point changes HeightB in the same way. HeightB is then
                    // kept at no less than the thickness.
                    double offHeightB = arg.Value;
                    this.HeightB = Calc.GetAboveMinimumValue(false, this.HeightB, offHeightB);
                    if (this.HeightB < this.Thickness) { this.HeightB = this.Thickness; }
                }
            }
        }

        #endregion

        #region ルートインフォ

        /// <summary>ルート情報の高さ及び配管長の基準点取得</summary>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter) { return (this.StartPoint + this.EndPoint) * 0.5; }
        #endregion

        #region 枠組
        /// <summary>枠組足場用</summary>
        public virtual Point GetFrameRouteVector() { return this.Vector; }
        /// <summary>
        /// The frame route takes its axes straight from the entity Normal and Vector.
        /// </summary>
        public virtual Point GetFrameRouteNormal() { return this.Normal; }

        /// <summary>
        /// The frame route shape is HeightB wide and HeightA high.
        /// </summary>
        public virtual double GetFrameShapeWidth() { return this.HeightB; }
        public virtual double GetFrameShapeHeight() { return this.HeightA; }
        //ルート情報文字の配置
        public virtual Alignment GetFrameRouteInfomationTextAlignment()
        {
            // Route information text is aligned to the bottom.
            return Alignment.Bottom;//中下
        }
        #endregion

        #region ストレッチ
        /// <summary>ストレッチ</summary>
        public virtual void Stretch(StretchArg arg)
        {
            // This method calls Backup nowhere itself. The BasePoint and Depth setters take it
            // when they actually change something.
            double newLength, standardLength;
            Point mvOfs;
            bool cv = false;
            // Nothing happens unless the selection range says one end is being stretched. cv
            // reports which end it is.
            if (arg.SelectRange.StretchDirection(this.StartPoint, this.EndPoint, ref cv))
            {
                // EndPoint minus StartPoint is Vector times Depth. The unit direction is therefore
                // Vector, and nvOfs is the drag measured along the member.
                Point ed = this.EndPoint - this.StartPoint;
                Point pc = ed.UnitVector();
                double nvOfs = arg.MoveVector.ComponentsOfVector(pc);
                // When cv is true, a drag against Vector lengthens the member. For example, Depth
                // 3000 and nvOfs -200 give 3200.
                if (cv == true){ newLength = this.Depth + -nvOfs; } else { newLength = this.Depth + nvOfs; }
                // The new length is kept at no less than Depth minus the minimum overhang, so the
                // cut-end projections are not stretched out of range.
                standardLength = this.GetEdgeLength();
                if (newLength < standardLength) { newLength = standardLength; }
                // A result below 0.01 deletes the entity instead of leaving a member with
                // near-zero length.
                if (newLength < 0.01)
                {
                    //短くなりすぎた場合は削除
                    this.Delete();
                }
                else
                {
                    // The base point moves by half the change toward the moving end. For example,
                    // 3000 to 3200 with cv false moves it 100 along Vector, so the start stays
                    // put.
                    Point os = this.Vector * ((this.Depth - newLength) * 0.5);
                    if (cv == true) { mvOfs = os; } else { mvOfs = -os; }
                    this.BasePoint = this.BasePoint + mvOfs;
                    this.Depth = newLength;
                }
            }
        }
        #endregion

        #region 同一判定
        /// <summary>物体同一判定</summary>
        public override bool IsNearShape(Entity entity)
        {
            // Only another stud of the same type can match; any other entity returns false.
            LightGaugeSteelOfStudType line = entity as LightGaugeSteelOfStudType;
            if (line == null) { return false; }

            //外部参照物なら外部参照の基準点だけ移動して比較する
            SteelOfLipType mp;SteelOfLipType op;
            mp = this.primitive;
            op = line.primitive;
            // An external entity's primitive is cloned before it is moved by its external base
            // point. The comparison then happens in one space without disturbing the stored
            // geometry.
            if (this.IsExternal)
            {
                mp=(SteelOfLipType)(mp.Clone());
                Point extBasePoint = this.ExternalBasePoint;
                mp.Move(extBasePoint);
            }
            if (entity.IsExternal)
            {
                op=(SteelOfLipType)(op.Clone());
                Point extBasePoint = ((DbEntity)entity).ExternalBasePoint;
                op.Move(extBasePoint);
            }

            // The shapes match when the primitives agree within 0.001.
            if (mp.IsNear(op, 0.001) == false)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
