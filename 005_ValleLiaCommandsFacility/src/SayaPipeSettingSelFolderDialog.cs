/*
 * Lets a user pick a parts folder from a parts tree that is built for a numeric mode and a display
 * language. On Load, the language comes from the application setting, or from the parts sheet
 * named in SelectedPath when that path starts with a "GUID" segment. Load then fills the language
 * combo box, and SetTree builds the tree and reselects SelectedPath. A selection enables OK only
 * when its node resolves to a PartsFolder in the PartsSheets passed to the constructor. After
 * Load, changing the combo box stores the new language in the application setting and rebuilds the
 * tree; the initializing flag suppresses this during Load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    ///利用者が配管、さや管、さや管部材の部材フォルダを
    ///パーツツリーから選択するためのダイアログの、
    ///コード実装を行うクラス。
    /// </summary>
    public partial class SayaPipeSettingSelFolderDialog : Form
    {
        //* MemberVariables ----------------------
        private int ductMode;

        /// <summary>
        /// Path to preselect, assigned before the form loads; Load reads its first two segments for
        /// the language, and SetTree expands to it when it is non-empty.
        /// </summary>
        public string SelectedPath;
        //* Constractor --------------------------

        public SayaPipeSettingSelFolderDialog(int mode, PartsSheets sheets)
        {
            // If InitializeComponent or the font setup throws, initialized stays false, and the
            // finally block disposes the partly built form before the exception propagates.
            bool initialized = false;
            try
            {
                // Mode picks the SetTree branch: 0, 3 or 4. Any other value leaves the tree
                // cleared and empty.
                ductMode = mode;
                partsSheets = sheets;
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        public string JointName
        {
            get
            {
                // Requires a selected node; when none is selected, SelectedNode is null.
                string text = treeView1.SelectedNode.Text;
                GC.KeepAlive(this);
                return text;
            }
        }
        public string Path
        {
            get
            {
                // Returns the JointGroupName of the folder behind the selected node, or an empty
                // string when the selection resolves to no folder.
                PartsFolder partsFolder = GetPartsFolder();
                if (partsFolder != null)
                {
                    var text = partsFolder.JointGroupName;
                    GC.KeepAlive (this);
                    return text;
                }
                GC.KeepAlive (this);
                return "";
            }
        }

        // Properties
        public bool DuctMode
        {
            [param: MarshalAs (UnmanagedType.U1)]
            set
            {
                // Stores true as 1 and false as 0 in the same field that the constructor's mode
                // argument sets.
                this.ductMode = (value ? 1 : 0);
            }
        }

        private PartsSheets partsSheets;

        public SpotPartsTreeLanguage LanguageType
        {
            get
            {
                // Index -1 means nothing is selected, as when the combo box was hidden and never
                // filled; the application default language is used then.
                if (languageComboBox.SelectedIndex < 0)
                {
                    SpotPartsTreeLanguage value = ValleLia.Application.SpotPartsTreeDefaultLanguage;
                    GC.KeepAlive (this);
                    return value;
                }
                // Compares the selected item's code string; any code other than "CN" or "EN" maps
                // to JP.
                if (languageComboBox.Value == "CN")
                {
                    GC.KeepAlive (this);
                    return SpotPartsTreeLanguage.CN;
                }
                if (languageComboBox.Value == "EN")
                {
                    GC.KeepAlive (this);
                    return SpotPartsTreeLanguage.EN;
                }
                return SpotPartsTreeLanguage.JP;
            }
            set
            {
                string val;
                if (value == SpotPartsTreeLanguage.CN)
                {
                    val = "CN";
                }
                else if (value == SpotPartsTreeLanguage.EN)
                {
                    val = "EN";
                }
                else
                {
                    val = "JP";
                }
                // If the combo box already shows the requested code, neither the selection nor the
                // application setting changes.
                if (languageComboBox.Value == val)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Searches for the item whose Value equals value.ToString(); for example,
                // SpotPartsTreeLanguage.EN matches an item with Value "EN".
                int itemIndex = 0;
                bool found = false;
                while (itemIndex < languageComboBox.Items.Count)
                {
                    ValueListItem valueListItem = languageComboBox.Items[itemIndex] as ValueListItem;
                    if (valueListItem != null && valueListItem.Value == value.ToString())
                    {
                        found = true;
                        break;
                    }
                    itemIndex++;
                }
                if (found)
                {
                    // Setting SelectedIndex raises SelectedIndexChanged before the next line runs.
                    // Outside Load, the handler can therefore see a language that differs from the
                    // application setting, store it, and rebuild the tree.
                    languageComboBox.SelectedIndex = itemIndex;
                    ValleLia.Application.SpotPartsTreeLanguage = value;
                }
                else
                {
                    // With no matching item, the first item is selected and the application falls
                    // back to its default language.
                    languageComboBox.SelectedIndex = 0;
                    ValleLia.Application.SpotPartsTreeLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
                }
                GC.KeepAlive (this);
            }
        }

        /// <summary>
        /// 配管種類に応じたツリーを作成します。
        /// </summary>
        public void SetTree()
        {
            // The tree is hidden while it is rebuilt, and its nodes are cleared so that a rebuild
            // after a language change starts empty.
            treeView1.Visible = false;
            treeView1.Nodes.Clear();

            // The value lists and the system tree are both looked up by the current language. If
            // either is missing, SetTree returns before the tree is made visible again.
            ValueLists valueLists = ValleLia.Application.get_ValueLists(LanguageType);
            if (valueLists == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // This list maps keys to backslash-separated paths. Each branch below needs at least
            // two segments: a folder under a root, then a child of that folder.
            ValueList valueList = valueLists["SayaPipeSettingSelFolderDialog.TreePath"];
            if (null == valueList)
            {
                GC.KeepAlive(this);
                return;
            }
            SpotPartsTree sptResult = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType);
            if (null == sptResult)
            {
                GC.KeepAlive(this);
                return;
            }
            // Each mode opens a different folder of the system tree and sets the matching window
            // title.
            switch (ductMode)
            {
                case 0:
                {
                        #region 配管[選択]⇒材料\Cross-linked polyethylene pipe[架橋ポリエチレン管], PolybutenePipe[ポリブテン管]
                        try
                        {
                            char[] separator = { '\\' };
                            // For mode 0, only the first segment of this path is used to locate
                            // the shown folder. The second segment of this path and of the
                            // polybutene path name the two children that stay visible.
                            var splitList = valueList.get_NameOfValue("Cross-linkedPolyethylenePipe").Split(separator);
                            // A path with fewer than two segments returns from SetTree at once,
                            // before the title is set and before the tree is made visible.
                            if (splitList.Length < 2) { return; }

                            separator = new char[] { '\\' };
                            var splitList2 = valueList.get_NameOfValue("PolybutenePipe").Split(separator);
                            if (splitList2.Length < 2) { return; }

                            SpotPartsTree result = sptResult
                                .FindTreeByName("材料").FindTreeByName(splitList[0]);

                            // DelFolders must be filled before InitTreeFolder. Example: with paths
                            // "A\B" and "A\C", folder A is shown and every child except B and C is
                            // listed for removal.
                            treeView1.DelFolders = new List<string>();

                            for (int i = 0; i < result.Count; i++)
                            {
                                SpotPartsTree child = result.get_Item(i);
                                if (child.Name != splitList[1] && child.Name != splitList2[1])
                                {
                                    treeView1.DelFolders.Add(child.Name);
                                }
                            }

                            // Any exception from the lookups or the tree load is swallowed, so the
                            // title is still set and the tree is shown with whatever was loaded.
                            treeView1.InitTreeFolder(result);

                        }
                        catch (Exception)
                        {
                        }

                        Text = "配管の選択";
                        #endregion
                        break;
                    }
                case 3:
                    {
                        try
                        {
                            char[] separator = { '\\' };
                            var splitList = valueList.get_NameOfValue("ProtectionPipe").Split(separator);
                            if (splitList.Length < 2) { return; }

                            // Mode 3 opens exactly the folder named by both path segments beneath
                            // the first root.
                            SpotPartsTree res = sptResult.FindTreeByName("材料").FindTreeByName(splitList[0]).FindTreeByName(splitList[1]);
                            treeView1.InitTreeFolder(res);
                        }
                        catch (Exception)
                        {
                        }
                        Text = "さや管の選択";
                        break;
                    }
                case 4:
                    {
                        try
                        {
                            char[] separator = { '\\' };
                            var splitList = valueList.get_NameOfValue("PipeProtectionJoint").Split(separator);
                            if (splitList.Length < 2) { return; }
                            // Mode 4 follows the same two-segment walk, but it starts from a
                            // different root folder.
                            SpotPartsTree res = sptResult.FindTreeByName("配管[データ]").FindTreeByName(splitList[0]).FindTreeByName(splitList[1]);
                            treeView1.InitTreeFolder(res);
                        }
                        catch (Exception)
                        {
                        }

                        Text = "さや管部材の選択";
                        break;
                    }
            }

            // The tree is fully expanded before it is shown.
            treeView1.ExpandAll();

            treeView1.Visible = true;

            // Preselects SelectedPath, or otherwise the first root node. Setting SelectedNode
            // raises AfterSelect, which sets the initial OK state.
            if (!string.IsNullOrEmpty(SelectedPath))
            {
                Expand(SelectedPath);
            }
            else if (treeView1.Nodes != null && treeView1.Nodes.Count > 0)
            {
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
            GC.KeepAlive(this);
        }

        public void Expand(ValleLia.Tools.PartsID partsID)
        {
        }
        public void Expand(string path)
        {
            // Tries the route lookup, then the subset lookup, then the parts-and-data lookup, and
            // uses the first non-null result. If all three fail, nothing is selected.
            ValleLia.Tools.SpotPartsTreeItem spotPartsTreeItem = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindRoute(path);
            if (spotPartsTreeItem == null)
            {
                spotPartsTreeItem = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindSubset(path);
                if (spotPartsTreeItem == null)
                {
                    spotPartsTreeItem = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindPartsAndDatas(path);
                    if (spotPartsTreeItem == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            // Walks Parent links upward and prepends each name. Example: a parent C under B under
            // A gives "A\B\C"; with no parent, text stays empty.
            SpotPartsTree spotPartsTree = spotPartsTreeItem.Parent;
            string text = "";
            if (spotPartsTree != null)
            {
                do
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        text = spotPartsTree.Name;
                    }
                    else
                    {
                        text = spotPartsTree.Name + "\\" + text;
                    }
                    spotPartsTree = spotPartsTree.Parent;
                }
                while (spotPartsTree != null);
            }
            char[] separator = { '\\' };
            string[] array = text.Split(separator);
            TreeNodeCollection treeNodeCollection = treeView1.Nodes;
            // Segment 0, the topmost ancestor, is skipped; matching starts at the tree's root
            // nodes with the second segment. Each segment found by node key is expanded and
            // selected, and the search then descends into its children. A segment that is not
            // found is skipped without descending, so the next segment is tried at the same level,
            // and the deepest match ends up selected.
            int i = 1;
            if (1 < array.Length)
            {
                do
                {
                    if (treeNodeCollection.ContainsKey(array[i]))
                    {
                        treeView1.Expand(treeNodeCollection[array[i]]);
                        treeView1.SelectedNode = treeNodeCollection[array[i]];
                        if (treeNodeCollection[array[i]].Nodes == null)
                        {
                            break;
                        }
                        treeNodeCollection = treeNodeCollection[array[i]].Nodes;
                    }
                    i++;
                }
                while (i < array.Length);
            }
            GC.KeepAlive(this);
        }

        private void GetPartsItems(ValleLia.Databases.PartsFolder folder, List<PartsItem> list)
        {
            if (folder != null)
            {
                // Adds the item for each entry of ItemIDs, from index 0 to Count-1, in order; a
                // null folder adds nothing.
                int itemIndex = 0;
                if (0 < folder.Count)
                {
                    do
                    {
                        list.Add(folder.GetPartsItem(folder.ItemIDs[itemIndex]));
                        itemIndex++;
                    }
                    while (itemIndex < folder.Count);
                }
                GC.KeepAlive(this);
            }
        }

        private void GetPartsItems(SpotPartsTree tree, List<PartsItem> list)
        {
            if (tree != null)
            {
                int treeItemIndex = 0;
                int childIndex;
                // Depth-first collection: first the items of every folder referenced by this
                // tree's own entries that carry a PartsID, resolved through partsSheets by
                // FolderFullID, then the items of each child tree in turn.
                if (0 < tree.TreeItemCount)
                {
                    do
                    {
                        if (tree.get_TreeItem(treeItemIndex).PartsID != null)
                        {
                            PartsFolder pf = this.partsSheets.GetPartsFolder(tree.get_TreeItem(treeItemIndex).PartsID.FolderFullID);
                            this.GetPartsItems(pf, list);
                        }
                        treeItemIndex++;
                    }
                    while (treeItemIndex < tree.TreeItemCount);
                }
                childIndex = 0;
                if (0 < tree.Count)
                {
                    do
                    {
                        this.GetPartsItems(tree.get_Item(childIndex), list);
                        childIndex++;
                    }
                    while (childIndex < tree.Count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択したジョイント全般(さや管、さや管部材)のパーツブック部材一覧を取得し返します。
        /// </summary>
        /// <returns>パーツブックの部材一覧</returns>
        public List<PartsItem> GetPartsItems()
        {
            // Collects the items of the whole subtree under the current selection; the list is
            // empty when nothing resolves.
            List<PartsItem> al = new List<PartsItem>();

            SpotPartsTree sp = this.treeView1.GetSetectionPartsTree();
            this.GetPartsItems(sp, al);

            return al;
        }

        public PartsFolder GetPartsFolder()
        {
            // The selected node's PartsID is resolved through FolderFullID. The result is null
            // when the node has no PartsID or when no sheets were given.
            PartsID partsID = treeView1.GetSetectionPartsID();
            if (partsID != null && partsSheets != null)
            {
                PartsFolder result = partsSheets.GetPartsFolder(partsID.FolderFullID);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }

        private void CheckOKEnabled()
        {
            // OK is enabled exactly when the selection resolves to a folder.
            if (GetPartsFolder() == null)
            {
                buttonOK.Enabled = false;
            }
            else
            {
                buttonOK.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 言語選は言語パックに含まれている言語の数が2つ以上で
        /// かつ同表示フラグがonの場合に表示とします。
        /// </summary>
        private void DisplayLanguageComboBox(SpotPartsTreeLanguage selectLanguage, [MarshalAs(UnmanagedType.U1)] bool isDispLanguage)
        {
            ValueList valueList = ValleLia.Application.ValueLists["LaunguageType"];
            // The combo box is shown only when the flag is set, the language pack is enabled and
            // the "LaunguageType" value list exists. A pack with exactly one enabled language
            // hides it as well.
            if (isDispLanguage && ValleLia.Application.SpotPartsTreeLanguagePack.Enabled && null != valueList)
            {
                List<string> list = new List<string>();
                foreach (SpotPartsTreeLanguage current in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
                {
                    list.Add(current.ToString());
                }
                if (list.Count == 1)
                {
                    languageComboBox.Visible = false;
                    GC.KeepAlive(this);
                }
                else
                {
                    int selectedIndex = -1;
                    int itemIndex = 0;
                    languageComboBox.Items.Clear();
                    // Items are added in value-list order, filtered to the enabled languages, and
                    // itemIndex counts only the added items. Example: a list JP, CN, EN with JP
                    // and EN enabled and EN requested gives items JP, EN and index 1. A requested
                    // language that is not found selects index 0.
                    for (int i = 0; i < valueList.Count; i++)
                    {
                        if (list.Contains(valueList[i].Value))
                        {
                            languageComboBox.Items.Add(valueList[i]);
                            if (valueList[i].Value == selectLanguage.ToString())
                            {
                                selectedIndex = itemIndex;
                            }
                            itemIndex++;
                        }
                    }
                    if (selectedIndex == -1)
                    {
                        selectedIndex = 0;
                    }
                    // This raises SelectedIndexChanged; during Load the initializing flag makes
                    // the handler ignore it.
                    languageComboBox.SelectedIndex = selectedIndex;

                    // The tree is moved down by the combo box height and shortened by the same
                    // amount, so the visible combo box has room above it.
                    int comboHeight = languageComboBox.Height;
                    treeView1.Location = new System.Drawing.Point(treeView1.Location.X, treeView1.Location.Y + comboHeight);
                    comboHeight = languageComboBox.Height;
                    treeView1.Size = new System.Drawing.Size(treeView1.Size.Width, treeView1.Size.Height - comboHeight);
                    GC.KeepAlive(this);
                }
            }
            else
            {
                languageComboBox.Visible = false;
                GC.KeepAlive(this);
            }
        }

        /// <param name="selectLanguage">選択中の言語</param>
        private void DisplayLanguageComboBox(SpotPartsTreeLanguage selectLanguage)
        {
            // Always requests that the combo box be shown, subject to the pack checks.
            bool isDispLanguage = true;
            this.DisplayLanguageComboBox(selectLanguage, isDispLanguage);
        }

        /// <param name="isDispLanguage">言語選表示するか否か</param>
        private void DisplayLanguageComboBox([MarshalAs(UnmanagedType.U1)] bool isDispLanguage)
        {
            // Preselects the application default language rather than the current one.
            var selectLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
            this.DisplayLanguageComboBox(selectLanguage, isDispLanguage);
            GC.KeepAlive(this);
        }

        private void treeView1_DoubleClick(object sender, EventArgs e)
        {
            // Double-click confirms only a node that resolves to a folder and has no child nodes;
            // any other node is left to the tree.
            if (treeView1.SelectedNode != null)
            {
                if (GetPartsFolder() != null)
                {
                    if (treeView1.SelectedNode.Nodes == null || treeView1.SelectedNode.Nodes.Count == 0)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every selection change re-evaluates the OK button.
            if (GetPartsFolder() == null)
            {
                CheckOKEnabled();
            }
            else
            {
                CheckOKEnabled();
            }
        }

        private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored during Load. Reselecting the language already stored in the application
            // setting does not rebuild the tree.
            if (!initializing)
            {
                if (LanguageType == ValleLia.Application.SpotPartsTreeLanguage)
                {
                    GC.KeepAlive(this);
                    return;
                }
                ValleLia.Application.SpotPartsTreeLanguage = LanguageType;
                SetTree();
            }
        }

        private bool initializing;

        private void SayaPipeSettingSelFolderDialog_Load(object sender, EventArgs e)
        {
            // The flag stays set while the combo box is filled and the tree is first built, then
            // it is cleared.
            this.initializing = true;
            SpotPartsTreeLanguage language = ValleLia.Application.SpotPartsTreeLanguage;
            if (!string.IsNullOrEmpty(this.SelectedPath))
            {
                char[] separator = { '\\' };
                var splitList = this.SelectedPath.Split(separator);
                // For a SelectedPath of the form "GUID\X\...", the language comes from
                // PartsSheet.GetLanguage("X").
                if (splitList.Length > 1 && splitList[0] == "GUID")
                {
                    language = ValleLia.Databases.PartsSheet.GetLanguage(splitList[1]);
                }
            }
            // The chosen language is used only to preselect the combo box. SetTree then reads
            // LanguageType from that selection, or the default language if the combo box stays
            // hidden.
            this.DisplayLanguageComboBox(language);
            this.SetTree();
            this.initializing = false;
        }
    }
}
