/*
 * Adds cells to a cell list in two selection stages: first a CellList is picked into
 * selectEntities, then the Cell entities picked into selectCells are added to it with AddCell.
 * Each change to the cell selection re-runs AddCells. Enter flushes the updates and then either
 * ends the command (when it started on a preselected entity) or returns to picking another list.
 */
using System;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 桝リストに桝を追加するクラス
	/// </summary>
	public class CellListAdd : Command
	{
		private SelectEntity selectEntities;
		private SelectEntity selectCells;
		/// <summary>
		/// The list chosen in the first stage; AddCells casts it to Chart and reads its last row
		/// height, so it must be set before cells are picked.
		/// </summary>
		private CellList entity;

		/// <summary>
		/// コマンドの実行可否更新
		/// </summary>
		/// <param name="selectEntity">機器選択</param>
		/// <param name="status">コマンドのステータス</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// Enabled when nothing is preselected, or when at least one preselected entity is a
			// CellList.
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (selectEntity[i].Entity is CellList)
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="cmd">コマンド文字列</param>
		/// <param name="args">コマンドの引数</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntities = selectEntity;
			if (selectEntity.Count > 0)
			{
				// With a preselection the command runs in object-start mode, so the first Enter
				// that adds cells also ends it.
				ObjectStart = true;
				EnterByObjectStart = false;
			}


			selectCells = new SelectEntity();
			return true;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			OperationMessage = "桝リストを指定します";
			SelectItem = selectEntities;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnEnd()
		{
			selectEntities.Clear();
			selectCells.Clear();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// モード切替処理
		/// </summary>
		public override void OnModeChanged()
		{
		}

		/// <summary>
		/// 確定処理
		/// </summary>
		public override void OnEnter()
		{
			// Enter in the cell stage adds and flushes; Enter in the list stage ends the command.
			if (SelectItem == selectCells)
			{
				AddCells();
				FlushUpdateEntities();
				selectCells.Clear();
				selectEntities.Clear();
				entity = null;

				if (ObjectStart)
				{
					CommandEnd();
				}
				else
				{
					SelectItem = selectEntities;
				}
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// 確定可能かを更新
		/// </summary>
		/// <param name="status">コマンドのステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 前の状態へ復帰
		/// </summary>
		public override void OnBack()
		{
			entity = null;
			SelectItem = selectEntities;
			selectCells.Clear();
			selectEntities.Clear();
			OperationMessage = "桝リストを指定します";
			// Back undoes the last flushed addition while one exists; otherwise it ends the
			// command.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// 復帰可能かを更新
		/// </summary>
		/// <param name="status">コマンドのステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素を選択中の処理
		/// </summary>
		/// <param name="entity">要素の情報</param>
		/// <returns>選択対象とするかどうか</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (SelectItem == selectEntities)
			{
				// Exact type comparison, so subclasses of CellList or Cell cannot be selected.
				if (entity != null && entity.GetType() == typeof(CellList))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (entity != null && entity.GetType() == typeof(Cell))
			{
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// 要素が選択された際の処理
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (SelectItem == selectEntities)
			{
				if (selectEntities.Count > 0)
				{
					CellList val = (entity = selectEntities[0].Entity as CellList);
					if (val != null)
					{
						OperationMessage = "桝リストに追加する桝を指定します";
						SelectItem = selectCells;
					}
					else
					{
						// A first selection that is not a CellList is cleared, and the command
						// stays in the list stage.
						selectEntities.Clear();
					}
				}
			}
			else
			{
				AddCells();
			}
		}

		/// <summary>
		/// コンテキストメニューが表示された際の処理
		/// </summary>
		/// <param name="contextForm">コンテキストメニュー情報</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		private void AddCells()
		{
			// Each call cancels pending entity updates and then adds the whole current cell
			// selection; with no cells selected, only the cancel happens.
			CancelUpdateEntities();
			if (selectCells.Count > 0)
			{
				// New cells take the height of the list's last row, e.g. row index 2 when RowCount
				// is 3.
				double height = ((Chart)entity).get_RowHeight(((Chart)entity).RowCount - 1);
				CellList val = entity;
				val.AddCell(height, selectCells.GetEntities());
			}

			GC.KeepAlive(this);
		}
	}
}
