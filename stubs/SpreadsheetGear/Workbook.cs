// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SpreadsheetGear
{
    internal sealed partial class Workbook : IWorkbook, IWorkbookWindowInfo
    {
        private readonly WorkbookSet set;
        internal readonly List<Worksheet> Sheets = new List<Worksheet>();
        internal readonly Names NameList;
        private readonly SheetCollection sheetCollection;
        internal int ActiveIndex;
        private string name;

        public Workbook(WorkbookSet set, string name)
        {
            this.set = set;
            this.name = name;
            NameList = new Names(this);
            sheetCollection = new SheetCollection(this);
            FileFormat = FileFormat.OpenXMLWorkbook;
        }

        public IWorkbookSet WorkbookSet { get { return set; } }
        public IWorksheets Worksheets { get { return sheetCollection; } }
        ISheets IWorkbook.Sheets { get { return sheetCollection; } }
        public IWorksheet ActiveWorksheet { get { return Sheets.Count == 0 ? null : Sheets[Math.Min(ActiveIndex, Sheets.Count - 1)]; } }
        public INames Names { get { return NameList; } }
        /// <summary>
        /// Each read builds a new Styles around a fresh CellFormat, so changes made through
        /// Styles[...].Font are not kept on the workbook, unlike SpreadsheetGear, where the Normal
        /// style belongs to the workbook and changes to it persist.
        /// </summary>
        public IStyles Styles { get { return new Styles(); } }
        public IWorkbookWindowInfo WindowInfo { get { return this; } }
        public bool DisplayWorkbookTabs { get; set; } = true;
        public string FullName { get; internal set; }
        public string Name { get { return FullName != null ? Path.GetFileName(FullName) : name; } }
        public FileFormat FileFormat { get; private set; }
        public bool ProtectStructure { get; set; }

        internal Worksheet AddWorksheet(string sheetName)
        {
            if (sheetName == null)
            {
                int number = Sheets.Count + 1;
                while (FindSheet("Sheet" + number) != null) number++;
                sheetName = "Sheet" + number;
            }
            Worksheet sheet = new Worksheet(this, sheetName);
            Sheets.Add(sheet);
            return sheet;
        }

        internal Worksheet FindSheet(string sheetName)
        {
            foreach (Worksheet sheet in Sheets)
            {
                if (string.Equals(sheet.Name, sheetName, StringComparison.OrdinalIgnoreCase)) return sheet;
            }
            return null;
        }

        public void Save()
        {
            if (FullName == null) throw new InvalidOperationException("The workbook has no file name.");
            SaveAs(FullName, FileFormat);
        }

        public void SaveAs(string fileName, FileFormat fileFormat)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveToStream(stream, fileFormat);
            }
            FullName = Path.GetFullPath(fileName);
            FileFormat = fileFormat;
        }

        public byte[] SaveToMemory(FileFormat fileFormat)
        {
            MemoryStream stream = new MemoryStream();
            SaveToStream(stream, fileFormat);
            return stream.ToArray();
        }

        public void Close()
        {
            ((Workbooks)set.Workbooks).List.Remove(this);
        }
    }

    /// <summary>The workbook's worksheets in tab order.</summary>
    internal sealed class SheetCollection : IWorksheets, ISheets
    {
        private readonly Workbook workbook;

        public SheetCollection(Workbook workbook) { this.workbook = workbook; }

        public int Count { get { return workbook.Sheets.Count; } }
        public IWorksheet this[int index] { get { return workbook.Sheets[index]; } }
        public IWorksheet this[string name] { get { return workbook.FindSheet(name); } }
        ISheet ISheets.this[int index] { get { return workbook.Sheets[index]; } }
        ISheet ISheets.this[string name] { get { return workbook.FindSheet(name); } }
        public IWorksheet Add() { return workbook.AddWorksheet(null); }
        public IEnumerator GetEnumerator() { return workbook.Sheets.GetEnumerator(); }
    }

    internal sealed class Styles : IStyles, IStyle
    {
        private readonly CellFormat normal = new CellFormat();

        public IStyle this[string name] { get { return this; } }
        public IStyle this[int index] { get { return this; } }
        /// <summary>A workbook here has one style, Normal.</summary>
        public int Count { get { return 1; } }
        public string Name { get { return "Normal"; } }
        public IFont Font { get { return new StyleFont(normal); } }

        /// <summary>The Normal style's font: the defaults new cells start with.</summary>
        private sealed class StyleFont : IFont
        {
            private readonly CellFormat format;
            public StyleFont(CellFormat format) { this.format = format; }
            public string Name { get { return format.FontName; } set { format.FontName = value; } }
            public double Size { get { return format.FontSize; } set { format.FontSize = value; } }
            public bool Bold { get { return format.Bold; } set { format.Bold = value; } }
            public bool Italic { get { return format.Italic; } set { format.Italic = value; } }
            public UnderlineStyle Underline { get { return format.Underline; } set { format.Underline = value; } }
            public Color Color { get { return format.FontColor; } set { format.FontColor = value; } }
        }
    }
}
