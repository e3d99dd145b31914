/*
 * Handles the context menu and button actions of the board management grid: creating circuit rows
 * from numbering information, passing copy, paste, insert and clear to shared helpers, collecting
 * linked entity keys for selection on the drawing, and sorting rows by items chosen in a dialog.
 * Circuit creation finds the type, number and subscript columns, then drops candidate numbers that
 * match an existing row or an earlier candidate. It then adds the remaining circuits, sets their
 * cells, registers default names, takes a backup and refreshes the management info. Sorting groups
 * each main line or circuit row with the plain rows under it, sorts only those head rows with
 * SortRowItemComparer, and moves every row into the resulting order. The nested classes hold
 * per-row values for sorting, compare circuit numbers and rows, and carry copied cell data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.General;
using System.Linq;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric {
	/// <summary>
	/// 盤管理テーブルパネル
	/// </summary>
	public partial class BoardManagementTablePanel : UserControl {
		/// <summary>
		/// 電線番号作成クリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void GetCircuitNumberStripMenuItem_Click(object sender, EventArgs e) {
			// -1 marks a column that was not found, and the branches below choose which fields to
			// compare from the indexes that are still -1.
			int typeIndex = -1;
			int numIndex = -1;
			int symbolIndex = -1;

			//インデックス取得
			for(int idx = 1; idx < dataGridView.Columns.Count; ++idx) {
				// Column 0 is skipped, and if several columns have the same system item type, the
				// last one found is kept.
				ElectricBoardTypeSettingItemInfo settingItem
					= GetBoardItemInfo(idx);
				if(settingItem.ItemType == ElectricBoardTypeSettingItemInfo.SystemItem.Type) {
					typeIndex = idx;
				} else if(
					settingItem.ItemType
					== ElectricBoardTypeSettingItemInfo.SystemItem.Number
				) {
					numIndex = idx;
				} else if(
					settingItem.ItemType
					== ElectricBoardTypeSettingItemInfo.SystemItem.SubScript
				) {
					symbolIndex = idx;
				}
			}

			//項目が必要数に満たない場合は即終了
			if(numIndex == -1) {
				// Without a number column there is nothing to compare or create, so the handler
				// ends with no change.
				return;
			}

			//番号情報リスト取得
			ElectricBoardManagementInfoBoardItem baseBoardItem = null;
			// Looks up the selected board's item so that GetCircuitNumberInfos can build the
			// candidate numbers from it.
			boardManagementInfo.TryGetBoardItem(
				selectedBoardID, ref baseBoardItem
			);
			List<ElectricCircuitNumberInfo> numberInfoList
				= GetCircuitNumberInfos(baseBoardItem);

			//作成リスト
			List<ElectricCircuitNumberInfo> createList
				= new List<ElectricCircuitNumberInfo>();

			// The four branches match the columns present (type + number + subscript, type +
			// number, number + subscript, number only), and each compares only those fields. A
			// candidate is skipped if any grid row or any earlier candidate matches it.
			if(typeIndex != -1) {
				if(symbolIndex != -1) {
					//回路種別1 + 番号2 + 記号 構造の場合
					foreach(ElectricCircuitNumberInfo circuitNumberInfo in numberInfoList) {
						//すでに登録されていれば省略
						bool isRegistered = false;

						//回路種類桁検索処理
						for(int row = 0; !isRegistered && row < dataGridView.Rows.Count; ++row) {
							// A blank type cell counts as WHITE and a blank number or subscript
							// counts as "", so empty cells are compared as those values.
							ElectricCircuitType regType = ElectricCircuitType.WHITE;
							if(dataGridView.Rows[row].Cells[typeIndex].Value != null) {
								regType
								= (ElectricCircuitType)dataGridView.Rows[row].Cells[typeIndex].Value;
							}
							string regNumber = "";
							if(dataGridView.Rows[row].Cells[numIndex].Value != null) {
								regNumber
								= dataGridView.Rows[row].Cells[numIndex].Value.ToString();
							}
							string regSymbol = "";
							if(dataGridView.Rows[row].Cells[symbolIndex].Value != null) {
								regSymbol
								= dataGridView.Rows[row].Cells[symbolIndex].Value.ToString();
							}

							if(
								circuitNumberInfo.IsEqual(
									regType,
									regNumber,
									regSymbol
								)
							) {
								// Setting the flag ends this row scan and also stops the
								// createList scan below, through the loop conditions.
								isRegistered = true;
							}
						}

						//作成リスト検索処理
						for(int index = 0; !isRegistered && index < createList.Count; ++index) {
							//重複検索
							if(
								circuitNumberInfo.IsEqual(
									createList[index].CircuitType,
									createList[index].CircuitNumberName,
									createList[index].CircuitNumberSubScript
								)
							) {
								isRegistered = true;
							}
						}
						if(!isRegistered) {
							// For example, with no matching rows and candidates R1, R1, R2, the
							// first R1 is added, the second is found in createList and skipped,
							// and R2 is added.
							createList.Add(circuitNumberInfo);
						}
					}
				} else {
					//回路種別1 + 番号2 構造の場合
					foreach(ElectricCircuitNumberInfo circuitNumberInfo in numberInfoList) {
						//すでに登録されていれば省略
						bool isRegistered = false;

						//回路種類桁検索処理
						for(int row = 0; !isRegistered && row < dataGridView.Rows.Count; ++row) {
							// Same lookup as the three-field case, but without a subscript column,
							// so only type and number decide a match.
							ElectricCircuitType regType = ElectricCircuitType.WHITE;
							if(dataGridView.Rows[row].Cells[typeIndex].Value != null) {
								regType
								= (ElectricCircuitType)dataGridView.Rows[row].Cells[typeIndex].Value;
							}
							string regNumber = "";
							if(dataGridView.Rows[row].Cells[numIndex].Value != null) {
								regNumber
								= dataGridView.Rows[row].Cells[numIndex].Value.ToString();
							}

							if(
								circuitNumberInfo.IsEqual(
									regType,
									regNumber
								)
							) {
								isRegistered = true;
							}
						}

						//作成リスト検索処理
						for(int index = 0; !isRegistered && index < createList.Count; ++index) {
							//重複検索
							if(
								circuitNumberInfo.IsEqual(
									createList[index].CircuitType,
									createList[index].CircuitNumberName
								)
							) {
								isRegistered = true;
							}
						}
						if(!isRegistered) {
							createList.Add(circuitNumberInfo);
						}
					}
				}
			} else if(symbolIndex != -1) {
				//番号2 + 記号 構造の場合
				foreach(ElectricCircuitNumberInfo circuitNumberInfo in numberInfoList) {
					//すでに登録されていれば省略
					bool isRegistered = false;

					//回路種類桁検索処理
					for(int row = 0; !isRegistered && row < dataGridView.Rows.Count; ++row) {
						// No type column here, so rows and candidates are matched on number and
						// subscript only.
						string regNumber = "";
						if(dataGridView.Rows[row].Cells[numIndex].Value != null) {
							regNumber
							= dataGridView.Rows[row].Cells[numIndex].Value.ToString();
						}
						string regSymbol = "";
						if(dataGridView.Rows[row].Cells[symbolIndex].Value != null) {
							regSymbol
							= dataGridView.Rows[row].Cells[symbolIndex].Value.ToString();
						}

						if(
							circuitNumberInfo.IsEqual(
								regNumber,
								regSymbol
							)
						) {
							isRegistered = true;
						}
					}

					//作成リスト検索処理
					for(int index = 0; !isRegistered && index < createList.Count; ++index) {
						//重複検索
						if(
							circuitNumberInfo.IsEqual(
								createList[index].CircuitNumberName,
								createList[index].CircuitNumberSubScript
							)
						) {
							isRegistered = true;
						}
					}
					if(!isRegistered) {
						createList.Add(circuitNumberInfo);
					}
				}
			} else {
				//番号1 構造の場合
				foreach(ElectricCircuitNumberInfo circuitNumberInfo in numberInfoList) {
					//すでに登録されていれば省略
					bool isRegistered = false;

					//回路種類桁検索処理
					for(int row = 0; !isRegistered && row < dataGridView.Rows.Count; ++row) {
						// Only the number decides a match in this layout.
						string regNumber = "";
						if(dataGridView.Rows[row].Cells[numIndex].Value != null) {
							regNumber
							= dataGridView.Rows[row].Cells[numIndex].Value.ToString();
						}

						if(circuitNumberInfo.IsEqual(regNumber)) {
							isRegistered = true;
						}
					}

					//作成リスト検索処理
					for(int index = 0; !isRegistered && index < createList.Count; ++index) {
						//重複検索
						if(
							circuitNumberInfo.IsEqual(
								createList[index].CircuitNumberName
							)
						) {
							isRegistered = true;
						}
					}
					if(!isRegistered) {
						createList.Add(circuitNumberInfo);
					}
				}
			}

			//リスト追加処理
			for(int index = 0; index < createList.Count; ++index) {
				//作成ID取得
				var circuitID
					= boardManagementInfo.AddCircuitItem(
						createList[index].CircuitNumberName
					);
				// The circuit is added to the management info first and then as a child row of the
				// table. Its row position is unknown here, so it is looked up by ID.
				BoardManagementTable.AddChildCircuit(circuitID);

				int rowIndex = BoardManagementTable.IndexOfCircuitRow(circuitID);

				//回路種類設定
				if(typeIndex != -1) {
					// The column Tag holds the setting item, whose ItemId selects the matching
					// cell in the table row.
					ElectricBoardTypeSettingItemInfo settingItem
						= (ElectricBoardTypeSettingItemInfo)
						dataGridView.Columns[typeIndex].Tag;
					BoardManagementTable.Rows[rowIndex].SetCellCircuitType(
						settingItem.ItemId,
						createList[index].CircuitType
					);
				}
				//記号設定
				if(symbolIndex != -1) {
					ElectricBoardTypeSettingItemInfo settingItem
						= (ElectricBoardTypeSettingItemInfo)
						dataGridView.Columns[symbolIndex].Tag;
					// The subscript is written only when a subscript column exists; the number
					// itself was already passed to AddCircuitItem.
					BoardManagementTable.Rows[rowIndex].SetCellText(
						settingItem.ItemId,
						createList[index].CircuitNumberSubScript
					);
				}

				//デフォルト名の登録
				boardManagementPanel.RegistDefaultNameForBackup(
					circuitID,
					createList[index].CircuitNumberName,
					createList[index].ParentBoardName,
					createList[index].CircuitType,
					createList[index].CircuitNumberSubScript
				);
			}

			//バックアップをとる
			boardManagementPanel.BackupBoardManagementInfo();

			//管理情報の更新
			UpdateBoardManagementInfo();

			//フォーカス移動処理
			if(0 < dataGridView.SelectedCells.Count && 0 < createList.Count) {
				//選択を解除
				dataGridView.ClearSelection();

				//グリッドビューの最後の行を取得
				int lastRow = dataGridView.Rows.Count - 1;

				//最後尾行の、番号要素へセルを移動
				dataGridView.Rows[lastRow].Cells[numIndex].Selected = true;
			}
		}

		/// <summary>
		/// 削除ボタンクリックデフォルトイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void DeleteButton_ButtonClick(object sender, EventArgs e) {
			//セルのクリア
			ClearCell();
		}

		/// <summary>
		/// コピーストリップメニュークリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void CopyToolStripMenuItem_Click(object sender, EventArgs e) {
			//セルコピー処理
			CopyCell();
		}

		/// <summary>
		/// 貼り付けストリップメニュークリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void PasteToolStripMenuItem_Click(object sender, EventArgs e) {
			//貼り付け処理
			PasteCell();
		}

		/// <summary>
		/// 行挿入ストリップメニュークリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void RowInsertToolStripMenuItem_Click(object sender, EventArgs e) {
			//行挿入処理
			InsertRows(false);
		}

		/// <summary>
		/// 削除ストリップメニュークリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e) {
			//セルのクリア
			ClearCell();
		}

		/// <summary>
		/// 完全削除ストリップメニュークリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void DeleteCompleteToolStripMenuItem_Click(
			object sender,
			EventArgs e
		) {
			//セルのクリア
			ClearCell(true);
		}

		/// <summary>
		/// 管理盤の更新ボタンクリック時イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void FlushUpdateButton_ButtonClick(object sender, EventArgs e) {
			//管理盤の更新
			boardManagementPanel.FlushUpdateBoardManagement();
		}

		/// <summary>
		/// 図面上の部品表示ボタンクリック時イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void SelectBoapelreBexToolStripMenuItem_Click(
			object sender,
			EventArgs e
		) {
			//部品キー収集処理
			ToolStripItem menuItem = sender as ToolStripItem;
			// Keys are collected only when the sender is a ToolStripItem, but the selection event
			// below is raised in every case.
			if(menuItem != null) {
				//管理盤IDリストの作成
				EntityKeys entityKeys = new EntityKeys();
				// A selected cell adds a key only if its Value is a board item cell and that board
				// item is linked to an entity.
				foreach(DataGridViewCell cell in dataGridView.SelectedCells) {
					//管理盤項目セルの取得
					ElectricBoardManagementTableBoardItemCell boardItemCell
						= cell.Value as ElectricBoardManagementTableBoardItemCell;
					// Cells of other kinds, such as plain user item cells, are ignored.
					if(boardItemCell != null) {
						//管理盤項目情報の取得
						ElectricBoardManagementInfoBoardItem boardItem
							= boardManagementInfo.BoardItem(boardItemCell.BoardID);

						//接続機器かチェック
						if(boardItem.IsLinkEntity()) {
							//リンク部品鍵追加
							entityKeys.Add(boardItem.EntityKey);
						}
					}
				}

				//ストリップメニュータグに、リンク部品キーを格納
				menuItem.Tag = entityKeys;
			}

			//部品選択要求イベント発生
			SelectBoapelreBexOnDrawingClicked?.Invoke(sender, e);
		}

		/// <summary>
		/// 並び替えボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void SortButton_ButtonClick(object sender, EventArgs e) {
			//テーブルの取得
			ElectricBoardManagementTable table = this.BoardManagementTable;
			// If the table, its board item or the board type setting info is missing, sorting ends
			// without any change.
			if(table == null) {
				return;
			}

			//項目情報と盤種構造情報の取得
			var boardItem = table.BoardItem;
			if(boardItem == null) {
				return;
			}
			var boardTypeSettingInfo = boardItem.BoardTypeSettingTypeInfo;
			if(boardTypeSettingInfo == null) {
				return;
			}

			//並び替え情報を入力するダイアログの表示
			var dialog = new BoardManagementTableRowSortDialog(
				boardManagementPanel.Command,
				boardTypeSettingInfo,
				boardClassificationID
			);
			// Parameters are loaded before the dialog is shown and written back only on OK; any
			// other result cancels the sort.
			dialog.AcquireParameters();
			if(
				ModalDialog.Show(
					dialog,
					this,
					"BoardManagementTableRowSortDialog.DialogSize"
				) == DialogResult.OK
			) {
				dialog.UpdateParameters();
			} else {
				return;
			}

			//主幹/分岐項目IDに対応する行番号へのマップの作成
			//キーに行番号を指定すると、値には当該の行から次の主幹または分岐回路行の
			//直前までの行番号のリストが関連づけられる
			Dictionary<int, List<int>> rowIndexesMap
				= new Dictionary<int, List<int>>();
			// lastHeadIndex is the most recent main line or circuit row. For example, rows 0
			// plain, 1 circuit, 2 plain, 3 plain, 4 main line give {0:[], 1:[2,3], 4:[]}. Row 0
			// becomes its own head because no head row comes before it.
			int lastHeadIndex = -1;
			foreach(var row in table.Rows) {
				UInt32 mainLineID = 0;
				UInt32 circuitID = 0;
				// A row is a head if it has either a main line ID or a circuit ID; only rows with
				// neither are attached to the previous head.
				if(!row.TryGetMainLineID(ref mainLineID)
					&& !row.TryGetCircuitID(ref circuitID)
				) {
					//主幹/分岐行ではないので、直前で見つかったヘッダ行に関連づける
					//ヘッダ行が存在しない場合は、その行自身を見出しとして扱う
					if(lastHeadIndex < 0) {
						rowIndexesMap[row.RowIndex] = new List<int>();
					} else {
						rowIndexesMap[lastHeadIndex].Add(row.RowIndex);
					}
				} else {
					//主幹/分岐行は行の見出しになる
					rowIndexesMap[row.RowIndex] = new List<int>();

					//見つかったヘッダの行番号を記録
					lastHeadIndex = row.RowIndex;
				}
			}

			//SortRowItemインスタンスの作成
			//並び替え前のDataGridViewの行を走査し、当該行の値、すなわち管理情報の
			//各項目の値を行ごとに格納したインスタンスを得る
			List<SortRowItem> sortRowItems = new List<SortRowItem>();
			// Only head rows get a SortRowItem, so the rows attached to them keep their relative
			// order and move with their head.
			foreach(DataGridViewRow row in dataGridView.Rows) {
				//見出しとなる行以外は無視する
				if(rowIndexesMap.ContainsKey(row.Index)) {
					//行に保持する値を格納するためのSortRowItemのインスタンスの作成
					//DataGridViewの行番号を指定して、SortRowItemのインスタンスを作成する
					SortRowItem sortRowItem = new SortRowItem(row.Index);

					//列を走査
					foreach(DataGridViewCell cell in row.Cells) {
						//ユーザー項目列情報の取得
						ElectricBoardTypeSettingItemInfo boardItemInfo
							= GetBoardItemInfo(cell.ColumnIndex);

						//ユーザー項目列の場合は、値を取得する
						if(boardItemInfo != null) {
							//取得した値を、列のアイテムIDをキーにして格納する
							string text = GetCellText(cell, boardItemInfo);
							// Values are keyed by the column's ItemId. Columns whose item info is
							// null are not stored and cannot take part in the comparison.
							sortRowItem.Values[boardItemInfo.ItemId] = text;
						}
					}

					//並び替え前の行情報を格納したSortRowItemのインスタンスを保持しておく
					sortRowItems.Add(sortRowItem);
				}
			}

			//並び替え
			//Sort機能を使って主幹/分岐行の並び替えを行う
			sortRowItems.Sort(
				new SortRowItemComparer(dialog.GetSortInfos())
			);

			//並び替え後の主幹/分岐行のリストに、主幹/分岐行下の行番号リストを展開する
			//-結果はDataGridViewの全体の行に対して、行番号が連続した並びになる
			List<ElectricBoardManagementTableRow> newRows
				= new List<ElectricBoardManagementTableRow>();
			// Expands each sorted head into the head followed by its attached rows. For example,
			// sorted heads 4, 1, 0 give rows 4, 1, 2, 3, 0.
			foreach(SortRowItem row in sortRowItems) {
				//この行が格納している行番号を求める
				int rowIndex = row.RowIndex;

				//主幹/分岐行を格納したリストに追加
				newRows.Add(table.Rows[rowIndex]);

				//行番号に関連する行番号のリストを反復
				foreach(int index in rowIndexesMap[rowIndex]) {
					//関連する行を格納したリストに追加
					newRows.Add(table.Rows[index]);
				}
			}

			//行番号を整数の配列でラップしたものをテーブルのMove()に渡して並び替えを行う
			for(int index = 0; index < newRows.Count; ++index) {
				// Rows are placed one at a time from front to back. RowIndex is read again at each
				// step because earlier moves change row positions.
				int[] rawRows = new int[] { newRows[index].RowIndex };
				table.Move(rawRows, index);
			}

			//管理盤ビューの更新
			boardManagementPanel.UpdateTreeView(true);

			//バックアップをとる
			boardManagementPanel.BackupBoardManagementInfo();
		}

		/// <summary>
		/// 回路番号情報比較クラス
		/// </summary>
		private class CircuitNumberComparer
			: System.Collections.Generic.IComparer<ElectricCircuitNumberInfo> {
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public CircuitNumberComparer() {
			}

			/// <summary>
			/// 比較関数
			/// </summary>
			/// <param name="item1">回路番号情報1</param>
			/// <param name="item2">回路番号情報2</param>
			public virtual int Compare(
				ElectricCircuitNumberInfo item1,
				ElectricCircuitNumberInfo item2
			) {
				//比較処理
				return StringConvert.CompareDivideNumber(
					item1.CircuitNumberName,
					item2.CircuitNumberName
				);
			}
		}

		/// <summary>
		/// テーブルビューの行の並び替えで使う項目の値を表現するクラス。
		/// </summary>
		private class SortRowItem {
			/// <summary>
			/// このインスタンスが対応していたテーブルビューの行番号を
			/// 格納する変数
			/// </summary>
			public int RowIndex;

			/// <summary>
			/// テーブルビューの行が保持しているユーザー項目の値を格納する変数
			/// （キーにはElectricBoardTypeSettingItemInfoのItemIdを、値には項目の値を格納する）
			/// </summary>
			private Dictionary<uint, string> values;

			/// <summary>
			/// インスタンスのコンストラクタ。
			/// </summary>
			/// <param name="index">テーブルビューの行番号</param>
			public SortRowItem(int index) {
				// This is the grid position before sorting, and it is used later to look up the
				// row and its attached rows in rowIndexesMap.
				RowIndex = index;
				values = new Dictionary<uint, string>();
			}

			/// <summary>
			/// テーブルビューの行が保持しているユーザー項目の値を取り出すためのプロパティ
			/// </summary>
			public Dictionary<uint, string> Values {
				get { return values; }
			}
		}

		/// <summary>
		/// ダイアログで入力された並び替え情報に従って行を比較するクラス。
		/// Item1は項目ID、Item2は並び順を表わす。
		/// 主項目から格納された順序で比較する。
		/// </summary>
		private class SortRowItemComparer
			: System.Collections.Generic.IComparer<SortRowItem> {
			/// <summary>
			/// The order of the entries is the priority order: the first entry is the primary key,
			/// and later ones only break ties.
			/// </summary>
			private List<Tuple<UInt32, SortOrder>> sortInfos;

			/// <summary>
			/// インスタンスを構築する。
			/// </summary>
			/// <param name="sortInfos">ダイアログで入力された並び替え情報</param>
			public SortRowItemComparer(List<Tuple<UInt32, SortOrder>> sortInfos) {
				this.sortInfos = sortInfos;
			}

			/// <summary>
			/// ソートを行う。
			/// </summary>
			/// <param name="x">ソートされる項目1</param>
			/// <param name="y">ソートされる項目2</param>
			/// <returns>並び替えの結果</returns>
			public virtual int Compare(SortRowItem x, SortRowItem y) {
				//ダイアログで入力された並び替え情報の主項目から順にチェック
				foreach(var sortInfo in sortInfos) {
					//現在のソート対象の項目IDとソート順序
					UInt32 currentItemId = sortInfo.Item1;
					SortOrder currentSortOrder = sortInfo.Item2;

					//現在のソート対象の項目値の取得
					string value1 = x.Values[currentItemId];
					// Every item ID in sortInfos must be present in both rows' Values, because the
					// dictionary indexer throws for a missing key.
					string value2 = y.Values[currentItemId];

					//ソート順序に従って比較
					switch(currentSortOrder) {
						// Ascending compares value1 with value2; a result of zero falls through to
						// the next sort item.
						case SortOrder.Ascending:
							//並び替えが必要なら、現在の値を返す
							int result1 = StringConvert.CompareDivideNumber(value1, value2);
							if(result1 != 0) {
								return result1;
							}
							break;

						case SortOrder.Descending:
							// Descending passes the arguments in reverse order instead of negating
							// the result.
							int result2 = StringConvert.CompareDivideNumber(value2, value1);
							if(result2 != 0) {
								return result2;
							}
							break;

						// Any other order, such as None, makes this item have no effect on the
						// comparison.
						default:
							break;
					}
				}

				//すべての項目が等しい
				return 0;
			}
		}

		/// <summary>
		/// セルコピー情報クラス
		/// </summary>
		[Serializable]
		private class CopyCellDatas {
			/// <summary>
			/// データ配列
			/// </summary>
			private List<object[]> datasList;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public CopyCellDatas() {
				// The list is created empty and exposed only through a getter, so callers fill it
				// in place.
				datasList = new List<object[]>();
			}

			/// <summary>
			/// データ参照
			/// </summary>
			public List<object[]> DatasList {
				get { return datasList; }
			}
		}
	}
}
