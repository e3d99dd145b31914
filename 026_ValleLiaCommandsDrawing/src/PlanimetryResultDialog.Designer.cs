namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 測定結果ダイアログ
  /// </summary>
  partial class PlanimetryResultDialog
  {
    /// <summary>
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryResultDialog));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.areaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.okButton = new ValleLia.Forms.Controls.FlatButton();
      this.copyButton = new ValleLia.Forms.Controls.FlatButton();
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
            this.areaColumn,
            this.valueColumn});
      this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
      this.dataGridView.MultiSelect = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.NotSelectColumns = null;
      this.dataGridView.ReadOnly = true;
      this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridView.RowsDownButton = null;
      this.dataGridView.RowsUpButton = null;
      this.dataGridView.RowTemplate.Height = 21;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // areaColumn
      // 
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
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.ButtonImageKey = null;
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.FlatStyle = false;
      this.okButton.Name = "okButton";
      this.okButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // copyButton
      // 
      resources.ApplyResources(this.copyButton, "copyButton");
      this.copyButton.FlatStyle = false;
      this.copyButton.Name = "copyButton";
      this.copyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // PlanimetryResultDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AcceptButton = this.okButton;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.copyButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.dataGridView);
      this.Name = "PlanimetryResultDialog";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// データグリッド
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;

    private System.Windows.Forms.DataGridViewTextBoxColumn areaColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
    private ValleLia.Forms.Controls.FlatButton okButton;
    private ValleLia.Forms.Controls.FlatButton copyButton;
  }
}
