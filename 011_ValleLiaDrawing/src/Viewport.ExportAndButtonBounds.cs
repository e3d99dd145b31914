/*
 * Computes where a viewport's clipping, title, menu, back and view-direction buttons go, and
 * brackets its export drawing with a saved and restored exporter state. BeginExport and EndExport
 * form a pair around drawing a viewport to an IExporter, sharing state through the ExportResource
 * (current viewport and margin clip). The button-bounds methods all start from Range mapped to
 * window coordinates, clipped to the client area unless the panel is in capture mode. GetHotButton
 * hit-tests against those bounds. View-bar mode (IsViewportBar) uses a separate set of up to ten
 * buttons whose slots match the values returned by GetViewButtonBounds, GetViewButtonOrder and
 * GetViewButtonColor.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 用紙上で平面、立面、側面を表示する矩形。
	/// </summary>
	#region Viewport
	public partial class Viewport : IDrawingSurface
	{
		/// <summary>
		/// Viewportの描画を開始します。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool BeginExport(ExportResource exportResource)
		{
			// A normal viewport whose paper rectangle misses the exporter's clip bounds returns
			// false before SaveState runs. The caller must then skip EndExport, because its
			// RestoreState would have no matching save.
			if (!this.IsViewportBar)
			{
				RectangleF paperRange = exportResource.RectangleToDrawing(this.Range);
				if (!exportResource.Exporter.IntersectsWithClipBounds(paperRange))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			IExporter exporter = exportResource.Exporter;
			// The state is saved even for the viewport bar, so every true return pairs with the
			// RestoreState in EndExport.
			exporter.SaveState();
			if (!this.IsViewportBar)
			{
				//クリッピング多角形を設定する。
				System.Drawing.PointF[] polygonClip = this.PolygonClip;
				if (polygonClip != null)
				{
					int count = polygonClip.Length;
					// Polygons with fewer than three points are ignored, and only the rectangular
					// Range clip below applies.
					if (count >= 3)
					{
						System.Drawing.PointF[] drawingPolygonClip = new System.Drawing.PointF[count];
						for (int i = 0; i < count; ++i)
						{
							// PolygonClip points are fractions of Range. For example, Range
							// (10,20,100,50) and the point (0.5,0.2) give the paper point (10+50,
							// 20+10) = (60,30) before the conversion to drawing units.
							double y = (double)(this.PolygonClip[i].Y) * (double)this.Range.Height;
							float paperY = (float)(this.Range.Y + y);
							double x = (double)(this.PolygonClip[i].X) * (double)this.Range.Width;
							System.Drawing.PointF paper = new System.Drawing.PointF((float)(this.Range.X + x), paperY);
							drawingPolygonClip[i] = exportResource.PointToDrawing(paper);
						}
						exporter.IntersectClip(drawingPolygonClip);
					}
				}
				//クリッピング矩形を設定する。
				RectangleF paperRange = exportResource.RectangleToDrawing(this.Range);
				// Clips are intersected, so the drawable area is the polygon and Range combined,
				// minus each hollow edge rectangle excluded after it.
				exporter.IntersectClip(paperRange);
				foreach (RectangleF range in this.hollowEdgeList)
				{
					RectangleF drawingRange = exportResource.RectangleToDrawing(range);
					exporter.ExcludeClip(drawingRange);
				}
				//原点を移動する。
				PointF paper2 = this.Offset;
				PointF pt = exportResource.PointToDrawing(paper2);
				// The translation comes after all clip calls, so the clips above stay in
				// untranslated drawing coordinates.
				exporter.TranslateTransform(pt);
			}
			if (!this.IsViewportBar)
			{
				// A margin clip is published only when at least one margin is positive. EndExport
				// turns the flag off again.
				if ((this.MarginLeft > 0)
				 || (this.MarginTop > 0)
				 || (this.MarginRight > 0)
				 || (this.MarginBottom > 0))
				{
					RectangleF marginRange = this.DrawMarginRange;
					RectangleF clipRange = exportResource.RectangleToDrawing(marginRange);
					exportResource.MarginClipBounds = clipRange;
					exportResource.EnableMarginClipBounds = true;
				}
			}
			// Publishing the viewport lets drawing code during the export find which viewport is
			// active. EndExport clears it.
			exportResource.Viewport = this;
			return true;
		}
		/// <summary>
		/// Viewportの描画を終了します。
		/// </summary>
		public void EndExport(ExportResource exportResource)
		{
			// Undoes the clip and translation set in BeginExport. It must only follow a
			// BeginExport that returned true.
			exportResource.Exporter.RestoreState();
			exportResource.Viewport = null;
			exportResource.EnableMarginClipBounds = false;
			GC.KeepAlive(this);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEmptyDrawEntity()
		{
			// A viewport counts as empty only when both its own entities and the external entity
			// list are empty.
			byte result = (byte)(((this.entities.Count == 0)
			 && (this.externalDrawEntitiesList.Count == 0)) ? 1 : 0);
			GC.KeepAlive(this);
			return (result != 0);
		}
		public void ClearDrawEntity()
		{
			this.entities.DeleteAll();
			// The external entity collections are emptied before the list is cleared, so removing
			// them also deletes their contents.
			foreach (ExternalDrawEntities externalDrawEntities in this.externalDrawEntitiesList)
			{
				externalDrawEntities.DrawEntities.DeleteAll();
			}
			this.externalDrawEntitiesList.Clear();
			// Clearing also resets EnabledScroll to the value of EnabledScrollMode.
			this.EnabledScroll = this.EnabledScrollMode;
		}
		public void RemoveDrawLayer(uint id)
		{
			this.drawLayers.Remove(id);
			GC.KeepAlive(this);
		}
		public void AddExternalDrawEntities(ExternalReferenceSetting.Item settingItem, DrawEntities entities, PatternsEx patterns)
		{
			// Any existing entry with the same setting ID is removed first, so the list holds at
			// most one entry per ID.
			this.RemoveExternalDrawEntities(settingItem.ID);
			ExternalDrawEntities externalDrawEntities = new ExternalDrawEntities();
			externalDrawEntities.SettingItem = settingItem;
			externalDrawEntities.DrawEntities = entities;
			externalDrawEntities.Patterns = patterns;
			this.externalDrawEntitiesList.Add(externalDrawEntities);
			GC.KeepAlive(this);
		}
		public DrawEntities GetExternalDrawEntities(uint externalID)
		{
			foreach (ExternalDrawEntities externalDrawEntities in this.externalDrawEntitiesList)
			{
				if (externalDrawEntities.SettingItem.ID == externalID)
				{
					GC.KeepAlive(this);
					return externalDrawEntities.DrawEntities;
				}
			}
			return null;
		}
		public void RemoveExternalDrawEntities(uint externalID)
		{
			// Only the first entry with a matching ID is removed. Its entities are deleted when
			// present, and an unknown ID does nothing.
			for (int i = 0; i < this.externalDrawEntitiesList.Count; ++i)
			{
				if (this.externalDrawEntitiesList[i].SettingItem.ID == externalID)
				{
					if (this.externalDrawEntitiesList[i].DrawEntities != null)
					{
						this.externalDrawEntitiesList[i].DrawEntities.DeleteAll();
					}
					this.externalDrawEntitiesList.RemoveAt(i);
					break;
				}
			}
			GC.KeepAlive(this);
		}
		public void SortExternalDrawEntities(ExternalReferenceSetting externalReferenceSetting)
		{
			this.externalDrawEntitiesList.Sort(new ExternalDrawEntities.Comparer(externalReferenceSetting));
			GC.KeepAlive(this);
		}
		public System.Drawing.Point GetMenuPosition(DrawingPanel drawingPanel)
		{
			// Returns the bottom-left corner of the title, where a menu drops down. It returns
			// Point.Empty when no title is shown.
			Rectangle bounds = this.GetTitleBounds(drawingPanel);
			if (bounds.IsEmpty)
			{
				GC.KeepAlive(this);
				return System.Drawing.Point.Empty;
			}
			System.Drawing.Point pt = new System.Drawing.Point(bounds.Left, bounds.Bottom);
			GC.KeepAlive(this);
			return pt;
		}
		public Rectangle GetTitleBounds(DrawingPanel drawingPanel)
		{
			Rectangle clientRect = drawingPanel.ClientRectangle;
			Rectangle bounds = drawingPanel.RectangleToWindow(this.Range);
			if (!clientRect.IntersectsWith(bounds))
			{
				GC.KeepAlive(this);
				return Rectangle.Empty;
			}
			if (!drawingPanel.CaptureMode)
			{
				// In capture mode the unclipped rectangle is kept, so the title can lie partly
				// outside the client area.
				bounds.Intersect(clientRect);
			}
			int buttonSize = Application.DpiHelper.ToDevice(28);
			GC.KeepAlive(this);
			// When the visible width is at most one 28-unit button, no title is shown.
			if (bounds.Width <= buttonSize)
			{
				return Rectangle.Empty;
			}
			int requiredWidth = this.titleSize.Width + Application.DpiHelper.ToDevice(28);
			// If the title and a 28-unit menu button do not both fit, the title is shortened to
			// leave room for the button. Example with a 100x20 title: a width of 150 exceeds 128,
			// so the width becomes 100. A width of 120 becomes 120-28 = 92.
			if (bounds.Width <= requiredWidth)
			{
				bounds.Width -= Application.DpiHelper.ToDevice(28);
				GC.KeepAlive(this);
			}
			else
			{
				bounds.Width = this.titleSize.Width;
			}
			bounds.Height = this.titleSize.Height;
			GC.KeepAlive(this);
			return this.AvoidHollowRects(drawingPanel, bounds, false, 0);
		}
		public Rectangle GetMenuButtonBounds(DrawingPanel drawingPanel)
		{
			Rectangle clientRect = drawingPanel.ClientRectangle;
			Rectangle bounds = drawingPanel.RectangleToWindow(this.Range);
			if (!clientRect.IntersectsWith(bounds))
			{
				GC.KeepAlive(this);
				return Rectangle.Empty;
			}
			if (!drawingPanel.CaptureMode)
			{
				bounds.Intersect(clientRect);
			}
			int buttonSize = Application.DpiHelper.ToDevice(28);
			GC.KeepAlive(this);
			// The test is "less than", where GetTitleBounds uses "at most". At exactly 28 units
			// the title is empty but the menu button still shows.
			if (bounds.Width < buttonSize)
			{
				return Rectangle.Empty;
			}
			// Keeps the clipped left edge from before repositioning and passes it on to
			// AvoidHollowRects.
			int bx = bounds.X;
			int requiredWidth = this.titleSize.Width + Application.DpiHelper.ToDevice(28);
			// When space is tight, the button sits at the right edge. Otherwise it follows the
			// title directly, so it lines up with the title width from GetTitleBounds.
			if (bounds.Width <= requiredWidth)
			{
				bounds.X = bounds.Right - Application.DpiHelper.ToDevice(28);
				GC.KeepAlive(this);
			}
			else
			{
				bounds.X = this.titleSize.Width + bounds.X;
			}
			bounds.Width = Application.DpiHelper.ToDevice(28);
			bounds.Height = this.titleSize.Height;
			GC.KeepAlive(this);
			return this.AvoidHollowRects(drawingPanel, bounds, true, bx);
		}
		public Rectangle GetPinButtonBounds(DrawingPanel drawingPanel)
		{
			return Rectangle.Empty;
		}
		public Rectangle GetBackButtonBounds(DrawingPanel drawingPanel)
		{
			// A back button appears only while the panel has stacked draw ranges and this viewport
			// is the one chosen to show it.
			if ((drawingPanel.StackDrawRange.Count != 0) && (drawingPanel.ShowBackButtonViewportID == this.ID))
			{
				Rectangle clientRect = drawingPanel.ClientRectangle;
				Rectangle bounds = drawingPanel.RectangleToWindow(this.Range);
				if (!clientRect.IntersectsWith(bounds))
				{
					GC.KeepAlive(this);
					return Rectangle.Empty;
				}
				if (!drawingPanel.CaptureMode)
				{
					bounds.Intersect(clientRect);
				}
				// Needs room for the title, a square of title height and the back button. A
				// narrower viewport gets no back button.
				int requiredWidth = this.titleSize.Height + this.titleSize.Width + Application.DpiHelper.ToDevice(Viewport.BackButtonLogicalSize);
				if (bounds.Width < requiredWidth)
				{
					GC.KeepAlive(this);
					return Rectangle.Empty;
				}
				// Places the button in the bottom-right corner, one title-height tall.
				bounds.X = bounds.Right - Application.DpiHelper.ToDevice(Viewport.BackButtonLogicalSize);
				bounds.Y = bounds.Bottom - this.titleSize.Height;
				bounds.Width = Application.DpiHelper.ToDevice(Viewport.BackButtonLogicalSize);
				bounds.Height = this.titleSize.Height;
				GC.KeepAlive(this);
				return this.AvoidHollowRects(drawingPanel, bounds, true);
			}
			return Rectangle.Empty;
		}
		public Size GetViewportBarPositionSize(DrawingPanel drawingPanel)
		{
			// The Graphics object is disposed on return. MeasureString uses the panel font, and
			// ToSize truncates the fractional size.
			using (Graphics graphics = drawingPanel.CreateGraphics())
			{
				string text = this.viewportBarPosition;
				Font font = drawingPanel.Font;
				SizeF size = graphics.MeasureString(text, font);
				Size szsize = size.ToSize();
				GC.KeepAlive(this);
				return szsize;
			}
		}
		public Rectangle GetViewportBarPositionButtonBounds(DrawingPanel drawingPanel)
		{
			Rectangle result = new Rectangle();
			// Anchored to the client area's bottom-left corner, 28 units tall. The text width gets
			// 8 units of extra padding.
			result.X = drawingPanel.ClientRectangle.Left;
			result.Y = (drawingPanel.ClientRectangle.Bottom - Application.DpiHelper.ToDevice(28));
			Size size = this.GetViewportBarPositionSize(drawingPanel);
			result.Width = size.Width + Application.DpiHelper.ToDevice(8);
			result.Height = Application.DpiHelper.ToDevice(28);
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Places a 32-unit square button on the edge of range, in the screen direction (x,y), with
		/// positive y meaning up. Directions that are almost vertical or almost horizontal snap to
		/// the middle of the top, bottom, left or right edge. Other directions project onto
		/// whichever edge the ray from the centre hits first.
		/// </summary>
		public Rectangle GetViewButtonBounds(Rectangle range, double x, double y)
		{
			int cx = range.Height / 2;
			int cy = range.Y + cx;
			int halfWidth = range.Width / 2;
			System.Drawing.Point vpos = new System.Drawing.Point(range.X + halfWidth, cy);
			Rectangle bounds = new Rectangle();
			bounds.Width = Application.DpiHelper.ToDevice(32);
			bounds.Height = Application.DpiHelper.ToDevice(32);
			if (Calc.IsNearZero(x))
			{
				//垂直なボタン
				bounds.X = (vpos.X - Application.DpiHelper.ToDevice(32) / 2);
				// Zero y counts as up here, so (0,0) gives the top edge.
				if (y >= 0)
				{
					bounds.Y = range.Y;
					GC.KeepAlive(this);
				}
				else
				{
					bounds.Y = (range.Height + range.Y - Application.DpiHelper.ToDevice(32));
					GC.KeepAlive(this);
				}
			}
			else if (Calc.IsNearZero(y))
			{
				//水平なボタン
				if (x < 0)
				{
					bounds.X = range.X;
				}
				else
				{
					bounds.X = (range.Width + range.X - Application.DpiHelper.ToDevice(32));
					GC.KeepAlive(this);
				}
				bounds.Y = (vpos.Y - Application.DpiHelper.ToDevice(32) / 2);
			}
			else
			{
				//斜めなボタン
				double slopeRect = System.Math.Abs(range.Height / (double)range.Width);
				double slopeLine = System.Math.Abs(y / x);
				if (slopeLine > slopeRect)
				{
					//瓶の縦軸上のボタン
					double height = (range.Height - Application.DpiHelper.ToDevice(32)) / 2;
					// Scales the horizontal offset to the point where the ray meets the inset top
					// or bottom edge. Example at DPI scale 1 for range (0,0,200,100) with (1,1):
					// height 34, x2 34.5, truncated to 34, X = 100+34-16 = 118, Y = 0.
					double x2 = height / System.Math.Abs(y) * x;
					if (x2 < 0)
					{
						// Adding or subtracting 0.5 before the int cast rounds half away from
						// zero, because the cast truncates toward zero.
						x2 -= 0.5;
					}
					else
					{
						x2 += 0.5;
					}
					bounds.X = (vpos.X + ((int)x2 - Application.DpiHelper.ToDevice(32) / 2));
					GC.KeepAlive(this);
					// Clamps the button so it stays fully inside range horizontally.
					if (bounds.X < range.X)
					{
						bounds.X = range.X;
						GC.KeepAlive(this);
					}
					else if (bounds.X > (range.Right - Application.DpiHelper.ToDevice(32)))
					{
						bounds.X = (range.Right - Application.DpiHelper.ToDevice(32));
						GC.KeepAlive(this);
					}
					if (y >= 0)
					{
						bounds.Y = range.Y;
						GC.KeepAlive(this);
					}
					else
					{
						bounds.Y = (range.Height + range.Y - Application.DpiHelper.ToDevice(32));
						GC.KeepAlive(this);
					}
				}
				else
				{
					//瓶の横軸上のボタン
					if (x < 0)
					{
						bounds.X = range.X;
						GC.KeepAlive(this);
					}
					else
					{
						bounds.X = (range.Width + range.X - Application.DpiHelper.ToDevice(32));
						GC.KeepAlive(this);
					}
					double width = (range.Width - Application.DpiHelper.ToDevice(32)) / 2;
					double y2 = width / System.Math.Abs(x) * y;
					if (y2 < 0)
					{
						y2 -= 0.5;
					}
					else
					{
						y2 += 0.5;
					}
					// Subtracting y2 turns the upward-positive direction into downward-growing
					// screen Y. The result is then clamped inside range vertically.
					bounds.Y = (vpos.Y - Application.DpiHelper.ToDevice(32) / 2 - (int)y2);
					GC.KeepAlive(this);
					if (bounds.Y < range.Y)
					{
						bounds.Y = range.Y;
						GC.KeepAlive(this);
					}
					else if (bounds.Y > (range.Bottom - Application.DpiHelper.ToDevice(32)))
					{
						bounds.Y = (range.Bottom - Application.DpiHelper.ToDevice(32));
						GC.KeepAlive(this);
					}
				}
			}
			GC.KeepAlive(this);
			return bounds;
		}
		public Rectangle[] GetViewButtonBounds(DrawingPanel drawingPanel)
		{
			// Slot meanings: 0 up, 1 down, 2 left, 3 right, 4 back, 5 front, 6 top-left corner, 7
			// top-right corner, 8 bottom-right corner, 9 position text. Slots with zero width are
			// hidden and are skipped during hit testing.
			Rectangle[] buttonBounds = new Rectangle[Viewport.ViewportBarCount];
			for (int i = 0; i < 6; ++i)
			{
				buttonBounds[i].Width = 0;
			}
			Rectangle clientRect = drawingPanel.ClientRectangle;
			Rectangle lrect = clientRect;
			lrect.X += Application.DpiHelper.ToDevice(32) / 2;
			lrect.Y += Application.DpiHelper.ToDevice(32) / 2;
			lrect.Width -= Application.DpiHelper.ToDevice(32);
			lrect.Height -= Application.DpiHelper.ToDevice(32);
			int cx = lrect.Height / 2;
			int cy = lrect.Y + cx;
			int y = lrect.Width / 2;
			System.Drawing.Point vpos = new System.Drawing.Point(lrect.X + y, cy);
			Point offset = Point.YVector * this.toPaperMatrix;
			double vaz = this.view.Direction;
			double vel = this.view.Elevation;
			// The up and down buttons are hidden when the view elevation is exactly 0 or 180.
			if ((vel != 0) && (vel != 180))
			{
				//上面図と下面図
				Rectangle up = this.GetViewButtonBounds(clientRect, 0.0, 1.0);
				buttonBounds[0] = up;
				Rectangle down = this.GetViewButtonBounds(clientRect, 0.0, -1.0);
				buttonBounds[1] = down;
			}
			// The direction is taken relative to the base angle when point revise is enabled, so
			// the thresholds below use the rotated frame.
			double dir = vaz;
			if (this.enabledPointReviseBaseAngle)
			{
				dir -= this.pointReviseBaseAngle;
			}
			dir = Angle.Revise(dir);
			double elevation = this.view.Elevation;
			// The left and right buttons are hidden only when elevation is between 85 and 95 and
			// the direction is within 5 degrees of plus or minus 90.
			if ((elevation <= 85) || (elevation >= 95) ||
			 (((dir >= 0) && (dir <= 85))
			|| ((dir <= 180) && (dir >= 95))
			|| ((dir <= 0) && (dir >= -85))
			|| ((dir >= -180) && (dir <= -95))))
			{
				//左面図と右面図
				Point xvec = Point.XVector;
				if (this.enabledPointReviseBaseAngle)
				{
					xvec.RotateZ(this.pointReviseBaseAngle);
				}
				// The X axis is projected to paper, flattened to 2D and normalized, so the buttons
				// point where the model's X axis appears on screen.
				xvec *= this.toPaperMatrix;
				xvec.Z = 0;
				xvec.Normalize();
				Rectangle left = this.GetViewButtonBounds(clientRect, -xvec.X, -xvec.Y);
				buttonBounds[2] = left;
				Rectangle right = this.GetViewButtonBounds(clientRect, xvec.X, xvec.Y);
				buttonBounds[3] = right;
			}
			elevation = this.view.Elevation;
			// The back and front buttons are hidden only when elevation is between 85 and 95 and
			// the direction is within 5 degrees of 0 or plus or minus 180.
			if ((elevation <= 85) || (elevation >= 95) ||
			 (((dir >= 5) && (dir <= 175))
			|| ((dir <= -5) && (dir >= -175))))
			{
				// 平面図と背面図
				Point yvec = Point.YVector;
				if (this.enabledPointReviseBaseAngle)
				{
					yvec.RotateZ(this.pointReviseBaseAngle);
				}
				yvec *= this.toPaperMatrix;
				yvec.Z = 0;
				yvec.Normalize();
				Rectangle back = GetViewButtonBounds(clientRect, -yvec.X, -yvec.Y);
				buttonBounds[4] = back;
				Rectangle front = GetViewButtonBounds(clientRect, yvec.X, yvec.Y);
				buttonBounds[5] = front;
			}
			// Slots 6 to 8 are fixed 28-unit squares in three corners of the client area. They do
			// not depend on the view.
			buttonBounds[6].X = clientRect.Left;
			buttonBounds[6].Y = clientRect.Top;
			buttonBounds[6].Width = Application.DpiHelper.ToDevice(28);
			buttonBounds[6].Height = Application.DpiHelper.ToDevice(28);
			buttonBounds[7].X = (clientRect.Right - Application.DpiHelper.ToDevice(28));
			buttonBounds[7].Y = clientRect.Top;
			buttonBounds[7].Width = Application.DpiHelper.ToDevice(28);
			buttonBounds[7].Height = Application.DpiHelper.ToDevice(28);
			buttonBounds[8].X = (clientRect.Right - Application.DpiHelper.ToDevice(28));
			buttonBounds[8].Y = (clientRect.Bottom - Application.DpiHelper.ToDevice(28));
			buttonBounds[8].Width = Application.DpiHelper.ToDevice(28);
			buttonBounds[8].Height = Application.DpiHelper.ToDevice(28);
			Rectangle positionButtonBounds = this.GetViewportBarPositionButtonBounds(drawingPanel);
			buttonBounds[9] = positionButtonBounds;
			return buttonBounds;
		}
		public int[] GetViewButtonOrder()
		{
			// 形の大きさ順の順番を求める。
			int[] index = new int[Viewport.ViewportBarCount];
			// The corner buttons come first and the position button comes last. Positions 3 to 8
			// hold axis slots 0 to 5 and get reordered below.
			index[0] = 6;
			index[1] = 7;
			index[2] = 8;
			index[3] = 0;
			index[4] = 1;
			index[5] = 2;
			index[6] = 3;
			index[7] = 4;
			index[8] = 5;
			index[9] = 9;
			double[] sin = new double[6];
			Point xvec = Point.XVector * this.toPaperMatrix;
			Point yvec = Point.YVector * this.toPaperMatrix;
			Point zvec = Point.ZVector * this.toPaperMatrix;
			// Each value is the paper-space Z component of an axis direction, with its sign
			// matching the slot. Slots 0 and 1 use +Z and -Z, 2 and 3 use -X and +X, 4 and 5 use
			// -Y and +Y.
			double sZ = zvec.Z;
			sin[0] = sZ;
			sin[1] = -sZ;
			double sX = xvec.Z;
			sin[2] = -sX;
			sin[3] = sX;
			double sY = yvec.Z;
			sin[4] = -sY;
			sin[5] = sY;
			// A selection-style sort into descending order. Each swap of sin[i] with sin[k] also
			// swaps index positions i+3 and k+3, so the pairing holds. GetHotButton tests buttons
			// in this order and stops at the first hit, so it earlier buttons win where buttons
			// overlap.
			for (int i = 0; i < 5; ++i)
			{
				int j = i + 1;
				for (int k = j; k < 6; ++k)
				{
					if (sin[i] < sin[k])
					{
						Calc.Swap<double>(ref sin[i], ref sin[k]);
						Calc.Swap<int>(ref index[j + 2], ref index[k + 3]);
					}
				}
			}
			GC.KeepAlive(this);
			return index;
		}
		public Color GetViewButtonColor(int index)
		{
			Color result;
			// Hot button values are offset by 5 from slot numbers, matching the chk + 5 in
			// GetHotButton.
			int hotButton = (int)this.HotButton - 5;
			if (this.PushButton != HotButtonFlags.None)
			{
				// While a button is pressed, a button is highlighted only if the hot button is
				// also the pressed one.
				hotButton = ((this.HotButton == this.PushButton) ? hotButton : -1);
			}
			if (hotButton == index)
			{
				// Slots 2 and 3 use the X axis color and slots 4 and 5 the Y axis color. All other
				// slots, including up, down and the corner buttons, use Z.
				switch (index)
				{
				case 2:
				case 3:
					result = Application.SystemColors.AxisX;
					break;
				case 4:
				case 5:
					result = Application.SystemColors.AxisY;
					break;
				default:
					result = Application.SystemColors.AxisZ;
					break;
				}
			}
			else if (Application.ColorSettings.BlackBack)
			{
				// When not hot, the axis color is drawn with partial alpha, more opaque on a black
				// background than on a light one.
				switch (index)
				{
				case 2:
				case 3:
					result = Color.FromArgb(159, Application.SystemColors.AxisX);
					break;
				case 4:
				case 5:
					result = Color.FromArgb(127, Application.SystemColors.AxisY);
					break;
				default:
					result = Color.FromArgb(143, Application.SystemColors.AxisZ);
					break;
				}
			}
			else
			{
				switch (index)
				{
				case 2:
				case 3:
					result = Color.FromArgb(63, Application.SystemColors.AxisX);
					break;
				case 4:
				case 5:
					result = Color.FromArgb(95, Application.SystemColors.AxisY);
					break;
				default:
					result = Color.FromArgb(63, Application.SystemColors.AxisZ);
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		public System.Drawing.PointF[] GetViewButtonTriangle(int index)
		{
			PointF[] triPaperPoints = new PointF[3];
			Point[] triPoints = new Point[3];
			// Example at DPI scale 1: arrowSize is 24. The apex is (0, 10.8) and the base corners
			// are (±10.392, -7.2), both in the local basis before projection.
			int arrowSize = Application.DpiHelper.ToDevice(32) - Application.DpiHelper.ToDevice(8);
			//上と左の頂点が一番目になる様に座標を設定する。
			double apothem = (double)arrowSize * 0.45;
			triPoints[0].Set(0, apothem, 0);
			double innerRadius = -(double)arrowSize * 0.3;
			triPoints[1].Set((double)arrowSize * 0.433, innerRadius, 0);
			triPoints[2].Set((double)arrowSize * -0.433, innerRadius, 0);
			Point xvec = new Point();
			Point yvec = new Point();
			if (index == 0)
			{
				// For up and down, the arrow uses screen X plus the projected Z axis, with
				// opposite signs for the two slots.
				xvec = -Point.XVector;
				yvec = -Point.ZVector * this.toPaperMatrix;
			}
			else if (index == 1)
			{
				xvec = Point.XVector;
				yvec = Point.ZVector * this.toPaperMatrix;
			}
			else if ((index >= 2) && (index <= 5))
			{
				xvec = Point.XVector;
				yvec = Point.YVector;
				if (this.enabledPointReviseBaseAngle)
				{
					xvec.RotateZ(this.pointReviseBaseAngle);
					yvec.RotateZ(this.pointReviseBaseAngle);
				}
				xvec *= this.toPaperMatrix;
				yvec *= this.toPaperMatrix;
				if ((index == 2)
				 || (index == 3))
				{
					// The left and right arrows swap the basis vectors. The sign reversals then
					// set each arrow's facing direction.
					Calc.Swap<Point>(ref xvec, ref yvec);
				}
				if ((index == 2)
				 || (index == 5))
				{
					xvec.Reverse();
				}
				if ((index == 3)
				 || (index == 5))
				{
					yvec.Reverse();
				}
				double el = this.view.Elevation;
				// When the view elevation is between 75 and 105, the projected Z axis replaces the
				// first basis vector.
				if ((el > 75) && (el < 105))
				{
					xvec = Point.ZVector * this.toPaperMatrix;
				}
			}
			Point pvec = xvec * triPoints[0].X + yvec * triPoints[0].Y;
			triPaperPoints[0] = pvec;
			Point vec = xvec * triPoints[1].X + yvec * triPoints[1].Y;
			PointF pv = vec;
			triPaperPoints[1] = pv;
			Point yc = xvec * triPoints[2].X + yvec * triPoints[2].Y;
			PointF point = yc;
			triPaperPoints[2] = point;
			// Negates Y to turn upward-positive coordinates into downward-growing screen
			// coordinates.
			float py = triPaperPoints[0].Y = -triPaperPoints[0].Y;
			float py2 = triPaperPoints[1].Y = -triPaperPoints[1].Y;
			float py3 = triPaperPoints[2].Y = -triPaperPoints[2].Y;
			return Array.ConvertAll(triPaperPoints, p => (System.Drawing.PointF)p);
		}
		/// <summary>
		/// マウスがあるボタンを取得する。
		/// </summary>
		/// <param name="hideViewButtonOnlyCurrentViewport">true はViewボタンを隠すモード</param>
		public HotButtonFlags GetHotButton(DrawingPanel drawingPanel, System.Drawing.Point point, [MarshalAs(UnmanagedType.U1)] bool hideViewButtonOnlyCurrentViewport)
		{
			// In view-bar mode, only view buttons are hit-tested, in the stacking order from
			// GetViewButtonOrder. Hidden zero-width slots are skipped.
			if (this.IsViewportBar)
			{
				// Viewボタンのとき。
				Rectangle[] buttonBounds = this.GetViewButtonBounds(drawingPanel);
				int chk;
				int[] index = this.GetViewButtonOrder();
				for (int j = 0; j < index.Length; ++j)
				{
					chk = index[j];
					if (buttonBounds[chk].Width != 0)
					{
						if (buttonBounds[chk].Contains(point))
						{
							// The returned flag is the slot number plus 5. GetViewButtonColor
							// reverses this.
							return (HotButtonFlags)(chk + 5);
						}
					}
				}
				GC.KeepAlive(this);
				return HotButtonFlags.None;
			}
			if (this.IsHideButton(hideViewButtonOnlyCurrentViewport))
			{
				return HotButtonFlags.None;
			}
			Rectangle buttonBounds2 = this.GetMenuButtonBounds(drawingPanel);
			Rectangle titleBounds = this.GetTitleBounds(drawingPanel);
			Rectangle pinBounds = Rectangle.Empty;
			Rectangle cancelBounds = this.GetBackButtonBounds(drawingPanel);
			// viewport間で重なっていると判定をかわされるのでクリッピングする
			this.AdjustOverlapRects(ref titleBounds, ref buttonBounds2, ref pinBounds, ref cancelBounds);
			if (buttonBounds2.Contains(point))
			{
				GC.KeepAlive(this);
				return HotButtonFlags.Menu;
			}
			// A hit on the title returns None, which still stops the point from reaching the
			// margin-triangle test below.
			if (titleBounds.Contains(point))
			{
				GC.KeepAlive(this);
				return HotButtonFlags.None;
			}
			if (pinBounds.Contains(point))
			{
				GC.KeepAlive(this);
				return HotButtonFlags.None;
			}
			if (cancelBounds.Contains(point))
			{
				GC.KeepAlive(this);
				return HotButtonFlags.Back;
			}
			System.Drawing.PointF point3 = point;
			// A point outside every title-bar button falls through to the margin triangles, which
			// decide the result.
			HotButtonFlags result2 = this.ContainsMarginTriangles(drawingPanel, point3);
			GC.KeepAlive(this);
			return result2;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnableSectionViewMark()
		{
			double value1 = 0;
			double value2 = 0;
			Point point1 = new Point();
			Point point2 = new Point();
			// Only the return value is used. The range call gets no panel and throws away the
			// points and values it writes back.
			return GetSectionViewMarkRange(null, ref point1, ref point2, ref value2, ref value1);
		}
	}
	#endregion Viewport
}
