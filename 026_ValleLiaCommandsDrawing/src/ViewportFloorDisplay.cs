/*
 * Toggles floor height lines on the viewport whose ID is args[1], then flushes and ends.
 * Initialization clears the selection and fails when args[1] is missing, parses as 0 or names no
 * Viewport. OnStart therefore runs only with viewport set.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
	public class ViewportFloorDisplay : Command
	{
		private ValleLia.Entities.Drawing.Viewport viewport;

		public ViewportFloorDisplay()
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
			ValleLia.Entities.Drawing.Viewport obj = this.viewport;
			// Flipping the flag is the whole change; FlushUpdateEntities commits it before the
			// command ends.
			obj.EnabledFloorHeightLine = !obj.EnabledFloorHeightLine;
			this.FlushUpdateEntities();
			this.CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
