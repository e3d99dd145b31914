/*
 * Edits a list of shafts, each a grid row holding a Guid in the first column and a name in the
 * second. A caller fills the grid with SetShaftList, shows the dialog, and after OK reads the rows
 * back in grid order with GetShaftList. Adding and renaming both keep names distinct by appending
 * " (n)" with the first free n, starting at 2. The isSkipEvent flag mutes the selection handler
 * while code adds rows, and each such method then calls the handler once so the delete button
 * matches the selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 自動竪系統作図-他シャフト設定ダイアログ
    /// </summary>
    public class AutomaticShaftRouteCreateShaftSettingDialog : Form
    {

        #region コントロール

        /// <summary>
        /// The up and down buttons are handed to this grid through RowsUpButton and RowsDownButton
        /// and get no click handler in this class.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private Button cancelButton;
        private Button okButton;
        private FlatButton itemUpButton;
        private FlatButton itemDownButton;
        private FlatButton deleteButton;
        private FlatButton addButton;
        private DataGridViewTextBoxColumn idColumn;
        private DataGridViewTextBoxColumn shaftColumn;
        private System.ComponentModel.Container components;

        #endregion

        #region メンバ

        /// <summary>
        /// True only while code is adding rows, so DataGridView_SelectionChanged returns early
        /// instead of updating the delete button once per row.
        /// </summary>
        private bool isSkipEvent;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutomaticShaftRouteCreateShaftSettingDialog()
        {

            //初期化
            InitializeComponent();

            //DPI対応
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            //デザインウインドウで上手く制御出来ない部分
            FormBorderStyle = FormBorderStyle.Sizable;

        }

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateShaftSettingDialog));
            dataGridView = new ValleLia.Forms.Controls.DataGridView();
            idColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            shaftColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            itemDownButton = new ValleLia.Forms.Controls.FlatButton();
            itemUpButton = new ValleLia.Forms.Controls.FlatButton();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            deleteButton = new ValleLia.Forms.Controls.FlatButton();
            addButton = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            dataGridView.AllowDrop = true;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridView, "dataGridView");
            dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.ColumnHeadersVisible = false;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            idColumn,
            shaftColumn});
            dataGridView.DisplayDisabled = false;
            dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            dataGridView.Name = "dataGridView";
            dataGridView.RowHeadersVisible = false;
            dataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridView.RowsDownButton = itemDownButton;
            dataGridView.RowsUpButton = itemUpButton;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            dataGridView.SelectionChanged += new EventHandler(DataGridView_SelectionChanged);
            // 
            // idColumn
            // 
            resources.ApplyResources(idColumn, "idColumn");
            idColumn.Name = "idColumn";
            // 
            // shaftColumn
            // 
            shaftColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(shaftColumn, "shaftColumn");
            shaftColumn.Name = "shaftColumn";
            // 
            // itemDownButton
            // 
            resources.ApplyResources(itemDownButton, "itemDownButton");
            itemDownButton.ButtonImageKey = "ArrowDown";
            itemDownButton.FlatStyle = false;
            itemDownButton.Name = "itemDownButton";
            itemDownButton.ShowImage = true;
            itemDownButton.ShowText = false;
            // 
            // itemUpButton
            // 
            resources.ApplyResources(itemUpButton, "itemUpButton");
            itemUpButton.ButtonImageKey = "ArrowUp";
            itemUpButton.FlatStyle = false;
            itemUpButton.Name = "itemUpButton";
            itemUpButton.ShowImage = true;
            itemUpButton.ShowText = false;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            // 
            // deleteButton
            // 
            resources.ApplyResources(deleteButton, "deleteButton");
            deleteButton.FlatStyle = false;
            deleteButton.Name = "deleteButton";
            deleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            deleteButton.ButtonClick += new System.EventHandler(DeleteButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(addButton, "addButton");
            addButton.FlatStyle = false;
            addButton.Name = "addButton";
            addButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            addButton.ButtonClick += new System.EventHandler(AddButton_ButtonClick);
            // 
            // AutomaticShaftRouteCreateShaftSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(deleteButton);
            this.Controls.Add(addButton);
            this.Controls.Add(itemUpButton);
            this.Controls.Add(itemDownButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(dataGridView);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutomaticShaftRouteCreateShaftSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region 破棄

        /// <summary>
        /// 使用中のリソースを破棄します
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region メソッド
        /// <summary>
        /// Rows come back in their current grid order, so reordering in the dialog changes the list
        /// order; cell 0 must hold a Guid and cell 1 a non-null value.
        /// </summary>
        public List<Tuple<Guid, string>> GetShaftList()
        {
            List<Tuple<Guid, string>> list = new List<Tuple<Guid, string>>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                list.Add(new Tuple<Guid, string>((Guid)row.Cells[0].Value, row.Cells[1].Value.ToString()));
            }
            return list;
        }

        /// <summary>
        /// Appends rows after any already in the grid; each tuple gives the Guid for column 0 and
        /// the name for column 1.
        /// </summary>
        public void SetShaftList(List<Tuple<Guid, string>> shaftList)
        {
            isSkipEvent = true;
            foreach (Tuple<Guid, string> shaft in shaftList)
            {
                int rowIndex = dataGridView.Rows.Add();
                DataGridViewRow row = dataGridView.Rows[rowIndex];
                Guid guid = shaft.Item1;
                row.Cells[0].Value = guid;
                row.Cells[1].Value = shaft.Item2;
            }
            isSkipEvent = false;
            // e is null here, which the handler allows because it reads only the grid's selection.
            DataGridView_SelectionChanged(this, null);
        }

        #endregion

        #region イベント
        /// <summary>
        /// 追加ボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddButton_ButtonClick(
            object sender,
            EventArgs e)
        {

            //名前のリストを作成
            List<string> nameList = new List<string>();
            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                nameList.Add(dataGridView.Rows[i].Cells[1].Value.ToString());
            }

            // Builds a suggested name: if the grid already holds the default name and the default
            // plus " (2)", the loop moves past both and suggests the default plus " (3)".
            string newShaftName = "新規シャフト";
            string tempName = newShaftName;
            int index = 2;
            while (nameList.Contains(tempName))
            {
                tempName = newShaftName + " (" + index + ")";
                index++;
            }

            //シャフト名の入力
            string name = null;
            // The input dialog gets the suggestion and the current names; a row is added only on
            // OK, using the name it returned through ref.
            if (ValleLia.Forms.NameInputDialog.Show("シャフトの追加", "シャフト名", tempName, nameList.ToArray(), ref name) != DialogResult.OK)
            {
                return;
            }

            isSkipEvent = true;
            int rowIndex = dataGridView.Rows.Add();
            DataGridViewRow row = dataGridView.Rows[rowIndex];
            // Each added shaft gets a fresh Guid, and renaming changes only column 1, so the Guid
            // stays with the row.
            Guid guid = Guid.NewGuid();
            row.Cells[0].Value = guid;
            row.Cells[1].Value = name;
            isSkipEvent = false;
            DataGridView_SelectionChanged(this, null);
        }

        /// <summary>
        /// 削除ボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteButton_ButtonClick(
            object sender,
            EventArgs e)
        {
            // Nothing is removed unless the user answers Yes.
            if (ValleLia.Application.MessageBox.ShowQuestionYesNo(
                "シャフトを削除します。対象のシャフトに描かれた竪系統も削除されますが続行しますか？",
                "シャフトの削除") != DialogResult.Yes)
            {
                return;
            }

            // Indexes are removed from highest to lowest so that each removal leaves the lower
            // indexes still to be removed pointing at the same rows; with rows 1 and 3 selected,
            // row 3 goes first, then row 1.
            List<int> indexList = new List<int>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                indexList.Add(row.Index);
            }
            indexList.Sort();
            indexList.Reverse();
            foreach (int index in indexList)
            {
                dataGridView.Rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// データグリッドでシェルの編集が終了した時に呼ばれます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridView_CellEndEdit(
            object sender, 
            DataGridViewCellEventArgs e)
        {
            //同じ名前がリストに入っていたら (2)を付ける
            //名前のリストを作成
            List<string> nameList = new List<string>();
            // The edited row itself is left out, so keeping a name unchanged does not add a suffix
            // to it.
            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                if (i != e.RowIndex)
                {
                    nameList.Add(dataGridView.Rows[i].Cells[1].Value.ToString());
                }
            }
            string name;
            // An empty or cleared name falls back to the same default name the add button uses.
            if (dataGridView.Rows[e.RowIndex].Cells[1].Value != null &&
                !string.IsNullOrEmpty(dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString()))
            {
                name = dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString();
            }
            else
            {
                name = "新規シャフト";
            }
            string tempName = name;
            int index = 2;
            // Same suffix rule as adding: renaming a row to "A" while "A" and "A (2)" exist stores
            // "A (3)".
            while (nameList.Contains(tempName))
            {
                tempName = name + " (" + index + ")";
                index++;
            }

            dataGridView.Rows[e.RowIndex].Cells[1].Value = tempName;
        }


        /// <summary>
        /// 行の選択状態の変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridView_SelectionChanged(
            object sender, 
            EventArgs e)
        {
            if (isSkipEvent)
            {
                return;
            }

            //削除ボタンは選択されていれば有効
            bool flag = (dataGridView.SelectedRows.Count != 0);
            // The delete button is enabled only while at least one row is selected.
            deleteButton.Enabled = flag;
        }
        #endregion
    }
}
