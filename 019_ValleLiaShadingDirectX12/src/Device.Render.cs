/*
 * Drives the Direct3D 12 drawing of the shading view. It fills unmanaged blocks for the view and
 * projection matrices, up to six cut planes and three lights, and passes those pointers to every
 * entity renderer before entities are drawn. Each entity pass begins its renderers, draws only
 * items whose opacity belongs to the opaque or the translucent pass, and ends and executes in a
 * finally block, so a cancel or an exception still submits what was recorded. Setup must come
 * before drawing so the renderers get the current camera, planes and lights. While selectedColor
 * is set, every material takes that one color, which is how selected entities are overdrawn. The
 * model-to-screen methods apply the same camera to place cut-plane icons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// デバイス: 行列、断面、光源の設定と、図形の描画
	/// </summary>
	public unsafe partial class Device
	{
		/// <summary>
		/// D3Dデバイス
		/// </summary>
		public ID3D12Device* D3DDevice { get { return d3dDevice; } }

		/// <summary>
		/// Zero-filled unmanaged block, cleared byte by byte. AllocHGlobal throws instead of
		/// returning null, so the result is never null. The block is not collected and must be
		/// passed to free.
		/// </summary>
		private static void* malloc(int size)
		{
			byte* p = (byte*)Marshal.AllocHGlobal(size);
			for (int i = 0; i < size; i++)
				p[i] = 0;
			return p;
		}

		private static void free(void* p)
		{
			// Null is ignored, so Release can free blocks that were never allocated or were
			// already freed.
			if (p != null)
				Marshal.FreeHGlobal((IntPtr)p);
		}

		#region IDevice

		/// <summary>
		/// 描画できる状態か
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Check()
		{
			return !Disabled && !renderTarget.Invalid;
		}

		/// <summary>
		/// すべてのレンダラーとデバイスを解放する
		/// </summary>
		public virtual void Release()
		{
			// Waits for queued GPU work before releasing anything that work may still use.
			if (commandQueue != null && d3dDevice != null)
				commandQueue.Wait();
			// Uses a null-conditional release because some renderers, such as the cut plane ones,
			// are created only on first use and may not exist.
			foreach (Renderer renderer in new Renderer[] { rendererCutPlane, rendererCutIcon, rendererInformation, rendererArchiBaseLine, rendererBackgroundSky,
				rendererBackgroundImage, rendererBackgroundImage360, rendererMeasurePoint, rendererMeasureItem, rendererInformationItem, rendererMoveArrow, rendererInfiPoints })
				renderer?.Release();
			foreach (RendererEntity renderer in new RendererEntity[] { rendererEntity, rendererAlphaEntity, rendererEntityBuffer, rendererAlphaEntityBuffer })
				renderer?.Release();
			rendererPerforatedEntity?.Release();
			rendererAlphaPerforatedEntity?.Release();
			// Nulling the fields means a second Release finds nothing left to release.
			rendererCutPlane = null; rendererCutIcon = null; rendererInformation = null; rendererArchiBaseLine = null; rendererBackgroundSky = null;
			rendererBackgroundImage = null; rendererBackgroundImage360 = null; rendererMeasurePoint = null; rendererMeasureItem = null;
			rendererInformationItem = null; rendererMoveArrow = null; rendererInfiPoints = null;
			rendererEntity = rendererAlphaEntity = rendererEntityBuffer = rendererAlphaEntityBuffer = null;
			rendererPerforatedEntity = rendererAlphaPerforatedEntity = null;
			// The render target and queue go before the device, and the device goes last, after
			// everything created with it.
			renderTarget?.Release();
			renderTarget = null;
			commandQueue?.Release();
			commandQueue = null;
			// The shared parameter blocks are freed only after the renderers that were given
			// pointers to them.
			free(matrices); matrices = null;
			free(cutPlanes); cutPlanes = null;
			free(lights); lights = null;
			if (d3dDevice != null)
				d3dDevice->Release();
			d3dDevice = null;
		}

		/// <summary>
		/// 図形だけを背景色の上に描いた画像 (描画中、大きさが空、失敗の時は null)
		/// </summary>
		public virtual Bitmap CreateEntitiesImage(Size size, Color backColor, [MarshalAs(UnmanagedType.U1)] bool checkAntiAliasing)
		{
			// Refuses while a frame is being drawn, and refuses a non-positive size, which cannot
			// make a target.
			if (IsRendering || d3dDevice == null || size.Width <= 0 || size.Height <= 0)
				return null;
			// Remembers the on-screen size so the finally block restores it whatever happens.
			int width = renderTarget.Width, height = renderTarget.Height;
			if (!renderTarget.Resize(size.Width, size.Height))
				return null;
			Bitmap bitmap = null;
			try
			{
				// Waits for any frame still in flight before drawing into the resized target.
				commandQueue.Wait();
				// SetupMatrices reads the target's aspect ratio, so the matrices must be rebuilt
				// after the resize and not reused from the screen.
				SetupMatrices();
				SetupCutPlanes();
				SetupLights();
				RendererEntityItem clear = rendererEntity.Item;
				// If the clear cannot begin, entities are still drawn, over whatever the target
				// holds.
				if (clear.Begin())
				{
					clear.Clear(backColor);
					clear.End();
					clear.Execute();
				}
				RenderEntities();
				bitmap = renderTarget.CreateBitmap();
			}
			catch (Exception)
			{
				// Any failure yields null instead of an exception.
				bitmap?.Dispose();
				bitmap = null;
			}
			finally
			{
				// Restores the screen size and forces a redraw, because the matrices were last
				// built for the bitmap's aspect ratio.
				renderTarget.Resize(width, height);
				shadingPanel.InvalidateAndRedraw(true);
			}
			return bitmap;
		}

		/// <summary>
		/// モデル座標を画面の点にする (ShadingPanel.GetPoint の逆)
		/// </summary>
		public virtual ValleLia.Math.PointF ModelToScreenF(ValleLia.Math.PointF point)
		{
			ShadingDocument document = shadingPanel.ShadingDocument;
			// Moves the point into camera space by offsetting it from the eye and turning it by
			// direction, then elevation, so the camera looks along -Z.
			PointF p = point - Position;
			p.RotateZ(Direction);
			p.RotateX(-Elevation);
			// A point at or behind the eye gets a tiny positive depth, which avoids division by
			// zero.
			float distance = System.Math.Max(-p.Z, 1e-6f);
			// pixToLen is the model length of one pixel at that depth: tan(half the vertical field
			// of view) × depth / half the panel height. For example, a 90 degree field of view,
			// depth 10 and height 500 give 1 × 10 / 250 = 0.04, so X = 2 lands 50 pixels right of
			// centre. The result's Z carries the depth.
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

		public virtual System.Drawing.Point ModelToScreen(ValleLia.Math.PointF point)
		{
			PointF p = ModelToScreenF(point);
			// Math.Round rounds exact halves to the even integer.
			return new System.Drawing.Point((int)System.Math.Round(p.X), (int)System.Math.Round(p.Y));
		}
		#endregion

		#region 行列、断面、光源

		/// <summary>
		/// ビューと射影の行列を作り、図形のレンダラーへ渡す
		/// </summary>
		private void SetupMatrices()
		{
			ShadingSettings settings = shadingPanel.ShadingDocument.Settings;
			// Writes both matrices into the shared block. Every renderer below is given the same
			// pointer.
			RendererCommon.GetViewMatrix(Position, Elevation, Direction, &matrices->View);
			RendererCommon.GetProjectionMatrix(settings.FieldOfViewY, renderTarget.AspectRatio, settings.ZNear, settings.ZFar, &matrices->Projection);
			// All four entity renderers must exist here, since there is no null check.
			foreach (RendererEntity renderer in new RendererEntity[] { rendererEntity, rendererAlphaEntity, rendererEntityBuffer, rendererAlphaEntityBuffer })
			{
				renderer.Item.SetMatrices(matrices);
				renderer.LineItem.SetMatrices(matrices);
				renderer.FaceItem.SetMatrices(matrices);
				renderer.BillboardLineItem.SetMatrices(matrices);
				renderer.BillboardFaceItem.SetMatrices(matrices);
				renderer.TextureItem.SetMatrices(matrices);
			}
			foreach (RendererPerforatedEntity renderer in new RendererPerforatedEntity[] { rendererPerforatedEntity, rendererAlphaPerforatedEntity })
			{
				renderer.NonPerforatedItem.SetMatrices(matrices);
				// PerforatedItem may be absent. In that case RenderPerforatedEntities draws every
				// perforated entity through the normal item.
				renderer.PerforatedItem?.SetMatrices(matrices);
			}
		}

		/// <summary>
		/// 断面 (最大6面) を平面の式にして、図形のレンダラーへ渡す
		/// </summary>
		private void SetupCutPlanes()
		{
			CutPlanes planes = shadingPanel.ShadingDocument.CutPlanes;
			// Bit i of enableCutPlane marks plane i in use. For example, three planes give 0b111 =
			// 7, and planes past the sixth are ignored.
			enableCutPlane = 0;
			for (int i = 0; i < 6; i++)
			{
				// Each plane takes four floats in the block, 24 floats for all six.
				float* plane = cutPlanes->Planes + i * 4;
				// Slots beyond the document's plane count, or all six when there are none, are
				// zeroed so no stale plane remains.
				if (planes != null && i < planes.Count)
				{
					CutPlane cutPlane = planes[i];
					plane[0] = cutPlane.Normal.X;
					plane[1] = cutPlane.Normal.Y;
					plane[2] = cutPlane.Normal.Z;
					// The fourth coefficient is the negated Valvavan of the plane's normal and
					// point.
					plane[3] = -PointF.Valvavan(cutPlane.Normal, cutPlane.Point);
					enableCutPlane |= 1 << i;
				}
				else
					plane[0] = plane[1] = plane[2] = plane[3] = 0;
			}
			foreach (RendererEntity renderer in new RendererEntity[] { rendererEntity, rendererAlphaEntity, rendererEntityBuffer, rendererAlphaEntityBuffer })
			{
				renderer.Item.SetCutPlanes(cutPlanes);
				renderer.LineItem.SetCutPlanes(cutPlanes);
				renderer.FaceItem.SetCutPlanes(cutPlanes);
				renderer.BillboardLineItem.SetCutPlanes(cutPlanes);
				renderer.BillboardFaceItem.SetCutPlanes(cutPlanes);
				renderer.TextureItem.SetCutPlanes(cutPlanes);
			}
			foreach (RendererPerforatedEntity renderer in new RendererPerforatedEntity[] { rendererPerforatedEntity, rendererAlphaPerforatedEntity })
			{
				renderer.NonPerforatedItem.SetCutPlanes(cutPlanes);
				renderer.PerforatedItem?.SetCutPlanes(cutPlanes);
			}
		}

		/// <summary>
		/// 光源3つ: 一般の材質、建築の材質、環境光だけ。向きは設定の仰角と方位角 (絶対でない時は視線に付いて回る)
		/// </summary>
		private void SetupLights()
		{
			ShadingSettings settings = shadingPanel.ShadingDocument.Settings;
			// The light starts pointing straight down, is tilted by the light elevation and then
			// turned by the light direction. A non-absolute light is turned again by the camera's
			// elevation and direction, so it follows the view.
			PointF direction = new PointF(0, 0, -1);
			direction.RotateX(settings.LightElevation);
			direction.RotateZ(-settings.LightDirection);
			if (!settings.AbsoluteLight)
			{
				direction.RotateX(Elevation);
				direction.RotateZ(-Direction);
			}
			// Slot order must match LightIndex: 0 for normal, 1 for architecture, 2 for ambient
			// only. Slot 2 reuses the other material with no diffuse or specular and full ambient.
			SetLight(lights + 0, settings.OtherMaterial, direction, true);
			SetLight(lights + 1, settings.ArchitectureMaterial, direction, true);
			SetLight(lights + 2, settings.OtherMaterial, direction, false);
			foreach (RendererEntity renderer in new RendererEntity[] { rendererEntity, rendererAlphaEntity, rendererEntityBuffer, rendererAlphaEntityBuffer })
				renderer.Item.SetLights(lights);
			foreach (RendererPerforatedEntity renderer in new RendererPerforatedEntity[] { rendererPerforatedEntity, rendererAlphaPerforatedEntity })
			{
				renderer.NonPerforatedItem.SetLights(lights);
				renderer.PerforatedItem?.SetLights(lights);
			}
		}

		private static void SetLight(LIGHT* light, ShadingMaterial material, PointF direction, bool directional)
		{
			// Percent values are scaled to 0–1, so Diffuse 80 gives 0.8. A non-directional light
			// gives ambient 1 and nothing else.
			float diffuse = directional ? material.Diffuse / 100f : 0, ambient = directional ? material.Ambient / 100f : 1;
			float specular = directional ? material.Specular / 100f : 0;
			for (int i = 0; i < 3; i++)
			{
				light->Diffuse[i] = diffuse;
				light->Ambient[i] = ambient;
				light->Specular[i] = specular;
			}
			light->Diffuse[3] = light->Ambient[3] = light->Specular[3] = 1;
			light->Direction[0] = direction.X;
			light->Direction[1] = direction.Y;
			light->Direction[2] = direction.Z;
			light->Direction[3] = 0;
			// Power carries the specular sharpness and a 1 or 0 for LineLight, and its last two
			// slots are zero.
			light->Power[0] = material.SpecularSharpness;
			light->Power[1] = material.LineLight ? 1 : 0;
			light->Power[2] = light->Power[3] = 0;
		}

		private LIGHT* GetLight(LightTypes lightType)
		{
			return lights + LightIndex(lightType);
		}

		private static int LightIndex(LightTypes lightType)
		{
			// Any type other than Architecture or Ambient, Normal included, uses slot 0.
			return lightType == LightTypes.Architecture ? 1 : lightType == LightTypes.Ambient ? 2 : 0;
		}

		/// <summary>
		/// 色 (ARGB) と不透明度 (%) と明るさ (50 がそのまま、0 で黒、100 で白) の材質
		/// </summary>
		private static MATERIAL* GetMaterial(MATERIAL* material, uint color, short alpha, int brightness)
		{
			// Takes only the RGB bytes of the ARGB value; opacity comes from alpha instead.
			// Brightness 25 halves each channel (0.8 becomes 0.4), 75 moves it halfway to white
			// (0.4 becomes 0.7), and 50 leaves it unchanged.
			float[] rgb = { (color >> 16 & 0xFF) / 255f, (color >> 8 & 0xFF) / 255f, (color & 0xFF) / 255f };
			for (int i = 0; i < 3; i++)
				rgb[i] = brightness <= 50 ? rgb[i] * brightness / 50f : rgb[i] + (1 - rgb[i]) * (brightness - 50) / 50f;
			material->r = rgb[0];
			material->g = rgb[1];
			material->b = rgb[2];
			material->a = alpha / 100f;
			return material;
		}
		#endregion

		#region 図形の描画

		/// <summary>
		/// 0 でない時、図形をこの色 (ARGB) で描く
		/// </summary>
		private uint selectedColor;

		/// <summary>
		/// 図形の材質。選択の色で描いている時はその色
		/// </summary>
		private MATERIAL* GetEntityMaterial(MATERIAL* material, ShadingEntity shadingEntity, uint itemColor, uint externalColor, short alpha, int brightness)
		{
			// The selection color replaces the item, external and entity colors, but alpha and
			// brightness still come from the item.
			if (selectedColor != 0)
				return GetMaterial(material, selectedColor, alpha, brightness);
			return GetMaterial(material, shadingEntity, itemColor, externalColor, alpha, brightness);
		}

		/// <summary>
		/// 面の明るさ (材質のまま)
		/// </summary>
		private const int FaceBrightness = 50;

		/// <summary>
		/// 不透明度 (%)。0 は描かない
		/// </summary>
		private short GetAlpha(Shading.ShadingEntity shadingEntity, ShadingSettings.AlphaTypes alphaType)
		{
			return shadingPanel.ShadingDocument.Settings.GetAlpha(shadingEntity.Opacity, alphaType, shadingEntity.Highlight);
		}

		/// <summary>
		/// このパス (不透明か半透明か) で描く不透明度か
		/// </summary>
		private static bool IsTarget(short alpha, bool alphaRender)
		{
			// Opacity 100 draws only in the opaque pass, 1–99 only in the translucent pass, and 0
			// or less in neither. For example, 50 with alphaRender true is drawn.
			return alpha > 0 && (alpha < 100) == alphaRender;
		}

		private static void GetWorldMatrix(Point basePoint, MATRIX* matrix)
		{
			// Entities are only moved to their base point, with no rotation or scale.
			RendererCommon.Translation((float)basePoint.X, (float)basePoint.Y, (float)basePoint.Z, matrix);
		}

		/// <summary>
		/// 描画の区切り: 途中経過の表示で打ち切られた時に true
		/// </summary>
		private bool Canceled(Renderer renderer)
		{
			// Called after each entity, so a cancel stops at entity boundaries.
			return Interrupt(renderer) == InterruptResult.Cancel;
		}

		/// <summary>
		/// 図形の面、線、ビルボードを描く (穴あき、テクスチャ以外)
		/// </summary>
		private void RenderEntitiesForNormal(TargetEntitiesList targetEntitiesList, [MarshalAs(UnmanagedType.U1)] bool alphaRender)
		{
			RendererEntity renderer = alphaRender ? rendererAlphaEntity : rendererEntity;
			// All five passes begin before any drawing, and in the finally block all of them end
			// and execute, even after a cancel.
			Renderer[] passes = { renderer.Item, renderer.LineItem, renderer.FaceItem, renderer.BillboardLineItem, renderer.BillboardFaceItem };
			foreach (Renderer pass in passes)
				if (!pass.Begin())
					return;
			MATRIX world;
			MATERIAL material;
			try
			{
				foreach (TargetEntities target in targetEntitiesList)
				{
					foreach (Shading.ShadingEntity entity in target.Entities.Values)
					{
						ShadingEntity shadingEntity = entity as ShadingEntity;
						// When perforated drawing is enabled, entities with drill items are left
						// to RenderPerforatedEntities. Otherwise they are drawn here whole.
						if (shadingEntity == null || shadingEntity.Hide || (shadingEntity.HasDrillItem && DirectX.EnabledPerforatedEntity))
							continue;
						RenderEntity(renderer, shadingEntity, target.BasePoint, target.ExternalColor, alphaRender, &world, &material);
						if (Canceled(renderer.Item))
							return;
					}
				}
			}
			finally
			{
				foreach (Renderer pass in passes)
				{
					pass.End();
					pass.Execute();
				}
			}
		}

		/// <summary>
		/// 1つの図形の面、線、ビルボード
		/// </summary>
		private void RenderEntity(RendererEntity renderer, ShadingEntity shadingEntity, Point basePoint, uint externalColor, bool alphaRender, MATRIX* world, MATERIAL* material)
		{
			// Billboard items come last within the entity because they rewrite the same world
			// buffer for each item.
			GetWorldMatrix(basePoint, world);
			renderer.Item.SetWorld(world);
			renderer.LineItem.SetWorld(world);
			renderer.FaceItem.SetWorld(world);
			// Architecture-material entities use light slot 1, and all others use slot 0.
			renderer.Item.SetLight(LightIndex(shadingEntity.MaterialType == ShadingMaterialTypes.Architecture ? LightTypes.Architecture : LightTypes.Normal));
			if (shadingEntity.Items != null)
				foreach (ShadingEntity.Item item in shadingEntity.Items)
				{
					short alpha = GetAlpha(shadingEntity, item.AlphaType);
					if (!IsTarget(alpha, alphaRender))
						continue;
					renderer.Item.SetMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, FaceBrightness));
					// Faces use brightness 50, the material color as it is, while their edges use
					// GetLineBrightness.
					renderer.Item.SetLineMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, GetLineBrightness(shadingEntity, true)));
					renderer.Item.DrawItem(item);
				}
			if (shadingEntity.LineItems != null)
				foreach (ShadingEntity.LineItem item in shadingEntity.LineItems)
				{
					short alpha = GetAlpha(shadingEntity, item.AlphaType);
					if (!IsTarget(alpha, alphaRender))
						continue;
					renderer.LineItem.SetMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, GetLineBrightness(shadingEntity, false)));
					renderer.LineItem.DrawItem(item);
				}
			if (shadingEntity.FaceItems != null)
				foreach (ShadingEntity.FaceItem item in shadingEntity.FaceItems)
				{
					short alpha = GetAlpha(shadingEntity, item.AlphaType);
					if (!IsTarget(alpha, alphaRender))
						continue;
					renderer.FaceItem.SetMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, FaceBrightness));
					renderer.FaceItem.DrawItem(item);
				}
			if (shadingEntity.BillboardLineItems != null)
				foreach (ShadingEntity.BillboardLineItem item in shadingEntity.BillboardLineItems)
				{
					short alpha = GetAlpha(shadingEntity, item.AlphaType);
					if (!IsTarget(alpha, alphaRender))
						continue;
					// Each billboard sits at its own point, relative to the entity's base point.
					GetWorldMatrixForBillboard(basePoint + item.Point, world);
					renderer.BillboardLineItem.SetWorld(world);
					renderer.BillboardLineItem.SetMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, GetLineBrightness(shadingEntity, false)));
					renderer.BillboardLineItem.DrawItem(item);
				}
			if (shadingEntity.BillboardFaceItems != null)
				foreach (ShadingEntity.BillboardFaceItem item in shadingEntity.BillboardFaceItems)
				{
					short alpha = GetAlpha(shadingEntity, item.AlphaType);
					if (!IsTarget(alpha, alphaRender))
						continue;
					GetWorldMatrixForBillboard(basePoint + item.Point, world);
					renderer.BillboardFaceItem.SetWorld(world);
					renderer.BillboardFaceItem.SetMaterial(GetEntityMaterial(material, shadingEntity, item.Color, externalColor, alpha, FaceBrightness));
					renderer.BillboardFaceItem.DrawItem(item);
				}
		}

		/// <summary>
		/// テクスチャを持つ図形
		/// </summary>
		private void RenderEntitiesForTexture(TargetEntitiesList targetEntitiesList, [MarshalAs(UnmanagedType.U1)] bool alphaRender)
		{
			// With no textured entities, the pass is never begun.
			if (targetEntitiesList.TextureCount == 0)
				return;
			RendererEntityTextureItem renderer = (alphaRender ? rendererAlphaEntity : rendererEntity).TextureItem;
			if (!renderer.Begin())
				return;
			MATRIX world;
			MATERIAL material;
			try
			{
				foreach (TargetEntities target in targetEntitiesList)
					foreach (Shading.ShadingEntity entity in target.Entities.TextureValues)
					{
						ShadingEntity shadingEntity = entity as ShadingEntity;
						if (shadingEntity == null || shadingEntity.Hide || shadingEntity.TextureItems == null)
							continue;
						GetWorldMatrix(target.BasePoint, &world);
						renderer.SetWorld(&world);
						foreach (ShadingEntity.TextureItem item in shadingEntity.TextureItems)
						{
							short alpha = GetAlpha(shadingEntity, item.AlphaType);
							if (!IsTarget(alpha, alphaRender))
								continue;
							// A white material lets the texture show in its own colors, with only
							// the opacity applied.
							renderer.SetMaterial(GetMaterial(&material, 0xFFFFFFFF, alpha, FaceBrightness));
							renderer.DrawItem(item);
						}
						if (Canceled(renderer))
							return;
					}
			}
			finally
			{
				renderer.End();
				renderer.Execute();
			}
		}

		/// <summary>
		/// 穴あきの図形: 視点の近くの穴は抜き (裏面、表面の順)、遠い穴は普通に描く
		/// </summary>
		private void RenderPerforatedEntities(TargetEntitiesList targetEntitiesList, [MarshalAs(UnmanagedType.U1)] bool alphaRender)
		{
			if (targetEntitiesList.PerforatedCount == 0)
				return;
			RendererPerforatedEntity renderer = alphaRender ? rendererAlphaPerforatedEntity : rendererPerforatedEntity;
			RendererEntityItem normal = renderer.NonPerforatedItem;
			RendererEntityPerforatedItem perforated = renderer.PerforatedItem;
			if (!normal.Begin())
				return;
			// If the perforated pass cannot begin, the normal pass that already began is ended
			// before returning.
			if (perforated != null && !perforated.Begin())
			{
				normal.End();
				return;
			}
			ShadingSettings settings = shadingPanel.ShadingDocument.Settings;
			PointF view = shadingPanel.ShadingDocument.View.ViewVector;
			MATRIX world;
			MATERIAL material;
			try
			{
				foreach (TargetEntities target in targetEntitiesList)
					foreach (Shading.ShadingEntity entity in target.Entities.PerforatedValues)
					{
						ShadingEntity shadingEntity = entity as ShadingEntity;
						if (shadingEntity == null || shadingEntity.Hide || shadingEntity.Items == null)
							continue;
						GetWorldMatrix(target.BasePoint, &world);
						// Drilling is decided per entity. IsRenderPerforated receives the base
						// point, the eye, the view vector, and a threshold of
						// RenderPerforatedDistance times the camera Distance, so 2 × 5000 gives
						// 10000. Entities not drilled go through the normal item.
						bool drill = perforated != null && shadingEntity.IsRenderPerforated(target.BasePoint, Position, view, settings.RenderPerforatedDistance * Distance);
						foreach (ShadingEntity.Item item in shadingEntity.Items)
						{
							short alpha = GetAlpha(shadingEntity, item.AlphaType);
							if (!IsTarget(alpha, alphaRender))
								continue;
							GetMaterial(&material, shadingEntity, item.Color, target.ExternalColor, alpha, FaceBrightness);
							if (!drill)
							{
								normal.SetWorld(&world);
								normal.SetMaterial(&material);
								normal.DrawItem(item);
								continue;
							}
							perforated.SetWorld(&world);
							perforated.SetCutPlaneFlag(shadingEntity.CutPlaneFlag);
							// The perforated pass always uses light slot 0, whatever the entity's
							// material type.
							perforated.SetLight(0);
							perforated.SetMaterial(&material);
							// Drill shapes are drawn in drill mode first. The item is then drawn
							// twice, with culling off and then on.
							perforated.DrillMode();
							foreach (ShadingEntity.DrillItem drillItem in shadingEntity.DrillItems)
								perforated.DrawDrillItem(drillItem);
							perforated.SetCull(false);
							perforated.DrawItem(item);
							perforated.SetCull(true);
							perforated.DrawItem(item);
						}
						if (Canceled(normal))
							return;
					}
			}
			finally
			{
				normal.End();
				normal.Execute();
				if (perforated != null)
				{
					perforated.End();
					perforated.Execute();
				}
			}
		}

		/// <summary>
		/// 頂点バッファにまとめた図形
		/// </summary>
		private void RenderEntitiesWithVertexBuffer(TargetEntitiesBufferList bufferList, [MarshalAs(UnmanagedType.U1)] bool alphaRender)
		{
			RendererEntity renderer = alphaRender ? rendererAlphaEntityBuffer : rendererEntityBuffer;
			Renderer[] passes = { renderer.Item, renderer.LineItem, renderer.FaceItem, renderer.BillboardLineItem, renderer.BillboardFaceItem };
			foreach (Renderer pass in passes)
				if (!pass.Begin())
					return;
			ShadingSettings settings = shadingPanel.ShadingDocument.Settings;
			MATRIX world;
			MATERIAL material;
			try
			{
				foreach (TargetEntitiesBuffer target in bufferList)
					foreach (Shading.ShadingEntityBuffer entityBuffer in target.Entities.List)
					{
						ShadingEntityBuffer buffer = entityBuffer as ShadingEntityBuffer;
						if (buffer == null)
							continue;
						GetWorldMatrix(target.BasePoint, &world);
						renderer.Item.SetWorld(&world);
						renderer.LineItem.SetWorld(&world);
						renderer.FaceItem.SetWorld(&world);
						renderer.Item.SetLight(LightIndex(buffer.MaterialType == ShadingMaterialTypes.Architecture ? LightTypes.Architecture : LightTypes.Normal));
						if (buffer.Items != null)
							foreach (ShadingEntityBuffer.Item item in buffer.Items)
							{
								// Buffered entities never pass a highlight to GetAlpha, unlike
								// individual entities.
								short alpha = settings.GetAlpha(buffer.Opacity, item.AlphaType, false);
								if (!IsTarget(alpha, alphaRender))
									continue;
								renderer.Item.SetMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, FaceBrightness));
								renderer.Item.SetLineMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, GetLineBrightness(buffer, true)));
								renderer.Item.DrawBuffer(item);
							}
						if (buffer.LineItems != null)
							foreach (ShadingEntityBuffer.LineItem item in buffer.LineItems)
							{
								short alpha = settings.GetAlpha(buffer.Opacity, item.AlphaType, false);
								if (!IsTarget(alpha, alphaRender))
									continue;
								renderer.LineItem.SetMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, GetLineBrightness(buffer, false)));
								renderer.LineItem.DrawBuffer(item);
							}
						if (buffer.FaceItems != null)
							foreach (ShadingEntityBuffer.FaceItem item in buffer.FaceItems)
							{
								short alpha = settings.GetAlpha(buffer.Opacity, item.AlphaType, false);
								if (!IsTarget(alpha, alphaRender))
									continue;
								renderer.FaceItem.SetMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, FaceBrightness));
								renderer.FaceItem.DrawBuffer(item);
							}
						if (buffer.BillboardLineItems != null)
							foreach (ShadingEntityBuffer.BillboardLineItem item in buffer.BillboardLineItems)
							{
								short alpha = settings.GetAlpha(buffer.Opacity, item.AlphaType, false);
								if (!IsTarget(alpha, alphaRender))
									continue;
								GetWorldMatrixForBillboard(target.BasePoint + item.Point, &world);
								renderer.BillboardLineItem.SetWorld(&world);
								renderer.BillboardLineItem.SetMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, GetLineBrightness(buffer, false)));
								renderer.BillboardLineItem.DrawBuffer(item);
							}
						if (buffer.BillboardFaceItems != null)
							foreach (ShadingEntityBuffer.BillboardFaceItem item in buffer.BillboardFaceItems)
							{
								short alpha = settings.GetAlpha(buffer.Opacity, item.AlphaType, false);
								if (!IsTarget(alpha, alphaRender))
									continue;
								GetWorldMatrixForBillboard(target.BasePoint + item.Point, &world);
								renderer.BillboardFaceItem.SetWorld(&world);
								renderer.BillboardFaceItem.SetMaterial(GetMaterial(&material, buffer, item.Color, target.ExternalColor, alpha, FaceBrightness));
								renderer.BillboardFaceItem.DrawBuffer(item);
							}
					}
			}
			finally
			{
				foreach (Renderer pass in passes)
				{
					pass.End();
					pass.Execute();
				}
			}
		}

		/// <summary>
		/// 視線が指している図形 (中断できる描画で、先に描いておく)
		/// </summary>
		private void RenderSearchCrossPointEntity()
		{
			SearchCrossPointInfo info = shadingPanel.SearchCrossPointInfo;
			ShadingDocument document = shadingPanel.ShadingDocument;
			// ExternalID 0 means the main document's entities; any other value selects the
			// external set with that ID.
			ShadingEntities entities = info.ExternalID == 0 ? document.Entities : document.FindExternalShadingEntities(info.ExternalID);
			Shading.ShadingEntity entity = entities?[info.EntityID];
			if (entity == null)
				return;
			Point basePoint = Point.Empty;
			// The loop keeps the base point of the last matching external set. Main-document
			// entities stay at the origin.
			foreach (ExternalShadingEntities external in document.ExternalShadingEntitiesList)
				if (info.ExternalID != 0 && external.SettingItem.ID == info.ExternalID)
					basePoint = external.SettingItem.BasePoint;
			// Wraps the single entity in its own list, then draws it through the opaque pass and
			// then the translucent pass.
			ShadingEntities one = new ShadingEntities(true);
			one.Add(entity);
			TargetEntitiesList list = new TargetEntitiesList();
			list.Add(one, basePoint, 0);
			RenderEntities(list, false);
			RenderEntities(list, true);
		}

		/// <summary>
		/// 図形を選んでいる間、選んだ図形 (SelectEntityKeys) を選択の色で上から描く
		/// </summary>
		private void RenderEntityWithSelectedColor()
		{
			EntityKeys keys = shadingPanel.SelectEntityKeys;
			if (keys == null || keys.Count == 0 || CanceledByInterrupt())
				return;
			ShadingDocument document = shadingPanel.ShadingDocument;
			TargetEntitiesList list = new TargetEntitiesList();
			ShadingEntities main = new ShadingEntities(true);
			foreach (EntityKey key in keys)
				if (!key.IsExternal && document.Entities[key.EntityID] != null)
					main.Add(document.Entities[key.EntityID]);
			// Main-document keys are placed at the origin, and each external set's keys at that
			// set's base point.
			list.Add(main, Point.Empty, 0);
			foreach (ExternalShadingEntities external in document.ExternalShadingEntitiesList)
			{
				ShadingEntities selected = new ShadingEntities(true);
				foreach (EntityKey key in keys)
					if (key.ExternalID == external.SettingItem.ID && external.ShadingEntities[key.EntityID] != null)
						selected.Add(external.ShadingEntities[key.EntityID]);
				list.Add(selected, external.SettingItem.BasePoint, 0);
			}
			if (list.Count == 0)
				return;
			// The selection color is set only for these two passes and reset in finally, so later
			// drawing uses normal colors even after an exception.
			selectedColor = (uint)ValleLia.Application.SystemColors.SelectedEntity.ToArgb();
			try
			{
				RenderEntitiesForNormal(list, false);
				RenderEntitiesForNormal(list, true);
			}
			finally
			{
				selectedColor = 0;
			}
		}

		/// <summary>
		/// 選択中、編集中の断面の面と、断面のアイコン
		/// </summary>
		private void RenderCutPlanes()
		{
			CutPlanes planes = shadingPanel.ShadingDocument.CutPlanes;
			if (planes == null || planes.Count == 0)
				return;
			// The plane being edited takes precedence over the selected one. If both indexes are
			// negative, no plane face is drawn, but icons still can be.
			int index = shadingPanel.EditCutPlaneIndex >= 0 ? shadingPanel.EditCutPlaneIndex : shadingPanel.SelectCutPlaneIndex;
			if (index >= 0 && index < planes.Count)
			{
				if (rendererCutPlane == null)
				{
					// Created on first use and kept until Release.
					rendererCutPlane = new RendererCutPlane(d3dDevice, renderTarget, commandQueue);
					rendererCutPlane.Initialize();
				}
				if (rendererCutPlane.Begin())
				{
					rendererCutPlane.SetMatrices(matrices);
					PointF normal = planes[index].Normal;
					// Crosses the normal with Z, or with X when the normal is within |z| ≥ 0.9 of
					// Z, so the cross product never nears zero. For a unit normal, v = n × u is
					// then also a unit vector in the plane.
					PointF u = PointF.Cross(normal, System.Math.Abs(normal.Z) < 0.9f ? new PointF(0, 0, 1) : new PointF(1, 0, 0));
					u.Normalize();
					PointF v = PointF.Cross(normal, u);
					// The square's half-side is Distance / 2, so a camera Distance of 2000 draws a
					// 2000-wide square centred on the plane's point.
					float size = Distance * 0.5f;
					PointF center = planes[index].Point;
					// The corners run around the square in order: +u+v, −u+v, −u−v, +u−v.
					PointF[] corners = { center + (u + v) * size, center + (v - u) * size, center - (u + v) * size, center + (u - v) * size };
					// An alpha of 64 out of 255 draws the face at about a quarter opacity.
					rendererCutPlane.Draw(corners, Color.FromArgb(64, ValleLia.Application.SystemColors.ShadingSelectedEntity));
					rendererCutPlane.End();
					rendererCutPlane.Execute();
				}
			}
			if (!shadingPanel.ShowCutPlaneIcon)
				return;
			if (rendererCutIcon == null)
			{
				rendererCutIcon = new RendererCutIcon(d3dDevice, renderTarget, commandQueue);
				rendererCutIcon.Initialize();
			}
			if (rendererCutIcon.Begin())
			{
				for (int i = 0; i < planes.Count; i++)
					rendererCutIcon.Draw(ModelToScreen(planes[i].Point));
				rendererCutIcon.End();
				rendererCutIcon.Execute();
			}
		}
		#endregion
	}
}
