/*
 * Extends the pillar entity with editable properties, slanted-shape geometry and drawing-primitive
 * generation. Setters share one pattern: numeric input is rounded with Calc.RoundEntity where
 * used, an unchanged value returns early, and Backup runs before the field is written. The
 * fire-resist cover values live in a ResistCoverSetting; while it is null the getters return fixed
 * defaults, and the setters create it on the first real change. A pillar counts as slanted in
 * height only when OffsetOfWidth is zero and OffsetOfHeight is not; every other case is treated as
 * a width slant, and CutVector, CutAngle, the ellipses, the clip line and GetPrimitives all branch
 * on that split. GetPrimitives clips the pillar's axis against the viewport, trims each piece at
 * the uncut length, rescales depth and offsets, and hands a rotated frame to a per-type builder
 * such as GetPrimitives_Cube_OffsetOfWidth.
 */
using System;
using System.Text;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Ellipse = ValleLia.Math.Ellipse;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 架構物の柱クラスです。
    /// </summary>
    public partial class APillar
        : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
    {
        /// <summary>
        /// 基準面名を取得・設定します。
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                // A stored name wins. Only when it is null or empty is the name looked up from the
                // floor height setting using the Z of BasePoint, so the result follows the
                // pillar's height until a name is assigned.
                string floorName = baseFloorName;
                if (string.IsNullOrEmpty(floorName))
                {
                    // 未設定の場合、高さレンジから取得する。
                    var z = BasePoint.Z;
                    // GetReviceHeight also writes a height through its second ref argument; this
                    // getter discards it and keeps only the name, which stays null or empty if the
                    // lookup leaves it unchanged.
                    double dummy = 0;
                    this.FloorHeightSetting.GetReviceHeight(z, ref floorName, ref dummy);
                }
                return floorName;
            }
            set
            {
                // Compares with the stored field, not the derived getter value, so assigning the
                // name the getter currently derives still stores it and calls Backup when the
                // field was empty.
                if (baseFloorName == value)
                {
                    return;
                }

                Backup();
                baseFloorName = value;
            }
        }


        /// <summary>
        /// ウェブの厚みを取得・設定します。
        /// </summary>
        public double WebThickness
        {
            get
            {
                return webThickness;
            }
            set
            {
                // Rounding comes before the comparison, so an input that rounds to the current
                // value counts as no change and Backup is not called. FlangeThickness and
                // Thickness follow the same steps.
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (webThickness != value)
                {
                    Backup();
                    webThickness = value;
                }
            }
        }

        /// <summary>
        /// フランジの厚みを取得・設定します。
        /// </summary>
        public double FlangeThickness
        {
            get
            {
                return flangeThickness;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (flangeThickness != value)
                {
                    Backup();
                    flangeThickness = value;
                }
            }
        }

        /// <summary>
        /// カットベクトルを取得・設定します。
        /// </summary>
        public Point CutVector
        {
            get
            {
                // The stored cutVector is not returned directly: the getter rebuilds the direction
                // by rotating Normal by CutAngle, about Vector for a height slant and about
                // -YVector otherwise. Because IsShapeSlopeWidth is the exact negation of
                // IsShapeSlopeHeight, one of the two branches always runs.
                Point vector = Normal;
                if (IsShapeSlopeHeight())
                {
                    var axis = Vector;
                    vector.RotateV(axis, CutAngle);
                }
                else if (IsShapeSlopeWidth())
                {
                    var axis = -YVector;
                    vector.RotateV(axis, CutAngle);
                }
                return vector;
            }
            set
            {
                // The setter stores the given vector as is. Reads go through CutAngle, which
                // measures it against Normal, so only its angle from Normal and the side it leans
                // to reach the getter.
                if (cutVector == value)
                {
                    return;
                }

                Backup();
                cutVector = value;
            }
        }

        /// <summary>
        /// カット角度を取得・設定します。
        /// </summary>
        public double CutAngle
        {
            get
            {
                // Angle from Normal is unsigned, so the sign comes from the side cutVector leans
                // to: for a height slant it is negated when cutVector lies within 90 degrees of
                // YVector, otherwise when it lies within 90 degrees of Vector. Example: in a width
                // slant, a cutVector tilted 10 degrees from Normal toward Vector is 80 degrees
                // from Vector and reads as -10. The mode test here uses IsNearZero tolerances
                // rather than the exact comparisons of IsShapeSlopeHeight.
                var normal = Normal;
                double angle = cutVector.Angle(normal);
                if (ValleLia.Math.Calc.IsNearZero(OffsetOfWidth) && !ValleLia.Math.Calc.IsNearZero(OffsetOfHeight))
                {
                    var yVector = YVector;
                    if (yVector.Angle(cutVector) < 90)
                    {
                        angle = -angle;
                    }
                }
                else
                {
                    var vector = Vector;
                    if (vector.Angle(cutVector) < 90)
                    {
                        angle = -angle;
                    }
                }
                return angle;
            }
            set
            {
                // A value within Calc.IsNearValue of the current angle is ignored. Otherwise
                // cutVector is rebuilt from the current Normal, so any earlier tilt is discarded
                // rather than added to. It is then rotated about Vector for a height slant or
                // -YVector otherwise, the same axes the CutVector getter uses.
                if (ValleLia.Math.Calc.IsNearValue(CutAngle, value))
                {
                    return;
                }

                Backup();
                cutVector = Normal;
                if (ValleLia.Math.Calc.IsNearZero(OffsetOfWidth) && !ValleLia.Math.Calc.IsNearZero(OffsetOfHeight))
                {
                    var axis = Vector;
                    cutVector.RotateV(axis, value);
                }
                else
                {
                    var axis = -YVector;
                    cutVector.RotateV(axis, value);
                }
            }
        }

        /// <summary>
        /// 板厚を取得・設定します。
        /// </summary>
        public double Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (thickness != value)
                {
                    Backup();
                    thickness = value;
                }
            }
        }

        /// <summary>
        /// 図形名を取得し設定します。
        /// </summary>
        public override string ArchitectureTypeName
        {
            get
            {
                // Pillar types other than the four checked here yield an empty name.
                string str = "";
                if (Type == PillarType.Cube)
                {
                    // 角柱
                    str = "角柱";
                }
                else if (Type == PillarType.Cylinder)
                {
                    // 円柱
                    str = "円柱";
                }
                else if (Type == PillarType.HType)
                {
                    // H鋼柱
                    str = "H鋼柱";
                }
                else if (Type == PillarType.OType)
                {
                    // 角鋼柱
                    str = "角鋼柱";
                }
                return str;
            }
        }

        /// <summary>
        /// 途中切れ線フラグを取得し設定します。
        /// </summary>
        public bool HaveBrokenLine
        {
            get
            {
                return haveBrokenLine;
            }
            set
            {
                if (haveBrokenLine != value)
                {
                    Backup();
                    haveBrokenLine = value;
                }
            }
        }

        /// <summary>
        /// フォーマット済みサイズを取得します。
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // The type key selects which system setting is read. The fallback format uses
                // integer-rounded sizes. A cylinder gives width as diameter and depth as height,
                // so Width 400 and Depth 2800 give 400φ×2800H. Other types give
                // Height×Width×Depth, for example 300×400×2800H. Whatever format results is
                // expanded by GetPropertyTextByFormat.
                var type = Type == PillarType.Cylinder ? "CylinderPillar" : "CubePillar";

                // 寸法の形式（システム設定初期値）
                var defaultSizeFormat = Type == PillarType.Cylinder
                    ? $"{ValleLia.Math.Calc.Round(Width, 0)}φ×{ValleLia.Math.Calc.Round(Depth, 0)}H"
                    : $"{ValleLia.Math.Calc.Round(Height, 0)}×{ValleLia.Math.Calc.Round(Width, 0)}×{ValleLia.Math.Calc.Round(Depth, 0)}H";

                // システム設定から寸法の形式を取得
                var sizeFormat = Settings.GetString($"StaticSettings.Facility.SizeFormat{type}", defaultSizeFormat);

                return GetPropertyTextByFormat(sizeFormat);
            }
        }

        /// <summary>
        /// 下端面の円を取得します。
        /// </summary>
        public Ellipse ShapeOfLowerEllipse
        {
            get
            {
                // The lower face gets radius Width/2 across the slant and Width/2 divided by
                // cos(theta) along it, where theta is the angle between the pillar axis
                // (Normal*Depth plus the active offset) and Normal. With Width 500, Depth 1000 and
                // OffsetOfHeight 1000 the axis leans 45 degrees, so YRadius is 250/cos45 ≈ 353.6
                // while XRadius stays 250. A height slant stretches YRadius and every other case
                // stretches XRadius; with no offset theta is 0 and both radii are Width/2.
                Ellipse ellipse = new Ellipse();

                if (this.IsShapeSlopeHeight() == true)
                {
                    // 縦斜傾の場合
                    var vectorTemp = (Normal * this.Depth) + (YVector * this.OffsetOfHeight);
                    var vectorDirec = vectorTemp.UnitVector();
                    var theta = Angle.ToRadian(vectorDirec.Angle(this.Normal));
                    ellipse.XRadius = this.Width * 0.5;

                    var lengthTemp = this.Width * 0.5;
                    ellipse.YRadius = lengthTemp / System.Math.Cos(theta);
                }
                else
                {
                    var vectorTemp = (Normal * this.Depth) + (Vector * this.OffsetOfWidth);
                    var vectorDirec = vectorTemp.UnitVector();
                    var theta = Angle.ToRadian(vectorDirec.Angle(this.Normal));
                    var lengthTemp = this.Width * 0.5;
                    ellipse.XRadius = lengthTemp / System.Math.Cos(theta);
                    ellipse.YRadius = this.Width * 0.5;
                }

                ellipse.Center = this.BasePoint;
                ellipse.Normal = this.Normal;
                ellipse.Vector = this.Vector;
                return ellipse;
            }
        }

        /// <summary>
        /// 上端面の円を取得します。
        /// </summary>
        public Ellipse ShapeOfUpperEllipse
        {
            get
            {
                // The upper face's radii use the angle between the axis and CutVector instead of
                // Normal, so a CutVector parallel to the axis leaves both radii at Width/2. The
                // centre starts from a point on the lower ellipse's rim, chosen by the sign of
                // CutAngle, and moves by the full axis vector. That point, CutVector, the axis top
                // offsetCenter and the axis direction are then passed to Plane.Project, whose
                // result becomes the centre.
                Ellipse ellipse = new Ellipse();

                if (this.IsShapeSlopeHeight() == true)
                {
                    // 縦斜傾の場合
                    var vectorTemp1 = (Normal * this.Depth) + (YVector * this.OffsetOfHeight);
                    var vectorDirec = vectorTemp1.UnitVector();
                    var vectorDirecRad = Angle.ToRadian(vectorDirec.Angle(this.CutVector));
                    ellipse.XRadius = this.Width * 0.5;

                    var lengthTemp = this.Width * 0.5;
                    ellipse.YRadius = lengthTemp / System.Math.Cos(vectorDirecRad);

                    Point upperCenter;
                    // A CutAngle of exactly zero takes the 90-degree rim point; in the width
                    // branch below it takes the 0-degree point.
                    if (CutAngle >= 0)
                    {
                        upperCenter = this.ShapeOfLowerEllipse.GetPointInCircumference(90);
                    }
                    else
                    {
                        upperCenter = this.ShapeOfLowerEllipse.GetPointInCircumference(270);
                    }

                    Point vectorTemp = (Normal * this.Depth) + (YVector * this.OffsetOfHeight);
                    upperCenter += vectorTemp;

                    Point offset = (this.YVector * this.OffsetOfHeight) + (this.Normal * this.Depth);
                    Point offsetCenter = BasePoint + offset;

                    // For a height slant the ellipse keeps the pillar's Vector as its in-plane
                    // direction; the width branch below instead uses Cross(YVector, CutVector).
                    Point offsetVector = this.Vector;
                    var plane = Plane.Project(upperCenter, this.CutVector, offsetCenter, vectorDirec);
                    ellipse.Center = plane;
                    ellipse.Normal = this.CutVector;
                    ellipse.Vector = offsetVector;
                }
                else
                {
                    // 横斜傾の場合
                    var vectorTemp = (Normal * this.Depth) + (Vector * this.OffsetOfWidth);
                    var vectorDirec = vectorTemp.UnitVector();
                    var vectorDirecRad = Angle.ToRadian(vectorDirec.Angle(this.CutVector));
                    var lengthTemp = this.Width * 0.5;
                    ellipse.XRadius = lengthTemp / System.Math.Cos(vectorDirecRad);
                    ellipse.YRadius = this.Width * 0.5;

                    Point upperCenter;
                    if (CutAngle >= 0)
                    {
                        upperCenter = this.ShapeOfLowerEllipse.GetPointInCircumference(0);
                    }
                    else
                    {
                        upperCenter = this.ShapeOfLowerEllipse.GetPointInCircumference(180);
                    }

                    Point vectorTemp2 = (Normal * this.Depth) + (Vector * this.OffsetOfWidth);
                    upperCenter += vectorTemp2;

                    Point offset = (this.Vector * this.OffsetOfWidth) + (this.Normal * this.Depth);
                    Point offsetCenter = BasePoint + offset;

                    Point offsetNormal = this.YVector;
                    var offsetVector = Point.Cross(offsetNormal, this.CutVector);
                    var plane = Plane.Project(upperCenter, this.CutVector, offsetCenter, vectorDirec);
                    ellipse.Center = plane;
                    ellipse.Normal = this.CutVector;
                    ellipse.Vector = offsetVector;
                }

                return ellipse;
            }
        }

        /// <summary>
        /// 耐火被覆の表示状態を取得・設定します。
        /// </summary>
        public bool IsResistCover
        {
            get
            {
                return resistCover;
            }
            set
            {
                // The comparison uses the getter, so repeating the current state does nothing.
                // Past that point resistCover differs from value, so the reset block runs exactly
                // when the cover is being switched on: the setting is created if missing and
                // CommandReset is called before the flag changes.
                if (this.IsResistCover == value) return;

                this.Backup();

                if (resistCover == false)
                {
                    if (resistCoverSetting == null)
                    {
                        resistCoverSetting = new ResistCoverSetting();
                    }

                    resistCoverSetting.CommandReset();
                }

                resistCover = value;
            }
        }

        /// <summary>
        /// 耐火被覆形状を取得・設定します。
        /// </summary>
        public ResistCoverSetting.Shape ResistCoverShape
        {
            get
            {
                // While no ResistCoverSetting exists, every cover getter returns a fixed default:
                // HShape here, then thickness 25, hidden false, colour 0, width 1, pattern 2,
                // hatch type 0, pitch 0, hatch width 1 and paint 0 below. Setters compare against
                // these getters, so assigning a default while the setting is null neither creates
                // it nor calls Backup.
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return ResistCoverSetting.Shape.HShape;
                }
                else
                {
                    return setting.CoverShape;
                }
            }

            set
            {
                if (this.ResistCoverShape == value) return;

                this.Backup();

                // The setting object is created on the first real change, and later setters reuse
                // it.
                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.CoverShape = value;
            }
        }

        /// <summary>
        /// 耐火被覆厚みを取得・設定します。
        /// </summary>
        public int ResistCoverThickness
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 25;
                }
                else
                {
                    return setting.Thickness;
                }
            }

            set
            {
                if (this.ResistCoverThickness == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.Thickness = value;
            }
        }

        /// <summary>
        /// 耐火被覆非表示ビューIDを<c>uint</c>(ビューポートID)として取得し設定します。
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("NonShowResistCover")]
        public bool this[uint viewID]
        {
            // The indexer is exposed as NonShowResistCover and read by GetPrimitives: a true value
            // for a viewport ID stops the cover from being drawn on that surface.
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return false;
                }
                else
                {
                    return setting[viewID];
                }
            }

            set
            {
                if (this[viewID] == value) return;

                // Viewport ID 0 is rejected before Backup, so no flag is ever written for it.
                if (viewID == 0) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting[viewID] = value;
            }
        }

        /// <summary>
        /// 耐火被覆色を取得・設定します。
        /// </summary>
        public short ResistCoverColor
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 0;
                }
                else
                {
                    return setting.Color;
                }
            }

            set
            {
                if (this.ResistCoverColor == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.Color = value;
            }

        }

        /// <summary>
        /// 耐火被覆線幅を取得・設定します。
        /// </summary>
        public short ResistCoverWidth
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 1;
                }
                else
                {
                    return setting.Width;
                }
            }

            set
            {
                if (this.ResistCoverWidth == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.Width = value;
            }
        }

        /// <summary>
        /// 耐火被覆線種を取得・設定します。
        /// </summary>
        public short ResistCoverPattern
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 2;
                }
                else
                {
                    return setting.Pattern;
                }
            }

            set
            {
                if (this.ResistCoverPattern == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.Pattern = value;
            }
        }

        /// <summary>
        /// 耐火被覆ハッチング配置方法を取得・設定します。
        /// </summary>
        public short ResistCoverHatchStyleType
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 0;
                }
                else
                {
                    return setting.HatchStyleType;
                }
            }

            set
            {
                if (this.ResistCoverHatchStyleType == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.HatchStyleType = value;
                // Choosing a hatch style above 0 while the stored pitch is below 0.1 fills in that
                // style's default pitch from Application.HatchStyles. Style 0 leaves the pitch as
                // it was.
                if (resistCoverSetting.HatchStyleType > 0)
                {
                    if (resistCoverSetting.HatchPitch < 0.1f)
                    {
                        var setting = resistCoverSetting;
                        resistCoverSetting.HatchPitch = Application.HatchStyles.GetHatchPitch(setting.HatchStyleType);
                    }
                }
            }
        }

        /// <summary>
        /// 耐火被覆ハッチング間隔を取得・設定します。
        /// </summary>
        public float ResistCoverHatchPitch
        {
            get
            {
                var resistCoverSetting = this.resistCoverSetting;
                if (resistCoverSetting == null)
                {
                    return 0.0f;
                }

                // A stored pitch below 0.1 is treated as unset and replaced on read by the style's
                // default, without writing it back. With no setting the getter returns 0, which is
                // below the threshold the setter accepts.
                var pitch = resistCoverSetting.HatchPitch;
                if (pitch < 0.1f)
                {
                    pitch = Application.HatchStyles.GetHatchPitch(resistCoverSetting.HatchStyleType);
                }

                return pitch;
            }
            set
            {
                // Values below 0.1 are ignored, matching the getter's unset threshold. Because the
                // comparison uses the getter, assigning the style default while the stored pitch
                // is unset changes nothing.
                if (this.ResistCoverHatchPitch == value) return;
                if (value < 0.1f) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.HatchPitch = value;

            }
        }

        /// <summary>
        /// 耐火被覆ハッチング幅を取得・設定します。
        /// </summary>
        public short ResistCoverHatchWidth
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 1;
                }
                else
                {
                    return setting.HatchWidth;
                }
            }

            set
            {
                if (this.ResistCoverHatchWidth == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.HatchWidth = value;
            }
        }

        /// <summary>
        /// 耐火被覆ペイントを取得・設定します。
        /// </summary>
        public PaintFlags ResistCoverPaint
        {
            get
            {
                var setting = resistCoverSetting;
                if (setting == null)
                {
                    return 0;
                }
                else
                {
                    return setting.Paint;
                }
            }

            set
            {
                if (this.ResistCoverPaint == value) return;

                this.Backup();

                if (resistCoverSetting == null)
                {
                    resistCoverSetting = new ResistCoverSetting();
                }

                resistCoverSetting.Paint = value;
            }
        }

        public virtual bool IsBeamPenetrationAreaTarget { get => false; }

        public virtual bool IsBeamAndPillar { get => true; }

        /// <summary>
        /// Blade is the cut type GetPrimitives passes to GetClipLineResult when clipping the axis.
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                return ViewportClip.CutTypes.Blade;
            }
        }

        /// <summary>
        /// 円柱の形状か判定します。
        /// </summary>
        /// <returns></returns>
        protected bool IsShapeCylinder() { return (Type == APillar.PillarType.Cylinder); }

        /// <summary>
        /// 横斜傾の形状か判定します。
        /// </summary>
        /// <returns></returns>
        protected bool IsShapeSlopeWidth() { return !((this.OffsetOfWidth == 0) && (this.OffsetOfHeight != 0)); }

        /// <summary>
        /// 縦斜傾の形状か判定します。
        /// </summary>
        /// <returns></returns>
        protected bool IsShapeSlopeHeight() { return ((this.OffsetOfWidth == 0) && (this.OffsetOfHeight != 0)); }

        /// <summary>
        /// クリップ判定に使用する中央軸を取得します。
        /// </summary>
        /// <returns></returns>
        protected Line GetClipBaseLine()
        {
            // Builds the line that is clipped against the viewport. It runs from BasePoint to the
            // top of the axis, BasePoint + Normal*depth + Vector*OffsetOfWidth, and adds
            // YVector*OffsetOfHeight only when OffsetOfWidth is zero, so a width offset always
            // takes precedence. Example: Depth 3000, OffsetOfWidth 200 and OffsetOfHeight 100 end
            // at BasePoint + Normal*3000 + Vector*200. Whatever the local names suggest, the line
            // runs from S = BasePoint to E = top.
            double offsetOfHeight = 0;
            var offsetOfWidth = this.OffsetOfWidth;
            if (offsetOfWidth == 0)
            {
                offsetOfHeight = this.OffsetOfHeight;
            }
            var vecterOfWidth = this.Vector * offsetOfWidth;
            var vectorOfHeight = this.YVector * offsetOfHeight;
            var vectorOfDepth = this.Normal * depth;
            var sPoint = BasePoint + vectorOfDepth + vectorOfHeight + vecterOfWidth;
            var ePoint = BasePoint;
            var baselineForClip = new Line(ePoint, sPoint);
            return baselineForClip;
        }

        /// <summary>
        /// 傾斜していない部分の距離を求めます。
        /// </summary>
        protected double GetNotCutLength(Line baseLine)
        {
            double retval;

            // When CutAngle is 0 the whole base line counts. Otherwise the length is taken along
            // one side edge between matching lower and upper points, chosen by slant mode, by
            // cylinder or not, and by the sign of CutAngle: the top or right edge when it is
            // negative, the bottom or left edge when it is positive.
            if (CutAngle == 0)
            {
                retval = baseLine.Length();
            }
            else
            {
                if (OffsetOfWidth == 0 && OffsetOfHeight != 0)
                {
                    if (CutAngle < 0)
                    {
                        var sPoint = this.TopPointOfLower;
                        retval = (TopPointOfUpper - sPoint).Length();
                    }
                    else
                    {
                        var sPoint = this.BottomPointOfLower;
                        retval = (BottomPointOfUpper - sPoint).Length();
                    }
                }
                else if(Type == PillarType.Cylinder)
                {
                    if (CutAngle < 0)
                    {
                        var sPoint = this.RightPointOfLower;
                        retval = (RightPointOfUpper - sPoint).Length();
                    }
                    else
                    {
                        var sPoint = this.LeftPointOfLower;
                        retval = (LeftPointOfUpper - sPoint).Length();
                    }
                }
                else
                {
                    if (CutAngle < 0)
                    {
                        var sPoint = this.RightBottomPointOfLower;
                        retval = (RightBottomPointOfUpper - sPoint).Length();
                    }
                    else
                    {
                        var sPoint = this.LeftBottomPointOfLower;
                        retval = (LeftBottomPointOfUpper - sPoint).Length();
                    }
                }
            }

            // Rounded with Calc.Round so it matches the rounded distances GetPrimitives compares
            // it against.
            var retval2 = ValleLia.Math.Calc.Round(retval);
            return retval2;
        }

        /// <summary>
        /// プリミティブリストを取得します。
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool includeResistCover, bool clipCheck, ref bool clipped)
        {
            PrimitiveList prims = new PrimitiveList();
            clipped = false;

            var clipBaseLine = this.GetClipBaseLine();

            // GetClipLineResult splits the axis into the pieces visible on the surface and may set
            // clipped. With no pieces the pillar is not drawn and an empty list is returned.
            ViewportClipBox.ClipLineResultList clipLineResultList = GetClipLineResult( ClipCutType, false, clipBaseLine, drawingSurface, clipCheck, ref clipped);
            {
                if ( clipLineResultList.Count == 0)
                {
                    return prims;
                }

                var lengthNotCut = this.GetNotCutLength(clipBaseLine);

                // basePointNotCut is where the uncut length ends, measured along the base line
                // from its start at BasePoint.
                var vectorTemp = clipBaseLine.Vector * lengthNotCut;
                var basePointNotCut = clipBaseLine.S + vectorTemp;

                {
                    // Each piece is trimmed to the uncut part. A start at or beyond lengthNotCut
                    // from BasePoint moves to basePointNotCut. An end within it sets isUpdateEnd,
                    // which later makes the builder skip the cut. An end beyond it moves to the
                    // axis top. Pieces whose start and end coincide are skipped.
                    foreach (ViewportClipBox.ClipLineResult clipLineResult in clipLineResultList)
                    {
                        var isUpdateStart = false;
                        var isUpdateEnd = false;
                        if (!clipLineResult.S.IsNear(clipLineResult.E))
                        {
                            var vectorTemp2 = clipLineResult.S - this.BasePoint;
                            if (ValleLia.Math.Calc.Round(vectorTemp2.Length()) >= lengthNotCut)
                            {
                                // SW is remapped along with the endpoints: 2 becomes 3 when the
                                // start moves.
                                if (clipLineResult.SW == 2)
                                {
                                    clipLineResult.SW = 3;
                                }
                                clipLineResult.S = basePointNotCut;
                                isUpdateStart = true;
                            }

                            var vectorTemp3 = clipLineResult.E - this.BasePoint;
                            if (ValleLia.Math.Calc.Round(vectorTemp3.Length()) <= lengthNotCut)
                            {
                                isUpdateEnd = true;
                            }
                            else
                            {
                                // When the end moves to the axis top, SW 2 becomes 0 and 3 becomes
                                // 1; other values stay.
                                var sw = clipLineResult.SW;
                                if (sw != 2)
                                {
                                    if (sw == 3)
                                    {
                                        clipLineResult.SW = 1;
                                    }
                                }
                                else
                                {
                                    clipLineResult.SW = 0;
                                }

                                clipLineResult.E = clipBaseLine.E;

                                isUpdateStart = true;
                            }

                            // The entity's own values are used when the piece covers the whole
                            // axis.
                            var basePoint = BasePoint;
                            var depth = Depth;
                            var offsetOfWidth = OffsetOfWidth;
                            var offsetOfHeight = OffsetOfHeight;

                            // For a shortened piece the builder works from the piece's start, and
                            // depth and offsets are scaled by piece length over axis length, which
                            // keeps the slant angle. Example: axis 3000 and piece 1500 give ratio
                            // 0.5, so Depth 3000 and OffsetOfWidth 200 become 1500 and 100.
                            if (!clipLineResult.IsNotChangeSE())
                            {
                                var clipDispLine = clipLineResult.Line;
                                var ratio = clipDispLine.Length() / clipBaseLine.Length();

                                basePoint = clipLineResult.S;
                                depth *= ratio;
                                offsetOfWidth *= ratio;
                                offsetOfHeight *= ratio;
                            }

                            // The mode is chosen from the unscaled properties with exact
                            // comparisons. width is the piece's axis length, and a zero length is
                            // skipped. theta is the lean from Normal, negative for a negative
                            // offset: offset 300 and depth 400 give width 500 and theta acos(0.8)
                            // ≈ 0.6435 rad, about 36.87 degrees.
                            if (OffsetOfWidth == 0 && OffsetOfHeight != 0)
                            {
                                var width = System.Math.Sqrt(offsetOfHeight * offsetOfHeight + depth * depth);

                                if (width == 0)
                                {
                                    continue;
                                }

                                var theta = System.Math.Acos(depth / width);
                                if (offsetOfHeight < 0)
                                {
                                    theta = -theta;
                                }

                                var angle = ValleLia.Math.Angle.ToDegree(theta);

                                // Normal and -YVector are rotated together about -Vector by that
                                // angle, giving the builder a frame aligned with the leaning axis.
                                var primNormal = Normal;
                                var primVector = -YVector;
                                var primVectorAxis = -Vector;
                                primNormal.RotateV(primVectorAxis, angle);
                                primVector.RotateV(primVectorAxis, angle);

                                // Pillar types outside these four add no primitive.
                                switch (type)
                                {
                                    case APillar.PillarType.Cube:
                                        {
                                            GetPrimitives_Cube_OffsetOfHeight(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfHeight, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.Cylinder:
                                        {
                                            GetPrimitives_Cylinder_OffsetOfHeight(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfHeight, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.HType:
                                        {
                                            GetPrimitives_HType_OffsetOfHeight(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfHeight, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.OType:
                                        {
                                            GetPrimitives_OType_OffsetOfHeight(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfHeight, theta, isUpdateEnd);
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                var width = System.Math.Sqrt(offsetOfWidth * offsetOfWidth + depth * depth);
                                if (width == 0)
                                {
                                    continue;
                                }
                                var theta = System.Math.Acos(depth / width);
                                if (offsetOfWidth < 0)
                                {
                                    theta = -theta;
                                }

                                var angle = ValleLia.Math.Angle.ToDegree(theta);
                                // Same as the height branch, but for a width slant: Normal and
                                // Vector rotate about YVector.
                                var primNormal = Normal;
                                var primVector = Vector;
                                var primVectorAxis = YVector;
                                primNormal.RotateV(primVectorAxis, angle);
                                primVector.RotateV(primVectorAxis, angle);

                                switch (type)
                                {
                                    case APillar.PillarType.Cube:
                                        {
                                            GetPrimitives_Cube_OffsetOfWidth(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfWidth, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.Cylinder:
                                        {
                                            GetPrimitives_Cylinder_OffsetOfWidth(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfWidth, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.HType:
                                        {
                                            GetPrimitives_HType_OffsetOfWidth(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfWidth, theta, isUpdateEnd);
                                        }
                                        break;

                                    case APillar.PillarType.OType:
                                        {
                                            GetPrimitives_OType_OffsetOfWidth(prims, clipLineResult, basePoint, clipBaseLine,
                                                primNormal, primVector, width, depth, offsetOfWidth, theta, isUpdateEnd);
                                        }
                                        break;
                                }
                            }

                            // The cover is added only for HType and OType, and only when there is
                            // no surface, or the surface is not perspective and this viewport is
                            // not marked hidden through the NonShowResistCover indexer.
                            if (includeResistCover)
                            {
                                if (type == PillarType.HType || type == PillarType.OType)
                                {
                                    if (((drawingSurface == null) || ((drawingSurface.Type != DrawingSurfaceType.Perspective)
                                      && (!this[drawingSurface.ViewportID] == true))))
                                    {
                                        GetResistCoverPrimitive(prims, drawingSurface, clipLineResult);
                                    }
                                }
                            }

                            // Once a piece has been trimmed at the uncut length or extended to the
                            // axis top, the loop stops, so later pieces are not drawn.
                            if (isUpdateStart)
                            {
                                break;
                            }

                        }
                    }
                }

            }

            return prims;
        }

        /// <summary>
        /// プリミティブリストを取得します。
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool includeResistCover, bool clipCheck)
        {
            // Overload for callers that ignore whether clipping occurred.
            bool clipped = false;
            return GetPrimitives(drawingSurface, includeResistCover, clipCheck, ref clipped);
        }

        /// <summary>
        /// プリミティブリストを取得します。
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        {
            // This override always includes the resist cover.
            bool clipped = false;
            return GetPrimitives(drawingSurface, true, clipCheck, ref clipped);
        }

        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            // The simplest override includes the cover and passes clipCheck false.
            bool clipped = false;
            return GetPrimitives(drawingSurface, true, false, ref clipped);
        }

        protected void GetPrimitives_Cube_OffsetOfWidth
            (PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, Point clipBasePoint, Line clipDispLine,
             Point primNormal, Point primVector, double length, double clipDepth, double clipOffsetOfWidth, double theta, bool noCutFlag)
        {
            // Builds one CubeLean lying along the leaning axis. Its lower shape spans the axis
            // length by Height with primNormal as its direction, and the body is extruded across
            // the pillar width. noCutFlag is set when the piece ends short of the uncut length; it
            // makes the angle 0, so no trimming happens.
            double angle = this.CutAngle;
            if (noCutFlag)
            {
                angle = 0;
            }

            CubeLean cube = new CubeLean();
            // Lower shape centre = piece start + Normal*depth/2 − Vector*(Width − offset)/2, which
            // is the axis midpoint Vector*offset/2 + Normal*depth/2 shifted back by Width/2 along
            // Vector.
            var vectorTemp = this.Normal * clipDepth / 2.0;
            var vectorTemp2 = this.Vector * (this.Width - clipOffsetOfWidth) / 2.0;
            var centerPoint = clipBasePoint - vectorTemp2 + vectorTemp;
            cube.ShapeOfLower.Center = centerPoint;
            cube.ShapeOfLower.Width = length;
            cube.ShapeOfLower.Height = this.Height;
            // The extrusion is Width scaled by cos(theta), and OffsetOfXVector below shifts the
            // far face by sin(theta)*Width; for theta 0 these give Width and 0, a straight box.
            cube.Depth = System.Math.Cos(theta) * this.Width;
            cube.ShapeOfLower.Vector = primNormal;
            cube.ShapeOfLower.Normal = primVector;
            cube.WidthOfUpper = length;
            cube.HeightOfUpper = this.Height;
            // Pen, hatch, paint and CG colour are copied from the pillar so the body draws with
            // the entity's own styles.
            cube.PenColor = this.PenColor;
            cube.PenPattern = this.PenPattern;
            cube.PenWidth = this.PenWidth;
            cube.HatchStyle = this.HatchStyle;
            cube.HatchPitch = this.HatchPitch;
            cube.HatchWidth = this.HatchWidth;
            cube.Paint = this.Paint;
            cube.CGColor = this.CGColor;
            cube.OffsetOfXVector = System.Math.Sin(theta) * this.Width;
            cube.OffsetOfYVector = 0;
            // A non-zero cut trims only when the piece keeps the axis's original end
            // (IsNotChangeE). vector2 is Vector tilted by the cut angle about -YVector.
            if (angle != 0)
            {
                if (angle > 0)
                {
                    if (clipLineResult.IsNotChangeE())
                    {
                        var vector2 = this.Vector;
                        var rVector = -YVector;
                        vector2.RotateV(rVector, angle);
                        var shapeOfUpper = cube.ShapeOfUpper;
                        var distPlaneLine = shapeOfUpper.get_Edge(1);
                        // Plane.Project is given the lower shape's centre and normal, the upper
                        // shape's edge 1 and vector2; len is the distance from its result to the
                        // lower shape's edge 1.
                        var intersectPoint = ValleLia.Math.Plane.Project(cube.ShapeOfLower.Center, cube.ShapeOfLower.Normal, distPlaneLine, vector2);
                        var line2 = cube.ShapeOfLower.get_Edge(1);
                        var len = intersectPoint.Distance(line2);
                        // A positive angle shortens the lower shape by len and moves its centre
                        // back by len/2, so the end nearer the start stays fixed and the far end
                        // is cut back; OffsetOfXVector grows by len/2. Example: width 1000 and len
                        // 100 give 900, with the centre moved 50.
                        cube.ShapeOfLower.Width = cube.ShapeOfLower.Width - len;
                        var vectorLen = cube.ShapeOfLower.Vector * len / 2.0;
                        cube.ShapeOfLower.Center -= vectorLen;
                        cube.OffsetOfXVector += len * 0.5;
                    }
                }
                else
                {
                    if (clipLineResult.IsNotChangeE())
                    {
                        var vector2 = this.Vector;
                        var rVector = -YVector;
                        vector2.RotateV(rVector, angle);
                        var line2 = cube.ShapeOfLower.get_Edge(1);
                        var shapeOfUpper = cube.ShapeOfUpper;
                        // Here the projection uses the upper shape's centre with the lower shape's
                        // normal, the lower shape's edge 1 and vector2; length2 is the distance
                        // from its result to the upper shape's edge 1.
                        var intersectPoint = ValleLia.Math.Plane.Project(shapeOfUpper.Center, cube.ShapeOfLower.Normal, line2, vector2);
                        var upperLine = cube.ShapeOfUpper;
                        var line = upperLine.get_Edge(1);
                        var length2 = intersectPoint.Distance(line);
                        // A negative angle instead shortens the upper shape by length2 and reduces
                        // OffsetOfXVector by half of it, leaving the lower shape whole.
                        cube.WidthOfUpper = cube.WidthOfUpper - length2;
                        cube.OffsetOfXVector -= length2 * 0.5;
                    }
                }
            }

            // Exactly one primitive is added per call, trimmed or not.
            prims.Add(cube);
        }
    }
}
