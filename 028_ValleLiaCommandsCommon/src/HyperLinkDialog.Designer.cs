using System;
using System.ComponentModel;

namespace ValleLia.Commands.Common
{
  partial class HyperLinkDialog :
    System.Windows.Forms.Form
  {
    private ValleLia.Forms.Controls.DataGridView pathDataGridView;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private ValleLia.Forms.Controls.FlatButton downButton;
    private ValleLia.Forms.Controls.FlatButton upButton;
    private ValleLia.Forms.Controls.FlatButton addButton;
    private ValleLia.Forms.Controls.FlatButton insertButton;
    private ValleLia.Forms.Controls.FlatButton deleteButton;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn pathColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn savePathColumn;



    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private Container components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HyperLinkDialog));
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
      this.addButton = new ValleLia.Forms.Controls.FlatButton();
      this.insertButton = new ValleLia.Forms.Controls.FlatButton();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.pathDataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.pathColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.savePathColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.pathDataGridView)).BeginInit();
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
      // deleteButton
      // 
      resources.ApplyResources(this.deleteButton, "deleteButton");
      this.deleteButton.FlatStyle = false;
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // addButton
      // 
      resources.ApplyResources(this.addButton, "addButton");
      this.addButton.FlatStyle = false;
      this.addButton.Name = "addButton";
      this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // insertButton
      // 
      resources.ApplyResources(this.insertButton, "insertButton");
      this.insertButton.FlatStyle = false;
      this.insertButton.Name = "insertButton";
      this.insertButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.insertButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // downButton
      // 
      resources.ApplyResources(this.downButton, "downButton");
      this.downButton.ButtonImageKey = "ArrowDown";
      this.downButton.FlatStyle = false;
      this.downButton.Name = "downButton";
      this.downButton.ShowImage = true;
      this.downButton.Vertical = true;
      // 
      // upButton
      // 
      resources.ApplyResources(this.upButton, "upButton");
      this.upButton.ButtonImageKey = "ArrowUp";
      this.upButton.FlatStyle = false;
      this.upButton.Name = "upButton";
      this.upButton.ShowImage = true;
      this.upButton.Vertical = true;
      // 
      // pathDataGridView
      // 
      this.pathDataGridView.AllowDrop = true;
      this.pathDataGridView.AllowUserToAddRows = false;
      this.pathDataGridView.AllowUserToDeleteRows = false;
      this.pathDataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.pathDataGridView, "pathDataGridView");
      this.pathDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.pathDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pathDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.pathColumn,
            this.savePathColumn});
      this.pathDataGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.pathDataGridView.MultiSelect = false;
      this.pathDataGridView.Name = "pathDataGridView";
      this.pathDataGridView.ReadOnly = true;
      this.pathDataGridView.RowHeadersVisible = false;
      this.pathDataGridView.RowsDownButton = this.downButton;
      this.pathDataGridView.RowsUpButton = this.upButton;
      this.pathDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.pathDataGridView.ShowCellToolTips = false;
      this.pathDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.PathDataGridView_CellDoubleClick);
      this.pathDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PathDataGridView_CellPainting);
      // 
      // nameColumn
      // 
      resources.ApplyResources(this.nameColumn, "nameColumn");
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.ReadOnly = true;
      this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // pathColumn
      // 
      resources.ApplyResources(this.pathColumn, "pathColumn");
      this.pathColumn.Name = "pathColumn";
      this.pathColumn.ReadOnly = true;
      this.pathColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // savePathColumn
      // 
      this.savePathColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.savePathColumn, "savePathColumn");
      this.savePathColumn.Name = "savePathColumn";
      this.savePathColumn.ReadOnly = true;
      this.savePathColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.savePathColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // HyperLinkDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.deleteButton);
      this.Controls.Add(this.addButton);
      this.Controls.Add(this.insertButton);
      this.Controls.Add(this.downButton);
      this.Controls.Add(this.upButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.pathDataGridView);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "HyperLinkDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.pathDataGridView)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
