/*
 * Hides the layers used by the selected elements, both in the current drawing and in each external
 * reference. It gathers the distinct layer IDs for each source and lists them by file in
 * LayerInvisibleDialog. After an OK result, it clears the display flag of those IDs in the
 * layout's masks, or in the viewport's masks when that is chosen and a viewport exists. It then
 * marks the drawing changed and asks for a redraw by layer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	// Hides the layers of the selected elements: the dialog lists them, and they are hidden
	// in the current layout or only in the current viewport, as the user chooses.
	public partial class LayerInvisible
	{
		private void LayerInvisibleEntity()
		{
			Layout layout = this.CurrentLayout;
			// Without a current layout there are no masks to change, so nothing happens.
			if (layout == null)
			{
				return;
			}
			Viewport viewport = this.CurrentViewport;

			// Layer IDs of the current drawing, and of each external reference, in use by the selection.
			List<uint> layerIDs = new List<uint>();
			foreach (DbEntity entity in this.selectEntity.GetEntities().Values)
			{
				if (!layerIDs.Contains(entity.LayerID))
				{
					layerIDs.Add(entity.LayerID);
				}
			}
			// Keyed by the same key that ExternalReferenceDatabases.Find and ExternalMask.GetMask
			// take further down.
			Dictionary<uint, List<uint>> externalLayerIDs = new Dictionary<uint, List<uint>>();
			foreach (KeyValuePair<uint, DbEntities> pair in this.selectEntity.GetExternalEntities())
			{
				List<uint> ids = new List<uint>();
				foreach (DbEntity entity in pair.Value.Values)
				{
					if (!ids.Contains(entity.LayerID))
					{
						ids.Add(entity.LayerID);
					}
				}
				externalLayerIDs[pair.Key] = ids;
			}

			LayerInvisibleDialog.LayerItemsList layerItemsList = new LayerInvisibleDialog.LayerItemsList();
			AddLayerItems(layerItemsList, this.Layers, layerIDs, null);
			LayerInvisibleDialog.LayerItemsList externalLayerItemsList = new LayerInvisibleDialog.LayerItemsList();
			foreach (KeyValuePair<uint, List<uint>> pair in externalLayerIDs)
			{
				ExternalReferenceDatabases.Item item = this.ExternalReferenceDatabases.Find(pair.Key);
				// A reference that is not found is left out of the dialog list, but its layer IDs
				// are still hidden in the loop further down.
				if (item != null)
				{
					AddLayerItems(externalLayerItemsList, item.Database.Layers, pair.Value, item.SettingItem.Name);
				}
			}

			LayerInvisibleDialog dialog = new LayerInvisibleDialog();
			dialog.Initialize(layerItemsList, externalLayerItemsList, layout.Name, viewport != null ? viewport.Name : "");
			if (ModalDialog.Show(dialog) != DialogResult.OK)
			{
				return;
			}

			// A missing viewport forces the layout masks, so viewport is never read when it is
			// null.
			bool inLayout = dialog.Layout || viewport == null;
			Mask mask = inLayout ? layout.LayerMask : viewport.LayerMask;
			ExternalMask externalMask = inLayout ? layout.ExternalLayerMask : viewport.ExternalLayerMask;
			foreach (uint id in layerIDs)
			{
				// Only clears flags; layers not used by the selection keep their current state.
				mask.set_Display(id, false);
			}
			foreach (KeyValuePair<uint, List<uint>> pair in externalLayerIDs)
			{
				Mask externalLayerMask = externalMask.GetMask(pair.Key);
				foreach (uint id in pair.Value)
				{
					externalLayerMask.set_Display(id, false);
				}
			}
			this.SetDirty(true, false);
			this.SetUpdateDrawEntityByLayer(layout.ID);
		}

		// Lists the layers by file; an external reference's layers go under its name.
		private void AddLayerItems(LayerInvisibleDialog.LayerItemsList list, Layers layers, List<uint> layerIDs, string referenceName)
		{
			foreach (uint id in layerIDs)
			{
				ValleLia.Drawing.Layer layer = layers.FindLayer(id);
				if (layer == null)
				{
					continue;
				}
				// Layers of a reference are grouped under the reference's name instead of the
				// layer's own file name.
				string filename = referenceName != null ? referenceName : layer.Filename;
				Color color = Color.Black;
				// Black is used when there is no palette or when the layer's pen colour is not a
				// valid index.
				if (this.Colors != null && this.Colors.IsEnableIndex(layer.PenColor))
				{
					color = this.Colors[layer.PenColor].Color;
				}
				list.GetLayerItems(filename).Add(layer.Name, color);
			}
		}
	}
}
