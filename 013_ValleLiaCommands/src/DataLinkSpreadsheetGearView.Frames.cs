using System;
using System.Collections.Generic;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    public partial class DataLinkSpreadsheetGearView
    {
        /// <summary>What the mouse is doing on the view.</summary>
        public enum ModeType
        {
            None,
            MouseFree,
            FrameMove,
            ChangeFrameSize,
        }

        /// <summary>The mouse mode of the view; the moving and resizing modes carry the frame they act on.</summary>
        public class ActionMode
        {
            public readonly ModeType Type;

            public ActionMode(ModeType type)
            {
                this.Type = type;
            }
        }

        public class FrameMoveMode : ActionMode
        {
            /// <summary>The frame the mouse moves, and the cells the moving frames take up together.</summary>
            public string MovingFrameID;
            public Rectangle MaxRect;

            public FrameMoveMode(string movingFrameID, Rectangle maxRect) : base(ModeType.FrameMove)
            {
                this.MovingFrameID = movingFrameID;
                this.MaxRect = maxRect;
            }
        }

        public class ChangeFrameSizeMode : ActionMode
        {
            /// <summary>The frame being resized, and the cells it may grow to.</summary>
            public string FrameID;
            public Rectangle MaxRect;

            public ChangeFrameSizeMode(string frameID, Rectangle maxRect) : base(ModeType.ChangeFrameSize)
            {
                this.FrameID = frameID;
                this.MaxRect = maxRect;
            }
        }

        private ActionMode actionMode = new ActionMode(ModeType.MouseFree);
        private readonly DataLinkFrameList frameList = new DataLinkFrameList();

        public ActionMode Mode { get { return this.actionMode; } }

        /// <summary>The frames on the sheets of the view.</summary>
        public DataLinkFrameList FrameList { get { return this.frameList; } }

        /// <summary>
        /// Whether the entities are put out left to right (one column an entity) rather than top to
        /// bottom (one row an entity).
        /// </summary>
        public bool IsDirLeftRight { get; set; }
    }

    /// <summary>
    /// The frames of a data-link definition: the cell range frames ("CellRange.Main" and the sub
    /// ranges), the attribute and static item frames, and the area range and its group frame.
    /// </summary>
    public class DataLinkFrameList
    {
        private readonly List<DataLinkFrameData> frames = new List<DataLinkFrameData>();

        public DataLinkFrameData[] Frames { get { return this.frames.ToArray(); } }

        public int Count { get { return this.frames.Count; } }

        public void Add(DataLinkFrameData frame)
        {
            this.frames.Add(frame);
        }

        public bool Remove(DataLinkFrameData frame)
        {
            return this.frames.Remove(frame);
        }

        public DataLinkFrameData GetFrameData(string id)
        {
            return this.frames.Find(f => f.ID == id);
        }

        /// <summary>The frames of the sheet that share a cell with the block of cells given.</summary>
        public DataLinkFrameData[] GetFrameData(int sheetIndex, int row, int column, int width, int height)
        {
            return GetIntersectedFrameData(sheetIndex, row, column, width, height);
        }

        public DataLinkFrameData[] GetIntersectedFrameData(int sheetIndex, int row, int column, int width, int height)
        {
            return this.frames.FindAll(f => f.SheetIndex == sheetIndex && f.Intersected(row, column, width, height)).ToArray();
        }

        public DataLinkCellRangeFrame GetCellRangeFrame(string id)
        {
            return GetFrameData(id) as DataLinkCellRangeFrame;
        }

        public DataLinkCellRangeFrame GetMainCellRangeFrame()
        {
            return GetCellRangeFrame("CellRange.Main");
        }

        public bool IsExistMainCellRangeFrame()
        {
            return GetMainCellRangeFrame() != null;
        }

        /// <summary>The cell range frames other than the main one.</summary>
        public DataLinkCellRangeFrame[] GetSubCellRangeFrames()
        {
            List<DataLinkCellRangeFrame> list = new List<DataLinkCellRangeFrame>();
            foreach (DataLinkFrameData frame in this.frames)
            {
                DataLinkCellRangeFrame range = frame as DataLinkCellRangeFrame;
                if (range != null && range.ID != "CellRange.Main")
                    list.Add(range);
            }
            return list.ToArray();
        }

        /// <summary>Whether any frame other than a cell range frame lies in the main cell range.</summary>
        public bool IsExistFramesInCellRangeFrame()
        {
            DataLinkCellRangeFrame main = GetMainCellRangeFrame();
            if (main == null)
                return false;
            foreach (DataLinkFrameData frame in this.frames)
            {
                if (!(frame is DataLinkCellRangeFrame) && frame.SheetIndex == main.SheetIndex
                    && frame.Intersected(main.Row, main.Column, main.Width, main.Height))
                    return true;
            }
            return false;
        }

        public DataLinkAttrItemFrame[] AttrItemFrames
        {
            get { return this.frames.FindAll(f => f is DataLinkAttrItemFrame).ConvertAll(f => (DataLinkAttrItemFrame)f).ToArray(); }
        }

        public DataLinkStaticItemFrame[] StaticItemFrames
        {
            get { return this.frames.FindAll(f => f is DataLinkStaticItemFrame).ConvertAll(f => (DataLinkStaticItemFrame)f).ToArray(); }
        }

        public DataLinkAttrItemFrame GetAttrItemFrame(string id)
        {
            return GetFrameData(id) as DataLinkAttrItemFrame;
        }

        /// <summary>The attribute item frame of the property that lies in the main cell range.</summary>
        public DataLinkAttrItemFrame GetAttrItemInMainRangeFrame(string propertyID)
        {
            foreach (DataLinkAttrItemFrame frame in AttrItemFrames)
            {
                if (frame.PropertyID == propertyID && frame.InMainRange)
                    return frame;
            }
            return null;
        }

        public DataLinkAreaRangeFrame GetAreaRangeFrame()
        {
            return this.frames.Find(f => f.GetType() == typeof(DataLinkAreaRangeFrame)) as DataLinkAreaRangeFrame;
        }

        public DataLinkGroupForAreaRangeFrame GetGroupForAreaRangeFrame()
        {
            return this.frames.Find(f => f is DataLinkGroupForAreaRangeFrame) as DataLinkGroupForAreaRangeFrame;
        }

        /// <summary>Sets the tool tip of every attribute item frame of the property.</summary>
        public void SetAttrItemFramesToolTipText(string propertyID, string text)
        {
            foreach (DataLinkAttrItemFrame frame in AttrItemFrames)
            {
                if (frame.PropertyID == propertyID)
                    frame.ToolTipText = text;
            }
        }
    }
}
