/*
 * Dialog that lets the user choose numbering duct entity types in a three-state checkbox tree
 * grouped by dotted display categories. The constructor builds the tree through InitTreeView and
 * GetCategoryNodes; callers then push the current selection in with SetChecked, show the dialog,
 * and read the selection back with GetChecked. Category nodes are told apart by the ImageKey
 * "EntityCategory" and carry their dotted path in Name; leaf nodes carry entity IDs in Name,
 * joined by '|' when several share one node. The static expanded list carries which categories
 * were open from one closed dialog to the next one built.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    // YFabricateNumberingDuctMaskDialog
    public partial class YFabricateNumberingDuctMaskDialog : Form
    {
        private ThreeStateCheckTreeView treeView;
        private Button cancelButton;
        private Button okButton;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private IContainer components;
        /// <summary>
        /// Shared by every instance for the life of the process: it stays null until the first
        /// dialog closes, then holds the Name of each category node that was expanded at close.
        /// </summary>
        private static StringCollection expanded;

        // コンストラクタ
        public YFabricateNumberingDuctMaskDialog()
        {
            bool bSucceeded = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                InitTreeView();
                bSucceeded = true; // 成功した
            }
            finally
            {
                if (!bSucceeded)
                {
                    base.Dispose(true);
                }
            }
        }

        // Clean up any resources being used.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // components 
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingDuctMaskDialog));
            this.treeView = new ThreeStateCheckTreeView();
            this.checkallButton = new FlatButton();
            this.minusButton = new FlatButton();
            this.plusButton = new FlatButton();
            this.uncheckallButton = new FlatButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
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
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // YFabricateNumberingDuctMaskDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.treeView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YFabricateNumberingDuctMaskDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion

        // SetChecked (TreeView)
        private bool SetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            // Returns true if any node at this level ends checked or indeterminate; neither the
            // recursive call nor the public overload uses the result.
            bool ret = false;
            foreach (TreeNode i in nodes)
            {
                if ((string)i.ImageKey == "EntityCategory")
                {
                    // 下層
                    this.SetChecked(i.Nodes, names); // 下層
                    // Runs after the children are set, so the category's box is derived from their
                    // final states.
                    this.treeView.UpdateCheckBoxByChildNode(i);
                }
                else if (names == null)
                {
                    // A null list clears every leaf.
                    this.treeView.SetCheckBox(i, false);
                }
                else
                {
                    // A leaf starts checked and is cleared as soon as one of its '|'-joined IDs is
                    // missing from names; Name "A|B" with names {A} ends unchecked, with {A, B}
                    // checked.
                    this.treeView.SetCheckBox(i, true);
                    string[] buf = ((string)i.Name).Split(new char[] { '|' });
                    for (int j = 0 ; j < buf.Length ; j++)
                    {
                        if (!names.Contains(buf[j])) { this.treeView.SetCheckBox(i, false); break; }
                    }
                }

                // 選択判定（"完全にチェックされている"もしくは"部分的にチェックされている"）
                ret |= this.treeView.IsCheckBoxCheckedOrIndeterminate(i);
            }
            GC.KeepAlive(this);
            return ret;
        }
        // SetChecked
        public void SetChecked(StringCollection names)
        {
            this.SetChecked(this.treeView.Nodes, names);
            GC.KeepAlive(this);
        }

        // GetChecked (TreeView)
        private void GetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            foreach (TreeNode i in nodes)
            {
                if ((string)i.ImageKey == "EntityCategory")
                {
                    this.GetChecked(i.Nodes, names); // 下層
                }
                else if (this.treeView.IsCheckBoxCheckedOrIndeterminate(i)) // 選択判定（"完全にチェックされている"もしくは"部分的にチェックされている"）
                {
                    // Every ID of a shared node is returned, so "A|B" adds both A and B; category
                    // nodes add nothing of their own.
                    string[] buf = ((string)i.Name).Split(new char[] { '|' });
                    names.AddRange(buf);
                }
            }
            GC.KeepAlive(this);
        }
        // GetChecked
        public StringCollection GetChecked()
        {
            StringCollection ret = new StringCollection();
            this.GetChecked(this.treeView.Nodes, ret);
            GC.KeepAlive(this);
            return ret;
        }
        // InitTreeView
        // Lists the duct types that can be numbered under their display categories. Categories
        // that were collapsed when the dialog last closed start collapsed again.
        private void InitTreeView()
        {
            this.treeView.ImageList = SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });
            System.Collections.Generic.List<string> types = ValleLia.Application.EntityInfos.GetNumberingDuctTypes();
            foreach (var info in ValleLia.Application.EntityInfos.Values)
            {
                // Skips types outside the numbering list and types marked NotUse.
                if (!types.Contains(info.ID) || info.NotUse)
                {
                    continue;
                }
                TreeNodeCollection nodes = this.GetCategoryNodes(info.DisplayCategory);
                // Looks for an existing node with the same display text in that category, so
                // same-named types end up on one node.
                TreeNode node = this.GetTreeNodeByText(nodes, info.Name);
                if (node == null)
                {
                    node = new TreeNode();
                    node.Name = info.ID;
                    node.Text = info.Name;
                    node.ImageKey = "EntityType";
                    node.SelectedImageKey = node.ImageKey;
                    nodes.Add(node);
                    this.treeView.SetCheckBox(node, false);
                }
                else
                {
                    // Types with one display name in one category share a node: "X|Y".
                    node.Name = node.Name + "|" + info.ID;
                }
            }
            // Categories are created expanded, so with no saved state from an earlier dialog the
            // tree stays fully expanded.
            if (expanded != null)
            {
                this.RestoreExpand(this.treeView.Nodes);
            }
            GC.KeepAlive(this);
        }
        // RestoreExpand (TreeView)
        private void RestoreExpand(TreeNodeCollection nodes)
        {
            foreach (TreeNode i in nodes)
            {
                if ((string)i.ImageKey == "EntityCategory")
                {
                    // Only collapsing is needed, as every category starts expanded; matching is on
                    // the dotted path in Name, so equal texts under different parents stay apart.
                    if (!expanded.Contains(i.Name))
                    {
                        i.Collapse();
                    }
                    this.RestoreExpand(i.Nodes);
                }
            }
        }
        // GetCategoryNodes
        private TreeNodeCollection GetCategoryNodes(string category)
        {
            // Walks the dotted path one segment at a time, matching category nodes by Text. Once a
            // segment is not found, notFound stays true and every later segment is created without
            // searching. For "Air.Supply" with only "Air" present, Air is found and a new node
            // with Text "Supply" and Name "Air.Supply" is added under it.
            TreeNodeCollection current = this.treeView.Nodes;
            bool notFound = false;
            // A null category throws NullReferenceException here; an empty one yields a single
            // empty segment.
            string[] buf = category.Split(new char[] { '.' });
            string name = string.Empty;
            for (int i = 0 ; i < buf.Length ; i++)
            {
                name += (string)buf[i];
                if (!notFound)
                {
                    notFound = true;
                    foreach (TreeNode j in current)
                    {
                        if ((string)j.ImageKey == "EntityCategory")
                        {
                            if (j.Text == buf[i])
                            {
                                current = j.Nodes;
                                notFound = false;
                                break;
                            }
                        }
                    }
                }
                if (notFound)
                {
                    TreeNode node = new TreeNode();
                    node.Text = buf[i];
                    node.Name = name;
                    node.ImageKey = "EntityCategory";
                    node.SelectedImageKey = node.ImageKey;
                    current.Add(node);
                    this.treeView.SetCheckBox(node, false);
                    current = node.Nodes;
                    // New categories are expanded, which RestoreExpand relies on.
                    node.Expand();
                }
                name += ".";
            }
            GC.KeepAlive(this);
            return current;
        }
        // GetExpand (TreeView)
        private void GetExpand(TreeNodeCollection nodes, StringCollection names)
        {
            foreach (TreeNode i in nodes)
            {
                if ((string)i.ImageKey == "EntityCategory")
                {
                    if (i.IsExpanded)
                    {
                        names.Add(i.Name);
                    }
                    // Children are visited even under a collapsed parent, so their own expanded
                    // state is recorded too.
                    this.GetExpand(i.Nodes, names);
                }
            }
            GC.KeepAlive(this);
        }
        // GetTreeNodeByText (TreeView)
        private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
        {
            if (nodes == null || nodes.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            foreach (TreeNode i in nodes)
            {
                // Returns the first node of any kind whose Text matches exactly; null when none
                // does.
                if (i.Text == text)
                {
                    GC.KeepAlive(this);
                    return i;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        // OnFormClosed
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The static list is reused and cleared, so it holds only the state of the most
            // recently closed dialog.
            if (expanded == null)
            {
                expanded = new StringCollection();
            }
            else
            {
                expanded.Clear();
            }
            this.GetExpand(this.treeView.Nodes, expanded);
            base.OnFormClosed(e);
        }
        static YFabricateNumberingDuctMaskDialog()
        {
        }
    }
}
