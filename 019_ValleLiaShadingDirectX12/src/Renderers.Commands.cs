/*
 * Builds the root signatures and pipeline states for each renderer, and records the draw calls for
 * each one: architectural base lines, flat and 360° backgrounds, the sky dome, cut icons and
 * planes, entity faces, lines and textures, perforated entities, information overlays,
 * measurements and move arrows. Every renderer uses the same pattern. CreateRootSignature(n) fixes
 * how many root parameters its shaders bind, and the pipeline states are created against that
 * signature. Set* methods copy constant structs into upload resources and usually bind their
 * descriptor tables. Draw* methods fill vertices (on the stack, in a mapped resource, or through
 * the resource allocator) and issue the draw. Release frees objects roughly in reverse order of
 * creation and then calls base.Release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Math;
using Color = System.Drawing.Color;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Shading.DirectX12
{
	// 各レンダラーのパイプライン生成と描画。Direct3D 12 は stubs/DirectX12 の代替で、何も描かない。

	public unsafe partial class RendererArchiBaseLine
	{
		/// <summary>
		/// The signature has two root parameters. Parameter 0 is the matrices descriptor table that
		/// SetMatrices binds.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(2); }
		private void CreatePipelineState()
		{
			// Both pipeline states share one root signature. DrawItem switches from the line state
			// (the base segment) to the face state (the filled end circles).
			d3dLinePipelineState = CreatePipelineState(d3dRootSignature);
			d3dFacePipelineState = CreatePipelineState(d3dRootSignature);
		}
		public void SetMatrices(MATRICES* matrices)
		{
			// Copies the whole MATRICES struct into the upload resource and then points root
			// parameter 0 at it. This must run before DrawItem so the draws use the current view.
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		/// <summary>
		/// 基線 (始点から終点) と両端の丸を描く
		/// </summary>
		public void DrawItem(ArchiBaseLineItem item)
		{
			SetPipelineState(d3dLinePipelineState);
			SetViewport();
			// The vertices and indices live on the stack only for this call; Draw receives them
			// through resourceAllocator, which backs every draw made with this renderer.
			POSITION_ONLY* vertices = stackalloc POSITION_ONLY[2];
			vertices[0] = new POSITION_ONLY(item.S);
			vertices[1] = new POSITION_ONLY(item.E);
			// The indices 0 and 1 form a single segment from S to E.
			short* indices = stackalloc short[] { 0, 1 };
			Draw(resourceAllocator, vertices, 2, (uint)sizeof(POSITION_ONLY), indices, 2);
			// The face pipeline is set after the segment is drawn, so both end circles are drawn
			// as filled triangles.
			SetPipelineState(d3dFacePipelineState);
			DrawCircle(item.CircleS);
			DrawCircle(item.CircleE);
		}
		private void DrawCircle(PointF center)
		{
			// There are 24 rim segments and the radius is 600 in model units. The disc is built
			// around whatever point is passed in, which is CircleS or CircleE here.
			const int divide = 24;
			const float radius = 600;
			// 仰角と方位角から、丸を視線に向ける
			PointF x = new PointF(1, 0, 0), y = new PointF(0, 1, 0);
			// Rotating the unit X and Y axes by elevation about X, then by -direction about Z,
			// gives two axes that lie in the disc's plane. The disc then faces the viewer.
			// elevation and direction are fields of the renderer.
			x.RotateX(elevation); x.RotateZ(-direction);
			y.RotateX(elevation); y.RotateZ(-direction);
			// There are divide rim vertices plus the center, stored last at index divide (24).
			// There are 24 triangles of 3 indices, so 72 indices in all.
			POSITION_ONLY* vertices = stackalloc POSITION_ONLY[divide + 1];
			short* indices = stackalloc short[divide * 3];
			vertices[divide] = new POSITION_ONLY(center);
			for (int i = 0; i < divide; i++)
			{
				// Example: with i = 6, angle = 2π·6/24 = π/2, so the rim point is center + y·600.
				double angle = 2 * System.Math.PI * i / divide;
				vertices[i] = new POSITION_ONLY(center + x * (float)(radius * System.Math.Cos(angle)) + y * (float)(radius * System.Math.Sin(angle)));
				// Each triangle is center, rim i, rim i+1. The modulo makes the last triangle (i =
				// 23) use rim 0, which closes the circle.
				indices[i * 3] = divide;
				indices[i * 3 + 1] = (short)i;
				indices[i * 3 + 2] = (short)((i + 1) % divide);
			}
			Draw(resourceAllocator, vertices, divide + 1, (uint)sizeof(POSITION_ONLY), indices, divide * 3);
		}
		public override void Release()
		{
			// The allocator and GPU objects are freed first, and the root signature after the
			// pipelines that use it. The base class is released last.
			resourceAllocator.Release();
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dFacePipelineState);
			Free(ref d3dLinePipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererBackgroundImage
	{
		/// <summary>
		/// A single root parameter: the descriptor table for the background texture at index 0.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(1); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		/// <summary>
		/// 背景色で塗る
		/// </summary>
		public void Clear()
		{
			// FromArgb(255, …) forces full alpha, whatever the stored int's high byte holds.
			Clear(Color.FromArgb(255, Color.FromArgb(gradationColor)));
		}
		/// <summary>
		/// 背景 (グラデーションまたは画像) を描く。設定が変わった時だけテクスチャを作り直す
		/// </summary>
		public void DrawBackground(ValleLia.Tools.ShadingSettings settings)
		{
			// The texture is rebuilt only when none exists yet or one of the cached settings
			// copied below has changed. Otherwise the existing texture and descriptor are reused
			// on every frame.
			if (textureResource == null || gradationType != settings.GradationType || gradationColor != settings.GradationColor
				|| gradationShade != settings.GradationShade || imageFileName != settings.ImageFileName)
			{
				gradationType = settings.GradationType;
				gradationColor = settings.GradationColor;
				gradationShade = settings.GradationShade;
				imageFileName = settings.ImageFileName;
				// The image path is used only when the background type is Image and the file
				// exists. A missing file falls back to the gradient.
				gradation = settings.BackgroundType != ValleLia.Tools.ShadingBackgroundTypes.Image || !System.IO.File.Exists(imageFileName);
				// The previous texture is freed before its replacement is created, so only one
				// texture is held at a time.
				Free(ref textureResource);
				// The bitmap is needed only to read its size and to create the texture, and it is
				// disposed right after.
				using (Bitmap bitmap = CreateBackgroundBitmap())
				{
					imageWidth = bitmap.Width;
					imageHeight = bitmap.Height;
					textureResource = CreateTextureResource(bitmap);
				}
				// Heap slot 0 is pointed at the new texture. Root parameter 0 reads it through
				// textureGpuDescriptorPtr.
				textureGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, textureResource);
			}
			// The bind order is root signature, descriptor heap, pipeline, viewport, then table 0.
			// The table can only be set once the signature and heap are bound.
			SetRootSignature(d3dRootSignature);
			SetDescriptorHeaps(d3dDescriptorHeap);
			SetPipelineState(d3dPipelineState);
			SetViewport();
			SetRootDescriptorTable(0, textureGpuDescriptorPtr);
			// 画面全体を覆う四角形。fit でない画像は画素の大きさのまま中央に置く
			float w = fit || gradation ? 1 : System.Math.Min(1, imageWidth / (float)RenderTarget.Width);
			float h = fit || gradation ? 1 : System.Math.Min(1, imageHeight / (float)RenderTarget.Height);
			// The vertex resource is mapped and written directly. It must already hold at least
			// six POSITION_TEXTURE entries.
			POSITION_TEXTURE* vertices = (POSITION_TEXTURE*)MapResource(verticesResource);
			// Each row is x, y, tu, tv. The six rows form two triangles that share the top-right
			// and bottom-left corners. tv = 0 sits at the top edge (positive y), so the bitmap is
			// not flipped.
			float[,] corners = { { -w, h, 0, 0 }, { w, h, 1, 0 }, { -w, -h, 0, 1 }, { w, h, 1, 0 }, { w, -h, 1, 1 }, { -w, -h, 0, 1 } };
			for (int i = 0; i < 6; i++)
			{
				vertices[i].x = corners[i, 0];
				vertices[i].y = corners[i, 1];
				vertices[i].z = 1;
				vertices[i].tu = corners[i, 2];
				vertices[i].tv = corners[i, 3];
			}
			// This is a non-indexed draw of the six vertices just written.
			DrawVertices(verticesResource, (uint)sizeof(POSITION_TEXTURE), 6);
		}
		/// <summary>
		/// グラデーション (色から色 × 濃淡) または画像ファイル
		/// </summary>
		private Bitmap CreateBackgroundBitmap()
		{
			// Image.FromFile keeps its file open until it is disposed. Copying it into a new
			// Bitmap lets the file be released at the end of the using block.
			if (!gradation)
			{
				fit = true;
				using (Image image = Image.FromFile(imageFileName))
					return new Bitmap(image);
			}
			// A gradient is always rendered into a fixed 256×256 bitmap and stretched by the
			// full-screen quad.
			Bitmap bitmap = new Bitmap(256, 256);
			Color color = Color.FromArgb(255, Color.FromArgb(gradationColor));
			// The shade is the base color scaled by gradationShade percent, with each channel
			// capped at 255. Example: R = 200 gives 255 at 150% (300 capped) and 100 at 50%.
			Color shade = Color.FromArgb(255, System.Math.Min(255, color.R * gradationShade / 100), System.Math.Min(255, color.G * gradationShade / 100), System.Math.Min(255, color.B * gradationShade / 100));
			// The angle depends only on gradationType. The brush runs from shade to color across
			// the square at that angle.
			float angle = ValleLia.Tools.ShadingSettings.GetShadingGradationAngle(gradationType);
			using (Graphics g = Graphics.FromImage(bitmap))
			using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Rectangle(0, 0, 256, 256), shade, color, angle))
				g.FillRectangle(brush, 0, 0, 256, 256);
			return bitmap;
		}
		public override void Release()
		{
			Free(ref textureResource);
			Free(ref verticesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererBackgroundImage360
	{
		/// <summary>
		/// 360度画像が読めている時に true
		/// </summary>
		public bool EnabledTexture { get { return textureResource != null; } }
		/// <summary>
		/// Two root parameters. DrawBackground binds the matrices table at 0 and the texture table
		/// at 1.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(2); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		private void CreateVerticesResource()
		{
			// The index buffer takes 2 bytes per index because the indices are 16-bit shorts,
			// which matches DXGI_FORMAT_R16_UINT in DrawBackground.
			verticesResource = CreateResource((ulong)sizeof(POSITION_TEXTURE) * VertexCount);
			indicesResource = CreateResource(IndexCount * 2UL);
			// 球面を経度 XDivideCount、緯度 YDivideCount に分けた帯の三角形
			short* indices = (short*)MapResource(indicesResource);
			int n = 0;
			for (int y = 0; y < YDivideCount; y++)
				for (int x = 0; x < XDivideCount; x++)
				{
					// Each row has XDivideCount+1 vertices, since the seam column is repeated. i0
					// is a cell's top-left, i1 the one to its right, i2 the one below, and i3
					// below-right. Example: with XDivideCount = 4, y = 1 and x = 2, these are 7,
					// 8, 12 and 13.
					short i0 = (short)(y * (XDivideCount + 1) + x), i1 = (short)(i0 + 1), i2 = (short)(i0 + XDivideCount + 1), i3 = (short)(i2 + 1);
					// This guard keeps writes inside the IndexCount entries. The break leaves only
					// the inner x loop.
					if (n + 6 > IndexCount) break;
					// Two triangles per cell: (i0, i2, i1) and (i1, i2, i3).
					indices[n++] = i0; indices[n++] = i2; indices[n++] = i1;
					indices[n++] = i1; indices[n++] = i2; indices[n++] = i3;
				}
		}
		private void ReleaseTextureResource()
		{
			Free(ref textureResource);
		}
		/// <summary>
		/// 視点を囲む半径 distance の球に、方位と前後左右の傾きを付けた頂点を置く
		/// </summary>
		public void SetVertices(float distance, double azimuth, double slopeFrontBack, double slopeLeftRight)
		{
			// The vertex resource from CreateVerticesResource is rewritten in full. SetVertices
			// must therefore run after that method and again whenever distance or orientation
			// changes.
			POSITION_TEXTURE* vertices = (POSITION_TEXTURE*)MapResource(verticesResource);
			for (int y = 0; y <= YDivideCount; y++)
				for (int x = 0; x <= XDivideCount; x++)
				{
					// Longitude runs from 0 to 2π across x. Latitude runs from 0 at the +Z pole to
					// π at the -Z pole, so y = 0 is the top row of the image.
					double longitude = 2 * System.Math.PI * x / XDivideCount, latitude = System.Math.PI * y / YDivideCount;
					PointF p = new PointF((float)(distance * System.Math.Sin(latitude) * System.Math.Cos(longitude)),
						(float)(distance * System.Math.Sin(latitude) * System.Math.Sin(longitude)), (float)(distance * System.Math.Cos(latitude)));
					// The order is fixed: the front/back tilt about X, then the left/right tilt
					// about Y, then -azimuth about Z. Changing the order changes the result when
					// several angles are non-zero.
					p.RotateX((float)slopeFrontBack);
					p.RotateY((float)slopeLeftRight);
					p.RotateZ((float)-azimuth);
					// The vertex layout matches the i0 formula in CreateVerticesResource: the row
					// is y and the stride is XDivideCount+1.
					POSITION_TEXTURE* v = vertices + y * (XDivideCount + 1) + x;
					v->x = p.X; v->y = p.Y; v->z = p.Z;
					// Equirectangular mapping. The repeated last column gets tu = 1 and the first
					// gets tu = 0, so the texture wraps without a gap at the seam.
					v->tu = x / (float)XDivideCount;
					v->tv = y / (float)YDivideCount;
				}
		}
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void Clear()
		{
			Clear(Color.Black);
		}
		/// <summary>
		/// 視点を中心に球を描く
		/// </summary>
		public void DrawBackground(PointF eye)
		{
			MATRIX world;
			// Translating the sphere to the eye keeps the viewer at its center, so the background
			// never comes closer when the camera moves.
			RendererCommon.Translation(eye.X, eye.Y, eye.Z, &world);
			SetRootSignature(d3dRootSignature);
			SetDescriptorHeaps(d3dDescriptorHeap);
			SetPipelineState(d3dPipelineState);
			SetViewport();
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
			SetRootDescriptorTable(1, textureGpuDescriptorPtr);
			// The world matrix is passed as 16 32-bit root constants rather than through a
			// resource.
			SetGraphicsRoot32BitConstants(2, 16, &world);
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			// The views cover the whole vertex and index resources. The stride must match
			// POSITION_TEXTURE, as written by SetVertices.
			vertexBufferView.BufferLocation = verticesResource->GetGPUVirtualAddress();
			vertexBufferView.SizeInBytes = (uint)verticesResource->Size;
			vertexBufferView.StrideInBytes = (uint)sizeof(POSITION_TEXTURE);
			indexBufferView.BufferLocation = indicesResource->GetGPUVirtualAddress();
			indexBufferView.SizeInBytes = (uint)indicesResource->Size;
			indexBufferView.Format = DXGI_FORMAT.DXGI_FORMAT_R16_UINT;
			DrawTriangles(&vertexBufferView, &indexBufferView, IndexCount);
		}
		public override void Release()
		{
			Free(ref textureResource);
			Free(ref indicesResource);
			Free(ref verticesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererBackgroundSky
	{
		/// <summary>
		/// Two root parameters. DrawBackground binds the matrices table at 0.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(2); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			// Unlike some other renderers, this one only writes the matrices here. The table is
			// bound inside DrawBackground.
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void Clear()
		{
			Clear(Color.Black);
		}
		/// <summary>
		/// 空 (天頂色から地平色) と大地 (遠くの色から近くの色) の半球を描く
		/// </summary>
		public void DrawBackground(ValleLia.Tools.ShadingSettings settings)
		{
			// SkyDistance is the dome radius: the zenith and nadir sit at ±distance on Z, and the
			// horizon ring sits at that radius in the Z = 0 plane.
			float distance = settings.SkyDistance;
			POSITION_COLORED* vertices = (POSITION_COLORED*)MapResource(verticesResource);
			short* indices = (short*)MapResource(indicesResource);
			// 0: 天頂、1: 真下、2 から: 地平線の輪 (空の色と大地の色の2周)
			vertices[0] = new POSITION_COLORED { z = distance, color = (uint)(settings.SkyTopColor | unchecked((int)0xFF000000)) };
			vertices[1] = new POSITION_COLORED { z = -distance, color = (uint)(settings.EarthNearColor | unchecked((int)0xFF000000)) };
			// Vertex layout: 0 is the zenith and 1 the nadir. The DivideCount ring vertices from
			// index 2 carry the sky color, and the next DivideCount carry the earth color. Both
			// rings share positions, so the color changes sharply at the horizon.
			for (int i = 0; i < DivideCount; i++)
			{
				double angle = 2 * System.Math.PI * i / DivideCount;
				float x = (float)(distance * System.Math.Cos(angle)), y = (float)(distance * System.Math.Sin(angle));
				vertices[2 + i] = new POSITION_COLORED { x = x, y = y, color = (uint)(settings.SkyButtomColor | unchecked((int)0xFF000000)) };
				vertices[2 + DivideCount + i] = new POSITION_COLORED { x = x, y = y, color = (uint)(settings.EarthFarColor | unchecked((int)0xFF000000)) };
				// Example: with DivideCount = 8 and i = 7, next is 0. The sky triangle is (0, 9,
				// 2) and the earth triangle is (1, 10, 17). The earth triangle lists next before
				// i, the reverse of the sky triangle.
				int next = (i + 1) % DivideCount;
				indices[i * 6 + 0] = 0; indices[i * 6 + 1] = (short)(2 + i); indices[i * 6 + 2] = (short)(2 + next);
				indices[i * 6 + 3] = 1; indices[i * 6 + 4] = (short)(2 + DivideCount + next); indices[i * 6 + 5] = (short)(2 + DivideCount + i);
			}
			// Every call rebuilds the vertices and indices from the current settings before
			// binding, so colors and distance take effect immediately.
			SetRootSignature(d3dRootSignature);
			SetDescriptorHeaps(d3dDescriptorHeap);
			SetPipelineState(d3dPipelineState);
			SetViewport();
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			vertexBufferView.BufferLocation = verticesResource->GetGPUVirtualAddress();
			vertexBufferView.SizeInBytes = (uint)verticesResource->Size;
			vertexBufferView.StrideInBytes = (uint)sizeof(POSITION_COLORED);
			indexBufferView.BufferLocation = indicesResource->GetGPUVirtualAddress();
			indexBufferView.SizeInBytes = (uint)indicesResource->Size;
			indexBufferView.Format = DXGI_FORMAT.DXGI_FORMAT_R16_UINT;
			DrawTriangles(&vertexBufferView, &indexBufferView, IndexCount);
		}
		public override void Release()
		{
			Free(ref indicesResource);
			Free(ref verticesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererCutIcon
	{
		/// <summary>
		/// A single root parameter: the icon texture table.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(1); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		/// <summary>
		/// 断面のアイコンを画面の位置 (画素) に置く。MaxIconCount を超えた分は置かない
		/// </summary>
		public void Draw(System.Drawing.Point location)
		{
			// The vertex space holds MaxIconCount quads, so any further icons are dropped
			// silently.
			if (iconCount >= MaxIconCount)
				return;
			// Pixels map to clip space with y flipped. Example: with Width 800 and X = 200, left =
			// -0.5. A 32-pixel-wide icon then gives right = -0.5 + 0.08 = -0.42. location is the
			// icon's top-left corner.
			float left = location.X * 2f / RenderTarget.Width - 1, top = 1 - location.Y * 2f / RenderTarget.Height;
			float right = left + iconSize.Width * 2f / RenderTarget.Width, bottom = top - iconSize.Height * 2f / RenderTarget.Height;
			float[,] corners = { { left, top, 0, 0 }, { right, top, 1, 0 }, { left, bottom, 0, 1 }, { right, top, 1, 0 }, { right, bottom, 1, 1 }, { left, bottom, 0, 1 } };
			// Each icon writes its six vertices at offset iconCount·6, so the icons pack one after
			// another.
			POSITION_TEXTURE* v = vertices + iconCount * 6;
			for (int i = 0; i < 6; i++)
			{
				v[i].x = corners[i, 0]; v[i].y = corners[i, 1]; v[i].z = 0;
				v[i].tu = corners[i, 2]; v[i].tv = corners[i, 3];
			}
			iconCount++;
		}
		/// <summary>
		/// All icons queued by Draw are drawn in one call, before base.End runs.
		/// </summary>
		public override void End()
		{
			DrawVertices(verticesResource, (uint)sizeof(POSITION_TEXTURE), iconCount * 6);
			base.End();
		}
		public override void Release()
		{
			Free(ref textureResource);
			Free(ref verticesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererCutPlane
	{
		/// <summary>
		/// Two root parameters. SetMatrices binds table 0, and Draw passes the color as four root
		/// constants at index 1.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(2); }
		private void CreatePipelineState()
		{
			d3dLinePipelineState = CreatePipelineState(d3dRootSignature);
			d3dFacePipelineState = CreatePipelineState(d3dRootSignature);
		}
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		/// <summary>
		/// 断面の四角形 (面は半透明、枠は線) を描く
		/// </summary>
		public void Draw(PointF[] corners, Color color)
		{
			// Color bytes are converted to 0–1 floats. Example: A = 128 gives about 0.5, which the
			// face pass uses for its translucency.
			MATERIAL material = new MATERIAL { r = color.R / 255f, g = color.G / 255f, b = color.B / 255f, a = color.A / 255f };
			SetGraphicsRoot32BitConstants(1, 4, &material);
			SetViewport();
			POSITION_ONLY* face = (POSITION_ONLY*)MapResource(faceVerticesResource);
			// The quad is split into (0,1,2) and (0,2,3). corners must hold four points in
			// perimeter order, or the triangles cross.
			int[] order = { 0, 1, 2, 0, 2, 3 };
			for (int i = 0; i < 6; i++)
				face[i] = new POSITION_ONLY(corners[order[i]]);
			// The face is drawn before the outline, and each pass uses its own mapped resource.
			SetPipelineState(d3dFacePipelineState);
			DrawVertices(faceVerticesResource, (uint)sizeof(POSITION_ONLY), 6);
			POSITION_ONLY* line = (POSITION_ONLY*)MapResource(lineVerticesResource);
			for (int i = 0; i < 8; i++)
				line[i] = new POSITION_ONLY(corners[(i + 1) / 2 % 4]);
			SetPipelineState(d3dLinePipelineState);
			DrawVertices(lineVerticesResource, (uint)sizeof(POSITION_ONLY), 8);
		}
		public override void Release()
		{
			Free(ref faceVerticesResource);
			Free(ref lineVerticesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dFacePipelineState);
			Free(ref d3dLinePipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityItem
	{
		/// <summary>
		/// Six root parameters, for the matrices, cut planes and three lights written below, among
		/// others.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(6); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			// The same matrices are forwarded to rendererLine so that the line pass in DrawItem
			// and DrawBuffer matches the triangles.
			rendererLine.SetMatrices(matrices);
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
			rendererLine.SetCutPlanes(cutPlanes);
		}
		public void SetLights(LIGHT* lights)
		{
			// Each of the three lights has its own resource, filled from consecutive elements.
			// lights must point to at least three LIGHT values.
			WriteResource(light1Resource, lights, (ulong)sizeof(LIGHT));
			WriteResource(light2Resource, lights + 1, (ulong)sizeof(LIGHT));
			WriteResource(light3Resource, lights + 2, (ulong)sizeof(LIGHT));
		}
		/// <summary>
		/// 三角形はこのパスで、線は線のパスで描く
		/// </summary>
		public void DrawItem(ShadingEntity.Item item)
		{
			// Triangles go through resourceAllocator with this renderer's pipeline, three indices
			// per triangle.
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
			if (item.LineCount > 0)
			{
				D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
				D3D12_INDEX_BUFFER_VIEW indexBufferView;
				// The line indices reuse the same vertex data. The allocator uploads both and
				// returns views that rendererLine draws with two indices per line.
				resourceAllocator.Allocate(item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.LineIndices, item.LineCount * 2, &vertexBufferView, &indexBufferView);
				rendererLine.Draw(&vertexBufferView, &indexBufferView, item.LineCount * 2);
			}
		}
		public void DrawItem(ShadingEntity.DrillItem item)
		{
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
		}
		/// <summary>
		/// 頂点バッファに載っている面と線を描く
		/// </summary>
		public void DrawBuffer(ShadingEntityBuffer.Item item)
		{
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			// Views are built over the item's persistent buffers and no upload is made. GetViews
			// is called twice, because the triangles and lines share the vertex buffer but have
			// separate index buffers.
			ShadingEntityBuffer.GetViews(item.VertexBuffer, (uint)sizeof(POSITION_NORMAL), item.TriangleIndexBuffer, &vertexBufferView, &indexBufferView);
			// Empty triangle or line sets are skipped rather than drawn with a count of zero.
			if (item.TriangleCount > 0)
				DrawTriangles(&vertexBufferView, &indexBufferView, item.TriangleCount * 3);
			ShadingEntityBuffer.GetViews(item.VertexBuffer, (uint)sizeof(POSITION_NORMAL), item.LineIndexBuffer, &vertexBufferView, &indexBufferView);
			if (item.LineCount > 0)
				rendererLine.Draw(&vertexBufferView, &indexBufferView, item.LineCount * 2);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			// The line renderer is owned by this renderer and is released along with it.
			rendererLine.Release();
			Free(ref light3Resource);
			Free(ref light2Resource);
			Free(ref light1Resource);
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityItemForLine
	{
		/// <summary>
		/// Five root parameters. Only the matrices and cut planes are written here.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(5); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
		}
		public override void Release()
		{
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityLineItem
	{
		/// <summary>
		/// Five root parameters. The matrices and cut planes are written through the Set methods.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(5); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
		}
		public void DrawItem(ShadingEntity.LineItem item)
		{
			// item.Count is the number of line segments, so the draw uses two indices per segment.
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_ONLY), item.Indices, item.Count * 2);
		}
		public void DrawBuffer(ShadingEntityBuffer.LineItem item)
		{
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			// The views come from the item's persistent buffers, and the index count is again two
			// per segment.
			ShadingEntityBuffer.GetViews(item.VertexBuffer, (uint)sizeof(POSITION_ONLY), item.IndexBuffer, &vertexBufferView, &indexBufferView);
			DrawTriangles(&vertexBufferView, &indexBufferView, item.Count * 2);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityFaceItem
	{
		/// <summary>
		/// Five root parameters, with the matrices and cut planes written through the Set methods.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(5); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
		}
		public void DrawItem(ShadingEntity.FaceItem item)
		{
			// item.Count is the number of triangles, so the draw uses three indices per triangle.
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_ONLY), item.Indices, item.Count * 3);
		}
		public void DrawBuffer(ShadingEntityBuffer.FaceItem item)
		{
			D3D12_VERTEX_BUFFER_VIEW vertexBufferView;
			D3D12_INDEX_BUFFER_VIEW indexBufferView;
			ShadingEntityBuffer.GetViews(item.VertexBuffer, (uint)sizeof(POSITION_ONLY), item.IndexBuffer, &vertexBufferView, &indexBufferView);
			DrawTriangles(&vertexBufferView, &indexBufferView, item.Count * 3);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityTextureItem
	{
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(5); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
		}
		/// <summary>
		/// テクスチャはヒープの 2 番から順に割り当てる。MaxTextureCount を超えたフレームでは描かない
		/// </summary>
		public void DrawItem(ShadingEntity.TextureItem item)
		{
			// Items without a texture resource are skipped, and so are items once MaxTextureCount
			// descriptors have been handed out.
			if (item.Resource == null || textureCount >= MaxTextureCount)
				return;
			// Slots 0 and 1 of the heap are left to other descriptors. Textures use slot 2 +
			// textureCount, and the post-increment moves the next one on. Example: the third
			// texture goes into slot 4.
			SetRootDescriptorTable(3, CreateGpuDescriptorPtr(d3dDescriptorHeap, 2 + textureCount++, item.Resource));
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_TEXTURE), item.Indices, item.Count * 3);
		}
		/// <summary>
		/// テクスチャ画像のリソース
		/// </summary>
		public static ID3D12Resource* CreateTexture(ID3D12Device* d3dDevice, Bitmap bitmap)
		{
			// A committed texture of the bitmap's size in B8G8R8A8 format is created in the
			// generic-read state, and CopyBitmap then fills it with the bitmap's pixels.
			ID3D12Resource* resource = d3dDevice->CreateCommittedResource((ulong)bitmap.Width, (uint)bitmap.Height, DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM, D3D12_RESOURCE_STATES.D3D12_RESOURCE_STATE_GENERIC_READ);
			CopyBitmap(bitmap, resource);
			return resource;
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererEntityPerforatedItem
	{
		/// <summary>
		/// Six root parameters. Index 0 holds the matrices table, 1 the world matrix constants and
		/// 2 the cut-planes table, as bound by SetWorld and DrawDrillItem.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(6); }
		/// <summary>
		/// The front and back variants let DrawItem choose the culled side through the front field.
		/// Each stage below has its own pair.
		/// </summary>
		private void CreatePipelineState()
		{
			d3dPipelineStateFront = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateBack = CreatePipelineState(d3dRootSignature);
		}
		private void CreatePipelineStateSetDepthStencil()
		{
			d3dPipelineStateFrontSetDepthStencil = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateBackSetDepthStencil = CreatePipelineState(d3dRootSignature);
		}
		private void CreatePipelineStateResetDepth()
		{
			d3dPipelineStateFrontResetDepth = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateBackResetDepth = CreatePipelineState(d3dRootSignature);
		}
		private void CreatePipelineStateResetStencil()
		{
			d3dPipelineStateFrontResetStencil = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateBackResetStencil = CreatePipelineState(d3dRootSignature);
		}
		private void CreatePipelineStateStencilStep()
		{
			d3dPipelineStateStencilStep1 = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateStencilStep2 = CreatePipelineState(d3dRootSignature);
			d3dPipelineStateStencilStep3 = CreatePipelineState(d3dRootSignature);
		}
		private void CreatePipelineStateLine() { d3dPipelineStateLine = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
		}
		public void SetCutPlanes(CUTPLANES* cutPlanes)
		{
			WriteResource(cutPlanesResource, cutPlanes, (ulong)sizeof(CUTPLANES));
		}
		public void SetLights(LIGHT* lights)
		{
			WriteResource(light1Resource, lights, (ulong)sizeof(LIGHT));
			WriteResource(light2Resource, lights + 1, (ulong)sizeof(LIGHT));
			WriteResource(light3Resource, lights + 2, (ulong)sizeof(LIGHT));
		}
		public void SetWorld(MATRIX* matrix)
		{
			*worldMatrix = *matrix;
			SetGraphicsRoot32BitConstants(1, 16, worldMatrix);
		}
		/// <summary>
		/// 穴の面をステンシルに書き (1)、穴の中を抜いて (2)、深度を戻す (3)
		/// </summary>
		public void DrawDrillItem(ShadingEntity.DrillItem item)
		{
			SetViewport();
			// The matrices and cut planes are rebound on each call, so the drill pass does not
			// depend on what was bound before it.
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
			SetRootDescriptorTable(2, cutPlanesGpuDescriptorPtr);
			// The same triangles are drawn once in each of the three stencil states. The order
			// must stay 1, 2, 3, as the summary above describes.
			ID3D12PipelineState*[] steps = { d3dPipelineStateStencilStep1, d3dPipelineStateStencilStep2, d3dPipelineStateStencilStep3 };
			for (int i = 0; i < steps.Length; i++)
			{
				SetPipelineState(steps[i]);
				Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
			}
		}
		/// <summary>
		/// 穴の開く図形: 表または裏 (SetCull) の面を、穴の所を除いて描く
		/// </summary>
		public void DrawItem(ShadingEntity.Item item)
		{
			// The depth/stencil-marking state comes first, then the shaded pass draws the same
			// triangles using what was marked.
			SetPipelineState(front ? d3dPipelineStateFrontSetDepthStencil : d3dPipelineStateBackSetDepthStencil);
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
			SetPipelineState(front ? d3dPipelineStateFront : d3dPipelineStateBack);
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.TriangleIndices, item.TriangleCount * 3);
			SetPipelineState(front ? d3dPipelineStateFrontResetDepth : d3dPipelineStateBackResetDepth);
			SetPipelineState(front ? d3dPipelineStateFrontResetStencil : d3dPipelineStateBackResetStencil);
			SetPipelineState(d3dPipelineStateLine);
			// The outline is drawn last with the line pipeline, two indices per edge.
			Draw(resourceAllocator, item.Vertices, item.VertexCount, (uint)sizeof(POSITION_NORMAL), item.LineIndices, item.LineCount * 2);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref light3Resource);
			Free(ref light2Resource);
			Free(ref light1Resource);
			Free(ref cutPlanesResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineStateLine);
			Free(ref d3dPipelineStateStencilStep3);
			Free(ref d3dPipelineStateStencilStep2);
			Free(ref d3dPipelineStateStencilStep1);
			Free(ref d3dPipelineStateBackResetStencil);
			Free(ref d3dPipelineStateBackResetDepth);
			Free(ref d3dPipelineStateBackSetDepthStencil);
			Free(ref d3dPipelineStateBack);
			Free(ref d3dPipelineStateFrontResetStencil);
			Free(ref d3dPipelineStateFrontResetDepth);
			Free(ref d3dPipelineStateFrontSetDepthStencil);
			Free(ref d3dPipelineStateFront);
			Free(ref d3dRootSignature);
			// worldMatrix is set to null after it is freed, so a second Release does not free it
			// twice.
			if (worldMatrix != null)
				System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)worldMatrix);
			worldMatrix = null;
			base.Release();
		}
	}

	public unsafe partial class RendererInformation
	{
		/// <summary>
		/// A single root parameter: the overlay texture table.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(1); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		/// <summary>
		/// 文字列を左上から1行ずつビットマップに書き、画面の左上に重ねる
		/// </summary>
		public void DrawInformation(string[] strings)
		{
			// The bitmap is cleared to transparent on every call, so no text from earlier calls
			// remains.
			graphics.Clear(Color.Transparent);
			int y = OffsetSize;
			foreach (string s in strings)
			{
				// Black text one pixel down and right, with white text on top, gives a drop
				// shadow. Null strings are drawn as empty.
				graphics.DrawString(s ?? "", font, Brushes.Black, OffsetSize + 1, y + 1);
				graphics.DrawString(s ?? "", font, Brushes.White, OffsetSize, y);
				// Each line moves down by FontSize + OffsetSize pixels, starting at OffsetSize.
				y += FontSize + OffsetSize;
			}
			// The bitmap is uploaded on every call, even when the strings have not changed.
			CopyBitmap(bitmap, textureResource);
			// The quad is anchored at the top-left of clip space and is BitmapSize pixels square.
			// Example: BitmapSize 512 on a 1024-wide target gives right = 0.
			float right = -1 + BitmapSize * 2f / RenderTarget.Width, bottom = 1 - BitmapSize * 2f / RenderTarget.Height;
			float[,] corners = { { -1, 1, 0, 0 }, { right, 1, 1, 0 }, { -1, bottom, 0, 1 }, { right, 1, 1, 0 }, { right, bottom, 1, 1 }, { -1, bottom, 0, 1 } };
			POSITION_TEXTURE* vertices = (POSITION_TEXTURE*)MapResource(verticesResource);
			for (int i = 0; i < 6; i++)
			{
				vertices[i].x = corners[i, 0]; vertices[i].y = corners[i, 1]; vertices[i].z = 0;
				vertices[i].tu = corners[i, 2]; vertices[i].tv = corners[i, 3];
			}
			SetRootSignature(d3dRootSignature);
			SetDescriptorHeaps(d3dDescriptorHeap);
			SetPipelineState(d3dPipelineState);
			SetViewport();
			SetRootDescriptorTable(0, textureGpuDescriptorPtr);
			DrawVertices(verticesResource, (uint)sizeof(POSITION_TEXTURE), 6);
		}
		public override void Release()
		{
			ReleaseGraphics();
			Free(ref textureResource);
			Free(ref verticesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererInformationItem
	{
		/// <summary>
		/// Four root parameters: matrices at 0, light at 1 and world constants at 2, as bound
		/// below.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(4); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		private void CreateFacePipelineState() { d3dFacePipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		public void SetLight(LIGHT* light)
		{
			WriteResource(lightResource, light, (ulong)sizeof(LIGHT));
			SetRootDescriptorTable(1, lightGpuDescriptorPtr);
		}
		/// <summary>
		/// 情報の文字と、その寸法線を描く
		/// </summary>
		public void Draw(InfomationItem item)
		{
			SetViewport();
			SetPipelineState(d3dFacePipelineState);
			MATRIX world;
			// The identity world matrix means the text and measurement entities are drawn in world
			// coordinates as they are.
			RendererCommon.Identity(&world);
			SetGraphicsRoot32BitConstants(2, 16, &world);
			// Text uses the face pipeline. The measurement entities below use d3dPipelineState,
			// and the method returns after the text when there are none.
			if (item.TextShadingEntity != null)
				Draw(resourceAllocator, item.TextShadingEntity);
			if (item.MeasureItems == null)
				return;
			SetPipelineState(d3dPipelineState);
			foreach (MeasureItem measureItem in item.MeasureItems)
			{
				if (measureItem.ShadingEntity != null)
					Draw(resourceAllocator, measureItem.ShadingEntity);
			}
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref lightResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dFacePipelineState);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererMeasureItem
	{
		/// <summary>
		/// Four root parameters: matrices at 0 and light at 1, as bound by the Set methods.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(4); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		private void CreateFacePipelineState() { d3dFacePipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		public void SetLight(LIGHT* light)
		{
			WriteResource(lightResource, light, (ulong)sizeof(LIGHT));
			SetRootDescriptorTable(1, lightGpuDescriptorPtr);
		}
		/// <summary>
		/// 計測線 (始点、終点、引出し) と、計測した面、文字を描く
		/// </summary>
		public void Draw(List<MeasureItem> items)
		{
			SetViewport();
			POSITION_ONLY* vertices = stackalloc POSITION_ONLY[3];
			// The indices 0-1 and 1-2 form two segments, S→E and E→Leader, which share the middle
			// vertex.
			short* indices = stackalloc short[] { 0, 1, 1, 2 };
			foreach (MeasureItem item in items)
			{
				// The line pipeline is set again on each pass because the previous item may have
				// switched to the face pipeline.
				SetPipelineState(d3dPipelineState);
				vertices[0] = new POSITION_ONLY(item.S);
				vertices[1] = new POSITION_ONLY(item.E);
				vertices[2] = new POSITION_ONLY(item.Leader);
				Draw(resourceAllocator, vertices, 3, (uint)sizeof(POSITION_ONLY), indices, 4);
				// The faces and the entity are drawn only when ShowFace is set. Otherwise only the
				// three-point line is drawn.
				if (!item.ShowFace)
					continue;
				SetPipelineState(d3dFacePipelineState);
				DrawFaces(item.SFaces);
				DrawFaces(item.EFaces);
				if (item.ShadingEntity != null)
					Draw(resourceAllocator, item.ShadingEntity);
			}
		}
		/// <summary>
		/// 3点ずつの三角形
		/// </summary>
		private void DrawFaces(PointFArray faces)
		{
			if (faces == null || faces.Count < 3)
				return;
			// The point count is rounded down to whole triangles. Example: 8 points give 6, so two
			// triangles are drawn and the last two points are ignored.
			int count = faces.Count / 3 * 3;
			POSITION_ONLY[] vertices = new POSITION_ONLY[count];
			short[] indices = new short[count];
			for (int i = 0; i < count; i++)
			{
				vertices[i] = new POSITION_ONLY(faces[i]);
				indices[i] = (short)i;
			}
			// fixed pins both managed arrays for the duration of the Draw call.
			fixed (POSITION_ONLY* v = vertices)
			fixed (short* x = indices)
				Draw(resourceAllocator, v, count, (uint)sizeof(POSITION_ONLY), x, count);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref lightResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dFacePipelineState);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererMeasurePoint
	{
		/// <summary>
		/// Three root parameters. SetMatrices binds table 0 and Draw passes the color as root
		/// constants at index 1.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(3); }
		private void CreatePipelineState()
		{
			// There are opaque and alpha variants of the line and face states. Draw uses the two
			// line states to pick the current point's look.
			d3dLinePipelineState = CreatePipelineState(d3dRootSignature);
			d3dFacePipelineState = CreatePipelineState(d3dRootSignature);
			d3dAlphaLinePipelineState = CreatePipelineState(d3dRootSignature);
			d3dAlphaFacePipelineState = CreatePipelineState(d3dRootSignature);
		}
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		/// <summary>
		/// 計測の基点: 今の点は不透明で、他の点は alpha の透明度で、視線に向けた十字を描く
		/// </summary>
		public void Draw(MeasureBasePoints basePoints)
		{
			SetViewport();
			// Axes of length TextSize are rotated the same way as the base-line circles, so each
			// cross lies in the plane facing the viewer.
			PointF x = new PointF(TextSize, 0, 0), y = new PointF(0, TextSize, 0);
			x.RotateX(elevation); x.RotateZ(-direction);
			y.RotateX(elevation); y.RotateZ(-direction);
			// The indices 0-1 and 2-3 form two separate segments: the horizontal and vertical
			// arms.
			short* indices = stackalloc short[] { 0, 1, 2, 3 };
			POSITION_ONLY* vertices = stackalloc POSITION_ONLY[4];
			for (int i = 0; i < basePoints.Points.Length; i++)
			{
				bool current = i == basePoints.Current;
				// The current point is opaque red (1,0,0). Every other point is yellow (1,1,0)
				// with alpha as its opacity.
				MATERIAL material = new MATERIAL { r = 1, g = current ? 0 : 1, b = 0, a = current ? 1 : alpha };
				SetGraphicsRoot32BitConstants(1, 4, &material);
				SetPipelineState(current ? d3dLinePipelineState : d3dAlphaLinePipelineState);
				PointF center = basePoints.Points[i].Point;
				vertices[0] = new POSITION_ONLY(center - x);
				vertices[1] = new POSITION_ONLY(center + x);
				vertices[2] = new POSITION_ONLY(center - y);
				vertices[3] = new POSITION_ONLY(center + y);
				Draw(resourceAllocator, vertices, 4, (uint)sizeof(POSITION_ONLY), indices, 4);
			}
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dAlphaFacePipelineState);
			Free(ref d3dAlphaLinePipelineState);
			Free(ref d3dFacePipelineState);
			Free(ref d3dLinePipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererMoveArrow
	{
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(4); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		private void CreateLinePipelineState() { d3dLinePipelineState = CreatePipelineState(d3dRootSignature); }
		public void SetMatrices(MATRICES* matrices)
		{
			WriteResource(matricesResource, matrices, (ulong)sizeof(MATRICES));
			SetRootDescriptorTable(0, matricesGpuDescriptorPtr);
		}
		public void SetLight(LIGHT* light)
		{
			WriteResource(lightResource, light, (ulong)sizeof(LIGHT));
			SetRootDescriptorTable(1, lightGpuDescriptorPtr);
		}
		/// <summary>
		/// 移動の矢印 (6方向) を描く
		/// </summary>
		public void Draw(MoveEntityManager moveEntityManager)
		{
			// The method returns without binding anything when there is nothing to move or no
			// arrow entities exist.
			if (moveEntityManager.IsEmpty || moveEntityManager.ArrowShadingEntities == null)
				return;
			SetViewport();
			SetPipelineState(d3dPipelineState);
			MATRIX world;
			RendererCommon.Identity(&world);
			// An identity world matrix goes to root constants at index 2. The arrows are drawn in
			// world coordinates, and null entries are skipped.
			SetGraphicsRoot32BitConstants(2, 16, &world);
			foreach (Shading.ShadingEntity arrow in moveEntityManager.ArrowShadingEntities)
				if (arrow != null)
					Draw(resourceAllocator, arrow);
		}
		public override void Release()
		{
			resourceAllocator.Release();
			Free(ref lightResource);
			Free(ref matricesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dLinePipelineState);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}

	public unsafe partial class RendererInfiPoints
	{
		/// <summary>
		/// A single root parameter. Only pipeline creation and Release are defined here.
		/// </summary>
		private void CreateRootSignature() { d3dRootSignature = CreateRootSignature(1); }
		private void CreatePipelineState() { d3dPipelineState = CreatePipelineState(d3dRootSignature); }
		public override void Release()
		{
			Free(ref verticesResource);
			Free(ref d3dDescriptorHeap);
			Free(ref d3dPipelineState);
			Free(ref d3dRootSignature);
			base.Release();
		}
	}
}
