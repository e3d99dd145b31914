using System;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// The borders of a chart cell: its four edges and the two diagonals. The member names are the
    /// keys a cell style is read and written under and the names Excel import converts from.
    /// </summary>
    public enum ChartBorderType
    {
        Left,
        Right,
        Top,
        Bottom,
        Slash,
        BackSlash,
        Below = 6,
        SlashDown = 7,
        SlashUp = 8,
        Upper = 9,
    }

    /// <summary>
    /// How a chart cell spreads its text across the cell (stored by name in the cell style).
    /// </summary>
    public enum ChartAlignmentType
    {
        None,
        Left,
        Top,
        Distributed,
        JustifyDistributed,
        CenterAcrossSelection,
        DistributedIndent,
        // the name the chart format dialog uses
        Non = None
    }

    /// <summary>
    /// Where a point lies on a chart cell: inside it, on one of its edges or corners, or not on it.
    /// </summary>
    public enum CellSide
    {
        Non,
        Inside,
        Left,
        Right,
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        // the names the chart commands use
        InCell = Inside,
        None = Non,
        AirVolume = 10,
        Outside = 11,
    }

    /// <summary>
    /// Which grid lines of a chart a line move tracker moves.
    /// </summary>
    public enum LineMoveMode
    {
        Row,
        Column,
        Both,
        Diagonal = 3,
    }
}
