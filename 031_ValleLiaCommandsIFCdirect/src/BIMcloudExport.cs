/*
 * Exports the current document as an IFC file and uploads it to a BIMcloud folder. OnInitialize
 * refuses to run without the add-in and keeps the command ID, and OnStart then does the work in
 * order: log in, let the user pick a folder and file name, export into a temporary folder, and
 * upload from there through a standby dialog. Both dialogs get the same IFCexport execution type.
 * The temporary folder is deleted and CommandEnd is called on every path after a successful login.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// BIMcloudへのエクスポート
    /// </summary>
    public class BIMcloudExport : Export
    {
        /// <summary>
        /// BIMcloud固有の実行タイプを決める
        /// </summary>
        const BIMcloudFolderDialog.ExecutionType executionType = BIMcloudFolderDialog.ExecutionType.IFCexport;

        /// <summary>
        /// First command argument, stored by OnInitialize so that a failed login can pass it on in
        /// the login command string.
        /// </summary>
        private string cmdID;

        #region コマンド実行基本メソッド

        /// <summary>
        /// BIMcloudへのエクスポートクラスのインスタンスを初期化する
        /// </summary>
        public BIMcloudExport() : base()
        {
        }

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="cmd">クリックされたpulldownMenuと、menuItemまでのアイテム名（Index）の配列</param> 
        /// <param name="args">コマンド引数の配列</param>
        /// <param name="selectEntity">選択法ラベル</param>
        /// <returns>操作を続ける場合は true を、 続けない場合は false を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // With the add-in flag off, the command stops before any state is set; returning false
            // means the command does not continue. args[0] is read only when the add-in is
            // present, so args needs at least one element then.
            if (Application.Info.BIMcloudAddin == false)
            {
                Application.Message.Error("アドインの追加を行ってください。");
                GC.KeepAlive(this);
                return false;
            }
            cmdID = args[0];

            return base.OnInitialize(cmd, args, selectEntity);
        }

        /// <summary>
        /// コマンドの実行本体
        /// </summary>
        public override void OnStart()
        {
            BIMcloudFolderDialog folderDialog = new BIMcloudFolderDialog();

            // ログイン
            BimCloudClient BimCloudClient = null;
            // A failed login starts the login command with this command's ID appended after '|'
            // and then ends this command. No temporary folder exists yet, so nothing is left to
            // delete.
            if (folderDialog.BimCloudClientLogin(ref BimCloudClient) == false)
            {
                Application.MainForm.OnCommand("Main.BIMcloudLogin|" + cmdID);
                CommandEnd();
                return;
            }

            // 一時フォルダ作成
            string temporaryDirectory = Application.Temporary.CreateFolder();

            // These properties are assigned after the saved dialog state is restored. The file
            // name defaults to the document name plus .ifc, and the folder defaults to the last
            // used one, or "/" on first use.
            folderDialog.RestoreDialogState();
            folderDialog.BIMcloudExecutionType = executionType;
            folderDialog.BimCloudClient = BimCloudClient;
            folderDialog.FileName = Document.Name + ".ifc";
            folderDialog.TempDir = temporaryDirectory;
            folderDialog.FolderName = Application.Parameters.GetString("BIMcloud.LastUsedFolder", "/");

            DialogResult result = Application.ModalDialog.Show(folderDialog);
            if (result != DialogResult.OK)
            {
                Application.Temporary.DeleteFolder(temporaryDirectory);
                CommandEnd();
                return;
            }
            // The folder is stored only on OK, so a cancelled dialog keeps the previous folder for
            // next time.
            Application.Parameters.set_String("BIMcloud.LastUsedFolder", folderDialog.FolderName);
            folderDialog.SaveDialogState();
            // The export is written into the temporary folder under the name the dialog ends with.
            // For example, a document "Plan" with the name unchanged gives the temporary folder
            // plus Plan.ifc, and the standby dialog uploads from this same path.
            string path = System.IO.Path.Combine(temporaryDirectory, folderDialog.FileName);

            //--- 基本コマンドの実行 ---
            AllowEmptyFile = false;
            ShowEmptyFileMessage = true;
            ExportSettingsFileName = path;
            // StartProcess(false) runs the inherited export with the settings above, and the
            // upload dialog opens only when it returns true.
            if (StartProcess(false))
            {
                BIMcloudStandbyDialog standbyDialog = new BIMcloudStandbyDialog();
                standbyDialog.BIMcloudExecutionType = executionType;
                standbyDialog.BimCloudClient = folderDialog.BimCloudClient;
                standbyDialog.SelectBimCloudDirectoryEntry = folderDialog.BimCloudDirectoryEntry;
                standbyDialog.UploadFilePath = path;
                if (Application.ModalDialog.Show(standbyDialog) == DialogResult.OK)
                {
                    Application.MessageBox.ShowInformation("ファイルのアップロードが完了しました。");
                }
            }

            // The temporary folder is removed whether the export and upload succeeded or not.
            Application.Temporary.DeleteFolder(temporaryDirectory);

            CommandEnd();
        }
        #endregion
    }
}
