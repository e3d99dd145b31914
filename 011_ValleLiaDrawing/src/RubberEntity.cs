/*
 * Pairs one entity with its ID and paints that single entity, first through each viewport of the
 * layout in list order and then on the layout itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing
{
	public class RubberEntity
	{
		#region variables
		private IEntity entity;
		private uint id;
		#endregion

		public RubberEntity(uint id, IEntity entity)
		{
			this.id = id;
			this.entity = entity;
		}

		public uint ID
		{
			get
			{
				return this.id;
			}
		}

		public IEntity Entity
		{
			get
			{
				return this.entity;
			}
		}

		public void Draw(DrawingResource drawingResource, bool axis)
		{
			System.Drawing.Drawing2D.GraphicsState state;
			DrawEntity drawEntity;

			state = drawingResource.Graphics.Save();

			// After each viewport, one without NonBackground is excluded from the clip, so later
			// viewports in the list cannot paint over it.
			foreach (Viewport viewport in drawingResource.Layout.ViewportList.List)
			{
				viewport.CreateDrawEntityMode = CreateDrawEntityMode.Rubber;

				if (this.entity.IsDraw(viewport))
				{
					RectangleF range = this.entity.GetDrawRange(viewport);

					if (viewport.IntersectsClipRange(range))
					{
						drawEntity = this.entity.CreateDrawEntity(viewport, axis);

						if (drawEntity != null)
						{
							if (viewport.BeginDraw(drawingResource))
							{
								drawEntity.Draw(drawingResource);
								drawEntity.Clear();

								viewport.EndDraw(drawingResource);

								if (drawingResource.Cancel)
								{
									break;
								}
							}
							else
							{
								// When BeginDraw fails, the draw entity is still cleared but
								// nothing is painted.
								drawEntity.Clear();
							}
						}
					}
				}

				if (!viewport.NonBackground)
				{
					viewport.ExcludeClipTo(drawingResource.Graphics);
				}
			}

			GC.KeepAlive(this);

			// Restoring removes the viewport exclusions before the layout pass; that pass has no
			// Cancel check, so it runs even after the viewport loop was cancelled.
			drawingResource.Graphics.Restore(state);

			drawingResource.UpdateClipBounds();

			drawingResource.Layout.CreateDrawEntityMode = CreateDrawEntityMode.Rubber;

			if (this.entity.IsDraw(drawingResource.Layout))
			{
				drawEntity = this.entity.CreateDrawEntity(drawingResource.Layout, axis);

				if (drawEntity != null)
				{
					drawEntity.Draw(drawingResource);
					drawEntity.Clear();
				}
			}

			GC.KeepAlive(this);
		}
	}
}
