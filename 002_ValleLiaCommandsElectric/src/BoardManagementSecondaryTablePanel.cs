/*
 * Shows and edits, in a grid, the secondary table of the board whose ID is in selectedBoardID,
 * looked up each time through boardManagementInfo. The constructor stores the shared info objects,
 * builds the value lists later used for column setup, and hides every editing control when
 * viewerMode is set. The properties map grid row indexes straight onto table row indexes, so grid
 * and table rows must stay in the same order. CircuitNumberInfo and SelectedCircuitNumberInfo
 * share one ElectricCircuitNumberInfoEx instance, and reading the latter overwrites what the
 * former returns.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Owning panel; the constructor reads its Debug flag to decide whether debugParentLabel is
		/// shown.
		/// </summary>
		private BoardManagementPanel boardManagementPanel;

		//
		// テーブル情報
		private ElectricBoardManagementInfo boardManagementInfo;                        // 編集対象の板盤情報
		private ElectricMainLineManagementInfo mainLineManagementInfo;                  // 編集対象の幹線情報

		/// <summary>
		/// Supplies the display names for circuitTypeValueList.
		/// </summary>
		private ElectricCircuitTypeSetting circuitTypeSetting;

		//
		// 選択板盤情報
		private uint selectedBoardID;                                                   // 選択板盤のID

        private ValueList circuitTypeValueList;            // 回路タイプのValueList
        private ValueList circuitNumberSubScriptValueList; // 回路番号上付き文字のValueList
        private ValueList phaseTypeValueList;              // 相のValueList
        private ValueList voltageTypeValueList;            // 電圧タイプのValueList
		private ValueList constructionSectionTypeValueList;		// 工事区分のValueList

		/// <summary>
		/// ビューワーモードの場合はtrue
		/// ビューワーモードでは読み取り専用、列の追加削除ができずソートも有効にならない
		/// </summary>
		private bool viewerMode;

		/// <summary>
		/// スキップイベントフラグ
		/// </summary>
		private bool skipEvent;

		/// <summary>
		/// 編集セル
		/// </summary>
		private ElectricBoardManagementSecondaryTableCell editingTableCell;

		/// <summary>
		/// SelectionChangedイベントのスキップフラグ
		/// </summary>
		private bool skipSelection;

		/// <summary>
		/// 板盤区分IDを記憶する
		/// </summary>
		private uint boardClassificationID;

		/// <summary>
		/// Created once in the constructor and never replaced; both circuit number properties hand
		/// out this same object.
		/// </summary>
		private ElectricCircuitNumberInfoEx circuitNumberInfo;	// 回路番号情報

		public BoardManagementSecondaryTablePanel(BoardManagementPanel boardManagementPanel, bool viewerMode, ElectricBoardManagementInfo boardManagementInfo, ElectricMainLineManagementInfo mainLineManagementInfo, ElectricCircuitTypeSetting circuitTypeSetting)
		{
			// Stays false if anything in the try block throws, so the finally block disposes the
			// half-built control before the exception propagates.
			bool success = false;

            try
			{
				//
				// 初期コンポーネント作成
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				this.boardManagementPanel = boardManagementPanel;

				this.boardManagementInfo = boardManagementInfo;
				this.mainLineManagementInfo = mainLineManagementInfo;
				this.viewerMode = viewerMode;
				this.circuitTypeSetting = circuitTypeSetting;

				circuitNumberInfo = new ElectricCircuitNumberInfoEx();

				//
				// 各内容のバリューリストを作っておく
				// 各列をセットアップするときに使う
				//
				string value;
				circuitTypeValueList = new ValueList();
				// One entry per ElectricCircuitType value: the display text comes from
				// circuitTypeSetting, the stored value is the enum name as a string.
				foreach (ElectricCircuitType circuitType in Enum.GetValues(typeof(ElectricCircuitType)))
				{
					value = circuitTypeSetting.get_Name(circuitType);
					circuitTypeValueList.Add(value, circuitType.ToString());
				}

				// Unlike the phase, voltage and construction lists, this one is built fresh with a
				// leading empty entry, so a row can have no subscript.
				circuitNumberSubScriptValueList = new ValueList();
				string list;

				//
				// 上付文字
				circuitNumberSubScriptValueList.Add("", "");
				list = "CircuitNumberSubScript";
				foreach (ValueListItem item in ValleLia.Application.ValueLists[list])
				{
					circuitNumberSubScriptValueList.Add(item.Name, item.Value);
				}

				//
				// 相
				list = "ElPhaseType";
				phaseTypeValueList = ValleLia.Application.ValueLists[list];

				// 電圧タイプ
				list = "ElVoltageType";
				voltageTypeValueList = ValleLia.Application.ValueLists[list];

				// 工事区分
				list = "ElConstructionSectionType";
				constructionSectionTypeValueList = ValleLia.Application.ValueLists[list];

				//
				//兄弟数を表示するためのラベルを配置する
				if (boardManagementPanel.Debug)
				{
					debugParentLabel.Visible = true;
				}
				// Viewer mode hides the insert, delete, move, sort and update controls, turns off
				// drag-move and drag-fill, and allows only single full-row selection.
				if (viewerMode)
				{
					//
					// 閲覧専用
					rowInsertButton.Visible = false;
					deleteButton.Visible = false;
					upButton.Visible = false;
					downButton.Visible = false;
					sortButton.Visible = false;
					dataGridView.EnabledRowsMoveInsertByDragDrop = false;
					dataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.None;
					dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
					dataGridView.MultiSelect = false;
					totalCapacityLabel.Text = "";
					totalHelpIcon.Visible = false;
					flushUpdateButton.Visible = false;
					helpIcon1.Visible = false;
				}

				GC.KeepAlive(this);

				success = true;
			}
			finally
			{
				// Reached only when the try block did not complete.
				if (!success)
				{
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使っているリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージリソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
			base.Dispose(disposing);
		}

		/// <summary>
		/// 指定した兄弟に属するテーブルを取得
		/// </summary>
		private ElectricBoardManagementSecondaryTable BoardManagementSecondaryTable
		{
			get
			{
				// Returns null when no board item matches selectedBoardID, and every caller then
				// receives null instead of a table.
				ElectricBoardManagementInfoBoardItem item = boardManagementInfo.get_BoardItem(selectedBoardID);
				{
					if (item==null)
					{
						GC.KeepAlive(this);
						return null; // 設定XMLファイルが読み込めてない？
					}
					ElectricBoardManagementSecondaryTable table = item.BoardManagementSecondaryTable;
					GC.KeepAlive(this);
					return table;
				}
			}
		}

		/// <summary>
		/// 回路番号情報
		/// </summary>
		public ElectricCircuitNumberInfoEx CircuitNumberInfo
		{
			get
			{
				return circuitNumberInfo;
			}
			set
			{
				// Copies into the existing instance, so references already handed out see the new
				// values.
				circuitNumberInfo.Copy(value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 選択行の回路番号情報を返す
		/// </summary>
		public ElectricCircuitNumberInfoEx SelectedCircuitNumberInfo
		{
			get
			{
				// Cleared first, so any early return yields at most the parent board name with the
				// other fields empty.
				circuitNumberInfo.Clear();
				ElectricBoardManagementInfoBoardItem boardItem;

				boardItem = boardManagementInfo.get_BoardItem(selectedBoardID);
				if (boardItem == null)
				{
					GC.KeepAlive(this);
					return circuitNumberInfo;
				}
				circuitNumberInfo.ParentBoardName = boardItem.Name;

				// In CellSelect mode SelectedRows is filled only when whole rows are selected; in
				// viewer mode, full-row single selection gives at most one row.
				if (dataGridView.SelectedRows.Count == 0)
				{
					GC.KeepAlive(this);
					return circuitNumberInfo;
				}

				// Grid row index is used directly as the table row index.
				ElectricBoardManagementSecondaryTableRow tableRow = BoardManagementSecondaryTable.Rows[dataGridView.SelectedRows[0].Index];
				if (tableRow == null)
				{
					GC.KeepAlive(this);
					return circuitNumberInfo;
				}

				ElectricBoardManagementSecondaryTableCell cell = null;
				ElectricBoardTypeSettingSecondaryItemInfo info = null;
				//
				// 回路番号
				//
				cell = null;
				info = null;
				// Each field is filled only if the board type defines that secondary item and the
				// row has a cell for its ItemId; otherwise the cleared value remains.
				if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberName, ref info) &&
					tableRow.TryGetCell(info.ItemId, ref cell))
				{
					circuitNumberInfo.CircuitNumberName = cell.ToString();
				}

				//
				// 回路番号上付き文字
				if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo( ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript, ref info) &&
					tableRow.TryGetCell(info.ItemId, ref cell))
				{
					circuitNumberInfo.CircuitNumberSubScript = cell.ToString();
				}

				//
				// 回路タイプ
				//
				if (boardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitType, ref info) &&
					tableRow.TryGetCell(info.ItemId, ref cell))
				{
					// The cast throws InvalidCastException if the circuit type cell is of another
					// type.
					circuitNumberInfo.CircuitType = ((ElectricBoardManagementSecondaryTableCircuitTypeCell)cell).CircuitType;
				}
				return circuitNumberInfo;
			}

		}

		/// <summary>
		/// 選択しているテーブル行を返す(個数制限なし)
		/// </summary>
		public ElectricBoardManagementSecondaryTableRow[] SelectedTableRows
		{
			get
			{
				//
				// 個数制限つきのSelectedRowのネガティブ
				// 個数制限がNGなのはフレームを挟んだ選択がとれないから

				HashSet<int> rowIndexes = new HashSet<int>();

				//
				// セルが選択されているIndexを収集
				// 新規行は除外
				foreach (DataGridViewCell cell in dataGridView.SelectedCells)
				{
					// The new-row placeholder has no table row behind it.
					if (cell.OwningRow.IsNewRow)
					{
						continue;
					}

					// Duplicates collapse: cells selected in rows 2, 2 and 5 give the set {2, 5}
					// and so two table rows.
					if (rowIndexes.Contains(cell.RowIndex) == false)
					{
						rowIndexes.Add(cell.RowIndex);
					}
				}

				//
				// テーブル行取得
				List<ElectricBoardManagementSecondaryTableRow> tableRows = new List<ElectricBoardManagementSecondaryTableRow>();
				foreach (int rowIndexe in rowIndexes)
				{
					// Indexes outside the table's row count are dropped; the result follows the
					// set's enumeration order, not necessarily grid order.
					if (0 <= rowIndexe && rowIndexe < BoardManagementSecondaryTable.Rows.Count)
					{
						tableRows.Add(BoardManagementSecondaryTable.Rows[rowIndexe]);
					}
				}

				// An empty selection gives an empty array, not null.
				ElectricBoardManagementSecondaryTableRow[] result = tableRows.ToArray();
				GC.KeepAlive(this);
				return result;
			}

		}

	}
}
