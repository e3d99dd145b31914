using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Controls;

namespace ValleLia.Commands
{
    /// <summary>
    /// Base of the trackers that resize a data-link frame by dragging one of its edges. The
    /// tracker holds the frame, the view and pane it lies in, and the cell under the mouse; the
    /// derived trackers work out the new size from these for each edge.
    /// </summary>
    public abstract class DataLinkTrackerBase
    {
        protected DataLinkFrameData frame;
        protected DataLinkSpreadsheetGearView view;
        protected IPane pane;
        /// <summary>The view that keeps the frames as they were before the drag.</summary>
        protected DataLinkSpreadsheetGearView control;
        /// <summary>The cell under the mouse.</summary>
        protected IRange mouseRange;

        protected DataLinkTrackerBase()
        {
        }

        protected DataLinkTrackerBase(DataLinkSpreadsheetGearView view, IPane pane, DataLinkFrameData frame)
        {
            this.view = view;
            this.control = view;
            this.pane = pane;
            this.frame = frame;
        }

        /// <summary>Drags the given edge to the cell under the mouse.</summary>
        public void Drag(IRange mouseRange, bool left, bool right, bool top, bool bottom, bool moveToLeft, bool moveToTop)
        {
            this.mouseRange = mouseRange;
            if (left) OnDragLeft(moveToLeft);
            if (right) OnDragRight(moveToLeft);
            if (top) OnDragTop(moveToTop);
            if (bottom) OnDragBottom(moveToTop);
        }

        protected abstract void OnDragLeft(bool moveToLeft);
        protected abstract void OnDragRight(bool moveToLeft);
        protected abstract void OnDragTop(bool moveToTop);
        protected abstract void OnDragBottom(bool moveToTop);
    }

    public partial class DataLinkSpreadsheetGearView
    {
        /// <summary>The frames as they stood when the current drag began, by frame ID.</summary>
        private readonly Dictionary<string, DataLinkFrameData> initFrames = new Dictionary<string, DataLinkFrameData>();

        /// <summary>Keeps a copy of the frame as it is before its first change in this drag.</summary>
        public void BackupInitFrame(DataLinkFrameData frame)
        {
            if (frame == null || this.initFrames.ContainsKey(frame.ID))
                return;
            this.initFrames[frame.ID] = new DataLinkFrameData(frame.View, frame.ID, frame.SheetIndex, frame.Row, frame.Column, frame.Width, frame.Height, frame.Color);
        }
    }
}
