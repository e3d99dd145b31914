/*
 * Models a double-bar light-gauge steel member as a CommonEntity that keeps all of its geometry
 * and styling in one private SteelOfLipType primitive. Its properties expose that primitive
 * through setters that round, compare, call Backup and then write the primitive. Corner, lip and
 * midpoint properties read fixed indices of the primitive's Edges list, and GetLine, GetParameter,
 * CreateSearchPoints and GetMeasureIDs build named points and lines on top of them. Heights are
 * turned into floor-relative values through FloorHeightSetting and a stored or derived base floor
 * name. Drawing, export and hidden-line output go through GetPrimitives, which clips the primitive
 * along its axis and returns trimmed clones, while shading uses the primitive uncut. Move, rotate,
 * scale and reverse transform the primitive about the argument's base point, while stretch and
 * axis edits resize it through Depth, the heights and BasePoint.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using PIT = ValleLia.Primitives.SteelOfLipType.CutTypeFlag;
using VCBOX = ValleLia.Drawing.ViewportClipBox;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture {
	/// <summary>軽天材に使用するダブルバーの製品サイズのソードです</summary>
	[Serializable]
	public class LightGaugeSteelOfWBarType : CommonEntity, IMove, IRotate, IScale, IReverse
		, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IRoute, IRouteInfomation
		, IFrameRoute, IBaseFloorName, IStretch {
		#region Constructor

		/// <summary>軽天材ダブルバー型を作成します</summary>
		public LightGaugeSteelOfWBarType() {
			// The primitive is created once here and never replaced; Copy and Read fill it in
			// place, and every property and method dereferences it.
			primitive = new SteelOfLipType();
		}

		#endregion

		#region Properties

		/// <summary>軸方向ベクトルに垂直な法線ベクトルを表す点を取得します</summary>
		public Point Normal { get { return primitive.YVector; } }
		/// <summary>軸方向ベクトルを表す点を取得または設定します</summary>
		public Point Vector {
			// The entity's axis is the primitive's Normal negated, its YVector is the primitive's
			// Vector negated, and its Normal is the primitive's YVector, so setters negate again
			// before writing.
			get { return -primitive.Normal; }
			set {
				// The equality test comes before Backup so that assigning the current value
				// records no Backup and leaves the primitive untouched; the other setters follow
				// the same pattern.
				if (this.Vector == value) return;
				Backup();
				primitive.Normal = -value;
			}
		}
		/// <summary>法線ベクトルを表す点を取得または設定します</summary>
		public Point YVector {
			// Reads and writes the primitive's Vector with the sign flipped, matching the negation
			// used by Vector.
			get { return -primitive.Vector; }
			set {
				if (this.YVector == value) return;
				Backup();
				primitive.Vector = -value;
			}
		}
		/// <summary>線描の色を取得または設定します</summary>
		public override short PenColor {
			get { return primitive.PenColor; }
			set { if (primitive.PenColor != value) { Backup(); primitive.PenColor = value; } }
		}
		/// <summary>線描の太さを取得または設定します</summary>
		public override short PenWidth {
			get { return primitive.PenWidth; }
			set { if (primitive.PenWidth != value) { Backup(); primitive.PenWidth = value; } }
		}
		/// <summary>線描のパターンを取得または設定します</summary>
		public override short PenPattern {
			get { return primitive.PenPattern; }
			set { if (primitive.PenPattern != value) { Backup(); primitive.PenPattern = value; } }
		}
		/// <summary>ハッチングパターンを取得または設定します</summary>
		public override short HatchStyle {
			get { return primitive.HatchStyle; }
			set {
				if (primitive.HatchStyle != value) {
					Backup();
					primitive.HatchStyle = value;
					// Changing the style also resets the pitch to the style's table pitch from
					// Application.HatchStyles, so any custom pitch is dropped.
					primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				}
			}
		}
		/// <summary> ハッチングパターンのハッチングタイプを取得または設定します</summary>
		public override short HatchStyleType {
			get { return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle); }
			set {
				// The requested type is mapped, together with the current effective HatchPitch, to
				// the nearest style ID, and only a different ID is stored.
				var hatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (primitive.HatchStyle != hatchStyle) {
					Backup();
					primitive.HatchStyle = hatchStyle;
					var priminative = this.primitive;
					var priminativeHatchStyle = priminative.HatchStyle;
					// A positive style whose stored pitch is below 0.1 gets that style's table
					// pitch written in, so the primitive never keeps a positive style with an
					// unset pitch after this setter.
					if (priminativeHatchStyle > 0 && priminative.HatchPitch < 0.1f)
						primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(priminativeHatchStyle);
				}
			}
		}
		/// <summary>ハッチングパターンのハッチ間隔(mm)を取得または設定します</summary>
		public override float HatchPitch {
			get {
				var result = this.primitive;
				var hatchPitch = result.HatchPitch;
				// A stored pitch below 0.1 counts as unset, so the getter falls back to the table
				// pitch of the current style instead of returning the raw value.
				if (hatchPitch < 0.1f) {
					short hatchStyle = result.HatchStyle;
					hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				return hatchPitch;
			}
			set {
				// Values below 0.1 are ignored, matching the getter's unset threshold, so a pitch
				// that reads back as unset can never be stored.
				if (primitive.HatchPitch != value && !(value < 0.1f)) {
					this.Backup();
					primitive.HatchPitch = value;
					// After the pitch changes the style ID is resolved again from the current type
					// and the new pitch, so style and pitch stay a matching pair.
					primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
				}
			}
		}
		/// <summary>ハッチングパターンのハッチ線描太さを取得または設定します</summary>
		public override short HatchWidth {
			get {
				var result = this.primitive.HatchWidth;
				// A stored width of 0 is reported as 1, and the setter below ignores 0, so callers
				// always see a width of at least 1 from a zero store.
				if (result == 0)
					result = 1;
				return result;
			}
			set { if (primitive.HatchWidth != value && value != 0) { Backup(); primitive.HatchWidth = value; } }
		}
		/// <summary>描画の各種設定を取得または設定します</summary>
		public override PaintFlags Paint {
			get { return primitive.Paint; }
			set { if (primitive.Paint != value) { Backup(); primitive.Paint = value; } }
		}
		/// <summary>CG色を取得または設定します</summary>
		public override uint CGColor {
			get { return this.primitive.CGColor; }
			set { if (primitive.CGColor != value) { Backup(); primitive.CGColor = value; } }
		}
		/// <summary>軸方向の長さを取得または設定します</summary>
		public double Depth {
			// Length is read from the primitive's bounding box, which can differ from the
			// primitive's own Depth field used by GetClipBaseLine and GetPrimitives.
			get { return primitive.GetBoundingBox().Depth; }
			set {
				// The value is rounded before the comparison, so a request that rounds to the
				// current length is a no-op without Backup.
				value = Calc.RoundEntity(value);
				if (this.Depth != value) {
					Backup();
					primitive.Depth = value;
					// After the write the bounding-box depth is read again and the gap to the
					// requested value is added to the primitive's depth. Example: asking for 1000
					// when the box then reports 1006 gives a gap of -6, so the primitive depth
					// drops by 6.
					var diff = value - this.Depth;
					var p = this.primitive;
					p.Depth = p.Depth + diff;
				}
			}
		}
		/// <summary>板厚を取得または設定します</summary>
		public double Thickness {
			get { return primitive.Thickness; }
			set {
				// Thickness, HeightA, HeightB and HeightLip are rounded with Calc.RoundEntity
				// before comparison, so only rounded values reach the primitive.
				value = Calc.RoundEntity(value);
				if (primitive.Thickness != value) {
					Backup();
					primitive.Thickness = value;
				}
			}
		}
		/// <summary>Z方向の高さを取得または設定します</summary>
		public double HeightA {
			get { return primitive.HeightA; }
			set {
				value = Calc.RoundEntity(value);
				if (HeightA != value) {
					Backup();
					primitive.HeightA = value;
				}
			}
		}
		/// <summary>Z方向の高さを取得または設定します</summary>
		public double HeightB {
			get { return primitive.HeightB; }
			set {
				value = Calc.RoundEntity(value);
				if (primitive.HeightB != value) {
					Backup();
					primitive.HeightB = value;
				}
			}
		}
		/// <summary>Z方向のリップ部の高さを取得または設定します</summary>
		public double HeightLip {
			get { return primitive.HeightLip; }
			set {
				value = Calc.RoundEntity(value);
				if (primitive.HeightLip != value) {
					Backup();
					primitive.HeightLip = value;
				}
			}
		}
		/// <summary>設置高さを取得または設定します</summary>
		public double Interval {
			get {
				var result = Point.ZVector;
				// The angle between the axis and world Z decides the mode: an axis near 0 or 180
				// degrees from Z is vertical and uses the base point's height, any other axis uses
				// the highest corner through IntervalFromTop.
				var angle = Point.Angle(this.Vector, result);
				if (Calc.IsNearZero(angle) || Calc.IsNearValue(angle, 180.0))
					return FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
				return this.IntervalFromTop;
			}
			set {
				Backup();
				var vector = Point.ZVector;
				var angle = Point.Angle(this.Vector, vector);
				if (Calc.IsNearZero(angle) || Calc.IsNearValue(angle, 180.0))
					primitive.BasePoint.Z = primitive.BasePoint.Z + (value - this.Interval);
				else
					this.IntervalFromTop = value;
			}
		}
		/// <summary>上面から見た時の設置高さを取得または設定します</summary>
		public double IntervalFromTop {
			get {
				// Scans the eight corners of PointArray for the largest Z and converts it to a
				// floor-relative height through the base floor name.
				var point = this.PointArray[0];
				for (int i = 1; i < 8; i++) {
					var point2 = this.PointArray[i];
					if (point.Z < point2.Z)
						point = this.PointArray[i];
				}
				return FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
			}
			set {
				value = Calc.RoundEntity(value);
				this.Backup();
				// The current top height is read before the shift, so the base point moves by
				// exactly the difference, rounded request minus current. Example: top at 2800 and
				// request 3000 raise every point by 200.
				this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + (value - this.IntervalFromTop);
			}
		}
		/// <summary>下面から見た時の設置高さを取得または設定します</summary>
		public double IntervalFromBottom {
			get {
				// Same scan as IntervalFromTop but keeping the smallest Z, giving the underside
				// height relative to the floor.
				var point = this.PointArray[0];
				for (int i = 1; i < 8; i++) {
					var point2 = this.PointArray[i];
					if (point.Z > point2.Z)
						point = this.PointArray[i];
				}
				return FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
			}
			set {
				value = Calc.RoundEntity(value);
				this.Backup();
				// Shifts the whole member vertically so its lowest corner lands at the rounded
				// requested height.
				this.primitive.BasePoint.Z = this.primitive.BasePoint.Z + (value - this.IntervalFromBottom);
			}
		}
		/// <summary>基礎床名を取得または設定します</summary>
		public virtual string BaseFloorName {
			get {
				var _result = this.baseFloorName;
				// With no stored name, the name is derived from the base point's height through
				// FloorHeightSetting; the result is not written back, so the derived name follows
				// the member until a name is set explicitly.
				if (string.IsNullOrEmpty(_result)) {
					var height = 0.0;
					this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref _result, ref height);
				}
				return _result;
			}
			// Setting a name stores it and stops the height-based lookup; Write and Copy carry
			// only this stored field, not a derived name.
			set { if (this.baseFloorName == value) return; this.Backup(); this.baseFloorName = value; }
		}

		public string LightGaugeSteelSize {
			get {
				// The size table's H is filled from HeightB and its B from HeightA; the setter
				// below maps them back the same way, so a string round-trips to the same heights.
				var _result = new LightGaugeSteelSizeTable.Item();
				_result.H = HeightB;
				_result.B = HeightA;
				_result.Lip = HeightLip;
				_result.T = Thickness;
				return _result.ToDisplayString();
			}
			set {
				// Each part is assigned through its property, so each is rounded and can record
				// its own Backup.
				var _result = ValleLia.Tools.LightGaugeSteelSizeTable.Item.Parse(value);
				HeightA = _result.B;
				HeightB = _result.H;
				HeightLip = _result.Lip;
				Thickness = _result.T;
			}
		}

		public bool HaveBrokenLine {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return primitive.HaveBrokenLine; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { if (primitive.HaveBrokenLine != value) { Backup(); primitive.HaveBrokenLine = value; } }
		}

		/// <summary>部品名として整形されたアイテム名を取得します</summary>
		public string FormatedItemName {
			get {
				// The name format comes from settings, with GetDefaultItemNameLinkText as the
				// fallback, and is then filled with this entity's property values.
				var _format = Settings.GetString("StaticSettings.Architecture.NameFormatWBarLightGaugeSteel"
					, GetDefaultItemNameLinkText());
				return GetPropertyTextByFormat(_format);
			}
		} 
			
		/// <summary>部品名として整形されたサイズ文字列を取得します</summary>
		public string FormatedSize {
			get {			
				var _head = "ダブルバー";
				var _delimiter = "\u3000";
				var _sizeDelimiter = "×";
				var _sizeDelimiter2 = "×";
				var _sizeDelimiterLast = "t";
				var _result = _head + _delimiter + HeightB + _sizeDelimiter2 + HeightA + _sizeDelimiter + Thickness + _sizeDelimiterLast;
				return _result;				
			}
		}

		#endregion

		#region Calculating Properties

		/// <summary>基準点を取得または設定します</summary>
		public override Point BasePoint {
			get { return primitive.BasePoint; }
			// Setting the base point translates the primitive as stored by SteelOfLipType; an
			// equal point is ignored without Backup.
			set { if (primitive.BasePoint == value) return; Backup(); primitive.BasePoint = value; }
		}
		/// <summary>端点の配列を取得します</summary>
		public PointArray PointArray {
			get {
				// The eight corners are added in a fixed order, lower left top, left bottom, right
				// top, right bottom, then the same four of the upper part; IntervalFromTop and
				// IntervalFromBottom scan exactly indices 0 to 7.
				var result = new PointArray();
				var leftTopPointOfLower = this.LeftTopPointOfLower;
				result.Add(leftTopPointOfLower);
				var leftBottomPointOfLower = this.LeftBottomPointOfLower;
				result.Add(leftBottomPointOfLower);
				var rightTopPointOfLower = this.RightTopPointOfLower;
				result.Add(rightTopPointOfLower);
				var rightBottomPointOfLower = this.RightBottomPointOfLower;
				result.Add(rightBottomPointOfLower);
				var leftTopPointOfUpper = this.LeftTopPointOfUpper;
				result.Add(leftTopPointOfUpper);
				var leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
				result.Add(leftBottomPointOfUpper);
				var rightTopPointOfUpper = this.RightTopPointOfUpper;
				result.Add(rightTopPointOfUpper);
				var rightBottomPointOfUpper = this.RightBottomPointOfUpper;
				result.Add(rightBottomPointOfUpper);
				return result;
			}
		}
		/// <summary>下側の左上の端点を取得します</summary>
		public Point LeftTopPointOfLower {
			// The corner and lip properties below read fixed indices of the primitive's Edges
			// list; the index layout is defined by SteelOfLipType, so a change there must be
			// mirrored here and in GetLine.
			get { return primitive.Edges[15]; }
		}
		/// <summary>下側の左下の端点を取得します</summary>
		public Point LeftBottomPointOfLower {
			get { return primitive.Edges[16]; }
		}
		/// <summary>下側の右上の端点を取得します</summary>
		public Point RightTopPointOfLower {
			get { return primitive.Edges[3]; }
		}
		/// <summary>下側の右下の端点を取得します</summary>
		public Point RightBottomPointOfLower {
			get { return primitive.Edges[4]; }
		}
		/// <summary>上側の左上の端点を取得します</summary>
		public Point LeftTopPointOfUpper {
			get { return primitive.Edges[14]; }
		}
		/// <summary>上側の左下の端点を取得します</summary>
		public Point LeftBottomPointOfUpper {
			get { return primitive.Edges[13]; }
		}
		/// <summary>上側の右上の端点を取得します</summary>
		public Point RightTopPointOfUpper {
			get { return primitive.Edges[2]; }
		}
		/// <summary>上側の右下の端点を取得します</summary>
		public Point RightBottomPointOfUpper {
			get { return primitive.Edges[1]; }
		}
		/// <summary>下側の右リップ内寄りの端点を取得します</summary>
		public Point LipRightPointOfLower {
			get { return primitive.Edges[5]; }
		}
		/// <summary>下側の左リップ内寄りの端点を取得します</summary>
		public Point LipLeftPointOfLower {
			get { return primitive.Edges[17]; }
		}
		/// <summary>上側の右リップ内寄りの端点を取得します</summary>
		public Point LipRightPointOfUpper {
			get { return primitive.Edges[0]; }
		}
		/// <summary>上側の左リップ内寄りの端点を取得します</summary>
		public Point LipLeftPointOfUpper {
			get { return primitive.Edges[12]; }
		}
		/// <summary>フランジ上下幅の中央点を取得します</summary>
		public Point BottomPointOfUpper {
			// These three points are midpoints of the named corner pairs, used as parameters and
			// as handle names in ModifyOnAxis.
			get { return (LeftBottomPointOfUpper + RightBottomPointOfUpper) / 2.0; }
		}
		/// <summary>フランジ上下幅の中央点を取得します</summary>
		public Point TopPointOfLower {
			get { return (LeftTopPointOfLower + RightTopPointOfLower) / 2.0; }
		}
		/// <summary>フランジ上下幅の中央点を取得します</summary>
		public Point BottomPointOfLower {
			get { return (LeftBottomPointOfLower + RightBottomPointOfLower) / 2.0; }
		}
		/// <summary>フランジ左右幅の中央点を取得します</summary>
		public Point LeftPoint {
			// LeftPoint and RightPoint are the middles of the left and right sides between the
			// upper and lower parts; CreateTrackers places the axis handles there.
			get { return (LeftBottomPointOfUpper + LeftTopPointOfLower) * 0.5; }
		}
		/// <summary>フランジ左右幅の中央点を取得します</summary>
		public Point RightPoint {
			get { return (RightBottomPointOfUpper + RightTopPointOfLower) * 0.5; }
		}
		public Point get_OnLineTopOfLowerPoint(double interpolater) {
			var start = this.RightTopPointOfLower;
			// Each get_OnLine method interpolates with Line.Lerp between two corners of one side,
			// starting from the corner given first and heading to the second.
			var result = Line.Lerp(this.LeftTopPointOfLower, start, interpolater);
			return result;
		}

		public Point get_OnLineBottomOfLowerPoint(double interpolater) {
			var start = this.RightBottomPointOfLower;
			var result = Line.Lerp(this.LeftBottomPointOfLower, start, interpolater);
			return result;
		}
		public Point get_OnLineLeftOfLowerPoint(double interpolater) {
			var end = LeftBottomPointOfLower;
			var result = Line.Lerp(LeftTopPointOfLower, end, interpolater);
			return result;
		}
		public Point get_OnLineRightOfLowerPoint(double interpolater) {
			var start = RightBottomPointOfLower;
			var result = Line.Lerp(RightTopPointOfLower, start, interpolater);
			return result;
		}
		public Point get_OnLineTopOfUpperPoint(double interpolater) {
			var start = RightTopPointOfUpper;
			var result = Line.Lerp(LeftTopPointOfUpper, start, interpolater);
			return result;
		}
		public Point get_OnLineBottomOfUpperPoint(double interpolater) {
			var start = RightBottomPointOfUpper;
			var result = Line.Lerp(LeftBottomPointOfUpper, start, interpolater);
			return result;
		}
		public Point get_OnLineLeftOfUpperPoint(double interpolater) {
			var result = Line.Lerp(LeftTopPointOfUpper, LeftBottomPointOfUpper, interpolater);
			return result;
		}
		public Point get_OnLineRightOfUpperPoint(double interpolater) {
			var end = RightBottomPointOfUpper;
			var result = Line.Lerp(RightTopPointOfUpper, end, interpolater);
			return result;
		}
		public Point get_OnLineLeftTopPoint(double interpolater) {
			var result = Line.Lerp(LeftTopPointOfUpper, LeftTopPointOfLower, interpolater);
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[double interpolater] {
			get {
				// The indexer, exposed as OnLineRightTopPoint, interpolates from the upper right
				// top corner towards the lower right top corner.
				var end = RightTopPointOfLower;
				var result = Line.Lerp(RightTopPointOfUpper, end, interpolater);
				return result;
			}
		}
		/// <summary>開始座標を取得します</summary>
		public virtual Point StartPoint {
			get {
				// Starts at BasePoint, goes half of Depth back along Vector, half of HeightB
				// against YVector and half of HeightA against Normal.
				var normal = this.Normal * this.HeightA * 0.5;
				var yvector = this.YVector * this.HeightB * 0.5;
				var vector = this.Vector * this.Depth * 0.5;
				var result = this.BasePoint - (vector + yvector) - normal;
				return result;
			}
		}
		/// <summary>終了座標を取得します</summary>
		public virtual Point EndPoint {
			get {
				var normal = this.Normal * this.HeightA * 0.5;
				var yvector = this.YVector * this.HeightB * 0.5;
				var vector = this.Vector * this.Depth * 0.5;
				// Differs from StartPoint only along Vector, so the two points are exactly Depth
				// apart; Stretch and route code rely on this.
				var result = this.BasePoint + (vector - yvector) - normal;
				return result;
			}
		}

		/// <summary>
		/// GetPrimitives passes this cut type to GetClipLineResult.
		/// </summary>
		public override ViewportClip.CutTypes ClipCutType => ViewportClip.CutTypes.CutByLine;

		#endregion

		#region Non-public methods

		/// <summary>鋼材最小長さ(標準鋼材の最小長さ)をマイナス強度を除去して返す</summary>
		/// <returns></returns>
		protected double GetMinSteelLength() {
			// Returns the smallest signed length among the primitive's normal-direction outer
			// lines, with lines pointing against Vector counted as negative. Example: lengths 5
			// along Vector and 3 against it give -3. With no lines the result stays
			// double.MaxValue.
			var normalDirOuterLines = this.primitive.GetNormalDirOuterLines();
			var result = double.MaxValue;
			foreach (var line in normalDirOuterLines) {
				var vector = line.Vector;
				var vector2 = this.Vector;
				if (vector2.Angle(vector) > 90.0) {
					if (result > -line.Length())
						result = -line.Length();
				} else {
					if (result > line.Length())
						result = line.Length();
				}
			}
			return result;
		}

		/// <summary>直線長さ、マイナス強度を除去して返す</summary>
		/// <returns></returns>
		protected double GetEdgeLength() {
			// Depth minus the signed minimum: with Depth 1000 and a minimum of -3 the result is
			// 1003. Stretch uses it as the lower limit for a new length.
			var result = this.Depth - this.GetMinSteelLength();
			return result;
		}
		/// <summary>切断に使用する切り取り板厚線を取得する</summary>
		/// <returns></returns>
		private Line GetClipBaseLine() {
			// Builds the axis line of length primitive.Depth centred on BasePoint; its first point
			// is the minus-Normal end, which GetPrimitives treats as S.
			var priminative = this.primitive;
			var vector = priminative.Normal * (priminative.Depth * 0.5);
			var start = this.primitive.BasePoint + vector;
			var priminative2 = this.primitive;
			var vector2 = priminative2.Normal * (priminative2.Depth * 0.5);
			var end = this.primitive.BasePoint - vector2;
			var result = new Line(end, start);
			return result;
		}
		/// <summary>図形情報の集合を取得します</summary>
		/// <param name="drawingSurface"></param>
		/// <param name="clipCheck"></param>
		/// <param name="clipped"></param>
		/// <returns></returns>
		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped) {
			// The flag is cleared and then set by GetClipLineResult; it ends true when the
			// per-piece loop below runs, while the two early returns leave what GetClipLineResult
			// reported.
			clipped = false;
			var result = new PrimitiveList();
			// クリップラインの取得
			var clipBaseLine = this.GetClipBaseLine();
			// GetClipLineResult checks the axis line against the surface's clip settings and
			// returns entries each holding a Line and an SW code.
			var clipLineResultList = this.GetClipLineResult(this.ClipCutType,this.IsPrivateViewport, clipBaseLine,drawingSurface,clipCheck, ref clipped);
			// No entries means nothing of the member is visible, so an empty list is returned and
			// nothing is drawn, exported or added to a hidden-line entity.
			if (clipLineResultList.Count == 0) {
				return result;
			}
			// An SW of 0 returns the entity's own primitive rather than a clone, so any caller
			// that changes the pieces must clone them first.
			if (clipLineResultList.ContainsSW(0)) {
				result.Add(this.primitive);
				return result;
			}
			// ポリゴン作成
			var edges = this.primitive.Edges;
			// 切断する部材のエッジ番号を取得する
			for (int k = 0; k < clipLineResultList.Count; k = k + 1) {
				var clipLineResult = clipLineResultList[k];
				var line = clipLineResult.Line;
				var priminative = (SteelOfLipType)this.primitive.Clone();
				var sw = clipLineResult.SW;
				if (sw == 1 || sw == 3) {
					var newStartCut = true;
					// Start pass: each valid edge from GetSideIndexList(true) is projected on the
					// line; one on the +Normal side of S puts S back at the uncut end, BasePoint -
					// Normal*Depth/2, and the clone keeps its lower cut.
					var sideIndexList = this.primitive.GetSideIndexList(true);
					for (int i = 0; i < sideIndexList.Length; i = i + 1) {
						if (!newStartCut)
							break;
						if (sideIndexList[i] >= 0) {
							var edgeIndex = sideIndexList[i];
							if (edgeIndex < edges.Count) {
								var point = edges[edgeIndex];
								var offset = line.Project(point) - line.S;
								var axial = -this.primitive.Normal.ComponentsOfVector(offset);
								if (axial < 0.0) {
									newStartCut = false;
									var priminative2 = this.primitive;
									var vector = priminative2.Normal * (priminative2.Depth * 0.5);
									var s = this.primitive.BasePoint - vector;
									line.S = s;
									break;
								}
							}
						}
					}
					// When no such edge exists the start becomes square: the clone's lower cut
					// type and angle are cleared and S moves to each projected edge of
					// GetSideIndexList(false) lying on its -Normal side, ending at the furthest
					// one.
					if (newStartCut) {
						priminative.CutTypeOfLower = PIT.None;
						priminative.CutAngleOfLower = 0.0;
						var sideIndexList2 = this.primitive.GetSideIndexList(false);
						for (int j = 0; j < sideIndexList2.Length; j = j + 1) {
							if (sideIndexList2[j] >= 0) {
								var edgeIndex2 = sideIndexList2[j];
								if (edgeIndex2 < edges.Count) {
									var point2 = edges[edgeIndex2];
									var point3 = line.Project(point2);
									var offset2 = point3 - line.S;
									var axial2 = this.primitive.Normal.ComponentsOfVector(offset2);
									if (axial2 < 0.0) {
										line.S = point3;
									}
								}
							}
						}
					}
				}
				var sw2 = clipLineResult.SW;
				if (sw2 == 2 || sw2 == 3) {
					var newEndCut = true;
					// End pass mirrors the start pass: an edge of GetSideIndexList(false) on the
					// -Normal side of E resets E to BasePoint + Normal*Depth/2 and keeps the upper
					// cut.
					var sideIndexList3 = this.primitive.GetSideIndexList(false);
					for (int l = 0; l < sideIndexList3.Length; l = l + 1) {
						if (!newEndCut)
							break;
						if (sideIndexList3[l] >= 0) {
							var edgeIndex3 = sideIndexList3[l];
							if (edgeIndex3 < edges.Count) {
								var point4 = edges[edgeIndex3];
								var offset3 = line.Project(point4) - line.E;
								var axial3 = this.primitive.Normal.ComponentsOfVector(offset3);
								if (axial3 < 0.0) {
									newEndCut = false;
									var priminative3 = this.primitive;
									var vector2 = priminative3.Normal * (priminative3.Depth * 0.5);
									var e = this.primitive.BasePoint + vector2;
									line.E = e;
									break;
								}
							}
						}
					}
					// Otherwise the upper cut becomes square and E moves to the furthest projected
					// edge of GetSideIndexList(true) on its +Normal side.
					if (newEndCut) {
						priminative.CutTypeOfUpper = PIT.None;
						priminative.CutAngleOfUpper = 0.0;
						var sideIndexList4 = this.primitive.GetSideIndexList(true);
						for (int m = 0; m < sideIndexList4.Length; m = m + 1) {
							if (sideIndexList4[m] >= 0) {
								var edgeIndex4 = sideIndexList4[m];
								if (edgeIndex4 < edges.Count) {
									var point5 = edges[edgeIndex4];
									var point6 = line.Project(point5);
									var offset4 = point6 - line.E;
									var axial4 = -this.primitive.Normal.ComponentsOfVector(offset4);
									if (axial4 < 0.0) {
										line.E = point6;
									}
								}
							}
						}
					}
				}
				// The clone's depth is the trimmed line length and its base is the line's middle
				// projected onto the axis through BasePoint. Example: an axis from 0 to 1000
				// trimmed to 200..600 gives depth 400 and a base point at 400.
				priminative.Depth = line.Length();
				var middle = line.Middle;
				var priminative4 = this.primitive;
				var point7 = priminative4.BasePoint + priminative4.Normal;
				var basePoint = Line.Project(this.primitive.BasePoint, point7, middle);
				priminative.BasePoint = basePoint;
				result.Add(priminative);
			}
			clipped = true;
			return result;
		}
		/// <summary>
		/// Convenience overload for callers that do not need to know whether clipping happened.
		/// </summary>
		private PrimitiveList GetPrimitives(IDrawingSurface drawingView, [MarshalAs(UnmanagedType.U1)] bool clipCheck) {
			var clipped = false;
			return GetPrimitives(drawingView,clipCheck,ref clipped);
		}
		/// <summary>線情報を取得します</summary>
		/// <param name="flag">線種を表します</param>
		/// <returns></returns>
		private Line GetLine(GetLineFlag flag) {
			// The line direction is fixed by the constructor argument order, with the first
			// argument as S, not by the start and end variable names; GetParameter's interpolation
			// runs along that direction.
			var edges = this.primitive.Edges;
			Line result;
			Point end;
			Point start;
			switch (flag) {
				case GetLineFlag.OnLineLeftOfUpper:
					end = this.LeftBottomPointOfUpper;
					start = this.LeftTopPointOfUpper;
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineLeftOfUpperIn:
					// The inner lines use fixed Edges indices of the primitive and, like the
					// corner properties, depend on SteelOfLipType's edge layout.
					start = edges[22];
					end = edges[21];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineLeftOfLower:
					start = this.LeftBottomPointOfLower;
					end = this.LeftTopPointOfLower;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineLeftOfLowerIn:
					end = edges[19];
					start = edges[20];
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineRightOfUpper:
					start = this.RightBottomPointOfUpper;
					end = this.RightTopPointOfUpper;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineRightOfUpperIn:
					start = edges[10];
					end = edges[9];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineRightOfLower:
					start = this.RightBottomPointOfLower;
					end = this.RightTopPointOfLower;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineRightOfLowerIn:
					end = edges[7];
					start = edges[8];
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineRightOfMiddleBottom:
					start = this.RightBottomPointOfLower;
					end = this.RightBottomPointOfUpper;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineRightOfMiddleCenterB:
					start = edges[8];
					end = edges[9];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineRightOfMiddleTop:
					start = this.RightTopPointOfLower;
					end = this.RightTopPointOfUpper;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineLeftOfMiddleBottom:
					end = this.LeftBottomPointOfLower;
					start = this.LeftBottomPointOfUpper;
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineLeftOfMiddleCenterB:
					start = edges[20];
					end = edges[21];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineLeftOfMiddleTop:
					end = this.LeftTopPointOfLower;
					start = this.LeftTopPointOfUpper;
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineBottomOfLower:
					start = this.RightBottomPointOfLower;
					end = this.LeftBottomPointOfLower;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineBottomOfLowerIn:
					end = edges[7];
					start = edges[19];
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineTopOfLower:
					start = this.RightTopPointOfLower;
					end = this.LeftTopPointOfLower;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineTopOfLowerIn:
					start = edges[20];
					end = edges[8];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineBottomOfUpper:
					start = this.RightBottomPointOfUpper;
					end = this.LeftBottomPointOfUpper;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineBottomOfUpperIn:
					start = edges[10];
					end = edges[22];
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineTopOfUpper:
					start = this.RightTopPointOfUpper;
					end = this.LeftTopPointOfUpper;
					result = new Line(end, start);
					return result;
				case GetLineFlag.OnLineTopOfUpperIn:
					end = edges[9];
					start = edges[21];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange1RightIn:
					end = edges[11];
					start = edges[10];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange1LeftIn:
					start = edges[23];
					end = edges[22];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange2RightIn:
					start = edges[7];
					end = edges[6];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange2LeftIn:
					start = edges[19];
					end = edges[18];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange1RightLowerIn:
					end = edges[0];
					start = edges[11];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange1LeftLowerIn:
					start = edges[12];
					end = edges[23];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange2RightUpperIn:
					end = edges[6];
					start = edges[5];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange2LeftUpperIn:
					start = edges[18];
					end = edges[17];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange1In:
					end = edges[23];
					start = edges[11];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange1Out:
					start = edges[12];
					end = edges[0];
					result = new Line(end, start);
					return result;
				case GetLineFlag.LipOnLineFlange2In:
					end = edges[18];
					start = edges[6];
					result = new Line(start, end);
					return result;
				case GetLineFlag.LipOnLineFlange2Out:
					end = edges[17];
					start = edges[5];
					result = new Line(start, end);
					return result;
				case GetLineFlag.OnLineCenterOfLowerB: {
					// The four centre lines join the midpoints of two other lines built by
					// recursive GetLine calls; OnLineCenterOfLowerB runs from the middle of
					// OnLineRightOfMiddleTop to the middle of OnLineLeftOfMiddleTop.
					var line = this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
					var middle = line.Middle;
					var line2 = this.GetLine(GetLineFlag.OnLineRightOfMiddleTop);
					var middle2 = line2.Middle;
					var result2 = new Line(middle2, middle);
					return result2;
				}
				case GetLineFlag.OnLineCenterOfLowerT: {
					var line3 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
					var middle3 = line3.Middle;
					var line4 = this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
					var middle4 = line4.Middle;
					var result3 = new Line(middle4, middle3);
					return result3;
				}
				case GetLineFlag.OnLineCenterOfUpperT: {
					var line5 = this.GetLine(GetLineFlag.OnLineRightOfUpper);
					var middle5 = line5.Middle;
					var line6 = this.GetLine(GetLineFlag.OnLineLeftOfUpper);
					var middle6 = line6.Middle;
					var result4 = new Line(middle6, middle5);
					return result4;
				}
				case GetLineFlag.OnLineCenterOfUpperB: {
					var line7 = this.GetLine(GetLineFlag.OnLineRightOfLower);
					var middle7 = line7.Middle;
					var line8 = this.GetLine(GetLineFlag.OnLineLeftOfLower);
					var middle8 = line8.Middle;
					var result5 = new Line(middle8, middle7);
					return result5;
				}
			}
			// A value outside the handled flags, such as an int cast, yields Line.Empty.
			var result6 = Line.Empty;
			return result6;
		}
		#endregion

		#region Public methods

		public static string GetDefaultItemNameLinkText() {
            // Used as the fallback name format in FormatedItemName when the setting is absent.
            return "" + CommonEntity.GetLinkText("Parts.型番", "c0");
		}
		#endregion

		#region Overrides

		/// <summary>エンティティタイプを取得します </summary>
		public override string EntityType { get { return "Architecture.LightGaugeSteelOfWBarType." + "LightGaugeSteelOfWBarType"; } }

		/// <summary>エンティティのグループ機能が使用可能なら真を取得します</summary>
		public override bool EnableGUID { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }

		/// <summary>見積集計機能が使用可能なら真を取得します</summary>
		public override bool EnableAggregate { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }

		/// <summary>領域名設定機能が使用可能なら真を取得します</summary>
		public override bool EnableZoneProperty { [return: MarshalAs(UnmanagedType.U1)] get { return true; } }

		/// <summary>エンティティの見積集計データを取得します</summary>
		/// <param name="arg">取得条件を表します</param>
		/// <param name="aggregateFile">見積集計ファイルを指定します</param>
		/// <returns>見積集計データを返します</returns>
		public override ValleLia.Tools.AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile) {
			// A null aggregate file passes; a given file without this group key yields null,
			// meaning no record for this entity.
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey("LightGaugeSteel_Ceiling.WBarType"))
				return null;
			var aggregateDataLightGaugeSteel = new AggregateDataLightGaugeSteel();
			var result = new AggregateData[1] { aggregateDataLightGaugeSteel };
			aggregateDataLightGaugeSteel.GroupKey = "LightGaugeSteel_Ceiling.WBarType";
			aggregateDataLightGaugeSteel.AssortGroup = GetAggregateGroupName("LightGaugeSteel", "LightGaugeSteel_Ceiling.WBarType");
			// A missing layer leaves the layer name as an empty string instead of failing.
			var layer = FindLayer(LayerID);
			string s = "";
			if (layer != null)
				s = layer.Name;
			aggregateDataLightGaugeSteel.Layer = s;
			aggregateDataLightGaugeSteel.Floor = this.BaseFloorName;
			aggregateDataLightGaugeSteel.Item = "ダブルバー";
			aggregateDataLightGaugeSteel.Size = this.LightGaugeSteelSize;
			// Each member counts as one piece with its bounding-box length rounded to two decimals
			// and the size text from LightGaugeSteelSize.
			aggregateDataLightGaugeSteel.Length = Calc.Round(this.Depth,2);
			this.SetAggregateCustomPropertyZoneData(arg, aggregateDataLightGaugeSteel);
			aggregateDataLightGaugeSteel.Value = 1.0;
			return result;
		}



		/// <summary>ディープ クローンを作成します</summary>
		/// <returns></returns>
		public override DbEntity Clone() {
			// The copy goes through Copy, so the clone gets its own primitive filled from this
			// one.
			var result = new LightGaugeSteelOfWBarType();
			result.Copy(this);
			return result;
		}
		/// <summary>指定エンティティの書式を複製します</summary>
		/// <param name="sourceEntity">複製元のエンティティを表します</param>
		public override void Copy(DbEntity sourceEntity) {
			base.Copy(sourceEntity);
			var entity = sourceEntity as LightGaugeSteelOfWBarType;
			if (entity != null) {
				this.primitive.Copy(entity.primitive);
				// The raw field is copied, so an unset name stays unset and is derived again from
				// the copy's own height.
				this.baseFloorName = entity.baseFloorName;
			}
		}
		/// <summary>指定リーダからエンティティ固有の情報を読み込みます</summary>
		/// <param name="reader">読込用リーダを指定</param>
		public override void Read(DictionaryReader reader) {
			// Read order must match Write: base data, then the primitive with an empty key prefix,
			// then BaseFloorName.
			base.Read(reader);
			this.primitive.Read(reader, "");
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
		}
		/// <summary>指定ライタにエンティティ固有の情報を書き込みます</summary>
		/// <param name="writer">書込用ライタを指定</param>
		public override void Write(DictionaryWriter writer) {
			base.Write(writer);
			primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloorName);
		}

		/// <summary>指定名称のパラメータを求めます</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value) {
			// Names the base class handles win; only the rest reach this class's switch.
			if (base.GetParameter(name, ref value))
				return true;
			// The switch uses the name returned by StringConvert.GetParameterName, while the
			// default branch below also reads a number from the full name for interpolation on a
			// line.
			var parameterName = StringConvert.GetParameterName(name);
			Point normal;
			switch (parameterName) {
				case "Normal":
					normal = this.Normal;
					value = normal.ToString();
					break;
				case "Vector":
					var vector = this.Vector;
					value = vector.ToString();
					break;
				case "YVector":
					var yvector = this.YVector;
					value = yvector.ToString();
					break;
				case "PenColor":
					var penColor = this.PenColor;
					value = penColor.ToString();
					break;
				case "PenWidth":
					var penWidth = this.PenWidth;
					value = penWidth.ToString();
					break;
				case "PenPattern":
					var penPattern = this.PenPattern;
					value = penPattern.ToString();
					break;
				case "HatchStyleType":
					short hatchStyleType = this.HatchStyleType;
					value = hatchStyleType.ToString();
					break;
				case "HatchPitch":
					var hatchPitch = this.HatchPitch;
					value = hatchPitch.ToString();
					break;
				case "HatchWidth":
					int hatchWidth = this.HatchWidth;
					value = hatchWidth.ToString();
					break;
				case "Paint":
					var paint = (int)this.Paint;
					value = ((PaintFlags)paint).ToString();
					break;
				case "CGColor":
					uint cGColor = this.CGColor;
					value = cGColor.ToString();
					break;
				// SizeT1 is HeightLip, SizeT2 Thickness, SizeA HeightA, SizeB HeightB and Length
				// the bounding-box Depth.
				case "LightGaugeSteelType":
					value = "ダブルバー";
					break;
				case "Length":
					double depth = this.Depth;
					value = depth.ToString();
					break;
				case "SizeT1":
					var heightLip = this.HeightLip;
					value = heightLip.ToString();
					break;
				case "SizeT2":
					var thickness = this.Thickness;
					value = thickness.ToString();
					break;
				case "SizeA":
					var heightA = this.HeightA;
					value = heightA.ToString();
					break;
				case "SizeB":
					var heightB = this.HeightB;
					value = heightB.ToString();
					break;
				case "Height":
					// Height values are rounded with Calc.RoundEntity; the _Meter variants scale
					// by 0.001, so 2450 becomes 2.45.
					var height = Calc.RoundEntity(this.Interval);
					value = height.ToString();
					break;
				case "Height_NoCommand":
					var height2 = Calc.RoundEntity(this.Interval);
					value = height2.ToString();
					break;
				case "TopHeight":
					var top = Calc.RoundEntity(this.IntervalFromTop);
					value = top.ToString();
					break;
				case "BottomHeight":
					var bottom = Calc.RoundEntity(this.IntervalFromBottom);
					value = bottom.ToString();
					break;
				case "Height_Meter":
					var meterHeight = Calc.RoundEntity(this.Interval) * 0.001;
					value = meterHeight.ToString();
					break;
				case "TopHeight_Meter":
					var meterTop = Calc.RoundEntity(this.IntervalFromTop) * 0.001;
					value = meterTop.ToString();
					break;
				case "BottomHeight_Meter":
					var meterBottom = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
					value = meterBottom.ToString();
					break;
				case "BaseFloorName":
					value = this.BaseFloorName;
					break;
				case "HaveBrokenLine":
					var haveBrokenLine = this.HaveBrokenLine;
					value = haveBrokenLine.ToString();
					break;
				// OldFormatedSize, FormatedSize, PartsItemName and 型番 all return FormatedSize,
				// while 名称 returns the format-driven FormatedItemName.
				case "OldFormatedSize":					
					value = this.FormatedSize;
					break;
				case "FormatedSize":
					value = this.FormatedSize;
					break;
				case "PartsItemName":
					value = this.FormatedSize;
					break;
				case "LightGaugeSteelSizeWBar":
					value = this.LightGaugeSteelSize;
					break;
				case "名称":
					var _formatedName = this.FormatedItemName;
					value = _formatedName;
					break;
				case "型番":
					var _value = this.FormatedSize;
					value = _value;
					break;				
				case "BasePoint":
					Point basePoint = this.BasePoint;
					value = basePoint.ToString();
					break;
				case "LeftTopPointOfLower":
					Point leftTopPointOfLower = this.LeftTopPointOfLower;
					value = leftTopPointOfLower.ToString();
					break;
				case "LeftBottomPointOfLower":
					Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
					value = leftBottomPointOfLower.ToString();
					break;
				case "RightTopPointOfLower":
					Point rightTopPointOfLower = this.RightTopPointOfLower;
					value = rightTopPointOfLower.ToString();
					break;
				case "RightBottomPointOfLower":
					Point rightBottomPointOfLower = this.RightBottomPointOfLower;
					value = rightBottomPointOfLower.ToString();
					break;
				case "LeftTopPointOfUpper":
					Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
					value = leftTopPointOfUpper.ToString();
					break;
				case "LeftBottomPointOfUpper":
					Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
					value = leftBottomPointOfUpper.ToString();
					break;
				case "RightTopPointOfUpper":
					Point rightTopPointOfUpper = this.RightTopPointOfUpper;
					value = rightTopPointOfUpper.ToString();
					break;
				case "RightBottomPointOfUpper":
					Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
					value = rightBottomPointOfUpper.ToString();
					break;
				case "BottomPointOfUpper":
					Point bottomPointOfUpper = this.BottomPointOfUpper;
					value = bottomPointOfUpper.ToString();
					break;
				case "TopPointOfLower":
					Point topPointOfLower = this.TopPointOfLower;
					value = topPointOfLower.ToString();
					break;
				case "BottomPointOfLower":
					Point bottomPointOfLower = this.BottomPointOfLower;
					value = bottomPointOfLower.ToString();
					break;
				case "LeftPoint":
					Point leftPoint = this.LeftPoint;
					value = leftPoint.ToString();
					break;
				case "RightPoint":
					Point rightPoint = this.RightPoint;
					value = rightPoint.ToString();
					break;
				case "LipRightPointOfLower":
					Point lipRightPointOfLower = this.LipRightPointOfLower;
					value = lipRightPointOfLower.ToString();
					break;
				case "LipLeftPointOfLower":
					Point lipLeftPointOfLower = this.LipLeftPointOfLower;
					value = lipLeftPointOfLower.ToString();
					break;
				case "LipRightPointOfUpper":
					Point lipRightPointOfUpper = this.LipRightPointOfUpper;
					value = lipRightPointOfUpper.ToString();
					break;
				case "LipLeftPointOfUpper":
					Point lipLeftPointOfUpper = this.LipLeftPointOfUpper;
					value = lipLeftPointOfUpper.ToString();
					break;
				default:
					// Names not matched above are taken as line names; the number from
					// StringConvert.GetParameterBracketToDouble is passed to Lerp on the matching
					// GetLine result.
					var interpolator = StringConvert.GetParameterBracketToDouble(name, 0);
					switch (parameterName) {
						case "OnLineLeftOfUpper": {
							var line = this.GetLine(GetLineFlag.OnLineLeftOfUpper);
							var value2 = line.Lerp(interpolator);
							value = value2.ToString();
							break;
						}
						case "OnLineLeftOfUpperIn": {
							var line2 = this.GetLine(GetLineFlag.OnLineLeftOfUpperIn);
							var value3 = line2.Lerp(interpolator);
							value = value3.ToString();
							break;
						}
						case "OnLineLeftOfLower": {
							var line3 = this.GetLine(GetLineFlag.OnLineLeftOfLower);
							var value4 = line3.Lerp(interpolator);
							value = value4.ToString();
							break;
						}
						case "OnLineLeftOfLowerIn": {
							var line4 = this.GetLine(GetLineFlag.OnLineLeftOfLowerIn);
							var value5 = line4.Lerp(interpolator);
							value = value5.ToString();
							break;
						}
						case "OnLineRightOfUpper": {
							var line5 = this.GetLine(GetLineFlag.OnLineRightOfUpper);
							var value6 = line5.Lerp(interpolator);
							value = value6.ToString();
							break;
						}
						case "OnLineRightOfUpperIn": {
							var line6 = this.GetLine(GetLineFlag.OnLineRightOfUpperIn);
							var value7 = line6.Lerp(interpolator);
							value = value7.ToString();
							break;
						}
						case "OnLineRightOfLower": {
							var line7 = this.GetLine(GetLineFlag.OnLineRightOfLower);
							var value8 = line7.Lerp(interpolator);
							value = value8.ToString();
							break;
						}
						case "OnLineRightOfLowerIn": {
							var line8 = this.GetLine(GetLineFlag.OnLineRightOfLowerIn);
							var value9 = line8.Lerp(interpolator);
							value = value9.ToString();
							break;
						}
						case "OnLineRightOfMiddleBottom": {
							var line9 = this.GetLine(GetLineFlag.OnLineRightOfMiddleBottom);
							var value10 = line9.Lerp(interpolator);
							value = value10.ToString();
							break;
						}
						case "OnLineRightOfMiddleCenterB": {
							var line10 = this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
							var value11 = line10.Lerp(interpolator);
							value = value11.ToString();
							break;
						}
						case "OnLineRightOfMiddleTop": {
							var line11 = this.GetLine(GetLineFlag.OnLineRightOfMiddleTop);
							var value12 = line11.Lerp(interpolator);
							value = value12.ToString();
							break;
						}
						case "OnLineLeftOfMiddleBottom": {
							var line12 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleBottom);
							var value13 = line12.Lerp(interpolator);
							value = value13.ToString();
							break;
						}
						case "OnLineLeftOfMiddleCenterB": {
							var line13 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
							var value14 = line13.Lerp(interpolator);
							value = value14.ToString();
							break;
						}
						case "OnLineLeftOfMiddleTop": {
							var line14 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
							var value15 = line14.Lerp(interpolator);
							value = value15.ToString();
							break;
						}
						case "OnLineBottomOfLower": {
							var line15 = this.GetLine(GetLineFlag.OnLineBottomOfLower);
							var value16 = line15.Lerp(interpolator);
							value = value16.ToString();
							break;
						}
						case "OnLineBottomOfLowerIn": {
							var line16 = this.GetLine(GetLineFlag.OnLineBottomOfLowerIn);
							var value17 = line16.Lerp(interpolator);
							value = value17.ToString();
							break;
						}
						case "OnLineTopOfLower": {
							var line17 = this.GetLine(GetLineFlag.OnLineTopOfLower);
							var value18 = line17.Lerp(interpolator);
							value = value18.ToString();
							break;
						}
						case "OnLineTopOfLowerIn": {
							var line18 = this.GetLine(GetLineFlag.OnLineTopOfLowerIn);
							var value19 = line18.Lerp(interpolator);
							value = value19.ToString();
							break;
						}
						case "OnLineBottomOfUpper": {
							var line19 = this.GetLine(GetLineFlag.OnLineBottomOfUpper);
							var value20 = line19.Lerp(interpolator);
							value = value20.ToString();
							break;
						}
						case "OnLineBottomOfUpperIn": {
							var line20 = this.GetLine(GetLineFlag.OnLineBottomOfUpperIn);
							var value21 = line20.Lerp(interpolator);
							value = value21.ToString();
							break;
						}
						case "OnLineTopOfUpper": {
							var line21 = this.GetLine(GetLineFlag.OnLineTopOfUpper);
							var value22 = line21.Lerp(interpolator);
							value = value22.ToString();
							break;
						}
						case "OnLineTopOfUpperIn": {
							var line22 = this.GetLine(GetLineFlag.OnLineTopOfUpperIn);
							var value23 = line22.Lerp(interpolator);
							value = value23.ToString();
							break;
						}
						case "LipOnLineFlange1LeftIn": {
							var line23 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftIn);
							var value24 = line23.Lerp(interpolator);
							value = value24.ToString();
							break;
						}
						case "LipOnLineFlange1LeftLowerIn": {
							var line24 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn);
							var value25 = line24.Lerp(interpolator);
							value = value25.ToString();
							break;
						}
						case "LipOnLineFlange1In": {
							var line25 = this.GetLine(GetLineFlag.LipOnLineFlange1In);
							var value26 = line25.Lerp(interpolator);
							value = value26.ToString();
							break;
						}
						case "LipOnLineFlange1RightIn": {
							var line26 = this.GetLine(GetLineFlag.LipOnLineFlange1RightIn);
							var value27 = line26.Lerp(interpolator);
							value = value27.ToString();
							break;
						}
						case "LipOnLineFlange1RightLowerIn": {
							var line27 = this.GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn);
							var value28 = line27.Lerp(interpolator);
							value = value28.ToString();
							break;
						}
						case "LipOnLineFlange1Out": {
							var line28 = this.GetLine(GetLineFlag.LipOnLineFlange1Out);
							var value29 = line28.Lerp(interpolator);
							value = value29.ToString();
							break;
						}
						case "LipOnLineFlange2LeftIn": {
							var line29 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftIn);
							var value30 = line29.Lerp(interpolator);
							value = value30.ToString();
							break;
						}
						case "LipOnLineFlange2LeftUpperIn": {
							var line30 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn);
							var value31 = line30.Lerp(interpolator);
							value = value31.ToString();
							break;
						}
						case "LipOnLineFlange2In": {
							var line31 = this.GetLine(GetLineFlag.LipOnLineFlange2In);
							var value32 = line31.Lerp(interpolator);
							value = value32.ToString();
							break;
						}
						case "LipOnLineFlange2RightIn": {
							var line32 = this.GetLine(GetLineFlag.LipOnLineFlange2RightIn);
							var value33 = line32.Lerp(interpolator);
							value = value33.ToString();
							break;
						}
						case "LipOnLineFlange2RightUpperIn": {
							var line33 = this.GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn);
							var value34 = line33.Lerp(interpolator);
							value = value34.ToString();
							break;
						}
						case "LipOnLineFlange2Out": {
							var line34 = this.GetLine(GetLineFlag.LipOnLineFlange2Out);
							var value35 = line34.Lerp(interpolator);
							value = value35.ToString();
							break;
						}
						case "OnLineCenterOfLowerB": {
							var line35 = this.GetLine(GetLineFlag.OnLineCenterOfLowerB);
							var value36 = line35.Lerp(interpolator);
							value = value36.ToString();
							break;
						}
						case "OnLineCenterOfLowerT": {
							var line36 = this.GetLine(GetLineFlag.OnLineCenterOfLowerT);
							var value37 = line36.Lerp(interpolator);
							value = value37.ToString();
							break;
						}
						case "OnLineCenterOfUpperT": {
							var line37 = this.GetLine(GetLineFlag.OnLineCenterOfUpperT);
							var value38 = line37.Lerp(interpolator);
							value = value38.ToString();
							break;
						}
						case "OnLineCenterOfUpperB": {
							var line38 = this.GetLine(GetLineFlag.OnLineCenterOfUpperB);
							var value39 = line38.Lerp(interpolator);
							value = value39.ToString();
							break;
						}
						default:
							// Only an unknown name in both switches returns false; every matched
							// case falls through to true.
							return false;
					}
					break;
			}
			return true;
		}
		/// <summary>指定名称のパラメータを設定します</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value) {
			// Names the base class accepts are not handled again here.
			if (base.SetParameter(name, value))
				return true;
			// Unlike GetParameter this switch matches the raw name, and each value goes through
			// the property setter, so it is rounded, compared and Backed up there.
			switch (name) {
				case "Vector":
					var point = Point.Parse(value);
					this.Vector = point;
					break;
				case "YVector":
					var point2 = Point.Parse(value);
					this.YVector = point2;
					break;
				case "PenColor":
					var penColor = StringConvert.ToInt16(value);
					this.PenColor = penColor;
					break;
				case "PenWidth":
					var penWidth = StringConvert.ToInt16(value);
					this.PenWidth = penWidth;
					break;
				case "PenPattern":
					var penPattern = StringConvert.ToInt16(value);
					this.PenPattern = penPattern;
					break;
				case "HatchStyleType":
					var hatchStyleType = StringConvert.ToInt16(value);
					this.HatchStyleType = hatchStyleType;
					break;
				case "HatchPitch":
					var hatchPitch = StringConvert.ToSingle(value);
					this.HatchPitch = hatchPitch;
					break;
				case "HatchWidth":
					var hatchWidth = StringConvert.ToInt16(value);
					this.HatchWidth = hatchWidth;
					break;
				case "Paint":
					var paint = StringConvert.ToEnum<PaintFlags>(value);
					this.Paint = paint;
					break;
				case "CGColor":
					var cGColor = StringConvert.ToUInt32(value);
					this.CGColor = cGColor;
					break;
				case "Length":
					var depth = StringConvert.ToDouble(value);
					this.Depth = depth;
					break;
				case "SizeT1":
					var heightLip = StringConvert.ToDouble(value);
					this.HeightLip = heightLip;
					break;
				case "SizeT2":
					var thickness = StringConvert.ToDouble(value);
					this.Thickness = thickness;
					break;
				case "SizeA":
					var heightA = StringConvert.ToDouble(value);
					this.HeightA = heightA;
					break;
				case "SizeB":
					var heightB = StringConvert.ToDouble(value);
					this.HeightB = heightB;
					break;
				// Height and Height_NoCommand both set Interval, so they follow its vertical and
				// non-vertical modes.
				case "Height":
					var height = StringConvert.ToDouble(value);
					this.Interval = height;
					break;
				case "Height_NoCommand":
					var height2 = StringConvert.ToDouble(value);
					this.Interval = height2;
					break;
				case "TopHeight":
					var top = StringConvert.ToDouble(value);
					this.IntervalFromTop = top;
					break;
				case "BottomHeight":
					var bottom = StringConvert.ToDouble(value);
					this.IntervalFromBottom = bottom;
					break;
				case "BaseFloorName":
					this.BaseFloorName = value;
					break;
				// Parses the size text and sets all four dimensions through LightGaugeSteelSize.
				case "LightGaugeSteelSizeWBar":
					this.LightGaugeSteelSize = value;
					break;
				case "HaveBrokenLine":
					var haveBrokenLine = StringConvert.ToBoolean(value);
					this.HaveBrokenLine = haveBrokenLine;
					break;
				case "BasePoint":
					var point3 = Point.Parse(value);
					this.BasePoint = point3;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>整合性を検証します</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs) {
			// Every check runs even after a failure, so errs collects all messages; a null errs
			// still gets the true or false result.
			bool result = true;
			// Dimensions below 0.01 are rejected as zero or negative.
			if (this.Depth < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("長さに0以下の数値は指定できません");
				}
			}
			if (this.HeightLip < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("サイズCに0以下の数値は指定できません");
				}
			}
			if (this.Thickness < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("サイズtに0以下の数値は指定できません");
				}
			}
			if (this.HeightA < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("サイズHに0以下の数値は指定できません");
				}
			}
			if (this.HeightB < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("サイズAに0以下の数値は指定できません");
				}
			}
			// HeightA must be at least twice HeightLip: a lip of 7 needs HeightA of 14 or more, so
			// 12 fails.
			double minHeightA = this.HeightLip * 2;
			if (this.HeightA < minHeightA) {
				result = false;
				if (errs != null) {
					errs.Add("サイズHとサイズCの関係は、サイズHがサイズCの二倍以上である必要があります");
				}
			}
			// HeightB must be at least twice Thickness, which matches the clamp MeasureMove
			// applies.
			double minHeightB = this.Thickness * 2.0;
			if (this.HeightB < minHeightB) {
				result = false;
				if (errs != null) {
					errs.Add("サイズAとサイズtの関係は、サイズAがサイズtの二倍以上である必要があります");
				}
			}
			// The lip may not be thinner than the plate.
			if (this.HeightLip < this.Thickness) {
				result = false;
				if (errs != null) {
					errs.Add("サイズCとサイズtの関係は、サイズCがサイズt以上である必要があります");
				}
			}
			return result;
		}
		/// <summary>パラメータリンクで使用するパラメータ名称のリストを取得します</summary>
		public override StringCollection GetParameterNamesOfParameterLink() {
			// The parameter-link list matches GetPropertyIDs except that it leaves out
			// Route.LightGaugeSteelType and Geometry.BasePoint.
			var result = base.GetParameterNamesOfParameterLink();
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.LightGaugeSteelSizeWBar");
			result.Add("Display.HaveBrokenLine");
			result.Add("FormatedString.FormatedSize");
			return result;
		}
		/// <summary>指定名称のパラメータが有効となるかを求めます</summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			var result = base.GetPropertyIDs(arg);
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.LightGaugeSteelType");
			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.LightGaugeSteelSizeWBar");
			result.Add("Display.HaveBrokenLine");
			result.Add("FormatedString.FormatedSize");
			result.Add("Geometry.BasePoint");
			return result;
		}

		/// <summary>指定名称のパラメータが有効となるかを求めます</summary>
		public override PropertyState GetPropertyState(string propertyID) {
			PropertyState result = base.GetPropertyState(propertyID);
			// Only properties still None after the base check are refined, so a lock from the
			// base class is never loosened.
			if (result == PropertyState.None) {
				switch (propertyID) {
					case "Design.PenColor":
						result = PropertyState.Normal;
						break;
					case "Design.PenWidth":
						result = PropertyState.Normal;
						break;
					case "Design.PenPattern":
						result = PropertyState.Normal;
						break;
					case "Design.HatchStyleType":
						result = PropertyState.Normal;
						break;
					case "Design.HatchPitch":
						// HatchPitch and HatchWidth are read-only while HatchStyleType is 0 or
						// below and editable for any positive type.
						result = ((this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal);
						break;
					case "Design.HatchWidth":
						result = ((this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal);
						break;
					case "Design.Paint":
						result = PropertyState.Normal;
						break;
					case "Design.CGColor":
						result = PropertyState.Normal;
						break;
					case "Route.LightGaugeSteelType":
						result = PropertyState.ReadOnly;
						break;
					case "Route.Length":
						result = PropertyState.Normal;
						break;
					case "Route.Height_NoCommand":
						result = PropertyState.Normal;
						break;
					case "Route.TopHeight":
						result = PropertyState.Normal;
						break;
					case "Route.BottomHeight":
						result = PropertyState.Normal;
						break;
					case "Route.BaseFloorName":
						result = PropertyState.Normal;
						break;
					case "Route.LightGaugeSteelSizeWBar":
						result = PropertyState.Normal;
						break;
					case "Display.HaveBrokenLine":
						result = PropertyState.Normal;
						break;
					case "FormatedString.FormatedSize":
						result = PropertyState.ReadOnly;
						break;
					default:
						PropertyState result2;
						// Geometry.BasePoint is the only ID outside the switch that this class
						// makes editable; other IDs keep the state the base class gave.
						if (!(propertyID == "Geometry.BasePoint")) {
							result2 = result;
						} else {
							result2 = PropertyState.Normal;
						}
						result = result2;
						break;
				}
			}
			return result;
		}

		/// <summary>指定の計測項目リストを取得します</summary>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg) {
			// Only the four outer face lines of the two parts are offered for measuring.
			var result = new StringCollection();
			result.Add("Line." + "OnLineTopOfUpper");
			result.Add("Line." + "OnLineBottomOfUpper");
			result.Add("Line." + "OnLineTopOfLower");
			result.Add("Line." + "OnLineBottomOfLower");
			return result;
		}

		/// <summary>描画エンティティを作成します</summary>
		/// <param name="drawingSurface">描画先を指定</param>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {
			var bde = base.CreateBasicDrawEntity(drawingSurface);
			if (bde == null)
				return null;
			var convictionColor = new System.Drawing.Color();
			// In check mode a colour is taken for the base point and applied to each drawn piece.
			if (base.CheckMode) {
				Point basePoint = this.BasePoint;
				convictionColor = base.GetDisplayCheckColor(basePoint);
			}
			var clipped = false;
			// Clipping is checked only when the draw entity has no temporary colour.
			var primitiveList = this.GetPrimitives(drawingSurface,bde.TemporaryColor == false, ref clipped);
			// When clipping happened and the surface shows clipped parts, the unclipped pieces are
			// drawn as well with hidden-line handling off and pen colour 1000, added before the
			// clipped pieces.
			if (clipped && base.IsShowClipped(drawingSurface)) {
				var list = this.GetPrimitives(drawingSurface,false);
				foreach (var primitive in list) {
					// Each piece is cloned before recolouring because the list can hold the
					// entity's own primitive, whose stored pen colour would otherwise change.
					var pri = primitive.Clone();
					pri.HL_NoneHiddenLine = true;
					pri.SetPenColor(1000);
					pri.AddDrawItemsToDrawEntity(bde,drawingSurface);
				}
			}
			foreach (var primitive2 in primitiveList) {
                base.GetDrawingsComparisonAndCheckModePrimitive(primitive2, convictionColor).AddDrawItemsToDrawEntity(bde, drawingSurface);
			}
			return bde;
		}

		/// <summary>「3DStudio 形式」のファイルへ出力するための外形形状を取得します</summary>
		/// <param name="drawingSurface">描画先を指定</param>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface) {
			// Exports the clipped pieces, cloned so the check-mode pen colour never reaches the
			// entity's own primitive.
			var basic = this.CreateBasicExportPrimitives(drawingSurface);
			if (basic == null)
				return null;
			System.Drawing.Color convictionColor = new System.Drawing.Color();
			if (base.CheckMode) {
				Point basePoint = this.BasePoint;
				convictionColor = base.GetDisplayCheckColor(basePoint);
			}
			var primitiveList = this.GetPrimitives(drawingSurface,true);
			foreach (var primitive in primitiveList) {
				var pSteel = primitive.Clone();
				if (CheckMode)
					pSteel.SetPenColor(convictionColor);
				basic.Add(pSteel);
			}
			return basic;
		}
		/// <summary>この図形の検索用ポイントを作成します</summary>
		/// <param name="drawingSurface">描画先を指定</param>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
			// Each point and line name matches a GetParameter case, so a name picked from these
			// search points can be read back with GetParameter, as MeasureMove does.
			var result = new SearchPoints();
			var rightTopPointOfLower = this.RightTopPointOfLower;
			result.AddPoint("RightTopPointOfLower", rightTopPointOfLower, drawingSurface);
			var rightBottomPointOfLower = this.RightBottomPointOfLower;
			result.AddPoint("RightBottomPointOfLower", rightBottomPointOfLower, drawingSurface);
			var leftTopPointOfLower = this.LeftTopPointOfLower;
			result.AddPoint("LeftTopPointOfLower", leftTopPointOfLower, drawingSurface);
			var leftBottomPointOfLower = this.LeftBottomPointOfLower;
			result.AddPoint("LeftBottomPointOfLower", leftBottomPointOfLower, drawingSurface);
			var rightTopPointOfUpper = this.RightTopPointOfUpper;
			result.AddPoint("RightTopPointOfUpper", rightTopPointOfUpper, drawingSurface);
			var rightBottomPointOfUpper = this.RightBottomPointOfUpper;
			result.AddPoint("RightBottomPointOfUpper", rightBottomPointOfUpper, drawingSurface);
			var leftTopPointOfUpper = this.LeftTopPointOfUpper;
			result.AddPoint("LeftTopPointOfUpper", leftTopPointOfUpper, drawingSurface);
			var leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
			result.AddPoint("LeftBottomPointOfUpper", leftBottomPointOfUpper, drawingSurface);
			var lipRightPointOfLower = this.LipRightPointOfLower;
			result.AddPoint("LipRightPointOfLower", lipRightPointOfLower, drawingSurface);
			var lipLeftPointOfLower = this.LipLeftPointOfLower;
			result.AddPoint("LipLeftPointOfLower", lipLeftPointOfLower, drawingSurface);
			var lipRightPointOfUpper = this.LipRightPointOfUpper;
			result.AddPoint("LipRightPointOfUpper", lipRightPointOfUpper, drawingSurface);
			var lipLeftPointOfUpper = this.LipLeftPointOfUpper;
			result.AddPoint("LipLeftPointOfUpper", lipLeftPointOfUpper, drawingSurface);
			var leftPoint = this.LeftPoint;
			result.AddPoint("LeftPoint", leftPoint, drawingSurface);
			var rightPoint = this.RightPoint;
			result.AddPoint("RightPoint", rightPoint, drawingSurface);
			var line = this.GetLine(GetLineFlag.OnLineRightOfLower);
			result.AddOnLine("OnLineRightOfLower", line, drawingSurface);
			var line2 = this.GetLine(GetLineFlag.OnLineTopOfLower);
			result.AddOnLine("OnLineTopOfLower", line2, drawingSurface);
			var line3 = this.GetLine(GetLineFlag.OnLineLeftOfLower);
			result.AddOnLine("OnLineLeftOfLower", line3, drawingSurface);
			var line4 = this.GetLine(GetLineFlag.OnLineBottomOfLower);
			result.AddOnLine("OnLineBottomOfLower", line4, drawingSurface);
			var line5 = this.GetLine(GetLineFlag.OnLineRightOfUpper);
			result.AddOnLine("OnLineRightOfUpper", line5, drawingSurface);
			var line6 = this.GetLine(GetLineFlag.OnLineTopOfUpper);
			result.AddOnLine("OnLineTopOfUpper", line6, drawingSurface);
			var line7 = this.GetLine(GetLineFlag.OnLineLeftOfUpper);
			result.AddOnLine("OnLineLeftOfUpper", line7, drawingSurface);
			var line8 = this.GetLine(GetLineFlag.OnLineBottomOfUpper);
			result.AddOnLine("OnLineBottomOfUpper", line8, drawingSurface);
			var line9 = this.GetLine(GetLineFlag.OnLineRightOfMiddleBottom);
			result.AddOnLine("OnLineRightOfMiddleBottom", line9, drawingSurface);
			var line10 = this.GetLine(GetLineFlag.OnLineRightOfMiddleTop);
			result.AddOnLine("OnLineRightOfMiddleTop", line10, drawingSurface);
			var line11 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleTop);
			result.AddOnLine("OnLineLeftOfMiddleTop", line11, drawingSurface);
			var line12 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleBottom);
			result.AddOnLine("OnLineLeftOfMiddleBottom", line12, drawingSurface);
			var line13 = this.GetLine(GetLineFlag.OnLineRightOfLowerIn);
			result.AddOnLine("OnLineRightOfLowerIn", line13, drawingSurface);
			var line14 = this.GetLine(GetLineFlag.OnLineTopOfLowerIn);
			result.AddOnLine("OnLineTopOfLowerIn", line14, drawingSurface);
			var line15 = this.GetLine(GetLineFlag.OnLineLeftOfLowerIn);
			result.AddOnLine("OnLineLeftOfLowerIn", line15, drawingSurface);
			var line16 = this.GetLine(GetLineFlag.OnLineBottomOfLowerIn);
			result.AddOnLine("OnLineBottomOfLowerIn", line16, drawingSurface);
			var line17 = this.GetLine(GetLineFlag.OnLineRightOfUpperIn);
			result.AddOnLine("OnLineRightOfUpperIn", line17, drawingSurface);
			var line18 = this.GetLine(GetLineFlag.OnLineTopOfUpperIn);
			result.AddOnLine("OnLineTopOfUpperIn", line18, drawingSurface);
			var line19 = this.GetLine(GetLineFlag.OnLineLeftOfUpperIn);
			result.AddOnLine("OnLineLeftOfUpperIn", line19, drawingSurface);
			var line20 = this.GetLine(GetLineFlag.OnLineBottomOfUpperIn);
			result.AddOnLine("OnLineBottomOfUpperIn", line20, drawingSurface);
			var line21 = this.GetLine(GetLineFlag.OnLineRightOfMiddleCenterB);
			result.AddOnLine("OnLineRightOfMiddleCenterB", line21, drawingSurface);
			var line22 = this.GetLine(GetLineFlag.OnLineLeftOfMiddleCenterB);
			result.AddOnLine("OnLineLeftOfMiddleCenterB", line22, drawingSurface);
			var line23 = this.GetLine(GetLineFlag.LipOnLineFlange1RightIn);
			result.AddOnLine("LipOnLineFlange1RightIn", line23, drawingSurface);
			var line24 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftIn);
			result.AddOnLine("LipOnLineFlange1LeftIn", line24, drawingSurface);
			var line25 = this.GetLine(GetLineFlag.LipOnLineFlange1RightLowerIn);
			result.AddOnLine("LipOnLineFlange1RightLowerIn", line25, drawingSurface);
			var line26 = this.GetLine(GetLineFlag.LipOnLineFlange1LeftLowerIn);
			result.AddOnLine("LipOnLineFlange1LeftLowerIn", line26, drawingSurface);
			var line27 = this.GetLine(GetLineFlag.LipOnLineFlange1In);
			result.AddOnLine("LipOnLineFlange1In", line27, drawingSurface);
			var line28 = this.GetLine(GetLineFlag.LipOnLineFlange1Out);
			result.AddOnLine("LipOnLineFlange1Out", line28, drawingSurface);
			var line29 = this.GetLine(GetLineFlag.LipOnLineFlange2RightIn);
			result.AddOnLine("LipOnLineFlange2RightIn", line29, drawingSurface);
			var line30 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftIn);
			result.AddOnLine("LipOnLineFlange2LeftIn", line30, drawingSurface);
			var line31 = this.GetLine(GetLineFlag.LipOnLineFlange2RightUpperIn);
			result.AddOnLine("LipOnLineFlange2RightUpperIn", line31, drawingSurface);
			var line32 = this.GetLine(GetLineFlag.LipOnLineFlange2LeftUpperIn);
			result.AddOnLine("LipOnLineFlange2LeftUpperIn", line32, drawingSurface);
			var line33 = this.GetLine(GetLineFlag.LipOnLineFlange2In);
			result.AddOnLine("LipOnLineFlange2In", line33, drawingSurface);
			var line34 = this.GetLine(GetLineFlag.LipOnLineFlange2Out);
			result.AddOnLine("LipOnLineFlange2Out", line34, drawingSurface);
			var line35 = this.GetLine(GetLineFlag.OnLineCenterOfLowerB);
			result.AddOnLine("OnLineCenterOfLowerB", line35, drawingSurface);
			var line36 = this.GetLine(GetLineFlag.OnLineCenterOfLowerT);
			result.AddOnLine("OnLineCenterOfLowerT", line36, drawingSurface);
			var line37 = this.GetLine(GetLineFlag.OnLineCenterOfUpperT);
			result.AddOnLine("OnLineCenterOfUpperT", line37, drawingSurface);
			var line38 = this.GetLine(GetLineFlag.OnLineCenterOfUpperB);
			result.AddOnLine("OnLineCenterOfUpperB", line38, drawingSurface);
			return result;
		}
		/// <summary>この図形の操作ハンドルを作成します</summary>
		/// <param name="drawingSurface">描画先を指定</param>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
			var result = new Trackers();
			// The left handle pulls along -Vector and the right along +Vector; ModifyOnAxis
			// recognises these names.
			var vector = this.Vector * -1.0;
			var leftPoint = this.LeftPoint;
			var leftPoint2 = this.LeftPoint;
			var modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", leftPoint2, leftPoint, vector);
			result.Add(modifyOnAxisTracker);
			var vector2 = this.Vector;
			var rightPoint = this.RightPoint;
			var rightPoint2 = this.RightPoint;
			var modifyOnAxisTracker2 = this.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", rightPoint2, rightPoint, vector2);
			result.Add(modifyOnAxisTracker2);
			var vector3 = this.Vector;
			var normal = this.Normal;
			var basePoint = this.BasePoint;
			// Rotation and move handles both sit at BasePoint, with the rotation angle derived
			// from Normal and Vector.
			var tracker = this.CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector3, null));
			result.Add(tracker);
			var basePoint2 = this.BasePoint;
			var tracker2 = this.CreateMoveTracker(drawingSurface, basePoint2);
			result.Add(tracker2);
			return result;
		}

		/// <summary>表示非表示判定のエンティティを作成します</summary>
		/// <param name="drawingSurface">描画先を指定</param>
		/// <param name="gap">クリッピングの隙間を指定</param>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap) {
			var he = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (he == null)
				return null;
			// Hidden-line items come from the clipped pieces, so hidden-line results follow the
			// same clipping as drawing.
			var primitiveList = this.GetPrimitives(drawingSurface,true);
			foreach (var primitive in primitiveList) {
				primitive.AddHiddenItemsToHiddenEntity(he,drawingSurface);
			}
			return he;
		}

		/// <summary>シェーディング図形を作成します</summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {
			var se = base.CreateBasicShadingEntity(shadingDocument);
			if (se == null)
				return null;
			// Shading uses the whole primitive without clipping; in check mode a clone gets the
			// check colour so the stored CG colour stays unchanged.
			if (this.CheckMode) {
				var pri = this.primitive.Clone();
				Point basePoint = this.BasePoint;
				var convictionColor = base.GetDisplayCheckColor(basePoint);
				pri.SetCGColor(convictionColor);
				pri.AddShadingItemsToShadingEntity(se,(ShadingCreateSettings)shadingDocument.Settings);
			}
			else
				primitive.AddShadingItemsToShadingEntity(se, (ShadingCreateSettings)shadingDocument.Settings);
			return se;
		}

		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface) {
			// The surface-specific box sets only its Center, the midpoint of the upper right top
			// and upper left bottom corners.
			return new Box() {
				Center = (this.RightTopPointOfUpper + this.LeftBottomPointOfUpper) * 0.5
			};
		}

		/// <summary>図形の境界ボックスを取得します</summary>
		/// <returns></returns>
		public override Box GetBoundingBox() {
			var result = primitive.GetBoundingBox();
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(VCBOX clipBox) {
			// Only the axis line from GetClipBaseLine is tested against the clip box, not the full
			// cross-section.
			var line = this.GetClipBaseLine();
			var result = clipBox.Intersects(line);
			return result;
		}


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
			// The item key joins EntityType with HeightA, HeightB, HeightLip and Thickness
			// separated by ×.
			return this.EntityType + "\\" + this.HeightA + "×" + this.HeightB + "×" + this.HeightLip + "×" + this.Thickness;
		}

		public override Point GetInterferenceNormal() {
			return this.Normal;
		}

		public override Point GetInterferenceVector() {
			return this.Vector;
		}


		/// <summary>図形を移動します</summary>
		public virtual void Move(MoveArg arg) {
			// Moving translates the primitive by the move vector after Backup.
			this.Backup();
			primitive.Move(arg.MoveVector);
		}
		/// <summary>図形を回転移動します</summary>
		public virtual void Rotate(RotateArg arg) {
			this.Backup();
			// Rotate, Scale and Reverse all shift the base point to the origin, transform and
			// shift back, so the transform acts about arg.BasePoint; rotating about a point 100
			// from the member turns it around that point, not its own base.
			var vector = -arg.BasePoint;
			this.primitive.Move(vector);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
		}
		/// <summary>図形を拡大縮小します</summary>
		public virtual void Scale(ScaleArg arg) {
			this.Backup();
			var vector = -arg.BasePoint;
			this.primitive.Move(vector);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
		}
		/// <summary>図形を軸対称に反転します</summary>
		public virtual void Reverse(ReverseArg arg) {
			this.Backup();
			var vector = -arg.BasePoint;
			this.primitive.Move(vector);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
		}
		/// <summary>指定された条件で図形を移動します</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MeasureMove(MeasureArg arg) {
			string movePoint = null;
			// Identical base and move names cannot define a measure, so nothing changes.
			if (arg.BasePointName == arg.MovePointName)
				return false;
			this.Backup();
			movePoint = null;
			if (!this.GetParameter(arg.BasePointName, ref movePoint))
				return false;
			// Both points are read back through GetParameter by name, so any name GetParameter
			// resolves, including interpolated line points, can be used; an unresolved name
			// returns false.
			var point = Point.Parse(movePoint);
			if (!this.GetParameter(arg.MovePointName, ref movePoint))
				return false;
			var point2 = Point.Parse(movePoint);
			var vector = this.Vector;
			var normal = this.Normal;
			// Only measures along an axis other than the member's own normal/vector pair are
			// handled here.
			// Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
			if (arg.GetAxisType(normal, vector) > MeasureArg.AxisTypes.AXIS_Y)
				return false;
			var vector2 = -YVector * (HeightB * 0.5);
			var center = BasePoint + vector2;
			// The measured rectangle has the member's length as width and HeightB as height,
			// centred half of HeightB behind BasePoint along YVector.
			var rectangle = new Rectangle() {
				Center = center,
				Width = Depth,
				Height = HeightB,
				Normal = Normal,
				Vector = Vector
			};
			if (!arg.MeasureMoveRectangle(ref rectangle, point, point2))
				return false;
			var thickness = Thickness;
			var minHeight = thickness * 2.0;
			// A measured height under twice the thickness is raised to it, keeping the
			// CheckParameters rule that HeightB is at least twice Thickness.
			if (rectangle.Height < minHeight)
				rectangle.Height = Thickness * 2.0;
			Depth = rectangle.Width;
			HeightB = rectangle.Height;
			// The new base point is the midpoint of the rectangle's edges 1 and 0, applied after
			// Depth and HeightB.
			var edge = rectangle.get_Edge(1);
			var edge2 = rectangle.get_Edge(0);
			var point3 = (edge2 + edge) / 2.0;
			BasePoint = point3;
			return true;
		}
		/// <summary>プリミティブリストを作成する</summary>
		public virtual PrimitiveList CreatePrimitiveList() {
			var result = new PrimitiveList();
			// A clone is returned so callers cannot change the entity's primitive through the
			// list.
			var priminative = this.primitive.Clone();
			result.Add(priminative);
			return result;
		}
		/// <summary>軸方向図形編集機能を実装します</summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {
			this.Backup();
			if (arg.Name == "LeftPoint" || arg.Name == "RightPoint") {
				if (arg.basePointIsCenter) {
					// A centred edit moves both ends, so the length change is doubled: Value 50
					// adds 100.
					var lengthChange = arg.Value * 2.0;
					var depth = this.Depth + lengthChange;
					// The raw depth is written first so GetMinSteelLength measures the new shape;
					// a negative minimum is then added back to the length before the final Depth
					// assignment.
					primitive.Depth = depth;
					var minSteelLength = this.GetMinSteelLength();
					if (minSteelLength < 0.0) {
						depth -= minSteelLength;
					}
					this.Depth = depth;
				} else {
					var depth2 = this.Depth;
					var value = arg.Value;
					var depth3 = this.Depth + value;
					primitive.Depth = depth3;
					var minSteelLength2 = this.GetMinSteelLength();
					if (minSteelLength2 < 0.0) {
						depth3 -= minSteelLength2;
					}
					if (arg.Name == "RightPoint") {
						// With one end fixed the base shifts half the change. Example: Depth 1000
						// and Value 200 give 1200; for RightPoint the base moves 100 along Vector,
						// so the left end stays put and the right end moves 200.
						var vector = this.Vector * ((depth2 - depth3) * 0.5);
						var basePoint = this.BasePoint - vector;
						this.BasePoint = basePoint;
					} else {
						var vector = this.Vector * ((depth2 - depth3) * 0.5);
						var basePoint = this.BasePoint + vector;
						this.BasePoint = basePoint;
					}
					this.Depth = depth3;
				}
			} else if (arg.Name == "TopPointOfLower") {
				var value = arg.Value;
				// HeightA comes from Calc.GetAboveMinimumValue and is then clamped to at least
				// twice the thickness.
				this.HeightA = Calc.GetAboveMinimumValue(false, this.HeightA, value);
				if (this.HeightA < Thickness * 2) {
					this.HeightA = Thickness * 2;
				}
			} else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower") {
				var value = arg.Value;
				// HeightB is clamped only to the thickness here, a lower limit than the
				// twice-thickness rule in CheckParameters.
				this.HeightB = Calc.GetAboveMinimumValue(false, this.HeightB, value);
				if (this.HeightB < Thickness) {
					this.HeightB = Thickness;
				}
			}
		}
		/// <summary>ルート情報を設定する座標を取得します</summary>
		/// <param name="connectCenter">芯々なら真</param>
		/// <returns></returns>
		public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter) {
			// The route point is the midpoint of StartPoint and EndPoint whatever connectCenter
			// says.
			return (StartPoint + EndPoint) * 0.5;
		}
		public virtual Point GetFrameRouteVector() {
			return this.Vector;
		}

		public virtual Point GetFrameRouteNormal() {
			return this.Normal;
		}

		/// <summary>
		/// For frame routes the width is HeightB and the height HeightA.
		/// </summary>
		public virtual double GetFrameShapeWidth() {
			return this.HeightB;
		}

		public virtual double GetFrameShapeHeight() {
			return this.HeightA;
		}

		public virtual Alignment GetFrameRouteInfomationTextAlignment() {
			return Alignment.Center;
		}
		/// <summary>指定されたパラメータで図形を編集します</summary>
		public virtual void Stretch(StretchArg arg) {
			bool startPointFlag = false;
			// StretchDirection decides whether the selection holds the start or the end; a false
			// return leaves the member unchanged.
			if (!arg.SelectRange.StretchDirection(this.StartPoint, this.EndPoint, ref startPointFlag))
				return;
			var startPoint = this.StartPoint;
			var endPoint = this.EndPoint;
			var vector = endPoint - startPoint;
			var vector2 = vector.UnitVector();
			// Only the move component along the start-to-end direction counts, negated when the
			// start is moved so that pulling outward lengthens the member.
			var value = arg.MoveVector.ComponentsOfVector(vector2);
			double moveAlong;
			if (startPointFlag)
				moveAlong = -value;
			else
				moveAlong = value;
			var depth = Depth + moveAlong;
			var edgeLength = this.GetEdgeLength();
			// The new length may not drop below GetEdgeLength, and a result under 0.01 deletes the
			// entity instead of resizing it.
			if (depth < edgeLength) {
				depth = edgeLength;
			}
			if (depth < 0.01) {
				base.Delete();
				return;
			}
			// The base shifts half the change towards the moved end. Example: Depth 1000, end
			// moved 200 outward gives 1200 and the base moves 100 along Vector, so the start stays
			// fixed.
			var offset = Vector * ((Depth - depth) * 0.5);
			Point  point2;
			if (startPointFlag)
				point2 = offset;
			else
				point2 = -offset;
			var basePoint = BasePoint + point2;
			BasePoint = basePoint;
			Depth = depth;
		}
		/// <summary>指定した物が同じ形状で重なっているかどうかを返す</summary>
		/// <returns>ほぼ重なっている場合は True</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity) {
			var other = entity as LightGaugeSteelOfWBarType;
			if (other == null)
				return false;
			var p = primitive;
			var op = other.primitive;
			// External entities are compared through clones moved by their ExternalBasePoint,
			// leaving the stored primitives untouched.
			if (this.IsExternal) {
				p = p.Clone() as SteelOfLipType;
				var vector = this.ExternalBasePoint;
				p.Move(vector);
			}
			if (entity.IsExternal) {
				op = op.Clone() as SteelOfLipType;
				var vector = entity.ExternalBasePoint;
				op.Move(vector);
			}
			// Shapes count as overlapping when the primitives are near within 0.001.
			if (!p.IsNear(op, 0.001))
				return false;
			return true;
		}
		#endregion

		#region Enums
		/// <summary>
		/// Selects the lines built by GetLine; the member names match the line names used in
		/// GetParameter and CreateSearchPoints.
		/// </summary>
		public enum GetLineFlag : int {
			OnLineLeftOfUpper,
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
		}
		#endregion

		#region Private values
		/// <summary>
		/// Holds all geometry and styling; the entity has no separate copy of any dimension or
		/// colour.
		/// </summary>
		private SteelOfLipType primitive;
		/// <summary>
		/// Null or empty means the floor name is derived from the base point's height each time
		/// BaseFloorName is read.
		/// </summary>
		private string baseFloorName;
		private const string ItemNamePrefix = "";
		#endregion
	}
}
