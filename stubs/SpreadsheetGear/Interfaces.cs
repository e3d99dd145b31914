// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System.Collections;
using System.IO;

namespace SpreadsheetGear
{
    /// <summary>A set of workbooks sharing one lock.</summary>
    public interface IWorkbookSet
    {
        IWorkbooks Workbooks { get; }
        int MaxRows { get; }
        int MaxColumns { get; }
        bool HasLock { get; }
        void GetLock();
        void ReleaseLock();
    }

    public interface IWorkbooks : IEnumerable
    {
        int Count { get; }
        IWorkbook this[int index] { get; }
        IWorkbook Add();
        IWorkbook Open(string fileName);
        IWorkbook OpenFromStream(Stream stream);
        IWorkbook OpenFromMemory(byte[] bytes);
    }

    public interface IWorkbook
    {
        IWorkbookSet WorkbookSet { get; }
        IWorksheets Worksheets { get; }
        ISheets Sheets { get; }
        IWorksheet ActiveWorksheet { get; }
        ISheet ActiveSheet { get; }
        INames Names { get; }
        IStyles Styles { get; }
        IWorkbookWindowInfo WindowInfo { get; }
        string FullName { get; }
        string Name { get; }
        FileFormat FileFormat { get; }
        bool ProtectStructure { get; set; }
        void Save();
        void SaveAs(string fileName, FileFormat fileFormat);
        byte[] SaveToMemory(FileFormat fileFormat);
        void SaveToStream(Stream stream, FileFormat fileFormat);
        void Close();
    }

    public interface IWorkbookWindowInfo
    {
        bool DisplayWorkbookTabs { get; set; }
    }

    public interface ISheet
    {
        string Name { get; set; }
        int Index { get; }
        SheetVisibility Visible { get; set; }
        IWorkbook Workbook { get; }
        void Select();
    }

    public interface ISheets : IEnumerable
    {
        int Count { get; }
        ISheet this[int index] { get; }
        ISheet this[string name] { get; }
    }

    public interface IWorksheets : IEnumerable
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
        IWorksheet Add();
    }

    public interface IWorksheet : ISheet
    {
        IRange Cells { get; }
        IRange UsedRange { get; }
        bool ProtectContents { get; set; }
        IWorksheetWindowInfo WindowInfo { get; }
        INames Names { get; }
        SpreadsheetGear.Shapes.IShapes Shapes { get; }
        ISheet CopyAfter(ISheet sheet);
        ISheet CopyBefore(ISheet sheet);
        void MoveAfter(ISheet sheet);
        void Delete();
    }

    public interface IRange : IEnumerable
    {
        IRange this[int row, int column] { get; }
        IRange this[int row, int column, int row2, int column2] { get; }
        IRange this[string address] { get; }
        IWorksheet Worksheet { get; }
        IWorkbookSet WorkbookSet { get; }
        IRange Cells { get; }
        IRange Rows { get; }
        IRange Columns { get; }
        IRange EntireRow { get; }
        IRange EntireColumn { get; }
        IRange MergeArea { get; }
        IRange EntireMergeArea { get; }
        IRange EndDown { get; }
        IRange EndRight { get; }
        int Row { get; }
        int Column { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        int Count { get; }
        int CellCount { get; }
        int AreaCount { get; }
        bool IsEntireRows { get; }
        bool IsEntireColumns { get; }
        string Address { get; }
        object Value { get; set; }
        string Text { get; }
        ValueType ValueType { get; }
        string NumberFormat { get; set; }
        HAlign HorizontalAlignment { get; set; }
        VAlign VerticalAlignment { get; set; }
        bool WrapText { get; set; }
        bool ShrinkToFit { get; set; }
        int Orientation { get; set; }
        bool Locked { get; set; }
        bool LockedDefined { get; }
        bool MergeCells { get; set; }
        bool MergeCellsDefined { get; }
        bool Hidden { get; set; }
        double Height { get; }
        double Width { get; }
        double RowHeight { get; set; }
        double ColumnWidth { get; set; }
        IFont Font { get; }
        IBorders Borders { get; }
        IInterior Interior { get; }
        IValidation Validation { get; }
        IFormatConditions FormatConditions { get; }
        IRange GetArea(int index);
        IRange Find(object what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase);
        void Sort(SortOrientation orientation, bool matchCase, SortKey[] keys);
        IRange Union(IRange range);
        IRange Intersect(IRange range);
        IRange Offset(int rowOffset, int columnOffset);
        void AutoFit();
        void Merge();
        void UnMerge();
        void Clear();
        void ClearContents();
        void Copy(IRange destination);
        void Insert();
        void Delete();
        void Select();
        void Activate();
    }

    public interface IFont
    {
        string Name { get; set; }
        double Size { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        UnderlineStyle Underline { get; set; }
        Color Color { get; set; }
    }

    public interface IBorders : IBorder
    {
        IBorder this[BordersIndex index] { get; }
    }

    public interface IBorder
    {
        LineStyle LineStyle { get; set; }
        BorderWeight Weight { get; set; }
        Color Color { get; set; }
    }

    public interface IInterior
    {
        Color Color { get; set; }
    }

    public interface INames : IEnumerable
    {
        int Count { get; }
        IName this[int index] { get; }
        IName this[string name] { get; }
        IName Add(string name, string refersTo);
    }

    public interface IName
    {
        string Name { get; }
        IRange RefersToRange { get; }
        void Delete();
    }

    public interface IStyles
    {
        IStyle this[string name] { get; }
        IStyle this[int index] { get; }
        int Count { get; }
    }

    public interface IStyle
    {
        string Name { get; }
        IFont Font { get; }
    }

    public interface IWorksheetWindowInfo
    {
        IRange ActiveCell { get; }
        IRange RangeSelection { get; }
        bool FreezePanes { get; set; }
        int SplitRows { get; set; }
        int SplitColumns { get; set; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
        bool DisplayHeadings { get; set; }
        double Zoom { get; set; }
        IPanes Panes { get; }
        double ColumnToPoints(double column);
        double RowToPoints(double row);
    }

    public interface IPanes : IEnumerable
    {
        int Count { get; }
        IPane this[int index] { get; }
    }

    public interface IPane
    {
        int Index { get; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
    }
}
