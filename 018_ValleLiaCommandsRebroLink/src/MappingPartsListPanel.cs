/*
 * Shows a list of part categories on the left and, on the right, the mapping control for the
 * selected category. SetPartsTree fills the list from the children of one tree node, with keys of
 * the form "FullPath|CmdID". A selection change runs PartsListBox_SelectedIndexChanged, which
 * builds or reuses a cached MappingPartsControl per folder path, saves the outgoing control's
 * values and swaps the new control into panelContent. Every getter, setter and the validity check
 * reach that control through PartsControl, which finds it by its fixed name inside panelContent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Databases;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Mapping部材関係リストパネルクラス
    /// </summary>
    public class MappingPartsListPanel : UserControl
    {
        private ValleLia.Forms.Controls.SplitContainer partsSplitContainer;
        private FlatButtonListBox partsListBox;
        private System.Windows.Forms.Panel panelContent;
        private System.Windows.Forms.Panel panelCreating;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label panelDontCreateLabel;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Handed to every MappingPartsControl this panel creates, before that control's
        /// OnInitializeCtrl runs.
        /// </summary>
        private Command command;
        private Database database;
        private LoadPartsCache partsCache;
        /// <summary>
        /// One control per folder path, reused across selections so entered values survive
        /// switching. A path whose control could not be built is stored with a null value, so later
        /// selections find it in the cache and show the placeholder without retrying.
        /// </summary>
        private Dictionary<string, MappingPartsControl> cachePartsControls;
        /// <summary>
        /// Whole tree used for item and folder lookups; when null, SelectPartsList always fails and
        /// no tree-style fallback control can be built.
        /// </summary>
        private SpotPartsTree spotPartsTree;
        private SpotPartsTreeLanguage selectedLanguage;
        /// <summary>
        /// Root last given to SetPartsTree; with an empty list its FullPath becomes the key for the
        /// content panel.
        /// </summary>
        private SpotPartsTree spotPartsTreeNow;
        /// <summary>
        /// Decides where SetPartsTree loads list icons from.
        /// </summary>
        private MachineTreeType machineTreeType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command">コマンドクラス</param>
        /// <param name="database">データベース</param>
        /// <param name="partsCache">部材キャッシュクラス、null可</param>
        /// <param name="spotPartsTree">SPOT部材ツリー定義クラス、null可</param>
        /// <param name="selectedLanguage">選択された言語</param>
        public MappingPartsListPanel(Command command, Database database, LoadPartsCache partsCache
            , SpotPartsTree spotPartsTree, SpotPartsTreeLanguage selectedLanguage)
        {
            // If designer setup or field assignment throws, the partly built control is disposed
            // before the exception is rethrown.
            try
            {
                this.InitializeComponent();
                this.command = command;
                this.database = database;
                this.partsCache = partsCache;
                this.spotPartsTree = spotPartsTree;
                this.selectedLanguage = selectedLanguage;
                this.cachePartsControls = new Dictionary<string, MappingPartsControl>();
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Designer layout: the split container holds the list in Panel1 and panelContent in
        /// Panel2, and panelContent starts with the panelCreating placeholder. Layout stays
        /// suspended until every child is configured.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingPartsListPanel));
            this.partsSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.partsListBox = new FlatButtonListBox();
            this.panelContent = new System.Windows.Forms.Panel();
            this.panelCreating = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelDontCreateLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.partsSplitContainer.Panel1.SuspendLayout();
            this.partsSplitContainer.Panel2.SuspendLayout();
            this.partsSplitContainer.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.panelCreating.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // 
            // partsSplitContainer
            // 
            resources.ApplyResources(this.partsSplitContainer, "partsSplitContainer");
            this.partsSplitContainer.Name = "partsSplitContainer";
            // 
            // partsSplitContainer.Panel1
            // 
            resources.ApplyResources(this.partsSplitContainer.Panel1, "partsSplitContainer.Panel1");
            this.partsSplitContainer.Panel1.Controls.Add(this.partsListBox);
            // 
            // partsSplitContainer.Panel2
            // 
            resources.ApplyResources(this.partsSplitContainer.Panel2, "partsSplitContainer.Panel2");
            this.partsSplitContainer.Panel2.Controls.Add(this.panelContent);
            // 
            // partsListBox
            // 
            resources.ApplyResources(this.partsListBox, "partsListBox");
            this.partsListBox.Name = "partsListBox";
            this.partsListBox.SelectedIndexChanged += new EventHandler(this.PartsListBox_SelectedIndexChanged);
            // 
            // panelContent
            // 
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.BorderStyle = BorderStyle.FixedSingle;
            this.panelContent.Controls.Add(this.panelCreating);
            this.panelContent.Name = "panelContent";
            // 
            // panelCreating
            // 
            resources.ApplyResources(this.panelCreating, "panelCreating");
            this.panelCreating.Controls.Add(this.pictureBox1);
            this.panelCreating.Controls.Add(this.panelDontCreateLabel);
            this.panelCreating.Controls.Add(this.label1);
            this.panelCreating.Name = "panelCreating";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panelDontCreateLabel
            // 
            resources.ApplyResources(this.panelDontCreateLabel, "panelDontCreateLabel");
            this.panelDontCreateLabel.Name = "panelDontCreateLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // MappingPartsListPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.partsSplitContainer);
            this.Name = "MappingPartsListPanel";
            this.partsSplitContainer.Panel1.ResumeLayout(false);
            this.partsSplitContainer.Panel2.ResumeLayout(false);
            this.partsSplitContainer.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            this.panelCreating.ResumeLayout(false);
            this.panelCreating.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 部材コントロールを取得する
        /// </summary>
        public MappingPartsControl PartsControl
        {
            get
            {
                // With no selected list key this returns null even if a control is shown, e.g. the
                // one added for an empty list.
                if (string.IsNullOrEmpty(this.partsListBox.SelectedKey))
                {
                    return null;
                }
                // The name is the one the selection handler gives each control before adding it.
                if (!this.panelContent.Controls.ContainsKey("MappingPartsControl"))
                {
                    return null;
                }
                MappingPartsControl partsControl = this.panelContent.Controls["MappingPartsControl"] as MappingPartsControl;
                if (partsControl == null)
                {
                    return null;
                }
                return partsControl;
            }
        }

        /// <summary>
        /// 現在表示されている部材項目を取得する
        /// </summary>
        /// <returns>部材項目、null可</returns>
        public PartsItem GetPartsItem()
        {
            // Null when no list entry is selected or no mapping control is shown.
            MappingPartsControl partsControl = this.PartsControl;
            if (partsControl != null)
            {
                return partsControl.GetPartsItem();
            }
            return null;
        }

        /// <summary>
        /// 現在表示されている部材フォルダを取得する
        /// </summary>
        /// <returns>部材フォルダ、null可</returns>
        public PartsFolder GetPartsFolder()
        {
            MappingPartsControl partsControl = this.PartsControl;
            if (partsControl != null)
            {
                return partsControl.GetPartsFolder();
            }
            return null;
        }

        /// <summary>
        /// 現在表示されている部材フルIDを取得する
        /// </summary>
        /// <returns>部材フルID、null可</returns>
        public string GetPartsID()
        {
            // Returns the full ID from the shown control, or null under the same conditions as
            // GetPartsItem.
            MappingPartsControl partsControl = this.PartsControl;
            if (partsControl != null)
            {
                return partsControl.GetPartsID();
            }
            return null;
        }

        /// <summary>
        /// 部材項目を設定する
        /// </summary>
        /// <param name="partsFullID">部材フルID</param>
        /// <returns>true：正常設定</returns>
        public bool SetPartsItem(string partsFullID)
        {
            // The list selection is changed first, so PartsControl is read after that change has
            // had its chance to replace the shown control.
            if (this.SelectPartsList(partsFullID))
            {
                MappingPartsControl partsControl = this.PartsControl;
                if (partsControl != null)
                {
                    if (partsControl.SetPartsItem(partsFullID))
                    {
                        // The flag makes ClearPartsList and the selection handler skip writing
                        // this control's parameters back.
                        partsControl.IsNotSaveParameters = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 部材項目を設定する
        /// </summary>
        /// <param name="partsItem">部材項目</param>
        /// <returns>true：正常設定</returns>
        public bool SetPartsItem(PartsItem partsItem)
        {
            // partsItem must not be null; its FullID goes through the same lookup as the string
            // overload.
            return this.SetPartsItem(partsItem.FullID);
        }

        /// <summary>
        /// 部材フォルダを設定する
        /// </summary>
        /// <param name="partsFolder">部材フォルダ</param>
        /// <returns>true：正常設定</returns>
        public bool SetPartsFolder(PartsFolder partsFolder)
        {
            // The folder is located by its FolderFullID, the same way an item is located by its
            // full ID.
            if (this.SelectPartsList(partsFolder.FolderFullID))
            {
                MappingPartsControl partsControl = this.PartsControl;
                if (partsControl != null)
                {
                    if (partsControl.SetPartsFolder(partsFolder))
                    {
                        partsControl.IsNotSaveParameters = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 入力状態をチェックする
        /// </summary>
        /// <returns>入力エラー文字列のコレクション</returns>
        public StringCollection IsValid()
        {
            // With no control shown, the result is a one-entry collection whose message says no
            // part is selected, so callers always get at least one error.
            MappingPartsControl partsControl = this.PartsControl;
            if (partsControl != null)
            {
                return partsControl.IsValid();
            }
            StringCollection collection = new StringCollection();
            collection.Add("部材が選択されていません。");
            return collection;
        }

        /// <summary>
        /// 部材系リストに部材ツリーの下位のフォルダーの部材を追加する
        /// </summary>
        /// <param name="root">部材ツリーの親</param>
        /// <param name="machineTreeType">部材系ツリー種類</param>
        public void SetPartsTree(SpotPartsTree root, MachineTreeType machineTreeType)
        {
            // Entries are appended to the existing list; only ClearPartsList empties it.
            this.machineTreeType = machineTreeType;
            this.spotPartsTreeNow = root;
            foreach (SpotPartsTree treeChild in root)
            {
                // Child filter by root CmdID: under TabDuct only Canvas, under TabCell only the
                // four cell kinds, under TabBoxChamber everything except Silencer; any other root
                // keeps all children.
                if (root.CmdID == "TabDuct")
                {
                    if (treeChild.CmdID != "Canvas")
                    {
                        continue;
                    }
                }
                else if (root.CmdID == "TabCell")
                {
                    if (treeChild.CmdID != "CubeCell" &&
                        treeChild.CmdID != "CylinderCell" &&
                        treeChild.CmdID != "BiggerCell" &&
                        treeChild.CmdID != "SmallerCell")
                    {
                        continue;
                    }
                }
                else if (root.CmdID == "TabBoxChamber")
                {
                    if (treeChild.CmdID == "Silencer")
                    {
                        continue;
                    }
                }
                System.Drawing.Image icaon = null;
                // Both system tree types use built-in images keyed by the child's IconKey; every
                // other type loads a PNG from a folder.
                if (this.machineTreeType == MachineTreeType.System ||
                    this.machineTreeType == MachineTreeType.SystemDesignSymbol)
                {
                    icaon = ValleLia.Application.LargeImages["Cmd.Parts.SpotPartsCreate." + treeChild.IconKey];
                }
                else
                {
                    // Starts as the user-parts icon folder, which any type not listed in the
                    // switch keeps.
                    string path = ValleLia.Application.Directories.Parts.CommonUserPartsIcon;
                    switch (this.machineTreeType)
                    {
                        case MachineTreeType.UserParts:
                            path = ValleLia.Application.Directories.Parts.CommonUserPartsIcon;
                            break;
                        case MachineTreeType.MakerParts:
                            path = ValleLia.Application.Directories.Parts.CommonMakerPartsIcon;
                            break;
                        case MachineTreeType.UserDesignSymbol:
                            path = ValleLia.Application.Directories.Parts.CommonUserDesignSymbolIcon;
                            break;
                        case MachineTreeType.SharingUserParts:
                            path = ValleLia.Application.SharingSettings.FullPathPartsIcon;
                            break;
                        case MachineTreeType.SharingMakerParts:
                            path = ValleLia.Application.SharingSettings.FullPathMakerPartsIcon;
                            break;
                        case MachineTreeType.SharingUserDesignSymbol:
                            path = ValleLia.Application.SharingSettings.FullPathDesignSymbolIcon;
                            break;
                    }
                    try
                    {
                        // A missing or unreadable file throws; the catch turns that into null so
                        // the "None" image is used.
                        icaon = System.Drawing.Image.FromFile(path + treeChild.IconKey + ".png");
                    }
                    catch (Exception)
                    {
                        icaon = null;
                    }
                    if (icaon == null)
                    {
                        icaon = ValleLia.Application.LargeImages["None"];
                    }
                }
                // E.g. FullPath "A\B\C" with CmdID "Canvas" gives the key "A\B\C|Canvas"; the
                // lookup methods split on the last '|'.
                string key = treeChild.FullPath + "|" + treeChild.CmdID;
                this.partsListBox.AddItem(icaon, treeChild.Name, key);
            }
            // Selecting the first entry brings up its control. An empty list calls the handler
            // directly, so the panel falls back to the root's own control or the placeholder.
            if (this.partsListBox.ItemCount > 0)
            {
                this.partsListBox.SelectedIndex = 0;
            }
            else
            {
                this.PartsListBox_SelectedIndexChanged(this, null);
            }
        }

        /// <summary>
        /// 部材系リストをクリアする
        /// </summary>
        public void ClearPartsList()
        {
            // Before clearing, the shown control's values are written back unless they were
            // flagged not to save or fail validation. The cache and panelContent are left as they
            // are.
            MappingPartsControl partsControl = this.PartsControl;
            if (partsControl != null)
            {
                if (!partsControl.IsNotSaveParameters && partsControl.IsValid().Count == 0)
                {
                    partsControl.UpdateParameters(partsControl.FolderFullPath);
                }
            }
            this.partsListBox.Items.Clear();
        }

        /// <summary>
        /// CmdIDを指定して部材系リストを選択する
        /// </summary>
        /// <param name="cmdID">CmdID</param>
        /// <returns>true：正常選択</returns>
        public bool SelectListByCmdID(string cmdID)
        {
            // Compares only the CmdID after the last '|'; e.g. "A\B\C|Canvas" matches "Canvas".
            // The first match wins and false means nothing was selected.
            for (int listIndex = 0; listIndex < this.partsListBox.ItemCount; listIndex++)
            {
                string key = ((FlatButtonListBox.ItemData)this.partsListBox.Items[listIndex]).Key;
                key = key.Substring(key.LastIndexOf('|') + 1);
                if (key == cmdID)
                {
                    if (listIndex != -1)
                    {
                        this.partsListBox.SelectedIndex = listIndex;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 現在選択されているリストのCmdIDを取得する
        /// </summary>
        /// <returns>CmdID</returns>
        public string GetSelectCmdID()
        {
            // Returns an empty string when nothing is selected or the index is out of range.
            if (this.partsListBox.SelectedIndex >= 0 && this.partsListBox.SelectedIndex < this.partsListBox.Items.Count)
            {
                string key = ((FlatButtonListBox.ItemData)this.partsListBox.Items[this.partsListBox.SelectedIndex]).Key;
                key = key.Substring(key.LastIndexOf('|') + 1);
                return key;
            }
            return "";
        }

        /// <summary>
        /// 指定の部材IDに該当する部材系リストを選択する
        /// </summary>
        /// <param name="itemID">部材ID</param>
        /// <returns>true：正常選択</returns>
        bool SelectPartsList(string itemID)
        {
            // Null or empty IDs, IDs missing from the tree, a null tree and items without a parent
            // all return false.
            if (!string.IsNullOrEmpty(itemID))
            {
                SpotPartsTreeItem partsItem = this.spotPartsTree != null ? this.spotPartsTree.FindTreeItemAll(itemID) : null;
                if (partsItem != null)
                {
                    if (partsItem.Parent != null)
                    {
                        // 部材リストを得る
                        string[] pathItems = partsItem.Parent.FullPath.Split(new char[] { '\\' });
                        // A list entry stands for the first three segments of a path. E.g. a
                        // parent path "A\B\C\D" gives "A\B\C", which matches the entry
                        // "A\B\C|Canvas"; shorter parent paths match nothing.
                        if (pathItems.Length >= 3)
                        {
                            string listKey = pathItems[0] + "\\" + pathItems[1] + "\\" + pathItems[2];
                            for (int listIndex = 0; listIndex < this.partsListBox.ItemCount; listIndex++)
                            {
                                string key = ((FlatButtonListBox.ItemData)this.partsListBox.Items[listIndex]).Key;
                                // Every key built by SetPartsTree contains '|', so the cut leaves
                                // just the folder path.
                                key = key.Substring(0, key.LastIndexOf('|'));
                                if (key == listKey)
                                {
                                    if (listIndex != -1)
                                    {
                                        this.partsListBox.SelectedIndex = listIndex;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// パラメータ設定値をモデルから取得する
        /// </summary>
        public void AcquireParameters()
        {
        }

        /// <summary>
        /// パラメータ設定値をモデルへ反映する
        /// </summary>
        public void UpdateParameters()
        {
        }

        /// <summary>
        /// 選択値をモデルから取得する
        /// </summary>
        public void AcquireSelectedItem()
        {
        }

        /// <summary>
        /// 選択値をモデルへ反映する
        /// </summary>
        public void UpdateSelectedItem()
        {
        }

        /// <summary>
        /// 部材系リスト選択された場合の処理です。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント属性</param>
        void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MappingPartsControl linkControl = null;
            // No selection, such as an empty list, falls back to the current root's path with an
            // empty CmdID.
            string key = this.partsListBox.SelectedKey;
            if (string.IsNullOrEmpty(key))
            {
                SpotPartsTree tree = this.spotPartsTreeNow;
                if (tree != null)
                {
                    key = tree.FullPath + "|";
                }
            }
            if (!string.IsNullOrEmpty(key))
            {
                // The folder path before the first '|' is the cache key and becomes the control's
                // FolderFullPath.
                string path = key.Substring(0, key.IndexOf("|"));

                if (!this.cachePartsControls.TryGetValue(path, out linkControl))
                {
                    string controlName = "Mapping";
                    // The leading path segment picks the control family: pipe, duct or single-line
                    // symbol. Any other path gets no infix.
                    bool isPipe = path.StartsWith("配管");
                    bool isDuct = path.StartsWith("ダクト");
                    bool isDesignSymbol = (path.StartsWith("単線記号") || 
                                           path.StartsWith("電気単線記号"));
                    if (isPipe)
                    {
                        controlName += "Pipe";
                    }
                    else if (isDuct)
                    {
                        controlName += "Duct";
                    }
                    else if (isDesignSymbol)
                    {
                        controlName += "DesignSymbol";
                    }
                    // The CmdID part; several CmdIDs share one control class through the mappings
                    // below.
                    string itemID = key.Substring(key.IndexOf("|")+1);
                    if (!string.IsNullOrEmpty(itemID))
                    {
                        if (itemID == "VAV" || itemID == "CAV")
                        {
                            itemID = "AirVolume";
                        }
                        if (itemID == "LinearBL" || itemID == "LinearCL")
                        {
                            itemID = "Linear";
                        }
                        if (itemID == "CubeCell" || itemID == "CylinderCell" || itemID == "BiggerCell" || itemID == "SmallerCell")
                        {
                            itemID = "Cell";
                        }

                        // Design-symbol controls never carry a CmdID suffix.
                        if (isDesignSymbol)
                        {
                            itemID = "";
                        }
                    }
                    // E.g. a duct path with CmdID "VAV" becomes "MappingDuctCtrlAirVolume"; a path
                    // with no family and an empty CmdID gives "MappingCtrl".
                    controlName += "Ctrl" + itemID;

                    // ライブラリを呼び出す準備
                    string fullpath = "ValleLia.Commands.RebroLink";
                    string ctrlString = fullpath + "." + controlName;
                    try
                    {
                        // ライブラリを呼び出す場合 部材用のライブラリに依存させる
                        linkControl = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(fullpath, ctrlString) as MappingPartsControl;
                    }
                    catch (Exception)
                    {
                        linkControl = null;
                    }
                    if (linkControl == null)
                    {
                        // Fallback is a generic tree control: the flag is true for pipe paths and
                        // false for other non-duct paths. A duct path without a matching class
                        // gets no control.
                        SpotPartsTree tree = this.spotPartsTree != null ? this.spotPartsTree.FindTreeByFullName(path) : null;
                        if (tree != null)
                        {
                            if (isPipe)
                            {
                                linkControl = new MappingPartsCtrlTree(tree, true);
                            }
                            else if (!isDuct)
                            {
                                linkControl = new MappingPartsCtrlTree(tree, false);
                            }
                        }
                    }
                    if (linkControl != null)
                    {
                        // All shared objects and the folder path are assigned before
                        // OnInitializeCtrl, which may depend on them.
                        linkControl.AutoScroll = true; // サイズより大きい場合、右/下にスクロールバーがつく
                        linkControl.Command = this.command;
                        linkControl.Database = this.database;
                        linkControl.PartsCache = this.partsCache;
                        linkControl.SelectedLanguage = this.selectedLanguage;
                        linkControl.SpotPartsTree = this.spotPartsTree;
                        linkControl.FolderFullPath = path;
                        linkControl.OnInitializeCtrl();

                        // 基本情報
                        linkControl.Name = "MappingPartsControl";
                        linkControl.Dock = DockStyle.Fill;
                        // Loads the stored values for this folder once, at creation; reused
                        // controls keep their current values.
                        linkControl.AcquireParameters(linkControl.FolderFullPath);
                    }

                    // Stores null as well, which marks the path as having no control.
                    this.cachePartsControls[path] = linkControl;
                }
            }

            // 空の部材リンクコントロールを表示
            MappingPartsControl lastLinkControl = this.PartsControl;
            if (lastLinkControl != null)
            {
                if (!lastLinkControl.IsNotSaveParameters && lastLinkControl.IsValid().Count == 0)
                {
                    lastLinkControl.UpdateParameters(lastLinkControl.FolderFullPath);
                }
            }
            // Removes the controls without disposing them, so cached controls can be shown again
            // later.
            this.panelContent.Controls.Clear();

            if (linkControl != null)
            {
                // Tree-style controls show without the panel border; class-specific controls keep
                // the single border.
                if (typeof(MappingPartsCtrlTree).IsInstanceOfType(linkControl))
                {
                    this.panelContent.BorderStyle = BorderStyle.None;
                }
                else
                {
                    this.panelContent.BorderStyle = BorderStyle.FixedSingle;
                }
                this.panelContent.Controls.Add(linkControl);
            }
            else
            {
                // 「作成しない」の中央配置する
                int cLeft = (this.panelContent.Bounds.Right +
                            this.panelContent.Bounds.Left -
                            this.panelCreating.Width) / 2;
                this.panelCreating.Left = cLeft;
                int cTop = (this.panelContent.Bounds.Bottom +
                    this.panelContent.Bounds.Top -
                        this.panelCreating.Height) / 2;
                this.panelCreating.Top = cTop;

                this.panelContent.Controls.Add(this.panelCreating);
            }
        }

        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose; base disposal then
            // releases the child controls.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region 機体系ツリータイプ種類

        /// <summary>
        /// 機体系ツリータイプ種類
        /// </summary>
        public enum MachineTreeType
        {
            /// <summary>機器システム</summary>
            System,
            /// <summary>機器システム単線記号</summary>
            SystemDesignSymbol,
            /// <summary>ユーザー部材</summary>
            UserParts,
            /// <summary>メーカー部材</summary>
            MakerParts,
            /// <summary>ユーザー部材単線記号</summary>
            UserDesignSymbol,
            /// <summary>共有ユーザー部材</summary>
            SharingUserParts,
            /// <summary>共有メーカー部材</summary>
            SharingMakerParts,
            /// <summary>共有ユーザー部材単線記号</summary>
            SharingUserDesignSymbol
        };

        #endregion
    }
}
