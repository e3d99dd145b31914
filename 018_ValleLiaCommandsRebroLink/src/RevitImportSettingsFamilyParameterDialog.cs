/*
 * Shows a Revit MEP family's parameters as a grouped, drop-down style list, lets the user pick one
 * with the mouse, and reports the pick as a name wrapped in braces. The constructor adds one row
 * per parameter under its group, then runs the shared-checkbox handler to hide non-shared rows and
 * empty group bars. Hovering moves the highlight, a left mouse-down ticks the check cell of the
 * highlighted row, and mouse-up closes the form. On close, the first ticked row's name goes to the
 * Selected handler as "{name}". The list box shows the known values of the highlighted parameter,
 * and the shared-checkbox state is kept in application parameters under one key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

using RebroLinkForRevit.Documents;
using SpreadsheetGear;
using System.Linq;
using CheckBox = System.Windows.Forms.CheckBox;
using Color = System.Drawing.Color;
using Label = System.Windows.Forms.Label;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	///レビットインポート設定のファミリーパラメータダイアログを表します。
	/// </summary>
	public class RevitImportSettingsFamilyParameterDialog : Form
	{
		private CheckBox sharedCheckBox;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private GroupingDataGridView propertyDataGridView;
		private DataGridViewCheckBoxColumn checkColumn;
		private DataGridViewTextBoxColumn nameColumn;
		private Label label2;
		private Label label1;
		private ListBox valuesListBox;

		/// <summary>
		/// コンテナの使用中のコンポーネント用のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( this.components != null ) )
			{
				this.components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Maps a parameter name, as held in the name cell, to its value strings. It may be null,
		/// and then the list box stays empty.
		/// </summary>
		private Dictionary<string, StringCollection> valuesOfProperties;

		/// <summary>
		/// Column 0 of each row is a check flag and column 1 is the parameter name. Later lookups
		/// compare the name cell's value with plain strings, so the cell value must stay the bare
		/// name.
		/// </summary>
		public RevitImportSettingsFamilyParameterDialog(RevitMEPFamily mepFamily,Dictionary<string, StringCollection> valuesOfProperties)
		{
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont( this );

			this.valuesOfProperties = valuesOfProperties;

			foreach ( RevitParameter parameter in mepFamily.Parameters )
			{
				int r;

				// RowAdd groups the row under the parameter's group and returns its index, and the
				// row's item is then set to the parameter itself. The shared filter uses that item
				// to tell parameter rows from group bars.
				r = this.propertyDataGridView.RowAdd( parameter.Group );

				this.propertyDataGridView[r] = parameter;

                DataGridViewCustomComboBoxCell cell = new DataGridViewCustomComboBoxCell();

                cell.DrawItem += this.NameCell_DrawItem;
                cell.Value = parameter.Name;

				this.propertyDataGridView.Rows[r].Cells[0].Value = false;
				this.propertyDataGridView.Rows[r].Cells[1]=cell;
			}

			// Calling the handler directly applies the visibility filter for the checkbox's
			// current state before any user input.
			this.SharedCheckBox_CheckedChanged( this , null );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RevitImportSettingsFamilyParameterDialog ) );
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.propertyDataGridView = new GroupingDataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valuesListBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sharedCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources( this.splitContainer1 , "splitContainer1" );
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources( this.splitContainer1.Panel1 , "splitContainer1.Panel1" );
            this.splitContainer1.Panel1.Controls.Add( this.label2 );
            this.splitContainer1.Panel1.Controls.Add( this.propertyDataGridView );
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources( this.splitContainer1.Panel2 , "splitContainer1.Panel2" );
            this.splitContainer1.Panel2.Controls.Add( this.valuesListBox );
            this.splitContainer1.Panel2.Controls.Add( this.label1 );
            // 
            // label2
            // 
            resources.ApplyResources( this.label2 , "label2" );
            this.label2.Name = "label2";
            // 
            // propertyDataGridView
            // 
            resources.ApplyResources( this.propertyDataGridView , "propertyDataGridView" );
            this.propertyDataGridView.AllowUserToAddRows = false;
            this.propertyDataGridView.AllowUserToDeleteRows = false;
            this.propertyDataGridView.AllowUserToResizeRows = false;
            this.propertyDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.propertyDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.propertyDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.propertyDataGridView.ColumnHeadersVisible = false;
            this.propertyDataGridView.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumn,
            this.nameColumn} );
            this.propertyDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.propertyDataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disable;
            this.propertyDataGridView.GroupKeyOrder = null;
            this.propertyDataGridView.GroupNamesOfKey = null;
            this.propertyDataGridView.MultiSelect = false;
            this.propertyDataGridView.Name = "propertyDataGridView";
            this.propertyDataGridView.NotSelectColumns = null;
            this.propertyDataGridView.ReadOnly = true;
            this.propertyDataGridView.RowHeadersVisible = false;
            this.propertyDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.propertyDataGridView.RowsDownButton = null;
            this.propertyDataGridView.RowsUpButton = null;
            this.propertyDataGridView.RowTemplate.Height = 20;
            this.propertyDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.propertyDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler( this.PropertyDataGridView_CellMouseDown );
            this.propertyDataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler( this.PropertyDataGridView_CellMouseMove );
            this.propertyDataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler( this.PropertyDataGridView_CellMouseUp );
            this.propertyDataGridView.SelectionChanged += new System.EventHandler( this.PropertyDataGridView_SelectionChanged );
            // 
            // checkColumn
            // 
            resources.ApplyResources( this.checkColumn , "checkColumn" );
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.ReadOnly = true;
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.FillWeight = 146.4539F;
            resources.ApplyResources( this.nameColumn , "nameColumn" );
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // valuesListBox
            // 
            resources.ApplyResources( this.valuesListBox , "valuesListBox" );
            this.valuesListBox.FormattingEnabled = true;
            this.valuesListBox.Name = "valuesListBox";
            this.valuesListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            // 
            // label1
            // 
            resources.ApplyResources( this.label1 , "label1" );
            this.label1.Name = "label1";
            // 
            // sharedCheckBox
            // 
            resources.ApplyResources( this.sharedCheckBox , "sharedCheckBox" );
            this.sharedCheckBox.Name = "sharedCheckBox";
            this.sharedCheckBox.UseVisualStyleBackColor = true;
            this.sharedCheckBox.CheckedChanged += new System.EventHandler( this.SharedCheckBox_CheckedChanged );
            // 
            // RevitImportSettingsFamilyParameterDialog
            // 
            resources.ApplyResources( this , "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add( this.splitContainer1 );
            this.Controls.Add( this.sharedCheckBox );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsFamilyParameterDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainer1.Panel1.ResumeLayout( false );
            this.splitContainer1.Panel2.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

		}

		/// <summary>
		/// Called from OnClosed with the chosen name in braces, but only when a row was marked by a
		/// mouse-down after the form was shown.
		/// </summary>
		private FamilyParameterDialogSelectedEventHandler eventHandler;
		public FamilyParameterDialogSelectedEventHandler Selected
		{
			get { return this.eventHandler; }
			set { this.eventHandler = value; }
		}

		/// <summary>
		/// 親コントロールでの表示可能領域が与えられた場合、このフォームの推奨境界を算出します。
		/// </summary>
		/// <param name="cellBounds">選択されたセルの表示位置の境界を指定します。</param>
		/// <param name="dropup">下に伸ばす場合は false、上に伸ばす場合は true 。</param>
		public void CalcBounds( Rectangle cellBounds , bool dropup )
		{
			// Width starts as both borders plus a scroll bar and is then clamped. With a 1-pixel
			// border and 17-pixel bar it is 19: a 250-wide cell gives 400, a 600-wide cell gives
			// 600, and a 1200-wide cell gives 1000. Height is always 300.
			Size margin = SystemInformation.BorderSize;
			Size size = new Size();
			Rectangle bounds;

			int marginWidth;
			marginWidth = margin.Width * 2;

			size.Width += marginWidth;

			size.Height = 300;

			size.Width += SystemInformation.VerticalScrollBarWidth;

			if ( size.Width < cellBounds.Width )
				size.Width = cellBounds.Width;
			if ( size.Width < 400 )
				size.Width = 400;
			if ( size.Width > 1000 )
				size.Width = 1000;


			// Drop-up places the form above the cell and drop-down places it below; either way the
			// computed rectangle replaces the form bounds.
			if ( dropup )
			{
				bounds = ValleLia.Forms.ControlPaint.GetDropUpBounds( cellBounds , size );

				
				base.Bounds = bounds;
				
			}
			else
			{
				bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( cellBounds , size );

				
				base.Bounds = bounds;
			}
		}
		/// <summary>
		/// 親コントロールでの表示可能領域が与えられた場合、このフォームの推奨境界を算出します。
		/// </summary>
		/// <param name="cellBounds">選択されたセルの表示位置の境界を指定します。</param>

		public void CalcBounds( Rectangle cellBounds )
		{
			CalcBounds( cellBounds , false );
		}

		/// <summary>
		/// パラメータの名前をコントロールに設定します。
		/// </summary>
		/// <param name="parameter">設定するパラメータ名を指定します。</param>

		public void SetParameter( string parameter )
		{
			// A null or empty argument leaves every row unchanged.
			if ( string.IsNullOrEmpty( parameter ) == false )
			{
				string name = parameter;
				int n;

				// Takes the text between the first '{' and the following '}': "{Diameter}" gives
				// "Diameter". Text with no braces is used whole.
				n = parameter.IndexOf( '{' );

				if ( n != -1 )
					name = parameter.Substring( n + 1 );

				n = name.IndexOf( '}' );

				if ( n != -1 )
					name = name.Substring( 0 , n );

				// Every non-group row whose name matches is ticked and selected, and all others
				// are unticked, so the check column mirrors the given name.
				for ( n = 0; n < this.propertyDataGridView.RowCount; n++ )
				{
					if ( this.propertyDataGridView.IsGroupBar( n ) == true )
						continue;

					if ( (string)this.propertyDataGridView.Rows[n].Cells[1].Value == name )
					{
						this.propertyDataGridView.Rows[n].Cells[0].Value = true;
						this.propertyDataGridView.Rows[n].Selected = true;

						// WinForms refuses to make a cell in a hidden row current, so a match
						// filtered out by the shared option is only ticked and selected.
						if ( this.propertyDataGridView.Rows[n].Visible )
							this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[n].Cells[1];
					}
					else
					{
						this.propertyDataGridView.Rows[n].Cells[0].Value = false;
					}
				}
			}
		}

		public void AcquireParameters()
		{
			string parameterName;

			// The same key is written by UpdateParameters. The default false shows only shared
			// parameters until the user changes the option.
			parameterName = "Cmd.RebroLink.RevitImportSettingsFamilyParameterDialog.SharedCheck";

			this.sharedCheckBox.Checked = Parameters.GetBoolean( parameterName , false );
		}

		public void UpdateParameters()
		{
			string parameterName;

			parameterName = "Cmd.RebroLink.RevitImportSettingsFamilyParameterDialog.SharedCheck";

			Parameters.set_Boolean( parameterName , this.sharedCheckBox.Checked );
		}



		/// <summary>
		/// コントロールまたはフォームが新しいキーを受け取る前に、キー入力メッセージを処理します。
		/// </summary>
		/// <param name="keyData">処理する <see cref="T:System.Windows.Forms.Keys"/> を指定します。</param>
		/// <returns>
		/// キー入力が完了した場合は true。完了しない場合は false。
		/// </returns>

		protected override bool ProcessDialogKey( Keys keyData )
		{
			switch ( keyData )
			{
				// Escape closes the form. OnClosed still reports a name only if a mouse-down had
				// already marked a row.
				case Keys.Escape:
					this.Close();
					return true;
			}

			return base.ProcessDialogKey( keyData );
		}



		/// <summary>
		/// このフォームがディスプレイに表示される前に発生します。
		/// </summary>
		/// <param name="e">イベント データを格納している <see cref="T:System.EventArgs"/>。</param>

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );
			FormManager.AddDropDown( this );
			// Selection changes and mouse-down marking are ignored until this flag is set. The
			// direct call then fills the list box for the row selected beforehand, for example by
			// SetParameter.
			this.initialized = true;
			this.PropertyDataGridView_SelectionChanged( this , null );
		}
		
		/// <summary>
		/// <see cref="E:System.Windows.Forms.Form.Closed"/> イベントを発生させます。
		/// このメソッドを使って、フォームが閉じた際に <see cref="E:System.Windows.Forms.Form.Closed"/> イベントの登録済みのすべてのイベント ハンドラ デリゲートが呼び出されるようにします。
		/// </summary>
		/// <param name="e"><see cref="T:System.EventArgs"/>Ev イベント データを格納する。</param>

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );

			// The shared option is stored on every close, whether or not a name is reported.
			FormManager.Remove( this );

			this.UpdateParameters();

			if ( this.eventHandler != null )
			{
				if ( this.selected == true )
				{
					int n;
					string name = "";

					// The first ticked non-group row in grid order wins. An empty or missing name
					// means the handler is not called.
					for ( n = 0; n < this.propertyDataGridView.RowCount; n++ )
					{
						if ( this.propertyDataGridView.IsGroupBar( n ) == true )
							continue;

						if ( ( bool ) this.propertyDataGridView.Rows[n].Cells[0].Value == true )
						{
							name = this.propertyDataGridView.Rows[n].Cells[1].Value as string;

							break;
						}
					}

					if ( string.IsNullOrEmpty(name) == false )
						eventHandler( this , "{"+name+"}" );
				
				}
			}
		}
		private void NameCell_DrawItem( object sender , DataGridViewCellPaintingEventArgs e )
		{
			Color foreground;
			Color background;

			// Selected rows are painted in the selection colours so the custom cell matches the
			// grid's highlight.
			if ( ( e.State & DataGridViewElementStates.Selected ) != 0 )
			{
				foreground = e.CellStyle.SelectionForeColor;
				background = e.CellStyle.SelectionBackColor;
			}
			else
			{
				foreground = e.CellStyle.ForeColor;
				background = e.CellStyle.BackColor;
			}

			string text = (string)e.Value;
			Rectangle bounds = e.CellBounds;

			ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics , text , e.CellStyle.Font , bounds , foreground , background );
		}

		private void PropertyDataGridView_SelectionChanged( object sender , EventArgs e )
		{
			StringEnumerator enumerator;

			if ( this.initialized == true )
			{
				// The list is rebuilt on each change from the selected non-group rows. A name with
				// no dictionary entry adds nothing.
				this.valuesListBox.Items.Clear();

				foreach ( DataGridViewRow row in this.propertyDataGridView.SelectedRows )
				{
					if ( this.propertyDataGridView.IsGroupBar( row.Index ) == true )
						continue;

					StringCollection datas = null;

					string name = (string)row.Cells[1].Value;

					if ( this.valuesOfProperties == null )
						continue;

					if ( this.valuesOfProperties.TryGetValue( name , out datas ) == true )
					{
						for ( enumerator = datas.GetEnumerator(); enumerator.MoveNext(); )
						{
							string parameter = enumerator.Current;

							this.valuesListBox.Items.Add( parameter );
						}
					}
				}
			}
		}

		private void SharedCheckBox_CheckedChanged( object sender , EventArgs e )
		{
			bool check = this.sharedCheckBox.Checked;
			int n;

			// First pass, over parameter rows only: shared parameters are always visible, and
			// non-shared ones only when the box is checked.
			for ( n = 0; n < this.propertyDataGridView.Rows.Count; n++ )
			{
				RevitParameter parameter;

				parameter = this.propertyDataGridView[n] as RevitParameter;

				if ( parameter != null )
				{
					if ( parameter.IsShared == false )
						this.propertyDataGridView.Rows[n].Visible = check;
					else
						this.propertyDataGridView.Rows[n].Visible = true;

				}
			}

			// Second pass: each row that does not hold a parameter, a group bar, stays visible
			// only if a visible parameter row follows it before the next bar. For bar, A
			// (non-shared), B (non-shared), bar2, C (shared) with the box unchecked, the first bar
			// hides and bar2 shows.
			for ( n = 0; n < this.propertyDataGridView.Rows.Count; n++ )
			{
				if ( ( this.propertyDataGridView[n] is RevitParameter ) == false )
				{
					bool visible = false;
					int j;

					for ( j = n + 1; j < this.propertyDataGridView.Rows.Count; j++ )
					{
						if ( ( this.propertyDataGridView[j] is RevitParameter ) == true )
						{
							if ( this.propertyDataGridView.Rows[j].Visible == true )
							{
								visible = true;
								break;
							}
						}
						else
						{
							break;
						}
					}

					this.propertyDataGridView.Rows[n].Visible = visible;
				}
			}


			// Returns focus to the grid so mouse and key input go to the list after the filter
			// changes.
			this.propertyDataGridView.Select();
		}

		/// <summary>
		/// selected is set by mouse-down and read on mouse-up and close; initialized is set once in
		/// OnShown.
		/// </summary>
		private bool selected = false;
		private bool initialized = false;
		private void PropertyDataGridView_CellMouseDown( object sender , DataGridViewCellMouseEventArgs e )
		{
			if ( e.RowIndex >= 0 )
			{
				int n;

				int count = this.propertyDataGridView.RowCount;

				if ( e.RowIndex < count )
				{
					// Clicks on group bars neither tick rows nor mark a selection.
					if ( this.propertyDataGridView.IsGroupBar( e.RowIndex ) == true )
						return;

					if ( ( e.Button & MouseButtons.Left ) != 0 )
					{
						// Ticks exactly the rows currently selected and notes whether there was
						// one. This local hides the field, which is updated only after the form
						// has been shown.
						bool selected = false;
						for ( n = 0; n < this.propertyDataGridView.RowCount; n++ )
						{
							if ( this.propertyDataGridView.IsGroupBar( n ) == true )
								continue;

							if ( this.propertyDataGridView.Rows[n].Selected == true )
							{
								selected = true;
								this.propertyDataGridView.Rows[n].Cells[0].Value = true;
							}
							else
							{
								this.propertyDataGridView.Rows[n].Cells[0].Value = false;
							}
						}

						if ( this.initialized == true )
						{
							this.propertyDataGridView.Invalidate();
							this.selected = selected;
						}
					}
				}
			}
		}



		/// <summary>
		/// セル間をクリックしながらドラッグした際に、強調表示されるセルを記憶します。
		///セルはMouseUpイベント時に選択されます。
		/// </summary>

		private void PropertyDataGridView_CellMouseMove( object sender , DataGridViewCellMouseEventArgs e )
		{
			if ( e.RowIndex >= 0 )
			{
				int count = this.propertyDataGridView.RowCount;

				if ( e.RowIndex < count )
				{
					// Returns early when the hovered row is already selected, so small moves
					// inside one row do not clear and reselect it.
					if ( this.propertyDataGridView.Rows[e.RowIndex].Selected == true )
						return;

					// Clearing first keeps a single highlighted row while the mouse moves over the
					// list.
					this.propertyDataGridView.ClearSelection();

					this.propertyDataGridView.Rows[e.RowIndex].Selected = true;
					this.propertyDataGridView.CurrentCell = this.propertyDataGridView.Rows[e.RowIndex].Cells[1];
				}
			}
		}

		/// <summary>
		/// ドロップ ボックスのセルがクリックされた時に強調表示されたセルを、選択されたセルとしてマークをつけます。
		/// </summary>

		private void PropertyDataGridView_CellMouseUp( object sender , DataGridViewCellMouseEventArgs e )
		{
			// Closes only after a shown form's mouse-down marked a row, so OnClosed then has a
			// ticked row to report.
			if ( ( e.Button & MouseButtons.Left ) != 0 )
			{
				if ( this.initialized == true )
				{
					if ( this.selected == true )
					{
						this.Close();
					}
				}
			}
		}
	}
}
