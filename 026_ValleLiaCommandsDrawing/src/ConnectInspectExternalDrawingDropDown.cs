/*
 * Builds a checkable tree of external reference drawings from the command's external reference
 * settings, grouped by group name, with only entries whose IDs are in the command's external
 * reference databases. SetExcludeExternalIDs unchecks the leaves whose IDs are in the given set
 * and keeps the excluded IDs of settings left out of the tree. GetExcludeExternalIDs returns the
 * unchecked leaf IDs plus those kept IDs. InitializeTreeView must run before either method, since
 * both read Nodes[0] as the root. The form registers itself with FormManager as a drop-down when
 * shown and removes itself when closed.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Tools.ExternalReferenceSetting;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 外部参照図面を接続の詳細子画面
    /// </summary>
    public partial class ConnectInspectExternalDrawingDropDown : Form
    {
        private Command command;
        private HashSet<uint> unknownExcludeExternalIDs;

        /// <summary>
        /// このオブジェクトのインスタンスを初期化します。
        /// </summary>
        public ConnectInspectExternalDrawingDropDown(Command command)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                this.command = command;
                this.InitializeTreeView();
            }
            catch
            {
                // Disposes the partly built form so a failed constructor does not leave it
                // undisposed, then rethrows the original exception.
                this.Dispose();
                throw;
            }
        }

        public HashSet<uint> GetExcludeExternalIDs()
        {
            HashSet<uint> result = new HashSet<uint>();
            // Walks only two levels below the root, first groups and then drawing leaves, whose
            // Name holds the ID as text.
            foreach (TreeNode node0 in this.externalDrawingTreeView.Nodes[0].Nodes)
                foreach (TreeNode node1 in node0.Nodes)
                    if (!this.externalDrawingTreeView.IsCheckBoxChecked(node1))
                        result.Add(StringConvert.ToUInt32(node1.Name));

            // Stays null until SetExcludeExternalIDs has run, so only unchecked leaves are
            // returned before that.
            if (this.unknownExcludeExternalIDs != null)
                result.UnionWith(this.unknownExcludeExternalIDs);

            return result;
        }

        public void SetExcludeExternalIDs(HashSet<uint> externalIDs)
        {
            foreach (TreeNode node0 in this.externalDrawingTreeView.Nodes[0].Nodes)
            {
                foreach (TreeNode node1 in node0.Nodes)
                    this.externalDrawingTreeView.SetCheckBox(node1, !externalIDs.Contains(StringConvert.ToUInt32(node1.Name)));

                // Sets the group's checkbox from its children, so it must come after the leaves
                // are set.
                this.externalDrawingTreeView.SetCheckBoxByChild(node0);
            }

            // Rebuilt on every call. Example: settings hold IDs 3 and 7, only 3 is in the
            // databases, and the set is {3, 7}. Leaf 3 is unchecked and 7 is kept here, so
            // GetExcludeExternalIDs still returns {3, 7}.
            this.unknownExcludeExternalIDs = new HashSet<uint>();
            foreach (Item item in this.command.ExternalReferenceSetting)
            {
                uint externalID = item.ID;
                if (this.command.ExternalReferenceDatabases.Contains(externalID))
                    continue;

                if (externalIDs.Contains(item.ID))
                    this.unknownExcludeExternalIDs.Add(item.ID);
            }
        }

        private void InitializeTreeView()
        {
            TreeNode root = new TreeNode();
            root.Name = "***External***";
            root.Text = "外部参照図面";
            this.externalDrawingTreeView.Nodes.Add(root);

            foreach (Item item in this.command.ExternalReferenceSetting)
            {
                uint externalID = item.ID;
                if (!this.command.ExternalReferenceDatabases.Contains(externalID))
                    continue;

                string groupName = item.GroupName;
                // Finds a group by its key, the group name, so the first item of each group
                // creates the node and later items reuse it.
                TreeNode groupNode = root.Nodes[groupName];
                if (groupNode == null)
                {
                    groupNode = new TreeNode();
                    groupNode.Name = item.GroupName;
                    string name;
                    // A null or empty group name gets a placeholder label, while the node's Name
                    // keeps the raw value.
                    if (string.IsNullOrEmpty(item.GroupName))
                        name = "グループ未設定";
                    else
                        name = item.GroupName;
                    groupNode.Text = name;
                    root.Nodes.Add(groupNode);
                    this.externalDrawingTreeView.SetCheckBox(groupNode, true);
                }

                TreeNode node = new TreeNode();
                uint id = item.ID;
                node.Name = id.ToString();
                node.Text = item.Name;
                groupNode.Nodes.Add(node);
                this.externalDrawingTreeView.SetCheckBox(node, true);
            }
            this.externalDrawingTreeView.ExpandAll();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            FormManager.Remove(this);
        }

        /// <summary>
        /// Escape closes the drop-down; every other key goes to dialog key processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return this.ProcessDialogKey(keyData);
        }
    }
}
