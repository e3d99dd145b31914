/*
 * Command that, when started, hands the main form the cylinder 3D-figure command string;
 * initialization always succeeds and ending does nothing.
 */
using ValleLia.Primitives;

namespace ValleLia.Commands.General {
	public class CubeCylinderCreate : Command {
		public CubeCylinderCreate()
			: base() {
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			return true;
		}
		public override void OnStart() {
			// 立体作図パネル を表示する
			ValleLia.Application.MainForm.OnCommand("Cmd.General.Figure3DCreate.CubeCylinder");
		}
		public override void OnEnd() {
		}
	}
}
