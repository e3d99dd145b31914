/*
 * Lets the user edit the list of areas related to one smoke exhaust area, either its synchronous
 * areas or its adjacent areas depending on the command mode, in a small borderless drop-down form.
 * The constructor fills a grid with one row per related area ID plus a trailing row holding 0,
 * which shows as 未設定 and acts as the slot for adding a new entry. Every other handler keeps that
 * trailing row last. Picking a name from the per-row list box writes an ID into a row, and each
 * selection change redraws the framing and linking lines on the document's smoke exhaust area
 * panel. The caller reads DialogResult after the form closes and calls
 * GetUpdateSmokeExhaustAreaSetting to get a cloned setting with the edited list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using SmokeExhaustArea = ValleLia.Tools.SmokeExhaustArea;
using Document = ValleLia.Drawing.Document;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 射出面積の同時開放エリア、隣接エリア編集ドロップダウンウィンドウ
    /// </summary>
    public class SmokeExhaustAreaRelatedAreaEditDropDown : Form
    {

#region イベント

        /// <summary>ドロップダウンウィンドウが閉じた</summary>
        public event EventHandler DropDownClosed;
#endregion


        /// <summary>
        /// ドロップダウンウィンドウの選択行
        /// </summary>
        public DataGridViewRow SelectedRow
        {
            get
            {
                // MultiSelect is off in the designer, so at most one row is selected; this returns
                // the first selected row, or null when nothing is selected.
                foreach (DataGridViewRow row in this.areaDataGridView.SelectedRows)
                {
                    return row;
                }
                return null;
            }
        }

        /// <summary>
        /// ドロップダウンウィンドウの選択行の隣接エリアID
        /// </summary>
        public UInt32 SelectedAdjacentAreaID
        {
            get
            {
                DataGridViewRow row = this.SelectedRow;
                if (row != null)
                {
                    // Each row stores a raw UInt32 area ID in the RelatedArea cell; CellFormatting
                    // only changes how it is displayed, so the cast is valid.
                    return (UInt32)row.Cells[(int)ColumnIndex.RelatedArea].Value;
                }
                // Returns 0 both when no row is selected and when the trailing 未設定 row is
                // selected.
                return 0;
            }
            set
            {
                // Selects the first row whose ID equals the value. Passing 0 therefore selects the
                // trailing 未設定 row, and an unknown ID clears the selection.
                foreach (DataGridViewRow row in this.areaDataGridView.Rows)
                {
                    if ((UInt32)row.Cells[(int)ColumnIndex.RelatedArea].Value == value)
                    {
                        row.Selected = true;
                        return;
                    }
                }
                this.areaDataGridView.ClearSelection();
            }
        }

        /// <summary>
        /// ドロップダウンウィンドウの選択行の隣接エリアインデックス
        /// </summary>
        public Int32 SelectedAdjacentAreaIndex
        {
            get
            {
                DataGridViewRow row = this.SelectedRow;
                if (row != null)
                {
                    // Returns -1 when nothing is selected.
                    return row.Index;
                }
                return -1;
            }
            set
            {
                foreach (DataGridViewRow row in this.areaDataGridView.Rows)
                {
                    if (row.Index == value)
                    {
                        row.Selected = true;
                        return;
                    }
                }
                this.areaDataGridView.ClearSelection();
            }
        }

        /// <summary>
        /// ドロップダウンウィンドウの更新された射出面積設定を取得する
        /// </summary>
        /// <returns></returns>
        public SmokeExhaustAreaSetting GetUpdateSmokeExhaustAreaSetting()
        {
            List<UInt32> areaIDs = new List<UInt32>();
            // Stops at Count - 1 so the trailing 0 row is left out. With rows [5, 8, 0], only 5
            // and 8 are written back.
            for(int i = 0; i<this.areaDataGridView.Rows.Count - 1; i++)
            {
                UInt32 areaID = (UInt32)this.areaDataGridView.Rows[i].Cells[(int)ColumnIndex.RelatedArea].Value;
                areaIDs.Add(areaID);
            }

            // Works on a clone, so the setting passed to the constructor is left unchanged until
            // the caller decides to use the result.
            SmokeExhaustAreaSetting setting = this.smokeExhaustAreaSetting.Clone();
            if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
            {
                // The rows' current order becomes the stored order, so reordering rows by drag and
                // drop changes the saved list.
                setting.get_Area(this.smokeExhaustAreaId).SetSynchronousAreas(areaIDs);
            }
            else
            {
                setting.get_Area(this.smokeExhaustAreaId).SetAdjacentAreas(areaIDs);
            }
            return setting;
        }

        /// <summary>
        /// ドロップダウン サイズ計算メソッド
        /// </summary>
        /// <param name="cellBounds"></param>
        /// <param name="size"></param>
        public void CalcBounds(Rectangle cellBounds, Size size)
        {
            // Places the form using the shared drop-down bounds helper and the given size, without
            // adjusting the size first.
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            this.Bounds = bounds;
        }

        /// <summary>
        /// ドロップダウン サイズ計算メソッド
        /// </summary>
        /// <param name="cellBounds"></param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // Starts from the form's current size and widens it only. For example, a 180-pixel
            // form under a 250-pixel cell becomes 250 wide, while a 120-pixel cell leaves it at
            // 180.
            Size size = this.Size;
            
            //列幅が広ければ列幅をセットする
            if (size.Width < cellBounds.Width)
            {
                size.Width = cellBounds.Width;
            }

            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            this.Bounds = bounds;
        }

#region 内部変数

        /// <summary>テーブルの列</summary>
        private enum ColumnIndex
        {
            /// <summary>
            /// These values must match the column order added in InitializeComponent: selection,
            /// related area, dropper, delete.
            /// </summary>
            Selection = 0,
            RelatedArea = 1,
            Dropper = 2,
            Delete = 3,
        }

        /// <summary>コマンドモード</summary>
        private SmokeExhaustAreaRelatedAreaEdit.CommandMode commandMode;

        /// <summary>射出面積の設定情報</summary>
        private SmokeExhaustAreaSetting smokeExhaustAreaSetting;

        /// <summary>現在編集中のドキュメント</summary>
        private Document document;

        /// <summary>基準となる射出面積のID</summary>
        private UInt32 smokeExhaustAreaId;

        /// <summary>初期化中フラグ</summary>
        private bool isSkipEvent;
#endregion


#region 初期化

        /// <summary>
        /// ドロップダウンウィンドウを初期化する
        /// </summary>
        /// <param name="commandMode">コマンドモード</param>
        /// <param name="smokeExhaustAreaSetting">射出面積の設定情報</param>
        /// <param name="document">現在編集中のドキュメント</param>
        /// <param name="smokeExhaustAreaId">基準となる射出面積のID</param>
        /// <param name="selectedRelatedAreaId">選択する関係のある射出面積（同時開放エリア、隣接エリア）</param>
        public SmokeExhaustAreaRelatedAreaEditDropDown(SmokeExhaustAreaRelatedAreaEdit.CommandMode commandMode, SmokeExhaustAreaSetting smokeExhaustAreaSetting, Document document, UInt32 smokeExhaustAreaId, UInt32 selectedRelatedAreaId)
        {
            // Must run before the handler wiring below, because the column objects are created
            // inside InitializeComponent.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.relatedAreaColumn.DropDownButtonClicked += AreaDataGridView_RelatedAreaCell_DropDownButtonClicked;
            this.selectionColumn.ImageButtonClicked += AreaDataGridView_SelectionCell_ImageButtonClicked;
            this.dropperColumn.ImageButtonClicked += AreaDataGridView_DropperCell_ImageButtonClicked;
            this.deleteColumn.ImageButtonClicked += AreaDataGridView_DeleteCell_ImageButtonClicked;
            // Replaces the designer's borderless style, so the drop-down can be resized by the
            // user.
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

            this.commandMode = commandMode;
            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;
            this.document = document;
            this.smokeExhaustAreaId = smokeExhaustAreaId;

            // The label stays empty when the document has no area for the base ID or the mode
            // matches neither branch.
            this.mainLabel.Text ="";
            SmokeExhaustArea area = document.SmokeExhaustAreas[smokeExhaustAreaId];
            if (area != null)
            {
                if (commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Adjacent)
                {
                    string format = "{0} と隣接するエリア：";
                    this.mainLabel.Text = string.Format(format, area.Name);
                }
                else if (commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
                {
                    string format = "{0} の同時開放エリア：";
                    this.mainLabel.Text = string.Format(format, area.Name);
                }
            }

            // Defaults to the first row, so if selectedRelatedAreaId is not in the list, row 0 is
            // selected. When the list is empty, that row is the 未設定 row.
            int selectRow = 0;

            // Suppresses SelectionChanged while rows are added and selected, so the panel is not
            // redrawn once per row.
            isSkipEvent = true;

            ValleLia.Tools.SmokeExhaustArea areaSettings = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
            if (areaSettings == null)
            {
                // With no setting for the base area, the grid stays empty and isSkipEvent remains
                // true, so later SelectionChanged calls return immediately.
                return;
            }

            List<UInt32> areaIDs = new List<UInt32>();
            if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
            {
                areaIDs.AddRange(areaSettings.SynchronousAreaIDs);
            }
            else
            {
                areaIDs.AddRange(areaSettings.AdjacentAreaIDs);
            }
            // The trailing 0 row is the slot for adding a new entry;
            // GetUpdateSmokeExhaustAreaSetting and the move and delete handlers rely on it being
            // last.
            areaIDs.Add(0); //最終列に未設定用の"0"を設定しておく

            foreach (UInt32 areaID in areaIDs)
            {
                int rowIndex = this.areaDataGridView.Rows.Add();
                DataGridViewRow row = this.areaDataGridView.Rows[rowIndex];
                row.Cells[(int)ColumnIndex.RelatedArea].Value = areaID;
                // On the 未設定 row the selection and delete buttons are hidden; the dropper button
                // stays visible.
                if (areaID == 0)
                {
                    ((DataGridViewCustomTextCell)row.Cells[(int)ColumnIndex.Selection]).ShowImageButton = false;
                    ((DataGridViewCustomTextCell)row.Cells[(int)ColumnIndex.Delete]).ShowImageButton = false;
                }
                else
                {
                    // Only non-zero IDs can be preselected, because the 0 row takes the other
                    // branch.
                    if (selectedRelatedAreaId == areaID)
                    {
                        selectRow = row.Index;
                    }
                }
            }

            //選択状態を解除
            this.areaDataGridView.ClearSelection();
            //再度選択状態にする
            if (selectRow >= 0 && selectRow < this.areaDataGridView.Rows.Count)
            {
                // Uses Selected rather than CurrentCell, which matches how SelectedRow reads the
                // selection back.
                this.areaDataGridView.Rows[selectRow].Selected = true;
            }

            isSkipEvent = false;

            //選択状態の表示
            this.AreaDataGridView_SelectionChanged(this, null);
            // Cancel is the default result. The selection and dropper buttons overwrite it with
            // Retry or Abort, while Escape closes with Cancel still set.
            this.DialogResult = DialogResult.Cancel;
            //常にエリア番号のDataGridViewにフォーカスを当てる
            this.areaDataGridView.Select();
        }
#endregion
#region ウィンドウイベント
        
        /// <summary>
        /// ウィンドウメッセージを処理する
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter is consumed here and does nothing, so it neither closes the form nor reaches
            // the grid.
            if (keyData == Keys.Return)
            {
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                //ドロップダウンウィンドウを閉じた時はパネルにフォーカスを当てる
                this.document.SmokeExhaustAreaPanel.Focus();
                // Focus moves to the panel before closing, so focus lands on the panel rather than
                // wherever Windows would send it.
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ドロップダウンウィンドウが開いた
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // Registers only after the form is shown, and OnClosed removes it, so the manager's
            // list contains only drop-downs that are open.
            base.OnShown(e);
            //「編集中のドロップダウンがあるかどうか」を監視する一覧に追加
            FormManager.AddDropDown(this);
        }

        /// <summary>
        /// ドロップダウンウィンドウが閉じた
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            //「編集中のドロップダウンがあるかどうか」を監視する一覧から削除
            FormManager.Remove(this);
        }
#endregion        


#region 射出面積名を表示するテーブル列のメソッド

        /// <summary>
        /// 射出面積名のIDの表示文字列をフォーマット
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AreaDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the related-area column holds IDs; other cells keep their own formatting.
            if (e.ColumnIndex != (int)ColumnIndex.RelatedArea) return;

            string name = "未設定";
            // Any ID for which the document lookup returns null, such as the trailing 0 when no
            // area has that ID, is shown as 未設定.
            UInt32 id = (UInt32)e.Value;
            SmokeExhaustArea area = this.document.SmokeExhaustAreas[id];
            if (area != null)
            {
                name = area.Name;
            }
            e.Value = name;
            // Setting FormattingApplied stops the grid from formatting the raw UInt32 any further.
            e.FormattingApplied = true;
        }

        /// <summary>
        /// 射出面積名のテーブルの選択行が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Returns immediately while rows are being added in the constructor or in the list-box
            // handler.
            if (isSkipEvent) return;

            //現在編集中の射出面積エリアと同時開放エリアか隣接エリアとの紐づけ線を移動
            UInt32Collection areaIDCollection = new UInt32Collection();	//矩形の枠線で表示するエリア
            
            List<UInt32> relatedIDCollection = new List<UInt32>();  //赤い紐づけ線で表示するエリア
            // With no selection, or with the 未設定 row selected, the ID is 0, so no linking line is
            // drawn.
            if (this.SelectedAdjacentAreaID != 0)
            {
                relatedIDCollection.Add(this.SelectedAdjacentAreaID);
            }
            // The area being edited is always framed, whatever row is selected.
            areaIDCollection.Add(this.smokeExhaustAreaId);
            // Hides the previous display first, so only one set of frames and lines is visible.
            this.document.SmokeExhaustAreaPanel.HideSelectRubber();
            if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
            {
                // The related ID goes in a different argument depending on the mode, so the panel
                // can draw synchronous and adjacent links differently.
                this.document.SmokeExhaustAreaPanel.ShowSelectRubber(areaIDCollection, null, relatedIDCollection, false);
            }
            else
            {
                this.document.SmokeExhaustAreaPanel.ShowSelectRubber(areaIDCollection, relatedIDCollection, null, false);
            }
        }
#endregion
#region 関係のある射出面積名を表示するテーブル列のメソッド

        /// <summary>
        /// 隣接エリア名のドロップダウンボタンを押された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_RelatedAreaCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // The cell is passed to the list-box handler through the Tag.
            DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
            if (row == null) return;
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            if (cell == null) return;

            //ドロップダウンウィンドウ表示位置を取得
            Rectangle cellBounds = this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
            // The cell rectangle is in grid coordinates, but the list box is a separate window, so
            // the rectangle is moved to screen coordinates.
            cellBounds.Offset(this.areaDataGridView.PointToScreen(new Point(0, 0)));

            //現在選択中の射出面積を取得
            UInt32 currentSmokeExhaustAreaID = this.smokeExhaustAreaId;
            // The area's base floor name limits the choices. This lookup assumes the base area
            // exists in the document.
            SmokeExhaustArea currentSmokeExhaustArea = this.document.SmokeExhaustAreas[currentSmokeExhaustAreaID];

            //他の行で設定済みのIDを取得していく
            HashSet<UInt32> otherAreaCollection = new HashSet<UInt32>();
            // The base area is excluded, so an area can never be related to itself.
            otherAreaCollection.Add(this.smokeExhaustAreaId);
            foreach (DataGridViewRow otherRow in this.areaDataGridView.Rows)
            {
                // The clicked row's own value is not excluded, so its current area stays in the
                // list and can be preselected below.
                if (row.Index == otherRow.Index) continue;
                otherAreaCollection.Add((UInt32)otherRow.Cells[(int)ColumnIndex.RelatedArea].Value);
            }

            //その床名の射出面積一覧を取得
            List<SmokeExhaustArea> areaCollection = this.document.SmokeExhaustAreas.GetAreasByBaseFloorName(currentSmokeExhaustArea.BaseFloorName);

            //設定済みのエリアを削除する
            for (int indexOfArea = 0; indexOfArea < areaCollection.Count; indexOfArea++)
            {
                // After RemoveAt, the decrement makes the loop check again the element that moved
                // into this index. For [A, B, C] with A removed, B is then checked at index 0.
                if (otherAreaCollection.Contains(areaCollection[indexOfArea].ID))
                {
                    areaCollection.RemoveAt(indexOfArea);
                    indexOfArea--;
                }
            }

            //ドロップダウンウィンドウを作成
            DropDownFormListBox dropDown = new DropDownFormListBox();
            // The filtered list and the target cell travel in the Tag, because the Selected
            // handler receives only an index.
            dropDown.Tag = new Tuple<List<SmokeExhaustArea>, DataGridViewCell>(areaCollection, cell);

            //ドロップダウンウィンドウを初期化
            dropDown.SetDropDownItems(areaCollection);
            // Defaults to the first entry when the cell's ID is not in the list, for example when
            // the cell holds 0.
            dropDown.SelectedIndex = 0;

            for (int i = 0; i < areaCollection.Count; i++)
            {
                // If the current ID is in the filtered list, its position becomes the initial
                // selection.
                UInt32 otherAreaID = (UInt32)cell.Value;
                if (areaCollection[i].ID == otherAreaID)
                {
                    dropDown.SelectedIndex = i;
                }
            }

            //ドロップダウンウィンドウのリストボックスの最大サイズを補正
            //ドロップダウンウィンドウのサイズ変更後に呼び出す事
            dropDown.CalcBounds(cellBounds);

            //ドロップダウンウィンドウの選択イベントを設定
            dropDown.Selected += new SelectedIndexEventHandler(AreaDataGridView_RelatedAreaCell_DropDownSelected);

            //ドロップダウンウィンドウを表示
            dropDown.Show(areaDataGridView);
        }

        /// <summary>
        /// 隣接エリア名のドロップダウンリストの値が選択された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_RelatedAreaCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
        {
            //コントロールのタグに保存された情報を取り出す
            Tuple<List<SmokeExhaustArea>, DataGridViewCell> tuple = (Tuple<List<SmokeExhaustArea>, DataGridViewCell>)((DropDownFormListBox)sender).Tag;
            // The index in the event refers to this list, in the same order passed to
            // SetDropDownItems.
            List<SmokeExhaustArea> otherAreaCollection = tuple.Item1;
            DataGridViewCell cell = tuple.Item2;

            // Indexes outside the list are ignored and leave the cell unchanged.
            if (e.Index < 0 || e.Index >= otherAreaCollection.Count) return;
            // A 未設定 row that now receives a real ID gets its selection and delete buttons back.
            if ((UInt32)cell.Value == 0)
            {
                //操作アイコン郡を表示
                ((DataGridViewCustomTextCell)cell.OwningRow.Cells[(int)ColumnIndex.Selection]).ShowImageButton = true;
                ((DataGridViewCustomTextCell)cell.OwningRow.Cells[(int)ColumnIndex.Delete]).ShowImageButton = true;
            }
            // Only the raw ID is stored; CellFormatting turns it into the area name when the cell
            // is shown.
            cell.Value = otherAreaCollection[e.Index].ID;

            //一番最後の行で「未設定」以外が選択されたら行を繰り下げて追加
            int lastRowIndex = this.areaDataGridView.Rows.Count - 1;
            // Filling the trailing 0 row appends a new 0 row, so one 未設定 row always stays last.
            if (cell.RowIndex == lastRowIndex)
            {
                // Adding the row can raise SelectionChanged; the flag keeps the panel from being
                // redrawn partway through the change.
                this.isSkipEvent = true;

                int rowIndex = this.areaDataGridView.Rows.Add();
                DataGridViewRow row =this.areaDataGridView.Rows[rowIndex];
                row.Cells[(int)ColumnIndex.RelatedArea].Value = (UInt32)0;
                ((DataGridViewCustomTextCell)row.Cells[(int)ColumnIndex.Selection]).ShowImageButton = false;
                ((DataGridViewCustomTextCell)row.Cells[(int)ColumnIndex.Delete]).ShowImageButton = false;

                this.isSkipEvent = false;
            }

            //選択状態の表示
            this.AreaDataGridView_SelectionChanged(this, null);
        }
#endregion
#region テーブルの操作列をクリックした時のメソッド

        /// <summary>
        /// 選択列の画像がクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_SelectionCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Retry tells the caller that the selection button was clicked; the form closes and
            // FormClosed raises DropDownClosed.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// スポイト列の画像がクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_DropperCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Abort tells the caller that the dropper button was clicked.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// 削除列の画像がクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_DeleteCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
        {
            // The selected row is removed, not the clicked row in e. The 0 row's delete button is
            // hidden, but the index check below also protects it.
            if (this.SelectedRow != null)
            {
                int lastRowIndex = this.areaDataGridView.Rows.Count - 1;
                if (this.SelectedRow.Index == lastRowIndex)
                {
                    //最終列は削除させない
                    return;
                }
                // Removing a row can change the selection, which goes through SelectionChanged and
                // redraws the panel.
                this.areaDataGridView.Rows.RemoveAt(this.SelectedRow.Index);
            }
        }

        /// <summary>
        /// 行移動中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            //一番最後の行には移動不可
            int RowCount = this.areaDataGridView.RowCount;
            // A target index equal to RowCount means a drop after the trailing 未設定 row, which
            // would move the row below the 0 row, so it is rejected.
            if (e.TargetRowIndex == RowCount)
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// 行移動開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AreaDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            // When a drag starts with no rows, the event is left as it is.
            if (e.RowIndexes.Length == 0) return;

            //一番最後の行は移動不可
            int RowCount = this.areaDataGridView.RowCount;
            // Only the first dragged index is checked. MultiSelect is off, so this is the dragged
            // row, and dragging the 未設定 row is cancelled.
            if (e.RowIndexes[0] == RowCount - 1)
            {
                e.Cancel = true;
            }
        }
#endregion

        /// <summary>
        /// ドロップダウンウィンドウが閉じた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmokeExhaustAreaRelatedAreaEditDropDown_FormClosed(object sender, FormClosedEventArgs e)
        {
            //依頼者に、ドロップダウンウィンドウが閉じた事を伝える
            this.DropDownClosed?.Invoke(this, null);
        }

#region デザイナ

        /// <summary>
        /// The grid's rows hold UInt32 IDs in the related-area column, with the 0 row always last.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView areaDataGridView;
        private ValleLia.Forms.Controls.DataGridViewCustomTextColumn selectionColumn;
        private ValleLia.Forms.Controls.DataGridViewCustomTextColumn relatedAreaColumn;
        private ValleLia.Forms.Controls.DataGridViewCustomTextColumn dropperColumn;
        private ValleLia.Forms.Controls.DataGridViewCustomTextColumn deleteColumn;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private ValleLia.Forms.Controls.Label mainLabel;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer component container is disposed here; controls are released
            // through the base Form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call releases the form and its child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.areaDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.selectionColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
            this.relatedAreaColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
            this.dropperColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
            this.deleteColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.mainLabel = new ValleLia.Forms.Controls.Label();
            ((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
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
            this.areaDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectionColumn,
            this.relatedAreaColumn,
            this.dropperColumn,
            this.deleteColumn});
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
            this.areaDataGridView.Size = new System.Drawing.Size(180, 65);
            this.areaDataGridView.TabIndex = 0;
            this.areaDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.AreaDataGridView_RowsMoveStart);
            this.areaDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.AreaDataGridView_RowsMove);
            this.areaDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.AreaDataGridView_CellFormatting);
            this.areaDataGridView.SelectionChanged += new System.EventHandler(this.AreaDataGridView_SelectionChanged);
            // 
            // selectionColumn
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
            // relatedAreaColumn
            // 
            this.relatedAreaColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.relatedAreaColumn.ButtonImageKey = "";
            this.relatedAreaColumn.ButtonText = null;
            this.relatedAreaColumn.ButtonWidth = 0;
            this.relatedAreaColumn.FormatString = null;
            this.relatedAreaColumn.HeaderText = "";
            this.relatedAreaColumn.Name = "relatedAreaColumn";
            this.relatedAreaColumn.ReadOnly = true;
            this.relatedAreaColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.relatedAreaColumn.ShowDropDownButton = true;
            this.relatedAreaColumn.ShowImageButton = false;
            this.relatedAreaColumn.ShowTextButton = false;
            this.relatedAreaColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dropperColumn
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
            // deleteColumn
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
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Panel1.Controls.Add(this.mainLabel);
            this.splitContainer1.Panel1MinSize = 22;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.areaDataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(180, 88);
            this.splitContainer1.SplitterDistance = 22;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 1;
            // 
            // mainLabel
            // 
            this.mainLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainLabel.Location = new System.Drawing.Point(0, 0);
            this.mainLabel.Name = "mainLabel";
            this.mainLabel.PathEllipsis = true;
            this.mainLabel.Size = new System.Drawing.Size(180, 22);
            this.mainLabel.TabIndex = 0;
            this.mainLabel.Text = "label1";
            this.mainLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SmokeExhaustAreaRelatedAreaEditDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(180, 88);
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaRelatedAreaEditDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SmokeExhaustAreaRelatedAreaEditDropDown_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
#endregion
    }
}
