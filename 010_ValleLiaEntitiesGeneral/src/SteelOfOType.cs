/*
 * Wraps a ValleLia.Primitives.SteelOfOType primitive as a document entity for a rectangular hollow
 * steel section with optional angled end cuts. Geometry and display properties are forwarded to
 * the primitive, and the entity adds its own unit weight and base floor name. Property setters
 * call base.Backup() before writing, and the size setters refresh UnitWeight from the O-type size
 * table. The entity's Vector, Normal and YVector are the primitive's axes permuted and negated,
 * and its right and left ends are stored in the primitive's Lower and Upper cut fields. Drawing,
 * hidden-line and export output go through GetPrimitives, which trims the section against the
 * viewport along an axis line. String-keyed GetParameter/SetParameter and the tracker callbacks
 * (ModifyOnAxis, ModifyAngle, MeasureMove, Stretch) resize the section while keeping the opposite
 * end or face in place.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {
    /// <summary>記号付きO型鋼</summary>
    [Serializable()]
    public partial class SteelOfOType : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
                                IMeasure, IModifyOnAxis, IModifyAngle, IDeleteRange, IRoute, IRouteInfomation,
                                IFrameRoute, IBaseFloorName, IStretch, IConvertibleSteel {

        /// <summary>端部カットの種類</summary>
        public enum CutTypeFlag {
            /// <summary>カットしない</summary>
            None = 0,
            /// <summary>下部カット</summary>
            Bottom = 1,
            /// <summary>上部カット</summary>
            Top = 2,
            /// <summary>Upper側カット</summary>
            Upper = 3,
            /// <summary>Lower側カット</summary>
            Lower = 4,
            /// <summary>留め切り (SteelCreate の角の切断コード 1 から 4)</summary>
            Left, TopCornerRound, Plumb, Level
        }

        /// <summary>プリミティブ</summary>
        private ValleLia.Primitives.SteelOfOType primitive = null;
        /// <summary>単価</summary>
        private double unitWeight = 0d;
        /// <summary>基準階名</summary>
        private string baseFloorName;

        /// <summary>項目名プレフックス</summary>
        private const string ItemNamePrefix = "□ ";

        /// <summary>コンストラクタ</summary>
        public SteelOfOType() {
            // The primitive is created here, and it holds every geometric and display value except
            // unit weight and floor name. Copy and Read fill this instance rather than replacing
            // it, so the properties below can dereference it directly.
            primitive = new ValleLia.Primitives.SteelOfOType();
        }
        #region 生成以外のプロパティ
        /// <summary>法線ベクトルのプロパティ</summary>
        /// <returns>記号付きO型鋼の法線ベクトル</returns>
        public Math.Point Normal {
            // The entity's normal is the primitive's YVector. The three entity axes are a
            // relabelling of the primitive's, so code that works on the primitive directly must
            // translate between the two sets.
            get {
                return this.primitive.YVector;
            }
        }

        /// <summary>配置方向ベクトルのプロパティ</summary>
        /// <returns>記号付きO型鋼の配置方向ベクトル</returns>
        public Math.Point Vector {
            // The placement direction is the negated primitive Normal. For example, a primitive
            // Normal of (0,0,-1) reads here as a Vector of (0,0,1).
            get {
                return -this.primitive.Normal;
            }
            set {
                // The comparison comes before the backup, so assigning the current direction
                // records no undo step.
                if (this.Vector == value) {
                    return;
                }
                base.Backup();

                // The value is negated again on the way in so that reading Vector back returns
                // exactly what was assigned.
                Math.Point v = -value;
                this.primitive.Normal = v;
            }
        }

        /// <summary>Y軸ベクトルのプロパティ</summary>
        /// <returns>記号付きO型鋼のY軸ベクトル</returns>
        public Math.Point YVector {
            get {
                // The entity's Y axis is the negated primitive Vector. The setter negates on the
                // way in, so a round trip through YVector is exact.
                return -this.primitive.Vector;
            }
            set {
                if (this.YVector == value) {
                    return;
                }
                base.Backup();

                Math.Point v = -value;
                this.primitive.Vector = v;
            }
        }

        /// <summary>線色のプロパティ</summary>
        /// <returns>記号付きO型鋼の線色</returns>
        public override short PenColor {
            get {
                return this.primitive.PenColor;
            }
            set {
                // The change check keeps an assignment of the same value from creating an undo
                // entry. PenWidth, PenPattern, Paint, CGColor and HaveBrokenLine below follow the
                // same compare, back up and store pattern.
                if (this.primitive.PenColor != value) {
                    base.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>線幅のプロパティ</summary>
        /// <returns>記号付きO型鋼の線幅</returns>
        public override short PenWidth {
            get {
                return this.primitive.PenWidth;
            }
            set {
                if (this.primitive.PenWidth != value) {
                    base.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }

        /// <summary>線種のプロパティ</summary>
        /// <returns>記号付きO型鋼の線種</returns>
        public override short PenPattern {
            get {
                return this.primitive.PenPattern;
            }
            set {
                if (this.primitive.PenPattern != value) {
                    base.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>ハッチングスタイルのプロパティ</summary>
        /// <returns>記号付きO型鋼のハッチングスタイル</returns>
        public override short HatchStyle {
            get {
                return this.primitive.HatchStyle;
            }
            set {
                if (this.primitive.HatchStyle != value) {
                    base.Backup();
                    // The pitch is overwritten right after the style. Any pitch set earlier
                    // through HatchPitch is therefore replaced by the table pitch of the new
                    // style.
                    this.primitive.HatchStyle = value;
                    //ﾊｯﾁﾝｸﾞを反映させる為、ﾌﾟﾛﾊﾟﾃｨを設定
                    this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                }
            }
        }
        /// <summary>ハッチングスタイルタイプのプロパティ</summary>
        /// <returns>記号付きO型鋼のハッチングスタイルタイプ</returns>
        public override short HatchStyleType {
            get {
                // The type is not stored. It is derived from the current style ID through the
                // application hatch style table on every read.
                return ValleLia.Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
            }
            set {
                // A type alone does not name a style. GetNearID picks the style ID of that type
                // that lies closest to the current effective pitch, and that pitch itself falls
                // back to the table pitch. The equality check below therefore compares style IDs,
                // not types.
                short nextHatchStyleType = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle != nextHatchStyleType) {
                    base.Backup();
                    this.primitive.HatchStyle = nextHatchStyleType;
                    ValleLia.Primitives.SteelOfOType checkEntity = this.primitive;
                    short hatchStyle = checkEntity.HatchStyle;

                    // A style ID above zero with a stored pitch under 0.1 counts as having no
                    // pitch yet, so the table pitch for the new style is written. A pitch that is
                    // already set is kept.
                    if ((hatchStyle > 0) && (checkEntity.HatchPitch < 0.1f)) {
                        float hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                        this.primitive.HatchPitch = hatchPitch;
                    }
                }
            }
        }

        /// <summary>ハッチングピッチのプロパティ</summary>
        /// <returns>記号付きO型鋼のハッチングピッチ</returns>
        public override float HatchPitch {
            get {
                ValleLia.Primitives.SteelOfOType checkEntity = this.primitive;
                float hatchPitch = checkEntity.HatchPitch;
                // A stored pitch below 0.1 is treated as unset. Only the returned value is
                // replaced by the table pitch for the current style; the primitive is not
                // modified.
                if (hatchPitch < 0.1f) {
                    short hatchStyle = checkEntity.HatchStyle;
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                return hatchPitch;
            }
            set {
                // Values below 0.1 are ignored because the getter would read them as unset. After
                // storing the pitch, the style is re-picked with GetNearID from the current type
                // and the new pitch. The style ID can therefore change as a side effect of setting
                // only the pitch.
                if (((float)this.primitive.HatchPitch != (float)value) && (value >= 0.1f)) {
                    base.Backup();
                    this.primitive.HatchPitch = value;
                    this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                }
            }
        }

        /// <summary>ハッチングの線幅</summary>
        /// <returns>記号付きO型鋼のハッチングの線幅</returns>
        public override short HatchWidth {
            get {
                short hatchWidth = this.primitive.HatchWidth;
                // A stored width of zero reads as 1. Because the setter refuses zero as well, this
                // getter never returns a zero hatch width.
                return (short)((hatchWidth == 0) ? 1 : hatchWidth);
            }
            set {
                if ((this.primitive.HatchWidth != value) && (value != 0)) {
                    base.Backup();
                    this.primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>描画オプションプロパティ</summary>
        /// <returns>記号付きO型鋼の描画オプション</returns>
        public override PaintFlags Paint {
            get {
                return this.primitive.Paint;
            }
            set {
                if (this.primitive.Paint == value) {
                    return;
                }
                base.Backup();

                this.primitive.Paint = value;
            }
        }

        /// <summary>色のプロパティ</summary>
        /// <returns>記号付きO型鋼の色</returns>
        public override uint CGColor {
            get {
                return this.primitive.CGColor;
            }
            set {
                if (this.primitive.CGColor != value) {
                    base.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }

        /// <summary>長さのプロパティ</summary>
        /// <returns>記号付きO型鋼の長さ</returns>
        public double Depth {
            get {
                return this.primitive.Depth;
            }
            set {
                // The value is rounded with Calc.RoundEntity before the comparison. A value that
                // rounds to the current depth is a no-op and takes no backup. Weight is computed
                // from Depth on demand, so it follows without any extra work here.
                value = Calc.RoundEntity(value);
                if (this.primitive.Depth != value) {
                    base.Backup();
                    this.primitive.Depth = value;
                }
            }
        }

        /// <summary>T寸法のプロパティ</summary>
        /// <returns>記号付きO型鋼のT寸法</returns>
        public double Thickness {
            get {
                return this.primitive.Thickness;
            }
            set {
                value = Calc.RoundEntity(value);
                if (this.primitive.Thickness != value) {
                    base.Backup();
                    // The unit weight is looked up with the new thickness and the current A and B
                    // before the primitive is updated. The lookup is skipped while the current
                    // thickness is still zero, so a first assignment leaves UnitWeight as it is.
                    // GetUnitWeight returns 0 when no table row matches all three sizes exactly.
                    if (this.Thickness != 0d) {
                        this.UnitWeight = SteelOfOType.GetUnitWeight(this.SizeA, this.SizeB, value);
                    }
                    this.primitive.Thickness = value;
                }
            }
        }

        /// <summary>A寸法のプロパティ</summary>
        /// <returns>記号付きO型鋼のA寸法</returns>
        public double SizeA {
            get {
                return this.primitive.SizeA;
            }
            set {
                value = Calc.RoundEntity(value);
                if (this.SizeA != value) {
                    base.Backup();
                    // This follows the same pattern as Thickness: rounding, a change check, then a
                    // table lookup with the new A unless the current A is zero. For example,
                    // changing A from 100 to 125 with B 50 and t 3.2 sets UnitWeight to the Kg of
                    // the row H=125, B=50, T1=3.2, or to 0 if no such row exists.
                    if (this.SizeA != 0d) {
                        this.UnitWeight = SteelOfOType.GetUnitWeight(value, this.SizeB, this.Thickness);
                    }
                    this.primitive.SizeA = value;
                }
            }
        }

        /// <summary>SizeB寸法のプロパティ</summary>
        /// <returns>記号付きO型鋼のSizeB寸法</returns>
        public double SizeB {
            get {
                return this.primitive.SizeB;
            }
            set {
                value = Calc.RoundEntity(value);
                if (this.primitive.SizeB != value) {
                    base.Backup();
                    // The lookup uses the new B. In GetUnitWeight, SizeB is compared with the
                    // table's B column and SizeA with its H column.
                    if (this.SizeB != 0d) {
                        this.UnitWeight = SteelOfOType.GetUnitWeight(this.SizeA, value, this.Thickness);
                    }
                    this.primitive.SizeB = value;
                }
            }
        }

        /// <summary>単価のプロパティ</summary>
        /// <returns>記号付きO型鋼の単価</returns>
        public double UnitWeight {
            get {
                return this.unitWeight;
            }
            set {
                // Unlike the other setters there is no change check. Every assignment, including
                // the ones made by the size setters, records a backup.
                base.Backup();
                this.unitWeight = value;
            }
        }

        /// <summary>重量</summary>
        public double Weight {
            get {
                // The weight is depth times unit weight, divided by 1000. With Depth 6000 and
                // UnitWeight 9.5 this gives 57. Nothing is cached, so the result follows any
                // change to either value.
                return this.Depth * this.UnitWeight / 1000d;
            }
        }

        /// <summary>間隔のプロパティ</summary>
        /// <returns>記号付きO型鋼の間隔</returns>
        public double Interval {
            // The height is measured in two ways depending on orientation. When Vector lies within
            // tolerance of +Z or -Z (an angle near 0 or 180 degrees), the base point's Z is
            // converted to a height from the base floor. Any other direction returns the height of
            // the topmost corner through IntervalFromTop.
            get {
                // Z軸が配置方向
                if (!(Calc.IsNearZero(Math.Point.Angle(this.Vector, Math.Point.ZVector)) || Calc.IsNearValue(Math.Point.Angle(this.Vector, Math.Point.ZVector), 180.0))) {
                    return this.IntervalFromTop;
                }
                // For a member placed along Z, the reported height is that of BasePoint, above the
                // floor named by BaseFloorName.
                return this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
            }
            set {
                // This mirrors the getter. For a member along Z, BasePoint.Z moves by the
                // difference between the requested and the current height: setting 3000 while
                // Interval reads 2800 raises Z by 200. Any other orientation delegates to
                // IntervalFromTop, which moves the member so that its top corner reaches the
                // requested height.
                base.Backup();
                // Z軸が配置方向
                if (Calc.IsNearZero(Math.Point.Angle(this.Vector, Math.Point.ZVector)) || Calc.IsNearValue(Math.Point.Angle(this.Vector, Math.Point.ZVector), 180.0)) {
                    ValleLia.Primitives.SteelOfOType checkEntity = this.primitive;
                    double offset = (double)value - this.Interval;
                    this.primitive.BasePoint.Z = checkEntity.BasePoint.Z + offset;
                }
                else {
                    this.IntervalFromTop = value;
                }
            }
        }

        /// <summary>階高から上部までの間隔のプロパティ</summary>
        /// <returns>記号付きO型鋼の階高から上部までの間隔</returns>
        public double IntervalFromTop {
            // Scans the eight corners from PointArray for the largest Z and reports it as a height
            // from the base floor. The result therefore follows the actual top of a tilted or
            // rotated section rather than BasePoint.
            get {
                PointArray array = this.PointArray;
                Math.Point point = array[0];
                for (int i = 1; i < 8; i++) {
                    Math.Point point2 = array[i];
                    if (point.Z < point2.Z) {
                        point = array[i];
                    }
                }
                return this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
            }
            set {
                value = Calc.RoundEntity(value);
                base.Backup();
                ValleLia.Primitives.SteelOfOType checkEntity = this.primitive;
                // Only Z changes: the whole member shifts vertically by the difference between the
                // rounded request and the current top height. For example, a top at 2500 and a
                // request of 2700 give an offset of 200, which is added to BasePoint.Z. Because
                // the offset is measured on the top corner itself, this works for any orientation.
                double offset = (double)value - this.IntervalFromTop;
                this.primitive.BasePoint.Z = checkEntity.BasePoint.Z + offset;
            }
        }

        /// <summary>階高から下部までの間隔のプロパティ</summary>
        /// <returns>記号付きO型鋼の階高から下部までの間隔</returns>
        public double IntervalFromBottom {
            // This is the same scan as IntervalFromTop but keeps the smallest Z. It gives the
            // height of the lowest corner, and its setter shifts BasePoint.Z by the difference in
            // the same way.
            get {
                PointArray array = this.PointArray;
                Math.Point point = array[0];
                for (int i = 1; i < 8; i++) {
                    Math.Point point2 = array[i];
                    if (point.Z > point2.Z) {
                        point = array[i];
                    }
                }
                return this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
            }
            set {
                value = Calc.RoundEntity(value);
                base.Backup();
                ValleLia.Primitives.SteelOfOType checkEntity = this.primitive;
                double offset = (double)value - this.IntervalFromBottom;
                this.primitive.BasePoint.Z = checkEntity.BasePoint.Z + offset;
            }
        }

        /// <summary>基準階名のプロパティ</summary>
        /// <returns>記号付きO型鋼の基準階名</returns>
        public virtual string BaseFloorName {
            get {
                // When no name is stored, the floor is looked up from BasePoint.Z through
                // FloorHeightSetting on every read. The result is returned but not stored, so a
                // derived floor follows the member when it moves.
                string name = this.baseFloorName;
                if (string.IsNullOrEmpty(name)) {
                    double offset = 0d;
                    this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref name, ref offset);
                }
                return name;
            }
            set {
                // Storing a name fixes the floor. Assigning null or an empty string sends the
                // entity back to the derived floor on the next read.
                if (this.baseFloorName == value) {
                    return;
                }
                base.Backup();

                this.baseFloorName = value;
            }
        }
        /// <summary>鋼材規格名のプロパティ</summary>
        /// <returns>記号付きO型鋼の鋼材規格名</returns>
        public string SteelSize {
            get {
                // The size text is produced by SteelSizeTable.Item.ToString from H=SizeA, B=SizeB,
                // T1=Thickness and Kg=UnitWeight. The setter reads the same format back with
                // Item.Parse.
                ValleLia.Tools.SteelSizeTable.Item item = new ValleLia.Tools.SteelSizeTable.Item();
                item.H = this.SizeA;
                item.B = this.SizeB;
                item.T1 = this.Thickness;
                item.Kg = this.UnitWeight;
                return item.ToString();
            }
            set {
                // The sizes are assigned first and UnitWeight last. Each size setter may overwrite
                // UnitWeight with a table lookup, so writing Kg at the end keeps the weight that
                // came in the string. Each assignment takes its own backup.
                ValleLia.Tools.SteelSizeTable.Item item = ValleLia.Tools.SteelSizeTable.Item.Parse(value);
                this.SizeA = item.H;
                this.SizeB = item.B;
                this.Thickness = item.T1;
                this.UnitWeight = item.Kg;
            }
        }

        /// <summary>右側端部の切り方のプロパティ</summary>
        /// <value>カットの種類</value>
        public SteelOfOType.CutTypeFlag CutTypeRight {
            get {
                // The right end is stored in the primitive's Lower cut fields. The primitive's
                // enum value is cast to this class's enum by its numeric value.
                return (SteelOfOType.CutTypeFlag)this.primitive.CutTypeOfLower;
            }
            set {
                // Returns early when the value is unchanged, so no backup is taken.
                if (this.CutTypeRight == value) {
                    return;
                }
                // Values after Lower (Left through Level, numbered 5 to 8 by implicit enum
                // numbering) reach the last branch. They are stored as one of the four side cuts:
                // Left as Top, Plumb as Bottom, Level as Upper, and TopCornerRound as Lower. The
                // angle is left unchanged for every value except None.
                base.Backup();

                // Choosing None also clears the angle, so a later side cut starts from 0 degrees.
                // The other cut types keep the current angle.
                if (value == CutTypeFlag.None) {
                    this.primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.None;
                    this.primitive.CutAngleOfLower = 0;
                }
                else if (value == CutTypeFlag.Bottom) {
                    this.primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Bottom;
                }
                else if (value == CutTypeFlag.Top) {
                    this.primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Top;
                }
                else if (value == CutTypeFlag.Upper) {
                    this.primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Upper;
                }
                else if (value == CutTypeFlag.Lower) {
                    this.primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Lower;
                }
                else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
                    this.primitive.CutTypeOfLower = value == CutTypeFlag.Left ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Top : value == CutTypeFlag.Plumb ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Bottom : value == CutTypeFlag.Level ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Upper : ValleLia.Primitives.SteelOfOType.CutTypeFlag.Lower;
            }
        }

        /// <summary>右端部のカットの角度のプロパティ</summary>
        /// <value>右端部のカットの角度</value>
        public double CutAngleRight {
            get {
                return this.primitive.CutAngleOfLower;
            }
            set {
                // After the rounded angle is stored, ResetCutAngleRight rewrites a negative angle
                // as a positive one on the opposite side of the same end and lengthens the member
                // to match. A positive or zero angle is kept as given.
                value = Calc.RoundEntity(value);
                if (this.primitive.CutAngleOfLower != value) {
                    base.Backup();
                    this.primitive.CutAngleOfLower = value;
                    this.ResetCutAngleRight();
                }
            }
        }

        /// <summary>左側端部の切り方のプロパティ</summary>
        /// <value>カットの種類</value>
        public SteelOfOType.CutTypeFlag CutTypeLeft {
            get {
                // The left end uses the primitive's Upper cut fields. Otherwise this property
                // mirrors CutTypeRight.
                return (SteelOfOType.CutTypeFlag)this.primitive.CutTypeOfUpper;
            }
            set {
                if (this.CutTypeLeft == value) {
                    return;
                }
                // The mapping below matches CutTypeRight: None also clears the angle, and the
                // values after Lower are stored as one of the four side cuts.
                base.Backup();
                if (value == CutTypeFlag.None) {
                    this.primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.None;
                    this.primitive.CutAngleOfUpper = 0.0;
                }
                else if (value == CutTypeFlag.Bottom) {
                    this.primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Bottom;
                }
                else if (value == CutTypeFlag.Top) {
                    this.primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Top;
                }
                else if (value == CutTypeFlag.Upper) {
                    this.primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Upper;
                }
                else if (value == CutTypeFlag.Lower) {
                    this.primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.Lower;
                }
                else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
                    this.primitive.CutTypeOfUpper = value == CutTypeFlag.Left ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Top : value == CutTypeFlag.Plumb ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Bottom : value == CutTypeFlag.Level ? ValleLia.Primitives.SteelOfOType.CutTypeFlag.Upper : ValleLia.Primitives.SteelOfOType.CutTypeFlag.Lower;
            }
        }

        /// <summary>左端部のカットの角度のプロパティ</summary>
        /// <value>左端部のカットの角度</value>
        public double CutAngleLeft {
            get {
                return this.primitive.CutAngleOfUpper;
            }
            set {
                // The angle is rounded, stored, and then normalised by ResetCutAngleLeft, so a
                // negative input ends up as a positive angle on the opposite side with a longer
                // Depth.
                value = Calc.RoundEntity(value);
                if (this.primitive.CutAngleOfUpper != value) {
                    base.Backup();
                    this.primitive.CutAngleOfUpper = value;
                    this.ResetCutAngleLeft();
                }
            }
        }
        /// <summary>切れ線付きかどうかのプロパティ</summary>
        /// <returns>切れ線付きの場合true、そうでない場合にはfalse</returns>
        public bool HaveBrokenLine {
            // The U1 marshalling attributes pass this bool as a single byte when it is reached
            // through interop. The same attribute appears on the other bool members of this class.
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return this.primitive.HaveBrokenLine;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                if (this.primitive.HaveBrokenLine != value) {
                    base.Backup();
                    this.primitive.HaveBrokenLine = value;
                }
            }
        }

        public string FormatedItemName {
            get {
                // The name format comes from the application setting
                // StaticSettings.General.NameFormatOSteel. When that setting is absent, the
                // default is the "□ " prefix followed by the Parts.型番 link, and
                // GetPropertyTextByFormat fills the text from this entity.
                string partsItemNameIndirect = ValleLia.Application.Settings.GetString("StaticSettings.General.NameFormatOSteel", GetDefaultItemNameLinkText());
                return this.GetPropertyTextByFormat(partsItemNameIndirect);
            }
        }
        /// <summary>フォーマットされたサイズ(寸法)のプロパティ</summary>
        public string FormatedSize {
            get {
                // Concatenates A, B and t with × using default double formatting. For example, A
                // 100, B 50 and t 3.2 give 100×50×3.2. GetExpSelItem builds the same size text.
                string size = "×";
                return this.SizeA + "×" + this.SizeB + size + this.Thickness;
            }
        }
        #endregion
        #region プロパティ
        #region Geometry(ジオメトリ)
        /// <summary>基準点のプロパティ</summary>
        /// <returns>記号付きO型鋼の基準点</returns>
        public override Math.Point BasePoint {
            get {
                // Other members treat BasePoint as a point at mid-length on one face of the
                // section. StartPoint and EndPoint lie SizeB/2 from it against Normal, and
                // CenterPointOfLower lies a full SizeB from it.
                return this.primitive.BasePoint;
            }
            set {
                // Returns early on an equal point, so no backup is made.
                if (this.primitive.BasePoint == value) {
                    return;
                }
                base.Backup();

                this.primitive.BasePoint = value;
            }
        }

        /// <summary>8点そのままのプロパティ</summary>
        /// <returns>記号付きO型鋼8点そのままの座標</returns>
        /// <remarks>
        /// Pointクラスの配列を返します。
        /// 配列はPointクラスの配列で8個の要素があり、以下の順番に格納されています。
        /// / 0番目: Lower側の左上点
        /// / 1番目: Lower側の左下点
        /// / 2番目: Lower側の右上点
        /// / 3番目: Lower側の右下点
        /// / 4番目: Upper側の左上点
        /// / 5番目: Upper側の左下点
        /// / 6番目: Upper側の右上点
        /// / 7番目: Upper側の右下点
        /// </remarks>
        public PointArray PointArray {
            get {
                // Collects the eight outer corners in the order given in the remarks. The corner
                // properties read them from primitive.Edges at indices 10, 11, 2, 3, 9, 8, 1 and
                // 0, so a PointArray index and an Edges index are not the same. IntervalFromTop
                // and IntervalFromBottom scan exactly these eight points.
                PointArray vertexes = new PointArray();

                Math.Point onLift;
                Math.Point onLb;
                Math.Point onRt;
                Math.Point onRb;

                Math.Point ilt;
                Math.Point ilb;
                Math.Point irt;
                Math.Point irb;

                onLift = this.LeftTopPointOfLower;
                vertexes.Add(onLift);

                onLb = this.LeftBottomPointOfLower;
                vertexes.Add(onLb);

                onRt = this.RightTopPointOfLower;
                vertexes.Add(onRt);

                onRb = this.RightBottomPointOfLower;
                vertexes.Add(onRb);

                ilt = this.LeftTopPointOfUpper;
                vertexes.Add(ilt);

                ilb = this.LeftBottomPointOfUpper;
                vertexes.Add(ilb);

                irt = this.RightTopPointOfUpper;
                vertexes.Add(irt);

                irb = this.RightBottomPointOfUpper;
                vertexes.Add(irb);

                return vertexes;
            }
        }

        /// <summary>Lower側の左上点のプロパティ</summary>
        /// <returns>記号付きO型鋼のLower側の左上点</returns>
        public Math.Point LeftTopPointOfLower {
            get {
                // GetParameter reads primitive.Edges up to index 15. Indices 0 to 3 back the
                // Right… corner properties, 8 to 11 back the Left… ones, and 4 to 7 and 12 to 15
                // serve the matching "In" names. This corner is Edges[10].
                return this.primitive.Edges[10];
            }
        }

        /// <summary>Lower側の左下点のプロパティ</summary>
        /// <returns>記号付きO型鋼のLower側の左下点</returns>
        public Math.Point LeftBottomPointOfLower {
            get {
                return this.primitive.Edges[11];
            }
        }

        /// <summary>Lower側の右上点のプロパティ</summary>
        /// <returns>記号付きO型鋼のLower側の右上点</returns>
        public Math.Point RightTopPointOfLower {
            get {
                // The Right… corners come from the low Edges indices (2 here, then 3, 1 and 0).
                // The Left… corners use 10, 11, 9 and 8.
                return this.primitive.Edges[2];
            }
        }

        /// <summary>Lower側の右下点のプロパティ</summary>
        /// <returns>記号付きO型鋼のLower側の右下点</returns>
        public Math.Point RightBottomPointOfLower {
            get {
                return this.primitive.Edges[3];
            }
        }

        /// <summary>Upper側の左上点のプロパティ</summary>
        /// <returns>記号付きO型鋼のUpper側の左上点</returns>
        public Math.Point LeftTopPointOfUpper {
            get {
                return this.primitive.Edges[9];
            }
        }

        /// <summary>Upper側の左下点のプロパティ</summary>
        /// <returns>記号付きO型鋼のUpper側の左下点</returns>
        public Math.Point LeftBottomPointOfUpper {
            get {
                return this.primitive.Edges[8];
            }
        }

        /// <summary>Upper側の右上点のプロパティ</summary>
        /// <returns>記号付きO型鋼のUpper側の右上点</returns>
        public Math.Point RightTopPointOfUpper {
            get {
                return this.primitive.Edges[1];
            }
        }

        /// <summary>Upper側の右下点のプロパティ</summary>
        /// <returns>記号付きO型鋼のUpper側の右下点</returns>
        public Math.Point RightBottomPointOfUpper {
            get {
                return this.primitive.Edges[0];
            }
        }

        /// <summary>上点のプロパティ</summary>
        /// <returns>記号付きO型鋼の上点</returns>
        public Math.Point TopPointOfUpper {
            get {
                // Midpoint of the two top corners of the Upper side (Edges 9 and 1), that is, the
                // middle of that longitudinal edge. The three properties below take midpoints of
                // the other outer longitudinal edges in the same way.
                Math.Point rt = this.RightTopPointOfUpper;
                Math.Point Top = (this.LeftTopPointOfUpper + rt) / 2;
                return Top;
            }
        }

        /// <summary>下点のプロパティ</summary>
        /// <returns>記号付きO型鋼の下点</returns>
        public Math.Point BottomPointOfUpper {
            get {
                Math.Point rb = this.RightBottomPointOfUpper;
                Math.Point Bottom = (this.LeftBottomPointOfUpper + rb) / 2;
                return Bottom;
            }
        }

        /// <summary>上点のプロパティ</summary>
        /// <returns>記号付きO型鋼の上点</returns>
        public Math.Point TopPointOfLower {
            get {
                Math.Point rt = this.RightTopPointOfLower;
                Math.Point Top = (this.LeftTopPointOfLower + rt) / 2;
                return Top;
            }
        }

        /// <summary>下点のプロパティ</summary>
        /// <returns>記号付きO型鋼の下点</returns>
        public Math.Point BottomPointOfLower {
            get {
                Math.Point rb = this.RightBottomPointOfLower;
                Math.Point bottom = (this.LeftBottomPointOfLower + rb) / 2;
                return bottom;
            }
        }

        /// <summary>中心点のプロパティ</summary>
        /// <returns>記号付きO型鋼の中心点</returns>
        public Math.Point CenterPointOfLower {
            get {
                // Offsets BasePoint by a full SizeB against Normal. With BasePoint (0,0,0), Normal
                // (0,0,1) and SizeB 100, the result is (0,0,-100).
                Math.Point p1 = this.Normal * this.SizeB;
                Math.Point center = this.BasePoint - p1;
                return center;
            }
        }

        /// <summary>左点のプロパティ</summary>
        /// <returns>記号付きO型鋼の左点</returns>
        public Math.Point LeftPoint {
            get {
                Math.Point lt = this.LeftTopPointOfLower;
                // Midpoint of Edges 8 and 10, two diagonally opposite corners of the left end.
                // This is where the left length tracker sits and where the OnLineCenter line
                // starts.
                Math.Point left = (this.LeftBottomPointOfUpper + lt) / 2;
                return left;
            }
        }

        /// <summary>右点のプロパティ</summary>
        /// <returns>記号付きO型鋼の右点</returns>
        public Math.Point RightPoint {
            get {
                Math.Point rt = this.RightTopPointOfLower;
                // Midpoint of Edges 0 and 2, the diagonal of the right end. The right length
                // tracker sits here, and OnLineCenter ends here.
                Math.Point right = (this.RightBottomPointOfUpper + rt) / 2;
                return right;
            }
        }

        /// <summary>線分の道のり計算済み点【右Lower上(0)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineTopOfLowerPoint(double interpolater) {
            Math.Point rt = this.RightTopPointOfLower;
            // Linear interpolation from the left corner (ratio 0) to the right corner (ratio 1)
            // along the top edge of the Lower side, so 0.5 gives the midpoint of that edge. The
            // methods below do the same between other corner pairs.
            Math.Point p = Math.Line.Lerp(this.LeftTopPointOfLower, rt, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右Lower下(3)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineBottomOfLowerPoint(double interpolater) {
            Math.Point rb = this.RightBottomPointOfLower;
            Math.Point p = Math.Line.Lerp(this.LeftBottomPointOfLower, rb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【左Lower左(2)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineLeftOfLowerPoint(double interpolater) {
            Math.Point lb = this.LeftBottomPointOfLower;
            Math.Point p = Math.Line.Lerp(this.LeftTopPointOfLower, lb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右Lower右(1)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineRightOfLowerPoint(double interpolater) {
            Math.Point rb = this.RightBottomPointOfLower;
            Math.Point p = Math.Line.Lerp(this.RightTopPointOfLower, rb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右Upper上(0)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineTopOfUpperPoint(double interpolater) {
            Math.Point rt = this.RightTopPointOfUpper;
            Math.Point p = Math.Line.Lerp(this.LeftTopPointOfUpper, rt, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右Upper下(3)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineBottomOfUpperPoint(double interpolater) {
            Math.Point rb = this.RightBottomPointOfUpper;
            Math.Point p = Math.Line.Lerp(this.LeftBottomPointOfUpper, rb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【左Upper左(2)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineLeftOfUpperPoint(double interpolater) {
            Math.Point lb = this.LeftBottomPointOfUpper;
            Math.Point p = Math.Line.Lerp(this.LeftTopPointOfUpper, lb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右Upper右(1)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineRightOfUpperPoint(double interpolater) {
            Math.Point rb = this.RightBottomPointOfUpper;
            Math.Point p = Math.Line.Lerp(this.RightTopPointOfUpper, rb, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【左上(0)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineLeftTopPoint(double interpolater) {
            Math.Point lad = this.LeftTopPointOfLower;
            // The ratio runs across the end from the Upper corner (0) to the Lower corner (1). The
            // next two methods and the indexer below use the same direction.
            Math.Point p = Math.Line.Lerp(this.LeftTopPointOfUpper, lad, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右上(1)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineRightTopPoint(double interpolater) {
            Math.Point rat = this.RightTopPointOfLower;
            Math.Point p = Math.Line.Lerp(this.RightTopPointOfUpper, rat, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【左下(2)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        public Math.Point get_OnLineLeftBottomPoint(double interpolater) {
            Math.Point lab = this.LeftBottomPointOfLower;
            Math.Point p = Math.Line.Lerp(this.LeftBottomPointOfUpper, lab, interpolater);
            return p;
        }

        /// <summary>線分の道のり計算済み点【右下(3)】のプロパティ</summary>
        /// <returns>記号付き鋼の道のり計算済み点</returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightBottomPoint")]
        public Math.Point this[double interpolater] {
            // The IndexerName attribute exposes this indexer to other .NET languages under the
            // name OnLineRightBottomPoint. The ratio runs from the Upper right-bottom corner (0)
            // to the Lower right-bottom corner (1).
            get {
                Math.Point rad = this.RightBottomPointOfLower;
                Math.Point p = Math.Line.Lerp(this.RightBottomPointOfUpper, rad, interpolater);
                return p;
            }
        }
        #endregion
        /// <summary>配置方向側の間隔始点のプロパティ</summary>
        /// <returns>記号付きO型鋼の配置方向側の間隔始点</returns>
        public virtual Math.Point StartPoint {
            get {
                // The axis start is the end opposite Vector: half the depth back from BasePoint
                // and half SizeB against Normal. With BasePoint (0,0,0), Vector (1,0,0), Normal
                // (0,0,1), Depth 1000 and SizeB 100, the start is (-500,0,-50) and EndPoint is
                // (500,0,-50). The end cuts are not taken into account.
                Math.Point p1 = this.Normal * this.SizeB * 0.5;
                Math.Point p2 = this.Vector * this.Depth * 0.5;

                Math.Point startPoint = this.BasePoint - p2 - p1;

                return startPoint;
            }
        }

        /// <summary>配置方向側の間隔終点のプロパティ</summary>
        /// <returns>記号付きO型鋼の配置方向側の間隔終点</returns>
        public virtual Math.Point EndPoint {
            get {
                Math.Point p1 = this.Normal * this.SizeB * 0.5;
                Math.Point p2 = this.Vector * this.Depth * 0.5;

                // EndPoint uses the same offsets as StartPoint but adds the half depth. The
                // distance between the two points therefore always equals Depth.
                Math.Point endPoint = this.BasePoint + p2 - p1;

                return endPoint;
            }
        }
        public override ViewportClip.CutTypes ClipCutType {
            get {
                // Clipping for this entity works on a line, which matches the single axis line
                // from GetClipBaseLine that GetPrimitives and IntersectsViewportClipBox use.
                return ViewportClip.CutTypes.ByLine;
            }
        }
        #endregion
        #region プライベートメソッド
        /// <summary>CutAngleLeftの値に合わせて、始筋点、終筋点、CutTypeレフト、CutAngleレフトを修正</summary>
        protected void ResetCutAngleLeft() {
            // Only a negative angle is rewritten. The overhang is tan(-angle) times SizeB for
            // Lower/Upper cuts or times SizeA for Bottom/Top cuts; with None it stays the bare
            // tangent. Example: an angle of -30 on an Upper cut with SizeB 100 gives dif 57.7, so
            // Depth grows by 57.7, BasePoint moves 28.9 against Vector, the cut becomes Lower and
            // the angle becomes 30.
            if (this.primitive.CutAngleOfUpper < 0) {
                double dif = System.Math.Tan(Angle.ToRadian(-this.primitive.CutAngleOfUpper));
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Lower || this.CutTypeLeft == SteelOfOType.CutTypeFlag.Upper) {
                    dif *= this.SizeB;
                }
                else if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Bottom || this.CutTypeLeft == SteelOfOType.CutTypeFlag.Top) {
                    dif *= this.SizeA;
                }
                // Depth is changed on the primitive directly, and BasePoint moves half the
                // overhang against Vector. The right end therefore stays where it was and only the
                // left end extends.
                this.primitive.Depth += dif;
                this.BasePoint -= this.Vector * dif / 2;
                // The cut moves to the opposite side of the same family, and the angle is negated
                // on the last step, so the stored left angle is not negative once this returns.
                // The type changes go through CutTypeLeft, which takes its own backup.
                if (this.CutTypeLeft == CutTypeFlag.Lower) {
                    this.CutTypeLeft = CutTypeFlag.Upper;
                }
                else if (this.CutTypeLeft == CutTypeFlag.Upper) {
                    this.CutTypeLeft = CutTypeFlag.Lower;
                }
                else if (this.CutTypeLeft == CutTypeFlag.Bottom) {
                    this.CutTypeLeft = CutTypeFlag.Top;
                }
                else if (this.CutTypeLeft == CutTypeFlag.Top) {
                    this.CutTypeLeft = CutTypeFlag.Bottom;
                }
                this.primitive.CutAngleOfUpper *= -1;
            }
        }

        /// <summary>CutAngleRightの値に合わせて、始筋点、終筋点、CutTypeライト、CutAngleライトを修正</summary>
        protected void ResetCutAngleRight() {
            // This mirrors ResetCutAngleLeft for the right end. The overhang is added to Depth and
            // BasePoint moves half of it along Vector, so the left end stays fixed. Example: -45
            // degrees on a Bottom cut with SizeA 200 gives dif 200, Depth +200, BasePoint +100
            // along Vector, type Top and angle 45.
            if (this.primitive.CutAngleOfLower < 0) {
                double dif = System.Math.Tan(Angle.ToRadian(-this.primitive.CutAngleOfLower));
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Lower || this.CutTypeRight == SteelOfOType.CutTypeFlag.Upper) {
                    dif *= this.SizeB;
                }
                else if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Bottom || this.CutTypeRight == SteelOfOType.CutTypeFlag.Top) {
                    dif *= this.SizeA;
                }
                this.primitive.Depth += dif;
                this.BasePoint += this.Vector * dif / 2;
                if (this.CutTypeRight == CutTypeFlag.Lower) {
                    this.CutTypeRight = CutTypeFlag.Upper;
                }
                else if (this.CutTypeRight == CutTypeFlag.Upper) {
                    this.CutTypeRight = CutTypeFlag.Lower;
                }
                else if (this.CutTypeRight == CutTypeFlag.Bottom) {
                    this.CutTypeRight = CutTypeFlag.Top;
                }
                else if (this.CutTypeRight == CutTypeFlag.Top) {
                    this.CutTypeRight = CutTypeFlag.Bottom;
                }
                this.primitive.CutAngleOfLower *= -1;
            }
        }

        /// <summary>切れ込みで求められる最小長さの取得</summary>
        protected double GetMinSteelLength() {
            // Pairs Edges 8–0, 9–1, 10–2 and 11–3, the four outer longitudinal edges from the left
            // corners to the right corners. It returns the shortest one as a signed length: an
            // edge whose direction is more than 90 degrees from Vector counts as negative. A
            // negative result therefore means the two end cuts have crossed on some edge, which
            // ModifyOnAxis and ModifyAngle test for.
            int[] p1du = { 8, 9, 10, 11 };
            int[] p2du = { 0, 1, 2, 3 };

            // double.MaxValue is only the starting value. All four edges are examined, so the
            // result is always one of their signed lengths.
            double minimumLength = double.MaxValue;
            for (int i = 0; i < p1du.Length; i++) {
                Math.Line line = new Math.Line(this.primitive.Edges[p1du[i]], this.primitive.Edges[p2du[i]]);
                Math.Point selfDirection = line.Vector;
                Math.Point routeDirection = this.Vector;
                if (routeDirection.Angle(selfDirection) > 90.0) {
                    if (minimumLength > -line.Length()) {
                        minimumLength = -line.Length();
                    }
                }
                else if (minimumLength > line.Length()) {
                    minimumLength = line.Length();
                }
            }
            return minimumLength;
        }

        /// <summary>線分の長さを取得</summary>
        protected double GetEdgeLength() {
            // Returns Depth minus the shortest edge, which is the length taken up by the end cuts
            // on the most-cut edge. Stretch uses this as the smallest allowed depth. With Depth
            // 1000 and a shortest edge of 900 the result is 100; a negative shortest edge gives a
            // result above Depth.
            return this.Depth - this.GetMinSteelLength();
        }

        /// <summary>
        /// 長さを求める基準線を取得する
        /// </summary>
        /// <returns>長さを求める基準線</returns>
        private Math.Line GetClipBaseLine() {
            Math.Point p1, p2;

            // Builds the member axis through BasePoint, half the depth to each side along
            // primitive.Normal. Because primitive.Normal is -Vector, the resulting line starts at
            // the end on the Vector side and finishes at the other end. The section size and the
            // cuts are ignored.
            p1 = this.primitive.Normal * (this.primitive.Depth / 2);
            p2 = this.primitive.Normal * (-this.primitive.Depth / 2);
            p1 += this.primitive.BasePoint;
            p2 += this.primitive.BasePoint;

            Math.Line baseLine = new Math.Line(p2, p1);

            return baseLine;
        }

        /// <summary>
        /// クリップ領域の設定
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns></returns>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped) {

            // クリップされているか
            clipped = false;

            // Returns the primitives to draw after viewport clipping. The list is empty when
            // nothing of the axis line remains. It holds the live primitive when any clip result
            // reports SW 0. Otherwise it holds one trimmed clone per remaining segment, and
            // clipped is set to true. clipCheck is passed on to GetClipLineResult.
            PrimitiveList primitiveList = new PrimitiveList();
            PointArray vertexes;

            // クリップ領域で求める
            Math.Line baseLine = this.GetClipBaseLine();
            ViewportClipBox.ClipLineResultList clipLineResultList = this.GetClipLineResult(ClipCutType, this.IsPrivateViewport, baseLine, drawingSurface, clipCheck, ref clipped);
            // No segments remain, so nothing is drawn and clipped stays false.
            if (clipLineResultList.Count == 0) {
                return primitiveList;
            }

            // SWが0の結果を含む場合はそのまま追加
            if (clipLineResultList.ContainsSW(0)) {
                // The live primitive itself, not a clone, goes into the list. Callers that change
                // the returned items clone them first, as GetExportPrimitives does.
                primitiveList.Add(this.primitive);
                return primitiveList;
            }

            vertexes = this.primitive.Edges;

            for (int i = 0; i < clipLineResultList.Count; i++) {
                ViewportClipBox.ClipLineResult clipResult = clipLineResultList[i];

                Math.Line line = clipResult.Line;

                // Each segment gets its own clone, so the live primitive keeps its full depth and
                // its cuts.
                ValleLia.Primitives.SteelOfOType steelOfOLineUp = (ValleLia.Primitives.SteelOfOType)this.primitive.Clone();

                // Lower側の端部
                if (clipResult.SW == 1 || clipResult.SW == 3) {
                    // 始点より手前に頂点がある場合は端部をそのまま残す
                    bool exists_UpperPoint = true;

                    // For a segment whose start S was clipped (SW 1 or 3), vertices 0 to 7 are
                    // projected onto the segment. As soon as one projects on the negative side of
                    // S along -primitive.Normal, S is reset to the full end at BasePoint -
                    // primitive.Normal*Depth/2, the search stops, and the clone keeps its Lower
                    // cut.
                    int[] v = { 0, 1, 2, 3, 4, 5, 6, 7 };

                    for (int a = 0; a < v.Length; a++) {
                        if (exists_UpperPoint == false) {
                            break;
                        }
                        if (v[a] < 0) {
                            continue;
                        }
                        int vci = v[a];
                        if (vci < vertexes.Count) {

                            Math.Point pv = vertexes[vci];
                            Math.Point dif = line.Project(pv) - line.S;
                            if (-this.primitive.Normal.ComponentsOfVector(dif) < 0) {
                                Math.Point p1 = this.primitive.Normal * this.primitive.Depth / 2;
                                Math.Point p2 = this.primitive.BasePoint - p1;

                                line.S = p2;
                                exists_UpperPoint = false;
                            }
                        }
                    }

                    if (exists_UpperPoint) {
                        // Otherwise this end becomes a flat cut: the clone's Lower cut type and
                        // angle are cleared. S is then moved to the projection of each vertex 8 to
                        // 15 that lies behind it along primitive.Normal, so it ends at the
                        // smallest such component.
                        steelOfOLineUp.CutTypeOfLower = ValleLia.Primitives.SteelOfOType.CutTypeFlag.None;
                        steelOfOLineUp.CutAngleOfLower = 0;

                        int[] b = { 8, 9, 10, 11, 12, 13, 14, 15 };
                        for (int i2 = 0; i2 < b.Length; i2++) {
                            if (b[i2] < 0) {
                                continue;
                            }
                            if (b[i2] < vertexes.Count) {
                                Math.Point p = vertexes[b[i2]];
                                Math.Point np = line.Project(p);
                                Math.Point dif = np - line.S;
                                if (this.primitive.Normal.ComponentsOfVector(dif) < 0) {
                                    line.S = np;
                                }
                            }
                        }
                    }
                }

                // Upper側の端部
                if (clipResult.SW == 2 || clipResult.SW == 3) {
                    // 終点より先に頂点がある場合は端部をそのまま残す
                    bool exists_LowerPoint = true;

                    // This mirrors the start end for a clipped end point E (SW 2 or 3). Vertices 8
                    // to 15 are tested with the opposite sign, and if one qualifies, E is reset to
                    // BasePoint + primitive.Normal*Depth/2 and the Upper cut is kept. Otherwise
                    // the Upper cut is cleared and E is pulled to the projections of vertices 0 to
                    // 7.
                    int[] v2 = { 8, 9, 10, 11, 12, 13, 14, 15 };

                    for (int a = 0; a < v2.Length; a++) {
                        if (exists_LowerPoint == false) {
                            break;
                        }
                        if (v2[a] < 0) {
                            continue;
                        }
                        int vci = v2[a];
                        if (vci < vertexes.Count) {
                            Math.Point pv = vertexes[vci];
                            Math.Point dif = line.Project(pv) - line.E;
                            if (this.primitive.Normal.ComponentsOfVector(dif) < 0) {
                                Math.Point p1 = this.primitive.Normal * this.primitive.Depth / 2;
                                Math.Point p2 = this.primitive.BasePoint + p1;

                                line.E = p2;
                                exists_LowerPoint = false;
                            }
                        }
                    }

                    if (exists_LowerPoint) {
                        steelOfOLineUp.CutTypeOfUpper = ValleLia.Primitives.SteelOfOType.CutTypeFlag.None;
                        steelOfOLineUp.CutAngleOfUpper = 0;

                        int[] v3 = { 0, 1, 2, 3, 4, 5, 6, 7 };
                        for (int i3 = 0; i3 < v3.Length; i3++) {
                            if (v3[i3] < 0) {
                                continue;
                            }
                            int vci = v3[i3];
                            if (vci < vertexes.Count) {
                                Math.Point p = vertexes[vci];
                                Math.Point np = line.Project(p);
                                Math.Point dif = np - line.E;
                                if (-this.primitive.Normal.ComponentsOfVector(dif) < 0) {
                                    line.E = np;
                                }
                            }
                        }
                    }
                }

                // 長さを適用
                steelOfOLineUp.Depth = line.Length();

                // 線分の中点
                Math.Point lp = line.Middle;

                // 中点を基点の軸上に投影
                Math.Point intervalBaseLinePoint = this.primitive.BasePoint + this.primitive.Normal;
                // The segment's midpoint is projected onto the axis through BasePoint along
                // primitive.Normal and becomes the clone's BasePoint, centring the piece on what
                // remains. For example, a member from -500 to 500 clipped to its last 300 gets
                // Depth 300 and a BasePoint 350 from the original.
                Math.Point intervalBasePoint = Math.Line.Project(this.primitive.BasePoint, intervalBaseLinePoint, lp);

                // 描画位置を適用
                steelOfOLineUp.BasePoint = intervalBasePoint;

                primitiveList.Add(steelOfOLineUp);
            }

            // クリップされているか
            clipped = true;

            return primitiveList;
        }

        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck) {
            // クリップされているか
            bool clipped = false;

            // Convenience overload for callers that do not need to know whether clipping happened.
            return GetPrimitives(drawingSurface, clipCheck, ref clipped);
        }
        #endregion
        #region スタティックメソッド
        /// <summary>寸法と厚みから単価を取得する</summary>
        /// <param name="sizeA">Aの寸法</param>
        /// <param name="sizeB">Bの寸法</param>
        /// <param name="thickness">厚み</param>
        /// <returns>寸法と厚みから取得した単価</returns>
        public static double GetUnitWeight(double sizeA, double sizeB, double thickness) {
            // Searches the O-type table in order for the first row whose H, B and T1 equal A, B
            // and t exactly, with no tolerance, and returns that row's Kg. It returns 0 when no
            // row matches, and the size setters then store that 0 as UnitWeight. The setters pass
            // values already rounded by Calc.RoundEntity.
            var dict = ValleLia.Application.SteelSizeTable.OTypeItems;
            double ret = 0;
            for (int i = 0; i < dict.Count; i++) {
                if (sizeB == dict[i].B && sizeA == dict[i].H && thickness == dict[i].T1) {
                    ret = dict[i].Kg;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 項目名のデフォルトのリンクテキストを取得する。
        /// </summary>
        /// <returns>項目名のデフォルトのリンクテキスト</returns>
        public static string GetDefaultItemNameLinkText() {
            // The default is the "□ " prefix plus the link text that CommonEntity.GetLinkText
            // builds for Parts.型番 with the c0 argument. FormatedItemName falls back to it when the
            // application setting is absent.
            string itemName = ItemNamePrefix + CommonEntity.GetLinkText("Parts.型番", "c0");
            return itemName;
        }
        #endregion
        #region オーバーライド・インプリメント
        /// <summary>記号付きO型鋼のタイプを取得します</summary>
        public override string EntityType {
            get {
                // GetExpSelGroup returns this string and GetExpSelItem starts with it, so changing
                // it changes those outputs as well.
                return "General.SteelOfOType.SteelOfOType";
            }
        }

        /// <summary>
        /// ツールチップに表示するメッセージを含んだ文字列を取得する。
        /// </summary>
        public override string ToolTipMessage {
            get {
                // The tooltip shows the text of the Route.Weight property, as looked up in the
                // application's PropertyInfos.
                PropertyInfo pi = ValleLia.Application.PropertyInfos["Route.Weight"];
                return base.GetPropertyText(pi, null);
            }
        }

        /// <summary>集計のプロパティ</summary>
        /// <returns>記号付きO型鋼の集計</returns>
        public override bool EnableAggregate {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        /// <summary>ゾーンプロパティのプロパティ</summary>
        /// <value>ゾーンプロパティの値</value>
        public override bool EnableZoneProperty {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        public override AggregateData[] GetAggregateData(AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile) {
            // When an aggregate file is given and lacks the Steel.OType group, the entity
            // contributes nothing and returns null. With no file, a single record is always
            // produced.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Steel.OType")) {
                return null;
            }

            AggregateData[] ads = new AggregateData[1];

            AggregateDataSteel aggregateData = new AggregateDataSteel();
            ads[0] = aggregateData;

            aggregateData.GroupKey = "Steel.OType";
            aggregateData.AssortGroup = this.GetAggregateGroupName("Steel", "Steel.OType");

            // The layer name falls back to an empty string when the layer ID does not resolve to a
            // layer.
            Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null) {
                layerName = layer.Name;
            }
            aggregateData.Layer = layerName;
            aggregateData.Floor = this.BaseFloorName;
            aggregateData.Item = "角パイプ";
            aggregateData.Size = this.SteelSize;
            // Length is rounded to two decimals for the report, while Value receives the unrounded
            // Weight.
            aggregateData.Length = ValleLia.Math.Calc.Round(this.Depth, 2);

            this.SetAggregateCustomPropertyZoneData(arg, aggregateData);

            aggregateData.Value = this.Weight;

            return ads;
        }
        /// <summary>クローンを作成します</summary>
        /// <returns>記号付きO型鋼のクローン</returns>
        public override DbEntity Clone() {
            // Creates a fresh entity and copies into it, so the clone gets its own primitive,
            // filled through primitive.Copy rather than shared with this one.
            SteelOfOType steelOfO = new SteelOfOType();
            steelOfO.Copy(this);
            return steelOfO;
        }

        /// <summary>コピーを作成します</summary>
        /// <param name="sourceEntity">コピー元の記号付きO型鋼</param>
        public override void Copy(DbEntity sourceEntity) {
            // The base state is copied first. The primitive, unit weight and floor name follow
            // only when the source is also this type; from any other entity type, only the base
            // fields are transferred.
            base.Copy(sourceEntity);

            SteelOfOType steelOfO = sourceEntity as SteelOfOType;
            if (steelOfO != null) {
                this.primitive.Copy(steelOfO.primitive);
                this.unitWeight = steelOfO.unitWeight;
                this.baseFloorName = steelOfO.baseFloorName;
            }
        }

        /// <summary>読み込みます</summary>
        /// <param name="reader">記号付きO型鋼が格納されている辞書のリーダ</param>
        public override void Read(DictionaryReader reader) {
            base.Read(reader);

            // The primitive reads its own keys from the same dictionary with an empty prefix,
            // followed by UnitWeight and BaseFloorName. These key names must match the ones
            // written in Write.
            this.primitive.Read(reader, "");
            reader.ReadDouble("UnitWeight", ref this.unitWeight);
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }

        /// <summary>書き込みます</summary>
        /// <param name="writer">記号付きO型鋼が格納される辞書のライタ</param>
        public override void Write(DictionaryWriter writer) {
            base.Write(writer);

            // These keys mirror Read: the primitive with an empty prefix, then UnitWeight and
            // BaseFloorName.
            this.primitive.Write(writer, "");
            writer.WriteDouble("UnitWeight", this.unitWeight);
            writer.WriteString("BaseFloorName", this.baseFloorName);
        }

        /// <summary>
        /// プロパティの値を文字列で取得します。
        /// </summary>
        /// <param name="name">取得するプロパティ名（数式を評価するパラメータ文字列）</param>
        /// <param name="value">取得したプロパティの値（数式を評価するパラメータ文字列）</param>
        /// <returns>
        /// プロパティの値を取得できた場合はtrueを、取得できなかった場合はfalseを返します。
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value) {
            // Base names are tried first, so a name the base class answers never reaches this
            // method. The remaining names are compared after StringConvert.GetParameterName
            // normalises them. Names that fall into the final else block also have a bracketed
            // number parsed out as an interpolation ratio.
            if (base.GetParameter(name, ref value)) {
                return true;
            }

            string pn = StringConvert.GetParameterName(name);
            // Height, TopHeight and BottomHeight are rounded with Calc.RoundEntity, and the _Meter
            // variants multiply the rounded value by 0.001, so 2500 becomes 2.5. OldFormatedSize,
            // FormatedSize, PartsItemName and 型番 all return FormatedSize, while 名称 returns
            // FormatedItemName. Enum and bool values use ToString, so a cut type comes back as its
            // enum name, such as Top.
            if (pn == "Normal") {
                // 法線ベクトル
                value = this.Normal.ToString();
            }
            else if (pn == "Vector") {
                // 配置方向ベクトル
                value = this.Vector.ToString();
            }
            else if (pn == "YVector") {
                // Y軸ベクトル
                value = this.YVector.ToString();
            }
            else if (pn == "PenColor") {
                // 線色
                value = this.PenColor.ToString();
            }
            else if (pn == "PenWidth") {
                // 線幅
                value = this.PenWidth.ToString();
            }
            else if (pn == "PenPattern") {
                // 線種
                value = this.PenPattern.ToString();
            }
            else if (pn == "HatchStyleType") {
                // ハッチングスタイルタイプ
                value = this.HatchStyleType.ToString();
            }
            else if (pn == "HatchPitch") {
                // ハッチングピッチ
                value = this.HatchPitch.ToString();
            }
            else if (pn == "HatchWidth") {
                // ハッチングの線幅
                value = this.HatchWidth.ToString();
            }
            else if (pn == "Paint") {
                // 描画オプション
                value = this.Paint.ToString();
            }
            else if (pn == "CGColor") {
                // 色
                value = this.CGColor.ToString();
            }
            else if (pn == "Length") {
                // 長さ
                value = this.Depth.ToString();
            }
            else if (pn == "SizeT") {
                // T寸法
                value = this.Thickness.ToString();
            }
            else if (pn == "SizeA") {
                // A寸法
                value = this.SizeA.ToString();
            }
            else if (pn == "SizeB") {
                // B寸法
                value = this.SizeB.ToString();
            }
            else if (pn == "Weight") {
                // 重量
                value = this.Weight.ToString();
            }
            else if (pn == "Height") {
                // 高さ
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (pn == "Height_NoCommand") {
                // 高さ
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (pn == "TopHeight") {
                // 階高からの上部高さ
                value = Calc.RoundEntity(this.IntervalFromTop).ToString();
            }
            else if (pn == "BottomHeight") {
                // 階高からの下部高さ
                value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (pn == "Height_Meter") {
                // ｍ単位の高さ
                value = (Calc.RoundEntity(this.Interval) * 0.001).ToString();
            }
            else if (pn == "TopHeight_Meter") {
                // ｍ単位の階高からの上部高さ
                value = (Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
            }
            else if (pn == "BottomHeight_Meter") {
                // ｍ単位の階高からの下部高さ
                value = (Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
            }
            else if (pn == "BaseFloorName") {
                // 基準階名
                value = this.BaseFloorName;
            }
            else if (pn == "SteelSizeO") {
                // 記号付きO型鋼のフォーマットされたサイズ
                value = this.SteelSize;
            }
            else if (pn == "CutTypeRightOfO") {
                // 右端部
                value = this.CutTypeRight.ToString();
            }
            else if (pn == "CutAngleRight") {
                // 右端部の切れ込みの角度
                value = this.CutAngleRight.ToString();
            }
            else if (pn == "CutTypeLeftOfO") {
                // 左端部
                value = this.CutTypeLeft.ToString();
            }
            else if (pn == "CutAngleLeft") {
                // 左端部の切れ込みの角度
                value = this.CutAngleLeft.ToString();
            }
            else if (pn == "HaveBrokenLine") {
                // 切れ線付きかどうか
                value = this.HaveBrokenLine.ToString();
            }
            else if (pn == "OldFormatedSize") {
                // 旧形式のフォーマットされたサイズ
                value = this.FormatedSize;
            }
            else if (pn == "FormatedSize") {
                // フォーマットされたサイズ
                value = this.FormatedSize;
            }
            else if (pn == "PartsItemName") {
                // 部品の項目名
                value = this.FormatedSize;
            }
            else if (pn == "名称") {
                // 名称
                value = this.FormatedItemName;
            }
            else if (pn == "型番") {
                // 型番
                value = this.FormatedSize;
            }
            else if (pn == "BasePoint") {
                // 基点
                value = this.BasePoint.ToString();
            }
            else if (pn == "LeftTopPointOfLower") {
                // 記号付きO型鋼のLower側の左上
                value = this.LeftTopPointOfLower.ToString();
            }
            else if (pn == "LeftBottomPointOfLower") {
                // 記号付きO型鋼のLower側の左下
                value = this.LeftBottomPointOfLower.ToString();
            }
            else if (pn == "RightTopPointOfLower") {
                // 記号付きO型鋼のLower側の右上
                value = this.RightTopPointOfLower.ToString();
            }
            else if (pn == "RightBottomPointOfLower") {
                // 記号付きO型鋼のLower側の右下
                value = this.RightBottomPointOfLower.ToString();
            }
            else if (pn == "LeftTopPointOfUpper") {
                // 記号付きO型鋼のUpper側の左上
                value = this.LeftTopPointOfUpper.ToString();
            }
            else if (pn == "LeftBottomPointOfUpper") {
                // 記号付きO型鋼のUpper側の左下
                value = this.LeftBottomPointOfUpper.ToString();
            }
            else if (pn == "RightTopPointOfUpper") {
                // 記号付きO型鋼のUpper側の右上
                value = this.RightTopPointOfUpper.ToString();
            }
            else if (pn == "RightBottomPointOfUpper") {
                // 記号付きO型鋼のUpper側の右下
                value = this.RightBottomPointOfUpper.ToString();
            }
            else if (pn == "BottomPointOfUpper") {
                // 記号付きO型鋼の下線分の中点
                value = this.BottomPointOfUpper.ToString();
            }
            else if (pn == "TopPointOfLower") {
                // 記号付きO型鋼の上線分の中点
                value = this.TopPointOfLower.ToString();
            }
            else if (pn == "BottomPointOfLower") {
                // 記号付きO型鋼の基準線分の中点
                value = this.BottomPointOfLower.ToString();
            }
            else if (pn == "LeftPoint") {
                // 記号付きO型鋼の左線分の中点
                value = this.LeftPoint.ToString();
            }
            else if (pn == "RightPoint") {
                // 記号付きO型鋼の右線分の中点
                value = this.RightPoint.ToString();
            }
            // 以下パラメータ付きプロパティ
            else {
                // The ratio is read from the bracketed part of the raw name. Each branch below
                // interpolates between two fixed Edges indices, with the first index at ratio 0
                // and the second at 1. The index pairs match the lines that CreateSearchPoints
                // registers under the same names.
                double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                PointArray p = this.primitive.Edges;
                if (pn == "OnLineRightOfUpper") {
                    // 記号付きO型鋼の線分の道のり計算済み点(右線分側)上
                    value = Math.Line.Lerp(p[1], p[0], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfUpperIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(右線分側)上(内側)
                    value = Math.Line.Lerp(p[5], p[4], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfLower") {
                    // 記号付きO型鋼の線分の道のり計算済み点(基準線側)右
                    value = Math.Line.Lerp(p[2], p[3], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfLowerIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(基準線側)右(内側)
                    value = Math.Line.Lerp(p[6], p[7], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfMiddleBottom") {
                    // 記号付きO型鋼の右下寄り線分道のり計算済み点
                    value = Math.Line.Lerp(p[0], p[3], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfMiddleBottomIn") {
                    // 記号付きO型鋼の右下寄り内側線分道のり計算済み点
                    value = Math.Line.Lerp(p[4], p[7], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfMiddleTop") {
                    // 記号付きO型鋼の右上寄り線分道のり計算済み点
                    value = Math.Line.Lerp(p[1], p[2], interpolater).ToString();
                }
                else if (pn == "OnLineRightOfMiddleTopIn") {
                    // 記号付きO型鋼の右上寄り内側線分道のり計算済み点
                    value = Math.Line.Lerp(p[5], p[6], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfUpper") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左線分側)左
                    value = Math.Line.Lerp(p[9], p[8], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfUpperIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左線分側)左(内側)
                    value = Math.Line.Lerp(p[13], p[12], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfLower") {
                    // 記号付きO型鋼の線分の道のり計算済み点(基準線側)左
                    value = Math.Line.Lerp(p[10], p[11], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfLowerIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(基準線側)左(内側)
                    value = Math.Line.Lerp(p[14], p[15], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfMiddleBottom") {
                    // 記号付きO型鋼の左下寄り線分道のり計算済み点
                    value = Math.Line.Lerp(p[8], p[11], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfMiddleBottomIn") {
                    // 記号付きO型鋼の左下寄り内側線分道のり計算済み点
                    value = Math.Line.Lerp(p[12], p[15], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfMiddleTop") {
                    // 記号付きO型鋼の左上寄り線分道のり計算済み点
                    value = Math.Line.Lerp(p[9], p[10], interpolater).ToString();
                }
                else if (pn == "OnLineLeftOfMiddleTopIn") {
                    // 記号付きO型鋼の左上寄り内側線分道のり計算済み点
                    value = Math.Line.Lerp(p[13], p[14], interpolater).ToString();
                }
                else if (pn == "OnLineBottomOfUpper") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左右線分間の鉛直線分)下
                    value = Math.Line.Lerp(p[8], p[0], interpolater).ToString();
                }
                else if (pn == "OnLineBottomOfUpperIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左右線分間の鉛直線分)下(内側)
                    value = Math.Line.Lerp(p[12], p[4], interpolater).ToString();
                }
                else if (pn == "OnLineBottomOfLower") {
                    // 記号付きO型鋼の線点の道のり計算済み点(基準線)下
                    value = Math.Line.Lerp(p[11], p[3], interpolater).ToString();
                }
                else if (pn == "OnLineBottomOfLowerIn") {
                    // 記号付きO型鋼の線点の道のり計算済み点(基準線)下(内側)
                    value = Math.Line.Lerp(p[15], p[7], interpolater).ToString();
                }
                else if (pn == "OnLineTopOfUpper") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左右線分間の鉛直線分)上
                    value = Math.Line.Lerp(p[9], p[1], interpolater).ToString();
                }
                else if (pn == "OnLineTopOfUpperIn") {
                    // 記号付きO型鋼の線分の道のり計算済み点(左右線分間の鉛直線分)上(内側)
                    value = Math.Line.Lerp(p[13], p[5], interpolater).ToString();
                }
                else if (pn == "OnLineTopOfLower") {
                    // 記号付きO型鋼の線点の道のり計算済み点(基準線)上
                    value = Math.Line.Lerp(p[10], p[2], interpolater).ToString();
                }
                else if (pn == "OnLineTopOfLowerIn") {
                    // 記号付きO型鋼の線点の道のり計算済み点(基準線)上(内側)
                    value = Math.Line.Lerp(p[14], p[6], interpolater).ToString();
                }
                else if (pn == "OnLineCenter") {
                    // 記号付きO型鋼の線点の道のり計算済み点(配置方向中心線)
                    value = Math.Line.Lerp(this.LeftPoint, this.RightPoint, interpolater).ToString();
                }
                else {
                    // An unknown name reports failure and leaves value unchanged.
                    return false;
                }
            }
            // Every recognised name ends here with value set, whether or not it carries a
            // bracketed ratio.
            return true;
        }

        /// <summary>
        /// プロパティの値を文字列で設定します。
        /// </summary>
        /// <param name="name">設定するプロパティ名</param>
        /// <param name="value">設定する値（数式を評価するパラメータ文字列）</param>
        /// <returns>
        /// プロパティの値を設定できたらtrueを、できなかった
        /// 場合はfalseを返します。
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value) {
            // The base class is tried first, as in GetParameter, but names here are compared
            // exactly as passed, without StringConvert.GetParameterName. Each branch goes through
            // the property setter, so rounding, change checks, backups and unit-weight lookups
            // apply just as for direct assignment. Read-only values such as Normal and Weight
            // return false.
            if (base.SetParameter(name, value)) {
                return true;
            }
            if (name == "Vector") {
                // 配置方向ベクトル
                Math.Point p = Math.Point.Parse(value);
                // Only the placement direction is set and YVector is left as it is.
                // SetNormalAndVector shows the way to change both axes.
                this.Vector = p;
            }
            else if (name == "YVector") {
                // Y軸ベクトル
                Math.Point p = Math.Point.Parse(value);
                this.YVector = p;
            }
            else if (name == "PenColor") {
                // 線色
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth") {
                // 線幅
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern") {
                // 線種
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType") {
                // ハッチングスタイルタイプ
                this.HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch") {
                // ハッチングピッチ
                this.HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth") {
                // ハッチングの線幅
                this.HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint") {
                // 描画オプション
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor") {
                // 色
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "Length") {
                // 長さ
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT") {
                // T寸法
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeA") {
                // A寸法
                this.SizeA = StringConvert.ToDouble(value);
            }
            else if (name == "SizeB") {
                // B寸法
                this.SizeB = StringConvert.ToDouble(value);
            }
            else if (name == "Height") {
                // 高さ
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "Height_NoCommand") {
                // 高さ
                this.Interval = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight") {
                // 階高からの上部高さ
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight") {
                // 階高からの下部高さ
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName") {
                // 基準階名
                this.BaseFloorName = value;
            }
            else if (name == "SteelSizeO") {
                // 記号付きO型鋼のフォーマットされたサイズ
                this.SteelSize = value;
            }
            else if (name == "CutTypeRightOfO") {
                // 右端部
                this.CutTypeRight = StringConvert.ToEnum<CutTypeFlag>(value);
            }
            else if (name == "CutAngleRight") {
                // 右端部の切れ込みの角度
                this.CutAngleRight = StringConvert.ToDouble(value);
            }
            else if (name == "CutTypeLeftOfO") {
                // 左端部
                this.CutTypeLeft = StringConvert.ToEnum<CutTypeFlag>(value);
            }
            else if (name == "CutAngleLeft") {
                // 左端部の切れ込みの角度
                this.CutAngleLeft = StringConvert.ToDouble(value);
            }
            else if (name == "HaveBrokenLine") {
                // 切れ線付きかどうか
                this.HaveBrokenLine = StringConvert.ToBoolean(value);
            }
            else {
                // BasePoint is handled in this last branch; any other name returns false.
                if (name == "BasePoint") {
                    // 基点
                    Math.Point p = Math.Point.Parse(value);
                    this.BasePoint = p;
                }
                else {
                    return false;
                }
            }
            return true;
        }

        /// <summary>データのチェックをします</summary>
        /// <param name="errs">エラーの格納されるコレクション</param>
        /// <returns>問題ない場合はtrue、問題がある場合はfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs) {
            // Every check runs instead of stopping at the first failure, so errs collects all the
            // messages. errs may be null when only the result is wanted. Sizes below 0.01 count as
            // zero or negative.
            bool result = true;

            if (this.Depth < 0.01) {
                result = false;
                if (errs != null) {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }

            if (this.Thickness < 0.01) {
                result = false;
                if (errs != null) {
                    errs.Add("サイズtに0以下の数値は指定できません");
                }
            }

            if (this.SizeA < 0.01) {
                result = false;
                if (errs != null) {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }

            if (this.SizeB < 0.01) {
                result = false;
                if (errs != null) {
                    errs.Add("サイズBに0以下の数値は指定できません");
                }
            }

            // A and B must each be at least twice the wall thickness. With t 3.2, an A of 6 fails
            // (6 < 6.4) while an A of 6.4 passes.
            if (this.SizeA < this.Thickness * 2) {
                result = false;
                if (errs != null) {
                    errs.Add("サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります");
                }
            }

            if (this.SizeB < this.Thickness * 2) {
                result = false;
                if (errs != null) {
                    errs.Add("サイズBとサイズtの関係は、サイズBがサイズtの二倍以上である必要があります");
                }
            }

            // Only angles above 75 are rejected. ModifyAngle clamps tracker input to the same
            // limit, but values set through CutAngleLeft, CutAngleRight or SetParameter are not
            // clamped and are caught here.
            if (this.CutAngleLeft > 75.0 || this.CutAngleRight > 75.0) {
                result = false;
                if (errs != null) {
                    errs.Add("傾き角度に75より大きい数値は指定できません");
                }
            }
            return result;
        }

        /// <summary>
        /// パラメータリンクにておいて静的に利用できるプロパティ名のコレクションを取得する
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink() {
            // Extends the base list with Design, Route, EdgeCut, Display and FormatedString names.
            // The part after each dot is a name handled in GetParameter; for example, Length maps
            // to Depth and SteelSizeO to SteelSize.
            StringCollection sc = base.GetParameterNamesOfParameterLink();
            // 以下Design
            sc.Add("Design.PenColor");
            sc.Add("Design.PenWidth");
            sc.Add("Design.PenPattern");
            sc.Add("Design.HatchStyleType");
            sc.Add("Design.HatchPitch");
            sc.Add("Design.HatchWidth");
            sc.Add("Design.Paint");
            sc.Add("Design.CGColor");
            // 以上Design
            // 以下Route
            sc.Add("Route.Length");
            sc.Add("Route.Height_NoCommand");
            sc.Add("Route.TopHeight");
            sc.Add("Route.BottomHeight");
            sc.Add("Route.BaseFloorName");
            sc.Add("Route.Weight");
            sc.Add("Route.SteelSizeO");
            // 以上Route
            // 以下EdgeCut
            sc.Add("EdgeCut.CutTypeRightOfO");
            sc.Add("EdgeCut.CutAngleRight");
            sc.Add("EdgeCut.CutTypeLeftOfO");
            sc.Add("EdgeCut.CutAngleLeft");
            // 以上EdgeCut
            // 以下Display
            sc.Add("Display.HaveBrokenLine");
            // 以上Display
            // 以下FormatedString
            sc.Add("FormatedString.FormatedSize");
            return sc;
        }

        /// <summary>プロパティの識別子のコレクションを取得する</summary>
        /// <returns>記号付きO型鋼のプロパティの識別子取得</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
            // This is the same list as GetParameterNamesOfParameterLink plus Geometry.BasePoint. A
            // property added to one list generally belongs in the other as well.
            StringCollection sc = base.GetPropertyIDs(arg);
            // 以下Design
            sc.Add("Design.PenColor");
            sc.Add("Design.PenWidth");
            sc.Add("Design.PenPattern");
            sc.Add("Design.HatchStyleType");
            sc.Add("Design.HatchPitch");
            sc.Add("Design.HatchWidth");
            sc.Add("Design.Paint");
            sc.Add("Design.CGColor");
            // 以上Design
            // 以下Route
            sc.Add("Route.Length");
            sc.Add("Route.Height_NoCommand");
            sc.Add("Route.TopHeight");
            sc.Add("Route.BottomHeight");
            sc.Add("Route.BaseFloorName");
            sc.Add("Route.Weight");
            sc.Add("Route.SteelSizeO");
            // 以上Route
            // 以下EdgeCut
            sc.Add("EdgeCut.CutTypeRightOfO");
            sc.Add("EdgeCut.CutAngleRight");
            sc.Add("EdgeCut.CutTypeLeftOfO");
            sc.Add("EdgeCut.CutAngleLeft");
            // 以上EdgeCut
            // 以下Display
            sc.Add("Display.HaveBrokenLine");
            // 以上Display
            // 以下FormatedString
            sc.Add("FormatedString.FormatedSize");
            // 以上FormatedString
            // 以下Geometry
            sc.Add("Geometry.BasePoint");
            // 以上Geometry
            return sc;
        }

        /// <summary>測定寸法の識別子のコレクションを取得する</summary>
        /// <returns>記号付きO型鋼の測定寸法の識別子取得</returns>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg) {
            // Offers four outer longitudinal edges as measurable lines. Each of their names is
            // handled by GetParameter and also registered by CreateSearchPoints.
            StringCollection sc = new StringCollection();

            sc.Add("Line." + "OnLineTopOfUpper");
            sc.Add("Line." + "OnLineBottomOfUpper");

            sc.Add("Line." + "OnLineTopOfLower");
            sc.Add("Line." + "OnLineBottomOfLower");

            return sc;
        }

        /// <summary>
        /// けがき図を取得する
        /// </summary>
        /// <returns>けがき図</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {
            // A null basic entity from the base class means nothing is drawn.
            DrawEntity plan = base.CreateBasicDrawEntity(drawingSurface);
            if (plan == null) {
                return null;
            }

            Primitive p;
            // dispColor keeps the default Color unless check mode is on, in which case it becomes
            // the check colour for BasePoint.
            System.Drawing.Color dispColor = new System.Drawing.Color();
            if (this.CheckMode) {
                dispColor = base.GetDisplayCheckColor(this.BasePoint);
            }

            bool clipped = false;
            // Clipping is checked only for normal drawing. When the plan uses a temporary colour,
            // clipCheck is false.
            bool tempDrawing = (plan.TemporaryColor) ? false : true;
            PrimitiveList list = this.GetPrimitives(drawingSurface, tempDrawing, ref clipped);

            // クリップされていて、クリップされた部分を表示する設定の場合は
            // クリップしない描画データを隠線なしで色を変えて表示する。
            if (clipped == true && this.IsShowClipped(drawingSurface)) {
                // When clipping happened and the surface shows clipped parts, the unclipped shape
                // is added first. It is drawn from clones with hidden-line removal off and pen
                // colour 1000, and the clipped pieces are added after it.
                foreach (Primitive pc in this.GetPrimitives(drawingSurface, false)) {
                    p = pc.Clone();
                    p.HL_NoneHiddenLine = true;
                    p.SetPenColor((short)1000);
                    p.AddDrawItemsToDrawEntity(plan, drawingSurface);
                }
            }


            foreach (Primitive pc in list) {
                p = pc;
                //半透過設定されている場合はチェックモード確認設定を考慮し、現在のカラーから
                //設定された色を取得しプリミティブに入力
                base.GetDrawingsComparisonAndCheckModePrimitive(p, dispColor).AddDrawItemsToDrawEntity(plan, drawingSurface);
            }
            return plan;
        }

        /// <summary>
        /// Export uses the clipped primitives. Each one is cloned so that setting the check-mode
        /// pen colour does not alter the entity's own primitive, which GetPrimitives may return
        /// directly.
        /// </summary>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface) {
            // けがき図のExportPrimitivesを取得
            ExportPrimitives exportPrimitives = base.CreateBasicExportPrimitives(drawingSurface);
            if (exportPrimitives == null) {
                return null;
            }

            Primitive p;

            System.Drawing.Color dispColor = new System.Drawing.Color();
            if (this.CheckMode) {
                dispColor = base.GetDisplayCheckColor(this.BasePoint);
            }

            foreach (Primitive pc in this.GetPrimitives(drawingSurface, true)) {
                p = pc.Clone();

                if (this.CheckMode) {
                    p.SetPenColor(dispColor);
                }
                exportPrimitives.Add(p);
            }

            return exportPrimitives;
        }

        /// <summary>
        /// サーチポイントを取得する。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>サーチポイント</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {

            SearchPoints searchPoints = new SearchPoints();

            // Ten named snap points come first: the eight outer corners and the two end centres,
            // LeftPoint and RightPoint.
            PointArray vertexes = this.primitive.Edges;

            Math.Point lowerRt = this.RightTopPointOfLower;
            Math.Point p = lowerRt;
            searchPoints.AddPoint("RightTopPointOfLower", p, drawingSurface);

            Math.Point lowerRb = this.RightBottomPointOfLower;
            p = lowerRb;
            searchPoints.AddPoint("RightBottomPointOfLower", p, drawingSurface);

            Math.Point lowerLt = this.LeftTopPointOfLower;
            p = lowerLt;
            searchPoints.AddPoint("LeftTopPointOfLower", p, drawingSurface);

            Math.Point lowerLb = this.LeftBottomPointOfLower;
            p = lowerLb;
            searchPoints.AddPoint("LeftBottomPointOfLower", p, drawingSurface);

            Math.Point upperRt = this.RightTopPointOfUpper;
            p = upperRt;
            searchPoints.AddPoint("RightTopPointOfUpper", p, drawingSurface);

            Math.Point upperRb = this.RightBottomPointOfUpper;
            p = upperRb;
            searchPoints.AddPoint("RightBottomPointOfUpper", p, drawingSurface);

            Math.Point upperLt = this.LeftTopPointOfUpper;
            p = upperLt;
            searchPoints.AddPoint("LeftTopPointOfUpper", p, drawingSurface);

            Math.Point upperLb = this.LeftBottomPointOfUpper;
            p = upperLb;
            searchPoints.AddPoint("LeftBottomPointOfUpper", p, drawingSurface);

            Math.Point upperLeft = this.LeftPoint;
            p = upperLeft;
            searchPoints.AddPoint("LeftPoint", p, drawingSurface);

            Math.Point upperRight = this.RightPoint;
            p = upperRight;
            searchPoints.AddPoint("RightPoint", p, drawingSurface);

            // The on-line search lines take their Edges endpoints in the same order as the
            // matching GetParameter branches. They cover the outer edges, their In counterparts,
            // the four middle longitudinal edges with their In versions, and finally the line from
            // LeftPoint to RightPoint.
            Math.Point rb_p2 = vertexes[3];
            Math.Point rb_p1 = vertexes[2];
            Math.Line rb_Line = new Math.Line(rb_p1, rb_p2);
            searchPoints.AddOnLine("OnLineRightOfLower", rb_Line, drawingSurface);

            Math.Point rb_p4 = vertexes[2];
            Math.Point rb_p3 = vertexes[10];
            Math.Line rt_Line = new Math.Line(rb_p3, rb_p4);
            searchPoints.AddOnLine("OnLineTopOfLower", rt_Line, drawingSurface);

            Math.Point lb_p2 = vertexes[11];
            Math.Point lb_p1 = vertexes[10];
            Math.Line lb_Line = new Math.Line(lb_p1, lb_p2);
            searchPoints.AddOnLine("OnLineLeftOfLower", lb_Line, drawingSurface);

            Math.Point lt_p4 = vertexes[3];
            Math.Point lt_p3 = vertexes[11];
            Math.Line lt_Line = new Math.Line(lt_p3, lt_p4);
            searchPoints.AddOnLine("OnLineBottomOfLower", lt_Line, drawingSurface);

            Math.Point ru_p2 = vertexes[0];
            Math.Point ru_p1 = vertexes[1];
            Math.Line ru_Line = new Math.Line(ru_p1, ru_p2);
            searchPoints.AddOnLine("OnLineRightOfUpper", ru_Line, drawingSurface);

            Math.Point ru_p4 = vertexes[1];
            Math.Point ru_p3 = vertexes[9];
            Math.Line lu_Line2 = new Math.Line(ru_p3, ru_p4);
            searchPoints.AddOnLine("OnLineTopOfUpper", lu_Line2, drawingSurface);

            Math.Point ld_p2 = vertexes[8];
            Math.Point ld_p1 = vertexes[9];
            Math.Line lu_Line1 = new Math.Line(ld_p1, ld_p2);
            searchPoints.AddOnLine("OnLineLeftOfUpper", lu_Line1, drawingSurface);

            Math.Point rd_p4 = vertexes[0];
            Math.Point rd_p3 = vertexes[8];
            Math.Line ld_Line = new Math.Line(rd_p3, rd_p4);
            searchPoints.AddOnLine("OnLineBottomOfUpper", ld_Line, drawingSurface);

            Math.Point rb_in_p2 = vertexes[7];
            Math.Point rb_in_p1 = vertexes[6];
            Math.Line rb_in_Line = new Math.Line(rb_in_p1, rb_in_p2);
            searchPoints.AddOnLine("OnLineRightOfLowerIn", rb_in_Line, drawingSurface);

            Math.Point rb_in_p4 = vertexes[6];
            Math.Point rb_in_p3 = vertexes[14];
            Math.Line rt_in_Line = new Math.Line(rb_in_p3, rb_in_p4);
            searchPoints.AddOnLine("OnLineTopOfLowerIn", rt_in_Line, drawingSurface);

            Math.Point lb_in_p2 = vertexes[15];
            Math.Point lb_in_p1 = vertexes[14];
            Math.Line lb_in_Line = new Math.Line(lb_in_p1, lb_in_p2);
            searchPoints.AddOnLine("OnLineLeftOfLowerIn", lb_in_Line, drawingSurface);

            Math.Point lt_in_p4 = vertexes[7];
            Math.Point lt_in_p3 = vertexes[15];
            Math.Line lt_in_Line = new Math.Line(lt_in_p3, lt_in_p4);
            searchPoints.AddOnLine("OnLineBottomOfLowerIn", lt_in_Line, drawingSurface);

            Math.Point ru_in_p2 = vertexes[4];
            Math.Point ru_in_p1 = vertexes[5];
            Math.Line ru_in_Line = new Math.Line(ru_in_p1, ru_in_p2);
            searchPoints.AddOnLine("OnLineRightOfUpperIn", ru_in_Line, drawingSurface);

            Math.Point ru_in_p4 = vertexes[5];
            Math.Point ru_in_p3 = vertexes[13];
            Math.Line lu_in_Line2 = new Math.Line(ru_in_p3, ru_in_p4);
            searchPoints.AddOnLine("OnLineTopOfUpperIn", lu_in_Line2, drawingSurface);

            Math.Point ld_in_p2 = vertexes[12];
            Math.Point ld_in_p1 = vertexes[13];
            Math.Line lu_in_Line1 = new Math.Line(ld_in_p1, ld_in_p2);
            searchPoints.AddOnLine("OnLineLeftOfUpperIn", lu_in_Line1, drawingSurface);

            Math.Point rd_in_p4 = vertexes[4];
            Math.Point rd_in_p3 = vertexes[12];
            Math.Line ld_in_Line = new Math.Line(rd_in_p3, rd_in_p4);
            searchPoints.AddOnLine("OnLineBottomOfUpperIn", ld_in_Line, drawingSurface);

            Math.Point rbm_p2 = vertexes[3];
            Math.Point rbm_p1 = vertexes[0];
            Math.Line rbm_Line = new Math.Line(rbm_p1, rbm_p2);
            searchPoints.AddOnLine("OnLineRightOfMiddleBottom", rbm_Line, drawingSurface);

            Math.Point rtm_p2 = vertexes[2];
            Math.Point rtm_p1 = vertexes[1];
            Math.Line rtm_Line = new Math.Line(rtm_p1, rtm_p2);
            searchPoints.AddOnLine("OnLineRightOfMiddleTop", rtm_Line, drawingSurface);

            Math.Point ltm_p2 = vertexes[10];
            Math.Point ltm_p1 = vertexes[9];
            Math.Line ltm_Line = new Math.Line(ltm_p1, ltm_p2);
            searchPoints.AddOnLine("OnLineLeftOfMiddleTop", ltm_Line, drawingSurface);

            Math.Point lbm_p2 = vertexes[11];
            Math.Point lbm_p1 = vertexes[8];
            Math.Line lbm_Line = new Math.Line(lbm_p1, lbm_p2);
            searchPoints.AddOnLine("OnLineLeftOfMiddleBottom", lbm_Line, drawingSurface);

            Math.Point rbm_in_p2 = vertexes[7];
            Math.Point rbm_in_p1 = vertexes[4];
            Math.Line rbm_in_Line = new Math.Line(rbm_in_p1, rbm_in_p2);
            searchPoints.AddOnLine("OnLineRightOfMiddleBottomIn", rbm_in_Line, drawingSurface);

            Math.Point rtm_in_p2 = vertexes[6];
            Math.Point rtm_in_p1 = vertexes[5];
            Math.Line rtm_in_Line = new Math.Line(rtm_in_p1, rtm_in_p2);
            searchPoints.AddOnLine("OnLineRightOfMiddleTopIn", rtm_in_Line, drawingSurface);

            Math.Point ltm_in_p2 = vertexes[14];
            Math.Point ltm_in_p1 = vertexes[13];
            Math.Line ltm_in_Line = new Math.Line(ltm_in_p1, ltm_in_p2);
            searchPoints.AddOnLine("OnLineLeftOfMiddleTopIn", ltm_in_Line, drawingSurface);

            Math.Point lbm_in_p2 = vertexes[15];
            Math.Point lbm_in_p1 = vertexes[12];
            Math.Line lbm_in_Line = new Math.Line(lbm_in_p1, lbm_in_p2);
            searchPoints.AddOnLine("OnLineLeftOfMiddleBottomIn", lbm_in_Line, drawingSurface);

            p = this.RightPoint;
            Math.Point onBasisRightPoint = p;
            p = this.LeftPoint;
            Math.Line cl_L = new Math.Line(p, onBasisRightPoint);
            searchPoints.AddOnLine("OnLineCenter", cl_L, drawingSurface);

            return searchPoints;
        }

        /// <summary>
        /// 操作子を取得する。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>操作子</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
            // Adds length trackers at both ends and rotate and move trackers at BasePoint, then up
            // to four angle trackers per end.
            Trackers trackers = new Trackers();

            Tracker tracker;

            // 長さの変更
            Math.Point leftVector = this.Vector * -1d;
            // The left tracker moves along -Vector and the right one along Vector. ModifyOnAxis
            // compares the drag direction with the member axis to decide which end stays fixed.
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", this.LeftPoint, this.LeftPoint, leftVector);
            trackers.Add(tracker);

            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", this.RightPoint, this.RightPoint, this.Vector);
            trackers.Add(tracker);

            // 回転
            tracker = this.CreateRotateTracker(drawingSurface, this.BasePoint, this.GetRotateTrackerAngle(this.Normal, this.Vector, null));
            trackers.Add(tracker);

            // 移動
            tracker = this.CreateMoveTracker(drawingSurface, this.BasePoint);
            trackers.Add(tracker);

            PointArray vertexes = this.primitive.Edges;

            // Each end has two families of angle trackers: the Lower/Upper pair works across SizeB
            // along Normal, and the Top/Bottom pair works across SizeA along YVector. A family is
            // hidden only when that end has a non-zero angle and its cut belongs to the other
            // family, so an end with angle 0 shows all four trackers.
            if (this.CutAngleLeft == 0 || (this.CutTypeLeft != SteelOfOType.CutTypeFlag.Top && this.CutTypeLeft != SteelOfOType.CutTypeFlag.Bottom)) {
                double factorLength = this.SizeB * 0.25;
                Math.Point direction;

                // 配置方向の変更
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Lower) {
                    direction = this.Vector;
                }
                else {
                    direction = -this.Vector;
                }

                Math.Point lowerMiddlePoint = (vertexes[11] + vertexes[10]) / 2;
                Math.Point upperMiddlePoint = (vertexes[8] + vertexes[9]) / 2;

                // Each handle sits a quarter of the section size from the middle of the end,
                // shifted along the member by tan(angle) times that distance. With SizeB 100 (a
                // factor of 25) and 30 degrees, the shift is about 14.4.
                Math.Point normalOfSpaceAngle = direction * factorLength * System.Math.Tan(Angle.ToRadian(this.CutAngleLeft));
                Math.Point opposite = this.Normal * factorLength;

                // The name passed here is the one ModifyAngle switches on, so tracker names and
                // ModifyAngle branches have to match exactly.
                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftLower", lowerMiddlePoint - opposite + normalOfSpaceAngle, upperMiddlePoint, -this.YVector, -this.Normal, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftUpper", upperMiddlePoint + opposite - normalOfSpaceAngle, lowerMiddlePoint, this.YVector, this.Normal, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }
            }
            // This is the SizeA family for the left end. It uses YVector for the offset and the
            // middle of the bottom and top outer edges (Edges 8/11 and 9/10) as anchors.
            if (this.CutAngleLeft == 0 || (this.CutTypeLeft != SteelOfOType.CutTypeFlag.Lower && this.CutTypeLeft != SteelOfOType.CutTypeFlag.Upper)) {
                double factorLength = this.SizeA * 0.25;
                Math.Point direction;

                // 配置方向の変更
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Bottom) {
                    direction = this.Vector;
                }
                else {
                    direction = -this.Vector;
                }

                Math.Point bottomMiddlePoint = (vertexes[8] + vertexes[11]) / 2;
                Math.Point topMiddlePoint = (vertexes[9] + vertexes[10]) / 2;

                Math.Point normalOfSpaceAngle = direction * factorLength * System.Math.Tan(Angle.ToRadian(this.CutAngleLeft));
                Math.Point opposite = this.YVector * factorLength;

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftBottom", bottomMiddlePoint - opposite + normalOfSpaceAngle, topMiddlePoint, this.Normal, -this.YVector, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftTop", topMiddlePoint + opposite - normalOfSpaceAngle, bottomMiddlePoint, -this.Normal, this.YVector, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }
            }
            // The right end mirrors the left. Its anchors come from Edges 0 to 3, and the
            // direction and axis signs are reversed because the right end faces along Vector.
            if (this.CutAngleRight == 0 || (this.CutTypeRight != SteelOfOType.CutTypeFlag.Top && this.CutTypeRight != SteelOfOType.CutTypeFlag.Bottom)) {
                double factorLength = this.SizeB * 0.25;
                Math.Point direction;

                // 配置方向の変更
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Lower) {
                    direction = -this.Vector;
                }
                else {
                    direction = this.Vector;
                }

                Math.Point lowerMiddlePoint = (vertexes[3] + vertexes[2]) / 2;
                Math.Point upperMiddlePoint = (vertexes[0] + vertexes[1]) / 2;

                Math.Point normalOfSpaceAngle = direction * factorLength * System.Math.Tan(Angle.ToRadian(this.CutAngleRight));
                Math.Point opposite = this.Normal * factorLength;

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleRightLower", lowerMiddlePoint - opposite + normalOfSpaceAngle, upperMiddlePoint, this.YVector, -this.Normal, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleRightUpper", upperMiddlePoint + opposite - normalOfSpaceAngle, lowerMiddlePoint, -this.YVector, this.Normal, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }
            }
            // This is the SizeA family for the right end, with anchors at the middles of Edges 0/3
            // and 1/2.
            if (this.CutAngleRight == 0 || (this.CutTypeRight != SteelOfOType.CutTypeFlag.Lower && this.CutTypeRight != SteelOfOType.CutTypeFlag.Upper)) {
                double factorLength = this.SizeA * 0.25;
                Math.Point direction;

                // 配置方向の変更
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Bottom) {
                    direction = -this.Vector;
                }
                else {
                    direction = this.Vector;
                }

                Math.Point bottomMiddlePoint = (vertexes[0] + vertexes[3]) / 2;
                Math.Point topMiddlePoint = (vertexes[1] + vertexes[2]) / 2;

                Math.Point normalOfSpaceAngle = direction * factorLength * System.Math.Tan(Angle.ToRadian(this.CutAngleRight));
                Math.Point opposite = this.YVector * factorLength;

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleRightBottom", bottomMiddlePoint - opposite + normalOfSpaceAngle, topMiddlePoint, -this.Normal, -this.YVector, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }

                tracker = this.CreateModifyAngleTracker(drawingSurface, "CutAngleRightTop", topMiddlePoint + opposite - normalOfSpaceAngle, bottomMiddlePoint, this.Normal, this.YVector, 0.0);
                if (tracker != null) {
                    tracker.ToolTipText = "端部の角度を変更します。";
                    tracker.Mode = TrackerMode.NormalXY;
                    trackers.Add(tracker);
                }
            }
            return trackers;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap) {
            // Hidden-line data uses the clipped primitives. When the entity is unclipped, the live
            // primitive's items are added directly.
            HiddenEntity hidden = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hidden == null) {
                return null;
            }

            foreach (Primitive item in this.GetPrimitives(drawingSurface, true)) {
                item.AddHiddenItemsToHiddenEntity(hidden, drawingSurface);
            }
            return hidden;
        }

        /// <summary>
        /// レイトレーシング図を取得する。
        /// </summary>
        /// <returns>レイトレーシング図</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {
            ShadingEntity shading = base.CreateBasicShadingEntity(shadingDocument);
            if (shading == null) {
                return null;
            }

            if (this.CheckMode) {
                // In check mode a clone is coloured, so the stored colour stays untouched. Shading
                // always works on the whole primitive, not on the clipped pieces.
                Primitive p = this.primitive.Clone();
                System.Drawing.Color pickReflectionColor = base.GetDisplayCheckColor(this.BasePoint);
                p.SetCGColor(pickReflectionColor);
                p.AddShadingItemsToShadingEntity(shading, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else {
                this.primitive.AddShadingItemsToShadingEntity(shading, (ShadingCreateSettings)shadingDocument.Settings);
            }

            return shading;
        }

        /// <summary>
        /// 外接矩形を取得する。
        /// IDrawingSurfaceを使用すると描画先の表示状態によって外接矩形が変化する場合のみ使用する。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>外接矩形</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface) {
            Box boundingBox = new Box();

            Math.Point point = this.BasePoint;
            boundingBox.Center = point;
            return boundingBox;
        }

        public override Box GetBoundingBox() {
            // The box is taken from the whole primitive; viewport clipping does not shrink it.
            Box boundingBox = this.primitive.GetBoundingBox();
            return boundingBox;
        }

        /// <summary>
        /// ビューポートクリップボックスに対して交差条件を満たしているかどうか判定する。
        /// </summary>
        /// <param name="clipBox">ビューポートクリップボックス </param>
        /// <returns>true：交差している false：交差していない</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox) {
            bool intersects = false;

            // Only the axis line from GetClipBaseLine is tested. It is the same line that
            // GetPrimitives trims.
            Math.Line baseLine = this.GetClipBaseLine();

            intersects = clipBox.Intersects(baseLine);
            return intersects;
        }

        public override Math.Point GetInterferenceNormal() {
            return this.Normal;
        }

        public override Math.Point GetInterferenceVector() {
            return this.Vector;
        }

        public virtual void Move(MoveArg arg) {
            // All geometry lives in the primitive, so moving it moves the entity, including
            // BasePoint and the edges.
            base.Backup();
            this.primitive.Move(arg.MoveVector);
        }

        public virtual void Rotate(RotateArg arg) {
            base.Backup();

            // Rotation is about arg.BasePoint: the primitive is translated so that point lies at
            // the origin, rotated, and translated back. Rotating (10,0,0) by 90 degrees about Z
            // around (5,0,0) gives (5,5,0). Scale and Reverse below use the same sequence.
            var point = -arg.BasePoint;
            this.primitive.Move(point);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
        }

        public virtual void Scale(ScaleArg arg) {
            base.Backup();

            var point = -arg.BasePoint;
            this.primitive.Move(point);
            // Scaling goes through the primitive only. UnitWeight is not looked up again here.
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
        }

        public virtual void Reverse(ReverseArg arg) {
            base.Backup();

            var point = -arg.BasePoint;
            this.primitive.Move(point);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MeasureMove(MeasureArg arg) {
            // Measuring between a point and itself is rejected. The backup happens before the
            // point lookups, so a later false return still leaves an undo step.
            if (arg.BasePointName == arg.MovePointName) {
                return false;
            }
            base.Backup();

            string valueString = null;
            // Both names must be answered by GetParameter with a point string. The two points are
            // parsed back from those strings.
            if (!this.GetParameter(arg.BasePointName, ref valueString)) {
                return false;
            }
            Math.Point bp = Math.Point.Parse(valueString);

            if (!this.GetParameter(arg.MovePointName, ref valueString)) {
                return false;
            }
            Math.Point mp = Math.Point.Parse(valueString);

            Math.Point vector = this.Vector;
            Math.Point normal = this.Normal;
            // The plane of the measurement decides which sizes change: XY resizes the length and
            // A, and XZ resizes B. YZ and single-axis measurements return false.
            switch (arg.GetAxisType(normal, vector)) {
                case MeasureArg.AxisTypes.AXIS_XY: {
                        // The rectangle models the Depth by SizeA face, centred at BasePoint in
                        // the Normal/Vector plane. MeasureMoveRectangle moves the picked point and
                        // updates the rectangle.
                        Math.Rectangle rect = new Math.Rectangle();
                        rect.Center = this.BasePoint;
                        rect.Width = this.Depth;
                        rect.Height = this.SizeA;
                        rect.Normal = normal;
                        rect.Vector = vector;
                        if (!arg.MeasureMoveRectangle(ref rect, bp, mp)) {
                            return false;
                        }
                        double th2 = this.Thickness * 2;
                        // A is clamped to at least twice the thickness; with t 3.2, a measured 5
                        // becomes 6.4.
                        if (rect.Height < th2) {
                            rect.Height = this.Thickness * 2;
                        }
                        this.Depth = rect.Width;
                        this.SizeA = rect.Height;
                        // The new BasePoint is the midpoint of rectangle edges 0 and 2.
                        Math.Point p1 = (rect.get_Edge(0) + rect.get_Edge(2)) / 2;
                        this.BasePoint = p1;
                    }
                    return true;

                case MeasureArg.AxisTypes.AXIS_XZ: {
                        Math.Rectangle rect = new Math.Rectangle();
                        // For B, the rectangle is the Depth by SizeB face, centred half SizeB from
                        // BasePoint against Normal, with YVector as its normal.
                        Math.Point p1 = -this.Normal * (this.SizeB * 0.5);
                        Math.Point center = this.BasePoint + p1;
                        rect.Center = center;
                        rect.Width = this.Depth;
                        rect.Height = this.SizeB;
                        Math.Point yv = this.YVector;
                        rect.Normal = yv;
                        rect.Vector = vector;
                        if (!arg.MeasureMoveRectangle(ref rect, bp, mp)) {
                            return false;
                        }
                        double rh = rect.Height;
                        if (rh < this.Thickness * 2) {
                            rh = this.Thickness * 2;
                        }
                        // When the moved point is on the Upper side, BasePoint shifts so that the
                        // face at BasePoint - Normal*SizeB stays put. For example, B going from
                        // 100 to 80 moves BasePoint 20 against Normal. The rectangle's width
                        // change is not applied in this plane.
                        if (arg.MovePointLabel.EndsWith("OfUpper")) {
                            Math.Point dp = this.Normal * (this.SizeB - rh);
                            Math.Point newBasePoint = this.BasePoint - dp;
                            this.BasePoint = newBasePoint;
                        }
                        this.SizeB = rh;
                    }
                    return true;

                case MeasureArg.AxisTypes.AXIS_YZ:
                    break;
                case MeasureArg.AxisTypes.AXIS_X:
                    break;
                case MeasureArg.AxisTypes.AXIS_Y:
                    break;
                case MeasureArg.AxisTypes.AXIS_Z:
                    break;
            }
            return false;
        }

        public virtual PrimitiveList CreatePrimitiveList() {
            // Returns a clone, unlike GetPrimitive, and ignores viewport clipping.
            PrimitiveList primitives = new PrimitiveList();
            primitives.Add(this.primitive.Clone());
            return primitives;
        }

        public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {
            base.Backup();
            if (arg.Name == "LeftPoint" || arg.Name == "RightPoint") {
                // A centre-based drag grows both ends, so the depth changes by twice arg.Value:
                // 1000 with a value of 50 becomes 1100. The new depth is written to the primitive
                // first only so GetMinSteelLength can test it. If the cuts would cross, the depth
                // is increased by the overlap before the Depth setter applies it.
                if (arg.basePointIsCenter) {
                    double beforeDepth = this.Depth;
                    double dif = arg.Value * 2.0;
                    double depth = beforeDepth + dif;
                    this.primitive.Depth = depth;
                    double minLength = this.GetMinSteelLength();
                    if (minLength < 0) {
                        depth = depth - minLength;
                    }
                    this.Depth = depth;
                }
                else {
                    // A one-end drag changes the depth by arg.Value and is tested the same way.
                    // The primitive's depth is then restored before the code decides which end
                    // moves.
                    double beforeDepth = this.Depth;
                    double dif = arg.Value;
                    double depth = beforeDepth + dif;
                    double bd = this.primitive.Depth;
                    this.primitive.Depth = depth;
                    double minLength = this.GetMinSteelLength();
                    this.primitive.Depth = bd;
                    if (minLength < 0) {
                        depth = depth - minLength;
                    }

                    Math.Point dp = this.StartPoint - this.EndPoint;
                    Math.Point dd = dp.UnitVector();// 配置方向の逆向き
                    // The drag direction is compared with -Vector, the direction from EndPoint to
                    // StartPoint. Near 90 degrees nothing is changed. Below 90 the drag is toward
                    // the start: BasePoint moves half the growth against Vector, so EndPoint stays
                    // fixed; growing 1000 to 1100 moves BasePoint 50 toward the start. Above 90,
                    // StartPoint stays fixed instead.
                    double curAngle = Math.Point.Angle(arg.Vector, dd);
                    curAngle = System.Math.Abs(Angle.Revise(curAngle));
                    if (!Calc.IsNearValue(curAngle, 90)) {
                        // 長さの変化量の半分だけ基点を配置方向に動かし長さを設定
                        var value = ((beforeDepth - depth) * 0.5);
                        if (curAngle < 90) {
                            Math.Point p1 = this.Vector * value;
                            Math.Point newPoint = this.BasePoint + p1;
                            this.BasePoint = newPoint;
                        }
                        else {
                            Math.Point p1 = this.Vector * value;
                            Math.Point newPoint = this.BasePoint - p1;
                            this.BasePoint = newPoint;
                        }

                        this.Depth = depth;
                    }
                }
            }
            else if (arg.Name == "CenterPointOfLower") {
                // The value is passed through Calc.GetAboveMinimumValue with the current B, and B
                // is then raised to at least twice the thickness. Each assignment goes through the
                // SizeB setter, so each one backs up and looks up the unit weight.
                double val = arg.Value;
                this.SizeB = Calc.GetAboveMinimumValue(false, this.SizeB, val);
                double th2 = this.Thickness * 2;
                if (this.SizeB < th2) {
                    this.SizeB = this.Thickness * 2;
                }
            }
            else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower" || arg.Name == "TopPointOfUpper" || arg.Name == "TopPointOfLower") {
                // For these four mid-edge names, the value is doubled before A is updated, and A
                // is then clamped to twice the thickness.
                double val = arg.Value * 2;

                this.SizeA = Calc.GetAboveMinimumValue(false, this.SizeA, val);
                double th2 = this.Thickness * 2;
                if (this.SizeA < th2) {
                    this.SizeA = this.Thickness * 2;
                }
            }
        }

        public virtual void ModifyAngle(ModifyAngleArg arg) {
            base.Backup();
            // Each branch sets one end's cut type and angle from an angle tracker. The angle is
            // clamped to ±75 degrees, and an existing cut on the opposite side of the same family
            // is undone first. GetMinSteelLength then checks for crossed cuts, and
            // ResetCutAngleLeft or ResetCutAngleRight finally turns a negative angle into a
            // positive one on the other side.
            double dif = 0;
            if (arg.Name == "CutAngleLeftLower") {
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                // Switching the left end from Upper to Lower removes tan(current angle) times
                // SizeB from Depth and moves BasePoint half that amount along Vector, so the right
                // end keeps its position. With 30 degrees and SizeB 100, Depth drops by 57.7 and
                // BasePoint moves 28.9.
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Upper) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * this.SizeB;
                    this.primitive.Depth -= dif;
                    this.BasePoint += this.Vector * dif / 2;
                }
                // The type is set through CutTypeLeft, which takes a backup. The angle is written
                // straight to the primitive so that the CutAngleLeft setter's rounding and reset
                // do not run yet.
                this.CutTypeLeft = CutTypeFlag.Lower;
                this.primitive.CutAngleOfUpper = angle;
                
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    // If the cuts now cross, the overlap cdif is taken off the cut's run and the
                    // angle is recomputed. With SizeB 100, a 60-degree request (run 173.2) and
                    // cdif -20, the new angle is atan(153.2 / 100), about 56.9 degrees.
                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeB;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeB));
                    }
                }
                this.primitive.CutAngleOfUpper = angle;

                this.ResetCutAngleLeft();
            }
            else if (arg.Name == "CutAngleLeftUpper") {
                // These are the same steps for the Upper side of the left end; an existing Lower
                // cut on that end is undone first.
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Lower) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * this.SizeB;
                    this.primitive.Depth -= dif;
                    this.BasePoint += this.Vector * dif / 2;
                }
                this.CutTypeLeft = CutTypeFlag.Upper;
                this.primitive.CutAngleOfUpper = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeB;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeB));
                    }
                }
                this.primitive.CutAngleOfUpper = angle;

                this.ResetCutAngleLeft();
            }
            else if (arg.Name == "CutAngleLeftTop") {
                // The Top and Bottom branches follow the same steps but measure runs across SizeA
                // instead of SizeB.
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Bottom) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * this.SizeA;
                    this.primitive.Depth -= dif;
                    this.BasePoint += this.Vector * dif / 2;
                }
                this.CutTypeLeft = CutTypeFlag.Top;
                this.primitive.CutAngleOfUpper = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeA;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeA));
                    }
                }
                this.primitive.CutAngleOfUpper = angle;

                this.ResetCutAngleLeft();
            }
            else if (arg.Name == "CutAngleLeftBottom") {
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeLeft == SteelOfOType.CutTypeFlag.Top) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * this.SizeA;
                    this.primitive.Depth -= dif;
                    this.BasePoint += this.Vector * dif / 2;
                }
                this.CutTypeLeft = CutTypeFlag.Bottom;
                this.primitive.CutAngleOfUpper = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeA;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeA));
                    }
                }
                this.primitive.CutAngleOfUpper = angle;

                this.ResetCutAngleLeft();
            }
            else if (arg.Name == "CutAngleRightLower") {
                // For the right end, BasePoint moves against Vector when an opposite cut is
                // undone, so the left end keeps its position. The angle lives in the primitive's
                // Lower cut fields.
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Upper) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * this.SizeB;
                    this.primitive.Depth -= dif;
                    this.BasePoint -= this.Vector * dif / 2;
                }
                this.CutTypeRight = CutTypeFlag.Lower;
                this.primitive.CutAngleOfLower = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeB;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeB));
                    }
                }
                this.primitive.CutAngleOfLower = angle;

                this.ResetCutAngleRight();
            }
            else if (arg.Name == "CutAngleRightUpper") {
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Lower) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * this.SizeB;
                    this.primitive.Depth -= dif;
                    this.BasePoint -= this.Vector * dif / 2;
                }
                this.CutTypeRight = CutTypeFlag.Upper;
                this.primitive.CutAngleOfLower = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeB;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeB));
                    }
                }
                this.primitive.CutAngleOfLower = angle;

                this.ResetCutAngleRight();
            }
            else if (arg.Name == "CutAngleRightTop") {
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Bottom) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * this.SizeA;
                    this.primitive.Depth -= dif;
                    this.BasePoint -= this.Vector * dif / 2;
                }
                this.CutTypeRight = CutTypeFlag.Top;
                this.primitive.CutAngleOfLower = angle;

                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeA;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeA));
                    }
                }
                this.primitive.CutAngleOfLower = angle;

                this.ResetCutAngleRight();
            }
            else if (arg.Name == "CutAngleRightBottom") {
                double angle = arg.Angle;
                if (angle > 75) {
                    angle = 75;
                }
                else if (angle < -75) {
                    angle = -75;
                }
                if (this.CutTypeRight == SteelOfOType.CutTypeFlag.Top) {
                    dif = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * this.SizeA;
                    this.primitive.Depth -= dif;
                    this.BasePoint -= this.Vector * dif / 2;
                }
                this.CutTypeRight = CutTypeFlag.Bottom;
                this.primitive.CutAngleOfLower = angle;
                {
                    // 長さを求める
                    double cdif = this.GetMinSteelLength();

                    if (cdif < 0) {
                        dif = System.Math.Tan(Angle.ToRadian(angle)) * this.SizeA;
                        angle = Angle.ToDegree(System.Math.Atan((dif + cdif) / this.SizeA));
                    }
                }
                this.primitive.CutAngleOfLower = angle;

                this.ResetCutAngleRight();
            }
        }
        #endregion
        #region IRouteInfomation メンバ
        public virtual Math.Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter) {
            // The midpoint of StartPoint and EndPoint works out to BasePoint moved SizeB/2 against
            // Normal.
            Math.Point bp = this.EndPoint;
            Math.Point m1 = (this.StartPoint + bp) * 0.5;
            return m1;
        }
        #endregion IRouteInfomation メンバ
        #region IFrameRoute メンバ
        public virtual Math.Point GetFrameRouteVector() {
            return this.Vector;
        }

        public virtual Math.Point GetFrameRouteNormal() {
            return this.Normal;
        }

        /// <summary>
        /// The frame shape reports A as its width and B as its height.
        /// </summary>
        public virtual double GetFrameShapeWidth() {
            return this.SizeA;
        }

        public virtual double GetFrameShapeHeight() {
            return this.SizeB;
        }

        public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment() {
            return ValleLia.Drawing.Text.Alignment.Left;
        }
        #endregion IFrameRoute メンバ
        #region IBaseAreaName メンバ
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsExpSelItem() {
            return true;
        }

        public override string GetExpSelFloor() {
            return this.BaseFloorName;
        }

        public override string GetExpSelGroup() {
            return this.EntityType;
        }

        public override string GetExpSelItem() {
            // Builds EntityType, a backslash and the size text, for example
            // General.SteelOfOType.SteelOfOType\100×50×3.2.
            string typeOfO = this.EntityType;
            string size = "×";

            string layerHierarchy = @"\";
            return typeOfO + layerHierarchy + this.SizeA + "×" + this.SizeB + size + this.Thickness;
        }
        #endregion IBaseAreaName メンバ
        #region IStretch メンバ
        public virtual void Stretch(StretchArg arg) {
            // StretchDirection reports whether this member is affected and sets b. When it returns
            // false, nothing changes.
            bool b = false;
            var direction = arg.SelectRange.StretchDirection(this.StartPoint, this.EndPoint, ref b);
            if (!direction) {
                return;
            }

            Math.Point p0 = this.StartPoint;
            Math.Point p = this.EndPoint;

            var ev = p - p0;
            var uv = ev.UnitVector();

            // Only the part of the move along StartPoint→EndPoint counts. b flips its sign, and as
            // traced below, b also decides which end moves.
            var mv = arg.MoveVector.ComponentsOfVector(uv);
            double dif;
            if (b) {
                dif = -mv;
            }
            else {
                dif = mv;
            }

            double depth = this.Depth + dif;
            double ed = this.GetEdgeLength();

            // The depth cannot drop below GetEdgeLength, the length the end cuts need. A result
            // that is still under 0.01 deletes the entity instead.
            if (depth < ed) {
                depth = ed;
            }

            if (depth < 0.01) {
                this.Delete();
            }
            else {
                // BasePoint moves by half the change. With b false it moves along Vector, so
                // StartPoint stays fixed: 1000 becoming 1200 moves BasePoint 100 along Vector.
                // With b true it moves the other way, and EndPoint stays fixed.
                Math.Point p1 = this.Vector * ((this.Depth - depth) * 0.5);

                Math.Point vp;
                if (b) {
                    vp = p1;
                }
                else {
                    vp = -p1;
                }

                var pp = this.BasePoint + vp;
                this.BasePoint = pp;
                this.Depth = depth;
            }
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity) {
            SteelOfOType steel = entity as SteelOfOType;
            if (ReferenceEquals(steel, null)) {
                return false;
            }
            // Shapes with different unit weights never match, even when their geometry is the
            // same.
            if (!Calc.IsNearValue(this.UnitWeight, steel.UnitWeight)) {
                return false;
            }

            ValleLia.Primitives.SteelOfOType p1 = this.primitive;
            ValleLia.Primitives.SteelOfOType p2 = steel.primitive;
            // External entities are compared at their placed position: a clone of the primitive is
            // moved by ExternalBasePoint, leaving the stored primitive untouched.
            if (this.IsExternal) {
                p1 = p1.Clone() as ValleLia.Primitives.SteelOfOType;
                Math.Point basePoint = this.ExternalBasePoint;
                p1.Move(basePoint);
            }
            if (steel.IsExternal) {
                p2 = p2.Clone() as ValleLia.Primitives.SteelOfOType;
                Math.Point basePoint = steel.ExternalBasePoint;
                p2.Move(basePoint);
            }
            // The primitives must agree within 0.001.
            if (!p1.IsNear(p2, 0.001)) {
                return false;
            }

            return true;
        }
        /// <summary>
        /// These get/set methods delegate to the matching properties, so the properties' rounding,
        /// change checks and backups still apply.
        /// </summary>
        public Math.Point GetNormal() {
            return this.Normal;
        }

        public Math.Point GetVector() {
            return this.Vector;
        }

        public void SetNormalAndVector(Math.Point normal, Math.Point vector) {
            // Vector is set from the argument, while normal is only used to build YVector as
            // normal × vector. The entity's Normal is not assigned here; it is read from the
            // primitive's YVector.
            this.Vector = vector;
            var yv = Math.Point.Cross(normal, vector);
            this.YVector = yv;
        }

        public Math.Point GetBasePoint() {
            return this.BasePoint;
        }

        public void SetBasePoint(Math.Point value) {
            this.BasePoint = value;
        }

        public double GetDepth() {
            return this.Depth;
        }

        public void SetDepth(double value) {
            this.Depth = value;
        }

        public string GetBaseFloorName() {
            return this.BaseFloorName;
        }

        public void SetBaseFloorName(string value) {
            this.BaseFloorName = value;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetHaveBrokenLine() {
            return this.HaveBrokenLine;
        }

        public void SetHaveBrokenLine([MarshalAs(UnmanagedType.U1)] bool value) {
            this.HaveBrokenLine = value;
        }

        public void SetHeightA(double value) {
            // SetHeightA, SetHeightB and SetDepthC map onto SizeA, SizeB and Thickness, so they
            // round the value and refresh UnitWeight just as those setters do.
            this.SizeA = value;
        }

        public void SetHeightB(double value) {
            this.SizeB = value;
        }

        public void SetDepthC(double value) {
            this.Thickness = value;
        }

        public void SetDepthD(double value) {

        }

        public void SetUnitWeight(double value) {
            this.UnitWeight = value;
        }

        public Tools.SteelSizeTable.Item GetSteelSizeTableItem() {
            // The item is built by round-tripping through the SteelSize text, so it carries
            // whatever Item.ToString and Item.Parse preserve.
            var item = Tools.SteelSizeTable.Item.Parse(this.SteelSize);
            return item;
        }

        public IPrimitive GetPrimitive() {
            // Returns the held primitive itself, not a clone. Changes made through it skip this
            // class's setters and the backups they take.
            return this.primitive;
        }
    }
}
