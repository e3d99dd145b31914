/*
 * Edits the list of back-data column settings as a grid inside a local-settings dialog.
 * ImportSettings loads PolyBackDataSettings from the settings store and creates one grid row per
 * setting, keeping the setting object in the row's Tag; ExportSettings writes the list and the
 * pipe-only flag back. While the panel is open the grid is the working copy: rows can be deleted,
 * dragged or moved with the up/down buttons without touching backDataSettings, so
 * UpdateBackDataSettings must rebuild the list from row order before any code reads it. Add and
 * Edit open OptionPolyPipeBackDataDialog, update the list and its sort numbers, then rebuild the
 * grid and restore the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using static ValleLia.Commands.Drawing.PolyBackDataSetting;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 共通パネル
    /// </summary>
    public class OptionPolyPipeBackDataPanel : UserControl, ILocalSettingsPanel
    {
        #region メンバ変数

        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonDel;
        /// <summary>
        /// Grid whose rows mirror backDataSettings in the same order; each row's Tag holds its
        /// PolyBackDataSetting, and the drag-drop and up/down support set in InitializeComponent
        /// reorders rows only in the grid.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private System.Windows.Forms.CheckBox checkBoxPipeOnly;
        /// <summary>
        /// Columns are added as Column2, Column3, Column1, so they show the type's display name,
        /// the title and the sort number, matching the cell arrays built in UpdateDataGridView and
        /// buttonAdd_Click.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.ComponentModel.IContainer components;

        //設定
        private PolyBackDataSettings backDataSettings;

        //参照
        private ValueList polyTypeValueList;

        #endregion

        #region コンストラクタと破棄

        public OptionPolyPipeBackDataPanel()
        {
            InitializeComponent();

            //標準フォント
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Starts empty; ImportSettings fills it, and afterwards it can lag behind the grid
            // until UpdateBackDataSettings runs. polyTypeValueList below turns a type name into
            // the text shown in the first column.
            backDataSettings = new PolyBackDataSettings();

            //参照リストの取得
            polyTypeValueList = ValleLia.Application.ValueLists["PolyBackDataType"];

            //ボタン画像設定
            upButton.Image = ValleLia.Application.SmallImages["ArrowUp"];
            downButton.Image = ValleLia.Application.SmallImages["ArrowDown"];
        }
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPolyPipeBackDataPanel));
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxPipeOnly = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowDrop = true;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column2,
            this.Column3,
            this.Column1});
            this.dataGridView1.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridView1.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.NotSelectColumns = null;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowsDownButton = this.downButton;
            this.dataGridView1.RowsUpButton = this.upButton;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            this.dataGridView1.CellStateChanged += new System.Windows.Forms.DataGridViewCellStateChangedEventHandler(this.dataGridView1_CellStateChanged);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 37.5F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 37.5F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 25F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // checkBoxPipeOnly
            // 
            resources.ApplyResources(this.checkBoxPipeOnly, "checkBoxPipeOnly");
            this.checkBoxPipeOnly.Name = "checkBoxPipeOnly";
            this.checkBoxPipeOnly.UseVisualStyleBackColor = true;
            // 
            // OptionPolyPipeBackDataPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxPipeOnly);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Name = "OptionPolyPipeBackDataPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region ILocalSettingsPanel(設定の初期化、更新、変更処理)

        /// <summary>
        /// 初期化処理
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            //DataGridViewのクリア
            dataGridView1.Rows.Clear();

            //登録データをロードしてリストに更新
            backDataSettings.Load(data.LocalSettings);
            // If the store has no PolyBackDataSettings.Count key, Load has filled the defaults, so
            // a fresh store still shows ten rows.
            UpdateDataGridView();

            //配管のみ
            checkBoxPipeOnly.Checked = data.LocalSettings.GetBoolean("PolyBackDataSettings.PipeOnly", false);

            //ボタンの活性状態を更新
            UpdateEnabled();
        }
        /// <summary>
        /// 設定の反映処理
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            //メモリデータのバックアップ更新
            UpdateBackDataSettings();

            //登録データをセーブ
            backDataSettings.Save(data.LocalSettings);

            // The pipe-only flag is kept under its own key beside the list and read back in
            // ImportSettings with false as default.
            data.LocalSettings.Boolean["PolyBackDataSettings.PipeOnly"] = checkBoxPipeOnly.Checked;
        }
        /// <summary>
        /// This panel needs no work on dialog updates or action messages, so both hooks are empty.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {

        }

        //外部からの指定通知
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {

        }
        #endregion

        #region 選択された値
        /// <summary>
        /// 選択されたインデックス
        /// </summary>
        private int GetSelectedIndex()
        {
            // With several rows selected the row taken is SelectedRows[0], whose position follows
            // DataGridView's own ordering; -1 means nothing is selected.
            if (dataGridView1.SelectedRows != null && dataGridView1.SelectedRows.Count > 0)
            {
                return dataGridView1.SelectedRows[0].Index;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 選択された数
        /// </summary>
        private int GetSelectedCount()
        {
            // Returns 0 rather than failing when SelectedRows is null.
            if (dataGridView1.SelectedRows != null && dataGridView1.SelectedRows.Count > 0)
            {
                return dataGridView1.SelectedRows.Count;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region ボタンの活性状態の更新
        /// <summary>
        /// ボタンの活性判断とアップダウンの更新
        /// </summary>
        private void UpdateEnabled()
        {
            //選択数
            int count = GetSelectedCount();

            // Add works with no selection (insert at the top) or one (insert below it), Edit needs
            // exactly one row, Delete takes any selection. Example: three selected rows enable
            // only Delete.
            buttonAdd.Enabled = (count < 2);
            buttonEdit.Enabled = (count == 1);
            buttonDel.Enabled = (count != 0);

        }

        #endregion

        #region メモリデータとビューコントロールデータの同期
        /// <summary>
        /// バックアップメモリデータを更新
        /// </summary>
        private void UpdateBackDataSettings()
        {
            // Rebuilds the list from row Tags in current grid order, so deletions and moves made
            // in the grid reach backDataSettings; every row must carry a PolyBackDataSetting Tag
            // for the cast to succeed.
            backDataSettings.Clear();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                backDataSettings.Add((PolyBackDataSetting)row.Tag);
            }
        }

        /// <summary>
        /// ビューコントロールを更新
        /// </summary>
        private void UpdateDataGridView()
        {
            // Rebuilds all rows in list order; sort numbers only change the displayed text, not
            // the row order.
            dataGridView1.Rows.Clear();

            foreach (var setting in backDataSettings)
            {
                object[] array = { polyTypeValueList.NameOfValue(setting.Type.ToString()), setting.Title, setting.SortOrderNoString };
                int rowNo = dataGridView1.Rows.Add(array);
                dataGridView1.Rows[rowNo].Tag = setting;
            }
        }
        #endregion

        #region 削除ボタンが押された
        /// <summary>
        /// 選択したものを削除する
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            // Rows are removed only from the grid; backDataSettings picks up the deletion at the
            // next UpdateBackDataSettings.
            var indexList = new List<int>();
            if (dataGridView1.SelectedRows != null && dataGridView1.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    indexList.Add(row.Index);
                }
            }

            //大きい値から先に削除する
            indexList.Sort();
            // Descending order keeps pending indices valid: with rows 1 and 3 selected, row 3 goes
            // first, so row 1 is still at index 1 when its turn comes.
            indexList.Reverse();

            //選択で複数が有った時に、間違って消してしまわないように最後にする
            foreach (var index in indexList)
            {
                dataGridView1.Rows.RemoveAt(index);
            }
        }
        #endregion

        #region 追加ボタンが押された。
        /// <summary>
        ///  追加ボタンを押した時
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            //現在選択インデックス
            int selectedIndex = GetSelectedIndex();

            //ダイヤログ
            var dialog = new OptionPolyPipeBackDataDialog();

            // The list is synced only after OK, so a cancelled dialog leaves the grid and list as
            // they were.
            if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                //メモリデータのバックアップ更新
                UpdateBackDataSettings();

                //データの作成と追加
                var setting = new PolyBackDataSetting();
                setting.TypeString = dialog.ColumnType;
                setting.Title = dialog.Title;
                // Starting at 0 lets UpdateSortOrderNo see a change whenever the dialog gives a
                // non-zero number, so any existing holder of that number is shifted; a dialog
                // value of 0 leaves it unranked.
                setting.SortOrderNo = 0;

                //アイテム追加場所
                int insertIndex = 0;
                //選択があるなら、そのカラムは移動するので、その次の場所
                if (selectedIndex >= 0)
                {
                    // Example: with row 2 selected the new setting goes to index 3, directly below
                    // it; with nothing selected it goes to index 0.
                    insertIndex = selectedIndex + 1;
                }

                //ソート順に挿入して、スペースをあける
                if (backDataSettings.Count > insertIndex)
                {
                    // List and grid get the insert at the same index so their orders stay equal;
                    // UpdateSortOrderNo then assigns the dialog's number and bumps any run of
                    // colliding numbers.
                    backDataSettings.Insert(insertIndex, setting);
                    //ソート順重複分は開ける
                    backDataSettings.UpdateSortOrderNo(insertIndex, dialog.SortOrderNo);
                    //グリッド更新
                    object[] array = { polyTypeValueList.NameOfValue(setting.Type.ToString()), setting.Title, setting.SortOrderNoString };
                    dataGridView1.Rows.Insert(insertIndex, array);
                    dataGridView1.Rows[insertIndex].Tag = setting;
                }
                else//最後
                {
                    // Reached when the insert position is at the end (empty list, or the last row
                    // selected); the appended setting lands exactly at insertIndex, so the
                    // selection below still finds it.
                    backDataSettings.Add(setting);
                    //ソート順重複分は開ける
                    backDataSettings.UpdateSortOrderNo(insertIndex, dialog.SortOrderNo);
                    //グリッド更新
                    object[] array = { polyTypeValueList.NameOfValue(setting.Type.ToString()), setting.Title, setting.SortOrderNoString };
                    int rowNo = dataGridView1.Rows.Add(array);
                    dataGridView1.Rows[rowNo].Tag = setting;
                }

                //ソート結果を反映
                UpdateDataGridView();

                //選択を解除
                dataGridView1.ClearSelection();

                //追加した行を選択
                dataGridView1.Rows[insertIndex].Selected = true;
            }
        }

        #endregion

        #region 編集ボタンが押された

        /// <summary>
        /// 選択に対して編集
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            int selectedIndex = GetSelectedIndex();

            //メモリデータのバックアップ更新
            UpdateBackDataSettings();

            // The list was just rebuilt from the grid, so the grid row index addresses the same
            // setting here.
            var setting = backDataSettings[selectedIndex];

            //ダイヤログ
            var dialog = new OptionPolyPipeBackDataDialog();
            dialog.ColumnType = setting.TypeString;
            dialog.Title = setting.Title;
            dialog.SortOrderNo = setting.SortOrderNo;

            // setting is the same object stored in the row's Tag, so changing its fields changes
            // what that row refers to; on Cancel nothing is modified.
            if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                //変更を反映
                setting.TypeString = dialog.ColumnType;
                setting.Title = dialog.Title;
                //ソート順重複分は開ける
                backDataSettings.UpdateSortOrderNo(selectedIndex, dialog.SortOrderNo);

                //データグリッドの反映
                dataGridView1.Rows[selectedIndex].Cells[0].Value = polyTypeValueList.NameOfValue(setting.Type.ToString());
                // The cells are written directly, then UpdateDataGridView rebuilds every row so
                // other rows whose numbers UpdateSortOrderNo shifted show their new values; row
                // order is unchanged, so selectedIndex still points at the edited row.
                dataGridView1.Rows[selectedIndex].Cells[1].Value = setting.Title;
                dataGridView1.Rows[selectedIndex].Cells[2].Value = setting.SortOrderNoString;

                //ソート結果を反映
                UpdateDataGridView();

                //選択を解除
                dataGridView1.ClearSelection();

                //元の行を選択
                dataGridView1.Rows[selectedIndex].Selected = true;
            }
        }
        #endregion

        #region 選択状態が変わった
        ///ビューでの選択が変更
        private void dataGridView1_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            //選択が変わったのでボタンの状態を更新する
            UpdateEnabled();
        }
        /// <summary>
        /// ダブルクリックで編集
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report -1 for the row or column, so only double-clicks on data cells
            // open the editor.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                // Reuses the Edit handler, which acts on the current selection rather than on
                // e.RowIndex.
                buttonEdit_Click(null, null);
            }
        }
        /// <summary>
        /// 選択終了
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            //選択が変わったのでボタンの状態を更新する
            UpdateEnabled();
        }
        #endregion
    }
}
