using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using ValleLia.Commands;
using ValleLia.Drawing;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia
{
	/// <summary>
	/// The three layers a drawing panel paints (DrawingPanel's paint: the layout, the selection
	/// over it, the rubber bands over that), each with a drawing resource set up as the blink
	/// bitmap's is.
	/// </summary>
	public partial class Document
	{
		/// <summary>
		/// The layout's entities.
		/// </summary>
		public override void DrawLayout(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint)
		{
			Layout layout = GetActiveLayout(drawingPanel);
			if (layout == null)
				return;
			// Saved before the resource moves and scales the graphics, so the restore takes that back.
			GraphicsState state = graphics.Save();
			DrawingResource resource = CreateDrawingResource(drawingPanel, graphics, interruptPaint, layout, DrawingResource.ModeFlags.Display);
			try
			{
				layout.Draw(resource, this);
			}
			finally
			{
				graphics.Restore(state);
				resource.FreeResource();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The selected entities over the layout.
		/// </summary>
		public override void DrawSelect(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint)
		{
			Layout layout = GetActiveLayout(drawingPanel);
			if (layout == null || ViewportBarIsOrbitStart(drawingPanel))
				return;
			// Saved before the resource moves and scales the graphics, so the restore takes that back.
			GraphicsState state = graphics.Save();
			DrawingResource resource = CreateDrawingResource(drawingPanel, graphics, interruptPaint, layout, DrawingResource.ModeFlags.Display);
			try
			{
				layout.DrawSelect(resource);
			}
			finally
			{
				graphics.Restore(state);
				resource.FreeResource();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The rubber bands: the running command's, the document's rubber items and calculation
		/// items, and the parts search, pickup and marker marks of the current viewport.
		/// </summary>
		public override void DrawRubber(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint)
		{
			Layout layout = GetActiveLayout(drawingPanel);
			if (layout == null || drawingPanel.CaptureMode || ViewportBarIsOrbitStart(drawingPanel))
				return;
			// Saved before the resource moves and scales the graphics, so the restore takes that back.
			GraphicsState state = graphics.Save();
			DrawingResource resource = CreateDrawingResource(drawingPanel, graphics, interruptPaint, layout, DrawingResource.ModeFlags.Rubber);
			try
			{
				Command command = this.activeCommand;
				if (command != null)
					command.DrawLayoutRubber(drawingPanel, resource);
				this.rubberItems.Draw(resource);
				this.calculationRubberItems.Draw(resource);
				uint currentViewportID = layout.CurrentViewportID;
				if (this.partsSearchRubberItem != null)
					this.partsSearchRubberItem.DrawRubber(resource, currentViewportID);
				if (this.pickupRubberItem != null)
					this.pickupRubberItem.DrawRubber(resource, currentViewportID);
				if (this.markerRubberItem != null)
					this.markerRubberItem.DrawRubber(resource, currentViewportID);
			}
			finally
			{
				graphics.Restore(state);
				resource.FreeResource();
			}
			GC.KeepAlive(this);
		}

		private Layout GetActiveLayout(DrawingPanel drawingPanel)
		{
			Layout layout = this.database.Layouts[drawingPanel.LayoutID];
			return (layout != null && layout.IsActive) ? layout : null;
		}

		/// <summary>
		/// A drawing resource for the panel: colours, widths and patterns of the drawing, the
		/// panel's offset and scale, pen widths and minimum sizes from the drawing settings (as
		/// CreateBlinkBitmap sets them), the graphics moved and scaled to paper units.
		/// </summary>
		private DrawingResource CreateDrawingResource(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint, Layout layout, DrawingResource.ModeFlags mode)
		{
			var resource = new DrawingResource();
			resource.Capture = drawingPanel.CaptureMode;
			resource.CaptureScale = drawingPanel.CaptureScale;
			resource.Mode = mode;
			resource.Layout = layout;
			resource.Colors = this.database.Colors;
			resource.Widths = this.database.Widths;
			resource.Patterns = this.database.Patterns;
			resource.BackgroundColor = Application.SystemColors.Paper;
			// In a viewport bar, fill is turned off when the bar shows shading.
			resource.Fill = drawingPanel.IsViewportBar != true || !ViewportBarIsShading(layout.ViewportBarNo);
			resource.Graphics = graphics;
			resource.InterruptPaint = interruptPaint;
			resource.Bounds = (RectangleF)drawingPanel.ClientRectangle;
			resource.Offset = drawingPanel.Offset;
			resource.Scale = drawingPanel.Scale;
			resource.NotUseExternalColor = this.CheckModeSetting.CheckMode;
			resource.NotUseOneValvavanGdiPen = false;
			resource.FixPenWidth = Application.DrawingSettings.FixPenWidth == true || drawingPanel.IsViewportBar == true;
			Command command = this.activeCommand;
			if (command != null)
				resource.DrawHideItemsInRubber = command.DrawHideItemsInRubber;

			if (resource.Scale > 0)
			{
				double pixelsPerMillimetre = (double)graphics.DpiX / 25.4f;
				resource.PenWidthScale = Application.DrawingSettings.PenWidthScale;
				resource.PenWidthPitch = (uint)(graphics.DpiX / (double)96);
				resource.MaxPenWidth = (uint)(Application.DrawingSettings.MaxPenWidth * pixelsPerMillimetre);
				if (Application.DrawingSettings.MaxPenWidth > 0 && resource.MaxPenWidth == 0)
					resource.MaxPenWidth = 1;
				resource.DrawMinimumSize = (float)(Application.DrawingSettings.DrawMinimumSize * pixelsPerMillimetre / drawingPanel.Scale);
				resource.TextMinimumSize = (float)(Application.DrawingSettings.TextMinimumSize * pixelsPerMillimetre / drawingPanel.Scale);
			}
			else
			{
				resource.MaxPenWidth = 0;
				resource.DrawMinimumSize = 0;
				resource.TextMinimumSize = 0;
			}

			graphics.TranslateTransform(drawingPanel.Offset.X, drawingPanel.Offset.Y);
			// A panel not yet zoomed (scale 0) draws unscaled; GDI+ refuses a zero scale.
			if (drawingPanel.Scale > 0)
				graphics.ScaleTransform(drawingPanel.Scale, drawingPanel.Scale);
			resource.UpdateClipBounds();
			return resource;
		}
	}
}
