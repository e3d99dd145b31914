/*
 * This command clears the current selection and opens the duct flange settings dialog modally,
 * filled from the command's Settings. It writes the values back only when the user confirms with
 * OK, then ends at once.
 */
using System.Windows.Forms;

using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Math;

using ValleLia.Forms;

using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;

using ValleLia.Entities.Facility;

using ValleLia.Drawing;

using ValleLia.Tools;

using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public class DuctFlangeSetting : Command
	{
		public
		DuctFlangeSetting()
		{
		}

		public override bool
		OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			return true;
		}

		public override void
		OnStart()
		{
			DuctFlangeSettingDialog dlg = new DuctFlangeSettingDialog();

			dlg.LoadSetting(base.Settings);

			// Cancelling leaves Settings untouched.
			if(ModalDialog.Show(dlg)==DialogResult.OK)
			{
				dlg.SaveSetting(base.Settings);
			}

			// The command ends whichever way the dialog was closed.
			base.CommandEnd();
		}

		public override void
		OnEnd()
		{
		}

		public override void
		OnModeChanged()
		{
		}
	}
}
