/*
 * Edits the route list of one electric wire in a grid whose rows alternate: odd rows are routes,
 * each holding either a facility entity or a start/end point pair, and the even rows between them
 * carry only an installation method. Row 0 is the start, and the grid's new-row placeholder is
 * last. Every edit changes the dialog's own copy of the wire and the matching grid row together,
 * so row i always shows virtualWire[i]. The owner must set ConstructDivisionSetting before
 * VirtualWire, because filling the grid looks up installation method names. Picking in the drawing
 * is requested by closing with DialogResult.Retry and CurrentAction set, while Escape or Close
 * returns OK.
 */
#region Using syntax

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

#endregion Using syntax

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// Dialog for more detail settings of wire routes
    /// </summary>
    public class ElectricWireManagementRouteDialog : System.Windows.Forms.Form
    {
        #region Controls

        /// <summary>
        /// Holds one row per wire route plus the placeholder row; its three columns are created in
        /// InitializeDataGridView, not in InitializeComponent.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonInsert;
        /// <summary>
        /// The arrow buttons are FlatButtons, so their handlers are attached to ButtonClick rather
        /// than Click.
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton buttonDown;
        private ValleLia.Forms.Controls.FlatButton buttonUp;
        private System.ComponentModel.Container components;

        #endregion Controls

        /// <summary> The application's settings, where the dialog keeps its size and column widths</summary>
        private static ValleLia.Tools.SettingsProvider ApplicationParameters => ValleLia.Application.Parameters;

        /// <summary> Number column index on the data grid view</summary>
        private const int NumberColumnIndex = 0;

        /// <summary> Construct column index on the data grid view</summary>
        private const int ConstrColumnIndex = 1;

        /// <summary> Route column index on the data grid view</summary>
        private const int RouteColumnIndex = 2;


        #region Private variables

        /// <summary>
        /// Electric wire management command
        /// </summary>
        private ElectricWireManagement command;

        /// <summary>
        /// Editable virtual electric wire
        /// </summary>
        private Tools.IEditableVirtualElectricWire virtualWire;

        /// <summary>
        /// Copy area : Row index
        /// </summary>
        private int copyAreaRowIndex;

        /// <summary>
        /// Copy area : Row count
        /// </summary>
        private int copyAreaRowCount;

        /// <summary>
        /// Copy area : Column index
        /// </summary>
        private int copyAreaColumnIndex;

        /// <summary>
        /// Copy area : Column count
        /// </summary>
        private int copyAreaColumnCount;

        /// <summary>
        /// Action
        /// </summary>
        private ElectricWireManagementDialogAction action;

        /// <summary>
        /// Construct division setting
        /// </summary>
        private Tools.ConstructDivisionSetting constructDivisionSetting;

        #endregion Private variables

        //===========================================================================================
        #region Constuctor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ElectricWireManagementRouteDialog(ElectricWireManagement ownerCommand)
        {
            // All four copy-area fields at -1 mean nothing is copied; PasteCell tests
            // copyAreaRowIndex and ClearCopy(int, int) tests copyAreaRowCount for this state.
            this.command = ownerCommand;
            this.copyAreaRowIndex = -1;
            this.copyAreaRowCount = -1;
            this.copyAreaColumnIndex = -1;
            this.copyAreaColumnCount = -1;

            // The designer setup must run first so the controls exist. The border is then switched
            // from the designer's None to Sizable, and the size reached after the DPI font setup
            // becomes the minimum, so the window can't be shrunk below its laid-out size.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimumSize = this.Size;
            // Columns are added only after the designer has created the grid, and the widths saved
            // by OnClosed are restored as part of this step.
            InitializeDataGridView();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Dispose managed resources</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not when called from
            // a finalizer.
            if(disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Constuctor/Destructor

        //===========================================================================================
        #region Windows Form Designer generated code

        /// <summary>
        /// Initialize component
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireManagementRouteDialog));
            this.buttonClose = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonInsert = new System.Windows.Forms.Button();
            this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.DisableSpecifiedColumns;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler(this.dataGridView_DragAutoFill);
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.SelectionChanged += new EventHandler(this.dataGridView_SelectionChanged);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonInsert
            // 
            resources.ApplyResources(this.buttonInsert, "buttonInsert");
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.UseVisualStyleBackColor = true;
            this.buttonInsert.Click += new System.EventHandler(this.buttonInsert_Click);
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.ButtonImageKey = "ArrowDown";
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.ShowImage = true;
            this.buttonDown.ShowText = false;
            this.buttonDown.ButtonClick += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.ButtonImageKey = "ArrowUp";
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.ShowImage = true;
            this.buttonUp.ShowText = false;
            this.buttonUp.ButtonClick += new System.EventHandler(this.buttonUp_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ElectricWireManagementRouteDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code

        #region Public properties

        /// <summary>
        /// Action
        /// </summary>
        public ElectricWireManagementDialogAction CurrentAction
        {
            get { return this.action; }
            set { this.action = value; }
        }

        /// <summary>
        /// Construct division setting
        /// </summary>
        public Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get { return constructDivisionSetting; }
            set { constructDivisionSetting = value; }
        }

        /// <summary>
        /// Virtual electric wire
        /// </summary>
        public Tools.IEditableVirtualElectricWire VirtualWire
        {
            // Both directions go through Clone, so the dialog edits its own instance and each read
            // hands the caller a separate one holding the edits made so far.
            get { return this.virtualWire.Clone(); }
            set
            {
                // Assigning rebuilds every grid row from the clone and resets the copy area; the
                // name lookups it does need ConstructDivisionSetting to be set already.
                this.virtualWire = value.Clone();
                UpdateDataGridView();
            }
        }

        /// <summary>
        /// Selected index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Yields -1 when the grid has no current row; otherwise the row index, which is
                // also the route index in the wire.
                DataGridViewRow currentRow = this.dataGridView.CurrentRow;
                if(currentRow == null) return -1;
                return currentRow.Index;
            }
        }
        #endregion Public properties

        #region Override methods

        /// <summary>
        /// Shown event
        /// </summary>
        /// <param name="e">Event argument</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Each showing starts with no pending pick request, so an action set before an earlier
            // Retry close doesn't carry over.
            this.CurrentAction = ElectricWireManagementDialogAction.None;
        }

        /// <summary>
        /// Closed event
        /// </summary>
        /// <param name="e">Event argument</param>
        protected override void OnClosed(EventArgs e)
        {
            // These keys must match the ones read in InitializeDataGridViewColumnWidths; the route
            // column width isn't saved because it fills the remaining width.
            const string RootKey = "Cmd.Electric.ElectricWireManagementRouteDialog.";
            const string WidthKey = RootKey + "Width";
            const string HeightKey = RootKey + "Height";
            const string ColumnWidthNumberKey = RootKey + "ColumnWidth.Number";
            const string ColumnWidthConstrKey = RootKey + "ColumnWidth.Constr";

            // Size and the two fixed column widths are written on every close, whichever result
            // the dialog closed with.
            ApplicationParameters.set_Int32(WidthKey, this.Width);
            ApplicationParameters.set_Int32(HeightKey, this.Height);
            ApplicationParameters.set_Int32(ColumnWidthNumberKey, this.dataGridView.Columns[NumberColumnIndex].Width);
            ApplicationParameters.set_Int32(ColumnWidthConstrKey, this.dataGridView.Columns[ConstrColumnIndex].Width);
        }

        /// <summary>
        /// Key down event
        /// </summary>
        /// <param name="e">Event argument</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview is on, so these shortcuts reach the form even while the grid has focus.
            // Escape closes with OK, the same result as the Close button.
            if(e.KeyCode == Keys.Escape)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
                e.Handled = true;
            }
            else if(e.KeyCode == Keys.Insert)
            {
                InsertRow();
                e.Handled = true;
            }
            else if(e.KeyCode == Keys.Delete)
            {
                // Ctrl+Delete removes whole route pairs through DeleteRow; plain Delete only
                // empties the selected installation method and route cells.
                if(e.Control)
                    DeleteRow();
                else
                    ClearCell();
                e.Handled = true;
            }
            else if(e.Control)
            {
                // Ctrl+C records the selected area, and Ctrl+V pastes installation methods into
                // the current selection.
                if(e.KeyCode == Keys.C)
                {
                    CopyCell();
                    e.Handled = true;
                }
                else if(e.KeyCode == Keys.V)
                {
                    PasteCell();
                    e.Handled = true;
                }
            }

            // The base call still runs for handled keys, so KeyDown handlers attached to the form
            // keep receiving them.
            base.OnKeyDown(e);
        }
        #endregion Override methods

        #region DataGridView events

        /// <summary>
        /// Selection changed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Button states depend on which rows are selected, so they are recomputed on every
            // selection change.
            UpdateButtonEnable();
        }

        /// <summary>
        /// Drag auto fill event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void dataGridView_DragAutoFill(object sender, DataGridViewDragAutoFillEventArgs e)
        {
            // Up fills upward from the selection's top row, and Down fills downward from its
            // bottom row, with e.Count rows filled beyond the selection. For example, rows 3 to 4
            // dragged down by 2 copy row 4's method into rows 5 and 6. Each column is passed to
            // AutoFill, which acts only on the installation method column.
            if(e.Direction == DataGridViewDragAutoFillDirection.Up)
            {
                for(int i = e.ColumnIndex; i < e.ColumnIndex + e.ColumnCount; i++)
                {
                    AutoFill(i, e.RowIndex, e.Count, false);
                }
            }
            else if(e.Direction == DataGridViewDragAutoFillDirection.Down)
            {
                for(int i = e.ColumnIndex; i < e.ColumnIndex + e.ColumnCount; i++)
                {
                    AutoFill(i, e.RowIndex + e.RowCount - 1, e.Count, true);
                }
            }
        }

        /// <summary>
        /// CellFormattingイベント
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the route column (index 2) of even rows is shaded; these are the separator rows
            // whose route cells CellIndividualAttribute makes read-only.
            if(e.ColumnIndex != 2)
                return;

            if((e.RowIndex % 2) != 0)
                return;

            Color backColor = System.Drawing.SystemColors.ControlDark;
            e.CellStyle.BackColor = backColor;
        }
        #endregion DataGridView events

        #region Button events

        /// <summary>
        /// Insert button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void buttonInsert_Click(object sender, EventArgs e)
        {
            // The button follows the same path as the Insert key.
            InsertRow();
        }

        /// <summary>
        /// Delete button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // The button follows the same path as Ctrl+Delete.
            DeleteRow();
        }

        /// <summary>
        /// Up button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void buttonUp_Click(object sender, EventArgs e)
        {
            // Only a single selected route (odd) row can move up, and it needs a route above it.
            // Row 1 is the first route, so the lowest row that can move is 3.
            IList<int> indices = GetRowIndices(this.dataGridView.SelectedCells);
            if(indices.Count != 1) return;
            if(indices[0] % 2 == 0) return;
            if(indices[0] < 3) return;

            // The wire swaps the two routes, then the grid is rearranged to match. The route row
            // two above and the separator between them are removed and reinserted, so prev, sep,
            // cur becomes cur, sep, prev. With row 3 selected, rows 1, 2, 3 become old 3, 2, old
            // 1.
            this.virtualWire.SwapRoute(indices[0], indices[0] - 2);
            DataGridViewRow row1 = this.dataGridView.Rows[indices[0] - 1];
            DataGridViewRow row2 = this.dataGridView.Rows[indices[0] - 2];
            // Removing index - 1 before index - 2 keeps index - 2 valid; after both removals the
            // selected row sits at index - 2.
            this.dataGridView.Rows.RemoveAt(indices[0] - 1);
            this.dataGridView.Rows.RemoveAt(indices[0] - 2);
            this.dataGridView.Rows.Insert(indices[0] - 1, row1);
            this.dataGridView.Rows.Insert(indices[0], row2);
            // Moved rows still carry their old number text, so the numbering is rewritten.
            UpdateDataGridViewNumber();
            UpdateButtonEnable();
        }

        /// <summary>
        /// Down button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void buttonDown_Click(object sender, EventArgs e)
        {
            // Only a single route row that isn't the last route can move down. With RouteCount 5
            // (rows 0 to 4), row 1 may move, but row 3 may not, since 3 > 5 - 3.
            IList<int> indices = GetRowIndices(this.dataGridView.SelectedCells);
            if(indices.Count != 1) return;
            if(indices[0] % 2 == 0) return;
            if(indices[0] > this.virtualWire.RouteCount - 3) return;

            // Rows index + 2 and index + 1 are removed highest first and reinserted at the
            // selected row's position, turning cur, sep, next into next, sep, cur.
            this.virtualWire.SwapRoute(indices[0], indices[0] + 2);
            DataGridViewRow row1 = this.dataGridView.Rows[indices[0] + 2];
            DataGridViewRow row2 = this.dataGridView.Rows[indices[0] + 1];
            this.dataGridView.Rows.RemoveAt(indices[0] + 2);
            this.dataGridView.Rows.RemoveAt(indices[0] + 1);
            this.dataGridView.Rows.Insert(indices[0], row1);
            this.dataGridView.Rows.Insert(indices[0] + 1, row2);
            UpdateDataGridViewNumber();
            UpdateButtonEnable();
        }
        #endregion Button events

        #region Private methods

        /// <summary>
        /// Initialize data grid view
        /// </summary>
        private void InitializeDataGridView()
        {
            // The number column is a read-only display and is excluded from drag auto fill; its
            // text is written only by UpdateDataGridViewNumber.
            DataGridViewTextBoxColumn numberColumn = new DataGridViewTextBoxColumn();
            numberColumn.Name = "Number";
            numberColumn.HeaderText = "No.";
            numberColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            numberColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            numberColumn.ReadOnly = true;
            this.dataGridView.Columns.Add(numberColumn);
            this.dataGridView.DragAutoFillDisableColumns.Add(numberColumn);

            // Installation method cells are read-only and change only through the drop-down
            // button, which opens the list in DropDownConstructDivision. This column isn't added
            // to the disabled list, so drag auto fill acts on it.
            DataGridViewCustomTextColumn constructColumn = new DataGridViewCustomTextColumn();
            constructColumn.Name = "Constr";
            constructColumn.HeaderText = "Installation method";
            constructColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            constructColumn.ReadOnly = true;
            constructColumn.ShowDropDownButton = true;
            constructColumn.DropDownButtonClicked += this.DropDownConstructDivision;
            this.dataGridView.Columns.Add(constructColumn);

            // Route cells are also read-only. The dropper image button requests an entity pick and
            // the + text button requests a point pick, and both close the dialog. Separator rows
            // are made read-only per cell in CellIndividualAttribute.
            DataGridViewCustomTextColumn routeColumn = new DataGridViewCustomTextColumn();
            routeColumn.Name = "Route";
            routeColumn.HeaderText = "Route";
            routeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            routeColumn.ReadOnly = true;
            routeColumn.ShowImageButton = true;
            routeColumn.ShowTextButton = true;
            routeColumn.ButtonImageKey = "Dropper";
            routeColumn.ButtonText = "+";
            routeColumn.ImageButtonClicked += this.SelectEntity;
            routeColumn.TextButtonClicked += this.SelectPoint;
            routeColumn.CellIndividualAttribute += this.CellIndividualAttribute;
            this.dataGridView.Columns.Add(routeColumn);
            this.dataGridView.DragAutoFillDisableColumns.Add(routeColumn);

            // Widths can be applied only now, because they are set through the column indices
            // added above.
            InitializeDataGridViewColumnWidths();
        }

        /// <summary>
        /// Initialize data grid view column widths
        /// </summary>
        private void InitializeDataGridViewColumnWidths()
        {
            // Widths saved in OnClosed are restored, with 30 and 120 as defaults; the route column
            // takes the remaining width and never goes under 150.
            const string RootKey = "Cmd.Electric.ElectricWireManagementRouteDialog.";
            const string ColumnWidthNumberKey = RootKey + "ColumnWidth.Number";
            const string ColumnWidthConstrKey = RootKey + "ColumnWidth.Constr";

            this.dataGridView.Columns[NumberColumnIndex].Width = ApplicationParameters.GetInt32(ColumnWidthNumberKey, 30);
            this.dataGridView.Columns[ConstrColumnIndex].Width = ApplicationParameters.GetInt32(ColumnWidthConstrKey, 120);
            this.dataGridView.Columns[RouteColumnIndex].MinimumWidth = 150;
            this.dataGridView.Columns[RouteColumnIndex].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// Update data grid view
        /// </summary>
        private void UpdateDataGridView()
        {
            const int Number = NumberColumnIndex;
            const int Constr = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // Every row is rebuilt from the wire in order, so row i shows route i; the number
            // column is left blank here and filled afterwards.
            this.dataGridView.Rows.Clear();

            int routeCount = this.virtualWire.RouteCount;
            for(int i = 0; i < routeCount; i++)
            {
                Tools.IEditableVirtualElectricWireRoute route = this.virtualWire[i];
                object[] values = new object[3];
                values[Number] = "";
                values[Constr] = GetConstructionDivisionName(route.ConstructionID);
                string text;
                // A nonzero EntityID selects the entity's name; otherwise the route's points are
                // shown, and a route missing either point shows an empty cell.
                if(route.EntityID != 0)
                    text = GetRouteEntityName(route.EntityKey);
                else
                    text = GetLineText(route.StartPoint, route.EndPoint);
                values[Route] = text;
                this.dataGridView.Rows.Add(values);
            }

            // The current cell moves to the route column of the last grid row. The copy area is
            // reset because earlier row positions no longer apply.
            int rowCount = this.dataGridView.RowCount;
            int rowIndex = rowCount - 1;
            this.dataGridView.CurrentCell = this.dataGridView[Route, rowIndex];
            UpdateDataGridViewNumber();
            ClearCopy();
        }

        /// <summary>
        /// Update data grid view number
        /// </summary>
        private void UpdateDataGridViewNumber()
        {
            // Only odd (route) rows are numbered, as i / 2 + 1, so rows 1, 3 and 5 show 1, 2 and
            // 3; even rows are blanked. The last two rows are left untouched, so for 6 rows the
            // loop covers rows 0 to 3.
            int rowCount = this.dataGridView.RowCount;
            for(int i = 0; i < rowCount - 2; i++)
            {
                if((i % 2) == 0)
                {
                    string value = "";
                    this.dataGridView[NumberColumnIndex, i].Value = value;
                }
                else
                {
                    string value = ((i / 2) + 1).ToString();
                    this.dataGridView[NumberColumnIndex, i].Value = value;
                }
            }
        }

        /// <summary>
        /// Update button enable
        /// </summary>
        private void UpdateButtonEnable()
        {
            // States are derived from the sorted, distinct selected rows, and isRoute looks only
            // at the lowest one. Row RowCount - 3 is taken as the last route and RowCount - 1 as
            // the placeholder; Math.Max with 1 keeps both at least 1 in very short grids.
            IList<int> indices = GetRowIndices(this.dataGridView.SelectedCells);
            if(indices.Count >= 1)
            {
                var isSelectedRoute = (indices.Count == 1);
                bool isRoute = ((indices[0] % 2) == 0) ? false : true;
                bool containsFirstRoute = indices.Contains(1);
                bool containsStart = indices.Contains(0);
                bool containsEnd = indices.Contains(System.Math.Max(this.dataGridView.RowCount - 3, 1));
                bool containsNew = indices.Contains(System.Math.Max(this.dataGridView.RowCount - 1, 1));

                // Insert needs exactly one selected row that isn't the placeholder. Delete is
                // blocked when start row 0 or the placeholder is selected. Up and Down need a
                // single route row that isn't the first or the last route, respectively.
                buttonInsert.Enabled = (isSelectedRoute && !containsNew);
                buttonDelete.Enabled = (!containsStart && !containsNew);
                buttonUp.Enabled = (isSelectedRoute && isRoute && !containsFirstRoute && !containsNew);
                buttonDown.Enabled = (isSelectedRoute && isRoute && !containsEnd && !containsNew);
            }
            else
            {
                // With nothing selected, Insert appends through AddRow, and every other action is
                // off.
                buttonInsert.Enabled = true;
                buttonDelete.Enabled = false;
                buttonUp.Enabled = false;
                buttonDown.Enabled = false;
            }
        }

        /// <summary>
        /// Set construct division
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="constr">Construct division</param>
        private void SetConstructDivision(int rowIndex, Tools.ConstructDivisionInfo constr)
        {
            // A null division is stored as ID 0.
            uint id = (uint)(((object)constr != null) ? constr.ID : 0);
            SetConstructDivision(rowIndex, id);
        }

        /// <summary>
        /// Set construct division
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="constr">Construct division</param>
        private void SetConstructDivision(int rowIndex, uint constr)
        {
            // The model, the cell text and the copy area are updated together. If the row lies
            // inside the copied area, the copy is dropped, because its source values have just
            // changed.
            this.virtualWire[rowIndex].ConstructionID = constr;
            this.dataGridView[ConstrColumnIndex, rowIndex].Value = GetConstructionDivisionName(constr);
            ClearCopy(ConstrColumnIndex, rowIndex);
        }

        /// <summary>
        /// Set route entity
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="entity">Entity</param>
        private void SetRouteEntity(int rowIndex, Entities.Facility.FacilityEntity entity)
        {
            Tools.EntityKey entityKey;
            // A null entity becomes EntityKey.Empty, so the route is assigned whatever that key
            // carries.
            if((object)entity != null)
                entityKey = entity.EntityKey;
            else
                entityKey = Tools.EntityKey.Empty;

            SetRouteEntity(rowIndex, entityKey);
        }

        /// <summary>
        /// Set route entity
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="entity">Entity</param>
        private void SetRouteEntity(int rowIndex, Tools.EntityKey entity)
        {
            // Only odd rows carry a route target, so even rows are ignored. Setting an entity
            // clears the points, which keeps a route either entity-based or point-based, and
            // UpdateDataGridView decides between them by EntityID.
            if((rowIndex % 2) == 0) return;

            var route = this.virtualWire[rowIndex];
            route.ExternalID = entity.ExternalID;
            route.EntityID = entity.EntityID;
            route.StartPoint = null;
            route.EndPoint = null;
            this.dataGridView[RouteColumnIndex, rowIndex].Value = GetRouteEntityName(entity);
            ClearCopy(RouteColumnIndex, rowIndex);
        }

        /// <summary>
        /// Set route entities
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="entities">New row entities</param>
        private void SetRouteEntities(int rowIndex, List<Entities.Facility.FacilityEntity> entities)
        {
            const int Number = NumberColumnIndex;
            const int Constr = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // The row must be odd and the list must hold at least one entity. The first entity
            // replaces the route at rowIndex, and each further entity adds a separator row and a
            // route row right after it, both with rowIndex's installation method.
            if((rowIndex % 2) == 0) return;

            SetRouteEntity(rowIndex, entities[0]);

            if(entities.Count <= 1) return;

            uint constructID = this.virtualWire[rowIndex].ConstructionID;
            int count = entities.Count - 1;
            // j steps by 2, so every added pair keeps the odd/even pattern. For rowIndex 3 and
            // three entities, entity 0 goes to row 3; rows 4 and 5 get a separator and entity 1;
            // rows 6 and 7 get a separator and entity 2; and the old row 4 moves to row 8.
            for(int i = 1, j = rowIndex + 1; i <= count; i++, j += 2)
            {
                // The wire receives the same two routes at the same positions as the grid rows
                // inserted below, keeping wire and grid indices aligned.
                this.virtualWire.InsertRoute(j, constructID);
                Tools.EntityKey entityKey = entities[i].EntityKey;
                this.virtualWire.InsertRoute(j + 1, constructID, entityKey);

                object[] insert1 = new object[3];
                insert1[Number] = "";
                insert1[Constr] = GetConstructionDivisionName(constructID);
                insert1[Route] = "";
                this.dataGridView.Rows.Insert(j, insert1);

                object[] insert2 = new object[3];
                insert2[Number] = "";
                insert2[Constr] = GetConstructionDivisionName(constructID);
                insert2[Route] = GetRouteEntityName(entities[i]);
                this.dataGridView.Rows.Insert(j + 1, insert2);
            }

            // Rows below the insertion point shifted, so the numbers are rewritten once after all
            // inserts.
            UpdateDataGridViewNumber();
        }

        /// <summary>
        /// Set route point
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="p1">Start point</param>
        /// <param name="p2">End poin</param>
        private void SetRoutePoint(int rowIndex, Math.Point p1, Math.Point p2)
        {
            // The points are wrapped as nullable for the overload that does the work, where null
            // stands for a missing point.
            Math.Point? start = p1;
            Math.Point? end = p2;
            SetRoutePoint(rowIndex, start, end);
        }

        /// <summary>
        /// Set route point
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="p1">Start point</param>
        /// <param name="p2">End poin</param>
        private void SetRoutePoint(int rowIndex, Math.Point? p1, Math.Point? p2)
        {
            // Even rows are ignored. Zeroing ExternalID and EntityID marks the route as
            // point-based for UpdateDataGridView.
            if((rowIndex % 2) == 0) return;

            var route = this.virtualWire[rowIndex];
            route.ExternalID = 0;
            route.EntityID = 0;
            route.StartPoint = p1;
            route.EndPoint = p2;
            // The cell shows an empty string unless both points are present.
            this.dataGridView[RouteColumnIndex, rowIndex].Value = GetLineText(p1, p2);
            ClearCopy(RouteColumnIndex, rowIndex);
        }

        /// <summary>
        /// Set route points
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <param name="points">Points</param>
        private void SetRoutePoints(int rowIndex, Math.PointArray points)
        {
            const int Number = NumberColumnIndex;
            const int Constr = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // Consecutive points become segments: points 0 and 1 go to rowIndex, and each further
            // pair i, i + 1 becomes a new route two rows lower with a separator before it. At
            // least two points are required.
            var p0 = points[0];
            var p1 = points[1];
            SetRoutePoint(rowIndex, p0, p1);

            if(points.Count <= 2) return;

            uint constructID = this.virtualWire[rowIndex].ConstructionID;
            int count = points.Count - 2;
            // For four points at row 1, row 1 gets p0-p1; rows 2 and 3 get a separator and p1-p2;
            // rows 4 and 5 get a separator and p2-p3.
            for(int i = 1, j = rowIndex + 1; i <= count; i++, j += 2)
            {
                var p2 = points[i];
                var p3 = points[i + 1];
                this.virtualWire.InsertRoute(j, constructID);
                this.virtualWire.InsertRoute(j + 1, constructID, p2, p3);

                object[] insert1 = new object[3];
                insert1[Number] = "";
                insert1[Constr] = GetConstructionDivisionName(constructID);
                insert1[Route] = "";
                this.dataGridView.Rows.Insert(j, insert1);

                object[] insert2 = new object[3];
                insert2[Number] = "";
                insert2[Constr] = GetConstructionDivisionName(constructID);
                insert2[Route] = GetLineText(p2, p3);
                this.dataGridView.Rows.Insert(j + 1, insert2);
            }

            UpdateDataGridViewNumber();
        }

        /// <summary>
        /// Add row
        /// </summary>
        private void AddRow()
        {
            const int Number = NumberColumnIndex;
            const int Constr = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // A route row and then a separator row are appended, both taking the installation
            // method of the wire's last route, so the wire must already hold at least one route.
            // With RouteCount 5, the new rows are 5 (route) and 6 (separator).
            int position = this.virtualWire.RouteCount - 1;
            uint constructID = this.virtualWire[position].ConstructionID;

            this.virtualWire.AddRoute(constructID);
            this.virtualWire.AddRoute(constructID);

            object[] values1 = new object[3];
            values1[Number] = "";
            values1[Constr] = GetConstructionDivisionName(constructID);
            values1[Route] = "";
            this.dataGridView.Rows.Add(values1);

            object[] values2 = new object[3];
            values2[Number] = "";
            values2[Constr] = GetConstructionDivisionName(constructID);
            values2[Route] = "";
            this.dataGridView.Rows.Add(values2);

            // The added rows are numbered along with the rest.
            UpdateDataGridViewNumber();
        }

        /// <summary>
        /// Insert row
        /// </summary>
        private void InsertRow()
        {
            const int Number = NumberColumnIndex;
            const int Constr = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // No selection appends a pair at the end, and one selected row inserts a pair before
            // it. More than one selected row does nothing, which also leaves the copy area and
            // button states unchanged.
            IList<int> indices = GetRowIndices(this.dataGridView.SelectedCells);

            if(indices.Count == 0)
            {
                AddRow();
            }
            else if(indices.Count == 1)
            {
                // The new pair takes the installation method of the row above the selection, or
                // that of row 0 when row 0 itself is selected, and otherwise 0.
                uint constructID = 0;
                if(indices[0] >= 1)
                {
                    int position = indices[0] - 1;
                    constructID = this.virtualWire[position].ConstructionID;
                }
                else
                {
                    if(indices[0] < this.virtualWire.RouteCount)
                    {
                        constructID = this.virtualWire[indices[0]].ConstructionID;
                    }
                }

                // Two rows are inserted so that rows below keep their parity. With row 3 selected,
                // new rows 3 and 4 appear and the old row 3 becomes row 5.
                this.virtualWire.InsertRoute(indices[0], constructID);
                this.virtualWire.InsertRoute(indices[0] + 1, constructID);

                object[] insert1 = new object[3];
                insert1[Number] = "";
                insert1[Constr] = GetConstructionDivisionName(constructID);
                insert1[Route] = "";
                this.dataGridView.Rows.Insert(indices[0], insert1);

                object[] insert2 = new object[3];
                insert2[Number] = "";
                insert2[Constr] = GetConstructionDivisionName(constructID);
                insert2[Route] = "";
                this.dataGridView.Rows.Insert(indices[0] + 1, insert2);

                UpdateDataGridViewNumber();
            }
            else
            {
                return;
            }

            // Rows have shifted, so a recorded copy area would point at the wrong rows.
            ClearCopy();
            UpdateButtonEnable();
        }

        /// <summary>
        /// Delete row
        /// </summary>
        private void DeleteRow()
        {
            // Each selected row expands to its route pair: an odd row takes itself and the
            // separator below it, and an even row takes the route above it plus itself unless
            // already taken. Row 0 and rows at or beyond RouteCount are skipped. Selecting rows 2
            // and 3 collects 1, 2, 3 and 4.
            var indices = GetRowIndices(this.dataGridView.SelectedCells);
            IList<int> removeIndices = new List<int>();
            foreach(var index in indices)
            {
                if(index == 0) continue;
                if(index >= this.virtualWire.RouteCount) continue;

                if((index % 2) == 1)
                {
                    removeIndices.Add(index);
                    removeIndices.Add(index + 1);
                }
                else if(!removeIndices.Contains(index))
                {
                    removeIndices.Add(index - 1);
                    removeIndices.Add(index);
                }
            }

            // Removing from the last collected index downward keeps the lower indices pointing at
            // the same rows; wire and grid lose the same index at each step.
            for(int i = removeIndices.Count - 1; i >= 0; i--)
            {
                this.virtualWire.RemoveRoute(removeIndices[i]);
                this.dataGridView.Rows.RemoveAt(removeIndices[i]);
            }

            UpdateDataGridViewNumber();
            // The copy area is cleared because the remaining rows have shifted.
            ClearCopy();
            UpdateButtonEnable();
        }

        /// <summary>
        /// Clear cell
        /// </summary>
        private void ClearCell()
        {
            const int Construct = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // Only installation method and route cells are cleared. Number cells and rows from
            // RouteCount - 1 onward are skipped, and a cleared route loses both its entity and its
            // points.
            var cells = this.dataGridView.SelectedCells;
            if(cells.Count > 0)
            {
                foreach(DataGridViewCell cell in cells)
                {
                    if(cell.RowIndex < 0) continue;
                    if(cell.ColumnIndex < 0) continue;

                    Tools.IEditableVirtualElectricWireRoute route;
                    int maxRouteRowIndex = this.virtualWire.RouteCount - 1;
                    if(cell.RowIndex >= maxRouteRowIndex) continue;
                    route = this.virtualWire[cell.RowIndex];

                    int columnIndex = cell.ColumnIndex;
                    switch(columnIndex)
                    {
                        case Construct:
                            route.ConstructionID = 0;
                            break;
                        case Route:
                            route.ExternalID = 0;
                            route.EntityID = 0;
                            route.StartPoint = null;
                            route.EndPoint = null;
                            break;
                        default:
                            // Inside the switch, continue moves on to the next selected cell, so
                            // number cells keep their value and don't reach the copy-area check.
                            continue;
                    }

                    cell.Value = "";
                    ClearCopy(cell.ColumnIndex, cell.RowIndex);
                }
                // Once any cells were selected, the copy area is dropped entirely, whether or not
                // a cleared cell lay inside it.
                ClearCopy();
            }
        }

        /// <summary>
        /// Copy cell
        /// </summary>
        private void CopyCell()
        {
            // Only the position of the selected rectangle is recorded, not its values; PasteCell
            // reads the wire's values at paste time.
            var selectedArea = this.dataGridView.SelectedArea;
            this.copyAreaRowIndex = selectedArea.RowIndex;
            this.copyAreaRowCount = selectedArea.RowCount;
            this.copyAreaColumnIndex = selectedArea.ColumnIndex;
            this.copyAreaColumnCount = selectedArea.ColumnCount;
        }

        /// <summary>
        /// Paste cell
        /// </summary>
        private void PasteCell()
        {
            // Pasting requires a recorded copy, a non-empty selection that starts in the copied
            // column, and target rows that end before the grid's last row.
            if(this.copyAreaRowIndex == -1) return;

            var selectedArea = this.dataGridView.SelectedArea;
            if(selectedArea.IsEmpty) return;

            int copyColumnIndex = this.copyAreaColumnIndex;
            int copyRowCount = this.copyAreaRowCount;
            int copyColumnCount = this.copyAreaColumnCount;

            int columnIndex = selectedArea.ColumnIndex;
            int columnCount = selectedArea.ColumnCount;
            int rowIndex = selectedArea.RowIndex;
            int rowCount = selectedArea.RowCount;

            if(copyColumnIndex != columnIndex) return;
            // A single selected row expands to the copied row count. For a copy of rows 1 and 2 in
            // column 1 with row 5 selected, rows 5 and 6 receive the methods of rows 1 and 2.
            if(rowCount == 1)
                rowCount = copyRowCount;
            // The last target row must stay before the grid's last row: with 7 rows, starting at
            // row 5 with 2 rows gives 5 + 2 = 7, and nothing is pasted.
            if(rowCount + rowIndex >= this.dataGridView.RowCount) return;

            // The loop walks the copied columns, but only the installation method column (1) is
            // pasted; number and route cells never are.
            int i = copyColumnIndex;
            int count = copyColumnCount + copyColumnIndex;
            while(i < count)
            {
                if(i == 1) // Construct
                {
                    for(int j = 0; j < rowCount; j++)
                    {
                        SetConstructDivision(rowIndex + j, this.virtualWire[this.copyAreaRowIndex + j].ConstructionID);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Clear copy
        /// </summary>
        /// <param name="columnIndex">Column index</param>
        /// <param name="rowIndex">Row index</param>
        private void ClearCopy(int columnIndex, int rowIndex)
        {
            // The copy is dropped only when the edited cell lies inside the copied rectangle,
            // using half-open ranges. With rows starting at 3 with count 2 and column 1 with count
            // 1, cell (1, 4) clears the copy and cell (1, 5) doesn't.
            int rowCount = this.copyAreaRowCount;
            if(rowCount == -1) return;

            int columnStart = this.copyAreaColumnIndex;
            if(columnIndex < columnStart) return;

            int columnEnd = this.copyAreaColumnCount + columnStart;
            if(columnIndex >= columnEnd) return;

            int rowStart = this.copyAreaRowIndex;
            if(rowIndex < rowStart) return;

            int rowEnd = rowStart + rowCount;
            if(rowIndex >= rowEnd) return;

            ClearCopy();
        }

        /// <summary>
        /// Clear copy
        /// </summary>
        private void ClearCopy()
        {
            // All four fields at -1 is the "nothing copied" state that PasteCell and
            // ClearCopy(int, int) check for.
            this.copyAreaRowIndex = -1;
            this.copyAreaRowCount = -1;
            this.copyAreaColumnIndex = -1;
            this.copyAreaColumnCount = -1;
        }

        #region Common

        /// <summary>
        /// Get row indices
        /// </summary>
        /// <param name="cells">Selected cells</param>
        /// <returns>Row indices</returns>
        private IList<int> GetRowIndices(DataGridViewSelectedCellCollection cells)
        {
            // Returns the distinct row indices of the selected cells in ascending order, skipping
            // negative ones; a null or empty selection gives an empty list. DeleteRow and the
            // button checks rely on this ordering.
            List<int> indices = new List<int>();
            if((cells != null) && (cells.Count > 0))
            {
                foreach(DataGridViewCell cell in cells)
                {
                    if(cell.RowIndex < 0) continue;
                    if(!indices.Contains(cell.RowIndex))
                        indices.Add(cell.RowIndex);
                }
                indices.Sort();
                return indices;
            }
            return indices;
        }

        /// <summary>
        /// All indices are continuous
        /// </summary>
        /// <param name="indices">Indices</param>
        /// <returns>All indices are continuous</returns>
        private bool IsContinuous(IList<int> indices)
        {
            // Returns true for zero or one index; otherwise each index must be exactly one more
            // than the previous, so [3, 4, 5] is continuous and [3, 5] is not.
            if(indices.Count > 1)
            {
                for(int i = 1; i < indices.Count; i++)
                {
                    if(indices[i - 1] != (indices[i] - 1))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get route entity name on the data grid view
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <returns>Route entity name</returns>
        private string GetRouteEntityName(Entities.Facility.FacilityEntity entity)
        {
            // A null entity shows as an empty cell; otherwise its Appellation is shown.
            if((object)entity == null)
                return "";
            return entity.Appellation;
        }

        /// <summary>
        /// Get route entity name on the data grid view
        /// </summary>
        /// <param name="entityKey">Entity key</param>
        /// <returns>Route entity name</returns>
        private string GetRouteEntityName(Tools.EntityKey entityKey)
        {
            // The key is resolved in the owner command's database, and anything that isn't a
            // FacilityEntity shows an empty name.
            return GetRouteEntityName(this.command.Database.FindEntity(entityKey) as Entities.Facility.FacilityEntity);
        }

        /// <summary>
        /// Get construction division name on the data grid view
        /// </summary>
        /// <param name="construction">Construction division</param>
        /// <returns>Construction division name</returns>
        private string GetConstructionDivisionName(Tools.ConstructDivisionInfo construction)
        {
            // A null division shows as an empty cell; otherwise its Name is shown.
            if((object)construction == null)
                return "";
            return construction.Name;
        }

        /// <summary>
        /// Get construction division name on the data grid view
        /// </summary>
        /// <param name="constructionID">Construction division ID</param>
        /// <returns>Construction division name</returns>
        private string GetConstructionDivisionName(uint constructionID)
        {
            // The ID is looked up in ConstructDivisionSetting.Infos, so that setting must be
            // assigned before any row is shown or changed.
            return GetConstructionDivisionName(this.ConstructDivisionSetting.Infos[constructionID]);
        }

        /// <summary>
        /// Get point text on the data grid view
        /// </summary>
        /// <param name="point">Point</param>
        /// <returns>Point formatted text for the data grid view</returns>
        private string GetPointText(Math.Point? point)
        {
            // A missing point shows as an empty string.
            if(point.HasValue)
            {
                return GetPointText(point.Value);
            }
            return "";
        }

        /// <summary>
        /// Get point text on the data grid view
        /// </summary>
        /// <param name="point">Point</param>
        /// <returns>Point formatted text for the data grid view</returns>
        private string GetPointText(Math.Point point)
        {
            // F0 rounds each coordinate to a whole number, so (1200.4, 350.6, 0) shows as "(1200 ,
            // 351 , 0)".
            string text = string.Format("({0:F0} , {1:F0} , {2:F0})", point.X, point.Y, point.Z);
            return text;
        }

        /// <summary>
        /// Get line text on the data grid view
        /// </summary>
        /// <param name="startPoint">Start point</param>
        /// <param name="endPoint">End point</param>
        /// <returns>Line formatted text for the data grid view</returns>
        private string GetLineText(Math.Point? startPoint, Math.Point? endPoint)
        {
            // Both points are required; a route with only one point shows an empty cell.
            if(startPoint.HasValue && endPoint.HasValue)
            {
                return GetLineText(startPoint.Value, endPoint.Value);
            }
            return "";
        }

        /// <summary>
        /// Get line text on the data grid view
        /// </summary>
        /// <param name="startPoint">Start point</param>
        /// <param name="endPoint">End point</param>
        /// <returns>Line formatted text for the data grid view</returns>
        private string GetLineText(Math.Point startPoint, Math.Point endPoint)
        {
            // Two points (0, 0, 0) and (1000, 0, 0) give "(0 , 0 , 0)-(1000 , 0 , 0)".
            var splitter = "-";
            string text = GetPointText(startPoint) + splitter + GetPointText(endPoint);
            return text;
        }

        /// <summary>
        /// Get route line
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <returns>Route line</returns>
        private Math.Line GetRouteLine(Entities.Facility.FacilityEntity entity)
        {
            // A null entity gives Math.Line.Empty; for an external entity, the route center line
            // is moved by its ExternalBasePoint.
            if((object)entity == null) return Math.Line.Empty;

            var line = entity.GetRouteCenterLine();
            if(entity.IsExternal)
            {
                var externalBasePoint = entity.ExternalBasePoint;
                line.Move(externalBasePoint);
            }
            return line;
        }

        /// <summary>
        /// Auto fill in row and column direction on the data grid view
        /// </summary>
        /// <param name="columnIndex">Column index</param>
        /// <param name="rowIndex">Row index</param>
        /// <param name="count">Counter</param>
        /// <param name="forward">Fill forward direction</param>
        private void AutoFill(int columnIndex, int rowIndex, int count, bool forward)
        {
            const int Number = NumberColumnIndex;
            const int Construct = ConstrColumnIndex;
            const int Route = RouteColumnIndex;

            // The source row's installation method is copied into count rows after it when
            // forward, or into count rows before it otherwise, and other columns are left
            // untouched. Source row 4 with count 2 fills rows 5 and 6 forward, or rows 3 and 2
            // backward.
            Tools.IEditableVirtualElectricWireRoute route = this.virtualWire[rowIndex];
            if(columnIndex == Construct)
            {
                if(forward)
                {
                    for(int i = rowIndex + 1; i <= rowIndex + count; i++)
                    {
                        SetConstructDivision(i, route.ConstructionID);
                    }
                }
                else
                {
                    for(int i = rowIndex - 1; i >= rowIndex - count; i--)
                    {
                        SetConstructDivision(i, route.ConstructionID);
                    }
                }
            }
        }

        /// <summary>
        /// Get default construction ID
        /// </summary>
        /// <returns>Default construction ID</returns>
        private uint GetDefaultConstructionID()
        {
            // Uses the saved default if the setting still contains it, else the first ID in Order,
            // else the first entry Infos enumerates, and 0 when the setting has no entries.
            uint constructionID = Application.Parameters.GetUInt32("Cmd.Electric.ElectricWireManagement.DefaultConstr", 0);
            if(ConstructDivisionSetting.Contains(constructionID)) return constructionID;
            if(ConstructDivisionSetting.Infos.Count >= 1)
            {
                if(ConstructDivisionSetting.Order.Count >= 1)
                {
                    return ConstructDivisionSetting.Order[0];
                }
                else
                {
                    foreach(var constructionInfo in ConstructDivisionSetting.Infos.Values)
                    {
                        return constructionInfo.ID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Set default construction ID
        /// </summary>
        /// <param name="id">Construction ID</param>
        private void SetDefaultConstructionID(uint id)
        {
            // Writes under the same key that GetDefaultConstructionID reads, and is called on
            // every choice from the drop-down list.
            Application.Parameters.set_UInt32("Cmd.Electric.ElectricWireManagement.DefaultConstr", id);
        }

        /// <summary>
        /// Drop down construct division event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void DropDownConstructDivision(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCustomTextColumn column = sender as DataGridViewCustomTextColumn;
            if(column != null)
            {
                // The cell rectangle is relative to the grid, so it is shifted by the grid's
                // screen position, found by converting the grid's Location through its parent, to
                // place the list under the clicked cell.
                Rectangle displayArea = column.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                Point location = column.DataGridView.Location;
                Point parent = column.DataGridView.Parent.PointToScreen(location);
                displayArea.Offset(parent);
                DropDownFormListBox dropDown = new DropDownFormListBox();
                string member = "Name"; // ConstructDivisionInfo.Name
                // The list shows each info's Name in GetInfoList order, and
                // ConstructDivisionSelected maps the chosen index back through GetInfoList, so
                // both calls must return the same order.
                dropDown.SetDropDownItems(this.ConstructDivisionSetting.GetInfoList(), member);
                dropDown.CalcBounds(displayArea);
                dropDown.Selected += this.ConstructDivisionSelected;
                dropDown.Show();
            }
        }

        /// <summary>
        /// Selected construct division event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void ConstructDivisionSelected(object sender, SelectedIndexEventArgs e)
        {
            // Indices outside the list are ignored. The target row is the grid's current row, not
            // a row carried in the event.
            if(e.Index < 0) return;

            var list = this.ConstructDivisionSetting.GetInfoList();
            if(e.Index >= list.Count) return;

            Tools.ConstructDivisionInfo construction = list[e.Index];
            DataGridViewRow currentRow = this.dataGridView.CurrentRow;
            if(currentRow == null) return;

            int rowIndex = currentRow.Index;
            // Choosing on the placeholder row first appends a route pair with AddRow, which takes
            // positions rowIndex and rowIndex + 1, and then sets both rows to the choice.
            if(rowIndex == this.dataGridView.NewRowIndex)
            {
                AddRow();
                SetConstructDivision(rowIndex, construction);
                SetConstructDivision(rowIndex + 1, construction);
            }
            else
            {
                SetConstructDivision(rowIndex, construction);
            }

            // Every choice becomes the stored default construction ID, with 0 for a null choice.
            uint id = (uint)((object)construction != null ? construction.ID : 0);
            SetDefaultConstructionID(id);
        }

        /// <summary>
        /// Select entity event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void SelectEntity(object sender, DataGridViewCellEventArgs e)
        {
            // The dropper button requests an entity pick: as a new route on the placeholder row,
            // otherwise as an edit of that row. Closing with Retry sets this close apart from the
            // OK close of Escape and the Close button.
            int newRowIndex = this.dataGridView.NewRowIndex;
            if(e.RowIndex == newRowIndex)
                this.CurrentAction = ElectricWireManagementDialogAction.SelectingAddRouteEntity;
            else
                this.CurrentAction = ElectricWireManagementDialogAction.SelectingEditRouteEntity;
            DialogResult = System.Windows.Forms.DialogResult.Retry;
            Close();
        }

        /// <summary>
        /// Select point event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void SelectPoint(object sender, DataGridViewCellEventArgs e)
        {
            // The + button requests a point pick in the same way: as a new route on the
            // placeholder row, otherwise as an edit, closing with Retry.
            int newRowIndex = this.dataGridView.NewRowIndex;
            if(e.RowIndex == newRowIndex)
                this.CurrentAction = ElectricWireManagementDialogAction.SelectingAddRoutePoint;
            else
                this.CurrentAction = ElectricWireManagementDialogAction.SelectingEditRoutePoint;

            DialogResult = System.Windows.Forms.DialogResult.Retry;
            Close();
        }

        /// <summary>
        /// Cell individual attribute event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void CellIndividualAttribute(object sender, DataGridViewCellIndividualAttributeEventArgs e)
        {
            // The route cell is marked read-only when the grid's current cell is a route cell on
            // an even row; the check looks at the current cell rather than anything carried in e.
            // Handled records that the attribute has been set.
            DataGridViewCell currentCell = this.dataGridView.CurrentCell;
            if(currentCell == null) return;

            if(currentCell.ColumnIndex != RouteColumnIndex) return;
            if((currentCell.RowIndex % 2) != 0) return;

            e.ReadOnly = true;
            e.Handled = true;
        }
        #endregion Common

        #endregion Private methods

    }
}
