/*
 * Extends NormalListView so the user can reorder rows by dragging them or by clicking assigned up
 * and down buttons, draws its own insertion marker and Tile-view items, and auto-scrolls while a
 * drag is held above or below the control. A drag starts in OnMouseMove, which sets
 * dragDropRowsMoving and blocks inside DoDragDrop while OnDragOver, OnDragLeave,
 * OnQueryContinueDrag and OnDragDrop run on the same control. OnDragOver keeps
 * dropRowsMoveInsertTargetIndex (-1 for none) and dropToUpper up to date and invalidates the
 * affected rows, and the owner-draw handlers paint the marker from those fields. A drop, or a
 * button click, raises RowsMoveInsert, reorders through InsertOrders unless a handler set
 * Manually, then raises RowsMoveInserted. dragTimer acts as a one-shot throttle, so DoScroll
 * scrolls at most one step per Interval.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 行をドラッグ・ドロップやボタン操作で並べ替えできるリストビューコントロール。
    /// </summary>
    [Designer(typeof(global::ValleLia.Forms.Controls.ListViewDesigner))]
    public class ListView : NormalListView
    {
        /// <summary>
        /// 行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。
        /// </summary>
        bool enabledRowsMoveInsertByDragDrop;

        /// <summary>
        /// ドラッグ・ドロップによる行移動の挿入先インデックス。挿入先がないときは -1。
        /// </summary>
        int dropRowsMoveInsertTargetIndex;

        /// <summary>
        /// ドラッグ・ドロップによる行移動が可能で、ドラッグ・ドロップが行われているかどうかを取得します。
        /// </summary>
        bool dragDropRowsMoving;

        /// <summary>
        /// ドラッグ・ドロップによる行移動でドロップされた行を、ドロップした行の上に回すかどうかを取得します。
        /// </summary>
        bool dropToUpper;

        /// <summary>
        /// ListView.OnMouseDown メソッドに引数として渡された座標を格納します。
        /// </summary>
        global::System.Drawing.Point clickStartLocation;

        /// <summary>
        /// マウスクリックで新規行が選択されたかどうかを指定します。
        /// </summary>
        bool clickNewRow;

        /// <summary>
        /// 行を上に移動させるボタンを指定します。
        /// </summary>
        FlatButton rowsUpButton;

        /// <summary>
        /// 行を下に移動させるボタンを指定します。
        /// </summary>
        FlatButton rowsDownButton;

        /// <summary>
        /// スクロールを行うタイマーコントロール
        /// </summary>
        Timer dragTimer;

        /// <summary>
        /// ドラッグによるスクロールの有効指定
        /// </summary>
        bool enableDragDropScroll;

        /// <summary>
        /// 行を追加するオプションがユーザーに表示されるかどうかを示します。
        /// </summary>
        bool allowUserToAddRows;

        /// <summary>
        /// 列ヘッダーの区切り線をドラッグ中の列インデックスを格納します。
        /// </summary>
        System.Nullable<int> trackingColumnIndex;

        #region イベント委譲メンバ(ListView)
        /// <summary>
        /// ListViewコントロールのDragOver時の挿入線を表示する前に発生するイベントのイベント委譲先
        /// </summary>
        ListViewRowsMoveEventHandler rowsMoveHandler;

        /// <summary>
        /// ListViewコントロールの行を順序変更される直前に発生するイベントのイベント委譲先
        /// </summary>
        ListViewRowsMoveInsertEventHandler rowsMoveInsertHandler;

        /// <summary>
        /// ListViewコントロールの行を順序変更された直後に発生するイベントのイベント委譲先
        /// </summary>
        ListViewRowsMoveInsertEventHandler rowsMoveInsertedHandler;

        /// <summary>
        /// ListViewコントロールのドラッグによるスクロールの直前に発生するイベントのイベント委譲先
        /// </summary>
        ListViewScrollableEventHandler scrolledHandler;
        #endregion
        /// <summary>
        ///  クラス ListViewのインスタンスを初期化します。
        /// </summary>
        public ListView() : base()
        {
            // dragTimer is never left running: DoScroll starts it after each scroll attempt,
            // DragTimerTick stops it on the first tick, and DoScroll refuses to scroll while it is
            // Enabled, so the timer only spaces out scroll steps.
            dragTimer = new global::System.Windows.Forms.Timer();
            dragTimer.Tick += new global::System.EventHandler(DragTimerTick);
            // -1 is the "no insertion target" value that every drawing, invalidation and drop path
            // tests before using the index.
            dropRowsMoveInsertTargetIndex = -1;
            // Owner drawing is required for OnDrawItem and OnDrawSubItem to run at all, and those
            // overrides are where both the Tile items and the insertion marker are painted.
            OwnerDraw = true;
        }

        #region プロパティアクセサ(ListView)
        /// <summary>
        /// 行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。
        /// </summary>
        [Browsable(true)]
        [Category("ListView")]
        [Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")]
        public Boolean EnabledRowsMoveInsertByDragDrop
        {
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Read by OnMouseMove to decide whether a drag may start and by the draw overrides
                // to decide whether to paint the marker; a drag already in progress is governed by
                // dragDropRowsMoving instead, so clearing this mid-drag does not end it.
                return this.enabledRowsMoveInsertByDragDrop;
            }
            [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.enabledRowsMoveInsertByDragDrop = value;
            }
        }

        /// <summary>
        /// 行をドラッグで移動した時にスクロールが発生した場合の間隔時間。
        /// </summary>
        [DefaultValue(250)]
        [Category("ListView")]
        [Browsable(true)]
        [Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")]
        public int IntervalScrollByDragDrop
        {
            get
            {
                // The interval lives only on dragTimer; the constructor does not set it, so the
                // DefaultValue attribute is designer metadata and the timer starts with the Timer
                // class's own default.
                int interval = this.dragTimer.Interval;
                GC.KeepAlive(this);
                return interval;
            }
            set
            {
                // Passed straight to Timer.Interval, which rejects values below 1 with
                // ArgumentOutOfRangeException; a longer interval means fewer auto-scroll steps per
                // second while the pointer stays outside.
                this.dragTimer.Interval = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 行を上に移動させるボタンを指定します。
        /// </summary>
        [Browsable(true)]
        [Category("ListView")]
        [Description("行を上に移動させるボタンを指定します。")]
        public FlatButton RowsUpButton
        {
            get
            {
                return this.rowsUpButton;
            }
            set
            {
                // Only subscription happens here: a button assigned earlier keeps its ButtonClick
                // handler after being replaced, and assigning null only clears the field.
                this.rowsUpButton = value;
                if (!object.ReferenceEquals(value, null))
                {
                    this.rowsUpButton.ButtonClick += OnButtonClickRowsUp;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 行を下に移動させるボタンを指定します。
        /// </summary>
        [Browsable(true)]
        [Category("ListView")]
        [Description("行を下に移動させるボタンを指定します。")]
        public FlatButton RowsDownButton
        {
            get
            {
                return this.rowsDownButton;
            }
            set
            {
                // Same pattern as RowsUpButton: the click handler is attached to each non-null
                // button assigned, and nothing detaches it from a previous one.
                this.rowsDownButton = value;
                if (!object.ReferenceEquals(value, null))
                {
                    this.rowsDownButton.ButtonClick += OnButtonClickRowsDown;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///  行を追加するオプションがユーザーに表示されるかどうかを示します。
        /// </summary>
        [Browsable(true)]
        [Category("動作")]
        [Description("行を追加するオプションがユーザーに表示されるかどうかを示します。")]
        public Boolean AllowUserToAddRows
        {
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.allowUserToAddRows;
            }
            [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                // When true the last item is treated as a new-row placeholder: OnMouseMove leaves
                // it out of a drag, and OnDragOver and DoScroll pull an insertion target equal to
                // Items.Count back by one so moved rows land before it.
                this.allowUserToAddRows = value;
            }
        }

        /// <summary>
        /// 現在の表示列数を取得する
        /// </summary>
        public int ColumnNum
        {
            get
            {
                // Only Tile view can yield more than one column; every other view reports 1, which
                // the Tile marker and scroll code use as the step between rows.
                int columnNum = 1;
                if (View == View.Tile)
                {
                    // Guards the division; a zero tile width leaves the count at 1.
                    if (TileSize.Width != 0)
                    {
                        // Integer division of the client width by the tile width, e.g. 500 / 160 =
                        // 3 columns; a control narrower than one tile (100 / 160 = 0) is raised to
                        // 1 below so callers can use the value as a divisor and a step.
                        columnNum = ClientSize.Width / TileSize.Width;
                        if (columnNum == 0)
                        {
                            columnNum = 1;
                        }
                    }
                }
                GC.KeepAlive(this);
                return columnNum;
            }
        }
        #endregion
        #region オーバーライドメソッド(ListView)
        /// <summary>
        /// INTERNAL: DrawListViewItemEventArgs イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Items with a negative index are neither drawn by the base path nor marked.
            if (e.ItemIndex < 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // The item content is drawn first so the Tile marker drawn next lands on top of
                // it.
                this.OnDrawOriginalItem(e);
                if (this.enabledRowsMoveInsertByDragDrop)
                {
                    // Tile items have no subitem pass, so their vertical marker is drawn from the
                    // item event; other views get their horizontal marker from OnDrawSubItem.
                    if (this.View == System.Windows.Forms.View.Tile)
                    {
                        this.DrawRowsMoveInsertVerticalLine(e);
                    }
                }
            }
        }

        /// <summary>
        /// INTERNAL: DrawListViewSubItemEventArgs イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            if (e.ItemIndex < 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // The subitem content is painted first and the marker after it, so the line is not
                // overdrawn by the row's own text.
                this.OnDrawOriginalSubItem(e);
                if (this.enabledRowsMoveInsertByDragDrop)
                {
                    this.DrawRowsMoveInsertLine(e);
                }
            }
        }

        /// <summary>
        /// INTERNAL: OnMouseDown イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Stored so OnMouseMove starts a drag only once the pointer has moved away from the
            // press point; any one-pixel difference is enough.
            this.clickStartLocation = e.Location;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// INTERNAL: OnMouseUp イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // ドラッグ・ドロップ中はイベントを処理しない
            if (this.dragDropRowsMoving == false)
            {
                // Outside a row drag the mouse-up is handled normally and clickNewRow is reset,
                // which re-enables drag starts that were blocked for the placeholder row.
                base.OnMouseUp(e);
                this.clickNewRow = false;
            }
            else
            {
                // A mouse-up while the drag flag is still set ends the drag state without calling
                // the base handler, and the timer is stopped so the next drag can scroll at once.
                this.dragDropRowsMoving = false;
                this.dropRowsMoveInsertTargetIndex = -1;

                this.dragTimer.Stop();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// INTERNAL: OnMouseMove イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Boolean show = true;

            // A drag starts only when the feature is on, the left button is held, the pointer has
            // left the press point, and this press has not already been flagged as selecting the
            // placeholder row.
            if (this.enabledRowsMoveInsertByDragDrop && (e.Button & MouseButtons.Left) != (MouseButtons)(0) && e.Location != this.clickStartLocation && this.clickNewRow == false)
            {
                int i;

                List<Int32> sels = new List<Int32>();
                // Walks every item and keeps the selected indices in ascending order; with 5
                // items, AllowUserToAddRows on and rows 2 and 4 selected, sels becomes [2] and
                // clickNewRow is set because row 4 is the placeholder.
                for (i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Selected == show)
                    {

                        // The placeholder is never dragged; flagging clickNewRow also blocks later
                        // drag starts until OnMouseUp clears it.
                        if (i == (this.Items.Count - 1) && this.allowUserToAddRows == true)
                        {
                            this.clickNewRow = true;
                        }
                        else
                        {
                            sels.Add(i);
                        }

                    }
                }
                // If nothing draggable is selected, the move is passed to the base handler as
                // ordinary mouse movement.
                if (sels.Count > 0)
                {
                    int[] dragSel = sels.ToArray();

                    // The flag must be set before DoDragDrop because that call blocks until the
                    // drag ends and the drag handlers it triggers on this control test the flag to
                    // tell a row move from an external drag.
                    this.dragDropRowsMoving = true;
                    // The int[] payload only marks this as a row move: OnDragDrop checks that an
                    // int[] is present but rebuilds the list from the current selection, and
                    // OnDragOver reports only Move or None as the effect.
                    this.DoDragDrop(dragSel, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                }
                else
                {
                    // ドラッグ操作を行わない場合に呼び出して、マウス移動イベントを処理します。
                    base.OnMouseMove(e);

                }
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// INTERNAL: OnDragDrop イベントを生成します。
        /// </summary>
        /// <param name="drgevent">イベント引数データ</param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            Boolean show = true;

            // Drops that did not start from OnMouseMove on this control go to the base handler
            // unchanged.
            if (this.dragDropRowsMoving == false)
            {
                base.OnDragDrop(drgevent);
            }
            else
            {
                int i;
                ListViewRowsMoveInsertEventArgs e;
                int[] SelectedRowIndexes;
                Boolean reordered = false;
                // The target is captured and the drag state cleared before any event is raised, so
                // handlers and the repaint below see no active drag and no marker.
                int targetIndex = this.dropRowsMoveInsertTargetIndex;
                this.dropRowsMoveInsertTargetIndex = -1;
                this.dragDropRowsMoving = false;

                // ドロップ先があれば
                if (targetIndex >= 0)
                {
                    // ドロップデータが行インデックスの配列であれば
                    if (drgevent.Data.GetDataPresent(typeof(int[])))
                    {
                        // The rows to move are taken from the selection at drop time, not from the
                        // dragged data, so they come out in ascending index order.
                        List<Int32> sels = new List<Int32>();
                        for (i = 0; i < Items.Count; i++)
                        {
                            if (Items[i].Selected == show)
                            {
                                sels.Add(i);
                            }
                        }
                        SelectedRowIndexes = sels.ToArray();

                        // ToArray never returns null, so once an int[] drop has a target this
                        // branch always runs.
                        if (SelectedRowIndexes != null)
                        {
                            //RowsMoveInsertイベントを発生させる
                            e = new ListViewRowsMoveInsertEventArgs(SelectedRowIndexes, targetIndex);
                            // A RowsMoveInsert handler can set Manually to take over; then
                            // InsertOrders and RowsMoveInserted are skipped, yet reordered is
                            // still set, so the base drop handler does not run either.
                            this.raise_RowsMoveInsert(this, e);
                            if (e.Manually == false)
                            {
                                // 行を順序変更する
                                this.InsertOrders(SelectedRowIndexes, targetIndex);

                                // RowsMoveInserted is raised only after the built-in reorder,
                                // never when a handler chose to move the rows itself.
                                this.raise_RowsMoveInserted(this, e);
                            }
                            reordered = true;
                        }
                    }

                    // ドロップ後の挿入線を消す
                    this.InvalidateDragDropTargetRows(targetIndex);
                }

                // Stopping the timer here lets the next drag's first scroll happen immediately
                // instead of waiting out a pending interval.
                this.dragTimer.Stop();

                // 並べ替えなかった場合は既定の処理を行う
                if (reordered == false)
                {
                    base.OnDragDrop(drgevent);
                }
            }
        }

        /// <summary>
        /// INTERNAL: DragLeave イベントを生成します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnDragLeave(EventArgs e)
        {
            // ドラッグ・ドロップ中でなければ既定の処理を行う
            if (this.dragDropRowsMoving == false)
            {
                base.OnDragLeave(e);
            }
            else
            {
                int i;
                Int32 old = this.dropRowsMoveInsertTargetIndex;
                // DragLeave carries no coordinates, so the pointer position is read from
                // Cursor.Position and converted to client coordinates.
                Point currentMouseXY = Cursor.Position;
                Point targetXY = this.PointToClient(currentMouseXY);

                // Only leaving to the left or right clears the target; leaving above or below
                // keeps it, so the marker stays while OnQueryContinueDrag scrolls through
                // DoScroll.
                if (targetXY.X < 0 || targetXY.X >= this.Width)
                {
                    this.dropRowsMoveInsertTargetIndex = -1;
                }

                // ターゲットの行が変わったら該当行を更新する
                if (old != this.dropRowsMoveInsertTargetIndex)
                {
                    // If the target changed, the only possible new value is -1, so in practice
                    // just the old marker area is repainted to erase it.
                    if (old != -1)
                    {
                        this.InvalidateDragDropTargetRows(old);
                    }

                    i = this.dropRowsMoveInsertTargetIndex;
                    if (i != -1)
                    {
                        this.InvalidateDragDropTargetRows(i);
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ中のデータがコントロール上を移動したときに OnDragOver イベントを生成します。
        /// <see cref="RowsMove"/>イベントを発生させ、移動が許可されていれば挿入先の行を求めて挿入線を表示し直します。
        /// </summary>
        /// <param name="drgevent">イベント引数データ</param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            Boolean show = true;
            int start = default;
            int end = default;
            int count = default;

            // ドラッグ・ドロップ中でなければ既定の処理を行う
            if (this.dragDropRowsMoving == false)
            {
                base.OnDragOver(drgevent);
            }
            else
            {
                int i;
                ListViewRowsMoveEventArgs rme;
                int oldIndex;
                int md;
                Rectangle itemRect;
                ListViewItem firstItem;
                int rowsMovingTargetIndex;
                Rectangle itemRect1;
                Rectangle itemRect2;
                // DragEventArgs carries screen coordinates, so they are converted before any hit
                // testing.
                Point myPt = new Point(drgevent.X, drgevent.Y);
                Point clintPt = this.PointToClient(myPt);


                if (this.View != View.Tile)
                {
                    // Outside Tile view the hit test is pinned to x = 10 so a row is found
                    // wherever the pointer is horizontally, for example to the right of the last
                    // column.
                    clintPt.X = 10;
                }
                // No item under the pointer gives -1, which the range check below sends to the
                // no-target branch.
                var itemAt = this.GetItemAt(clintPt.X, clintPt.Y);
                if (itemAt == null)
                {
                    rowsMovingTargetIndex = -1;
                }
                else
                {
                    rowsMovingTargetIndex = itemAt.Index;
                }

                // The selected indices and the client point are reported to RowsMove handlers on
                // every DragOver.
                int[] src = new int[this.SelectedItems.Count];
                for (i = 0; i < this.SelectedItems.Count; i++)
                {
                    src[i] = this.SelectedItems[i].Index;
                }

                rme = new ListViewRowsMoveEventArgs(src, clintPt);

                // RowsMove is preset to true, so a drop is allowed unless a handler sets it to
                // false.
                rme.RowsMove = true;
                this.raise_RowsMove(this, rme);

                // A real row is under the pointer; the index is still a row index here and becomes
                // an insertion index once dropToUpper is applied below.
                if (rowsMovingTargetIndex >= 0 && rowsMovingTargetIndex < this.Items.Count)
                {

                    if (rme.RowsMove == true)
                    {
                        // ドロップ可のカーソルを表示するには、DragDropEffects列挙体のMoveを設定する
                        drgevent.Effect = DragDropEffects.Move;

                        // The row's rectangle decides which half the pointer is in, and so whether
                        // the rows go before or after it.
                        itemRect = this.GetItemRect(rowsMovingTargetIndex);

                        if (this.View == View.Tile)
                        {
                            // ドロップする位置が項目の左側なら前に回す
                            md = clintPt.X - itemRect.Left;
                            // Left half means before: with itemRect.Left 100 and Width 160, X 170
                            // gives md 70 < 80 (before) while X 190 gives 90 (after).
                            if (md < itemRect.Width * 0.5)
                            {
                                show = true;
                            }
                            else
                            {
                                show = false;
                            }

                            this.dropToUpper = show;
                        }
                        else
                        {
                            // ドロップする位置が行の上側なら上に回す
                            double nd = clintPt.Y - itemRect.Top;
                            // Top half means above: with Top 40 and Height 17, Y 48 gives 8 < 8.5
                            // (above) while Y 49 gives 9 (below).
                            if (nd < itemRect.Height * 0.5)
                            {
                                show = true;
                            }
                            else
                            {
                                show = false;
                            }

                            this.dropToUpper = show;
                        }
                    }
                    else
                    {
                        // A handler refused the move, so the no-drop cursor is shown and, because
                        // rme.RowsMove is false, the stored target and marker are left as they
                        // were.
                        drgevent.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    // ターゲットの行が存在しないとき
                    Int32 topRowTop = 0;
                    drgevent.Effect = DragDropEffects.None;
                    // Without groups, empty space means no target; with RowsMove still true the
                    // final block stores -1 and repaints, which removes any marker.
                    if (this.Groups.Count == 0)
                    {
                        rowsMovingTargetIndex = -1;
                        this.dropToUpper = true;
                    }
                    else
                    {
                        // With groups the pointer is in a gap such as a group header, so the code
                        // picks the start or end row of the group holding the first selected item;
                        // this needs at least one selected item.
                        firstItem = this.GetTopListViewItem();
                        if (firstItem != null)
                        {
                            itemRect2 = this.GetItemRect(firstItem.Index);
                            topRowTop = itemRect2.Top;
                        }
                        this.GetGroupIndexCount(this.Items[this.SelectedIndices[0]].Group, ref start, ref end, ref count);
                        // Below the top visible row, a point below the group's first row maps to
                        // the group's last row, otherwise to its first row; above the top visible
                        // row it always maps to the first row.
                        if (clintPt.Y > topRowTop)
                        {
                            itemRect1 = this.GetItemRect(start);
                            if (clintPt.Y > itemRect1.Top)
                            {
                                rowsMovingTargetIndex = end;
                            }
                            else
                            {
                                rowsMovingTargetIndex = start;
                            }
                        }
                        else
                        {
                            rowsMovingTargetIndex = start;
                        }

                        // The marker is cleared and the chosen row repainted, and RowsMove is
                        // forced false so the final block does not store a new target from this
                        // gap.
                        this.dropRowsMoveInsertTargetIndex = -1;
                        this.InvalidateDragDropTargetRows(rowsMovingTargetIndex);

                        rme.RowsMove = false;
                    }
                }
                // Insertion indices always mean "insert before this row", so dropping below row 3
                // gives 4, and a value of Items.Count means append after the last row.
                if (!this.dropToUpper)
                {
                    // 下側にドロップする場合は次の行の前に挿入する
                    rowsMovingTargetIndex = rowsMovingTargetIndex + 1;
                }

                // With 5 items and a placeholder at index 4, a drop below row 4 gives 5, which is
                // pulled back to 4 so the rows are inserted before the placeholder.
                if (rowsMovingTargetIndex == this.Items.Count && this.allowUserToAddRows == true)
                {
                    // 新規行の後ろには挿入しない
                    rowsMovingTargetIndex = rowsMovingTargetIndex - 1;
                }

                //ドロップ有効だったら
                if (rme.RowsMove == true)
                {
                    //古い場所と新しい場所に変更があれば古い挿入線消して、新しい挿入線を書く
                    Int32 old = this.dropRowsMoveInsertTargetIndex;
                    // Only an actual change of target stores the new value and repaints both the
                    // old and the new areas; InvalidateDragDropTargetRows ignores -1, so the first
                    // target or a cleared one costs a single repaint.
                    if (old != rowsMovingTargetIndex)
                    {
                        oldIndex = old;
                        this.dropRowsMoveInsertTargetIndex = rowsMovingTargetIndex;
                        this.InvalidateDragDropTargetRows(oldIndex);
                        this.InvalidateDragDropTargetRows(rowsMovingTargetIndex);
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ・ドロップ操作を継続するかどうかを決定します。
        /// Esc キーが押されるか、コントロール外でマウスの左ボタンが離されたらドラッグを中止し、
        /// コントロールの上下にはみ出してドラッグしている場合はスクロールを行います。
        /// </summary>
        /// <param name="qcdevent">イベント引数データ</param>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
        {
            // ドラッグ・ドロップ中でなければ既定の処理を行う
            if (this.dragDropRowsMoving == false)
            {
                base.OnQueryContinueDrag(qcdevent);
            }
            else
            {
                int selIdx;
                ListViewRowsMoveEventArgs e;
                int targetIndex1;
                Point currentMouseXY;
                Point targetXY;
                // Escape cancels the drag: the marker is erased, the state cleared and the timer
                // stopped, and because the action is Cancel OnDragDrop never runs.
                if (qcdevent.EscapePressed == true)
                {
                    int old = this.dropRowsMoveInsertTargetIndex;
                    this.dropRowsMoveInsertTargetIndex = -1;
                    this.InvalidateDragDropTargetRows(old);
                    this.dragDropRowsMoving = false;
                    this.dragTimer.Stop();
                    qcdevent.Action = DragAction.Cancel;
                    GC.KeepAlive(this);
                }
                else
                {
                    // QueryContinueDrag has no coordinates, so the pointer is read from
                    // Cursor.Position; the inside test below counts a point on the right or bottom
                    // edge as inside.
                    currentMouseXY = Cursor.Position;
                    targetXY = this.PointToClient(currentMouseXY);
                    // マウスがコントロールの範囲内にあるとき
                    if (targetXY.X >= 0 && targetXY.X <= this.Width && targetXY.Y >= 0 && targetXY.Y <= this.Height)
                    {
                        // コントロールの範囲内にいるときには、スクロールタイマをオフ
                        this.dragTimer.Stop();

                        // RowsMoveイベントでドラッグ中の行を移動してよいか判定させる
                        int[] src = new int[this.SelectedItems.Count];
                        for (selIdx = 0; selIdx < this.SelectedItems.Count; selIdx++)
                        {
                            src[selIdx] = this.SelectedItems[selIdx].Index;
                        }

                        e = new ListViewRowsMoveEventArgs(src, targetXY);
                        this.raise_RowsMove(this, e);
                        if (e.RowsMove == true)
                        {
                            // When allowed, the drag continues while the left button is held;
                            // releasing it returns Drop, which leads to OnDragDrop.
                            if ((Control.MouseButtons & MouseButtons.Left) != (MouseButtons)(0))
                            {
                                qcdevent.Action = DragAction.Continue;
                            }
                            else
                            {
                                qcdevent.Action = DragAction.Drop;
                            }

                        }
                        else if ((Control.MouseButtons & MouseButtons.Left) != (MouseButtons)(0))
                        {
                            // A refused spot with the button still held keeps the drag alive so
                            // the user can move to an allowed spot.
                            qcdevent.Action = DragAction.Continue;
                        }
                        else
                        {
                            // Releasing over a refused spot cancels: the marker is erased and the
                            // flag cleared; the timer was already stopped above.
                            int old = this.dropRowsMoveInsertTargetIndex;
                            this.dropRowsMoveInsertTargetIndex = -1;
                            this.InvalidateDragDropTargetRows(old);
                            this.dragDropRowsMoving = false;
                            qcdevent.Action = DragAction.Cancel;

                        }
                    }
                    else
                    {
                        // コントロール領域外にドロップしたとき、ドラッグ中断
                        if ((Control.MouseButtons & MouseButtons.Left) == (MouseButtons)(0))
                        {
                            targetIndex1 = this.dropRowsMoveInsertTargetIndex;
                            this.dropRowsMoveInsertTargetIndex = -1;
                            this.InvalidateDragDropTargetRows(targetIndex1);
                            this.dragDropRowsMoving = false;
                            this.dragTimer.Stop();
                            qcdevent.Action = DragAction.Cancel;
                            this.Cursor = Cursors.Default;
                        }
                        else
                        {
                            // While the button is held outside, the drag goes on and only
                            // positions directly above or below the control, within its width,
                            // trigger one throttled scroll step.
                            qcdevent.Action = DragAction.Continue;

                            // コントロールの左右いずれかにいるときは何もしない
                            // コントロールの上下のいずれかにいるときはスクロールする
                            if (targetXY.X >= 0 && targetXY.X < this.Width)
                            {
                                if (targetXY.Y < 0)
                                {
                                    this.DoScroll(true);
                                }
                                else if (targetXY.Y > this.Height)
                                {
                                    this.DoScroll(false);
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// INTERNAL: ColumnWidthChanging イベントを生成し、列幅を<see cref="UpdateColumnMaxWidth(int, int)"/>で補正した列幅に修正します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            // The base handler and its subscribers run first and can cancel the change, in which
            // case no adjustment is made.
            base.OnColumnWidthChanging(e);

            if (!e.Cancel)
            {
                int columnIndex = -1;
                // 列ヘッダーの区切り線のドラッグ中かどうか
                if (!this.IsTrackingColumnDivider(ref columnIndex))
                {

                    // The default UpdateColumnMaxWidth returns its input, so widths change only
                    // when a subclass overrides it.
                    int clampedWidth = this.UpdateColumnMaxWidth(e.ColumnIndex, e.NewWidth);

                    // When the adjusted width differs, the change event is cancelled and NewWidth
                    // is set to the adjusted value.
                    if (e.NewWidth != clampedWidth)
                    {
                        // 値が等しくない、設定を変更する
                        e.Cancel = true;
                        e.NewWidth = clampedWidth;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion
        #region 独自ListViewメソッド
        /// <summary>
        /// 項目を描画します。Tile表示のときは背景、イメージ、テキストを独自に描画します。
        /// </summary>
        /// <param name="e">イベント引数データ</param>
        protected virtual void OnDrawOriginalItem(DrawListViewItemEventArgs e)
        {
            // The base drawing always runs first; only Tile view gets the extra painting below,
            // and every other view keeps the base result.
            base.OnDrawItem(e);

            switch (this.View)
            {
                case View.Tile:
                    // An enabled control uses the standard background, while a disabled one is
                    // flat-filled with the Control system colour.
                    if (this.Enabled)
                    {
                        e.DrawBackground();
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
                    }

                    // Content starts 3 pixels inside the left edge.
                    float left = e.Bounds.Left + 3.0f;
                    float top = e.Bounds.Top;

                    if (e.Item.ImageList != null)
                    {
                        // Centres the image in the tile height: TileSize.Height 60 with 32-pixel
                        // images gives (60 - 32) * 0.5 = 14, so images sit 14 pixels below the
                        // item top.
                        top = (float)((this.TileSize.Height - e.Item.ImageList.ImageSize.Height) * 0.5) + top;
                    }

                    // The image is drawn only when a key is set and found, but the text is shifted
                    // right by the image width plus 2 whenever a key is set: with 32-pixel images
                    // and Bounds.Left 100, text starts at 137.
                    if (e.Item.ImageList != null && !string.IsNullOrEmpty(e.Item.ImageKey))
                    {
                        global::System.Drawing.Image image = e.Item.ImageList.Images[e.Item.ImageKey];
                        if (image != null)
                        {
                            e.Graphics.DrawImage(image, left, top);
                        }

                        left = (float)(e.Item.ImageList.ImageSize.Width + 2) + left;
                    }

                    Rectangle textRect = new Rectangle();
                    Point item = new Point((int)left, e.Bounds.Top);
                    textRect.Location = item;
                    textRect.Height = e.Bounds.Height;
                    int width1 = e.Bounds.Width - (int)left;
                    // Left + (Width - left) equals Bounds.Right - left, so the text rectangle ends
                    // at the item's right edge: Bounds.Left 100, Width 200 and left 137 give a
                    // width of 163.
                    textRect.Width = e.Bounds.Left + width1;

                    // 選択された行を描画する

                    if (e.Item.Selected)
                    {
                        // Selected items use the system highlight colours so the text block looks
                        // selected.
                        Color backColor = SystemColors.Highlight;
                        Color foreColor = SystemColors.HighlightText;
                        this.DrawTextItem(e.Graphics, e.Item.Text, this.Font, textRect, foreColor, backColor);
                    }
                    else
                    {
                        // Unselected items use the control's own colours, read through the
                        // System.Windows.Forms.ListView type.
                        Color backColor = ((System.Windows.Forms.ListView)this).BackColor;
                        Color foreColor = ((System.Windows.Forms.ListView)this).ForeColor;
                        this.DrawTextItem(e.Graphics, e.Item.Text, this.Font, textRect, foreColor, backColor);
                    }


                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Virtual hook for subitem content; an override can replace the drawing, and OnDrawSubItem
        /// still adds the insertion marker after it.
        /// </summary>
        protected virtual void OnDrawOriginalSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
        }

        /// <summary>
        /// 挿入線を描画する
        /// </summary>
        /// <param name="e">描画イベント引数</param>
        private void DrawRowsMoveInsertLine(DrawListViewSubItemEventArgs e)
        {
            // Items with a negative index are skipped, and nothing is drawn while no target is
            // set.
            if (e.Item.Index < 0)
            {
                GC.KeepAlive(this);
            }
            else if (this.dropRowsMoveInsertTargetIndex != -1)
            {

                int pos;
                int width;
                ListViewItem item1;
                ListViewItem item2;
                int y;
                int y1;
                int y2;
                Boolean fromPrevItem;
                Boolean onLastItem;
                Int32 indexTail = this.dropRowsMoveInsertTargetIndex - 1;
                // Only the two rows on either side of the gap paint any part of the marker: for a
                // target of 3 that is rows 2 and 3.
                if (e.Item.Index != indexTail && e.Item.Index != this.dropRowsMoveInsertTargetIndex)
                {
                    return;
                }

                fromPrevItem = false;
                onLastItem = false;

                // The first selected row gives the dragged group, so this needs at least one
                // selected item.
                int targetIndexRows = this.SelectedIndices[0];
                // With groups, the gap is classified by item1 (the row before it) and item2 (the
                // row at it) against the dragged group.
                if (this.Groups.Count != 0)
                {
                    item1 = null;
                    item2 = null;
                    Int32 indexB = this.dropRowsMoveInsertTargetIndex;
                    if (indexB != 0)
                    {
                        item1 = this.Items[indexB - 1];
                    }

                    Int32 lengthRows = this.dropRowsMoveInsertTargetIndex;
                    if (lengthRows < this.Items.Count)
                    {
                        item2 = this.Items[lengthRows];
                    }

                    // If the row before the gap is in the dragged group and the next row is
                    // missing or in another group, the gap is after the group's last row; e.g.
                    // group rows 0 to 3 with a target of 4 in another group draws under row 3.
                    if (item1 != null && item1.Group == this.Items[targetIndexRows].Group)
                    {
                        if (item2 == null || item2.Group != this.Items[targetIndexRows].Group)
                        {
                            onLastItem = true;
                        }
                    }
                    else
                    {
                        // No row before the gap, or one from another group, means the gap is at
                        // the start of a group, so the line goes on top of the target row.
                        fromPrevItem = true;
                    }
                }

                // The line runs from the row's left edge across the whole client width.
                pos = e.Item.Bounds.Left;
                Size clientSize = this.ClientSize;
                width = clientSize.Width;
                // At a group start the target row draws the line and both triangle pairs just
                // inside its top edge.
                if (fromPrevItem)
                {
                    int indexRows = this.dropRowsMoveInsertTargetIndex;
                    if (e.Item.Index == indexRows)
                    {
                        // グループの先頭なら上に挿入線を描く
                        Rectangle itemBount2 = e.Item.Bounds;
                        y2 = itemBount2.Top + 1;
                        this.DrawLineTriangle(e, pos, width, y2, true, true, true);
                    }
                }
                else if (onLastItem)
                {
                    // After a group's last row, that row draws the line and both triangle pairs
                    // just inside its bottom edge.
                    Int32 rowsCount = this.dropRowsMoveInsertTargetIndex - 1;
                    if (e.Item.Index == rowsCount)
                    {
                        // グループの一番下ならその下に挿入線を描く
                        Rectangle itemBount1 = e.Item.Bounds;
                        y1 = itemBount1.Bottom - 1;
                        this.DrawLineTriangle(e, pos, width, y1, true, true, true);
                    }
                }
                else
                {
                    // In the plain case the target row draws the line with downward triangles at
                    // its top, while the row above only adds downward triangles just under its
                    // bottom.
                    Int32 end = this.dropRowsMoveInsertTargetIndex;
                    if (e.Item.Index == end)
                    {
                        // 挿入先の行の上に挿入線を描く
                        Rectangle itemBount = e.Item.Bounds;
                        int top = itemBount.Top + 1;
                        this.DrawLineTriangle(e, pos, width, top, true, false, true);
                    }
                    else
                    {
                        Int32 indexRows = this.dropRowsMoveInsertTargetIndex - 1;
                        if (e.ItemIndex == indexRows)
                        {
                            Rectangle itemBount = e.Item.Bounds;
                            y = itemBount.Bottom + 1;
                            this.DrawLineTriangle(e, pos, width, y, false, false, true);
                            // 最終行の後ろに挿入するときは、最終行の下に挿入線を描く
                            if (this.dropRowsMoveInsertTargetIndex == this.Items.Count)
                            {
                                this.DrawLineTriangle(e, pos, width, y, true, false, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tile表示スタイルのときにドラッグドロップした行の左側・右側に挿入マークを挿入する
        /// </summary>
        /// <param name="e">DrawListViewItemEventArgsイベント引数</param>
        private void DrawRowsMoveInsertVerticalLine(DrawListViewItemEventArgs e)
        {
            if (e.Item.Index < 0)
            {
                GC.KeepAlive(this);
            }
            else if (this.dropRowsMoveInsertTargetIndex != -1)
            {
                int pos;
                int y1;
                int x2;
                Boolean onLastItem;
                // As in the horizontal marker, only the two items next to the gap take part.
                Int32 indexTail = this.dropRowsMoveInsertTargetIndex - 1;
                if (e.Item.Index != indexTail && e.Item.Index != this.dropRowsMoveInsertTargetIndex)
                {
                    return;
                }

                // 行の先頭への挿入か、最後の後ろへの挿入なら、前の項目の右側に挿入線を引く
                onLastItem = (!this.dropToUpper && (this.dropRowsMoveInsertTargetIndex + 1) % this.ColumnNum == 1)
                    || this.dropRowsMoveInsertTargetIndex == this.Items.Count;

                // The vertical line sits 2 pixels inside the item and spans from its top to one
                // pixel above its bottom.
                int left = e.Item.Bounds.Left + 2;
                pos = e.Item.Bounds.Top;
                y1 = e.Item.Bounds.Bottom - 1;
                if (onLastItem == false)
                {
                    // In the normal case the target item draws the line at its left edge.
                    Int32 indexRows = this.dropRowsMoveInsertTargetIndex;
                    if (e.Item.Index == indexRows)
                    {
                        // 挿入先の項目の左側に挿入線を引く
                        this.DrawLineVerticalTriangle(e, left, pos, y1, true, true, false);
                    }
                }
                else
                {
                    Int32 indexRows = this.dropRowsMoveInsertTargetIndex - 1;
                    if (e.Item.Index == indexRows)
                    {
                        // 終端なら後に挿入線を引く
                        Rectangle itemBount1 = e.Item.Bounds;
                        x2 = itemBount1.Right - 2;
                        this.DrawLineVerticalTriangle(e, x2, pos, y1, true, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// 挿入先の行とその前の行を再描画する
        /// </summary>
        /// <param name="targetIndex">ターゲットの行</param>
        private void InvalidateDragDropTargetRows(int targetIndex)
        {
            // A target of -1 repaints nothing, so callers can pass a cleared target directly.
            if (targetIndex != -1)
            {
                Rectangle myItemRectMain;
                Size clientSize;
                Rectangle myItemRectSub;
                Size clientSize1;

                // An append target has no row of its own, so the strip from the last row's bottom
                // to the control's bottom is invalidated instead; this relies on at least one item
                // existing.
                if (targetIndex >= this.Items.Count)
                {

                    Size clientSize2;
                    Rectangle itemRect = this.GetItemRect(targetIndex - 1);
                    Rectangle belowRect = default;
                    belowRect.X = itemRect.Left;
                    belowRect.Y = itemRect.Bottom;
                    clientSize2 = this.ClientSize;
                    belowRect.Width = clientSize2.Width;
                    belowRect.Height = this.Height - itemRect.Bottom;
                    this.Invalidate(belowRect);
                }
                else
                {
                    // The row rectangle is widened to the client width because the marker line is
                    // drawn to ClientSize.Width, beyond the row's own bounds.
                    myItemRectMain = this.GetItemRect(targetIndex);
                    clientSize1 = this.ClientSize;
                    myItemRectMain.Width = clientSize1.Width;
                    this.Invalidate(myItemRectMain);
                }

                // The row above is also repainted because it draws the triangles or the line along
                // its bottom edge.
                if (targetIndex >= 1)
                {
                    myItemRectSub = this.GetItemRect(targetIndex - 1);
                    clientSize = this.ClientSize;
                    myItemRectSub.Width = clientSize.Width;
                    this.Invalidate(myItemRectSub);
                }
            }
        }


        /// <summary>
        /// 指定した行を移動して挿入する
        /// </summary>
        /// <param name="rowIndexes">移動対象にする行</param>
        /// <param name="insertIndex">挿入先の行のインデックス</param>
        private void InsertOrders(int[] rowIndexes, int insertIndex)
        {
            int j;
            int k;
            int n;
            int index;
            int targetEndIndex;
            int movedIndex = 0;
            int targetListViewIndex = 0;
            int itemIndex;
            Boolean hasGroups = false;
            // The visible range is captured before any item moves so ListViewOrderChange can
            // restore the scroll position around it.
            int startIndex = this.GetStartIndex();
            targetEndIndex = this.GetEndIndex();

            // 移動対象を退避させておく
            int length = rowIndexes.Length;
            // Item references are kept because indices shift as soon as the first item is removed.
            ListViewItem[] sels = new ListViewItem[length];
            for (j = 0; j < rowIndexes.Length; j++)
            {
                int rowIndex = rowIndexes[j];
                sels[j] = this.Items[rowIndex];
            }
            // Tile view rebuilds the whole list; the other views remove and reinsert only the
            // moved items.
            if (this.View == System.Windows.Forms.View.Tile)
            {
                int length1 = rowIndexes.Length;
                ListViewItem[] items = new ListViewItem[this.Items.Count - length1];
                int originalInsertIndex = insertIndex;
                for (n = 0; n < this.Items.Count; n++)
                {
                    bool isMoving = false;
                    for (k = 0; k < sels.Length; k++)
                    {
                        if (sels[k] == this.Items[n])
                        {
                            isMoving = true;
                            break;
                        }
                    }

                    // Each moved item before the target pulls the insertion point up by one: with
                    // 6 items, moving rows 1 and 2 to target 5 gives 3, and the rebuild yields 0,
                    // 3, 4, 1, 2, 5.
                    if (isMoving)
                    {
                        if (n < originalInsertIndex)
                        {
                            insertIndex = insertIndex - 1;
                        }
                    }
                    else
                    {
                        // 該当する行以外の行を退避させておく
                        items[movedIndex] = this.Items[n];
                        movedIndex = movedIndex + 1;
                    }
                }

                // 移動対象を挿入位置に並べ直す
                this.Items.Clear();

                int selCount = sels.Length;
                // The new order is unmoved items before insertIndex, then the moved items in their
                // original order, then the rest.
                for (index = 0; index < items.Length + selCount; index++)
                {
                    if (index < insertIndex)
                    {
                        this.Items.Add(items[index]);
                    }
                    else if (index <= selCount + insertIndex - 1)
                    {
                        this.Items.Add(sels[index - insertIndex]);
                        // Ends up holding the position of the last moved item, which is then
                        // scrolled into view.
                        targetListViewIndex = index;
                    }
                    else
                    {
                        this.Items.Add(items[index - selCount]);
                    }
                }

                this.SetViewPositonForTileView(targetListViewIndex);
            }
            else
            {
                // ns will hold the Items index of the first row of the first grouped moved item's
                // group, read before any removal.
                int ns = -1;
                hasGroups = false;
                ListViewGroup[] groups = new ListViewGroup[sels.Length];
                for (j = 0; j < this.Items.Count; j++)
                {
                    bool isMoving = false;
                    for (k = 0; k < sels.Length; k++)
                    {
                        if (sels[k] == this.Items[j])
                        {
                            isMoving = true;
                            break;
                        }
                    }

                    if (!isMoving)
                    {
                        continue;
                    }

                    // Each moved item's group is stored at its own position in sels, using k from
                    // the matching loop above, so it can be put back into that group.
                    if (this.Items[j].Group != null)
                    {
                        hasGroups = true;
                        groups[k] = this.Items[j].Group;
                        if (ns < 0)
                        {
                            ns = this.Items[j].Group.Items[0].Index;
                        }
                    }

                    // Removing shifts later items up, so j is stepped back to re-examine the same
                    // position, and insertIndex drops by one for each removal before it.
                    this.Items.RemoveAt(j);
                    if (j < insertIndex)
                    {
                        insertIndex = insertIndex - 1;
                    }

                    j = j - 1;
                }

                if (hasGroups)
                {
                    // With groups the insertion point becomes an offset within the group: moving
                    // row 5 of a group spanning rows 4 to 8 to target 8 gives 7 after removal,
                    // then 7 - 4 = 3, so it lands before row 8.
                    insertIndex = insertIndex - ns;
                }

                // Moved items go back in order at consecutive positions; ungrouped ones go into
                // Items directly and grouped ones through InsertItem.
                for (k = 0; k < sels.Length; k++)
                {
                    if (groups[k] == null)
                    {
                        // 自分がグループに属さない
                        this.Items.Insert(k + insertIndex, sels[k]);
                    }
                    else
                    {
                        // 所属グループ内に挿入する
                        this.InsertItem(groups[k], k + insertIndex, sels[k]);
                    }
                }

                // The scan continues over all items and overwrites ns at each moved item it meets,
                // so ns ends at the highest index among them, which is then scrolled into view.
                if (hasGroups)
                {
                    // 移動した行のうち最後の行の位置を検出
                    for (itemIndex = 0; itemIndex < this.Items.Count; itemIndex++)
                    {
                        for (j = 0; j < sels.Length; j++)
                        {
                            if (this.Items[itemIndex] == sels[j])
                            {
                                ns = itemIndex;
                                break;
                            }
                        }
                    }

                    this.EnsureVisible(ns);
                }
                else
                {
                    // Without groups the moved rows are reselected and the view is repositioned
                    // relative to the range captured at the start.
                    this.ListViewOrderChange(startIndex, targetEndIndex, insertIndex, sels);
                }
            }
        }

        /// <summary>
        /// ドラッグ中にマウスがコントロールの上下にはみ出したとき、スクロールする
        /// </summary>
        /// <param name="upper">上スクロールか下スクロールか</param>
        private void DoScroll([MarshalAs(UnmanagedType.U1)] Boolean upper)
        {
            // ドラッグ中にスクロール操作したら
            if (this.dragDropRowsMoving == true)
            {
                ListViewScrollableEventArgs e;
                int endIndex;
                int itemCount;
                int groupIndexNull;
                int groupIndexCountNull;
                ListViewItem item;
                int groupItemTop;
                int startIndex;
                int bottomIndex;
                Size clientSize;
                // The first selected row anchors the scroll event and the group limit; this needs
                // at least one selected item.
                int targetIndex = this.SelectedIndices[0];
                Point currentMouseXY = Cursor.Position;
                Point targetXY = this.PointToClient(currentMouseXY);

                // Scrolled is raised before anything moves; a handler can veto with Scrollable and
                // can request group-limited scrolling through LimitScroll.
                e = new ListViewScrollableEventArgs(targetIndex);
                this.raise_Scrolled(this, e);
                if (e.Scrollable == false)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // 表示範囲の始端行、終端行を求める
                endIndex = this.Items.Count - 1;
                startIndex = this.GetStartIndex();
                // These start values match what GetGroupIndexCount reports for an empty group.
                groupIndexNull = this.Items.Count;
                groupIndexCountNull = -1;
                itemCount = 0;
                groupItemTop = this.GetItemRect(startIndex).Top;
                // LimitScroll confines scrolling to the anchor row's group: the top visible item
                // and the group bounds are looked up, and with groups endIndex becomes the
                // visually lowest item.
                if (e.LimitScroll == true)
                {
                    item = this.GetTopListViewItem();
                    if (item == null)
                    {
                        return;
                    }
                    startIndex = item.Index;
                    groupItemTop = this.GetItemRect(item.Index).Top;
                    this.GetGroupIndexCount(this.Items[targetIndex].Group, ref groupIndexNull, ref groupIndexCountNull, ref itemCount);
                    if (this.Groups.Count != 0)
                    {
                        endIndex = this.GetLastListViewItem().Index;
                    }
                }

                if (targetXY.Y < 0)
                {
                    // A running timer means a step was taken within the last Interval, so this
                    // call does nothing.
                    if (this.dragTimer.Enabled == false)
                    {
                        if (e.LimitScroll == true)
                        {
                            // グループの先頭行が表示されているときはスクロールしない
                            Rectangle groupStartRect = this.GetItemRect(groupIndexNull);
                            // Group-limited upward scrolling stops once the group's first row is
                            // at or below the top visible row and ends within the client height.
                            if (groupStartRect.Top >= groupItemTop)
                            {
                                clientSize = this.ClientSize;
                                if (groupStartRect.Bottom <= clientSize.Height)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                            if (startIndex > 0)
                            {
                                // Scrolls up one row: showing the last row first moves the view to
                                // the bottom, and EnsureVisible on the row above the old top then
                                // brings it in at the top, so a top row of 10 becomes 9.
                                this.EnsureVisible(endIndex);
                                this.EnsureVisible(startIndex - 1);
                                this.dropRowsMoveInsertTargetIndex = -1;
                                this.Invalidate();
                            }
                        }
                        else if (startIndex > 0)
                        {
                            this.EnsureVisible(endIndex);
                            this.EnsureVisible(startIndex - 1);
                            // In unlimited mode the marker moves to the old top row, while the
                            // limited mode above clears it.
                            this.dropRowsMoveInsertTargetIndex = startIndex;
                            this.Invalidate();
                        }

                        // The throttle starts even when startIndex was 0 and nothing scrolled, so
                        // the next attempt waits one Interval.
                        this.dragTimer.Enabled = true;
                        this.dragTimer.Start();
                    }
                }
                else
                {
                    clientSize = this.ClientSize;
                    // Downward scrolling needs the pointer below the client area and an idle
                    // timer.
                    if (targetXY.Y > clientSize.Height && this.dragTimer.Enabled == false)
                    {
                        if (e.LimitScroll == true)
                        {
                            if (this.Groups.Count != 0)
                            {
                                // With groups, the next visible row after the top one becomes the
                                // new top; without groups the group bounds come from the event
                                // arguments set by the Scrolled handler.
                                bottomIndex = this.GetNextIndex(startIndex);
                            }
                            else
                            {
                                groupIndexNull = e.StartGroupIndex;
                                groupIndexCountNull = e.EndGroupIndex;
                                bottomIndex = startIndex + 1;
                            }

                            // グループの終端行が表示されているときはスクロールしない
                            Rectangle groupEndRect = this.GetItemRect(groupIndexCountNull);
                            clientSize = this.ClientSize;
                            // Group-limited downward scrolling stops once the group's last row
                            // ends within the client height.
                            if (groupEndRect.Bottom <= clientSize.Height)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            if (bottomIndex >= 0)
                            {
                                this.EnsureVisible(endIndex);
                                this.EnsureVisible(bottomIndex);
                                this.dropRowsMoveInsertTargetIndex = -1;
                                this.Invalidate();
                            }
                        }
                        else if (this.View == View.Tile)
                        {
                            // 表示領域の下にはみ出した最初の項目を求める
                            int col = startIndex;
                            bool found = false;
                            // Steps from the top item one tile row at a time to the first tile
                            // whose top lies below the client area: with 3 columns and a top item
                            // of 6 it checks 6, 9, 12 and so on.
                            while (col < this.Items.Count)
                            {
                                clientSize = this.ClientSize;
                                if (this.GetItemRect(col).Top > clientSize.Height)
                                {
                                    found = true;
                                    break;
                                }
                                col = col + this.ColumnNum;
                            }

                            if (found)
                            {
                                // The marker goes after that first hidden tile, pulled back before
                                // the placeholder when needed.
                                int nextIndex = col + 1;
                                if (nextIndex == this.Items.Count && this.allowUserToAddRows == true)
                                {
                                    nextIndex = nextIndex - 1;
                                }
                                this.EnsureVisible(this.Items.Count - 1);
                                // The same show-last-then-show-target order puts the next tile row
                                // at the top, scrolling one tile row.
                                this.EnsureVisible(this.ColumnNum + startIndex);
                                this.dropRowsMoveInsertTargetIndex = nextIndex;
                                this.Invalidate();
                            }
                        }
                        else
                        {
                            // 表示領域に収まっていない最初の行を求める
                            int height = this.GetItemRect(startIndex).Top;
                            int lastIndex = startIndex;
                            for (int row = startIndex; row < this.Items.Count; row++)
                            {
                                height = height + this.GetItemRect(row).Height;
                                clientSize = this.ClientSize;
                                if (height > clientSize.Height)
                                {
                                    break;
                                }
                                lastIndex = lastIndex + 1;
                            }

                            if (lastIndex < this.Items.Count)
                            {
                                int nextIndex = lastIndex + 1;
                                if (nextIndex == this.Items.Count && this.allowUserToAddRows == true)
                                {
                                    nextIndex = nextIndex - 1;
                                }
                                this.EnsureVisible(this.Items.Count - 1);
                                // Scrolls down one row by bringing startIndex + 1 to the top after
                                // jumping to the end.
                                this.EnsureVisible(startIndex + 1);
                                this.dropRowsMoveInsertTargetIndex = nextIndex;
                                this.Invalidate();
                            }
                        }

                        // As with upward scrolling, the throttle starts whether or not a scroll
                        // happened in this branch.
                        this.dragTimer.Enabled = true;
                        this.dragTimer.Start();
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion
        #region イベント内の関数処理
        private void OnButtonClickRowsUp(object sender, EventArgs e)
        {
            // noAddendum ends as the smallest selected index, or stays at Items.Count when nothing
            // is selected.
            Boolean sel = true;
            int noAddendum = this.Items.Count;
            int i;
            ListViewRowsMoveInsertEventArgs ed;
            int[] SelectedRowIndexes;
            List<Int32> SelectedRowIndex = new List<Int32>();
            for (i = 0; i < this.Items.Count; i++)
            {
                if (this.Items[i].Selected == sel)
                {
                    int firstIndex;
                    if (noAddendum <= i)
                    {
                        firstIndex = noAddendum;
                    }
                    else
                    {
                        firstIndex = i;
                    }

                    noAddendum = firstIndex;
                    SelectedRowIndex.Add(i);
                }
            }
            SelectedRowIndexes = SelectedRowIndex.ToArray();
            if (SelectedRowIndexes.Length > 0)
            {
                // The target is the row just above the topmost selected row, clamped at 0:
                // selected rows 3 and 5 give target 2, and InsertOrders turns 0..6 into 0, 1, 3,
                // 5, 2, 4, 6, gathering the rows into one block.
                if (noAddendum > 0)
                {
                    noAddendum = noAddendum - 1;
                }

                ed = new ListViewRowsMoveInsertEventArgs(SelectedRowIndexes, noAddendum);
                // Button moves use the same event protocol as drops, and run whether or not
                // EnabledRowsMoveInsertByDragDrop is on.
                this.raise_RowsMoveInsert(this, ed);
                if (!ed.Manually)
                {
                    this.InsertOrders(SelectedRowIndexes, noAddendum);

                    this.raise_RowsMoveInserted(this, ed);
                }
            }
        }

        private void OnButtonClickRowsDown(object sender, EventArgs e)
        {
            Boolean sel = true;
            // noExclamation ends as the largest selected index.
            int noExclamation = -1;

            int i;
            ListViewRowsMoveInsertEventArgs ea;
            int[] result;
            List<Int32> SelectedRowIndex = new List<Int32>();
            for (i = 0; i < this.Items.Count; i++)
            {
                if (this.Items[i].Selected == sel)
                {
                    int firstIndex;
                    if (noExclamation >= i)
                    {
                        firstIndex = noExclamation;
                    }
                    else
                    {
                        firstIndex = i;
                    }

                    noExclamation = firstIndex;
                    SelectedRowIndex.Add(i);
                }
            }
            result = SelectedRowIndex.ToArray();

            if (result.Length > 0)
            {
                // Inserting before the row two past the lowest selected one moves the block below
                // its next row: with 7 rows and row 3 selected the target is 5, giving 0, 1, 2, 4,
                // 3, 5, 6; if the last row is selected the target stays at its index and nothing
                // moves.
                if (noExclamation < this.Items.Count - 1)
                {
                    noExclamation = noExclamation + 2;
                }

                ea = new ListViewRowsMoveInsertEventArgs(result, noExclamation);
                this.raise_RowsMoveInsert(this, ea);
                if (ea.Manually == false)
                {
                    this.InsertOrders(result, noExclamation);

                    this.raise_RowsMoveInserted(this, ea);
                }
            }
        }

        /// <summary>
        /// ドラッグタイマ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void DragTimerTick(object sender, EventArgs e)
        {
            // One tick ends the throttle window, after which the next QueryContinueDrag outside
            // the control can scroll again, so scrolling advances at most one step per Interval.
            this.dragTimer.Stop();

            GC.KeepAlive(this);
        }
        #endregion
        #region 文字列表示メソッド


        /// <summary>
        /// Tile表示モードで項目の文字列を背景色付きで描画する
        /// </summary>
        /// <param name="graphics">描画先のグラフィックスオブジェクト</param>
        /// <param name="text">描画する文字列</param>
        /// <param name="font">フォント</param>
        /// <param name="bounds">描画範囲</param>
        /// <param name="foreColor">文字列の色</param>
        /// <param name="backColor">背景色</param>
        private void DrawTextItem(Graphics graphics, String text, Font font, Rectangle bounds, Color foreColor, Color backColor)
        {
            // The background is filled first, then the text is drawn with an ellipsis, word
            // wrapping and vertical centring; NoPrefix shows ampersands literally and the Preserve
            // flags keep the draw event's clip and transform.
            ControlPaint.FillRectangle(graphics, bounds, backColor);
            TextRenderer.DrawText(graphics, text, font, bounds, foreColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// 表示されている先頭行のインデックスを取得する
        /// </summary>
        /// <returns>インデックス</returns>
        public int GetStartIndex()
        {
            // An empty list returns 0, and so does a failed probe.
            int index = default;
            if (this.Items.Count != 0)
            {
                ListViewItem topItem;
                // TopItem is used only for ungrouped non-Tile views; grouped and Tile views are
                // probed by hit testing instead.
                if (this.Groups.Count == 0 && this.View != System.Windows.Forms.View.Tile)
                {
                    topItem = this.TopItem;
                }
                else
                {
                    topItem = this.GetTopListViewItem();
                }
                if (topItem != null)
                {
                    index = topItem.Index;
                }
            }
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// 表示されている終端行のインデックスを取得する
        /// </summary>
        /// <returns>インデックス</returns>
        public int GetEndIndex()
        {
            // Returns the last fully visible row, and 0 for an empty list.
            int index = 0;
            if (this.Items.Count != 0)
            {
                ListViewItem item;
                if (this.Groups.Count == 0)
                {
                    // The bottom-left client pixel is hit tested; with 17-pixel rows from 0 and a
                    // height of 100, y 99 hits row 5 (85 to 102), whose bottom overflows, so row 4
                    // is returned.
                    ListViewItem lastIndex = this.GetItemAt(0, this.ClientSize.Height - 1);
                    if (lastIndex != null)
                    {
                        index = lastIndex.Index;
                    }

                    Rectangle itemRect = this.GetItemRect(index);
                    Size clientSize = this.ClientSize;
                    int bottomLimit = clientSize.Height - 1;
                    // 行の下端が表示領域からはみ出しているとき
                    if (itemRect.Bottom > bottomLimit)
                    {
                        index = index - 1;
                    }
                    else
                    {
                        // If the probe found no row, index is 0, and when row 0 fits the list ends
                        // inside the view, so the last item is returned: three 17-pixel rows in a
                        // 100-pixel view give 2.
                        index = this.Items.Count - 1;
                    }
                }
                else
                {
                    // With groups the lowest visible item is found by GetBottomListViewItem.
                    item = this.GetBottomListViewItem();
                    if (item != null)
                    {
                        index = item.Index;
                    }
                }
            }
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// 表示上で、ビュー領域の上端に表示されている最初のアイテムを取得する
        /// </summary>
        /// <returns>最初のアイテム</returns>
        public ListViewItem GetTopListViewItem()
        {
            int x1;
            int height1;
            ListViewItem candidateItem;
            // Tile view probes from y 0 in steps of half a tile height, e.g. 0, 30, 60 for
            // 60-pixel tiles; other views probe from y 25 in 5-pixel steps, always at x 10.
            if (this.View == System.Windows.Forms.View.Tile)
            {
                x1 = 0;
                height1 = (int)(this.TileSize.Height * 0.5);
            }
            else
            {
                x1 = 25;
                height1 = 5;
            }
            int y = x1;
            Size clientSize = this.ClientSize;
            // The first item hit from the top is returned, and group headers are skipped because
            // GetItemAt only hits items; null means no item in any probed position.
            for (; y < clientSize.Height; y = y + height1)
            {
                candidateItem = this.GetItemAt(10, y);
                if (candidateItem != null)
                {
                    GC.KeepAlive(this);
                    return candidateItem;
                }

                clientSize = this.ClientSize;
            }

            return null;
        }

        /// <summary>
        /// 表示上で、ビュー領域の下端に表示されているアイテムを取得する
        /// </summary>
        /// <returns>下端のアイテム</returns>
        public ListViewItem GetBottomListViewItem()
        {
            bool sel = true;
            if (this.View == System.Windows.Forms.View.Tile)
            {
                int topy;
                int length;
                ListViewItem tempItem;
                Size tileClientSize = this.ClientSize;
                topy = tileClientSize.Height;
                // Tile view scans from the bottom-right corner leftward and upward in half-tile
                // steps, e.g. x 400, 320, 240, 160, 80 for 160-pixel tiles, returning the first
                // item hit.
                while (topy > 0)
                {
                    tileClientSize = this.ClientSize;
                    length = tileClientSize.Width;
                    while (length > 0)
                    {
                        tempItem = this.GetItemAt(length, topy);
                        if (tempItem != null)
                        {
                            return tempItem;
                        }

                        length = length + (int)(this.TileSize.Width * -0.5);
                    }

                    topy = topy + (int)(this.TileSize.Height * -0.5);
                }

                return null;
            }
            int img = 0;
            // The probe stops above two row heights from the top, with the row height taken from a
            // selected item; if nothing is selected that height is 0 and the scan runs down to y
            // 1.
            if (this.SelectedIndices.Count != 0)
            {
                Rectangle itemRect = this.GetItemRect(this.SelectedIndices[0]);
                img = itemRect.Height;
            }
            else
            {
                for (Int32 listr = 0; listr < this.Items.Count; listr++)
                {
                    if (this.Items[listr].Selected == sel)
                    {
                        Rectangle itemRect1 = this.GetItemRect(listr);
                        img = itemRect1.Height;
                        break;
                    }
                }
            }
            Size clientSize = this.ClientSize;
            int y = clientSize.Height;
            int bitmap1 = img * 2;
            // Scans up one pixel at a time from the client bottom at x 10; with 17-pixel rows it
            // stops at y 34 and returns null if nothing was hit.
            while (y > bitmap1)
            {
                ListViewItem candidateItem = this.GetItemAt(10, y);
                if (candidateItem != null)
                {
                    GC.KeepAlive(this);
                    return candidateItem;
                }

                y = y - 1;
            }

            return null;
        }

        /// <summary>
        /// 表示位置が最も下にあるアイテムを取得する
        /// </summary>
        /// <returns>最も下のアイテム</returns>
        public ListViewItem GetLastListViewItem()
        {
            int i;
            Int32 maxTop = 0;
            ListViewItem retLvi = null;
            // Picks the item with the greatest Top, keeping the first on ties; because maxTop
            // starts at 0 it returns null when no item's Top is greater than 0.
            for (i = 0; i < this.Items.Count; i++)
            {
                Rectangle itemRect = this.GetItemRect(i);
                if (maxTop < itemRect.Top)
                {
                    Rectangle itemRect1 = this.GetItemRect(i);
                    maxTop = itemRect1.Top;
                    retLvi = this.Items[i];
                }
            }

            GC.KeepAlive(this);
            return retLvi;
        }

        /// <summary>
        /// リスト項目をグループ内の指定した位置に挿入する
        /// </summary>
        /// <param name="group">リストビューグループ</param>
        /// <param name="index">グループ内での挿入位置</param>
        /// <param name="insertItem">アイテム</param>
        public void InsertItem(ListViewGroup group, int index, ListViewItem insertItem)
        {
            // Rebuilds the group: its items are copied, removed from Items, the new item is
            // inserted at index (or appended when out of range), and all are added back, e.g.
            // group [a, b, c] with index 1 becomes [a, x, b, c].
            List<ListViewItem> insertBefore = new List<ListViewItem>();
            foreach (ListViewItem groupItem in group.Items)
            {
                insertBefore.Add(groupItem);
            }

            foreach (ListViewItem groupItem in insertBefore)
            {
                Items.Remove(groupItem);
            }

            if (index >= 0 && index < insertBefore.Count)
            {
                insertBefore.Insert(index, insertItem);
            }
            else
            {
                insertBefore.Add(insertItem);
            }

            // Re-adding appends the whole group at the end of Items, so the group's rows get new,
            // higher indices; insertItem must not already be in Items.
            foreach (ListViewItem groupItem in insertBefore)
            {
                group.Items.Add(Items.Add(groupItem));
            }

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 表示上で次に表示されている行のインデックスを取得する
        /// </summary>
        /// <param name="index">現在位置</param>
        /// <returns>次の行のインデックス。見つからなければ -1</returns>
        public int GetNextIndex(int index)
        {
            int groupCount = default;
            int startInex = default;
            int endIndex = default;
            // Assuming the group's rows are contiguous in Items, any row before the group's last
            // row simply has index + 1 as its next row.
            GetGroupIndexCount(Items[index].Group, ref startInex, ref endIndex, ref groupCount);
            if (index < endIndex)
            {
                GC.KeepAlive(this);
                return index + 1;
            }

            Int32 lastIndex;
            Rectangle itemRect = this.GetItemRect(index);

            int row, singleLine;
            // For the group's last row the next visible item is searched downward row by row, up
            // to (row height + 5) × (items + groups) pixels; with 17-pixel rows, 10 items and 2
            // groups that limit is 264, and -1 means nothing was found.
            singleLine = (Items.Count + Groups.Count);
            row = (itemRect.Height + 5) * singleLine;
            lastIndex = itemRect.Bottom;
            while (lastIndex < row)
            {
                ListViewItem item = this.GetItemAt(10, lastIndex);
                if (item != null)
                {
                    int retIndex = item.Index;
                    GC.KeepAlive(this);
                    return retIndex;
                }

                lastIndex = lastIndex + itemRect.Height;
            }

            GC.KeepAlive(this);
            return -1;
        }


        /// <summary>
        /// 指定したグループに属する行の始端・終端インデックスと行数を取得する
        /// </summary>
        /// <param name="group">リストグループ</param>
        /// <param name="startGroupIndex">グループの始端のインデックス</param>
        /// <param name="endGroupIndex">グループの終端のインデックス</param>
        /// <param name="groupCount">グループの行数</param>
        public void GetGroupIndexCount(ListViewGroup group, ref int startGroupIndex, ref int endGroupIndex, ref int groupCount)
        {
            // An unknown or empty group reports start Items.Count, end -1 and count 0; a null
            // group matches ungrouped items.
            startGroupIndex = Items.Count;
            endGroupIndex = -1;
            groupCount = 0;
            for (int row = 0; row < Items.Count; row++)
            {
                // Rows match by group reference and need not be contiguous: a group on rows 2, 3
                // and 7 reports start 2, end 7 and count 3.
                if (Items[row].Group == group)
                {
                    if (startGroupIndex > row)
                    {
                        startGroupIndex = row;
                    }
                    if (endGroupIndex < row)
                    {
                        endGroupIndex = row;
                    }
                    groupCount++;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストビューに行を追加する。
        /// </summary>
        /// <param name="targetIndex">追加する場所のインデックス。</param>
        /// <param name="items">追加するリストビュー行。</param>
        public void AddListViewItem(int targetIndex, ListViewItem[] items)
        {
            int i;
            // The visible range is read before insertion so the view can be repositioned around it
            // afterwards.
            int index = GetStartIndex();
            int targetEndIndex = GetEndIndex();
            for (i = 0; i < items.Length; i++)
            {
                ListViewItem newItem = items[i];
                // Items are inserted consecutively from targetIndex, which may be at most
                // Items.Count.
                Items.Insert(i + targetIndex, newItem);
            }
            // Selects exactly the new rows and scrolls them into view relative to the old range.
            ListViewOrderChange(index, targetEndIndex, targetIndex, items);
        }

        /// <summary>
        /// リストビューの指定した行を変更する。
        /// </summary>
        /// <param name="targetIndex">変更する行の位置。</param>
        /// <param name="item">変更後のリストビュー行。</param>
        public void EditListViewItem(int targetIndex, ListViewItem item)
        {

            // The top row is remembered so it can be put back at the top after the replacement.
            int startIndex = GetStartIndex();

            Items.RemoveAt(targetIndex);
            Items.Insert(targetIndex, item);
            // Selecting the new row does not clear other selections, and Select() gives the
            // control focus.
            Items[targetIndex].Selected = true;
            Select();
            if (Groups.Count == 0)
            {
                // Jumping to the last row first makes the following EnsureVisible bring the old
                // top row back to the top.
                EnsureVisible(Items.Count - 1);
            }
            else
            {
                EnsureVisible(GetLastListViewItem().Index);
            }
            EnsureVisible(startIndex);
            this.Invalidate();
        }

        /// <summary>
        /// リストビューの指定した行を削除する。
        /// </summary>
        /// <param name="targetIndexes">削除する行の位置。</param>
        public void DeleteListViewItem(int[] targetIndexes)
        {
            int i, j, k, m;
            int index = GetStartIndex();
            int targetEndIndex = GetEndIndex();
            int length = targetIndexes.Length;
            // Item references are captured before any removal because indices shift during
            // deletion; repeated indices simply remove the same item once.
            Object[] items = new Object[length];
            ListViewItem item;
            for (j = 0; j < targetIndexes.Length; j++)
            {
                k = targetIndexes[j];
                item = Items[k];
                items[j] = item;
            }
            for (i = 0; i < Items.Count; i++)
            {
                for (m = 0; m < items.Length; m++)
                {
                    if (items[m] == Items[i])
                    {
                        Items.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
            int targetIndex;
            int selectIndex;
            if (Items.Count != 0)
            {
                // The selection goes to the item now at the first given index, clamped to the last
                // item: deleting rows 4 and 5 of 6 leaves 4 and selects row 3.
                targetIndex = targetIndexes[0];
                if (targetIndex >= Items.Count)
                {
                    selectIndex = Items.Count - 1;
                }
                else
                {
                    selectIndex = targetIndex;
                }
                Items[selectIndex].Selected = true;
                Select();
                if (Groups.Count == 0)
                {
                    EnsureVisible(Items.Count - 1);
                }
                else
                {
                    EnsureVisible(GetLastListViewItem().Index);
                }
                // If the selection lies in the old visible range the old top row is restored; if
                // it lies below, the top moves down by selectIndex - targetEndIndex; if above, the
                // selection itself is shown.
                if (selectIndex >= index)
                {
                    if (selectIndex <= targetEndIndex)
                    {
                        EnsureVisible(index);
                    }
                    else
                    {
                        EnsureVisible(selectIndex - targetEndIndex + index);
                    }
                }
                else
                {
                    EnsureVisible(selectIndex);
                }
            }
            // When the list is empty after deleting, nothing is selected and the control is only
            // repainted.
            this.Invalidate();
        }
        /// <summary>
        /// 列幅を補正して、最大の列幅を返します。
        /// </summary>
        /// <param name="index">列のインデックス</param>
        /// <param name="defaultMaxWidth">補正前の最大列幅</param>
        /// <returns>補正後の最大列幅</returns>
        protected virtual int UpdateColumnMaxWidth(int index, int defaultMaxWidth)
        {
            // Virtual hook used by OnColumnWidthChanging; the default leaves every width
            // unchanged.
            return defaultMaxWidth;
        }

        /// <summary>
        /// 列ヘッダーの区切り線をドラッグ中かどうかを取得する
        /// </summary>
        /// <param name="columnIndex">ドラッグ中の列インデックス</param>
        /// <returns>ドラッグ中なら true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected Boolean IsTrackingColumnDivider(ref int columnIndex)
        {
            // columnIndex is written only when tracking is active, otherwise the caller's value
            // stays as it was.
            if (this.trackingColumnIndex.HasValue)
            {
                columnIndex = this.trackingColumnIndex.Value;

                GC.KeepAlive(this);

                return true;
            }
            return false;
        }

        /// <summary>
        /// 並び替えた行を選択し、表示位置を調整する
        /// </summary>
        /// <param name="startIndex">始端行</param>
        /// <param name="endIndex">終端行</param>
        /// <param name="insertIndex">挿入した場所</param>
        /// <param name="targetItems">挿入したリストアイテム</param>
        private void ListViewOrderChange(int startIndex, int endIndex, int insertIndex, object[] targetItems)
        {
            int i;
            int minEndIndex;
            int maxStartIndex;
            int selectedRows = 0;

            minEndIndex = this.Items.Count;
            maxStartIndex = -1;
            // Every item is deselected, then exactly the rows in [insertIndex, insertIndex +
            // count) are selected while their lowest and highest indices are tracked.
            for (i = 0; i < this.Items.Count; i++)
            {
                Items[i].Selected = false;
                if (i >= insertIndex && i < targetItems.Length + insertIndex)
                {
                    // 挿入した行を選択する
                    Items[i].Selected = true;
                    SelectedIndices.Add(i);
                    selectedRows = selectedRows + 1;

                    // 選択行の上限と下限を求める
                    int minIndex;
                    if (minEndIndex <= i)
                    {
                        minIndex = minEndIndex;
                    }
                    else
                    {
                        minIndex = i;
                    }

                    minEndIndex = minIndex;
                    int maxIndex;
                    if (maxStartIndex >= i)
                    {
                        maxIndex = maxStartIndex;
                    }
                    else
                    {
                        maxIndex = i;
                    }

                    maxStartIndex = maxIndex;
                }
            }

            this.Select();

            // Scrolling to the end first makes the next EnsureVisible on an earlier row bring that
            // row to the top.
            if (Groups.Count == 0)
            {
                EnsureVisible(this.Items.Count - 1);
            }
            else
            {
                EnsureVisible(GetLastListViewItem().Index);
            }


            // If the moved block starts at or above the old top row, its first row is shown at the
            // top.
            if (minEndIndex <= startIndex)
            {
                if (maxStartIndex >= endIndex)
                {
                    EnsureVisible(minEndIndex);
                }
                else
                {
                    EnsureVisible(minEndIndex);
                }
            }
            else if (maxStartIndex >= endIndex)
            {
                // 選択行が表示範囲の下にはみ出している場合
                if (selectedRows > endIndex - startIndex + 1)
                {
                    EnsureVisible(minEndIndex);
                }
                else
                {
                    if (Groups.Count == 0)
                    {
                        // Otherwise the window slides down just enough to end at the last moved
                        // row: old rows 10 to 19 and moved rows 18 to 21 give 21 - 19 + 10 = 12,
                        // so rows 12 to 21 are visible.
                        EnsureVisible(maxStartIndex - endIndex + startIndex);
                    }
                    else
                    {
                        int targetIndex = startIndex;
                        // With groups the same shift is done in visible steps with GetNextIndex,
                        // because group headers make index arithmetic differ from screen rows.
                        int pos = maxStartIndex - endIndex;
                        if (0 < pos)
                        {
                            int j;
                            for (j = pos; j > 0; j += (-1))
                            {
                                targetIndex = GetNextIndex(targetIndex);
                            }
                        }
                        if (targetIndex >= 0)
                        {
                            EnsureVisible(targetIndex);
                        }
                    }
                }
            }
            else
            {
                // A block inside the old visible range leaves the old top row at the top.
                EnsureVisible(startIndex);
            }

            this.Invalidate();
        }

        /// <summary>
        /// Tile表示のとき、指定した項目が表示されるまでスクロールする
        /// </summary>
        /// <param name="targetIndex">表示する項目のインデックス</param>
        public void SetViewPositonForTileView(int targetIndex)
        {
            if (View == System.Windows.Forms.View.Tile)
            {
                Size clientSize;
                Rectangle item;
                // Only Tile view scrolls here; the item's top is compared with the client height
                // to see whether it is below the view.
                double index = GetItemRect(targetIndex).Top;

                clientSize = ClientSize;

                if (index > clientSize.Height)
                {
                    // Each pass scrolls one tile row with the show-last-then-show-target pair and
                    // re-reads the item's top, repeating until it is within the client height.
                    do
                    {
                        if (ColumnNum + GetStartIndex() < Items.Count)
                        {
                            EnsureVisible(Items.Count - 1);
                            EnsureVisible(ColumnNum + GetStartIndex());
                            item = GetItemRect(targetIndex);


                            index = item.Top;
                        }
                        clientSize = ClientSize;
                    } while (index > clientSize.Height);

                }

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// リストビューの表示位置を取得する。アイコン表示でなければ false を返す
        /// </summary>
        public unsafe bool TryGetOrigin(ref Point origin)
        {
            const uint LVM_GETORIGIN = 0x1029;
            Point point;
            // LVM_GETORIGIN writes the view origin into the local Point, whose two ints match the
            // POINT layout; the platform returns zero for views without an origin, such as list
            // and details, so origin is left untouched then.
            if (global::Module1.SendMessageW((global::HWND__*)this.Handle.ToPointer(), LVM_GETORIGIN, 0ul, (long)&point) == 0) return false;
            origin = point;
            return true;
        }
        /// <summary>
        /// リストビューの表示位置を指定した座標にスクロールする
        /// </summary>
        /// <param name="point">表示位置</param>
        public unsafe void SetOrigin(Point point)
        {
            const uint LVM_SCROLL = 0x1014;
            // BeginUpdate and EndUpdate suspend redrawing so the scroll messages show as one
            // change.
            this.BeginUpdate();
            Point item = default;
            if (TryGetOrigin(ref item))
            {
                // LVM_SCROLL takes a relative amount, so the distance from the current origin is
                // sent: origin (0, 120) and target (0, 40) scroll by dy -80; a negative dx still
                // reaches the message because the cast keeps its bits.
                ulong param = (ulong)(point.X - item.X);

                long sr = point.Y - item.Y;

                global::Module1.SendMessageW((global::HWND__*)this.Handle.ToPointer(), LVM_SCROLL, param, sr);
            }
            else
            {
                // Without an origin the point itself is sent as the scroll amount, after a
                // zero-length scroll.
                global::Module1.SendMessageW((global::HWND__*)this.Handle.ToPointer(), LVM_SCROLL, 0ul, 0L);

                global::Module1.SendMessageW((global::HWND__*)this.Handle.ToPointer(), LVM_SCROLL, (ulong)point.X, (long)point.Y);
            }
            this.EndUpdate();
        }

        /// <summary>
        /// DragOver時の挿入線を描画するための線を描画する
        /// </summary>
        /// <param name="e">DrawListViewSubItemEventArgsイベントデータ</param>
        /// <param name="x1">X座標始点</param>
        /// <param name="x2">X座標終点</param>
        /// <param name="y">直線Y座標</param>
        /// <param name="line">直線Boolean型、True=描画を行う</param>
        /// <param name="triangleUp">上向き三角形　Boolean型、True=描画を行う</param>
        /// <param name="triangleDown">下向き三角形　Boolean型、True=描画を行う</param>
        public void DrawLineTriangle(DrawListViewSubItemEventArgs e, int x1, int x2, int y, [MarshalAs(UnmanagedType.U1)] Boolean line, [MarshalAs(UnmanagedType.U1)] Boolean triangleUp, [MarshalAs(UnmanagedType.U1)] Boolean triangleDown)
        {

            Point[] up1, up2, down1, down2;
            Pen pen;
            if (line == true)
            {
                // A 2-pixel line in the system text colour spans x1 to x2 at height y.
                pen = new Pen(SystemColors.ControlText, 2f);
                e.Graphics.DrawLine(pen, x1, y, x2, y);
            }

            if (triangleUp == true)
            {
                // Each up triangle is a 3-pixel right-angled wedge sitting above the line, one at
                // x1 pointing inward and a mirrored one at x2.
                up1 = new global::System.Drawing.Point[3];
                Point item = new Point(x1, y - 1);
                up1[0] = item;
                Point item1 = new Point(x1 + 3, y - 1);
                up1[1] = item1;
                Point item2 = new Point(x1, y - 4);
                up1[2] = item2;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, up1);

                up2 = new global::System.Drawing.Point[3];
                Point item3 = new Point(x2, y - 1);
                up2[0] = item3;
                Point item4 = new Point(x2 - 3, y - 1);
                up2[1] = item4;
                Point item5 = new Point(x2, y - 4);
                up2[2] = item5;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, up2);
            }
            if (triangleDown == true)
            {
                // The down triangles are the same wedges placed below the line, from y to y + 3.
                down1 = new global::System.Drawing.Point[3];
                Point item6 = new Point(x1, y);
                down1[0] = item6;
                Point item7 = new Point(x1 + 3, y);
                down1[1] = item7;
                Point item8 = new Point(x1, y + 3);
                down1[2] = item8;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, down1);

                down2 = new global::System.Drawing.Point[3];
                Point item9 = new Point(x2, y);
                down2[0] = item9;
                Point item10 = new Point(x2 - 3, y);
                down2[1] = item10;
                Point item11 = new Point(x2, y + 3);
                down2[2] = item11;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, down2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tile表示のとき挿入線を縦線で描き、その両端に三角形を描画する
        /// </summary>
        /// <param name="e">DrawListViewItemEventArgsイベントデータ</param>
        /// <param name="x">垂直線を描画するX座標</param>
        /// <param name="y1">垂直線始端</param>
        /// <param name="y2">垂直線終点</param>
        /// <param name="line">線を描くか描かないか、Boolean型、True=描画を行う</param>
        /// <param name="triangleLeft">左側の三角形　Boolean型、True=描画を行う</param>
        /// <param name="triangleRight">右側の三角形　Boolean型、True=描画を行う</param>
        public void DrawLineVerticalTriangle(DrawListViewItemEventArgs e, int x, int y1, int y2, [MarshalAs(UnmanagedType.U1)] Boolean line, [MarshalAs(UnmanagedType.U1)] Boolean triangleLeft, [MarshalAs(UnmanagedType.U1)] Boolean triangleRight)
        {
            Point[] down, down1, up, up1;
            Pen pen;
            if (line == true)
            {
                // A 2-pixel vertical line in the system text colour runs from y1 to y2 at x.
                pen = new Pen(SystemColors.ControlText, 2f);
                e.Graphics.DrawLine(pen, x, y1, x, y2);
            }

            if (triangleLeft == true)
            {
                // Each flag fills a 6-pixel-wide triangle at the top pointing down to y1 + 4 and
                // one at the bottom pointing up to y2 - 4, marking both ends of the line.
                down = new global::System.Drawing.Point[3];
                Point item = new Point(x - 3, y1);
                down[0] = item;
                Point item1 = new Point(x + 3, y1);
                down[1] = item1;
                Point item2 = new Point(x, y1 + 4);
                down[2] = item2;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, down);

                down1 = new global::System.Drawing.Point[3];
                Point item3 = new Point(x - 3, y2);
                down1[0] = item3;
                Point item4 = new Point(x + 3, y2);
                down1[1] = item4;
                Point item5 = new Point(x, y2 - 4);
                down1[2] = item5;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, down1);
            }
            if (triangleRight == true)
            {
                up = new global::System.Drawing.Point[3];
                Point item6 = new Point(x - 3, y1);
                up[0] = item6;
                Point item7 = new Point(x + 3, y1);
                up[1] = item7;
                Point item8 = new Point(x, y1 + 4);
                up[2] = item8;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, up);

                up1 = new global::System.Drawing.Point[3];
                Point item9 = new Point(x - 3, y2);
                up1[0] = item9;
                Point item10 = new Point(x + 3, y2);
                up1[1] = item10;
                Point item11 = new Point(x, y2 - 4);
                up1[2] = item11;

                e.Graphics.FillPolygon(SystemBrushes.ControlText, up1);
            }
            GC.KeepAlive(this);
        }

        #region イベント定義(ListView)
        #region RowsMove(ListView)
        /// <summary>
        ///  ListViewコントロールのDragOver時の挿入線を表示する前に発生するイベントを登録・解除時の処理を定義します。
        /// </summary>
        [Category("ListView")]
        [Description("DragOver時の挿入線を表示する前に発生するイベント")]
        public event ListViewRowsMoveEventHandler RowsMove
        {
            // Synchronized locks this instance during add and remove, so concurrent subscriptions
            // do not lose a delegate when combining.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rowsMoveHandler = (ListViewRowsMoveEventHandler)global::System.Delegate.Combine(rowsMoveHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rowsMoveHandler = (ListViewRowsMoveEventHandler)global::System.Delegate.Remove(rowsMoveHandler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///  <see cref="ListView.RowsMove"/>イベントを発生させます。
        /// </summary>
        [SpecialName()]
        protected void raise_RowsMove(object value0, ListViewRowsMoveEventArgs value1)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            ListViewRowsMoveEventHandler handler = rowsMoveHandler;
            if (handler != null)
            {
                // RowsMove is raised from OnDragOver and OnQueryContinueDrag; a handler that sets
                // RowsMove to false refuses the drop at the current point.
                handler(value0, value1);
            }
        }
        #endregion
        #region RowsMoveInsert(ListView)
        /// <summary>
        ///  ListViewコントロールの行を順序変更される直前に発生するイベントを登録・解除時の処理を定義します。
        /// </summary>
        [Category("ListView")]
        [Description("行を順序変更される直前に発生するイベント")]
        public event ListViewRowsMoveInsertEventHandler RowsMoveInsert
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rowsMoveInsertHandler = (ListViewRowsMoveInsertEventHandler)global::System.Delegate.Combine(rowsMoveInsertHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rowsMoveInsertHandler = (ListViewRowsMoveInsertEventHandler)global::System.Delegate.Remove(rowsMoveInsertHandler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///  <see cref="ListView.RowsMoveInsert"/>イベントを発生させます。
        /// </summary>
        [SpecialName()]
        protected void raise_RowsMoveInsert(object value0, ListViewRowsMoveInsertEventArgs value1)
        {
            // Raised before any reorder from drops and from both buttons; a handler that sets
            // Manually stops the built-in move.
            ListViewRowsMoveInsertEventHandler handler = rowsMoveInsertHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        #endregion

        #region RowsMoveInserted(ListView)
        /// <summary>
        ///  ListViewコントロールの行を順序変更された直後に発生する、イベントを登録・解除時の処理を定義します。
        /// </summary>
        [Category("ListView")]
        [Description("行を順序変更された直後に発生するイベント")]
        public event ListViewRowsMoveInsertEventHandler RowsMoveInserted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rowsMoveInsertedHandler = (ListViewRowsMoveInsertEventHandler)global::System.Delegate.Combine(rowsMoveInsertedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rowsMoveInsertedHandler = (ListViewRowsMoveInsertEventHandler)global::System.Delegate.Remove(rowsMoveInsertedHandler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///  <see cref="ListView.RowsMoveInserted"/>イベントを発生させます。
        /// </summary>
        [SpecialName()]
        protected void raise_RowsMoveInserted(object value0, ListViewRowsMoveInsertEventArgs value1)
        {
            // Raised only after InsertOrders has finished, with the same arguments that went to
            // RowsMoveInsert.
            ListViewRowsMoveInsertEventHandler handler = rowsMoveInsertedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        #endregion
        #region Scrolled(ListView)
        /// <summary>
        ///  ListViewコントロールのドラッグによるスクロールの直前に発生するイベントを登録・解除時の処理を定義します。
        /// </summary>
        [Category("ListView")]
        [Description("ドラッグによるスクロールされた直後に発生するイベント")]
        public event ListViewScrollableEventHandler Scrolled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                scrolledHandler = (ListViewScrollableEventHandler)global::System.Delegate.Combine(scrolledHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                scrolledHandler = (ListViewScrollableEventHandler)global::System.Delegate.Remove(scrolledHandler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        ///  <see cref="ListView.Scrolled"/>イベントを発生させます。
        /// </summary>
        [SpecialName()]
        protected void raise_Scrolled(object value0, ListViewScrollableEventArgs value1)
        {
            // Raised by DoScroll before it scrolls; DoScroll then reads Scrollable, LimitScroll,
            // StartGroupIndex and EndGroupIndex back from the arguments.
            ListViewScrollableEventHandler handler = scrolledHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        #endregion
        #endregion
    }
}
