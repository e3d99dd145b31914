/*
 * Shows a small wait dialog while a BimXd client either uploads CSV files or downloads a building
 * file, with the execution type choosing which. The caller sets the execution type, the client and
 * the upload or download inputs through the properties before showing the form, because OnShown
 * reads them to start the asynchronous call. The task's continuation runs on the UI thread. It
 * restores the cursor, closes the form and turns the outcome into a DialogResult, plus a message
 * box when the task was cancelled or failed. Any close of the form cancels the shared token
 * source, which is how the cancel button stops a running transfer.
 */
using static ValleLia.Application;
using ValleLia.Web.BIMXD;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Forms.BimXdDrawingInfoDialog;
using Message = ValleLia.Application.Message;

namespace ValleLia.Forms
{
    /// <summary>
    /// BimXd「実行中」ダイアログクラス
    /// </summary>
    public class BimXdStandbyDialog : Form, ValleLia.Tools.IHelpTopic
    {
        /// <summary>
        /// メッセージラベル
        /// </summary>
        private Label messegeLabel;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        /// <summary>
        /// 実行タイプ
        /// </summary>
        private ExecutionType executionType;

        /// <summary>
        /// BimXDクライアントクラスのインスタンス
        /// </summary>
        private BimXdClient bimXdClient;

        /// <summary>
        /// トークンを取り消すインスタンス
        /// </summary>
        private CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// カーソルデータ
        /// </summary>
        private Cursor cursorBack;

        /// <summary>
        /// CSVアップロードファイルパス
        /// </summary>
        private string[] uploadFilePaths;

        /// <summary>
        /// CSVアップロードファイルID
        /// </summary>
        private string[] uploadFileIDs;

        /// <summary>
        /// 物件コード
        /// </summary>
        private string buildingCode;

        /// <summary>
        /// 物件フローID
        /// </summary>
        private int buildingFlowId;

        /// <summary>
        /// 物件保存先パス
        /// </summary>
        private string saveDir;

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        private string saveFileName;

        /// <summary>
        /// Constructor
        /// </summary>
        public BimXdStandbyDialog()
        {
            // Tracks whether setup finished. If InitializeComponent or the font setup throws, the
            // finally block disposes the half-built form before the exception leaves the
            // constructor.
            bool flag = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // The size after the DPI font setup becomes the minimum size. The border style set
                // here replaces the None chosen in InitializeComponent.
                Size size = this.Size;
                this.MinimumSize = size;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The return inside try keeps base.Dispose from running twice on the disposing path.
            // The finally still calls it if disposing the components throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            // Keeps the form reachable until the container disposal has returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BimXdStandbyDialog));
            this.messegeLabel = new Label();
            this.cancelButton = new Button();
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.messegeLabel, "messegeLabel");
            this.messegeLabel.Name = "messegeLabel";
            componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += this.CancelButton_Click;
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            Control[] array = new Control[2];
            int num = 0;
            Control control = this.cancelButton;
            array[num] = control;
            int num2 = 1;
            control = this.messegeLabel;
            array[num2] = control;
            this.Controls.AddRange(array);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BimXdStandbyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Closed += this.BimXdStandbyDialog_Closed;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 実行タイプ
        /// </summary>
        public ExecutionType BimXdExecutionType
        {
            get
            {
                return this.executionType;
            }
            set
            {
                this.executionType = value;
            }
        }

        /// <summary>
        /// BImXDクライアントクラスのインスタンス
        /// </summary>
        public BimXdClient BimXdClient
        {
            get
            {
                return this.bimXdClient;
            }
            set
            {
                this.bimXdClient = value;
            }
        }

        /// <summary>
        /// CSVアップロードファイルパス
        /// </summary>
        public string[] UploadFilePaths
        {
            get
            {
                return this.uploadFilePaths;
            }
            // The paths are passed together with UploadFileIDs to UploadFilesAsync in a single
            // call. This class does not check the two array lengths against each other.
            set
            {
                this.uploadFilePaths = value;
            }
        }

