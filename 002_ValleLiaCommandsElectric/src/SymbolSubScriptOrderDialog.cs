using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Symbol sub-script order dialog
	/// </summary>
	public class SymbolSubScriptOrderDialog : System.Windows.Forms.Form
	{
		#region Fields

		/// <summary>
		/// Data grid view.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;

		/// <summary>
		/// Down button.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton downButton;

		/// <summary>
		/// Up button.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton upButton;

		/// <summary>
		/// Cancel button.
		/// </summary>
		private System.Windows.Forms.Button buttonCancel;

		/// <summary>
		/// OK button.
		/// </summary>
		private System.Windows.Forms.Button buttonOK;

		/// <summary>
		/// Swap position check box.
		/// </summary>
		private System.Windows.Forms.CheckBox swapPositionCheckBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Methods

		/// <summary>
		/// Symbol sub-script order dialog
		/// </summary>
		/// <param name="fent">Facility entity.</param>
		public SymbolSubScriptOrderDialog( FacilityEntity fent )
		{
			// Stays false until construction finishes; if anything throws first, the finally block
			// disposes the half-built form.
			bool initialized = false;
			try 
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				// Set after InitializeComponent, which sets the border to None, so this later
				// value is the one that takes effect.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;	 	// Small margin frame
				Size size = this.Size;
				// The designer size becomes the minimum, so the form can grow but never shrink
				// below its layout.
				this.MinimumSize = size;

				DpiHelper.SetupDefaultFont( this );

				// Initialize the data grid view.
				this.InitializeDataGridView( fent );
				initialized = true;
			}
			finally 
			{
				if (!initialized) 
				{
					base.Dispose(true);
				}
			}
		}

		#region Dispose

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">True to release managed resources.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSubScriptOrderDialog));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.swapPositionCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// swapPositionCheckBox
			// 
			resources.ApplyResources(this.swapPositionCheckBox, "swapPositionCheckBox");
			this.swapPositionCheckBox.Name = "swapPositionCheckBox";
			this.swapPositionCheckBox.UseVisualStyleBackColor = true;
			// 
			// SymbolSubScriptOrderDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.swapPositionCheckBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SymbolSubScriptOrderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SymbolSubScriptOrderDialog_FormClosed);
			this.Shown += new System.EventHandler(this.SymbolSubScriptOrderDialog_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
		#region Properties

		/// <summary>
		/// Swap positions.
		/// </summary>
		public bool SwapPositionChecked
		{
			get
			{
				bool tempbool = this.swapPositionCheckBox.Checked;
				// Keeps the form reachable until the control access has finished.
				GC.KeepAlive( this );
				return tempbool;
			}
			set
			{
				this.swapPositionCheckBox.Checked = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// Gets the symbol sub-script text list.
		/// </summary>
		public List<string> SubscriptTextList
		{
			get
			{
				// Gets sub-script text list.
				List<string> list = new List<string>();
				int i;
				for ( i = 0; i < this.dataGridView.Rows.Count; i++ ) 
				{
					// Column 1 holds the text; the list follows the current row order, which is
					// what swap mode writes back.
					list.Add( this.dataGridView[ 1, i ].Value as string );
				}

				GC.KeepAlive( this );
				return list;
			}
		}

		/// <summary>
		/// Gets the symbol sub-script index list.
		/// </summary>
		public List<int> SubscriptIndexList
		{
			get
			{
				// Gets sub-script index list.
				List<int> list = new List<int>();
				int i;
				for ( i = 0; i < this.dataGridView.Rows.Count; i++ ) 
				{
					// Each Tag holds the row's original sub-script index and travels with the row
					// when it is moved, so this list records the new order as old indexes.
					list.Add( ( int )this.dataGridView.Rows[ i ].Tag );
				}

				GC.KeepAlive( this );
				return list;
			}
		}

		#endregion

		#region Acquire and update parameters.

		/// <summary>
		/// Acquire parameters.
		/// </summary>
		public void AcquireParameters()
		{
			string name = "CmdPanel.SymbolSubScriptOrderDialog.SwapPositionChecked";
			// Defaults to swap mode when no value has been stored yet.
			this.SwapPositionChecked = Parameters.GetBoolean( name, true );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Update parameters.
		/// </summary>
		public void UpdateParameters()
		{
			string name = "CmdPanel.SymbolSubScriptOrderDialog.SwapPositionChecked";
			// Runs on every close, Cancel included, so the checkbox choice is remembered either
			// way.
			Parameters.set_Boolean( name, this.SwapPositionChecked );
			GC.KeepAlive( this );
		}

		#endregion

		/// <summary>
		/// Initialize the data grid view.
		/// </summary>
		/// <param name="fent">Facility entity.</param>
		private void InitializeDataGridView( FacilityEntity fent )
		{
			// Sets in the column.
			DataGridViewTextBoxColumn titleColumn = new DataGridViewTextBoxColumn();
			titleColumn.Name = "titleColumn";
			titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// Both columns are read-only; rows change only by moving, never by editing.
			titleColumn.ReadOnly = true;
			titleColumn.Width = DpiHelper.ToDevice( 120 );
			titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			this.dataGridView.Columns.Add( titleColumn );

			DataGridViewTextBoxColumn textColumn = new DataGridViewTextBoxColumn();
			textColumn.Name = "textColumn";
			textColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			textColumn.ReadOnly = true;
			textColumn.Width = DpiHelper.ToDevice( 180 );
			textColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridView.Columns.Add( textColumn );

			// Add row of number of symbol sub scripts.
			int i;
			for ( i = 0; i < fent.SymbolSubScriptCount; i++ ) 
			{
				// Rows are added before titles and texts are set, because SetSubscriptIndex walks
				// the existing rows.
				int rowIndex = this.dataGridView.Rows.Add();
				DataGridViewRow row = this.dataGridView.Rows[ rowIndex ];
			}

			// Sets symbol index in the title column.
			this.SetSubscriptIndex();

			// Set text in the text column.
			for ( i = 0; i < fent.SymbolSubScriptCount; i++ ) 
			{
				this.dataGridView.Rows[ i ].Cells[ 1 ].Value = fent.get_SymbolSubScriptText( i );
				// Tag is set once here to the source index and is never rewritten after a move.
				this.dataGridView.Rows[ i ].Tag = i;
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// Sets symbol index in the title.
		/// </summary>
		private void SetSubscriptIndex()
		{
			string title;

			int i;
			for ( i = 0; i < this.dataGridView.Rows.Count; i++ ) 
			{
				title = "";
				// Titles depend on the row position, not the sub-script, so they are rebuilt after
				// every move. Positions past 5 get an empty title.
				switch ( i ) 
				{
					case 0 :
						title = "Additional character①";
						break;
					case 1 :
						title = "Additional character②";
						break;
					case 2 :
						title = "Additional character③";
						break;
					case 3 :
						title = "Additional character④";
						break;
					case 4 :
						title = "Additional character⑤";
						break;
					case 5 :
						title = "Additional character⑥";
						break;
				}
				this.dataGridView.Rows[ i ].Cells[ 0 ].Value = title;
			}

			GC.KeepAlive( this );
		}

		/// <summary>
		/// After change the row order of the symbol sub script ellipse.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Data related to the event.</param>
		private void DataGridView_RowsMoveInserted( object sender, 
			DataGridViewRowsMoveInsertEventArgs e )
		{
			// After change the row order of the symbol sub script ellipse.
			this.SetSubscriptIndex();
		}

		/// <summary>
		/// Symbol sub-script order dialog.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Data related to the event.</param>
		private void SymbolSubScriptOrderDialog_Shown( object sender, EventArgs e )
		{
			// Acquire the parameters.
			AcquireParameters();
		}

		/// <summary>
		/// Symbol sub-script order dialog.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Data related to the event.</param>
		private void SymbolSubScriptOrderDialog_FormClosed( object sender,
			FormClosedEventArgs e )
		{
			// Update the parameters.
			UpdateParameters();
		}

		#endregion
	}
}
