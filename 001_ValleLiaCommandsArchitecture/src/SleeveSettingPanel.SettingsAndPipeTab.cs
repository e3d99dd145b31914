/*
 * Edits the local sleeve size settings. ImportSettings loads sleeveSizeListSettings from the
 * settings data and fills each tab's name box, and ExportSettings saves the same object back. On
 * the pipe tab, the selected SleeveSizeList in valueBoxPipeName is copied into dataGridViewPipe as
 * size pairs, followed by a last "Over, more than" row that holds "+offset". Cell edits, row
 * inserts and row deletes then rebuild that same list object from the grid. Add, copy, rename,
 * delete and sort change both PipeSleeveSizeLists and the box items, and delete and sort also pass
 * index changes to the pipe allocation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// スリーブ設定パネルです。
	/// </summary>
	public partial class SleeveSettingPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private void InitializeStates()
		{
			// Every handler and ImportSettings dereference this field, so it has to exist before
			// any of them runs.
			this.sleeveSizeListSettings = new SleeveSizeListSettings();
		}

		/// <summary>
		/// 名称の編集を行います。
		/// </summary>
		/// <param name="valueBoxName"></param>
		protected void EditName( ValueBox valueBoxName )
		{
			// Collects every name shown in the box as the existing-name set handed to the dialog;
			// the current name is removed next, so keeping the same name is not counted against
			// it.
			var nameCollecion = new StringCollection();
			for( int i = 0; i < valueBoxName.Items.Count; i++) {
				nameCollecion.Add( valueBoxName.Items[i].ToString());
			}

			// 自分自身は含めない
			nameCollecion.Remove(valueBoxName.Text);

			string name = null;
			var dialog = new NameInputDialog();
			name = null;
			var message = "Classification name";
			if (NameInputDialog.Show( "Change of name" , message, valueBoxName.Text , nameCollecion , ref name, false ) == DialogResult.Cancel)
				return;

			// An unchanged name leaves the selected list untouched.
			if( name == valueBoxName.Text)
				return;

			// 編集対象を求める
			var targetItem = valueBoxName.SelectedItem as SleeveSizeList;

			if (targetItem == null) return;

			// 名称を設定する
			targetItem.Name = name;
			// Re-selects the renamed object after its Name has been changed.
			valueBoxName.SelectedItem = targetItem;
		}

		/// <summary>
		///  並び替えを行います。
		/// </summary>
		/// <param name="valueBoxName"></param>
		/// <param name="listSleeveSizeList"></param>
		/// <param name="sleeveSizeListAllocation"></param>
		protected void SortName(ValueBox valueBoxName, List<SleeveSizeList> listSleeveSizeList, SleeveSizeListAllocation sleeveSizeListAllocation)
		{
            var items = new List<object>();

			// Starts as an identity map from each old position to itself, for example {0→0, 1→1,
			// 2→2}, and is filled with new positions after the dialog.
			var oldDic = new Dictionary<int, int>();
			for (int i = 0; i < valueBoxName.Items.Count; i++)
			{
                items.Add(valueBoxName.Items[i]);
				oldDic.Add(i, i);
			}

			var dialog = new OptionSortSetNameDialog();
			dialog.SetItems(items);

			if( ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// Counts the new position of each item as the sorted result is walked.
				int no = 0;
				var sortItems = dialog.GetItems();
					
				listSleeveSizeList.Clear();
				foreach (SleeveSizeList item in sortItems)
				{
					listSleeveSizeList.Add( item );
					// The box still holds the old order here, so IndexOf gives the old position.
					// For example, A,B,C sorted to C,A,B yields {2→0, 0→1, 1→2}.
					int index = valueBoxName.IndexOf(item);
					if (oldDic.ContainsKey(index))
						oldDic[index] = no;

					no++;
				}

				// Hands the completed old-to-new position map to the allocation so it follows the
				// new order.
				sleeveSizeListAllocation.ChenageIndex(oldDic);

				// The selection is saved before Items.Clear and restored afterwards, so the same
				// object stays selected at its new position.
				var targetItem = valueBoxName.SelectedItem as SleeveSizeList;
				valueBoxName.Items.Clear();
				valueBoxName.Items.AddRange(listSleeveSizeList.ToArray());
				valueBoxName.SelectedItem = targetItem;
			}
		}
		/// <summary>
		/// セルの削除を行います。
		/// </summary>
		/// <param name="dataGridView"></param>
		protected void RemoveRows( ValleLia.Forms.Controls.DataGridView dataGridView )
		{
			// Nullチェックと削除する行が無い場合は処理をしない
			if( dataGridView == null) return;
			if( dataGridView.SelectedCells == null) return;
			if( dataGridView.SelectedCells.Count == 0) return;

			// Collects the distinct row indexes of all selected cells. Several selected cells in
			// one row add that row only once.
			var deleteRows = new List<int>();
			for( int i = 0; i < dataGridView.SelectedCells.Count; i++)
			{
				int index = dataGridView.SelectedCells[i].RowIndex;
				if (deleteRows.Contains(index) ) continue;

				// 最終行追加行　もしくは　「以上」などの文字列の場合は対象外
                if (index < dataGridView.Rows.Count)
                {
                    // Rows whose first cell holds the "Over, more than" marker are never queued.
                    if (!IsCellsNullOrEmpty(dataGridView[0, index]) &&
                        dataGridView[0, index].Value.ToString() == "Over, more than") continue;
                }

				deleteRows.Add(index);
			}
			// Rows are removed from the highest index down, so earlier removals don't shift
			// indexes still waiting. For example, rows 1 and 3 are removed as 3 and then 1.
			deleteRows.Sort();
			
			for (int i = deleteRows.Count - 1; i >= 0; i--) {

				// 最終行は「以上～」なので削除対象外
				int row = dataGridView.RowCount - 1;
				// The last row is also skipped by position, even when its first cell text differs
				// from the marker.
				if( deleteRows[i] == row)
					continue;

				if (deleteRows[i] >= dataGridView.Rows.Count)
					continue;

				dataGridView.Rows.RemoveAt( deleteRows[i]);
			}

			// Commits any pending cell edit after the rows have been removed.
			dataGridView.CommitEdit( DataGridViewDataErrorContexts.Commit);
		}

		#region ILocalSettingsPanel メンバ

		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportSettings( LocalSettingsData data )
		{
			// Loads into the existing settings object and then rebuilds every tab's name list from
			// it.
			this.sleeveSizeListSettings.Load(data.LocalSettings);

			SetTabPage_Pipe();
			SetTabPage_RefrigerantPipe();
			SetTabPage_PipeFireproof();
			SetTabPage_Duct();
			SetTabPage_SpiralDuct();
			SetTabPage_Electric();
		}

		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data"></param>
		public virtual void ExportSettings( LocalSettingsData data, LocalSettingsStatus status )
		{
			// Writes the in-memory lists, as edited through the grids and dialogs, back to the
			// settings data.
			this.sleeveSizeListSettings.Save(data.LocalSettings);
		}

		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog"></param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
          
		}

		/// <summary>
		/// 任意のメッセージを受信します。
		/// </summary>
		/// <param name="list"></param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs list)
		{
        
		}

		#endregion

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// 指定したキーでフォーカス移動を行うコントロールの一覧を追加します。
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// 「Enter キーでフォーカスが移るようにしておく
			list.Add(valueBoxDuctRemarks, 0);
		}

		#endregion

		/// <summary>
		/// 空のセルがあるか
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		private bool IsRowsNullOrEmpty( DataGridViewRow row)
		{
			// Returns true when any cell is empty, so a partly filled row counts as empty and the
			// rebuild and copy code skip it.
			for( int i = 0; i < row.Cells.Count; i++)
			{
				if( IsCellsNullOrEmpty( row.Cells[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 空か
		/// </summary>
		/// <param name="cell"></param>
		/// <returns></returns>
		private bool IsCellsNullOrEmpty( DataGridViewCell cell)
		{
			if( cell.Value == null) return true;
			if( string.IsNullOrEmpty( cell.Value.ToString())) return true;
			return false;
		}

		/// <summary>
		/// セルの編集前の文字制限を付けます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridViewTable_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			// サイズ、部分スリーブ[mm]の縦列
			if( e.ColumnIndex != 0 && e.ColumnIndex != 1)
				return;

			// Only columns 0 and 1 reach this point; other columns are always editable.
			var dataGridView = sender as ValleLia.Forms.Controls.DataGridView;
			if( dataGridView == null)
				return;

			// 最終行追加行かつ「以上」などの場合は編集を禁止する
			if (IsCellsNullOrEmpty(dataGridView[e.ColumnIndex, e.RowIndex]) == false && 
				dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "Over, more than")
			{
				// This blocks the cell that holds the marker text itself, which is column 0 of the
				// last row.
				e.Cancel = true;
				return;
			}

			// 冷媒配管 + の場合は編集を禁止する。
			var refrigerantPipe = this.dataGridViewRefrigerantPipe;
			// On the refrigerant grid, the "+offset" cell of the marker row is also locked. The
			// same cell stays editable on the pipe grid.
			if( refrigerantPipe != null &&
				dataGridView == refrigerantPipe && e.ColumnIndex == 1 && 
				IsCellsNullOrEmpty( dataGridView[0, e.RowIndex]) == false)
			{
				if( dataGridView[0, e.RowIndex].Value.ToString() == "Over, more than")
				{
					e.Cancel = true;
					return;
				}
			}
		}

		#region public void SetTabPage_Pipe()

		/// <summary>
		/// 配管タブページの設定を行います。
		/// </summary>
		private void SetTabPage_Pipe()
		{
			var sleeveSizeLists = this.sleeveSizeListSettings.PipeSleeveSizeLists;
			if (sleeveSizeLists == null) return;
			if (sleeveSizeLists.Count < 0) return;;

			// 名称
			valueBoxPipeName.Items.Clear();
			// Null entries in the list are left out of the box.
			for( int i = 0; i < sleeveSizeLists.Count; i++)
			{
				if( sleeveSizeLists[i] != null)
					valueBoxPipeName.Items.Add( sleeveSizeLists[i]);
			}
			// Selects the first classification.
			valueBoxPipeName.SelectedIndex = 0;
		}

		/// <summary>
		/// データグリッドビューから再設定を行います。
		/// </summary>
		private void ReSetDataWithDataGridViewPipe()
		{
			// Nullの場合は何もしない
			var target = this.valueBoxPipeName.SelectedItem as SleeveSizeList;
			if (target == null) return;

			// The selected list is emptied and refilled from every fully filled grid row, so the
			// grid is the source of truth after each edit.
			target.Clear();

			int count = this.dataGridViewPipe.RowCount;
			for (int i = 0; i < count; i++)
			{
				// 空のセルはなし
				if (IsRowsNullOrEmpty(this.dataGridViewPipe.Rows[i]))
					continue;

				// For the marker row, the "+" is stripped and the rest becomes OffsetSize; for
				// example, "+50" gives 50.
				if( this.dataGridViewPipe[0, i].Value.ToString() == "Over, more than")
				{
					string val = this.dataGridViewPipe[1, i].Value.ToString();
					val = val.Replace("+", "");
					target.OffsetSize = StringConvert.ToDouble(val);
				}
				else
				{
					// A normal row such as "100" | "150" becomes Size 100 and SleevSize 150. It is
					// kept only when both are positive and it isn't already contained.
					var item = new SleeveSizeList.Item();
					item.Size = StringConvert.ToDouble(this.dataGridViewPipe[0,i].Value.ToString());
					item.SleevSize = StringConvert.ToDouble(this.dataGridViewPipe[1,i].Value.ToString());

					if (!target.Items.Contains(item) && 
						(item.Size > 0) && (item.SleevSize > 0) )
						target.Items.Add(item);
				}
			}

		}

		/// <summary>
		/// 名称が変更された場合の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void valueBoxPipeName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			var target = this.valueBoxPipeName.SelectedItem as SleeveSizeList;
			if (target == null) return;

			// 説明
			this.valueBoxPipeRemarks.Text = target.Remarks;

			// サイズ、部分スリーブ[mm]
			int count = target.Items.Count;
			// Builds a working copy through Add(Size, Size2, SleevSize), and the grid is then
			// filled from this copy's Items rather than from target.Items.
			var sizeList = new SleeveSizeList();
			for (int i = 0; i < count; i++)
			{
				double size2 = target.Items[i].SleevSize;
				double size3 = target.Items[i].Size2;
				sizeList.Add(target.Items[i].Size, size3, size2);
			}

			// The flag is raised for the whole programmatic refill and lowered once the marker row
			// has been written.
			this.noCellValidating = true;
			this.dataGridViewPipe.Rows.Clear();
			if( count > 0)
			{
				this.dataGridViewPipe.Rows.Add(count);
				for (int i = 0; i < count; i++)
				{
					double size = sizeList.Items[i].Size;
					this.dataGridViewPipe[0, i].Value = size;

					double size2 = sizeList.Items[i].SleevSize;
					this.dataGridViewPipe[1, i].Value = size2;
				}
			}

			// 「以上」消さずにサイズ変更してよう
			this.dataGridViewPipe.Rows.Add(1);

			// The marker row is always appended last, so the grid holds count+1 rows. An offset of
			// 50 shows as "+50".
			int row = this.dataGridViewPipe.Rows.Count-1;
			this.dataGridViewPipe[0, row].Value = "Over, more than";
			double offset = target.OffsetSize;
			this.dataGridViewPipe[1, row].Value = "+" + offset.ToString();
			this.noCellValidating = false;
		}

		/// <summary>
		/// 説明が変更された場合の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void valueBoxPipeRemarks_ValueChanged(object sender, System.EventArgs e)
		{
			// 編集対象を求める
			var target = this.valueBoxPipeName.SelectedItem as SleeveSizeList;

			if (target == null) return;

			// Writes the remarks straight into the selected list object.
			target.Remarks = this.valueBoxPipeRemarks.Text;
		}

		/// <summary>
		/// 配管を追加します
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitFlatButtonAddPipe_ButtonClick(object sender, System.EventArgs e)
		{
			var target = new SleeveSizeList();

			// 名称
			var collection = new StringCollection();
			for( int i = 0; i < this.valueBoxPipeName.Items.Count; i++)
			{
				collection.Add( this.valueBoxPipeName.Items[i].ToString());
			}

			string name = null;
			var message = "Classification name";
			// A new classification starts with an empty name and the existing names as the
			// collection.
			if (NameInputDialog.Show( "Add classification" , message, string.Empty , collection , ref name, false) == DialogResult.Cancel)
				return;

			target.Name = name;
			target.Remarks = string.Empty;

			// A new classification starts with no size rows and an offset of 50.
			target.OffsetSize = 50;

			// The same object goes into the settings list and the box, so later edits through the
			// box change the stored settings.
			this.sleeveSizeListSettings.PipeSleeveSizeLists.Add( target);

			this.valueBoxPipeName.Items.Add( target);
			this.valueBoxPipeName.SelectedItem = target;
		}

		/// <summary>
		/// ドロップダウンのボタンをクリックしたイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitFlatButtonAddPipe_DropDownButtonClick(object sender, System.EventArgs e) 
		{
			var purposeNames = new List<string>();
			// Gathers the purpose names of the "配管" category, leaving out the "冷媒" entry.
			foreach( PurposeCategory category in ValleLia.Application.PurposeList) 
            {
				if( category.Kind !=  "配管")
                {
					continue;
                }
				for( int i = 0; i < category.Count; i++) 
                {
					// 冷媒配管は選択できないようにする
					if( category[i].Name == "冷媒") 
                    {
						continue;
                    }
					purposeNames.Add( category[i].Name);
                }
			}

			// 配管を使用していない場合は削除可能
			var comboBox = this.valueBoxPipeName;
			// Delete is enabled only when ContainsIndex returns false for these purpose names and
			// the selected index.
			this.menuItemDeletePipe.Enabled = this.sleeveSizeListSettings.PipeSleeveSizeListAllocation.ContainsIndex( purposeNames, comboBox.SelectedIndex) == false;
			var button = this.splitFlatButtonAddPipe;
			// Opens the menu just below the split button.
			this.contextMenuStripPipe.Show( button, 0, this.splitFlatButtonAddPipe.Height);
		}
        /// <summary>
        /// 配管をコピーを行うのを行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemCopyPipe_Click(object sender, System.EventArgs e)
		{
			// 名称のコレクション
			var nameCollecion = new StringCollection();
			for( int i = 0; i < this.valueBoxPipeName.Items.Count; i++)
			{
				nameCollecion.Add( this.valueBoxPipeName.Items[i].ToString());
			}

			// コピー先は、元の名前から (2) などを付ける
			var copyName = this.valueBoxPipeName.Text;
			int num = 2;
			// Appends "(n)" to the original text until the name is unused; for example, if "Std"
			// and "Std(2)" exist, the copy is offered as "Std(3)".
			while (nameCollecion.Contains(copyName))
			{
				copyName = this.valueBoxPipeName.Text + "(" + num + ")";
				num++;
			}

			string name = null;
			if (NameInputDialog.Show( "Copy of classification" , "Classification name", copyName , nameCollecion , ref name, false) == DialogResult.Cancel)
				return;

			// コピー名を設定
			var target = new SleeveSizeList();
			target.Name = name;

			// 説明、サイズを取得
			target.Remarks = this.valueBoxPipeRemarks.Text;
			// With no list selected, nothing is added, even after the dialog is confirmed.
			if (!(this.valueBoxPipeName.SelectedItem is SleeveSizeList)) return;

			int rowCount = this.dataGridViewPipe.Rows.Count;
			for( int i = 0; i < rowCount; i++)
			{
				// 行が空のものは、飛ばす
				if( IsRowsNullOrEmpty( this.dataGridViewPipe.Rows[i]))
					continue;

				// 以上の場合、オフセットを登録する
				if( i == rowCount-1)
				{
					target.OffsetSize = StringConvert.ToDouble( this.dataGridViewPipe[1,i].Value.ToString().Substring(1));
					continue;
				}

				var item = new SleeveSizeList.Item();
				item.Size = StringConvert.ToDouble(this.dataGridViewPipe[0,i].Value.ToString());
				
				double size2 = StringConvert.ToDouble(this.dataGridViewPipe[1,i].Value.ToString());
				item.SleevSize = size2;

				// The copy is taken from what the grid currently shows. Rows with a zero or
				// negative size are dropped.
				if (item.Size > 0 &&
					size2 > 0)
					target.Items.Add(item);
			}

			// 設定に追加する
			this.sleeveSizeListSettings.PipeSleeveSizeLists.Add(target);

			this.valueBoxPipeName.Items.Add( target);
			this.valueBoxPipeName.SelectedItem = target;
		}

		/// <summary>
		/// 名称を編集を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemEditPipe_Click(object sender, System.EventArgs e)
		{
			this.EditName(this.valueBoxPipeName);
		}

		/// <summary>
		/// 区分の削除を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDeletePipe_Click(object sender, System.EventArgs e)
		{
			if( ValleLia.Application.MessageBox.ShowInformationYesNo("Removes the current classification. Is it OK?", "Delete classification") != DialogResult.Yes)
				return;

			// 編集対象を求める
			var target = this.valueBoxPipeName.SelectedItem as SleeveSizeList;

			if (target == null) return;

			// The list is removed from the settings first; the allocation is then told the removed
			// index before the box item goes.
			this.sleeveSizeListSettings.PipeSleeveSizeLists.Remove(target);

			// 選択しているインデックスを求める
			int selectedIndex = this.valueBoxPipeName.SelectedIndex;

			// インデックスの変更を行う
			this.sleeveSizeListSettings.PipeSleeveSizeListAllocation.DecrementIndex(selectedIndex);

			this.valueBoxPipeName.Items.Remove( target);

			// 次のインデックスを設定する
			int index = selectedIndex-1;
			int resultIndex;
			if (index >= 0)
				resultIndex = index;
			else
				resultIndex = 0;

			int newIndex = resultIndex;
			this.valueBoxPipeName.SelectedIndex = newIndex;
		}

		/// <summary>
		/// 並べ替えを行ます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemSortPipe_Click(object sender, System.EventArgs e)
		{
			SortName(this.valueBoxPipeName, this.sleeveSizeListSettings.PipeSleeveSizeLists , this.sleeveSizeListSettings.PipeSleeveSizeListAllocation);
		}

		/// <summary>
		/// 配管の用途割当を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonPurposeAssignmentPipe_Click(object sender, System.EventArgs e)
		{
			var nameList = new List<string>();
			// Each label is the Name, or "Name(Remarks)" when remarks exist, listed in settings
			// order.
			foreach (var target in this.sleeveSizeListSettings.PipeSleeveSizeLists)
			{
				if (string.IsNullOrEmpty(target.Remarks))
				{
					nameList.Add(target.Name);
				}
				else
				{
					nameList.Add($"{target.Name}({target.Remarks})");
				}
			}

			var dialog = new SleevePurposeSettingDialog();

			// 設定の配管タブページの設定のインデックス
			dialog.InitPipePage(nameList);
			dialog.SetPipeAllocation(this.sleeveSizeListSettings.PipeSleeveSizeListAllocation);

			// On Cancel the allocation is left as it was; otherwise the dialog writes its choices
			// back into it.
			if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Cancel)
				return;

			dialog.GetPipeAllocation(this.sleeveSizeListSettings.PipeSleeveSizeListAllocation);
		}

		/// <summary>
		/// データグリッドビューでキーコードに応じて何かしらをする
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewPipe_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control == null)
				return;

			// データグリッドビューとTextBoxでのキーイベント処理を行います。
			if (this.previewKeyDownDelegatePipe == null)
				this.previewKeyDownDelegatePipe = this.dataGridViewEditingPipe_PreviewKeyDown;

			// キーコードの前後に何かしらをしたい
			e.Control.PreviewKeyDown -= this.previewKeyDownDelegatePipe;
			e.Control.PreviewKeyDown += this.previewKeyDownDelegatePipe;
		}

		/// <summary>
		/// データグリッドビューとTextBoxでのキーイベント処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewEditingPipe_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			// Home/End キーでは全選択を解除する
			if( e.KeyCode == System.Windows.Forms.Keys.Home || e.KeyCode == System.Windows.Forms.Keys.End)
			{
				DataGridViewTextBoxEditingControl textBox = this.dataGridViewPipe.EditingControl as DataGridViewTextBoxEditingControl;
				if( textBox == null )
					return;

				// Only when the whole text is selected do Home and End clear the selection.
				if( textBox.SelectionLength == textBox.TextLength)
						textBox.DeselectAll();
			}
		}

		/// <summary>
		/// キーイベントの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewPipe_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// 削除キーの処理を行います。
			if( e.KeyCode != Keys.Delete)
				return;

			// 行の削除を行います。
			buttonRowDeletePipe_ButtonClick(null, null);
		}

		/// <summary>
		/// セルの編集終了を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewPipe_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Without a selected list there is nothing to rebuild, and the edit is left as typed.
			var target = this.valueBoxPipeName.SelectedItem as SleeveSizeList;
			if( target == null)
				return;

			// 「以上」の場合は、部分スリーブ[mm]を0にする
			var dataGridView = this.dataGridViewPipe;
			// When the marker row's edited cell was left empty, it is set to 0.0 before the
			// rebuild reads it.
			if( IsCellsNullOrEmpty( dataGridView[0, e.RowIndex]) == false &&
				dataGridView[0, e.RowIndex].Value.ToString() == "Over, more than")
			{
				var secondDataGridView = this.dataGridViewPipe;
				if (IsCellsNullOrEmpty(secondDataGridView[e.ColumnIndex, e.RowIndex]))
				{
					this.dataGridViewPipe[e.ColumnIndex, e.RowIndex].Value = 0.0;
				}
			}

			// 全てのデータを再設定を行いましょう
			ReSetDataWithDataGridViewPipe();

			// 「以上」の+の補正を行います。
			if( e.ColumnIndex == 1)
			{
				// After the rebuild, the offset cell is rewritten with the "+" prefix, so typing
				// "30" ends as "+30" while OffsetSize holds 30.
				int rowCount = this.dataGridViewPipe.Rows.Count-1;
				if( e.RowIndex == rowCount)
				{
					double offset = target.OffsetSize;
					this.dataGridViewPipe[e.ColumnIndex, e.RowIndex].Value = "+" + offset.ToString();
				}
			}
		}
        /// <summary>
        /// セルの変更検証を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewPipe_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
		{
			// 行数を求める
			var rowCount = this.dataGridViewPipe.RowCount;

			// 最終行追加行かつ「以上」
			if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 0)
			{
				// Column 0 of the last row is forced back to the marker text, and no other check
				// runs for it.
				this.dataGridViewPipe[0, rowCount-1].Value = "Over, more than";
				return;
			}

			string s = e.FormattedValue.ToString();
			if (string.IsNullOrEmpty(s))
				return;

			// 入力した値の場合は+を取る
			if (e.RowIndex == rowCount - 1 && s.Length >= 2 && s.StartsWith("+"))
			{
				s = s.Substring(1);
			}

			double value = 0.0;
			// Non-numeric text shows a message and cancels, keeping the cell in edit.
			if (double.TryParse(s, out value) == true)
			{
				if( value < 0.0)
				{
					ValleLia.Application.MessageBox.Show( this, "Please input values more than 0", "List of size");
					e.Cancel = true;
					return;
				}

				// Zero passes this check but is dropped by the rebuild, which keeps only positive
				// sizes. The duplicate search runs only for column 0 outside the last row.
				if( e.ColumnIndex != 1 &&
					e.RowIndex != rowCount - 1)
				{
					// Compares text forms; for example, typing "100.0" gives "100", which matches
					// a cell holding 100.
					string searchValue = value.ToString();
					for( int i = 0; i < rowCount; i++)
					{
						if( i != e.RowIndex)
						{
							var cells = this.dataGridViewPipe;
							if (IsCellsNullOrEmpty(cells[e.ColumnIndex, i]) == false &&
								this.dataGridViewPipe[e.ColumnIndex, i].Value.ToString() == searchValue)
							{
								ValleLia.Application.MessageBox.Show( this, "Size has been already defined.");
								e.Cancel = true;
								return;
							}
						}
					}
				}
			}
			else
			{
				ValleLia.Application.MessageBox.Show( this, "Please input values more than 0", "List of size");
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// 行追加ボタンをクリックしたイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonRowAddPipe_ButtonClick(object sender, System.EventArgs e)
		{
			if( this.dataGridViewPipe.SelectedCells.Count <= 0)
				return;
			
			int rowIndex = this.dataGridViewPipe.SelectedCells[0].RowIndex;
			// An empty row is inserted above the selected row, so the marker row stays last. The
			// rebuild skips the new row until both cells are filled.
			if( rowIndex < 0 || rowIndex >= this.dataGridViewPipe.Rows.Count) return;

			object[] insertValue = new object[0];
			this.dataGridViewPipe.Rows.Insert(rowIndex, insertValue);

			// データの再設定を行いましょう
			ReSetDataWithDataGridViewPipe();
		}

		/// <summary>
		/// 行削除ボタンをクリックしたイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonRowDeletePipe_ButtonClick(object sender, System.EventArgs e)
		{
			// セルの削除を行います
			RemoveRows(dataGridViewPipe);

			// データの再設定を行いましょう
			ReSetDataWithDataGridViewPipe();
		}

		#endregion

		#region public void SetTabPage_RefrigerantPipe()

		/// <summary>
		/// 冷媒配管タブページの設定を行います。
		/// </summary>
		private void SetTabPage_RefrigerantPipe()
		{
			// Same steps as the pipe tab, applied to the refrigerant lists and their name box.
			var sleeveSizeLists = this.sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists;
			if (sleeveSizeLists == null) return;
			if (sleeveSizeLists.Count < 0) return;

			// 名称
			this.valueBoxRefrigerantPipeName.Items.Clear();
			for (int i = 0; i < sleeveSizeLists.Count; i++)
			{
				if (sleeveSizeLists[i] != null)
					this.valueBoxRefrigerantPipeName.Items.Add(sleeveSizeLists[i]);
			}
			this.valueBoxRefrigerantPipeName.SelectedIndex = 0;
		}

        #endregion
    }
}
