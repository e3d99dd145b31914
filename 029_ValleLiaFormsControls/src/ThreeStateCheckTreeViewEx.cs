/*
 * Extends a three-state check tree view so that users can reorder rows among siblings, either by
 * dragging or with optional up and down buttons. It also adds auto-expand while dragging, an
 * owner-drawn insert line and hover frame, optional check linking between parents and children,
 * Ctrl/Shift multi-selection, and folder/file lookup by backslash paths. A row drag runs in this
 * order: OnMouseDown records the press and selects the node. OnMouseMove raises RowsMoveStart and
 * calls DoDragDrop on SelectedNode. OnQueryContinueDrag asks RowsMove whether to continue, drop or
 * scroll. OnDragOver picks the insert target and side and lets RowsMoving veto or redirect it.
 * OnDrawNode paints the line, and OnDragDrop raises RowsMoveInsert, moves the node unless told
 * Manually, then raises RowsMoveInserted. These steps share dragDropRowsMoving,
 * dropRowsMoveInsertTargetNode and dropToUpper.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace ValleLia.Forms.Controls;

/// <summary>
/// ThreeStateCheckBoxを配置したTreeView（3段階CheckBox）
/// </summary>
public class ThreeStateCheckTreeViewEx : ThreeStateCheckTreeView
{
    #region constractor
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ThreeStateCheckTreeViewEx()
    {
        // Rows are 16 pixels high, so the drag logic in OnDragOver splits each row at 8 pixels
        // when it decides between inserting above or below.
        this.ItemHeight = 16;

        // ドラッグホバータイマ
        this.dragHoverTimer = new Timer();
        // If the drag pointer rests for one second on a collapsed node that has children,
        // DragHoverTimer_Tick expands it. SetDropTreeNode restarts this countdown whenever the
        // hovered node changes.
        this.dragHoverTimer.Interval = 1000;
        // The hover timer is one-shot: its tick handler stops it before it expands anything.
        this.dragHoverTimer.Tick += new System.EventHandler(this.DragHoverTimer_Tick);

        // 行ドラッグスクロールタイマ
        this.dragTimer = new Timer();
        // Throttles drag auto-scroll. DoScroll moves only while this timer is off and then starts
        // it, and DragTimerTick stops it again, so at 100 ms at most one row scrolls per tenth of
        // a second. IntervalScrollByDragDrop reads and writes this interval.
        this.dragTimer.Interval = 100;
        this.dragTimer.Tick += new System.EventHandler(this.DragTimerTick);

        // 並び順挿入ノード初期化
        this.dropRowsMoveInsertTargetNode = null;

        // 複数ノード
        this.manualSelectedNodes = new HashSet<TreeNode>();
    }
    #endregion

    #region Event
    /// <summary>
    /// DragOver時の挿入線を表示する前に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("DragOver時の挿入線を表示する前に発生するイベント")]
    public event TreeViewRowsMoveEventHandler RowsMove;

    /// <summary>
    /// 行を順序変更中に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("行を順序変更中に発生するイベント")]
    public event TreeViewRowsMovingEventHandler RowsMoving;

    /// <summary>
    /// 行を順序変更するためドラッグ開始前に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("行を順序変更するためドラッグ開始前に発生するイベント")]
    public event TreeViewRowsMoveStartEventHandler RowsMoveStart;

    /// <summary>
    /// 行を順序変更される直前に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("行を順序変更される直前に発生するイベント")]
    public event TreeViewRowsMoveInsertEventHandler RowsMoveInsert;

    /// <summary>
    /// 行を順序変更された直後に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("行を順序変更された直後に発生するイベント")]
    public event TreeViewRowsMoveInsertEventHandler RowsMoveInserted;

    /// <summary>
    /// ドラッグによるスクロールされた直後に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("ドラッグによるスクロールされた直後に発生するイベント")]
    public event TreeViewScrollableEventHandler Scrolled;

    /// <summary>
    /// 行の順序変更不可な位置にドラッグした際の時に発生するイベント
    /// </summary>
    [Category("TreeView"), Description("行の順序変更不可な位置にドラッグした際の時に発生するイベント")]
    public event DragEventHandler DragOverCannotRowsMove;
    #endregion

    #region Property
    /// <summary>
    /// ドロップしてマウスが乗っかってるノード
    /// </summary>
    public TreeNode DropTreeNode
    {
        // Holds the node currently under the pointer during any drag, not only row moves.
        // SetDropTreeNode sets it on enter, over and drop, and it is null after leave or drop.
        get
        {
            return this.dropTreeNode;
        }
    }

    /// <summary>
    /// When true, the OwnerDrawText branch of OnDrawNode skips the hot-track and selection colours;
    /// the native selection itself is unchanged.
    /// </summary>
    [Category("TreeView"), Description("選択表示をなし（オーナー描画時）")]
    [Browsable(true), DefaultValue(false)]
    public bool NoSelected
    {
        get
        {
            return this.noSelected;
        }

        set
        {
            this.noSelected = value;
        }
    }

    /// <summary>
    /// When true, OnAfterCheck copies a user-made check to all descendants and recomputes every
    /// ancestor.
    /// </summary>
    [Category("TreeView"), Description("チェックチェンジで、親子のチェックも連動させる")]
    [Browsable(true), DefaultValue(false)]
    public bool CheckLink
    {
        get
        {
            return this.checkLink;
        }

        set
        {
            this.checkLink = value;
        }
    }

    /// <summary>
    /// Gates both the start of a row drag in OnMouseMove and every call that draws the insert line
    /// in OnDrawNode.
    /// </summary>
    [Category("TreeView"), Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
    [Browsable(true), DefaultValue(false)]
    public bool EnabledRowsMoveInsertByDragDrop
    {
        get
        {
            return this.enabledRowsMoveInsertByDragDrop;
        }

        set
        {
            this.enabledRowsMoveInsertByDragDrop = value;
        }
    }

    /// <summary>
    /// Widens the area where a row drag may start from the label alone to the empty space right of
    /// the label.
    /// </summary>
    [Category("TreeView"), Description("行のドラッグ移動開始範囲をラベルの右側にも適用するか指定します。")]
    [Browsable(true), DefaultValue(false)]
    public bool CanDragRightOfLabelByDragDrop
    {
        get
        {
            return this.canDragRightOfLabelByDragDrop;
        }

        set
        {
            this.canDragRightOfLabelByDragDrop = value;
        }
    }

    [Category("TreeView"), Description("行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。")]
    [Browsable(true), DefaultValue(false)]
    public bool EnabledDisplayLineByDragDrop
    {
        get
        {
            return this.enabledDisplayLineByDragDrop;
        }

        set
        {
            this.enabledDisplayLineByDragDrop = value;
        }
    }
   
    /// <summary>
    /// Has no backing field: it reads and writes dragTimer.Interval directly, and the default of
    /// 100 matches the value set in the constructor.
    /// </summary>
    [Category("TreeView"), Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
    [Browsable(true), DefaultValue(100)]
    public int IntervalScrollByDragDrop {
        get
        {
            return this.dragTimer.Interval;
        }

        set
        {
            this.dragTimer.Interval = value;
        }
    }

    /// <summary>
    /// 行をドラッグ＆ドロップ時、挿入箇所に線を表示するかどうかを指定します。
    /// </summary>
    private bool enabledDisplayLineByDragDrop = false;

    /// <summary>
    /// 行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。
    /// </summary>
    private bool enabledRowsMoveInsertByDragDrop = false;

    /// <summary>
    /// 行のドラッグ移動開始範囲をラベルの右側にも適用するか指定します。
    /// </summary>
    private bool canDragRightOfLabelByDragDrop = false;

    private bool checkLink;
    private bool noSelected;
    /// <summary>
    /// The hover target for drag feedback; it drives the inner frame drawn in OnDrawNode and the
    /// auto-expand timer.
    /// </summary>
    private TreeNode dropTreeNode;
    private Timer dragHoverTimer;
    /// <summary>
    /// The dropToUpper value that belongs to dropRowsMoveInsertTargetNode. OnDragOver compares the
    /// pair and recomputes and repaints only when either one changes.
    /// </summary>
    private bool dropRowsMoveInsertTargetPosition;
    /// <summary>
    /// The sibling next to which the insert line is drawn and the dropped node is placed. A null
    /// value means there is currently no valid drop slot.
    /// </summary>
    private TreeNode dropRowsMoveInsertTargetNode;
    /// <summary>
    /// Set just before DoDragDrop in OnMouseMove. It is cleared on drop, on Esc, on a cancelled
    /// release and in OnMouseUp, and while it is false the drag overrides fall back to base
    /// behaviour.
    /// </summary>
    private bool dragDropRowsMoving;
    /// <summary>
    /// True means insert before dropRowsMoveInsertTargetNode and false means insert after it.
    /// OnDragOver writes it, and DrawRowsMoveInsertLine, OnDragDrop and InsertOrders read it.
    /// </summary>
    private bool dropToUpper;
    /// <summary>
    /// Client point of the last mouse press. OnMouseMove hit-tests this point rather than the
    /// current one, so a drag qualifies by where it started.
    /// </summary>
    private Point clickStartLocation;
    /// <summary>
    /// OnMouseMove starts a row drag only while this is false, and OnMouseUp resets it to false.
    /// </summary>
    private bool clickNewRow;
    private FlatButton rowsUpButton;
    private FlatButton rowsDownButton;
    private Timer dragTimer;
    /// <summary>
    /// The multi-selection set, kept apart from the native SelectedNode. DrawNodeForMultiSelect
    /// paints it and OnCheckBoxClick broadcasts check states across it.
    /// </summary>
    private HashSet<TreeNode> manualSelectedNodes;
    /// <summary>
    /// Anchor for Shift range selection. It is set by plain clicks and by Ctrl-add, and cleared
    /// when Ctrl removes a node.
    /// </summary>
    private TreeNode prevSelectedNode;

    [Category("TreeView"), Description("行を上に移動させるボタンを指定します。")]
    [Browsable(true)]
    public FlatButton RowsUpButton
    {
        get
        {
            return this.rowsUpButton;
        }

        set
        {
            // Unhooks the old button first, so that a replaced button no longer moves rows.
            if ( this.rowsUpButton != null )
                this.rowsUpButton.ButtonClick -= OnButtonClickRowsUp;

            this.rowsUpButton = value;

            if ( value != null )
                this.rowsUpButton.ButtonClick += OnButtonClickRowsUp;

            // Refreshes the enabled state right away, so the new button matches the current
            // selection.
            UpdateUpDownButton();
        }
    }

    [Category("TreeView"), Description("行を下に移動させるボタンを指定します。")]
    [Browsable(true)]
    public FlatButton RowsDownButton
    {
        get
        {
            return this.rowsDownButton;
        }

        set
        {
            if ( this.rowsDownButton != null )
                this.rowsDownButton.ButtonClick -= OnButtonClickRowsDown;

            this.rowsDownButton = value;

            if ( value != null )
                this.rowsDownButton.ButtonClick += OnButtonClickRowsDown;

            // Same swap as RowsUpButton: unhook the old button, hook the new one, then refresh the
            // enabled state.
            UpdateUpDownButton();
        }
    }

    /// <summary>
    /// Turns on Ctrl/Shift label-click selection in OnMouseDown, highlight painting for selected
    /// members, and check-state broadcast across members.
    /// </summary>
    [Category("TreeView"), Description("複数選択できるかどうかの有効・無効を指定します。")]
    [Browsable(true)]
    public bool EnabledMultiSelect { get; set; }

    /// <summary>
    /// Sets every root and, through SetChildNodeCheck, every descendant. These are programmatic
    /// changes, so AfterCheck arrives with TreeViewAction.Unknown and CheckLink propagation does
    /// not run again.
    /// </summary>
    public void SetCheckedAll(bool @checked)
    {
        foreach ( TreeNode node in this.Nodes )
        {
            node.Checked = @checked;
            SetChildNodeCheck(node, @checked);
        }
    }

    /// <summary>
    /// Resolves a path in the NodeFullName format with GetNode and collapses the node found. A null
    /// name or an unresolved path does nothing.
    /// </summary>
    public void SetCollapseName(string name)
    {
        if ( name == null )
            return;

        TreeNode node = GetNode(name);

        if ( node != null )
            node.Collapse();
    }

    /// <summary>
    /// Pairs with GetCollapseNames to restore a saved collapsed layout. Entries that no longer
    /// resolve are skipped.
    /// </summary>
    public void SetCollapseNames(StringCollection names)
    {
        if ( names == null )
            return;

        foreach ( string name in names )
        {
            TreeNode node;
            node = GetNode(name);

            if ( node != null )
                node.Collapse();
        }
    }

    /// <summary>
    /// Walks only nodes whose ImageKey is "Folder", and adds the full path of each collapsed one.
    /// It descends into collapsed folders as well, so nested collapsed folders are recorded too.
    /// File nodes are ignored, and names must be non-null.
    /// </summary>
    public void GetCollapseNames(TreeNodeCollection nodes, ref StringCollection names)
    {
        if ( nodes == null || nodes.Count == 0 )
            return;

        foreach ( TreeNode node in nodes )
        {
            if ( node.ImageKey == "Folder" )
            {
                if ( !node.IsExpanded )
                    names.Add(NodeFullName(node));

                GetCollapseNames(node.Nodes, ref names);
            }
        }
    }

    public StringCollection GetCollapseNames()
    {
        // Starts from the root collection with a fresh list, so the result holds only currently
        // collapsed folders.
        StringCollection names = null;

        names = new StringCollection();
        GetCollapseNames(this.Nodes, ref names);

        return names;
    }

    /// <summary>
    /// ノードを名前で取得
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public TreeNode GetNode(string name)
    {
        // An empty tree or an empty name cannot resolve and returns null.
        if ( this.Nodes.Count == 0 )
            return null;

        if ( string.IsNullOrEmpty(name) )
            return null;

        TreeNode node;
        // Paths begin with a backslash, so names[0] is empty and the folder loop starts at 1.
        // Example: "\A\B\" splits to ["", "A", "B", ""]; the loop walks folders A then B, the last
        // segment is empty, and folder B is returned. "\A\f.txt" splits to ["", "A", "f.txt"]; the
        // loop finds folder A, then the "File" child named f.txt is searched for.
        string[] names = name.Split('\\');

        TreeNodeCollection nodes = this.Nodes;
        TreeNode parent = null;

        // まずフォルダからノードを取得
        for ( int i = 1, loopTo = names.Length - 1 ; i < loopTo ; i++ )
        {
            // Each middle segment must match a child with that Name and ImageKey "Folder" at the
            // current level, and the first match wins. Any segment that is missing ends the lookup
            // with null.
            node = null;
            foreach ( TreeNode n in nodes )
            {
                if ( n.Name == names[i] && n.ImageKey == "Folder" )
                {
                    node = n;
                    break;
                }
            }

            if ( node == null )
                return null;

            parent = node;
            nodes = node.Nodes;
        }

        // ファイルノード取得
        if ( !string.IsNullOrEmpty(names[names.Length - 1]) )
        {
            // A non-empty last segment is taken as a file name and is matched only against
            // children whose ImageKey is "File"; if none matches, the result is null.
            foreach ( TreeNode n in nodes )
            {
                if ( n.Name == names[names.Length - 1] && n.ImageKey == "File" )
                    return n;
            }

            return null;
        }

        // A trailing backslash means a folder path, so the deepest folder walked is returned. For
        // "\" alone, no folder is walked and the result is null.
        return parent;
    }

    /// <summary>
    /// Builds the path format that GetNode parses. Example: folder B under root folder A gives
    /// "B\", then "A\B\", then "\A\B\"; file f under B gives "\A\B\f".
    /// </summary>
    public string NodeFullName(TreeNode node)
    {
        // フォルダノードかファイルノードによる表記を判定
        string name = node.Name;
        if ( node.ImageKey == "Folder" )
            name += "\\";

        // ルートノードでなければ親ノードの文字列を付与
        if ( node.Parent != null )
        {
            do
            {
                node = node.Parent;
                name = node.Name + "\\" + name;
            }
            while ( node.Parent != null );
        }

        // 先頭にも「\」を付与
        return "\\" + name;
    }

    /// <summary>
    /// DragDropで移動させるターゲットノードIndexを表示更新
    /// </summary>
    /// <param name="targetNode"></param>
    private void InvalidateDragDropTargetRows(TreeNode targetNode)
    {
        if ( targetNode == null )
            return;

        // Invalidates a band two rows high that starts one row above the target and spans the
        // client width. This covers the line whether it was drawn at the top edge or the bottom
        // edge. Example: Bounds Y=32 H=16 gives rect Y=16 H=32.
        Rectangle rect = targetNode.Bounds;
        rect.X = this.Bounds.Left;
        rect.Y -= rect.Height;
        rect.Height *= 2;
        rect.Width = this.ClientSize.Width;

        this.Invalidate(rect);
    }

    /// <summary>
    /// ノード挿入に並び替え
    /// </summary>
    /// <param name="node"></param>
    /// <param name="targetIndex"></param>
    private void InsertOrders(TreeNode node, int targetIndex)
    {
        // Moves node inside its own sibling list to targetIndex and then selects it. The foreach
        // only confirms membership, and it breaks right after the collection is modified, because
        // continuing the enumeration would throw.
        TreeNodeCollection nodes = GetBrotherNodes(node);

        foreach ( TreeNode n in nodes )
        {
            if ( n == node )
            {
                // When moving down with insert-before, removal shifts later indices by one.
                // Example: node at 1 dropped before index 4 becomes Insert(3), which is still just
                // before the same sibling.
                if ( node.Index < targetIndex && dropToUpper == true )
                    targetIndex = targetIndex - 1;

                nodes.Remove(node);
                nodes.Insert(targetIndex, node);
                break;
            }
        }

        // Reselects the moved node, so the selection and the up/down button state follow it.
        this.SelectedNode = node;
    }

    /// <summary>
    /// Works only during a row drag. The direction comes from the live mouse Y: above the client
    /// area it scrolls one visible node up, otherwise one node down. Each step arms dragTimer, so
    /// repeated calls scroll at most once per interval.
    /// </summary>
    private void DoScroll(bool upper)
    {
        if ( !this.dragDropRowsMoving )
            return;

        var withBlock = this.PointToClient(Control.MousePosition);
        if ( withBlock.Y < 0 )
        {
            // A null PrevVisibleNode means the top is already shown, so nothing scrolls and the
            // timer stays idle.
            if ( !this.dragTimer.Enabled && this.TopNode.PrevVisibleNode != null )
            {
                this.TopNode = this.TopNode.PrevVisibleNode;
                this.Invalidate();

                this.dragTimer.Enabled = true;
                this.dragTimer.Start();
            }
        }
        else if ( !this.dragTimer.Enabled && this.TopNode.NextVisibleNode != null )
        {
            this.TopNode = this.TopNode.NextVisibleNode;
            this.Invalidate();

            this.dragTimer.Enabled = true;
            this.dragTimer.Start();
        }
    }

    /// <summary>
    /// Moves the selected node up one place among its siblings. The first sibling, or no selection,
    /// is a no-op.
    /// </summary>
    private void OnButtonClickRowsUp(object sender, EventArgs e)
    {
        TreeNode node = this.SelectedNode;
        if ( node == null )
            return;

        int index = node.Index;

        if ( index == 0 )
            return;

        TreeNodeCollection nodes = GetBrotherNodes(node);
        if ( nodes == null )
            return;

        // RowsMoveStart may veto the move before anything changes.
        var e2 = new TreeViewRowsMoveStartEventArgs(node);
        RowsMoveStart?.Invoke(this, e2);
        if ( e2.Cancel )
            return;

        // Reports index - 1 as the target. If a handler sets Manually, it performs the move
        // itself; RowsMoveInserted fires in both cases.
        var e3 = new TreeViewRowsMoveInsertEventArgs(node, index - 1);
        RowsMoveInsert?.Invoke(this, e3);

        if ( !e3.Manually )
        {
            // Removing and reinserting at index - 1 puts the node before its former previous
            // sibling. Example: index 3 becomes index 2.
            nodes.Remove(node);
            nodes.Insert(index - 1, node);

            this.SelectedNode = node;
        }

        RowsMoveInserted?.Invoke(this, e3);
    }

    /// <summary>
    /// Moves the selected node down one place. The last sibling, where Count equals index + 1, is
    /// left alone.
    /// </summary>
    private void OnButtonClickRowsDown(object sender, EventArgs e)
    {
        TreeNode node = this.SelectedNode;
        if ( node == null )
            return;

        int index = node.Index;

        TreeNodeCollection nodes = GetBrotherNodes(node);
        if ( nodes != null && nodes.Count != index + 1 )
        {
            var e2 = new TreeViewRowsMoveStartEventArgs(node);
            RowsMoveStart?.Invoke(this, e2);
            if ( e2.Cancel )
                return;

            // The reported index + 2 counts positions before removal, in the same way OnDragOver
            // counts TargetRowIndex. The actual Insert(index + 1) after removal gives the same
            // final place. Example: node 1 of 4 reports 3 and ends at index 2.
            var e3 = new TreeViewRowsMoveInsertEventArgs(node, index + 2);
            RowsMoveInsert?.Invoke(this, e3);

            if ( !e3.Manually )
            {
                nodes.Remove(node);
                nodes.Insert(index + 1, node);

                this.SelectedNode = node;
            }

            RowsMoveInserted?.Invoke(this, e3);
        }
    }

    /// <summary>
    /// Stops the throttle, so the next DoScroll call may scroll again.
    /// </summary>
    private void DragTimerTick(object sender, EventArgs e)
    {
        this.dragTimer.Stop();
    }

    private void DragHoverTimer_Tick(object sender, EventArgs e)
    {
        // Stopped first, so the expand fires only once per hover.
        this.dragHoverTimer.Stop();

        var withBlock = this.dropTreeNode;

        // Expands only if the hovered node is still collapsed and has children when the second has
        // elapsed.
        if ( withBlock != null && !withBlock.IsExpanded && this.dropTreeNode.Nodes.Count > 0 )
            this.dropTreeNode.Expand();
    }

    /// <summary>
    /// Called for every painted node. It draws only for the current insert target: one pixel inside
    /// the top edge for insert-before, or one pixel inside the bottom edge for insert-after.
    /// </summary>
    private void DrawRowsMoveInsertLine(DrawTreeNodeEventArgs e)
    {
        if ( e.Node.Index < 0 )
            return;

        if ( this.dropRowsMoveInsertTargetNode == null )
            return;

        int index = this.dropRowsMoveInsertTargetNode.Index;

        // Index alone can match siblings at other levels, so the identity check below restricts
        // drawing to the actual target node.
        if ( e.Node.Index != index )
            return;

        // The line runs from the node's left edge to the right edge of the client area.
        int left = e.Node.Bounds.Left;
        int right = this.ClientSize.Width;
        int top;
        int bottom;

        TreeNode node = this.dropRowsMoveInsertTargetNode;
        if ( e.Node == node )
        {
            if ( dropToUpper )
            {
                top = e.Node.Bounds.Top + 1;
                DrawLineTriangle(e, left, right, top, true, true, true);
            }
            else
            {
                bottom = e.Node.Bounds.Bottom - 1;
                DrawLineTriangle(e, left, right, bottom, true, true, true);
            }
        }
    }

    private delegate void DrawRowsMoveInsertLineAsyncDelegater(DrawTreeNodeEventArgs e);
    /// <summary>
    /// Queued through BeginInvoke in the OwnerDrawAll default-draw path, so it runs after native
    /// painting has finished. It draws on a fresh Graphics, which the using block disposes, with
    /// the original node, bounds and state.
    /// </summary>
    private void DrawRowsMoveInsertLineAsync(DrawTreeNodeEventArgs e)
    {
        using ( var g = this.CreateGraphics() )
        {
            var e2 = new DrawTreeNodeEventArgs(g, e.Node, e.Bounds, e.State);
            this.DrawRowsMoveInsertLine(e2);
        }
    }

    /// <summary>
    /// On a change, it invalidates the old and the new hover nodes, or the selected node when
    /// either side is null, so their frames repaint. It then stores the new node and rearms the
    /// expand timer only for a collapsed parent. Repeated calls with the same node do nothing, so
    /// the countdown keeps running while the pointer stays on one node.
    /// </summary>
    private void SetDropTreeNode(TreeNode treeNode)
    {
        var before = this.dropTreeNode;
        if ( treeNode != before )
        {
            if ( before != null )
            {
                {
                    var withBlock = before.Bounds;
                    this.Invalidate(withBlock);
                }
            }
            else if ( this.SelectedNode != null )
            {
                var rect = this.SelectedNode.Bounds;

                this.Invalidate(rect);
            }

            if ( treeNode != null )
            {
                {
                    var withBlock1 = treeNode.Bounds;
                    this.Invalidate(withBlock1);
                }
            }
            else if ( this.SelectedNode != null )
            {
                var rect1 = this.SelectedNode.Bounds;

                this.Invalidate(rect1);
            }

            this.dropTreeNode = treeNode;

            // Cancels any pending expand of the previously hovered node.
            if ( this.dragHoverTimer.Enabled )
                this.dragHoverTimer.Stop();

            var withBlock2 = this.dropTreeNode;

            if ( withBlock2 != null && !withBlock2.IsExpanded && this.dropTreeNode.Nodes.Count > 0 )
                this.dragHoverTimer.Start();
        }
    }

    /// <summary>
    /// Depth-first over every descendant, giving each the same Checked value.
    /// </summary>
    private void SetChildNodeCheck(TreeNode node, bool @checked)
    {
        foreach ( TreeNode n in node.Nodes )
        {
            n.Checked = @checked;
            SetChildNodeCheck(n, @checked);
        }
    }

    /// <summary>
    /// Same walk as SetChildNodeCheck, using the base three-state SetCheckBoxState.
    /// </summary>
    private void SetChildNodeCheckBoxState(TreeNode node, CheckBoxState state)
    {
        foreach ( TreeNode n in node.Nodes )
        {
            this.SetCheckBoxState(n, state);
            SetChildNodeCheckBoxState(n, state);
        }
    }

    /// <summary>
    /// A parent becomes checked if at least one of its children is checked, then the rule repeats
    /// upward. Example: unchecking the only checked child unchecks its parent, and the grandparent
    /// is then re-evaluated the same way.
    /// </summary>
    private void SetParentNodeCheck(TreeNode node)
    {
        if ( node.Parent == null )
            return;

        bool ok = false;
        foreach ( TreeNode n in node.Parent.Nodes )
        {
            if ( n.Checked )
            {
                ok = true;
                break;
            }
        }

        node.Parent.Checked = ok;

        SetParentNodeCheck(node.Parent);
    }

    private bool HitTestCheckBox(Message m)
    {
        if ( !this.CheckBoxes )
            return false;

        // マウスの物理座標をツリービューのクライアント座標に変換
        var hittest = this.HitTest(m.LParam.ToInt32() & 0xFFFF, m.LParam.ToInt32() >> 16);
        if ( hittest.Node == null )
            return false;

        // クリック座標がノードの先頭アイコン（チェックボックス）上か判定
        return (hittest.Location == TreeViewHitTestLocations.StateImage);
    }

    /// <summary>
    /// Returns the parent's children, or the root collection for top-level nodes, and null for a
    /// null node. OnDragOver compares these results to require that both nodes share one parent.
    /// </summary>
    private TreeNodeCollection GetBrotherNodes(TreeNode node)
    {
        if ( node == null )
            return null;

        if ( node.Parent != null )
            return node.Parent.Nodes;

        return this.Nodes;
    }

    /// <summary>
    /// Draws a 2-pixel line across y, plus 3-pixel wedges at both ends: one just above the line
    /// (y-2 to y-1) and one on and below it (y to y+1).
    /// </summary>
    private void DrawLineTriangle(DrawTreeNodeEventArgs e, int x1, int x2, int y, bool line, bool triangleTop, bool triangleBottom)
    {
        if ( line )
        {
            Pen pen = new(SystemColors.ControlText, 2);
            e.Graphics.DrawLine(pen, x1, y, x2, y);
        }

        if ( triangleTop )
        {
            Point[] dst_32 = { new Point(x1, y - 1), new Point(x1 + 3, y - 1), new Point(x1, y - 2) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, dst_32);
            Point[] dst_33 = { new Point(x2, y - 1), new Point(x2 - 3, y - 1), new Point(x2, y - 2) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, dst_33);
        }

        if ( triangleBottom )
        {
            Point[] dst_34 = { new Point(x1, y), new Point(x1 + 3, y), new Point(x1, y + 1) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, dst_34);
            Point[] dst_35 = { new Point(x2, y), new Point(x2 - 3, y), new Point(x2, y + 1) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, dst_35);
        }
    }

    /// <summary>
    /// The up button is enabled only when the node is not first, and the down button only when it
    /// is not last, and each also needs GetEnableButton to agree. With no selection both are
    /// disabled. Because GetEnableButton raises events, RowsMoveStart and RowsMove handlers run on
    /// every selection change.
    /// </summary>
    private void UpdateUpDownButton()
    {
        TreeNode node = this.SelectedNode;

        if ( node != null )
        {
            if ( this.rowsUpButton != null )
                this.rowsUpButton.Enabled = node.Index > 0 && GetEnableButton(this.rowsUpButton, node);
            if ( this.rowsDownButton != null )
            {
                int maxIndex = GetBrotherNodes(node).Count - 1;
                this.rowsDownButton.Enabled = node.Index < maxIndex && GetEnableButton(this.rowsDownButton, node);
            }
        }
        else
        {
            if ( this.rowsUpButton != null )
            {
                this.rowsUpButton.Enabled = false;
            }

            if ( this.rowsDownButton != null )
            {
                this.rowsDownButton.Enabled = false;
            }
        }
    }

    /// <summary>
    /// 並び順ボタンが有効かどうかを取得
    /// </summary>
    /// <param name="button"></param>
    /// <param name="baseNode"></param>
    /// <returns></returns>
    private bool GetEnableButton(FlatButton button, TreeNode baseNode)
    {
        // Simulates a button move. RowsMoveStart may veto it; otherwise a probe point one row
        // above or below the node centre is passed to RowsMove. The button is enabled only when
        // e2.RowsMove is true afterwards. Example: Bounds (20,32,60,16) give centre (50,40), so up
        // probes (50,24) and down probes (50,56).
        if ( baseNode != null )
        {
            var e1 = new TreeViewRowsMoveStartEventArgs(baseNode);
            RowsMoveStart?.Invoke(this, e1);

            if ( e1.Cancel )
                return false;

            Point p;
            int h;
            {
                var w = baseNode.Bounds;
                h = (int)((w.Top + w.Bottom) * 0.5d);
                p = new Point((int)((w.Left + w.Right) * 0.5d), h);

                if ( button == this.rowsUpButton )
                    p.Y -= w.Height;
                else
                    p.Y += w.Height;
            }

            var e2 = new TreeViewRowsMoveEventArgs(baseNode, p);
            RowsMove?.Invoke(this, e2);

            if ( e2.RowsMove )
            {
                return true;
            }
        }

        return false;
    }

    private void DrawNodeForMultiSelect(DrawTreeNodeEventArgs e)
    {
        // Repaints the node text over e.Bounds for every node, using highlight colours for set
        // members and window colours for the rest. This overrides whatever earlier drawing
        // produced.
        if ( this.EnabledMultiSelect )
        {
            bool multiSelected = this.manualSelectedNodes.Contains(e.Node);
            Color foreColor;
            if ( multiSelected )
                foreColor = SystemColors.HighlightText;
            else
                foreColor = SystemColors.WindowText;

            Color color = multiSelected ? SystemColors.Highlight : SystemColors.Window;
            var bounds = e.Bounds;

            ControlPaint.DrawTextItem(e.Graphics, e.Node.Text, e.Node.NodeFont, bounds, foreColor, color);
        }
    }

    /// <summary>
    /// Searches the whole subtree recursively; OnMouseDown uses it to find set members that have
    /// been removed from the tree.
    /// </summary>
    private bool ContainsNode(TreeNodeCollection nodes, TreeNode treeNode)
    {
        if ( nodes.Contains(treeNode) )
            return true;

        foreach ( TreeNode node in nodes )
        {
            if ( this.ContainsNode(node.Nodes, treeNode) )
                return true;
        }

        return false;
    }

    /// <summary>
    /// Used only in OnHandleCreated, to send the extended-style message to the native tree.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    #endregion

    #region override
    /// <summary>
    /// ダブルバッファを有効にする
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
        // The mask (wParam) and the value (lParam) are both the double-buffer bit, so only that
        // extended style is switched on and the others keep their values.
        const uint TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
        const int TVS_EX_DOUBLEBUFFER = 4;

        // Double buffering is a native extended style, so it can only be set once the handle
        // exists. user32 stands only on Windows; elsewhere (Mono) the style is skipped.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            _ = SendMessageW(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);

        // The base call comes after the style is applied, so HandleCreated subscribers already see
        // a double-buffered tree.
        base.OnHandleCreated(e);
    }

    /// <summary>
    /// DragEnter、ドラッグされた何かがカーソルを通過した時にポップアップします。
    /// </summary>
    /// <param name="drgevent">The event data.</param>
    protected override void OnDragEnter(DragEventArgs drgevent)
    {
        // Drag coordinates are in screen space and must be converted to client space before
        // GetNodeAt. Hover tracking runs for every drag, not only row moves.
        Point tmpPoint = new(drgevent.X, drgevent.Y);
        Point p = this.PointToClient(tmpPoint);

        this.SetDropTreeNode(this.GetNodeAt(p));

        base.OnDragEnter(drgevent);
    }

    /// <summary>
    /// DragOver、ドラッグされた何ががカーソルの上にまだある時ポップアップします。
    /// </summary>
    /// <param name="drgevent">The event data.</param>
    protected override void OnDragOver(DragEventArgs drgevent)
    {
        {
            Point tmpPoint = new(drgevent.X, drgevent.Y);

            var p = this.PointToClient(tmpPoint);
            this.SetDropTreeNode(this.GetNodeAt(p));
        }

        // The base call raises DragOver for outside handlers first. For drags that are not row
        // moves, the method ends here and leaves Effect as those handlers set it.
        base.OnDragOver(drgevent);

        if ( !this.dragDropRowsMoving )
            return;

        // Move is assumed, and it is replaced with None below when no valid slot exists.
        drgevent.Effect = DragDropEffects.Move;

        TreeNode targetNode, selectedNode;
        TreeNodeCollection selectedTargetNodeCollection, selectedNodeCollection;

        Point tmpPoint1 = new(drgevent.X, drgevent.Y);
        Point p0 = this.PointToClient(tmpPoint1);

        targetNode = this.GetNodeAt(p0);

        selectedTargetNodeCollection = GetBrotherNodes(targetNode);
        selectedNode = this.SelectedNode;
        selectedNodeCollection = GetBrotherNodes(selectedNode);

        p0.X = 10;

        // A slot is valid only when the pointer is over a node that shares a parent with the
        // dragged node. Otherwise the target is cleared and DragOverCannotRowsMove lets the host
        // react.
        if ( targetNode != null && selectedNode != null && selectedTargetNodeCollection == selectedNodeCollection )
        {
            if ( !targetNode.IsExpanded )
            {
                var rect = targetNode.Bounds;
                double h;
                h = p0.Y - rect.Top;

                // The upper half of the row means before and the lower half means after. Example:
                // Top 32, Height 16; pointer Y 37 gives h=5 < 8, so above; Y 44 gives h=12, so
                // below.
                dropToUpper = h < rect.Height * 0.5d;

                if ( dropToUpper == false )
                {
                    // "After" is turned into "before the next sibling" except on the last sibling.
                    // So each gap has one form, and only the last row ever keeps dropToUpper
                    // false.
                    int max = selectedTargetNodeCollection.Count - 1;
                    if ( targetNode.Index < max )
                    {
                        targetNode = targetNode.NextNode;
                        dropToUpper = true;
                    }
                }
            }
            else
            {
                // Below an expanded node its children are shown, so an expanded target always
                // inserts before itself.
                dropToUpper = true;
            }
        }
        else
        {
            drgevent.Effect = DragDropEffects.None;
            targetNode = null;

            this.DragOverCannotRowsMove?.Invoke(this, drgevent);
        }

        // Recomputes only when the node or side changes, so RowsMoving and the repaint do not fire
        // on every DragOver.
        if ( this.dropRowsMoveInsertTargetNode != targetNode || this.dropRowsMoveInsertTargetPosition != dropToUpper )
        {
            if ( targetNode != null )
            {
                // Counts the slot before removal, with after-last giving Count. Example: 5
                // siblings, lower half of index 4 gives 5.
                int targetRowIndex = targetNode.Index;

                if ( !dropToUpper )
                    targetRowIndex += 1;

                var e2 = new TreeViewRowsMovingEventArgs(selectedNode, targetRowIndex);
                // A handler may cancel the slot, which hides the line and blocks the drop, or move
                // it by changing TargetRowIndex.
                this.RowsMoving?.Invoke(this, e2);

                if ( e2.Cancel )
                {
                    targetNode = null;
                }
                else if ( e2.TargetRowIndex != targetRowIndex )
                {
                    // A negative redirect is clamped to before the first sibling.
                    if ( e2.TargetRowIndex < 0 )
                    {
                        e2.TargetRowIndex = 0;
                        dropToUpper = true;
                    }
                    else
                    {
                        // A redirected index selects the sibling at that index, with
                        // insert-before. An index past the end means after the last sibling.
                        // Example: Count 5 and index 9 give the last node with dropToUpper false.
                        bool ok = false;
                        foreach ( TreeNode node in selectedTargetNodeCollection )
                        {
                            if ( node.Index == e2.TargetRowIndex )
                            {
                                targetNode = node;
                                dropToUpper = true;
                                ok = true;
                                break;
                            }
                        }

                        if ( !ok )
                        {
                            targetNode = selectedTargetNodeCollection[selectedTargetNodeCollection.Count - 1];
                            dropToUpper = false;
                        }
                    }
                }
            }

            // The old target is also invalidated, so its line is erased when the slot moves.
            var tmp = this.dropRowsMoveInsertTargetNode;

            this.dropRowsMoveInsertTargetNode = targetNode;
            this.dropRowsMoveInsertTargetPosition = dropToUpper;

            this.InvalidateDragDropTargetRows(tmp);
            this.InvalidateDragDropTargetRows(targetNode);
        }
    }

    /// <summary>
    /// DragLeave時に呼び出されます。
    /// </summary>
    protected override void OnDragLeave(EventArgs e)
    {
        // Clearing the hover also stops any pending auto-expand.
        this.SetDropTreeNode(null);

        base.OnDragLeave(e);
    }

    /// <summary>
    /// ソース サイトにマウスがある間にドラッグ操作が完了して、ドロップ対象に禁止カーソルより以外のカーソルが表示されている間に、マウスのボタンが解除されると発生します。
    /// </summary>
    /// <param name="drgevent">DragEventArgs</param>
    protected override void OnDragDrop(DragEventArgs drgevent)
    {
        {
            // Updates the hover node to the drop point before the base DragDrop event runs.
            Point tmpPoint = new(drgevent.X, drgevent.Y);

            Point p = this.PointToClient(tmpPoint);
            this.SetDropTreeNode(this.GetNodeAt(p));
        }

        // Drops that are not row moves raise the base DragDrop event here. Row drops reach the
        // base event only at the end, and only if no move happened.
        if ( !this.dragDropRowsMoving )
            base.OnDragDrop(drgevent);

        this.SetDropTreeNode(null);

        if ( !this.dragDropRowsMoving )
            return;

        bool ok = false;

        // Takes the target and clears the shared state first, so the repaint below draws no line.
        TreeNode node = this.dropRowsMoveInsertTargetNode;
        this.dropRowsMoveInsertTargetNode = null;
        this.dragDropRowsMoving = false;

        if ( node != null )
        {
            // The payload must be a TreeNode; OnMouseMove supplies SelectedNode.
            if ( drgevent.Data.GetDataPresent(typeof(TreeNode)) )
            {
                TreeNode selectedNode = drgevent.Data.GetData(typeof(TreeNode)) as TreeNode;
                if ( selectedNode != null )
                {
                    // The reported index is the target's index, or one past it when appending
                    // after the last sibling. Example: 5 siblings, lower half of index 4 gives 5.
                    int newIndex = node.Index;

                    if ( !dropToUpper && node.NextNode == null )
                        newIndex += 1;

                    TreeViewRowsMoveInsertEventArgs e = new(selectedNode, newIndex);
                    this.RowsMoveInsert?.Invoke(this, e);

                    // The default move passes the target's own index, and InsertOrders corrects it
                    // using dropToUpper.
                    if ( !e.Manually )
                        this.InsertOrders(selectedNode, node.Index);

                    this.RowsMoveInserted?.Invoke(this, e);
                    ok = true;
                }
            }

            // Erases the line around the final target.
            this.InvalidateDragDropTargetRows(node);
        }

        this.dragTimer.Stop();

        // If no node was moved, outside DragDrop handlers still get the event.
        if ( !ok )
            base.OnDragDrop(drgevent);
    }

    /// <summary>
    /// ノードの描画をカスタマイズ
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
        // The base three-state drawing runs first and decides DrawDefault, which selects one of
        // the branches below.
        base.OnDrawNode(e);

        // The base already drew the node itself, so only the insert line and the multi-select
        // overlay are added.
        if ( e.DrawDefault == false )
        {
            if ( this.enabledRowsMoveInsertByDragDrop )
                this.DrawRowsMoveInsertLine(e);

            this.DrawNodeForMultiSelect(e);
        }
        else
        {
            if ( this.DrawMode != TreeViewDrawMode.OwnerDrawText )
            {
                if ( this.enabledRowsMoveInsertByDragDrop )
                {
                    // Native painting follows in OwnerDrawAll, so the line is queued to draw
                    // afterwards.
                    if ( this.DrawMode == TreeViewDrawMode.OwnerDrawAll )
                        this.BeginInvoke(new DrawRowsMoveInsertLineAsyncDelegater(this.DrawRowsMoveInsertLineAsync), e);
                    else
                        this.DrawRowsMoveInsertLine(e);
                }
            }
            else
            {
                // In OwnerDrawText this override takes over text painting from the native control.
                e.DrawDefault = false;

                Rectangle bounds = e.Bounds;
                // A row with zero size has nothing to paint, so only the line is attempted.
                if ( bounds.Height == 0 || e.Bounds.Width == 0 )
                {
                    if ( this.enabledRowsMoveInsertByDragDrop )
                        this.DrawRowsMoveInsertLine(e);

                    return;
                }

                bool isShellFolder = false;
                var foreColor = e.Node.ForeColor;
                var backColor = e.Node.BackColor;

                // Disabled uses gray. Otherwise, unless NoSelected is set, a hot row gets HotTrack
                // colour plus underline and a selected row gets highlight colours, with selection
                // winning.
                if ( !this.Enabled )
                {
                    foreColor = SystemColors.GrayText;
                }
                else if ( !this.NoSelected )
                {
                    if ( (e.State & TreeNodeStates.Hot) != 0 )
                    {
                        foreColor = SystemColors.HotTrack;
                        isShellFolder = true;
                    }

                    if ( (e.State & TreeNodeStates.Selected) != 0 )
                    {
                        foreColor = SystemColors.HighlightText;
                        backColor = SystemColors.Highlight;
                    }
                }

                var font = this.Font;
                // The underline is suppressed while any drag is hovering.
                if ( isShellFolder && this.dropTreeNode == null )
                    font = new Font(font, font.Style | FontStyle.Underline);

                {
                    var rect = e.Bounds;

                    // The background fills the whole row rectangle, while the text goes only into
                    // the node bounds.
                    ControlPaint.FillRectangle(e.Graphics, rect, backColor);
                }

                {
                    var rect2 = e.Node.Bounds;

                    TextRenderer.DrawText(e.Graphics, e.Node.Text, font, rect2, foreColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
                }

                // Disposes only the underline font created above, never the control's Font.
                if ( isShellFolder && font != null && font != this.Font )
                    font.Dispose();

                // During a row drag the insert line replaces both the focus frame and the hover
                // frame.
                if ( this.enabledRowsMoveInsertByDragDrop && this.dragDropRowsMoving )
                {
                    this.DrawRowsMoveInsertLine(e);
                }
                else
                {
                    if ( (e.State & TreeNodeStates.Focused) != 0 )
                    {
                        var rect = e.Node.Bounds;

                        System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, rect, foreColor, backColor);
                    }

                    if ( this.dropTreeNode == e.Node )
                    {
                        var rect = e.Node.Bounds;

                        ControlPaint.DrawRectangleInner(e.Graphics, rect, foreColor);
                    }
                }

                // The multi-select overlay is painted last, so it covers the text drawn above.
                this.DrawNodeForMultiSelect(e);
            }
        }
    }

    /// <summary>
    ///  ノードが更新された後にポップアップします。
    /// </summary>
    /// <param name="e">The event data.</param>
    protected override void OnAfterCheck(TreeViewEventArgs e)
    {
        base.OnAfterCheck(e);

        // 親と連動（親ノード＆子ノードで同じチェック状態）
        if ( this.checkLink )
        {
            // Unknown marks a programmatic change, including the propagation below, so ignoring it
            // stops the recursion. Example: a mouse check sets all children, then ancestors, and
            // their own AfterCheck calls return here.
            if ( e.Action == TreeViewAction.Unknown )
                return;

            this.SetChildNodeCheck(e.Node, e.Node.Checked);
            this.SetParentNodeCheck(e.Node);
        }
    }

    /// <summary>
    /// ノードが選択された時に呼び出されます。
    /// </summary>
    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
        // Runs before the base call, so AfterSelect subscribers already see updated button states.
        this.UpdateUpDownButton();
        base.OnAfterSelect(e);
    }

    /// <summary>
    /// 行ドラッグの開始地点の情報を保持
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Records the press point for OnMouseMove and selects the node under the pointer for any
        // mouse button.
        base.OnMouseDown(e);

        this.clickStartLocation = e.Location;

        Point point = new(Control.MousePosition.X, Control.MousePosition.Y);

        var p = this.PointToClient(point);
        var node = GetNodeAt(p.X, p.Y);

        if ( node != null )
            this.SelectedNode = node;

        if ( this.EnabledMultiSelect )
        {
            // 前処理
            foreach ( var n in manualSelectedNodes )
            {
                // If any member has left the tree, the whole set is dropped. The break is needed
                // because the set was just modified inside the foreach.
                if ( ContainsNode(this.Nodes, n) )
                    continue;

                manualSelectedNodes.Clear();
                break;
            }

            // Only left clicks on a label change the multi-selection.
            var location = e.Location;
            var hitTestInfo = this.HitTest(location);
            if ( hitTestInfo == null )
                return;
            if ( hitTestInfo.Node == null )
                return;
            if ( (e.Button & MouseButtons.Left) == 0 )
                return;
            if ( hitTestInfo.Location != TreeViewHitTestLocations.Label )
                return;

            if ( Control.ModifierKeys.HasFlag(Keys.Control) )
            {
                // Ctrl toggles membership. Removing a node also clears the Shift anchor.
                if ( manualSelectedNodes.Contains(hitTestInfo.Node) )
                {
                    manualSelectedNodes.Remove(hitTestInfo.Node);
                    prevSelectedNode = null;
                }
                else
                {
                    if ( manualSelectedNodes.Count == 0 )
                    {
                        manualSelectedNodes.Add(hitTestInfo.Node);
                        this.prevSelectedNode = hitTestInfo.Node;
                    }
                    else
                    {
                        // Only the first enumerated member's level is compared; a level mismatch
                        // leaves the set unchanged.
                        foreach ( var n in this.manualSelectedNodes )
                        {
                            if ( hitTestInfo.Node.Level != n.Level )
                                return;

                            manualSelectedNodes.Add(hitTestInfo.Node);
                            this.prevSelectedNode = hitTestInfo.Node;
                            break;
                        }
                    }
                }
            }
            else if ( Control.ModifierKeys.HasFlag(Keys.Shift) )
            {
                // Shift adds the range between the anchor and the clicked node within one parent,
                // walking NextNode or PrevNode from the anchor. Example: anchor 2, click 5 adds 5,
                // then 2, 3 and 4. The anchor stays put.
                if ( manualSelectedNodes.Count > 0 && prevSelectedNode != null)
                {
                    if ( prevSelectedNode == hitTestInfo.Node )
                        return;
                    if ( hitTestInfo.Node.Parent != prevSelectedNode.Parent )
                        return;
                    if ( hitTestInfo.Node.Level != prevSelectedNode.Level )
                        return;

                    manualSelectedNodes.Add(hitTestInfo.Node);

                    if ( prevSelectedNode.Index < hitTestInfo.Node.Index )
                    {
                        var next = prevSelectedNode;
                        while ( next != null )
                        {
                            if ( next == hitTestInfo.Node )
                                break;
                            if ( !manualSelectedNodes.Contains(next) )
                                manualSelectedNodes.Add(next);
                            next = next.NextNode;
                        }
                    }
                    else
                    {
                        var prev = prevSelectedNode;
                        while ( prev != null )
                        {
                            if ( prev == hitTestInfo.Node )
                                break;
                            if ( !manualSelectedNodes.Contains(prev) )
                                manualSelectedNodes.Add(prev);
                            prev = prev.PrevNode;
                        }
                    }

                }
                else
                {
                    // With no anchor, Shift acts like a plain click.
                    manualSelectedNodes.Clear();
                    manualSelectedNodes.Add(hitTestInfo.Node);
                    this.prevSelectedNode = hitTestInfo.Node;
                }
            }
            else
            {
                // A plain click replaces the set with the clicked node and makes it the anchor.
                manualSelectedNodes.Clear();
                manualSelectedNodes.Add(hitTestInfo.Node);
                this.prevSelectedNode = hitTestInfo.Node;
            }

            // Repaints everything, since highlight can change on any row.
            this.Invalidate();
        }
    }

    /// <summary>
    /// 行ドラッグの情報をクリア
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        // After a row drag the base handler is skipped and only the drag state is reset.
        if ( this.dragDropRowsMoving == true )
        {
            this.dragDropRowsMoving = false;
            this.dropRowsMoveInsertTargetNode = null;
            this.dragTimer.Stop();
        }
        else
        {
            base.OnMouseUp(e);

            this.clickNewRow = false;
        }
    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        // Starts a row drag when it is enabled, the left button is held, the pointer has moved at
        // all since the press, and the press hit a label (or right of it when allowed). DoDragDrop
        // blocks until the drag ends, which is why the flag is set before calling it.
        if ( this.enabledRowsMoveInsertByDragDrop && (e.Button & MouseButtons.Left) != 0 && e.Location != clickStartLocation && clickNewRow == false )
        {
            var hitTest = this.HitTest(this.clickStartLocation);

            if ( hitTest.Location == TreeViewHitTestLocations.Label
                || (this.canDragRightOfLabelByDragDrop && hitTest.Location == TreeViewHitTestLocations.RightOfLabel))
            {
                if ( this.SelectedNode != null )
                {
                    var e2 = new TreeViewRowsMoveStartEventArgs(this.SelectedNode);
                    RowsMoveStart?.Invoke(this, e2);

                    if ( e2.Cancel )
                    {
                        base.OnMouseMove(e);
                        return;
                    }

                    this.dragDropRowsMoving = true;
                    this.DoDragDrop(this.SelectedNode, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                }
                else
                {
                    base.OnMouseMove(e);
                }
            }
            else
            {
                base.OnMouseMove(e);
            }
        }
        else
        {
            base.OnMouseMove(e);
        }
    }

    /// <summary>
    /// ドラッグ中
    /// </summary>
    /// <param name="qcdevent"></param>
    protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
    {
        // Drags that are not row moves keep the default continue and cancel handling.
        if ( this.dragDropRowsMoving == false )
        {
            base.OnQueryContinueDrag(qcdevent);
            return;
        }

        // Esc clears the slot, repaints it, stops scrolling and cancels the drag.
        if ( qcdevent.EscapePressed )
        {
            var tmp = this.dropRowsMoveInsertTargetNode;
            this.dropRowsMoveInsertTargetNode = null;

            InvalidateDragDropTargetRows(tmp);

            this.dragDropRowsMoving = false;
            this.dragTimer.Stop();

            qcdevent.Action = DragAction.Cancel;
            return;
        }

        {
            var mousePoint = Control.MousePosition;
            var p = this.PointToClient(mousePoint);
            bool leftPressed = (Control.MouseButtons & MouseButtons.Left) != 0;

            // Inside the control, including the right and bottom edges, scrolling stops and
            // RowsMove decides. If it allows the drag, it continues while the button is held and
            // drops on release. If it refuses, the drag continues while held and is cancelled on
            // release.
            if ( p.X >= 0 && p.X <= base.Width && p.Y >= 0 && p.Y <= base.Height )
            {
                this.dragTimer.Stop();

                var e = new TreeViewRowsMoveEventArgs(this.SelectedNode, p);
                this.RowsMove?.Invoke(this, e);

                if ( e.RowsMove )
                {
                    this.Cursor = Cursors.Default;

                    if ( leftPressed )
                        qcdevent.Action = DragAction.Continue;
                    else
                        qcdevent.Action = DragAction.Drop;
                }
                else if ( leftPressed )
                {
                    qcdevent.Action = DragAction.Continue;
                }
                else
                {
                    {
                        var tmp2 = this.dropRowsMoveInsertTargetNode;
                        this.dropRowsMoveInsertTargetNode = null;

                        InvalidateDragDropTargetRows(tmp2);
                    }

                    this.dragDropRowsMoving = false;
                    qcdevent.Action = DragAction.Cancel;
                }
            }
            else if ( !leftPressed )
            {
                var tmp3 = this.dropRowsMoveInsertTargetNode;
                this.dropRowsMoveInsertTargetNode = null;

                InvalidateDragDropTargetRows(tmp3);

                this.dragDropRowsMoving = false;
                this.dragTimer.Stop();

                qcdevent.Action = DragAction.Cancel;
                this.Cursor = Cursors.Default;
            }
            else
            {
                qcdevent.Action = DragAction.Continue;

                // While held outside, horizontally within the control, the tree auto-scrolls.
                // Example: p.Y = -5 calls DoScroll(true), and Height + 3 calls DoScroll(false).
                if ( p.X >= 0 && p.X < this.Width )
                {
                    if ( p.Y < 0 )
                        DoScroll(true);
                    else if ( p.Y > this.Height )
                        DoScroll(false);
                }
            }
        }
    }

    /// <summary>
    /// チェックボックスマウスダウン
    /// </summary>
    /// <param name="e"></param>
    protected override void OnCheckBoxClick(TreeNodeMouseClickEventArgs e)
    {
        // After the base updates the clicked box, a clicked member copies its state to every
        // member and their descendants. UpdateCheckBoxByChildNode then recomputes the state of
        // their ancestors. Clicking a box outside the set affects only that node.
        base.OnCheckBoxClick(e);

        if ( EnabledMultiSelect )
        {
            if ( !manualSelectedNodes.Contains(e.Node) )
                return;

            var state = this.GetCheckBoxState(e.Node);

            foreach ( var node in manualSelectedNodes )
            {
                SetCheckBoxState(node, state);
                SetChildNodeCheckBoxState(node, state);
            }

            UpdateCheckBoxByChildNode();
        }
    }

    protected override void WndProc(ref Message m)
    {
        const int WM_LBUTTONDBLCLK = 0x203;

        // A double-click on a checkbox image is consumed with result zero and never reaches base
        // processing; every other message passes through.
        if ( (m.Msg == WM_LBUTTONDBLCLK) && this.HitTestCheckBox(m) )
        {
            m.Result = IntPtr.Zero;
            return;
        }

        base.WndProc(ref m);
    }
    #endregion
}
