/*
 * A Windows Forms dialog that edits an ordered list of data-link properties in a grid; each row's
 * Tag holds a PropertyInfo, and Properties, SelectedProperties and ValueOrder read their results
 * back from those tags. The caller sets Type, Command, AllowableProperties and the other public
 * fields, then fills rows through Properties or ValueOrder. When the dialog is shown, OnShown
 * arranges the buttons for the Type and removes the order column for every Type except Order. Add
 * and Edit open a property select dialog (Item, Order), a nested ItemFromKeyAdd instance of this
 * same class (Key), or a list picker (add from list), and their results enter the grid through
 * AddToDataGridView or ReplaceToDataGridView, both of which refuse an ID already present. When the
 * select dialog returns Abort, its resume data is kept and this dialog hides with Abort, so the
 * next showing reopens the select dialog straight from OnShown.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Tools;
using ValleLia.Entities;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Drawing;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	/// <summary>
	/// Users can't add, delete or resize rows directly; every row change goes through the buttons,
	/// the Delete key, double-click, or drag-drop reordering enabled in InitializeComponent.
	/// </summary>
	public class DataLinkDefineExcelPropertySettingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Cells are always addressed by column Name strings, so renaming a column in the designer
		/// breaks the lookups in AddToDataGridView, SetDataGridViewColumnOrder and
		/// CellValueChanged.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridViewProperties;
		private ValleLia.Forms.Controls.FlatButton flatButtonDown;
		private ValleLia.Forms.Controls.FlatButton flatButtonUp;
		private ValleLia.Forms.Controls.FlatButton flatButtonAdd;
		private ValleLia.Forms.Controls.FlatButton flatButtonEdit;
		private ValleLia.Forms.Controls.FlatButton flatButtonDel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCategory;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnItem;
		/// <summary>
		/// Combo column whose item list is rebuilt per row by SetDataGridViewColumnOrder; OnShown
		/// removes it from the grid for every Type except Order, and many methods check whether it
		/// is still present.
		/// </summary>
		private System.Windows.Forms.DataGridViewComboBoxColumn ColumnOrder;
		/// <summary>
		/// Shown only for Item and Order by ShowAddFromListButton, which moves Add, Edit and Delete
		/// right by this button's width to make room.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton flatButtonAddFromList;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Selects how buttons behave: Item and Order edit through the property select dialog, Key
		/// through a nested ItemFromKeyAdd dialog, and ItemFromKeyAdd hides everything except the
		/// grid, OK and Cancel.
		/// </summary>
		public enum DialogType
		{
			Item,
			Key,
			Order,
			ItemFromKeyAdd
		}
		
		/// <summary>
		/// Payload stored in each grid row's Tag; the grid shows Category and Name, and the order
		/// combo reflects Type.
		/// </summary>
		public class PropertyInfo
		{
			public string ID;
			public string Category;
			public string Name;
			
			/// <summary>
			/// Updated in place by CellValueChanged when the user picks another entry in the order
			/// combo, so ValueOrder reads the user's choice from here.
			/// </summary>
			public ValleLia.Tools.DataLinkValueOrder.Type Type;
			/// <summary>
			/// When false, the SettingOrder entry is left out of this row's order combo.
			/// </summary>
			public bool IsSettingOrderValid;
			
		}
		
		/// <summary>
		/// Must be set before Properties is assigned, because the Properties setter filters rows by
		/// it, and before the dialog is shown, because OnShown lays out the buttons from it.
		/// </summary>
		public DialogType Type;
		/// <summary>
		/// Applied to the grid's MultiSelect in OnShown, so changing it after the dialog is shown
		/// has no effect until the next showing.
		/// </summary>
		public bool SingleSelectMode;
		/// <summary>
		/// When true, SelectionChanged enables OK only while at least one row is selected.
		/// </summary>
		public bool RequestSelectMode;
		public Command Command;
		/// <summary>
		/// Source of candidates for add from list and of category names for the select dialog;
		/// adding or removing properties in the four user categories also changes it through
		/// SetUserPropertyIDToAllowableProperties and RemoveUserPropertyIDFromAllowableProperties.
		/// </summary>
		public ValleLia.Tools.DataLinkPropertyLibrary AllowableProperties;
		/// <summary>
		/// May be null; every use checks for null first. Names are property IDs and the matching
		/// values are used as display names.
		/// </summary>
		public ValleLia.Tools.ValueList ReservedProperties;
		/// <summary>
		/// In Item mode SelectionChanged calls Contains on it, so it must be non-null there; a
		/// selected ID found in it disables Edit and Delete.
		/// </summary>
		public HashSet<string> AttrItemPropertyIDs;
		/// <summary>
		/// Candidate rows for the nested dialog opened in Key mode; ShowSettingDialog enumerates
		/// it, so it must be non-null when Add or Edit is used in Key mode.
		/// </summary>
		public IEnumerable<PropertyInfo> ItemPropertiesForKey;
		public ValleLia.Tools.LoadedExternalPropertyNames LoadedExternalPropertyNames;
		public ValleLia.Tools.CustomPropertySettings CustomPropertySettings;
		/// <summary>
		/// Resume state saved when the select dialog returns Abort; ShowSelectDialog consumes it
		/// and sets it back to null on the next opening.
		/// </summary>
		DataLinkExcelPropertySelectData propertySelectData;
		
		/// <summary>
		/// True while code fills cells, so CellValueChanged doesn't write partly built values back
		/// into the row's PropertyInfo.
		/// </summary>
		bool skipValueChangedEvent;
		
		/// <summary>
		/// The same object given to the ValueOrder setter; the getter clears and refills this
		/// instance instead of making a new one whenever the order column is present.
		/// </summary>
		ValleLia.Tools.DataLinkValueOrder valueOrder;
		
		public event EventHandler PropertySelectRowsAdded;
		
		/// <summary>
		/// If anything in the body throws, the finally block disposes the half-built form.
		/// GC.KeepAlive(this) calls here and throughout only keep the form reachable up to that
		/// point and change no result.
		/// </summary>
		public DataLinkDefineExcelPropertySettingDialog(): base()
		{
			bool initialized = false;
			try {
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// Overrides the None border style set in InitializeComponent, so the form can be
				// resized but never below the scaled 310 by 176 minimum set next.
				FormBorderStyle = FormBorderStyle.Sizable;
				Size size;
				size = new Size(ValleLia.Application.DpiHelper.ToDevice(310), ValleLia.Application.DpiHelper.ToDevice(176));
				this.MinimumSize = size;
				GC.KeepAlive(this);
				initialized = true;
			} finally {
				if (!initialized)
					base.Dispose(true);
			}
		}
		
		/// <summary>
		/// Disposes the designer components container when one exists; called from Dispose(true)
		/// before the base class disposes.
		/// </summary>
		void Dispose_()
		{
			IContainer components;
			components = this.components;
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Designer-style setup: creates the controls, applies localized resources, links the up
		/// and down buttons to the grid for row moves and wires every event handler.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources;
			resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelPropertySettingDialog));
			this.dataGridViewProperties = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnCategory = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnItem = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnOrder = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDel = new ValleLia.Forms.Controls.FlatButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.flatButtonAddFromList = new ValleLia.Forms.Controls.FlatButton();

			System.Windows.Forms.DataGridViewColumn[] gridViewColumns;
			(this.dataGridViewProperties).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewProperties
			// 
			resources.ApplyResources(this.dataGridViewProperties, "dataGridViewProperties");
			this.dataGridViewProperties.AllowDrop = true;
			this.dataGridViewProperties.AllowUserToAddRows = false;
			this.dataGridViewProperties.AllowUserToDeleteRows = false;
			this.dataGridViewProperties.AllowUserToResizeRows = false;
			Color color;
			color = System.Drawing.SystemColors.Window;
			this.dataGridViewProperties.BackgroundColor = color;
			gridViewColumns = new System.Windows.Forms.DataGridViewColumn[3];
			(gridViewColumns)[0] = ColumnCategory;
			(gridViewColumns)[1] = ColumnItem;
			(gridViewColumns)[2] = ColumnOrder;
			this.dataGridViewProperties.Columns.AddRange(gridViewColumns);
			this.dataGridViewProperties.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewProperties.Name = "dataGridViewProperties";
			this.dataGridViewProperties.NotClearLastSelectByEnter = true;
			this.dataGridViewProperties.RowHeadersVisible = false;
			this.dataGridViewProperties.RowsDownButton = this.flatButtonDown;
			this.dataGridViewProperties.RowsUpButton = this.flatButtonUp;
			this.dataGridViewProperties.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewProperties.ShowCellErrors = false;
			this.dataGridViewProperties.ShowRowErrors = false;
			this.dataGridViewProperties.CellDoubleClick += this.DataGridViewProperties_CellDoubleClick;
			this.dataGridViewProperties.CellValueChanged += this.DataGridViewProperties_CellValueChanged;
			this.dataGridViewProperties.DataError += this.DataGridViewProperties_DataError;
			this.dataGridViewProperties.SelectionChanged += this.DataGridViewProperties_SelectionChanged;
			this.dataGridViewProperties.KeyDown += this.DataGridViewProperties_KeyDown;
			// 
			// ColumnCategory
			// 
			resources.ApplyResources(this.ColumnCategory, "ColumnCategory");
			this.ColumnCategory.Name = "ColumnCategory";
			this.ColumnCategory.ReadOnly = true;
			this.ColumnCategory.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnItem
			// 
			this.ColumnItem.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColumnItem, "ColumnItem");
			this.ColumnItem.Name = "ColumnItem";
			this.ColumnItem.ReadOnly = true;
			this.ColumnItem.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnOrder
			// 
			this.ColumnOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			resources.ApplyResources(this.ColumnOrder, "ColumnOrder");
			this.ColumnOrder.MaxDropDownItems = 3;
			this.ColumnOrder.Name = "ColumnOrder";
			// 
			// flatButtonDown
			// 
			resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
			this.flatButtonDown.ButtonImageKey = "ArrowDown";
			this.flatButtonDown.FlatStyle = false;
			this.flatButtonDown.Name = "flatButtonDown";
			this.flatButtonDown.ShowImage = true;
			this.flatButtonDown.ShowText = false;
			this.flatButtonDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonDown.TextSingleLine = true;
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "ArrowUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ShowText = false;
			this.flatButtonUp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonUp.TextSingleLine = true;
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAdd.TextSingleLine = true;
			this.flatButtonAdd.ButtonClick += this.FlatButtonAdd_ButtonClick;
			// 
			// flatButtonEdit
			// 
			resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
			this.flatButtonEdit.FlatStyle = false;
			this.flatButtonEdit.Name = "flatButtonEdit";
			this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonEdit.TextSingleLine = true;
			this.flatButtonEdit.ButtonClick += this.FlatButtonEdit_ButtonClick;
			// 
			// flatButtonDel
			// 
			resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
			this.flatButtonDel.FlatStyle = false;
			this.flatButtonDel.Name = "flatButtonDel";
			this.flatButtonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonDel.TextSingleLine = true;
			this.flatButtonDel.ButtonClick += this.FlatButtonDel_ButtonClick;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// flatButtonAddFromList
			// 
			resources.ApplyResources(this.flatButtonAddFromList, "flatButtonAddFromList");
			this.flatButtonAddFromList.FlatStyle = false;
			this.flatButtonAddFromList.Name = "flatButtonAddFromList";
			this.flatButtonAddFromList.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAddFromList.TextSingleLine = true;
			this.flatButtonAddFromList.ButtonClick += this.FlatButtonAddFromList_ButtonClick;

			// 
			// DataLinkDefineExcelPropertySettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.flatButtonAddFromList);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.flatButtonDown);
			this.Controls.Add(this.flatButtonUp);
			this.Controls.Add(this.flatButtonDel);
			this.Controls.Add(this.flatButtonEdit);
			this.Controls.Add(this.flatButtonAdd);
			this.Controls.Add(this.dataGridViewProperties);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkDefineExcelPropertySettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			(this.dataGridViewProperties).EndInit();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Copies the delegate to a local first, so a handler removed between the null check and
		/// the call can't make the call fail on null.
		/// </summary>
		protected void raise_PropertySelectRowsAdded(object value0, EventArgs value1)
		{
			EventHandler eh;
			eh = this.PropertySelectRowsAdded;
			if (eh != null)
				eh(value0, value1);
		}

		/// <summary>
		/// Returns a new list in grid order on each call, but the PropertyInfo objects are the
		/// rows' own tags, so changing them changes the row data.
		/// </summary>
		public IEnumerable<PropertyInfo> Properties {
			get {
				List<PropertyInfo> propertyInfos;
				IEnumerator rowEnumerator;
				propertyInfos = new List<PropertyInfo>();
				rowEnumerator = this.dataGridViewProperties.Rows.GetEnumerator();
				try {
					while (rowEnumerator.MoveNext())
					{
						DataGridViewRow row;
						row = (DataGridViewRow)rowEnumerator.Current;
						propertyInfos.Add((PropertyInfo)(row.Tag));
					}
				}
				finally { IDisposable d = rowEnumerator as IDisposable; if (d != null) d.Dispose(); }
				GC.KeepAlive(this);
				return propertyInfos;
			}
			set {
				IEnumerator<PropertyInfo> infoEnumerator;
				// Clears first, so assigning replaces all rows; entries with a duplicate ID are
				// dropped by AddToDataGridView.
				this.ClearDataGridView();
				infoEnumerator = value.GetEnumerator();
				try {
					while (infoEnumerator.MoveNext())
					{
						PropertyInfo info;
						info = infoEnumerator.Current;
						// In Key and ItemFromKeyAdd modes, rows with either of these two
						// categories are left out; the first is the category the ValueOrder setter
						// gives reserved properties.
						if ((Type == DialogType.ItemFromKeyAdd || Type == DialogType.Key) && (info.Category == "プロパティ以外の項目" || info.Category == "プロパティ以外の項目(イメージ)")) {
						    continue;
						}
						this.Add(info);
					}
				}
				finally { if (infoEnumerator != null) infoEnumerator.Dispose(); }
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// With the order column gone (every Type except Order after OnShown) the stored object
		/// comes back unchanged; otherwise it is rebuilt from the rows, so row position sets
		/// priority. For example, rows A (Same) and B below it lead to Add(A, Same) then Add(B,
		/// ...).
		/// </summary>
		public ValleLia.Tools.DataLinkValueOrder ValueOrder {
			get {
				IEnumerator<PropertyInfo> infoEnumerator;
				if (!(this.dataGridViewProperties.Columns.Contains(this.ColumnOrder))) {
					GC.KeepAlive(this);
					return this.valueOrder;
				}
				this.valueOrder.Clear();
				infoEnumerator = this.GetDataGridViewItems().GetEnumerator();
				try {
					while (infoEnumerator.MoveNext())
					{
						PropertyInfo info;
						info = infoEnumerator.Current;
						this.valueOrder.Add(info.ID, info.Type);
					}
				}
				finally { if (infoEnumerator != null) infoEnumerator.Dispose(); }
				GC.KeepAlive(this);
				return this.valueOrder;
			}
			// The value is always stored, but rows are rebuilt only while the order column exists;
			// that includes any time before OnShown, whatever the Type.
			set {
				IEnumerator<String> idEnumerator;
				this.valueOrder = value;
				if (!(this.dataGridViewProperties.Columns.Contains(this.ColumnOrder))) {
					GC.KeepAlive(this);
					return;
				}
				this.ClearDataGridView();
				idEnumerator = value.PriorityList.GetEnumerator();
				try {
					while (idEnumerator.MoveNext())
					{
						string propertyID;
						propertyID = idEnumerator.Current;
						ValueList reservedProperties;
						reservedProperties = this.ReservedProperties;
						// Reserved IDs get the fixed category and their display name from
						// ReservedProperties, and never offer SettingOrder.
						if (reservedProperties != null && reservedProperties.ContainsName(propertyID)) {
						    PropertyInfo samePriorityInfo;
						    samePriorityInfo = new PropertyInfo();
						    samePriorityInfo.ID = propertyID;
						    samePriorityInfo.Category = "プロパティ以外の項目";
						    samePriorityInfo.Name = this.ReservedProperties.get_ValueOfName(propertyID);
						    samePriorityInfo.Type = value[propertyID];
						    samePriorityInfo.IsSettingOrderValid = false;
						    this.Add(samePriorityInfo);
						}
						else {
						    ValleLia.Tools.PropertyInfo propertyInfo;
						    // IDs that are neither reserved nor found in Application.PropertyInfos
						    // are skipped, so they disappear from the grid and from the next
						    // ValueOrder read.
						    propertyInfo = Application.PropertyInfos[propertyID];
						    if (propertyInfo != null) {
						        PropertyInfo info;
						        info = new PropertyInfo();
						        info.ID = propertyID;
						        info.Category = propertyInfo.Category;
						        info.Name = propertyInfo.Name;
						        info.Type = value[propertyID];
						        info.IsSettingOrderValid = this.Command.IsExistDataLinkSortInfo(propertyID);
						        this.Add(info);
						    }
						}
					}
				}
				finally { if (idEnumerator != null) idEnumerator.Dispose(); }
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Order follows SelectedRows enumeration, unlike GetSelectedDataGridViewItems, which sorts
		/// by row index. ShowSettingDialog reads this from the nested dialog after it closes with
		/// OK.
		/// </summary>
		public PropertyInfo[] SelectedProperties {
			get {
				List<PropertyInfo> propertyInfos;
				IEnumerator rowEnumerator;
				propertyInfos = new List<PropertyInfo>();
				rowEnumerator = this.dataGridViewProperties.SelectedRows.GetEnumerator();
				try {
					while (rowEnumerator.MoveNext())
					{
						DataGridViewRow row;
						row = (DataGridViewRow)rowEnumerator.Current;
						propertyInfos.Add((PropertyInfo)(row.Tag));
					}
				}
				finally { IDisposable d = rowEnumerator as IDisposable; if (d != null) d.Dispose(); }
				PropertyInfo[] array;
				array = propertyInfos.ToArray();
				GC.KeepAlive(this);
				return array;
			}
		}

		/// <summary>
		/// Only changes pending resume data from an aborted select dialog; with none pending the
		/// call does nothing, and null or empty text becomes an empty name.
		/// </summary>
		public void SetPropertyNameToSelectDlg(String text)
		{
			String propertyName;
			if (this.propertySelectData != null) {
			    if (string.IsNullOrEmpty(text)) {
			        propertyName = "";
			    } else {
			        propertyName = text;
			    }
			    this.propertySelectData.PropertyName = propertyName;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends without selecting or scrolling; null info or an ID already in the grid is
		/// ignored.
		/// </summary>
		public void Add(PropertyInfo info)
		{
			AddToDataGridView(info, false);
		}

		/// <summary>
		/// Only Item and ItemFromKeyAdd get the scaled 440 height; other types keep their current
		/// height.
		/// </summary>
		public void SetDefaultHeight()
		{
			if (Type == DialogType.Item || Type == DialogType.ItemFromKeyAdd){
			    this.Height = Application.DpiHelper.ToDevice(440);
			}
			GC.KeepAlive(this);
		}

		void ClearDataGridView()
		{
			this.dataGridViewProperties.Rows.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Linear scan that returns the first row whose tag ID equals propertyID, or null. It
		/// assumes every row's Tag is a PropertyInfo, which holds because rows are only created in
		/// AddToDataGridView.
		/// </summary>
		DataGridViewRow FindDataGridView(String propertyID)
		{
			IEnumerator rowEnumerator;
			rowEnumerator = this.dataGridViewProperties.Rows.GetEnumerator();
			try {
				while (rowEnumerator.MoveNext())
				{
					DataGridViewRow row;
					row = (DataGridViewRow)rowEnumerator.Current;
					if (((PropertyInfo)(row.Tag)).ID == propertyID) {
					    GC.KeepAlive(this);
					    return row;
					}
				}
			}
			finally { IDisposable d = rowEnumerator as IDisposable; if (d != null) d.Dispose(); }
			GC.KeepAlive(this);
			return null;
		}

		bool ContainsDataGridView(String propertyID)
		{
			int found;
			if (this.FindDataGridView(propertyID) == null) {
			    found = 0;
			} else {
			    found = 1;
			}
			return found != 0;
		}

		/// <summary>
		/// The row is added empty with its Tag set, then its cells are filled while
		/// skipValueChangedEvent is true. With scroll, the new row is selected and scrolled into
		/// view, but other selected rows stay selected, so callers clear the selection before their
		/// first add.
		/// </summary>
		void AddToDataGridView(PropertyInfo info, bool scroll)
		{
			if (info != null && !this.ContainsDataGridView(info.ID)) {
			    this.skipValueChangedEvent = true;
			    DataGridViewRow row;
			    DataGridViewRow gridViewRow;
			    int index;
			    gridViewRow = new DataGridViewRow();
			    gridViewRow.Tag = info;
			    index = this.dataGridViewProperties.Rows.Add(gridViewRow);
			    row = this.dataGridViewProperties.Rows[index];
			    row.Cells["ColumnCategory"].Value = info.Category;
			    row.Cells["ColumnItem"].Value = info.Name;
			    // After OnShown has removed the order column there is no combo cell to fill, so
			    // this step is skipped.
			    if (this.dataGridViewProperties.Columns.Contains("ColumnOrder")) {
			        this.SetDataGridViewColumnOrder(row, info.Type, info.IsSettingOrderValid);
			    }
			    if (scroll) {
			        row.Selected = true;
			        this.dataGridViewProperties.FirstDisplayedScrollingRowIndex = index;
			    }
			    this.skipValueChangedEvent = false;
			}
		}

		/// <summary>
		/// Does nothing when the new ID already exists anywhere in the grid, including the row
		/// being edited: choosing A again while editing row A leaves the row untouched. Otherwise
		/// the cells and Tag of the old row are replaced in place, keeping its position.
		/// </summary>
		void ReplaceToDataGridView(String oldPropertyID, PropertyInfo newPropertyInfo)
		{
			if (!this.ContainsDataGridView(newPropertyInfo.ID)) {
			    DataGridViewRow row;
			    row = this.FindDataGridView(oldPropertyID);
			    if (row != null) {
			        this.skipValueChangedEvent = true;
			        row.Cells["ColumnCategory"].Value = newPropertyInfo.Category;
			        row.Cells["ColumnItem"].Value = newPropertyInfo.Name;
			        if (this.dataGridViewProperties.Columns.Contains("ColumnOrder")) {
			            this.SetDataGridViewColumnOrder(row, newPropertyInfo.Type, newPropertyInfo.IsSettingOrderValid);
			        }
			        row.Tag = newPropertyInfo;
			        // Repaints the grid so the replaced cell values are shown at once.
			        this.dataGridViewProperties.Invalidate();
			        this.skipValueChangedEvent = false;
			    }
			}
		}

		/// <summary>
		/// Rebuilds this row's combo items from the DataLinkValueOrder value list, keeping only
		/// entries whose Name parses as an order type, and keeping SettingOrder only when
		/// isSettingOrderValid is true. The first entry kept becomes the selection unless a later
		/// one matches selectType. With entries named Same and SettingOrder, selectType
		/// SettingOrder and isSettingOrderValid false, only Same is offered and chosen.
		/// </summary>
		void SetDataGridViewColumnOrder(DataGridViewRow row, ValleLia.Tools.DataLinkValueOrder.Type selectType, bool isSettingOrderValid)
		{
			String selectValue;
			if (!(this.dataGridViewProperties.Columns.Contains("ColumnOrder"))) {
				GC.KeepAlive(this);
				return;
			}
			System.Windows.Forms.DataGridViewComboBoxCell cell;
			cell = (System.Windows.Forms.DataGridViewComboBoxCell)(row.Cells["ColumnOrder"]);
			cell.Items.Clear();
			selectValue = null;
			ValleLia.Tools.ValueList list;
			list = Application.ValueLists["DataLinkValueOrder"];
			IEnumerator<ValleLia.Tools.ValueListItem> itemEnumerator;
			itemEnumerator = list.GetEnumerator();
			try {
				while (itemEnumerator.MoveNext())
				{
					ValleLia.Tools.ValueListItem item;
					item = itemEnumerator.Current;
					ValleLia.Tools.DataLinkValueOrder.Type type;
					type = default(ValleLia.Tools.DataLinkValueOrder.Type);
					if (Enum.TryParse<ValleLia.Tools.DataLinkValueOrder.Type>(item.Name, out type)) {
					    if (type != ValleLia.Tools.DataLinkValueOrder.Type.SettingOrder || isSettingOrderValid == true) {
					        // The first entry kept is the fallback selection; an entry equal to
					        // selectType then overwrites it.
					        if (string.IsNullOrEmpty(selectValue) || type == selectType){
					            selectValue = item.Value;
					        }
					        cell.Items.Add(item.Value);
					    }
					}
				}
			}
			finally { if (itemEnumerator != null) itemEnumerator.Dispose(); }
			// If no entry qualifies, the cell's value is left unset and the combo has no items.
			if (!string.IsNullOrEmpty(selectValue)) {
			    cell.Value = selectValue;
			}
			if (this.dataGridViewProperties.CurrentCell == cell) {
			    this.dataGridViewProperties.CurrentCell = row.Cells["ColumnCategory"];
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same result as the Properties getter; ValueOrder uses it to read rows in grid order.
		/// </summary>
		IEnumerable<PropertyInfo> GetDataGridViewItems()
		{
			List<PropertyInfo> infos;
			IEnumerator rowEnumerator;
			infos = new List<PropertyInfo>();
			rowEnumerator = this.dataGridViewProperties.Rows.GetEnumerator();
			try {
				while (rowEnumerator.MoveNext())
				{
					DataGridViewRow row;
					row = (DataGridViewRow)rowEnumerator.Current;
					infos.Add((PropertyInfo)(row.Tag));
				}
			}
			finally { IDisposable d = rowEnumerator as IDisposable; if (d != null) d.Dispose(); }
			GC.KeepAlive(this);
			return infos;
		}

		/// <summary>
		/// Returns the topmost selected row's info, or null when nothing is selected.
		/// </summary>
		PropertyInfo GetSelectedDataGridViewItem()
		{
			PropertyInfo[] selectedItems;
			selectedItems = this.GetSelectedDataGridViewItems();
			if (0 < selectedItems.Length) {
			    return selectedItems[0];
			}
			return null;
		}

		/// <summary>
		/// A SortedList keyed by row Index puts the result in top-to-bottom grid order, whatever
		/// order SelectedRows yields.
		/// </summary>
		PropertyInfo[] GetSelectedDataGridViewItems()
		{
			SortedList<int, PropertyInfo> selectedSortedList;
			IList<PropertyInfo> selectedList;
			PropertyInfo[] selectedArray;
			IEnumerator rowEnumerator;
			selectedSortedList = new SortedList<int, PropertyInfo>();
			rowEnumerator = this.dataGridViewProperties.SelectedRows.GetEnumerator();
			try {
				while (rowEnumerator.MoveNext())
				{
					DataGridViewRow row;
					row = (DataGridViewRow)rowEnumerator.Current;
					selectedSortedList.Add(row.Index, (PropertyInfo)(row.Tag));
				}
			}
			finally { IDisposable d = rowEnumerator as IDisposable; if (d != null) d.Dispose(); }
			selectedList = selectedSortedList.Values;
			selectedArray = new PropertyInfo[selectedList.Count];
			selectedList.CopyTo(selectedArray, 0);
			GC.KeepAlive(this);
			return selectedArray;
		}

		/// <summary>
		/// Range check, so -1 (a header cell) or an index past the end returns false instead of
		/// throwing.
		/// </summary>
		bool IsDataGridViewRowSelected(int rowIndex)
		{
			bool selected;
			int rowCount;
			rowCount = this.dataGridViewProperties.Rows.Count;
			if (0 <= rowIndex && rowIndex < rowCount) {
			    selected = this.dataGridViewProperties.Rows[rowIndex].Selected;
			    GC.KeepAlive(this);
			    return selected;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// The selection is copied to an array first, because removing rows changes SelectedRows
		/// and it can't be enumerated while changing.
		/// </summary>
		void DeleteSelectedDataGridViewRows()
		{
			DataGridViewRow[] rows;
			int i;
			rows = new DataGridViewRow[this.dataGridViewProperties.SelectedRows.Count];
			this.dataGridViewProperties.SelectedRows.CopyTo(rows, 0);
			i = 0;
			if (0 < rows.Length) {
			    do {
			        DataGridViewRow row;
			        row = (DataGridViewRow)(rows[i]);
			        this.dataGridViewProperties.Rows.Remove(row);
			        i += 1;
			    } while (i < rows.Length);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the select dialog in add mode when propertyInfo is null, otherwise in edit mode
		/// prefilled with its category and name. Pending resume data wins over prefilling and is
		/// used only once. Returns true on OK, where newPropertyInfo may still be null if the
		/// chosen ID maps to no known property. On Abort it saves resume data, hides this dialog
		/// with Abort and returns false.
		/// </summary>
		bool ShowSelectDialog(PropertyInfo propertyInfo, ref PropertyInfo newPropertyInfo)
		{
			DataLinkDefineExcelPropertySelectDialog selectDialog;
			List<String> usedPropertyIDs;
			IEnumerator<PropertyInfo> infoEnumerator;
			DialogResult result;
			String key;
			usedPropertyIDs = new List<String>();
			// IDs already in the grid are passed to the select dialog as used IDs, each only once.
			infoEnumerator = this.Properties.GetEnumerator();
			try {
				while (infoEnumerator.MoveNext())
				{
					PropertyInfo info;
					info = infoEnumerator.Current;
					if (!(usedPropertyIDs.Contains(info.ID))) {
					    usedPropertyIDs.Add(info.ID);
					}
				}
			}
			finally { if (infoEnumerator != null) infoEnumerator.Dispose(); }
			int isAdd;
			if (propertyInfo == null) {
			    isAdd = 1;
			} else {
			    isAdd = 0;
			}
			selectDialog = new DataLinkDefineExcelPropertySelectDialog(this.LoadedExternalPropertyNames, this.CustomPropertySettings);
			selectDialog.UsedPropertyIDs.AddRange(usedPropertyIDs);
			selectDialog.IsAdd = isAdd != 0;
			selectDialog.Command = this.Command;
			selectDialog.CategoryDict = this.AllowableProperties.CategoryDict;
			if (this.propertySelectData != null) {
			    selectDialog.SetResumeData(this.propertySelectData);
			    this.propertySelectData = null;
			} else if (propertyInfo != null) {
			    selectDialog.PropertyCategoryName = propertyInfo.Category;
			    selectDialog.PropertyKey = propertyInfo.Name;
			}
			result = Application.ModalDialog.Show(selectDialog, this, "Cmd.DataLinkDefineExcelPropertySelectDialog.Size");
			if (result == DialogResult.OK) {
			    key = selectDialog.PropertyID;
			    ValueList reservedProperties;
			    reservedProperties = this.ReservedProperties;
			    // A reserved ID keeps the category and name shown in the select dialog, order type
			    // Same, and never offers SettingOrder.
			    if (reservedProperties != null && reservedProperties.ContainsName(key))
			    {
			        newPropertyInfo = new PropertyInfo();
			        newPropertyInfo.ID = key;
			        newPropertyInfo.Category = selectDialog.PropertyCategoryName;
			        newPropertyInfo.Name = selectDialog.PropertyKey;
			        newPropertyInfo.Type = ValleLia.Tools.DataLinkValueOrder.Type.Same;
			        newPropertyInfo.IsSettingOrderValid = false;
			        GC.KeepAlive(this);
			        return true;
			    }
			    String commonKey;
			    // Other IDs are mapped to a common key through Command; the new row takes the ID,
			    // category and name of the property found for that key, not the key picked in the
			    // dialog.
			    commonKey = this.Command.GetDataLinkPropertyIDCommonKey(key);
			    ValleLia.Tools.PropertyInfo commonPropertyInfo;
			    commonPropertyInfo = Application.PropertyInfos[commonKey];
			    if (commonPropertyInfo != null) {
			        newPropertyInfo = new PropertyInfo();
			        newPropertyInfo.ID = commonPropertyInfo.ID;
			        newPropertyInfo.Category = commonPropertyInfo.Category;
			        newPropertyInfo.Name = commonPropertyInfo.Name;
			        newPropertyInfo.Type = ValleLia.Tools.DataLinkValueOrder.Type.Same;
			        // Outside Order mode IsSettingOrderValid stays at its default false.
			        if (this.Type == DialogType.Order) {
			            newPropertyInfo.IsSettingOrderValid = this.Command.IsExistDataLinkSortInfo(commonKey);
			        }
			    }
			    else {
			        newPropertyInfo = null;
			    }
			    GC.KeepAlive(this);
			    return true;
			} else if (result == DialogResult.Abort) {
			    this.propertySelectData = selectDialog.GetResumeData();
			    this.DialogResult = DialogResult.Abort;
			    this.Hide();
			}
			return false;
		}

		/// <summary>
		/// Opens a nested instance of this dialog in ItemFromKeyAdd mode, listing only
		/// ItemPropertiesForKey entries not already in this grid, and requiring a selection before
		/// OK. On OK, newPropertyInfoArray receives the nested dialog's selected rows.
		/// </summary>
		bool ShowSettingDialog(bool singleSelectMode, ref PropertyInfo[] newPropertyInfoArray)
		{
			List<PropertyInfo> itemPropertiesForKey;
			IEnumerator<PropertyInfo> infoEnumerator;
			DataLinkDefineExcelPropertySettingDialog settingDialog;
			itemPropertiesForKey = new List<PropertyInfo>();
			infoEnumerator = this.ItemPropertiesForKey.GetEnumerator();
			try {
				while (infoEnumerator.MoveNext())
				{
					PropertyInfo info;
					info = infoEnumerator.Current;
					if (!(this.ContainsDataGridView(info.ID))) {
					    itemPropertiesForKey.Add(info);
					}
				}
			}
			finally { if (infoEnumerator != null) infoEnumerator.Dispose(); }
			settingDialog = new DataLinkDefineExcelPropertySettingDialog();
			settingDialog.Text = "項目の設定";
			settingDialog.Type = DialogType.ItemFromKeyAdd;
			settingDialog.SingleSelectMode = singleSelectMode;
			settingDialog.RequestSelectMode = true;
			settingDialog.Command = this.Command;
			settingDialog.AttrItemPropertyIDs = this.AttrItemPropertyIDs;
			// Assigned after Type, so the ItemFromKeyAdd filter in the Properties setter applies
			// to these rows.
			settingDialog.Properties = itemPropertiesForKey;
			settingDialog.SetDefaultHeight();
			if (Application.ModalDialog.Show(settingDialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.ItemFromKeyAdd.Size") == DialogResult.OK) {
			    newPropertyInfoArray = settingDialog.SelectedProperties;
			    GC.KeepAlive(this);
			    return true;
			}
			return false;
		}

		/// <summary>
		/// Shows or hides the add-from-list button, moving Add, Edit and Delete by its width and
		/// changing MinimumSize.Width by the same amount. If the button is already in the requested
		/// state nothing moves, so repeat calls don't shift twice. With a width of 80, each of the
		/// three buttons moves 80 right and the minimum width grows by 80.
		/// </summary>
		void ShowAddFromListButton(bool isShow)
		{
			System.Windows.Forms.Control[] controls;
			int width;
			Size size;
			
			controls = new System.Windows.Forms.Control[3];
			controls[0] = this.flatButtonAdd;
			controls[1] = this.flatButtonEdit;
			controls[2] = this.flatButtonDel;
			width = flatButtonAddFromList.Width;
			size = this.MinimumSize;
			if (isShow) {
				if (this.flatButtonAddFromList.Visible) {
					GC.KeepAlive(this);
				} else {
					this.SuspendLayout();
					int i;
					i = 0;
					if (0 < controls.Length) {
						do {
							System.Windows.Forms.Control control;
							control = (System.Windows.Forms.Control)(controls[i]);
							control.Left += width;
							i += 1;
						} while (i < controls.Length);
					}
		
					this.flatButtonAddFromList.Visible = true;
					size.Width += width;
					this.MinimumSize = size;
					this.ResumeLayout();
				}
			}
			else {
				if (!(this.flatButtonAddFromList.Visible)) {
					GC.KeepAlive(this);
				} else {
					this.SuspendLayout();
					
					this.flatButtonAddFromList.Visible = false;
					int i2;
					i2 = 0;
					if (0 < controls.Length) {
						do {
							System.Windows.Forms.Control control2;
							control2 = (System.Windows.Forms.Control)(controls[i2]);
							control2.Left -= width;
							i2 += 1;
						} while (i2 < controls.Length);
					}
		
					size.Width -= width;
					this.MinimumSize = size;
					this.ResumeLayout();
				}
			}
		}

		/// <summary>
		/// Hides every control except OK, Cancel and the grid, stretches the grid from its top to
		/// the bottom of the Add button to fill the freed space, and turns off drag-drop.
		/// </summary>
		void HideButtons()
		{
			int height;
			
			this.SuspendLayout();
			int top;
			top = this.dataGridViewProperties.Top;
			height = this.flatButtonAdd.Bottom - top;
			IEnumerator controlEnumerator;
			controlEnumerator = (IEnumerator)(this.Controls.GetEnumerator());
			try {
				while (controlEnumerator.MoveNext())
				{
					Control current;
					current = (Control)controlEnumerator.Current;
					if (current != this.buttonOK && current != this.buttonCancel && current != this.dataGridViewProperties) {
					    current.Visible = false;
					}
				}
			}
			finally { IDisposable d = controlEnumerator as IDisposable; if (d != null) d.Dispose(); }
			this.dataGridViewProperties.Height = height;
			this.dataGridViewProperties.AllowDrop = false;
			this.ResumeLayout();
		}

		/// <summary>
		/// AllowableProperties is updated first, because the IDs are read from the selected rows
		/// that the next step removes.
		/// </summary>
		void DeleteSelectedItems()
		{
			int i;
			PropertyInfo[] infos;
			
			infos = this.GetSelectedDataGridViewItems();
			i = 0;
			if (0 < infos.Length) {
			    do {
			        this.RemoveUserPropertyIDFromAllowableProperties(infos[i].ID);
			        i += 1;
			    } while (i < infos.Length);
			}
			this.DeleteSelectedDataGridViewRows();
		}

		/// <summary>
		/// Only the four user categories compared here are added. A category already in
		/// AllowableProperties gets the entry added; a missing one is created, except for the
		/// fourth string, which is never created here.
		/// </summary>
		void SetUserPropertyIDToAllowableProperties(PropertyInfo info)
		{
			String category;
			category = info.Category;
			if (category == "カスタム" || category == "部材情報" || category == "ハイパーリンク" || category == "イメージ") {
			    if (this.AllowableProperties.ContainsCategory(category)) {
			        this.AllowableProperties.AddToCategory(category, info.ID, info.Name);
			        this.AllowableProperties.AddUnionPropertyID(info.ID);
			    }
			    else if (category != "イメージ") {
			        this.AllowableProperties.Add(category, info.ID, info.Name);
			        this.AllowableProperties.AddUnionPropertyID(info.ID);
			    }
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Looks up the category through Application.PropertyInfos, not the row. It removes the ID
		/// only for the four user categories, and only when ContainsPinList is true for that
		/// category and name and AllowableProperties has the category.
		/// </summary>
		void RemoveUserPropertyIDFromAllowableProperties(String propertyID)
		{
			ValleLia.Tools.PropertyInfo propertyInfo;
			propertyInfo = Application.PropertyInfos[propertyID];
			if (propertyInfo != null && (propertyInfo.Category == "カスタム" || propertyInfo.Category == "部材情報" || propertyInfo.Category == "ハイパーリンク" || propertyInfo.Category == "イメージ")) {
			    if (!(DataLinkDefineExcelPropertySelectDialog.ContainsPinList(propertyInfo.Category, propertyInfo.Name))) {
			        GC.KeepAlive(this);
			        return;
			    }
			    if (!(this.AllowableProperties.ContainsCategory(propertyInfo.Category))) {
			        GC.KeepAlive(this);
			        return;
			    }
			    this.AllowableProperties.RemoveFromCategory(propertyInfo.Category, propertyID);
			    this.AllowableProperties.RemoveUnionPropertyID(propertyID);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs the nested dialog with multi-select; the selection is cleared before the first new
		/// row, and each added row is then selected and scrolled to. Returned IDs already in the
		/// grid are skipped.
		/// </summary>
		void AddButtonEventForKey()
		{
			PropertyInfo[] newPropertyInfoArray;
			bool firstLoop;
			newPropertyInfoArray = null;
			if (this.ShowSettingDialog(false, ref newPropertyInfoArray)) {
			    firstLoop = true;
			    PropertyInfo[] newInfos;
			    newInfos = newPropertyInfoArray;
			    int i;
			    i = 0;
			    if (0 < newPropertyInfoArray.Length) {
			        do {
			            PropertyInfo newInfo;
			            newInfo = newInfos[i];
			            if (firstLoop) {
			                this.dataGridViewProperties.ClearSelection();
			            }
			            this.AddToDataGridView(newInfo, true);
			            firstLoop = false;
			            i += 1;
			        } while (i < newPropertyInfoArray.Length);
			    }
			}
		}

		/// <summary>
		/// Runs the nested dialog in single-select mode and replaces the topmost selected row with
		/// the first returned property, subject to ReplaceToDataGridView's duplicate rule.
		/// </summary>
		void EditButtonEventForKey()
		{
			PropertyInfo info;
			PropertyInfo[] newPropertyInfoArray;
			newPropertyInfoArray = null;
			if (this.ShowSettingDialog(true, ref newPropertyInfoArray)) {
			    if (0 < newPropertyInfoArray.Length) {
			        info = this.GetSelectedDataGridViewItem();
			        if (info != null) {
			            this.ReplaceToDataGridView(info.ID, newPropertyInfoArray[0]);
			        }
			    }
			}
		}

		/// <summary>
		/// A null result, meaning the key mapped to no property, or an ID already in the grid shows
		/// an error instead of adding. A successful add also registers a user-category property in
		/// AllowableProperties.
		/// </summary>
		void AddButtonEventForSettingOrder()
		{
			String errorMessage;
			PropertyInfo newPropertyInfo;
			newPropertyInfo = null;
			if (this.ShowSelectDialog(null, ref newPropertyInfo)) {
			    errorMessage = "";
			    if (newPropertyInfo == null) {
			        errorMessage = "設定したプロパティ項目は正しくありません。";
			    }
			    else if (this.ContainsDataGridView(newPropertyInfo.ID)) {
			        errorMessage = "すでに存在するプロパティ項目です。";
			    }
			    if (string.IsNullOrEmpty(errorMessage)) {
			        this.dataGridViewProperties.ClearSelection();
			        this.AddToDataGridView(newPropertyInfo, true);
			        this.SetUserPropertyIDToAllowableProperties(newPropertyInfo);
			    }
			    else {
			        Application.MessageBox.ShowError(errorMessage, this.Text);
			    }
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only a null result is reported here; a duplicate ID makes ReplaceToDataGridView leave
		/// the row unchanged, while the AllowableProperties updates below run either way.
		/// </summary>
		void EditButtonEventForSettingOrder()
		{
			String errorMessage;
			PropertyInfo newPropertyInfo;
			newPropertyInfo = null;
			PropertyInfo oldPropertyInfo;
			oldPropertyInfo = this.GetSelectedDataGridViewItem();
			newPropertyInfo = null;
			if (this.ShowSelectDialog(oldPropertyInfo, ref newPropertyInfo)) {
			    errorMessage = "";
			    if (newPropertyInfo == null) {
			        errorMessage = "設定したプロパティ項目は正しくありません。";
			    }
			    if (string.IsNullOrEmpty(errorMessage)) {
			        this.ReplaceToDataGridView(oldPropertyInfo.ID, newPropertyInfo);
			        this.RemoveUserPropertyIDFromAllowableProperties(oldPropertyInfo.ID);
			        this.SetUserPropertyIDToAllowableProperties(newPropertyInfo);
			    }
			    else {
			        Application.MessageBox.ShowError(errorMessage, this.Text);
			    }
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Forwards the list picker's rows-added event to PropertySelectRowsAdded subscribers.
		/// </summary>
		void RowsAddedForPropertySelectDialog(object sender, EventArgs e)
		{
			this.raise_PropertySelectRowsAdded(sender, e);
		}

		/// <summary>
		/// Without resume data this lays out the buttons for the Type and removes the order column
		/// unless Type is Order. With resume data, left from an Abort during an earlier showing
		/// when the layout was already done, it reopens the select dialog in add or edit mode
		/// instead.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			DataLinkExcelPropertySelectData resumeData;
			int multiSelect;
			base.OnShown(e);
			if (this.SingleSelectMode) {
			    multiSelect = 0;
			} else {
			    multiSelect = 1;
			}
			this.dataGridViewProperties.MultiSelect = multiSelect != 0;
			resumeData = this.propertySelectData;
			if (resumeData == null) {
			    if (this.Type == DialogType.Item || this.Type == DialogType.Order) {
			        this.ShowAddFromListButton(true);
			    }
			    else if (this.Type == DialogType.Key) {
			        this.ShowAddFromListButton(false);
			    }
			    else if (this.Type == DialogType.ItemFromKeyAdd) {
			        this.HideButtons();
			    }
			    if (this.Type != DialogType.Order) {
			        if (this.dataGridViewProperties.Columns.Contains(this.ColumnOrder)) {
			            this.dataGridViewProperties.Columns.Remove(this.ColumnOrder);
			        }
			    }
			} else if (resumeData.AddMode) {
			    this.AddButtonEventForSettingOrder();
			} else {
			    // Edit goes through the Visible and Enabled checks of FlatButtonEdit_ButtonClick,
			    // so it only reopens if the edit button is still enabled by the current selection.
			    this.FlatButtonEdit_ButtonClick(this, null);
			}
		}

		/// <summary>
		/// Edit is enabled only for exactly one selected row, and Delete for one or more; in Item
		/// mode any selected ID in AttrItemPropertyIDs disables both. With two rows selected and
		/// neither in that set, Edit is off and Delete is on. OK is changed only when
		/// RequestSelectMode is true.
		/// </summary>
		void DataGridViewProperties_SelectionChanged(object sender, EventArgs e)
		{
			PropertyInfo[] selectedItems;
			bool containsAttrItemProperty;
			int selectedItemCount;
			
			containsAttrItemProperty = false;
			selectedItems = this.GetSelectedDataGridViewItems();
			if (this.Type == DialogType.Item) {
			    int i;
			    i = 0;
			    if (0 < selectedItems.Length) {
			        do {
			            PropertyInfo info;
			            info = selectedItems[i];
			            if (this.AttrItemPropertyIDs.Contains(info.ID)) {
			                containsAttrItemProperty = true;
			                break;
			            }
			            i += 1;
			        } while (i < selectedItems.Length);
			    }
			}
			selectedItemCount = selectedItems.Length;
			byte editEnabled;
			if (!containsAttrItemProperty && selectedItemCount == 1) {
			    editEnabled = 1;
			} else {
			    editEnabled = 0;
			}
			this.flatButtonEdit.Enabled = editEnabled != 0;
			byte delEnabled;
			if (!containsAttrItemProperty && selectedItemCount > 0) {
			    delEnabled = 1;
			} else {
			    delEnabled = 0;
			}
			this.flatButtonDel.Enabled = delEnabled != 0;
			if (this.RequestSelectMode) {
			    byte okEnabled;
			    if (selectedItemCount > 0) {
			        okEnabled = 1;
			    } else {
			        okEnabled = 0;
			    }
			    this.buttonOK.Enabled = okEnabled != 0;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Header cells are ignored: a column index of -1 fails the first test and a row index of
		/// -1 fails IsDataGridViewRowSelected. Edit still applies its own Visible and Enabled
		/// checks.
		/// </summary>
		void DataGridViewProperties_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (0 <= e.ColumnIndex && this.IsDataGridViewRowSelected(e.RowIndex)) {
			    this.FlatButtonEdit_ButtonClick(sender, e);
			}
		}

		/// <summary>
		/// Maps the combo's display text back to an entry name through the DataLinkValueOrder value
		/// list, parses it as an order type and stores it in the row's PropertyInfo. Text with no
		/// matching name or an unparsable name leaves Type unchanged.
		/// </summary>
		void DataGridViewProperties_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (!(this.skipValueChangedEvent)) {
			    if (0 <= e.ColumnIndex && 0 <= e.RowIndex) {
			        if (this.dataGridViewProperties.Columns[e.ColumnIndex].Name == "ColumnOrder") {
			            object value;
			            String valueText;
			            ValleLia.Tools.DataLinkValueOrder.Type valueOrderType;
			            value = this.dataGridViewProperties["ColumnOrder", e.RowIndex].Value;
			            if (value != null) {
			                valueText = value.ToString();
			            }
			            else {
			                valueText = "";
			            }
			            valueOrderType = default(ValleLia.Tools.DataLinkValueOrder.Type);
			            String typeText;
			            typeText = Application.ValueLists["DataLinkValueOrder"].get_NameOfValue(valueText);
			            if (!string.IsNullOrEmpty(typeText)) {
			                if (Enum.TryParse<ValleLia.Tools.DataLinkValueOrder.Type>(typeText, out valueOrderType)) {
			                    ((PropertyInfo)(this.dataGridViewProperties.Rows[e.RowIndex].Tag)).Type = valueOrderType;
			                }
			            }
			        }
			    }
			    GC.KeepAlive(this);
			}
		}

		void DataGridViewProperties_KeyDown(object sender, KeyEventArgs e)
		{
			// The Delete key acts like the Delete button, including its visible and enabled checks.
			if (e.KeyCode == Keys.Delete) {
			    this.FlatButtonDel_ButtonClick(sender, e);
			}
		}

		/// <summary>
		/// Having any handler attached keeps DataGridView from showing its default error dialog for
		/// a cell data error.
		/// </summary>
		void DataGridViewProperties_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
		{
			e.Cancel = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Add does nothing while the button is hidden, as after HideButtons in ItemFromKeyAdd
		/// mode, which also has no branch here.
		/// </summary>
		void FlatButtonAdd_ButtonClick(object sender, EventArgs e)
		{
			if (!this.flatButtonAdd.Visible) {
				GC.KeepAlive(this);
			} else if (this.Type == DialogType.Key) {
				this.AddButtonEventForKey();
			} else if (this.Type == DialogType.Order || this.Type == DialogType.Item) {
				this.AddButtonEventForSettingOrder();
			}
		}

		/// <summary>
		/// exceptIDs collects the allowable IDs not yet in the grid and is passed to the picker as
		/// PropertyIDs, while reserved properties not in the grid go in as ExtraPropertyIDs. Each
		/// ID picked that AllowableProperties knows is added with order type Same; the selection is
		/// cleared before the first one. SettingOrder validity is looked up only in Order mode.
		/// </summary>
		void FlatButtonAddFromList_ButtonClick(object sender, EventArgs e)
		{
			if (!this.flatButtonAddFromList.Visible) {
				GC.KeepAlive(this);
			} else {
				List<ValleLia.Tools.PropertyInfo> reservedInfos;
				PropertyExportPropertySelectDialog propertySelectDialog;
				PropertyInfo newPropertyInfo;
				StringCollection exceptIDs;
				IEnumerator<String> idEnumerator;
				exceptIDs = new StringCollection();
				idEnumerator = this.AllowableProperties.GetAllPropertyIDs(this.ReservedProperties).GetEnumerator();
				try {
					while (idEnumerator.MoveNext())
					{
						String id;
						id = idEnumerator.Current;
						if (!(this.ContainsDataGridView(id))) {
						    exceptIDs.Add(id);
						}
					}
				}
				finally { if (idEnumerator != null) idEnumerator.Dispose(); }
				reservedInfos = new List<ValleLia.Tools.PropertyInfo>();
				IEnumerator<ValleLia.Tools.PropertyInfo> reservedEnumerator;
				reservedEnumerator = this.AllowableProperties.GetReservedPropertyIDs(this.ReservedProperties).GetEnumerator();
				try {
					while (reservedEnumerator.MoveNext())
					{
						ValleLia.Tools.PropertyInfo info;
						info = reservedEnumerator.Current;
						if (!(this.ContainsDataGridView(info.ID))) {
						    reservedInfos.Add(info);
						}
					}
				}
				finally { if (reservedEnumerator != null) reservedEnumerator.Dispose(); }
				propertySelectDialog = new PropertyExportPropertySelectDialog();
				propertySelectDialog.ShowPartsStemInfo = true;
				propertySelectDialog.NotTextLinkOnly = true;
				propertySelectDialog.PropertyIDs = exceptIDs;
				propertySelectDialog.ExtraPropertyIDs = reservedInfos;
				propertySelectDialog.CheckDataLink = true;
				DataGridViewTextBoxColumn valueColumn;
				valueColumn = new DataGridViewTextBoxColumn();
				valueColumn.Name = "dataLinkPropertyValueColumn";
				valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				valueColumn.ReadOnly = true;
				valueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				valueColumn.HeaderText = "プロパティ値";
				propertySelectDialog.AddColumn(valueColumn);
				// Lets subscribers to PropertySelectRowsAdded react to rows the picker adds, for
				// example to fill the extra value column.
				propertySelectDialog.DataGridViewRowsAdded += this.RowsAddedForPropertySelectDialog;
				if (Application.ModalDialog.Show(propertySelectDialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineExcelPropertySettingDialog.SelectDlg.Size") == DialogResult.OK) {
				    bool isFirstProperty;
				    isFirstProperty = true;
				    List<string>.Enumerator selectedIdEnumerator;
				    selectedIdEnumerator = propertySelectDialog.GetSelectPropertyIDs().GetEnumerator();
				    if (selectedIdEnumerator.MoveNext())
				    {
				        do {
				            string id;
				            id = selectedIdEnumerator.Current;
				            ValleLia.Tools.DataLinkProperty property;
				            property = this.AllowableProperties.GetProperty(id);
				            if (property != null) {
				                if (isFirstProperty) {
				                    this.dataGridViewProperties.ClearSelection();
				                }
				                newPropertyInfo = new PropertyInfo();
				                newPropertyInfo.ID = id;
				                newPropertyInfo.Category = property.CategoryName;
				                newPropertyInfo.Name = property.PropertyName;
				                newPropertyInfo.Type = DataLinkValueOrder.Type.Same;
				                if (this.Type == DialogType.Order) {
				                    newPropertyInfo.IsSettingOrderValid = this.Command.IsExistDataLinkSortInfo(id);
				                }
				                this.AddToDataGridView(newPropertyInfo, true);
				                isFirstProperty = false;
				            }
				        } while (selectedIdEnumerator.MoveNext());
				    }
				}
			}
		}

		/// <summary>
		/// Does nothing unless the Edit button is both visible and enabled, so double-click and the
		/// resume path obey the same selection rules as a click.
		/// </summary>
		void FlatButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			if (this.flatButtonEdit.Visible && this.flatButtonEdit.Enabled) {
			    if (this.Type == DialogType.Key) {
			        this.EditButtonEventForKey();
			    }
			    else if (this.Type == DialogType.Order || this.Type == DialogType.Item) {
			        this.EditButtonEventForSettingOrder();
			    }
			}
			else {
			    GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The Delete key reaches here too, so it removes rows only when SelectionChanged has
		/// enabled the button.
		/// </summary>
		void FlatButtonDel_ButtonClick(object sender, EventArgs e)
		{
			if (this.flatButtonDel.Visible && this.flatButtonDel.Enabled) {
			    this.DeleteSelectedItems();
			}
			else {
			    GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Dispose_ runs first and base disposal still happens if it throws; finalizer-path calls
		/// skip Dispose_ and go straight to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
			    try { this.Dispose_(); } finally { base.Dispose(true); }
			}
			else { base.Dispose(false); }
		}
	}
}
