/*
 * Deletes every InterimLine entity in one step, after clearing the current selection. OnInitialize
 * returns false when none are found; otherwise OnStart deletes them all, flushes the changes and
 * ends the command.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities.General;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// すべての仮線を削除する
	/// </summary>
	[ComVisible(false)]
	public class DeleteInterimLine : ValleLia.Commands.Command
	{
		private DbEntities entities;

		public DeleteInterimLine()
		{
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool OnInitialize(System.String[] cmd, System.String[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			this.entities = this.FindEntities(typeof(InterimLine));
			// Returning false here reports that there is nothing to delete.
			if(this.entities.Count <= 0)
				return false;
			return true;
		}

		public override void OnStart()
		{
			this.OperationMessage = "仮線を削除します。";

			foreach(DbEntity entity in this.entities.Values)
				entity.Delete();
			this.FlushUpdateEntities();
			CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
