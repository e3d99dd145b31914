/*
 * Lists selectable properties in a single-select grid and lets the caller read back the chosen
 * one. The constructor fills the grid from the given ID collection, drops properties whose
 * category is in the exclusion list, and tags each row with its PropertyInfo. When the form is
 * shown, it selects the row whose ID matches the value set through SelectedProperty, or the first
 * row if none was set, so SelectedProperty must be assigned before showing. The OK button is
 * enabled only while exactly one row is selected, and GetSelectPropertyInfo returns that row's
 * tag.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 配置記号一括配置プロパティ選択用ダイアログクラスです。
	/// </summary>
	public class MarkerBulkPlacementPropertySelectDialog : Form
	{
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.DataGridView dataGridViewProperty;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.DataGridViewTextBoxColumn categoryNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn propertyNameColumn;

		private System.ComponentModel.Container components = null;

		private StringCollection propertyIDs;
		private string selectedProperty;

		/// <summary>
		/// 初期選択プロパティを設定します。
		/// </summary>
		public string SelectedProperty { set { this.selectedProperty = value; } }

		/// <summary>
		/// プロパティ選択用ダイアログクラスの新しいインスタンスを初期化します。
		/// </summary>
		public MarkerBulkPlacementPropertySelectDialog( StringCollection propertyIDs )
		{
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				// Sizable replaces the designer's None style, and the designer's size becomes the
				// minimum, so the user can enlarge the dialog but not shrink it below its initial
				// layout.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.MinimumSize = this.Size;

				// The IDs must be stored before Initialize runs, since it reads this field.
				this.propertyIDs = propertyIDs;
				this.Initialize();
			}
			catch
			{
				this.Dispose( true );
				throw;
			}
		}

		[ HandleProcessCorruptedStateExceptions ]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Designer support
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerBulkPlacementPropertySelectDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.dataGridViewProperty = new ValleLia.Forms.Controls.DataGridView();
			this.categoryNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
			this.SuspendLayout();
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
			// dataGridViewProperty
			// 
			this.dataGridViewProperty.AllowUserToAddRows = false;
			this.dataGridViewProperty.AllowUserToDeleteRows = false;
			this.dataGridViewProperty.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
			this.dataGridViewProperty.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridViewProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.categoryNameColumn,
			this.propertyNameColumn});
			this.dataGridViewProperty.MultiSelect = false;
			this.dataGridViewProperty.Name = "dataGridViewProperty";
			this.dataGridViewProperty.RowHeadersVisible = false;
			this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewProperty.SelectionChanged += new System.EventHandler(this.DataGridViewProperty_SelectionChanged);
			// 
			// categoryNameColumn
			// 
			resources.ApplyResources(this.categoryNameColumn, "categoryNameColumn");
			this.categoryNameColumn.Name = "categoryNameColumn";
			this.categoryNameColumn.ReadOnly = true;
			this.categoryNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// propertyNameColumn
			// 
			this.propertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.propertyNameColumn, "propertyNameColumn");
			this.propertyNameColumn.Name = "propertyNameColumn";
			this.propertyNameColumn.ReadOnly = true;
			this.propertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// MarkerBulkPlacementPropertySelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.dataGridViewProperty);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerBulkPlacementPropertySelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.MarkerBulkPlacementPropertySelectDialog_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// 選択されたプロパティを取得します。
		/// </summary>
		public PropertyInfo GetSelectPropertyInfo()
		{
			ValleLia.Forms.Controls.DataGridView view = this.dataGridViewProperty;
			// Returns null on an empty grid or unless exactly one row is selected; otherwise
			// returns the Tag assigned in Initialize.
			if( view.RowCount == 0 )
				return null;

			if( view.SelectedRows == null || view.SelectedRows.Count != 1 )
				return null;

			PropertyInfo info = view.Rows[view.SelectedRows[0].Index].Tag as PropertyInfo;
			return info;
		}

		private void Initialize()
		{
			this.dataGridViewProperty.Rows.Clear();

			// A null ID collection leaves the grid empty, so GetSelectPropertyInfo returns null.
			if( this.propertyIDs == null )
				return;

			StringCollection exceptCategories = PropertyExportPropertyInfo.GetExceptCategoryNames(
				Info.AcademicOption, Info.DordeNoAddin );

			StringCollection validStringIDs = this.propertyIDs;
			PropertyInfo[] validPropertys = Application.PropertyInfos.GetInfos( validStringIDs, true );
			for( int i = 0; i < validPropertys.Length; i++ )
			{
				PropertyInfo info = validPropertys[i];
				if( exceptCategories.Contains( info.Category ) )
					continue;

				// Rows.Add returns the new row's index; column 0 holds the category and column 1
				// the name.
				int index = this.dataGridViewProperty.Rows.Add();
				string category = info.Category;
				this.dataGridViewProperty[0, index].Value = category;

				string name = info.Name;
				this.dataGridViewProperty[1, index].Value = name;

				this.dataGridViewProperty.Rows[index].Tag = info;
			}
		}

		private void MarkerBulkPlacementPropertySelectDialog_Shown( object sender, EventArgs e )
		{
			if( this.dataGridViewProperty.Rows.Count == 0 )
				return;

			if( string.IsNullOrEmpty( this.selectedProperty ) )
			{
				this.dataGridViewProperty.Rows[0].Selected = true;
				return;
			}

			for( int i = 0; i < this.dataGridViewProperty.Rows.Count; i++ )
			{
				PropertyInfo info = this.dataGridViewProperty.Rows[i].Tag as PropertyInfo;
				if( info == null )
					continue;

				// Matching is by ID, not by displayed name, and if no row matches, nothing is
				// selected here. The matched row is also scrolled to the top of the view.
				if( info.ID != this.selectedProperty )
					continue;

				this.dataGridViewProperty.Rows[i].Selected = true;
				this.dataGridViewProperty.FirstDisplayedScrollingRowIndex = i;
				break;
			}
		}

		private void DataGridViewProperty_SelectionChanged( object sender, EventArgs e )
		{
			this.buttonOK.Enabled = ( ( this.dataGridViewProperty.RowCount > 0 ) &&
				( this.dataGridViewProperty.SelectedRows != null ) &&
				( this.dataGridViewProperty.SelectedRows.Count == 1 ) );
		}
	}
}
