/*
** プログラム名 : SelectLayoutSetsDialog.cs
** システム名   : データ制限
** 概    要     : レイアウトセット選択ダイアログ。
*/

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// SelectLayoutSetsDialog の概要の説明です。
	/// </summary>
	public class SelectLayoutSetsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelCaption;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.DataGridViewCheckBoxColumn checkColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private System.Windows.Forms.Button allOnButton;
		private System.Windows.Forms.Button allOffButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton importOverwriteRadio;
		private System.Windows.Forms.RadioButton importRenameRadio;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True selects import mode, which shows the overwrite/rename choice. False selects save
		/// mode, which hides that choice and shows SaveFileDialog on OK.
		/// </summary>
		private bool importDialog;
		public System.Windows.Forms.SaveFileDialog SaveFileDialog;

		public SelectLayoutSetsDialog(bool importDialog)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.importDialog = importDialog;
			if(importDialog == false) {
				//レイアウトセットの保存
				this.groupBox1.Visible = false;
				// In save mode the freed height is handed to the grid and the buttons are moved
				// down. For example, groupBox1.Bottom 300 and allOnButton.Bottom 260 give a delta
				// of 40, so the grid grows by 40, the buttons move down 40 and the form height
				// drops by 40.
				int importGroupDeltaHeight = this.groupBox1.Bottom - this.allOnButton.Bottom;
				this.dataGridView.Height += importGroupDeltaHeight;
				this.allOnButton.Top += importGroupDeltaHeight;
				this.allOffButton.Top += importGroupDeltaHeight;
				this.Text = "レイアウトセットの保存";
				this.labelCaption.Text = "保存するレイアウトセットを選択してください";
				this.Height -= importGroupDeltaHeight;
			}
			// Selection colours match the normal cell colours, so the selected row does not look
			// highlighted; the check box shows what is chosen.
			dataGridView.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
			dataGridView.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectLayoutSetsDialog));
			this.labelCaption = new System.Windows.Forms.Label();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.dataColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.allOnButton = new System.Windows.Forms.Button();
			this.allOffButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.importOverwriteRadio = new System.Windows.Forms.RadioButton();
			this.importRenameRadio = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			resources.ApplyResources(this.labelCaption, "labelCaption");
			this.labelCaption.Name = "labelCaption";
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
																								  this.checkColumn,
																								  this.dataColumn,
																								  this.nameColumn});
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// checkColumn
			// 
			resources.ApplyResources(this.checkColumn, "checkColumn");
			this.checkColumn.Name = "checkColumn";
			this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// dataColumn
			// 
			resources.ApplyResources(this.dataColumn, "dataColumn");
			this.dataColumn.Name = "dataColumn";
			this.dataColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// allOnButton
			// 
			resources.ApplyResources(this.allOnButton, "allOnButton");
			this.allOnButton.Name = "allOnButton";
			this.allOnButton.UseVisualStyleBackColor = true;
			this.allOnButton.Click += new System.EventHandler(this.AllOnButton_Click);
			// 
			// allOffButton
			// 
			resources.ApplyResources(this.allOffButton, "allOffButton");
			this.allOffButton.Name = "allOffButton";
			this.allOffButton.UseVisualStyleBackColor = true;
			this.allOffButton.Click += new System.EventHandler(this.AllOffButton_Click);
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
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.importOverwriteRadio);
			this.groupBox1.Controls.Add(this.importRenameRadio);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// importOverwriteRadio
			// 
			resources.ApplyResources(this.importOverwriteRadio, "importOverwriteRadio");
			this.importOverwriteRadio.Name = "importOverwriteRadio";
			this.importOverwriteRadio.TabStop = true;
			this.importOverwriteRadio.UseVisualStyleBackColor = true;
			// 
			// importRenameRadio
			// 
			resources.ApplyResources(this.importRenameRadio, "importRenameRadio");
			this.importRenameRadio.Name = "importRenameRadio";
			this.importRenameRadio.TabStop = true;
			this.importRenameRadio.UseVisualStyleBackColor = true;
			// 
			// SelectLayoutSetsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.allOnButton);
			this.Controls.Add(this.allOffButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.dataGridView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectLayoutSetsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectLayerSetsDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectLayerSetsDialog_FormClosed);
			this.Load += new System.EventHandler(this.SelectLayerSetsDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// レイアウトセットリスト
		/// </summary>
		public LayoutCreateItems LayoutCreateItems
		{
			// Rebuilds every row. Column 0 starts unchecked, column 1 holds the LayoutCreateItem
			// object itself and column 2 holds its name. The getters rely on this column order and
			// on column 0 always holding a bool.
			set {
				this.dataGridView.Rows.Clear();
				for(int i = 0; i < value.Items.Count; ++i) {
					int index = dataGridView.Rows.Add();
					dataGridView.Rows[index].Resizable = DataGridViewTriState.False;
					dataGridView.Rows[index].Cells[0].Value = false;
					dataGridView.Rows[index].Cells[1].Value = value.Items[i];
					dataGridView.Rows[index].Cells[1].ReadOnly = true;
					string name = value.Items[i].Name;
					dataGridView.Rows[index].Cells[2].Value = name;
					dataGridView.Rows[index].Cells[2].ReadOnly = true;
				}
			}
		}

		/// <summary>
		/// 選択されたレイアウトセットリスト
		/// </summary>
		public LayoutCreateItems SelectedLayoutCreateItems
		{
			get {
				// Returns a new collection each call, in row order, with the item objects of the
				// checked rows.
				LayoutCreateItems layoutCreateItems = new LayoutCreateItems();
				for(int i = 0; i < dataGridView.RowCount; ++i) {
					if((bool)dataGridView.Rows[i].Cells[0].Value) {
						layoutCreateItems.Items.Add((LayoutCreateItem)dataGridView.Rows[i].Cells[1].Value);
					}
				}
				return layoutCreateItems;
			}
			// Checks rows whose item Name matches any entry in value and unchecks all others. The
			// first matching row is scrolled into view and selected, and the break stops after the
			// first match, so duplicate names in value change nothing more.
			set {
				bool firstSelect = true;
				for(int i = 0; i < dataGridView.RowCount; ++i) {
					dataGridView.Rows[i].Cells[0].Value = false;
					for(int j = 0; j < value.Items.Count; ++j) {
						string itemName = ((LayoutCreateItem)dataGridView.Rows[i].Cells[1].Value).Name;
						if(value.Items[j].Name == itemName) {
							dataGridView.Rows[i].Cells[0].Value = true;
							if(firstSelect) {
								dataGridView.FirstDisplayedScrollingRowIndex = i;
								dataGridView.Rows[i].Selected = true;
								firstSelect = false;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// インポート時に上書きする
		/// </summary>
		public bool Overwrite
		{
			// The MarshalAs attributes pin the bool to a one-byte representation for any interop
			// use of the property.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				bool overwrite = importOverwriteRadio.Checked;
				return overwrite;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				importOverwriteRadio.Checked = value;
				// Setting the property updates both radios, keeping exactly one of them checked.
				importRenameRadio.Checked = value ? false : true;
			}
		}

		private void AllOnButton_Click(object sender, EventArgs e)
		{
			for(int i = 0; i < this.dataGridView.RowCount; ++i) {
				this.dataGridView.Rows[i].Cells[0].Value = true;
			}
		}

		private void AllOffButton_Click(object sender, EventArgs e)
		{
			for(int i = 0; i < this.dataGridView.RowCount; ++i) {
				this.dataGridView.Rows[i].Cells[0].Value = false;
			}
		}

		private void SelectLayerSetsDialog_Load(object sender, EventArgs e)
		{
			if(this.importDialog) {
				// When no stored value exists, overwrite defaults to true.
				this.Overwrite = Application.Settings.GetBoolean("SelectLayoutSetsDialog.Overwrite", true);
			}
		}

		private void SelectLayerSetsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if(this.importDialog) {
				// In import mode the choice is persisted on every close, including Cancel.
				Application.Settings.set_Boolean("SelectLayoutSetsDialog.Overwrite", this.Overwrite);
			}
		}

		private void SelectLayerSetsDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Applies only to OK in save mode. If a shared document must be read first, the result
			// becomes Retry and the dialog closes with it. Otherwise the save file dialog is
			// shown, and cancelling it keeps this dialog open.
			if(this.importDialog == false && this.DialogResult == DialogResult.OK) {
				if(Application.SharingSettings.SharingModeDocument && Application.SharingSettings.IsNeedReadDocument()) {
					this.DialogResult = DialogResult.Retry;
				}
				else {
					if(ModalDialog.Show(this.SaveFileDialog) != DialogResult.OK) {
						e.Cancel = true;
					}
				}
			}
		}
	}
}
