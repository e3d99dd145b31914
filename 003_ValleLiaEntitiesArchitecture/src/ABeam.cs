/*
 * Models a beam entity as a partial class: private fields hold its placement, cross-section,
 * haunch settings and drawing attributes, and the shown properties read or write them. The
 * appearance setters call base.Backup only when a value really changes, and the hatch properties
 * keep style ID and pitch paired through Application.HatchStyles lookups. The point properties
 * derive the outline of the beam's upper face from BasePoint, Vector, YVector, Normal, Length and
 * breadth. They pick a formula by testing the shape predicates in a fixed order: arc, offset of
 * back, cut, haunch. The lower-face points are built by moving those upper points against Normal
 * by a depth value.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
namespace ValleLia.Entities.Architecture
{
    /// <summary>梁を表します。</summary>
    [Serializable]
    public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis,
        IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance
        , IFireCompartmentArchitecture
    {
        private ABeam.BeamType type;
        /// <summary>
        /// Read and written through BasePoint. The geometry properties below treat it as the
        /// midpoint of the beam's length, so each end point lies Length/2 away from it along
        /// Vector.
        /// </summary>
        private Point basePoint;
        private string baseFloorName;
        private Point vector;
        private Point normal;
        private double breadthOfBeam;
        private double backOfBeam;
        private double length;
        private double offsetOfBack;
        private double offsetOfArc;
        private Point cutVector1;
        private Point cutVector2;
        private double webThickness;
        private double flangeThickness;
        private ABeam.HaunchValues haunch1;
        private ABeam.HaunchValues haunch2;
        private PaintFlags paint;
        private short penColor;
        private short penWidth;
        private short penPattern;
        /// <summary>
        /// Hatch style ID. The HatchStyle, HatchStyleType and HatchPitch setters keep it in step
        /// with hatchPitch.
        /// </summary>
        private short hatchStyle;
        /// <summary>
        /// A stored pitch below 0.1 counts as unset. In that case the HatchPitch getter falls back
        /// to the default pitch of hatchStyle. The setter never stores such a value, so only an
        /// initial or otherwise assigned field can hold it.
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// Zero is read back as 1 by HatchWidth, and the setter refuses zero, so a freshly
        /// constructed beam reports a width of 1.
        /// </summary>
        private short hatchWidth;
        private uint cgColor;
        private bool haveBrokenLine;
        private bool resistCover;
        private ResistCoverSetting resistCoverSetting;
        private string beamNumberCode;
        private string beamNumberSubCode;
        private bool isUserInput;
        private double userInputDistance;
        private string searchFloorName;
        /// <summary>梁クラスのコンストラクタです。</summary>
        public ABeam()
        {
            this.isUserInput = false;
        }
        /// <summary>
        /// Each of these four overrides returns a constant. MarshalAs(UnmanagedType.U1) on the bool
        /// getters makes the value cross to unmanaged code as a single byte.
        /// </summary>
        public override bool CanManualEnvelope { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }
        public override bool CanAutoEnvelope { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }
        public override string EntityType { get { return "Architecture.ABeam.ABeam"; } }
        public override bool PerforatedEntityInShading { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }
        public override string ToolTipMessage
        {
            get
            {
                // Builds the code, an optional "-subcode", a CRLF, and then the floor, top-height
                // and bottom-height texts. Example: code "G1" with sub-code "2" starts the message
                // with "G1-2\r\n". With an empty code the sub-code is ignored and no first line is
                // written at all.
                string message = "";
                // 標記番号表示
                string beamCode = "";
                if (!string.IsNullOrEmpty(BeamNumberCode))
                {
                    beamCode = BeamNumberCode;
                    if (!string.IsNullOrEmpty(BeamNumberSubCode))
                    {
                        string newShort1;
                        newShort1 = "-";
                        beamCode += (newShort1 + BeamNumberSubCode);
                    }
                }
                if (!string.IsNullOrEmpty(beamCode))
                {
                    message = beamCode + "\r\n";
                }
                // This local shadows the field of the same name. It holds the display text looked
                // up through the "Route.BaseFloorName" entry of Application.PropertyInfos, not the
                // raw field value.
                string baseFloorName;
                PropertyInfo newPropertyInfo1;
                string newString1 = "Route.BaseFloorName";
                newPropertyInfo1 = Application.PropertyInfos[newString1];
                baseFloorName = this.GetPropertyText(newPropertyInfo1);
                // The same floor text is also passed as the input to GetBottomHeightText, so the
                // floor lookup must happen before this concatenation.
                message = message + baseFloorName + this.GetTopHeightText() + this.GetBottomHeightText(baseFloorName);
                // GC.KeepAlive keeps this object reachable up to this call. It does not affect the
                // returned message, and the same call recurs before most returns below.
                GC.KeepAlive(this);
                return message;
            }
        }
        /// <summary>[文字列]梁の線の色を取得または設定します。</summary>
        public override short PenColor
        {
            get { return this.penColor; }
            set
            {
                // Assigning the current value does nothing. base.Backup runs only on a real change
                // and always before the field is overwritten. The same pattern recurs in the
                // setters below, with extra conditions in the hatch-related ones.
                if (this.penColor != value)
                {
                    base.Backup();
                    this.penColor = value;
                }
            }
        }
        /// <summary>[文字列]梁の線の太さを取得または設定します。</summary>
        public override short PenWidth
        {
            get { return this.penWidth; }
            set
            {
                if (this.penWidth != value)
                {
                    base.Backup();
                    this.penWidth = value;
                }
            }
        }
        /// <summary>[文字列]梁の線種を取得または設定します。</summary>
        public override short PenPattern
        {
            get { return this.penPattern; }
            set
            {
                if (this.penPattern != value)
                {
                    base.Backup();
                    this.penPattern = value;
                }
            }
        }
        /// <summary>[文字列]梁のハッチングスタイルを取得または設定します。</summary>
        public override short HatchStyle
        {
            get { return this.hatchStyle; }
            set
            {
                if (this.hatchStyle != value)
                {
                    base.Backup();
                    this.hatchStyle = value;
                    // Choosing a style resets the pitch to that style's default, discarding any
                    // custom pitch set earlier through HatchPitch.
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>[文字列]梁のハッチングタイプを取得または設定します。</summary>
        public override short HatchStyleType
        {
            get
            {
                short result;
                // The type is not stored; it is looked up from the current style ID on every read.
                var id = this.hatchStyle;
                result = Application.HatchStyles.GetHatchStyleType(id);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                short newShort1;
                // The requested type is turned into a concrete style ID using the effective pitch,
                // and HatchPitch already applies the default fallback. The comparison below is
                // against that resolved ID, so a type that maps back to the current ID changes
                // nothing and calls no Backup.
                newShort1 = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.hatchStyle != newShort1)
                {
                    base.Backup();
                    this.hatchStyle = newShort1;
                    // The pitch is refreshed from the new style only when the ID is positive and
                    // no explicit pitch of 0.1 or more is stored, so a custom pitch survives a
                    // type change.
                    if (newShort1 > 0 && this.hatchPitch < 0.1f)
                    {
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch(newShort1);
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>[文字列]梁のハッチングピッチを取得または設定します。</summary>
        public override float HatchPitch
        {
            get
            {
                var result = this.hatchPitch;
                // Example: a stored pitch of 0 returns the style's default pitch, whereas a stored
                // 0.5 is returned unchanged.
                if (result < 0.1f)
                {
                    var id = this.hatchStyle;
                    result = Application.HatchStyles.GetHatchPitch(id);
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Values below 0.1 are ignored here, which keeps the unset range reachable only
                // through the field's own state.
                if (this.hatchPitch != value && !(value < 0.1f))
                {
                    base.Backup();
                    this.hatchPitch = value;
                    // After the pitch changes, the style is re-matched to the nearest ID for the
                    // current style type and the new pitch, keeping the pair consistent.
                    this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>[文字列]梁のハッチングの線の太さを取得または設定します。</summary>
        public override short HatchWidth
        {
            get
            {
                var oldShort1 = this.hatchWidth;
                int newShort1;
                if (oldShort1 == 0)
                {
                    newShort1 = 1;
                }
                else
                {
                    newShort1 = oldShort1;
                }
                return (short)newShort1;
            }
            set
            {
                // A zero assignment is dropped without calling Backup, consistent with the getter
                // reporting zero as 1.
                if (this.hatchWidth != value && value != 0)
                {
                    base.Backup();
                    this.hatchWidth = value;
                }
            }
        }
        /// <summary>[文字列]梁を描くフラグを取得または設定します。</summary>
        public override PaintFlags Paint
        {
            get { return this.paint; }
            set
            {
                if (this.paint != value)
                {
                    base.Backup();
                    this.paint = value;
                }
            }
        }
        /// <summary>[文字列]梁の CGColor を取得または設定します。</summary>
        public override uint CGColor
        {
            get { return this.cgColor; }
            set
            {
                if (this.cgColor != value)
                {
                    base.Backup();
                    this.cgColor = value;
                }
            }
        }
        /// <summary>[距離間]梁の基点を取得または設定します。</summary>
        public override Point BasePoint
        {
            get { return this.basePoint; }
            set
            {
                // Equal points return early, so a same-value assignment makes no Backup call.
                if (this.basePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.basePoint = value;
            }
        }
        /// <summary>アーチ梁の中心点を求めます。</summary>
        public Point CenterPointOfUpper
        {
            get
            {
                // For an arc beam the point is shifted by OffsetOfArc along YVector, across the
                // beam. The arc corner formulas below treat this shifted point as the apex of the
                // arc through both end points. Any other shape returns BasePoint unchanged.
                if (this.IsShapeArc())
                {
                    Point yv;
                    yv = YVector * OffsetOfArc;
                    Point newPoint3;
                    newPoint3 = BasePoint + yv;
                    GC.KeepAlive(this);
                    return newPoint3;
                }
                GC.KeepAlive(this);
                return BasePoint;
            }
        }
        /// <summary>アーチ梁の左エンド点を求めます。</summary>
        public Point LeftPointOfUpper
        {
            get
            {
                // The branches are tried in order: arc, offset of back, left cut, left haunch. A
                // beam matching several predicates takes the first. The arc, left-haunch and
                // default branches all give BasePoint minus Vector times Length/2. For example,
                // BasePoint (0,0), Vector (1,0) and Length 6000 give (-3000,0).
                if (this.IsShapeArc())
                {
                    Point newPoint3;
                    newPoint3 = Vector * Length * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeOffsetOfBack())
                {
                    Point newPoint1;
                    // Half of OffsetOfBack is taken off at this end along Normal and added at the
                    // right end, so the two ends differ by the full OffsetOfBack. For example, a
                    // value of 200 places the left end at -100 and the right end at +100 along
                    // Normal relative to BasePoint.
                    newPoint1 = Normal * OffsetOfBack * 0.5;
                    Point newPoint2;
                    newPoint2 = Vector * Length * 0.5;
                    Point newPoint3;
                    newPoint3 = BasePoint - newPoint2 - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint3;
                }
                else if (IsShapeLeftCut())
                {
                    // The end is pulled inward by |tan(CutAngle1)| times BreadthOfBeam/2, which is
                    // where the slanted cut crosses the beam's axis. Example: CutAngle1 30 degrees
                    // and breadth 400 give tan 30 x 200 = 115.5. With Length 6000 the left point
                    // then sits 2884.5 from BasePoint instead of 3000. The absolute value keeps it
                    // inside the full length for either sign of the angle.
                    double sin = System.Math.Tan(Angle.ToRadian(CutAngle1)) * this.BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = Vector * (Length * 0.5 - System.Math.Abs(sin));
                    Point newPoint6;
                    newPoint6 = BasePoint - newPoint5;
                    GC.KeepAlive(this);
                    return newPoint6;
                }
                else if (IsShapeLeftHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Vector * Length * 0.5;
                    Point newPoint2;
                    newPoint2 = BasePoint - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Vector * Length * 0.5;
                Point newPoint2b;
                newPoint2b = BasePoint - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の右エンド点を求めます。</summary>
        public Point RightPointOfUpper
        {
            get
            {
                if (this.IsShapeArc())
                {
                    Point newPoint3;
                    newPoint3 = Vector * Length * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeOffsetOfBack())
                {
                    // Mirror of the left end: the right end gains half of OffsetOfBack along
                    // Normal.
                    Point newPoint1;
                    newPoint1 = Normal * OffsetOfBack * 0.5;
                    Point newPoint2;
                    newPoint2 = Vector * Length * 0.5;
                    Point newPoint3;
                    newPoint3 = BasePoint + newPoint2 + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint3;
                }
                else if (IsShapeRightCut())
                {
                    // Mirror of the left-cut case using CutAngle2, again pulled inward by the
                    // absolute tangent term regardless of the angle's sign.
                    double sin = System.Math.Tan(Angle.ToRadian(CutAngle2)) * this.BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = Vector * (Length * 0.5 - System.Math.Abs(sin));
                    Point newPoint6;
                    newPoint6 = BasePoint + newPoint5;
                    GC.KeepAlive(this);
                    return newPoint6;
                }
                else if (IsShapeRightHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Vector * Length * 0.5;
                    Point newPoint2;
                    newPoint2 = BasePoint + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Vector * Length * 0.5;
                Point newPoint2b;
                newPoint2b = BasePoint + newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の上側エンド点を求めます。</summary>
        public Point TopPointOfUpper
        {
            get
            {
                // For an arc beam the top point is the apex (BasePoint plus YVector times
                // OffsetOfArc) moved a further half breadth across. For example, OffsetOfArc 2000
                // and breadth 400 give 2200 along YVector. Every other branch, including the
                // right-cut and right-haunch tests, yields the same BasePoint plus YVector times
                // BreadthOfBeam/2.
                if (this.IsShapeArc())
                {
                    Point yv;
                    yv = YVector * (OffsetOfArc + BreadthOfBeam * 0.5);
                    Point newPoint3;
                    newPoint3 = BasePoint + yv;
                    GC.KeepAlive(this);
                    return newPoint3;
                }
                else if (IsShapeOffsetOfBack())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeRightCut())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeRightHaunch())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                Point newPoint3b;
                newPoint3b = YVector * BreadthOfBeam * 0.5;
                Point newPoint4b;
                newPoint4b = BasePoint + newPoint3b;
                GC.KeepAlive(this);
                return newPoint4b;
            }
        }
        /// <summary>アーチ梁の下側エンド点を求めます。</summary>
        public Point BottomPointOfUpper
        {
            get
            {
                // Same structure as TopPointOfUpper with the half breadth subtracted. For the arc
                // example above, the bottom point lies at 1800 along YVector, and every non-arc
                // branch gives BasePoint minus half the breadth.
                if (this.IsShapeArc())
                {
                    Point yv;
                    yv = YVector * (OffsetOfArc - BreadthOfBeam * 0.5);
                    Point newPoint3;
                    newPoint3 = BasePoint + yv;
                    GC.KeepAlive(this);
                    return newPoint3;
                }
                else if (IsShapeOffsetOfBack())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeRightCut())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeRightHaunch())
                {
                    Point newPoint3;
                    newPoint3 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint4;
                    newPoint4 = BasePoint - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                Point newPoint3b;
                newPoint3b = YVector * BreadthOfBeam * 0.5;
                Point newPoint4b;
                newPoint4b = BasePoint - newPoint3b;
                GC.KeepAlive(this);
                return newPoint4b;
            }
        }
        /// <summary>アーチ梁の左上角の頂点を求めます。</summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                // ja is the radius R of the circle through both end points and the apex. Take
                // half-chord c = Length/2 and s = OffsetOfArc. Atan2 gives an angle m with tan m =
                // c/s, and sin(pi - 2m) = 2cs/(c^2+s^2), so R = (c^2+s^2)/(2s). Example: Length
                // 8000 and s 2000 give c 4000 and R = 20,000,000/4000 = 5000.
                if (this.IsShapeArc())
                {
                    double ca;
                    ca = Length * 0.5;
                    double mangle;
                    mangle = System.Math.Atan2(ca, OffsetOfArc);
                    double ea;
                    ea = System.Math.PI - mangle * 2.0;
                    double ia;
                    ia = Length * 0.5;
                    double ja;
                    ja = ia / System.Math.Sin(ea);
                    Point newPoint5;
                    newPoint5 = YVector * (ja - OffsetOfArc);
                    Point newPoint6;
                    // newPoint6 is the circle's centre, lying R - s behind BasePoint along
                    // YVector. In the example that is 3000 behind, at (0,-3000).
                    newPoint6 = BasePoint - newPoint5;
                    Point newPoint7;
                    newPoint7 = LeftPointOfUpper - newPoint6;
                    Point newPoint8;
                    // This is the unit radius direction at the left end. Taking Vector and YVector
                    // as perpendicular unit axes, the example gives (-4000,3000)/5000 =
                    // (-0.8,0.6).
                    newPoint8 = newPoint7.UnitVector();
                    // With a negative OffsetOfArc, R is negative too and the centre lies on the
                    // +YVector side. The direction from it points away from +YVector, so flipping
                    // it keeps the top corner on the +YVector side of the end point.
                    if (OffsetOfArc < 0)
                    {
                        newPoint8 = -newPoint8;
                    }
                    Point newPoint1;
                    newPoint1 = newPoint8 * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    // The corner is the end point moved half a breadth along the radius. With
                    // breadth 400 the example gives (-4000,0) + (-160,120) = (-4160,120).
                    newPoint2 = LeftPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    // With a LevelHaunch or LevelDrop style at end 1, the corner uses that end's
                    // own width Breadth1, centred at OffsetOfBreadth1 across the beam. For
                    // example, Breadth1 600 and OffsetOfBreadth1 50 put this corner 350 along
                    // YVector from the end point. This test looks only at HaunchStyle1, not at
                    // IsShapeLeftHaunch.
                    if (this.HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle1 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth1 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        double multiplyScalar1;
                        multiplyScalar1 = OffsetOfBreadth1 + maxValue;
                        Point result;
                        result = YVector1 * multiplyScalar1;
                        newPoint3 = result;
                        Point newPoint4;
                        newPoint4 = LeftPointOfUpper + newPoint3;
                        GC.KeepAlive(this);
                        return newPoint4;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeLeftCut())
                {
                    double sin;
                    // Unlike LeftPointOfUpper, the signed tangent is used here. With CutAngle1 30
                    // degrees, breadth 400 and Length 6000, the top corner steps back 115.5 from
                    // the axis point at -2884.5. It lands on the full-length end at -3000, +200
                    // across.
                    sin = System.Math.Tan(Angle.ToRadian(CutAngle1)) * BreadthOfBeam * 0.5;
                    Point newPoint3;
                    newPoint3 = Vector * sin;
                    Point newPoint4;
                    newPoint4 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = LeftPointOfUpper + newPoint4 - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint5;
                }
                else if (IsShapeLeftHaunch())
                {
                    // Same level-haunch rule as in the offset-of-back branch, reached only when
                    // the beam is not offset-of-back and not left-cut.
                    if (this.HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle1 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth1 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        double multiplyScalar1;
                        multiplyScalar1 = OffsetOfBreadth1 + maxValue;
                        Point result;
                        result = YVector1 * multiplyScalar1;
                        newPoint3 = result;
                        Point newPoint4;
                        newPoint4 = LeftPointOfUpper + newPoint3;
                        GC.KeepAlive(this);
                        return newPoint4;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = YVector * BreadthOfBeam * 0.5;
                Point newPoint2b;
                newPoint2b = LeftPointOfUpper + newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の左下角の頂点を求めます。</summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                // Repeats the radius and centre computation of LeftTopPointOfUpper and steps the
                // same distance the other way. The example gives (-4000,0) - (-160,120) =
                // (-3840,-120), which lies on the inner side of the arc.
                if (this.IsShapeArc())
                {
                    double ca;
                    ca = Length * 0.5;
                    double mangle;
                    mangle = System.Math.Atan2(ca, OffsetOfArc);
                    double ea;
                    ea = System.Math.PI - mangle * 2.0;
                    double ia;
                    ia = Length * 0.5;
                    double ja;
                    ja = ia / System.Math.Sin(ea);
                    Point newPoint5;
                    newPoint5 = YVector * (ja - OffsetOfArc);
                    Point newPoint6;
                    newPoint6 = BasePoint - newPoint5;
                    Point newPoint7;
                    newPoint7 = LeftPointOfUpper - newPoint6;
                    Point newPoint8;
                    newPoint8 = newPoint7.UnitVector();
                    if (OffsetOfArc < 0)
                    {
                        newPoint8 = -newPoint8;
                    }
                    Point newPoint1;
                    newPoint1 = newPoint8 * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    // The bottom edge at end 1 lies OffsetOfBreadth1 - Breadth1/2 across. With
                    // Breadth1 600 and offset 50 that is -250, so the two corners span 600 around
                    // a centre shifted by 50.
                    if (this.HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle1 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth1 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        Point newPoint4;
                        newPoint4 = YVector1 * (maxValue - OffsetOfBreadth1);
                        newPoint3 = newPoint4;
                        Point newPoint5;
                        newPoint5 = LeftPointOfUpper - newPoint3;
                        GC.KeepAlive(this);
                        return newPoint5;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeLeftCut())
                {
                    // The sign of CutAngle1 decides which corner reaches the full-length end. A
                    // positive angle moves this bottom corner inward to -2769 in the 30-degree
                    // example, while a negative angle moves it out to -Length/2 and pulls the top
                    // corner in instead.
                    double sin;
                    sin = System.Math.Tan(Angle.ToRadian(CutAngle1)) * this.BreadthOfBeam * 0.5;
                    Point newPoint3;
                    newPoint3 = Vector * sin;
                    Point newPoint4;
                    newPoint4 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = LeftPointOfUpper - newPoint4 + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint5;
                }
                else if (IsShapeLeftHaunch())
                {
                    if (this.HaunchStyle1 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle1 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth1 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        Point newPoint4;
                        newPoint4 = YVector1 * (maxValue - OffsetOfBreadth1);
                        newPoint3 = newPoint4;
                        Point newPoint5;
                        newPoint5 = LeftPointOfUpper - newPoint3;
                        GC.KeepAlive(this);
                        return newPoint5;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = YVector * BreadthOfBeam * 0.5;
                Point newPoint2b;
                newPoint2b = LeftPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の右上角の頂点を求めます。</summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                // Mirror of the left-top arc corner: same radius and centre, with the radius
                // direction taken at the right end. The example direction from (0,-3000) to
                // (4000,0) is (0.8,0.6), giving (4160,120).
                if (this.IsShapeArc())
                {
                    double dc;
                    dc = Length * 0.5;
                    double mangle;
                    mangle = System.Math.Atan2(dc, OffsetOfArc);
                    double ed;
                    ed = System.Math.PI - mangle * 2.0;
                    double cc;
                    cc = Length * 0.5;
                    double db;
                    db = cc / System.Math.Sin(ed);
                    Point newPoint5;
                    newPoint5 = YVector * (db - OffsetOfArc);
                    Point newPoint6;
                    newPoint6 = BasePoint - newPoint5;
                    Point newPoint7;
                    newPoint7 = RightPointOfUpper - newPoint6;
                    Point newPoint8;
                    newPoint8 = newPoint7.UnitVector();
                    if (OffsetOfArc < 0)
                    {
                        newPoint8 = -newPoint8;
                    }
                    Point newPoint1;
                    newPoint1 = newPoint8 * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    // Uses end 2's HaunchStyle2, Breadth2 and OffsetOfBreadth2 in place of the
                    // end-1 values, and again ignores IsShapeRightHaunch.
                    if (this.HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle2 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth2 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        double multiplyScalar1;
                        multiplyScalar1 = OffsetOfBreadth2 + maxValue;
                        Point result;
                        result = YVector1 * multiplyScalar1;
                        newPoint3 = result;
                        Point newPoint4;
                        newPoint4 = RightPointOfUpper + newPoint3;
                        GC.KeepAlive(this);
                        return newPoint4;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeRightCut())
                {
                    double sin;
                    // RightPointOfUpper is already pulled in by the absolute tangent term.
                    // Subtracting Vector times the signed tangent moves the top corner further
                    // inward for a positive CutAngle2. For example, 30 degrees and breadth 400
                    // give 2884.5 - 115.5 = 2769 along Vector.
                    sin = System.Math.Tan(Angle.ToRadian(CutAngle2)) * this.BreadthOfBeam * 0.5;
                    Point newPoint3;
                    newPoint3 = Vector * sin;
                    Point newPoint4;
                    newPoint4 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = RightPointOfUpper + newPoint4 - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint5;
                }
                else if (IsShapeRightHaunch())
                {
                    if (this.HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle2 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth2 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        double multiplyScalar1;
                        multiplyScalar1 = OffsetOfBreadth2 + maxValue;
                        Point result;
                        result = YVector1 * multiplyScalar1;
                        newPoint3 = result;
                        Point newPoint4;
                        newPoint4 = RightPointOfUpper + newPoint3;
                        GC.KeepAlive(this);
                        return newPoint4;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper + newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = YVector * BreadthOfBeam * 0.5;
                Point newPoint2b;
                newPoint2b = RightPointOfUpper + newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の右下角の頂点を求めます。</summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                // Same radius and centre as the right-top arc corner, stepped the other way along
                // the radius. The example gives (4000,0) - (160,120) = (3840,-120).
                if (this.IsShapeArc())
                {
                    double dc;
                    dc = Length * 0.5;
                    double mangle;
                    mangle = System.Math.Atan2(dc, OffsetOfArc);
                    double ed;
                    ed = System.Math.PI - mangle * 2.0;
                    double cc;
                    cc = Length * 0.5;
                    double db;
                    db = cc / System.Math.Sin(ed);
                    Point newPoint5;
                    newPoint5 = YVector * (db - OffsetOfArc);
                    Point newPoint6;
                    newPoint6 = BasePoint - newPoint5;
                    Point newPoint7;
                    newPoint7 = RightPointOfUpper - newPoint6;
                    Point newPoint8;
                    newPoint8 = newPoint7.UnitVector();
                    if (OffsetOfArc < 0)
                    {
                        newPoint8 = -newPoint8;
                    }
                    Point newPoint1;
                    newPoint1 = newPoint8 * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    // The bottom edge at end 2 lies OffsetOfBreadth2 - Breadth2/2 across, so the
                    // end width equals Breadth2.
                    if (this.HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle2 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth2 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        Point newPoint4;
                        newPoint4 = YVector1 * (maxValue - OffsetOfBreadth2);
                        newPoint3 = newPoint4;
                        Point newPoint5;
                        newPoint5 = RightPointOfUpper - newPoint3;
                        GC.KeepAlive(this);
                        return newPoint5;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeRightCut())
                {
                    double sin;
                    // For a positive CutAngle2 this bottom corner reaches the full-length end. For
                    // example, 30 degrees and breadth 400 put it at 3000 along Vector and -200
                    // along YVector.
                    sin = System.Math.Tan(Angle.ToRadian(CutAngle2)) * this.BreadthOfBeam * 0.5;
                    Point newPoint3;
                    newPoint3 = Vector * sin;
                    Point newPoint4;
                    newPoint4 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint5;
                    newPoint5 = RightPointOfUpper - newPoint4 + newPoint3;
                    GC.KeepAlive(this);
                    return newPoint5;
                }
                else if (IsShapeRightHaunch())
                {
                    if (this.HaunchStyle2 == ABeam.HaunchStyle.LevelHaunch || this.HaunchStyle2 == ABeam.HaunchStyle.LevelDrop)
                    {
                        Point newPoint3;
                        double maxValue;
                        maxValue = Breadth2 * 0.5;
                        Point YVector1;
                        YVector1 = YVector;
                        Point newPoint4;
                        newPoint4 = YVector1 * (maxValue - OffsetOfBreadth2);
                        newPoint3 = newPoint4;
                        Point newPoint5;
                        newPoint5 = RightPointOfUpper - newPoint3;
                        GC.KeepAlive(this);
                        return newPoint5;
                    }
                    Point newPoint1;
                    newPoint1 = YVector * BreadthOfBeam * 0.5;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = YVector * BreadthOfBeam * 0.5;
                Point newPoint2b;
                newPoint2b = RightPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の上側段差中心点を求めます。</summary>
        public Point CenterPointOfLower
        {
            get
            {
                // The depth is always BackOfBeamWithOffsetOfBack, whatever the shape, while the
                // end points below choose between several depth values per shape.
                Point newPoint1;
                newPoint1 = Normal * BackOfBeamWithOffsetOfBack;
                Point newPoint2;
                newPoint2 = CenterPointOfUpper - newPoint1;
                GC.KeepAlive(this);
                return newPoint2;
            }
        }
        /// <summary>アーチ梁の上側段差左エンド点を求めます。</summary>
        public Point LeftPointOfLower
        {
            get
            {
                // The order matters. An offset-of-back beam with a left haunch takes the nested
                // Back1WithOffsetOfBack branch. A left haunch without offset of back passes the
                // cut test and uses Back1. Arc, left-cut and default beams drop by BackOfBeam, so
                // a depth of 700 puts the lower left point 700 against Normal from the upper one.
                if (this.IsShapeArc())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    if (IsShapeLeftHaunch())
                    {
                        Point newPoint1;
                        newPoint1 = Normal * Back1WithOffsetOfBack;
                        Point newPoint2;
                        newPoint2 = LeftPointOfUpper - newPoint1;
                        GC.KeepAlive(this);
                        return newPoint2;
                    }
                    Point newPoint3;
                    newPoint3 = Normal * BackOfBeamWithOffsetOfBack;
                    Point newPoint4;
                    newPoint4 = LeftPointOfUpper - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeLeftCut())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeLeftHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Normal * Back1;
                    Point newPoint2;
                    newPoint2 = LeftPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Normal * BackOfBeam;
                Point newPoint2b;
                newPoint2b = LeftPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の上側段差右エンド点を求めます。</summary>
        public Point RightPointOfLower
        {
            get
            {
                // Mirror of LeftPointOfLower, using Back2 and Back2WithOffsetOfBack for a right
                // haunch and the right-cut test in place of the left-cut one.
                if (this.IsShapeArc())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    if (IsShapeRightHaunch())
                    {
                        Point newPoint1;
                        newPoint1 = Normal * Back2WithOffsetOfBack;
                        Point newPoint2;
                        newPoint2 = RightPointOfUpper - newPoint1;
                        GC.KeepAlive(this);
                        return newPoint2;
                    }
                    Point newPoint3;
                    newPoint3 = Normal * BackOfBeamWithOffsetOfBack;
                    Point newPoint4;
                    newPoint4 = RightPointOfUpper - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeRightCut())
                {
                    // A right-cut beam drops by the plain BackOfBeam, the same depth as the arc
                    // and default cases.
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeRightHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Normal * Back2;
                    Point newPoint2;
                    newPoint2 = RightPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Normal * BackOfBeam;
                Point newPoint2b;
                newPoint2b = RightPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の上側段差上側エンド点を求めます。</summary>
        public Point TopPointOfLower
        {
            get
            {
                // Like CenterPointOfLower, this uses the offset-of-back depth for every shape,
                // applied to TopPointOfUpper.
                Point newPoint1;
                newPoint1 = Normal * BackOfBeamWithOffsetOfBack;
                Point newPoint2;
                newPoint2 = TopPointOfUpper - newPoint1;
                GC.KeepAlive(this);
                return newPoint2;
            }
        }
        /// <summary>アーチ梁の上側段差下側エンド点を求めます。</summary>
        public Point BottomPointOfLower
        {
            get
            {
                // Same as TopPointOfLower but from BottomPointOfUpper, so the top and bottom lower
                // points are the same depth below their upper counterparts.
                Point newPoint1;
                newPoint1 = Normal * BackOfBeamWithOffsetOfBack;
                Point newPoint2;
                newPoint2 = BottomPointOfUpper - newPoint1;
                GC.KeepAlive(this);
                return newPoint2;
            }
        }
        /// <summary>アーチ梁の上側段差左上角の頂点を求めます。</summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                // Applies the same depth selection as LeftPointOfLower to the upper left-top
                // corner, so this lower corner is offset along Normal by the same amount as the
                // lower left end point.
                if (this.IsShapeArc())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftTopPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    if (IsShapeLeftHaunch())
                    {
                        Point newPoint1;
                        newPoint1 = Normal * Back1WithOffsetOfBack;
                        Point newPoint2;
                        newPoint2 = LeftTopPointOfUpper - newPoint1;
                        GC.KeepAlive(this);
                        return newPoint2;
                    }
                    Point newPoint3;
                    newPoint3 = Normal * BackOfBeamWithOffsetOfBack;
                    Point newPoint4;
                    newPoint4 = LeftTopPointOfUpper - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeLeftCut())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftTopPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeLeftHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Normal * Back1;
                    Point newPoint2;
                    newPoint2 = LeftTopPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Normal * BackOfBeam;
                Point newPoint2b;
                newPoint2b = LeftTopPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
        /// <summary>アーチ梁の上側段差左下角の頂点を求めます。</summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                // Same depth selection again, applied to LeftBottomPointOfUpper. The three lower
                // left points share one branch order. Changing the order in one of them alone
                // would give them different depths for the same beam.
                if (this.IsShapeArc())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftBottomPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeOffsetOfBack())
                {
                    if (IsShapeLeftHaunch())
                    {
                        Point newPoint1;
                        newPoint1 = Normal * Back1WithOffsetOfBack;
                        Point newPoint2;
                        newPoint2 = LeftBottomPointOfUpper - newPoint1;
                        GC.KeepAlive(this);
                        return newPoint2;
                    }
                    Point newPoint3;
                    newPoint3 = Normal * BackOfBeamWithOffsetOfBack;
                    Point newPoint4;
                    newPoint4 = LeftBottomPointOfUpper - newPoint3;
                    GC.KeepAlive(this);
                    return newPoint4;
                }
                else if (IsShapeLeftCut())
                {
                    Point newPoint1;
                    newPoint1 = Normal * BackOfBeam;
                    Point newPoint2;
                    newPoint2 = LeftBottomPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                else if (IsShapeLeftHaunch())
                {
                    Point newPoint1;
                    newPoint1 = Normal * Back1;
                    Point newPoint2;
                    newPoint2 = LeftBottomPointOfUpper - newPoint1;
                    GC.KeepAlive(this);
                    return newPoint2;
                }
                Point newPoint1b;
                newPoint1b = Normal * BackOfBeam;
                Point newPoint2b;
                newPoint2b = LeftBottomPointOfUpper - newPoint1b;
                GC.KeepAlive(this);
                return newPoint2b;
            }
        }
    }
}
