/*
 * Imports one IFC revision from Catenda Hub into the application. OnInitialize lets the command
 * run only when the Catenda Hub add-in flag is set. OnStart then runs a fixed chain, and each step
 * uses what the one before it stored. InitializeClient gets the client and logs in if needed.
 * SelectRevision lets the user pick a project, model and revision. DownloadRevision saves the
 * revision into a new temporary folder. Import opens that file through the base class's file-open
 * path, and CommandEnd runs in every case. A panel refresh flag is set during login and read by
 * OnEnd.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Web;
using ValleLia.Web.CatendaHub;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// Catenda Hubからインポートを行う
    /// </summary>
    public class CatendaHubImport : Import
    {
        #region メンバ フィールド

        /// <summary>
        /// Passed by ref to OAuth2Dialog.ShowDialogIfNeedLogin, so the login step can set it; OnEnd
        /// refreshes the main form's Catenda Hub panel only when it is true.
        /// </summary>
        private bool needUpdatePanel;

        /// <summary>
        /// Set by InitializeClient and cleared when login is not confirmed; the selection dialog
        /// and the download both use this client.
        /// </summary>
        private CatendaHubClient client;

        /// <summary>
        /// Project, model and revision below are copied from the selection dialog; the download
        /// needs the project and revision ids, and the file name comes from the model name.
        /// </summary>
        private CatendaHubProject project;

        private CatendaHubModel model;

        private CatendaHubRevision revision;        
        
        #endregion

        #region 初期化 & 終了化

        /// <summary>
        /// コンストラクター
        /// </summary>
        public CatendaHubImport()
        {
            // メンバ フィールド
            needUpdatePanel = false;
            client = null;
            project = null;
            model = null;
            revision = null;
        }

        /// <summary>
        /// OnInitialize()
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // CatendaHubアドインが使用可能な場合のみ実行可能とする
            if (!ValleLia.Application.Info.CatendaHubAddin)
            {
                // エラーメッセージを表示
                ValleLia.Application.Message.Error("アドインの追加を行ってください。");

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // falseを返す
                return false;
            }

            // 基本クラスを呼び出し
            return base.OnInitialize(cmd, args, selectEntity);
        }

        /// <summary>
        /// OnStart()
        /// </summary>
        public override void OnStart()
        {
            // ダイアログを初期化
            if (InitializeClient() && SelectRevision())
            {
                // リビジョンをダウンロード
                string filePath = DownloadRevision();

                // IFCファイルをインポート
                if(filePath != null)
                {
                    // インポート
                    Import(filePath);
                }
            }

            // 終了
            CommandEnd();
        }

        /// <summary>
        /// OnEnd()
        /// </summary>
        public override void OnEnd()
        {
            // パネルの状態を更新
            if (needUpdatePanel)
            {
                // The panel is refreshed only when the login step asked for it, even when the
                // import was cancelled or failed.
                ValleLia.Application.MainForm.UpdateCatendaHubPanel();
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Catenda Hubクライアントを初期化します
        /// </summary>
        private bool InitializeClient()
        {
            // Catenda Hubクライアントを取得
            try
            {
                // Catenda Hubクライアントを取得します
                CatendaHubClient client = ServiceManager.GetService<CatendaHubClient>(ValleLia.Application.Parameters);
                // The field is set before the login dialog, because the method's result is read
                // from the field; the local of the same name exists only inside this try block.
                this.client = client;

                // OAuthダイアログを設定
                if (OAuth2Dialog.ShowDialogIfNeedLogin(client, false, true, ref needUpdatePanel) != DialogResult.OK)
                {
                    // Any login result other than OK clears the field, so the method returns false
                    // and OnStart stops.
                    this.client = null;
                }
            }
            catch (AggregateException ex)
            {
                // エラーメッセージを表示します
                client = null;
                // Outside the try block, client means the field again, so the assignment above
                // clears the field; a plain cancellation ends the command quietly, without a
                // message.
                if (IsCancel(ex))
                {
                    return false;
                }
                // Other task failures are shown to the user with every inner message, and the
                // command stops.
                ShowErrorMessage(ex);
                return false;
            }
            catch (Exception)
            {
                client = null;
                // Exceptions that are not task failures propagate after the field is cleared.
                throw;
            }

            // 終了
            return (client != null);
        }

        /// <summary>
        /// リビジョンを選択する
        /// </summary>
        /// <returns></returns>
        private bool SelectRevision()
        {
            // ダイアログを設定
            CatendaHubImportDialog dialog = new CatendaHubImportDialog(client);
            // The dialog is titled with this command's name.
            dialog.Text = Name;

            // ダイアログを表示
            if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // falseを返す
                return false;
            }

            // 選択を取得
            project = dialog.SelectedProject;
            // The method succeeds only when all three selections are non-null; each Selected
            // property returns null when its combo box has no selection.
            model = dialog.SelectedModel;
            revision = dialog.SelectedRevision;

            // オブジェクトを保護する
            System.GC.KeepAlive(this);

            // 終了
            return ((project != null) && (model != null) && (revision != null));
        }

        /// <summary>
        /// リビジョンをダウンロードする
        /// </summary>
        /// <returns></returns>
        private string DownloadRevision()
        {
            // 一時フォルダを作成
            string folderPath = Temporary.CreateFolder();

            // ダウンロード先のパスを設定
            Regex regex = new Regex("[\\\\/:*?\"<>|]");
            // Characters that Windows forbids in file names (backslash, slash, colon, asterisk,
            // question mark, double quote, angle brackets, pipe) become underscores, so a model
            // named A/B:1 is saved as A_B_1.ifc.
            string fileName = regex.Replace(model.Name, "_") + ".ifc";
            // The file is the only thing in its fresh temporary folder, so Import can later delete
            // the whole folder by taking the file's directory.
            string downloadPath = Path.Combine(folderPath, fileName);

            // ダウンロードを実行
            try
            {
                // ダウンロード ダイアログを設定
                TaskWaitDialog dialog = new TaskWaitDialog();
                dialog.Text = Name;
                dialog.Message = "ダウンロード中";

                // ダウンロード
                var source = new CancellationTokenSource();
                var cancellationToken = source.Token;
                var id = revision.Id;
                var projectId = project.Id;
                // The wait dialog is passed to the download call, and the same dialog is also
                // given the task and its token source, so it can follow the download and cancel it
                // through the source.
                var task = client.DownloadRevisionAsync(projectId, id, downloadPath, 1800000, dialog, cancellationToken);
                dialog.Task = task;
                dialog.CancellationTokenSource = source;
                // Show returns once the wait dialog closes; task.Wait then either returns or
                // rethrows the download's failure or cancellation as an AggregateException, which
                // is handled below.
                ModalDialog.Show(dialog);

                // タスクの完了を待ちます
                task.Wait();

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // 終了
                return downloadPath;
            }
            catch (AggregateException ex)
            {
                // 一時フォルダを削除
                Temporary.DeleteFolder(folderPath);

                // エラーチェック
                if (IsCancel(ex))
                {
                    // オブジェクトを保護する
                    System.GC.KeepAlive(this);

                    // キャンセルされました
                    return null;
                }
                
                // エラーメッセージを表示します
                ShowErrorMessage(ex);

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // 終了
                return null;
            }
            catch (Exception)
            {
                // 一時フォルダを削除
                Temporary.DeleteFolder(folderPath);
                // For any other exception the temporary folder is also removed before rethrowing,
                // so no failed download is left on disk.
                throw;
            }
        }

        /// <summary>
        /// Sets the base class's file-open state (open mode and file name) before PrepareOpenFile
        /// and OpenFile; the IFC options dialog appears only when opening succeeds.
        /// </summary>
        private void Import(string path)
        {
            // The finally block deletes the download folder whether opening succeeded, failed or
            // threw.
            try
            {
                // モデル空間へインポートするファイルを読み込みます
                OpenFileMode = true;
                FileNameArg = path;

                // ファイル読み込みの開始準備
                PrepareOpenFile();

                // ファイルの読み込み
                if (OpenFile())
                {
                    // IFCのオプションダイアログ表示
                    ShowDialog(false);
                }
            }
            finally
            {
                // 一時フォルダを削除
                Temporary.DeleteFolder(System.IO.Path.GetDirectoryName(path));
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// キャンセルされてるかを確認する
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        private bool IsCancel(AggregateException exception)
        {
            // Only a single inner TaskCanceledException counts as a cancel; two inner exceptions,
            // even two cancellations, are treated as an error and shown to the user.
            if (exception.InnerExceptions.Count != 1)
            {
                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // falseを返す
                return false;
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);

            // 終了
            return (exception.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null);
        }

        /// <summary>
        /// エラーメッセージを表示する
        /// </summary>
        /// <param name="exception"></param>
        private void ShowErrorMessage(AggregateException exception)
        {
            // エラーメッセージを表示します
            string message = "Catenda Hubとの通信中にエラーが発生しました。";
            // Each inner exception's message is added on its own line after the fixed header, so
            // three failures give a four-line message.
            for (int i = 0; i < exception.InnerExceptions.Count; i++)
            {
                message += "\r\n" + exception.InnerExceptions[i].Message;
            }
            // The message box is titled with the command's name.
            ValleLia.Application.MessageBox.ShowError(message, Name);

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }
        #endregion
    }
}
