/*
 * Turns the chart's per-cell selection flags and its spreadsheet data link into geometry, answers
 * and index conversions. Selection outlines come from the SelectingAll flags of the
 * rows-by-columns grid, read through the cell indexer and laid out from basePoint using column
 * widths and row heights, optionally rescaled by the drawing surface or shading scale. Edit checks
 * and sheet lists read dataLinkSetting and workBook. They translate between chart cell indexes and
 * workbook cells by offsetting with the left-top cell of displayWorkBookRange. Board helpers walk
 * ElBoardsInfoList and ElBoardInCellRangeDic in their own order, so results depend on that order,
 * while static helpers convert between line styles and pen pattern numbers.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.General
{
  public partial class ChartForm
  {
    /// <summary>
    /// Appends to pointsList two-point segments that trace the outline of the cells flagged
    /// SelectingAll, keeping whatever the list already holds. A first pass walks each horizontal
    /// grid line from top to bottom, a second each vertical line from left to right, and along one
    /// line adjacent qualifying cells merge into one segment. Example: with two rows, one column
    /// and only cell [0,0] flagged, the top line, the line between the rows and the left and right
    /// edges of row 0 each give a segment, four in all, closing a rectangle around that cell.
    /// </summary>
    public void GetRubberOfCellLine(IDrawingSurface drawingSurface, ref List<Math.Point[]> pointsList)
    {
      if (rows.Count == 0 || columns.Count == 0)
      {
        return;
      }
      // Widths and heights are multiplied by unitScale, and with scaling off they are used as they
      // are. Example: TransformScale 2 gives unitScale 0.5, so a column of width 10 adds 5 to the
      // offset.
      double unitScale = 1.0;
      if (scaling)
      {
        if (drawingSurface != null && drawingSurface.TransformScale != 0.0)
        {
          unitScale = 1.0 / drawingSurface.TransformScale;
        }
        double scale = 0.0;
        // On a shading surface, a nonzero scale found by TryGetShadingScale replaces the transform
        // value. The as-cast yields null for other surface types, and then only the application
        // setting is consulted.
        if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Shading && TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref scale))
        {
          unitScale = 1.0 / scale;
        }
      }
      bool inRun = false;
      // Rows advance along value, the negated YVector, while columns advance along vector; each
      // point is basePoint plus both offsets along these directions.
      Math.Point value = -YVector;
      // offsetX is the running x offset and offsetY the running y offset of the current grid line. Both
      // are scaled by unitScale.
      double offsetX = 0.0;
      double offsetY = 0.0;
      int row = 0;
      Math.Point[] array;
      Math.Point[] bottomSegment;
      Math.Point startPoint = default(Math.Point);
      Math.Point endPoint = default(Math.Point);
      while (true)
      {
        if (row <= rows.Count)
        {
          for (int i = 0; i < columns.Count; i++)
          {
            if (row == 0)
            {
              if (inRun)
              {
                if (this[0, i].SelectingAll)
                {
                  endPoint += vector * columns.get_Width(i) * unitScale;
                }
                else
                {
                  Math.Point[] points = new Math.Point[2] { startPoint, endPoint };
                  pointsList.Add(points);
                  inRun = false;
                }
              }
              else if (this[0, i].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * (columns.get_Width(i) * unitScale + offsetX) + value * offsetY;
              }
            }
            else if (row == rows.Count)
            {
              // The last line is the bottom edge and looks only at the row above it, index row -
              // 1, since no row lies below.
              if (inRun)
              {
                if (this[row - 1, i].SelectingAll)
                {
                  endPoint += vector * columns.get_Width(i) * unitScale;
                }
                else
                {
                  bottomSegment = new Math.Point[2] { startPoint, endPoint };
                  pointsList.Add(bottomSegment);
                  inRun = false;
                }
              }
              else if (this[row - 1, i].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * (columns.get_Width(i) * unitScale + offsetX) + value * offsetY;
              }
            }
            else if (inRun)
            {
              // An inner line lies on the outline only where exactly one of the cells above and
              // below is flagged. When that stops holding, the run is closed, and a cell failing
              // the test never starts a new one.
              if ((this[row, i].SelectingAll && row > 0 && !this[row - 1, i].SelectingAll) || (!this[row, i].SelectingAll && row > 0 && this[row - 1, i].SelectingAll))
              {
                endPoint += vector * columns.get_Width(i) * unitScale;
              }
              else
              {
                array = new Math.Point[2] { startPoint, endPoint };
                pointsList.Add(array);
                inRun = false;
              }
            }
            else if (this[row, i].SelectingAll)
            {
              // A flagged cell starts a run only when the cell above it is not flagged; two
              // flagged cells on either side of the line form no edge.
              if (row > 0 && !this[row - 1, i].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * (columns.get_Width(i) * unitScale + offsetX) + value * offsetY;
              }
            }
            else if (row > 0 && this[row - 1, i].SelectingAll)
            {
              inRun = true;
              startPoint = basePoint + vector * offsetX + value * offsetY;
              endPoint = basePoint + vector * (columns.get_Width(i) * unitScale + offsetX) + value * offsetY;
            }
            // The x offset advances for every column, whether or not it took part in a segment, so
            // the next run starts at the right place.
            offsetX = columns.get_Width(i) * unitScale + offsetX;
          }
          // A run still open after the last column is closed here, so no segment carries over to
          // the next line.
          if (inRun)
          {
            array = new Math.Point[2] { startPoint, endPoint };
            pointsList.Add(array);
            inRun = false;
          }
          offsetX = 0.0;
          // Line rows.Count has no row below it, so the y offset grows only for existing rows and
          // get_Height is never called with rows.Count.
          if (row < rows.Count)
          {
            offsetY = rows.get_Height(row) * unitScale + offsetY;
          }
          row++;
          continue;
        }
        // The vertical pass reuses the same state, so the run flag and both offsets are reset
        // before it starts.
        inRun = false;
        offsetX = 0.0;
        offsetY = 0.0;
        int column = 0;
        while (column <= columns.Count)
        {
          for (int j = 0; j < rows.Count; j++)
          {
            if (column == 0)
            {
              if (inRun)
              {
                if (this[j, 0].SelectingAll)
                {
                  endPoint += value * rows.get_Height(j) * unitScale;
                }
                else
                {
                  Math.Point[] points = new Math.Point[2] { startPoint, endPoint };
                  pointsList.Add(points);
                  inRun = false;
                }
              }
              else if (this[j, 0].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * offsetX + value * (rows.get_Height(j) * unitScale + offsetY);
              }
            }
            else if (column == columns.Count)
            {
              if (inRun)
              {
                if (this[j, column - 1].SelectingAll)
                {
                  endPoint += value * rows.get_Height(j) * unitScale;
                }
                else
                {
                  bottomSegment = new Math.Point[2] { startPoint, endPoint };
                  pointsList.Add(bottomSegment);
                  inRun = false;
                }
              }
              else if (this[j, column - 1].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * offsetX + value * (rows.get_Height(j) * unitScale + offsetY);
              }
            }
            else if (inRun)
            {
              if ((this[j, column].SelectingAll && column > 0 && !this[j, column - 1].SelectingAll) || (!this[j, column].SelectingAll && column > 0 && this[j, column - 1].SelectingAll))
              {
                endPoint += value * rows.get_Height(j) * unitScale;
              }
              else
              {
                array = new Math.Point[2] { startPoint, endPoint };
                pointsList.Add(array);
                inRun = false;
              }
            }
            else if (this[j, column].SelectingAll)
            {
              if (column > 0 && !this[j, column - 1].SelectingAll)
              {
                inRun = true;
                startPoint = basePoint + vector * offsetX + value * offsetY;
                endPoint = basePoint + vector * offsetX + value * (rows.get_Height(j) * unitScale + offsetY);
              }
            }
            else if (column > 0 && this[j, column - 1].SelectingAll)
            {
              inRun = true;
              startPoint = basePoint + vector * offsetX + value * offsetY;
              endPoint = basePoint + vector * offsetX + value * (rows.get_Height(j) * unitScale + offsetY);
            }
            offsetY = rows.get_Height(j) * unitScale + offsetY;
          }
          if (inRun)
          {
            array = new Math.Point[2] { startPoint, endPoint };
            pointsList.Add(array);
            inRun = false;
          }
          offsetY = 0.0;
          if (column < columns.Count)
          {
            offsetX = columns.get_Width(column) * unitScale + offsetX;
          }
          column++;
        }
        break;
      }
      // GC.KeepAlive(this) only keeps this instance reachable up to this call and has no effect on
      // the result; most methods here end the same way.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns true if any cell has SelectingAll set when selectAll is true, or Selecting set when
    /// it is false; an empty grid gives false.
    /// </summary>
    public bool IsSelecting(bool selectAll)
    {
      bool found = false;
      for (int i = 0; i < rows.Count; i++)
      {
        for (int j = 0; j < columns.Count; j++)
        {
          if (selectAll)
          {
            if (this[i, j].SelectingAll)
            {
              found = true;
              // The break leaves only the inner column loop, so the outer loop keeps scanning
              // rows, but found stays true and the result is unchanged.
              break;
            }
          }
          else if (this[i, j].Selecting)
          {
            found = true;
            break;
          }
        }
      }
      GC.KeepAlive(this);
      return found;
    }

    /// <summary>
    /// Resets both Selecting and SelectingTmp on every cell; SelectingAll is not touched here.
    /// </summary>
    public void ClearSelecting()
    {
      for (int i = 0; i < rows.Count; i++)
      {
        for (int j = 0; j < columns.Count; j++)
        {
          this[i, j].Selecting = false;
          this[i, j].SelectingTmp = false;
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Resets only SelectingTmp and leaves Selecting as it is, unlike ClearSelecting.
    /// </summary>
    public void ClearSelectingTmp()
    {
      for (int i = 0; i < rows.Count; i++)
      {
        for (int j = 0; j < columns.Count; j++)
        {
          this[i, j].SelectingTmp = false;
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Decides whether the chart cell at address may be edited. It returns true when there is no
    /// workbook or no data link, and false for a multi-row link or when no range is displayed.
    /// Otherwise it returns true only if some property mapped in a cell range containing the cell
    /// passes CanEditPropertyCell, or the board secondary-info check succeeds.
    /// </summary>
    public bool CanEdit(Database database, ChartCellAddress address)
    {
      if (workBook == null)
      {
        return true;
      }
      if (dataLinkSetting != null)
      {
        if (dataLinkSetting.Type == DataLinkSetting.TypeFlag.MultiRows)
        {
          GC.KeepAlive(this);
          return false;
        }
        // Key property IDs are collected so that key properties are never offered for editing
        // below.
        StringCollection my_col = new StringCollection();
        my_col.AddRange(dataLinkSetting.RebroSearch.KeyPropertyIDs.ToArray());
        bool isDirLeftRight = dataLinkSetting.ExcelSetting.IsDirLeftRight;
        DataLinkCellAddress dataLinkCellAddress = GetDataLinkCellAddress(address);
        // A null address means no displayed workbook range, so nothing maps to the cell.
        if (dataLinkCellAddress == null)
        {
          GC.KeepAlive(this);
          return false;
        }
        for (int i = 0; i < dataLinkSetting.ExcelSetting.CellRange.Count; i++)
        {
          // Only ranges that contain the workbook address are checked; several may, and they are
          // tried in order.
          if (!dataLinkSetting.ExcelSetting.CellRange.GetRange(i).Contains(dataLinkCellAddress))
          {
            continue;
          }
          Dictionary<string, DataLinkCellAddress> attrItemsInRange = dataLinkSetting.ExcelSetting.GetAttrItemsInRange(i);
          // A containing range with no mapped attributes ends the range search, leaving the
          // decision to the board check below.
          if (attrItemsInRange.Count == 0)
          {
            break;
          }
          bool anyEditable = false;
          foreach (string current in attrItemsInRange.Keys)
          {
            // A property is skipped if it is a key, or if neither the chart rules nor the board
            // rules list it as editable.
            if (my_col.Contains(current) || (!Chart.IsEditablePropertyID(current) && !Chart.IsEditableElBoardPropertyID(current)))
            {
              continue;
            }
            anyEditable = true;
            if (CanEditPropertyCell(database, current, attrItemsInRange[current], address, isDirLeftRight))
            {
              return true;
            }
          }
          // If a containing range offers no editable property at all, later ranges are not tried.
          // If it had some but none passed, the search goes on to the next range.
          if (!anyEditable)
          {
            break;
          }
        }
        // The board secondary-info check is the last chance and runs only when the Excel setting
        // has a board link.
        if (dataLinkSetting.ExcelSetting.ElBoardLink != null && CanEditElboardManagementSecondaryInfo(database, dataLinkCellAddress))
        {
          return true;
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Maps a workbook cell to the chart cell by subtracting the left-top cell of the displayed
    /// range. Example: left-top row 5, column 2 and workbook row 7, column 3 give this[2, 1]. A
    /// sheet other than the displayed one gives null.
    /// </summary>
    public ChartCell GetCellByWorkBookAddress(string sheetName, int row, int column)
    {
      if (displayWorkBookRange.SheetName != sheetName)
      {
        GC.KeepAlive(this);
        return null;
      }
      int column2 = column - displayWorkBookRange.LeftTopCell.Column;
      ChartCell result = this[row - displayWorkBookRange.LeftTopCell.Row, column2];
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// Overload that unpacks the sheet, row and column of addr.
    /// </summary>
    public ChartCell GetCellByWorkBookAddress(DataLinkCellAddress addr)
    {
      return GetCellByWorkBookAddress(addr.SheetName, addr.Row, addr.Column);
    }

    /// <summary>
    /// Inverse of GetCellByWorkBookAddress: it adds the left-top offset to the chart indexes.
    /// Example: chart row 2, column 1 with left-top row 5, column 2 give workbook row 7, column 3.
    /// The result is null when no range is displayed.
    /// </summary>
    public DataLinkCellAddress GetDataLinkCellAddress(ChartCellAddress address)
    {
      if (displayWorkBookRange == null)
      {
        return null;
      }
      DataLinkCellAddress result = new DataLinkCellAddress
      {
        SheetName = displayWorkBookRange.SheetName,
        Row = address.RowIndex + displayWorkBookRange.LeftTopCell.Row,
        Column = address.ColumnIndex + displayWorkBookRange.LeftTopCell.Column
      };
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// Several dash styles share a pen pattern number: the three plain Valvavan styles all give 29
    /// and both dash styles give 2. Any style not listed falls back to 1, the same as Solid.
    /// </summary>
    public static short GetPenPatternNoByExcel(LineDashStyle lineStyle)
    {
      switch (lineStyle)
      {
        case LineDashStyle.Solid:
          return 1;
        case LineDashStyle.SquareValvavan:
        case LineDashStyle.RoundValvavan:
        case LineDashStyle.SystemValvavan:
          return 29;
        case LineDashStyle.Dash:
        case LineDashStyle.SystemDash:
          return 2;
        case LineDashStyle.DashValvavan:
        case LineDashStyle.SystemDashValvavan:
          return 26;
        case LineDashStyle.DashValvavanValvavan:
          return 28;
        case LineDashStyle.LongDash:
          return 3;
        case LineDashStyle.LongDashValvavan:
          return 27;
        case LineDashStyle.LongDashValvavanValvavan:
          return 13;
        default:
          return 1;
      }
    }

    /// <summary>
    /// Maps a SpreadsheetGear LineStyle by its numeric value. Values 0 and 5, and any value not
    /// listed, leave the result at -1, which the LineDashStyle overload never returns, while 6 and
    /// 7 both give 1.
    /// </summary>
    public static short GetPenPatternNoByExcel(LineStyle lineStyle)
    {
      short result = -1;
      switch (lineStyle)
      {
        case (LineStyle)0:
          result = -1;
          break;
        case (LineStyle)1:
          result = 28;
          break;
        case (LineStyle)2:
          result = 26;
          break;
        case (LineStyle)3:
          result = 29;
          break;
        case (LineStyle)4:
          result = 2;
          break;
        case (LineStyle)5:
          break;
        case (LineStyle)6:
        case (LineStyle)7:
          result = 1;
          break;
      }
      return result;
    }

    /// <summary>
    /// The switch is on penPatternNo - 2. For example, pattern 2 gives Dash and pattern 26 gives
    /// DashValvavan. Unlisted patterns, 1 and 22 give Solid. Patterns from GetPenPatternNoByExcel do not
    /// all map back to the same style. For example, 28 gives LongDashValvavanValvavan and 29 gives SquareValvavan.
    /// </summary>
    public static LineDashStyle GetLineDashStyleByPenPattern(short penPatternNo)
    {
      LineDashStyle result = LineDashStyle.Solid;
      // penPatternNo - 2 is computed as an int, so 0, 1 and negative numbers reach no case and
      // keep Solid. Round trips through GetPenPatternNoByExcel(LineDashStyle) return the same
      // style for Dash (2), LongDash (3), DashValvavan (26), LongDashValvavan (27),
      // LongDashValvavanValvavan (13) and SquareValvavan (29). RoundValvavan and SystemValvavan
      // come back as SquareValvavan, and SystemDash as Dash.
      switch (penPatternNo - 2)
      {
        case 0:
        case 19:
          result = LineDashStyle.Dash;
          break;
        case 1:
          result = LineDashStyle.LongDash;
          break;
        case 2:
        case 21:
        case 22:
        case 23:
        case 27:
          result = LineDashStyle.SquareValvavan;
          break;
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 25:
          result = LineDashStyle.LongDashValvavan;
          break;
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 17:
        case 18:
        case 26:
          result = LineDashStyle.LongDashValvavanValvavan;
          break;
        case 20:
          break;
        case 24:
          result = LineDashStyle.DashValvavan;
          break;
      }
      return result;
    }

    /// <summary>
    /// Looks for a nonzero scale in order: first the surface's BaseScaleOfCG, then the
    /// application's shading setting. On success it writes scale and returns true; otherwise scale
    /// keeps the caller's value and the result is false. A null surface skips straight to the
    /// application setting.
    /// </summary>
    public static bool TryGetShadingScale(ShadingDrawingSurface shadingDrawingSurface, ref double scale)
    {
      if (shadingDrawingSurface != null)
      {
        double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
        if (baseScaleOfCG != 0.0)
        {
          scale = baseScaleOfCG;
          return true;
        }
      }
      if (ValleLia.Application.ShadingSettings != null && ValleLia.Application.ShadingSettings.Scale != 0.0)
      {
        scale = ValleLia.Application.ShadingSettings.Scale;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Lists, without duplicates, the sheets of the link's cell ranges that hold linked data. The
    /// list is empty when there is no data link or no workbook.
    /// </summary>
    public List<string> GetDataLinkUsedSheetNames()
    {
      List<string> list = new List<string>();
      if (dataLinkSetting != null && workBook != null)
      {
        string keyPropertyID = dataLinkSetting.RebroSearch.KeyPropertyID;
        StringCollection stringCollection;
        // When the key property is mapped, only its cell is read per range; otherwise every mapped
        // property is tried until one cell has text.
        if (dataLinkSetting.ExcelSetting.ContainsAttrItem(keyPropertyID))
        {
          stringCollection = new StringCollection
          {
            keyPropertyID
          };
        }
        else
        {
          stringCollection = dataLinkSetting.ExcelSetting.GetPropertyIDs();
        }
        for (int i = 0; i < dataLinkSetting.ExcelSetting.CellRange.Count; i++)
        {
          DataLinkCellRange range = dataLinkSetting.ExcelSetting.CellRange.GetRange(i);
          if (!list.Contains(range.SheetName))
          {
            string text = "";
            // Any exception while locating or reading the cells skips this range, but a later
            // range on the same sheet can still add its sheet.
            try
            {
              foreach (string item in stringCollection)
              {
                DataLinkCellAddress attrItemInRange = dataLinkSetting.ExcelSetting.GetAttrItemInRange(i, item);
                int column = attrItemInRange.Column;
                int row = attrItemInRange.Row;
                string sheetName = attrItemInRange.SheetName;
                text = workBook.Worksheets[sheetName].Cells[row, column].Text;
                if (!string.IsNullOrEmpty(text))
                {
                  break;
                }
              }
            }
            catch (Exception)
            {
              continue;
            }
            // A range whose probed cells are all empty still counts when the link has a board link
            // and some board entry for this range index is flagged Continue.
            if (string.IsNullOrEmpty(text))
            {
              if (dataLinkSetting.ExcelSetting.ElBoardLink != null)
              {
                foreach (ChartDataLinkElBoardsInfo elBoardsInfo in ElBoardsInfoList)
                {
                  if (elBoardsInfo.CellRangeIndex == i && elBoardsInfo.Continue)
                  {
                    list.Add(range.SheetName);
                    break;
                  }
                }
              }
            }
            else
            {
              list.Add(range.SheetName);
            }
          }
        }
        GC.KeepAlive(this);
        return list;
      }
      return list;
    }

    /// <summary>
    /// Lists every sheet named by the link's cell ranges, whether or not they hold data. It reads
    /// dataLinkSetting directly, so a data link has to be set before calling it.
    /// </summary>
    public List<string> GetDataLinkSheetNames()
    {
      List<string> sheetNames = dataLinkSetting.ExcelSetting.CellRange.GetSheetNames();
      GC.KeepAlive(this);
      return sheetNames;
    }

    /// <summary>
    /// Converts a row of a cell range into a board-relative row by scanning ElBoardsInfoList in
    /// order, and returns null when no entry accounts for the row. A row inside an entry is
    /// reported against that entry. A row in the gap after an entry of the same range, before the
    /// next entry begins, is reported against the earlier entry with StartRow false, and rows after
    /// the last entry match neither case.
    /// </summary>
    public ChartDataLinkBoardData ChangeToElBoardRow(int cellRangeIndex, int rangeRowCount, int rowIndex)
    {
      ChartDataLinkElBoardsInfo chartDataLinkElBoardsInfo = null;
      // chainRows holds the rows accumulated along a chain of entries flagged Continue. A non-continuing
      // entry restarts the count with its own rows.
      int chainRows = 0;
      int count = ElBoardsInfoList.Count;
      for (int i = 0; i < count; i++)
      {
        ChartDataLinkElBoardsInfo chartDataLinkElBoardsInfo2 = ElBoardsInfoList[i];
        // Example: an entry that does not continue another, with StartRow 4, turns rowIndex 6 into
        // RowIndex 2 with StartRow false, and rowIndex 4 into RowIndex 0 with StartRow true.
        if (chartDataLinkElBoardsInfo2.InRange(cellRangeIndex, rowIndex))
        {
          ChartDataLinkBoardData result = new ChartDataLinkBoardData
          {
            ParentMainLineID = (int)chartDataLinkElBoardsInfo2.ParentMainLineID,
            StartRow = (chartDataLinkElBoardsInfo2.StartRow == rowIndex)
          };
          // For an entry continuing the one before it, the row is offset by chainRows, the rows
          // accumulated along the chain so far, rather than by its own StartRow.
          if (chartDataLinkElBoardsInfo != null && chartDataLinkElBoardsInfo2.Continue)
          {
            result.RowIndex = chainRows + rowIndex;
          }
          else
          {
            result.RowIndex = rowIndex - chartDataLinkElBoardsInfo2.StartRow;
          }
          GC.KeepAlive(this);
          return result;
        }
        // The gap case needs all of these: the previous entry is in the same range and ends at or
        // before rowIndex, rowIndex is below rangeRowCount, and the current entry is in another
        // range or starts after rowIndex. Example: a non-continuing previous entry with StartRow 2
        // and 3 rows, a current entry starting at 8, and rowIndex 6 give RowIndex 6 - 2 = 4 under
        // the previous entry's parent main line.
        if (chartDataLinkElBoardsInfo != null && chartDataLinkElBoardsInfo.CellRangeIndex == cellRangeIndex && ((chartDataLinkElBoardsInfo2.CellRangeIndex != cellRangeIndex || chartDataLinkElBoardsInfo2.StartRow > rowIndex) && chartDataLinkElBoardsInfo.Rows + chartDataLinkElBoardsInfo.StartRow <= rowIndex && rowIndex < rangeRowCount))
        {
          if (chartDataLinkElBoardsInfo.Continue)
          {
            // For a continuing previous entry, the rows of the entries before it are added,
            // walking back from i - 2 and stopping after the first entry that is not flagged
            // Continue.
            for (int earlierIndex = i - 2; earlierIndex >= 0; earlierIndex--)
            {
              rowIndex += ElBoardsInfoList[earlierIndex].Rows;
              if (!ElBoardsInfoList[earlierIndex].Continue)
              {
                break;
              }
            }
          }
          else
          {
            rowIndex -= chartDataLinkElBoardsInfo.StartRow;
          }
          ChartDataLinkBoardData result2 = new ChartDataLinkBoardData
          {
            RowIndex = rowIndex,
            ParentMainLineID = (int)chartDataLinkElBoardsInfo.ParentMainLineID,
            StartRow = false
          };
          GC.KeepAlive(this);
          return result2;
        }
        // chainRows is updated only after an entry failed both tests, so it never includes the
        // entry being matched.
        if (chartDataLinkElBoardsInfo2.Continue)
        {
          chainRows += chartDataLinkElBoardsInfo2.Rows;
        }
        else
        {
          chainRows = chartDataLinkElBoardsInfo2.Rows;
        }
        chartDataLinkElBoardsInfo = chartDataLinkElBoardsInfo2;
      }
      return null;
    }

    /// <summary>
    /// Builds a map from each key of ElBoardInCellRangeDic whose inner dictionary has an entry for
    /// rangeIndex to the board IDs in that entry. The IDs follow the order in which the database
    /// lists the board items of elBoardClassificationID, IDs the database does not list are
    /// dropped, and keys without rangeIndex are left out.
    /// </summary>
    public Dictionary<uint, List<uint>> GetDataLinkElBoapelreBex(Database database, int rangeIndex, bool ignoreStep)
    {
      UInt32CollectionDictionary elBoardInCellRangeWork = new UInt32CollectionDictionary();
      foreach (uint current in ElBoardInCellRangeDic.Keys)
      {
        UInt32CollectionDictionary uInt32CollectionDictionary = ElBoardInCellRangeDic[current];
        // Removals below are made through the Clone, while the sets of IDs already seen are read
        // from the original dictionary.
        UInt32CollectionDictionary uInt32CollectionDictionary2 = uInt32CollectionDictionary.Clone();
        if (ignoreStep)
        {
          // With ignoreStep, inner keys are visited in ascending order and each ID is kept only
          // under the lowest key that holds it. Example: key 0 holding {5, 7} and key 1 holding
          // {7, 9} leave key 1 with {9}.
          List<uint> list = new List<uint>(uInt32CollectionDictionary2.Keys);
          list.Sort();
          HashSet<uint> hashSet = new HashSet<uint>();
          foreach (uint item in list)
          {
            HashSet<uint> other = new HashSet<uint>(hashSet);
            other.IntersectWith(uInt32CollectionDictionary[item]);
            foreach (uint item2 in other)
            {
              uInt32CollectionDictionary2[item].Remove(item2);
            }
            hashSet.UnionWith(uInt32CollectionDictionary[item]);
          }
        }
        if (uInt32CollectionDictionary2.ContainsKey((uint)rangeIndex))
        {
          elBoardInCellRangeWork.Add(current, uInt32CollectionDictionary2[(uint)rangeIndex]);
        }
      }
      Dictionary<uint, List<uint>> dictionary = new Dictionary<uint, List<uint>>();
      using (Dictionary<uint, UInt32Collection>.KeyCollection.Enumerator enumerator2 = elBoardInCellRangeWork.Keys.GetEnumerator())
      {
        while (enumerator2.MoveNext())
        {
          uint current2 = enumerator2.Current;
          dictionary[current2] = new List<uint>();
          // Looping over the database's board items rather than the collected IDs sets the output
          // order and drops IDs that have no board item.
          foreach (ElectricBoardManagementInfoBoardItem boardItem in database.ElectricBoardManagementInfo.get_BoardItems(elBoardClassificationID))
          {
            uint id = boardItem.ID;
            if (elBoardInCellRangeWork[current2].Contains(id))
            {
              uint id2 = boardItem.ID;
              dictionary[current2].Add(id2);
            }
          }
        }
      }
      GC.KeepAlive(this);
      return dictionary;
    }
  }
}
