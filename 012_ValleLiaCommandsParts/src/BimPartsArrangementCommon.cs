/*
 * Provides helpers for arrangement commands that fill a BimMakerPartsSetBase by walking a
 * SpotPartsTree. SetWaitCursor and RestoreCursor form a pair: the first returns the previous
 * main-form cursor, which the caller hands back to the second. Both recursive searches take each
 * item the set still lacks, record it with the node's default layer name, and push the set's
 * percentage to the progress bar. They return true as soon as no missing parts remain.
 * CollectMakerParts reads folders from the parts sheets and filters by maker. CollectParts reads
 * the search database and builds any search sheet that is absent.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts {
    /// <summary>
    /// 標準セット基底実装クラス
    /// </summary>
    public class BimPartsArrangementCommon : PartsArrangement {

        /// <summary>
        /// 標準実装配置基底コマンドクラスの初期化
        /// </summary>
        public BimPartsArrangementCommon() {
        }

        /// <summary>
        /// カーソルを待機カーソルに設定と
        /// カーソルの更新を行なうメソッド
        /// </summary>
        /// <returns>変更前のカーソル</returns>
        protected Cursor SetWaitCursor() {
            // The caller must keep this value and pass it to RestoreCursor afterwards; otherwise
            // the main form stays on the wait cursor.
            Cursor result = Application.MainForm.Cursor;
            Application.MainForm.Cursor = Application.Cursors["WaitCursor"];
            return result;
        }

        /// <summary>
        /// カーソルの更新と
        /// cursor の状態に戻すメソッド
        /// </summary>
        /// <param name="cursor">戻す状態のカーソル</param>
        protected void RestoreCursor(Cursor cursor) {
            Application.MainForm.Cursor = cursor;
        }

        /// <summary>
        /// 機器があれば true を,なければ false を返す.
        /// spotpartsTree の部品平面図レイアウトシートに partsSheets が読み込まれている場合は
        /// spotpartsTree の部品平面図レイアウトシートにある partsSheets を探して,
        /// 進捗ゲージの値を設定する.
        /// </summary>
        /// <param name="partsSetBase">標準の配置セット</param>
        /// <param name="spotpartsTree">部品平面図レイアウトシート ツリー</param>
        /// <param name="partsSheets">サブセットが存在するか検査する部品シート</param>
        /// <returns>機器があれば true を,なければ false を返す.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool CollectMakerParts(BimMakerPartsSetBase partsSetBase, SpotPartsTree spotpartsTree, Databases.PartsSheets partsSheets) {

            // A level-2 node whose name differs from the set's maker name is skipped together with
            // its whole subtree.
            foreach (SpotPartsTree itree in spotpartsTree) {
                //メーカ名を指定している場合は、それを対象外にする。
                if (itree.Level == 2 && itree.Name != partsSetBase.MakerName) {
                    continue;
                }

                int count = itree.TreeItemCount;

                // A node with no tree items is treated as a branch and searched recursively; a
                // node that has items is searched only through its items, and its child nodes are
                // not visited.
                if (count == 0) {
                    if (this.CollectMakerParts(partsSetBase, itree, partsSheets)) {
                        return true;
                    }
                } else {
                    Databases.PartsItem partsItem;
                    Databases.PartsFolder partsFolder;
                    // The layer name is read once per node and applied to every part recorded from
                    // that node.
                    string defaultLayerName = itree.GetDefaultLayerName();

                    for (int treeIndex = 0; treeIndex < count; treeIndex++) {
                        partsFolder = partsSheets.GetPartsFolder(itree.get_TreeItem(treeIndex));
                        if (partsFolder == null)
                            continue;

                        foreach (string itemID in partsFolder.ItemIDs) {
                            partsItem = partsFolder.GetPartsItem(itemID);
                            if (partsItem != null) {
                                // Only parts the set still lacks are recorded, so a part already
                                // found is not counted twice toward the progress value.
                                if (partsSetBase.IsMissingParts(partsItem)) {
                                    partsSetBase.SetPartsInfo(partsItem, defaultLayerName);
                                    Application.ProgressBar.Set(partsSetBase.GetPartsPercentage());

                                    // The search stops early once the set is complete, and the
                                    // true result propagates up through every recursive level.
                                    if (!partsSetBase.ExistMissingParts()) {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // False means this subtree was exhausted while parts were still missing.
            return false;
        }

        /// <summary>
        /// 機器があれば true を,なければ false を返す.
        /// spotpartsTree の部品平面図レイアウトシートに partsSheets が読み込まれている場合は
        /// spotpartsTree の部品平面図レイアウトシートにある partsSheets を探して,
        /// 進捗ゲージの値を設定する.
        /// </summary>
        /// <param name="partsSet">標準の配置セット</param>
        /// <param name="tree">部品平面図レイアウトシート ツリー</param>
        /// <param name="partsSheets">サブセットが存在するか検査する部品シート</param>
        /// <param name="partsSearchDatabase">機器サブセットが読み込まれている部品シートコレクション{機器サブセットコレクション}</param>
        /// <returns>機器があれば true を,なければ false を返す.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool CollectParts(BimMakerPartsSetBase partsSet, SpotPartsTree tree, Databases.PartsSheets partsSheets, PartsSearchDatabase partsSearchDatabase) {
            // Null arguments give the same false result as an incomplete search, so callers cannot
            // tell the two apart.
            if (tree == null)
                return false;
            if (partsSheets == null)
                return false;
            if (partsSearchDatabase == null)
                return false;

            // The node's own items are searched first, and its child nodes are searched
            // afterwards.
            for (int i = 0; i < tree.TreeItemCount; i++) {
                SpotPartsTreeItem spotPartstreeItem = tree.get_TreeItem(i);
                PartsSearchFolder partsSearchFolder = partsSearchDatabase.FindFolder(spotPartstreeItem.SheetID, spotPartstreeItem.FolderID);
                //見つからなかったら、修正シートを探して、それを検査する
                if (partsSearchFolder == null) {
                    Databases.PartsSheet partsSheet = partsSheets.GetPartsSheet(spotPartstreeItem.SheetID);
                    if (partsSheet == null)
                        continue;
                    PartsSearchSheet partsSearchSheet = partsSheet.CreatePartsSearchSheet(Application.PropertyPartsOrder);
                    if (partsSearchSheet == null)
                        continue;
                    //機器シートを追加
                    partsSearchDatabase.Add(partsSearchSheet);
                    if (!partsSearchDatabase.ReadOnly) {
                        partsSearchDatabase.SaveSheet(partsSearchSheet.ID);
                    }
                    //追加された機器シートでフォルダを検索
                    partsSearchFolder = partsSearchDatabase.FindFolder(spotPartstreeItem.SheetID, spotPartstreeItem.FolderID);
                    if (partsSearchFolder == null) {
                        continue;
                    }
                }
                //機器シートのフォルダが非表示だったら、処理しない
                if (partsSearchFolder.Hidden)
                    continue;

                foreach (PartsSearchItem partsSearchItem in partsSearchFolder) {
                    //機器シートのアイテムが非表示だったら、処理しない
                    if (partsSearchItem.Hidden)
                        continue;

                    if (partsSet.IsMissingParts(partsSearchItem)) {
                        string defaultLayerName = tree.GetDefaultLayerName();
                        // Matching uses the search item, but the recorded info comes from the
                        // parts sheets item with the same sheet, folder and item IDs.
                        Databases.PartsItem partsItem = partsSheets.GetPartsItem(spotPartstreeItem.SheetID, spotPartstreeItem.FolderID, partsSearchItem.ID);

                        partsSet.SetPartsInfo(partsItem, defaultLayerName);
                        Application.ProgressBar.Set(partsSet.GetPartsPercentage());

                        if (!partsSet.ExistMissingParts()) {
                            return true;
                        }
                    }
                }
            }

            // Children are searched depth-first in index order, and the search stops at the first
            // child whose subtree completes the set.
            for (int i = 0; i < tree.Count; i++) {
                if (this.CollectParts(partsSet, tree[i], partsSheets, partsSearchDatabase)) {
                    return true;
                }
            }

            return false;
        }
    }
}  // End of namespace
