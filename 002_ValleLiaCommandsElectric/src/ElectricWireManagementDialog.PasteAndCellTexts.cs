/*
 * Handles pasting copied cells into the dialog's two grids, and provides the lookups and text
 * formatting that turn IDs, keys, points and routes into cell strings. PasteCell reads the copied
 * rectangle kept in the copyArea fields and checks it against the selection of the grid that
 * MainLineMode picks. It then writes each copied column through the matching per-column setter and
 * redraws every target row. The ClearCopy overloads reset those fields to -1, which PasteCell
 * reads as nothing copied. The Get...Name and Get...Text helpers return an empty string for null
 * or missing input, and the Find... helpers match names exactly and return null when nothing
 * matches.
 */
namespace ValleLia.Commands.Electric {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Windows.Forms;
  using static ValleLia.Application;
  using ValleLia.Drawing;
  using ValleLia.Entities.Facility;
  using ValleLia.Forms.Controls;
  using ValleLia.Math;
  using ValleLia.Tools;

  public partial class ElectricWireManagementDialog : Form {

    #region Private Method

    /// <summary>
    /// Pastes the remembered copy area into the current grid selection, reading source values from
    /// the display rows and writing them through the per-column setters. It returns without writing
    /// anything when there is no copy, the selection is empty, the columns are not compatible, or
    /// the target would run past the last grid row.
    /// </summary>
    private void PasteCell() {

      // -1 is the sentinel that ClearCopy stores, so a cleared or never-made copy makes paste a
      // no-op.
      if(this.copyAreaRowIndex == -1) {
        return;
      }

      // The same MainLineMode flag picks the grid here, the display-row list and setters below,
      // and the redraw call at the end, so all of them must agree on one grid.
      DataGridViewSelectedArea selectedArea = this.MainLineMode ? this.mainLineDataGridView.SelectedArea : this.wireDataGridView.SelectedArea;
      if(!selectedArea.IsEmpty) {

        var copyColumnIndex = this.copyAreaColumnIndex;
        var copyColumnCount = this.copyAreaColumnCount;

        var copyRowIndex = this.copyAreaRowIndex;
        var copyRowCount = this.copyAreaRowCount;

        var pasteColumnIndex = selectedArea.ColumnIndex;
        var pasteColumnCount = selectedArea.ColumnCount;

        var pasteRowIndex = selectedArea.RowIndex;
        var pasteRowCount = selectedArea.RowCount;

        // A paste into a different column is accepted only as a one-column copy into a one-column
        // selection where both columns are start/end location columns; every other column mismatch
        // is rejected.
        if(copyColumnIndex != pasteColumnIndex) {

          if(copyColumnCount == 1 && pasteColumnCount == 1) {
            if(this.MainLineMode) {
              // Main-line grid: only columns 12 and 13 may be swapped this way, in either
              // direction.
              if(this.copyAreaColumnIndex != 12 && this.copyAreaColumnIndex != 13) return;
              if(pasteColumnIndex != 12 && pasteColumnIndex != 13) return;
            }
            else {
              // Wire grid: the equivalent start/end pair is columns 7 and 8.
              if(this.copyAreaColumnIndex!= 7 && this.copyAreaColumnIndex != 8)
                return;
              if(pasteColumnIndex != 7 && pasteColumnIndex != 8)
                return;
            }
          }
          else {
            // Multi-column copies must start in the same column as the selection.
            GC.KeepAlive(this);
            return;
          }
        }


        // 実際に指定する貼り付け行数
        // 選択範囲が一つであれば 貼り付け行数はコピーした数
        if(pasteRowCount == 1) {
          // A single selected row expands to the copied height, e.g. copying rows 2..4 and
          // selecting only row 6 pastes into rows 6..8.
          pasteRowCount = copyRowCount;
        }

        // 貼り付け領域の終端行
        int pasteR = pasteRowCount + pasteRowIndex;
        // 列数、行数が管理情報につまった余白を超えている場合、
        if(this.MainLineMode) {
          // pasteR is exclusive, so with 10 grid rows, pasting 3 rows at row 8 gives pasteR 11 >
          // 10 and the whole paste is abandoned before any row is changed.
          if(pasteR > this.mainLineDataGridView.RowCount) {
            GC.KeepAlive(this);
            return;
          }
        }
        else {
          if(pasteR > this.wireDataGridView.RowCount) {
            GC.KeepAlive(this);
            return;
          }
        }

        // Holds the copied column; cases 12/13 and 7/8 compare it with the paste column to tell a
        // same-column paste from a start-to-end or end-to-start transfer.
        long selectStartColumnIndex = copyColumnIndex;
        long selectEndColumnIndex = pasteColumnIndex;

        // Rows are pasted bottom-up when the target starts below the copied rows, so a copied row
        // that is also a target row is read before it is overwritten.
        int[] pasteOrder = new int[pasteRowCount];
        // Example: copying rows 2..4 to row 3 gives pasteOrder {2,1,0}, so target rows 5, 4, 3
        // read source rows 4, 3, 2, and source row 4 is read before it is overwritten as a target.
        for(int n = 0; n < pasteRowCount; n++) {
          pasteOrder[n] = pasteRowIndex > copyRowIndex ? pasteRowCount - 1 - n : n;
        }

        if(this.MainLineMode) {
          // The loop runs over the copied columns, not the selected ones, so a multi-column copy
          // writes all of its columns even when only one target column is selected.
          for(int columnIndex = copyColumnIndex; columnIndex < copyColumnIndex + copyColumnCount; columnIndex++) {
            switch(columnIndex) {

              case 4: { // 分岐番号
                foreach(int i in pasteOrder) {
                  // i % copyRowCount + copyRowIndex repeats the copied block over a taller
                  // selection: copying 2 rows from row 5 into 5 selected rows reads sources 5, 6,
                  // 5, 6, 5.
                  this.SetMainLineBranchNumber(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.Number, false);
                }
              }
              break;  // 分岐番号

              // A draft layer on the source row takes precedence; only when it is null is the
              // stored layer ID pasted.
              case 7: {   // レイヤ（分岐）
                foreach(int i in pasteOrder) {
                  MainLineRow row = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                  Layer layer = row.DraftLayer;
                  if(layer != null) {
                    this.SetMainLineDraftLayer(pasteRowIndex + i, layer, false);
                  }
                  else {
                    this.SetMainLineLayer(pasteRowIndex + i, row.MainLineManagementInfoBranchItem.LayerID, false);
                  }
                }
              }
              break;  // レイヤ

              case 8: {   // 材料（分岐）
                foreach(int i in pasteOrder) {
                  this.SetMainLineMaterial(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.Material, false);
                }
              }
              break;  // 材料

              case 9: {   // 大きさ（分岐）
                foreach(int i in pasteOrder) {
                  this.SetMainLineSize(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.Size, false);
                }
              }
              break;  // 大きさ

              case 10: {   // 管種（分岐）
                foreach(int i in pasteOrder) {
                  this.SetMainLinePipe(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.Pipe, false);
                }
              }
              break;  // 管種

              // Only the first route's construction ID is copied; a source with no routes pastes
              // 0.
              case 11: {  // 施工区分（分岐）
                foreach(int i in pasteOrder) {
                  MainLineRow row = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                  if(row.MainLineManagementInfoBranchItem.Routes.Count >= 1) {
                    this.SetMainLineConstructDivision(pasteRowIndex + i, row.MainLineManagementInfoBranchItem.Routes[0].ConstructionID, false);
                  }
                  else {
                    this.SetMainLineConstructDivision(pasteRowIndex + i, 0, false);
                  }
                }
              }
              break;  // 施工区分

              case 12: {  // 始端箇所（分岐）
                // Same-column paste: a source with a nonzero start entity ID pastes its entity
                // key, otherwise its start point.
                if(pasteColumnIndex == selectStartColumnIndex) {
                  foreach(int i in pasteOrder) {
                    var rows = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                    if(rows.MainLineManagementInfoBranchItem.StartEntityID != 0) {
                      this.SetMainLineStartEntity(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.StartEntityKey, false);
                    }
                    else {
                      this.SetMainLineStartPoint(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.StartPoint, false);
                    }
                  }
                }
                else {
                  // Start column pasted into the end column: the source's start entity or point
                  // becomes the target's end.
                  foreach(int i in pasteOrder) {
                    var rows = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                    if(rows.MainLineManagementInfoBranchItem.StartEntityID != 0) {
                      this.SetMainLineEndEntity(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.StartEntityKey, false);
                    }
                    else {
                      this.SetMainLineEndPoint(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.StartPoint, false);
                    }
                  }
                }
              }
              break;  // 始端箇所（分岐）

              case 13: {   // 終端箇所（分岐）
                if(pasteColumnIndex == selectStartColumnIndex) {
                  foreach(int i in pasteOrder) {
                    var rows = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                    if(rows.MainLineManagementInfoBranchItem.EndEntityID != 0) {
                      this.SetMainLineEndEntity(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.EndEntityKey, false);
                    }
                    else {
                      this.SetMainLineEndPoint(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.EndPoint, false);
                    }
                  }
                }
                else {
                  // End column pasted into the start column: the source's end entity or point
                  // becomes the target's start.
                  foreach(int i in pasteOrder) {
                    var rows = this.mainLineDisplayRows[i % copyRowCount + copyRowIndex];
                    if(rows.MainLineManagementInfoBranchItem.EndEntityID != 0) {
                      this.SetMainLineStartEntity(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.EndEntityKey, false);
                    }
                    else {
                      this.SetMainLineStartPoint(pasteRowIndex + i, rows.MainLineManagementInfoBranchItem.EndPoint, false);
                    }
                  }
                }
              }
              break;  // 終端箇所（分岐）

              // Routes are not set through a setter: the route list is copied straight into the
              // target row's branch item, then the cell text is rebuilt from the result with
              // GetRoutesText.
              case 14: {   // 経由箇所（分岐）
                foreach(int i in pasteOrder) {
                  int rowIndex = i % copyRowCount;
                  MainLineRow sourceRow = this.mainLineDisplayRows[rowIndex + copyRowIndex];
                  MainLineRow pasteRow = this.mainLineDisplayRows[i + pasteRowIndex];
                  pasteRow.MainLineManagementInfoBranchItem.CopyRoutes(sourceRow.MainLineManagementInfoBranchItem);
                  this.SetDataGridViewCellValue(mainLineDataGridView, 14, i + pasteRowIndex, this.GetRoutesText(pasteRow.MainLineManagementInfoBranchItem));
                }
              }
              break;  // 経由箇所（分岐）

              case 15: {   // 余長（分岐）
                foreach(int i in pasteOrder) {
                  this.SetMainLineExtraLength(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.ExtraLengthExpression, false);
                }
              }
              break;  // 余長

              case 19: {   // 備考（分岐）
                foreach(int i in pasteOrder) {
                  this.SetMainLineRemark(pasteRowIndex + i, this.mainLineDisplayRows[i % copyRowCount + copyRowIndex].MainLineManagementInfoBranchItem.Remark, false);
                }
              }
              break;  // 備考（分岐）

              // Columns without a case, such as display-only ones, are skipped silently even when
              // they are inside the copied range.
              default:
              break;
            }
          }
          // 入力された値を再描画する
          for(int i = pasteRowIndex; i < pasteR; i++) {
            // Redraw runs once per target row after all columns are written, covering rows
            // pasteRowIndex through pasteR - 1.
            this.UpdatedMainLine(i);
          }
        }
        else {
          for(int columnIndex = copyColumnIndex; columnIndex < copyColumnIndex + copyColumnCount; columnIndex++) {
            switch(columnIndex) {

              case 0: {  // 親盤
                foreach(int i in pasteOrder) {
                  // The wire branch repeats the main-line scheme with the wire grid's column
                  // numbers and the WireManagementInfo of each row.
                  WireRow wr = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                  this.SetWireElBoard(pasteRowIndex + i, wr.WireManagementInfo.ParentBoardName, false);
                }
              }
              break; // 親盤

              case 1: {   // 配置階
                foreach(int i in pasteOrder) {
                  this.SetWireFloor(pasteRowIndex + i, this.wireDisplayRows[i % copyRowCount + copyRowIndex].WireManagementInfo.BaseFloorName, false);
                }
              }
              break;  // 配置階

              case 2: {   // 回路種類
                foreach(int i in pasteOrder) {
                  this.SetWireCType(pasteRowIndex + i, this.wireDisplayRows[i % copyRowCount + copyRowIndex].WireManagementInfo.CircuitType, false);
                }
              }
              break;  // 回路種類

              case 3: {    // 回路番号
                foreach(int i in pasteOrder) {
                  this.SetWireCNumber(pasteRowIndex + i, this.wireDisplayRows[i % copyRowCount + copyRowIndex].WireManagementInfo.CircuitNumber, false);
                }
              }
              break; // 回路番号

              case 4: {   // レイヤ
                foreach(int i in pasteOrder) {
                  WireRow row = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                  // As in the main-line grid, a draft layer wins over the stored layer ID.
                  Layer layer = row.DraftLayer;
                  if(layer != null) {
                    this.SetWireDraftLayer(pasteRowIndex + i, layer, false);
                  }
                  else {
                    this.SetWireLayer(pasteRowIndex + i, row.WireManagementInfo.LayerID, false);
                  }
                }
              }
              break;  // レイヤ

              case 5: {    // 材料
                foreach(int i in pasteOrder) {
                  WireRow row = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                  // A nonzero article mark ID is pasted as an article mark; otherwise the plain
                  // material ID is pasted.
                  if(row.WireManagementInfo.ArticleMarkID != 0) {
                    this.SetWireArticleMark(pasteRowIndex + i, row.WireManagementInfo.ArticleMarkID, false);
                  }
                  else {
                    this.SetWireMaterial(pasteRowIndex + i, row.WireManagementInfo.MaterialID, false);
                  }
                }
              }
              break; // 材料

              case 6: {  // 施工区分
                foreach(int i in pasteOrder) {
                  WireRow row = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                  // Takes the construction ID of the first route, or 0 when the source has no
                  // routes.
                  if(row.WireManagementInfo.Routes.Count >= 1) {
                    this.SetWireConstructDivision(pasteRowIndex + i, row.WireManagementInfo.Routes[0].ConstructionID, false);
                  }
                  else {
                    this.SetWireConstructDivision(pasteRowIndex + i, 0, false);
                  }
                }
              }
              break;  // 施工区分

              case 7: {   // 始端箇所
                if(pasteColumnIndex == selectStartColumnIndex) {
                  foreach(int i in pasteOrder) {
                    var wirerow = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                    if(wirerow.WireManagementInfo.StartEntityID != 0) {
                      this.SetWireStartEntity(pasteRowIndex + i, wirerow.WireManagementInfo.StartEntityKey, false);
                    }
                    else {
                      this.SetWireStartPoint(pasteRowIndex + i, wirerow.WireManagementInfo.StartPoint, false);
                    }
                  }
                }
                else {
                  // Start column pasted into the end column: the source's start entity or point is
                  // written as the target's end.
                  foreach(int i in pasteOrder) {
                    var wirerow = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                    if(wirerow.WireManagementInfo.StartEntityID != 0) {
                      this.SetWireEndEntity(pasteRowIndex + i, wirerow.WireManagementInfo.StartEntityKey, false);
                    }
                    else {
                      this.SetWireEndPoint(pasteRowIndex + i, wirerow.WireManagementInfo.StartPoint, false);
                    }
                  }
                }
              }
              break; // 始端箇所

              case 8: {   // 終端箇所
                if(pasteColumnIndex == selectStartColumnIndex) {
                  foreach(int i in pasteOrder) {
                    var wirerow = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                    if(wirerow.WireManagementInfo.EndEntityID != 0) {
                      this.SetWireEndEntity(pasteRowIndex + i, wirerow.WireManagementInfo.EndEntityKey, false);
                    }
                    else {
                      this.SetWireEndPoint(pasteRowIndex + i, wirerow.WireManagementInfo.EndPoint, false);
                    }
                  }
                }
                else {
                  // End column pasted into the start column: the source's end entity or point is
                  // written as the target's start.
                  foreach(int i in pasteOrder) {
                    var wirerow = this.wireDisplayRows[i % copyRowCount + copyRowIndex];
                    if(wirerow.WireManagementInfo.EndEntityID != 0) {
                      this.SetWireStartEntity(pasteRowIndex + i, wirerow.WireManagementInfo.EndEntityKey, false);
                    }
                    else {
                      this.SetWireStartPoint(pasteRowIndex + i, wirerow.WireManagementInfo.EndPoint, false);
                    }
                  }
                }
              }
              break;  // 終端箇所

              case 9: {   // 経路箇所
                foreach(int i in pasteOrder) {
                  int rowIndex = i % copyRowCount;
                  WireRow sourceRow = this.wireDisplayRows[rowIndex + copyRowIndex];
                  // The target row object is changed directly by CopyRoutes, and its cell text is
                  // then rebuilt from the copied routes.
                  WireRow pasteRow = this.wireDisplayRows[i + pasteRowIndex];
                  pasteRow.WireManagementInfo.CopyRoutes(sourceRow.WireManagementInfo);
                  this.SetDataGridViewCellValue(wireDataGridView, 9, i + pasteRowIndex, this.GetRoutesText(pasteRow.WireManagementInfo));
                }
              }
              break;  // 経路箇所

              case 10: {   // 余長
                foreach(int i in pasteOrder) {
                  this.SetWireExtraLength(pasteRowIndex + i, this.wireDisplayRows[i % copyRowCount + copyRowIndex].WireManagementInfo.ExtraLengthExpression, false);
                }
              }
              break;  // 余長

              case 12: {   // 備考
                foreach(int i in pasteOrder) {
                  this.SetWireRemark(pasteRowIndex + i, this.wireDisplayRows[i % copyRowCount + copyRowIndex].WireManagementInfo.Remark, false);
                }
              }
              break;  // 備考

              default:
              break;
            }
          }
          // 入力された値を再描画する
          for(int i = pasteRowIndex; i < pasteR; i++) {
            // Redraws every wire row in the pasted range once all columns are written.
            this.UpdatedWireRow(i);
          }

        }

      }// !IsEmpty

    }// PasteCell

