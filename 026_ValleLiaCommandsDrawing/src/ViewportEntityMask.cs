/*
 * Edits a viewport's per-entity display overrides: lists of entity IDs forced hidden or forced
 * shown, kept separately for local entities and for entities of external references. The mode
 * comes from cmd[3] ("Hide", "Show" or "Reset"), and an optional viewport ID comes from args[1].
 * OnInitialize records the mode, the selection and the target, and snapshots the usable external
 * references. OnStart, OnEnter and OnSelectViewport then move between an entity-selection stage
 * and a viewport-selection stage until UpdateViewport rewrites the four override collections and
 * flushes them. ObjectStart records whether entities were already selected before the command, and
 * it decides whether the command ends after one viewport or loops back for another.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
	public class ViewportEntityMask : Command
	{
		/// <summary>
		/// Selection handed in by the framework; it is both the source of entities to change and
		/// the first selection stage, and is cleared on end unless it held entities at start.
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// Second selection stage, used only when no viewport ID was given in args[1].
		/// </summary>
		private SelectViewport selectViewport;

		/// <summary>
		/// Target viewport from args[1]; stays null when args has no second element, which makes
		/// the command ask for a viewport.
		/// </summary>
		private ValleLia.Entities.Drawing.Viewport viewport;

		/// <summary>
		/// Mode token from cmd[3]; any value other than "Hide", "Show" or "Reset" leaves
		/// UpdateViewport doing nothing but the flush.
		/// </summary>
		private string command;

		/// <summary>
		/// IDs of external references that are Rebro or IFC files; entities from other references
		/// are refused in OnSelectingEntity, and override keys pointing outside this set are
		/// purged.
		/// </summary>
		private System.Collections.Generic.HashSet<uint> externalIDs;

		/// <summary>
		/// Subset of externalIDs whose status was Loaded during OnInitialize; only for these can
		/// IsDeletedExternalReference check whether an entity still exists.
		/// </summary>
		private System.Collections.Generic.HashSet<uint> enabledExternalIDs;

		public ViewportEntityMask()
		{
			this.EnabledSelectExternal = true;
		}

		/// <summary>
		/// Sets availability without an instance. With no viewport argument it is enabled whenever
		/// cmd has four tokens. With one, Hide/Show need a usable selected entity, and Reset needs
		/// the viewport to hold some override. A zero or non-viewport ID leaves it disabled.
		/// </summary>
		public static void OnCommandStatus(Database database, string[] cmd, string[] args, SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (cmd.Length >= 4)
			{
				if (args.Length >= 2)
				{
				    uint viewportID = StringConvert.ToUInt32(args[1]);
				    if (viewportID != 0U)
				    {
				        if (database.FindEntity(viewportID) is ValleLia.Entities.Drawing.Viewport viewport)
				        {
				            if ((cmd[3] == "Hide") || (cmd[3] == "Show"))
				            {
				                if (selectEntity != null)
				                {
				                    foreach (var englityPair in selectEntity.GetTotalEntities().Values)
				                    {
				                        foreach (var entity in englityPair.Values)
				                        {
				                            // Exact type comparison, so classes derived from
				                            // ArchiBaseLine are not excluded here.
				                            if (!((entity.GetType() == typeof(ArchiBaseLine)) ||
				                                  (entity.GetType() == typeof(ArchiBaseLineArc))))
				                            {
				                                // An entity counts when it is local or comes from a
				                                // Rebro or IFC reference, matching the filter in
				                                // OnSelectingEntity.
				                                if ((!entity.IsExternal) ||
				                                    ((entity.ExternalSettingItem.IsRebroFile) ||
				                                     (entity.ExternalSettingItem.IsIfcFile)))
				                                {
				                                    status.Enabled = true;
				                                    break;
				                                }
				                            }
				                        }

				                        // The inner break only leaves one reference's entities;
				                        // this stops the scan over the remaining references.
				                        if (status.Enabled)
				                        {
				                            break;
				                        }
				                    }
				                }
				            }
				            else if (cmd[3] == "Reset")
				            {
				                // For example, HideEntityCount 0 and ShowEntityCount 2 enables
				                // Reset, while both at 0 disables it.
				                if (viewport.HideEntityCount <= 0)
				                {
				                    status.Enabled = viewport.ShowEntityCount > 0;
				                }
				                else
				                {
				                    status.Enabled = true;
				                }
				            }
				        }
				    }
				}
				else
				{
					status.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Returns false when cmd has fewer than four tokens, when args[1] parses to 0, or when it
		/// names no Viewport; with no args[1], viewport stays null and is chosen later.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (cmd.Length < 4)
			{
				return false;
			}
			this.command = cmd[3];
			this.selectEntity = selectEntity;
            // Read before any selection stage runs, so it means "entities were selected when the
            // command began" for the whole command.
            this.ObjectStart = selectEntity.TotalCount > 0;
			if (args.Length >= 2)
			{
				uint viewportID = StringConvert.ToUInt32(args[1]);
				if (viewportID == 0u)
				{
					GC.KeepAlive(this);
					return false;
				}
				ValleLia.Entities.Drawing.Viewport viewport = FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;
				this.viewport = viewport;
				if (viewport == null)
				{
					return false;
				}
			}
			this.selectViewport = new SelectViewport();
			this.externalIDs = new System.Collections.Generic.HashSet<uint>();
			this.enabledExternalIDs = new System.Collections.Generic.HashSet<uint>();
			// The setting is enumerated as plain objects, so each element is cast to Item.
			foreach (object current in this.ExternalReferenceSetting)
			{
			    ExternalReferenceSetting.Item item = (ExternalReferenceSetting.Item)current;
			    if ((item.IsRebroFile) || (item.IsIfcFile))
			    {
			        this.externalIDs.Add(item.ID);
			        var key = item.ID;
			        // Load status is captured once here; a reference loaded afterwards is not
			        // treated as enabled by IsDeletedExternalReference.
			        if (this.Database.GetExternalReferenceStatus(key) == ExternalReferenceStatus.Loaded)
			        {
			            this.enabledExternalIDs.Add(item.ID);
			        }
			    }
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Reset with a known viewport applies at once and ends. Reset without one asks for a
		/// viewport. Hide and Show always begin in the entity stage, even with a preselection, so
		/// the user can adjust it.
		/// </summary>
		public override void OnStart()
		{
			if (this.command == "Reset")
			{
				ValleLia.Entities.Drawing.Viewport viewport = this.viewport;
				if (viewport == null)
				{
					this.SelectItem = this.selectViewport;
					this.SetOperationMessage();
					return;
				}
				UpdateViewport(viewport);
				this.CommandEnd();
				return;
			}
			else
			{
				this.SelectItem = this.selectEntity;
				this.SetOperationMessage();
				return;
			}
		}

		/// <summary>
		/// Clears the selection only when it was empty at start, so a preselection made before the
		/// command survives it.
		/// </summary>
		public override void OnEnd()
		{
			if (!this.ObjectStart)
			{
				this.selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reset ends on Enter only without a preselection; with one, it keeps waiting for a
		/// viewport. In Hide/Show, Enter at the entity stage applies and ends when the viewport is
		/// known, moves to the viewport stage when it is not, and ends when nothing is selected.
		/// </summary>
		public override void OnEnter()
		{
			if (this.command == "Reset")
			{
				if (!this.ObjectStart)
				{
					this.CommandEnd();
					return;
				}
			}
			else
			{
				SelectEntity selectEntity = this.selectEntity;
				if (this.SelectItem == selectEntity)
				{
					if (selectEntity.TotalCount > 0)
					{
						ValleLia.Entities.Drawing.Viewport viewport = this.viewport;
						if (viewport == null)
						{
							this.SelectItem = this.selectViewport;
							this.SetOperationMessage();
							return;
						}
						UpdateViewport(viewport);
						this.CommandEnd();
						return;
					}
					else
					{
						this.CommandEnd();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Mirrors OnEnter: Enter is offered in Reset only without a preselection, and in Hide/Show
		/// only at the entity stage.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			bool enabled;
			if (this.command == "Reset")
			{
				enabled = !this.ObjectStart;
			}
			else
			{
				SelectEntity selectEntity = this.selectEntity;
				enabled = (this.SelectItem == selectEntity);
			}
			status.Enabled = enabled;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pending updates are cancelled first. A step back either returns from the viewport stage
		/// to the entity stage, undoes the latest flushed change (FlushCount &gt; 0), or ends the
		/// command.
		/// </summary>
		public override void OnBack()
		{
			this.CancelUpdateEntities();
			if (this.command == "Reset")
			{
				if (!this.ObjectStart && base.FlushCount > 0)
				{
					this.Undo();
					return;
				}
				this.CommandEnd();
				return;
			}
			else
			{
				if (!this.ObjectStart)
				{
					SelectViewport selectViewport = this.selectViewport;
					if (this.SelectItem == selectViewport)
					{
						this.SelectItem = this.selectEntity;
						return;
					}
				}
                if (base.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    // Nothing was flushed, so the command ends and asks for the selection to be
                    // restored.
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Selection filter: local entities (ExternalID 0) and entities of Rebro/IFC references
		/// pass, except those whose exact type is ArchiBaseLine or ArchiBaseLineArc.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
		    if ((entity.ExternalID != 0u) && (!this.externalIDs.Contains(entity.ExternalID)))
		    {
		        GC.KeepAlive(this);
		        return false;
		    }
		    if (entity.GetType() == typeof(ArchiBaseLine))
		    {
		        GC.KeepAlive(this);
		        return false;
		    }
		    if (entity.GetType() == typeof(ArchiBaseLineArc))
		    {
		        GC.KeepAlive(this);
		        return false;
		    }
            return true;
		}

		/// <summary>
		/// Applies to the picked viewport without storing it in the viewport field. With a
		/// preselection the command ends. Otherwise Hide/Show clear the selection and return to the
		/// entity stage for another round. Reset stays in the viewport stage so several viewports
		/// can be reset before Enter ends it.
		/// </summary>
		public override void OnSelectViewport(SelectedViewport item)
		{
			UpdateViewport(item.Entity);
			if (this.command == "Reset")
			{
				if (this.ObjectStart)
				{
					this.CommandEnd();
					return;
				}
			}
			else
			{
				if (this.ObjectStart)
				{
					this.CommandEnd();
					return;
				}
				this.selectEntity.Clear();
				this.SelectItem = this.selectEntity;
				this.SetOperationMessage();
			}
		}

		/// <summary>
		/// Chooses the prompt from the mode and the current stage; for Reset it depends only on
		/// whether entities were preselected. An unknown mode leaves the message as it was.
		/// </summary>
		private void SetOperationMessage()
		{
			if (this.command == "Hide")
			{
				SelectEntity selectEntity = this.selectEntity;
				if (this.SelectItem == selectEntity)
				{
					this.OperationMessage = "非表示にする要素を選択します";
				}
				else
				{
					SelectViewport selectViewport = this.selectViewport;
					if (this.SelectItem == selectViewport)
					{
						this.OperationMessage = "選択した要素を非表示にするビューを選択します";
						return;
					}
				}
			}
			else if (this.command == "Show")
			{
				SelectEntity selectEntity2 = this.selectEntity;
				if (this.SelectItem == selectEntity2)
				{
					this.OperationMessage = "追加表示する要素を選択します";
				}
				else
				{
					SelectViewport selectViewport2 = this.selectViewport;
					if (this.SelectItem == selectViewport2)
					{
						this.OperationMessage = "選択した要素を追加表示するビューを選択します";
						return;
					}
				}
			}
			else if (this.command == "Reset")
			{
				if (this.ObjectStart)
				{
					this.OperationMessage = "選択した要素の追加表示・非表示を解除するビューを選択します";
					return;
				}
				this.OperationMessage = "全ての追加表示・非表示を解除するビューを選択します";
			}
		}

		/// <summary>
		/// Each branch reads the four override collections, edits them, and assigns them back
		/// through the setters, then FlushUpdateEntities records the change that OnBack can undo. A
		/// null viewport skips everything, including the flush.
		/// </summary>
		private void UpdateViewport(ValleLia.Entities.Drawing.Viewport viewport)
		{
			if (viewport != null)
			{
				if (this.command == "Hide")
				{
					UInt32Collection hideEntityIDs = viewport.HideEntityIDs;
					UInt32Collection showEntityIDs = viewport.ShowEntityIDs;
					EntityKeySet hideExternalEntityIDs = viewport.HideExternalEntityIDs;
					EntityKeySet showExternalEntityIDs = viewport.ShowExternalEntityIDs;
					DbEntitiesDictionary totalEntities = this.selectEntity.GetTotalEntities();
					// Keys are reference IDs: 0 for local entities, otherwise an external
					// reference ID, which picks the list that each hidden ID goes into.
					foreach (uint referenceID in totalEntities.Keys)
					{
						DbEntities dbEntities = totalEntities[referenceID];
						// SingleLines selected directly are collected before
						// IncludeSynonymousEntity runs, so a SingleLine missing from dbEntities2
						// was not in the set before that call.
						DbEntities dbEntities2 = new DbEntities();
						foreach (var entity in dbEntities.Values)
						{
						    if (entity is SingleLine value)
						    {
						        dbEntities2.Add(value);
						    }
						}
						this.IncludeSynonymousEntity(dbEntities, false);
						foreach (var current in dbEntities.Values)
						{
						    bool hasVisibleOnLineEntity = false;
						    SingleLine singleLine = current as SingleLine;
						    // Only SingleLines that were not picked directly are checked for
						    // entities on them that remain visible.
						    if (singleLine != null && (!dbEntities2.Contains(singleLine.ID)) && singleLine.OnLineIDs != null)
						    {
						        int count = singleLine.OnLineIDs.Count;
						        int lastIndex = count - 1;
						        int i = 0;
						        if (0 < count)
						        {
						            do
						            {
						                DbEntity dbEntity = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]);
						                // The line is kept visible if an on-line entity qualifies.
						                // An inner entry counts, and an end entry counts only when
						                // it is a non-route FacilityEntity. In both cases the
						                // entity must not be selected and not already hidden in
						                // this viewport. Example: with OnLineIDs [A,B,C] and B
						                // unselected, the line is skipped. With only [A,C], both
						                // routes, it is hidden.
						                if (dbEntity != null && ((i != 0 && i != lastIndex)
						                    || ((dbEntity is FacilityEntity) && !((FacilityEntity)dbEntity).IsRoute()))
						                    && (!dbEntities.Contains(dbEntity.ID)) && ((referenceID != 0U) || !((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs).Contains(dbEntity.ID))
                                            && ((referenceID == 0U) || !hideExternalEntityIDs.Contains(referenceID, dbEntity.ID)))
						                {
						                    hasVisibleOnLineEntity = true;
						                    break;
						                }
						                i++;
						            }
						            while (i < count);
						        }
						    }
						    if (hasVisibleOnLineEntity)
						    {
						        continue;
						    }
						    // The KeyedCollection cast provides Contains for the duplicate check;
						    // the ID is also dropped from the show list so it cannot be both
						    // hidden and shown.
						    if (referenceID == 0U)
						    {
						        if (!((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs).Contains(current.ID))
						        {
						            ((System.Collections.ObjectModel.Collection<uint>)hideEntityIDs).Add(current.ID);
						        }
						        if (((System.Collections.ObjectModel.KeyedCollection<uint, uint>)showEntityIDs).Contains(current.ID))
						        {
						            ((System.Collections.ObjectModel.KeyedCollection<uint, uint>)showEntityIDs).Remove(current.ID);
						        }
						    }
						    else
						    {
						        // External overrides are keyed by the pair (reference ID, entity
						        // ID), since entity IDs are only unique within one reference.
						        hideExternalEntityIDs.Add(referenceID, current.ID);
						        showExternalEntityIDs.Remove(referenceID, current.ID);
						    }
						}
					}
					// Purges keys whose reference is no longer a Rebro/IFC reference, or whose
					// loaded reference no longer holds the entity.
					hideExternalEntityIDs.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
					showExternalEntityIDs.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
					viewport.HideEntityIDs = hideEntityIDs;
					viewport.ShowEntityIDs = showEntityIDs;
					viewport.HideExternalEntityIDs = hideExternalEntityIDs;
					viewport.ShowExternalEntityIDs = showExternalEntityIDs;
				}
				else if (this.command == "Show")
				{
					UInt32Collection hideEntityIDs2 = viewport.HideEntityIDs;
					UInt32Collection showEntityIDs2 = viewport.ShowEntityIDs;
					EntityKeySet hideExternalEntityIDs2 = viewport.HideExternalEntityIDs;
					EntityKeySet showExternalEntityIDs2 = viewport.ShowExternalEntityIDs;
					// Unlike Hide, Show treats local and external selections through separate
					// getters and applies no on-line check.
					var dbEntities3 = this.selectEntity.GetEntities();
					this.IncludeSynonymousEntity(dbEntities3, false);
					foreach (DbEntity current2 in dbEntities3.Values)
					{
						// Moving the ID from the hide list to the show list keeps the two lists
						// disjoint.
						if (((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs2).Contains(current2.ID))
						{
							((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs2).Remove(current2.ID);
						}
						if (!((System.Collections.ObjectModel.KeyedCollection<uint, uint>)showEntityIDs2).Contains(current2.ID))
						{
							((System.Collections.ObjectModel.Collection<uint>)showEntityIDs2).Add(current2.ID);
						}
					}
					System.Collections.Generic.Dictionary<uint, DbEntities> externalEntities = this.selectEntity.GetExternalEntities();
					foreach (uint referenceID in externalEntities.Keys)
					{
						var externalEntities2 = externalEntities[referenceID];
						this.IncludeSynonymousEntity(externalEntities2, false);
						using (var enumerator3 = externalEntities2.Values.GetEnumerator())
						{
							while (enumerator3.MoveNext())
							{
								DbEntity current3 = enumerator3.Current;
								hideExternalEntityIDs2.Remove(referenceID, current3.ID);
								showExternalEntityIDs2.Add(referenceID, current3.ID);
							}
						}
					}
					hideExternalEntityIDs2.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
					showExternalEntityIDs2.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
					viewport.HideEntityIDs = hideEntityIDs2;
					viewport.ShowEntityIDs = showEntityIDs2;
					viewport.HideExternalEntityIDs = hideExternalEntityIDs2;
					viewport.ShowExternalEntityIDs = showExternalEntityIDs2;
				}
				else if (this.command == "Reset")
				{
					// With a preselection, only the selected entities (after expansion) lose their
					// overrides; without one, every override of the viewport is cleared.
					if (this.ObjectStart)
					{
						UInt32Collection hideEntityIDs3 = viewport.HideEntityIDs;
						UInt32Collection showEntityIDs3 = viewport.ShowEntityIDs;
						EntityKeySet hideExternalEntityIDs3 = viewport.HideExternalEntityIDs;
						EntityKeySet showExternalEntityIDs3 = viewport.ShowExternalEntityIDs;
						var dbEntities4 = this.selectEntity.GetEntities();
						this.IncludeSynonymousEntity(dbEntities4);
						foreach (var current4 in dbEntities4.Values)
						{
							if (((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs3).Contains(current4.ID))
							{
								((System.Collections.ObjectModel.KeyedCollection<uint, uint>)hideEntityIDs3).Remove(current4.ID);
							}
							if (((System.Collections.ObjectModel.KeyedCollection<uint, uint>)showEntityIDs3).Contains(current4.ID))
							{
								((System.Collections.ObjectModel.KeyedCollection<uint, uint>)showEntityIDs3).Remove(current4.ID);
							}
						}
						System.Collections.Generic.Dictionary<uint, DbEntities> externalEntities2 = this.selectEntity.GetExternalEntities();
						foreach (uint referenceID in externalEntities2.Keys)
						{
							var dbEntities5 = externalEntities2[referenceID];
							this.IncludeSynonymousEntity(dbEntities5);
							using (var enumerator6 = dbEntities5.Values.GetEnumerator())
							{
								while (enumerator6.MoveNext())
								{
								DbEntity current5 = enumerator6.Current;
								hideExternalEntityIDs3.Remove(referenceID, current5.ID);
								showExternalEntityIDs3.Remove(referenceID, current5.ID);
								}
							}
						}
						hideExternalEntityIDs3.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
						showExternalEntityIDs3.RemoveWhere(new System.Predicate<EntityKey>(this.IsDeletedExternalReference));
						viewport.HideEntityIDs = hideEntityIDs3;
						viewport.ShowEntityIDs = showEntityIDs3;
						viewport.HideExternalEntityIDs = hideExternalEntityIDs3;
						viewport.ShowExternalEntityIDs = showExternalEntityIDs3;
					}
					else
					{
						// Setting all four collections to null removes every hide and show
						// override at once.
						viewport.HideEntityIDs = null;
						viewport.ShowEntityIDs = null;
						viewport.HideExternalEntityIDs = null;
						viewport.ShowExternalEntityIDs = null;
					}
				}
				FlushUpdateEntities();
			}
		}

		/// <summary>
		/// Predicate for RemoveWhere. It returns true when the key's reference is not among
		/// externalIDs, or when that reference is loaded but no longer contains the entity. Keys of
		/// unloaded references are kept, because their existence cannot be checked.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsDeletedExternalReference(EntityKey key)
		{
		    if (!this.externalIDs.Contains(key.ExternalID))
		    {
		        GC.KeepAlive(this);
		        return true;
		    }
		    if (this.enabledExternalIDs.Contains(key.ExternalID) && !base.Database.ContainsEntity(key.ExternalID, key.EntityID))
		    {
		        GC.KeepAlive(this);
		        return true;
		    }
		    return false;
        }
	}
}
