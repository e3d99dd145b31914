using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ユーザー部材設定コマンド
    /// </summary>
    public partial class ConvertStemToUserParts : DWGdirect.Import
    {
        /// <summary>
        /// 登録結果情報クラス
        /// </summary>
        private class RegisterInfo
        {
            /// <summary>
            /// 部材名
            /// </summary>
            public string ItemName;
            /// <summary>
            /// 機器名
            /// </summary>
            public string MachineName;
            /// <summary>
            /// 登録の有無
            /// </summary>
            public bool? Created;
            /// <summary>
            /// 上面図データ
            /// </summary>
            public bool? HasTopShape;
            /// <summary>
            /// 正面図データ
            /// </summary>
            public bool? HasFrontShape;
            /// <summary>
            /// 背面図データ
            /// </summary>
            public bool? HasBackShape;
            /// <summary>
            /// 左側面図データ
            /// </summary>
            public bool? HasLeftShape;
            /// <summary>
            /// 右側面図データ
            /// </summary>
            public bool? HasRightShape;
            /// <summary>
            /// 下面図データ
            /// </summary>
            public bool? HasBottomShape;
            /// <summary>
            /// 3Dデータ
            /// </summary>
            public bool? Has3DShape;
            /// <summary>
            /// 接続口データの数
            /// </summary>
            public int ConnectCount;
            /// <summary>
            /// 項目数の不一致
            /// </summary>
            public bool IncorrectDataCount;
            /// <summary>
            /// 登録先フォルダ
            /// </summary>
            public string TreeFullPath;
            /// <summary>
            /// 登録部材のFullID
            /// </summary>
            public string PartsFullID;
            /// <summary>
            /// 作成失敗の原因
            /// </summary>
            public string CreateErrorMsg;
        }

        /// <summary>
        /// Lookup table taken from Application.StemTable in OnInitialize; it supplies maker names,
        /// category paths, property names and connection data for every record.
        /// </summary>
        StemTable table;
        /// <summary>
        /// Maps a connection name and its flow to a purpose name; loaded from
        /// StemConnectPurpose.xml in OnInitialize before any port is built.
        /// </summary>
        StemConnectPurpose connectTable;
        /// <summary>
        /// Sheet store that creates, adds and saves every parts sheet; its FileType, set in
        /// OnInitialize, decides which storage the sheets go to.
        /// </summary>
        PartsSheets partsSheets;
        /// <summary>
        /// Path of the index file passed as args[1] outside spot mode; besides being loaded, its
        /// directory fixes the temporary folder deleted after an Lp import.
        /// </summary>
        string idxFilePath = null;
        /// <summary>
        /// True when an index path was passed on the command line; switches record building to
        /// CreateLpUserPartsFromStemParts and turns off the log and the tree saves.
        /// </summary>
        bool toLpMachineMode = false;
        /// <summary>
        /// True when cmd[3] is "SpotPartsCreate"; parts then always go into the local tree,
        /// same-named parts are replaced, and layer filtering follows the spot-only rules in
        /// GetEntities.
        /// </summary>
        bool toSpotPartsCreate = false;
        /// <summary>
        /// When true, records that carry 50Hz or 60Hz data are filed under folders suffixed
        /// "[50Hz]" and "[60Hz]" instead of one common folder; OnInitialize sets it true and the
        /// spot dialog may override it.
        /// </summary>
        bool split50Hz60Hz;
        /// <summary>
        /// Passed to LoadStemDxf when reading entities; it becomes true only when the conversion
        /// dialog returns a layer list.
        /// </summary>
        bool dxfColorToCGColor;
        /// <summary>
        /// Stem file name passed to StemFileImportDialog in spot mode; empty when no argument was
        /// given.
        /// </summary>
        string toSpotPartsCreateStemFileName;
        /// <summary>
        /// Suffix appended to the maker folder name, "(Stem)" in spot mode and empty otherwise, so
        /// spot-created parts land in a folder apart from converted ones.
        /// </summary>
        string addTabName;
        /// <summary>
        /// Parts taken out of the local tree by RemoveLocalUserParts; their sheet files are moved
        /// only after the tree has been saved, then the list is cleared.
        /// </summary>
        List<PartsID> removedPartsIDs = new List<PartsID>();

        /// <summary>
        /// 読み込みモード
        /// </summary>
        private enum Mode
        {
            /// <summary>
            /// 共通
            /// </summary>
            ImportCommon=0,
            /// <summary>
            /// 50Hz
            /// </summary>
            Import50Hz,
            /// <summary>
            /// 60Hz
            /// </summary>
            Import60Hz,
            /// <summary>
            /// 50,60Hz
            /// </summary>
            ImportBoth
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ConvertStemToUserParts()
        {
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選択した図形</param>
        /// <returns>成功したらtrue</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Both tables must be ready before OnStart, since every record lookup and every port
            // purpose goes through them.
            this.table = Application.StemTable;
            connectTable = new StemConnectPurpose();

            // Resolved against Application.Directories.Files.
            string fileName = "StemConnectPurpose.xml";
            connectTable.Load(Application.Directories.Files + fileName);

            // The local variable and the field point at the same object, so the FileType set below
            // is the one every later sheet operation uses.
            PartsSheets partsSheets = new PartsSheets();
            this.partsSheets = partsSheets;

            // 初期化
            split50Hz60Hz = true;
            dxfColorToCGColor = false;
            toSpotPartsCreateStemFileName = "";
            addTabName = "";

            // cmd[3] selects spot-parts creation; the length check keeps shorter commands from
            // throwing.
            if (cmd.Length > 3 && cmd[3] == "SpotPartsCreate")
            {
                toSpotPartsCreate = true;
                if (args.Length > 1)
                {
                    // Optional stem file name that preselects the file in the import dialog.
                    toSpotPartsCreateStemFileName = args[1];
                }
                // Marks the maker folder of spot-created parts, for example "MakerName(Stem)".
                addTabName = "(Stem)";
            }

            // 引数がある場合はメーカー提供部材
            if (!toSpotPartsCreate)
            {
                // Outside spot mode a second argument means the call carries an index file path,
                // which turns on Lp machine mode; without one the conversion dialog is shown
                // later.
                if (args.Length > 1)
                {
                    this.idxFilePath = args[1];
                    toLpMachineMode = true;
                }
            }

            // モード別に提供場所を切り替える
            if (toLpMachineMode)
            {
                //  Lorvolin HVAC 社内用
                partsSheets.FileType = PartsSheetFileTypes.Lp;
            }
            else
            {
                // Spot mode always writes local sheets here, even when sharing is on, matching the
                // local tree chosen in CreateUserPartsFromStemParts.
                if (toSpotPartsCreate)
                {
                    // 私製部材作成
                    partsSheets.FileType = PartsSheetFileTypes.UserPartsLocal;
                }
                else
                {
                    // Plain conversion follows the parts-sharing setting: shared storage when
                    // sharing is on, local storage otherwise.
                    if (Application.SharingSettings.SharingModeParts)
                    {
                        partsSheets.FileType = PartsSheetFileTypes.UserPartsSharing;
                    }
                    else
                    {
                        partsSheets.FileType = PartsSheetFileTypes.UserPartsLocal;
                    }
                }
            }

            // GC.KeepAlive(this) only keeps this instance reachable up to this point; the same
            // call closes most methods here.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Services are started before either register path and released in OnEnd.
            this.ServicesInit();
            // Only spot mode without sharing takes the dialog path that returns a navigation
            // string; spot mode with sharing falls through to RegisterUserPartsFromStemParts,
            // which then also saves the local tree.
            if (toSpotPartsCreate && !Application.SharingSettings.SharingModeParts)
            {
                string res = RegisterUserPartsFromSpotPartsCreate();
                // The result is appended to this command name, for example
                // "Cmd.Parts.SpotPartsCreate.TabUserPartsLocal|treePath|fullID|ResetPreviousValue",
                // or the bare name when nothing was created.
                string tabName = "Cmd.Parts.SpotPartsCreate.TabUserPartsLocal";
                Application.MainForm.OnCommand(tabName+res);
            }
            else
            {
                // Conversion path used for the dialog mode, for Lp machine mode and for spot mode
                // with sharing.
                RegisterUserPartsFromStemParts();
            }
            // OnEnd below runs FinallyParts on the sharing settings and releases the services.
            CommandEnd();
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            // Runs whatever path was taken in OnStart, including early returns.
            Application.SharingSettings.FinallyParts();
            this.ServicesUninit();
        }

        /// <summary>
        /// Spot-mode import: shows the stem file dialog, builds parts for every selected index with
        /// a cancellable progress bar, saves the local tree on success or removes the written
        /// sheets on failure, and returns "|treePath|partsFullID|ResetPreviousValue" for the first
        /// result or "" when nothing was made or the dialog was not accepted.
        /// </summary>
        private string RegisterUserPartsFromSpotPartsCreate()
        {
            List<RegisterInfo> infos;
            StemIndex[] stemIndexs;
            StemFileImportDialog dialog;
            HashSet<String> layers = null;
            int i;
            bool cancel;

            // The dialog reads from the same stem table and preselects the file named on the
            // command line.
            dialog = new StemFileImportDialog(table, toSpotPartsCreateStemFileName);

            if (Application.ModalDialog.Show(dialog, "StemFileImportDialog.Size") == DialogResult.OK)
            {
                stemIndexs = dialog.GetStemIndexs();
                split50Hz60Hz = dialog.Split50Hz60Hz;
                string layer = dialog.Layers;
                // The layer text is comma separated, for example "A,B" gives the set {A, B}; spot
                // mode needs this set because 2D entities are kept only from listed layers.
                if (!String.IsNullOrEmpty(layer))
                {
                    layers = new HashSet<string>(layer.Split(','));
                }

                // Both at least one selected index and at least one layer are required; otherwise
                // the error message is shown and nothing is written.
                if (stemIndexs != null && stemIndexs.Length > 0 && layers != null && layers.Count > 0)
                {
                    cancel = false;
                    {
                        int allCount = 0;

                        // The progress total is the sum of DataCount over the selected indexes,
                        // for example 3 and 5 records give 8 steps, one per record stepped in
                        // CreateUserPartsFromStemIndex.
                        for (i = 0; i < stemIndexs.Length; i++)
                        {
                            StemIndex stemIndex = stemIndexs[i];
                            allCount += stemIndex.DataCount;
                        }
                        // The progress bar is started cancellable; cancellation is read back after
                        // the loop.
                        Application.ProgressBar.DisabledWaitCursor = true;
                        Application.ProgressBar.Start(true, "機器ライブラリ(BLCJ標準)の読み込み", 0, allCount, 1, 1);
                    }
                    infos = new List<RegisterInfo>();
                    try
                    {
                        // stemParts 入力
                        // partsItem 出力
                        foreach (StemIndex stemIndex in stemIndexs)
                        {
                            // true makes the builder step the progress bar and stop early on
                            // cancel.
                            RegisterInfo[] registerInfos = CreateUserPartsFromStemIndex(stemIndex, layers, true);
                            infos.AddRange(registerInfos);
                        }
                    }
                    catch (Exception )
                    {
                        Application.MessageBox.ShowError("読み込み中にエラーが発生しました。", "機器ライブラリ(BLCJ標準)の読み込み");
                        cancel = true;
                    }
                    // Cancellation is read before End so it is not lost when the bar closes.
                    bool progressCancel = Application.ProgressBar.IsCancel();
                    Application.ProgressBar.End();

                    // The tree is saved, and sheets of replaced parts are moved away, only when
                    // the run was neither cancelled nor failed.
                    if (!progressCancel && !cancel)
                    {
                        string fileName = "SpotPartsTreeUser.xml";
                        // The local tree now holds the new tree items and lacks the replaced ones;
                        // saving it makes both changes permanent before the old sheet files are
                        // moved.
                        Application.SpotPartsTreeUserLocal.Save(Application.Directories.Parts.Common + fileName);
                        // Replaced sheets are moved only after the save, so the saved tree never
                        // points at a moved sheet.
                        DeleteRemovedLocalUserPartsSheets();
                    }
                    else
                    {
                        // 生成したファイルを削除
                        for (i = 0; i < infos.Count; i++)
                        {
                            // Removes the sheet of every part made in this run, so a cancelled or
                            // failed import leaves no sheet files behind; removedPartsIDs is left
                            // as it is on this path.
                            DeleteLocalUserPartsSheet(new PartsID( infos[i].PartsFullID));
                        }
                        infos.Clear();
                    }
                    // Runs on both paths so the in-memory local tree is reset to match what is on
                    // disk.
                    Application.ResetSpotPartsUserLocal();
                    {
                        // The result log is written only in debug builds on this path; after a
                        // failure the list is empty, so only the header row is written.
                        if (Application.Debug)
                        {
                            WriteLog(infos.ToArray());
                        }
                    }
                    // Only the first record's folder and ID are handed back, as the target for the
                    // main form to show.
                    if (infos.Count > 0)
                    {
                        // For example a part in folder "P" with ID "X" gives
                        // "|P|X|ResetPreviousValue".
                        string res = "|" + infos[0].TreeFullPath + "|" + infos[0].PartsFullID + "|ResetPreviousValue";
                        GC.KeepAlive(this);
                        return res;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return "";
                    }
                }
                else
                {
                    // Reached when no index was selected or no layer was given.
                    Application.MessageBox.ShowError("読み込み中にエラーが発生しました。", "機器ライブラリ(BLCJ標準)の読み込み");
                    GC.KeepAlive(this);
                    return "";
                }
            }
            else
            {
                // The dialog was not accepted: nothing is imported and the main form gets the bare
                // command name.
                return "";
            }
        }

        /// <summary>
        /// Dialog or Lp conversion: gathers the indexes, takes the sharing write lock when needed,
        /// builds all parts, then either deletes the Lp temporary folder or saves the trees, moves
        /// replaced sheets and writes the result log.
        /// </summary>
        private void RegisterUserPartsFromStemParts()
        {
            List<RegisterInfo> infos;
            StemIndex[] stemIndexs;
            ConvertStemToUserPartsDialog dialog = null;
            HashSet<String> layers = null;

            // ダイアログまたはExcelデータの読み込み
            if (!toLpMachineMode)
            {
                // The dialog lists indexes from the stem table; anything but OK ends the command
                // without changes.
                dialog = new ConvertStemToUserPartsDialog(table);
                if (Application.ModalDialog.Show(dialog, "ConvertStemToUserParts.Size") != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // An empty selection is reported and ends the command before any write starts.
                stemIndexs = dialog.GetSelectedItems();
                if (stemIndexs.Length == 0)
                {
                    Application.MessageBox.ShowInformation("Stemファイル(*idx)がありません。", "Stem部材をユーザー部材に変換");
                    GC.KeepAlive(this);
                    return;
                }

                // Layers are optional here; when absent, GetEntities applies no layer filter
                // beyond its DETAIL rules.
                string layer = dialog.Layers;
                if (!String.IsNullOrEmpty(layer))
                {
                    layers = new HashSet<string>(layer.Split(','));
                    // A layer list also turns on colour conversion in LoadStemDxf for the rest of
                    // this command.
                    dxfColorToCGColor = true;
                }
            }
            else
            {
                // Lp mode always works on exactly one index, loaded from the path given on the
                // command line.
                stemIndexs = new StemIndex[1];
                StemIndex stemIndex = new StemIndex();
                stemIndex.Load(idxFilePath);
                stemIndexs[0] = stemIndex;
            }

            // Shared parts are written only between WriteStartParts and WriteEndParts; when the
            // start call returns false the command stops before writing anything.
            if (!toLpMachineMode && Application.SharingSettings.SharingModeParts)
            {
                // Every later exit on this path that is not in Lp mode calls WriteEndParts, in the
                // catch block below and after the shared tree is saved.
                if (!Application.SharingSettings.WriteStartParts())
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Results of all indexes go into one list, which feeds the log at the end.
            infos = new List<RegisterInfo>();
            try
            {
                // stemParts 入力
                // partsItem 出力
                foreach (StemIndex stemIndex in stemIndexs)
                {
                    // false means no progress bar is stepped and no cancellation is checked on
                    // this path.
                    RegisterInfo[] registerInfos = CreateUserPartsFromStemIndex(stemIndex, layers, false);
                    infos.AddRange(registerInfos);
                }
            }
            catch (Exception)
            {
                // Dialog mode reports the failure as information and Lp mode as an error; in both
                // cases no tree is saved.
                if (!toLpMachineMode)
                {
                    Application.MessageBox.ShowInformation("読み込み中にエラーが発生しました。", "Stem部材をユーザー部材に変換");
                }
                else
                {
                    Application.MessageBox.ShowError("読み込み中にエラーが発生しました。", "メーカー提供部材の配置");
                }
                // Releases the shared write started above so the failure does not leave it open.
                if (!toLpMachineMode)
                {
                    if (Application.SharingSettings.SharingModeParts)
                    {
                        Application.SharingSettings.WriteEndParts();
                    }
                }
                GC.KeepAlive(this);
                return;
            }

            // メーカー提供部材データの場合
            if (toLpMachineMode)
            {
                // Two levels up from the index file's directory, for example "X\a\b\data.idx"
                // gives "X\a\b\..\..\", which resolves to "X\".
                string fileName = @"\..\..\";
                // The imported Lp data sits in a temporary folder, which is removed once its parts
                // are built.
                Application.Temporary.DeleteFolder(Path.GetDirectoryName(this.idxFilePath) + fileName);
                GC.KeepAlive(this);
            }
            else
            {
                // IndexFileを保存する
                if (Application.SharingSettings.SharingModeParts)
                {
                    // ユーザー部材共有の場合
                    string fileName = "SpotPartsTreeUser.xml";
                    // The shared tree is saved before WriteEndParts so the save happens while the
                    // write is still held.
                    Application.SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + fileName);
                    Application.SharingSettings.WriteEndParts();
                    Application.ResetSpotPartsUserSharing();
                    // Spot mode with sharing files its parts in the local tree (see
                    // CreateUserPartsFromStemParts), so that tree must be saved and its replaced
                    // sheets moved as well.
                    if (toSpotPartsCreate)
                    {
                        // Same order as the local-only branch: save the tree, then move the
                        // replaced sheets, then reset the in-memory tree.
                        Application.SpotPartsTreeUserLocal.Save(Application.Directories.Parts.Common + fileName);
                        DeleteRemovedLocalUserPartsSheets();
                        Application.ResetSpotPartsUserLocal();
                    }
                }
                else
                {
                    // Local storage: save the tree, move the sheets of parts it no longer lists,
                    // then reset the in-memory tree.
                    string fileName = "SpotPartsTreeUser.xml";
                    Application.SpotPartsTreeUserLocal.Save(Application.Directories.Parts.Common + fileName);
                    DeleteRemovedLocalUserPartsSheets();
                    Application.ResetSpotPartsUserLocal();
                }

                //  メーカー提供部材データは、ログ出力しない
                if (!toLpMachineMode)
                {
                    // The log includes skipped records, since they are returned with Created left
                    // null.
                    WriteLog(infos.ToArray());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// StemIndexからユーザー部材を作る
        /// </summary>
        /// <param name="stemIndex">StemIndex</param>
        /// <param name="layers">作成対象のレイヤー名</param>
        /// <param name="enabledProgress">データ読み込みプログレスバーの更新</param>
        /// <returns>登録結果情報</returns>
        private RegisterInfo[] CreateUserPartsFromStemIndex(StemIndex stemIndex, HashSet<String> layers, bool enabledProgress)
        {
            // Collects one RegisterInfo per record, including skipped and failed ones.
            List<RegisterInfo> infos = new List<RegisterInfo>();
            {
                StemParts stemParts;
                int stemIndexSeq;

                // Records are fetched by position 0, 1, 2, … until GetStemParts returns null, so
                // an index with no record yields an empty array.
                stemIndexSeq = 1;
                stemParts = stemIndex.GetStemParts(0);
                RegisterInfo info = null;
                // Loop variable stemParts is always the record at position stemIndexSeq − 1.
                while (stemParts != null)
                {
                    // Lp machine mode uses its own builder and never steps the progress bar.
                    if (!toLpMachineMode)
                    {
                        info = CreateUserPartsFromStemParts(stemParts, layers);

                        // キャンセルされたらループを抜ける
                        if (enabledProgress)
                        {
                            // When PerformStep reports cancellation, the record just built is kept
                            // and the loop stops; the break skips the Add below, so it is not
                            // added twice.
                            if (Application.ProgressBar.PerformStep())
                            {
                                infos.Add(info);
                                break;
                            }
                        }
                    }
                    else
                    {
                        info = CreateLpUserPartsFromStemParts(stemParts, layers);
                    }

                    // Added even when nothing was created, so every record appears in the result.
                    infos.Add(info);

                    // The next position is read before the counter moves, so fetches run 0, 1, 2
                    // and so on.
                    stemParts = stemIndex.GetStemParts(stemIndexSeq);
                    stemIndexSeq++;
                }

            }
            RegisterInfo[] res = infos.ToArray();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// StemPartsからユーザー部材を作る
        /// </summary>
        /// <param name="stemParts">Stem構成部材</param>
        /// <param name="layers">作成対象のレイヤー名</param>
        /// <returns>登録結果情報</returns>
        private RegisterInfo CreateUserPartsFromStemParts(StemParts stemParts, HashSet<String> layers)
        {
            // Created stays null unless a registration is planned, and the log prints null as
            // "Skip".
            RegisterInfo info = new RegisterInfo();

            // Recorded in any case, so the log shows field-count mismatches for skipped records
            // too.
            info.IncorrectDataCount  = stemParts.IsIncorrectDataCount();

            string itemName = stemParts.Name1;
            string machineName;

            string[] fullPathArray = null;

            machineName = stemParts.Name2;
            info.ItemName = itemName;
            info.MachineName = machineName;
            // The tree-folder override from the record wins; when it is empty, the machine name
            // (Name2) names the leaf folder.
            string treeFolderName = stemParts.Rebro_TreeFolderName;
            if (string.IsNullOrEmpty(treeFolderName))
            {
                treeFolderName = machineName;
            }

            // 格納先フォルダを決める
            string makerName = table.GetMakerName(stemParts.MakerCode);
            fullPathArray = null;
            // fullPathArray stays null when the table returns no category path, and the maker
            // folder is then the parent of the leaf folder.
            table.GetCategoryNameSupportRebroTreePath(stemParts.CgryCode, stemParts.Rebro_TreePath, ref fullPathArray);

            SpotPartsTree parentFolder;

            // Only plain conversion with sharing files parts in the shared tree; spot mode always
            // uses the local tree.
            if (Application.SharingSettings.SharingModeParts && !toSpotPartsCreate)
            {
                parentFolder = Application.SpotPartsTreeUserSharing.FindTreeByFullName(@"機器･器具[部材]");
            }
            else
            {
                parentFolder = Application.SpotPartsTreeUserLocal.FindTreeByFullName(@"機器･器具[部材]");
            }
            parentFolder = parentFolder.AddByName(makerName+addTabName);
            if (fullPathArray != null)
            {
                foreach (string folderName in fullPathArray)
                {
                    parentFolder = parentFolder.AddByName(folderName);
                }
            }

            // Each check scans the record's non-empty fields for a title that DivideInfo splits
            // into a 50Hz or 60Hz marker; a record may have both, one or neither.
            bool has50Hz = Is50Hz(stemParts);
            bool has60Hz = Is60Hz(stemParts);

            SpotPartsTree treeCommon = null;
            SpotPartsTree tree50 = null;
            SpotPartsTree tree60 = null;

            // Folder choice: no splitting gives one common folder; splitting with neither
            // frequency also gives the common folder; otherwise one suffixed folder per frequency
            // present, for example has50Hz only gives "Name[50Hz]" and tree60 stays null.
            if (!split50Hz60Hz)
            {
                treeCommon = parentFolder.AddByName(treeFolderName);
            }
            else
            {
                if (!has50Hz && !has60Hz)
                {
                    treeCommon = parentFolder.AddByName(treeFolderName);
                }
                else
                {
                    // Both can be non-null, in which case two parts are made from this record.
                    tree50 = has50Hz ? parentFolder.AddByName(treeFolderName + "[50Hz]") : null;
                    tree60 = has60Hz ? parentFolder.AddByName(treeFolderName + "[60Hz]") : null;
                }
            }

            // 罰則的に同じ部材を消す
            if (toSpotPartsCreate)
            {
                // Spot mode replaces rather than skips: an item with the same name is taken out of
                // each target folder first, so the Exists checks below find no match there.
                if (treeCommon != null)
                {
                    RemoveLocalUserParts(treeCommon, itemName);
                }
                if (tree50 != null)
                {
                    RemoveLocalUserParts(tree50, itemName);
                }
                if (tree60 != null)
                {
                    RemoveLocalUserParts(tree60, itemName);
                }
            }

            // Despite the names, each flag is true when its folder was chosen and does not yet
            // hold an item with this name, that is, when a part is to be registered there.
            bool existsCommon = treeCommon != null && !Exists(treeCommon, itemName);
            bool exists50 = tree50 != null && !Exists(tree50, itemName);
            bool exists60 = tree60 != null && !Exists(tree60, itemName);
            
            // 登録予定がなかったら諦める
            if (!existsCommon && !exists50 && !exists60)
            {
                // Every target folder already holds a part with this name, so nothing is built and
                // Created stays null.
                return info;
            }

            // From here on Created is false until the final line, so any early return is logged as
            // a failure.
            info.Created = false;

            // データ読み込み
            PartsItem partsItem = partsSheets.CreateUserParts(GUID.NewID, true);
            // Geometry and ports are loaded once into the first item; a failure stops the record,
            // with the reason kept for the log.
            if (!LoadPartsPrimitive(stemParts, partsItem, layers, info))
            {
                info.CreateErrorMsg = "DXFファイルの読み込みができませんでした。";
                return info;
            }
            if (!LoadPartsConnect(stemParts, partsItem, info))
            {
                info.CreateErrorMsg = "接続口の作成に失敗しました。";
                return info;
            }

            if (exists50)
            {
                if (exists60)
                {
                    // 60Hzデータ
                    PartsItem partsItem60 = partsSheets.CreateUserParts(GUID.NewID, true);
                    // When both frequencies are registered, the second item gets cloned parts and
                    // ports before either item receives its properties, so each item ends up with
                    // the properties of its own mode.
                    foreach(var data in partsItem.Parts)
                    {
                        partsItem60.Parts.Add(data.Key, data.Value.Clone());
                    }
                    foreach (var data in partsItem.ChainedItems)
                    {
                        partsItem60.ChainedItems.Add(data.Clone());
                    }
                    // Import50Hz and Import60Hz change which field names GetInfoName returns; see
                    // LoadPartsData.
                    LoadPartsData(stemParts, partsItem, Mode.Import50Hz, info);
                    LoadPartsData(stemParts, partsItem60, Mode.Import60Hz, info);
                    // Each sheet is added to the store, saved to file, then given a search sheet
                    // and preview image.
                    partsSheets.Add(partsItem.ParentSheet);
                    partsSheets.Add(partsItem60.ParentSheet);
                    partsSheets.SaveFileSheet(partsItem.SheetID);
                    partsSheets.SaveFileSheet(partsItem60.SheetID);
                    CreatePartsSearchSheet(partsItem.ParentSheet);
                    CreatePartsSearchSheet(partsItem60.ParentSheet);

                    {
                        // Tree items refer to parts by PartsID; ItemType comes from the parts
                        // folder of the item.
                        SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
                        treeItem.PartsID = partsItem.PartsID;
                        treeItem.ItemType = partsItem.ParentFolder.ItemType;
                        tree50.AddTreeItem(treeItem);
                        SpotPartsTreeItem treeItem60 = new SpotPartsTreeItem();
                        treeItem60.PartsID = partsItem60.PartsID;
                        treeItem60.ItemType = partsItem60.ParentFolder.ItemType;
                        tree60.AddTreeItem(treeItem60);
                        // With both frequencies the 50Hz folder and part are the ones recorded for
                        // the log and the return string.
                        info.TreeFullPath = tree50.FullPath;
                        info.PartsFullID = treeItem.PartsID.FullID;
                    }
                }
                else
                {
                    // 50Hzデータ
                    LoadPartsData(stemParts, partsItem, Mode.Import50Hz, info);
                    partsSheets.Add(partsItem.ParentSheet);
                    partsSheets.SaveFileSheet(partsItem.SheetID);
                    CreatePartsSearchSheet(partsItem.ParentSheet);
                    {
                        SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
                        treeItem.PartsID = partsItem.PartsID;
                        treeItem.ItemType = partsItem.ParentFolder.ItemType;
                        tree50.AddTreeItem(treeItem);
                        info.TreeFullPath = tree50.FullPath;
                        info.PartsFullID = treeItem.PartsID.FullID;
                    }

                }
            }
            else if (exists60)
            {
                // 60Hzデータ
                LoadPartsData(stemParts, partsItem, Mode.Import60Hz, info);
                partsSheets.Add(partsItem.ParentSheet);
                partsSheets.SaveFileSheet(partsItem.SheetID);
                CreatePartsSearchSheet(partsItem.ParentSheet);
                {
                    SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
                    treeItem.PartsID = partsItem.PartsID;
                    treeItem.ItemType = partsItem.ParentFolder.ItemType;
                    tree60.AddTreeItem(treeItem);
                    info.TreeFullPath = tree60.FullPath;
                    info.PartsFullID = treeItem.PartsID.FullID;
                }
            }
            else if (existsCommon)
            {
                // The common folder is used either when the record has no frequency data
                // (ImportCommon) or when splitting is off although frequency data exists
                // (ImportBoth).
                if (!has50Hz && !has60Hz)
                {
                    // 50&&60共通フォルダ
                    LoadPartsData(stemParts, partsItem, Mode.ImportCommon, info);
                }
                else
                {
                    // Chosen only when split50Hz60Hz is false and the record has 50Hz or 60Hz
                    // data.
                    LoadPartsData(stemParts, partsItem, Mode.ImportBoth, info);
                }
                partsSheets.Add(partsItem.ParentSheet);
                partsSheets.SaveFileSheet(partsItem.SheetID);
                CreatePartsSearchSheet(partsItem.ParentSheet);
                {
                    SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
                    treeItem.PartsID = partsItem.PartsID;
                    treeItem.ItemType = partsItem.ParentFolder.ItemType;
                    treeCommon.AddTreeItem(treeItem);
                    info.TreeFullPath = treeCommon.FullPath;
                    info.PartsFullID = treeItem.PartsID.FullID;
                }
            }

            // Reached only after a sheet was saved and a tree item added on one of the branches
            // above.
            info.Created = true;
            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// Lpメーカー提供データの部材を作る
        /// </summary>
        /// <param name="stemParts">StemParts</param>
        /// <param name="layers">作成対象のレイヤー名</param>
        /// <returns>登録結果情報</returns>
        private RegisterInfo CreateLpUserPartsFromStemParts(StemParts stemParts, HashSet<String> layers)
        {
            // Lp builder: makes one part whose code is derived from the item name, records it in
            // the machine history, removes sheet files via LpDeleteUnnecessarySheetFile, then
            // saves the new sheet; no tree item or search sheet is made.
            RegisterInfo info = new RegisterInfo();

            string itemName = stemParts.Name1;
            string machineName;

            machineName = stemParts.Name2;
            info.ItemName = itemName;
            info.MachineName = machineName;

            // The result is not kept; the maker name is not used on this path.
            table.GetMakerName(stemParts.MakerCode);

            string aggregateGroup, middleCategory, smallCategory;

            aggregateGroup = null;
            middleCategory = null;
            smallCategory = null;
            table.GetCategoryName(stemParts.CgryCode, ref aggregateGroup, ref middleCategory, ref smallCategory);
            if (String.IsNullOrEmpty(aggregateGroup))
            {
                aggregateGroup = @"その他";
            }
            if (String.IsNullOrEmpty(middleCategory))
            {
                middleCategory = @"その他";
            }
            if (String.IsNullOrEmpty(smallCategory))
            {
                smallCategory = @"その他";
            }

            info.Created = false;
            // The code is the fixed prefix plus ConvertFileName of Name1, so a given item name
            // always maps to the same code.
            string partsCode = "LORVOLIN_HVAC_" + StringConvert.ConvertFileName(itemName);
            // データ読み込み
            PartsItem partsItem = partsSheets.CreateUserParts(partsCode, false);
            if (!LoadPartsPrimitive(stemParts, partsItem, layers, info))
            {
                return info;
            }
            if (!LoadPartsConnect(stemParts, partsItem, info))
            {
                return info;
            }
            LoadPartsData(stemParts, partsItem, Mode.ImportBoth, info);
            partsSheets.Add(partsItem.ParentSheet);

            // 用意すべきはシートデータ一個
            string localMachineUserParts = Application.Directories.Parts.CommonLpMachineUserParts;
            // The history file and the sheet cleanup both work in this folder, so it is created
            // first.
            if (!Directory.Exists(localMachineUserParts))
            {
                Directory.CreateDirectory(localMachineUserParts);
            }
            // History is loaded, extended with this part's full ID, code and the current time, and
            // saved again before the cleanup reads its sheet IDs.
            string historyFileName = localMachineUserParts + "HistoryList.dat";
            LpUserPartsHistory lastHistory = new LpUserPartsHistory();
            lastHistory.LoadMachineHistory(historyFileName);
            DateTime dt = DateTime.Now;
            lastHistory.InsertMachineHistory(partsItem.FullID, partsItem.PartsCode, dt);
            lastHistory.SaveMachineHistory(historyFileName);

            // Gets the folder and every sheet ID listed in the just-saved history, this part's
            // included.
            LpDeleteUnnecessarySheetFile(localMachineUserParts, lastHistory.GetAllSheetIDs());

            // The new sheet is written only after the cleanup call.
            partsSheets.SaveFileSheet(partsItem.SheetID);
            info.Created = true;
            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// CADデータなどを作成
        /// </summary>
        /// <param name="stemParts">パーツデータ</param>
        /// <param name="partsItem">ユーザー部材</param>
        /// <param name="mode">読み込みモード</param>
        /// <returns>成功したらtrue</returns>
        private bool LoadPartsData(StemParts stemParts, PartsItem partsItem, Mode mode, RegisterInfo info)
        {
            string name;
            string catme = null;
            string middleCategory = null;
            string smallCategory = null;

            // Flags passed to GetInfoName: ImportCommon gives (true, true), Import50Hz gives
            // (false, true), Import60Hz gives (true, false), and ImportBoth is forced to (false,
            // false) below.
            bool is50Import = mode != Mode.Import50Hz;
            bool is60Import = mode != Mode.Import60Hz;
            // ImportBoth otherwise would give (true, true), the same as ImportCommon.
            if (mode == Mode.ImportBoth)
            {
                is50Import = false;
                is60Import = false;
            }

            // 機器名を変える
            partsItem.ItemName = stemParts.Name1;

            // Lp parts also carry Name1 as their code, replacing the code set at creation.
            if (toLpMachineMode)
            {
                partsItem.PartsCode = stemParts.Name1;
            }

            partsItem.StemCategoryCode = stemParts.CgryCode;

            int i;
            
            {

                string name3Title = "AggregateMachineName";
                string name3Value = "";
                // Name2 is stored under AggregateMachineName for every part, and in Lp mode also
                // under "名称".
                partsItem.PropertyDatasReferrer.SetData(name3Title, stemParts.Name2, name3Value, PartsDataTypes.Text);

                if (toLpMachineMode)
                {
                    string name3Value3 = "";
                    string name3Title3 = "名称";
                    partsItem.PropertyDatasReferrer.SetData(name3Title3, stemParts.Name2, name3Value3, PartsDataTypes.Text);
                }

                catme = null;
                middleCategory = null;
                smallCategory = null;

                // Aggregate properties are written only when the table knows the category code;
                // otherwise none of the six below is set.
                if (table.GetCategoryName(partsItem.StemCategoryCode, ref catme, ref middleCategory, ref smallCategory))
                {

                    // Table values are the defaults, and each non-empty override field of the
                    // record replaces one of them.
                    string aggregatGroupKey = table.GetAggregateGroupKey(catme);
                    if (!String.IsNullOrEmpty(stemParts.Rebro_AggregateGroupKey))
                    {
                        aggregatGroupKey = stemParts.Rebro_AggregateGroupKey;
                    }
                    if (!String.IsNullOrEmpty(stemParts.Rebro_AggregateGroup1))
                    {
                        catme = stemParts.Rebro_AggregateGroup1;
                    }
                    if (!String.IsNullOrEmpty(stemParts.Rebro_AggregateGroup2))
                    {
                        middleCategory = stemParts.Rebro_AggregateGroup2;
                    }
                    if (!String.IsNullOrEmpty(stemParts.Rebro_AggregateGroup3))
                    {
                        smallCategory = stemParts.Rebro_AggregateGroup3;
                    }

                    // The six properties written below: NonAggregate "False", IsAggregate "True",
                    // the group key, and groups 1 to 3 after overrides.
                    string aggregateValue = "";
                    string aggregateValue1 = "False";
                    string aggregateTitle1 = "NonAggregate";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle1, aggregateValue1, aggregateValue, PartsDataTypes.Text);

                    string aggregateValue2 = "True";
                    string aggregateTitle2 = "IsAggregate";
                    string aggregateConvert2 = "";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle2, aggregateValue2, aggregateConvert2, PartsDataTypes.Text);

                    string aggregateConvert3 = "";
                    string aggregateTitle3 = "AggregateGroupKey";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle3, aggregatGroupKey, aggregateConvert3, PartsDataTypes.Text);

                    string aggregateConvert4 = "";
                    string aggregateTitle4 = "AggregateGroup1";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle4, catme, aggregateConvert4, PartsDataTypes.Text);

                    string aggregateConvert5 = "";
                    string aggregateTitle5 = "AggregateGroup2";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle5, middleCategory, aggregateConvert5, PartsDataTypes.Text);

                    string  aggregateConvert6 = "";
                    string aggregateTitle6 = "AggregateGroup3";
                    partsItem.PropertyDatasReferrer.SetData(aggregateTitle6, smallCategory , aggregateConvert6, PartsDataTypes.Text);
                }

                // ORs the view flags of all loaded shapes, so the property lists every view
                // present, for example top and front together.
                var viewMaskFLag = Part.ViewMaskFlags.None;
                foreach (var partsData in partsItem.Parts.Values)
                {
                    viewMaskFLag |= partsData.ViewMask;
                }

                string tviewMaskValue = "";
                string tviewMaskTitle = "ViewType";

                // The uint round trip leaves the flags unchanged; ToString gives the flag names,
                // or "None" when no shape was loaded.
                uint count = (uint)viewMaskFLag;
                partsItem.PropertyDatasReferrer.SetData(tviewMaskTitle, ((Part.ViewMaskFlags)count).ToString(),
                                                                tviewMaskValue, PartsDataTypes.Text);

                // 製品情報
                for (i = 0; i < stemParts.Count; i++)
                {
                    string rebroValue;
                    string rebroTitle;

                    rebroValue = "";
                    rebroTitle = "";

                    // Empty fields add no property.
                    if (string.IsNullOrEmpty(stemParts[i]))
                    {
                        continue;
                    }

                    // Category code, the two names and fields with the Rebro_ prefix are skipped
                    // here because they were already used above.
                    rebroTitle = stemParts.get_Title(i);

                    // 該当タイトルなら除外
                    if (rebroTitle == "CGRYCODE")
                    {
                        continue;
                    }

                    if (rebroTitle == "NAME1")
                    {
                        continue;
                    }
                    if (rebroTitle == "NAME2")
                    {
                        continue;
                    }

                    if (rebroTitle.StartsWith("Rebro_"))
                    {
                        continue;
                    }

                    // メーカー名などは、自社テーブルを使って表示しなければならない
                    if (rebroTitle == "MAKERCODE")
                    {
                        // The maker code is replaced by the maker name from the table and stored
                        // under "メーカー名".
                        name = "メーカー名";
                        rebroValue = "";
                        partsItem.PropertyDatasReferrer.SetData(name, table.GetMakerName(stemParts.MakerCode), rebroValue, PartsDataTypes.Class);
                        continue;
                    }

                    // Maps the field title to a display name; the frequency flags decide which
                    // titles map for this mode.
                    name = table.GetInfoName(stemParts.get_Title(i), is50Import, is60Import, true);

                    if (string.IsNullOrEmpty(name))
                    {
                        // CAD項目以外かつ、製品コード系では無い場合
                        if (!table.IsValidItemID(stemParts.get_Title(i)))
                        {
                            // Titles with no display name are kept under their raw title only when
                            // the table does not treat them as item IDs; item-ID titles without a
                            // name are dropped.
                            string cadValue = "";
                            partsItem.PropertyDatasReferrer.SetData(stemParts.get_Title(i), stemParts[i], cadValue, PartsDataTypes.Class);
                        }
                        continue;
                    }
                    // Stored under the display name with the raw title passed alongside.
                    partsItem.PropertyDatasReferrer.SetData(name, stemParts[i], rebroValue, PartsDataTypes.Class, rebroTitle);
                }

                // Each electric attribute becomes a Text property under its own name.
                Dictionary<string, string> electricAttributes = stemParts.GetElectricAttributes();
                foreach (var electricAttributeName in electricAttributes.Keys)
                {
                    string electricAttributeValue = "";
                    partsItem.PropertyDatasReferrer.SetData(electricAttributeName,
                                electricAttributes[electricAttributeName], electricAttributeValue,
                                PartsDataTypes.Text);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 接続口をCADデータに登録
        /// </summary>
        /// <param name="stemParts">接続口情報を含んだパーツデータ</param>
        /// <param name="partsItem">ユーザー部材情報</param>
        /// <returns>成功したらtrue</returns>
        private bool LoadPartsConnect(StemParts stemParts, PartsItem partsItem, RegisterInfo info)
        {
            // The result is false only when an exception is thrown; a record with no ports returns
            // true with ConnectCount left at 0.
            bool res = true;
            try
            {
                StemConnects stemConnects;

                // Connection data is resolved through the stem table.
                stemConnects = stemParts.GetStemConnects(table);

                // Port numbers start at 1 and grow only for ports actually added, so skipped ports
                // leave no gaps.
                if (stemConnects != null && !stemConnects.IsEmpty())
                {
                    int no = 1;
                    PartsChainedItem chainedItem;

                    foreach (KeyValuePair<string, StemConnect> stem in stemConnects)
                    {
                        StemConnect stemConnect = stem.Value;
                        // Ports without a location are not registered.
                        if (!stemConnect.LocSet)
                        {
                            continue;
                        }

                        // A liquid-side RL_CONNECT is skipped when a located RG_CONNECT with the
                        // same flow and sequence exists, because that RG port carries the RL size
                        // as its paired second size.
                        if(stem.Value.Name=="RL_CONNECT")
                        {
                            // The sequence is the text after the last '_' of the key, for example
                            // a key ending in "_2" gives 2.
                            int pos = stem.Key.LastIndexOf('_') + 1;
                            uint seq = StringConvert.ToUInt32(stem.Key.Substring(pos));
                            StemConnect test = stemConnects.Find("RG_CONNECT",stem.Value.Flow, seq);
                            if(test!=null&&test.LocSet)
                            {
                                continue;
                            }
                        }

                        // Point, flow direction and, when present, direction vector and normal
                        // come straight from the stem data.
                        chainedItem = new PartsChainedItem();
                        chainedItem.No = no;
                        chainedItem.Point = stemConnect.Loc;
                        chainedItem.FlowDirection = stemConnect.Flow;
                        // A vector near zero leaves Vector and Normal unset.
                        if (!stemConnect.Vector.IsNear())
                        {
                            chainedItem.Vector = stemConnect.Vector;
                            chainedItem.Normal = CreateNormal(stemConnect.Vector);
                        }

                        // 接続口別用途登録
                        string purpose = connectTable.GetPurposeName(stemConnect.Name, stemConnect.PurposeFlow);
                        // The purpose is set only when the table has one for this name and flow;
                        // it is also used below to choose the duct size category.
                        if (!string.IsNullOrEmpty( purpose))
                        {
                            chainedItem.PurposeName = purpose;
                        }

                        // 接続口のサイズを決める
                        double size;

                        // A port with neither width nor height above zero is round and uses
                        // Size_P; if either one is positive, for example W = 0 and H = 300, it is
                        // rectangular with sizes W then H.
                        size = stemConnect.Size_W;
                        if (size <= 0.0 && stemConnect.Size_H <= 0.0)
                        {
                            chainedItem.SizeList.Add(stemConnect.Size_P);
                            // A round port whose purpose is registered under "ダクト" is treated as
                            // spiral duct.
                            if(Application.PurposeList.GetPurposeItem("ダクト", purpose) != null)
                            {
                                chainedItem.SizeCategory = "スパイラルダクト系";
                            }
                            // ペア配管の冷媒を探す
                            if (stem.Value.Name == "RG_CONNECT")
                            {
                                // Pairing looks up RL_CONNECT with the same flow and sequence
                                // first, then falls back to sequence 0.
                                int pos = stem.Key.LastIndexOf('_') + 1;
                                uint seq = StringConvert.ToUInt32(stem.Key.Substring(pos));
                                // When found, the port becomes a refrigerant pair with sizes [RG
                                // Size_P, RL Size_P], replacing any duct category set above.
                                StemConnect pairCon = stemConnects.Find("RL_CONNECT", stem.Value.Flow, seq);
                                if (pairCon == null)
                                {
                                    pairCon = stemConnects.Find("RL_CONNECT", stem.Value.Flow, 0);
                                }
                                if (pairCon != null)
                                {
                                    chainedItem.SizeCategory = "冷媒ペア管系";
                                    chainedItem.SizeList.Add(pairCon.Size_P);
                                }
                            }
                        }
                        else
                        {
                            // Rectangular ports always carry two sizes, width first, then height.
                            chainedItem.SizeCategory = "矩形ダクト系";
                            chainedItem.SizeList.Add(size);
                            chainedItem.SizeList.Add(stemConnect.Size_H);
                        }

                        partsItem.ChainedItems.Add(chainedItem);

                        no++;
                    }
                    // Counts the ports on the item, which is empty when created.
                    info.ConnectCount = partsItem.ChainedItems.Count;
                }
            }
            catch (Exception)
            {
                // −1 marks a failed port load in the log, apart from 0 for a record without ports.
                info.ConnectCount = -1;
                res = false;
            }
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// CADデータからDBEntityのみ切り出して返す
        /// また、レイヤー名によって読み込む要素も決める
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="is3D">3Dデータの作成</param>
        /// <param name="isDammy3D">ダミーを除く3Dデータの作成</param>
        /// <param name="layers">抽出対象のレイヤー名</param>
        /// <param name="makerCode">メーカーコード</param>
        /// <returns>DBEntity</returns>
        private DbEntities GetEntities(string path, bool is3D, bool isDammy3D, HashSet<string> layers, string makerCode)
        {
            DbEntity entity;

            // Entities that are not enabled are always dropped; the remaining filters depend on
            // spot mode, 3D and the layer set.
            DbEntities res = new DbEntities();
            foreach (object obj in LoadStemDxf(path, is3D, dxfColorToCGColor))
            {
                entity = (DbEntity)obj;
                if (!entity.IsStatusEnable)
                {
                    continue;
                }

                // Spot mode: dummy 3D keeps only DETAIL; real 3D keeps all layers except for one
                // maker code, which keeps only DETAIL and "0"; 2D keeps only layers in the set,
                // and no set means no 2D entities.
                if (toSpotPartsCreate)
                {
                    // ユーザー登録専用
                    if (is3D)
                    {
                        // The dummy 3D data is built from the DETAIL layer alone.
                        if (isDammy3D)
                        {
                            // ダミー3Dの場合
                            if (entity.LayerName != "DETAIL")
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // This maker code limits real 3D data to the DETAIL and "0" layers;
                            // other makers keep every layer.
                            if (makerCode == "214870")
                            {
                                if (entity.LayerName != "DETAIL")
                                {
                                    if (entity.LayerName != "0")
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A null or non-matching layer set drops the entity.
                        if (layers == null || !layers.Contains(entity.LayerName))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    // Other modes, 3D: a given layer set must contain the layer; with no set, Lp
                    // mode keeps only DETAIL and other modes keep everything.
                    if (is3D)
                    {
                        if (layers != null && !layers.Contains(entity.LayerName))
                        {
                            continue;
                        }

                        // Only when no layer set was given, which is always the case in Lp mode
                        // since its layers are never set.
                        if (toLpMachineMode && layers == null)
                        {
                            // 本番用3Dデータは作らない
                            if (entity.LayerName != "DETAIL")
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Other modes, 2D: DETAIL is always kept; other layers are kept when no
                        // set was given or when the set lists them.
                        if (entity.LayerName != "DETAIL")
                        {
                            if (layers != null)
                            {
                                if (!layers.Contains(entity.LayerName))
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
                res.Add(entity);
            }

            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// XYの平面上に存在しないベクトルからScadマニュアルP52に準じた法線を作る
        /// この前提条件がないと正しく計算ができない
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        private Point CreateNormal(Point vector)
        {
            // Vectors for which IsNearXY holds get the fixed Y unit vector as normal.
            if (vector.IsNearXY())
            {
                Point res = Point.YVector;
                GC.KeepAlive(this);
                return res;
            }
            // Otherwise the normal lies in the plane of the vector and Z and is perpendicular to
            // the vector: first Z × (−v) gives a horizontal perpendicular, then (−v) × that gives
            // the normal.
            Point res2 = new Point();
            Point reverseV = -vector;
            // For example, if v = (1,0,1) reaches this branch: Z × (−1,0,−1) = (0,−1,0), already
            // unit length.
            Point cross = Point.Cross(Point.ZVector, reverseV);
            res2 = cross.UnitVector();
            // Continuing the example: (−1,0,−1) × (0,−1,0) = (−1,0,1), which normalises to
            // (−0.707,0,0.707) and has a dot product of 0 with v.
            Point cross2 = Point.Cross(-vector, res2);
            res2 = cross2.UnitVector();
            GC.KeepAlive(this);
            return res2;
        }

        /// <summary>
        /// 50Hzかどうか
        /// </summary>
        /// <param name="stemParts">パーツデータ</param>
        /// <returns>50Hzならtrue</returns>
        private bool Is50Hz(StemParts stemParts)
        {
            string aggregateName;
            string middleCategory;
            string[] hertzs;

            {
                aggregateName = null;
                middleCategory = null;
                hertzs = null;

                // Titles are examined only for fields that hold a value, so an empty 50Hz field
                // does not count.
                for (int j = 0; j < stemParts.Count; j++)
                {
                    if (string.IsNullOrEmpty(stemParts[j]))
                    {
                        continue;
                    }
                    {
                        aggregateName = null;
                        middleCategory = null;
                        hertzs = null;
                        // DivideInfo splits a field title into its parts; only the frequency list
                        // is used here.
                        ValleLia.Tools.StemTable.DivideInfo(stemParts.get_Title(j), ref aggregateName, ref middleCategory, ref hertzs);
                        if (hertzs != null)
                        {
                            foreach (string hertz in hertzs)
                            {
                                // Returns on the first match; a record whose titles give no
                                // frequency list returns false.
                                if (hertz == "HZ50")
                                {
                                    return true;
                                }
                            }

                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 60Hzかどうか
        /// </summary>
        /// <param name="stemParts">パーツデータ</param>
        /// <returns>60Hzならtrue</returns>
        private bool Is60Hz(StemParts stemParts)
        {
            string aggregateName;
            string middleCategory;
            string[] hertzs;

            {
                aggregateName = null;
                middleCategory = null;
                hertzs = null;

                for (int j = 0; j < stemParts.Count; j++)
                {
                    if (string.IsNullOrEmpty(stemParts[j]))
                    {
                        continue;
                    }
                    {
                        aggregateName = null;
                        middleCategory = null;
                        hertzs = null;
                        ValleLia.Tools.StemTable.DivideInfo(stemParts.get_Title(j), ref aggregateName, ref middleCategory, ref hertzs);
                        if (hertzs != null)
                        {
                            foreach (string hertz in hertzs)
                            {
                                if (hertz == "HZ60")
                                {
                                    return true;
                                }
                            }

                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定したアイテムをユーザー部材に登録したいと思っている所に同じのが既にないか調べる
        /// </summary>
        /// <param name="treeFolder">調査対象のフォルダ</param>
        /// <param name="itemName">部材の名前</param>
        /// <returns>同名の部材がある場合はtrue、それ以外はfalse</returns>
        private bool Exists(SpotPartsTree treeFolder, string itemName)
        {
            // Each tree item points at a parts folder by FolderFullID; every item of each folder
            // found is compared by ItemName, and the first match returns true.
            for (var i = 0; i < treeFolder.TreeItemCount; i++)
            {
                PartsFolder partsFolder = partsSheets.GetPartsFolder(treeFolder.get_TreeItem(i).FolderFullID);
                if (partsFolder != null)
                {
                    foreach (var itemId in partsFolder.ItemIDs)
                    {
                        // The comparison is exact and case-sensitive on ItemName.
                        if (partsFolder.GetPartsItem(itemId).ItemName == itemName)
                        {
                            return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 指定したアイテムを調査して、見つかった物を削除する
        /// </summary>
        /// <param name="treeFolder">調査対象のフォルダ</param>
        /// <param name="itemName">部材の名前</param>
        /// <returns>同名の部材がありかつ削除に成功した場合はtrue</returns>
        private bool RemoveLocalUserParts(SpotPartsTree treeFolder, string itemName)
        {
            for (var i = 0; i < treeFolder.TreeItemCount; i++)
            {
                PartsFolder partsFolder = partsSheets.GetPartsFolder(treeFolder.get_TreeItem(i).FolderFullID);
                if (partsFolder != null)
                {
                    foreach (var itemId in partsFolder.ItemIDs)
                    {
                        if (partsFolder.GetPartsItem(itemId).ItemName == itemName)
                        {
                            // The ID is kept so that DeleteRemovedLocalUserPartsSheets can move
                            // the sheet once the tree is saved.
                            removedPartsIDs.Add(treeFolder.get_TreeItem(i).PartsID);
                            treeFolder.RemoveTreeItem(treeFolder.get_TreeItem(i));

                            // Returns right after removing, so at most one tree item is removed
                            // per call and the loop does not go on over the changed list.
                            return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Moves the sheets of parts removed from the local tree once that tree has been saved.
        /// </summary>
        private void DeleteRemovedLocalUserPartsSheets()
        {
            // Called only after a tree save, so each sheet moved here is no longer listed by the
            // saved tree.
            foreach (PartsID partsID in removedPartsIDs)
            {
                DeleteLocalUserPartsSheet(partsID);
            }
            // Clearing keeps a later call in the same command from moving the same sheets again.
            removedPartsIDs.Clear();
        }

        /// <summary>
        /// ユーザー部材のシートファイルを削除フォルダに移動し、検索用ファイルを削除する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        private void DeleteLocalUserPartsSheet(PartsID partsID)
        {
            string path, g2Path, pngPath;

            // Files handled: the sheet "<SheetID>.PartsSheet" is moved into Delete\ under a
            // "yyyyMMdd_HHmmss_" prefix, and the search sheet and the PNG preview are deleted.
            string partsRootFolder = Application.Directories.Parts.CommonUserParts;
            g2Path = partsID.SheetID + ".PartsSheet";
            // The time prefix lets several moves of the same sheet ID sit side by side in Delete\.
            path = Application.Directories.Parts.CommonUserParts + @"Delete\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + partsID.SheetID + ".PartsSheet";
            pngPath = Application.Directories.Parts.CommonUserParts + @"SearchSheets\" + partsID.SheetID + ".PartsSearchSheet";
            string pngPathImage = Application.Directories.Parts.CommonUserParts + @"SearchImages\" + partsID.SheetID + ".png";

            try
            {
                if (!Directory.Exists(Application.Directories.Parts.CommonUserParts + @"Delete\"))
                {
                    Directory.CreateDirectory(Application.Directories.Parts.CommonUserParts + @"Delete\");
                }
                // File.Move throws when the destination exists, so a same-second leftover is
                // deleted first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (File.Exists(partsRootFolder + g2Path))
                {
                    // A missing sheet file is not an error: the move is skipped and the other
                    // files are still handled.
                    File.Move(partsRootFolder + g2Path, path);
                }
                if (File.Exists(pngPath))
                {
                    File.Delete(pngPath);
                }
                // Only the local search folders are cleared here, even though
                // CreatePartsSearchSheet writes to shared folders when sharing is on.
                if (File.Exists(pngPathImage))
                {
                    File.Delete(pngPathImage);
                }
                Application.Message.Debug(string.Format("ユーザー部材ファイル({0})をゴミ箱に移動しました。", (partsRootFolder + g2Path)));
            }
            catch (Exception)
            {
                // Any file error is only written to the debug log, and the caller goes on.
                Application.Message.Debug("ConvertStemToUserParts::DeleteUserPartsSheetエラー" + g2Path);
            }
            GC.KeepAlive(this);
        }

        private void CreatePartsSearchSheet(PartsSheet sheet)
        {
            PartsSearchDatabase database;
            PartsSearchSheet searchSheet;
            string partsSearchSheetImageFolder;
            // The search sheet and the image go to the shared folders when sharing is on and to
            // the local user folders otherwise.
            if (Application.SharingSettings.SharingModeParts)
            {
                database = new PartsSearchDatabase(Application.SharingSettings.FullPathPartsSearchSheet, false);
                partsSearchSheetImageFolder = Application.SharingSettings.FullPathPartsSearchImage;
            }
            else
            {
                database = new PartsSearchDatabase(Application.Directories.Parts.CommonUserSearchSheets, false);
                partsSearchSheetImageFolder = Application.Directories.Parts.CommonUserSearchImages;
            }
            // The search sheet takes its property order from Application.PropertyPartsOrder and is
            // saved under its own ID.
            searchSheet = sheet.CreatePartsSearchSheet(Application.PropertyPartsOrder);
            database.Add(searchSheet);
            database.SaveSheet(searchSheet.ID);

            // The preview is a 150×150 shaded rendering of the item addressed as "Folder"/"Item"
            // on this background colour, saved as "<SheetID>.png".
            Color color = Color.FromArgb(209, 216, 194);
            Size imageSize = new Size(150, 150);
            Bitmap image = CreateShadingPreviewBitmap(sheet.GetPartsItem("Folder", "Item"), imageSize, color);
            image.Save(partsSearchSheetImageFolder + sheet.SheetID + ".png");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 登録結果情報のログを書く
        /// </summary>
        /// <param name="infos">登録結果情報</param>
        private void WriteLog(RegisterInfo[] infos)
        {
            RegisterInfo info;
            object[] args;

            StreamWriter stream = null;
            try
            {
                // Each run writes a new CSV in the Log folder, named with the time down to the
                // second.
                string folder = Path.Combine(Application.Directories.Parts.Develop, @"Log");
                DateTime dt = DateTime.Now;
                string filePath = Path.Combine(folder, string.Format("ConvertStemToUserParts_{0:yyyyMMddHHmmss}.csv", dt));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Shift_JIS encoding for the Japanese headers and marks.
                stream = new StreamWriter(filePath, false, Encoding.GetEncoding("Shift_JIS"));
                stream.WriteLine("型番,名称,作成,Top,Front,Back,Left,Right,Bottom,3D,接続口,項目数,項目数の不一致,作成エラー");
                foreach(var w in infos)
                {
                    info = w;
                    args = new object[13];
                    args[0] = info.ItemName;
                    args[1] = info.MachineName;
                    // Created: "〇" made, "×" failed, "Skip" when no registration was planned.
                    if (info.Created != null)
                    {
                        args[2] = info.Created.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[2] = "Skip";
                    }
                    // Each shape column shows "〇" or "×", or "空" when the flag was never set.
                    if (info.HasTopShape != null)
                    {
                        args[3] = info.HasTopShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[3] = "空";
                    }
                    if (info.HasFrontShape != null)
                    {
                        args[4] = info.HasFrontShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[4] = "空";
                    }
                    if (info.HasBackShape != null)
                    {
                        args[5] = info.HasBackShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[5] = "空";
                    }
                    if (info.HasLeftShape != null)
                    {
                        args[6] = info.HasLeftShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[6] = "空";
                    }
                    if (info.HasRightShape != null)
                    {
                        args[7] = info.HasRightShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[7] = "空";
                    }
                    if (info.HasBottomShape != null)
                    {
                        args[8] = info.HasBottomShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[8] = "空";
                    }
                    if (info.Has3DShape != null)
                    {
                        args[9] = info.Has3DShape.Value ? "〇" : "×";
                    }
                    else
                    {
                        args[9] = "空";
                    }
                    // −1 here means the port load failed.
                    args[10] = info.ConnectCount;
                    // "×" when the record's field count did not match, "〇" otherwise.
                    if (info.IncorrectDataCount)
                    {
                        args[11] = "×";
                    }
                    else
                    {
                        args[11] = "〇";
                    }

                    if (!string.IsNullOrEmpty(info.CreateErrorMsg))
                    {
                        args[12] = info.CreateErrorMsg;
                    }
                    else
                    {
                        args[12] = "";
                    }

                    stream.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", args);
                }
                // Closed before opening so the file is complete and released when shown.
                stream.Close();

                // Opens the CSV with the program associated with its extension.
                System.Diagnostics.Process.Start(filePath);
            }
            catch (Exception )
            {
                // A failure to write or open the log only raises a warning; the import itself is
                // not undone.
                Application.MessageBox.ShowWarning("ログファイルの出力に失敗しました。", "Stem部材をユーザー部材に変換");
            }
            finally
            {
                // Runs after Close as well; Dispose after Close is harmless for a StreamWriter.
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
    }
}
