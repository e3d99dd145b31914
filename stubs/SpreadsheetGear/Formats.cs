// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System.Collections.Generic;

namespace SpreadsheetGear
{
    /// <summary>Font of a range: reads the top-left cell, writes every cell.</summary>
    internal sealed class RangeFont : IFont
    {
        private readonly Range range;
        public RangeFont(Range range) { this.range = range; }

        public string Name { get { return range.FirstFormat.FontName; } set { foreach (CellFormat f in range.FormatsForWrite()) f.FontName = value; } }
        public double Size { get { return range.FirstFormat.FontSize; } set { foreach (CellFormat f in range.FormatsForWrite()) f.FontSize = value; } }
        public bool Bold { get { return range.FirstFormat.Bold; } set { foreach (CellFormat f in range.FormatsForWrite()) f.Bold = value; } }
        public bool Italic { get { return range.FirstFormat.Italic; } set { foreach (CellFormat f in range.FormatsForWrite()) f.Italic = value; } }
        public UnderlineStyle Underline { get { return range.FirstFormat.Underline; } set { foreach (CellFormat f in range.FormatsForWrite()) f.Underline = value; } }
        public Color Color { get { return range.FirstFormat.FontColor; } set { foreach (CellFormat f in range.FormatsForWrite()) f.FontColor = value; } }
    }

    internal sealed class RangeInterior : IInterior
    {
        private readonly Range range;
        public RangeInterior(Range range) { this.range = range; }

        public Color Color
        {
            get { return range.FirstFormat.Interior ?? Colors.White; }
            set { foreach (CellFormat f in range.FormatsForWrite()) f.Interior = value; }
        }
    }

    /// <summary>
    /// Borders of a range, or one of them. An edge applies to the cells along that edge of the range;
    /// the inside lines to the cells between; all borders together (no index) to every edge and inside line.
    /// </summary>
    internal sealed class RangeBorders : IBorders
    {
        private readonly Range range;
        private readonly BordersIndex? index;

        public RangeBorders(Range range, BordersIndex? index) { this.range = range; this.index = index; }

        public IBorder this[BordersIndex index] { get { return new RangeBorders(range, index); } }

        /// <summary>The cell lines this border stands for: (row, column, slot).</summary>
        private IEnumerable<KeyValuePair<Area, int>> Lines()
        {
            // Only the first area of the range gets or gives borders in this stub. SpreadsheetGear
            // formats every area of a multi-area range.
            Area a = range.Areas[0];
            BordersIndex[] indexes = index.HasValue ? new[] { index.Value }
                : new[] { BordersIndex.EdgeLeft, BordersIndex.EdgeTop, BordersIndex.EdgeBottom, BordersIndex.EdgeRight, BordersIndex.InsideVertical, BordersIndex.InsideHorizontal };
            foreach (BordersIndex i in indexes)
            {
                for (int r = a.Row; r <= a.LastRow; r++)
                {
                    for (int c = a.Column; c <= a.LastColumn; c++)
                    {
                        if (i == BordersIndex.EdgeLeft && c == a.Column) yield return Line(r, c, 0);
                        if (i == BordersIndex.EdgeTop && r == a.Row) yield return Line(r, c, 1);
                        if (i == BordersIndex.EdgeBottom && r == a.LastRow) yield return Line(r, c, 2);
                        if (i == BordersIndex.EdgeRight && c == a.LastColumn) yield return Line(r, c, 3);
                        if (i == BordersIndex.InsideVertical && c < a.LastColumn) yield return Line(r, c, 3);
                        if (i == BordersIndex.InsideHorizontal && r < a.LastRow) yield return Line(r, c, 2);
                    }
                }
            }
        }

        private static KeyValuePair<Area, int> Line(int row, int column, int slot) { return new KeyValuePair<Area, int>(new Area(row, column, 1, 1), slot); }

        private BorderLine FirstLine
        {
            get
            {
                foreach (KeyValuePair<Area, int> line in Lines())
                {
                    Cell cell = range.Sheet.GetCell(line.Key.Row, line.Key.Column, false);
                    return cell != null ? cell.Format.Borders[line.Value] : new BorderLine();
                }
                return new BorderLine();
            }
        }

        private IEnumerable<BorderLine> LinesForWrite()
        {
            foreach (KeyValuePair<Area, int> line in Lines()) yield return range.Sheet.GetCell(line.Key.Row, line.Key.Column, true).Format.Borders[line.Value];
        }

        public LineStyle LineStyle { get { return FirstLine.LineStyle; } set { foreach (BorderLine l in LinesForWrite()) l.LineStyle = value; } }
        public BorderWeight Weight { get { return FirstLine.Weight; } set { foreach (BorderLine l in LinesForWrite()) l.Weight = value; } }
        public Color Color { get { return FirstLine.Color; } set { foreach (BorderLine l in LinesForWrite()) l.Color = value; } }
    }
}
