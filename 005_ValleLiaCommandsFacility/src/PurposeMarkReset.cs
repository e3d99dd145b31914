/*
 * Resets the purpose marks of selected SingleLines: each route entity on such a line has its marks
 * reset, and the line's hidden-mark state is cleared. Lines chosen before the command are
 * processed once on Enter, and then the command ends. Otherwise the user picks lines and presses
 * Enter to reset them, and the selection is cleared for another round. Back undoes after a flush,
 * or ends the command when nothing has been flushed.
 */
using System;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class PurposeMarkReset : Command
	{
		public PurposeMarkReset()
		{
		}

		//	作図オブジェクトの状況に応じたコンテキストメニュー処理はここで行う
		//	OnCommandStatus()：デザインモード（ドロー状態）の時のみ反応
		//	OnBackStatus()：デザインモード（ドロー状態）とコマンド作図中の両方で反応
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				for (int tmpNo = 0; tmpNo < selectEntity.Count; tmpNo++)
				{
					ValleLia.Entities.Facility.SingleLine singleLine = selectEntity[tmpNo].Entity as ValleLia.Entities.Facility.SingleLine;
					if (singleLine != null)
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{ status.Enabled = true; }
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//	オブジェクトが先に選択されていたら、それ以外の選択処理はスキップすること
			this.ObjectStart = (selectEntity.Count > 0);
			this.EnterByObjectStart = true;


			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectModule = false;
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.EntitySelect;
			return true;
		}

		//  Initializer から返される場合はこれは起動しない
		public override void OnStart()
		{
			this.SelectItem = this.selectEntity;
			this.OperationMessage = "単線を選択します。";
		}

		public override void OnEnd()
		{
			// A selection made before the command is left as it was; only one made inside the
			// command is cleared.
			if (!this.ObjectStart)
			{ this.selectEntity.Clear(); }


			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			this.ResetMark();

            if (this.ObjectStart)
            { this.CommandEnd(); }
            else if (this.selectEntity.Count == 0)
			{ 
				this.CommandEnd(); 
			}
            else
            { this.selectEntity.Clear(); }

			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			this.CancelUpdateEntities();

			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Limits picking to SingleLine entities.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return entity as SingleLine != null;
		}

		private void ResetMark(DbEntity dbEntity)
		{
			SingleLine singleLine = dbEntity as SingleLine;
			if (singleLine != null)
			{
				// 単線に属する複線について、赤いマークの座標をリセットする
				//    単線(SingleLine)
				//        複線(1本以上)(FacilitiesRouteLine)
				//             ・赤いマーク座標のリセット
				//            
				//    単線も複線も DbEntity になる。
				foreach (uint entityID in singleLine.OnLineIDs)
				{
					FacilityEntity entity = this.FindEntity(entityID) as FacilityEntity;

					// 複線の場合
					//         1.赤いマーク座標のリセット
					if (entity != null && entity.IsRoute() == true &&
						entity.get_ChainedItem(1) != null && entity.get_ChainedItem(2) != null)
					{
						entity.ResetPurposeMarkPoints();
					}
				}

				// Shows every mark again; DummyEdit below lets the property view pick up this
				// change.
				singleLine.MarkHide = false;
				singleLine.ClearHideMarkView();

				singleLine.DummyEdit();		//	ここでのDummyEdit()実行は、プロパティタブ・ビジュアル・「マークを非表示」状態を反映させるため

			}
			GC.KeepAlive(this);
		}

		private void ResetMark()
		{
			//	選択の終了時に全てのマーカーを表示する
            DbEntities dbEntities = selectEntity.GetEntities();
			if (dbEntities != null && dbEntities.Count != 0)
			{
				foreach (DbEntity dbEntity in dbEntities.Values)
				{
					ResetMark(dbEntity);
				}
				// One flush follows all the lines, and it happens only when at least one entity
				// was selected.
				this.FlushUpdateEntities();
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}
		}

		private SelectEntity selectEntity;
	}
}
