/*
 * Describes a wall. It stores placement, size, bevel, arc, cut-angle, pen, hatch, paint, opening
 * and fire-proof data, and derives the corner points of the wall's lower and upper outlines from
 * them. The property setters compare the new value with the stored one and call Backup only when
 * the two differ, then store it. The hatch setters also keep style and pitch consistent through
 * the application's hatch style table. Lower points are built from BasePoint with Vector, YVector,
 * breadth, thickness, cut angles and the arc offset. Each upper point moves the matching lower
 * point along Normal by Depth, with an extra shift when the wall is sloped. The get_ methods pass
 * their isIfcExport flag to the cut tests, and the properties of the same name call them with
 * false.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 壁クラスです。
    /// </summary>
    [Serializable]
    public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse,
        ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle,
        IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
    {
        private WallType type;
        /// <summary>
        /// Backing value of BasePoint. Every lower outline point is an offset from it, and every
        /// upper point is an offset from a lower point, so changing it moves all derived corners
        /// together.
        /// </summary>
        private Point basePoint;
        private string baseFloorName;
        private Point vector;
        private Point normal;
        private double thicknessOfWall;
        private double breadthOfWall;
        private double depth;
        //ベベル
        //オフセット幅取得用
        private double offsetOfDepth;
        //オフセット厚さ取得用
        private double offsetOfThickness;
        //アーチ用
        //厚さ中心からのオフセット値
        private double offsetOfArc;
        ///左カット角度をベクトルとして設定
        private Point cutVector1;
        ///右カット角度をベクトルとして設定
        private Point cutVector2;
        /// <summary>
        /// Drawing attributes read and written by the overridden Paint, PenColor, PenWidth,
        /// PenPattern, HatchStyle, HatchPitch, HatchWidth and CGColor properties below.
        /// </summary>
        private PaintFlags paint;
        private short penColor;
        private short penWidth;
        private short penPattern;
        private short hatchStyle;
        /// <summary>
        /// Any value below 0.1, including the default zero, counts as no pitch of its own.
        /// HatchPitch then reports the pitch of the current hatch style instead of this field.
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// A zero here is reported as 1 by HatchWidth, and the HatchWidth setter refuses to store
        /// zero.
        /// </summary>
        private short hatchWidth;
        private uint cgColor;
        /// <summary>
        /// Created by the parameterless constructor, so a wall built that way starts with a list
        /// object rather than null.
        /// </summary>
        private OpeningList openingList;
        private FireProofStructure fireProof;
        private string wallMaterialName;
        /// <summary>
        /// 排他処理用のオブジェクトです。
        /// </summary>
        [NonSerialized]
        private System.Threading.Mutex cachePrimsMutex;
        /// <summary>
        /// プリミティブのキャッシュです。
        /// </summary>
        [NonSerialized]
        private System.Collections.Generic.Dictionary<string, PrimitiveList> cachePrims;
        /// <summary>
        /// Like the primitive cache, marked NonSerialized, so its contents are never written out
        /// with the wall.
        /// </summary>
        [NonSerialized]
        private System.Collections.Generic.Dictionary<string, bool> cacheClipped;
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public AWall() : base()
        {
            // Only this collection is created here. The other fields of this class keep their
            // defaults (null references, zero numbers) until set, and that includes the caches and
            // the mutex.
            openingList = new OpeningList();
        }

        /// <summary>
        /// オブジェクトが開始点終点で編集が可能かを示す値
        /// </summary>
        public override bool CanManualEnvelope
        {
            get
            {
                // A constant answer that depends on no field, so every wall allows editing by
                // start and end point.
                return true;
            }
        }

        /// <summary>
        /// 定義点から包絡が自動で作られるかを示す値
        /// </summary>
        public override bool CanAutoEnvelope
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 実体の名前
        /// </summary>
        public override string EntityType
        {
            get
            {
                // Constant text that is not derived from any field, so every wall instance reports
                // the same type name.
                return "Architecture.AWall.AWall";
            }
        }

        /// <summary>
        /// 実体の属性値が付いたプリミティブリストが作成できるかを示す値（影付け出力で利用）
        /// </summary>
        public override bool PerforatedEntityInShading
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// エンティティの細かい情報
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string str;
                PropertyInfo propertyInfo;
                // Builds the hint from the display texts of two properties, the bottom height and
                // the base floor name. Both are looked up by key in Application.PropertyInfos and
                // formatted by the base class's GetPropertyText, not read from the fields
                // directly.
                string str1 = "Route.BottomHeight";
                propertyInfo = Application.PropertyInfos[str1];
                str = base.GetPropertyText(propertyInfo);
                string str2 = "Route.BaseFloorName";
                PropertyInfo propertyInfo1 = Application.PropertyInfos[str2];
                string str3 = base.GetPropertyText(propertyInfo1);
                string str4 = "mm";
                string empty = string.Empty;
                // The millimetre unit is removed so the height text can be parsed as a number. For
                // example, "300mm" becomes "300".
                string str5 = str.Replace(str4, empty);
                // A sign must separate floor name and height. Non-negative heights get an explicit
                // plus: floor "1F" with "300mm" gives "1F+300", and zero gives "1F+0". A negative
                // height such as "-150mm" gives "1F-150", because the minus is already part of the
                // text.
                if (StringConvert.ToDouble(str5) >= 0)
                {
                    str3 = string.Concat(str3, "+", str5);
                }
                else
                {
                    str3 = string.Concat(str3, str5);
                }
                // GC.KeepAlive keeps this wall reachable until the property has finished its work.
                // Many getters and setters in this class end with the same call.
                GC.KeepAlive(this);
                return str3;
            }
        }

        public override short PenColor
        {
            get
            {
                return this.penColor;
            }
            set
            {
                // Backup runs only when the value really changes, so assigning the current color
                // records nothing. Every setter in this class keeps the same order: compare, then
                // Backup, then store.
                if (this.penColor != value)
                {
                    this.Backup();
                    this.penColor = value;
                }
            }
        }

        public override short PenWidth
        {
            get
            {
                return this.penWidth;
            }
            set
            {
                if (this.penWidth != value)
                {
                    this.Backup();
                    this.penWidth = value;
                }
            }
        }

        public override short PenPattern
        {
            get
            {
                return this.penPattern;
            }
            set
            {
                if (this.penPattern != value)
                {
                    this.Backup();
                    this.penPattern = value;
                }
            }
        }

        public override short HatchStyle
        {
            get
            {
                return this.hatchStyle;
            }
            set
            {
                if (this.hatchStyle != value)
                {
                    // Choosing a style also resets the stored pitch to that style's own pitch from
                    // the table, so any custom pitch set earlier is discarded.
                    this.Backup();
                    this.hatchStyle = value;
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);
                    GC.KeepAlive(this);
                }
                else
                {
                    return;
                }
            }
        }

        public override short HatchStyleType
        {
            get
            {
                short styleType;
                short styleId = this.hatchStyle;
                // The type is not stored. It is looked up from the current style ID on every read,
                // so it always follows the latest hatchStyle.
                styleType = Application.HatchStyles.GetHatchStyleType(styleId);
                GC.KeepAlive(this);
                return styleType;
            }
            set
            {
                // Setting a type picks the style ID of that type whose pitch is nearest to the
                // current effective pitch. That pitch falls back to the style's pitch when none is
                // stored. If this resolves to the style already in use, nothing is backed up or
                // changed.
                short nearID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.hatchStyle != nearID)
                {
                    this.Backup();
                    this.hatchStyle = nearID;
                    // Only a positive ID with no pitch of its own (below 0.1) receives the new
                    // style's default pitch. An explicit pitch is kept, and an ID of zero or less
                    // leaves the pitch unset.
                    if (nearID > 0 && this.hatchPitch < (float)0.1)
                    {
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch(nearID);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public override float HatchPitch
        {
            get
            {
                float single = this.hatchPitch;
                // A stored pitch below 0.1 means the style's pitch is used. With a stored 0 and a
                // style whose table pitch is 2.5, this returns 2.5 while the field stays 0.
                if (single < (float)0.1)
                {
                    short hatchStyle = this.hatchStyle;
                    single = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return single;
            }
            set
            {
                // Both values are compared as double. A value below 0.1 is ignored entirely, so
                // this setter cannot clear the pitch back to the style default.
                if ((double)this.hatchPitch != (double)value && !(value < (float)0.1))
                {
                    this.Backup();
                    this.hatchPitch = value;
                    // After the pitch changes, the style is re-chosen to the nearest ID for the
                    // new pitch. The HatchStyleType property is read here, so the style type used is
                    // the one of the style stored at this point.
                    this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
                else
                {
                    return;
                }
            }
        }

        public override short HatchWidth
        {
            get
            {
                short storedWidth = this.hatchWidth;
                int shownWidth;
                // A stored zero is reported as width 1, so callers never see zero. A wall whose
                // field was never set therefore reports width 1.
                if (storedWidth == 0)
                {
                    shownWidth = 1;
                }
                else
                {
                    shownWidth = storedWidth;
                }
                return (short)shownWidth;
            }
            set
            {
                // Zero is rejected together with the current value, so the field holds either its
                // default or a nonzero width.
                if (this.hatchWidth != value && value != 0)
                {
                    this.Backup();
                    this.hatchWidth = value;
                }
            }
        }

        /// <summary>
        /// 塗両方法を示す値の取得、設定を行います。
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                return this.paint;
            }
            set
            {
                if (this.paint != value)
                {
                    this.Backup();
                    this.paint = value;
                }
            }
        }

        public override uint CGColor
        {
            get
            {
                return this.cgColor;
            }
            set
            {
                if (this.cgColor != value)
                {
                    this.Backup();
                    this.cgColor = value;
                }
            }
        }

        /// <summary>
        /// 始点座標値の取得、設定を行います。
        /// 基準座標値
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return this.basePoint;
            }
            set
            {
                // Uses the Point equality operator. An equal point leaves the wall untouched and
                // no Backup is recorded.
                if (this.basePoint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    this.basePoint = value;
                }
            }
        }

        //上段中央
        public Point CenterPointOfUpper
        {
            get
            {
                Point normal;
                double thicknessOfWall;
                Point point;
                double depth;
                double single1;
                // Arc walls and plain walls raise the lower center straight along Normal by Depth.
                // Only a sloped wall adds a sideways shift.
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        normal = this.Normal * this.Depth;
                        Point centerPointOfLower = this.CenterPointOfLower + normal;
                        GC.KeepAlive(this);
                        return centerPointOfLower;
                    }
                    else
                    {
                        // For a slope, the rise along Normal is reduced by half the absolute
                        // bevel, and the shift along YVector is OffsetOfThickness scaled by the
                        // same ratio. With Depth 3000, OffsetOfDepth 600 and OffsetOfThickness
                        // 100, the ratio is (3000 - 300) / 3000 = 0.9, so the point rises 2700 and
                        // moves 90. A Depth of zero makes the ratio non-finite.
                        double thicknessOfWall1 = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        single1 = this.Depth - thicknessOfWall1;
                        depth = single1 / this.Depth;
                        Point yVector = this.YVector * this.OffsetOfThickness * depth;
                        Point normal1 = this.Normal;
                        thicknessOfWall = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        point = normal1 * (this.Depth - thicknessOfWall);
                        Point centerPointOfLower1 = this.CenterPointOfLower + point + yVector;
                        GC.KeepAlive(this);
                        return centerPointOfLower1;
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point centerPointOfLower2 = this.CenterPointOfLower + point1;
                    GC.KeepAlive(this);
                    return centerPointOfLower2;
                }
            }
        }

        //上段左始点
        public Point LeftPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point leftPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    // Without a slope, the result is the left lower point raised by Normal times
                    // Depth whether or not the left end is cut. Any cut offset is already inside
                    // LeftPointOfLower.
                    if (!this.IsShapeSlope())
                    {
                        if (!this.IsShapeLeftCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point leftPointOfLower1 = this.LeftPointOfLower + normal;
                            GC.KeepAlive(this);
                            return leftPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point leftPointOfLower2 = this.LeftPointOfLower + point;
                            GC.KeepAlive(this);
                            return leftPointOfLower2;
                        }
                    }
                    else
                    {
                        // For a slope, the left side subtracts the signed bevel. With Depth 3000
                        // and OffsetOfDepth 600 the ratio is 2400 / 3000 = 0.8.
                        depth = this.Depth - this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        // A negative bevel keeps the left side at full height. The point rises the
                        // whole Depth and moves the whole OffsetOfThickness along YVector, without
                        // the ratio.
                        if (this.OffsetOfDepth < 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            leftPointOfLower = this.Normal * this.Depth;
                            Point leftPointOfLower3 = this.LeftPointOfLower + leftPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return leftPointOfLower3;
                        }
                        else
                        {
                            // The ratio is used on this line before the variable is reused as the
                            // rise length. With the numbers above and OffsetOfThickness 100, the
                            // point rises 2400 along Normal and moves 80 along YVector.
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth - this.OffsetOfDepth;
                            Point leftPointOfLower4 = this.LeftPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return leftPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point leftPointOfLower5 = this.LeftPointOfLower + point1;
                    GC.KeepAlive(this);
                    return leftPointOfLower5;
                }
            }
        }

        //上段右始点
        public Point RightPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point rightPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        if (!this.IsShapeRightCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point rightPointOfLower1 = this.RightPointOfLower + normal;
                            GC.KeepAlive(this);
                            return rightPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point rightPointOfLower2 = this.RightPointOfLower + point;
                            GC.KeepAlive(this);
                            return rightPointOfLower2;
                        }
                    }
                    else
                    {
                        // Mirror of the left side with the bevel sign reversed, using Depth plus
                        // OffsetOfDepth. OffsetOfDepth -600 with Depth 3000 gives 0.8 here, while
                        // a positive bevel keeps the right side at full height.
                        depth = this.Depth + this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        if (this.OffsetOfDepth > 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            rightPointOfLower = this.Normal * this.Depth;
                            Point rightPointOfLower3 = this.RightPointOfLower + rightPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return rightPointOfLower3;
                        }
                        else
                        {
                            // The ratio is taken before the variable is reassigned to Depth +
                            // OffsetOfDepth, which then serves as the rise along Normal.
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth + this.OffsetOfDepth;
                            Point rightPointOfLower4 = this.RightPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return rightPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point rightPointOfLower5 = this.RightPointOfLower + point1;
                    GC.KeepAlive(this);
                    return rightPointOfLower5;
                }
            }
        }

        //上段上始点
        public Point TopPointOfUpper
        {
            get
            {
                Point normal;
                double offsetOfDepth;
                Point yVector;
                double thicknessOfWall;
                Point point;
                double single1;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        normal = this.Normal * this.Depth;
                        Point topPointOfLower = this.TopPointOfLower + normal;
                        GC.KeepAlive(this);
                        return topPointOfLower;
                    }
                    else
                    {
                        // Same half-bevel rule as CenterPointOfUpper, applied to the top lower
                        // point. Top, bottom and center of the upper outline therefore get the
                        // same rise and the same shift when the wall is sloped.
                        double offsetOfDepth1 = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        single1 = this.Depth - offsetOfDepth1;
                        offsetOfDepth = single1 / this.Depth;
                        yVector = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                        Point normal1 = this.Normal;
                        thicknessOfWall = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        point = normal1 * (this.Depth - thicknessOfWall);
                        Point topPointOfLower1 = this.TopPointOfLower + point + yVector;
                        GC.KeepAlive(this);
                        return topPointOfLower1;
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point topPointOfLower2 = this.TopPointOfLower + point1;
                    GC.KeepAlive(this);
                    return topPointOfLower2;
                }
            }
        }

        //上段下始点
        public Point BottomPointOfUpper
        {
            get
            {
                Point normal;
                double offsetOfDepth;
                Point yVector;
                double thicknessOfWall;
                Point point;
                double single1;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        normal = this.Normal * this.Depth;
                        Point bottomPointOfLower = this.BottomPointOfLower + normal;
                        GC.KeepAlive(this);
                        return bottomPointOfLower;
                    }
                    else
                    {
                        // Same half-bevel rule as CenterPointOfUpper and TopPointOfUpper, starting
                        // from the bottom lower point.
                        double offsetOfDepth1 = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        single1 = this.Depth - offsetOfDepth1;
                        offsetOfDepth = single1 / this.Depth;
                        yVector = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                        Point normal1 = this.Normal;
                        thicknessOfWall = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                        point = normal1 * (this.Depth - thicknessOfWall);
                        Point bottomPointOfLower1 = this.BottomPointOfLower + point + yVector;
                        GC.KeepAlive(this);
                        return bottomPointOfLower1;
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point bottomPointOfLower2 = this.BottomPointOfLower + point1;
                    GC.KeepAlive(this);
                    return bottomPointOfLower2;
                }
            }
        }

        //上段左上始点
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point leftTopPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        // Follows LeftPointOfUpper, starting from the left top lower corner. Any
                        // left cut is already inside LeftTopPointOfLower, so the cut and uncut
                        // branches both add Normal times Depth.
                        if (!this.IsShapeLeftCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point leftTopPointOfLower1 = this.LeftTopPointOfLower + normal;
                            GC.KeepAlive(this);
                            return leftTopPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point leftTopPointOfLower2 = this.LeftTopPointOfLower + point;
                            GC.KeepAlive(this);
                            return leftTopPointOfLower2;
                        }
                    }
                    else
                    {
                        // For a slope this uses the same Depth minus OffsetOfDepth ratio as
                        // LeftPointOfUpper, with full height and full YVector shift when the bevel
                        // is negative.
                        depth = this.Depth - this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        if (this.OffsetOfDepth < 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            leftTopPointOfLower = this.Normal * this.Depth;
                            Point leftTopPointOfLower3 = this.LeftTopPointOfLower + leftTopPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return leftTopPointOfLower3;
                        }
                        else
                        {
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth - this.OffsetOfDepth;
                            Point leftTopPointOfLower4 = this.LeftTopPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return leftTopPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point leftTopPointOfLower5 = this.LeftTopPointOfLower + point1;
                    GC.KeepAlive(this);
                    return leftTopPointOfLower5;
                }
            }
        }

        //上段左下始点
        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point leftBottomPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        // Follows LeftPointOfUpper, starting from the left bottom lower corner,
                        // with any cut already applied there.
                        if (!this.IsShapeLeftCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point leftBottomPointOfLower1 = this.LeftBottomPointOfLower + normal;
                            GC.KeepAlive(this);
                            return leftBottomPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point leftBottomPointOfLower2 = this.LeftBottomPointOfLower + point;
                            GC.KeepAlive(this);
                            return leftBottomPointOfLower2;
                        }
                    }
                    else
                    {
                        // Same left-side slope ratio, Depth minus OffsetOfDepth over Depth. For
                        // example, 3000 and 600 give 0.8.
                        depth = this.Depth - this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        if (this.OffsetOfDepth < 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            leftBottomPointOfLower = this.Normal * this.Depth;
                            Point leftBottomPointOfLower3 = this.LeftBottomPointOfLower + leftBottomPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return leftBottomPointOfLower3;
                        }
                        else
                        {
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth - this.OffsetOfDepth;
                            Point leftBottomPointOfLower4 = this.LeftBottomPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return leftBottomPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point leftBottomPointOfLower5 = this.LeftBottomPointOfLower + point1;
                    GC.KeepAlive(this);
                    return leftBottomPointOfLower5;
                }
            }
        }

        //上段右上始点
        public Point RightTopPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point rightTopPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        // Follows RightPointOfUpper, starting from the right top lower corner,
                        // with any right cut already applied there.
                        if (!this.IsShapeRightCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point rightTopPointOfLower1 = this.RightTopPointOfLower + normal;
                            GC.KeepAlive(this);
                            return rightTopPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point rightTopPointOfLower2 = this.RightTopPointOfLower + point;
                            GC.KeepAlive(this);
                            return rightTopPointOfLower2;
                        }
                    }
                    else
                    {
                        // Same right-side slope ratio, Depth plus OffsetOfDepth over Depth. A
                        // positive bevel skips it and uses the full height.
                        depth = this.Depth + this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        if (this.OffsetOfDepth > 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            rightTopPointOfLower = this.Normal * this.Depth;
                            Point rightTopPointOfLower3 = this.RightTopPointOfLower + rightTopPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return rightTopPointOfLower3;
                        }
                        else
                        {
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth + this.OffsetOfDepth;
                            Point rightTopPointOfLower4 = this.RightTopPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return rightTopPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point rightTopPointOfLower5 = this.RightTopPointOfLower + point1;
                    GC.KeepAlive(this);
                    return rightTopPointOfLower5;
                }
            }
        }

        //上段右下始点
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point normal;
                Point point;
                Point rightBottomPointOfLower;
                double offsetOfDepth;
                double depth;
                Point yVector;
                if (!this.IsShapeArc())
                {
                    if (!this.IsShapeSlope())
                    {
                        // Follows RightPointOfUpper, starting from the right bottom lower corner.
                        if (!this.IsShapeRightCut())
                        {
                            normal = this.Normal * this.Depth;
                            Point rightBottomPointOfLower1 = this.RightBottomPointOfLower + normal;
                            GC.KeepAlive(this);
                            return rightBottomPointOfLower1;
                        }
                        else
                        {
                            point = this.Normal * this.Depth;
                            Point rightBottomPointOfLower2 = this.RightBottomPointOfLower + point;
                            GC.KeepAlive(this);
                            return rightBottomPointOfLower2;
                        }
                    }
                    else
                    {
                        // Right-side ratio again. With Depth 3000 and OffsetOfDepth -600, the
                        // point rises 2400 and moves 0.8 times OffsetOfThickness along YVector.
                        depth = this.Depth + this.OffsetOfDepth;
                        offsetOfDepth = depth / this.Depth;
                        if (this.OffsetOfDepth > 0)
                        {
                            yVector = this.YVector * this.OffsetOfThickness;
                            rightBottomPointOfLower = this.Normal * this.Depth;
                            Point rightBottomPointOfLower3 = this.RightBottomPointOfLower + rightBottomPointOfLower + yVector;
                            GC.KeepAlive(this);
                            return rightBottomPointOfLower3;
                        }
                        else
                        {
                            Point yVector1 = this.YVector * this.OffsetOfThickness * offsetOfDepth;
                            Point normal1 = this.Normal;
                            offsetOfDepth = this.Depth + this.OffsetOfDepth;
                            Point rightBottomPointOfLower4 = this.RightBottomPointOfLower + normal1 * offsetOfDepth + yVector1;
                            GC.KeepAlive(this);
                            return rightBottomPointOfLower4;
                        }
                    }
                }
                else
                {
                    Point point1 = this.Normal * this.Depth;
                    Point rightBottomPointOfLower5 = this.RightBottomPointOfLower + point1;
                    GC.KeepAlive(this);
                    return rightBottomPointOfLower5;
                }
            }
        }

        //下段の中心点
        public Point CenterPointOfLower
        {
            get
            {
                // Non-arc walls have their lower center at BasePoint. An arc moves it along
                // YVector by OffsetOfArc, which puts it exactly midway between TopPointOfLower and
                // BottomPointOfLower.
                if (!this.IsShapeArc())
                {
                    GC.KeepAlive(this);
                    return this.BasePoint;
                }
                else
                {
                    Point yVector = this.YVector * this.OffsetOfArc;
                    Point basePoint = this.BasePoint + yVector;
                    GC.KeepAlive(this);
                    return basePoint;
                }
            }
        }

        //下段の左点に対して
        public Point LeftPointOfLower
        {
            get
            {
                // Property form used by the upper points and the corner getters. It passes false
                // for isIfcExport.
                return this.get_LeftPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_LeftPointOfLower(bool isIfcExport)
        {
            Point vector;
            double thicknessOfWall;
            Point vector1;
            double cutAngle1;
            Point point;
            // Arc, slope and uncut walls all place the left point half the breadth back from
            // BasePoint along Vector. Only a left cut on a wall that is neither arc nor slope
            // shortens that distance.
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    if (!this.IsShapeLeftCut(isIfcExport))
                    {
                        vector = this.Vector * this.BreadthOfWall * 0.5;
                        Point basePoint = this.BasePoint - vector;
                        GC.KeepAlive(this);
                        return basePoint;
                    }
                    else
                    {
                        // A cut end pulls the left point inward by the cut's reach over half the
                        // thickness. CutAngle1 45 with thickness 200 gives tan 45° × 100 = 100, so
                        // with breadth 1000 the point lies 500 - 100 = 400 back from BasePoint.
                        // Abs makes a negative angle pull inward by the same amount.
                        cutAngle1 = System.Math.Tan(Angle.ToRadian(this.CutAngle1)) * this.ThicknessOfWall * 0.5;
                        point = this.Vector;
                        thicknessOfWall = this.BreadthOfWall * 0.5;
                        point = point * (thicknessOfWall - System.Math.Abs(cutAngle1));
                        Point basePoint1 = this.BasePoint - point;
                        GC.KeepAlive(this);
                        return basePoint1;
                    }
                }
                else
                {
                    vector1 = this.Vector * this.BreadthOfWall * 0.5;
                    Point basePoint2 = this.BasePoint - vector1;
                    GC.KeepAlive(this);
                    return basePoint2;
                }
            }
            else
            {
                Point item = this.Vector * this.BreadthOfWall * 0.5;
                Point basePoint3 = this.BasePoint - item;
                GC.KeepAlive(this);
                return basePoint3;
            }
        }

        //下段の右点に対して
        public Point RightPointOfLower
        {
            get
            {
                return this.get_RightPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_RightPointOfLower(bool isIfcExport)
        {
            Point vector;
            double thicknessOfWall;
            Point vector1;
            double cutAngle2;
            Point point;
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    // Mirror of get_LeftPointOfLower. The point lies forward along Vector from
                    // BasePoint, and the right cut shortens it by the reach of CutAngle2.
                    if (!this.IsShapeRightCut(isIfcExport))
                    {
                        vector = this.Vector * this.BreadthOfWall * 0.5;
                        Point basePoint = this.BasePoint + vector;
                        GC.KeepAlive(this);
                        return basePoint;
                    }
                    else
                    {
                        // Same reduction using CutAngle2. For example, -30° with thickness 200
                        // gives |tan(-30°)| × 100 ≈ 57.7 taken off the half breadth.
                        cutAngle2 = System.Math.Tan(Angle.ToRadian(this.CutAngle2)) * this.ThicknessOfWall * 0.5;
                        point = this.Vector;
                        thicknessOfWall = this.BreadthOfWall * 0.5;
                        point = point * (thicknessOfWall - System.Math.Abs(cutAngle2));
                        Point basePoint1 = this.BasePoint + point;
                        GC.KeepAlive(this);
                        return basePoint1;
                    }
                }
                else
                {
                    vector1 = this.Vector * this.BreadthOfWall * 0.5;
                    Point basePoint2 = this.BasePoint + vector1;
                    GC.KeepAlive(this);
                    return basePoint2;
                }
            }
            else
            {
                Point item = this.Vector * this.BreadthOfWall * 0.5;
                Point basePoint3 = this.BasePoint + item;
                GC.KeepAlive(this);
                return basePoint3;
            }
        }

        //下段の上点に対して
        public Point TopPointOfLower
        {
            get
            {
                return this.get_TopPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_TopPointOfLower(bool isIfcExport)
        {
            Point vector;
            Point point;
            Point point1;
            // For walls that are not arcs, every branch gives BasePoint moved half the thickness
            // along YVector.
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    if (!this.IsShapeRightCut(isIfcExport))
                    {
                        point = this.YVector;
                        double thicknessOfWall = this.ThicknessOfWall * 0.5;
                        point = point * thicknessOfWall;
                        Point basePoint = this.BasePoint + point;
                        GC.KeepAlive(this);
                        return basePoint;
                    }
                    else
                    {
                        vector = this.YVector * this.ThicknessOfWall * 0.5;
                        Point basePoint1 = this.BasePoint + vector;
                        GC.KeepAlive(this);
                        return basePoint1;
                    }
                }
                else
                {
                    point1 = this.YVector * this.ThicknessOfWall * 0.5;
                    Point basePoint2 = this.BasePoint + point1;
                    GC.KeepAlive(this);
                    return basePoint2;
                }
            }
            else
            {
                // For an arc, the top point is measured from the shifted lower center. OffsetOfArc
                // 200 and thickness 200 give BasePoint + 300·YVector.
                Point yVector = this.YVector;
                double thicknessOfWall1 = this.OffsetOfArc;
                double thicknessOfWall2 = this.ThicknessOfWall * 0.5;
                Point item = yVector * (thicknessOfWall1 + thicknessOfWall2);
                Point basePoint3 = this.BasePoint + item;
                GC.KeepAlive(this);
                return basePoint3;
            }
        }

        //下段の下点に対して
        public Point BottomPointOfLower
        {
            get
            {
                return this.get_BottomPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_BottomPointOfLower(bool isIfcExport)
        {
            Point vector;
            Point point;
            Point vector1;
            // For walls that are not arcs, every branch gives BasePoint moved half the thickness
            // against YVector.
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    if (!this.IsShapeRightCut(isIfcExport))
                    {
                        point = this.YVector;
                        double thicknessOfWall = this.ThicknessOfWall * 0.5;
                        point = point * thicknessOfWall;
                        Point basePoint = this.BasePoint - point;
                        GC.KeepAlive(this);
                        return basePoint;
                    }
                    else
                    {
                        vector = this.YVector * this.ThicknessOfWall * 0.5;
                        Point basePoint1 = this.BasePoint - vector;
                        GC.KeepAlive(this);
                        return basePoint1;
                    }
                }
                else
                {
                    vector1 = this.YVector * this.ThicknessOfWall * 0.5;
                    Point basePoint2 = this.BasePoint - vector1;
                    GC.KeepAlive(this);
                    return basePoint2;
                }
            }
            else
            {
                // Arc case: OffsetOfArc 200 and thickness 200 give BasePoint + 100·YVector, so top
                // and bottom lie half the thickness on either side of CenterPointOfLower.
                Point yVector = this.YVector;
                double thicknessOfWall1 = this.OffsetOfArc;
                double thicknessOfWall2 = this.ThicknessOfWall * 0.5;
                Point item = yVector * (thicknessOfWall1 - thicknessOfWall2);
                Point basePoint3 = this.BasePoint + item;
                GC.KeepAlive(this);
                return basePoint3;
            }
        }

        //下段の左上始点に対して
        public Point LeftTopPointOfLower
        {
            get
            {
                return this.get_LeftTopPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_LeftTopPointOfLower(bool isIfcExport)
        {
            Point vector;
            Point item = new Point();
            Point point;
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    // An uncut, straight left end takes the left lower point and adds half the
                    // thickness along YVector.
                    if (!this.IsShapeLeftCut(isIfcExport))
                    {
                        item = this.YVector * this.ThicknessOfWall * 0.5;
                        Point leftPointOfLower = this.LeftPointOfLower + item;
                        GC.KeepAlive(this);
                        return leftPointOfLower;
                    }
                    else
                    {
                        // With a left cut, the corner also slides by the cut reach, against Vector
                        // for a positive angle. CutAngle1 45, thickness 200 and breadth 1000 give
                        // BasePoint - 500·Vector + 100·YVector. Tan is not made absolute here, so
                        // a negative angle slides the corner the other way.
                        double cutAngle1 = System.Math.Tan(Angle.ToRadian(this.CutAngle1)) * this.ThicknessOfWall * 0.5;
                        Point vector1 = this.Vector * cutAngle1;
                        point = this.YVector * this.ThicknessOfWall * 0.5;
                        // get_LeftPointOfLower receives the same isIfcExport flag, so the
                        // shortened left point comes from the same cut decision as this branch.
                        Point leftTopPointOfLower = this.get_LeftPointOfLower(isIfcExport) + point - vector1;
                        GC.KeepAlive(this);
                        return leftTopPointOfLower;
                    }
                }
                else
                {
                    vector = this.YVector * this.ThicknessOfWall * 0.5;
                    Point leftPointOfLower1 = this.LeftPointOfLower + vector;
                    GC.KeepAlive(this);
                    return leftPointOfLower1;
                }
            }
            else
            {
                // The arc's circle is located from half the breadth c and OffsetOfArc s. The angle
                // π − 2·atan2(c, s) makes c / sin(angle) equal (c² + s²) / (2s), the radius.
                // Breadth 1000 and OffsetOfArc 200 give 290000 / 400 = 725. The center then lies
                // 525 behind BasePoint along YVector, which is 725 from CenterPointOfLower. An
                // OffsetOfArc of zero gives a zero sine and an infinite radius.
                double breadthOfWall = this.BreadthOfWall * 0.5;
                double single = 3.1415926535897931 - System.Math.Atan2(breadthOfWall, this.OffsetOfArc) * 2;
                double breadthOfWall1 = this.BreadthOfWall * 0.5;
                double single1 = breadthOfWall1 / System.Math.Sin(single);
                Point yVector = this.YVector * (single1 - this.OffsetOfArc);
                Point basePoint = this.BasePoint - yVector;
                // Unit direction from the circle center to the left end. Moving half the thickness
                // along it puts the corner on the radial line through that end.
                item = (this.LeftPointOfLower - basePoint).UnitVector();
                // With a negative OffsetOfArc the radius is negative and the center lies on the
                // +YVector side. The direction is reversed so the top corner stays on the +YVector
                // side, as it does for a positive offset.
                if (this.OffsetOfArc < 0)
                {
                    item = -item;
                }
                item = item * this.ThicknessOfWall * 0.5;
                Point leftPointOfLower2 = this.LeftPointOfLower + item;
                GC.KeepAlive(this);
                return leftPointOfLower2;
            }
        }

        //下段の左下始点に対して
        public Point LeftBottomPointOfLower
        {
            get
            {
                return this.get_LeftBottomPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_LeftBottomPointOfLower(bool isIfcExport)
        {
            Point vector;
            Point point;
            Point item = new Point();
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    // Mirror of the left top corner: half the thickness is subtracted along
                    // YVector.
                    if (!this.IsShapeLeftCut(isIfcExport))
                    {
                        item = this.YVector * this.ThicknessOfWall * 0.5;
                        Point leftPointOfLower = this.LeftPointOfLower - item;
                        GC.KeepAlive(this);
                        return leftPointOfLower;
                    }
                    else
                    {
                        // With a left cut, the bottom corner slides forward along Vector by the
                        // cut reach, opposite to the top corner. The 45°, thickness 200, breadth
                        // 1000 example gives BasePoint - 300·Vector - 100·YVector, which forms the
                        // slanted end.
                        double cutAngle1 = System.Math.Tan(Angle.ToRadian(this.CutAngle1)) * this.ThicknessOfWall * 0.5;
                        Point vector1 = this.Vector * cutAngle1;
                        point = this.YVector * this.ThicknessOfWall * 0.5;
                        Point leftBottomPointOfLower = this.get_LeftPointOfLower(isIfcExport) - point + vector1;
                        GC.KeepAlive(this);
                        return leftBottomPointOfLower;
                    }
                }
                else
                {
                    vector = this.YVector * this.ThicknessOfWall * 0.5;
                    Point leftPointOfLower1 = this.LeftPointOfLower - vector;
                    GC.KeepAlive(this);
                    return leftPointOfLower1;
                }
            }
            else
            {
                // Same circle center as the left top corner. The corner is taken half the
                // thickness back along the radial direction, toward the center when OffsetOfArc is
                // positive.
                double breadthOfWall = this.BreadthOfWall * 0.5;
                double single = 3.1415926535897931 - System.Math.Atan2(breadthOfWall, this.OffsetOfArc) * 2;
                double breadthOfWall1 = this.BreadthOfWall * 0.5;
                double single1 = breadthOfWall1 / System.Math.Sin(single);
                Point yVector = this.YVector * (single1 - this.OffsetOfArc);
                Point basePoint = this.BasePoint - yVector;
                item = (this.LeftPointOfLower - basePoint).UnitVector();
                if (this.OffsetOfArc < 0)
                {
                    item = -item;
                }
                item = item * this.ThicknessOfWall * 0.5;
                Point leftPointOfLower2 = this.LeftPointOfLower - item;
                GC.KeepAlive(this);
                return leftPointOfLower2;
            }
        }

        //下段の右上始点に対して
        public Point RightTopPointOfLower
        {
            get
            {
                return this.get_RightTopPointOfLower(false);
            }
        }

        //IFC出力時はisIfcExportをカット判定に渡す
        public Point get_RightTopPointOfLower(bool isIfcExport)
        {
            Point vector;
            Point item = new Point();
            Point point;
            if (!this.IsShapeArc())
            {
                if (!this.IsShapeSlope())
                {
                    // Right-hand counterpart of the left top corner, built from RightPointOfLower
                    // plus half the thickness along YVector.
                    if (!this.IsShapeRightCut(isIfcExport))
                    {
                        item = this.YVector * this.ThicknessOfWall * 0.5;
                        Point rightPointOfLower = this.RightPointOfLower + item;
                        GC.KeepAlive(this);
                        return rightPointOfLower;
                    }
                    else
                    {
                        // With a right cut, the corner slides against Vector by tan(CutAngle2)
                        // times half the thickness. For 45°, thickness 200 and breadth 1000 that
                        // gives BasePoint + 300·Vector + 100·YVector.
                        double cutAngle2 = System.Math.Tan(Angle.ToRadian(this.CutAngle2)) * this.ThicknessOfWall * 0.5;
                        Point vector1 = this.Vector * cutAngle2;
                        point = this.YVector * this.ThicknessOfWall * 0.5;
                        Point rightTopPointOfLower = this.get_RightPointOfLower(isIfcExport) + point - vector1;
                        GC.KeepAlive(this);
                        return rightTopPointOfLower;
                    }
                }
                else
                {
                    vector = this.YVector * this.ThicknessOfWall * 0.5;
                    Point rightPointOfLower1 = this.RightPointOfLower + vector;
                    GC.KeepAlive(this);
                    return rightPointOfLower1;
                }
            }
            else
            {
                // Same circle center as the left corners; OffsetOfArc 200 and breadth 1000 again
                // give radius 725. The direction runs from that center to the right end, and a
                // negative OffsetOfArc reverses it as on the left.
                double breadthOfWall = this.BreadthOfWall * 0.5;
                double single = 3.1415926535897931 - System.Math.Atan2(breadthOfWall, this.OffsetOfArc) * 2;
                double breadthOfWall1 = this.BreadthOfWall * 0.5;
                double single1 = breadthOfWall1 / System.Math.Sin(single);
                Point yVector = this.YVector * (single1 - this.OffsetOfArc);
                Point basePoint = this.BasePoint - yVector;
                item = (this.RightPointOfLower - basePoint).UnitVector();
                if (this.OffsetOfArc < 0)
                {
                    item = -item;
                }
                item = item * this.ThicknessOfWall * 0.5;
                Point rightPointOfLower2 = this.RightPointOfLower + item;
                GC.KeepAlive(this);
                return rightPointOfLower2;
            }
        }
    }
}
