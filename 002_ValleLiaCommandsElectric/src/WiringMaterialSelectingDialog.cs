/*
 * Lets the user pick, add, rename, move and delete wiring materials shown as a two-level tree of
 * group folders and material nodes. The constructor takes a clone of the article mark setting, and
 * OnShown fills the tree from that clone's material candidate. While the dialog is open, edits
 * change only the tree. UpDateMaterialCandidate copies the tree back into the clone before the add
 * and edit dialogs open, and again on closing. SelectedID follows the current material, and
 * callers read SelectedID, SelectedGroup, SelectedName and MaterialCandiate after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    public partial class WiringMaterialSelectingDialog : Form
    {
        /// <summary>
        /// Private copy made in the constructor, so tree edits reach the caller's setting only
        /// through MaterialCandiate.
        /// </summary>
        private ArticleMarkSetting articleMarkSetting;
        private UInt32Collection usedIDs;
        /// <summary>
        /// IDs that DeleteArticleInfo refuses to delete, alongside the IDs held by the setting's
        /// own article mark infos.
        /// </summary>
        private List<uint> currentMaterialIDs;

        /// <summary>
        /// Zero means no preference, and InitTreeView then selects the first material it builds.
        /// </summary>
        public uint SelectedID;
        /// <summary>
        /// Set by every add, edit, delete and move so that closing with Cancel still writes the
        /// tree back.
        /// </summary>
        public bool IsChangedMaterialCandiate = false;

        public WiringMaterialSelectingDialog(ArticleMarkSetting setting, List<uint> materialIDs, uint id, UInt32Collection usedIDs)
        {
            try
            {
                this.InitializeComponent();
                // Cloning keeps the caller's setting unchanged while the user edits the tree.
                this.articleMarkSetting = setting.Clone();
                this.currentMaterialIDs = materialIDs;
                this.SelectedID = id;
                this.usedIDs = usedIDs;
            }
            catch
            {
                // Disposes the partly built form before the exception propagates.
                base.Dispose(true);
                throw;
            }
        }

        public string SelectedGroup
        {
            get
            {
                string group = null;
                TreeNode selectNode = this.treeView1.SelectedNode;
                if (selectNode != null)
                {
                    char[] separator = new char[] { '\\' };
                    string[] ary = selectNode.FullPath.Split(separator);
                    if (0 < ary.Length)
                    {
                        // The first FullPath segment is the top-level node, so for a top-level
                        // node this returns its own text.
                        group = ary[0];
                    }
                }

                return group;
            }
        }

        public string SelectedName
        {
            get
            {
                string name = null;
                TreeNode selectNode = this.treeView1.SelectedNode;
                if (selectNode != null)
                {
                    char[] separator = new char[] { '\\' };
                    string[] ary = selectNode.FullPath.Split(separator);
                    // Only nodes below a top-level folder yield a name; a top-level node gives
                    // null.
                    if (1 < ary.Length)
                    {
                        name = selectNode.Text;
                    }
                }

                return name;
            }
        }

        public UInt32Collection UsedIDs
        {
            get
            {
                return this.usedIDs;
            }
            set
            {
                this.usedIDs = value;
            }
        }

        public WiringMaterialInfos MaterialCandiate
        {
            get
            {
                // Reflects the tree only after UpDateMaterialCandidate has run, which
                // OnFormClosing does on OK, and on Cancel when a change was flagged.
                return this.articleMarkSetting.MaterialCandidate;
            }
        }

        private void InitTreeView()
        {
            this.treeView1.Nodes.Clear();

            treeView1.ImageList = SmallImages.CreateImageList(16, 16,
                "Folder", "File");

            // Stays a detached node if no category is chosen below, so the tree ends up with no
            // matching selection.
            var root = new TreeNode(); ;

            var infos = this.articleMarkSetting.MaterialCandidate.MaterialInfos;

            foreach (var category in infos)
            {
                // Returns the top-level collection for an empty info, or else the Nodes of the
                // folder named after its group, creating that folder when it does not exist yet.
                var categoryNodeCollection = this.GetCategoryNodes(category);
                if (categoryNodeCollection == null) continue;
                var prevCategoryNode = this.GetTreeNodeByText(categoryNodeCollection, category);
                // A second info with the same material name in the same place is skipped and gets
                // no node.
                if (prevCategoryNode != null) continue;

                var categoryNode = new TreeNode();
                categoryNode.Name = category.ID.ToString();
                categoryNode.Text = category.MaterialName;
                categoryNode.ImageKey = "File";
                categoryNode.SelectedImageKey = categoryNode.ImageKey;
                categoryNode.Tag = category;
                categoryNodeCollection.Add(categoryNode);

                // With SelectedID 0, the first category node sets SelectedID to its own ID. Later
                // ones then match only on that ID, so the first material built is the one
                // selected.
                if (this.SelectedID == 0 || category.ID == this.SelectedID)
                {
                    root = categoryNode;
                    this.SelectedID = category.ID;
                }
            }
            this.treeView1.Focus();
            this.treeView1.SelectedNode = root;
            // Called explicitly because assigning SelectedNode to a node that is not in the tree
            // may not raise AfterSelect.
            this.SetControlEnabled();

        }

        private TreeNodeCollection GetCategoryNodes(WiringMaterialInfo category)
        {
            TreeNodeCollection rootCategoryCollection = this.treeView1.Nodes;

            // Empty infos are placed straight into the top-level collection with no folder.
            if (!category.IsEmpty())
            {
                bool isNewCategory = true;
                foreach (TreeNode categoryNode in rootCategoryCollection)
                {
                    // Only folder nodes count as groups, so a top-level material whose text equals
                    // a group name is not used as its folder.
                    if (categoryNode.ImageKey != "Folder")
                    {
                        continue;
                    }

                    if (categoryNode.Text == category.GroupName)
                    {
                        rootCategoryCollection = categoryNode.Nodes;
                        isNewCategory = false;
                        break;
                    }
                }

                if (isNewCategory)
                {
                    var newCategoryNode = new TreeNode();
                    newCategoryNode.Text = category.GroupName;
                    newCategoryNode.Name = category.ID.ToString();
                    newCategoryNode.ImageKey = "Folder";
                    newCategoryNode.SelectedImageKey = newCategoryNode.ImageKey;
                    rootCategoryCollection.Add(newCategoryNode);
                    rootCategoryCollection = newCategoryNode.Nodes;
                }
            }

            return rootCategoryCollection;
        }

        /// <summary>
        /// Matches on display text only, so two materials with the same name in one folder count as
        /// one.
        /// </summary>
        private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, WiringMaterialInfo category)
        {
            if (nodes != null && nodes.Count != 0)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Text == category.MaterialName)
                    {
                        return node;
                    }
                }
                return null;
            }
            return null;
        }

        private void AddArticleInfo(uint id, string group, string material)
        {
            TreeNodeCollection rootCategoryCollection = this.treeView1.Nodes;

            // True here means that a top-level node with the group's text was found. It is checked
            // against any top-level node, not only folders.
            bool isNewCategory = false;
            foreach (TreeNode categoryNode in rootCategoryCollection)
            {
                if (categoryNode.Text == group)
                {
                    rootCategoryCollection = categoryNode.Nodes;
                    isNewCategory = true;
                    break;
                }
            }

            if (!isNewCategory)
            {
                TreeNode newCategoryNode = new TreeNode();
                newCategoryNode.Text = group;
                // The new folder takes the material's ID as its Name. UpDateMaterialCandidate
                // never reads folder names.
                newCategoryNode.Name = id.ToString();
                newCategoryNode.ImageKey = "Folder";
                newCategoryNode.SelectedImageKey = newCategoryNode.ImageKey;
                rootCategoryCollection.Add(newCategoryNode);
                rootCategoryCollection = newCategoryNode.Nodes;
            }

            TreeNode materialNode = new TreeNode();
            materialNode.Text = material;
            materialNode.Name = id.ToString();
            materialNode.ImageKey = "File";
            materialNode.SelectedImageKey = materialNode.ImageKey;
            materialNode.Tag = new WiringMaterialInfo(id, group, material);

            if (this.treeView1.SelectedNode != null)
            {
                if (this.treeView1.SelectedNode.SelectedImageKey == "File")
                {
                    // The index is the selected node's position within its own parent. Example:
                    // with the selected material at index 2, the new one goes in at 3, right after
                    // it.
                    rootCategoryCollection.Insert(this.treeView1.SelectedNode.Index + 1, materialNode);
                }
                else
                {
                    // With a folder selected, or no selection, the new material goes first in its
                    // group.
                    rootCategoryCollection.Insert(0, materialNode);
                }
            }
            else
            {
                rootCategoryCollection.Insert(0, materialNode);
            }
            this.treeView1.SelectedNode = materialNode;
        }

        private void AddArticleInfo(string group, string material)
        {
            // ButtonAdd_Click syncs the candidate from the tree just before this, so the new ID is
            // requested against the current set of materials.
            uint id = this.articleMarkSetting.MaterialCandidate.GetMaterialNewID();
            this.SelectedID = id;
            this.AddArticleInfo(id, group, material);
        }

        private void SetArticleInfo(uint id, string group, string material)
        {
            // An unchanged group renames the node in place and also updates the WiringMaterialInfo
            // in its Tag, keeping the ID.
            if (this.SelectedGroup == group)
            {
                foreach (TreeNode root in this.treeView1.Nodes)
                {
                    if (this.SelectedGroup == root.Text)
                    {
                        foreach (TreeNode info in root.Nodes)
                        {
                            if (info.Text == this.SelectedName)
                            {
                                info.Text = material;
                                ((WiringMaterialInfo)info.Tag).MaterialName = material;
                                this.treeView1.SelectedNode = info;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // A changed group moves the node: it is removed from its old folder, the folder is
                // dropped if that leaves it empty, and the node is re-added under the new group
                // with the same ID.
                TreeNode deleteNode = this.treeView1.SelectedNode;
                foreach (TreeNode root in this.treeView1.Nodes)
                {
                    if (this.SelectedGroup == root.Text)
                    {
                        root.Nodes.Remove(deleteNode);
                        if (root.Nodes.Count == 0)
                        {
                            root.Remove();
                        }
                        break;
                    }
                }

                this.AddArticleInfo(id, group, material);
            }
        }

        private void DeleteArticleInfo()
        {
            // A material referenced by any article mark, or by the IDs passed in, cannot be
            // deleted; a warning is shown and the tree is left as it is.
            foreach (ArticleMarkInfo info in this.articleMarkSetting.Infos.Values)
            {
                if (info.MaterialIDs.Contains(this.SelectedID))
                {
                    ValleLia.Application.MessageBox.ShowWarning(
                        string.Format("{0} cannot be deleted because it is used.", this.SelectedName),
                        "Deletion of materials");
                    return;
                }
            }

            if (this.currentMaterialIDs.Contains(this.SelectedID))
            {
                ValleLia.Application.MessageBox.ShowWarning(
                    string.Format("{0} cannot be deleted because it is used.", this.SelectedName),
                    "Deletion of materials");
                return;
            }

            // The caller must ensure a node is selected. The delete button is enabled only for
            // nodes that carry a material Tag.
            var rootNodeCollection = this.treeView1.Nodes;

            TreeNode nextNode = null;
            // The next sibling is preferred over the previous one as the new selection, and either
            // counts only if it sits below a folder.
            if (this.treeView1.SelectedNode.NextNode != null)
            {
                char[] item = new char[] { '\\' };
                if (this.treeView1.SelectedNode.NextNode.FullPath.Split(item).Length > 1)
                {
                    nextNode = this.treeView1.SelectedNode.NextNode;
                }
            }
            else if (this.treeView1.SelectedNode.PrevNode != null)
            {
                char[] item = new char[] { '\\' };
                if (this.treeView1.SelectedNode.PrevNode.FullPath.Split(item).Length > 1)
                {
                    nextNode = this.treeView1.SelectedNode.PrevNode;
                }
            }

            var item2 = this.treeView1.SelectedNode;
            foreach (TreeNode category in rootNodeCollection)
            {
                if (this.SelectedGroup == category.Text)
                {
                    category.Nodes.Remove(item2);
                    // When the folder becomes empty it is removed too, and no replacement is
                    // selected here.
                    if (category.Nodes.Count == 0)
                    {
                        category.Remove();
                        break;
                    }
                    else
                    {
                        if (nextNode == null) break;

                        this.treeView1.SelectedNode = nextNode;
                        // Node Names hold the material IDs, so the neighbour's Name becomes the
                        // new SelectedID.
                        this.SelectedID = StringConvert.ToUInt32(this.treeView1.SelectedNode.Name);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the candidate from the tree in display order, so moves, adds, edits and deletes
        /// made in the tree are stored only here. Second-level nodes and top-level material nodes
        /// become materials; top-level folders supply just the group name.
        /// </summary>
        private void UpDateMaterialCandidate()
        {
            string categoryName = null;
            TreeNodeCollection nodes = this.treeView1.Nodes;
            // The candidate is rebuilt from scratch, so anything missing from the tree is dropped.
            this.articleMarkSetting.ClearMaterialCandidate();

            foreach (TreeNode root in nodes)
            {
                if (root.Tag != null)
                {
                    var topMaterial = new WiringMaterialInfo(
                        StringConvert.ToUInt32(root.Name), ((WiringMaterialInfo)root.Tag).GroupName, root.Text);
                    // SelectedID takes the ID returned by AddMaterialList rather than the node's
                    // Name.
                    uint topId = this.articleMarkSetting.AddMaterialList(topMaterial, true);
                    if (root == this.treeView1.SelectedNode)
                    {
                        this.SelectedID = topId;
                    }
                    continue;
                }

                // For a top-level node, the first FullPath segment is its own text, so this simply
                // takes the folder's name.
                if (string.IsNullOrEmpty(categoryName) || categoryName != root.Text)
                {
                    char[] separator = new char[] { '\\' };
                    string[] ary = root.FullPath.Split(separator);
                    if (0 < ary.Length)
                    {
                        categoryName = ary[0];
                    }
                }

                foreach (TreeNode info in root.Nodes)
                {
                    var material = new WiringMaterialInfo(
                        StringConvert.ToUInt32(info.Name), categoryName, info.Text);
                    uint id = this.articleMarkSetting.AddMaterialList(material, true);
                    // The selection is matched by group and name rather than by node, so
                    // SelectedID follows the selected material through the rebuild.
                    if (material.GroupName == this.SelectedGroup && material.MaterialName == this.SelectedName)
                    {
                        this.SelectedID = id;
                    }
                }
            }
        }

        private void SetControlEnabled()
        {
            TreeNode treeNode = this.treeView1.SelectedNode;
            if (treeNode != null)
            {
                // Only material nodes carry a Tag, so folders can't be edited or deleted.
                this.buttonEdit.Enabled = (treeNode.Tag != null);
                this.buttonDelete.Enabled = (treeNode.Tag != null);
                this.upButton.Enabled = (treeNode.PrevNode != null);
                this.downButton.Enabled = (treeNode.NextNode != null);
                // OK needs a material; a selected folder cannot be confirmed.
                this.buttonOK.Enabled = treeNode.ImageKey != "Folder";
            }
            else
            {
                this.buttonEdit.Enabled = false;
                this.buttonDelete.Enabled = false;
                this.upButton.Enabled = false;
                this.downButton.Enabled = false;
                this.buttonOK.Enabled = false;
            }
        }

        #region event

        protected override void OnShown(EventArgs e)
        {
            this.InitTreeView();
        }

        /// <summary>
        /// OK always writes the tree back to the clone. Cancel does so only when something was
        /// changed, so MaterialCandiate shows the user's edits in both cases.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.OK)
            {
                this.UpDateMaterialCandidate();
            }
            else
            {
                if (this.IsChangedMaterialCandiate) this.UpDateMaterialCandidate();
            }
        }

        private void ButtonAdd_Click(object sender, System.EventArgs e)
        {
            // Syncing first makes the list passed to the add dialog match what the tree shows.
            this.UpDateMaterialCandidate();
            var dialog = new WiringMaterialAddDialog(true, this.articleMarkSetting.MaterialCandidate.MaterialInfos);
            // The current selection pre-fills the dialog, so adding from a selected material
            // suggests its group.
            dialog.GroupName = this.SelectedGroup;
            dialog.MaterialName = this.SelectedName;
            if (ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                this.AddArticleInfo(dialog.GroupName, dialog.MaterialName);
                this.IsChangedMaterialCandiate = true;
            }

            this.treeView1.Focus();
        }

        private void ButtonEdit_Click(object sender, System.EventArgs e)
        {
            this.UpDateMaterialCandidate();
            if (this.treeView1.SelectedNode != null)
            {
                // The material being edited is left out of the list passed to the dialog, so its
                // own current name is not among the other entries.
                uint selectedId = this.articleMarkSetting.MaterialCandidate.Find(this.SelectedGroup, this.SelectedName);
                var infos = new List<WiringMaterialInfo>();
                foreach (var info in this.articleMarkSetting.MaterialCandidate.MaterialInfos)
                {
                    if (info.ID == selectedId) continue;

                    infos.Add(info);
                }
                var dialog = new WiringMaterialAddDialog(false, infos);
                dialog.GroupName = this.SelectedGroup;
                dialog.MaterialName = this.SelectedName;
                if (ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // SelectedID was set when the node was selected, so the edited node keeps its
                    // ID even when it moves to another group.
                    this.SetArticleInfo(this.SelectedID, dialog.GroupName, dialog.MaterialName);
                    this.IsChangedMaterialCandiate = true;
                }

                this.treeView1.Focus();
            }
        }

        private void ButtonDelete_Click(object sender, System.EventArgs e)
        {
            this.DeleteArticleInfo();
            // The flag is set even when DeleteArticleInfo refused the deletion.
            this.IsChangedMaterialCandiate = true;

            this.treeView1.Focus();
        }

        private void TreeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode selectNode = this.treeView1.SelectedNode;
            if (selectNode != null)
            {
                char[] item = new char[] { '\\' };
                if (selectNode.FullPath.Split(item).Length > 1)
                {
                    // Only a node below a folder updates SelectedID; its Name holds the ID.
                    this.SelectedID = StringConvert.ToUInt32(selectNode.Name);
                    this.buttonOK.Enabled = true;
                    this.buttonDelete.Enabled = true;
                    this.buttonEdit.Enabled = true;
                }
                else
                {
                    this.buttonOK.Enabled = false;
                    this.buttonDelete.Enabled = false;
                    this.buttonEdit.Enabled = false;
                }
            }


            // This call sets the final button states. Example: a top-level material node first
            // disables Edit, Delete and OK above, then has them enabled again here because it has
            // a Tag and a File image.
            this.SetControlEnabled();
        }

        private void TreeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (this.treeView1.SelectedNode != null &&
                this.treeView1.SelectedNode.ImageKey == "File")
            {
                // Setting DialogResult on a modal form closes it, and OnFormClosing then writes
                // the tree back to the clone.
                this.DialogResult = DialogResult.OK;
            }
        }

        private void UpButton_Click(object sender, System.EventArgs e)
        {
            // The tree control, which the designer links to this button, does the row move itself.
            // Here only the flag is set, so the new order is saved even on Cancel.
            this.IsChangedMaterialCandiate = true;
        }

        private void DownButton_Click(object sender, System.EventArgs e)
        {
            this.IsChangedMaterialCandiate = true;
        }

        #endregion
    }
}
