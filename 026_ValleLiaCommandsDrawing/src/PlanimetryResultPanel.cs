/*
 * Keeps measured areas as rows in a read-only grid. Each row holds the formatted text, the rounded
 * numeric value and an entry flag. AddArea, RemoveTailArea and ClearArea change the rows and then
 * recompute the gross total shown in the text box. The tail accessors read and write only the last
 * row. Clicking a row's text copies its value to the clipboard, the expand button shows the rows
 * in a PlanimetryResultDialog, and the reset button clears the rows before raising
 * ResetButtonClick.
 */
namespace ValleLia.Commands.Drawing
{
  using static ValleLia.Application;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;
  using ValleLia.Math;
  using System;
  using System.Windows.Forms;
  using Clipboard = System.Windows.Forms.Clipboard;
  using Message = ValleLia.Application.Message;

  /// <summary>
  /// 測定結果パネル
  /// </summary>
  public partial class PlanimetryResultPanel : UserControl, ICommandChildPanel
  {

    /// <summary>
    /// クリアーボタンクリックイベントハンドラー
    /// </summary>
    public event EventHandler ResetButtonClick;

    /// <summary>
    /// 文章入力チェック変更イベント
    /// </summary>
    public event EventHandler EntryTextCheckedChanged;

    /// <summary>
    /// 初期化
    /// </summary>
    public PlanimetryResultPanel()
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont(this);

      this.Text = "測定結果";
      // The checkbox is hidden, but EntryText still reads and writes its Checked state, and that
      // state is loaded and saved through Parameters.
      this.entryTextCheckBox.Visible = false;
    }

    /// <summary>
    /// 文章入力するか
    /// </summary>
    public bool EntryText
    {
      get { return this.entryTextCheckBox.Checked; }
      set { this.entryTextCheckBox.Checked = value; }
    }

    /// <summary>
    /// 部屋数
    /// </summary>
    public int AreaCount
    {
      // With AllowUserToAddRows off there is no blank new-row, so this equals the number of areas
      // added.
      get { return this.dataGridView.Rows.Count; }
    }

    /// <summary>
    /// 面積追加
    /// </summary>
    /// <param name="area">面積</param>
    public void AddArea(double area)
    {
      // Rounding first makes the display text, the stored value, the clipboard and the total all
      // use the same two-decimal number.
      area = Calc.Round(area, 2);

      // The cell order is fixed: 0 holds the text (1234.5 shows as "1,234.50 m²" under comma
      // grouping), 1 holds the double value, and 2 holds the entry flag, starting false.
      // SetGrossArea, the tail accessors and the click handler all depend on these indexes.
      int rowNo = this.dataGridView.Rows.Add(new object[] { String.Format("{0:#,##0.00} m²", area), area, false });

      this.dataGridView.CurrentCell = this.dataGridView.Rows[rowNo].Cells[0];

      // A new area is copied silently, without the click message, and then the total is refreshed.
      this.CopyToClipboard(area, false);
      this.SetGrossArea();
    }

    /// <summary>
    /// 末尾の面積を削除する
    /// </summary>
    public void RemoveTailArea()
    {
      if (this.dataGridView.Rows.Count > 0)
      {
        // Only the last row is removed, and the new last row becomes current. The total is
        // recomputed even if the grid was already empty.
        int rowIndex = this.dataGridView.Rows.Count - 1;
        this.dataGridView.Rows.RemoveAt(rowIndex);
        if (dataGridView.Rows.Count > 0)
        {
          var index = dataGridView.Rows.Count - 1;
          dataGridView.CurrentCell = dataGridView.Rows[index].Cells[0];
        }
      }
      this.SetGrossArea();
    }

    /// <summary>
    /// 面積のクリアー
    /// </summary>
    public void ClearArea()
    {
      // データグリッドをクリアー
      this.dataGridView.Rows.Clear();

      // With no rows left, the gross total becomes 0.
      this.SetGrossArea();
    }

    /// <summary>
    /// 末尾の面積の入力チェックOn/Offを設定
    /// </summary>
    /// <param name="entry">入力チェックするか</param>
    public void SetEntryTailArea(bool entry)
    {
      if (this.dataGridView.Rows.Count > 0)
      {
        // Writes only to the last row. Nothing happens when the grid is empty.
        this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[2].Value = entry;
      }
    }

    /// <summary>
    /// 末尾の面積の入力チェックOn/Offを取得
    /// </summary>
    /// <returns>入力チェックするか</returns>
    public bool GetEntryTailArea()
    {
      var entry = false;
      if (this.dataGridView.Rows.Count > 0)
      {
        // A null cell reads as false. The cast expects a bool, which AddArea and SetEntryTailArea
        // store.
        if (this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[2].Value != null)
        {
          entry = (bool)this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[2].Value;
        }
      }
      return entry;
    }

