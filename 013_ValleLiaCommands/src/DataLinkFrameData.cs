using System;
using System.Collections.Generic;
using System.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Controls;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;
using Color = System.Drawing.Color;

namespace ValleLia.Commands
{
    /// <summary>
    /// A frame over a block of cells of the data-link sheet view: the cell position (sheet, row,
    /// column), its size in cells and its colour. The range, item and area frames derive from it;
    /// a bare one is a trial copy of a frame, checked before the real frames are changed.
    /// </summary>
    public class DataLinkFrameData
    {
        public DataLinkSpreadsheetGearView View;
        public string ID;
        public int SheetIndex;
        public int Row;
        public int Column;
        public int Width;
        public int Height;
        public Color Color;

        /// <summary>Whether the frame may be moved with the mouse.</summary>
        public bool CanMove;
        /// <summary>While moving, the row (column) stays where it is.</summary>
        public bool FixRowOnCanMove;
        public bool FixColumnOnCanMove;
        /// <summary>While moving, the height (width) is kept.</summary>
        public bool FixHeightOnCanMove;
        public bool FixWidthOnCanMove;

        public DataLinkFrameData()
        {
        }

        public DataLinkFrameData(DataLinkSpreadsheetGearView view, string id, int sheetIndex, int row, int column, int width, int height, Color color)
        {
            this.View = view;
            this.ID = id;
            this.SheetIndex = sheetIndex;
            this.Row = row;
            this.Column = column;
            this.Width = width;
            this.Height = height;
            this.Color = color;
        }

        /// <summary>Whether the frame shares a cell with the block of cells given.</summary>
        public bool Intersected(int row, int column, int width, int height)
        {
            return this.Row < row + height && row < this.Row + this.Height
                && this.Column < column + width && column < this.Column + this.Width;
        }

        /// <summary>Whether the other frame covers the same cells (sheet, position and size).</summary>
        public bool EqualShape(DataLinkFrameData other)
        {
            return other != null && other.SheetIndex == this.SheetIndex && other.Row == this.Row
                && other.Column == this.Column && other.Width == this.Width && other.Height == this.Height;
        }

        /// <summary>Whether the frame may stand where it is now, given the trial frames that overlap it.</summary>
        public virtual bool MoveValid(DataLinkFrameData[] overrideFrames)
        {
            return overrideFrames != null;
        }

        public virtual bool ResizeValid(DataLinkFrameData[] overrideFrames)
        {
            return MoveValid(overrideFrames);
        }

        public virtual void MoveBegin(bool isFollowing)
        {
        }

        /// <summary>Ends a move: the deltas are applied unless it was cancelled, and not on a fixed axis.</summary>
        public virtual void MoveEnd(bool isCancel, bool isFollowing, int deltaRow, int deltaColumn)
        {
            if (isCancel)
                return;
            if (!this.FixRowOnCanMove)
                this.Row += deltaRow;
            if (!this.FixColumnOnCanMove)
                this.Column += deltaColumn;
        }

        /// <summary>The IDs of the frames that move together with this one; the frame itself is not listed.</summary>
        public virtual List<string> GetFrameIDsMoveWith()
        {
            return new List<string>();
        }

        /// <summary>
        /// The cells (x = column, y = row) that the frame may be moved within: the used chart area
        /// of the pane.
        /// </summary>
        public virtual Rectangle GetMoveableArea(IPane pane, bool isFollowMode, ValleLia.Tools.StringCollection frameIDs, int offsetRow, int offsetColumn)
        {
            return this.View.GetChartUsedRange(pane, false);
        }

        /// <summary>The top left and bottom right corners of the frame on the view, in pixels.</summary>
        public void ToPoint(RangeLocationFlags paneFlag, ref Point2D leftTop, ref Point2D rightBottom)
        {
            double x, y;
            this.View.RangeToLocation((double)this.Row, (double)this.Column, out x, out y, paneFlag);
            leftTop = new Point2D(x, y);
            this.View.RangeToLocation((double)(this.Row + this.Height), (double)(this.Column + this.Width), out x, out y, paneFlag);
            rightBottom = new Point2D(x, y);
        }

        /// <summary>Draws the frame's outline in its colour.</summary>
        public virtual void Draw(Graphics graphics, RangeLocationFlags paneFlag)
        {
            Point2D leftTop = default(Point2D);
            Point2D rightBottom = default(Point2D);
            ToPoint(paneFlag, ref leftTop, ref rightBottom);
            using (Pen pen = new Pen(this.Color, 2f))
            {
                graphics.DrawRectangle(pen, (float)leftTop.X, (float)leftTop.Y,
                    (float)(rightBottom.X - leftTop.X), (float)(rightBottom.Y - leftTop.Y));
            }
        }
    }
}
