/*
 * A picker dialog that lists the document's non-disabled properties under bold category header
 * rows and lets the user choose one property and a title. The caller sets DocumentSettings, and
 * optionally SelectPropertyID and InitTitleName, before showing it. OnShown fills the grid and
 * applies the initial title. While the user moves through rows, the title follows the selected
 * property's name until the user types a different title. The OK button is enabled only while the
 * title is non-empty and a property row, not a header row, is selected. On OK the chosen ID is
 * written back to SelectPropertyID.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

#endregion

namespace ValleLia.Commands.Drawing
{
	public class PropertyExportPropertySelectDialog : Form
	{
		private ValueBox valueBoxTitle;
		private ValleLia.Forms.Controls.DataGridView dataGridViewMain;
		private Button buttonOK;
		private Button buttonCancel;
		private DataGridViewTextBoxColumn ColumnProperty;
		private DataGridViewTextBoxColumn ColumnValue;
		private Container components;

		/// <summary>
		/// InitializeDataGridView dereferences this field from OnShown, so it must be set before
		/// the dialog is shown.
		/// </summary>
		public DocumentSettings DocumentSettings = null;
		/// <summary>
		/// Works in both directions: on input it marks the row to preselect, and after an OK close
		/// it holds the chosen ID. Cancel leaves it as it was.
		/// </summary>
		public string SelectPropertyID = null;
		public string InitTitleName = null;

		/// <summary>
		/// Grid index of the last property row whose name was copied into the title. A value of -1
		/// means no such row yet.
		/// </summary>
		private int prevSelectedIndex;
		/// <summary>
		/// Stays true once IsTitleModified reports a user edit, so later selections stop
		/// overwriting the title.
		/// </summary>
		private bool userTitleModified;

		public PropertyExportPropertySelectDialog()
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				prevSelectedIndex = -1;
				// The designer sets the border style to None, so the sizable border and the
				// DPI-scaled minimum size are applied here, after InitializeComponent.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.MinimumSize = new Size(DpiHelper.ToDevice(190), DpiHelper.ToDevice(176)); // 190,176

			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if( components != null ) components.Dispose();
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportPropertySelectDialog));
			this.valueBoxTitle = new ValleLia.Forms.Controls.ValueBox();
			this.dataGridViewMain = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnProperty = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).BeginInit();
			this.SuspendLayout();
			// 
			// valueBoxTitle
			// 
			resources.ApplyResources(this.valueBoxTitle, "valueBoxTitle");
			this.valueBoxTitle.Name = "valueBoxTitle";
			this.valueBoxTitle.ValueChanged += new System.EventHandler(this.ValueBoxTitle_ValueChanged);
			// 
			// dataGridViewMain
			// 
			this.dataGridViewMain.AllowUserToAddRows = false;
			this.dataGridViewMain.AllowUserToDeleteRows = false;
			this.dataGridViewMain.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridViewMain, "dataGridViewMain");
			this.dataGridViewMain.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnProperty,
            this.ColumnValue});
			this.dataGridViewMain.DisplayDisabled = false;
			this.dataGridViewMain.MultiSelect = false;
			this.dataGridViewMain.Name = "dataGridViewMain";
			this.dataGridViewMain.ReadOnly = true;
			this.dataGridViewMain.RowHeadersVisible = false;
			this.dataGridViewMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewMain.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewMain_CellDoubleClick);
			this.dataGridViewMain.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridViewMain_ColumnDividerDoubleClick);
			this.dataGridViewMain.SelectionChanged += new System.EventHandler(this.DataGridViewMain_SelectionChanged);
			// 
			// ColumnProperty
			// 
			resources.ApplyResources(this.ColumnProperty, "ColumnProperty");
			this.ColumnProperty.Name = "ColumnProperty";
			this.ColumnProperty.ReadOnly = true;
			this.ColumnProperty.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnValue
			// 
			this.ColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColumnValue, "ColumnValue");
			this.ColumnValue.Name = "ColumnValue";
			this.ColumnValue.ReadOnly = true;
			this.ColumnValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
			// PropertyExportPropertySelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.dataGridViewMain);
			this.Controls.Add(this.valueBoxTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertyExportPropertySelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).EndInit();
			this.ResumeLayout(false);

		}

		public string TitleName
		{
			get
			{
				return this.valueBoxTitle.Value;
			}

			set
			{
				this.valueBoxTitle.Value = value;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The grid is filled first because the OK state depends on the current selection.
			this.InitializeDataGridView();
			this.buttonOK.Enabled = this.IsButtonOKEnabled();
			// A supplied InitTitleName overrides the title. Otherwise the current title is
			// recorded in InitTitleName.
			if(!string.IsNullOrEmpty(this.InitTitleName))
			{
				this.TitleName = this.InitTitleName;
			}
			else
			{
				this.InitTitleName = this.TitleName;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed( e );
			if(this.DialogResult == DialogResult.OK)
			{
				// The property ID is read from the selected row only when the dialog closed with
				// OK.
				this.SelectPropertyID = this.GetSelectedPropertyID();
			}
		}

		private void InitializeDataGridView()
		{
			this.dataGridViewMain.Rows.Clear();

			// Add rows
			System.Collections.Specialized.StringCollection IDs = new System.Collections.Specialized.StringCollection();
			foreach( string iD in this.DocumentSettings.GetPropertyIDs() )
			{
				// Properties in the Disable state get no row.
				if( this.DocumentSettings.GetPropertyState( iD ) !=
					ValleLia.Databases.DbEntity.PropertyState.Disable )
				{
					IDs.Add( iD );
				}
			}
			Font boldFont = new Font( this.dataGridViewMain.Font, FontStyle.Bold );
			PropertyInfo[] propertyInfos = Application.PropertyInfos.GetInfos( IDs, true );
			ValleLia.Tools.StringCollection keys = new ValleLia.Tools.StringCollection();
			for( int i = 0; i < propertyInfos.Length; i++ )
			{
				PropertyInfo info = propertyInfos[ i ];

				// A header row is added only the first time a category appears, so properties sit
				// under their own header only if propertyInfos lists each category's entries
				// together.
				if( !keys.Contains( info.Category ) )
				{
					DataGridViewRow categoryRow = this.dataGridViewMain.Rows[
								this.dataGridViewMain.Rows.Add()];
					keys.Add( info.Category );
					categoryRow.DefaultCellStyle.BackColor =
						Color.LightSteelBlue;
					categoryRow.DefaultCellStyle.SelectionBackColor =
						Color.LightSteelBlue;
					categoryRow.DefaultCellStyle.SelectionForeColor =
						SystemColors.ControlText;
					categoryRow.Cells[ 0 ].Value = info.Category;
					categoryRow.Cells[ 0 ].Style.Font = boldFont;
					// A null Tag marks a header row. GetSelectedPropertyID returns "" for it,
					// which keeps OK disabled and stops the title from following it.
					categoryRow.Tag = null;
				}

				DataGridViewRow row = this.dataGridViewMain.Rows[
							this.dataGridViewMain.Rows.Add()];
				row.Cells[ "ColumnProperty" ].Value = info.Name;
				row.Cells[ "ColumnValue" ].Value =
					this.DocumentSettings.GetPropertyText( info.ID );
				row.Tag = info.ID;
				// Preselects the row for the incoming SelectPropertyID.
				if( this.SelectPropertyID == info.ID )
				{
					row.Selected = true;
				}
			}

			foreach( DataGridViewColumn column in this.dataGridViewMain.Columns )
			{
				this.ResizeColumnWidth( column );
			}
		}

		private bool IsButtonOKEnabled()
		{
			if( string.IsNullOrEmpty( this.TitleName ) )
			{
				return false;
			}
			return !string.IsNullOrEmpty( this.GetSelectedPropertyID() );
		}

		private DataGridViewRow GetSelectedRow()
		{
			// MultiSelect is off, so the first selected row is the only one, and null means
			// nothing is selected.
			IEnumerator rows =
				this.dataGridViewMain.SelectedRows.GetEnumerator();
			while( rows.MoveNext() )
			{
				return (DataGridViewRow)rows.Current;
			}

			return null;
		}

		private string GetSelectedPropertyID()
		{
			DataGridViewRow row = this.GetSelectedRow();
			if( row != null && row.Tag != null )
			{
				return row.Tag.ToString();
			}
			// Returns an empty string rather than null, so callers can test it with IsNullOrEmpty.
			return "";
		}

		/// <summary>
		/// Decides whether the title should count as the user's own. An empty title returns false,
		/// so the next selection fills it. If titleModified is already true it stays true.
		/// Otherwise the title is compared with the previous row's name. Example: the previous row
		/// is Weight; a title of "Weight" returns false and is replaced, while "Mass" returns true
		/// and is kept.
		/// </summary>
		private bool IsTitleModified( bool titleModified )
		{
			if( string.IsNullOrEmpty( this.TitleName ) )
			{
				return false;
			}
			if( !titleModified && this.prevSelectedIndex >= 0 )
			{
				DataGridViewRow row = this.dataGridViewMain.Rows[
							this.prevSelectedIndex];
				if( row.Tag != null )
				{
					return row.Cells[ "ColumnProperty" ].Value.ToString() !=
						this.TitleName;
				}
				return false;
			}
			return true;
		}

		//----

		private void ResizeColumnWidth( DataGridViewColumn column )
		{
			// Bug Fix: マウスドラッグ拡大後、ダブルクリックしても縮まらない
			int w = column.HeaderCell.ContentBounds.Left +
					column.HeaderCell.PreferredSize.Width;
			// Fits the column to its cells excluding the header, then widens it back to the
			// header's content left edge plus its preferred width, so the column can shrink after
			// a manual drag but never hides its header text.
			this.dataGridViewMain.AutoResizeColumn(
				column.Index,
				DataGridViewAutoSizeColumnMode.AllCellsExceptHeader );
			if( column.Width < w )
			{
				column.Width = w;
			}
		}

		private void ValueBoxTitle_ValueChanged( object sender, EventArgs e )
		{
			this.buttonOK.Enabled = this.IsButtonOKEnabled();
		}

		private void DataGridViewMain_SelectionChanged( object sender,
			EventArgs e )
		{
			DataGridViewRow row = this.GetSelectedRow();
			if( row != null )
			{
				if( row.Tag != null )
				{
					bool titleModified = this.IsTitleModified(
						this.userTitleModified);
					// Stores the result so a detected edit persists across later selections.
					this.userTitleModified =
						(titleModified ? true : false);
					if( !titleModified )
					{
						this.TitleName = row.Cells[ "ColumnProperty" ].
							Value.ToString();
					}
					// Updated only for property rows, so selecting a header row keeps the last
					// property row as the comparison base.
					this.prevSelectedIndex = row.Index;
				}
			}
			else
			{
				// With no selection the title is left alone, and only the modified flag is
				// refreshed.
				this.userTitleModified = this.IsTitleModified(
					this.userTitleModified);
			}
			this.buttonOK.Enabled = this.IsButtonOKEnabled();
		}

		private void DataGridViewMain_ColumnDividerDoubleClick( object sender,
			DataGridViewColumnDividerDoubleClickEventArgs e )
		{
			if( e.ColumnIndex >= 0 &&
				e.ColumnIndex < this.dataGridViewMain.Columns.Count &&
				e.Button == MouseButtons.Left )
			{
				// Marks the event handled so the grid's own autosize does not run in place of
				// ResizeColumnWidth.
				e.Handled = true;
				this.ResizeColumnWidth( this.dataGridViewMain.Columns[
					e.ColumnIndex] );
			}
		}

		private void DataGridViewMain_CellDoubleClick( object sender,
			DataGridViewCellEventArgs e )
		{
			if( e.RowIndex >= 0 &&
				e.RowIndex < this.dataGridViewMain.Rows.Count &&
				e.ColumnIndex >= 0 &&
				e.ColumnIndex < this.dataGridViewMain.Columns.Count )
			{
				// A double-click closes with OK only on the selected row and only when OK would be
				// enabled, so double-clicking a header row does nothing.
				if( this.dataGridViewMain.Rows[e.RowIndex].Selected &&
					this.IsButtonOKEnabled() )
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
		}
	}
}
