using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Dialog for assigning folder colors to the checked nodes of a copied entity tree; the result
    /// is kept in a private copy of the setting that GetValueList returns.
    /// </summary>
    public class EntityTreeColorCodingDialog : Form
    {
        private ValleLia.Forms.Controls.TreeView treeView;
        private FlatButton allDeleteFlatButton;
        private FlatButton allSelectFlatButton;
        private Button buttonCancel;
        private Button buttonOK;
        private FlatButton expandAllFlatButton;
        private FlatButton collapseAllFlatButton;
        private RGBColorPalette rgbColorPalette;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Working copy cloned from the caller's setting; every color change writes here, so the
        /// caller's object stays as it was.
        /// </summary>
        private EntityTreeSetting colorValueList;

        public EntityTreeColorCodingDialog(TreeNodeCollection nodes, EntityTreeSetting valueList, TreeNode selectedNode)
        {
            // If any setup step throws, the partly built form is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                // Must be assigned before InitializeTreeNode, because InitializeTreeNodeColor
                // reads colors from it.
                colorValueList = valueList.Clone();

                InitializeTreeNode(nodes, selectedNode);

                rgbColorPalette.RecentKey = "EntityTreeColor";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose; the finally makes the
            // base dispose run even if that throws.
            if (disposing)
                try { components?.Dispose(); }
                finally { base.Dispose(disposing); }
            else
                base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityTreeColorCodingDialog));
            this.treeView = new ValleLia.Forms.Controls.TreeView();
            this.allDeleteFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.allSelectFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.expandAllFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.collapseAllFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.rgbColorPalette = new ValleLia.Forms.Controls.RGBColorPalette();
            this.SuspendLayout();
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckBoxes = true;
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeView_DrawNode);
            // 
            // allDeleteFlatButton
            // 
            resources.ApplyResources(this.allDeleteFlatButton, "allDeleteFlatButton");
            this.allDeleteFlatButton.FlatStyle = false;
            this.allDeleteFlatButton.Name = "allDeleteFlatButton";
            this.allDeleteFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allDeleteFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allDeleteFlatButton.ButtonClick += new System.EventHandler(this.AllDeleteFlatButton_ButtonClick);
            // 
            // allSelectFlatButton
            // 
            resources.ApplyResources(this.allSelectFlatButton, "allSelectFlatButton");
            this.allSelectFlatButton.FlatStyle = false;
            this.allSelectFlatButton.Name = "allSelectFlatButton";
            this.allSelectFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allSelectFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allSelectFlatButton.ButtonClick += new System.EventHandler(this.AllSelectFlatButton_ButtonClick);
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
            // expandAllFlatButton
            // 
            resources.ApplyResources(this.expandAllFlatButton, "expandAllFlatButton");
            this.expandAllFlatButton.ButtonImageKey = "FolderPlus";
            this.expandAllFlatButton.FlatStyle = false;
            this.expandAllFlatButton.Name = "expandAllFlatButton";
            this.expandAllFlatButton.ShowImage = true;
            this.expandAllFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.expandAllFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.expandAllFlatButton.ButtonClick += new System.EventHandler(this.ExpandAllFlatButton_ButtonClick);
            // 
            // collapseAllFlatButton
            // 
            resources.ApplyResources(this.collapseAllFlatButton, "collapseAllFlatButton");
            this.collapseAllFlatButton.ButtonImageKey = "FolderMinus";
            this.collapseAllFlatButton.FlatStyle = false;
            this.collapseAllFlatButton.Name = "collapseAllFlatButton";
            this.collapseAllFlatButton.ShowImage = true;
            this.collapseAllFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.collapseAllFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.collapseAllFlatButton.ButtonClick += new System.EventHandler(this.CollapseAllFlatButton_ButtonClick);
            // 
            // rgbColorPalette
            // 
            resources.ApplyResources(this.rgbColorPalette, "rgbColorPalette");
            this.rgbColorPalette.Name = "rgbColorPalette";
            this.rgbColorPalette.SelectColor += new System.EventHandler(this.RgbColorPalette_SelectColor);
            // 
            // EntityTreeColorCodingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.rgbColorPalette);
            this.Controls.Add(this.expandAllFlatButton);
            this.Controls.Add(this.collapseAllFlatButton);
            this.Controls.Add(this.allDeleteFlatButton);
            this.Controls.Add(this.allSelectFlatButton);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.treeView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EntityTreeColorCodingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        private void InitializeTreeNode(TreeNodeCollection nodes, TreeNode selectedNode)
        {
            // Must be set before the color pass, since GetTreeNodeImageKey adds colored icons to
            // this list.
            treeView.ImageList = Application.Images.CreateSmallIconList(new string[] { "Folder", "File" });

            // Clones, children included, are added, so checking and recoloring here leave the
            // caller's tree unchanged.
            foreach (TreeNode node in nodes)
                treeView.Nodes.Add((TreeNode)node.Clone());

            InitializeTreeNodeColor(treeView.Nodes, selectedNode);

            treeView.ExpandAll();
        }

        private void InitializeTreeNodeColor(TreeNodeCollection nodes, TreeNode selectedNode)
        {
            uint color = 0;

            foreach (TreeNode treeNode in nodes)
            {
                colorValueList.GetColor(treeNode.Name, ref color);

                string imageKey = GetTreeNodeImageKey(color);
                treeNode.ImageKey = imageKey;
                treeNode.SelectedImageKey = imageKey;

                // Matching is a FullPath string suffix: with selected path A\B\C, a root node C
                // also matches, so several nodes can be checked, and the last one visited becomes
                // the selected node.
                if (selectedNode != null && selectedNode.FullPath.EndsWith(treeNode.FullPath))
                {
                    treeNode.Checked = true;
                    treeView.SelectedNode = treeNode;
                }

                if (treeNode.Nodes.Count > 0)
                    InitializeTreeNodeColor(treeNode.Nodes, selectedNode);
            }
        }

        /// <summary>
        /// Depth-first walk that recolors each checked node; complete starts true and turns false
        /// if any checked node refuses. Because &amp;= does not short-circuit, the remaining
        /// checked nodes are still processed after a refusal.
        /// </summary>
        private bool SetNodesColor(TreeNodeCollection nodes, uint color, bool complete)
        {
            foreach (TreeNode treeNode in nodes)
            {
                if (treeNode.Checked)
                    complete &= SetNodeColor(treeNode, color);

                if (treeNode.Nodes.Count > 0)
                    complete = SetNodesColor(treeNode.Nodes, color, complete);
            }

            return complete;
        }

        private bool SetNodeColor(TreeNode treeNode, uint color)
        {
            // Color 0 is refused for nodes without children, returning false with nothing changed;
            // nodes with children accept it.
            if (color == 0)
            {
                if (treeNode.Nodes == null || treeNode.Nodes.Count == 0)
                    return false;
            }

            string imageKey = GetTreeNodeImageKey(color);
            treeNode.ImageKey = imageKey;
            treeNode.SelectedImageKey = imageKey;

            colorValueList.SetColor(treeNode.Name, color);

            return true;
        }

        private string GetTreeNodeImageKey(uint color)
        {
            // Color 0 gets no colored icon, and nothing is added to the image list.
            if (color == 0)
                return "";

            // One key per color, e.g. 255 gives "Folder.255"; its icon is created on first use and
            // then reused.
            string imageKey = "Folder." + color;
            if (!treeView.ImageList.Images.ContainsKey(imageKey))
                treeView.ImageList.Images.Add(imageKey, Application.SmallImages.get_FolderIcon(color));

            return imageKey;
        }

        public EntityTreeSetting GetValueList()
        {
            return colorValueList;
        }

        private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void RgbColorPalette_SelectColor(object sender, EventArgs e)
        {
            uint color = rgbColorPalette.SelectedColor;

            // One warning per pick, even if several leaves refused; the other checked nodes were
            // already updated.
            if (!SetNodesColor(treeView.Nodes, color, true))
                Application.MessageBox.ShowWarning("末端には[色なし]を設定できません。", Text);

            rgbColorPalette.RecentKey = "EntityTreeColor";
        }

        private void ExpandAllFlatButton_ButtonClick(object sender, EventArgs e)
        {
            treeView.ExpandAll();
        }

        private void CollapseAllFlatButton_ButtonClick(object sender, EventArgs e)
        {
            treeView.CollapseAll();
        }

        private void AllSelectFlatButton_ButtonClick(object sender, EventArgs e)
        {
            // Checking or unchecking every node decides which nodes the next palette pick
            // recolors.
            treeView.SetCheckedAll(true);
        }

        private void AllDeleteFlatButton_ButtonClick(object sender, EventArgs e)
        {
            treeView.SetCheckedAll(false);
        }
    }
}
