namespace ValleLia.Commands {

	partial class DataLinkDefineExcelSettingCopyDialog {
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// インスタンスの生成
		/// </summary>
		public DataLinkDefineExcelSettingCopyDialog() {
			try {
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
				var size = new System.Drawing.Size(Application.DpiHelper.ToDevice(205), Application.DpiHelper.ToDevice(159));
				this.MinimumSize = size;
				this.itemList = new System.Collections.Generic.List<Item>();
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (this.components != null) {
						this.components.Dispose();
					}
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelSettingCopyDialog));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.flatButtonAllCheck = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonAllUncheck = new ValleLia.Forms.Controls.FlatButton();
			this.ColumnCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ColumnSheetName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnHasSetting = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCheck,
            this.ColumnSheetName,
            this.ColumnHasSetting});
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
        0};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.ShowCellErrors = false;
			this.dataGridView.ShowRowErrors = false;
			this.dataGridView.CellBeforeSelect += new ValleLia.Forms.Controls.DataGridViewBeforeSelectEventHandler(this.DataGridView_CellBeforeSelect);
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
			this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellValueChanged);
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
			// flatButtonAllCheck
			// 
			resources.ApplyResources(this.flatButtonAllCheck, "flatButtonAllCheck");
			this.flatButtonAllCheck.FlatStyle = false;
			this.flatButtonAllCheck.Name = "flatButtonAllCheck";
			this.flatButtonAllCheck.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAllCheck.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAllCheck.ButtonClick += new System.EventHandler(this.FlatButtonAllCheck_ButtonClick);
			// 
			// flatButtonAllUncheck
			// 
			resources.ApplyResources(this.flatButtonAllUncheck, "flatButtonAllUncheck");
			this.flatButtonAllUncheck.FlatStyle = false;
			this.flatButtonAllUncheck.Name = "flatButtonAllUncheck";
			this.flatButtonAllUncheck.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAllUncheck.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAllUncheck.ButtonClick += new System.EventHandler(this.FlatButtonAllUncheck_ButtonClick);
			// 
			// ColumnCheck
			// 
			this.ColumnCheck.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.ColumnCheck.Frozen = true;
			resources.ApplyResources(this.ColumnCheck, "ColumnCheck");
			this.ColumnCheck.Name = "ColumnCheck";
			this.ColumnCheck.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// ColumnSheetName
			// 
			this.ColumnSheetName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnSheetName.FillWeight = 96.16381F;
			resources.ApplyResources(this.ColumnSheetName, "ColumnSheetName");
			this.ColumnSheetName.Name = "ColumnSheetName";
			this.ColumnSheetName.ReadOnly = true;
			this.ColumnSheetName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnSheetName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnHasSetting
			// 
			this.ColumnHasSetting.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnHasSetting.FillWeight = 49.31479F;
			resources.ApplyResources(this.ColumnHasSetting, "ColumnHasSetting");
			this.ColumnHasSetting.Name = "ColumnHasSetting";
			this.ColumnHasSetting.ReadOnly = true;
			this.ColumnHasSetting.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnHasSetting.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.flatButtonAllUncheck);
			this.Controls.Add(this.flatButtonAllCheck);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkDefineExcelSettingCopyDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.FlatButton flatButtonAllCheck;
		private ValleLia.Forms.Controls.FlatButton flatButtonAllUncheck;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnCheck;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnSheetName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnHasSetting;
	}

}
