/*
 * Shows a list of content settings in a four-column grid (check, title, unit, rectangle), lets the
 * user tick and reorder them, and hands back the edited list. The caller fills the grid with
 * SetContents after construction, because the constructor is what creates the columns. It reads
 * the rows back with GetContents once the dialog closes, and both methods rely on the same column
 * order, 0 to 3. The grid is wired to the up and down buttons and has drag-drop row moving
 * enabled. The select and reset buttons tick or clear every row.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
namespace ValleLia.Commands.General
{
  /// <summary>
  /// 仕様コンテンツ作図設定形成用ダイアログ
  /// </summary>
  public class RoomSpecificationTextCreateContentBulkDialog : Form
  {
    /// <summary>
    /// DataGridView
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    private Button cancelButton;
    /// <summary>
    /// OKボタン
    /// </summary>
    private Button okButton;
    /// <summary>
    /// 下に移動ボタン
    /// </summary>
    private FlatButton downItemButton;
    /// <summary>
    /// 上に移動ボタン
    /// </summary>
    private FlatButton upItemButton;
    /// <summary>
    /// 選択ボタン
    /// </summary>
    private FlatButton setectButton;
    /// <summary>
    /// 解除ボタン
    /// </summary>
    private FlatButton resetButton;
    /// <summary>
    /// 必要なデザイナ変数。
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RoomSpecificationTextCreateContentBulkDialog()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();
      // The designer code leaves the form borderless. Switching to Sizable here and pinning
      // MinimumSize to the designed size lets the user enlarge the dialog but not shrink it below
      // its layout.
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      this.MinimumSize = this.Size;
      DpiHelper.SetupDefaultFont(this);
      // The columns are built in code rather than in the designer, so this must run before
      // SetContents adds any row.
      this.InitializeDataGridViewColumns();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationTextCreateContentBulkDialog));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.downItemButton = new ValleLia.Forms.Controls.FlatButton();
      this.upItemButton = new ValleLia.Forms.Controls.FlatButton();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.setectButton = new ValleLia.Forms.Controls.FlatButton();
      this.resetButton = new ValleLia.Forms.Controls.FlatButton();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView
      // 
      this.dataGridView.AllowDrop = true;
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeColumns = false;
      this.dataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView.ChangeCheckOnNotSelectColumnCellClick = true;
      this.dataGridView.DisplayDisabled = false;
      this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowsDownButton = this.downItemButton;
      this.dataGridView.RowsUpButton = this.upItemButton;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // downItemButton
      // 
      resources.ApplyResources(this.downItemButton, "downItemButton");
      this.downItemButton.BackColor = System.Drawing.SystemColors.Control;
      this.downItemButton.ButtonImageKey = "ArrowDown";
      this.downItemButton.CausesValidation = true;
      this.downItemButton.FlatStyle = false;
      this.downItemButton.Name = "downItemButton";
      this.downItemButton.ShowImage = true;
      this.downItemButton.ShowText = false;
      this.downItemButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // upItemButton
      // 
      resources.ApplyResources(this.upItemButton, "upItemButton");
      this.upItemButton.BackColor = System.Drawing.SystemColors.Control;
      this.upItemButton.ButtonImageKey = "ArrowUp";
      this.upItemButton.CausesValidation = true;
      this.upItemButton.FlatStyle = false;
      this.upItemButton.Name = "upItemButton";
      this.upItemButton.ShowImage = true;
      this.upItemButton.ShowText = false;
      this.upItemButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
      // setectButton
      // 
      resources.ApplyResources(this.setectButton, "setectButton");
      this.setectButton.FlatStyle = false;
      this.setectButton.Name = "setectButton";
      this.setectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.setectButton.ButtonClick += new System.EventHandler(this.SetectButton_ButtonClick);
      // 
      // resetButton
      // 
      resources.ApplyResources(this.resetButton, "resetButton");
      this.resetButton.FlatStyle = false;
      this.resetButton.Name = "resetButton";
      this.resetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.resetButton.ButtonClick += new System.EventHandler(this.ResetButton_ButtonClick);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.resetButton);
      this.Controls.Add(this.setectButton);
      this.Controls.Add(this.downItemButton);
      this.Controls.Add(this.upItemButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.dataGridView);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RoomSpecificationTextCreateContentBulkDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// コンテンツ作成設定リストを設定
    /// </summary>
    /// <param name="contents">コンテンツ作成設定リスト</param>
    public void SetContents(List<RoomSpecificationTextCreateContentPanel.Content> contents)
    {
      // Each item becomes one row appended after any existing rows, with booleans stored as their
      // ToString text. For example, true becomes "True", which equals the check column's
      // TrueValue, so the box shows ticked. A null list throws when enumerated.
      foreach (RoomSpecificationTextCreateContentPanel.Content content in contents)
      {
        dataGridView.Rows.Add(new string[] { content.Check.ToString(), content.Title, content.Unit, content.Rectangle.ToString() });
      }
    }
    /// <summary>
    /// コンテンツ作成設定リストを取得
    /// </summary>
    /// <returns>コンテンツ作成設定リスト</returns>
    public List<RoomSpecificationTextCreateContentPanel.Content> GetContents()
    {
      // Rows are read in their current display order, so any reordering by the user is kept. An
      // empty grid yields an empty list.
      List<RoomSpecificationTextCreateContentPanel.Content> contents = new List<RoomSpecificationTextCreateContentPanel.Content>();
      for (int i = 0; i < dataGridView.RowCount; i++)
      {
        RoomSpecificationTextCreateContentPanel.Content content = new RoomSpecificationTextCreateContentPanel.Content();
        // Cells are cast to string, which matches the strings that SetContents and the check
        // column's TrueValue and FalseValue put there. The indexes must follow the column order in
        // InitializeDataGridViewColumns.
        content.Check = StringConvert.ToBoolean((string)dataGridView[0, i].Value);
        content.Title = (string)dataGridView[1, i].Value;
        content.Unit = (string)dataGridView[2, i].Value;
        // The rectangle column is read-only, so this reads back the text SetContents wrote.
        content.Rectangle = StringConvert.ToBoolean((string)dataGridView[3, i].Value);
        contents.Add(content);
      }
      return contents;
    }
    /// <summary>
    /// DataGridViewの列を初期化
    /// </summary>
    private void InitializeDataGridViewColumns()
    {
      // 記入
      DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
      checkColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
      checkColumn.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
      // A cell with no value is drawn unticked.
      checkColumn.DefaultCellStyle.NullValue = false;
      checkColumn.DefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
      checkColumn.Name = "checkColumn";
      checkColumn.HeaderText = "記入";
      checkColumn.Width = DpiHelper.ToDevice(40);
      checkColumn.Resizable = DataGridViewTriState.False;
      checkColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      // With string true and false values, a ticked cell holds the same text that bool.ToString
      // produces, so values round-trip through SetContents and GetContents.
      checkColumn.TrueValue = "True";
      checkColumn.FalseValue = "False";
      this.dataGridView.Columns.Add(checkColumn);
      // タイトル表示名
      DataGridViewTextBoxColumn titleColumn = new DataGridViewTextBoxColumn();
      titleColumn.Name = "titleColumn";
      titleColumn.HeaderText = "タイトル表示名";
      titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      titleColumn.Resizable = DataGridViewTriState.False;
      titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      titleColumn.ReadOnly = true;
      this.dataGridView.Columns.Add(titleColumn);
      // 単位
      DataGridViewCustomTextColumn unitColumn = new DataGridViewCustomTextColumn();
      unitColumn.Name = "unitColumn";
      unitColumn.HeaderText = "単位";
      unitColumn.Width = DpiHelper.ToDevice(60);
      unitColumn.Resizable = DataGridViewTriState.False;
      unitColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      unitColumn.ShowDropDownButton = true;
      // The unit drop-down list starts with one entry whose value is null.
      ValueList unitValues = new ValueList();
      unitColumn.ValueList = unitValues;
      // 自動
      unitValues.Add("自動", null);
      this.dataGridView.Columns.Add(unitColumn);
      // 矩形を作図
      DataGridViewCustomTextColumn rectangleColumn = new DataGridViewCustomTextColumn();
      rectangleColumn.Name = "rectangleColumn";
      rectangleColumn.HeaderText = "矩形を作図";
      rectangleColumn.Width = DpiHelper.ToDevice(80);
      rectangleColumn.Resizable = DataGridViewTriState.False;
      rectangleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      rectangleColumn.ReadOnly = true;
      rectangleColumn.ShowDropDownButton = true;
      // The column is read-only, so users cannot change it, and it uses the shared BooleanYesNo
      // value list.
      rectangleColumn.ValueList = ValleLia.Application.ValueLists["BooleanYesNo"];
      this.dataGridView.Columns.Add(rectangleColumn);
    }
    /// <summary>
    /// セレクトボタン押下
    /// </summary>
    /// <param name="sender">送り主</param>
    /// <param name="e">コールバックパラメータ</param>
    private void SetectButton_ButtonClick(object sender, EventArgs e)
    {
      // Column 0 is the check column added first in InitializeDataGridViewColumns. Writing its
      // TrueValue ("True") to every row ticks them all.
      DataGridViewCheckBoxColumn column = (DataGridViewCheckBoxColumn)this.dataGridView.Columns[0];
      object checkValue = column.TrueValue;
      for (int i = 0; i < this.dataGridView.RowCount; i++)
      {
        this.dataGridView[0, i].Value = checkValue;
      }
      // If a cell is being edited, RefreshEdit reloads the editing control so it shows the new
      // value instead of the stale one.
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
      // Works like the select handler but writes FalseValue ("False"), which clears every row.
      DataGridViewCheckBoxColumn column = (DataGridViewCheckBoxColumn)this.dataGridView.Columns[0];
      object checkValue = column.FalseValue;
      for (int i = 0; i < this.dataGridView.RowCount; i++)
      {
        this.dataGridView[0, i].Value = checkValue;
      }
      if (this.dataGridView.IsCurrentCellInEditMode)
      {
        this.dataGridView.RefreshEdit();
      }
    }
  }
}
