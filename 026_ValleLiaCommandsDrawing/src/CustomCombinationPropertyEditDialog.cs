/*
 * Builds a modal form where the user checks entity types in a three-state tree and composes a text
 * of linked property placeholders in a TextLinkBox. InitTreeView fills the tree from
 * Application.EntityInfos and gets category nodes through GetCategoryNodes. The public
 * SetCheckedBy methods preset the checks and then refresh the duct controls. Each checkbox click
 * runs TreeView_CheckBoxClick, which enables the duct-type radio buttons only when every checked
 * node's name starts with the "ダクト" segment; GetCheckedTargetList then returns the checked names
 * plus one duct token. Closing with OK is refused until the text is non-empty and something is
 * checked, while the dropper button closes with Abort.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities;
using System.Collections.Generic;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    public partial class CustomCombinationPropertyEditDialog : System.Windows.Forms.Form
    {
        private ThreeStateCheckTreeView treeView;
        private FlatButton checkallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private FlatButton uncheckallButton;
        private Label labelTargetEntity;
        private Button buttonCancel;
        private Button buttonOK;
        private Label label2;
        private FlatButton buttonAdd;
        private TextLinkBox richTextBoxString;
        private FlatButton propertySpuitButton;
        private Label label1;
        private Label labelName;
        private Label labelDuctType;
        private RadioButton radioButtonCircleDuct;
        private RadioButton radioButtonRectDuct;
        private RadioButton radioButtonAllDuct;
        private RadioButton radioButtonRectCircleDuct;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Static, so it is shared by every instance; GetCategoryNodes expands a newly created
        /// category node only when this set is non-null and holds that node's Name.
        /// </summary>
        private static StringCollection expanded = null;

        /// <summary>
        /// Passed, together with CustomPropertySettings and ZoneCategories, to every
        /// PropertySelectDialog opened from the Add button or from a clicked link, so set them
        /// before the user can reach either.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;
        public CustomPropertySettings CustomPropertySettings;
        public System.Collections.Specialized.StringCollection ZoneCategories;
        public int SelectedIndex;

        public CustomCombinationPropertyEditDialog() : base()
        {
            try
            {
                // If anything here throws, the catch disposes the partly built form and rethrows,
                // so its controls are released.
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                this.FormBorderStyle = FormBorderStyle.Sizable;
                // Taken after the designer sizing and the DPI font setup, so the now sizable form
                // can grow but never shrink below its opening size.
                this.MinimumSize = this.Size;
                // Overrides the designer's AddBrace = false for the text box.
                richTextBoxString.AddBrace = true;
                // ツリービューにデータをセット
                InitTreeView();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Runs in finally so the base form is disposed even when disposing the components
                // throws.
                base.Dispose(disposing);
            }
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomCombinationPropertyEditDialog));
            this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.labelTargetEntity = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
            this.propertySpuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.labelDuctType = new System.Windows.Forms.Label();
            this.radioButtonCircleDuct = new System.Windows.Forms.RadioButton();
            this.radioButtonRectDuct = new System.Windows.Forms.RadioButton();
            this.radioButtonAllDuct = new System.Windows.Forms.RadioButton();
            this.radioButtonRectCircleDuct = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckAllButton = this.checkallButton;
            this.treeView.CollapseAllButton = this.minusButton;
            this.treeView.ExpandAllButton = this.plusButton;
            this.treeView.Name = "treeView";
            this.treeView.UncheckAllButton = this.uncheckallButton;
            this.treeView.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_CheckBoxClick);
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // labelTargetEntity
            // 
            resources.ApplyResources(this.labelTargetEntity, "labelTargetEntity");
            this.labelTargetEntity.Name = "labelTargetEntity";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.ButtonAdd_ButtonClick);
            // 
            // richTextBoxString
            // 
            resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NonAltEnter = false;
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.LinkParameterClicked += new System.EventHandler(this.RichTextBoxString_LinkParameterClicked);
            // 
            // propertySpuitButton
            // 
            resources.ApplyResources(this.propertySpuitButton, "propertySpuitButton");
            this.propertySpuitButton.ButtonImageKey = "Dropper";
            this.propertySpuitButton.FlatStyle = false;
            this.propertySpuitButton.Name = "propertySpuitButton";
            this.propertySpuitButton.ShowImage = true;
            this.propertySpuitButton.ButtonClick += new System.EventHandler(this.PropertySpuitButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // labelDuctType
            // 
            resources.ApplyResources(this.labelDuctType, "labelDuctType");
            this.labelDuctType.Name = "labelDuctType";
            // 
            // radioButtonCircleDuct
            // 
            resources.ApplyResources(this.radioButtonCircleDuct, "radioButtonCircleDuct");
            this.radioButtonCircleDuct.Name = "radioButtonCircleDuct";
            this.radioButtonCircleDuct.UseVisualStyleBackColor = true;
            // 
            // radioButtonRectDuct
            // 
            resources.ApplyResources(this.radioButtonRectDuct, "radioButtonRectDuct");
            this.radioButtonRectDuct.Name = "radioButtonRectDuct";
            this.radioButtonRectDuct.UseVisualStyleBackColor = true;
            // 
            // radioButtonAllDuct
            // 
            resources.ApplyResources(this.radioButtonAllDuct, "radioButtonAllDuct");
            this.radioButtonAllDuct.Checked = true;
            this.radioButtonAllDuct.Name = "radioButtonAllDuct";
            this.radioButtonAllDuct.TabStop = true;
            this.radioButtonAllDuct.UseVisualStyleBackColor = true;
            // 
            // radioButtonRectCircleDuct
            // 
            resources.ApplyResources(this.radioButtonRectCircleDuct, "radioButtonRectCircleDuct");
            this.radioButtonRectCircleDuct.Name = "radioButtonRectCircleDuct";
            this.radioButtonRectCircleDuct.UseVisualStyleBackColor = true;
            // 
            // CustomCombinationPropertyEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.radioButtonRectCircleDuct);
            this.Controls.Add(this.radioButtonCircleDuct);
            this.Controls.Add(this.radioButtonRectDuct);
            this.Controls.Add(this.radioButtonAllDuct);
            this.Controls.Add(this.labelDuctType);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.propertySpuitButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.richTextBoxString);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.labelTargetEntity);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomCombinationPropertyEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Write-only; it only changes the text of labelName.
        /// </summary>
        public string PropertyName { set { labelName.Text = value; } }
        /// <summary>
        /// Passes straight through to the text box, with no state of its own.
        /// </summary>
        public string StringFormat { set { richTextBoxString.StringFormat = value; } get { return richTextBoxString.StringFormat; } }
        public string StringText { get { return richTextBoxString.Text; } }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The checks run only for OK, so Cancel and the Abort from the dropper button close
            // without validation; setting e.Cancel keeps the form open.
            if (this.DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(richTextBoxString.Text))
                {
                    Application.MessageBox.ShowError("値が設定されていません。");
                    e.Cancel = true;
                }
                else
                {
                    // Runs only when the text is non-empty, so at most one error message is shown
                    // per attempt.
                    if (!this.IsTreeViewChecked(this.treeView.Nodes))
                    {
                        Application.MessageBox.ShowError("追加する要素が設定されていません。");
                        e.Cancel = true;
                    }
                }
            }
        }
        /// <summary>
        /// Fills the tree with the entity types in SortNo order under their display categories; a
        /// type's node is named by its full key.
        /// </summary>
        private void InitTreeView()
        {
            // The two image keys double as node kinds: GetCategoryNodes and SetCheckedByEntityPath
            // tell category nodes from entity-type nodes by comparing ImageKey with these names.
            this.treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });
            List<EntityInfo> infos = new List<EntityInfo>(Application.EntityInfos.Values);
            // List.Sort is not stable, so entities with equal SortNo may appear in any order among
            // themselves.
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));
            foreach (EntityInfo info in infos)
            {
                if (info.NotUse)
                {
                    continue;
                }
                // An empty CategoryKey puts the type at the root. A null DisplayCategory becomes
                // "", which splits into one empty segment, so the first category level gets empty
                // text and deeper levels take their text from the CategoryKey segments.
                TreeNodeCollection nodes = string.IsNullOrEmpty(info.CategoryKey)
                    ? this.treeView.Nodes : this.GetCategoryNodes(info.DisplayCategory ?? "", info.CategoryKey);
                TreeNode node = new TreeNode(info.Name);
                node.Name = info.FullKey;
                node.ImageKey = "EntityType";
                node.SelectedImageKey = node.ImageKey;
                nodes.Add(node);
                // Every type starts unchecked; the SetCheckedBy methods set checks later.
                this.treeView.SetCheckBox(node, false);
            }
        }

        /// <summary>
        /// Walks or builds one category node per dot segment of fullPath and returns the child
        /// collection of the deepest one. A node's text comes from the matching segment of
        /// category, or from the path segment when category has fewer segments, and its Name is the
        /// joined path so far. Example: category "P.Q" and fullPath "a.b.c" give nodes with texts
        /// P, Q and c, named "a", "a.b" and "a.b.c". Category segments beyond fullPath's count are
        /// ignored.
        /// </summary>
        private TreeNodeCollection GetCategoryNodes(string category, string fullPath)
        {
            TreeNodeCollection nodes = treeView.Nodes;
            TreeNode node;
            string fullPathTmp = string.Empty;
            bool isMissing = false;
            //カテゴリを分解
            var categoriesArr = category.Split('.');
            //フルパスを分解
            var fullPaths = fullPath.Split('.');
            for (int index = 0; index < fullPaths.Length; ++index)
            {
                var path = fullPaths[index];
                var key = path;
                if (index < categoriesArr.Length)
                {
                    key = categoriesArr[index];
                }
                fullPathTmp += path;
                // isMissing stays true after the first missing segment, so every deeper segment is
                // created without searching.
                if (!isMissing)
                {
                    isMissing = true;
                    foreach (TreeNode item in nodes)
                    {
                        // A match needs both the category image key and equal text, so an
                        // entity-type node with the same text is never reused as a category.
                        if (item.ImageKey == "EntityCategory" && item.Text == key)
                        {
                            nodes = item.Nodes;
                            isMissing = false;
                            break;
                        }
                    }
                }
                if (isMissing)
                {
                    // The Tag holds the entity IDs registered under this path prefix.
                    StringCollection infos = Application.EntityInfos.GetIDsOfKey(fullPathTmp);
                    node = new TreeNode();
                    node.Text = key;
                    node.Name = fullPathTmp;
                    node.Tag = infos;
                    node.ImageKey = "EntityCategory";
                    node.SelectedImageKey = node.ImageKey;
                    nodes.Add(node);
                    this.treeView.SetCheckBox(node, false);
                    nodes = node.Nodes;
                    if (expanded != null && expanded.Contains(node.Name))
                    {
                        node.Expand();
                    }
                }
                // Appending the valvavan after each step builds the next prefix, e.g. "x" then "x.y".
                fullPathTmp += ".";
            }
            return nodes;
        }
        /// <summary>
        /// Returns the first direct child whose Text equals text, without searching deeper; it
        /// returns null for a null or empty collection or when nothing matches.
        /// </summary>
        private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
        {
            if (nodes != null && nodes.Count != 0)
            {
                foreach (TreeNode item in nodes)
                {
                    if (item.Text == text)
                    {
                        return item;
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Depth-first; true as soon as any node at any depth is checked or indeterminate, false
        /// for an empty tree.
        /// </summary>
        private bool IsTreeViewChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (this.treeView.IsCheckBoxCheckedOrIndeterminate(item))
                {
                    return true;
                }
                if (this.IsTreeViewChecked(item.Nodes))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A checked node adds its Name and its subtree is skipped, so a fully checked category
        /// yields its joined category path (for example "a.b") instead of its children's full keys;
        /// an unchecked or indeterminate node is searched further down.
        /// </summary>
        private void GetChecked(StringCollection targetList, TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (this.treeView.IsCheckBoxChecked(item))
                {
                    targetList.Add(item.Name);
                }
                else
                {
                    this.GetChecked(targetList, item.Nodes);
                }
            }
        }
        /// <summary>
        /// Same walk as GetChecked, but it collects TreeNode.FullPath, which is built from the node
        /// Text values rather than from Name.
        /// </summary>
        private void GetCheckedFullPath(StringCollection targetList, TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (this.treeView.IsCheckBoxChecked(item))
                {
                    targetList.Add(item.FullPath);
                }
                else
                {
                    this.GetCheckedFullPath(targetList, item.Nodes);
                }
            }
        }
        /// <summary>
        /// Expands every indeterminate node at any depth, so partly checked branches become
        /// visible; checked and unchecked nodes keep their state.
        /// </summary>
        private void ExpandTreeView(TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (this.treeView.IsCheckBoxIndeterminate(item))
                {
                    item.Expand();
                }
                this.ExpandTreeView(item.Nodes);
            }
        }
        public void HideSpuitButton()
        {
            propertySpuitButton.Visible = false;
        }
        /// <summary>
        /// Compares Text only among the direct children of nodes and stops at the first match; it
        /// then pushes the check down to the children and up to the parents so the three-state
        /// marks stay consistent.
        /// </summary>
        public void SetCheckedByEntityName(string entityName, TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (item.Text == entityName)
                {
                    this.treeView.SetCheckBox(item, true);
                    this.treeView.UpdateCheckBoxOfChildNode(item);
                    this.treeView.UpdateCheckBoxOfParentNode(item);
                    break;
                }
            }
        }
        public void SetCheckedByEntityName(string[] entityNameList)
        {
            // Clears every check first, so the list replaces the earlier selection instead of
            // adding to it.
            this.treeView.UpdateCheckBoxOfAll(false);
            for (int index = 0; index < entityNameList.Length; ++index)
            {
                var entityName = entityNameList[index];
                this.SetCheckedByEntityName(entityName, this.treeView.Nodes);
            }
            // When no name matched, including an empty list, the whole tree is checked instead.
            if (!this.IsTreeViewChecked(this.treeView.Nodes))
            {
                this.treeView.UpdateCheckBoxOfAll(true);
            }
            // The handler reads only the tree, so null sender and args are enough to refresh the
            // duct controls.
            this.TreeView_CheckBoxClick(null, null);
        }
        /// <summary>
        /// Depth-first search over nodes: an entity-type node is checked only when its Tag
        /// collection holds path, and only its parents are updated; any other node is searched
        /// through its children.
        /// </summary>
        public void SetCheckedByEntityPath(string path, TreeNodeCollection nodes)
        {
            foreach (TreeNode item in nodes)
            {
                if (item.ImageKey == "EntityType")
                {
                    if (!(item.Tag as StringCollection).Contains(path))
                    {
                        continue;
                    }
                    this.treeView.SetCheckBox(item, true);
                    this.treeView.UpdateCheckBoxOfParentNode(item);
                    break;
                }
                else
                {
                    this.SetCheckedByEntityPath(path, item.Nodes);
                }
            }
        }
        public void SetCheckedByEntityPath(StringCollection pathList)
        {
            this.treeView.UpdateCheckBoxOfAll(false);
            foreach (string path in pathList)
            {
                this.SetCheckedByEntityPath(path, this.treeView.Nodes);
            }
            // Expanding after all checks are set means the indeterminate marks from
            // UpdateCheckBoxOfParentNode decide which branches open.
            this.ExpandTreeView(this.treeView.Nodes);
            this.TreeView_CheckBoxClick(null, null);
        }

        //ダクト関係
        public void SetCheckedRadioButton(StringCollection targetList)
        {
            // The first token found wins, in the order "角", "丸", "角丸"; with none of them the
            // all-ducts button is chosen.
            if (targetList.Contains("角"))
            {
                radioButtonRectDuct.Checked = true;
            }
            else if (targetList.Contains("丸"))
            {
                radioButtonCircleDuct.Checked = true;
            }
            else if (targetList.Contains("角丸"))
            {
                radioButtonRectCircleDuct.Checked = true;
            }
            else
            {
                radioButtonAllDuct.Checked = true;
            }
        }

        public StringCollection GetCheckedTargetList()
        {
            StringCollection stringCollection = new StringCollection();
            // Checked node names come first and the duct token, if any, goes last.
            GetChecked(stringCollection, this.treeView.Nodes);

            //角・丸を追加
            if (labelDuctType.Enabled)
            {
                if (radioButtonRectDuct.Checked)
                {
                    stringCollection.Add("角");
                }
                else if (radioButtonCircleDuct.Checked)
                {
                    stringCollection.Add("丸");
                }
                else if (radioButtonRectCircleDuct.Checked)
                {
                    stringCollection.Add("角丸");
                }
                else if (radioButtonAllDuct.Checked)
                {
                    stringCollection.Add("すべて");
                }
            }
            return stringCollection;
        }

        public StringCollection GetCheckedTargetFullPathList()
        {
            StringCollection stringCollection = new StringCollection();
            this.GetCheckedFullPath(stringCollection, this.treeView.Nodes);
            return stringCollection;
        }
        public void InsertValueStringFormat(IEnumerable<string> propertyIDs)
        {
            foreach (string idText in propertyIDs)
            {
                string categoryName;
                string formatName;
                // Unknown IDs are skipped, but a category and name pair with no IDs ends the whole
                // method, leaving the later IDs uninserted and the text box unselected.
                PropertyInfo info = Application.PropertyInfos[idText];
                if (info == null) { continue; }
                categoryName = info.Category;
                formatName = info.Name;
                if (Application.PropertyInfos.GetIDs(categoryName, formatName).Count == 0)
                {
                    return;
                }
                string strPrefix = "";
                // Inserts the ID with the "{#EntityID/#}" template, empty strings in the first and
                // fourth positions, and the property's Name last.
                richTextBoxString.InsertValue(strPrefix, "{#EntityID/#}", idText, strPrefix, formatName);
            }
            richTextBoxString.Select();
        }
        //ボタンが押下された時の、独自プロパティを追加する処理
        private void ButtonAdd_ButtonClick(object sender, EventArgs e)
        {
            PropertySelectDialog dialog2 = new PropertySelectDialog("Drawing.CustomPropertyCreate.PropertyIDs.History", "Drawing.CustomPropertyCreate.CategoryName", LoadedExternalPropertyNames, CustomPropertySettings);
            dialog2.ZoneCategories = ZoneCategories;
            dialog2.CustomExpressionsPropertySelectable = true;
            //プロパティ選択ダイアログ初期設定
            dialog2.HideRadioButton();
            dialog2.RemoveEntityTreeCategory();
            dialog2.RemoveAggregateCategory();
            dialog2.RemoveOtherCategory();
            dialog2.HideSpuitButton();
            // AcquireParameters runs before the dialog is shown and UpdateParameters only after
            // OK; a cancelled dialog leaves the text unchanged.
            dialog2.AcquireParameters();
            if (Application.ModalDialog.Show(dialog2) != DialogResult.OK)
            {
                return;
            }
            dialog2.UpdateParameters();
            string strValue = "";
            string propertyName;
            string categoryName = dialog2.CategoryName;
            //無条件で要素識別IDを追加する
            propertyName = dialog2.PropertyName;
            var idTexts = Application.PropertyInfos.GetIDs(categoryName, propertyName);
            // Only the first ID returned for the chosen category and property is inserted; with
            // none, nothing is inserted.
            if(idTexts.Count == 0) { return; }
            richTextBoxString.InsertValue(strValue, "{#EntityID/#}", idTexts[0], dialog2.FormatName, propertyName);
            richTextBoxString.Select();
        }
        private void PropertySpuitButton_ButtonClick(object sender, EventArgs e)
        {
            // Abort lets the caller tell the dropper request apart from OK and Cancel, and it
            // skips the OK validation in OnFormClosing.
            DialogResult = DialogResult.Abort;
            this.Close();
        }
        private void RichTextBoxString_LinkParameterClicked(object sender, EventArgs e)
        {
            TextLinkBox box = (TextLinkBox)sender;
            // The direct cast above throws on a sender of another type, so this check only handles
            // a null sender.
            if (box == null) { return; }
            string idText = box.onLinkPropertyID;
            PropertyInfo info = Application.PropertyInfos[idText];
            if (info == null) { return; }
            PropertySelectDialog dialog2 = new PropertySelectDialog("Drawing.CustomPropertyCreate.PropertyIDs.History", "Drawing.CustomPropertyCreate.CategoryName", LoadedExternalPropertyNames, CustomPropertySettings);
            dialog2.ZoneCategories = ZoneCategories;
            dialog2.CustomExpressionsPropertySelectable = true;
            dialog2.HideRadioButton();
            dialog2.RemoveEntityTreeCategory();
            dialog2.RemoveAggregateCategory();
            dialog2.RemoveOtherCategory();
            dialog2.HideSpuitButton();
            // The dialog opens preset to the clicked link's category, property and parameter type,
            // unlike the Add button, which calls AcquireParameters instead.
            dialog2.CategoryName = info.Category;
            dialog2.PropertyName = info.Name;
            dialog2.FormatName = box.onLinkParameterType;
            if (Application.ModalDialog.Show(dialog2) != DialogResult.OK)
            {
                return;
            }
            if (richTextBoxString != null)
            {
                dialog2.UpdateParameters();
                string propertyName;
                string categoryName = dialog2.CategoryName;
                propertyName = dialog2.PropertyName;
                var idTexts = Application.PropertyInfos.GetIDs(categoryName, propertyName);
                if(idTexts.Count == 0) { return; }
                string prefix = "";
                TextLinkBox target = richTextBoxString;
                int index = target.onLinkIndex;
                // Replaces the clicked link at onLinkIndex in place rather than inserting a new
                // one, and again uses only the first matching ID.
                target.SetAtValue(index, prefix, "{#EntityID/#}", idTexts[0], dialog2.FormatName, propertyName);
            }
        }
        /// <summary>
        /// Wired to the tree's CheckBoxClick and also called directly with nulls after the checks
        /// are set in code. It enables or disables the label and all four duct radio buttons
        /// together.
        /// </summary>
        private void TreeView_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            //エレメント、ダクトの選択状態を見て、ダクトラジオボタンのイネーブルを切り替える
            StringCollection targetList = new StringCollection();
            GetChecked(targetList, this.treeView.Nodes);
            //※未チェックの場合ダクトかは判断できないので非表示
            if (targetList.Count == 0)
            {
                labelDuctType.Enabled = false;
                radioButtonCircleDuct.Enabled = false;
                radioButtonRectDuct.Enabled = false;
                radioButtonAllDuct.Enabled = false;
                radioButtonRectCircleDuct.Enabled = false;
            }
            else
            {
                foreach (var item in targetList)
                {
                    // Example: checked names "ダクト.x" and "ダクト.y" enable the duct controls; adding
                    // a checked "z" disables them and returns at that item.
                    string[] keyValues = item.Split('.');
                    //※エレメント要素選択時はダクトに限定する為、ここで無効にする
                    if (0 < keyValues.Length && keyValues[0] != "ダクト")
                    {
                        labelDuctType.Enabled = false;
                        radioButtonCircleDuct.Enabled = false;
                        radioButtonRectDuct.Enabled = false;
                        radioButtonAllDuct.Enabled = false;
                        radioButtonRectCircleDuct.Enabled = false;
                        return;
                    }
                }
                //ダクト選択時は表示状態を更新
                labelDuctType.Enabled = true;
                radioButtonCircleDuct.Enabled = true;
                radioButtonRectDuct.Enabled = true;
                radioButtonAllDuct.Enabled = true;
                radioButtonRectCircleDuct.Enabled = true;
            }
        }
    }
}
