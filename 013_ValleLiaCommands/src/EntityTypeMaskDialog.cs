/*
 * Shows a dialog where entity types are picked through a three-state check tree, and exchanges the
 * choice as a StringCollection of the IDs whose leaves are left unchecked. The constructor builds
 * the tree once from Application.EntityInfos, creating category nodes along dotted category paths.
 * Callers then pass the current exclusions to SetChecked and, after the dialog returns, read them
 * back with GetChecked. A leaf's Name holds one or more IDs joined by '|', and both directions
 * split it the same way. The expanded category nodes are saved to a static collection when a
 * dialog closes and reapplied as the next dialog creates its category nodes.
 */
namespace ValleLia.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// Summary description for EntityTypeMaskDialog.
    /// </summary>
    public partial class EntityTypeMaskDialog : Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.IContainer components = null;
        private Button okButton;
        private ValleLia.Forms.Controls.FlatButton allButton;
        private ValleLia.Forms.Controls.FlatButton allOffButton;
        /// <summary>
        /// Category nodes are told apart from leaves by the ImageKey "EntityCategory" throughout;
        /// leaves use "EntityType".
        /// </summary>
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
        private ValleLia.Forms.Controls.FlatButton minusButton;
        private ValleLia.Forms.Controls.FlatButton plusButton;
        /// <summary>
        /// Full dotted Name paths of the category nodes that were expanded when the last dialog
        /// closed; it is static and so shared by every instance, and null until the first dialog
        /// closes.
        /// </summary>
        private static StringCollection expanded;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EntityTypeMaskDialog()
        {
            // Stays false if any step below throws, so the finally block disposes the half-built
            // form before the exception reaches the caller.
            bool initialized = false;

            try
            {
                this.InitializeComponent();

                // Overrides the None border that InitializeComponent applies last, so the dialog
                // can be resized.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                Application.DpiHelper.SetupDefaultFont(this);

                // Builds every node here, so SetChecked has a complete tree to work on once
                // construction returns.
                this.InitTreeView();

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

        /// <summary>
        /// Initialize the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityTypeMaskDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.allButton = new ValleLia.Forms.Controls.FlatButton();
            this.allOffButton = new ValleLia.Forms.Controls.FlatButton();
            this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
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
            // allButton
            // 
            resources.ApplyResources(this.allButton, "allButton");
            this.allButton.FlatStyle = false;
            this.allButton.Name = "allButton";
            this.allButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // allOffButton
            // 
            resources.ApplyResources(this.allOffButton, "allOffButton");
            this.allOffButton.FlatStyle = false;
            this.allOffButton.Name = "allOffButton";
            this.allOffButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allOffButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allOffButton.ButtonClick += new System.EventHandler(this.allOffButton_Click);
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckAllButton = this.allButton;
            this.treeView.CollapseAllButton = this.minusButton;
            this.treeView.ExpandAllButton = this.plusButton;
            this.treeView.Name = "treeView";
            this.treeView.UncheckAllButton = this.allOffButton;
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
            // EntityTypeMaskDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.allOffButton);
            this.Controls.Add(this.allButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EntityTypeMaskDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set the checks.
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="names"></param>
        private void SetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    this.SetChecked(node.Nodes, names);
                    // Runs after the recursive call, so the category is updated only once its
                    // children's boxes are final.
                    this.treeView.SetCheckBoxByChild(node);
                }
                else if (names == null)
                {
                    // A null collection means nothing is excluded, so every leaf is checked.
                    this.treeView.SetCheckBox(node, true);
                }
                else
                {
                    // A leaf starts unchecked and is checked as soon as one of its IDs is missing
                    // from names; for Name "L1|L2" and names {"L1"}, "L2" is missing and the leaf
                    // is checked, while names {"L1","L2"} leaves it unchecked.
                    this.treeView.SetCheckBox(node, false);

                    string[] entities = node.Name.Split('|');

                    for (int i = 0; i < entities.Length; i++)
                    {
                        string category = entities[i];

                        if (!names.Contains(category))
                        {
                            this.treeView.SetCheckBox(node, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the checks.
        /// </summary>
        /// <param name="names"></param>
        public void SetChecked(StringCollection names)
        {
            // names lists excluded IDs; passing null checks all leaves.
            this.SetChecked(this.treeView.Nodes, names);
        }

        /// <summary>
        /// Get the checks.
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="names"></param>
        private void GetChecked(TreeNodeCollection nodes, StringCollection names)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    this.GetChecked(node.Nodes, names);
                }
                else if (this.treeView.IsCheckBoxUnchecked(node))
                {
                    // An unchecked leaf contributes every ID joined in its Name, so a merged leaf
                    // "L1|L2" adds both, and passing the result to SetChecked leaves it unchecked
                    // again.
                    string[] entities = node.Name.Split('|');

                    names.AddRange(entities);
                }
            }
        }

        /// <summary>
        /// Get the checks.
        /// </summary>
        /// <returns></returns>
        public StringCollection GetChecked()
        {
            // Returns an empty collection, not null, when no leaf is unchecked.
            StringCollection names = new StringCollection();

            this.GetChecked(this.treeView.Nodes, names);

            return names;
        }

        /// <summary>
        /// Get the category nodes.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private TreeNodeCollection GetCategoryNodes(string category)
        {
            // Starts at the root and descends one level per matched segment.
            TreeNodeCollection nodes = this.treeView.Nodes;

            bool unmatched = false;

            // The category path is valvavan-separated. For example, "Shapes.Curves" walks "Shapes" and
            // then "Curves". Each new node's Name is the path up to itself ("Shapes", then
            // "Shapes.Curves"), which is the key stored in expanded.
            string[] categories = category.Split('.');

            string path = string.Empty;

            for (int i = 0; i < categories.Length; i++)
            {
                path += categories[i];

                // While unmatched is false, existing category nodes are still being matched by Text.
                // After the first segment that has no match, every remaining segment is created
                // without searching.
                if (!unmatched)
                {
                    unmatched = true;

                    foreach (TreeNode node in nodes)
                    {
                        // Only category nodes are compared, so a leaf whose text equals a segment
                        // is never descended into.
                        if (node.ImageKey == "EntityCategory")
                        {
                            string c = categories[i];

                            if (node.Text == c)
                            {
                                nodes = node.Nodes;

                                unmatched = false;

                                break;
                            }
                        }
                    }

                    if (!unmatched)
                    {
                        // A matched segment only extends the path; the next segment is then
                        // searched among this node's children.
                        path += ".";
                        continue;
                    }
                }

                // Example: with "Shapes" already present, "Shapes.Curves" matches Shapes and then
                // finds no Curves, so a node with Text "Curves" and Name "Shapes.Curves" is
                // created here and its Nodes are returned.
                TreeNode n = new TreeNode();

                n.Text = categories[i];
                n.Name = path;
                n.ImageKey = "EntityCategory";
                n.SelectedImageKey = n.ImageKey;

                nodes.Add(n);

                nodes = n.Nodes;

                // Restores the state saved by an earlier dialog, after Add so the node already
                // belongs to the tree.
                if (expanded != null && expanded.Contains(n.Name))
                {
                    n.Expand();
                }

                path += ".";
            }

            // Returns the deepest category's child collection, where the caller adds the leaf.
            return nodes;
        }

        /// <summary>
        /// Fills the tree with the entity types that can be masked, in SortNo order, each under
        /// its category path. Types shown under one name in one category share a leaf whose Name
        /// joins their IDs with '|'.
        /// </summary>
        private void InitTreeView()
        {
            this.treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });

            List<EntityInfo> infos = new List<EntityInfo>(Application.EntityInfos.Values);
            // Sorting by SortNo fixes the order in which leaves are added, and so which ID comes
            // first in a merged Name.
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));
            foreach (EntityInfo info in infos)
            {
                // Types flagged NotUse or NotTypeMask get no node, so they never appear in
                // GetChecked.
                if (info.NotUse || info.NotTypeMask)
                {
                    continue;
                }
                // A null or empty DisplayCategory puts the type directly at the root.
                TreeNodeCollection nodes = string.IsNullOrEmpty(info.DisplayCategory) ? this.treeView.Nodes : this.GetCategoryNodes(info.DisplayCategory);
                TreeNode node = this.GetTreeNodeByText(nodes, info.Name);
                // Only an existing leaf is merged, while a category node with the same text gets a
                // separate leaf beside it; two types named "Line" with IDs "L1" and "L2" in one
                // category end as one leaf named "L1|L2".
                if (node != null && node.ImageKey == "EntityType")
                {
                    node.Name += "|" + info.ID;
                    continue;
                }
                node = new TreeNode(info.Name);
                node.Name = info.ID;
                node.ImageKey = "EntityType";
                node.SelectedImageKey = node.ImageKey;
                nodes.Add(node);
            }
        }

        /// <summary>
        /// Get the expands.
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="names"></param>
        private void GetExpand(TreeNodeCollection nodes, StringCollection names)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityCategory")
                {
                    if (node.IsExpanded)
                    {
                        // Stores the full path Name, the key GetCategoryNodes checks; children of
                        // a collapsed category are still visited below so their own state is kept.
                        names.Add(node.Name);
                    }

                    this.GetExpand(node.Nodes, names);
                }
            }
        }

        /// <summary>
        /// Get the tree node by text.
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
        {
            // No nodes means no match, and the caller then adds a new node.
            if (nodes == null || nodes.Count == 0)
            {
                return null;
            }

            foreach (TreeNode node in nodes)
            {
                // Returns the first node with exactly this Text, whether it is a category or a
                // leaf.
                if (node.Text == text)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Method to preform other functions after the window is closed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The shared collection is reused and emptied, so only the most recently closed
            // dialog's state is kept.
            if (expanded == null)
            {
                expanded = new StringCollection();
            }
            else
            {
                expanded.Clear();
            }

            // Read before the base call, while the tree's nodes are still in place.
            this.GetExpand(this.treeView.Nodes, expanded);

            base.OnFormClosed(e);
        }

        /// <summary>
        /// HANDLES THE EVENT 'allOffButton.Click'.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The EventArgs associated with the event.</param>
        private void allOffButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(
   System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // When disposing, the components container is released first, and the finally block
            // still disposes the base form if that throws.
            if (disposing)
            {
                try { this.DisposeComponents(); }
                finally { base.Dispose(true); }
            }
            else { base.Dispose(false); }
        }
        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = this.components;
            if (null != container) { container.Dispose(); }
            // Keeps this form reachable until the container has been disposed.
            GC.KeepAlive(this);
        }
    }
}
