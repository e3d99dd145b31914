/*
 * Shows a read-only copy of the area list in a modal-style dialog and copies selected values to
 * the clipboard. SetData copies the first two cell values of each row from a source grid. The copy
 * button puts a single selected row's value on the clipboard as a number plus fixed-point text;
 * for any other selection it joins the selected rows' values into lines of text. Escape closes the
 * dialog through the OK button, which is also the cancel button.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 面積結果ダイアログ
  /// </summary>
  public class PlanimetryResultDialog : Form
  {
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonClip;
    private System.Windows.Forms.Button buttonAll;
    private System.Windows.Forms.DataGridViewTextBoxColumn areaColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
    private System.ComponentModel.Container components;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlanimetryResultDialog()
    {
      try
      {
      InitializeComponent();
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);
      }
      catch
      {
        // A failed initialization disposes the form before the exception is rethrown.
        this.Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// 使用されているコンポーネントを後始末します。
    /// </summary>
    private void ReleaseComponents()
    {
      if (this.components != null)
        this.components.Dispose();
    }

    /// <summary>
    /// 使用中のリソースを後始末します。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.ReleaseComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    #region Windows フォーム デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。コードは
    /// Windows フォーム デザイナで修正できます。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryResultDialog));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.areaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonClip = new System.Windows.Forms.Button();
      this.buttonAll = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView
      // 
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.areaColumn,
            this.valueColumn});
      this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.NotSelectColumns = null;
      this.dataGridView.ReadOnly = true;
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridView.RowsDownButton = null;
      this.dataGridView.RowsUpButton = null;
      this.dataGridView.RowTemplate.Height = 21;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // areaColumn
      // 
      this.areaColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.areaColumn.FillWeight = 35F;
      resources.ApplyResources(this.areaColumn, "areaColumn");
      this.areaColumn.Name = "areaColumn";
      this.areaColumn.ReadOnly = true;
      // 
      // valueColumn
      // 
      this.valueColumn.FillWeight = 35F;
      resources.ApplyResources(this.valueColumn, "valueColumn");
      this.valueColumn.Name = "valueColumn";
      this.valueColumn.ReadOnly = true;
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonClip
      // 
      resources.ApplyResources(this.buttonClip, "buttonClip");
      this.buttonClip.Name = "buttonClip";
      this.buttonClip.UseVisualStyleBackColor = true;
      this.buttonClip.Click += new System.EventHandler(this.buttonClip_Click);
      // 
      // buttonAll
      // 
      resources.ApplyResources(this.buttonAll, "buttonAll");
      this.buttonAll.Name = "buttonAll";
      this.buttonAll.UseVisualStyleBackColor = true;
      this.buttonAll.Click += new System.EventHandler(this.buttonAll_Click);
      // 
      // PlanimetryResultDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonOK;
      this.Controls.Add(this.buttonAll);
      this.Controls.Add(this.buttonClip);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.dataGridView);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PlanimetryResultDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// 面積一覧テーブルデータの設定を行います
    /// </summary>
    /// <param name="srcDataGridView">テーブルビューコントロール</param>
    public void SetData(DataGridView srcDataGridView)
    {
      // Existing rows are cleared first, so calling SetData again replaces the list instead of
      // appending to it.
      this.dataGridView.Rows.Clear();

      int count = srcDataGridView.Rows.Count;
      for (int i = 0; i < count; i += 1)
      {
        // Only columns 0 and 1 are copied; the value in column 1 must be a double for the
        // clipboard handler's casts to succeed.
        object[] value = new object[]
        {
          srcDataGridView.Rows[i].Cells[0].Value,
          srcDataGridView.Rows[i].Cells[1].Value
        };

        this.dataGridView.Rows.Add(value);
      }
    }

    /// <summary>
    /// 全てを選択ボタンのイベントハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント発生引数</param>
    private void buttonAll_Click(object sender, System.EventArgs e)
    {
      this.dataGridView.SelectAll();
    }

    /// <summary>
    /// クリップボードにコピーボタンのイベントハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント発生引数</param>
    private void buttonClip_Click(object sender, System.EventArgs e)
    {
      try
      {
        if (this.dataGridView.SelectedRows.Count == 1)
        {
          if (this.dataGridView.SelectedRows[0].Cells[1].Value != null)
          {
            // With exactly one row selected, the clipboard gets the double itself and also its
            // fixed-point text, so both numeric and text targets can paste it.
            double value = (double)this.dataGridView.SelectedRows[0].Cells[1].Value;

            DataObject dataValue = new DataObject();
            dataValue.SetData(value);
            dataValue.SetText(value.ToString("f"));

            // Passing true to SetDataObject asks the clipboard to keep the data after this
            // application exits.
            Clipboard.SetDataObject(dataValue, true);
          }
        }
        else
        {
          // With zero or several rows selected, each row whose first cell is selected and whose
          // value is present becomes one CRLF-terminated line; with nothing selected, an empty
          // string is copied.
          string value = "";

          int count = this.dataGridView.Rows.Count;
          for (int i = 0; i < count; i += 1)
          {
            if (this.dataGridView.Rows[i].Cells[0].Selected)
            {
              if (this.dataGridView.Rows[i].Cells[1].Value != null)
              {
                double cell = (double)this.dataGridView.Rows[i].Cells[1].Value;
                value += Convert.ToDouble(cell).ToString("f");
                value += "\r\n";
              }
            }
          }

          DataObject dataValue = new DataObject();
          dataValue.SetData(value);
          dataValue.SetText(value);

          Clipboard.SetDataObject(dataValue, true);
        }
      }
      catch (System.Exception)
      {
        // Any failure, such as a cast error or a clipboard access error, shows one generic error
        // message instead of propagating.
        ValleLia.Application.Message.Error("クリップボードへの保存に失敗しました");
      }
    }
  }
}
