// Plain stand-in for SpreadsheetGear's workbook view control: it holds the workbook, the settings
// and the events the parts use, and draws nothing of the sheet itself.
using System;
using System.Windows.Forms;

namespace SpreadsheetGear.Windows.Forms
{
    /// <summary>The formula bar a view can be tied to.</summary>
    public class FormulaBar : Control
    {
    }

    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(IRange rangeSelection) { RangeSelection = rangeSelection; }
        public IRange RangeSelection { get; private set; }
    }

    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public class ShowErrorEventArgs : EventArgs
    {
        public ShowErrorEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void ShowErrorEventHandler(object sender, ShowErrorEventArgs e);

    public class CellBeginEditEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ShapeActionEventArgs : EventArgs
    {
    }

    public class ShapeSelectionChangingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public partial class WorkbookView : Control
    {
        private IWorkbook activeWorkbook;

        /// <summary>The workbook shown; a new empty one until another is set.</summary>
        public IWorkbook ActiveWorkbook
        {
            get { if (activeWorkbook == null) SetActiveWorkbook(Factory.GetWorkbook()); return activeWorkbook; }
            set { SetActiveWorkbook(value); }
        }

        public string DisplayReference { get; set; }
        public FormulaBar FormulaBar { get; set; }
        public string WorkbookSetState { get; set; }
        public bool HollowSelection { get; set; }
        public bool AllowChartExplorer { get; set; }
        public bool AllowEditCommands { get; set; }
        public bool AllowRangeExplorer { get; set; }
        public bool AllowShapeExplorer { get; set; }
        public bool AllowWorkbookDesigner { get; set; }
        public bool AllowWorkbookExplorer { get; set; }

        public event RangeSelectionChangedEventHandler RangeSelectionChanged;
        public event ShowErrorEventHandler ShowError;

        public void GetLock() { ActiveWorkbook.WorkbookSet.GetLock(); }
        public void ReleaseLock() { ActiveWorkbook.WorkbookSet.ReleaseLock(); }

        protected virtual void OnRangeSelectionChanged(RangeSelectionChangedEventArgs e) { RangeSelectionChanged?.Invoke(this, e); }
        protected virtual void OnShowError(ShowErrorEventArgs e) { ShowError?.Invoke(this, e); }
        /// <summary>
        /// These three methods are empty and the stub declares no CellBeginEdit, ShapeAction or
        /// ShapeSelectionChanging events, while SpreadsheetGear's WorkbookView raises the matching
        /// events from them.
        /// </summary>
        protected virtual void OnCellBeginEdit(CellBeginEditEventArgs e) { }
        protected virtual void OnShapeAction(ShapeActionEventArgs e) { }
        protected virtual void OnShapeSelectionChanging(ShapeSelectionChangingEventArgs e) { }
    }
}
