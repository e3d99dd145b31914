using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using ValleLia.Math;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	/// <summary>
	/// ビューポートクラス（画面上の枠、タイトル、クロスカーソル、シェーディング位置の描画）
	/// </summary>
	public partial class Viewport
	{
		/// <summary>
		/// ビューポートの枠を描画する。The frame follows the cut-outs as on the thumbnail; the
		/// current viewport's frame is drawn again on top, twice as wide.
		/// </summary>
		public void DrawEdge(Graphics graphics, DrawingPanel drawingPanel, [MarshalAs(UnmanagedType.U1)] bool current)
		{
			if (drawingPanel.CaptureMode && !current)
			{
				return;
			}
			float width = current ? Application.DpiHelper.ToDevice(2) : 1f;
			using (var pen = new Pen(Application.SystemColors.ViewportFrame, width))
			{
				if (hollowEdgeArray != null && hollowEdgeArray.Count != 0)
				{
					DrawHollowEdges(graphics, drawingPanel, pen, hollowEdgeArray);
				}
				if (rangeEdgeWithHollowEdgeArray != null && rangeEdgeWithHollowEdgeArray.Count != 0)
				{
					DrawHollowEdges(graphics, drawingPanel, pen, rangeEdgeWithHollowEdgeArray);
				}
				else
				{
					Rectangle bounds = drawingPanel.RectangleToWindow(this.Range);
					graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				}
			}
		}

		/// <summary>
		/// タイトルとメニューボタンを描画する。Nothing shows where the buttons are hidden (see
		/// IsHideButton) or there is no room for the title.
		/// </summary>
		public void DrawTitle(Graphics graphics, DrawingPanel drawingPanel, DrawingMode drawingMode, [MarshalAs(UnmanagedType.U1)] bool hideButtonOnlyCurrentViewport)
		{
			if (drawingPanel.CaptureMode || IsHideButton(drawingMode, hideButtonOnlyCurrentViewport))
			{
				return;
			}
			Rectangle titleBounds = GetTitleBounds(drawingPanel);
			Rectangle menuBounds = GetMenuButtonBounds(drawingPanel);
			Rectangle pinBounds = GetPinButtonBounds(drawingPanel);
			Rectangle backBounds = GetBackButtonBounds(drawingPanel);
			AdjustOverlapRects(ref titleBounds, ref menuBounds, ref pinBounds, ref backBounds);
			if (titleBounds.Width <= 0 || titleBounds.Height <= 0)
			{
				return;
			}
			bool hot = HotButton == HotButtonFlags.Title || HotButton == HotButtonFlags.Menu;
			Color back = hot ? Application.SystemColors.SelectedEntity : Application.SystemColors.ViewportFrame;
			using (var brush = new SolidBrush(back))
			{
				graphics.FillRectangle(brush, titleBounds);
				if (menuBounds.Width > 0)
				{
					graphics.FillRectangle(brush, menuBounds);
				}
			}
			using (var textBrush = new SolidBrush(Application.SystemColors.Paper))
			using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
			{
				graphics.DrawString(this.Title ?? this.Name ?? string.Empty, SystemFonts.DefaultFont, textBrush, titleBounds, format);
				if (menuBounds.Width > 0)
				{
					// The menu button is a small downward triangle in its middle.
					float cx = menuBounds.X + menuBounds.Width / 2f;
					float cy = menuBounds.Y + menuBounds.Height / 2f;
					float s = menuBounds.Height / 5f;
					graphics.FillPolygon(textBrush, new[] { new PointF(cx - s, cy - s / 2), new PointF(cx + s, cy - s / 2), new PointF(cx, cy + s / 2) });
				}
			}
		}

		/// <summary>
		/// マウス位置のクロスカーソルを描画する。Two lines through the paper point along the
		/// viewport's model X and Y axes as seen on paper, cut to the viewport's window range.
		/// </summary>
		public void DrawCrossCursor(Graphics graphics, DrawingPanel drawingPanel, PointF point)
		{
			if (drawingPanel.CaptureMode)
			{
				return;
			}
			RectangleF paperRange = this.Range;
			if (!paperRange.Contains(point))
			{
				return;
			}
			Point xAxis = Point.XVector * this.ToPaperMatrix;
			xAxis.Z = 0;
			if (xAxis.IsNearXY())
			{
				xAxis = Point.XVector;
			}
			xAxis.Normalize();
			Point yAxis = new Point(-xAxis.Y, xAxis.X, 0);
			using (var pen = new Pen(Application.SystemColors.CrossCursor))
			{
				foreach (Point axis in new[] { xAxis, yAxis })
				{
					PointF begin = new PointF();
					PointF end = new PointF();
					if (Calc.GetClipXLine(paperRange, point, (PointF)axis, ref begin, ref end))
					{
						graphics.DrawLine(pen, drawingPanel.PointToWindow(begin), drawingPanel.PointToWindow(end));
					}
				}
			}
		}

		/// <summary>
		/// シェーディングの視点位置を描画する: a circle at the eye point and a line along the
		/// view direction (walk mode: a longer line, as the eye moves along it). The colour shows
		/// whether the mark is hot or being dragged.
		/// </summary>
		public void DrawShadingPosition(Graphics graphics, DrawingPanel drawingPanel, ValleLia.Math.PointF position, ValleLia.Math.PointF vector, [MarshalAs(UnmanagedType.U1)] bool walkMode)
		{
			Point paper = PointToPaper((Point)position);
			Point direction = (Point)vector * this.ToPaperMatrix;
			direction.Z = 0;
			PointF center = drawingPanel.PointToWindowF(new PointF((float)paper.X, (float)paper.Y));
			float radius = Application.DpiHelper.ToDevice(6);
			Color color = ShadingPositionState == ShadingPositionStateFlags.None ? Application.SystemColors.ShadingMeasure : Application.SystemColors.ShadingSelectedEntity;
			using (var pen = new Pen(color, Application.DpiHelper.ToDevice(2)))
			{
				graphics.DrawEllipse(pen, center.X - radius, center.Y - radius, radius * 2, radius * 2);
				if (!direction.IsNearXY())
				{
					direction.Normalize();
					float length = radius * (walkMode ? 5 : 3);
					// Window Y runs downward, paper Y upward.
					graphics.DrawLine(pen, center, new PointF(center.X + (float)direction.X * length, center.Y - (float)direction.Y * length));
				}
			}
		}

		/// <summary>
		/// 矢示図の範囲（断面の位置を示す記号用）: for a section view, the model point at the centre
		/// of the viewport, the direction of sight, and the half width and half height of the
		/// viewport in model units. False when the view is no section view; drawingSurface is the
		/// surface the mark is drawn on and may be null to ask only whether there is a range.
		/// </summary>
		public bool GetSectionViewMarkRange(IDrawingSurface drawingSurface, ref Point basePoint, ref Point vector, ref double horizon, ref double vertical)
		{
			if (!IsSectionView || IsViewportBar || Scale == 0.0)
			{
				return false;
			}
			RectangleF range = Range;
			basePoint = PointToModel(new Point(range.X + range.Width / 2.0, range.Y + range.Height / 2.0, 0.0));
			vector = VectorToModel(-Point.ZVector);
			horizon = range.Width / Scale / 2.0;
			vertical = range.Height / Scale / 2.0;
			return true;
		}
	}
}
