/*
 * Hosts an interactive, zoomable view of one layout of a drawing document and turns window input
 * into calls on that document. A scale in pixels per paper unit and an offset map paper
 * coordinates, whose Y axis points up, to window pixels. Every scroll or zoom path ends in
 * OnChangedDrawRange, which marks the layout for redraw and raises ChangedDrawRange. OnPaint
 * composes four stacked off-screen buffers (layout, selection, rubber band, final composite),
 * redraws only the stages whose dirty flags are set, and repaints again when a paint is cancelled.
 * Mouse, wheel and key handlers run a small drag state machine that picks scroll, zoom, range or
 * orbit modes from the buttons and modifier keys.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Media;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Owns its buffers, blink bitmaps, timers and tool tip, all released in ReleaseResources. The
	/// Document property must be set before any layout ID other than zero is used, because the
	/// LayoutID setter and nearly every input handler call into it once a layout is set.
	/// </summary>
	public class DrawingPanel : UserControl, ValleLia.Tools.IMouseEnterPanel
	{
		/// <summary>
		/// Upper limit of Ratio (scale divided by dpm). The clamps in GetDrawRange and both Zoom
		/// overloads repeat this value as a literal, so they have to change together with it.
		/// </summary>
		private const float MaximumRatio = 999.99f;

		/// <summary>
		/// Lower limit of Ratio; it is repeated as a literal in the same clamps as MaximumRatio.
		/// </summary>
		private const float MinimumRatio = 0.0001f;

		/// <summary>
		/// Chosen once in the constructor. ViewportBar and ZoomBar panels clear to the paper colour
		/// rather than the workspace colour when there is nothing to draw. A ViewportBar also
		/// clears its layout buffer with Paper instead of PaperBackground, and only a ViewportBar
		/// can enter orbit mode.
		/// </summary>
		public enum PanelType
		{
			Normal = 0,
			ViewportBar = 1,
			ZoomBar = 2,
		}

		/// <summary>
		/// Mode of a middle-button drag. OnMouseDown sets it, and the move, up and leave handlers
		/// and SetCursor read it.
		/// </summary>
		private enum MiddleButtonFlag
		{
			None = 0,
			Scroll = 1,
			Range = 2,
			ViewScroll = 3,
		}

		/// <summary>
		/// Mode of a right-button drag. A plain or Ctrl right press starts as Context. OnMouseMove
		/// promotes it to Range or Orbit once the pointer has travelled far enough, and OnMouseUp
		/// shows the context menu only if it is still Context.
		/// </summary>
		private enum RightButtonFlag
		{
			None = 0,
			Scroll = 1,
			Range = 2,
			Zoom = 3,
			Context = 4,
			Orbit = 5,
		}

		private DrawingPanel.PanelType panelType;

		/// <summary>
		/// Layout stage buffer: the layout drawn on a cleared background. Each later buffer starts
		/// as a copy of the one before it, so grafx1 to grafx4 form a cascade.
		/// </summary>
		private BufferedGraphics grafx1;

		/// <summary>
		/// Selection stage buffer: grafx1 copied in, with the selection drawn on top.
		/// </summary>
		private BufferedGraphics grafx2;

		/// <summary>
		/// Rubber-band stage buffer: grafx2 copied in, with the rubber band drawn on top.
		/// </summary>
		private BufferedGraphics grafx3;

		/// <summary>
		/// Final composite: grafx3 plus DrawWindow's overlay and the blink effect. This is what
		/// reaches the screen, and what is shown unchanged while painting is suspended by a
		/// progress bar, the layers dialog or parallel processing.
		/// </summary>
		private BufferedGraphics grafx4;

		/// <summary>
		/// Bitmaps from Document.CreateBlinkBitmap. They are rebuilt after each uncancelled
		/// selection redraw and faded in and out by DrawBlink. The line bitmap's size gives the
		/// source rectangle for both bitmaps.
		/// </summary>
		private Bitmap blinkBitmapOfLine;

		private Bitmap blinkBitmapOfPaint;

		/// <summary>
		/// Ticks every 100 ms only to invalidate the panel, so that DrawBlink can advance the fade.
		/// DrawBlink stops it again once either bitmap is missing.
		/// </summary>
		private System.Windows.Forms.Timer blinkTimer;

		/// <summary>
		/// Start of the current fade phase; DrawBlink measures the elapsed seconds from here.
		/// </summary>
		private DateTime blinkTime;

		/// <summary>
		/// True while the blink is fading in, false while it fades out.
		/// </summary>
		private bool blinkStateIsLighting;

		private bool mouseEnter;

		/// <summary>
		/// Button that is currently dragging, or None. Only one button is tracked at a time. A
		/// middle press during a left drag parks the left drag in the backup fields below, and the
		/// middle release restores it.
		/// </summary>
		private MouseButtons dragMouseButton;

		/// <summary>
		/// Location of the press that started the drag. Auto-scroll shifts it together with the
		/// content, so a range box keeps its anchor on the same paper spot.
		/// </summary>
		private Point mouseDownPoint;

		/// <summary>
		/// Last pointer position seen by OnMouseMove. Scroll drags move by the difference from it,
		/// and RepeatMouseMove replays it to the document.
		/// </summary>
		private Point mouseMovePoint;

		private MouseButtons dragMouseLeftButtonBackup;

		private Point mouseDownPointBackup;

		private Point mouseMovePointBackup;

		private DrawingPanel.MiddleButtonFlag middleButtonFlag;

		private DrawingPanel.RightButtonFlag rightButtonFlag;

		/// <summary>
		/// Rubber rectangle of a range zoom, in window pixels, drawn in magenta by DrawWindow. It
		/// is empty whenever no range box is shown.
		/// </summary>
		private Rectangle zoomRange;

		private ValleLia.Forms.Controls.ToolTip toolTip;

		private ValleLia.Drawing.Document document;

		/// <summary>
		/// Layout currently shown. Zero means none: OnPaint then only clears the panel, and the
		/// input handlers do nothing.
		/// </summary>
		private uint layoutID;

		/// <summary>
		/// Window position of the paper origin. Window X = scale × paper X + offset.X, and window Y
		/// = offset.Y − scale × paper Y, so paper Y grows upward on screen.
		/// </summary>
		private PointF offset;

		/// <summary>
		/// Window pixels per paper unit.
		/// </summary>
		private float scale;

		/// <summary>
		/// Screen pixels per millimetre, DpiX / 25.4 (96 DPI gives about 3.78). Ratio = scale /
		/// dpm, so a Ratio of 1 spans one screen millimetre per paper unit.
		/// </summary>
		private float dpm;

		/// <summary>
		/// Last visible paper rectangle for each layout ID. BackupDrawRange writes it, and
		/// RestoreDrawRange and the Restore zoom command read it back.
		/// </summary>
		private Dictionary<uint, RectangleF> drawRanges;

		private StackDrawRange stackDrawRange;

		/// <summary>
		/// Dirty flags for the buffer cascade. Setting an earlier stage also sets the later ones,
		/// and OnPaint clears each flag only after its stage finishes without being cancelled.
		/// </summary>
		private bool redrawRubber;

		private bool redrawSelect;

		private bool redrawLayout;

		/// <summary>
		/// False when a pending layout redraw must run to completion without interruption. OnPaint
		/// hands the InterruptPaint object to the document only while this is true, and sets it
		/// back to true after a completed paint.
		/// </summary>
		private bool redrawInterrupt;

		/// <summary>
		/// Non-null only while OnPaint runs. Its Cancel flag lets the redraw setters stop a running
		/// paint, and IsPainting reports whether it is set.
		/// </summary>
		private InterruptPaint interruptPaint;

		private Keys downModifierKeys;

		/// <summary>
		/// Delay in milliseconds before Document.MouseHover fires, after the pointer rests with no
		/// drag; zero or less disables hover.
		/// </summary>
		public int MouseHoverTime;

		/// <summary>
		/// When set, OnPaint frees all buffers and blink bitmaps and only clears the panel.
		/// </summary>
		public bool NoPaint;

		/// <summary>
		/// Set on panels made by CreateCaptureDrawingPanel. CaptureScale is then their scale
		/// divided by the source panel's scale.
		/// </summary>
		public bool CaptureMode;

		public float CaptureScale;

		/// <summary>
		/// Turned on by each mouse press. OnMouseHover auto-scrolls a drag that has left the client
		/// area only while this is true.
		/// </summary>
		public bool EnableAutoScroll;

		public uint ShowBackButtonViewportID;

		/// <summary>
		/// Has two jobs: hover notification while no button is held, and the repeating auto-scroll
		/// when a drag leaves the client area.
		/// </summary>
		private System.Windows.Forms.Timer mouseHoverTimer;

		private bool gestureEvent;

		private int gestureZoomArgument;

		private Point gestureZoomLocation;

		private MouseButtons gesturePanButton;

		public ValleLia.Drawing.Document Document
		{
			get
			{
				return this.document;
			}
			set
			{
				this.document = value;
			}
		}

		public StackDrawRange StackDrawRange
		{
			get
			{
				return this.stackDrawRange;
			}
		}

		public uint LayoutID
		{
			get
			{
				return this.layoutID;
			}
			set
			{
				// Saves the view of the outgoing layout under its own ID before switching. It then
				// shows the saved view of the new layout, or fits the whole sheet when none was
				// saved. Setting zero only triggers a redraw.
				this.BackupDrawRange();
				this.layoutID = value;
				if (value != 0u)
				{
					this.RestoreDrawRange();
				}
				else
				{
					this.OnChangedDrawRange(true);
				}
			}
		}

		public PointF Offset
		{
			get
			{
				return this.offset;
			}
		}

		public float Scale
		{
			get
			{
				return this.scale;
			}
		}

		public float Ratio
		{
			get
			{
				// Zoom factor relative to real size on screen. For example, a scale of 7.56 at 96
				// DPI gives about 2.0.
				return (float)((double)this.scale / (double)this.dpm);
			}
		}

		public float DPM
		{
			get
			{
				return this.dpm;
			}
		}

		public float RubberTextScale
		{
			get
			{
				// Grows with zoom: base = (Ratio − 1) / 3 + 1, clamped to 1..2, so any Ratio of 4
				// or more gives 2. The setting then adds 20% per positive step or removes 5% per
				// negative step. With setting 1 at Ratio 4 the result is 1.2 × 2 = 2.4, and with
				// setting −2 it is 0.9 × base.
				float baseScale = (float)(((double)this.Ratio - 1.0) / 3.0 + 1.0);
				if (baseScale < 1f)
				{
					baseScale = 1f;
				}
				else if (baseScale > 2f)
				{
					baseScale = 2f;
				}
				float settingStep;
				if (Application.DrawingSettings.RubberTextScale >= 0f)
				{
					settingStep = Application.DrawingSettings.RubberTextScale * 0.2f;
				}
				else
				{
					settingStep = Application.DrawingSettings.RubberTextScale * 0.05f;
				}
				return (float)(((double)settingStep + 1.0) * (double)baseScale);
			}
		}

		public bool IsViewportBar
		{
			get
			{
				return this.panelType == DrawingPanel.PanelType.ViewportBar;
			}
		}

		public bool IsZoomBar
		{
			get
			{
				return this.panelType == DrawingPanel.PanelType.ZoomBar;
			}
		}

		public bool IsPainting
		{
			get
			{
				return this.interruptPaint != null;
			}
		}

		public bool IsMouseEnter
		{
			get
			{
				return this.mouseEnter;
			}
		}

		public Point MouseMovePoint
		{
			get
			{
				return this.mouseMovePoint;
			}
		}

		public event EventHandler ChangedDrawRange;

		public DrawingPanel(DrawingPanel.PanelType type)
		{
			// If any step throws, the partly built control is disposed and the exception is
			// rethrown.
			try
			{
				this.panelType = type;
				this.stackDrawRange = new StackDrawRange();
				this.drawRanges = new Dictionary<uint, RectangleF>();
				this.toolTip = new ValleLia.Forms.Controls.ToolTip();
				this.mouseHoverTimer = new System.Windows.Forms.Timer();
				this.mouseHoverTimer.Tick += new EventHandler(this.OnMouseHover);
				this.blinkTimer = new System.Windows.Forms.Timer();
				this.blinkTimer.Interval = 100;
				this.blinkTimer.Tick += new EventHandler(this.OnBlinkTimer);
				using (Graphics graphics = this.CreateGraphics())
				{
					// dpm is read once from a temporary Graphics of this control and copied into
					// capture panels.
					this.dpm = (float)graphics.DpiX / 25.4f;
				}
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Only raises the flag. The drawing code checks it, and OnPaint then invalidates to start
		/// over.
		/// </summary>
		public void CancelPainting()
		{
			if (this.interruptPaint != null)
			{
				this.interruptPaint.Cancel = true;
			}
		}

		/// <summary>
		/// Cancels any running paint and dirties all three stages. The interrupt argument takes
		/// effect only when no layout redraw is pending, or when the pending one is still
		/// interruptible. Once a request asks for an uninterrupted redraw, later interruptible
		/// requests cannot undo that until a paint completes.
		/// </summary>
		public void SetRedrawLayout(bool interrupt)
		{
			this.CancelPainting();
			this.redrawRubber = true;
			this.redrawSelect = true;
			if (!this.redrawLayout)
			{
				this.redrawLayout = true;
				this.redrawInterrupt = interrupt;
			}
			else if (this.redrawInterrupt)
			{
				this.redrawInterrupt = interrupt;
			}
			base.Invalidate();
		}

		public void SetRedrawSelect()
		{
			// During a paint with a layout redraw still pending, nothing is cancelled. The
			// selection stage runs after the layout stage and redrawSelect is still set, so the
			// running paint will reach it anyway.
			if (this.interruptPaint != null)
			{
				if (this.redrawLayout)
				{
					return;
				}
				this.CancelPainting();
			}
			this.redrawRubber = true;
			this.redrawSelect = true;
			base.Invalidate();
		}

		public void SetRedrawRubber()
		{
			// Like SetRedrawSelect: a paint that still has to redraw the layout or the selection
			// will reach the rubber stage, so it is not cancelled.
			if (this.interruptPaint != null)
			{
				if (this.redrawLayout || this.redrawSelect)
				{
					return;
				}
				this.CancelPainting();
			}
			this.redrawRubber = true;
			base.Invalidate();
		}

		/// <summary>
		/// Repaints only the final composite, since no stage flag is set. It is skipped during a
		/// paint, because the running paint either rebuilds the composite or invalidates again.
		/// </summary>
		public void SetRedrawWindow()
		{
			if (this.interruptPaint == null)
			{
				base.Invalidate();
			}
		}

		/// <summary>
		/// Stores the visible paper rectangle under the current layout, overwriting any earlier
		/// entry. It does nothing when there is no layout.
		/// </summary>
		public void BackupDrawRange()
		{
			if (this.layoutID != 0u)
			{
				RectangleF drawRange = this.GetDrawRange();
				this.drawRanges[this.layoutID] = drawRange;
			}
		}

		/// <summary>
		/// Uses outside false, so the whole saved rectangle fits and is centred even if the window
		/// size has changed since it was saved. With nothing saved, the layout sheet is fitted
		/// instead.
		/// </summary>
		public void RestoreDrawRange()
		{
			if (this.drawRanges.ContainsKey(this.layoutID))
			{
				RectangleF drawRange = (RectangleF)this.drawRanges[this.layoutID];
				this.SetDrawRange(drawRange, false);
				return;
			}
			this.Full(false);
		}

		/// <summary>
		/// Fits paperRange into winRange. The width and height scales are compared, and the smaller
		/// is kept so the whole range stays visible, or the larger with outside so the window is
		/// filled. For 200×100 paper in an 800×600 window they are 4 and 6: 4 normally, 6 with
		/// outside. If one side has zero size the other side decides; if both do, the scale is 1.
		/// </summary>
		public void GetDrawRange(RectangleF paperRange, Rectangle winRange, bool outside, ref float scale, ref PointF offset)
		{
			float heightScale = 0f;
			if (paperRange.Width > 0f && winRange.Width > 0)
			{
				double winWidth = (double)winRange.Width;
				scale = (float)(winWidth / (double)paperRange.Width);
				if (paperRange.Height > 0f && winRange.Height > 0)
				{
					double windowHeight = (double)winRange.Height;
					heightScale = (float)(windowHeight / (double)paperRange.Height);
					if (outside)
					{
						if ((double)scale < (double)heightScale)
						{
							scale = heightScale;
						}
					}
					else if ((double)scale > (double)heightScale)
					{
						scale = heightScale;
					}
				}
			}
			else if (paperRange.Height > 0f && winRange.Height > 0)
			{
				double winHeight = (double)winRange.Height;
				scale = (float)(winHeight / (double)paperRange.Height);
			}
			else
			{
				scale = 1f;
			}
			// The scale is clamped through Ratio rather than directly, so the limits stay in
			// screen millimetres whatever the DPI.
			float dotsPerMm = this.dpm;
			float zoomRatio = (float)((double)scale / (double)dotsPerMm);
			if (zoomRatio > 999.99f)
			{
				zoomRatio = 999.99f;
			}
			else if (zoomRatio < 0.0001f)
			{
				zoomRatio = 0.0001f;
			}
			scale = (float)((double)dotsPerMm * (double)zoomRatio);
			// The offset puts the paper centre at the window centre, with paper Y negated.
			// Continuing the example with scale 4 and paperRange at (0, 0): offset.X = 400 − 4 ×
			// 100 = 0 and offset.Y = 300 + 4 × 50 = 500, so paper (100, 50) lands on window (400,
			// 300).
			int halfWidth = winRange.Width / 2;
			double centerX = (double)(winRange.X + halfWidth);
			double halfPaperWidth = (double)paperRange.Width * 0.5;
			double xc = (double)paperRange.X + halfPaperWidth;
			offset.X = (float)(centerX - (double)scale * xc);
			int halfHeight = winRange.Height / 2;
			double centerY = (double)(winRange.Y + halfHeight);
			double halfPaperHeight = (double)paperRange.Height * 0.5;
			double yc = -((double)paperRange.Y + halfPaperHeight);
			offset.Y = (float)(centerY - (double)scale * yc);
		}

		/// <summary>
		/// The whole client area converted to paper. The result's Y is its lower edge.
		/// </summary>
		public RectangleF GetDrawRange()
		{
			Rectangle winRange = new Rectangle(0, 0, base.Width, base.Height);
			return this.RectangleToPaper(winRange);
		}

		public void SetDrawRange(RectangleF paperRange, bool outside)
		{
			Rectangle winRange = new Rectangle(0, 0, base.Width, base.Height);
			this.SetDrawRange(paperRange, winRange, outside);
		}

		public void SetDrawRange(RectangleF paperRange, Rectangle winRange, bool outside)
		{
			float scale = 0f;
			PointF offset = default(PointF);
			this.GetDrawRange(paperRange, winRange, outside, ref scale, ref offset);
			this.SetDrawRange(scale, offset);
		}

		/// <summary>
		/// Applies the values without clamping. Callers that want the Ratio limits go through
		/// GetDrawRange first.
		/// </summary>
		public void SetDrawRange(float scale, PointF offset)
		{
			this.scale = scale;
			this.offset = offset;
			this.OnChangedDrawRange(true);
		}

		/// <summary>
		/// Computes the fit of the whole layout sheet without applying it. scale and offset stay as
		/// passed when no layout is set or the layout is missing.
		/// </summary>
		public void GetFullDrawRange(bool outside, ref float scale, ref PointF offset)
		{
			uint id = this.layoutID;
			if (id != 0u)
			{
				Layout layout = this.document.get_Layout(id);
                if (layout == null)
                {
                    return;
                }
				Rectangle winRange = new Rectangle(0, 0, base.Width, base.Height);
				RectangleF paperRange = new RectangleF(0f, 0f, layout.Size.Width, layout.Size.Height);
				this.GetDrawRange(paperRange, winRange, outside, ref scale, ref offset);
			}
		}

		public void Scroll(Point vector)
		{
			// Moves the content by vector window pixels (positive X moves it right) and tells the
			// document to move its shading by the opposite amount.
			this.offset.X = (float)((float)vector.X + (double)this.offset.X);
			this.offset.Y = (float)((float)vector.Y + (double)this.offset.Y);
			this.OnChangedDrawRange(true);
			Point point = new Point(-vector.X, -vector.Y);
			this.document.MoveShadingPosition(this, point);
		}

		/// <summary>
		/// Pins paperPoint under winPoint at the current scale.
		/// </summary>
		public void Scroll(Point winPoint, PointF paperPoint)
		{
			PointF scrollOffset = this.GetScrollOffset(winPoint, paperPoint);
			this.offset = scrollOffset;
			this.OnChangedDrawRange(true);
		}

		public void Scroll(PointF center)
		{
			// Centres the paper point center in the window at the current scale, using integer
			// halves of the size.
			double centerX = (double)((float)(base.Width / 2));
			double paperY = (double)(-(double)center.Y);
			double centerY = (double)((float)(base.Height / 2));
			double paperX = (double)center.X;
			this.offset.X = (float)(centerX - (double)this.scale * paperX);
			this.offset.Y = (float)(centerY - (double)this.scale * paperY);
			this.OnChangedDrawRange(true);
		}

		/// <summary>
		/// Solves the window mapping for the offset: offset.X = winX − scale × paperX and offset.Y
		/// = winY + scale × paperY.
		/// </summary>
		public PointF GetScrollOffset(Point winPoint, PointF paperPoint)
		{
			PointF result = default(PointF);
			double winX = (double)((float)winPoint.X);
			double paperX = (double)paperPoint.X;
			result.X = (float)(winX - (double)this.scale * paperX);
			double winY = (double)((float)winPoint.Y);
			double paperY = (double)(-(double)paperPoint.Y);
			result.Y = (float)(winY - (double)this.scale * paperY);
			return result;
		}

		/// <summary>
		/// value is the new offset.Y itself, as a scroll bar position. The shading gets old minus
		/// new, the same sign Scroll passes. The redraw is not interruptible, and unlike Scroll
		/// this does not raise ChangedDrawRange.
		/// </summary>
		public void VScroll(float value)
		{
			Point vector = new Point(0, (int)((double)this.offset.Y - (double)value));
			this.offset.Y = value;
			this.SetRedrawLayout(false);
			this.document.MoveShadingPosition(this, vector);
		}

		/// <summary>
		/// Horizontal counterpart of VScroll, with the same sign rules and the same
		/// non-interruptible redraw.
		/// </summary>
		public void HScroll(float value)
		{
			Point vector = new Point((int)((double)this.offset.X - (double)value), 0);
			this.offset.X = value;
			this.SetRedrawLayout(false);
			this.document.MoveShadingPosition(this, vector);
		}

		/// <summary>
		/// Backs up the current view first, so the Restore command can return to it.
		/// </summary>
		public void Zoom(RectangleF paperRange)
		{
			this.BackupDrawRange();
			this.SetDrawRange(paperRange, false);
		}

		/// <summary>
		/// Sets an absolute Ratio, clamped, while the paper point at the window centre stays fixed.
		/// The paper point under the centre is read before and after the scale change, and the
		/// offset is corrected by that drift times the new scale. Y is subtracted because paper Y
		/// is flipped.
		/// </summary>
		public void Zoom(float ratio)
		{
			Point point = new Point(base.Width / 2, base.Height / 2);
			PointF paperPointF = this.PointToPaper(point);
			if (ratio > 999.99f)
			{
				ratio = 999.99f;
			}
			else if (ratio < 0.0001f)
			{
				ratio = 0.0001f;
			}
			this.scale = (float)((double)this.dpm * (double)ratio);
			PointF paperPoint = this.PointToPaper(point);
			paperPoint.X = (float)((double)paperPoint.X - (double)paperPointF.X);
			paperPoint.Y = (float)((double)paperPoint.Y - (double)paperPointF.Y);
			double offsetX = (double)this.offset.X;
			double driftX = (double)paperPoint.X;
			this.offset.X = (float)((double)this.scale * driftX + offsetX);
			double offsetY = (double)this.offset.Y;
			double driftY = (double)paperPoint.Y;
			this.offset.Y = (float)(offsetY - (double)this.scale * driftY);
			this.OnChangedDrawRange(true);
		}

		/// <summary>
		/// Turns two corners into a normalised rectangle. It zooms only if at least one side
		/// reaches DpiHelper.ToDevice(8) pixels, so a click without a drag changes nothing.
		/// </summary>
		public void Zoom(Point point1, Point point2)
		{
			Rectangle winRange = default(Rectangle);
			if (point1.X < point2.X)
			{
				winRange.X = point1.X;
				winRange.Width = point2.X - point1.X;
			}
			else
			{
				winRange.X = point2.X;
				winRange.Width = point1.X - point2.X;
			}
			if (point1.Y < point2.Y)
			{
				winRange.Y = point1.Y;
				winRange.Height = point2.Y - point1.Y;
			}
			else
			{
				winRange.Y = point2.Y;
				winRange.Height = point1.Y - point2.Y;
			}
			int minSize = DpiHelper.ToDevice(8);
			if ((winRange.Height >= minSize) || (winRange.Width >= minSize))
			{
				this.BackupDrawRange();
				RectangleF paperRange = this.RectangleToPaper(winRange);
				this.SetDrawRange(paperRange, false);
			}
		}

		/// <summary>
		/// Multiplies the scale, clamps it through Ratio, then shifts the offset so the paper point
		/// under point stays there. With x0 the paper X before and x1 after, offset.X grows by
		/// scale × (x1 − x0), which equals point.X − scale × x0, exactly the offset that puts x0
		/// back under point.
		/// </summary>
		public void Zoom(Point point, float magnification)
		{
			PointF paperPointF = this.PointToPaper(point);
			this.scale = (float)((double)this.scale * (double)magnification);
			float dotsPerMm = this.dpm;
			float zoomRatio = (float)((double)this.scale / (double)dotsPerMm);
			if (zoomRatio > 999.99f)
			{
				zoomRatio = 999.99f;
			}
			else if (zoomRatio < 0.0001f)
			{
				zoomRatio = 0.0001f;
			}
			this.scale = (float)((double)dotsPerMm * (double)zoomRatio);
			PointF paperPoint = this.PointToPaper(point);
			paperPoint.X = (float)((double)paperPoint.X - (double)paperPointF.X);
			paperPoint.Y = (float)((double)paperPoint.Y - (double)paperPointF.Y);
			double offsetX = (double)this.offset.X;
			double driftX = (double)paperPoint.X;
			this.offset.X = (float)((double)this.scale * driftX + offsetX);
			double offsetY = (double)this.offset.Y;
			double driftY = (double)paperPoint.Y;
			this.offset.Y = (float)(offsetY - (double)this.scale * driftY);
			this.OnChangedDrawRange(true);
		}

		/// <summary>
		/// Fits the layout sheet from (0, 0) to its Size. It does nothing without a layout or when
		/// the layout is missing, and unlike Zoom it does not back up the view.
		/// </summary>
		public void Full(bool outside)
		{
			uint id = this.layoutID;
			if (id != 0u)
			{
				Layout layout = this.document.get_Layout(id);
				if (layout != null)
				{
					RectangleF paperRange = new RectangleF(0f, 0f, layout.Size.Width, layout.Size.Height);
					this.SetDrawRange(paperRange, outside);
				}
			}
		}

		/// <summary>
		/// Fits the union of the layout's entity range and every viewport range, padded by 1%. When
		/// neither gives a range, it falls back to the whole sheet.
		/// </summary>
		public void FullByEntities(bool outside)
		{
			uint id = this.layoutID;
			if (id != 0u)
			{
				Layout layout = this.document.get_Layout(id);
                if (layout == null)
                {
                    return;
                }
				RectangleF paperRange = default(RectangleF);
				bool hasRange = layout.DrawEntities.GetFitRange(1f, ref paperRange);
				if (hasRange)
				{
					// The entity range's Y is replaced by −(Y + Height) before the viewport ranges
					// are merged into it.
					paperRange.Y = (float)(-(float)(paperRange.Height + paperRange.Y));
				}
				foreach (Viewport current in layout.ViewportList.List)
				{
					if (hasRange)
					{
						paperRange = RectangleF.Union(paperRange, current.Range);
					}
					else
					{
						paperRange = current.Range;
						hasRange = true;
					}
				}
				if (hasRange)
				{
					// Pads 1% of each size in total, half on each side. A 200×100 range moves X by
					// −1 and Y by −0.5, and becomes 202×101.
					float padX = paperRange.Width * 0.01f;
					float padY = paperRange.Height * 0.01f;
					paperRange.X = (float)((double)paperRange.X - (double)padX * 0.5);
					paperRange.Y = (float)((double)paperRange.Y - (double)padY * 0.5);
					paperRange.Width = (float)((double)paperRange.Width + (double)padX);
					paperRange.Height = (float)((double)paperRange.Height + (double)padY);
					this.SetDrawRange(paperRange, outside);
				}
				else
				{
					RectangleF paperRange2 = new RectangleF(0f, 0f, layout.Size.Width, layout.Size.Height);
					this.SetDrawRange(paperRange2, outside);
				}
			}
		}

		public void ScrollCommand(string cmd)
		{
			if (this.layoutID != 0u)
			{
				// Ignored during right or middle drags. During a left drag the scroll happens, but
				// the document is not told the mouse left, so the drag continues.
				if (this.dragMouseButton == MouseButtons.None || this.dragMouseButton == MouseButtons.Left)
				{
					Point vector = default(Point);
					if (cmd == "Up")
					{
						// The step is the panel size divided by StaticSettings.ScrollRatio, using
						// integer division; a 600-pixel height with a ratio of 10 moves 60 pixels.
						// Up gives a positive Y, pushing the content down so that higher paper
						// comes into view.
						vector.Y = base.Height / Application.StaticSettings.ScrollRatio;
					}
					else if (cmd == "Down")
					{
						vector.Y = -(base.Height / Application.StaticSettings.ScrollRatio);
					}
					else if (cmd == "Left")
					{
						vector.X = base.Width / Application.StaticSettings.ScrollRatio;
					}
					else
					{
						// Any command other than the four directions is ignored.
						if (!(cmd == "Right"))
						{
							return;
						}
						vector.X = -(base.Width / Application.StaticSettings.ScrollRatio);
					}
					if (this.dragMouseButton != MouseButtons.Left)
					{
						this.document.MouseLeave(this);
					}
					this.Scroll(vector);
				}
			}
		}

		public void ZoomCommand(string cmd)
		{
			if (this.layoutID != 0u)
			{
				// The named commands are tried in turn. Any other text is parsed as a percentage,
				// so "150" sets Ratio 1.5, and a result of zero or less is ignored.
				if (this.dragMouseButton == MouseButtons.None)
				{
					if (cmd == "Fit")
					{
						this.document.MouseLeave(this);
						this.Full(false);
						return;
					}
					if (cmd == "OutFit")
					{
						this.document.MouseLeave(this);
						this.Full(true);
						return;
					}
					if (cmd == "EntitiesFit")
					{
						this.document.MouseLeave(this);
						this.FullByEntities(false);
						return;
					}
					if (cmd == "Restore")
					{
						this.document.MouseLeave(this);
						this.RestoreDrawRange();
						return;
					}
					if (cmd == "Up")
					{
						Point point = new Point(base.Width / 2, base.Height / 2);
						this.document.MouseLeave(this);
						this.Zoom(point, Application.StaticSettings.ZoomRatio);
						return;
					}
					if (cmd == "Down")
					{
						Point point2 = new Point(base.Width / 2, base.Height / 2);
						this.document.MouseLeave(this);
						// Down divides by the same ratio, so Up followed by Down returns to the
						// starting scale apart from rounding, unless a clamp was hit.
						float magnification = (float)(1.0 / Application.StaticSettings.ZoomRatio);
						this.Zoom(point2, magnification);
						return;
					}
					if (cmd == "Set")
					{
						// Set opens the dialog without calling MouseLeave, and applies the entered
						// percentage only when the dialog returns OK.
						ZoomSettingDialog zoomSettingDialog = new ZoomSettingDialog();
						if (Application.ModalDialog.Show(zoomSettingDialog) == DialogResult.OK)
						{
							this.Zoom((float)zoomSettingDialog.ZoomRatio / 100f);
						}
						return;
					}
					float single = StringConvert.ToSingle(cmd);
					if (single > 0f)
					{
						this.document.MouseLeave(this);
						this.Zoom(single / 100f);
						return;
					}
				}
				else if (this.dragMouseButton == MouseButtons.Left)
				{
					if (cmd == "Up")
					{
						Point point3 = new Point(base.Width / 2, base.Height / 2);
						this.Zoom(point3, Application.StaticSettings.ZoomRatio);
						return;
					}
					if (cmd == "Down")
					{
						Point point4 = new Point(base.Width / 2, base.Height / 2);
						float magnification2 = (float)(1.0 / Application.StaticSettings.ZoomRatio);
						this.Zoom(point4, magnification2);
					}
				}
			}
		}

		public PointF PointToPaper(Point point)
		{
			PointF point2 = (PointF)point;
			return this.PointToPaperF(point2);
		}

		/// <summary>
		/// Inverse of PointToWindowF: x = (winX − offset.X) / scale and y = −(winY − offset.Y) /
		/// scale. With offset (0, 500) and scale 4, window (400, 300) maps to paper (100, 50).
		/// </summary>
		public PointF PointToPaperF(PointF point)
		{
			double dy = (double)point.Y - (double)this.offset.Y;
			float y = (float)(-(float)(dy / (double)this.scale));
			double dx = (double)point.X - (double)this.offset.X;
			return new PointF((float)(dx / (double)this.scale), y);
		}

		/// <summary>
		/// Rounds to the nearest pixel.
		/// </summary>
		public Point PointToWindow(PointF point)
		{
			return Point.Round(this.PointToWindowF(point));
		}

		public PointF PointToWindowF(PointF point)
		{
			double winY = (double)this.offset.Y - (double)this.scale * (double)point.Y;
			double offsetX = (double)this.offset.X;
			double paperX = (double)point.X;
			return new PointF((float)((double)this.scale * paperX + offsetX), (float)winY);
		}

		public RectangleF RectangleToPaper(Rectangle rectangle)
		{
			RectangleF rectangle2 = (RectangleF)rectangle;
			return this.RectangleToPaperF(rectangle2);
		}

		/// <summary>
		/// The window rectangle's top-left becomes the paper top edge. Subtracting the converted
		/// height moves Y to the lower edge, so paper rectangles here carry their lower edge in Y.
		/// </summary>
		public RectangleF RectangleToPaperF(RectangleF rectangle)
		{
			RectangleF result = default(RectangleF);
			PointF location = rectangle.Location;
			PointF location2 = this.PointToPaperF(location);
			result.Location = location2;
			double width = (double)rectangle.Width;
			result.Width = (float)(width / (double)this.scale);
			double rectHeight = (double)rectangle.Height;
			result.Height = (float)(rectHeight / (double)this.scale);
			double topY = (double)result.Y;
			result.Y = (float)(topY - (double)result.Height);
			return result;
		}

		public Rectangle RectangleToWindow(RectangleF rectangle)
		{
			return Rectangle.Round(this.RectangleToWindowF(rectangle));
		}

		/// <summary>
		/// Reverse of RectangleToPaperF. Applying the Y mapping to the lower edge gives its window
		/// row, and subtracting the scaled height gives the top. Paper (0, 0, 200, 100) at scale 4
		/// with offset (0, 500) becomes window (0, 100, 800, 400).
		/// </summary>
		public RectangleF RectangleToWindowF(RectangleF rectangle)
		{
			RectangleF result = default(RectangleF);
			double winY = (double)this.offset.Y - (double)this.scale * (double)rectangle.Y;
			double offsetX = (double)this.offset.X;
			double paperX = (double)rectangle.X;
			PointF location = new PointF((float)((double)this.scale * paperX + offsetX), (float)winY);
			result.Location = location;
			double width = (double)rectangle.Width;
			result.Width = (float)((double)this.scale * width);
			double rectHeight = (double)rectangle.Height;
			result.Height = (float)((double)this.scale * rectHeight);
			double bottomY = (double)result.Y;
			result.Y = (float)(bottomY - (double)result.Height);
			return result;
		}

		/// <summary>
		/// The tool tip is null after ReleaseResources, so both tool tip methods check it first.
		/// </summary>
		public void ShowToolTip(string text)
		{
			if (this.toolTip != null)
			{
				this.toolTip.Show(text);
			}
		}

		public void HideToolTip()
		{
			if (this.toolTip != null)
			{
				this.toolTip.Hide();
			}
		}

		/// <summary>
		/// Replays the stored pointer position to the document as if the mouse had moved;
		/// ProcessKey calls it after commands. An idle panel re-arms the hover timer, and a left
		/// drag sends MouseLeftDrag. Refresh paints at once rather than waiting for the message
		/// queue.
		/// </summary>
		public void RepeatMouseMove()
		{
			if (this.mouseHoverTimer.Enabled)
			{
				this.mouseHoverTimer.Stop();
			}
			if (this.mouseEnter)
			{
				if (this.dragMouseButton == MouseButtons.None)
				{
					this.document.MouseMove(this, this.mouseMovePoint);
					int mouseHoverTime = this.MouseHoverTime;
					if (mouseHoverTime > 0)
					{
						this.mouseHoverTimer.Interval = mouseHoverTime;
						this.mouseHoverTimer.Start();
					}
				}
				else if (this.dragMouseButton == MouseButtons.Left)
				{
					this.document.MouseLeftDrag(this, this.mouseMovePoint);
				}
				this.SetCursor(this.mouseMovePoint, SetCursorMouseEvent.Move);
				base.Refresh();
			}
		}

		/// <summary>
		/// Drops the drag without telling the document the button was released, then replays the
		/// pointer as an idle move.
		/// </summary>
		public void ResetMouseDrag()
		{
			this.dragMouseButton = MouseButtons.None;
			this.RepeatMouseMove();
		}

		/// <summary>
		/// Runs the leave logic, including ending any drag, only if the pointer is still counted as
		/// inside.
		/// </summary>
		public void CompulsoryMouseLeave()
		{
			if (this.mouseEnter)
			{
				this.OnMouseLeave(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Draws the document's window overlay, then the range-zoom rectangle if one is shown.
		/// </summary>
		public void DrawWindow(Graphics graphics)
		{
			if (this.document != null)
			{
				this.document.DrawWindow(this, graphics);
				if (!this.zoomRange.IsEmpty)
				{
					graphics.DrawRectangle(Pens.Magenta, this.zoomRange);
				}
			}
		}

		/// <summary>
		/// Fades the blink bitmaps in over the Blink1 parameter in seconds (default 0.5). The phase
		/// then lasts Blink2 seconds longer (default 0.2) before the direction flips. The first
		/// call only starts the timer and draws nothing. With the defaults, 0.25 s into a fade-in
		/// gives opacity 0.5; at 0.7 s the phase flips, and the fade-out starts from full.
		/// </summary>
		public void DrawBlink(Graphics graphics)
		{
			if (this.document != null && this.blinkBitmapOfLine != null && this.blinkBitmapOfPaint != null)
			{
				string key = "Blink1";
				float single = Application.Parameters.GetSingle(key, 0.5f);
				string key2 = "Blink2";
				float single2 = Application.Parameters.GetSingle(key2, 0.2f);
				string key3 = "Blink3";
				float single3 = Application.Parameters.GetSingle(key3, 0.3f);
				if (!this.blinkTimer.Enabled)
				{
					this.blinkTime = DateTime.Now;
					this.blinkTimer.Start();
					this.blinkStateIsLighting = true;
				}
				else
				{
					TimeSpan t = DateTime.Now - this.blinkTime;
					float single4 = (float)t.TotalSeconds;
					float opacity = (float)((double)single4 / (double)single);
					if (opacity > 1f)
					{
						opacity = 1f;
					}
					if (!this.blinkStateIsLighting)
					{
						opacity = (float)(1.0 - (double)opacity);
					}
					if ((double)single4 >= (double)single2 + (double)single)
					{
						this.blinkTime = DateTime.Now;
						this.blinkStateIsLighting = !this.blinkStateIsLighting;
					}
					if (opacity != 0f)
					{
						// Matrix33 scales alpha. The paint bitmap is drawn at half the opacity,
						// then the line bitmap at full opacity. When Blink3 is positive, four more
						// copies at opacity × Blink3, shifted one pixel right, left, down and up,
						// thicken the lines. clientRectangle ends back at its origin.
						using (ImageAttributes imageAttributes = new ImageAttributes())
						{
							ColorMatrix colorMatrix = new ColorMatrix();
							colorMatrix.Matrix00 = 1f;
							colorMatrix.Matrix11 = 1f;
							colorMatrix.Matrix22 = 1f;
							colorMatrix.Matrix33 = opacity * 0.5f;
							colorMatrix.Matrix44 = 1f;
							Rectangle clientRectangle = base.ClientRectangle;
							imageAttributes.SetColorMatrix(colorMatrix);
							graphics.DrawImage(this.blinkBitmapOfPaint, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
							colorMatrix.Matrix33 = opacity;
							imageAttributes.SetColorMatrix(colorMatrix);
							graphics.DrawImage(this.blinkBitmapOfLine, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
							if (single3 > 0f)
							{
								colorMatrix.Matrix33 = (float)((double)opacity * (double)single3);
								imageAttributes.SetColorMatrix(colorMatrix);
								clientRectangle.X++;
								graphics.DrawImage(this.blinkBitmapOfLine, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
								clientRectangle.X -= 2;
								graphics.DrawImage(this.blinkBitmapOfLine, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
								clientRectangle.X++;
								clientRectangle.Y++;
								graphics.DrawImage(this.blinkBitmapOfLine, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
								clientRectangle.Y -= 2;
								graphics.DrawImage(this.blinkBitmapOfLine, clientRectangle, 0, 0, this.blinkBitmapOfLine.Width, this.blinkBitmapOfLine.Height, GraphicsUnit.Pixel, imageAttributes);
								clientRectangle.Y++;
							}
						}
					}
				}
			}
			else
			{
				// Without the bitmaps there is nothing to animate, so the invalidating timer
				// stops.
				this.blinkTimer.Stop();
			}
		}

		/// <summary>
		/// Builds an off-screen panel of bitmapSize with this panel's layout, type and DPI, then
		/// fits paperRange with outside true so the bitmap is filled. CaptureScale says how much
		/// larger its scale is; a view at scale 4 captured at scale 12 gives 3. Its Document is not
		/// set here, and the caller receives and owns the new control.
		/// </summary>
		public DrawingPanel CreateCaptureDrawingPanel(RectangleF paperRange, Size bitmapSize)
		{
			DrawingPanel drawingPanel = new DrawingPanel(this.panelType);
			drawingPanel.layoutID = this.layoutID;
			drawingPanel.offset = this.offset;
			drawingPanel.scale = this.scale;
			drawingPanel.dpm = this.dpm;
			drawingPanel.SetBounds((int)((double)paperRange.X), (int)((double)paperRange.Y), bitmapSize.Width, bitmapSize.Height);
			Rectangle winRange = default(Rectangle);
			winRange.X = 0;
			winRange.Y = 0;
			winRange.Width = bitmapSize.Width;
			winRange.Height = bitmapSize.Height;
			drawingPanel.SetDrawRange(paperRange, winRange, true);
			drawingPanel.CaptureMode = true;
			drawingPanel.CaptureScale = (float)((double)drawingPanel.scale / (double)this.scale);
			return drawingPanel;
		}

		/// <summary>
		/// Middle-drag modes take priority over right-drag modes. Only when both are None does the
		/// document choose the cursor.
		/// </summary>
		private void SetCursor(Point point, SetCursorMouseEvent mouseEvent)
		{
			DrawingPanel.MiddleButtonFlag middleMode = this.middleButtonFlag;
			if (middleMode == DrawingPanel.MiddleButtonFlag.Scroll)
			{
				this.Cursor = Application.Cursors["NoMove2D"];
				return;
			}
			if (middleMode == DrawingPanel.MiddleButtonFlag.ViewScroll)
			{
				this.Cursor = Application.Cursors["NoMove2D"];
				return;
			}
			if (middleMode == DrawingPanel.MiddleButtonFlag.Range)
			{
				this.Cursor = Application.Cursors["Cross"];
				return;
			}
			DrawingPanel.RightButtonFlag rightMode = this.rightButtonFlag;
			if (rightMode == DrawingPanel.RightButtonFlag.Scroll)
			{
				this.Cursor = Application.Cursors["NoMove2D"];
				return;
			}
			if (rightMode == DrawingPanel.RightButtonFlag.Range)
			{
				this.Cursor = Application.Cursors["Cross"];
				return;
			}
			if (rightMode == DrawingPanel.RightButtonFlag.Zoom)
			{
				this.Cursor = Application.Cursors["SizeNS"];
				return;
			}
			if (rightMode == DrawingPanel.RightButtonFlag.Context)
			{
				this.Cursor = Application.Cursors["Default"];
				return;
			}
			if (rightMode == DrawingPanel.RightButtonFlag.Orbit)
			{
				this.Cursor = Application.Cursors["Orbit"];
				return;
			}
			this.document.SetCursor(this, point, mouseEvent);
		}

		/// <summary>
		/// Hides the range box and repaints so it disappears.
		/// </summary>
		private void ResetZoomRange()
		{
			this.zoomRange = Rectangle.Empty;
			base.Invalidate();
		}

		/// <summary>
		/// Normalises the two corners. The rectangle is emptied while both sides are under
		/// DpiHelper.ToDevice(8), the same threshold Zoom(Point, Point) uses, so the box appears
		/// only for a drag large enough to zoom.
		/// </summary>
		private void SetZoomRange(Point point1, Point point2)
		{
			if (point1.X < point2.X)
			{
				this.zoomRange.X = point1.X;
				this.zoomRange.Width = point2.X - point1.X;
			}
			else
			{
				this.zoomRange.X = point2.X;
				this.zoomRange.Width = point1.X - point2.X;
			}
			if (point1.Y < point2.Y)
			{
				this.zoomRange.Y = point1.Y;
				this.zoomRange.Height = point2.Y - point1.Y;
			}
			else
			{
				this.zoomRange.Y = point2.Y;
				this.zoomRange.Height = point1.Y - point2.Y;
			}
			int minSize = DpiHelper.ToDevice(8);
			if (this.zoomRange.Height < minSize && this.zoomRange.Width < minSize)
			{
				this.zoomRange = Rectangle.Empty;
			}
			base.Invalidate();
		}

		/// <summary>
		/// Every view change funnels through here: mark all stages dirty, then notify the
		/// ChangedDrawRange subscribers.
		/// </summary>
		private void OnChangedDrawRange(bool interrupt)
		{
			this.SetRedrawLayout(interrupt);
			EventHandler changedDrawRange = this.ChangedDrawRange;
			if (changedDrawRange != null)
			{
				changedDrawRange(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Pan gestures are registered per window handle, so registration follows handle creation
		/// and is released before the handle is destroyed.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Application.TouchWindow.RegisterGestureEvent(this, Application.TouchWindow.GestureType.Pan);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.TouchWindow.ReleaseGestureEvent(this);
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Keys that ProcessKey handles are consumed before normal key dispatch.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (this.ProcessKey(keyData))
			{
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected bool ProcessKey(Keys keyData)
		{
			// When this panel's document is not the active one, the key goes to the active
			// document's active panel, so shortcuts act where the user is working.
			ValleLia.Tools.Document activeDocument = Application.MainForm.GetActiveDocument();
			if (activeDocument != this.document)
			{
				Document document = activeDocument as Document;
				if (document != null && document.ActiveDrawingPanel != null)
				{
					return document.ActiveDrawingPanel.ProcessKey(keyData);
				}
				return false;
			}
			else
			{
				// Escape during a drag fakes a leave and re-enter, which ends the drag through
				// OnMouseLeave. Without a drag it runs the document's escape command.
				if (keyData == Keys.Escape)
				{
					if (this.dragMouseButton != MouseButtons.None)
					{
						if (this.mouseEnter)
						{
							this.OnMouseLeave(EventArgs.Empty);
							this.OnMouseEnter(EventArgs.Empty);
						}
					}
					else
					{
						this.document.OnCommand(this.document.GetEscapeKeyCommand());
					}
					this.RepeatMouseMove();
					return true;
				}
				// Back and Clear during a drag only cancel the drag, like Escape does. Any other
				// mapped command runs even mid-drag.
				string text = Application.ShortcutKeys[keyData];
				if (!string.IsNullOrEmpty(text))
				{
					if (text == "Cmd.Operation.Back" || text == "Cmd.Operation.Clear")
					{
						if (this.dragMouseButton != MouseButtons.None)
						{
							if (this.mouseEnter)
							{
								this.OnMouseLeave(EventArgs.Empty);
								this.OnMouseEnter(EventArgs.Empty);
							}
							return true;
						}
					}
					this.document.OnCommand(text);
					this.RepeatMouseMove();
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Left empty on purpose, since OnPaint fills the client area itself, either by clearing it
		/// or by rendering a full-size buffer.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			// A size or layout change drops every buffer and blink bitmap, so the next paint
			// reallocates them at the new size and redraws every stage. The request passes false,
			// so that first redraw cannot be interrupted.
			base.OnLayout(e);
			if (this.interruptPaint == null)
			{
				if (this.grafx1 != null)
				{
					this.grafx1.Dispose();
					this.grafx1 = null;
				}
				if (this.grafx2 != null)
				{
					this.grafx2.Dispose();
					this.grafx2 = null;
				}
				if (this.grafx3 != null)
				{
					this.grafx3.Dispose();
					this.grafx3 = null;
				}
				if (this.grafx4 != null)
				{
					this.grafx4.Dispose();
					this.grafx4 = null;
				}
				if (this.blinkBitmapOfLine != null)
				{
					this.blinkBitmapOfLine.Dispose();
					this.blinkBitmapOfLine = null;
				}
				if (this.blinkBitmapOfPaint != null)
				{
					this.blinkBitmapOfPaint.Dispose();
					this.blinkBitmapOfPaint = null;
				}
			}
			else
			{
				this.grafx1 = null;
				this.grafx2 = null;
				this.grafx3 = null;
				this.grafx4 = null;
				this.blinkBitmapOfLine = null;
				this.blinkBitmapOfPaint = null;
			}
			this.OnChangedDrawRange(false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A paint request that arrives while another is running is ignored; the running one
			// either finishes or invalidates again.
			if (this.interruptPaint != null)
			{
				return;
			}
			if (this.NoPaint)
			{
				if (this.grafx1 != null)
				{
					this.grafx1.Dispose();
					this.grafx1 = null;
				}
				if (this.grafx2 != null)
				{
					this.grafx2.Dispose();
					this.grafx2 = null;
				}
				if (this.grafx3 != null)
				{
					this.grafx3.Dispose();
					this.grafx3 = null;
				}
				if (this.grafx4 != null)
				{
					this.grafx4.Dispose();
					this.grafx4 = null;
				}
				if (this.blinkBitmapOfLine != null)
				{
					this.blinkBitmapOfLine.Dispose();
					this.blinkBitmapOfLine = null;
				}
				if (this.blinkBitmapOfPaint != null)
				{
					this.blinkBitmapOfPaint.Dispose();
					this.blinkBitmapOfPaint = null;
				}
				// Viewport and zoom bars show blank paper, while normal panels show the workspace
				// colour.
				System.Drawing.Color background;
				if (!this.IsViewportBar && !this.IsZoomBar)
				{
					background = System.Drawing.SystemColors.AppWorkspace;
				}
				else
				{
					background = Application.SystemColors.Paper;
				}
				e.Graphics.Clear(background);
				return;
			}
			base.OnPaint(e);
			// With no layout or no area there is nothing to draw, and the buffers are kept.
			if (this.layoutID == 0u || base.Width <= 0 || base.Height <= 0)
			{
				System.Drawing.Color background;
				if (!this.IsViewportBar && !this.IsZoomBar)
				{
					background = System.Drawing.SystemColors.AppWorkspace;
				}
				else
				{
					background = Application.SystemColors.Paper;
				}
				e.Graphics.Clear(background);
				return;
			}
			// While a progress bar, the layers dialog or parallel processing is active, the last
			// composite in grafx4 is shown without drawing. The first two register this panel to
			// be invalidated later, while parallel processing makes the panel keep invalidating
			// itself until it ends.
			if (Application.ProgressBar.Enabled)
			{
				if (this.grafx4 != null)
				{
					this.grafx4.Render(e.Graphics);
				}
				else
				{
					e.Graphics.Clear(System.Drawing.SystemColors.AppWorkspace);
				}
				Application.ProgressBar.SetInvalidateControl(this);
				return;
			}
			if (Application.FormManager.ShowLayersSettingDialog)
			{
				if (this.grafx4 != null)
				{
					this.grafx4.Render(e.Graphics);
				}
				else
				{
					e.Graphics.Clear(System.Drawing.SystemColors.AppWorkspace);
				}
				Application.FormManager.SetInvalidateControl(this);
				return;
			}
			if (Application.ParallelProcessing.Enabled)
			{
				if (this.grafx4 != null)
				{
					this.grafx4.Render(e.Graphics);
				}
				else
				{
					e.Graphics.Clear(System.Drawing.SystemColors.AppWorkspace);
				}
				base.Invalidate();
				return;
			}
			this.document.RefreshUpdateDrawEntity(this.layoutID);
			int width = base.Width;
			int height = base.Height;
			if (width <= 0 || height <= 0)
			{
				return;
			}
			Stopwatch stopwatch = null;
			if (Application.Debug && Application.get_Debug("PaintTime"))
			{
				stopwatch = new Stopwatch();
				stopwatch.Start();
			}
			// A missing buffer forces its own stage and every later stage to redraw. grafx4 needs
			// no flag, because it is rebuilt on every completed paint.
			if (this.grafx1 == null)
			{
				Rectangle targetRectangle = new Rectangle(0, 0, width, height);
				this.grafx1 = BufferedGraphicsManager.Current.Allocate(e.Graphics, targetRectangle);
				RectangleF clipRange = new RectangleF(0f, 0f, (float)width, (float)height);
				this.grafx1.Graphics.SetClip(clipRange);
				this.grafx1.Graphics.CompositingMode = CompositingMode.SourceOver;
				this.redrawLayout = true;
				this.redrawSelect = true;
				this.redrawRubber = true;
			}
			if (this.grafx2 == null)
			{
				Rectangle targetRectangle2 = new Rectangle(0, 0, width, height);
				this.grafx2 = BufferedGraphicsManager.Current.Allocate(e.Graphics, targetRectangle2);
				RectangleF clipRange2 = new RectangleF(0f, 0f, (float)width, (float)height);
				this.grafx2.Graphics.SetClip(clipRange2);
				this.grafx2.Graphics.CompositingMode = CompositingMode.SourceOver;
				this.redrawSelect = true;
				this.redrawRubber = true;
			}
			if (this.grafx3 == null)
			{
				Rectangle targetRectangle3 = new Rectangle(0, 0, width, height);
				this.grafx3 = BufferedGraphicsManager.Current.Allocate(e.Graphics, targetRectangle3);
				RectangleF clipRange3 = new RectangleF(0f, 0f, (float)width, (float)height);
				this.grafx3.Graphics.SetClip(clipRange3);
				this.grafx3.Graphics.CompositingMode = CompositingMode.SourceOver;
				this.redrawRubber = true;
			}
			if (this.grafx4 == null)
			{
				Rectangle targetRectangle4 = new Rectangle(0, 0, width, height);
				this.grafx4 = BufferedGraphicsManager.Current.Allocate(e.Graphics, targetRectangle4);
				RectangleF clipRange4 = new RectangleF(0f, 0f, (float)width, (float)height);
				this.grafx4.Graphics.SetClip(clipRange4);
				this.grafx4.Graphics.CompositingMode = CompositingMode.SourceOver;
			}
			// Created for each paint and dropped at the end. The document drawing calls receive it
			// only while redrawInterrupt is true, and null otherwise, so those calls cannot be
			// cancelled.
			this.interruptPaint = new InterruptPaint();
			this.interruptPaint.FlushClock = 100;
			this.interruptPaint.DrawingPanel = this;
			this.interruptPaint.PaintGraphics = e.Graphics;
			this.interruptPaint.TempBufferedGraphics = this.grafx4;
			if (this.redrawLayout)
			{
				Stopwatch stopwatch2 = null;
				if (Application.Debug && Application.get_Debug("RedrawTime"))
				{
					stopwatch2 = new Stopwatch();
					stopwatch2.Start();
				}
				this.interruptPaint.DrawBufferedGraphics = this.grafx1;
				if (this.IsViewportBar)
				{
					System.Drawing.Color paper = Application.SystemColors.Paper;
					this.grafx1.Graphics.Clear(paper);
				}
				else
				{
					System.Drawing.Color paperBackground = Application.SystemColors.PaperBackground;
					this.grafx1.Graphics.Clear(paperBackground);
				}
				InterruptPaint interruptPaint;
				if (this.redrawInterrupt)
				{
					interruptPaint = this.interruptPaint;
				}
				else
				{
					interruptPaint = null;
				}
				this.document.DrawLayout(this, this.grafx1.Graphics, interruptPaint);
				// The flag is cleared only if drawing was not cancelled, so a cancelled layout
				// stage runs again on the next paint.
				if (!this.interruptPaint.Cancel)
				{
					this.redrawLayout = false;
				}
				if (stopwatch2 != null)
				{
					stopwatch2.Stop();
					if (Application.Debug)
					{
						Application.Message.Debug("RedrawTime", string.Format("RedrawTime : {0}ms({1})", stopwatch2.ElapsedMilliseconds, stopwatch2.Elapsed));
					}
				}
			}
			// Starts from a copy of the finished layout buffer. After an uncancelled selection
			// draw, the blink bitmaps are rebuilt: one for lines (false) and one for paint (true).
			if (this.redrawSelect && !this.interruptPaint.Cancel)
			{
				this.grafx1.Render(this.grafx2.Graphics);
				this.interruptPaint.DrawBufferedGraphics = this.grafx2;
				InterruptPaint interruptPaint2;
				if (this.redrawInterrupt)
				{
					interruptPaint2 = this.interruptPaint;
				}
				else
				{
					interruptPaint2 = null;
				}
				this.document.DrawSelect(this, this.grafx2.Graphics, interruptPaint2);
				if (!this.interruptPaint.Cancel)
				{
					if (this.blinkBitmapOfLine != null)
					{
						this.blinkBitmapOfLine.Dispose();
					}
					if (this.blinkBitmapOfPaint != null)
					{
						this.blinkBitmapOfPaint.Dispose();
					}
					InterruptPaint interruptPaint3;
					if (this.redrawInterrupt)
					{
						interruptPaint3 = this.interruptPaint;
					}
					else
					{
						interruptPaint3 = null;
					}
					this.blinkBitmapOfLine = this.document.CreateBlinkBitmap(this, this.grafx2.Graphics, interruptPaint3, false);
					InterruptPaint interruptPaint4;
					if (this.redrawInterrupt)
					{
						interruptPaint4 = this.interruptPaint;
					}
					else
					{
						interruptPaint4 = null;
					}
					this.blinkBitmapOfPaint = this.document.CreateBlinkBitmap(this, this.grafx2.Graphics, interruptPaint4, true);
					if (!this.interruptPaint.Cancel)
					{
						this.redrawSelect = false;
					}
				}
			}
			// Starts from a copy of the selection buffer, then the rubber band is drawn on top.
			if (this.redrawRubber && !this.interruptPaint.Cancel)
			{
				this.grafx2.Render(this.grafx3.Graphics);
				this.interruptPaint.DrawBufferedGraphics = this.grafx3;
				InterruptPaint interruptPaint5;
				if (this.redrawInterrupt)
				{
					interruptPaint5 = this.interruptPaint;
				}
				else
				{
					interruptPaint5 = null;
				}
				this.document.DrawRubber(this, this.grafx3.Graphics, interruptPaint5);
				if (!this.interruptPaint.Cancel)
				{
					this.redrawRubber = false;
				}
			}
			// If any stage was cancelled, nothing reaches the screen in this pass, and the panel
			// invalidates itself to try again. Otherwise the composite is rebuilt and
			// redrawInterrupt is re-armed for later requests.
			if (this.interruptPaint.Cancel)
			{
				base.Invalidate();
			}
			else
			{
				this.redrawInterrupt = true;
				this.grafx3.Render(this.grafx4.Graphics);
				this.DrawWindow(this.grafx4.Graphics);
				this.DrawBlink(this.grafx4.Graphics);
				this.grafx4.Render(e.Graphics);
			}
			if (stopwatch != null)
			{
				stopwatch.Stop();
				if (Application.Debug)
				{
					Application.Message.Debug("PaintTime", string.Format("PaintTime : {0}ms({1})", stopwatch.ElapsedMilliseconds, stopwatch.Elapsed));
				}
			}
			// Marks painting as finished, so IsPainting turns false and the redraw setters go back
			// to plain invalidation.
			this.interruptPaint = null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Every press re-enables auto-scroll and stops any pending hover. Nothing happens
			// unless the panel has a parent form and a layout.
			this.EnableAutoScroll = true;
			if (this.mouseHoverTimer.Enabled)
			{
				this.mouseHoverTimer.Stop();
			}
			if (this.ParentForm != null)
			{
				this.ParentForm.Activate();
				if (this.layoutID != 0u)
				{
					Point location = e.Location;
					this.document.SetCurrentViewport(this, location);
					// A second button pressed during a drag does not start a new drag. Right
					// during a left drag goes to the document. Middle during a left drag parks the
					// left drag in the backup fields and starts a middle scroll.
					if (this.dragMouseButton != MouseButtons.None)
					{
						if (this.dragMouseButton == MouseButtons.Left && e.Button == MouseButtons.Right)
						{
							Point location2 = e.Location;
							this.document.MouseLeftDragingRightDown(this, location2);
						}
						else if (this.dragMouseButton == MouseButtons.Left && e.Button == MouseButtons.Middle)
						{
							this.dragMouseLeftButtonBackup = this.dragMouseButton;
							this.mouseDownPointBackup = this.mouseDownPoint;
							this.mouseMovePointBackup = this.mouseMovePoint;
							this.dragMouseButton = e.Button;
							this.mouseDownPoint = e.Location;
							this.mouseMovePoint = e.Location;
							this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.Scroll;
						}
						Point point = e.Location;
						this.SetCursor(point, SetCursorMouseEvent.Down);
						return;
					}
					this.dragMouseButton = e.Button;
					Point point2 = e.Location;
					this.mouseDownPoint = point2;
					Point point3 = e.Location;
					this.mouseMovePoint = point3;
					MouseButtons mouseButtons = this.dragMouseButton;
					if (mouseButtons == MouseButtons.Left)
					{
						// A double click ends the drag at once and goes to MouseLeftDoubleClick
						// instead of MouseLeftDown.
						if (e.Clicks == 2)
						{
							this.dragMouseButton = MouseButtons.None;
							this.document.MouseLeftDoubleClick(this, this.mouseDownPoint);
						}
						else
						{
							this.document.MouseLeftDown(this, this.mouseDownPoint);
						}
					}
					else if (mouseButtons == MouseButtons.Right)
					{
						// Shift scrolls and Alt zooms by vertical drag. Ctrl or no modifier starts
						// as Context, which OnMouseMove may later promote to Range or Orbit.
						if (Application.ModifierKeys.Shift)
						{
							this.document.MouseLeave(this);
							this.rightButtonFlag = DrawingPanel.RightButtonFlag.Scroll;
						}
						else if (Application.ModifierKeys.Ctrl)
						{
							this.rightButtonFlag = DrawingPanel.RightButtonFlag.Context;
						}
						else if (Application.ModifierKeys.Alt)
						{
							this.document.MouseLeave(this);
							this.rightButtonFlag = DrawingPanel.RightButtonFlag.Zoom;
						}
						else
						{
							this.rightButtonFlag = DrawingPanel.RightButtonFlag.Context;
						}
					}
					else if (mouseButtons == MouseButtons.Middle)
					{
						this.document.MouseLeave(this);
						// Shift+Ctrl resets the viewport scroll and sets no mode. Ctrl starts a
						// viewport scroll when the document accepts, and otherwise beeps. Shift,
						// Alt or a plain press scrolls, and a plain double click goes to
						// MouseMiddleDoubleClick without setting a mode.
						if (Application.ModifierKeys.Shift)
						{
							if (Application.ModifierKeys.Ctrl)
							{
								this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.None;
								this.document.ResetViewportScroll(this, this.mouseDownPoint);
							}
							else
							{
								this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.Scroll;
							}
						}
						else if (Application.ModifierKeys.Ctrl)
						{
							if (this.document.StartViewportScroll(this, this.mouseDownPoint))
							{
								this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.ViewScroll;
							}
							else
							{
								this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.None;
								SystemSounds.Beep.Play();
							}
						}
						else if (Application.ModifierKeys.Alt)
						{
							this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.Scroll;
						}
						else if (e.Clicks == 2)
						{
							this.document.MouseMiddleDoubleClick(this, this.mouseDownPoint);
						}
						else
						{
							this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.Scroll;
						}
					}
					Point point4 = e.Location;
					this.SetCursor(point4, SetCursorMouseEvent.Down);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (this.mouseHoverTimer.Enabled)
			{
				this.mouseHoverTimer.Stop();
			}
			if (this.layoutID != 0u)
			{
				// Only the release of the button that started the drag ends it; other releases
				// only update the cursor.
				if (this.dragMouseButton != MouseButtons.None && this.dragMouseButton == e.Button)
				{
					MouseButtons mouseButtons = this.dragMouseButton;
					this.dragMouseButton = MouseButtons.None;
					if (mouseButtons == MouseButtons.Left)
					{
						Point location = e.Location;
						this.document.MouseLeftUp(this, location);
						Point location2 = e.Location;
						this.mouseMovePoint = location2;
					}
					else if (mouseButtons == MouseButtons.Right)
					{
						// Scroll and Zoom need nothing on release. Range zooms to the dragged box,
						// Context opens the context menu at the release point, and Orbit ends the
						// orbit.
						DrawingPanel.RightButtonFlag rightMode = this.rightButtonFlag;
						if (rightMode != DrawingPanel.RightButtonFlag.Scroll)
						{
							if (rightMode != DrawingPanel.RightButtonFlag.Range)
							{
								if (rightMode != DrawingPanel.RightButtonFlag.Zoom)
								{
									if (rightMode == DrawingPanel.RightButtonFlag.Context)
									{
										this.HideToolTip();
										Point point = e.Location;
										this.document.ContextMenu(this, point);
									}
									else if (rightMode == DrawingPanel.RightButtonFlag.Orbit)
									{
										this.document.OrbitEnd(this);
									}
								}
							}
							else
							{
								this.ResetZoomRange();
								Point location3 = e.Location;
								this.Zoom(this.mouseDownPoint, location3);
							}
						}
						this.rightButtonFlag = DrawingPanel.RightButtonFlag.None;
					}
					else if (mouseButtons == MouseButtons.Middle)
					{
						DrawingPanel.MiddleButtonFlag middleMode = this.middleButtonFlag;
						if (middleMode != DrawingPanel.MiddleButtonFlag.Scroll)
						{
							if (middleMode == DrawingPanel.MiddleButtonFlag.ViewScroll)
							{
								this.document.EndViewportScroll(this);
							}
							else if (middleMode == DrawingPanel.MiddleButtonFlag.Range)
							{
								this.ResetZoomRange();
								Point location4 = e.Location;
								this.Zoom(this.mouseDownPoint, location4);
							}
						}
						this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.None;
						// A left drag parked by a middle press resumes with its original press and
						// move points.
						if (this.dragMouseLeftButtonBackup == MouseButtons.Left)
						{
							this.dragMouseButton = MouseButtons.Left;
							this.mouseDownPoint = this.mouseDownPointBackup;
							this.mouseMovePoint = this.mouseMovePointBackup;
							this.dragMouseLeftButtonBackup = MouseButtons.None;
						}
					}
				}
				else if (this.dragMouseButton == MouseButtons.Middle && e.Button == MouseButtons.Left && this.dragMouseLeftButtonBackup == MouseButtons.Left)
				{
					this.dragMouseLeftButtonBackup = MouseButtons.None;
					Point location5 = e.Location;
					this.document.MouseLeftDrag(this, location5);
					Point location6 = e.Location;
					this.document.MouseLeftUp(this, location6);
					Point location7 = e.Location;
					this.mouseMovePoint = location7;
				}
				Point point2 = e.Location;
				this.SetCursor(point2, SetCursorMouseEvent.Up);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.layoutID != 0u)
			{
				// A drag is recorded but no button is reported down. Only a viewport scroll is
				// ended here; other modes wait for OnMouseUp or OnMouseLeave.
				if (this.dragMouseButton != MouseButtons.None && e.Button == MouseButtons.None)
				{
					if (this.dragMouseButton == MouseButtons.Middle && this.middleButtonFlag == DrawingPanel.MiddleButtonFlag.ViewScroll)
					{
						this.document.EndViewportScroll(this);
						this.dragMouseButton = MouseButtons.None;
						this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.None;
					}
				}
				else
				{
					Point location = e.Location;
					// Repeated events at the same position are ignored, so the document and the
					// hover timer react only to real movement.
					if (this.mouseMovePoint != location)
					{
						if (this.mouseHoverTimer.Enabled)
						{
							this.mouseHoverTimer.Stop();
						}
						// The previous position, used for per-event deltas below.
						Point point = this.mouseMovePoint;
						Point location2 = e.Location;
						this.mouseMovePoint = location2;
						if (this.dragMouseButton != MouseButtons.None)
						{
							if (this.dragMouseButton == MouseButtons.Left)
							{
								this.document.MouseLeftDrag(this, this.mouseMovePoint);
								Rectangle clientRectangle = base.ClientRectangle;
								// A left drag outside the client area starts the auto-scroll timer
								// at 200 ms.
								if (!clientRectangle.Contains(this.mouseMovePoint))
								{
									this.mouseHoverTimer.Interval = 200;
									this.mouseHoverTimer.Start();
								}
							}
							else if (this.dragMouseButton == MouseButtons.Right)
							{
								DrawingPanel.RightButtonFlag rightMode = this.rightButtonFlag;
								if (rightMode == DrawingPanel.RightButtonFlag.Scroll)
								{
									// Scroll drags move by the difference from the previous event,
									// not from the press point, so each event applies only the
									// latest movement.
									Size downPoint = new Size(point);
									Point location3 = this.mouseMovePoint;
									Point vector = location3 - downPoint;
									this.Scroll(vector);
								}
								else if (rightMode == DrawingPanel.RightButtonFlag.Range)
								{
									Point location4 = e.Location;
									this.SetZoomRange(this.mouseDownPoint, location4);
									Rectangle rectangle = this.ClientRectangle;
									if (!rectangle.Contains(this.mouseMovePoint))
									{
										this.mouseHoverTimer.Interval = 200;
										this.mouseHoverTimer.Start();
									}
								}
								else if (rightMode == DrawingPanel.RightButtonFlag.Zoom)
								{
									// Zooms about the press point. Moving up 10 pixels gives 1 +
									// 10 × 0.01 = 1.1, and moving down 10 gives 1 / 1.1 ≈ 0.909,
									// so equal moves up and down cancel out.
									int rise = point.Y - this.mouseMovePoint.Y;
									if (rise > 0)
									{
										this.Zoom(this.mouseDownPoint, (float)((float)rise * 0.0099999997764825821 + 1.0));
									}
									else if (rise < 0)
									{
										this.Zoom(this.mouseDownPoint, (float)(1.0 / (1.0 - (float)rise * 0.0099999997764825821)));
									}
								}
								else if (rightMode == DrawingPanel.RightButtonFlag.Context)
								{
									if (this.IsViewportBar && Application.StaticSettings.OrbitModeOfViewportBar)
									{
										// In a viewport bar with orbit enabled, an 8-pixel
										// (DPI-scaled) move on either axis turns the press into an
										// orbit starting at the current point.
										int orbitThreshold = DpiHelper.ToDevice(8);
										if (System.Math.Abs(this.mouseDownPoint.X - this.mouseMovePoint.X) >= orbitThreshold || System.Math.Abs(this.mouseDownPoint.Y - this.mouseMovePoint.Y) >= orbitThreshold)
										{
											this.document.MouseLeave(this);
											this.rightButtonFlag = DrawingPanel.RightButtonFlag.Orbit;
											Point location5 = e.Location;
											this.document.OrbitStart(this, location5);
										}
									}
									else
									{
										// Otherwise a 32-pixel (DPI-scaled) move turns the press
										// into a range box anchored at the press point, and the
										// context menu is then skipped.
										int rangeThreshold = DpiHelper.ToDevice(32);
										if (System.Math.Abs(this.mouseDownPoint.X - this.mouseMovePoint.X) >= rangeThreshold || System.Math.Abs(this.mouseDownPoint.Y - this.mouseMovePoint.Y) >= rangeThreshold)
										{
											this.document.MouseLeave(this);
											this.rightButtonFlag = DrawingPanel.RightButtonFlag.Range;
											Point location6 = e.Location;
											this.SetZoomRange(this.mouseDownPoint, location6);
										}
									}
								}
								else if (rightMode == DrawingPanel.RightButtonFlag.Orbit)
								{
									Point location7 = e.Location;
									this.document.Orbit(this, location7);
								}
							}
							else if (this.dragMouseButton == MouseButtons.Middle)
							{
								DrawingPanel.MiddleButtonFlag middleMode = this.middleButtonFlag;
								if (middleMode == DrawingPanel.MiddleButtonFlag.Scroll)
								{
									Size downPoint2 = new Size(point);
									Point location8 = this.mouseMovePoint;
									Point vector2 = location8 - downPoint2;
									this.Scroll(vector2);
								}
								else if (middleMode == DrawingPanel.MiddleButtonFlag.ViewScroll)
								{
									this.document.ViewportScroll(this, point, this.mouseMovePoint);
								}
								else if (middleMode == DrawingPanel.MiddleButtonFlag.Range)
								{
									Point location9 = e.Location;
									this.SetZoomRange(this.mouseDownPoint, location9);
									Rectangle rectangle2 = this.ClientRectangle;
									if (!rectangle2.Contains(this.mouseMovePoint))
									{
										this.mouseHoverTimer.Interval = 200;
										this.mouseHoverTimer.Start();
									}
								}
							}
						}
						else
						{
							// With no drag, the document gets the move and the hover timer
							// restarts with MouseHoverTime.
							this.document.MouseMove(this, this.mouseMovePoint);
							int mouseHoverTime = this.MouseHoverTime;
							if (mouseHoverTime > 0)
							{
								this.mouseHoverTimer.Interval = mouseHoverTime;
								this.mouseHoverTimer.Start();
							}
						}
						Point point2 = e.Location;
						this.SetCursor(point2, SetCursorMouseEvent.Move);
						// Paints at once, so the feedback follows the pointer without waiting for
						// queued paints.
						base.Refresh();
					}
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Registers this panel with the main form as the one under the pointer.
			Application.MainForm.MouseEnterPanel = this;
			this.mouseEnter = true;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
            if (this.mouseHoverTimer.Enabled)
            {
                this.mouseHoverTimer.Stop();
            }
			// While the progress bar runs the leave is ignored, and the panel still counts as
			// entered.
			if (Application.ProgressBar.Enabled)
			{
				return;
			}
			Application.MainForm.MouseEnterPanel = null;
			this.mouseEnter = false;
			this.mouseMovePoint.X = -1;
			base.OnMouseLeave(e);
			if (this.layoutID != 0u)
			{
				// A leave ends any drag without a button-up. A left drag gets MouseLeftLeave,
				// range boxes are cleared without zooming, and orbit and viewport scroll are
				// ended. With no drag the document only gets MouseLeave.
				MouseButtons mouseButtons = this.dragMouseButton;
				if (mouseButtons != MouseButtons.None)
				{
					MouseButtons button = mouseButtons;
					this.dragMouseButton = MouseButtons.None;
					if (button == MouseButtons.Left)
					{
						this.document.MouseLeftLeave(this);
					}
					else if (button == MouseButtons.Right)
					{
						DrawingPanel.RightButtonFlag rightMode = this.rightButtonFlag;
						if (rightMode != DrawingPanel.RightButtonFlag.Scroll)
						{
							if (rightMode != DrawingPanel.RightButtonFlag.Range)
							{
								if (rightMode != DrawingPanel.RightButtonFlag.Zoom && rightMode != DrawingPanel.RightButtonFlag.Context && rightMode == DrawingPanel.RightButtonFlag.Orbit)
								{
									this.document.OrbitEnd(this);
								}
							}
							else
							{
								this.ResetZoomRange();
							}
						}
						this.rightButtonFlag = DrawingPanel.RightButtonFlag.None;
					}
					else if (button == MouseButtons.Middle)
					{
						DrawingPanel.MiddleButtonFlag middleMode = this.middleButtonFlag;
						if (middleMode != DrawingPanel.MiddleButtonFlag.Scroll)
						{
							if (middleMode == DrawingPanel.MiddleButtonFlag.ViewScroll)
							{
								this.document.EndViewportScroll(this);
							}
							else if (middleMode == DrawingPanel.MiddleButtonFlag.Range)
							{
								this.ResetZoomRange();
							}
						}
						this.middleButtonFlag = DrawingPanel.MiddleButtonFlag.None;
					}
				}
				else
				{
					this.document.MouseLeave(this);
				}
			}
		}

		public virtual void OnMouseWheel(Point location, int delta)
		{
			if (this.layoutID != 0u)
			{
				this.document.SetCurrentViewport(this, location);
				if (this.dragMouseButton == MouseButtons.None || this.dragMouseButton == MouseButtons.Left)
				{
					// One notch, with delta equal to MouseWheelScrollDelta, gives a step of 0.2:
					// zoom in by 1.2 or out by 1 / 1.2 ≈ 0.833. Shift halves the step to 0.1,
					// Shift+Ctrl quarters it to 0.05, and Ctrl alone doubles it to 0.4.
					float step = (float)((double)((float)System.Math.Abs(delta)) / (double)((float)SystemInformation.MouseWheelScrollDelta) * 0.20000000298023224);
					if (Application.ModifierKeys.Shift)
					{
						step *= 0.5f;
						if (Application.ModifierKeys.Ctrl)
						{
							step *= 0.5f;
						}
					}
					else if (Application.ModifierKeys.Ctrl)
					{
						step *= 2f;
					}
					if (delta > 0)
					{
						this.Zoom(location, step + 1f);
					}
					else if (delta < 0)
					{
						this.Zoom(location, (float)(1.0 / ((double)step + 1.0)));
					}
				}
				// Activates the floating MDI child and takes focus, so later keys reach this
				// panel.
				if (this.ParentForm != null && this.ParentForm.IsMdiChild)
				{
					Application.MainForm.ActivateMdiChildWithFloating(this.ParentForm);
				}
                this.Focus();
            }
		}

		public virtual void OnMouseWheel(ref Message m)
		{
			// The wheel delta is the signed high word of WParam, so 0xFF880000 gives −120. The
			// position comes from the current cursor, converted to client coordinates.
			int delta = (short)(unchecked((int)((long)m.WParam)) >> 16);
			Point pt = Control.MousePosition;
			Point location = this.PointToClient(pt);
			this.OnMouseWheel(location, delta);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			Point location = e.Location;
			this.OnMouseWheel(location, e.Delta);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (this.mouseHoverTimer.Enabled)
			{
				this.mouseHoverTimer.Stop();
			}
			this.document.KeyDown(this, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			this.document.KeyPress(this, e);
		}

		/// <summary>
		/// Each tick stops the timer; only the auto-scroll branch restarts it. When idle it fires
		/// Document.MouseHover. During a left or right drag with auto-scroll on, it scrolls 20
		/// pixels toward the side the pointer is beyond. It moves the press point along so range
		/// boxes keep their anchor, and repeats every 100 ms.
		/// </summary>
		protected void OnMouseHover(object sender, EventArgs e)
		{
			this.mouseHoverTimer.Stop();
			if (this.dragMouseButton == MouseButtons.None)
			{
				this.document.MouseHover(this);
			}
			else if (this.dragMouseButton == MouseButtons.Left || this.dragMouseButton == MouseButtons.Right)
			{
				if (this.EnableAutoScroll)
				{
					Point vector = default(Point);
					Rectangle clientRectangle = this.ClientRectangle;
					if (clientRectangle.Left > this.mouseMovePoint.X)
					{
						vector.X = 20;
					}
					else if (clientRectangle.Right <= this.mouseMovePoint.X)
					{
						vector.X = -20;
					}
					if (clientRectangle.Top > this.mouseMovePoint.Y)
					{
						vector.Y = 20;
					}
					else if (clientRectangle.Bottom <= this.mouseMovePoint.Y)
					{
						vector.Y = -20;
					}
					this.Scroll(vector);
					this.mouseDownPoint.Offset(vector);
					MouseButtons mouseButtons = this.dragMouseButton;
					if ((mouseButtons == MouseButtons.Right && this.rightButtonFlag == DrawingPanel.RightButtonFlag.Range) || (mouseButtons == MouseButtons.Middle && this.middleButtonFlag == DrawingPanel.MiddleButtonFlag.Range))
					{
						this.SetZoomRange(this.mouseDownPoint, this.mouseMovePoint);
					}
					else
					{
						this.RepeatMouseMove();
					}
					this.mouseHoverTimer.Interval = 100;
					this.mouseHoverTimer.Start();
				}
			}
		}

		/// <summary>
		/// Only invalidates; DrawBlink works out the fade from the elapsed time.
		/// </summary>
		protected void OnBlinkTimer(object sender, EventArgs e)
		{
			base.Invalidate();
		}

		protected override void DestroyHandle()
		{
			// Clears the main form's reference so it does not point at a panel without a handle.
			if (Application.MainForm.MouseEnterPanel == this)
			{
				Application.MainForm.MouseEnterPanel = null;
			}
			base.DestroyHandle();
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finally makes base.Dispose(true) run even if releasing resources throws, and the
			// return inside try still passes through it.
			if (disposing)
			{
				try
				{
					this.ReleaseResources();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Cancels any running paint first, then disposes the tool tip, timers, buffers and blink
		/// bitmaps. The tool tip, buffers and bitmaps are set to null, so the methods that check
		/// for null skip them afterwards.
		/// </summary>
		private void ReleaseResources()
		{
			this.CancelPainting();
			ValleLia.Forms.Controls.ToolTip tip = this.toolTip;
			if (tip != null)
			{
				tip.Dispose();
			}
			this.toolTip = null;
			System.Windows.Forms.Timer hoverTimer = this.mouseHoverTimer;
			if (hoverTimer != null)
			{
				hoverTimer.Dispose();
			}
			System.Windows.Forms.Timer flashTimer = this.blinkTimer;
			if (flashTimer != null)
			{
				flashTimer.Stop();
				flashTimer.Dispose();
			}
			BufferedGraphics layoutBuffer = this.grafx1;
			if (layoutBuffer != null)
			{
				layoutBuffer.Dispose();
				this.grafx1 = null;
			}
			BufferedGraphics selectBuffer = this.grafx2;
			if (selectBuffer != null)
			{
				selectBuffer.Dispose();
				this.grafx2 = null;
			}
			BufferedGraphics rubberBuffer = this.grafx3;
			if (rubberBuffer != null)
			{
				rubberBuffer.Dispose();
				this.grafx3 = null;
			}
			BufferedGraphics windowBuffer = this.grafx4;
			if (windowBuffer != null)
			{
				windowBuffer.Dispose();
				this.grafx4 = null;
			}
			Bitmap lineBitmap = this.blinkBitmapOfLine;
			if (lineBitmap != null)
			{
				lineBitmap.Dispose();
				this.blinkBitmapOfLine = null;
			}
			Bitmap paintBitmap = this.blinkBitmapOfPaint;
			if (paintBitmap != null)
			{
				paintBitmap.Dispose();
				this.blinkBitmapOfPaint = null;
			}
		}
	}
}
