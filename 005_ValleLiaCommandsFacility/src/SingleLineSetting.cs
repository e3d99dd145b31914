/*
 * Opens the single/double line setting dialog, loaded with the current setting. On OK it stores
 * the dialog values in the setting entity, creating the entity if none is found, then passes each
 * changed display option to joint, free-joint and canvas entities. The command ends whether the
 * dialog is accepted or cancelled.
 */
using System.Windows.Forms;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 単線複線可動設定用コマンド.
	/// </summary>
	public class SingleLineSetting : Command
	{
		public SingleLineSetting()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Clears the current selection.
			selectEntity.Clear();

			return true;
		}	

		public override void OnStart()
		{
			var dlg = new SingleLineSettingDialog();
			dlg.LoadSetting(base.SingleLineSetting);
			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				var entity = FindEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting)) as ValleLia.Entities.Facility.SingleLineSetting;
				if (entity == null)
				{
					entity = CreateEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting)) as ValleLia.Entities.Facility.SingleLineSetting;
				}
				ValleLia.Tools.SingleLineSetting param = entity.Get();
				// If the entity yields no setting, nothing is saved or pushed, but the command
				// still ends.
				if (param != null)
				{
					// 退避しておく
					var rsType = param.ReducerSingleType;
					var dsType = param.DuctReducerSingleType;
					var flange = param.FlangeDisplay;
					var socket = param.SocketDisplay;
					var canvas = param.CanvasDisplay;

					dlg.SaveSetting(param);
					entity.Set(param);
					
					// Gathers every joint, free joint and canvas into one list, so a single call
					// updates them all.
					var entities = FindEntities(typeof(Joint));
					entities.Add(FindEntities(typeof(FreeJoint)));
					entities.Add(FindEntities(typeof(Canvas)));
					SetSingleLineSetting(entities,
						param.ReducerSingleType != rsType,
						param.DuctReducerSingleType != dsType,
						param.FlangeDisplay != flange,
						param.SocketDisplay != socket,
						param.CanvasDisplay != canvas);
					// Commits the entity updates made by `SetSingleLineSetting` above.
					FlushUpdateEntities();
				}
			}
			// コマンドを終了する。
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		public override void OnModeChanged()
		{
		}
	}
}
