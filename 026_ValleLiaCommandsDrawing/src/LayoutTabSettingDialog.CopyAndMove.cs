/*
 * Builds the grid rows for copies of layouts and their viewports, finds free item IDs and unique
 * names for the copies, and reorders grid rows with the up and down buttons or by dragging. The
 * grid's row order and each row's Tag are the shared state: a group or layout row starts a block,
 * and the viewport rows below a layout belong to it. A copy is made in a fixed order: the layout
 * data is cloned and registered under a new ID, its row is built, and then its viewports are
 * cloned and pointed at the new ID. Button moves swap one selected block with its neighbour block,
 * one selected row at a time. After each swap, item data and button states are refreshed. The drag
 * handler checks the row under the pointer and either rejects the drop or adjusts where it lands.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Security;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class LayoutTabSettingDialog
    {
        #region Private Members

        /// <summary>
        /// Returns the layout row first and then one row per viewport of the source layout, in the
        /// order they should be inserted. The copy gets a fresh ID from CreateCopiedLayoutData and
        /// is placed in newGroupName. visible sets whether the layout row is shown.
        /// </summary>
        private List<DataGridViewRow> GetCopyLayoutRows(LayoutData layoutData, string newGroupName, bool visible)
        {
            var rowList = new List<DataGridViewRow>();
            var newLayoutData = this.CreateCopiedLayoutData(layoutData);

            // レイアウトのコピー
            var newLayoutRow = CreateLayoutRow(newLayoutData);
            newLayoutRow.Visible = visible;
            // Group is set on the data only after CreateLayoutRow has run, so the row is built
            // while the clone still carries the source's group.
            newLayoutData.Group = newGroupName;
            rowList.Add(newLayoutRow);

            // ビューポートのコピー
            if (visible)
            {
                // The source ID is passed so viewports are looked up under the original layout,
                // while their clones are attached to the new one.
                rowList.AddRange(this.GetCopyViewportRows(layoutData.ID, newLayoutData, !newLayoutData.Collapse));
            }
            else
            {
                rowList.AddRange(this.GetCopyViewportRows(layoutData.ID, newLayoutData, false));
            }
            GC.KeepAlive(this);

            return rowList;
        }

        /// <summary>
        /// Overload that keeps the copy in the same group as its source layout.
        /// </summary>
        private List<DataGridViewRow> GetCopyLayoutRows(LayoutData layoutData, bool visible)
        {
            return this.GetCopyLayoutRows(layoutData, layoutData.Group, visible);
        }

        /// <summary>
        /// Clones each viewport of the source layout in grid order and points the clone at the
        /// copied layout. Each clone gets a new row with the given visibility. A layout without
        /// viewports yields an empty list.
        /// </summary>
        private List<DataGridViewRow> GetCopyViewportRows(uint sourceLayoutID, LayoutData copyLayoutData, bool visible)
        {
            var rowList = new List<DataGridViewRow>();

            var viewportDatas = this.GetViewportDatasFromLayout(sourceLayoutID);
            foreach (var vportData in viewportDatas)
            {
                var newViewportData = this.CreateCopiedViewportData(vportData, copyLayoutData);
                var viewportRow = CreateViewportRow(newViewportData);
                viewportRow.Visible = visible;
                rowList.Add(viewportRow);
            }
            GC.KeepAlive(this);

            return rowList;
        }

        private List<ViewportData> GetViewportDatasFromLayout(uint layoutID)
        {
            // Item data are refreshed from the grid before the Tags are read, so the result
            // follows the current row order.
            this.UpdateDataGridItemDatas();

            var vportDatas = new List<ViewportData>();
            for (var pos = 0; pos < this.dataGridView.Rows.Count; pos++)
            {
                // The as cast turns rows tagged with other item kinds into null, and the check
                // below skips them.
                var vportData = this.dataGridView.Rows[pos].Tag as ViewportData;
                if ((vportData == null) || (vportData.LayoutID != layoutID))
                {
                    continue;
                }
                vportDatas.Add(vportData);
            }
            GC.KeepAlive(this);

            return vportDatas;
        }

        /// <summary>
        /// Runs the same scan as GetViewportDatasFromLayout, but matches layouts whose Group equals
        /// groupName by exact, case-sensitive comparison.
        /// </summary>
        private List<LayoutData> GetLayoutDatasFromLayoutGroup(string groupName)
        {
            this.UpdateDataGridItemDatas();

            var layoutDatas = new List<LayoutData>();
            for (var pos = 0; pos < this.dataGridView.Rows.Count; pos++)
            {
                var layoutData = this.dataGridView.Rows[pos].Tag as LayoutData;
                if ((layoutData == null) || (layoutData.Group != groupName))
                {
                    continue;
                }
                layoutDatas.Add(layoutData);
            }
            GC.KeepAlive(this);

            return layoutDatas;
        }


        private LayoutData CreateCopiedLayoutData(LayoutData layoutData)
        {
            var newLayoutData = (LayoutData)layoutData.Clone();
            newLayoutData.Copied = true;
            newLayoutData.ID = this.GetUnusedItemID();

            // SourceID always names the first non-copied layout in a chain of copies. Copying
            // layout 3 gives SourceID 3, and copying that copy (say ID 5) again still gives
            // SourceID 3, not 5.
            if (!layoutData.Copied)
            {
                newLayoutData.SourceID = layoutData.ID;
            }
            else
            {
                newLayoutData.SourceID = layoutData.SourceID;
            }

            var newLayoutID = newLayoutData.ID;
            var sourceLayoutID = newLayoutData.SourceID;
            // The new ID is given the same layouts entry as the source ID, so the copy resolves to
            // the original's entry.
            this.layouts[newLayoutID] = this.layouts[sourceLayoutID];

            // Recording the ID here stops the next GetUnusedItemID call from returning the same
            // value, because that method does not reserve anything itself.
            this.itemIDSet.Add(newLayoutData.ID);
            GC.KeepAlive(this);

            return newLayoutData;
        }

        private ViewportData CreateCopiedViewportData(ViewportData viewportData, LayoutData newLayoutData)
        {
            // The clone keeps every property of the source viewport except LayoutID, which is
            // repointed at the copied layout.
            var newViewportData = (ViewportData)viewportData.Clone();
            newViewportData.LayoutID = newLayoutData.ID;
            GC.KeepAlive(this);

            return newViewportData;
        }

        /// <summary>
        /// Returns the smallest positive ID not in itemIDSet. Example: with {1, 2, 4} the loop
        /// stops at 3. A set that lacks 1, including an empty one, returns 1 without looping.
        /// </summary>
        private uint GetUnusedItemID()
        {
            uint newID = 1;
            if (this.itemIDSet.Contains(1))
            {
                for (newID = 1; newID <= uint.MaxValue; newID++)
                {
                    if (!this.itemIDSet.Contains(newID))
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);

            return newID;
        }

        /// <summary>
        /// Chooses a group name that no existing group uses, through CreateUniqueName.
        /// </summary>
        private string CreateDefaultCopiedGroupName(string name)
        {
            var existsNameList = new StringCollection();
            var copiedNames = this.GetGroups();
            existsNameList.AddRange(copiedNames.ToArray());
            GC.KeepAlive(this);

            return this.CreateUniqueName(existsNameList, name);
        }

        /// <summary>
        /// The name only has to be unique within orgGroupName, so the same name in another group
        /// does not count as taken.
        /// </summary>
        private string CreateDefaultCopiedName(string orgGroupName, string orgName)
        {
            var existsNameList = new StringCollection();
            foreach (var layoutData in GetLayoutDatasInSameGroup(orgGroupName))
            {
                // Each name is collected once; CreateUniqueName only tests membership, so
                // duplicates would change nothing.
                if (existsNameList.Contains(layoutData.Name))
                {
                    continue;
                }
                existsNameList.Add(layoutData.Name);
            }
            GC.KeepAlive(this);

            return this.CreateUniqueName(existsNameList, orgName);
        }

        /// <summary>
        /// Walks the grid in display order and returns the layouts between the row of group
        /// groupName and the next group row. Layout rows before the matching group and all viewport
        /// rows are skipped. If groupName is null or empty, nothing is collected, because
        /// levelGroupName stays empty.
        /// </summary>
        private List<LayoutData> GetLayoutDatasInSameGroup(string groupName)
        {
            var layoutDatas = new List<LayoutData>();
            string levelGroupName = null;
            for (var pos = 0; pos < this.dataGridView.Rows.Count; pos++)
            {
                var itemData = (ItemData)this.dataGridView.Rows[pos].Tag;
                if (itemData is LayoutGroupData)
                {
                    if (itemData.Name == groupName)
                    {
                        levelGroupName = itemData.Name;
                        continue;
                    }
                    // A different group row after the matching one ends that group's section, so
                    // the scan stops.
                    if (!string.IsNullOrEmpty(levelGroupName))
                    {
                        break;
                    }
                    continue;
                }
                if (!(itemData is LayoutData) || string.IsNullOrEmpty(levelGroupName))
                {
                    continue;
                }
                var layoutData = (LayoutData)this.dataGridView.Rows[pos].Tag;
                // Side effect: each collected layout's Group is overwritten with the group it sits
                // under in the grid, which brings the data in line with the row position.
                layoutData.Group = levelGroupName;
                layoutDatas.Add(layoutData);
            }
            GC.KeepAlive(this);

            return layoutDatas;
        }


        /// <summary>
        /// Tries name, then name(2), name(3) and so on up to name(1000), and returns the first that
        /// is not in the list. Example: if "Layout" and "Layout(2)" are taken, the result is
        /// "Layout(3)". No "(1)" suffix is ever produced. If all 1000 candidates are taken, name is
        /// returned unchanged.
        /// </summary>
        private string CreateUniqueName(StringCollection existsNameList, string name)
        {
            for (var pos = 1; pos <= 1000; pos++)
            {
                string newName;
                if (pos == 1)
                {
                    newName = name;
                }
                else
                {
                    newName = name + "(" + pos + ")";
                }
                if (!existsNameList.Contains(newName))
                {
                    return newName;
                }
            }
            GC.KeepAlive(this);

            return name;
        }

        /// <summary>
        /// Lists the viewports of layoutID in grid order. Unlike GetViewportDatasFromLayout, it
        /// does not call UpdateDataGridItemDatas first and reads the Tags as they stand.
        /// </summary>
        private List<ViewportData> GetViewportDataList(uint layoutID)
        {
            var viewports = new List<ViewportData>();
            for (var pos = 0; pos < this.dataGridView.Rows.Count; pos++)
            {
                var dataItem = (ItemData)this.dataGridView.Rows[pos].Tag;
                if (!(dataItem is ViewportData))
                {
                    continue;
                }
                var viewportInfo = (ViewportData)dataItem;
                if (viewportInfo.LayoutID != layoutID)
                {
                    continue;
                }
                viewports.Add(viewportInfo);
            }
            GC.KeepAlive(this);

            return viewports;
        }

        /// <summary>
        /// Moves the selection one step up. Only a selection of layouts alone or of groups alone is
        /// moved. A mixed selection, or one that holds a viewport, leaves the grid unchanged.
        /// </summary>
        private void UpButton_Click(object sender, EventArgs e)
        {
            int pos;

            // The scroll position is saved as a position among visible rows, because row indices
            // change during the moves. VisiblePosToIndex turns it back into an index afterwards.
            var vscrollPosition = this.IndexToVisiblePos(this.dataGridView.FirstDisplayedScrollingRowIndex);
            var groupCount = this.GetSelectedGroupCount();
            var layoutCount = this.GetSelectedLayoutCount();
            var viewportCount = this.GetSelectedViewportCount();
            if ((layoutCount > 0) && (groupCount == 0) && (viewportCount == 0))
            {

                // レイアウトの移動
                var indexList = new List<int>();
                // Indices are gathered top to bottom before any move. A move up rearranges rows
                // only up to the end of the moved block, so rows further down keep their indices
                // and the remaining entries stay valid.
                for (pos = 0; pos < this.dataGridView.Rows.Count; pos++)
                {
                    if (this.dataGridView.Rows[pos].Selected)
                    {
                        indexList.Add(pos);
                    }
                }
                foreach (var targetIndex in indexList)
                {
                    this.MoveRows(targetIndex, true, true);
                }
                this.ExpandVisibleLayout();
            }
            else if ((layoutCount == 0) && (groupCount > 0) && (viewportCount == 0))
            {

                // グループの移動
                var indexList = new List<int>();
                for (pos = 0; pos < this.dataGridView.Rows.Count; pos++)
                {
                    if (this.dataGridView.Rows[pos].Selected)
                    {
                        indexList.Add(pos);
                    }
                }
                foreach (var targetIndex in indexList)
                {
                    // With isLayout false only group rows are block boundaries, so each group
                    // moves together with all its layouts and viewports.
                    this.MoveRows(targetIndex, true, false);
                }
            }
            else
            {
                return;
            }
            var newFirstDisplayedScrollingRowIndex = this.VisiblePosToIndex(vscrollPosition);
            // Only a non-negative index is applied; otherwise the grid keeps its current scroll
            // position.
            if (newFirstDisplayedScrollingRowIndex >= 0)
            {
                this.dataGridView.FirstDisplayedScrollingRowIndex = newFirstDisplayedScrollingRowIndex;
            }
            this.DisplayItem(this.GetFirstSelectedIndex());
        }

        /// <summary>
        /// Mirror of UpButton_Click that moves the selection one step down and then shows the last
        /// selected row.
        /// </summary>
        private void DownButton_Click(object sender, EventArgs e)
        {
            int pos;

            var vscrollPosition = this.IndexToVisiblePos(this.dataGridView.FirstDisplayedScrollingRowIndex);
            var groupCount = this.GetSelectedGroupCount();
            var layoutCount = this.GetSelectedLayoutCount();
            var viewportCount = this.GetSelectedViewportCount();
            if ((layoutCount > 0) && (groupCount == 0) && (viewportCount == 0))
            {

                // レイアウトの移動
                var indexList = new List<int>();
                // Indices are gathered bottom to top. A move down rearranges rows only from the
                // moved block's first row to the end of the following block, so rows above keep
                // their indices.
                for (pos = this.dataGridView.Rows.Count - 1; pos >= 0; pos -= 1)
                {
                    if (this.dataGridView.Rows[pos].Selected)
                    {
                        indexList.Add(pos);
                    }
                }
                foreach (var targetIndex in indexList)
                {
                    this.MoveRows(targetIndex, false, true);
                }
                this.ExpandVisibleLayout();
            }
            else if ((layoutCount == 0) && (groupCount > 0) && (viewportCount == 0))
            {

                // グループの移動
                var indexList = new List<int>();
                for (pos = this.dataGridView.Rows.Count - 1; pos >= 0; pos -= 1)
                {
                    if (this.dataGridView.Rows[pos].Selected)
                    {
                        indexList.Add(pos);
                    }
                }
                foreach (var targetIndex in indexList)
                {
                    this.MoveRows(targetIndex, false, false);
                }
            }
            else
            {
                return;
            }

            var newFirstDisplayedScrollingRowIndex = this.VisiblePosToIndex(vscrollPosition);
            if (newFirstDisplayedScrollingRowIndex >= 0)
            {
                this.dataGridView.FirstDisplayedScrollingRowIndex = newFirstDisplayedScrollingRowIndex;
            }
            this.DisplayItem(this.GetLastSelectedIndex());
        }

        /// <summary>
        /// Item data and button states are refreshed after every single move, so the next move in
        /// the same click works on the updated grid.
        /// </summary>
        private void MoveRows(int moveIndex, bool isUp, bool isLayout)
        {
            if (isUp)
            {
                this.MoveUpRows(moveIndex, isLayout);
            }
            else
            {
                this.MoveDownRows(moveIndex, isLayout);
            }
            this.UpdateDataGridItemDatas();

            this.UpdateButtonStatus();
        }

        /// <summary>
        /// Swaps the block that starts at moveIndex with the block just above it. Each block is a
        /// boundary row plus the rows down to the next boundary.
        /// </summary>
        private void MoveUpRows(int moveIndex, bool isLayout)
        {
            int pos;
            var selectedSrcBeginIndex = -1;
            var selectedDestBeginIndex = -1;
            var nextInvisibleBeginIndex = -1;

            for (pos = 0; pos < this.dataGridView.Rows.Count; pos++)
            {
                var itemData = (ItemData)this.dataGridView.Rows[pos].Tag;
                // For a layout move, both layout and group rows are boundaries; for a group move,
                // only group rows are. So moving the first layout of a group up swaps it with its
                // group row, and it ends up among the previous group's rows.
                if (isLayout && ((itemData is LayoutData) || (itemData is LayoutGroupData)) || !isLayout && (itemData is LayoutGroupData))
                {
                    if (pos == moveIndex)
                    {
                        // There is no boundary above the moved row, so it is already first and
                        // nothing moves.
                        if (selectedSrcBeginIndex < 0)
                        {
                            break;
                        }
                        selectedDestBeginIndex = pos;
                    }
                    else
                    {
                        // The first boundary after moveIndex marks where the moved block ends.
                        if (selectedDestBeginIndex >= 0)
                        {
                            nextInvisibleBeginIndex = pos;
                            break;
                        }
                        // Keeps the nearest boundary above moveIndex, which is where the block to
                        // swap with starts.
                        selectedSrcBeginIndex = pos;
                    }
                }
            }

            if ((selectedDestBeginIndex >= 0) && (selectedSrcBeginIndex >= 0))
            {
                if (nextInvisibleBeginIndex < 0)
                {
                    nextInvisibleBeginIndex = this.dataGridView.Rows.Count;
                }
                // Example: with rows G0 L1 V2 L3 V4 L5, moving L3 gives src 1, dest 3, next 5 and
                // count 2. After the passes the order is G L3 V L1 V L5.
                var selectedCount = selectedDestBeginIndex - selectedSrcBeginIndex;
                if (selectedCount > 0)
                {
                    // Each pass takes the first row of the upper block and reinserts it at the end
                    // of the moved block. Removal shifts later rows up by one, so
                    // nextInvisibleBeginIndex - 1 is that end on every pass, and the upper block
                    // keeps its order.
                    for (var n = selectedCount; n > 0; n--)
                    {
                        var row = this.dataGridView.Rows[selectedSrcBeginIndex];
                        this.dataGridView.Rows.RemoveAt(selectedSrcBeginIndex);
                        this.dataGridView.Rows.Insert(nextInvisibleBeginIndex - 1, row);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Swaps the block that starts at moveIndex with the block just below it, scanning from the
        /// bottom with the same boundary rule as MoveUpRows.
        /// </summary>
        private void MoveDownRows(int moveIndex, bool isLayout)
        {
            int pos;
            var selectedDestEndIndex = -1;
            var selectedSrcEndIndex = this.dataGridView.Rows.Count - 1;
            for (pos = this.dataGridView.Rows.Count - 1; pos >= 0; pos -= 1)
            {
                var itemData = (ItemData)this.dataGridView.Rows[pos].Tag;
                if (isLayout && ((itemData is LayoutData) || (itemData is LayoutGroupData)) || !isLayout && (itemData is LayoutGroupData))
                {
                    if (pos == moveIndex)
                    {
                        break;
                    }
                    // For each boundary passed, the block starting there ends at the previous
                    // srcEnd, and the block above it ends one row earlier. When the scan reaches
                    // moveIndex, srcEnd is the end of the moved block and destEnd is the end of
                    // the following block.
                    selectedDestEndIndex = selectedSrcEndIndex;
                    selectedSrcEndIndex = pos - 1;
                }
            }
            // pos below zero means moveIndex was not a boundary row. destEnd below zero means no
            // boundary lies below moveIndex, so the block is already last.
            if ((pos >= 0) && (selectedDestEndIndex >= 0) && (selectedSrcEndIndex >= 0))
            {
                // Example: with rows G0 L1 V2 L3 V4 L5, moving L1 gives srcEnd 2, destEnd 4 and
                // count 2. After the passes the order is G L3 V L1 V L5.
                var selectedCount = selectedDestEndIndex - selectedSrcEndIndex;
                if (selectedCount > 0)
                {
                    // Each pass moves the last row of the following block to moveIndex. After
                    // count passes that block sits above the moved one, in its original order.
                    for (var n = selectedCount; n > 0; n--)
                    {
                        var row = this.dataGridView.Rows[selectedDestEndIndex];
                        this.dataGridView.Rows.RemoveAt(selectedDestEndIndex);
                        this.dataGridView.Rows.Insert(pos, row);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the index of the bottom-most selected row, or -1 if no row is selected.
        /// </summary>
        private int GetLastSelectedIndex()
        {
            var index = -1;
            for (var pos = this.dataGridView.Rows.Count - 1; pos >= 0; pos--)
            {
                if (this.dataGridView.Rows[pos].Selected)
                {
                    index = pos;
                    break;
                }
            }
            GC.KeepAlive(this);
            
            return index;
        }


        /// <summary>
        /// Decides whether a dragged row may be dropped and where it lands, using the row actually
        /// under the pointer and the row the args propose.
        /// </summary>
        private void dataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            int dropTargetIndex;

            var targetPt = e.TargetPoint;
            var hitTestInfo = this.dataGridView.HitTest(targetPt.X, targetPt.Y);
            
            // Only the first dragged row decides the outcome.
            var originIndex = e.RowIndexes[0];
            var targetIndex = e.TargetRowIndex;
            dropTargetIndex = hitTestInfo.RowIndex;
            if ((dropTargetIndex < 0) || (dropTargetIndex >= this.dataGridView.RowCount))
            {
                // ドロップ先以外がドロップターゲット
                e.RowsMove = false;
                GC.KeepAlive(this);

                return;
            }


            // 移動可能かどうか検査する
            if (!this.upButton.Enabled && !this.downButton.Enabled)
            {
                e.RowsMove = false;
                GC.KeepAlive(this);

                return;
            }
            var rowCount = this.dataGridView.RowCount;
            // A target past the last row returns without touching RowsMove.
            if (e.TargetRowIndex >= rowCount)
            {
                GC.KeepAlive(this);

                return;
            }

            var originRow = this.dataGridView.Rows[originIndex];
            var targetRow = this.dataGridView.Rows[targetIndex];
            var dropTargetRow = this.dataGridView.Rows[dropTargetIndex];

            var originData = (ItemData)originRow.Tag;
            var targetData = (ItemData)targetRow.Tag;
            var dropTargetData = (ItemData)dropTargetRow.Tag;

            // ビューポートは移動不可能
            if (originData is ViewportData)
            {
                e.RowsMove = false;
                GC.KeepAlive(this);

                return;
            }

            // A dragged group may land beside a collapsed group or below a collapsed layout as
            // handled below. Otherwise it may land only where the proposed target row is a group
            // row.
            if (originData is LayoutGroupData)
            {
                var offset = 0;
                if (dropTargetData is LayoutGroupData)
                {
                    // インビジブルの場合でも同一階層
                    if (((LayoutGroupData)dropTargetData).Collapse)
                    {
                        // The row height is halved to split the row. Example: a 22-pixel row gives
                        // offset 11, and a pointer 15 pixels below the row's top is in the lower
                        // half. The upper half drops at this row. The lower half drops at the next
                        // visible row or, if there is none, below this row through DropToLower.
                        offset = this.dataGridView.Rows[dropTargetIndex].Height / 2;
                        if ((targetPt.Y - hitTestInfo.RowY) <= offset)
                        {
                            e.TargetRowIndex = dropTargetIndex;
                        }
                        else
                        {
                            int nextIndex;
                            nextIndex = this.GetNextVisibleIndex(dropTargetIndex);
                            if (nextIndex == -1)
                            {
                                e.TargetRowIndex = dropTargetIndex;
                                e.DropToLower = true;
                            }
                            else
                            {
                                e.TargetRowIndex = nextIndex;
                            }
                        }
                        GC.KeepAlive(this);

                        return;
                    }
                }
                else if (dropTargetData is LayoutData)
                {
                    // On a collapsed layout, only the lower half with no visible row after it
                    // counts; everything else falls through to the target check.
                    if (((LayoutData)dropTargetData).Collapse)
                    {
                        offset = this.dataGridView.Rows[dropTargetIndex].Height / 2;
                        if (((targetPt.Y - hitTestInfo.RowY) > offset) &&
                            (this.GetNextVisibleIndex(dropTargetIndex) == -1))
                        {
                            e.TargetRowIndex = dropTargetIndex;
                            e.DropToLower = true;
                            GC.KeepAlive(this);

                            return;
                        }
                    }
                }

                // 移動不可能
                if (targetData is LayoutGroupData)
                {
                    GC.KeepAlive(this);

                    return;
                }
                e.RowsMove = false;
                GC.KeepAlive(this);

                return;
            }

            if (originData is LayoutData)
            {
                // Index 0 or less is refused, so a layout never becomes the first row.
                if (e.TargetRowIndex <= 0)
                {
                    e.RowsMove = false;
                    GC.KeepAlive(this);

                    return;
                }

                // A collapsed layout or collapsed group as drop row uses the same half-height rule
                // as for dragged groups.
                if (dropTargetData is LayoutData)
                {
                    if (((LayoutData)dropTargetData).Collapse)
                    {
                        var offset = this.dataGridView.Rows[dropTargetIndex].Height / 2;
                        if ((targetPt.Y - hitTestInfo.RowY) <= offset)
                        {
                            e.TargetRowIndex = dropTargetIndex;
                        }
                        else
                        {
                            var nextIndex = this.GetNextVisibleIndex(dropTargetIndex);
                            if (nextIndex == -1)
                            {
                                e.TargetRowIndex = dropTargetIndex;
                                e.DropToLower = true;
                                GC.KeepAlive(this);

                                return;
                            }
                            e.TargetRowIndex = nextIndex;
                        }
                        GC.KeepAlive(this);

                        return;
                    }
                }
                else if (dropTargetData is LayoutGroupData)
                {
                    if (((LayoutGroupData)dropTargetData).Collapse)
                    {
                        var offset = this.dataGridView.Rows[dropTargetIndex].Height / 2;
                        if ((targetPt.Y - hitTestInfo.RowY) <= offset)
                        {
                            e.TargetRowIndex = dropTargetIndex;
                        }
                        else
                        {
                            var nextIndex = this.GetNextVisibleIndex(dropTargetIndex);
                            if (nextIndex == -1)
                            {
                                e.TargetRowIndex = dropTargetIndex;
                                e.DropToLower = true;
                                GC.KeepAlive(this);

                                return;
                            }
                            e.TargetRowIndex = nextIndex;
                        }
                        GC.KeepAlive(this);

                        return;
                    }
                }
                // When the drop row is not collapsed, only a viewport target is refused; otherwise
                // the target index and RowsMove already in the args are kept.
                if (targetData is ViewportData)
                {
                    e.RowsMove = false;
                }
            }
            GC.KeepAlive(this);
        }

        #endregion
    }
}
