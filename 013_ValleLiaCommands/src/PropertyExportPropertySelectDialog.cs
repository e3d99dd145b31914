/*
 * Shows a dialog that lists properties as rows, each with a check box, a category and a name, and
 * an optional value column, and returns the rows the user checked. Before the form is shown,
 * callers set the public fields and may call AddPropertyValueColumn and SetDefaultWidth. On Load
 * the rows are built from the entity's or the caller's property IDs plus any extra entries, after
 * category and ID exclusions. Check box clicks and edits go through handlers that share
 * skipDgvValueChangedEvent, so that check states set by code are not spread again to the selected
 * rows. After the dialog closes, GetSelectInfos or GetSelectPropertyIDs read the column 0 check
 * states, or the selection in OneSelectMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands
{
    /// <summary>
    /// プロパティ選択ダイアログ
    /// </summary>
    public class PropertyExportPropertySelectDialog : Form
    {
        /// <summary>
        /// 対象のオブジェクトのデータベースクラス
        /// </summary>
        public DbEntity DbEntity;

        /// <summary>
        /// 対象のオブジェクトの，プロパティの ID だけのリスト
        /// </summary>
        public StringCollection PropertyIDs;

        /// <summary>
        /// プロパティIDと，プロパティ値の表示
        /// </summary>
        public Dictionary<string, string> PropertyValues;

        /// <summary>
        /// テキスト連携できないプロパティの除外
        /// </summary>
        public bool NotTextLinkOnly;

        /// <summary>
        /// 親の盤情報 (2次側・1次側) のテキスト連携情報を表示するかどうか
        /// </summary>
        public bool ShowElBoardInfo;

        /// <summary>
        /// 集計情報を非表示にするかどうか
        /// </summary>
        public bool HideAggregate;

        /// <summary>
        /// 部材情報 (BLCJ標準 仕様属性項目) (BLCJ標準) を表示するかどうか
        /// </summary>
        public bool ShowPartsStemInfo;

        /// <summary>
        /// 1行だけ選択するモード
        /// </summary>
        public bool OneSelectMode;


        /// <summary>
        /// データ連携が実施可能なプロパティだけを出力するかどうか
        /// </summary>
        public bool CheckDataLink;

        /// <summary>
        /// 図面アプリケーション上だけ持つ追加項目
        /// </summary>
        public IEnumerable<PropertyInfo> ExtraPropertyIDs;

        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.DataGridView dataGridViewProperty;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelEntity;
        /// <summary>
        /// Code elsewhere in the class reads these columns by position: 0 is the check box, 1 the
        /// category and 2 the name, while AddPropertyValueColumn appends the value column as index
        /// 3.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn checkBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn categoryNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyNameColumn;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// DataGridViewのチェックボックスの変更の受付制御
        /// </summary>
        private bool skipDgvValueChangedEvent;

        #region プロパティインスタンスの管理

        /// <summary>
        /// プロパティテーブル追加時に発生するイベント
        /// </summary>
        public event EventHandler DataGridViewRowsAdded;

        /// <summary>
        /// DataGridViewRowsAdded イベント発生時に呼び出されます。
        /// </summary>
        /// <param name="e">イベントハンドラ</param>
        protected void OnDataGridViewRowsAdded(EventArgs e)
        {
            // With no subscriber the event is null, so it is raised only when a handler is
            // attached.
            if (DataGridViewRowsAdded != null)
            {
                DataGridViewRowsAdded(this, e);
            }
        }

        #endregion

        #region コンストラクタ
        //***********************************************************************************
        //*
        //*　機能　   ： コンストラクタ。
        //*
        //*　論理構成 ：
        //*
        //***********************************************************************************
        public PropertyExportPropertySelectDialog()
        {
            //
            // Windows フォーム デザイナで必要です。
            //
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            //サイズ調整有効
            this.FormBorderStyle = FormBorderStyle.Sizable;
            //最小サイズを設定
            this.MinimumSize = new System.Drawing.Size(Application.DpiHelper.ToDevice(300), Application.DpiHelper.ToDevice(170));

            //チェックボックスは選択不可
            dataGridViewProperty.NotSelectColumns = new int[] { 0 };
        }
        #endregion


        #region デストラクタ
        //***********************************************************************************
        //*
        //*　機能　   ： 後始末をする使用中の、リソースすべてに対してクリーンアップします。
        //*
        //*　論理構成 ： アンマネージ コードを使われたら、Disposeメソッドを呼びだして下さい。
        //*               
        //***********************************************************************************
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, and base.Dispose
            // runs in both cases.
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
        #region Windows フォーム デザイナで生成されたコード
        //***********************************************************************************
        //*
        //*　機能　   ： コントロールの配置
        //*
        //*　論理構成 ： Windows フォーム デザイナでこのメソッドの中身を再生成しないで下さい。
        //*               
        //***********************************************************************************
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportPropertySelectDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelEntity = new System.Windows.Forms.Label();
            this.dataGridViewProperty = new ValleLia.Forms.Controls.DataGridView();
            this.checkBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.categoryNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelEntity
            // 
            resources.ApplyResources(this.labelEntity, "labelEntity");
            this.labelEntity.AutoEllipsis = true;
            this.labelEntity.Name = "labelEntity";
            // 
            // dataGridViewProperty
            // 
            this.dataGridViewProperty.AllowUserToAddRows = false;
            this.dataGridViewProperty.AllowUserToDeleteRows = false;
            this.dataGridViewProperty.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
            this.dataGridViewProperty.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataGridViewProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkBoxColumn,
            this.categoryNameColumn,
            this.propertyNameColumn});
            this.dataGridViewProperty.Name = "dataGridViewProperty";
            this.dataGridViewProperty.RowHeadersVisible = false;
            this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewProperty.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewProperty_NotSelectColumnCellClick);
            this.dataGridViewProperty.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewProperty_CellValueChanged);
            this.dataGridViewProperty.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridViewProperty_CurrentCellDirtyStateChanged);
            // 
            // checkBoxColumn
            // 
            resources.ApplyResources(this.checkBoxColumn, "checkBoxColumn");
            this.checkBoxColumn.Name = "checkBoxColumn";
            // 
            // categoryNameColumn
            // 
            resources.ApplyResources(this.categoryNameColumn, "categoryNameColumn");
            this.categoryNameColumn.Name = "categoryNameColumn";
            this.categoryNameColumn.ReadOnly = true;
            this.categoryNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // propertyNameColumn
            // 
            this.propertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.propertyNameColumn, "propertyNameColumn");
            this.propertyNameColumn.Name = "propertyNameColumn";
            this.propertyNameColumn.ReadOnly = true;
            this.propertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PropertyExportPropertySelectDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelEntity);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.dataGridViewProperty);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyExportPropertySelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.PropertyExportPropertySelectDialog_Load);
            this.Shown += new System.EventHandler(this.PropertyExportPropertySelectDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region パブリック メンバ
        /// <summary>
        /// プロパティ一覧のDataGridViewを取得する
        /// </summary>
        public ValleLia.Forms.Controls.DataGridView DataGridViewProperty
        {
            get
            {
                return this.dataGridViewProperty;
            }
        }

        /// <summary>
        /// DataGridViewの初期化。
        /// ※列幅EXとは異なり、すべての列を末尾に追加します。
        /// </summary>
        private void DataGridViewInit()
        {
            PropertyInfo info;

            int rowindex;

            //図面アプリケーションで追加する情報
            PropertyInfo extraInfo;

            StringCollection propertyIDs = this.PropertyIDs;

            // When DbEntity is set, its own ID list replaces the PropertyIDs field entirely, and
            // IDs whose state is F are left out.
            if (this.DbEntity != null)
            {
                // 拾い集計項目は非表示になるので、リストから次の条件で削除する。
                // その上で、表示変更フラグがtrue(表示しない)を出力するリストとする。
                var ids = this.DbEntity.GetPropertyIDs();

                propertyIDs = new StringCollection();
                foreach (string id in ids)
                {
                    if (this.DbEntity.GetPropertyState(id) != DbEntity.PropertyState.F)
                    {
                        propertyIDs.Add(id);
                    }
                }
            }

            var propertyExists = false;

            // The value column exists only if AddPropertyValueColumn ran before Load, because this
            // check decides whether column 3 is filled.
            bool needPropertyValue = dataGridViewProperty.Columns.Contains("propertyValueColumn");
            // Both exclusion lists are built once per initialisation and then applied to every
            // candidate row.
            var exceptCategory = this.GetExceptCategoryList();
            var exceptProperty = this.GetExceptPropertyIDs();

            if (propertyIDs != null)
            {
                info = null;

                // isTextCommand is simply the negation of NotTextLinkOnly.
                bool isTextCommand = (NotTextLinkOnly == false) ? true : false;

                var infos = Application.PropertyInfos.GetInfos(propertyIDs, isTextCommand);

                foreach (var item in infos)
                {
                    info = item;

                    // The data-link filter applies only to this main list, not to the extra
                    // entries below.
                    if (CheckDataLink && info.DataLink == false)
                    {
                        continue;
                    }

                    if (exceptCategory.Contains(info.Category) || exceptProperty.Contains(info.ID))
                    {
                        continue;
                    }

                    // The flag is raised while the row is added and its check set to false, so
                    // that CellValueChanged ignores these writes made by code.
                    skipDgvValueChangedEvent = true;

                    this.DataGridViewProperty.Rows.Add();
                    // Rows.Add appends at the end, so the new row's index is Count - 1.
                    var lastRowIndex = this.DataGridViewProperty.Rows.Count - 1;
                    // The PropertyInfo kept in Tag is what GetSelectPropertyIDs later reads the ID
                    // from.
                    this.DataGridViewProperty.Rows[lastRowIndex].Tag = info;
                    this.DataGridViewProperty[0, lastRowIndex].Value = false;
                    this.DataGridViewProperty[1, lastRowIndex].Value = info.Category;
                    this.DataGridViewProperty[2, lastRowIndex].Value = info.Name;

                    if (needPropertyValue)
                    {
                        if (!(PropertyValues is null))
                        {
                            var dicValue = default(string);
                            // A property with no entry in PropertyValues keeps an empty value
                            // cell.
                            if (PropertyValues.TryGetValue(info.ID, out dicValue))
                                DataGridViewProperty[3, lastRowIndex].Value = dicValue;
                        }

                    }
                    skipDgvValueChangedEvent = false;
                    propertyExists = true;
                }
                // The event is raised once, after the loop, and only if at least one row came from
                // the main list; rows from ExtraPropertyIDs never raise it.
                if (propertyExists)
                {
                    this.OnDataGridViewRowsAdded(EventArgs.Empty);
                }
            }

            //図面アプリケーションで追加する情報
            if (this.ExtraPropertyIDs != null)
            {
                // Extra entries are filtered by category only, not by the excluded IDs or
                // CheckDataLink, and they are appended after all main rows.
                foreach (var item in this.ExtraPropertyIDs)
                {
                    if (exceptCategory.Contains(item.Category))
                    {
                        continue;
                    }

                    extraInfo = item;
                    skipDgvValueChangedEvent = true;
                    this.DataGridViewProperty.Rows.Add();
                    rowindex = this.DataGridViewProperty.Rows.Count - 1;
                    this.DataGridViewProperty.Rows[rowindex].Tag = extraInfo;
                    this.DataGridViewProperty[0, rowindex].Value = false;
                    this.DataGridViewProperty[1, rowindex].Value = extraInfo.Category;
                    this.DataGridViewProperty[2, rowindex].Value = extraInfo.Name;

                    if (needPropertyValue)
                    {
                        if (!(this.PropertyValues is null))
                        {
                            var dicValue = default(string);
                            if (this.PropertyValues.TryGetValue(extraInfo.ID, out dicValue))
                                this.DataGridViewProperty[3, rowindex].Value = dicValue;
                        }
                    }
                    skipDgvValueChangedEvent = false;
                }
            }

            // In OneSelectMode the check column is hidden and only one row can be selected, so the
            // selection replaces the check boxes when results are read.
            if (OneSelectMode)
            {
                this.DataGridViewProperty.Columns[0].Visible = false;
                this.DataGridViewProperty.MultiSelect = false;
            }
        }

        /// <summary>
        /// 選択状態に合わせて、チェック状態を変更する
        /// </summary>
        private void SetCheckInSelectedRow()
        {
            // Every row's check is overwritten with its selection state. In OneSelectMode at most
            // one row is selected, so at most one row ends up checked.
            foreach (DataGridViewRow dgvRow in this.DataGridViewProperty.Rows)
            {
                dgvRow.Cells[0].Value = dgvRow.Selected;
            }
        }

        /// <summary>
        /// データグリッドビューの除外項目
        /// </summary>
        /// <returns></returns>
        private StringCollection GetExceptCategoryList()
        {
            // The base exclusion list comes from application options, and the three flags below
            // then adjust it.
            StringCollection exceptCategoryList = PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin);

            // Removing the two board categories from the exclusions makes them visible in the
            // grid.
            if (this.ShowElBoardInfo == true)
            {
                exceptCategoryList.Remove("親の盤情報 (2次側)");
                exceptCategoryList.Remove("盤情報 (1次側)");
            }

            if (this.HideAggregate == true)
            {
                // HideAggregate works the other way, by adding the aggregate category to the
                // exclusions.
                exceptCategoryList.Add("拾い集計");
            }

            if (this.ShowPartsStemInfo == true)
            {
                exceptCategoryList.Remove("部材情報(BLCJ標準 仕様属性項目)");
                exceptCategoryList.Remove("部材情報(BLCJ標準)");
            }

            return exceptCategoryList;
        }

        /// <summary>
        /// チェックされている行のプロパティを取得する。
        /// </summary>
        /// <returns>
        /// チェックされているプロパティのリスト。
        /// </returns>
        public PropertyExportPropertyInfos GetSelectInfos()
        {
            var retInfos = new PropertyExportPropertyInfos();
            var retInfo = default(PropertyExportPropertyInfo);
            // In OneSelectMode the check states are first rebuilt from the selection, so the
            // result is the selected row.
            if (OneSelectMode)
            {
                SetCheckInSelectedRow();
            }
            for (int i = 0; i < this.DataGridViewProperty.Rows.Count; i++)
            {
                // The cast relies on every row holding a bool in column 0, which DataGridViewInit
                // writes as false for each row it adds.
                if ((bool)this.DataGridViewProperty.Rows[i].Cells[0].Value == true)
                {
                    retInfo = new PropertyExportPropertyInfo();
                    // Category and name are copied from the displayed cell text, not from the
                    // PropertyInfo in Tag.
                    retInfo.CategoryName = this.DataGridViewProperty.Rows[i].Cells[1].Value.ToString();
                    retInfo.PropertyName = this.DataGridViewProperty.Rows[i].Cells[2].Value.ToString();
                    // Entries created here are never marked as totals.
                    retInfo.IsSum = false;

                    retInfos.Add(retInfo);
                }
            }
            return retInfos;
        }

        /// <summary>
        /// チェックされている行のプロパティを取得する。
        /// </summary>
        /// <returns>
        /// チェックされているプロパティのIDのリスト。
        /// </returns>
        public List<string> GetSelectPropertyIDs()
        {
            List<string> retPropertyIDs = new List<string>();

            PropertyInfo retInfo;

            if (OneSelectMode)
            {
                SetCheckInSelectedRow();
            }

            for (int i = 0; i < this.DataGridViewProperty.Rows.Count; i++)
            {

                DataGridViewRow dgvRow = this.DataGridViewProperty.Rows[i];
                bool isChecked = (bool)dgvRow.Cells[0].Value;

                if (isChecked == true)
                {

                    retInfo = dgvRow.Tag as PropertyInfo;

                    // Rows whose Tag is not a PropertyInfo are skipped, and an ID seen before is
                    // not added again, so the list keeps first-appearance order without
                    // duplicates.
                    if (retInfo != null && retPropertyIDs.Contains(retInfo.ID) == false)
                    {
                        retPropertyIDs.Add(retInfo.ID);
                    }
                }
            }
            return retPropertyIDs;
        }

        /// <summary>
        /// 除外するプロパティID(座標等)
        /// </summary>
        /// <returns></returns>
        public StringCollection GetExceptPropertyIDs()
        {
            var idList = new List<string>();
            var retIdList = new StringCollection();
            // This PropertyInfos instance is used only to expand each listed ID into its
            // equivalent IDs through GetSameIDs.
            var pInfos = new PropertyInfos();

            //削除対象のプロパティID
            idList.Add("Geometry.BasePointX");
            idList.Add("Geometry.BasePointY");
            idList.Add("Geometry.BasePointZ");

            // Each of the three base point IDs may expand to several IDs, and all of them go into
            // the returned collection.
            foreach (var id in idList)
            {
                foreach (var sameId in pInfos.GetSameIDs(id))
                {
                    retIdList.Add(sameId);
                }
            }

            return retIdList;
        }

        /// <summary>
        /// データグリッドビューに列を追加する。
        /// </summary>
        /// <param name="column">追加するデータグリッドビューの列</param>
        public bool AddColumn(DataGridViewColumn column)
        {
            // Any exception from Columns.Add is swallowed and reported to the caller as false.
            try
            {
                this.DataGridViewProperty.Columns.Add(column);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 値列が無い場合、プロパティ値列を追加する。
        /// 値列がある場合は何もしない。
        /// </summary>
        public void AddPropertyValueColumn()
        {
            //インデックス番号(ここでは 3 )列がプロパティ値
            if (dataGridViewProperty.Columns.Contains("propertyValueColumn") == true)
            {
                // The check by column name makes repeated calls do nothing, and DataGridViewInit
                // uses the same name to decide whether to fill values.
                return;
            }

            // With the three designer columns present, this column lands at index 3, which is the
            // index DataGridViewInit writes property values into.
            var column = new DataGridViewTextBoxColumn();
            column.Name = "propertyValueColumn";
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.ReadOnly = true;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            column.HeaderText = "プロパティ値";


            // 追加する列が、図形属性なのでここに追加する。
            this.DataGridViewProperty.Columns.Add(column);

            // プロパティ値(column)だけ大きくするため、
            // 図形属性列には、初期状態の幅を設定し、
            // プロパティ値(column)は Fill に設定します。
            DataGridViewProperty.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            // The name column stops filling and takes the category column's width, so only the
            // value column stretches. For example, with a 100-pixel category column the name
            // column becomes 100 pixels and the form grows by 100.
            DataGridViewProperty.Columns[2].Width = DataGridViewProperty.Columns[1].Width;

            //カテゴリ列の幅だけフォーム幅を拡張
            this.Width = DataGridViewProperty.Columns[1].Width + this.Width;
        }

        /// <summary>
        /// デフォルト時に利用されるフォーム幅調整
        /// 
        /// </summary>
        public void SetDefaultWidth(IEnumerable<string> calcTexts)
        {
            // The grid is cleared here and again at the end, so this sizing has to run before Load
            // fills the rows, or they would be lost.
            dataGridViewProperty.Rows.Clear();
            //先頭行追加
            int rowIndex = this.DataGridViewProperty.Rows.Add();
            var sizeModes = new List<DataGridViewAutoSizeColumnMode>();
            var firstColumn = this.DataGridViewProperty.Columns[0];
            this.DataGridViewProperty[0, rowIndex].Value = false;
            // raw totals the starting widths of column 0 and of each column that gets a sample
            // text.
            int raw = firstColumn.Width;
            sizeModes.Add(firstColumn.AutoSizeMode);
            //indexをinitialize
            var columnCount = dataGridViewProperty.Columns.Count;
            int index = 1;
            foreach (var column in calcTexts)
            {
                // Sample texts beyond the last column are ignored.
                if (index >= columnCount) break;

                this.DataGridViewProperty[index, rowIndex].Value = column;
                var dgvColumn = this.DataGridViewProperty.Columns[index];
                raw = raw + dgvColumn.Width;
                sizeModes.Add(dgvColumn.AutoSizeMode);
                // Each touched column is set to None so that AutoResizeColumns can size it to its
                // sample text; its saved mode is restored below.
                dgvColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                index = index + 1;
            }
            this.DataGridViewProperty.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
            //一時的にfillになっているのでrawは再計算
            int w = 0;
            int i = 0;
            // sizeModes[i] matches column i from 0 upward, so this loop sums the resized widths of
            // the same columns counted in raw and restores their modes.
            foreach(var dgvSizeMode in sizeModes)
            {
                var column = dataGridViewProperty.Columns[i];
                w = w + column.Width;
                column.AutoSizeMode = dgvSizeMode;
                i += 1;
            }
            //スクロールバー等フレームの幅にあわせる
            w = w + SystemInformation.VerticalScrollBarWidth;
            // The form grows by the widening of the columns plus room for a scroll bar. For
            // example, with raw 280, resized columns of 333 and a 17-pixel scroll bar, w is 350
            // and the form widens by 70.
            this.Width = this.Width + (w - raw);
            // Columns are sized to content again once their modes are restored, and then the
            // temporary sample row is removed.
            this.DataGridViewProperty.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
            DataGridViewProperty.Rows.Clear();
        }

        /// <summary>
        /// ロード時の初期設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyExportPropertySelectDialog_Load(object sender, EventArgs e)
        {
            // Any rows left in the grid, such as the sample row from SetDefaultWidth, are removed
            // before the real rows are built.
            dataGridViewProperty.Rows.Clear();

            var entity = this.DbEntity;
            if (entity != null)
            {
                string head = " [ ";
                string tail = " ] ";
                this.labelEntity.Text = head + entity.EntityName + tail;
            }
            else
            {
                //辞書上オブジェクト情報が無いので表示しない
                this.SuspendLayout();
                // Without an entity the label is hidden, and the grid moves up and grows by the
                // label's height so no gap is left.
                var labelChangeValue = this.labelEntity.Height;
                this.labelEntity.Visible = false;
                this.DataGridViewProperty.Top = this.DataGridViewProperty.Top - labelChangeValue;
                this.DataGridViewProperty.Height = this.DataGridViewProperty.Height + labelChangeValue;
                this.ResumeLayout();
            }

            // Rows are filled only after the label layout is settled.
            this.DataGridViewInit();
        }

        /// <summary>
        /// フォーム表示後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyExportPropertySelectDialog_Shown(object sender, EventArgs e)
        {
            //ターゲットが無い状態にするので、
            //強制的に未選択状態にする
            DataGridViewProperty.CurrentCell = null;
        }

        /// <summary>
        /// チェック付きの列を選択不可されている場合、行選択でのクリック操作を受け付ける
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewProperty_NotSelectColumnCellClick(
            object sender,
            DataGridViewCellMouseEventArgs e)
        {
            //有効な行
            if (e.ColumnIndex >= 0 &&
                e.RowIndex >= 0 &&
                e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A click on a row that is already selected changes the whole selection together,
                // while a click on an unselected row toggles only that row.
                if (DataGridViewProperty.Rows[e.RowIndex].Selected == true)
                {
                    var selectRows = DataGridViewProperty.SelectedRows;
                    //選択行状態が正しくない場合にはTrueから登録する
                    bool selectNextStatus = false;
                    //選択状態の更新
                    foreach (DataGridViewRow row in selectRows)
                    {
                        // If any editable check box in the selection is unchecked, all of them
                        // become checked; otherwise all become unchecked. For example, selected
                        // rows with true, false, true become all true, and a second click makes
                        // them all false.
                        if (selectNextStatus == false)
                        {
                            var cell = row.Cells[0] as DataGridViewCheckBoxCell;
                            //毎行の有効チェック処理
                            if (cell != null &&
                                cell.ReadOnly == false &&
                                ((bool)cell.Value == false))
                            {
                                //一個でも未チェックがあれば未チェックを選択状態にセットする
                                selectNextStatus = true;
                                break;
                            }
                        }
                    }

                    foreach (DataGridViewRow row in selectRows)
                    {
                        // The flag stops CellValueChanged from spreading each of these writes to
                        // the selected rows again.
                        skipDgvValueChangedEvent = true;
                        var cell = row.Cells[0] as DataGridViewCheckBoxCell;
                        //毎行の有効チェック処理
                        if (cell != null && cell.ReadOnly == false)
                        {
                            cell.Value = selectNextStatus;
                        }
                        skipDgvValueChangedEvent = false;
                    }

                }
                else
                {
                    // Only the clicked row is toggled here, and read-only check boxes are left as
                    // they are.
                    skipDgvValueChangedEvent = true;
                    var cell = DataGridViewProperty.Rows[e.RowIndex].Cells[0] as DataGridViewCheckBoxCell;
                    if (cell != null && cell.ReadOnly == false)
                    {
                        cell.Value = (!(bool)cell.Value);
                    }
                    skipDgvValueChangedEvent = false;
                }

                //チェック状態をセルに反映
                DataGridViewProperty.RefreshEdit();

            }

        }

        /// <summary>
        /// チェックボックス列の値変更のイベントをきっかけに処理を実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewProperty_CurrentCellDirtyStateChanged(
            object sender,
            EventArgs e)
        {

            //ここが無いとイベントタイミング及び値更新が効かない
            if (DataGridViewProperty.IsCurrentCellDirty == false)
            {
                // Only a pending edit needs committing, so a clean cell is ignored.
                return;
            }

            // Committing at once makes CellValueChanged fire on each check box click, rather than
            // only when the cell loses focus.
            if (DataGridViewProperty.CurrentCell is DataGridViewCheckBoxCell)
            {
                //フォーカス外れ処理
                //Update()関数が効かないのでこれで対処
                DataGridViewProperty.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// チェック付きの列に値が挿入されたイベントを受取った際に実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewProperty_CellValueChanged(
            object sender,
            DataGridViewCellEventArgs e)
        {
            // Writes made by code set this flag, so only user edits reach the spreading logic
            // below.
            if (skipDgvValueChangedEvent)
            {
                //一時的にイベントを受けないように
                return;
            }

            //有効な行
            if (e.ColumnIndex == 0 &&
                e.RowIndex >= 0)
            {
                //選択中の行の時のみ選択中の何もかも変更する。
                var cell = DataGridViewProperty[0, e.RowIndex] as DataGridViewCheckBoxCell;
                // The new check state is copied to every editable check box in the selected rows,
                // but only when the changed cell is itself selected; read-only cells keep their
                // value.
                if (cell != null &&
                    cell.Selected == true)
                {
                    var select = (bool)cell.Value;
                    foreach (DataGridViewRow row in DataGridViewProperty.SelectedRows)
                    {
                        var itemCell = DataGridViewProperty[0, row.Index] as DataGridViewCheckBoxCell;
                        if (itemCell != null &&
                            itemCell.ReadOnly == false)
                        {
                            itemCell.Value = select;
                        }
                    }

                }
            }
        }
        #endregion

    }
}
