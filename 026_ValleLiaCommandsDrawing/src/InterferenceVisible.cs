/*
 * Clears the selection and makes sure the interference bar is shown. It queries the main form's
 * status for "Main.InterferenceBar" and issues that command only when the bar is not checked, so
 * running it again never hides the bar. OnInitialize returns false.
 */
using System;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class InterferenceVisible : Command
	{
		//---------------------------------------
		//
		//	constructor
		//
		//---------------------------------------
		public InterferenceVisible()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 選択されている要素を解除します。 
			selectEntity.Clear();

			CommandStatus status = new CommandStatus();
			Application.MainForm.OnCommandStatus("Main.InterferenceBar", status);
			if (!status.Checked) {
				Application.MainForm.OnCommand("Main.InterferenceBar");
			}

			GC.KeepAlive(this);

			return false;
		}

		//---------------------------------------
		//
		//	OnStart / OnEnd
		//
		//---------------------------------------
		public override void OnStart()
		{
		}

		public override void OnEnd()
		{
		}
	}
}
