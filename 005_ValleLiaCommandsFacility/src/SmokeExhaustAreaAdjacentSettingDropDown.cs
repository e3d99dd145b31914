/*
 * Shows a borderless drop-down form whose grid lists the adjacent areas of one smoke exhaust area
 * and lets the user pick, reorder and delete them. The constructor adds one row per adjacent area
 * ID, then a trailing row holding 0 that serves as the slot for adding a new entry; the row-move,
 * delete and export code all keep that row last. Column 1 holds the raw uint ID, CellFormatting
 * turns it into an area name, and each selection change redraws the rubber for the chosen area on
 * the simulation panel. The selection and dropper buttons close the form with Retry or Abort, and
 * FormClosed raises DropDownClosed so a listener can read DialogResult, SelectedAdjacentAreaID or
 * GetUpdateSmokeExhaustAreaSetting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 副排煙エリア隣エリア設定ドロップダウンフォーム
    /// </summary>
    public class SmokeExhaustAreaAdjacentSettingDropDown : Form
    {
        /// <summary>
        /// 隣エリア情報テーブル
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView areaDataGridView;

        /// <summary>
        /// 隣エリア選択列
        /// </summary>
        private DataGridViewCustomTextColumn selectionColumn;

        /// <summary>
        /// 隣エリア列
        /// </summary>
        private DataGridViewCustomTextColumn adjacentAreaColumn;

        /// <summary>
        /// 隣エリア追加列
        /// </summary>
        private DataGridViewCustomTextColumn dropperColumn;

        /// <summary>
        /// 隣エリア削除列
        /// </summary>
        private DataGridViewCustomTextColumn deleteColumn;

        /// <summary>
        /// コンポーネント コンテナ
        /// </summary>
        private Container components;

        /// <summary>
        /// シミュレーションパネル
        /// </summary>
        private SimulationPanel simulationPanel;

        /// <summary>
        /// 副排煙エリア設定
        /// </summary>
        private Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting;

        /// <summary>
        /// エンティティキー
        /// </summary>
        private EntityKey entityKey;

        /// <summary>
        /// 副排煙エリアID
        /// </summary>
        private uint smokeExhaustAreaId;

        /// <summary>
        /// イベント処理をスキップするか
        /// </summary>
        private bool isSkipEvent;

        /// <summary>
        /// ドロップダウンが閉じた時に発生します。
        /// </summary>
        public event EventHandler DropDownClosed;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="simulationPanel">シミュレーションパネル</param>
        /// <param name="smokeExhaustAreaSetting">副排煙エリア設定</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <param name="smokeExhaustAreaId">副排煙エリアID</param>
        /// <param name="selectedAdjacentAreaId">選択されている隣エリアID</param>
        public SmokeExhaustAreaAdjacentSettingDropDown(SimulationPanel simulationPanel, Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting, EntityKey entityKey, uint smokeExhaustAreaId, uint selectedAdjacentAreaId)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // 隣エリアセルのドロップメニューボタンクリックイベント登録
            this.adjacentAreaColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(this.AreaDataGridView_AdjacentAreaCell_DropDownButtonClicked);
            // The image buttons in columns 0, 2 and 3 each get their own handler: columns 0 and 2
            // close the form with a distinct DialogResult, and column 3 deletes a row.
            this.selectionColumn.ImageButtonClicked += new DataGridViewCellEventHandler(this.AreaDataGridView_SelectionCell_ImageButtonClicked);
            this.dropperColumn.ImageButtonClicked += new DataGridViewCellEventHandler(this.AreaDataGridView_DropperCell_ImageButtonClicked);
            this.deleteColumn.ImageButtonClicked += new DataGridViewCellEventHandler(this.AreaDataGridView_DeleteCell_ImageButtonClicked);

            // Set after InitializeComponent, so it replaces the None border style assigned there
            // with a resizable tool-window frame.
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

            this.simulationPanel = simulationPanel;
            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;
            this.entityKey = entityKey;
            this.smokeExhaustAreaId = smokeExhaustAreaId;

            // If the ID is not in the setting, the grid stays empty and the rest of the
            // constructor is skipped, including the DialogResult preset.
            SmokeExhaustArea smokeExhaustArea = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
            if (smokeExhaustArea == null)
            {
                return;
            }

            // Defaults to row 0, so the first row is selected when selectedAdjacentAreaId matches
            // no row; IDs {4, 9} with 9 selected give rows [4, 9, 0] and selectedRowIndex 1.
            int selectedRowIndex = 0;
            // Suppresses AreaDataGridView_SelectionChanged while rows are added and selected, so
            // the rubber is drawn once, by the explicit call after filling.
            this.isSkipEvent = true;
            List<uint> adjacentAreaIDs = new List<uint>();
            adjacentAreaIDs.AddRange(smokeExhaustArea.AdjacentAreaIDs);
            // The trailing 0 row is the empty slot that is filled from the drop-down to add an
            // area; GetUpdateSmokeExhaustAreaSetting leaves the last row out, and CellFormatting
            // shows it as "Unset".
            adjacentAreaIDs.Add(0u);
            foreach (uint adjacentAreaID in adjacentAreaIDs)
            {
                int rowIndex = this.areaDataGridView.Rows.Add();
                DataGridViewRow row = this.areaDataGridView.Rows[rowIndex];

                // Column 1 stores the raw uint ID, and several methods cast Cells[1].Value
                // straight to uint, so only uint values may be stored here.
                row.Cells[1].Value = adjacentAreaID;
                // The placeholder row hides its selection and delete buttons, while the dropper
                // button in column 2 stays visible. Because of the else, a selected ID of 0 never
                // picks the placeholder row here.
                if (adjacentAreaID == 0u)
                {
                    ((DataGridViewCustomTextCell)row.Cells[0]).ShowImageButton = false;
                    ((DataGridViewCustomTextCell)row.Cells[3]).ShowImageButton = false;
                }
                else if (selectedAdjacentAreaId == adjacentAreaID)
                {
                    selectedRowIndex = row.Index;
                }
            }
            this.areaDataGridView.ClearSelection();
            // Row 0 exists whenever the area was found, since the placeholder row is always added.
            if (selectedRowIndex >= 0 && selectedRowIndex < this.areaDataGridView.Rows.Count)
            {
                this.areaDataGridView.Rows[selectedRowIndex].Selected = true;
            }
            this.isSkipEvent = false;
            // Called by hand because the event was suppressed during filling; the handler does not
            // use its EventArgs, so null is passed.
            this.AreaDataGridView_SelectionChanged(this, null);

            // Preset so that closing by Escape or from outside reports Cancel; only the selection
            // and dropper buttons change it.
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region usingブロックのDisposeを書けるよう変換する

        /// <summary>
        /// コンポーネントの破棄
        /// </summary>
        private void Dispose2()
        {
            // InitializeComponent never creates components, so this null check is what keeps the
            // call from throwing.
            if (this.components != null)
            {
                this.components.Dispose();
            }
            // Keeps the form reachable up to this point; most methods here end with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Component Designer コンポーネント初期化メソッドの実行
        /// </summary>
        private void InitializeComponent()
        {
            this.areaDataGridView = new ValleLia.Forms.Controls.DataGridView();
            selectionColumn = new DataGridViewCustomTextColumn();
            adjacentAreaColumn = new DataGridViewCustomTextColumn();
            dropperColumn = new DataGridViewCustomTextColumn();
            deleteColumn = new DataGridViewCustomTextColumn();
            
            ((ISupportInitialize)(this.areaDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // areaDataGridView
            // 
            this.areaDataGridView.AllowDrop = true;
            this.areaDataGridView.AllowUserToAddRows = false;
            this.areaDataGridView.AllowUserToDeleteRows = false;
            this.areaDataGridView.AllowUserToResizeColumns = false;
            this.areaDataGridView.AllowUserToResizeRows = false;
            this.areaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.areaDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.areaDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.areaDataGridView.ColumnHeadersVisible = false;
            this.areaDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            selectionColumn,
            adjacentAreaColumn,
            dropperColumn,
            deleteColumn});
            this.areaDataGridView.DisplayDisabled = false;
            this.areaDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.areaDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.areaDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.areaDataGridView.Location = new System.Drawing.Point(0, 0);
            this.areaDataGridView.MultiSelect = false;
            this.areaDataGridView.Name = "areaDataGridView";
            this.areaDataGridView.NotSelectColumns = new int[0];
            this.areaDataGridView.ReadOnly = true;
            this.areaDataGridView.RowHeadersVisible = false;
            this.areaDataGridView.RowHeadersWidth = 62;
            this.areaDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.areaDataGridView.Size = new System.Drawing.Size(200, 140);
            this.areaDataGridView.TabIndex = 0;
            this.areaDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.AreaDataGridView_RowsMoveStart);
            this.areaDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.AreaDataGridView_RowsMove);
            this.areaDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.AreaDataGridView_CellFormatting);
            this.areaDataGridView.SelectionChanged += new EventHandler(this.AreaDataGridView_SelectionChanged);

            // 
            // this.selectionColumn
            // 
            this.selectionColumn.ButtonImageKey = "Main.ZoomBar";
            this.selectionColumn.ButtonText = null;
            this.selectionColumn.ButtonWidth = 0;
            this.selectionColumn.FormatString = null;
            this.selectionColumn.HeaderText = "";
            this.selectionColumn.Name = "selectionColumn";
            this.selectionColumn.ReadOnly = true;
            this.selectionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.selectionColumn.ShowDropDownButton = false;
            this.selectionColumn.ShowImageButton = true;
            this.selectionColumn.ShowTextButton = false;
            this.selectionColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.selectionColumn.Width = 22;
            // 
            // this.adjacentAreaColumn
            // 
            this.adjacentAreaColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.adjacentAreaColumn.ButtonImageKey = "";
            this.adjacentAreaColumn.ButtonText = null;
            this.adjacentAreaColumn.ButtonWidth = 0;
            this.adjacentAreaColumn.FormatString = null;
            this.adjacentAreaColumn.HeaderText = "";
            this.adjacentAreaColumn.Name = "adjacentAreaColumn";
            this.adjacentAreaColumn.ReadOnly = true;
            this.adjacentAreaColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.adjacentAreaColumn.ShowDropDownButton = true;
            this.adjacentAreaColumn.ShowImageButton = false;
            this.adjacentAreaColumn.ShowTextButton = false;
            this.adjacentAreaColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // this.dropperColumn
            // 
            this.dropperColumn.ButtonImageKey = "Dropper";
            this.dropperColumn.ButtonText = null;
            this.dropperColumn.ButtonWidth = 0;
            this.dropperColumn.FormatString = null;
            this.dropperColumn.HeaderText = "";
            this.dropperColumn.Name = "dropperColumn";
            this.dropperColumn.ReadOnly = true;
            this.dropperColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dropperColumn.ShowDropDownButton = false;
            this.dropperColumn.ShowImageButton = true;
            this.dropperColumn.ShowTextButton = false;
            this.dropperColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dropperColumn.Width = 22;
            // 
            // this.deleteColumn
            // 
            this.deleteColumn.ButtonImageKey = "Delete";
            this.deleteColumn.ButtonText = null;
            this.deleteColumn.ButtonWidth = 0;
            this.deleteColumn.FormatString = null;
            this.deleteColumn.HeaderText = "";
            this.deleteColumn.Name = "deleteColumn";
            this.deleteColumn.ReadOnly = true;
            this.deleteColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.deleteColumn.ShowDropDownButton = false;
            this.deleteColumn.ShowImageButton = true;
            this.deleteColumn.ShowTextButton = false;
            this.deleteColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.deleteColumn.Width = 22;
            // 
            // SmokeExhaustAreaAdjacentSettingDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(200, 140);
            this.ControlBox = false;
            this.Controls.Add(this.areaDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaAdjacentSettingDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosed += new FormClosedEventHandler(this.SmokeExhaustAreaAdjacentSettingDropDown_FormClosed);
            ((ISupportInitialize)(this.areaDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally lets base.Dispose(true) run even if disposing the components throws.
                try
                {
                    Dispose2();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: only the base cleanup runs, and the managed components are not
                // touched.
                base.Dispose(false);
            }
        }

        #region プロパティ

        /// <summary>
        /// 選択されている行を取得する
        /// </summary>
        public DataGridViewRow SelectedRow
        {
            get
            {
                // MultiSelect is false, so the first selected row is the only one; null means
                // nothing is selected.
                foreach (DataGridViewRow row in this.areaDataGridView.SelectedRows)
                {
                    GC.KeepAlive(this);
                    return row;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 選択されている隣エリアID
        /// </summary>
        public uint SelectedAdjacentAreaID
        {
            get
            {
                DataGridViewRow row = this.SelectedRow;
                if (row != null)
                {
                    // Selecting the placeholder row yields 0, the same value returned when nothing
                    // is selected.
                    uint id = (uint)row.Cells[1].Value;
                    GC.KeepAlive(this);
                    return id;
                }
                GC.KeepAlive(this);
                return 0u;
            }
            set
            {
                // Selects the first row with a matching ID and stops; if none matches, the
                // selection is cleared. Passing 0 selects the placeholder row.
                foreach (DataGridViewRow row in this.areaDataGridView.Rows)
                {
                    if ((uint)row.Cells[1].Value == value)
                    {
                        row.Selected = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                this.areaDataGridView.ClearSelection();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択されている隣エリアのインデックス
        /// </summary>
        public int SelectedAdjacentAreaIndex
        {
            get
            {
                DataGridViewRow row = SelectedRow;
                if (row != null)
                {
                    int index = row.Index;
                    GC.KeepAlive(this);
                    return index;
                }
                GC.KeepAlive(this);
                return -1;
            }
            set
            {
                // Selects the row whose Index equals value; an out-of-range value such as -1
                // clears the selection instead.
                foreach (DataGridViewRow row in this.areaDataGridView.Rows)
                {
                    if (row.Index == value)
                    {
                        row.Selected = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                this.areaDataGridView.ClearSelection();
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region SmokeExhaustAreaのSmokeExhaustAreaのUpdateされた構造を返す

        /// <summary>
        /// 指定した副排煙エリアが設定されているSmokeExhaustAreaSettingのSmokeExhaustAreaのUpdateされた構造を返す
        /// </summary>
        public Tools.SmokeExhaustAreaSetting GetUpdateSmokeExhaustAreaSetting()
        {
            List<uint> adjacentAreaIds = new List<uint>();
            // Stops one row short so the trailing placeholder is excluded; rows [4, 9, 0] give [4,
            // 9] in grid order, so dragging rows changes the stored order.
            for (int i = 0; i < this.areaDataGridView.Rows.Count - 1; i++)
            {
                uint adjacentAreaId = (uint)this.areaDataGridView.Rows[i].Cells[1].Value;
                adjacentAreaIds.Add(adjacentAreaId);
            }
            // Works on a clone, so the setting passed to the constructor is left unchanged and
            // only the returned copy carries the edited adjacency list.
            Tools.SmokeExhaustAreaSetting newSmokeExhaustAreaSetting = this.smokeExhaustAreaSetting.Clone();
            SmokeExhaustArea newSmokeExhaustArea = newSmokeExhaustAreaSetting.get_Area(this.smokeExhaustAreaId);
            newSmokeExhaustArea.SetAdjacentAreas(adjacentAreaIds);

            GC.KeepAlive(this);
            return newSmokeExhaustAreaSetting;
        }
        #endregion

        #region ドロップダウンフォームの表示位置
        /// <summary>
        /// ドロップダウンフォームの表示位置
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, Size size)
        {
            // Uses the given size as is, unlike the overload below, which widens the form to the
            // cell.
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            this.Bounds = dropDownBounds;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// ドロップダウンフォームの表示位置
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            Size formSize = this.Size;
            // Only the width is raised to at least the cell width; a 200-wide form under a
            // 260-wide cell becomes 260 wide, while a 150-wide cell leaves it at 200.
            if (formSize.Width < cellBounds.Width)
            {
                formSize.Width = cellBounds.Width;
            }
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, formSize);
            this.Bounds = dropDownBounds;

            GC.KeepAlive(this);
        }
        #endregion

        #region フォームのOverride関数
        /// <summary>
        /// ドロップダウンキー処理
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter is reported as handled without doing anything, so it neither closes the form
            // nor reaches base dialog-key handling.
            if (keyData == Keys.Return)
            {
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // Escape closes without changing DialogResult, so the Cancel preset by the
                // constructor is what gets reported.
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// OnShownOverride
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registered on show and removed in OnClosed; the two calls stay paired over the
            // form's lifetime.
            FormManager.AddDropDown(this);
        }

        /// <summary>
        /// OnClosedOverride
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }
        #endregion

        #region areaDataGridView上でのイベント

        /// <summary>
        /// 描画直前
        /// </summary>
        private void AreaDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only column 1 holds an ID; the other columns keep default formatting.
            if (e.ColumnIndex != 1)
            {
                GC.KeepAlive(this);
                return;
            }

            uint smokeExhaustAreaId = (uint)e.Value;
            // Both the placeholder ID 0 and any ID missing from the setting display "Unset".
            string areaName = "Unset";

            SmokeExhaustArea smokeExhaustArea = this.smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
            if (smokeExhaustArea != null)
            {
                areaName = smokeExhaustArea.ToString();
            }
            e.Value = areaName;
            // Marks the string as final so the grid does no further conversion of the uint value.
            e.FormattingApplied = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択変更時に選択中の隣エリアのラバーを表示する
        /// </summary>
        private void AreaDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Returns early while rows are being filled or appended, so the rubber is not redrawn
            // for intermediate selections.
            if (this.isSkipEvent)
            {
                return;
            }

            List<uint> smokeExhaustAreaIds = new List<uint>();
            // An ID of 0, from the placeholder row or from no selection, leaves the list empty.
            if (SelectedAdjacentAreaID != 0u)
            {
                smokeExhaustAreaIds.Add(SelectedAdjacentAreaID);
            }
            // The old rubber is cleared first, then drawn again for this area and the selected
            // adjacent ID.
            this.simulationPanel.SimulationSmokeExhaustClearRubber();
            this.simulationPanel.SimulationSmokeExhaustShowRubber(this.entityKey, this.smokeExhaustAreaId, smokeExhaustAreaIds, false);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 隣エリアセルドロップダウンボタン押下
        /// </summary>
        private void AreaDataGridView_AdjacentAreaCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
            if (row == null)
            {
                GC.KeepAlive(this);
                return;
            }
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // セルのスクリーン座標を求める
            Rectangle cellBounds = this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
            // GetCellDisplayRectangle returns grid client coordinates; offsetting by the grid's
            // screen origin gives the screen rectangle used to place the list box.
            cellBounds.Offset(this.areaDataGridView.PointToScreen(new Point(0, 0)));

            SmokeExhaustArea smokeExhaustArea = this.smokeExhaustAreaSetting.get_Area(this.smokeExhaustAreaId);

            // 設定されているエリアを除去したリストを作成する
            HashSet<uint> settedIDs = new HashSet<uint>();
            // The area being edited is excluded so it cannot be listed as its own neighbour.
            settedIDs.Add(this.smokeExhaustAreaId);
            foreach (DataGridViewRow settedRow in this.areaDataGridView.Rows)
            {
                // The clicked row is skipped so its current ID stays selectable; every other row's
                // ID is excluded, including the placeholder's 0 when another row is clicked.
                if (row.Index == settedRow.Index)
                {
                    continue;
                }
                settedIDs.Add((uint)settedRow.Cells[1].Value);
            }
            // Candidates are the areas sharing this area's BaseFloorName. Decrementing i after
            // RemoveAt rechecks the element shifted into slot i, so candidates [3, 4, 7] with used
            // IDs {4} leave [3, 7].
            List<SmokeExhaustArea> adjacentAreas = this.smokeExhaustAreaSetting.GetAreasByBaseFloorName(smokeExhaustArea.BaseFloorName);
            for (int i = 0; i < adjacentAreas.Count; i++)
            {
                if (!settedIDs.Contains(adjacentAreas[i].ID))
                {
                    continue;
                }
                adjacentAreas.RemoveAt(i);
                i--;
            }

            DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
            // The Tag carries the candidate list and the target cell to the Selected handler,
            // which resolves the chosen index against this same list.
            dropDownFormListBox.Tag = new Tuple<List<SmokeExhaustArea>, DataGridViewCell>(adjacentAreas, cell);
            dropDownFormListBox.SetDropDownItems(adjacentAreas);
            // Starts at the first entry and moves to the entry matching the cell's current ID if
            // there is one; a placeholder cell stays at index 0.
            dropDownFormListBox.SelectedIndex = 0;

            for (int i = 0; i < adjacentAreas.Count; i++)
            {
                uint smokeExhaustAreaId = (uint)cell.Value;
                if (adjacentAreas[i].ID == smokeExhaustAreaId)
                {
                    dropDownFormListBox.SelectedIndex = i;
                }
            }
            dropDownFormListBox.CalcBounds(cellBounds);
            dropDownFormListBox.Selected += new SelectedIndexEventHandler(this.AreaDataGridView_AdjacentAreaCell_DropDownSelected);
            dropDownFormListBox.Show(this.areaDataGridView);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 隣エリアセルドロップダウン選択
        /// </summary>
        private void AreaDataGridView_AdjacentAreaCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            // Reads back the candidate list and the cell that the drop-down handler stored in Tag.
            DataGridViewCell cell = ((Tuple<List<SmokeExhaustArea>, DataGridViewCell>)((DropDownFormListBox)sender).Tag).Item2;
            List <SmokeExhaustArea> adjacentAreas = ((Tuple<List<SmokeExhaustArea>, DataGridViewCell>)((DropDownFormListBox)sender).Tag).Item1;

            // An out-of-range index such as -1 changes nothing and skips the rubber refresh.
            if (e.Index >= 0 && e.Index < adjacentAreas.Count)
            {
                // A placeholder cell that now receives a real ID gets its selection and delete
                // buttons back.
                if ((uint)cell.Value == 0u)
                {
                    ((DataGridViewCustomTextCell)cell.OwningRow.Cells[0]).ShowImageButton = true;
                    ((DataGridViewCustomTextCell)cell.OwningRow.Cells[3]).ShowImageButton = true;
                }
                cell.Value = adjacentAreas[e.Index].ID;

                // セルが最終行に対応しているなら最終行追加
                int lastRowIndex = this.areaDataGridView.Rows.Count - 1;
                // Filling the last row uses up the placeholder, so a new 0 row is appended:
                // choosing 7 in the last row of [5, 0] gives [5, 7, 0]. Choosing in an earlier row
                // only replaces that row's ID.
                if (cell.RowIndex == lastRowIndex)
                {
                    // Suppression covers Rows.Add so that adding the row does not trigger a rubber
                    // redraw before the explicit refresh below.
                    this.isSkipEvent = true;
                    int rowIndex = this.areaDataGridView.Rows.Add();
                    DataGridViewRow row = this.areaDataGridView.Rows[rowIndex];
                    row.Cells[1].Value = 0u;
                    ((DataGridViewCustomTextCell)row.Cells[0]).ShowImageButton = false;
                    ((DataGridViewCustomTextCell)row.Cells[3]).ShowImageButton = false;
                    this.isSkipEvent = false;
                }
                // Refreshes the rubber so it reflects the new ID if the edited row is the selected
                // one.
                this.AreaDataGridView_SelectionChanged(this, null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択ボタン押下
        /// </summary>
        private void AreaDataGridView_SelectionCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Retry marks a close by the selection button; FormClosed then raises DropDownClosed,
            // where a listener can read DialogResult.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// スポイトボタン押下
        /// </summary>
        private void AreaDataGridView_DropperCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Abort marks a close by the dropper button, distinct from the selection button's
            // Retry and the preset Cancel.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// 削除ボタン押下
        /// </summary>
        private void AreaDataGridView_DeleteCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Acts on the selected row; the row index in e is never read, so the removed row is
            // the selected one.
            if (SelectedRow == null)
            {
                return;
            }
     
            // セルが最終行に対応しているなら何もしない
            int lastRowIndex = this.areaDataGridView.Rows.Count - 1;
            // The placeholder row is never removed, so there is always a slot for adding an area.
            if (SelectedRow.Index == lastRowIndex)
            {
                GC.KeepAlive(this);
                return;
            }

            this.areaDataGridView.Rows.RemoveAt(SelectedRow.Index);

            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// 副排煙エリアテーブルの並び替え
        /// </summary>
        private void AreaDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            // Despite its name this holds RowCount, one past the last index; a move to that
            // position, below the placeholder, is cancelled so the placeholder stays last.
            int lastRowIndex = this.areaDataGridView.RowCount;
            if (e.TargetRowIndex == lastRowIndex)
            {
                e.RowsMove = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 副排煙エリアテーブルの並び替え開始
        /// </summary>
        private void AreaDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            // 移動行が無いなら何もしない
            if (e.RowIndexes.Length == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // 移動する行が最終行に対応しているならキャンセル
            int lastRowIndex = this.areaDataGridView.RowCount - 1;
            // Only the first moving row index is compared with the placeholder row's index.
            if (e.RowIndexes[0] == lastRowIndex)
            {
                e.Cancel = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドロップダウンフォームが閉じるイベント
        /// </summary>
        private void SmokeExhaustAreaAdjacentSettingDropDown_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Turns FormClosed into DropDownClosed, passing null EventArgs.
            OnDropDownClosed(null);
        }

        /// <summary>
        /// DropDownClosedイベント呼び出し
        /// </summary>
        protected void OnDropDownClosed(EventArgs e)
        {
            // The null-conditional call does nothing when there are no subscribers.
            this.DropDownClosed?.Invoke(this, e);
        }
    }
}
