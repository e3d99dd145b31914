/*
 * Links every selected polyline to every selected paint area as an opening. The selection is
 * collected through SelectItem. When the user confirms with Enter, OnEnter sorts the selection
 * into paint areas and polylines and adds one linkage item per pair. It then flushes the entity
 * updates and clears the selection. A command started on a preselection ends after one
 * confirmation; otherwise it stays active for another round.
 */
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 塗り領域に開口を設定するテストコマンドクラス
    /// </summary>
    public class TestOpening : Command
	{
		private SelectEntity selectEntity;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TestOpening()
		{
		}

		/// <summary>
		/// コマンドの初期化を行います。
		/// </summary>
		/// <param name="cmd">起動コマンドの配列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">事前選択のオブジェクトのデータ</param>
		/// <returns>起動条件を満足し初期化が成功して起動可能な場合にはtrue、起動できない性質の起動条件の場合にはfalseを返します。</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// True only when the command starts with a preselection; OnEnter uses this to end the
			// command after the first confirmation.
			ObjectStart = (selectEntity.Count > 0);
			this.selectEntity = selectEntity;
			return true;
		}

        /// <summary>
        /// コマンドの初期状態の操作メッセージを作成します。
        /// </summary>
        public override void OnStart()
		{
			SelectItem = selectEntity;
            OperationMessage = "開口を空ける塗り領域と､開口形状として使用するポリラインを選択してください。";
		}

		/// <summary>
		/// コマンドが終了した時の処理を定義します。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// マウス操作や 「Enter」 操作で確定操作を行った時に処理を定義します。
		/// </summary>
		public override void OnEnter()
		{
			// Confirming with nothing selected ends the command instead of waiting for a
			// selection.
			if (selectEntity.Count == 0)
			{
				CommandEnd();
				return;
			}	

			OpeningToPolyfaceSolid();
			FlushUpdateEntities();
			// The selection is cleared after the flush, so a command started without a
			// preselection begins its next round empty.
			selectEntity.Clear();

			if (ObjectStart)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// 「Enter」 キーで確定操作を行う場合に、
		/// 確定操作の実行可能の状態を作成します。
		/// </summary>
		/// <param name="status">実行可能状態を設定するクラス。</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// マウス操作や 「Backspace」キー で戻し処理を行った時に処理を定義します。
		/// </summary>
		public override void OnBack()
		{
		}

		/// <summary>
		/// 「Backspace」キー で戻し処理を行う場合に、
		/// 戻し処理の実行可能の状態を作成します。
		/// </summary>
		/// <param name="status">実行可能状態を設定するクラス。</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
        /// 候補選択対象オブジェクトかのを判断します。
        /// </summary>
        /// <param name="entity">判断するオブジェクト。</param>
        /// <returns>候補選択対象オブジェクトの場合はtrueを、そうでない場合はfalseを返します。</returns>
        public override bool OnSelectingEntity(DbEntity entity)
		{
			// Uses exact type equality, so subclasses of PaintArea or Polyline cannot be picked.
			return (entity.GetType() == typeof(PaintArea) 
				|| entity.GetType() == typeof(Polyline))? true : false;
		}
		
		private void OpeningToPolyfaceSolid()
		{
			int i = 0;

			PaintArea paintArea;
			Polyline opening;

			DbEntities paintAreas = new DbEntities();
			DbEntities openings = new DbEntities();
			for (i = 0; i < selectEntity.Count;i++)
			{
				// Exact type checks again; an entity of any other type is ignored.
				if (selectEntity[i].Entity.GetType() == typeof(PaintArea)) 
				{
					paintAreas.Add(selectEntity[i].Entity);
					continue;
				}
				
				if (selectEntity[i].Entity.GetType() == typeof(Polyline)) 
				{
					openings.Add(selectEntity[i].Entity);
				}

			}

			string linkageName;

			// Builds the full cross product: for example, 2 paint areas and 3 polylines give 6
			// linkage items, and each polyline is linked to both areas under the same name.
			foreach (DbEntity se in paintAreas.Values)
			{
				paintArea = (PaintArea)se;

				foreach (DbEntity oe in openings.Values)
				{
					opening = (Polyline)oe;

					// The polyline ID keeps the names of different polylines apart within one
					// paint area.
					linkageName = "Opening." + opening.ID;
					paintArea.AddLinkageItem(linkageName,opening,null,null);

				}

			}
		}
	}
}
