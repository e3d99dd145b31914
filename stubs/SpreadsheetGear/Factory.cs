// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SpreadsheetGear
{
    /// <summary>Creates workbook sets and workbooks.</summary>
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet() { return new WorkbookSet(); }
        /// <summary>
        /// Both culture overloads ignore the culture in this stub. SpreadsheetGear uses that
        /// culture for the workbook set's parsing and formatting.
        /// </summary>
        public static IWorkbookSet GetWorkbookSet(CultureInfo culture) { return new WorkbookSet(); }
        public static IWorkbook GetWorkbook() { return new WorkbookSet().Workbooks.Add(); }
        public static IWorkbook GetWorkbook(CultureInfo culture) { return GetWorkbook(); }
        public static IWorkbook GetWorkbook(string fileName) { return new WorkbookSet().Workbooks.Open(fileName); }
        public static IWorkbook GetWorkbook(string fileName, CultureInfo culture) { return GetWorkbook(fileName); }
    }

    /// <summary>Sheet size, as in Excel 2007 and later.</summary>
    internal static class Limits
    {
        internal const int Rows = 1048576;
        internal const int Columns = 16384;
    }

    internal sealed class WorkbookSet : IWorkbookSet
    {
        private readonly Workbooks workbooks;
        private readonly object gate = new object();

        public WorkbookSet() { workbooks = new Workbooks(this); }

        public IWorkbooks Workbooks { get { return workbooks; } }
        public int MaxRows { get { return Limits.Rows; } }
        public int MaxColumns { get { return Limits.Columns; } }
        /// <summary>True while the calling thread holds the lock.</summary>
        public bool HasLock { get { return Monitor.IsEntered(gate); } }
        public void GetLock() { Monitor.Enter(gate); }
        public void ReleaseLock() { Monitor.Exit(gate); }
    }

    internal sealed class Workbooks : IWorkbooks
    {
        private readonly WorkbookSet set;
        internal readonly List<Workbook> List = new List<Workbook>();

        public Workbooks(WorkbookSet set) { this.set = set; }

        public int Count { get { return List.Count; } }
        public IWorkbook this[int index] { get { return List[index]; } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        private Workbook Register(Workbook workbook) { List.Add(workbook); return workbook; }

        /// <summary>A new workbook with one empty sheet, "Sheet1".</summary>
        public IWorkbook Add()
        {
            Workbook workbook = new Workbook(set, "Book" + (List.Count + 1));
            workbook.AddWorksheet(null);
            return Register(workbook);
        }

        public IWorkbook Open(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Workbook workbook = Workbook.Load(set, stream, Path.GetFileName(fileName));
                workbook.FullName = Path.GetFullPath(fileName);
                return Register(workbook);
            }
        }

        public IWorkbook OpenFromStream(Stream stream) { return Register(Workbook.Load(set, stream, "Book" + (List.Count + 1))); }

        public IWorkbook OpenFromMemory(byte[] bytes) { return OpenFromStream(new MemoryStream(bytes, false)); }
    }
}
