/*
 * Lets the user tick, in a tree, the layouts to convert, grouped by tab group. Callers should call
 * SetLayoutGroups first to fix the group order, then AddLayout for each layout; any group not
 * preset is added at the end on demand. After the dialog closes, GetSelectLayouts reads back the
 * checked layouts' IDs. Layout nodes keep their Layout in Tag, which both the owner-drawn painting
 * and the read-back depend on, while group nodes have no tag.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Drawing;
    using ValleLia.Forms.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class LayoutDownConvertDialog : Form
    {
        public LayoutDownConvertDialog()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // The designer leaves the border as None, so it is switched to sizable here; the
                // designed size then becomes the minimum.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                base.MinimumSize = base.Size;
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

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Group nodes are added with the group name as key, so AddLayout can find them later
        /// through Nodes[name]. A null array adds nothing, and duplicate names add separate nodes,
        /// with lookups finding only one of them.
        /// </summary>
        public void SetLayoutGroups(string[] groupNames)
        {
            if (groupNames != null)
            {
                int index = 0;
                if (0 < groupNames.Length)
                {
                    do
                    {
                        string text = groupNames[index];
                        TreeNode node = this.treeViewLayout.Nodes.Add(text, text);
                        this.treeViewLayout.SetCheckBox(node, false);
                        node.Expand();
                        index++;
                    }
                    while (index < groupNames.Length);
                }
                GC.KeepAlive(this);
            }
        }

        public void AddLayout(Layout layout)
        {
            // Hidden tabs never appear in the tree, so they can never be selected.
            if ((layout != null) && !layout.TabHide)
            {
                string tabGroup = layout.TabGroup;
                // Layouts with no group go into a fixed default group name.
                if (string.IsNullOrEmpty(tabGroup))
                {
                    tabGroup = "レイアウトグループ1";
                }
                TreeNode node = this.treeViewLayout.Nodes[tabGroup];
                if (node == null)
                {
                    node = this.treeViewLayout.Nodes.Add(tabGroup, tabGroup);
                    this.treeViewLayout.SetCheckBox(node, false);
                }
                Graphics g = null;
                Image image = null;
                string text = "";
                // Works out how many spaces to append to the node text so that the text width
                // leaves room for the tab-colour icon, which DrawNode paints from the Layout
                // rather than from the text. Example: a 16-pixel icon, a margin of 2 × 2 device
                // pixels (at 96 DPI), and a 4-pixel space give 20 / 4 + 1 = 6 spaces. Without an
                // icon list or icon, no padding is added.
                if (ValleLia.Application.SmallImages != null)
                {
                    image = ValleLia.Application.SmallImages.get_LayoutIcon(layout.TabColor);
                    if (image != null)
                    {
                        int width = ValleLia.Application.DpiHelper.ToDevice(2) * 2;
                        int iconSpace = image.Width + width;
                        g = this.treeViewLayout.CreateGraphics();
                        int spaceWidth = TextRenderer.MeasureText(g, " ", this.treeViewLayout.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
                        if (g != null)
                        {
                            g.Dispose();
                        }
                        int spaceCount = (iconSpace / spaceWidth) + 1;
                        text = new string(' ', spaceCount);
                    }
                }
                string name = layout.Name;
                // The padded name only sizes the node; the visible text comes from tag.Name in
                // DrawNode.
                TreeNode node2 = node.Nodes.Add(name + text);
                this.treeViewLayout.SetCheckBox(node2, false);
                if (node2 != null)
                {
                    node2.Tag = layout;
                    // Refreshes the group's three-state check to reflect the new child.
                    this.treeViewLayout.UpdateCheckBoxOfParentNode(node2);
                    node.Expand();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Looks only two levels deep: checked child nodes under each group. IDs come back in tree
        /// order, with ID 0 and repeated IDs left out. An empty list means nothing usable was
        /// checked.
        /// </summary>
        public List<uint> GetSelectLayouts()
        {
            List<uint> list = new List<uint>();
            foreach (TreeNode node in this.treeViewLayout.Nodes)
            {
                foreach (TreeNode node2 in node.Nodes)
                {
                    if (this.treeViewLayout.IsCheckBoxChecked(node2))
                    {
                        Layout tag = node2.Tag as Layout;
                        if (tag != null)
                        {
                            uint iD = tag.ID;
                            if ((iD != 0) && !list.Contains(iD))
                            {
                                list.Add(tag.ID);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        private void treeViewLayout_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Bit 1 of the draw state is the selected flag; selected layouts are painted in
            // highlight text colour on the highlight colour.
            int selected = ((int)e.State) & 1;
            // Shifts the drawing area right by one device pixel and narrows it to match, so the
            // painted item keeps its right edge.
            Rectangle bounds = e.Bounds;
            bounds.X += ValleLia.Application.DpiHelper.ToDevice(1);
            bounds.Width -= ValleLia.Application.DpiHelper.ToDevice(1);
            Layout tag = e.Node.Tag as Layout;
            if (tag != null)
            {
                if (selected != 0)
                {
                    Color backColor = SystemColors.Highlight;
                    Color highlightText = SystemColors.HighlightText;
                    string name = tag.Name;
                    uint tabColor = tag.TabColor;
                    ValleLia.Forms.ControlPaint.DrawLayoutItem(e.Graphics, tabColor, name, e.Node.TreeView.Font, bounds, highlightText, backColor);
                }
                else
                {
                    Color window = SystemColors.Window;
                    Color foreColor = e.Node.ForeColor;
                    string layoutName = tag.Name;
                    uint layoutTabColor = tag.TabColor;
                    ValleLia.Forms.ControlPaint.DrawLayoutItem(e.Graphics, layoutTabColor, layoutName, e.Node.TreeView.Font, bounds, foreColor, window);
                }
            }
            else
            {
                // Group nodes have no Layout tag and use the tree's standard painting.
                e.DrawDefault = true;
            }
            GC.KeepAlive(this);
        }
    }
}
