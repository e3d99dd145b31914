/*
 * Runs an export-and-upload command, and refuses to start unless the application's hub add-in flag
 * is set. OnStart runs four steps in a fixed order: sign the client in, pick a project, model and
 * comment in a dialog, export the drawing to a temporary file through the base Export class, and
 * upload that file as a new model revision. The command ends at the first step that fails. The
 * client, project and model fields carry results from the earlier steps to UploadRevision. Network
 * failures arrive as AggregateException: a lone TaskCanceledException is treated as a silent
 * cancel, and anything else is shown as one error box.
 */
using System;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Commands.IFCdirect
{
    public class CatendaHubExport : Export
    {
        /// <summary>
        /// Passed by ref to the sign-in dialog call, which may set it. OnEnd reads it after every
        /// outcome, success or failure, to decide whether to refresh the main form's hub panel.
        /// </summary>
        bool needUpdatePanel;

        /// <summary>
        /// These three fields are filled in order by InitializeClient and SelectModel.
        /// UploadRevision dereferences all three, so it must run only after both of those returned
        /// true.
        /// </summary>
        CatendaHubClient client;
        CatendaHubProject project;
        CatendaHubModel model;

        public CatendaHubExport()
        {
            needUpdatePanel = false;

            client = null;
            project = null;
            model = null;
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (!Application.Info.CatendaHubAddin)
            {
                Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }

            return base.OnInitialize(cmd, args, selectEntity);
        }

        public override void OnStart()
        {
            // CommandEnd is called on every path, including success, so each early return must
            // call it as well.
            if (!InitializeClient())
            {
                CommandEnd();
                return;
            }

            string comment;
            if (!SelectModel(out comment))
            {
                CommandEnd();
                return;
            }

            var filePath = Export();
            if (filePath == null)
            {
                CommandEnd();
                return;
            }

            if (!UploadRevision(filePath, comment))
            {
                CommandEnd();
                return;
            }

            Application.MessageBox.ShowInformation("ファイルのアップロードが完了しました。");
            CommandEnd();
        }

        public override void OnEnd()
        {
            if (needUpdatePanel)
                Application.MainForm.UpdateCatendaHubPanel();
        }

        bool InitializeClient()
        {
            try
            {
                client = Web.ServiceManager.GetService<CatendaHubClient>(Application.Parameters);
                // Any sign-in dialog result other than OK nulls the client, which makes the method
                // return false.
                if (Forms.OAuth2Dialog.ShowDialogIfNeedLogin(client, false, true, ref needUpdatePanel) != System.Windows.Forms.DialogResult.OK)
                    client = null;
                return (client != null);
            }
            catch (AggregateException exception)
            {
                client = null;

                if (IsCancel(exception))
                    return (false);

                ShowErrorMessage(exception);
                return (false);
            }
            catch (Exception)
            {
                // Exceptions that are not aggregates clear the client and then propagate
                // unchanged.
                client = null;
                throw;
            }
        }

        bool SelectModel(out string comment)
        {
            var dlg = new CatendaHubExportDialog(client);
            dlg.Text = Name;
            if (Application.ModalDialog.Show(dlg) != System.Windows.Forms.DialogResult.OK)
            {
                comment = null;
                return (false);
            }

            project = dlg.SelectedProject;
            model = dlg.SelectedModel;
            comment = dlg.Comment;
            return (project != null && model != null);
        }

        bool UploadRevision(string path, string comment)
        {
            try
            {
                var dlg = new Forms.TaskWaitDialog();
                dlg.Text = Name;
                dlg.Message = "アップロード中";

                var tokenSource = new System.Threading.CancellationTokenSource();

                // The wait dialog is passed to the upload call and also holds the task and token
                // source. ModalDialog.Show blocks until the dialog closes, and task.Wait then
                // rethrows a failure or cancel as an AggregateException.
                var task = client.UploadRevisionAsync(project.Id, model.Id, path, comment, 1800000, dlg, tokenSource.Token);
                dlg.Task = task;
                dlg.CancellationTokenSource = tokenSource;

                Application.ModalDialog.Show(dlg);

                task.Wait();
                return (true);
            }
            catch (AggregateException exception)
            {
                if (IsCancel(exception))
                    return (false);

                ShowErrorMessage(exception);
                return (false);
            }
            finally
            {
                // Runs after success, failure or cancel. Export placed the file in its own new
                // temporary folder, so deleting the file's directory removes that whole folder.
                Application.Temporary.DeleteFolder(System.IO.Path.GetDirectoryName(path));
            }
        }

        string Export()
        {
            var tempFolder = Application.Temporary.CreateFolder();
            var settingsFilePath = System.IO.Path.Combine(tempFolder, "RebroExport.ifczip");
            try
            {
                // These properties must be set before StartProcess: they make an empty export
                // count as a failure and have an empty-file message shown.
                this.AllowEmptyFile = false;
                this.ShowEmptyFileMessage = true;
                this.ExportSettingsFileName = settingsFilePath;

                // On false, the temporary folder is removed and null is returned, which OnStart
                // treats as the end of the command. On an exception, the folder is removed and the
                // exception rethrown.
                if (StartProcess(false))
                    return (settingsFilePath);

                Application.Temporary.DeleteFolder(tempFolder);
                return (null);
            }
            catch (Exception)
            {
                Application.Temporary.DeleteFolder(tempFolder);
                throw;
            }
        }

        bool IsCancel(AggregateException exception)
        {
            // Only exactly one inner TaskCanceledException counts as a cancel. For example, two
            // inner cancellations return false, so an error box is shown.
            if (exception.InnerExceptions.Count != 1)
                return (false);

            return (exception.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null);
        }

        void ShowErrorMessage(AggregateException exception)
        {
            string message = "Catenda Hubとの通信中にエラーが発生しました。";

            // Each inner exception's message is appended on its own line after the fixed header
            // text.
            for (int i = 0; i < exception.InnerExceptions.Count; i++)
            {
                message += "\r\n";
                message += exception.InnerExceptions[i].Message;
            }

            Application.MessageBox.ShowError(message, Name);
        }
    }
}
