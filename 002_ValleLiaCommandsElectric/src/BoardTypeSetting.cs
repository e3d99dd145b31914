/*
 * A command that shows BoardTypeSettingDialog on copies of the board type setting and the board
 * management info. On OK, it writes the edited board type setting into the
 * ElectricBoardTypeSetting entity, creating that entity if none is found. The dialog's window size
 * is restored from, and saved to, the same parameter key around the modal call.
 */
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤種別を設定するコマンド
	/// </summary>
	public class BoardTypeSetting : ElectricCommand
	{
		public BoardTypeSetting()
		{
		}

		private DialogResult BoardTypeSettingConfigure(Control parent)
		{
			// Clones are passed, so cancelling leaves the command's settings untouched.
			ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting = base.ElectricBoardTypeSetting.Clone();
			ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = base.ElectricBoardManagementInfo.Clone();
			BoardTypeSettingDialog boardTypeSettingDialog = new BoardTypeSettingDialog(boardTypeSetting, boardManagementInfo);
			boardTypeSettingDialog.AcquireParameters(this);

			string paramName = "Cmd.Electric.BoardTypeSettingDialog.Size";
			// Restores the saved size before the dialog is shown.
			Parameters.GetWindowSize(paramName, boardTypeSettingDialog);


			DialogResult result = ModalDialog.Show(boardTypeSettingDialog, parent);
			if (result == DialogResult.OK)
			{
				ValleLia.Entities.Facility.ElectricBoardTypeSetting electricBoardTypeSettingEntity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)base.FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
				// Created when absent, so a confirmed edit still has an entity to store into.
				if (electricBoardTypeSettingEntity == null)
					electricBoardTypeSettingEntity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)base.CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
				_ = electricBoardTypeSettingEntity.Settings;

				ValleLia.Tools.ElectricBoardTypeSetting settings = boardTypeSettingDialog.BoardTypeSetting;
				electricBoardTypeSettingEntity.Set(settings);

				// Dialog parameters are written back only on OK.
				boardTypeSettingDialog.UpdateParameters(this);

				base.FlushUpdateEntities();
			}

			string paramName2 = "Cmd.Electric.BoardTypeSettingDialog.Size";
			// Saved whether or not the dialog ended with OK, so the size the user chose is kept
			// either way.
			Parameters.SetWindowSize(paramName2, boardTypeSettingDialog);

			return result;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			// The returned DialogResult is not used; CommandEnd follows whatever the dialog
			// returned.
			BoardTypeSettingConfigure((object)this as Control);

			CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
