/*
 * Manages the parts tree view and the parts list box. It turns tree nodes into parts trees,
 * folders and tree items, and fills the list from a parts folder. It also picks which list entry
 * to select and draws the two preview bitmaps. Tree nodes are told apart by name: an empty name is
 * the tree-list root, a "GUID" prefix is an item, and anything else is a folder. SetTreeFolder
 * rebuilds the tree with Arg.DataChangeing raised, so DrawPreviewImage does nothing until the
 * rebuild ends. It then runs treeView_AfterSelect once. SetListView decides which list entry
 * should become selected, and SelectedPartsItemReset blanks every detail control and each tab
 * page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Resolves a node to its parts folder by looking up the node's folder path in
        /// Arg.SelectTreeList. Returns null for a null node, for the root (empty name), or when no
        /// tree list is loaded. Unlike GetSelectTreeListOrFolder, the root gives null here rather
        /// than the tree list itself.
        /// </summary>
        private SpotPartsTree GetSelectTreeFolder(TreeNode node)
        {
            if (node == null)
                return null;

            // Item nodes carry a "GUID"-prefixed name and sit under their folder, so the lookup
            // moves up to the parent folder node.
            string guidStr = "GUID";
            if (node.Name.StartsWith(guidStr))
            {
                node = node.Parent;
            }

            if (!String.IsNullOrEmpty(node.Name) && this.Arg.SelectTreeList != null)
            {
                SpotPartsTree tree = this.Arg.SelectTreeList.FindTreeByFullName(this.treeView.GetFolderPath(node));
                GC.KeepAlive(this);
                return tree;
            }
            return null;
        }


        /// <summary>
        /// Same lookup applied to the node currently selected in the tree view; null when nothing
        /// is selected.
        /// </summary>
        public SpotPartsTree GetSelectTreeFolder()
        {
            SpotPartsTree tree = GetSelectTreeFolder( this.treeView.SelectedNode);
            return tree;
        }

        /// <summary>
        /// Selects the node for changeTree and then the first list entry, if there is one. The two
        /// size checkboxes are read before selecting and written back afterwards. Whatever the
        /// selection and list refresh do to them in between, they end up as the user left them.
        /// </summary>
        public void SetTreeAndListParts(SpotPartsTree changeTree)
        {
            bool checkSize = this.checkBoxChangeSize.Checked;
            bool editCheckSize = this.checkBoxChangeSizeForEdit.Checked;
            this.treeView.SelectTreeNode(changeTree);
            if (this.listBoxPartsItem.Items.Count > 0)
                this.listBoxPartsItem.SelectedIndex = 0;
            this.checkBoxChangeSize.Checked = checkSize;
            this.checkBoxChangeSizeForEdit.Checked = editCheckSize;

            GC.KeepAlive(this);
        }





        /// <summary>
        /// Builds the parameter set for one parts item. A null item yields an empty
        /// SettingsProvider rather than null. All of the item's parametric values are copied first.
        /// For parametric items, some entries are then replaced by remembered values.
        /// </summary>
        public SettingsProvider GetSpotPartsParametersOfSpecifiedPartsItem(PartsItem partsItem)
        {
            SettingsProvider selectCompParams = new SettingsProvider();
            if (partsItem != null)
            {
                foreach (string key in partsItem.ParametricValues.Keys)
                {
                    selectCompParams[key] = partsItem.ParametricValues.GetValue(key);
                }

                // Only folder parametric data typed ItemID is revisited. Its value names a key in
                // the item's values, and that entry is replaced by Arg.GetPreviousValue, called
                // with the item's FullID and the key prefixed by "Prm." and the current value
                // passed in. For example, a key "W" is looked up as "Prm.W". Entries whose key or
                // current value is empty keep the copied value.
                if (partsItem.IsParametric)
                {
                    PartsFolder partsFolder = partsItem.ParentFolder;
                    foreach (string name in partsFolder.ParametricDatas.Keys)
                    {
                        if (partsFolder.ParametricDatas.GetType(name) == PartsDataTypes.ItemID)
                        {
                            string key = partsFolder.ParametricDatas.GetValue(name);
                            string val = partsItem.ParametricValues.GetValue(key);
                            if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(val))
                            {
                                string editParamStr = "Prm.";
                                selectCompParams[key] = this.Arg.GetPreviousValue(partsItem.FullID, editParamStr + key, val);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return selectCompParams;
        }


        /// <summary>
        /// Collects every control that implements ISpotPartsCtrlTreeTabPage, in tab order. Only the
        /// direct children of each tab page are checked; controls nested deeper are not found.
        /// </summary>
        public ISpotPartsCtrlTreeTabPage[] GetSpotPartsCtrlTreeTabPages()
        {
            List<ISpotPartsCtrlTreeTabPage> list = new List<ISpotPartsCtrlTreeTabPage>();
            foreach (TabPage tabpage in this.tabControlView.TabPages)
            {
                foreach (Control control in tabpage.Controls)
                {
                    ISpotPartsCtrlTreeTabPage tab = control as ISpotPartsCtrlTreeTabPage;
                    if (tab != null)
                    {
                        list.Add(tab);
                    }
                }
            }
            ISpotPartsCtrlTreeTabPage[] ret = list.ToArray();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Redraws both preview pictures. Both images are cleared first, so nothing stale stays on
        /// screen. A redraw happens only when Arg exists, no data change is in progress, sizeSet is
        /// true, the preview tab is the one shown, and a parts item is selected.
        /// </summary>
        private void DrawPreviewImage()
        {

            if (this.Arg != null && !this.Arg.DataChangeing)
            {
                this.pictureBoxImg1.Image = null;
                this.pictureBoxImg2.Image = null;
                if (this.sizeSet)
                {
                    if (this.tabControlView.SelectedTab == this.tabPagePreview)
                    {



                        PartsItem partsItem = GetPartsItem();
                        if (partsItem != null)
                        {
                            // In edit mode this may swap in the current revision of the item from
                            // the selected folder before drawing.
                            partsItem = GetNowRevisionParts(partsItem);

                            // Both previews share this combined matrix: the user rotation applied
                            // with the default matrix. After ResetMatrix it is just the default.
                            Matrix matrix = this.Arg.RotateMatrix * this.defaulMatrix;
                            SettingsProvider selectCompParams = GetSpotPartsParametersPreview();

                            // 見込図の描画
                            this.panelImg1.Visible = true;
                            // A real item is being drawn, so the mixed-selection labels shown by
                            // SetListView_MixiedSelect are hidden again.
                            this.mixiedSelectionLabel1.Visible = false;
                            this.pictureBoxImg2.Visible = true;
                            this.mixiedSelectionLabel2.Visible = false;

                            PreviewBitmapArg bitmapArg1 = new PreviewBitmapArg();
                            bitmapArg1.View = new ValleLia.Math.View(0, 0, 0);
                            bitmapArg1.ViewScale = 0;
                            // Each bitmap is 2 pixels narrower and shorter than its picture box; a
                            // 200×150 box gives a 198×148 bitmap.
                            bitmapArg1.BitmapSize = new Size(pictureBoxImg1.Size.Width - 2, pictureBoxImg1.Size.Height - 2);
                            bitmapArg1.BackColor = pictureBoxImg1.BackColor;
                            bitmapArg1.Hidden = this.checkBoxHidden.Checked;
                            bitmapArg1.ShowBasepoint = true;

                            PreviewBitmapPartsItemArg partsItemArg1 = new PreviewBitmapPartsItemArg();
                            partsItemArg1.Matrix = matrix;
                            partsItemArg1.Params = selectCompParams;
                            partsItemArg1.Paint = true;
                            // The first preview is drawn single-line only when the command's
                            // single type is Single.
                            partsItemArg1.Single = GetSingleType() == SpotPartsCommandArg.SingleTypes.Single;
                            partsItemArg1.ShowNo = false;

                            this.pictureBoxImg1.Image = Arg.Command.CreatePreviewBitmap(partsItem, bitmapArg1, partsItemArg1);

                            // 比較図の描画
                            ValleLia.Math.View view2 = new ValleLia.Math.View(30, 70, 0);
                            // The second preview starts from view (30, 70, 0). The selected view
                            // entry's value, written as "direction,elevation", then replaces the
                            // first two figures. A value "45,30" gives Direction 45 and Elevation
                            // 30.
                            bool singleLine = false;
                            ValueListItem viewItem = this.comboBoxView.Items[this.comboBoxView.SelectedIndex] as ValueListItem;
                            if (viewItem != null)
                            {
                                string[] sa = viewItem.Value.Split(',');
                                view2.Direction = StringConvert.ToDouble(sa[0]);
                                view2.Elevation = StringConvert.ToDouble(sa[1]);
                                // A view entry whose name is exactly "単線" forces the second
                                // preview into single-line drawing, whatever the single type.
                                singleLine = viewItem.Name == "単線";
                            }

                            PreviewBitmapArg bitmapArg2 = new PreviewBitmapArg();
                            bitmapArg2.View = view2;
                            bitmapArg2.ViewScale = 0;
                            bitmapArg2.BitmapSize = new Size(pictureBoxImg2.Size.Width - 2, pictureBoxImg2.Size.Height - 2);
                            bitmapArg2.BackColor = pictureBoxImg2.BackColor;
                            bitmapArg2.Hidden = this.checkBoxHidden.Checked;
                            bitmapArg2.ShowBasepoint = true;

                            PreviewBitmapPartsItemArg partsItemArg2 = new PreviewBitmapPartsItemArg();
                            partsItemArg2.Matrix = matrix;
                            partsItemArg2.Params = selectCompParams;
                            partsItemArg2.Paint = true;
                            partsItemArg2.Single = singleLine || GetSingleType() == SpotPartsCommandArg.SingleTypes.Single;
                            partsItemArg2.ShowNo = false;

                            this.pictureBoxImg2.Image = Arg.Command.CreatePreviewBitmap(partsItem, bitmapArg2, partsItemArg2);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }



        /// <summary>
        /// Returns the item to preview or use. It returns the folder's own item with the same
        /// ItemID only when all of these hold: edit mode, a folder is selected, the item reports it
        /// needs revision, Arg.EditEqualsRevisionID is false, the folder is on the same sheet, and
        /// the folder contains that ItemID. In every other case the given item comes back
        /// unchanged.
        /// </summary>
        private PartsItem GetNowRevisionParts(PartsItem partsItem)
        {
            if (this.Arg.IsEdit && this.Arg.SelectPartsFolder != null && partsItem.IsNeedRevision())
            {
                if (!this.Arg.EditEqualsRevisionID)
                {
                    if (this.Arg.SelectPartsFolder.SheetID == partsItem.SheetID &&
                        this.Arg.SelectPartsFolder.ContainsItem(partsItem.ItemID))
                    {
                        PartsItem item = this.Arg.SelectPartsFolder.GetPartsItem(partsItem.ItemID);
                        GC.KeepAlive(this);
                        return item;
                    }
                }
            }

            GC.KeepAlive(this);
            return partsItem;
        }



        /// <summary>
        /// Puts the user rotation back to identity and recomputes the default matrix.
        /// DrawPreviewImage then draws with the default orientation only.
        /// </summary>
        private void ResetMatrix()
        {

            Arg.RotateMatrix = Matrix.Identity;

            Matrix matrix = GetDefaultMatrix();
            this.defaulMatrix = matrix;
        }

        /// <summary>
        /// Copies the value picked in the calculate dialog into calculateCell. An empty or null
        /// value leaves the cell untouched.
        /// </summary>
        private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            if (String.IsNullOrEmpty(e.Value))
                return;

            this.calculateCell.Value = e.Value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Blanks every detail control, disables editing, and clears the preview, property, chain
        /// and parameter grids, the light panel and each tab page. isReset is true only while this
        /// runs.
        /// </summary>
        private void SelectedPartsItemReset()
        {
            this.isReset = true;
            this.splitContainerPolyName.Panel2Collapsed = true;
            // The item context menu is attached only outside edit mode. In edit mode the list
            // keeps whatever menu it already had.
            if (!Arg.IsEdit)
            {
                this.listBoxPartsItem.ContextMenuStrip = this.contextMenuStripItem;
            }

            this.labelFullID.Text = "";
            this.tabControlView.Enabled = false;
            this.buttonSymbolRatio.Visible = false;
            this.splitContainerParamChain.Panel2Collapsed = true;
            this.pictureBoxParam.Image = null;
            this.dataGridViewParam.Rows.Clear();


            this.panelImg1.Visible = false;
            this.pictureBoxImg1.Image = null;
            this.pictureBoxImg2.Image = null;
            this.pictureBoxImg2.Visible = false;
            // Parts code and sub-code texts are kept in edit mode and blanked otherwise. Both
            // boxes are disabled in either mode.
            if (!Arg.IsEdit)
            {
                this.textBoxPartsCode.Text = "";
                this.textBoxPartsSubCode.Text = "";
            }
            this.labelStem.Text = "";

            this.textBoxPartsCode.Enabled = false;
            this.textBoxPartsSubCode.Enabled = false;

            this.dataGridViewProperty.Rows.Clear();
            this.dataGridViewChain.Rows.Clear();
            this.textBoxGroupType.Text = "";
            this.comboBoxGroupType.Text = "";
            this.radioButtonNonAggregate.Checked = false;
            this.radioButtonAggregate.Checked = false;
            this.comboBoxGroup1.Text = "";
            this.comboBoxGroup2.Text = "";
            this.comboBoxGroup3.Text = "";
            this.labelPartsName.Text = "";
            this.labelPartsNo.Text = "";
            this.textBoxPartsName.Text = "";
            this.textBoxPartsNo.Text = "";
            this.textBoxPartsName.Enabled = false;
            this.textBoxPartsNo.Enabled = false;


            this.buttonParamAdd.Enabled = false;
            this.buttonParamEdit.Enabled = false;
            this.buttonItemDataReset.Enabled = false;

            this.lightPanel.Clear();

            // Each tab page is reset as well, so no page keeps data from the previous item.
            ISpotPartsCtrlTreeTabPage[] pages = GetSpotPartsCtrlTreeTabPages();
            for (int i = 0; i < pages.Length; i++)
                pages[i].SelectedPartsItemReset();
            this.isReset = false;
        }

        /// <summary>
        /// Like GetSelectTreeFolder, but a root node (empty name) returns Arg.SelectTreeList itself
        /// instead of null. An item node is still resolved through its parent folder.
        /// </summary>
        private SpotPartsTree GetSelectTreeListOrFolder(TreeNode node)
        {
            if (node == null)
                return null;

            string guidStr = "GUID";
            if (node.Name.StartsWith(guidStr))
            {
                node = node.Parent;
            }

            if (String.IsNullOrEmpty(node.Name))
            {
                GC.KeepAlive(this);
                return this.Arg.SelectTreeList;
            }
            SpotPartsTree tree = this.Arg.SelectTreeList.FindTreeByFullName(this.treeView.GetFolderPath(node));
            GC.KeepAlive(this);
            return tree;
        }

        private SpotPartsTree GetSelectTreeListOrFolder()
        {
            SpotPartsTree tree = GetSelectTreeListOrFolder(this.treeView.SelectedNode);
            return tree;
        }

        /// <summary>
        /// Finds the tree node for the item's folder. It checks only the selected node and that
        /// node's direct children, matching node names against FolderFullID. It returns null when
        /// nothing matches or when either input is null.
        /// </summary>
        private TreeNode GetSelectTreeNode(PartsItem partsItem)
        {
            TreeNode node = null;
            if (this.treeView.SelectedNode != null && partsItem != null)
            {
                if (this.treeView.SelectedNode.Name == partsItem.FolderFullID)
                {
                    node = this.treeView.SelectedNode;
                }
                else
                {
                    foreach (TreeNode n in this.treeView.SelectedNode.Nodes)
                    {
                        if (n.Name == partsItem.FolderFullID)
                        {
                            node = n;
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return node;
        }

        /// <summary>
        /// Looks up the tree item named by the item's FolderFullID inside the currently selected
        /// folder. It is null if the item, the folder or the match is missing.
        /// </summary>
        private SpotPartsTreeItem GetSelectTreeItem(PartsItem partsItem)
        {
            if (partsItem == null)
                return null;

            SpotPartsTree tree = GetSelectTreeFolder();
            if (tree == null)
                return null;

            SpotPartsTreeItem item = tree.FindTreeItem(partsItem.FolderFullID);
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Node-based variant: resolves the node's folder, then finds the tree item by the node's
        /// own name. An item node therefore resolves through its parent folder, using the GUID name
        /// as the key.
        /// </summary>
        private SpotPartsTreeItem GetSelectTreeItem(TreeNode node)
        {
            if (node == null)
                return null;

            SpotPartsTree tree = GetSelectTreeFolder(node);
            if (tree == null)
                return null;

            SpotPartsTreeItem item = tree.FindTreeItem(node.Name);
            GC.KeepAlive(this);
            return item;
        }

        private SpotPartsTreeItem GetSelectTreeItem()
        {
            SpotPartsTreeItem item = GetSelectTreeItem(this.treeView.SelectedNode);
            return item;
        }



        /// <summary>
        /// Classifies a node by name: null gives None, an empty name gives TreeList, a "GUID"
        /// prefix gives TreeItem, and any other name gives TreeFolder.
        /// </summary>
        private Types GetType(TreeNode node)
        {
            Types type = Types.None;
            if (node != null)
            {
                if (node.Name == "")
                    type = Types.TreeList;
                else if (node.Name.StartsWith("GUID"))
                    type = Types.TreeItem;
                else
                    type = Types.TreeFolder;
            }
            GC.KeepAlive(this);
            return type;
        }

        /// <summary>
        /// Returns the selected list entry. It is null when nothing is selected or when the entry
        /// has no PartsItem, which is the case for the mixed-selection placeholder.
        /// </summary>
        private SpotPartsCtrlTree.ListPartsItem GetListPartsItem()
        {
            if (this.listBoxPartsItem.SelectedIndex >= 0)
            {
                ListPartsItem itemObj = this.listBoxPartsItem.Items[this.listBoxPartsItem.SelectedIndex] as ListPartsItem;
                if (itemObj.PartsItem == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return itemObj;
            }
            return null;
        }

        /// <summary>
        /// Sizes list columns to the widest entry, capped at DpiHelper.ToDevice(1000). A wider
        /// entry gets exactly the capped width.
        /// </summary>
        private void SetListBoxMultiColumn()
        {
            this.listBoxPartsItem.CreateGraphics();
            this.listBoxPartsItem.Font.ToString();

            int width = this.listBoxPartsItem.GetMaxItemWidth();
            width = width > DpiHelper.ToDevice(1000) ? DpiHelper.ToDevice(1000) : width;
            this.listBoxPartsItem.ColumnWidth = width;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the tree for treeFolder and selects it. Arg.DataChangeing stays true until the
        /// end, so previews are not drawn mid-rebuild. treeView_AfterSelect is then invoked
        /// directly with null arguments to refresh the list and details once.
        /// </summary>
        private void SetTreeFolder(SpotPartsTree treeFolder)
        {
            this.Arg.DataChangeing = true;
            bool cleared = false;

            // スクリプトによりデータが読み込まれていない場合は単にクリアして終わり
            if (this.Arg.IsScript)
            {
                // In script mode, a missing folder or an empty FolderPath means there is nothing
                // to show, so the tree is emptied and the edit panel collapsed.
                if (treeFolder == null || String.IsNullOrEmpty(treeFolder.FolderPath))
                {
                    this.splitContainerEditFolder.Panel2Collapsed = true;
                    this.treeView.Nodes.Clear();
                    cleared = true;
                }
            }

            // 対象解析の場合は表示無し
            if (!cleared && this.Arg.IsEdit)
            {
                // In edit mode, no selection or a mixed selection also leaves the tree empty.
                if (this.Arg.EditNotSelect || this.Arg.EditMixiedSelect)
                {
                    this.splitContainerEditFolder.Panel2Collapsed = true;
                    this.treeView.Nodes.Clear();
                    cleared = true;
                }
            }

            if (!cleared)
            {
                // Custom folder mode: the maker parts tab builds a read-only tree with the edit
                // panel collapsed. Otherwise the edit panel is shown and the tree is built in
                // custom mode.
                if (this.Arg.IsFolderCustomMode)
                {
                    if (!Arg.IsEdit)
                    {
                        this.treeView.ContextMenuStrip = this.contextMenuStripDirEdit;
                    }

                    // 個人マスタ閲覧の場合の初期表示
                    if (Arg.IsMakerPartsTab)
                    {
                        this.splitContainerEditFolder.Panel2Collapsed = true;

                        // 部材置場情報取得
                        SpotPartsCommandArg arg = this.Arg;
                        SpotPartsTree tree = arg.SelectTreeList;

                        // 個人マスタリストを検索下位の台帳から作成して登録する
                        this.treeView.InitSpotParts(arg.LoadPartsSheets, tree);
                    }
                    else
                    {
                        this.splitContainerEditFolder.Panel2Collapsed = false;

                        // 部材置場情報取得
                        SpotPartsCommandArg arg = this.Arg;
                        SpotPartsTree tree = arg.SelectTreeList;

                        // 個人ユーザマスタの場合はカスタム工種編集のメニューで登録する事も出来るようにする
                        this.treeView.InitSpotPartsCustomMode(arg.LoadPartsSheets, tree);
                    }
                    // 最下位の工種を選択させる
                    this.treeView.SelectTreeNode(treeFolder);
                }
                else
                {
                    if (!Arg.IsEdit)
                    {
                        this.treeView.ContextMenuStrip = this.contextMenuStripDir;
                    }

                    // 追加モード以外の場合
                    this.splitContainerEditFolder.Panel2Collapsed = true;


                    // 部材置場情報取得
                    SpotPartsCommandArg arg = this.Arg;
                    SpotPartsTree tree = arg.SelectTreeList;

                    // 集計表リストを検索下位の台帳から作成して登録する
                    this.treeView.InitSpotParts(arg.LoadPartsSheets, tree);

                    // 最下位の工種を選択させる
                    this.treeView.SelectTreeNode(treeFolder);
                }
                // If treeFolder could not be selected, the first root node is selected, so the
                // list is never left without a folder while the tree has nodes.
                if (this.treeView.SelectedNode == null && this.treeView.Nodes.Count > 0)
                {
                    this.treeView.SelectedNode = this.treeView.Nodes[0];
                }
            }

            this.Arg.DataChangeing = false;
            this.treeView_AfterSelect(null, null);
        }

        /// <summary>
        /// Fills the list and returns the index to select, or -1. An edit with a mixed selection
        /// gets only a placeholder. Otherwise normal filling is used, and selLevel carries the
        /// match strength already reached.
        /// </summary>
        private int SetListView(ref int selLevel, PartsFolder partsFolder)
        {
            // 要素選択直下の部材選定モードで表示する設定を持っていない場合はデフォルトのリストを表示する
            if (this.Arg.IsEdit && this.Arg.EditMixiedSelect)
            {
                return SetListView_MixiedSelect();
            }
            return SetListView_Normal(ref selLevel, partsFolder);

        }

        /// <summary>
        /// Adds one placeholder entry with no ID and no PartsItem. PramIndex is -1, so
        /// GetListPartsItem returns null for it. Returns 0 so the placeholder itself is selected,
        /// and shows the mixed-selection labels.
        /// </summary>
        private int SetListView_MixiedSelect()
        {
            SpotPartsCtrlTree.ListPartsItem itemObj = new ListPartsItem();
            itemObj.ID = null;
            itemObj.Name = "(複数種類の部材)";
            itemObj.PartsItem = null;
            itemObj.PramIndex = -1;
            this.listBoxPartsItem.Items.Add(itemObj);

            this.mixiedSelectionLabel1.Visible = true;
            this.mixiedSelectionLabel2.Visible = true;

            GC.KeepAlive(this);
            return 0;

        }

        /// <summary>
        /// Appends the folder's items and then its stored parametric variants. It then scans every
        /// entry for the strongest match and returns its index, or -1 when nothing matches.
        /// </summary>
        private int SetListView_Normal(ref int selLevel, PartsFolder partsFolder)
        {
            int selectIndex = -1;

            // 部材アイテムから取得
            foreach (string itemID in partsFolder.ItemIDs)
            {
                PartsItem partsItem = partsFolder.GetPartsItem(itemID);
                if (partsItem != null)
                {
                    // An item whose hide property is "TRUE" is skipped. The exception is edit mode
                    // where its PartsID equals Arg.DefaultPartsID, so the item being edited stays
                    // visible.
                    if (partsFolder.ContainsProperty("部材配置の非表示"))
                    {
                        if (partsItem.GetPropertyValue("部材配置の非表示") == "TRUE")
                        {
                            if (!this.Arg.IsEdit || !partsItem.PartsID.IsEqual(this.Arg.DefaultPartsID))
                            {
                                continue;
                            }
                        }
                    }

                    ListPartsItem itemObj = new ListPartsItem();
                    itemObj.ID = partsItem.ItemID;
                    itemObj.Name = partsItem.ItemName;
                    itemObj.PartsItem = partsItem;
                    itemObj.PramIndex = -1;
                    this.listBoxPartsItem.Items.Add(itemObj);
                }
            }

            // パラメトリックIDリストから取得                        
            int cnt = this.Arg.GetParametricValue(partsFolder.FolderFullID, "Count", 0);
            for (int i = 0; i < cnt; i++)
            {
                string id = this.Arg.GetParametricValue(partsFolder.FolderFullID, "ID." + i, "");
                string name = this.Arg.GetParametricValue(partsFolder.FolderFullID, "Name." + i, "");
                string baseID = this.Arg.GetParametricValue(partsFolder.FolderFullID, "IDBase." + i, "");
                PartsItem partsItem = partsFolder.GetPartsItem(baseID);
                if (partsItem != null)
                {
                    ListPartsItem itemObj = new ListPartsItem();
                    itemObj.ID = id;
                    itemObj.Name = name;
                    itemObj.PartsItem = partsItem;
                    itemObj.PramIndex = i;
                    this.listBoxPartsItem.Items.Add(itemObj);
                }
            }


            // 前回の選択アイテムで検索
            for (int i = 0; i < this.listBoxPartsItem.Items.Count; i++)
            {
                ListPartsItem itemObj = this.listBoxPartsItem.Items[i] as ListPartsItem;
                string id = itemObj.PartsID.FullID;
                // Level 1: the fourth backslash segment of the entry's full ID equals the
                // previously selected item ID, unless that ID is "Item". An ID "A\B\C\D" splits
                // into four parts, so sa[3] is "D"; IDs with three or fewer segments never match.
                if (selLevel < 1)
                {
                    if (!String.IsNullOrEmpty(this.bfSelItemID) && !String.IsNullOrEmpty(id) && this.bfSelItemID != "Item")
                    {
                        // 前回の部材選択
                        string[] sa = id.Split('\\');
                        if (sa.Length > 3 && sa[3] == this.bfSelItemID)
                        {
                            selectIndex = i;
                            selLevel = 1;
                        }
                    }
                }

                if (selLevel < 2)
                {
                    // For UserApp files "\UserSharing" is appended before comparing with the
                    // previous full parts ID. The longer ID is also what levels 3 and 4 split.
                    if (this.Arg.DlgFileType == PartsSheetFileTypes.UserApp)
                    {
                        id = id + "\\UserSharing";
                    }

                    if (this.bfSelPartsID == id)
                    {
                        selectIndex = i;
                        selLevel = 2;
                    }
                }

                // Level 3: in edit mode, the first SplitX element of the fourth segment equals the
                // first SplitX element of the default item ID. A default item ID of "Item" is
                // excluded.
                if (selLevel < 3)
                {
                    // 初期のアイテムIDで検索
                    if (this.Arg.IsEdit && this.Arg.DefaultPartsID != null)
                    {
                        string itemID = this.Arg.DefaultPartsID.ItemID;
                        if (!String.IsNullOrEmpty(itemID) && !String.IsNullOrEmpty(id))
                        {
                            if (itemID != "Item")
                            {
                                string[] sa = id.Split('\\');
                                if (sa.Length > 3 && !String.IsNullOrEmpty(sa[3]))
                                {
                                    string[] sbSrc = sa[3].SplitX();
                                    string[] sbCmp = itemID.SplitX();
                                    if (sbSrc.Length > 0 && sbCmp.Length > 0)
                                    {
                                        if (sbSrc[0] == sbCmp[0])
                                        {
                                            selectIndex = i;
                                            selLevel = 3;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                // Level 4: in edit mode, the fourth segment equals the default item ID exactly.
                if (selLevel < 4)
                {
                    // 初期の部材IDで検索
                    if (this.Arg.IsEdit && this.Arg.DefaultPartsID != null)
                    {
                        string itemID = this.Arg.DefaultPartsID.ItemID;
                        if (!String.IsNullOrEmpty(itemID) && !String.IsNullOrEmpty(id))
                        {
                            string[] sa = id.Split('\\');
                            if (sa.Length > 3 && sa[3] == itemID)
                            {
                                selectIndex = i;
                                selLevel = 4;
                            }
                        }
                    }
                }



                // Levels 5 and 6: the entry's PartsID equals the default parts ID, or the default
                // parametric parts ID; level 6 is the strongest.
                if (selLevel < 5)
                {
                    // 初期の選択候補アイテムIDと部材IDの完全一致
                    if (itemObj.PartsID.IsEqual(this.Arg.DefaultPartsID))
                    {
                        selectIndex = i;
                        selLevel = 5;
                    }
                }

                if (selLevel < 6)
                {
                    // 初期の選択候補アイテムIDとパラメタの完全一致
                    if (itemObj.PartsID.IsEqual(this.Arg.DefaultPartsIDParametric))
                    {
                        selectIndex = i;
                        selLevel = 6;
                    }
                }
            }


            // Column width is recomputed after filling so it fits the entries just added.
            SetListBoxMultiColumn();
            return selectIndex;
        }
    }
}
