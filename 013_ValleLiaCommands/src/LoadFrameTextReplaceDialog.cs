/*
 * Shows frame TextInfo entries in a two-column grid so the user can edit the second column, then
 * writes the edits back when the dialog closes with OK. One Initialize overload must run after
 * construction and before showing. The three-argument overload edits titles and can hide rows
 * whose ID is not in the list. The one-argument overload edits texts. The overload chosen sets
 * isRead, which OnFormClosed reads to decide whether column 1 goes to Title or Text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

using TextInfo = ValleLia.Tools.FrameInfo.TextInfo;
using Label = ValleLia.Forms.Controls.Label;

namespace ValleLia.Commands
{
	public class LoadFrameTextReplaceDialog : Form
	{
		private ValleLia.Forms.Controls.DataGridView textDataGridView;
		private Button cancelButton;
		private Button okButton;
		private Label explanationLabel;
		private HelpIcon dataGridHelpIcon;
		private System.Windows.Forms.DataGridViewTextBoxColumn titleColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn textColumn;
		private Container components = null;

		/// <summary>
		/// Filled only on an OK close, with the same TextInfo objects the caller passed in,
		/// modified in place.
		/// </summary>
		public List<TextInfo> TextInfos;

		/// <summary>
		/// True after the one-argument Initialize and false after the other; it picks the TextInfo
		/// property that column 1 writes back to.
		/// </summary>
		public bool isRead;

		public LoadFrameTextReplaceDialog()
		{
			InitializeComponent();

			// Replaces the None border set in InitializeComponent, so it must come after that
			// call.
			FormBorderStyle	= FormBorderStyle.Sizable;
			Application.DpiHelper.SetupDefaultFont(this);

			this.TextInfos = new List<TextInfo>();
		}

		protected override void Dispose( bool disposing)
		{
			if( disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose( disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources	= new ComponentResourceManager(typeof(LoadFrameTextReplaceDialog));
			textDataGridView = new ValleLia.Forms.Controls.DataGridView();
			titleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			textColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			cancelButton = new Button();
			okButton = new Button();
			explanationLabel = new Label();
			dataGridHelpIcon = new HelpIcon();
			((System.ComponentModel.ISupportInitialize)(this.textDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// textDataGridView
			// 
			resources.ApplyResources(this.textDataGridView, "textDataGridView");
			this.textDataGridView.AllowUserToAddRows = false;
			this.textDataGridView.AllowUserToDeleteRows = false;
			this.textDataGridView.AllowUserToResizeRows = false;
			this.textDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.textDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.titleColumn,
            this.textColumn});
			this.textDataGridView.MultiSelect = false;
			this.textDataGridView.Name = "textDataGridView";
			this.textDataGridView.RowHeadersVisible = false;
			this.textDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.textDataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
			// 
			// titleColumn
			// 
			resources.ApplyResources(this.titleColumn, "titleColumn");
			this.titleColumn.Name = "titleColumn";
			this.titleColumn.ReadOnly = true;
			this.titleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// textColumn
			// 
			this.textColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.textColumn.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.textColumn, "textColumn");
			this.textColumn.Name = "textColumn";
			this.textColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// explanationLabel
			// 
			resources.ApplyResources(this.explanationLabel, "explanationLabel");
			this.explanationLabel.Name = "explanationLabel";
			// 
			// dataGridHelpIcon
			// 
			resources.ApplyResources(this.dataGridHelpIcon, "dataGridHelpIcon");
			this.dataGridHelpIcon.Name = "dataGridHelpIcon";
			this.dataGridHelpIcon.PageName = "SaveFrameTextReplaceDialog";
			// 
			// LoadFrameTextReplaceDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.dataGridHelpIcon);
			this.Controls.Add(this.explanationLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.textDataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoadFrameTextReplaceDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.textDataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		public void Initialize( List<TextInfo> textInfos, UInt32Collection ids, bool isAll)
		{
			this.isRead = false;

			this.textDataGridView.Columns[0].HeaderText = "文字";
			this.textDataGridView.Columns[1].HeaderText = "タイトル";

			if( textInfos != null)
			{
				foreach( TextInfo textInfo in textInfos)
				{
					// Column 0 is read-only, so the Title placed in column 1 is the editable value
					// in this mode.
					int no = this.textDataGridView.Rows.Add( new object[] { textInfo.Text, textInfo.Title});
					this.textDataGridView.Rows[ no].Tag = textInfo;

					if( isAll == false)
					{
						UInt32 id = textInfo.ID;
						// When isAll is false, ids is dereferenced, so it must be non-null here;
						// hidden rows are still written back in OnFormClosed.
						this.textDataGridView.Rows[ no].Visible = ids.Contains( id);
					}
				}
			}
		}

		public void Initialize( List<TextInfo> textInfos)
		{
			this.isRead = true;

			this.dataGridHelpIcon.Visible = false;

			this.explanationLabel.Text	= "置き換える文字を入力して下さい。";
			if( textInfos != null)
			{
				foreach( TextInfo textInfo in textInfos)
				{
					int no = this.textDataGridView.Rows.Add( new object[] { textInfo.Title, textInfo.Text});
					this.textDataGridView.Rows[ no].Tag = textInfo;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed( e);

			if( this.DialogResult == DialogResult.OK)
			{
				// Every tagged row, visible or hidden, is appended in grid order; an empty cell
				// sets string.Empty instead of keeping the old value.
				for( int i = 0; i < this.textDataGridView.Rows.Count; i++)
				{
					TextInfo textInfo = this.textDataGridView.Rows[ i].Tag as TextInfo;
					if( textInfo != null)
					{
						this.TextInfos.Add( textInfo);

						if( this.textDataGridView.Rows[ i].Cells[ 1].Value != null)
						{
							if( this.isRead == true)
							{
								this.TextInfos[ this.TextInfos.Count - 1].Text	= this.textDataGridView.Rows[ i].Cells[ 1].Value.ToString();
							}
							else
							{
								this.TextInfos[ this.TextInfos.Count - 1].Title	= this.textDataGridView.Rows[ i].Cells[ 1].Value.ToString();
							}
						}
						else
						{
							if( this.isRead == true)
							{
								this.TextInfos[ this.TextInfos.Count - 1].Text	= string.Empty;
							}
							else
							{
								this.TextInfos[ this.TextInfos.Count - 1].Title	= string.Empty;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 編集中コントロールが表示される直前に関係するイベントハンドラを削除し、Homeキー/Endキーの独自動作を追加する
		/// </summary>
		private void dataGridView_EditingControlShowing( object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if( e.Control == null) return;

			if( previewKeyDownDelegate == null)
			{
				this.previewKeyDownDelegate = new PreviewKeyDownEventHandler( this.dataGridViewEditing_PreviewKeyDown);
			}

			// The grid can hand back the same editing control for later cells, so removing first
			// keeps the handler attached once.
			e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;

			PreviewKeyDownEventHandler	del	= this.previewKeyDownDelegate;
			e.Control.PreviewKeyDown += del;
		}

		/// <summary>
		/// Homeキー/Endキーが押されたとき、全体が選択されていれば選択を解除する。
		/// </summary>
		private void dataGridViewEditing_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e)
		{
			if( (e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End))
			{
				DataGridViewTextBoxEditingControl	control = (this.textDataGridView.EditingControl as DataGridViewTextBoxEditingControl);
				if( control == null) return;

				if( control.SelectionLength == control.TextLength) control.DeselectAll();
			}
		}

		/// <summary>
		/// Created on the first edit and reused, so the removal in
		/// dataGridView_EditingControlShowing matches the handler that was added.
		/// </summary>
		private PreviewKeyDownEventHandler	previewKeyDownDelegate	= null;
	}
}
