/*
 * Maintains a table chart that lists marks. Row 0 is a title cell joined across every column. Each
 * later row pairs a drawn mark in column 0 with the mark's name in column 1 and, when enabled, a
 * free-text note in column 2. The rows are rebuilt from three index-aligned lists: mark IDs,
 * connection details and control-line IDs. Entry i drives row i+1, and UpdateData keeps that true
 * by sorting the lists, dropping entries whose settings no longer resolve and recreating the rows.
 * Setters return if the value is unchanged, else call Backup, apply the value and usually rerun
 * UpdateSize; GetPrimitives draws each row's lines and mark, ConvertToChartEntity turns those into
 * grouped entities, and Read and Write persist the lists and flags.
 */
#region　using　

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using SpreadsheetGear;

using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

#endregion

namespace ValleLia.Entities.General
{
  [Serializable()]
  public partial class ArticleMarkList : Chart
  {
    /// <summary>
    /// Linkage name that Create uses for the mark entity. NotifyLinkage tests incoming names with
    /// StartsWith, and because ConstructLinkageName begins with this same text, that one test also
    /// matches the control-line linkage.
    /// </summary>
    public const string ArticleMarkLinkageName = "ArticleMarkListLink";
    /// <summary>
    /// Linkage name for the control-line entity passed to Create; NotifyLinkage and
    /// NotifyDeletedLinkage accept names starting with it.
    /// </summary>
    public const string ConstructLinkageName = "ArticleMarkListLink2";

    /// 記号情報管理IDコレクション
    private UInt32Collection articleMarkInfoIDs = null;
    /// 字間調整フラグ
    private bool isNameColumnAuto = false;
    /// 字間無し欄を有効にするフラグ
    private bool isNoteColumnEnabled = false;
    /// 字間無し欄の字間調整フラグ
    private bool isNoteColumnAuto = false;
    /// 字間無し欄の幅(mm)
    private double noteColumnWidth = 0d;

    /// 記号線幅(0.01mm)
    private Int16 markPenWidth = 0;

    /// 行高のデフォルト値(mm)
    private double defaultRowHeight = 0d;

    /// 掲載する記号のＩＤ
    private List<uint> beforeArticleMarkIDs = null;
    /// <summary>
    /// Mark IDs to show, one per data row. Index i is drawn in chart row i+1 and must stay aligned
    /// with articleMarkDetails and constructDivisionIDs, which UpdateData and SortListIDs change in
    /// step with it.
    /// </summary>
    private List<uint> articleMarkIDs = null;

    /// 掲載する記号の結線データ
    private List<ArticleMarkDetail> beforeArticleMarkDetails = null;
    /// <summary>
    /// Connection detail for the entry of articleMarkIDs at the same index. Together with the mark
    /// ID and control-line ID it forms the key UpdateData uses to carry note text across a rebuild.
    /// </summary>
    private List<ArticleMarkDetail> articleMarkDetails = null;

    /// 掲載する制御線のＩＤ
    private List<uint> beforeConstructDivisionIDs = null;
    /// <summary>
    /// Control-line ID for the entry of articleMarkIDs at the same index. UpdateData drops entries
    /// whose ID has no ConstructDivisionSetting info, and GetPrimitives takes the line pattern and
    /// LinesFlag from that info.
    /// </summary>
    private List<uint> constructDivisionIDs = null;

    /// <summary>
    /// All lists are created empty so these fields are never null; Copy and Read clear and refill
    /// them instead of replacing them.
    /// </summary>
    public ArticleMarkList()
    {
      articleMarkInfoIDs = new UInt32Collection();
      articleMarkIDs = new List<uint>();
      beforeArticleMarkIDs = new List<uint>();
      articleMarkDetails = new List<ArticleMarkDetail>();
      beforeArticleMarkDetails = new List<ArticleMarkDetail>();
      constructDivisionIDs = new List<uint>();
      beforeConstructDivisionIDs = new List<uint>();
    }

    /// <summary>
    /// 見出し
    /// </summary>
    public string Title {
      // The title is the text of cell (0,0), which Create joins across all columns. With no rows
      // the getter returns an empty string and the setter does nothing.
      get {
        if (chartForm.Rows.Count < 1) return "";
        return chartForm[0, 0].Text;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        if (chartForm[0, 0].Text == value) return;
        Backup();
        chartForm[0, 0].Text = value;
        // Relayout follows because a title-only chart sizes column 1 from the title cell's minimum
        // width.
        UpdateSize();
      }
    }

    /// <summary>
    /// 記号情報管理IDコレクション
    /// </summary>
    public UInt32Collection ArticleMarkInfoIDs {
      get {
        return articleMarkInfoIDs;
      }
      set {
        // A null value is ignored. Otherwise the contents are copied into the existing collection,
        // so the caller's collection is not kept, and the rows are rebuilt with notes read from
        // the current rows.
        if (value == null) return;
        Backup();
        articleMarkInfoIDs.Clear();
        articleMarkInfoIDs.AddRange(value);
        UpdateData(false);
      }
    }

    /// <summary>
    /// 図形の幅
    /// </summary>
    public double ChartWidth {
      get {
        return Width;
      }

      set {
        // The new width goes straight to UpdateSize, which splits it among the columns; Width
        // itself is not assigned here.
        if (Width == value) return;
        Backup();
        UpdateSize(value);
      }
    }

    /// <summary>
    /// 行高(mm)
    /// </summary>
    public new double RowHeight {
      get {
        return base.RowHeight;
      }
      set {
        // Besides the base row height, defaultRowHeight is updated; UpdateData gives that height
        // to data rows that have no earlier height to restore.
        if (RowHeight == value) return;
        Backup();
        base.RowHeight = value;
        defaultRowHeight = value;
      }
    }

    /// <summary>
    /// 記号列の幅(mm)
    /// </summary>
    public double MarkColumnWidth {
      get {
        return get_ColumnWidth(0);
      }
      set {
        // Sets column 0 directly and relayouts; UpdateSize keeps column 0 at this width and gives
        // the rest of the chart width to the other columns unless they are auto-sized.
        if (get_ColumnWidth(0) == value) return;
        Backup();
        chartForm.Columns.set_Width(0, value);
        UpdateSize();
      }
    }

