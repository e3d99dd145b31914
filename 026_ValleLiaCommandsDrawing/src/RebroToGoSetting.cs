/*
 * Opens the settings dialog loaded with the tree panel, the current settings and the layouts. The
 * settings are saved back and the document marked dirty only when the dialog returns OK. The
 * command then ends at once inside OnStart.
 */
using System.Windows.Forms;

using ValleLia.Shading;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public class RebroToGoSetting : Command
	{
		public RebroToGoSetting()
		{
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			ShowDialog();
			CommandEnd();
		}
		public override void OnEnd()
		{
		}

		void ShowDialog()
		{
			RebroToGoSettingDialog dialog = new RebroToGoSettingDialog();
			dialog.EntityTreePanel = EntityTreePanel;
			dialog.Load(Settings);
			dialog.SetLayouts(Layouts, LayoutOrder);
			if(ValleLia.Application.ModalDialog.Show(dialog, "RebroToGoSettingDialog.Size.") == DialogResult.OK) {
				dialog.Save(Settings);
				SetDirty(true, false);
			}
		}
    }
}
