/*
 * Holds a drawing markup made of text with an optional leader line ending in an arrowhead, plus an
 * optional underline, box, cloud or capsule around the text. Its position is two points:
 * startPoint is the far end of the leader and endPoint is the text anchor, and the two are equal
 * when there is no leader. Draw lays the text out around endPoint by textPosition, a code from 0
 * to 8, and stores the resulting box in textRange. The hit tests, tracker handles, drag commands
 * and the TextPosition setter all read that box, so they work from whatever Draw or Copy last put
 * there. Copy, Equals and Read/Write each walk the stored fields, so a field added to the class
 * needs adding to each of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using ValleLia.Tools;

namespace ValleLia.Shading
{
	// マークアップの矢印付きテキストデータです。
	[Serializable]
	public class MarkupTextItem : MarkupItem
	{
		// テキストの枠です。
		[NonSerialized]
		private RectangleF textRange = new RectangleF();
		// テキストの開始点です。
		private PointF startPoint = new PointF();
		// テキストの終了点です。
		private PointF endPoint;
		// テキストです。
		private string text;
		// フォント名です。
		private string fontName;
		// フォントサイズです。
		private float size;
		// 横方向の拡大率です。
		private float ratio;
		// ボールドします。
		private bool bold;
		// イタリックします。
		private bool italic;
		// 位置揃えです。
		private int alignment;
		// テキスト位置です。
		private int textPosition;
		// マークアップを塗りつぶします。
		private bool fill;
		// 線種です。
		private DecorationType decoration = DecorationType.None;
		// 矢じりです。
		private ArrowType arrow = ArrowType.None;
		// 矢印線の長さです。
		private float arrowLength = 3;
		// 矢印線の幅です。
		private float arrowWidth = 2;
		// 矢印円の径です。
		private float arrowDiameter = 1.5f;

		//--------------------------------------------
		// マークアップ項目の名前を取得します。
		public override string ItemName {
			get {
				string result;

				// Equal points mean the leader line was removed or never added. Draw, DrawTrackers
				// and FindTracker use the same test to skip the leader.
				if (this.startPoint == this.endPoint)
					result = "Text";
				else
					result = "LineText";

				GC.KeepAlive(this);
				return result;
			}
		}

		// メニューに ModifyS/ModifyE があるのでメニューの操作で回転しないようにします。
		public override bool Rotatable => false;

		// テキスト開始点、または注釈の図面座標です。
		public PointF StartPoint {
			get => this.startPoint;
			set => this.startPoint = value;
		}

		// テキスト終了点、または矢印の図面座標です。
		public PointF EndPoint {
			get => this.endPoint;
			set => this.endPoint = value;
		}

		// 注釈線の終了点を返します。
		public PointF LeaderPoint {
			get {
				PointF result = this.endPoint;

				// For a capsule, the rounded ends stick out half the text height beyond the text
				// box, so the leader stops on the outer arc instead of at the anchor. Example:
				// endPoint.X 50, textRange height 8 and position 3 (anchor at the left middle)
				// give 46, and position 5 gives 54. Modify applies the inverse shift when the end
				// handle is dragged.
				if (this.decoration == DecorationType.Capsule) {
					switch (this.textPosition) {
						case 3:
							result.X = (float)(result.X - this.textRange.Height * 0.5);
							break;
						case 5:
							result.X = (float)(result.X + this.textRange.Height * 0.5);
							break;
					}
				}

				GC.KeepAlive(this);
				return result;
			}
		}

		// 文字列です。
		public string Text {
			get => this.text;
			set => this.text = value;
		}

		// フォント名です。
		public string FontName {
			get => this.fontName;
			set => this.fontName = value;
		}

		// フォントサイズ(mm)です。
		public float Size {
			get => this.size;
			set {
				// Out-of-range values are clamped, not rejected: 0.05 becomes 0.1 and 250 becomes
				// 100. SetParameter repeats the same limits.
				if (value < 0.1f)
					value = 0.1f;
				else if (value > 100)
					value = 100;

				this.size = value;
			}
		}

		// 横方向の拡大率(%)です。
		public float Ratio {
			get => this.ratio;
			set {
				// The value is a percent of the natural width, so 100 leaves the text unscaled and
				// 150 stretches it by half. Draw and DrawString treat a stored 0 as unscaled.
				// Since this setter raises such a value to 1, a 0 can only come from the field
				// default or from Read.
				if (value < 1)
					value = 1;
				else if (value > 1000)
					value = 1000;

				this.ratio = value;
			}
		}

		// フォントのボールド指定です。
		public bool Bold {
			get => this.bold;
			set => this.bold = value;
		}

		// フォントのイタリック指定です。
		public bool Italic {
			get => this.italic;
			set => this.italic = value;
		}

		// カーソル位置と文字列の位置関係です。
		public int Alignment {
			get => this.alignment;
			set => this.alignment = value;
		}

		// 注釈線の開始点と文字列の位置関係です。
		public int TextPosition {
			get => this.textPosition;
			set {
				// Besides storing the code, the setter moves endPoint onto the matching point of
				// the last drawn text box, so the text stays in place while its anchor changes.
				// The codes form a three by three grid. Value mod 3 picks the left, centre or
				// right edge. Value div 3 picks the row: 0 to 2 use Y plus height, 3 to 5 the
				// middle, and 6 to 8 Y. Any value outside 0 to 8 lands on the left edge and on Y.
				this.textPosition = value;

				PointF point = new PointF();

				switch (value) {
					case 1:
					case 4:
					case 7:
						point.X = (float)(this.textRange.X + this.textRange.Width * 0.5);
						break;
					case 2:
					case 5:
					case 8:
						point.X = this.textRange.Width + this.textRange.X;
						break;
					default:
						point.X = this.textRange.X;
						break;
				}

				switch (this.textPosition) {
					case 3:
					case 4:
					case 5:
						point.Y = (float)(this.textRange.Y + this.textRange.Height * 0.5);
						break;
					case 0:
					case 1:
					case 2:
						point.Y = this.textRange.Height + this.textRange.Y;
						break;
					default:
						point.Y = this.textRange.Y;
						break;
				}

				// Example: textRange (10, 20, 40, 8) with value 5 gives X 10 + 40 = 50 and Y 20 +
				// 4 = 24, so endPoint becomes (50, 24).
				this.endPoint = point;
			}
		}

		// マークアップを塗りつぶしします。
		public bool Fill {
			get => this.fill;
			set => this.fill = value;
		}

		// リストボックスで選択する線種のインデックスです。
		public int DecorationIndex {
			get {
				int result = 0;

				// Each index equals the numeric value of the DecorationType member, and None maps
				// to 0.
				switch (this.decoration) {
					case DecorationType.Underline:
						result = 1;
						break;
					case DecorationType.Box:
						result = 2;
						break;
					case DecorationType.Capsule:
						result = 4;
						break;
					case DecorationType.Cloud:
						result = 3;
						break;
				}

				return result;
			}
			set {
				// Any value other than 1 to 4, negatives included, resets the decoration to None.
				if (value == 1) {
					this.decoration = DecorationType.Underline;
				}
				else if (value == 2) {
					this.decoration = DecorationType.Box;
				}
				else if (value == 3) {
					this.decoration = DecorationType.Cloud;
				}
				else if (value == 4) {
					this.decoration = DecorationType.Capsule;
				}
				else {
					this.decoration = DecorationType.None;
				}
			}
		}

		// コンボボックスで選択する矢じりの番号です。
		public int ArrowIndex {
			get {
				int result = 0;

				// Index 0 is None, and 1 to 4 map to Arrow, Circle, HalfArrow and HalfTriangle.
				// The setter below turns any other number into None.
				switch (this.arrow) {
					case ArrowType.Arrow:
						result = 1;
						break;
					case ArrowType.Circle:
						result = 2;
						break;
					case ArrowType.HalfArrow:
						result = 3;
						break;
					case ArrowType.HalfTriangle:
						result = 4;
						break;
				}

				return result;
			}
			set {
				switch (value) {
					case 1:
						this.arrow = ArrowType.Arrow;
						break;
					case 2:
						this.arrow = ArrowType.Circle;
						break;
					case 3:
						this.arrow = ArrowType.HalfArrow;
						break;
					case 4:
						this.arrow = ArrowType.HalfTriangle;
						break;
					default:
						this.arrow = ArrowType.None;
						break;
				}
			}
		}

		// 矢印線の長さです。
		public float ArrowLength {
			get => this.arrowLength;
			set {
				// All three arrow sizes share this 0.01 to 100 clamp, and SetParameter and the
				// AddLine command in Modify repeat it.
				if (value < 0.01f)
					value = 0.01f;
				else if (value > 100)
					value = 100;

				this.arrowLength = value;
			}
		}

		// 矢印線の幅です。
		public float ArrowWidth {
			get => this.arrowWidth;
			set {
				if (value < 0.01f)
					value = 0.01f;
				else if (value > 100)
					value = 100;

				this.arrowWidth = value;
			}
		}

		// 矢印円の径です。
		public float ArrowDiameter {
			get => this.arrowDiameter;
			set {
				if (value < 0.01f)
					value = 0.01f;
				else if (value > 100)
					value = 100;

				this.arrowDiameter = value;
			}
		}

		//--------------------------------------------
		// 自分を複製します。
		public override MarkupItem Clone()
		{
			MarkupTextItem result = new MarkupTextItem();

			// Starts from a default instance and lets Copy fill every field, the base part
			// included.
			result.Copy(this);
			return result;
		}

		// 指定されたマークアップ項目の内容を複写します。
		public override void Copy(MarkupItem sourceItem)
		{
			base.Copy(sourceItem);

			// When the source is another kind of markup, only the base part is copied and the text
			// fields keep their current values.
			if (sourceItem is MarkupTextItem source) {
				this.startPoint = source.startPoint;
				this.endPoint = source.endPoint;
				this.text = source.text;
				this.fontName = source.fontName;
				this.size = source.size;
				this.ratio = source.ratio;
				this.bold = source.bold;
				this.italic = source.italic;
				this.alignment = source.alignment;
				this.textPosition = source.textPosition;
				this.fill = source.fill;
				this.decoration = source.decoration;
				this.arrow = source.arrow;
				this.arrowLength = source.arrowLength;
				this.arrowWidth = source.arrowWidth;
				this.arrowDiameter = source.arrowDiameter;
				// textRange is copied even though it is not serialized, so a clone can be
				// hit-tested and dragged before it is first drawn.
				this.textRange = source.textRange;
			}
		}

		// 指定されたマークアップ項目と内容が等しいかどうか返します。
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(MarkupItem sourceItem)
		{
			if (base.Equals(sourceItem) == false)
				return false;

			// textRange is left out of the comparison because Draw recomputes it, so two items
			// with equal settings compare equal even if only one has been drawn.
			if (sourceItem is MarkupTextItem source) {
				if (this.startPoint != source.startPoint)
					return false;
				if (this.endPoint != source.endPoint)
					return false;

				if (this.text != source.text)
					return false;
				if (this.fontName != source.fontName)
					return false;
				if (this.size != source.size)
					return false;
				if (this.ratio != source.ratio)
					return false;
				if (this.bold != source.bold)
					return false;
				if (this.italic != source.italic)
					return false;
				if (this.alignment != source.alignment)
					return false;
				if (this.textPosition != source.textPosition)
					return false;
				if (this.fill != source.fill)
					return false;
				if (this.decoration != source.decoration)
					return false;

				if (this.arrow != source.arrow)
					return false;
				if (this.arrowLength != source.arrowLength)
					return false;
				if (this.arrowWidth != source.arrowWidth)
					return false;
				if (this.arrowDiameter != source.arrowDiameter)
					return false;

				return true;
			}

			// A source of another markup kind does not compare equal, even when the base part
			// matches.
			return false;
		}

		// マークアップ項目のパラメータを取得します。
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class answers take precedence, so a name known to both returns the
			// base value.
			if (base.GetParameter(name, ref value))
				return true;

			bool result = false;

			if (name == "Text") {
				value = this.text;
				result = true;
			}
			else if (name == "FontName") {
				value = this.fontName;
				result = true;
			}
			else if (name == "Size") {
				// The number uses the current culture's format, so a size of 1.5 may come out as
				// 1,5 under a culture with a decimal comma.
				value = this.size.ToString();
				result = true;
			}
			else if (name == "Ratio") {
				value = this.ratio.ToString();
				result = true;
			}
			else if (name == "Bold") {
				value = this.bold.ToString();
				result = true;
			}
			else if (name == "Italic") {
				value = this.italic.ToString();
				result = true;
			}
			else if (name == "Fill") {
				value = this.fill.ToString();
				result = true;
			}
			else if (name == "Alignment") {
				value = this.alignment.ToString();
				result = true;
			}
			else if (name == "TextPosition") {
				value = this.textPosition.ToString();
				result = true;
			}
			else if (name == "DecorationIndex") {
				// The decoration and arrow are reported as the same indices the properties use,
				// not as enum names. The start and end points are not exposed through this method.
				int n = this.DecorationIndex;
				value = n.ToString();
				result = true;
			}
			else if (name == "ArrowIndex") {
				int n = this.ArrowIndex;
				value = n.ToString();
				result = true;
			}
			else if (name == "ArrowLength") {
				value = this.arrowLength.ToString();
				result = true;
			}
			else if (name == "ArrowWidth") {
				value = this.arrowWidth.ToString();
				result = true;
			}
			else if (name == "ArrowDiameter") {
				value = this.arrowDiameter.ToString();
				result = true;
			}

			GC.KeepAlive(this);
			return result;
		}

		// マークアップ項目のパラメータを設定します。
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			// A name the base class accepts is handled there alone and does not reach the checks
			// below.
			if (base.SetParameter(name, value))
				return true;

			bool result = false;

			if (name == "Text") {
				this.text = value;
				result = true;
			}
			else if (name == "FontName") {
				this.fontName = value;
				result = true;
			}
			else if (name == "Size") {
				// Applies the same 0.1 to 100 clamp as the Size property, by hand, because the
				// field is assigned directly.
				float n = ValleLia.Math.StringConvert.ToSingle(value);
				if (n < 0.1f)
					n = 0.1f;
				else if (n > 100)
					n = 100;
				this.size = n;
				result = true;
			}
			else if (name == "Ratio") {
				float n = ValleLia.Math.StringConvert.ToSingle(value);
				if (n < 1)
					n = 1;
				else if (n > 1000)
					n = 1000;
				this.ratio = n;
				result = true;
			}
			else if (name == "Bold") {
				this.bold = ValleLia.Math.StringConvert.ToBoolean(value);
				result = true;
			}
			else if (name == "Italic") {
				this.italic = ValleLia.Math.StringConvert.ToBoolean(value);
				result = true;
			}
			else if (name == "Fill") {
				this.fill = ValleLia.Math.StringConvert.ToBoolean(value);
				result = true;
			}
			else if (name == "Alignment") {
				// The alignment goes straight to the field and does not move endPoint. Draw and
				// DrawString use it to place the text left, centre or right of the anchor.
				this.alignment = ValleLia.Math.StringConvert.ToInt32(value);
				result = true;
			}
			else if (name == "TextPosition") {
				// Unlike Alignment, this goes through the property, so endPoint also moves onto
				// the matching point of textRange.
				this.TextPosition = ValleLia.Math.StringConvert.ToInt32(value);
				result = true;
			}
			else if (name == "DecorationIndex") {
				this.DecorationIndex = ValleLia.Math.StringConvert.ToInt32(value);
				result = true;
			}
			else if (name == "ArrowIndex") {
				this.ArrowIndex = ValleLia.Math.StringConvert.ToInt32(value);
				result = true;
			}
			else if (name == "ArrowLength") {
				float n = ValleLia.Math.StringConvert.ToSingle(value);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowLength = n;
				result = true;
			}
			else if (name == "ArrowWidth") {
				float n = ValleLia.Math.StringConvert.ToSingle(value);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowWidth = n;
				result = true;
			}
			else if (name == "ArrowDiameter") {
				float n = ValleLia.Math.StringConvert.ToSingle(value);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowDiameter = n;
				result = true;
			}

			GC.KeepAlive(this);
			return result;
		}

		// 移動します。
		public override void Move(SizeF vector)
		{
			PointF point;

			// マークアップ項目を移動します。
			point = this.startPoint + vector;
			this.startPoint = point;

			// Both points shift by the same vector, so the leader keeps its length and direction.
			// textRange is not shifted and catches up at the next Draw.
			point = this.endPoint + vector;
			this.endPoint = point;

			GC.KeepAlive(this);
		}

		// メニューに使われている ModifyS/ModifyE が他の図形データと一致しないので回転は行わないようにします。

		// 回転します。
		public override void Rotate(MarkupRotateInfo info)
		{
		}

		// 変形します。
		public override void Modify(MarkupModifyInfo info)
		{
			// Dragging the move handle, which sits at the centre of the text box: the offset from
			// that centre to the cursor is applied to both points, so the text centre follows the
			// cursor. Example: centre (10, 10) and cursor (15, 12) give an offset of (5, 2).
			if (info.Command == "Move") {
				PointF center = GetCenterPoint(this.textRange);
				float h = (float)(info.Point.Y - center.Y);
				SizeF size = new SizeF(
					(float)(info.Point.X - center.X),
					h);

				// With Hold, movement is kept to the larger axis, so (5, 2) becomes (5, 0). On a
				// tie such as (3, -3), the horizontal part wins.
				if (info.Hold) {
					double w = System.Math.Abs(size.Width);
					if (w >= System.Math.Abs(size.Height))
						size.Height = 0;
					else
						size.Width = 0;
				}

				// マークアップ項目を移動します。
				PointF point = this.startPoint + size;
				this.startPoint = point;

				point = this.endPoint + size;
				this.endPoint = point;
			}
			else if (info.Command == "ModifyS") {
				// マークアップ項目を変形します。
				if (info.Free) {
					// A free drag places the leader start exactly at the cursor.
					this.startPoint = info.Point;
				}
				else {
					// The constrained case gives ProjectPoint the current start, the leader point
					// and the cursor, and takes its result as the new start.
					PointF p1 = this.LeaderPoint;
					PointF p2 = ProjectPoint(this.startPoint, p1, info.Point);
					this.startPoint = p2;
				}
			}
			else if (info.Command == "ModifyE") {
				// マークアップ項目を変形します。
				if (info.Free) {
					// The end handle sits at LeaderPoint, so the cursor is stored first and then
					// corrected for the capsule below.
					this.endPoint = info.Point;
				}
				else {
					PointF p1 = this.LeaderPoint;
					PointF point = ProjectPoint(this.startPoint, p1, info.Point);
					this.endPoint = point;
				}

				// Undoes LeaderPoint's capsule shift, so LeaderPoint afterwards returns the
				// dragged point. Example: cursor X 46, height 8 and position 3 store endPoint.X
				// 50, and LeaderPoint gives 46 back.
				if (this.decoration == DecorationType.Capsule) {
					// 注釈線の終了点を調整して注釈先をカプセルの外周に合せます。
					switch (this.textPosition) {
						case 3:
							this.endPoint.X = (float)(this.endPoint.X + this.textRange.Height * 0.5);
							break;
						case 5:
							this.endPoint.X = (float)(this.endPoint.X - this.textRange.Height * 0.5);
							break;
					}
				}
			}
			else if (info.Command == "AddLine") {
				// テキストを修正した場合に直前の作図計算からリンクして注釈線が作成されたときの工程です。
				this.startPoint = info.Point;
				// Through the setter, code 0 moves endPoint to the box's X and its Y plus height,
				// the anchor Draw uses for code 0, so the new leader runs from the clicked point
				// to that corner.
				this.TextPosition = 0;

				string key;

				key = "ShadingMarkup.TextArrow";
				// Arrow settings come from the application parameters, with 1, 3, 2 and 1.5 passed
				// as defaults. These match the field defaults except for the arrowhead, whose
				// field default is None.
				this.ArrowIndex = Application.Parameters.GetInt32(key, 1);

				key = "ShadingMarkup.TextArrowLength";
				// Stored values are clamped like the property setters, so a stored 0 becomes 0.01.
				float n = Application.Parameters.GetSingle(key, 3);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowLength = n;

				key = "ShadingMarkup.TextArrowWidth";
				n = Application.Parameters.GetSingle(key, 2);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowWidth = n;

				key = "ShadingMarkup.TextArrowDiameter";
				n = Application.Parameters.GetSingle(key, 1.5f);
				if (n < 0.01f)
					n = 0.01f;
				else if (n > 100)
					n = 100;
				this.arrowDiameter = n;
			}
			else if (info.Command == "DeleteLine") {
				// 注釈線を削除します。
				this.startPoint = this.endPoint;
			}
		}

		// 図面上に描画します。
		public override void Draw(MarkupGraphics markupGraphics)
		{
			// Empty text draws nothing and leaves textRange as it was; CheckParameters rejects the
			// same case.
			if (string.IsNullOrEmpty(this.text)) {
				GC.KeepAlive(this);
				return;
			}

			Point point1 = PointFromMarkup(
				this.startPoint,
				markupGraphics.Size);

			Point point2 = PointFromMarkup(
				this.endPoint,
				markupGraphics.Size);

			Point point = point2;

			// The font size is turned into a whole number for drawing. When that number is 0,
			// drawing stops and textRange again stays as it was.
			int size = ValueFromPaper(
				this.size,
				markupGraphics.Size);

			if (size == 0) {
				GC.KeepAlive(this);
				return;
			}

			// Bold replaces Regular and Italic is OR-ed in, so with both flags set the style is
			// Bold | Italic.
			FontStyle style = FontStyle.Regular;
			if (this.bold)
				style = FontStyle.Bold;
			if (this.italic)
				style |= FontStyle.Italic;

			Font font = new Font(
				this.fontName,
				size,
				style,
				GraphicsUnit.World);

			SizeF stringSize = markupGraphics.Graphics.MeasureString(
				this.text,
				font);

			// MeasureString does not know about the horizontal scale applied in DrawString, so the
			// width is scaled here by hand: 40 wide at 150 % gives 60.
			if (this.ratio != 0)
				stringSize.Width = (float)(this.ratio / 100.0 * stringSize.Width);

			Rectangle rect = new Rectangle();
			// Adding 0.5 before the cast rounds positive sizes to the nearest whole unit, so 59.6
			// becomes 60.
			rect.Width = (int)(stringSize.Width + 0.5);
			rect.Height = (int)(stringSize.Height + 0.5);
			rect.Location = point2;

			// These are the rows of the grid. Codes 0 to 2 put the anchor on the box's bottom
			// edge, 3 to 5 on its middle, and 6 to 8 leave it on the top edge.
			switch (this.textPosition) {
				case 0:
				case 1:
				case 2:
					rect.Y -= rect.Height;
					break;
				case 3:
				case 4:
				case 5:
					rect.Y -= rect.Height / 2;
					break;
			}

			// These are the columns. Codes 2, 5 and 8 put the anchor on the right edge, 1, 4 and 7
			// on the centre, and the rest on the left. Example: anchor (100, 200), a box 60 by 20
			// and code 5 give the box (40, 190, 60, 20).
			switch (this.textPosition) {
				case 2:
				case 5:
				case 8:
					rect.X -= rect.Width;
					break;
				case 1:
				case 4:
				case 7:
					rect.X -= rect.Width / 2;
					break;
			}

			// The text is drawn from the box's bottom edge, at the left, centre or right according
			// to alignment, which matches the StringFormat built in DrawString. For the box above
			// with alignment 1, the point is (70, 210).
			point = rect.Location;
			point.Y = rect.Height + point.Y;
			switch (this.alignment) {
				case 1:
					point.X = point.X + rect.Width / 2;
					break;
				case 2:
					point.X = rect.Width + point.X;
					break;
			}

			// Only the leader end moves out to the capsule arc; the box was already laid out from
			// the unshifted anchor. With code 3 and a box 20 high, the leader ends 10 units left
			// of the anchor.
			if (this.decoration == DecorationType.Capsule) {
				// 注釈線の終了点を調整して注釈先をカプセルの外周に合せます。

				switch (this.textPosition) {
					case 3:
						point2.X = point2.X - rect.Height / 2;
						break;
					case 5:
						point2.X = point2.X + rect.Height / 2;
						break;
				}
			}

			// A non-zero BackColor adds a back pass that is drawn first, so the front pass covers
			// it. In this pass the text is stamped four times, one unit off in each direction. The
			// fill is painted only in this pass, so with BackColor 0 a filled markup shows no
			// fill.
			if (this.BackColor != 0) {
				if (this.startPoint != this.endPoint) {
					this.DrawArrowLine(
						markupGraphics,
						point1,
						point2,
						true);
				}

				this.DrawDecoration(markupGraphics, rect, true);

				this.DrawString(
					markupGraphics,
					font,
					point.X,
					point.Y,
					true);
			}

			// The front pass repeats the leader, the decoration and the text with back false, in
			// the same order.
			if (this.startPoint != this.endPoint) {
				this.DrawArrowLine(
					markupGraphics,
					point1,
					point2,
					false);
			}

			this.DrawDecoration(markupGraphics, rect, false);

			this.DrawString(
				markupGraphics,
				font,
				point.X,
				point.Y,
				false);

			// textRange is stored in markup coordinates only after drawing, so everything that
			// reads it works from the layout of the last Draw.
			this.textRange = RectangleToMarkup(
				rect,
				markupGraphics.Size);

			if (font != null)
				font.Dispose();

			GC.KeepAlive(this);
		}

		// マークアップ項目の制御ハンドルを描画します。
		public override void DrawTrackers(MarkupGraphics markupGraphics)
		{
			// The move handle sits at the centre of the last drawn text box, the same point
			// Modify's Move command measures its offset from.
			Point point = PointFromMarkup(
				GetCenterPoint(this.textRange),
				markupGraphics.Size);

			DrawMoveTracker(
				markupGraphics.Graphics,
				point);

			// The end handle is drawn at LeaderPoint rather than endPoint, so with a capsule it
			// appears on the arc where the leader stops.
			if (this.startPoint != this.endPoint) {
				// 注釈線のハンドルを描画します。

				point = PointFromMarkup(
					this.startPoint,
					markupGraphics.Size);

				DrawModifyTracker(
					markupGraphics.Graphics,
					point);

				// テキスト先のハンドルを描画します。

				point = PointFromMarkup(
					this.LeaderPoint,
					markupGraphics.Size);

				DrawModifyTracker(
					markupGraphics.Graphics,
					point);
			}

			GC.KeepAlive(this);
		}

		// 指定された図面上の位置に移動・変形の制御ハンドルがあれば図形要素の操作種類を返します。
		public override string FindTracker(
			Point p,
			Size size,
			[MarshalAs(UnmanagedType.U1)] bool largeRange)
		{
			Rectangle tracker = new Rectangle();

			// Handles are tested in a fixed order: leader end, then leader start, then the move
			// handle, and the first hit wins. When handles overlap, as on a very short leader, the
			// end handle takes the click.
			if (this.startPoint != this.endPoint) {
				Point point = PointFromMarkup(
					this.LeaderPoint,
					size);

				tracker = GetTrackerRectangle(
					point,
					largeRange);

				if (tracker.Contains(p)) {
					GC.KeepAlive(this);
					return "ModifyE";
				}

				point = PointFromMarkup(
					this.startPoint,
					size);

				tracker = GetTrackerRectangle(
					point,
					largeRange);

				if (tracker.Contains(p)) {
					GC.KeepAlive(this);
					return "ModifyS";
				}
			}

			Point point1 = PointFromMarkup(
				GetCenterPoint(this.textRange),
				size);

			tracker = GetTrackerRectangle(
				point1,
				largeRange);

			if (tracker.Contains(p)) {
				GC.KeepAlive(this);
				return "Move";
			}

			// null tells the caller that the point hits no handle of this item.
			return null;
		}

		// パラメータに不足がないかどうか調べます。
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters()
		{
			// Null or empty text is the only reason this reports the item as incomplete; the font
			// and sizes are not checked.
			if (string.IsNullOrEmpty(this.text)) {
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		// 指定された領域内にあるかどうか調べます。
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Intersects(RectangleF range)
		{
			PointF leaderPoint = this.LeaderPoint;

			// The leader segment, from the start to LeaderPoint, is tested against the range
			// passed through ExpandRange, while the text box below is tested against the range
			// itself.
			if (ValleLia.Math.Calc.Intersects(
				ExpandRange(range),
				this.startPoint,
				leaderPoint)) {
				GC.KeepAlive(this);
				return true;
			}

			// textRange is the box from the last Draw or Copy and is not recomputed here.
			if (range.IntersectsWith(this.textRange)) {
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		// テキストの配置場所を設定します。
		public void UpdateTextPosition()
		{
			// Writes the field without going through the TextPosition setter, so endPoint stays
			// where it is and only the layout around it changes at the next Draw.
			this.textPosition = this.GetPosition();
		}

		// ディクショナリから読み込みます。
		public override void Read(DictionaryReader reader, string key)
		{
			// Keys are the given prefix plus the field name, matching Write. Values are assigned
			// as read, without the clamps of the property setters, and textRange is neither stored
			// nor changed here.
			base.Read(reader, key);

			ValleLia.Math.PointF point0 = new ValleLia.Math.PointF();

			reader.ReadPointF(key + "StartPoint", ref point0);
			PointF point1 = point0;
			this.startPoint = point1;

			ValleLia.Math.PointF point2 = new ValleLia.Math.PointF();
			reader.ReadPointF(key + "EndPoint", ref point2);
			PointF point3 = point2;
			this.endPoint = point3;

			reader.ReadString(key + "Text", ref this.text);
			reader.ReadString(key + "FontName", ref this.fontName);

			{
				// Single-precision fields are stored as double and narrowed back with a cast.
				double a = 0;
				reader.ReadDouble(key + "Size", ref a);
				this.size = (float)a;
			}

			{
				double a = 0;
				reader.ReadDouble(key + "Ratio", ref a);
				this.ratio = (float)a;
			}

			reader.ReadBoolean(key + "Bold", ref this.bold);
			reader.ReadBoolean(key + "Italic", ref this.italic);
			reader.ReadInt32(key + "Alignment", ref this.alignment);
			// The position is read into the field, not through the property, so endPoint keeps the
			// value read above.
			reader.ReadInt32(key + "TextPosition", ref this.textPosition);
			reader.ReadBoolean(key + "Fill", ref this.fill);
			reader.ReadEnum(key + "Decoration", ref this.decoration);
			reader.ReadEnum(key + "Arrow", ref this.arrow);

			{
				double a = 0;
				reader.ReadDouble(key + "ArrowLength", ref a);
				this.arrowLength = (float)a;
			}

			{
				double a = 0;
				reader.ReadDouble(key + "ArrowWidth", ref a);
				this.arrowWidth = (float)a;
			}

			{
				double a = 0;
				reader.ReadDouble(key + "ArrowDiameter", ref a);
				this.arrowDiameter = (float)a;
			}
		}

		// ディクショナリに書き込みます。
		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes the same keys that Read expects under the same prefix; the base part goes
			// first, just as Read reads it first.
			base.Write(writer, key);

			// The drawing PointF is converted to ValleLia.Math.PointF for storage, and Read
			// converts it back.
			ValleLia.Math.PointF point =
				(ValleLia.Math.PointF)this.startPoint;
			writer.WritePointF(key + "StartPoint", point);

			point = (ValleLia.Math.PointF)this.endPoint;
			writer.WritePointF(key + "EndPoint", point);

			string text = this.text;
			writer.WriteString(key + "Text", text);

			string name = this.fontName;
			writer.WriteString(key + "FontName", name);

			double size = this.size;
			writer.WriteDouble(key + "Size", size);

			double ratio = this.ratio;
			writer.WriteDouble(key + "Ratio", ratio);

			bool bold = this.bold;
			writer.WriteBoolean(key + "Bold", bold);

			bool italic = this.italic;
			writer.WriteBoolean(key + "Italic", italic);

			int alignment = this.alignment;
			writer.WriteInt32(key + "Alignment", alignment);

			int position = this.textPosition;
			writer.WriteInt32(key + "TextPosition", position);

			bool fill = this.fill;
			writer.WriteBoolean(key + "Fill", fill);

			DecorationType decoration = this.decoration;
			writer.WriteEnum(key + "Decoration", decoration);

			ArrowType arrow = this.arrow;
			writer.WriteEnum(key + "Arrow", arrow);

			double arrowLength = this.arrowLength;
			writer.WriteDouble(key + "ArrowLength", arrowLength);

			double arrowWidth = this.arrowWidth;
			writer.WriteDouble(key + "ArrowWidth", arrowWidth);

			double arrowDiameter = this.arrowDiameter;
			writer.WriteDouble(key + "ArrowDiameter", arrowDiameter);
		}

		//--------------------------------------------
		// 文字列の配置位置を返します。
		private int GetPosition()
		{
			int result;
			// Picks a grid code from the direction of the leader; IsNearValue flags each axis on
			// which the two ends line up.
			bool x = ValleLia.Math.Calc.IsNearValue(this.startPoint.X, this.endPoint.X);
			bool y = ValleLia.Math.Calc.IsNearValue(this.startPoint.Y, this.endPoint.Y);

			// With the ends lined up on both axes (no leader), the alignment itself is the code.
			// For 0, 1 and 2, that is the bottom-row code with the same left, centre or right
			// anchor.
			if (x && y) {
				result = this.alignment;
			}
			else {
				// Without a decoration, a vertical leader gives 7 when the start has the smaller
				// Y, otherwise 1. Any other leader gives 5 or 3 from the X order alone, even when
				// it is diagonal.
				switch (this.decoration) {
					case DecorationType.None:
						if (x) {
							if (this.startPoint.Y < this.endPoint.Y) {
								result = 7;
							}
							else {
								result = 1;
							}
						}
						else if (this.startPoint.X > this.endPoint.X) {
							result = 5;
						}
						else {
							result = 3;
						}
						break;
					// With an underline the anchor stays on the bottom edge. The code is 2 when
					// the start lies to the right of the end, otherwise 0, and vertical leaders
					// also give 0.
					case DecorationType.Underline:
						if (x) {
							result = 0;
						}
						else if (this.startPoint.X > this.endPoint.X) {
							result = 2;
						}
						else {
							result = 0;
						}
						break;
					// Box, cloud and capsule use the full grid: vertical and horizontal leaders
					// pick an edge centre, and any other direction picks a corner.
					default:
						if (x) {
							if (this.startPoint.Y < this.endPoint.Y) {
								result = 7;
							}
							else {
								result = 1;
							}
						}
						else if (y) {
							if (this.startPoint.X > this.endPoint.X) {
								result = 5;
							}
							else {
								result = 3;
							}
						}
						else {
							// Example: start (0, 0) and end (10, 10) give a smaller start Y and a
							// smaller start X, so the code is 6, the box's X and Y corner in
							// Draw's layout.
							if (this.startPoint.Y < this.endPoint.Y) {
								if (this.startPoint.X > this.endPoint.X) {
									result = 8;
								}
								else {
									result = 6;
								}
							}
							else {
								if (this.startPoint.X > this.endPoint.X) {
									result = 2;
								}
								else {
									result = 0;
								}
							}
						}
						break;
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		// 図面上に文字列を描画します。
		private void DrawString(
			MarkupGraphics markupGraphics,
			Font font,
			float x,
			float y,
			[MarshalAs(UnmanagedType.U1)] bool back)
		{
			// The transform is cloned first and restored after each DrawString call, so
			// translations and scales do not build up between calls or affect later drawing.
			Matrix graphicsMatrix = markupGraphics.Graphics.Transform.Clone();

			StringFormat format = new StringFormat();
			// Far line alignment puts the bottom of the text at y, which is why Draw passes the
			// box's bottom edge.
			format.LineAlignment = StringAlignment.Far;

			switch (this.alignment) {
				case 1:
					format.Alignment = StringAlignment.Center;
					break;
				case 2:
					format.Alignment = StringAlignment.Far;
					break;
				default:
					format.Alignment = StringAlignment.Near;
					break;
			}

			SolidBrush brush = this.CreateBrush(
				markupGraphics,
				back);

			// The back pass draws the text four times, one unit right, down, left and up, so it
			// shows around the front text that Draw adds afterwards.
			if (back) {
				markupGraphics.Graphics.TranslateTransform(x + 1, y);
				// Scaling after the translation stretches the text about the anchor, so the anchor
				// stays fixed while the width changes.
				if (this.ratio != 0)
					markupGraphics.Graphics.ScaleTransform(this.ratio / 100, 1);
				markupGraphics.Graphics.DrawString(
					this.text,
					font,
					brush,
					0,
					0,
					format);
				markupGraphics.Graphics.Transform = graphicsMatrix;

				markupGraphics.Graphics.TranslateTransform(x, y + 1);
				if (this.ratio != 0)
					markupGraphics.Graphics.ScaleTransform(this.ratio / 100, 1);
				markupGraphics.Graphics.DrawString(
					this.text,
					font,
					brush,
					0,
					0,
					format);
				markupGraphics.Graphics.Transform = graphicsMatrix;

				markupGraphics.Graphics.TranslateTransform(x - 1, y);
				if (this.ratio != 0)
					markupGraphics.Graphics.ScaleTransform(this.ratio / 100, 1);
				markupGraphics.Graphics.DrawString(
					this.text,
					font,
					brush,
					0,
					0,
					format);
				markupGraphics.Graphics.Transform = graphicsMatrix;

				markupGraphics.Graphics.TranslateTransform(x, y - 1);
				if (this.ratio != 0)
					markupGraphics.Graphics.ScaleTransform(this.ratio / 100, 1);
				markupGraphics.Graphics.DrawString(
					this.text,
					font,
					brush,
					0,
					0,
					format);
			}
			else {
				markupGraphics.Graphics.TranslateTransform(x, y);
				if (this.ratio != 0)
					markupGraphics.Graphics.ScaleTransform(this.ratio / 100, 1);
				markupGraphics.Graphics.DrawString(
					this.text,
					font,
					brush,
					0,
					0,
					format);
			}

			if (brush != null)
				brush.Dispose();

			// Restores the transform after the last of the four back draws or after the single
			// front draw.
			markupGraphics.Graphics.Transform = graphicsMatrix;
			GC.KeepAlive(this);
		}

		// 図面上に線種を描画します。
		private void DrawDecoration(
			MarkupGraphics markupGraphics,
			Rectangle rect,
			[MarshalAs(UnmanagedType.U1)] bool back)
		{
			switch (this.decoration) {
				case DecorationType.Underline:
					{
						// Each decoration is outlined with the pen for the current pass. It is
						// filled afterwards only in the back pass and only when fill is set.
						Pen pen = this.CreatePen(
							markupGraphics,
							back);

						if (back) {
							// The back underline runs one unit past each end, so it shows around
							// the front underline in the same way the text copies do.
							int x1 = rect.Left - 1;
							int x2 = rect.Right + 1;

							markupGraphics.Graphics.DrawLine(
								pen,
								x1,
								rect.Bottom,
								x2,
								rect.Bottom);
						}
						else {
							markupGraphics.Graphics.DrawLine(
								pen,
								rect.Left,
								rect.Bottom,
								rect.Right,
								rect.Bottom);
						}

						if (pen != null)
							pen.Dispose();

						// The fill goes on after the back outline but before the front pass, so
						// the front line and text still land on top of it.
						if (this.fill && back) {
							SolidBrush brush = this.CreateBrush(
								markupGraphics,
								back);

							markupGraphics.Graphics.FillRectangle(brush, rect);

							if (brush != null)
								brush.Dispose();
						}
					}
					break;
				case DecorationType.Box:
					{
						Pen pen = this.CreatePen(
							markupGraphics,
							back);

						markupGraphics.Graphics.DrawRectangle(pen, rect);

						if (pen != null)
							pen.Dispose();

						if (this.fill && back) {
							SolidBrush brush = this.CreateBrush(
								markupGraphics,
								back);

							markupGraphics.Graphics.FillRectangle(brush, rect);

							if (brush != null)
								brush.Dispose();
						}
					}
					break;
				case DecorationType.Cloud:
					{
						// The cloud bumps use the font's converted size as their radius, and a
						// result of 0 skips the cloud.
						int radius = ValueFromPaper(
							this.size,
							markupGraphics.Size);

						if (radius == 0) {
							GC.KeepAlive(this);
							return;
						}

						List<PointF> points = MarkupCloudItem.GetBeziersPoints(
							rect,
							radius);

						Pen pen = this.CreatePen(
							markupGraphics,
							back);

						// Points are read as a chain of cubic Béziers that share end points: 7
						// points give curves 0 to 3 and 3 to 6, and i stops at 8. Fewer than 4
						// points draw nothing.
						if (0 < points.Count - 3) {
							for (
								int i = 2; i < points.Count - 1; i += 3) {
								PointF p4 = points[i + 1];
								PointF p3 = points[i];
								PointF p2 = points[i - 1];
								PointF p1 = points[i - 2];
								markupGraphics.Graphics.DrawBezier(
									pen,
									p1,
									p2,
									p3,
									p4);
							}
						}

						if (pen != null)
							pen.Dispose();

						if (this.fill && back) {
							// The fill path adds the same curves and closes the figure, so
							// FillPath gets a closed outline.
							GraphicsPath path = new GraphicsPath();
							path.StartFigure();
							if (0 < points.Count - 3) {
								for (
									int i = 2; i < points.Count - 1; i += 3) {
									PointF p4 = points[i + 1];
									PointF p3 = points[i];
									PointF p2 = points[i - 1];
									PointF p1 = points[i - 2];
									path.AddBezier(
										p1,
										p2,
										p3,
										p4);
								}
							}

							path.CloseFigure();

							SolidBrush brush = this.CreateBrush(
								markupGraphics,
								back);

							markupGraphics.Graphics.FillPath(brush, path);

							if (path != null)
								path.Dispose();

							if (brush != null)
								brush.Dispose();
						}
					}
					break;
				case DecorationType.Capsule:
					{
						// Two squares as tall as the text are centred on its left and right edges
						// to carry the rounded ends. Example: box (40, 190, 60, 20) gives squares
						// at X 30 and 90, so the capsule spans 30 to 110.
						Rectangle rect1 = rect;
						Rectangle rect2 = rect;
						rect1.X = rect.Left - rect.Height / 2;
						rect1.Width = rect.Height;
						rect2.X = rect.Right - rect.Height / 2;
						rect2.Width = rect.Height;

						GraphicsPath path = new GraphicsPath();
						path.StartFigure();
						// GDI+ angles run clockwise from the x-axis. The left arc starts at 90 and
						// sweeps 180 degrees from bottom over left to top, the right arc starts at
						// 270 and sweeps from top over right to bottom, and the top and bottom
						// lines join them.
						path.AddArc(rect1, 90, 180);
						path.AddLine(
							rect.Left,
							rect.Top,
							rect.Right,
							rect.Top);
						path.AddArc(rect2, 270, 180);
						path.AddLine(
							rect.Right,
							rect.Bottom,
							rect.Left,
							rect.Bottom);
						path.CloseFigure();

						Pen pen = this.CreatePen(
							markupGraphics,
							back);

						markupGraphics.Graphics.DrawPath(pen, path);

						if (pen != null)
							pen.Dispose();

						if (this.fill && back) {
							SolidBrush brush = this.CreateBrush(
								markupGraphics,
								back);

							markupGraphics.Graphics.FillPath(brush, path);

							if (brush != null)
								brush.Dispose();
						}

						if (path != null)
							path.Dispose();
					}
					break;
				default:
					// Without a decoration, the text box is filled in the back pass only when fill
					// is set.
					if (this.fill && back) {
						SolidBrush brush = this.CreateBrush(
							markupGraphics,
							back);

						markupGraphics.Graphics.FillRectangle(brush, rect);

						if (brush != null)
							brush.Dispose();
					}
					break;
			}

			GC.KeepAlive(this);
		}

		// 図面上に矢印線を描画します。
		private void DrawArrowLine(
			MarkupGraphics markupGraphics,
			Point s,
			Point e,
			[MarshalAs(UnmanagedType.U1)] bool back)
		{
			Pen pen = this.CreatePen(
				markupGraphics,
				back);

			// Both ends of the leader get round caps instead of square ones.
			pen.StartCap = LineCap.Round;
			pen.EndCap = LineCap.Round;

			markupGraphics.Graphics.DrawLine(pen, s, e);

			if (pen != null)
				pen.Dispose();

			// The arrowhead gets the same pass flag as the line, so it is treated the same way in
			// the back and front passes.
			this.DrawArrow(
				markupGraphics,
				s,
				e,
				this.arrow,
				this.arrowLength,
				this.arrowWidth,
				this.arrowDiameter,
				back);
		}

		// 文字列を囲む線種です。
		public enum DecorationType
		{
			/// <summary>
			/// These numeric values are the indices that DecorationIndex reports and accepts.
			/// </summary>
			None = 0,
			Underline = 1,
			Box = 2,
			Cloud = 3,
			Capsule = 4,
		}
	}
}
