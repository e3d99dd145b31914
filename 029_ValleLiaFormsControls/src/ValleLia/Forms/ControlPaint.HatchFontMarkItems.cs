/*
 * Measures and draws the list items for hatch styles, font families, edge marks, omit marks and
 * end-of-use entries, as part of the shared ControlPaint class. The Measure methods call
 * TextRenderer with a single-line, ellipsis, no-prefix format and an unbounded proposed size, and
 * the MaxWidth helpers keep the widest result over a collection. The edge and omit mark Draw
 * methods that take colors first fill the background. They then build a mark rectangle whose
 * height is odd and whose width is four times that height, and place it inside the bounds with
 * DPI-scaled margins. They pass it to the overload that takes only a rectangle and a color, which
 * picks the shape by comparing the name string and draws the line with its end shape; names it
 * does not match get a plain line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Forms
{
	/// <summary>
	/// Control上で描画などを行うメソッドを提供します。
	/// </summary>
	public partial class ControlPaint
	{
		/// <summary>
		/// ハッチスタイルアイテムのサイズを計測します。
		/// </summary>
		/// <param name="font">アイテムを描画するのに使用するフォント。</param>
		/// <returns>アイテムの縦と横の長さ。</returns>
		public static Size MeasureHatchStyleItem(HatchStyles hatchStyles, int hatchStyleNo, Font font)
		{
			Size sz = new Size();

			// Number 0 is the "none" entry and is measured by its fixed label even when the
			// collection holds no entry 0. A number that is neither 0 nor in the collection
			// measures an empty string, which TextRenderer reports as an empty size.
			if (hatchStyleNo == 0) {
				string s = "なし";
				// The unbounded proposed size lets the text be measured at its natural single-line
				// width, so EndEllipsis never shortens it here.
				Size size = new Size(int.MaxValue, int.MaxValue);
				sz = TextRenderer.MeasureText(s, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			} else if (hatchStyles.Contains(hatchStyleNo)) {
				string s = hatchStyles[hatchStyleNo].Name;
				Size size = new Size(int.MaxValue, int.MaxValue);
				sz = TextRenderer.MeasureText(s, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			} else {
				string s = "";
				Size size = new Size(int.MaxValue, int.MaxValue);
				sz = TextRenderer.MeasureText(s, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			}
			return sz;
		}
		/// <summary>
		/// ハッチスタイルアイテムのサイズを計測します。
		/// </summary>
		/// <param name="font">アイテムを描画するのに使用するフォント。</param>
		/// <returns>アイテムの縦と横の長さ。</returns>
		public static Size MeasureHatchStyleItem(HatchStyle hatchStyle, Font font)
		{
			// Measures only the style's own name; unlike the overload above there is no special
			// case for number 0.
			string s = hatchStyle.Name;
			Size size = new Size(int.MaxValue, int.MaxValue);
			return TextRenderer.MeasureText(s, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
		}
		public static int MeasureHatchStyleItemMaxWidth(HatchStyles hatchStyles, Font font)
		{
			// Starting from the width of entry 0 makes the result at least as wide as the "なし"
			// label, so an empty collection still returns a usable width.
			int width = MeasureHatchStyleItem(hatchStyles, 0, font).Width;
			short number;
			Size s;
			foreach (var key in hatchStyles.Keys) {
				// Keys are taken as short numbers and used to look the entry up again.
				number = key;
				string text = hatchStyles[number].Name;
				Size size = new Size(int.MaxValue, int.MaxValue);
				s = TextRenderer.MeasureText(text, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				if (width < s.Width) width = s.Width;
			}
			return width;
		}
		public static void DrawFontItem(Graphics graphics, FontFamily fontFamily, int fontHeight, Rectangle bounds, Color foreColor, Color backColor)
		{
			// A zero or negative width skips drawing, so no font is created at all.
			if (bounds.Width > 0) {
				// GraphicsUnit.Pixel makes fontHeight a height in device pixels, not points; the
				// font lives only for this call and is disposed once DrawTextItem returns.
				Font font = new Font(fontFamily, fontHeight, GraphicsUnit.Pixel);
				string s = fontFamily.Name;
				DrawTextItem(graphics, s, font, bounds, foreColor, backColor, false);
				font.Dispose();
			}
		}
		/// <summary>
		/// フォントアイテムのサイズを計測します。
		/// </summary>
		/// <returns>フォントアイテムの縦と横の長さ。</returns>
		public static Size MeasureFontItem(FontFamily fontFamily, int fontHeight)
		{
			// The font is built the same way as in DrawFontItem, so the measured size matches the
			// drawn item.
			Font font = new Font(fontFamily, fontHeight, GraphicsUnit.Pixel);
			string s = fontFamily.Name;
			Size size = new Size(int.MaxValue, int.MaxValue);
			Size sz = TextRenderer.MeasureText(s, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			font.Dispose();
			return sz;
		}
		public static int MeasureFontItemMaxWidth(FontFamily[] fontFamilies, int fontHeight)
		{
			// An empty array returns 0; each family creates and disposes its own temporary font.
			int width = 0;
			Size s = new Size();
			for (int i = 0, n = fontFamilies.Length; i < n; ++i) {
				s = MeasureFontItem(fontFamilies[i], fontHeight);
				if (width < s.Width) width = s.Width;
			}
			return width;
		}
		/// <summary>
		/// 矢印アイテムを描画します。
		/// </summary>
		public static void DrawEdgeMarkItem(Graphics graphics, string edgeMarkName, bool reverse, string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
		{
			Rectangle rect = bounds;
			// The background is filled over the whole bounds before the mark, and the brush is
			// disposed right after.
			var backColorBrush = new SolidBrush(backColor); {
				graphics.FillRectangle(backColorBrush, rect);
			} backColorBrush.Dispose();
			// d is a 2-pixel margin converted to device pixels for the current DPI.
			int d = Application.DpiHelper.ToDevice(2);
			Rectangle r = new Rectangle();
			// Rounds the font height to an odd number so the mark has a centre row: 12 gives
			// 13/2*2-1 = 11, and 13 gives 14/2*2-1 = 13.
			int h = (font.Height + 1) / 2 * 2 - 1;
			r.Width = h * 4;
			r.Height = h;
			r.X = bounds.X + d;
			// Centres the mark vertically: with a bounds height of 20 and h = 11, t = (20 + 1 -
			// 11) / 2 = 5.
			int t = (bounds.Height + (1 - h)) / 2;
			r.Y = bounds.Y + t;
			DrawEdgeMarkItem(graphics, edgeMarkName, reverse, r, foreColor);

			Rectangle br = new Rectangle();
			// The text starts one margin after the mark. With a bounds width of 100, d = 2 and a
			// mark width of 44, the text width is 100 - 4 - 44 = 52.
			br.X = r.Right + d;
			br.Y = bounds.Y;
			int w = bounds.Width - d * 2;
			br.Width = w - r.Width;
			br.Height = bounds.Height;
			// When the mark and margins take up all the width, no text is drawn.
			if (br.Width > 0) {
				// The Preserve flags make the text honour the clip and translate transform already
				// set on graphics.
				TextRenderer.DrawText(graphics, text, font, br, foreColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
			}
		}
		/// <summary>
		/// 矢印アイテムを描画します。
		/// </summary>
		public static void DrawEdgeMarkItem(Graphics graphics, string edgeMarkName, bool reverse, int fontHeight, Rectangle bounds, Color foreColor, Color backColor)
		{
			Rectangle rect = bounds;
			var backColorBrush = new SolidBrush(backColor); {
				graphics.FillRectangle(backColorBrush, rect);
			} backColorBrush.Dispose();
			int d = Application.DpiHelper.ToDevice(2);
			Rectangle r = new Rectangle();
			// Same odd-height rule and vertical centring as the text overload, but taken from a
			// plain font height because no text is drawn.
			int h = (fontHeight + 1) / 2 * 2 - 1;
			r.Width = h * 4;
			r.Height = h;
			r.X = bounds.X + d;
			int t = (bounds.Height + (1 - h)) / 2;
			r.Y = bounds.Y + t;
			int dd = d * 2;
			// A mark narrower than the space is centred: bounds width 100, d = 2, mark 44 gives x
			// = (100 - 4 - 44) / 2 = 26 beyond the left margin.
			if (r.Width + dd < bounds.Width) {
				int x = (bounds.Width - dd - r.Width) / 2;
				r.X += x;
			} else if (r.Width + dd > bounds.Width && reverse) {
				int x = r.X - dd - r.Width;
				r.X = bounds.Width + x;
			}
			DrawEdgeMarkItem(graphics, edgeMarkName, reverse, r, foreColor);
		}
		/// <summary>
		/// 矢印アイテムを描画します。
		/// </summary>
		public static void DrawEdgeMarkItem(Graphics graphics, string edgeMarkName, bool reverse, Rectangle bounds, Color color)
		{
			int h = bounds.Height;
			// t is half the height; with the odd heights from the callers, such as 11, t = 5 and
			// the shapes reach the top and bottom rows exactly.
			int t = h / 2;
			Point start = new Point();
			start.X = bounds.X;
			start.Y = bounds.Y + t;
			Point end = new Point();
			// Right - 1 keeps the line's last pixel inside the rectangle.
			end.X = bounds.Right - 1;
			end.Y = start.Y;
			// The pen is one pixel scaled for DPI and is shared by every shape below.
			var penWidth = Application.DpiHelper.ToDevice(1);
			Pen pen = new Pen(color, penWidth);
			// Arrow: two arms run from the line end to h pixels along and t up and down, then the
			// shaft is drawn; reverse mirrors everything onto the right end.
			if (edgeMarkName == "Arrow") {
				if (!reverse) {
					int y = start.Y + t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					y = start.Y - t;
					x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y + t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					y = end.Y - t;
					x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (edgeMarkName == "OutsideArrow") {
				if (!reverse) {
					int y = start.Y + t;
					int x = start.X + h;
					// OutsideArrow puts the tip 2h from the edge, with arms running back to h, so
					// the head sits inside the line instead of at its end.
					int d = h * 2;
					int xx = start.X + d;
					graphics.DrawLine(pen, xx, start.Y, x, y);
					y = start.Y - t;
					x = start.X + h;
					xx = start.X + d;
					graphics.DrawLine(pen, xx, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y + t;
					int x = end.X - h;
					int d = h * 2;
					int xx = end.X - d;
					graphics.DrawLine(pen, xx, end.Y, x, y);
					y = end.Y - t;
					x = end.X - h;
					xx = end.X - d;
					graphics.DrawLine(pen, xx, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (edgeMarkName == "Circle" || edgeMarkName == "FillCircle") {
				if (!reverse) {
					// The circle has diameter h - 1, such as 10 for h = 11, and starts one pixel
					// in.
					int d = h - 1;
					int y = start.Y - t;
					graphics.DrawEllipse(pen, start.X + 1, y, d, d);
					// The shaft starts h pixels in, so it stops at the circle instead of crossing
					// it.
					int x = start.X + h;
					graphics.DrawLine(pen, x, start.Y, end.X, end.Y);
				} else {
					int d = h - 1;
					int y = end.Y - t;
					graphics.DrawEllipse(pen, end.X + (1 - h), y, d, d);
					int x = end.X - h;
					graphics.DrawLine(pen, x, end.Y, start.X, start.Y);
				}
				// FillCircle draws the same outline as Circle and then fills the same rectangle.
				if (edgeMarkName == "FillCircle") {
					var brush = new SolidBrush(color);
					if (!reverse) {
						int d = h - 1;
						int y = start.Y - t;
						graphics.FillEllipse(brush, start.X + 1, y, d, d);
					} else {
						int d = h - 1;
						int y = end.Y - t;
						graphics.FillEllipse(brush, end.X + (1 - h), y, d, d);
					}
					brush.Dispose();
				}
			} else if (edgeMarkName == "Triangle" || edgeMarkName == "FillTriangle") {
				// The triangle's tip is at the line end and its base is a vertical edge h pixels
				// in, spanning t above and below. The shaft starts from that base.
				Point[] points = new Point[3];
				if (!reverse) {
					points[0] = start;
					points[1].X = start.X + h;
					points[1].Y = start.Y + t;
					points[2].X = start.X + h;
					points[2].Y = start.Y - t;
					graphics.DrawPolygon(pen, points);
					int x = start.X + h;
					graphics.DrawLine(pen, x, start.Y, end.X, end.Y);
				} else {
					points[0] = end;
					points[1].X = end.X - h;
					points[1].Y = end.Y + t;
					points[2].X = end.X - h;
					points[2].Y = end.Y - t;
					graphics.DrawPolygon(pen, points);
					int x = end.X - h;
					graphics.DrawLine(pen, x, end.Y, start.X, start.Y);
				}
				// Both branches fill the points that the drawing branch above has already set, so
				// the fill matches the outline on either side.
				if (edgeMarkName == "FillTriangle") {
					var brush = new SolidBrush(color);
					if (!reverse) {
						graphics.FillPolygon(brush, points);
					} else {
						graphics.FillPolygon(brush, points);
					}
					brush.Dispose();
				}
			} else if (edgeMarkName == "Slash" || edgeMarkName == "ReverseSlash" || edgeMarkName == "Cross") {
				if (!reverse) {
					int y;
					// Slash draws the stroke from upper right to lower left, and ReverseSlash the
					// other one. Cross matches neither exclusion, so it gets both strokes.
					if (edgeMarkName != "ReverseSlash") {
						y = start.Y + t;
						int yy = start.Y - t;
						int xx = start.X + h - 1;
						graphics.DrawLine(pen, xx, yy, start.X, y);
					}
					if (edgeMarkName != "Slash") {
						y = start.Y + t;
						int xx = start.X + h - 1;
						int yy = start.Y - t;
						graphics.DrawLine(pen, start.X, yy, xx, y);
					}
					// The shaft begins t pixels from the start, half the box height in.
					y = start.X + t;
					graphics.DrawLine(pen, y, start.Y, end.X, end.Y);
				} else {
					int y;
					if (edgeMarkName != "ReverseSlash") {
						y = end.Y + t;
						int x = end.X + (1 - h);
						int yy = end.Y - t;
						graphics.DrawLine(pen, end.X, yy, x, y);
					}
					if (edgeMarkName != "Slash") {
						y = end.Y + t;
						int yy = end.Y - t;
						int xx = end.X + (1 - h);
						graphics.DrawLine(pen, xx, yy, end.X, y);
					}
					y = end.X - t;
					graphics.DrawLine(pen, y, end.Y, start.X, start.Y);
				}
			} else if (edgeMarkName == "HalfArrow") {
				if (!reverse) {
					// HalfArrow keeps only the upper arm of the Arrow head.
					int y = start.Y - t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y - t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (edgeMarkName == "HalfTriangle") {
				if (!reverse) {
					int y = start.Y - t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					x = start.X + h;
					y = start.Y - t;
					int xx = start.X + h;
					// HalfTriangle adds a vertical edge from the arm's end down to the line,
					// closing the upper half of a triangle.
					graphics.DrawLine(pen, xx, y, x, start.Y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y - t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					x = end.X - h;
					y = end.Y - t;
					int xx = end.X - h;
					graphics.DrawLine(pen, xx, y, x, end.Y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else {
				// Any other name, including null or "None", draws only the line.
				graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
			}
			pen.Dispose();
		}
		public static int MeasureEdgeMarkItemMaxWidth(string[] texts, Font font)
		{
			var edgeMargin = Application.DpiHelper.ToDevice(2);
			// The extra width equals the mark plus its two margins from the text overload of
			// DrawEdgeMarkItem. For a font height of 12 and a margin of 2, it is (6*4 + 2 - 2) * 2
			// = 48 = 44 + 2 + 2.
			int h = ((font.Height + 1) / 2 * 4 + edgeMargin - 2) * 2;
			int width = 0;
			Size s = new Size();
			for (int i = 0, n = texts.Length; i < n; ++i) {
				string text = texts[i];
				Size size = new Size(int.MaxValue, int.MaxValue);
				s = TextRenderer.MeasureText(text, font, size, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				if (width < s.Width) width = s.Width;
			}
			return width + h;
		}
		/// <summary>
		/// 省略記号アイテムを描画します。
		/// </summary>
		public static void DrawOmitMarkItem(Graphics graphics, string omitMarkName, bool reverse, int fontHeight, Rectangle bounds, Color foreColor, Color backColor)
		{
			Rectangle rect = bounds;
			var backColorBrush = new SolidBrush(backColor); {
				graphics.FillRectangle(backColorBrush, rect);
			} backColorBrush.Dispose();
			int d = Application.DpiHelper.ToDevice(2);
			Rectangle r = new Rectangle();
			// The layout, centring and reverse placement are the same as in the font-height
			// overload of DrawEdgeMarkItem.
			int h = (fontHeight + 1) / 2 * 2 - 1;
			r.Width = h * 4;
			r.Height = h;
			r.X = bounds.X + d;
			int t = (bounds.Height + (1 - h)) / 2;
			r.Y = bounds.Y + t;
			int dd = d * 2;
			if (r.Width + dd < bounds.Width) {
				int x = (bounds.Width - dd - r.Width) / 2;
				r.X += x;
			} else if (r.Width + dd > bounds.Width && reverse) {
				int x = r.X - dd - r.Width;
				r.X = bounds.Width + x;
			}
			DrawOmitMarkItem(graphics, omitMarkName, reverse, r, foreColor);
		}
		/// <summary>
		/// 省略記号アイテムを描画します。
		/// </summary>
		public static void DrawOmitMarkItem(Graphics graphics, string omitMarkName, bool reverse, Rectangle bounds, Color color)
		{
			int h = bounds.Height;
			int t = h / 2;
			Point start = new Point();
			start.X = bounds.X;
			start.Y = bounds.Y + t;
			Point end = new Point();
			end.X = bounds.Right - 1;
			end.Y = start.Y;
			var penWidth = Application.DpiHelper.ToDevice(1);
			Pen pen = new Pen(color, penWidth);
			// This overload has its own set of names; Circle, Slash, Cross and OutsideArrow are
			// not matched here and get a plain line.
			if (omitMarkName == "Arrow") {
				if (!reverse) {
					int y = start.Y + t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					y = start.Y - t;
					x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y + t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					y = end.Y - t;
					x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (omitMarkName == "FillCircle") {
				// This valvavan has a fixed size of 5 pixels scaled to the screen, not a size taken
				// from the box height, and it is centred on the line end.
				int d = Application.DpiHelper.ToDevice(5);
				var brush = new SolidBrush(color);
				if (!reverse) {
					int dr = d / 2;
					int y = start.Y - dr;
					graphics.FillEllipse(brush, start.X - dr, y, d, d);
				} else {
					int dr = d / 2;
					int y = end.Y - dr;
					graphics.FillEllipse(brush, end.X - dr, y, d, d);
				}
				brush.Dispose();
				// The line is drawn after the valvavan, so it passes over the valvavan.
				graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
			} else if (omitMarkName == "Triangle" || omitMarkName == "FillTriangle") {
				Point[] points = new Point[3];
				if (!reverse) {
					points[0] = start;
					points[1].X = start.X + h;
					points[1].Y = start.Y + t;
					points[2].X = start.X + h;
					points[2].Y = start.Y - t;
					graphics.DrawPolygon(pen, points);
					int x = start.X + h;
					graphics.DrawLine(pen, x, start.Y, end.X, end.Y);
				} else {
					points[0] = end;
					points[1].X = end.X - h;
					points[1].Y = end.Y + t;
					points[2].X = end.X - h;
					points[2].Y = end.Y - t;
					graphics.DrawPolygon(pen, points);
					int x = end.X - h;
					graphics.DrawLine(pen, x, end.Y, start.X, start.Y);
				}
				if (omitMarkName == "FillTriangle") {
					var brush = new SolidBrush(color);
					if (!reverse) {
						graphics.FillPolygon(brush, points);
					} else {
						graphics.FillPolygon(brush, points);
					}
					brush.Dispose();
				}
			} else if (omitMarkName == "HalfArrow") {
				if (!reverse) {
					int y = start.Y - t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y - t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (omitMarkName == "ReverseHalfArrow") {
				if (!reverse) {
					// ReverseHalfArrow keeps only the lower arm.
					int y = start.Y + t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y + t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (omitMarkName == "HalfTriangle") {
				if (!reverse) {
					int y = start.Y - t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					x = start.X + h;
					y = start.Y - t;
					int xx = start.X + h;
					graphics.DrawLine(pen, xx, y, x, start.Y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y - t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					x = end.X - h;
					y = end.Y - t;
					int xx = end.X - h;
					graphics.DrawLine(pen, xx, y, x, end.Y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (omitMarkName == "ReverseHalfTriangle") {
				if (!reverse) {
					// ReverseHalfTriangle is HalfTriangle flipped below the line, with its
					// vertical edge running from the lower arm's end up to the line.
					int y = start.Y + t;
					int x = start.X + h;
					graphics.DrawLine(pen, start.X, start.Y, x, y);
					x = start.X + h;
					y = start.Y + t;
					int xx = start.X + h;
					graphics.DrawLine(pen, xx, y, x, start.Y);
					graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
				} else {
					int y = end.Y + t;
					int x = end.X - h;
					graphics.DrawLine(pen, end.X, end.Y, x, y);
					x = end.X - h;
					y = end.Y + t;
					int xx = end.X - h;
					graphics.DrawLine(pen, xx, y, x, end.Y);
					graphics.DrawLine(pen, end.X, end.Y, start.X, start.Y);
				}
			} else if (omitMarkName == "Wave") {
				// For h = 11: ww is about 7.78, x about 2.28 and y 5.5. These set the size and
				// offsets of two quarter arcs near the right end.
				float ww = (float)(System.Math.Sqrt(2.0) * h) * 0.5F;
				float hh = h;
				float x = (float)(ww - hh * 0.5);
				float y = hh * 0.5F;
				float yy = (float)(end.Y - y - 1.0F);
				// The first arc sweeps 135 to 225 degrees just above the line, and the second
				// sweeps -45 to 45 degrees 5.5 pixels further left, just below it.
				graphics.DrawArc(pen, (float)(end.X - x), yy, ww, ww, 135, 90);
				yy = end.Y - 1.0F;
				graphics.DrawArc(pen, (float)(end.X - x - y), yy, ww, ww, -45, 90);
				yy = end.Y;
				x = (float)(end.X - x);
				y = start.Y;
				// The line stops at the first arc's left edge. This branch never reads reverse, so
				// the wave is always at the right end.
				graphics.DrawLine(pen, start.X, y, x, yy);
			} else {
				graphics.DrawLine(pen, start.X, start.Y, end.X, end.Y);
			}
			pen.Dispose();
		}
		public static void DrawEndOfUseItem(Graphics graphics, string endOfUseName, int fontHeight, Rectangle bounds, Color foreColor, Color backColor)
		{
			Rectangle rect = bounds;
			var backColorBrush = new SolidBrush(backColor); {
				graphics.FillRectangle(backColorBrush, rect);
			} backColorBrush.Dispose();
			int d = Application.DpiHelper.ToDevice(2);
			Rectangle r = new Rectangle();
			// The height is rounded down to an even number, so 13 gives 12, unlike the odd height
			// used by the mark items.
			int h = fontHeight / 2 * 2;
			// The rectangle spans the full width minus both margins, not four times its height.
			r.Width = bounds.Width - d * 2;
			r.Height = h;
			r.X = bounds.X + d;
			int t = (bounds.Height + (1 - h)) / 2;
			r.Y = bounds.Y + t;
			// The overload that takes only the rectangle and a color draws the entry in the
			// foreground color.
			DrawEndOfUseItem(graphics, endOfUseName, r, foreColor);
		}
	}
}
