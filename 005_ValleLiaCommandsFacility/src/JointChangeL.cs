/*
 * Two commands that change joints through their containers and run only on a preselection:
 * OnInitialize returns false when nothing is selected. Once selection is delivered,
 * OnSelectChangedEntity applies the change, flushes, redraws, clears the selection, recalculates
 * lifting height and ends the command, because ObjectStart is always true after a successful
 * start. JointChangeLToT groups the selected entities by container and calls
 * JointChangeToJointWithCleanout on each container. JointChangeTToL collects the IDs returned by
 * GetJointwithCleanoutIDs around each selected entity and deletes them with
 * DeleteMode.TwoConnectJoint. Each class has a static CheckEntity that serves both command status
 * and the picking filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using System.Diagnostics.CodeAnalysis;

namespace ValleLia.Commands.Facility
{
	public class JointChangeLToT : Command
	{
		private SelectEntity selectEntity;

		/// <summary>
		/// Passed unchanged to every container's conversion call; set from the fourth command token
		/// in OnInitialize.
		/// </summary>
		private bool addCleanoutwithL45Elbow;

		public JointChangeLToT()
		{

		}

		/// <summary>
		/// Enabled only when some selected entity passes CheckEntity; an empty selection leaves it
		/// disabled, matching OnInitialize's refusal to start.
		/// </summary>
		public static void OnCommandStatus(Database database, SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					DbEntity entity = selectEntity[i].Entity;
					if (JointChangeLToT.CheckEntity(database, entity, ValleLia.Entities.FacilityItems.Size.GetSizeTable(database.DocumentSettings)))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			return;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool hasSelection = selectEntity.Count > 0;
			this.ObjectStart = hasSelection;
			// Returning false refuses the start when there is no preselection.
			if (!hasSelection)
			{
				bool accepted = false;
				return accepted;
			}
			this.selectEntity = selectEntity;
			this.addCleanoutwithL45Elbow = false;
			// A command of length 4 with cmd[3] set to any non-empty text turns the flag on;
			// length 3 or an empty cmd[3] leaves it off.
			if (cmd.Length > 3 && !string.IsNullOrEmpty(cmd[3]))
			{
				this.addCleanoutwithL45Elbow = true;
			}
			return true;
		}

		public override void OnStart()
		{
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				base.RubberColorInRubberEntities = true;
			}
			base.OperationMessage = "変更する要素を選択します";
			base.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Checks against the entity's own database with a size table built from the command's
			// DocumentSettings.
			bool isTarget = JointChangeLToT.CheckEntity(entity.Database, entity, ValleLia.Entities.FacilityItems.Size.GetSizeTable(base.DocumentSettings));
			GC.KeepAlive(this);
			return isTarget;
		}

		public override void OnSelectChangedEntity()
		{
			// Order matters: the change is made, flushed as the edit, redrawn, and lifting height
			// is recalculated after the joints have changed.
			if (this.selectEntity.Count <= 0)
			{
				return;
			}
			this.JointChange();
			base.FlushUpdateEntities();
			base.Invalidate();
			this.selectEntity.Clear();
			base.Calc_UpdateLiftingHeight();
			if (this.ObjectStart)
			{
				base.CommandEnd();
			}
		}

		private void JointChange()
		{
			Container container;
			// Maps each container ID to the selected entities it holds; IDs that do not resolve to
			// a Container are skipped.
			Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.selectEntity.GetEntities());
			foreach (uint key in containerEntities.Keys)
			{
				container = base.FindEntity(key) as Container;
				if (container == null)
				{
					continue;
				}
				bool addCleanout = this.addCleanoutwithL45Elbow;
				container.JointChangeToJointWithCleanout(containerEntities[key], addCleanout);
			}
			GC.KeepAlive(this);
		}



		[return: MarshalAs(UnmanagedType.U1)]
		private static bool CheckEntity(Database database, DbEntity entity, SizeTable sizetable)
		{
			// Each step must succeed or the result is false: the entity is a Joint, its Purpose
			// allows IsChangeCapParts, its Container exists and has a node for it, and
			// GetJointwithCleanoutPath returns a non-empty path for that node's parts subset and
			// the size table.
			Joint joint = entity as Joint;
			if (joint != null)
			{
				Purpose purpose = database.FindEntity(joint.PurposeID) as Purpose;
				if (purpose != null && purpose.IsChangeCapParts())
				{
					Container container = database.FindEntity(joint.ContainerID) as Container;
					if (container != null)
					{
						ContainerNode containerNode = container.Nodes.Find(entity.ID);
						if (containerNode != null)
						{
							PartsSubSet partsSubSet = database.FindEntity(containerNode.PartsSubSetID) as PartsSubSet;
							if (!string.IsNullOrEmpty(Container.GetJointwithCleanoutPath(sizetable, joint, partsSubSet, database)))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}
	}

	public class JointChangeTToL : Command
	{
		private SelectEntity selectEntity;

		public JointChangeTToL()
		{

		}

		/// <summary>
		/// Same rule as the other command's status check, using this class's CheckEntity, which
		/// needs no size table.
		/// </summary>
		public static void OnCommandStatus(Database database, SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (JointChangeTToL.CheckEntity(database, selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			return;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool hasSelection = selectEntity.Count > 0;
			this.ObjectStart = hasSelection;
			if (!hasSelection)
			{
				bool accepted = false;
				return accepted;
			}
			this.selectEntity = selectEntity;
			return true;
		}

		public override void OnStart()
		{
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				base.RubberColorInRubberEntities = true;
			}
			base.OperationMessage = "変更する要素を選択します";
			base.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnSelectChangedEntity()
		{
			if (this.selectEntity.Count <= 0)
			{
				return;
			}
			// Deletes the collected cleanout joints with TwoConnectJoint mode, then follows the
			// same flush, redraw and recalculation order as JointChangeLToT.
			base.DeleteEntities(this.GetEntities(), DeleteMode.TwoConnectJoint);
			base.FlushUpdateEntities();
			base.Invalidate();
			this.selectEntity.Clear();
			base.Calc_UpdateLiftingHeight();
			if (this.ObjectStart)
			{
				base.CommandEnd();
			}
		}

		/// <summary>
		/// For each container group, entities already collected or reported by IsModuleAroundEntity
		/// are skipped; the rest contribute the IDs around their node, each added once. Two
		/// selected joints that both return ID 42 put 42 in the result a single time.
		/// </summary>
		private DbEntities GetEntities()
		{
			Container container;
			DbEntities dbEntity = new DbEntities();
			Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.selectEntity.GetEntities());
			foreach (uint key in containerEntities.Keys)
			{
				container = base.FindEntity(key) as Container;
				if (container == null)
				{
					continue;
				}
				foreach (DbEntity value in containerEntities[key].Values)
				{
					if (dbEntity.Contains(value.ID) || container.IsModuleAroundEntity(value.ID))
					{
						continue;
					}

					List<uint> jointwithCleanoutIDs = Container.GetJointwithCleanoutIDs(container.Nodes.Find(value.ID), container.Database);
					if (jointwithCleanoutIDs == null || jointwithCleanoutIDs.Count <= 0)
					{
						continue;
					}
					for (int i = 0; i < jointwithCleanoutIDs.Count; i++)
					{
						if (dbEntity.Contains(jointwithCleanoutIDs[i]))
						{
							continue;
						}
						dbEntity.Add(base.FindEntity(jointwithCleanoutIDs[i]));
					}
				}
			}
			GC.KeepAlive(this);
			return dbEntity;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool CheckEntity(Database database, DbEntity entity)
		{
			Joint joint = entity as Joint;
			if (joint != null)
			{
				Purpose purpose = database.FindEntity(joint.PurposeID) as Purpose;
				if (purpose != null && purpose.IsChangeCapParts())
				{
					Container container = database.FindEntity(joint.ContainerID) as Container;
					if (container != null)
					{
						// A null list counts the same as an empty one; unlike the other
						// CheckEntity, no parts subset or path is consulted.
						List<uint> jointwithCleanoutIDs = Container.GetJointwithCleanoutIDs(container.Nodes.Find(entity.ID), database);

						bool hasCleanoutJoints = (jointwithCleanoutIDs == null ? false : jointwithCleanoutIDs.Count > 0);
						return hasCleanoutJoints;
					}
				}
			}
			return false;
		}
	}
}