    /// <summary>
    /// Forgets the copy when the given cell lies inside the copied rectangle, so a later paste
    /// cannot read values from a cell that has since changed.
    /// </summary>
    private void ClearCopy(int columnIndex, int rowIndex) {

      // copyAreaRowCount is -1 only after ClearCopy, so an empty copy is never tested.
      if(this.copyAreaRowCount != -1) {
        int col = this.copyAreaColumnIndex;
        // Bounds are half-open: with a copy at column 7 spanning 2 columns, columns 7 and 8 match
        // and column 9 does not.
        if(columnIndex >= col && columnIndex < this.copyAreaColumnCount + col) {
          int row = this.copyAreaRowIndex;
          if(rowIndex >= row && rowIndex < row + this.copyAreaRowCount) {
            this.ClearCopy();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Resets all four copy fields to the -1 sentinel; PasteCell and the cell overload above both
    /// test for it.
    /// </summary>
    private void ClearCopy() {
      this.copyAreaRowIndex = -1;
      this.copyAreaRowCount = -1;
      this.copyAreaColumnIndex = -1;
      this.copyAreaColumnCount = -1;
    }

    /// <summary>
    /// Returns the one selected row, or -1 when no row or more than one distinct row is selected;
    /// several cells in the same row count as one row.
    /// </summary>
    private int GetSelectedRowIndex() {
      int[] indices = this.GetSelectedRowIndices();
      if(indices.Length != 1) {
        return -1;
      }
      return indices[0];
    }

    /// <summary>
    /// Picks the grid from MainLineMode and collects its selected rows as distinct indices in
    /// ascending order.
    /// </summary>
    private int[] GetSelectedRowIndices() {
      if(this.MainLineMode) {
        int[] ary = GetRowIndices(this.mainLineDataGridView.SelectedCells);
        GC.KeepAlive(this);
        return ary;
      }
      else {
        int[] ary = GetRowIndices(this.wireDataGridView.SelectedCells);
        GC.KeepAlive(this);
        return ary;
      }
    }

    /// <summary>
    /// Collapses the selected cells to distinct row indices, sorted ascending; a null or empty
    /// collection gives an empty array.
    /// </summary>
    private int[] GetRowIndices(DataGridViewSelectedCellCollection cells) {
      if(cells != null && cells.Count > 0) {
        HashSet<int> indices = new HashSet<int>();
        foreach(DataGridViewCell cell in cells) {
          // Cells with a negative RowIndex are not in any data row and are left out.
          if(cell.RowIndex >= 0) {
            indices.Add(cell.RowIndex);
          }
        }
        int[] indicesArray = new int[indices.Count];
        indices.CopyTo(indicesArray);
        Array.Sort(indicesArray);
        GC.KeepAlive(this);
        return indicesArray;
      }
      GC.KeepAlive(this);
      return new int[] { };
    }

    /// <summary>
    /// Tests whether sorted indices form one unbroken run: {3,4,5} gives true, {3,5} gives false,
    /// and empty or one-element input gives true.
    /// </summary>
    private bool IsContinuous(int[] indices) {
      for(int i = 1, count = indices.Length; i < count; i++) {
        if(indices[i - 1] != indices[i] - 1) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Edge entities are named by board name when they are electric boards and by AggregateGroup2
    /// otherwise; null gives an empty string.
    /// </summary>
    private string GetEdgeEntityName(FacilityEntity entity) {
      if(entity == null) {
        return "";
      }
      if(entity.IsElBoard()) {
        string text = entity.ElBoardName;
        GC.KeepAlive(this);
        return text;
      }
      else {
        string text = entity.AggregateGroup2;
        GC.KeepAlive(this);
        return text;
      }
    }

    private string GetEdgeEntityName(EntityKey entityKey) {
      // The as cast turns an entity that is missing or is not a FacilityEntity into null, which
      // the overload above turns into an empty string.
      string text = this.GetEdgeEntityName(this.command.Database.FindEntity(entityKey) as FacilityEntity);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Route entities are shown by their Appellation rather than by the board or group name used
    /// for edge entities.
    /// </summary>
    private string GetRouteEntityName(FacilityEntity entity) {
      if(entity == null) {
        return "";
      }
      string text = entity.Appellation;
      GC.KeepAlive(this);
      return text;
    }

    private string GetRouteEntityName(EntityKey entityKey) {
      // Resolves the key through the command's database, and a non-facility or missing entity
      // gives an empty string.
      string text = this.GetRouteEntityName(this.command.Database.FindEntity(entityKey) as FacilityEntity);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Returns the entity's BaseFloor, or an empty string for null.
    /// </summary>
    private string GetEntityFloor(FacilityEntity entity) {
      if(entity == null) {
        return "";
      }
      string text = entity.BaseFloor;
      GC.KeepAlive(this);
      return text;
    }

    private string GetEntityFloor(EntityKey entityKey) {
      // Floor lookup by key follows the same resolve-then-cast path as the name lookups.
      string text = this.GetEntityFloor(this.command.Database.FindEntity(entityKey) as FacilityEntity);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Returns the layer name, or an empty string for a null layer.
    /// </summary>
    private string GetLayerName(Layer layer) {
      if(layer == null) {
        return "";
      }
      return layer.Name;
    }

    private string GetLayerName(uint layerID) {
      // Layer IDs are resolved through the command's layer table before the name is read.
      string text = this.GetLayerName(this.command.Layers.FindLayer(layerID));
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Returns the construction division name, or an empty string for null.
    /// </summary>
    private string GetConstructionDivisionName(ConstructDivisionInfo construction) {
      if(construction == null) {
        return "";
      }
      string text = construction.Name;
      GC.KeepAlive(this);
      return text;
    }

    private string GetConstructionDivisionName(uint constructionID) {
      // Looks the ID up in the construct division settings and returns the name of the matching
      // entry.
      string text = this.GetConstructionDivisionName(this.ConstructDivisionSetting.Infos[constructionID]);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Returns the material name, or an empty string for null.
    /// </summary>
    private string GetMaterialName(WiringMaterialInfo material) {
      if(material == null) {
        return "";
      }
      string text = material.MaterialName;
      GC.KeepAlive(this);
      return text;
    }

    private string GetMaterialName(uint materialID) {
      // Material IDs are looked up among the material candidates of the article mark settings.
      string text = this.GetMaterialName(this.ArticleMarkSetting.MaterialCandidate.FindInfo(materialID));
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Returns the article mark name, or an empty string for null.
    /// </summary>
    private string GetArticleMarkName(ArticleMarkInfo articleMark) {
      if(articleMark == null) {
        return "";
      }
      string text = articleMark.Name;
      GC.KeepAlive(this);
      return text;
    }

    private string GetArticleMarkName(uint articleMarkID) {
      // Looks up the ID in the article mark settings and reads the name of the matching entry.
      string text = this.GetArticleMarkName(this.ArticleMarkSetting.Infos[articleMarkID]);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// A missing point shows as an empty string instead of coordinates.
    /// </summary>
    private string GetPointText(Point? point) {
      if(point != null) {
        string text = this.GetPointText((Point)point);
        GC.KeepAlive(this);
        return text;
      }
      GC.KeepAlive(this);
      return "";
    }

    private string GetPointText(Point point) {
      // Each coordinate is rounded to a whole number with F0, e.g. (1234.6, 0, -5) becomes "(1235
      // , 0 , -5)".
      string text = String.Format("({0:F0} , {1:F0} , {2:F0})", point.X, point.Y, point.Z);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Both ends must be present; if either is null the whole line text is empty.
    /// </summary>
    private string GetLineText(Point? startPoint, Point? endPoint) {
      if(startPoint != null && endPoint != null) {
        string text = this.GetLineText((Point)startPoint, (Point)endPoint);
        GC.KeepAlive(this);
        return text;
      }
      GC.KeepAlive(this);
      return "";
    }

    private string GetLineText(Point startPoint, Point endPoint) {
      string arrow = "-";
      // The result joins two point texts with "-", e.g. "(0 , 0 , 0)-(100 , 0 , 0)".
      string text = this.GetPointText(startPoint) + arrow + this.GetPointText(endPoint);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Builds the route cell text from the wire's odd-indexed route elements, joined by "｜"; a null
    /// wire or one with no routes gives an empty string.
    /// </summary>
    private string GetRoutesText(IVirtualElectricWire virtualWire) {
      if(virtualWire == null) {
        return "";
      }
      else if(virtualWire.RouteCount == 0) {
        GC.KeepAlive(this);
        return "";
      }
      else {
        StringBuilder sb = new StringBuilder();
        // Only indices 1, 3, 5, ... are read, so with RouteCount 5 the text is built from elements
        // 1 and 3 as "A｜B", and with RouteCount 1 the loop never runs and the text is empty.
        for(int i = 1; i < virtualWire.RouteCount; i += 2) {
          IVirtualElectricWireRoute route = virtualWire[i];
          if(i >= 3) {
            sb.Append("｜");
          }
          // A route tied to an entity shows that entity's appellation; a free route shows its
          // start-to-end line text.
          if(route.EntityID != 0) {
            sb.Append(this.GetRouteEntityName(route.EntityKey));
          }
          else {
            Point? start = route.StartPoint;
            Point? end = route.EndPoint;
            sb.Append(this.GetLineText(start, end));
          }
        }
        string text = sb.ToString();
        GC.KeepAlive(this);
        return text;
      }
    }

    /// <summary>
    /// Shows the wire's total length from the document's length calculation, with rightAngle passed
    /// through unchanged; a length that is near zero shows as an empty cell.
    /// </summary>
    private string GetLengthText(IVirtualElectricWire virtualWire, bool rightAngle) {
      if(virtualWire == null) { return ""; }
      double value = command.Document.GetVirtualElectricWireLength(0, virtualWire, rightAngle).Total;
      if(Calc.IsNearZero(value)) {
        GC.KeepAlive(this);
        return "";
      }
      // The total is scaled by 0.001 before formatting with this.format, e.g. 12500 becomes 12.5.
      string text = string.Format(this.format, value * 0.001);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Sums the switchboard-type load capacity with the first flag false and appends "kW"; a failed
    /// sum or a reported error gives an empty string.
    /// </summary>
    private string GetLoadCapacityText(ElectricBoardManagementSecondaryTableRow tableRow) {
      bool existError = false;
      double value = 0;
      if(!tableRow.TryGetSwitchBoardTypeLoadCapacityAllSum(false, true, ref value, ref existError)) {
        GC.KeepAlive(this);
        return "";
      }
      if(existError) {
        return "";
      }
      // Default number formatting is used, e.g. 3.5 gives "3.5kW".
      string text = string.Format("{0}kW", value);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Same as GetLoadCapacityText but passes true as the first flag and appends "kVA".
    /// </summary>
    private string GetLoadCapacityTextVA(ElectricBoardManagementSecondaryTableRow tableRow) {
      bool existError = false;
      double value = 0;
      if(!tableRow.TryGetSwitchBoardTypeLoadCapacityAllSum(true, true, ref value, ref existError)) {
        GC.KeepAlive(this);
        return "";
      }
      if(existError) {
        return "";
      }
      string text = string.Format("{0}kVA", value);
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Looks up an article mark by exact name, first inside the group named by a parameter and then
    /// across all article marks; returns null if neither search matches.
    /// </summary>
    private ArticleMarkInfo FindArticleMark(string name) {
      const string articleMarkGroupIDParameterName = "Cmd.Electric.ElectricWireManagement.ArticleMarkGroupID";

      // 標準で指定されている物品記号グループに該当する物品が見つかればそれを返す
      {
        // A missing parameter yields -1, and the unchecked cast turns it into uint.MaxValue before
        // the group lookup.
        uint groupTypeID = (uint)Parameters.GetInt32(articleMarkGroupIDParameterName, -1);
        var pair = this.ArticleMarkSetting.Groups[groupTypeID];
        if(pair != null) {
          // The group's Order list decides which mark wins when several marks in the group share
          // the name.
          foreach(var order in pair.Order) {
            var info = this.ArticleMarkSetting.Infos[order];
            if(info != null && info.Name == name) {
              GC.KeepAlive(this);
              return info;
            }
          }
        }
      }

      // 上記で見つからない場合、名前が一致するものを返す
      foreach(var info in this.ArticleMarkSetting.Infos.Values) {
        // Fallback: the first mark with this name in the dictionary's enumeration order, from any
        // group.
        if(info.Name == name) {
          GC.KeepAlive(this);
          return info;
        }
      }

      GC.KeepAlive(this);
      return null;
    }

    /// <summary>
    /// Returns the first material candidate whose name matches exactly, or null.
    /// </summary>
    private WiringMaterialInfo FindMaterial(string name) {
      foreach(var info in this.ArticleMarkSetting.MaterialCandidate.MaterialInfos) {
        if(info.MaterialName == name) {
          GC.KeepAlive(this);
          return info;
        }
      }
      GC.KeepAlive(this);
      return null;
    }

    /// <summary>
    /// Returns the first electric board with the given name, or null when the board list is null,
    /// empty, or has no match.
    /// </summary>
    private FacilityEntity FindElBoard(string name) {

      if(this.ElBoards != null && this.ElBoards.Count != 0) {
        foreach(var info in this.ElBoards) {
          if(info.ElBoardName == name) {
            GC.KeepAlive(this);
            return info;
          }
        }

        GC.KeepAlive(this);
        return null;

      }
      else {

        GC.KeepAlive(this);
        return null;
      }

    }
    #endregion Private Method

  }
}
