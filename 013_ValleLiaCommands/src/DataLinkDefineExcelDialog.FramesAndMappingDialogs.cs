/*
 * Decides and applies the frame-related state of the dialog. It splits a frame into equal
 * sub-ranges and enables or disables the toolbar buttons from the current selection and Mode. It
 * also switches Mode to match the frame under the selection, opens the value-mapping,
 * marker-condition and image dialogs, and copies or removes their settings. The methods share
 * valueMappingDict, imageSettingDict, markerComments, Mode and the frames held in
 * spreadsheetGearView.FrameList, so a frame's removal must also clear its entries there.
 * TryGetRemoveFramesInSelectedCells serves two callers: as a yes/no probe when given null lists,
 * and as a collector for RemoveFramesInSelectedCells.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
  /// <summary>
  /// Excelリンクパレット
  /// </summary>
  public partial class DataLinkDefineExcelDialog : IMoveFocusByEnterKey
  {
    /// <summary>
    /// Cuts a non-main frame into equal parts along the layout direction: rows of PartsHeight when
    /// top-to-bottom, columns of PartsWidth when left-to-right. A main frame gives an empty list,
    /// and a part size of 0 gives the whole range as one item. Example: Height 10 and PartsHeight 3
    /// give 10 / 3 = 3 parts, starting at rows r, r+3 and r+6, each 3 rows tall; the tenth row is
    /// dropped.
    /// </summary>
    private List<DataLinkCellRange> CreateDataLinkSubCellRangeList(
      DataLinkCellRangeFrame frame)
    {
      List<DataLinkCellRange> subRangeList = new List<DataLinkCellRange>();
      if (frame.MainRange)
        return subRangeList;
      // This range acts as a moving cursor: each part takes its own Clone of the cursor's
      // LeftTopCell, and then the cursor is advanced.
      DataLinkCellRange dataLinkCellRange = this.CreateDataLinkCellRange(frame);
      if (!this.IsDirLeftRight)
      {
        int partsHeight = frame.PartsHeight;
        if (partsHeight == 0)
        {
          subRangeList.Add(dataLinkCellRange);
        }
        else
        {
          // Integer division, so a frame shorter than PartsHeight gives 0 parts and an empty list,
          // not the whole range.
          int rowPartCount = frame.Height / partsHeight;
          if (0 < rowPartCount)
          {
            int index = 0;
            do
            {
              DataLinkCellRange elem = new DataLinkCellRange();
              elem.LeftTopCell = dataLinkCellRange.LeftTopCell.Clone();
              elem.RowCount = frame.PartsHeight;
              elem.ColumnCount = dataLinkCellRange.ColumnCount;
              subRangeList.Add(elem);
              // The ref points at the Row field itself, so the addition moves the cursor for the
              // next pass.
              ref int local = ref dataLinkCellRange.LeftTopCell.Row;
              local += frame.PartsHeight;
              ++index;
            }
            while (index < rowPartCount);
          }
        }
      }
      else
      {
        int partsWidth = frame.PartsWidth;
        if (partsWidth == 0)
        {
          subRangeList.Add(dataLinkCellRange);
        }
        else
        {
          // Same as the row case: a frame narrower than PartsWidth gives no parts.
          int columnPartCount = frame.Width / partsWidth;
          if (0 < columnPartCount)
          {
            int index = 0;
            do
            {
              DataLinkCellRange elem = new DataLinkCellRange();
              elem.LeftTopCell = dataLinkCellRange.LeftTopCell.Clone();
              elem.RowCount = dataLinkCellRange.RowCount;
              elem.ColumnCount = frame.PartsWidth;
              subRangeList.Add(elem);
              ref int local = ref dataLinkCellRange.LeftTopCell.Column;
              local += frame.PartsWidth;
              ++index;
            }
            while (index < columnPartCount);
          }
        }
      }
      return subRangeList;
    }

    /// <summary>
    /// Collects each sheet name used by any linked cell range once, in first-seen order.
    /// </summary>
    private StringCollection GetSettingSheetNames()
    {
      StringCollection sheetNameList = new StringCollection();
      foreach (DataLinkCellRange dataLinkCellRange in this.GetCellRange())
      {
        if (!sheetNameList.Contains(dataLinkCellRange.SheetName))
          sheetNameList.Add(dataLinkCellRange.SheetName);
      }
      return sheetNameList;
    }

    /// <summary>
    /// Refreshes the buttons for the current view selection and lets count mode also select
    /// "DataLink.Count" in the result grid.
    /// </summary>
    private void UpdateButtonState() => this.UpdateButtonState(this.spreadsheetGearView.RangeSelection, true);

    /// <summary>
    /// isSelectedBlank covers a null range or one with no areas or cells. isSelectedAll covers
    /// selections of whole rows or whole columns. Neither kind of selection can enable the define
    /// or flush buttons.
    /// </summary>
    private void UpdateButtonState(IRange range, [MarshalAs(UnmanagedType.U1)] bool isChangeAlsoPropertySel)
    {
      bool isSelectedBlank = range == null || range.AreaCount == 0 || range.CellCount == 0L;
      bool isSelectedAll = range != null && (range.IsEntireRows || range.IsEntireColumns);
      DataLinkDefineExcelDialog.DialogMode mode = this.Mode;
      // The cell-range button needs exactly one area that IsSingleCell does not treat as a single
      // cell.
      this.buttonCellRange.Enabled = !isSelectedBlank && !isSelectedAll && range.AreaCount == 1 && !this.spreadsheetGearView.IsSingleCell(range);
      // Without a main range frame, both chart setting and options stay off. With one, the options
      // dropdown depends on Mode; in the other modes it is on only for mapping mode, a
      // marker-comment selection or a selection of one image-type frame.
      if (this.spreadsheetGearView.FrameList.GetMainCellRangeFrame() != null)
      {
        this.flatButtonChartSetting.Enabled = true;
        switch (mode)
        {
          case DataLinkDefineExcelDialog.DialogMode.StaticTextToCell:
            this.dropDownButtonOption.Enabled = false;
            break;
          case DataLinkDefineExcelDialog.DialogMode.PartsCountToCell:
            this.dropDownButtonOption.Enabled = true;
            break;
          case DataLinkDefineExcelDialog.DialogMode.ElBoardToCell:
            this.dropDownButtonOption.Enabled = true;
            break;
          default:
            this.dropDownButtonOption.Enabled = mode == DataLinkDefineExcelDialog.DialogMode.PropertyIDToCellWithMapping || this.SelectedMarkerComment(range) || this.SelectedImageSettingAttrItemFrame(range);
            break;
        }
      }
      else
      {
        this.flatButtonChartSetting.Enabled = false;
        this.dropDownButtonOption.Enabled = false;
      }
      // Part search stays off in parts-arrangement mode, in ElBoard mode, or when an elBoardLink
      // is already set.
      if (!this.PartsArrangementMode)
        this.EnableSearchParts(mode != DataLinkDefineExcelDialog.DialogMode.ElBoardToCell && this.elBoardLink == null);
      else
        this.EnableSearchParts(false);
      // canFlush stays false unless the selection is non-blank and not whole rows or columns. Each
      // mode then applies its own test.
      bool canFlush = false;
      if (!isSelectedBlank && !isSelectedAll)
      {
        if (mode == DataLinkDefineExcelDialog.DialogMode.StaticTextToCell)
          canFlush = this.spreadsheetGearView.ContainsMainRangeMulti(range) && !this.spreadsheetGearView.IsExistSelectCellAttrItemInMainRangeFrame();
        else if (mode == DataLinkDefineExcelDialog.DialogMode.PartsCountToCell)
        {
          // ChangeModeBySelectFrame passes false here so that refreshing the buttons does not move
          // the grid's selection.
          if (isChangeAlsoPropertySel)
            this.dgvResultManager?.SelectPropertyInfo("DataLink.Count");
          canFlush = this.CheckCreatableMultiCountRangeFrames(range);
        }
        else if (mode == DataLinkDefineExcelDialog.DialogMode.PropertyIDToCellWithMapping)
        {
          // Mapping mode needs exactly one selected property whose ID does not start with any
          // image-type prefix.
          if (this.dgvResultManager != null && this.dgvResultManager.SelectedCount == 1)
            canFlush = this.CheckCreatableMultiCountRangeFrames(range) && !this.dgvResultManager.ContainsSelectedPropertyIDsStartsWith(this.GetImageTypePropertyPrefix());
        }
        else if (mode == DataLinkDefineExcelDialog.DialogMode.ElBoardToCell)
          canFlush = this.spreadsheetGearView.ContainsMainRangeMulti(range);
        else if (this.dgvResultManager != null)
        {
          // In the remaining modes, one or two selected properties may be flushed into a single
          // cell inside one main range. Any other count leaves canFlush false.
          switch (this.dgvResultManager.SelectedCount)
          {
            case 1:
              DataLinkDefineExcelDialog.PropertyIDItem propertyInfo = this.dgvResultManager.GetTopSelectedPropertyInfo();
              string str1;
              if (propertyInfo == null)
                str1 = "";
              else
                str1 = propertyInfo.ID;
              // A null property item becomes "", and the IsNullOrEmpty test rejects it.
              string str2 = str1;
              if (!string.IsNullOrEmpty(str2) && this.spreadsheetGearView.ContainsMainRangeSingle(range))
              {
                canFlush = this.spreadsheetGearView.IsSingleCell(range);
                break;
              }
              break;
            case 2:
              IList<DataLinkDefineExcelDialog.PropertyIDItem> selectedPropertyInfoList = this.dgvResultManager.GetSelectedPropertyInfoList();
              // With two selections, the first is treated as the main-range item and the second
              // must be able to coexist with it.
              string id = selectedPropertyInfoList[1].ID;
              string mainRangeAttrItemName = selectedPropertyInfoList[0].ID;
              if (this.spreadsheetGearView.CanCoexistPropertyIDs(mainRangeAttrItemName, id) && this.spreadsheetGearView.ContainsMainRangeSingle(range))
              {
                canFlush = this.spreadsheetGearView.IsSingleCell(range);
                break;
              }
              break;
          }
        }
      }
      this.buttonFlushCellRange.Enabled = canFlush;
      bool isSelectedOutOfCell = false;
      // Null lists make this a probe that returns true as soon as any frame touches the selection.
      if (!isSelectedBlank)
        isSelectedOutOfCell = this.TryGetRemoveFramesInSelectedCells(range, (StringCollection) null, (Int32Collection) null);
      this.buttonRemoveAttrItem.Enabled = isSelectedOutOfCell;
      // Clear is enabled whenever any frame exists on any sheet.
      this.buttonClear.Enabled = this.spreadsheetGearView.FrameList.Frames.Length != 0;
      this.UpdateButtonSettingCopy();
      this.UpdateButtonsUnderDataGridViewResult();
    }

    /// <summary>
    /// Setting copy needs a workbook with at least two sheets and an active sheet that already
    /// holds linked ranges. If the sheet list cannot be read, the button is turned off.
    /// </summary>
    private void UpdateButtonSettingCopy()
    {
      Dictionary<int, string> sheetNameList = new Dictionary<int, string>();
      if (this.spreadsheetGearView.TryGetSheetNameList(sheetNameList, false) && sheetNameList.Count >= 2)
      {
        StringCollection settingSheetNames = this.GetSettingSheetNames();
        int activeSheetIndex = this.spreadsheetGearView.GetActiveSheetIndex();
        string sheetName = this.spreadsheetGearView.GetSheetName(activeSheetIndex);
        this.buttonSettingCopy.Enabled = sheetName != null && settingSheetNames.Contains(sheetName);
      }
      else
        this.buttonSettingCopy.Enabled = false;
    }

    /// <summary>
    /// Sets Mode from the first frame found under a one-area selection. The type tests compare
    /// exact runtime types, so frames of other types are skipped and the next frame is examined.
    /// Invalid selections change nothing.
    /// </summary>
    private void ChangeModeBySelectFrame(IRange range, [MarshalAs(UnmanagedType.U1)] bool isChangeAlsoPropertySel)
    {
      if (range == null || range.AreaCount != 1 || range.CellCount == 0L || range.IsEntireRows || range.IsEntireColumns)
        return;
      DataLinkFrameData[] frameData = this.spreadsheetGearView.FrameList.GetFrameData(this.spreadsheetGearView.ActiveSheet.Index, range.Row, range.Column, range.ColumnCount, range.RowCount);
      if (frameData.Length == 0)
      {
        // No frames under the selection, so Mode is kept and only the buttons are refreshed.
        this.UpdateButtonState(range, false);
      }
      else
      {
        // While spuiting is active, Mode is left unchanged.
        if (DataLinkDefineExcelDialog.SpuitablePanel.IsSpuiting(this))
          return;
        int index = 0;
        while (index < frameData.Length)
        {
          DataLinkFrameData dataLinkFrameData = frameData[index];
          System.Type type = dataLinkFrameData.GetType();
          if (type == typeof (DataLinkAttrItemFrame))
          {
            string propertyID = ((DataLinkAttrItemFrame) dataLinkFrameData).PropertyID;
            if (isChangeAlsoPropertySel)
              this.dgvResultManager.SelectPropertyInfo(propertyID);
            // "DataLink.Count" selects count mode only when an area range exists; otherwise it
            // falls through to the checks below.
            if (propertyID == "DataLink.Count" && this.spreadsheetGearView.IsExistAreaRange)
            {
              this.Mode = DataLinkDefineExcelDialog.DialogMode.PartsCountToCell;
              break;
            }
            // Marker comments are excluded even when they have a valueMappingDict entry. Any other
            // property with an entry, even an empty list, selects mapping mode.
            if (propertyID != "Marker.Comments" && this.valueMappingDict.ContainsKey(propertyID))
            {
              this.Mode = DataLinkDefineExcelDialog.DialogMode.PropertyIDToCellWithMapping;
              break;
            }
            if (propertyID == "ElBoardLink")
            {
              this.Mode = DataLinkDefineExcelDialog.DialogMode.ElBoardToCell;
              break;
            }
            this.Mode = DataLinkDefineExcelDialog.DialogMode.PropertyIDToCell;
            break;
          }
          if (type == typeof (DataLinkStaticItemFrame))
          {
            this.Mode = DataLinkDefineExcelDialog.DialogMode.StaticTextToCell;
            break;
          }
          if (type == typeof (DataLinkAreaRangeFrame) || type == typeof (DataLinkGroupForAreaRangeFrame))
          {
            this.Mode = DataLinkDefineExcelDialog.DialogMode.PartsCountToCell;
            break;
          }
          ++index;
        }
      }
    }

    /// <summary>
    /// Highlights the frames of the properties selected in the grid and returns ActiveAttrItems'
    /// result. The handler is detached first so the selection changes made here do not re-enter
    /// SpreadsheetGearView_RangeSelectionChanged.
    /// </summary>
    private bool ReflectAttrItemFrameByPropertyItems()
    {
      this.spreadsheetGearView.RangeSelectionChanged -= new RangeSelectionChangedEventHandler(this.SpreadsheetGearView_RangeSelectionChanged);
      List<string> propertyIdList = new List<string>();
      IEnumerator<DataLinkDefineExcelDialog.PropertyIDItem> enumerator = this.dgvResultManager.GetSelectedPropertyInfoList().GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          DataLinkDefineExcelDialog.PropertyIDItem current = enumerator.Current;
          // Duplicate IDs are dropped so each property is activated once.
          if (!propertyIdList.Contains(current.ID))
            propertyIdList.Add(current.ID);
        }
      }
      finally
      {
        if (enumerator != null)
          enumerator.Dispose();
      }
      bool isAllSingle = this.spreadsheetGearView.ActiveAttrItems((ICollection<string>) propertyIdList);
      foreach (string propertyID in propertyIdList)
        this.spreadsheetGearView.ActiveCellInAttrItemOfMainRangeFrame(propertyID);
      this.spreadsheetGearView.RangeSelectionChanged += new RangeSelectionChangedEventHandler(this.SpreadsheetGearView_RangeSelectionChanged);
      // This fallback call runs after the handler is reattached, so any selection change it makes
      // does reach the handler.
      if (!isAllSingle)
        this.spreadsheetGearView.ActiveAttrItems();
      return isAllSingle;
    }

    /// <summary>
    /// Moves the grid selection to the row after the last selected row; does nothing when no row is
    /// selected.
    /// </summary>
    private void SelectNextPropertyItem()
    {
      IList<int> rowIndexList = this.dgvResultManager.GetSelectedRowIndexList();
      if (rowIndexList.Count != 0)
      {
        int lastRowIndex = rowIndexList[rowIndexList.Count - 1];
        this.dgvResultManager.SelectPropertyInfo(lastRowIndex + 1);
      }
    }

    /// <summary>
    /// Builds labels for the cells of the property's main-range frame: A1-style column names when
    /// top-to-bottom, 1-based row numbers when left-to-right. It then opens the mapping dialog with
    /// them. It returns early for an empty ID, no frame or no grid entry.
    /// </summary>
    private void ShowValueMappingSettingDialog(string propertyID)
    {
      if (string.IsNullOrEmpty(propertyID))
        return;
      DataLinkAttrItemFrame attrItemFrame = this.spreadsheetGearView.FrameList.GetAttrItemInMainRangeFrame(propertyID);
      if (attrItemFrame == null)
        return;
      List<string> stringList = new List<string>();
      int offset = 0;
      if (!this.IsDirLeftRight)
      {
        if (0 < attrItemFrame.Width)
        {
          do
          {
            SortedList<int, string> columnNamesA1 = this.spreadsheetGearView.GetColumnNameByReferenceStyleA1(attrItemFrame.SheetIndex, attrItemFrame.Row, attrItemFrame.Column + offset);
            string str = columnNamesA1[attrItemFrame.Column + offset];
            stringList.Add(str);
            // The offset moves by the number of entries returned, so one lookup can cover several
            // columns.
            offset += columnNamesA1.Count;
          }
          while (offset < attrItemFrame.Width);
        }
      }
      else if (0 < attrItemFrame.Height)
      {
        do
        {
          IRange cell = this.spreadsheetGearView.GetCell(attrItemFrame.SheetIndex, attrItemFrame.Row + offset, attrItemFrame.Column, true);
          // Row is zero-based, so row index 4 is labelled "5".
          string str = (cell.Row + 1).ToString();
          stringList.Add(str);
          offset += cell.RowCount;
        }
        while (offset < attrItemFrame.Height);
      }
      DataLinkDefineExcelDialog.PropertyIDItem propertyInfo = this.dgvResultManager.GetPropertyInfo(propertyID);
      if (propertyInfo == null)
        return;
      string name = propertyInfo.Name;
      List<DataLinkValueMapping> valueMappingList = (List<DataLinkValueMapping>) null;
      if (this.valueMappingDict.ContainsKey(propertyID))
        valueMappingList = this.valueMappingDict[propertyID];
      DataLinkDefineExcelMappingDialog set = new DataLinkDefineExcelMappingDialog(propertyID, (ICollection<string>) stringList, name) { View = this.spreadsheetGearView, ValueMappings = valueMappingList, CandidateDict = this.CreateCandidateDict() };
      // On OK the dialog's mappings replace the entry. On cancel with no earlier entry an empty
      // list is stored, so the ID still becomes a key, and ChangeModeBySelectFrame will then pick
      // mapping mode for it.
      if (ModalDialog.Show(set, "DataLink.DataLinkDefineExcelMappingDialog.FormSize") == DialogResult.OK)
        this.valueMappingDict[propertyID] = set.ValueMappings;
      else if (valueMappingList == null)
        this.valueMappingDict[propertyID] = new List<DataLinkValueMapping>();
    }

    /// <summary>
    /// Returns the edited list on OK and null on cancel. An empty caption or header text keeps the
    /// form's own value.
    /// </summary>
    private List<DataLinkValueMapping> ShowMarkerConditionMappingSettingDialog(
      List<DataLinkValueMapping> valueMappingList,
      string dialogCaption,
      string rebroColumnHeaderText)
    {
      DataLinkDefineMarkerCommentMappingDialog form = new DataLinkDefineMarkerCommentMappingDialog();
      if (valueMappingList != null)
        form.SetValueMappingList(valueMappingList);
      if (!string.IsNullOrEmpty(dialogCaption))
        form.Text = dialogCaption;
      if (!string.IsNullOrEmpty(rebroColumnHeaderText))
        form.RebroColumnName = rebroColumnHeaderText;
      return ModalDialog.Show((Form) form, "DataLink.DataLinkDefineMarkerCommentMappingDialog.FormSize") == DialogResult.OK ? form.GetValueMappingList() : (List<DataLinkValueMapping>) null;
    }

    /// <summary>
    /// Edits the marker-condition mappings using the mapping dialog's caption and a "状態" column. On
    /// cancel the stored entry is left as it was.
    /// </summary>
    private void ShowMarkerConditionMappingSettingDialog(string propertyID)
    {
      List<DataLinkValueMapping> valueMappingList = (List<DataLinkValueMapping>) null;
      if (this.valueMappingDict.ContainsKey(propertyID))
        valueMappingList = this.valueMappingDict[propertyID];
      string caption = DataLinkDefineExcelMappingDialog.GetCaption();
      List<DataLinkValueMapping> mappingListWithMarkerCondition = this.ShowMarkerConditionMappingSettingDialog(valueMappingList, caption, "状態");
      if (mappingListWithMarkerCondition == null)
        return;
      this.valueMappingDict[propertyID] = mappingListWithMarkerCondition;
    }

    /// <summary>
    /// The fit-to-space checkbox appears only for "ImageProperty.FigureLuminousPlannerPicture". The
    /// frame's size in mm, rounded, is set first, and any stored parameters are applied after it.
    /// Returns true and stores the result only on OK.
    /// </summary>
    private bool ShowImageSettingDialog(string propertyID)
    {
      bool showCheckBoxFitDisplaySpace = propertyID == "ImageProperty.FigureLuminousPlannerPicture";
      DataLinkDefineImageSettingDialog settingDialog = new DataLinkDefineImageSettingDialog(showCheckBoxFitDisplaySpace);
      DataLinkAttrItemFrame attrItemFrame = this.spreadsheetGearView.FrameList.GetAttrItemFrame(propertyID);
      if (attrItemFrame != null)
      {
        settingDialog.ImageHeight = Calc.Round(attrItemFrame.GetHeightInmm());
        settingDialog.ImageWidth = Calc.Round(attrItemFrame.GetWidthInmm());
      }
      if (this.imageSettingDict.ContainsKey(propertyID))
        settingDialog.SetParameter(this.imageSettingDict[propertyID]);
      if (ModalDialog.Show(settingDialog) != DialogResult.OK)
        return false;
      this.imageSettingDict[propertyID] = settingDialog.GetParameter();
      return true;
    }

    /// <summary>
    /// True only when the selection on the active sheet touches exactly one main-range attribute
    /// frame and that frame's ID is an image type.
    /// </summary>
    private bool SelectedImageSettingAttrItemFrame(IRange range)
    {
      List<DataLinkAttrItemFrame> mainRangeFrames = this.spreadsheetGearView.GetAttrItemInMainRangeFrames(this.spreadsheetGearView.GetActiveSheetIndex(), range);
      return mainRangeFrames.Count == 1 && this.IsImageTypePropertyID(mainRangeFrames[0].PropertyID);
    }

    /// <summary>
    /// Prefix match, so "DataLink.ViewpointX" counts as an image type just as "DataLink.Viewpoint"
    /// does.
    /// </summary>
    private bool IsImageTypePropertyID(string propertyID)
    {
      foreach (string str in this.GetImageTypePropertyPrefix())
      {
        if (propertyID.StartsWith(str))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns a new array on each call, so callers may keep or change it.
    /// </summary>
    private string[] GetImageTypePropertyPrefix() => new string[3]
    {
      "ImageProperty.",
      "DataLink.Viewpoint",
      "DataLink.Expression"
    };

    /// <summary>
    /// Removes every mapped property's frame and its mapping, except "Marker.Comments", which keeps
    /// both. The keys are copied to a list first because removing from a Dictionary while
    /// enumerating it throws.
    /// </summary>
    private void ClearValueMappingSetting()
    {
      foreach (string key in new List<string>((IEnumerable<string>) this.valueMappingDict.Keys))
      {
        if (!(key == "Marker.Comments"))
        {
          this.spreadsheetGearView.RemoveDataLinkAttrItemRange(key);
          this.valueMappingDict.Remove(key);
        }
      }
    }

    /// <summary>
    /// Builds new lists holding each mapping's Clone(), so adding or removing entries in the copy
    /// leaves the live dictionary's lists unchanged.
    /// </summary>
    private Dictionary<string, List<DataLinkValueMapping>> CopyValueMappingSetting()
    {
      Dictionary<string, List<DataLinkValueMapping>> valueMappingDict1 = new Dictionary<string, List<DataLinkValueMapping>>();
      foreach (string key in this.valueMappingDict.Keys)
      {
        List<DataLinkValueMapping> dataLinkValueMappingList1 = this.valueMappingDict[key];
        List<DataLinkValueMapping> dataLinkValueMappingList2 = new List<DataLinkValueMapping>();
        foreach (DataLinkValueMapping dataLinkValueMapping in dataLinkValueMappingList1)
          dataLinkValueMappingList2.Add(dataLinkValueMapping.Clone());
        valueMappingDict1[key] = dataLinkValueMappingList2;
      }
      return valueMappingDict1;
    }

    /// <summary>
    /// Same for image settings: new dictionary, one Clone() per value.
    /// </summary>
    private Dictionary<string, DataLinkImageSetting> CopyImageSettings()
    {
      Dictionary<string, DataLinkImageSetting> dictionary = new Dictionary<string, DataLinkImageSetting>();
      foreach (string key in this.imageSettingDict.Keys)
        dictionary[key] = this.imageSettingDict[key].Clone();
      return dictionary;
    }

    /// <summary>
    /// A count frame must lie in a single main range and be one cell thick across the layout
    /// direction: height 1 when top-to-bottom, width 1 when left-to-right.
    /// </summary>
    private bool CheckCreatableMultiCountRangeFrames(IRange range)
    {
      if (range == null || range.AreaCount == 0 || range.CellCount == 0L || range.IsEntireRows || range.IsEntireColumns)
        return false;
      if (!this.spreadsheetGearView.ContainsMainRangeSingle(range))
        return false;
      Size multiCellSize = this.spreadsheetGearView.GetMultiCellSize(this.spreadsheetGearView.ActiveSheet.Index, range);
      return !this.IsDirLeftRight && multiCellSize.Height == 1 || this.IsDirLeftRight && multiCellSize.Width == 1;
    }

    /// <summary>
    /// The area can be grouped when the view yields exactly two rectangles with isUseFloor, or
    /// exactly one without it.
    /// </summary>
    private bool CheckCreatableAreaGroupRangeFrames(
      int row,
      int column,
      int width,
      int height,
      [MarshalAs(UnmanagedType.U1)] bool isUseFloor)
    {
      Rectangle[] rectangles = this.spreadsheetGearView.GetAreaRangeFrameRectangles(row, column, width, height, isUseFloor);
      return isUseFloor ? rectangles.Length == 2 : rectangles.Length == 1;
    }

    /// <summary>
    /// Collects the frames touching the selection and removes each property's frame and all its
    /// state. "DataLink.Count" also clears the area-range and group frames, and "Marker.Comments"
    /// also clears markerComments. Static items are removed last, by text index.
    /// </summary>
    private void RemoveFramesInSelectedCells(IRange range)
    {
      StringCollection propertyIDList = new StringCollection();
      Int32Collection indexList = new Int32Collection();
      if (!this.TryGetRemoveFramesInSelectedCells(range, propertyIDList, indexList))
        return;
      foreach (string propertyID in propertyIDList)
      {
        this.spreadsheetGearView.RemoveDataLinkAttrItemRange(propertyID);
        if (propertyID == "DataLink.Count")
        {
          this.spreadsheetGearView.ClearAreaRangeFrame();
          this.spreadsheetGearView.ClearGroupForAreaFrame();
        }
        this.valueMappingDict.Remove(propertyID);
        if (propertyID == "Marker.Comments")
          this.markerComments = (DataLinkMarkerComments) null;
        this.imageSettingDict.Remove(propertyID);
        this.dgvResultManager.UpdateCellPos(propertyID);
      }
      foreach (int itemTextIndex in indexList)
        this.spreadsheetGearView.RemoveStaticItems(itemTextIndex);
    }

    /// <summary>
    /// Reports whether any attribute or static frame intersects any area of the range. With both
    /// lists null, it returns true at the first hit. With both lists given, it scans every area and
    /// fills the lists without duplicates.
    /// </summary>
    private bool TryGetRemoveFramesInSelectedCells(
      IRange range,
      StringCollection removePropertyIDList,
      Int32Collection removeStaticItemIndexList)
    {
      if (range == null)
        return false;
      bool intersects = false;
      int areaCount = range.AreaCount;
      for (int index = 0; index < areaCount; ++index)
      {
        IRange area = range.GetArea(index);
        foreach (DataLinkAttrItemFrame attrItemFrame in this.spreadsheetGearView.FrameList.AttrItemFrames)
        {
          string propertyId = attrItemFrame.PropertyID;
          if (attrItemFrame.Intersected(area.Row, area.Column, area.ColumnCount, area.RowCount))
          {
            intersects = true;
            // Without a list there is nothing to collect, so scanning this kind of frame stops at
            // the first hit.
            if (removePropertyIDList == null)
              break;
            if (!removePropertyIDList.Contains(propertyId))
              removePropertyIDList.Add(propertyId);
          }
        }
        // With no static list, a hit already found ends the search here, before static frames are
        // checked.
        if (intersects && removeStaticItemIndexList == null)
          return true;
        foreach (DataLinkStaticItemFrame staticItemFrame in this.spreadsheetGearView.FrameList.StaticItemFrames)
        {
          int textIndex = staticItemFrame.TextIndex;
          if (staticItemFrame.Intersected(area.Row, area.Column, area.ColumnCount, area.RowCount))
          {
            intersects = true;
            if (removeStaticItemIndexList == null)
              break;
            if (!removeStaticItemIndexList.Contains(textIndex))
              removeStaticItemIndexList.Add(textIndex);
          }
        }
        // Covers the probe case where only a static frame matched.
        if (intersects && removePropertyIDList == null && removeStaticItemIndexList == null)
          return true;
      }
      return intersects;
    }
  }
}
