/*
 * Lets the user choose which floors each viewport hides through a tree dialog, then writes the
 * chosen masks back to the viewport entities. OnInitialize reads the arguments, OnStart opens and
 * fills the dialog, flushes entity updates, and may hand off to the layer settings command before
 * ending. The dialog receives the host drawing's layers, layer groups and purposes, each external
 * reference with at least one layer holding model entities, and the external reference groups.
 */
using System;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using System.Collections.Generic;
using ValleLia.Web;

using ValleLia.Commands;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands.Drawing
{
	public class FloorHide : Command
	{
		/// <summary>
		/// 0 targets a single viewport and 1 targets every viewport of a layout; it stays 0 unless
		/// the second argument is exactly "Layout".
		/// </summary>
		private int mode;
		private uint entityID;
		private FloorHideTreeDialog dialog;

		public FloorHide()
		{

		}

		public bool ViewMode
		{
			get { return mode == 0; }
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			if (1 < args.Length)
			{
				if (args[1] == "Layout")
				{
					mode = 1;
				}
			}

			if (2 < args.Length)
			{
				// Without a third argument entityID stays 0.
				entityID = StringConvert.ToUInt32(args[2]);
			}
			
			GC.KeepAlive(this);
			return true;
		}


		public override void OnStart()
		{
			OpenFloorHideDialog();
			FlushUpdateEntities();
			// The dialog is created before any early return in OpenFloorHideDialog, so this field
			// is set even when nothing was shown.
			if (dialog.ExecLayerSetting)
			{
				string name = "Cmd.Drawing.LayersSetting";
				Application.MainForm.OnCommand(name);
			}

			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		private void OpenFloorHideDialog()
		{
			dialog = new FloorHideTreeDialog(Parameters);

			Viewports dialogViewports = new Viewports();
			if (ViewMode)
			{
				ValleLia.Drawing.Viewport viewport = Viewports[entityID];
				dialogViewports.Add(viewport);
			}
			else
			{
				foreach (ValleLia.Drawing.Viewport viewport in Layouts[entityID].ViewportList.List)
				{
					dialogViewports.Add(viewport);
				}
			}
			// With no viewports the dialog is never shown and nothing is written back.
			if (dialogViewports.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			LayerGroups layerGroups = GetLayerGroups();
			DbEntities purposeEntities = FindEntities(typeof(Purpose));

			dialog.SetSettings(FloorHeightSetting, Layers, layerGroups, purposeEntities, dialogViewports);

			foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
			{
				UInt32Counter counter = GetModelEntityCountEveryLayer(item.Database);
				Layers layers = new Layers();
				foreach (Layer layer in item.Database.Layers.LayerCollection)
				{
					// Layers with no model entities in this reference are left out, and a
					// reference left with no layers is skipped.
					if (counter.GetCount(layer.ID) == 0)
					{
						continue;
					}
					layers.AddLayer(layer);
				}
				if (layers.LayerCollection.Count == 0)
				{
					continue;
				}

				UInt32 ID = item.SettingItem.ID;
				UInt32 groupID = ExternalReferenceSetting.GetExternalGroupID(ID);
				LayerGroups externalLayerGroups = GetLayerGroups(item.Database);
				DbEntities externalPurposeEntities = item.Database.FindEntities(typeof(Purpose));
				dialog.AddExternal(item.SettingItem.ID, groupID, item.SettingItem.Name, layers, externalLayerGroups, externalPurposeEntities);
			}

			for (int i = 0; i < ExternalReferenceSetting.GroupCount; i++)
			{
				ExternalReferenceSetting.GroupItem group = ExternalReferenceSetting.get_Group(i);
				dialog.AddExternalGroup(group.ID, group.Name);
			}

			// On any result other than OK, no viewport is changed.
			if (ModalDialog.Show(dialog, "FloorHideTreeDialog.WindowSize.") != System.Windows.Forms.DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (ValleLia.Drawing.Viewport dialogViewport in dialogViewports.Values)
			{
				// Dialog viewports are matched to entities by ID, and an ID that is not a Viewport
				// entity is skipped.
				ValleLia.Entities.Drawing.Viewport viewport = FindEntity(dialogViewport.ID) as ValleLia.Entities.Drawing.Viewport;
				if (viewport != null)
				{
					// A null mask from the dialog keeps the viewport's current mask.
					FloorMask floorMask = dialog.GetFloorMask(dialogViewport.ID);
					if (floorMask != null)
					{
						viewport.FloorMask = floorMask;
					}
					ExternalFloorMask externalFloorMask = viewport.ExternalFloorMask;
					foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
					{
						UInt32 externalID = item.SettingItem.ID;
						FloorMask floorMask2 = dialog.GetExternalFloorMask(externalID, viewport.ID);
						if (floorMask2 != null)
						{
							// The old entry for this reference is removed first, so the new mask
							// replaces it rather than adding the same key twice.
							if (externalFloorMask.Contains(item.SettingItem.ID))
							{
								externalFloorMask.Remove(item.SettingItem.ID);
							}
							externalFloorMask.Add(item.SettingItem.ID, floorMask2);
						}
					}
					viewport.ExternalFloorMask = externalFloorMask;

					FloorMask groupFloorMask = dialog.GetExternalGroupFloorMask(dialogViewport.ID);
					if (groupFloorMask != null)
					{
						viewport.ExternalGroupFloorMask = groupFloorMask;
					}
				}
			}

			GC.KeepAlive(this);
		}
	}
}
