/*
 * Lets the user pick two points on a facility route to mark an interval for the head (lifting
 * height) calculation or, when args[1] is "StaticPressure", the static pressure calculation.
 * OnInitialize chooses the mode and subscribes two simulation-panel events that end the command,
 * and OnEnd removes them again. After the first pick, the volume data is recalculated for a
 * preview. After the second pick, the current interval set is cloned onto a stack, the new
 * interval is computed between the two picks and the panel list is refreshed. Back pops the stack
 * to restore the previous set, or ends the command once the stack is empty.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Tools;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands.Facility
{

	public class CalcSelectRoute : Command
	{
		private SelectEntity selectEntity;

		private DbEntities entities;

		private bool staticPressureMode;

		/// <summary>
		/// Holds the delegate added in OnInitialize so that OnEnd can remove the same handler.
		/// </summary>
		private EventHandler eventBak;

		private EventHandler eventBakForSelRoute;

		/// <summary>
		/// Undo snapshots of the lifting-height set, one per interval added. Created lazily in
		/// PushStack, so it stays null until the first interval is made.
		/// </summary>
		private Stack<LiftingHeightSet> liftingHeightStack;

		private Stack<StaticPressureSet> staticPressureStack;

		/// <summary>
		/// Counts only the stack for the active mode and returns 0 while that stack has not been
		/// created.
		/// </summary>
		private int StackCount
		{
			get
			{
				if (staticPressureMode)
				{
					return (staticPressureStack != null) ? staticPressureStack.Count : 0;
				}
				return (liftingHeightStack != null) ? liftingHeightStack.Count : 0;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectModule = false;
			selectEntity.Clear();
			selectEntity.EnabledSelectGroup = false;
			selectEntity.EnabledSelectRange = false;
			// Anything other than exactly "StaticPressure" in args[1], including a missing
			// argument, selects lifting-height mode. args[0] is not looked at.
			staticPressureMode = (args.Length > 1 && args[1] == "StaticPressure");
			EventHandler value = (EventHandler)SelectButtonClicked;
			eventBak = value;
			base.SimulationPanel.SimulationSelectButtonClicked += value;
			EventHandler value2 = (EventHandler)SelRouteCommandEnd;
			eventBakForSelRoute = value2;
			base.SimulationPanel.SimulationSelRouteCommandEnd += value2;
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = ((!staticPressureMode) ? "Choose section to calculate head." : "Choose section to calculate static pressure.");
			if (!ObjectStart)
			{
				base.SelectItem = selectEntity;
			}
		}

		public override void OnEnd()
		{
			selectEntity.Clear();
			EventHandler value = eventBak;
			base.SimulationPanel.SimulationSelectButtonClicked -= value;
			EventHandler value2 = eventBakForSelRoute;
			base.SimulationPanel.SimulationSelRouteCommandEnd -= value2;
			base.SimulationPanel.SimulationSetSelRouteButtonChecked(value: false);
		}

		public override void OnModeChanged()
		{
			selectEntity.Clear();
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
			// When snapshots exist, Back undoes the last interval and leaves the command running.
			// PopStack's return value can be ignored here because StackCount was already checked.
			if (StackCount > 0)
			{
				PopStack();
				Invalidate();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Only facility entities that belong to a container (ContainerID not 0) can be picked.
			// Static pressure mode accepts only ducts and machines. Head mode accepts anything
			// except ducts and electric entities.
			if (((object)(entity as FacilityEntity)) != null && ((FacilityEntity)entity).ContainerID != 0)
			{
				if (staticPressureMode)
				{
					if (!((FacilityEntity)entity).IsDuct() && !((FacilityEntity)entity).IsMachine())
					{
						return false;
					}
					return true;
				}
				if (((FacilityEntity)entity).IsDuct())
				{
					return false;
				}
				if (((FacilityEntity)entity).IsElectric())
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public override void OnSelectChangedEntity()
		{
			// A total of one means only the first end has been picked, so only the preview is
			// updated. Any other total is treated as a completed pair.
			if (selectEntity.TotalCount == 1)
			{
				UpdateVolumeData(rubber: true);
				return;
			}
			// The snapshot is taken before the interval is applied, so the matching Back restores
			// the set as it was before this pair.
			PushStack();
			if (staticPressureMode)
			{
				SetStaticPressureInterval();
				base.SimulationPanel.SimulationUpdateList(true);
			}
			else
			{
				SetLiftingHeightInterval();
				base.SimulationPanel.SimulationUpdateList(true);
			}
			selectEntity.Clear();
		}

		/// <summary>
		/// Expands the selection into database entities. A SingleLine is replaced by the entities
		/// it draws in the picked viewport, and a machine is replaced by the entities on its
		/// container node's connected nodes. Other facility entities are added as they are. Only
		/// the single-line branch checks Contains before adding.
		/// </summary>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			DbEntities dbEntities = new DbEntities();
			foreach (SelectedEntity item in selectEntity.Items)
			{
				if (((object)item.Entity).GetType() == typeof(SingleLine))
				{
					List<uint> singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
					if (singleLineIDs != null)
					{
						foreach (uint item2 in singleLineIDs)
						{
							if (!dbEntities.Contains(item2))
							{
								DbEntity dbEntity = FindEntity(item2);
								if (dbEntity != null)
								{
									dbEntities.Add(dbEntity);
								}
							}
						}
					}
				}
				else
				{
					FacilityEntity facilityEntity = item.Entity as FacilityEntity;
					if (facilityEntity != null)
					{
						if (facilityEntity.IsMachine())
						{
							ContainerNode containerNode = facilityEntity.GetContainerNode();
							if (containerNode != null)
							{
								for (int i = 0; i < containerNode.NodeCount; i++)
								{
									// A node ID of 0 marks an unconnected port, so it is skipped.
									if (containerNode.get_Node(i).ID != 0)
									{
										dbEntities.Add(FindEntity(containerNode.get_Node(i).ID));
									}
								}
							}
						}
						else
						{
							dbEntities.Add(item.Entity);
						}
					}
				}
			}
			return dbEntities;
		}

		private void UpdateVolumeData(bool rubber)
		{
			CancelUpdateEntities();
			// The expanded set is also kept in the entities field. CancelUpdateEntities and
			// FlushUpdateEntities bracket the recalculation.
			DbEntities dbEntities = entities = GetEntities(selectEntity);
			if (staticPressureMode)
			{
				Calc_UpdateVolumeData(CalcType.StaticPressure, dbEntities);
			}
			else
			{
				Calc_UpdateVolumeData(CalcType.Lift, dbEntities);
			}
			FlushUpdateEntities();
		}

		private void SetLiftingHeightInterval()
		{
			List<SelectedEntity> totalSelectedEntityList = selectEntity.GetTotalSelectedEntityList();
			if (totalSelectedEntityList.Count < 2)
			{
				return;
			}
			FacilityEntity facilityEntity = totalSelectedEntityList[0].Entity as FacilityEntity;
			FacilityEntity facilityEntity2 = totalSelectedEntityList[1].Entity as FacilityEntity;
			facilityEntity = ExchangeSingleLine(facilityEntity);
			facilityEntity2 = ExchangeSingleLine(facilityEntity2);
			// Both ends must resolve to real entities of the same ExternalID and ContainerID.
			// Otherwise the pair is ignored without any message.
			if (facilityEntity != null && facilityEntity2 != null && facilityEntity.ExternalID == facilityEntity2.ExternalID && facilityEntity.ContainerID == facilityEntity2.ContainerID)
			{
				ContainerNode containerNode = facilityEntity.ContainerNode;
				ContainerNode containerNode2 = facilityEntity2.ContainerNode;
				if (containerNode != null && containerNode2 != null)
				{
					List<ContainerNode> betweenTwoNodes = containerNode.GetBetweenNodes(facilityEntity.Database, containerNode2);
					if (betweenTwoNodes == null)
					{
						MessageBox.ShowError("Can not choose section.  Apparatus is included among section, or route may break off.");
						return;
					}
					// Each end of the path is extended outward along straight runs: non-junction
					// nodes with exactly two connections. The extension stops at null, at a
					// non-junction node with more than two connections, or at a node already in
					// the list, which keeps a closed ring from looping. A junction reached this
					// way is added and then ends the walk. Example: the path is [B,C], B has two
					// connections, and its other neighbour A is a junction. The list becomes
					// [A,B,C] and the walk stops.
					if (betweenTwoNodes.Count >= 2)
					{
						ContainerNode containerNode3 = betweenTwoNodes[0];
						ContainerNode containerNode4 = betweenTwoNodes[1];
						if (containerNode3 != null)
						{
							while (!containerNode3.Movement.IsJunction() && containerNode3.NodeCount == 2)
							{
								ContainerNode nextNode = containerNode3.GetNextNode(containerNode4);
								containerNode4 = containerNode3;
								containerNode3 = nextNode;
								if (nextNode == null || (nextNode.NodeCount > 2 && !nextNode.Movement.IsJunction()) || betweenTwoNodes.Contains(nextNode))
								{
									break;
								}
								betweenTwoNodes.Insert(0, nextNode);
								if (nextNode == null)
								{
									break;
								}
							}
						}
						// The tail is extended the same way, appending instead of prepending. The
						// pair (current, previous) is seeded from the last two entries.
						containerNode3 = betweenTwoNodes[betweenTwoNodes.Count - 1];
						containerNode4 = betweenTwoNodes[betweenTwoNodes.Count - 2];
						if (containerNode3 != null)
						{
							while (!containerNode3.Movement.IsJunction() && containerNode3.NodeCount == 2)
							{
								ContainerNode nextNode2 = containerNode3.GetNextNode(containerNode4);
								containerNode4 = containerNode3;
								containerNode3 = nextNode2;
								if (nextNode2 == null || (nextNode2.NodeCount > 2 && !nextNode2.Movement.IsJunction()) || betweenTwoNodes.Contains(nextNode2))
								{
									break;
								}
								betweenTwoNodes.Add(nextNode2);
								if (nextNode2 == null)
								{
									break;
								}
							}
						}
					}
					// If the path has fewer than two nodes, it is passed on without extension. The
					// document is marked dirty before the head is recalculated.
					Calc_SetLiftingHeightInterval(base.CurrentLiftingHeightSet, facilityEntity.Database, betweenTwoNodes, true);
					((Document)(object)base.Document).SetDirtyOfCalculations();
					Calc_UpdateLiftingHeight();
				}
			}
		}

		private void SetStaticPressureInterval()
		{
			List<SelectedEntity> totalSelectedEntityList = selectEntity.GetTotalSelectedEntityList();
			if (totalSelectedEntityList.Count < 2)
			{
				return;
			}
			// Static pressure mode needs an existing current set. PushStack skips its snapshot
			// under the same condition.
			if (base.CurrentStaticPressureSet == null)
			{
				return;
			}
			FacilityEntity facilityEntity = totalSelectedEntityList[0].Entity as FacilityEntity;
			FacilityEntity facilityEntity2 = totalSelectedEntityList[1].Entity as FacilityEntity;
			facilityEntity = ExchangeSingleLine(facilityEntity);
			facilityEntity2 = ExchangeSingleLine(facilityEntity2);
			if (facilityEntity != null && facilityEntity2 != null && facilityEntity.ExternalID == facilityEntity2.ExternalID && facilityEntity.ContainerID == facilityEntity2.ContainerID)
			{
				ContainerNode containerNode = facilityEntity.ContainerNode;
				ContainerNode containerNode2 = facilityEntity2.ContainerNode;
				if (containerNode != null && containerNode2 != null)
				{
					List<ContainerNode> list = Calc_GetIntervalNodes(facilityEntity.Database, containerNode, containerNode2);
					if (list == null)
					{
						MessageBox.ShowError("Can not choose section.  Apparatus is included among section, or route may break off.");
						return;
					}
					// Every entity already in one of the current set's intervals is keyed by
					// (ExternalID, ID), and the set is handed to Calc_ExpandNodes along with the
					// new node list.
					Dictionary<EntityKey, bool> dictionary = new Dictionary<EntityKey, bool>();
					for (int i = 0; i < base.CurrentStaticPressureSet.IntervalCount; i++)
					{
						foreach (uint id in base.CurrentStaticPressureSet.get_Interval(i).IDs)
						{
							dictionary[new EntityKey(base.CurrentStaticPressureSet.get_Interval(i).ExternalID, id)] = true;
						}
					}
					Calc_ExpandNodes(facilityEntity.Database, list, dictionary);
					Calc_SetStaticPressureInterval(base.CurrentStaticPressureSet, facilityEntity.Database, list, true);
					((Document)(object)base.Document).SetDirtyOfCalculations();
					Calc_UpdateStaticPressure();
				}
			}
		}

		/// <summary>
		/// Maps a picked SingleLine to the real entity on it. In static pressure mode, a duct or
		/// pipe qualifies; in head mode, only a pipe does. The first qualifying ID in OnLineIDs
		/// wins, and null is returned when none qualifies. Because the check is for the exact type,
		/// subclasses of SingleLine are returned unchanged.
		/// </summary>
		private FacilityEntity ExchangeSingleLine(FacilityEntity fent)
		{
			if (fent == null)
			{
				return null;
			}
			if (((object)fent).GetType() != typeof(SingleLine))
			{
				return fent;
			}
			SingleLine singleLine = (SingleLine)fent;
			for (int i = 0; i < singleLine.OnLineIDs.Count; i++)
			{
				if (staticPressureMode)
				{
					Duct duct = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]) as Duct;
					if (duct != null)
					{
						return duct;
					}
					Pipe pipe = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]) as Pipe;
					if (pipe != null)
					{
						return pipe;
					}
					continue;
				}
				Pipe pipe2 = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]) as Pipe;
				if (pipe2 != null)
				{
					return pipe2;
				}
			}
			return null;
		}

		private void SelectButtonClicked(object sender, EventArgs e)
		{
			CommandEnd();
		}

		private void SelRouteCommandEnd(object sender, EventArgs e)
		{
			CommandEnd();
		}

		private void PushStack()
		{
			if (staticPressureMode)
			{
				if (base.CurrentStaticPressureSet == null)
				{
					return;
				}
				if (staticPressureStack == null)
				{
					staticPressureStack = new Stack<StaticPressureSet>();
				}
				// A clone is pushed rather than the live set, because the set is changed in place
				// afterwards.
				staticPressureStack.Push(base.CurrentStaticPressureSet.Clone());
			}
			else
			{
				if (liftingHeightStack == null)
				{
					liftingHeightStack = new Stack<LiftingHeightSet>();
				}
				liftingHeightStack.Push(base.CurrentLiftingHeightSet.Clone());
			}
		}

		/// <summary>
		/// Restores by copying into the existing current set object, so holders of that object see
		/// the restored contents. The rubber is cleared first, and the panel list is refreshed only
		/// when something was popped.
		/// </summary>
		private bool PopStack()
		{
			base.SimulationPanel.SimulationClearRubber();
			if (staticPressureMode)
			{
				if (staticPressureStack != null && staticPressureStack.Count != 0)
				{
					StaticPressureSet staticPressureSet = staticPressureStack.Pop();
					base.CurrentStaticPressureSet.Copy(staticPressureSet);
				}
				else
				{
					return false;
				}
			}
			else if (liftingHeightStack != null && liftingHeightStack.Count != 0)
			{
				LiftingHeightSet liftingHeightSet = liftingHeightStack.Pop();
				base.CurrentLiftingHeightSet.Copy(liftingHeightSet);
			}
			else
			{
				return false;
			}
			base.SimulationPanel.SimulationUpdateList(true);
			return true;
		}
	}
}
