/*
 * A small borderless tool window for editing a one-column list of names. SetNameList fills the
 * grid, and the add and delete buttons change its rows while the user edits. Enter or Escape
 * closes the window, which raises DropDownClosed after the form leaves FormManager, and
 * GetNameList then returns the non-blank names. A cell left empty after editing has its row
 * removed in a deferred step, and the buttons stay disabled while a newly added row is being
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// AutomaticConnectionGenericRoomSettingDropDown の概要の説明です。
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
	public class AutomaticConnectionGenericRoomSettingDropDown : Form
	{
		#region イベント
		/// <summary>
		/// Raised in OnClosed with this form as the sender, so a handler can read the result
		/// through GetNameList.
		/// </summary>
		public event System.EventHandler DropDownClosed;
		#endregion

		#region メンバー変数
		private System.ComponentModel.Container components = null;

		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private ValleLia.Forms.Controls.FlatButton addButton;
		private ValleLia.Forms.Controls.FlatButton deleteButton;

		/// <summary>
		/// Row index of a cell left empty, kept between CellEndEdit and the deferred removal; set
		/// to -1 once that row is removed.
		/// </summary>
		private int deleteRowIndex;
		#endregion

		#region コンストラクタ
		public AutomaticConnectionGenericRoomSettingDropDown()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Rows are 20 logical units high, converted to device pixels for the current DPI.
			int rowHeight = (int)ValleLia.Application.DpiHelper.ToDevice(20);
			this.dataGridView.RowTemplate.Height = rowHeight;

			// Replaces the FormBorderStyle.None set in InitializeComponent, so this must run after
			// it.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		}
		#endregion

		#region メンバー関数

		#region コントロールイベントハンドラ

		#region ダイアログ
		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			// Registered as a drop-down once shown; OnClosed removes the same registration.
			ValleLia.Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);

			// Subscribers are notified only after base.OnClosed and FormManager.Remove have run.
			if (DropDownClosed != null)
			{
				DropDownClosed(this, e);
			}
		}
		#endregion

		#region ボタンイベントハンドラ

		private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			// A non-empty value keeps its row and re-enables the buttons that
			// AddButton_ButtonClick disabled; a value of only spaces counts as non-empty here, and
			// GetNameList drops it later.
			if (cell.Value != null && string.IsNullOrEmpty(cell.Value.ToString()) == false)
			{
				this.addButton.Enabled = true;
				this.deleteButton.Enabled = (this.dataGridView.SelectedCells.Count == 0 ? false : true);
				return;
			}

			// エディット終了後ではRowsを変更できないので一連の処理を持ち越す
			this.deleteRowIndex = e.RowIndex;
			// BeginInvoke queues DataGridView_CellEndEdited on the form's message loop, so it runs
			// only after this handler and the grid's own end-edit work have returned.
			this.BeginInvoke( new ValleLia.Forms.InvokeDelegate(DataGridView_CellEndEdited) );
		}
		private void DataGridView_CellEndEdited()
		{
			// Removes the row saved in CellEndEdit, for example a row just added by the add button
			// and left blank.
			this.dataGridView.Rows.RemoveAt(this.deleteRowIndex);
			this.deleteRowIndex = -1;
			this.addButton.Enabled = true;
			this.deleteButton.Enabled = (this.dataGridView.SelectedCells.Count == 0 ? false : true);
		}

		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// With MultiSelect off, at most one cell is selected, so delete is enabled exactly
			// when one cell is selected.
			this.deleteButton.Enabled = (this.dataGridView.SelectedCells.Count == 0 ? false : true);
		}

		private void AddButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Appends a blank row, makes its cell current and opens it for editing at once.
			int index = this.dataGridView.Rows.Add();
			this.dataGridView.SelectCell(0, index);
			this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];
			this.dataGridView.BeginEdit(false);

			// Both buttons stay off until editing ends; CellEndEdit, or the deferred removal,
			// turns them back on.
			this.addButton.Enabled = false;
			this.deleteButton.Enabled = false;
		}
		private void DeleteButton_ButtonClick(object sender, System.EventArgs e)
		{
			int index = -1;
			// Takes the row of the first selected cell. With no selection, index stays -1 and
			// nothing is removed.
			foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
			{
				index = cell.RowIndex;
				break;
			}
			if (index != -1)
			{
				this.dataGridView.Rows.RemoveAt(index);
			}
		}
		#endregion

		#region キーハンドラ
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			// Enter and Escape both simply close the form; returning true marks the key as
			// handled.
			if (keyData == System.Windows.Forms.Keys.Return)
			{
				this.Close();
				return true;
			}
			if (keyData == System.Windows.Forms.Keys.Escape)
			{
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		#endregion
		#endregion

		/// <summary>
		/// Rows are appended after any that are already present, not replaced.
		/// </summary>
		public void SetNameList(System.Collections.Generic.List<string> nameList)
		{
			foreach (string name in nameList) {
				int index = this.dataGridView.Rows.Add();
				this.dataGridView.Rows[index].Cells[0].Value = name;
			}
		}

		/// <summary>
		/// Skips null, empty and whitespace-only cells; a value such as " A " is kept with its
		/// spaces, because only the test is trimmed.
		/// </summary>
		public System.Collections.Generic.List<string> GetNameList()
		{
			List<string> nameList = new List<string>();
			foreach (DataGridViewRow row in this.dataGridView.Rows) {
				if (row.Cells[0].Value == null || string.IsNullOrEmpty(row.Cells[0].Value.ToString())) {
					continue;
				}
				if (string.IsNullOrEmpty(row.Cells[0].Value.ToString().Trim())) {
					continue;
				}
				nameList.Add(row.Cells[0].Value.ToString());
			}
			return nameList;
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// Users cannot add or delete rows directly, headers are hidden and only single cells can
		/// be selected; the end-edit and selection handlers are attached here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionGenericRoomSettingDropDown));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeColumns = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.nameColumn});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[0];
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
			// 
			// AutomaticConnectionGenericRoomSettingDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticConnectionGenericRoomSettingDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed first, and the finally block makes sure base.Dispose still
			// runs if that throws.
			if (disposing) {
				try {
				if( components != null )
					components.Dispose();
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose(disposing);
			}
		}
	}
}
