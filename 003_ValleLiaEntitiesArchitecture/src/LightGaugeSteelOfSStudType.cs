/*
 * Models one light-gauge steel stud as a drawing entity. All of its geometry and styling live in a
 * single SteelOfOType primitive, and most properties forward to it, rounding sizes and calling
 * base.Backup() only when a value actually changes. Heights are measured from a floor through
 * FloorHeightSetting and the optional baseFloorName, and they are edited by shifting BasePoint.Z.
 * Drawing, CAD export and hidden-line output all go through GetPrimitives, which clips the member
 * along GetClipBaseLine and emits shortened clones of the primitive. Search points and trackers
 * use names that GetParameter also recognises, so a picked point or line can be turned back into
 * coordinates by name.
 */
using System;
using System.Text;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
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
    /// 軽量鉄鋼スタッドの形鋼情報を持ったスチールをあらわすクラスです。
    /// </summary>
    [Serializable]
    public class LightGaugeSteelOfSStudType : CommonEntity
        , IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure
        , IModifyOnAxis, IDeleteRange, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IStretch
    {
        #region メンバ変数
      
        /// <summary>
        /// The one primitive that holds all the stud's geometry, style and cut settings. The
        /// constructor creates it and nothing later replaces it: Copy and Read fill it in place.
        /// Every coordinate property reads its Edges, and every edit operation mutates it directly
        /// or through the forwarding properties.
        /// </summary>
        private SteelOfOType primitive = null;

        /// <summary>
        /// Floor name chosen for this stud. When it is null or empty, the BaseFloorName getter
        /// works out a floor from BasePoint.Z on each read and leaves this field untouched, so the
        /// derived name is never stored.
        /// </summary>
        private string baseFloorName = null;

		#region 名前プロパティ用

        /// <summary>
        /// Put in front of the link text that GetDefaultItemNameLinkText builds for the default
        /// item name format.
        /// </summary>
        const string ItemNamePrefix = "";

		#endregion
		
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public LightGaugeSteelOfSStudType() : base()
        {
            // Creates the primitive up front so that every forwarding property can dereference it
            // without a null check.
            this.primitive = new SteelOfOType();
        }

        #endregion

		#region プロパティ
  
        /// <summary>
        /// 法線ベクトルを取得します。
        /// </summary>
        public Point Normal
        {
            // Maps the primitive's YVector straight through. The entity's three axes are a
            // relabelled set of the primitive's axes (see Vector and YVector), so the sign
            // conventions of the three properties must stay in step.
            get
            {
                try
                {
                    return this.primitive.YVector;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ベクトルを取得または設定します。
        /// </summary>
        public Point Vector
        {
            get
            {
                try
                {
                    // The entity's Vector is the negated primitive Normal. For example, a
                    // primitive Normal of (0,0,-1) reads as Vector (0,0,1).
                    return -this.primitive.Normal;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }

            set
            {
                try
                {
                    // Compares against the mapped getter, not the raw primitive value, so setting
                    // the current direction again neither backs up nor writes.
                    if (this.Vector == value)
                    {
                        return;
                    }
                    base.Backup();

                    // Negates before storing so that the getter gives back exactly what was set.
                    // Setting (1,0,0) stores primitive.Normal (-1,0,0), and the getter negates it
                    // back to (1,0,0).
                    Point v = -value;

                    this.primitive.Normal = v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Y方向のベクトルを取得または設定します。
        /// </summary>
        public Point YVector
        {
            get
            {
                try
                {
                    // The entity's YVector is the negated primitive Vector, mirroring how Vector
                    // is mapped onto primitive.Normal.
                    return -this.primitive.Vector;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }

            set
            {
                try
                {
                    if (this.YVector == value)
                    {
                        return;
                    }
                    base.Backup();

                    // Negated for the same round-trip reason as the Vector setter.
                    Point v = -value;

                    this.primitive.Vector = v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        #region デザイン

        /// <summary>
        /// ペン色を取得または設定します。
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                // Same pattern as the other style setters: an equal value returns early, so
                // base.Backup() runs only when the stored value really changes.
                if (this.primitive.PenColor == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.PenColor = value;
            }
        }

        /// <summary>
        /// ペンの太さを取得または設定します。
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.PenWidth = value;
            }
        }

        /// <summary>
        /// ペンの種類を取得または設定します。
        /// </summary>
        /// <remarks>
        /// 0 指定なし、1 実線、2 点線、3 破線、4 一点鎖線、5 二点鎖線
        /// </remarks>
        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.PenPattern = value;
            }
        }

        /// <summary>
        /// ハッチングスタイルを取得または設定します。
        /// </summary>
        /// <remarks>
        /// HatchStyles.Names[i] = 名前 が、
        /// HatchStyles.HatchPitches[i] = ピッチ が名前にかかれているピッチ、 
        /// HatchStyles.ArcharPitches[i] = ピッチ が建築学会のピッチに対応します。
        /// 例：
        /// 1-100.0     筋交（縞鋼板）  HatchPitches[1] = 100.4，ArcharPitches[1] = 100
        /// </remarks>
        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle == value)
                {
                    return;
                }
                base.Backup();

                // Stores the new style, then replaces any user pitch with the table pitch for that
                // style id. Choosing a style therefore always resets HatchPitch to the style's
                // standard value.
                this.primitive.HatchStyle = value;

                float pitch;
                short id = this.primitive.HatchStyle;
                pitch = Application.HatchStyles.GetHatchPitch(id);
                this.primitive.HatchPitch = pitch;
            }
        }

        /// <summary>
        /// ハッチングタイプを取得または設定します。
        /// </summary>
        /// <remarks>
        /// HatchStyles.Names[i] = 名前 が、
        /// HatchStyles.HatchPitches[i] = ピッチ が名前にかかれているピッチ、 
        /// HatchStyles.ArcharPitches[i] = ピッチ が建築学会のピッチに対応します。
        /// 例：
        /// 1-100.0     筋交（縞鋼板）  HatchPitches[1] = 100.4，ArcharPitches[1] = 100
        /// </remarks>
        public override short HatchStyleType
        {
            get
            {
                // The type is not stored. It is looked up each time from the current style id, so
                // it changes whenever HatchStyle or HatchPitch changes the id.
                short id = this.primitive.HatchStyle;
                short v = Application.HatchStyles.GetHatchStyleType(id);
                return v;
            }
            set
            {
                // Turns the requested type plus the current effective pitch into a concrete style
                // id, so changing the type tries to keep the pitch the user already sees.
                short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);

                if (this.primitive.HatchStyle == id)
                {
                    return;
                }
                base.Backup();

                this.primitive.HatchStyle = id;

                SteelOfOType p = this.primitive;
                short v = p.HatchStyle;
                // Fills in the table pitch only when a real style is chosen (id above 0) and no
                // usable pitch is stored (below 0.1). A pitch the user already set is kept.
                if (v > 0 && p.HatchPitch < 0.1f)
                {
                    float pitch = Application.HatchStyles.GetHatchPitch(v);
                    this.primitive.HatchPitch = pitch;
                }
            }
        }

        /// <summary>
        /// ハッチングピッチを取得または設定します。
        /// </summary>
        /// <remarks>
        /// ピッチ 例：ハッチングスタイル = "1-100.0     筋交（縞鋼板）"のピッチは100.4が一般的な値
        /// </remarks>
        public override float HatchPitch
        {
            get
            {
                // A stored pitch below 0.1 counts as unset, and the table pitch for the current
                // style is returned instead. With a stored 0 and a style whose table pitch is
                // 100.4, the getter returns 100.4.
                float pitch = this.primitive.HatchPitch;
                if (pitch < 0.1f)
                {
                    SteelOfOType p = this.primitive;
                    short id = p.HatchStyle;
                    pitch = Application.HatchStyles.GetHatchPitch(id);
                }
                return pitch;
            }
            set
            {
                // Values below 0.1 are ignored rather than stored, because the getter would read
                // them as unset anyway.
                if (this.primitive.HatchPitch == value || value < 0.1f)
                {
                    return;
                }
                base.Backup();

                this.primitive.HatchPitch = value;

                // Re-derives the style id from the unchanged type and the new pitch.
                // HatchStyleType is read here while the style id is still the old one, so the type
                // stays the same and only the id moves to the nearest matching pitch.
                this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
            }
        }

        /// <summary>
        /// ハッチング線の太さ
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short v = this.primitive.HatchWidth;
                // A stored width of 0 is reported as 1, so callers never get a zero hatch line
                // width.
                return (short)((v == 0) ? 1 : v);
            }
            set
            {
                // Zero is rejected to match the getter, which would report it as 1 anyway.
                if (this.primitive.HatchWidth == value || value == 0)
                {
                    return;
                }
                base.Backup();

                this.primitive.HatchWidth = value;
            }
        }

        /// <summary>
        /// 塗りつぶしを取得または設定します。
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                try
                {
                    return this.primitive.Paint;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    if (this.primitive.Paint == value)
                    {
                        return;
                    }
                    base.Backup();

                    this.primitive.Paint = value;

                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 照明演算用の色を取得または設定します。
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.CGColor = value;
            }
        }

        #endregion

        #region 内容管理

        /// <summary>
        /// 長さを取得または設定します
        /// </summary>
        public double Depth
        {
            get
            {
                return this.primitive.Depth;
            }
            set
            {
                // Rounds through Calc.RoundEntity before comparing, so a value that rounds to the
                // current depth is a no-op and never triggers a backup.
                value = Calc.RoundEntity(value);
                if (this.primitive.Depth == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.Depth = value;
            }
        }

        /// <summary>
        /// 厚さを取得または設定します
        /// </summary>
        public double Thickness
        {
            get
            {
                return this.primitive.Thickness;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.Thickness == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.Thickness = value;
            }
        }

        /// <summary>
        /// 寸法Aを取得または設定します
        /// </summary>
        public double SizeA
        {
            get
            {
                return this.primitive.SizeA;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Compares through the SizeA property, which reads the same primitive field as the
                // other setters compare against directly.
                if (this.SizeA == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.SizeA = value;
            }
        }

        /// <summary>
        /// 寸法Bを取得または設定します
        /// </summary>
        public double SizeB
        {
            get
            {
                return this.primitive.SizeB;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.SizeB == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.SizeB = value;
            }
        }

        /// <summary>
        /// 設定した床からフランジ下面までの高さ
        /// </summary>
        public double Interval
        {
            get
            {
                try
                {
                    Point zVector = Point.ZVector;
                    // The floor-based height only applies when the member's Vector is parallel to
                    // Z (angle near 0 or 180). For any other orientation, Interval is the same as
                    // IntervalFromTop.
                    double angle = Point.Angle(this.Vector, zVector);
                    if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180))
                    {
                        return this.IntervalFromTop;
                    }

                    Point basePoint = this.BasePoint;
                    // For a vertical member, the height is BasePoint.Z turned into a height above
                    // BaseFloorName by the floor height settings.
                    double v = this.FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, this.BaseFloorName);
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }

            set
            {
                // base.Backup() runs unconditionally here, unlike most setters, so even setting
                // the current height backs up.
                base.Backup();

                Point zVector = Point.ZVector;
                double angle = Point.Angle(this.Vector, zVector);
                if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180))
                {
                    this.IntervalFromTop = value;
                    return;
                }

                SteelOfOType p = this.primitive;
                // Moves the base point by the difference between the wanted and the current
                // height. With Interval 2400 and a value of 2500, BasePoint.Z rises by 100.
                // Reading this.Interval here goes through the same orientation test as the getter.
                double z = value - this.Interval;

                this.primitive.BasePoint.Z = p.BasePoint.Z + z;
            }
        }

        /// <summary>
        /// 設定した床から形鋼形状の最高高までの高さ
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                //形鋼座標リストは８つ

                //一番大きなzを抽出する
                Point top = this.PointArray[0];
                // Scans the eight corners that PointArray returns for the highest Z. The loop
                // bound of 8 depends on PointArray adding exactly eight points.
                for (int i = 1; i < 8; i++)
                {
                    Point vertex = this.PointArray[i];
                    // 最低高を基本点に別途設定しているがフランジ上面と下面の高さが異なる場合に対応
                    if (top.Z < vertex.Z)
                    {
                        top = this.PointArray[i];
                    }
                }
                // The highest corner Z is then expressed as a height above the stud's floor.
                double v = this.FloorHeightSetting.GetReviceHeightFromFloor(top.Z, this.BaseFloorName);
                return v;
            }

            set
            {
                value = Calc.RoundEntity(value);
                base.Backup();

                SteelOfOType p = this.primitive;
                // Shifts BasePoint.Z by the difference, so the highest corner lands at the
                // requested height. From 2700 to 2800 adds 100 to BasePoint.Z.
                double z = value - this.IntervalFromTop;
                this.primitive.BasePoint.Z = p.BasePoint.Z + z;
            }
        }

        /// <summary>
        /// 設定した床から形鋼形状の最低高までの高さ
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                //形鋼座標リストは８つ

                //一番小さなzを抽出する
                Point bottom = this.PointArray[0];
                // Same scan as IntervalFromTop, but it keeps the lowest Z among the eight corners.
                for (int i = 1; i < 8; i++)
                {
                    Point vertex = this.PointArray[i];
                    // 最低高を基本点に別途設定しているがフランジ上面と下面の高さが異なる場合に対応
                    if (bottom.Z > vertex.Z)
                    {
                        bottom = this.PointArray[i];
                    }
                }
                // The lowest corner Z is expressed as a height above the stud's floor.
                double v = this.FloorHeightSetting.GetReviceHeightFromFloor(bottom.Z, this.BaseFloorName);
                return v;
            }

            set
            {
                value = Calc.RoundEntity(value);
                base.Backup();

                SteelOfOType p = this.primitive;
                // Shifts BasePoint.Z so that the lowest corner lands at the requested height after
                // rounding.
                double z = value - this.IntervalFromBottom;
                this.primitive.BasePoint.Z = p.BasePoint.Z + z;
            }
        }

        /// <summary>
        /// 床名
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string v = this.baseFloorName;
                // A null or empty stored name makes GetReviceHeight look up the floor for
                // BasePoint.Z. It fills v by reference, and the returned height h is thrown away.
                if (string.IsNullOrEmpty(v))
                {
                    Point basePoint = this.BasePoint;
                    double h = 0;
                    this.FloorHeightSetting.GetReviceHeight(basePoint.Z, ref v, ref h);
                }
                return v;
            }
            set
            {
                // Storing null or an empty string goes back to deriving the floor from the base
                // point on each read.
                if (this.baseFloorName == value)
                {
                    return;
                }
                base.Backup();

                this.baseFloorName = value;
            }
        }

        /// <summary>
        /// 形鋼タイプを取得または設定します。
        /// </summary>
        public string LightGaugeSteelSize
        {
            get
            {
                // Packs the three sizes into a size table item only to format them: SizeA becomes
                // H, SizeB becomes B and Thickness becomes T.
                LightGaugeSteelSizeTable.Item i = new LightGaugeSteelSizeTable.Item();
                i.H = this.SizeA;
                i.B = this.SizeB;
                i.T = this.Thickness;
                string v = i.ToDisplayString();
                return v;
            }
            set
            {
                // Parses a size string into an item and writes each size through its own property.
                // Each one is rounded, and each one calls base.Backup() only if it actually
                // changed.
                ValleLia.Tools.LightGaugeSteelSizeTable.Item i = ValleLia.Tools.LightGaugeSteelSizeTable.Item.Parse(value);
                this.SizeA = i.H;
                this.SizeB = i.B;
                this.Thickness = i.T;
            }
        }

        /// <summary>
        /// 中抜け表示するかどうかを取得または設定します。
        /// true : する , false : しない
        /// </summary>
        public bool HaveBrokenLine
        {
            get
            {
                return this.primitive.HaveBrokenLine;
            }
            set
            {
                if (this.primitive.HaveBrokenLine == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.HaveBrokenLine = value;
            }
        }

        #endregion

        #region 情報連携

        /// <summary>
        /// 整形された要素名（部品名称相当）を取得します
        /// </summary>
        public string FormatedItemName
        {
            get
            {
                // The name format comes from application settings, falling back to the default
                // link text. The format is then expanded against this entity's own properties.
                string format = Application.Settings.GetString("StaticSettings.Architecture.NameFormatSStudLightGaugeSteel", GetDefaultItemNameLinkText());
                return base.GetPropertyTextByFormat(format);
            }
        }

        /// <summary>
        /// 整形されたサイズを取得します。
        /// </summary>
        public string FormatedSize
        {
            get
            {
                const string label = @"角形スタッド" + "　";
                const string strt = "t";

                // Builds the fixed label, then SizeA×SizeB×Thickness followed by "t". SizeA 50,
                // SizeB 45 and Thickness 0.8 give the label followed by "50×45×0.8t".
                string formatedSize = label 
                    + this.SizeA.ToString()
                    + "×"
                    + this.SizeB.ToString()
                    + "×"
                    + this.Thickness.ToString() + strt
                    ;
                return formatedSize;
            }
        }

		#endregion

 		#region Addin用座標プロパティ
	
        /// <summary>
        /// 基本点
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return this.primitive.BasePoint;
            }
            set
            {
                // Assigns the whole point only when it differs, so the backup is skipped for an
                // unchanged position.
                if (this.primitive.BasePoint == value)
                {
                    return;
                }
                base.Backup();

                this.primitive.BasePoint = value;
            }
        }
		
		/// <summary>
        /// 形鋼座標
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                try
                {
                    // Returns the eight outer corners in a fixed order: the lower four, then the
                    // upper four. IntervalFromTop and IntervalFromBottom read exactly indices 0 to
                    // 7 of this array.
                    PointArray pa = new PointArray();
                    Point v;
                    v = this.LeftTopPointOfLower;
                    pa.Add(v);
                    v = this.LeftBottomPointOfLower;
                    pa.Add(v);
                    v = this.RightTopPointOfLower;
                    pa.Add(v);
                    v = this.RightBottomPointOfLower;
                    pa.Add(v);
                    v = this.LeftTopPointOfUpper;
                    pa.Add(v);
                    v = this.LeftBottomPointOfUpper;
                    pa.Add(v);
                    v = this.RightTopPointOfUpper;
                    pa.Add(v);
                    v = this.RightBottomPointOfUpper;
                    pa.Add(v);
                    return pa;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 左上隅点下部
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                try
                {
                    // Each corner property maps to one fixed slot of primitive.Edges. The lower
                    // corners use slots 10, 11, 2 and 3, and the upper corners use slots 9, 8, 1
                    // and 0. GetMinSteelLength and CreateSearchPoints rely on these same slot
                    // numbers.
                    return this.primitive.Edges[10];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 左下隅点下部
        /// </summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                try
                {
                    return this.primitive.Edges[11];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右上隅点下部
        /// </summary>
        public Point RightTopPointOfLower
        {
            get
            {
                try
                {
                    return this.primitive.Edges[2];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右下隅点下部
        /// </summary>
        public Point RightBottomPointOfLower
        {
            get
            {
                try
                {
                    return this.primitive.Edges[3];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 左上隅点上部
        /// </summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                try
                {
                    return this.primitive.Edges[9];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// 左下隅点上部
        /// </summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                try
                {
                    return this.primitive.Edges[8];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右上隅点上部
        /// </summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                try
                {
                    return this.primitive.Edges[1];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右下隅点上部
        /// </summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                try
                {
                    return this.primitive.Edges[0];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 上部フランジの上端中点
        /// </summary>
        public Point TopPointOfUpper
        {
            get
            {
                try
                {
                    Point rt = this.RightTopPointOfUpper;
                    // Averages the two corners of the upper flange's top edge, giving the midpoint
                    // of that edge.
                    Point v = (this.LeftTopPointOfUpper + rt) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 上部フランジの底端中点
        /// </summary>
        public Point BottomPointOfUpper
        {
            get
            {
                try
                {
                    Point rb = this.RightBottomPointOfUpper;
                    Point v = (this.LeftBottomPointOfUpper + rb) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下のフランジの上端中点
        /// </summary>
        public Point TopPointOfLower
        {
            get
            {
                try
                {
                    Point rt = this.RightTopPointOfLower;
                    Point v = (this.LeftTopPointOfLower + rt) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下のフランジの底端中点
        /// </summary>
        public Point BottomPointOfLower
        {
            get
            {
                try
                {
                    Point rb = this.RightBottomPointOfLower;
                    Point v = (this.LeftBottomPointOfLower + rb) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下フランジビード部の中心
        /// </summary>
        public Point CenterPointOfLower
        {
            get
            {
                // Steps SizeB back along Normal from the base point. With BasePoint (0,0,0),
                // Normal (0,1,0) and SizeB 45, the result is (0,-45,0).
                Point tmp1 = this.Normal * this.SizeB;
                Point v = this.BasePoint - tmp1;
                return v;
            }
        }

        /// <summary>
        /// 左の折り返し部分の中央点
        /// </summary>
        public Point LeftPoint
        {
            get
            {
                Point a = this.LeftTopPointOfLower;
                Point b = this.LeftBottomPointOfUpper;
                // Midpoint between the lower flange's left top corner and the upper flange's left
                // bottom corner. ModifyOnAxis and the trackers use this name for the left end
                // handle.
                Point v = (b + a) / 2;
                return v;
            }
        }

        /// <summary>
        /// 右の折り返し部分の中央点
        /// </summary>
        public Point RightPoint
        {
            get
            {
                Point a = this.RightTopPointOfLower;
                Point b = this.RightBottomPointOfUpper;
                Point v = (b + a) / 2;
                return v;
            }
        }

        /// <summary>
        /// 上部フランジの左側の中点
        /// </summary>
        public Point LeftMiddlePointOfUpper
        {
            get
            {
                try
                {
                    Point a = this.LeftBottomPointOfUpper;
                    Point v = (this.LeftTopPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 上部フランジの右側の中点
        /// </summary>
        public Point RightMiddlePointOfUpper
        {
            get
            {
                try
                {
                    Point a = this.RightBottomPointOfUpper;
                    Point v = (this.RightTopPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下部フランジの左側の中点
        /// </summary>
        public Point LeftMiddlePointOfLower
        {
            get
            {
                try
                {
                    Point a = this.LeftBottomPointOfLower;
                    Point v = (this.LeftTopPointOfLower + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下部フランジの右側の中点
        /// </summary>
        public Point RightMiddlePointOfLower
        {
            get
            {
                try
                {
                    Point a = this.RightBottomPointOfLower;
                    Point v = (this.RightTopPointOfLower + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 左上隅点の高さを示す中点座標
        /// </summary>
        public Point LeftTopPointOfMiddle
        {
            get
            {
                try
                {
                    // Midway between the left top corners of the two flanges. This point and its
                    // three siblings below are the ends of the OnLineCenterOfTop and
                    // OnLineCenterOfBottom lines.
                    Point a = this.LeftTopPointOfLower;
                    Point v = (this.LeftTopPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右上隅点の高さを示す中点座標
        /// </summary>
        public Point RightTopPointOfMiddle
        {
            get
            {
                try
                {
                    Point a, v;
                    a = this.RightTopPointOfLower;
                    v = (this.RightTopPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 左下隅点の高さを示す中点座標
        /// </summary>
        public Point LeftBottomPointOfMiddle
        {
            get
            {
                try
                {
                    Point a = this.LeftBottomPointOfLower;
                    Point v = (this.LeftBottomPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 右下隅点の高さを示す中点座標
        /// </summary>
        public Point RightBottomPointOfMiddle
        {
            get
            {
                try
                {
                    Point a = this.RightBottomPointOfLower;
                    Point v = (this.RightBottomPointOfUpper + a) / 2;
                    return v;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 下フランジ上端線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightTopPointOfLower;
                // Interpolates from the left to the right end of the edge, so 0 gives
                // LeftTopPointOfLower and 1 gives RightTopPointOfLower. The other get_OnLine
                // methods work the same way on their own pair of corners.
                Point p = Line.Lerp(this.LeftTopPointOfLower, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 下フランジ底面線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightBottomPointOfLower;
                Point p = Line.Lerp(this.LeftBottomPointOfLower, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 下フランジ左側線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            try
            {
                Point v1 = this.LeftBottomPointOfLower;
                Point p = Line.Lerp(this.LeftTopPointOfLower, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 下フランジ右側線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightBottomPointOfLower;
                Point p = Line.Lerp(this.RightTopPointOfLower, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上フランジ上端線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightTopPointOfUpper;
                Point p = Line.Lerp(this.LeftTopPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上フランジ底面線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightBottomPointOfUpper;
                Point p = Line.Lerp(this.LeftBottomPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上フランジの左側線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            try
            {
                Point v1 = this.LeftBottomPointOfUpper;
                Point p = Line.Lerp(this.LeftTopPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上フランジの右側線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightBottomPointOfUpper;
                Point p = Line.Lerp(this.RightTopPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フランジ部分の左上線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            try
            {
                Point v1 = this.LeftTopPointOfLower;
                Point p = Line.Lerp(this.LeftTopPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フランジ部分の右上線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineRightTopPoint(double interpolater)
        {
            try
            {
                Point v1 = this.RightTopPointOfLower;
                Point p = Line.Lerp(this.RightTopPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フランジ部分の左下線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        public Point get_OnLineLeftBottomPoint(double interpolater)
        {
            try
            {
                Point v1 = this.LeftBottomPointOfLower;
                Point p = Line.Lerp(this.LeftBottomPointOfUpper, v1, interpolater);
                return p;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フランジ部分の右下線上の点を取得します
        /// </summary>
        /// <param name="interpolater">[0-1]で指定</param>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightBottomPoint")]
        public Point this[double interpolater]
        {
            get
            {
                // Exposed under the name OnLineRightBottomPoint through IndexerName. It
                // interpolates from the upper to the lower right bottom corner.
                Point v1 = this.RightBottomPointOfLower;
                Point p = Line.Lerp(this.RightBottomPointOfUpper, v1, interpolater);
                return p;
            }
        }

		#endregion

		#region Addin用追加座標プロパティ

        /// <summary>
        /// スタート座標を取得します
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                // The start point sits half the depth back along Vector and half of SizeB back
                // along Normal. With BasePoint at the origin, Vector (1,0,0), Normal (0,1,0),
                // Depth 3000 and SizeB 45, the result is (-1500,-22.5,0).
                Point tmp1 = this.Normal * this.SizeB * 0.5;
                Point tmp2 = this.Vector * this.Depth * 0.5;
                Point v = this.BasePoint - tmp2 - tmp1;
                return v;
            }
        }

        /// <summary>
        /// エンド座標を取得します
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                Point tmp1 = this.Normal * this.SizeB * 0.5;
                Point tmp2 = this.Vector * this.Depth * 0.5;
                // Mirrors StartPoint along Vector, giving (1500,-22.5,0) in the same example. So
                // EndPoint − StartPoint is always Vector × Depth.
                Point v = this.BasePoint + tmp2 - tmp1;
                return v;
            }
        }
        #endregion

        /// <summary>
        /// 切断タイプを取得します。
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // This stud always reports a top cut type, whatever its orientation, when it asks
                // GetClipLineResult for clipping.
                return ViewportClip.CutTypes.Top;
            }
        }

        #endregion

        #region メソッド 関数

        /// <summary>
        /// 最小鋼材長さを求める
        /// </summary>
        /// <returns>最小鋼材長さ </returns>
        protected double GetMinSteelLength()
        {
            // Pairs upper-slot edges 8, 9, 10 and 11 with slots 0, 1, 2 and 3 in order, so each
            // pair is one straight run along the member between its two end faces.
            int[] upperPointIndexs = new int[4] { 8, 9, 10, 11 };
            int[] lowerPointIndexs = new int[4] { 0, 1, 2, 3 };
            double v = double.MaxValue;
            PointArray es = this.primitive.Edges;
            Line line = new Line();
            for (int i = 0; i < upperPointIndexs.Length; i++)
            {
                Point p1 = es[upperPointIndexs[i]];
                Point p2 = es[lowerPointIndexs[i]];

                line.S = p1;
                line.E = p2;

                Point lineVector = line.Vector;
                Point vector = this.Vector;

                // 鋼材の傾きとラインベクトルの角度が90度を超える場合、（鋼材が-ベクトル方向を向いている）
                // 長さを負の値として扱う
                if (vector.Angle(lineVector) > 90)
                {
                    // A pair that runs against Vector counts as a negative length. The minimum can
                    // therefore be negative, which ModifyOnAxis checks for. Lengths 2900, 2950 and
                    // 3000 all along Vector return 2900, and a reversed run of 10 would return
                    // −10.
                    v = -line.Length() < v ? -line.Length() : v;
                }
                else
                {
                    v = line.Length() < v ? line.Length() : v;
                }
            }
            // The loop always runs four times, so the double.MaxValue start value is always
            // replaced by a real length.
            return v;
        }

        /// <summary>
        /// カット後の鋼材長さを求める
        /// </summary>
        /// <returns>カット後の鋼材長さ</returns>
        protected double GetEdgeLength()
        {
            // Depth minus the shortest run. With Depth 3000 and a shortest run of 2900, this
            // returns 100, which Stretch uses as the lower limit for a new depth.
            return this.Depth - this.GetMinSteelLength();
        }

        /// <summary>
        /// 平面図、立面図で鋼材の切断検討に使う基準線
        /// </summary>
        /// <remarks>表示断面の位置にかかわらず形鋼中心線のベースラインで処理する。</remarks>
        /// <returns></returns>
        private Line GetClipBaseLine()
        {
            SteelOfOType p = this.primitive;
            // Builds a line through the base point along the primitive Normal, spanning the full
            // Depth. It runs from BasePoint − Normal×Depth/2 to BasePoint + Normal×Depth/2. Both
            // GetPrimitives and IntersectsViewportClipBox clip against this same line.
            Point p1 = p.Normal * (p.Depth * 0.5);
            Point p0 = this.primitive.BasePoint + p1;

            p = this.primitive;
            Point v = p.Normal * (p.Depth * 0.5);
            Point v1 = this.primitive.BasePoint - v;

            Line line = new Line(v1, p0);
            return line;
        }

        /// <summary>
        /// 描画要素リストを取得します。
        /// </summary>
        /// <remarks>
        /// clipped:描画平面でclippedに基づく表示要素が変化する部材は、clippedフラグを立てる。
        /// 描画平面でclippedに基づく表示要素が変化しない部材は、clippedフラグを立てない。
        /// </remarks>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="clipCheck">true:clippedに基づく分割を行う，false:clippedに基づく分割を行わない</param>
        /// <param name="clipped">true:clippedに基づく表示要素が変化する</param>
        /// <returns>描画要素リスト</returns>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // Reset at the start so that every return path reports unclipped unless the cut branch
            // below runs.
            clipped = false;

            PrimitiveList v = new PrimitiveList();

            Line line = this.GetClipBaseLine();

            // clipCheck and clipped pass straight through to the base clipping helper. The list it
            // returns holds one result per visible piece of the base line, and each result carries
            // an SW code.
            ViewportClipBox.ClipLineResultList cutLines = this.GetClipLineResult(this.ClipCutType, this.IsPrivateViewport, line, drawingSurface, clipCheck, ref clipped);
            // レイヤによる非表示は、描画要素リストを返さない。
            if (cutLines.Count == 0)
            {
                // An empty list returns an empty primitive list, so callers simply draw nothing.
                return v;
            }
            // 断面で切断していない場合以外は、断面で切断した図形のリストを返す。
            if (!cutLines.ContainsSW(0))
            {
                // This branch runs only when no result has SW 0. Each result then produces its own
                // clone of the primitive, which is shortened to that piece.
                PointArray points = this.primitive.Edges;

                // The clone is shortened by moving the ends of this piece's line. SW 1 adjusts the
                // start, SW 2 adjusts the end, and SW 3 adjusts both.
                foreach (ViewportClipBox.ClipLineResult cutLine in cutLines)
                {
                    // 指定した鋼材を複製する。
                    SteelOfOType outPrim = (SteelOfOType)this.primitive.Clone();

                    Line cutLine2 = cutLine.Line;

                    if (cutLine.SW == 1 || cutLine.SW == 3)
                    {
                        bool startPointIsUpward = true;
                        // First tests edge slots 0 to 7. The first of them whose projection onto
                        // the cut line lies before S, measured along the negated primitive Normal,
                        // resets S to the member's own end and stops the scan.
                        int[] upSidePointIndices = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 };
                        for (int i = 0; i < upSidePointIndices.Length; i++)
                        {
                            if (startPointIsUpward == false)
                            {
                                break;                                
                            }                            
                            
                            // The index checks skip any slot outside the edge list, so a primitive
                            // with fewer edges simply contributes fewer points.
                            if (upSidePointIndices[i] >= 0)
                            {
                                int index1 = upSidePointIndices[i];
                                if (index1 < points.Count)
                                {
                                    // カットする形鋼の断面点
                                    Point point1 = points[index1];  
                                    // 断面点のクリップラインへの投影点
                                    Point vector2 = cutLine2.Project(point1) - cutLine2.S;                                    
                                    // Takes the signed component of the offset from S to the
                                    // projected point along −Normal. A negative value means the
                                    // projection falls before S.
                                    double angle = -this.primitive.Normal.ComponentsOfVector(vector2);                                     
                                    if (angle < 0)
                                    {
                                        SteelOfOType p10 = this.primitive;
                                        Point p11 = p10.Normal * (p10.Depth * 0.5);
                                        Point p12 = this.primitive.BasePoint - p11;
                                        // S goes back to BasePoint − Normal×Depth/2, the start of
                                        // GetClipBaseLine. The flag then ends the loop, so the
                                        // lower cut settings keep their values.
                                        cutLine2.S = p12;
                                        startPointIsUpward = false;
                                    }
                                }
                            }
                        }
                        // Reached only when no point of slots 0 to 7 projected before S. Here the
                        // clone's lower cut type and angle are cleared.
                        if (startPointIsUpward == true)
                        {
                            // カット角度不要であることを内包値にもたせる。
                            outPrim.CutTypeOfLower = 0;
                            // Then S is moved to each projection of slots 8 to 15 that lies behind
                            // it along Normal. The cut piece therefore starts at the farthest of
                            // those points.
                            outPrim.CutAngleOfLower = 0;

                            int[] downSidePointIndices = new int[8] { 8, 9, 10, 11, 12, 13, 14, 15 };
                            for (int i = 0; i < downSidePointIndices.Length; i++)
                            {
                                if (downSidePointIndices[i] >= 0)
                                {
                                    int index1 = downSidePointIndices[i];
                                    if (index1 < points.Count)
                                    {
                                        Point point1 = points[index1];
                                        Point project = cutLine2.Project(point1);
                                        Point clipSBaseToApoint1 = project - cutLine2.S;
                                        // Moves S to the projected point whenever that projection
                                        // lies on the negative Normal side of the current S.
                                        if (this.primitive.Normal.ComponentsOfVector(clipSBaseToApoint1) < 0)
                                        {
                                            cutLine2.S = project;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Same procedure for the end of the piece, with the roles of the two slot
                    // groups swapped and the projection signs reversed.
                    if (cutLine.SW == 2 || cutLine.SW == 3)
                    {
                        bool startPointIsUpward = true;
                        
                        // Tests slots 8 to 15. A projection before E along Normal resets E to
                        // BasePoint + Normal×Depth/2 and stops the scan.
                        int[] upSidePointIndices = new int[8] { 8, 9, 10, 11, 12, 13, 14, 15 };
                        for (int i = 0; i < upSidePointIndices.Length; i++)
                        {
                            if (startPointIsUpward == false)
                            {
                                break;
                            }
                            if (upSidePointIndices[i] >= 0)
                            {
                                int index1 = upSidePointIndices[i];
                                if (index1 < points.Count)
                                {
                                    Point line2ProjectB = points[index1];
                                    // 投影交点をもとめて、
                                    Point project = cutLine2.Project(line2ProjectB);
                                    // 線の末端点から投影点まで                                    
                                    Point clipStartBaseVector = project - cutLine2.E;
                                    // The sign convention is the reverse of the start side: a
                                    // positive component along Normal means the projection is past
                                    // E.
                                    double angle = this.primitive.Normal.ComponentsOfVector(clipStartBaseVector);
                                    if (angle < 0)
                                    {
                                        SteelOfOType p10 = this.primitive;
                                        Point p11 = p10.Normal * (p10.Depth * 0.5);                                        
                                        // This is the same end point as the end of
                                        // GetClipBaseLine, so an unclipped end keeps its full
                                        // length.
                                        cutLine2.E = this.primitive.BasePoint + p11;
                                        startPointIsUpward = false;
                                    }                                    
                                }
                            }
                        }
                        // When nothing from slots 8 to 15 projected before E, the clone's upper
                        // cut type and angle are cleared and E is extended over slots 0 to 7.
                        if (startPointIsUpward == true)
                        {
                            // カット角度不要であることを内包値にもたせる。
                            outPrim.CutTypeOfUpper = 0;
                            outPrim.CutAngleOfUpper = 0;

                            int[] downSidePointIndices = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 };
                            for (int i = 0; i < downSidePointIndices.Length; i++)
                            {
                                if (downSidePointIndices[i] >= 0)
                                {
                                    int index1 = downSidePointIndices[i];
                                    if (index1 < points.Count)
                                    {
                                        Point point1 = points[index1];                                        
                                        Point project = cutLine2.Project(point1);
                                        Point clipEndBaseVector = project - cutLine2.E;
                                        // Moves E to the projection of any slot 0 to 7 point that
                                        // lies before E along −Normal.
                                        if (-this.primitive.Normal.ComponentsOfVector(clipEndBaseVector) < 0)
                                        {
                                            cutLine2.E = project;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The clone's depth becomes the length of the adjusted cut line. A piece from
                    // 500 to 2000 along the line gets Depth 1500.
                    outPrim.Depth = cutLine2.Length();
                    
                    // 配置点を決める
                    Point cutLineEditMiddle = cutLine2.Middle;
                    // Re-centres the clone. The cut line's midpoint is projected onto the axis
                    // through the original base point along the primitive Normal, so a clone with
                    // Depth 1500 is centred on its own piece.
                    SteelOfOType p4 = this.primitive;
                    Point normalSecondPoint = p4.BasePoint + p4.Normal;                    
                    Point v2 = Line.Project(this.primitive.BasePoint, normalSecondPoint, cutLineEditMiddle);
                    outPrim.BasePoint = v2;
                    // 要素の追加。
                    v.Add(outPrim);
                }
                // Set only after the cut branch, so clipped is true whenever at least one piece
                // was produced from a non-zero SW result.
                clipped = true;
            }
            else
            {
                // With an SW 0 result, the primitive itself is added, not a clone. A caller that
                // changes list items must clone them first, as the export and comparison paths do.
                v.Add(this.primitive);
            }
            return v;
        }

        /// <summary>
        /// 描画要素リストを取得します。
        /// </summary>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        {
            // Wrapper for callers that don't need the clipped flag. The flag is still computed and
            // then dropped.
            bool clipped = false;
            return this.GetPrimitives(drawingSurface, clipCheck, ref clipped);
        }

        #endregion

        #region static
        /// <summary>
        /// リンク定義を文字列から取得します。
        /// </summary>
        /// <returns>リンク定義</returns>
        public new static string GetDefaultItemNameLinkText()
        {
            // Uses new static to hide the base class version. FormatedItemName passes this as the
            // default format when the setting is missing.
            return ItemNamePrefix + CommonEntity.GetLinkText("Parts.型番", "c0");
        }
        #endregion

        #region 基本メソッド
        
        /// <summary>
        /// 図面要素を管理するための要素タイプを取得します。
        /// </summary>
        public override string EntityType
        {
            get
            {
                // Fixed type key for this entity. GetExpSelGroup and GetExpSelItem also reuse it
                // as display text.
                return "Architecture.LightGaugeSteelOfSStudType.LightGaugeSteelOfSStudType";
            }
        }

        /// <summary>
        /// GUIDの設定を可能とするかどうかを取得します。
        /// </summary>
        public override bool EnableGUID
        {
            get
            {
                // These capability flags are constant true for every instance of this class.
                return true;
            }
        }

        /// <summary>
        /// 集計が可能かどうかを取得します。
        /// </summary>        
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 面積表が可能かどうかを取得します。
        /// </summary>        
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 集計表を行うための集計データのリストを取得します。
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="aggregateFile"></param>
        /// <returns></returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregateFile does not filter anything. Null is returned only when a file is
            // given and does not contain the stud group key.
            if (aggregateFile != null && aggregateFile.ContainsGroupKey("LightGaugeSteel_Wall.SStudType") == false)
            {
                return null;
            }

            AggregateDataLightGaugeSteel ad = new AggregateDataLightGaugeSteel();
            AggregateData[] v = { ad };
            ad.GroupKey = "LightGaugeSteel_Wall.SStudType";
            // The returned array always holds exactly this one entry, filled below.
            ad.AssortGroup = this.GetAggregateGroupName("LightGaugeSteel", "LightGaugeSteel_Wall.SStudType");

		    // A layer that can't be found leaves the layer column empty instead of failing.
		    Layer layer = this.FindLayer(this.LayerID);
			string layerName = "";
			if (layer != null)
			{
				layerName = layer.Name;
			}
            ad.Layer = layerName;
            ad.Floor = this.BaseFloorName;
            ad.Item = "角形スタッド";
            ad.Size = this.LightGaugeSteelSize;
            // The length is rounded to two decimals for the table. Depth 2999.995 becomes 3000.
            ad.Length = Calc.Round(this.Depth, 2);

            // Zone and custom property columns are filled by the base helper from arg before the
            // count is set.
            this.SetAggregateCustomPropertyZoneData(arg, ad);

            // Each stud contributes a count of 1, so the aggregate value is the number of studs in
            // the group.
            ad.Value = 1.0f;

            return  v;
        }


        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public override DbEntity Clone()
        {
            // Builds a fresh instance, which gets its own new primitive, and copies into it. The
            // clone never shares the source's primitive.
            LightGaugeSteelOfSStudType clone = new LightGaugeSteelOfSStudType();
            clone.Copy(this);

            return clone;
        }

        /// <summary>
        /// 図面要素のコピーに必要なデータをコピーします。
        /// </summary>
        /// <param name="sourceEntity">コピー元図面要素</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is copied first. The primitive and floor name are copied only when the
            // source is the same class, and other sources leave them as they were.
            base.Copy(sourceEntity);

            LightGaugeSteelOfSStudType e = sourceEntity as LightGaugeSteelOfSStudType;
            if (e != null)
            {
                this.primitive.Copy(e.primitive);
                this.baseFloorName = e.baseFloorName;
            }
        }

        /// <summary>
        /// reader から情報を取得します
        /// </summary>
        /// <param name="reader">リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // Reads the primitive with an empty key prefix and then the floor name. Write uses the
            // same prefix and the same key, so the two must change together.
            this.primitive.Read(reader, "");
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }

        /// <summary>
        /// writer へ情報を出力します
        /// </summary>
        /// <param name="writer">ライター</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // Writes the floor name field as stored, not the derived value, so a stud saved
            // without a floor keeps deriving it after it is read back.
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloorName);
        }

        #region パラメータ

        /// <summary>
        /// 指定したパラメータ名に合致するパラメータを取得します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータの値</param>
        /// <returns>true : 対象となるパラメータが存在する，false : 存在しない</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base parameters win. Only names the base class does not handle reach the
            // stud-specific lookup below.
            if (base.GetParameter(name, ref value) == true)
            {
                return true;
            }

            // Matching uses the normalised name. The raw name is still passed to the bracket
            // parser further down.
            string name2 = StringConvert.GetParameterName(name);

            if (name2 == "Normal")
            {
                value = this.Normal.ToString();
            }
            else if (name2 == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (name2 == "YVector")
            {
                value = this.YVector.ToString();
            }
            else if (name2 == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (name2 == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (name2 == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (name2 == "HatchStyleType")
            {
                value = this.HatchStyleType.ToString();
            }
            else if (name2 == "HatchPitch")
            {
                value = this.HatchPitch.ToString();
            }
            else if (name2 == "HatchWidth")
            {
                value = this.HatchWidth.ToString();
            }
            else if (name2 == "Paint")
            {
                value = ((PaintFlags)this.Paint).ToString();
            }
            else if (name2 == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (name2 == "LightGaugeSteelType")
            {
                // A fixed type label, not read from any stored value.
                value = "角形スタッド";
            }
            else if (name2 == "Length")
            {
                value = this.Depth.ToString();
            }
            else if (name2 == "SizeT")
            {
                value = this.Thickness.ToString();
            }
            else if (name2 == "SizeA")
            {
                value = this.SizeA.ToString();
            }
            else if (name2 == "SizeB")
            {
                value = this.SizeB.ToString();
            }
            else if (name2 == "Height")
            {
                // Height and Height_NoCommand return the same value. Both round Interval, so a
                // non-vertical stud reports its top height here.
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (name2 == "Height_NoCommand")
            {
                value = Calc.RoundEntity(this.Interval).ToString();
            }
            else if (name2 == "TopHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromTop).ToString();
            }
            else if (name2 == "BottomHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (name2 == "Height_Meter")
            {
                // The meter variants scale the rounded millimetre height by 0.001, so 2400 becomes
                // 2.4.
                value = (Calc.RoundEntity(this.Interval) * 0.001).ToString();
            }
            else if (name2 == "TopHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
            }
            else if (name2 == "BottomHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
            }
            else if (name2 == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (name2 == "LightGaugeSteelSizeSStud")
            {
                value = this.LightGaugeSteelSize;
            }
            else if (name2 == "HaveBrokenLine")
            {
                value = this.HaveBrokenLine.ToString();
            }
            else if (name2 == "OldFormatedSize")
            {
                // OldFormatedSize, FormatedSize, PartsItemName and 型番 all return the same
                // formatted size string.
                value = this.FormatedSize;
            }
            else if (name2 == "FormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (name2 == "PartsItemName")
            {
                value = this.FormatedSize;
            }
            else if (name2 == "名称")
            {
                // 名称 is the only name that goes through the configurable name format.
                value = this.FormatedItemName;
            }
            else if (name2 == "型番")
            {
                value = this.FormatedSize;
            }
            else if (name2 == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }

            #region 指定した要素の座標（定型プロパティ）

            else if (name2 == "LeftTopPointOfLower")
            {
                value = this.LeftTopPointOfLower.ToString();
            }
            else if (name2 == "LeftBottomPointOfLower")
            {
                value = this.LeftBottomPointOfLower.ToString();
            }
            else if (name2 == "RightTopPointOfLower")
            {
                value = this.RightTopPointOfLower.ToString();
            }
            else if (name2 == "RightBottomPointOfLower")
            {
                value = this.RightBottomPointOfLower.ToString();
            }
            else if (name2 == "LeftTopPointOfUpper")
            {
                value = this.LeftTopPointOfUpper.ToString();
            }
            else if (name2 == "LeftBottomPointOfUpper")
            {
                value = this.LeftBottomPointOfUpper.ToString();
            }
            else if (name2 == "RightTopPointOfUpper")
            {
                value = this.RightTopPointOfUpper.ToString();
            }
            else if (name2 == "RightBottomPointOfUpper")
            {
                value = this.RightBottomPointOfUpper.ToString();
            }
            else if (name2 == "BottomPointOfUpper")
            {
                value = this.BottomPointOfUpper.ToString();
            }
            else if (name2 == "TopPointOfLower")
            {
                value = this.TopPointOfLower.ToString();
            }
            else if (name2 == "BottomPointOfLower")
            {
                value = this.BottomPointOfLower.ToString();
            }
            else if (name2 == "LeftPoint")
            {
                value = this.LeftPoint.ToString();
            }
            else if (name2 == "RightPoint")
            {
                value = this.RightPoint.ToString();
            }
            #endregion

            #region ライン（定型プロパティ）

            else
            {
                // The ratio for the OnLine names is read from a bracketed part of the raw name,
                // with 0 passed as the default.
                double ratio = StringConvert.GetParameterBracketToDouble(name, 0);

                // Reads edge slots directly, including inner slots 4 to 7 and 12 to 15, which the
                // corner properties do not expose. Each branch pairs the same two slots as the
                // matching line in CreateSearchPoints.
                PointArray es = this.primitive.Edges;
                if (name2 == "OnLineRightOfUpper")
                {
                    Point port = es[0];
                    // With ratio 0 this returns es[1], and with ratio 1 it returns es[0]. A ratio
                    // of 0.5 gives the midpoint of the upper right side.
                    value = Line.Lerp(es[1], port, ratio).ToString();
                }
                else if (name2 == "OnLineRightOfUpperIn")
                {
                    Point point1 = es[4];
                    value = Line.Lerp(es[5], point1, ratio).ToString();
                }
                else if (name2 == "OnLineRightOfLower")
                {
                    Point port = es[3];
                    value = Line.Lerp(es[2], port, ratio).ToString();
                }
                else if (name2 == "OnLineRightOfLowerIn")
                {
                    Point point1 = es[7];
                    value = Line.Lerp(es[6], point1, ratio).ToString();
                }
                else if (name2 == "OnLineRightOfMiddleBottom")
                {
                    Point port = es[3];
                    value = Line.Lerp(es[0], port, ratio).ToString();

                }
                else if (name2 == "OnLineRightOfMiddleBottomIn")
                {
                    Point port = es[7];
                    value = Line.Lerp(es[4], port, ratio).ToString();

                }
                else if (name2 == "OnLineRightOfMiddleTop")
                {
                    Point port = es[2];
                    value = Line.Lerp(es[1], port, ratio).ToString();

                }
                else if (name2 == "OnLineRightOfMiddleTopIn")
                {
                    Point port = es[6];
                    value = Line.Lerp(es[5], port, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfUpper")
                {
                    Point port = es[8];
                    value = Line.Lerp(es[9], port, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfUpperIn")
                {
                    Point point1 = es[12];
                    value = Line.Lerp(es[13], point1, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfLower")
                {
                    Point point1 = es[11];
                    value = Line.Lerp(es[10], point1, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfLowerIn")
                {
                    Point port = es[15];
                    value = Line.Lerp(es[14], port, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfMiddleBottom")
                {
                    Point port = es[11];
                    value = Line.Lerp(es[8], port, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfMiddleBottomIn")
                {
                    Point port = es[15];
                    value = Line.Lerp(es[12], port, ratio).ToString();

                }

                else if (name2 == "OnLineLeftOfMiddleTop")
                {
                    Point port = es[10];
                    value = Line.Lerp(es[9], port, ratio).ToString();

                }
                else if (name2 == "OnLineLeftOfMiddleTopIn")
                {
                    Point port = es[14];
                    value = Line.Lerp(es[13], port, ratio).ToString();

                }
                else if (name2 == "OnLineBottomOfUpper")
                {
                    Point port = es[0];
                    value = Line.Lerp(es[8], port, ratio).ToString();

                }
                else if (name2 == "OnLineBottomOfUpperIn")
                {
                    Point port = es[4];
                    value = Line.Lerp(es[12], port, ratio).ToString();

                }
                else if (name2 == "OnLineBottomOfLower")
                {
                    Point port = es[3];
                    value = Line.Lerp(es[11], port, ratio).ToString();

                }
                else if (name2 == "OnLineBottomOfLowerIn")
                {
                    Point port = es[7];
                    value = Line.Lerp(es[15], port, ratio).ToString();

                }
                else if (name2 == "OnLineTopOfUpper")
                {
                    Point port = es[1];
                    value = Line.Lerp(es[9], port, ratio).ToString();

                }
                else if (name2 == "OnLineTopOfUpperIn")
                {
                    Point port = es[5];
                    value = Line.Lerp(es[13], port, ratio).ToString();

                }
                else if (name2 == "OnLineTopOfLower")
                {
                    Point port = es[2];
                    value = Line.Lerp(es[10], port, ratio).ToString();

                }
                else if (name2 == "OnLineTopOfLowerIn")
                {
                    Point port = es[6];
                    value = Line.Lerp(es[14], port, ratio).ToString();

                }
                else if (name2 == "OnLineCenter")
                {
                    // The centre lines are built from the derived midpoints, not from raw slots,
                    // so they move whenever any of their corners move.
                    Point port = this.RightPoint;
                    value = Line.Lerp(this.LeftPoint, port, ratio).ToString();

                }
                else if (name2 == "OnLineCenterOfUpper")
                {
                    Point port = this.RightMiddlePointOfUpper;
                    value = Line.Lerp(this.LeftMiddlePointOfUpper, port, ratio).ToString();

                }
                else if (name2 == "OnLineCenterOfLower")
                {
                    Point port = this.RightMiddlePointOfLower;
                    value = Line.Lerp(this.LeftMiddlePointOfLower, port, ratio).ToString();

                }
                else if (name2 == "OnLineCenterOfTop")
                {
                    Point port = this.RightTopPointOfMiddle;
                    value = Line.Lerp(this.LeftTopPointOfMiddle, port, ratio).ToString();

                }
                else if (name2 == "OnLineCenterOfBottom")
                {
                    Point port = this.RightBottomPointOfMiddle;
                    value = Line.Lerp(this.LeftBottomPointOfMiddle, port, ratio).ToString();

                }
                else
                {
                    // An unknown name returns false without assigning value.
                    return false;
                }
            }
            #endregion
            // Every matched branch falls through to here, so true means value now holds that
            // parameter's text.
            return true;
        }

        /// <summary>
        /// 指定したパラメータ名に合致するパラメータに値を設定します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">値</param>
        /// <returns>true : 対象となるパラメータが存在する，false : 存在しない</returns>
        public override bool SetParameter(string name, string value)
        {
            // As in GetParameter, base parameters are tried first.
            if (base.SetParameter(name, value) == true)
            {
                return true;
            }

            // Names are compared as given, without the GetParameterName normalisation that
            // GetParameter applies.
            if (name == "Vector")
            {
                // Goes through the Vector property, so the value is negated into the primitive and
                // an unchanged value is skipped. Normal has no setter branch.
                this.Vector = Point.Parse(value);
            }
            else if (name == "YVector")
            {
                this.YVector = Point.Parse(value);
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
            else if (name == "Length")
            {
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT")
            {
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeA")
            {
                this.SizeA = StringConvert.ToDouble(value);
            }
            else if (name == "SizeB")
            {
                this.SizeB = StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                // Height and Height_NoCommand both set Interval. On a non-vertical stud, that
                // moves the top height.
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
                // An empty string here makes the stud derive its floor from the base point again.
                this.BaseFloorName = value;
            }
            else if (name == "LightGaugeSteelSizeSStud")
            {
                // One size string updates SizeA, SizeB and Thickness together.
                this.LightGaugeSteelSize = value;
            }
            else if (name == "HaveBrokenLine")
            {
                this.HaveBrokenLine = StringConvert.ToBoolean(value);
            }

            else if (name == "BasePoint")
            {
                Point p = Point.Parse(value);
                this.BasePoint = p;
            }
            else
            {
                // Unknown names return false and change nothing.
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータの整合性チェックする引数 errs があれば必要
        /// </summary>
        /// <param name="errs">エラー情報</param>
        /// <returns>true : 整合性OK，false : 整合性NG</returns>        
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            // Every check runs even after one fails, so errs collects all problems at once. A null
            // errs still gives the pass or fail result.
            bool b = true;
            if (this.Depth < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            if (this.Thickness < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズtに0以下の数値は指定できません");
                }
            }
            if (this.SizeA < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }
            if (this.SizeB < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズBに0以下の数値は指定できません");
                }
            }
            // SizeA and SizeB must each be at least twice the thickness. With Thickness 1.0, a
            // SizeA of 1.5 fails and adds one message.
            double sizeAct = this.Thickness * 2;

            if (this.SizeA < sizeAct)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります");
                }
            }
            double sizeBct = this.Thickness * 2;
            if (this.SizeB < sizeBct)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズBとサイズtの関係は、サイズBがサイズtの二倍以上である必要があります");
                }
            }

            // True only if all six checks passed.
            return b;
        }

        /// <summary>
        /// パラメータリンク用名前一覧を取得します。
        /// </summary>
        /// <returns>パラメータリンク用名前一覧</returns>
        public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
        {
            // The link names reuse the property IDs but leave out Route.LightGaugeSteelType and
            // Geometry.BasePoint, which GetPropertyIDs adds.
            System.Collections.Specialized.StringCollection v = base.GetParameterNamesOfParameterLink();

            v.Add("Design.PenColor");
            v.Add("Design.PenWidth");
            v.Add("Design.PenPattern");
            v.Add("Design.HatchStyleType");
            v.Add("Design.HatchPitch");
            v.Add("Design.HatchWidth");
            v.Add("Design.Paint");
            v.Add("Design.CGColor");

            v.Add("Route.Length");

            v.Add("Route.Height_NoCommand");
            v.Add("Route.TopHeight");
            v.Add("Route.BottomHeight");
            v.Add("Route.BaseFloorName");
            v.Add("Route.LightGaugeSteelSizeSStud");
            v.Add("Display.HaveBrokenLine");
            v.Add("FormatedString.FormatedSize");

            return v;
        }

        /// <summary>
        /// 図面要素のプロパティIDの一覧を取得します。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>プロパティIDの一覧</returns>
        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            System.Collections.Specialized.StringCollection v = base.GetPropertyIDs(arg);

            v.Add("Design.PenColor");
            v.Add("Design.PenWidth");
            v.Add("Design.PenPattern");
            v.Add("Design.HatchStyleType");
            v.Add("Design.HatchPitch");
            v.Add("Design.HatchWidth");
            v.Add("Design.Paint");
            v.Add("Design.CGColor");

            // Listed here, and marked read-only in GetPropertyState, because SetParameter has no
            // branch for it.
            v.Add("Route.LightGaugeSteelType");
            v.Add("Route.Length");
            v.Add("Route.Height_NoCommand");
            v.Add("Route.TopHeight");
            v.Add("Route.BottomHeight");
            v.Add("Route.BaseFloorName");
            v.Add("Route.LightGaugeSteelSizeSStud");
            v.Add("Display.HaveBrokenLine");
            v.Add("FormatedString.FormatedSize");

            // Placed last so the geometry group follows the design, route and display groups.
            v.Add("Geometry.BasePoint");

            return v;
        }

        /// <summary>
        /// プロパティ状態を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>指定したプロパティIDに合致したプロパティ状態</returns>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Stud-specific states apply only when the base class returns None, so base decisions
            // are never overridden.
            DbEntity.PropertyState v = base.GetPropertyState(propertyID);

            if (v == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width are read-only while the hatch type is 0 or below, since
                    // there is no hatch to tune.
                    v = (this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    v = (this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Design.Paint")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    v = PropertyState.Normal;
                }

                else if (propertyID == "Route.LightGaugeSteelType")
                {
                    // The type label is fixed, so its state is always read-only.
                    v = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Length")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Route.Height_NoCommand")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelSizeSStud")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "Display.HaveBrokenLine")
                {
                    v = PropertyState.Normal;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    // The formatted size is derived from the sizes, so it can't be edited
                    // directly.
                    v = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    v = PropertyState.Normal;
                }
            }
            return v;
        }

        /// <summary>
        /// 計測用IDの一覧を取得します。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>計測用IDの一覧</returns>
        public override System.Collections.Specialized.StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // A new collection is built here, not the base list, so only these four lines can be
            // measured.
            System.Collections.Specialized.StringCollection v = new System.Collections.Specialized.StringCollection();

            const string prefix = "Line.";

            // Each ID is a line name with the "Line." prefix, taken from the top and bottom edges
            // of both flanges.
            v.Add(prefix + "OnLineTopOfUpper");
            v.Add(prefix + "OnLineBottomOfUpper");
            v.Add(prefix + "OnLineTopOfLower");
            v.Add(prefix + "OnLineBottomOfLower");

            return v;
        }

        #endregion

        #region 描画

        /// <summary>
        /// 描画要素を取得します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>描画要素</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null from the base helper means nothing should be drawn, and it is passed on as
            // null.
            DrawEntity v = base.CreateBasicDrawEntity(drawingSurface);
            if (v == null)
            {
                return null;
            }

            // Stays the default colour unless CheckMode is on. In that case the colour is chosen
            // for the base point.
            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                Point point = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(point);
            }

            bool clipped = false;
            // Clipping is skipped for temporary-colour drawing, so a temporary preview shows the
            // whole member.
            bool clipCheck = v.TemporaryColor ? false : true;
            // clipped is filled here and decides, just below, whether the unclipped outline is
            // drawn too.
            PrimitiveList viewPorts = this.GetPrimitives(drawingSurface, clipCheck, ref clipped);
            // クリップされている時は、クリップ前の形状も表示する
            if (clipped && this.IsShowClipped(drawingSurface))
            {
                // Draws the unclipped pieces first, as clones with pen colour 1000 and hidden-line
                // processing turned off. The clipped pieces drawn afterwards then sit on top.
                foreach (Primitive viewPort in this.GetPrimitives(drawingSurface, false))
                {
                    Primitive line = viewPort.Clone();

                    line.HL_NoneHiddenLine = true;
                    line.SetPenColor((short)1000);

                    line.AddDrawItemsToDrawEntity(v, drawingSurface);
                }
            }

            // Each piece passes through the comparison and check-mode hook before its draw items
            // are added, so check colours apply to clipped output as well.
            foreach (Primitive viewPort in viewPorts)
            {
                this.GetDrawingsComparisonAndCheckModePrimitive(viewPort, checkColor).AddDrawItemsToDrawEntity(v, drawingSurface);
            }

            return v;
        }

        #endregion

        #region ExportCAD

        /// <summary>
        /// Export CAD用のプリミティブを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画面.</param>  
        /// <returns>Export CAD用のプリミティブを取得</returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // A null basic export result stops the export, just as in CreateDrawEntity.
            ExportPrimitives v = base.CreateBasicExportPrimitives(drawingSurface);
            if (v == null)
            {
                return null;
            }

            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                Point point = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(point);
            }
            // Export always clips and always clones. Recolouring in CheckMode therefore never
            // touches the stud's own primitive, even when GetPrimitives returns it directly.
            foreach (Primitive viewPort in this.GetPrimitives(drawingSurface, true))
            {
                Primitive line = viewPort.Clone();
                if (this.CheckMode)
                {
                    line.SetPenColor(checkColor);
                }
                v.Add(line);
            }
            return v;
        }

        #endregion

        #region 選択
        /// <summary>
        /// 検索点を作成します。
        /// </summary>
        /// <param name="drawingSurface">描画面.</param>         
        /// <returns>検索点</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The named points and lines added here match GetParameter names, so a snap can later
            // be turned back into coordinates through GetParameter.
            SearchPoints v = new SearchPoints();

            PointArray edges = this.primitive.Edges;
            Line line;

            // The eight outer corners come first, then the two end midpoints used as resize
            // handles.
            v.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            v.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            v.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            v.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            v.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            v.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            v.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            v.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            v.AddPoint("LeftPoint", this.LeftPoint, drawingSurface);
            v.AddPoint("RightPoint", this.RightPoint, drawingSurface);

            // Each line pairs two edge slots in the same order that GetParameter interpolates
            // them, so a ratio along a search line matches the parameter result.
            line = new Line(edges[2], edges[3]);
            v.AddOnLine("OnLineRightOfLower", line, drawingSurface);

            line = new Line(edges[10], edges[2]);
            v.AddOnLine("OnLineTopOfLower", line, drawingSurface);

            line = new Line(edges[10], edges[11]);
            v.AddOnLine("OnLineLeftOfLower", line, drawingSurface);

            line = new Line(edges[11], edges[3]);
            v.AddOnLine("OnLineBottomOfLower", line, drawingSurface);

            line = new Line(edges[1], edges[0]);
            v.AddOnLine("OnLineRightOfUpper", line, drawingSurface);

            line = new Line(edges[9], edges[1]);
            v.AddOnLine("OnLineTopOfUpper", line, drawingSurface);

            line = new Line(edges[9], edges[8]);
            v.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);

            line = new Line(edges[8], edges[0]);
            v.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);

            // Lines on slots 4 to 7 and 12 to 15 are offered only through these In names.
            line = new Line(edges[6], edges[7]);
            v.AddOnLine("OnLineRightOfLowerIn", line, drawingSurface);

            line = new Line(edges[14], edges[6]);
            v.AddOnLine("OnLineTopOfLowerIn", line, drawingSurface);

            line = new Line(edges[14], edges[15]);
            v.AddOnLine("OnLineLeftOfLowerIn", line, drawingSurface);

            line = new Line(edges[15], edges[7]);
            v.AddOnLine("OnLineBottomOfLowerIn", line, drawingSurface);

            line = new Line(edges[5], edges[4]);
            v.AddOnLine("OnLineRightOfUpperIn", line, drawingSurface);

            line = new Line(edges[13], edges[5]);
            v.AddOnLine("OnLineTopOfUpperIn", line, drawingSurface);

            line = new Line(edges[13], edges[12]);
            v.AddOnLine("OnLineLeftOfUpperIn", line, drawingSurface);

            line = new Line(edges[12], edges[4]);
            v.AddOnLine("OnLineBottomOfUpperIn", line, drawingSurface);

            // The middle lines join an upper slot to a lower slot on the same side, such as slot 0
            // to slot 3.
            line = new Line(edges[0], edges[3]);
            v.AddOnLine("OnLineRightOfMiddleBottom", line, drawingSurface);

            line = new Line(edges[1], edges[2]);
            v.AddOnLine("OnLineRightOfMiddleTop", line, drawingSurface);

            line = new Line(edges[9], edges[10]);
            v.AddOnLine("OnLineLeftOfMiddleTop", line, drawingSurface);

            line = new Line(edges[8], edges[11]);
            v.AddOnLine("OnLineLeftOfMiddleBottom", line, drawingSurface);

            line = new Line(edges[4], edges[7]);
            v.AddOnLine("OnLineRightOfMiddleBottomIn", line, drawingSurface);

            line = new Line(edges[5], edges[6]);
            v.AddOnLine("OnLineRightOfMiddleTopIn", line, drawingSurface);

            line = new Line(edges[13], edges[14]);
            v.AddOnLine("OnLineLeftOfMiddleTopIn", line, drawingSurface);

            line = new Line(edges[12], edges[15]);
            v.AddOnLine("OnLineLeftOfMiddleBottomIn", line, drawingSurface);

            // The five centre lines come from the derived midpoint properties, not from raw slots.
            line = new Line(this.LeftPoint, this.RightPoint);
            v.AddOnLine("OnLineCenter", line, drawingSurface);

            line = new Line(this.LeftMiddlePointOfUpper, this.RightMiddlePointOfUpper);
            v.AddOnLine("OnLineCenterOfUpper", line, drawingSurface);

            line = new Line(this.LeftMiddlePointOfLower, this.RightMiddlePointOfLower);
            v.AddOnLine("OnLineCenterOfLower", line, drawingSurface);

            line = new Line(this.LeftTopPointOfMiddle, this.RightTopPointOfMiddle);
            v.AddOnLine("OnLineCenterOfTop", line, drawingSurface);

            line = new Line(this.LeftBottomPointOfMiddle, this.RightBottomPointOfMiddle);
            v.AddOnLine("OnLineCenterOfBottom", line, drawingSurface);

            return v;
        }

        #endregion

        #region トラッカー

        /// <summary>
        /// トラッカーのコレクションを作製します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>  
        /// <returns>トラッカのコレクション</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Adds four trackers: two end handles, one rotate handle and one move handle.
            Trackers v = new Trackers();

            // The left handle moves along −Vector and the right handle along Vector, so dragging
            // either one outward gives a positive change. Their names match the branches in
            // ModifyOnAxis.
            Point normal = this.Vector * -1.0;


            Point register1 = this.LeftPoint;
            Tracker leftPointMo = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", register1, register1, normal);
            v.Add(leftPointMo);

            Point register2 = this.Vector;
            Point register3 = this.RightPoint;

            // The right handle's axis is the plain Vector, the opposite of the left handle's.
            Tracker RightPointMo = this.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", register3, register3, register2);
            v.Add(RightPointMo);

            Point register4 = this.Vector;
            Point register5 = this.Normal;
            Point register6 = this.BasePoint;
            // Rotation pivots on the base point, and the start angle comes from the stud's Normal
            // and Vector.
            Tracker r = this.CreateRotateTracker(drawingSurface, register6, this.GetRotateTrackerAngle(register5, register4, null));
            v.Add(r);

            Point register7 = this.BasePoint;
            // The move handle sits on the base point, the same point that Move shifts.
            Tracker m = this.CreateMoveTracker(drawingSurface, register7);
            v.Add(m);


            return v;
        }


        #endregion

        #region Hidden

        /// <summary>
        /// 隠線付図面要素を取得します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="gap">隠し線分割距離</param>
        /// <returns>隠線付図面要素</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // A null from the base helper is passed on as null, so nothing is hidden-lined.
            HiddenEntity v = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (v == null)
            {
                return null;
            }

            // Hidden-line output always uses clipped pieces and ignores the temporary-colour rule
            // used in CreateDrawEntity.
            foreach (Primitive viewPort in this.GetPrimitives(drawingSurface, true))
            {
                viewPort.AddHiddenItemsToHiddenEntity(v, drawingSurface);
            }
            return v;
        }

        #endregion

        #region Shading
        
        /// <summary>
        /// 照明演算用図面要素を取得します。
        /// </summary>
        /// <param name="shadingDocument">照明演算ドキュメント</param>
        /// <returns>照明演算用図面要素</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Shading works on the whole primitive and ignores viewport clipping.
            ShadingEntity v = base.CreateBasicShadingEntity(shadingDocument);

            if (v == null)
            {
                return null;
            }

            // In CheckMode, a clone gets the check colour so that the stud's stored CG colour
            // stays as it was.
            if (this.CheckMode)
            {
                Primitive p = this.primitive.Clone();
                Point point = this.BasePoint;
                System.Drawing.Color checkColor = this.GetDisplayCheckColor(point);
                p.SetCGColor(checkColor);
                p.AddShadingItemsToShadingEntity(v, shadingDocument.Settings);
            }
            else
            {
                // Outside CheckMode, the primitive is shaded directly.
                this.primitive.AddShadingItemsToShadingEntity(v, shadingDocument.Settings);
            }

            return v;
        }
        #endregion

        #region バウンディングボックス
        /// <summary>
        /// バウンディングボックスを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>バウンディングボックス</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // This overload only centres a default box on the base point and takes no size from
            // the shape.
            Box v = new Box();
            v.Center = this.BasePoint;
            return v;
        }

        /// <summary>
        /// バウンディングボックスを取得します。
        /// </summary>
        /// <returns>バウンディングボックス</returns>
        public override Box GetBoundingBox()
        {
            // The size-aware box comes from the primitive.
            Box v = this.primitive.GetBoundingBox();
            return v;
        }

        #endregion

        #region ビューポート

        /// <summary>
        /// ビューポートクリップボックスと交差するかどうかを取得します。
        /// </summary>
        /// <param name="clipBox">ビューポートクリップボックス</param>
        /// <returns>
        /// true: 交差する、false: 交差しない
        /// </returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool v = false;
            // Uses the same base line as GetPrimitives, so the intersection test and the drawn
            // pieces agree.
            Line line = this.GetClipBaseLine();
            v = clipBox.Intersects(line);
            return v;
        }

        #endregion

        #region 干渉図
        /// <summary>
        /// 干渉チェック用の法線ベクトルを取得します。
        /// </summary>
        /// <remarks>
        /// 干渉チェックの対象面の法線ベクトルと原点座標を取得する。
        /// 直方体と考えて、手前の面の法線ベクトルと原点座標を取る。
        /// </remarks>
        /// <returns>干渉チェック用の法線ベクトル</returns>        
        public override Point GetInterferenceNormal()
        {
            // Interference checks use the entity's own axes: Normal as the face normal and Vector
            // along the face.
            return this.Normal;
        }

        /// <summary>
        /// 干渉チェック用の法線ベクトルに直交するベクトルを取得します。
        /// </summary>
        /// <returns>干渉チェック用の法線ベクトルに直交するベクトル</returns>
        public override Point GetInterferenceVector()
        {
            return this.Vector;
        }
        #endregion

        #region 移動・複写
        /// <summary>
        /// 移動を処理します。
        /// </summary>
        /// <param name="arg">移動処理時の引数</param>
        public virtual void Move(MoveArg arg)
        {
            // A move only translates the primitive. Sizes and directions are unchanged.
            base.Backup();

            this.primitive.Move(arg.MoveVector);
        }
        #endregion

        #region 回転
        /// <summary>
        /// 回転を処理します。
        /// </summary>
        /// <param name="arg">回転処理時の引数</param>        
        public virtual void Rotate(RotateArg arg)
        {
            base.Backup();

            // Moves the pivot to the origin, rotates, then moves back. For a 90° turn about
            // (1000,0,0), a point at (2000,0,0) becomes (1000,0,0), then (0,1000,0), and finally
            // (1000,1000,0).
            Point register1 = -arg.BasePoint;
            this.primitive.Move(register1);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
        }
        #endregion

        #region 拡大縮小

        /// <summary>
        /// 拡大縮小を処理します。
        /// </summary>
        /// <param name="arg">拡大縮小処理時の引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            base.Backup();

            // Scaling uses the same move, transform and move back pattern, so arg.BasePoint stays
            // fixed.
            Point point = -arg.BasePoint;
            this.primitive.Move(point);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
        }

        #endregion
        
        #region 反転
        /// <summary>
        /// 反転を処理します。
        /// </summary>
        /// <param name="arg">反転処理時の引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            base.Backup();

            // Mirroring also pivots on arg.BasePoint, one flag for each axis.
            Point point = -arg.BasePoint;
            this.primitive.Move(point);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
        }
        #endregion
        
        #region 計測 Measure

        /// <summary>
        /// 計測寸法用のプロパティを変更します
        /// </summary>
        /// <param name="arg">移動情報</param>
        /// <returns>true : 変更された</returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value = null;
            // Measuring between a point and itself returns false before any backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            // The backup happens before the point lookups, so a later false return can still
            // follow a backup.
            base.Backup();

            value = null;
            // Both measure ends are resolved by name through GetParameter and parsed back into
            // points, so any name GetParameter knows can serve as a measure point.
            if (this.GetParameter(arg.BasePointName, ref value) == false)
            {
                return false;
            }
            Point fromP = Point.Parse(value);
            if (this.GetParameter(arg.MovePointName, ref value) == false)
            {
                return false;
            }
            Point toP = Point.Parse(value);

            Point vector = this.Vector;
            Point normal = this.Normal;

            // Only measurements that are not along the stud's own axes are taken. Any recognised
            // axis type returns false.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (arg.GetAxisType(normal, vector) > MeasureArg.AxisTypes.AXIS_Y)
            {
                return false;
            }

            // Models the stud as a rectangle centred on the base point, with Width = Depth along
            // Vector and Height = SizeA. MeasureMoveRectangle resizes it from the two points.
            Rectangle rect = new Rectangle();
            rect.Center = this.BasePoint;
            rect.Width = this.Depth;
            rect.Height = this.SizeA;
            rect.Normal = this.Normal;
            rect.Vector = this.Vector;
            // If the rectangle can't be adjusted, the method returns false and the stud is left as
            // it was.
            if (arg.MeasureMoveRectangle(ref rect, fromP, toP) == false)
            {
                return false;
            }

            // Enforces the same rule as CheckParameters. With Thickness 0.8, a height of 1.2 is
            // raised to 1.6.
            double t = this.Thickness * 2;
            if (rect.Height < t)
            {
                rect.Height = this.Thickness * 2;   // 鋼材の高さは、厚さの二倍未満にしない
            }

            // Writes back through the properties, so the values are rounded and each one is backed
            // up only if it changed.
            this.Depth = rect.Width;
            this.SizeA = rect.Height;
            Point edge2 = rect.get_Edge(2);
            // The new base point is the average of rectangle edges 0 and 2, which places it at the
            // centre of the resized rectangle.
            Point v0 = (rect.get_Edge(0) + edge2)/2.0;

            this.BasePoint = v0;
            return true;
        }
        #endregion

        #region 回転体を作製
        /// <summary>
        /// プリミティブのリストを作成します。
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList v = new PrimitiveList();
            // Returns a clone, so callers can change the list without touching the stud.
            v.Add(this.primitive.Clone());
            return v;
        }
        #endregion
        
        #region 水平方向に伸縮
        /// <summary>
        /// 軸方向に伸縮を処理します。
        /// </summary>
        /// <param name="arg">伸縮処理時の引数</param>        
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            base.Backup();

            // The two end-handle names come from CreateTrackers. Each handle's axis is chosen so
            // that a positive arg.Value lengthens the stud.
            if (arg.Name == "LeftPoint" || arg.Name == "RightPoint")
            {
                if (arg.basePointIsCenter)
                {
                    // With a centred base point, both ends move, so the depth changes by twice the
                    // drag. Depth 3000 and Value 100 give 3200.
                    double length = arg.Value * 2;
                    double to = this.Depth + length;

                    // The new depth goes into the primitive first so that GetMinSteelLength
                    // measures the new edges.
                    this.primitive.Depth = to;
                    double minSteelLength = this.GetMinSteelLength();
                    if (minSteelLength < 0)
                    {
                        // A negative shortest run means an edge pair now points against Vector,
                        // and the depth grows by that amount to undo it. With to 3200 and a
                        // minimum of −10, to becomes 3210.
                        to -= minSteelLength;
                    }
                    this.Depth = to;
                }
                else
                {
                    // from keeps the old depth for the base point shift below, because the
                    // primitive depth is overwritten next.
                    double from = this.Depth;
                    double length = arg.Value;

                    double to = this.Depth + length;

                    this.primitive.Depth = to;
                    double minSteelLength = this.GetMinSteelLength();
                    if (minSteelLength < 0)
                    {
                        to -= minSteelLength;
                    }
                    if (arg.Name == "RightPoint")
                    {
                        // For the right handle, the base point moves by half the growth along
                        // Vector, so the left end stays put. Depth 3000 → 3200 moves the base
                        // point +100 along Vector.
                        Point v0a = this.Vector * ((from - to) / 2);
                        Point v1 = this.BasePoint - v0a;

                        this.BasePoint = v1;
                    }
                    else
                    {
                        // For the left handle, the shift goes the other way, so the right end
                        // stays put.
                        Point v0a = this.Vector * ((from - to) / 2);
                        Point v1 = this.BasePoint + v0a;

                        this.BasePoint = v1;
                    }
                    // Set through the property last, so the final depth is rounded. The primitive
                    // already holds the unrounded value at this point.
                    this.Depth = to;
                }
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                double value = arg.Value;
                // SizeB is updated from arg.Value through Calc.GetAboveMinimumValue, then raised
                // to at least twice the thickness.
                this.SizeB = Calc.GetAboveMinimumValue(false, this.SizeB, value);
                double t = this.Thickness * 2;
                if (this.SizeB < t)
                {
                    this.SizeB = this.Thickness * 2;
                }
            }
            else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower" || arg.Name == "TopPointOfUpper" || arg.Name == "TopPointOfLower")
            {
                // Flange handles double the drag, since the size changes on both sides of the
                // centre. Value 10 adds 20 before the minimum check.
                double value = arg.Value * 2;
                this.SizeA = Calc.GetAboveMinimumValue(false, this.SizeA, value);
                double t = this.Thickness * 2;
                if (this.SizeA < t)
                {
                    this.SizeA = this.Thickness * 2;
                }
            }
        }
        #endregion

        #region 伸縮軸の基点
        /// <summary>
        /// ルート情報の取り込みに必要な基点を取得する。
        /// </summary>
        /// <param name="connectCenter">true : 中央を接合点とする, false : 端点を接合点とする</param>
        /// <returns>ルート情報の取り込みに必要な基点</returns>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // Ignores connectCenter and always returns the middle of StartPoint and EndPoint,
            // which is BasePoint − Normal×SizeB/2.
            Point v = this.EndPoint;
            Point register1 = (this.StartPoint + v) * 0.5;
            return register1;
        }

        /// <summary>
        /// フレームルートに必要なベクター情報を取得する。
        /// </summary>
        /// <returns>フレームルートに必要なベクター情報</returns>
        public virtual Point GetFrameRouteVector()
        {
            return this.Vector;
        }

        /// <summary>
        /// フレームルートに必要なプレーンの法線を取得する。
        /// </summary>
        /// <returns>フレームルートに必要なプレーンの法線</returns>
        public virtual Point GetFrameRouteNormal()
        {
            return this.Normal;
        }

        /// <summary>
        /// フレームルートに必要なの長さを取得する。
        /// </summary>
        /// <returns>フレームルートに必要なの長さ</returns>
        public virtual double GetFrameShapeWidth()
        {
            // Frame routes take SizeA as the width and SizeB as the height, along the stud's
            // Vector and Normal.
            return this.SizeA;
        }

        /// <summary>
        /// フレームルートに必要な高さを取得する。
        /// </summary>
        /// <returns>フレームルートに必要な高さ</returns>
        public virtual double GetFrameShapeHeight()
        {
            return this.SizeB;
        }

        /// <summary>
        /// フレームルートに必要な文字入りのテキストのアライメントを取得する。
        /// </summary>
        /// <returns>フレームルートに必要な文字入りのテキストのアライメント</returns>
        public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
        {
            // Route text is always right aligned for this stud.
            return ValleLia.Drawing.Text.Alignment.Right;
        }
        #endregion

        #region 選択リスト
        /// <summary>
        /// 選択条件情報に指定できるかどうかを取得します。
        /// </summary>
        /// <returns>true : 指定できる，false : 指定できない</returns>
        public override bool IsExpSelItem()
        {
            return true;
        }

        /// <summary>
        /// 選択条件情報の情報配置名に使用する名称を取得します。
        /// </summary>
        /// <returns>選択条件情報の情報配置名に使用する名称</returns>
        public override string GetExpSelFloor()
        {
            // The floor used in selection lists is BaseFloorName, which may be derived from the
            // base point.
            return this.BaseFloorName;
        }

        /// <summary>
        /// 選択条件情報の情報ツリーに表示する名称を取得します。
        /// </summary>
        /// <returns>選択条件情報の情報ツリーに表示する名称</returns>
        public override string GetExpSelGroup()
        {
            return this.EntityType;
        }

        /// <summary>
        /// 選択条件情報の情報配置項目名に使用する名称を取得します。
        /// </summary>
        /// <returns>選択条件情報の情報配置項目名に使用する名称</returns>
        public override string GetExpSelItem()
        {
            const string かける = @"×";
            const string かける2 = @"×";
            const string ダッシュ = @"\";
            // Joins the entity type and the sizes with a backslash and "×" marks. SizeA 50, SizeB
            // 45 and Thickness 0.8 give the type followed by "\50×45×0.8".
            string v = this.EntityType + ダッシュ + this.SizeA + かける2 + this.SizeB + かける + this.Thickness;

            return v;
        }
        #endregion

        #region ストレッチ
        /// <summary>
        /// ストレッチを処理します。
        /// </summary>
        /// <param name="arg">ストレッチ処理時の引数.</param>
        public virtual void Stretch(StretchArg arg)
        {
            double to, minLength, length;
            Point register1;
            bool reverse = false;

            Point register3, register4;
            register3 = this.EndPoint;
            register4 = this.StartPoint;
            // Continues only when the selection range stretches this member. The direction flag
            // then tells which end is being dragged.
            if (arg.SelectRange.StretchDirection(register4, register3, ref reverse))
            {
                register4 = this.StartPoint;
                Point register5 = this.EndPoint - register4;
                Point register6 = register5.UnitVector();
                // The drag is projected onto the unit vector from start to end, which points along
                // Vector. A drag of (200,50,0) with Vector (1,0,0) gives 200.
                double register7 = arg.MoveVector.ComponentsOfVector(register6);
                if (reverse)
                {
                    length = -register7;
                }
                else
                {
                    length = register7;
                }
                // New depth before limits. With Depth 3000 and length 200, this gives 3200.
                to = this.Depth + length;
                // The new depth is not allowed below GetEdgeLength. With Depth 3000 and a shortest
                // run of 2900, anything under 100 is raised to 100.
                minLength = this.GetEdgeLength();
                if (to < minLength)
                {
                    to = minLength;
                }
                // A depth under 0.01 deletes the entity instead of resizing it.
                if (to < 0.01)
                {
                    // ゼロの場合にはオブジェクトを削除する。
                    this.Delete();
                }
                else
                {
                    // Half the depth change, taken along Vector. From 3000 to 3200, v0a is
                    // −100×Vector.
                    Point v0a = this.Vector * ((this.Depth - to) / 2);
                    if (reverse)
                    {
                        register1 = v0a;
                    }
                    else
                    {
                        register1 = -v0a;
                    }
                    // Without reverse, the base point moves +100 along Vector, so the end point
                    // advances 200 while the start stays. With reverse, the shift goes the other
                    // way and the end point stays put.
                    Point v1 = this.BasePoint + register1;

                    this.BasePoint = v1;
                    this.Depth = to;
                }
            }
        }
        #endregion

        #region 位置情報交換

        /// <summary>
        /// 指定した図面要素に隣接しているかどうかを取得します。
        /// </summary>
        /// <param name="entity">図面要素</param>
        /// <returns>true : 隣接している，false : 隣接してない</returns>           
        public override bool IsNearShape(Entity entity)
        {
            // Only another stud of this class can count as adjacent.
            LightGaugeSteelOfSStudType e = entity as LightGaugeSteelOfSStudType;
            if (e == null)
            {
                return false;
            }

            SteelOfOType p0 = this.primitive;
            SteelOfOType p1 = e.primitive;

            // An external instance is compared on a clone moved by its external base point, so the
            // stored primitive never moves.
            if (this.IsExternal)
            {
                p0 = (SteelOfOType)p0.Clone();
                Point point = this.ExternalBasePoint;
                p0.Move(point);
            }

            // The other entity gets the same treatment, so both shapes are compared at their
            // placed positions.
            if (entity.IsExternal)
            {
                p1 = (SteelOfOType)p1.Clone();
                Point point = entity.ExternalBasePoint;
                p1.Move(point);
            }

            // Nearness is decided by the primitive's IsNear with a tolerance of 0.001.
            bool result = p0.IsNear(p1, 0.001);
            if (result == false)
            {
                return false;
            }

            return true;
        }
        #endregion
        #endregion
    }
}
