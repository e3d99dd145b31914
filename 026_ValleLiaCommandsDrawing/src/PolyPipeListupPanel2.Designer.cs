namespace ValleLia.Commands.Drawing
{
	partial class PolyPipeListupPanel2
	{
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolyPipeListupPanel2));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.buttonList = new ValleLia.Forms.Controls.FlatComboBox();
			this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxExcel = new System.Windows.Forms.CheckBox();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// buttonList
			// 
			resources.ApplyResources(this.buttonList, "buttonList");
			this.buttonList.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.buttonList.FlatStyle = false;
			this.buttonList.ItemImageKeyArray = new string[0];
			this.buttonList.ItemWidth = 220;
			this.buttonList.Name = "buttonList";
			this.buttonList.SelectedChanged += new System.EventHandler(this.buttonList_SelectedChanged);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.FlatStyle = false;
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// checkBoxExcel
			// 
			resources.ApplyResources(this.checkBoxExcel, "checkBoxExcel");
			this.checkBoxExcel.Name = "checkBoxExcel";
			this.checkBoxExcel.UseVisualStyleBackColor = true;
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.ColumnHeadersVisible = false;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
									this.Column1,
									this.Column2});
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.NotSelectColumns = null;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowsDownButton = null;
			this.dataGridView1.RowsUpButton = null;
			this.dataGridView1.RowTemplate.Height = 21;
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
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column2.FillWeight = 180F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			// 
			// PolyPipeListupPanel2
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.checkBoxExcel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonList);
			this.Controls.Add(this.buttonEdit);
			this.Name = "PolyPipeListupPanel2";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.FlatComboBox buttonList;
		private ValleLia.Forms.Controls.FlatButton buttonEdit;
		private System.Windows.Forms.CheckBox checkBoxExcel;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		#endregion
	}
}
