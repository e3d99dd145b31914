/*
 * Models a rectangular steel bar as a drawable, editable and aggregatable entity whose geometry
 * lives entirely in one Cube primitive. The primitive is a lower rectangle (ShapeOfLower) extruded
 * Depth along its Normal. Nearly every property reads or writes that primitive, and corner,
 * edge-midpoint and interpolated points are derived from its lower and upper faces. Size changes
 * look up the unit weight in Application.SteelSizeTable, and Weight, aggregation and labels are
 * built from Depth, the sizes and that weight. Drawing, export and hidden-line output clip the
 * primitive's axis against the viewport. Editing operations (move, stretch, axis drags, measure
 * moves) change the BasePoint and Depth in a set order so that the chosen end stays put.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing.Text;
using ValleLia.Primitives;
using System.Collections.Specialized;
using ValleLia.Shading;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 角鋼を表現する図形要素クラスです。
    /// </summary>
    [Serializable()]
    public class SteelOfCubeType : 
        CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, 
        IDeleteRange, IRoute, IRouteInfomation, IFrameRoute, IBaseFloorName, IStretch, IConvertibleSteel
    {
        /// <summary>
        /// 直方体プリミティブ
        ///  - 中心(Shape.Center)が図形要素の基点
        ///  - 図形内部の中心線が、配筋解析のルートに使われます。
        /// </summary>
        private ValleLia.Primitives.Cube primitive;
        /// <summary>
        /// 単位重量(Kg/m)
        /// </summary>
        private double unitWeight;
        /// <summary>
        /// 基準の階の名称
        /// </summary>
        private string baseFloorName;
        /// <summary>
        /// Prepended to the default item-name format built by GetDefaultItemNameLinkText.
        /// </summary>
        const string ItemNamePrefix = "■ ";

        /// <summary>
        /// 角鋼 クラスのコンストラクタです。
        /// </summary>
        public SteelOfCubeType()
        {
            // The primitive is created once here and never replaced; Copy and Read fill this same
            // instance, so references returned by GetPrimitive stay valid for the entity's
            // lifetime.
            primitive = new ValleLia.Primitives.Cube();
        }
        /// <summary>
        /// 鉛直線の基準法線
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                // The extrusion direction: BasePoint, Depth changes, clipping, trackers and
                // stretching all move along this vector.
                return primitive.ShapeOfLower.Normal;
            }
            set
            {
                // Backup is called only when the value really changes, and always before the
                // primitive is modified; the other property setters follow the same pattern.
                if (this.Normal != value)
                {
                    this.Backup();
                    primitive.ShapeOfLower.Normal = value;
                }
            }
        }
        /// <summary>
        /// XZ平面上のベクトルです。
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                // Stored on the lower face alongside Normal; SetNormalAndVector assigns it from a
                // cross product after setting Normal.
                return primitive.ShapeOfLower.Vector;
            }
            set
            {
                if (this.Vector != value)
                {
                    this.Backup();
                    primitive.ShapeOfLower.Vector = value;
                }
            }
        }
        /// <summary>
        /// YZ平面上のベクトルです。
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // Read-only and taken from the lower face, so it follows any change to Normal or
                // Vector; GetNormal returns its negation and the frame-route normal returns it as
                // is.
                return primitive.ShapeOfLower.YVector;
            }
        }
        /// <summary>
        /// 線色です。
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
                    this.Backup();
                    primitive.PenColor = value;
                }
            }
        }
        /// <summary>
        /// 線幅です。
        /// </summary>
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
                    this.Backup();
                    primitive.PenWidth = value;
                }
            }
        }
        /// <summary>
        /// 線柄です。
        /// </summary>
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
                    this.Backup();
                    primitive.PenPattern = value;
                }
            }
        }
        /// <summary>
        /// ハッチングスタイルIDです。ハッチングの種類を指定します。
        /// </summary>
        /// <returns>図形表現時のハッチングスタイルID。1以上でハッチング表示</returns>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                // Changing the style also resets the stored pitch to the style's default pitch, so
                // a pitch chosen earlier is discarded.
                if (primitive.HatchStyle != value)
                {
                    this.Backup();
                    primitive.HatchStyle = value;
                    primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                }
            }
        }
        /// <summary>
        /// ハッチングスタイルID(UI表示専用)
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // Maps the stored hatch style ID back to its style type for the UI; the stored ID
                // combines the type with a pitch.
                short hatchStyle = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                return hatchStyle;
            }
            set
            {
                // The type and the current effective pitch are turned into a concrete style ID,
                // and that ID is what gets compared and stored.
                short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (primitive.HatchStyle != id)
                {
                    this.Backup();
                    primitive.HatchStyle = id;
                    ValleLia.Primitives.Cube cube = primitive;
                    short hatchStyle = cube.HatchStyle;
                    // A positive style with a stored pitch under 0.1 gets the style's default
                    // pitch, so the new style has a usable spacing.
                    if ((hatchStyle > 0) && (cube.HatchPitch < 0.1f))
                    {
                        float pitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                        primitive.HatchPitch = pitch;
                    }
                }
            }
        }
        /// <summary>
        /// ハッチングの間隔（嵐）です。
        /// </summary>
        /// <returns>図形表現時のハッチング間隔（嵐）。0.1以上の正数を指定</returns>
        public override float HatchPitch
        {
            get
            {
                float hatchPitch = primitive.HatchPitch;
                // A stored pitch under 0.1 counts as unset, and the pitch belonging to the current
                // style ID is returned instead; a stored 0.05, for example, reads back as the
                // style's default.
                if (hatchPitch < 0.1f)
                {
                    ValleLia.Primitives.Cube cube = primitive;
                    short hatchStyle = cube.HatchStyle;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                return hatchPitch;
            }
            set
            {
                // Values under 0.1 are ignored without an error; an accepted pitch re-derives the
                // style ID from the style type and the new pitch, so both stay consistent.
                if ((primitive.HatchPitch != value) && (value >= 0.1f))
                {
                    this.Backup();
                    primitive.HatchPitch = value;
                    primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                }
            }
        }
        /// <summary>
        /// ハッチングの太さです。
        /// </summary>
        /// <returns>図形表現時のハッチングの太さ。1以上の値を指定</returns>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = primitive.HatchWidth;
                // A stored width of 0 is reported as 1, so readers never see a zero hatch width.
                short w = ((hatchWidth != 0) ? hatchWidth : (short)1);
                return w;
            }
            set
            {
                if (primitive.HatchWidth != value)
                {
                    // Setting 0 is ignored, which keeps the stored width from being cleared
                    // through this property.
                    if (value != 0)
                    {
                        this.Backup();
                        primitive.HatchWidth = value;
                    }
                }
            }
        }
        /// <summary>
        /// 3次元表示時の図形の種類です。
        /// </summary>
        public override ValleLia.Drawing.PaintFlags Paint
        {
            get
            {
                return primitive.Paint;
            }
            set
            {
                if (primitive.Paint != value)
                {
                    this.Backup();
                    primitive.Paint = value;
                }
            }
        }
        /// <summary>
        /// ボクセルの色です。
        /// </summary>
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
                    this.Backup();
                    primitive.CGColor = value;
                }
            }
        }
        /// <summary>
        /// 直方体の長さです。
        /// </summary>
        public double Depth
        {
            get
            {
                return primitive.Depth;
            }
            set
            {
                // Rounded with RoundEntity before the comparison, so two inputs that round alike
                // cause no change or Backup.
                value = Math.Calc.RoundEntity(value);
                if (primitive.Depth != value)
                {
                    this.Backup();
                    // The lower face centre shifts by half the length change along Normal, which
                    // keeps BasePoint (centre plus Normal times half of Depth) fixed and extends
                    // both ends equally: going from 1000 to 1200 moves the centre 100 back along
                    // Normal and each end grows by 100.
                    Math.Point n = Normal * (primitive.Depth - value) / 2.0;
                    primitive.ShapeOfLower.Center += n;
                    primitive.Depth = value;
                }
            }
        }
        /// <summary>
        /// 直方体のサイズAです。
        /// </summary>
        public double Width
        {
            get
            {
                return primitive.ShapeOfLower.Width;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.Width != value)
                {
                    this.Backup();
                    // The unit weight is looked up for the new Width with the current Height, but
                    // only when the old Width is non-zero; when the pair is not in the table the
                    // lookup gives 0 and replaces the previous weight.
                    if (this.Width != 0.0)
                    {
                        this.UnitWeight = GetUnitWeight(value, this.Height);
                    }
                    primitive.ShapeOfLower.Width = value;
                }
            }
        }
        /// <summary>
        /// 直方体のサイズBです。
        /// </summary>
        public double Height
        {
            get
            {
                return primitive.ShapeOfLower.Height;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.Height != value)
                {
                    this.Backup();
                    // Same rule as Width: the old Height must be non-zero for a lookup, and the
                    // lookup uses the current Width with the new Height.
                    if (this.Height != 0.0)
                    {
                        this.UnitWeight = GetUnitWeight(this.Width, value);
                    }
                    primitive.ShapeOfLower.Height = value;
                }
            }
        }
        /// <summary>
        /// 単位重量(Kg/m)
        /// </summary>
        public double UnitWeight
        {
            get
            {
                return unitWeight;
            }
            set
            {
                // Backup runs on every assignment, even when the value is the same, unlike the
                // other setters.
                this.Backup();
                unitWeight = value;
            }
        }
        /// <summary>
        /// 重量(Kg)
        /// </summary>
        public double Weight
        {
            get
            {
                // Depth times kg per metre divided by 1000: a Depth of 2000 with a UnitWeight of
                // 7.85 gives 15.7.
                return Depth * UnitWeight / 1000.0;
            }
        }
        /// <summary>
        /// 直方体の基準位置の躯体高さです。
        /// </summary>
        public double Interval
        {
            get
            {
                // The angle between the extrusion axis and global Z decides the meaning: near 0 or
                // 180 degrees (axis vertical) the height is that of BasePoint relative to its
                // floor; for any other angle the top height is used.
                double valvavan = Math.Point.Angle(this.Normal, Math.Point.ZVector);
                if (Calc.IsNearZero(valvavan) || Calc.IsNearValue(valvavan, 180))
                {
                    // FloorHeightSetting turns the absolute Z into a height relative to the named
                    // floor, so the result depends on BaseFloorName as well as on the geometry.
                    double v = FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
                    return v;
                }
                return IntervalFromTop;
            }
            set
            {
                this.Backup();
                double valvavan = Math.Point.Angle(this.Normal, Math.Point.ZVector);
                // The setter uses the same vertical test as the getter, so a value read can be
                // written back with the same meaning.
                if (Calc.IsNearZero(valvavan) || Calc.IsNearValue(valvavan, 180))
                {
                    Math.Point o = primitive.ShapeOfLower.Center;
                    // Moves the lower face centre in Z by the difference between the wanted and
                    // the current height: a current 500 set to 800 raises the whole bar by 300.
                    // Unlike IntervalFromTop, this branch does not round the value.
                    o.Z = value - this.Interval + o.Z;
                    primitive.ShapeOfLower.Center = o;
                }
                else
                {
                    this.IntervalFromTop = value;
                }
            }
        }
        /// <summary>
        /// 直方体の天端の躯体高さです。
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                // Scans all eight corners from PointArray for the highest Z, so the result is the
                // true top for any orientation, not only for vertical bars.
                Math.Point p = this.PointArray[0];
                for (int i = 1; i < 8; i++)
                {
                    Math.Point o = this.PointArray[i];
                    if (p.Z < o.Z)
                    {
                        p = this.PointArray[i];
                    }
                }
                double v = FloorHeightSetting.GetReviceHeightFromFloor(p.Z, this.BaseFloorName);
                return v;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                this.Backup();
                Math.Point o = primitive.ShapeOfLower.Center;
                // Shifts the whole bar in Z by the difference between the wanted and the current
                // top height; the shape and the other coordinates stay the same.
                o.Z = value - this.IntervalFromTop + o.Z;
                primitive.ShapeOfLower.Center = o;
            }
        }
        /// <summary>
        /// 直方体の底の躯体高さです。
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                // Same scan as IntervalFromTop, but keeps the lowest corner.
                Math.Point p = this.PointArray[0];
                for (int i = 1; i < 8; i++)
                {
                    Math.Point o = this.PointArray[i];
                    if (p.Z > o.Z)
                    {
                        p = this.PointArray[i];
                    }
                }
                double v = FloorHeightSetting.GetReviceHeightFromFloor(p.Z, this.BaseFloorName);
                return v;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                this.Backup();
                Math.Point o = primitive.ShapeOfLower.Center;
                // Translates the bar vertically so that its lowest corner lands at the requested
                // floor-relative height.
                o.Z = value - this.IntervalFromBottom + o.Z;
                primitive.ShapeOfLower.Center = o;
            }
        }
        /// <summary>
        /// 基準階の名称です。
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string ret = baseFloorName;
                // With no stored name, the floor is resolved from the BasePoint Z through
                // FloorHeightSetting; that result is returned but not saved, so Write still stores
                // the unset field.
                if (string.IsNullOrEmpty(ret))
                {
                    Math.Point pt = this.BasePoint;
                    double reviceH = 0;
                    FloorHeightSetting.GetReviceHeight(pt.Z, ref ret, ref reviceH);
                }
                return ret;
            }
            set
            {
                if (baseFloorName != value)
                {
                    this.Backup();
                    baseFloorName = value;
                }
            }
        }
        /// <summary>
        /// 型番
        /// </summary>
        public string SteelSize
        {
            get
            {
                // Builds the model-number text from the current Height, Width and UnitWeight
                // through SteelSizeTable.Item, so the result changes whenever any of the three
                // changes.
                var item = new SteelSizeTable.Item();
                item.H = this.Height;
                item.B = this.Width;
                item.Kg = this.UnitWeight;
                string sz = item.ToString();
                return sz;
            }
            set
            {
                // Height is assigned first, then Width (which may look up a weight), and
                // UnitWeight is set explicitly last, so the weight from the parsed text wins over
                // any table lookup.
                var item = SteelSizeTable.Item.Parse(value);
                this.Height = item.H;
                this.Width = item.B;
                this.UnitWeight = item.Kg;
            }
        }
        /// <summary>
        /// サイズ
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string un = "×";
                // Height comes before Width and both use the default double formatting, so 50 and
                // 40 give "50×40"; GetExpSelItem builds the same text separately.
                string sz = this.Height + un + this.Width;
                return sz;
            }
        }
        /// <summary>
        /// 配筋用項目名
        /// </summary>
        public string FormatedItemName
        {
            get
            {
                string value;
                string key = "StaticSettings.General.NameFormatCubeSteel";
                // A user-configurable format stored under this settings key overrides the default
                // from GetDefaultItemNameLinkText, and GetPropertyTextByFormat fills its links
                // with this entity's values.
                value = ValleLia.Application.Settings.GetString(key, GetDefaultItemNameLinkText());
                return this.GetPropertyTextByFormat(value);
            }
        }
        /// <summary>
        /// 図形要素の基準点です。
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The base point is the lower face centre moved half of Depth along Normal, the
                // midpoint of the extrusion; the Depth setter and Stretch rely on this definition.
                Math.Point nor = Normal * (Depth * 0.5);
                return primitive.ShapeOfLower.Center + nor;
            }
            set
            {
                // The setter compares against the same expression the getter returns, and it moves
                // the lower face centre so that the midpoint lands on the new value while Depth
                // stays the same.
                if (primitive.ShapeOfLower.Center + (this.Normal * (Depth * 0.5)) != value)
                {
                    this.Backup();
                    Math.Point nor = Normal * (Depth * 0.5);
                    primitive.ShapeOfLower.Center = value - nor;
                }
            }
        }
        /// <summary>
        /// 側面の辺の頂点座標配列
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                // Order is fixed: indices 0 to 3 are the lower face (left-top, left-bottom,
                // right-top, right-bottom) and 4 to 7 the upper face in the same order; the height
                // scans loop over all eight.
                PointArray pa = new PointArray();
                pa.Add(this.LeftTopPointOfLower);
                pa.Add(this.LeftBottomPointOfLower);
                pa.Add(this.RightTopPointOfLower);
                pa.Add(this.RightBottomPointOfLower);

                pa.Add(this.LeftTopPointOfUpper);
                pa.Add(this.LeftBottomPointOfUpper);
                pa.Add(this.RightTopPointOfUpper);
                pa.Add(this.RightBottomPointOfUpper);

                return pa;
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左上の頂点座標
        /// </summary>
        public Math.Point LeftTopPointOfLower
        {
            get
            {
                // Lower-face corners come from fixed Edge indices: 1 is left-top, 2 left-bottom, 0
                // right-top and 3 right-bottom, and the upper-face properties use the same
                // mapping.
                return primitive.ShapeOfLower.get_Edge(1);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左下の頂点座標
        /// </summary>
        public Math.Point LeftBottomPointOfLower
        {
            get
            {
                return primitive.ShapeOfLower.get_Edge(2);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右上の頂点座標
        /// </summary>
        public Math.Point RightTopPointOfLower
        {
            get
            {
                return primitive.ShapeOfLower.get_Edge(0);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右下の頂点座標
        /// </summary>
        public Math.Point RightBottomPointOfLower
        {
            get
            {
                return primitive.ShapeOfLower.get_Edge(3);
            }
        }
        /// <summary>
        /// 側面長方形の中心座標
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                // Also the StartPoint used for routing, stretching and axis trackers.
                return primitive.ShapeOfLower.Center;
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左上の頂点座標
        /// </summary>
        public Math.Point LeftTopPointOfUpper
        {
            get
            {
                // The upper face is derived by the primitive from the lower face and Depth; these
                // properties only read it.
                Math.Rectangle r = primitive.ShapeOfUpper;
                return r.get_Edge(1);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左下の頂点座標
        /// </summary>
        public Math.Point LeftBottomPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                return r.get_Edge(2);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右上の頂点座標
        /// </summary>
        public Math.Point RightTopPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                return r.get_Edge(0);
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右下の頂点座標
        /// </summary>
        public Math.Point RightBottomPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                return r.get_Edge(3);
            }
        }
        /// <summary>
        /// 側面長方形の中心座標
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                return r.Center;
            }
        }
        /// <summary>
        /// 側面右線の中間座標
        /// </summary>
        public Math.Point RightPointOfLower
        {
            get
            {
                // Edge-line indices map as 3 right, 0 top, 1 left and 2 bottom, and the upper face
                // uses the same mapping.
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
                return line.Middle;
            }
        }
        /// <summary>
        /// 側面上線の中間座標
        /// </summary>
        public Math.Point TopPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(0);
                return line.Middle;
            }
        }
        /// <summary>
        /// 側面左線の中間座標
        /// </summary>
        public Math.Point LeftPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(1);
                return line.Middle;
            }
        }
        /// <summary>
        /// 側面底線の中間座標
        /// </summary>
        public Math.Point BottomPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(2);
                return line.Middle;
            }
        }
        /// <summary>
        /// 裏側面右線の中間座標
        /// </summary>
        public Math.Point RightPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                Math.Line line = r.get_EdgeLine(3);
                return line.Middle;
            }
        }
        /// <summary>
        /// 裏側面上線の中間座標
        /// </summary>
        public Math.Point TopPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                Math.Line line = r.get_EdgeLine(0);
                return line.Middle;
            }
        }
        /// <summary>
        /// 裏側面左線の中間座標
        /// </summary>
        public Math.Point LeftPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                Math.Line line = r.get_EdgeLine(1);
                return line.Middle;
            }
        }
        /// <summary>
        /// 裏側面底線の中間座標
        /// </summary>
        public Math.Point BottomPointOfUpper
        {
            get
            {
                Math.Rectangle r = primitive.ShapeOfUpper;
                Math.Line line = r.get_EdgeLine(2);
                return line.Middle;
            }
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの上線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftTopPointOfLowerを0、頂点 RightTopPointOfLowerを1とする線形補間値。</param>
        public Math.Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            Math.Point p1 = this.LeftTopPointOfLower;
            // Math.Line.Lerp is passed RightTopPointOfLower first and LeftTopPointOfLower second;
            // CreateSearchPoints builds OnLineTopOfLower with the same start and end, and
            // GetParameter uses this method to resolve that name with its bracket value.
            Math.Point v = Math.Line.Lerp(this.RightTopPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftTopPointOfLowerを0、頂点 LeftBottomPointOfLowerを1とする線形補間値。</param>
        public Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            Math.Point p1 = this.LeftBottomPointOfLower;
            // Interpolates between LeftTopPointOfLower and LeftBottomPointOfLower in that order,
            // the same start and end as the OnLineLeftOfLower search line.
            Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの底線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftBottomPointOfLowerを0、頂点 RightBottomPointOfLowerを1とする線形補間値。</param>
        public Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            Math.Point p1 = this.RightBottomPointOfLower;
            // Runs from LeftBottomPointOfLower to RightBottomPointOfLower, matching the
            // OnLineBottomOfLower search line.
            Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 RightTopPointOfLowerを0、頂点 RightBottomPointOfLowerを1とする線形補間値。</param>
        public Math.Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            Math.Point p1 = this.RightTopPointOfLower;
            // Lerp receives RightBottomPointOfLower first, matching the OnLineRightOfLower search
            // line, which also starts at the right-bottom vertex.
            Math.Point v = Math.Line.Lerp(this.RightBottomPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの上線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftTopPointOfUpperを0、頂点 RightTopPointOfUpperを1とする線形補間値。</param>
        public Math.Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            Math.Point p1 = this.LeftTopPointOfUpper;
            // Upper-face counterpart of the top-line method: right-top vertex first, left-top
            // second, as in the OnLineTopOfUpper search line.
            Math.Point v = Math.Line.Lerp(this.RightTopPointOfUpper, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの左線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftTopPointOfUpperを0、頂点 LeftBottomPointOfUpperを1とする線形補間値。</param>
        public Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            Math.Point p1 = this.LeftBottomPointOfUpper;
            Math.Point v = Math.Line.Lerp(this.LeftTopPointOfUpper, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの底線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 LeftBottomPointOfUpperを0、頂点 RightBottomPointOfUpperを1とする線形補間値。</param>
        public Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Math.Point p1 = this.RightBottomPointOfUpper;
            Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfUpper, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 鉛直線法線を上（Z軸の負方向を見たとき）から見たときの右線上にある座標
        /// </summary>
        /// <param name="interpolater">頂点 RightTopPointOfUpperを0、頂点 RightBottomPointOfUpperを1とする線形補間値。</param>
        public Math.Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Math.Point p1 = this.RightTopPointOfUpper;
            Math.Point v = Math.Line.Lerp(this.RightBottomPointOfUpper, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 左交点の配筋計算で用いる座標です。
        /// </summary>
        /// <param name="interpolater">補間値。底辺頂点を0、上辺頂点を1</param>
        public Math.Point get_OnLineLeftBottomPoint(double interpolater)
        {
            Math.Point p1 = this.LeftBottomPointOfUpper;
            // Interpolates along the lateral edge that joins the left-bottom corners of the two
            // faces, lower first; this is one of the four edges GetMeasureIDs offers as
            // OnLineLeftBottom.
            Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 左交点の配筋計算で用いる座標です。
        /// </summary>
        /// <param name="interpolater">補間値。上辺頂点を0、底辺頂点を1</param>
        public Math.Point get_OnLineLeftTopPoint(double interpolater)
        {
            Math.Point p1 = this.LeftTopPointOfUpper;
            // Lateral edge through the left-top corners of the lower and upper faces, lower corner
            // first.
            Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 左交点の配筋計算で用いる座標です。
        /// </summary>
        /// <param name="interpolater">補間値。上辺頂点を0、底辺頂点を1</param>
        public Math.Point get_OnLineRightBottomPoint(double interpolater)
        {
            Math.Point p1 = this.RightBottomPointOfUpper;
            // Lateral edge through the right-bottom corners, lower corner first.
            Math.Point v = Math.Line.Lerp(this.RightBottomPointOfLower, p1, interpolater);
            return v;
        }
        /// <summary>
        /// 右交点の配筋計算で用いる座標です。
        /// </summary>
        /// <param name="interpolater">補間値。底辺頂点を0、上辺頂点を1</param>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Math.Point this[double interpolater]
        {
            // Exposed as an indexer named OnLineRightTop; it follows the lateral right-top edge
            // from the lower to the upper face, and GetParameter resolves the OnLineRightTop name
            // through this[interpolater].
            get
            {
                Math.Point p1 = this.RightTopPointOfUpper;
                Math.Point v = Math.Line.Lerp(this.RightTopPointOfLower, p1, interpolater);
                return v;
            }
        }
        /// <summary>
        /// 配筋解析の要素探索における始点
        /// </summary>
        public virtual ValleLia.Math.Point StartPoint
        {
            get
            {
                // Start and end are the two face centres, so the line between them is the bar's
                // axis; Stretch, ModifyOnAxis and the route base point all use this line.
                return this.CenterPointOfLower;
            }
        }
        /// <summary>
        /// 配筋解析の要素探索における終点
        /// </summary>
        public virtual ValleLia.Math.Point EndPoint
        {
            get
            {
                return this.CenterPointOfUpper;
            }
        }
        /// <summary>
        /// 切り取りの形状の切り方です。
        /// </summary>
        public override ValleLia.Drawing.ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // Tells the viewport clipping code which cut mode applies to the axis line built
                // by GetClipBaseLine.
                return ValleLia.Drawing.ViewportClip.CutTypes.Both;
            }
        }

        /// <summary>
        ///  線のクリッピング判定に使用する線を返します。
        /// </summary>
        Math.Line GetClipBaseLine()
        {
            // Starts at the lower face centre and runs Depth along Normal, giving the axis that
            // GetPrimitives and IntersectsViewportClipBox clip against.
            ValleLia.Primitives.Cube p = primitive;
            Math.Point offset = p.ShapeOfLower.Normal * p.Depth;
            Math.Point ed = primitive.ShapeOfLower.Center + offset;
            Math.Line ret = new Math.Line(primitive.ShapeOfLower.Center, ed);
            return ret;
        }
        /// <summary>
        /// 図形プリミティブ一覧を取得します。
        /// </summary>
        /// <param name="clipCheck">切り取り領域確認フラグ</param>
        ValleLia.Primitives.PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // Reset before GetClipLineResult, which receives it by reference and may set it.
            clipped = false;
            ValleLia.Primitives.PrimitiveList pl = new ValleLia.Primitives.PrimitiveList();
            Math.Line clipLine = GetClipBaseLine();
            ValleLia.Drawing.ViewportClipBox.ClipLineResultList results = this.GetClipLineResult(this.ClipCutType, base.IsPrivateViewport, clipLine, drawingSurface, clipCheck, ref clipped);
            // No result segments means the axis is wholly outside the clip region, so an empty
            // list is returned and nothing is drawn.
            if (results.Count == 0)
            {
                return pl;
            }
            // In this case the entity's own primitive instance is returned, not a copy; callers
            // that recolour or flag items clone them first so the stored geometry is left alone.
            if (results.ContainsSW(0))
            {
                pl.Add(primitive);
                return pl;
            }
            for (int i = 0; i < results.Count; i++)
            {
                Math.Line clippedLine = results[i].Line;
                // Each clipped segment becomes its own Cube cloned from the full one, with Depth
                // set to the segment length: an axis of 3000 cut to 1200 gives a cube of Depth
                // 1200.
                ValleLia.Primitives.Cube cube = (ValleLia.Primitives.Cube)primitive.Clone();
                cube.Depth = clippedLine.Length();

                // The segment start S is projected onto the axis through the original centre along
                // Normal, and the cloned cube's lower face centre is moved there, so the piece
                // keeps the section and orientation and starts where the clip begins.
                Math.Point offset = cube.ShapeOfLower.Center + primitive.ShapeOfLower.Normal;
                Math.Point ed = Math.Line.Project(cube.ShapeOfLower.Center, offset, clippedLine.S);
                cube.ShapeOfLower.Center = ed;
                pl.Add(cube);
            }
            // Only the per-segment path marks the result as clipped; the early returns keep
            // whatever GetClipLineResult reported.
            clipped = true;
            return pl;
        }
        /// <summary>
        /// 図形プリミティブ一覧を取得します。
        /// </summary>
        /// <param name="clipCheck">切り取り領域確認フラグ</param>
        ValleLia.Primitives.PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck)
        {
            // Overload for callers that do not need to know whether clipping took place.
            bool clipped = false;
            return this.GetPrimitives(drawingSurface, clipCheck, ref clipped);
        }

        /// <summary>
        /// 角鋼の型番から単位重量(Kg/m)を算出します。
        /// </summary>
        /// <param name="width">サイズA</param>
        /// <param name="height">サイズB</param>
        public static double GetUnitWeight(double width, double height)
        {
            
            // Exact equality on both H and B against the cube-type table; the first row that
            // matches wins, and sizes with no row give 0, which the Width and Height setters then
            // store as UnitWeight.
            List<SteelSizeTable.Item> items = Application.SteelSizeTable.CubeTypeItems;
            double weight = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if(height == items[i].H)
                if (width == items[i].B)
                {
                    weight = items[i].Kg;
                    break;
                }
                
            }
            return weight;
        }
        /// <summary>
        /// 項目名の標準の書式を取得します。
        /// </summary>
        public static string GetDefaultItemNameLinkText()
        {
            // The link text names the model-number property, so by default the item name is the
            // prefix followed by the size.
            string r = ItemNamePrefix + GetLinkText("Parts.型番", "c0");
            return r;
        }
        /// <summary>
        /// 図形要素の名称
        ///(表示専用プロパティ)
        /// </summary>
        public override string EntityType
        {
            get
            {
                // A resource-style key string, not display text; GetExpSelGroup and GetExpSelItem
                // reuse it.
                string value = "General.SteelOfCubeType.SteelOfCubeType";
                return value;
            }
        }
        /// <summary>
        /// ツールヒントのメッセージ
        ///(表示専用プロパティ)
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // The tooltip shows the formatted Route.Weight property of this entity.
                string id = "Route.Weight";
                ValleLia.Tools.PropertyInfo info = Application.PropertyInfos[id];
                return this.GetPropertyText(info, null);
            }
        }
        /// <summary>
        /// 集計に対応しているかのフラグプロパティ
        ///(表示専用プロパティ)
        /// </summary>
        /// <returns>対応しているか</returns>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 集計のゾーン機能に対応しているかのフラグプロパティ
        ///(表示専用プロパティ)
        /// </summary>
        /// <returns>対応しているか</returns>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 集計する際に資料に記載するデータ配列を取得します。
        /// </summary>
        /// <param name="arg">集計引数</param>
        /// <param name="aggregateFile">資料に記された分類情報</param>
        /// <returns>集計データ配列</returns>
        public override ValleLia.Tools.AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregateFile means no filtering; when a file is given and it lacks the
            // cube-steel group key, this entity adds nothing to the aggregation.
            if (aggregateFile != null)
            {
                if (aggregateFile.ContainsGroupKey("Steel.CubeType") == false)
                {
                    return null;
                }
            }

            var d = new ValleLia.Tools.AggregateDataSteel();
            ValleLia.Tools.AggregateData[] arr = new ValleLia.Tools.AggregateData[]
            {
                d
            };
            d.GroupKey = "Steel.CubeType";
            d.AssortGroup = GetAggregateGroupName("Steel", "Steel.CubeType");
            // A missing layer leaves the layer column as an empty name rather than failing.
            var layer = FindLayer(this.LayerID);
            var layerName = "";
            if (layer != null) layerName = layer.Name;
            d.Layer = layerName;
            d.Floor = this.BaseFloorName;
            d.Item = "角鋼";
            d.Size = this.SteelSize;
            // Length is rounded to two decimals for the report, while Value uses the unrounded
            // Weight.
            d.Length = Math.Calc.Round(Depth, 2);
            SetAggregateCustomPropertyZoneData(arg, d);
            d.Value = this.Weight;

            return arr;
        }
        /// <summary>
        ///  図形要素を複製します。
        /// </summary>
        public override DbEntity Clone()
        {
            // A new instance whose constructor-made primitive is then filled by Copy, so the clone
            // shares no geometry with the source.
            var o = new SteelOfCubeType();
            o.Copy(this);
            return o;
        }
        /// <summary>
        /// 図形要素を指定した図形要素に複製します。
        /// </summary>
        /// <param name="sourceEntity">複製元の図形要素</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is copied for any source; the cube's fields are copied only when the
            // source is also a SteelOfCubeType, otherwise this entity keeps its own geometry.
            base.Copy(sourceEntity);

            var se = sourceEntity as SteelOfCubeType;
            if (se != null)
            {
                // Copies into the existing primitive instead of assigning the reference, so the
                // two entities never share one Cube.
                primitive.Copy(se.primitive);
                unitWeight = se.unitWeight;
                baseFloorName = se.baseFloorName;
            }
        }
        /// <summary>
        /// オブジェクトに情報を読み込みます。
        /// </summary>
        public override void Read(ValleLia.Tools.DictionaryReader reader)
        {
            // Read order mirrors Write: base data, primitive, UnitWeight, then BaseFloorName. The
            // fields are filled directly, so no setter runs, no Backup is made and no unit-weight
            // lookup happens.
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadDouble("UnitWeight", ref this.unitWeight);
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }
        /// <summary>
        /// オブジェクトに情報を書き込みます。
        /// </summary>
        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteDouble("UnitWeight", this.unitWeight);
            // Stores the raw field, so an entity without an explicit floor name reloads without
            // one and keeps deriving its floor from its height.
            writer.WriteString("BaseFloorName", this.baseFloorName);
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">値（出力専用）</param>
        /// <returns>パラメータの種類に対応していて、かつnameに適合したパラメータであればTrue　</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class gets the first chance; only names it does not handle fall through to
            // this type's parameters.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // The incoming name is reduced by GetParameterName before matching, so a name with a
            // bracket argument, such as an OnLine name, still matches on its bare part.
            string s = Math.StringConvert.GetParameterName(name);
            if (s == "Normal")
            {
                value = this.Normal.ToString();
            }
            else if (s == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (s == "YVector")
            {
                value = this.YVector.ToString();
            }
            else if (s == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (s == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (s == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (s == "HatchStyleType")
            {
                value = this.HatchStyleType.ToString();
            }
            else if (s == "HatchPitch")
            {
                value = this.HatchPitch.ToString();
            }
            else if (s == "HatchWidth")
            {
                value = this.HatchWidth.ToString();
            }
            else if (s == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (s == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (s == "Length")
            {
                value = this.Depth.ToString();
            }
            else if (s == "SizeA")
            {
                value = this.Width.ToString();
            }
            else if (s == "SizeB")
            {
                value = this.Height.ToString();
            }
            else if (s == "Weight")
            {
                value = this.Weight.ToString();
            }
            else if (s == "Height")
            {
                // Height and Height_NoCommand both return the floor-relative Interval, so what
                // they mean depends on whether the axis is vertical.
                value = Math.Calc.RoundEntity(this.Interval).ToString();
            }
            else if (s == "Height_NoCommand")
            {
                value = Math.Calc.RoundEntity(this.Interval).ToString();
            }
            else if (s == "TopHeight")
            {
                value = Math.Calc.RoundEntity(this.IntervalFromTop).ToString();
            }
            else if (s == "BottomHeight")
            {
                value = Math.Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (s == "Height_Meter")
            {
                // The *_Meter forms scale the rounded height by 0.001: an Interval of 3500 gives
                // 3.5.
                value = (Math.Calc.RoundEntity(this.Interval) * 0.001).ToString();
            }
            else if (s == "TopHeight_Meter")
            {
                value = (Math.Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
            }
            else if (s == "BottomHeight_Meter")
            {
                value = (Math.Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
            }
            else if (s == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (s == "SteelSizeCube")
            {
                value = this.SteelSize;
            }
            else if (s == "OldFormatedSize")
            {
                // OldFormatedSize, FormatedSize, PartsItemName and 型番 are aliases that all return
                // the same Height×Width text.
                value = this.FormatedSize;
            }
            else if (s=="FormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (s == "PartsItemName")
            {
                value = this.FormatedSize;
            }
            else if (s == "名称")
            {
                value = this.FormatedItemName;
            }
            else if (s == "型番")
            {
                value = this.FormatedSize;
            }
            else if (s == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (s == "CenterPointOfLower")
            {
                value = this.CenterPointOfLower.ToString();
            }
            else if (s == "LeftTopPointOfLower")
            {
                value = this.LeftTopPointOfLower.ToString();
            }
            else if (s == "LeftBottomPointOfLower")
            {
                value = this.LeftBottomPointOfLower.ToString();
            }
            else if (s == "RightTopPointOfLower")
            {
                value = this.RightTopPointOfLower.ToString();
            }
            else if (s == "RightBottomPointOfLower")
            {
                value = this.RightBottomPointOfLower.ToString();
            }
            else if (s == "CenterPointOfUpper")
            {
                value = this.CenterPointOfUpper.ToString();
            }
            else if (s == "LeftTopPointOfUpper")
            {
                value = this.LeftTopPointOfUpper.ToString();
            }
            else if (s == "LeftBottomPointOfUpper")
            {
                value = this.LeftBottomPointOfUpper.ToString();
            }
            else if (s == "RightTopPointOfUpper")
            {
                value = this.RightTopPointOfUpper.ToString();
            }
            else if (s == "RightBottomPointOfUpper")
            {
                value = this.RightBottomPointOfUpper.ToString();
            }
            else if (s == "RightPointOfLower")
            {
                value = this.RightPointOfLower.ToString();
            }
            else if (s == "TopPointOfLower")
            {
                value = this.TopPointOfLower.ToString();
            }
            else if (s == "LeftPointOfLower")
            {
                value = this.LeftPointOfLower.ToString();
            }
            else if (s == "BottomPointOfLower")
            {
                value = this.BottomPointOfLower.ToString();
            }
            else if (s == "RightPointOfUpper")
            {
                value = this.RightPointOfUpper.ToString();
            }
            else if (s == "TopPointOfUpper")
            {
                value = this.TopPointOfUpper.ToString();
            }
            else if (s == "LeftPointOfUpper")
            {
                value = this.LeftPointOfUpper.ToString();
            }
            else if (s == "BottomPointOfUpper")
            {
                value = this.BottomPointOfUpper.ToString();
            }
            else
            {
                // Only names that reach this branch parse a bracketed number from the full name,
                // with 0 when there is none; that number is the interpolation value for the OnLine
                // points.
                double interpolater = Math.StringConvert.GetParameterBracketToDouble(name, 0);
                if (s == "OnLineTopOfLower")
                {
                    value = this.get_OnLineTopOfLowerPoint(interpolater).ToString();
                }
                else if (s == "OnLineLeftOfLower")
                {
                    value = this.get_OnLineLeftOfLowerPoint(interpolater).ToString();
                }
                else if (s == "OnLineBottomOfLower")
                {
                    value = this.get_OnLineBottomOfLowerPoint(interpolater).ToString();
                }
                else if (s == "OnLineRightOfLower")
                {
                    value = this.get_OnLineRightOfLowerPoint(interpolater).ToString();
                }
                else if (s == "OnLineTopOfUpper")
                {
                    value = this.get_OnLineTopOfUpperPoint(interpolater).ToString();
                }
                else if (s == "OnLineLeftOfUpper")
                {
                    value = this.get_OnLineLeftOfUpperPoint(interpolater).ToString();
                }
                else if (s == "OnLineBottomOfUpper")
                {
                    value = this.get_OnLineBottomOfUpperPoint(interpolater).ToString();
                }
                else if (s == "OnLineRightOfUpper")
                {
                    value = this.get_OnLineRightOfUpperPoint(interpolater).ToString();
                }
                else if (s == "OnLineLeftBottom")
                {
                    value = this.get_OnLineLeftBottomPoint(interpolater).ToString();
                }
                else if (s == "OnLineLeftTop")
                {
                    value = this.get_OnLineLeftTopPoint(interpolater).ToString();
                }
                else if (s == "OnLineRightBottom")
                {
                    value = this.get_OnLineRightBottomPoint(interpolater).ToString();
                }
                else if (s == "OnLineRightTop")
                {
                    value = this[interpolater].ToString();
                }
                else
                {
                    // Unknown names return false and leave value as whatever the base call left in
                    // it.
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// パラメータを設定します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">値</param>
        /// <returns>パラメータの種類に対応していて、かつnameに適合したパラメータであればTrue　</returns>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            // Unlike GetParameter, the name is compared as given and not passed through
            // GetParameterName.
            if (name == "Vector")
            {
                Math.Point v = ValleLia.Math.Point.Parse(value);
                this.Vector = v;
            }
            else if (name == "Normal")
            {
                Math.Point n = ValleLia.Math.Point.Parse(value);
                this.Normal = n;
            }
            else if (name == "PenColor")
            {
                this.PenColor = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = Math.StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = Math.StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = Math.StringConvert.ToUInt32(value);
            }
            else if (name == "Length")
            {
                this.Depth = Math.StringConvert.ToDouble(value);
            }
            else if (name == "SizeA")
            {
                // SizeA and SizeB go through the Width and Height setters, so they may also
                // replace UnitWeight with a table value.
                this.Width = Math.StringConvert.ToDouble(value);
            }
            else if (name == "SizeB")
            {
                this.Height = Math.StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                // Goes through the Interval setter, which either lifts the bar by BasePoint height
                // or hands over to the top-height setter, depending on whether the axis is
                // vertical.
                this.Interval = Math.StringConvert.ToDouble(value);
            }
            else if (name == "Height_NoCommand")
            {
                this.Interval = Math.StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")
            {
                this.IntervalFromTop = Math.StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight")
            {
                this.IntervalFromBottom = Math.StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "SteelSizeCube")
            {
                // The size text sets Height, Width and UnitWeight together, with the parsed weight
                // applied last.
                this.SteelSize = value;
            }
            else if (name == "BasePoint")
            {
                // Moves the whole bar without changing Depth; the text is parsed with Point.Parse.
                Math.Point p = ValleLia.Math.Point.Parse(value);
                this.BasePoint = p;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// パラメータの値を検査します。
        /// </summary>
        /// <param name="errs">エラー通知用。nullを指定する場合もあり</param>
        /// <returns>成否</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            bool b = true;
            // Each check is a separate if, so every failing value adds its own message; 0.01 is
            // the smallest accepted value, and errs may be null, in which case only the result is
            // reported.
            if (this.Depth < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            if (this.Width < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }
            if (this.Height < 0.01)
            {
                b = false;
                if (errs != null)
                {
                    errs.Add("サイズBに0以下の数値は指定できません");
                }
            }
            return b;

        }
        /// <summary>
        /// パラメータをリンクすることができるパラメータを列挙します。
        /// </summary>
        /// <returns>パラメータ名のコレクション</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Extends the base list with the link-capable IDs; the same list is repeated in
            // GetPropertyIDs, which also adds Geometry.BasePoint.
            StringCollection r = base.GetParameterNamesOfParameterLink();
            r.Add("Design.PenColor");
            r.Add("Design.PenWidth");
            r.Add("Design.PenPattern");
            r.Add("Design.HatchStyleType");
            r.Add("Design.HatchPitch");
            r.Add("Design.HatchWidth");
            r.Add("Design.Paint");
            r.Add("Design.CGColor");
            r.Add("Route.Length");
            r.Add("Route.Height_NoCommand");
            r.Add("Route.TopHeight");
            r.Add("Route.BottomHeight");
            r.Add("Route.BaseFloorName");
            r.Add("Route.Weight");
            r.Add("Route.SteelSizeCube");
            r.Add("FormatedString.FormatedSize");

            return r;
        }
        /// <summary>
        /// プロパティの情報の取得に対応しているプロパティIDのコレクションを取得します。
        /// </summary>
        /// <param name="arg">プロパティ取得用の引数</param>
        /// <returns>プロパティIDのコレクション</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Each ID added here should also get a state in GetPropertyState; otherwise it stays
            // at PropertyState.None.
            StringCollection r = base.GetPropertyIDs(arg);
            r.Add("Design.PenColor");
            r.Add("Design.PenWidth");
            r.Add("Design.PenPattern");
            r.Add("Design.HatchStyleType");
            r.Add("Design.HatchPitch");
            r.Add("Design.HatchWidth");
            r.Add("Design.Paint");
            r.Add("Design.CGColor");
            r.Add("Route.Length");
            r.Add("Route.Height_NoCommand");
            r.Add("Route.TopHeight");
            r.Add("Route.BottomHeight");
            r.Add("Route.BaseFloorName");
            r.Add("Route.Weight");
            r.Add("Route.SteelSizeCube");
            r.Add("FormatedString.FormatedSize");
            r.Add("Geometry.BasePoint");
            return r;
        }
        /// <summary>
        /// プロパティの情報を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティの情報</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            var state = base.GetPropertyState(propertyID);
            // This type's IDs are decided only when the base class reports None, so a base state
            // for the same ID takes priority.
            if (state == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width become read-only when the style type is 0 or less, that is
                    // when no hatching is shown.
                    state = ((HatchStyleType > 0) ? (PropertyState.Normal | PropertyState.Normal) : (PropertyState.Normal | PropertyState.ReadOnly));
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    state = ((HatchStyleType > 0) ? (PropertyState.Normal | PropertyState.Normal) : (PropertyState.Normal | PropertyState.ReadOnly));
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.Length")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.Height_NoCommand")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "Route.Weight")
                {
                    // Weight is computed from Depth and UnitWeight, so it is read-only;
                    // FormatedSize below is read-only for the same reason.
                    state = PropertyState.Normal | PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.SteelSizeCube")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    state = PropertyState.Normal | PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal | PropertyState.Normal;
                }
            }
            return state;
        }
        /// <summary>
        /// 寸法記入に対応しているプロパティIDのコレクションを取得します。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>プロパティID一覧</returns>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            StringCollection ret = new StringCollection();
            // Offers the four lateral edges from the lower to the upper face, the same names
            // CreateSearchPoints registers and GetParameter resolves.
            ret.Add("Line." + "OnLineLeftBottom");
            ret.Add("Line." + "OnLineLeftTop");
            ret.Add("Line." + "OnLineRightBottom");
            ret.Add("Line." + "OnLineRightTop");

            return ret;
        }

        /// <summary>
        /// ビューポートの座標系の図形を作成します
        /// </summary>
        /// <param name="drawingSurface">描画先の描画領域のオブジェクト</param>
        public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // A null base entity means nothing is drawn for this surface, and the method stops
            // before any clipping work.
            ValleLia.Drawing.DrawEntity groupEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (groupEntity == null)
            {
                return null;
            }
            // Stays the default colour unless check mode is on, where the colour is chosen from
            // the BasePoint.
            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                Math.Point pt = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(pt);
            }
            byte checkClipZoomMode = 0;
            bool clipped = false;
            // When the group uses a temporary colour, clipping is not checked (flag 0) and the
            // full primitive is drawn.
            checkClipZoomMode = (byte)(groupEntity.TemporaryColor ? 0 : 1);
            ValleLia.Primitives.PrimitiveList pl = this.GetPrimitives(drawingSurface, checkClipZoomMode != 0, ref clipped);
            // When clipping did cut the bar and the surface shows clipped parts, the unclipped
            // pieces are drawn first with pen colour 1000 and marked as never hidden; they are
            // cloned because the unclipped list can hold the entity's own primitive.
            if (clipped && this.IsShowClipped(drawingSurface))
            {
                foreach (var item in this.GetPrimitives(drawingSurface, false))
                {
                    ValleLia.Primitives.Primitive t = item.Clone();
                    t.HL_NoneHiddenLine = true;
                    t.SetPenColor(1000);
                    t.AddDrawItemsToDrawEntity(groupEntity, drawingSurface);
                }
            }
            foreach (ValleLia.Primitives.Primitive item2 in pl)
            {
                // Each clipped piece goes through the comparison and check-mode hook, which
                // receives the check colour before it adds its draw items.
                this.GetDrawingsComparisonAndCheckModePrimitive(item2, checkColor).AddDrawItemsToDrawEntity(groupEntity, drawingSurface);
            }
            return groupEntity;
        }
        /// <summary>
        /// CADへの出力に対応した図形要素を取得します。
        /// </summary>
        /// <param name="drawingSurface">描画先のデバイス情報</param>
        public override ValleLia.Primitives.ExportPrimitives GetExportPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Primitives.ExportPrimitives e = this.CreateBasicExportPrimitives(drawingSurface);
            if (e == null)
            {
                return null;
            }
            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                Math.Point pt = this.BasePoint;
                checkColor = this.GetDisplayCheckColor(pt);
            }
            // Export always clips; items are cloned before recolouring because the list may hold
            // the stored primitive itself.
            foreach (ValleLia.Primitives.Primitive item in this.GetPrimitives(drawingSurface, true))
            {
                ValleLia.Primitives.Primitive p = item.Clone();
                if (this.CheckMode)
                {
                    p.SetPenColor(checkColor);
                }
                e.Add(p);
            }
            return e;
        }

        /// <summary>
        /// 要素の探索に使用する探索点配列を作成します。
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>探索点配列</returns>
        public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            var sp = new ValleLia.Drawing.SearchPoints();

            // Registers the two face centres and the eight corners as snap points under the names
            // GetParameter understands.
            sp.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
            sp.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            sp.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            sp.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            sp.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            sp.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
            sp.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            sp.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            sp.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            sp.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            Math.Point rightTopEnd = this.RightTopPointOfUpper;
            Math.Point rightTopStart = this.RightTopPointOfLower;
            // Each search line uses the same start and end as the matching interpolation method,
            // so a snapped position and the parameter value computed from its bracket number
            // agree.
            Math.Line rightTopLine = new Math.Line(rightTopStart, rightTopEnd);
            sp.AddOnLine("OnLineRightTop", rightTopLine, drawingSurface);
            Math.Point rightBottomEnd = this.RightBottomPointOfUpper;
            Math.Point rightBottomStart = this.RightBottomPointOfLower;
            Math.Line rightBottomLine = new Math.Line(rightBottomStart, rightBottomEnd);
            sp.AddOnLine("OnLineRightBottom", rightBottomLine, drawingSurface);
            Math.Point leftTopEnd = this.LeftTopPointOfUpper;
            Math.Point leftTopStart = this.LeftTopPointOfLower;
            Math.Line leftTopLine = new Math.Line(leftTopStart, leftTopEnd);
            sp.AddOnLine("OnLineLeftTop", leftTopLine, drawingSurface);
            Math.Point leftBottomEnd = this.LeftBottomPointOfUpper;
            Math.Point leftBottomStart = this.LeftBottomPointOfLower;
            Math.Line leftBottomLine = new Math.Line(leftBottomStart, leftBottomEnd);
            sp.AddOnLine("OnLineLeftBottom", leftBottomLine, drawingSurface);
            Math.Point rightOfLowerEnd = this.RightTopPointOfLower;
            Math.Point rightOfLowerStart = this.RightBottomPointOfLower;
            Math.Line rightOfLowerLine = new Math.Line(rightOfLowerStart, rightOfLowerEnd);
            sp.AddOnLine("OnLineRightOfLower", rightOfLowerLine, drawingSurface);
            Math.Point leftOfLowerEnd = this.LeftBottomPointOfLower;
            Math.Point leftOfLowerStart = this.LeftTopPointOfLower;
            Math.Line leftOfLowerLine = new Math.Line(leftOfLowerStart, leftOfLowerEnd);
            sp.AddOnLine("OnLineLeftOfLower", leftOfLowerLine, drawingSurface);
            Math.Point topOfLowerEnd = this.LeftTopPointOfLower;
            Math.Point topOfLowerStart = this.RightTopPointOfLower;
            Math.Line topOfLowerLine = new Math.Line(topOfLowerStart, topOfLowerEnd);
            sp.AddOnLine("OnLineTopOfLower", topOfLowerLine, drawingSurface);
            Math.Point bottomOfLowerEnd = this.RightBottomPointOfLower;
            Math.Point bottomOfLowerStart = this.LeftBottomPointOfLower;
            Math.Line bottomOfLowerLine = new Math.Line(bottomOfLowerStart, bottomOfLowerEnd);
            sp.AddOnLine("OnLineBottomOfLower", bottomOfLowerLine, drawingSurface);
            Math.Point rightOfUpperEnd = this.RightTopPointOfUpper;
            Math.Point rightOfUpperStart = this.RightBottomPointOfUpper;
            Math.Line rightOfUpperLine = new Math.Line(rightOfUpperStart, rightOfUpperEnd);
            sp.AddOnLine("OnLineRightOfUpper", rightOfUpperLine, drawingSurface);
            Math.Point leftOfUpperEnd = this.LeftBottomPointOfUpper;
            Math.Point leftOfUpperStart = this.LeftTopPointOfUpper;
            Math.Line leftOfUpperLine = new Math.Line(leftOfUpperStart, leftOfUpperEnd);
            sp.AddOnLine("OnLineLeftOfUpper", leftOfUpperLine, drawingSurface);
            Math.Point topOfUpperEnd = this.LeftTopPointOfUpper;
            Math.Point topOfUpperStart = this.RightTopPointOfUpper;
            Math.Line topOfUpperLine = new Math.Line(topOfUpperStart, topOfUpperEnd);
            sp.AddOnLine("OnLineTopOfUpper", topOfUpperLine, drawingSurface);
            Math.Point bottomOfUpperEnd = this.RightBottomPointOfUpper;
            Math.Point bottomOfUpperStart = this.LeftBottomPointOfUpper;
            Math.Line bottomOfUpperLine = new Math.Line(bottomOfUpperStart, bottomOfUpperEnd);
            sp.AddOnLine("OnLineBottomOfUpper", bottomOfUpperLine, drawingSurface);

            return sp;
        }
        /// <summary>
        /// 移動回転拡大縮小リバースの図形要素の編集機能に対応する編集機能のトラッカー群を取得します。
        /// </summary>
        /// <param name="drawingSurface">描画先の描画領域のオブジェクト、座標変換に使用</param>
        public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            var pts = new ValleLia.Drawing.Trackers();

            // The left tracker sits on the lower face centre and drags against Normal, the right
            // one on the upper face centre along Normal; ModifyOnAxis handles them by these names.
            Math.Point leftVector = this.Normal * -1;
            Math.Point leftBase = this.CenterPointOfLower;
            Math.Point leftPoint = this.CenterPointOfLower;
            ValleLia.Drawing.Tracker leftTracker = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", leftPoint, leftBase, leftVector);
            pts.Add(leftTracker);
            Math.Point rightVector = this.Normal;
            Math.Point rightBase = this.CenterPointOfUpper;
            Math.Point rightPoint = this.CenterPointOfUpper;
            ValleLia.Drawing.Tracker rightTracker = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", rightPoint, rightBase, rightVector);
            pts.Add(rightTracker);
            Math.Point v = this.Vector;
            Math.Point n = this.Normal;
            Math.Point basePoint = this.BasePoint;
            // Rotation and move handles both sit at BasePoint, the midpoint of the axis.
            double angle = GetRotateTrackerAngle(n, v, null);
            ValleLia.Drawing.Tracker rotateTracker = CreateRotateTracker(drawingSurface, basePoint, angle);
            pts.Add(rotateTracker);
            Math.Point movePoint = this.BasePoint;
            ValleLia.Drawing.Tracker moveTracker = CreateMoveTracker(drawingSurface, movePoint);
            pts.Add(moveTracker);

            return pts;
        }
        /// <summary>
        /// 隠線図の図形要素を作成します
        /// </summary>
        /// <param name="drawingSurface">描画先の描画領域のオブジェクト</param>
        /// <param name="gap">交線距離</param>
        public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            ValleLia.Drawing.HiddenEntity groupEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (groupEntity == null)
            {
                return null;
            }
            // Hidden-line output uses the clipped primitives, like export.
            foreach (ValleLia.Primitives.Primitive item in this.GetPrimitives(drawingSurface, true))
            {
                item.AddHiddenItemsToHiddenEntity(groupEntity, drawingSurface);
            }
            return groupEntity;
        }
        /// <summary>
        /// 3次元図の図形要素を作成します
        /// </summary>
        /// <param name="shadingDocument">図形を追加するデータベース</param>
        public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
        {
            ShadingEntity se = CreateBasicShadingEntity(shadingDocument);
            if (se == null) return null;

            // Shading does not clip. In check mode a clone carries the check colour, so the stored
            // CGColor is not changed.
            if (this.CheckMode)
            {
                var val = primitive.Clone();
                Math.Point pt = this.BasePoint;
                var color = this.GetDisplayCheckColor(pt);
                val.SetCGColor(color);
                val.AddShadingItemsToShadingEntity(se, shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(se, shadingDocument.Settings);
            }

            return se;
        }
        /// <summary>
        /// 指定した描画先に対する図形要素の外接囲みを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画先</param>
        /// <returns>図形要素の外接囲み</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only the centre of this box is set, at BasePoint, and the drawing surface is not
            // used.
            Box bbx = new Box();
            Math.Point center;
            center = this.BasePoint;
            bbx.Center = center;

            return bbx;
        }
        /// <summary>
        /// 図形要素の外接囲みを取得します。
        /// </summary>
        public override Box GetBoundingBox()
        {
            // Surface-independent bounds come from the whole primitive rather than from BasePoint.
            Box bbx = primitive.GetBoundingBox();
            return bbx;
        }
        /// <summary>
        /// 指定したビューポートクリップボックスと交差するか
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool r;
            // The test uses only the axis line, so a clip box that touches the side of the bar but
            // not its axis reports no intersection.
            Math.Line s = this.GetClipBaseLine();
            r = clipBox.Intersects(s);
            return r;
        }

        /// <summary>
        /// 干渉面の法線を取得（つらいち検出用）
        /// </summary>
        public override Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }
        /// <summary>
        /// 干渉面のベクトルを取得（つらいち検出用）
        /// </summary>
        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        /// <summary>
        /// 図形要素を移動します。
        /// </summary>
        /// <param name="arg">移動の引数</param>
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            // Translation is applied to the primitive directly; all derived points follow because
            // they are computed from it.
            primitive.Move(arg.MoveVector);
        }
        /// <summary>
        /// 図形要素を回転します。
        /// </summary>
        /// <param name="arg">回転の引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // Moving the base point to the origin, transforming and moving back makes the rotation
            // pivot on arg.BasePoint; Scale and Reverse follow the same order.
            primitive.Move(-arg.BasePoint);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// 図形要素を拡大縮小します。
        /// </summary>
        /// <param name="arg">拡大縮小の引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            primitive.Move(-arg.BasePoint);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// 図形要素を向かい合わせます。
        /// </summary>
        /// <param name="arg">反転の引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            primitive.Move(-arg.BasePoint);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// パラメータを移動します。
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value = null;
            // Measuring a point against itself changes nothing and is rejected before any Backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            this.Backup();

            value = null;
            // Both points are resolved as text through GetParameter and parsed, so any name
            // GetParameter knows, including OnLine names, can serve as an end.
            if (GetParameter(arg.BasePointName, ref value) == false)
            {
                return false;
            }
            Math.Point bP = Math.Point.Parse(value);
            if (GetParameter(arg.MovePointName, ref value) == false)
            {
                return false;
            }
            Math.Point mP = Math.Point.Parse(value);

            var nor = this.Vector;
            var axis = this.Normal;
            // Only a measure along the bar's own axis (AXIS_Z for this Normal and Vector) is
            // handled; other axis types return false.
            var axisType = arg.GetAxisType(axis, nor);
            if (axisType == MeasureArg.AxisTypes.AXIS_Z)
            {
                double d = 0;
                if (arg.MeasureMoveDepth(primitive.ShapeOfLower, ref d, bP, mP, false))
                {
                    string s1 = "OfLower";
                    // When the moved point is on the lower face, BasePoint is shifted so that the
                    // lower face moves and the upper face stays; otherwise only Depth changes and
                    // the lower face stays.
                    if (arg.MovePointLabel.EndsWith(s1))
                    {
                        // Worked through BasePoint: going from Depth 1000 to 1300 moves the base
                        // 300 back along Normal, which moves the lower face centre back 300 while
                        // the upper face keeps its place.
                        Math.Point offset = this.Normal * (d - this.Depth);
                        Math.Point newBase = this.BasePoint - offset;
                        this.BasePoint = newBase;
                    }
                    // Depth is written to the primitive directly, skipping the property setter,
                    // which would re-centre the faces and undo the shift above.
                    primitive.Depth = d;
                }
                // Returns true for an axial measure even when MeasureMoveDepth reports no change.
                return true;
            }
            return false;
        }
        /// <summary>
        /// プリミティブの一覧を作成します。
        /// </summary>
        public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
        {
            ValleLia.Primitives.PrimitiveList pl = new ValleLia.Primitives.PrimitiveList();
            // Returns a clone, so changes made by the caller to the list do not reach the entity;
            // GetPrimitive, by contrast, returns the live instance.
            pl.Add(primitive.Clone());
            return pl;
        }
        /// <summary>
        /// パラメータを座標軸に沿って移動します。
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup happens before the name check, so drags with other names still record a
            // backup.
            this.Backup();
            if ((arg.Name == "LeftPoint") || (arg.Name == "RightPoint"))
            {
                double depth;
                if (arg.basePointIsCenter)
                {
                    // With the base point at the centre, both ends move by the drag amount, so the
                    // length changes by twice that; the Depth setter keeps BasePoint fixed.
                    double value = arg.Value * 2.0;
                    this.Depth = Math.Calc.GetAboveMinimumValue(false, this.Depth, value);
                }
                else
                {
                    double moveValue = arg.Value;
                    depth = Math.Calc.GetAboveMinimumValue(false, this.Depth, moveValue);
                    // The reference direction runs from EndPoint back to StartPoint, that is
                    // toward the lower face.
                    Math.Point direction = this.StartPoint - this.EndPoint;
                    Math.Point vector = direction.UnitVector();
                    double d = Math.Point.Angle(arg.Vector, vector);
                    d = System.Math.Abs(Math.Angle.Revise(d));
                    // A drag perpendicular to the axis (about 90 degrees) changes nothing.
                    if (!Math.Calc.IsNearValue(d, 90))
                    {
                        // Under 90 degrees the drag points toward the lower face, so BasePoint is
                        // shifted to keep the upper face fixed while the lower face moves; over 90
                        // degrees only Depth changes and the upper face moves.
                        if (d < 90)
                        {
                            Math.Point offset = this.Normal * (depth - this.Depth);
                            Math.Point newBase = this.BasePoint - offset;
                            this.BasePoint = newBase;
                        }
                        // Written directly to the primitive for the same reason as in MeasureMove:
                        // the Depth setter would re-centre the faces.
                        primitive.Depth = depth;
                    }
                }
            }
        }
        /// <summary>
        ///  配筋解析のルートの基準点を取得します。
        /// </summary>
        /// <param name="connectCenter">中心に接続するか</param>
        public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            var mdlP = this.EndPoint;
            // The midpoint of the two face centres; connectCenter does not affect the result.
            var pt = (this.StartPoint + mdlP) * 0.5;

            return pt;
        }

        /// <summary>
        ///  配筋図で使用するベクトルを取得します。
        /// </summary>
        public virtual Math.Point GetFrameRouteVector()
        {
            // In frame drawings the route runs along the extrusion axis, with YVector as its
            // normal and Width and Height as the section.
            return Normal;
        }
        /// <summary>
        /// 配筋図で使用する法線を取得します。
        /// </summary>
        public virtual Math.Point GetFrameRouteNormal()
        {
            return YVector;
        }
        /// <summary>
        /// 配筋図で使用する幅を取得します。
        /// </summary>
        public virtual double GetFrameShapeWidth()
        {
            double v = Width;

            return v;
        }
        /// <summary>
        /// 配筋図で使用する高さを取得します。
        /// </summary>
        public virtual double GetFrameShapeHeight()
        {
            double v = Height;

            return v;
        }
        /// <summary>
        /// 配筋図のルートの情報テキストの回転方法。
        /// </summary>
        public virtual Alignment GetFrameRouteInfomationTextAlignment()
        {
            return Alignment.Center;
        }
        /// <summary>
        /// 抜け漏れデータの処理時、アイテム(情報)名として使用するかの判定値です。
        /// </summary>
        public override bool IsExpSelItem()
        {
            return true;
        }
        /// <summary>
        /// 抜け漏れデータの処理時、フロア名として使用する文字列です。
        /// </summary>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }
        /// <summary>
        /// 抜け漏れデータの処理時、グループ名として使用する文字列です。
        /// </summary>
        public override string GetExpSelGroup()
        {
            return this.EntityType;
        }
        /// <summary>
        /// 抜け漏れデータの処理時、アイテム名として使用する文字列です。
        /// </summary>
        public override string GetExpSelItem()
        {
            // Uses the same Height×Width text as FormatedSize, with the entity-type key and a
            // backslash in front.
            string name = this.Height + "×" + this.Width;
            string v = this.EntityType + "\\" + name;
            return v;
        }

        /// <summary>
        /// 始点と終点を動かして長さを変化させます。
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            bool direction = false;
            var end = this.EndPoint;
            var start = this.StartPoint;
            // StretchDirection decides which end is being moved; when it reports false the stretch
            // is ignored.
            if (!arg.SelectRange.StretchDirection(start, end, ref direction))
                return;

            var unit = (this.EndPoint - this.StartPoint).UnitVector();
            // Only the part of the move along the axis counts: a move of 200 along the axis and 50
            // across it changes the length by 200.
            double moveLength = arg.MoveVector.ComponentsOfVector(unit);

            double delta;
            // When direction is true, the move length is counted with the opposite sign before it
            // is added to Depth.
            if (direction)
                delta = -moveLength;
            else
                delta = moveLength;

            double newDepth = this.Depth + delta;
            // A stretch that would leave less than 0.01 of length deletes the entity instead of
            // keeping a degenerate bar.
            if (newDepth < 0.01)
            {
                this.Delete();
            }
            else
            {
                Math.Point shift;
                Math.Point newBase;
                // The base point moves half of the length change toward the moving end; the Depth
                // setter then keeps that new midpoint, so the far face stays fixed. From 1000 to
                // 1200, the base moves 100 and the near face does not move.
                var half = this.Normal * ((newDepth - Depth) * 0.5);
                if (direction)
                    shift = -half;
                else
                    shift = half;

                newBase = this.BasePoint + shift;
                this.BasePoint = newBase;
                this.Depth = newDepth;
            }

        }
        /// <summary>
        /// 別と図形的に重なっていて(ほとんど似た状態)、同じ位置かの検査
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            SteelOfCubeType ds = entity as SteelOfCubeType;
            if (ds == null)
            {
                return false;
            }
            // Unit weights must also agree, so two bars that look the same but weigh differently
            // are not treated as near.
            if (Calc.IsNearValue(UnitWeight, ds.UnitWeight) == false)
            {
                return false;
            }
            var p1 = this.primitive;
            var p2 = ds.primitive;
            // External entities are compared at their placed position; the offset is applied to a
            // clone so the stored primitive does not move.
            if (IsExternal)
            {
                p1 = (Primitives.Cube)p1.Clone();
                var o1 = ExternalBasePoint;
                p1.Move(o1);
            }
            if (ds.IsExternal)
            {
                p2 = (Primitives.Cube)p2.Clone();
                var o2 = ds.ExternalBasePoint;
                p2.Move(o2);
            }
            // The geometric comparison uses a tolerance of 0.001 and covers everything held in the
            // primitive.
            if (p1.IsNear(p2, 0.001) == false)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 角柱の法線を取得
        /// </summary>
        public Math.Point GetNormal()
        {
            // In this interface the normal is the negated YVector, and GetVector below returns the
            // extrusion axis.
            Math.Point ret = -this.YVector;
            return ret;
        }
        /// <summary>
        /// 角柱のベクトルを取得
        /// </summary>
        public Math.Point GetVector()
        {
            return this.Normal;
        }
        /// <summary>
        /// 角柱の法線、ベクトルを設定
        /// </summary>
        public void SetNormalAndVector(Math.Point normal, Math.Point vector)
        {
            // The interface's vector becomes this entity's Normal (the extrusion axis), and the
            // cross product of the given normal and vector becomes Vector, the reverse of what
            // GetNormal and GetVector report.
            this.Normal = vector;
            Math.Point v = Math.Point.Cross(normal, vector);
            this.Vector = v;
        }
        /// <summary>
        /// 角柱の基準点を取得
        /// </summary>
        public Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }
        /// <summary>
        /// 角柱の基準点を設定
        /// </summary>
        public void SetBasePoint(Math.Point value)
        {
            this.BasePoint = value;
        }
        /// <summary>
        /// 長さを取得
        /// </summary>
        public double GetDepth()
        {
            return this.Depth;
        }
        /// <summary>
        /// 長さを設定
        /// </summary>
        public void SetDepth(double value)
        {
            this.Depth = value;
        }
        /// <summary>
        /// 基準の階の名称を取得
        /// </summary>
        public string GetBaseFloorName()
        {
            return this.BaseFloorName;
        }
        /// <summary>
        /// 基準の階の名称を設定
        /// </summary>
        public void SetBaseFloorName(string value)
        {
            this.BaseFloorName = value;
        }
        /// <summary>
        /// 途中で折れるかのフラグを取得
        /// </summary>
        public bool GetHaveBrokenLine()
        {
            // This shape has no bend; the matching setter ignores its argument.
            return false;
        }
        /// <summary>
        /// 途中で折れるかのフラグを設定
        /// </summary>
        public void SetHaveBrokenLine(bool value)
        {
        }
        /// <summary>
        /// サイズAを設定
        /// </summary>
        public void SetHeightA(double value)
        {
            // Size A in this interface maps to Height and size B to Width, the same order
            // FormatedSize prints; each setter may replace UnitWeight with a table lookup.
            Height = value;
        }
        /// <summary>
        /// サイズBを設定
        /// </summary>
        public void SetHeightB(double value)
        {
            Width = value;
        }
        /// <summary>
        /// 長さCを設定
        /// </summary>
        public void SetDepthC(double value)
        {
        }
        /// <summary>
        /// 長さDを設定
        /// </summary>
        public void SetDepthD(double value)
        {
        }
        /// <summary>
        /// ユニットウェイトを設定
        /// </summary>
        public void SetUnitWeight(double value)
        {
            UnitWeight = value;
        }
        /// <summary>
        /// 型番を取得
        /// </summary>
        public SteelSizeTable.Item GetSteelSizeTableItem()
        {
            // Goes through the SteelSize text and parses it back, so the item holds the current
            // Height, Width and UnitWeight.
            SteelSizeTable.Item ret = SteelSizeTable.Item.Parse(SteelSize);
            return ret;
        }

        /// <summary>
        /// 内部プリミティブを取得
        /// </summary>
        public ValleLia.Drawing.IPrimitive GetPrimitive()
        {
            // Returns the live primitive, not a copy: changes made through it bypass Backup and
            // every setter rule above.
            return primitive;
        }
    }
}
