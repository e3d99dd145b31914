/*
 * Edits one marker: its type and title, a list of comments, and the marker's targets (layout, CG
 * scene, pin positions and target entities). Comments live as MarkerComment objects in a DataTable
 * that is bound to the grid. SetMarkerItemToDialog copies the selected comment into the edit
 * panel, and SetDialogToMarkerItem writes the panel back; isProgramEvent stops code-driven
 * selection and radio changes from triggering that write-back. Target edits and shape buttons send
 * pipe-separated command strings to Document. The shape and target-add buttons close with Retry,
 * while other closes save the panel, remember the selected row, store title and type history, and
 * send an EditMarker command. Callers set Document, MarkerID and the lists before showing the
 * dialog, and Shown restores SelectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Drawing
{
    /// <summary>
    /// [要素編集]-[マーカー追加]-[編集ダイアログ]のクラス
    /// </summary>
    public partial class MarkerAddDlg :Form, IMoveFocusByEnterKey, IHelpTopic
    {
        /// <summary>
        /// コメント一覧テーブル
        /// </summary>
        private DataTable dataTable;
        
        /// <summary>
        /// 計算機イベントフラグ
        /// </summary>
        private bool isProgramEvent;

        /// <summary>
        /// 現在のマーカーの処理ID
        /// </summary>
        private uint markerID;

        /// <summary>
        /// マーカーの識別に使われるGUID
        /// </summary>
        private string markerGUID;

        /// <summary>
        /// マーカー編集中かのフラグ
        /// </summary>
        private bool isEditMode;

        /// <summary>
        /// 対象のドキュメントを保持する
        /// </summary>
        public Document Document;


        /// <summary>
        /// 選択されたインデックスを取得する
        /// </summary>
        public int SelectedIndex;

        /// <summary>
        /// マーカー番号を設定する。
        /// </summary>
        public int MarkerNo
        {
            set
            {
                string strNo = "　No.";
                Text = Text + strNo + value.ToString();
            }
        }

        /// <summary>
        /// マーカー要素IDを設定・取得する
        /// </summary>
        public uint MarkerID
        {
            // Returns the stored ID. Shape commands, UpdateTargetEntityListBox and
            // UpdatePinPositionListBox all read this value, so it must be set before those are
            // used.
            get { return markerID; }
            set
            {
                markerID = value;
                // Keeps the ID label on the target tab in step with the stored value.
                markerIDLabel.Text = string.Format("要素ID : {0}", value.ToString());
            }
        }

        /// <summary>
        /// マーカーGUIDを設定・取得する
        /// </summary>
        public string MarkerGUID
        {
            get { return markerGUID; }
            set
            {
                markerGUID = value;
                // The label shows the GUID exactly as given, so a null value leaves only the "GUID
                // : " prefix.
                markerGUIDLabel.Text = string.Format("GUID : {0}", value);
            }
        }

        /// <summary>
        /// 編集モードかの取得・設定を行う
        /// </summary>
        public bool IsEditMode
        {
            // Read by AcquireParameters and UpdateParameters: saved title and type are restored
            // and stored only while this is false.
            get { return isEditMode; }
            set { isEditMode = value; }
        }

        /// <summary>
        ///種別を取得・設定する
        /// </summary>
        public string Type
        {
            get
            {
                // Reads the value box directly, so the result is whatever the user typed or a
                // history pick placed there.
                string value = this.typeValueBox.Value;
                return value;
            }
            set
            {
                this.typeValueBox.Value = value;
            }
        }

        /// <summary>
        ///タイトルを取得・設定する
        /// </summary>
        public string Title
        {
            get
            {
                string value = this.titleValueBox.Value;
                return value;
            }
            set
            {
                this.titleValueBox.Value = value;
            }
        }

        /// <summary>
        ///本文を取得・設定する
        /// </summary>
        public string ContentText
        {
            get
            {
                string value = this.contentTextBox.Text;
                return value;
            }
            set
            {
                this.contentTextBox.Text = value;
            }
        }

        /// <summary>
        ///レイアウトIDを取得・設定する
        /// </summary>
        public uint LayoutID
        {
            get
            {
                // A negative index (nothing selected) returns 0. The placeholder at index 0 also
                // carries ID 0, so "no selection" and the unset entry both give 0.
                if (this.layoutNameListComboBox.SelectedIndex < 0)
                {
                    return 0;
                }

                // Every item is a Tuple of layout ID, name and tab group, added by
                // SetLayoutNameListComboBox, so the cast holds.
                var tuple = (Tuple<uint, string, string>)this.layoutNameListComboBox.SelectedItem;
                return tuple.Item1;
            }
            set
            {
                // Searches linearly and selects the first item whose ID matches.
                for (int index = 0; index < this.layoutNameListComboBox.Items.Count; index++)
                {
                    Tuple<uint, string, string> item = (Tuple<uint, string, string>)layoutNameListComboBox.Items[index];
                    // A value of 0 matches the placeholder at index 0, which selects the unset
                    // entry.
                    if (item.Item1 == value)
                    {
                        // レイアウトが見つかったらコンボボックスで選択状態とする。
                        layoutNameListComboBox.SelectedIndex = index;
                        // Returns at once so the fallback below does not overwrite the found
                        // selection.
                        return;
                    }
                }

                // レイアウトが見つからなかったら未設定とする。
                this.layoutNameListComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        ///CGシーンGUIDを取得する
        /// </summary>
        public string CGSceneGUID
        {
            get
            {
                // Index 0 is the placeholder, so both no selection and the unset entry return an
                // empty string.
                if (this.cgSceneListComboBox.SelectedIndex <= 0)
                {
                    return "";
                }

                // Item1 of a scene tuple is the GUID, Item3 is the tab name, and Item2 is only
                // used for display text.
                var tuple = (Tuple<string, string, string>)this.cgSceneListComboBox.SelectedItem;
                return tuple.Item1;
            }
        }

        /// <summary>
        /// CGシーンタブ名を取得する
        /// </summary>
        public string CGSceneTabName
        {
            get
            {
                if (this.cgSceneListComboBox.SelectedIndex <= 0)
                {
                    return "";
                }

                // Uses the same placeholder rule as CGSceneGUID, so the two properties are empty
                // or filled together.
                var tuple = (Tuple<string, string, string>)this.cgSceneListComboBox.SelectedItem;
                return tuple.Item3;
            }
        }

        #region FormのEventを定義
        /// <summary>
        /// マーカー追加ダイアログ（MarkerAddDlg）の初期化を行う
        /// </summary>
        public MarkerAddDlg(Document document)
        {
            // InitializeComponent must run first because every step below touches its controls.
            this.InitializeComponent();
            // The form is laid out without a border; here it becomes sizable, and its designed
            // size becomes the minimum, so users can enlarge it but not shrink it.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            Size ms = this.Size;
            this.MinimumSize = ms;

            // Applies the application default font after the minimum size is fixed from the
            // designed size.
            Application.DpiHelper.SetupDefaultFont(this);

            // Document must be assigned before the two combo box fillers below, since both query
            // it.
            this.Document = document;
            this.SelectedIndex = -1;
            this.isProgramEvent = false;
            this.SetLayoutNameListComboBox();
            this.SetCGSceneListComboBox();

            // Column order is relied on elsewhere. Index 0 holds the MarkerComment itself, and
            // indices 1 to 3 hold display copies that SetDialogToMarkerItem rewrites as dr[1],
            // dr[2] and dr[3].
            this.dataTable = new System.Data.DataTable();
            {
                var name = "Item";
                this.dataTable.Columns.Add(new System.Data.DataColumn(name, typeof(MarkerComment)));
            } 
            {
                var name = "DateTime";
                this.dataTable.Columns.Add(new System.Data.DataColumn(name, typeof(DateTime)));
            } 
            { 
                var name = "Author";
                this.dataTable.Columns.Add(new System.Data.DataColumn(name));
            } 
            {
                var name = "Condition";
                // Condition is an untyped column. SetDialogToMarkerItem stores the enum name here
                // as text, and CellFormatting turns it back into display text.
                this.dataTable.Columns.Add(new System.Data.DataColumn(name));
            }

            // Any row change or deletion recomputes the condition icon from the whole table.
            this.dataTable.RowChanged += this.DataTable_RowChanged;
            this.dataTable.RowDeleted += this.DataTable_RowDeleted;

            // Without automatic columns, only the three grid columns set up in InitializeComponent
            // appear, so the MarkerComment column stays hidden.
            this.commentListDataGridView.AutoGenerateColumns = false;

            this.commentListDataGridView.DataSource = this.dataTable;
            {
                var name = "DateTime";
                // Grid column 0 shows DateTime, column 1 Author and column 2 Condition.
                // CellFormatting depends on Condition being index 2.
                this.commentListDataGridView.Columns[0].DataPropertyName = name;
            }
            {
                // The grid shows only the date; the full time is shown in dateTimeValueBox.
                var standardDateFormat = "yyyy/MM/dd";    // アプリケーションの固定値なので，I11L対象としない
                this.commentListDataGridView.Columns[0].DefaultCellStyle.Format = standardDateFormat;
            }

            {
                var name = "Author";
                this.commentListDataGridView.Columns[1].DataPropertyName = name;
            }
            {
                var name = "Condition";
                this.commentListDataGridView.Columns[2].DataPropertyName = name;
            }

            // Nothing is selected yet, so deleting and editing start disabled until a row is added
            // or selected.
            this.deleteButton.Enabled = false;

            this.commentEditPpanel.Enabled = false;
            this.authorValueBox.Value = "";
            this.dateTimeValueBox.Value = "";
        }

        /// <summary>
        /// 型ドロップダウンボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベント発生コントロール</param>
        /// <param name="e">イベントハンドラ</param>
        private void TypeDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            // The collection starts empty. The key string names the history that OnFormClosed adds
            // to with DropDownFormPinList.AddParameter.
            StringCollection history = new StringCollection();
            DropDownFormPinList dropDownFormPinList = new DropDownFormPinList("Cmd.Drawing.MarkerAddDlg.Type.History", history);

            {
                // 現在のスクリーン位置で変換する
                var location = this.typeValueBox.Location;
                // The value box is a child of contentPage, so its location is converted from page
                // coordinates to screen coordinates.
                var dropDownFormLocation = this.contentPage.PointToScreen(location);
                dropDownFormPinList.StartPosition = FormStartPosition.Manual;

                // The popup starts at the input part of the value box, past its title area, and
                // just below it. For a box at screen (100,200) with TitleWidth 60 and height 24,
                // the popup opens at (160,224).
                int right = this.typeValueBox.TitleWidth;

                dropDownFormLocation.X += right;
                dropDownFormLocation.Y += this.typeValueBox.Size.Height;
                dropDownFormPinList.Location = dropDownFormLocation;
            }
            {
                // テキストボックスの幅にドロップダウンの幅を加える
                var p1 = this.typeDropDownButton.Location;
                var p2 = this.typeValueBox.Location;
                var titleWidth = this.typeValueBox.TitleWidth;
                // The width runs from the start of the input area to the right edge of the
                // drop-down button. With box X 10, TitleWidth 60, button X 300 and button width
                // 20, the width is 20 + (300 − 60 − 10) = 250.
                dropDownFormPinList.Width = (this.typeDropDownButton.Width +
                                             (p1.X - titleWidth - p2.X));
            }

            // 選択が終わるときのイベントを登録する
            dropDownFormPinList.Closed += this.TypeDropButtonClosed;

            // Shown modeless with this form as owner, so the method returns at once and the result
            // arrives through TypeDropButtonClosed.
            dropDownFormPinList.Show(this);
        }

        /// <summary>
        /// 型ドロップダウンボタンの選択時に行われる処理
        /// </summary>
        /// <param name="text">選択値</param>
        /// <param name="checkes">選択ボタンチェック状態</param>
        private void TypeDropButtonClosed(string text, List<bool> checkes)
        {
            // An empty or null pick, such as closing without choosing, leaves the current type
            // unchanged.
            if (string.IsNullOrEmpty(text) == true)
            {
                return;
            }

            this.typeValueBox.Value = text;
        }

        /// <summary>
        /// タイトルドロップダウンボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベント発生コントロール</param>
        /// <param name="e">イベントハンドラ</param>
        private void TitleDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            // Works like the type drop-down, but uses the title history key and places the popup
            // under titleValueBox.
            StringCollection history = new StringCollection();
            DropDownFormPinList dropDownFormPinList = new DropDownFormPinList("Cmd.Drawing.MarkerAddDlg.Title.History", history);

            {
                // 現在のスクリーン位置で変換する
                var location = this.titleValueBox.Location;
                // The title box also sits on contentPage, so page coordinates are converted to
                // screen coordinates the same way.
                var dropDownFormLocation = this.contentPage.PointToScreen(location);
                dropDownFormPinList.StartPosition = FormStartPosition.Manual;

                int right = this.titleValueBox.TitleWidth;

                dropDownFormLocation.X += right;
                dropDownFormLocation.Y += this.titleValueBox.Size.Height;
                dropDownFormPinList.Location = dropDownFormLocation;
            }
            {
                // テキストボックスの幅にドロップダウンの幅を加える
                var p1 = this.titleDropDownButton.Location;
                var p2 = this.titleValueBox.Location;
                var titleWidth = this.titleValueBox.TitleWidth;
                // Uses the same width rule as the type popup: from the input area start to the
                // right edge of titleDropDownButton.
                dropDownFormPinList.Width = (this.titleDropDownButton.Width +
                                             (p1.X - titleWidth - p2.X));
            }

            // 選択が終わるときのイベントを登録する
            dropDownFormPinList.Closed += this.TitleDropButtonClosed;

            dropDownFormPinList.Show(this);
        }

        /// <summary>
        /// タイトルドロップダウンボタンの選択時に行われる処理
        /// </summary>
        /// <param name="text">選択値</param>
        /// <param name="checkes">選択ボタンチェック状態</param>
        private void TitleDropButtonClosed(string text, List<bool> checkes)
        {
            // An empty or null pick keeps the current title.
            if (string.IsNullOrEmpty(text) == true)
            {
                return;
            }

            this.titleValueBox.Value = text;
        }

        /// <summary>
        ///　コメント画面のデータテーブルのコメントを表示する
        /// </summary>
        /// <param name="sender">イベント発生コントロール</param>
        /// <param name="e">イベントハンドラ</param>
        private void CommentListDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Skips header cells and any index outside the current rows, such as events raised
            // while the table is being rebound.
            if (e.RowIndex < 0 || e.RowIndex >= this.commentListDataGridView.RowCount)
            {
                return;
            }

            // 状態は表示形式を変更する
            if (e.ColumnIndex == 2)
            {
                // Column 2 holds the Condition enum name as text. It is parsed back to the enum
                // and replaced, for display only, by MarkerComment's display text.
                var cell = this.commentListDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell != null && cell.Value != null)
                {
                    var s = cell.Value.ToString();
                    // 指示事項状態を表示用Enumリストに入れ替える
                    e.Value = MarkerComment.EnumToDisplayText(StringConvert.ToEnum<MarkerComment.ConditionTypes>(s));
                }
            }
        }
        #endregion

        # region コメント変更イベント
        /// <summary>
        /// コメントリストのセル選択が行われる前に発生
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void CommentListDataGridView_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e)
        {
            // Selection changes made by the code itself are ignored; only user-driven changes save
            // the panel.
            if (this.isProgramEvent)
            {
                return;
            }

            // コメント編集欄からデータセットに保存
            this.SetDialogToMarkerItem();
        }

        /// <summary>
        /// コメントリストのセル選択が行われたタイミングで発生
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void CommentListDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Runs after the selection has moved, so the panel is loaded from the newly selected
            // row. CellBeforeSelect has already saved the previous one.
            if (this.isProgramEvent)
            {
                return;
            }

            // データセットからコメント編集欄にに反映
            this.SetMarkerItemToDialog();
            // Any user selection makes delete available; DeleteButton_Click still checks that
            // exactly one row is selected.
            this.deleteButton.Enabled = true;
        }

        /// <summary>
        /// コメント編集欄の指示事項状態を変更した時に実行
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void ConditionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both the button losing its check and the one gaining it.
            // Each call reads the radio group's current state, so the saved condition matches the
            // final check.
            if (this.isProgramEvent)
            {
                return;
            }

            // コメント編集欄からデータセットに保存
            this.SetDialogToMarkerItem();
        }

        /// <summary>
        /// 新規ページ追加ボタンが押下された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void AddButton_Click(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // A new comment takes the current user's display name as its author.
            var addItem = new MarkerComment(Application.GetUserInfo().CommandDispName);
            // AddList adds the row with events suppressed and returns its table index, which
            // equals the grid index here.
            int addItemIndex = this.AddList(addItem);

            // 追加した行を選択状態にする
            this.commentListDataGridView.Rows[addItemIndex].Selected = true;
            // Scrolls so the new row is visible before the panel is loaded from it.
            this.commentListDataGridView.FirstDisplayedScrollingRowIndex = addItemIndex;

            // データセットからコメント編集欄にに反映
            this.SetMarkerItemToDialog();

            // 作成したコメントのGUIDを残す(スクリプトで使用する)
            int count = Application.TemporaryParameters.GetInt32("Cmd.Drawing.Marker.CommentGuidCount", 0);
            // Records GUIDs under numbered keys plus a counter. With a counter of 2, the GUID goes
            // to "Cmd.Drawing.Marker.CommentGuid.2" and the counter becomes 3.
            Application.TemporaryParameters.set_String("Cmd.Drawing.Marker.CommentGuid." + count.ToString(), addItem.Guid);
            Application.TemporaryParameters.set_Int32("Cmd.Drawing.Marker.CommentGuidCount", count + 1);

            // 状態=未設定,指示事項=空欄,削除ボタン活性化
            this.notSetRadioButton.Checked = true;
            this.commentTextBox.Text = "";
            this.deleteButton.Enabled = true;
            // The edit panel starts disabled and is enabled here once a comment exists to edit.
            this.commentEditPpanel.Enabled = true;
        }

        /// <summary>
        /// 編集ページ削除ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Does nothing unless exactly one row is selected, as GetSelectedDataRow requires.
            DataRow dr = this.GetSelectedDataRow();
            if (dr == null)
            {
                return;
            }

            // The table index of the removed row decides which row is selected next.
            int rowIndex = this.dataTable.Rows.IndexOf(dr);

            // The grid is unbound while the row is removed and then rebound, so its rows are
            // rebuilt from the table. Removing the row raises RowDeleted, which refreshes the
            // icon.
            this.commentListDataGridView.DataSource = null;
            this.dataTable.Rows.Remove(dr);
            this.commentListDataGridView.DataSource = this.dataTable;

            // With no rows left, the panel is cleared and disabled inside an isProgramEvent block,
            // so the radio change does not try to save to a missing row.
            if (this.commentListDataGridView.Rows.Count == 0)
            {
                // 行が０のとき編集を非活性
                this.isProgramEvent = true;
                this.notSetRadioButton.Checked = true;
                this.commentTextBox.Text = "";

                this.deleteButton.Enabled = false;
                this.commentEditPpanel.Enabled = false;
                this.authorValueBox.Value = "";
                this.dateTimeValueBox.Value = "";
                this.isProgramEvent = false;
            }
            else if (this.commentListDataGridView.RowCount > rowIndex)
            {
                // 削除した行の下の行を選択状態にする
                this.commentListDataGridView.Rows[rowIndex].Selected = true;
            }
            else
            {
                // The last row was deleted. For example, with 3 rows and index 2 removed, 2 rows
                // remain and index 1 is selected.
                int index = rowIndex - 1;
                // Guards the case where the previous index is also out of range.
                if (this.commentListDataGridView.RowCount > index)
                {
                    // 最後の行を削除したとき末尾の行を選択状態する
                    this.commentListDataGridView.Rows[index].Selected = true;
                }
            }
        }

        /// <summary>
        /// コメントリストが書き替えられた時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void DataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // A row edit, such as a condition change from SetDialogToMarkerItem, can change which
            // condition the icon should show.
            this.UpdateConditionPictureBox();
        }

        /// <summary>
        /// コメントリストが削除された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void DataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            // Deleting a row can remove the newest set condition, so the icon is recomputed.
            this.UpdateConditionPictureBox();
        }

        /// <summary>
        /// ピン位置リストボックス選択が変更された
        /// </summary>
        /// <param name="sender">イベント発生コントロール</param>
        /// <param name="e">イベントハンドラ</param>
        private void PinPositionListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit works on a single pin, so it is enabled only when exactly one item is selected
            // in the multi-select list.
            this.pinEditButton.Enabled = (this.pinPositionListBox.SelectedItems.Count == 1);
        }
        #endregion

        #region 指示線と矢印クリックの各イベント
        /// <summary>
        /// 円形マーカ追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void ShapeCloudButton_ButtonClick(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // Saves the panel first, then sends a command with the marker ID after a pipe, for
            // example "Cmd.General.CloudMarkCreate.Marker|15".
            this.Document.OnCommand(
                "Cmd.General.CloudMarkCreate.Marker" + "|" + this.MarkerID.ToString());
            // A Retry result makes OnFormClosed skip its final save and EditMarker command.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// テキストボックスマーカ追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void ShapeTextButton_ButtonClick(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // Same pattern as the cloud button with the text-create command, for example
            // "Cmd.General.TextCreate.Marker|15".
            this.Document.OnCommand(
                "Cmd.General.TextCreate.Marker" + "|" + this.MarkerID.ToString());
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// ピンマーカ追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void ShapePinButton_ButtonClick(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // Same pattern with the pin-create command and the current MarkerID.
            this.Document.OnCommand(
                "Cmd.General.PinCreate.Marker" + "|" + this.MarkerID.ToString());
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// 矢印マーカ追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void ShapeArrowButton_ButtonClick(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // Same pattern with the arrowed-line create command and the current MarkerID.
            this.Document.OnCommand(
                "Cmd.General.LineArrowedCreate.Marker" + "|" + this.MarkerID.ToString());
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }
        #endregion

        #region ピン位置/対象要素IDで使われる各イベント
        /// <summary>
        /// ピン位置追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void PinAddButton_Click(object sender, EventArgs e)
        {
            // A fresh pin dialog opens modally; only OK sends the command.
            MarkerPinEditDialog dialog = new MarkerPinEditDialog();
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // The command carries the three coordinates separated by pipes, for example
                // "Cmd.General.PinEdit.Marker.Add|1.5|2|0". The list box is not refreshed here.
                this.Document.OnCommand(
                    "Cmd.General.PinEdit.Marker.Add" +
                    "|" + dialog.PointX.ToString() +
                    "|" + dialog.PointY.ToString() +
                    "|" + dialog.PointZ.ToString());
            }
        }

        /// <summary>
        /// ピン位置編集ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void PinEditButton_Click(object sender, EventArgs e)
        {
            // Guards against pressing edit with no pin selected.
            if (this.pinPositionListBox.SelectedItems.Count < 1)
            {
                // ピン座標が選択されていなかったら処理終了
                return;
            }

            // Items are Tuples of pin ID and point from UpdatePinPositionListBox. SelectedItem
            // gives the first selected item when several are selected.
            var item = (Tuple<uint, Point>)this.pinPositionListBox.SelectedItem;

            var pinID = item.Item1;

            // The dialog starts with the pin's current coordinates, so OK with no changes resends
            // them.
            MarkerPinEditDialog dialog = new MarkerPinEditDialog();
            dialog.PointX = item.Item2.X;
            dialog.PointY = item.Item2.Y;
            dialog.PointZ = item.Item2.Z;

            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // The pin ID comes before the coordinates, for example
                // "Cmd.General.PinEdit.Marker.Edit|4|1.5|2|0".
                this.Document.OnCommand(
                    "Cmd.General.PinEdit.Marker.Edit" +
                    "|" + pinID.ToString() +
                    "|" + dialog.PointX.ToString() +
                    "|" + dialog.PointY.ToString() +
                    "|" + dialog.PointZ.ToString());
            }
        }

        /// <summary>
        /// ピン位置削除ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void PinDeleteButton_Click(object sender, EventArgs e)
        {
            if (this.pinPositionListBox.SelectedItems.Count < 1)
            {
                // ピンが選択されていなかったら処理終了
                return;
            }

            // Asks a Yes/No question; only Yes builds and sends the delete command.
            var dr = Application.MessageBox.ShowInformationYesNo(
                        "ピンを削除しますか？",
                        "ピンの削除"
                    );

            if (dr == DialogResult.Yes)
            {
                var targetPinIds = "";

                // Joins the selected pin IDs with pipes, adding a separator only after the first,
                // so pins 3 and 7 give "3|7". Items that are not pin tuples are skipped.
                foreach (var targetPin in pinPositionListBox.SelectedItems)
                {
                    var item = targetPin as Tuple<uint, Point>;
                    if (item == null)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(targetPinIds) == false)
                    {
                        targetPinIds += "|";
                    }

                    var pinID = item.Item1;

                    targetPinIds +=
                        pinID.ToString();
                }

                // All selected pins go in one command after the delete command name.
                this.Document.OnCommand("Cmd.General.PinEdit.Marker.Delete" + "|" +
                        targetPinIds);
            }
        }

        /// <summary>
        /// 対象要素ID追加ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void TargetEntityAddButton_Click(object sender, EventArgs e)
        {
            // 編集前のアイテムがあれば、編集画面からデータセットに保存
            this.SetDialogToMarkerItem();

            // 参照点Editer.Addを実行
            this.Document.OnCommand("Cmd.General.MarkerTargetEntitySelect.Marker.Add");

            // ダイアログを閉じる
            this.DialogResult = DialogResult.Retry;
            // Retry skips OnFormClosed's save, as with the shape buttons, after the target
            // selection command has been sent.
            this.Close();
        }

        /// <summary>
        /// 対象要素ID削除ボタンが押された時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void TargetEntityDeleteButton_Click(object sender, EventArgs e)
        {
            // Guards against deleting with no target selected.
            if (this.targetEntityListBox.SelectedItems.Count < 1)
            {
                // 対象要素が選択されていなかったら処理終了
                return;
            }

            var dr = Application.MessageBox.ShowInformationYesNo(
                        "対象要素を削除しますか？",
                        "対象要素の削除"
                    );

            if (dr == DialogResult.Yes)
            {
                var targetEntityKeys = "";

                foreach (var targetEntity in this.targetEntityListBox.SelectedItems)
                {
                    // Each key is written as ExternalID, a dot and EntityID, and keys are joined
                    // with pipes, for example "1.20|1.21".
                    if (targetEntity is Tuple<Tools.EntityKey, string> item)
                    {
                        if (string.IsNullOrEmpty(targetEntityKeys) == false)
                        {
                            targetEntityKeys += "|";
                        }

                        targetEntityKeys += 
                            item.Item1.ExternalID + 
                            "." + 
                            item.Item1.EntityID;
                    }
                }

                // All selected targets are removed with a single command.
                this.Document.OnCommand("Cmd.General.MarkerTargetEntitySelect.Marker.Delete" + "|" + targetEntityKeys);
            }
        }
        #endregion

        /// <summary>
        /// ダイアログを閉じた時に行われる処理
        /// </summary>
        /// <param name="e">イベントハンドラ</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The base call runs first so FormClosed subscribers are notified before the work
            // below.
            base.OnFormClosed(e);

            // Every close except Retry (from the shape and target-add buttons) saves the panel,
            // stores the selected grid row in SelectedIndex (or −1), adds non-empty title and type
            // to history, and sends the EditMarker command.
            if (this.DialogResult != DialogResult.Retry)
            {
                // 編集前のアイテムがあれば、編集画面からデータセットに保存
                this.SetDialogToMarkerItem();

                // 更新したのマーカーの先頭のインデックスを返す
                this.SelectedIndex = this.commentListDataGridView.SelectedRows.Count > 0 ?
                                        this.commentListDataGridView.SelectedRows[0].Index : -1;


                // Empty titles are not added to the history list.
                if (string.IsNullOrEmpty(this.titleValueBox.Value) == false)
                {
                    DropDownFormPinList.AddParameter("Cmd.Drawing.MarkerAddDlg.Title.History", this.titleValueBox.Value);
                }

                if (string.IsNullOrEmpty(this.typeValueBox.Value) == false)
                {
                    DropDownFormPinList.AddParameter("Cmd.Drawing.MarkerAddDlg.Type.History", this.typeValueBox.Value);
                }

                // The command string is fixed: "Cmd.Drawing.Marker.EditMarker|0|False".
                this.Document.OnCommand("Cmd.Drawing.Marker.EditMarker" + "|" + "0" + "|" + bool.FalseString);
            }
        }

        /// <summary>
        /// ダイアログを開いた時
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void MarkerAddDlg_Shown(object sender, EventArgs e)
        {
            //--------画面初期化処理------
            this.isProgramEvent = true;
            // Resets the panel inside isProgramEvent, so neither the radio change nor the row
            // selection below writes back or reloads.
            this.notSetRadioButton.Checked = true;
            this.commentTextBox.Text = "";

            // コメントが選択番号が０以上かつ行数以下であること
            if (this.SelectedIndex >= 0 && 
                this.SelectedIndex < this.commentListDataGridView.RowCount)
            {
                // 編集したコメントを選択状態にする                
                this.commentListDataGridView.Rows[this.SelectedIndex].Selected = true;
                // SelectedIndex was range-checked above, so it is a valid scroll target.
                this.commentListDataGridView.FirstDisplayedScrollingRowIndex = this.SelectedIndex;

                this.deleteButton.Enabled = true;
                this.commentEditPpanel.Enabled = true;
            }

            this.isProgramEvent = false;


            // Runs after the reset, so in add mode the saved type and title are not cleared again.
            this.AcquireParameters();
            // Loads the reselected comment, if any, into the panel; with no selection this does
            // nothing.
            this.SetMarkerItemToDialog();
        }

        /// <summary>
        /// ダイアログを閉じたときに呼び出される
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void MarkerAddDlg_Closed(object sender, EventArgs e)
        {
            // ダイアログを閉じた後でヒストリを更新する
             this.UpdateParameters();
        }

        /// <summary>
        /// 今選択時掲されているコメントを返す
        /// </summary>
        /// <returns>コメントの行デート</returns>
        private DataRow GetSelectedDataRow()
        {
            // Requires exactly one selected row. Using the grid row index as the table index
            // assumes the grid lists table rows in table order.
            if (this.commentListDataGridView.SelectedRows != null && this.commentListDataGridView.SelectedRows.Count == 1)
            {
                var row = this.commentListDataGridView.SelectedRows[0].Index;
                return this.dataTable.Rows[row];
            }

            return null;
        }

        /// <summary>
        /// 今選択されているコメントを返す
        /// </summary>
        /// <returns>編集ボックスコメント</returns>
        private MarkerComment GetSelectedComment()
        {
            DataRow dataRow = this.GetSelectedDataRow();
            if (dataRow == null)
            {
                return null;
            }

            // Column 0 holds the MarkerComment object; the other columns are display copies.
            return dataRow[0] as MarkerComment;
        }

        /// <summary>
        /// 選択時にコメント編集欄にセットを行う
        /// </summary>
        private void SetMarkerItemToDialog()
        {
            MarkerComment markerItem = this.GetSelectedComment();
            if (markerItem == null)
            {
                return;
            }

            // Setting the radio buttons raises CheckedChanged, which would otherwise write back to
            // the row while it is being loaded.
            this.isProgramEvent = true;

            // 状態
            switch (markerItem.Condition)
            {
                case MarkerComment.ConditionTypes.OK: this.okRadioButton.Checked = true; break;
                case MarkerComment.ConditionTypes.NG: this.ngRadioButton.Checked = true; break;
                case MarkerComment.ConditionTypes.Confirmed: this.confirmRadioButton.Checked = true; break;
                // None and any other value show as not set.
                default: this.notSetRadioButton.Checked = true; break;
            }

            // 指示事項
            this.commentTextBox.Text = markerItem.CommentText;
            // 表示情報
            this.authorValueBox.Value = markerItem.Author;
            // Shows the time to the second. SetDialogToMarkerItem parses this text back with
            // StringConvert.ToDateTime, so the two must agree on the format.
            this.dateTimeValueBox.Value = markerItem.DateTime.ToString("yyyy/MM/dd HH:mm:ss");

            // Puts the caret in the comment text so the user can type at once.
            this.commentTextBox.Focus();

            this.isProgramEvent = false;
        }

        /// <summary>
        /// 現在コメント編集欄のデータをコメント一覧に反映する
        /// </summary>
        private void SetDialogToMarkerItem()
        {
            // Writes the panel into the MarkerComment held in column 0, then copies its date,
            // author and condition into columns 1 to 3. That copy updates the grid and raises
            // RowChanged for the icon.
            DataRow dr = this.GetSelectedDataRow();
            if (dr == null)
            {
                return;
            }
            MarkerComment markerItem = dr[0] as MarkerComment;
            if (markerItem == null)
            {
                return;
            }

            // 状態
            if (this.okRadioButton.Checked)
            {
                // The checked radio decides the condition; with none of the first three checked,
                // it becomes None.
                markerItem.Condition = MarkerComment.ConditionTypes.OK;
            }
            else if (this.ngRadioButton.Checked)
            {
                markerItem.Condition = MarkerComment.ConditionTypes.NG;
            }
            else if (this.confirmRadioButton.Checked)
            {
                markerItem.Condition = MarkerComment.ConditionTypes.Confirmed;
            }
            else
            {
                markerItem.Condition = MarkerComment.ConditionTypes.None;
            }

            // 指示事項
            markerItem.CommentText = this.commentTextBox.Text;

            // 表示情報
            markerItem.Author = this.authorValueBox.Value;
            // Date and author come back from read-only boxes, so they round-trip unchanged to the
            // second, but any fraction of a second is lost.
            DateTime datetime = StringConvert.ToDateTime(this.dateTimeValueBox.Value);
            markerItem.DateTime = datetime;

            // 行の値を書き換え
            dr[1] = markerItem.DateTime;
            dr[2] = markerItem.Author;
            // Stored as the enum name, which CommentListDataGridView_CellFormatting parses back.
            dr[3] = markerItem.Condition.ToString();
        }


        /// <summary>
        /// レイアウト名コンボボックスを設定する
        /// </summary>
        public void SetLayoutNameListComboBox()
        {
            // レイアウト情報を取得しコンボボックスに入力する
            this.layoutNameListComboBox.Items.Clear();
            // DispleyTexts is a parallel array: entry i is the text shown for Items[i], so both
            // are rebuilt together.
            this.layoutNameListComboBox.DispleyTexts = null;

            var layoutList = new List<Tuple<uint, string, string>>();

            // レイアウト番号が存在するか調べる
            var layoutIDs = this.Document.LayoutOrder;
            // Layouts that are missing or are viewport bars are left out of the list.
            for (int i = 0; i < layoutIDs.Length; ++i)
            {
                var item = Document.get_Layout(layoutIDs[i]);
                if (item == null || item.IsViewportBar)
                {
                    continue;
                }
                
                // Each tuple is ID, name and tab group; LayoutID reads Item1.
                layoutList.Add(Tuple.Create(item.ID, item.Name, item.TabGroup));
            }


            // 未設定の対応とそのためのリストを追加する
            string[] allNames = new string[layoutList.Count + 1];

            // 未設定の要素お追加する
            var emptyStr = "";
            // The placeholder at index 0 has ID 0 and shows as unset. With 2 layouts, there are 3
            // items and allNames has length 3.
            this.layoutNameListComboBox.Items.Add(Tuple.Create<uint, string, string>(0, emptyStr, emptyStr));
            allNames[0] = "未設定";

            // 対象IDとその要素の値を表示する
            for (var i = 0; i < layoutList.Count; ++i)
            {
                this.layoutNameListComboBox.Items.Add(layoutList[i]);
                // Shown as "name - tab group", shifted by one slot for the placeholder.
                allNames[i + 1] = layoutList[i].Item2 + " - " + layoutList[i].Item3;
            }

            // 文字列リストを保存する
            this.layoutNameListComboBox.DispleyTexts = allNames;

            // 現在のレイアウトを選択状態にする
            for (var i = 0; i < this.layoutNameListComboBox.Items.Count; ++i)
            {
                // Selects the entry matching the document's current layout. The loop does not stop
                // at a match, so the last match wins, and with no match the selection is left as
                // is.
                var tuple = (Tuple<uint, string, string>)this.layoutNameListComboBox.Items[i];
                var layouId = this.Document.CurrentLayoutID;
                if (tuple.Item1 == layouId)
                {
                    this.layoutNameListComboBox.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// 参照要素リストを更新する。
        /// </summary>
        public void UpdateTargetEntityListBox()
        {
            // Detaching first makes the list box bind again to the new list returned below.
            this.targetEntityListBox.DataSource = null;

            // Each entry pairs an EntityKey with display text; TargetEntityDeleteButton_Click
            // reads Item1 to build its keys.
            List<Tuple<EntityKey, string>> targetEntities = this.Document.GetTargetEntitiesForMarkerAddDlg(this.MarkerID);

            this.targetEntityListBox.DataSource = targetEntities;
            this.targetEntityListBox.DisplayMember = "item2";
            this.targetEntityListBox.ValueMember = "Item1";

            // 参照アイテムの有無に応じて、削除ボタンを有効／無効化する
            if (targetEntities.Count > 0)
            {
                // Delete is enabled only when the marker has targets.
                this.targetEntityDeleteButton.Enabled = true;
            }
            else
            {
                this.targetEntityDeleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// ピン標記点を更新する
        /// </summary>
        public void UpdatePinPositionListBox()
        {
            // Rebinds like the target list, using pins returned for the current MarkerID.
            this.pinPositionListBox.DataSource = null;

            List<Tuple<uint, Point>> pinPositions = this.Document.GetPinPositionsForMarkerAddDlg(this.MarkerID);

            this.pinPositionListBox.DataSource = pinPositions;
            this.pinPositionListBox.ValueMember = "Item1";
            // The point is shown as the item text, and the pin ID is the value.
            this.pinPositionListBox.DisplayMember = "Item2";

            // 座標アイテムの有無に応じて、編集・削除ボタンを有効／無効化する
            if (pinPositions.Count > 0)
            {
                // Edit is enabled here when pins exist, but
                // PinPositionListBox_SelectedIndexChanged narrows it to a single selection once
                // the user selects.
                this.pinEditButton.Enabled = true;
                this.pinDeleteButton.Enabled = true;
            }
            else
            {
                this.pinEditButton.Enabled = false;
                this.pinDeleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// CGシーンの存在状況に合わせて、CGシーン選択コンボボックスの内容を
        /// 再構築する。
        /// </summary>
        public void SetCGSceneListComboBox()
        {
            // CGシーン情報を取得しコンボボックスに入力する
            this.cgSceneListComboBox.Items.Clear();
            // Rebuilt the same way as the layout list, with a parallel display array and a
            // placeholder at index 0.
            this.cgSceneListComboBox.DispleyTexts = null;

            // マーカーで使われるCGシーンのリストを取得する
            var cgSceneList = Document.GetCGScenesForMarker();

            // 未設定の対応とそのためのリストを追加する
            string[] allNames = new string[cgSceneList.Count + 1];

            // 未設定の要素お追加する
            var emptyStr = "";
            // The placeholder has an empty GUID and tab name; CGSceneGUID and CGSceneTabName
            // return "" for it anyway.
            this.cgSceneListComboBox.Items.Add(Tuple.Create<string, string, string>(emptyStr, emptyStr, emptyStr));
            allNames[0] = "未設定";

            // 対象IDとその要素の値を表示する
            for (var i = 0; i < cgSceneList.Count; ++i)
            {
                this.cgSceneListComboBox.Items.Add(cgSceneList[i]);
                // Shown as "Item2 - tab name" for each scene tuple.
                allNames[i + 1] = cgSceneList[i].Item2 + " - " + cgSceneList[i].Item3;
            }

            // 文字列リストを保存する
            this.cgSceneListComboBox.DispleyTexts = allNames;

            // Starts on the unset entry; callers that have a scene call SelectCGSceneListComboBox
            // afterwards.
            this.cgSceneListComboBox.SelectedIndex = 0;

            // CGシーンの有無に応じて、コンボボックスを有効／無効化する
            if (cgSceneList.Count > 0)
            {
                // With no scenes, only the placeholder exists, so the combo box is disabled.
                this.cgSceneListComboBox.Enabled = true;
            }
            else
            {
                this.cgSceneListComboBox.Enabled = false;
            }
        }

        /// <summary>
        /// 与えられたタブ名・GUIDをもつCGシーンを選択状態にする。
        /// </summary>
        /// <param name="cGSceneTabName">CGシーンのタブ名</param>
        /// <param name="cGSceneGUID">CGシーンのGUID</param>
        public void SelectCGSceneListComboBox(string cGSceneTabName, string cGSceneGUID)
        {
            // Both tab name and GUID must match. If nothing matches, the placeholder is selected;
            // passing two empty strings also selects the placeholder.
            for (int index = 0; index < this.cgSceneListComboBox.Items.Count; index++)
            {
                // コンボボックスに登録された要素を列挙して、タブ名・GUIDの
                // 一致するものを探す。
                Tuple<string, string, string> value = 
                            (Tuple<string, string, string>)this.cgSceneListComboBox.Items[index];
                if (value.Item3 == cGSceneTabName && value.Item1 == cGSceneGUID)
                {
                    // CGシーンが見つかったら、コンボボックスで該当するCGシーンが
                    // 選択状態となるよう更新する。
                    this.cgSceneListComboBox.SelectedIndex = index;
                    return;
                }
            }

            // CGシーンが見つからなかったら未設定とする。
            this.cgSceneListComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// コメントリストに情報を追加する
        /// </summary>
        /// <param name="addItem">追加するコメント情報</param>
        /// <returns>追加した行の行数</returns>
        public int AddList(MarkerComment addItem)
        {
            // コメント編集欄の指示日・指示者を更新
            this.isProgramEvent = true;
            // Values follow the column order Item, DateTime, Author, Condition; isProgramEvent is
            // set around the add.
            this.dataTable.Rows.Add(new object[] { addItem, addItem.DateTime, addItem.Author, addItem.Condition });
            this.isProgramEvent = false;
            // The new row is appended, so its index is the count minus one: after adding to 2
            // rows, this returns 2.
            return this.dataTable.Rows.Count - 1;
        }


        /// <summary>
        /// コメントリストを返す
        /// </summary>
        /// <returns>コメントリスト</returns>
        public MarkerCommentList GetCommentList()
        {
            // Returns the comment objects in table order. Text still in the edit panel is included
            // only once SetDialogToMarkerItem has run, which OnFormClosed does for non-Retry
            // closes.
            var retList = new MarkerCommentList();
            foreach (DataRow dr in this.dataTable.Rows)
            {
                if (dr[0] is MarkerComment commenItem)
                {
                    retList.Add(commenItem);
                }
            }
            return retList;
        }


        /// <summary>
        /// コメントリストの末尾から未設定以外の指示事項状態を探し、アイコンを変更する
        /// </summary>
        public void UpdateConditionPictureBox()
        {
            // The icon is cleared first, so an empty table, or one where every condition is None,
            // shows no icon. For conditions OK, NG, None in row order, the scan skips the last row
            // and shows NG.
            this.conditionPictureBox.Image = null;

            int endRowIndex = this.dataTable.Rows.Count - 1;

            if (endRowIndex < 0)
            {
                return;
            }

            MarkerComment comment = null;
            // The scan runs from the last row backwards. The icon shows the condition of the
            // newest comment that is not None. If every comment is None, endRowIndex ends at
            // -1 and the icon stays empty.
            for ( ; endRowIndex >= 0; endRowIndex--)
            {
                comment = this.dataTable.Rows[endRowIndex][0] as MarkerComment;
                if (comment != null && comment.Condition != MarkerComment.ConditionTypes.None)
                {
                    break;
                }
            }

            if (endRowIndex < 0)
            {
                return;
            }

            // None cannot reach this point, so only the three remaining conditions choose an
            // image.
            switch (comment.Condition)
            {
                case MarkerComment.ConditionTypes.OK:
                    // Each of the three conditions maps to its own image key in
                    // Application.OtherImages.
                    string okImageKey = "MarkerConditionOK_Wide";
                    this.conditionPictureBox.Image = Application.OtherImages[okImageKey];
                    break;
                case MarkerComment.ConditionTypes.NG:
                    string ngImageKey = "MarkerConditionNG_Wide";
                    this.conditionPictureBox.Image = Application.OtherImages[ngImageKey];
                    break;
                case MarkerComment.ConditionTypes.Confirmed:
                    string confirmImageKey = "MarkerConditionConfirmed_Wide";
                    this.conditionPictureBox.Image = Application.OtherImages[confirmImageKey];
                    break;
            }
        }

        /// <summary>
        /// パラメーターから値を取得し設定する
        /// </summary>
        public void AcquireParameters()
        {
            // マーカー追加の場合は値が選択済みであれば引き継ぐ
            if (!isEditMode)
            {
                // 種別の更新
                string deckKey = "Cmd.Drawing.MarkerAddDlg.Type";
                // In add mode the last saved type wins; if it is empty, the first history entry is
                // used; if both are empty, the box keeps its value.
                var type = Application.Parameters.GetString(deckKey, "");

                // 種別履歴数取得
                const string lastTypeCountKey = "Cmd.Drawing.MarkerAddDlg.Type.History.Count";
                int lastTypeCount = Application.Parameters.GetInt32(lastTypeCountKey, 0);

                // 種別か履歴両方がなければ何もしない
                if (!string.IsNullOrEmpty(type))
                {
                    this.typeValueBox.Value = type;
                }
                // 種別が未入力で履歴が存在すれば一つ目の履歴を使う
                else if (lastTypeCount > 0)
                {
                    // History entries are numbered from 0, so this key reads the first entry's
                    // name.
                    const string typeValueKey = "Cmd.Drawing.MarkerAddDlg.Type.History.0.Name";
                    const string typeValueDefault = "";
                    this.typeValueBox.Value = Application.Parameters.GetString(typeValueKey, typeValueDefault);
                }

                // タイトルの更新
                string titleValueDefault = "";
                string titleValueKey = "Cmd.Drawing.MarkerAddDlg.Title";
                // The title is always replaced in add mode, with an empty default when nothing was
                // saved.
                this.titleValueBox.Value = Application.Parameters.GetString(titleValueKey, titleValueDefault);
            }
        }

        /// <summary>
        /// ダイアログに記入した値をパラメーターに保存
        /// </summary>
        public void UpdateParameters()
        {
            // マーカー追加の場合にのみ更新を行う
            if (!isEditMode)
            {
                // 種別の更新
                string deckKey = "Cmd.Drawing.MarkerAddDlg.Type";
                // Called from the Closed event whatever the DialogResult, Retry included, but only
                // in add mode, so the next add starts from these values.
                Application.Parameters.set_String(deckKey, this.typeValueBox.Value);

                // タイトルの更新
                string titleKey = "Cmd.Drawing.MarkerAddDlg.Title";
                Application.Parameters.set_String(titleKey, this.titleValueBox.Value);
            }
        }

        /// <summary>
        /// OKボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント引き渡し</param>
        /// <param name="e">ハンドラー情報</param>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // Sets OK explicitly, so OnFormClosed runs its save path.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// IMoveFocusByEnterKeyインターフェース実装
        /// </summary>
        /// <param name="list">フォーカス移動グループリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through type, title and content in that order, all in group 0.
            list.Add(typeValueBox, 0);
            list.Add(titleValueBox, 0);
            list.Add(contentTextBox, 0);
        }

        /// <summary>
        /// IHelpTopicインターフェース実装
        /// </summary>
        public virtual string GetHelpTopic()
        {
            // Returns the help topic key for this dialog.
            return "Main.MarkerBar";
        }
    }
}
