/*
 * Implements the selection commands of the entity selector: inverting the selection, restoring the
 * last selection, selecting by the layers panel or the shading panel, cycling hover candidates,
 * and showing or hiding the select bar. The live selection is held in items (main database) and
 * externalItems (external references), and each entry has a selected flag on its database entity.
 * Most commands follow the same pattern. They first reset the flags of the current entries and
 * clear both lists. They then call Add for each new entity. Finally they run ResetSearch,
 * UpdateStatusBarPoint, UpdateToolTip and OnSelectChangedEntity, and then ShowBar. lastItems,
 * lastExternalItems and lastTrackerParam hold the selection that SelectLast restores.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using DEntity = ValleLia.Entities.Entity;
using Document = ValleLia.Databases.Document;
namespace ValleLia.Commands;

public partial class SelectEntity : SelectItem
{
	private void SelectReverse()
	{
		// Chooses the surface to test against: the current viewport in Model mode, otherwise the
		// current layout. Without a surface, the method returns and the selection is left as it
		// was.
		DrawingMode selectDrawingMode = GetSelectDrawingMode();
		DrawingPanel currentDrawingPanel = base.Command.CurrentDrawingPanel;
		Layout currentLayout = base.Command.CurrentLayout;
		Viewport viewport = null;
		IDrawingSurface drawingSurface = null;
		if (currentLayout != null)
		{
			if (selectDrawingMode == DrawingMode.Model)
			{
				viewport = base.Command.CurrentViewport;
				if (viewport != null)
				{
					drawingSurface = viewport;
				}
			}
			else
			{
				drawingSurface = currentLayout;
			}
		}
		if (drawingSurface == null)
		{
			GC.KeepAlive(this);
			return;
		}
		// This must run before the flags are reset below, because GetSelectAllEntities skips
		// entities that are already selected. That is what turns the result into the inverse of
		// the current selection. Only the main database is scanned, so external items are dropped
		// and not inverted.
		DbEntities selectAllEntities = GetSelectAllEntities(Database, selectDrawingMode, drawingSurface);
		foreach (SelectedEntity item in items)
		{
			DbEntity entity2 = item.Entity;
			Database.ResetSelected(entity2);
		}
		foreach (SelectedEntity externalItem in externalItems)
		{
			DbEntity entity3 = externalItem.Entity;
			Database.ResetSelected(entity3);
		}
		items.Clear();
		externalItems.Clear();
		// Every entity added by this inversion shares one select number.
		int selectNo = GetSelectNo();
		foreach (DbEntity value in selectAllEntities.Values)
		{
			// No point was picked by the mouse, so both points passed to Add are empty.
			Point point2 = Point.Empty;
			Point point3 = Point.Empty;
			Add(value, currentDrawingPanel, currentLayout, viewport, point3, point2, SelectedEntity.SelectMethod.TogetherEntity, selectNo);
		}
		ResetSearch();
		UpdateStatusBarPoint();
		UpdateToolTip();
		OnSelectChangedEntity(reset: true);
		Application.MainForm.ReActivateSubForm();
		// ShowBar is called only when a command is still attached after the notifications above.
		if (base.Command != null)
		{
			ShowBar();
		}
	}

	private void SelectLast()
	{
		foreach (SelectedEntity item in items)
		{
			DbEntity entity2 = item.Entity;
			Database.ResetSelected(entity2);
		}
		foreach (SelectedEntity externalItem in externalItems)
		{
			DbEntity entity3 = externalItem.Entity;
			Database.ResetSelected(entity3);
		}
		items.Clear();
		externalItems.Clear();
		DrawingMode selectDrawingMode = GetSelectDrawingMode();
		List<SelectedEntity> list = new List<SelectedEntity>();
		// Two passes: pass 0 restores lastItems and pass 1 restores lastExternalItems. Pass 1 runs
		// only when external selection is enabled; otherwise the break leaves lastExternalItems
		// untouched.
		for (int i = 0; i < 2; i++)
		{
			List<SelectedEntity> sourceItems;
			if (i == 0)
			{
				sourceItems = lastItems;
				foreach (SelectedEntity item2 in sourceItems)
				{
					DbEntity entity = item2.Entity;
					if (entity != null)
					{
						// The stored entity is looked up again by ExternalID and ID, and the
						// stored item is updated in place. An item whose entity is gone or is not
						// a DEntity is dropped by not reaching the list.
						DbEntity entity4 = (item2.Entity = Database.FindEntity(item2.Entity.ExternalID, entity.ID));
						if (entity4 is DEntity)
						{
							Layout layout = item2.Layout;
							if (layout != null)
							{
								uint iD = layout.ID;
								// The layout and viewport are re-resolved by ID. An item is
								// dropped if it has no layout, if its layout or viewport is gone,
								// or if it has no viewport while the mode is Model. An item
								// without a viewport is kept in other modes.
								Layout layout2 = (item2.Layout = Database.Layouts[iD]);
								if (layout2 != null)
								{
									Viewport viewport = item2.Viewport;
									if (viewport != null)
									{
										uint iD2 = viewport.ID;
										Viewport viewport2 = (item2.Viewport = Database.Viewports[iD2]);
										if (viewport2 == null)
										{
											continue;
										}
									}
									else if (selectDrawingMode == DrawingMode.Model)
									{
										continue;
									}
									DrawingPanel drawingPanel = item2.DrawingPanel;
									// A surviving item also needs a live or absent drawing panel,
									// a matching drawing mode, and the command's approval. Only
									// then is it marked selected.
									if ((drawingPanel == null || !drawingPanel.IsDisposed) && ((DbEntity)entity4).IsSelectDrawingMode(selectDrawingMode) && base.Command.OnSelectingEntity((DEntity)entity4))
									{
										DbEntity entity5 = item2.Entity;
										Database.SetSelected(entity5);
										list.Add(item2);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				if (!EnabledSelectExternal)
				{
					break;
				}
				sourceItems = lastExternalItems;
				foreach (SelectedEntity item3 in sourceItems)
				{
					DbEntity entity = item3.Entity;
					if (entity != null)
					{
						DbEntity entity6 = (item3.Entity = Database.FindEntity(item3.Entity.ExternalID, entity.ID));
						if (entity6 is DEntity)
						{
							Layout layout = item3.Layout;
							if (layout != null)
							{
								uint iD3 = layout.ID;
								Layout layout3 = (item3.Layout = Database.Layouts[iD3]);
								if (layout3 != null)
								{
									Viewport viewport = item3.Viewport;
									if (viewport != null)
									{
										uint iD4 = viewport.ID;
										Viewport viewport3 = (item3.Viewport = Database.Viewports[iD4]);
										if (viewport3 == null)
										{
											continue;
										}
									}
									else if (selectDrawingMode == DrawingMode.Model)
									{
										continue;
									}
									DrawingPanel drawingPanel2 = item3.DrawingPanel;
									if ((drawingPanel2 == null || !drawingPanel2.IsDisposed) && ((DbEntity)entity6).IsSelectDrawingMode(selectDrawingMode) && base.Command.OnSelectingEntity((DEntity)entity6))
									{
										DbEntity entity7 = item3.Entity;
										Database.SetSelected(entity7);
										list.Add(item3);
									}
								}
							}
						}
					}
				}
			}
			// The source list is rebuilt from the survivors only after the foreach over it has
			// ended, since changing a List during enumeration throws. The list is then emptied for
			// the next pass.
			sourceItems.Clear();
			if (list.Count > 0)
			{
				sourceItems.AddRange(list);
			}
			list.Clear();
		}
		// The last tracker target is re-resolved the same way. If its layout or viewport has
		// vanished, or its panel is disposed, the entity is set to null. A null layout or viewport
		// is not a reason to drop it.
		DbEntity entity8 = lastTrackerParam.Entity;
		if (entity8 != null)
		{
			lastTrackerParam.Entity = Database.FindEntity(lastTrackerParam.Entity.ExternalID, entity8.ID);
			if (lastTrackerParam.Entity != null)
			{
				Layout layout4 = lastTrackerParam.Layout;
				if (layout4 != null)
				{
					uint iD5 = layout4.ID;
					lastTrackerParam.Layout = Database.Layouts[iD5];
					if (lastTrackerParam.Layout == null)
					{
						lastTrackerParam.Entity = null;
					}
				}
			}
			if (lastTrackerParam.Entity != null)
			{
				Viewport viewport4 = lastTrackerParam.Viewport;
				if (viewport4 != null)
				{
					uint iD6 = viewport4.ID;
					lastTrackerParam.Viewport = Database.Viewports[iD6];
					if (lastTrackerParam.Viewport == null)
					{
						lastTrackerParam.Entity = null;
					}
				}
			}
			if (lastTrackerParam.Entity != null)
			{
				DrawingPanel drawingPanel3 = lastTrackerParam.DrawingPanel;
				if (drawingPanel3 != null && drawingPanel3.IsDisposed)
				{
					lastTrackerParam.Entity = null;
				}
			}
		}
		// items and lastItems now hold the same SelectedEntity objects.
		items.AddRange(lastItems);
		if (EnabledSelectExternal)
		{
			externalItems.AddRange(lastExternalItems);
		}
		ResetSearch();
		UpdateStatusBarPoint();
		UpdateToolTip();
		// If the tracker target survived, the notification is raised without reset and the tracker
		// is put back on the target. Otherwise the notification resets.
		if (lastTrackerParam.Entity != null)
		{
			OnSelectChangedEntity(reset: false);
			TrackerParam result = lastTrackerParam;
			SetTrackerParam(result.Entity, result.Layout, result.Viewport, result.DrawingPanel, result.SelectPoint);
		}
		else
		{
			OnSelectChangedEntity(reset: true);
		}
		Application.MainForm.ReActivateSubForm();
		if (base.Command != null)
		{
			ShowBar();
		}
	}

	/// <summary>
	/// The stored selection is fully reset first, so an early return below still leaves nothing
	/// selected.
	/// </summary>
	private void SelectFromLayersPanel()
	{
		foreach (SelectedEntity item in items)
		{
			DbEntity entity2 = item.Entity;
			Database.ResetSelected(entity2);
		}
		foreach (SelectedEntity externalItem in externalItems)
		{
			DbEntity entity3 = externalItem.Entity;
			Database.ResetSelected(entity3);
		}
		items.Clear();
		externalItems.Clear();
		// The database drawing mode and the current panel, layout and viewport are used here, not
		// the ones from the command.
		DrawingMode drawingMode = Database.DrawingMode;
		DrawingPanel currentDrawingPanel = Database.CurrentDrawingPanel;
		Layout currentLayout = Database.CurrentLayout;
		Viewport currentViewport = null;
		if (currentLayout == null)
		{
			GC.KeepAlive(this);
			return;
		}
		if (drawingMode == DrawingMode.Model)
		{
			currentViewport = Database.CurrentViewport;
			if (currentViewport == null)
			{
				GC.KeepAlive(this);
				return;
			}
		}
		bool result = false;
		int selectNo = GetSelectNo();
		// The selected layer IDs are grouped by external ID, and key 0 stands for the main
		// database.
		UInt32CollectionDictionary selectedLayerIDs = ((Document)Database.Document).LayersPanel.GetSelectedLayerIDs();
		foreach (uint key in selectedLayerIDs.Keys)
		{
			// Keys for external references are processed only when external selection is enabled
			// and the mode is Model. Key 0 is always processed.
			if (key != 0 && (!EnabledSelectExternal || drawingMode != DrawingMode.Model))
			{
				continue;
			}
			UInt32Collection uInt32Collection = selectedLayerIDs[key];
			if (key == 0)
			{
				foreach (DbEntity entity2 in Database.Entities)
				{
					// Each entity to add must be a DEntity on a selected layer, must match the
					// drawing mode, and must be approved by the command.
					if (!(entity2 is DEntity entity3) || !uInt32Collection.Contains(entity3.LayerID) || !((DbEntity)entity3).IsSelectDrawingMode(drawingMode) || !base.Command.OnSelectingEntity(entity3))
					{
						continue;
					}
					Point point2 = Point.Empty;
					Point point4 = Point.Empty;
					Add(entity3, currentDrawingPanel, currentLayout, currentViewport, point4, point2, SelectedEntity.SelectMethod.TogetherEntity, selectNo);
					result = true;
				}
				continue;
			}
			// If no external reference database is found for the key, that key is skipped.
			ExternalReferenceDatabases.Item item2 = Database.ExternalReferenceDatabases.Find(key);
			if (item2 == null)
			{
				continue;
			}
			foreach (DbEntity entity4 in item2.Database.Entities)
			{
				if (!(entity4 is DEntity entity5) || !uInt32Collection.Contains(entity5.LayerID) || !((DbEntity)entity5).IsSelectDrawingMode(drawingMode) || !base.Command.OnSelectingEntity(entity5))
				{
					continue;
				}
				Point point5 = Point.Empty;
				Point point7 = Point.Empty;
				Add(entity5, currentDrawingPanel, currentLayout, currentViewport, point7, point5, SelectedEntity.SelectMethod.TogetherEntity, selectNo);
				result = true;
			}
		}
		// The refresh calls run only when at least one entity was added.
		if (result)
		{
			ResetSearch();
			UpdateStatusBarPoint();
			UpdateToolTip();
			OnSelectChangedEntity(reset: false);
			if (base.Command != null)
			{
				ShowBar();
			}
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// value is "externalID,ID" and may be followed by x,y,z. For example, "3,17,1.5,2,0" targets
	/// entity 17 of external ID 3 at the point (1.5, 2, 0). Only Model mode is handled.
	/// </summary>
	private void SelectFromShadingPanel(string value)
	{
		if (GetSelectDrawingMode() != DrawingMode.Model)
		{
			return;
		}
		bool cancelMode = IsCancelMode();
		// When not in cancel or append mode, the click replaces the selection. ClearItem runs
		// first, and the method stops if the command is gone afterwards.
		if (!cancelMode && !IsAppendMode())
		{
			ClearItem();
			if (base.Command == null)
			{
				return;
			}
		}
		DrawingPanel currentDrawingPanel = base.Command.CurrentDrawingPanel;
		Layout currentLayout = base.Command.CurrentLayout;
		Viewport currentViewport = base.Command.CurrentViewport;
		if (currentViewport == null)
		{
			GC.KeepAlive(this);
			return;
		}
		// Fewer than two fields give no entity to look up, so the method returns.
		string[] array = value.Split(',');
		if (array.Length < 2)
		{
			GC.KeepAlive(this);
			return;
		}
		uint externalID = StringConvert.ToUInt32(array[0]);
		uint iD = StringConvert.ToUInt32(array[1]);
		DbEntity entity = Database.FindEntity(externalID, iD);
		if (entity == null)
		{
			GC.KeepAlive(this);
			return;
		}
		// Here the entity is already selected in select mode, or unselected in cancel mode, so
		// nothing is added or removed. An already selected entity becomes the tracker target
		// instead. Its point comes from value when given, otherwise from the stored SelectPoint,
		// and the tracker is cleared if no stored entry is found.
		if (entity.Selected != cancelMode)
		{
			if (entity.Selected)
			{
				SelectedEntity selectedEntity = Find(externalID, iD);
				if (selectedEntity != null)
				{
					Point selectPoint = default(Point);
					if (array.Length >= 5)
					{
						Point point2 = new Point(StringConvert.ToDouble(array[2]), StringConvert.ToDouble(array[3]), StringConvert.ToDouble(array[4]));
						selectPoint = point2;
					}
					else
					{
						selectPoint = selectedEntity.SelectPoint;
					}
					SetTrackerParam(selectedEntity.Entity, selectedEntity.Layout, selectedEntity.Viewport, selectedEntity.DrawingPanel, selectPoint);
				}
				else
				{
					Point empty = Point.Empty;
					SetTrackerParam(null, null, null, null, empty);
				}
			}
			GC.KeepAlive(this);
			return;
		}
		// A module child stands for its module, so selection and cancellation act on the module's
		// base entity when one exists.
		if (IsModuleChild(entity))
		{
			DbEntity moduleBaseEntity = entity.GetModuleBaseEntity();
			if (moduleBaseEntity != null)
			{
				entity = moduleBaseEntity;
			}
		}
		if (!cancelMode)
		{
			ExpandSelectInfos expandSelectInfos = this.expandSelectInfos;
			// In select mode, an active expand filter can reject the entity.
			if (expandSelectInfos != null && !entity.IsExpandSelect(expandSelectInfos))
			{
				GC.KeepAlive(this);
				return;
			}
			if (base.Command.OnSelectingEntity(entity))
			{
				int selectNo = GetSelectNo();
				Point point3 = default(Point);
				// Without coordinates in value, the entity's base point is used as the select
				// point.
				if (array.Length >= 5)
				{
					Point point4 = new Point(StringConvert.ToDouble(array[2]), StringConvert.ToDouble(array[3]), StringConvert.ToDouble(array[4]));
					point3 = point4;
				}
				else
				{
					point3 = entity.GetBasePoint();
				}
				// The together entities are added before the entity itself, all with one select
				// number, and each must pass IsSelect for Model mode.
				foreach (DbEntity item in GetSelectTogetherEntities(entity, useSelected: false, reverse: true))
				{
					if (IsSelect(item, DrawingMode.Model))
					{
						Add(item, currentDrawingPanel, currentLayout, currentViewport, point3, point3, SelectedEntity.SelectMethod.EqualExternalID, selectNo);
					}
				}
				Add(entity, currentDrawingPanel, currentLayout, currentViewport, point3, point3, SelectedEntity.SelectMethod.EqualExternalID, selectNo);
			}
		}
		else if (ContainsEntity(entity.ExternalID, entity.ID))
		{
			// The IDs of the together entities that may be cancelled, plus the entity's own ID,
			// are collected. The command may extend this list before the IDs are removed under the
			// entity's own ExternalID.
			UInt32Collection uInt32Collection = new UInt32Collection();
			foreach (DbEntity item2 in GetSelectTogetherEntities(entity, cancelMode, reverse: true))
			{
				if (IsCancelSelect(item2))
				{
					uInt32Collection.Add(item2.ID);
				}
			}
			uInt32Collection.Add(entity.ID);
			base.Command.IncludeSynonymousEntity(entity.ExternalID, uInt32Collection);
			Remove(entity.ExternalID, uInt32Collection);
		}
		OnSelectChangedEntity(reset: true);
	}

	/// <summary>
	/// Syncs the selection to the document's SelectEntityKeys. An empty or missing key set clears
	/// the whole selection.
	/// </summary>
	private void SelectEntitiesFromShadingPanel(string value)
	{
		if (GetSelectDrawingMode() != DrawingMode.Model || base.Command == null)
		{
			return;
		}
		EntityKeys selectEntityKeys = ((Document)Database.Document).SelectEntityKeys;
		if (selectEntityKeys == null || selectEntityKeys.Count == 0)
		{
			ClearItem();
			return;
		}
		DrawingPanel currentDrawingPanel = base.Command.CurrentDrawingPanel;
		Layout currentLayout = base.Command.CurrentLayout;
		Viewport currentViewport = base.Command.CurrentViewport;
		if (currentViewport == null)
		{
			GC.KeepAlive(this);
			return;
		}
		EntityKeyDictionary<DbEntity> entityKeyDictionary = new EntityKeyDictionary<DbEntity>();
		// The wanted set: each key's entity, mapped to its module base if it is a module child. It
		// is kept only if it is already selected or passes IsSelect for Model mode.
		foreach (EntityKey selectEntityKey in selectEntityKeys)
		{
			DbEntity entity2 = Database.FindEntity(selectEntityKey);
			if (entity2 != null)
			{
				if (IsModuleChild(entity2))
				{
					DbEntity moduleBaseEntity = entity2.GetModuleBaseEntity();
					if (moduleBaseEntity != null)
					{
						entity2 = moduleBaseEntity;
					}
				}
				if (entity2.Selected || IsSelect(entity2, DrawingMode.Model))
				{
					EntityKey entityKey = entity2.EntityKey;
					entityKeyDictionary.Add(entityKey, entity2);
				}
			}
		}
		EntityKeySet totalEntityKeySet = GetTotalEntityKeySet();
		bool trackerEntityRemoved = false;
		bool changed = false;
		// Entries in the current selection but not in the wanted set are removed, grouped by
		// external ID. For example, with a current selection {A, B} and a wanted set {B, C}, A is
		// removed here and C is added below.
		EntityKeySet entityKeySet = new EntityKeySet(totalEntityKeySet);
		entityKeySet.ExceptWith(entityKeyDictionary.Keys);
		UInt32CollectionDictionary classifyByExternalID = entityKeySet.GetClassifyByExternalID();
		foreach (uint key in classifyByExternalID.Keys)
		{
			changed = true;
			Remove(key, classifyByExternalID[key]);
		}
		DbEntity entity4 = trackerParam.Entity;
		if (entity4 != null)
		{
			EntityKey entityKey2 = entity4.EntityKey;
			// trackerEntityRemoved means the current tracker entity was removed. The tracker is cleared later
			// unless value names a new target.
			if (entityKeySet.Contains(entityKey2))
			{
				trackerEntityRemoved = true;
			}
		}
		// Wanted entries not yet selected are added at their base point. Unlike the other
		// commands, each one gets its own select number.
		EntityKeySet entityKeySet2 = new EntityKeySet(entityKeyDictionary.Keys);
		entityKeySet2.ExceptWith(totalEntityKeySet);
		foreach (EntityKey item in entityKeySet2)
		{
			changed = true;
			DbEntity entity5 = entityKeyDictionary[item];
			Point basePoint = entity5.GetBasePoint();
			int selectNo = GetSelectNo();
			Add(entity5, currentDrawingPanel, currentLayout, currentViewport, basePoint, basePoint, SelectedEntity.SelectMethod.EqualExternalID, selectNo);
		}
		bool trackerSet = false;
		// value may name a new tracker target. It is used only if, after the sync above, it is
		// selected and differs from the current tracker entity.
		string[] array = value.Split(',');
		if (array.Length >= 2)
		{
			uint externalID = StringConvert.ToUInt32(array[0]);
			uint iD = StringConvert.ToUInt32(array[1]);
			DbEntity entity6 = Database.FindEntity(externalID, iD);
			if (entity6 != null)
			{
				if (IsModuleChild(entity6))
				{
					DbEntity moduleBaseEntity2 = entity6.GetModuleBaseEntity();
					if (moduleBaseEntity2 != null)
					{
						entity6 = moduleBaseEntity2;
					}
				}
				if (entity6.Selected && (trackerParam.Entity == null || trackerParam.Entity.EntityKey != entity6.EntityKey))
				{
					Point selectPoint = entity6.GetBasePoint();
					SetTrackerParam(entity6, currentLayout, currentViewport, currentDrawingPanel, selectPoint);
					trackerSet = true;
				}
			}
		}
		if (!trackerSet && trackerEntityRemoved)
		{
			Point empty = Point.Empty;
			SetTrackerParam(null, null, null, null, empty);
		}
		// The change notification is raised only when something was removed or added.
		if (changed)
		{
			OnSelectChangedEntity(reset: false);
		}
	}

	/// <summary>
	/// Collects the entities to select when the selection is inverted. Each entity must be
	/// unselected and searchable, must be selectable on the surface, and must pass the expand
	/// filter and the command. Its other module members, and its group members when group selection
	/// is on, are added before it if they pass IsSelect.
	/// </summary>
	private DbEntities GetSelectAllEntities(Database database, DrawingMode drawingMode, IDrawingSurface drawingSurface)
	{
		DbEntities result = new DbEntities();
		DbEntitiesDictionary moduleDictionary = database.GetModuleDictionary();
		DbEntitiesDictionary dbEntitiesDictionary = null;
		if (IsSelectGroup())
		{
			dbEntitiesDictionary = database.GetGroupDictionary();
		}
		foreach (DbEntity entity in database.Entities)
		{
			// result.Contains stops an entity that was already added as a module or group member
			// from being added again.
			if (result.Contains(entity.ID) || entity.Selected || !entity.IsStatusSearch || entity.NotSearch || !entity.CanSelectAll(drawingSurface))
			{
				continue;
			}
			ExpandSelectInfos expandSelectInfos = this.expandSelectInfos;
			if ((expandSelectInfos != null && !entity.IsExpandSelect(expandSelectInfos)) || !base.Command.OnSelectingEntity(entity))
			{
				continue;
			}
			if (IsModule(entity))
			{
				DbEntities dbEntities = moduleDictionary[entity.ModuleID];
				if (dbEntities != null)
				{
					foreach (DbEntity value in dbEntities.Values)
					{
						if (entity.ID != value.ID && !result.Contains(value.ID) && value.IsStatusSearch && !value.NotSearch && IsSelect(value, drawingMode))
						{
							result.Add(value);
						}
					}
				}
			}
			if (dbEntitiesDictionary != null)
			{
				uint groupID = entity.GetGroupID();
				// A group ID of 0 means the entity has no group to expand.
				if (groupID != 0)
				{
					DbEntities dbEntities2 = dbEntitiesDictionary[groupID];
					if (dbEntities2 != null)
					{
						foreach (DbEntity value2 in dbEntities2.Values)
						{
							if (entity.ID != value2.ID && !result.Contains(value2.ID) && value2.IsStatusSearch && !value2.NotSearch && IsSelect(value2, drawingMode))
							{
								result.Add(value2);
							}
						}
					}
				}
			}
			result.Add(entity);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// While dragging, all entities are searched. Otherwise the single-entity search is redone only
	/// when there are no candidates or the current ones are no longer valid. The check differs
	/// depending on whether a candidate list exists.
	/// </summary>
	private void ChangedActiveMousePoint(bool drag)
	{
		if (drag)
		{
			SearchEntities();
		}
		else
		{
			if (searchEntityIDs.Count > 0)
			{
				if (searchEntityIDsList == null)
				{
					if (!IsEnableSearchEntity())
					{
						SearchEntity();
					}
				}
				else if (!IsEnableSearchEntityList())
				{
					SearchEntity();
				}
			}
			else
			{
				SearchEntity();
			}
			if (activeDrawingPanel != null)
			{
				// ShowSearchEntityMode 2 with a positive time sets the hover delay to that time.
				// Mode 2 with zero or less, and any mode other than 1 or 2, show the candidate at
				// once with no delay. Mode 1 sets no delay and does not set showSearchEntity.
				if (Application.SelectEntitySettings.ShowSearchEntityMode == 2)
				{
					if (Application.SelectEntitySettings.ShowSearchEntityTime > 0)
					{
						activeDrawingPanel.MouseHoverTime = Application.SelectEntitySettings.ShowSearchEntityTime;
					}
					else
					{
						showSearchEntity = true;
						activeDrawingPanel.MouseHoverTime = 0;
					}
				}
				else if (Application.SelectEntitySettings.ShowSearchEntityMode == 1)
				{
					activeDrawingPanel.MouseHoverTime = 0;
				}
				else
				{
					showSearchEntity = true;
					activeDrawingPanel.MouseHoverTime = 0;
				}
			}
		}
		activeDrawingPanel?.SetRedrawRubber();
		UpdateStatusBarPoint();
		UpdateToolTip();
	}

	/// <summary>
	/// Steps to the next hover candidate and redraws. If there are no candidates, nothing changes.
	/// </summary>
	private void NextTempItem()
	{
		if (searchEntityIDs.Count > 0)
		{
			NextSearchEntity();
			activeDrawingPanel?.SetRedrawRubber();
			UpdateStatusBarPoint();
			UpdateToolTip();
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Steps to the previous hover candidate, the mirror of NextTempItem.
	/// </summary>
	private void PrevTempItem()
	{
		if (searchEntityIDs.Count > 0)
		{
			PrevSearchEntity();
			activeDrawingPanel?.SetRedrawRubber();
			UpdateStatusBarPoint();
			UpdateToolTip();
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Undoes a selection step only when something is selected. The bar is hidden once the step
	/// leaves nothing selected.
	/// </summary>
	private void BackItem()
	{
		int count = externalItems.Count;
		if (items.Count + count > 0)
		{
			Back();
			count = externalItems.Count;
			if (items.Count + count <= 0)
			{
				HideBar();
			}
			OnSelectChangedEntity(reset: true);
		}
	}

	/// <summary>
	/// Clears the selection and hides the bar, but only when something is selected, so an empty
	/// selection raises no notification.
	/// </summary>
	private void ClearItem()
	{
		int count = externalItems.Count;
		if (items.Count + count > 0)
		{
			Clear();
			HideBar();
			OnSelectChangedEntity(reset: true);
		}
	}

	private void ShowBar()
	{
		int count = externalItems.Count;
		// The bar needs at least one selected entry, the mini bar enabled on this instance, and
		// the application setting turned on.
		if (items.Count + count > 0 && EnabledMiniBar && Application.SelectEntitySettings.ShowSelectBar)
		{
			Application.MainForm.SelectBar.Show(GetSelectBarType());
		}
		GC.KeepAlive(this);
	}

	private void HideBar()
	{
		// Hiding does not check the selection count, only the two enabling flags.
		if (EnabledMiniBar && Application.SelectEntitySettings.ShowSelectBar)
		{
			Application.MainForm.SelectBar.Hide();
		}
		GC.KeepAlive(this);
	}

	private void ChangeIntersectsMode()
	{
		// The toggle works only during a drag. It writes to the application-wide setting, so the
		// new mode stays after this drag ends.
		if (dragBegin)
		{
			bool intersectsMode = Application.SelectEntitySettings.IntersectsMode;
			Application.SelectEntitySettings.IntersectsMode = ((intersectsMode == true) ? false : true);
			UpdateToolTip();
			activeDrawingPanel?.SetRedrawRubber();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The entities that go with the given one (its module, its group, and those the command
	/// adds), for selecting (useSelected false) or for cancelling selected ones (true); reverse
	/// hands them back last first.
	/// </summary>
	private List<DbEntity> GetSelectTogetherEntities(DbEntity entity, bool useSelected, bool reverse)
	{
		// The overload's result is copied into a new list, so Reverse reorders the copy and not
		// the collection the overload returned.
		List<DbEntity> list = new List<DbEntity>(GetSelectTogetherEntities(entity, useSelected, true, null, null));
		if (reverse)
		{
			list.Reverse();
		}
		return list;
	}
}
