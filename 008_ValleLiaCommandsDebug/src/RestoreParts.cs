/*
 * Imports parts sheet files from a folder the user picks. Each top-level *.PartsSheet file is
 * copied into the common user parts folder. A dated tree is then built that groups the sheets'
 * folders by maker, aggregate group and three sub-group names, and it is added under the 機器･器具[部材]
 * node of the local user spot parts tree. That tree is saved to SpotPartsTreeUser.xml and reset.
 * Restore runs these steps in order, and cancelling the dialog, finding no sheets or declining the
 * overwrite question stops it before any file is copied.
 */
using static ValleLia.Application;
using System;
using System.IO;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using PartsItemTypes = ValleLia.Tools.SpotPartsTreeItem.ItemTypes;

namespace ValleLia.Commands.Debug
{
    public class RestoreParts : Command
    {
        #region 初期化
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
        #endregion

        #region Command
        public override void OnStart()
        {
            Restore();
            CommandEnd();
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Each early return leaves files and trees untouched; copying happens only once the folder
        /// holds at least one sheet and any overwrite has been confirmed.
        /// </summary>
        private void Restore()
        {
            // フォルダ選択。
            string[] files;
            string inputFolder = SelectPartsFolder();
            if (inputFolder == null) {
                return;
            }

            // 部材のパスを取得しなおし。
            files = Directory.GetFiles(inputFolder, "*.PartsSheet", SearchOption.TopDirectoryOnly);
            if (files.Length == 0) {
                return;
            }

            // 上書き確認。
            if (!ConfirmOverwrite(files)) {
                return;
            }

            // ファイルコピー。
            CopyFiles(files);

            // スポーツリー作成と保存。
            var spotPartsTreeItemRoot = CreateTree(files);
            String spotPartsTreeUserFile;
            // 部材のルートを選択
            String name = "機器･器具[部材]";
            SpotPartsTree spotPartsTreeRoot = Application.SpotPartsTreeUserLocal.FindTreeByFullName(name);

            // ルートに部材を追加
            spotPartsTreeRoot.Add(spotPartsTreeItemRoot);
            spotPartsTreeUserFile = "SpotPartsTreeUser.xml";
            // string.Concat adds no separator, so Directories.Parts.Common must already end with
            // one for the file to land inside it.
            Application.SpotPartsTreeUserLocal.Save(string.Concat(Directories.Parts.Common, spotPartsTreeUserFile));
            Application.ResetSpotPartsUserLocal();
        }

        private string SelectPartsFolder()
        {
            var dlg = new SelectFolderDialog();
            var result = dlg.ShowDialog();
            if (result != DialogResult.OK) {
                return null;
            }
            return dlg.SelectedPath;
        }

        /// <summary>
        /// Counts the sheets whose file name already exists in the common user parts folder and
        /// asks only when that count is non-zero; three existing out of five asks about 3 files,
        /// while none returns true without asking.
        /// </summary>
        private bool ConfirmOverwrite(string[] files)
        {
            int i;
            int count = 0;

            for (i = 0; i < files.Length; i++) {
                string fileName = Path.GetFileName(files[i]);
                if (File.Exists(Path.Combine(Directories.Parts.CommonUserParts, fileName))) {
                    count++;
                }
            }
            if (count != 0) {
                return Application.MessageBox.ShowQuestionYesNo(string.Format("{0}件のファイルを上書きしてもよろしいですか？", count), Info.Description) == DialogResult.Yes;
            }
            return true;
        }

        private void CopyFiles(string[] files)
        {
            int i;
            for (i = 0; i < files.Length; i++) {
                string fileName = files[i];
                // Overwrite is true, so files accepted in ConfirmOverwrite replace existing copies
                // under the same file name.
                File.Copy(fileName, Path.Combine(Directories.Parts.CommonUserParts, Path.GetFileName(fileName)), true);
            }
        }

        /// <summary>
        /// Builds one item per parts folder of every readable sheet, placed five levels below a
        /// root whose name comes from the current date: the yyyyMMdd part of the format becomes
        /// date digits and the other characters stay as written.
        /// </summary>
        private SpotPartsTree CreateTree(string[] files)
        {
            PartsItem partsItem;
            int insert;
            SpotPartsTreeItem spotPartsTreeItem;
            // 部材 
            System.DateTime now = System.DateTime.Now;
            SpotPartsTree spotPartsTreeRoot = new SpotPartsTree();
            spotPartsTreeRoot.Name = now.ToString("部材(yyyyMMdd)");
            // ツリー重複チェック用
            var partsItemIdList = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
            // 各ファイルをスキャン
            for (int i = 0; i < files.Length; i++) {
                // フォルダツリーを作る。
                string filePath = files[i];
                // SheetFilePath gets the folder with a trailing backslash, and the sheet ID is the
                // file name without its .PartsSheet extension.
                string folderPath = Path.GetDirectoryName(filePath) + @"\";
                PartsSheets partsSheets = new PartsSheets();
                partsSheets.SheetFilePath = folderPath;
                string sheetID = Path.GetFileNameWithoutExtension(filePath);
                PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetID);
                if (partsSheet != null) {
                    foreach (String folderID in partsSheet.FolderIDs) {
                        PartsFolder partsFolder = partsSheet.GetPartsFolder(folderID);
                        if (partsFolder != null) {
                            String makerName = null;
                            String aggregateName = null;
                            String g1Name = null;
                            String g2Name = null;
                            String g3Name = null;
                            string name = null;
                            // Only the first non-null item of the folder supplies the maker, group
                            // names and item name; the break ends the scan there.
                            foreach (var itemID in partsFolder.ItemIDs) {
                                partsItem = partsFolder.GetPartsItem(itemID);
                                if (partsItem == null) {
                                    continue;
                                }

                                // メーカー名と器具名を取得する。
                                makerName = partsItem.GetPropertyValue("メーカー名");
                                string aggregateGrodpKey = partsItem.GetPropertyValue("AggregateGroupKey");
                                string shumoku = "Machine";
                                // The group is looked up in the Machine bunrui only; if none is
                                // found, aggregateName stays null and later falls back to その他.
                                AggregateInfosGroup g = Application.AggregateInfos.get_Bunrui(shumoku).get_Group(aggregateGrodpKey);
                                if (g != null) {
                                    aggregateName = g.Name;
                                }
                                g1Name = partsItem.GetPropertyValue("AggregateGroup1");
                                g2Name = partsItem.GetPropertyValue("AggregateGroup2");
                                g3Name = partsItem.GetPropertyValue("AggregateGroup3");
                                name = partsItem.ItemName;
                                break;
                            }
                            // Missing or empty names fall back to fixed labels, so every folder
                            // gets a full five-level path even when its item lacks these
                            // properties.
                            if (string.IsNullOrEmpty(makerName)) {
                                makerName = string.Format("***メーカー不明***");
                            }
                            if (string.IsNullOrEmpty(aggregateName)) {
                                aggregateName = string.Format("その他");
                            }
                            if (string.IsNullOrEmpty(g1Name)) {
                                g1Name = string.Format("その他");
                            }
                            if (string.IsNullOrEmpty(g2Name)) {
                                g2Name = string.Format("その他");
                            }
                            if (string.IsNullOrEmpty(g3Name)) {
                                g3Name = string.Format("その他");
                            }
                            // GetOrAddTree reuses an existing node, so folders with the same maker
                            // and group names share one branch.
                            SpotPartsTree t = GetOrAddTree(spotPartsTreeRoot, makerName);
                            SpotPartsTree level1 = GetOrAddTree(t, aggregateName);
                            SpotPartsTree level2 = GetOrAddTree(level1, g1Name);
                            SpotPartsTree level3 = GetOrAddTree(level2, g2Name);
                            SpotPartsTree level4 = GetOrAddTree(level3, g3Name);
                            spotPartsTreeItem = new SpotPartsTreeItem();
                            spotPartsTreeItem.SheetID = sheetID;
                            spotPartsTreeItem.FolderID = folderID;
                            // A folder flagged as a copy becomes a copy item; any other folder
                            // becomes a PSNODE item.
                            if ((partsFolder.ItemType & PartsItemTypes.コピー) != 0) {
                                spotPartsTreeItem.ItemType = SpotPartsTreeItem.ItemTypes.登録 | SpotPartsTreeItem.ItemTypes.コピー;

                            } else {
                                spotPartsTreeItem.ItemType = SpotPartsTreeItem.ItemTypes.登録 | SpotPartsTreeItem.ItemTypes.PSNODE;
                            }

                            // idList holds the names already placed under each leaf, keyed by its
                            // full path and kept in the same order as the leaf's items, so a list
                            // index is also the tree insert position.
                            var fullPath = level4.FullPath;
                            System.Collections.Generic.List<String> idList = null;
                            if(!partsItemIdList.TryGetValue(fullPath,out idList)) {
                                idList = new System.Collections.Generic.List<string>();
                                partsItemIdList.Add(fullPath, idList);
                            }

                            // BinarySearch returns the match index or the complement of the
                            // insertion point: with names a and c and a new b that the comparer
                            // places between them, it returns -2, ~ turns that into 1, and b goes
                            // at index 1 in both lists; a duplicate goes at the found index.
                            insert = idList.BinarySearch(name, NumericalSortComparer.Default);
                            if (insert < 0) {
                                insert = ~insert;
                            }
                            idList.Insert(insert, name);
                            level4.InsertTreeItem(insert, spotPartsTreeItem);
                        }
                    }
                }
            }
            return spotPartsTreeRoot;
        }

        /// <summary>
        /// Returns the child with this name, or creates one and inserts it before the first child
        /// whose name compares greater under NumericalSortComparer, appending it when none does, so
        /// children added through this method stay sorted; with children x1 and x3, a new x2 that
        /// the comparer places between them lands at index 1.
        /// </summary>
        private SpotPartsTree GetOrAddTree(SpotPartsTree parentTree, string name)
        {
            int i;
            SpotPartsTree t = parentTree.FindTreeByName(name);
            if (t != null) {
                return t;
            }

            t = new SpotPartsTree();
            t.Name = name;

            for (i = 0; i < parentTree.Count; i++) {
                string key = parentTree.get_Item(i).Name;
                if (NumericalSortComparer.Default.Compare(key, name) > 0) {
                    parentTree.Insert(i, t);
                    return t;
                }
            }
            parentTree.Add(t);
            return t;
        }
        #endregion
    }
}
