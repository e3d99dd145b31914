/*
 * Marks modules for editing by setting each entity's EditingModule flag. OnCommandStatus decides
 * whether the command is offered, and OnInitialize stores the selection and the mode word, which
 * is the fourth command token when there is one. In "End" mode OnStart clears the flag on every
 * entity and ends at once. Otherwise the user picks module entities and confirms with Enter.
 * OnEnter then flags every entity that shares a module ID with the selection, clears the flag on
 * the rest, flushes the changes and ends.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class ModuleEdit:Command
	{
		/// <summary>選択クラスです</summary>
		private SelectEntity selectEntity;

		/// <summary>オプションコマンドです</summary>
		private string mode;

		/// <summary>モジュール編集アクティブ状態更新処理です</summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">オプションコマンド</param>
		/// <param name="database">データベース</param>
		/// <param name="selectEntity">選択</param>
		/// <param name="status">状態</param>
		public static void OnCommandStatus(string[] cmd,string[] args,Database database,SelectEntity selectEntity,CommandStatus status)
		{
			string mode=null;

			// mode is read only when cmd has at least four tokens; otherwise it stays null, which
			// never equals "End".
			if (cmd.Length>3)
			{
				mode=cmd[3];
			}

			if (mode=="End")
			{
				// In End mode, availability follows the database's EditingModule state, whatever
				// is selected.
				status.Enabled=database.EditingModule;
			}
			else if (selectEntity.Count==0)
			{
				// With nothing selected the command is still offered, because modules can be
				// picked after it starts.
				status.Enabled=true;
			}
			else
			{
				status.Enabled=false;

				// One module is enough. For example, with three selected entities where only the
				// second is a module, the command is enabled and the loop stops at the second.
				foreach (SelectedEntity selected in selectEntity.Items)
				{
					if (selected.Entity.IsModule)
					{
						status.Enabled=true;
						break;
					}
				}
			}
		}

		/// <summary>クラスを初期化します</summary>
		/// <param name="cmd">コマンド文字列で必要なら引数部分も文字列で使用する</param>
		/// <param name="args">コマンド文字列で必要なら引数部分</param>
		/// <param name="selectEntity">選択済みの図形グループ 不要ならnull</param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
		{
			EnterByObjectStart=true;

			// ObjectStart is true when the command started with entities already selected.
			ObjectStart=(selectEntity.Count>0);

			this.selectEntity=selectEntity;

			mode=null;

			if (cmd.Length>3)
			{
				mode=cmd[3];
			}

			return true;
		}

		/// <summary>コマンド開始時点での処理 フォームは表示されません</summary>
		public override void OnStart()
		{
			// 固定色を解除
			Database.ResetEntityFixColor();

			if (mode=="End")
			{
				// Every entity in the database is cleared, not just the selected ones, before the
				// changes are flushed.
				foreach (Entity entity in get_Entities(typeof(Entity)))
				{
					entity.EditingModule=false;
				}

				FlushUpdateEntities();
				CommandEnd();
			}
			else
			{
				// The selection is set to read mode and assigned as the command's selection before
				// the help text is shown.
				selectEntity.SelectMode=SelectEntity.SelectModeFlags.Read;
				SelectItem=selectEntity;

				// オペレーションフィールドにヘルプメッセージ設定
				SetOperationMessage();
			}
		}

		/// <summary>終了の前処理</summary>
		public override void OnEnd()
		{
		}

		/// <summary>リターンキー入力時の処理</summary>
		public override void OnEnter()
		{
			// Collects the distinct nonzero module IDs in the selection. For example, entities
			// with module IDs 5, 5, 0 and 7 give {5, 7}.
			UInt32Collection moduleIDs=new UInt32Collection();

			foreach (SelectedEntity selected in selectEntity.Items)
			{
				if (selected.Entity.ModuleID!=0&&!moduleIDs.Contains(selected.Entity.ModuleID))
				{
					moduleIDs.Add(selected.Entity.ModuleID);
				}
			}

			// 編集対象設定
			foreach (Entity entity in get_Entities(typeof(Entity)))
			{
				// Every entity is assigned a value, so the previous editing set is replaced, not
				// extended. An unselected entity with module ID 7 is flagged as well.
				if (entity.ModuleID!=0&&moduleIDs.Contains(entity.ModuleID))
				{
					entity.EditingModule=true;
				}
				else
				{
					entity.EditingModule=false;
				}
			}

			FlushUpdateEntities();
			CommandEnd();
		}

		/// <summary>Enterキーの利用状態取得</summary>
		/// <param name="status">Enterキーの利用状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is always available. With an empty selection the ID set is empty, so OnEnter
			// clears the flag on all entities.
			status.Enabled=true;
		}

		/// <summary>1つ戻る場合の処理</summary>
		public override void OnBack()
		{
			// Nothing has been changed before Enter, so going back just ends the command.
			CommandEnd();
		}

		/// <summary>1つ戻る場合の利用状態取得</summary>
		/// <param name="status">1つ戻るの利用状態</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled=true;
		}

		/// <summary>コンテキストフォームが表示されたときに呼ばれます</summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>エンティティ選択時の拒否判定等 選択ENで確定しても問題ある場合に使用</summary>
		/// <param name="entity">選択したエンティティ</param>
		/// <returns>選択有効無効</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
		    // Only entities that report IsModule can be picked.
		    bool result=entity.IsModule;

			return result;
		}

		/// <summary>エンティティ選択変更時の処理</summary>
		public override void OnSelectChangedEntity()
		{
		}

		/// <summary>オペレーションフィールドヘルプメッセージ設定</summary>
		private void SetOperationMessage()
		{
			OperationMessage="編集を開始する配管モジュールを選択し、右クリックの｢確定(Enter)｣を選択します";
		}
	}
}
