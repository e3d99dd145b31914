/*
 * Toggles grid display on the viewport whose ID is args[1], after clearing the selection.
 * Initialization fails when args[1] is missing, parses as 0 or names no Viewport.
 */
using ValleLia.Databases;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
	public class ViewportGridDisplay : Command
	{
		private ValleLia.Entities.Drawing.Viewport viewport;

		public ViewportGridDisplay()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			if (args.Length >= 2)
			{
				uint num = ValleLia.Math.StringConvert.ToUInt32(args[1]);
				if (num != 0u)
				{
					ValleLia.Entities.Drawing.Viewport viewport = this.FindEntity(num) as ValleLia.Entities.Drawing.Viewport;
					this.viewport = viewport;
					bool result;
					if (viewport != null)
					{
						result = true;
						return result;
					}
					result = false;
					return result;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		public override void OnStart()
		{
			// When the grid is off and no pitch has been set, it does not toggle. Instead it
			// issues the grid setting command with the viewport ID after "|" and returns without
			// flushing or calling CommandEnd.
			if (!this.viewport.EnabledGrid && this.viewport.GridPitch == 0.0)
			{
				ValleLia.Databases.DbEntity viewport = this.viewport;
				ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.ViewportGridSetting|" + viewport.ID.ToString());
				return;
			}
			ValleLia.Entities.Drawing.Viewport obj = this.viewport;
			obj.EnabledGrid = !obj.EnabledGrid;
			this.FlushUpdateEntities();
			this.CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
