/*
 * Groups entities, deletes Group entities that nothing belongs to, repairs module membership,
 * manages layer and floor visibility masks, and saves or loads layout frames. CleanGroupEntity and
 * its callback share cleanGroup_UsedGroup: the callback fills it during the scan, then the caller
 * reads it. The layer checks use the current layout in Model mode and the current viewport
 * otherwise. They raise warningLayer or warningLayerFloor only while warningLayerCheckMode is on.
 * InitLayerMask gives a new layer the visibility of other layers in its group, across the
 * database, layout, viewport and floor masks.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Layer = ValleLia.Entities.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using Text = ValleLia.Entities.General.Text;
using EntityCategoryType = ValleLia.Tools.EntityInfo.CategoryTypes;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// The first pass only detects whether any exact Chart (not a subclass) has a workbook.
		/// FrontDraw depends on the whole set, so this must finish before the second pass.
		/// Non-Entity items are skipped.
		/// </summary>
		protected void Grouping(DbEntities entities)
		{
			bool hasWorkBookChart = false;
			foreach (DbEntity current in entities.Values)
			{
				if (current.GetType() == typeof(Chart) && ((Chart)current).HaveWorkBook())
				{
					hasWorkBookChart = true;
					break;
				}
			}
			// A single ID is shared by every Entity in the set, so they all join one group.
			uint newGroupID = this.GetNewGroupID();
			foreach (DbEntity current2 in entities.Values)
			{
				Entity entity = current2 as Entity;
				if (entity != null)
				{
					entity.GroupID = newGroupID;
					if (hasWorkBookChart)
					{
						switch (entity.EntityCategoryType)
						{
						case EntityCategoryType.MarkerShape:
						case EntityCategoryType.Chart:
						case EntityCategoryType.Architecture:
						case EntityCategoryType.Facility:
						case EntityCategoryType.MarkerText:
						case EntityCategoryType.External:
							entity.FrontDraw = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The callback returns true only for Group entities, so the result holds just Groups.
		/// While scanning, it records every GroupID used by non-Group entities. The scan completes
		/// before the loop runs, so every ID is known first. A Group whose own ID no entity
		/// references is deleted.
		/// </summary>
		protected void CleanGroupEntity()
		{
			this.cleanGroup_UsedGroup = new UInt32Collection();
			foreach (DbEntity dbEntity in this.FindEntities(0u, new FindEntitiesCallback(this.CleanGroupEntity_Callback)).Values)
			{
				if (!this.cleanGroup_UsedGroup.Contains(dbEntity.ID))
				{
					dbEntity.Delete();
				}
			}
		}

		/// <summary>
		/// Entities with GroupID 0 also add 0 to the set. Returning false keeps non-Groups out of
		/// the result.
		/// </summary>
		protected bool CleanGroupEntity_Callback(DbEntity entity)
		{
			if (entity is Group)
			{
				return true;
			}
			Entity entity2 = entity as Entity;
			if (entity2 != null && !this.cleanGroup_UsedGroup.Contains(entity2.GroupID))
			{
				this.cleanGroup_UsedGroup.Add(entity2.GroupID);
			}
			return false;
		}

		/// <summary>
		/// The first pass clears bad module data from entities marked as module base whose ModuleID
		/// is not their own ID. It also collects, keyed by ModuleID, entities whose module entity
		/// no longer exists.
		/// </summary>
		private void ReplaceModuleBaseEntity()
		{
			Database database = this.database;
			DbEntitiesDictionary dictionary = new DbEntitiesDictionary();
			foreach (DbEntity current in database.Entities)
			{
				if (current.ModuleID != 0u)
				{
					if (current.IsModuleBase && current.ModuleID != current.ID)
					{
						Entity entity = current as Entity;
						if (entity != null)
						{
							entity.ClearBadModuleData();
						}
					}
					if (database.FindEntity(current.ModuleID) == null)
					{
						dictionary.Add(current.ModuleID, current);
					}
				}
			}
			// For each orphaned module, module data comes from the backup entity. The first Entity
			// that is not a SingleLine becomes the new base and takes in the others. If there is
			// no module data or no such entity, every member gets ModuleID 0 and is detached.
			foreach (uint moduleID in dictionary.Keys)
			{
				DbEntities dbEntities = dictionary[moduleID];
				Entity base_Entity = null;
				ModuleData moduleData = null;
				Entity entity2 = database.FindBackupEntity(moduleID) as Entity;
				if (entity2 != null)
				{
					moduleData = entity2.GetModuleData();
				}
				if (moduleData != null)
				{
					foreach (DbEntity dbEntity in dbEntities)
					{
						if (dbEntity.GetType() == typeof(SingleLine))
						{
							continue;
						}
						base_Entity = (dbEntity as Entity);
						if (base_Entity != null)
						{
							break;
						}
					}
				}
				if (base_Entity != null)
				{
					base_Entity.ConvertModule(moduleData, dbEntities, base_Entity.EditingModule);
				}
				else
				{
					foreach (DbEntity dbEntity2 in dbEntities)
					{
						dbEntity2.ModuleID = 0u;
					}
				}
			}
		}

		/// <summary>
		/// Non-search colour settings come from application settings. The display check runs on the
		/// new ID, so the warning flag reflects whether the new layer is visible on the current
		/// surface.
		/// </summary>
		protected uint CreateLayer(string layerName)
		{
			Type typeFromHandle = typeof(Layer);
			Layer layer = (Layer)this.database.CreateEntity(typeFromHandle);
			layer.Name = layerName;
			layer.UseNotSearchColor = Application.StaticSettings.IsUseNonSearchColor;
			layer.NotSearchColor = Application.StaticSettings.NonSearchColor;
			this.CheckLayerDisplay(layer.ID);
			return layer.ID;
		}

		/// <summary>
		/// IDs already in checkedLayerDisplay are skipped unless warning mode is on. warningLayer
		/// is only ever set here, never cleared, so one hidden layer keeps it raised.
		/// </summary>
		protected void CheckLayerDisplay(uint layerID)
		{
			if (!this.DisabledCheckLayer)
			{
				if (this.warningLayerCheckMode || this.checkedLayerDisplay == null || !this.checkedLayerDisplay.Contains(layerID))
				{
					IDrawingSurface drawingSurface;
					if (this.SelectDrawingMode == DrawingMode.Model)
					{
						drawingSurface = this.database.CurrentLayout;
					}
					else
					{
						drawingSurface = this.database.CurrentViewport;
					}
					if (!this.database.IsLayerDisplay(layerID, drawingSurface) && this.warningLayerCheckMode)
					{
						this.warningLayer = true;
					}
				}
			}
		}

		/// <summary>
		/// Only applies outside Model mode, with a current viewport and a non-empty floor name. The
		/// cache key joins ID and floor, e.g. layer 12 and floor "1F" give "12|1F".
		/// </summary>
		protected void CheckLayerDisplayFloor(uint layerID, string floorName)
		{

			if (!this.DisabledCheckLayer)
			{
				if (!string.IsNullOrEmpty(floorName))
				{
					if (this.SelectDrawingMode != DrawingMode.Model)
					{
						Viewport currentViewport = this.database.CurrentViewport;
						if (currentViewport != null)
						{
							if (this.warningLayerCheckMode || this.checkedLayerDisplayFloor == null || !this.checkedLayerDisplayFloor.Contains(layerID + "|" + floorName))
							{
								if (!currentViewport.FloorMask.IsDisplay(layerID, floorName) && this.warningLayerCheckMode)
								{
									this.warningLayerFloor = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Masks are gathered by owner ID: 0 for the database mask, then each layout and viewport
		/// ID. A later entry with the same ID overwrites an earlier one.
		/// </summary>
		private void InitLayerMask(uint layerID, string seeGroupName)
		{
			Dictionary<uint, Mask> dictionary = new Dictionary<uint, Mask>();
			Mask layerMask = this.database.LayerMask;
			if (layerMask != null)
			{
				Mask layerMask2 = this.database.LayerMask;
				dictionary[0u] = layerMask2;
			}
			foreach (Layout current in this.database.Layouts.Values)
			{
				if (current != null && current.LayerMask != null)
				{
					uint iD = current.ID;
					dictionary[iD] = current.LayerMask;
				}
			}
			foreach (Viewport current2 in this.database.Viewports.Values)
			{
				if (current2 != null && current2.LayerMask != null)
				{
					uint iD2 = current2.ID;
					dictionary[iD2] = current2.LayerMask;
				}
			}
			foreach (uint ownerID in dictionary.Keys)
			{
				Mask mask = dictionary[ownerID];
				// Each of the four flags on the new layer is the OR of that flag over the other
				// layers in seeGroupName. Example: layer A shows but does not print and layer B
				// prints but does not show, so the new layer both shows and prints. If
				// seeGroupName is null or no other layer is in the group, every flag is true.
				bool noGroupLayer = true;
				bool paint = false;
				bool print = false;
				bool search = false;
				bool display = false;
				if (seeGroupName != null)
				{
					foreach (ValleLia.Drawing.Layer layer in this.database.Layers.LayerCollection)
					{
						if (layer.ID != layerID && layer.GroupName == seeGroupName)
						{
							noGroupLayer = false;
							if (!display)
							{
								if (mask.get_Display(layer.ID))
								{
									display = true;
								}
							}
							if (!search)
							{
								if (mask.get_Search(layer.ID))
								{
									search = true;
								}
							}
							if (!print)
							{
								if (mask.get_Print(layer.ID))
								{
									print = true;
								}
							}
							if (!paint)
							{
								if (mask.get_Paint(layer.ID))
								{
									paint = true;
								}
							}
						}
					}
				}
				mask.set_Display(layerID, noGroupLayer || display);
				mask.set_Search(layerID, noGroupLayer || search);
				mask.set_Print(layerID, noGroupLayer || print);
				mask.set_Paint(layerID, noGroupLayer || paint);
				// The panel gets the updated mask for each owner so its display matches the data.
				LayerPanel layerPanel = this.layerPanel;
				if (layerPanel != null)
				{
					layerPanel.SetNewLayerMask(layerID, ownerID, mask);
				}
			}
			// Floor masks follow the same rule for each viewport and floor name. Floors start
			// false and turn true if any group layer is displayed on that floor. With no group
			// layers, every floor shows.
			foreach (Viewport current3 in this.database.Viewports.Values)
			{
				if (current3 != null && current3.FloorMask != null)
				{
					FloorMask floorMask = current3.FloorMask;
					Dictionary<string, bool> dictionary2 = new Dictionary<string, bool>();
					string[] namesArray = this.database.FloorHeightSetting.GetNamesArray();
					for (int i = 0; i < namesArray.Length; i++)
					{
						dictionary2[namesArray[i]] = false;
					}
					bool noFloorGroupLayer = true;
					if (seeGroupName != null)
					{
						foreach (ValleLia.Drawing.Layer layer2 in this.database.Layers.LayerCollection)
						{
							if (layer2.ID != layerID && layer2.GroupName == seeGroupName)
							{
								noFloorGroupLayer = false;
								for (int j = 0; j < namesArray.Length; j++)
								{
									string text = namesArray[j];
									if (!dictionary2[text] && floorMask.IsDisplay(layer2.ID, text))
									{
										dictionary2[text] = true;
									}
								}
							}
						}
					}
					for (int k = 0; k < namesArray.Length; k++)
					{
						string floorName = namesArray[k];
						floorMask.SetDisplay(layerID, floorName, noFloorGroupLayer || dictionary2[floorName]);
					}
				}
			}
		}

		/// <summary>
		/// Hides the layer on every layout except the current one, skipping viewport bars. It does
		/// nothing when there is no current layout (ID 0) or the layer is null.
		/// </summary>
		protected void SetLayoutMaskHideWithoutCurrent(Layer layer)
		{
			uint currentLayoutID = this.database.CurrentLayoutID;
			if (currentLayoutID != 0u)
			{
				if (layer != null)
				{
					foreach (Layout current in this.database.Layouts.Values)
					{
						if (current.ID != this.database.CurrentLayoutID)
						{
							if (!current.IsViewportBar)
							{
								Mask layerMask = current.LayerMask;
								if (layerMask != null)
								{
									layerMask.set_Display(layer.ID, false);
									if (this.layerPanel != null)
									{
										uint iD = current.ID;
										this.layerPanel.SetNewLayerMask(layer.ID, iD, current.LayerMask);
									}
								}
							}
						}
					}
					return;
				}
			}
		}

		protected bool IsLayerDisplay(uint layerID, IDrawingSurface drawingSurface)
		{
			return this.database.IsLayerDisplay(layerID, drawingSurface);
		}

		protected bool IsLayerSearch(uint layerID, IDrawingSurface drawingSurface)
		{
			return this.database.IsLayerSearch(layerID, drawingSurface);
		}

		protected void GetPrintDesign(uint layerID, IDrawingSurface drawingSurface, PrintDesignEx pd)
		{
			this.database.GetPrintDesign(layerID, drawingSurface, pd);
		}

		protected void GetExternalPrintDesign(uint externalID, uint layerID, IDrawingSurface drawingSurface, PrintDesignEx pd)
		{
			this.database.GetExternalPrintDesign(externalID, layerID, drawingSurface, pd);
		}

		/// <summary>
		/// Both outputs first get the layer's own values and are only rewritten for names starting
		/// with a backslash. Example: "\Walls\Outer\North" splits into "", "Walls", "Outer",
		/// "North", giving group "Walls" and name "Outer/North". "\Walls" gives name "Walls" and
		/// keeps the group. Returns true only in the backslash case.
		/// </summary>
		protected bool ReviceNoFolderLayerName(Layer layer, ref string newName, ref string newGroupName)
		{
			if (layer == null)
			{
				return false;
			}
			newName = layer.Name;
			newGroupName = layer.GroupName;
			if (!string.IsNullOrEmpty(layer.Name))
			{
				string str = "\\";
				if (layer.Name.StartsWith(str))
				{
					string[] array = layer.Name.Split(new char[]
					{
						'\\'
					});
					if (array.Length > 2)
					{
						newGroupName = array[1];
						for (int i = 2; i < array.Length; i++)
						{
							if (i != 2)
							{
								string str2 = newName;
								newName = str2 + "/" + array[i];
							}
							else
							{
								newName = array[2];
							}
						}
					}
					else
					{
						if (array.Length > 1)
						{
							newName = array[1];
						}
					}
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns the first LayerMask entity found, creating one if none exists, so callers always
		/// get a non-null mask.
		/// </summary>
		protected LayerMask GetLayerMaskEntity()
		{
			Type typeFromHandle = typeof(LayerMask);
			LayerMask layerMask = this.database.FindEntity(typeFromHandle) as LayerMask;
			if (layerMask == null)
			{
				Type typeFromHandle2 = typeof(LayerMask);
				layerMask = (LayerMask)this.database.CreateEntity(typeFromHandle2);
			}
			return layerMask;
		}

		/// <summary>
		/// Returns null when the ID is missing or belongs to a non-Layer entity.
		/// </summary>
		protected Layer FindLayerEntity(uint layerID)
		{
			DbEntity dbEntity = this.database.FindEntity(layerID);
			return dbEntity as Layer;
		}

		/// <summary>
		/// Unlike the ID overload, the explicit cast here throws if the found entity is not a
		/// Layer.
		/// </summary>
		protected Layer FindLayerEntity(string layerName, string filename)
		{
			ValleLia.Drawing.Layer layer = this.database.Layers.FindLayer(layerName, filename);
			if (layer == null)
			{
				return null;
			}
			uint iD = layer.ID;
			DbEntity dbEntity = this.database.FindEntity(iD);
			return (Layer)dbEntity;
		}

		protected Layer FindLayerEntity(string layerName)
		{
			ValleLia.Drawing.Layer layer = this.database.Layers.FindLayer(layerName);
			if (layer == null)
			{
				return null;
			}
			uint iD = layer.ID;
			DbEntity dbEntity = this.database.FindEntity(iD);
			return (Layer)dbEntity;
		}

		/// <summary>
		/// Returns 0 when the entity is missing or externalID is 0. If the entity's own database
		/// has no such layer, the raw ID is returned after a display check. Otherwise the layer is
		/// copied as a Common layer with purpose and parts subset cleared. Its Filename becomes a
		/// fixed prefix plus the external name, and GetLayerID resolves the ID.
		/// </summary>
		protected uint GetLayerIDBasedExternalEntityLayer(uint externalID, uint id)
		{
			DbEntity dbEntity = this.database.FindEntity(externalID, id);
			if (dbEntity == null)
			{
				return 0u;
			}
			uint layerID = dbEntity.LayerID;
			if (externalID == 0u)
			{
				return 0u;
			}
			ValleLia.Drawing.Layer layer = dbEntity.Database.Layers.FindLayer(layerID);
			if (layer == null)
			{
				this.CheckLayerDisplay(layerID);
				return layerID;
			}
			ValleLia.Drawing.Layer layer2 = new ValleLia.Drawing.Layer();
			layer2.Copy(layer);
			layer2.Category = ValleLia.Drawing.Layer.LayerCategory.Common;
			layer2.PurposeID = 0u;
			layer2.PartsSubSetID = 0u;
			layer2.Filename = "(コピー)" + dbEntity.ExternalName;
			return this.GetLayerID(layer2);
		}

		/// <summary>
		/// Collects the CommonEntities on the layout and counts their group IDs. A Group is
		/// included only when at least two collected entities share it. Example: group 7 with three
		/// entities is added, group 9 with one is not.
		/// </summary>
		public bool SaveFrame(uint layoutID)
		{
			Layout layout = this.Layouts[layoutID];
			if (layout == null)
			{
				return false;
			}
			UInt32Counter uInt32Counter = new UInt32Counter();
			DbEntities dbEntities = new DbEntities();
			foreach (DbEntity dbEntity in this.Entities)
			{
				CommonEntity commonEntity = dbEntity as CommonEntity;
				if (commonEntity != null && commonEntity.LayoutID == layoutID)
				{
					dbEntities.Add(dbEntity);
					if (commonEntity.GroupID != 0u)
					{
						uInt32Counter.Increment(commonEntity.GroupID);
					}
				}
			}
			foreach (uint current in uInt32Counter.Keys)
			{
				if (uInt32Counter.GetCount(current) > 1)
				{
					Group group = this.database.FindEntity(current) as Group;
					if (group != null)
					{
						dbEntities.Add(group);
					}
				}
			}
			// Returns false if the layout is missing, the dialog cannot load a frame, or the user
			// does not confirm with OK. The dialog's layer is the one found by the fixed name
			// literal.
			UInt32Counter layerEntityCounts = this.GetEntityCountEveryLayerWithoutMarkerShape();
			SaveFrameDialog saveFrameDialog = new SaveFrameDialog();
			saveFrameDialog.Database = this.database;
			saveFrameDialog.SetEntitiesAll(dbEntities);
			saveFrameDialog.PaperName = layout.PaperName;
			saveFrameDialog.Colors = this.database.Colors;
			saveFrameDialog.Comparer = GetLayerComparer(this.database, 0);
			saveFrameDialog.LayoutID = layoutID;
			saveFrameDialog.SetLayers(this.database.Layers, layerEntityCounts);
			saveFrameDialog.Layer = this.database.Layers.FindLayer("図枠");
			if (!saveFrameDialog.LoadFrame())
			{
				return false;
			}
			if (Application.ModalDialog.Show(saveFrameDialog) != DialogResult.OK)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the entities with their layer, group, layout and document settings remapped to
		/// the given layer, layout and current document settings. Private viewports keep their
		/// references.
		/// </summary>
		public bool LoadFrame(uint layoutID, DbEntities entities, List<FrameInfo.TextInfo> textInfos, uint layerID)
		{
			ReplacedInformation replacedInformation = new ReplacedInformation();
			replacedInformation.ReplaceLayer = true;
			replacedInformation.ReplaceGroup = true;
			replacedInformation.ReplaceLayout = true;
			replacedInformation.ReplacePrivateViewport = false;
			replacedInformation.DefaultLayer = layerID;
			replacedInformation.DefaultLayout = layoutID;
			replacedInformation.ReplaceDocumentSettings = true;
			replacedInformation.DefaultDocumentSettings = this.GetDocumentSettingsEntity().ID;
			DbEntities dbEntities = this.database.CreateEntities(entities, replacedInformation);
			// Each text entry is found through the old-to-new ID map. An empty string deletes the
			// copied Text; otherwise it replaces the format string. This overload always returns
			// true.
			if (textInfos != null)
			{
				foreach (FrameInfo.TextInfo current in textInfos)
				{
					uint newID = replacedInformation.GetNewID(current.ID);
					Text text = dbEntities[newID] as Text;
					if (text != null)
					{
						if (string.IsNullOrEmpty(current.Text))
						{
							text.Delete();
						}
						else
						{
							text.StringFormat = current.Text;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Each layout's existing frame on the layer is deleted before loading. When entities is
		/// null, frames are only removed. The result comes from the last load and is true if there
		/// were no IDs. The enumerator is disposed in finally even if a load throws.
		/// </summary>
		public bool LoadFrame(UInt32Collection ids, DbEntities entities, List<FrameInfo.TextInfo> textInfos, uint layerID)
		{
			bool result = true;
			IEnumerator<uint> enumerator = ids.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					uint current = enumerator.Current;
					this.DeleteFrame(current, layerID);
					if (entities != null)
					{
						result = this.LoadFrame(current, entities, textInfos, layerID);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return result;
		}
	}
}
