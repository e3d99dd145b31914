// Stand-in for the Direct3D 9 device of this renderer: these machines have no Direct3D, so it DRAWS
// NOTHING. It keeps the state the shading panel asks for (size, redraw requests, the vertex buffers
// of the document), turns text into faces, converts model points to screen points with the panel's
// view, and answers images in the background colour only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Shading.DirectX9
{
	/// <summary>
	/// Keeps a shading panel, a natively allocated block used as the device handle, the window size
	/// and a redraw flag, and serves the panel through the DirectX.IDevice members. Initialize must
	/// run first: Disabled, Check, Present and CreateEntitiesImage test only whether that handle is
	/// non-null, so after Release the device reports itself disabled and produces no images. Redraw
	/// settles the document's pending vertex-buffer request before clearing the flag. Buffers and
	/// textures are raw blocks from Module1.malloc that ReleaseObject frees, and TextToFace turns
	/// the rasterised pixels of one glyph into rectangles for the same point and index lists.
	/// </summary>
	public unsafe class Device : DirectX.IDevice
	{
		private ShadingPanel shadingPanel;
		private IDirect3DDevice9* d3dDevice;
		private int width;
		private int height;
		private bool redrawInPaint;

		public ShadingPanel ShadingPanel { get { return shadingPanel; } }

		/// <summary>
		/// デバイスを作る。アンチエイリアスは作った時の設定で決まる
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Initialize(ShadingPanel shadingPanel)
		{
			this.shadingPanel = shadingPanel;
			// The block's contents are never set here; only whether the pointer is null matters to
			// the other members.
			d3dDevice = (IDirect3DDevice9*)Module1.malloc(sizeof(IDirect3DDevice9));
			Module1.g_AutoDepthStencilFormat = _D3DFORMAT.D3DFMT_D24S8;
			Module1.g_MultiSampleType = ValleLia.Application.ShadingSettings.AntiAliasing ? _D3DMULTISAMPLE_TYPE.D3DMULTISAMPLE_4_SAMPLES : _D3DMULTISAMPLE_TYPE.D3DMULTISAMPLE_NONE;
			Module1.g_MultiSampleQuality = 0;
			// Check fails while either size is zero, until SetWindowSize supplies new values.
			width = shadingPanel.Width;
			height = shadingPanel.Height;
			return true;
		}

		public virtual bool Disabled { [return: MarshalAs(UnmanagedType.U1)] get { return d3dDevice == null; } }
		public virtual bool IsRendering { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
		public virtual bool RedrawInPaint { [return: MarshalAs(UnmanagedType.U1)] get { return redrawInPaint; } }

		public virtual void Release()
		{
			Module1.free(d3dDevice);
			d3dDevice = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Check()
		{
			return d3dDevice != null && width > 0 && height > 0;
		}

		public virtual void SetRedraw([MarshalAs(UnmanagedType.U1)] bool notInterrupt)
		{
			// notInterrupt has no effect; this only raises the flag that Redraw clears.
			redrawInPaint = true;
		}

		/// <summary>
		/// 頂点バッファの作り直しの要求を処理して、表示する (何も描かない)
		/// </summary>
		public virtual void Redraw()
		{
			ShadingDocument document = shadingPanel.ShadingDocument;
			if (document != null)
			{
				// A pending request builds or clears the buffer depending on UseVertexBuffer, then
				// drops the request. With no request, a buffer that is wanted but not enabled is
				// built anyway.
				if (document.UpdateShadingEntityBuffer)
				{
					if (document.Settings.UseVertexBuffer)
						document.CreateShadingEntitiesBuffer();
					else
						document.ClearShadingEntitiesBuffer(true);
					document.UpdateShadingEntityBuffer = false;
				}
				else if (document.Settings.UseVertexBuffer && !document.EnableVertexBuffer)
					document.CreateShadingEntitiesBuffer();
			}
			// The flag is cleared after the buffer work, and Present's result is discarded.
			redrawInPaint = false;
			Present();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Present()
		{
			return Check();
		}

		/// <summary>
		/// 背景色だけの画像
		/// </summary>
		public virtual Bitmap GetThumbnail(Size size)
		{
			ShadingDocument document = shadingPanel.ShadingDocument;
			// The gradation colour is forced opaque with alpha 255, and black is used when there
			// is no document.
			Color color = document == null ? Color.Black : Color.FromArgb(255, Color.FromArgb(document.Settings.GradationColor));
			return CreateEntitiesImage(size, color, false);
		}

		public virtual Bitmap CreateEntitiesImage(Size size, Color backColor, [MarshalAs(UnmanagedType.U1)] bool checkAntiAliasing)
		{
			if (d3dDevice == null || size.Width <= 0 || size.Height <= 0)
				return null;
			Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.Clear(backColor);
			return bitmap;
		}

		/// <summary>
		/// モデル座標を画面の点にする (ShadingPanel.GetPoint の逆、Z は視点からの奥行き)
		/// </summary>
		public virtual PointF ModelToScreenF(PointF point)
		{
			ShadingDocument document = shadingPanel.ShadingDocument;
			ShadingView view = document.View;
			// Moves the point to be relative to the eye, then rotates it by the view direction
			// about Z and by the negative elevation about X, so that depth lies along -Z.
			PointF p = point - view.Position;
			p.RotateZ(view.Direction);
			p.RotateX(-view.Elevation);
			// The clamp keeps points at or behind the eye from giving a zero or negative divisor.
			// Such points land far off screen.
			float distance = System.Math.Max(-p.Z, 1e-6f);
			// pixToLen is the model length covered by one pixel at this depth. For example, with a
			// 60° field of view, distance 10 and height 600: tan 30° × 10 / 300 ≈ 0.0192. A point
			// 1 unit to the right then lands about 52 px right of centre. Y is negated because
			// screen Y grows downward.
			double pixToLen = System.Math.Tan(Angle.ToRadian(document.Settings.FieldOfViewY * 0.5)) * distance / (shadingPanel.Height * 0.5);
			return new PointF((float)(p.X / pixToLen + shadingPanel.Width * 0.5), (float)(-p.Y / pixToLen + shadingPanel.Height * 0.5), distance);
		}

		public virtual PointFArray ModelToScreenF(PointFArray points)
		{
			PointFArray result = new PointFArray(points.Count);
			for (int i = 0; i < points.Count; i++)
				result.Add(ModelToScreenF(points[i]));
			return result;
		}

		public virtual System.Drawing.Point ModelToScreen(PointF point)
		{
			PointF p = ModelToScreenF(point);
			// Math.Round uses round-half-to-even by default, so 2.5 becomes 2.
			return new System.Drawing.Point((int)System.Math.Round(p.X), (int)System.Math.Round(p.Y));
		}

		public virtual void SetWindowSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public virtual void SetImage360(double azimuth, double slopeFrontBack, double slopeLeftRight) { }
		public virtual void SetupImage360Texture(string path) { }
		public virtual void ClearImage360Texture()
		{
			// Clearing the texture redraws at once.
			Redraw();
		}
		public virtual void StartCheckAntiAliasing() { }
		public virtual void EndCheckAntiAliasing() { }
		public virtual void StartMeasureMode() { }

		public virtual ValleLia.Shading.ShadingEntity CreateShadingEntity()
		{
			return new ShadingEntity(this);
		}

		public virtual ValleLia.Shading.ShadingEntityBuffer CreateShadingEntityBuffer()
		{
			return new ShadingEntityBuffer(this);
		}

		#region バッファ

		/// <summary>
		/// 頂点バッファ (データの写し)
		/// </summary>
		public IDirect3DVertexBuffer9* CreateVertexBuffer(long size)
		{
			// The block is at least the struct's size, so a size of 0 still yields a block. The
			// caller fills it.
			return (IDirect3DVertexBuffer9*)Module1.malloc(System.Math.Max(size, sizeof(IDirect3DVertexBuffer9)));
		}

		public IDirect3DIndexBuffer9* CreateIndexBuffer(long size)
		{
			return (IDirect3DIndexBuffer9*)Module1.malloc(System.Math.Max(size, sizeof(IDirect3DIndexBuffer9)));
		}

		/// <summary>
		/// テクスチャ (画素 BGRA の写し)
		/// </summary>
		public IDirect3DTexture9* CreateTexture(Bitmap bitmap)
		{
			// There are 4 bytes per pixel. Rows are copied one by one because Stride can be wider
			// than Width × 4, while the result is tightly packed.
			int size = bitmap.Width * bitmap.Height * 4;
			byte* texels = (byte*)Module1.malloc(System.Math.Max(size, sizeof(IDirect3DTexture9)));
			BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < bitmap.Height; y++)
				Buffer.MemoryCopy((byte*)data.Scan0 + y * data.Stride, texels + y * bitmap.Width * 4, bitmap.Width * 4, bitmap.Width * 4);
			bitmap.UnlockBits(data);
			return (IDirect3DTexture9*)texels;
		}

		public static void ReleaseObject(void* p)
		{
			Module1.free(p);
		}
		#endregion

		#region 文字

		/// <summary>
		/// 1文字を面にする: 文字を描いた画素の横の並びを四角形 (三角形2枚) にする。
		/// 座標は文字の大きさ (em) を 1 とし、原点はベースライン、Y は上向き
		/// </summary>
		public void TextToFace(Font font, char character, PointArray points, List<short> indices)
		{
			// The glyph is drawn 96 px tall, offset by em/2 inside a 2em square so that overhangs
			// stay inside the bitmap.
			const int em = 96;
			FontFamily family = font.FontFamily;
			// Converts the font's cell ascent from design units to pixels at this em. The baseline
			// row is then em/2 + ascent.
			float ascent = em * family.GetCellAscent(font.Style) / (float)family.GetEmHeight(font.Style);
			using (Font pixelFont = new Font(family, em, font.Style, GraphicsUnit.Pixel))
			using (Bitmap bitmap = new Bitmap(em * 2, em * 2, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Black);
					g.DrawString(character.ToString(), pixelFont, Brushes.White, em / 2, em / 2, StringFormat.GenericTypographic);
				}
				float baseline = em / 2 + ascent;
				BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				for (int y = 0; y < bitmap.Height; y++)
				{
					uint* row = (uint*)((byte*)data.Scan0 + y * data.Stride);
					int x = 0;
					while (x < bitmap.Width)
					{
						// Tests the green byte of each ARGB pixel against 128. White on black
						// makes every colour byte equal.
						if ((row[x] >> 8 & 0xFF) < 128) { x++; continue; }
						int start = x;
						while (x < bitmap.Width && (row[x] >> 8 & 0xFF) >= 128)
							x++;
						short index = (short)points.Count;
						// For example, a run of pixels 60 to 71 ends with x = 72, giving left (60
						// − 48)/96 = 0.125 and right 0.25. Each pixel row becomes a strip 1/96
						// tall.
						double left = (start - em / 2) / (double)em, right = (x - em / 2) / (double)em;
						double top = (baseline - y) / em, bottom = (baseline - y - 1) / em;
						points.Add(new Point(left, top, 0));
						points.Add(new Point(right, top, 0));
						points.Add(new Point(right, bottom, 0));
						points.Add(new Point(left, bottom, 0));
						// Indices start from the current point count, so several characters can be
						// appended to the same lists. All of them must stay within short range.
						// The two triangles share the same winding over TL, TR, BR, BL.
						indices.AddRange(new short[] { index, (short)(index + 2), (short)(index + 1), index, (short)(index + 3), (short)(index + 2) });
					}
				}
				bitmap.UnlockBits(data);
			}
		}
		#endregion
	}
}
