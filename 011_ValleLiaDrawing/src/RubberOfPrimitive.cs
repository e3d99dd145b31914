/*
 * Collects primitives and draws them as rubber-band graphics, either through each matching
 * viewport of the current layout or directly onto one layout chosen by ID. An optional fixed
 * colour and a screen pen width are pushed into the DrawingResource for one DrawRubber call and
 * reset at its end. The Graphics state is saved before drawing and restored after it.
 */
namespace ValleLia.Drawing
{
	using ValleLia.Math;
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	public class RubberOfPrimitive : IRubberItem
	{
		private bool enabledFixColor;
		private Color fixColor;
		private List<IPrimitive> items;

		/// <summary>
		/// Zero means draw through the viewports of whatever layout is current. Any other value
		/// draws only when the current layout has this ID.
		/// </summary>
		public uint LayoutID;
		public string ViewportName;
		public uint ViewportID;

		public bool Visible;
		public bool Blink;
		public int FixRubberPenWidthOfScreen;

		/// <summary>
		/// Zero means no entity filter; otherwise only viewports whose DrawEntities contain this ID
		/// receive the rubber.
		/// </summary>
		public uint TargetEntityID;

		public RubberOfPrimitive()
		{
			this.items = new List<IPrimitive>();
		}

		public IPrimitive this[int no]
		{
			get { return this.items[no]; }
		}
		public int Count
		{
			get { return this.items.Count; }
		}

		public void SetFixColor()
		{
			this.enabledFixColor = false;
		}

		public void SetFixColor(Color color)
		{
			this.enabledFixColor = true;
			this.fixColor = color;
		}

		public void Add(IPrimitive item)
		{
			this.items.Add(item);
		}

		public void Remove(IPrimitive item)
		{
			this.items.Remove(item);
		}

		public void Clear()
		{
			this.items.Clear();
		}

		/// <summary>
		/// A nonzero ViewportID picks one viewport by ID. With ID zero, a null ViewportName allows
		/// every viewport; otherwise the name test decides.
		/// </summary>
		private bool IsDrawRubber(Viewport viewport)
		{
			switch (this.ViewportID)
			{
				case 0:
					if (this.ViewportName == null)
					{
						return true;
					}
					return viewport.IsDrawViewportName(this.ViewportName, null);
				
				default:
					return this.ViewportID == viewport.ID;
			}
		}

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			if (this.Visible && this.items.Count > 0)
			{
				if (this.enabledFixColor)
				{
					drawingResource.BeginFixColor(this.fixColor, DrawingResource.FixColorFlags.Rubber);
				}

				// The item's screen pen width is copied only when the resource's current value is
				// not negative, and it is reset to 0 after drawing.
				if (drawingResource.FixRubberPenWidthOfScreen >= 0)
				{
					drawingResource.FixRubberPenWidthOfScreen = this.FixRubberPenWidthOfScreen;
				}
				
				var graphicsState = drawingResource.Graphics.Save();

				var drawEntity = new DrawEntity();

				switch (this.LayoutID)
				{
					case 0:
						foreach (var viewport in drawingResource.Layout.ViewportList.List)
						{
							if (this.TargetEntityID == 0 || viewport.DrawEntities.Contains(this.TargetEntityID))
							{
								if (this.IsDrawRubber(viewport))
								{
									foreach (var item in this.items)
									{
										item.AddDrawItemsToDrawEntity(drawEntity, viewport);
									}

									// One DrawEntity is reused: it is filled for each viewport,
									// drawn only when BeginDraw succeeds, and cleared either way
									// before the next viewport.
									if (viewport.BeginDraw(drawingResource))
									{
										drawEntity.Draw(drawingResource);

										viewport.EndDraw(drawingResource);
									}

									drawEntity.Clear();
								}
							}

							// Every opaque viewport is clipped out, even one the rubber was not
							// drawn in. The saved Graphics state later restores the clip, and
							// UpdateClipBounds follows that restore.
							if (viewport.NonBackground == false)
							{
								viewport.ExcludeClipTo(drawingResource.Graphics);
							}

							if (drawingResource.Cancel)
							{
								break;
							}
						}

						break;
					default:
						if (drawingResource.Layout.ID == this.LayoutID)
						{
							foreach (var item in this.items)
							{
								item.AddDrawItemsToDrawEntity(drawEntity, drawingResource.Layout);
							}

							drawEntity.Draw(drawingResource);

							drawEntity.Clear();
						}
						break;
				}

				drawingResource.Graphics.Restore(graphicsState);

				drawingResource.UpdateClipBounds();

				if (this.enabledFixColor)
				{
					drawingResource.EndFixColor();
				}

				drawingResource.FixRubberPenWidthOfScreen = 0;
			}
		}
		
		public virtual bool IsBlink()
		{
			return this.Blink;
		}
	}
}
