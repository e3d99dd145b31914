/*
 * Exposes the database's state and settings as properties and routes draw-entity invalidation and
 * redraw requests. A database whose externalID is nonzero is an external reference, and it reads
 * most settings through parentDatabase. Several settings objects are built lazily from
 * DrawingSettings the first time they are read. The SetUpdate methods set flags on layouts and
 * viewports, clear or trim their cached draw entities and then ask the Document to redraw.
 * RefreshUpdateDrawEntity later reads those flags for one layout and rebuilds what they mark. Two
 * sets of dummy select and dummy edit ids, created on first add, mark entities and trigger
 * selection redraws.
 */
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Databases
{
	public partial class Database
	{
		// プロパティ
		public bool Dirty
		{
			// The document counts as dirty if dirtyFlag is set or if the undo head has moved away
			// from undoNotDirtyPosition. Undoing back to that recorded position therefore makes it
			// clean again without clearing a flag.
			get
			{
				if (dirtyFlag)
				{
					return true;
				}
				else
				{
					if (undoNotDirtyPosition != undo.Head)
					{
						GC.KeepAlive(this);
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		public bool MarkerDirty
		{
			get
			{
				return markerDirtyFlag;
			}
		}

		public int DrawEntityCount
		{
			get
			{
				// Sums three levels: each layout's own draw entities, each viewport's draw
				// entities, and each viewport's external draw entities. A null collection at any
				// level adds zero. Example: a layout with 5 entities, one viewport with 3 and one
				// external set of 2 gives 10.
				int count = 0;

				Layouts layouts = this.layouts;
				if (layouts != null)
				{
					foreach (Layout layout in layouts.Values)
					{
						if (layout != null)
						{
							if (layout.DrawEntities != null)
							{
								count += layout.DrawEntities.Count;
							}

							foreach (Viewport viewport in layout.ViewportList.List)
							{
								if (viewport != null)
								{
									if (viewport.DrawEntities != null)
									{
										count += viewport.DrawEntities.Count;
									}

									if (viewport.ExternalDrawEntitiesList != null)
									{
										foreach (ExternalDrawEntities externalDrawEntities in viewport.ExternalDrawEntitiesList)
										{
											if (externalDrawEntities != null)
											{
												DrawEntities drawEntities = externalDrawEntities.DrawEntities;
												if (drawEntities != null)
												{
													count += drawEntities.Count;
												}
											}
										}
									}
								}
							}
						}
					}
				}

				GC.KeepAlive(this);
				return count;
			}
		}

		public bool OpenImportError
		{
			get
			{
				return openImportError;
			}

			set
			{
				openImportError = value;
			}
		}

		public ExternalReferenceSetting.Item ExternalReferenceSettingItem
		{
			// Only a database that has a parentDatabase looks itself up, by externalID, in the
			// parent's externalReferenceSetting. A database without a parent gets null.
			get
			{
				Database db = parentDatabase;
				if (db == null)
				{
					return null;
				}
				else
				{
					ExternalReferenceSetting.Item result = db.externalReferenceSetting.Find(externalID);
					GC.KeepAlive(this);
					return result;
				}
			}
		}

		public Point ExternalReferenceBasePoint
		{
			get
			{
				// Falls back to Point.Empty when no setting item is found, so callers get no
				// offset instead of a null.
				ExternalReferenceSetting.Item item = ExternalReferenceSettingItem;
				if (item == null)
				{
					Point result = Point.Empty;
					GC.KeepAlive(this);
					return result;
				}
				else
				{
					GC.KeepAlive(this);
					return item.BasePoint;
				}
			}
		}

		public string ExternalReferenceName
		{
			get
			{
				// An empty string stands for "no external reference item".
				ExternalReferenceSetting.Item item = ExternalReferenceSettingItem;
				if (item == null)
				{
					return string.Empty;
				}
				else
				{
					return item.Name;
				}
			}
		}

		public SimulationDocument get_SimulationDocument(SimulationClassification classification)
		{
			// The Calculations container is created on the first request. StaticPressure and
			// SmokeExhaust map to their own documents, and any other classification value returns
			// the LiftingHeight document.
			if (calculations == null)
			{
				calculations = new Calculations();
			}

			if (classification == SimulationClassification.StaticPressure)
			{
				SimulationDocumentStaticPressure result = calculations.StaticPressure;
				GC.KeepAlive(this);
				return result;
			}

			if (classification == SimulationClassification.SmokeExhaust)
			{
				SimulationDocumentSmokeExhaust result = calculations.SmokeExhaust;
				GC.KeepAlive(this);
				return result;
			}

			SimulationDocumentLiftingHeight result2 = calculations.LiftingHeight;
			GC.KeepAlive(this);
			return result2;
		}

		public bool AutoEnvelope
		{
			get
			{
				// Stored in the generic settings under the key "AutoEnvelope", with false as the
				// default when it is absent.
				bool result = settings.GetBoolean("AutoEnvelope", false);
				GC.KeepAlive(this);
				return result;
			}

			set
			{
				// The database is marked dirty only when the value actually changes, so writing
				// the current value leaves the dirty state as it is.
				if (AutoEnvelope != value)
				{
					settings.set_Boolean("AutoEnvelope", value);
					SetDirty(true, false, false, false, false);
				}
			}
		}

		public uint get_LayoutIDofTabGroup(string groupName)
		{
			// The key is the prefix plus the group name. For example, group "A" is stored under
			// "TabGroup.LayoutID.A", so each tab group keeps its own layout ID.
			uint result = settings.get_UInt32("TabGroup.LayoutID." + groupName);
			GC.KeepAlive(this);
			return result;
		}

		public void set_LayoutIDofTabGroup(string groupName, uint id)
		{
			settings.set_UInt32("TabGroup.LayoutID." + groupName, id);
			GC.KeepAlive(this);
		}

		public bool CheckMode
		{
			get
			{
				// A root database (externalID 0) reports its own check mode only in Model drawing
				// mode and reports false otherwise. An external reference ignores its own drawing
				// mode and defers to the parent's setting.
				if (externalID == 0u)
				{
					if (DrawingMode == DrawingMode.Model)
					{
						return checkModeSetting.CheckMode;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return parentDatabase.checkModeSetting.CheckMode;
				}
			}

			set
			{
				// An external reference writes through the parent's CheckMode property, so the
				// change lands in the parent's checkModeSetting.
				if (externalID == 0u)
				{
					checkModeSetting.CheckMode = value;
				}
				else
				{
					parentDatabase.CheckMode = value;
				}
				GC.KeepAlive(this);
			}
		}

		public CheckModeSetting CheckModeSetting
		{
			get
			{
				// Outside Model mode a fresh CheckModeSetting is returned and not stored, so
				// changes made to it are not kept. For an external reference this goes through the
				// parent's property, so the parent's drawing mode decides the result.
				if (externalID == 0u)
				{
					if (DrawingMode == DrawingMode.Model)
					{
						return checkModeSetting;
					}
					else
					{
						return new CheckModeSetting();
					}
				}
				else
				{
					CheckModeSetting result = parentDatabase.CheckModeSetting;
					GC.KeepAlive(this);
					return result;
				}
			}
		}

		public CheckModeSetting CheckModeSettingOrg
		{
			get
			{
				// Unlike CheckModeSetting, this skips the drawing-mode check and always returns
				// the stored object of the root or of the parent.
				if (externalID == 0u)
				{
					return checkModeSetting;
				}
				else
				{
					return parentDatabase.checkModeSetting;
				}
			}
		}

		public PartsOutlineSettings PartsOutlineSettings
		{
			get
			{
				// External references share the parent's outline settings object instead of
				// keeping their own.
				if (externalID == 0u)
				{
					return partsOutlineSettings;
				}
				else
				{
					return parentDatabase.partsOutlineSettings;
				}
			}
		}

		public PipeCenterLine PipeCenterLine
		{
			get
			{
				// Built and loaded from DrawingSettings on first access only. Later changes to
				// DrawingSettings are not reloaded by this getter.
				if (pipeCenterLine == null)
				{
					pipeCenterLine = new PipeCenterLine();
					pipeCenterLine.Load(DrawingSettings);
				}

				GC.KeepAlive(this);
				return pipeCenterLine;
			}
		}

		public PlanHeightSettings PlanHeightSettings
		{
			get
			{
				// Same lazy pattern as PipeCenterLine: loaded from DrawingSettings once, on first
				// read.
				if (planHeightSettings == null)
				{
					planHeightSettings = new PlanHeightSettings();
					planHeightSettings.Load(DrawingSettings);
				}

				GC.KeepAlive(this);
				return planHeightSettings;
			}
		}

		public SleeveCenterLineSettings SleeveCenterLineSettings
		{
			get
			{
				// Same lazy pattern: loaded from DrawingSettings once, on first read.
				if (sleeveCenterLineSettings == null)
				{
					sleeveCenterLineSettings = new SleeveCenterLineSettings();
					sleeveCenterLineSettings.Load(DrawingSettings);
				}

				GC.KeepAlive(this);
				return sleeveCenterLineSettings;
			}
		}

		public SmokeExhaustAreaSetting SmokeExhaustAreaSetting
		{
			get
			{
				// Created on demand, but unlike the settings above it is not loaded from
				// DrawingSettings.
				if (smokeExhaustAreaSetting == null)
				{
					smokeExhaustAreaSetting = new SmokeExhaustAreaSetting();
				}

				return smokeExhaustAreaSetting;
			}
		}

		public bool EditingModule
		{
			get
			{
				return editingModule;
			}
		}

		public List<CannotReferenceFileInfo> CannotReferenceFileInfos
		{
			get
			{
				return cannotReferenceFileInfos;
			}
		}

		public RecentUserInfos RecentUserInfos
		{
			get
			{
				return recentUserInfos;
			}
		}

		public string DocumentGUID
		{
			get
			{
				return documentGUID;
			}
		}

		public string DocumentRevisionGUID
		{
			get
			{
				return documentRevisionGUID;
			}
		}

		public string GetPropertyText(PropertyInfo info, string formatName, string value)
		{
			// A root database asks its own document with external ID 0. An external reference asks
			// the parent's document and passes its own externalID, so one document resolves text
			// for both. The result is "" when no document is reachable.
			string text = "";
			uint lookupExternalID = externalID;
			if (lookupExternalID == 0)
			{
				Document document = this.document;
				if (document != null)
				{
					text = document.GetPropertyText(0, info, formatName, value);
				}
			}
			else
			{
				Database database = parentDatabase;
				if (database != null)
				{
					Document document = database.document;
					if (document != null)
					{
						text = document.GetPropertyText(lookupExternalID, info, formatName, value);
					}
				}
			}

			GC.KeepAlive(this);
			return text;
		}

		public string NewLayoutName()
		{
			// Tries "レイアウト1", "レイアウト2", ... until no layout has that name. If the numbers 1 and 2
			// are taken, the result ends in 3. The local function captures text, so each check
			// tests the current candidate.
			int layoutNumber = 0;
			string text;
			do
			{
				layoutNumber++;
				text = ("レイアウト" + layoutNumber);
			}
			while (!checkName0());
			GC.KeepAlive(this);
			return text;
			bool checkName0()
			{
				foreach (Layout layout in layouts.Values)
				{
					if (layout.Name == text)
					{
						return false;
					}
				}

				return true;
			}
		}

		public string CopyLayoutName(string layoutName)
		{
			// If the name ends in "(digits)", that suffix is stripped and counting continues from
			// its number. "Plan(3)" therefore tries "Plan(4)" first, while "Plan" gives "Plan(2)".
			int suffixNumber = 1;
			if (layoutName.EndsWith(")"))
			{
				int openIndex = layoutName.LastIndexOf("(");
				// A "(" at index 0 is not treated as a suffix, so "(3)" becomes "(3)(2)". The
				// substring length Length-2-openIndex covers only the characters between the
				// brackets. For "Plan()" that length is 0, so the name is kept whole and becomes
				// "Plan()(2)".
				if (openIndex > 0 && openIndex < layoutName.Length - 1)
				{
					string numberText = layoutName.Substring(openIndex + 1, layoutName.Length - 2 - openIndex);
					if (!string.IsNullOrEmpty(numberText))
					{
						bool allDigits = true;
						for (int i = 0; i < numberText.Length; i++)
						{
							allDigits = char.IsDigit(numberText, i);
							if (!allDigits)
							{
								break;
							}
						}

						if (allDigits)
						{
							suffixNumber = StringConvert.ToInt32(numberText);
							layoutName = layoutName.Substring(0, openIndex);
						}
					}
				}
			}

			string result;
			do
			{
				suffixNumber++;
				string str = ")";
				result = layoutName + "(" + suffixNumber + str;
			}
			while (layouts.Contains(result));
			GC.KeepAlive(this);
			return result;
		}

		public void EntityToFront(DbEntities entities)
		{
			// Moves the entities to the tail of the entity list and then invalidates every
			// layout's draw entities, since the stored order has changed.
			this.entities.ToTail(entities);
			SetUpdateDrawEntity();
		}

		public void EntityToBack(DbEntities entities)
		{
			// Mirror of EntityToFront: moves the entities to the head of the list and invalidates
			// every layout.
			this.entities.ToHead(entities);
			SetUpdateDrawEntity();
		}

		public void EntityToFrontModelEntity(DbEntity entity)
		{
			// Moves a single entity. Instead of a full rebuild, only that id is dropped from the
			// model's cached draw entities (key 0 means the model itself, not an external
			// reference).
			DbEntities targets = new DbEntities();
			targets.Add(entity);
			this.entities.ToTail(targets);
			UInt32CollectionDictionary ids = new UInt32CollectionDictionary();
			ids.Add(0u, entity.id);
			SetUpdateDrawEntityByModelEntity(ids);
		}

		public void RefreshUpdateDrawEntity(uint layoutID)
		{
			// A null layout is ignored. An inactive layout returns early with its flags untouched,
			// so the pending update runs once it becomes active.
			Layout layout = layouts[layoutID];
			if (layout != null)
			{
				if (!layout.IsActive)
				{
					GC.KeepAlive(this);
					return;
				}

				// A full rebuild takes priority. Viewport-bar shading is refreshed only when
				// shading info exists for that bar number.
				if (layout.UpdateDrawEntity)
				{
					UpdateDrawEntity(layout);
					if (layout.IsViewportBar)
					{
						int viewportBarNo = layout.ViewportBarNo;
						if (shadingInfosOfViewportBar[viewportBarNo] != null)
						{
							UpdateShadingEntityOfViewportBar(layout.ViewportBarNo);
						}
					}
				}
				else
				{
					// UpdateDrawEntityByEntity is handled by the layer path too, so deletions made
					// by SetUpdateDrawEntityByModelEntity are rebuilt here. A single viewport
					// flagged by layer also escalates to a whole-layout layer update.
					bool byLayer = layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity;
					bool anyViewportUpdate = false;
					if (!byLayer)
					{
						foreach (Viewport viewport in layout.ViewportList.List)
						{
							if (viewport.UpdateDrawEntityByLayer)
							{
								byLayer = true;
								break;
							}

							anyViewportUpdate |= viewport.UpdateDrawEntity;
						}
					}

					if (byLayer)
					{
						UpdateDrawEntityByLayer(layout);
						if (layout.IsViewportBar)
						{
							int viewportBarNo3 = layout.ViewportBarNo;
							if (shadingInfosOfViewportBar[viewportBarNo3] != null)
							{
								UpdateShadingEntityOfViewportBar(layout.ViewportBarNo);
							}
						}
					}
					else if (anyViewportUpdate)
					{
						// If no layer update is needed, only viewports flagged for a full rebuild
						// are rebuilt, one by one.
						foreach (Viewport viewport in layout.ViewportList.List)
						{
							if (viewport.UpdateDrawEntity)
							{
								UpdateDrawEntity(viewport, true, false, false);
								if (viewport.IsViewportBar)
								{
									int viewportBarNo2 = viewport.ViewportBarNo;
									if (shadingInfosOfViewportBar[viewportBarNo2] != null)
									{
										UpdateShadingEntityOfViewportBar(viewport.ViewportBarNo);
									}
								}
							}
						}
					}

					// The frame external reference update runs only in this non-full branch, after
					// any layer or viewport update.
					if (layout.UpdateDrawEntityOfFrameExternalReference)
					{
						UpdateDrawEntityOfFrameExternalReference(layout);
					}
				}
			}
		}

		public void SetUpdateDrawEntityByModelEntity(UInt32CollectionDictionary ids)
		{
			// The ids are keyed by external reference ID, with 0 meaning the model. Layouts and
			// viewports already awaiting a full rebuild are skipped because they will be rebuilt
			// anyway. Each matching id is deleted from the cache and the layout is flagged by
			// entity. A redraw of all layouts is requested even when nothing matched.
			foreach (Layout layout in layouts.Values)
			{
				if (!layout.UpdateDrawEntity)
				{
					foreach (Viewport viewport in layout.ViewportList.List)
					{
						if (!viewport.UpdateDrawEntity)
						{
							if (ids.ContainsKey(0u))
							{
								using (IEnumerator<uint> enumerator3 = ids[0u].GetEnumerator())
								{
									while (enumerator3.MoveNext())
									{
										uint id = enumerator3.Current;
										viewport.DrawEntities.Delete(id);
										layout.UpdateDrawEntityByEntity = true;
									}
								}
							}

							foreach (ExternalDrawEntities current in viewport.ExternalDrawEntitiesList)
							{
								if (ids.ContainsKey(current.SettingItem.ID))
								{
									using (IEnumerator<uint> enumerator3 = ids[current.SettingItem.ID].GetEnumerator())
									{
										while (enumerator3.MoveNext())
										{
											uint id = enumerator3.Current;
											current.DrawEntities.Delete(id);
											layout.UpdateDrawEntityByEntity = true;
										}
									}
								}
							}
						}
					}
				}
			}

			SetRedrawLayout();
		}

		public void SetUpdateDrawEntityByLayer(uint layoutID)
		{
			Layout layout = layouts[layoutID];
			if (layout != null)
			{
				// Only sets the flag and asks for a redraw. The rebuild itself happens in
				// RefreshUpdateDrawEntity.
				layout.UpdateDrawEntityByLayer = true;
				SetRedrawLayout(layoutID);
			}
		}

		public void SetUpdateDrawEntityByLayer()
		{
			foreach (Layout layout in layouts.Values)
			{
				layout.UpdateDrawEntityByLayer = true;
			}

			SetRedrawLayout();
		}

		public void SetUpdateDrawEntityByLayerOfViewportBars()
		{
			// Viewport bars are numbered 0 to 9, and the do-while runs exactly ten times.
			int i = 0;
			do
			{
				SetUpdateDrawEntityByLayer(Layout.ToViewportBarID(i));
				i++;
			}
			while (i < 10);
			GC.KeepAlive(this);
		}

		public void SetUpdateDrawEntity(uint layoutID)
		{
			Layout layout = layouts[layoutID];
			if (layout != null)
			{
				// Flags a full rebuild and clears the cached draw entities at once, so nothing
				// stale is drawn before the refresh.
				layout.UpdateDrawEntity = true;
				layout.ClearDrawEntity();
				SetRedrawLayout(layoutID);
			}
		}

		public void SetUpdateDrawEntity()
		{
			// Same as the single-layout version, applied to every layout, followed by one redraw
			// request for all of them.
			foreach (Layout current in layouts.Values)
			{
				current.UpdateDrawEntity = true;
				current.ClearDrawEntity();
			}
			SetRedrawLayout();
		}

		public void SetUpdateDrawEntityOfViewportBarsByBaseViewportID(uint baseViewportID)
		{
			int i = 0;
			do
			{
				// Marks only the viewport-bar layouts whose bar is based on the given viewport.
				if (viewports[Viewport.ToViewportBarID(i)].BaseViewportIDOfViewportBar == baseViewportID)
				{
					SetUpdateDrawEntity(Layout.ToViewportBarID(i));
				}
				i++;
			}
			while (i < 10);
			GC.KeepAlive(this);
		}

		public void SetRedrawLayout(uint layoutID)
		{
			// Each redraw helper forwards to the attached Document and does nothing when no
			// document is attached.
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawLayout(layoutID);
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawLayout()
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawLayout();
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawSelect(uint layoutID)
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawSelect(layoutID);
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawSelect()
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawSelect();
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawRubber(uint layoutID)
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawRubber(layoutID);
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawRubber()
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawRubber();
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawWindow(uint layoutID)
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawWindow(layoutID);
			}

			GC.KeepAlive(this);
		}

		public void SetRedrawWindow()
		{
			Document document = this.document;
			if (document != null)
			{
				document.SetRedrawWindow();
			}

			GC.KeepAlive(this);
		}

		public bool IsDummySelectEntity(uint id)
		{
			// The set is null until the first add and is set back to null by
			// ClearDummySelectEntity, so null means "empty".
			UInt32Collection list = dummySelect;
			if (list == null)
			{
				return false;
			}
			else
			{
				bool result = list.Contains(id);
				GC.KeepAlive(this);
				return result;
			}
		}

		public void AddDummySelectEntity(DbEntities entities)
		{
			if (entities != null)
			{
				foreach (DbEntity entity in entities.Values)
				{
					AddDummySelectEntity(entity.id);
				}

				GC.KeepAlive(this);
			}
		}

		public void AddDummySelectEntity(UInt32Collection ids)
		{
			if (ids != null)
			{
				using (IEnumerator<uint> enumerator = ids.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						uint current = enumerator.Current;
						AddDummySelectEntity(current);
					}
				}

				GC.KeepAlive(this);
			}
		}

		public void AddDummySelectEntity(uint id)
		{
			if (dummySelect == null)
			{
				dummySelect = new UInt32Collection();
			}

			// Duplicates are skipped, and the selection is redrawn only when the set actually
			// changes.
			if (!dummySelect.Contains(id))
			{
				dummySelect.Add(id);
				SetRedrawSelect();
			}
		}

		public void RemoveDummySelectEntity(DbEntities entities)
		{
			foreach (DbEntity entity in entities.Values)
			{
				RemoveDummySelectEntity(entity.id);
			}

			GC.KeepAlive(this);
		}

		public void RemoveDummySelectEntity(UInt32Collection ids)
		{
			using (IEnumerator<uint> enumerator = ids.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					uint current = enumerator.Current;
					RemoveDummySelectEntity(current);
				}
			}

			GC.KeepAlive(this);
		}

		public void RemoveDummySelectEntity(uint id)
		{
			UInt32Collection list = dummySelect;
			// Removing an id that is not present causes no redraw.
			if (list != null && list.Contains(id))
			{
				dummySelect.Remove(id);
				SetRedrawSelect();
			}
		}

		public void ClearDummySelectEntity()
		{
			if (dummySelect != null)
			{
				// The selection is redrawn only if a set existed.
				dummySelect = null;
				SetRedrawSelect();
			}
		}

		public bool IsDummyEditEntity(uint id)
		{
			UInt32Collection list = dummyEdit;
			if (list == null)
			{
				return false;
			}
			else
			{
				bool result = list.Contains(id);
				GC.KeepAlive(this);
				return result;
			}
		}

		public void AddDummyEditEntity(DbEntities entities)
		{
			if (entities != null)
			{
				foreach (DbEntity entity in entities.Values)
				{
					AddDummyEditEntity(entity.id);
				}

				GC.KeepAlive(this);
			}
		}

		public void AddDummyEditEntity(UInt32Collection ids)
		{
			if (ids != null)
			{
				using (IEnumerator<uint> enumerator = ids.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						uint current = enumerator.Current;
						AddDummyEditEntity(current);
					}
				}

				GC.KeepAlive(this);
			}
		}

		public void AddDummyEditEntity(uint id)
		{
			if (dummyEdit == null)
			{
				dummyEdit = new UInt32Collection();
			}

			// Only an entity that is found and has normal status is added. It is also registered
			// in rubberEntities under the same id, and the remove and clear methods undo both
			// entries together. The set itself is created even when nothing is added.
			if (!dummyEdit.Contains(id))
			{
				DbEntity entity = FindEntity(id);
				if (entity != null && entity.IsStatusNormal)
				{
					rubberEntities.Add(id, entity);
					dummyEdit.Add(id);
					SetRedrawSelect();
				}
			}
		}

		public void RemoveDummyEditEntity(DbEntities entities)
		{
			foreach (DbEntity entity in entities.Values)
			{
				RemoveDummyEditEntity(entity.id);
			}

			GC.KeepAlive(this);
		}

		public void RemoveDummyEditEntity(UInt32Collection ids)
		{
			using (IEnumerator<uint> enumerator = ids.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					uint current = enumerator.Current;
					RemoveDummyEditEntity(current);
				}
			}

			GC.KeepAlive(this);
		}

		public void RemoveDummyEditEntity(uint id)
		{
			UInt32Collection list = dummyEdit;
			if (list != null && list.Contains(id))
			{
				// Drops the id from rubberEntities and from the set together, keeping the two in
				// step.
				rubberEntities.Remove(id);
				dummyEdit.Remove(id);
				SetRedrawSelect();
			}
		}

		public void ClearDummyEditEntity()
		{
			UInt32Collection list = dummyEdit;
			if (list != null)
			{
				// Removes every dummy-edit id from rubberEntities before dropping the set.
				using (IEnumerator<uint> enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						uint current = enumerator.Current;
						rubberEntities.Remove(current);
					}
				}

				dummyEdit = null;
				SetRedrawSelect();
			}
		}

		//コマンド
		public void AddDrawEntity(Viewport viewport, DbEntity entity)
		{
			SetDrawEntityToViewport(viewport, entity);
		}

		protected void RemoveDrawEntity(uint entityID)
		{
			// Removes the id from the cached draw entities of layouts and viewports that are not
			// awaiting a full rebuild. All viewports of a layout that is awaiting one are skipped
			// as well.
			foreach (Layout layout in layouts.Values)
			{
				if (!layout.UpdateDrawEntity)
				{
					layout.DrawEntities.Delete(entityID);
					foreach (Viewport current in layout.ViewportList.List)
					{
						if (!current.UpdateDrawEntity)
						{
							current.DrawEntities.Delete(entityID);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		public void RemoveDrawEntity(Viewport viewport, DbEntity entity)
		{
			uint id = entity.id;
			// Only this viewport's cache is touched, and no redraw is requested.
			viewport.DrawEntities.Delete(id);
			GC.KeepAlive(this);
		}

		public void InvalidateTabPanel()
		{
			// Only marks the tab panel as stale. UpdateTabPanel performs the update.
			invalidateTabPanel = true;
		}

		public void UpdateTabPanel()
		{
			Document document = this.document;
			if (document != null)
			{
				if (!DisabledUpdateTabPanel)
				{
					document.UpdateTabPanel();
				}
			}

			// The flag is cleared even when there is no document or when DisabledUpdateTabPanel
			// prevented the update.
			invalidateTabPanel = false;
		}

		public void AddTracker(Tracker tracker)
		{
			// Trackers are held by the document. Without a document the tracker is not registered
			// anywhere.
			Document document = this.document;
			if (document != null)
			{
				document.AddTracker(tracker);
			}

			GC.KeepAlive(this);
		}

		public void RemoveTracker(Tracker tracker)
		{
			Document document = this.document;
			if (document != null)
			{
				document.RemoveTracker(tracker);
			}

			GC.KeepAlive(this);
		}
	}
}
