/*
 * Finds where facility routes such as pipes, ducts, electric lines and collecting pipes pass
 * through fire compartment entities, and lists each crossing in the parts search panel. In normal
 * mode a panel offers three scopes: whole drawing, current view or picked entities. The Start
 * button or Enter runs StartFireCompartmentCheck, which collects route entities keyed by external
 * ID, turns them into per-compartment crossing items, combines those in
 * MargeFireCompartmentCheckItems and publishes them with SetPartsSearchForFireCompartment. In
 * recheck mode, set by a second argument, OnStart re-runs the check only for compartments already
 * in the search list, keeps crossings near the listed points and ends. The fields selectEntities,
 * selectedEntities and lastSelectedEntityByViewport are shared state between the selection
 * callbacks and the check.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using static ValleLia.Databases.ExternalReferenceDatabases;
using ValleLia.Drawing;
using static ValleLia.Drawing.PartsSearchPanel;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Entity keys throughout pair an external ID with an entity ID, and external ID 0 is the key
	/// used for entities found in this command's own database.
	/// </summary>
	public class FireCompartmentCheck : Command
	{ 
		public FireCompartmentCheck() 
		{
			// Lets picking reach entities in external reference databases from the start; OnStart
			// then narrows this from the stored parameter.
			this.EnabledSelectExternal = true;
		}
	
		public override bool OnInitialize(
			string[] cmd,
			string[] args,
			SelectEntity selectEntity)
		{
			this.selectEntities = selectEntity;
			this.selectEntities.SelectMode = SelectEntity.SelectModeFlags.Entity;

			// The recheck flag comes only from the second argument; with fewer arguments the field
			// keeps its default of false.
			if (2 <= args.Length)
			{
				isReCheckMode = StringConvert.ToBoolean(args[1]);
			}

			// No panel is created in recheck mode, so panel stays null; OnStart ends the command
			// before reaching any code that reads panel.
			if (!isReCheckMode)
			{
				this.panel = new FireCompartmentCheckPanel();
				this.panel.OnButtonStart_Click += new System.EventHandler(this.OnButtonStart_Click);
				this.panel.OnRadioButton_Changed += new System.EventHandler(this.OnRadioButton_Changed);
				this.panel.External_CheckedChanged += new System.EventHandler(External_CheckedChanged);
				this.AddPanel(this.panel, 20);
			}
			return true;
		}
	
		public override void OnStart()
		{
		if (isReCheckMode)
			{
				// Recheck rebuilds the results from the current search list and closes the command
				// immediately, with no interactive selection.
				ReNewFireCompartmentCheck();

				// Terminates the command.
				this.CommandEnd();
				return;
			}

			// Specifies to select an entity
			this.lastSelectedEntityByViewport = this.CurrentViewport;
			this.SelectItem = this.selectEntities;
			// The stored parameter is read again here, so any external picks carried over are
			// dropped when external checking is off.
			this.selectEntities.EnabledSelectExternal = IsExternal();
			if (!this.selectEntities.EnabledSelectExternal)
			{
				this.selectEntities.ClearExternal();
			}

			// Get selected entities 
			this.OnSelectChangedEntity();

			SetOperationMessage();
		}
			
		public override void OnEnd()
		{
			this.selectEntities.Clear();
			this.selectEntities.ClearExternal();
		}

		public override void OnEnter()
		{
			// An existing but empty grouping ends the command, while a null grouping (nothing
			// picked yet, or cleared by ClearSelEntities after a check) falls through to the
			// normal Enter check.
			if (this.selectedEntities != null && this.selectedEntities.Count is 0)
			{
				this.CommandEnd();
			}
			else
			{
				if (IsEnableEnter())
				{
					StartFireCompartmentCheck();	
				}				
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled only in Selected mode while nothing at all is picked; see
			// IsEnableEnter.
			status.Enabled = IsEnableEnter();
		}

		public override void OnBack()
		{
			// Back first undoes flushed steps one at a time and ends the command only when nothing
			// is left to undo.
			if (this.FlushCount > 0)
			{
				// Undo
				this.Undo();
			}
			else
			{
				// Terminates the command.
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always available because it either undoes or ends the command.
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Limits picking to the entity kinds IsSelectingEntity accepts.
			return IsSelectingEntity(entity);
		}

		public override void OnSelectChangedEntity()
		{
			// In whole-drawing or current-view mode any existing pick sets IsSelectedEntity; this
			// method never resets the flag to false.
			if(this.panel.IsAll || this.panel.IsCurrentView)
			{
				if(this.selectEntities.Count + this.selectEntities.ExternalCount > 0)
				{
					this.panel.IsSelectedEntity = true;
				}
			}

			this.panel.SetButtonEnable(IsEnableEnter());

			if(this.panel.IsSelectedEntity)
			{
				// Created lazily because ClearSelEntities sets the field to null after every
				// check.
				if(this.selectedEntities == null)
				{
					this.selectedEntities = new DbEntitiesDictionary();
				}

				// Rebuilt from scratch on each change so that entities removed from the pick set
				// also disappear here.
				this.selectedEntities.Clear();

				// Picks are grouped by ExternalID; for example, two pipes from external database 3
				// and a compartment from database 0 give 3 -> [pipe, pipe] and 0 -> [compartment].
				// Entities of any other kind are ignored.
				var list = this.selectEntities.GetTotalSelectedEntityList();
				for (int index = 0; index < list.Count; index++)
				{
					if (list[index].Entity is FacilityEntity)
					{
						FacilityEntity selectedEntity = list[index].Entity as FacilityEntity;
						if(this.selectedEntities.Contains(selectedEntity.ExternalID))
						{
							this.selectedEntities[selectedEntity.ExternalID].Add(selectedEntity);
						}
						else
						{
							DbEntities entities = new DbEntities();
							entities.Add(selectedEntity);
							this.selectedEntities.Add(selectedEntity.ExternalID, entities);
						}
					}
					// Fire compartments selected by the user
					else if (list[index].Entity is FireCompartment)
					{
						FireCompartment selectedEntity = list[index].Entity as FireCompartment;
						if(this.selectedEntities.Contains(selectedEntity.ExternalID))
						{
							this.selectedEntities[selectedEntity.ExternalID].Add(selectedEntity);
						}
						else
						{
							DbEntities entities = new DbEntities();
							entities.Add(selectedEntity);
							this.selectedEntities.Add(selectedEntity.ExternalID, entities);
						}
					}
					if(list[index].Viewport != null)
					{
						this.lastSelectedEntityByViewport = list[list.Count - 1].Viewport;
					}
				}
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}
		private bool IsEnableEnter()
		{
			// Only Selected mode needs picks, and the count includes external ones: for example,
			// Count 0 and ExternalCount 2 still enable Start.
			if(!this.panel.IsAll && !this.panel.IsCurrentView)
			{
				if(this.selectEntities.Count + this.selectEntities.ExternalCount > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private bool IsExternal()
		{
			// Reads the stored external-check setting and defaults to true when it is absent. Each
			// caller reads it fresh, so the latest stored value always applies.
			bool external = Application.Parameters.GetBoolean("CmdPanel.FireComPartmentCreateDlg.CheckExternal", true);
			return external;
		}

		/// <summary>
		/// Setting selectedEntities to null, rather than leaving it empty, changes how OnEnter
		/// behaves on the next Enter.
		/// </summary>
		private void ClearSelEntities()
		{
			if(this.selectEntities != null)
			{
				this.selectEntities.Clear();
				this.selectEntities.ClearExternal();
			}

			this.selectedEntities = null;
		}

		private void ClearExternaEntities()
		{
			if(this.selectEntities != null)
			{
				this.selectEntities.EnabledSelectExternal = IsExternal();
				if (!this.selectEntities.EnabledSelectExternal)
				{
					this.selectEntities.ClearExternal();
				}
			}
		}

		/// <summary>
		/// Exclusions are tested before route kinds, so an entity that is both a wire and an
		/// electric item is rejected. Facility entities of no listed kind fall through to false.
		/// ExtractionFireCompartment relies on null returning false before it dereferences the
		/// entity.
		/// </summary>
		private bool IsSelectingEntity(DbEntity entity)
		{
			if(entity is null)
			{
				return false;
			}

			if(entity is FacilityEntity)
			{
				FacilityEntity makableEntity = entity as FacilityEntity;
				if (makableEntity.IsChip() || makableEntity.IsEndOfUse() || makableEntity.IsElectricWireSymbol() || makableEntity.IsElectricWire())
				{
					return false;
				}
				else if(makableEntity.IsPipe() || makableEntity.IsDuct() || makableEntity.IsElectric() || makableEntity.IsCollectingPipe())
				{
					return true;
				}
			}
			// Support fire compartment check route
			if (entity is FireCompartment)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The prompt text follows the panel's scope radio buttons and is refreshed whenever they
		/// change.
		/// </summary>
		private void SetOperationMessage()
		{
			if (this.panel.IsAll)
			{
				this.OperationMessage = "Press the Start button to see the fire compartment penetration for the route throughout the drawing.";
			}
			else if (this.panel.IsCurrentView)
			{
				this.OperationMessage = "Press the [Start] button to check the fire protection compartment penetration for the route in the current view.";
			}
			else
			{
				this.OperationMessage = "Select a route and press the [Start] button. Check the fire compartment penetration within the selected element.";
			}
		}

		// Fire protection compartment check start processing
		private void StartFireCompartmentCheck()
		{
			// Role entity Correction
			var routeEntities = CorrectRouteEntities();

			// FireCompartment separation
			var fireCompartmentCheckingItems = ExtractionFireCompartment(routeEntities);

			// Perform with parts search form
			SetPartsSearchForFireCompartment(fireCompartmentCheckingItems);

			// Clears the selection management object for command internal management
			if(this.selectedEntities != null)
			{
				this.selectedEntities.Clear();
			}
			// Picks are reset after the results are published, so the next Selected-mode run needs
			// fresh picks; the button state below reflects that.
			this.ClearSelEntities();

			// Terminates the command if it is['In all range'] or ['In running window'] mode.
			if (this.panel.IsAll || this.panel.IsCurrentView)
			{
				// Only Selected mode keeps the command open for repeated checks.
				this.CommandEnd();
			}
			else
			{
				// Continuously performing the determination of fire compartment penetration with the ['Selected'] mode.
				this.panel.SetButtonEnable(IsEnableEnter());
			}
		}

		// Response check setting object correction
		private DbEntitiesDictionary CorrectRouteEntities()
		{
			// A response check is performed for the route in the current window
			DbEntitiesDictionary routeEntities = new DbEntitiesDictionary();
			// There are three sources, each keyed by external ID: the remembered viewport (plus
			// each external database when enabled), the grouped picks, or the whole drawing
			// through GetRouteEntities. With no remembered viewport the result is empty and no
			// crossings are found.
			if(this.panel != null && this.panel.IsCurrentView)
			{
				Viewport viewport = this.lastSelectedEntityByViewport;
				if(viewport is null)
				{
					return routeEntities; 
				}
				// Entities in the host database are stored under key 0, matching the key
				// GetRouteEntities uses.
				DbEntities entities = this.CorrectRouteEntitiesSingleToDouble(this.FindViewportEntities(viewport));
				routeEntities.Add((uint)0, entities);

				if(this.IsExternal())
				{
					foreach (Item externalReferenceDatabaseItem in this.ExternalReferenceDatabases)
					{
						DbEntities externalEntities = this.CorrectRouteEntitiesSingleToDouble(this.FindViewportEntities(externalReferenceDatabaseItem.Database, this.lastSelectedEntityByViewport));
						routeEntities.Add(externalReferenceDatabaseItem.Database.ExternalID, externalEntities);
					}
				}
			}
			// For selected entities
			else if(this.panel != null && this.panel.IsSelectedEntity)
			{
				// A null grouping leaves the dictionary empty, so the check produces no crossings.
				if(this.selectedEntities != null)
				{
					foreach (uint externalID in this.selectedEntities.Keys)
					{
						DbEntities entities = this.CorrectRouteEntitiesSingleToDouble(this.selectedEntities[externalID]);
						routeEntities.Add(externalID, entities);
					}
				}
			}
			else
			{
				// This is also the branch taken when panel is null, as it is in recheck mode.
				routeEntities = this.GetRouteEntities();
			}

			return routeEntities;
	}

		// Returns a set of single and double corrected entities
		private DbEntities CorrectRouteEntitiesSingleToDouble(DbEntities entities)
		{
			// Non-facility entities are dropped. An entity whose exact type is SingleLine is
			// replaced by the entities listed in OnLineIDs, looked up in the same external
			// database. Duplicates are skipped by ID: for a SingleLine with OnLineIDs {5, 7} and
			// entity 7 already collected, only 5 is added. Subclasses of SingleLine fail the exact
			// type test and are kept as they are.
			DbEntities correctEntities = new DbEntities(); 

			foreach (DbEntity entity in entities)
			{
				FacilityEntity fEntity = entity as FacilityEntity;
				if(fEntity is null)
				{
					continue;
				}

				if(fEntity.GetType() == typeof(SingleLine))
				{
					foreach (uint id in (fEntity as SingleLine).OnLineIDs)
					{
						if(correctEntities.Contains(id))
						{
							continue;
						}
						else
						{
							// IDs that no longer resolve to an entity are silently skipped.
							DbEntity ontPipe = this.FindEntity(fEntity.ExternalID, id);
							if(ontPipe != null)
							{
								correctEntities.Add(ontPipe);
							}
						}
					}
				}
				else
				{
					if(!correctEntities.Contains(fEntity.ID))
					{
						correctEntities.Add(fEntity);
					}
				}
			}

			return correctEntities;
		}

		// Fire protection compartment process
		private Dictionary<EntityKey, FireCompartmentCheckItems> ExtractionFireCompartment(DbEntitiesDictionary entities)
		{
			// Case of empty argument
			if(entities is null)
			{
				// A null input returns null rather than an empty dictionary.
				return null;
			}

			EntityKeys fireCompartmentEntities = null;
			// A compartment filter is built only in recheck or Selected mode; in whole-drawing and
			// current-view mode it stays null, meaning no compartment filter.
			if(this.isReCheckMode || (this.panel != null && this.panel.IsSelectedEntity))
			{
				if(this.selectedEntities != null)
				{
					// Only the picked compartments form the filter; the picked routes reach the
					// check through CorrectRouteEntities instead.
					fireCompartmentEntities = new EntityKeys();
					foreach(uint externalID in this.selectedEntities.Keys)
					{
						DbEntities fireCompartments = new DbEntities();
						foreach(DbEntity entity in this.selectedEntities[externalID])
						{
							FireCompartment compartment = entity as FireCompartment;	
							if(compartment != null)
							{
								fireCompartmentEntities.Add(compartment.ExternalID, compartment.ID);
							}
						}
					}
				}
				else if(this.isReCheckMode)
				{
					// With no picks in recheck mode, the filter is taken from the input
					// dictionary, which ReNewFireCompartmentCheck fills with a single compartment.
					fireCompartmentEntities = new EntityKeys();
					foreach(uint externalID in entities.Keys)
					{
						DbEntities fireCompartments = new DbEntities();
						foreach(DbEntity entity in entities[externalID])
						{
							FireCompartment compartment = entity as FireCompartment;	
							if(compartment != null)
							{
								fireCompartmentEntities.Add(compartment.ExternalID, compartment.ID);
							}
						}
					}
				}
			}

			Dictionary<EntityKey, FireCompartmentCheckItems> ExternalCrossFireCompartment = new Dictionary<EntityKey, FireCompartmentCheckItems>();
			Dictionary<EntityKey, FireCompartmentCheckItems> crossFireCompartment;
			// This pass runs only without a filter and checks every qualifying route entity in the
			// input against all compartments. When a filter exists the pass is skipped, and only
			// CrossEntityForFireCompartment below produces items.
			if(fireCompartmentEntities is null || fireCompartmentEntities.Count == 0)
			{
				foreach (uint externalID in entities.Keys)
				{
					foreach (DbEntity entity in entities[externalID])
					{
						FacilityEntity fEntity = entity as FacilityEntity;

						// Accept conditions
						if (this.IsSelectingEntity(fEntity))
						{
							// Excluded if ownership is blank
							if(fEntity.GetContainerNode() is null)
							{
								continue;
							}
						}
						else
						{
							continue;
						}

						// Yields one line for a route entity, or one line per unconnected chained
						// port for other entities.
						Dictionary<short, Line> crossLines = this.GetCrossLine(fEntity);
						foreach (short index in crossLines.Keys)
						{
							Line line = crossLines[index];
							Line checkLine = line;

							crossFireCompartment = this.GetFireCompartmentCheckItems(fEntity, line, fireCompartmentEntities, index);

							foreach (EntityKey key in crossFireCompartment.Keys)
							{
								EntityKey newKey = key;

								// The first dictionary found for a compartment is stored as is and
								// then grows as later entities append their crossings, so one
								// compartment gathers crossings from many entities.
								if(ExternalCrossFireCompartment.ContainsKey(key))
								{
									FireCompartmentCheckItems cfItems = crossFireCompartment[key];
									for (int i = 0; i < cfItems.ItemCount(); i++)
									{
										ExternalCrossFireCompartment[newKey].AddItem(cfItems[i]);
									}
								}
								else
								{
									ExternalCrossFireCompartment[key] = crossFireCompartment[key];
								}
							}
						}
					}
				}
			}

			// Returns an empty dictionary when the filter is null, so without a filter only the
			// first pass contributes.
			crossFireCompartment = this.CrossEntityForFireCompartment(fireCompartmentEntities);

			// Both passes go through the same resolution of coincident crossing points.
			var resultEntity =  this.MargeFireCompartmentCheckItems(ExternalCrossFireCompartment, crossFireCompartment);
			return resultEntity;
		}

		// Check entity search for fire protection compartments
		private void SetPartsSearchForFireCompartment(Dictionary<EntityKey, FireCompartmentCheckItems> crossFireCompartment)
		{
			// Fire partition name
			FireCompartmentTypes fireCompartmentTypes = new FireCompartmentTypes();
			string firetCompartmentDivisionName = "FireCompartmentDivisionType";
			// The type list supplies display names for compartments, looked up by division type
			// and division name below.
			fireCompartmentTypes.Load(Application.ValueLists[firetCompartmentDivisionName], Application.Settings);

			List<SearchItem> searchItems = new List<SearchItem>();
			int i;
			foreach (EntityKey fireCompartmentID in crossFireCompartment.Keys)
			{
				// Compartments that no longer resolve are skipped along with all their crossings.
				FireCompartment fireCompartment = this.FindEntity(fireCompartmentID.ExternalID, fireCompartmentID.EntityID) as FireCompartment;
				if(fireCompartment != null)
				{
					FireCompartmentCheckItems items = crossFireCompartment[fireCompartmentID];
					for (i = 0; i < items.ItemCount(); i++)
					{
						SearchItemOfFireCompartmentCheck item = new SearchItemOfFireCompartmentCheck();
						item.FireCompartmentID = fireCompartmentID;
						item.CrossEntityID = items.Items[i].ID;
						item.CrossPoint = items.Items[i].CrossPoint;

						// Not route check entity ID
						EntityKey chainedEntityKey = this.GetChainedEntityKey(items.Items[i]);
						// This is the entity on the far side of the crossing entity's ChainIndex
						// port, or a default key when any lookup fails.
						item.CrossEntityIDForNotRoute = chainedEntityKey;

						// Fire compartment name
						// Find fire compartment names from fire compartment type management entities
						// If the partitioning type has been deleted,
						// Use the divided name stored in the fire partition entity
						FireCompartmentType fireCompartmentType = fireCompartmentTypes.GetFireCompartmentType(fireCompartment.DivisionTypeName, fireCompartment.DivisionName);
						string fireCompartmentName = null;
						// The name registered for the division type is preferred, and the
						// compartment's own DivisionName is the fallback when the type has been
						// removed.
						if (fireCompartmentType != null)
						{
							fireCompartmentName = fireCompartmentType.Name;
						}
						else
						{
							fireCompartmentName = fireCompartment.DivisionName;
						}

						SearchItem searchItem = this.CreateSearchItem(items.Items[i].ID.ExternalID, items.Items[i].ID.EntityID, fireCompartmentID, fireCompartmentName, items.Items[i].CrossPoint);
						
						// CreateSearchItem may return null; the row is still added, carrying only
						// the check fields set above.
						if(searchItem != null)
						{
							item.Set(searchItem);
						}
						item.IsCreate = true;

						searchItems.Add(item);
					}
				}
			}

			// Fire protection compartment
			bool isCheckedPenetrationNg = this.PartsSearchPanel.IsCheckedPenetrationNg;
			bool checkedPenetrationUnconfirmed = this.PartsSearchPanel.IsCheckedPenetrationUnconfirmed;

			// Check entity search display
			this.PartsSearchPanel.SetList(searchItems, true, false);

			this.PartsSearchPanel.SetFireCompartmentCheckSearchKey();
			this.PartsSearchPanel.SetRubberItemOfFireCompartmentCheck();
			this.PartsSearchPanel.SetFlagFirePenetration(isCheckedPenetrationNg, checkedPenetrationUnconfirmed);

			// Check if the parts search bar is open
			// Open if it is closed.
			CommandStatus status = new CommandStatus();
			string partsSearchBar = "Main.PartsSearchBar";
			Application.MainForm.OnCommandStatus(partsSearchBar, status);
			// The bar command is issued only when it is enabled and not already checked, so an
			// already open bar is left alone.
			if (status.Enabled && !status.Checked)
			{
				// Open window
				partsSearchBar = "Main.PartsSearchBar";
				Application.MainForm.OnCommand(partsSearchBar);
			}
		}

		// Fire protection compartment cross check
		private Dictionary<EntityKey, FireCompartmentCheckItems> CrossEntityForFireCompartment(EntityKeys fireCompartments)
		{
			// A null filter returns an empty result, which lets the first pass of
			// ExtractionFireCompartment stand alone.
			if(fireCompartments is null)
			{
				return new Dictionary<EntityKey, FireCompartmentCheckItems>();
			}
			Dictionary<EntityKey, FireCompartmentCheckItems> resultCrossFireCompartment = new Dictionary<EntityKey, FireCompartmentCheckItems>();
			// Route entities are collected again here, independently of the dictionary handed to
			// ExtractionFireCompartment. In recheck mode panel is null, so this covers the whole
			// drawing through GetRouteEntities.
			DbEntitiesDictionary entities = this.CorrectRouteEntities();
			foreach (uint externalID in entities.Keys)
			{
				foreach (DbEntity entity in entities[externalID])
				{
					FacilityEntity fEntity = entity as FacilityEntity;

					// Accept conditions
					if (this.IsSelectingEntity(fEntity))
					{
						// Excluded if ownership is blank
						if(fEntity.GetContainerNode() is null)
						{
							continue;
						}
					}
					else
					{
						continue;
					}

					Dictionary<short, Line> crossLines = this.GetCrossLine(fEntity);
					foreach (short index in crossLines.Keys)
					{
						Line line = crossLines[index];

						Dictionary<EntityKey, FireCompartmentCheckItems> crossFireCompartment
							= this.GetFireCompartmentCheckItems(fEntity, line, fireCompartments, index);

						foreach (EntityKey key in crossFireCompartment.Keys)
						{
							EntityKey newKey = key;

							if(resultCrossFireCompartment.ContainsKey(key))
							{
								FireCompartmentCheckItems cfItems = crossFireCompartment[key];
								for (int i = 0; i < cfItems.ItemCount(); i++)
								{
									resultCrossFireCompartment[newKey].AddItem(cfItems[i]);
								}
							}
							else
							{
								resultCrossFireCompartment[key] = crossFireCompartment[key];
							}
						}
					}
				}
			}

			return resultCrossFireCompartment;
		}

		// Get entities with which to check fire partition penetration
		private DbEntitiesDictionary GetRouteEntities()
		{
			// Host entities go under key 0, and each external database's facility entities go
			// under its ExternalID.
			DbEntitiesDictionary entities = new DbEntitiesDictionary();
			DbEntities fEntities = new DbEntities();
			foreach (DbEntity entity in this.FindEntities())
			{
				FacilityEntity fEntity = entity as FacilityEntity;
				if (fEntity != null)
				{
					fEntities.Add(fEntity);
				}
			}
			entities.Add((uint)0, fEntities);

			if(this.IsExternal())
			{
				DbEntities exFEntities = new DbEntities();
				foreach (Item database in this.ExternalReferenceDatabases)
				{
					foreach (DbEntity entity in database.Database.FindEntities())
					{
						FacilityEntity fEntity = entity as FacilityEntity;
						if (fEntity != null)
						{
							exFEntities.Add(fEntity);
						}
					}
					entities.Add(database.Database.ExternalID, exFEntities);
				}
			}

			return entities;
		}

		// Fire protection compartment item exploration
		private void ReNewFireCompartmentCheck()
		{
			// Rows of the current search list are grouped by compartment key, and rows whose
			// compartment no longer resolves are dropped.
			if(this.PartsSearchPanel != null)
			{
				// Key: Fire partition entity
				// Value: Checkpoint
				Dictionary<EntityKey, FireCompartmentCheckItems> fireCompartmentCheckItems
					= new Dictionary<EntityKey, FireCompartmentCheckItems>();
				List<SearchItem> searchItems = this.PartsSearchPanel.GetSearchItems(true);
				Dictionary<EntityKey, List<SearchItem>> searchItemList = new Dictionary<EntityKey, List<SearchItem>>();
				for (int i = 0; i < searchItems.Count; i++)
				{
					SearchItemOfFireCompartmentCheck data = searchItems[i] as SearchItemOfFireCompartmentCheck;
					if (data != null && this.FindEntity(data.FireCompartmentID.ExternalID, data.FireCompartmentID.EntityID) is FireCompartment)
					{
						if (searchItemList.ContainsKey(data.FireCompartmentID))
						{
							searchItemList[data.FireCompartmentID].Add(data);
						}
						else
						{
							List<SearchItem> list = new List<SearchItem>();
							list.Add(data);
							searchItemList[data.FireCompartmentID] = list;
						}
					}
				}
				foreach (EntityKey fireCompartmentID in searchItemList.Keys)
				{
					List<SearchItem> list = searchItemList[fireCompartmentID];
					if (list.Count != 0)
					{
						Dictionary<EntityKey, FireCompartmentCheckItems> fireCompartmentCheckItems1 = null;
						FireCompartment fireCompartment = this.FindEntity(fireCompartmentID.ExternalID, fireCompartmentID.EntityID) as FireCompartment;
						if (fireCompartment != null)
						{
							DbEntitiesDictionary entitiesDictionary = new DbEntitiesDictionary();
							if (entitiesDictionary.Contains(fireCompartment.ExternalID))
							{
								if (!entitiesDictionary[fireCompartment.ExternalID].Contains(fireCompartment.ID))
								{
									DbEntitiesDictionary entities = new DbEntitiesDictionary();
									entities[fireCompartment.ExternalID].Add(fireCompartment);
									fireCompartmentCheckItems1 = this.ExtractionFireCompartment(entities);
								}
							}
							else
							{
								// Each listed compartment is re-checked on its own: a one-entry
								// dictionary is passed to ExtractionFireCompartment, which in
								// recheck mode, with selectedEntities never filled, turns it into
								// the compartment filter.
								DbEntities entities = new DbEntities();
								entities.Add(fireCompartment);
								DbEntitiesDictionary dbEnt = new DbEntitiesDictionary();
								dbEnt.Add(fireCompartment.ExternalID, entities);
								fireCompartmentCheckItems1 = this.ExtractionFireCompartment(dbEnt);
							}
						}
						if (fireCompartmentCheckItems1 != null)
						{
							foreach (var key in fireCompartmentCheckItems1.Keys)
							{
								FireCompartmentCheckItems items = fireCompartmentCheckItems1[key];

								for (int i = 0; i < items.ItemCount(); i++)
								{
									FireCompartmentCheckItem item = items[i];
									for (int j = 0; j < list.Count; j++)
									{
										SearchItemOfFireCompartmentCheck data = list[j] as SearchItemOfFireCompartmentCheck;
										if (data != null)
										{
											ValleLia.Math.Point p = data.CrossPoint;
											double length = item.CrossPoint.Distance(p);
											// A fresh crossing is kept when it lies within 50 of
											// any listed point, with IsNearValue covering values
											// just above 50; for example, (30,40) against a listed
											// (0,0) gives exactly 50 and is kept. The break
											// ensures it is added only once even when several
											// listed points are close.
											if (Calc.IsNearValue(length, 50.0) || length < 50.0)
											{
												if(fireCompartmentCheckItems.ContainsKey(key))
												{
													fireCompartmentCheckItems[key].AddItem(item);
												}
												else
												{
													FireCompartmentCheckItems crossItems = new FireCompartmentCheckItems();
													crossItems.AddItem(item);
													fireCompartmentCheckItems[key] = crossItems;
												}
												break;
											}
										}
									}
								}
							}
						}
					}
				}

				if(fireCompartmentCheckItems != null)
				{
					this.SetPartsSearchForFireCompartment(fireCompartmentCheckItems);
				}
			}
		}

		// line Cross lines
		private Dictionary<short, Line> GetCrossLine(FacilityEntity fEntity)
		{
			// A route entity gives one line from its container node's movement, stored under key
			// 1, which later becomes its ChainIndex. Other entities give one segment per open
			// port, from the point Line.Project computes for the base point to the port point.
			Dictionary<short, Line> lines = new Dictionary<short, Line>();
			if (fEntity.IsRoute())
			{
				Line line = fEntity.GetContainerNode().Movement.GetLine();
				lines[(short)1] = line;
			}
			else
			{
				foreach (short index in fEntity.ChainedItems.Dictionary.Keys)
				{
					ChainedItem chainedItem = fEntity.ChainedItems.Dictionary[index];
					// Ports marked ConnectEnd produce no segment, so only open ends are tested
					// against compartments.
					if (chainedItem != null && !chainedItem.ConnectEnd)
					{
						ValleLia.Math.Point normal, normal1, normal2, v, basePoint = fEntity.BasePoint;
						v = chainedItem.Point + chainedItem.Vector;
						normal1 = ValleLia.Math.Line.Project(chainedItem.Point, v, basePoint);
						Line line = new Line();
						line.S = normal1;
						line.E = chainedItem.Point;
						// Collecting pipes keep a port segment only when its direction is parallel
						// to the entity's Normal.
						if (fEntity.IsCollectingPipe())
						{
							normal = fEntity.Normal;
							normal2 = line.Vector;
							if (!normal2.IsParallel(normal))
							{
								continue;
							}
						}
						lines[index] = line;
					}
				}
			}

			return lines;
		}

		// line Fire protection compartment acquisition
		private Dictionary<EntityKey, FireCompartmentCheckItems> GetFireCompartmentCheckItems(FacilityEntity fEntity, Line line, EntityKeys fireCompartments, short index)
		{
			// GetFireCompartmentCrossLines fills entities and crossPoints as parallel lists, so
			// index i pairs a compartment with its crossing points, and entries that are not
			// compartments are skipped. Each point becomes an item with ID set to the crossing
			// entity, CrossID to the compartment and ChainIndex to the port index.
			Dictionary<EntityKey, FireCompartmentCheckItems> CrossFireCompartment = new Dictionary<EntityKey, FireCompartmentCheckItems>();
			List<DbEntity> entities = new List<DbEntity>(); // Fire compartment information
			List<PointArray> crossPoints = new List<PointArray>(); // Intersection point information

			// 1. Line Intersection of fire protection compartments
			if (fEntity.GetFireCompartmentCrossLines(line.S, line.E, this.IsExternal(), fireCompartments, entities, crossPoints))
			{
				for (int i = 0; i < entities.Count; i++)
				{
					FireCompartmentCheckItems items;
					FireCompartmentCheckItem item;

					DbEntity entity = entities[i];
					PointArray pointArray = crossPoints[i];

					FireCompartment fireCompartment = entity as FireCompartment;
					if (fireCompartment != null)
					{
						EntityKey entityKey = new EntityKey(fireCompartment.ExternalID, fireCompartment.ID);
						EntityKey key = entityKey;

						// A compartment reported more than once in the lists appends to its
						// existing entry instead of replacing it.
						if(CrossFireCompartment.ContainsKey(entityKey))
						{
							items = CrossFireCompartment[entityKey];

							for (int j = 0; j < pointArray.Count; j++)
							{
								ValleLia.Math.Point point = pointArray[j];

								// A point near an existing item does not add a new item. A
								// non-route entity overwrites that item with its own data, while
								// for a route entity the first item is kept.
								item = items.FindSameCrossPoint(point);
								if (item != null)
								{
									if(!fEntity.IsRoute())
									{
										EntityKey id = new EntityKey(fEntity.ExternalID, fEntity.ID);
										item.ID = id;
										item.CrossID = key;
										item.CrossPoint = pointArray[j];
										item.ChainIndex = index;
									}
								}
								else
								{
									FireCompartmentCheckItem newItem = new FireCompartmentCheckItem();

									// Fire protection compartment entity
									EntityKey id = new EntityKey(fEntity.ExternalID, fEntity.ID);
									newItem.ID = id;
									// route check connection
									newItem.CrossID = key;
									// Cross point
									newItem.CrossPoint = pointArray[j];

									// route check connection index
									newItem.ChainIndex = index;

									items.AddItem(newItem);
								}
							}
						}
						else
						{
							items = new FireCompartmentCheckItems();
							// The list starts empty, so FindSameCrossPoint only catches later
							// points that fall near earlier points of this same array.
							for (int j = 0; j < pointArray.Count; j++)
							{
								FireCompartmentCheckItem newItem = new FireCompartmentCheckItem();

								ValleLia.Math.Point point = pointArray[j];

								item = items.FindSameCrossPoint(point);
								if (item != null)
								{
									if(!fEntity.IsRoute())
									{
										EntityKey id = new EntityKey(fEntity.ExternalID, fEntity.ID);
										item.ID = id;
										item.CrossID = key;
										item.CrossPoint = pointArray[j];
										item.ChainIndex = index;
									}
								}
								else
								{
									// Fire protection compartment entity
									EntityKey id = new EntityKey(fEntity.ExternalID, fEntity.ID);
									newItem.ID = id;
									// route check connection
									newItem.CrossID = key;
									// Cross point
									newItem.CrossPoint = pointArray[j];

									// route check connection index
									newItem.ChainIndex = index;

									items.AddItem(newItem);
								}
							}
							CrossFireCompartment[key] = items;
						}
					}
				}
			}

			return CrossFireCompartment;
		}

		// Fire firing compartment checkback management item assembly
		/// <summary>
		/// 以下3ケースを考慮すること
		/// 1.他経路上の防火区画貫通(A経路と防火区画がぶつかっていて、A経路とB経路が接続)
		/// 2.接続している経路上にある防火区画の貫通(順接、逆接問わず)
		/// 3.貫通チェック経路先の終点に防火区画し、防火区画と接続している場合は貫通確認としない。
		///   接続していない場合は貫通になるので無実に注意すること
		/// </summary>
		private Dictionary<EntityKey, FireCompartmentCheckItems> MargeFireCompartmentCheckItems(
			Dictionary<EntityKey, FireCompartmentCheckItems> items1, Dictionary<EntityKey, FireCompartmentCheckItems> items2)
		{
			// For each compartment, items at coincident points (IsNear) are resolved and then
			// deduplicated by CrossID, near point and ID. Example: route item A and non-route pipe
			// item B share a point; A resolves to B, B keeps itself, and deduplication leaves B
			// once. For two route items R1 and R2, R1 is kept because the output is still empty,
			// and R2 is dropped because R1 is already there.
			Dictionary<EntityKey, FireCompartmentCheckItems> resultItems = new Dictionary<EntityKey, FireCompartmentCheckItems>();
			FireCompartmentCheckItems fireCompartmentCheckItems;

			foreach (var key in items1.Keys)
			{
				if (resultItems.ContainsKey(key))
				{
					FireCompartmentCheckItems fCheckItems1 = resultItems[key];
					for (int i = 0; i < fCheckItems1.ItemCount(); i++)
					{
						FacilityEntity fEntity1 = this.FindEntity(fCheckItems1[i].ID.ExternalID, fCheckItems1[i].ID.EntityID) as FacilityEntity;
						FireCompartmentCheckItem margeItem = fCheckItems1[i];
						foreach (var item in items1[key].Items)
						{
							if (fCheckItems1[i].CrossPoint.IsNear(item.CrossPoint))
							{
								FacilityEntity fEntity2 = this.FindEntity(item.ID.ExternalID, item.ID.EntityID) as FacilityEntity;

								if (fEntity1.IsRoute() && fEntity2.IsRoute())
								{
									// Items with no other items
									if (fCheckItems1.FindSameCrossPoint(fCheckItems1[i].CrossPoint) == null)
									{
										margeItem = fCheckItems1[i];
									}
									else
									{
										margeItem = null;
									}
								}
								else if (fEntity2.IsRoute())
								{
									margeItem = fCheckItems1[i];
								}
								else
								{
									margeItem = item;
								}
							}
						}

						if(margeItem != null)
						{
							bool isExist = false;
							for (int j = 0; j < fCheckItems1.ItemCount(); j++)
							{
								if(fCheckItems1[j].CrossID == margeItem.CrossID && fCheckItems1[j].CrossPoint.IsNear(margeItem.CrossPoint) && fCheckItems1[j].ID == margeItem.ID)
								{
									isExist = true;
									break;
								}
							}
							if (!isExist)
							{
								fCheckItems1.AddItem(margeItem);  
							}
						}
					}
				}
				else
				{
					// When several items lie near item i, the last of them in list order decides
					// the outcome, because later matches overwrite margeItem.
					fireCompartmentCheckItems = new FireCompartmentCheckItems();
					FireCompartmentCheckItems fCheckItems1 = items1[key];
					for (int i = 0; i < fCheckItems1.ItemCount(); i++)
					{
						FacilityEntity fEntity1 = this.FindEntity(fCheckItems1[i].ID.ExternalID, fCheckItems1[i].ID.EntityID) as FacilityEntity;
						FireCompartmentCheckItem margeItem = fCheckItems1[i];
						for (int j = 0; j < fCheckItems1.ItemCount(); j++)
						{
							if (i != j)
							{
								if (fCheckItems1[i].CrossPoint.IsNear(fCheckItems1[j].CrossPoint))
								{
									FacilityEntity fEntity2 = this.FindEntity(fCheckItems1[j].ID.ExternalID, fCheckItems1[j].ID.EntityID) as FacilityEntity;

									// Between two route items, the first one reaching the output
									// wins and the later one is dropped.
									if (fEntity1.IsRoute() && fEntity2.IsRoute())
									{
										// Items with no other items
										if (fireCompartmentCheckItems.FindSameCrossPoint(fCheckItems1[i].CrossPoint) == null)
										{
											margeItem = fCheckItems1[i];
										}
										else
										{
											margeItem = null;
										}
									}
									else if (fEntity2.IsRoute())
									{
										margeItem = fCheckItems1[i];
									}
									else
									{
										margeItem = fCheckItems1[j];
									}
								}
							}
						}

						if(margeItem != null)
						{
							bool isExist = false;
							// An item counts as already present only when CrossID, the near point
							// and the crossing entity ID all match; a different entity at the same
							// point is still added.
							for (int j = 0; j < fireCompartmentCheckItems.ItemCount(); j++)
							{
								if(fireCompartmentCheckItems[j].CrossID == margeItem.CrossID && fireCompartmentCheckItems[j].CrossPoint.IsNear(margeItem.CrossPoint) && fireCompartmentCheckItems[j].ID == margeItem.ID)
								{
									isExist = true;
									break;
								}
							}
							if (!isExist)
							{
								fireCompartmentCheckItems.AddItem(margeItem);
							}
						}
					}
					resultItems[key] = fireCompartmentCheckItems;
				}
			}


			foreach (var key in items2.Keys)
			{
				if (resultItems.ContainsKey(key))
				{
					FireCompartmentCheckItems fCheckItems = resultItems[key];
					for (int i = 0; i < fCheckItems.ItemCount(); i++)
					{
						FacilityEntity fEntity1 = this.FindEntity(fCheckItems[i].ID.ExternalID, fCheckItems[i].ID.EntityID) as FacilityEntity;
						// For a compartment already in the result, each existing entry is compared
						// with the second map's entries at near points using the same preference,
						// and the chosen item is appended only if no matching entry exists.
						var newItem = fCheckItems[i];
						foreach (var item in items2[key].Items)
						{
							if (fCheckItems[i].CrossPoint.IsNear(item.CrossPoint))
							{
								FacilityEntity fEntity2 = this.FindEntity(item.ID.ExternalID, item.ID.EntityID) as FacilityEntity;

								if (fEntity1.IsRoute() && fEntity2.IsRoute())
								{
									// Items with no other items
									if (fCheckItems.FindSameCrossPoint(fCheckItems[i].CrossPoint) == null)
									{
										newItem = fCheckItems[i];
									}
									else
									{
										newItem = null;
									}
								}
								else if (fEntity2.IsRoute())
								{
									newItem = fCheckItems[i];
								}
								else
								{
									newItem = item;
								}
							}
						}

						if(newItem != null)
						{
							bool isExist = false;
							for (int j = 0; j < fCheckItems.ItemCount(); j++)
							{
								if(fCheckItems[j].CrossID == newItem.CrossID && fCheckItems[j].CrossPoint.IsNear(newItem.CrossPoint) && fCheckItems[j].ID == newItem.ID)
								{
									isExist = true;
									break;
								}
							}
							if (!isExist)
							{
								fCheckItems.AddItem(newItem);
							}
						}
					}
				}
				else
				{
					// Compartments found only in the second map are resolved exactly as in the
					// first loop.
					fireCompartmentCheckItems = new FireCompartmentCheckItems();
					var fCheckItems = items2[key];
					for (int i = 0; i < fCheckItems.ItemCount(); i++)
					{
						FacilityEntity fEntity1 = this.FindEntity(fCheckItems[i].ID.ExternalID, fCheckItems[i].ID.EntityID) as FacilityEntity;
						var margeItem = fCheckItems[i];
						for (int j = 0; j < fCheckItems.ItemCount(); j++)
						{
							if (i != j)
							{
								if (fCheckItems[i].CrossPoint.IsNear(fCheckItems[j].CrossPoint))
								{
									FacilityEntity fEntity2 = this.FindEntity(fCheckItems[j].ID.ExternalID, fCheckItems[j].ID.EntityID) as FacilityEntity;

									if (fEntity1.IsRoute() && fEntity2.IsRoute())
									{
										// Items with no other items
										if (fireCompartmentCheckItems.FindSameCrossPoint(fCheckItems[i].CrossPoint) == null)
										{
											margeItem = fCheckItems[i];
										}
										else
										{
											margeItem = null;
										}
									}
									else if (fEntity2.IsRoute())
									{
										margeItem = fCheckItems[i];
									}
									else
									{
										margeItem = fCheckItems[j];
									}
								}
							}
						}

						if(margeItem != null)
						{
							bool isExist = false;
							for (int j = 0; j < fireCompartmentCheckItems.ItemCount(); j++)
							{
								if(fireCompartmentCheckItems[j].CrossID == margeItem.CrossID && fireCompartmentCheckItems[j].CrossPoint.IsNear(margeItem.CrossPoint) && fireCompartmentCheckItems[j].ID == margeItem.ID)
								{
									isExist = true;
									break;
								}
							}
							if (!isExist)
							{
								fireCompartmentCheckItems.AddItem(margeItem);
							}
						}
						}
                    resultItems[key] = fireCompartmentCheckItems;
				}
            }
			return resultItems;
		}

		// Get entity keys for the fire partition check.
		private EntityKey GetChainedEntityKey(FireCompartmentCheckItem item)
		{
			// A default key is returned when the entity, its container node, the port-side node or
			// the node's entity cannot be found.
			EntityKey key = new EntityKey();

			FacilityEntity fEntity = this.FindEntity(item.ID.ExternalID, item.ID.EntityID) as FacilityEntity;
			if (fEntity != null)
			{
				ContainerNode containerNode = fEntity.GetContainerNode();
				if (containerNode != null)
				{
					// For route items the ChainIndex is 1, the key GetCrossLine assigns to their
					// single line.
					ContainerNode node = containerNode.GetRouteNodeOfPortNoSide(item.ChainIndex);
					if (node != null)
					{
						// The node ID is looked up in the same external database as the crossing
						// entity.
						FacilityEntity entity = this.FindEntity(item.ID.ExternalID, node.ID) as FacilityEntity;
						if (entity != null)
						{
							EntityKey fireCompartmentID = new EntityKey(entity.ExternalID, entity.ID);
							key = fireCompartmentID;
						}
					}
				}
			}
			return key;
		}

		public void External_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.selectEntities != null)
			{
				// The stored parameter is read instead of the event sender, so selection follows
				// the saved setting.
				this.selectEntities.EnabledSelectExternal = IsExternal();
				if (!this.selectEntities.EnabledSelectExternal)
				{
					this.selectEntities.ClearExternal();
				}

				this.panel.SetButtonEnable(IsEnableEnter());
			}
		}

		public void OnButtonStart_Click(object sender, System.EventArgs e)
		{
			// [Current window] or [All range] selection
			if (this.panel.IsAll || this.panel.IsCurrentView)
			{
				// In whole-drawing and current-view mode the viewport is taken at click time; in
				// Selected mode the one recorded from picks stays in use.
				this.lastSelectedEntityByViewport = this.CurrentViewport;
			}

			// Start response check
			StartFireCompartmentCheck();
		}

		public void OnRadioButton_Changed(object sender, System.EventArgs e)
		{
			SelectEntity selectEntity = this.selectEntities;

			// Acts only while this command's selector is active. Switching to whole drawing or
			// current view discards picks, so a later return to Selected mode starts empty.
			if(this.SelectItem == selectEntity)
			{
				if(this.panel.IsAll || this.panel.IsCurrentView)
				{
					this.ClearSelEntities();
				}

				SetOperationMessage();
				this.panel.SetButtonEnable(IsEnableEnter());
			}
		}

		private SelectEntity selectEntities;

		private FireCompartmentCheckPanel panel;

		/// <summary>
		/// Set once in OnInitialize; while it is true, panel is null and OnStart ends the command
		/// after the recheck.
		/// </summary>
		private bool isReCheckMode; // true: 再チェック状態

		/// <summary>
		/// Picked routes and compartments grouped by ExternalID; null until the first selection
		/// change and reset to null after each check.
		/// </summary>
		private DbEntitiesDictionary selectedEntities;

		/// <summary>
		/// The viewport used in current-view mode; set in OnStart, on Start in whole-drawing or
		/// current-view mode, and from picks that carry a viewport.
		/// </summary>
		private Viewport lastSelectedEntityByViewport;

		/// <summary>
		/// One crossing: ID is the crossing entity, CrossID the compartment, CrossPoint where they
		/// meet, and ChainIndex the port the crossing line came from.
		/// </summary>
		public class FireCompartmentCheckItem
		{
			public EntityKey ID;
			public EntityKey CrossID;
			public ValleLia.Math.Point CrossPoint;
			public short ChainIndex;
		}

		/// <summary>
		/// A plain list of crossings for one compartment; Items is public, so callers also read and
		/// iterate it directly.
		/// </summary>
		public class FireCompartmentCheckItems
		{
			public FireCompartmentCheckItems()
			{
				this.Items = new List<FireCompartmentCheckItem>();
			}
		
			public FireCompartmentCheckItem this[int index]
			{
				get
				{
					return this.Items[index];
				}
			}

			public void AddItem(FireCompartmentCheckItem item)
			{
				this.Items.Add(item);
			}

			/// <summary>
			/// Matches on the crossing entity key only, ignoring CrossID and point.
			/// </summary>
			public bool ContainsItem(uint externalID, uint entityID)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].ID.ExternalID == externalID && this.Items[i].ID.EntityID == entityID)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// A linear scan that returns the first item near the point in insertion order, or null
			/// when the list is empty or nothing is near.
			/// </summary>
			public FireCompartmentCheckItem FindSameCrossPoint(ValleLia.Math.Point point)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].CrossPoint.IsNear(point))
					{
						return this.Items[i];
					}
				}

				return null;
			}

			public int ItemCount()
			{
				return this.Items.Count;
			}

			public List<FireCompartmentCheckItem> Items;
		}
	}
}
