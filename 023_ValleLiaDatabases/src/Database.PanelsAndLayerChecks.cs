/*
 * Keeps a small cache of drawn entities for recently deactivated layouts, forwards panel refresh
 * requests to the owning document, and answers whether a layer may be displayed, searched, printed
 * or painted on a drawing surface. A layer passes a check only if every mask that applies allows
 * it: first the database's own mask, then the mask of the surface's layout or viewport, and for a
 * viewport also the mask of its owning layout. When this database is loaded as an external
 * reference (externalID is nonzero), the checks and resets are routed to parentDatabase, which
 * looks up masks and print designs keyed by that externalID and can also consult a reference
 * viewport inside the referenced database. Print designs and draw layers are built by applying
 * sources in a fixed order: database, then layout, then viewport.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Databases
{
	public partial class Database
	{
		/// <summary>
		/// Marks the layout active and trims the cache of deactivated layouts that still hold draw
		/// entities. An active layout is taken off the list, then entries are dropped from the
		/// front until at most KeepDrawEntityCount remain. Example: with a limit of 2 and the list
		/// [A, B, C, D] after the removal, A and B are cleared and [C, D] stay.
		/// </summary>
		public void ActiveLayout(uint layoutID)
		{
			Layout layout = layouts[layoutID];
			// An ID with no layout makes the call a no-op.
			if (layout == null)
			{
				// GC.KeepAlive(this) keeps this Database reachable up to this point, so it can't
				// be collected while the method is still running.
				GC.KeepAlive(this);
				return;
			}
			layout.Active();
			if (keepDrawEntityLayouts != null)
			{
				// Remove does nothing when the layout isn't listed, so activating a layout that
				// was never cached is fine.
				keepDrawEntityLayouts.Remove(layout);
				int keepCount = Application.StaticSettings.KeepDrawEntityCount;
				// A negative setting counts as zero, which clears every cached layout.
				if (keepCount < 0)
				{
					keepCount = 0;
				}
				if (keepDrawEntityLayouts.Count > keepCount)
				{
					do
					{
						// Index 0 holds the layout deactivated longest ago, because DeactiveLayout
						// appends at the end.
						Layout oldestLayout = keepDrawEntityLayouts[0];
						keepDrawEntityLayouts.RemoveAt(0);
						// The flag is set before the entities are dropped, so the layout is marked
						// for a rebuild.
						oldestLayout.UpdateDrawEntity = true;
						oldestLayout.ClearDrawEntity();
					}
					while (keepDrawEntityLayouts.Count > keepCount);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deactivates the layout and, once it reports it is no longer active, either frees its
		/// draw entities at once or keeps them in the cache. This method never trims the list, so
		/// it can grow past KeepDrawEntityCount until the next ActiveLayout call.
		/// </summary>
		public void DeactiveLayout(uint layoutID)
		{
			Layout layout = layouts[layoutID];
			if (layout == null)
			{
				GC.KeepAlive(this);
				return;
			}
			layout.Deactive();
			// Deactive can leave IsActive true, and then the cache is left untouched.
			if (!layout.IsActive)
			{
				// Nothing is worth keeping for a layout with no draw entities, so it skips the
				// cache.
				if (layout.IsEmptyDrawEntity())
				{
					layout.UpdateDrawEntity = true;
					layout.ClearDrawEntity();
				}
				else
				{
					// The list is created lazily, on the first layout that is worth keeping.
					if (keepDrawEntityLayouts == null)
					{
						keepDrawEntityLayouts = new List<Layout>();
					}
					// Removing before adding keeps each layout listed at most once and moves it to
					// the end as the newest entry.
					keepDrawEntityLayouts.Remove(layout);
					keepDrawEntityLayouts.Add(layout);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A visible panel refreshes now; a hidden one is only flagged to refresh when the
		/// application is idle. With no document attached, nothing happens.
		/// </summary>
		public void UpdateLayersPanel()
		{
			if (document != null)
			{
				if (document.LayersPanel.Visible)
				{
					document.LayersPanel.UpdateItems();
				}
				else
				{
					document.LayersPanel.SetUpdateItemsInIdle();
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Queues both the sleeve and the fire compartment search results of the parts search panel
		/// for an idle-time update. A null document, or a null or empty ID set, makes the call a
		/// no-op.
		/// </summary>
		public void UpdatePartsSearchPanel(UInt32Collection ids)
		{
			if (document == null || ids == null || ids.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			document.PartsSearchPanel.SetUpdateSearchItemOfSleeveChecksInIdle(ids);
			document.PartsSearchPanel.SetUpdateSearchItemOfFireCompartmentChecksInIdle(ids);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Targeted refresh: passes the changed, deleted and related entity keys to the document.
		/// The parameterless overload below asks the panel to rebuild itself instead.
		/// </summary>
		public void UpdateEntityTreePanel(UInt32Collection updateIds, UInt32Collection deleteIds, EntityKeys relatedEntityKeys)
		{
			if (document != null)
			{
				document.UpdateEntityTreePanel(updateIds, deleteIds, relatedEntityKeys);
				GC.KeepAlive(this);
			}
		}

		public void UpdateEntityTreePanel()
		{
			if (document != null)
			{
				document.EntityTreePanel.UpdatePanel();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A null or empty ID set is skipped, so the document only gets a non-empty set.
		/// </summary>
		public void UpdateMarkerPanel(UInt32Collection ids)
		{
			if (document == null || ids == null || ids.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			document.UpdateMarkerPanel(ids);
			GC.KeepAlive(this);
		}

		public void UpdateFabricateNumberPanel()
		{
			if (document != null)
			{
				document.UpdateFabricateNumberPanel();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// MarshalAs U1 returns the bool to unmanaged callers as a single byte. Called on the host
		/// database: returns true, meaning no restriction, unless the external reference's setting
		/// names a reference viewport and asks to follow its layers. In that case the layer is
		/// judged by the referenced database's own masks for that viewport, so layerID belongs to
		/// the referenced database.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsReferenceViewportLayerDisplay(uint externalID, uint layerID)
		{
			ExternalReferenceDatabases.Item externalReferenceDatabase = externalReferenceDatabases.Find(externalID);
			if (externalReferenceDatabase != null)
			{
				ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
				uint referenceViewportID = settingItem.ReferenceViewportID;
				if (referenceViewportID != 0 && settingItem.ReferenceViewportReferLayer)
				{
					Viewport viewport = externalReferenceDatabase.Database.viewports[referenceViewportID];
					// A reference viewport ID that no longer resolves also counts as no
					// restriction.
					if (viewport == null)
					{
						GC.KeepAlive(this);
						return true;
					}
					bool result = externalReferenceDatabase.Database.IsOriginalLayerDisplay(layerID, viewport);
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same rule as IsReferenceViewportLayerDisplay, but evaluated with the search masks.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsReferenceViewportLayerSearch(uint externalID, uint layerID)
		{
			ExternalReferenceDatabases.Item externalReferenceDatabase = externalReferenceDatabases.Find(externalID);
			if (externalReferenceDatabase != null)
			{
				ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
				uint referenceViewportID = settingItem.ReferenceViewportID;
				if (referenceViewportID != 0 && settingItem.ReferenceViewportReferLayer)
				{
					Viewport viewport = externalReferenceDatabase.Database.viewports[referenceViewportID];
					if (viewport == null)
					{
						GC.KeepAlive(this);
						return true;
					}
					bool result = externalReferenceDatabase.Database.IsOriginalLayerSearch(layerID, viewport);
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The database mask is checked first and must allow the layer. With a null surface, or a
		/// surface that is neither a layout nor a viewport, that is the only check. Example: a
		/// layer allowed by the database and by a viewport, but hidden in the viewport's layout,
		/// returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOriginalLayerDisplay(uint layerID, IDrawingSurface drawingSurface)
		{
			if (!layerMask.get_Display(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					if (!((Layout)drawingSurface).LayerMask.get_Display(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.LayerMask.get_Display(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					// A viewport also inherits its owning layout's mask; a viewport without a
					// layout is judged by its own mask alone.
					Layout layout = viewport.Layout;
					if (layout != null && !layout.LayerMask.get_Display(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same mask chain as IsOriginalLayerDisplay, read through get_Search.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOriginalLayerSearch(uint layerID, IDrawingSurface drawingSurface)
		{
			if (!layerMask.get_Search(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					if (!((Layout)drawingSurface).LayerMask.get_Search(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.LayerMask.get_Search(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null && !layout.LayerMask.get_Search(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same mask chain as IsOriginalLayerDisplay, read through get_Print.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOriginalLayerPrint(uint layerID, IDrawingSurface drawingSurface)
		{
			if (!layerMask.get_Print(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					if (!((Layout)drawingSurface).LayerMask.get_Print(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.LayerMask.get_Print(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null && !layout.LayerMask.get_Print(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same mask chain as IsOriginalLayerDisplay, read through get_Paint.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOriginalLayerPaint(uint layerID, IDrawingSurface drawingSurface)
		{
			if (!layerMask.get_Paint(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					if (!((Layout)drawingSurface).LayerMask.get_Paint(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.LayerMask.get_Paint(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null && !layout.LayerMask.get_Paint(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// For an externally loaded database, the host's external masks for this externalID must
		/// allow the layer first. After that, this database's own masks count only when the surface
		/// is a viewport that isn't a viewport bar and has an ExternalBaseViewport set to refer to
		/// layers. Those masks are then judged against that base viewport, not the current surface.
		/// In every other external case the answer is true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLayerDisplay(uint layerID, IDrawingSurface drawingSurface)
		{
			if (externalID != 0)
			{
				if (!parentDatabase.IsExternalLayerDisplay(externalID, layerID, drawingSurface))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.IsViewportBar)
					{
						Viewport externalBaseViewport = viewport.ExternalBaseViewport;
						if (externalBaseViewport != null && viewport.ExternalBaseViewportReferLayer)
						{
							return IsOriginalLayerDisplay(layerID, externalBaseViewport);
						}
					}
					GC.KeepAlive(this);
					return true;
				}
				GC.KeepAlive(this);
				return true;
			}
			// A database that isn't an external reference uses only its own masks.
			return IsOriginalLayerDisplay(layerID, drawingSurface);
		}

		/// <summary>
		/// Same routing as IsLayerDisplay, for searching.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLayerSearch(uint layerID, IDrawingSurface drawingSurface)
		{
			if (externalID != 0)
			{
				if (!parentDatabase.IsExternalLayerSearch(externalID, layerID, drawingSurface))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.IsViewportBar)
					{
						Viewport externalBaseViewport = viewport.ExternalBaseViewport;
						if (externalBaseViewport != null && viewport.ExternalBaseViewportReferLayer)
						{
							return IsOriginalLayerSearch(layerID, externalBaseViewport);
						}
					}
					GC.KeepAlive(this);
					return true;
				}
				GC.KeepAlive(this);
				return true;
			}
			return IsOriginalLayerSearch(layerID, drawingSurface);
		}

		/// <summary>
		/// Same routing as IsLayerDisplay, for printing.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLayerPrint(uint layerID, IDrawingSurface drawingSurface)
		{
			if (externalID != 0)
			{
				if (!parentDatabase.IsExternalLayerPrint(externalID, layerID, drawingSurface))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.IsViewportBar)
					{
						Viewport externalBaseViewport = viewport.ExternalBaseViewport;
						if (externalBaseViewport != null && viewport.ExternalBaseViewportReferLayer)
						{
							return IsOriginalLayerPrint(layerID, externalBaseViewport);
						}
					}
					GC.KeepAlive(this);
					return true;
				}
				GC.KeepAlive(this);
				return true;
			}
			return IsOriginalLayerPrint(layerID, drawingSurface);
		}

		/// <summary>
		/// Same routing as IsLayerDisplay, for painting.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsLayerPaint(uint layerID, IDrawingSurface drawingSurface)
		{
			if (externalID != 0)
			{
				if (!parentDatabase.IsExternalLayerPaint(externalID, layerID, drawingSurface))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					if (!viewport.IsViewportBar)
					{
						Viewport externalBaseViewport = viewport.ExternalBaseViewport;
						if (externalBaseViewport != null && viewport.ExternalBaseViewportReferLayer)
						{
							return IsOriginalLayerPaint(layerID, externalBaseViewport);
						}
					}
					GC.KeepAlive(this);
					return true;
				}
				GC.KeepAlive(this);
				return true;
			}
			return IsOriginalLayerPaint(layerID, drawingSurface);
		}

		/// <summary>
		/// Fills the caller's pd with the effective print design of a layer. An external database
		/// hands the work to its host. Otherwise the layout's design is applied, then the
		/// viewport's with the flag true. For a viewport surface, its owning layout's design goes
		/// in first.
		/// </summary>
		public void GetPrintDesign(uint layerID, IDrawingSurface drawingSurface, PrintDesignEx pd)
		{
			if (externalID != 0)
			{
				parentDatabase.GetExternalPrintDesign(externalID, layerID, drawingSurface, pd);
				GC.KeepAlive(this);
				return;
			}
			// pd comes from the caller and may hold an earlier result, so it is cleared; a layer
			// with no designs comes back cleared.
			pd.Clear();
			Layout layout = null;
			Viewport viewport = null;
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					layout = (Layout)drawingSurface;
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					viewport = (Viewport)drawingSurface;
					layout = viewport.Layout;
				}
			}
			if (layout != null)
			{
				PrintDesign printDesign = layout.LayerPrintDesigns[layerID];
				if (printDesign != null)
				{
					pd.Set(printDesign, false);
				}
			}
			if (viewport != null)
			{
				PrintDesign viewportPrintDesign = viewport.LayerPrintDesigns[layerID];
				if (viewportPrintDesign != null)
				{
					pd.Set(viewportPrintDesign, true);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds a draw layer from scratch. It is initialized, then receives the database mask
		/// and the matching Layer, then the layout's mask and design, then the viewport's mask and
		/// design, in that order.
		/// </summary>
		public void ResetDrawLayer(DrawLayer drawLayer, IDrawingSurface drawingSurface)
		{
			if (externalID != 0)
			{
				// The Layer is looked up here because layer IDs belong to this database; a null
				// result is passed on, and ResetExternalDrawLayer then skips SetLayer.
				Layer externalLayer = layers.FindLayer(drawLayer.ID);
				parentDatabase.ResetExternalDrawLayer(externalID, externalLayer, drawLayer, drawingSurface);
				GC.KeepAlive(this);
				return;
			}
			// Initialize(false) marks a local layer; the external path below uses true.
			drawLayer.Initialize(false);
			drawLayer.SetMask(layerMask);
			Layer layer = layers.FindLayer(drawLayer.ID);
			if (layer != null)
			{
				drawLayer.SetLayer(layer, false);
			}
			Layout layout = null;
			Viewport viewport = null;
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					layout = (Layout)drawingSurface;
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					viewport = (Viewport)drawingSurface;
					layout = viewport.Layout;
				}
			}
			if (layout != null)
			{
				drawLayer.SetMask(layout.LayerMask);
				uint id = drawLayer.ID;
				PrintDesign printDesign = layout.LayerPrintDesigns[id];
				if (printDesign != null)
				{
					drawLayer.SetDesign(printDesign);
				}
			}
			if (viewport != null)
			{
				drawLayer.SetMask(viewport.LayerMask);
				uint viewportLayerID = drawLayer.ID;
				PrintDesign viewportPrintDesign = viewport.LayerPrintDesigns[viewportLayerID];
				if (viewportPrintDesign != null)
				{
					drawLayer.SetDesign(viewportPrintDesign);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Called on the host database with the ID of an external reference. Unlike the
		/// original-layer checks, a missing mask (FindMask returns null) means no restriction at
		/// that level. The order matches the other checks: global external mask, then the layout's,
		/// or the viewport's followed by its layout's.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExternalLayerDisplay(uint externalID, uint layerID, IDrawingSurface drawingSurface)
		{
			Mask mask = externalLayerMask.FindMask(externalID);
			if (mask != null && !mask.get_Display(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					Mask layoutMask = ((Layout)drawingSurface).ExternalLayerMask.FindMask(externalID);
					if (layoutMask != null && !layoutMask.get_Display(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					Mask viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
					if (viewportMask != null && !viewportMask.get_Display(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					// A viewport's owning layout adds its own external mask, if it has one for
					// this externalID.
					Layout layout = viewport.Layout;
					if (layout != null)
					{
						Mask viewportLayoutMask = layout.ExternalLayerMask.FindMask(externalID);
						if (viewportLayoutMask != null && !viewportLayoutMask.get_Display(layerID))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same external mask chain as IsExternalLayerDisplay, read through get_Search.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExternalLayerSearch(uint externalID, uint layerID, IDrawingSurface drawingSurface)
		{
			Mask mask = externalLayerMask.FindMask(externalID);
			if (mask != null && !mask.get_Search(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					Mask layoutMask = ((Layout)drawingSurface).ExternalLayerMask.FindMask(externalID);
					if (layoutMask != null && !layoutMask.get_Search(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					Mask viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
					if (viewportMask != null && !viewportMask.get_Search(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null)
					{
						Mask viewportLayoutMask = layout.ExternalLayerMask.FindMask(externalID);
						if (viewportLayoutMask != null && !viewportLayoutMask.get_Search(layerID))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same external mask chain as IsExternalLayerDisplay, read through get_Print.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExternalLayerPrint(uint externalID, uint layerID, IDrawingSurface drawingSurface)
		{
			Mask mask = externalLayerMask.FindMask(externalID);
			if (mask != null && !mask.get_Print(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					Mask layoutMask = ((Layout)drawingSurface).ExternalLayerMask.FindMask(externalID);
					if (layoutMask != null && !layoutMask.get_Print(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					Mask viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
					if (viewportMask != null && !viewportMask.get_Print(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null)
					{
						Mask viewportLayoutMask = layout.ExternalLayerMask.FindMask(externalID);
						if (viewportLayoutMask != null && !viewportLayoutMask.get_Print(layerID))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Same external mask chain as IsExternalLayerDisplay, read through get_Paint.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExternalLayerPaint(uint externalID, uint layerID, IDrawingSurface drawingSurface)
		{
			Mask mask = externalLayerMask.FindMask(externalID);
			if (mask != null && !mask.get_Paint(layerID))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					Mask layoutMask = ((Layout)drawingSurface).ExternalLayerMask.FindMask(externalID);
					if (layoutMask != null && !layoutMask.get_Paint(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					Viewport viewport = (Viewport)drawingSurface;
					Mask viewportMask = viewport.ExternalLayerMask.FindMask(externalID);
					if (viewportMask != null && !viewportMask.get_Paint(layerID))
					{
						GC.KeepAlive(this);
						return false;
					}
					Layout layout = viewport.Layout;
					if (layout != null)
					{
						Mask viewportLayoutMask = layout.ExternalLayerMask.FindMask(externalID);
						if (viewportLayoutMask != null && !viewportLayoutMask.get_Paint(layerID))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the print design of a layer that belongs to an external reference. Designs from
		/// the referenced database's reference viewport go in first: its layout's, then its own.
		/// Only after those are the host surface's external designs applied: layout, then viewport.
		/// So the sequence is reference layout, reference viewport, host layout, host viewport.
		/// </summary>
		public void GetExternalPrintDesign(uint externalID, uint layerID, IDrawingSurface drawingSurface, PrintDesignEx pd)
		{
			pd.Clear();
			ExternalReferenceDatabases.Item externalReferenceDatabase = externalReferenceDatabases.Find(externalID);
			if (externalReferenceDatabase != null)
			{
				ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
				uint referenceViewportID = settingItem.ReferenceViewportID;
				// Reference designs are used only when a viewport is named and
				// ReferenceViewportReferDesign is set; ReferLayer alone has no effect here.
				if (referenceViewportID != 0 && settingItem.ReferenceViewportReferDesign)
				{
					Viewport viewport = externalReferenceDatabase.Database.viewports[referenceViewportID];
					if (viewport != null)
					{
						Layout layout = viewport.Layout;
						if (layout != null)
						{
							PrintDesign printDesign = layout.LayerPrintDesigns[layerID];
							if (printDesign != null)
							{
								pd.Set(printDesign, false);
							}
						}
						PrintDesign referencePrintDesign = viewport.LayerPrintDesigns[layerID];
						if (referencePrintDesign != null)
						{
							pd.Set(referencePrintDesign, true);
						}
					}
				}
			}
			// The host surface is looked up whether or not an external reference record was found,
			// so a host-side design still applies even without one.
			Layout surfaceLayout = null;
			Viewport surfaceViewport = null;
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					surfaceLayout = (Layout)drawingSurface;
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					surfaceViewport = (Viewport)drawingSurface;
					surfaceLayout = surfaceViewport.Layout;
				}
			}
			if (surfaceLayout != null)
			{
				PrintDesign layoutPrintDesign = surfaceLayout.ExternalLayerPrintDesigns.FindPrintDesign(externalID, layerID);
				if (layoutPrintDesign != null)
				{
					pd.Set(layoutPrintDesign, false);
				}
			}
			if (surfaceViewport != null)
			{
				PrintDesign viewportPrintDesign = surfaceViewport.ExternalLayerPrintDesigns.FindPrintDesign(externalID, layerID);
				if (viewportPrintDesign != null)
				{
					pd.Set(viewportPrintDesign, true);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Counterpart of ResetDrawLayer for a layer owned by the external reference externalID,
		/// run on the host database. The referenced database's masks (global, reference viewport's
		/// layout, reference viewport) are applied first. Then come its reference designs, then the
		/// host's per-reference masks and designs for the surface layout and viewport.
		/// </summary>
		public void ResetExternalDrawLayer(uint externalID, Layer layer, DrawLayer drawLayer, IDrawingSurface drawingSurface)
		{
			drawLayer.Initialize(true);
			if (layer != null)
			{
				drawLayer.SetLayer(layer, true);
			}
			ExternalReferenceDatabases.Item externalReferenceDatabase = externalReferenceDatabases.Find(externalID);
			if (externalReferenceDatabase != null)
			{
				ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
				uint referenceViewportID = settingItem.ReferenceViewportID;
				// The combined test lets the viewport lookup run once; the two inner checks then
				// apply the layer masks and the designs independently.
				if (referenceViewportID != 0 && (settingItem.ReferenceViewportReferLayer || settingItem.ReferenceViewportReferDesign))
				{
					Viewport referenceViewport = externalReferenceDatabase.Database.viewports[referenceViewportID];
					if (referenceViewport != null)
					{
						if (externalReferenceDatabase.SettingItem.ReferenceViewportReferLayer)
						{
							// The referenced database's own global mask is only used when the
							// reference settings ask to follow layers.
							drawLayer.SetMask(externalReferenceDatabase.Database.layerMask);
							Layout maskLayout = referenceViewport.Layout;
							if (maskLayout != null)
							{
								drawLayer.SetMask(maskLayout.LayerMask);
							}
							drawLayer.SetMask(referenceViewport.LayerMask);
						}
						if (externalReferenceDatabase.SettingItem.ReferenceViewportReferDesign)
						{
							Layout designLayout = referenceViewport.Layout;
							if (designLayout != null)
							{
								uint id = drawLayer.ID;
								PrintDesign printDesign = designLayout.LayerPrintDesigns[id];
								if (printDesign != null)
								{
									drawLayer.SetDesign(printDesign);
								}
							}
							uint referenceLayerID = drawLayer.ID;
							PrintDesign referencePrintDesign = referenceViewport.LayerPrintDesigns[referenceLayerID];
							if (referencePrintDesign != null)
							{
								drawLayer.SetDesign(referencePrintDesign);
							}
						}
					}
				}
			}
			// Unlike the IsExternalLayer checks, which skip a null FindMask result, this passes
			// GetMask's result straight to SetMask, and it always runs, whether or not a reference
			// record exists.
			drawLayer.SetMask(externalLayerMask.GetMask(externalID));
			Layout layout = null;
			Viewport viewport = null;
			if (drawingSurface != null)
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					layout = (Layout)drawingSurface;
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					viewport = (Viewport)drawingSurface;
					layout = viewport.Layout;
				}
			}
			if (layout != null)
			{
				// A viewport surface also applies its owning layout's external mask and design
				// before its own.
				drawLayer.SetMask(layout.ExternalLayerMask.GetMask(externalID));
				uint layoutLayerID = drawLayer.ID;
				PrintDesign layoutPrintDesign = layout.ExternalLayerPrintDesigns.FindPrintDesign(externalID, layoutLayerID);
				if (layoutPrintDesign != null)
				{
					drawLayer.SetDesign(layoutPrintDesign);
				}
			}
			if (viewport != null)
			{
				drawLayer.SetMask(viewport.ExternalLayerMask.GetMask(externalID));
				uint viewportLayerID = drawLayer.ID;
				PrintDesign viewportPrintDesign = viewport.ExternalLayerPrintDesigns.FindPrintDesign(externalID, viewportLayerID);
				if (viewportPrintDesign != null)
				{
					drawLayer.SetDesign(viewportPrintDesign);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
