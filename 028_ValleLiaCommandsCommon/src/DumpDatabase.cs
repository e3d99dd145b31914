/*
 * Lists database entities in a panel for inspection and lets the user open one or delete some.
 * OnInitialize fills the panel from the current selection, or from FindEntities when nothing is
 * selected, and wires the panel's events. OnStart then shows the panel. Double-clicking an entry
 * starts the DumpEntity command for that entry's ID, and closing the panel or pressing Enter ends
 * the command.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Common
{
	public class DumpDatabase : Command
	{
		private DumpDatabasePanel panel;
		private SelectEntity selectEntity;

		public DumpDatabase() : base()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ValleLia.Databases.DbEntities entities = selectEntity.GetEntities();
			// The selection is read and then cleared, so the entities it held are kept only in the
			// panel's list.
			selectEntity.Clear();

			this.selectEntity = selectEntity;
			this.panel = new DumpDatabasePanel();
			if (entities != null && entities.Count != 0)
			{
				this.panel.Entities = entities;
			}
			else
			{
				this.panel.Entities = this.FindEntities();
			}
			this.panel.DoubleClick += ExecDumpEntityCommand;
			this.panel.DeleteEntity += DeleteEntity;
			this.panel.Closed += CloseDialog;
			this.panel.PartsSheets = CachePartsSheets;

			return true;
		}

		public override void OnStart()
		{
			panel.Show(ValleLia.Application.MainForm);
			panel.AcquireParameters();
			GC.KeepAlive(this);
		}

		public override void OnEnd()
		{
			DumpDatabasePanel panel = this.panel;
			if (panel != null)
			{
				panel.Close();
			}
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// When the panel asks for it, the entities chosen in the list become the selection
			// left after the command ends.
			if (panel.SelectEntityByEnd == true)
			{
				this.ReSelectOnEnd = true;
				DumpDatabasePanel panel = this.panel;
				selectEntity.Add(panel.GetSelectedEntities(), CurrentLayout, CurrentViewport);
			}
			CommandEnd();
		}
		private void ExecDumpEntityCommand(object sender, EventArgs e)
		{
			DumpDatabasePanel panel = this.panel;
			ValleLia.Application.MainForm.OnCommand("Cmd.Common.DumpEntity|" + panel.ID);
			GC.KeepAlive(this);
		}
		private void DeleteEntity(object sender, EventArgs e)
		{
			List<uint> ids = this.panel.IDs;
			if (ids != null && ids.Count > 0)
			{
				// IDs with no matching entity are skipped.
				for (int i = 0; i < ids.Count; ++i)
				{
					Databases.DbEntity entity = FindEntity(ids[i]);
					if (entity != null)
					{
						entity.Delete();
					}
				}
				// Deletions are flushed and the rubber redrawn before the list is rebuilt, so
				// deleted entities no longer appear.
				FlushUpdateEntities();
				SetRedrawRubber();
				this.panel.Entities = FindEntities();
				this.panel.UpdateList();
			}
			GC.KeepAlive(this);
		}

		void CloseDialog(object sender, EventArgs e)
		{
			panel.UpdateParameters();
			// Clearing the field makes a later OnEnd skip closing a panel that is already closed.
			panel = null;
			CommandEnd();
		}
	}
}
