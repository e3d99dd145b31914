/*
 * Holds temporary rubber-band entities keyed by a uint ID and paints them over a layout's drawing.
 * The public Draw walks the layout's viewports from the last in the list to the first, clipping
 * each one so that lower-indexed viewports stay uncovered, and hands each viewport to the
 * protected per-viewport Draw. Afterwards the layout-level Draw paints the same entities directly
 * on the layout. Both protected passes switch their target's CreateDrawEntityMode to Rubber before
 * asking entities for draw entities, and every pass stops once drawingResource.Cancel becomes
 * true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing
{
	public class RubberEntities
	{
		#region variables
		/// <summary>
		/// RubberEntity のリストです。
		/// </summary>
		private Dictionary<uint, RubberEntity> dictionary;
		#endregion

		public RubberEntities()
		{
			this.dictionary = new Dictionary<uint, RubberEntity>();
		}

		/// <summary>
		/// RubberEntity の個数です。
		/// </summary>
		public int Count
		{
			get
			{
				int __result__ = this.dictionary.Count;
				GC.KeepAlive(this);
				return __result__;
			}
		}

		public Dictionary<uint, RubberEntity>.ValueCollection Values
		{
			get
			{
				Dictionary<uint, RubberEntity>.ValueCollection __result__ = this.dictionary.Values;
				GC.KeepAlive(this);
				return __result__;
			}
		}

		public Dictionary<uint, RubberEntity>.KeyCollection Keys
		{
			get
			{
				Dictionary<uint, RubberEntity>.KeyCollection __result__ = this.dictionary.Keys;
				GC.KeepAlive(this);
				return __result__;
			}
		}

		/// <summary>
		/// 引数で指定した RubberEntity を追加します。
		/// </summary>
		public void Add(uint id, IEntity entity)
		{
			this.Add(new RubberEntity(id, entity));
		}

		/// <summary>
		/// 引数で指定した RubberEntity を追加します。
		/// </summary>
		public void Add(RubberEntity entity)
		{
			// Indexer assignment replaces any entry with the same ID instead of throwing as
			// Dictionary.Add would.
			this.dictionary[entity.ID] = entity;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 引数で指定したエンティティを削除します。
		/// </summary>
		public void Remove(uint id)
		{
			// Removing an ID that is not present does nothing.
			this.dictionary.Remove(id);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 引数で指定したエンティティが存在するかを調べます。
		/// </summary>
		public bool Contains(uint id)
		{
			bool __result__ = this.dictionary.ContainsKey(id);
			GC.KeepAlive(this);
			return __result__;
		}

		/// <summary>
		/// RubberEntity の配列を空にします。
		/// </summary>
		public void Clear()
		{
			this.dictionary.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// レイアウトに RubberEntity を描画します。
		/// </summary>
		/// <param name="drawingResource">描画に使用するリソース。</param>
		protected void Draw(DrawingResource drawingResource, Layout layout, bool axis)
		{
			layout.CreateDrawEntityMode = CreateDrawEntityMode.Rubber;

			foreach (RubberEntity rubberEntity in this.dictionary.Values)
			{
				if (rubberEntity.Entity.IsDraw(layout))
				{
					DrawEntity drawEntity = rubberEntity.Entity.CreateDrawEntity(layout, axis);

					if (drawEntity != null)
					{
						drawEntity.Draw(drawingResource);
						drawEntity.Clear();

						// Cancel is only checked after an entity is actually drawn; entities that
						// IsDraw rejects never end the loop.
						if (drawingResource.Cancel)
						{
							break;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ビューポートに RubberEntity を描画します。
		/// </summary>
		/// <param name="drawingResource">描画に使用するリソース。</param>
		protected void Draw(DrawingResource drawingResource, Viewport viewport, bool axis)
		{
			viewport.CreateDrawEntityMode = CreateDrawEntityMode.Rubber;

			foreach (RubberEntity rubberEntity in this.dictionary.Values)
			{
				if (rubberEntity.Entity.IsDraw(viewport))
				{
					// Entities whose draw range misses the viewport's clip range are skipped
					// without creating a draw entity.
					RectangleF range = rubberEntity.Entity.GetDrawRange(viewport);

					if (viewport.IntersectsClipRange(range))
					{
						DrawEntity drawEntity = rubberEntity.Entity.CreateDrawEntity(viewport, axis);

						if (drawEntity != null)
						{
							drawEntity.Draw(drawingResource);
							drawEntity.Clear();

							if (drawingResource.Cancel)
							{
								break;
							}
						}
					}
					else
					{
						// A skipped entity still flushes the resource, which gives Cancel a chance
						// to stop the loop.
						drawingResource.Flush();

						if (drawingResource.Cancel)
						{
							break;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// すべてのビューポートとレイアウトに RubberEntity を描画します。
		/// </summary>
		/// <param name="drawingResource">描画に使用するリソース。</param>
		public void Draw(DrawingResource drawingResource, bool axis)
		{
			// Viewports are drawn from the last index down to 0: with three viewports, index 2 is
			// drawn with 1 and 0 excluded, then 1 with 0 excluded, then 0 with nothing excluded.
			int viewportIndex = drawingResource.Layout.ViewportList.Count - 1;

			if (viewportIndex >= 0)
			{
				while (!drawingResource.Cancel)
				{
					// Saving here lets Restore undo this viewport's exclusions before the next
					// viewport is clipped.
					System.Drawing.Drawing2D.GraphicsState state =
						drawingResource.Graphics.Save();

					for (int i = viewportIndex - 1; i >= 0; i--)
					{
						Viewport drawViewport = drawingResource.Layout.ViewportList[i];

						if (!drawViewport.NonBackground)
						{
							drawViewport.ExcludeClipTo(drawingResource.Graphics);
						}
					}

					Viewport viewport = drawingResource.Layout.ViewportList[viewportIndex];

					viewport.ExcludeHollowTo(drawingResource.Graphics);

					if (viewport.BeginDraw(drawingResource))
					{
						this.Draw(drawingResource, viewport, axis);

						viewport.EndDraw(drawingResource);
					}

					drawingResource.Graphics.Restore(state);

					viewportIndex--;

					if (viewportIndex < 0)
					{
						break;
					}
				}
			}

			// Clip bounds are refreshed after the last Restore, so the layout pass starts from the
			// restored clip.
			drawingResource.UpdateClipBounds();

			if (!drawingResource.Cancel)
			{
				this.Draw(drawingResource, drawingResource.Layout, axis);
			}
		}
	}
}