    /// <summary>
    /// 末尾の文章を取得する
    /// </summary>
    /// <returns>文章</returns>
    public string GetTextTailArea()
    {
      var text = string.Empty;
      if (this.dataGridView.Rows.Count > 0)
      {
        // Returns the formatted display text, not the number. Returns an empty string when there
        // are no rows.
        if (this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[0].Value != null)
        {
          text = this.dataGridView.Rows[this.dataGridView.Rows.Count - 1].Cells[0].Value.ToString();
        }
      }
      return text;
    }

    /// <summary>
    /// パラメーター取得
    /// </summary>
    public virtual void AcquireParameters()
    {
      var path = "CmdPanel.General.PlanimetryResultPanel.EntryText";
      // Defaults to true when no value is stored.
      this.EntryText = Parameters.GetBoolean(path, true);
    }

    /// <summary>
    /// パラメーター更新
    /// </summary>
    public virtual void UpdateParameters()
    {
      var path = "CmdPanel.General.PlanimetryResultPanel.EntryText";
      Parameters.set_Boolean(path, this.EntryText);
    }

    /// <summary>
    /// 延床面積の設定
    /// </summary>
    private void SetGrossArea()
    {
      // Sums column 1 over every row and skips nulls. The sum is rounded again because adding
      // doubles can leave stray fractions, as 0.1 + 0.2 gives 0.30000000000000004.
      var gross = 0.0;
      for (int i = 0; i < this.dataGridView.Rows.Count; i++)
      {
        if (this.dataGridView.Rows[i].Cells[1].Value != null)
        {
          gross = (double)this.dataGridView.Rows[i].Cells[1].Value + gross;
        }
      }
      this.grossAreaTextBox.ValueDouble = Calc.Round(gross, 2);
    }

    /// <summary>
    /// テキストボックスの値をクリップボードに保存
    /// </summary>
    /// <param name="value">コピーする値</param>
    /// <param name="click">クリックしてコピーする時メッセージを表示するか</param>
    private void CopyToClipboard(double value, bool click)
    {
      try
      {
        // The clipboard gets both the double itself and its fixed-point text. Passing true keeps
        // the data after the application exits.
        var dataObject = new DataObject();
        dataObject.SetData(value);
        dataObject.SetText(value.ToString("f"));
        Clipboard.SetDataObject(dataObject, true);
      }
      catch (Exception)
      {
        // On failure the user sees an error, and the return skips the click confirmation.
        Message.Error("クリップボードへの保存に失敗しました");
        return;
      }

      if (click)
      {
        // Shown only for user clicks, never for AddArea.
        InfomationDialog.ShowMessage("測定", "クリックした数値をクリップボードにコピーしました。", null, "CmdPanel.Drawing.PlanimetryResultPanel.Ignore", true);
      }
    }

    /// <summary>
    /// データグリッドのクリックイベントハンドラー
    /// </summary>
    /// <param name="sender">イベント発生オブジェクト</param>
    /// <param name="e">イベントハンドラーによって提供された引数を含む</param>
    private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      // Only clicks on the text column of a data row copy a value. Header clicks give a row index
      // of -1.
      if (e.ColumnIndex == 0 && e.RowIndex >= 0)
      {
        if (e.RowIndex < this.dataGridView.Rows.Count)
        {
          if (this.dataGridView.Rows[e.RowIndex].Cells[1].Value != null)
          {
            double value = (double)this.dataGridView.Rows[e.RowIndex].Cells[1].Value;
            this.CopyToClipboard(value, true);
          }
        }
      }
    }

    /// <summary>
    /// 文章入力チェック変更イベントハンドラー
    /// </summary>
    /// <param name="sender">イベント発生オブジェクト</param>
    /// <param name="e">イベントハンドラーによって提供された引数を含む</param>
    private void EntryTextCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      this.EntryTextCheckedChanged?.Invoke(this, e);
    }

    /// <summary>
    /// 拡大ボタンクリックイベントハンドラー
    /// </summary>
    /// <param name="sender">イベント発生オブジェクト</param>
    /// <param name="e">イベントハンドラーによって提供された引数を含む</param>
    private void ExpandButton_ButtonClick(object sender, EventArgs e)
    {
      PlanimetryResultDialog dialog = new PlanimetryResultDialog();
      // The dialog receives a cell-by-cell copy of the current rows and is then shown modally.
      dialog.SetData(this.dataGridView);
      ModalDialog.Show(dialog);
    }

    /// <summary>
    /// クリアーボタンクリックイベントハンドラー
    /// </summary>
    /// <param name="sender">イベント発生オブジェクト</param>
    /// <param name="e">イベントハンドラーによって提供された引数を含む</param>
    private void ResetButton_ButtonClick(object sender, EventArgs e)
    {
      // Rows are cleared before subscribers are notified, so handlers see an empty grid and a zero
      // total.
      this.ClearArea();
      this.ResetButtonClick?.Invoke(this, e);
    }
  }
}
