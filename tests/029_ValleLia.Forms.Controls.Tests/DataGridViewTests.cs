/*
 * Tests the extended DataGridView's row moving, up and down buttons, rectangular selection and
 * fill-handle dragging on small two-column grids. CreateGrid fills column 0 with the given letters
 * and column 1 with each letter plus "2", and Order reads column 0 back as one string, so every
 * check about row order is a string comparison. The button tests reach the grid only through
 * FlatButton clicks and the RowsMoveInsert and RowsMoveInserted events. The fill tests check
 * GetAutoFill's direction and count, and then FillArea's copying.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    public class DataGridViewTests
    {
        /// <summary>
        /// Exposes the protected click handler so a test can press the button without a window.
        /// </summary>
        private class TestButton : FlatButton
        {
            public void PerformClick() { OnButtonClick(EventArgs.Empty); }
        }

        private static DataGridView CreateGrid(params string[] values)
        {
            // Turning off the new-row placeholder keeps the row count equal to the number of
            // values.
            var grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add("a", "a");
            grid.Columns.Add("b", "b");
            foreach (string value in values) grid.Rows.Add(value, value + "2");
            return grid;
        }

        private static string Order(DataGridView grid)
        {
            return string.Concat(grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        }

        /// <summary>
        /// Targets are indexes before the move: {2}-&gt;4 puts C before E giving ABDCE; {1,3}-&gt;0
        /// puts B and D first giving BDACE; target 5 appends.
        /// </summary>
        [Theory]
        [InlineData(new[] { 2 }, 4, "ABDCE")]
        [InlineData(new[] { 2 }, 1, "ACBDE")]
        [InlineData(new[] { 1, 3 }, 0, "BDACE")]
        [InlineData(new[] { 0 }, 5, "BCDEA")]
        public void MoveRowsInsertsBeforeTheTargetCountedBeforeTheMove(int[] rows, int target, string expected)
        {
            var grid = CreateGrid("A", "B", "C", "D", "E");

            grid.MoveRows(rows, target);

            Assert.Equal(expected, Order(grid));
        }

        [Fact]
        public void TheUpAndDownButtonsMoveTheSelectedRowAndReportIt()
        {
            var grid = CreateGrid("A", "B", "C");
            var up = new TestButton(); var down = new TestButton();
            grid.RowsUpButton = up; grid.RowsDownButton = down;
            DataGridViewRowsMoveInsertEventArgs inserted = null;
            grid.RowsMoveInserted += (s, e) => inserted = e;
            grid.Rows[2].Selected = true;

            // C is selected at row 2; Up swaps it above B, and the inserted event reports the
            // selected index 2.
            up.PerformClick();
            Assert.Equal("ACB", Order(grid));
            Assert.Equal(new[] { 2 }, inserted.RowIndexes);

            // The selection follows the moved row, so Down now takes C back to the end.
            down.PerformClick();
            Assert.Equal("ABC", Order(grid));
        }

        [Fact]
        public void AHandlerThatMovesTheRowsItselfKeepsTheGridAsItIs()
        {
            var grid = CreateGrid("A", "B", "C");
            var up = new TestButton();
            grid.RowsUpButton = up;
            bool inserted = false;
            // Setting Manually tells the grid that the handler moves the rows itself, so the grid
            // leaves its rows alone and RowsMoveInserted is not raised.
            grid.RowsMoveInsert += (s, e) => e.Manually = true;
            grid.RowsMoveInserted += (s, e) => inserted = true;
            grid.Rows[1].Selected = true;

            up.PerformClick();

            Assert.Equal("ABC", Order(grid));
            Assert.False(inserted);
        }

        [Fact]
        public void SelectedAreaIsEmptyUnlessTheCellsFillARectangle()
        {
            var grid = CreateGrid("A", "B", "C");
            grid.ClearSelection();
            grid[0, 1].Selected = true; grid[1, 1].Selected = true; grid[0, 2].Selected = true; grid[1, 2].Selected = true;
            var area = grid.SelectedArea;
            // Rows 1-2 of columns 0-1 form a full 2 x 2 block, so the area is row 1, two rows,
            // column 0, two columns.
            Assert.Equal(new[] { 1, 2, 0, 2 }, new[] { area.RowIndex, area.RowCount, area.ColumnIndex, area.ColumnCount });

            // With one corner cleared the cells form an L, which no rectangle covers, so the area
            // is empty.
            grid[1, 2].Selected = false;
            Assert.True(grid.SelectedArea.IsEmpty);
        }

        /// <summary>
        /// Rows 3-4 below the area give Down 2, and columns 2-3 to its right give Right 2. A
        /// horizontal drag in Row mode fails, and so do a diagonal target and a cell inside the
        /// area.
        /// </summary>
        [Theory]
        [InlineData(4, 1, DataGridViewDragAutoFillMode.Row, true, DataGridViewDragAutoFillDirection.Down, 2)]
        [InlineData(0, 1, DataGridViewDragAutoFillMode.Both, true, DataGridViewDragAutoFillDirection.Up, 1)]
        [InlineData(1, 3, DataGridViewDragAutoFillMode.Column, true, DataGridViewDragAutoFillDirection.Right, 2)]
        [InlineData(1, 3, DataGridViewDragAutoFillMode.Row, false, DataGridViewDragAutoFillDirection.Down, 0)]
        [InlineData(4, 3, DataGridViewDragAutoFillMode.Both, false, DataGridViewDragAutoFillDirection.Down, 0)]
        [InlineData(2, 1, DataGridViewDragAutoFillMode.Both, false, DataGridViewDragAutoFillDirection.Down, 0)]
        public void DraggingTheFillHandleGivesDirectionAndCount(int row, int column, DataGridViewDragAutoFillMode mode, bool ok, DataGridViewDragAutoFillDirection direction, int count)
        {
            // The area covers rows 1-2 of column 1.
            var area = new DataGridViewSelectedArea(1, 2, 1, 1);

            DataGridViewDragAutoFillDirection gotDirection;
            int gotCount;
            // GetAutoFill takes the column before the row, the other way round from the data rows.
            Assert.Equal(ok, DataGridView.GetAutoFill(area, column, row, mode, out gotDirection, out gotCount));
            Assert.Equal(direction, gotDirection);
            Assert.Equal(count, gotCount);
        }

        [Fact]
        public void FillRepeatsTheAreaAndLeavesDisabledColumnsAndReadOnlyCells()
        {
            var grid = CreateGrid("A", "B", "C", "D", "E");
            grid.DragAutoFillDisableColumns.Add(grid.Columns[1]);
            grid[0, 4].ReadOnly = true;

            // Rows 0-1 are repeated into rows 2-4 as A, B, A. Row 4 of column 0 is read-only and
            // keeps E, and column 1 is disabled and keeps C2.
            grid.FillArea(new DataGridViewSelectedArea(0, 2, 0, 2), DataGridViewDragAutoFillDirection.Down, 3);

            Assert.Equal("ABABE", Order(grid));
            Assert.Equal("C2", grid[1, 2].Value);
        }
    }
}
