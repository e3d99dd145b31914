/*
 * Fits the viewport chosen by the base ViewportCommand from args and ends at once; initialization
 * succeeds only when SetStartupViewport accepts the arguments.
 */
using ValleLia.Databases;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
	public class ViewportFit : ViewportCommand
	{
		public ViewportFit()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			base.OnInitialize(cmd, args, selectEntity);
			return base.SetStartupViewport(args);
		}

		public override void OnStart()
		{
			this.ViewportFit();
			this.CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
