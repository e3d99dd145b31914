/*
 * Shows keywords in a read-only, single-column grid and reports each one the user clicks through
 * AddKeywordEvent. SetKeywords fills two parallel arrays (the keywords and a per-row selected
 * flag) and one grid row per keyword, so a row index is also an index into both arrays. A click
 * marks that row and raises the event once. The form registers with the application's form manager
 * as a drop-down while shown.
 */
namespace ValleLia.Commands.Parts
{
  using ValleLia.Forms.Controls;
  using System;
  using System.Windows.Forms;
  using System.Linq;
  using System.Collections.Generic;

  public class PartsSearchAddKeywordDropDown : Form
  {
    #region Initialize Methods
    /// <summary>
    /// <see cref="PartsSearchAddKeywordDropDown" />クラスのインスタンスを初期化する。
    /// </summary>
    public PartsSearchAddKeywordDropDown()
    {
      try
      {
        this.InitializeComponent();
        {
          ValleLia.Application.DpiHelper.SetupDefaultFont(this);
          // Columns come only from the designer's single keyword column; rows are built by hand in
          // SetKeywords.
          this.keywordDataGridView.AutoGenerateColumns = false;
        }
      }
      finally
      {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// アンマネージアリソースの解放とオプションでマネージリソースを解放する。
    /// </summary>
    /// <param name="disposing">マネージリソースとアンマネージリソースを解放する場合は<c>true</c> 、アンマネージ リソースのみを解放する場合は<c>false</c>。</param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          this.ReleaseManagedResources();
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// マネージリソースを解放する。
    /// </summary>
    private void ReleaseManagedResources()
    {
      this.components?.Dispose();
      GC.KeepAlive(this);
    }
    #endregion // Initialize Methods

    private System.Windows.Forms.Label label1;
    private ValleLia.Forms.Controls.DataGridView keywordDataGridView;
    private DataGridViewTextBoxColumn keywordColumn;
    private System.ComponentModel.Container components;
    private string[] keywords;
    private bool[] selected;
    #region InitializeComponent Function
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchAddKeywordDropDown));
      this.label1 = new System.Windows.Forms.Label();
      this.keywordDataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.keywordColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.keywordDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // keywordDataGridView
      // 
      resources.ApplyResources(this.keywordDataGridView, "keywordDataGridView");
      this.keywordDataGridView.AllowUserToAddRows = false;
      this.keywordDataGridView.AllowUserToDeleteRows = false;
      this.keywordDataGridView.AllowUserToResizeColumns = false;
      this.keywordDataGridView.AllowUserToResizeRows = false;
      this.keywordDataGridView.ColumnHeadersVisible = false;
      this.keywordDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.keywordColumn});
      this.keywordDataGridView.MultiSelect = false;
      this.keywordDataGridView.Name = "keywordDataGridView";
      this.keywordDataGridView.ReadOnly = true;
      this.keywordDataGridView.RowHeadersVisible = false;
      this.keywordDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.keywordDataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.KeywordDataGridView_CellMouseClick);
      // 
      // keywordColumn
      // 
      this.keywordColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.keywordColumn, "keywordColumn");
      this.keywordColumn.Name = "keywordColumn";
      this.keywordColumn.ReadOnly = true;
      // 
      // PartsSearchAddKeywordDropDown
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ControlBox = false;
      this.Controls.Add(this.keywordDataGridView);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "PartsSearchAddKeywordDropDown";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.keywordDataGridView)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    #region キーワード登録イベント用の定義
    /// <summary>
    /// キーワードを登録した際に発生するイベント。
    /// </summary>
    public event Action<string> AddKeywordEvent = delegate { };

    /// <summary>
    /// Copies the sequence once so rows, keywords and flags share indices; three keywords give rows
    /// 0 to 2 and a three-element flag array, all false.
    /// </summary>
    public void SetKeywords(IEnumerable<string> keywords)
    {
      this.keywords = keywords.ToArray();
      this.selected = new bool[this.keywords.Length];

      var v = new DataGridViewRow[this.keywords.Length];
      for (int i = 0; i < this.keywords.Length; i++)
      {
        v[i] = new DataGridViewRow();
        // CreateCells shapes the row's cells after the grid's columns before the keyword value is
        // set.
        v[i].CreateCells(this.keywordDataGridView);
        v[i].SetValues(new object[1] { this.keywords[i] });
      }

      this.keywordDataGridView.Rows.AddRange(v);
    }

    #endregion

    #region Form Event Methods
    /// <summary>
    /// フォーム表示時に発生する。
    /// </summary>
    /// <param name="e"> イベント引数。</param>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      ValleLia.Application.FormManager.AddDropDown(this);
    }

    /// <summary>
    /// フォームが閉じた際に発生する。
    /// </summary>
    /// <param name="e">イベント引数。</param>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      base.OnFormClosed(e);

      ValleLia.Application.FormManager.Remove(this);
    }
    #endregion

    #region データグリッド操作系
    private void KeywordDataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      // Column header clicks report row index -1 and row header clicks column index -1; both are
      // ignored.
      if (e.RowIndex < 0)
      {
        return;
      }

      if (e.ColumnIndex < 0)
      {
        return;
      }

      // A keyword already sent is not sent again, so each row raises the event at most once until
      // SetKeywords resets the flags.
      if (this.selected[e.RowIndex])
      {
        return;
      }

      // 掲載済みに
      this.selected[e.RowIndex] = true;

      // キーワード登録イベントに送信
      this.AddKeywordEvent(this.keywords[e.RowIndex]);
    }
    #endregion
  }

}
