/*
 * Shows parts sheets, folders and items from the parts database in a tree that fills itself
 * lazily. Each Init method clears the tree, stores the PartsSheets and SpotPartsTree to read from,
 * sets the mode and adds the top nodes, giving each expandable node a single child whose text is
 * "dummy". When such a node is about to expand, OnBeforeExpand calls SetChildNode, which removes
 * the dummy child and runs the builder that the mode selects. Node Names carry the key each
 * builder looks up: a sheet ID, a backslash path, or a plain folder name that GetFolderPath joins
 * up the parents. An Init method must run before any expansion, since the builders read the fields
 * it sets; folder icons come from item-type bits, and the PartsFolder/PartsItem methods move the
 * selection between folders and leaf items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 特化部材のツリービュークラス
    /// 独自にノードを都度追加していく遅延評価を行い、起動直後のツリー構築負荷を軽減する
    /// </summary>
    public class SpotPartsTreeControl : ValleLia.Forms.Controls.TreeView
    {
        /// <summary>
        /// Selects which builder SetChildNode runs for a dummy child, and how GetFolderPath,
        /// ResetFolderImageIndex and SelectTreeNode treat the root; each Init method sets one of
        /// these values.
        /// </summary>
        private enum TreeModes
        {
            /// <summary>
            /// 部材登録　部材シート
            /// </summary>
            PartsRegistSheet,
            /// <summary>
            /// 部材登録　ツリー
            /// </summary>
            PartsRegistTree,
            /// <summary>
            /// 部材登録　ユーザー部材
            /// </summary>
            PartsRegistUserParts,
            /// <summary>
            /// 部材登録　キャッシュ
            /// </summary>
            PartsRegistCache,
            /// <summary>
            /// 特化部材
            /// </summary>
            SpotParts,
            /// <summary>
            /// カスタムモード特化部材
            /// </summary>
            SpotPartsCustomMode,
        }

        /// <summary>
        /// Stays PartsRegistSheet until an Init method runs; InitPartsRegistSheet and
        /// InitPartsRegistUserParts leave it unchanged when their folder is missing, because they
        /// return before assigning it.
        /// </summary>
        TreeModes mode = TreeModes.PartsRegistSheet;

        /// <summary>
        /// 部材DB
        /// </summary>
        private PartsSheets partsSheets;

        /// <summary>
        /// 特化部材ツリー
        /// </summary>
        private SpotPartsTree spotPartsTree;
        /// <summary>
        /// 部材ツリーショートカット用OpenFileName.Parts
        /// </summary>
        private SpotPartsTreeItems spotPartsTreeItems;

        /// <summary>
        /// イメージ
        /// </summary>
        const int imgIndexExcel = 0;
        /// <summary>
        /// Each imgIndex constant is a position in the list that SetImageList builds; the 21 names
        /// there follow the same order as the values 0 to 20, so an added image must go into both
        /// in step.
        /// </summary>
        const int imgIndexSheet = 1;
        const int imgIndexFolder = 2;
        const int imgIndexFolderOpen = 3;
        const int imgIndexPartsItem = 4;
        const int imgIndexDialog = 5;
        const int imgIndexTab = 6;
        const int imgIndexList = 7;
        const int imgIndexPartsFolder = 8;

        /// <summary>
        /// Icons 9 to 14 are the closed and open folder pairs that SetFolderImageIndex picks from
        /// the item-type masks; each closed index is followed by its open one.
        /// </summary>
        const int imgIndexFolder2D = 9;
        const int imgIndexFolder2DOpen = 10;
        const int imgIndexFolder3D = 11;
        const int imgIndexFolder3DOpen = 12;
        const int imgIndexFolderPr = 13;
        const int imgIndexFolderPrOpen = 14;

        /// <summary>
        /// Icons 15 to 20 are the User variants, chosen when bit 12 of the item type is set.
        /// </summary>
        const int imgIndexFolder2DUser = 15;
        const int imgIndexFolder2DUserOpen = 16;
        const int imgIndexFolder3DUser = 17;
        const int imgIndexFolder3DUserOpen = 18;
        const int imgIndexFolderPrUser = 19;
        const int imgIndexFolderPrUserOpen = 20;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpotPartsTreeControl()
        {
            // Picks the tree-item set that InitPartsRegistUserParts later searches for each user
            // sheet; any exception here is swallowed and leaves spotPartsTreeItems null.
            try
            {
                if (ValleLia.Application.SharingSettings.SharingModeParts)
                {
                    spotPartsTreeItems = ValleLia.Application.SpotPartsTreeItemsUserSharing;
                }
                else
                {
                    spotPartsTreeItems = ValleLia.Application.SpotPartsTreeItemsUserLocal;
                }
            }
            catch (Exception)
            {
            }
            // GC.KeepAlive(this) keeps the control reachable up to this point; the same call ends
            // most methods below and does not change the tree contents.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードを開いた時に子ノードを追加する。まだ子ノードが追加されていなければダミーを追加しておいて、ここで子ノードを追加する。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // SetChildNode returns true only when it has just replaced a dummy child, so a node is
            // selected on its first expansion and left alone on later ones.
            if (SetChildNode(e.Node))
            {
                SelectedNode = e.Node;
            }
            GC.KeepAlive(this);
        }

        // フォルダの設定
        private void SetTreeFolderSheet(TreeNode node)
        {
            TreeNodeCollection nds = node.Nodes;
            string path = node.Name;
            // A sheet-mode node Name is the sheet ID followed by the folder names so far: "S1\A"
            // splits into ["S1","A"] giving depth 1, and a root node "S1" gives depth 0.
            string[] folder = path.Split('\\');
            // A sheet ID unknown to partsSheets leaves the node empty; the dummy child is already
            // gone, so later expansions add nothing.
            PartsSheet sheet = partsSheets.GetPartsSheet(folder[0]);
            if (sheet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int depth = folder.Length - 1;
            // At depth 0 an extra node for the sheet itself is inserted and becomes the target
            // collection, while path stays the bare sheet ID so child keys still start with it.
            if (depth == 0)
            {
                nds = nds.Add(sheet.SheetID, sheet.SheetName + "  [" + sheet.SheetID + "]", imgIndexSheet, imgIndexSheet).Nodes;
            }

            // Folders are placed by their DefaultFolder name list, one level per expansion, rather
            // than listed flat as in the user and cache modes.
            foreach (string folderID in sheet.FolderIDs)
            {
                PartsFolder partsFolder = sheet.GetPartsFolder(folderID);
                if (partsFolder == null)
                {
                    continue;
                }

                bool isMatch = true;
                int index = 0;
                // Compares the folder's DefaultFolder with at most depth path segments after the
                // sheet ID; for path "S1\A" and DefaultFolder ["A","B"], folder[1]="A" equals
                // DefaultFolder[0], then index+1 reaches depth and the loop stops with isMatch
                // still true.
                if (0 < depth)
                {
                    for (; index < partsFolder.DefaultFolder.Count; ++index)
                    {
                        if (folder[index + 1] != partsFolder.DefaultFolder[index])
                        {
                            isMatch = false;
                            break;
                        }
                        if (index + 1 >= depth)
                        {
                            break;
                        }
                    }
                }
                // A folder is shown here only if its DefaultFolder matches the path and is longer
                // than depth, or if DefaultFolder is empty; empty ones pass at every depth and
                // gather under a node named "Folder".
                if (!(isMatch && partsFolder.DefaultFolder.Count > depth) &&
                    partsFolder.DefaultFolder.Count != 0)
                {
                    continue;
                }

                string displayFolder;
                if (partsFolder.DefaultFolder.Count == 0)
                {
                    displayFolder = "Folder";
                }
                else
                {
                    // In the example above DefaultFolder[1]="B" becomes the display name, giving
                    // the key "S1\A\B".
                    displayFolder = partsFolder.DefaultFolder[depth];
                }

                // Folders that share the same next name reuse one node found by its full key; only
                // a newly added node can receive a dummy child.
                var finds = nds.Find(path + "\\" + displayFolder, false);
                if (finds != null && finds.Length > 0)
                {
                    node = finds[0];
                }
                else
                {
                    node = nds.Add(path + "\\" + displayFolder, displayFolder, imgIndexFolder, imgIndexFolderOpen);
                    // A dummy child is added only when DefaultFolder goes deeper than the next
                    // level, so ["A","B"] at depth 1 gets none while ["A","B","C"] would.
                    if (partsFolder.DefaultFolder.Count > depth + 1)
                    {
                        // ダミーを追加
                        node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                    }
                }

                // When this level is the folder's last DefaultFolder entry, or it has none, a node
                // for the PartsFolder itself is added under the display node and filled at once
                // with its items.
                if (partsFolder.DefaultFolder.Count == depth + 1 ||
                    partsFolder.DefaultFolder.Count == 0)
                {
                    // The key is path plus FolderID, not the display node's key; the text shows
                    // the counts of referenced property data and parametric data.
                    node = node.Nodes.Add(path + "\\" + partsFolder.FolderID, "", imgIndexFolder, imgIndexFolderOpen);
                    node.Text = "[" + partsFolder.SheetID + "\\" + partsFolder.FolderID + "] プロ(" + partsFolder.PropertyDatasReferrer.Count + ") パラ(" + partsFolder.ParametricDatas.Count + ")";

                    SetFolderImageIndex(partsFolder, node);

                    foreach (string itemID in partsFolder.ItemIDs)
                    {
                        PartsItem item = partsFolder.GetPartsItem(itemID);
                        if (item == null)
                        {
                            continue;
                        }

                        // Item keys join sheet ID, FolderID and ItemID with backslashes,
                        // independent of where the item sits in the folder hierarchy.
                        node.Nodes.Add(folder[0] + "\\" + item.FolderID + "\\" + item.ItemID,
                                        item.ItemName + " [" + item.ItemID +
                                        "] プロ(" + item.PropertyDatasReferrer.Count +
                                        ") パラ(" + item.ParametricValues.Count +
                                        ") データ(" + item.Parts.Count + ")",
                                        imgIndexPartsItem, imgIndexPartsItem);

                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the level below a node whose Name is a full SpotPartsTree path, as
        /// InitPartsRegistTree and this method create them: one child per subtree and one node per
        /// tree item, each item resolved to a PartsFolder whose items are added at once.
        /// </summary>
        private void SetTreeFolderAll(TreeNode node)
        {
            TreeNodeCollection nds = node.Nodes;
            string path = node.Name;
            // A Name that FindTreeByFullName cannot resolve leaves the node empty.
            SpotPartsTree treeFolder = spotPartsTree.FindTreeByFullName(path);
            if (treeFolder == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (SpotPartsTree tp in treeFolder)
            {
                string name = tp.Name;
                // Child keys extend the path with the subtree name, so the child resolves the same
                // way when it expands.
                TreeNode cnode = nds.Add(path + "\\" + name, name, imgIndexFolder, imgIndexFolderOpen);
                // A subtree gets a dummy child if it holds either subtrees or tree items, since
                // both are added when it expands.
                if (tp.Count > 0 || tp.TreeItemCount > 0)
                {
                    // ダミーを追加
                    cnode = cnode.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                }
            }

            //パーツファイル
            int i = 0;
            // Walks the tree items by index; continue inside this do-while jumps to the ++i test,
            // so an unresolved item is skipped without ending the walk.
            if (0 < treeFolder.TreeItemCount)
            {
                do
                {
                    // Each tree item is handed to partsSheets.GetPartsFolder; an item that
                    // resolves to no folder adds nothing.
                    PartsFolder folder = partsSheets.GetPartsFolder(treeFolder.get_TreeItem(i));
                    if (folder == null)
                    {
                        continue;
                    }

                    // Folder nodes use the sheet-and-folder key and get no dummy child, because
                    // their items are added right below.
                    TreeNode protoNode = nds.Add(folder.SheetID + "\\" + folder.FolderID,
                                        folder.ParentSheet.SheetName + " [" + folder.SheetID + "\\" + folder.FolderID +
                                        "] プロ(" + folder.PropertyDatasReferrer.Count +
                                        ") パラ(" + folder.ParametricDatas.Count + ")",
                                        imgIndexPartsFolder, imgIndexPartsFolder);
                    SetFolderImageIndex(folder, protoNode);

                    foreach (string itemID in folder.ItemIDs)
                    {
                        PartsItem item = folder.GetPartsItem(itemID);
                        if (item == null)
                        {
                            continue;
                        }

                        TreeNode itemNode = protoNode.Nodes.Add(item.SheetID + "\\" + item.FolderID + "\\" + item.ItemID,
                                            item.ItemName + " [" + item.ItemID +
                                            "] プロ(" + item.PropertyDatasReferrer.Count +
                                            ") パラ(" + item.ParametricValues.Count +
                                            ") データ(" + item.Parts.Count + ")",
                                            imgIndexPartsItem, imgIndexPartsItem);
                        //参照パーツの表示
                        if (item.IsDesignSymbolClass())     //プロパティで部材を参照している場合があるので確認する
                        {
                            // Items of a design-symbol class can refer to another part through a
                            // property; when that part is found it appears as a "[RefParts]" child
                            // of the item node, one level deep only.
                            PartsID pid = item.GetDesignSymbolRefPartsID();
                            var refItem = partsSheets.GetPartsItem(pid);
                            if (refItem != null)
                            {
                                itemNode.Nodes.Add(refItem.SheetID + "\\" + refItem.FolderID + "\\" + refItem.ItemID,
                                                    "[RefParts] " + refItem.ItemName + " [" + refItem.ItemID +
                                                    "] プロ(" + refItem.PropertyDatasReferrer.Count +
                                                    ") パラ(" + refItem.ParametricValues.Count +
                                                    ") データ(" + refItem.Parts.Count + ")",
                                                    imgIndexPartsItem, imgIndexPartsItem);
                            }
                        }
                    }

                } while (++i < treeFolder.TreeItemCount);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノード(フォルダ)に対応するツリーフォルダの設定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="treeFolder"></param>
        public void SetTreeFolder(TreeNode node, SpotPartsTree treeFolder)
        {
            // Names and labels an existing node with the tree's name only; it adds no children and
            // no dummy child.
            node.Name = treeFolder.Name;
            node.Text = treeFolder.Name;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノードコレクションに対応するツリーフォルダの設定
        /// </summary>
        /// <param name="nodes">ノードコレクション</param>
        /// <param name="treeFolder">ツリーフォルダ</param>
        void SetTreeFolder(TreeNodeCollection nodes, SpotPartsTree treeFolder)
        {
            // Adds one node per child subtree keyed by the plain subtree name; GetFolderPath later
            // joins these names up the parents to find the tree again.
            foreach (SpotPartsTree tp in treeFolder)
            {
                string name = tp.Name;
                TreeNode node = nodes.Add(name, name, imgIndexFolder, imgIndexFolderOpen);
                // Only subtrees with their own subtrees get a dummy child, so a subtree holding
                // only tree items shows as a leaf in these modes.
                if (tp.Count > 0)
                {
                    // ダミーを追加
                    node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                }

                // The item-type icon is set only when the subtree holds tree items; the others
                // keep the plain folder icon given by Add.
                if (tp.TreeItemCount > 0)
                {
                    SetFolderImageIndex(tp, node);
                }
            }

            GC.KeepAlive(this);
        }

        // ユーザー部材フォルダの設定
        private void SetTreeUserParts(TreeNode node)
        {
            // Sheet nodes under リンク切れ and ゴミ箱 are added with image index 0; any other index marks
            // a tree-path node from the 部材配置DLG group, which SetTreeFolderAll fills instead.
            if (node.ImageIndex != 0)
            {
                SetTreeFolderAll(node);
                return;
            }

            // The flag on partsSheets is raised only when the sheet node sits under ゴミ箱, and is
            // reset to false once the nodes are built.
            bool isPartsUserDelete = (node.Parent != null) && (node.Parent.Name == "ゴミ箱");
            partsSheets.debug_isPartsUserDelete = isPartsUserDelete;
            PartsSheet sheet = partsSheets.GetPartsSheet(node.Name);
            if (sheet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (string folderID in sheet.FolderIDs)
            {
                PartsFolder partsFolder = sheet.GetPartsFolder(folderID);
                if (partsFolder == null)
                {
                    continue;
                }

                // Every folder of the sheet is listed flat under the sheet node, without the
                // DefaultFolder hierarchy used in sheet mode.
                TreeNode protoNode = node.Nodes.Add(partsFolder.SheetID + "\\" + partsFolder.FolderID,
                                    partsFolder.ParentSheet.SheetName + " [" + partsFolder.SheetID + "\\" + partsFolder.FolderID +
                                    "] プロ(" + partsFolder.PropertyDatasReferrer.Count +
                                    ") パラ(" + partsFolder.ParametricDatas.Count + ")",
                                    imgIndexPartsFolder, imgIndexPartsFolder);
                SetFolderImageIndex(partsFolder, protoNode);

                foreach (string itemID in partsFolder.ItemIDs)
                {
                    PartsItem item = partsFolder.GetPartsItem(itemID);
                    if (item == null)
                    {
                        continue;
                    }

                    TreeNode itemNode = protoNode.Nodes.Add(item.SheetID + "\\" + item.FolderID + "\\" + item.ItemID,
                                        item.ItemName + " [" + item.ItemID +
                                        "] プロ(" + item.PropertyDatasReferrer.Count +
                                        ") パラ(" + item.ParametricValues.Count +
                                        ") データ(" + item.Parts.Count + ")",
                                        imgIndexPartsItem, imgIndexPartsItem);

                    //参照パーツの表示
                    if (item.IsDesignSymbolClass())     //プロパティで部材を参照している場合があるので確認する
                    {
                        PartsID pid = item.GetDesignSymbolRefPartsID();
                        var partsItem = partsSheets.GetPartsItem(pid);
                        if (partsItem != null)
                        {
                            itemNode.Nodes.Add(partsItem.SheetID + "\\" + partsItem.FolderID + "\\" + partsItem.ItemID,
                                                "[RefParts] " + partsItem.ItemName + " [" + partsItem.ItemID +
                                                "] プロ(" + partsItem.PropertyDatasReferrer.Count +
                                                ") パラ(" + partsItem.ParametricValues.Count +
                                                ") データ(" + partsItem.Parts.Count + ")",
                                                imgIndexPartsItem, imgIndexPartsItem);
                        }
                    }
                }
            }
            // ExpandAll opens the new nodes; none has a "dummy" child, so SetChildNode finds
            // nothing to replace on the way.
            node.ExpandAll();
            partsSheets.debug_isPartsUserDelete = false;
        }

        // キャッシュフォルダの設定
        private void SetTreeCache(TreeNode node)
        {
            // Only root sheet nodes carry image index 0; expanding any other node in this mode
            // builds nothing.
            if (node.ImageIndex != 0)
            {
                GC.KeepAlive(this);
                return;
            }

            PartsSheet sheet = partsSheets.GetPartsSheet(node.Name);
            if (sheet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (string folderID in sheet.FolderIDs)
            {
                PartsFolder partsFolder = sheet.GetPartsFolder(folderID);
                if (partsFolder == null)
                {
                    continue;
                }

                // Builds the same flat folder and item list as SetTreeUserParts, from the sheet
                // whose ID is the node Name.
                TreeNode protoNode = node.Nodes.Add(partsFolder.SheetID + "\\" + partsFolder.FolderID,
                                    partsFolder.ParentSheet.SheetName + " [" + partsFolder.SheetID + "\\" + partsFolder.FolderID +
                                    "] プロ(" + partsFolder.PropertyDatasReferrer.Count +
                                    ") パラ(" + partsFolder.ParametricDatas.Count + ")",
                                    imgIndexPartsFolder, imgIndexPartsFolder);
                SetFolderImageIndex(partsFolder, protoNode);

                foreach (string itemID in partsFolder.ItemIDs)
                {
                    PartsItem item = partsFolder.GetPartsItem(itemID);
                    if (item == null)
                    {
                        continue;
                    }

                    TreeNode itemNode = protoNode.Nodes.Add(item.SheetID + "\\" + item.FolderID + "\\" + item.ItemID,
                                        item.ItemName + " [" + item.ItemID +
                                        "] プロ(" + item.PropertyDatasReferrer.Count +
                                        ") パラ(" + item.ParametricValues.Count +
                                        ") データ(" + item.Parts.Count + ")",
                                        imgIndexPartsItem, imgIndexPartsItem);
                    //参照パーツの表示
                    if (item.IsDesignSymbolClass())     //プロパティで部材を参照している場合があるので確認する
                    {
                        PartsID pid = item.GetDesignSymbolRefPartsID();
                        var partsItem = partsSheets.GetPartsItem(pid);
                        if (partsItem != null)
                        {
                            itemNode.Nodes.Add(partsItem.SheetID + "\\" + partsItem.FolderID + "\\" + partsItem.ItemID,
                                                "[RefParts] " + partsItem.ItemName + " [" + partsItem.ItemID +
                                                "] プロ(" + partsItem.PropertyDatasReferrer.Count +
                                                ") パラ(" + partsItem.ParametricValues.Count +
                                                ") データ(" + partsItem.Parts.Count + ")",
                                                imgIndexPartsItem, imgIndexPartsItem);
                        }
                    }

                }
            }
            // Opens every new folder and item node at once, since none of them waits on a dummy
            // child.
            node.ExpandAll();
            GC.KeepAlive(this);
        }

        #region フォルダのイメージ


        /// <summary>
        /// フォルダアイコンの設定
        /// </summary>
        /// <param name="treeFolder"></param>
        /// <param name="nodeFolder"></param>
        private void SetFolderImageIndex(SpotPartsTree treeFolder, TreeNode nodeFolder)
        {
            // ORs the ItemType of every tree item into one value; with no items it stays 0 and the
            // plain folder icon is chosen.
            int i = 0;
            SpotPartsTreeItem.ItemTypes itemType = 0;
            if (0 < treeFolder.TreeItemCount)
            {
                do
                {
                    itemType |= treeFolder.get_TreeItem(i).ItemType;
                } while (++i < treeFolder.TreeItemCount);
            }
            SetFolderImageIndex(itemType, nodeFolder);
        }

        /// <summary>
        /// フォルダアイコンの設定
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="nodeFolder"></param>
        private void SetFolderImageIndex(PartsFolder folder, TreeNode nodeFolder)
        {
            // Uses the folder's own ItemType; a null folder or node changes nothing.
            if (folder != null && nodeFolder != null)
            {
                SetFolderImageIndex(folder.ItemType, nodeFolder);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フォルダアイコンの設定
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="nodeFolder"></param>
        private void SetFolderImageIndex(SpotPartsTreeItem.ItemTypes itemType, TreeNode nodeFolder)
        {
            // Only one icon pair is chosen, tested in the order Proto, 3DADP, DCM2D, plain folder;
            // a combined type with both 3DADP and DCM2D bits gets the 3D icons.
            if (nodeFolder != null)
            {
                // Bit 12 of the type decides between the User variant and the normal variant of
                // whichever pair is chosen.
                var isPartsUserDelete = ((int)itemType >> 12 & 1) != 0;
                // Proto
                if ((itemType & SpotPartsTreeItem.ItemTypes.Proto_Mask) != 0)
                {
                    if (isPartsUserDelete)
                    {
                        nodeFolder.ImageIndex = imgIndexFolderPrUser;
                        nodeFolder.SelectedImageIndex = imgIndexFolderPrUserOpen;
                    }
                    else
                    {
                        nodeFolder.ImageIndex = imgIndexFolderPr;
                        nodeFolder.SelectedImageIndex = imgIndexFolderPrOpen;
                    }
                }
                // 3DADP
                else if ((itemType & SpotPartsTreeItem.ItemTypes._3DADP_Mask) != 0)
                {
                    if (isPartsUserDelete)
                    {
                        nodeFolder.ImageIndex = imgIndexFolder3DUser;
                        nodeFolder.SelectedImageIndex = imgIndexFolder3DUserOpen;
                    }
                    else
                    {
                        nodeFolder.ImageIndex = imgIndexFolder3D;
                        nodeFolder.SelectedImageIndex = imgIndexFolder3DOpen;
                    }
                }
                // DCM2D
                else if ((itemType & SpotPartsTreeItem.ItemTypes._DCM2D_Mask) != 0)
                {
                    if (isPartsUserDelete)
                    {
                        nodeFolder.ImageIndex = imgIndexFolder2DUser;
                        nodeFolder.SelectedImageIndex = imgIndexFolder2DUserOpen;
                    }
                    else
                    {
                        nodeFolder.ImageIndex = imgIndexFolder2D;
                        nodeFolder.SelectedImageIndex = imgIndexFolder2DOpen;
                    }
                }
                //フォルダ
                else
                {
                    // With no mask bit set but bit 12 set, the 3D User pair is used.
                    if (isPartsUserDelete)
                    {
                        nodeFolder.ImageIndex = imgIndexFolder3DUser;
                        nodeFolder.SelectedImageIndex = imgIndexFolder3DUserOpen;
                    }
                    else
                    {
                        nodeFolder.ImageIndex = imgIndexFolder;
                        nodeFolder.SelectedImageIndex = imgIndexFolderOpen;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// すべてのフォルダアイコンを再設定する
        /// </summary>
        public void ResetFolderImageIndex()
        {
            // In custom mode the single root has an empty Name that is not looked up, so the walk
            // starts at its children; in the other modes it starts at the top nodes.
            if (mode == TreeModes.SpotPartsCustomMode)
            {
                if (Nodes.Count > 0)
                {
                    SpotPartsTree treeFolder = spotPartsTree;
                    ResetFolderImageIndex(Nodes[0].Nodes, treeFolder);
                }
            }
            else
            {
                // InitPartsRegistSheet and InitPartsRegistCache do not set spotPartsTree, so in
                // those modes the walk uses the tree kept from an earlier Init.
                SpotPartsTree treeFolder = spotPartsTree;
                ResetFolderImageIndex(Nodes, treeFolder);
            }
        }

        /// <summary>
        /// すべてのフォルダアイコンを再設定する
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="treeFolder"></param>
        private void ResetFolderImageIndex(TreeNodeCollection nodes, SpotPartsTree treeFolder)
        {
            int i = 0;
            if (0 < nodes.Count)
            {
                do
                {
                    TreeNode node = nodes[i];
                    // Each node's Name is looked up in the tree of its parent level; a node whose
                    // Name finds no tree is skipped together with its children.
                    SpotPartsTree tp = treeFolder.FindTreeByFullName(node.Name);
                    if (tp != null)
                    {
                        SetFolderImageIndex(tp, node);

                        ResetFolderImageIndex(node.Nodes, tp);
                    }
                } while (++i < nodes.Count);
            }
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// パーツパックを含めた複数のディレクトリのツリー表示
        /// </summary>
        private void SetPartsPackSheetsToTree(List<SpotPartsTreeLanguagePack.Item> itemList, bool isSkipBasic)
        {
            // Each enabled pack item adds one root node per *.PartsSheet file in its Sheets
            // folder; when isSkipBasic is true the item with ID "BASICS" is left out.
            foreach (var item in itemList)
            {
                if (isSkipBasic)
                {
                    if (item.ID == "BASICS")
                    {
                        continue;
                    }
                }
                if (item.Enabled == false)
                {
                    continue;
                }
                try
                {
                    // item.Path is joined to "Sheets" by plain concatenation, so it must end with
                    // a separator; any exception, such as a missing folder, skips that item only.
                    string[] fileNames = Directory.GetFiles(item.Path + "Sheets", "*.PartsSheet");

                    for (int i = 0; i < fileNames.Length; ++i) // ルートフォルダ直下のファイル、フォルダで回す処理
                    {
                        string fileName = Path.GetFileNameWithoutExtension(fileNames[i]);

                        // Pack sheets get no display name after the bracketed ID, and the dummy
                        // child lets SetTreeFolderSheet build them on expansion like program
                        // sheets.
                        TreeNode node = Nodes.Add(fileName, "[" + fileName + "]" + "", imgIndexExcel, imgIndexExcel);
                        node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                    }
                }
                catch (Exception)
                {
                }
            }
            GC.KeepAlive(this);
        }
        #region ノードの設定

        /// <summary>
        /// ルートパーツのノード追加
        /// </summary>
        /// <param name="node"></param>
        /// <param name="treeFolder"></param>
        public TreeNode AddTreeFolder(TreeNode node, SpotPartsTree treeFolder)
        {
            // Adds a child keyed and labelled by the tree's name and returns it without a dummy
            // child, so it is not filled lazily unless the caller adds one.
            string name = treeFolder.Name;
            TreeNode cnode = node.Nodes.Add(name, name, imgIndexFolder, imgIndexFolderOpen);
            GC.KeepAlive(this);
            return cnode;
        }

        /// <summary>
        /// 選択されたノードのダミーを入れ替えて、子ノードを追加する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool SetChildNode(TreeNode node)
        {
            //Nodesコレクション数が1(ダミー)か確認
            if (node.Nodes.Count == 1)
            {
                // A node counts as unbuilt only when its sole child has the text "dummy"; a real
                // sole child with that text would be treated the same way.
                var dummy = "dummy";
                //ダミーか確認
                if (node.Nodes[0].Text == dummy)
                {
                    //ダミーノードを削除
                    node.Nodes.Clear();

                    // The dummy child is cleared before building so builders add to an empty
                    // collection; true is returned even when the builder finds nothing, which
                    // leaves the node empty and no longer expandable.
                    switch (mode)
                    {
                        case TreeModes.PartsRegistSheet:
                            SetTreeFolderSheet(node);
                            break;

                        case TreeModes.PartsRegistTree:
                            SetTreeFolderAll(node);
                            break;

                        case TreeModes.PartsRegistUserParts:
                            SetTreeUserParts(node);
                            break;

                        case TreeModes.PartsRegistCache:
                            SetTreeCache(node);
                            break;

                        case TreeModes.SpotParts:
                        case TreeModes.SpotPartsCustomMode:
                            // In both SpotParts modes node Names are plain folder names, so the
                            // full path is rebuilt from the parents before the lookup.
                            string path = GetFolderPath(node);
                            SpotPartsTree treeFolder = spotPartsTree.FindTreeByFullName(path);
                            if (treeFolder != null)
                            {
                                SetTreeFolder(node.Nodes, treeFolder);
                            }
                            break;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// ノードのフルパスを返す
        /// </summary>
        /// <param name="node"></param>
        public string GetFolderPath(TreeNode node)
        {
            // Prepends each Name while walking up, so root "A" > "B" gives "A\B"; in custom mode
            // the loop stops at the root and leaves out its empty Name, giving "A\B" for root >
            // "A" > "B" and "" for the root itself; a null node gives "".
            string path = "";
            if (node != null)
            {
                while (!(mode == TreeModes.SpotPartsCustomMode && node.Parent == null))
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        path = "\\" + path;
                    }
                    path = node.Name + path;
                    node = node.Parent;
                    if (node == null)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return path;
        }
        #endregion

        /// <summary>
        /// イメージリストの設定
        /// </summary>
        public void SetImageList()
        {
            // 部材図面
            List<string> imageNames = new List<string>
            {
                "Cmd.Parts.SpotPartsTreeControl.IndexExcel",
                "Cmd.Parts.SpotPartsTreeControl.IndexSheet",
                "Cmd.Parts.SpotPartsTreeControl.IndexFolder",
                "Cmd.Parts.SpotPartsTreeControl.IndexFolderOpen",
                "Cmd.Parts.SpotPartsTreeControl.IndexPartsItem",
                "Cmd.Parts.SpotPartsTreeControl.IndexDialog",
                "Cmd.Parts.SpotPartsTreeControl.IndexTab",
                "Cmd.Parts.SpotPartsTreeControl.IndexList",
                "Cmd.Parts.SpotPartsTreeControl.IndexPartsFolder",
                "Cmd.Parts.SpotPartsTreeControl.Folder2D",
                "Cmd.Parts.SpotPartsTreeControl.Folder2DOpen",
                "Cmd.Parts.SpotPartsTreeControl.Folder3D",
                "Cmd.Parts.SpotPartsTreeControl.Folder3DOpen",
                "Cmd.Parts.SpotPartsTreeControl.FolderPr",
                "Cmd.Parts.SpotPartsTreeControl.FolderPrOpen",
                "Cmd.Parts.SpotPartsTreeControl.Folder2DUser",
                "Cmd.Parts.SpotPartsTreeControl.Folder2DUserOpen",
                "Cmd.Parts.SpotPartsTreeControl.Folder3DUser",
                "Cmd.Parts.SpotPartsTreeControl.Folder3DUserOpen",
                "Cmd.Parts.SpotPartsTreeControl.FolderPrUser",
                "Cmd.Parts.SpotPartsTreeControl.FolderPrUserOpen",
            };

            // Builds a 16x16 image list from these names; their order fixes the imgIndex constants
            // and the literal indexes 0, 2, 5, 6 and 7 used in the Init methods.
            ImageList = ValleLia.Application.SmallImages.CreateImageList(
                16, 16, imageNames.ToArray());

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材登録ダイアログ系の部材図面ツリーの設定
        /// </summary>
        public void InitPartsRegistSheet(PartsSheets partsSheets)
        {
            // Clears first, so a missing ProgramSheets folder leaves an empty tree while mode and
            // partsSheets keep their earlier values.
            Nodes.Clear();

            if (!Directory.Exists(ValleLia.Application.Directories.Parts.ProgramSheets))
            {
                GC.KeepAlive(this);
                return;
            }

            // Maps a sheet ID to the columns after it in SheetName.csv, read as Shift_JIS; only
            // lines with at least four comma-separated values count, and a later line with the
            // same ID replaces the earlier one.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Any exception while reading is ignored, keeping the entries read so far; with no
            // file every sheet falls back to its item name.
            try
            {
                TextReader csvReader = new StreamReader(ValleLia.Application.Directories.Parts.Develop + "SheetName.csv", System.Text.Encoding.GetEncoding("Shift_JIS"));
                string line = csvReader.ReadLine();
                while (line != null)
                {
                    string[] values = line.Split(',');
                    if (values.Length > 3)
                    {
                        // Only columns 1 to 3 are stored; any further columns on the line are
                        // dropped.
                        dic[values[0]] = values[1] + "," + values[2] + "," + values[3];
                    }
                    line = csvReader.ReadLine();
                }
            }
            catch (Exception)
            {
            }

            this.partsSheets = partsSheets;

            mode = TreeModes.PartsRegistSheet;
            //.Partssheet検索
            string[] fileNames0 = Directory.GetFiles(ValleLia.Application.Directories.Parts.ProgramSheets, "*.PartsSheet");
            // Sheets from the program, common user and common maker folders are listed in that
            // order; a file name present in more than one folder gets one root node per copy.
            string[] fileNames1 = Directory.GetFiles(ValleLia.Application.Directories.Parts.CommonUserParts, "*.PartsSheet");
            string[] fileNames2 = Directory.GetFiles(ValleLia.Application.Directories.Parts.CommonMakerParts, "*.PartsSheet");
            List<string> fileNames = new List<string>();
            fileNames.AddRange(fileNames0);
            fileNames.AddRange(fileNames1);
            fileNames.AddRange(fileNames2);

            foreach (var fileNameItem in fileNames)
            {
                string fileName = Path.GetFileNameWithoutExtension(fileNameItem);
                string displayName = "";
                //ファイルリストにあったら、表示名を変更する
                if (dic.ContainsKey(fileName))
                {
                    string[] dv = dic[fileName].Split(',');
                    if (dv.Length > 2)
                    {
                        // For the line "S1,a,b,Name" the entry is "a,b,Name", which splits into
                        // three values and shows "Name" after "[S1]".
                        displayName = dv[2];
                    }
                }
                else
                {
                    // Without a CSV entry, the name of the item at Folder/Item in that sheet is
                    // shown, or nothing when there is none.
                    var folder = partsSheets.GetPartsItem(fileName, "Folder", "Item");
                    if (folder != null)
                    {
                        displayName = folder.ItemName;
                    }
                }
                // Root keys are bare sheet IDs, which SetTreeFolderSheet reads as depth 0.
                TreeNode node = Nodes.Add(fileName, "[" + fileName + "]" + displayName, imgIndexExcel, imgIndexExcel);
                node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
            }
            // パーツパック対応
            if (ValleLia.Application.SpotPartsTreeLanguagePack.Enabled)
            {
                // パーツパック言語種別ごとに選別して表示する
                var ppLangaugeDir = ValleLia.Application.SpotPartsTreeLanguagePack.Path;
                // Pack sheets are appended for the Japanese list without its BASICS item, then the
                // Chinese and English lists in full.
                if (!string.IsNullOrEmpty(ppLangaugeDir) && Directory.Exists(ppLangaugeDir))
                {
                    SetPartsPackSheetsToTree(ValleLia.Application.SpotPartsTreeLanguagePack.Items_JP, true);
                    SetPartsPackSheetsToTree(ValleLia.Application.SpotPartsTreeLanguagePack.Items_CN, false);
                    SetPartsPackSheetsToTree(ValleLia.Application.SpotPartsTreeLanguagePack.Items_EN, false);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材登録ダイアログ系のツリー系の部材図面ツリーの設定
        /// </summary>
        public void InitPartsRegistTree(PartsSheets partsSheets, SpotPartsTree spotPartsTreeList)
        {
            Nodes.Clear();
            spotPartsTree = spotPartsTreeList;
            this.partsSheets = partsSheets;

            mode = TreeModes.PartsRegistTree;

            // The three group roots use icon 2, the folder image; the levels below use icons 5, 6
            // and 7 from SetImageList.
            TreeNode matsubunSAftSubTreeNode = Nodes.Add("材料サブセット", "材料サブセット", 2, 2);
            TreeNode buzaibichiDialogTreeNode = Nodes.Add("部材配置DLG", "部材配置ダイアログ", 2, 2);
            TreeNode ittekibiyoTreeNode = Nodes.Add("内部データ", "内部データ", 2, 2);

            foreach (SpotPartsTree metalTree in spotPartsTree)
            {
                TreeNode metalNode = null;
                // Each top-level tree goes to the first group whose word its name contains, tested
                // 材料, 部材, データ in that order; a name holding both 材料 and データ lands under 材料サブセット.
                if (metalTree.Name.IndexOf("材料") >= 0)
                {
                    metalNode = matsubunSAftSubTreeNode.Nodes.Add(metalTree.Name, metalTree.Name, 5, 5);
                }
                else if (metalTree.Name.IndexOf("部材") >= 0)
                {
                    metalNode = buzaibichiDialogTreeNode.Nodes.Add(metalTree.Name, metalTree.Name, 5, 5);
                }
                else if (metalTree.Name.IndexOf("データ") >= 0)
                {
                    metalNode = ittekibiyoTreeNode.Nodes.Add(metalTree.Name, metalTree.Name, 5, 5);
                }
                // A tree whose name matches none of the three groups leaves metalNode null and
                // is not shown.
                if (metalNode == null)
                {
                    continue;
                }
                foreach (SpotPartsTree furmTree in metalTree)
                {
                    // Second and third level keys are the tree names joined with backslashes, the
                    // full path that SetTreeFolderAll resolves later.
                    TreeNode furmNode = metalNode.Nodes.Add(metalTree.Name + "\\" + furmTree.Name, furmTree.Name, 6, 6);
                    foreach (SpotPartsTree partsTree in furmTree)
                    {
                        TreeNode partsNode = furmNode.Nodes.Add(metalTree.Name + "\\" + furmTree.Name + "\\" + partsTree.Name, partsTree.Name, 7, 7);

                        // Only third-level nodes are lazy; the first two levels are built here in
                        // full, and second-level nodes are expanded right away.
                        partsNode.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                    }
                    furmNode.Expand();
                }
            }

            matsubunSAftSubTreeNode.Expand();
            buzaibichiDialogTreeNode.Expand();
            ittekibiyoTreeNode.Expand();

            // TopNode is the first visible node, which right after this rebuild is the 材料サブセット
            // group.
            SelectedNode = TopNode;
        }

        /// <summary>
        /// 部材登録ダイアログ系のユーザー部材ツリーの設定
        /// </summary>
        public void InitPartsRegistUserParts(PartsSheets partsSheets, SpotPartsTree spotPartsTreeList, String sheetFolderPath)
        {
            // If sheetFolderPath does not exist the tree is left empty and mode, partsSheets and
            // spotPartsTree keep their earlier values.
            Nodes.Clear();

            if (!Directory.Exists(sheetFolderPath))
            {
                GC.KeepAlive(this);
                return;
            }
            spotPartsTree = spotPartsTreeList;
            this.partsSheets = partsSheets;

            mode = TreeModes.PartsRegistUserParts;

            // Every top-level tree goes under the single 部材配置DLG group, with none of the name
            // filtering done in InitPartsRegistTree.
            TreeNode buzaibichiDialogTreeNode = Nodes.Add("部材配置DLG", "部材配置ダイアログ", 2, 2);

            foreach (SpotPartsTree metalTree in spotPartsTree)
            {
                TreeNode metalNode = buzaibichiDialogTreeNode.Nodes.Add(metalTree.Name, metalTree.Name, 5, 5);
                foreach (SpotPartsTree furmTree in metalTree)
                {
                    TreeNode furmNode = metalNode.Nodes.Add(metalTree.Name + "\\" + furmTree.Name, furmTree.Name, 6, 6);
                    foreach (SpotPartsTree partsTree in furmTree)
                    {
                        TreeNode partsNode = furmNode.Nodes.Add(metalTree.Name + "\\" + furmTree.Name + "\\" + partsTree.Name, partsTree.Name, 7, 7);

                        partsNode.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                    }
                    furmNode.Expand();
                }
            }

            buzaibichiDialogTreeNode.Expand();

            // The roots end up in the order 部材配置DLG, リンク切れ, ゴミ箱.
            TreeNode itteJtgiUserSheetsTreeNode = Nodes.Add("リンク切れ", "リンク切れ", 2, 2);

            string[] fileNames = Directory.GetFiles(sheetFolderPath, "*.PartsSheet");
            for (int i = 0; i < fileNames.Length; ++i) // ルートフォルダ直下のファイル、フォルダで回す処理
            {
                string filePath = fileNames[i];

                string fileName = Path.GetFileNameWithoutExtension(filePath);

                // A user sheet is listed only when the key "GUID\<name>\Folder" is not found in
                // the tree items chosen in the constructor; its label adds the file's last write
                // time.
                if (spotPartsTreeItems.FindParts("GUID\\" + fileName + "\\Folder") == null)
                {
                    DateTime writeTime = new FileInfo(filePath).LastWriteTime;
                    // Image index 0 is what makes SetTreeUserParts read these nodes as sheets.
                    TreeNode node = itteJtgiUserSheetsTreeNode.Nodes.Add(fileName, "[" + fileName + "]" + "  " + writeTime.ToString("yyyy/MM/dd HH:mm:ss"), 0, 0);
                    node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
                }
            }

            //ゴミ箱内のシートはDeleteディレクトリ

            string[] fileNamesD;
            // Deleted sheets live in a Delete folder joined to sheetFolderPath by plain
            // concatenation, so that path must end with a separator; with no such folder the ゴミ箱
            // node is still added, empty.
            if (Directory.Exists(sheetFolderPath + "Delete"))
            {
                fileNamesD = Directory.GetFiles(sheetFolderPath + "Delete", "*.PartsSheet");
            }
            else
            {
                fileNamesD = new string[0];
            }

            TreeNode deleteUserSheetsTreeNode = Nodes.Add("ゴミ箱", "ゴミ箱", 2, 2);

            for (int i = 0; i < fileNamesD.Length; ++i) // ルートフォルダ直下のファイル、フォルダで回す処理
            {
                string filePath = fileNamesD[i];

                string fileName = Path.GetFileNameWithoutExtension(filePath);

                DateTime writeTime = new FileInfo(filePath).LastWriteTime;
                // Every deleted sheet is listed with no link check; the parent Name ゴミ箱 is what
                // SetTreeUserParts tests to set its flag.
                TreeNode node = deleteUserSheetsTreeNode.Nodes.Add(fileName, "[" + fileName + "]" + "\u3000" + writeTime.ToString("yyyy/MM/dd HH:mm:ss"), 0, 0);
                node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材登録ダイアログ系のキャッシュツリーの設定
        /// </summary>
        public void InitPartsRegistCache(PartsSheets partsSheets)
        {
            Nodes.Clear();
            this.partsSheets = partsSheets;

            mode = TreeModes.PartsRegistCache;

            // Adds one root per sheet ID known to partsSheets, keyed by the returned sheet's own
            // SheetID.
            foreach (string sheetID in partsSheets.SheetIDs)
            {
                PartsSheet sheet = partsSheets.GetPartsSheet(sheetID);
                TreeNode node;
                // For sheets needing revision the revision ID is shown, with a ※ mark when the
                // returned sheet's ID equals the requested one.
                if (sheet.IsNeedRevision())
                {
                    if (sheet.SheetID == sheetID)
                    {
                        //新バージョンの図面
                        node = Nodes.Add(sheet.SheetID, "[" + sheet.SheetID + " : ※" + sheet.SheetRevisionID + "]" + sheet.SheetName, 0, 0);
                    }
                    else
                    {
                        //古いバージョンの図面
                        node = Nodes.Add(sheet.SheetID, "[" + sheet.SheetID + " : " + sheet.SheetRevisionID + "]" + sheet.SheetName, 0, 0);
                    }
                }
                else
                {
                    //通常の図面
                    node = Nodes.Add(sheet.SheetID, "[" + sheet.SheetID + "]" + sheet.SheetName, 0, 0);
                }
                // The dummy child defers the sheet's folders and items to SetTreeCache on first
                // expansion.
                node.Nodes.Add("dummy", "dummy", imgIndexFolder, imgIndexFolderOpen);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 特化部材の部材図面ツリーの設定
        /// </summary>
        public void InitSpotParts(PartsSheets partsSheets, SpotPartsTree spotPartsTreeList)
        {
            spotPartsTree = spotPartsTreeList;
            this.partsSheets = partsSheets;

            mode = TreeModes.SpotParts;

            Nodes.Clear();

            SpotPartsTree treeFolder = spotPartsTree;
            if (treeFolder != null)
            {
                // Top nodes are the tree's direct subtrees with plain names; deeper levels are
                // added by SetChildNode through GetFolderPath.
                SetTreeFolder(Nodes, treeFolder);
            }
        }

        /// <summary>
        /// カスタム用の部材図面ツリーの設定
        /// 初期状態で一つノードを見せたい要件のため
        /// </summary>
        public void InitSpotPartsCustomMode(PartsSheets partsSheets, SpotPartsTree spotPartsTreeList)
        {
            spotPartsTree = spotPartsTreeList;
            this.partsSheets = partsSheets;

            mode = TreeModes.SpotPartsCustomMode;

            Nodes.Clear();

            // A single root with an empty Name and the tree's name as text holds the subtrees;
            // that empty Name is what GetFolderPath, ResetFolderImageIndex and SelectTreeNode skip
            // in this mode.
            TreeNode node = Nodes.Add("", spotPartsTree.Name, 7, 7);
            SpotPartsTree treeFolder = spotPartsTree;
            if (treeFolder != null)
            {
                SetTreeFolder(node.Nodes, treeFolder);
            }
            // The first subtree is selected when there is one, otherwise the root itself.
            if (node.Nodes.Count > 0)
            {
                SelectedNode = node.Nodes[0];
            }
            else
            {
                SelectedNode = node;
            }
            node.Expand();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パスを指定してツリーを選択する。
        /// </summary>
        public void SelectTreeNode(SpotPartsTree spotPartsTreeFolder)
        {
            if (spotPartsTreeFolder != null)
            {
                // FolderPath is walked one name per level, matching node Names as InitSpotParts
                // and SetTreeFolder create them.
                string[] paths = spotPartsTreeFolder.FolderPath.Split('\\');

                TreeNodeCollection nodes = Nodes;
                //ダイアログで開く場合
                if (mode == TreeModes.SpotPartsCustomMode && nodes.Count > 0)
                {
                    // In custom mode the walk starts under the root found by its empty Name.
                    var findedNodes = nodes.Find("", false);
                    if (findedNodes != null && findedNodes.Length > 0)
                    {
                        nodes = findedNodes[0].Nodes;
                    }
                }

                TreeNode node = null;
                for (int i = 0; i < paths.Length; ++i)
                {
                    string folder = paths[i];

                    // Find with false searches only the current level; the first missing name ends
                    // the walk, so for "A\B\C" with no C node B is selected, and with no A the
                    // selection becomes null.
                    var findedNodes = nodes.Find(folder, false);
                    if (findedNodes == null || findedNodes.Length <= 0)
                    {
                        break;
                    }

                    node = findedNodes[0];
                    // SetChildNode replaces the dummy child so that the next level exists before
                    // it is searched.
                    SetChildNode(node);
                    nodes = node.Nodes;
                }
                SelectedNode = node;

                if (SelectedNode != null) SelectedNode.Expand();
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region ツリー構造
        /// <summary>
        /// 選択ノードの存在(再構成による一時未設定状態への措置)
        /// </summary>
        public void PartsSelectedNode()
        {
            // After a rebuild the selection may be empty; the first root is then taken, and any
            // selected node is followed down through first children until a node with no children
            // is reached.
            if (SelectedNode == null && Nodes.Count > 0)
            {
                SelectedNode = Nodes[0];
            }
            if (SelectedNode != null)
            {
                while (SelectedNode.Nodes.Count > 0)
                {
                    SelectedNode = SelectedNode.Nodes[0];
                    if (SelectedNode == null)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フォルダの巡回ループ制御(左矢印%を押したときに移動するノードの特定)
        /// </summary>
        public void PartsFolderBack()
        {
            if (SelectedNode != null)
            {
                TreeNode parentNode;

                #region 子ノードのない前兄弟ノードの探索
                if (SelectedNode != null)
                {
                    // Climbs until the selected node has both children and a previous sibling,
                    // stopping at a root; a leaf item therefore moves up to its folder.
                    while (SelectedNode.PrevNode == null || SelectedNode.Nodes.Count == 0)
                    {
                        parentNode = SelectedNode.Parent;
                        if (parentNode == null)
                        {
                            break;
                        }
                        SelectedNode = parentNode;
                        if (SelectedNode == null)
                        {
                            break;
                        }
                    }
                }
                #endregion

                if (SelectedNode != null)
                {
                    // Steps to the previous sibling, descends to its deepest last node and takes
                    // that node's parent, the last folder holding leaves.
                    TreeNode prevNode = SelectedNode.PrevNode;
                    if (prevNode != null)
                    {
                        SelectedNode = prevNode;
                        if (SelectedNode.Nodes.Count > 0)
                        {
                            #region 子ノードの最下位の探索
                            // 末裔のノードを探しにいく
                            do
                            {
                                int count = SelectedNode.Nodes.Count;
                                // Always takes the last child, so the descent ends at the
                                // bottom-most last node.
                                SelectedNode = SelectedNode.Nodes[count - 1];
                            } while (SelectedNode.Nodes.Count > 0);
                            #endregion
                        }

                        #region 親ノードの探索
                        TreeNode parentNode1 = SelectedNode.Parent;
                        if (parentNode1 != null)
                        {
                            SelectedNode = parentNode1;
                        }
                        #endregion
                    }
                }
            }

            // From item i under folder F2 whose previous sibling F1 holds i1 to i3, the climb
            // stops at F2, the descent reaches i3, its parent F1 is selected and this call then
            // selects i1; when the climb reaches the first root, the first leaf under that root is
            // selected.
            PartsSelectedNode();
        }

        /// <summary>
        /// フォルダの巡回(右矢印%を押したときに移動するノードの特定)
        /// </summary>
        public void PartsFolderNext()
        {
            if (SelectedNode != null)
            {
                #region 子ノードのない次兄弟ノードの探索
                if (SelectedNode != null)
                {
                    // Climbs until the selected node has both children and a next sibling,
                    // stopping at a root.
                    while (SelectedNode.NextNode == null || SelectedNode.Nodes.Count == 0)
                    {
                        TreeNode parentNode = SelectedNode.Parent;
                        if (parentNode == null)
                        {
                            break;
                        }
                        SelectedNode = parentNode;
                        if (SelectedNode == null)
                        {
                            break;
                        }
                    }
                }
                #endregion

                if (SelectedNode != null)
                {
                    TreeNode nextNode = SelectedNode.NextNode;
                    if (nextNode != null)
                    {
                        SelectedNode = nextNode;
                    }
                }
            }

            // The next sibling is entered and this call descends to its first leaf, so from an
            // item under F1 the first item of F2 is selected; at the last root the first leaf of
            // that root is selected.
            PartsSelectedNode();
        }

        /// <summary>
        /// 部材等の巡回(左矢印&を押したときに移動するノードの特定)
        /// </summary>
        public void PartsItemBack()
        {
            // Moves only between sibling leaves; from a node with children or from the first item
            // the selection stays, and the following call makes sure a leaf is selected.
            if (SelectedNode != null && SelectedNode.Nodes.Count == 0 && SelectedNode.PrevNode != null)
            {
                SelectedNode = SelectedNode.PrevNode;
            }

            PartsSelectedNode();
        }

        /// <summary>
        /// 部材等の巡回(右矢印&を押したときに移動するノードの特定)
        /// </summary>
        public void PartsItemNext()
        {
            // Mirrors PartsItemBack toward the next leaf sibling; at the last item the selection
            // stays.
            if (SelectedNode != null && SelectedNode.Nodes.Count == 0 && SelectedNode.NextNode != null)
            {
                SelectedNode = SelectedNode.NextNode;
            }

            PartsSelectedNode();
        }
        #endregion
    }
}
