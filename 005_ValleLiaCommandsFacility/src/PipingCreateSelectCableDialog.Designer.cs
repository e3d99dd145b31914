namespace ValleLia.Commands.Facility {
partial class PipingCreateSelectCableDialog {
    private ValleLia.Forms.Controls.DataGridView dataGridView1;
    private ValleLia.Forms.Controls.FlatButton flatButtonAdd;
    private ValleLia.Forms.Controls.FlatButton flatButtonEdit;
    private ValleLia.Forms.Controls.FlatButton flatButtonDel;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            try {
                if (this.components != null) {
                    this.components.Dispose();
                }
            } finally {
                base.Dispose(true);
            }
        } else {
            base.Dispose(false);
        }
    }

    #region Windows フォーム デザイナで生成されたコード

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateSelectCableDialog));
        this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
        this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonDel = new ValleLia.Forms.Controls.FlatButton();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.buttonOK = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
        this.SuspendLayout();
        // 
        // dataGridView1
        // 
        resources.ApplyResources(this.dataGridView1, "dataGridView1");
        this.dataGridView1.AllowUserToAddRows = false;
        this.dataGridView1.AllowUserToDeleteRows = false;
        this.dataGridView1.AllowUserToResizeRows = false;
        this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
        this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column1,
            this.Column2});
        this.dataGridView1.MultiSelect = false;
        this.dataGridView1.Name = "dataGridView1";
        this.dataGridView1.RowHeadersVisible = false;
        this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
        this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
        // 
        // Column3
        // 
        this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Column3.FillWeight = 30F;
        resources.ApplyResources(this.Column3, "Column3");
        this.Column3.Name = "Column3";
        this.Column3.ReadOnly = true;
        this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
        // 
        // Column1
        // 
        this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Column1.FillWeight = 40F;
        resources.ApplyResources(this.Column1, "Column1");
        this.Column1.Name = "Column1";
        this.Column1.ReadOnly = true;
        this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
        // 
        // Column2
        // 
        this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Column2.FillWeight = 30F;
        resources.ApplyResources(this.Column2, "Column2");
        this.Column2.Name = "Column2";
        this.Column2.ReadOnly = true;
        this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
        // 
        // flatButtonAdd
        // 
        resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
        this.flatButtonAdd.FlatStyle = false;
        this.flatButtonAdd.Name = "flatButtonAdd";
        this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonAdd.ButtonClick += new System.EventHandler(this.flatButtonAdd_ButtonClick);
        // 
        // flatButtonEdit
        // 
        resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
        this.flatButtonEdit.FlatStyle = false;
        this.flatButtonEdit.Name = "flatButtonEdit";
        this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonEdit.ButtonClick += new System.EventHandler(this.flatButtonEdit_ButtonClick);
        // 
        // flatButtonDel
        // 
        resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
        this.flatButtonDel.FlatStyle = false;
        this.flatButtonDel.Name = "flatButtonDel";
        this.flatButtonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonDel.ButtonClick += new System.EventHandler(this.flatButtonDel_ButtonClick);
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
        // PipingCreateSelectCableDialog
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.flatButtonDel);
        this.Controls.Add(this.flatButtonEdit);
        this.Controls.Add(this.flatButtonAdd);
        this.Controls.Add(this.dataGridView1);
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonOK);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "PipingCreateSelectCableDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion
}
}
