/*
 * A Windows Forms tree view that adds path lookup, collapsed-folder save and restore, linked check
 * boxes, and reordering of sibling nodes by drag or by up/down buttons, drawing its own insert
 * line and node text. Paths are backslash-separated node Names, with nodes told apart by an
 * ImageKey of "Folder" or "File"; GetNode and NodeFullName convert between the two forms. A row
 * move starts in OnMouseMove, which raises RowsMoveStart and calls DoDragDrop with SelectedNode.
 * OnDragOver then picks a target sibling and side, lets RowsMoving redirect it, and stores it for
 * OnDrawNode to paint. OnQueryContinueDrag handles Escape, release and auto-scroll, and OnDragDrop
 * raises RowsMoveInsert, reorders through InsertOrders and raises RowsMoveInserted. The handlers
 * share dragDropRowsMoving, dropToUpper, dropRowsMoveInsertTargetNode and dropTreeNode, so each
 * exit path resets them.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

[Designer(typeof(TreeViewDesigner))]
public class TreeView : System.Windows.Forms.TreeView
{
    /// <summary>
    /// Native tree-view message and style values sent through SendMessageW when the handle is
    /// created.
    /// </summary>
    private const int TVM_SETEXTENDEDSTYLE = 0x112C;
    private const int TVS_EX_DOUBLEBUFFER = 0x0004;
    /// <summary>
    /// Left-button double-click message; WndProc swallows it when it lands on a node's check box.
    /// </summary>
    private const int WM_LBUTTONDBLCLK = 0x0203;

    /// <summary>
    /// Used only by OnHandleCreated to set the double-buffer extended style on the native handle.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    // Events
    [Description("DragOver時の挿入線を表示する前に発生するイベント")]
    [Category("TreeView")]
    public event TreeViewRowsMoveEventHandler? RowsMove;

    /// <summary>
    /// Raised from OnDragOver only when the proposed target row or side changes. Handlers may
    /// Cancel to hide the line, or change TargetRowIndex: a negative index becomes 0 above the
    /// first sibling, an existing sibling index moves the line above that sibling, and any other
    /// index puts it below the last sibling.
    /// </summary>
    [Category("TreeView")]
    [Description("行を順序変更中に発生するイベント")]
    public event TreeViewRowsMovingEventHandler? RowsMoving;

    /// <summary>
    /// Raised before a drag starts in OnMouseMove and before each up/down button move; setting
    /// Cancel stops that move.
    /// </summary>
    [Description("行を順序変更するためドラッグ開始前に発生するイベント")]
    [Category("TreeView")]
    public event TreeViewRowsMoveStartEventHandler? RowsMoveStart;

    /// <summary>
    /// Raised just before a move by drop or button; setting Manually skips the built-in reorder so
    /// the handler can move the node itself.
    /// </summary>
    [Description("行を順序変更される直前に発生するイベント")]
    [Category("TreeView")]
    public event TreeViewRowsMoveInsertEventHandler? RowsMoveInsert;

    /// <summary>
    /// Raised after RowsMoveInsert with the same args, whether or not Manually was set.
    /// </summary>
    [Description("行を順序変更された直後に発生するイベント")]
    [Category("TreeView")]
    public event TreeViewRowsMoveInsertEventHandler? RowsMoveInserted;

    [Description("ドラッグによるスクロールされた直後に発生するイベント")]
    [Category("TreeView")]
    public event TreeViewScrollableEventHandler? Scrolled;

    /// <summary>
    /// Raised from OnDragOver during a row move when the pointer is over no node or over a node
    /// whose parent differs from the dragged node's; Effect is already set to None.
    /// </summary>
    [Description("行の順序変更不可な位置にドラッグした際の時に発生するイベント")]
    [Category("TreeView")]
    public event DragEventHandler? DragOverCannotRowsMove;

    // Methods
    public TreeView()
    {
        // Goes through the ItemHeight setter, so the unrounded itemHeight field is initialised for
        // later scaling in ScaleControl.
        ItemHeight = 16;
        // One-shot timer: if a drag rests one second over a collapsed node that has children,
        // DragHoverTimer_Tick expands it.
        dragHoverTimer = new Timer
        {
            Interval = 1000
        };
        dragHoverTimer.Tick += DragHoverTimer_Tick;
        // Throttles auto-scroll. DoScroll scrolls only while this timer is disabled and then
        // starts it, and its Tick just stops it, so there is at most one row per Interval
        // (IntervalScrollByDragDrop).
        dragTimer = new Timer
        {
            Interval = 100
        };
        dragTimer.Tick += DragTimerTick;
        dropRowsMoveInsertTargetNode = null;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        // Extended styles belong to the native handle, so they are sent each time a handle is
        // created, including recreation. Passing TVS_EX_DOUBLEBUFFER as both mask and value turns
        // on only that style. user32 stands only on Windows; elsewhere (Mono) the style is skipped.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            SendMessageW(Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
        base.OnHandleCreated(e);
    }

    /// <summary>
    /// Sets every node at every depth explicitly. Programmatic Checked changes reach OnAfterCheck
    /// with TreeViewAction.Unknown, so CheckLink propagation would not do this.
    /// </summary>
    public void SetCheckedAll(bool @checked)
    {
        foreach (TreeNode treeNode in Nodes)
        {
            treeNode.Checked = @checked;
            SetChildNodeCheck(treeNode, @checked);
        }
    }

    /// <summary>
    /// Collapses the node that GetNode resolves from a path; null or unresolved names are ignored.
    /// </summary>
    public void SetCollapseName(string name)
    {
        if (name is not null)
        {
            TreeNode node = GetNode(name);
            if (node is not null)
            {
                node.Collapse();
            }
        }
    }

    /// <summary>
    /// Restore counterpart of GetCollapseNames. Each name is collapsed on its own, and names that
    /// no longer resolve are skipped.
    /// </summary>
    public void SetCollapseNames(StringCollection names)
    {
        if (names is not null)
        {
            foreach (string name in names)
            {
                TreeNode node = GetNode(name);
                if (node is not null)
                {
                    node.Collapse();
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk over Folder nodes only; any other node and its subtree are skipped. The
    /// walk also recurses into collapsed folders, so nested collapsed folders are recorded too.
    /// names must be non-null, as Add is called on it directly.
    /// </summary>
    public void GetCollapseNames(TreeNodeCollection nodes, ref StringCollection names)
    {
        if (nodes is not null && nodes.Count > 0)
        {
            foreach (TreeNode treeNode in nodes)
            {
                if (treeNode.ImageKey == "Folder")
                {
                    if (!treeNode.IsExpanded)
                    {
                        names.Add(NodeFullName(treeNode));
                    }
                    GetCollapseNames(treeNode.Nodes, ref names);
                }
            }
        }
    }

    /// <summary>
    /// Returns a fresh collection of full names for all collapsed folders, in tree order, ready for
    /// SetCollapseNames.
    /// </summary>
    public StringCollection GetCollapseNames()
    {
        StringCollection names = default;
        names = new StringCollection();
        GetCollapseNames(Nodes, ref names);
        return names;
    }

    /// <summary>
    /// Resolves a path built by NodeFullName, matching Name and not Text. Element 0 is the empty
    /// part before the leading backslash and is skipped, the middle elements must be Folder nodes,
    /// and a non-empty last element must be a File. Example: "\A\B\" splits to ["","A","B",""],
    /// walks A then B and returns B. "\A\f" walks A, then returns A's child File f. A name with no
    /// backslash searches the root for a File. "\" returns null.
    /// </summary>
    public TreeNode? GetNode(string name)
    {
        if (Nodes.Count <= 0)
        {
            return null;
        }
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        string[] array = name.Split(['\\']);
        TreeNodeCollection treeNodeCollection = Nodes;
        TreeNode? result = null;
        // Walks the folder parts only; a missing folder at any level ends the lookup with null.
        for (int i = 1; i < array.Length - 1; i++)
        {
            TreeNode treeNode = null;
            foreach (TreeNode treeNode2 in treeNodeCollection)
            {
                if (treeNode2.Name == array[i] && treeNode2.ImageKey == "Folder")
                {
                    treeNode = treeNode2;
                    break;
                }
            }
            if (treeNode is null)
            {
                return null;
            }
            result = treeNode;
            treeNodeCollection = treeNode.Nodes;
        }
        // An empty last element means the path ended in a backslash, so the deepest folder found
        // is returned.
        if (!string.IsNullOrEmpty(array[array.Length - 1]))
        {
            foreach (TreeNode treeNode3 in treeNodeCollection)
            {
                if (treeNode3.Name == array[array.Length - 1] && treeNode3.ImageKey == "File")
                {
                    return treeNode3;
                }
            }
            return null;
        }
        return result;
    }

    /// <summary>
    /// Inverse of GetNode. A folder B under root folder A gives "\A\B\", and a file f under A gives
    /// "\A\f". Only the node itself gets a trailing backslash for being a Folder; ancestors are
    /// prepended with a separator whatever their ImageKey.
    /// </summary>
    public string NodeFullName(TreeNode node)
    {
        string text = node.Name;
        if (node.ImageKey == "Folder")
        {
            text += "\\";
        }
        if (node.Parent is not null)
        {
            do
            {
                node = node.Parent;
                text = node.Name + @"\" + text;
            }
            while (node.Parent is not null);
        }
        return "\\" + text;
    }

    /// <summary>
    /// Repaints a full-width band from one row height above the target's top down to its bottom.
    /// This covers an insert line drawn at either the target's top or its bottom edge. A null
    /// target is ignored.
    /// </summary>
    private void InvalidateDragDropTargetRows(TreeNode targetNode)
    {
        if (targetNode is not null)
        {
            Rectangle bounds = targetNode.Bounds;
            bounds.X = Bounds.Left;
            bounds.Y -= bounds.Height;
            bounds.Height *= 2;
            bounds.Width = ClientSize.Width;
            Invalidate(bounds);
        }
    }

    /// <summary>
    /// Moves node within its sibling collection. When it moves down and is inserted above the
    /// target, removing it first shifts the later indices down, so the index is reduced by one.
    /// Example: in A,B,C,D, dropping A above C passes 2; removing A gives B,C,D, and inserting at 1
    /// gives B,A,C,D. Dropping A below the last sibling D passes 3 with no decrement and yields
    /// B,C,D,A.
    /// </summary>
    private void InsertOrders(TreeNode node, int targetIndex)
    {
        TreeNodeCollection brotherNodes = GetBrotherNodes(node)!;
        foreach (TreeNode treeNode in brotherNodes)
        {
            if (treeNode == node)
            {
                // Only a downward move changes the index, because the removal happens before the
                // target position.
                if (node.Index < targetIndex && dropToUpper)
                {
                    targetIndex--;
                }
                brotherNodes.Remove(node);
                brotherNodes.Insert(targetIndex, node);
                // The loop only confirms node is among its siblings; break leaves the enumeration
                // right after the collection is changed.
                break;
            }
        }
        SelectedNode = node;
    }

    /// <summary>
    /// Scrolls one visible row per call by moving TopNode: up when the pointer is above the client
    /// area, otherwise down. The direction comes from the live mouse position. It does nothing
    /// outside a row move or while dragTimer is running.
    /// </summary>
    private void DoScroll(bool upper)
    {
        if (dragDropRowsMoving)
        {
            TreeNodeCollection brotherNodes = GetBrotherNodes(SelectedNode);
            TreeNode? treeNode = null;
            foreach (TreeNode treeNode2 in brotherNodes)
            {
                treeNode ??= treeNode2;
            }
            Point point = MousePosition;
            Point point2 = PointToClient(point);
            if (point2.Y < 0)
            {
                if (!dragTimer.Enabled && TopNode.PrevVisibleNode is not null)
                {
                    TopNode = TopNode.PrevVisibleNode;
                    Invalidate();
                    dragTimer.Enabled = true;
                    dragTimer.Start();
                }
            }
            else if (!dragTimer.Enabled && TopNode.NextVisibleNode is not null)
            {
                TopNode = TopNode.NextVisibleNode;
                Invalidate();
                dragTimer.Enabled = true;
                dragTimer.Start();
            }
        }
    }

    /// <summary>
    /// Swaps the selected node with its previous sibling; the first sibling does nothing. After the
    /// removal the indices before it are unchanged, so inserting at index-1 lands it just above its
    /// old predecessor.
    /// </summary>
    private void OnButtonClickRowsUp(object? sender, EventArgs e)
    {
        if (SelectedNode is TreeNode node)
        {
            int index = node.Index;
            if (index == 0)
            {
                return;
            }
            if (GetBrotherNodes(node) is TreeNodeCollection nodes)
            {
                TreeViewRowsMoveStartEventArgs treeViewRowsMoveStartEventArgs = new(node);
                RowsMoveStart?.Invoke(this, treeViewRowsMoveStartEventArgs);
                if (!treeViewRowsMoveStartEventArgs.Cancel)
                {
                    TreeViewRowsMoveInsertEventArgs treeViewRowsMoveInsertEventArgs = new(node, index - 1);
                    RowsMoveInsert?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                    if (!treeViewRowsMoveInsertEventArgs.Manually)
                    {
                        nodes.Remove(node);
                        nodes.Insert(index - 1, node);
                        SelectedNode = node;
                    }
                    RowsMoveInserted?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Moves the selected node below its next sibling; the last sibling does nothing. The args
    /// report index+2, the slot counted before removal, while the real insert uses index+1 after
    /// removal. Example: in A,B,C with A selected, the args say 2; removing A gives B,C, and
    /// inserting at 1 gives B,A,C.
    /// </summary>
    private void OnButtonClickRowsDown(object? sender, EventArgs e)
    {
        if (SelectedNode is TreeNode node)
        {
            int index = node.Index;
            if (GetBrotherNodes(node) is TreeNodeCollection nodes)
            {
                if (nodes.Count == index + 1)
                {
                    return;
                }
                TreeViewRowsMoveStartEventArgs treeViewRowsMoveStartEventArgs = new(node);
                RowsMoveStart?.Invoke(this, treeViewRowsMoveStartEventArgs);
                if (!treeViewRowsMoveStartEventArgs.Cancel)
                {
                    TreeViewRowsMoveInsertEventArgs treeViewRowsMoveInsertEventArgs = new(node, index + 2);
                    RowsMoveInsert?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                    if (!treeViewRowsMoveInsertEventArgs.Manually)
                    {
                        nodes.Remove(node);
                        nodes.Insert(index + 1, node);
                        SelectedNode = node;
                    }
                    RowsMoveInserted?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Stopping the timer is what lets the next DoScroll call scroll again.
    /// </summary>
    private void DragTimerTick(object? sender, EventArgs e)
    {
        dragTimer.Stop();
    }

    /// <summary>
    /// Expands only if the node still under the drag is collapsed and has children; the timer does
    /// not repeat.
    /// </summary>
    private void DragHoverTimer_Tick(object? sender, EventArgs e)
    {
        dragHoverTimer.Stop();
        if (dropTreeNode is not null && !dropTreeNode.IsExpanded && dropTreeNode.Nodes.Count > 0)
        {
            dropTreeNode.Expand();
        }
    }

    /// <summary>
    /// Paints the insert line only on the row that is the current target. It uses the top edge when
    /// dropToUpper is set and the bottom edge otherwise, spanning from the node's text left to the
    /// client's right edge. A node with a negative Index is skipped.
    /// </summary>
    private void DrawRowsMoveInsertLine(DrawTreeNodeEventArgs e)
    {
        if (e.Node.Index < 0)
        {
            return;
        }
        if (dropRowsMoveInsertTargetNode is not null)
        {
            int index = dropRowsMoveInsertTargetNode.Index;
            // Cheap index test first, so most rows return before the identity check.
            if (e.Node.Index != index)
            {
                return;
            }
            int y;
            int left = e.Node.Bounds.Left;
            int width = ClientSize.Width;
            if (e.Node == dropRowsMoveInsertTargetNode)
            {
                if (dropToUpper)
                {
                    y = e.Node.Bounds.Top + 1;
                    DrawLineTriangle(e, left, width, y, line: true, triangleTop: true, triangleBottom: true);
                    return;
                }
                y = e.Node.Bounds.Bottom - 1;
                DrawLineTriangle(e, left, width, y, line: true, triangleTop: true, triangleBottom: true);
            }
        }
    }

    /// <summary>
    /// Tracks the node under a drag pointer, which OnDrawNode frames and the hover timer expands.
    /// On a change it repaints the old and new rows, repainting the selected row instead where
    /// either is null. It restarts the hover timer so the one second counts from the new node, and
    /// starts the timer only for a collapsed node with children.
    /// </summary>
    private void SetDropTreeNode(TreeNode? treeNode)
    {
        TreeNode? obj = dropTreeNode;
        if (treeNode != obj)
        {
            if (obj is not null)
            {
                Rectangle bounds = obj.Bounds;
                Invalidate(bounds);
            }
            else if (SelectedNode is not null)
            {
                Rectangle bounds2 = SelectedNode.Bounds;
                Invalidate(bounds2);
            }
            if (treeNode is not null)
            {
                Rectangle bounds3 = treeNode.Bounds;
                Invalidate(bounds3);
            }
            else if (SelectedNode is not null)
            {
                Rectangle bounds4 = SelectedNode.Bounds;
                Invalidate(bounds4);
            }
            dropTreeNode = treeNode;
            if (dragHoverTimer.Enabled)
            {
                dragHoverTimer.Stop();
            }
            if (dropTreeNode is not null && !dropTreeNode.IsExpanded && dropTreeNode.Nodes.Count > 0)
            {
                dragHoverTimer.Start();
            }
        }
    }

    /// <summary>
    /// Recursively sets every descendant to the same state.
    /// </summary>
    private void SetChildNodeCheck(TreeNode node, bool @checked)
    {
        foreach (TreeNode node2 in node.Nodes)
        {
            node2.Checked = @checked;
            SetChildNodeCheck(node2, @checked);
        }
    }

    /// <summary>
    /// A parent ends up checked if at least one child is checked, and unchecked otherwise,
    /// re-evaluated up to the root. Example: unchecking the last checked child unchecks its parent,
    /// and then the grandparent is re-evaluated.
    /// </summary>
    private void SetParentNodeCheck(TreeNode node)
    {
        if (node.Parent is not null)
        {
            bool @checked = false;
            foreach (TreeNode node2 in node.Parent.Nodes)
            {
                if (node2.Checked)
                {
                    @checked = true;
                    break;
                }
            }
            node.Parent.Checked = @checked;
            SetParentNodeCheck(node.Parent);
        }
    }

    /// <summary>
    /// The message LParam packs the client x in the low 16 bits and y in the high bits. Returns
    /// true only when check boxes are shown and the point is on a node's state image, the check
    /// box.
    /// </summary>
    private bool HitTestCheckBox(Message m)
    {
        if (!CheckBoxes)
        {
            return false;
        }
        TreeViewHitTestInfo treeViewHitTestInfo = HitTest(m.LParam.ToInt32() & 0xFFFF, m.LParam.ToInt32() >> 16);
        if (treeViewHitTestInfo.Node is null)
        {
            return false;
        }
        return treeViewHitTestInfo.Location == TreeViewHitTestLocations.StateImage;
    }

    /// <summary>
    /// Siblings of a top-level node are the control's own Nodes; a null node gives null.
    /// </summary>
    private TreeNodeCollection? GetBrotherNodes(TreeNode node)
    {
        if (node is null)
        {
            return null;
        }
        return node.Parent is null ? Nodes : node.Parent.Nodes;
    }

    /// <summary>
    /// Draws a 2-pixel line from x1 to x2 at y, plus 3-pixel filled triangles at both ends. The
    /// triangles sit just above the line when triangleTop is set and just below when triangleBottom
    /// is set.
    /// </summary>
    private void DrawLineTriangle(DrawTreeNodeEventArgs e, int x1, int x2, int y, bool line, bool triangleTop, bool triangleBottom)
    {
        if (line)
        {
            Pen pen = new(SystemColors.ControlText, 2f);
            e.Graphics.DrawLine(pen, x1, y, x2, y);
        }
        Point[] array;
        Point[] leftTriangle;
        if (triangleTop)
        {
            leftTriangle = new Point[3];
            Point point = new(x1, y - 1);
            leftTriangle[0] = point;
            point = new(x1 + 3, y - 1);
            leftTriangle[1] = point;
            point = new(x1, y - 2);
            leftTriangle[2] = point;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, leftTriangle);
            array = new Point[3];
            point = new(x2, y - 1);
            array[0] = point;
            point = new(x2 - 3, y - 1);
            array[1] = point;
            point = new(x2, y - 2);
            array[2] = point;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, array);
        }
        if (triangleBottom)
        {
            leftTriangle = new Point[3];
            Point point = new(x1, y);
            leftTriangle[0] = point;
            point = new(x1 + 3, y);
            leftTriangle[1] = point;
            point = new(x1, y + 1);
            leftTriangle[2] = point;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, leftTriangle);
            array = new Point[3];
            point = new(x2, y);
            array[0] = point;
            point = new(x2 - 3, y);
            array[1] = point;
            point = new(x2, y + 1);
            array[2] = point;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, array);
        }
    }

    // Properties
    public TreeNode? DropTreeNode => dropTreeNode;

    /// <summary>
    /// When set, the text drawn by OnDrawNode ignores the hot and selected states and keeps
    /// ForeColor and BackColor.
    /// </summary>
    [Description("選択表示をなし（オーナー描画時）")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("TreeView")]
    public bool NoSelected
    {
        get => noSelected;
        set => noSelected = value;
    }

    /// <summary>
    /// When set, a user check change is pushed down to all descendants and up through the ancestors
    /// by OnAfterCheck.
    /// </summary>
    [Browsable(true)]
    [Description("チェックチェンジで、親子のチェックも連動させる")]
    [DefaultValue(false)]
    [Category("TreeView")]
    public bool CheckLink
    {
        get => checkLink;
        set => checkLink = value;
    }

    /// <summary>
    /// Gates both starting a row-move drag in OnMouseMove and drawing the insert line in
    /// OnDrawNode.
    /// </summary>
    [Browsable(true)]
    [Category("TreeView")]
    [Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
    [DefaultValue(false)]
    public bool EnabledRowsMoveInsertByDragDrop
    {
        get => enabledRowsMoveInsertByDragDrop;
        set => enabledRowsMoveInsertByDragDrop = value;
    }

    [Category("TreeView")]
    [Browsable(true)]
    [Description("行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。")]
    [DefaultValue(false)]
    public bool EnabledDisplayLineByDragDrop
    {
        get => enabledDisplayLineByDragDrop;
        set => enabledDisplayLineByDragDrop = value;
    }

    /// <summary>
    /// Forwarded to dragTimer, so it is the minimum milliseconds between auto-scroll steps.
    /// </summary>
    [Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
    [Category("TreeView")]
    [Browsable(true)]
    [DefaultValue(100)]
    public int IntervalScrollByDragDrop
    {
        get => dragTimer.Interval;
        set => dragTimer.Interval = value;
    }

    /// <summary>
    /// Assigning a button subscribes OnButtonClickRowsUp to its ButtonClick; OnAfterSelect enables
    /// or disables it.
    /// </summary>
    [Browsable(true)]
    [Description("行を上に移動させるボタンを指定します。")]
    [Category("TreeView")]
    public FlatButton? RowsUpButton
    {
        get => rowsUpButton;
        set
        {
            rowsUpButton = value;
            if (value is not null)
            {
                rowsUpButton.ButtonClick += OnButtonClickRowsUp;
            }
        }
    }

    /// <summary>
    /// Assigning a button subscribes OnButtonClickRowsDown to its ButtonClick; OnAfterSelect
    /// enables or disables it.
    /// </summary>
    [Browsable(true)]
    [Description("行を下に移動させるボタンを指定します。")]
    [Category("TreeView")]
    public FlatButton? RowsDownButton
    {
        get => rowsDownButton;
        set
        {
            rowsDownButton = value;
            if (value is not null)
            {
                rowsDownButton.ButtonClick += OnButtonClickRowsDown;
            }
        }
    }

    /// <summary>
    /// Hides the base ItemHeight and keeps a double, so repeated scaling in ScaleControl does not
    /// compound rounding; the getter rounds. Example: 16 scaled by 1.25 stores 20.0 and reads 20.
    /// </summary>
    [Description("アイテムの高さ。")]
    [Browsable(true)]
    [Category("ItemHeight")]
    [DefaultValue(16)]
    public int ItemHeight
    {
        get => (int)System.Math.Round(itemHeight);
        set
        {
            itemHeight = value;
            // Pushes the rounded value to the native control.
            base.ItemHeight = ItemHeight;
        }
    }

    /// <summary>
    /// Drag event coordinates are screen coordinates, so they are converted before hit-testing.
    /// </summary>
    protected override void OnDragEnter(DragEventArgs drgevent)
    {
        Point point = new(drgevent.X, drgevent.Y);
        Point point2 = PointToClient(point);
        SetDropTreeNode(GetNodeAt(point2));
        base.OnDragEnter(drgevent);
    }

    /// <summary>
    /// Always updates the hover node; the rest runs only for this control's own row-move drag. A
    /// drop is allowed only among the dragged node's siblings. Over an expanded node the line
    /// always goes above it. Otherwise the upper half means above, and the lower half means above
    /// the next sibling, so "below" is used only for the last sibling. Example: with a row top of
    /// 32 and height 16, Y 41 gives an offset of 9, which is not under 8, so the line moves to the
    /// next sibling's top.
    /// </summary>
    protected override void OnDragOver(DragEventArgs drgevent)
    {
        Point point = new(drgevent.X, drgevent.Y);
        Point point2 = PointToClient(point);
        SetDropTreeNode(GetNodeAt(point2));
        base.OnDragOver(drgevent);
        if (!dragDropRowsMoving)
        {
            return;
        }
        drgevent.Effect = DragDropEffects.Move;
        Point pt = new(drgevent.X, drgevent.Y);
        Point point3 = PointToClient(pt);
        TreeNode treeNode = GetNodeAt(point3);
        TreeNodeCollection brotherNodes = GetBrotherNodes(treeNode)!;
        TreeNode selectedNode = SelectedNode;
        TreeNodeCollection brotherNodes2 = GetBrotherNodes(selectedNode)!;
        point3.X = 10;
        if (treeNode is not null && selectedNode is not null && brotherNodes == brotherNodes2)
        {
            if (treeNode.IsExpanded)
            {
                dropToUpper = true;
            }
            else
            {
                Rectangle rectangle = treeNode.Bounds;
                double offsetInRow = point3.Y - rectangle.Top;
                float halfHeight = (float)((double)rectangle.Height * 0.5);
                dropToUpper = offsetInRow < (double)halfHeight;
                if (!dropToUpper && treeNode.Index < brotherNodes.Count - 1)
                {
                    treeNode = treeNode.NextNode;
                    dropToUpper = true;
                }
            }
        }
        else
        {
            drgevent.Effect = DragDropEffects.None;
            treeNode = null;
            DragOverCannotRowsMove?.Invoke(this, drgevent);
        }
        // Acts only when the target row or side changes, so RowsMoving is not raised on every
        // mouse move.
        if (dropRowsMoveInsertTargetNode != treeNode || dropRowsMoveInsertTargetPosition != dropToUpper)
        {
            if (treeNode is not null)
            {
                // The proposed index counts slots before removal: the target's index when above,
                // one more when below.
                int targetIndex = treeNode.Index;
                if (!dropToUpper)
                {
                    targetIndex++;
                }
                TreeViewRowsMovingEventArgs treeViewRowsMovingEventArgs = new(selectedNode, targetIndex);
                RowsMoving?.Invoke(this, treeViewRowsMovingEventArgs);
                if (treeViewRowsMovingEventArgs.Cancel)
                {
                    treeNode = null;
                }
                else if (treeViewRowsMovingEventArgs.TargetRowIndex != targetIndex)
                {
                    if (treeViewRowsMovingEventArgs.TargetRowIndex < 0)
                    {
                        treeViewRowsMovingEventArgs.TargetRowIndex = 0;
                        dropToUpper = true;
                    }
                    else
                    {
                        bool foundSibling = false;
                        foreach (TreeNode treeNode2 in brotherNodes)
                        {
                            if (treeNode2.Index == treeViewRowsMovingEventArgs.TargetRowIndex)
                            {
                                treeNode = treeNode2;
                                dropToUpper = true;
                                foundSibling = true;
                                break;
                            }
                        }
                        if (!foundSibling)
                        {
                            treeNode = brotherNodes[brotherNodes.Count - 1];
                            dropToUpper = false;
                        }
                    }
                }
            }
            // Stores the new target, then repaints both the old and the new bands so the old line
            // disappears.
            TreeNode? obj = dropRowsMoveInsertTargetNode;
            dropRowsMoveInsertTargetNode = treeNode;
            dropRowsMoveInsertTargetPosition = dropToUpper;
            InvalidateDragDropTargetRows(obj!);
            InvalidateDragDropTargetRows(treeNode!);
        }
    }

    /// <summary>
    /// Clears the hover highlight and stops the hover timer when the drag leaves the control.
    /// </summary>
    protected override void OnDragLeave(EventArgs e)
    {
        SetDropTreeNode(null);
        base.OnDragLeave(e);
    }

    /// <summary>
    /// For other drags the base handler runs while the hover node is still set, so DragDrop
    /// handlers can read DropTreeNode. For a row move the target and flag are cleared before the
    /// events are raised. The reported index is the target's index, plus one only when dropping
    /// below the last sibling. The built-in reorder uses InsertOrders with the target's index. If
    /// the data is not a TreeNode or there is no target, the base handler runs instead.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs drgevent)
    {
        Point point = new(drgevent.X, drgevent.Y);
        Point point2 = PointToClient(point);
        SetDropTreeNode(GetNodeAt(point2));
        if (!dragDropRowsMoving)
        {
            base.OnDragDrop(drgevent);
        }
        SetDropTreeNode(null);
        if (dragDropRowsMoving)
        {
            bool handled = false;
            TreeNode? treeNode = dropRowsMoveInsertTargetNode;
            dropRowsMoveInsertTargetNode = null;
            dragDropRowsMoving = false;
            if (treeNode is not null)
            {
                if (drgevent.Data.GetDataPresent(typeof(TreeNode)) && drgevent.Data.GetData(typeof(TreeNode)) is TreeNode treeNode3)
                {
                    int insertIndex = treeNode.Index;
                    if (!dropToUpper && treeNode.NextNode is null)
                    {
                        insertIndex++;
                    }
                    TreeViewRowsMoveInsertEventArgs treeViewRowsMoveInsertEventArgs = new(treeNode3, insertIndex);
                    RowsMoveInsert?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                    if (!treeViewRowsMoveInsertEventArgs.Manually)
                    {
                        InsertOrders(treeNode3, treeNode.Index);
                    }
                    RowsMoveInserted?.Invoke(this, treeViewRowsMoveInsertEventArgs);
                    handled = true;
                }
                InvalidateDragDropTargetRows(treeNode);
            }
            dragTimer.Stop();
            if (!handled)
            {
                base.OnDragDrop(drgevent);
            }
        }
    }

    /// <summary>
    /// The base call raises DrawNode. If a handler left DrawDefault false it did its own drawing,
    /// and only the insert line is added. Outside OwnerDrawText mode the system draws and the line
    /// is added. In OwnerDrawText mode with DrawDefault requested, this method paints the text
    /// itself.
    /// </summary>
    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
        TreeView treeView = this;
        base.OnDrawNode(e);
        if (!e.DrawDefault)
        {
            if (enabledRowsMoveInsertByDragDrop)
            {
                DrawRowsMoveInsertLine(e);
            }
        }
        else if (DrawMode != TreeViewDrawMode.OwnerDrawText)
        {
            if (enabledRowsMoveInsertByDragDrop)
            {
                DrawRowsMoveInsertLine(e);
            }
        }
        else
        {
            e.DrawDefault = false;
            // Empty bounds have no visible text, so only the insert line is considered.
            if (e.Bounds.Height == 0 || e.Bounds.Width == 0)
            {
                if (enabledRowsMoveInsertByDragDrop)
                {
                    DrawRowsMoveInsertLine(e);
                }
                return;
            }
            bool isHot = false;
            Color foreColor = treeView.ForeColor;
            Color backColor = treeView.BackColor;
            if (!Enabled)
            {
                foreColor = SystemColors.GrayText;
            }
            else if (!noSelected)
            {
                if ((e.State & TreeNodeStates.Hot) != 0)
                {
                    foreColor = SystemColors.HotTrack;
                    isHot = true;
                }
                if ((e.State & TreeNodeStates.Selected) != 0)
                {
                    foreColor = SystemColors.HighlightText;
                    backColor = SystemColors.Highlight;
                }
            }
            Font? font = Font;
            // The hot underline is suppressed while something is dragged over the control.
            if (isHot && dropTreeNode is null)
            {
                font = new Font(font, font.Style | FontStyle.Underline);
            }
            Rectangle bounds = e.Bounds;
            ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
            Rectangle bounds2 = e.Node.Bounds;
            TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds2, foreColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
            // Disposes only the underlined font created above, never the control's own Font.
            if (isHot && font is not null && font != Font)
            {
                font.Dispose();
            }
            // During a row move the focus rectangle and drop frame are skipped, and only the
            // insert line is drawn.
            if (enabledRowsMoveInsertByDragDrop && dragDropRowsMoving)
            {
                DrawRowsMoveInsertLine(e);
                return;
            }
            if ((e.State & TreeNodeStates.Focused) != 0)
            {
                Rectangle bounds3 = e.Node.Bounds;
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, bounds3, foreColor, backColor);
            }
            if (dropTreeNode == e.Node)
            {
                Rectangle bounds4 = e.Node.Bounds;
                ControlPaint.DrawRectangleInner(e.Graphics, bounds4, foreColor);
            }
        }
    }

    /// <summary>
    /// Propagates only for user actions. The Checked assignments inside the helpers arrive here
    /// with TreeViewAction.Unknown, which stops them from re-entering the propagation.
    /// </summary>
    protected override void OnAfterCheck(TreeViewEventArgs e)
    {
        base.OnAfterCheck(e);
        if (checkLink && e.Action != TreeViewAction.Unknown)
        {
            SetChildNodeCheck(e.Node, e.Node.Checked);
            SetParentNodeCheck(e.Node);
        }
    }

    /// <summary>
    /// The Up button is enabled unless the node is the first sibling, and Down unless it is the
    /// last; a single child disables both.
    /// </summary>
    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
        if (SelectedNode is TreeNode selectedNode)
        {
            if (GetBrotherNodes(selectedNode) is TreeNodeCollection brotherNodes)
            {
                int index = selectedNode.Index;
                if (rowsUpButton is not null)
                {
                    FlatButton? obj = rowsUpButton;
                    obj.Enabled = index != 0;
                }
                if (rowsDownButton is not null)
                {
                    rowsDownButton.Enabled = index != brotherNodes.Count - 1;
                }
            }
            base.OnAfterSelect(e);
        }
        else
        {
            base.OnAfterSelect(e);
        }
    }

    /// <summary>
    /// Records the press point for drag detection and selects the node under the pointer at once.
    /// Any button selects it, and the node just pressed is the one a following drag moves.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        Point location = e.Location;
        clickStartLocation = location;
        Point mousePosition = MousePosition;
        Point client = PointToClient(mousePosition);
        TreeNode nodeAt = GetNodeAt(client.X, client.Y);
        if (nodeAt is not null)
        {
            SelectedNode = nodeAt;
        }
    }

    /// <summary>
    /// At the end of a row move the drag state is reset and the base handler is not called.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (!dragDropRowsMoving)
        {
            base.OnMouseUp(e);
            clickNewRow = false;
            return;
        }
        dragDropRowsMoving = false;
        dropRowsMoveInsertTargetNode = null;
        dragTimer.Stop();
    }

    /// <summary>
    /// A drag starts on the first move with the left button held once the pointer has left the
    /// press point. DoDragDrop does not return until the drag ends, so the method returns straight
    /// after it.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (enabledRowsMoveInsertByDragDrop && (e.Button & MouseButtons.Left) != 0 && e.Location != clickStartLocation && !clickNewRow)
        {
            if (SelectedNode is not null)
            {
                TreeViewRowsMoveStartEventArgs treeViewRowsMoveStartEventArgs = new(SelectedNode);
                RowsMoveStart?.Invoke(this, treeViewRowsMoveStartEventArgs);
                if (treeViewRowsMoveStartEventArgs.Cancel)
                {
                    base.OnMouseMove(e);
                    return;
                }
                dragDropRowsMoving = true;
                DoDragDrop(SelectedNode, DragDropEffects.Scroll | DragDropEffects.Link | DragDropEffects.Move | DragDropEffects.Copy);
                return;
            }
            base.OnMouseMove(e);
        }
        else
        {
            base.OnMouseMove(e);
        }
    }

    /// <summary>
    /// Decides each step of a row-move drag. Escape cancels and clears the line. Inside the
    /// control, RowsMove is raised: with the left button held the drag continues, and on release it
    /// drops only when the args report RowsMove true, otherwise it cancels. Outside, a release
    /// cancels, while a held button continues and auto-scrolls when the pointer is above or below
    /// but horizontally within the control.
    /// </summary>
    protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
    {
        if (!dragDropRowsMoving)
        {
            base.OnQueryContinueDrag(qcdevent);
            return;
        }
        if (qcdevent.EscapePressed)
        {
            TreeNode? obj = dropRowsMoveInsertTargetNode;
            dropRowsMoveInsertTargetNode = null;
            InvalidateDragDropTargetRows(obj!);
            dragDropRowsMoving = false;
            dragTimer.Stop();
            qcdevent.Action = DragAction.Cancel;
            return;
        }
        Point mousePosition = MousePosition;
        Point point = PointToClient(mousePosition);
        if (point.X >= 0 && point.X <= Width && point.Y >= 0 && point.Y <= Height)
        {
            dragTimer.Stop();
            TreeViewRowsMoveEventArgs treeViewRowsMoveEventArgs = new(SelectedNode!, point);
            RowsMove?.Invoke(this, treeViewRowsMoveEventArgs);
            if (treeViewRowsMoveEventArgs.RowsMove)
            {
                Cursor = Cursors.Default;
                if ((MouseButtons & MouseButtons.Left) != 0)
                {
                    qcdevent.Action = DragAction.Continue;
                    return;
                }
                qcdevent.Action = DragAction.Drop;
                return;
            }
            if ((MouseButtons & MouseButtons.Left) != 0)
            {
                qcdevent.Action = DragAction.Continue;
                return;
            }
            TreeNode? obj = dropRowsMoveInsertTargetNode;
            dropRowsMoveInsertTargetNode = null;
            InvalidateDragDropTargetRows(obj!);
            dragDropRowsMoving = false;
            qcdevent.Action = DragAction.Cancel;
            return;
        }
        if ((MouseButtons & MouseButtons.Left) == 0)
        {
            TreeNode? oldTargetNode = dropRowsMoveInsertTargetNode;
            dropRowsMoveInsertTargetNode = null;
            InvalidateDragDropTargetRows(oldTargetNode!);
            dragDropRowsMoving = false;
            dragTimer.Stop();
            qcdevent.Action = DragAction.Cancel;
            Cursor = Cursors.Default;
            return;
        }
        qcdevent.Action = DragAction.Continue;
        if (point.X >= 0 && point.X < Width)
        {
            if (point.Y < 0)
            {
                DoScroll(upper: true);
            }
            else if (point.Y > Height)
            {
                DoScroll(upper: false);
            }
        }
    }

    /// <summary>
    /// A double-click on a check box is marked handled and never reaches base processing; all other
    /// messages pass through.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        if (m.Msg == WM_LBUTTONDBLCLK && HitTestCheckBox(m))
        {
            m.Result = IntPtr.Zero;
            return;
        }
        base.WndProc(ref m);
    }

    /// <summary>
    /// Only full scaling, as in form autoscale, adjusts the row height and indent by the vertical
    /// factor. Example: a factor of 1.5 turns itemHeight 16 into 24, and Indent 20 into 30.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        base.ScaleControl(factor, specified);
        if (specified == BoundsSpecified.All)
        {
            itemHeight *= factor.Height;
            base.ItemHeight = ItemHeight;
            double oldIndent = Indent;
            Indent = (int)System.Math.Round(factor.Height * oldIndent);
        }
    }

    // Fields
    private bool checkLink;
    private bool noSelected;
    /// <summary>
    /// Node under the drag pointer, set only through SetDropTreeNode; null when no drag is over a
    /// node.
    /// </summary>
    private TreeNode? dropTreeNode;
    private Timer dragHoverTimer;
    private bool enabledDisplayLineByDragDrop;
    private bool enabledRowsMoveInsertByDragDrop;
    /// <summary>
    /// dropToUpper as it was when the current target was stored; OnDragOver compares it to detect a
    /// change of side.
    /// </summary>
    private bool dropRowsMoveInsertTargetPosition;
    /// <summary>
    /// Row where the insert line is drawn; null hides the line.
    /// </summary>
    private TreeNode? dropRowsMoveInsertTargetNode;
    /// <summary>
    /// True from drag start in OnMouseMove until drop, cancel or mouse up; it selects the row-move
    /// paths in the drag and mouse handlers.
    /// </summary>
    private bool dragDropRowsMoving;
    /// <summary>
    /// True inserts above the target row, false below it; read by drawing, OnDragDrop and
    /// InsertOrders.
    /// </summary>
    private bool dropToUpper;
    /// <summary>
    /// Mouse-down point; the drag starts only once the pointer moves away from it.
    /// </summary>
    private Point clickStartLocation;
    private bool clickNewRow;
    private FlatButton? rowsUpButton;
    private FlatButton? rowsDownButton;
    private Timer dragTimer;
    private bool enableDragDropScroll;
    /// <summary>
    /// Unrounded row height, so DPI scaling multiplies the exact value and not a rounded one.
    /// </summary>
    private double itemHeight;
}
