/*
 * Keeps a list of filename format items in a read-only grid, edits it, and hands the edited list
 * back to the local settings. The grid is bound through a BindingSource to a private BindingList
 * of wrapper items, so the row order and the list order always match. ImportSettings fills the
 * list from a copied setting, and ExportSettings writes back only the rows whose AsSystem flag is
 * false. The add, copy and edit buttons open a modal item dialog that is given the link items and
 * every current name. Delete and row moves never touch AsSystem rows, and delete refuses the row
 * named in SelectName. UpdatePanel refreshes that name and the link items from the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ValleLia.Tools;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms
{
	/// <summary>
	/// ファイル名パネル
	/// </summary>
	public class FilenameFormatPanel : UserControl, ILocalSettingFilenameFormat
	{
		private Forms.Controls.DataGridView dataGridViewMain;
		private Forms.Controls.FlatButton flatButtonAdd;
		private Forms.Controls.FlatButton flatButtonCopy;
		private Forms.Controls.FlatButton flatButtonDelete;
		private Forms.Controls.FlatButton flatButtonEdit;
		private Forms.Controls.FlatButton flatButtonDown;
		private Forms.Controls.FlatButton flatButtonUp;
		private System.Windows.Forms.BindingSource bindingSource;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFormat;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Private copy of the settings: its Dictionary supplies link items to every item dialog,
		/// and its UserItems list is rebuilt from the grid on export.
		/// </summary>
		FilenameFormatSetting setting;
		/// <summary>
		/// Row source of the grid; every handler maps a grid row index straight to an index in this
		/// list.
		/// </summary>
		DisplayItemList displayItems;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FilenameFormatPanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			//各オブジェクトの初期化
			setting = new FilenameFormatSetting();
			displayItems = new DisplayItemList();
			// Turned off so that only the two designer columns, bound to Name and Format, appear.
			dataGridViewMain.AutoGenerateColumns = false;
			bindingSource.DataSource = displayItems;
		}

		#region デザイナー

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージリソースを破棄する場合は true</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilenameFormatPanel));
			this.dataGridViewMain = new Forms.Controls.DataGridView();
			this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.flatButtonDown = new Forms.Controls.FlatButton();
			this.flatButtonUp = new Forms.Controls.FlatButton();
			this.flatButtonAdd = new Forms.Controls.FlatButton();
			this.flatButtonCopy = new Forms.Controls.FlatButton();
			this.flatButtonDelete = new Forms.Controls.FlatButton();
			this.flatButtonEdit = new Forms.Controls.FlatButton();
			this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFormat = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewMain
			// 
			resources.ApplyResources(this.dataGridViewMain, "dataGridViewMain");
			this.dataGridViewMain.AllowDrop = true;
			this.dataGridViewMain.AllowUserToAddRows = false;
			this.dataGridViewMain.AllowUserToDeleteRows = false;
			this.dataGridViewMain.AllowUserToResizeRows = false;
			this.dataGridViewMain.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.ColumnName,
			this.ColumnFormat});
			this.dataGridViewMain.DataSource = this.bindingSource;
			this.dataGridViewMain.DisplayDisabled = false;
			this.dataGridViewMain.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewMain.Name = "dataGridViewMain";
			this.dataGridViewMain.ReadOnly = true;
			this.dataGridViewMain.RowHeadersVisible = false;
			this.dataGridViewMain.RowsDownButton = this.flatButtonDown;
			this.dataGridViewMain.RowsUpButton = this.flatButtonUp;
			this.dataGridViewMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewMain.RowsMoveInsert += new Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewMain_RowsMoveInsert);
			this.dataGridViewMain.RowsMove += new Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridViewMain_RowsMove);
			this.dataGridViewMain.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridViewMain_CellFormatting);
			this.dataGridViewMain.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewMain_CellMouseDoubleClick);
			this.dataGridViewMain.SelectionChanged += new System.EventHandler(this.DataGridViewMain_SelectionChanged);
			// 
			// flatButtonDown
			// 
			resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
			this.flatButtonDown.ButtonImageKey = "ArrowDown";
			this.flatButtonDown.FlatStyle = false;
			this.flatButtonDown.Name = "flatButtonDown";
			this.flatButtonDown.ShowImage = true;
			this.flatButtonDown.ShowText = false;
			this.flatButtonDown.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "ArrowUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ShowText = false;
			this.flatButtonUp.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAdd.ButtonClick += new System.EventHandler(this.FlatButtonAdd_ButtonClick);
			// 
			// flatButtonCopy
			// 
			resources.ApplyResources(this.flatButtonCopy, "flatButtonCopy");
			this.flatButtonCopy.FlatStyle = false;
			this.flatButtonCopy.Name = "flatButtonCopy";
			this.flatButtonCopy.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonCopy.ButtonClick += new System.EventHandler(this.FlatButtonCopy_ButtonClick);
			// 
			// flatButtonDelete
			// 
			resources.ApplyResources(this.flatButtonDelete, "flatButtonDelete");
			this.flatButtonDelete.FlatStyle = false;
			this.flatButtonDelete.Name = "flatButtonDelete";
			this.flatButtonDelete.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonDelete.ButtonClick += new System.EventHandler(this.FlatButtonDelete_ButtonClick);
			// 
			// flatButtonEdit
			// 
			resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
			this.flatButtonEdit.FlatStyle = false;
			this.flatButtonEdit.Name = "flatButtonEdit";
			this.flatButtonEdit.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonEdit.ButtonClick += new System.EventHandler(this.FlatButtonEdit_ButtonClick);
			// 
			// ColumnName
			// 
			this.ColumnName.DataPropertyName = "Name";
			resources.ApplyResources(this.ColumnName, "ColumnName");
			this.ColumnName.Name = "ColumnName";
			this.ColumnName.ReadOnly = true;
			this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnFormat
			// 
			this.ColumnFormat.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnFormat.DataPropertyName = "Format";
			resources.ApplyResources(this.ColumnFormat, "ColumnFormat");
			this.ColumnFormat.Name = "ColumnFormat";
			this.ColumnFormat.ReadOnly = true;
			this.ColumnFormat.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// FilenameFormatPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.flatButtonDown);
			this.Controls.Add(this.flatButtonUp);
			this.Controls.Add(this.flatButtonEdit);
			this.Controls.Add(this.flatButtonDelete);
			this.Controls.Add(this.flatButtonCopy);
			this.Controls.Add(this.flatButtonAdd);
			this.Controls.Add(this.dataGridViewMain);
			this.Name = "FilenameFormatPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion デザイナー

		#region ILocalSettingMode実装

		/// <summary>
		/// ローカル設定ファイルの情報の設定値のインポート
		/// </summary>
		/// <param name="data">設定値</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The link items are refreshed before the list is rebuilt, so the dictionary matches
			// the imported document and drawing properties.
			setting.Copy(data.FilenameFormatSetting);
			var system1 = data.DocumentInfoPropertySettings;
			setting.Dictionary.UpdateDocumentInfoLinkItems(system1);
			var system2 = data.DrawingInfoPropertySettings;
			setting.Dictionary.UpdateDrawingInfoLinkItems(system2);
			//表示を更新
			displayItems.Clear();
			// System items are added before user items, so a user item with the same name as an
			// AsSystem item is skipped and the system row wins; duplicate user names overwrite the
			// earlier row.
			displayItems.AddOrUpdateRange(setting.SystemItems);
			displayItems.AddOrUpdateRange(setting.UserItems);
		}

		/// <summary>
		/// ローカル設定ファイルの情報の設定値のエクスポート
		/// </summary>
		/// <param name="data">設定値</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// User items are rebuilt in grid order, so reordering rows by moves is kept; AsSystem
			// rows are left out.
			displayItems.ReflectUserItemTo(setting);
			data.FilenameFormatSetting.Copy(setting);
		}

		/// <summary>
		/// ローカル設定ファイルの情報の設定値の変更
		/// </summary>
		/// <param name="dialog">ローカル設定ファイルのダイアログ</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			// The name read here is the one that FlatButtonDelete_ButtonClick refuses to remove
			// and that sets SelectPdfAuto in edit.
			displayItems.SelectName = dialog.GetSelectedFilenameFormatName();
			setting.Dictionary.UpdateDocumentInfoLinkItems(dialog.GetDocumentInfoProperties());
			setting.Dictionary.UpdateDrawingInfoLinkItems(dialog.GetDrawingInfoProperties());
		}

		/// <summary>
		/// ローカル設定ファイルでのアクションのメッセージ
		/// </summary>
		/// <param name="args">ローカル設定ファイルの情報のアクションのメッセージの引数</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion ILocalSettingPanel実装

		#region ILocalSettingFilenameFormat実装

		/// <summary>
		/// ファイル名フォーマット名のリストを取得します
		/// </summary>
		/// <returns>リスト</returns>
		public virtual string[] GetFilenameFormatNames()
		{
			return displayItems.GetAllNames();
		}

		#endregion ILocalSettingFilenameFormat実装

		#region プライベートメソッド

		/// <summary>
		/// Copy needs exactly one selected row, edit needs exactly one non-system row, and delete
		/// needs at least one row with no AsSystem row among them; for example, two selected user
		/// rows enable only delete.
		/// </summary>
		private void UpdateButtonsState()
		{
			//選択行数
			int selectedCount = 0;
			bool isSelectedSystemItem = false;
			foreach (DataGridViewRow row in dataGridViewMain.SelectedRows)
			{
				//選択項目の中にシステム定義項目がある?
				if (displayItems.IsSystemRow(row.Index)) isSelectedSystemItem = true;
				//選択行数
				selectedCount++;
			}
			//複写
			flatButtonCopy.Enabled = (selectedCount == 1 ? true : false);
			//リネーム・編集
			flatButtonEdit.Enabled = (isSelectedSystemItem == false && selectedCount == 1 ? true : false);
			//削除
			flatButtonDelete.Enabled = (isSelectedSystemItem == false && 1 <= selectedCount ? true : false);
		}

		/// <summary>
		/// Setting CurrentCell moves the grid's current position to the row and scrolls it into
		/// view; the current column is kept when there is one, otherwise column 0 is used.
		/// </summary>
		private void SelectRowWithScroll(int rowIndex)
		{
			dataGridViewMain.Rows[rowIndex].Selected = true;
			if (dataGridViewMain.CurrentCell != null)
			{
				Point point = dataGridViewMain.CurrentCellAddress;
				dataGridViewMain.CurrentCell = dataGridViewMain[point.X, rowIndex];
			}
			else
			{
				dataGridViewMain.CurrentCell = dataGridViewMain[0, rowIndex];
			}
		}

		private void FlatButtonAdd_ButtonClick(object sender, EventArgs e)
		{
			var dialog = new FilenameFormatItemDialog();
			dialog.LocalSettingMode = true;
			dialog.Text = flatButtonAdd.ButtonText;

			var linkItems = setting.Dictionary.GetLinkItems();
			dialog.LinkItems.AddRange(linkItems);
			var names = displayItems.GetAllNames();
			// Every name in the grid, including AsSystem ones, is passed to the dialog as a used
			// name.
			dialog.UsedNames.UnionWith(names);
			if (ModalDialog.Show(dialog, this, "Forms.FilenameFormatItemDialog.Size") == DialogResult.OK)
			{
				var displayItem = new DisplayItem();
				displayItem.Item.Copy(dialog.Item);
				displayItems.Add(displayItem);
				// New items are always appended, so the new row is at Count - 1.
				SelectRowWithScroll(displayItems.Count - 1);
			}
		}

		private void FlatButtonCopy_ButtonClick(object sender, EventArgs e)
		{
			var row = dataGridViewMain.SelectedRows.OfType<DataGridViewRow>().FirstOrDefault();
			if (row != null)
			{
				var dialog = new FilenameFormatItemDialog();
				dialog.LocalSettingMode = true;
				dialog.Text = flatButtonCopy.ButtonText;

				dialog.Item.Copy(displayItems[row.Index].Item);
				// The name gets a prefix, so the copy starts with a name that differs from its
				// source.
				dialog.Item.Name = "コピー" + dialog.Item.Name;
				var linkItems = setting.Dictionary.GetLinkItems();
				dialog.LinkItems.AddRange(linkItems);
				var names = displayItems.GetAllNames();
				dialog.UsedNames.UnionWith(names);
				if (ModalDialog.Show(dialog, this, "Forms.FilenameFormatItemDialog.Size") == DialogResult.OK)
				{
					var displayItem = new DisplayItem();
					displayItem.Item.Copy(dialog.Item);
					// Cleared so that a copy of a system item becomes an ordinary row that can be
					// edited, moved and deleted.
					displayItem.Item.AsSystem = false;
					displayItems.Add(displayItem);
					SelectRowWithScroll(displayItems.Count - 1);
				}
			}
		}

		private void FlatButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			var row = dataGridViewMain.SelectedRows.OfType<DataGridViewRow>().FirstOrDefault();
			if (row != null)
			{
				var dialog = new FilenameFormatItemDialog();
				dialog.LocalSettingMode = true;
				dialog.Text = flatButtonEdit.ButtonText;

				dialog.EditMode = true;
				string selectedName = displayItems.SelectName;
				// True only when the row being edited is the item named in SelectName.
				dialog.SelectPdfAuto = (displayItems[row.Index].Name == selectedName);
				dialog.Item.Copy(displayItems[row.Index].Item);
				var linkItems = setting.Dictionary.GetLinkItems();
				dialog.LinkItems.AddRange(linkItems);
				var names = displayItems.GetAllNames();
				dialog.UsedNames.UnionWith(names);
				if (ModalDialog.Show(dialog, this, "Forms.FilenameFormatItemDialog.Size") == DialogResult.OK)
				{
					// The item is changed in place, which raises no list change, so the row is
					// repainted by hand.
					displayItems[row.Index].Item.Copy(dialog.Item);
					dataGridViewMain.InvalidateRow(row.Index);
				}
			}
		}

		/// <summary>
		/// AsSystem rows are skipped silently, and the row named in SelectName is kept and only
		/// reported. An error is shown only when that row was the only thing to delete.
		/// </summary>
		private void FlatButtonDelete_ButtonClick(object sender, EventArgs e)
		{
			var deleteIndexes = new List<int>();
			bool existSelectedItem = false;
			foreach (DataGridViewRow row in dataGridViewMain.SelectedRows)
			{
				//システム定義項目
				if (displayItems.IsSystemRow(row.Index))
				{
					continue;
				}
				string selectName = displayItems.SelectName;
				if (displayItems[row.Index].Name == selectName)
				{
					existSelectedItem = true;
				}
				else
				{
					deleteIndexes.Add(row.Index);
				}
			}
			if (deleteIndexes.Count == 0)
			{
				if (existSelectedItem)
				{
					ValleLia.Application.MessageBox.ShowError("[ファイル]-[PDFファイルの自動保存]で選択中のため削除できません。");
				}
				return;
			}

			// Sorted first to take the lowest index for reselection, then reversed so removal runs
			// from the highest index down; rows 2 and 5 are removed as 5 then 2, keeping 2 valid.
			deleteIndexes.Sort();
			//選択行を記録(最小値)
			int selectIndex = deleteIndexes[0];
			deleteIndexes.Reverse();

			if (0 < deleteIndexes.Count)
			{
				//アクティブ項目を記録
				var point = dataGridViewMain.CurrentCellAddress;
				int selectColumnIndex = point.X;
				//一時的にバインディングを無効
				bindingSource.SuspendBinding();
				//通常項目の削除
				foreach (int rowIndex in deleteIndexes)
				{
					displayItems.RemoveAt(rowIndex);
				}
				bindingSource.ResumeBinding();
				// The lowest deleted index now holds the next surviving row; if it ran past the
				// end, the last row is chosen. With 3 rows, deleting row 2 gives selectIndex 2,
				// which is not below Count 2, so row 1 is selected.
				if (0 <= selectIndex && selectIndex < displayItems.Count)
				{
					dataGridViewMain.Rows[selectIndex].Selected = true;
					dataGridViewMain.CurrentCell = dataGridViewMain[selectColumnIndex, selectIndex];
				}
				else if (0 < displayItems.Count)
				{
					int rowIndex = displayItems.Count - 1;
					dataGridViewMain.Rows[rowIndex].Selected = true;
					int columnIndex = displayItems.Count - 1;
					dataGridViewMain.CurrentCell = dataGridViewMain[selectColumnIndex, columnIndex];
				}
				if (existSelectedItem)
				{
					ValleLia.Application.MessageBox.ShowWarning("[ファイル]-[PDFファイルの自動保存]で選択中のため削除できない行がありました。");
				}
			}
		}

		private void DataGridViewMain_SelectionChanged(object sender, EventArgs e)
		{
			UpdateButtonsState();
		}

		/// <summary>
		/// Cancels the move when every row is selected, or when the first or last selected row is
		/// AsSystem. It also cancels when the target lies inside the selected range, or when the
		/// move would leave the list or land on an AsSystem row. An empty TargetPoint marks a
		/// button move, which is checked against the neighbouring row.
		/// </summary>
		private void DataGridViewMain_RowsMove(object sender, Forms.Controls.DataGridViewRowsMoveEventArgs e)
		{
			//移動先が移動元と同一か?
			var all = Enumerable.Range(0, displayItems.Count);
			if (new HashSet<int>(all).SetEquals(e.RowIndexes))
			{
				e.RowsMove = false;
				return;
			}
			//最大最小を求める
			int indexMin = e.RowIndexes.Min();
			int indexMax = e.RowIndexes.Max();

			//移動元に標準定義項目を含んでいるか?
			if (displayItems[indexMin].Item.AsSystem == false && displayItems[indexMax].Item.AsSystem == false)
			{
				//移動先が移動元つまり選択された行-1と等しいか?
				if (e.TargetRowIndex <= indexMin)
				{
					// With rows 0 and 1 AsSystem, moving row 2 up looks at row 1 and cancels, so
					// user rows stay below system rows.
					if (e.TargetPoint == Point.Empty)
					{
						//移動先最大値 <= 選択行最小
						if (0 < indexMin)
						{
							int targetRow = indexMin - 1;
							if (displayItems[targetRow].Item.AsSystem)
							{
								e.RowsMove = false;
							}
						}
						else
						{
							e.RowsMove = false;
						}
					}
					else
					{
						if (e.TargetRowIndex < 0 || displayItems[e.TargetRowIndex].Item.AsSystem)
						{
							e.RowsMove = false;
						}
					}
				}
				//移動先が選択された行+1と等しいか?
				else if (e.TargetRowIndex > indexMax)
				{
					// A button move down is allowed only if a row exists below the last selected
					// row.
					if (e.TargetPoint == Point.Empty)
					{
						//選択行最大 Or 移動先最小 <= 選択行最大
						if (indexMax < displayItems.Count - 1)
						{
						}
						else
						{
							e.RowsMove = false;
						}
					}
					else
					{
						if (e.TargetRowIndex <= displayItems.Count)
						{
						}
						else
						{
							e.RowsMove = false;
						}
					}
				}
				else
				{
					e.RowsMove = false;
				}
			}
			else
			{
				e.RowsMove = false;
			}
		}

		private void DataGridViewMain_RowsMoveInsert(object sender, Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
		{
			// Manually tells the grid that this handler does the reorder itself.
			e.Manually = true; //独自で処理を行う
			var moveRows = new List<int>(e.RowIndexes);
			moveRows.Sort();

			//移動元の位置を特定
			int activeColumn = -1; //アクティブ項目の列
			int activeRow = -1;  //アクティブ項目の行
			var moveItems = new List<DisplayItem>();
			for (int i = 0; i < moveRows.Count; ++i)
			{
				int rowIndex = moveRows[i];
				moveItems.Add(displayItems[rowIndex]);
				if (dataGridViewMain.CurrentCell != null && dataGridViewMain.CurrentCell.RowIndex == rowIndex)
				{
					activeColumn = dataGridViewMain.CurrentCell.ColumnIndex;
					activeRow = i;
				}
			}
			//Current行を変更
			dataGridViewMain.CurrentCell = null;

			//一時的にバインディングを無効
			bindingSource.SuspendBinding();
			//移動先が移動元つまり選択された行程と手前にあるか?
			if (e.TargetRowIndex <= moveRows[0])
			{
				//一旦選択された行を削除
				for (int i = moveRows.Count - 1; 0 <= i; --i)
				{
					displayItems.RemoveAt(moveRows[i]);
				}
				//移動先に選択された行を挿入
				displayItems.InsertRange(e.TargetRowIndex, moveItems);
				if (0 <= activeRow)
				{
					activeRow += e.TargetRowIndex;
				}
			}
			else
			{
				//移動先に選択された行を挿入
				displayItems.InsertRange(e.TargetRowIndex, moveItems);
				//一旦選択された行を削除
				for (int i = moveRows.Count - 1; 0 <= i; --i)
				{
					displayItems.RemoveAt(moveRows[i]);
				}
				// Moving rows 1 and 2 to target 5 with the active row at offset 1: they go in at 5
				// and 6, and rows 2 and 1 are removed, leaving the block at 3 and 4. 5 + 1 - 2
				// gives 4.
				if (0 <= activeRow)
				{
					//足し込んだら余分分(Select行数)を減らす
					//+10+2-2=10
					int plus = activeRow - moveRows.Count;
					activeRow = e.TargetRowIndex + plus;
				}
			}
			bindingSource.ResumeBinding();
			//Selectionのためにbinding後に更新
			if (0 <= activeRow)
			{
				dataGridViewMain.CurrentCell = dataGridViewMain[activeColumn, activeRow];
			}
			dataGridViewMain.ClearSelection();
			// The moved items are found again by reference, so each one is reselected at its new
			// row.
			foreach (var item in moveItems)
			{
				int insertRow = bindingSource.IndexOf(item);
				if (0 <= insertRow)
				{
					dataGridViewMain.Rows[insertRow].Selected = true;
				}
			}
		}

		/// <summary>
		/// Gives AsSystem rows an AliceBlue background; the bounds checks keep the list indexer in
		/// range.
		/// </summary>
		private void DataGridViewMain_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (0 <= e.RowIndex)
			{
				int rowCount = displayItems.Count;
				if (e.RowIndex < rowCount)
				{
					if (displayItems[e.RowIndex].Item.AsSystem)
					{
						var color = System.Drawing.Color.AliceBlue;
						e.CellStyle.BackColor = color;
					}
				}
			}
		}

		/// <summary>
		/// A left double-click reuses the edit button's enabled state, so it never edits an
		/// AsSystem row or a multi-row selection.
		/// </summary>
		private void DataGridViewMain_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (0 <= e.RowIndex)
			{
				int rowCount = displayItems.Count;
				if (e.RowIndex < rowCount)
				{
					if (e.Button == MouseButtons.Left)
					{
						if (flatButtonEdit.Enabled)
						{
							FlatButtonEdit_ButtonClick(this, EventArgs.Empty);
						}
					}
				}
			}
		}

		#endregion プライベートメソッド

		#region 内部クラス

		/// <summary>
		/// Wraps one item for binding: Name returns "" for a null or empty name, and Format comes
		/// from GetPlaneStringFormat.
		/// </summary>
		class DisplayItem

		{
			FilenameFormatItem item;

			public DisplayItem()
			{
				item = new FilenameFormatItem();
			}

			public string Name
			{
				get
				{
					return string.IsNullOrEmpty(item.Name) ? "" : item.Name;
				}
			}

			public string Format
			{
				get
				{
					return item.GetPlaneStringFormat();
				}
			}

			public FilenameFormatItem Item { get => item; }
		}

		/// <summary>
		/// The list behind the grid; SelectName holds the name set by UpdatePanel.
		/// </summary>
		class DisplayItemList : BindingList<DisplayItem>
		{
			public string SelectName;

			/// <summary>
			/// Returns false for any index outside the list, so callers need no bounds check.
			/// </summary>
			public bool IsSystemRow(int rowIndex)
			{
				if (0 <= rowIndex && rowIndex < this.Count)
				{
					return this[rowIndex].Item.AsSystem;
				}
				return false;
			}

			/// <summary>
			/// 行を指定して、近い通常項目の行を取得します
			/// </summary>
			/// <param name="rowIndex">行位置</param>
			/// <returns>行位置(通常項目の行が見つからない場合-1)</returns>
			public int GetNearestNormalRow(int rowIndex)
			{
				if (0 <= rowIndex && rowIndex < this.Count)
				{
					//順方向に検索
					for (int index = rowIndex; index < this.Count; ++index)
					{
						if (!IsSystemRow(index))
						{
							return index;
						}
					}
				}
				return -1;
			}

			public string[] GetAllNames()
			{
				var names = new List<string>();
				foreach (var displayItem in this)
				{
					names.Add(displayItem.Name);
				}
				return names.ToArray();
			}

			/// <summary>
			/// Matches items by name: an existing row whose AsSystem flag is false is overwritten,
			/// an AsSystem row is left unchanged, and an unknown name is appended.
			/// </summary>
			public void AddOrUpdateRange(IEnumerable<FilenameFormatItem> items)
			{
				foreach (var item in items)
				{
					var displayItem = FindDisplayItem(item.Name);
					if (displayItem != null)
					{
						//上書きOKの分のみ上書きする
						if (displayItem.Item.AsSystem == false)
						{
							displayItem.Item.Copy(item);
						}
					}
					else
					{
						var item2 = new DisplayItem();
						item2.Item.Copy(item);
						this.Add(item2);
					}
				}
			}

			public void InsertRange(int index, IEnumerable<DisplayItem> displayItems)
			{
				foreach (var displayItem in displayItems)
				{
					// The index advances after each insert, so the items keep their given order as
					// one block starting at index.
					this.InsertItem(index, displayItem);
					++index;
				}
			}

			public void ReflectUserItemTo(FilenameFormatSetting setting)
			{
				setting.UserItems.Clear();
				foreach (var displayItem in this)
				{
					if (displayItem.Item.AsSystem) continue;
					// Clones are stored so that later edits in the grid do not change the exported
					// setting.
					setting.UserItems.Add(displayItem.Item.Clone());
				}
			}

			/// <summary>
			/// Returns the first row whose Name equals the given name, or null if none does.
			/// </summary>
			private DisplayItem FindDisplayItem(string name)
			{
				foreach (var item in this)
				{
					if (item.Name == name)
					{
						return item;
					}
				}
				return null;
			}
		}

		#endregion 内部クラス
	}
}
