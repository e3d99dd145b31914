/*
 * Starts cube creation by passing a fixed command string to the main form's command dispatcher;
 * initialization always succeeds, and ending does nothing.
 */
using ValleLia.Entities;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Commands;

namespace ValleLia.Commands.General {
	public class CubeCreate : Command {

		public CubeCreate() {
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			return true;
		}

		/// <summary>
		/// 直方体作成	
		/// </summary>
		public override void OnStart() {
			string cmd;

            cmd = "Cmd.General.Figure3DCreate.Cube";
            MainForm.OnCommand(cmd);

		}


        public override void OnEnd() {
		}
	}
}
