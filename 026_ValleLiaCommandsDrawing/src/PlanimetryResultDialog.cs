/*
 * Shows measured areas in a larger, read-only grid inside a modal dialog. The constructor builds
 * the designer layout, sets the title and applies the system font size. SetData then fills the
 * grid from another grid.
 */
namespace ValleLia.Commands.Drawing
{
  using static ValleLia.Application;
  using ValleLia.Forms.Controls;
  using System;
  using System.Diagnostics;
  using System.Windows.Forms;

  /// <summary>
  /// 測定結果ダイアログ
  /// </summary>
  public partial class PlanimetryResultDialog : ValleLia.Forms.DialogForm
  {
    /// <summary>
    /// 初期化
    /// </summary>
    public PlanimetryResultDialog()
    {
      this.InitializeComponent();
      this.Text = "測定結果";
      Util.Windows.ApplySystemFontPointSize(this);

      Debug.WriteLine("PlanimetryResultDialog コンストラクター");
    }

    /// <summary>
    /// データを設定
    /// </summary>
    /// <param name="dataGridView">データグリッド</param>
    public void SetData(ValleLia.Forms.Controls.DataGridView dataGridView)
    {
      // Rows.Add with a count creates that many blank rows at once, and the loops below fill them
      // by index. The guard keeps that count at one or more.
      this.dataGridView.Rows.Clear();
      if (dataGridView.Rows.Count > 0)
      {
        this.dataGridView.Rows.Add(dataGridView.Rows.Count);
      }
      for (int i = 0; i < dataGridView.Rows.Count; i++)
      {
        // Cells are copied by position, so column j of the source fills column j here.
        for (int j = 0; j < dataGridView.Rows[i].Cells.Count; j++)
        {
          this.dataGridView.Rows[i].Cells[j].Value = dataGridView.Rows[i].Cells[j].Value;
        }
      }
    }
  }
}
