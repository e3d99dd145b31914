/*
 * Acts as a forwarding command: initialization always succeeds, starting it only asks the main
 * form to run Cmd.General.Figure3DCreate.CylinderVariousRR, and ending it does nothing.
 */
using System;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ２直径ｘ傾斜の円柱作図コマンド
	/// </summary>
	[ComVisible(false)]
	public class CylinderVariousCreate : ValleLia.Commands.Command
	{
		public CylinderVariousCreate()
		{
		}

		public override bool OnInitialize(System.String[] cmd, System.String[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			string cmdName = "Cmd.General.Figure3DCreate.CylinderVariousRR";
			MainForm.OnCommand(cmdName);
		}

		public override void OnEnd()
		{
		}
	}
}
