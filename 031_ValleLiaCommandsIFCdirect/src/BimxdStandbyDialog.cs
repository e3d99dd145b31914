/*
 * Shows a small wait window while a BIMXD upload or download runs, then reports how it ended.
 * Before showing it modally, the caller sets the execution type and the client, plus either the
 * upload paths and IDs or the download building code, flow ID, folder and file name. OnShown
 * starts the matching async client call with a fresh cancellation token and schedules
 * TaskCompleted on the UI thread. TaskCompleted restores the cursor, closes the window and turns
 * the task's outcome into a DialogResult and a message. Closing the window in any way cancels the
 * token, which is how the Cancel button passes cancellation to the running call.
 */
namespace ValleLia.Commands.IFCdirect
{
    using System;
    using System.ComponentModel;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Forms;
    using ValleLia.Tools;
    using ValleLia.Web.BIMXD;

    /// <summary>
    /// Windows/xBIMXDとの待機ダイアログクラス。
    /// </summary>
    public class BimXdStandbyDialog
        : System.Windows.Forms.Form,
        IHelpTopic
    {
        private System.Windows.Forms.Label messegeLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Chooses the label text, the help topic and which async call OnShown starts.
        /// </summary>
        private BimXdDrawingInfoDialog.ExecutionType executionType;
        private ValleLia.Web.BIMXD.BimXdClient bimXdClient;
        /// <summary>
        /// Created in OnShown and cancelled by the Closed handler.
        /// </summary>
        private System.Threading.CancellationTokenSource cancelTokenSource;
        /// <summary>
        /// Holds the cursor that was in use before OnShown switched to the wait cursor.
        /// TaskCompleted puts it back.
        /// </summary>
        private Cursor cursorBack;

        // アップロード用
        private string[] uploadFilePaths;
        /// <summary>
        /// Passed to UploadFilesAsync together with uploadFilePaths. The export command fills both
        /// from parallel lists, so index i of each refers to the same file.
        /// </summary>
        private string[] uploadFileIDs;

        // ダウンロード用
        private string buildingCode;        // 建物コード
        /// <summary>
        /// The download fields are write-only from outside and are passed unchanged to
        /// DownloadFileAsync.
        /// </summary>
        private int buildingFlowId;         // 建築工程ID
        private string saveDir;             // エクスポートファイル保存ディレクトリパス
        private string saveFileName;        // 保存ファイル名

        /// <summary>
        /// <see cref="BimXdStandbyDialog" />のコンストラクタ
        /// </summary>
        public BimXdStandbyDialog()
            : base()
        {
            // If any setup step throws, the finally block disposes the half-built form before the
            // exception leaves the constructor.
            bool isSuccess = false;
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                // ダイアログのサイズを変更できないようにする。
                System.Drawing.Size size = this.Size;
                // The designer size becomes the minimum size, and the fixed dialog border prevents
                // resizing. This replaces the None border style set in InitializeComponent.
                this.MinimumSize = size;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

                isSuccess = true;
            }
            finally
            {
                if (!isSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        #region プロパティ

        /// <summary>
        /// 実行タイプ
        /// </summary>
        public BimXdDrawingInfoDialog.ExecutionType BimXdExecutionType
        {
            get { return this.executionType; }
            set { this.executionType = value; }
        }

        /// <summary>
        /// <see cref="BimXdClient" />のインスタンス
        /// </summary>
        public ValleLia.Web.BIMXD.BimXdClient BimXdClient
        {
            get { return this.bimXdClient; }
            set { this.bimXdClient = value; }
        }

        /// <summary>
        /// UploadするファイルパスのMatirx
        /// </summary>
        public string[] UploadFilePaths
        {
            get { return this.uploadFilePaths; }
            set { this.uploadFilePaths = value; }
        }

        /// <summary>
        /// UploadするファルIDのMatrix
        /// </summary>
        public string[] UploadFileIDs
        {
            get { return this.uploadFileIDs; }
            set { this.uploadFileIDs = value; }
        }

        /// <summary>
        /// 建物コードの設定
        /// </summary>
        public string BuildingCode
        {
            set { this.buildingCode = value; }
        }

        /// <summary>
        /// 建物工程IDの設定
        /// </summary>
        public int BuildingFlowId
        {
            set { this.buildingFlowId = value; }
        }

        /// <summary>
        /// 保存先のフォルダ取得・設定
        /// </summary>
        public string SaveDir
        {
            get { return this.saveDir; }
            set { this.saveDir = value; }
        }

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public string SaveFileName
        {
            set { this.saveFileName = value; }
        }

        #endregion

        #region インターフェースメソッド

        /// <summary>
        /// ヘルプ機能のトピックを取得する
        /// </summary>
        /// <returns>ヘルプ機能のトピック。</returns>
        public virtual string GetHelpTopic()
        {
            // Download maps to the import command topic and upload to the export command topic.
            // Any other execution type yields null.
            if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.DownloadCSV)
            {
                return "Cmd.IFCdirect.BimXdImport";
            }
            else if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.UploadIFC)
            {
                return "Cmd.IFCdirect.BimXdExport";
            }

            return null;
        }
        #endregion

        #region オーバーライドメソッド

        /// <summary>
        /// System.Windows.Forms.Form.Shownイベントを発生させる
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.UploadIFC)
            {
                this.messegeLabel.Text = "アップロード中です。しばらくお待ちください。";
            }
            else if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.DownloadCSV)
            {
                this.messegeLabel.Text = "ダウンロード中です。しばらくお待ちください。";
            }

            // キャンセルトークンの作成
            this.cancelTokenSource = new CancellationTokenSource();
            // OnShown runs on the UI thread, so this scheduler makes the continuation run there
            // too, where the cursor, Close and DialogResult can be touched.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();  // メインスレッドの TaskScheduler を取得する
            this.cursorBack = this.Cursor;
            this.Cursor = ValleLia.Application.Cursors["WaitCursor"];

            // Both branches pass the same token. ContinueWith runs TaskCompleted once the task
            // finishes, whether it succeeded, faulted or was cancelled.
            if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.UploadIFC)
            {
                var token = this.cancelTokenSource.Token;
                this.bimXdClient.UploadFilesAsync(this.uploadFilePaths, this.uploadFileIDs, token).ContinueWith(this.TaskCompleted, scheduler);
            }
            else if (this.BimXdExecutionType == BimXdDrawingInfoDialog.ExecutionType.DownloadCSV)
            {
                var token = this.cancelTokenSource.Token;
                this.bimXdClient.DownloadFileAsync(this.buildingCode, this.buildingFlowId, this.saveDir, this.saveFileName, token).ContinueWith(this.TaskCompleted, scheduler);
            }
        }

        /// <summary>
        /// System.Windows.Forms.Form.Disposeをオーバーライドする処理。
        /// </summary>
        /// <param name="disposing">
        /// アンマネージ リソースと、マネージ リソースの両方を破棄に時に trueを判別する値。
        /// falseは、アンマネージ リソースのみを破棄。
        /// </param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, the components are released first and the base form is disposed
            // in finally, even if that throws. Otherwise only the base runs.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region privateメソッド

        /// <summary>
        /// BimXdImportの処理終了メソッド
        /// </summary>
        /// <param name="task">非同期処理Task</param>
        private void TaskCompleted(Task<string> task)
        {
            // The cursor is restored and the window closed before the outcome is recorded; the
            // messages here speak of download. A cancelled task gives No and an interruption
            // notice. A faulted task gives No and, when it holds exactly one inner exception, a
            // message chosen by type: BimXdException shows its Description, HttpRequestException a
            // network notice, anything else its Message. With several inner exceptions no message
            // is shown. A completed task gives OK.
            this.Cursor = this.cursorBack;
            Close();
            if (task.IsCanceled)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                ValleLia.Application.MessageBox.ShowInformation("ファイルのダウンロードが中断されました。");
            }
            else if (task.IsFaulted)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    BimXdException bimXdException = task.Exception.InnerExceptions[0] as BimXdException;
                    Exception exception = task.Exception.InnerExceptions[0];
                    if (bimXdException != null)
                    {
                        ValleLia.Application.MessageBox.ShowError("ファイルのダウンロードに失敗しました。" + "\n［BimXdException］\n　Message：" + bimXdException.Description);
                    }
                    else if (task.Exception.InnerExceptions[0] is HttpRequestException)
                    {
                        string messege = "ネットワークに接続できません。ネットワークの接続状態を確認してください。";
                        ValleLia.Application.MessageBox.ShowError("ファイルのダウンロードに失敗しました。" + "\n" + messege);
                    }
                    else if (exception != null)
                    {
                        ValleLia.Application.MessageBox.ShowError("ファイルのダウンロードに失敗しました。" + "\n［Exception］\n　Message：" + exception.Message);
                    }
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        /// <summary>
        /// BimXdExportの処理終了メソッド
        /// </summary>
        /// <param name="task">非同期処理Task</param>
        private void TaskCompleted(Task task)
        {
            // Same handling for the upload task, except for a BimXdException with Code 400. That
            // case gets a fixed message telling the user BIMXD is still converting and to wait, in
            // place of its Description.
            this.Cursor = this.cursorBack;
            Close();
            if (task.IsCanceled)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                ValleLia.Application.MessageBox.ShowInformation("ファイルのアップロードが中断されました。");
            }
            else if (task.IsFaulted)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    BimXdException bimXdException = task.Exception.InnerExceptions[0] as BimXdException;
                    Exception exception = task.Exception.InnerExceptions[0];
                    if (bimXdException != null)
                    {
                        if (bimXdException.Code == 400)
                        {
                            string messege = "BIMXDで変換中のため、しばらくお待ちください。";
                            ValleLia.Application.MessageBox.ShowError("ファイルのアップロードに失敗しました。" + "\n" + messege);
                        }
                        else
                        {
                            ValleLia.Application.MessageBox.ShowError("ファイルのアップロードに失敗しました。" + "\n［BimXdException］\n　Message：" + bimXdException.Description);
                        }
                    }
                    else if (task.Exception.InnerExceptions[0] is HttpRequestException)
                    {
                        string messege = "ネットワークに接続できません。ネットワークの接続状態を確認してください。";
                        ValleLia.Application.MessageBox.ShowError("ファイルのアップロードに失敗しました。" + "\n" + messege);
                    }
                    else if (exception != null)
                    {
                        ValleLia.Application.MessageBox.ShowError("ファイルのアップロードに失敗しました。" + "\n［Exception］\n　Message：" + exception.Message);
                    }
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        #region IfcDirect.WindowsControl
        //-------------------------------------

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is Cancel. Closing raises Closed, whose handler cancels
            // the token handed to the running call.
            Close();
        }

        /// <summary>
        /// BimXdStandbyDialogが閉じられた時
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BimXdStandbyDialog_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including the Close in TaskCompleted after the task has already
            // finished.
            this.cancelTokenSource.Cancel();
        }
        #endregion

        #region Form作成したコード
        //-------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BimXdStandbyDialog));
            this.messegeLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messegeLabel
            // 
            resources.ApplyResources(this.messegeLabel, "messegeLabel");
            this.messegeLabel.Name = "messegeLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // BimXdStandbyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.messegeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BimXdStandbyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Closed += new System.EventHandler(BimXdStandbyDialog_Closed);
            this.ResumeLayout(false);
        }
        private void DisposeComponents()
        {
            // Disposes the container only when one exists.
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        #endregion
        #endregion
    }
}
