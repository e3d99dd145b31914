using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Tools;
using PropertyInfo = ValleLia.Tools.PropertyInfo;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia.Commands
{
    /// <summary>Asks which cursor the mouse shows over the cell: a handler sets CursorName and Result.</summary>
    public class DataLinkSpreadsheetGearViewMouseCursorArgs : EventArgs
    {
        public DataLinkSpreadsheetGearViewMouseCursorArgs(IRange cellRange)
        {
            this.CellRange = cellRange;
        }

        public IRange CellRange { get; private set; }
        /// <summary>The name of a cursor of System.Windows.Forms.Cursors, such as "Arrow".</summary>
        public string CursorName { get; set; }
        /// <summary>Whether the handler chose the cursor.</summary>
        public bool Result { get; set; }
    }

    /// <summary>Asks the tool tip of the highlighted items under the mouse.</summary>
    public class DataLinkSpreadsheetGearViewRubberColorToolTipArgs : EventArgs
    {
        public DataLinkSpreadsheetGearViewRubberColorToolTipArgs(DataLinkRubberColor.Item[] items)
        {
            this.Items = items;
        }

        public DataLinkRubberColor.Item[] Items { get; private set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// What the preview of a data link uses of the view: the highlighted cells (RubberColor),
    /// their tool tips and the cursor over a cell, asked from the owner by events, and drawing
    /// held back while many cells change.
    /// </summary>
    public partial class DataLinkSpreadsheetGearView
    {
        private DataLinkRubberColor rubberColor;
        private int updateCount;

        public event EventHandler<DataLinkSpreadsheetGearViewMouseCursorArgs> MouseCursorChanging;
        public event EventHandler<DataLinkSpreadsheetGearViewRubberColorToolTipArgs> RubberColorToolTipRequest;

        /// <summary>The cells highlighted on the view.</summary>
        public DataLinkRubberColor RubberColor
        {
            get { return this.rubberColor ?? (this.rubberColor = new DataLinkRubberColor(this)); }
        }

        /// <summary>Holds back drawing until the matching EndUpdate.</summary>
        public void BeginUpdate()
        {
            this.updateCount++;
        }

        public void EndUpdate()
        {
            if (this.updateCount > 0 && --this.updateCount == 0)
                this.Invalidate();
        }

        /// <summary>The name the value list gives the property, else its property name, else the ID.</summary>
        public string GetToolTipPropertyName(string propertyID)
        {
            ValueList valueList = Application.ValueLists[this.ValueListID];
            if (valueList != null && valueList.ContainsName(propertyID))
                return valueList.get_ValueOfName(propertyID);
            PropertyInfo info = Application.PropertyInfos.FindInfo(propertyID);
            return info != null && !string.IsNullOrEmpty(info.Name) ? info.Name : propertyID;
        }

        /// <summary>The cells of the range, a merged block counted once as the whole block.</summary>
        public IRange[] GetCellsByMergeCell(IRange range)
        {
            List<IRange> cells = new List<IRange>();
            if (range == null)
                return cells.ToArray();
            HashSet<long> seen = new HashSet<long>();
            for (int row = 0; row < range.RowCount; row++)
            {
                for (int column = 0; column < range.ColumnCount; column++)
                {
                    IRange cell = range[row, column];
                    IRange block = cell.MergeCells ? cell.MergeArea : cell;
                    if (seen.Add(((long)block.Row << 20) | (uint)block.Column))
                        cells.Add(block);
                }
            }
            return cells.ToArray();
        }

        private string RequestRubberColorToolTip(IRange cell)
        {
            DataLinkRubberColor.Item[] items = this.RubberColor.GetItems(cell.Row, cell.Column);
            if (items.Length == 0 || this.RubberColorToolTipRequest == null)
                return null;
            DataLinkSpreadsheetGearViewRubberColorToolTipArgs args = new DataLinkSpreadsheetGearViewRubberColorToolTipArgs(items);
            this.RubberColorToolTipRequest(this, args);
            return string.IsNullOrEmpty(args.Text) ? null : args.Text;
        }

        /// <summary>The cursor the owner chooses for the cell; the view's own otherwise.</summary>
        private void ChangeMouseCursor(IRange cell)
        {
            if (this.MouseCursorChanging == null)
                return;
            DataLinkSpreadsheetGearViewMouseCursorArgs args = new DataLinkSpreadsheetGearViewMouseCursorArgs(cell);
            this.MouseCursorChanging(this, args);
            System.Reflection.PropertyInfo property = args.Result && !string.IsNullOrEmpty(args.CursorName) ? typeof(Cursors).GetProperty(args.CursorName, BindingFlags.Public | BindingFlags.Static) : null;
            this.Cursor = property != null ? (Cursor)property.GetValue(null, null) : Cursors.Default;
        }
    }
}
