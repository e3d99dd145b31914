/*
 * Wraps a CylinderLeanPrimitive as an editable entity and exposes its parts as properties: the
 * lower circle, upper radius, depth, X/Y offsets of the upper circle and the two straight lengths.
 * Setters compare the new value, call Backup, then write the primitive. Depth and offset setters
 * save BasePoint and restore it afterwards, so the point chosen by ArrangeBaseID stays fixed.
 * Interactive edits use shared point names: CreateTrackers and CreateSearchPoints publish them,
 * and GetParameter, MeasureMove, ModifyOnAxis and ModifyRadiusOfCircle recognise them. Stretch
 * runs edge-point selection, then stretch-type classification, then the per-side stretch methods.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Int32Collection = ValleLia.Tools.Int32Collection;
using CylinderLeanPrimitive = ValleLia.Primitives.CylinderLean;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {
/// <summary>
/// 傾斜円柱のエンティティ
/// </summary>
[Serializable]
public class CylinderLean : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure,
									ICreatePrimitiveList, IModifyOnAxis, IModifyRadiusOfCircle,
									IModifyOnPlane, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType,
									IStretch, IBeamPenetrationAreaTarget, IBeamNumber, IRouteInfomation {
	//***************
	//**** フィールドの定義
	//***************

	// 傾斜円柱形状
	private CylinderLeanPrimitive primitive;
	// 配置する位置の基準 0:下面の円中心 1:上面の円中心      2:下面の円中心-上面の円中心
	private int arrangeBaseID;		// 配置する位置の基準
	// 梁符号
	private string beamNumberCode;		// 梁符号
	/// <summary>
	/// Stored apart from beamNumberCode. ToolTipIfcName shows it only after a non-empty code,
	/// joined with a hyphen. Copy, Read and Write carry both strings together.
	/// </summary>
	private string beamNumberSubCode;	// 梁枝番

	/// <summary>
	/// Every instance starts with its own primitive. Clone relies on this: it builds an empty
	/// entity, and Copy then fills that primitive through primitive.Copy instead of replacing the
	/// reference.
	/// </summary>
	public CylinderLean() {
		primitive = new CylinderLeanPrimitive();
	}

	/// <summary>
	/// マウスカーソルを近づけた時に表示する注釈文を取得する
	/// </summary>
	public override string ToolTipIfcName {
		// Returns the base tooltip unchanged unless EnableBeamNumber holds. The sub code is
		// appended only after a non-empty code. Code "G1" with sub "2" adds a newline and "G1-2";
		// code "G1" with an empty sub adds "G1"; an empty code adds nothing even when a sub code
		// is set.
		get {
			string b;
			string ifcToolTipName = base.ToolTipIfcName;
			if (!this.EnableBeamNumber) {
				return ifcToolTipName;
			}
			b = "";
			if (!string.IsNullOrEmpty(this.BeamNumberCode)) {
				b = this.BeamNumberCode;
				if (!string.IsNullOrEmpty(this.BeamNumberSubCode)) {
					string h = "-";
					b = b + h + this.BeamNumberSubCode;
				}
			}

			if (!string.IsNullOrEmpty(b)) {
				ifcToolTipName = ifcToolTipName + "\n" + b;
			}

			GC.KeepAlive(this);
			return ifcToolTipName;
		}
	}

	/// <summary>
	/// 配置のX方向ベクトルを取得・設定する
	/// </summary>
	public Math.Point Vector {
		// Vector and Normal are both stored on the lower circle of the primitive. YVector is
		// derived from them, and the offset math in the stretch and radius methods uses the lower
		// circle's Vector and YVector.
		get {
			return this.primitive.ShapeOfLower.Vector;
		}
		// Same pattern as most setters here: an equal value returns before Backup, so a no-op
		// assignment makes no Backup call; otherwise Backup runs before the write.
		set {
			if (this.Vector == value) {
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			this.primitive.ShapeOfLower.Vector = value;
		}
	}

	/// <summary>
	/// 配置のX方向ベクトルに垂直となるベクトルを取得する
	/// </summary>
	public Math.Point YVector {
		// Cross product of Normal with Vector, computed on every read rather than stored, so it
		// follows the current Normal and Vector. The order Normal × Vector fixes which side it
		// points to.
		get {
			Math.Point vector = this.Vector;
			Math.Point ret = Math.Point.Cross(this.Normal, vector);
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 法線ベクトルを取得・設定する
	/// </summary>
	public Math.Point Normal {
		get {
			return this.primitive.ShapeOfLower.Normal;
		}
		// Compared by equality, then Backup, then written to the lower circle, the same order the
		// Vector setter uses.
		set {
			if (this.Normal == value) {
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			this.primitive.ShapeOfLower.Normal = value;
		}
	}
	
	/// <summary>
	/// 基準となる床レベルを描画するかどうかを決める属性値を取得する
	/// </summary>
	public override bool UsedBaseFloor {
		// Base-floor drawing follows IsModel. The floor name itself is kept in baseFloor, which
		// Read and Write handle under the BaseFloorName key.
		get {
			return this.IsModel;
		}
	}

	/// <summary>
	/// 図形の色を取得・設定する
	/// </summary>
	public override short PenColor {
		get {
			return this.primitive.PenColor;
		}
		// Pen attributes live on the primitive itself, which is the object CreateDrawEntity draws
		// from, so there is no separate copy here to keep in step.
		set {
			if (this.PenColor != value) {
				this.Backup();
				this.primitive.PenColor = value;
			}
		}
	}
	
	/// <summary>
	/// 図形の太さを取得・設定する
	/// </summary>
	public override short PenWidth {
		get {
			return this.primitive.PenWidth;
		}
		set {
			if (this.PenWidth != value) {
				this.Backup();
				this.primitive.PenWidth = value;
			}
		}
	}
	
	/// <summary>
	/// 図形の線種を取得・設定する
	/// </summary>
	public override short PenPattern {
		get {
			return this.primitive.PenPattern;
		}
		set {
			if (this.PenPattern != value) {
				this.Backup();
				this.primitive.PenPattern = value;
			}
		}
	}
	
	/// <summary>
	/// ハッチングの種類IDを取得・設定する
	/// </summary>
	public override short HatchStyle {
		get {
			return this.primitive.HatchStyle;
		}
		// Changing the style ID also resets the pitch to that style's default from
		// Application.HatchStyles, so any custom pitch is replaced whenever the style changes.
		set {
			if (this.primitive.HatchStyle == value) {
				return;
			}
			
			this.Backup();
			this.primitive.HatchStyle = value;
			this.primitive.HatchPitch = 
				Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
			
			GC.KeepAlive(this);
			return;
		}
	}
	
	/// <summary>
	/// ハッチングの種類番号を取得・設定する
	/// </summary>
	public override short HatchStyleType {
		// Only a style ID is stored. The type number is derived from it through
		// Application.HatchStyles on each read.
		get {
			short ret = 
				Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
			GC.KeepAlive(this);
			return ret;
		}
		// Maps the requested type plus the effective pitch (the HatchPitch getter, including its
		// fallback) to the nearest style ID. The pitch is replaced by the style default only when
		// the chosen ID is above 0 and the stored pitch is below 0.1; otherwise the stored pitch
		// is kept.
		set {
			short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);
			if (this.primitive.HatchStyle == id) {
				return;
			}

			this.Backup();
			this.primitive.HatchStyle = id;
			CylinderLeanPrimitive p = this.primitive;
			if (p.HatchStyle > 0 && p.HatchPitch < 0.1) {
				p.HatchPitch = 
					Application.HatchStyles.GetHatchPitch(p.HatchStyle);
			}

			GC.KeepAlive(this);
			return;
		}
	}
	
	/// <summary>
	///  ハッチングのピッチを取得・設定する
	/// </summary>
	public override float HatchPitch {
		// A stored pitch below 0.1 counts as unset, and the getter returns the current style's
		// default without writing it back. For example, a stored 0 with a style whose default is
		// 2.5 reads as 2.5 while the primitive keeps 0.
		get {
			float ret = this.primitive.HatchPitch;
			CylinderLeanPrimitive p = this.primitive;
			if (p.HatchPitch < 0.1) {
				short id = p.HatchStyle;
				ret = Application.HatchStyles.GetHatchPitch(id);
			}

			GC.KeepAlive(this);
			return ret;
		}
		// Equal values and values below 0.1 are ignored, so this setter never stores an unset
		// pitch. After the pitch is stored, the style ID is recomputed from the type number and
		// the new pitch, which keeps the style and pitch paired according to HatchStyles.
		set {
			if (((double)this.primitive.HatchPitch) == ((double)value)) {
				return;
			}
			if (value < 0.1) {
				return;
			}

			this.Backup();
			this.primitive.HatchPitch = value;
			this.primitive.HatchStyle = 
				Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

			GC.KeepAlive(this);
			return;
		}
	}
	
	/// <summary>
	///  ハッチングの細かさを取得・設定する
	/// </summary>
	public override short HatchWidth {
		// Zero reads as 1 and is refused on write, so callers never see a width of 0 through this
		// property.
		get {
			short ret = this.primitive.HatchWidth;
			if (ret == 0) {
				ret = 1;
			}

			return ret;
		}
		set {
			if (this.primitive.HatchWidth == value || value == 0) {
				return;
			}
			this.Backup();
			this.primitive.HatchWidth = value;
		}
	}
	
	/// <summary>
	///  ペイント属性を取得・設定する
	/// </summary>
	public override PaintFlags Paint {
		get {
			PaintFlags ret = this.primitive.Paint;
			GC.KeepAlive(this);
			return ret;
		}
		set {
			if (this.primitive.Paint == value) {
				GC.KeepAlive(this);
				return;
			}
			
			this.Backup();
			this.primitive.Paint = value;
			GC.KeepAlive(this);
			return;
		}
	}
	
	/// <summary>
	/// CG色を取得・設定する
	/// </summary>
	public override uint CGColor {
		get {
			return this.primitive.CGColor;
		}
		set {
			if (this.primitive.CGColor == value) {
				return;
			}
			this.Backup();
			this.primitive.CGColor = value;
		}
	}

	/// <summary>
	/// 上面の部分を非表示にするかどうかの属性値を取得・設定する
	/// </summary>
	public bool HideShapeOfUpper {
		get {
			return this.primitive.HideShapeOfUpper;
		}
		set {
			if (this.HideShapeOfUpper == value) {
				return;
			}
			this.Backup();
			this.primitive.HideShapeOfUpper = value;
		}
	}

	/// <summary>
	/// 下面の部分を非表示にするかどうかの属性値を取得・設定する
	/// </summary>
	public bool HideShapeOfLower {
		get {
			return this.primitive.HideShapeOfLower;
		}
		set {
			if (this.HideShapeOfLower == value) {
				return;
			}
			this.Backup();
			this.primitive.HideShapeOfLower = value;
		}
	}

	/// <summary>
	/// 直部の稜線を非表示にするかどうかの属性値を取得・設定する
	/// </summary>
	public bool HideStraightPartRidgeLine {
		// The getter reads only the lower straight part's edge-line flag. The setter writes the
		// lower and upper flags together, so after any set through this property both agree and
		// the lower flag stands for both.
		get {
			return this.primitive.HideEdgeLineOfPassLower;
		}
		set {
			if (this.HideStraightPartRidgeLine == value) {
				return;
			}
			this.Backup();
			this.primitive.HideEdgeLineOfPassLower = value;
			this.primitive.HideEdgeLineOfPassUpper = value;
		}
	}

	/// <summary>
	/// 梁の貫通開口部の操作対象かどうかを決める属性値を取得する
	/// </summary>
	public virtual bool IsBeamPenetrationAreaTarget {
		// IsBeamPenetrationAreaTarget and EnableBeamNumber both reduce to IsIfcBeam, while
		// IsBeamAndPillar also accepts IFC columns. All three are virtual, so derived classes can
		// change them separately.
		get {
			return this.IsIfcBeam();
		}
	}

	/// <summary>
	/// 梁・柱タイプであるかどうかを決める属性値を取得する
	/// </summary>
	public virtual bool IsBeamAndPillar {
		get {
			return (this.IsIfcBeam() || this.IsIfcColumn());
		}
	}

	/// <summary>
	/// 梁符号プロパティ有効かどうかを決める属性値を取得する
	/// </summary>
	public virtual bool EnableBeamNumber {
		get {
			return this.IsIfcBeam();
		}
	}

	/// <summary>
	/// 梁符号の符号部を取得・設定する
	/// </summary>
	public virtual string BeamNumberCode {
		get {
			return this.beamNumberCode;
		}

		// Null and empty count as the same value, so switching between them makes no Backup call
		// and leaves the field as it is. Any other difference, including empty to text, is stored
		// after Backup.
		set {
			if (string.IsNullOrEmpty(this.beamNumberCode) && string.IsNullOrEmpty(value)) {
				GC.KeepAlive(this);
				return;
			}
			if (this.beamNumberCode == value) {
				GC.KeepAlive(this);
				return;
			}

			this.Backup();
			this.beamNumberCode = value;
		}
	}

	/// <summary>
	/// 梁符号の枝番部を取得・設定する
	/// </summary>
	public virtual string BeamNumberSubCode {
		get {
			return this.beamNumberSubCode;
		}

		set {
			if (string.IsNullOrEmpty(this.beamNumberSubCode) && string.IsNullOrEmpty(value)) {
				GC.KeepAlive(this);
				return;
			}
			if (this.beamNumberSubCode == value) {
				GC.KeepAlive(this);
				return;
			}

			this.Backup();
			this.beamNumberSubCode = value;
		}
	}

	/// <summary>
	/// 上面の円の直径を取得・設定する
	/// </summary>
	public double DiameterOfUpper {
		// Diameters are not stored. Both diameter properties return twice the radius held by the
		// primitive.
		get {
			return this.primitive.RadiusOfUpper * 2;
		}
		// The input is rounded with Calc.RoundEntity before the equality check, so a value that
		// rounds to the current diameter is a no-op. The stored radius is half the rounded
		// diameter: setting 100 stores 50 as RadiusOfUpper.
		set {
			value = Calc.RoundEntity(value);
			if (this.DiameterOfUpper == value) {
				return;
			}
			this.Backup();
			this.primitive.RadiusOfUpper = value * 0.5;
		}
	}
	
	/// <summary>
	/// 上面の円の半径を取得・設定する
	/// </summary>
	public double RadiusOfUpper {
		get {
			return this.primitive.RadiusOfUpper;
		}
		// Writes the same primitive field as DiameterOfUpper, so the two properties are two views
		// of one value. Rounding is again applied before the comparison.
		set {
			value = Calc.RoundEntity(value);
			if (this.RadiusOfUpper == value) {
				return;
			}
			this.Backup();
			this.primitive.RadiusOfUpper = value;
		}
	}
	
	/// <summary>
	/// 下面の円の直径を取得・設定する
	/// </summary>
	public double DiameterOfLower {
		get {
			return this.primitive.ShapeOfLower.Radius * 2;
		}
		// The lower radius lives on ShapeOfLower, not on a separate primitive field as the upper
		// radius does. This is why every lower-radius path in this class goes through
		// ShapeOfLower.Radius.
		set {
			value = Calc.RoundEntity(value);
			if (this.DiameterOfLower == value) {
				return;
			}
			this.Backup();
			this.primitive.ShapeOfLower.Radius = value * 0.5;
		}
	}
	
	/// <summary>
	/// 下面の円の半径を取得・設定する
	/// </summary>
	public double RadiusOfLower {
		get {
			return this.primitive.ShapeOfLower.Radius;
		}
		set {
			value = Calc.RoundEntity(value);
			if (this.RadiusOfLower == value) {
				return;
			}
			this.Backup();
			this.primitive.ShapeOfLower.Radius = value;
		}
	}

	/// <summary>
	/// 高さを取得・設定する
	/// </summary>
	public double Depth {
		get {
			return this.primitive.Depth;
		}
		// BasePoint is captured before the depth changes and assigned again afterwards. That call
		// repositions the lower circle so the point selected by ArrangeBaseID returns to where it
		// was; with ArrangeBaseID 1, for example, the upper center is the one restored.
		set {
			value = Calc.RoundEntity(value);
			if (this.Depth == value) {
				return;
			}
			this.Backup();
			Math.Point position = this.BasePoint;
			this.primitive.Depth = value;
			this.BasePoint = position;
		}
	}
	
	/// <summary>
	/// 上部側の直部長さを取得・設定する
	/// </summary>
	public double StraightOfUpper {
		get {
			return this.primitive.StraightOfUpper;
		}
		// Unlike Depth and the offsets, the straight lengths are written without restoring
		// BasePoint. CheckParameters reports negative values and a sum larger than Depth, but this
		// setter accepts them.
		set {
			value = Calc.RoundEntity(value);
			if (this.StraightOfUpper == value) {
				return;
			}
			this.Backup();
			this.primitive.StraightOfUpper = value;
		}
	}

	/// <summary>
	/// 下部側の直部長さを取得・設定する
	/// </summary>
	public double StraightOfLower {
		get {
			return this.primitive.StraightOfLower;
		}
		set {
			value = Calc.RoundEntity(value);
			if (this.StraightOfLower == value) {
				return;
			}
			this.Backup();
			this.primitive.StraightOfLower = value;
		}
	}

	/// <summary>
	/// X方向ベクトルのオフセット値を取得・設定する
	/// </summary>
	public double OffsetOfXVector {
		get {
			return this.primitive.OffsetOfXVector;
		}
		// Same save-and-restore of BasePoint as Depth. With ArrangeBaseID 0 the lower center is
		// the restored point; with 1 or 2 the lower circle is shifted so the upper center or the
		// midpoint goes back to its previous position.
		set {
			value = Calc.RoundEntity(value);
			if (this.OffsetOfXVector == value) {
				return;
			}
			this.Backup();
			Math.Point position = this.BasePoint;
			this.primitive.OffsetOfXVector = value;
			this.BasePoint = position;
		}
	}
	
	/// <summary>
	/// X方向ベクトルに垂直なベクトルのオフセット値を取得・設定する
	/// </summary>
	public double OffsetOfYVector {
		get {
			return this.primitive.OffsetOfYVector;
		}
		set {
			value = Calc.RoundEntity(value);
			if (this.OffsetOfYVector == value) {
				return;
			}
			this.Backup();
			Math.Point position = this.BasePoint;
			this.primitive.OffsetOfYVector = value;
			this.BasePoint = position;
		}
	}

	/// <summary>
	/// 配置基準番号を取得・設定する
	/// </summary>
	public int ArrangeBaseID {
		get {
			return this.arrangeBaseID;
		}
		// Only the ID changes and no geometry moves, so BasePoint simply reads a different point
		// afterwards. IDs outside 0 to 2 are stored as given.
		set {
			if (this.arrangeBaseID == value) {
				return;
			}
			this.Backup();
			this.arrangeBaseID = value;
		}
	}

	/// <summary>
	/// 傾斜円柱の傾き角度を取得する
	/// </summary>
	public double LeanAngle {
		// Angle in degrees between the upper circle's horizontal offset and the depth: atan(Depth
		// / sqrt(X² + Y²)). With offsets X = 3 and Y = 4 and depth 5, the horizontal length is 5
		// and the result is 45. With both offsets zero and a positive depth, the division gives
		// positive infinity and Atan returns π/2, so the result is 90.
		get {
			CylinderLeanPrimitive p = this.primitive;
			double angle;
			double horizontalLength;
			double verticalLength;

			double y = p.OffsetOfYVector;
			double x = p.OffsetOfXVector;
			horizontalLength = System.Math.Sqrt(x * x + y * y);
			verticalLength = this.Depth;
			angle = System.Math.Atan(verticalLength / horizontalLength);
			angle = Angle.ToDegree(angle);
		
			GC.KeepAlive(this);
			return angle;
		}
	}

	/// <summary>
	/// 基準位置を取得・設定する
	/// </summary>
	public override Math.Point BasePoint {
		// ArrangeBaseID selects the reference point: 0 is the lower center, 1 the upper center and
		// 2 the midpoint of the two. Any other ID falls back to the lower center, like 0.
		get {
			int n = this.ArrangeBaseID;

			switch(n) {
			case 0:
				return this.CenterPointOfLower;
			case 1:
				return this.CenterPointOfUpper;
			case 2:
				Math.Point centerOfUpper = this.CenterPointOfUpper;
				Math.Point center = (this.CenterPointOfLower + centerOfUpper) / 2;
				GC.KeepAlive(this);
				return center;
			}
			GC.KeepAlive(this);
			return this.CenterPointOfLower;
		}
		// The primitive is positioned only through ShapeOfLower.Center, so each case turns the
		// requested base into a lower-center position. An ID outside 0 to 2 matches no case and
		// leaves the geometry unchanged.
		set {
			if (this.BasePoint == value) {
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			
			int n = this.ArrangeBaseID;
			switch(n) {
			case 0:     //  下面の円中心
				this.primitive.ShapeOfLower.Center = value;
				break;
			// Places the lower center one full lower-to-upper span before the target. With lower
			// (0,0,0), upper (3,0,10) and target (5,5,10), the span is (3,0,10) and the lower
			// center becomes (2,5,0).
			case 1: {     //  上面の円中心
				Math.Point centerOfLower = this.CenterPointOfLower;
				Math.Point moveVector = this.CenterPointOfUpper - centerOfLower;
				Math.Point moveToPosition = value - moveVector;
				this.primitive.ShapeOfLower.Center = moveToPosition;
				break;
			}
			// Uses half the span because the base is the midpoint. With the same centers and
			// target (5,5,5), the lower center becomes (5,5,5) - (1.5,0,5) = (3.5,5,0).
			case 2: { //  上面の円中心-下面の円中心
				Math.Point centerOfLower = this.CenterPointOfLower;
				Math.Point moveVector = 
					(this.CenterPointOfUpper - centerOfLower) * 0.5;
				Math.Point moveToPosition = value - moveVector;
				this.primitive.ShapeOfLower.Center = moveToPosition;
				break;
			}
			}

			GC.KeepAlive(this);
			return;
		}
	}

	/// <summary>
	/// 円の中心点を取得する
	/// </summary>
	public Math.Point CenterPoint {
		// Computed like BasePoint with ArrangeBaseID 2 but independent of the ID, so it is always
		// the midpoint of the two end circles' centers.
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = (this.primitive.ShapeOfLower.Center + c.Center) * 0.5;
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 下面の円の中心点を取得・設定する
	/// </summary>
	public Math.Point CenterPointOfLower {
		get {
			return this.primitive.ShapeOfLower.Center;
		}
		// Treats the assignment as a translation of the whole entity. The difference between the
		// requested and current lower centers is added to BasePoint and applied by the BasePoint
		// setter, which for IDs 0 to 2 moves the lower center by exactly that difference. IsNear,
		// not equality, decides the no-op case. For example, (0,0,0) to (1,2,0) shifts the lower
		// center by (1,2,0).
		set {
			Math.Point p = this.CenterPointOfLower;
			if (p.IsNear(value)) {
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			Math.Point moveVector = value - this.CenterPointOfLower;
			Math.Point newBasePoint = this.BasePoint + moveVector;
			this.BasePoint = newBasePoint;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 上面の円の中心点を取得・設定する
	/// </summary>
	public Math.Point CenterPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c.Center;
			GC.KeepAlive(this);
			return ret;
		}
		// Moves the entity rather than the upper circle alone. The requested shift goes through
		// BasePoint, which moves the lower center by the same vector and leaves radii, depth and
		// offsets untouched. To change the lean instead, use ModifyOnPlane or the offset setters.
		set {
			Math.Point p = this.CenterPointOfUpper;
			if (p.IsNear(value)) {
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			Math.Point moveVector = value - this.CenterPointOfUpper;
			Math.Point newBasePoint = this.BasePoint + moveVector;
			this.BasePoint = newBasePoint;
			GC.KeepAlive(this);
			return;
		}
	}

	/// <summary>
	/// 下部直部の円の中心点を取得する
	/// </summary>
	public Math.Point CenterPointOfPassLower {
		// The straight-part circles are only read from the primitive and nothing in this class
		// sets them. CreateSearchPoints publishes their points only when the matching straight
		// length is non-zero.
		get {
			Math.Circle c = this.primitive.ShapeOfPassLower;
			Math.Point ret = c.Center;
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上部直部の円の中心点を取得する
	/// </summary>
	public Math.Point CenterPointOfPassUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c.Center;
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 下面の円の右側の点を取得する
	/// </summary>
	public Math.Point RightPointOfLower {
		get {
			// Indices 0 to 3 of the lower circle serve the Right, Top, Left and Bottom properties.
			// The diagonal properties call GetPointInCircumference with 45, 135, 225 and 315.
			Math.Point ret = this.primitive.ShapeOfLower[0];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の円の上部の点を取得する
	/// </summary>
	public Math.Point TopPointOfLower {
		get {
			Math.Point ret = this.primitive.ShapeOfLower[1];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の円の左側の点を取得する
	/// </summary>
	public Math.Point LeftPointOfLower {
		get {
			Math.Point ret = this.primitive.ShapeOfLower[2];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の円の下部の点を取得する
	/// </summary>
	public Math.Point BottomPointOfLower {
		get {
			Math.Point ret = this.primitive.ShapeOfLower[3];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の円の右上の点を取得する
	/// </summary>
	public Math.Point RightTopPointOfLower {
		get {
			Math.Point ret = 
				this.primitive.ShapeOfLower.GetPointInCircumference(45);
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の円の左上の点を取得する
	/// </summary>
	public Math.Point LeftTopPointOfLower {
		get {
			Math.Point ret = 
				this.primitive.ShapeOfLower.GetPointInCircumference(135);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 下面の円の左下の点を取得する
	/// </summary>
	public Math.Point LeftBottomPointOfLower {
		get {
			Math.Point ret = 
				this.primitive.ShapeOfLower.GetPointInCircumference(225);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 下面の円の右下の点を取得する
	/// </summary>
	public Math.Point RightBottomPointOfLower {
		get {
			Math.Point ret = 
				this.primitive.ShapeOfLower.GetPointInCircumference(315);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の円の右側の点を取得する
	/// </summary>
	public Math.Point RightPointOfUpper {
		// Same index scheme as the lower circle, applied to ShapeOfUpper.
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c[0];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の円の上部の点を取得する
	/// </summary>
	public Math.Point TopPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c[1];
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の円の左側の点を取得する
	/// </summary>
	public Math.Point LeftPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c[2];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の円の下部の点を取得する
	/// </summary>
	public Math.Point BottomPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c[3];
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の円の右上の点を取得する
	/// </summary>
	public Math.Point RightTopPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c.GetPointInCircumference(45);
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の円の左上の点を取得する
	/// </summary>
	public Math.Point LeftTopPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c.GetPointInCircumference(135);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の円の左下の点を取得する
	/// </summary>
	public Math.Point LeftBottomPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c.GetPointInCircumference(225);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の円の右下の点を取得する
	/// </summary>
	public Math.Point RightBottomPointOfUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfUpper;
			Math.Point ret = c.GetPointInCircumference(315);
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 下面の直部の円の右側の点を取得する
	/// </summary>
	public Math.Point RightPointOfPassLower {
		// Each straight-part circle exposes only its four indexed points and its center, with no
		// diagonals, matching what CreateSearchPoints registers for it.
		get {
			Math.Circle c = this.primitive.ShapeOfPassLower;
			Math.Point ret = c[0];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の直部の円の上部の点を取得する
	/// </summary>
	public Math.Point TopPointOfPassLower {
		get {
			Math.Circle c = this.primitive.ShapeOfPassLower;
			Math.Point ret = c[1];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の直部の円の左側の点を取得する
	/// </summary>
	public Math.Point LeftPointOfPassLower {
		get {
			Math.Circle c = this.primitive.ShapeOfPassLower;
			Math.Point ret = c[2];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 下面の直部の円の下部の点を取得する
	/// </summary>
	public Math.Point BottomPointOfPassLower {
		get {
			Math.Circle c = this.primitive.ShapeOfPassLower;
			Math.Point ret = c[3];
			GC.KeepAlive(this);
			return ret;
		}
	}

	/// <summary>
	/// 上面の直部の円の右側の点を取得する
	/// </summary>
	public Math.Point RightPointOfPassUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c[0];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の直部の円の上部の点を取得する
	/// </summary>
	public Math.Point TopPointOfPassUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c[1];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の直部の円の左側の点を取得する
	/// </summary>
	public Math.Point LeftPointOfPassUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c[2];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 上面の直部の円の下部の点を取得する
	/// </summary>
	public Math.Point BottomPointOfPassUpper {
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c[3];
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	/// <summary>
	/// 指定された角度の下面の円の円周上の点を取得する
	/// </summary>
	/// <param name="angle">角度 0-360度</param>
	/// <return>角度に応じた円周上の座標点</return>
	public Math.Point get_OnLineCircumOfLower(double angle) {
		// The angle goes straight to GetPointInCircumference. GetParameter supplies it as the
		// number that StringConvert.GetParameterBracketToDouble extracts from an OnLineOfLower
		// name.
		Math.Point ret = 
			this.primitive.ShapeOfLower.GetPointInCircumference(angle);
		GC.KeepAlive(this);
		return ret;
	}
	
	/// <summary>
	/// 指定された角度の上面の円の円周上の点を取得する
	/// </summary>
	/// <param name="angle">角度 0-360度</param>
	/// <return>角度に応じた円周上の座標点</return>
	public Math.Point get_OnLineCircumOfUpper(double angle) {
		Math.Circle c = this.primitive.ShapeOfUpper;
		Math.Point ret = c.GetPointInCircumference(angle);
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// 指定された角度の下部直部の円の円周上の点を取得する
	/// </summary>
	/// <param name="angle">角度 0-360度</param>
	/// <return>角度に応じた円周上の座標点</return>
	public Math.Point get_OnLineCircumOfPassLower(double angle) {
		Math.Circle c = this.primitive.ShapeOfPassLower;
		Math.Point ret = c.GetPointInCircumference(angle);
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// 指定された角度の上部直部の円の円周上の点を取得する
	/// </summary>
	/// <param name="angle">角度 0-360度</param>
	/// <return>角度に応じた円周上の座標点</return>
	[System.Runtime.CompilerServices.IndexerName("OnLineCircumOfPassUpper")]
	public Math.Point this[double angle] {
		// Declared as an indexer named OnLineCircumOfPassUpper through IndexerName: C# callers
		// write this[angle], while the emitted property carries that name. GetParameter's
		// OnLineOfPassUpper branch reads through it.
		get {
			Math.Circle c = this.primitive.ShapeOfPassUpper;
			Math.Point ret = c.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return ret;
		}
	}
	
	//***************
	//**** メソッドの定義
	//***************
	
	/// <summary>
	/// 引数が有効かどうかを取得する
	/// </summary>
	/// <param name="oppositeSurfaceRadius">対面の半径</param>
	/// <param name="newRadius">値</param>
	/// <return>有効かどうか</return>
	private bool IsValidValue(double oppositeSurfaceRadius, double newRadius) {
		// 負の値は許さない
		if (oppositeSurfaceRadius > 0 && newRadius >= 0) {
			// A non-negative new radius is accepted while the opposite face has a positive radius.
			// Opposite 50 with new 0 is accepted; opposite 50 with new -1 is not.
			return true;
		}

		// 対面をピーク値にするケースはOKにする
		if (Calc.IsNearZero(oppositeSurfaceRadius) && newRadius > 0) {
			GC.KeepAlive(this);
			return true;
		}

		// Reached when the opposite radius is near zero and the new one is not positive, or when
		// the opposite radius is negative. Opposite 0 with new 0 lands here, so
		// ModifyRadiusOfCircle cannot bring both faces to zero.
		return false;
	}

	//------
	// ストレッチ
	//------
	/// <summary>
	/// 傾斜円柱の稜線側のエッジ点座標配列を取得する
	/// </summary>
	/// <param name="viewport">座標変換を行うビューポート</param>
	/// <returns>傾斜円柱エッジ座標の配列</returns>
	public PointArray GetCylinderLeanEdgePoints(Viewport viewport) {
		// Builds eight points, four on each end circle, along two in-plane directions chosen from
		// the view. GetStretchType indexes the returned order: 0 to 3 lie on the lower circle and
		// 4 to 7 on the upper. Odd indices lie along the view-derived direction and even indices
		// along its 90-degree rotation.
		PointArray points = new PointArray();
		Math.Point crossNormalY;
		Math.Point crossVectorX;
		Math.Point dwPoint1;
		Math.Point dwPoint3;
		Math.Point dwPoint4;
		Math.Point midAxis1;
		Math.Point midAxis2;
		
		Matrix m = viewport.TransformMatrix;
		// The lower normal is taken into view coordinates, Vertical is applied there, and the
		// result is mapped back with the reverse matrix. The direction therefore depends on how
		// the cylinder appears in this viewport.
		crossNormalY = this.primitive.ShapeOfLower.Normal * m;
		crossNormalY = crossNormalY.Vertical();
		Matrix m2 = viewport.TransformReverseMatrix;
		crossNormalY *= m2;
		// dwPoint1 is a scratch offset, reused in turn for the lower radius and the upper radius
		// along crossNormalY, then for both radii along crossVectorX. Upper points use
		// RadiusOfUpper, so they sit on the upper circle even when the radii differ.
		dwPoint1 = crossNormalY * this.primitive.ShapeOfLower.Radius;
		dwPoint3 = this.primitive.ShapeOfLower.Center - dwPoint1;
		dwPoint4 = this.primitive.ShapeOfLower.Center + dwPoint1;
		dwPoint1 = crossNormalY * this.primitive.RadiusOfUpper;
		midAxis1 = this.primitive.ShapeOfUpper.Center - dwPoint1;
		midAxis2 = this.primitive.ShapeOfUpper.Center + dwPoint1;

		crossVectorX = crossNormalY;
		// crossVectorX is crossNormalY passed through RotateV with the lower normal and 90. It
		// gives the second direction, used for the even-indexed points.
		crossVectorX.RotateV(this.primitive.ShapeOfLower.Normal, 90);
		dwPoint1 = crossVectorX * this.primitive.ShapeOfLower.Radius;
		Math.Point part2Point3 = this.primitive.ShapeOfLower.Center - dwPoint1;
		Math.Point part2Point4 = this.primitive.ShapeOfLower.Center + dwPoint1;
		dwPoint1 = crossVectorX * this.primitive.RadiusOfUpper;
		Math.Point part2Point1 = this.primitive.ShapeOfUpper.Center - dwPoint1;
		Math.Point part2Point2 = this.primitive.ShapeOfUpper.Center + dwPoint1;

		// This add order is what GetStretchType relies on. Reordering these eight calls changes
		// which stretch codes a given selection produces.
		points.Add(part2Point3);
		points.Add(dwPoint3);
		points.Add(part2Point4);
		points.Add(dwPoint4);
		points.Add(part2Point1);
		points.Add(midAxis1);
		points.Add(part2Point2);
		points.Add(midAxis2);

		GC.KeepAlive(this);
		return points;
	}

	/// <summary>
	/// ストレッチ移動の軸を取得する
	/// </summary>
	/// <param name="viewport">座標変換を行うビューポート</param>
	/// <param name="cornerFlag">エッジ点が選択範囲内にあるかどうかのフラグ配列</param>
	/// <param name="axisStretch">軸伸縮フラグ</param>
	/// <returns>ストレッチの位置の条件の配列</returns>
	public Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag,
												ref AxisStretch axisStretch) {
		// Returns codes 0 to 5 for CylinderLeanStretch and updates axisStretch. With fewer than
		// eight flags the list is empty and axisStretch is left unchanged, so Stretch skips both
		// Backup and the edit.
		Int32Collection stretchTypes = new Int32Collection();

		if (cornerFlag.Length >= 8) {
			//軸 - 下面の円
			if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3]) {
				// All four lower points inside the range give code 4 and mark the lower end as
				// moving along the axis.
				stretchTypes.Add(4);
				axisStretch = AxisStretch.Lower;
			}
			//軸 - 上の円
			if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7]) {
				// The upper check runs second. If both circles are fully inside, axisStretch ends
				// as Upper while the list holds both 4 and 5.
				stretchTypes.Add(5);
				axisStretch = AxisStretch.Upper;
			}

			double degree;
			Math.Point normal2 = this.Normal;
			Math.Point normal1 = viewport.Normal;
			// degree is 90 minus the angle between the view normal and the cylinder normal. The
			// window -45 to 45 accepts angles from 45 to 135, meaning the axis is nearer the view
			// plane than the view direction. Only then are the side codes 0 to 3 considered.
			degree = 90 - normal1.Angle(normal2);

			if (degree > -45 && degree < 45) {
				//稜線側に垂直な直線 - 下の円
				if (cornerFlag[1]) {
					// Codes 0 and 1 come from lower points 1 and 3, and codes 2 and 3 from upper
					// points 5 and 7. A whole-upper selection that also catches a lower side point
					// becomes Upper_LwEdge; the reverse becomes Lower_UpEdge. Example: the upper
					// circle fully inside plus point 1 gives codes 5, 0, 2, 3 and the state
					// Upper_LwEdge.
					stretchTypes.Add(0);
					if (axisStretch == AxisStretch.Upper) {
						axisStretch = AxisStretch.Upper_LwEdge;
					}
				}
				//稜線側に垂直な直線 - 下の円
				if (cornerFlag[3]) {
					stretchTypes.Add(1);
					if (axisStretch == AxisStretch.Upper) {
						axisStretch = AxisStretch.Upper_LwEdge;
					}
				}
				//稜線側に垂直な直線 - 上の円
				if (cornerFlag[5]) {
					stretchTypes.Add(2);
					if (axisStretch == AxisStretch.Lower) {
						axisStretch = AxisStretch.Lower_UpEdge;
					}
				}
				//稜線側に垂直な直線 - 上の円
				if (cornerFlag[7]) {
					stretchTypes.Add(3);
					if (axisStretch == AxisStretch.Lower) {
						axisStretch = AxisStretch.Lower_UpEdge;
					}
				}
			}
		}

		GC.KeepAlive(this);
		return stretchTypes;
	}

	/// <summary>
	/// 傾斜円柱のストレッチ移動を行う
	/// </summary>
	/// <param name="arg">変形の引数</param>
	/// <param name="viewport">座標返還を行うビューポート</param>
	/// <param name="axisStretch">軸伸縮フラグ</param>
	/// <param name="stretchTypes">ストレッチの位置の条件の配列</param>
	public void CylinderLeanStretch(StretchArg arg, Viewport viewport,
						AxisStretch axisStretch, Int32Collection stretchTypes) {
		// Applies the codes in a fixed order: lower side (0/1), then upper side (2/3), then depth
		// (4/5). Each side step can delete the entity and return false, which ends the method
		// before any later step touches it.
		Math.Point vector1;
		Math.Point deltaMatrix;
		Math.Point[] offsetPoints;

		Matrix m = viewport.TransformMatrix;
		// vector1 and vector2 are built the same way as GetCylinderLeanEdgePoints' view-derived
		// direction, from the lower and the upper normal respectively.
		vector1 = this.primitive.ShapeOfLower.Normal * m;
		vector1 = vector1.Vertical();
		Matrix m2 = viewport.TransformReverseMatrix;
		vector1 *= m2;

		Matrix m3 = viewport.TransformMatrix;
		Math.Point vector2 = this.primitive.ShapeOfUpper.Normal * m3;
		vector2 = vector2.Vertical();
		Matrix m4 = viewport.TransformReverseMatrix;
		vector2 *= m4;
		offsetPoints = new Math.Point[3];
		deltaMatrix = Math.Point.Empty;

		offsetPoints[0] = deltaMatrix;
		// Code 0 (point 1, at minus the direction) pulls toward -vector1, and code 1 (point 3)
		// toward +vector1, matching the signs of those edge points. offsetPoints[1] does the same
		// for the upper codes with vector2.
		if (stretchTypes.Contains(0)) {
			offsetPoints[0] -= vector1;
		}
		if (stretchTypes.Contains(1)) {
			offsetPoints[0] += vector1;
		}
		if (stretchTypes.Contains(2)) {
			offsetPoints[1] -= vector2;
		}
		if (stretchTypes.Contains(3)) {
			offsetPoints[1] += vector2;
		}
		// Depth codes move along the axis: code 4 uses the reversed lower normal and code 5 the
		// upper normal.
		if (stretchTypes.Contains(4)) {
			offsetPoints[2] -= this.primitive.ShapeOfLower.Normal;
		}
		if (stretchTypes.Contains(5)) {
			offsetPoints[2] += this.primitive.ShapeOfUpper.Normal;
		}

		bool funcSuccess = true;
		Math.Point offsetPoint;
		if (stretchTypes.Contains(0) || stretchTypes.Contains(1)) {
			// Each direction is normalized with UnitVector before the side methods use it, both
			// for GetStretchValue and for the component math.
			offsetPoint = offsetPoints[0].UnitVector();
			funcSuccess = this.LowerSideStretch(arg, axisStretch, offsetPoint);
			if (funcSuccess == false) {
				//前処理でデータ削除されているので破棄
				GC.KeepAlive(this);
				return;
			}
		}
		// UpperSideStretch's result is checked only after this block. If it deleted the entity,
		// the depth step below is skipped.
		if (stretchTypes.Contains(2) || stretchTypes.Contains(3)) {
			offsetPoint = offsetPoints[1].UnitVector();
			funcSuccess = this.UpperSideStretch(arg, axisStretch, offsetPoint);
		}
		if (!funcSuccess) {
			//前処理でデータ削除されているので破棄
			GC.KeepAlive(this);
			return;
		}

		if (stretchTypes.Contains(4) || stretchTypes.Contains(5)) {
			offsetPoint = offsetPoints[2].UnitVector();
			// CenterStretch's return value is not checked, because it is the last step.
			this.CenterStretch(arg, axisStretch, offsetPoint);
		}

		GC.KeepAlive(this);
		return;
	}

	/// <summary>
	/// 傾斜円柱下面のストレッチを行う 
	/// </summary>
	/// <param name="arg">変形の引数</param>
	/// <param name="axisStretch">軸伸縮フラグ</param>
	/// <param name="moveVector">移動方向</param>
	/// <return>有効かどうか</return>
	public bool LowerSideStretch(StretchArg arg,
								AxisStretch axisStretch, Math.Point moveVector) {
		// The stretch value measured along moveVector is halved before being applied to the
		// radius: a stretch value of 20 becomes 10.
		double distance = arg.GetStretchValue(moveVector) * 0.5;
	
		moveVector.ComponentsOfVector(this.primitive.ShapeOfLower.Vector);
		Math.Point yVector = this.primitive.ShapeOfLower.YVector;
		moveVector.ComponentsOfVector(yVector);
		// xComponent and vPitch are Math.Point.Valvavan of the move direction with the lower
		// circle's Vector and YVector. They split the radius change between the two offsets below.
		double xComponent = Math.Point.Valvavan(moveVector, this.primitive.ShapeOfLower.Vector);
		Math.Point yComponents = this.primitive.ShapeOfLower.YVector;
		double vPitch = Math.Point.Valvavan(moveVector, yComponents);
		// radius is the new lower radius, taken from Calc.GetAboveMinimumValue with true, the
		// current radius and the halved distance.
		double radius = Calc.GetAboveMinimumValue(true,
						this.RadiusOfLower, distance);
	
		// Deletion happens only when there is no axis stretch, the raw sum radius + distance is
		// negative, and the upper radius is already near zero. The false return tells
		// CylinderLeanStretch to stop.
		if (axisStretch == AxisStretch.None &&
			this.RadiusOfLower + distance < 0 &&
			Calc.IsNearZero(this.RadiusOfUpper)) {
			this.Delete();
			return false;
		}
		
		Calc.Round(distance);

		// Each offset moves by the actual radius change times its component, rounded. Example:
		// radius 50 to 60 with xComponent 1 and vPitch 0 gives moveX 10, which lowers
		// OffsetOfXVector by 10.
		double moveX = (radius - this.RadiusOfLower) * xComponent;
		double moveY = (radius - this.RadiusOfLower) * vPitch;

		moveX = Calc.Round(moveX);
		moveY = Calc.Round(moveY);

		this.primitive.OffsetOfXVector -= moveX;
		this.primitive.OffsetOfYVector -= moveY;
		// The lower center and radius are written only for None and Upper_LwEdge; in other states
		// only the offsets change in this step. The center shift uses the upper circle's Vector
		// and YVector with the same moveX and moveY, so in the example above the lower center
		// moves 10 along that Vector.
		if (axisStretch == AxisStretch.None ||
				axisStretch == AxisStretch.Upper_LwEdge) {
			Math.Point position = Math.Point.Empty;
			Math.Point offset1 = this.primitive.ShapeOfUpper.Vector * moveX;
			position += offset1;
			Math.Point offset2 = this.primitive.ShapeOfUpper.YVector * moveY;
			position += offset2;
			position.Round();
			this.primitive.ShapeOfLower.Center += position;
			this.primitive.ShapeOfLower.Radius = radius;
		}
		return true;
	}

	/// <summary>
	/// 傾斜円柱上側面のストレッチを行う 
	/// </summary>
	/// <param name="arg">変形の引数</param>
	/// <param name="axisStretch">軸伸縮フラグ</param>
	/// <param name="moveVector">移動方向ベクトル</param>
	/// <return>有効かどうか</return>
	public bool UpperSideStretch(StretchArg arg,
			AxisStretch axisStretch, Math.Point moveVector) {
		// Mirror of LowerSideStretch for the upper circle. The offsets grow by moveX and moveY
		// instead of shrinking, and no center moves. The upper radius is written only for None and
		// Lower_UpEdge, and deletion requires the lower radius to be near zero.
		double distance = arg.GetStretchValue(moveVector) * 0.5;

		moveVector.ComponentsOfVector(this.primitive.ShapeOfUpper.Vector);
		Math.Point yVector = this.primitive.ShapeOfUpper.YVector;
		moveVector.ComponentsOfVector(yVector);

		double xComponent = Math.Point.Valvavan(moveVector, this.primitive.ShapeOfUpper.Vector);
		Math.Point yComponents = this.primitive.ShapeOfUpper.YVector;
		double vPitch = Math.Point.Valvavan(moveVector, yComponents);
		double radius = Calc.GetAboveMinimumValue(true,
						this.RadiusOfUpper, distance);
		if (axisStretch == AxisStretch.None &&
		    (this.RadiusOfUpper + distance < 0) &&
			Calc.IsNearZero(this.RadiusOfLower)) {
			this.Delete();
			return false;
		}

		Calc.Round(distance);
		double moveX = (radius - this.RadiusOfUpper) * xComponent;
		double moveY = (radius - this.RadiusOfUpper) * vPitch;
		moveX = Calc.Round(moveX);
		moveY = Calc.Round(moveY);
		this.primitive.OffsetOfXVector += moveX;
		this.primitive.OffsetOfYVector += moveY;

		if (axisStretch == AxisStretch.None ||
			axisStretch == AxisStretch.Lower_UpEdge) {
			radius = Calc.Round(radius);
			// The upper radius is rounded with Calc.Round before it is stored. The lower side
			// writes its radius without this step.
			this.primitive.RadiusOfUpper = radius;
		}
		return true;
	}

	/// <summary>
	/// 傾斜円柱の高さのストレッチを行う 
	/// </summary>
	/// <param name="arg">変形の引数</param>
	/// <param name="axisStretch">軸伸縮フラグ</param>
	/// <param name="moveVector">移動方向ベクトル</param>
	/// <return>有効かどうか</return>
	public bool CenterStretch(StretchArg arg,
					AxisStretch axisStretch, Math.Point moveVector) {
		CylinderLeanPrimitive p;
		// The depth change is the drag's component along the axis direction. xComponent and vPitch
		// are its components along the lower Vector and YVector, used below to adjust the offsets.
		double depth = arg.MoveVector.ComponentsOfVector(moveVector);
		double xComponent = arg.MoveVector.ComponentsOfVector(
											this.primitive.ShapeOfLower.Vector);
		Math.Point yVector = this.primitive.ShapeOfLower.YVector;
		double vPitch = arg.MoveVector.ComponentsOfVector(yVector);

		depth += this.Depth;
		
		// A result below 0.01 deletes the entity, the same lower bound CheckParameters uses.
		// Example: depth 100 with an axial drag of -30 becomes 70; a drag of -100 gives 0 and
		// deletes the entity.
		if (depth < 0.01) {
			this.Delete();
			return false;
		}

		depth = Calc.Round(depth);
		this.primitive.Depth = depth;
		xComponent = Calc.Round(xComponent);
		vPitch = Calc.Round(vPitch);

		// Lower states move the lower center by the full drag and subtract the in-plane components
		// from the offsets. Upper states only add those components to the offsets. None matches
		// neither case, so only the depth changes.
		switch (axisStretch) {
		case AxisStretch.Lower:
		case AxisStretch.Lower_UpEdge:
			p = this.primitive;
			p.OffsetOfXVector -= xComponent;
			p = this.primitive;
			p.OffsetOfYVector -= vPitch;
			this.primitive.ShapeOfLower.Center += arg.MoveVector;
			break;
		case AxisStretch.Upper:
		case AxisStretch.Upper_LwEdge:
			p = this.primitive;
			p.OffsetOfXVector += xComponent;
			p = this.primitive;
			p.OffsetOfYVector += vPitch;
			break;
		}
		return true;
	}

	//------- 関係線集計
	/// <summary>
	/// 対象梁の干渉前距離を求めるための、干渉対象梁BOX座標を求める
	/// </summary>
	/// <return>干渉対象梁BOX</return>
	public virtual Box GetBeamPenetrationAreaBaseBox() {
		Math.Point position;

		// Starts from the primitive's beam box and, for an external entity, shifts it by
		// ExternalBasePoint. IsNearShape applies the same shift before comparing shapes.
		Box ret = this.primitive.GetBeamBox();
		if (this.IsExternal) {
			position = this.ExternalBasePoint;
			ret += position;
		}

		GC.KeepAlive(this);
		return ret;
	}
	
	//--------------
	// 共通化で定義が必須のメソッド
	//--------------
	/// <summary>
	/// エンティティのクラス名を取得する
	/// </summary>
	public override string EntityType {
		get {
			// Fixed type key for this class, independent of the primitive's state or the IFC type.
			return "General.CylinderLean.CylinderLean";
		}
	}
	
	/// <summary>
	/// エンティティの複製を作成する
	/// </summary>
	/// <return>複製されたエンティティ</return>
	public override DbEntity Clone() {
		// Builds a fresh entity and delegates to Copy. A field added to this class must also be
		// added to Copy to survive cloning.
		ValleLia.Entities.General.CylinderLean e =
								new ValleLia.Entities.General.CylinderLean();
		e.Copy(this);
		return e;
	}

	/// <summary>
	/// エンティティのコピー処理
	/// </summary>
	/// <param name="sourceEntity">コピー元の、傾斜円柱エンティティ</param>
	public override void Copy(DbEntity sourceEntity) {
		// Base state is copied first. The cylinder fields follow only when the source is a
		// CylinderLean; a source of any other type leaves this primitive, ArrangeBaseID and the
		// beam numbers as they were.
		base.Copy(sourceEntity);
		ValleLia.Entities.General.CylinderLean source = 
						sourceEntity as ValleLia.Entities.General.CylinderLean;
		if (source != null) {
			this.primitive.Copy(source.primitive);
			this.arrangeBaseID = source.arrangeBaseID;
			this.beamNumberCode = source.beamNumberCode;
			this.beamNumberSubCode = source.beamNumberSubCode;
		}
	}
	
	/// <summary>
	/// ファイルに出力されたデータを読み込む
	/// </summary>
	/// <param name="reader">辞書形式のデータリーダー</param>
	public override void Read(DictionaryReader reader) {
		// BaseFloorName is read into baseFloor before base.Read runs. The primitive and the three
		// entity fields follow under the same keys Write emits.
		string baseFloorName = null;
		reader.ReadString("BaseFloorName", ref baseFloorName);
		this.baseFloor = baseFloorName;
		
		base.Read(reader);
		this.primitive.Read(reader, "");
		reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
		reader.ReadString("BeamNumberCode", ref this.beamNumberCode);
		reader.ReadString("BeamNumberSubCode", ref this.beamNumberSubCode);
	    GC.KeepAlive(this);
	}

	/// <summary>
	/// ファイルに出力するデータを書き込む
	/// </summary>
	/// <param name="writer">辞書形式のデータライター</param>
	public override void Write(DictionaryWriter writer) {
		// Writes the base data, then the primitive with an empty key prefix, then the four keys
		// Read looks up.
		base.Write(writer);
		this.primitive.Write(writer, "");
		writer.WriteString("BaseFloorName", this.baseFloor);
		writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
		writer.WriteString("BeamNumberCode", this.beamNumberCode);
		writer.WriteString("BeamNumberSubCode", this.beamNumberSubCode);
	    GC.KeepAlive(this);
	}

	/// <summary>
	/// プロパティの入力文字列を出力文字列に変換する
	/// </summary>
	/// <param name="name">プロパティ名</param>
	/// <param name="value">入力文字列</param>
	/// <returns>設定できたかどうかのフラグ</returns>
	public override bool GetParameter(string name, ref string value) {
		// The base class gets the first chance, and only names it does not handle reach the lookup
		// below. parameterName is the name normalized by StringConvert.GetParameterName; the full
		// name is kept for the angle parse in the last branch.
		if (base.GetParameter(name, ref value)) {
			return true;
		}
		
		string parameterName = StringConvert.GetParameterName(name);

		if (string.Equals(parameterName, "Normal")) {
			value = this.Normal.ToString();
		}
		else if (string.Equals(parameterName, "Vector")) {
			value = this.Vector.ToString();
		}
		else if (string.Equals(parameterName, "YVector")) {
			value = this.YVector.ToString();
		}
		else if (string.Equals(parameterName, "DiameterOfUpper")) {
			// Lengths pass through Calc.RoundEntity before formatting. LeanAngle, points and
			// attributes are formatted without rounding.
			value = Calc.RoundEntity(this.DiameterOfUpper).ToString();
		}
		else if (string.Equals(parameterName, "RadiusOfUpper")) {
			value = Calc.RoundEntity(this.RadiusOfUpper).ToString();
		}
		else if (string.Equals(parameterName, "DiameterOfLower")) {
			value = Calc.RoundEntity(this.DiameterOfLower).ToString();
		}
		else if (string.Equals(parameterName, "RadiusOfLower")) {
			value = Calc.RoundEntity(this.RadiusOfLower).ToString();
		}
		else if (string.Equals(parameterName, "Depth")) {
			value = Calc.RoundEntity(this.Depth).ToString();
		}
		else if (string.Equals(parameterName, "LeanAngle")) {
			value = this.LeanAngle.ToString();
		}
		else if (string.Equals(parameterName, "OffsetOfYVector")) {
			value = Calc.RoundEntity(this.OffsetOfYVector).ToString();
		}
		else if (string.Equals(parameterName, "OffsetOfXVector")) {
			value = Calc.RoundEntity(this.OffsetOfXVector).ToString();
		}
		else if (string.Equals(parameterName, "StraightOfUpper")) {
			value = Calc.RoundEntity(this.StraightOfUpper).ToString();
		}
		else if (string.Equals(parameterName, "StraightOfLower")) {
			value = Calc.RoundEntity(this.StraightOfLower).ToString();
		}
		else if (string.Equals(parameterName, "PenColor")) {
			value = this.PenColor.ToString();
		}
		else if (string.Equals(parameterName, "PenWidth")) {
			value = this.PenWidth.ToString();
		}
		else if (string.Equals(parameterName, "PenPattern")) {
			value = this.PenPattern.ToString();
		}
		else if (string.Equals(parameterName, "HatchStyleType")) {
			value = this.HatchStyleType.ToString();
		}
		else if (string.Equals(parameterName, "HatchPitch")) {
			value = this.HatchPitch.ToString();
		}
		else if (string.Equals(parameterName, "HatchWidth")) {
			value = this.HatchWidth.ToString();
		}
		else if (string.Equals(parameterName, "Paint")) {
			value = this.Paint.ToString();
		}
		else if (string.Equals(parameterName, "CGColor")) {
			value = this.CGColor.ToString();
		}
		else if (string.Equals(parameterName, "BeamNumberCode")) {
			value = this.BeamNumberCode;
		}
		else if (string.Equals(parameterName, "BeamNumberSubCode")) {
			value = this.BeamNumberSubCode;
		}
		else if (string.Equals(parameterName, "HideShapeOfUpper")) {
			value = this.HideShapeOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "HideShapeOfLower")) {
			value = this.HideShapeOfLower.ToString();
		}
		else if (string.Equals(parameterName, "HideStraightPartRidgeline")) {
			// This key spells Ridgeline with a lower-case l although the property is
			// HideStraightPartRidgeLine. SetParameter and both name lists use the same spelling.
			value = this.HideStraightPartRidgeLine.ToString();
		}
		else if (string.Equals(parameterName, "ArrangeBaseOfCylinder")) {
			// ArrangeBaseOfCylinder is the public key for ArrangeBaseID.
			value = this.ArrangeBaseID.ToString();
		}
		else if (string.Equals(parameterName, "BasePoint")) {
			// Points are formatted with Math.Point.ToString. MeasureMove turns these strings back
			// into points with Math.Point.Parse.
			value = this.BasePoint.ToString();
		}
		else if (string.Equals(parameterName, "CenterPoint")) {
			value = this.CenterPoint.ToString();
		}
		else if (string.Equals(parameterName, "CenterPointOfLower")) {
			value = this.CenterPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "RightPointOfLower")) {
			value = this.RightPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "TopPointOfLower")) {
			value = this.TopPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "LeftPointOfLower")) {
			value = this.LeftPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "BottomPointOfLower")) {
			value = this.BottomPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "RightTopPointOfLower")) {
			value = this.RightTopPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "LeftTopPointOfLower")) {
			value = this.LeftTopPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "LeftBottomPointOfLower")) {
			value = this.LeftBottomPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "RightBottomPointOfLower")) {
			value = this.RightBottomPointOfLower.ToString();
		}
		else if (string.Equals(parameterName, "CenterPointOfUpper")) {
			value = this.CenterPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "RightPointOfUpper")) {
			value = this.RightPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "TopPointOfUpper")) {
			value = this.TopPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "LeftPointOfUpper")) {
			value = this.LeftPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "BottomPointOfUpper")) {
			value = this.BottomPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "RightTopPointOfUpper")) {
			value = this.RightTopPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "LeftTopPointOfUpper")) {
			value = this.LeftTopPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "LeftBottomPointOfUpper")) {
			value = this.LeftBottomPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "RightBottomPointOfUpper")) {
			value = this.RightBottomPointOfUpper.ToString();
		}
		else if (string.Equals(parameterName, "CenterPointOfPassLower")) {
			value = this.CenterPointOfPassLower.ToString();
		}
		else if (string.Equals(parameterName, "RightPointOfPassLower")) {
			value = this.RightPointOfPassLower.ToString();
		}
		else if (string.Equals(parameterName, "TopPointOfPassLower")) {
			value = this.TopPointOfPassLower.ToString();
		}
		else if (string.Equals(parameterName, "LeftPointOfPassLower")) {
			value = this.LeftPointOfPassLower.ToString();
		}
		else if (string.Equals(parameterName, "BottomPointOfPassLower")) {
			value = this.BottomPointOfPassLower.ToString();
		}
		else if (string.Equals(parameterName, "CenterPointOfPassUpper")) {
			value = this.CenterPointOfPassUpper.ToString();
		}
		else if (string.Equals(parameterName, "RightPointOfPassUpper")) {
			value = this.RightPointOfPassUpper.ToString();
		}
		else if (string.Equals(parameterName, "TopPointOfPassUpper")) {
			value = this.TopPointOfPassUpper.ToString();
		}
		else if (string.Equals(parameterName, "LeftPointOfPassUpper")) {
			value = this.LeftPointOfPassUpper.ToString();
		}
		else if (string.Equals(parameterName, "BottomPointOfPassUpper")) {
			value = this.BottomPointOfPassUpper.ToString();
		}
		else {
			// Any other name is tried as an on-circle query: the number parsed from the name, with
			// 0 as default, is the angle for one of the four circles. A name matching none of them
			// returns false, and value is not assigned here.
			double bracketValue = StringConvert.GetParameterBracketToDouble(name, 0);

			if (string.Equals(parameterName, "OnLineOfLower")) {
				value = this.get_OnLineCircumOfLower(bracketValue).ToString();
			}
			else if (string.Equals(parameterName, "OnLineOfUpper")) {
				value = this.get_OnLineCircumOfUpper(bracketValue).ToString();
			}
			else if (string.Equals(parameterName, "OnLineOfPassUpper")) {
				value = this[bracketValue].ToString();
			}
			else if (string.Equals(parameterName, "OnLineOfPassLower")) {
				value = this.get_OnLineCircumOfPassLower(bracketValue).ToString();
			}
			else {
				GC.KeepAlive(this);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// プロパティの入力文字列を入力値に変換する
	/// </summary>
	/// <param name="name">プロパティ名</param>
	/// <param name="value">入力文字列</param>
	/// <returns>設定できたかどうかのフラグ</returns>
	public override bool SetParameter(string name, string value) {
		// Unlike GetParameter, names are compared as given, without GetParameterName
		// normalization. Derived values such as LeanAngle, YVector, CenterPoint and the circle
		// points have no branch and return false.
		if (base.SetParameter(name, value)) {
			return true;
		}
		
		if (string.Equals(name, "DiameterOfUpper")) {
			// Each branch assigns through the public property, so rounding, no-op checks, Backup
			// and the BasePoint restore apply exactly as for direct assignment.
			this.DiameterOfUpper = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "RadiusOfUpper")) {
			this.RadiusOfUpper = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "DiameterOfLower")) {
			this.DiameterOfLower = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "RadiusOfLower")) {
			this.RadiusOfLower = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "Depth")) {
			this.Depth = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "OffsetOfYVector")) {
			this.OffsetOfYVector = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "OffsetOfXVector")) {
			this.OffsetOfXVector = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "StraightOfUpper")) {
			this.StraightOfUpper = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "StraightOfLower")) {
			this.StraightOfLower = StringConvert.ToDouble(value);
		}
		else if (string.Equals(name, "PenColor")) {
			this.PenColor = StringConvert.ToInt16(value);
		}
		else if (string.Equals(name, "PenWidth")) {
			this.PenWidth = StringConvert.ToInt16(value);
		}
		else if (string.Equals(name, "PenPattern")) {
			this.PenPattern = StringConvert.ToInt16(value);
		}
		else if (string.Equals(name, "HatchStyleType")) {
			this.HatchStyleType = StringConvert.ToInt16(value);
		}
		else if (string.Equals(name, "HatchPitch")) {
			this.HatchPitch = StringConvert.ToSingle(value);
		}
		else if (string.Equals(name, "HatchWidth")) {
			this.HatchWidth = StringConvert.ToInt16(value);
		}
		else if (string.Equals(name, "Paint")) {
			this.Paint = StringConvert.ToEnum<PaintFlags>(value);
		}
		else if (string.Equals(name, "CGColor")) {
			this.CGColor = StringConvert.ToUInt32(value);
		}
		else if (string.Equals(name, "BeamNumberCode")) {
			this.BeamNumberCode = value;
		}
		else if (string.Equals(name, "BeamNumberSubCode")) {
			this.BeamNumberSubCode = value;
		}
		else if (string.Equals(name, "HideShapeOfUpper")) {
			this.HideShapeOfUpper = StringConvert.ToBoolean(value);
		}
		else if (string.Equals(name, "HideShapeOfLower")) {
			this.HideShapeOfLower = StringConvert.ToBoolean(value);
		}
		else if (string.Equals(name, "HideStraightPartRidgeline")) {
			this.HideStraightPartRidgeLine = StringConvert.ToBoolean(value);
		}
		else if (string.Equals(name, "ArrangeBaseOfCylinder")) {
			this.ArrangeBaseID = StringConvert.ToInt32(value);
		}
		else if (string.Equals(name, "BasePoint")) {
			// BasePoint, the two centers, Normal and Vector are parsed with Math.Point.Parse. The
			// two center setters translate the whole entity rather than reshaping it.
			Math.Point position = Math.Point.Parse(value);
			this.BasePoint = position;
		}
		else if (string.Equals(name, "CenterPointOfLower")) {
			Math.Point position = Math.Point.Parse(value);
			this.CenterPointOfLower = position;
		}
		else if (string.Equals(name, "CenterPointOfUpper")) {
			Math.Point position = Math.Point.Parse(value);
			this.CenterPointOfUpper = position;
		}
		else if (string.Equals(name, "Normal")) {
			Math.Point normal = Math.Point.Parse(value);
			this.Normal = normal;
		}
		else if (string.Equals(name, "Vector")) {
			Math.Point vector = Math.Point.Parse(value);
			this.Vector = vector;
		}
		else {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// エンティティの属性値のチェック
	/// </summary>
	/// <param name="errs">属性値チェックエラー文字列のコレクション</param>
	/// <returns>チェック結果フラグ</returns>
	public override bool CheckParameters(StringCollection errs) {
		// Runs every check rather than stopping at the first failure, so errs can collect several
		// messages. errs may be null when only the result is needed.
		bool ret = true;

		if (this.RadiusOfLower < 0) {
			ret = false;
			if (errs != null) {
				errs.Add("下面の直径、もしくは下面の半径に0未満の数値は指定できません");
			}
		}

		if (this.RadiusOfUpper < 0) {
			ret = false;
			if (errs != null) {
				errs.Add("上面の直径、もしくは上面の半径に0未満の数値は指定できません");
			}
		}

		// Each radius may be zero alone, but both near zero fail together, the same rule
		// IsValidValue enforces for tracker edits.
		if (Calc.IsNearZero(this.RadiusOfLower) &&
			Calc.IsNearZero(this.RadiusOfUpper)) {
			ret = false;
			if (errs != null) {
				errs.Add("上面と下面の直径、もしくは半径に同時に0以下の数値は指定できません");
			}
		}

		// 0.01 is also CenterStretch's deletion threshold, so a stretch never leaves a depth that
		// fails this check.
		if (this.Depth < 0.01) {
			ret = false;
			if (errs != null) {
				errs.Add("高さに0以下の数値は指定できません");
			}
		}

		if (this.StraightOfUpper < 0) {
			ret = false;
			if (errs != null) {
				errs.Add("上部側の直部長さに0未満の数値は指定できません");
			}
		}

		if (this.StraightOfLower < 0) {
			ret = false;
			if (errs != null) {
				errs.Add("下部側の直部長さに0未満の数値は指定できません");
			}
		}

		// Example: depth 100 with straight parts of 60 and 50 sums to 110 and fails; 60 and 40 sum
		// to exactly 100 and pass. ModifyOnAxis raises the depth to at least this sum.
		double straightLength = this.StraightOfLower + this.StraightOfUpper;
		if (straightLength > this.Depth) {
			ret = false;
			if (errs != null) {
				errs.Add("高さは上部側の直部長さと下部側の直部長さの合計値以上である必要があります");
			}
		}
		
		GC.KeepAlive(this);
		return ret;
	}
	
	/// <summary>
	/// プロパティ連係で使用するプロパティ名を取得する
	/// </summary>
	/// <returns>プロパティ名のコレクション</returns>
	public override StringCollection GetParameterNamesOfParameterLink() {
		// Each name carries a category prefix, and the part after the dot matches the GetParameter
		// and SetParameter keys. For geometry this list offers CenterPointOfLower and
		// CenterPointOfUpper, while GetPropertyIDs offers BasePoint, Normal and Vector.
		StringCollection ret = base.GetParameterNamesOfParameterLink();
		ret.Add("Design.PenColor");
		ret.Add("Design.PenWidth");
		ret.Add("Design.PenPattern");
		ret.Add("Design.HatchStyleType");
		ret.Add("Design.HatchPitch");
		ret.Add("Design.HatchWidth");
		ret.Add("Design.Paint");
		ret.Add("Design.CGColor");
		// Beam-number names appear only when EnableBeamNumber holds, the same condition the
		// tooltip uses.
		if (this.EnableBeamNumber) {
			ret.Add("BeamNumber.BeamNumberCode");
			ret.Add("BeamNumber.BeamNumberSubCode");
		}
		ret.Add("Shape.DiameterOfUpper");
		ret.Add("Shape.RadiusOfUpper");
		ret.Add("Shape.DiameterOfLower");
		ret.Add("Shape.RadiusOfLower");
		ret.Add("Shape.Depth");
		ret.Add("Shape.LeanAngle");
		ret.Add("Shape.OffsetOfYVector");
		ret.Add("Shape.OffsetOfXVector");
		ret.Add("Shape.StraightOfLower");
		ret.Add("Shape.StraightOfUpper");
		ret.Add("Display.HideShapeOfUpper");
		ret.Add("Display.HideShapeOfLower");
		ret.Add("Display.HideStraightPartRidgeline");
		ret.Add("Geometry.ArrangeBaseOfCylinder");
		ret.Add("Geometry.CenterPointOfLower");
		ret.Add("Geometry.CenterPointOfUpper");

		GC.KeepAlive(this);
		return ret;
	}
	
	/// <summary>
	/// プロパティIDを取得する
	/// </summary>
	/// <param name="arg">引数 対象のビューポート,距離の引数</param>
	/// <returns>プロパティIDのコレクション</returns>
	public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
		// Same design, beam and display names as the link list, but StraightOfUpper is listed
		// before StraightOfLower here. arg is used only by the base call.
		StringCollection ret = base.GetPropertyIDs(arg);
		ret.Add("Design.PenColor");
		ret.Add("Design.PenWidth");
		ret.Add("Design.PenPattern");
		ret.Add("Design.HatchStyleType");
		ret.Add("Design.HatchPitch");
		ret.Add("Design.HatchWidth");
		ret.Add("Design.Paint");
		ret.Add("Design.CGColor");
		if (this.EnableBeamNumber) {
			ret.Add("BeamNumber.BeamNumberCode");
			ret.Add("BeamNumber.BeamNumberSubCode");
		}
		ret.Add("Shape.DiameterOfUpper");
		ret.Add("Shape.RadiusOfUpper");
		ret.Add("Shape.DiameterOfLower");
		ret.Add("Shape.RadiusOfLower");
		ret.Add("Shape.Depth");
		ret.Add("Shape.LeanAngle");
		ret.Add("Shape.OffsetOfYVector");
		ret.Add("Shape.OffsetOfXVector");
		ret.Add("Shape.StraightOfUpper");
		ret.Add("Shape.StraightOfLower");
		ret.Add("Display.HideShapeOfUpper");
		ret.Add("Display.HideShapeOfLower");
		ret.Add("Display.HideStraightPartRidgeline");
		ret.Add("Geometry.ArrangeBaseOfCylinder");
		ret.Add("Geometry.BasePoint");
		ret.Add("Geometry.Normal");
		ret.Add("Geometry.Vector");

		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>カレントサーフェース上にドローエンティティを作る</summary>
	/// <param name="drawingSurface">カレントサーフェース</param>
	/// <returns>カレントサーフェース上のドローエンティティ</returns>
	public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface ) {
		// 生成失敗
		DrawEntity ret = this.CreateBasicDrawEntity(drawingSurface);
		// When the base cannot build a draw entity, null is returned and no primitive items are
		// added.
		if (ret == null) {
			return null;
		}

		// チェックするプリミティブを作る
		ValleLia.Primitives.Primitive p = this.primitive;
		// p starts as the entity's own primitive and is replaced by the result of Clone before
		// Paint or the pen colour is changed. p_backup records that the first branch already
		// called Clone, so check mode does not call it again.
		bool p_backup = false;
		// In drawing-comparison mode, an unpainted primitive is drawn with Frame paint.
		if( this.DrawingsComparison && p.Paint == PaintFlags.None ) {
			// 両方線で比較するケースは線のみに変換
			p_backup = true;
			p = p.Clone();
			p.Paint = PaintFlags.Frame;
		}
		
		//チェックモードなら表示用の色も変更
		if (this.CheckMode) {
			if( p_backup == false ) {
				p = p.Clone();
			}
			// Check mode sets the pen colour from GetDisplayCheckColor. It runs after the
			// comparison step, so both changes can apply to the same p.
			System.Drawing.Color color = this.GetDisplayCheckColor();
			p.SetPenColor(color);
		}
		
		// ドローエンティティにドローアイテムを追加する
		p.AddDrawItemsToDrawEntity(ret, drawingSurface);
		
		// 完成
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// 座標系間の点座標変換のための検索点を作る
	/// </summary>
	/// <param name="drawingSurface">対象の描画面</param>
	/// <returns>検索点コレクション</returns>
	public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
		// Registers each point under the same string GetParameter accepts, so a point picked here
		// can be read back by name, as MeasureMove does.
		SearchPoints ret = new SearchPoints();

		Math.Point cLower = this.CenterPointOfLower;
		ret.AddPoint("CenterPointOfLower", cLower, drawingSurface);

		Math.Point rLower = this.RightPointOfLower;
		ret.AddPoint("RightPointOfLower", rLower, drawingSurface);
		
		Math.Point lLower = this.LeftPointOfLower;
		ret.AddPoint("LeftPointOfLower", lLower, drawingSurface);
		
		Math.Point tLower = this.TopPointOfLower;
		ret.AddPoint("TopPointOfLower", tLower, drawingSurface);
		
		Math.Point bLower = this.BottomPointOfLower;
		ret.AddPoint("BottomPointOfLower", bLower, drawingSurface);
		
		Math.Point rtLower = this.RightTopPointOfLower;
		ret.AddPoint("RightTopPointOfLower", rtLower, drawingSurface);
		
		Math.Point ltLower = this.LeftTopPointOfLower;
		ret.AddPoint("LeftTopPointOfLower", ltLower, drawingSurface);
		
		Math.Point lbLower = this.LeftBottomPointOfLower;
		ret.AddPoint("LeftBottomPointOfLower", lbLower, drawingSurface);
		
		Math.Point rbLower = this.RightBottomPointOfLower;
		ret.AddPoint("RightBottomPointOfLower", rbLower, drawingSurface);

		Math.Point cUpper = this.CenterPointOfUpper;
		ret.AddPoint("CenterPointOfUpper", cUpper, drawingSurface);

		Math.Point rUpper = this.RightPointOfUpper;
		ret.AddPoint("RightPointOfUpper", rUpper, drawingSurface);
		
		Math.Point lUpper = this.LeftPointOfUpper;
		ret.AddPoint("LeftPointOfUpper", lUpper, drawingSurface);
		
		Math.Point tUpper = this.TopPointOfUpper;
		ret.AddPoint("TopPointOfUpper", tUpper, drawingSurface);
		
		Math.Point bUpper = this.BottomPointOfUpper;
		ret.AddPoint("BottomPointOfUpper", bUpper, drawingSurface);
		
		Math.Point rtUpper = this.RightTopPointOfUpper;
		ret.AddPoint("RightTopPointOfUpper", rtUpper, drawingSurface);
		
		Math.Point ltUpper = this.LeftTopPointOfUpper;
		ret.AddPoint("LeftTopPointOfUpper", ltUpper, drawingSurface);
		
		Math.Point lbUpper = this.LeftBottomPointOfUpper;
		ret.AddPoint("LeftBottomPointOfUpper", lbUpper, drawingSurface);
		
		Math.Point rbUpper = this.RightBottomPointOfUpper;
		ret.AddPoint("RightBottomPointOfUpper", rbUpper, drawingSurface);

		// Straight-part circle points, and their on-circle targets further down, are added only
		// when the matching straight length is non-zero.
		if (this.StraightOfLower != 0) {
		    Math.Point cPassLower = this.CenterPointOfPassLower;
			ret.AddPoint("CenterPointOfPassLower", cPassLower, drawingSurface);

			Math.Point rPassLower = this.RightPointOfPassLower;
			ret.AddPoint("RightPointOfPassLower", rPassLower, drawingSurface);
			
			Math.Point lPassLower = this.LeftPointOfPassLower;
			ret.AddPoint("LeftPointOfPassLower", lPassLower, drawingSurface);
			
			Math.Point tPassLower = this.TopPointOfPassLower;
			ret.AddPoint("TopPointOfPassLower", tPassLower, drawingSurface);
			
			Math.Point bPassLower = this.BottomPointOfPassLower;
			ret.AddPoint("BottomPointOfPassLower", bPassLower, drawingSurface);
		}
		if (this.StraightOfUpper != 0) {
		    Math.Point cPassUpper = this.CenterPointOfPassUpper;
			ret.AddPoint("CenterPointOfPassUpper", cPassUpper, drawingSurface);

			Math.Point rPassUpper = this.RightPointOfPassUpper;
			ret.AddPoint("RightPointOfPassUpper", rPassUpper, drawingSurface);
			
			Math.Point lPassUpper = this.LeftPointOfPassUpper;
			ret.AddPoint("LeftPointOfPassUpper", lPassUpper, drawingSurface);
			
			Math.Point tPassUpper = this.TopPointOfPassUpper;
			ret.AddPoint("TopPointOfPassUpper", tPassUpper, drawingSurface);
			
			Math.Point bPassUpper = this.BottomPointOfPassUpper;
			ret.AddPoint("BottomPointOfPassUpper", bPassUpper, drawingSurface);
		}


		Math.Point center = this.CenterPoint;
		ret.AddPoint("CenterPoint", center, drawingSurface);

		// The two end circles are always added as on-circle targets, under the OnLineOfLower and
		// OnLineOfUpper names.
		ret.AddOnLine("OnLineOfLower", this.primitive.ShapeOfLower, drawingSurface);
		Math.Circle c = this.primitive.ShapeOfUpper;
		ret.AddOnLine("OnLineOfUpper", c, drawingSurface);
		
		if (this.StraightOfUpper != 0) {
			c = this.primitive.ShapeOfPassUpper;
			ret.AddOnLine("OnLineOfPassUpper", c, drawingSurface);
		}
		if (this.StraightOfLower != 0) {
			c = this.primitive.ShapeOfPassLower;
			ret.AddOnLine("OnLineOfPassLower", c, drawingSurface);
		}

		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// トラッカー集合を作る
	/// </summary>
	/// <param name="drawingSurface">対象の描画面</param>
	/// <returns>トラッカー集合</returns>
	public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
		// Adds trackers in this order: a plane tracker on the upper center, radius trackers, axis
		// trackers on both centers, a rotate tracker and a move tracker. The names used here are
		// the ones ModifyOnPlane, ModifyRadiusOfCircle and ModifyOnAxis test for.
		Trackers ret = new Trackers();

		Math.Point basePoint;
		Tracker tracker;
		Matrix m;
		Math.Point vector;
		Math.Point vector1;
		Math.Point vector2;
		string name;

		// 上面の平面移動トラッカー作成
		basePoint = this.CenterPointOfUpper;
		vector = this.CenterPointOfUpper;
		vector1 = this.Vector;
		vector2 = vector;
		name = "CenterPointOfUpper";
		// The plane tracker is based on the upper center, with Normal for the plane and Vector as
		// its X direction. ModifyOnPlane adds its X and Y values to the offsets.
		tracker = base.CreateModifyOnPlaneTracker(drawingSurface,
				name, vector2, basePoint, this.Normal, vector1);
		ret.Add(tracker);
	
		m = drawingSurface.TransformMatrix;
		Math.Point normal = this.Normal * m;
		// A transformed normal with Z near zero means the axis lies in the screen plane. In that
		// case each circle gets two radius trackers along the view-derived direction, with two
		// extra true/false arguments. Otherwise each circle gets four, along ±Vector and ±YVector.
		if (Calc.IsNearZero(normal.Z)) {
			Math.Point vector5;
			Math.Point vector6;
			Math.Point vector7;
			Math.Point vector8;
			Math.Point vector9;

			Matrix rm = drawingSurface.TransformReverseMatrix;
			// vector is the direction perpendicular to the transformed normal, mapped back to
			// model space. vector6 to vector9 are the lower and upper points at minus and plus the
			// radius along it.
			vector = normal.Vertical() * rm;
			vector5 = vector * this.RadiusOfLower;
			vector6 = this.CenterPointOfLower - vector5;
			vector5 = vector * this.RadiusOfLower;
			vector7 = this.CenterPointOfLower + vector5;
			vector5 = vector * this.RadiusOfUpper;
			vector8 = this.CenterPointOfUpper - vector5;
			vector5 = vector * this.RadiusOfUpper;
			vector9 = this.CenterPointOfUpper + vector5;

			Math.Point newVector = this.Normal;
			vector1 = -vector;
			basePoint = this.CenterPointOfLower;
			name = "LeftPointOfLower";
			// Left trackers drag along -vector and right trackers along +vector. Each uses its
			// circle's center as base and the current radius as the starting value.
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name, vector6, basePoint,
							newVector, vector1, this.RadiusOfLower, true, false);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint = this.CenterPointOfLower;
			name = "RightPointOfLower";
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name, vector7, basePoint,
							newVector, vector, this.RadiusOfLower, true, false);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint = this.CenterPointOfUpper;
			name = "LeftPointOfUpper";
			vector1 = -vector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name, vector8, basePoint,
							newVector, vector1, this.RadiusOfUpper, true, false);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint = this.CenterPointOfUpper;
			name = "RightPointOfUpper";
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name, vector9, basePoint,
							newVector, vector, this.RadiusOfUpper, true, false);
			ret.Add(tracker);
		}
		else {
			Math.Point upVector;
			Math.Point newVector = this.Normal;
			Math.Point basePoint4 = this.CenterPointOfLower;
			Math.Point vector4 = this.TopPointOfLower;
			string name4 = "TopPointOfLower";
			// Each circle gets Top and Bottom along ±YVector and Left and Right along ±Vector.
			// Every name ends in Lower or Upper, which is how ModifyRadiusOfCircle picks the
			// circle to change.
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, this.YVector, this.RadiusOfLower);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfLower;
			vector4 = this.BottomPointOfLower;
			name4 = "BottomPointOfLower";
			upVector = -this.YVector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfLower);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfLower;
			vector4 = this.LeftPointOfLower;
			name4 = "LeftPointOfLower";
			upVector = -this.Vector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
				                     newVector, upVector, this.RadiusOfLower);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfLower;
			vector4 = this.RightPointOfLower;
			name4 = "RightPointOfLower";
			upVector = this.Vector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfLower);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfUpper;
			vector4 = this.TopPointOfUpper;
			name4 = "TopPointOfUpper";
			upVector = this.YVector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfUpper);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfUpper;
			vector4 = this.BottomPointOfUpper;
			name4 = "BottomPointOfUpper";
			upVector = -this.YVector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfUpper);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfUpper;
			vector4 = this.LeftPointOfUpper;
			name4 = "LeftPointOfUpper";
			upVector = -this.Vector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfUpper);
			ret.Add(tracker);

			newVector = this.Normal;
			basePoint4 = this.CenterPointOfUpper;
			vector4 = this.RightPointOfUpper;
			name4 = "RightPointOfUpper";
			upVector = this.Vector;
			tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface,
							name4, vector4, basePoint4,
							newVector, upVector, this.RadiusOfUpper);
			ret.Add(tracker);
		}

		basePoint = this.CenterPointOfUpper;
		// The upper axis tracker moves along Normal and is switched to Line mode when it exists;
		// the lower one moves along the reversed normal. Their names are the two ModifyOnAxis
		// accepts.
		tracker = base.CreateModifyOnAxisTracker(drawingSurface,
					"CenterPointOfUpper", this.CenterPointOfUpper,
					basePoint, this.Normal);
		if (tracker != null) {
			tracker.Mode = TrackerMode.Line;
		}
		ret.Add(tracker);
	
		basePoint = this.CenterPointOfLower;
		tracker = base.CreateModifyOnAxisTracker(drawingSurface,
					"CenterPointOfLower", this.CenterPointOfLower,
					basePoint, this.Normal * -1);
		ret.Add(tracker);

		Math.Point base1 = this.BasePoint;
		vector = this.Normal;
		vector1 = this.Vector;
		// The rotate tracker's starting angle comes from Normal and Vector through
		// GetRotateTrackerAngle. The rotate and move trackers both sit at BasePoint, so
		// ArrangeBaseID decides where they appear.
		double defaultAngle = base.GetRotateTrackerAngle(vector,
				 		vector1, null);
		tracker = base.CreateRotateTracker(drawingSurface,
				 		base1, defaultAngle);
		ret.Add(tracker);

		basePoint = this.BasePoint;
		tracker = base.CreateMoveTracker(drawingSurface,
				 		basePoint);
		ret.Add(tracker);
		
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>カレントサーフェース上に隠蔽用アイテムを作る</summary>
	/// <param name="drawingSurface">カレントサーフェース</param>
	/// <param name="gap">エンティティの間隔</param>
	/// <returns>カレントサーフェース上に隠蔽用アイテム</returns>
	public override HiddenEntity CreateHiddenEntity(
								IDrawingSurface drawingSurface, float gap) {
		// 生成失敗
		HiddenEntity ret = this.CreateBasicHiddenEntity(drawingSurface, gap);
		// Returns null when the base hidden entity cannot be built; otherwise the primitive adds
		// its own hidden items.
		if (ret == null) {
			return null;
		}
		
		// ドローエンティティにドローアイテムを追加する
		this.primitive.AddHiddenItemsToHiddenEntity(ret, drawingSurface);
				
		// 完成
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>カレントサーフェース上にシェーディングエンティティを作る</summary>
	/// <param name="shadingDocument">カレントドキュメント</param>
	/// <returns>カレントサーフェース上のシェーディングエンティティ</returns>
	public override ShadingEntity CreateShadingEntity(
											ShadingDocument shadingDocument) {
		//	生成失敗
		ShadingEntity ret = this.CreateBasicShadingEntity(shadingDocument);
		if (ret == null) {
			return null;
		}
		// In check mode, SetCGColor and the item add go through the object returned by Clone
		// rather than this.primitive. Otherwise the primitive adds its items directly with the
		// document's settings.
		if (this.CheckMode) {
			ValleLia.Primitives.Primitive p = this.primitive.Clone();
			System.Drawing.Color c = this.GetDisplayCheckColor();
			p.SetCGColor(c);
			p.AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
		}
		else {
			this.primitive.
				AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
		}
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// エンティティの包絡BOXを取得する
	/// </summary>
	/// <param name="drawingSurface">描画面の座標空間</param>
	/// <returns>包絡BOX</returns>
	public virtual Box GetBoundingBox(IDrawingSurface drawingSurface) {
		// The drawing surface argument is not used; both overloads return the primitive's bounding
		// box.
		return this.GetBoundingBox();
	}

	/// <summary>
	/// エンティティの包絡BOXを取得する
	/// </summary>
	/// <returns>包絡BOX</returns>
	public override Box GetBoundingBox() {
		Box ret = this.primitive.GetBoundingBox();
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// エンティティの可視判定を行う
	/// </summary>
	/// <param name="clipBox">ビューポートのクリップ領域</param>
	/// <returns>可視判定</returns>
	public override bool IntersectsViewportClipBox(
										ViewportClipBox clipBox) {
		// 基準点によるクリップ判定
		if (clipBox.IsCheckClipByBasePoint) {
			// When the clip box asks for base-point clipping, visibility depends only on whether
			// BasePoint lies inside the box.
			bool result = 
					clipBox.Intersects(this.BasePoint);
			GC.KeepAlive(this);
			return result;
		}

		bool unDecided = false;
		// If the IFC check reports that it handled the entity, the answer is the value it wrote
		// into unDecided. Otherwise the base-point test below decides.
		if (this.IntersectsViewportClipBoxOnIfcEntity(clipBox, ref unDecided)) {
			return unDecided;
		}

		Math.Point position = this.BasePoint;
		bool ret = clipBox.Intersects(position);
		GC.KeepAlive(this);
		return ret;
	}

	/// <summary>
	/// 別のエンティティが形状に近いかどうかを判定する
	/// </summary>
	/// <param name="entity">判定対象のエンティティ</param>
	/// <return>別のエンティティが形状に近いかどうか</return>
	public override bool IsNearShape(Entity entity) {
		CylinderLeanPrimitive pA;
		CylinderLeanPrimitive pB;

		// Only other CylinderLean entities can match. External entities are compared at their
		// placed positions by moving the Clone result by ExternalBasePoint, and shapes within
		// 0.001 count as near.
		CylinderLean c = entity as CylinderLean;
		if (c == null) {
			return false;
		}
		pA = this.primitive;
		pB = c.primitive;
		if (this.IsExternal) {
			pA = pA.Clone() as CylinderLeanPrimitive;
			Math.Point position = this.ExternalBasePoint;
			pA.Move(position);
		}
		if (c.IsExternal) {
			pB = pB.Clone() as CylinderLeanPrimitive;
			Math.Point position = c.ExternalBasePoint;
			pB.Move(position);
		}
		if (!pA.IsNear(pB, 0.001)) {
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// 経路情報の基準点を取得する
	/// </summary>
	/// <param name="connectCenter">引出し線基準が軸芯中心の場合はtrue、引力線基準がエッジ中心の場合はfalse</param>
	/// <returns>経路情報の基準点</returns>
	public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter) {
		return this.BasePoint;
	}
	
	/// <summary>
	/// 干渉検査時の法線方向を取得する
	/// </summary>
	/// <returns>干渉検査時の法線方向</returns>
	public override Math.Point GetInterferenceNormal() {
		return this.Normal;
	}
	
	/// <summary>
	/// 干渉検査時の配置ベクトルを取得する
	/// </summary>
	/// <returns>干渉検査時の配置ベクトル</returns>
	public override Math.Point GetInterferenceVector() {
		return this.Vector;
	}

	/// <summary>
	/// 移動する
	/// </summary>
	/// <param name="arg">移動の引数</param>
	public virtual void Move(MoveArg arg) {
		// Backup precedes each geometric transform, and the primitive does the actual work.
		this.Backup();
		this.primitive.Move(arg.MoveVector);
		GC.KeepAlive(this);
		return;
	}

	/// <summary>
	/// 回転する
	/// </summary>
	/// <param name="arg">回転の引数</param>
	public virtual void Rotate(RotateArg arg) {
		this.Backup();
		// Translating by -BasePoint, rotating, then translating back makes arg.BasePoint the
		// pivot. Example: with base (10,0,0), a 180-degree turn about Z takes (20,0,0) to (0,0,0).
		Math.Point p = -arg.BasePoint;
		this.primitive.Move(p);
		this.primitive.Rotate(arg.RotateMatrix);
		this.primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
		return;
	}
	
	/// <summary>
	/// 拡大縮小する
	/// </summary>
	/// <param name="arg">拡大の引数</param>
	public virtual void Scale(ScaleArg arg) {
		this.Backup();
		// Same pivot pattern: a uniform factor of 2 about base (10,0,0) takes (20,0,0) to
		// (30,0,0).
		Math.Point p = -arg.BasePoint;
		this.primitive.Move(p);
		this.primitive.Scale(arg.Scale);
		this.primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
		return;
	}
	
	/// <summary>
	/// 反転する
	/// </summary>
	/// <param name="arg">反転の引数</param>
	public virtual void Reverse(ReverseArg arg) {
		this.Backup();
		// Mirroring by the per-axis flags is also done about arg.BasePoint, using the same
		// translate, reverse, translate sequence.
		Math.Point p = -arg.BasePoint;
		this.primitive.Move(p);
		this.primitive.Reverse(arg.ReverseX, arg.ReverseY, 
												arg.ReverseZ);
		this.primitive.Move(arg.BasePoint);
		GC.KeepAlive(this);
		return;
	}
	
	/// <summary>
	/// 計測点を移動する
	/// </summary>
	/// <param name="arg">計測の引数</param>
	/// <return>計測点を移動できたかを返す</return>
	public virtual bool MeasureMove(MeasureArg arg) {
		// The two point names are resolved through GetParameter and parsed with Math.Point.Parse,
		// so only names GetParameter formats as points work. The labels, tested by their endings,
		// choose what is measured. Identical names are refused before Backup.
		double dep = 0;
		Math.Point basePoint;
		Math.Point movePoint;
		double radius = 0;

		//同じ点は移動しない
		if (arg.BasePointName == arg.MovePointName) {
			GC.KeepAlive(this);
			return false;
		}
		this.Backup();
		string value = null;
		if (!this.GetParameter(arg.BasePointName, ref value)) {
			GC.KeepAlive(this);
			return false;
		}
		basePoint = Math.Point.Parse(value);
		if (!this.GetParameter(arg.MovePointName, ref value)) {
			GC.KeepAlive(this);
			return false;
		}
		movePoint = Math.Point.Parse(value);

		// Two points on the lower circle: MeasureMoveCircle updates c by ref, and its radius and
		// center are written back to ShapeOfLower.
		if (arg.BasePointLabel.EndsWith("OfLower")) {
			if (arg.MovePointLabel.EndsWith("OfLower")) {
				Math.Circle c = this.primitive.ShapeOfLower;
				if (!arg.MeasureMoveCircle(ref c, basePoint,
									movePoint)) {
					GC.KeepAlive(this);
					return false;
				}
				this.primitive.ShapeOfLower.Radius = c.Radius;
				this.primitive.ShapeOfLower.Center = c.Center;
				return true;
			}
		}
		// Two points on the upper circle: the new radius goes to RadiusOfUpper. Any change of
		// center is applied to the lower center, which translates the entity, because the upper
		// center has no setter on the primitive here.
		if (arg.BasePointLabel.EndsWith("OfUpper")) {
			if (arg.MovePointLabel.EndsWith("OfUpper")) {
				Math.Circle c = this.primitive.ShapeOfUpper;
				if (!arg.MeasureMoveCircle(ref c, basePoint,
									movePoint)) {
					GC.KeepAlive(this);
					return false;
				}
				this.primitive.RadiusOfUpper = c.Radius;
				Math.Point inspectPoint4 = c.Center - this.primitive.ShapeOfUpper.Center;
				this.primitive.ShapeOfLower.Center += inspectPoint4;
				return true;
			}
		}
		// One point on each end changes the depth. When the moving point is on the lower end, the
		// lower center also shifts along Normal by the old depth minus the new one. Example: depth
		// 100 measured as 80 moves the lower center 20 along Normal.
		if ((arg.BasePointLabel.EndsWith("OfLower") &&
			 arg.MovePointLabel.EndsWith("OfUpper")) ||
				(arg.BasePointLabel.EndsWith("OfUpper") &&
				 arg.MovePointLabel.EndsWith("OfLower"))) {
			Math.Circle c = this.primitive.ShapeOfLower;
			if (!arg.MeasureMoveDepth(c, ref dep, basePoint,
								movePoint, false)) {
				GC.KeepAlive(this);
				return false;
			}
			if (arg.MovePointLabel.EndsWith("OfLower")) {
				Math.Point moveVector = this.Normal * (this.Depth - dep);
				this.primitive.ShapeOfLower.Center += moveVector;
			}
			this.primitive.Depth = dep;
			return true;
		} else if ((arg.BasePointLabel.EndsWith("CenterPoint") &&
					arg.MovePointLabel.StartsWith("CenterPointO")) ||
				(arg.BasePointLabel.StartsWith("CenterPointO") &&
				 arg.MovePointLabel.EndsWith("CenterPoint"))) {
			// Between the midpoint CenterPoint and an end center (any name starting with
			// CenterPointO), the measured value is half the depth, so the new depth is twice it.
			// Example: depth 100 and a measured 30 give depth 60. A CenterPoint base then shifts
			// the lower center (100 - 60) / 2 = 20 along Normal, an upper-center base shifts it
			// the full 40, and a lower-center base does not shift it.
			Math.Circle c = this.primitive.ShapeOfLower;
			if (!arg.MeasureMoveDepth(c, ref radius, basePoint,
								movePoint, false)) {
				GC.KeepAlive(this);
				return false;
			}
			if (arg.BasePointLabel.EndsWith("CenterPoint")) {
				Math.Point moveVector = 
								this.Normal * (this.Depth - radius * 2) / 2;
				this.primitive.ShapeOfLower.Center += moveVector;
			}
			else if (arg.BasePointLabel.EndsWith("OfUpper")) {
				Math.Point moveVector = this.Normal * (this.Depth - radius * 2);
				this.primitive.ShapeOfLower.Center += moveVector;
			}
			this.primitive.Depth = radius * 2;
			return true;
		}
		// Label pairs matching none of the patterns above return false after Backup has already
		// run.
		return false;
	}
	

	/// <summary>
	/// プリミティブの配列を作る
	/// </summary>
	/// <returns>プリミティブの配列</returns>
	public virtual PrimitiveList CreatePrimitiveList() {
		// Returns a one-element list holding the result of primitive.Clone, not the primitive
		// field itself.
		PrimitiveList prms = new PrimitiveList();
		prms.Add(this.primitive.Clone());
		GC.KeepAlive(this);
		return prms;
	}

	/// <summary>
	/// 軸制限を伴う移動
	/// 傾斜円柱の中心を移動する
	/// </summary>
	/// <param name="arg">軸制限を伴う移動引数</param>
	public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {
		this.Backup();
		// The double negation reduces to: the name is CenterPointOfUpper or CenterPointOfLower.
		// Any other name leaves the geometry as it was after Backup.
		if (!(arg.Name != "CenterPointOfUpper" && arg.Name != "CenterPointOfLower")) {
			// arg.Value is the new depth from the dragged end. Calc.GetAboveMinimumValue with
			// false bounds it, and it is then raised to at least the straight-part sum to keep
			// CheckParameters' rule. Dragging the lower end also shifts the lower center by the
			// old depth minus the new one along Normal. Example: 100 to 80 moves it 20.
			if (!arg.basePointIsCenter) {
				double value = arg.Value;
				double dep = Calc.GetAboveMinimumValue(false, this.Depth, value);
				if (dep < this.StraightOfLower + this.StraightOfUpper) {
					dep = this.StraightOfLower + this.StraightOfUpper;
				}
				if (arg.Name == "CenterPointOfLower") {
					Math.Point position = this.Normal * (this.Depth - dep);
					this.primitive.ShapeOfLower.Center += position;
				}
				this.primitive.Depth = dep;
				GC.KeepAlive(this);
			} else {
				// With a center base, arg.Value is half the depth, so it is doubled, and the lower
				// center moves by half the change. Example: value 40 gives depth 80 from 100, and
				// the lower center moves 10 along Normal.
				double value = arg.Value * 2;
				double dep = Calc.GetAboveMinimumValue(false, this.Depth, value);
				if (dep < this.StraightOfLower + this.StraightOfUpper) {
					dep = this.StraightOfLower + this.StraightOfUpper;
				}
				Math.Point position = this.Normal * ((this.Depth - dep) * 0.5);
				this.primitive.ShapeOfLower.Center += position;
				this.primitive.Depth = dep;
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// 円の半径を変更する
	/// </summary>
	/// <param name="arg">円の半径を変更する引数</param>
	public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg) {
		this.Backup();
		// The radius is rounded with Calc.RoundEntity, and the circle is chosen by the tracker
		// name's ending, Lower or Upper. The value must pass IsValidValue against the opposite
		// radius, or nothing changes.
		double newRadius = Calc.RoundEntity(arg.Radius);
		if (arg.Name.EndsWith("Lower")) {
			if (this.IsValidValue(this.primitive.RadiusOfUpper, newRadius)) {
				// The lower center moves by arg.Vector times the radius change, minus the lower
				// Normal scaled by that vector's Math.Point.Valvavan with Normal. The offsets are
				// then reduced by the shift's Valvavan with the lower Vector and YVector. Example:
				// radius 50 to 60 starts from a shift of 10 times arg.Vector.
				if (arg.IsBaseOppositePoint) {
					Math.Point moveVector = arg.Vector *
									(newRadius - this.primitive.ShapeOfLower.Radius);
					moveVector -=
						this.primitive.ShapeOfLower.Normal *
						Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, moveVector);
					this.primitive.ShapeOfLower.Center += moveVector;
					CylinderLeanPrimitive p = this.primitive;
					double value = p.OffsetOfXVector;
					p.OffsetOfXVector =
						value - Math.Point.Valvavan(p.ShapeOfLower.Vector, moveVector);
					p = this.primitive;
					value = p.OffsetOfYVector;
					p.OffsetOfYVector =
						value - Math.Point.Valvavan(p.ShapeOfLower.YVector, moveVector);
				}
				this.primitive.ShapeOfLower.Radius = newRadius;
			}
		} else if (arg.Name.EndsWith("Upper")) {
			if (this.IsValidValue(this.primitive.ShapeOfLower.Radius, newRadius)) {
				// For the upper circle no center moves. arg.Vector times the radius change is
				// added to the offsets through its Valvavan with the lower Vector and YVector.
				if (arg.IsBaseOppositePoint) {
					Math.Point moveVector = arg.Vector * (newRadius - this.primitive.RadiusOfUpper);
					CylinderLeanPrimitive p = this.primitive;
					double value = p.OffsetOfXVector;
					p.OffsetOfXVector =
						Math.Point.Valvavan(this.primitive.ShapeOfLower.Vector, moveVector) + value;
					p = this.primitive;
					value = p.OffsetOfYVector;
									p.OffsetOfYVector =
										Math.Point.Valvavan(this.primitive.ShapeOfLower.YVector, moveVector) + value;
				}
				this.primitive.RadiusOfUpper = newRadius;
			}
		}
	}

	/// <summary>
	/// 平面上におけるトラッカー移動
	/// 傾斜円柱の上部円の中心位置の移動を行う
	/// </summary>
	/// <param name="arg">平面上におけるトラッカー移動位置の引数</param>
	public virtual void ModifyOnPlane(ModifyOnPlaneArg arg) {
		this.Backup();
		// Only the upper-center plane tracker is handled. Its X and Y values are added to the
		// offsets, which changes the lean and LeanAngle without touching the lower center.
		if (arg.Name == "CenterPointOfUpper") {
			CylinderLeanPrimitive p = this.primitive;
			p.OffsetOfXVector += arg.XValue;
			p = this.primitive;
			p.OffsetOfYVector += arg.YValue;
		}
	}

	/// <summary>
	/// 平面上プリミティブ高光線フラグを取得・設定する
	/// </summary>
	public virtual ushort PrimitiveHL_Flags {
		get {
			ushort ret = this.primitive.HL_Flags;
			GC.KeepAlive(this);
			return ret;
		}
		set {
			// Compared with the getter before Backup, like the pen setters.
			if (this.PrimitiveHL_Flags != value) {
				this.Backup();
				this.primitive.HL_Flags = value;
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// シェーディングアルファ属性を取得・設定する
	/// </summary>
	public virtual ShadingSettings.AlphaTypes ShadingAlphaType {
		get {
			ShadingSettings.AlphaTypes ret = this.primitive.ShadingAlphaType;
			GC.KeepAlive(this);
			return ret;
		}
		set {
			if (this.primitive.ShadingAlphaType != value) {
				this.Backup();
				this.primitive.ShadingAlphaType = value;
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 平面上ストレッチの差分移動を行う
	/// </summary>
	/// <param name="arg">ストレッチ移動の引数</param>
	public virtual void Stretch(StretchArg arg) {
		// The viewport comes from arg.DrawingSurface. Edge points built for it are tested against
		// the selection range, and the resulting flags feed GetStretchType. Backup runs only when
		// at least one stretch code results, so a selection that catches none leaves the entity
		// unchanged.
		Viewport viewport = arg.DrawingSurface as Viewport;
		PointArray edgePoints;
		bool[] cornerFlag;
		Int32Collection stretchTypes;
		AxisStretch axisStretch;

		edgePoints = this.GetCylinderLeanEdgePoints(viewport);
		cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(edgePoints);
		axisStretch = AxisStretch.None;

		stretchTypes = this.GetStretchType(viewport, cornerFlag, ref axisStretch);
		if (stretchTypes.Count > 0) {
			this.Backup();
			this.CylinderLeanStretch(arg, viewport, axisStretch, stretchTypes);
		}
	}

	//***************
	//**** 内部クラス
	//***************
	/// <summary>
	/// 軸伸縮方向を指定する列挙型
	/// </summary>
	public enum AxisStretch {
		/// <summary>
		/// None is the starting state in Stretch. GetStretchType sets Lower or Upper when a whole
		/// end circle is selected, and upgrades to an Edge variant when a side point on the other
		/// circle is selected too.
		/// </summary>
		None,    // 伸縮しない
		Upper,   // 上面の面
		Lower,   // 下面の面
		Upper_LwEdge,   // 上面のエッジ
		Lower_UpEdge    // 下面のエッジ
	}
}
}