        /// <summary>
        /// CSVアップロードファイルID
        /// </summary>
        public string[] UploadFileIDs
        {
            get
            {
                return this.uploadFileIDs;
            }
            set
            {
                this.uploadFileIDs = value;
            }
        }

        /// <summary>
        /// 物件コード
        /// </summary>
        public string BuildingCode
        {
            // This setter and the other write-only setters (BuildingFlowId, SaveFileName) only
            // store values that OnShown passes to DownloadFileAsync, so they must be set before
            // the form is shown.
            set
            {
                this.buildingCode = value;
            }
        }

        /// <summary>
        /// 物件フローID
        /// </summary>
        public int BuildingFlowId
        {
            set
            {
                this.buildingFlowId = value;
            }
        }

        /// <summary>
        /// 物件保存先パス
        /// </summary>
        public string SaveDir
        {
            get
            {
                return this.saveDir;
            }
            set
            {
                this.saveDir = value;
            }
        }

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public string SaveFileName
        {
            set
            {
                this.saveFileName = value;
            }
        }

        /// <summary>
        /// ヘルプトピックの取得
        /// </summary>
        /// <returns>対象ヘルプトピック</returns>
        public virtual string GetHelpTopic()
        {
            string result;
            // The help topic depends only on the execution type. Any type other than DownloadCSV
            // or ExportBimXd yields null.
            if (this.BimXdExecutionType == ExecutionType.DownloadCSV)
            {
                result = "Cmd.IFCdirect.BimXdImport";
            }
            else if (this.BimXdExecutionType == ExecutionType.ExportBimXd)
            {
                result = "Cmd.IFCdirect.BimXdExport";
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Event Shown
        /// </summary>
        /// <param name="e">Argument data of event</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Types other than these two leave the label with its designer text.
            if (this.BimXdExecutionType == ExecutionType.ExportBimXd)
            {
                this.messegeLabel.Text = Message.GetMessageCAD(16128);
            }
            else if (this.BimXdExecutionType == ExecutionType.DownloadCSV)
            {
                this.messegeLabel.Text = Message.GetMessageCAD(18005);
            }
            // A new token source is created on each showing. The Closed handler cancels it, and
            // the token goes to whichever client call starts below.
            this.cancelTokenSource = new CancellationTokenSource();
            // Captured here, on the UI thread, so that TaskCompleted can close the form and set
            // the cursor without crossing threads.
            TaskScheduler thisUiContext = TaskScheduler.FromCurrentSynchronizationContext();
            // The current cursor is saved so that TaskCompleted can restore it after the wait
            // cursor.
            this.cursorBack = this.Cursor;
            this.Cursor = ValleLia.Application.Cursors["WaitCursor"];
            // If the execution type is neither value, no task starts and the form stays open with
            // the wait cursor until the user closes it.
            if (this.BimXdExecutionType == ExecutionType.ExportBimXd)
            {
                CancellationToken cancellationToken = this.cancelTokenSource.Token;
                // ContinueWith with no options runs TaskCompleted after success, fault or
                // cancellation alike, so the handler checks all three outcomes itself.
                this.bimXdClient.UploadFilesAsync(this.uploadFilePaths, this.uploadFileIDs, cancellationToken).ContinueWith(new Action<Task>(this.TaskCompleted), thisUiContext);
            }
            else if (this.BimXdExecutionType == ExecutionType.DownloadCSV)
            {
                CancellationToken cancellationToken2 = this.cancelTokenSource.Token;
                // The delegate type Action<Task<string>> makes the compiler pick the
                // TaskCompleted(Task<string>) overload rather than the Task one.
                this.bimXdClient.DownloadFileAsync(this.buildingCode, this.buildingFlowId, this.saveDir, this.saveFileName, cancellationToken2).ContinueWith(new Action<Task<string>>(this.TaskCompleted), thisUiContext);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Task completed処理
        /// </summary>
        /// <param name="task">Task</param>
        private void TaskCompleted(Task<string> task)
        {
            // Close comes first in every outcome. It raises Closed, which cancels the token
            // source, and that has no effect on a task that has already finished.
            this.Cursor = this.cursorBack;
            this.Close();
            // Reached, for example, when the cancel button closed the form, Closed cancelled the
            // token, and the client's task observed the token and ended as canceled.
            if (task.IsCanceled)
            {
                this.DialogResult = DialogResult.No;
                ValleLia.Application.MessageBox.ShowInformation(Message.GetMessageCAD(16179));
                return;
            }
            if (task.IsFaulted)
            {
                this.DialogResult = DialogResult.No;
                // A message is shown only for exactly one inner exception. With two or more, the
                // result is still No but nothing is shown.
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    string text;
                    // The checks run in this order: a BimXdException shows its Description, an
                    // HttpRequestException shows a fixed text, and any other exception shows its
                    // own Message. Each message is appended to the same leading message.
                    BimXdException ex = task.Exception.InnerExceptions[0] as BimXdException;
                    Exception ex2 = task.Exception.InnerExceptions[0];
                    if (ex != null)
                    {
                        text = "\n［BimXdException］\n\u3000Message：" + ex.Description;
                        ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + text);
                        return;
                    }
                    if (task.Exception.InnerExceptions[0] is HttpRequestException)
                    {
                        text = Message.GetMessageCAD(18004);
                        ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + "\n" + text);
                        return;
                    }
                    if (ex2 != null)
                    {
                        text = "\n［Exception］\n\u3000Message：" + ex2.Message;
                        ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + text);
                    }
                }
                return;
            }
            // Only a task that ran to completion gets here, so OK means the download finished
            // without cancellation or fault.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Task completed処理
        /// </summary>
        /// <param name="task">Task</param>
        private void TaskCompleted(Task task)
        {
            // The upload variant follows the download one step for step. The one difference is
            // that a BimXdException whose Code equals 0x190 gets its own fixed message instead of
            // its Description.
            this.Cursor = this.cursorBack;
            this.Close();
            if (task.IsCanceled)
            {
                this.DialogResult = DialogResult.No;
                ValleLia.Application.MessageBox.ShowInformation(Message.GetMessageCAD(16179));
                return;
            }
            if (task.IsFaulted)
            {
                this.DialogResult = DialogResult.No;
                // As in the download handler, two or more inner exceptions give DialogResult No
                // with no message box.
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    BimXdException ex = task.Exception.InnerExceptions[0] as BimXdException;
                    Exception ex2 = task.Exception.InnerExceptions[0];
                    if (ex != null)
                    {
                        // Compared against the exception's Code before the generic BimXdException
                        // text, so this case never reaches the Description branch.
                        if (ex.Code == 0x190)
                        {
                            string text = Message.GetMessageCAD(18029);
                            ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + "\n" + text);
                            return;
                        }
                        string text2 = "\n［BimXdException］\n\u3000Message：" + ex.Description;
                        ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + text2);
                        return;
                    }
                    else
                    {
                        // Checked only after the BimXdException test fails, so a BimXdException
                        // always takes the branch above.
                        if (task.Exception.InnerExceptions[0] is HttpRequestException)
                        {
                            string text2 = Message.GetMessageCAD(18004);
                            ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + "\n" + text2);
                            return;
                        }
                        if (ex2 != null)
                        {
                            string text2 = "\n［Exception］\n\u3000Message：" + ex2.Message;
                            ValleLia.Application.MessageBox.ShowError(Message.GetMessageCAD(16180) + text2);
                        }
                    }
                }
                return;
            }
            // Success path for the upload. The caller can read OK from DialogResult once the
            // dialog has closed.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// キャンセルボタン クリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Only closes the form. The Closed handler does the actual cancellation, so the
            // button, the Escape key (via CancelButton) and the window close all stop the transfer
            // the same way.
            this.Close();
        }

        /// <summary>
        /// 閉じられたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BimXdStandbyDialog_Closed(object sender, EventArgs e)
        {
            // Cancels the source created in OnShown. TaskCompleted's own Close also passes through
            // here, after the task has ended.
            this.cancelTokenSource.Cancel();
            GC.KeepAlive(this);
        }
    }
}
