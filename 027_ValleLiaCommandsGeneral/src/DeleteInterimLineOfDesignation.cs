/*
 * Deletes interim lines, taken either from the selection present when the command starts or from
 * entities the user picks afterwards. With an existing selection, OnStart deletes, flushes and
 * ends at once; otherwise it prompts the user and hands the selection to SelectItem, and each
 * Enter deletes what was picked. Only entities whose exact type is InterimLine are accepted or
 * deleted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 仮線を指定して削除
	/// </summary>
	[ComVisible(false)]
	public class DeleteInterimLineOfDesignation : ValleLia.Commands.Command
	{
		private SelectEntity selectEntity;
		public DeleteInterimLineOfDesignation()
		{
		}

		/// <summary>
		/// Enabled when the selection is empty; when something is selected, enabled only if at
		/// least one entry is an InterimLine.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = true;
			if (selectEntity.Count > 0)
			{
				status.Enabled = false;
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (selectEntity[i].Entity is InterimLine)
					{
						status.Enabled = true;
						break;
					}
				}
			}
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool OnInitialize(System.String[] cmd, System.String[] args, SelectEntity selectEntity)
		{
			this.ObjectStart = selectEntity.Count > 0;

			this.selectEntity = selectEntity;
			return true;
		}

		public override void OnStart()
		{
			if (this.ObjectStart)
			{
				this.DeleteEntity();
				this.FlushUpdateEntities();
				CommandEnd();
			}
			else
			{
				this.OperationMessage = "削除する仮線を指定します。";
				this.SelectItem = this.selectEntity;
			}
		}

		public override void OnEnd()
		{
			this.selectEntity.Clear();
		}

		public override void OnEnter()
		{
			// Pending updates are cancelled first; Enter with nothing picked ends the command,
			// otherwise the picks are deleted and the selection is cleared for the next round.
			this.CancelUpdateEntities();
			if(this.selectEntity.Count == 0)
				this.CommandEnd();
			else
			{
				this.DeleteEntity();
				this.FlushUpdateEntities();
				this.selectEntity.Clear();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
			// Back calls Undo while FlushCount is above zero and ends the command only when it is
			// zero.
			if(this.FlushCount > 0)
				this.Undo();
			else
				this.CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Uses an exact type comparison, so subclasses of InterimLine are rejected.
			if(entity.GetType() == typeof(InterimLine))
				return true;

			return false;
		}

		private void DeleteEntity()
		{
			foreach(DbEntity entity in this.selectEntity.GetEntities())
			{
				if(entity.GetType() == typeof(InterimLine))
					entity.Delete();
			}
		}
	}
}
