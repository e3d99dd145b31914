// SpreadsheetGear stand-in (not the vendor's library): a small spreadsheet engine written for this
// project from the calls its parts make. Workbooks, worksheets, cells, ranges, formats and merges
// live in memory; .xls/.xlsx files are read and written through NPOI (Workbook.Io.cs).
using System;
using System.Globalization;

namespace SpreadsheetGear
{
    public enum SheetVisibility { Visible, Hidden, VeryHidden }

    public enum FileFormat { Excel8, OpenXMLWorkbook, OpenXMLWorkbookMacroEnabled }

    public enum HAlign { General, Left, Center, Right, Fill, Justify, CenterAcrossSelection, Distributed }

    public enum VAlign { Top, Center, Bottom, Justify, Distributed }

    /// <summary>Kind of value a cell holds.</summary>
    public enum ValueType { Empty, Number, Text, Logical, Error }

    public enum BordersIndex { DiagonalDown, DiagonalUp, EdgeLeft, EdgeTop, EdgeBottom, EdgeRight, InsideVertical, InsideHorizontal }

    public enum BorderWeight { Hairline, Thin, Medium, Thick }

    /// <summary>Border line styles; the dotted ones carry the names the callers use.</summary>
    public enum LineStyle { None, Continuous, Continous = Continuous, Dash, Valvavan, DashValvavan, DashValvavanValvavan, SlantDashValvavan, Double }

    public enum UnderlineStyle { None, Single, Double, SingleAccounting, DoubleAccounting }

    /// <summary>An ARGB colour.</summary>
    public struct Color : IEquatable<Color>
    {
        public byte A, R, G, B;

        public static Color FromArgb(int a, int r, int g, int b) { return new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b }; }
        public static Color FromArgb(int r, int g, int b) { return FromArgb(255, r, g, b); }
        public static Color FromArgb(int argb) { return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF); }
        public int ToArgb() { return (A << 24) | (R << 16) | (G << 8) | B; }

        public bool Equals(Color other) { return ToArgb() == other.ToArgb(); }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return ToArgb(); }
        public static bool operator ==(Color a, Color b) { return a.Equals(b); }
        public static bool operator !=(Color a, Color b) { return !a.Equals(b); }
        public override string ToString() { return "#" + ToArgb().ToString("X8", CultureInfo.InvariantCulture); }
    }

    public static class Colors
    {
        public static readonly Color Black = Color.FromArgb(0, 0, 0);
        public static readonly Color White = Color.FromArgb(255, 255, 255);
        public static readonly Color Red = Color.FromArgb(255, 0, 0);
        public static readonly Color Blue = Color.FromArgb(0, 0, 255);
        public static readonly Color Transparent = Color.FromArgb(0, 255, 255, 255);
    }
}

namespace SpreadsheetGear
{
    public enum FindLookIn { Values, Formulas }
    public enum LookAt { Whole, Part }
    public enum SearchOrder { ByRows, ByColumns }
    public enum SearchDirection { Next, Previous }
    public enum SortOrientation { Rows, Columns }
    public enum SortOrder { Ascending, Descending }
    public enum SortDataOption { Normal, TextAsNumbers }

    /// <summary>A key of a sort: the column (or row) within the range, the order, how text is compared.</summary>
    public class SortKey
    {
        public SortKey(int key, SortOrder order, SortDataOption dataOption) { Key = key; Order = order; DataOption = dataOption; }

        public int Key { get; private set; }
        public SortOrder Order { get; private set; }
        public SortDataOption DataOption { get; private set; }
    }
}
