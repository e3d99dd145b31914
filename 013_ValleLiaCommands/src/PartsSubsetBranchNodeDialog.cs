/*
 * Shows a modal dialog where the user picks one parts folder of a given joint type from the spot
 * parts tree, then writes that choice into JointData. The caller sets Folders, JointType,
 * JointData and Language, then calls SetTree. SetTree finds the first folder the system tree knows
 * and climbs to an ancestor at level 3 or above. It mirrors that ancestor's branches into the
 * TreeView, with matching folders as "File" leaves, and then prunes empty "Folder" branches. OK is
 * enabled only on "File" nodes. OK or a double-click copies the chosen folder's ID and name into
 * JointData and calls UpdateFromParts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public class PartsSubsetBranchNodeDialog : Form
    {
        private System.Windows.Forms.Label labelJointTypeName;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TreeView treeView;
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Compared with each folder's "形状タイプ" property value; only folders whose value equals this
        /// string become selectable leaves.
        /// </summary>
        public string JointType;
        /// <summary>
        /// SetTree indexes these by FolderFullID, so a later folder with the same ID replaces an
        /// earlier one.
        /// </summary>
        public List<PartsFolder> Folders;
        /// <summary>
        /// Must be set before SetTree whenever a matching folder exists, because AddNode reads its
        /// AssemblyPath to preselect the current choice. ExecOK writes the result back here.
        /// </summary>
        public PartsSubSetJointData JointData;
        public PartsSubSetJoint Joint;
        public SpotPartsTreeLanguage Language;

        public PartsSubsetBranchNodeDialog()
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // The keys "Folder" and "File" must match the imageKey strings used by AddNode and
                // tested by UpdateButton and the double-click handler.
                treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "File" });

                GC.KeepAlive(this);
            }
            catch
            {
                // Disposes the partly built form before rethrowing, so a failed construction does
                // not leave the controls alive.
                base.Dispose(true);
                throw;
            }
        }

        // Windows フォーム デザイナーで生成されたコード

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    // Runs in finally so the base form is disposed even if disposing components
                    // throws.
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetBranchNodeDialog));
            this.labelJointTypeName = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // labelJointTypeName
            // 
            resources.ApplyResources(this.labelJointTypeName, "labelJointTypeName");
            this.labelJointTypeName.Name = "labelJointTypeName";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseDoubleClick);
            // 
            // PartsSubsetBranchNodeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.labelJointTypeName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSubsetBranchNodeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Write-only; it only changes the label text.
        /// </summary>
        public string JointTypeName
        {
            set
            {
                this.labelJointTypeName.Text = value;

                GC.KeepAlive(this);
            }
        }

        public void SetTree()
        {
            // With no folders the tree stays empty, and OK stays in whatever state the designer
            // gave it.
            if (this.Folders == null || this.Folders.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            Dictionary<string, PartsFolder> dicFolder = new Dictionary<string, PartsFolder>();
            foreach (PartsFolder folder in this.Folders)
            {
                dicFolder[folder.FolderFullID] = folder;
            }

            SpotPartsTreeItem rootItem = null;
            // Takes the first folder, in list order, for which the system tree for Language finds
            // a subset item.
            for (int i = 0; i < this.Folders.Count; i++)
            {
                rootItem = Application.get_SpotPartsTreeItemsSystem(this.Language).FindSubset(this.Folders[i].FolderFullID);
                if (rootItem != null)
                {
                    break;
                }
            }

            if (rootItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            SpotPartsTree parentTree = rootItem.Parent;
            // Climbs until Level is 3 or less. For example, an item whose parent tree is at level
            // 5 stops at the level-3 ancestor. That ancestor's child trees become the top-level
            // nodes, and the ancestor itself is not shown.
            while (parentTree != null && parentTree.Level > 3)
            {
                parentTree = parentTree.Parent;
            }

            if (parentTree == null)
            {
                GC.KeepAlive(this);
                return;
            }


            foreach (SpotPartsTree tree in parentTree)
            {
                this.AddNode(this.treeView.Nodes, tree, dicFolder);
            }
            // Runs after the whole tree is built, so folders that got no leaves can be dropped.
            this.RemoveFolder(this.treeView.Nodes);


            GC.KeepAlive(this);
        }

        private void AddNode(TreeNodeCollection tnc, SpotPartsTree rootTree, Dictionary<string, PartsFolder> dicFolder)
        {
            // If any item of this tree is a known, visible folder of the joint type, the whole
            // tree becomes one "File" leaf and its subtrees are not visited. Skipped items fall
            // through to the next item.
            for (int i = 0; i < rootTree.TreeItemCount; i++)
            {
                if (dicFolder.ContainsKey(rootTree.get_TreeItem(i).FolderFullID))
                {
                    PartsFolder folder = dicFolder[rootTree.get_TreeItem(i).FolderFullID];
                    // Only the exact value "TRUE" hides a folder; a missing property counts as
                    // "FALSE".
                    if (folder.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE")
                    {
                        continue;
                    }
                    if (folder.GetPropertyValue("形状タイプ") != this.JointType)
                    {
                        continue;
                    }
                    AddNode(tnc, rootTree.Name, "File", folder);

                    GC.KeepAlive(this);
                    return;
                }
            }

            // A tree with an empty name yields no node, so its whole subtree is dropped.
            TreeNode node = this.AddNode(tnc, rootTree.Name, "Folder", null);
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (SpotPartsTree tree in rootTree)
            {

                this.AddNode(node.Nodes, tree, dicFolder);
            }
            GC.KeepAlive(this);
        }


        private TreeNode AddNode(TreeNodeCollection tnc, string text, string imageKey, PartsFolder folder)
        {
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return null;
            }

            TreeNode newNode = new TreeNode();
            // The node Name is set to the image key so RemoveFolder can find every folder node
            // with TreeNodeCollection.Find.
            newNode.Name = imageKey;
            newNode.Text = text;
            newNode.ImageKey = imageKey;
            newNode.SelectedImageKey = imageKey;
            newNode.Tag = folder;
            tnc.Add(newNode);

            if (folder != null)
            {
                // Preselects the node of the folder already stored in JointData and expands its
                // direct parent so it is visible.
                if (folder.FolderFullID == this.JointData.AssemblyPath)
                {
                    if (newNode.Parent != null)
                    {
                        newNode.Parent.Expand();
                    }

                    this.treeView.SelectedNode = newNode;
                }
            }

            GC.KeepAlive(this);

            return newNode;

        }

        void RemoveFolder(TreeNodeCollection tnc)
        {
            // Searches all depths. A folder with children is pruned first and then removed if it
            // is left empty, so a folder holding only empty folders also disappears.
            TreeNode[] nodes = tnc.Find("Folder", true);
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i].Nodes.Count > 0)
                {
                    this.RemoveFolder(nodes[i].Nodes);
                }
                if (nodes[i].Nodes.Count == 0)
                {
                    nodes[i].Remove();
                }

            }

            GC.KeepAlive(this);
        }

        void UpdateButton()
        {
            if (treeView.SelectedNode == null || treeView.SelectedNode.ImageKey != "File")
            {
                this.buttonOK.Enabled = false;
            }
            else
            {
                this.buttonOK.Enabled = true;
            }

            GC.KeepAlive(this);
        }

        private void ExecOK()
        {
            if (this.treeView.SelectedNode == null)
            {
                GC.KeepAlive(this);
                return;
            }

            PartsFolder folder = this.treeView.SelectedNode.Tag as PartsFolder;
            // Folder nodes carry a null Tag, so only "File" nodes change JointData.
            // UpdateFromParts is still called either way.
            if (folder != null)
            {
                this.JointData.AssemblyPath = folder.FolderFullID;
                this.JointData.JointName = folder.GetPropertyValue("名称");
            }

            this.JointData.UpdateFromParts();



            GC.KeepAlive(this);
        }


        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.UpdateButton();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // buttonOK has DialogResult OK, so the form closes after this handler returns.
            this.ExecOK();
        }

        private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (this.treeView.SelectedNode == null || this.treeView.SelectedNode.ImageKey != "File")
            {
                return;
            }
            this.ExecOK();
            // A double-click presses no button, so the result and the close are set here
            // explicitly.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