    /// <summary>
    /// 字間調整フラグ
    /// </summary>
    public bool IsNameColumnAuto {
      get {
        return isNameColumnAuto;
      }
      set {
        if (isNameColumnAuto == value) return;
        Backup();
        isNameColumnAuto = value;
        // When the note column exists and is not auto-sized, its current width is saved first,
        // because the multi-row layout in UpdateSize takes a fixed note width from noteColumnWidth
        // rather than from the column.
        if (ColumnCount >= 3 && !IsNoteColumnAuto) {
          noteColumnWidth = chartForm.Columns.get_Width(2);
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 字間無し欄が有効かどうか
    /// </summary>
    public bool IsNoteColumnEnabled {
      get {
        return isNoteColumnEnabled;
      }
      set {
        if (IsNoteColumnEnabled == value) return;
        Backup();

        isNoteColumnEnabled = value;

        // Disabling saves column 2's width before UpdateSize removes the column, so re-enabling it
        // later restores that width from noteColumnWidth.
        if (value == false) {
          if (ColumnCount >= 3) {
            noteColumnWidth = chartForm.Columns.get_Width(2);
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 字間無し欄の字間調整フラグ
    /// </summary>
    public bool IsNoteColumnAuto {
      get {
        return isNoteColumnAuto;
      }
      set {
        if (IsNoteColumnAuto == value) return;
        Backup();
        isNoteColumnAuto = value;
        // Turning auto on saves the current fixed width, so turning auto off again returns the
        // column to that width instead of the measured one.
        if (value == true) {
          if (ColumnCount >= 3) {
            noteColumnWidth = chartForm.Columns.get_Width(2);
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 字間無し欄の幅
    /// </summary>
    public double NoteColumnWidth {
      get {
        // While the note column is shown its live width is returned; when it is disabled or
        // absent, the width saved in noteColumnWidth is returned.
        if (IsNoteColumnEnabled && ColumnCount >= 3) {
          return chartForm.Columns.get_Width(2);
        }
        else {
          return noteColumnWidth;
        }
      }
      set {
        if (NoteColumnWidth == value) return;
        Backup();
        // The cached width is updated even when column 2 does not exist, so enabling the column
        // later uses this value.
        if (ColumnCount >= 3) {
          chartForm.Columns.set_Width(2, value);
        }
        noteColumnWidth = value;
        UpdateSize();
      }
    }

    /// <summary>
    /// 記号線幅
    /// </summary>
    public Int16 MarkPenWidth {
      get {
        return markPenWidth;
      }
      set {
        // Only stored: GetPrimitives applies it to the mark lines and graphics when drawing, and
        // this setter does not call UpdateSize.
        if (markPenWidth == value) return;
        Backup();
        markPenWidth = value;
      }
    }

    /// <summary>
    /// 文字フォント
    /// </summary>
    public string FontName {
      get {
        return base.FontName;
      }
      set {
        // Uses the base font name; the relayout afterwards recomputes column widths for the new
        // font.
        if (base.FontName == value) return;
        Backup();
        base.FontName = value;
        UpdateSize();
      }
    }

    /// <summary>
    /// 文字サイズ
    /// </summary>
    public double FontSize {
      get {
        return base.FontSize;
      }
      set {
        if (base.FontSize == value) return;
        Backup();
        base.FontSize = value;
        UpdateSize();
      }
    }

    /// <summary>
    /// 文字のセルに対する比率
    /// </summary>
    public double FontRatio {
      get {
        // The ratio is read from the title cell only. The setter writes it into every cell, so all
        // cells are expected to share the title's value.
        if (chartForm.Rows.Count < 1) return 1d;
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        return textSetting.Magnification;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.Magnification == value) return;
        Backup();
        // Each cell's text setting is read, changed and assigned back to that cell's style, so
        // every row and column carries the same ratio.
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.Magnification = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 太文字かどうか
    /// </summary>
    public bool Bold {
      get {
        // Like FontRatio: read from the title cell (false with no rows), and the setter writes it
        // to every cell and relayouts.
        if (chartForm.Rows.Count < 1) {
          return false;
        }
        return chartForm[0, 0].Style.TextSetting.Bold;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.Bold == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.Bold = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 斜体かどうか
    /// </summary>
    public bool Italic {
      get {
        // Same pattern as Bold: the title cell is read, every cell is written, then the layout is
        // recomputed.
        if (chartForm.Rows.Count < 1) {
          return false;
        }
        return chartForm[0, 0].Style.TextSetting.Italic;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.Italic == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.Italic = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 行間
    /// </summary>
    public double LineVacancy {
      get {
        // Line spacing is taken from the title cell's TextSetting.LineSpace, or 0 with no rows;
        // the setter applies it to all cells.
        if (chartForm.Rows.Count < 1) {
          return 0d;
        }
        return chartForm[0, 0].Style.TextSetting.LineSpace;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.LineSpace == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.LineSpace = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 字間
    /// </summary>
    public double CharVacancy {
      get {
        // Character spacing is taken from TextSetting.Space of the title cell, or 0 with no rows;
        // the setter applies it to all cells.
        if (chartForm.Rows.Count < 1) {
          return 0d;
        }
        return chartForm[0, 0].Style.TextSetting.Space;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.Space == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.Space = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 行の上下余白
    /// </summary>
    public double VerticalMargin {
      get {
        // Top and bottom margin come from the title cell's TextSetting.TopBottomMargin; the setter
        // applies the value to every cell and relayouts.
        if (chartForm.Rows.Count < 1) {
          return 0d;
        }
        return chartForm[0, 0].Style.TextSetting.TopBottomMargin;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.TopBottomMargin == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.TopBottomMargin = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    /// <summary>
    /// 列の左右余白
    /// </summary>
    public double HorizontalMargin {
      get {
        // Left and right margin come from TextSetting.LeftRightMargin; with no rows the getter
        // returns 0 and the setter does nothing.
        if (chartForm.Rows.Count < 1) {
          return 0d;
        }
        return chartForm[0, 0].Style.TextSetting.LeftRightMargin;
      }
      set {
        if (chartForm.Rows.Count < 1) {
          return;
        }
        Setting textSetting = chartForm[0, 0].Style.TextSetting;
        if (textSetting.LeftRightMargin == value) {
          return;
        }
        Backup();
        for (int r = 0; r < chartForm.Rows.Count; r++) {
          for (int c = 0; c < chartForm.Columns.Count; c++) {
            textSetting = chartForm[r, c].Style.TextSetting;
            textSetting.LeftRightMargin = value;
            chartForm[r, c].Style.TextSetting = textSetting;
          }
        }
        UpdateSize();
      }
    }

    //----------------------------//
    //プロパティ
    //----------------------------//

    /// <summary>
    /// 掲載する記号のＩＤ一覧
    /// </summary>
    public List<uint> ArticleMarkIDs {
      get {
        // A new list is returned on each call, so callers can change it without affecting the
        // chart; SetArticleMarkListIDs is the way to change the entries.
        List<uint> ids = new List<uint>();
        foreach (uint id in articleMarkIDs) {
          ids.Add(id);
        }
        return ids;
      }
    }

    /// <summary>
    /// 掲載する記号の結線データ一覧
    /// </summary>
    public List<ArticleMarkDetail> ArticleMarkDetails {
      get
      {
        // Each detail is cloned, so editing the returned objects does not change the rows or the
        // keys their notes are stored under.
        List<ArticleMarkDetail> ids = new List<ArticleMarkDetail>();
        foreach (ArticleMarkDetail id in articleMarkDetails)
        {
          ids.Add(id.Clone());
        }
        return ids;
      }
    }

    /// <summary>
    /// 掲載する制御線ＩＤ一覧
    /// </summary>
    public List<uint> ConstructDivisionIDs {
      get {
        // A copy like ArticleMarkIDs; entry i matches entry i of that list.
        List<uint> ids = new List<uint>();
        foreach (uint id in constructDivisionIDs) {
          ids.Add(id);
        }
        return ids;
      }
    }

    /// <summary>
    /// 図変換可能かどうか
    /// </summary>
    public override bool CanToChart {
      get {
        // Always true; ConvertToChartEntity below adds the conversion of the mark graphics to the
        // base conversion.
        return true;
      }
    }

    public void Create(DbEntity articleMarkEntity, DbEntity constrcutDivisionEntity, Setting textFormatSetting, bool isNoteColumnEnabled) {
      // Builds the chart from scratch. It points both linkages at the passed entities and makes
      // one title row with two columns (mark 20, name 60) or three (plus a 20 note). The title
      // cells get the passed text setting and shrink-to-fit, and the data rows are then built from
      // the current lists. The isNoteColumnEnabled parameter hides the field, so the field is set
      // through this.
      Backup();
      // Rows that UpdateData adds later without a remembered height get this 6.0 value.
      defaultRowHeight = 6.0d;
      this.isNoteColumnEnabled = isNoteColumnEnabled;
      // Each linkage name is deleted and then added again, pointing it at the entity passed in.
      DeleteLinkageItem(ArticleMarkLinkageName);
      AddLinkageItem(ArticleMarkLinkageName, articleMarkEntity, null, null);
      DeleteLinkageItem(ConstructLinkageName);
      AddLinkageItem(ConstructLinkageName, constrcutDivisionEntity, null, null);
      //----------------------//
      base.FontSize = textFormatSetting.Size;

      if (isNoteColumnEnabled == true) {
        chartForm.CreateChart(1, 3);
      }
      else {
        chartForm.CreateChart(1, 2);
      }

      chartForm.Columns.set_Width(0, 20.0d);
      chartForm.Columns.set_Width(1, 60d);
      if (isNoteColumnEnabled == true) {
        chartForm.Columns.set_Width(2, 20.0d);
      }
      for (int c = 0; c < ColumnCount; c++) {
        chartForm[0, c].CreateStyle();
        chartForm[0, c].Style.ShrinkToFit = true;
        chartForm[0, c].Style.TextSetting = textFormatSetting;
      }

      // Row 0 is spanned across every column; UpdateSize and UpdateData redo this whenever the
      // column count or the first data row changes.
      chartForm.JointCells(0, 0, 1, ColumnCount);
      // false: notes are looked up through the current lists and rows, not the before lists.
      UpdateData(false);
    }

    private void UpdateSize(double chartWidth) {
      // Lays out the columns for the given total width. First the column count is made to match
      // isNoteColumnEnabled; adding or removing column 2 clears the title joints and rejoins the
      // title over the new count.
      if (isNoteColumnEnabled == true && ColumnCount == 2) {
        chartForm.AddColumn();
        chartForm[0, 0].Joint = null;
        chartForm[0, 1].Joint = null;
        chartForm[0, 2].Joint = null;
        chartForm.JointCells(0, 0, 1, 3);
      }
      else if (isNoteColumnEnabled == false && ColumnCount == 3) {
        chartForm[0, 0].Joint = null;
        chartForm[0, 1].Joint = null;
        chartForm.JointCells(0, 0, 1, 2);
        chartForm.RemoveColumn(2);
      }

      // A chart with no rows has nothing to size.
      if (chartForm.Rows.Count == 0) {
        return;
      }

      // Width the title text needs: its minimum width plus its left and right margins.
      double minWidth0 = chartForm[0, 0].Style.MarginLeft + chartForm[0, 0].GetMinimumWidth() + chartForm[0, 0].Style.MarginRight;
      // Title-only chart: column 1 gets whatever the title needs beyond column 0, never below 0.
      // Example: minWidth0 50 and mark width 20 give column 1 a width of 30; with a note column
      // that is not name-auto and chartWidth 100, column 2 gets 100 - (30 + 20) = 50.
      if (chartForm.Rows.Count <= 1) {
        chartForm.Columns.set_Width(0, MarkColumnWidth);
        if (minWidth0 - MarkColumnWidth < 0) {
          chartForm.Columns.set_Width(1, 0);
        }
        else {
          chartForm.Columns.set_Width(1, minWidth0 - MarkColumnWidth);
        }
        if (ColumnCount >= 3) {
          if (isNameColumnAuto == false) {
            chartForm.Columns.set_Width(2, chartWidth - (chartForm.Columns.get_Width(1) + chartForm.Columns.get_Width(0)));
          }
          else {
            // With name auto, column 2 is set to 0 and the first two columns keep their
            // title-based widths.
            chartForm.Columns.set_Width(2, 0.0d);
          }
        }
        else if (isNameColumnAuto == false) {
          // Two columns and no name auto: column 1 takes all of chartWidth beyond column 0,
          // replacing the title-based width.
          chartForm.Columns.set_Width(1, chartWidth - MarkColumnWidth);
        }
      }
      else {
        // Measures the widest data cell in each column from 1 up; row 0 is skipped because the
        // title spans all columns, and column 0 stays 0 here since its width comes from
        // MarkColumnWidth.
        double[] columnWidths = new double[ColumnCount];
        for (int c = 1; c < ColumnCount; c++) {
          double columnWidth = 0.0d;
          for (int r = 1; r < RowCount; r++) {
            double width = chartForm[r, c].GetMinimumWidth();
            if (columnWidth < width) {
              columnWidth = width;
            }
          }
          columnWidths[c] = columnWidth;
        }

        double[] widths = new double[ColumnCount];
        widths[0] = MarkColumnWidth;
        if (ColumnCount >= 3) {
          if (isNoteColumnAuto == true) {
            widths[2] = columnWidths[2];
          }
          else {
            widths[2] = noteColumnWidth;
          }
        }

        // Name auto: column 1 uses its measured width, and the total is not forced to chartWidth.
        if (isNameColumnAuto == true) {
          widths[1] = columnWidths[1];
        }
        else {
          // Both the name and the auto note column are scaled by one ratio to fill chartWidth less
          // column 0. Example: chartWidth 100, mark 20, measured name 30 and note 10 give a ratio
          // of 80 / 40 = 2, so name 60 and note 20.
          if (ColumnCount >= 3 && isNoteColumnAuto == true) {
            double totalColumnWidth = columnWidths[1];
            double ratio = (chartWidth - widths[0]) / (columnWidths[2] + totalColumnWidth);
            widths[1] = totalColumnWidth * ratio;
            widths[2] = columnWidths[2] * ratio;
          }
          else {
            // Otherwise column 1 takes what remains: chartWidth 100, mark 20 and a fixed note of
            // 25 leave 55.
            double width = widths[0];
            if (ColumnCount >= 3) {
              width = widths[2] + width;
            }
            widths[1] = chartWidth - width;
          }
        }

        for (int c = 0; c < widths.Length; c++) {
          double width = widths[c];
          chartForm.Columns.set_Width(c, width);
        }

        // Only the multi-row path refreshes the display text after setting the widths.
        UpdateDisplayText();
      }
    }

    /// <summary>
    /// メッセージに応じて表全体のサイズを調整する
    /// </summary>
    private void UpdateSize() {
      // Relayout at the chart's current Width.
      UpdateSize(Width);
    }

    /// <summary>
    /// 大きさを変更する
    /// </summary>
    /// <param name="markColumnWidth">記号列の幅(mm)</param>
    /// <param name="isNoteColumnEnabled">字間無し欄が有効かどうか</param>
    /// <param name="isNoteColumnAuto">字間無し欄の字間調整フラグ</param>
    /// <param name="noteColumnWidth">字間無し欄の幅</param>
    /// <param name="rowHeight">行高(mm)</param>
    /// <param name="isChartWidthAuto">字間調整フラグ</param>
    /// <param name="chartWidth">図の幅</param>
    public void UpdateSize(double markColumnWidth, bool isNoteColumnEnabled, bool isNoteColumnAuto, double noteColumnWidth, double rowHeight, bool isChartWidthAuto, double chartWidth) {
      // Applies all layout values in one call. MarkColumnWidth goes through its property, which
      // may itself run a layout with the old flags; the fields are assigned afterwards, and the
      // last call lays out with all the new values at chartWidth.
      Backup();

      base.RowHeight = rowHeight;
      defaultRowHeight = rowHeight;
      MarkColumnWidth = markColumnWidth;
      this.isNameColumnAuto = isChartWidthAuto;
      this.isNoteColumnEnabled = isNoteColumnEnabled;
      this.isNoteColumnAuto = isNoteColumnAuto;
      this.noteColumnWidth = noteColumnWidth;
      this.UpdateSize(chartWidth);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CanEdit(ChartCellAddress address) {
      // Only the title row and the note column (index 2) can be edited; the mark and name cells
      // come from settings and are rewritten by UpdateData.
      return address.RowIndex == 0 || address.ColumnIndex == 2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CanDeleteRow(int rowIndex) {
      // Rows mirror the mark lists, so they cannot be deleted from the chart; DeleteRow and
      // DeleteColumn below also do nothing.
      return false;
    }

    public override void DeleteRow(int rowIndex) {
      return;
    }

    public override void DeleteColumn(int columnIndex) {
      return;
    }

    public override void OnChangedText(ChartCellAddress address) {
      if (address.RowIndex == 0) {
        // 見出しの変更なので、なにもしない。
      }
      else if (IsNoteColumnAuto == true) {
        // Any other edit is in the note column; an auto-sized note column must be remeasured,
        // while fixed widths need no relayout.
        Backup();
        UpdateSize();
      }
      return;
    }

    /// <summary>
    /// プリミティブを取得する
    /// </summary>
    /// <param name="drawingSurface">現在の画層管理情報</param>
    /// <returns>プリミティブ</returns>
    public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface) {
      // Starts from the base chart primitives and adds, for each list entry, the control-line
      // drawing and the mark graphics in column 0 of row i+1.
      ValleLia.Primitives.Primitives primitives = base.GetPrimitives(drawingSurface);

      // scale is 1 divided by a transform scale: the base viewport's for a viewport surface, the
      // shading scale when TryGetShadingScale succeeds on a shading surface, otherwise the
      // surface's own. With no surface it stays 1. Example: a transform scale of 2 gives 0.5.
      double scale = 1d;
      double shadingScale = 0d;
      if (drawingSurface != null) {
        if (drawingSurface.Type == DrawingSurfaceType.ViewportDrawingSurface) {
          scale = 1.0d / drawingSurface.BaseViewport.TransformScale;
        }
        else if (drawingSurface.Type == DrawingSurfaceType.ShadingDrawingSurface && TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref shadingScale)) {
          scale = 1.0d / shadingScale;
        }
        else {
          scale = 1.0d / drawingSurface.TransformScale;
        }
      }

      // An entry is skipped, not removed, when its mark info, detail or control-line info is
      // missing. constructDivisionIDs is read at the same index, and the row index i + 1 relies on
      // UpdateData having kept the lists and rows aligned.
      for (int i = 0; i < articleMarkIDs.Count; i++) {
        List<uint> iDs = articleMarkIDs;
        ArticleMarkInfo tempArticleMarkInfo = ArticleMarkSetting.Infos[iDs[i]];
        if (tempArticleMarkInfo == null) {
          continue;
        }

        ArticleMarkDetail tempArticleMarkDetail = articleMarkDetails[i];
        if (tempArticleMarkDetail == null) {
          continue;
        }

        // Cloned so that assigning this row's detail does not change the info held by
        // ArticleMarkSetting.
        tempArticleMarkInfo = tempArticleMarkInfo.Clone();
        tempArticleMarkInfo.Detail = tempArticleMarkDetail.Clone();

        List<uint> iDs2 = constructDivisionIDs;
        ConstructDivisionInfo tempConstructDivisionInfo = ConstructDivisionSetting.Infos[iDs2[i]];
        if (tempConstructDivisionInfo == null) {
          continue;
        }

        Math.Rectangle rSuanren = chartForm[i + 1, 0].GetRectangle(drawingSurface);
        // Without LinesFlag, the control line is one line across the cell, inset at each end by
        // Vector * scale. With it, two copies are offset by 0.4 * scale on either side along
        // YVector. ConvertToChartEntity reads back the keys ending in MainLine or MainLines.
        if (tempConstructDivisionInfo.LinesFlag == false) {
          ValleLia.Primitives.Line lin1 = new ValleLia.Primitives.Line();
          lin1.Shape.S = rSuanren.Left + (Vector * scale);
          lin1.Shape.E = rSuanren.Right - (Vector * scale);
          lin1.PenColor = PenColor;
          lin1.PenWidth = MarkPenWidth;
          lin1.PenPattern = tempConstructDivisionInfo.PatternID;
          primitives.Add("articleMark" + i + "-MainLine", lin1);
        }
        else {
          ValleLia.Primitives.Line lin1 = new ValleLia.Primitives.Line();
          lin1.Shape.S = rSuanren.Left + (Vector * scale) - (YVector * (0.8d * scale * 0.5));
          lin1.Shape.E = rSuanren.Right - (Vector * scale) - (YVector * (0.8d * scale * 0.5));
          lin1.PenColor = PenColor;
          lin1.PenWidth = MarkPenWidth;
          lin1.PenPattern = tempConstructDivisionInfo.PatternID;
          ValleLia.Primitives.Line lin2 = lin1.Clone() as ValleLia.Primitives.Line;
          lin2.Shape.S = rSuanren.Left + (Vector * scale) + (YVector * (0.8d * scale * 0.5));
          lin2.Shape.E = rSuanren.Right - (Vector * scale) + (YVector * (0.8d * scale * 0.5));
          primitives.Add("articleMark" + i + "-(1)MainLines", lin1);
          primitives.Add("articleMark" + i + "-(2)MainLines", lin2);
        }
        string subscriptFontName = WiringMarkSetting.GetArticleMarkSubscriptFontName();
        double subscriptMagnification = WiringMarkSetting.GetArticleMarkSubscriptFontMagnification() * 100;
        double markAngle = WiringMarkSetting.GetArticleMarkAngle();


        //威圧感軽減対応――ベースメッセージ欄の文字サイズを基に有線無線記号サイズを計算する
        double fontSize = chartForm[i + 1, 1].Style.FontSize / 1.5;

        // Mark size follows the name cell's font: fontSize is that size / 1.5, and
        // virticalSizeOffset is fontSize / tan(markAngle). Example: font 3 gives fontSize 2; at 45
        // degrees the offset is 2, dx is 1 and offset is (1, 0.2).
        double virticalSizeOffset = fontSize / System.Math.Tan(Angle.ToRadian(markAngle));
        double wireSymbolSize = System.Math.Sqrt(virticalSizeOffset * virticalSizeOffset + fontSize * fontSize);
        bool subscriptBold = WiringMarkSetting.IsArticleMarkSubscriptBold();
        bool subscriptItalic = WiringMarkSetting.IsArticleMarkSubscriptItalic();

        double dx = virticalSizeOffset * 0.5d;
        Point2D offset = new Point2D(dx, fontSize / 10);

        PrimitiveList Pa_settei;
        // Marks with EmptyPlumbing use the overload with three extra factors (1.5, 2.5, 1.0);
        // every other argument is the same in both calls.
        if (tempArticleMarkInfo.EmptyPlumbing == true) {
          Pa_settei = Connector.GetArticleMarkPrimitives(false, scale, tempArticleMarkInfo, rSuanren.Center, rSuanren.Vector, rSuanren.Normal, fontSize, markAngle, dx, virticalSizeOffset, virticalSizeOffset * 1.5, 1.5d, 2.5d, 1.0d, subscriptFontName, fontSize / 1.5d, subscriptMagnification, Alignment.LeftTop, offset, 0, 0, subscriptBold, subscriptItalic, PenColor, MarkPenWidth, 1, this.CGColor);
        }
        else {
          Pa_settei = Connector.GetArticleMarkPrimitives(false, scale, tempArticleMarkInfo, rSuanren.Center, rSuanren.Vector, rSuanren.Normal, fontSize, markAngle, dx, virticalSizeOffset, virticalSizeOffset * 1.5, subscriptFontName, fontSize / 1.5d, subscriptMagnification, Alignment.LeftTop, offset, 0, 0, subscriptBold, subscriptItalic, PenColor, MarkPenWidth, 1, this.CGColor);
        }

        // Each returned primitive is keyed articleMark{i}-Mark{j}, which ConvertToChartEntity
        // places in the per-row sub group.
        if (Pa_settei != null) {
          int j = 0;
          foreach (Primitive qishu in Pa_settei) {
            primitives.Add("articleMark" + i + "-Mark" + j, qishu);
            j++;
          }
        }
      }
      return primitives;
    }

    public override Chart ConvertToChartEntity(List<DbEntities> groupEntitiesList) {

      // After the base conversion, the articleMark primitives from GetPrimitives become Line, Text
      // or EllipseArc entities on this chart's paper model, layer and viewport, gathered into
      // groups per data row.
      Chart sourceEntity = base.ConvertToChartEntity(groupEntitiesList);

      // One slot per data row (RowCount - 1, the title excluded), indexed by the number in each
      // primitive key; main holds the double control lines and sub holds the mark graphics.
      DbEntities[] mainEntitiesArray = new DbEntities[this.RowCount - 1];
      for (int i = 0; i < mainEntitiesArray.Length; i++) {
        mainEntitiesArray[i] = null;
      }
      DbEntities[] subMainEntitiesArray = new DbEntities[this.RowCount - 1];
      for (int i = 0; i < subMainEntitiesArray.Length; i++) {
        subMainEntitiesArray[i] = null;
      }

      DbEntities tempEntities = new DbEntities();
      ValleLia.Primitives.Primitives primitives = GetPrimitives(this.OwnerDrawingSurface);
      foreach (string str in primitives.Keys) {
        if (str.StartsWith("articleMark")) {
          CommonEntity commonEntityResult = null;
          if (primitives[str] is ValleLia.Primitives.Line) {
            ValleLia.Primitives.Line line = primitives[str] as ValleLia.Primitives.Line;
            Line lineEntity = CreateEntity(typeof(Line)) as Line;
            lineEntity.PaperModel = PaperModel;
            lineEntity.LayerID = LayerID;
            lineEntity.ViewportName = ViewportName;
            lineEntity.StartPoint = line.Shape.S;
            lineEntity.EndPoint = line.Shape.E;
            lineEntity.PenColor = line.PenColor;
            lineEntity.CGColor = line.CGColor;
            lineEntity.PenWidth = line.PenWidth;
            lineEntity.PenPattern = line.PenPattern;
            lineEntity.PrimitiveHL_Flags = line.HL_Flags;
            commonEntityResult = lineEntity;
          }
          else if (primitives[str] is ValleLia.Primitives.Text) {
            ValleLia.Primitives.Text text = primitives[str] as ValleLia.Primitives.Text;
            Text textEntity = CreateEntity(typeof(Text)) as Text;
            textEntity.PaperModel = PaperModel;
            textEntity.LayerID = LayerID;
            textEntity.ViewportName = ViewportName;
            textEntity.SetPrimitive(text);
            commonEntityResult = textEntity;
          }
          else if (primitives[str] is ValleLia.Primitives.EllipseArc) {
            ValleLia.Primitives.EllipseArc ellipseArc = primitives[str] as ValleLia.Primitives.EllipseArc;
            EllipseArc ellipseArcEntity = CreateEntity(typeof(EllipseArc)) as EllipseArc;
            ellipseArcEntity.PaperModel = PaperModel;
            ellipseArcEntity.LayerID = LayerID;
            ellipseArcEntity.ViewportName = ViewportName;
            ellipseArcEntity.PenColor = ellipseArc.PenColor;
            ellipseArcEntity.CGColor = ellipseArc.CGColor;
            ellipseArcEntity.PenWidth = ellipseArc.PenWidth;
            ellipseArcEntity.PenPattern = ellipseArc.PenPattern;
            ellipseArcEntity.PrimitiveHL_Flags = ellipseArc.HL_Flags;
            ellipseArcEntity.Normal = ellipseArc.Shape.Normal;
            ellipseArcEntity.Vector = ellipseArc.Shape.Vector;
            ellipseArcEntity.BasePoint = ellipseArc.Shape.Center;
            ellipseArcEntity.RadiusX = ellipseArc.Shape.XRadius;
            ellipseArcEntity.RadiusY = ellipseArc.Shape.YRadius;
            ellipseArcEntity.StartAngle = ellipseArc.Shape.StartAngle;
            // The end angle is start plus sweep, passed through Angle.Revise360 when above 360;
            // for example, start 300 and sweep 120 give 420 before revising.
            double sweepAngl = ellipseArc.Shape.SweepAngle + ellipseArc.Shape.StartAngle;
            if (sweepAngl > 360) {
              ellipseArcEntity.EndAngle = Math.Angle.Revise360(sweepAngl);
            }
            else {
              ellipseArcEntity.EndAngle = sweepAngl;
            }
            commonEntityResult = ellipseArcEntity;
          }
          if (commonEntityResult != null) {
            // The prefix articleMark is 11 characters long, so the row index is the text up to the
            // first '-': articleMark3-Mark0 gives 3. Indexes outside the arrays are not grouped.
            int i = StringConvert.ToInt32(str.Substring(11, str.IndexOf("-") - 11));
            if (i >= 0 && i < mainEntitiesArray.Length) {
              // Keys ending in MainLines, the double line pair, go to main. A single MainLine key
              // falls into neither branch and is not grouped. Every other key, meaning the mark
              // graphics, goes to sub.
              if (str.EndsWith("MainLines")) {
                if (mainEntitiesArray[i] == null) {
                  mainEntitiesArray[i] = new DbEntities();
                }
                mainEntitiesArray[i].Add(commonEntityResult);
              }
              else if (str.EndsWith("MainLine") == false) {
                if (subMainEntitiesArray[i] == null) {
                  subMainEntitiesArray[i] = new DbEntities();
                }
                subMainEntitiesArray[i].Add(commonEntityResult);
              }
            }
            // FrontDraw is set on every converted entity, grouped or not.
            commonEntityResult.FrontDraw = true;
          }
          continue;
        }
      }

      // All mark groups are appended before the line groups, each in row order.
      for (int i = 0; i < subMainEntitiesArray.Length; i++) {
        DbEntities entities = subMainEntitiesArray[i];
        if (entities != null) {
          groupEntitiesList.Add(entities);
        }
      }

      for (int i = 0; i < mainEntitiesArray.Length; i++) {
        DbEntities entities = mainEntitiesArray[i];
        if (entities != null) {
          groupEntitiesList.Add(entities);
        }
      }

      return sourceEntity;
    }

    /// <summary>
    /// 結線と制御線ＩＤを再設定する。
    /// </summary>
    /// <remarks>図は更新される。</remarks>
    public void SetArticleMarkListIDs(List<uint> articleIDs, List<ArticleMarkDetail> articleDetails, List<uint> constructIDs, bool isGetNotesFromBefore) {
      // A null list makes the call return without a Backup. The three lists are used index by
      // index, so they need the same length.
      if (articleIDs == null || articleDetails == null || constructIDs == null) {
        return;
      }

      Backup();

      // The current lists are saved as the before lists; they still match the rows on screen, so
      // UpdateData can read each row's note under its old key before rebuilding.
      beforeArticleMarkIDs.Clear();
      beforeArticleMarkIDs.AddRange(articleMarkIDs);
      beforeArticleMarkDetails.Clear();
      beforeArticleMarkDetails.AddRange(articleMarkDetails);
      beforeConstructDivisionIDs.Clear();
      beforeConstructDivisionIDs.AddRange(constructDivisionIDs);

      articleMarkIDs.Clear();
      articleMarkIDs.AddRange(articleIDs);
      articleMarkDetails.Clear();
      articleMarkDetails.AddRange(articleDetails);
      constructDivisionIDs.Clear();
      constructDivisionIDs.AddRange(constructIDs);

      UpdateData(isGetNotesFromBefore);
      return;
    }

    /// <summary>
    /// 結線と制御線ＩＤを再設定する。
    /// </summary>
    /// <remarks>図は更新される。前回までの記号リストの備考部分も文字表示したり結線リストに出力したりできる。</remarks>
    public void SetArticleMarkListIDs(List<uint> articleIDs, List<ArticleMarkDetail> articleDetails, List<uint> constructIDs) {
      // By default, notes are kept from the previous rows.
      SetArticleMarkListIDs(articleIDs, articleDetails, constructIDs, true);
    }

    /// <summary>
    /// 記号リストを行き先記号リストに変換する
    /// </summary>
    /// <remarks>
    /// <param name="constructDivisionSetting">制御線情報管理オブジェクト</param>
    /// <param name="replacedConstructDivisionInfoID">変換した制御線情報管理データIDの対応表</param>
    /// </remarks>
    public void Convert(ConstructDivisionSetting constructDivisionSetting, UInt32Dictionary replacedConstructDivisionInfoID) {

      // Picks one control line for every row: the first info with PatternID 1, else the first info
      // enumerated, else 0 when the setting has none.
      uint constructDivisionID = 0;
      uint firstConstructDivisionID = 0;
      foreach (ConstructDivisionInfo constructDivisionInfo in constructDivisionSetting.Infos.Values) {
        if (firstConstructDivisionID == 0) {
          firstConstructDivisionID = constructDivisionInfo.ID;
        }
        if (constructDivisionInfo.PatternID == 1) {
          constructDivisionID = constructDivisionInfo.ID;
          break;
        }
      }
      if (constructDivisionID == 0) {
        constructDivisionID = firstConstructDivisionID;
      }

      // No UpdateData call follows, so the chart rows stay as they are until one is made.
      articleMarkIDs.Clear();
      constructDivisionIDs.Clear();
      // The rows are rebuilt from articleMarkInfoIDs; existing details are kept and default
      // details are added for any extra rows, so every row has a detail.
      foreach (uint articleInfoID in articleMarkInfoIDs) {
        articleMarkIDs.Add(articleInfoID);
        constructDivisionIDs.Add(constructDivisionID);
      }
      while (articleMarkDetails.Count < articleMarkIDs.Count) {
        articleMarkDetails.Add(new ArticleMarkDetail());
      }

      if (replacedConstructDivisionInfoID != null) {
        // The chosen ID is recorded as mapped to itself.
        replacedConstructDivisionInfoID[constructDivisionID] = constructDivisionID;
      }

      return;
    }


    /// <summary>
    /// 記号リストを行き先記号リストに変換する
    /// </summary>
    public void Convert(ConstructDivisionSetting constructDivisionSetting) {
      Convert(constructDivisionSetting, null);
    }

    /// <summary>
    /// 記号情報管理IDコレクションの更新
    /// </summary>
    /// <param name="isGetNotesFromBefore">前情報からメッセージコラムを取得する場合は true 、現情報を使う場合はfalse</param>
    private void UpdateData(bool isGetNotesFromBefore) {
      // 以前のデータからメッセージの一覧を取得する。
      Dictionary<string, string> messages = new Dictionary<string, string>();
      // Notes are saved under a key made of mark ID, EmptyPlumbing, PowerLines, EarthLines,
      // Subscript and control-line ID joined by backslashes, so after sorting, a note returns to
      // the row with the same combination wherever that row moves. When several rows give the same
      // key, the last note wins. Nothing is saved without a note column.
      if (ColumnCount >= 3) {
        // The before lists describe the rows still on screen, so the note in row i+1 belongs to
        // their entry i; the current lists are used when the rows were built from them.
        if (isGetNotesFromBefore == true) {
          for (int i = 0; i < beforeArticleMarkIDs.Count; i++) {
            string currentMessage = chartForm[i + 1, 2].Text;
            if (string.IsNullOrEmpty(currentMessage) == false) {
              uint currentConstructDivisionID = beforeConstructDivisionIDs[i];
              string key = beforeArticleMarkIDs[i] +
                          @"\" + beforeArticleMarkDetails[i].EmptyPlumbing +
                          @"\" + StringConvert.ToString(beforeArticleMarkDetails[i].PowerLines) +
                          @"\" + StringConvert.ToString(beforeArticleMarkDetails[i].EarthLines) + 
                          @"\" + beforeArticleMarkDetails[i].Subscript + 
                          @"\" + currentConstructDivisionID;
              messages[key] = currentMessage;
            }
          }
        }
        else {
          for (int i = 0; i < articleMarkIDs.Count; i++) {
            string currentMessage = chartForm[i + 1, 2].Text;
            if (string.IsNullOrEmpty(currentMessage) == false) {
              uint currentConstructDivisionID = constructDivisionIDs[i];
              string key = articleMarkIDs[i] +
                          @"\" + articleMarkDetails[i].EmptyPlumbing +
                          @"\" + StringConvert.ToString(articleMarkDetails[i].PowerLines) +
                          @"\" + StringConvert.ToString(articleMarkDetails[i].EarthLines) +
                          @"\" + articleMarkDetails[i].Subscript +
                          @"\" + currentConstructDivisionID;
              messages[key] = currentMessage;
            }
          }
        }
      }

      // 記号の並べ替え
      // 記号の制御番号を確保
      SortListIDs();

      // 行高を取得しておく
      List<double> rowHeights = new List<double>();
      // Heights are remembered by row index before rows are removed, and reapplied to the rebuilt
      // rows at the same index.
      for (int r = 0; r < chartForm.Rows.Count; r++) {
        rowHeights.Add(chartForm.Rows.get_Height(r));
      }

      // 見出しのみの行にする。
      if (chartForm.Rows.Count > 1) {
        // Rows are removed from the bottom up so each index stays valid; the title row is kept.
        for (int r = chartForm.Rows.Count - 1; r > 0; r--) {
          chartForm.RemoveRow(r);
        }
      }

      // 記号の無い行を削除する。
      Setting textSetting = chartForm[0, 0].Style.TextSetting;

      // チェック②【更新記号が無い場合には、記号リストを出力できない仕様】
      for (int i = constructDivisionIDs.Count - 1; i >= 0; i--) {
        // Walking backwards lets RemoveAt drop an entry whose control-line info no longer exists
        // without skipping the next one, and all three lists are cut at the same index.
        List<uint> iDs = constructDivisionIDs;
        if (base.ConstructDivisionSetting.Infos[iDs[i]] == null) {
          articleMarkIDs.RemoveAt(i);
          articleMarkDetails.RemoveAt(i);
          constructDivisionIDs.RemoveAt(i);
        }
      }
      for (int i = 0; i < articleMarkIDs.Count; i++) {
        List<uint> iDs = articleMarkIDs;
        // An entry whose mark info is gone is removed from all three lists, and i is stepped back
        // so the next entry, now at i, is not skipped.
        ArticleMarkInfo articleMarkInfo = base.ArticleMarkSetting.Infos[iDs[i]];
        if (articleMarkInfo != null) {
          // 連動して情報を変更しないように内容コピーを行う
          articleMarkInfo = articleMarkInfo.Clone();

          int r = chartForm.AddRow();
          // The first data row is new, so the joints on rows 0 and 1 are cleared and the title is
          // rejoined across all columns.
          if (r == 1) {
            for (int c = 0; c < ColumnCount; c++) {
              chartForm[1, c].Joint = null;
              chartForm[0, c].Joint = null;
            }
            chartForm.JointCells(0, 0, 1, ColumnCount);
          }

          // 記号リストの追加出力した行に元々の高さを設定する
          if (r < rowHeights.Count) {
            chartForm.Rows.set_Height(r, rowHeights[r]);
          }
          else {
            chartForm.Rows.set_Height(r, this.defaultRowHeight);
          }

          //--- スタイルを用意する
          for (int c = 0; c < ColumnCount; c++) {
            chartForm[r, c].CreateStyle();
            // Every data cell takes the title cell's text setting.
            chartForm[r, c].Style.TextSetting = textSetting;
          }

          chartForm[r, 1].Style.ShrinkToFit = true;
          chartForm[r, 1].Text = articleMarkInfo.Name;

          if (ColumnCount >= 3) {
            chartForm[r, 2].Style.ShrinkToFit = true;
            string noteMessage = null;
            // The same key as above finds this entry's saved note; rows without one keep an empty
            // note.
            string nextKey = articleMarkIDs[i] +
                        @"\" + articleMarkDetails[i].EmptyPlumbing +
                        @"\" + StringConvert.ToString(articleMarkDetails[i].PowerLines) +
                        @"\" + StringConvert.ToString(articleMarkDetails[i].EarthLines) +
                        @"\" + articleMarkDetails[i].Subscript + 
                        @"\" + constructDivisionIDs[i];
            if (messages.TryGetValue(nextKey, out noteMessage) == true) {
              chartForm[r, 2].Text = noteMessage;
            }
          }
        }
        else {
          articleMarkIDs.RemoveAt(i);
          articleMarkDetails.RemoveAt(i);
          constructDivisionIDs.RemoveAt(i);
          i--;
        }
      }

      // Widths are recomputed for the new content.
      UpdateSize();
    }

    /// <summary>
    /// 記号を制御線順に並び替える
    ///   記号と制御線が1:多の関係根的あるので、
    ///   まずは記号番号昇順に並び替えて、
    ///   その後に制御線順に並び替える処理を行う。
    /// </summary>
    private void SortListIDs() {

      // まずは記号IDを昇順に並べなおす。
      UInt32Collection sortIDs = new UInt32Collection();
      // The distinct mark IDs select groups from ArticleMarkSetting, and each group's Order gives
      // the sequence in which IDs are listed.
      foreach (uint articleID in articleMarkIDs) {
        if (sortIDs.Contains(articleID) == false) {
          sortIDs.Add(articleID);
        }
      }
      List<ArticleMarkGroup> articleList = this.ArticleMarkSetting.GetRange(sortIDs).GetGroupList();

      List<uint> orderIDs = new List<uint>();
      // articleMarkIDsをキーにして任意の制御線順ボックスIDごとに、記号リストの番号を拾う
      // もととなる結線の長さをarticleMarkDetailsをキーにして拾って、その番号もdictionarycontrolsに格納しておく
      Dictionary<uint, Dictionary<ArticleMarkDetail, UInt32Collection>> dictionaryControls = new Dictionary<uint, Dictionary<ArticleMarkDetail, UInt32Collection>>();
      // For each ID in group order, every list entry with that ID is bucketed by its detail, as
      // ArticleMarkDetail compares keys, with its distinct control-line IDs. orderIDs gains the
      // mark ID once per new detail and control-line pair, so exact duplicates collapse to one
      // row.
      foreach (ArticleMarkGroup markGroup in articleList) {
        List<uint> angidIDs = markGroup.Order;
        foreach (uint angid in angidIDs) {
          // 該当する記号リスト番号に類似する対象があるかを調べる。
          for (int i = 0; i < articleMarkIDs.Count; i++) {
            if (articleMarkIDs[i] == angid) {
              Dictionary<ArticleMarkDetail, UInt32Collection> ranges = new Dictionary<ArticleMarkDetail, UInt32Collection>();
              UInt32Collection valueIDs = new UInt32Collection();
              if (dictionaryControls.ContainsKey(angid)) {
                ranges = dictionaryControls[angid];
              }
              else {
                dictionaryControls.Add(angid, ranges);
              }
              ArticleMarkDetail angd = articleMarkDetails[i].Clone();
              uint angc = constructDivisionIDs[i];
              if (ranges.ContainsKey(angd) == false) {
                ranges.Add(angd, valueIDs);
              }
              if (ranges[angd].Contains(angc) == false) {
                ranges[angd].Add(angc);
                orderIDs.Add(angid);
              }
            }
          }
        }
      }

      // 外端記号を制御順に並び替える
      List<ArticleMarkDetail> tempNewArticleMarkDetails = new List<ArticleMarkDetail>();
      List<uint> constructConectIDs = new List<uint>();
      {
        uint kaiAngid = 0;

        // Consecutive repeats of an ID are skipped because the first visit already emitted all its
        // buckets. Within each bucket, control lines are emitted in ConstructDivisionSetting.Order
        // sequence, and any not in that order are left out.
        foreach (uint angid in orderIDs) {
          if (angid == kaiAngid) {
            continue;
          }
          kaiAngid = angid;

          Dictionary<ArticleMarkDetail, UInt32Collection> ranges = dictionaryControls[angid];

          foreach (ArticleMarkDetail angd in ranges.Keys)
          {
            UInt32Collection valueIDs = ranges[angd];

            List<uint> constructBoxSIDs = new List<uint>();

            // 制御線番号順になるように拾いなおし
            // 現在、UI側で制御線が一つしかない場合を除いて有線無線記号リストは作れないので、
            // 外端記号には必ず制御線番号は存在するので、見る必要はないのですが、
            // 未来のために表記上は外端記号にも制御線番号は見るように変更します。
            for (int kansuu = 0; kansuu < ConstructDivisionSetting.Order.Count; kansuu++) {
              foreach (uint orderBoxID in valueIDs) {
                if (orderBoxID == ConstructDivisionSetting.Order[kansuu]) {
                  constructBoxSIDs.Add(orderBoxID);
                  break;
                }
              }
            }

            // 出力
            foreach (uint newAngId in constructBoxSIDs) {
              constructConectIDs.Add(newAngId);
              tempNewArticleMarkDetails.Add(angd);
            }
          }
        }

        // チェック①【線の長さの違う同じ記号数を重ねて配置できない仕様】
        if (orderIDs.Count == constructConectIDs.Count) {
          articleMarkIDs.Clear();
          articleMarkIDs.AddRange(orderIDs);
          articleMarkDetails.Clear();
          articleMarkDetails.AddRange(tempNewArticleMarkDetails);
          constructDivisionIDs.Clear();
          constructDivisionIDs.AddRange(constructConectIDs);
        }
      }

      return;
    }

    #region　プロパティ

    /// <summary>
    /// 実データの種別名
    /// </summary>
    public override string EntityType {
      get {
        return "General.ArticleMarkList.ArticleMarkList";
      }
    }
    #endregion

    #region　メソッド

    /// <summary>
    /// オブジェクトのコピーを返す
    /// </summary>
    /// <returns>オブジェクトのコピー</returns>
    public override DbEntity Clone() {
      // A fresh instance filled by Copy.
      ArticleMarkList clone = new ArticleMarkList();
      clone.Copy(this);
      return clone;
    }

    /// <summary>
    /// オブジェクトをコピーする
    /// </summary>
    /// <param name="sourceEntity">複製元オブジェクト</param>
    public override void Copy(DbEntity sourceEntity) {
      // The base copies the chart itself; the mark lists and flags are copied only when the source
      // is an ArticleMarkList. Details are added as they are, not cloned as in the
      // ArticleMarkDetails getter, and the before lists are not copied.
      base.Copy(sourceEntity);
      ArticleMarkList entity = sourceEntity as ArticleMarkList;
      if (entity != null) {
        this.articleMarkInfoIDs.Clear();
        this.articleMarkInfoIDs.AddRange(entity.articleMarkInfoIDs);
        this.articleMarkIDs.Clear();
        this.articleMarkIDs.AddRange(entity.articleMarkIDs);
        this.articleMarkDetails.Clear();
        this.articleMarkDetails.AddRange(entity.articleMarkDetails);
        this.constructDivisionIDs.Clear();
        this.constructDivisionIDs.AddRange(entity.constructDivisionIDs);
        this.isNameColumnAuto = entity.isNameColumnAuto;
        this.isNoteColumnEnabled = entity.isNoteColumnEnabled;
        this.isNoteColumnAuto = entity.isNoteColumnAuto;
        this.noteColumnWidth = entity.noteColumnWidth;

        this.markPenWidth = entity.markPenWidth;
        this.defaultRowHeight = entity.defaultRowHeight;
      }
      return;
    }

    /// <summary>
    /// プロパティを辞書から取得する。
    /// </summary>
    /// <param name="reader">辞書</param>
    public override void Read(DictionaryReader reader) {
      // Restores the values Write stores: per-index keys for each list entry, then the layout
      // flags, pen width and default row height. Key names must match Write exactly, including the
      // dot after ArticleMarkID and ConstructDivisionID and the missing dot after the
      // ArticleMarkDetail names.
      base.Read(reader);

      //-----------初期化-----------
      this.articleMarkInfoIDs.Clear();
      int articleMarkInfoIDsCount = 0;

      reader.ReadInt32(@"ArticleMarkInfo.Count", ref articleMarkInfoIDsCount);
      uint ArticleID = 0;
      for (int i = 0; i < articleMarkInfoIDsCount; i++) {
        reader.ReadUInt32(@"ArticleMarkInfo.ID" + i, ref ArticleID);
        // Duplicate info IDs are added only once.
        if (this.articleMarkInfoIDs.Contains(ArticleID) == false) {
          this.articleMarkInfoIDs.Add(ArticleID);
        }
      }

      this.articleMarkIDs.Clear();
      this.articleMarkDetails.Clear();
      this.constructDivisionIDs.Clear();

      int ArticleMarkListCount = 0;

      reader.ReadInt32(@"ArticleMarkListCount", ref ArticleMarkListCount);
      for (int i = 0; i < ArticleMarkListCount; i++) {
        uint ArticleMarkID = 0;
        reader.ReadUInt32(@"ArticleMarkID." + i, ref ArticleMarkID);
        articleMarkIDs.Add(ArticleMarkID);

        ArticleMarkDetail amd = new ArticleMarkDetail();
        Boolean EmptyPlumbing = false;
        String PowerLines = string.Empty;
        String EarthLines = string.Empty;
        String Subscript = string.Empty;
        reader.ReadBoolean(@"ArticleMarkDetail.EmptyPlumbing" + i, ref EmptyPlumbing);
        reader.ReadString(@"ArticleMarkDetail.PowerLines" + i, ref PowerLines);
        reader.ReadString(@"ArticleMarkDetail.EarthLines" + i, ref EarthLines);
        reader.ReadString(@"ArticleMarkDetail.Subscript" + i, ref Subscript);
        amd.EmptyPlumbing = EmptyPlumbing;
        // PowerLines and EarthLines are stored as strings and turned back into Int16 arrays by
        // StringConvert.
        amd.PowerLines = StringConvert.ToInt16Array(PowerLines);
        amd.EarthLines = StringConvert.ToInt16Array(EarthLines);
        amd.Subscript = Subscript;
        articleMarkDetails.Add(amd);

        uint ConstructDivisionID = 0;
        reader.ReadUInt32(@"ConstructDivisionID." + i, ref ConstructDivisionID);
        constructDivisionIDs.Add(ConstructDivisionID);
      }

      reader.ReadBoolean(@"IsNameColumnAuto", ref isNameColumnAuto);
      reader.ReadBoolean(@"IsNoteColumnEnabled", ref isNoteColumnEnabled);
      reader.ReadBoolean(@"IsNoteColumnAuto", ref isNoteColumnAuto);
      reader.ReadDouble(@"NoteColumnWidth", ref noteColumnWidth);

      reader.ReadInt16(@"MarkPenWidth", ref markPenWidth);

      reader.ReadDouble("DefaultRowHeight", ref defaultRowHeight);

      return;
    }

    /// <summary>
    /// プロパティを辞書に書き込む。
    /// </summary>
    /// <param name="writer">辞書</param>
    public override void Write(DictionaryWriter writer) {
      // Writes the three lists entry by entry under index-suffixed keys, then the layout values,
      // using the key names Read expects.
      base.Write(writer);

      writer.WriteInt32(@"ArticleMarkListCount", articleMarkIDs.Count);
      for (int i = 0; i < articleMarkIDs.Count; i++) {
        writer.WriteUInt32(@"ArticleMarkID." + i, articleMarkIDs[i]);
        writer.WriteBoolean(@"ArticleMarkDetail.EmptyPlumbing" + i, articleMarkDetails[i].EmptyPlumbing);
        writer.WriteString(@"ArticleMarkDetail.PowerLines" + i, StringConvert.ToString(articleMarkDetails[i].PowerLines));
        writer.WriteString(@"ArticleMarkDetail.EarthLines" + i, StringConvert.ToString(articleMarkDetails[i].EarthLines));
        writer.WriteString(@"ArticleMarkDetail.Subscript" + i, articleMarkDetails[i].Subscript);
        writer.WriteUInt32(@"ConstructDivisionID." + i, constructDivisionIDs[i]);
      }

      writer.WriteBoolean(@"IsNameColumnAuto", isNameColumnAuto);
      writer.WriteBoolean(@"IsNoteColumnEnabled", isNoteColumnEnabled);
      writer.WriteBoolean(@"IsNoteColumnAuto", isNoteColumnAuto);
      writer.WriteDouble(@"NoteColumnWidth", noteColumnWidth);

      writer.WriteInt16(@"MarkPenWidth", markPenWidth);

      writer.WriteDouble("DefaultRowHeight", defaultRowHeight);
      return;
    }

    /// <summary>
    /// 連動メッセージを受け取る
    /// </summary>
    /// <param name="linkageName">連動中の名称（ＩＤ）</param>
    /// <param name="senderEntity">送信元オブジェクト</param>
    /// <param name="parameter1">補助情報１</param>
    /// <param name="parameter2">補助情報２</param>
    /// <returns>メッセージを受け取れたかどうか</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2) {
      // Base linkages are handled first. Otherwise a name starting with ArticleMarkLinkageName,
      // which also covers ConstructLinkageName, leads to a Backup and a rebuild of the rows from
      // the current lists with fresh settings.
      if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2)) {
        return true;
      }
      if (linkageName.StartsWith(ArticleMarkLinkageName) == false &&
          linkageName.StartsWith(ConstructLinkageName) == false) {
        return false;
      }
      Backup();
      UpdateData(false);
      return true;
    }

    /// <summary>
    /// 連動している情報が削除されたメッセージを受け取る
    /// </summary>
    /// <param name="linkageName">連動中の名称（ＩＤ）</param>
    /// <param name="senderEntity">送信元オブジェクト</param>
    /// <param name="parameter1">補助情報１</param>
    /// <param name="parameter2">補助情報２</param>
    /// <returns>メッセージを受け取れたかどうか</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2) {
      // A deletion on either linkage is accepted without changing the rows.
      if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2)) {
        return true;
      }
      if (linkageName.StartsWith(ArticleMarkLinkageName) == false &&
          linkageName.StartsWith(ConstructLinkageName) == false) {
        return false;
      }
      return true;
    }

    /// <summary> 図形エンティティが保持している各IDを、置換情報から置き換える </summary>
    /// <param name="info">置換情報</param>
    /// <remarks>指定した置換情報には、置換前・置換後のIDが格納されている</remarks>
    public override void ReplacedEntityID(ReplacedInformation info) {
      // Only the base IDs are replaced; the mark and control-line IDs in the lists are left as
      // they are.
      base.ReplacedEntityID(info);
      return;
    }

    /// <summary>
    /// 指定されたプロパティを文字列で設定する。
    /// </summary>
    /// <param name="name">プロパティ名</param>
    /// <param name="value">プロパティ値</param>
    /// <returns>プロパティが存在したかどうか</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool GetParameter(string name, ref string value) {
      // FontName, FontSize and its alias Size are checked before the base so that this class's
      // versions are used; the other names are tried only after the base declines them.
      if (name == "FontName") {
        value = FontName;
        return true;
      }
      if (name == "FontSize") {
        value = FontSize.ToString();
        return true;
      }
      if (name == "Size") {
        value = FontSize.ToString();
        return true;
      }
      if (base.GetParameter(name, ref value)) {
        return true;
      }

      if (name == "String") {
        value = Title;
        return true;
      }
      if (name == "Bold") {
        value = Bold.ToString();
        return true;
      }
      if (name == "Italic") {
        value = Italic.ToString();
        return true;
      }
      if (name == "FontRatio") {
        // FontRatio is given times 100, so 0.8 becomes 80.
        value = (FontRatio * 100.0d).ToString();
        return true;
      }
      if (name == "LineVacancy") {
        value = LineVacancy.ToString();
        return true;
      }
      if (name == "CharVacancy") {
        value = CharVacancy.ToString();
        return true;
      }
      if (name == "VerticalMargin") {
        value = VerticalMargin.ToString();
        return true;
      }
      if (name == "HorizontalMargin") {
        value = HorizontalMargin.ToString();
        return true;
      }
      if (name == "MarkPenWidth") {
        value = MarkPenWidth.ToString();
        return true;
      }
      if (name == "MarkColumnWidth") {
        value = MarkColumnWidth.ToString();
        return true;
      }
      if (name == "IsNameColumnAuto") {
        value = IsNameColumnAuto.ToString();
        return true;
      }
      if (name == "IsNoteColumnEnabled") {
        value = IsNoteColumnEnabled.ToString();
        return true;
      }
      if (name == "IsNoteColumnAuto") {
        value = IsNoteColumnAuto.ToString();
        return true;
      }
      if (name == "NoteColumnWidth") {
        value = NoteColumnWidth.ToString();
        return true;
      }
      if (name == "ChartWidth") {
        value = ChartWidth.ToString();
        return true;
      }
      if (name == "RowHeight") {
        value = RowHeight.ToString();
        return true;
      }

      return false;
    }

    /// <summary>
    /// 設定する。
    /// </summary>
    /// <param name="name">プロパティ名</param>
    /// <param name="value">プロパティ値</param>
    /// <returns>プロパティが存在したかどうか</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SetParameter(string name, string value) {
      // Each name goes through its property setter, so every change records a Backup and, where
      // that setter does so, relayouts.
      if (name == "FontName") {
        FontName = value;
        return true;
      }
      if (name == "FontSize") {
        FontSize = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "Size") {
        FontSize = StringConvert.ToDouble(value);
        return true;
      }
      if (base.SetParameter(name, value)) {
        return true;
      }

      if (name == "String") {
        Title = value;
        return true;
      }
      if (name == "Bold") {
        Bold = StringConvert.ToBoolean(value);
        return true;
      }
      if (name == "Italic") {
        Italic = StringConvert.ToBoolean(value);
        return true;
      }
      if (name == "FontRatio") {
        // The inverse of GetParameter: 80 becomes 0.8.
        FontRatio = StringConvert.ToDouble(value) * 0.01;
        return true;
      }
      if (name == "LineVacancy") {
        LineVacancy = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "CharVacancy") {
        CharVacancy = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "VerticalMargin") {
        VerticalMargin = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "HorizontalMargin") {
        HorizontalMargin = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "MarkPenWidth") {
        MarkPenWidth = StringConvert.ToInt16(value);
        return true;
      }
      if (name == "MarkColumnWidth") {
        MarkColumnWidth = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "IsNameColumnAuto") {
        IsNameColumnAuto = StringConvert.ToBoolean(value);
        return true;
      }
      if (name == "IsNoteColumnEnabled") {
        IsNoteColumnEnabled = StringConvert.ToBoolean(value);
        return true;
      }
      if (name == "IsNoteColumnAuto") {
        IsNoteColumnAuto = StringConvert.ToBoolean(value);
        return true;
      }
      if (name == "NoteColumnWidth") {
        NoteColumnWidth = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "ChartWidth") {
        ChartWidth = StringConvert.ToDouble(value);
        return true;
      }
      if (name == "RowHeight") {
        RowHeight = StringConvert.ToDouble(value);
        return true;
      }

      return false;
    }

    /// <summary>
    /// このオブジェクトが持つプロパティ一覧を返す
    /// </summary>
    /// <param name="arg">与えられたパラメのデータ</param>
    /// <returns>プロパティ一覧</returns>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {

      // Adds this class's text, paragraph, mark pen and column property IDs to the base list.
      StringCollection items = base.GetPropertyIDs(arg);

      // 見出し文字列
      items.Add("Text.String");
      items.Add("Text.Bold");
      items.Add("Text.Italic");
      items.Add("Text.FontRatio");
      // 行間
      items.Add("Paragraph.LineVacancy");
      // 字間
      items.Add("Paragraph.CharVacancy");
      // 上下余白
      items.Add("Paragraph.VerticalMargin");
      // 左右余白
      items.Add("Paragraph.HorizontalMargin");

      // 記号線幅
      items.Add("ElArticle.MarkPenWidth");

      // 記号列の幅
      items.Add("Chart.MarkColumnWidth");
      // 字間調整
      items.Add("Chart.IsNameColumnAuto");
      // 図の幅
      items.Add("Chart.ChartWidth");

      // 字間無し欄を有効
      items.Add("Chart.IsNoteColumnEnabled");

      // 字間無し欄を字間調整
      items.Add("Chart.IsNoteColumnAuto");
      // 字間無し欄の幅
      items.Add("Chart.NoteColumnWidth");

      // 列幅　字間調整、記号列の幅、字間無し欄の幅で個別に対応するので除外する
      items.Remove("Chart.ColumnWidth");

      return items;
    }

    /// <summary>
    /// 渡された図形エンティティと、自分とのシェイプが近いかどうか
    /// </summary>
    /// <param name="dbEntity">判定する対象の図形エンティティ</param>
    /// <returns>シェイプが近いかどうか</returns>
    /// <remarks>ざっくり判定</remarks>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity) {
      // Returns false at the first difference. Info IDs are compared as sets (same count, each
      // contained), the three row lists in order, and details via Equals; only when all match does
      // the base decide.
      ArticleMarkList item = dbEntity as ArticleMarkList;
      if (item == null) {
        return false;
      }

      {
        {
          int anipCount = item.articleMarkInfoIDs.Count;
          if (articleMarkInfoIDs.Count != anipCount) {
            return false;
          }
          // 記号情報管理IDの比較
          foreach (uint anip in articleMarkInfoIDs) {
            if (item.articleMarkInfoIDs.Contains(anip) == false) {
              return false;
            }
          }
        }

        {
          int animCount = item.articleMarkIDs.Count;
          if (articleMarkIDs.Count != animCount) {
            return false;
          }
          // 記号IDの比較
          for (int i = 0; i < articleMarkIDs.Count; i++) {
            uint animID = item.articleMarkIDs[i];
            if (articleMarkIDs[i] != animID) {
              return false;
            }
          }
        }

        {
          int animAddCount = item.articleMarkDetails.Count;
          if (articleMarkDetails.Count != animAddCount) {
            return false;
          }
          // 記号結線リストの比較
          for (int i = 0; i < articleMarkDetails.Count; i++) {

            List<ArticleMarkDetail> animAdd = item.articleMarkDetails;
            if (articleMarkDetails[i].Equals(animAdd[i]) == false) {
              return false;
            }
          }
        }

        {
          int animuCount = item.constructDivisionIDs.Count;
          if (constructDivisionIDs.Count != animuCount) {
            return false;
          }
          // 制御線IDの比較
          for (int i = 0; i < constructDivisionIDs.Count; i++) {
            uint animuID = item.constructDivisionIDs[i];
            if (constructDivisionIDs[i] != animuID) {
              return false;
            }
          }
        }
      }


      return base.IsNearShapeForOverlapEntity(item);
    }
    #endregion
  }
}
