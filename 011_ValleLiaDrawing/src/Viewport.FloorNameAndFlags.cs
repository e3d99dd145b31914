/*
 * Draws viewport overlays onto a drawing surface: floor-height marker lines with their names, an
 * X/Y/Z axis triad, and lines cut to the clip bounds. It also tests button rectangles against the
 * viewport range and trims them against each other. DrawFloorName reads the document's floor
 * height settings and places each label for a view rotation of 0, 180, -90 or 90 degrees,
 * restoring the saved Graphics transform after each label. DrawAxis maps the origin and unit axes
 * through toPaperMatrix and draws them between BeginGdi and EndGdi. The two enums give sequential
 * codes for hot buttons and shading-position states, with some names aliasing others.
 */
using System;
using ValleLia.Math;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;
using System.Collections.Generic;
using System.Linq;
using Point = ValleLia.Math.Point;
using Matrix = System.Drawing.Drawing2D.Matrix;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	public partial class Viewport: IDrawingSurface
	{
		public class ExternalBackup
		{
			public uint ViewportID;
			public uint LayoutID;
			public ViewportClip Clip;
		}

		private class hollowEdgeTypeInfo
		{
			public List<Int32Collection> IntersectWithEdgeList;
			public List<Int32Collection> ExceptWithEdgeList;
			public Int32Collection StandaloneIndexs;
		}

		#region protected function
		/// <summary>
		/// Draws one "▼name" label with a short underline per visible floor height setting, at that
		/// height times Scale, along the left edge of the draw area. The placement is rotated to
		/// match the view, and the label is skipped entirely when floor height lines are turned
		/// off.
		/// </summary>
		protected void DrawFloorName(DrawingResource drawingResource, Document document)
		{
			if (CanDrawFloorHeightLine == false)
				return;

			// When capturing, the whole DrawRange is used; on screen, the resource bounds are
			// taken to paper coordinates, shifted back by the viewport Offset and cut to
			// DrawRange, so labels sit at the visible edge.
			RectangleF drawArea = new RectangleF();
			if(drawingResource.Capture)
			{
				drawArea = DrawRange;
			}
			else
			{
				drawArea = drawingResource.RectangleToPaperF(drawingResource.Bounds);
				drawArea.Offset(-(float)Offset.X, -(float)Offset.Y);
				drawArea.Intersect(DrawRange);
			}

			// Example: TriangleToViewEdge 12 at Scale 4 gives a font size of 3; a capture with
			// CaptureScale 2 then makes it 6.
			float size = (float)(TriangleToViewEdge / drawingResource.Scale);
			if(drawingResource.Capture)
			{
				size = (float)(drawingResource.CaptureScale * size);
			}
			// The Font constructor throws for a size of zero or less, so the method returns before
			// creating any drawing objects.
			if(size <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			Font font = new Font("Arial", size, FontStyle.Regular);
			// Pen width is the inverse of the scale, e.g. Scale 4 gives 0.25.
			Pen linePen = new Pen(Application.SystemColors.FloorHeightLine, (float)(1 / drawingResource.Scale));
			SolidBrush textBrush = new SolidBrush(Application.SystemColors.FloorHeightLineText);
			SolidBrush textBackBrush = new SolidBrush(Application.SystemColors.FloorHeightLineTextBack);
			StringFormat format = new StringFormat();
			// Far line alignment puts the text's bottom at the given y, so the text sits on top of
			// the underline.
			format.LineAlignment = StringAlignment.Far;

			SizeF textSize = new SizeF();
			// Only these four rotation values draw anything; for any other value the method just
			// disposes the objects it made.
			if(view.Rotate == 0)
			{
				foreach(FloorHeightSetting.FloorData setting in document.FloorHeightSetting)
				{
					if(IsVisibleFloorLine(setting))
					{
						// GDI+ y grows downward, so a height is drawn at negative y. Example:
						// Height 3 at Scale 100 puts the line at y -300 and the background box top
						// at -300 minus the text height.
						float valvavanH = (float)(setting.Height * Scale);
						string text = "▼" + setting.Name;
						textSize = drawingResource.Graphics.MeasureString(text, font);
						float top = (float)(-(textSize.Height + valvavanH));
						drawingResource.Graphics.FillRectangle(textBackBrush, (float)drawArea.X, top, textSize.Width, textSize.Height);
						float bottom = -valvavanH;
						float right = (float)(drawArea.X + textSize.Width);
						drawingResource.Graphics.DrawLine(linePen, drawArea.X, bottom, right, bottom);
						drawingResource.Graphics.DrawString(text, font, textBrush, (float)drawArea.X, bottom, format);
					}
				}
			}
			else if(view.Rotate == 180)
			{
				Matrix matrix = new Matrix();
				// The clone keeps the incoming transform so each label can be drawn in its own
				// rotated frame and then undone.
				Matrix org = drawingResource.Graphics.Transform.Clone();
				foreach(FloorHeightSetting.FloorData setting in document.FloorHeightSetting)
				{
					if(IsVisibleFloorLine(setting))
					{
						float valvavanH = -(float)(setting.Height * Scale);
						string text = "▼" + setting.Name;
						textSize = drawingResource.Graphics.MeasureString(text, font);
						matrix.Reset();
						// The label origin is the right edge of the draw area at the floor's
						// height; rotating by 180 turns the text so it reads upright in the
						// rotated view.
						matrix.Translate((float)drawArea.Width + (float)drawArea.X, -valvavanH);
						matrix.Rotate(180);
						drawingResource.Graphics.MultiplyTransform(matrix);
						drawingResource.Graphics.FillRectangle(textBackBrush, 0, -textSize.Height, textSize.Width, textSize.Height);
						drawingResource.Graphics.DrawLine(linePen, 0, 0, textSize.Width, 0);
						drawingResource.Graphics.DrawString(text, font, textBrush, 0, 0, format);
						// Restoring after every label stops MultiplyTransform from compounding
						// each label's translate and rotate onto the next.
						drawingResource.Graphics.Transform = org;
					}
				}
				drawingResource.Graphics.Transform = org;
			}
			else if (view.Rotate == -90)
			{
				Matrix matrix = new Matrix();
				Matrix org = drawingResource.Graphics.Transform.Clone();
				foreach (FloorHeightSetting.FloorData setting in document.FloorHeightSetting)
				{
					if (IsVisibleFloorLine(setting))
					{
						float valvavanH = (float)(setting.Height * Scale);
						string text = "▼" + setting.Name;
						textSize = drawingResource.Graphics.MeasureString(text, font);
						matrix.Reset();
						// For this rotation the floor height runs along x, and the label is
						// anchored at the draw area's bottom edge.
						matrix.Translate(valvavanH, (float)-(drawArea.Height + drawArea.Y));
						matrix.Rotate(90);
						drawingResource.Graphics.MultiplyTransform(matrix);
						drawingResource.Graphics.FillRectangle(textBackBrush, 0, -textSize.Height, textSize.Width, textSize.Height);
						drawingResource.Graphics.DrawLine(linePen, 0, 0, textSize.Width, 0);
						drawingResource.Graphics.DrawString(text, font, textBrush, 0, 0, format);
						drawingResource.Graphics.Transform = org;
					}
				}
				drawingResource.Graphics.Transform = org;
			}
			else if (view.Rotate == 90)
			{
				Matrix matrix = new Matrix();
				Matrix org = drawingResource.Graphics.Transform.Clone();
				foreach (FloorHeightSetting.FloorData setting in document.FloorHeightSetting)
				{
					if (IsVisibleFloorLine(setting))
					{
						float valvavanH = -(float)(setting.Height * Scale);
						string text = "▼" + setting.Name;
						textSize = drawingResource.Graphics.MeasureString(text, font);
						matrix.Reset();
						// For this rotation the height is negated on x, and the label is anchored
						// at the draw area's top edge.
						matrix.Translate(valvavanH, -drawArea.Y);
						matrix.Rotate(-90);
						drawingResource.Graphics.MultiplyTransform(matrix);
						drawingResource.Graphics.FillRectangle(textBackBrush, 0, -textSize.Height, textSize.Width, textSize.Height);
						drawingResource.Graphics.DrawLine(linePen, 0, 0, textSize.Width, 0);
						drawingResource.Graphics.DrawString(text, font, textBrush, 0, 0, format);
						drawingResource.Graphics.Transform = org;
					}
				}
				drawingResource.Graphics.Transform = org;
			}

			linePen?.Dispose();
			textBackBrush?.Dispose();
			textBrush?.Dispose();
			font?.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Maps the world origin and the X, Y and Z unit vectors to paper coordinates and draws a
		/// labelled, coloured arrow for each from the origin, with an arrow size of
		/// TriangleToViewEdge.
		/// </summary>
		protected void DrawAxis(DrawingResource drawingResource)
		{
			Point origin = Point.Empty;
			origin *= toPaperMatrix;
			GC.KeepAlive(this);
			// Only the origin is multiplied by Scale; the three direction vectors are used as they
			// come out of toPaperMatrix.
			origin *= Scale;

			Point xVector = Point.XVector;
			xVector *= toPaperMatrix;
			GC.KeepAlive(this);

			Point yVector = Point.YVector;
			yVector *= toPaperMatrix;
			GC.KeepAlive(this);

			Point zVector = Point.ZVector;
			zVector *= toPaperMatrix;
			GC.KeepAlive(this);

			// Y is negated to turn the paper's upward y into GDI's downward y.
			PointF original = new PointF((float)origin.X, (float)-origin.Y);
			PointF x = new PointF((float)xVector.X, (float)-xVector.Y);
			PointF y = new PointF((float)yVector.X, (float)-yVector.Y);
			PointF z = new PointF((float)zVector.X, (float)-zVector.Y);

			drawingResource.BeginGdi();

			Color xColor = Application.SystemColors.AxisX;
			drawingResource.GdiGraphics.DrawArrow(original, x, (float)TriangleToViewEdge, xColor, 'X');

			Color yColor = Application.SystemColors.AxisY;
			drawingResource.GdiGraphics.DrawArrow(original, y, (float)TriangleToViewEdge, yColor, 'Y');

			Color zColor = Application.SystemColors.AxisZ;
			drawingResource.GdiGraphics.DrawArrow(original, z, (float)TriangleToViewEdge, zColor, 'Z');

			drawingResource.EndGdi();

			GC.KeepAlive(this);
		}


		/// <summary>
		/// Returns true only when rect lies wholly inside the viewport Range in window coordinates.
		/// </summary>
		protected bool ContainsRangeByWindow(DrawingPanel drawingPanel, Rectangle rect)
		{
			bool result;

			Rectangle client = drawingPanel.ClientRectangle;
			Rectangle range = drawingPanel.RectangleToWindow(Range);
			// Outside capture mode, the range is first cut to the panel's client area, so parts of
			// the range outside the client area do not count.
			if (! drawingPanel.CaptureMode)
				range.Intersect(client);

			result = range.Contains(rect);

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// Same clipping as ContainsRangeByWindow, but any overlap with rect returns true.
		/// </summary>
		protected bool IntersectsRangeByWindow(DrawingPanel drawingPanel, Rectangle rect)
		{
			bool result;

			Rectangle client = drawingPanel.ClientRectangle;
			Rectangle range = drawingPanel.RectangleToWindow(Range);
			if (!drawingPanel.CaptureMode)
				range.Intersect(client);

			result = range.IntersectsWith(rect);

			GC.KeepAlive(this);

			return result;
		}


		/// <summary>
		/// The order matters. The pin is dropped first, then the title is trimmed, and the back
		/// button is tested last against the trimmed title and the possibly emptied pin.
		/// </summary>
		protected void AdjustOverlapRects(ref Rectangle titleBounds, ref Rectangle menuButtonBounds, ref Rectangle pinBounds, ref Rectangle backBounds)
		{
			// タイトルとピンは重ならない
			if (titleBounds.IntersectsWith(pinBounds) || menuButtonBounds.IntersectsWith(pinBounds))
				pinBounds = Rectangle.Empty;

			// タイトルとメニューボタンの調整
			if (titleBounds.IntersectsWith(menuButtonBounds))
			{
				// メニューボタンがタイトルを完全に包含している場合はタイトル非表示
				if (menuButtonBounds.Contains(titleBounds))
				{
					titleBounds = Rectangle.Empty;
				}
				// メニューボタンがタイトルを完全に包含していない場合はタイトルの幅を狭める
				else
				{
					// Example: title Left 10, menu X 50 and Width 20 (Right 70). Width is 70 - 10
					// = 60, and the title width becomes 60 - 20 = 40, so the title ends at 50,
					// where the menu starts.
					int width = menuButtonBounds.Right - titleBounds.Left;
					titleBounds.Width = width - menuButtonBounds.Width;
				}
			}

			// 戻るボタンは常にタイトルとメニューとピンと重ならない
			if (backBounds.IntersectsWith(titleBounds) || backBounds.IntersectsWith(menuButtonBounds) || backBounds.IntersectsWith(pinBounds))
				backBounds = Rectangle.Empty;

			GC.KeepAlive(this);
		}
		#endregion

		#region private method
		/// <summary>
		/// n1 and n2 start as the given ends, and the line is drawn only when Calc.GetClipLine
		/// returns true for the graphics clip bounds, using the ends it writes back.
		/// </summary>
		protected void DrawClippedLine(System.Drawing.Graphics graphics, System.Drawing.Pen pen, float x1, float y1, float x2, float y2)
		{
			PointF p1 = new PointF(x1, y1);
			PointF p2 = new PointF(x2, y2);
			PointF n1 = p1;
			PointF n2 = p2;

			if (Calc.GetClipLine(graphics.ClipBounds, p1, p2, ref n1, ref n2))
				graphics.DrawLine(pen, n1, n2);

			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// The values are sequential codes, not bit masks (Pin 3 equals Title | Menu), so test them
		/// by equality. Aliased names share a value, so Enum.ToString may return either name, and a
		/// switch cannot list both.
		/// </summary>
		public enum HotButtonFlags
		{
			None = 0,
			Title = 1,
			Menu = 2,
			Pin = 3,
			Back = 4,
			TopView = 5,
			BottomView = 6,
			LeftView = 7,
			RightView = 8,
			FrontView = 9,
			BackView = 10,
			LeftTurn = 11,
			RightTurn = 12,
			SpuitView = 13,
			ViewPosition = 14,
			MarginLeftTop = 15,
			MarginLeftBottom = 16,
			MarginRightTop = 17,
			MarginRightBottom = 18,
			MarginTopLeft = 19,
			MarginTopRight = 20,
			MarginBottomLeft = 21,
			MarginBottomRight = 22,
			// Names the view button drawing uses: the first view button, the two turns and the position text.
			OrgView = TopView,
			ViewMoveDown = LeftTurn,
			ViewMoveLeft = RightTurn,
			FlowAdvance = ViewPosition,
			/// <summary>
			/// Numbering resumes at 23 after the aliases, so new members must not reuse a value
			/// already taken.
			/// </summary>
			MarginBottomIn = 23,
			MarginBottomOut = 24,
			MarginLeftIn = 25,
			MarginLeftOut = 26,
			MarginRightIn = 27,
			MarginRightOut = 28,
			MarginTopIn = 29,
			MarginTopOut = 30,
			// The buttons the document handles (Document.RubberBlinkAndInput.cs): resize, lock, the draw range, the view turns and
			// directions, the spuit and distance, the margin steps and the section view mark.
			Resize = 31,
			Lock = 32,
			PopDrawRange = 33,
			RotateRight = 34,
			RotateLeft = 35,
			Up = 36,
			Down = 37,
			Right = 38,
			Left = 39,
			Front = 40,
			Spuit = 41,
			Distance = 42,
			ReductionM = 43,
			EnlargementL = 44,
			ReductionLc = 45,
			EnlargementM = 46,
			ReductionLr = 47,
			EnlargementS = 48,
			ReductionS = 49,
			EnlargementSs = 50,
			SHOW_ALL = 51,
			/// <summary>
			/// The upper-case names are aliases, equal to Resize (31) and Lock (32).
			/// </summary>
			RESIZE = Resize,
			LOCK = Lock,
		}
		/// <summary>
		/// Sequential states rather than combinable bits; Normal is the same value as None (0).
		/// </summary>
		public enum ShadingPositionStateFlags
		{
			None = 0,
			Hot = 1,
			HotMove = 2,
			HotRotate = 3,
			HotWalk = 4,
			DragMove = 5,
			DragRotate = 6,
			Normal = None,
		}
	}
}
