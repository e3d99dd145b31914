/*
 * Lists one kind of item at a time in a grid: sound receiving points, outdoor units or walls. The
 * kind is picked through Mode, which empties the rows, rebuilds the columns and relabels the
 * panel. Callers fill the grid through the Add method that matches the current mode, and every add
 * or removal refreshes the count label. Grid handlers turn user actions into events: editing a
 * point's coordinates raises PointEdited, moving a single row raises RowMoved, and the delete
 * button removes the current row and then raises RowDeleted. Mode must be set before any Add call,
 * because the panel starts with no mode selected.
 */
namespace ValleLia.Commands.Facility
{
    using static Application;
    using ValleLia.Entities.Facility;
    using Forms.Controls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Math;
    using Entities;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using DataGridView = ValleLia.Forms.Controls.DataGridView;
    using Label = System.Windows.Forms.Label;

    public class NorleTiaCalcNoiseListPanel : UserControl, ICommandChildPanel
    {
        private Label nameLabel;
        private Label countLabel;
        private DataGridView itemDataGridView;
        private FlatButton searchDrawingButton;
        private FlatButton deleteButton;
        private FlatButton upButton;
        private FlatButton downButton;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Starts as DisplayMode.None, the enum default. It decides which columns exist, which Add
        /// method is allowed, and whether the parsing and value-changed handlers do anything.
        /// </summary>
        private DisplayMode currentMode;

        public NorleTiaCalcNoiseListPanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the base
            // control so the half-built child controls are released. On success the flag is set
            // and nothing is disposed.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl) this);
                this.Text = "一覧";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, the components container is released first, and the finally block
            // makes sure base disposal still runs if that throws. A finalizer-style call with
            // false skips managed cleanup entirely.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        private void DisposeComponents()
        {
            // A null container is skipped, so disposal works whether or not a container was ever
            // created.
            System.ComponentModel.Container container = this.components;
            if (container != null)
                ((System.IDisposable) container).Dispose();
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// Layout and text come from resources keyed by each control's name. The grid blocks user
        /// add, delete and resize, and uses single full-row selection, so CurrentCellAddress.Y
        /// always names exactly one row for the delete and move handling below. The up and down
        /// buttons are handed to the grid rather than given click handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (NorleTiaCalcNoiseListPanel));
            this.nameLabel = new Label();
            this.countLabel = new Label();
            this.itemDataGridView = new DataGridView();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.searchDrawingButton = new FlatButton();
            this.deleteButton = new FlatButton();
            ((System.ComponentModel.ISupportInitialize) this.itemDataGridView).BeginInit();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object) this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            componentResourceManager.ApplyResources((object) this.countLabel, "countLabel");
            this.countLabel.Name = "countLabel";
            this.itemDataGridView.AllowUserToAddRows = false;
            this.itemDataGridView.AllowUserToDeleteRows = false;
            this.itemDataGridView.AllowUserToResizeColumns = false;
            this.itemDataGridView.AllowUserToResizeRows = false;
            componentResourceManager.ApplyResources((object) this.itemDataGridView, "itemDataGridView");
            Color window = System.Drawing.SystemColors.Window;
            this.itemDataGridView.BackgroundColor = window;
            this.itemDataGridView.MultiSelect = false;
            this.itemDataGridView.Name = "itemDataGridView";
            this.itemDataGridView.RowHeadersVisible = false;
            this.itemDataGridView.RowsDownButton = this.downButton;
            this.itemDataGridView.RowsUpButton = this.upButton;
            this.itemDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.itemDataGridView.RowsMoveInserted += new DataGridViewRowsMoveInsertEventHandler(this.ItemDataGridView_RowsMoveInserted);
            this.itemDataGridView.RowsMoveStart += new DataGridViewRowsMoveStartEventHandler(this.ItemDataGridView_RowsMoveStart);
            this.itemDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.ItemDataGridView_CellFormatting);
            this.itemDataGridView.CellParsing += new DataGridViewCellParsingEventHandler(this.ItemDataGridView_CellParsing);
            this.itemDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.ItemDataGridView_CellValueChanged);
            this.itemDataGridView.SelectionChanged += new EventHandler(this.ItemDataGridView_SelectionChanged);
            componentResourceManager.ApplyResources((object) this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            componentResourceManager.ApplyResources((object) this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            componentResourceManager.ApplyResources((object) this.searchDrawingButton, "searchDrawingButton");
            this.searchDrawingButton.FlatStyle = false;
            this.searchDrawingButton.Name = "searchDrawingButton";
            this.searchDrawingButton.TextHorizontalAlignment = FlatButton.TextAlignment.Near;
            this.searchDrawingButton.ButtonClick += new EventHandler(this.SearchDrawingButton_ButtonClick);
            componentResourceManager.ApplyResources((object) this.deleteButton, "deleteButton");
            this.deleteButton.FlatStyle = false;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Near;
            this.deleteButton.ButtonClick += new EventHandler(this.DeleteButton_ButtonClick);
            componentResourceManager.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            FlatButton flatButton1 = this.downButton;
            this.Controls.Add((Control) flatButton1);
            FlatButton flatButton2 = this.upButton;
            this.Controls.Add((Control) flatButton2);
            FlatButton flatButton3 = this.deleteButton;
            this.Controls.Add((Control) flatButton3);
            FlatButton flatButton4 = this.searchDrawingButton;
            this.Controls.Add((Control) flatButton4);
            DataGridView dataGridView = this.itemDataGridView;
            this.Controls.Add((Control) dataGridView);
            Label label1 = this.countLabel;
            this.Controls.Add((Control) label1);
            Label label2 = this.nameLabel;
            this.Controls.Add((Control) label2);
            this.Name = "NorleTiaCalcNoiseListPanel";
            ((System.ComponentModel.ISupportInitialize) this.itemDataGridView).EndInit();
            this.ResumeLayout(false);
        }

        public DisplayMode Mode
        {
            get
            {
                return this.currentMode;
            }
            set
            {
                // Setting the same mode again returns early, so the rows that are already there
                // are kept.
                if (value == this.currentMode)
                    return;
                // currentMode is assigned before Clear so that the count label Clear refreshes
                // uses the new mode. For example, switching to Wall shows "0点", while switching to
                // None blanks the label.
                this.currentMode = value;
                this.Clear();
                this.ClearColumns();
                switch (value)
                {
                    case DisplayMode.SoundReceivingPoint:
                        this.InitPointColumns();
                        this.nameLabel.Text = "受音点";
                        this.searchDrawingButton.Visible = false;
                        break;
                    case DisplayMode.OutdoorUnit:
                        this.InitMachineColumns();
                        this.nameLabel.Text = "室外機";
                        // The search-drawing button is shown only in OutdoorUnit mode and is
                        // hidden in every other mode.
                        this.searchDrawingButton.Visible = true;
                        break;
                    case DisplayMode.Wall:
                        this.InitEntityColumns();
                        this.nameLabel.Text = "防音壁";
                        this.searchDrawingButton.Visible = false;
                        break;
                    // None, or any other value, leaves the grid with no columns at all.
                    default:
                        this.nameLabel.Text = "";
                        this.searchDrawingButton.Visible = false;
                        break;
                }
                GC.KeepAlive((object) this);
            }
        }

        public event EventHandler SearchDrawingButtonClicked;
        public event EventHandler<RowMovedEventArgs> RowMoved;
        public event EventHandler<RowDeletedEventArgs> RowDeleted;
        public event EventHandler<PointEditedEventArgs> PointEdited;

        /// <summary>
        /// Does nothing in this class. A derived class may override it, and the same holds for
        /// UpdateParameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        public void AddSoundReceivingPoint(ValleLia.Math.Point point)
        {
            if (this.currentMode != DisplayMode.SoundReceivingPoint)
                throw new InvalidOperationException();
            // The first cell is left null because the No. column text is generated during
            // formatting. X, Y and Z go into columns 1 to 3, which CellValueChanged reads back by
            // those exact indexes.
            this.itemDataGridView.Rows.Add(null, point.X, point.Y, point.Z);
            this.UpdateCountLabel();
        }

        public void AddOutdoorUnit(FacilityEntity entity)
        {
            if (this.currentMode != DisplayMode.OutdoorUnit)
                throw new InvalidOperationException();
            ValleLia.Math.Point basePoint = entity.BasePoint;
            ValleLia.Math.Point externalBasePoint = entity.ExternalBasePoint;
            // The Z shown is the sum of the external base Z and the base Z. For example, 10.0 and
            // 2.5 give 12.5.
            this.itemDataGridView.Rows.Add(null, entity.PartsCode, externalBasePoint.Z + basePoint.Z);
            this.UpdateCountLabel();
        }

        public void AddWall(Entity entity)
        {
            if (this.currentMode != DisplayMode.Wall)
                throw new InvalidOperationException();
            ValleLia.Math.Point basePoint = entity.BasePoint;
            ValleLia.Math.Point externalBasePoint = entity.ExternalBasePoint;
            double absoluteZ = externalBasePoint.Z + basePoint.Z;
            string Str;
            // External walls show their ID with a suffix, so ID 7 becomes "7 (外部)". Other walls
            // show the plain number.
            if (entity.IsExternal)
            {
                object[] objArray = new object[2] { (object) entity.ID, (object) "外部" };
                Str = string.Format("{0} ({1})", objArray);
            }
            else
            {
                uint id = entity.ID;
                Str = id.ToString();
            }
            // Cell order matches InitEntityColumns: No., Z, name, then ID.
            this.itemDataGridView.Rows.Add(null, absoluteZ, entity.Appellation, Str);
            this.UpdateCountLabel();
        }

        /// <summary>
        /// Does not raise RowDeleted; only the delete button path does. The index must refer to an
        /// existing row.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.itemDataGridView.Rows.RemoveAt(index);
            this.UpdateCountLabel();
        }

        public void Clear()
        {
            this.itemDataGridView.Rows.Clear();
            this.UpdateCountLabel();
        }

        /// <summary>
        /// The No. column is read-only with a fixed width of 30, scaled through DpiHelper. X, Y and
        /// Z share the rest of the width equally and are the only editable columns in any mode.
        /// </summary>
        private void InitPointColumns()
        {
            DataGridViewTextBoxColumn gridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn1.HeaderText = "No.";
            ((DataGridViewColumn) gridViewTextBoxColumn1).ReadOnly = true;
            gridViewTextBoxColumn1.Width = DpiHelper.ToDevice(30);
            gridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn1);
            DataGridViewTextBoxColumn gridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn2.HeaderText = "X";
            gridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            gridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn2);
            DataGridViewTextBoxColumn gridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn3.HeaderText = "Y";
            gridViewTextBoxColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            gridViewTextBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn3);
            DataGridViewTextBoxColumn gridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn4.HeaderText = "Z";
            gridViewTextBoxColumn4.SortMode = DataGridViewColumnSortMode.NotSortable;
            gridViewTextBoxColumn4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn4);
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// Every column is read-only. The fill weights of 150 and 50 give the part code three
        /// quarters of the remaining width and Z one quarter.
        /// </summary>
        private void InitMachineColumns()
        {
            DataGridViewTextBoxColumn gridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn1.HeaderText = "No.";
            ((DataGridViewColumn) gridViewTextBoxColumn1).ReadOnly = true;
            gridViewTextBoxColumn1.Width = DpiHelper.ToDevice(30);
            gridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn1);
            DataGridViewTextBoxColumn gridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn2.HeaderText = "機器番号";
            ((DataGridViewColumn) gridViewTextBoxColumn2).ReadOnly = true;
            gridViewTextBoxColumn2.FillWeight = 150f;
            gridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn2);
            DataGridViewTextBoxColumn gridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn3.HeaderText = "Z";
            ((DataGridViewColumn) gridViewTextBoxColumn3).ReadOnly = true;
            gridViewTextBoxColumn3.FillWeight = 50f;
            gridViewTextBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridViewTextBoxColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn3);
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// The fill weights 50, 100 and 50 give the name half of the remaining width, and Z and the
        /// ID a quarter each. Every column is read-only.
        /// </summary>
        private void InitEntityColumns()
        {
            DataGridViewTextBoxColumn gridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn1.HeaderText = "No.";
            ((DataGridViewColumn) gridViewTextBoxColumn1).ReadOnly = true;
            gridViewTextBoxColumn1.Width = DpiHelper.ToDevice(30);
            gridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn1);
            DataGridViewTextBoxColumn gridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn2.HeaderText = "Z";
            ((DataGridViewColumn) gridViewTextBoxColumn2).ReadOnly = true;
            gridViewTextBoxColumn2.FillWeight = 50f;
            gridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn2);
            DataGridViewTextBoxColumn gridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn3.HeaderText = "要素名";
            ((DataGridViewColumn) gridViewTextBoxColumn3).ReadOnly = true;
            gridViewTextBoxColumn3.FillWeight = 100f;
            gridViewTextBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridViewTextBoxColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn3);
            DataGridViewTextBoxColumn gridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            gridViewTextBoxColumn4.HeaderText = "要素ID";
            ((DataGridViewColumn) gridViewTextBoxColumn4).ReadOnly = true;
            gridViewTextBoxColumn4.FillWeight = 50f;
            gridViewTextBoxColumn4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridViewTextBoxColumn4.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add((DataGridViewColumn) gridViewTextBoxColumn4);
            GC.KeepAlive((object) this);
        }

        private void ClearColumns()
        {
            this.itemDataGridView.Columns.Clear();
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// All three modes use the same "n点" format with the current row count. None clears the
        /// label.
        /// </summary>
        private void UpdateCountLabel()
        {
            switch (this.currentMode)
            {
                case DisplayMode.SoundReceivingPoint:
                    this.countLabel.Text = string.Format("{0}点", (object) this.itemDataGridView.RowCount);
                    break;
                case DisplayMode.OutdoorUnit:
                    this.countLabel.Text = string.Format("{0}点", (object) this.itemDataGridView.RowCount);
                    break;
                case DisplayMode.Wall:
                    this.countLabel.Text = string.Format("{0}点", (object) this.itemDataGridView.RowCount);
                    break;
                default:
                    this.countLabel.Text = "";
                    break;
            }
            GC.KeepAlive((object) this);
        }

        private double ToDouble(object obj)
        {
            if (obj == null)
                return 0.0;
            if (obj.GetType() == typeof (double))
            {
                GC.KeepAlive((object) this);
                return (double) obj;
            }
            double Str = StringConvert.ToDouble(obj.ToString());
            GC.KeepAlive((object) this);
            return Str;
        }

        private void ItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            bool canDelete;
            // The current row index Y is negative when there is no current cell. In that case
            // delete is disabled; otherwise it is enabled.
            if (this.itemDataGridView.CurrentCellAddress.Y < 0)
            {
                int num1 = 0;
                canDelete = num1 != 0;
            }
            else
            {
                int num2 = 1;
                canDelete = num2 != 0;
            }
            this.deleteButton.Enabled = canDelete;
            GC.KeepAlive((object) this);
        }

        private void ItemDataGridView_CellFormatting(
          object sender,
          DataGridViewCellFormattingEventArgs e)
        {
            // Column 0 stores nothing; its text is the row index plus one. This keeps the
            // numbering correct after moves and deletions without rewriting any cells. Row index
            // -1, the header, is left alone.
            if (e.ColumnIndex != 0)
            {
                GC.KeepAlive((object) this);
            }
            else
            {
                if (e.RowIndex < 0)
                {
                    GC.KeepAlive((object) this);
                }
                else
                {
                    string Str = (e.RowIndex + 1).ToString();
                    e.Value = Str;
                    e.FormattingApplied = true;
                    GC.KeepAlive((object) this);
                }
            }
        }

        private void ItemDataGridView_CellParsing(
          object sender,
          DataGridViewCellParsingEventArgs e)
        {
            // Only point mode converts edits; in the other modes every column is read-only. Column
            // 0 is skipped.
            if (this.currentMode != DisplayMode.SoundReceivingPoint)
                return;
            if (e.ColumnIndex < 1)
            {
                GC.KeepAlive((object) this);
            }
            else
            {
                if (e.RowIndex < 0)
                {
                    GC.KeepAlive((object) this);
                }
                else
                {
                    object ds = e.Value;
                    e.Value = ds == null ? 0.0 : this.ToDouble(ds);
                    e.ParsingApplied = true;
                    GC.KeepAlive((object) this);
                }
            }
        }

        private void ItemDataGridView_CellValueChanged(
          object sender,
          DataGridViewCellEventArgs e)
        {
            if (this.currentMode != DisplayMode.SoundReceivingPoint)
                return;
            // Rebuilds the whole point from all three coordinate cells of the edited row. The
            // event therefore always carries the full X, Y, Z, not just the value that changed.
            this.PointEdited?.Invoke(this, new PointEditedEventArgs(e.RowIndex, new ValleLia.Math.Point(this.ToDouble(this.itemDataGridView[1, e.RowIndex].Value), this.ToDouble(this.itemDataGridView[2, e.RowIndex].Value), this.ToDouble(this.itemDataGridView[3, e.RowIndex].Value))));
            GC.KeepAlive((object) this);
        }

        private void ItemDataGridView_RowsMoveStart(
          object sender,
          DataGridViewRowsMoveStartEventArgs e)
        {
            // Moves of two or more rows are cancelled. RowsMoveInserted can therefore read only
            // the first entry of RowIndexes.
            if (e.RowIndexes.Length >= 2)
                e.Cancel = true;
            GC.KeepAlive((object) this);
        }

        private void ItemDataGridView_RowsMoveInserted(
          object sender,
          DataGridViewRowsMoveInsertEventArgs e)
        {
            // When the target index lies beyond the moved row, one is subtracted. For example, row
            // 1 with target 4 reports a new index of 3, while row 4 with target 1 reports 1. This
            // way NewIndex is the row's position after the move.
            int rowIndex = e.RowIndexes[0];
            this.RowMoved?.Invoke(this, new RowMovedEventArgs(rowIndex, rowIndex >= e.TargetRowIndex ? e.TargetRowIndex : e.TargetRowIndex - 1));
        }

        private void SearchDrawingButton_ButtonClick(object sender, EventArgs e)
        {
            // Only forwards the click; the panel itself does no searching.
            this.SearchDrawingButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        private void DeleteButton_ButtonClick(object sender, EventArgs e)
        {
            // With no current row, the click is ignored.
            int rowIndex = this.itemDataGridView.CurrentCellAddress.Y;
            if (rowIndex < 0)
            {
                GC.KeepAlive((object) this);
            }
            else
            {
                // The row is removed before the event is raised, so listeners see the grid already
                // updated but still get the row's old index.
                this.RemoveAt(rowIndex);
                this.RowDeleted?.Invoke(this, new RowDeletedEventArgs(rowIndex));
            }
        }

        /// <summary>
        /// Holds a single move as an immutable pair of row indexes.
        /// </summary>
        public class RowMovedEventArgs : EventArgs
        {
            private int oldIndex;
            private int newIndex;

            public RowMovedEventArgs(int oldIndex, int newIndex)
            {
                this.oldIndex = oldIndex;
                this.newIndex = newIndex;
            }

            public int OldIndex => this.oldIndex;

            public int NewIndex => this.newIndex;
        }

        public class RowDeletedEventArgs : EventArgs
        {
            private int index;

            public RowDeletedEventArgs(int index)
            {
                this.index = index;
            }

            public int Index => this.index;
        }

        /// <summary>
        /// Holds the edited row's index and its full rebuilt point.
        /// </summary>
        public class PointEditedEventArgs : EventArgs
        {
            private int index;
            private ValleLia.Math.Point point;

            public PointEditedEventArgs(int index, ValleLia.Math.Point point)
            {
                this.index = index;
                this.point = point;
            }

            public int Index => this.index;

            public ValleLia.Math.Point Point => this.point;
        }

        /// <summary>
        /// None is the default value and shows no columns, an empty title and an empty count.
        /// </summary>
        public enum DisplayMode
        {
            None,
            SoundReceivingPoint,
            OutdoorUnit,
            Wall,
        }
    }
}
