/*
 * Toggles the plan base point display of the viewport whose ID is the second argument, then
 * flushes and ends at once; initialization fails when the argument is missing, converts to zero or
 * names no viewport.
 */
using System;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	public class ViewportOriginDisplay : Command
	{
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			uint num;
			if (args.Length < 2 || (num = StringConvert.ToUInt32(args[1])) == 0U)
			{
				GC.KeepAlive(this);
				return false;
			}
			Viewport viewport = base.FindEntity(num) as Viewport;
			this.viewport = viewport;
			return viewport != null;
		}

		public override void OnStart()
		{
			this.viewport.EnabledPlanBasePoint = !this.viewport.EnabledPlanBasePoint;
			base.FlushUpdateEntities();
			base.CommandEnd();
		}

		public override void OnEnd()
		{
		}

		private Viewport viewport;
	}
}
