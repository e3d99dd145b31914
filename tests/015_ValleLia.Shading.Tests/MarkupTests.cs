/*
 * Checks markup items in a unit space where the view centre is the origin and half the view height
 * is one unit, with Y growing down. A horizontal line from x -0.5 to 0.5 at y 0 is the shared
 * subject. The tests cover its hit test against small ranges, pixel conversion, and finding its
 * trackers once selected. They also cover how MarkupItems carries selection through SetSelecting,
 * SelectingToSelected, removal, undo, redo and moves. SetSelecting's result tells whether a range
 * catches any item, so the tests use it as a probe of where items are.
 */
using System.Drawing;
using ValleLia.Shading;
using Xunit;

namespace ValleLia.Shading.Tests
{
    /// <summary>
    /// Markup items in markup coordinates (half the view height a unit, Y down): a line's hit
    /// test and trackers, selection, and undo of a deletion.
    /// </summary>
    public class MarkupTests
    {
        /// <summary>
        /// Only the end points vary; colour and pen width are fixed so that no test depends on
        /// them.
        /// </summary>
        private static MarkupLineItem Line(float x1, float y1, float x2, float y2)
        {
            var item = new MarkupLineItem();
            item.Color = 0xFFFF0000;
            item.PenWidth = 1;
            item.StartPoint = new PointF(x1, y1);
            item.EndPoint = new PointF(x2, y2);
            return item;
        }

        [Fact]
        public void LineIsHitOnlyByARangeItCrosses()
        {
            var line = Line(-0.5f, 0, 0.5f, 0);
            // Each range is 0.2 square. The first straddles the line's middle, the second spans y
            // 0.3 to 0.5 off the line, and the third spans x 0.6 to 0.8, past the line's end at
            // 0.5.
            Assert.True(line.Intersects(new RectangleF(-0.1f, -0.1f, 0.2f, 0.2f)));
            Assert.False(line.Intersects(new RectangleF(-0.1f, 0.3f, 0.2f, 0.2f)));
            Assert.False(line.Intersects(new RectangleF(0.6f, -0.1f, 0.2f, 0.2f)));
        }

        [Fact]
        public void PointsConvertBetweenPixelsAndMarkup()
        {
            // At 800 by 600, one unit is 300 pixels and the origin is pixel (400, 300), so (1, -1)
            // maps to (400 + 300, 300 - 300) = (700, 0).
            var size = new Size(800, 600);
            Assert.Equal(new Point(400, 300), MarkupItem.PointFromMarkup(new PointF(0, 0), size));
            Assert.Equal(new Point(700, 0), MarkupItem.PointFromMarkup(new PointF(1, -1), size));
            PointF back = MarkupItem.PointToMarkup(new Point(700, 0), size);
            Assert.Equal(1f, back.X, 4);
            Assert.Equal(-1f, back.Y, 4);
        }

        [Fact]
        public void SelectedLineShowsItsEndTrackers()
        {
            var items = new MarkupItems();
            items.Add(Line(-0.5f, 0, 0.5f, 0));
            var size = new Size(800, 600);
            Assert.True(items.SetSelecting(new RectangleF(-0.05f, -0.05f, 0.1f, 0.1f), false));
            Assert.True(items.SelectingToSelected());
            Assert.Equal(1, items.SelectedCount);
            // The start point (-0.5, 0) is at pixel (250, 300).
            Assert.NotNull(items.FindTracker(new Point(250, 300), size, false));
            // Pixel (400, 500) is level with the middle of the line but 200 pixels away from it,
            // far from both end trackers.
            Assert.Null(items.FindTracker(new Point(400, 500), size, false));
        }

        [Fact]
        public void DeletedItemComesBackWithUndoAndGoesWithRedo()
        {
            var items = new MarkupItems();
            items.Add(Line(-0.5f, 0, 0.5f, 0));
            var range = new RectangleF(-0.05f, -0.05f, 0.1f, 0.1f);
            items.SetSelecting(range, false);
            items.SelectingToSelected();
            items.RemoveSelected();
            Assert.False(items.SetSelecting(range, false));

            items.Undo();
            Assert.True(items.SetSelecting(range, false));
            // The successful probe marked the line as selecting, so the mark is cleared before the
            // redo.
            items.ResetSelecting();

            items.Redo();
            Assert.False(items.SetSelecting(range, false));
        }

        [Fact]
        public void MoveShiftsTheSelectedItemOnly()
        {
            var items = new MarkupItems();
            items.Add(Line(-0.5f, 0, 0.5f, 0));
            items.Add(Line(-0.5f, 0.5f, 0.5f, 0.5f));
            items.SetSelecting(new RectangleF(-0.05f, -0.05f, 0.1f, 0.1f), false);
            items.SelectingToSelected();
            // The move is bracketed by BackupSelected and FlushBackup. The selection is then
            // dropped so the probes below start with nothing selected.
            items.BackupSelected();
            items.Move(new SizeF(0, 0.25f));
            items.FlushBackup();
            items.ResetSelected();
            // The first line moved from y 0 to y 0.25; the second stayed at 0.5.
            Assert.False(items.SetSelecting(new RectangleF(-0.05f, -0.05f, 0.1f, 0.1f), false));
            Assert.True(items.SetSelecting(new RectangleF(-0.05f, 0.2f, 0.1f, 0.1f), false));
            items.ResetSelecting();
            // The probes are centred on y 0, 0.25 and 0.5 in turn: the first finds nothing, the
            // second finds the moved line, and the third finds the untouched one.
            Assert.True(items.SetSelecting(new RectangleF(-0.05f, 0.45f, 0.1f, 0.1f), false));
        }
    }
}
