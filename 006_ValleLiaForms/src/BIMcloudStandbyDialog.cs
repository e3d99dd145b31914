/*
 * A modal wait form that runs one BIMcloud upload or download and reports the outcome through
 * DialogResult. Before showing it, the caller sets the execution type and the client, plus either
 * a target directory and local file path (Export) or a remote file entry and temporary directory
 * (OpenIFC or Import). OnShown picks the message, starts the matching async client call and
 * attaches a continuation on the UI thread. Closing the form, whether from the cancel button or
 * otherwise, cancels the shared token source. The continuation closes the form and maps
 * cancellation or failure to No, with a message box, and success to OK. A successful download also
 * exposes its returned path through TargetOpenFile.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    /// <summary>
    /// BIMcloudの待機ダイアログのクラスです。
    /// </summary>
    public class BIMcloudStandbyDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic
    {
        private System.Windows.Forms.Label messegeLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Chooses the label text, which operation OnShown starts, and the help topic.
        /// </summary>
        private BIMcloudFolderDialog.ExecutionType executionType;
        private ValleLia.Tools.BimCloudClient bimCloudClient;

        /// <summary>
        /// Created in OnShown and cancelled by the Closed handler, so closing the form signals the
        /// running operation.
        /// </summary>
        private System.Threading.CancellationTokenSource cancelTokenSource;
        private BimCloudDirectoryEntry selectBimCloudDirectoryEntry;
        private BimCloudFileEntry selectBimCloudFileEntry;
        /// <summary>
        /// Used only by Export; downloads read the file entry and tempDir instead.
        /// </summary>
        private string uploadFilePath;

        private string tempDir;
        /// <summary>
        /// Assigned only when a download continuation completes successfully; it stays null after
        /// an upload, a cancellation or a failure.
        /// </summary>
        private string targetOpenFile;

        /// <summary>
        /// BIMcloudの待機ダイアログのインスタンスを生成します。
        /// </summary>
        public BIMcloudStandbyDialog()
        {
            var createdCorectry = false;

            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                var size = this.Size;
                this.MinimumSize = size;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                createdCorectry = true;
            }
            finally
            {
                if (!createdCorectry)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">
        /// マネージ リソースを破棄する場合は true。
        /// </param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMcloudStandbyDialog));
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
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // BIMcloudStandbyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.messegeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BIMcloudStandbyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Closed += new System.EventHandler(this.BIMcloudStandbyDialog_Closed);
            this.ResumeLayout(false);
        }

        #region プロパティ

        /// <summary>
        /// 実行タイプを取得または設定します。
        /// </summary>
        public BIMcloudFolderDialog.ExecutionType BIMcloudExecutionType
        {
            get
            {
                return (executionType);
            }
            set
            {
                executionType = value;
            }
        }

        /// <summary>
        /// BIMcloudクライアントを取得または設定します。
        /// </summary>
        public ValleLia.Tools.BimCloudClient BimCloudClient
        {
            get
            {
                return (bimCloudClient);
            }
            set
            {
                bimCloudClient = value;
            }
        }

        /// <summary>
        /// 選択中のBIMcloudディレクトリを取得または設定します。
        /// </summary>
        public ValleLia.Tools.BimCloudDirectoryEntry SelectBimCloudDirectoryEntry
        {
            get
            {
                return (selectBimCloudDirectoryEntry);
            }
            set
            {
                selectBimCloudDirectoryEntry = value;
            }
        }

        /// <summary>
        /// アップロードファイルパスを取得または設定します。
        /// </summary>
        public string UploadFilePath
        {
            get
            {
                return (uploadFilePath);
            }
            set
            {
                uploadFilePath = value;
            }
        }

        /// <summary>
        /// 選択中のBIMcloudファイルを取得または設定します。
        /// </summary>
        public ValleLia.Tools.BimCloudFileEntry SelectBimCloudFileEntry
        {
            get
            {
                return (selectBimCloudFileEntry);
            }
            set
            {
                selectBimCloudFileEntry = value;
            }
        }

        /// <summary>
        /// 一時ディレクトリを取得または設定します。
        /// </summary>
        public string TempDir
        {
            get
            {
                return (tempDir);
            }
            set
            {
                tempDir= value;
            }
        }

        /// <summary>
        /// 開くターゲットのファイルパスを取得します。
        /// </summary>
        public string TargetOpenFile
        {
            get
            {
                return (targetOpenFile);
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// IHelpTopic.GetHelpTopic() の実装です。
        /// </summary>
        public virtual string GetHelpTopic()
        {

            // Any execution type other than these three yields no help topic.
            if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.OpenIFC)
            {
                return ("Main.BIMcloudOpenIFC");
            }
            else if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Import)
            {
                return("Cmd.IFCdirect.BIMcloudImport");
            }
            else if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Export)
            {
                return("Cmd.IFCdirect.BIMcloudExport");
            }

            return (null);
        }

        #endregion

        #region イベントハンドラ
        /// <summary>
        /// OnShown イベントを処理します。
        /// </summary>
        /// <param name="e">
        /// このイベントに関連するデータが格納された EventArgs。
        /// </param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Execution types other than the three handled here keep the label text from the
            // resources, and no operation is started for them below.
            if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Export)
            {
                messegeLabel.Text = "アップロード中です。しばらくお待ちください。";
            }
            else if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.OpenIFC || this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Import)
            {
                messegeLabel.Text = "ダウンロード中です。しばらくお待ちください。";
            }

            // A new source is created each time the form is shown, because the Closed handler
            // cancels the previous one.
            this.cancelTokenSource = new CancellationTokenSource();

            // Captured on the UI thread, so each continuation runs there and can close the form,
            // set DialogResult and show message boxes.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();

            if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Export)
            {
                var token = this.cancelTokenSource.Token;
                // Which TaskCompleted overload binds depends on the task type the client method
                // returns; only a Task<string> can reach the overload that records TargetOpenFile.
                this.bimCloudClient.UploadFileAsync(this.selectBimCloudDirectoryEntry, this.uploadFilePath, token).ContinueWith(TaskCompleted, scheduler);
            }
            else if (this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.OpenIFC || this.BIMcloudExecutionType == BIMcloudFolderDialog.ExecutionType.Import)
            {
                var token = this.cancelTokenSource.Token;
                // On success the string the download returns becomes TargetOpenFile.
                this.bimCloudClient.DownloadFileAsync(this.selectBimCloudFileEntry, this.tempDir, token).ContinueWith(TaskCompleted, scheduler);
            }

            GC.KeepAlive(this);
        }

        private void TaskCompleted(System.Threading.Tasks.Task<string> task)
        {
            // Closing also raises Closed, which cancels the token source; the task has already
            // finished here, so that does not change its outcome.
            this.Close();

            // Cancellation, for example after the user closed the form, is reported as No with an
            // information message rather than an error.
            if (task.IsCanceled)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                Application.MessageBox.ShowInformation("ファイルのダウンロードが中断されました。");
            }
            else if (task.IsFaulted)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;

                // A message is built only for a single inner exception; with several, the result
                // is No and nothing is shown.
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    string msg = null;

                    // The casts are checked in order blob, portal, HTTP, then any exception, and
                    // the first match decides the message, so a subtype of HttpRequestException
                    // would still get the network text.
                    var bimCloudBlobServerException = task.Exception.InnerExceptions[0] as BimCloudBlobServerException;
                    var bimCloudPortalServerException = task.Exception.InnerExceptions[0] as BimCloudPortalServerException;
                    var httpRequestException = task.Exception.InnerExceptions[0] as HttpRequestException;
                    var exception = task.Exception.InnerExceptions[0];

                    if (bimCloudBlobServerException != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n　ErrorType：";
                        // Shows the server's error type followed by its message, each on its own
                        // indented line.
                        msg = $"ファイルのダウンロードに失敗しました。\n［Blob］{x}{bimCloudBlobServerException.ErrorType.ToString()}{y}{bimCloudBlobServerException.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (bimCloudPortalServerException != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n　ErrorType：";
                        msg = $"ファイルのダウンロードに失敗しました。\n［Portal］{x}{bimCloudPortalServerException.ErrorType.ToString()}{y}{bimCloudPortalServerException.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (httpRequestException != null)
                    {
                        // Any HttpRequestException is reported as a network connection problem,
                        // and its own message is not shown.
                        var y = $"ネットワークに接続できません。ネットワークの接続状態を確認してください。";
                        msg = $"ファイルのダウンロードに失敗しました。\n{y}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (exception != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n［Exception］";
                        msg = $"ファイルのダウンロードに失敗しました。{x}{y}{exception.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                }
            }
            else
            {
                // Success returns OK and keeps the downloaded file's path for the caller to open.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.targetOpenFile = task.Result;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The upload counterpart: it uses the same mapping to No and OK and the same error
        /// messages, but stores no result.
        /// </summary>
        private void TaskCompleted(System.Threading.Tasks.Task task)
        {
            this.Close();

            if (task.IsCanceled)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                Application.MessageBox.ShowInformation("ファイルのアップロードが中断されました。");
            }
            else if (task.IsFaulted)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;

                if (task.Exception.InnerExceptions.Count == 1)
                {
                    string msg = null;

                    var bimCloudBlobServerException = task.Exception.InnerExceptions[0] as BimCloudBlobServerException;
                    var bimCloudPortalServerException = task.Exception.InnerExceptions[0] as BimCloudPortalServerException;
                    var httpRequestException = task.Exception.InnerExceptions[0] as HttpRequestException;
                    var exception = task.Exception.InnerExceptions[0];

                    if (bimCloudBlobServerException != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n　ErrorType：";
                        msg = $"ファイルのアップロードに失敗しました。\n［Blob］{x}{bimCloudBlobServerException.ErrorType.ToString()}{y}{bimCloudBlobServerException.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (bimCloudPortalServerException != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n　ErrorType：";
                        msg = $"ファイルのアップロードに失敗しました。\n［Portal］{x}{bimCloudPortalServerException.ErrorType.ToString()}{y}{bimCloudPortalServerException.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (httpRequestException != null)
                    {
                        var y = $"ネットワークに接続できません。ネットワークの接続状態を確認してください。";
                        msg = $"ファイルのアップロードに失敗しました。\n{y}";
                        Application.MessageBox.ShowError(msg);
                    }
                    else if (exception != null)
                    {
                        var y = $"\n　Message：";
                        var x = $"\n［Exception］";
                        msg = $"ファイルのアップロードに失敗しました。{x}{y}{exception.Message}";
                        Application.MessageBox.ShowError(msg);
                    }
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        #endregion

        #region 設定画面を操作した時のイベント
        /// <summary>
        /// キャンセルボタンクリック時の動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Closing raises Closed, which cancels the running operation; the continuation then
            // reports the cancellation and sets the final result.
            this.Close();
        }

        /// <summary>
        /// Closed時の動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BIMcloudStandbyDialog_Closed(object sender, EventArgs e)
        {
            // Signals the in-flight upload or download to stop; the continuation still runs once
            // the task ends.
            this.cancelTokenSource.Cancel();
            GC.KeepAlive(this);
        }

        #endregion
    }
}
