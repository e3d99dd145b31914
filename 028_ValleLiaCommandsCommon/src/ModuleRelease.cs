/*
 * Breaks modules apart. OnCommandStatus offers the command when nothing is selected or when every
 * selected entity passes CanSelectEntity. OnStart puts the selection into read mode. Each time the
 * selection changes and is not empty, Release runs on it: base entities first get ReleaseModule,
 * then every selected entity's ModuleID is set to zero, and SingleLineResettingContainer receives
 * the selection's entities. The changes are then flushed and the selection is cleared. A command
 * started with a preselection ends after that first release. Otherwise it stays open for more
 * picks, and Back undoes flushed releases one step at a time.
 */
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class ModuleRelease:Command
	{
		#region private readonly

		/// <summary>選択クラスです</summary>
		private SelectEntity selectEntity;

		/// <summary>オプションコマンドです</summary>
		private string mode;
		#endregion

		#region Method

		/// <summary>分解用アクティブ状態更新処理</summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">オプションコマンド</param>
		/// <param name="database">データベース</param>
		/// <param name="selectEntity">選択</param>
		/// <param name="status">状態</param>
		public static void OnCommandStatus(string[] cmd,string[] args,Database database,SelectEntity selectEntity,CommandStatus status)
		{
			// Enabled by default; only a non-empty selection can turn it off.
			status.Enabled=true;
			if (selectEntity.Count>0)
			{
				string mode=null;

				if (cmd.Length>3)
				{
					mode=cmd[3];
				}

				status.Enabled=true;

				foreach (SelectedEntity selected in selectEntity.Items)
				{
					// One entity that fails the check disables the command. For example, a module
					// together with one plain entity gives false.
					if (!CanSelectEntity(mode,selected.Entity,database))
					{
						status.Enabled=false;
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
			// Records whether the command began with a preselection; OnSelectChangedEntity uses
			// this to decide whether to end after the first release.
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

			selectEntity.SelectMode=SelectEntity.SelectModeFlags.Read;
			SelectItem=selectEntity;

			// オペレーションフィールドにヘルプメッセージ設定
			SetOperationMessage();
		}

		/// <summary>終了の前処理</summary>
		public override void OnEnd()
		{
		}

		/// <summary>リターンキー入力時の処理</summary>
		public override void OnEnter()
		{
			// Releases are already flushed as each selection changes, so Enter only ends the
			// command.
			CommandEnd();
		}

		/// <summary>Enterキーの利用状態取得</summary>
		/// <param name="status">Enterキーの利用状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled=true;
		}

		/// <summary>1つ戻る場合の処理</summary>
		public override void OnBack()
		{
		    // A positive FlushCount means at least one release was flushed during this command, so
		    // Back undoes it. When there is none left, Back ends the command.
		    if (FlushCount>0)
		    {
		        Undo();
		    }
			else
			{
			    CommandEnd();
			}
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
			bool result=CanSelectEntity(mode,entity, Database);

			return result;
		}

		/// <summary>エンティティ選択変更時の処理</summary>
		public override void OnSelectChangedEntity()
		{
			if (selectEntity.Count>0)
			{
				// Release works on the current selection, and it is flushed before the selection
				// is cleared.
				Release();

				FlushUpdateEntities();
				// Clearing the selection keeps the next pick from releasing the same entities
				// again.
				selectEntity.Clear();

				// 図形選択開始時は図形を選択したら直ぐに終了
				if (ObjectStart)
				{
					CommandEnd();
				}
			}
		}

		/// <summary>分解する</summary>
		private void Release()
		{
			// 親を解除
			foreach (SelectedEntity selected in selectEntity.Items)
			{
				// Base entities run ReleaseModule in this first pass, while every selected entity
				// still carries its ModuleID.
				Entity entity=selected.Entity as Entity;
				if (entity!=null&&entity.IsModuleBase)
				{
					entity.ReleaseModule();
				}
			}

			// モジュールを解除
			foreach (SelectedEntity selected in selectEntity.Items)
			{
				Entity entity=selected.Entity as Entity;
				// Selected items that are not Entity instances fail the cast and are skipped in
				// both passes.
				if (entity!=null&&entity.ModuleID!=0)
				{
					entity.ModuleID=0;
				}
			}

			// Runs after both passes, so it sees entities whose module IDs are already zero.
			SingleLineResettingContainer(selectEntity.GetEntities());
		}

		/// <summary>オペレーションフィールドヘルプメッセージ設定</summary>
		private void SetOperationMessage()
		{
			OperationMessage="分解する配管モジュールを選択します";
		}

		/// <summary>エンティティを選択可能かどうか</summary>
		/// <param name="mode">指定のモード（オプション）</param>
		/// <param name="entity">エンティティ</param>
		/// <param name="databese">データベース</param>
		/// <returns>true:選択可能 false:選択不可能</returns>
		private static bool CanSelectEntity(string mode, DbEntity entity, Database databese)
		{
		    // OnCommandStatus and OnSelectingEntity share this check, so the status check and the
		    // pick filter accept the same entities: modules only.
		    bool result = entity.IsModule;

			return result;
		}
		#endregion

	}
}
