/*
 * Shows a name-entry form for a main line and checks the entered name when the form is closed with
 * OK. The caller passes the management info, the previous name and the title to the constructor,
 * may set BoardNameByParentAddMode, and reads the result from MainLineName. On OK, FormClosing
 * rejects an empty name. It also checks a name that already exists in the management info and
 * differs from the previous name. That name is refused outright, or, when BoardNameByParentAddMode
 * is set, only when the existing main line with that name already has a child board with that
 * board name. Any refusal cancels the close, so the form stays open.
 */
using System;
using System.Windows.Forms;

#nullable enable
namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// バスバー名前入力ダイアログクラスです。
    /// </summary>
    public class BoardManagementMainLineEditDialog : Form
    {
        #region 型定義

        #endregion

        #region 定数

        #endregion

        #region 変数

        /// <summary>
        /// 名前入力ボックスです。
        /// </summary>
        private Forms.Controls.ValueBox mainLineComboBox;

        /// <summary>
        /// ラベルです。
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// キャンセルボタンです。
        /// </summary>
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// OKボタンです。
        /// </summary>
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// 対象管理情報を格納します。
        /// </summary>
        private Tools.ElectricBoardManagementInfo? boardManagementInfo;

        /// <summary>
        /// 変更前の名前を格納します。
        /// </summary>
        private string? beforeName;

        /// <summary>
        /// コンポーネントコンテナを取得します。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 親への追加時の盤名を格納します。
        /// </summary>
        public string? BoardNameByParentAddMode;

        #endregion

        #region プロパティ

        /// <summary>
        /// バスバー名を取得／設定します。
        /// </summary>
        public string? MainLineName
        {
            get
            {
                // Reads straight from the input control, so FormClosing always checks the text as
                // it is at the moment of closing.
                return this.mainLineComboBox.Value;
            }
            set
            {
                // Setting this before the dialog is shown fills the input box in advance.
                this.mainLineComboBox.Value = value;
            }
        }
        #endregion

        #region イベント

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="boardManagementInfo">管理情報</param>
        /// <param name="beforeName">変更前の名前</param>
        /// <param name="title">ダイアログタイトル</param>
        public BoardManagementMainLineEditDialog(
            Tools.ElectricBoardManagementInfo boardManagementInfo,
            string? beforeName,
            string? title)
        {
            // Stays false until every setup step has run, so the finally block can tell whether
            // construction threw.
            bool success = false;
            try
            {
                this.InitializeComponent();

                // Windows7 SP1 以降は下記のようにサイズ指定して
                // SetupDefaultFont をコールしないといけない模様
                Application.DpiHelper.SetupDefaultFont(this);

                // Replaces the None style set in InitializeComponent, so the dialog shows a fixed,
                // non-resizable frame.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;

                this.boardManagementInfo = boardManagementInfo;
                // Kept so that confirming an unchanged name is not reported as a duplicate in
                // FormClosing.
                this.beforeName = beforeName;
                this.Text = title;

                success = true;
            }
            finally
            {
                if (!success)
                {
                    // Disposes the partly built form when any step above threw; the exception
                    // still reaches the caller after the finally block.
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
                    // Runs in finally so the form's own resources are released even if disposing
                    // the container throws.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementMainLineEditDialog));
            this.mainLineComboBox = new Forms.Controls.ValueBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainLineComboBox
            // 
            resources.ApplyResources(this.mainLineComboBox, "mainLineComboBox");
            this.mainLineComboBox.Name = "mainLineComboBox";
            this.mainLineComboBox.OwnerDropDown = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // BoardManagementMainLineEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mainLineComboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardManagementMainLineEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BoardManagementMainLineEditDialog_FormClosing);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// ダイアログ終了処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void BoardManagementMainLineEditDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK result is checked; a Cancel result, including Escape through
            // CancelButton, closes without any check.
            if (this.DialogResult == DialogResult.OK)
            {
                // OKの場合
                if (string.IsNullOrEmpty(this.MainLineName))
                {
                    // 名前未入力
                    Application.MessageBox.ShowError("Please input name.", "Board management");
                    // Cancelling the close keeps the dialog open so the user can correct the name.
                    e.Cancel = true;
                }
                else if (this.boardManagementInfo.ContainsMainLineItem(this.MainLineName))
                {
                    // 名前重複

                    if (!this.MainLineName.Equals(this.beforeName))
                    {
                        // Example: entering "A" when main line "A" exists and beforeName is "B".
                        // With no parent-add board name, the close is refused. With
                        // BoardNameByParentAddMode set to "P", it is refused only if a board named
                        // "P" is already connected under main line "A".
                        if (!string.IsNullOrEmpty(this.BoardNameByParentAddMode))
                        {
                            // 接続プロパティのパネル作成モード
                            // 親情報に子主幹線の追加をしようとしている場合
                            Tools.ElectricBoardManagementInfoMainLineItem? mainLine = null;
                            // When no item is returned, nothing more is checked and the close goes
                            // ahead.
                            if (this.boardManagementInfo.TryGetMainLineItem(this.MainLineName, ref mainLine))
                            {
                                // 同じ名前の既存主幹線が見つかった場合は、
                                // その主幹線に接続されている盤の中に
                                // 追加先の盤と同じ名前のものがないかを確認する。

                                // 対象主幹線に接続されているスイッチ
                                foreach (uint boardID in mainLine.GetChildBoardIDs())
                                {
                                    Tools.ElectricBoardManagementInfoBoardItem? board = null;
                                    // Board IDs with no matching board are skipped rather than
                                    // counted as conflicts.
                                    if (!this.boardManagementInfo.TryGetBoardItem(boardID, ref board))
                                    {
                                        // 接続スイッチが見つからなかった
                                        continue;
                                    }

                                    // The names are compared with string ==, which is ordinal and
                                    // case-sensitive.
                                    if (board.Name == this.BoardNameByParentAddMode)
                                    {
                                        // 接続されている盤の名前が一致した
                                        Application.MessageBox.ShowError("There is a main line with the same name.", "Board management");
                                        e.Cancel = true;
                                        // One matching board is enough; breaking here shows the
                                        // error only once.
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside the parent-add mode, any duplicate other than the previous
                            // name is refused.
                            Application.MessageBox.ShowError("There is a main line with the same name.", "Board management");
                            e.Cancel = true;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
