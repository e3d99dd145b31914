/*
 * Edits a list of value mappings, each pairing one row of Excel column values in the left grid
 * with a single value in the right grid (dataGridViewRebro) on the same row index. The two grids
 * always gain and lose rows in pairs, and selection and vertical scrolling are mirrored between
 * them through the inSelChanging and inScrolling guard flags. Empty values are shown as
 * placeholder text with the cell Tag set to true; GetAllValues turns those back into empty strings
 * and SetAllValues does the reverse. The right panel is sized to its measured column width plus a
 * separate scroll bar when rows overflow, and the left panel absorbs the rest. Closing with OK is
 * refused while two rows share a right value or an Excel value list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Summary for DataLinkDefineExcelMappingDialog
	/// </summary>
	public class DataLinkDefineExcelMappingDialog : System.Windows.Forms.Form
	{
		System.Windows.Forms.Button buttonAdd;
		System.Windows.Forms.Button buttonEdit;
		System.Windows.Forms.Button buttonDelete;
		System.Windows.Forms.Button buttonOk;
		System.Windows.Forms.Button buttonCancel;
		FlatButton flatButtonExpand;
		ValleLia.Forms.Controls.DataGridView dataGridViewExcel;
		System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		ValleLia.Forms.Controls.DataGridView dataGridViewRebro;
		System.Windows.Forms.Label labelRebro;
		System.Windows.Forms.Label labelExcel;
		System.Windows.Forms.Panel panelExcel;
		System.Windows.Forms.Panel panelRebro;
		System.Windows.Forms.DataGridViewTextBoxColumn Column;
		System.Windows.Forms.VScrollBar vScrollBarRebro;
	
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Supplies the spreadsheet rows that PickupValuesFromExcel merges in, so it must be set
		/// before ValueMappings is assigned null or the pick-up button is used.
		/// </summary>
		public DataLinkSpreadsheetGearView View;
		/// <summary>
		/// Optional; when it has an entry for propertyID, that list is passed to the change dialog
		/// as candidate values.
		/// </summary>
		public Dictionary<string, List<string>> CandidateDict;
		/// <summary>
		/// Picks the candidate list and, by its prefix, the change dialog's RebroCandidateMode;
		/// PickupValuesFromExcel does nothing when it is null or empty.
		/// </summary>
		string propertyID;
		/// <summary>
		/// Measured right-column width plus padding, or -1 until ResizeRebroDataGridViewColumn has
		/// run with a created handle; ResizeDataGridViews does nothing while it is negative.
		/// </summary>
		int rebroFitColWidth;

		/// <summary>
		/// Set while rows are added, removed or cleared, or while a selection is being mirrored, so
		/// the SelectionChanged handlers do not copy a row index into the other grid while its row
		/// count differs or re-enter each other.
		/// </summary>
		bool inSelChanging = false;
		/// <summary>
		/// Set while one scroll source pushes its first displayed row to the others, so the Scroll
		/// and ValueChanged handlers they raise do not bounce the index back.
		/// </summary>
		bool inScrolling = false;
		/// <summary>
		/// Set during ShowVScrollBar so that resizing the right grid there does not call
		/// LayoutVScrollBar again from SizeChanged.
		/// </summary>
		bool skipDgvRebroSizeChanged = false;

		/// <summary>
		/// Used by the designer and by GetCaption, which only needs the resource-loaded Text.
		/// </summary>
		private DataLinkDefineExcelMappingDialog()
		{	//	デザイナ用
			InitializeComponent();
			// フォントを初期化
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Copies the collection so the list overload can index the titles.
		/// </summary>
		public DataLinkDefineExcelMappingDialog(string propertyID, ICollection<string> excelTitles, string rebroTitle)
			: this(propertyID, new List<string>(excelTitles), rebroTitle)
		{
		}

		public DataLinkDefineExcelMappingDialog(string propertyID, List<string> excelTitles, string rebroTitle)
		{
			InitializeComponent();
			dataGridViewExcel.RowTemplate.ReadOnly = true;
			dataGridViewRebro.RowTemplate.ReadOnly = true;
			// フォントを初期化
			Application.DpiHelper.SetupDefaultFont(this);

			// The designer sets no border; the dialog is made resizable here, and its designed
			// size becomes the smallest allowed.
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;

			this.propertyID = propertyID;

			int count = excelTitles.Count;
			// Setting ColumnCount keeps or trims the designer's three columns and adds text-box
			// columns as needed, so the grid ends up with exactly one column per title.
			dataGridViewExcel.ColumnCount = count;
			int i;
			for (i = 0; i < count; i++)
			{
				var col = dataGridViewExcel.Columns[i];
				col.ReadOnly = true;
				col.SortMode = DataGridViewColumnSortMode.NotSortable;
				col.HeaderText = excelTitles[i];
			}
			dataGridViewRebro.Columns[0].HeaderText = rebroTitle;

			//
			// vScrollBarRebro
			//
			this.panelRebro.SuspendLayout();
			// The scroll bar starts hidden with the grid filling the panel; LayoutVScrollBar shows
			// it once rows overflow.
			vScrollBarRebro.Visible = false;
			vScrollBarRebro.Width = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
			dataGridViewRebro.Width = this.panelRebro.ClientSize.Width;
			this.panelRebro.ResumeLayout(false);
			this.panelRebro.PerformLayout();

			this.rebroFitColWidth = -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelMappingDialog));
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.flatButtonExpand = new FlatButton();
			this.dataGridViewExcel = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewRebro = new ValleLia.Forms.Controls.DataGridView();
			this.Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.labelRebro = new System.Windows.Forms.Label();
			this.labelExcel = new System.Windows.Forms.Label();
			this.panelExcel = new System.Windows.Forms.Panel();
			this.panelRebro = new System.Windows.Forms.Panel();
			this.vScrollBarRebro = new System.Windows.Forms.VScrollBar();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewRebro)).BeginInit();
			this.panelExcel.SuspendLayout();
			this.panelRebro.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonAdd
			// 
			resources.ApplyResources(buttonAdd, "buttonAdd");
			buttonAdd.Name = "buttonAdd";
			buttonAdd.UseVisualStyleBackColor = true;
			buttonAdd.Click += new System.EventHandler(ButtonAdd_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(buttonEdit, "buttonEdit");
			buttonEdit.Name = "buttonEdit";
			buttonEdit.UseVisualStyleBackColor = true;
			buttonEdit.Click += new System.EventHandler(ButtonEdit_Click);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(buttonDelete, "buttonDelete");
			buttonDelete.Name = "buttonDelete";
			buttonDelete.UseVisualStyleBackColor = true;
			buttonDelete.Click += new System.EventHandler(ButtonDelete_Click);
			// 
			// buttonOk
			// 
			resources.ApplyResources(buttonOk, "buttonOk");
			buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOk.Name = "buttonOk";
			buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			// 
			// flatButtonExpand
			// 
			resources.ApplyResources(flatButtonExpand, "flatButtonExpand");
			flatButtonExpand.DropDownButton = true;
			flatButtonExpand.FlatStyle = false;
			flatButtonExpand.Name = "flatButtonExpand";
			flatButtonExpand.ButtonClick += new System.EventHandler(FlatButtonExpand_ButtonClick);
			//
			// dataGridViewExcel
			//
			this.dataGridViewExcel.AllowUserToAddRows = false;
			this.dataGridViewExcel.AllowUserToDeleteRows = false;
			this.dataGridViewExcel.AllowUserToResizeRows = false;
			resources.ApplyResources(dataGridViewExcel, "dataGridViewExcel");
			this.dataGridViewExcel.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewExcel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewExcel.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2,
			this.Column3});
			this.dataGridViewExcel.DisplayDisabled = false;
			this.dataGridViewExcel.EnableHeadersVisualStyles = false;
			this.dataGridViewExcel.MultiSelect = false;
			this.dataGridViewExcel.Name = "dataGridViewExcel";
			this.dataGridViewExcel.ReadOnly = true;
			this.dataGridViewExcel.RowHeadersVisible = false;
			this.dataGridViewExcel.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewExcel.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewExcel_CellDoubleClick);
			this.dataGridViewExcel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.DataGridViewExcel_Scroll);
			this.dataGridViewExcel.SelectionChanged += new System.EventHandler(this.DataGridViewExcel_SelectionChanged);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// dataGridViewRebro
			//
			this.dataGridViewRebro.AllowUserToAddRows = false;
			this.dataGridViewRebro.AllowUserToDeleteRows = false;
			this.dataGridViewRebro.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridViewRebro, "dataGridViewRebro");
			this.dataGridViewRebro.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewRebro.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewRebro.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column});
			this.dataGridViewRebro.DisplayDisabled = false;
			this.dataGridViewRebro.EnableHeadersVisualStyles = false;
			this.dataGridViewRebro.MultiSelect = false;
			this.dataGridViewRebro.Name = "dataGridViewRebro";
			this.dataGridViewRebro.ReadOnly = true;
			this.dataGridViewRebro.RowHeadersVisible = false;
			this.dataGridViewRebro.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewRebro.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewRebro_CellDoubleClick);
			this.dataGridViewRebro.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridViewRebro_RowsAdded);
			this.dataGridViewRebro.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridViewRebro_RowsRemoved);
			this.dataGridViewRebro.Scroll += new System.Windows.Forms.ScrollEventHandler(this.DataGridViewRebro_Scroll);
			this.dataGridViewRebro.SelectionChanged += new System.EventHandler(this.DataGridViewRebro_SelectionChanged);
			this.dataGridViewRebro.SizeChanged += new System.EventHandler(this.DataGridViewRebro_SizeChanged);
			// 
			// Column
			// 
			this.Column.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column, "Column");
			this.Column.Name = "Column";
			this.Column.ReadOnly = true;
			this.Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// labelRebro
			// 
			resources.ApplyResources(this.labelRebro, "labelRebro");
			this.labelRebro.Name = "labelRebro";
			//
			// labelExcel
			//
			resources.ApplyResources(this.labelExcel, "labelExcel");
			this.labelExcel.Name = "labelExcel";
			//
			// panelExcel
			//
			resources.ApplyResources(this.panelExcel, "panelExcel");
			this.panelExcel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelExcel.Controls.Add(this.labelExcel);
			this.panelExcel.Controls.Add(this.dataGridViewExcel);
			this.panelExcel.Name = "panelExcel";
			this.panelExcel.Resize += new System.EventHandler(this.PanelExcel_Resize);
			//
			// panelRebro
			//
			resources.ApplyResources(this.panelRebro, "panelRebro");
			this.panelRebro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelRebro.Controls.Add(this.vScrollBarRebro);
			this.panelRebro.Controls.Add(this.labelRebro);
			this.panelRebro.Controls.Add(this.dataGridViewRebro);
			this.panelRebro.Name = "panelRebro";
			// 
			// vScrollBarRebro
			// 
			resources.ApplyResources(this.vScrollBarRebro, "vScrollBarRebro");
			this.vScrollBarRebro.Name = "vScrollBarRebro";
			this.vScrollBarRebro.ValueChanged += new System.EventHandler(this.VScrollBarRebro_ValueChanged);
			// 
			// DataLinkDefineExcelMappingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = buttonCancel;
			this.Controls.Add(panelRebro);
			this.Controls.Add(panelExcel);
			this.Controls.Add(flatButtonExpand);
			this.Controls.Add(buttonCancel);
			this.Controls.Add(buttonOk);
			this.Controls.Add(buttonDelete);
			this.Controls.Add(buttonEdit);
			this.Controls.Add(buttonAdd);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkDefineExcelMappingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewRebro)).EndInit();
			this.panelExcel.ResumeLayout(false);
			this.panelRebro.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Reads the selection from the right grid only, returning -1 when nothing is selected; the
		/// setter ignores indexes outside 0..Count-1, and selecting a row raises SelectionChanged,
		/// which mirrors it into the Excel grid.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				if (this.dataGridViewRebro.SelectedRows.Count == 0)
				{
					return -1;
				}
				else
				{
					return this.dataGridViewRebro.SelectedRows[0].Index;
				}
			}
			set
			{
				var rows = this.dataGridViewRebro.Rows;
				if (0 <= value && value < Count)
				{
					rows[value].Selected = true;
				}
			}
		}

		/// <summary>
		/// Row count of the right grid, which equals the Excel grid's count because rows are always
		/// added and removed in pairs.
		/// </summary>
		public int Count
		{
			get
			{
				return this.dataGridViewRebro.Rows.Count;
			}
		}

		/// <summary>
		/// The getter rebuilds the list from the grid cells each time; assigning null falls back to
		/// merging the View's spreadsheet rows into whatever the grids already hold.
		/// </summary>
		public List<DataLinkValueMapping> ValueMappings
		{
			get
			{
				return this.GetAllValues();
			}
			set
			{
				if (value != null)
				{
					this.SetAllValues(value);
				}
				else
				{
					this.PickupValuesFromExcel();
				}
			}
		}

		/// <summary>
		/// Builds a throwaway instance through the private constructor only to read its
		/// resource-loaded Text.
		/// </summary>
		public static string GetCaption()
		{
			return new DataLinkDefineExcelMappingDialog().Text;
		}

		/// <summary>
		/// In add mode the change dialog gets only the Excel headers; in edit mode it also gets the
		/// selected row's values, with placeholder cells passed as empty strings. On OK the result
		/// is written into a new or the selected row pair, after which column width and panel
		/// layout are recomputed.
		/// </summary>
		void ShowChangeDialog(bool isAdd)
		{
			var dialog = new DataLinkDefineExcelMappingChangeDialog();
			dialog.AddMode = isAdd;
			if (this.CandidateDict != null
				&& this.CandidateDict.ContainsKey(this.propertyID))
			{
				dialog.CandidateValues = this.CandidateDict[this.propertyID];
			}
			// True when propertyID starts with any one of the three prefixes.
			dialog.RebroCandidateMode = (
				this.propertyID.StartsWith("Custom.")
				|| this.propertyID.StartsWith("Parts.")
				|| this.propertyID.StartsWith("HyperLink.")
				);

			int selectedRowIndex = -1;
			if (isAdd)
			{
				var headerList = new List<string>();
				foreach (System.Windows.Forms.DataGridViewColumn column in this.dataGridViewExcel.Columns)
				{
					string header = column.HeaderText;
					headerList.Add(header);
				}
				dialog.ExcelHeaderTextList = headerList.ToArray();
			}
			else
			{
				// Edit mode needs a selected row; with none the dialog is not shown.
				selectedRowIndex = this.SelectedIndex;
				if (selectedRowIndex < 0)
				{
					return;
				}

				DataLinkValueMapping mapping = new DataLinkValueMapping();
				{
					var headerList = new List<string>();
					var oldValueList = new List<string>();
					foreach (System.Windows.Forms.DataGridViewCell cell in this.dataGridViewExcel.Rows[selectedRowIndex].Cells)
					{
						string value;

						// isEmpty指定がある場合は強制
						bool isEmpty = (bool)cell.Tag;
						if (isEmpty)
						{
							value = "";
						}
						else
						{
							value = cell.Value.ToString();
						}
						oldValueList.Add(value);

						string header = cell.OwningColumn.HeaderText;
						headerList.Add(header);
					}
					mapping.ExcelValueList = oldValueList.ToArray();

					var oldRebroCell = this.dataGridViewRebro.Rows[selectedRowIndex].Cells[0];
					{
						string value;

						// isEmpty指定がある場合は強制
						bool isEmpty = (bool)oldRebroCell.Tag;
						if (isEmpty)
						{
							value = "";
						}
						else
						{
							value = oldRebroCell.Value.ToString();
						}

						mapping.RebroValue = value;
					}

					dialog.Mapping = mapping;
					dialog.ExcelHeaderTextList = headerList.ToArray();
				}
			}

			// Any result other than OK leaves both grids unchanged.
			if (Application.ModalDialog.Show(dialog, "DataLink.DataLinkDefineExcelMappingChangeDialog.FormSize")
				!= DialogResult.OK)
			{
				return;
			}

			var newMapping = dialog.Mapping;
			if (isAdd)
			{
				// The guard stops SelectionChanged from the right grid's new row trying to mirror
				// into the Excel grid before its matching row exists; Rows.Add returns the new
				// row's index, which becomes the target row.
				bool oldSelChanging = this.inSelChanging;
				this.inSelChanging = true;
				selectedRowIndex = this.dataGridViewRebro.Rows.Add();
				this.dataGridViewExcel.Rows.Add();
				this.inSelChanging = oldSelChanging;
			}
			var rebroRow = this.dataGridViewRebro.Rows[selectedRowIndex];
			var excelRow = this.dataGridViewExcel.Rows[selectedRowIndex];

			var rebroValue = newMapping.RebroValue;
			var rebroCell = rebroRow.Cells[0];
			// An empty value is stored as placeholder text with Tag true so GetAllValues can
			// return it as an empty string.
			if (String.IsNullOrEmpty(rebroValue))
			{
				rebroCell.Tag = true;
				rebroCell.Value = "(空白)";
			}
			else
			{
				rebroCell.Tag = false;
				rebroCell.Value = rebroValue;
			}

			int i;
			int cellsCount = excelRow.Cells.Count;			
			var valueList = newMapping.ExcelValueList;
			int valListCount = valueList.Length;
			for (i = 0; i < valListCount; i++)
			{
				string value = valueList[i];
				// Values beyond the grid's column count are dropped.
				if (cellsCount <= i)
				{
					break;
				}
				var cell = excelRow.Cells[i];
				if (String.IsNullOrEmpty(value))
				{
					cell.Tag = true;
					cell.Value = "(空白)";
				}
				else
				{
					cell.Tag = false;
					cell.Value = value;
				}
			}

			this.ResizeRebroDataGridViewColumn();
			this.ResizeDataGridViews();

			return;
		}

		/// <summary>
		/// Adds one mapping with an empty right value for each spreadsheet value list not already
		/// present. For example, with an existing row [A,B]→X and View rows [A,B] and [C,D], only
		/// [C,D]→"" is added; because each new mapping joins the list being searched, repeats
		/// within the View data are added once.
		/// </summary>
		void PickupValuesFromExcel()
		{
			var propID = this.propertyID;

			if (String.IsNullOrEmpty(propID))
			{
				return;
			}

			int i;
			List<DataLinkValueMapping> list = this.GetAllValues();
			var addValueArrays2D = this.View.GetAttrItemValuesFor1xN(propID);
			for (i = 0; i < addValueArrays2D.Length; i++)
			{
				var excelValues = addValueArrays2D[i];
				bool exists = false;
				foreach (var mapping in list)
				{
					if (mapping.IsEqualExcelValueList(excelValues))
					{
						exists = true;
						break;
					}
				}
				if (exists)
				{
					continue;
				}

				var newMapping = new DataLinkValueMapping();
				newMapping.RebroValue = "";
				newMapping.ExcelValueList = excelValues;
				list.Add(newMapping);
			}

			this.SetAllValues(list);

			return;
		}

		/// <summary>
		/// Reads row i of both grids for every Excel row index, relying on the two grids having the
		/// same row count, and converts Tag-true placeholder cells to empty strings.
		/// </summary>
		List<DataLinkValueMapping> GetAllValues()
		{
			var result = new List<DataLinkValueMapping>();

			int count;
			int i, j;

			count = this.dataGridViewExcel.Rows.Count;
			for (i = 0; i < count; i++)
			{
				var mapping = new DataLinkValueMapping();
				System.Windows.Forms.DataGridViewCell rebroCell = this.dataGridViewRebro.Rows[i].Cells[0];
				// Despite its name this holds the right-grid value.
				string excelValue;
				{
					// isEmpty指定がある場合は強制
					bool isEmpty = (bool)rebroCell.Tag;
					if (isEmpty)
					{
						excelValue = "";
					}
					else
					{
						excelValue = rebroCell.Value.ToString();
					}
				}
				mapping.RebroValue = excelValue;

				var cells = this.dataGridViewExcel.Rows[i].Cells;
				int cellcount = cells.Count;
				mapping.ExcelValueList = new string[cellcount];
				for (j = 0; j < cellcount; j++)
				{
					var cell = cells[j];
					string value;
					// isEmpty指定がある場合は強制
					bool isEmpty = (bool)cell.Tag;
					if (isEmpty)
					{
						value = "";
					}
					else
					{
						value = cell.Value.ToString();
					}
					mapping.ExcelValueList[j] = value;
				}

				result.Add(mapping);
			}

			return result;
		}

		/// <summary>
		/// Rebuilds both grids from scratch: clears them, adds all rows at once under the selection
		/// guard, then fills every cell and its Tag. Selection is not restored, so callers that
		/// need it set SelectedIndex afterwards.
		/// </summary>
		void SetAllValues(List<DataLinkValueMapping> list)
		{
			// 一旦クリアして
			bool oldSelChanging = this.inSelChanging;

			this.inSelChanging = true;
			this.dataGridViewRebro.Rows.Clear();
			this.dataGridViewExcel.Rows.Clear();

			this.inSelChanging = oldSelChanging;

			if (list == null || list.Count == 0)
			{
				return;
			}

			int i, j, count;
			DataLinkValueMapping mapping;

			count = list.Count;
			bool oldInSelChanging = this.inSelChanging;
			this.inSelChanging = true;
			this.dataGridViewExcel.Rows.Add(count);
			this.dataGridViewRebro.Rows.Add(count);
			this.inSelChanging = oldInSelChanging;

			for (i = 0; i < count; i++)
			{
				mapping = list[i];
				if (mapping == null)
				{
					continue;
				}

				var rebroCell = this.dataGridViewRebro.Rows[i].Cells[0];
				{
					var rebroValue = mapping.RebroValue;
					if (String.IsNullOrEmpty(rebroValue))
					{
						rebroCell.Tag = true;
						rebroCell.Value = "(空白)";
					}
					else
					{
						rebroCell.Tag = false;
						rebroCell.Value = rebroValue;
					}
				}

				var excelCells = this.dataGridViewExcel.Rows[i].Cells;
				int cellCount = excelCells.Count;
				for (j = 0; j < cellCount; j++)
				{
					var excelCell = excelCells[j];
					var values = mapping.ExcelValueList;

					// A missing list, a short list or an empty entry becomes the placeholder; for
					// three columns and ExcelValueList ["a"] the row shows "a", placeholder,
					// placeholder.
					if (values != null
						&& values.Length > j
						&& !String.IsNullOrEmpty(values[j]))
					{
						var excelValue = mapping.ExcelValueList[j];
						excelCell.Tag = false;
						excelCell.Value = excelValue;
					}
					else
					{
						excelCell.Tag = true;
						excelCell.Value = "(空白)";
					}
				}
			}

			//セルへ値を置いてからサイズを決める
			this.ResizeRebroDataGridViewColumn();
			this.ResizeDataGridViews();

			return;
		}

		/// <summary>
		/// Moves width between the panels so their combined width and the right panel's right edge
		/// stay fixed. Example: right panel 200 wide, fitted width 150, scroll bar hidden gives a
		/// difference of 50, so the right panel becomes 150 wide, shifts 50 right, and the Excel
		/// panel grows by 50.
		/// </summary>
		void ResizeDataGridViews()
		{
			// this.panelRebro.Width == (this.panelExcel.Width + this.panelRebro.Width) - this.panelExcel.Width で、
			// this.panelRebro.Left は this.panelExcel.Right と一致するため、this.panelExcel.Width を変更すれば自動的に変更される。

			int width = this.rebroFitColWidth;
			if (width < 0)
			{
				return;
			}

			// The separate scroll bar sits inside the right panel, so its width is added on top of
			// the column width.
			if (this.vScrollBarRebro.Visible)
			{
				width += this.vScrollBarRebro.Width;
			}

			int newRebroWidth = this.panelRebro.Width - width;

			// Nothing moves when the right panel already has the target width.
			if (newRebroWidth != 0)
			{
				this.panelRebro.Width = width;
				var oldLoc = this.panelRebro.Location;
				oldLoc.X += newRebroWidth;
				this.panelRebro.Location = oldLoc;

				int newExcelWidth = this.panelExcel.Width + newRebroWidth;
				this.panelExcel.Width = newExcelWidth;
			}
			return;
		}

		/// <summary>
		/// Copies the selected row index from one grid to the other, or clears the other grid's
		/// selection, and enables Edit and Delete only when a row is selected. The guard also stops
		/// the target grid's own SelectionChanged from calling back into this method.
		/// </summary>
		void ChangeSelectRows(System.Windows.Forms.DataGridView fromDataGridView, System.Windows.Forms.DataGridView toDataGridView)
		{
			if (this.inSelChanging)
			{
				return;
			}

			this.inSelChanging = true;

			bool isEnabled;
			if (fromDataGridView.SelectedRows.Count > 0)
			{
				int index = fromDataGridView.SelectedRows[0].Index;
				toDataGridView.Rows[index].Selected = true;
				isEnabled = true;
			}
			else
			{
				toDataGridView.ClearSelection();
				isEnabled = false;
			}

			this.buttonEdit.Enabled = isEnabled;
			this.buttonDelete.Enabled = isEnabled;

			this.inSelChanging = false;

			return;
		}

		/// <summary>
		/// Needs a created handle to measure text, so before the form is shown it returns false and
		/// leaves rebroFitColWidth as it was. The width covers every cell of the column plus four
		/// space widths of padding.
		/// </summary>
		bool ResizeRebroDataGridViewColumn()
		{
			if (!this.dataGridViewRebro.IsHandleCreated)
			{
				return false;
			}

			var column = this.dataGridViewRebro.Columns[0];
			this.rebroFitColWidth = column.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true);

			var spaceSize = System.Windows.Forms.TextRenderer.MeasureText(" ", this.dataGridViewRebro.Font);
			int extra = spaceSize.Width * 4;
			this.rebroFitColWidth += extra;

			return (this.rebroFitColWidth >= 0);
		}

		/// <summary>
		/// Showing the bar shrinks the Excel panel by the bar width and moves the right panel left
		/// and widens it by the same amount, so the grid keeps its width and the bar fits at the
		/// panel's right edge; hiding reverses this. Drawing stays suspended throughout to avoid
		/// flicker.
		/// </summary>
		void ShowVScrollBar(bool isShow)
		{
			this.skipDgvRebroSizeChanged = true;

			Application.Windows.SuspendDrawing(this.panelRebro);
			this.panelRebro.SuspendLayout();

			var vscrBarWidth = this.vScrollBarRebro.Width;

			bool continueLayout = true;

			if (isShow)
			{
				if (!this.vScrollBarRebro.Visible)
				{
					int newWidthForPanelExcel = this.panelExcel.Width - vscrBarWidth;
					this.panelExcel.Width = newWidthForPanelExcel;
					//ちらつき防止のため再レイアウトさせない
					int newLeftForPanelRebro = this.panelRebro.Left - vscrBarWidth;
					this.panelRebro.Left = newLeftForPanelRebro;
					int newWidthForPanelRebro = this.panelRebro.Width + vscrBarWidth;
					this.panelRebro.Width = newWidthForPanelRebro;
					continueLayout = false;
				}

				var panelRebroClientSizeWidth = this.panelRebro.ClientSize.Width;
				var newDataGridViewRebroWidth = panelRebroClientSizeWidth - vscrBarWidth;
				// The grid leaves room for the bar, which is placed at the right edge and sized to
				// the panel height below the label.
				this.dataGridViewRebro.Width = newDataGridViewRebroWidth;

				var panelRebroClientSizeWidth1 = this.panelRebro.ClientSize.Width;
				var newLeftForVScrollBarRebro1 = panelRebroClientSizeWidth1 - vscrBarWidth;
				this.vScrollBarRebro.Left = newLeftForVScrollBarRebro1;

				var panelRebroClientSizeHeight = this.panelRebro.ClientSize.Height;
				var labelRebroHeight = this.labelRebro.Height;
				var newHeightForVScrollBarRebro = panelRebroClientSizeHeight - labelRebroHeight;
				this.vScrollBarRebro.Height = newHeightForVScrollBarRebro;
				this.vScrollBarRebro.Visible = true;
			}
			else
			{
				if (this.vScrollBarRebro.Visible)
				{
					int newWidthForPanelExcel = this.panelExcel.Width + vscrBarWidth;
					this.panelExcel.Width = newWidthForPanelExcel;
					//ちらつき防止のため再レイアウトさせない

					int newLeftForPanelRebro = this.panelRebro.Left + vscrBarWidth;
					this.panelRebro.Left = newLeftForPanelRebro;
					int newWidthForPanelRebro = this.panelRebro.Width - vscrBarWidth;
					this.panelRebro.Width = newWidthForPanelRebro;
					continueLayout = false;

					this.vScrollBarRebro.Visible = false;
				}
				this.dataGridViewRebro.Width = this.panelRebro.ClientSize.Width;
			}

			int panelRebroClientSizeWidth2 = this.panelRebro.ClientSize.Width;
			this.labelRebro.Width = panelRebroClientSizeWidth2;

			// When panels were moved, layout is resumed without an immediate pass and then forced
			// once with PerformLayout.
			if (continueLayout)
			{
				this.panelRebro.ResumeLayout();
			}
			else
			{
				this.panelRebro.ResumeLayout(false);
				this.panelRebro.PerformLayout();
			}

			Application.Windows.ResumeDrawing(this.panelRebro, true);

			this.skipDgvRebroSizeChanged = false;

			return;
		}

		/// <summary>
		/// Estimates total row height as template height times row count. Example: 10 rows of 22
		/// give 220, and a 200-high grid with a 23-high header shows 177, so the bar is shown.
		/// </summary>
		void LayoutVScrollBar()
		{
			if (!this.dataGridViewRebro.IsHandleCreated)
			{
				return;
			}

			var gridView = this.dataGridViewRebro;
			var rowHeight =
				 gridView.RowTemplate.Height * gridView.Rows.Count;
			var maxVisibleHeight = this.dataGridViewRebro.Height - this.dataGridViewRebro.ColumnHeadersHeight;
			if (rowHeight > maxVisibleHeight)
			{
				this.ShowVScrollBar(true);
				int rowCount = this.dataGridViewRebro.DisplayedRowCount(false);

				this.vScrollBarRebro.Minimum = 0;
				// With 10 rows and 7 displayed, 10 % 7 is 3, so Maximum is 10 and, with
				// LargeChange 7, the highest value a user can reach is 10 - 7 + 1 = 4; with 14
				// rows, Maximum is 13 and the highest reachable value is 7.
				if (this.dataGridViewRebro.Rows.Count % rowCount == 0)
				{
					int newMaximum = this.dataGridViewRebro.Rows.Count - 1;
					this.vScrollBarRebro.Maximum = newMaximum;
				}
				else
				{
					this.vScrollBarRebro.Maximum = this.dataGridViewRebro.Rows.Count;
				}
				this.vScrollBarRebro.LargeChange = rowCount;
				this.vScrollBarRebro.SmallChange = 1;
				this.vScrollBarRebro.Value = this.dataGridViewRebro.FirstDisplayedScrollingRowIndex;
			}
			else
			{
				this.ShowVScrollBar(false);
			}

			return;
		}

		/// <summary>
		/// Handles exist only from here on, so the column width is measured first, then the panels
		/// are fitted to it, and finally the scroll bar is laid out against the new sizes.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			//Excel側は最後の列が残りの幅に合わせる動作を指定
			int excelCols = this.dataGridViewExcel.ColumnCount;
			// The last Excel column takes whatever width the equal split in PanelExcel_Resize
			// leaves over.
			if (excelCols > 0)
			{
				this.dataGridViewExcel.Columns[excelCols - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
			this.ResizeRebroDataGridViewColumn();
			this.ResizeDataGridViews();
			this.LayoutVScrollBar();

			return;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Only an OK close is validated; Cancel always closes.
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}

			//正常に終了しようとしてるときはチェック
			var list = this.GetAllValues();
			int listCount = list.Count;
			int i, j;
			// Compares every pair of rows, checking the right value before the Excel list, so a
			// pair equal on both reports only the right side. Example: [a]→X, [b]→Y, [a]→Z fails
			// at rows 0 and 2 on the Excel side, and the cancelled close keeps the dialog open.
			for (i = 0; i < listCount - 1; i++)
			{
				var source = list[i];
				for (j = i + 1; j < listCount; j++)
				{
					var target = list[j];
					if (target.IsEqualRebroValue(source.RebroValue))
					{
						Application.MessageBox.ShowError(
							"右側(レブロ列)に、同じ値が入力されています。", this.Text);
						e.Cancel = true;
						break;
					}
					else if (target.IsEqualExcelValueList(source.ExcelValueList))
					{
						Application.MessageBox.ShowError(
							"左側(Excel列)に、同じ値が入力されています。", this.Text);
						e.Cancel = true;
						break;
					}
				}
				if (e.Cancel)
				{
					break;
				}
			}

			return;
		}

		///	「Excelから取り込む」ボタンを押した際にリストを更新するためのイベントハンドラ。
		void ButtonExcel_Click(object sender, EventArgs e)
		{
			// SetAllValues clears the selection, so the previous index is restored, or the last
			// row is selected if the old index is now past the end; an old value of -1 is passed
			// on and ignored by the setter.
			int oldSelectedIndex = this.SelectedIndex;
			this.PickupValuesFromExcel();
			int count = this.Count;
			if (oldSelectedIndex < count)
			{
				this.SelectedIndex = oldSelectedIndex;
			}
			else if (count > 0)
			{
				this.SelectedIndex = count - 1;
			}

			return;
		}

		void ButtonAdd_Click(object sender, EventArgs e)
		{
			this.ShowChangeDialog(true);

			return;
		}

		void ButtonEdit_Click(object sender, EventArgs e)
		{
			this.ShowChangeDialog(false);

			return;
		}

		/// <summary>
		/// Removes the row pair under the selection guard; the RowsRemoved handler then updates the
		/// buttons and scroll bar.
		/// </summary>
		void ButtonDelete_Click(object sender, EventArgs e)
		{
			int index = this.SelectedIndex;

			if (index < 0)
			{
				return;
			}

			bool oldSelChanging = this.inSelChanging;
			this.inSelChanging = true;
			this.dataGridViewRebro.Rows.RemoveAt(index);
			this.dataGridViewExcel.Rows.RemoveAt(index);
			this.inSelChanging = oldSelChanging;

			this.ResizeRebroDataGridViewColumn();
			this.ResizeDataGridViews();

			int count = this.Count;
			if (count > 0)
			{
				// Keeps the same index so the next row takes the deleted one's place; deleting
				// index 4 of 5 rows selects index 3.
				if (index < count)
				{
					this.SelectedIndex = index;
				}
				else
				{
					this.SelectedIndex = count - 1;
				}
			}

			return;
		}

		/// <summary>
		/// Opens the pick-up panel as an owned, non-modal drop-down whose bounds are computed in
		/// screen coordinates from the expand button, and routes its pick-up button to
		/// ButtonExcel_Click.
		/// </summary>
		void FlatButtonExpand_ButtonClick(object sender, EventArgs e)
		{
			System.Windows.Forms.Form dialog = new DataLinkDefineExcelMappingPanel();

			var dropSize = dialog.Size;
			System.Drawing.Rectangle dropContentBounds =
				ValleLia.Forms.ControlPaint.GetDropDownBounds(
				RectangleToScreen(this.flatButtonExpand.Bounds),
				dropSize, true);
			dialog.Bounds = dropContentBounds;

			var form = dialog as DataLinkDefineExcelMappingPanel;
			if (form != null)
			{
				form.PickupButtonClicked += ButtonExcel_Click;
			}

			dialog.Show(this);

			return;
		}

		void DataGridViewExcel_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			int index = e.RowIndex;

			// A double-click on the column header has row index -1 and is ignored.
			if (index < 0)
			{
				return;
			}

			this.ShowChangeDialog(false);

			return;
		}

		void DataGridViewRebro_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			int index = e.RowIndex;

			if (index < 0)
			{
				return;
			}

			this.ShowChangeDialog(false);

			return;
		}

		void DataGridViewRebro_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			// Edit and Delete depend on having rows here, and on having a selection in
			// ChangeSelectRows.
			bool isEnabled = (this.Count > 0) ? true : false;
			this.buttonEdit.Enabled = isEnabled;
			this.buttonDelete.Enabled = isEnabled;

			// Adding rows can make the grid overflow, so the scroll bar range is recomputed.
			this.LayoutVScrollBar();
			return;
		}

		void DataGridViewRebro_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			bool isEnabled = (this.Count > 0) ? true : false;
			this.buttonEdit.Enabled = isEnabled;
			this.buttonDelete.Enabled = isEnabled;

			this.LayoutVScrollBar();
			return;
		}

		void DataGridViewRebro_SelectionChanged(object sender, EventArgs e)
		{
			this.ChangeSelectRows(this.dataGridViewRebro, this.dataGridViewExcel);

			return;
		}

		void DataGridViewExcel_SelectionChanged(object sender, EventArgs e)
		{
			this.ChangeSelectRows(this.dataGridViewExcel, this.dataGridViewRebro);

			return;
		}

		void DataGridViewRebro_Scroll(object sender, ScrollEventArgs e)
		{
			// Only vertical scrolling is mirrored; each grid keeps its own horizontal position.
			if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
			{
				return;
			}

			if (this.inScrolling)
			{
				return;
			}

			this.inScrolling = true;

			// Setting the other grid's first displayed row raises its Scroll event, which the
			// inScrolling guard turns away.
			var index = this.dataGridViewRebro.FirstDisplayedScrollingRowIndex;
			this.dataGridViewExcel.FirstDisplayedScrollingRowIndex = index;
			this.vScrollBarRebro.Value = index;

			this.inScrolling = false;

			return;
		}

		void DataGridViewExcel_Scroll(object sender, ScrollEventArgs e)
		{
			if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
			{
				return;
			}

			if (this.inScrolling)
			{
				return;
			}

			this.inScrolling = true;

			var index = this.dataGridViewExcel.FirstDisplayedScrollingRowIndex;
			this.dataGridViewRebro.FirstDisplayedScrollingRowIndex = index;
			this.vScrollBarRebro.Value = index;

			this.inScrolling = false;

			return;
		}

		void PanelExcel_Resize(object sender, EventArgs e)
		{
			if (this.dataGridViewExcel.Columns.Count == 0)
			{
				return;
			}

			// Splits the panel width equally; 300 pixels over 3 columns gives 100 each.
			int columnWidth = this.panelExcel.Width / this.dataGridViewExcel.Columns.Count;
			foreach (System.Windows.Forms.DataGridViewColumn column in this.dataGridViewExcel.Columns)
			{
				column.Width = columnWidth;
			}
			return;
		}

		void DataGridViewRebro_SizeChanged(object sender, EventArgs e)
		{
			// Resizes made by ShowVScrollBar itself are skipped to avoid a layout loop.
			if (!this.skipDgvRebroSizeChanged)
			{
				this.LayoutVScrollBar();
			}

			return;
		}

		void VScrollBarRebro_ValueChanged(object sender, EventArgs e)
		{
			// Values written by the grid Scroll handlers are ignored, as are changes before the
			// bar has a handle or while it is hidden.
			if (this.inScrolling)
			{
				return;
			}
			if (!this.vScrollBarRebro.IsHandleCreated ||
				!this.vScrollBarRebro.Visible)
			{
				return;
			}
			int index = this.vScrollBarRebro.Value;
			// Only an index of an existing row is pushed to both grids.
			if (0 <= index && index < this.dataGridViewRebro.Rows.Count)
			{
				this.inScrolling = true;

				this.dataGridViewRebro.FirstDisplayedScrollingRowIndex = index;
				this.dataGridViewExcel.FirstDisplayedScrollingRowIndex = index;

				this.inScrolling = false;
			}
			return;
		}
	}
}
