/*
 * Shows the board-management tree so the user can pick a board or a main line, depending on the
 * DialogMode given to the constructor. The pick is read back through SelectedBoardID or
 * SelectedMainLineID. Before the user starts picking, the caller sets StartSelectedID, the item
 * being operated on, and may set DisabledNotChildEmptyMainLine; CalcBounds can place the dialog
 * next to a cell. TreeView_BeforeSelect cancels any pick that the mode's rules forbid.
 * TreeView_AfterSelect enables OK once something is selected, and collapsing the tree clears the
 * selection and disables OK again. FormClosing checks the main-line children rule once more on OK,
 * so a main line with children is not returned.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

#nullable enable
namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 盤管理ツリー選択ダイアログクラスです。
    /// </summary>
    public class BoardManagementSelectTreeDialog : Form
    {
        #region 型定義
        /// <summary>
        /// ダイアログモード
        /// </summary>
        public enum DialogMode
        {
            /// <summary>
            /// 親子情報変更モード
            /// </summary>
            Move,

            /// <summary>
            /// 親作成用スイッチボード選択モード
            /// </summary>
            SelectBoard,

            /// <summary>
            /// 未接続盤作成用主幹線選択モード
            /// </summary>
            SelectMainLine,

        };
        #endregion

        #region 定数

        #endregion

        #region 変数
        /// <summary>
        /// メッセージラベルです。
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// 盤管理ツリーです。
        /// </summary>
        private Forms.Controls.ElectricBoardManagementTreeView treeView;

        /// <summary>
        /// 展開ボタンです。
        /// </summary>
        private Forms.Controls.FlatButton plusButton;

        /// <summary>
        /// 折りたたみボタンです。
        /// </summary>
        private Forms.Controls.FlatButton minusButton;

        /// <summary>
        /// キャンセルボタンです。
        /// </summary>
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// OKボタンです。
        /// </summary>
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// 盤管理情報
        /// </summary>
        private Tools.ElectricBoardManagementInfo? boardManagementInfo;

        /// <summary>
        /// ダイアログモード
        /// </summary>
        private BoardManagementSelectTreeDialog.DialogMode mode = BoardManagementSelectTreeDialog.DialogMode.Move;

        /// <summary>
        /// コンポーネントコンテナを取得します。
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        #endregion

        #region プロパティ

        #endregion

        #region イベント

        /// <summary>
        /// 選択時に発生するイベントです。
        /// </summary>
        public event EventHandler? Selected;

        /// <summary>
        /// 選択イベントを発生させます。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="eventArgs">イベントデータ</param>
        protected void OnSelected(object sender, EventArgs eventArgs)
        {
            // The null-conditional call makes raising the event with no subscribers do nothing.
            this.Selected?.Invoke(sender, eventArgs);

        }
        #endregion

        #region メソッド
        /// <summary>
        /// 選択中のスイッチボードがない、存在しない場合は0です。
        /// </summary>
        public uint SelectedBoardID
        {
            get
            {
                // Forwards to the tree view and keeps no copy, so the value is whatever the tree
                // has selected at the time of the call.
                return this.treeView.SelectedBoardID;
            }
            set
            {
                this.treeView.SelectedBoardID = value;
            }
        }

        /// <summary>
        /// 選択中の主幹線がない、存在しない場合は0です。
        /// </summary>
        public uint SelectedMainLineID
        {
            get
            {
                // Also forwarded to the tree view; a value of 0 means no main line is selected.
                return this.treeView.SelectedMainLineID;
            }
            set
            {
                this.treeView.SelectedMainLineID = value;
            }
        }

        /// <summary>
        /// スイッチボード選択を有効にするかどうかを取得／設定します。
        /// </summary>
        public bool EnabledBoardSelection
        {
            get
            {
                return this.treeView.EnabledBoardSelection;
            }
            set
            {
                // The constructor turns this off in SelectMainLine mode; a caller may change it
                // after construction.
                this.treeView.EnabledBoardSelection = value;
            }
        }

        /// <summary>
        /// 主幹線選択を有効にするかどうかを取得／設定します。
        /// </summary>
        public bool EnabledMainLineSelection
        {
            get
            {
                return this.treeView.EnabledMainLineSelection;
            }
            set
            {
                // The constructor turns this off in SelectBoard mode; Move mode leaves both kinds
                // of selection on.
                this.treeView.EnabledMainLineSelection = value;
            }
        }

        /// <summary>
        /// 操作対象の盤または主幹線のIDです。
        /// </summary>
        public uint StartSelectedID;

        /// <summary>
        /// ダイアログに渡すメッセージを取得／設定します。
        /// </summary>
        public string MessageText
        {
            get
            {
                return this.label1.Text;
            }
            set
            {
                // The constructor overwrites the label in SelectBoard and SelectMainLine modes, so
                // a custom message has to be set after construction.
                this.label1.Text = value;
            }
        }
        /// <summary>
        /// 上下左右になるべくはみ出ないようにダイアログを計算します。
        /// </summary>
        public void CalcBounds(System.Drawing.Rectangle cellBounds, bool dropup)
        {
            // Uses the form's current width and height, so any size change must happen before this
            // call for the computed bounds to match.
            System.Drawing.Size size = new System.Drawing.Size();
            size.Width = this.Width;
            size.Height = this.Height;
            if (dropup == true)
            {
                // dropup picks the drop-up helper instead of the drop-down one; both take the cell
                // rectangle and the current size and return the new bounds of the form.
                System.Drawing.Rectangle r = Forms.ControlPaint.GetDropUpBounds(cellBounds, size);
                this.Bounds = r;
            }
            else
            {
                System.Drawing.Rectangle r = Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
                this.Bounds = r;
            }
        }
        public void CalcBounds(System.Drawing.Rectangle cellBounds)
        {
            // Uses drop-down placement.
            this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// 子を持つ主幹線の選択を無効にするかどうかです。
        /// </summary>
        public bool DisabledNotChildEmptyMainLine;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="boardManagementInfo">盤情報</param>
        /// <param name="mode">ダイアログモード</param>
        public BoardManagementSelectTreeDialog(
            Tools.ElectricBoardManagementInfo boardManagementInfo,
            BoardManagementSelectTreeDialog.DialogMode mode)
        {
            // Stays false until setup completes, so the finally block disposes the form only when
            // a step threw.
            bool success = false;
            try
            {
                this.InitializeComponent();

                // Windows7 SP1 以降は下記のようにサイズ指定して
                // SetupDefaultFont をコールしないといけない模様
                Application.DpiHelper.SetupDefaultFont(this);

                // Replaces the None style set in InitializeComponent, so this dialog gets a
                // resizable frame.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                this.boardManagementInfo = boardManagementInfo;
                this.mode = mode;
                // Move mode changes neither title nor message, so both keep the values applied
                // from resources.
                if (mode == BoardManagementSelectTreeDialog.DialogMode.SelectBoard)
                {
                    this.Text = "Select board";
                    this.label1.Text = "Please select the board to set in the cell.";
                    this.EnabledMainLineSelection = false;
                }
                else if (mode == BoardManagementSelectTreeDialog.DialogMode.SelectMainLine)
                {
                    this.Text = "Select main line";
                    this.label1.Text = "Select a main line that has no children to set in the cell.";
                    this.EnabledBoardSelection = false;
                }
                // OK starts disabled and only TreeView_AfterSelect enables it, so the dialog
                // cannot be confirmed before anything is picked.
                this.okButton.Enabled = false;
                this.treeView.BoardManagementInfo = boardManagementInfo;
                // Starts with every node open; the minus button collapses them and the plus button
                // opens them again.
                this.treeView.ExpandAll();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    // Disposes the partly built form when construction failed; the exception still
                    // propagates.
                    this.Dispose();
                }
            }

        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    // Runs in finally so the base form is disposed even if disposing the container
                    // throws.
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementSelectTreeDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.plusButton = new Forms.Controls.FlatButton();
            this.minusButton = new Forms.Controls.FlatButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.treeView = new Forms.Controls.ElectricBoardManagementTreeView();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.center;
            this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.TextVerticalAlignment = Forms.Controls.FlatButton.TextAlignment.center;
            this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.BoardManagementInfo = null;
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.EnabledRowsMoveInsertByDragDrop = true;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.SelectedBoardID = ((uint)(0u));
            this.treeView.SelectedBoardItem = null;
            this.treeView.SelectedCircuitID = ((uint)(0u));
            this.treeView.SelectedCircuitItem = null;
            this.treeView.SelectedMainLineID = ((uint)(0u));
            this.treeView.SelectedMainLineItem = null;
            this.treeView.ShowRootLines = false;
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            // 
            // BoardManagementSelectTreeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardManagementSelectTreeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BoardManagementSelectTreeDialog_FormClosing);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 追加ボタンのイベントハンドラです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void AddButton_ButtonClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }


        /// <summary>
        /// スイッチボード選択中のイベントハンドラです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void TreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // 子を持つ主幹線は選択させない。
            if (this.DisabledNotChildEmptyMainLine
                && typeof(ElectricBoardManagementInfoMainLineItem).IsInstanceOfType(e.Node.Tag))
            {
                // Example: with DisabledNotChildEmptyMainLine set, clicking a main line that has
                // one child is refused, while one with no children can be selected.
                if (((ElectricBoardManagementInfoMainLineItem)e.Node.Tag).IsChildEmpty() == false)
                {
                    e.Cancel = true;
                }
            }

            // The checks here and below only ever set Cancel to true, so a node refused by an
            // earlier check stays refused.
            if (this.mode == BoardManagementSelectTreeDialog.DialogMode.SelectBoard)
            {
                if (typeof(ElectricBoardManagementInfoBoardItem).IsInstanceOfType(e.Node.Tag) == true)
                {
                    ElectricBoardManagementInfoBoardItem board = (ElectricBoardManagementInfoBoardItem)e.Node.Tag;
                    uint startSelectedID;

                    // 対象自身および対象を配下に持つ盤は選択できない。
                    startSelectedID = this.StartSelectedID;
                    // Example: with StartSelectedID 5, board 5 itself is refused, and so is any
                    // board that ContainsChildBoard reports as holding board 5. A board therefore
                    // cannot be placed under itself or under a board inside it.
                    if ((board.ID == startSelectedID)
                        || (board.ContainsChildBoard(startSelectedID, true) == true))
                    {
                        e.Cancel = true;
                    }
                }
            }

            // In Move mode, StartSelectedID is read as a main-line ID when a board node is
            // clicked, and as a board ID when a main-line node is clicked.
            if (this.mode == DialogMode.Move)
            {
                if (typeof(ElectricBoardManagementInfoBoardItem).IsInstanceOfType(e.Node.Tag) == true)
                {
                    ElectricBoardManagementInfoBoardItem board = (ElectricBoardManagementInfoBoardItem)e.Node.Tag;

                    // If StartSelectedID is not a main line, mainLine is null and only the
                    // switchboard-type check applies.
                    ElectricBoardManagementInfoMainLineItem? mainLine = this.boardManagementInfo.get_MainLineItem(this.StartSelectedID);

                    // スイッチボード以外、および対象主幹線の配下の盤は選択できない。
                    if ((board.IsSwitchBoardType == false)
                        || ((mainLine != null) && (mainLine.ContainsChildBoard(board.ID, true) == true)))
                    {
                        e.Cancel = true;
                    }
                }
                else if (typeof(ElectricBoardManagementInfoMainLineItem).IsInstanceOfType(e.Node.Tag) == true)
                {
                    ElectricBoardManagementInfoMainLineItem mainLine = (ElectricBoardManagementInfoMainLineItem)e.Node.Tag;
                    // If StartSelectedID is not a board, board is null and every main line can be
                    // selected here.
                    ElectricBoardManagementInfoBoardItem? board = this.boardManagementInfo.get_BoardItem(this.StartSelectedID);

                    // 対象盤の配下の主幹線は選択できない。
                    if ((board != null) && (board.ContainsChildMainLine(mainLine.ID, true) == true))
                    {
                        e.Cancel = true;
                    }
                }
            }

        }

        /// <summary>
        /// スイッチボード選択後のイベントハンドラです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // 選択されたらOKボタンを有効にします。
            this.okButton.Enabled = true;
        }

        /// <summary>
        /// ツリー選択ダイアログ終了処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void BoardManagementSelectTreeDialog_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Only an OK result is checked; this repeats the main-line rule from
            // TreeView_BeforeSelect for the item still selected at closing.
            if (this.DialogResult == DialogResult.OK)
            {
                // OKの場合

                if (this.DisabledNotChildEmptyMainLine)
                {
                    // 子を持つ主幹線が選択されている場合は閉じない。

                    if (this.treeView.SelectedMainLineItem != null)
                    {
                        if (this.treeView.SelectedMainLineItem.IsChildEmpty() == false)
                        {
                            // The close is cancelled with no message, so the dialog just stays
                            // open.
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ツリー項目プラスボタン押下イベントハンドラー
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void PlusButton_ButtonClick(object sender, EventArgs e)
        {
            // 展開
            this.treeView.ExpandAll();
        }

        /// <summary>
        /// ツリー項目除外ボタン押下イベントハンドラー
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void MinusButton_ButtonClick(object sender, EventArgs e)
        {
            // 縮小表示
            this.treeView.CollapseAll();

            //　選択を一旦すべて除外する
            this.treeView.SelectedNode = null;
            // With the selection cleared, OK stays disabled until TreeView_AfterSelect fires for a
            // new pick.
            this.okButton.Enabled = false;
        }
        #endregion
    }
}
