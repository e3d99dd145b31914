/*
 * Draws on a System.Drawing Graphics through its native device context. SetResource takes the HDC,
 * copies the Graphics scale and offsets into a device transform and selects a clip region; the
 * drawing calls then use GDI pens, brushes and paths, and ReleaseResource puts the saved DC state
 * back and returns the HDC. Pens and the SetBrush brush are cached in fields and rebuilt only when
 * the color, width, pattern or cap resolved through the DrawingResource tables changes, and a
 * replaced one is deleted after its successor is selected. StopResource and RestartResource hand
 * the HDC back and take it again while keeping the cached pen. Fills go through static point
 * buffers shared by all instances, which FreeStatic frees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;


namespace ValleLia.Drawing
{

	public partial class GdiGraphics
	{
		/// <summary>
		/// Supplies the Graphics, mode, color, width and pattern tables and the clip regions; set
		/// by SetResource and read by every drawing call after it.
		/// </summary>
		DrawingResource drawingResource;
		/// <summary>
		/// Native DC from drawingResource.Graphics.GetHdc. It is null before SetResource and after
		/// StopResource or ReleaseResource, and the release methods test it before touching the DC.
		/// </summary>
		unsafe void* hDC;
		/// <summary>
		/// Current foreground pen, shared by SetPen, SetValvavanPen and SetHidePen; owned here and
		/// deleted when replaced or in ReleaseResource.
		/// </summary>
		unsafe void* hPen;
		/// <summary>
		/// Pen that was in the DC before this class first selected its own; it is reselected before
		/// hPen is deleted, so the DC gets its original pen back.
		/// </summary>
		unsafe void* backupHPen;
		bool cosmeticPen;
		bool endCapRoundPen;
		/// <summary>
		/// Used only when margin clipping is disabled: the Graphics clip as a native region,
		/// released through region in ReleaseResource.
		/// </summary>
		IntPtr hRGN;
		Region region;
		bool marginClipMode;
		/// <summary>
		/// When set, the normal and margin region pairs replace hRGN and SetMarginClip may switch
		/// between them; marginClip tells which one is selected.
		/// </summary>
		bool enableMarginClip;
		bool marginClip;
		Region normalClipRegion;
		Region marginClipRegion;
		IntPtr hNormalClipRGN;
		IntPtr hMarginClipRGN;
		/// <summary>
		/// Solid brush built by SetBrush; backupHBrush holds the DC brush that SetResource or
		/// RestartResource displaced.
		/// </summary>
		unsafe void* hBrush;
		unsafe void* backupHBrush;
		int backupBkMode;
		int backupPolyFillMode;
		/// <summary>
		/// Built by SetFillBrush for Fill; hFillBrush2 holds the plain background color and exists
		/// only in the fillMode 7 case.
		/// </summary>
		unsafe void* hFillBrush1;
		unsafe void* hFillBrush2;
		/// <summary>
		/// These describe the pen now in hPen, so a SetPen call with equal values can return
		/// without creating a GDI object.
		/// </summary>
		bool penFixColorMode;
		Color penFixColor;
		short penColorNo;
		float penWidth;
		short penPatternNo;
		bool brushFixColorMode;
		Color brushFixColor;
		short brushColorNo;
		/// <summary>
		/// ROP2 code that Fill passes to SetROP2; the value 7 selects the three-pass fill instead.
		/// </summary>
		int fillMode;
		Color fillColor;
		/// <summary>
		/// Cache for BeginBackgroundPen, kept apart from the foreground pen; hBackupForegroundPen
		/// holds the pen it displaced until EndBackgroundPen.
		/// </summary>
		unsafe void* hBackgroundPen;
		unsafe void* hBackupForegroundPen;
		float backgroundPenWidth;
		short backgroundPenPatternNo;
		bool backgroundPenEndCapRound;
		/// <summary>
		/// m11 and the translation of the Graphics transform, captured in SetResource and reused by
		/// RestartResource, PointToDevice and RectangleToDevice.
		/// </summary>
		float scale;
		float xOffset;
		float yOffset;
		/// <summary>
		/// DpiX/100 and DpiY/100 in print mode, 1 otherwise; a 600-dpi printer gives 6.
		/// </summary>
		float dpiXScale;
		float dpiYScale;
		/// <summary>
		/// Half-extent in device pixels of the larger point marks: one millimetre of dots, at least
		/// 1.
		/// </summary>
		int pointMarkSize;
		float dpm;

		/// <summary>
		/// Starts with no DC and no pens, so the first SetPen or BeginBackgroundPen finds a null
		/// handle and creates one.
		/// </summary>
		public unsafe GdiGraphics()
		{
			hDC = null;
			backupHPen = null;
			hPen = null;
			penFixColorMode = false;
			penColorNo = 0;
			penWidth = 0.0f;
			penPatternNo = 0;
			brushFixColorMode = false;
			brushColorNo = 0;
			hBackgroundPen = null;
			hBackupForegroundPen = null;
			backgroundPenWidth = 0.0f;
			backgroundPenPatternNo = 0;
			backgroundPenEndCapRound = false;
		}

		/// <summary>
		/// Reports the clip choice last made by SetResource or SetMarginClip.
		/// </summary>
		public bool MarginClip => marginClip;

		/// <summary>
		/// Frees the point and type buffers shared by every instance. Each pointer is nulled after
		/// freeing and its size zeroed, so a second call does nothing.
		/// </summary>
		public static unsafe void FreeStatic()
		{
			if (GdiNative.pointBuffer != null)
			{
				GdiNative.free(GdiNative.pointBuffer);
				GdiNative.pointBuffer = null;
				GdiNative.pointBufferSize = 0;
			}
			if (GdiNative.typeBuffer != null)
			{
				GdiNative.free(GdiNative.typeBuffer);
				GdiNative.typeBuffer = null;
				GdiNative.typeBufferSize = 0;
			}
		}

		public unsafe void SetResource(DrawingResource drawingResource)
		{
			Region clip;
			IntPtr hrgn;
			Region normalClipRegion;
			IntPtr hNormalClipRGN;
			Region marginClipRegion;
			IntPtr hMarginClipRGN;
			void* hdc;
			// Matrix.Elements is {m11, m12, m21, m22, dx, dy}. Only m11 is read as the scale and
			// it serves both axes, with dx and dy as offsets, so the device mapping here is a
			// uniform scale plus translation.
			this.drawingResource = drawingResource;
			float[] elements = drawingResource.Graphics.Transform.Elements;
			scale = elements[0];
			xOffset = elements[4];
			yOffset = elements[5];
			enableMarginClip = drawingResource.EnableMarginClip;
			marginClip = drawingResource.MarginClip;
			// Each Region.GetHrgn result is a native handle that ReleaseResource returns with
			// ReleaseHrgn on the same Region, which is why the Region objects are kept in fields
			// too.
			if (enableMarginClip)
			{
				normalClipRegion = drawingResource.NormalClipRegion;
				this.normalClipRegion = normalClipRegion;
				hNormalClipRGN = normalClipRegion.GetHrgn(drawingResource.Graphics);
				this.hNormalClipRGN = hNormalClipRGN;
				marginClipRegion = drawingResource.MarginClipRegion;
				this.marginClipRegion = marginClipRegion;
				hMarginClipRGN = marginClipRegion.GetHrgn(drawingResource.Graphics);
				this.hMarginClipRGN = hMarginClipRGN;
			}
			else
			{
				clip = drawingResource.Graphics.Clip;
				region = clip;
				hrgn = clip.GetHrgn(drawingResource.Graphics);
				hRGN = hrgn;
			}
			// In print mode a coordinate unit becomes DpiX/100 dots, so one hundredth of an inch
			// maps to one dot per inch of resolution. Other modes leave the factors at 1.
			if (drawingResource.Mode == DrawingResource.ModeFlags.Print)
			{
				dpiXScale = drawingResource.Graphics.DpiX / 100.0f;
				dpiYScale = drawingResource.Graphics.DpiY / 100.0f;
			}
			else
			{
				dpiXScale = 1.0f;
				dpiYScale = 1.0f;
			}
			// One millimetre in dots, rounded to nearest: 96 dpi gives 3.78, so 4, and 600 dpi
			// gives 23.62, so 24. Below 12.7 dpi the rounding yields 0, which the check below
			// raises to 1.
			float dotsPerMm = drawingResource.Graphics.DpiX/ 25.4f;
			dpm = dotsPerMm;
			int markSize = (int)(dotsPerMm + 0.5);
			pointMarkSize = markSize;
			if (markSize <= 0)
			{
				pointMarkSize = 1;
			}
			// From GetHdc until ReleaseHdc the Graphics cannot be used for GDI+ drawing; every
			// step below works on this raw DC.
			hdc = drawingResource.Graphics.GetHdc().ToPointer();
			hDC = hdc;
			// The DC receives the Graphics scale and offsets, each multiplied by the print DPI
			// factors.
			GdiNative.SetDeviceTransform((HDC__*)hdc, scale * dpiXScale, scale * dpiYScale, xOffset * dpiXScale, yOffset * dpiYScale);
			GdiNative.SetMiterLimit((HDC__*) hdc, 1.5f, null);
			// The previous background mode and polygon fill mode are saved so ReleaseResource and
			// StopResource can put them back.
			backupBkMode = GdiNative.SetBkMode((HDC__*) hDC, 1);
			backupPolyFillMode = GdiNative.SetPolyFillMode((HDC__*) hDC, 2);
			hdc = hDC;
			// Stock brush 5 replaces the DC's brush, and the displaced brush is kept in
			// backupHBrush to be restored on release.
			backupHBrush = GdiNative.SelectObject((HDC__*) hdc, GdiNative.GetStockObject(5));
			// Selects the clip handle that matches the flags read above; SetMarginClip can switch
			// it later.
			if (enableMarginClip)
			{
				if (marginClip)
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)this.hMarginClipRGN.ToPointer());
				}
				else
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)this.hNormalClipRGN.ToPointer());
				}
			}
			else
			{
				GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hRGN.ToPointer());
			}
			// Keeps this instance reachable until the native calls that used handles stored in its
			// fields have returned.
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Undoes SetResource. The DC modes and clip go first, then the native regions and fill
		/// brushes. Each owned brush and pen is then deselected by reselecting its backup before
		/// DeleteObject, and the HDC goes back to the Graphics last, because every earlier step
		/// still needs it.
		/// </summary>
		public unsafe void ReleaseResource()
		{
			if (hDC != null)
			{
				GdiNative.SelectClipRgn((HDC__*) hDC, null);
				GdiNative.SetBkMode((HDC__*) hDC, backupBkMode);
				GdiNative.SetPolyFillMode((HDC__*) hDC, backupPolyFillMode);
			}
			// The native regions are released here even after StopResource, since they do not
			// depend on the HDC being held.
			if (enableMarginClip)
			{
				marginClipRegion.ReleaseHrgn(hMarginClipRGN);
				normalClipRegion.ReleaseHrgn(hNormalClipRGN);
			}
			else
			{
				region.ReleaseHrgn(hRGN);
			}
			if (hFillBrush1 != null)
			{
				GdiNative.DeleteObject(hFillBrush1);
				hFillBrush1 = null;
			}
			if (hFillBrush2 != null)
			{
				GdiNative.DeleteObject(hFillBrush2);
				hFillBrush2 = null;
			}
			// The saved brush and pen go back into the DC before hBrush and hPen are deleted, so
			// neither of them is selected at the moment of deletion.
			if (backupHBrush != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, backupHBrush);
				backupHBrush = null;
			}
			if (hBrush != null)
			{
				GdiNative.DeleteObject(hBrush);
				hBrush = null;
			}
			if (backupHPen != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, backupHPen);
				backupHPen = null;
			}
			if (hPen != null)
			{
				GdiNative.DeleteObject(hPen);
				hPen = null;
			}
			if (hBackgroundPen != null)
			{
				GdiNative.DeleteObject(hBackgroundPen);
				hBackgroundPen = null;
			}
			if (hDC != null)
			{
				drawingResource.Graphics.ReleaseHdc();
				hDC = null;
			}
		}

		/// <summary>
		/// Hands the HDC back to the Graphics while keeping hPen, hBrush, the background pen and
		/// the clip handles alive, so GDI+ drawing can happen in between and RestartResource can
		/// resume. The backup brush and pen are restored and cleared here; RestartResource captures
		/// fresh ones.
		/// </summary>
		public unsafe void StopResource()
		{
			if (hDC != null)
			{
				GdiNative.SelectClipRgn((HDC__*)hDC, null);
				GdiNative.SetBkMode((HDC__*)hDC, backupBkMode);
				GdiNative.SetPolyFillMode((HDC__*)hDC, backupPolyFillMode);
			}
			if (this.backupHBrush != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, backupHBrush);
				backupHBrush = null;
			}
			if (this.backupHPen != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, backupHPen);
				backupHPen = null;
			}
			if (hDC != null)
			{
				drawingResource.Graphics.ReleaseHdc();
				hDC = null;
			}
		}

		/// <summary>
		/// Needs an earlier SetResource: it reuses the stored scale, offsets, DPI factors and clip
		/// handles instead of reading the Graphics again.
		/// </summary>
		public unsafe void RestartResource()
		{
			void* hdc;
			void* pen;
			hdc = drawingResource.Graphics.GetHdc().ToPointer();
			hDC = hdc;
			GdiNative.SetDeviceTransform((HDC__*)hdc, scale * dpiXScale, scale * dpiYScale, xOffset * dpiXScale, yOffset * dpiYScale);
			GdiNative.SetMiterLimit((HDC__*)hdc, 1.5f, null);
			backupBkMode = GdiNative.SetBkMode((HDC__*) hDC, 1);
			backupPolyFillMode = GdiNative.SetPolyFillMode((HDC__*) hDC, 2);
			hdc = hDC;
			// hBrush is not reselected here; the stock brush stays until SetBrush selects hBrush
			// again, which it does even when the color is unchanged.
			backupHBrush = GdiNative.SelectObject((HDC__*)hdc, GdiNative.GetStockObject(5));
			// The cached pen goes back in, and the pen it displaces becomes the new backup that
			// ReleaseResource or StopResource restores.
			pen = hPen;
			if (pen != null)
			{
				backupHPen = GdiNative.SelectObject((HDC__*)hDC, pen);
			}
			if (enableMarginClip)
			{
				if (marginClip)
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hMarginClipRGN.ToPointer());
				}
				else
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hNormalClipRGN.ToPointer());
				}
			}
			else
			{
				GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hRGN.ToPointer());
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Selects a pen in the resource's BackgroundColor, so lines drawn until EndBackgroundPen
		/// come out in that color. Calls must be paired with EndBackgroundPen. The pen is rebuilt
		/// when the width, pattern or cap differs from the cached values, or when none exists yet.
		/// </summary>
		public unsafe void BeginBackgroundPen(short widthNo, short patternNo, bool endCapRound)
		{
			bool capChanged;
			float lineWidth;
			void* oldPen;
			short patternIndex;
			void* pen;
			if (backgroundPenEndCapRound == endCapRound)
			{
				capChanged = false;
			}
			else
			{
				capChanged = true;
			}
			bool needNewPen = capChanged;
			// Width and pattern numbers are mapped through the resource tables before comparison,
			// so two input numbers that map to the same entry reuse the same pen.
			lineWidth = drawingResource.GetWidth(drawingResource.GetWidthNo(widthNo));
			if (backgroundPenWidth != lineWidth)
			{
				backgroundPenWidth = lineWidth;
				needNewPen = true;
			}
			patternIndex=drawingResource.GetPatternNo(patternNo);
			if (backgroundPenPatternNo != patternIndex)
			{
				backgroundPenPatternNo = patternIndex;
				needNewPen = true;
			}
			oldPen = null;
			if (needNewPen || (this.hBackgroundPen == null))
			{
				DrawingResource resource = this.drawingResource;
				Color color = resource.BackgroundColor;
				float[] v = resource.GetPattern(backgroundPenPatternNo);
				// The old pen may still be in the DC from an earlier call, so it is deleted only
				// after the new one has been selected below.
				oldPen = hBackgroundPen;
				hBackgroundPen = CreatePen(color, lineWidth, v, endCapRound);
			}
			pen = this.hBackgroundPen;
			if (pen != null)
			{
				hBackupForegroundPen = GdiNative.SelectObject((HDC__*)hDC, pen);
			}
			if (oldPen != null)
			{
				GdiNative.DeleteObject(oldPen);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Restores the pen saved by BeginBackgroundPen, and does nothing without a preceding
		/// Begin. The background pen stays cached for the next Begin.
		/// </summary>
		public unsafe void EndBackgroundPen()
		{
			if (hBackupForegroundPen != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, hBackupForegroundPen);
				hBackupForegroundPen = null;
			}
		}

		/// <summary>
		/// Switches the DC clip between the margin and normal regions. The call is ignored when
		/// margin clipping was not enabled in SetResource or the value is unchanged, so no
		/// redundant SelectClipRgn is issued.
		/// </summary>
		public unsafe void SetMarginClip(bool margin)
		{
			if (enableMarginClip && marginClip != margin)
			{
				marginClip = margin;
				if (margin)
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hMarginClipRGN.ToPointer());
				}
				else
				{
					GdiNative.SelectClipRgn((HDC__*)hDC, (HRGN__*)hNormalClipRGN.ToPointer());
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// The fixed valvavan and dot pattern modes go to their own pen builders. Otherwise the
		/// color, width, pattern and cap are resolved and compared with the cached pen, and a new
		/// GDI pen is created only when one of them differs or no pen exists.
		/// </summary>
		public unsafe void SetPen(short colorNo, short widthNo, short patternNo, bool endCapRound)
		{
			if (drawingResource.FixValvavanPattern)
			{
				SetValvavanPen(colorNo, widthNo);
			}
			else if (drawingResource.FixDotPattern)
			{
				SetHidePen(colorNo);
			}
			else
			{
				bool capChanged;
				Color fixColor;
				Color tmpp;
				float lineWidth;
				if (endCapRoundPen == endCapRound)
				{
					capChanged = false;
				}
				else
				{
					capChanged = true;
				}
				bool needNewPen = capChanged;
				// Fixed color mode overrides the color number, except that with
				// FixColorFlagIsKeepPaperColor set, number 999 still uses the table. For example,
				// colorNo 5 gets FixColor, while 999 gets GetColor(GetColorNo(999)). A switch
				// between fixed and table color always counts as a change.
				if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
				{
					if (!penFixColorMode || penFixColor != drawingResource.FixColor)
					{
						penFixColorMode = true;
						fixColor = drawingResource.FixColor;
						penFixColor = fixColor;
						needNewPen = true;
					}
				}
				else
				{
					// The mapped number is what gets cached, so the comparison is against the
					// table index rather than the caller's number.
					colorNo = drawingResource.GetColorNo(colorNo);
					if (penFixColorMode || penColorNo != colorNo)
					{
						penFixColorMode = false;
						penColorNo = colorNo;
						needNewPen = true;
					}
				}
				lineWidth = drawingResource.GetWidth(drawingResource.GetWidthNo(widthNo));
				if (penWidth != lineWidth)
				{
					penWidth = lineWidth;
					needNewPen = true;
				}
				// FixSolidPattern forces pattern 1, the value IsUsingSolidPen tests.
				if (drawingResource.FixSolidPattern)
				{
					patternNo = 1;
				}
				else
				{
					patternNo = drawingResource.GetPatternNo(patternNo);
				}
				// Pattern numbers -2 (valvavan pen) and -1 (hide pen) share this field. Switching back
				// from those kinds therefore always rebuilds the pen.
				if (penPatternNo != patternNo)
				{
					penPatternNo = patternNo;
				}
				else if (!needNewPen && hPen != null)
				{
					return;
				}
				if (!penFixColorMode)
				{
					tmpp = drawingResource.GetColor(penColorNo);
				}
				else
				{
					tmpp = penFixColor;
				}
				fixColor = tmpp;
				float[] v = drawingResource.GetPattern(penPatternNo);
				// For the first pen, the displaced DC pen becomes backupHPen. For later pens, the
				// new pen is selected before the old one is deleted, because the old one stays in
				// the DC until then.
				if (hPen == null)
				{
					void* pen = CreatePen(fixColor, lineWidth, v, endCapRound);
					this.hPen = pen;
					if (pen != null)
					{
						backupHPen = GdiNative.SelectObject((HDC__*) hDC, pen);
					}
				}
				else
				{
					void* oldPen = hPen;
					void* pen = CreatePen(fixColor, lineWidth, v, endCapRound);
					this.hPen = pen;
					if (pen != null)
					{
						GdiNative.SelectObject((HDC__*)hDC, pen);
						GdiNative.DeleteObject(oldPen);
					}
				}
				GC.KeepAlive(this);
			}
			return;
		}

		public void SetPen(short colorNo, short widthNo, short patternNo)
		{
			SetPen(colorNo, widthNo, patternNo, false);
			return;
		}

		/// <summary>
		/// Uses the same caching scheme as SetPen, but builds the pen with CreateValvavanPen from
		/// color and width only, and marks penPatternNo with -2 instead of a table pattern.
		/// </summary>
		public unsafe void SetValvavanPen(short colorNo, short widthNo)
		{
			Color fixColor;
			Color tmpp;
			float width;
			bool changed = false;
			if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
			{
				if (!penFixColorMode || penFixColor != drawingResource.FixColor)
				{
					penFixColorMode = true;
					fixColor = drawingResource.FixColor;
					penFixColor = fixColor;
					changed = true;
				}
			}
			else
			{
				colorNo = drawingResource.GetColorNo(colorNo);
				if (penFixColorMode || penColorNo != colorNo)
				{
					penFixColorMode = false;
					penColorNo = colorNo;
					changed = true;
				}
			}
			width = drawingResource.GetWidth(drawingResource.GetWidthNo(widthNo));
			if (penWidth != width)
			{
				penWidth = width;
				changed = true;
			}
			if (penPatternNo != -2)
			{
				penPatternNo = -2;
			}
			else if (!changed && hPen != null)
			{
				return;
			}
			// In fixed mode this equals penFixColor, which the branch above has just brought in
			// line with the resource.
			if (penFixColorMode)
			{
				tmpp = drawingResource.FixColor;
			}
			else
			{
				tmpp = drawingResource.GetColor(penColorNo);
			}

			if (hPen == null)
			{
				void* pen = CreateValvavanPen(tmpp, width);
				hPen = pen;
				if (pen != null)
				{
					backupHPen = GdiNative.SelectObject((HDC__*) hDC, pen);
				}
			}
			else
			{
				void* oldPen = hPen;
				void* pen = CreateValvavanPen(tmpp, width);
				hPen = pen;
				if (pen != null)
				{
					GdiNative.SelectObject((HDC__*)hDC, pen);
					GdiNative.DeleteObject(oldPen);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Builds the dot-pattern pen from color alone. penWidth is left as it was, so a later
		/// SetPen compares its width with the last value set there or in SetValvavanPen.
		/// </summary>
		public unsafe void SetHidePen(short colorNo)
		{
			Color fixColor;
			Color tmpp;
			bool changed = false;
			void* pen;
			if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
			{
				if (!penFixColorMode || penFixColor != drawingResource.FixColor)
				{
					penFixColorMode = true;
					fixColor = drawingResource.FixColor;
					penFixColor = fixColor;
					changed = true;
				}
			}
			else
			{
				colorNo = drawingResource.GetColorNo(colorNo);
				if (penFixColorMode || penColorNo != colorNo)
				{
					penFixColorMode = false;
					penColorNo = colorNo;
					changed = true;
				}
			}
			if (penPatternNo != -1)
			{
				penPatternNo = -1;
			}
			else if (!changed && hPen != null)
			{
				return;
			}
			if (penFixColorMode)
			{
				tmpp = drawingResource.FixColor;
			}
			else
			{
				tmpp = drawingResource.GetColor(penColorNo);
			}
			if (hPen == null)
			{
				pen = CreateHidePen(tmpp);
				hPen = pen;
				if (hPen != null)
				{
					backupHPen = GdiNative.SelectObject((HDC__*)hDC, pen);
				}
			}
			else
			{
				pen = hPen;
				void* newPen = CreateHidePen(tmpp);
				hPen = newPen;
				if (newPen != null)
				{
					GdiNative.SelectObject((HDC__*)hDC, newPen);
					GdiNative.DeleteObject(pen);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// True only for pattern 1, which SetPen stores under FixSolidPattern or when GetPatternNo
		/// maps to 1; the -2 and -1 markers never match.
		/// </summary>
		public bool IsUsingSolidPen()
		{
			return penPatternNo == 1;
		}

		/// <summary>
		/// Selects a solid brush of the resolved color and puts stock pen 8 in place of hPen.
		/// ResetBrush undoes both selections.
		/// </summary>
		public unsafe void SetBrush(short colorNo)
		{
			bool changed = false;
			void* brush;
			void* pen;
			if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
			{
				if (!brushFixColorMode || brushFixColor != drawingResource.FixColor)
				{
					brushFixColorMode = true;
					brushFixColor = drawingResource.FixColor;
					changed = true;
				}
			}
			else
			{
				colorNo = drawingResource.GetColorNo(colorNo);
				if (brushFixColorMode || brushColorNo != colorNo)
				{
					brushFixColorMode = false;
					brushColorNo = colorNo;
					changed = true;
				}
			}
			brush = hBrush;
			// An unchanged brush is still reselected, because ResetBrush puts the stock brush back
			// between calls.
			if (!changed && brush != null)
			{
				GdiNative.SelectObject((HDC__*)hDC, brush);
			}
			else
			{
				Color color;
				if (brushFixColorMode)
				{
					color = drawingResource.FixColor;
				}
				else
				{
					color = drawingResource.GetColor(brushColorNo);
				}
				void* oldBrush = this.hBrush;
				// Colors are packed with red in the low byte, green in the next and blue in the
				// third; RGB(10, 20, 30) gives 0x1E140A.
				uint g = (uint)color.G << 8;
				uint b = (uint)color.B << 16;
				brush = (void*)GdiNative.CreateSolidBrush((uint)color.R | g | b);
				hBrush = brush;
				if (brush != null)
				{
					GdiNative.SelectObject((HDC__*) hDC, brush);
					if (oldBrush != null)
					{
						GdiNative.DeleteObject(oldBrush);
					}
				}
			}
			// If none of our pens is selected, the displaced pen is the DC's original and is saved
			// as backupHPen for ResetBrush. Otherwise hPen is the pen displaced, and ResetBrush
			// reselects it.
			pen = hPen;
			if (pen == null)
			{
				backupHPen = GdiNative.SelectObject((HDC__*)hDC, GdiNative.GetStockObject(8));
			}
			else
			{
				GdiNative.SelectObject((HDC__*)hDC, GdiNative.GetStockObject(8));
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Puts back the stock brush selected at SetResource and the pen that SetBrush replaced.
		/// hBrush stays alive for reuse by the next SetBrush.
		/// </summary>
		public unsafe void ResetBrush()
		{
			GdiNative.SelectObject((HDC__*)hDC, GdiNative.GetStockObject(5));
			void* hPen = this.hPen;
			if (hPen == null)
			{
				GdiNative.SelectObject((HDC__*)hDC, backupHPen);
				backupHPen = null;
			}
			else
			{
				GdiNative.SelectObject((HDC__*)hDC, hPen);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Prepares the brushes and raster mode that Fill uses. They are rebuilt when none exists,
		/// the color changed, or the solid flag no longer matches fillMode 13. Non-solid fills
		/// blend the color toward the background by FillAlpha, with separate formulas for a black,
		/// a white and any other background.
		/// </summary>
		public unsafe void SetFillBrush(Color color, bool solid)
		{
			if (hFillBrush1 == null || color != fillColor || (fillMode == 13) != solid)
			{
				if (hFillBrush1 != null)
				{
					GdiNative.DeleteObject(hFillBrush1);
				}
				if (hFillBrush2 != null)
				{
					GdiNative.DeleteObject(hFillBrush2);
				}
				hFillBrush1 = null;
				hFillBrush2 = null;
				fillColor = color;
				if (solid)
				{
					fillMode = 13;
					uint g = (uint)color.G << 8;
					uint b = (uint)color.B << 16;
					hFillBrush1 = (void*)GdiNative.CreateSolidBrush(color.R | g | b);
				}
				else if (drawingResource.BackgroundColor.R == 0 && drawingResource.BackgroundColor.G == 0 && drawingResource.BackgroundColor.B == 0)
				{
					// ratio is the share of background mixed in: FillAlpha 40 gives 0.6, so each
					// channel moves 60% of the way toward 0.
					double ratio = 1.0 - drawingResource.FillAlpha / 100.0;
					double deltaR = 0.0 - color.R;
					double deltaG = 0.0 - color.G;
					double deltaB = (0.0 - color.B) * ratio;
					byte v = (byte)(color.R + ((uint)(deltaR * ratio + 0.5) & 0xff));
					byte v1 = (byte)(color.G + ((uint)(deltaG * ratio + 0.5) & 0xff));
					byte v2 = (byte)(color.B + ((uint)(deltaB + 0.5) & 0xff));
					if (drawingResource.Mode == DrawingResource.ModeFlags.Blink)
					{
						fillMode = 13;
					}
					else
					{
						fillMode = 15;
					}
					uint g1 = (uint)v1 << 8;
					uint b1 = (uint)v2 << 16;
					hFillBrush1 = (void*)GdiNative.CreateSolidBrush(v | g1 | b1);
				}
				else if (drawingResource.BackgroundColor.R == 255 && drawingResource.BackgroundColor.G == 255 && drawingResource.BackgroundColor.B == 255)
				{
					// Same blend toward 255. With FillAlpha 40 and red 100, 155 × 0.6 + 0.5 = 93.5
					// truncates to 93, which gives 193.
					double ratio = 1.0 - drawingResource.FillAlpha / 100.0;
					double deltaR = 255.0 - color.R;
					double deltaG = 255.0 - color.G;
					double deltaB = (255.0 - color.B) * ratio;
					byte v3 = (byte)(color.R + ((uint)(deltaR * ratio + 0.5) & 0xff));
					byte v4 = (byte)(color.G + ((uint)(deltaG * ratio + 0.5) & 0xff));
					byte v5 = (byte)(color.B + ((uint)(deltaB + 0.5) & 0xff));
					// Blink mode keeps 13; other modes use 9 here, 15 for a black background and 7
					// for any other.
					if (drawingResource.Mode == DrawingResource.ModeFlags.Blink)
					{
						fillMode = 13;
					}
					else
					{
						fillMode = 9;
					}
					uint g2 = (uint)v4 << 8;
					uint b2 = (uint)v5 << 16;
					hFillBrush1 = (void*)GdiNative.CreateSolidBrush(v3 | g2 | b2);
				}
				else
				{
					double blendRatio = 1.0 - drawingResource.FillAlpha / 100.0;
					double diffR = drawingResource.BackgroundColor.R;
					double diffG = drawingResource.BackgroundColor.G;
					double diffB = drawingResource.BackgroundColor.B;
					diffR = diffR - color.R;
					diffG = diffG - color.G;
					diffB = (diffB - color.B) * blendRatio;
					uint backup = drawingResource.BackgroundColor.R;
					// Each blended sum is XORed with the matching background channel before it is
					// cut to a byte. hFillBrush2 holds the background color itself, and Fill
					// combines the two brushes in its three-pass mode 7.
					byte v8 = (byte)(color.R + ((uint)(diffR * blendRatio + 0.5) & 0xff) ^ backup);
					uint v9 = drawingResource.BackgroundColor.G;
					byte v10 = (byte)(color.G + ((uint)(diffG * blendRatio + 0.5) & 0xff) ^ v9);
					uint v11 = drawingResource.BackgroundColor.B;
					byte v12 = (byte)(color.B + ((uint)(diffB + 0.5) & 0xff) ^ v11);
					if (drawingResource.Mode == DrawingResource.ModeFlags.Blink)
					{
						fillMode = 13;
					}
					else
					{
						fillMode = 7;
					}
					uint g3 = (uint)v10 << 8;
					uint b3 = (uint)v12 << 16;
					hFillBrush1 = (void*)GdiNative.CreateSolidBrush(v8 | g3 | b3);
					uint g4 = (uint)drawingResource.BackgroundColor.G << 8;
					uint b4 = (uint)drawingResource.BackgroundColor.B << 16;
					hFillBrush2 = (void*)GdiNative.CreateSolidBrush(drawingResource.BackgroundColor.R | g4 | b4);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		public void SetFillBrush(Color color)
		{
			SetFillBrush(color, true);
			return;
		}

		/// <summary>
		/// Resolves a color number with the same fixed-color and 999 rule as SetPen, then passes
		/// the color to the Color overload.
		/// </summary>
		public void SetFillBrush(short colorNo, bool solid)
		{
			Color fixColor = new Color();
			if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
			{
				fixColor = drawingResource.FixColor;
			}
			else
			{
				colorNo = drawingResource.GetColorNo(colorNo);
				fixColor =drawingResource.GetColor(colorNo);
			}
			SetFillBrush(fixColor, solid);
			return;
		}

		/// <summary>
		/// Draws a mark centred on the device position of point, sized by pointMarkSize, with
		/// whatever pen and brush are selected at the time.
		/// </summary>
		public unsafe void PointMark(PointF point, PointMark.Type type)
		{
			Point point1 = PointToDevice(point);
			int x = point1.X;
			int y = point1.Y;
			int size = pointMarkSize;
			switch (type)
			{
				case ValleLia.Drawing.PointMark.Type.Rectangle:
				{
					// The far coordinates get +1 so that, with GDI excluding the right and bottom
					// edge, a size-4 mark at x = 100 spans 96 through 104, symmetric about the
					// point.
					GdiNative.Rectangle((HDC__*)hDC, x - size, y - size, x + size + 1, y + size + 1);
					break;
				}
				case ValleLia.Drawing.PointMark.Type.Circle:
				{
					GdiNative.Ellipse((HDC__*)hDC, x - size, y - size, x + size + 1, y + size + 1);
					break;
				}
				case ValleLia.Drawing.PointMark.Type.Plus:
				{
					GdiNative.MoveToEx((HDC__*)hDC, x - size, y, null);
					GdiNative.LineTo((HDC__*)hDC, x + size + 1, y);
					GdiNative.MoveToEx((HDC__*)hDC, x, y - size, null);
					GdiNative.LineTo((HDC__*)hDC, x, y + size + 1);
					break;
				}
				case ValleLia.Drawing.PointMark.Type.Cross:
				{
					GdiNative.MoveToEx((HDC__*)hDC, x - size, y - size, null);
					GdiNative.LineTo((HDC__*)hDC, x + size + 1, y + size + 1);
					// The second diagonal runs up and to the right; its end is pushed one pixel
					// past the corner on both axes to cover the excluded end pixel.
					GdiNative.MoveToEx((HDC__*)hDC, x - size, y + size, null);
					GdiNative.LineTo((HDC__*)hDC, x + size + 1, y - size - 1);
					break;
				}
				case ValleLia.Drawing.PointMark.Type.Mark:
				{
					GdiNative.MoveToEx((HDC__*)hDC, x - size, y, null);
					GdiNative.LineTo((HDC__*)hDC, x + size + 1, y);
					GdiNative.MoveToEx((HDC__*)hDC, x, y - size, null);
					GdiNative.LineTo((HDC__*)hDC, x, y + size + 1);
					// The circle radius is 60% of size, rounded: size 4 gives 2 and size 24 gives
					// 14.
					int radius = (int)(size * 0.6f + 0.5);
					GdiNative.Ellipse((HDC__*) hDC, x - radius, y - radius, x + radius + 1, y + radius + 1);
					break;
				}
				// Any other type draws a fixed three-pixel plus that does not depend on
				// pointMarkSize.
				default:
				{
					GdiNative.MoveToEx((HDC__*)hDC, x - 1, y, null);
					GdiNative.LineTo((HDC__*)hDC, x + 2, y);
					GdiNative.MoveToEx((HDC__*)hDC, x, y - 1, null);
					GdiNative.LineTo((HDC__*)hDC, x, y + 2);
					break;
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Sets one device pixel to the resolved color directly, without using the pen or brush.
		/// </summary>
		public unsafe void PointPixel(PointF point, short colorNo)
		{
			Color fixColor = new Color();
			if (drawingResource.FixColorMode && (!drawingResource.FixColorFlagIsKeepPaperColor || colorNo != 999))
			{
				fixColor = drawingResource.FixColor;
			}
			else
			{
				colorNo = drawingResource.GetColorNo(colorNo);
				fixColor = drawingResource.GetColor(colorNo);
			}
			Point pointToDevice = PointToDevice(point);
			int x = pointToDevice.X;
			int y = pointToDevice.Y;
			uint g = (uint)fixColor.G << 8;
			uint b = (uint)fixColor.B << 16;
			uint colorRef = fixColor.R | g | b;
			GdiNative.SetPixel((HDC__*)hDC, x, y, colorRef);
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Calc.GetClipRayLine cuts the ray from p along v to ClipBounds; when it reports no
		/// visible part, nothing is drawn.
		/// </summary>
		public unsafe void DrawRay(PointF p, PointF v)
		{
			RectangleF clipBounds = drawingResource.ClipBounds;
			PointF np2 = default(PointF);
			PointF np1 = default(PointF);
			if (!Calc.GetClipRayLine(clipBounds, p, v, ref np1, ref np2))
			{
				GC.KeepAlive(this);
				return;
			}
			Point points1 = PointToDevice(np1);
			Point points2 = PointToDevice(np2);
			// When both ends round to the same device pixel the line call is skipped, for example
			// for a clipped piece that collapses to a single pixel.
			if (points1 != points2)
			{
				GdiNative.MoveToEx((HDC__*)hDC, points1.X, points1.Y, null);
				GdiNative.LineTo((HDC__*)hDC, points2.X, points2.Y);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Works like DrawRay, but uses Calc.GetClipXLine for the clipping.
		/// </summary>
		public unsafe void DrawXline(PointF p, PointF v)
		{
			RectangleF clipBounds = drawingResource.ClipBounds;
			PointF np2 = default(PointF);
			PointF np1 = default(PointF);
			if (!Calc.GetClipXLine(clipBounds, p, v, ref np1, ref np2))
			{
				GC.KeepAlive(this);
				return;
			}
			Point points1 = PointToDevice(np1);
			Point points2 = PointToDevice(np2);
			if (points1 != points2)
			{
				GdiNative.MoveToEx((HDC__*)hDC, points1.X, points1.Y, null);
				GdiNative.LineTo((HDC__*)hDC, points2.X, points2.Y);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Maps the three page corners and the clip rectangle to device pixels and lets the PDF
		/// document render onto the DC: Print when Output is set, otherwise Draw with the system
		/// PDF background color. Both calls receive the corners in the order leftTop, rightTop,
		/// leftBottom.
		/// </summary>
		public unsafe void DrawPDF(PDFDocument pdfDocument, PointF leftTop, PointF rightTop, PointF leftBottom, RectangleF clipBounds)
		{
			Point point;
			Point point1;
			Point point2;
			Rectangle rectangle;
			Color backPDFColor;
			point = default(Point);
			point1 = default(Point);
			point2 = default(Point);
			rectangle = default(Rectangle);
			if (drawingResource.Output)
			{
				Point point3 = PointToDevice(leftBottom);
				Point point4 = PointToDevice(rightTop);
				Point point5 = PointToDevice(leftTop);
				Rectangle rectangle1 = RectangleToDevice(clipBounds);
				pdfDocument.Print(0, hDC, rectangle1, point5, point4, point3);
			}
			else
			{
				backPDFColor = Application.SystemColors.PDFBackground;
				point =PointToDevice(leftBottom);
				point1 = PointToDevice(rightTop);
				point2 = PointToDevice(leftTop);
				rectangle = RectangleToDevice(clipBounds);
				pdfDocument.Draw(0, hDC, rectangle, point2, point1, point, backPDFColor);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Fills a path, given as points and type bytes, with the brushes from SetFillBrush, which
		/// must run first. For any mode but 7 it is one fill with hFillBrush1 under ROP2 fillMode.
		/// Mode 7 fills the same path three times: hFillBrush2 under ROP2 7, hFillBrush1 under 15,
		/// then hFillBrush2 under 7 again.
		/// </summary>
		public unsafe void Fill(List<PointF> pathPoints, List<byte> pathTypes)
		{
			// These load the shared GdiNative buffers that PolyDraw reads; pathPoints.Count
			// entries are taken from both, so the two lists must be that long.
			SetPointBuffer(pathPoints);
			SetPathTypeBuffer(pathTypes);
			if (fillMode != 7)
			{
				// The returned handle is the brush selected before, which is reselected at the end
				// together with the saved ROP2.
				void* pen =GdiNative.SelectObject((HDC__*)hDC, hFillBrush1);
				int rop2 =GdiNative.SetROP2((HDC__*)hDC, fillMode);
				if (GdiNative.BeginPath((HDC__*) hDC) != 0)
				{
					GdiNative.PolyDraw((HDC__*)hDC, GdiNative.pointBuffer, GdiNative.pathTypeBuffer, pathPoints.Count);
					GdiNative.EndPath((HDC__*) hDC);
					GdiNative.FillPath((HDC__*) hDC);
				}
				GdiNative.SetROP2((HDC__*)hDC, rop2);
				GdiNative.SelectObject((HDC__*)hDC, pen);
			}
			else
			{
				 void * pen1 = GdiNative.SelectObject((HDC__*) hDC,hFillBrush2);
				int savedRop = GdiNative.SetROP2((HDC__*) hDC, 7);
				if (GdiNative.BeginPath((HDC__*)hDC) != 0)
				{
					GdiNative.PolyDraw((HDC__*) hDC, GdiNative.pointBuffer, GdiNative.pathTypeBuffer, pathPoints.Count);
					GdiNative.EndPath((HDC__*) hDC);
					GdiNative.FillPath((HDC__*) hDC);
				}
				// The path is rebuilt for each pass because FillPath consumes it.
				if (GdiNative.BeginPath((HDC__*) hDC) != 0)
				{
					GdiNative.PolyDraw((HDC__*) hDC, GdiNative.pointBuffer, GdiNative.pathTypeBuffer, pathPoints.Count);
					GdiNative.EndPath((HDC__*)hDC);
					GdiNative.SelectObject((HDC__*) hDC, hFillBrush1);
					GdiNative.SetROP2((HDC__*) hDC, 15);
					GdiNative.FillPath((HDC__*) hDC);
				}
				if (GdiNative.BeginPath((HDC__*) hDC) != 0)
				{
					GdiNative.PolyDraw((HDC__*) hDC, GdiNative.pointBuffer, GdiNative.pathTypeBuffer, pathPoints.Count);
					GdiNative.EndPath((HDC__*)hDC);
					GdiNative.SelectObject((HDC__*) hDC, hFillBrush2);
					GdiNative.SetROP2((HDC__*) hDC, 7);
					GdiNative.FillPath((HDC__*) hDC);
				}
				GdiNative.SetROP2((HDC__*) hDC, savedRop);
				GdiNative.SelectObject((HDC__*)hDC, pen1);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Fills the polygon through points with a temporary brush of color under ROP2 15, then
		/// restores the DC and deletes the brush. It uses Polyline, so it needs only points and no
		/// type bytes.
		/// </summary>
		public unsafe void FillMerge(List<PointF> points, Color color)
		{
			int rop2;
			void* brush;
			void* pen;

			SetPointBuffer(points);
			uint g = (uint)color.G << 8;
			uint b = (uint)color.B << 16;
			brush = (void*)GdiNative.CreateSolidBrush(color.R | g | b);
			pen = GdiNative.SelectObject((HDC__*)hDC, brush);
			rop2 = GdiNative.SetROP2((HDC__*)hDC, 15);
			if (GdiNative.BeginPath((HDC__*)hDC) != 0)
			{
				GdiNative.Polyline((HDC__*) hDC, GdiNative.pointBuffer, points.Count);
				GdiNative.EndPath((HDC__*)hDC);
				GdiNative.FillPath((HDC__*)hDC);
			}
			GdiNative.SetROP2((HDC__*)hDC, rop2);
			GdiNative.SelectObject((HDC__*)hDC, pen);
			if (brush != null)
			{
				GdiNative.DeleteObject(brush);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Maps a world point to integer device pixels with the factors passed to
		/// SetDeviceTransform, adding 0.5 before truncating. In print mode, scale 2, xOffset 10, x
		/// 3.2 and dpiXScale 6 give (6.4 + 10) × 6 = 98.4, so 98; on screen the same point gives
		/// 16.4, so 16.
		/// </summary>
		Point PointToDevice(PointF point)
		{
			Point point1;
			float currentScale;
			float axisOffset;
			double worldX;
			double worldY;
			point1 = default(Point);
			if (drawingResource.Mode == DrawingResource.ModeFlags.Print)
			{
				currentScale = scale;
				axisOffset = xOffset;
				worldX = point.X;
				point1.X = (int)((currentScale * worldX + axisOffset) * dpiXScale + 0.5);
				currentScale = scale;
				axisOffset = yOffset;
				worldY = point.Y;
				point1.Y = (int)((currentScale * worldY + axisOffset) * dpiYScale + 0.5);
			}
			else
			{
				currentScale = scale;
				axisOffset = xOffset;
				worldX = point.X;
				point1.X = (int)(currentScale * worldX + axisOffset + 0.5);
				currentScale = scale;
				axisOffset = yOffset;
				worldY = point.Y;
				point1.Y = (int)(currentScale * worldY + axisOffset + 0.5);
			}
			GC.KeepAlive(this);
			return point1;
		}

		/// <summary>
		/// Maps the corner the same way as PointToDevice. Width and height get only the scale, plus
		/// the DPI factor in print mode, and no offset; a width of 50 at scale 2 on screen gives
		/// 100.
		/// </summary>
		Rectangle RectangleToDevice(RectangleF rectangle)
		{
			Rectangle rectangle1;
			float currentScale;
			float axisOffset;
			double x;
			double y;
			double rectWidth;
			double rectHeight;
			double x2;
			double y2;
			double rectWidth2;
			double rectHeight2;
			rectangle1 = default(Rectangle);
			if (drawingResource.Mode == DrawingResource.ModeFlags.Print)
			{
				currentScale = scale;
				axisOffset = xOffset;
				x = rectangle.X;
				rectangle1.X = (int)((currentScale * x + axisOffset) * dpiXScale + 0.5);
				
				currentScale = scale;
				axisOffset = yOffset;
				y = rectangle.Y;
				rectangle1.Y = (int)((currentScale * y + axisOffset) * dpiYScale + 0.5);
				
				currentScale = scale;
				rectWidth = rectangle.Width;
				rectangle1.Width = (int)(currentScale * rectWidth * dpiXScale + 0.5);
				
				currentScale = scale;
				rectHeight = rectangle.Height;
				rectangle1.Height = (int)(currentScale * rectHeight * dpiYScale + 0.5);
			}
			else
			{
				currentScale = scale;
				axisOffset = xOffset;
				x2 = rectangle.X;
				rectangle1.X = (int)(currentScale * x2 + axisOffset + 0.5);
				
				currentScale = scale;
				axisOffset = yOffset;
				y2 = rectangle.Y;
				rectangle1.Y = (int)(currentScale * y2 + axisOffset + 0.5);
				
				currentScale = scale;
				rectWidth2 = rectangle.Width;
				rectangle1.Width = (int)(currentScale * rectWidth2 + 0.5);
				
				currentScale = scale;
				rectHeight2 = rectangle.Height;
				rectangle1.Height = (int)(currentScale * rectHeight2 + 0.5);
			}
			GC.KeepAlive(this);
			return rectangle1;
		}

	}
}
