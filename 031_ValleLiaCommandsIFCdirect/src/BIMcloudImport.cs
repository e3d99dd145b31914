/*
 * Opens a file from BIMcloud and hands it to the inherited import path. OnInitialize must run
 * before OnStart, because it checks the add-in flag and stores args[0] in cmdID. OnStart first
 * signs in; if that fails, it forwards cmdID to the login command and stops. Otherwise the chosen
 * folder goes to a standby dialog, which gets the file into a temporary folder and returns its
 * path. The inherited PrepareOpenFile, OpenFile and ShowDialog then import that file, and the
 * folder is deleted afterwards.
 */
using System.Text;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.IFCdirect
{
    public class BIMcloudImport : Import
    {
        private const BIMcloudFolderDialog.ExecutionType executionType
            = BIMcloudFolderDialog.ExecutionType.Main;

        public BIMcloudImport()
        {
        }

        /// <summary>
        /// Set only by OnInitialize and read by OnStart, where it is appended to the login command
        /// when sign-in fails.
        /// </summary>
        private string cmdID;

        /// <summary>
        /// コマンド起動後の初期設定処理を行う
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // When the add-in flag is off, the error is shown and false is returned before cmdID
            // is stored or the base initialisation runs.
            if(Info.BIMcloudAddin == false)
            {
                Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }
            cmdID = args[0];

            return base.OnInitialize(cmd, args, selectEntity);
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public override void OnStart()
        {
            var dialog = new BIMcloudFolderDialog();
                       
            BimCloudClient bimCloudClient = null;
            // The client is filled in by reference. On failure the command string is built as
            // "Main.BIMcloudLogin|" followed by the stored ID, for example
            // "Main.BIMcloudLogin|abc", and this command then ends.
            if (dialog.BimCloudClientLogin(ref bimCloudClient) == false)
            {
                //既に0以上で受けている引数を使って、メインメニューに戻るようにするべくのコマンドを発行する
                //発行したコマンドここで行う
                string strID = cmdID;
                //Main.BIMcloudLoginのコマンドを実行する
                string wstrcmd = "Main.BIMcloudLogin" + "|" + strID;
                Application.MainForm.OnCommand(wstrcmd);

                // コマンドを終了する
                base.CommandEnd();
                return;
            }

            dialog.RestoreDialogState();
            dialog.BIMcloudExecutionType = executionType;
            dialog.BimCloudClient = bimCloudClient;
            string key = "BIMcloud.LastUsedFolder";
            string def = "/";
            // The last folder is read back, with "/" as the default when nothing has been stored
            // yet.
            dialog.FolderName = Parameters.GetString(key, def);
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                // コマンドを終了する
                base.CommandEnd();
                return;
            }

            key = "BIMcloud.LastUsedFolder";
            // Saved only after the dialog returns OK, so a cancelled dialog leaves the stored
            // folder unchanged.
            Parameters.set_String(key, dialog.FolderName);
            dialog.SaveDialogState();
            // The standby dialog receives this folder and reports TargetOpenFile; the folder must
            // outlive OpenFile, which reads that file.
            string tempDir = Temporary.CreateFolder();

            var targetFile = new BIMcloudStandbyDialog();
            targetFile.BIMcloudExecutionType = executionType;
            targetFile.BimCloudClient = dialog.BimCloudClient;
            targetFile.SelectBimCloudFileEntry = dialog.BimCloudFileEntry;
            targetFile.TempDir = tempDir;
            if (Application.ModalDialog.Show(targetFile) == DialogResult.OK)
            {
                OpenFileMode = true;
                FileNameArg = targetFile.TargetOpenFile;
                PrepareOpenFile();
                if (OpenFile())
                {
                    // ファイルパラメータ設定用ダイアログを表示
                    ShowDialog(false);
                }
            }
            // Reached whether or not the standby dialog was confirmed, so the temporary folder is
            // removed on both paths.
            Temporary.DeleteFolder(tempDir);

            base.CommandEnd();
        }
    }
}
