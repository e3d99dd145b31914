/*
 * Shows a borderless drop-down tree of external references, with item nodes grouped under group
 * nodes and, optionally, a single root node that stands for all references. Each node's Tag holds
 * a uint: 0 for group nodes, 2147483648 for the all-references root, and the reference ID for
 * items. The host fills the tree with SetItems or AddItem, sizes and places it with CalcBounds,
 * and shows it. A left click on an item's image or label, or Return, closes the form. OnClosed
 * then raises Selected with the chosen ID unless the form was cancelled or nothing selectable is
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls;

public class DropDownFormExternalReference : Form
{
    private TreeView treeView;

    private Container components;

    private static uint AllExternalID;

    /// <summary>
    /// Keys loaded into the tree's image list in the constructor; node ImageKey values are looked
    /// up in that list.
    /// </summary>
    private static readonly string[] FileIconKeys;

    /// <summary>
    /// When true, every group node sits under one root node (see TreeNodes), and that root cannot
    /// be collapsed.
    /// </summary>
    private bool showAllExternal = false;

    public DropDownFormExternalReference(bool showAllExternal)
    {
        bool initialized = false;
        // If anything below throws, the finally block disposes the half-built form before the
        // exception leaves the constructor.
        try
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Application.DpiHelper.SetupDefaultFont(this);
            treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, FileIconKeys);
            // In all-references mode the single root needs no root lines; its groups still show
            // lines as children.
            treeView.ShowRootLines = !showAllExternal;
            this.showAllExternal = showAllExternal;
            if (!showAllExternal)
            {
                initialized = true;
            }
            else
            {
                AddAllExternal();
                initialized = true;
            }
        }
        finally
        {
            if (!initialized)
            {
                base.Dispose(disposing: true);
            }
        }
    }

    private void DisposeComponents()
    {
        components?.Dispose();
        GC.KeepAlive(this);
    }

    private void InitializeComponent()
    {
        treeView = new TreeView();
        SuspendLayout();
        treeView.BorderStyle = BorderStyle.None;
        treeView.Dock = DockStyle.Fill;
        treeView.HideSelection = false;
        treeView.Indent = 19;
        treeView.Location = new Point(0, 0);
        treeView.Name = "treeView";
        treeView.RowsDownButton = null;
        treeView.RowsUpButton = null;
        treeView.Size = new Size(284, 284);
        treeView.TabIndex = 3;
        treeView.BeforeCollapse += TreeView_BeforeCollapse;
        treeView.NodeMouseClick += TreeView_NodeMouseClick;
        base.AutoScaleDimensions = new SizeF(96f, 96f);
        base.AutoScaleMode = AutoScaleMode.Dpi;
        base.ClientSize = new Size(284, 284);
        base.ControlBox = false;
        Controls.Add(treeView);
        FormBorderStyle = FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "DropDownFormExternalReference";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        ResumeLayout(performLayout: false);
    }

    public event DropDownFormExternalReferenceSelectedEventHandler Selected;

    public uint SelectedExternalID
    {
        get
        {
            // A selected group node yields its Tag of 0, so callers see "nothing selectable",
            // exactly as with no selection.
            TreeNode selectedNode = treeView.SelectedNode;
            if (selectedNode == null)
            {
                GC.KeepAlive(this);
                return 0u;
            }
            uint result = (uint)selectedNode.Tag;
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            if (value == 0)
            {
                treeView.SelectedNode = null;
            }
            else if (value == 2147483648u)
            {
                // Without the root node there is nothing to select for this ID, so the selection
                // is left unchanged.
                if (showAllExternal)
                {
                    treeView.SelectedNode = treeView.Nodes[0];
                }
            }
            else
            {
                // Only second-level nodes (items under groups) are searched; an ID that matches no
                // item leaves the current selection as it was.
                foreach (TreeNode treeNode in TreeNodes)
                {
                    foreach (TreeNode node in treeNode.Nodes)
                    {
                        if ((uint)node.Tag == value)
                        {
                            treeView.SelectedNode = node;
                            // Expanding the parent group makes the newly selected item visible.
                            treeNode.Expand();
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }

    public bool SelectedAllExternal
    {
        get
        {
            return SelectedExternalID == 2147483648u;
        }
        set
        {
            if (value)
            {
                SelectedExternalID = 2147483648u;
            }
            else
            {
                SelectedExternalID = 0u;
            }
        }
    }

    private TreeNodeCollection TreeNodes
    {
        get
        {
            TreeNodeCollection result;
            if (showAllExternal)
            {
                // In all-references mode, groups are children of the root node created by
                // AddAllExternal, so item lookups and additions go one level deeper.
                result = treeView.Nodes[0].Nodes;
                GC.KeepAlive(this);
                return result;
            }

            result = treeView.Nodes;
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Replaces the whole tree. With enableOnly, disabled items are skipped; groups that have only
    /// skipped items are never created.
    /// </summary>
    public void SetItems(ExternalReferenceSetting externalReferenceSetting, bool enableOnly)
    {
        ClearItems();
        foreach (ExternalReferenceSetting.Item item in externalReferenceSetting)
        {
            if (!enableOnly || item.Enabled)
            {
                AddItem(item);
            }
        }
        GC.KeepAlive(this);
    }

    public void SetItems(ExternalReferenceSetting externalReferenceSetting)
    {
        SetItems(externalReferenceSetting, enableOnly: true);
    }

    public void AddItem(uint id, string? groupName, string name)
    {
        // A null or empty group name is replaced by a fixed label, so all ungrouped items share
        // one group node.
        if (string.IsNullOrEmpty(groupName))
        {
            groupName = "グループ未設定";
        }

        // The string indexer matches on node Name and returns null when no match is found, so a
        // group node is created on first use and reused after that.
        TreeNode treeNode = TreeNodes[groupName];
        if (treeNode == null)
        {
            treeNode = new TreeNode();
            treeNode.Text = groupName;
            treeNode.Name = groupName;
            // Tag 0 marks a group, which makes selecting it count as no selection for closing and
            // for the Selected event.
            treeNode.Tag = 0u;
            treeNode.ImageKey = "Group";
            treeNode.SelectedImageKey = "Group";
            TreeNodes.Add(treeNode);
        }

        TreeNode treeNode2 = new TreeNode
        {
            Text = name,
            Name = name,
            Tag = id
        };
        // The icon is picked from the item's name, so different file types under one group can
        // show different icons.
        treeNode2.ImageKey = Application.Images.GetFileIconKey(name);
        treeNode2.SelectedImageKey = treeNode2.ImageKey;
        treeNode.Nodes.Add(treeNode2);
        GC.KeepAlive(this);
    }

    public void AddItem(ExternalReferenceSetting.Item externalReferenceItem)
    {
        AddItem(externalReferenceItem.ID, externalReferenceItem.GroupName, externalReferenceItem.Name);
    }

    public void ClearItems()
    {
        treeView.Nodes.Clear();
        // Clearing also removes the root node, so it is rebuilt, and that selects it again.
        if (showAllExternal)
        {
            AddAllExternal();
        }
    }

    public void ExpandAll()
    {
        treeView.ExpandAll();
        GC.KeepAlive(this);
    }

    public void CollapseAll()
    {
        treeView.CollapseAll();
        GC.KeepAlive(this);
    }

    public void CalcBounds(Rectangle cellBounds)
    {
        int maxRight = 0;
        foreach (TreeNode treeNode in TreeNodes)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                // Only item nodes set the width. A node that is not visible, such as one inside a
                // collapsed group, reports empty bounds, so call this after expanding.
                int right = node.Bounds.Right;
                int largerRight = ((maxRight < right) ? right : maxRight);
                maxRight = largerRight;
            }
        }

        Size size = Size;
        Size clientSize = ClientSize;
        size.Width = size.Width - clientSize.Width;
        // The frame is the outer width minus the client width, plus a 6-pixel margin scaled to the
        // screen DPI. For example, a frame of 8, a margin of 6 at 96 DPI, a scroll bar of 17 and a
        // widest right edge of 200 give a width of 231.
        int frameWidth = size.Width + Application.DpiHelper.ToDevice(6);
        size.Width = SystemInformation.VerticalScrollBarWidth + frameWidth + maxRight;
        if (size.Width < cellBounds.Width)
        {
            size.Width = cellBounds.Width;
        }

        // Places the form below the cell (or above it if there is no room below), and never
        // narrower than the cell.
        Rectangle dropDownBounds = ControlPaint.GetDropDownBounds(cellBounds, size);
        base.Bounds = dropDownBounds;
        GC.KeepAlive(this);
    }

    private void AddAllExternal()
    {
        TreeNode treeNode = new TreeNode();
        treeNode.Text = "一覧";
        treeNode.Name = "";
        treeNode.ImageKey = "File_other";
        treeNode.SelectedImageKey = "File_other";
        treeNode.Tag = 2147483648u;
        treeNode.Expand();
        treeView.Nodes.Add(treeNode);
        treeView.SelectedNode = treeNode;
        GC.KeepAlive(this);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.Return)
        {
            // Return is always consumed, but it closes the form only when an item or the root is
            // selected; on a group node it does nothing.
            if (SelectedExternalID != 0)
            {
                base.DialogResult = DialogResult.OK;
                Close();
            }

            return true;
        }

        if (keyData == Keys.Escape)
        {
            base.DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }

        return base.ProcessDialogKey(keyData);
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        Application.FormManager.AddDropDown(this);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        Application.FormManager.Remove(this);
        // A click closes the form with no DialogResult set, so it passes this check as Return
        // does; only Escape is excluded by the check on Cancel.
        if (base.DialogResult != DialogResult.Cancel && SelectedExternalID != 0)
        {
            this.Selected?.Invoke(this, SelectedExternalID);
        }
    }

    private void TreeView_BeforeCollapse(object? sender, TreeViewCancelEventArgs e)
    {
        // Only the root node has no parent in all-references mode, so groups can still collapse.
        if (showAllExternal && e.Node.Parent == null)
        {
            e.Cancel = true;
        }

        GC.KeepAlive(this);
    }

    private void TreeView_NodeMouseClick(object? sender, TreeNodeMouseClickEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            GC.KeepAlive(this);
        }
        else if (e.Node == null)
        {
            GC.KeepAlive(this);
        }
        else
        {
            // Clicks on the expand button or on empty space in the row are ignored; only hits on
            // the node's own icon or text select it.
            TreeViewHitTestInfo treeViewHitTestInfo = treeView.HitTest(e.Location);
            if (treeViewHitTestInfo.Node != e.Node)
            {
                GC.KeepAlive(this);
            }
            else if (!treeViewHitTestInfo.Location.HasFlag(TreeViewHitTestLocations.Image) && !treeViewHitTestInfo.Location.HasFlag(TreeViewHitTestLocations.Label))
            {
                GC.KeepAlive(this);
            }
            else
            {
                treeView.SelectedNode = e.Node;
                // Clicking a group selects it but keeps the form open; clicking an item or the
                // root closes it.
                if (SelectedExternalID != 0)
                {
                    Close();
                }
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The finalizer path releases only the base form's resources.
        if (!disposing)
        {
            base.Dispose(disposing: false);
            return;
        }

        try
        {
            DisposeComponents();
        }
        finally
        {
            base.Dispose(true);
        }
    }

    static DropDownFormExternalReference()
    {
        // 2147483648 is the high bit of a uint, the same value used as the root node's Tag and
        // checked by SelectedAllExternal.
        AllExternalID = 2147483648u;
        FileIconKeys = new string[7] { "Group", "File_other", "file_reb", "file_dwg", "file_dxf", "file_jww", "file_ifc" };
    }
}
