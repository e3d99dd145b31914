/*
 * Shows a tree of folders and coloured layers, built from backslash-separated names under a single
 * root node, and maps each node back to such a name. SetNodes clears the tree, creates the root
 * and feeds every item to AddNode. AddNode finds or creates one folder node per middle segment,
 * then adds a layer node that keeps its Item in Tag. GetNode walks the same path to find a node,
 * and NodeFullName builds the path that GetNode accepts. Lookup, sorting and drawing all tell
 * folders from layers only by ImageKey "Folder" or "Layer". AddNode reads Nodes[0], so SetNodes
 * must run before any node is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// View that displays layers
    /// </summary>
    [Designer(typeof(LayerTreeViewDesigner))]
    public class LayerTreeView : TreeView
    {
        /// <summary>
        /// Prefix added to every node's Text. OnDrawNode draws Name instead of Text, except for the
        /// root, whose text it trims.
        /// </summary>
        private const string IconSpace = "     "; //place to text dor icon & color
        /// <summary>
        /// Create a new instance of LayerTreeView
        /// </summary>
        public LayerTreeView()
        {
            // The flag is set only after both properties are assigned, so if either assignment
            // throws, the finally block disposes the control.
            bool hasRefAdded = false;
            try
            {
                DoubleBuffered = true;
                DrawMode = TreeViewDrawMode.OwnerDrawText;
                hasRefAdded = true;
            }
            finally
            {
                if (!hasRefAdded)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Get set name of selected node
        /// </summary>
        public string SelectedNodeName
        {
            get
            {
                // With nothing selected the getter returns an empty string rather than null.
                TreeNode selected = SelectedNode;
                if (selected == null)
                    return string.Empty;
                return NodeFullName(selected);
            }
            set
            {
                // Names that GetNode cannot resolve are ignored, so the selection stays as it was.
                TreeNode node = GetNode(value);
                if (node != null)
                    SelectedNode = node;
            }
        }

        /// <summary>
        /// Set selected node with the given full name
        /// </summary>
        /// <param name="name"></param>
        public void SetSelectedNodeName(string name)
        {
            // Does the same as the SelectedNodeName setter.
            TreeNode node = GetNode(name);
            if (node != null)
                SelectedNode = node;
        }

        /// <summary>
        /// Populate view with a list of named items
        /// </summary>
        /// <param name="layerItems"></param>
        /// <param name="folderOnly"></param>
        public void SetNodes(List<Item> layerItems, string rootText, bool folderOnly)
        {
            // Every earlier node is removed, so the list replaces the tree's contents rather than
            // adding to them.
            Nodes.Clear();
            // Expand the current node.
            TreeNode root = new TreeNode();
            root.Text = IconSpace + rootText;
            // The root's Name is empty. That empty name becomes the leading segment of every full
            // name, and AddNode and GetNode skip that segment.
            root.Name = ""; //full name contains parent nodes
            root.ImageKey = "Folder";
            root.SelectedImageKey = "Folder";
            root.Expand();
            Nodes.Add(root);

            // Check to see that the layerItems is not null.
            if (layerItems == null)
            {
                // A null list leaves a tree holding only the root, and no sorter is set.
                GC.KeepAlive(this);
                return;
            }

            // create nodes
            foreach (Item item in layerItems)
            {
                AddNode(item, folderOnly);
            }
            // The tree is sorted once, after all items are in place.
            TreeViewNodeSorter = new Sorter();
            Sort();
        }

        // Add a node to the tree view
        public void AddNode(Item item, bool folderOnly)
        {
            //assume name is like: base\child\end
            string[] childs = item.Name.Split('\\');

            // Loop through the nodes
            TreeNode current = Nodes[0]; //skip 1 root node that just lists text
            // Segment 0 is skipped and the last segment is treated separately, so only the middle
            // segments become folders. For "base\child\end", "base" is ignored, "child" becomes a
            // folder and "end" becomes a layer. For "end" with no backslash, the loop does nothing
            // and "end" becomes a layer directly under the root.
            for (int node = 1; node < childs.Length-1; node++)
            {
                TreeNode matchingNode = null;
                foreach (TreeNode n in current.Nodes)
                {
                    // A folder matches only a folder node, so a folder and a layer may share a
                    // name under the same parent.
                    if (n.Name == childs[node] && n.ImageKey == "Folder")
                    {
                        matchingNode = n;
                        break;
                    }
                }

                // Add the node if it wasn't found
                if (matchingNode == null)
                {
                    // Any missing folder on the path is created, even when folderOnly is set.
                    matchingNode = new TreeNode();
                    matchingNode.Text = IconSpace+childs[node];
                    matchingNode.Name = childs[node];
                    matchingNode.ImageKey = "Folder";
                    matchingNode.SelectedImageKey = "Folder";
                    current.Nodes.Add(matchingNode);
                }
                current = matchingNode;
            }
            // add layer node
            if (!folderOnly && current != null && !string.IsNullOrEmpty(childs[childs.Length - 1]))
            {
                // A trailing backslash leaves an empty last segment, so only folders are created.
                // folderOnly skips the layer as well.
                bool needsCreate = true;
                foreach (TreeNode n in current.Nodes)
                {
                    // If a layer with this name already exists under the folder, nothing is added,
                    // and the new item's Tag, Color and Order are not applied.
                    if (n.Name == childs[childs.Length - 1] && n.ImageKey == "Layer")
                    {
                        needsCreate = false;
                        break;
                    }
                }

                // Add the node if it wasn't found
                if (needsCreate)
                {
                    TreeNode matchingNode = new TreeNode();
                    matchingNode.Text = IconSpace+childs[childs.Length-1];
                    matchingNode.Name = childs[childs.Length - 1];
                    matchingNode.ImageKey = "Layer";
                    matchingNode.SelectedImageKey = "Layer";
                    // The Item is kept on the node so that OnDrawNode can read its Color and the
                    // Sorter can read its Order.
                    matchingNode.Tag = item;
                    current.Nodes.Add(matchingNode);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Wraps the name and colour in a new Item. Its Order is left at 0, and its node is added
        /// in the same way as any other item.
        /// </summary>
        public void AddNode(string name, Color color, bool folderOnly)
        {
            Item item = new Item();
            item.Name = name;
            item.Color = color;
            AddNode(item, folderOnly);
        }

        /// <summary>
        /// Wraps the name in a new Item with default colour and Order. A name ending in a backslash
        /// creates folders only.
        /// </summary>
        public void AddFolderNode(string name, bool folderOnly)
        {
            Item item = new Item();
            item.Name = name;
            AddNode(item, folderOnly);
        }

        /// <summary>
        /// Mirrors AddNode's path walk but never creates anything. Any missing folder returns null.
        /// A name ending in a backslash returns the last folder, and otherwise returns the layer of
        /// that name.
        /// </summary>
        public TreeNode GetNode(string name)
        {
            // With no root there is nothing to search, so the lookup returns null before it reads
            // Nodes[0].
            if (Nodes.Count <= 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            // Split the node name into it's parts.
            string[] childs = name.Split('\\');

            // Loop through the nodes
            TreeNode current = Nodes[0]; //skip 1 root node that just lists text
            for (int node = 1; node < childs.Length-1; node++)
            {
                TreeNode matchingNode = null;
                foreach (TreeNode n in current.Nodes)
                {
                    if (n.Name == childs[node] && n.ImageKey == "Folder")
                    {
                        matchingNode = n;
                        break;
                    }
                }

                // The node was not found
                if (matchingNode == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                current = matchingNode;
            }
            // if name has ending ref a layer must be present
            if (!string.IsNullOrEmpty(childs[childs.Length-1]))
            {
                // Only a layer node can answer a name without a trailing backslash. A folder with
                // the same name is not returned, and in that case the method returns null.
                foreach (TreeNode n in current.Nodes)
                {
                    if (n.Name == childs[childs.Length-1] && n.ImageKey == "Layer")
                    {
                        GC.KeepAlive(this);
                        return n;
                    }
                }
                return null;
            }
            // For "\" the loop does nothing and the root itself is returned.
            GC.KeepAlive(this);
            return current;
        }

        // Get the next node
        public TreeNode NextNode(TreeNode node)
        {
            // Steps forward in pre-order over the whole tree, whatever the expansion state of each
            // node.
            if (node == null)
            {
                return null;
            }
            // If the node has child nodes, then return the first child node
            if (node.Nodes.Count > 0)
            {
                // The first child comes before any sibling.
                TreeNode child = node.Nodes[0];
                GC.KeepAlive(this);
                return child;
            }

            // No child nodes, jump to the next sibling node
            TreeNode next = node.NextNode;

            // If no sibling node was found, go back to the parent node
            // and find its sibling
            if (next == null)
            {
                // Climbs the ancestors until one has a following sibling. Past the last node this
                // returns null.
                while (node.Parent != null)
                {
                    node = node.Parent;
                    next = node.NextNode;
                    if (next != null)
                        break;
                }
            }
            GC.KeepAlive(this);
            return next;
        }

        /// <summary>
        /// Steps backward in pre-order, which is the reverse of NextNode.
        /// </summary>
        public TreeNode PrevNode(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }
            TreeNode prev = node.PrevNode;
            if (prev == null)
            {
                // A first child steps back to its parent. For the root this gives null.
                prev = node.Parent;
            }
            else if (prev.Nodes.Count > 0)
            {
                // A previous sibling with children is not itself the predecessor: its deepest last
                // descendant is.
                do
                {
                    int index = prev.Nodes.Count - 1;
                    prev = prev.Nodes[index];
                } while (prev.Nodes.Count > 0);
            }
            GC.KeepAlive(this);
            return prev;
        }

        /// <summary>
        /// Builds the name that GetNode resolves. A folder gets a trailing backslash, and each
        /// ancestor's name is prepended, root included. Layer "L" in folder "A" gives "\A\L",
        /// folder "A" gives "\A\", and the root gives "\".
        /// </summary>
        public string NodeFullName(TreeNode node)
        {
            string name = node.Name;
            if (node.ImageKey == "Folder")
            {
                name += "\\";
            }

            if (node.Parent != null)
            {
                while (node.Parent != null)
                {
                    node = node.Parent;
                    name = node.Name+"\\"+name;
                }
            }
            GC.KeepAlive(this);
            return name;
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            // Stop the root node from colapsing
            e.Cancel = e.Node.Parent == null;

            // Only a top-level node is kept from collapsing, and SetNodes adds just the root at
            // that level.
            if (e.Cancel)
            {
                GC.KeepAlive(this);
            }
            else
            {
                base.OnBeforeCollapse(e);
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            Color textColor = new Color();
            // The text colour flips for selected nodes. It is also used as the swatch border
            // colour further down.
            if ((e.State & TreeNodeStates.Selected) == 0)
            {
                textColor = SystemColors.WindowText;
            }
            else
            {
                textColor = SystemColors.Window;
            }

            // Folders get their background and an icon. Any node that is not a folder is handled
            // in the other branch, which draws a swatch only when Tag holds an Item.
            if (e.Node.ImageKey == "Folder")
            {
                // draw folder icon
                var back = e.Node.BackColor;
                var rect = e.Bounds;
                ControlPaint.FillRectangle(e.Graphics, rect, back);
                Image folder = Application.Images.GetFileIcon(e.Node.Text);
                if (folder != null)
                {
                    // The icon is drawn 2 pixels in and raised by 8 from the vertical centre,
                    // which centres an icon 16 pixels high.
                    e.Graphics.DrawImage(folder, e.Bounds.X + 2, e.Bounds.Y + e.Bounds.Height / 2 - 8, folder.Width, folder.Height);
                }
            }
            else
            {
                // draw color square
                Item layerItem = null;
                if (e.Node.Tag != null)
                {
                    layerItem = (Item)e.Node.Tag;
                }

                if (layerItem != null)
                {
                    // The swatch uses the Item's Color, which AddNode stored on the node through
                    // Tag.
                    Color color = layerItem.Color;

                    //back
                    Rectangle rect = new Rectangle();
                    // Clears a strip 20 pixels wide at the left of the node, the same width that
                    // the text is shifted right by.
                    rect.X = e.Bounds.X;
                    rect.Y = e.Bounds.Y;
                    rect.Width = 20;
                    rect.Height = e.Bounds.Height;
                    var back = e.Node.BackColor;
                    ControlPaint.FillRectangle(e.Graphics, rect, back);

                    //border
                    rect.X = rect.X + 2;
                    // The border is inset 2 pixels on each side and made one font height minus 2
                    // tall, then centred. With bounds 18 high and Font.Height 15, the height is 13
                    // and Y moves down (18+1-13)/2 = 3.
                    rect.Width = rect.Width - 4;
                    rect.Height = Font.Height - 2;
                    rect.Y = rect.Y + (e.Bounds.Height + 1 - rect.Height) / 2;
                    ControlPaint.DrawRectangleInner(e.Graphics, rect, textColor);

                    //fill
                    rect.X = rect.X + 1;
                    // The fill sits one pixel inside the border so that the border stays visible.
                    rect.Y = rect.Y + 1;
                    rect.Width = rect.Width - 2;
                    rect.Height = rect.Height - 2;
                    ControlPaint.FillRectangle(e.Graphics, rect, color);
                }
            }

            // draw text
            Rectangle textRect = new Rectangle();
            // Text begins 20 pixels in, to the right of the icon or swatch area.
            textRect.X = e.Bounds.X + 20;
            textRect.Y = e.Bounds.Y;
            textRect.Width = e.Bounds.Width;
            textRect.Height = e.Bounds.Height;
            if (textRect.Width > 0)
            {
                // Only the root has an empty Name and non-empty Text. It shows its trimmed Text,
                // while all other nodes show their Name.
                if (string.IsNullOrEmpty(e.Node.Name) && !string.IsNullOrEmpty(e.Node.Text))
                {
                    var backtext = e.Node.BackColor;
                    // An empty trim array makes TrimStart remove leading white space, which strips
                    // the IconSpace prefix.
                    char[] trimmer = { };
                    ControlPaint.DrawTextItem(e.Graphics, e.Node.Text.TrimStart(trimmer), Font, textRect, textColor, backtext);
                }
                else
                {
                    var backtext = e.Node.BackColor;
                    ControlPaint.DrawTextItem(e.Graphics, e.Node.Name, Font, textRect, textColor, backtext);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Compares two nodes
        /// </summary>
        public class Sorter : IComparer
        {
            /// <summary>
            /// Sorts siblings layers first, then folders. Layers are ordered by Item.Order and
            /// folders by Name.
            /// </summary>
            public virtual int Compare(object x, object y)
            {
                TreeNode tx = (TreeNode)x;
                TreeNode ty = (TreeNode)y;

                if (tx.ImageKey != ty.ImageKey)
                {
                    int dir = 1;
                    // When the kinds differ, a folder compares greater and anything else compares
                    // less, so folders fall after layers.
                    if (tx.ImageKey != "Folder")
                    {
                        dir = -dir;
                    }
                    return dir;
                }
                if (tx.ImageKey == ty.ImageKey &&
                    ty.ImageKey == "Layer")
                {
                    Item x1 = null;
                    Item y1 = null;
                    if (tx.Tag != null)
                    {
                        x1 = (Item)tx.Tag;
                    }
                    if (ty.Tag != null)
                    {
                        y1 = (Item)ty.Tag;
                    }
                    // Layers with equal Order compare as equal, so their relative order is left to
                    // the sort.
                    int ordx = x1.Order;
                    int res = ordx.CompareTo(y1.Order);
                    GC.KeepAlive(this);
                    return res;
                }
                // Folders are compared with culture-sensitive string.Compare on Name, not on the
                // padded Text.
                int s = string.Compare(tx.Name, ty.Name);
                GC.KeepAlive(this);
                return s;
            }
        }

        /// <summary>
        /// View Node object
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Name of item
            /// </summary>
            public string Name;
            /// <summary>
            /// Color associated with item
            /// </summary>
            public Color Color;
            /// <summary>
            /// Sort order of item
            /// </summary>
            public int Order;
            /// <summary>
            /// Extra defined tag
            /// </summary>
            public object Tag;
        }
    }
}
