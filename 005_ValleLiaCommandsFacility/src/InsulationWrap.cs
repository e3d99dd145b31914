/*
 * Applies insulation settings from an InsulationWrapPanel to facility entities picked by the user
 * or preselected before the command started. OnInitialize records whether a preselection exists
 * (ObjectStart), creates and registers the panel, and hooks its change event. Each selection
 * change or panel edit discards the pending preview with CancelUpdateEntities and runs
 * SetInsulation again. OnEnter flushes that preview as the committed edit, records panel history
 * and clears the selection. SetInsulation gathers targets with GetEntities, widens them to whole
 * containers through GetContainerEntities unless SelectedOnly is set, then writes automatic or
 * fixed thickness and recalculates static pressure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class InsulationWrap : Command
	{
		/// <summary>
		/// Holds the settings that SetInsulation reads; it stays null until OnInitialize, which is
		/// why OnChangeFlag checks it.
		/// </summary>
		private InsulationWrapPanel panel;

		/// <summary>
		/// Shared selection set from the host: the preselection when ObjectStart is true, otherwise
		/// the set that OnStart hands over as SelectItem so picks fill it.
		/// </summary>
		private SelectEntity selectEntity;

		public InsulationWrap()
		{
			// Opts into the change-flag action; OnChangeFlag below toggles the panel's
			// SelectedOnly flag.
			base.EnabledChangeFlag = true;
		}

		/// <summary>
		/// Enabled with an empty selection, so the command can start and prompt for picks, or when
		/// at least one selected entity passes IsTargetEntity; three selected entities with only
		/// the last one insulatable still enable it.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (InsulationWrap.IsTargetEntity(selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart decides whether OnStart applies at once and whether OnEnter and OnBack
			// end the command.
			this.ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			base.EnterByObjectStart = false;
			InsulationWrapPanel insulationWrapPanel = new InsulationWrapPanel();
			this.panel = insulationWrapPanel;
			base.AddPanel(insulationWrapPanel, 10);
			// With more than one preselected entity SelectedOnly is forced on, so SetInsulation
			// changes only those entities and skips the container expansion.
			if (selectEntity.Count > 1)
			{
				this.panel.SelectedOnly = true;
				this.panel.SaveSelectedOnly = false;
			}
			// Any panel edit re-runs the preview through PanelChanged and OnSelectChangedEntity.
			this.panel.PanelChanged += new EventHandler(this.PanelChanged);
			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		{
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				base.RubberColorInRubberEntities = true;
			}
			base.OperationMessage = "保温を設定する配管､ダクトを選択します";
			// A preselection is previewed immediately and no picking is set up; otherwise the
			// selection set is given to the host so user picks go into it.
			if (this.ObjectStart)
			{
				this.OnSelectChangedEntity();
				return;
			}
			base.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			// Only a set filled by picking is emptied on end; a preselection is left as it was.
			if (!this.ObjectStart)
			{
				this.selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// Drops the preview so the settings are applied once more and then flushed as a single
			// edit.
			base.CancelUpdateEntities();
			if (this.selectEntity.Count > 0)
			{
				this.SetInsulation();
				base.Invalidate();
				base.FlushUpdateEntities();
				this.selectEntity.Clear();
				this.panel.AddHistoryFromCurrent();
				// After a picked group the command stays active for the next pick; a preselection
				// ends the command here.
				if (this.ObjectStart)
				{
					base.CommandEnd();
					return;
				}
			}
			else
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// Back first undoes the last flushed apply; with nothing flushed it ends the command,
			// asking for the original objects to be reselected when it began with a preselection.
			if (base.FlushCount > 0)
			{
				base.Undo();
				return;
			}
			if (this.ObjectStart)
			{
				base.ReSelectOnEnd = true;
			}
			base.CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool flag = InsulationWrap.IsTargetEntity(entity);
			GC.KeepAlive(this);
			return flag;
		}

		public override void OnSelectChangedEntity()
		{
			// Invalidate runs even when the selection is empty, so a cancelled preview is redrawn
			// away.
			base.CancelUpdateEntities();
			if (this.selectEntity.Count > 0)
			{
				this.SetInsulation();
			}
			base.Invalidate();
		}

		public override void OnChangeFlag()
		{
			InsulationWrapPanel insulationWrapPanel = this.panel;
			if (insulationWrapPanel != null)
			{
				this.panel.SelectedOnly = !insulationWrapPanel.SelectedOnly;
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool IsTargetEntity(DbEntity entity)
		{
			// Null and non-facility entities return false, so callers can pass FindEntity results
			// straight in; a facility entity qualifies when insulation is enabled or IsNewhope is
			// true.
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null)
			{
				return false;
			}
			if (!facilityEntity.EnablePropertyInsulation && !facilityEntity.IsNewhope())
			{
				return false;
			}
			return true;
		}

		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			DbEntities dbEntity = new DbEntities();
			foreach (SelectedEntity selectedEntity in selectEntity.Items)
			{
				DbEntity entity = selectedEntity.Entity;
				SingleLine singleLine = entity as SingleLine;
				if (singleLine == null)
				{
					if (!InsulationWrap.IsTargetEntity(entity))
					{
						continue;
					}
					dbEntity.Add(selectedEntity.Entity);
				}
				else
				{
					// A SingleLine stands for the entity IDs it holds in the viewport where it was
					// picked; each ID is resolved and filtered, and IDs already collected are
					// skipped.
					List<uint> singleLineIDs = singleLine.GetSingleLineIDs(selectedEntity.Viewport.ID);
					if (singleLineIDs == null || singleLineIDs.Count == 0)
					{
						continue;
					}
					foreach (uint num in singleLineIDs)
					{
						if (dbEntity.Contains(num))
						{
							continue;
						}
						FacilityEntity facilityEntity1 = base.FindEntity(num) as FacilityEntity;
						if (!InsulationWrap.IsTargetEntity(facilityEntity1))
						{
							continue;
						}
						dbEntity.Add(facilityEntity1);
					}
				}
			}
			GC.KeepAlive(this);
			return dbEntity;
		}

		/// <summary>
		/// For each distinct ContainerID (0 is skipped), adds every node of that container that
		/// passes IsTargetEntity and is not yet present; nums ensures each container is walked
		/// once. Two picked nodes A and B of one container with a third node C give A, B, then C.
		/// </summary>
		private DbEntities GetContainerEntities(DbEntities entities)
		{
			Container container;
			DbEntities dbEntity = new DbEntities();
			List<uint> nums = new List<uint>();
			foreach (DbEntity value in entities.Values)
			{
				FacilityEntity facilityEntity = value as FacilityEntity;
				if (facilityEntity == null || facilityEntity.ContainerID == 0 || nums.Contains(facilityEntity.ContainerID))
				{
					continue;
				}
				nums.Add(facilityEntity.ContainerID);
				container = base.FindEntity(facilityEntity.ContainerID) as Container;
				if (container == null)
				{
					continue;
				}
				foreach (ContainerNode allNode in container.Nodes.GetAllNodes())
				{
					if (entities.Contains(allNode.ID) || dbEntity.Contains(allNode.ID))
					{
						continue;
					}
					FacilityEntity facilityEntity1 = base.FindEntity(allNode.ID) as FacilityEntity;
					if (!InsulationWrap.IsTargetEntity(facilityEntity1))
					{
						continue;
					}
					dbEntity.Add(facilityEntity1);
				}
			}
			// The result keeps the original entities first, followed by the added container nodes.
			DbEntities dbEntity1 = new DbEntities(dbEntity.Count + entities.Count);
			dbEntity1.Add(entities);
			dbEntity1.Add(dbEntity);
			GC.KeepAlive(this);
			return dbEntity1;
		}

		private void SetInsulation()
		{
			FacilityEntity value;
			DbEntities entities = this.GetEntities(this.selectEntity);
			if (!this.panel.SelectedOnly)
			{
				entities = this.GetContainerEntities(entities);
			}
			foreach (DbEntity dbEntity in entities.Values)
			{
				// The cast holds because every entry was added only after passing IsTargetEntity,
				// which requires a FacilityEntity.
				value = (FacilityEntity)dbEntity;
				if (this.panel.IsAutoInsulation)
				{
					// In automatic mode, entities without automatic support are skipped entirely,
					// including the display refresh.
					if (!value.EnablePropertyAutoInsulation)
					{
						continue;
					}
					value.IsAutoInsulation = true;
				}
				else
				{
					value.IsAutoInsulation = false;
					value.InsulationThickness = this.panel.InsulationThickness;
				}
				value.SetInsulationDisp(base.CurrentViewportID);
			}
			// Static pressure is recalculated once, after all entities have been changed.
			base.Calc_UpdateStaticPressure();
		}

		private void PanelChanged(object sender, EventArgs e)
		{
			this.OnSelectChangedEntity();
		}
	}
}
