/*
 * Models a fire-compartment part entity. A point part is drawn as a sphere, and any other shape is
 * drawn as a cube, placed by a center point with a width direction (Vector) and a height direction
 * (Normal). Most property setters call Backup before changing a field, while the transform methods
 * call Backup once and then write the fields directly. GetPrimitives feeds drawing, shading, IFC
 * export and bounding boxes, and scales the symbol size by whichever drawing surface is passed in.
 * Penetration details for point parts are cached in a non-serialized field that is filled on
 * demand through the owning document.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 防火区画パーツクラス
    /// </summary>
    /// <remarks>
    /// 防火区画パーツを定義します。
    /// </remarks>
    public class FireCompartmentParts : ArchitectureEntity, IMove, IRotate, IScale, IReverse,
        IMoveSleeveWithRoute, IRoute, IModifyOnAxis, IModifyRectangleEdge, IDordeNoExport
    {
        #region 定義
        /// <summary>
        /// 形状
        /// </summary>
        public enum ShapeType
        {
            /// <summary>
            /// 点
            /// </summary>
            Point,
            /// <summary>
            /// 長方形
            /// </summary>
            Rectangle,
            /// <summary>
            /// Only Point and Rectangle are tested by name in this class. Any other value falls
            /// into the non-Point branches, so it is drawn and bounded as a cube and goes through
            /// the plane test in IsInSidePoint. It gets none of the Rectangle-only properties,
            /// search points or trackers.
            /// </summary>
            Hexagon = 2,
            Plane = 3,
            Symbol = 4,
            Wall = 5,
        }
        #endregion

        #region メンバ変数
        /// <summary>
        /// Pen and hatch settings are copied onto each primitive built by GetSpherePrimitive and
        /// GetCubePrimitive. Write saves them and Read loads them under matching keys.
        /// </summary>
        private short penColor;
        private short penWidth;
        private short penPattern;
        private Int16 hatchStyle;
        /// <summary>
        /// A stored pitch below 0.1 means no explicit pitch. The HatchPitch getter then substitutes
        /// the default pitch of the current hatch style.
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// Zero is reported as 1 by the HatchWidth getter, and the setter refuses to store zero.
        /// </summary>
        private Int16 hatchWidth;
        private PaintFlags paint;
        /// <summary>
        /// When a file has no CGColor key, Read derives this value from the palette entry of
        /// penColor, so penColor must already have been read.
        /// </summary>
        private uint cgColor;

        /// <summary>
        /// Center of the part. StartPoint and EndPoint lie half a Width away along vector, and the
        /// top and bottom faces lie half a Height away along normal.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Direction along which Width is measured; YVector is derived from it and normal. Rotate
        /// and Reverse transform it, while Move and Scale leave it unchanged.
        /// </summary>
        private Point vector;
        /// <summary>
        /// Direction along which Height is measured. The cube's depth, the top and bottom faces and
        /// the top and bottom tracker handles all lie along it.
        /// </summary>
        private Point normal;

        /// <summary>
        /// Catalogue fields. GetParameter("Type") joins classification, type and certification
        /// number with backslashes, and SetParameter("Type") splits that three-part form back into
        /// the fields.
        /// </summary>
        private string classification;
        private string type;
        private string certificationNumber;
        /// <summary>
        /// Selects sphere or cube geometry. It also decides which properties, search points,
        /// trackers and penetration lookups apply to the part.
        /// </summary>
        private ShapeType shape;
        /// <summary>
        /// symbolSize is divided by the drawing surface scale to give the sphere diameter, or the
        /// symbol-derived side of the rectangle in GetRectangle. width and height are model lengths
        /// along vector and normal and are not scaled by the surface.
        /// </summary>
        private double symbolSize;
        private double width;
        private double height;

        /// <summary>
        /// 防火区画貫通付属部材設定情報
        /// </summary>
        [NonSerialized]
        private FireCompartmentPenetrationInfo fireCompartmentPenetrationInfo;
        #endregion

        #region プロパティ
        /// <summary>
        /// ツールチップメッセージを取得
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // Builds a prefix from Type and the certification number in parentheses, and adds
                // a line break only when that prefix is non-empty. The base tooltip follows. For
                // Type "A" and number "B" the text starts with "A(B)" and a newline; with both
                // empty, only the base text is returned.
                string msg = "";

                if (!string.IsNullOrEmpty(Type))
                {
                    msg += Type;
                }
                if (!string.IsNullOrEmpty(CertificationNumber))
                {
                    string numberText = $"({CertificationNumber})";
                    msg += numberText;
                }
                if (!string.IsNullOrEmpty(msg))
                {
                    msg += "\n";
                }

                string baseMsg = msg + base.ToolTipMessage;

                System.GC.KeepAlive(this);

                return baseMsg;
            }
        }

        /// <summary>
        /// 線色を取得・設定
        /// </summary>
        public override Int16 PenColor
        {
            set
            {
                // Backup runs only when the value really changes, so assigning the current value
                // calls no Backup and leaves the entity as it is. The same pattern holds for the
                // other plain setters of this class.
                if (this.penColor != value) {
                    Backup();
                    this.penColor = value;
                }
            }
            get
            {
                return this.penColor;
            }
        }
        /// <summary>
        /// 線幅を取得・設定
        /// </summary>
        public override Int16 PenWidth
        {
            set
            {
                if (this.penWidth != value) {
                    Backup();
                    this.penWidth = value;
                }
            }
            get
            {
                return this.penWidth;
            }
        }
        /// <summary>
        /// 線種を取得・設定
        /// </summary>
        public override Int16 PenPattern
        {
            set
            {
                if (this.penPattern != value) {
                    Backup();
                    this.penPattern = value;
                }
            }
            get
            {
                return this.penPattern;
            }
        }
        /// <summary>
        /// ハッチングスタイルを取得・設定
        /// </summary>
        public override Int16 HatchStyle
        {
            set
            {
                // Changing the style also resets the stored pitch to that style's default pitch
                // from the application hatch table. Any pitch set earlier is discarded.
                if (this.hatchStyle != value) {
                    Backup();
                    this.hatchStyle = value;
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                return this.hatchStyle;
            }
        }
        /// <summary>
        /// ハッチングスタイルを取得・設定
        /// </summary>
        /// <remarks>
        /// ハッチング間隔の比率を考慮しません。
        /// </remarks>
        public override Int16 HatchStyleType
        {
            set
            {
                // The incoming value is a style type, not a style ID. It is mapped, together with
                // the current effective pitch, to the nearest style ID, and only that ID is
                // compared and stored.
                Int16 newHatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);

                if (this.hatchStyle != newHatchStyle) {
                    Backup();
                    this.hatchStyle = newHatchStyle;

                    // A pitch is filled in only when the new style ID is above 0 and no usable
                    // pitch is stored yet, meaning the stored value is below 0.1. An existing
                    // pitch is kept as it is.
                    if (newHatchStyle > 0 && this.hatchPitch < 0.1f) {
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch(newHatchStyle);
                    }

                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                // Reports the type of the stored style ID, so HatchStyleType and HatchStyle are
                // two views of the same field.
                Int16 hatchStyleType = Application.HatchStyles.GetHatchStyleType(this.hatchStyle);

                System.GC.KeepAlive(this);

                return hatchStyleType;
            }
        }
        /// <summary>
        /// ハッチング間隔を取得・設定
        /// </summary>
        public override float HatchPitch
        {
            set
            {
                // Values below 0.1 and unchanged values are ignored entirely, so this setter
                // cannot put the pitch back to the style default.
                if (this.hatchPitch != value && !(value < 0.1f)) {
                    Backup();
                    this.hatchPitch = value;
                    // HatchStyleType passes the current style type into GetNearID, as
                    // HatchStyleType's setter and getter do.
                    this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                float hatchPitch = this.hatchPitch;
                // Example: a stored pitch of 0 with style 3 returns the default pitch for style 3,
                // while the stored field stays 0.
                if (hatchPitch < 0.1f) {
                    hatchPitch = Application.HatchStyles.GetHatchPitch(this.hatchStyle);
                }

                System.GC.KeepAlive(this);

                return hatchPitch;
            }
        }
        /// <summary>
        /// ハッチング線幅を取得・設定
        /// </summary>
        public override Int16 HatchWidth
        {
            set
            {
                // A zero width is ignored rather than stored, which matches the getter reporting
                // zero as 1.
                if (this.hatchWidth != value && value != 0) {
                    Backup();
                    this.hatchWidth = value;
                }
            }
            get
            {
                short hatchWidth = this.hatchWidth;
                if (hatchWidth == 0) {
                    hatchWidth = 1;
                }
                return hatchWidth;
            }
        }
        /// <summary>
        /// ペイント種別を取得・設定
        /// </summary>
        public override PaintFlags Paint
        {
            set
            {
                if (this.paint != value) {
                    Backup();
                    this.paint = value;
                }
            }
            get
            {
                return this.paint;
            }
        }
        /// <summary>
        /// 3DCADの色を取得・設定
        /// </summary>
        public override uint CGColor
        {
            set
            {
                if (this.cgColor != value) {
                    Backup();
                    this.cgColor = value;
                }
            }
            get
            {
                return this.cgColor;
            }
        }

        /// <summary>
        /// 床上から正面を見た中心から上方向の距離
        /// </summary>
        public double FloorTopHeight
        {
            set
            {
                // The top face sits at HeightFromBaseFloor plus half of Height, so moving the top
                // shifts the whole part and leaves Height unchanged. Example: HeightFromBaseFloor
                // 1000 and Height 300 give a top of 1150. Setting 1200 adds 50, giving
                // HeightFromBaseFloor 1050 and a bottom of 900.
                if (this.FloorTopHeight != value) {
                    double abuveHeight = value - this.FloorTopHeight;
                    this.HeightFromBaseFloor += abuveHeight;
                }
            }
            get
            {
                double floorTopHeight = this.Height * 0.5;

                return this.HeightFromBaseFloor + floorTopHeight;
            }
        }

        /// <summary>
        /// 床上から正面を見た中心から下方向の距離
        /// </summary>
        public double FloorBottomHeight
        {
            set
            {
                // Same shift as FloorTopHeight but measured from the bottom face, which is the
                // center minus half of Height. Setting either property moves both faces together.
                if (this.FloorBottomHeight != value) {
                    double abuveHeight = value - this.FloorBottomHeight;
                    this.HeightFromBaseFloor += abuveHeight;
                }
            }
            get
            {
                double floorBottomHeight = this.Height * 0.5;

                return this.HeightFromBaseFloor - floorBottomHeight;
            }
        }

        /// <summary>
        /// 大分類を取得・設定
        /// </summary>
        public string Classification
        {
            set
            {
                // Strings are compared by value, and Backup runs only on a real change.
                // GC.KeepAlive runs whether or not anything changed.
                if (value != this.classification)
                {
                    Backup();
                    this.classification = value;
                }

                GC.KeepAlive(this);
            }
            get
            {
                return this.classification;
            }
        }

        /// <summary>
        /// 品名を取得・設定
        /// </summary>
        public string Type
        {
            set
            {
                if (value != this.type)
                {
                    Backup();
                    this.type = value;
                }

                GC.KeepAlive(this);
            }
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// 認定番号を取得・設定
        /// </summary>
        public string CertificationNumber
        {
            set
            {
                // Null and empty are treated alike by ToolTipMessage and GetAggregateData, which
                // both skip the parentheses for either.
                if (value != this.certificationNumber)
                {
                    Backup();
                    this.certificationNumber = value;
                }

                GC.KeepAlive(this);
            }
            get
            {
                return this.certificationNumber;
            }
        }

        /// <summary>
        /// 形状を取得・設定
        /// </summary>
        /// <remarks>
        /// 形状を設定します。
        /// </remarks>
        public ShapeType Shape
        {
            set
            {
                // Only the shape field changes; Width, Height and SymbolSize are kept. Switching
                // back to Rectangle therefore restores the earlier size.
                if (this.shape != value)
                {
                    Backup();
                    this.shape = value;
                }
            }
            get
            {
                return this.shape;
            }
        }

        /// <summary>
        /// 横を取得・設定
        /// </summary>
        /// <remarks>
        /// 横を設定します。
        /// </remarks>
        public double Width
        {
            set
            {
                // No lower bound is enforced here. CheckParameters reports a Width below 0.01, and
                // ModifyRectangleEdge clamps to 0.01 before it assigns.
                if (this.width != value) {
                    Backup();
                    this.width = value;
                }
            }
            get
            {
                return this.width;
            }
        }

        /// <summary>
        /// 縦を取得・設定
        /// </summary>
        /// <remarks>
        /// 縦を設定します。
        /// </remarks>
        public double Height
        {
            set
            {
                // Height is used as the cube's Depth and as the span along Normal. The setter
                // stores any value, including zero or negative ones.
                if (this.height != value) {
                    Backup();
                    this.height = value;
                }
            }
            get
            {
                return this.height;
            }
        }

        /// <summary>
        /// 防火区画シンボルサイズを取得・設定
        /// </summary>
        /// <remarks>
        /// 防火区画シンボルサイズを設定します。
        /// </remarks>
        public double SymbolSize
        {
            set {
                // Scale multiplies this value, but ModifyOnAxis and ModifyRectangleEdge never
                // touch it; they change only Width, Height and BasePoint.
                if (this.symbolSize != value) {
                    Backup();
                    this.symbolSize = value;
                }
            }
            get {
                return this.symbolSize;
            }
        }

        /// <summary>
        /// 基準とする位置を取得・設定
        /// </summary>
        /// <remarks>
        /// 床上から正面を見た中心
        /// </remarks>
        public override Point BasePoint
        {
            set
            {
                // Backup runs only on a change; when the value is equal, the setter only keeps the
                // instance alive.
                if (this.basePoint != value) {
                    Backup();
                    this.basePoint = value;
                }
                else {
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                return this.basePoint;
            }
        }

        /// <summary>
        /// 始点を取得
        /// </summary>
        /// <remarks>
        /// 正面左下
        /// </remarks>
        public virtual Point StartPoint
        {
            get {
                // Steps half the width back along Vector from the center. Example with a unit
                // Vector: center (0,0,0), Vector (1,0,0) and Width 200 give (-100,0,0), and
                // EndPoint gives (100,0,0). The result is in the entity's own coordinates;
                // IsNearShape adds ExternalBasePoint for external parts.
                Point startPoint = this.BasePoint - this.Vector * this.Width * 0.5;

                System.GC.KeepAlive(this);

                return startPoint;
            }
        }
        /// <summary>
        /// 終点を取得
        /// </summary>
        /// <remarks>
        /// 正面右下
        /// </remarks>
        public virtual Point EndPoint
        {
            get {
                Point endPoint = this.BasePoint + this.Vector * this.Width * 0.5;

                System.GC.KeepAlive(this);

                return endPoint;
            }
        }

        /// <summary>
        /// 法線ベクトルを取得・設定
        /// </summary>
        public Point Normal
        {
            set
            {
                // Uses the same change-only Backup as BasePoint. The value is stored as given,
                // without normalizing.
                if (this.normal == value) {
                    System.GC.KeepAlive(this);
                }
                else {
                    Backup();
                    this.normal = value;
                }
            }
            get
            {
                return this.normal;
            }
        }
        /// <summary>
        /// ベクトルを取得・設定
        /// </summary>
        public Point Vector
        {
            set
            {
                if (this.vector == value) {
                    System.GC.KeepAlive(this);
                }
                else {
                    Backup();
                    this.vector = value;
                }
            }
            get
            {
                return this.vector;
            }
        }
        /// <summary>
        /// Y方向ベクトルを取得
        /// </summary>
        public Point YVector
        {
            get
            {
                // Returns the normalized result of Cross(Normal, Vector), a direction
                // perpendicular to both. SleeveContainsRoute passes it to the plane projection,
                // and CreateTrackers passes its negation to the corner handles.
                Point cross = Point.Cross(this.Normal, this.Vector);
                Point unit = cross.UnitVector();

                System.GC.KeepAlive(this);

                return unit;
            }
        }

        /// <summary>
        ///  ゾーンプロパティを取得
        /// </summary>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 基準となる床に対して定義必須を取得
        /// </summary>
        public override bool EnabledBaseFloor
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 基準となる床に対して定義可能を取得
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// 矩形を取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns>
        /// 矩形
        /// </returns>
        private Rectangle GetRectangle(IDrawingSurface drawingSurface)
        {
            // Builds a rectangle centered at BasePoint with the entity's Normal, Vector and Width.
            // Its Height is not this.Height but the symbol size converted for the given surface.
            // The cube's extent along Normal comes from GetCubePrimitive instead.
            Rectangle rect = new Rectangle();

            rect.Center = BasePoint;
            rect.Normal = Normal;
            rect.Vector = Vector;
            rect.Width = Width;

            // The shading and Export3D surfaces are checked before the generic case because each
            // supplies its own scale. The generic branch divides by TransformScale: SymbolSize 5
            // with TransformScale 0.05 gives a height of 100.
            ShadingDrawingSurface shadingDrawingsuface = drawingSurface as ShadingDrawingSurface;
            Export3DDrawingSurface export3DDrawingsuface = drawingSurface as Export3DDrawingSurface;
            if (shadingDrawingsuface != null)
            {
                double shadingScale = shadingDrawingsuface.BaseScaleOfCG;
                rect.Height = SymbolSize / shadingScale;
            }
            else if (export3DDrawingsuface != null)
            {
                // An Export3D surface without a BaseViewport, like a null surface, uses SymbolSize
                // unscaled.
                if (export3DDrawingsuface.BaseViewport != null)
                {
                    rect.Height = SymbolSize / export3DDrawingsuface.BaseViewport.TransformScale;
                }
                else
                {
                    rect.Height = SymbolSize;
                }
            }
            else if (drawingSurface != null)
            {
                rect.Height = SymbolSize / drawingSurface.TransformScale;
            }
            else
            {
                rect.Height = SymbolSize;
            }

            GC.KeepAlive(this);

            return rect;
        }

        /// <summary>
        /// 球のプリミティブを取得
        /// </summary>
        /// <param name="drawingSurface">
        /// 描線面
        /// </param>
        /// <returns>
        /// 球のプリミティブ
        /// </returns>
        private Sphere GetSpherePrimitive(IDrawingSurface drawingSurface)
        {
            // Copies the pen, hatch, paint and 3D color settings through the properties, so the
            // getter fallbacks (default pitch, hatch width 1) reach the primitive.
            Sphere shphere = new Sphere();

            shphere.PenColor = PenColor;
            shphere.PenPattern = PenPattern;
            shphere.PenWidth = PenWidth;
            shphere.HatchStyle = HatchStyle;
            shphere.HatchPitch = HatchPitch;
            shphere.HatchWidth = HatchWidth;
            shphere.Paint = Paint;
            shphere.CGColor = CGColor;

            shphere.Shape.Center = BasePoint;
            shphere.Shape.Normal = Normal;
            shphere.Shape.Vector = Vector;

            ShadingDrawingSurface shadingDrawingsuface = drawingSurface as ShadingDrawingSurface;
            Export3DDrawingSurface export3DDrawingsuface = drawingSurface as Export3DDrawingSurface;
            if (shadingDrawingsuface != null)
            {
                // The radius is half the symbol size divided by the surface scale. Example:
                // SymbolSize 10 with BaseScaleOfCG 0.5 gives a radius of 10 in model units.
                double shadingsymbolSize = SymbolSize * 0.5;
                shphere.Shape.Radius = shadingsymbolSize / shadingDrawingsuface.BaseScaleOfCG;
            }
            else if (export3DDrawingsuface != null)
            {
                if (export3DDrawingsuface.BaseViewport != null)
                {
                    double export3DsymbolSize = SymbolSize * 0.5;
                    shphere.Shape.Radius = export3DsymbolSize / export3DDrawingsuface.BaseViewport.TransformScale;
                }
                else
                {
                    // Without a BaseViewport, and on the null-surface branch below, the radius is
                    // SymbolSize itself rather than half of it.
                    shphere.Shape.Radius = SymbolSize;
                }
            }
            else if (drawingSurface != null)
            {
                double generalsymbolSize = SymbolSize * 0.5;
                shphere.Shape.Radius = generalsymbolSize / drawingSurface.TransformScale;
            }
            else
            {
                shphere.Shape.Radius = SymbolSize;
            }

            return shphere;
        }

        /// <summary>
        /// 直方体のプリミティブを取得
        /// </summary>
        /// <param name="drawingSurface">
        /// 描線面
        /// </param>
        /// <returns>
        /// 直方体のプリミティブ
        /// </returns>
        private Cube GetCubePrimitive(IDrawingSurface drawingSurface)
        {
            // Uses GetRectangle's rectangle as the lower face and moves that face half of Height
            // down along Normal. Depth is then set to Height, so the solid spans Height centered
            // on BasePoint.
            Cube shphere = new Cube();

            shphere.PenColor = PenColor;
            shphere.PenPattern = PenPattern;
            shphere.PenWidth = PenWidth;
            shphere.HatchStyle = HatchStyle;
            shphere.HatchPitch = HatchPitch;
            shphere.HatchWidth = HatchWidth;
            shphere.Paint = Paint;
            shphere.CGColor = CGColor;

            Rectangle rect = GetRectangle(drawingSurface);

            shphere.ShapeOfLower = rect;

            Point v = this.Normal * (this.Height * 0.5);
            shphere.ShapeOfLower.Center -= v;
            shphere.Depth = this.Height;

            return shphere;
        }

        /// <summary>
        /// 内側にある場合は真を取得
        /// </summary>
        /// <param name="point">座標点</param>
        public bool IsInSidePoint(Point point)
        {
            // A point part matches only when the query point IsNear its base point.
            // ExternalBasePoint is added when the part is external, as in the other world-position
            // checks of this class.
            if (Shape == ShapeType.Point)
            {
                Point basePoint = BasePoint;
                if (this.IsExternal)
                {
                    Point fireCompartmentPartsBasePoint = ExternalBasePoint;
                    basePoint += fireCompartmentPartsBasePoint;
                }

                if (!basePoint.IsNear(point))
                {
                    return false;
                }

                GC.KeepAlive(this);

                return true;
            }
            else
            {
                // Any other shape must pass two tests. First, the point must lie on or inside the
                // central plane of the unscaled bounding box. Second, in XY it must lie on the
                // line joining the midpoints of rectangle edges 1 and 3, the same midpoints
                // CreateTrackers uses for the LeftPoint and RightPoint handles.
                Box box = GetBoundingBox();
                if (this.IsExternal)
                {
                    Point fireCompartmentPartsBasePoint = ExternalBasePoint;
                    box.Center += fireCompartmentPartsBasePoint;
                }
                Rectangle centralPlane = box.CentralPlaneByVectorYVector;

                Rectangle.ContainsRes res = centralPlane.Contains3D(point);
                if (res == Rectangle.ContainsRes.Border || res == Rectangle.ContainsRes.Inside)
                {
                    // The rectangle is rebuilt with a null surface, so it is unscaled. It must be
                    // shifted by ExternalBasePoint separately from the box above.
                    var rect = GetRectangle(null);

                    if (this.IsExternal)
                    {
                        Point fireCompartmentPartsBasePoint = ExternalBasePoint;
                        rect.Center += fireCompartmentPartsBasePoint;
                    }

                    Line hedgeLine = rect.get_EdgeLine(3);
                    Point hedgeP = hedgeLine.Middle;

                    Line topLine = rect.get_EdgeLine(1);
                    Point topP = topLine.Middle;

                    Line line = new Line(topP, hedgeP);
                    if (line.IsOnLineXY(point))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 防火区画貫通付属部材情報を更新
        /// </summary>
        /// <param name="args"></param>
        public void UpdateFireCompartmentPenetrationInfo(FireCompartmentPenetrationArgs args)
        {
            // Only point parts look up penetration info, keyed by their world base point and
            // BaseFloor. For any other shape the cached value is left as it was.
            if (Shape == ShapeType.Point)
            {
                Point basePoint = BasePoint;
                if (this.IsExternal)
                {
                    Point fireCompartmentPartsBasePoint = ExternalBasePoint;
                    basePoint += fireCompartmentPartsBasePoint;
                }

                this.fireCompartmentPenetrationInfo = args.Find(basePoint, this.BaseFloor);

                GC.KeepAlive(this);
            }

            return;
        }
        /// <summary>
        /// 防火区画貫通付属部材情報を解放する
        /// </summary>
        public void ClearFireCompartmentPenetrationInfo()
        {
            // Dropping the cache makes the next penetration getter on a point part ask the
            // document again.
            fireCompartmentPenetrationInfo = null;

            return;
        }

        /// <summary>
        /// 防火区画貫通区分名称を取得
        /// </summary>
        public string GetFireCompartmentPenetrationDivisionName()
        {
            // Non-point parts always yield an empty string. For a point part with no cache, the
            // document is asked to update this entity's penetration info; external databases route
            // the request to their parent database's document. The value is then read from the
            // cache. The seven getters below follow the same steps and differ only in the field
            // they return.
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string fireCompartmentDivisionName = this.fireCompartmentPenetrationInfo.FireCompartmentDivisionName;
            return fireCompartmentDivisionName;
        }

        /// <summary>
        /// 防火区画貫通建築名称を取得
        /// </summary>
        public string GetFireCompartmentPenetrationArchitectureName()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            // All eight getters share the one cached object, so a single document lookup serves
            // all of them until ClearFireCompartmentPenetrationInfo or another update replaces it.
            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string architectureName = this.fireCompartmentPenetrationInfo.ArchitectureName;
            return architectureName;
        }

        /// <summary>
        /// 防火区画貫通建築工法を取得
        /// </summary>
        public string GetFireCompartmentPenetrationArchitectureMaterial()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string architectureMaterial = this.fireCompartmentPenetrationInfo.ArchitectureMaterial;
            return architectureMaterial;
        }

        /// <summary>
        /// 防火区画貫通用途系統名称を取得
        /// </summary>
        public string GetFireCompartmentPenetrationPurposeKindName()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string purposeKindName = this.fireCompartmentPenetrationInfo.PurposeKindName;
            return purposeKindName;
        }

        /// <summary>
        /// 防火区画貫通用途群名称を取得
        /// </summary>
        public string GetFireCompartmentPenetrationPurposeGroupName()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string purposeGroupName = this.fireCompartmentPenetrationInfo.PurposeGroupName;
            return purposeGroupName;
        }

        /// <summary>
        /// 防火区画貫通用途名称を取得
        /// </summary>
        public string GetFireCompartmentPenetrationPurposeName()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string purposeName = this.fireCompartmentPenetrationInfo.PurposeName;
            return purposeName;
        }

        /// <summary>
        /// 防火区画貫通部材盤区分を取得
        /// </summary>
        public string GetFireCompartmentPenetrationPartsSubSet()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string partsSubSet = this.fireCompartmentPenetrationInfo.PartsSubSet;
            return partsSubSet;
        }

        /// <summary>
        /// 防火区画貫通配管口径を取得
        /// </summary>
        public string GetFireCompartmentPenetrationRouteSize()
        {
            if (Shape != ShapeType.Point)
            {
                return "";
            }

            if (this.fireCompartmentPenetrationInfo == null)
            {
                if (this.Database.IsExternal)
                {
                    this.Database.ParentDatabase.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
                else
                {
                    this.Database.Document.UpdateFireCompartmentPenetrationInfo(this);
                }
            }

            string routeSize = this.fireCompartmentPenetrationInfo.RouteSize;
            return routeSize;
        }
        #endregion

        #region IDordeNoExport メンバ

        /// <summary>
        /// SPIDER＋出力情報を作成のときの基準点を取得
        /// </summary>
        /// <returns>基準点</returns>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // Gives the part's world position for export: BasePoint, plus ExternalBasePoint
                // when the part is externally referenced.
                var fireCompartmentParts = (FireCompartmentParts)this;
                Point basePoint = BasePoint;
                if (fireCompartmentParts.IsExternal)
                {
                    // 外部参照された場合の処理
                    Point fireCompartmentPartsBasePoint = fireCompartmentParts.ExternalBasePoint;
                    basePoint += fireCompartmentPartsBasePoint;
                }
                return basePoint;
            }
        }

        /// <summary>
        /// SPIDER＋出力情報の配列を設定
        /// </summary>
        /// <param name="type">タイプ</param>
        /// <param name="exportCurrentLayout">
        /// エクスポート中のレイアウト
        /// </param>
        /// <param name="exportCurrentViewport">
        /// エクスポート中のビューポート
        /// </param>
        /// <returns>
        /// SPIDER＋出力情報の配列
        /// </returns>
        public virtual String[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, ValleLia.Drawing.Layout exportCurrentLayout, ValleLia.Drawing.Viewport exportCurrentViewport)
        {
            // Only the fire-penetration export type produces data; every other type gets null.
            if (type != IDordeNoExport.DordeNoExportType.FirePenetration)
            {
                return null;
            }

            // Slot 0 holds the GUID and slot 2 the type with the certification number in
            // parentheses (Type "A" with number "B" gives "A(B)"). Slot 4 holds the base-floor
            // text from the property system, and slots 1, 3 and 5 hold a dash.
            var dordeNoData = new string[10];
            dordeNoData[0] = GUID;
            dordeNoData[1] = "‐";
            dordeNoData[2] = Type;
            if (!string.IsNullOrEmpty(CertificationNumber))
            {
                dordeNoData[2] += string.Format("({0})", CertificationNumber);
            }
            dordeNoData[3] = "‐";
            dordeNoData[4] = GetPropertyText("FloorAndHeight.BaseFloor");
            dordeNoData[5] = "‐";

            return dordeNoData;
        }
        #endregion

        #region Entityクラス メンバ
        /// <summary>
        /// エンティティの種類名を返す。
        /// </summary>
        public override string EntityType
        {
            get {
                // This string is also the prefix of the left-panel keys built by the
                // GetExpSelFireCompartmentParts methods below.
                return "Architecture.FireCompartment.FireCompartmentParts";
            }
        }

        /// <summary>
        /// 集計に対応を返す
        /// </summary>
        public override bool EnableAggregate
        {
            get {
                return true;
            }
        }

        /// <summary>
        /// プリミティブを返す。
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>プリミティブ</returns>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            var primitiveList = new PrimitiveList();

            // Returns exactly one primitive: a sphere for point parts and a cube for every other
            // shape, both sized for the given surface.
            if (Shape == ShapeType.Point)
            {
                primitiveList.Add(GetSpherePrimitive(drawingSurface));
            }
            else
            {
                primitiveList.Add(GetCubePrimitive(drawingSurface));
            }

            GC.KeepAlive(this);

            return primitiveList;
        }

        /// <summary>
        /// 集計データを取得
        /// </summary>
        /// <param name="arg">集計引数</param>
        /// <param name="aggregateFile">集計ファイル、またはnull</param>
        /// <returns>
        /// 集計データの配列
        /// </returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // When an aggregate file is given, the part is skipped (null) unless the file declares
            // the FireCompartmentParts group key. With no file, data is always produced.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("FireCompartmentParts"))
            {
                GC.KeepAlive(this);

                return null;
            }

            var aggregateData = new AggregateData[1];
            var architectureAggregateData = new AggregateDataArchitecture();
            aggregateData[0] = architectureAggregateData;

            architectureAggregateData.GroupKey = "FireCompartmentParts";
            architectureAggregateData.AssortGroup = GetAggregateGroupName((string)"Architecture", "FireCompartmentParts");

            Layer layer = FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }
            architectureAggregateData.Layer = layerName;
            architectureAggregateData.Floor = BaseFloor;
            architectureAggregateData.Group1 = EntityName;
            // The machine name follows the tooltip prefix without the line break: Type alone, or
            // Type followed by the number in parentheses.
            if (String.IsNullOrEmpty(CertificationNumber))
            {
                architectureAggregateData.MachineName = Type;
            }
            else
            {
                architectureAggregateData.MachineName = Type + "(" + CertificationNumber + ")";
            }
            // Point parts are counted as locations, while other shapes carry their rounded width
            // and height. Example: Width 200 and Height 100 give "範囲 200×100" if RoundEntity keeps
            // those values as they are.
            if (Shape == ShapeType.Point)
            {
                architectureAggregateData.ModelNumber = "箇所";
            }
            else
            {
                string modelNumberFormatWithRange = "範囲" + " {0}×{1}";
                architectureAggregateData.ModelNumber = string.Format(modelNumberFormatWithRange, Calc.RoundEntity(Width), Calc.RoundEntity(Height));
            }

            SetAggregateCustomPropertyZoneData(arg, architectureAggregateData);

            // Each part counts as one, whatever its size.
            architectureAggregateData.Value = 1.0;

            GC.KeepAlive(this);

            return aggregateData;
        }

        /// <summary>
        /// エンティティのクローンを作成する。
        /// </summary>
        /// <returns>クローンエンティティ</returns>
        public override DbEntity Clone()
        {
            // The new instance is filled through Copy. The clone therefore holds the base state
            // and the fields listed in Copy, but no cached penetration info.
            FireCompartmentParts cloneElement = new FireCompartmentParts();
            cloneElement.Copy(this);
            return cloneElement;
        }
        /// <summary>
        /// エンティティの状態を設定する。
        /// </summary>
        /// <param name="sourceEntity">コピー元エンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Fields are assigned directly, bypassing the setters, so Copy calls no Backup and
            // does no hatch-style lookups. A source of another type copies only the base state.
            // The penetration cache is not copied.
            base.Copy(sourceEntity);
            var sourceElement = sourceEntity as FireCompartmentParts;
            if (sourceElement != null)
            {
                this.penColor = sourceElement.penColor;
                this.penWidth = sourceElement.penWidth;
                this.penPattern = sourceElement.penPattern;
                this.hatchStyle = sourceElement.hatchStyle;
                this.hatchPitch = sourceElement.hatchPitch;
                this.hatchWidth = sourceElement.hatchWidth;
                this.paint = sourceElement.paint;
                this.cgColor = sourceElement.cgColor;
                this.basePoint = sourceElement.basePoint;
                this.vector = sourceElement.vector;
                this.normal = sourceElement.normal;
                this.classification = sourceElement.classification;
                this.type = sourceElement.type;
                this.certificationNumber = sourceElement.certificationNumber;
                this.shape = sourceElement.shape;
                this.symbolSize = sourceElement.symbolSize;
                this.width = sourceElement.width;
                this.height = sourceElement.height;
            }
        }
        /// <summary>
        /// ファイルから状態を読み込む。
        /// </summary>
        /// <param name="reader">リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            //----------------------------------------------
            // エンティティをファイルから読み込む
            //----------------------------------------------
            base.Read(reader);

            // Keys and value types mirror Write, and base.Read runs first just as base.Write does.
            reader.ReadInt16("PenColor", ref this.penColor);
            reader.ReadInt16("PenWidth", ref this.penWidth);
            reader.ReadInt16("PenPattern", ref this.penPattern);
            reader.ReadInt16("HatchStyle", ref this.hatchStyle);
            reader.ReadSingle("HatchPitch", ref this.hatchPitch);
            reader.ReadInt16("HatchWidth", ref this.hatchWidth);
            reader.ReadEnum<PaintFlags>("Paint", ref this.paint);
            // Data without a CGColor key gets the ARGB value of the palette color at penColor, or
            // 0 when that index isn't valid. This depends on PenColor having been read above.
            if (reader.ReadUInt32("CGColor", ref this.cgColor) == false)
            {
                int i;
                if (Application.Colors.IsEnableIndex(this.penColor))
                {
                    i = this.penColor;
                    this.cgColor = (uint)Application.Colors[i].Color.ToArgb();
                }
                else
                {
                    this.cgColor = 0;
                }
            }

            reader.ReadPoint("BasePoint", ref this.basePoint);
            reader.ReadVector("Vector", ref this.vector);
            reader.ReadVector("Normal", ref this.normal);
            reader.ReadString("Classification", ref this.classification);
            reader.ReadString("Type", ref this.type);
            // A missing CertificationNumber key sets an empty string instead of keeping the
            // field's earlier value.
            if (!reader.ReadString("CertificationNumber", ref this.certificationNumber))
            {
                this.certificationNumber = "";
            }
            reader.ReadEnum<ShapeType>("Shape", ref this.shape);
            reader.ReadDouble("SymbolSize", ref this.symbolSize);
            reader.ReadDouble("Width", ref this.width);
            reader.ReadDouble("Height", ref this.height);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// ファイルに状態を書き込む。
        /// </summary>
        /// <param name="writer">ライター</param>
        public override void Write(DictionaryWriter writer)
        {
            //----------------------------------------------
            // エンティティをファイルに書き込む
            //----------------------------------------------
            base.Write(writer);

            // Raw fields are written, not property values. A hatch pitch below 0.1 or a hatch
            // width of 0 is saved as is, and the getter fallbacks apply again after Read.
            writer.WriteInt16("PenColor", this.penColor);
            writer.WriteInt16("PenWidth", this.penWidth);
            writer.WriteInt16("PenPattern", this.penPattern);
            writer.WriteInt16("HatchStyle", this.hatchStyle);
            writer.WriteSingle("HatchPitch", this.hatchPitch);
            writer.WriteInt16("HatchWidth", this.hatchWidth);
            writer.WriteEnum<PaintFlags>("Paint", this.paint);
            writer.WriteUInt32("CGColor", this.cgColor);

            writer.WritePoint("BasePoint", this.basePoint);
            writer.WriteVector("Vector", this.vector);
            writer.WriteVector("Normal", this.normal);
            writer.WriteString("Classification", this.classification);
            writer.WriteString("Type", this.type);
            writer.WriteString("CertificationNumber", this.certificationNumber);
            writer.WriteEnum<ShapeType>("Shape", this.shape);
            writer.WriteDouble("SymbolSize", this.symbolSize);
            writer.WriteDouble("Width", this.width);
            writer.WriteDouble("Height", this.height);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ情報にパラメータを設定
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">設定値</param>
        /// <returns>正常ならばtrue</returns>
        public override Boolean GetParameter(String name, ref String value)
        {
            // The base class gets the first chance, so only names it doesn't handle reach this
            // class. Branches match GetParameterName(name), while the OnLine branches read their
            // number from the full name with GetParameterBracketToDouble.
            if (base.GetParameter(name, ref value) == true) return true;

            String paramName = StringConvert.GetParameterName(name);

            if (paramName == "Vector")
            {
                value = Vector.ToString();
            }
            else if (paramName == "Normal")
            {
                value = this.Normal.ToString();
            }
            else if (paramName == "PenColor")
            {
                value = PenColor.ToString();
            }
            else if (paramName == "PenWidth")
            {
                value = PenWidth.ToString();
            }
            else if (paramName == "PenPattern")
            {
                value = PenPattern.ToString();
            }
            else if (paramName == "HatchStyleType")
            {
                value = HatchStyleType.ToString();
            }
            else if (paramName == "HatchPitch")
            {
                value = HatchPitch.ToString();
            }
            else if (paramName == "HatchWidth")
            {
                value = HatchWidth.ToString();
            }
            else if (paramName == "Paint")
            {
                value = Paint.ToString();
            }
            else if (paramName == "CGColor")
            {
                value = CGColor.ToString();
            }
            else if (paramName == "FloorTopHeight")
            {
                // Floor heights and sizes are rounded with Calc.RoundEntity before formatting;
                // points and vectors are formatted unrounded.
                value = Calc.RoundEntity(FloorTopHeight).ToString();
            }
            else if (paramName == "FloorBottomHeight")
            {
                value = Calc.RoundEntity(FloorBottomHeight).ToString();
            }
            else if (paramName == "Type")
            {
                // Produces the Classification\Type\CertificationNumber form that
                // SetParameter("Type") splits back. String.Concat turns null parts into empty
                // text.
                value = String.Concat(Classification, "\\", Type,
                    "\\", CertificationNumber);
            }
            else if (paramName == "CertificationNumber")
            {
                value = CertificationNumber;
            }
            else if (paramName == "Shape")
            {
                value = Shape.ToString();
            }
            else if (paramName == "Width")
            {
                value = Calc.RoundEntity(Width).ToString();
            }
            else if (paramName == "Height")
            {
                value = Calc.RoundEntity(Height).ToString();
            }
            else if (paramName == "SymbolSize")
            {
                value = Calc.RoundEntity(SymbolSize).ToString();
            }
            else if (paramName == "StartPoint")
            {
                value = this.StartPoint.ToString();
            }
            else if (paramName == "EndPoint")
            {
                value = this.EndPoint.ToString();
            }
            else if (paramName == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (paramName == "CenterPoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (paramName == "LeftTopPoint")
            {
                // Each corner is StartPoint or EndPoint moved half of Height along Normal. These
                // are the same points CreateSearchPoints registers under the same names.
                Point v = this.Normal * this.Height * 0.5;
                value = (StartPoint + v).ToString();
            }
            else if (paramName == "LeftBottomPoint")
            {
                Point v = this.Normal * this.Height * 0.5;
                value = (StartPoint - v).ToString();
            }
            else if (paramName == "RightTopPoint")
            {
                Point v = this.Normal * this.Height * 0.5;
                value = (EndPoint + v).ToString();
            }
            else if (paramName == "RightBottomPoint")
            {
                Point v = this.Normal * this.Height * 0.5;
                value = (EndPoint - v).ToString();
            }
            else if (paramName == "TopPoint")
            {
                Point v = this.Normal * this.Height * 0.5;
                value = (BasePoint + v).ToString();
            }
            else if (paramName == "LeftPoint")
            {
                value = this.StartPoint.ToString();
            }
            else if (paramName == "BottomPoint")
            {
                Point v = this.Normal * this.Height * 0.5;
                value = (BasePoint - v).ToString();
            }
            else if (paramName == "RightPoint")
            {
                value = this.EndPoint.ToString();
            }
            else if (paramName == "OnLine")
            {
                // The bracketed number goes to Lerp on the line from StartPoint to EndPoint. The
                // edge variants below run left to right for top and bottom and bottom to top for
                // left and right, matching the lines of the same names in CreateSearchPoints.
                double n1 = StringConvert.GetParameterBracketToDouble(name, 0);
                Line line = new Line(StartPoint, EndPoint);
                value = line.Lerp(n1).ToString();
            }
            else if (paramName == "OnLineTop")
            {
                double n1 = StringConvert.GetParameterBracketToDouble(name, 0);
                Point up = this.Normal * this.Height * 0.5;
                Point pu = this.EndPoint + up;
                Point upleft = this.Normal * this.Height * 0.5;
                Point pupleft = this.StartPoint + upleft;
                Line line = new Line(pupleft, pu);
                value = line.Lerp(n1).ToString();
            }
            else if (paramName == "OnLineLeft")
            {
                double n1 = StringConvert.GetParameterBracketToDouble(name, 0);
                Point upleft = this.Normal * this.Height * 0.5;
                Point pupleft = this.StartPoint + upleft;
                Point up = this.Normal * this.Height * 0.5;
                Point pu = this.StartPoint - up;
                Line line = new Line(pu, pupleft);
                value = line.Lerp(n1).ToString();
            }
            else if (paramName == "OnLineBottom")
            {
                double n1 = StringConvert.GetParameterBracketToDouble(name, 0);
                Point up = this.Normal * this.Height * 0.5;
                Point pu = this.EndPoint - up;
                Point upleft = this.Normal * this.Height * 0.5;
                Point pupleft = this.StartPoint - upleft;
                Line line = new Line(pupleft, pu);
                value = line.Lerp(n1).ToString();
            }
            else if (paramName == "OnLineRight")
            {
                double n1 = StringConvert.GetParameterBracketToDouble(name, 0);
                Point upright = this.Normal * this.Height * 0.5;
                Point puright = this.EndPoint + upright;
                Point down = this.Normal * this.Height * 0.5;
                Point pdown = this.EndPoint - down;
                Line line = new Line(pdown, puright);
                value = line.Lerp(n1).ToString();
            }
            else if (paramName == "DivisionName")
            {
                // Penetration names come from the cached lookup and are empty for non-point parts.
                value = this.GetFireCompartmentPenetrationDivisionName();
            }
            else if (paramName == "ArchitectureName")
            {
                value = this.GetFireCompartmentPenetrationArchitectureName();
            }
            else if (paramName == "ArchitectureMaterial")
            {
                value = this.GetFireCompartmentPenetrationArchitectureMaterial();
            }
            else if (paramName == "PurposeKindName")
            {
                value = this.GetFireCompartmentPenetrationPurposeKindName();
            }
            else if (paramName == "PurposeGroupName")
            {
                value = this.GetFireCompartmentPenetrationPurposeGroupName();
            }
            else if (paramName == "PurposeName")
            {
                value = this.GetFireCompartmentPenetrationPurposeName();
            }
            else if (paramName == "PartsSubSetFireCompartmentParts")
            {
                value = this.GetFireCompartmentPenetrationPartsSubSet();
            }
            else if (paramName == "RouteSize")
            {
                value = this.GetFireCompartmentPenetrationRouteSize();
            }
            else
            {
                // Names unknown both to the base class and to this list return false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// エンティティ情報にパラメータを設定する
        /// </summary>
        /// <param name="name">パラメータ名称</param>
        /// <param name="value">設定値</param>
        /// <returns>
        /// 正常に設定できた場合にtrueを返す。
        /// </returns>
        public override Boolean SetParameter(String name, String value)
        {
            // Unlike GetParameter, names are compared as given, without GetParameterName. Each
            // branch assigns through the property setter, so Backup and the hatch lookups run just
            // as for direct assignment.
            if (base.SetParameter(name, value) == true) return true;

            if (name == "PenColor")
            {
                // The text is read as an unsigned 16-bit value and cast to short, so values above
                // 32767 wrap to negative numbers; for example, 65535 becomes -1. The same applies
                // to PenWidth and PenPattern.
                this.PenColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                // The value is a hatch style type, resolved to a style ID using the current pitch
                // in the HatchStyleType setter.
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
            else if (name == "FloorTopHeight")
            {
                this.FloorTopHeight = StringConvert.ToDouble(value);
            }
            else if (name == "FloorBottomHeight")
            {
                this.FloorBottomHeight = StringConvert.ToDouble(value);
            }
            else if (name == "Type") 
            {
                // A value with exactly three backslash-separated parts sets classification, type
                // and certification number. Anything else, including a two-part value such as
                // "X\Y", becomes the Type as a whole. The classification is then cleared unless
                // the catalogue contains the existing classification and number paired with the
                // new type.
                var tokens = value.Split(new char[] { '\\' });
                if (tokens.Length == 3)
                {
                    this.Classification = tokens[0];
                    this.Type = tokens[1];
                    this.CertificationNumber = tokens[2];
                }
                else
                {
                    this.Type = value;

                    // The catalogue is loaded from Application.Settings each time this branch
                    // runs.
                    FireCompartmentPartsInfos fireCompartmentPartsInfos = new FireCompartmentPartsInfos();
                    fireCompartmentPartsInfos.Load(Application.Settings);
                    if (!fireCompartmentPartsInfos.Exists(new FireCompartmentPartsInfo(this.Classification, this.Type, this.CertificationNumber)))
                    {
                        this.Classification = "";
                    }
                }
            }
            else if (name == "CertificationNumber")
            {
                this.CertificationNumber = value;
            }
            else if (name == "Shape")
            {
                this.Shape = StringConvert.ToEnum<ShapeType>(value);
            }
            else if (name == "Width")
            {
                this.Width = StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                this.Height = StringConvert.ToDouble(value);
            }
            else if (name == "SymbolSize")
            {
                this.SymbolSize = StringConvert.ToDouble(value);
            }
            else if (name == "BasePoint")
            {
                // BasePoint is the only geometry parameter accepted here, which matches
                // GetPropertyState, where StartPoint, EndPoint, Normal and Vector are read-only.
                var newValue = Point.Parse(value);
                this.BasePoint = newValue;
            }
            else
            {
                GC.KeepAlive(this);

                return false;
            }

            return true;
        }

        /// <summary>
        /// エンティティ情報にパラメータを設定
        /// </summary>
        /// <param name="errs">
        /// エラーメッセージを拡張する場合は文字列を追加する</param>
        /// <returns>
        /// 条件が不適切な場合はfalseを返す</returns>
        public override Boolean CheckParameters(StringCollection errs)
        {
            // All three checks run, so every message is collected. Any value below 0.01 fails,
            // including small positive values such as 0.005. Width and Height are checked for
            // every shape, point parts included. errs may be null, in which case only the result
            // is returned.
            Boolean ret = true;

            if (this.SymbolSize < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("サイズに0以下の数値は指定できません");
                }
            }
            if (this.Width < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("横に0以下の数値は指定できません");
                }
            }
            if (this.Height < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("縦に0以下の数値は指定できません");
                }
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// パラメータリンク対象のパラメータ名称のコレクションを取得
        /// </summary>
        /// <returns>パラメータ名称のコレクション</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Adds design, catalogue and geometry names to the base list. Classification, Width,
            // Height and the floor heights are not offered for parameter links.
            StringCollection ret = base.GetParameterNamesOfParameterLink();

            ret.Add("Design.PenColor");
            ret.Add("Design.PenWidth");
            ret.Add("Design.PenPattern");
            ret.Add("Design.HatchStyleType");
            ret.Add("Design.HatchPitch");
            ret.Add("Design.HatchWidth");
            ret.Add("Design.Paint");
            ret.Add("Design.CGColor");

            ret.Add("FireCompartmentParts.Type");
            ret.Add("FireCompartmentParts.CertificationNumber");
            ret.Add("FireCompartmentParts.Shape");
            ret.Add("FireCompartmentParts.SymbolSize");

            ret.Add("Geometry.BasePoint");
            ret.Add("Geometry.StartPoint");
            ret.Add("Geometry.EndPoint");
            ret.Add("Geometry.Normal");
            ret.Add("Geometry.Vector");

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// プロパティ表示のプロパティIDのコレクションを取得
        /// </summary>
        /// <param name="arg">プロパティID取得引数</param>
        /// <returns>
        /// プロパティーのプロパティIDのコレクション
        /// </returns>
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

            // Floor heights and Width/Height are listed only for Rectangle, and the eight
            // penetration fields only for Point. Other ShapeType values get neither set.
            if (this.Shape == ShapeType.Rectangle)
            {
                ret.Add("FloorAndHeight.FloorTopHeight");
                ret.Add("FloorAndHeight.FloorBottomHeight");
            }

            ret.Add("FireCompartmentParts.Type");
            ret.Add("FireCompartmentParts.CertificationNumber");
            ret.Add("FireCompartmentParts.Shape");
            if (this.Shape == ShapeType.Rectangle)
            {
                ret.Add("FireCompartmentParts.Width");
                ret.Add("FireCompartmentParts.Height");
            }
            ret.Add("FireCompartmentParts.SymbolSize");

            if (Shape == ShapeType.Point)
            {
                ret.Add("FireCompartmentParts.DivisionName");
                ret.Add("FireCompartmentParts.ArchitectureName");
                ret.Add("FireCompartmentParts.ArchitectureMaterial");
                ret.Add("FireCompartmentParts.PurposeKindName");
                ret.Add("FireCompartmentParts.PurposeGroupName");
                ret.Add("FireCompartmentParts.PurposeName");
                ret.Add("FireCompartmentParts.PartsSubSetFireCompartmentParts");
                ret.Add("FireCompartmentParts.RouteSize");
            }

            ret.Add("Geometry.BasePoint");
            ret.Add("Geometry.StartPoint");
            ret.Add("Geometry.EndPoint");
            ret.Add("Geometry.Normal");
            ret.Add("Geometry.Vector");

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// プロパティの状態を取得
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティの状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState ret = base.GetPropertyState(propertyID);

            // Only IDs that the base class leaves at None are resolved here, so the base class's
            // decisions take precedence.
            if (ret == PropertyState.None)
            {
                if (propertyID == "Common.PaperModel")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenColor")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width are editable only when the hatch style type is above 0;
                    // otherwise they are shown read-only.
                    ret = (this.HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    ret = (this.HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.Paint")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "FloorAndHeight.FloorTopHeight")
                {
                    // Floor heights and width and height only apply to rectangles. For points the
                    // state stays None.
                    ret = (this.Shape != ShapeType.Rectangle) ? PropertyState.None : PropertyState.Normal;
                }
                else if (propertyID == "FloorAndHeight.FloorBottomHeight")
                {
                    ret = (this.Shape != ShapeType.Rectangle) ? PropertyState.None : PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.Type")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.CertificationNumber")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.Shape")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.Width")
                {
                    ret = (this.Shape != ShapeType.Rectangle) ? PropertyState.None : PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.Height")
                {
                    ret = (this.Shape != ShapeType.Rectangle) ? PropertyState.None : PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.SymbolSize")
                {
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "FireCompartmentParts.DivisionName")
                {
                    // Penetration fields are read-only and appear only for point parts while the
                    // application debug flag named FireCompartmentPenetration is set. Otherwise
                    // their state is None, even though GetPropertyIDs lists them for point parts.
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.ArchitectureName")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.ArchitectureMaterial")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.PurposeKindName")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.PurposeGroupName")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.PurposeName")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.PartsSubSetFireCompartmentParts")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "FireCompartmentParts.RouteSize")
                {
                    ret = (this.Shape == ShapeType.Point && Application.get_Debug("FireCompartmentPenetration")) ?
                        PropertyState.ReadOnly : PropertyState.None;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    // BasePoint is editable, while the derived start and end points and both
                    // direction vectors are read-only.
                    ret = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.StartPoint")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.EndPoint")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    ret = PropertyState.ReadOnly;
                }
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// 描線エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>描線エンティティ</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic draw entity means nothing is drawn on this surface, and the null is
            // passed through.
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            Color checkColor = new Color();
            // In check mode, one color chosen for the base point replaces the pen color of every
            // primitive.
            if (CheckMode)
            {
                Point p = BasePoint;
                checkColor = GetDisplayCheckColor(p);
            }

            PrimitiveList primitiveList = GetPrimitives(drawingSurface);
            if (primitiveList != null && primitiveList.Count > 0)
            {
                foreach (Primitive primitive in primitiveList)
                {
                    // During drawing comparison, primitives with Default paint are switched to
                    // Paint; explicit paint settings are left alone.
                    if (DrawingsComparison && primitive.Paint == PaintFlags.Default)
                    {
                        primitive.Paint = PaintFlags.Paint;
                    }

                    if (CheckMode)
                    {
                        primitive.SetPenColor(checkColor);
                    }
                    primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }

            GC.KeepAlive(this);

            return drawEntity;
        }

        /// <summary>
        /// 補完点を作成する
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>補完点</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The center point is registered for every shape. The corner, edge-middle and
            // edge-line snap targets are added only for Rectangle.
            SearchPoints searchPoints = new SearchPoints();

            {
                Point cpl = BasePoint;
                searchPoints.AddPoint("CenterPoint", cpl, drawingSurface);
            }

            if (Shape == ShapeType.Rectangle)
            {
                {
                    // Example: StartPoint (-100,0,0), Normal (0,0,1) and Height 50 give a
                    // LeftTopPoint of (-100,0,25).
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.StartPoint + v;
                    searchPoints.AddPoint("LeftTopPoint", pcpl, drawingSurface);
                }

                {
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.StartPoint - v;
                    searchPoints.AddPoint("LeftBottomPoint", pcpl, drawingSurface);
                }

                {
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.EndPoint + v;
                    searchPoints.AddPoint("RightTopPoint", pcpl, drawingSurface);
                }

                {
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.EndPoint - v;
                    searchPoints.AddPoint("RightBottomPoint", pcpl, drawingSurface);
                }

                {
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.BasePoint + v;
                    searchPoints.AddPoint("TopPoint", pcpl, drawingSurface);
                }

                {
                    Point pcpl = this.StartPoint;
                    searchPoints.AddPoint("LeftPoint", pcpl, drawingSurface);
                }

                {
                    Point v = this.Normal * this.Height * 0.5;
                    Point pcpl = this.BasePoint - v;
                    searchPoints.AddPoint("BottomPoint", pcpl, drawingSurface);
                }

                {
                    Point pcpl = this.EndPoint;
                    searchPoints.AddPoint("RightPoint", pcpl, drawingSurface);
                }

                {
                    Point p = this.EndPoint;
                    Point pc = this.StartPoint;
                    Line line = new Line(pc, p);
                    // Line names and directions here match the OnLine branches of GetParameter.
                    searchPoints.AddOnLine("OnLine", line, drawingSurface);
                }

                {
                    Point up = this.Normal * this.Height * 0.5;
                    Point puleft = this.EndPoint + up;
                    Point upright = this.Normal * this.Height * 0.5;
                    Point puright = this.StartPoint + upright;
                    Line line = new Line(puright, puleft);
                    searchPoints.AddOnLine("OnLineTop", line, drawingSurface);
                }

                {
                    Point upright = this.Normal * this.Height * 0.5;
                    Point puright = this.StartPoint + upright;
                    Point down = this.Normal * this.Height * 0.5;
                    Point pdown = this.StartPoint - down;
                    Line line = new Line(pdown, puright);
                    searchPoints.AddOnLine("OnLineLeft", line, drawingSurface);
                }

                {
                    Point up = this.Normal * this.Height * 0.5;
                    Point puleft = this.EndPoint - up;
                    Point upright = this.Normal * this.Height * 0.5;
                    Point puright = this.StartPoint - upright;
                    Line line = new Line(puright, puleft);
                    searchPoints.AddOnLine("OnLineBottom", line, drawingSurface);
                }

                {
                    Point upright = this.Normal * this.Height * 0.5;
                    Point puright = this.EndPoint + upright;
                    Point down = this.Normal * this.Height * 0.5;
                    Point pdown = this.EndPoint - down;
                    Line line = new Line(pdown, puright);
                    searchPoints.AddOnLine("OnLineRight", line, drawingSurface);
                }
            }

            GC.KeepAlive(this);

            return searchPoints;
        }

        /// <summary>
        /// 編集中の表示を作成する
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>編集中の表示</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Rectangle parts get resize, rotate and move handles. Every other shape gets only the
            // move handle added at the end.
            Trackers trackers = new Trackers();

            if (Shape == ShapeType.Rectangle)
            {
                Rectangle rect = GetRectangle(drawingSurface);

                // Normal is transformed into view coordinates. When IsNearXY holds for the result,
                // the corner and top/bottom handles are not created, which leaves the left/right,
                // rotate and move handles.
                Point np = this.Normal;
                if ((drawingSurface != null))
                {
                    Matrix matrix = drawingSurface.TransformMatrix;
                    np *= matrix;
                }

                if (!np.IsNearXY())
                {
                    // Corner handles carry the names that ModifyRectangleEdge handles and receive
                    // Vector and -YVector as direction arguments. Their two reference points are
                    // edge midpoints shifted half of Height along Normal.
                    Point startPoint = Vector;
                    Point endPoint = -YVector;

                    Point centerPointc = this.Normal * this.Height * 0.5;
                    Point centerPoint = rect.get_EdgeLine(3).Middle - centerPointc;

                    Point centerPointe = this.Normal * this.Height * 0.5;
                    Point centerPointExternal = rect.get_EdgeLine(1).Middle + centerPointe;

                    Tracker tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPoint", centerPointExternal, centerPoint, endPoint, startPoint);
                    trackers.Add(tracker);
                }

                if (!np.IsNearXY())
                {
                    Point startPoint = Vector;
                    Point endPoint = -YVector;

                    Point centerPointc = this.Normal * this.Height * 0.5;
                    Point centerPoint = rect.get_EdgeLine(3).Middle + centerPointc;

                    Point centerPointe = this.Normal * this.Height * 0.5;
                    Point centerPointExternal = rect.get_EdgeLine(1).Middle - centerPointe;

                    Tracker tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPoint", centerPointExternal, centerPoint, endPoint, startPoint);
                    trackers.Add(tracker);
                }

                if (!np.IsNearXY())
                {
                    Point startPoint = Vector;
                    Point endPoint = -YVector;

                    Point centerPointc = this.Normal * this.Height * 0.5;
                    Point centerPoint = rect.get_EdgeLine(1).Middle - centerPointc;

                    Point centerPointe = this.Normal * this.Height * 0.5;
                    Point centerPointExternal = rect.get_EdgeLine(3).Middle + centerPointe;

                    Tracker tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPoint", centerPointExternal, centerPoint, endPoint, startPoint);
                    trackers.Add(tracker);
                }

                if (!np.IsNearXY())
                {
                    Point startPoint = Vector;
                    Point endPoint = -YVector;

                    Point centerPointc = this.Normal * this.Height * 0.5;
                    Point centerPoint = rect.get_EdgeLine(1).Middle + centerPointc;

                    Point centerPointe = this.Normal * this.Height * 0.5;
                    Point centerPointExternal = rect.get_EdgeLine(3).Middle - centerPointe;

                    Tracker tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPoint", centerPointExternal, centerPoint, endPoint, startPoint);
                    trackers.Add(tracker);
                }

                if (!np.IsNearXY())
                {
                    // The top and bottom handles feed ModifyOnAxis along Normal and -Normal. Both
                    // point arguments are the same face center.
                    Point axis = this.Normal;
                    Point startPoint = this.Normal * this.Height * 0.5;
                    Point endPointc = this.BasePoint + startPoint;

                    Point startPointh = this.Normal * this.Height * 0.5;
                    Point endPointh = this.BasePoint + startPointh;

                    Tracker tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPoint", endPointh, endPointc, axis);
                    trackers.Add(tracker);
                }

                if (!np.IsNearXY())
                {
                    Point axis = this.Normal * -1.0;
                    Point startPoint = this.Normal * this.Height * 0.5;
                    Point endPointc = this.BasePoint - startPoint;

                    Point endPointh = this.Normal * this.Height * 0.5;
                    Point endPoint = this.BasePoint - endPointh;

                    Tracker tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPoint", endPoint, endPointc, axis);
                    trackers.Add(tracker);
                }

                {
                    // The left and right handles sit on the midpoints of rectangle edges 1 and 3
                    // and run along -Vector and Vector. ModifyOnAxis handles their names.
                    Point axis = this.Vector * -1.0;
                    Point endPoint = rect.get_EdgeLine(1).Middle;
                    Point endPointc = rect.get_EdgeLine(1).Middle;

                    Tracker tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", endPointc, endPoint, axis);
                    trackers.Add(tracker);
                }

                {
                    Point axis = this.Vector;
                    Point endPoint = rect.get_EdgeLine(3).Middle;
                    Point endPointc = rect.get_EdgeLine(3).Middle;

                    Tracker tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", endPointc, endPoint, axis);
                    trackers.Add(tracker);
                }

                {
                    Point axis = this.Vector;
                    Point axis2 = this.Normal;
                    Point point = this.BasePoint;

                    // The rotation handle sits at BasePoint, with its angle taken from
                    // GetRotateTrackerAngle using Normal and Vector.
                    Tracker tracker = this.CreateRotateTracker(drawingSurface, point, GetRotateTrackerAngle(axis2, axis, drawingSurface));
                    trackers.Add(tracker);
                }
            }

            {
                // The move handle is added for every shape.
                Point point = this.BasePoint;
                Tracker tracker = this.CreateMoveTracker(drawingSurface, point);
                trackers.Add(tracker);
            }

            GC.KeepAlive(this);

            return trackers;
        }

        /// <summary>
        /// 見えないエンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <param name="gap">段差</param>
        /// <returns>見えないエンティティ</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // No hidden-line entity is produced for this part.
            return null;
        }

        /// <summary>
        /// シェーディングエンティティを作成する
        /// </summary>
        /// <param name="shadingDocument">シェーディング文書</param>
        /// <returns>シェーディングエンティティ</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // A null basic shading entity is passed through.
            ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }

            Color checkColor = new Color();
            if (CheckMode)
            {
                // Here the check color is chosen without a point and applied as the 3D color.
                // CreateDrawEntity instead uses the base point and the pen color.
                checkColor = GetDisplayCheckColor();
            }

            // A temporary ShadingDrawingSurface carries the scale from the shading settings, so
            // GetPrimitives takes its shading branch and divides the symbol size by that scale.
            // Settings must be a ShadingCreateSettings, or the casts throw InvalidCastException.
            ShadingDrawingSurface shadingDrawingsuface = new ShadingDrawingSurface();
            shadingDrawingsuface.BaseScaleOfCG = ((ShadingCreateSettings)shadingDocument.Settings).Scale;
            PrimitiveList primitiveList = GetPrimitives(shadingDrawingsuface);
            if (primitiveList != null && primitiveList.Count > 0)
            {
                foreach (Primitive primitive in primitiveList)
                {
                    if (CheckMode)
                    {
                        primitive.SetCGColor(checkColor);
                    }
                    primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
                }
            }

            GC.KeepAlive(this);

            return shadingEntity;
        }

        /// <summary>
        /// 作図範囲を取得
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>作図範囲、またはSystem.Drawing.Rectangle.Emptyを返す</returns>
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // The surface-sized box is transformed by the matrix, then scaled, then offset, in
            // that order, before its XY extent is taken. With a null surface the box from
            // GetBoundingBox(null) is used unchanged.
            Box box = GetBoundingBox(drawingSurface);
            Matrix matrix;
            Point point;

            if ((drawingSurface != null))
            {
                matrix = drawingSurface.TransformMatrix;
                box *= matrix;
                box *= drawingSurface.TransformScale;
                point = drawingSurface.TransformOffset;
                box += point;
            }

            var ret = box.GetRangeOnXY();

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// ローカル座標の領域(バウンディングボックス)を取得
        /// </summary>
        /// <param name="drawingSurface">描線面</param>
        /// <returns>バウンディングボックス</returns>
        public Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // The box is sized for the given surface, so point symbols and the rectangle's
            // symbol-derived side follow that surface's scale.
            if (Shape == ShapeType.Point)
            {
                Box box = GetSpherePrimitive(drawingSurface).GetBoundingBox();
                GC.KeepAlive(this);
                return box;
            }
            else
            {
                Box box = GetCubePrimitive(drawingSurface).GetBoundingBox();
                GC.KeepAlive(this);
                return box;
            }
        }

        /// <summary>
        /// ローカル座標の領域(バウンディングボックス)を取得
        /// </summary>
        /// <returns>バウンディングボックス</returns>
        public override Box GetBoundingBox()
        {
            // Built with a null surface, so the sphere radius is SymbolSize and the rectangle's
            // symbol-derived side is SymbolSize, both unscaled. IsInSidePoint uses this version.
            if (Shape == ShapeType.Point)
            {
                Box box = GetSpherePrimitive(null).GetBoundingBox();
                GC.KeepAlive(this);
                return box;
            }
            else
            {
                Box box = GetCubePrimitive(null).GetBoundingBox();
                GC.KeepAlive(this);
                return box;
            }
        }

        /// <summary>
        /// クリップボックスに交差するかどうか判定
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>交差する場合にtrue</returns>
        public override Boolean IntersectsViewportClipBox(Viewport viewport)
        {
            // Only the base point is tested against the clip box. A part whose center lies outside
            // is reported as not intersecting, even when its extent overlaps the box.
            Boolean intersects = viewport.ClipBox.Intersects(this.BasePoint);
            GC.KeepAlive(this);
            return intersects;
        }
        /// <summary>
        /// 左パネルの項目に相当する場合真を返す。
        /// </summary>
        /// <returns>
        /// 左パネルの項目に相当する場合真。それ以外の場合は偽を返す。
        /// </returns>
        public override Boolean IsExpSelItem()
        {
            return false;
        }
        /// <summary>
        ///  左パネルの項目に相当する場合真を返す。
        /// </summary>
        /// <returns>
        /// 左パネルの項目に相当する場合真。それ以外の場合は偽を返す。
        /// </returns>
        public override Boolean IsExpSelFireCompartmentParts()
        {
            return true;
        }

        /// <summary>
        /// 左パネルの床名称に相当する場合文字列を返す。
        /// </summary>
        /// <returns>
        /// 左パネルの床名称項目に相当する場合文字列。それ以外の場合は""を返す。
        /// </returns>
        public override String GetExpSelFloor()
        {
            return this.BaseFloor;
        }
        /// <summary>
        /// 左パネルの防火区画パーツ類別に相当する場合文字列を返す。
        /// </summary>
        /// <returns>
        /// 左パネルの防火区画パーツ類別項目に相当する場合文字列。それ以外の場合は""を返す。
        /// </returns>
        public override String GetExpSelFireCompartmentPartsType()
        {
            // A null Type gives just the prefix and a trailing backslash, because string
            // concatenation treats null as empty.
            return this.EntityType + "\\" + this.Type;
        }

        /// <summary>
        /// 左パネルの防火区画パーツ形状に相当する場合文字列を返す。
        /// </summary>
        /// <returns>左パネルの防火区画パーツ形状項目に相当する場合文字列。それ以外の場合は""を返す。</returns>
        public override String GetExpSelFireCompartmentPartsShape()
        {
            // Example key: "Architecture.FireCompartment.FireCompartmentParts\Rectangle" for a
            // rectangle part.
            return this.EntityType + "\\" + this.Shape.ToString();
        }

        /// <summary>
        ///  左パネルの防火区画パーツ認定番号に相当する場合文字列を返す。
        /// </summary>
        /// <returns>
        /// 左パネルの防火区画パーツ認定番号項目に相当する場合文字列。それ以外の場合は""を返す。
        /// </returns>
        public override String GetExpSelFireCompartmentPartsCertificationNumber()
        {
            return this.EntityType + "\\" + this.CertificationNumber;
        }

        /// <summary>
        /// IFC出力で使われるデータを返す
        /// </summary>
        /// <param name="representationType">描画タイプ</param>
        /// <param name="schemaVersion">IFCバージョン</param>
        /// <returns>IFCエンティティクラスのインスタンス</returns>
        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // A null base result is returned as is; otherwise the object-type label
            // FireCompartmentParts is added.
            IfcEntityClass ifcEntityClass = base.GetIfcEntityClass(representationType, schemaVersion);
            if (ifcEntityClass == null)
            {
                return ifcEntityClass;
            }

            ifcEntityClass.AddEntityClassKey("ObjectType.IfcLabel", "FireCompartmentParts", true);

            return ifcEntityClass;
        }

        /// <summary>
        /// IFC出力用のプリミティブリストを返す
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="divide">divide</param>
        /// <returns>プリミティブリスト</returns>
        /// <remarks>GetPrimitivesを返す</remarks>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // IFC export reuses the drawing primitives, and the divide setting is not consulted.
            return GetPrimitives(drawingSurface);
        }

        /// <summary>
        /// 指定された図形が近似かどうかを取得
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>近似の場合はtrue、それ以外はfalse</returns>
        public override Boolean IsNearShape(Entity entity)
        {
            // Two parts match when their world base points are near, their symbol sizes are
            // exactly equal and their shapes agree. Rectangle parts must also agree in Vector,
            // Normal, world start and end points, and Height within 0.001. Width is compared only
            // through the start and end points.
            var e = entity as FireCompartmentParts;
            if (e == null)
            {
                return false;
            }

            Point p1 = this.BasePoint;
            Point p2 = e.BasePoint;
            if (this.IsExternal)
            {
                Point basePoint = this.ExternalBasePoint;
                p1 += basePoint;
            }
            if (e.IsExternal)
            {
                Point basePoint = e.ExternalBasePoint;
                p2 += basePoint;
            }
            if (!p1.IsNear(p2))
            {
                return false;
            }
            // This is exact floating-point equality, unlike the tolerance used for Height below.
            if (this.SymbolSize != e.SymbolSize)
            {
                return false;
            }
            if (this.Shape != e.Shape)
            {
                return false;
            }
            if (this.Shape == ShapeType.Rectangle)
            {
                Point v1 = e.Vector;
                Point v2 = this.Vector;
                if (!v2.IsNear(v1))
                {
                    return false;
                }

                Point n1 = e.Normal;
                Point n2 = this.Normal;
                if (!n2.IsNear(n1))
                {
                    return false;
                }

                Point s1 = this.StartPoint;
                Point s2 = e.StartPoint;
                if (this.IsExternal)
                {
                    Point basePoint = this.ExternalBasePoint;
                    s1 += basePoint;
                }
                if (e.IsExternal)
                {
                    Point basePoint = e.ExternalBasePoint;
                    s2 += basePoint;
                }
                if (!s1.IsNear(s2))
                {
                    return false;
                }

                Point s3 = this.EndPoint;
                Point s4 = e.EndPoint;
                if (this.IsExternal)
                {
                    Point basePoint = this.ExternalBasePoint;
                    s3 += basePoint;
                }
                if (e.IsExternal)
                {
                    Point basePoint = e.ExternalBasePoint;
                    s4 += basePoint;
                }
                if (!s3.IsNear(s4))
                {
                    return false;
                }

                if (!Calc.IsNearValue(this.Height, e.Height, 0.001))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 部色ペインの線色を、ラインモードの色で置き換えて表示するか
        /// </summary>
        /// <param name="color">色</param>
        /// <returns>置き換える場合トゥルー</returns>
        public override Boolean GetCheckModeFireCompartmentColor(ref System.Drawing.Color color)
        {
            // Always takes one fixed entry of the check-mode fire-compartment color table and
            // always returns true.
            var checkModeColors = this.CheckModeSetting.CheckFireCompartmentColors;
            color = checkModeColors[12];

            return true;
        }
        /// <summary>
        /// エンティティを移動
        /// </summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Moves only the base point; directions and sizes are unchanged. Backup runs first and
            // the field is written directly, so no setter adds a second Backup.
            Backup();
            this.basePoint += arg.MoveVector;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティを回転
        /// </summary>
        /// <param name="arg">回転引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // Translates to the pivot, rotates, then translates back; subtracting first is what
            // makes the rotation turn about arg.BasePoint instead of the origin. Normal and Vector
            // are rotated without translation because they are directions.
            this.basePoint -= arg.BasePoint;
            this.basePoint *= arg.RotateMatrix;
            this.normal *= arg.RotateMatrix;
            this.vector *= arg.RotateMatrix;
            this.basePoint += arg.BasePoint;
            GC.KeepAlive(this);

        }

        /// <summary>
        /// エンティティを伸縮
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            // The base point is scaled about arg.BasePoint, and symbol size, height and width are
            // multiplied by the same factor; directions are unchanged. Example: a factor of 2
            // about the origin moves (10,0,0) to (20,0,0) and doubles a Width of 200 to 400.
            this.basePoint -= arg.BasePoint;
            this.basePoint *= arg.Scale;
            this.symbolSize = arg.Scale * this.symbolSize;
            this.height = arg.Scale * this.height;
            this.width = arg.Scale * this.width;
            this.basePoint += arg.BasePoint;

            GC.KeepAlive(this);

        }

        /// <summary>
        /// エンティティを反転
        /// </summary>
        /// <param name="arg">反転引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            // The base point is mirrored about arg.BasePoint. Vector is first reversed as a whole
            // and then mirrored by the selected axes, while Normal is only mirrored.
            this.basePoint -= arg.BasePoint;

            this.basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.vector.Reverse();
            this.vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            this.basePoint += arg.BasePoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 軸線に沿って変更
        /// </summary>
        /// <param name="arg">変更引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup runs before the name is checked, so it also runs for names this method does
            // not handle. The property setters below call Backup again on real changes.
            Backup();
            if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
            {
                // With basePointIsCenter, the drag value is a half-size, so it is doubled and the
                // part grows symmetrically around BasePoint. GetAboveMinimumValue decides the
                // accepted size from the current height and that value.
                if (arg.basePointIsCenter)
                {
                    double setvariable = arg.Value;
                    double v = setvariable * 2;
                    this.Height = Calc.GetAboveMinimumValue(false, this.Height, v);
                }
                else
                {
                    double setvariable = arg.Value;
                    double h = Calc.GetAboveMinimumValue(false, this.Height, setvariable);

                    if (arg.Name == "TopPoint")
                    {
                        // The center moves by half the size change so the opposite face stays put.
                        // Example: Height 300 dragged to 400 at TopPoint gives (300-400)*0.5 =
                        // -50, moving BasePoint 50 along Normal. The bottom stays at -150 from the
                        // old center, and the top moves from +150 to +250. BasePoint must change
                        // before Height because the offset uses the old Height.
                        Point vp = this.Normal * ((this.Height - h) * 0.5);
                        Point pvp = this.BasePoint - vp;
                        this.BasePoint = pvp;
                    }
                    else
                    {
                        Point vp = this.Normal * ((this.Height - h) * 0.5);
                        Point pvp = this.BasePoint + vp;
                        this.BasePoint = pvp;
                    }

                    this.Height = h;
                }
            }
            else if (arg.Name == "RightPoint" || arg.Name == "LeftPoint")
            {
                if (arg.basePointIsCenter)
                {
                    double setvariable = arg.Value;
                    double v = setvariable * 2;
                    this.Width = Calc.GetAboveMinimumValue(false, this.Width, v);
                }
                else
                {
                    double setvariable = arg.Value;
                    double w = Calc.GetAboveMinimumValue(false, this.Width, setvariable);

                    if (arg.Name == "RightPoint")
                    {
                        // The same rule applies along Vector: dragging RightPoint keeps the left
                        // edge at its old StartPoint, and dragging LeftPoint keeps the right edge.
                        Point vp = this.Vector * ((this.Width - w) * 0.5);
                        Point pvp = this.BasePoint - vp;
                        this.BasePoint = pvp;
                    }
                    else
                    {
                        Point vp = this.Vector * ((this.Width - w) * 0.5);
                        Point pvp = this.BasePoint + vp;
                        this.BasePoint = pvp;
                    }
                    this.Width = w;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 矩形の辺を変更
        /// </summary>
        /// <param name="arg">変更引数</param>
        public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
        {
            double xdirection, ydirection;

            // The signs turn the dragged corner's offsets into positive sizes: left corners negate
            // X and bottom corners negate Y. Names other than the four corners leave the part
            // unchanged without calling Backup.
            if (arg.Name == "LeftTopPoint")
            {
                xdirection = -1;
                ydirection = 1;
            }
            else if (arg.Name == "LeftBottomPoint")
            {
                xdirection = -1;
                ydirection = -1;
            }
            else if (arg.Name == "RightTopPoint")
            {
                xdirection = 1;
                ydirection = 1;
            }
            else if (arg.Name == "RightBottomPoint")
            {
                xdirection = 1;
                ydirection = -1;
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }

            {
                Backup();
                double xvariable = arg.XValue;
                double yvariable = arg.YValue;
                // Sizes are clamped to at least 0.01, the same lower limit CheckParameters
                // enforces.
                double newWidth = System.Math.Max(xvariable * xdirection, 0.01);
                double newHeight = System.Math.Max(yvariable * ydirection, 0.01);

                // The center shifts by half of each size change toward the dragged corner, which
                // keeps the opposite corner fixed. Example: LeftTopPoint with X -250 and Y 120 on
                // a 200×100 part gives width 250 and height 120. The center moves 10 along Normal
                // and 25 against Vector, so the right-bottom corner stays where it was.
                Point upDown = this.Normal * ((newHeight - this.Height) * 0.5) * ydirection;
                Point rightLeft = this.Vector * ((newWidth - this.Width) * 0.5) * xdirection;
                Point moved = upDown + rightLeft;

                // BasePoint is set before Width and Height, and each setter calls Backup only when
                // its value changes.
                this.BasePoint = this.BasePoint + moved;
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }

        /// <summary>
        /// 筐体の経路内に含まれるか判定
        /// </summary>
        /// <param name="s">始境界点</param>
        /// <param name="e">終境界点</param>
        /// <returns>
        /// 経路内に含まれる場合はtrue、それ以外はfalse
        /// </returns>
        public virtual Boolean SleeveContainsRoute(Point s, Point e)
        {
            // A point part lies in the route when its base point is on the segment from s to e. No
            // ExternalBasePoint is added in this method.
            if (Shape == ShapeType.Point)
            {
                Point p = this.BasePoint;

                return ValleLia.Math.Line.IsOnLine(s, e, p);
            }
            else
            {
                Point v = e - s;
                Point unit = v.UnitVector();

                // The route direction is compared with Vector. When the revised angle is exactly
                // zero, the route is reported as not containing the part.
                double dx = ValleLia.Math.Angle.ReviseHalf(
                    Vector.Angle(unit));
                if (System.Math.Abs(dx) == 0.0)
                {
                    return false;
                }

                Point centerPoint = YVector;
                Point referencePoint = BasePoint;
                // Plane.Project is given BasePoint, YVector, the route start and the route
                // direction. The point it returns must lie on the s–e segment.
                Point intersectionOnLine = Plane.Project(
                    referencePoint, centerPoint,
                    s, unit );

                if (!ValleLia.Math.Line.IsOnLine(s, e, intersectionOnLine))
                {
                    return false;
                }

                var vector = this.Vector;
                var basePoint = this.BasePoint;
                // The crossing must lie strictly within half of Width along Vector, then strictly
                // within half of Height along Normal, each measured with Valvavan from BasePoint.
                // Example: Width 200 with a measure of 80 gives -20 and passes; a measure of
                // exactly 100 gives 0 and fails, so the boundary counts as outside.
                var width = (System.Math.Abs(Point.Valvavan(intersectionOnLine - basePoint, vector))) - Width * 0.5;

                if (width >= 0.0)
                {
                    return false;
                }

                var normal = this.Normal;
                basePoint = this.BasePoint;
                var height = (System.Math.Abs(Point.Valvavan(intersectionOnLine - basePoint, normal))) - Height * 0.5;

                if (height >= 0.0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
