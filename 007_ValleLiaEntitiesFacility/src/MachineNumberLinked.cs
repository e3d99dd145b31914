/*
 * Encloses a code string in a circle, ellipse, capsule, rectangle or hexagon mark, splits it into
 * up to three rows at '-' characters and, when more than one link is counted, adds a "×n" label.
 * GetPrimitives picks a per-shape builder; each builder sizes through GetScale, places splitter
 * lines and row texts, and narrows text with GetRatio when IsTextFit is set. Links sit partly in
 * the base linkage items and partly in externalLinkageItemDict, keyed by external reference ID;
 * LinkParts, EchoPartsCode, NotifyLinkage and UpdateMeInLinkExternal keep code, links and hidden
 * or deleted state in step. Setters call Backup before a change, and Read and Write persist fields
 * under "MachineNumber." keys.
 */
namespace ValleLia.Entities.Facility
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using ValleLia.Drawing;
	using ValleLia.Drawing.Text;
	using ValleLia.Databases;
	using static ValleLia.Application;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Shading;
	using ValleLia.Tools;
	using Arc = ValleLia.Primitives.Arc;
	using Circle = ValleLia.Primitives.Circle;
	using Ellipse = ValleLia.Primitives.Ellipse;
	using Line = ValleLia.Primitives.Line;
	using Rectangle = ValleLia.Primitives.Rectangle;
	using Text = ValleLia.Primitives.Text;
	using Color = System.Drawing.Color;
	using Calc = ValleLia.Math.Calc;
	using Point = ValleLia.Math.Point;
	using StringCollection = System.Collections.Specialized.StringCollection;
	using Document = ValleLia.Drawing.Document;

	/// <summary>機器番号を表すクラス。このクラスによりマークで囲まれた符号を記載します。</summary>
	[Serializable]
	public class MachineNumberLinked : CommonEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, ICreatePrimitiveList, IBaseFloorName, ILinkExternalEntity
	{
		#region クラスの宣言

		/// <summary>マーク種別を表す列挙型です。</summary>
		public enum MarkTypes
		{
			/// <summary>円形のマークを使用します。</summary>
			Circle,

			/// <summary>楕円形のマークを使用します。</summary>
			Ellipse,

			/// <summary>カプセル型のマークを使用します。</summary>
			Capsule,

			/// <summary>四角形のマークを使用します。</summary>
			Cube,

			/// <summary>六角形のマークを使用します。</summary>
			Hexagonal,
		}

		/// <summary>方向を表す列挙型です。</summary>
		public enum Direction
		{
			/// <summary>上。</summary>
			Up,

			/// <summary>下。</summary>
			Down,

			/// <summary>左。</summary>
			Left,

			/// <summary>右。</summary>
			Right,

			/// <summary>外側。重ならないよう外へずらす（MoveBasePoint では右と同じ向き）。</summary>
			Out,
		}

		#endregion

		#region フィールドの宣言

		/// <summary>ペンの色を表す整数。</summary>
		private short penColor;

		/// <summary>ペンの太さを表す整数。</summary>
		private short penWidth;

		/// <summary>ペンのパターンを表す整数。</summary>
		private short penPattern;

		/// <summary>CG色を表す整数。</summary>
		private uint cgColor;

		/// <summary>マーク種別を表す列挙子。</summary>
		private MarkTypes markType;

		/// <summary>マークの縦の長さ。</summary>
		private double height;

		/// <summary>マークの横の長さ。</summary>
		private double width;

		/// <summary>基点。マークの中心点。</summary>
		private Point basePoint;

		/// <summary>ベクトル。</summary>
		private Point baseVector;

		/// <summary>符号。</summary>
		private string partsCode;

		/// <summary>所属するフル名称。</summary>
		private string partsFullID;

		/// <summary>テキストの書式設定</summary>
		private Setting textSetting;

		/// <summary>背景抜きの有無。</summary>
		private bool background;

		/// <summary>連結数のサイズをテキスト高さの何倍のサイズにするか。</summary>
		private double attachSize;

		/// <summary>テキストが図形に外接しているかどうか。</summary>
		private bool isTextFit;

		/// <summary>ペーパーサイズで指定していない場合の縮尺。</summary>
		private double standardScale;

		/// <summary>区切り行数。</summary>
		private int rowCount;

		/// <summary>区切り文字「-」に設定する配列。</summary>
		private int[] rowDelimiter;

		/// <summary>機器番号を非表示にするかどうか。</summary>
		private bool isHide;

		/// <summary>
		/// 外部参照から連結する機器のリンクデータ。
		/// Key：外部参照ID
		/// Value：LinkageItem[]
		/// </summary>
		private Dictionary<uint, List<LinkageItem>> externalLinkageItemDict;

		/// <summary>
		/// 選択された機器ID
		/// </summary>
		private List<uint> selectedLinkedEntities;

		#endregion

		#region 生成と消滅

		/// <summary>コンストラクタ。</summary>
		public MachineNumberLinked()
			: base()
		{
			// MarkTypes.Circle is the enum's first member, so markType already holds it and the
			// setter returns without calling Backup; the line only states the default explicitly.
			this.MarkType = MarkTypes.Circle;
			this.baseVector = Point.XVector;
			this.partsCode = "";
			// textSetting is written field by field without ever being created, so Setting is a
			// value type; these fixed values (horizontal, scaling on, no line or top-bottom
			// spacing, bottom fitting) are the same ones SetTextFormat reimposes.
			this.textSetting.Vertical = false;
			this.textSetting.Scaling = true;
			this.textSetting.LineSpace = 0;
			this.textSetting.Fitting = Alignment.Bottom;
			this.textSetting.TopBottomMargin = 0;
			this.textSetting.BasedOnFirstLine = false;
			// Two rows with delimiter counts [1, 1] mean the first row ends at the first '-' and,
			// with three rows, the last row starts after the last '-'; SplitPartsCode reads these
			// counts through the indexer.
			this.rowCount = 2;
			this.rowDelimiter = new int[2];
			this.rowDelimiter[0] = 1;
			this.rowDelimiter[1] = 1;
			// externalLinkageItemDict is left null here; null means no external links, and
			// LinkedExternal, CountLinkageItemWithExternal, Write and the link methods all test
			// for it before use.
			this.selectedLinkedEntities = new List<uint>();
		}

		#endregion

		#region プロパティ

		/// <summary>ペンの色を表す整数。</summary>
		public override short PenColor
		{
			get { return this.penColor; }
			set
			{
				// Every setter in this region compares first and calls Backup only when the value
				// actually changes, so assigning the current value records nothing.
				if (this.penColor != value) {
					this.Backup();
					this.penColor = value;
				}
			}
		}

		/// <summary>ペンの太さを表す整数。</summary>
		public override short PenWidth
		{
			get { return this.penWidth; }
			set
			{
				if (this.penWidth != value) {
					this.Backup();
					this.penWidth = value;
				}
			}
		}

		/// <summary>ペンのパターンを表す整数。</summary>
		public override short PenPattern
		{
			get { return this.penPattern; }
			set
			{
				if (this.penPattern != value) {
					this.Backup();
					this.penPattern = value;
				}
			}
		}

		/// <summary>CG色を表す整数。</summary>
		public override uint CGColor
		{
			get { return this.cgColor; }
			set
			{
				if (this.cgColor != value) {
					this.Backup();
					this.cgColor = value;
				}
			}
		}

		/// <summary>基点。</summary>
		public override Point BasePoint
		{
			get { return this.basePoint; }
			set
			{
				if (this.basePoint == value) return;
				this.Backup();
				this.basePoint = value;
			}
		}

		/// <summary>マークの種別。初期値は、MarkTypes.Circle。</summary>
		public MarkTypes MarkType
		{
			get { return this.markType; }
			set
			{
				if (this.markType != value) {
					this.Backup();
					this.markType = value;
				}
			}
		}

		/// <summary>種別がCIRCLEである場合の直径。</summary>
		public double CircleDiameter
		{
			// The diameter is kept in the height field that CubeHeight, EllipseHeight and
			// CapsuleHeight also read, so a value entered for one mark type carries over when
			// MarkType changes; HexagonalDiameter reads it through this property as well.
			get { return this.CubeHeight; }
			set
			{
				this.CubeHeight = value;
				this.CubeWidth = value * 2;
			}
		}

		/// <summary>種別がELLIPSEである場合の横直径。</summary>
		public double EllipseWidth
		{
			// Ellipse and capsule sizes have no fields of their own: they read and write width and
			// height through CubeWidth and CubeHeight, which supply the change check and the
			// Backup call.
			get { return this.CubeWidth; }
			set
			{
				this.CubeWidth = value;
			}
		}

		/// <summary>種別がELLIPSEである場合の縦直径。</summary>
		public double EllipseHeight
		{
			get { return this.CubeHeight; }
			set
			{
				this.CubeHeight = value;
			}
		}

		/// <summary>種別がCAPSULEである場合の横の長さ。</summary>
		public double CapsuleWidth
		{
			get { return this.CubeWidth; }
			set
			{
				this.CubeWidth = value;
			}
		}

		/// <summary>種別がCAPSULEである場合の縦の長さ。</summary>
		public double CapsuleHeight
		{
			get { return this.CubeHeight; }
			set
			{
				this.CubeHeight = value;
			}
		}

		/// <summary>種別がCUBEである場合の横の長さ。</summary>
		public double CubeWidth
		{
			get { return this.width; }
			set
			{
				if (this.width != value) {
					this.Backup();
					this.width = value;
				}
			}
		}

		/// <summary>種別がCUBEである場合の縦の長さ。</summary>
		public double CubeHeight
		{
			get { return this.height; }
			set
			{
				if (this.height != value) {
					this.Backup();
					this.height = value;
				}
			}
		}

		/// <summary>種別がHexagonalである場合の外接円の直径。</summary>
		public double HexagonalDiameter
		{
			get { return this.CircleDiameter; }
			set
			{
				this.CircleDiameter = value;
			}
		}

		/// <summary>符号。初期値は空文字。</summary>
		public string PartsCode
		{
			get
			{
				// A null or empty field reads as "", so callers, Write and the text builders never
				// receive null for the code.
				if (string.IsNullOrEmpty(this.partsCode)) return "";
				return this.partsCode;
			}
			set
			{
				// The incoming code is normalized before the equality test, so a value differing
				// only in surrounding spaces or line breaks counts as unchanged and records no
				// Backup.
				value = MachineNumberLinked.NormalizePartsCode(value);
				if (StringConvert.IsEqualString(this.partsCode, value)) return;
				this.Backup();
				this.partsCode = value;
			}
		}

		/// <summary>所属するフル名称。</summary>
		public string PartsFullID
		{
			get { return this.partsFullID; }
			set
			{
				// Only non-null values are trimmed; a null value is compared and, if different
				// from the stored one, kept as null.
				if (value != null) value = value.Trim();
				if (StringConvert.IsEqualString(this.partsFullID, value)) return;
				this.Backup();
				this.partsFullID = value;
			}
		}

		/// <summary>文字フォント名。</summary>
		public string FontName
		{
			get { return this.textSetting.FamilyName; }
			set
			{
				// Null becomes "", so the stored family name is not null after a set through this
				// property.
				if (value != null) value = value.Trim(); else value = "";
				if (this.FontName == value) return;
				this.Backup();
				this.textSetting.FamilyName = value;
			}
		}

		/// <summary>文字サイズ。</summary>
		public double FontSize
		{
			get { return this.textSetting.Size; }
			set
			{
				if (this.FontSize == value) return;
				this.Backup();
				this.textSetting.Size = value;
			}
		}

		/// <summary>文字の縦横比。</summary>
		public double FontRatio
		{
			// The ratio is exposed as a percentage of Magnification: a magnification of 0.8 reads
			// as 80, and setting 80 stores 0.8.
			get { return this.textSetting.Magnification * 100; }
			set
			{
				if (this.FontRatio == value) return;
				this.Backup();
				this.textSetting.Magnification = value / 100;
			}
		}

		/// <summary>文字装飾。True:太字。</summary>
		public bool Bold
		{
			get { return this.textSetting.Bold; }
			set
			{
				if (this.Bold == value) return;
				this.Backup();
				this.textSetting.Bold = value;
			}
		}

		/// <summary>文字装飾。True:斜体。</summary>
		public bool Italic
		{
			get { return this.textSetting.Italic; }
			set
			{
				if (this.Italic == value) return;
				this.Backup();
				this.textSetting.Italic = value;
			}
		}

		/// <summary>文字の空け量。</summary>
		public double CharVacancy
		{
			get { return this.textSetting.Space; }
			set
			{
				if (this.CharVacancy == value) return;
				this.Backup();
				this.textSetting.Space = value;
			}
		}

		/// <summary>横マージン。</summary>
		public double HorizontalMargin
		{
			get { return this.textSetting.LeftRightMargin; }
			set
			{
				if (this.HorizontalMargin == value) return;
				this.Backup();
				this.textSetting.LeftRightMargin = value;
			}
		}

		/// <summary>テキストマージン背景抜き。</summary>
		public bool Background
		{
			get { return this.background; }
			set
			{
				if (this.Background == value) return;
				this.Backup();
				this.background = value;
			}
		}

		/// <summary>連結数のサイズをテキスト高さの何倍のサイズにするか。</summary>
		public double AttachSize
		{
			get { return this.attachSize; }
			set
			{
				if (this.AttachSize == value) return;
				this.Backup();
				this.attachSize = value;
			}
		}

		/// <summary>テキストが図形に外接しているかどうか</summary>
		public bool IsTextFit
		{
			get { return this.isTextFit; }
			set
			{
				if (this.IsTextFit == value) return;
				this.Backup();
				this.isTextFit = value;
			}
		}

		/// <summary>ペーパーサイズで指定しているかどうか。</summary>
		public bool ScaleModePaper
		{
			// Paper mode is not a separate field; it is exactly the state in which StandardScale
			// is 0.
			get { return (this.StandardScale == 0 ? true : false); }
			set
			{
				if (this.ScaleModePaper == value) return;
				this.Backup();
				// Turning paper mode on stores 0; turning it off derives a scale from the current
				// viewport as 1 / TransformScale, or 1 without a viewport. Because the old value
				// is 0 when leaving paper mode, the StandardScale setter stores the new scale
				// without rescaling any size.
				if (value) {
					this.StandardScale = 0;
				} else {
					Viewport vp = this.CurrentViewport;
					if (vp != null) {
						this.StandardScale = 1 / vp.TransformScale;
					} else {
						this.StandardScale = 1;
					}
				}
			}
		}

		/// <summary>ペーパーサイズで指定していない場合の縮尺 ※値が入っていない場合は、ペーパーサイズで指定しているとみなす。</summary>
		public double StandardScale
		{
			get { return this.standardScale; }
			set
			{
				if (this.StandardScale == value) return;
				this.Backup();
				// Sizes are rescaled so the drawn size stays the same when the scale changes, but
				// only when the old scale is nonzero and a viewport exists. Example: old 0.01, new
				// 0.02 gives vScale 0.5, so a height of 10 becomes 5; GetScale then returns 50
				// instead of 100, and 5 / 50 equals 10 / 100.
				if (this.StandardScale != 0 && this.CurrentViewport != null) {
					double vScale;
					Viewport vp = this.CurrentViewport;
					// Switching to paper mode (value 0) uses the viewport scale instead: with old
					// scale 0.01 and TransformScale 100, vScale is 1 and the sizes stay as they
					// are.
					if (value == 0) {
						vScale = vp.TransformScale * this.StandardScale;
					} else {
						vScale = this.StandardScale / value;
					}
					this.height = this.height * vScale;
					this.width = this.width * vScale;
					this.attachSize = this.attachSize * vScale;
					this.textSetting.Scale(vScale);
				}
				this.standardScale = value;
			}
		}

		/// <summary>区切り行数。</summary>
		public int RowCount
		{
			get { return this.rowCount; }
			set
			{
				if (this.RowCount != value) {
					// Only 1, 2 or 3 rows are accepted; any other value is ignored silently, with
					// no Backup.
					if (1 <= value && value <= 3) {
						this.Backup();
						this.rowCount = value;
					}
				}
			}
		}

		/// <summary>区切り文字「-」に設定する配列。</summary>
		[System.Runtime.CompilerServices.IndexerName("RowDelimiter")]
		public int this[int index]
		{
			get
			{
				// Indexes outside rowDelimiter read as 0 and writes to them are ignored; the array
				// has two entries, one for the first row and one for the last row of a three-row
				// split.
				if (index >= 0 && index < this.rowDelimiter.Length) {
					return this.rowDelimiter[index];
				} else {
					return 0;
				}
			}
			set
			{
				if (index >= 0 && index < this.rowDelimiter.Length) {
					if (this.rowDelimiter[index] != value) {
						this.Backup();
						this.rowDelimiter[index] = value;
					}
				}
			}
		}

		/// <summary>外部リンクされているかどうか</summary>
		public bool LinkedExternal
		{
			get
			{
				// Values.Count is the number of dictionary entries, one per external reference ID,
				// not the number of linkage items inside them.
				bool linked = this.externalLinkageItemDict != null && this.externalLinkageItemDict.Values.Count > 0;
				GC.KeepAlive(this);
				return linked ? true : false;
			}
		}

		#endregion

		#region メソッド

		/// <summary>マークの図形を戻します。</summary>
		public Primitives GetPrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			Primitives result;
			// Any mark type not matched by the tests below, Circle included, falls through to the
			// circle builder.
			if (this.MarkType == MarkTypes.Ellipse) {
				result = this.GetEllipseTypePrimitives(drawingSurface, createSettings);
			} else if (this.MarkType == MarkTypes.Capsule) {
				result = this.GetCapsuleTypePrimitives(drawingSurface, createSettings);
			} else if (this.MarkType == MarkTypes.Cube) {
				result = this.GetCubeTypePrimitives(drawingSurface, createSettings);
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				result = this.GetHexagonalTypePrimitives(drawingSurface, createSettings);
			} else {
				result = this.GetCircleTypePrimitives(drawingSurface, createSettings);
			}
			// Pen colour, width, pattern and CG colour are applied after building, so the
			// per-shape builders leave them unset and every primitive in the result gets the
			// entity's values.
			foreach (Primitive primitive in result.Values) {
				primitive.SetPenColor(this.PenColor);
				primitive.SetPenWidth(this.PenWidth);
				primitive.SetPenPattern(this.PenPattern);
				primitive.SetCGColor(this.CGColor);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>円形マークの図形を戻します。</summary>
		private Primitives GetCircleTypePrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			// The direction and normal are mapped through the surface's reverse matrix so the mark
			// lies in the display plane; with no surface they stay the stored vector and world Z.
			// The same preparation opens every shape builder and GetTextPrimitive.
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			// Stored sizes are divided by this scale; with a diameter of 10 and a scale of 100 the
			// radius below is 0.05.
			double scale = this.GetScale(drawingSurface, createSettings);
			Point basePoint = this.BasePoint;
			Primitives result = new Primitives();
			Circle circle = new Circle();
			circle.Shape.Center = basePoint;
			circle.Shape.Radius = (this.CircleDiameter * 0.5) / scale;
			circle.Shape.Normal = z;
			circle.Shape.Vector = v;
			result.Add("Circle", circle);
			// The array length equals RowCount and unused entries are null, so each row is tested
			// before a text is made, while splitter lines are drawn whatever the code holds.
			string[] rows = this.SplitPartsCode();
			int rowCount = rows.Length;
			if (rowCount == 1) {
				if (!string.IsNullOrEmpty(rows[0])) {
					Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rows[0], basePoint);
					if (rowText != null) {
						if (this.IsTextFit) this.FitPartsCodePrimitiveToCircle(drawingSurface, rowText, circle, true);
						result.Add("RowText", rowText);
					}
				}
			} else if (rowCount == 2) {
				//中心線で区切る

				Point dVector = v * circle.Shape.Radius;
				// Two rows are separated by the diameter along the direction vector, from base +
				// v·r to base − v·r.
				Point startPoint = basePoint + dVector;
				Point endPoint = basePoint - dVector;
				Line splitter = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter != null) result.Add("Splitter", splitter);

				//上下を対象にテキスト表現する
				Point upperPoint = circle.Shape.YVector * (circle.Shape.Radius * 0.5);
				// The upper row is centred half a radius above the base point and the lower row
				// half a radius below, the middle of each half disc; r = 0.05 puts them at ±0.025.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {

						int f = 1;
						// f is +1 for the first row and −1 for the second, mirroring the same
						// offset below the centre.
						if (row != 0) f = -f;
						Point lowerPoint = upperPoint * f;
						Point point = basePoint + lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							// The first row is fitted where the text's upper edge meets the circle
							// and the second where its lower edge does, the narrower side of each
							// half disc.
							if (this.IsTextFit) this.FitPartsCodePrimitiveToCircle(drawingSurface, rowText, circle, row == 0 ? true : false);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 2);
			} else if (rowCount == 3) {
				double length = circle.Shape.Radius;
				// length / 3.0 / length is always 1/3, so the angle is asin(1/3), about 19.47°,
				// the point on the circumference at a height of r/3. The first splitter runs from
				// 19.47° to −199.47° (160.53°), both at +r/3; the second mirrors it at −r/3,
				// giving three bands.
				double circularAngle = Angle.ToDegree(Math.Asin(length / 3.0 / length));
				Point startPoint = circle.Shape.GetPointInCircumference(circularAngle);
				double lowerCircularAngle = -circularAngle;
				Point endPoint = circle.Shape.GetPointInCircumference(lowerCircularAngle - 180.0);
				Line splitter1 = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter1 != null) result.Add("Splitter1", splitter1);
				startPoint = circle.Shape.GetPointInCircumference(lowerCircularAngle);
				endPoint = circle.Shape.GetPointInCircumference(circularAngle + 180.0);
				Line splitter2 = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter2 != null) result.Add("Splitter2", splitter2);

				//上中下を対象にテキスト表現する
				Point upperPoint = circle.Shape.YVector * (circle.Shape.Radius * 2 / 3.0);
				// Rows sit at +2r/3, 0 and −2r/3 (row − 1 gives −1, 0, 1 and the offset is
				// subtracted), the middles of the upper band, the centre band and the lower band.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						Point lowerPoint = upperPoint * (row - 1);
						Point point = basePoint - lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							// Rows 0 and 1 are fitted at their upper edge and row 2 at its lower
							// edge.
							if (this.IsTextFit) this.FitPartsCodePrimitiveToCircle(drawingSurface, rowText, circle, row == 2 ? false : true);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 3);
			}
			// The count label appears only when more than one link is counted, internal links plus
			// those of resolved external references.
			if (this.CountLinkageItemWithExternal() > 1) {
				Point point = default(Point);
				double radius = circle.Shape.Radius;
				double size = this.AttachSize / scale;
				Alignment attachAlignment;
				// When the label height exceeds the radius it is hung from the bottom-right corner
				// of the circle's bounding square, the bottom point moved one radius along the
				// vector, with LeftTop alignment.
				if (size > radius) {
					Point lowerPoint = circle.Shape.Vector * radius;
					point = circle.Shape.GetPointInCircumference(-90) + lowerPoint;
					attachAlignment = Alignment.LeftTop;
				} else {
					// Otherwise the anchor is the point on the right of the circumference whose
					// depth below the centre is r − size, leaving a gap of size to the bottom.
					// Example: r = 5 and size = 2 give asin(0.6) ≈ 36.87° and the point (4, −3).
					double circularAngle = Angle.ToDegree(Math.Asin((radius - size) / radius));
					point = circle.Shape.GetPointInCircumference(-circularAngle);
					attachAlignment = Alignment.Bottom;
				}
				Text attachTextPrimitive = this.GetAttachTextPrimitive(drawingSurface, createSettings, attachAlignment, point);
				if (attachTextPrimitive != null) result.Add("AttachText", attachTextPrimitive);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>楕円形マークの図形を戻します。</summary>
		private Primitives GetEllipseTypePrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			// Follows the circle builder step for step, with XRadius taken from the width and
			// YRadius from the height.
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Point basePoint = this.BasePoint;
			Primitives result = new Primitives();
			Ellipse ellipse = new Ellipse();
			ellipse.Shape.Center = basePoint;
			ellipse.Shape.Normal = z;
			ellipse.Shape.Vector = v;
			ellipse.Shape.XRadius = (this.EllipseWidth * 0.5) / scale;
			ellipse.Shape.YRadius = (this.EllipseHeight * 0.5) / scale;
			result.Add("Ellipse", ellipse);
			string[] rows = this.SplitPartsCode();
			int rowCount = rows.Length;
			if (rowCount == 1) {
				if (!string.IsNullOrEmpty(rows[0])) {
					Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rows[0], basePoint);
					if (rowText != null) {
						if (this.IsTextFit) this.FitPartsCodePrimitiveToEllipse(drawingSurface, rowText, ellipse, true);
						result.Add("RowText", rowText);
					}
				}
			} else if (rowCount == 2) {
				//中心線で区切る
				Point dVector = v * ellipse.Shape.XRadius;
				// Two rows are divided by the full horizontal axis, base ± v·XRadius.
				Point startPoint = basePoint + dVector;
				Point endPoint = basePoint - dVector;
				Line splitter = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter != null) result.Add("Splitter", splitter);

				//上下を対象にテキスト表現する
				Point upperPoint = ellipse.Shape.YVector * (ellipse.Shape.YRadius * 0.5);
				// Rows sit at ±YRadius/2, the middles of the upper and lower halves.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						int f = 1;
						if (row != 0) f = -f;
						Point lowerPoint = upperPoint * f;
						Point point = basePoint + lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							if (this.IsTextFit) this.FitPartsCodePrimitiveToEllipse(drawingSurface, rowText, ellipse, row == 0 ? true : false);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 2);
			} else if (rowCount == 3) {

				// For three rows a line through the centre along the direction vector is raised by
				// YRadius/3 and intersected with the ellipse, giving the upper chord's ends;
				// moving those points by −2·YRadius/3 gives the lower chord at −YRadius/3, which
				// also lies on the ellipse by its symmetry. With YRadius 3 the chords sit at +1
				// and −1.
				Point p = basePoint + ellipse.Shape.Vector;
				ValleLia.Math.Line xVector = new ValleLia.Math.Line(basePoint, p);
				Point upperPoint = ellipse.Shape.YVector * (ellipse.Shape.YRadius / 3.0);
				xVector.Move(upperPoint);
				PointArray array = ellipse.Shape.GetCrossPoint(xVector.S, xVector.E);
				Point startPoint = array[1];
				Point endPoint = array[0];
				Line splitter1 = this.GetLinePrimitives(endPoint, startPoint);
				if (splitter1 != null) result.Add("Splitter1", splitter1);
				Point lowerPoint = ellipse.Shape.YVector * (ellipse.Shape.YRadius / -1.5);
				array.Move(lowerPoint);
				startPoint = array[1];
				endPoint = array[0];
				Line splitter2 = this.GetLinePrimitives(endPoint, startPoint);
				if (splitter2 != null) result.Add("Splitter2", splitter2);

				//上中下を対象にテキスト表現する
				Point upperPoints = ellipse.Shape.YVector * (ellipse.Shape.YRadius / 1.5);
				// Rows sit at +2·YRadius/3, 0 and −2·YRadius/3, the middles of the three bands.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						Point lowerPoints = upperPoints * (row - 1);
						Point point = basePoint - lowerPoints;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							if (this.IsTextFit) this.FitPartsCodePrimitiveToEllipse(drawingSurface, rowText, ellipse, row == 2 ? false : true);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 3);
			}
			if (this.CountLinkageItemWithExternal() > 1) {
				Point point = default(Point);
				double yRadius = ellipse.Shape.YRadius;
				double size = this.AttachSize / scale;
				Alignment attachAlignment;
				// A label taller than YRadius hangs from the bottom-right corner of the bounding
				// rectangle, centre + v·XRadius − YVector·YRadius, aligned LeftTop.
				if (size > yRadius) {
					Point lowerPoint = ellipse.Shape.YVector * yRadius;
					Point upperPoints = ellipse.Shape.Vector * ellipse.Shape.XRadius;
					point = basePoint + upperPoints - lowerPoint;
					attachAlignment = Alignment.LeftTop;
				} else {
					// Otherwise the horizontal line through the centre is lowered by YRadius −
					// size, and its first crossing with the ellipse becomes the bottom-aligned
					// anchor, a height of size above the ellipse's lowest point.
					Point p = basePoint + ellipse.Shape.Vector;
					ValleLia.Math.Line xVector = new ValleLia.Math.Line(basePoint, p);
					Point upperPoint = (-(ellipse.Shape.YVector * (yRadius - size)));
					xVector.Move(upperPoint);
					point = ellipse.Shape.GetCrossPoint(xVector.S, xVector.E)[0];
					attachAlignment = Alignment.Bottom;
				}
				Text attachTextPrimitive = this.GetAttachTextPrimitive(drawingSurface, createSettings, attachAlignment, point);
				if (attachTextPrimitive != null) result.Add("AttachText", attachTextPrimitive);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>カプセル型マークの図形を戻します。</summary>
		private Primitives GetCapsuleTypePrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			Primitives result = new Primitives();
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Point basePoint = this.BasePoint;
			// The straight middle section is the larger size minus the height, and arcs of radius
			// height/2 close both ends. Example: width 30 and height 10 give a straight part of 20
			// and a total length of 30. When the width is not larger than the height, the
			// rectangle width is not set.
			double max = Math.Max(this.CapsuleWidth, this.CapsuleHeight);
			ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle();
			rect.Center = basePoint;
			rect.Normal = z;
			rect.Vector = v;
			rect.Height = this.CapsuleHeight / scale;
			if (max > this.CapsuleHeight) {
				rect.Width = (max - this.CapsuleHeight) / scale;
			}
			// The rectangle corners give the top and bottom straight edges; GetLinePrimitives
			// returns null for coincident corners, so with no straight part only the two arcs are
			// added.
			Line topLine = this.GetLinePrimitives(rect.get_Edge(0), rect.get_Edge(1));
			if (topLine != null) result.Add("CapsuleTop", topLine);
			Line bottomLine = this.GetLinePrimitives(rect.get_Edge(2), rect.get_Edge(3));
			if (bottomLine != null) result.Add("CapsuleBottom", bottomLine);
			// Arcs are centred on the rectangle's left and right midpoints; the left one sweeps
			// 180° from 90° and the right one 180° from 270°. The half height is passed unscaled
			// because GetArcPrimitives divides by the scale itself.
			Arc leftArc = this.GetArcPrimitives(drawingSurface, createSettings, rect.Left, this.CapsuleHeight * 0.5, 90, 180);
			if (leftArc != null) result.Add("CapsuleLeft", leftArc);
			Arc rightArc = this.GetArcPrimitives(drawingSurface, createSettings, rect.Right, this.CapsuleHeight * 0.5, 270, 180);
			if (rightArc != null) result.Add("CapsuleRight", rightArc);

			string[] rows = this.SplitPartsCode();
			int rowCount = rows.Length;
			if (rowCount == 1) {
				if (!string.IsNullOrEmpty(rows[0])) {
					Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rows[0], basePoint);
					if (rowText != null) {
						if (this.IsTextFit) this.FitPartsCodePrimitiveToCapsule(drawingSurface, rowText, rect, 0);
						result.Add("RowText", rowText);
					}
				}
			} else if (rowCount == 2) {
				//中心線で区切る
				Point endPoint = rightArc.Shape.Middle;
				// The splitter joins the arc midpoints, the capsule's leftmost and rightmost
				// points, so it spans the full length.
				Point startPoint = leftArc.Shape.Middle;
				Line splitter = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter != null) result.Add("Splitter", splitter);

				//上下を対象にテキスト表現する
				Point upperPoint = rect.YVector * (rect.Height * 0.25);
				// Rows sit at ±Height/4, the middles of the two halves.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						int f = 1;
						if (row != 0) f = -f;
						Point lowerPoint = upperPoint * f;
						Point point = basePoint + lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							// Each row of the two-row layout is fitted with an offset of half the
							// height, which GetCrossCapsuleLength uses to shorten the usable width
							// near the arcs.
							if (this.IsTextFit) this.FitPartsCodePrimitiveToCapsule(drawingSurface, rowText, rect, rect.Height * 0.5);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 2);
			} else if (rowCount == 3) {
				double maxSize = rect.Height;
				// maxSize / 3.0 / maxSize is always 1/3, so the angle is asin(1/3) ≈ 19.47°; on
				// arcs of radius Height/2 this gives chords at ±Height/6, dividing the capsule
				// into three bands of equal height.
				double circularAngle = Angle.ToDegree(Math.Asin(maxSize / 3.0 / maxSize));

				// The upper splitter joins the left arc at 180° − angle to the right arc at
				// +angle; the lower one joins 180° + angle to −angle.
				Point startPoint = leftArc.Shape.GetPointInCircumference(180.0 - circularAngle);
				Point endPoint = rightArc.Shape.GetPointInCircumference(circularAngle);
				Line splitter1 = this.GetLinePrimitives(endPoint, startPoint);
				if (splitter1 != null) result.Add("Splitter1", splitter1);

				startPoint = leftArc.Shape.GetPointInCircumference(circularAngle + 180.0);
				endPoint = rightArc.Shape.GetPointInCircumference(-circularAngle);
				Line splitter2 = this.GetLinePrimitives(endPoint, startPoint);
				if (splitter2 != null) result.Add("Splitter2", splitter2);

				//上中下を対象にテキスト表現する
				Point upperPoints = rect.YVector * (rect.Height / 3.0);
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						Point lowerPoint = upperPoints * (row - 1);
						Point point = basePoint - lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							if (this.IsTextFit) {
								double offset;
								if (row != 1) {
									// Outer rows get an offset of Height/1.5 for the fit, the
									// middle row none.
									offset = rect.Height / 1.5;
								} else {
									offset = 0;
								}
								this.FitPartsCodePrimitiveToCapsule(drawingSurface, rowText, rect, offset);
							}
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 3);
			}
			if (this.CountLinkageItemWithExternal() > 1) {
				Point point = default(Point);
				// Label placement follows the circle rule on the right end arc: a label taller
				// than its radius hangs from a rectangle corner moved one radius along the arc's
				// vector, otherwise it sits on the arc at depth radius − size below its centre.
				double radius = rightArc.Shape.Radius;
				double size = this.AttachSize / scale;
				Alignment attachAlignment;
				if (size > radius) {
					Point lowerPoint = rightArc.Shape.Vector * radius;
					point = rect.get_Edge(3) + lowerPoint;
					attachAlignment = Alignment.LeftTop;
				} else {
					double circularAngle = Angle.ToDegree(Math.Asin((radius - size) / radius));
					point = rightArc.Shape.GetPointInCircumference(-circularAngle);
					attachAlignment = Alignment.Bottom;
				}
				Text attachTextPrimitive = this.GetAttachTextPrimitive(drawingSurface, createSettings, attachAlignment, point);
				if (attachTextPrimitive != null) result.Add("AttachText", attachTextPrimitive);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>四角形マークの図形を戻します。</summary>
		private Primitives GetCubeTypePrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Point basePoint = this.BasePoint;
			Primitives result = new Primitives();
			Rectangle rect = new Rectangle();
			rect.Shape.Center = basePoint;
			// Width and height are divided by the scale directly, and the rectangle is centred on
			// the base point.
			rect.Shape.Width = this.CubeWidth / scale;
			rect.Shape.Height = this.CubeHeight / scale;
			rect.Shape.Normal = z;
			rect.Shape.Vector = v;
			result.Add("Cube", rect);
			string[] rows = this.SplitPartsCode();
			int rowCount = rows.Length;
			if (rowCount == 1) {
				if (!string.IsNullOrEmpty(rows[0])) {
					Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rows[0], basePoint);
					if (rowText != null) {
						if (this.IsTextFit) this.FitPartsCodePrimitiveToCube(drawingSurface, rowText, rect);
						result.Add("RowText", rowText);
					}
				}
			} else if (rowCount == 2) {
				//中心線で区切る
				Point dVector = v * rect.Shape.Width * 0.5;
				// Two rows are divided by a full-width line through the centre.
				Point startPoint = basePoint + dVector;
				Point endPoint = basePoint - dVector;
				Line splitter = this.GetLinePrimitives(startPoint, endPoint);
				if (splitter != null) result.Add("Splitter", splitter);

				//上下を対象にテキスト表現する
				Point upperPoint = rect.Shape.YVector * (rect.Shape.Height * 0.25);
				// Rows sit at ±Height/4, the middles of the two halves.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						int f = 1;
						if (row != 0) f = -f;
						Point lowerPoint = upperPoint * f;
						Point point = basePoint + lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							// Fitting checks only the rectangle width, so every row is limited by
							// the same width whatever its position.
							if (this.IsTextFit) this.FitPartsCodePrimitiveToCube(drawingSurface, rowText, rect);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 2);
			} else if (rowCount == 3) {
				//中心線で区切る
				Point dVector = v * rect.Shape.Width * 0.5;
				Point endPoint = basePoint + dVector;
				Point startPoint = basePoint - dVector;

				// Three rows are divided by full-width lines at ±Height/6, giving three bands,
				// each a third of the height.
				Point rVector = rect.Shape.YVector * (rect.Shape.Height / 6.0);
				Point point = startPoint + rVector;
				Point point2 = endPoint + rVector;
				Line splitter1 = this.GetLinePrimitives(point2, point);
				if (splitter1 != null) result.Add("Splitter1", splitter1);

				point = startPoint - rVector;
				point2 = endPoint - rVector;
				Line splitter2 = this.GetLinePrimitives(point2, point);
				if (splitter2 != null) result.Add("Splitter2", splitter2);

				//上中下を対象にテキスト表現する
				Point upperPoint = rect.Shape.YVector * (rect.Shape.Height / 3.0);
				// Rows sit at +Height/3, 0 and −Height/3, the middles of those bands.
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						Point lowerPoint = upperPoint * (row - 1);
						Point rowPoint = basePoint - lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, rowPoint);
						if (rowText != null) {
							if (this.IsTextFit) this.FitPartsCodePrimitiveToCube(drawingSurface, rowText, rect);
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 3);
			}
			if (this.CountLinkageItemWithExternal() > 1) {
				// The count label is placed at a fixed rectangle corner with LeftTop alignment,
				// whatever its size.
				Point point = rect.Shape.get_Edge(3);
				Text attachTextPrimitive = this.GetAttachTextPrimitive(drawingSurface, createSettings, Alignment.LeftTop, point);
				if (attachTextPrimitive != null) result.Add("AttachText", attachTextPrimitive);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>六角形マークの図形を戻します。</summary>
		private Primitives GetHexagonalTypePrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Point basePoint = this.BasePoint;
			Primitives result = new Primitives();
			RegularPolygon polygon = new RegularPolygon();
			// The regular polygon has six corners, and its Radius is the circumscribed radius,
			// half of HexagonalDiameter divided by the scale.
			polygon.Shape.Corners = 6;
			polygon.Shape.Center = basePoint;
			polygon.Shape.Radius = (this.HexagonalDiameter * 0.5) / scale;
			polygon.Shape.Normal = z;
			polygon.Shape.Vector = v;
			result.Add("Hexagonal", polygon);
			double fontSize = this.FontSize / scale;
			// limit is the corner-to-corner width, 2R, the widest a row can be.
			double limit = polygon.Shape.Radius * 2;
			string[] rows = this.SplitPartsCode();
			int rowCount = rows.Length;
			if (rowCount == 1) {
				if (!string.IsNullOrEmpty(rows[0])) {
					Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rows[0], basePoint);
					// GetPartsCodeTextPrimitive builds a new Text on every path, so rowText is
					// usable here before the null test below.
					if (this.IsTextFit) {
						Point[] points = rowText.GetEdge(drawingSurface);
						double textWidth = points[2].Distance(points[3]);
						// size = 2R − tan30°·fontSize is the hexagon's width half a font height
						// from the centre when its corners lie on the direction axis, as the
						// corner-to-corner splitter below assumes. Example: R = 10 and fontSize =
						// 4 give 20 − 2.31 = 17.69. A font at least as large as 2R falls back to
						// the full width.
						double size = limit - Math.Tan(Angle.ToRadian(30)) * fontSize;
						if (fontSize >= limit) {
							size = limit;
						}
						if (size < textWidth) {
							Setting setting = rowText.Setting;
							setting.Magnification = this.GetRatio(rowText, size, textWidth);
							rowText.Setting = setting;
						}
					}
					if (rowText != null) result.Add("RowText", rowText);
				}
			} else if (rowCount == 2) {
				//中心線で区切る
				Point lVector = polygon.Shape.Vector * polygon.Shape.Radius;
				// The two-row splitter runs corner to corner along the direction vector, base ±
				// v·R.
				Point e = basePoint + lVector;
				Point lowerVector = polygon.Shape.Vector * polygon.Shape.Radius;
				Point startPoint = basePoint - lowerVector;
				Line splitter = this.GetLinePrimitives(e, startPoint);
				if (splitter != null) result.Add("Splitter", splitter);


				// The cross product of normal and direction gives the in-plane perpendicular; rows
				// sit at ±sin60°·R/2, half the apothem, the middles of the upper and lower halves.
				// R = 10 puts them at ±4.33.
				Point splitVector = Point.Cross(polygon.Shape.Normal, polygon.Shape.Vector);
				double upperPoints = polygon.Shape.Radius * 0.5;
				Point length = splitVector * (Math.Sin(Angle.ToRadian(60)) * upperPoints);
				//上下を対象にテキスト表現する
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						int f = 1;
						if (row != 0) f = -f;
						Point lowerPoint = length * f;
						Point point = basePoint + lowerPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, point);
						if (rowText != null) {
							if (this.IsTextFit) {
								Point[] points = rowText.GetEdge(drawingSurface);
								double textWidth = points[2].Distance(points[3]);
								double offset;
								// offset = 2·|length| + fontSize is the apothem plus one font
								// height, so size is the width at the row's outer edge. Example: R
								// = 10 and fontSize 2 give 8.66 + 2 = 10.66 and size 20 − 6.15 =
								// 13.85. A font at least R tall falls back to the full width.
								offset = (length.Length() * 2) + fontSize;
								double size = limit - Math.Tan(Angle.ToRadian(30)) * offset;
								if (fontSize >= polygon.Shape.Radius) {
									size = limit;
								}
								if (size < textWidth) {
									Setting setting = rowText.Setting;
									setting.Magnification = this.GetRatio(rowText, size, textWidth);
									rowText.Setting = setting;
								}
							}
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 2);
			} else if (rowCount == 3) {
				//中心線で区切る
				Point upVector = Point.Cross(polygon.Shape.Normal, polygon.Shape.Vector);
				double length = polygon.Shape.Radius;
				// For three rows h = R − cos60°·R/3 = 5R/6, and the perpendicular offset is
				// sin60°·R/3, a third of the apothem; at that height the hexagon's half width is
				// exactly 5R/6, so each splitter ends on the sides. R = 12 gives ends at ±10 along
				// the direction and ±3.46 across it.
				double h = length - Math.Cos(Angle.ToRadian(60)) * (length / 3.0);
				Point y = polygon.Shape.Vector * h;
				double heightC = polygon.Shape.Radius / 3.0;
				Point x = upVector * (Math.Sin(Angle.ToRadian(60)) * heightC);

				Point _y2 = -y + x;
				Point _start = basePoint + _y2;

				Point _y3 = y + x;
				Point _end = basePoint + _y3;

				Line splitter1 = this.GetLinePrimitives(_end, _start);
				if (splitter1 != null) result.Add("Splitter1", splitter1);

				Point _y = -y + x;
				// The second splitter negates both offsets of the first, reflecting it to
				// −apothem/3.
				Point startPoint = basePoint - _y;

				Point _y1 = y + x;
				Point endPoint = basePoint - _y1;

				Line splitter2 = this.GetLinePrimitives(endPoint, startPoint);
				if (splitter2 != null) result.Add("Splitter2", splitter2);

				double value = polygon.Shape.Radius * 2.0;
				double margn3 = value / 3.0;
				// value is 2R and percentage is sin60°·2R/3, two thirds of the apothem, so rows
				// sit at +2/3, 0 and −2/3 of the apothem, the middles of the three bands.
				Point percentage = upVector * (Math.Sin(Angle.ToRadian(60)) * margn3);


				//上中下を対象にテキスト表現する
				int row = 0;
				do {
					string rowString = rows[row];
					if (!string.IsNullOrEmpty(rowString)) {
						Point downPoint = percentage * (row - 1);
						Point downPointA = basePoint - downPoint;
						Text rowText = this.GetPartsCodeTextPrimitive(drawingSurface, createSettings, rowString, downPointA);
						if (rowText != null) {
							if (this.IsTextFit) {
								Point[] points = rowText.GetEdge(drawingSurface);
								double textWidth = points[2].Distance(points[3]);
								double offset;
								if (row != 1) {
									// Outer rows use an offset of 4/3 of the apothem, so size is
									// the width at their outer edge; the middle row uses 0, the
									// width half a font height from the centre. A font of at least
									// 2R/3 falls back to 2R.
									offset = (percentage.Length() * 2);
								} else {
									offset = 0;
								}
								double size = value - Math.Tan(Angle.ToRadian(30)) * (offset + fontSize);
								if (fontSize >= margn3) {
									size = value;
								}
								if (size < textWidth) {
									Setting setting = rowText.Setting;
									setting.Magnification = this.GetRatio(rowText, size, textWidth);
									rowText.Setting = setting;
								}
							}
							result.Add(("RowText" + row), rowText);
						}
					}
					row++;
				} while (row < 3);
			}
			if (this.CountLinkageItemWithExternal() > 1) {
				double position = this.AttachSize / scale;
				// Half the distance between corners 5 and 1, stored in lines, equals the apothem
				// for a regular hexagon.
				Point point = polygon.Shape.get_Edge(5);
				Point point2 = polygon.Shape.get_Edge(1);
				double lines = (point2.Distance(point) * 0.5);
				Point polygonVector = Point.Cross(polygon.Shape.Normal, polygon.Shape.Vector);
				Point aa;
				Alignment attachAlignment;
				// A label taller than the apothem hangs, aligned LeftTop, from corner 0 lowered by
				// the apothem.
				if (position > lines) {
					Point lowerPoint = polygonVector * lines;
					aa = polygon.Shape.get_Edge(0) - lowerPoint;
					attachAlignment = Alignment.LeftTop;
				} else {
					// Otherwise the anchor lies on the lower-right side at depth apothem −
					// position below corner 0: moving down lengthX and inward tan30°·lengthX
					// follows that side. Example: R = 10 and position 2 give lengthX 6.66 and a
					// point 3.85 inward of the corner.
					double lengthX = lines - position;
					double circularAngle = Math.Tan(Angle.ToRadian(30)) * lengthX;
					Point upperPoint = polygon.Shape.Vector * circularAngle;
					Point upperTerminalPoint = polygonVector * lengthX;
					Point radius = upperPoint + upperTerminalPoint;
					aa = polygon.Shape.get_Edge(0) - radius;
					attachAlignment = Alignment.Bottom;
				}
				Text attachTextPrimitive = this.GetAttachTextPrimitive(drawingSurface, createSettings, attachAlignment, aa);
				if (attachTextPrimitive != null) result.Add("AttachText", attachTextPrimitive);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>テキストを表現する情報を戻します。</summary>
		private Text GetPartsCodeTextPrimitive(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, string text, Point basePoint)
		{
			// Code rows use FontSize, centre alignment and no side margin.
			return this.GetTextPrimitive(drawingSurface, createSettings, text, this.FontSize, Alignment.Center, basePoint, 0);
		}

		/// <summary>テキストを表現する情報を戻します。</summary>
		private Text GetAttachTextPrimitive(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, Alignment alignment, Point basePoint)
		{
			int count = this.CountLinkageItemWithExternal();
			// The label reads "×" followed by the counted links, for example "×3".
			string value = "×" + count.ToString();
			GC.KeepAlive(this);
			// Unlike code rows, the label uses AttachSize as its height and keeps
			// HorizontalMargin.
			return this.GetTextPrimitive(drawingSurface, createSettings, value, this.AttachSize, alignment, basePoint, this.HorizontalMargin);
		}

		/// <summary>テキストを表現する情報を戻します。</summary>
		private Text GetTextPrimitive(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, string @string, double size, Alignment alignment, Point basePoint, double horizontalMargin)
		{
			// Orientation and scale are derived exactly as in the shape builders, so the text lies
			// in the mark's plane.
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Text rowText = new Text();
			// Text is drawn as solid letters with no decoration, line or edge mark; the mark sizes
			// are filled in even though MarkType is None.
			rowText.TypeOfText = Text.DrawingType.SolidLetter;
			rowText.Point = basePoint;
			rowText.Normal = z;
			rowText.Vector = v;
			rowText.Decoration = Text.DecorationType.None;
			rowText.HaveLine = false;
			rowText.MarkType = EdgeMark.Type.None;
			rowText.MarkSize.Length = 10.0f;
			rowText.MarkSize.Width = 5.0f;
			rowText.MarkSize.Diameter = 5.0f;
			rowText.Background = this.Background;
			double value;
			// The text's StandardScale is the reciprocal of GetScale; a zero scale gives 0 instead
			// of a division by zero.
			if (scale != 0) {
				value = 1 / scale;
			} else {
				value = 0;
			}
			rowText.StandardScale = value;
			// Setting is a value type, so this copy takes the entity's font settings and the
			// overrides below stay on the returned text without changing textSetting.
			Setting setting = this.textSetting;
			setting.LeftRightMargin = horizontalMargin;
			setting.String = @string;
			setting.Size = size;
			setting.Position = alignment;
			rowText.Setting = setting;
			GC.KeepAlive(this);
			return rowText;
		}

		/// <summary>文字の図形を丸付けの範囲に収まるようにします。</summary>
		private void FitPartsCodePrimitiveToCircle(IDrawingSurface drawingSurface, Text text, Circle circle, bool upper)
		{
			// GetEdge gives four corners of the drawn text; the distance between the third and
			// fourth is taken as the text width, and either that pair or the first pair is used as
			// the line where the text meets the circle.
			Point[] points = text.GetEdge(drawingSurface);
			double textWidth = points[2].Distance(points[3]);
			PointArray pointColection;
			if (upper) {
				pointColection = circle.Shape.GetCrossPoint(points[2], points[3]);
			} else {
				pointColection = circle.Shape.GetCrossPoint(points[0], points[1]);
			}
			// The diameter is the default limit; the chord where the chosen text edge crosses the
			// circle replaces it only when longer than half the distance between corners 2 and 1,
			// so a very short chord is not used.
			double limit = circle.Shape.Radius * 2.0;
			if (pointColection != null && pointColection.Count >= 2) {
				Point endPoint = pointColection[1];
				Point startPoint = pointColection[0];
				double distance = startPoint.Distance(endPoint);
				if (distance > (points[2].Distance(points[1]) * 0.5)) {
					limit = distance;
				}
			}
			// Text is narrowed only when the limit is below its current width; otherwise the
			// setting is left untouched.
			if (limit < textWidth) {
				Setting setting = text.Setting;
				setting.Magnification = this.GetRatio(text, limit, textWidth);
				text.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>文字の図形を楕円の範囲に収まるようにします。</summary>
		private void FitPartsCodePrimitiveToEllipse(IDrawingSurface drawingSurface, Text text, Ellipse ellipse, bool upper)
		{
			// Same rule as the circle fit, with 2·XRadius as the default limit and the ellipse's
			// crossing points as the chord.
			Point[] points = text.GetEdge(drawingSurface);
			double textWidth = points[2].Distance(points[3]);
			PointArray pointColection;
			if (upper) {
				pointColection = ellipse.Shape.GetCrossPoint(points[2], points[3]);
			} else {
				pointColection = ellipse.Shape.GetCrossPoint(points[0], points[1]);
			}
			double limit = ellipse.Shape.XRadius * 2.0;
			if (pointColection != null && pointColection.Count >= 2) {
				Point endPoint = pointColection[1];
				Point startPoint = pointColection[0];
				double distance = startPoint.Distance(endPoint);
				if (distance > (points[2].Distance(points[1]) * 0.5)) {
					limit = distance;
				}
			}
			if (limit < textWidth) {
				Setting setting = text.Setting;
				setting.Magnification = this.GetRatio(text, limit, textWidth);
				text.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>半円同士の連結位置から長さを求めて戻します。</summary>
		private double GetCrossCapsuleLength(double r, double h)
		{
			// Returns sqrt(r² − h²) when r > h and r otherwise. Example: r = 10, h = 6 gives 8; r
			// = 5, h = 6 gives 5.
			double a = r;
			if (r > h) {
				double aa = (r * r - h * h);
				a = Math.Sqrt(aa);
			}
			GC.KeepAlive(this);
			return a;
		}

		/// <summary>文字の図形をカプセルの範囲に収まるようにします。</summary>
		private void FitPartsCodePrimitiveToCapsule(IDrawingSurface drawingSurface, Text text, ValleLia.Math.Rectangle rect, double offset)
		{
			// The text width is measured from the same pair of corners as in the other fit
			// methods.
			Point[] points = text.GetEdge(drawingSurface);
			double textWidth = points[2].Distance(points[3]);
			double rectWidth = rect.Width;
			if (drawingSurface != null) {
				// The usable width is the straight part plus that length, with the full rectangle
				// height as r and the scaled font height plus offset as h; without a surface the
				// font size is used unscaled. Example: straight 20, height 10, font 2, offset 5
				// give sqrt(100 − 49) ≈ 7.14 and 27.14.
				rectWidth = GetCrossCapsuleLength(rect.Height, (this.FontSize / drawingSurface.TransformScale) + offset) + rectWidth;
			} else {
				rectWidth = GetCrossCapsuleLength(rect.Height, (this.FontSize + offset)) + rectWidth;
			}
			if (rectWidth < textWidth) {
				Setting setting = text.Setting;
				setting.Magnification = this.GetRatio(text, rectWidth, textWidth);
				text.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>文字の図形を四角形の範囲に収まるようにします。</summary>
		private void FitPartsCodePrimitiveToCube(IDrawingSurface drawingSurface, Text text, Rectangle rect)
		{
			Point[] points = text.GetEdge(drawingSurface);
			double textWidth = points[2].Distance(points[3]);
			// The rectangle width is the only limit; the row's height position plays no part.
			if (rect.Shape.Width < textWidth) {
				Setting setting = text.Setting;
				setting.Magnification = this.GetRatio(text, rect.Shape.Width, textWidth);
				text.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>始点と終点から直線の図形情報を戻します。</summary>
		private Line GetLinePrimitives(Point s, Point e)
		{
			// Returns null for nearly coincident end points, so zero-length splitters or capsule
			// edges are skipped; every caller tests for null before adding.
			if (s.IsNear(e)) {
				GC.KeepAlive(this);
				return null;
			}
			Line line = new Line();
			line.Shape.S = s;
			line.Shape.E = e;
			return line;
		}

		/// <summary>中心点と半径、角度から円弧の図形情報を戻します。</summary>
		private Arc GetArcPrimitives(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, Point basePoint, double radius, double startAngle, double sweepAngle)
		{
			// A sweep that Angle.Revise360 reduces to nearly zero yields null; otherwise the arc
			// takes the same display-plane orientation as the other shapes and divides the given
			// radius by the scale, so callers pass unscaled sizes.
			if (Calc.IsNearZero(Angle.Revise360(sweepAngle))) {
				GC.KeepAlive(this);
				return null;
			}
			Point v = this.baseVector;
			Point z = Point.ZVector;
			if (drawingSurface != null) {
				v *= drawingSurface.TransformReverseMatrix;
				z *= drawingSurface.TransformReverseMatrix;
			}
			double scale = this.GetScale(drawingSurface, createSettings);
			Arc arc = new Arc();
			arc.Shape.Center = basePoint;
			arc.Shape.Normal = z;
			arc.Shape.Vector = v;
			arc.Shape.Radius = radius / scale;
			arc.Shape.StartAngle = Angle.Revise(startAngle);
			arc.Shape.SweepAngle = sweepAngle;
			GC.KeepAlive(this);
			return arc;
		}

		/// <summary>指定した機器を登録します。</summary>
		/// <param name="list">登録する機器のLIST</param>
		public void LinkParts(EntityKeys list)
		{
			// A null list changes nothing, existing links included.
			if (list == null) return;
			// Existing links, unresolved external ones counted too, are removed first, so the call
			// replaces the link set instead of adding to it.
			if (this.CountLinkageItemWithExternal(false) > 0) {
				this.DeleteLinkParts();
			}
			FacilityEntity originEntity = null;
			for (int i = 0; i < list.Count; i++) {
				EntityKey eKey = list[i];
				// The link name uses the key's external ID, for example "LinkageParts(3-120)";
				// FilterCategoryMachineEntity returns null for entities not found or without
				// EnablePartsCode, and those keys are skipped.
				string linkageName = this.GetLinkageName(list[i].ExternalID, eKey.EntityID);
				originEntity = this.FilterCategoryMachineEntity(list[i].ExternalID, list[i].EntityID);
				if (originEntity == null) continue;
				// An entity qualifies when this code equals its normalized GetPartsCode(true)
				// value or, when that value differs from its plain PartsCode, equals the
				// normalized PartsCode. Example: code "P-1" against values "A/P-1" and "P-1"
				// qualifies through the second; against "P-2" and "P-2" it is skipped.
				string value = MachineNumberLinked.NormalizePartsCode(originEntity.GetPartsCode(true));
				if (!StringConvert.IsEqualString(this.PartsCode, value)) {
					string value2 = MachineNumberLinked.NormalizePartsCode(originEntity.PartsCode);
					if (value == value2 || !StringConvert.IsEqualString(this.PartsCode, value2)) {
						continue;
					}
				}
				// Even with a matching code, a link is added only when PartsFullID equals the
				// entity's FullID; AddLinkageItemWithExternal then stores it in the external
				// dictionary or the base links depending on the entity.
				if (StringConvert.IsEqualString(this.PartsFullID, originEntity.PartsID.FullID)) {
					this.AddLinkageItemWithExternal(linkageName, originEntity, null, null);
				}
			}
		}

		/// <summary>機器とのリンクをすべて解除します。</summary>
		public void DeleteLinkParts()
		{
			// Names are gathered first and deleted afterwards, because deleting by name inside the
			// index loop would shift the items still to be visited.
			int count = this.CountLinkageItem();
			List<string> names = new List<string>();
			for (int i = 0; i < count; i++) {
				LinkageItem item = this.GetLinkageItem(i);
				if (item.Name.StartsWith("LinkageParts")) {
					names.Add(item.Name);
				}
			}
			foreach (string name in names) {
				this.DeleteLinkageItem(name);
			}
			// External links are dropped by nulling the dictionary, after a Backup of the current
			// state.
			this.Backup();
			this.externalLinkageItemDict = null;
		}

		/// <summary>指定した機器番号のリンクをこの機器番号へ移し替えます。</summary>
		public void TransferLinkedItems(MachineNumberLinked mnlEntity)
		{
			if (mnlEntity == null) return;
			Dictionary<DbEntity, LinkageItem> temp = new Dictionary<DbEntity, LinkageItem>();
			// Each entity listed by the other mark is looked up in this entity's database, and its
			// linkage items pointing at the other mark are collected.
			List<uint> ids = mnlEntity.GetLinkedList();
			if (ids == null) { GC.KeepAlive(this); return; }
			foreach (uint id in ids) {
				DbEntity entity = this.FindEntity(id);
				if (entity != null) {
					foreach (LinkageItem item in entity.GetLinkageItems()) {
						if (item.ID == mnlEntity.ID) {
							temp.Add(entity, item);
						}
					}
				}
			}
			// Links are added only after the scan, so no linkage list is changed while being
			// enumerated; each keeps its name and parameters but now targets this mark, and the
			// other mark's links stay as they are.
			foreach (DbEntity entity in temp.Keys) {
				LinkageItem item = temp[entity];
				entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
			}
		}

		/// <summary>機器番号を指定した方向に向けて、間隔の分ずらし配置を行います。</summary>
		/// <param name="dir">方向</param>
		/// <param name="value">数値</param>
		public void MoveBasePoint(Viewport viewport, double margin, int value, MachineNumberLinked.Direction dir)
		{
			// A count of zero or less does nothing; a negative margin is treated as 0.
			if (value <= 0) return;
			if (margin < 0) margin = 0;
			Point p;

			if (viewport != null) {
				// Up, Down, Left and Right use the viewport's drawing-plane axes; Out and any
				// other value fall through to the right. Without a viewport the world X axis is
				// used.
				switch (dir) {
				case Direction.Up:
					p = viewport.DrawingPlaneYVector;
					break;
				case Direction.Down:
					p = viewport.DrawingPlaneYVector * -1;
					break;
				case Direction.Left:
					p = viewport.DrawingPlaneVector * -1;
					break;
				case Direction.Right:
				default:
					p = viewport.DrawingPlaneVector;
					break;
				}
			} else {
				p = Point.XVector;
			}

			// The step is the margin divided by the scale, times the count. Example: margin 15 in
			// paper mode with scale 100 and a count of 2 moves the mark 0.3 along the chosen
			// direction.
			Point movedVector = p * (margin / GetScale(viewport, null)) * value;
			Point v = this.BasePoint + movedVector;
			Point basePoint = this.BasePoint;
			// A move too small to tell apart changes nothing and records no Backup.
			if (basePoint.IsNear(v)) { GC.KeepAlive(this); return; }
			this.Backup();
			this.BasePoint = v;
		}

		/// <summary>機器番号を指定の位置（MoveBasePointArg）へ、間隔の分ずらし配置を行います。</summary>
		public void MoveBasePoint(Viewport viewport, MoveBasePointArg arg)
		{
			switch (arg) {
			case MoveBasePointArg.CenterOnTop:
			default:
				// 左右はそのままで、間隔ひとつ分だけ上へ
				this.MoveBasePoint(viewport, GetMargin(), 1, Direction.Up);
				break;
			}
			GC.KeepAlive(this);
		}

		/// <summary>機器番号を右方向に向けて、間隔の分ずらし配置を行います。</summary>
		public void MoveBasePoint(Viewport viewport, int value)
		{
			// Moves right by value margins, taking the margin from the stored parameter.
			this.MoveBasePoint(viewport, GetMargin(), value, Direction.Right);
			GC.KeepAlive(this);
		}

		/// <summary>リンクされた機器に符号を同期させます。</summary>
		public DbEntities EchoPartsCode(string value)
		{
			DbEntities entities = new DbEntities();
			value = MachineNumberLinked.NormalizePartsCode(value);
			// An unchanged code returns an empty collection and leaves linked entities alone.
			if (StringConvert.IsEqualString(this.PartsCode, value)) {
				GC.KeepAlive(this);
				return entities;
			} else {
				this.Backup();
				this.PartsCode = value;
				// Only base linkage items with "LinkageParts(" names are followed; links held in
				// the external dictionary are not updated here. Each found FacilityEntity receives
				// the normalized code and is returned, so the caller sees which entities changed.
				int count = this.CountLinkageItem();
				for (int i = 0; i < count; i++) {
					LinkageItem item = this.GetLinkageItem(i);
					if (this.VerifyLinkageName(item.Name)) {
						FacilityEntity entity = this.FindEntity(item.ID) as FacilityEntity;
						if (entity != null) {
							entity.PartsCode = this.PartsCode;
							entities.Add(entity);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return entities;
		}

		/// <summary>テキスト書式の設定を行います。</summary>
		public void SetTextFormat(TextFormatSetting format)
		{
			// Family, style, size, magnification, spacing and side margin come from the format,
			// and the fixed values set in the constructor are reimposed; String is cleared because
			// each text receives its row string in GetTextPrimitive.
			this.Backup();
			this.textSetting.FamilyName = format.FamilyName;
			this.textSetting.Bold = format.Bold;
			this.textSetting.Italic = format.Italic;
			this.textSetting.Vertical = false;
			this.textSetting.Scaling = true;
			this.textSetting.Size = format.TextSize;
			this.textSetting.Magnification = format.Magnification;
			this.textSetting.Space = format.Space;
			this.textSetting.LineSpace = 0;
			this.textSetting.LeftRightMargin = format.LeftRightMargin;
			this.textSetting.TopBottomMargin = 0;
			this.textSetting.BasedOnFirstLine = false;
			this.textSetting.Position = Alignment.Center;
			this.textSetting.Fitting = Alignment.Bottom;
			this.textSetting.String = "";
		}

		/// <summary>テキスト書式の設定情報を戻します。</summary>
		public TextFormatSetting GetTextFormat()
		{
			// Position, Fitting, Vertical and BasedOnFirstLine are not carried into the returned
			// format.
			TextFormatSetting format = new TextFormatSetting();
			format.FamilyName = this.textSetting.FamilyName;
			format.Bold = this.textSetting.Bold;
			format.Italic = this.textSetting.Italic;
			format.Scaling = this.textSetting.Scaling;
			format.TextSize = this.textSetting.Size;
			format.Magnification = this.textSetting.Magnification;
			format.Space = this.textSetting.Space;
			format.LineSpace = this.textSetting.LineSpace;
			format.LeftRightMargin = this.textSetting.LeftRightMargin;
			format.TopBottomMargin = this.textSetting.TopBottomMargin;
			return format;
		}

		/// <summary>符号を整えます。</summary>
		public static string NormalizePartsCode(string value)
		{
			// Null or empty gives "". Trimming comes first, then CRLF and LF are removed, so a
			// multi-line input joins into one line: " P-1\r\nA " becomes "P-1A". A lone CR inside
			// the text is kept.
			if (string.IsNullOrEmpty(value)) return "";
			value = value.Trim();
			value = value.Replace("\r\n", "");//続けて記載
			value = value.Replace("\n", "");
			return value;
		}

		/// <summary>機器番号をずらす間隔を戻します。</summary>
		public static double GetMargin()
		{
			string name = "CmdPanel.Facility.MachineNumberLinkedMethodPanel.Margin";
			// The margin is an application parameter that reads 15 when unset; SetMargin stores it
			// under the same name after clamping negatives to 0.
			double value = Parameters.GetDouble(name, 15);
			return value;
		}

		/// <summary>機器番号をずらす間隔を設定します。</summary>
		public static void SetMargin(double value)
		{
			if (value < 0) value = 0;
			string name = "CmdPanel.Facility.MachineNumberLinkedMethodPanel.Margin";
			Parameters.set_Double(name, value);
		}

		/// <summary>種別の「円形、楕円形、カプセル型、四角形、六角形」を取得します。</summary>
		/// <param name="index">種別の項番</param>
		/// <returns>マーク種別</returns>
		public static MachineNumberLinked.MarkTypes GetMarkType(int index)
		{
			// Indexes 0 to 4 follow the enum order; any other index gives Circle.
			switch (index) {
			default:
			case 0:
				return MarkTypes.Circle;
			case 1:
				return MarkTypes.Ellipse;
			case 2:
				return MarkTypes.Capsule;
			case 3:
				return MarkTypes.Cube;
			case 4:
				return MarkTypes.Hexagonal;
			}
		}

		/// <summary>リンク数を求める、自身＋外部参照分を含む。</summary>
		public int CountLinkageItemWithExternal()
		{
			return this.CountLinkageItemWithExternal(true);
		}

		/// <summary>リンク数を求める、自身＋外部参照分を含む。</summary>
		public int CountLinkageItemWithExternal(bool showOnly)
		{
			// Starts from the base linkage items and adds the external lists; a key of 0 is
			// counted in full. Example: one base link, a resolved reference with 2 items and an
			// unloaded one with 3 give 3 with showOnly and 6 without.
			int count = this.CountLinkageItem();
			if (this.externalLinkageItemDict != null) {
				foreach (uint externalID in this.externalLinkageItemDict.Keys) {
					if (externalID == 0) {
						count += this.externalLinkageItemDict[0].Count;
					} else {
						if (showOnly) {
							// With showOnly, only references whose status is Resolved contribute.
							if (GetExternalReferenceStatus(externalID) == ExternalReferenceStatus.Resolved) {
								count += this.externalLinkageItemDict[externalID].Count;
							}
						} else {
							count += this.externalLinkageItemDict[externalID].Count;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return count;
		}

		/// <summary>LIST情報を戻します。</summary>
		public Dictionary<uint, List<LinkageItem>> GetLinkageItemsWithExternal()
		{
			Dictionary<uint, List<LinkageItem>> linkages = new Dictionary<uint, List<LinkageItem>>();
			// Key 0 holds the base linkage items and each external key a fresh list of LinkageItem
			// copies, so callers can change the result without touching the stored dictionary.
			linkages[0] = this.GetLinkageItems();
			if (this.externalLinkageItemDict != null) {
				foreach (uint externalID in this.externalLinkageItemDict.Keys) {
					List<LinkageItem> items = new List<LinkageItem>();
					foreach (LinkageItem item in this.externalLinkageItemDict[externalID]) {
						items.Add(new LinkageItem(item));
					}
					linkages[externalID] = items;
				}
			}
			GC.KeepAlive(this);
			return linkages;
		}

		/// <summary>機器番号→機器もしくは機器→機器番号の同期設定を行っています</summary>
		/// <param name="includeExternalEntities">外部参照先の機器を含む場合True</param>
		public bool IsExternalPropertyLinking(bool includeExternalEntities)
		{
			// Returns true at the first linked PartsEntity whose external property IDs include
			// "Parts.PartsCode"; with includeExternalEntities false only key 0, the base links, is
			// searched.
			foreach (uint externalID in this.GetLinkageItemsWithExternal().Keys) {
				if (!includeExternalEntities && externalID != 0) continue;
				foreach (LinkageItem item in this.GetLinkageItemsWithExternal()[externalID]) {
					PartsEntity entity = this.FindEntity(externalID, item.ID) as PartsEntity;
					if (entity != null) {
						if (entity.ContainsExternalPartsPropertyID("Parts.PartsCode")) {
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>リンク名を作成して戻します。</summary>
		/// <param name="externalID">外部参照先</param>
		/// <param name="id">リンク先の機器ID</param>
		private string GetLinkageName(uint externalID, uint id)
		{
			// Produces "LinkageParts(externalID-id)", for example "LinkageParts(0-57)" for an
			// internal entity; ReplaceExternalEntityIDs relies on the "-id)" ending.
			string name = string.Format("LinkageParts({0}-{1})", externalID, id);
			GC.KeepAlive(this);
			return name;
		}

		/// <summary>リンク名の書式にあっているかどうかを調べます。</summary>
		private bool VerifyLinkageName(string value)
		{
			// Only the prefix is tested, so any name starting with "LinkageParts(" passes.
			bool result = value.StartsWith("LinkageParts(");
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>リンクしている機器を登録します。</summary>
		private void AddLinkageItemWithExternal(string linkageName, DbEntity entity, string parameter1, string parameter2)
		{
			// External entities are stored under their ExternalID in the dictionary, which is
			// created on demand; others go to the base linkage items that CountLinkageItem and
			// GetLinkageItem read.
			if (entity.IsExternal) {
				this.Backup();
				if (this.externalLinkageItemDict == null) {
					this.externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
				}
				if (!this.externalLinkageItemDict.ContainsKey(entity.ExternalID)) {
					this.externalLinkageItemDict[entity.ExternalID] = new List<LinkageItem>();
				}
				LinkageItem item = new LinkageItem();
				item.Name = linkageName;
				item.ID = entity.ID;
				item.Parameter1 = parameter1;
				item.Parameter2 = parameter2;
				this.externalLinkageItemDict[entity.ExternalID].Add(item);
			} else {
				base.AddLinkageItem(linkageName, entity, parameter1, parameter2);
			}
		}

		/// <summary>リンクしている機器を解除します。</summary>
		private bool DeleteLinkageItemWithExternal(string linkageName)
		{
			// Names without the link prefix are refused. A base item with that name is removed
			// first; only when none exists are the external lists searched, key 0 skipped.
			if (!this.VerifyLinkageName(linkageName)) return false;
			bool changed = false;
			if (this.ContainsLinkageItem(linkageName)) {
				base.DeleteLinkageItem(linkageName);
				changed = true;
			} else {
				if (this.externalLinkageItemDict != null) {
					foreach (uint externalID in this.externalLinkageItemDict.Keys) {
						if (externalID == 0) continue;
						List<LinkageItem> items = this.externalLinkageItemDict[externalID];
						int count = items.Count;
						int index = -1;
						for (int i = 0; i < count; i++) {
							if (items[i].Name == linkageName) {
								index = i;
								break;
							}
						}
						if (index < 0) continue;
						this.Backup();
						items.RemoveAt(index);
						changed = true;
						// An emptied list drops its key, and an emptied dictionary goes back to
						// null so LinkedExternal reads false.
						if (items.Count == 0) {
							this.Backup();
							this.externalLinkageItemDict.Remove(externalID);
						}
						if (this.externalLinkageItemDict.Count == 0) {
							this.Backup();
							this.externalLinkageItemDict = null;
						}
						// Leaving right after the first removal also ends the foreach before the
						// dictionary changed by Remove is enumerated again, which would throw.
						break;
					}
				}
			}
			return changed;
		}

		/// <summary>符号を「-」の個数に沿って、配列にセットします</summary>
		private string[] SplitPartsCode()
		{
			// The result has RowCount entries; an empty code returns them all null.
			string[] rows = new string[this.RowCount];
			if (string.IsNullOrEmpty(this.PartsCode)) {
				GC.KeepAlive(this);
				return rows;
			} else {
				//配列を3つまで表示できる。
				if (this.RowCount == 1) {
					rows[0] = this.PartsCode;
					return rows;
				}
				//一列目を取り出す
				int throughLength = 0;
				// The first row takes everything before the n-th '-', n being this[0]; with fewer
				// dashes it takes the whole code. Example: "12-12ab-1-4" with n = 1 gives "12",
				// with n = 2 gives "12-12ab".
				for (int i = 0; i < this[0]; i++) {
					if (i > 0) {
						throughLength++;
						if (this.PartsCode.Length <= throughLength) {
							break;
						}
					}
					throughLength = this.PartsCode.IndexOf("-", throughLength);
					if (throughLength < 0) {
						throughLength = this.PartsCode.Length;
						break;
					}
				}
				rows[0] = this.PartsCode.Substring(0, throughLength);
				// The '-' that ended the first row is skipped; when nothing follows it, the
				// remaining rows stay null.
				throughLength = throughLength + 1;
				string resultString = null;
				if (this.PartsCode.Length > throughLength) {
					resultString = this.PartsCode.Substring(throughLength);
				}
				//残りは１個or2個
				if (string.IsNullOrEmpty(resultString)) {
					GC.KeepAlive(this);
					return rows;
				}
				if (this.RowCount == 2) {
					rows[1] = resultString;
				} else {
					//後ろから区切りを行う
					// 12-12ab-1-4
					throughLength = resultString.Length - 1;
					// For three rows the remainder is searched backwards: the last row takes what
					// follows the m-th '-' from the end, m being this[1], and the middle row what
					// precedes it. "12-12ab-1-4" with [1, 1] gives "12", "12ab-1" and "4".
					for (int i = 0; i < this[1]; i++) {
						if (i > 0) {
							throughLength = throughLength - 1;
							if (throughLength < 0) {
								break;
							}
						}
						throughLength = resultString.LastIndexOf("-", throughLength);
						if (throughLength < 0) {
							throughLength = -1;
							break;
						}
					}
					// With no '-' in the remainder the index ends at −1, so the last row takes the
					// whole remainder and the middle row stays null: "A-B" with three rows gives
					// "A", null, "B".
					rows[2] = resultString.Substring(throughLength + 1);
					if (throughLength >= 0) {
						rows[1] = resultString.Substring(0, throughLength);
					}
				}
				GC.KeepAlive(this);
				return rows;
			}
		}

		/// <summary>指定したテキスト図形を指定した幅に収める縦横比を戻します。</summary>
		private double GetRatio(Text text, double crossDistance, double textWidth)
		{
			double ratio;
			double size;
			Setting setting = text.Setting;
			// Space × (characters − 1) is taken off both widths, then twice the side margin;
			// dividing the text width by the current magnification gives its width at
			// magnification 1, and the ratio of the available width to that becomes the new
			// magnification.
			double holder = setting.String.Length;
			if (holder > 0) {
				Setting setting2 = text.Setting;
				double minus = holder - 1;
				textWidth = (textWidth - setting2.Space * minus);
				Setting setting3 = text.Setting;
				crossDistance = (crossDistance - setting3.Space * minus);
			}
			Setting setting1 = text.Setting;
			double d = setting1.LeftRightMargin;
			size = d * 2;
			textWidth = textWidth - size;
			crossDistance = crossDistance - size;
			Setting setting_2 = text.Setting;
			if (setting_2.Magnification > 0) {
				Setting setting_3 = text.Setting;
				textWidth = textWidth / setting_3.Magnification;
			}
			// Example: width 12, limit 9, four characters with spacing 1, no margin and
			// magnification 1 give 12 − 3 = 9 and 9 − 3 = 6, so the ratio is 6 / 9 ≈ 0.67. A
			// result of 0 or less becomes 0.01.
			ratio = crossDistance / textWidth;
			if (ratio <= 0) ratio = 0.01;
			GC.KeepAlive(this);
			return ratio;
		}

		/// <summary>符号が有効な機器を戻します。</summary>
		private FacilityEntity FilterCategoryMachineEntity(uint externalID, uint id)
		{
			DbEntity entity;
			// A mark that is itself external looks up by ID alone within its own database;
			// otherwise the external ID selects the referenced database.
			if (this.IsExternal) {
				entity = this.FindEntity(id);
			} else {
				entity = this.FindEntity(externalID, id);
			}
			FacilityEntity originEntity = entity as FacilityEntity;
			// Anything that is not a FacilityEntity with EnablePartsCode is rejected as null.
			FacilityEntity result = (originEntity == null || !originEntity.EnablePartsCode) ? null : originEntity;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>図形の縮尺を戻します。</summary>
		private double GetScale(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			double result = 1;
			// In paper mode the scale is the surface's TransformScale, except for shading surfaces
			// or no surface, where createSettings.Scale is used; zeros fall back to 1. Otherwise
			// it is 1 / StandardScale, so 0.01 gives 100.
			if (this.ScaleModePaper) {
				if (drawingSurface != null && drawingSurface.Type != DrawingSurfaceType.Shading) {
					if (drawingSurface.TransformScale != 0) {
						result = drawingSurface.TransformScale;
					}
				} else {
					if (createSettings != null) {
						double drawingScale = createSettings.Scale;
						if (drawingScale != 0) {
							result = drawingScale;
						}
					}
				}
			} else {
				result = 1 / this.StandardScale;
			}
			return result;
		}

		/// <summary>externalLinkageItemDictからリンクの機器を削除</summary>
		private bool UnlinkExternalEntities(ICollection<EntityKeys> entities)
		{
			bool isChange = false;
			foreach (EntityKeys entity in entities) {
				foreach (EntityKey eKey in entity) {
					// externalLinkageItemDict may already be null after earlier unlinking.
					if (this.externalLinkageItemDict == null || !this.externalLinkageItemDict.ContainsKey(eKey.ExternalID)) continue;
					List<LinkageItem> items = this.externalLinkageItemDict[eKey.ExternalID];
					// Only the first matching item per key is removed and the loop stops there,
					// since RemoveAt shifts later indexes; an emptied list drops its key.
					for (int i = 0; i < items.Count; i++) {
						if (items[i].ID == eKey.EntityID) {
							this.Backup();
							items.RemoveAt(i);
							if (items.Count == 0) this.externalLinkageItemDict.Remove(eKey.ExternalID);
							isChange = true;
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return isChange;
		}


		#endregion

		#region プロパティ（他プロジェクトからのアクセス用）

		/// <summary>型名を取得します。</summary>
		public override string EntityType
		{
			get { return "Facility.MachineNumberLinked.MachineNumberLinked"; }
		}

		/// <summary>属性名を取得します。</summary>
		public override string Appellation
		{
			// The code doubles as the entity's display name.
			get { return this.PartsCode; }
		}

		/// <summary>リンクしている機器の基点床の名称を取得します。</summary>
		public virtual string BaseFloorName
		{
			get
			{
				uint externalID = 0;
				Dictionary<uint, List<LinkageItem>> items = this.GetLinkageItemsWithExternal();
				LinkageItem result = null;
				// Links are searched in key order and the search stops at the first with a
				// "LinkageParts(" name; an external mark searches only key 0, the links within its
				// own database.
				foreach (uint key in items.Keys) {
					if (this.IsExternal)
						if (key != 0) continue;
					foreach (LinkageItem item in items[key]) {
						if (this.VerifyLinkageName(item.Name)) {
							externalID = key;
							result = item;
							break;
						}
					}
					if (result != null) break;
				}
				// No link, or a linked entity not found as a FacilityEntity, gives "".
				if (result == null) return "";
				FacilityEntity entity;
				if (this.IsExternal) {
					entity = this.FindEntity(result.ID) as FacilityEntity;
				} else {
					entity = this.FindEntity(externalID, result.ID) as FacilityEntity;
				}
				if (entity == null) return "";
				string floorName = entity.BaseFloorName;
				GC.KeepAlive(this);
				return floorName;
			}
			// Assignments are ignored; the value is always read from the linked entity.
			set { }
		}

		#endregion

		#region インターフェースの実装

		/// <summary>同じプロパティをもつインスタンスを生成します。</summary>
		public override DbEntity Clone()
		{
			MachineNumberLinked entity = new MachineNumberLinked();
			entity.Copy(this);
			return entity;
		}

		/// <summary>指定したインスタンスをコピーします。</summary>
		/// <param name="sourceEntity">コピー元のインスタンス</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			MachineNumberLinked enc = sourceEntity as MachineNumberLinked;
			// A source of another type copies only the base part.
			if (enc == null) return;
			this.penColor = enc.penColor;
			this.penWidth = enc.penWidth;
			this.penPattern = enc.penPattern;
			this.cgColor = enc.cgColor;
			this.markType = enc.markType;
			this.height = enc.height;
			this.width = enc.width;
			this.basePoint = enc.basePoint;
			this.baseVector = enc.baseVector;
			this.partsCode = enc.partsCode;
			this.partsFullID = enc.partsFullID;
			this.textSetting = enc.textSetting;
			this.background = enc.background;
			this.attachSize = enc.attachSize;
			this.isTextFit = enc.isTextFit;
			this.standardScale = enc.standardScale;
			this.rowCount = enc.rowCount;
			// Delimiters are copied into the existing array, up to the shorter length, so this
			// instance keeps its own array.
			int[] destinationHolder = this.rowDelimiter;
			Array.Copy(enc.rowDelimiter, 0, destinationHolder, 0, Math.Min(enc.rowDelimiter.Length, this.rowDelimiter.Length));
			this.isHide = enc.isHide;
			// External links are copied item by item, so the copy and the source do not share
			// lists.
			if (enc.externalLinkageItemDict != null) {
				this.externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
				foreach (uint externalID in enc.externalLinkageItemDict.Keys) {
					List<LinkageItem> items = new List<LinkageItem>();
					foreach (LinkageItem item in enc.externalLinkageItemDict[externalID]) {
						items.Add(new LinkageItem(item));
					}
					this.externalLinkageItemDict[externalID] = items;
				}
			} else {
				this.externalLinkageItemDict = null;
			}
		}

		/// <summary>インスタンスのプロパティをファイルから読み込みます。</summary>
		/// <param name="reader">ファイル入力のオブジェクト</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Each reader call takes a key and a ref field; keys match the ones Write uses, field
			// for field.
			reader.ReadInt16("MachineNumber.PenColor", ref this.penColor);
			reader.ReadInt16("MachineNumber.PenWidth", ref this.penWidth);
			reader.ReadInt16("MachineNumber.PenPattern", ref this.penPattern);
			reader.ReadUInt32("MachineNumber.CGColor", ref this.cgColor);

			reader.ReadEnum<MarkTypes>("MachineNumber.MarkType", ref this.markType);
			reader.ReadDouble("MachineNumber.Height", ref this.height);
			reader.ReadDouble("MachineNumber.Width", ref this.width);
			reader.ReadPoint("MachineNumber.BasePoint", ref this.basePoint);
			reader.ReadVector("MachineNumber.BaseVector", ref this.baseVector);
			// The code is reset to "" before reading, so a file without that key leaves "" instead
			// of a previous value.
			this.partsCode = "";
			reader.ReadString("MachineNumber.PartsCode", ref this.partsCode);
			reader.ReadString("MachineNumber.PartsFullID", ref this.partsFullID);
			reader.ReadString("MachineNumber.Text.FamilyName", ref this.textSetting.FamilyName);
			reader.ReadDouble("MachineNumber.Text.Size", ref this.textSetting.Size);
			reader.ReadDouble("MachineNumber.Text.Magnification", ref this.textSetting.Magnification);
			reader.ReadDouble("MachineNumber.Text.Space", ref this.textSetting.Space);
			reader.ReadDouble("MachineNumber.Text.LineSpace", ref this.textSetting.LineSpace);
			reader.ReadDouble("MachineNumber.Text.LeftRightMargin", ref this.textSetting.LeftRightMargin);
			reader.ReadDouble("MachineNumber.Text.TopBottomMargin", ref this.textSetting.TopBottomMargin);
			reader.ReadEnum<Alignment>("MachineNumber.Text.Position", ref this.textSetting.Position);
			reader.ReadEnum<Alignment>("MachineNumber.Text.Fitting", ref this.textSetting.Fitting);
			reader.ReadString("MachineNumber.Text.String", ref this.textSetting.String);
			byte flags = 0;
			// Text flags: 0x01 bold, 0x02 italic, 0x04 vertical, 0x08 scaling, 0x10 based on first
			// line; a byte of 0x0A sets italic and scaling.
			reader.ReadByte("MachineNumber.Text.Bits", ref flags);
			this.textSetting.Bold = (flags & 0x01) != 0;
			this.textSetting.Italic = (flags & 0x02) >> 1 != 0;
			this.textSetting.Vertical = (flags & 0x04) >> 2 != 0;
			this.textSetting.Scaling = (flags & 0x08) >> 3 != 0;
			this.textSetting.BasedOnFirstLine = (flags & 0x10) >> 4 != 0;

			reader.ReadDouble("MachineNumber.AttachSize", ref this.attachSize);
			reader.ReadDouble("MachineNumber.StandardScale", ref this.standardScale);
			// RowCount is read into the field directly, without the 1-to-3 check of the property.
			reader.ReadInt32("MachineNumber.RowCount", ref this.rowCount);

			int arrayCount = 0;
			// Only as many delimiters as the array holds are read; extra stored entries are
			// ignored.
			if (reader.ReadInt32("MachineNumber.rowDelimiter", ref arrayCount)) {
				for (int index = 0; index < Math.Min(arrayCount, this.rowDelimiter.Length) ; index++) {
					reader.ReadInt32("MachineNumber.rowDelimiter" + index.ToString(), ref this.rowDelimiter[index]);
				}
			}
			reader.ReadBoolean("MachineNumber.IsHide", ref this.isHide);
			flags = 0;
			// The second flag byte holds 0x01 for background and 0x02 for text fit.
			reader.ReadByte("MachineNumber.Bits", ref flags);

			this.background = (flags & 0x01) != 0;
			this.isTextFit = (flags & 0x02) >> 1 != 0;

			arrayCount = 0;
			// External links are read as "MachineNumber.extLink{n}" IDs, each with ".Count" and
			// per-item ".Name", ".ID", ".P1" and ".P2" keys; entries with ID 0 or no items are
			// skipped, and a total of 0 does not create the dictionary.
			if (reader.ReadInt32("MachineNumber.extLink.Count", ref arrayCount) && arrayCount > 0) {
				this.externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
				for (int externalIndex = 0; externalIndex < arrayCount; externalIndex++) {
					string entryName = "MachineNumber.extLink" + externalIndex;
					uint externalID = 0;
					reader.ReadID(entryName, ref externalID);
					if (externalID != 0) {
						int count = 0;
						if (reader.ReadInt32(entryName + ".Count", ref count) && count > 0) {
							List<LinkageItem> items = new List<LinkageItem>();
							for (int i = 0; i < count; i++) {
								string head = entryName + "." + i;
								LinkageItem item = new LinkageItem();
								reader.ReadString(head + ".Name", ref item.Name);
								reader.ReadID(head + ".ID", ref item.ID);
								reader.ReadString(head + ".P1", ref item.Parameter1);
								reader.ReadString(head + ".P2", ref item.Parameter2);
								items.Add(item);
							}
							this.externalLinkageItemDict[externalID] = items;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>指定したライターオブジェクトにプロパティを書き込みます。</summary>
		/// <param name="writer">ファイル出力のオブジェクト</param>
		public override void Write(DictionaryWriter writer)
		{
			// Values go through the properties where one exists, so the code is written as ""
			// rather than null.
			base.Write(writer);
			writer.WriteInt16("MachineNumber.PenColor", this.PenColor);
			writer.WriteInt16("MachineNumber.PenWidth", this.PenWidth);
			writer.WriteInt16("MachineNumber.PenPattern", this.PenPattern);
			writer.WriteUInt32("MachineNumber.CGColor", this.CGColor);
			writer.WriteEnum<MarkTypes>("MachineNumber.MarkType", this.MarkType);
			writer.WriteDouble("MachineNumber.Height", this.height);
			writer.WriteDouble("MachineNumber.Width", this.width);
			Point point = this.BasePoint;
			writer.WritePoint("MachineNumber.BasePoint", point);
			writer.WriteVector("MachineNumber.BaseVector", this.baseVector);
			string str = this.PartsCode;
			writer.WriteString("MachineNumber.PartsCode", str);
			str = this.PartsFullID;
			writer.WriteString("MachineNumber.PartsFullID", str);
			writer.WriteString("MachineNumber.Text.FamilyName", this.textSetting.FamilyName);
			writer.WriteDouble("MachineNumber.Text.Size", this.textSetting.Size);
			writer.WriteDouble("MachineNumber.Text.Magnification", this.textSetting.Magnification);
			writer.WriteDouble("MachineNumber.Text.Space", this.textSetting.Space);
			writer.WriteDouble("MachineNumber.Text.LineSpace", this.textSetting.LineSpace);
			writer.WriteDouble("MachineNumber.Text.LeftRightMargin", this.textSetting.LeftRightMargin);
			writer.WriteDouble("MachineNumber.Text.TopBottomMargin", this.textSetting.TopBottomMargin);
			writer.WriteEnum<Alignment>("MachineNumber.Text.Position", this.textSetting.Position);
			writer.WriteEnum<Alignment>("MachineNumber.Text.Fitting", this.textSetting.Fitting);
			writer.WriteString("MachineNumber.Text.String", this.textSetting.String);
			byte flags = 0;
			// Bit layout mirrors Read; bold can set the first bit by plain assignment because
			// flags is still 0 at that point.
			flags = (byte)(this.textSetting.Bold ? (byte)0x01 : flags);
			if (this.textSetting.Italic) flags = (byte)(flags | 0x02);
			if (this.textSetting.Vertical) flags = (byte)(flags | 0x04);
			if (this.textSetting.Scaling) flags = (byte)(flags | 0x08);
			if (this.textSetting.BasedOnFirstLine) flags = (byte)(flags | 0x10);
			writer.WriteByte("MachineNumber.Text.Bits", flags);
			string str2 = "MachineNumber.AttachSize";
			writer.WriteDouble(str2, this.AttachSize);
			str2 = "MachineNumber.StandardScale";
			writer.WriteDouble(str2, this.StandardScale);
			str2 = "MachineNumber.RowCount";
			writer.WriteInt32(str2, this.RowCount);
			// The array length is written before the entries so Read knows how many to expect.
			writer.WriteInt32("MachineNumber.rowDelimiter", rowDelimiter.Length);
			for (int index = 0; index < rowDelimiter.Length; index++) {
				str2 = "MachineNumber.rowDelimiter" + index.ToString();
				writer.WriteInt32(str2, rowDelimiter[index]);
			}
			writer.WriteBoolean("MachineNumber.IsHide", this.isHide);
			flags = 0;
			flags = (byte)(this.Background ? (byte)0x01 : flags);
			if (this.IsTextFit) flags = (byte)(flags | 0x02);
			writer.WriteByte("MachineNumber.Bits", flags);
			Dictionary<uint, List<LinkageItem>> items = this.externalLinkageItemDict;
			if (items != null) {
				int count = 0;
				// Each dictionary entry gets a running index as its key suffix; per-key counts and
				// the total are written after their items.
				foreach (uint externalID in items.Keys) {
					string head = "MachineNumber.extLink" + count;
					writer.WriteID(head, externalID);
					int numberOfItems = 0;
					foreach (LinkageItem item in this.externalLinkageItemDict[externalID]) {
						string st = head + "." + numberOfItems;
						string tmp = item.Name;
						writer.WriteString(st + ".Name", tmp);
						uint tmpId = item.ID;
						writer.WriteID(st + ".ID", tmpId);
						tmp = item.Parameter1;
						writer.WriteString(st + ".P1", tmp);
						tmp = item.Parameter2;
						writer.WriteString(st + ".P2", tmp);
						numberOfItems++;
					}
					writer.WriteInt32(head + ".Count", numberOfItems);
					count++;
				}
				writer.WriteInt32("MachineNumber.extLink.Count", count);
			} else
				writer.WriteInt32("MachineNumber.extLink.Count", 0);
			GC.KeepAlive(this);
		}

		/// <summary>指定した名称のプロパティ値を文字列表現で取得します。</summary>
		/// <param name="name">プロパティ名称</param>
		/// <param name="value">プロパティ値の文字列表現</param>
		/// <returns>取得に成功した場合 true </returns>
		public override bool GetParameter(string name, ref string value)
		{
			// The base class answers first; names it does not know fall through to this chain, and
			// unknown names return false.
			if (base.GetParameter(name, ref value)) return true;
			// Normal is always world Z, and YVector is the cross product of Z and the stored
			// direction.
			if (name == "Normal") {
				Point p = Point.ZVector;
				value = p.ToString();
			} else if (name == "Vector") {
				value = this.baseVector.ToString();
			} else if (name == "YVector") {
				Point vector = Point.Cross(Point.ZVector, this.baseVector);
				value = vector.ToString();

				//外形線
			} else if (name == "PenColor") {
				short holder = this.PenColor;
				value = holder.ToString();
			} else if (name == "PenWidth") {
				short holder = this.PenWidth;
				value = holder.ToString();
			} else if (name == "PenPattern") {
				short holder = this.PenPattern;
				value = holder.ToString();
			} else if (name == "CGColor") {
				uint holder = this.CGColor;
				value = holder.ToString();

				//記号属性
			} else if (name == "PartsCode") {
				value = this.PartsCode;
			} else if (name == "Count") {
				// Count uses the display count, base links plus resolved external ones.
				int count = this.CountLinkageItemWithExternal();
				value = count.ToString();


				//標準
			} else if (name == "MarkType") {
				// The mark type is returned as its enum name, for example "Capsule".
				int index = ((int)this.MarkType);
				value = ((MarkTypes)index).ToString();
			} else if (name == "CircleTypeDiameter") {
				double circleDiameter = this.CircleDiameter;
				value = circleDiameter.ToString();
			} else if (name == "EllipseTypeWidth") {
				double holder = this.EllipseWidth;
				value = holder.ToString();
			} else if (name == "EllipseTypeHeight") {
				double holder = this.EllipseHeight;
				value = holder.ToString();
			} else if (name == "CubeTypeWidth") {
				double holder = this.CubeWidth;
				value = holder.ToString();
			} else if (name == "CubeTypeHeight") {
				double holder = this.CubeHeight;
				value = holder.ToString();
			} else if (name == "HexagonalTypeDiameter") {
				double holder = this.HexagonalDiameter;
				value = holder.ToString();

				//区切り表示
			} else if (name == "RowCount") {
				int holder = this.RowCount;
				value = holder.ToString();
			} else if (name == "FirstRowDelimiter") {
				// Delimiter counts are read through the indexer, so an index past the array reads
				// 0.
				int index = this[0];
				value = index.ToString();
			} else if (name == "SecondRowDelimiter") {
				int index = this[1];
				value = index.ToString();
			} else if (name == "ScaleModePaper") {
				bool holder = this.ScaleModePaper;
				value = holder.ToString();
			} else if (name == "StandardScale") {
				double length = this.StandardScale;
				value = length.ToString();

				//符号文字
			} else if (name == "FontName") {
				value = this.FontName;
			} else if (name == "Size") {
				double fontSize = this.FontSize;
				value = fontSize.ToString();
			} else if (name == "SubStringSize") {
				double fontSize = this.AttachSize;
				value = fontSize.ToString();
			} else if (name == "FontRatio") {
				double fontRatio = this.FontRatio;
				value = fontRatio.ToString();
			} else if (name == "Bold") {
				bool bold = this.Bold;
				value = bold.ToString();
			} else if (name == "Italic") {
				bool italic = this.Italic;
				value = italic.ToString();
			} else if (name == "IsFit") {
				bool isFit = this.IsTextFit;
				value = isFit.ToString();

			} else if (name == "CharVacancy") {
				double charVacancy = this.CharVacancy;
				value = charVacancy.ToString();
			} else if (name == "HorizontalMargin") {
				double margin = this.HorizontalMargin;
				value = margin.ToString();
			} else if (name == "Background") {
				bool background = this.Background;
				value = background.ToString();


				//表示位置
			} else if (name == "BasePoint") {
				Point p = this.BasePoint;
				value = p.ToString();
			} else {
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>指定した名称のプロパティ値を文字列表現で設定します。</summary>
		/// <param name="name">プロパティ名称</param>
		/// <param name="value">プロパティ値の文字列表現</param>
		/// <returns>設定に成功した場合 true</returns>
		public override bool SetParameter(string name, string value)
		{
			// Values are parsed with StringConvert and applied through the properties, so the
			// change checks and Backup apply as for direct assignment.
			if (base.SetParameter(name, value)) return true;
			if (name == "PenColor") {
				short holder = StringConvert.ToInt16(value);
				this.PenColor = holder;
			} else if (name == "PenWidth") {
				short holder = StringConvert.ToInt16(value);
				this.PenWidth = holder;
			} else if (name == "PenPattern") {
				short holder = StringConvert.ToInt16(value);
				this.PenPattern = holder;
			} else if (name == "CGColor") {
				uint holder = StringConvert.ToUInt32(value);
				this.CGColor = holder;
				//記号属性
			} else if (name == "PartsCode") {
				// Setting the code goes through EchoPartsCode, so linked internal entities receive
				// it too.
				this.EchoPartsCode(value);
				//標準
			} else if (name == "MarkType") {
				MarkTypes holder = StringConvert.ToEnum<MarkTypes>(value);
				this.MarkType = holder;
			} else if (name == "CircleTypeDiameter") {
				double holder = StringConvert.ToDouble(value);
				this.CircleDiameter = holder;
			} else if (name == "EllipseTypeWidth") {
				double holder = StringConvert.ToDouble(value);
				this.EllipseWidth = holder;
			} else if (name == "EllipseTypeHeight") {
				double holder = StringConvert.ToDouble(value);
				this.EllipseHeight = holder;
			} else if (name == "CubeTypeWidth") {
				double holder = StringConvert.ToDouble(value);
				this.CubeWidth = holder;
			} else if (name == "CubeTypeHeight") {
				double holder = StringConvert.ToDouble(value);
				this.CubeHeight = holder;
			} else if (name == "HexagonalTypeDiameter") {
				double holder = StringConvert.ToDouble(value);
				this.HexagonalDiameter = holder;
				//区切り表示
			} else if (name == "RowCount") {
				int holder = StringConvert.ToInt32(value);
				this.RowCount = holder;
			} else if (name == "FirstRowDelimiter") {
				int holder = StringConvert.ToInt32(value);
				// Delimiters are written through the indexer, which ignores out-of-range indexes
				// and records a Backup only on change.
				this[0] = holder;
			} else if (name == "SecondRowDelimiter") {
				int holder = StringConvert.ToInt32(value);
				this[1] = holder;
			} else if (name == "ScaleModePaper") {
				bool holder = StringConvert.ToBoolean(value);
				// Leaving paper mode here goes through the property, which derives a StandardScale
				// from the current viewport.
				this.ScaleModePaper = holder;
			} else if (name == "StandardScale") {
				double holder = StringConvert.ToDouble(value);
				this.StandardScale = holder;
				//符号文字
			} else if (name == "FontName") {
				this.FontName = value;
			} else if (name == "Size") {
				double holder = StringConvert.ToDouble(value);
				this.FontSize = holder;
			} else if (name == "SubStringSize") {
				double holder = StringConvert.ToDouble(value);
				this.AttachSize = holder;
			} else if (name == "FontRatio") {
				double holder = StringConvert.ToDouble(value);
				this.FontRatio = holder;
			} else if (name == "Bold") {
				bool holder = StringConvert.ToBoolean(value);
				this.Bold = holder;
			} else if (name == "Italic") {
				bool holder = StringConvert.ToBoolean(value);
				this.Italic = holder;
			} else if (name == "IsFit") {
				bool holder = StringConvert.ToBoolean(value);
				this.IsTextFit = holder;
			} else if (name == "CharVacancy") {
				double holder = StringConvert.ToDouble(value);
				this.CharVacancy = holder;
			} else if (name == "HorizontalMargin") {
				double holder = StringConvert.ToDouble(value);
				this.HorizontalMargin = holder;
			} else if (name == "Background") {
				bool holder = StringConvert.ToBoolean(value);
				this.Background = holder;
				//表示位置
			} else if (name == "BasePoint") {
				Point p = Point.Parse(value);
				this.BasePoint = p;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>設定または移動対象となるプロパティ名称を戻します。</summary>
		/// <param name="arg">作業の目的を表すパラメータ</param>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// IDs are prefixed by their property group; shape IDs follow the current mark type,
			// and Capsule reuses the Cube width and height IDs since both read the same fields.
			StringCollection result = base.GetPropertyIDs(arg);
			string id;
			id = "Design.PenColor"; result.Add(id);
			id = "Design.PenWidth"; result.Add(id);
			id = "Design.PenPattern"; result.Add(id);
			id = "Design.CGColor"; result.Add(id);

			id = "PartsCode.PartsCode"; result.Add(id);
			id = "PartsCode.Count"; result.Add(id);
			if (this.MarkType == MarkTypes.Circle) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CircleTypeDiameter"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Ellipse) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.EllipseTypeWidth"; result.Add(id);
				id = "Shape.EllipseTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Capsule) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CubeTypeWidth"; result.Add(id);
				id = "Shape.CubeTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Cube) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CubeTypeWidth"; result.Add(id);
				id = "Shape.CubeTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.HexagonalTypeDiameter"; result.Add(id);
			}
			id = "Shape.RowCount"; result.Add(id);
			// Delimiter IDs appear only when the row count uses them, the first for two or more
			// rows and the second for three; StandardScale appears only outside paper mode.
			if (this.RowCount > 1) {
				id = "Shape.FirstRowDelimiter"; result.Add(id);
			}
			if (this.RowCount > 2) {
				id = "Shape.SecondRowDelimiter"; result.Add(id);
			}
			id = "Shape.ScaleModePaper"; result.Add(id);
			if (!this.ScaleModePaper) {
				id = "Shape.StandardScale"; result.Add(id);
			}

			id = "Text.FontName"; result.Add(id);
			id = "Text.Size"; result.Add(id);
			id = "Text.SubStringSize"; result.Add(id);
			id = "Text.FontRatio"; result.Add(id);
			id = "Text.Bold"; result.Add(id);
			id = "Text.Italic"; result.Add(id);
			id = "Text.IsFit"; result.Add(id);
			id = "Paragraph.CharVacancy"; result.Add(id);
			id = "Paragraph.HorizontalMargin"; result.Add(id);
			id = "Paragraph.Background"; result.Add(id);
			id = "Geometry.BasePoint"; result.Add(id);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>パラメータ結合が可能なプロパティ名称を戻します。</summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Returns the same IDs in the same order and under the same conditions as
			// GetPropertyIDs.
			StringCollection result = base.GetParameterNamesOfParameterLink();
			string id;
			id = "Design.PenColor"; result.Add(id);
			id = "Design.PenWidth"; result.Add(id);
			id = "Design.PenPattern"; result.Add(id);
			id = "Design.CGColor"; result.Add(id);

			id = "PartsCode.PartsCode"; result.Add(id);
			id = "PartsCode.Count"; result.Add(id);
			if (this.MarkType == MarkTypes.Circle) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CircleTypeDiameter"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Ellipse) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.EllipseTypeWidth"; result.Add(id);
				id = "Shape.EllipseTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Capsule) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CubeTypeWidth"; result.Add(id);
				id = "Shape.CubeTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Cube) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.CubeTypeWidth"; result.Add(id);
				id = "Shape.CubeTypeHeight"; result.Add(id);
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				id = "Shape.MarkType"; result.Add(id);
				id = "Shape.HexagonalTypeDiameter"; result.Add(id);
			}
			id = "Shape.RowCount"; result.Add(id);
			if (this.RowCount > 1) {
				id = "Shape.FirstRowDelimiter"; result.Add(id);
			}
			if (this.RowCount > 2) {
				id = "Shape.SecondRowDelimiter"; result.Add(id);
			}
			id = "Shape.ScaleModePaper"; result.Add(id);
			if (!this.ScaleModePaper) {
				id = "Shape.StandardScale"; result.Add(id);
			}

			id = "Text.FontName"; result.Add(id);
			id = "Text.Size"; result.Add(id);
			id = "Text.SubStringSize"; result.Add(id);
			id = "Text.FontRatio"; result.Add(id);
			id = "Text.Bold"; result.Add(id);
			id = "Text.Italic"; result.Add(id);
			id = "Text.IsFit"; result.Add(id);
			id = "Paragraph.CharVacancy"; result.Add(id);
			id = "Paragraph.HorizontalMargin"; result.Add(id);
			id = "Paragraph.Background"; result.Add(id);
			id = "Geometry.BasePoint"; result.Add(id);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>パラメータの妥当性をチェックします。</summary>
		/// <param name="errs">エラーの説明（行単位）</param>
		public override bool CheckParameters(StringCollection errs)
		{
			if (!base.CheckParameters(errs)) return false;
			// Checks stop at the first failure: sizes, then ratio, then the dimensions of the
			// current mark type. An ellipse, capsule or rectangle with both sizes invalid reports
			// both messages, and an unknown mark type fails without a message.
			if (this.FontSize <= 0 || this.AttachSize <= 0) {
				if (errs != null) errs.Add("サイズに0以下の数値は指定できません");
				return false;
			} else if (this.FontRatio <= 0) {
				if (errs != null) errs.Add("縦横比に0以下の数値は指定できません");
				return false;
			}
			switch (this.MarkType) {
			case MarkTypes.Circle:
				if (this.CircleDiameter <= 0) {
					if (errs != null) errs.Add("直径に0以下の数値は指定できません");
					return false;
				}
				break;
			case MarkTypes.Ellipse:
				if (this.EllipseWidth <= 0 || this.EllipseHeight <= 0) {
					if (errs != null) {
						if (this.EllipseHeight <= 0) errs.Add("縦直径に0以下の数値は指定できません");
						if (this.EllipseWidth <= 0) errs.Add("横直径に0以下の数値は指定できません");
					}
					return false;
				}
				break;
			case MarkTypes.Capsule:
				if (this.CapsuleWidth <= 0 || this.CapsuleHeight <= 0) {
					if (errs != null) {
						if (this.CapsuleHeight <= 0) errs.Add("縦の長さに0以下の数値は指定できません");
						if (this.CapsuleWidth <= 0) errs.Add("横の長さに0以下の数値は指定できません");
					}
					return false;
				}
				break;
			case MarkTypes.Cube:
				if (this.CubeWidth <= 0 || this.CubeHeight <= 0) {
					if (errs != null) {
						if (this.CubeHeight <= 0) errs.Add("縦の長さに0以下の数値は指定できません");
						if (this.CubeWidth <= 0) errs.Add("横の長さに0以下の数値は指定できません");
						errs.Add("");
					}
					return false;
				}
				break;
			case MarkTypes.Hexagonal:
				if (this.HexagonalDiameter <= 0) {
					if (errs != null) errs.Add("外接円の直径に0以下の数値は指定できません");
					return false;
				}
				break;
			default:
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>リンクを通知します</summary>
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2)) return true;
			// Only "LinkageParts(" links from a FacilityEntity are handled; the sender's code is
			// copied through the PartsCode setter, which normalizes it.
			if (!this.VerifyLinkageName(linkageName)) return false;
			FacilityEntity originEntity = senderEntity as FacilityEntity;
			if (originEntity == null) return false;
			this.Backup();
			this.PartsCode = originEntity.PartsCode;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>削除を通知します</summary>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2)) return true;
			// When the total count, unresolved external links included, is exactly 1, the mark
			// deletes itself; otherwise the notice is declined with false.
			if (this.CountLinkageItemWithExternal(false) == 1) {
				this.Backup();
				this.Delete();
				return true;
			}
			return false;
		}

		/// <summary>図形を表示するかどうかを戻します。</summary>
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			// A hidden mark, as set by UpdateMeInLinkExternal, is neither drawn nor shaded,
			// whatever the base class decides.
			if (this.isHide) return false;
			bool drawable = base.IsDraw(drawingSurface);
			GC.KeepAlive(this);
			return drawable;
		}

		/// <summary>シェーディング図形を表示するかどうかを判定します。</summary>
		public override bool IsShading(Viewport viewport)
		{
			if (this.isHide) return false;
			bool isShading = base.IsShading(viewport);
			GC.KeepAlive(this);
			return isShading;
		}

		/// <summary>平面図用の図形を生成します。表示できない場合はnullを戻します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity result = base.CreateBasicDrawEntity(drawingSurface);
			if (result == null) return null;
			Color color = new Color();
			// In check mode the colour starts as the base check colour; when that is the unset
			// colour and the entity tree check mode is on, the colour comes from the tree folder
			// of the first linked entity that has one.
			if (this.CheckMode) {
				color = base.GetDisplayCheckColor();
				Color cmUnsetEntityColor = Application.SystemColors.CheckModeUnsetEntity;
				if (color == cmUnsetEntityColor && CheckModeSetting.IsEntityTreeCheckMode()) {
					EntityTreePanel panel;
					// An external mark reads the panel of its parent database's document and
					// matches only its own links, key 0, under its own ExternalID.
					if (this.IsExternal) {
						panel = (base.Database.ParentDatabase.Document as Document).EntityTreePanel;
					} else {
						panel = (base.Database.Document as Document).EntityTreePanel;
					}
					if (panel.IsClassificationEntityTreeCheckModeLinkedEntity("Parts.PartsCode")) {
						Dictionary<uint, List<LinkageItem>> items = this.GetLinkageItemsWithExternal();
						uint clr = 0;
						foreach (uint eID in items.Keys) {
							uint externalID;
							if (this.IsExternal) {
								if (eID != 0) continue;
								externalID = this.ExternalID;
							} else {
								externalID = eID;
							}
							foreach (LinkageItem item in items[eID]) {
								if (panel.GetFolderColor(externalID, item.ID, ref clr)) {
									color = Color.FromArgb(((int)clr));
									break;
								}
							}
							Color cmSetEntityColor = Application.SystemColors.CheckModeUnsetEntity;
							if (color != cmSetEntityColor) {
								break;
							}
						}
					}
				}
			}
			// Primitives are built without shading settings, and in check mode the chosen colour
			// replaces the pen colour GetPrimitives applied.
			Primitives primitives = this.GetPrimitives(drawingSurface, null);
			if (primitives != null) {
				foreach (Primitive primitive in primitives.Values) {
					if (this.CheckMode) {
						primitive.SetPenColor(color);
					}
					primitive.AddDrawItemsToDrawEntity(result, drawingSurface);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result;
			// Dispatch matches GetPrimitives, with Circle as the fallback; the builders read
			// drawingSurface.TransformReverseMatrix without a null test, so a surface is required.
			if (this.MarkType == MarkTypes.Ellipse) {
				result = this.CreateEllipseTypeSearchPoints(drawingSurface);
			} else if (this.MarkType == MarkTypes.Capsule) {
				result = this.CreateCapsuleTypeSearchPoints(drawingSurface);
			} else if (this.MarkType == MarkTypes.Cube) {
				result = this.CreateCubeTypeSearchPoints(drawingSurface);
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				result = this.CreateHexagonalTypeSearchPoints(drawingSurface);
			} else {
				result = this.CreateCircleTypeSearchPoints(drawingSurface);
			}
			return result;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		private SearchPoints CreateCircleTypeSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result = new SearchPoints();
			ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
			Point p = this.BasePoint;
			circle.Center = p;
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point point = Point.ZVector * m;
			circle.Normal = point;
			m = drawingSurface.TransformReverseMatrix;
			Point v = this.baseVector * m;
			circle.Vector = v;
			double holder = this.CircleDiameter * 0.5;
			circle.Radius = holder / this.GetScale(drawingSurface, null);
			Point right = circle.get_Edge(0);
			Point top = circle.get_Edge(1);
			Point left = circle.get_Edge(2);
			Point bottom = circle.get_Edge(3);
			// Each diagonal point lies 45° past one axis point: right + 45° is named RightTop, top
			// + 45° LeftTop, left + 45° LeftBottom and bottom + 45° RightBottom.
			double transitDegree = circle.GetAngle(right) + 45;
			Point transitPointRT = circle.GetPointInCircumference(transitDegree);
			transitDegree = circle.GetAngle(top) + 45;
			Point transitPointLT = circle.GetPointInCircumference(transitDegree);
			transitDegree = circle.GetAngle(left) + 45;
			Point transitPointLB = circle.GetPointInCircumference(transitDegree);
			transitDegree = circle.GetAngle(bottom) + 45;
			Point transitPointRB = circle.GetPointInCircumference(transitDegree);
			// Nine snap points are added, plus the outline as an on-line target.
			result.AddPoint("CenterPoint", circle.Center, drawingSurface);
			result.AddPoint("TopPoint", top, drawingSurface);
			result.AddPoint("RightTopPoint", transitPointRT, drawingSurface);
			result.AddPoint("RightPoint", right, drawingSurface);
			result.AddPoint("RightBottomPoint", transitPointRB, drawingSurface);
			result.AddPoint("BottomPoint", bottom, drawingSurface);
			result.AddPoint("LeftBottomPoint", transitPointLB, drawingSurface);
			result.AddPoint("LeftPoint", left, drawingSurface);
			result.AddPoint("LeftTopPoint", transitPointLT, drawingSurface);
			result.AddOnLine("OnLine", circle, drawingSurface);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		private SearchPoints CreateEllipseTypeSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result = new SearchPoints();
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point v = this.baseVector * m;
			m = drawingSurface.TransformReverseMatrix;
			Point holder = Point.ZVector * m;
			double scale = this.GetScale(drawingSurface, null);
			ValleLia.Math.Ellipse ellipse = new ValleLia.Math.Ellipse();
			Point p = this.BasePoint;
			ellipse.Center = p;
			ellipse.Normal = holder;
			ellipse.Vector = v;
			ellipse.XRadius = (this.EllipseWidth * 0.5) / scale;
			ellipse.YRadius = (this.EllipseHeight * 0.5) / scale;
			Point right = ellipse.get_Edge(0);
			Point top = ellipse.get_Edge(1);
			Point left = ellipse.get_Edge(2);
			Point bottom = ellipse.get_Edge(3);
			double transitDegree = ellipse.GetAngle(right) + 45;
			Point transitPointRT = ellipse.GetPointInCircumference(transitDegree);
			transitDegree = ellipse.GetAngle(top) + 45;
			Point transitPointLT = ellipse.GetPointInCircumference(transitDegree);
			transitDegree = ellipse.GetAngle(left) + 45;
			Point transitPointLB = ellipse.GetPointInCircumference(transitDegree);
			transitDegree = ellipse.GetAngle(bottom) + 45;
			Point transitPointRB = ellipse.GetPointInCircumference(transitDegree);
			result.AddPoint("CenterPoint", ellipse.Center, drawingSurface);
			result.AddPoint("TopPoint", top, drawingSurface);
			result.AddPoint("RightTopPoint", transitPointRT, drawingSurface);
			result.AddPoint("RightPoint", right, drawingSurface);
			result.AddPoint("RightBottomPoint", transitPointRB, drawingSurface);
			result.AddPoint("BottomPoint", bottom, drawingSurface);
			result.AddPoint("LeftBottomPoint", transitPointLB, drawingSurface);
			result.AddPoint("LeftPoint", left, drawingSurface);
			result.AddPoint("LeftTopPoint", transitPointLT, drawingSurface);
			result.AddOnLine("OnLine", ellipse, drawingSurface);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		private SearchPoints CreateCapsuleTypeSearchPoints(IDrawingSurface drawingSurface)
		{
			Point v = this.baseVector;
			Point z = Point.ZVector;
			Matrix matrix = drawingSurface.TransformReverseMatrix;
			v *= matrix;
			matrix = drawingSurface.TransformReverseMatrix;
			z *= matrix;
			double scale = this.GetScale(drawingSurface, null);
			double max = Math.Max(this.CapsuleWidth, this.CapsuleHeight);
			// When the width is not larger than the height there is no straight part and the
			// circle search points are used; CircleDiameter reads the same height, so they match a
			// circle of the capsule height.
			if (max > this.CapsuleHeight) {
				SearchPoints result = new SearchPoints();
				ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle();
				Point p = this.BasePoint;
				rect.Center = p;
				rect.Normal = z;
				rect.Vector = v;
				rect.Height = this.CapsuleHeight / scale;
				rect.Width = (max - this.CapsuleHeight) / scale;
				ValleLia.Math.Arc leftArc = new ValleLia.Math.Arc();
				Point point = rect.Left;
				leftArc.Center = point;
				leftArc.Normal = z;
				leftArc.Vector = v;
				leftArc.Radius = (this.CapsuleHeight * 0.5) / scale;
				leftArc.StartAngle = Angle.Revise(90);
				leftArc.SweepAngle = 180;
				ValleLia.Math.Arc rightArc = new ValleLia.Math.Arc();
				Point point2 = rect.Right;
				rightArc.Center = point2;
				rightArc.Normal = z;
				rightArc.Vector = v;
				rightArc.Radius = (this.CapsuleHeight * 0.5) / scale;
				rightArc.StartAngle = Angle.Revise(270);
				rightArc.SweepAngle = 180;
				// Corner points are the arcs' start and end points, side points are their
				// midpoints, and the outline becomes four on-line targets, two arcs and two edges.
				result.AddPoint("CenterPoint", rect.Center, drawingSurface);
				Point top = rect.Top;
				result.AddPoint("TopPoint", top, drawingSurface);
				Point rightTop = rightArc.S;
				result.AddPoint("RightTopPoint", rightTop, drawingSurface);
				Point right = rightArc.Middle;
				result.AddPoint("RightPoint", right, drawingSurface);
				Point rightBottom = rightArc.E;
				result.AddPoint("RightBottomPoint", rightBottom, drawingSurface);
				Point bottom = rect.Bottom;
				result.AddPoint("BottomPoint", bottom, drawingSurface);
				Point leftBottom = leftArc.E;
				result.AddPoint("LeftBottomPoint", leftBottom, drawingSurface);
				Point left = leftArc.Middle;
				result.AddPoint("LeftPoint", left, drawingSurface);
				Point leftTop = leftArc.S;
				result.AddPoint("LeftTopPoint", leftTop, drawingSurface);
				result.AddOnLine("OnLineLeft", leftArc, drawingSurface);
				ValleLia.Math.Line topLine = rect.get_EdgeLine(0);
				result.AddOnLine("OnLineTop", topLine, drawingSurface);
				result.AddOnLine("OnLineRight", rightArc, drawingSurface);
				ValleLia.Math.Line bottomLine = rect.get_EdgeLine(2);
				result.AddOnLine("OnLineBottom", bottomLine, drawingSurface);
				return result;
			}
			SearchPoints result2 = this.CreateCircleTypeSearchPoints(drawingSurface);
			return result2;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		private SearchPoints CreateCubeTypeSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result = new SearchPoints();
			Point v = this.baseVector;
			Matrix m = drawingSurface.TransformReverseMatrix;
			v *= m;
			Point z = Point.ZVector;
			m = drawingSurface.TransformReverseMatrix;
			z *= m;
			double scale = this.GetScale(drawingSurface, null);
			ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle();
			Point p = this.BasePoint;
			rect.Center = p;
			rect.Normal = z;
			rect.Vector = v;
			rect.Height = this.CubeHeight / scale;
			rect.Width = this.CubeWidth / scale;
			// The nine points carry the same names as for the other mark types, taken from the
			// rectangle's corners and side midpoints, with its four edges as on-line targets.
			result.AddPoint("CenterPoint", rect.Center, drawingSurface);
			Point top = rect.Top;
			result.AddPoint("TopPoint", top, drawingSurface);
			Point rightTop = rect.get_Edge(0);
			result.AddPoint("RightTopPoint", rightTop, drawingSurface);
			Point right = rect.Right;
			result.AddPoint("RightPoint", right, drawingSurface);
			Point rightBottom = rect.get_Edge(3);
			result.AddPoint("RightBottomPoint", rightBottom, drawingSurface);
			Point bottom = rect.Bottom;
			result.AddPoint("BottomPoint", bottom, drawingSurface);
			Point leftBottom = rect.get_Edge(2);
			result.AddPoint("LeftBottomPoint", leftBottom, drawingSurface);
			Point left = rect.Left;
			result.AddPoint("LeftPoint", left, drawingSurface);
			Point leftTop = rect.get_Edge(1);
			result.AddPoint("LeftTopPoint", leftTop, drawingSurface);
			ValleLia.Math.Line leftLine = rect.get_EdgeLine(1);
			result.AddOnLine("OnLineLeft", leftLine, drawingSurface);
			ValleLia.Math.Line topLine = rect.get_EdgeLine(0);
			result.AddOnLine("OnLineTop", topLine, drawingSurface);
			ValleLia.Math.Line rightLine = rect.get_EdgeLine(3);
			result.AddOnLine("OnLineRight", rightLine, drawingSurface);
			ValleLia.Math.Line bottomLine = rect.get_EdgeLine(2);
			result.AddOnLine("OnLineBottom", bottomLine, drawingSurface);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>機器番号マークのJIG表示のための図形情報を作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		private SearchPoints CreateHexagonalTypeSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints result = new SearchPoints();
			Point v = this.baseVector;
			Matrix m = drawingSurface.TransformReverseMatrix;
			v *= m;
			Point z = Point.ZVector;
			m = drawingSurface.TransformReverseMatrix;
			z *= m;
			double scale = this.GetScale(drawingSurface, null);
			ValleLia.Math.Polygon polygon = new ValleLia.Math.Polygon();
			polygon.Corners = 6; // ６角固定
			Point p = this.BasePoint;
			polygon.Center = p;
			polygon.Radius = (this.HexagonalDiameter * 0.5) / scale;
			polygon.Normal = z;
			polygon.Vector = v;
			// Thirteen points are added, the centre, six corners and six side midpoints, along
			// with the six sides as on-line targets.
			result.AddPoint("CenterPoint", polygon.Center, drawingSurface);
			Point leftTop = polygon.get_Edge(2);
			result.AddPoint("LeftTopPoint", leftTop, drawingSurface);
			Point lineTop = polygon.get_EdgeLine(1).Middle;
			result.AddPoint("TopPoint", lineTop, drawingSurface);
			Point rightTop = polygon.get_Edge(1);
			result.AddPoint("RightTopPoint", rightTop, drawingSurface);
			Point rightUpperCenter = polygon.get_EdgeLine(0).Middle;
			result.AddPoint("RightPointOfUpper", rightUpperCenter, drawingSurface);
			Point rightEdge = polygon.get_Edge(0);
			result.AddPoint("RightEdgePoint", rightEdge, drawingSurface);
			Point rightLowerCenter = polygon.get_EdgeLine(5).Middle;
			result.AddPoint("RightPointOfLower", rightLowerCenter, drawingSurface);
			Point rightBottom = polygon.get_Edge(5);
			result.AddPoint("RightBottomPoint", rightBottom, drawingSurface);
			Point lineBottom = polygon.get_EdgeLine(4).Middle;
			result.AddPoint("BottomPoint", lineBottom, drawingSurface);
			Point leftBottom = polygon.get_Edge(4);
			result.AddPoint("LeftBottomPoint", leftBottom, drawingSurface);
			Point leftLowerCenter = polygon.get_EdgeLine(3).Middle;
			result.AddPoint("LeftPointOfLower", leftLowerCenter, drawingSurface);
			Point leftEdge = polygon.get_Edge(3);
			result.AddPoint("LeftEdgePoint", leftEdge, drawingSurface);
			Point leftUpperCenter = polygon.get_EdgeLine(2).Middle;
			result.AddPoint("LeftPointOfUpper", leftUpperCenter, drawingSurface);
			ValleLia.Math.Line topLine = polygon.get_EdgeLine(1);
			result.AddOnLine("OnLineTop", topLine, drawingSurface);
			ValleLia.Math.Line rightTopLine = polygon.get_EdgeLine(0);
			result.AddOnLine("OnLineRightTop", rightTopLine, drawingSurface);
			ValleLia.Math.Line rightBottomLine = polygon.get_EdgeLine(5);
			result.AddOnLine("OnLineRightBottom", rightBottomLine, drawingSurface);
			ValleLia.Math.Line bottomLine = polygon.get_EdgeLine(4);
			result.AddOnLine("OnLineBottom", bottomLine, drawingSurface);
			ValleLia.Math.Line leftBottomLine = polygon.get_EdgeLine(3);
			result.AddOnLine("OnLineLeftBottom", leftBottomLine, drawingSurface);
			ValleLia.Math.Line leftTopLine = polygon.get_EdgeLine(2);
			result.AddOnLine("OnLineLeftTop", leftTopLine, drawingSurface);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>図形の変更ツールを作成します。</summary>
		/// <param name="drawingSurface">表示デバイス。 </param>
		/// <param name="point">指し示された点の座標。</param>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
		{
			Trackers result = new Trackers();
			Tracker tracker;
			Point p = this.BasePoint;
			// One tracker moves the base point and one rotates about it, starting from the angle
			// of the stored direction about world Z.
			tracker = this.CreateMoveTracker(drawingSurface, p);
			if (tracker != null) result.Add(tracker);
			p = Point.ZVector;
			tracker = this.CreateRotateTracker(drawingSurface, this.basePoint, this.GetRotateTrackerAngle(p, this.baseVector, null));
			if (tracker != null) result.Add(tracker);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>シェーディングを作成します。</summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity result = base.CreateBasicShadingEntity(shadingDocument);
			if (result == null) return null;
			// A fresh ShadingDrawingSurface is passed, so GetScale takes the shading document's
			// scale whenever that surface reports the Shading type.
			ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
			Primitives primitives = this.GetPrimitives(drawingSurface, shadingDocument.Settings);
			if (primitives != null) {
				foreach (Primitive primitive in primitives.Values) {
					// In check mode the check colour replaces each primitive's CG colour.
					if (this.CheckMode) {
						Color color = this.GetDisplayCheckColor();
						primitive.SetCGColor(color);
					}
					primitive.AddShadingItemsToShadingEntity(result, shadingDocument.Settings);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>インスタンスの図形をエクスポート情報に変換します。</summary>
		/// <param name="drawingSurface">表示デバイス。</param>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives result = base.CreateBasicExportPrimitives(drawingSurface);
			if (result == null) return null;
			result.AddRange(this.GetPrimitives(drawingSurface, null));
			// In check mode the check colour replaces the pen colour of every exported primitive.
			if (this.CheckMode) {
				Color color = this.GetDisplayCheckColor();
				foreach (Primitive primitive in result) {
					primitive.SetPenColor(color);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>インスタンスの境界ボックスを戻します。</summary>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			// The box covers the mark's outer size only, scaled like the drawing, centred on the
			// base point with zero depth; the count label placed outside the mark is not included.
			double scale = this.GetScale(this.OwnerDrawingSurface, null);
			ValleLia.Math.Box box = new ValleLia.Math.Box();
			Point p = this.BasePoint;
			box.Center = p;
			if (this.OwnerDrawingSurface != null) {
				Matrix m = this.OwnerDrawingSurface.TransformReverseMatrix;
				Point holder = Point.ZVector * m;
				box.Normal = holder;
				m = this.OwnerDrawingSurface.TransformReverseMatrix;
				Point point = this.baseVector * m;
				box.Vector = point;
			} else {
				Point z = Point.ZVector;
				box.Normal = z;
				box.Vector = this.baseVector;
			}
			box.Depth = 0;
			// Each type's width and height come from the shared fields, the hexagon using its
			// circumscribed diameter for both.
			if (this.MarkType == MarkTypes.Ellipse) {
				box.Width = this.EllipseWidth;
				box.Height = this.EllipseHeight;
			} else if (this.MarkType == MarkTypes.Capsule) {
				box.Width = this.CapsuleWidth;
				box.Height = this.CapsuleHeight;
			} else if (this.MarkType == MarkTypes.Cube) {
				box.Width = this.CubeWidth;
				box.Height = this.CubeHeight;
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				box.Width = this.HexagonalDiameter;
				box.Height = this.HexagonalDiameter;
			} else {
				box.Width = this.CircleDiameter;
				box.Height = this.CircleDiameter;
			}
			box.Width = box.Width / scale;
			box.Height = box.Height / scale;
			return box;
		}

		#endregion

		#region インターフェース「IMove」の実装

		/// <summary>移動を行います</summary>
		/// <param name="arg">移動に必要な情報</param>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			// Only the base point moves; all geometry is rebuilt from it when drawn.
			this.basePoint += arg.MoveVector;
			GC.KeepAlive(this);
		}

		#endregion

		#region インターフェース「IRotate」の実装

		/// <summary>回転を行います</summary>
		/// <param name="arg">回転に必要な情報</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// The base point turns about arg.BasePoint; the direction vector turns only for a solo
			// rotation, then about Z by RotateAngle, and otherwise the direction, and so the text
			// orientation, is left as it was.
			this.basePoint -= arg.BasePoint;
			this.basePoint *= arg.RotateMatrix;
			this.basePoint += arg.BasePoint;
			if (arg.IsSoloRotate.HasValue && arg.IsSoloRotate.Value) {
				Matrix rm = Matrix.RotationZ(arg.RotateAngle);
				this.baseVector *= rm;
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region インターフェース「IScale」の実装

		/// <summary>拡大縮小を行います</summary>
		/// <param name="arg">拡大縮小に必要な情報</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Sizes, text settings and label size scale by the same factor as the base point's
			// distance from arg.BasePoint, and the direction is unchanged. Example: factor 2 about
			// the origin moves (1, 1) to (2, 2) and a height of 10 to 20.
			this.basePoint -= arg.BasePoint;
			this.basePoint *= arg.Scale;
			this.height = arg.Scale * this.height;
			this.width = arg.Scale * this.width;
			this.textSetting.Scale(arg.Scale);
			this.attachSize = arg.Scale * this.attachSize;
			this.basePoint += arg.BasePoint;
			GC.KeepAlive(this);
		}

		#endregion

		#region インターフェース「IReverse」の実装

		/// <summary>反転を行います。</summary>
		/// <param name="arg">反転に必要な情報</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Only the base point is mirrored; the direction and text settings stay as they are.
			this.basePoint -= arg.BasePoint;
			this.basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.basePoint += arg.BasePoint;
			GC.KeepAlive(this);
		}

		#endregion

		#region インターフェース「ICreatePrimitiveList」の実装

		/// <summary>図形の一覧を作成します。</summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// Built against the current viewport without shading settings, as in plan drawing.
			PrimitiveList result = this.GetPrimitives(this.CurrentViewport, null).CreatePrimitiveList();
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region インターフェース「ILinkExternalEntity」の実装

		/// <summary>指定した外部参照の機器とリンクしているかどうかを戻します。</summary>
		/// <param name="externalID"></param>
		public virtual bool IsLinkingExternalEntity(uint externalID)
		{
			// LinkedExternal is false for a null dictionary, which guards the ContainsKey below.
			if (!this.IsLinkingExternalEntity()) return false;
			if (!this.externalLinkageItemDict.ContainsKey(externalID)) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>外部参照の機器とリンクしているかどうかを戻します。</summary>
		public virtual bool IsLinkingExternalEntity()
		{
			return this.LinkedExternal;
		}

		/// <summary>外部参照の状態に合わせて、リンクと非表示の設定を更新します。</summary>
		public virtual bool UpdateMeInLinkExternal()
		{
			// Applies only to a mark in the host drawing that has external links, and returns
			// whether anything changed.
			if (this.IsExternal) return false;
			if (this.externalLinkageItemDict == null) return false;
			UInt32Collection unloaded = new UInt32Collection();
			int unresolved = 0;
			// Nonzero keys are tallied by status; the tallies are then compared with the total
			// number of keys, key 0 included.
			foreach (uint externalID in this.externalLinkageItemDict.Keys) {
				if (externalID == 0) continue;
				ExternalReferenceStatus status = this.GetExternalReferenceStatus(externalID);
				if (status == ExternalReferenceStatus.Unloaded) {
					unloaded.Add(externalID);
				} else if (status == ExternalReferenceStatus.Unresolved) {
					unresolved++;
				}
			}
			int count = this.externalLinkageItemDict.Keys.Count;
			// internalCount is the display count, base links plus resolved external ones.
			int internalCount = this.CountLinkageItemWithExternal();
			// When every reference is unloaded and nothing counts, the mark is hidden instead of
			// deleted, and reports a change only the first time.
			if (unloaded.Count == count && internalCount == 0) {
				if (this.isHide == false) {
					this.Backup();
					this.isHide = true;
					return true;
				}
				return false;
			}
			// When every reference is unresolved and nothing counts, the mark deletes itself.
			if (unresolved == count && internalCount == 0) {
				this.Delete();
				return true;
			}
			bool isChanged = false;
			// In any other state the mark becomes visible again.
			if (this.isHide) {
				this.Backup();
				this.isHide = false;
				isChanged = true;
			}
			List<Tuple<string, string>> terms = new List<Tuple<string, string>>();
			Dictionary<Tuple<string, string>, EntityKeys> updatedTermsAndIDs = new Dictionary<Tuple<string, string>, EntityKeys>();
			EntityKeys unlinkedIDs = new EntityKeys();
			Dictionary<uint, List<LinkageItem>> originalLinkIDs = this.GetLinkageItemsWithExternal();
			// Links of unloaded references are left alone. The rest are grouped by the normalized
			// code and FullID of the linked PartsEntity, in first-seen order in terms; links whose
			// entity is not found or has no code are queued for removal when external.
			foreach (uint key in originalLinkIDs.Keys) {
				if (unloaded.Contains(key)) continue;
				foreach (LinkageItem item in originalLinkIDs[key]) {
					PartsEntity originEntity;
					if (this.IsExternal) {
						originEntity = this.FindEntity(item.ID) as PartsEntity;
					} else {
						originEntity = this.FindEntity(key, item.ID) as PartsEntity;
					}
					if (originEntity != null && originEntity.EnablePartsCode) {
						Tuple<string, string> t = new Tuple<string, string>(MachineNumberLinked.NormalizePartsCode(originEntity.PartsCode), originEntity.PartsID.FullID);
						if (!updatedTermsAndIDs.ContainsKey(t)) {
							updatedTermsAndIDs[t] = new EntityKeys();
							terms.Add(t);
						}
						uint key2 = item.ID;
						updatedTermsAndIDs[t].Add(key, key2);
						continue;
					}
					if (key != 0) {
						unlinkedIDs.Add(key, item.ID);
					}
				}
			}
			// After those removals, a mark with no link left at all deletes itself.
			foreach (EntityKey eKey in unlinkedIDs) {
				string linkageName = this.GetLinkageName(eKey.ExternalID, eKey.EntityID);
				if (this.DeleteLinkageItemWithExternal(linkageName)) isChanged = true;
			}
			if (this.CountLinkageItemWithExternal(false) == 0) {
				this.Delete();
				return true;
			}
			var exists = new Tuple<string, string>(this.PartsCode, this.PartsFullID);
			// If some links still match the mark's own code and FullID, that group is kept and
			// every other group is unlinked from the external dictionary.
			if (updatedTermsAndIDs.ContainsKey(exists)) {
				updatedTermsAndIDs.Remove(exists);
				if (this.UnlinkExternalEntities(updatedTermsAndIDs.Values)) isChanged = true;
			} else {
				// Otherwise the mark adopts a group's code and FullID, the first whose FullID
				// equals its own or else the first group, and unlinks the rest. Example: links to
				// "P-1" and "P-2", both with the mark's FullID, while the mark shows "P-0": it
				// becomes "P-1" and the "P-2" link is removed.
				int selected = 0;
				int count2 = terms.Count;
				for (int i = 0; i < count2; i++) {
					string fullID = terms[i].Item2;
					if (fullID == this.PartsFullID) {
						selected = i;
						break;
					}
				}
				if (count2 > 0) {
					var key = terms[selected];
					this.PartsCode = key.Item1;
					this.PartsFullID = key.Item2;
					isChanged = true;
					updatedTermsAndIDs.Remove(key);
					this.UnlinkExternalEntities(updatedTermsAndIDs.Values);
				} else {
					// With no group left and nothing counted, the mark deletes itself.
					if (internalCount == 0) {
						this.Delete();
						isChanged = true;
					}
				}
			}
			return isChanged;
		}

		/// <summary>リンクしている外部参照の機器IDを置き換えます。</summary>
		/// <param name="externalID"></param>
		/// <param name="replaceIDs"></param>
		public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
		{
			// Only a host-side mark linked to that reference is updated.
			if (this.IsExternal) return false;
			if (!this.IsLinkingExternalEntity(externalID)) return false;
			List<LinkageItem> list = new List<LinkageItem>();
			foreach (LinkageItem item in this.externalLinkageItemDict[externalID]) {
				// Items whose names are not link names are kept as they are; link items are kept
				// only when replaceIDs maps their ID, and then carry the new ID, while link items
				// without a mapping are left out of the new list.
				if (!this.VerifyLinkageName(item.Name)) {
					list.Add(item);
				} else {
					if (replaceIDs.ContainsKey(item.ID)) {
						uint newID = replaceIDs[item.ID];
						LinkageItem newItem = new LinkageItem();
						newItem.ID = newID;
						uint newUint = newID;
						uint oldUint = item.ID;
						string name = item.Name;
						// Rewrites the entity ID part of the name, after the '-', with the new
						// ID.
						newItem.Name = name.Replace("-" + oldUint.ToString() + ")", "-" + newUint.ToString() + ")");
						newItem.Parameter1 = item.Parameter1;
						newItem.Parameter2 = item.Parameter2;
						list.Add(newItem);
					}
				}
			}
			// The rebuilt list replaces the old one in a single assignment after Backup.
			this.Backup();
			this.externalLinkageItemDict[externalID] = list;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>二つの図形がほぼ等しいかどうかを判定します。</summary>
		/// <param name="dbEntity">比較する図形</param>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			MachineNumberLinked entity;
			int index;
			bool hasValue1;
			string value1 = null;
			string value2 = null;

			entity = dbEntity as MachineNumberLinked;
			if (entity == null) return false;

			// Marks on different viewports do not match.
			if (this.ViewportName != entity.ViewportName) { GC.KeepAlive(this); return false; }

			value1 = "";
			// Directions are compared through their GetParameter text, parsed back to points and
			// tested with IsNear.
			hasValue1 = this.GetParameter("Vector", ref value1);
			value2 = "";
			if (hasValue1 != entity.GetParameter("Vector", ref value2)) { GC.KeepAlive(this); return false; }
			if (hasValue1) {
				Point v1 = Point.Parse(value1);
				Point v2 = Point.Parse(value2);
				if (!v1.IsNear(v2)) { GC.KeepAlive(this); return false; }
			}

			// Code, display count, FullID and mark type must agree; then only the sizes the
			// current type uses are compared with Calc.IsNearValue.
			if (this.PartsCode != entity.PartsCode) { GC.KeepAlive(this); return false; }
			if (this.CountLinkageItemWithExternal() != entity.CountLinkageItemWithExternal()) { GC.KeepAlive(this); return false; }
			if (this.PartsFullID != entity.PartsFullID) { GC.KeepAlive(this); return false; }
			if (this.MarkType != entity.MarkType) { GC.KeepAlive(this); return false; }
			if (this.MarkType == MarkTypes.Circle) {
				if (!Calc.IsNearValue(this.CircleDiameter, entity.CircleDiameter)) { GC.KeepAlive(this); return false; }
			} else if (this.MarkType == MarkTypes.Ellipse) {
				if (!Calc.IsNearValue(this.EllipseWidth, entity.EllipseWidth)) { GC.KeepAlive(this); return false; }
				if (!Calc.IsNearValue(this.EllipseHeight, entity.EllipseHeight)) { GC.KeepAlive(this); return false; }
			} else if (this.MarkType == MarkTypes.Capsule) {
				if (!Calc.IsNearValue(this.CapsuleWidth, entity.CapsuleWidth)) { GC.KeepAlive(this); return false; }
				if (!Calc.IsNearValue(this.CapsuleHeight, entity.CapsuleHeight)) { GC.KeepAlive(this); return false; }
			} else if (this.MarkType == MarkTypes.Cube) {
				if (!Calc.IsNearValue(this.CubeWidth, entity.CubeWidth)) { GC.KeepAlive(this); return false; }
				if (!Calc.IsNearValue(this.CubeHeight, entity.CubeHeight)) { GC.KeepAlive(this); return false; }
			} else if (this.MarkType == MarkTypes.Hexagonal) {
				if (!Calc.IsNearValue(this.HexagonalDiameter, entity.HexagonalDiameter)) { GC.KeepAlive(this); return false; }
			}
			if (this.RowCount != entity.RowCount) { GC.KeepAlive(this); return false; }
			// Delimiters are compared for the first RowCount indexes; indexes past the array read
			// 0 on both sides and so agree. The loop breaks at the first difference, leaving index
			// below RowCount.
			for (index = 0; index < this.RowCount; index++) {
				if (this[index] != entity[index]) { break; }
			}
			if (index != this.RowCount) return false;

			// Scale and text settings complete the test; the base point and pen attributes are not
			// compared.
			if (this.ScaleModePaper != entity.ScaleModePaper) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.StandardScale, entity.StandardScale)) { GC.KeepAlive(this); return false; }
			if (this.FontName != entity.FontName) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.FontSize, entity.FontSize)) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.AttachSize, entity.AttachSize)) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.FontRatio, entity.FontRatio)) { GC.KeepAlive(this); return false; }
			if (this.Bold != entity.Bold) { GC.KeepAlive(this); return false; }
			if (this.Italic != entity.Italic) { GC.KeepAlive(this); return false; }
			if (this.IsTextFit != entity.IsTextFit) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.CharVacancy, entity.CharVacancy)) { GC.KeepAlive(this); return false; }
			if (!Calc.IsNearValue(this.HorizontalMargin, entity.HorizontalMargin)) { GC.KeepAlive(this); return false; }
			if (this.Background != entity.Background) { GC.KeepAlive(this); return false; }
			return true;
		}

		#endregion
	}
}
