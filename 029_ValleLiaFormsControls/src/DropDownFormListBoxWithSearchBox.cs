/*
 * Shows a borderless pop-up list with a search box above a read-only grid, from which the user
 * picks one entry. SetItems fills a DataTable with Index, Name and Item columns, and the grid
 * shows it through a BindingSource sorted by Index. Each edit of the search box rebuilds that
 * BindingSource's filter, so only matching names stay visible. CalcBounds sizes the form from the
 * loaded rows and places it next to a cell rectangle. Return or a mouse click raises ItemSelected
 * and IndexSelected if a row is selected, then closes the form. Escape closes it without raising
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
    public class DropDownFormListBoxWithSearchBox : Form
    {
	    /// <summary>
	    /// Text typed here becomes the row filter; it may be preloaded from the saved parameter
	    /// when the form is constructed.
	    /// </summary>
	    private ValueBox searchValueBox;
	    private DataGridView dataGridView;
	    private DataGridViewTextBoxColumn indexColumn;
	    private DataGridViewTextBoxColumn nameColumn;
	    private DataGridViewTextBoxColumn objectColumn;
        private FlatButton clearFilterButton;
	    private Container components;
        /// <summary>
        /// Parameter key under which the search text is loaded at construction and saved on close;
        /// an empty key turns both off.
        /// </summary>
        private string searchPreviousKey;
        /// <summary>
        /// Size limits in device pixels used by CalcBounds; minimumWidth is not set in the
        /// constructor, so it stays 0 until assigned.
        /// </summary>
        private int minimumHeight;
        private int minimumWidth;
        private int maximumHeight;
        private int maximumWidth;
        /// <summary>
        /// Sits between dataTable and the grid, applying the Index sort and the search filter
        /// without changing the table itself.
        /// </summary>
        private BindingSource bindingSource;
        private System.Data.DataTable dataTable;

        public DropDownFormListBoxWithSearchBox(string searchPreviousKey)
        {
            // Set to true only as the last step of the try block, so the finally block disposes
            // the form only when construction threw part way through.
            bool disposeRequired = false;
            try
            {
                InitializeComponent();

                // Replaces the None border set in InitializeComponent, making the pop-up resizable
                // by the user.
                FormBorderStyle = FormBorderStyle.SizableToolWindow;

                // With auto-generation off, the grid shows only the three designer columns, bound
                // by the property names below to the DataTable columns of the same names.
                dataGridView.AutoGenerateColumns = false;
                
                dataGridView.Columns[0].DataPropertyName = "Index";
                dataGridView.Columns[1].DataPropertyName = "Name";
                dataGridView.Columns[2].DataPropertyName = "Item";

                // The Item column is a placeholder here; each SetItems call replaces it with one
                // typed for the items it receives.
                dataTable = new System.Data.DataTable();
                dataTable.Columns.Add(new DataColumn("Index", typeof(int)));
                dataTable.Columns.Add(new DataColumn("Name"));
                dataTable.Columns.Add(new DataColumn("Item"));

                bindingSource = new BindingSource();
                bindingSource.DataSource = dataTable;
                // Sorting on Index keeps rows in the order they were passed to SetItems, whatever
                // the filter hides.
                bindingSource.Sort = "Index ASC";

                // Row height and the height and width limits are converted to device pixels so
                // CalcBounds compares them with values in the same units.
                dataGridView.RowHeightTemplate = Application.DpiHelper.ToDevice(20);
                minimumHeight = Application.DpiHelper.ToDevice(100);
                maximumHeight = Application.DpiHelper.ToDevice(300);
                maximumWidth = Application.DpiHelper.ToDevice(1000);

                // Initialize search text
                if (!String.IsNullOrEmpty(searchPreviousKey))
                {
	                searchValueBox.Value = Application.Parameters.GetString(searchPreviousKey,
		                "");
                }

                this.searchPreviousKey = searchPreviousKey;

                disposeRequired = true;
            }
            finally
            {
                if (!disposeRequired)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Passing an empty key means the search text is neither restored nor saved.
        /// </summary>
        public DropDownFormListBoxWithSearchBox() : this("")
		{
		}

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is only disposed on an explicit Dispose call and only when
			// it was created.
			if (disposing)
			{
				Container container = components;
				if (container != null)
				{
					container.Dispose();
				}
			}
			GC.KeepAlive(this);
			base.Dispose(disposing);
		}
        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
	        this.indexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.objectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.clearFilterButton = new ValleLia.Forms.Controls.FlatButton();
	        this.searchValueBox = new ValleLia.Forms.Controls.ValueBox();
	        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // dataGridView
	        // 
	        this.dataGridView.AllowUserToAddRows = false;
	        this.dataGridView.AllowUserToDeleteRows = false;
	        this.dataGridView.AllowUserToResizeColumns = false;
	        this.dataGridView.AllowUserToResizeRows = false;
	        this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
	            | System.Windows.Forms.AnchorStyles.Left) 
	            | System.Windows.Forms.AnchorStyles.Right)));
	        this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
	        this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
	        this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
	        this.dataGridView.ColumnHeadersHeight = 18;
	        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
	        this.dataGridView.ColumnHeadersVisible = false;
	        this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
	            this.indexColumn,
	            this.nameColumn,
	            this.objectColumn});
	        this.dataGridView.DisplayDisabled = false;
	        this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
	        this.dataGridView.Location = new System.Drawing.Point(1, 23);
	        this.dataGridView.MultiSelect = false;
	        this.dataGridView.Name = "dataGridView";
	        this.dataGridView.ReadOnly = true;
	        this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
	        this.dataGridView.RowHeadersVisible = false;
	        this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
	        this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
	        this.dataGridView.Size = new System.Drawing.Size(198, 276);
	        this.dataGridView.TabIndex = 1;
	        this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseClick);
	        this.dataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseMove);
	        // 
	        // indexColumn
	        // 
	        this.indexColumn.HeaderText = "index";
	        this.indexColumn.Name = "indexColumn";
	        this.indexColumn.ReadOnly = true;
	        this.indexColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
	        this.indexColumn.Visible = false;
	        // 
	        // nameColumn
	        // 
	        this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
	        this.nameColumn.HeaderText = "name";
	        this.nameColumn.Name = "nameColumn";
	        this.nameColumn.ReadOnly = true;
	        this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
	        // 
	        // objectColumn
	        // 
	        this.objectColumn.HeaderText = "object";
	        this.objectColumn.Name = "objectColumn";
	        this.objectColumn.ReadOnly = true;
	        this.objectColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
	        this.objectColumn.Visible = false;
	        // 
	        // clearFilterButton
	        // 
	        this.clearFilterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.clearFilterButton.ButtonImageKey = "Delete";
	        this.clearFilterButton.FlatStyle = false;
	        this.clearFilterButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	        this.clearFilterButton.Location = new System.Drawing.Point(176, 0);
	        this.clearFilterButton.Name = "clearFilterButton";
	        this.clearFilterButton.ShowImage = true;
	        this.clearFilterButton.ShowText = false;
	        this.clearFilterButton.Size = new System.Drawing.Size(24, 22);
	        this.clearFilterButton.ButtonClick += new System.EventHandler(this.ClearFilterButton_ButtonClick);
	        // 
	        // searchValueBox
	        // 
	        this.searchValueBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
	            | System.Windows.Forms.AnchorStyles.Right)));
	        this.searchValueBox.Location = new System.Drawing.Point(0, 0);
	        this.searchValueBox.Name = "searchValueBox";
	        this.searchValueBox.Size = new System.Drawing.Size(176, 22);
	        this.searchValueBox.TabIndex = 0;
	        this.searchValueBox.ValueChanged += new System.EventHandler(this.SearchValueBox_ValueChanged);
	        // 
	        // DropDownFormListBoxWithSearchBox
	        // 
	        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
	        this.ClientSize = new System.Drawing.Size(200, 300);
	        this.ControlBox = false;
	        this.Controls.Add(this.clearFilterButton);
	        this.Controls.Add(this.dataGridView);
	        this.Controls.Add(this.searchValueBox);
	        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
	        this.KeyPreview = true;
	        this.MaximizeBox = false;
	        this.MinimizeBox = false;
	        this.Name = "DropDownFormListBoxWithSearchBox";
	        this.ShowIcon = false;
	        this.ShowInTaskbar = false;
	        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
	        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
	        this.ResumeLayout(false);
        }
        #endregion
        public event SelectedItemEventHandler ItemSelected;

        public event SelectedIndexEventHandler IndexSelected;

        /// <summary>
        /// Position of the selected row in the grid as displayed, after sort and filter, or -1 when
        /// nothing is selected; this differs from SelectedIndex once a filter hides rows.
        /// </summary>
        private int SelectedViewIndex
        {
            get
            {
                // Only the first selected cell is read; with MultiSelect off and full-row
                // selection, all selected cells share one row.
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    int rowIndex = cell.RowIndex;

                    GC.KeepAlive(this);
                    return rowIndex;
                }

                GC.KeepAlive(this);
                return -1;
            }
            set
            {
                // Clears first so an index that matches no row leaves nothing selected; setting
                // CurrentCell to the visible Name cell keeps the grid's current row in step with
                // the selection.
                dataGridView.ClearSelection();

                foreach (DataGridViewRow row in dataGridView.Rows)
				{
                    if (row.Index == value)
                    {
                        row.Selected = true;
                        dataGridView.CurrentCell = row.Cells[1];
                        break;
                    }
				}

                dataGridView.Invalidate();
               
				GC.KeepAlive(this);
			}
		}

        /// <summary>
        /// Returns the Item value of the selected row, null when that cell holds DBNull, and the
        /// boxed int -1 when no row is selected.
        /// </summary>
        public object SelectedItem
		{
			get
			{
				foreach (DataGridViewCell cell in dataGridView.SelectedCells)
				{
					if (cell.OwningRow.DataBoundItem is DataRowView item)
					{
						var values = item.Row.ItemArray;

						if (values[2] == System.DBNull.Value)
						{
							GC.KeepAlive(this);
							return null;
						}

						GC.KeepAlive(this);
						return values[2];
                    }
				}

				GC.KeepAlive(this);
				return -1;
			}
            set
            {
                dataGridView.ClearSelection();

                foreach(DataGridViewRow row in dataGridView.Rows)
                {
	                if (row.DataBoundItem is DataRowView item)
	                {
		                var values = item.Row.ItemArray;

		                // A null value matches a row whose Item cell is DBNull; the first matching
		                // row wins.
		                if (values[2].Equals(value) ||
		                    (values[2] == System.DBNull.Value && value == null))
		                {
			                row.Selected = true;
			                dataGridView.CurrentCell = row.Cells[1];
			                break;
		                }
	                }
                }

                dataGridView.Invalidate();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Value of the Index column of the selected row, which is the item's position in the array
        /// passed to SetItems, so it stays stable while filtering changes row positions.
        /// </summary>
        public int SelectedIndex
        {
	        get
	        {
		        foreach (DataGridViewCell cell in dataGridView.SelectedCells)
		        {
			        if (cell.OwningRow.DataBoundItem is DataRowView item)
			        {
				        var values = item.Row.ItemArray;

				        GC.KeepAlive(this);
				        return (int)values[0];
			        }
		        }

		        GC.KeepAlive(this);
		        return -1;
	        }
	        set
	        {
		        dataGridView.ClearSelection();

		        foreach (DataGridViewRow row in dataGridView.Rows)
		        {
			        if (row.DataBoundItem is DataRowView item)
			        {
				        // Compares against the stored Index, not the grid row position, so
				        // SetItems order decides which row is selected.
				        if ((int) item.Row.ItemArray[0] == value)
				        {
					        row.Selected = true;
					        dataGridView.CurrentCell = row.Cells[1];
					        break;
				        }
			        }
		        }

		        dataGridView.Invalidate();
               
		        GC.KeepAlive(this);
	        }
        }

        public int MinimumHeight
        {
            get
            {
                return minimumHeight;
            }
            set
            {
                minimumHeight = value;
            }
        }

        public int MinimumWidth
        {
            get
            {
                return minimumWidth;
            }
            set
            {
                minimumWidth = value;
            }
        }

        public int MaximumHeight
        {
            get
            {
                return maximumHeight;
            }
            set
            {
                maximumHeight = value;
            }
        }

        /// <summary>
        /// Detaches the grid while the Item column is swapped, then binds it back to the
        /// BindingSource so sort and filter apply to the new rows.
        /// </summary>
        public void SetItems(ValueList items)
        {
	        dataGridView.DataSource = null;

	        dataTable.Columns.Remove("Item");
	        dataTable.Columns.Add(new DataColumn("Item", typeof(ValueListItem)));

	        int index = 0;

	        foreach (var item in items)
	        {
		        // Index is the item's position in the list; Name is the text shown and filtered
		        // on; Item is the object handed back by SelectedItem.
		        object[] values = {index, item.Name, item};
		        dataTable.Rows.Add(values);
		        index++;
            }
            
	        dataGridView.DataSource = bindingSource;
	        dataGridView.Invalidate();

	        GC.KeepAlive(this);
        }

        /// <summary>
        /// Each row's name is taken from names when that array reaches the index, otherwise from
        /// the item's ToString, otherwise left empty. For example, three items with two names make
        /// the third row use its own ToString.
        /// </summary>
        public void SetItems<TItem>(TItem[] items, string[] names)
        {
	        dataGridView.DataSource = null;

	        dataTable.Columns.Remove("Item");
	        dataTable.Columns.Add(new DataColumn("Item", typeof(TItem)));

	        for (int index = 0; index < items.Length; index++)
	        {
		        var item = items[index];

		        string name = "";

		        if (names != null && index < names.Length)
		        {
			        name = names[index];
                }
				else if (item != null)
		        {
			        name = item.ToString();
		        }

		        object[] values = { index, name, item };
		        dataTable.Rows.Add(values);
	        }

	        dataGridView.DataSource = bindingSource;
                        
	        GC.KeepAlive(this);
        }

        public void SetItems<TItem>(TItem[] items)
        {
	        // A null names array makes every row use its item's ToString, or an empty name for
	        // null items.
	        this.SetItems(items, null);
        }

        /// <summary>
        /// Sizes the form from its rows and positions it below, or above when dropup is set, the
        /// given cell rectangle using the ControlPaint bounds helpers.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, [MarshalAs(UnmanagedType.U1)] bool dropup)
        {
	        //
	        // Calculate best size based on longest text
	        //
	        if (this.dataTable != null)
	        {
		        // Get longest text
		        int width = 0;
		        foreach (DataRow Row in this.dataTable.Rows)
		        {
			        // Measures the Name column, the only visible text, with the grid's font.
			        Size size = ControlPaint.MeasureTextItem(Row.ItemArray[1].ToString(), this.dataGridView.Font);

			        if (width < size.Width)
			        {
				        width = size.Width;
			        }
		        }

		        // Get Border size
		        Size borderSize = SystemInformation.BorderSize;

		        Size calcSize = new Size();

		        // Calculate width based on longest text, plus Client to window difference
		        int dif = width - this.dataGridView.ClientSize.Width;
		        // Grows or shrinks the form by the difference between the widest text and the
		        // grid's client width. For example, a widest text of 150 and a client width of 196
		        // give dif -46, so a 200-wide form becomes 154.
		        calcSize.Width = this.Width + dif;

		        // Calculate height based on number of rows
		        calcSize.Height = this.dataTable.Rows.Count * this.dataGridView.RowHeightTemplate;

		        // Get row count that fit
		        if (calcSize.Height > this.maximumHeight)
		        {
			        // When all rows exceed the maximum height, the height is cut to whole rows.
			        // For example, 20 rows of 20 against a maximum of 300 gives 15 rows and height
			        // 300, before border height and scrollbar width are added.
			        int rowCount = this.maximumHeight / this.dataGridView.RowHeightTemplate;
			        calcSize.Height = this.dataGridView.RowHeightTemplate * rowCount;

			        // Add height for borders
			        int addHeight = borderSize.Height * 2;
			        calcSize.Height += addHeight;

			        // Add width for scrollbar width
			        calcSize.Width += SystemInformation.VerticalScrollBarWidth;
		        }

		        // Minimum height and width are applied after the row calculation, then the maximum
		        // width has the last word, so it wins over both the cell width and the minimum
		        // width.
		        if (calcSize.Height < this.minimumHeight)
		        {
			        calcSize.Height = this.minimumHeight;
		        }

		        if (calcSize.Width < cellBounds.Width)
		        {
			        calcSize.Width = cellBounds.Width;
		        }

		        if (calcSize.Width < this.minimumWidth)
		        {
			        calcSize.Width = this.minimumWidth;
		        }

		        if (calcSize.Width > this.maximumWidth)
		        {
			        calcSize.Width = this.maximumWidth;
		        }

		        if (dropup == true)
		        {
			        Rectangle bounds = ControlPaint.GetDropUpBounds(cellBounds, calcSize);
			        this.Bounds = bounds;
		        }
		        else
		        {
			        Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, calcSize);
			        this.Bounds = bounds;
		        }

		        GC.KeepAlive(this);
	        }
        }
        
        public void CalcBounds(Rectangle cellBounds)
        {
	        this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// While the search box has focus, Up and Down move the grid selection by one visible row,
        /// stopping at the first and last row; the key is marked handled so the search box does not
        /// also act on it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				if (searchValueBox.ContainsFocus)
				{
					int limit = this.dataGridView.Rows.Count - 1;

					// With no selection, SelectedViewIndex is -1, so the first Down selects row 0.
					if (this.SelectedViewIndex < limit)
					{
						this.SelectedViewIndex = this.SelectedViewIndex + 1;
					}

					e.Handled = true;
				}
			}
             else if (e.KeyCode == Keys.Up)
            {
                if (searchValueBox.ContainsFocus) 
                {
					if (this.SelectedViewIndex >= 1)
					{
						this.SelectedViewIndex = this.SelectedViewIndex - 1;
					}

                    e.Handled = true;
                }
             }

			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				// ItemSelected fires before IndexSelected, and both fire only when a row is
				// selected; the form closes in every case.
				if (this.SelectedIndex >= 0)
				{
					this.ItemSelected?.Invoke(this, new SelectedItemEventArgs(this.SelectedItem));
					this.IndexSelected?.Invoke(this, new SelectedIndexEventArgs(this.SelectedIndex));
				}

				this.Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Registers the shown pop-up with the application's form manager; OnClosed removes it
            // again.
            Application.FormManager.AddDropDown(this);

            if (!String.IsNullOrEmpty(searchValueBox.Value))
            {
				// Puts the caret after a restored search text so further typing appends to it.
				searchValueBox.Select(searchValueBox.Value.Length,0);
            }
			GC.KeepAlive(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (!String.IsNullOrEmpty(searchPreviousKey))
            {
	            // Saves the current search text, even when empty, so the next form built with this
	            // key starts with the same filter.
	            Application.Parameters.set_String(searchPreviousKey,
		            this.searchValueBox.Value);
            }
                
            base.OnClosed(e);

            Application.FormManager.Remove(this);
        }
        
        private void SearchValueBox_ValueChanged(object sender, EventArgs e)
        {
	        // Rebuilds the BindingSource filter from the search text; an empty text removes the
	        // filter and shows all rows.
	        string value = this.searchValueBox.Value;

	        if (String.IsNullOrEmpty(value))
	        {
		        this.bindingSource.Filter = "";
	        }
	        else
	        {
		        // Space, comma, period, colon and tab separate words, so consecutive separators
		        // yield empty words, and each empty word adds a term matching any name.
		        string[] words = value.Split(' ', ',', '.', ':', '\t');

		        string filter = "";
		        NextChainType nexChainType = NextChainType.None;

		        for (int index = 0; index < words.Length; index++)
		        {
			        string s = words[index];

			        // OR and AND, in any case, are not searched for; they only set the operator
			        // placed before the next term, and a term with no OR before it defaults to
			        // and.
			        if (String.Compare(s, "OR", ignoreCase: true) == 0)
			        {
				        nexChainType = NextChainType.OR;
			        }
			        else if (String.Compare(s, "AND", ignoreCase: true) == 0)
			        {
				        nexChainType = NextChainType.AND;
			        }
			        else
			        {
				        if (String.IsNullOrEmpty(filter))
				        {
					        filter += " ";
					        nexChainType = NextChainType.None;
                        }

				        // On the first term the chain type is reset to None, so a leading OR or
				        // AND adds no "or "/"and " in front of the first term.
				        switch (nexChainType)
				        {
					        case NextChainType.None:
						        break;
					        case NextChainType.OR:
						        filter += "or ";
						        break;
					        case NextChainType.AND:
						        filter += "and ";
						        break;
				        }

				        // Each term is a substring match on the Name column. For example, "red
				        // blue" yields two Name like terms joined by and, while "red or blue"
				        // joins them with or.
				        filter += "Name like '%" + EscapeFilterValue(s) + "%'";

				        nexChainType = NextChainType.AND;
			        }
		        }

		        this.bindingSource.Filter = filter;
	        }

	        GC.KeepAlive(this);
		}

		/// <summary>
		/// Escapes a word for a DataColumn LIKE expression: a single quote is doubled, and the
		/// wildcard and bracket characters are wrapped in brackets so they match literally.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			StringBuilder builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '\'')
					builder.Append("''");
				else if (c == '*' || c == '%' || c == '[' || c == ']')
					builder.Append('[').Append(c).Append(']');
				else
					builder.Append(c);
			}
			return builder.ToString();
		}


		enum NextChainType { None, OR, AND }

		/// <summary>
		/// A click on any cell commits the current selection, as Return does, and then closes the
		/// pop-up.
		/// </summary>
		private void DataGridView_CellMouseClick(object sender,
			DataGridViewCellMouseEventArgs e)
		{
			if (this.SelectedIndex >= 0)
			{
				ItemSelected?.Invoke(this, new SelectedItemEventArgs(this.SelectedItem));
				IndexSelected?.Invoke(this, new SelectedIndexEventArgs(this.SelectedIndex));
			}

			this.Close();
		}

		/// <summary>
		/// Selects the row under the mouse, so hovering moves the highlight that a click or Return
		/// will commit.
		/// </summary>
		private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (!this.dataGridView.Rows[e.RowIndex].Selected)
			{
				this.dataGridView.ClearSelection();
				this.dataGridView.Rows[e.RowIndex].Selected = true;
                this.dataGridView.Invalidate();
			}
            GC.KeepAlive(this);
        }
        private void ClearFilterButton_ButtonClick(object sender, EventArgs e)
        {
            // Emptying the search box triggers SearchValueBox_ValueChanged, which removes the
            // filter.
            searchValueBox.Value = "";

            GC.KeepAlive(this);
        }


    }
}
