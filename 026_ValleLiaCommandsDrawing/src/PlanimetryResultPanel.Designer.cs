namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 測定結果パネル
  /// </summary>
  partial class PlanimetryResultPanel
  {
    /// <summary> 
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// 使用されているリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows フォーム デザイナーで生成されたコード

    /// <summary> 
    /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryResultPanel));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.areaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.entryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.grossAreaTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.expandButton = new ValleLia.Forms.Controls.FlatButton();
      this.resetButton = new ValleLia.Forms.Controls.FlatButton();
      this.entryTextCheckBox = new System.Windows.Forms.CheckBox();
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
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.ColumnHeadersVisible = false;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.areaColumn,
            this.valueColumn,
            this.entryColumn});
      this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
      this.dataGridView.MultiSelect = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.NotSelectColumns = null;
      this.dataGridView.ReadOnly = true;
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridView.RowsDownButton = null;
      this.dataGridView.RowsUpButton = null;
      this.dataGridView.RowTemplate.Height = 21;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellClick);
      // 
      // areaColumn
      // 
      this.areaColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.areaColumn.FillWeight = 30F;
      resources.ApplyResources(this.areaColumn, "areaColumn");
      this.areaColumn.Name = "areaColumn";
      this.areaColumn.ReadOnly = true;
      // 
      // valueColumn
      // 
      resources.ApplyResources(this.valueColumn, "valueColumn");
      this.valueColumn.Name = "valueColumn";
      this.valueColumn.ReadOnly = true;
      // 
      // entryColumn
      // 
      resources.ApplyResources(this.entryColumn, "entryColumn");
      this.entryColumn.Name = "entryColumn";
      this.entryColumn.ReadOnly = true;
      // 
      // grossAreaTextBox
      // 
      resources.ApplyResources(this.grossAreaTextBox, "grossAreaTextBox");
      this.grossAreaTextBox.Name = "grossAreaTextBox";
      this.grossAreaTextBox.ReadOnly = true;
      this.grossAreaTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // expandButton
      // 
      resources.ApplyResources(this.expandButton, "expandButton");
      this.expandButton.ButtonImageKey = "Cmd.Drawing.MeasureResultPanel.Dlg";
      this.expandButton.FlatStyle = false;
      this.expandButton.Name = "expandButton";
      this.expandButton.ShowImage = true;
      this.expandButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.expandButton.ButtonClick += new System.EventHandler(this.ExpandButton_ButtonClick);
      // 
      // resetButton
      // 
      resources.ApplyResources(this.resetButton, "resetButton");
      this.resetButton.FlatStyle = false;
      this.resetButton.Name = "resetButton";
      this.resetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
      // 
      // entryTextCheckBox
      // 
      resources.ApplyResources(this.entryTextCheckBox, "entryTextCheckBox");
      this.entryTextCheckBox.Name = "entryTextCheckBox";
      this.entryTextCheckBox.UseVisualStyleBackColor = true;
      this.entryTextCheckBox.CheckedChanged += new System.EventHandler(this.EntryTextCheckBox_CheckedChanged);
      // 
      // PlanimetryResultPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.entryTextCheckBox);
      this.Controls.Add(this.resetButton);
      this.Controls.Add(this.expandButton);
      this.Controls.Add(this.grossAreaTextBox);
      this.Controls.Add(this.dataGridView);
      this.Name = "PlanimetryResultPanel";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private ValleLia.Forms.Controls.TextBoxWithHeadline grossAreaTextBox;
    private ValleLia.Forms.Controls.FlatButton expandButton;
    private ValleLia.Forms.Controls.FlatButton resetButton;
    private System.Windows.Forms.CheckBox entryTextCheckBox;
    private System.Windows.Forms.DataGridViewTextBoxColumn areaColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn entryColumn;
  }
}
