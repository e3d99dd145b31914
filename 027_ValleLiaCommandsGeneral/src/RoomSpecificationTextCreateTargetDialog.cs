/*
 * Lets the user tick floor and room rows in a three-column grid built by the designer code. The
 * caller adds rows with AddRow and shows the dialog. It then reads each row's tick through the
 * Check indexer, which returns the raw value of column 0. The select and reset buttons tick or
 * clear all rows at once.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
namespace ValleLia.Commands.General
{
  /// <summary>
  /// 仕様書記入対象指定ダイアログ
  /// </summary>
  public class RoomSpecificationTextCreateTargetDialog : Form
  {
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    private System.Windows.Forms.Button cancelButton;
    /// <summary>
    /// OKボタン
    /// </summary>
    private System.Windows.Forms.Button okButton;
    /// <summary>
    /// DataGridView
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    /// <summary>
    /// 解除ボタン
    /// </summary>
    private ValleLia.Forms.Controls.FlatButton resetButton;
    /// <summary>
    /// 選択ボタン
    /// </summary>
    private ValleLia.Forms.Controls.FlatButton setectButton;
    /// <summary>
    /// 選択列
    /// </summary>
    private System.Windows.Forms.DataGridViewCheckBoxColumn checkColumn;
    /// <summary>
    /// 床列
    /// </summary>
    private System.Windows.Forms.DataGridViewTextBoxColumn floorColumn;
    /// <summary>
    /// 室列
    /// </summary>
    private System.Windows.Forms.DataGridViewTextBoxColumn roomColumn;
    /// <summary>
    /// 必要なデザイナ変数。
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RoomSpecificationTextCreateTargetDialog()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();
      // The designer code leaves the form borderless. Making it Sizable and pinning MinimumSize to
      // the designed size allows enlarging but not shrinking below the layout.
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      this.MinimumSize = this.Size;
      DpiHelper.SetupDefaultFont(this);
    }
    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The designer components are released only on explicit disposal, and the base call runs in
      // both cases.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #region Windows フォーム デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationTextCreateTargetDialog));
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.floorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.roomColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.resetButton = new ValleLia.Forms.Controls.FlatButton();
      this.setectButton = new ValleLia.Forms.Controls.FlatButton();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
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
      // dataGridView
      // 
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView.ChangeCheckOnNotSelectColumnCellClick = true;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumn,
            this.floorColumn,
            this.roomColumn});
      this.dataGridView.DisplayDisabled = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.NotSelectColumns = new int[] {
        0};
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // checkColumn
      // 
      this.checkColumn.FalseValue = "False";
      resources.ApplyResources(this.checkColumn, "checkColumn");
      this.checkColumn.Name = "checkColumn";
      this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.checkColumn.TrueValue = "True";
      // 
      // floorColumn
      // 
      this.floorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.floorColumn.FillWeight = 85F;
      resources.ApplyResources(this.floorColumn, "floorColumn");
      this.floorColumn.Name = "floorColumn";
      this.floorColumn.ReadOnly = true;
      this.floorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.floorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // roomColumn
      // 
      this.roomColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.roomColumn.FillWeight = 170F;
      resources.ApplyResources(this.roomColumn, "roomColumn");
      this.roomColumn.Name = "roomColumn";
      this.roomColumn.ReadOnly = true;
      this.roomColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.roomColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // resetButton
      // 
      resources.ApplyResources(this.resetButton, "resetButton");
      this.resetButton.FlatStyle = false;
      this.resetButton.Name = "resetButton";
      this.resetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
      // 
      // setectButton
      // 
      resources.ApplyResources(this.setectButton, "setectButton");
      this.setectButton.FlatStyle = false;
      this.setectButton.Name = "setectButton";
      this.setectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.setectButton.ButtonClick += new System.EventHandler(this.SetectButton_ButtonClick);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.dataGridView);
      this.Controls.Add(this.resetButton);
      this.Controls.Add(this.setectButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RoomSpecificationTextCreateTargetDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// 選択欄の値の取得
    /// </summary>
    /// <param name="inedx">行</param>
    /// <returns>選択欄の値</returns>
    [IndexerName(@"Check")]
    public object this[int inedx]{
      // Returns the cell value unconverted: "True" or "False" after a user click or select/reset,
      // otherwise whatever object AddRow supplied. An index outside 0 to RowCount-1 throws.
      get{
        return this.dataGridView[0, inedx].Value;
      }
    }
    /// <summary>
    /// 行を追加
    /// </summary>
    /// <param name="check">選択欄の値</param>
    /// <param name="floor">床の値</param>
    /// <param name="room">室の値</param>
    public void AddRow(object check, object floor, object room)
    {
      // Values map by position to the check, floor and room columns, so the argument order must
      // match the column order in InitializeComponent.
      this.dataGridView.Rows.Add(new object[] { check, floor, room });
    }
    /// <summary>
    /// セレクトボタン押下
    /// </summary>
    /// <param name="sender">送り主</param>
    /// <param name="e">コールバックパラメータ</param>
    private void SetectButton_ButtonClick(object sender, EventArgs e)
    {
      for (int i = 0; i < this.dataGridView.RowCount; i++)
      {
        // Writing the column's TrueValue ("True") stores the same value a user tick stores, so the
        // indexer returns it unchanged.
        DataGridViewCheckBoxColumn column = (DataGridViewCheckBoxColumn)this.checkColumn;
        this.dataGridView[0, i].Value = column.TrueValue;
      }
      // If a cell is being edited, RefreshEdit reloads the editing control so it shows the new
      // value.
      if (this.dataGridView.IsCurrentCellInEditMode)
      {
        this.dataGridView.RefreshEdit();
      }
    }
    /// <summary>
    /// 解除ボタン押下
    /// </summary>
    /// <param name="sender">送り主</param>
    /// <param name="e">コールバックパラメータ</param>
    private void ResetButton_ButtonClick(object sender, EventArgs e)
    {
      for (int i = 0; i < this.dataGridView.RowCount; i++)
      {
        DataGridViewCheckBoxColumn column = (DataGridViewCheckBoxColumn)this.checkColumn;
        // Writing FalseValue ("False") clears every row.
        this.dataGridView[0, i].Value = column.FalseValue;
      }
      if (this.dataGridView.IsCurrentCellInEditMode)
      {
        this.dataGridView.RefreshEdit();
      }
    }
  }
}
