/*
 * Scans the part sheet files in a folder the user picks and reports the sheet IDs of part folders
 * that have no default folder key. OnStart does the whole job. It shows a folder dialog, then
 * loops over the files with a progress bar the user can abort. Each sheet and its folders are
 * looked up through PartsSheets, and a report dialog is shown at the end, after which the command
 * ends.
 */
using System.Collections.Specialized;
using System.IO;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Debug
{
    //@コマンド:
    //@名前: チェックパーツシートのデフォルトフォルダキー
    //@区分: デバッグ
    //@要求ロック:
    //@概要: パーツシートのデフォルトフォルダキーが登録されているかをチェックします。
    //@パラメータ:
    //@戻り値:
    //@備考:
    //@結果ログ:
    //@例:
    //..CheckPartsSheetsDefaultFolderKey
    //<---->
    /// <summary>
    ///     チェックパーツシートのデフォルトフォルダキー
    /// </summary>
    public class CheckPartsSheetsDefaultFolderKey : Command
    {
        #region Methods

        /// <summary>コマンド初期化処理</summary>
        /// <param name="cmd">コマンド引数配列</param>
        /// <param name="args">コマンド引数コメ</param>
        /// <param name="selectEntity">選択図形</param>
        /// <remarks>コマンドの初期化の為に呼び出されます。</remarks>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>コマンド開始処理</summary>
        /// <remarks>コマンドの開始時に呼び出されます。</remarks>
        public override void OnStart()
        {
            var dialog = new FolderBrowserDialog();
            // The dialog opens at the program sheets directory; cancelling ends the command
            // without scanning.
            dialog.SelectedPath = Application.Directories.Parts.ProgramSheets;
            dialog.Description = "検索するパーツシートがあるフォルダを選択してください。";

            //対象のフォルダを選択
            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                CommandEnd();
                return;
            }

            var noHitFolders = new StringCollection();
            var sheetsFolderPath = dialog.SelectedPath;
            var partsSheets = new PartsSheets();
            // The chosen path gets a trailing backslash before it is handed to PartsSheets.
            partsSheets.SheetFilePath = sheetsFolderPath + @"\";

            // Directory.GetFiles lists only the top level of the folder, so files in subfolders
            // are not checked.
            var filePaths = Directory.GetFiles(dialog.SelectedPath);
            Application.ProgressBar.Start(true, "パーツシートの解析中です", 0, filePaths.Length, 1, 5);

            for (var i = 0; i < filePaths.Length; i++)
            {
                var filePath = filePaths[i];
                // A true result means the user aborted with Escape; the command ends here and no
                // report is shown.
                if (Application.ProgressBar.PerformStep())
                {
                    //ESCキー
                    CommandEnd();
                    return;
                }

                //ファイル名を取得
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                // The file name without its extension is used as the sheet name; files that give
                // no sheet are skipped.
                var partsSheet = partsSheets.GetPartsSheet(fileName);
                if (partsSheet == null)
                    continue;

                foreach (var folderID in partsSheet.FolderIDs)
                {
                    var partsFolder = partsSheet.GetPartsFolder(folderID);
                    if (partsFolder == null)
                        continue;

                    var ids = partsFolder.DefaultFolderKey;
                    // A null key list and an empty one both count as missing.
                    if (ids == null || ids.Count == 0)
                    {
                        //フォルダキーがない。
                        //結果
                        if (!noHitFolders.Contains(partsFolder.SheetID))
                            noHitFolders.Add(partsFolder.SheetID);
                    }
                }
            }

            Application.ProgressBar.End();

            //結果を表示
            var reoprtDialog = new ReportDialog();
            reoprtDialog.Text = "マルチランゲージ非対応部材のチェック";
            reoprtDialog.AddTextLine("下記のパーツシートがマルチランゲージに対応していません。\r\n");
            foreach (var str in noHitFolders)
            {
                reoprtDialog.AddTextLine(str);
            }

            ModalDialog.Show(reoprtDialog);
            CommandEnd();
        }

        /// <summary>コマンド終了処理</summary>
        /// <remarks>コマンドの終了(強制終了）時に呼び出されます。</remarks>
        public override void OnEnd()
        {
            CancelUpdateEntities();
        }

        /// <summary>コマンド決定処理</summary>
        /// <remarks>入力された値の入力待ち状態に戻ります。</remarks>
        public override void OnEnter()
        {
            // Confirming only ends the command; the check runs entirely in OnStart.
            CommandEnd();
        }

        /// <summary>決定処理可否取得処理</summary>
        /// <param name="status">コマンドステータスを返す</param>
        /// <remarks>決定処理可・不可のステータスを取得する時に呼び出されます。</remarks>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>元に戻す処理</summary>
        /// <remarks>元に戻す処理実行時に呼び出されます。</remarks>
        public override void OnBack()
        {
        }

        /// <summary>元に戻す処理可否取得処理</summary>
        /// <param name="status">コマンドステータスを返す</param>
        /// <remarks>元に戻す処理可・不可のステータスを取得する時に呼び出されます。</remarks>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

    }
    #endregion


}
