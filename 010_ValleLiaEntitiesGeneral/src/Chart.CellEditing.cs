/*
 * Edits and queries the cells of a chart entity, mostly by delegating to chartForm; methods that
 * change it call Backup first. Points are mapped to row or column indices by summing row heights
 * or column widths along the chart's axes. Text linkage items are rebuilt from each cell's parsed
 * string format, with a separate path when a workbook is attached. Selection grows the clicked
 * cell into a rectangle that fully contains every merged region it touches. Static helpers resolve
 * data-link property keys, count or read values from entity dictionaries, and work out how many
 * output ranges board data needs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using SpreadsheetGear;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
  public partial class Chart : ValleLia.Entities.CommonEntity, 
                       IMove, IRotate, IScale, IReverse, 
                       IModifyOnAxis, IDeleteRange, IModifyRectangleVertex,
                       ICopyToClipboard, IChart
  {
    #region Methods
    /// <summary>
    /// Projects the point onto -YVector from BasePoint, multiplies by the surface scale, then adds
    /// row heights from the top until the running total passes that offset. Example: heights 10,
    /// 20, 15 and an offset of 25 give totals 10, then 30, so the result is row 1. An offset of 50
    /// matches no row and keeps the fallback, the last row (2). A negative offset returns row 0.
    /// With no rows the result is -1.
    /// </summary>
    public Int32 GetDeleteRowIndex(Math.Point point, IDrawingSurface drawingSurface)
    {
      Int32 result;
      Double yPoint;
      double scale = 1;

      // The scale stays 1 unless scaling is on and the surface gives a non-zero TransformScale, so
      // a zero scale can never collapse every offset to 0.
      if (chartForm.Scaling && drawingSurface != null && drawingSurface.TransformScale != 0) scale = drawingSurface.TransformScale;

      yPoint = (point - BasePoint).ComponentsOfVector(-YVector) * scale;

      result = chartForm.Rows.Count - 1;

      Double rowHeight = 0;

      for (int rowIndex = 0; rowIndex < chartForm.Rows.Count; rowIndex++)
      {
        rowHeight += chartForm.Rows.get_Height(rowIndex);
        if (yPoint < rowHeight)
        {
          result = rowIndex;
          break;
        }
      }
      // Keeps this instance reachable until this point; the same call ends most methods below.
      System.GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// Same walk as GetDeleteRowIndex, but along Vector using cumulative column widths. Example:
    /// widths 5, 5, 5 and an offset of 12 give totals 5, 10, 15, so the result is column 2. Offsets
    /// beyond the last edge also return the last column.
    /// </summary>
    public Int32 GetDeleteColumnIndex(Math.Point point, IDrawingSurface drawingSurface)
    {
      Int32 result;
      Double xPoint;
      double scale = 1;

      if (chartForm.Scaling && drawingSurface != null && drawingSurface.TransformScale != 0) scale = drawingSurface.TransformScale;

      xPoint = (point - BasePoint).ComponentsOfVector(Vector) * scale;

      result = chartForm.Columns.Count - 1;

      Double columnWidthWhole = 0;

      for (int columnIndex = 0; columnIndex < chartForm.Columns.Count; columnIndex++)
      {
        columnWidthWhole += chartForm.Columns.get_Width(columnIndex);
        if (xPoint < columnWidthWhole)
        {
          result = columnIndex;
          break;
        }
      }
      System.GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// With a workbook attached, the data-link variant runs instead. Otherwise every "TextLink"
    /// linkage item is removed and new ones are numbered in row-major cell order, each cell's
    /// property IDs are renamed to their new link names, and the cell format is written back.
    /// </summary>
    public void UpdateAllLinkageByStringFormat()
    {
      if (HaveWorkBook()) UpdateDataLinkAllLinkageByStringFormat();
      else
      {
        Backup();

        // Walks from the highest index down, so lower indices stay valid if a deletion shifts the
        // items after it.
        for (Int32 linkIndex = CountLinkageItem() - 1; linkIndex >= 0; linkIndex--)
        {
          LinkageItem linkageItem = GetLinkageItem(linkIndex);
          if (linkageItem != null && linkageItem.Name.StartsWith("TextLink")) DeleteLinkageItem(linkageItem.Name);
        }
        // A single counter shared by all cells, so link numbers run across the whole chart and not
        // per cell.
        Int32 linkageItemIndex = 0;

        for (Int32 rowIndex = 0; rowIndex < RowCount; rowIndex++)
        {
          for (Int32 cellIndex = 0; cellIndex < ColumnCount; cellIndex++)
          {
            ChartCell chartCell = chartForm[rowIndex, cellIndex];

            //書式文字列を分解
            StringCollection propertyIDs = new StringCollection();
            StringCollection entityIDs = new StringCollection();
            StringCollection types = new StringCollection();
            StringCollection imageSizes = new StringCollection();
            StringCollection sourceValues = new StringCollection();
            // Fills five parallel collections; position i in each one describes the same entry of
            // the format.
            StringConvert.DivStringFormat(chartCell.StringFormat, propertyIDs, entityIDs, types, imageSizes, sourceValues);

            for (Int32 index = 0; index < propertyIDs.Count; index++)
            {
              // Entries with no property ID or no entity IDs are skipped without using up a link
              // number.
              if (propertyIDs[index] == null || string.IsNullOrEmpty(entityIDs[index])) continue;

              // The entity ID field can list several IDs separated by commas. Example: "12,34" at
              // counter 3 gives entity 12 the name get_TextLinks(3), which also replaces the
              // property ID, and gives entity 34 get_TextLinks(3, 1).
              string[] subStrs = entityIDs[index].Split(new char[] { ',' });

              for (Int32 subStrIndex = 0; subStrIndex < subStrs.Length; subStrIndex++)
              {
                DbEntity ent = FindEntity(StringConvert.ToUInt32(subStrs[subStrIndex]));

                // IDs that resolve to no entity get no linkage item. If the first ID is not found,
                // the entry keeps its old property ID.
                if (ent != null)
                {
                  // テキストリンクIDを決定
                  String textLinkDefineID;
                  if (subStrIndex == 0)
                  {
                    textLinkDefineID = PrmName.get_TextLinks(linkageItemIndex);
                    propertyIDs[index] = textLinkDefineID;
                  }
                  else
                  {
                    textLinkDefineID = PrmName.get_TextLinks(linkageItemIndex, subStrIndex);
                  }
                  // テキストリンク生成
                  AddLinkageItem(textLinkDefineID, ent, null, null);
                }
              }
              // Advances once per entry, even when no entity was found, so numbering follows entry
              // position.
              linkageItemIndex++; // テキストリンクIDを更新
            }
            // Rejoins the format so the cell now refers to the renamed link IDs.
            chartCell.StringFormat = StringConvert.JoinStringFormat(propertyIDs, entityIDs, types, imageSizes, sourceValues);

            // A cell that has a format and no image-type entry gets its Text rebuilt from the
            // source values. Image entries leave Text as it is.
            if (!string.IsNullOrEmpty(chartCell.StringFormat) && !ContainsImagePropertyID(types))
            {
              chartCell.Text = StringConvert.JoinStringFormat(sourceValues);
            }
          }
        }
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Variant used when a workbook is attached. It removes the same "TextLink" items but does not
    /// renumber or rewrite cell formats. Instead it reads each link number from the existing
    /// property ID, and it maps every entity ID to one link name.
    /// </summary>
    public void UpdateDataLinkAllLinkageByStringFormat()
    {
      Backup();

      for (Int32 linkIndex = CountLinkageItem() - 1; linkIndex >= 0; linkIndex--)
      {
        LinkageItem linkageItem = GetLinkageItem(linkIndex);
        if (linkageItem != null && linkageItem.Name.StartsWith("TextLink")) DeleteLinkageItem(linkageItem.Name);
      }

      // Keyed by entity ID. If an entity appears in several entries, the last one scanned sets its
      // link name, so each entity gets only one linkage item.
      Dictionary<UInt32, string> relationships = new Dictionary<uint, string>();

      for (Int32 rowIndex = 0; rowIndex < RowCount; rowIndex++)
      {
        for (Int32 cellIndex = 0; cellIndex < ColumnCount; cellIndex++)
        {
          ChartCell chartCell = chartForm[rowIndex, cellIndex];

          //書式文字列を分解
          StringCollection propertyIDs = new StringCollection();
          StringCollection entityIDs = new StringCollection();
          StringCollection types = new StringCollection();
          StringCollection imageSizes = new StringCollection();
          StringCollection sourceValues = new StringCollection();
          StringConvert.DivStringFormat(chartCell.StringFormat, propertyIDs, entityIDs, types, imageSizes, sourceValues);

          for (Int32 index = 0; index < propertyIDs.Count; index++)
          {
            String propertyID = propertyIDs[index];

            if (propertyID == null || string.IsNullOrEmpty(entityIDs[index])) continue;

            string[] subStrs = entityIDs[index].Split(new char[] { ',' });

            for (Int32 subStrIndex = 0; subStrIndex < subStrs.Length; subStrIndex++)
            {
              String sEntID = subStrs[subStrIndex];
              UInt32 id = ValleLia.Math.StringConvert.ToUInt32(sEntID);
              // The link number comes from the first parenthesised parameter of the property ID,
              // and the sub-index is the ID's position in the comma list.
              Int32 linkageItemIndex = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(propertyID, 0);
              relationships[id] = PrmName.get_TextLinks(linkageItemIndex, subStrIndex);
            }
          }
        }
      }
      // Linkage items are created only after the full scan, one for each distinct entity that
      // FindEntity resolves.
      foreach (UInt32 key in relationships.Keys)
      {
        DbEntity ent = FindEntity(key);

        if (ent != null)
        {
          var linkageItemID = relationships[key];

          AddLinkageItem(linkageItemID, ent, null, null);
        }
      }
    }

    /// <summary>
    /// Calling this again while already suspended does nothing and skips Backup.
    /// </summary>
    public void SuspendUpdateDisplayText()
    {
      if (chartForm.SuspendUpdateDisplayText)
      {
        System.GC.KeepAlive(this);
        return;
      }
      Backup();
      chartForm.SuspendUpdateDisplayText = true;
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Does nothing unless suspended. On resume, one full UpdateDisplayText runs if chartForm
    /// recorded that an update was asked for during the suspension.
    /// </summary>
    public void ResumeUpdateDisplayText()
    {
      if (!chartForm.SuspendUpdateDisplayText)
      {
        System.GC.KeepAlive(this);
        return;
      }
      Backup();
      chartForm.SuspendUpdateDisplayText = false;

      if (chartForm.UpdateDisplayTextInSuspend) UpdateDisplayText();
    }

    /// <summary>
    /// Editability is decided by chartForm against this chart's Database. Overrides can add their
    /// own rules.
    /// </summary>
    public virtual bool CanEdit(ChartCellAddress address)
    {
      bool result = chartForm.CanEdit(Database, address); 

      System.GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// The base rule ignores the index and only requires that at least one row remains. The column
    /// rule below works the same way.
    /// </summary>
    public virtual bool CanDeleteRow(Int32 rowIndex)
    {
      bool result = RowCount > 1;

      return result;
    }

    public virtual bool CanDeleteColumn(Int32 columnIndex)
    {
      bool result = ColumnCount > 1;

      return result;
    }

    /// <summary>
    /// Empty hook that subclasses can override to react after a cell's text changes.
    /// </summary>
    public virtual void OnChangedText(ChartCellAddress address)
    {
    }

    /// <summary>
    /// Out-of-range indices return silently, before Backup, so nothing is recorded.
    /// </summary>
    public virtual void DeleteRow(Int32 rowIndex)
    {
      if (rowIndex < 0 || rowIndex >= RowCount) return;

      Backup();

      chartForm.RemoveRow(rowIndex);

      System.GC.KeepAlive(this);
    }

    public virtual void DeleteColumn(Int32 columnIndex)
    {
      if (columnIndex < 0 || columnIndex >= ColumnCount) return;

      Backup();

      chartForm.RemoveColumn(columnIndex);

      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// An index equal to RowCount appends a row; any smaller valid index inserts before that row.
    /// </summary>
    public void InsertRow(Int32 rowIndex)
    {
      if (rowIndex < 0 || rowIndex > RowCount) return;

      Backup();

      if (rowIndex == RowCount) chartForm.AddRow();
      else                      chartForm.InsertRow(rowIndex);

      System.GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Same rule as InsertRow: ColumnCount appends, and smaller indices insert.
    /// </summary>
    public void InsertColumn(Int32 columnIndex)
    {
      if (columnIndex < 0 || columnIndex > ColumnCount) return;

      Backup();

      if (columnIndex == ColumnCount) chartForm.AddColumn();
      else                            chartForm.InsertColumn(columnIndex);

      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Invalid or equal indices return before Backup, so a no-op move changes nothing.
    /// </summary>
    public void MoveRow(Int32 fromIndex, Int32 toIndex)
    {
      if (fromIndex < 0 || fromIndex > RowCount) return;
      if (toIndex   < 0 || toIndex > RowCount) return;
      if (fromIndex == toIndex) return;

      Backup();

      chartForm.MoveRow(fromIndex, toIndex);

      System.GC.KeepAlive(this);
    }
    
    public void MoveColumn(Int32 fromIndex, Int32 toIndex)
    {
      if (fromIndex < 0 || fromIndex > ColumnCount) return;
      if (toIndex   < 0 || toIndex > ColumnCount) return;
      if (fromIndex == toIndex) return;

      Backup();

      chartForm.MoveColumn(fromIndex, toIndex);

      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Checks each merged region once, using the address of its main cell. Example: a 2×2 merge at
    /// (0,0) in a 3×3 chart makes (0,1), (1,0) and (1,1) hidden; they map to (0,0), which is
    /// already in the set, so CanEdit runs once for that region. Returns true at the first editable
    /// address, and false for a chart with no cells.
    /// </summary>
    public bool ExistsEditableCell()
    {
      HashSet<Tuple<Int32, Int32>> existedAddress = new HashSet<Tuple<int, int>>();

      for (Int32 row = 0; row < RowCount; row++)
      {
        for (Int32 column = 0; column < ColumnCount; column++)
        {
          var orgAddress = chartForm[row, column].Address;
          var address = orgAddress;
          // A hidden cell is covered by a merge, so its Joint address (the merge's main cell) is
          // tested in its place.
          if (chartForm[orgAddress] != null && chartForm[orgAddress].IsHide())
          {
            address = chartForm[orgAddress].Joint.Address;
          }
          Tuple<Int32, Int32> pairAddress = new Tuple<int, int>(address.RowIndex, address.ColumnIndex);
          if (!existedAddress.Contains(pairAddress))
          {
            existedAddress.Add(pairAddress);
            if (CanEdit(address))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Recomputes display text for the whole chart; UpdateDisplayTextRow limits this to one row.
    /// </summary>
    public void UpdateDisplayText()
    {
      Backup();

      chartForm.UpdateDisplayText();

      System.GC.KeepAlive(this);
    }

    public void UpdateDisplayTextRow(Int32 rowIndex)
    {
      if (rowIndex < 0 || rowIndex > RowCount) return;

      Backup();

      chartForm.UpdateDisplayTextRow(rowIndex);

      System.GC.KeepAlive(this);
    }
    /// <summary>
    /// The fit flag is passed straight to chartForm, which decides how row heights change.
    /// </summary>
    public void UpdateRowsHeight(Boolean fit)
    {
      Backup();

      chartForm.UpdateRowsHeight(fit);

      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Decides which linkage path UpdateAllLinkageByStringFormat takes.
    /// </summary>
    public bool HaveWorkBook()
    {
      bool have = chartForm.WorkBook != null;

      System.GC.KeepAlive(this);
      return have;
    }

    /// <summary>
    /// A missing cell counts 0 lines, and empty display text still counts as 1. Otherwise the count
    /// is the number of pieces split on '\n': "a\nb" gives 2, and so does "a\n", because its
    /// trailing empty piece also counts.
    /// </summary>
    public Int32 GetDisplayTextLineCount(ChartCellAddress address)
    {
      ChartCell chartCell = chartForm[address];

      if (chartCell == null)
      {
        System.GC.KeepAlive(this);
        return 0;
      }

      if (string.IsNullOrEmpty(chartCell.DisplayText))
      {
        System.GC.KeepAlive(this);
        return 1;
      }

      Int32 result = chartCell.DisplayText.Split(new char[] { '\n' }).Length;
      System.GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// テキストマージンをセルマージンに変換する。
    /// この操作で、DisplayText(表示用文章)とText(リンク入力用文章)の文章の内容が変わる場合がある。
    /// </summary>
    public void ConvertTextMarginToCellMargin()
    {
      Backup();

      // Converts every cell, then the default style, so cells that fall back to the default style
      // match converted cells.
      for (Int32 rowIndex = 0; rowIndex < chartForm.Rows.Count; rowIndex++)
      {
        for (Int32 columnIndex = 0; columnIndex < chartForm.Columns.Count; columnIndex++)
        {
          chartForm[rowIndex, columnIndex].ConvertTextMarginToCellMargin();
        }
      }
      // DefaultCellStyle >> ConvertTextMarginToCellMargin
      chartForm.DefaultCellStyle.ConvertTextMarginToCellMargin();

      System.GC.KeepAlive(this);
    }
    /// <summary>
    /// 点の位置からセルの座標を取得して、セルを選択する。
    /// </summary>
    /// <param name="point">Point entity.</param>
    /// <param name="viewport">表示座標系。セルの座標を取得するのに使用する</param>
    /// <param name="resetFlag">Plot start flag.</param>
    /// <param name="tempFlag">Plotting flag.</param>
    public void SelectPointCell(Math.Point point, Viewport viewport, Boolean resetFlag, Boolean tempFlag)
    {
      // Only a hit that lands inside a cell changes the selection; edge hits and points outside
      // the chart are ignored.
      ChartCellAddress address;
      CellSide cellside = CellSide.Non;

      // セルの座標を取得する
      address = GetCellAddress(point, viewport, ref cellside);

      // チャート内アドレスの場合
      if (cellside == CellSide.Inside)
      {
        // セルの選択状態を変更する
        SelectPointCell(address, cellside, resetFlag, tempFlag);
      }
    }
    /// <summary>
    /// セルの選択状態を変更する。
    /// </summary>
    /// <param name="address1">Item1.</param>
    /// <param name="cellside1">Item2.</param>
    /// <param name="ResetFlag">Reset flag.</param>
    /// <param name="TempFlag">Temp flag.</param>
    public void SelectPointCell(ChartCellAddress address1, CellSide cellside1, Boolean ResetFlag, Boolean TempFlag)
    {
      // 変更を許可しない場合でも、セルの選択状態がおかしくなるので、Backupはコールする

      Backup();

      // 開始行インデックス
      int startRowIndex = address1.RowIndex;

      // 開始列インデックス
      int startColumnIndex = address1.ColumnIndex;

      // 終了行インデックス
      int endRowIndex = address1.RowIndex;

      // 終了列インデックス
      int endColumnIndex = address1.ColumnIndex;

      // 繰り返しチェックフラグ
      bool fRepeatCheck = false;

      // 繰り返しチェック
      while (true)
      {
        // 繰り返しチェックフラグ初期化
        fRepeatCheck = false;

        // 行インデックスに指定するカウンタを一時保管
        int currentRowIndex = startRowIndex;

        // 行の終了まで繰り返す
        while (currentRowIndex <= endRowIndex)
        {
          // 非表示セルの場合
          if (chartForm[currentRowIndex, startColumnIndex].IsHide())
          {
            // 結合先を取得する
            ChartCellJoint chartCellJoint = chartForm[currentRowIndex, startColumnIndex].Joint;

            // 結合先の行インデックスが開始行インデックス以下の場合
            if (chartCellJoint.Address.RowIndex < startRowIndex)
            {
              // 開始行インデックスに設定
              startRowIndex = chartCellJoint.Address.RowIndex;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先の列インデックスが開始列インデックス以下の場合
            if (chartCellJoint.Address.ColumnIndex < startColumnIndex)
            {
              // 開始列インデックスに設定
              startColumnIndex = chartCellJoint.Address.ColumnIndex;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先行数-1+結合先の行インデックスが終了行インデックスを超えている場合
            if ((chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1) > endRowIndex)
            {
              // 終了行インデックスに設定
              endRowIndex = chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先列数-1+結合先の列インデックスが終了列インデックスを超えている場合
            if ((chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1) > endColumnIndex)
            {
              // 終了列インデックスに設定
              endColumnIndex = chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 繰り返しチェックフラグがON
            if (fRepeatCheck == true)
            {
              // Leaves the row scan at once when the rectangle grows; the column scan still runs,
              // and the outer loop then repeats with the new bounds.
              break;
            }
          }
          // 結合先位置
          if (chartForm[currentRowIndex, endColumnIndex].IsJointMainCell() || chartForm[currentRowIndex, endColumnIndex].IsHide())
          {
            // 結合先を取得する
            ChartCellJoint chartCellJoint = chartForm[currentRowIndex, endColumnIndex].Joint;

            // 結合先の行インデックスが開始行インデックス以下の場合
            if (chartCellJoint.Address.RowIndex < startRowIndex)
            {
              // 開始行インデックスに設定
              startRowIndex = chartCellJoint.Address.RowIndex;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先の列インデックスが開始列インデックス以下の場合
            if (chartCellJoint.Address.ColumnIndex < startColumnIndex)
            {
              // 開始列インデックスに設定
              startColumnIndex = chartCellJoint.Address.ColumnIndex;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先行数-1+結合先の行インデックスが終了行インデックスを超えている場合
            if ((chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1) > endRowIndex)
            {
              // 終了行インデックスに設定
              endRowIndex = chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 結合先列数-1+結合先の列インデックスが終了列インデックスを超えている場合
            if ((chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1) > endColumnIndex)
            {
              // 終了列インデックスに設定
              endColumnIndex = chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1;

              // 繰り返しチェックフラグON
              fRepeatCheck = true;
            }
            // 繰り返しチェックフラグがON
            if (fRepeatCheck == true)
            {
              // A merge's last row is Address.RowIndex + RowCount - 1 and its last column is
              // Address.ColumnIndex + ColumnCount - 1. Example: a hidden cell whose Joint is at
              // (1,1) with 2 rows and 3 columns stretches the bounds to rows 1–2 and columns 1–3.
              break;
            }
          }
          // The row scan checks the left column for hidden cells and the right column for main or
          // hidden cells, one row at a time.
          currentRowIndex++;
          if (currentRowIndex > endRowIndex) break;
          continue;
        }

        // The column scan does the same along the top row (hidden cells) and the bottom row (main
        // or hidden cells), using the possibly enlarged bounds.
        Int32 currentColumnIndex = startColumnIndex;

        while (currentColumnIndex <= endColumnIndex)
        {
          if (chartForm[startRowIndex, currentColumnIndex].IsHide())
          {
            ChartCellJoint chartCellJoint = chartForm[startRowIndex, currentColumnIndex].Joint;
            if (chartCellJoint.Address.RowIndex < startRowIndex)
            {
              startRowIndex = chartCellJoint.Address.RowIndex;
              fRepeatCheck = true;
            }
            if (chartCellJoint.Address.ColumnIndex < startColumnIndex)
            {
              startColumnIndex = chartCellJoint.Address.ColumnIndex;
              fRepeatCheck = true;
            }
            if ((chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1) > endRowIndex)
            {
              endRowIndex = chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1;
              fRepeatCheck = true;
            }
            if ((chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1) > endColumnIndex)
            {
              endColumnIndex = chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1;
              fRepeatCheck = true;
            }
            if (fRepeatCheck == true)
            {
              break;
            }
          }
          if (chartForm[endRowIndex, currentColumnIndex].IsJointMainCell() || chartForm[endRowIndex, currentColumnIndex].IsHide())
          {
            ChartCellJoint chartCellJoint = chartForm[endRowIndex, currentColumnIndex].Joint;
            if (chartCellJoint.Address.RowIndex < startRowIndex)
            {
              startRowIndex = chartCellJoint.Address.RowIndex;
              fRepeatCheck = true;
            }
            if (chartCellJoint.Address.ColumnIndex < startColumnIndex)
            {
              startColumnIndex = chartCellJoint.Address.ColumnIndex;
              fRepeatCheck = true;
            }
            if ((chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1) > endRowIndex)
            {
              endRowIndex = chartCellJoint.RowCount + chartCellJoint.Address.RowIndex - 1;
              fRepeatCheck = true;
            }
            if ((chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1) > endColumnIndex)
            {
              endColumnIndex = chartCellJoint.ColumnCount + chartCellJoint.Address.ColumnIndex - 1;
              fRepeatCheck = true;
            }
            if (fRepeatCheck == true)
            {
              break;
            }
          }
          currentColumnIndex++;
          if (currentColumnIndex > endColumnIndex) break;
          continue;
        }
        // Stops only after a full row and column pass that changes no bound, so no merged region
        // crosses the edge of the final rectangle.
        if (fRepeatCheck == false)
        {
          break;
        }
        continue;
      }
      // A normal selection replaces the previous one. Temporary or reset calls keep the existing
      // selection and only change the rectangle.
      if (TempFlag == false && ResetFlag == false)
      {
        chartForm.ClearSelecting();
      }
      // TempFlag picks the SelectingTmp flag over Selecting, and ResetFlag clears the flag instead
      // of setting it, for every cell in the rectangle.
      for (Int32 i = startRowIndex; i <= endRowIndex; i++)
      {
        for (Int32 k = startColumnIndex; k <= endColumnIndex; k++)
        {
          if (TempFlag == true)
          {
            if (ResetFlag == true)
            {
              chartForm[i, k].SelectingTmp = false;
            }
            else
            {
              chartForm[i, k].SelectingTmp = true;
            }
          }
          else
          {
            if (ResetFlag == true)
            {
              chartForm[i, k].Selecting = false;
            }
            else
            {
              chartForm[i, k].Selecting = true;
            }
          }
        }
      }
      // After a normal, non-reset selection, the expanded rectangle's top-left corner is written
      // back into address1.
      if (TempFlag == false)
      {
        if (ResetFlag == false)
        {
          address1.RowIndex = startRowIndex;
          address1.ColumnIndex = startColumnIndex;
        }
      }
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// セル上で範囲が選択されているかを返す
    /// </summary>
    /// <param name="selectAll">All select flag.</param>
    public bool IsSelecting(bool selectAll)
    {
      bool result = chartForm.IsSelecting(selectAll);
      System.GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 選択されたセルを囲むように方眼を再構築します。
    /// </summary>
    /// <param name="drawingSurface">Drawing surface.</param>
    /// <param name="pointsList">Points list.</param>
    public void GetRubberOfCellLine(IDrawingSurface drawingSurface, ref List<Math.Point[]> pointsList)
    {
      // The list is passed by reference, so chartForm can fill it or replace it.
      chartForm.GetRubberOfCellLine(drawingSurface, ref pointsList);
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// セルの選択状態をクリアする
    /// </summary>
    public void ClearSelecting()
    {
      Backup();
      chartForm.ClearSelecting();
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// Clears the temporary flags that SelectPointCell sets when TempFlag is true.
    /// </summary>
    public void ClearSelectingTmp()
    {
      Backup();
      chartForm.ClearSelectingTmp();
      System.GC.KeepAlive(this);
    }

    #region for RoomLabel.
    /// <summary>
    /// The base chart has no diffuser cells; overrides can supply them.
    /// </summary>
    public virtual ChartCellAddress[] GetDiffuserAirVolumeCells()
    {
      return new ChartCellAddress[0];
    }
    public virtual uint[] GetDiffuserIDs(ChartCellAddress address)
    {
      return new uint[0];
    }
    
    /// <summary>
    /// Returns null when the entity is not an Entity or belongs to no room. Otherwise the zone is
    /// looked up again through FindEntity by its ExternalID and ID.
    /// </summary>
    public DbEntity GetRoomEntity(DbEntity entity, Boolean withExternal)
    {
      if (!(entity is Entity)) return null;

      ValleLia.Drawing.Zone zoneEntity = ((Entity)entity).GetBelongRoom(withExternal);
      if (zoneEntity == null) return null;

      System.GC.KeepAlive(this);

      return FindEntity(zoneEntity.ExternalID, zoneEntity.ID);
    }

    /// <summary>
    /// Room property IDs are mapped to their dependent form, for example "Zone.ZoneProperty_Area"
    /// becomes "Zone.DependZoneProperty_Area". Other IDs that PropertyInfos lists with equivalent
    /// IDs collapse to the first of them after a default string sort, so equivalent IDs share one
    /// key. Any other ID is returned unchanged.
    /// </summary>
    public static string GetDataLinkPropertyIDCommonKey(string propetyID) // Zone.ZoneProperty_(PropertyID)
    { 
      if (propetyID.StartsWith("Zone.ZoneProperty_")) 
      {
        var propertyID = propetyID.Substring("Zone.ZoneProperty_".Length);
        return "Zone.DependZoneProperty_" + propertyID;
      }

      List<string> alreadyExisted = new List<string>(ValleLia.Application.PropertyInfos.GetSameIDs(propetyID).OfType<string>());
      if (alreadyExisted.Count > 0)
      {
        alreadyExisted.Sort();
        return alreadyExisted[0];
      }
      return propetyID;
    }
    #endregion

    /// <summary>
    /// Returns false only when the ID lacks the "DataLink.Count" prefix, leaving count at 0. A key
    /// that does not parse counts all entities, and an empty room name returns true with 0.
    /// Otherwise an entity counts when its room parameter equals RoomName and, if FloorName is set,
    /// its BaseFloorName also matches.
    /// </summary>
    public static bool TryCountRefineDataLinkCountEntities(string propertyID, DbEntitiesDictionary ents, ref int count)
    {
      string value = null;
      count = 0;
      if (!propertyID.StartsWith("DataLink.Count")) return false;

      var refineKey = DataLinkExcelSetting.ParseDataLinkCountKey(propertyID);
      if (refineKey == null)
      {
        count = ents.EntitiesCount;
        return true;
      }
      if (string.IsNullOrEmpty(refineKey.RoomName)) return true;

      foreach (var id in ents.Keys)
      {
        // Each key maps to a group of entities, and every entity in each group is tested.
        foreach (DbEntity entity in ents[id])
        {
          value = "";
          if (entity.GetParameter("DependZoneProperty_" + "___ROOM___"
                                , ref value) 
            && value == refineKey.RoomName)
          {
            if (!string.IsNullOrEmpty(refineKey.FloorName))
            {
              value = "";
              if (!entity.GetParameter("BaseFloorName", ref value)
                || value != refineKey.FloorName) continue;
            }
            count++;
          }
        } 
      }
      return true;
    }

    /// <summary>
    /// Returns false only without the "NonPropertyItem.Connection" prefix. The parameter is split
    /// on commas and empty pieces are dropped. ConnectionCount gives the number of pieces, and
    /// ConnectionGUIDn gives piece n, counted from 1. Example: "a,,b" with ConnectionGUID2 yields
    /// "b", and ConnectionCount yields "2".
    /// </summary>
    public static bool TryNonPropertyItemConnectionInformation(string propertyID, DbEntitiesDictionary ents, ref string value)
    {
      string[] connections;
      value = "";
      if (!propertyID.StartsWith("NonPropertyItem.Connection")) return false;

      foreach (var id in ents.Keys)
      {
        string connectionStr = null;
        // Within one key's group, scanning stops at the first entity that has the parameter; a
        // later key can still overwrite value.
        foreach (DbEntity entity in ents[id])
        {
          connectionStr = null;
          if (entity.GetParameter("NonPropertyItem_ConnectionProperties"
                                , ref connectionStr))
          {
            connections = connectionStr.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (connections == null) break;

            if (propertyID.StartsWith("NonPropertyItem.ConnectionCount"))
            {
              value = connections.Length.ToString();
              break;
            }
            Int32 index = StringConvert.ToInt32(propertyID.Replace("NonPropertyItem.ConnectionGUID", "")) - 1;
            // An index past the last piece leaves value as it was.
            if (index >= connections.Length) break;
            value = connections[index];
            break;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// True only when the property is listed in the "DataLinkFixedProperties" value list and its
    /// value parses as true. A missing list, a missing name or an unparsable value all give false.
    /// </summary>
    public static Boolean IsDrawingMarkerSettingProperty(string propertyID)
    {
      string settingKey = "DataLinkFixedProperties";
      var settings = ValleLia.Application.ValueLists[settingKey];
      if (settings != null && settings.ContainsName(propertyID))
      {
        bool isDrawing = false;
        if (bool.TryParse(settings.get_ValueOfName(propertyID), out isDrawing))
        {
          return isDrawing;
        }
      }
      return false;
    }


    /// <summary>
    /// Counts the output ranges needed for board data. The result is 0 without an ElBoardLink, with
    /// classification ID 0, or when the first board range is missing. Search results are taken in
    /// groups the size of the target range list. Each target's board rows are totalled and divided
    /// by the rows one range can hold, rounding up, with at least 1 per target that has entities.
    /// </summary>
    public static int GetRequestDataLinkCellRanges(Database database, IWorkbook workBook, DataLinkExcelSetting excelSetting, DataLinkKeyCategorize searchResults, uint boardClassificationID)
    {
      if (excelSetting.ElBoardLink != null && boardClassificationID != 0)
      {
        var cellRange = excelSetting.GetElBoardRange(0);
        if (cellRange == null) return 0;

        // The row capacity of one range takes merged cells in the workbook into account.
        int maxRows = GetRowCountForMergeCell(workBook, cellRange, cellRange.RowCount);
        var targetRanges = excelSetting.CellRange;
        int result = 0;
        for (int index = 0; index < searchResults.Count; index += targetRanges.Count)
        {
          for (int targetIndex = index; targetIndex < index + targetRanges.Count; targetIndex++)
          {
            UInt32Collection ents = null;
            // Targets past the end of the keyword list keep ents null and are skipped.
            if (targetIndex < searchResults.DataLinkKeyWord.Count)
            {
              var keyCategories = searchResults.DataLinkKeyWord[targetIndex].KeyCategories;
              var searches = searchResults[keyCategories];
              string overflowMessage = null;
              GetEntitiesByDataLinkKeyEntities(database, excelSetting, searches, ref ents, ref overflowMessage);
            }

            if (ents == null) continue;

            var rows = GetOutputBoardItem(database, boardClassificationID, ents);
            // A null row list ends the count early and returns the total reached so far.
            if (rows == null) return result;

            bool hasMainLineColumn = excelSetting.ElBoardLink.IsDefinedParentMainLineColumn();

            int brankRow = 0;
            // Counts down so blank separator rows are added after every item except the last.
            // Example: 3 items with MainLineBrankRowCount 1 add 2 separator rows.
            int itemCount = rows.Count - 1;
            ElectricBoardManagementInfoBoardItem rowSum = null;
            foreach (var row in rows)
            {
              rowSum = row;
              int requestRows = 0;
              int sumRows = 0;
              if (hasMainLineColumn)
              {
                requestRows = GetRequestDataLinkBoardRowsWithSum(excelSetting, row, ref sumRows);
                if (itemCount > 0) requestRows += excelSetting.ElBoardLink.MainLineBrankRowCount;
              }
              else
              {
                requestRows = row.BoardManagementSecondaryTable.Rows.Count;
              }

              brankRow += requestRows;
              itemCount--;
            }
            // Without a main-line column, only the last row's sum rows are added, as the
            // difference between its rows with sums and its plain table rows.
            if (rowSum != null && !hasMainLineColumn && excelSetting.ElBoardLink.Sum)
            {
              int sumRows = 0;
              var sumRow = GetRequestDataLinkBoardRowsWithSum(excelSetting, rowSum, ref sumRows);
              brankRow += sumRow - rowSum.BoardManagementSecondaryTable.Rows.Count;
            }

            // Rounds up. Example: capacity 20 and 45 rows give 45 / 20 = 2 plus 1 for the
            // remainder, so 3. Exactly 40 rows gives 2, and 20 rows or fewer gives 1.
            if (maxRows < brankRow)
            {
              int surplus = brankRow % maxRows == 0 ? 0 : 1;
              result += brankRow / maxRows + surplus;
            }
            else
            {
              result += 1;
            }
          }
        }
        return result;
      }
      else
      {
        return 0;
      }
    }
  }
  #endregion
}
