/*
 * Wires the dialog's form, toolbar and spreadsheet view events into the frame model held in
 * spreadsheetGearView.FrameList. In that model a main cell range frame anchors attribute item,
 * static text, sub range and area frames on the sheet. Most editing handlers follow one order:
 * close the ElBoard link dialog and end any half-drawn sub range frame, change the frames or the
 * dialog-side settings (valueMappingDict, imageSettingDict, markerComments, elBoardLink,
 * wkCellLength), then push new cell positions to dgvResultManager and refresh button state and the
 * operation message. The current Mode decides what the flush button and the option drop-down do.
 * The zoom buttons only move trackBarZoom.Value, and the percent label and the view's Zoom are set
 * only in TrackBarZoom_ValueChanged.
 */
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Saves the splitter position separately for each usage. The key gets "PartsArrangement."
        /// or "DataLink." after the common prefix, so in parts arrangement mode the width is stored
        /// under "CmdPanel.DataLinkDefineExcelDialog.PartsArrangement.PropertyPain.Width", and the
        /// two modes never overwrite each other's width.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            string parameterPrefix = "CmdPanel.DataLinkDefineExcelDialog.";
            if (this.PartsArrangementMode)
            {
                parameterPrefix += "PartsArrangement.";
            }
            else
            {
                parameterPrefix += "DataLink.";
            }
            Application.Parameters.set_Int32(parameterPrefix + "PropertyPain.Width", this.splitContainer.SplitterDistance);

            GC.KeepAlive(this);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Writes the new size to the debug output only when global debugging is on and the
            // "DataLinkDefineExcelDialogSizing" debug switch is also set; otherwise resizing has
            // no side effect here.
            if (Application.Debug && Application.get_Debug("DataLinkDefineExcelDialogSizing"))
            {
                Size size = base.Size;
                Application.Message.Debug($"DataLinkDefineExcelDialog [{size.Width}, {size.Height}]");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter gets two dialog-level meanings before normal handling. In the search box it runs
        /// the entity search. Elsewhere it acts as the flush button when
        /// PerformFlushCellRangeButtonClick reports that it ran. Returning true consumes the key;
        /// any other key, or an Enter neither case used, reaches base.ProcessDialogKey, which for
        /// Return can activate the form's accept button.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (this.textBoxSearchWord.Focused)
                {
                    this.SearchEntitiesToDataGridViewResult();
                    return true;
                }

                if (this.PerformFlushCellRangeButtonClick())
                {
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        private void ButtonCellRange_Click(object sender, EventArgs e)
        {
            // Each editing button first closes the ElBoard link dialog and ends any sub range
            // frame being drawn, so neither keeps working on frames that are about to change.
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            // When a main range already exists, the user must confirm deleting it and defining it
            // again. The No button is the default, and any answer other than Yes returns with the
            // frames untouched.
            if (this.spreadsheetGearView.FrameList.IsExistMainCellRangeFrame() && Application.MessageBox.Show("基準範囲が定義されています。すべて削除して再定義しますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                GC.KeepAlive(this);
                return;
            }

            // 新規に基準範囲枠を描いた際、Excelの範囲外の場合はメッセージを出す
            if (!spreadsheetGearView.SetDataLinkCellRange())
                Application.MessageBox.ShowError("Excelの範囲外にセル枠を作成することはできません。", this.Text);

            // The grid, buttons and message are refreshed whether or not SetDataLinkCellRange
            // succeeded, so they always redraw from the frames as they now stand.
            this.dataGridViewResult.Refresh();

            this.UpdateButtonState();
            this.SetOperationMessage();
        }

        private void ButtonFlushCellRange_Click(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            // Collects the property IDs that the mode-specific method reports. After the switch,
            // each one's cell position is pushed to the result grid. Static text mode adds
            // nothing, so the loop is empty in that mode.
            List<string> wkPropertyIDList = new List<string>();
            switch (this.Mode)
            {
                case DialogMode.StaticTextToCell:
                    this.spreadsheetGearView.SetStaticItemRange();
                    this.UpdateButtonState();
                    break;
                case DialogMode.PartsCountToCell:
                    // A failed creation returns before the grid and the operation message are
                    // touched, so a partly filled list is never applied.
                    if (!this.TryCreatePartsCountToCell(wkPropertyIDList))
                        return;
                    this.UpdateButtonState();
                    break;
                // Unlike the static text and parts count cases, ElBoard mode does not refresh the
                // button state here.
                case DialogMode.ElBoardToCell:
                    this.CreateElBoardToCell(wkPropertyIDList);
                    break;
                default:
                    // Every mode not named above goes through TryCreatePropertyIDToCellType,
                    // including PropertyIDToCell and PropertyIDToCellWithMapping.
                    if (!this.TryCreatePropertyIDToCellType(wkPropertyIDList))
                        return;
                    break;
            }
            foreach (string propertyID in wkPropertyIDList)
            {
                this.dgvResultManager.UpdateCellPos(propertyID);
            }

            this.SetOperationMessage();
        }

        private void ButtonRemoveAttrItem_Click(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            this.RemoveFramesInSelectedCells(this.spreadsheetGearView.RangeSelection);

            // Removing the selected frames can delete the ElBoard link frame. When no frame with
            // property ID "ElBoardLink" is left, the in-memory link is dropped as well, so
            // OnDropDownFlatButtonClicked stops opening the link dialog for it.
            string elBoardLinkPropertyID = "ElBoardLink";
            if (this.spreadsheetGearView.FrameList.GetAttrItemFrame(elBoardLinkPropertyID) == null)
            {
                this.elBoardLink = null;
            }

            this.UpdateButtonState();
            this.SetOperationMessage();
        }

        private void ButtonClear_Click(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            // The confirmation only appears when a main range exists. With none, the full clearing
            // below runs without a prompt.
            if (this.spreadsheetGearView.FrameList.IsExistMainCellRangeFrame() && Application.MessageBox.Show("基準範囲、セルの指定をすべて削除しますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                GC.KeepAlive(this);
                return;
            }
            // Clears the sheet side first: main, sub, attribute item, static item and area frames,
            // and the area group, and runs RestoreAllOriginalStaticItems. It then clears the
            // dialog-side settings keyed to those frames, so no mapping, image setting, comment
            // list, link or cell length outlives its frame.
            this.spreadsheetGearView.RemoveMainRangeFrame();
            this.spreadsheetGearView.RemoveSubRangeFrames();
            this.spreadsheetGearView.ClearDataLinkAttrItemRanges();
            this.valueMappingDict.Clear();
            this.markerComments = null;
            this.imageSettingDict.Clear();
            this.spreadsheetGearView.ClearStaticItemRanges();
            this.spreadsheetGearView.RestoreAllOriginalStaticItems();
            this.spreadsheetGearView.ClearAreaRangeFrame();
            this.spreadsheetGearView.ClearGroupForAreaFrame();

            this.elBoardLink = null;
            this.wkCellLength = null;
            this.backupCellLength = null;

            // Called without a property ID after a full clear, whereas the other handlers pass
            // only the IDs they touched.
            this.dgvResultManager.UpdateCellPos();
            this.dataGridViewResult.Refresh();
            this.UpdateButtonState();

            this.SetOperationMessage();
        }

        private void FlatButtonZoomDown_Click(object sender, EventArgs e)
        {
            // Steps down by 10 with a floor of 10. For example, from 15 the new value is Max(10,
            // 5) = 10.
            int zoom = this.trackBarZoom.Value - 10;
            this.trackBarZoom.Value = System.Math.Max(10, zoom);
            GC.KeepAlive(this);
        }
        private void FlatButtonZoomUp_Click(object sender, EventArgs e)
        {
            // Steps up by 10 but is capped at the track bar's Maximum. For example, with Maximum
            // 400 a value of 395 gives 405, which becomes 400.
            int zoom = this.trackBarZoom.Value + 10;
            this.trackBarZoom.Value = System.Math.Min(this.trackBarZoom.Maximum, zoom);
            GC.KeepAlive(this);
        }
        private void TrackBarZoom_ValueChanged(object sender, EventArgs e)
        {
            // A value under 10 is pushed back up to 10 and nothing else happens in this call, so
            // this handler never passes a zoom below 10 to the view.
            if (this.trackBarZoom.Value < 10)
            {
                this.trackBarZoom.Value = 10;
                GC.KeepAlive(this);
                return;
            }
            // Shows the value as a percent, e.g. "150%" for 150, then applies the same number to
            // the view's Zoom.
            this.flatButtonValue.ButtonText = string.Format("{0}%", this.trackBarZoom.Value);
            this.spreadsheetGearView.Zoom = this.trackBarZoom.Value;
            GC.KeepAlive(this);
        }
        private void FlatButtonValue_Click(object sender, EventArgs e)
        {
            // Resets the zoom to 100 percent by way of the track bar.
            this.trackBarZoom.Value = 100;
            GC.KeepAlive(this);
        }
        private void FlatButtonHiddenCells_CheckedChange(object sender, EventArgs e)
        {
            // Copies the dialog's ShowHiddenCells property into the view each time the
            // hidden-cells button toggles.
            this.spreadsheetGearView.ShowHiddenCells = this.ShowHiddenCells;
            GC.KeepAlive(this);
        }

        private void SpreadsheetGearView_RangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            // On every selection change, the grid's current-cell marker moves first. The dialog
            // Mode may then switch to match the frame under the selection. Finally the buttons are
            // updated against the new selection.
            IRange rangeSelection = e.RangeSelection;
            this.dgvResultManager.UpdateCurrentCellPos();
            this.ChangeModeBySelectFrame(rangeSelection, true);
            this.UpdateButtonState(rangeSelection, false);
        }
        private void SpreadsheetGearView_ActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            // After a tab switch, the view's Zoom is copied into the track bar so the label
            // matches the sheet now shown. The copy-setting button is refreshed too.
            this.trackBarZoom.Value = this.spreadsheetGearView.Zoom;
            this.UpdateButtonSettingCopy();
        }
        private void SpreadsheetGearView_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only Ctrl+wheel counts as zoom. The view's current Zoom is clamped into the track
            // bar's range before it is assigned, e.g. 500 with Maximum 400 gives 400, so the
            // assignment never falls outside the bar's limits.
            if (Control.ModifierKeys.HasFlag(Keys.Control))
            {
                int zoom = this.spreadsheetGearView.Zoom;
                zoom = System.Math.Max(this.trackBarZoom.Minimum, zoom);
                zoom = System.Math.Min(this.trackBarZoom.Maximum, zoom);
                this.trackBarZoom.Value = zoom;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Veto hook called before frames that fall outside the main range are removed; returning
        /// false keeps them. It returns true at once when both lists are null or empty. Otherwise
        /// it returns true only when the user answers Yes to a warning that names every affected
        /// item.
        /// </summary>
        private bool SpreadsheetGearView_BeforeAttrItemRemoving(string[] propertyIDList, string[] staticTextList)
        {
            if ((propertyIDList != null && propertyIDList.Length != 0) || (staticTextList != null && staticTextList.Length != 0))
            {
                List<string> list = new List<string>();
                if (propertyIDList != null)
                {
                    List<string> outsideItems = new List<string>();
                    for (int i = 0; i < propertyIDList.Length; i++)
                    {
                        string propertyID = propertyIDList[i];
                        string value = "";
                        // Resolves a display name for each property ID: first the name in the
                        // view's value list, then the Name of its PropertyInfo, and finally the ID
                        // itself. An ID "X" with neither entry is listed as "X".
                        ValueList valueList = Application.ValueLists[this.spreadsheetGearView.ValueListID];
                        if (valueList != null && valueList.ContainsName(propertyID))
                        {
                            value = valueList.get_ValueOfName(propertyID);
                        }
                        else
                        {
                            PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo(propertyID);
                            if (propertyInfo != null)
                            {
                                value = propertyInfo.Name;
                            }
                        }
                        if (string.IsNullOrEmpty(value))
                        {
                            value = propertyID;
                        }
                        outsideItems.Add(value);
                    }
                    if (outsideItems.Count > 0)
                    {
                        list.AddRange(outsideItems);
                    }
                }
                if (staticTextList != null)
                {
                    // Static texts are listed as they are, after the property names. Everything is
                    // joined with ", " into the warning text.
                    list.AddRange(staticTextList);
                }
                bool reset = Application.MessageBox.ShowWarningYesNo($"{string.Join(", ", list)}の項目が基準範囲外になるため、項目がリセットされます。\nリセットしてよろしいですか？", this.Text) == DialogResult.Yes;
                GC.KeepAlive(this);
                if (!reset)
                {
                    return false;
                }
            }
            return true;
        }
        private void SpreadsheetGearView_AttrItemRemoved(string[] propertyIDs)
        {
            // Runs after removal. For each removed ID it drops the value mapping and image
            // setting, clears markerComments when the ID is "Marker.Comments", and pushes that
            // ID's new cell position to the result grid.
            for (int i = 0; i < propertyIDs.Length; i++)
            {
                string text = propertyIDs[i];
                this.valueMappingDict.Remove(text);
                if (text == "Marker.Comments")
                {
                    this.markerComments = null;
                }
                this.imageSettingDict.Remove(text);
                this.dgvResultManager.UpdateCellPos(text);
            }
            this.UpdateButtonState();
        }

        private void SpreadsheetGearView_StaticTextCreated(object sender, EventArgs e)
        {
            this.UpdateButtonState();
        }
        private void SpreadsheetGearView_OverlappedFrames(object sender, EventArgs e)
        {
            // Only reports the overlap and changes nothing. OverlappedRangeFrames below is a
            // separate event with its own message.
            Application.MessageBox.ShowError("セル枠に重ねることは出来ません。", this.Text);
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_OverlappedRangeFrames(object sender, EventArgs e)
        {
            Application.MessageBox.ShowError("枠に重ねることは出来ません。", this.Text);
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_FrameMoved(string[] frameIDs)
        {
            // Only attribute item frames have a property ID row in the result grid. Other moved
            // frame types, and IDs with no frame data, are skipped.
            for (int i = 0; i < frameIDs.Length; i++)
            {
                string id = frameIDs[i];
                DataLinkFrameData frameData = this.spreadsheetGearView.FrameList.GetFrameData(id);
                if (frameData != null)
                {
                    DataLinkAttrItemFrame dataLinkAttrItemFrame = frameData as DataLinkAttrItemFrame;
                    if (dataLinkAttrItemFrame != null)
                    {
                        this.dgvResultManager.UpdateCellPos(dataLinkAttrItemFrame.PropertyID);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_EndFrameResize(object sender, EventArgs e)
        {
            // A finished resize only refreshes the operation message; cell positions in the grid
            // are not recomputed here.
            this.SetOperationMessage();
        }

        private void SpreadsheetGearView_BeginCellEdit(object sender, EventArgs e)
        {
            // OK stays disabled for the whole in-cell edit, so the dialog cannot be accepted in
            // the middle of an edit. EndCellEdit turns it back on.
            this.buttonOK.Enabled = false;
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_EndCellEdit(object sender, EventArgs e)
        {
            // UpdateButtonState runs before OK is re-enabled, so OK ends up enabled whatever that
            // method set for it.
            this.UpdateButtonState();
            this.buttonOK.Enabled = true;
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_RequestCellEditInProtect(object sender, EventArgs e)
        {
            // Editing a locked cell is reported only in static text mode. In every other mode the
            // request is ignored without a message.
            if (this.Mode == DialogMode.StaticTextToCell)
            {
                Application.MessageBox.ShowError("固定文字を設定しようとしているセルはロックされています。設定するには、Excelファイルのロックを解除して下さい。", this.Text);
            }
            GC.KeepAlive(this);
        }
        private void SpreadsheetGearView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Escape closes the dialog as Cancel only when no cell edit is open and no rubber sub
            // range frame is being drawn. In those two states the key is left to the view.
            if (!this.spreadsheetGearView.IsEditing && this.spreadsheetGearView.GetRubberSubRangeFrame() == null && e.KeyCode == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }
        private void SpreadsheetGearView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter inside the sheet acts as the flush button. Handled is set only when that ran,
            // so otherwise the view processes Enter as usual.
            if (e.KeyCode == Keys.Return && this.PerformFlushCellRangeButtonClick())
            {
                e.Handled = true;
            }
            GC.KeepAlive(this);
        }

        private void RadioButtonVerticalDir_CheckedChanged(object sender, EventArgs e)
        {
            // isSkipDirClickEvent blocks the CheckedChanged events that the revert below raises on
            // both radio buttons. Without it, the revert would run these handlers again and try to
            // change direction once more.
            if (!this.isSkipDirClickEvent)
            {
                this.CloseElBoardLinkDialog();
                this.spreadsheetGearView.TerminateAddSubRangeFrame();
                if (this.radioButtonVerticalDir.Checked)
                {
                    this.radioButtonVerticalDir.FlatStyle = FlatStyle.Standard;
                    bool isDirLeftRight = this.spreadsheetGearView.IsDirLeftRight;
                    this.spreadsheetGearView.IsDirLeftRight = false;
                    // The view can refuse the new direction. When IsDirLeftRight reads back
                    // unchanged, this is reported as cells falling outside the Excel range. The
                    // radio buttons are then set back to horizontal with matching flat styles, and
                    // nothing else changes.
                    if (this.spreadsheetGearView.IsDirLeftRight == isDirLeftRight)
                    {
                        this.isSkipDirClickEvent = true;
                        this.radioButtonHorizontalDir.Checked = true;
                        this.radioButtonHorizontalDir.FlatStyle = FlatStyle.Standard;
                        this.radioButtonVerticalDir.Checked = false;
                        this.radioButtonVerticalDir.FlatStyle = FlatStyle.Flat;
                        this.isSkipDirClickEvent = false;

                        Application.MessageBox.ShowError("Excelの範囲外にセル枠を作成することはできません。", this.Text);
                        this.UpdateButtonState();
                        return;
                    }
                    // On a real change, value mappings and parts count ranges are cleared.
                    // DataLinkCellLength.Swap then exchanges the working and backup cell lengths,
                    // so switching back restores the lengths used with the previous direction.
                    this.ClearValueMappingSetting();
                    this.spreadsheetGearView.ClearPartsCountRanges();
                    DataLinkCellLength.Swap(ref this.wkCellLength, ref this.backupCellLength);
                    this.UpdateButtonState();
                }
                else
                {
                    // The button being unchecked only changes its look. The checked button does
                    // the work, so one switch runs the logic once.
                    this.radioButtonVerticalDir.FlatStyle = FlatStyle.Flat;
                }
                GC.KeepAlive(this);
            }
        }
        private void RadioButtonHorizontalDir_CheckedChanged(object sender, EventArgs e)
        {
            // Mirror of RadioButtonVerticalDir_CheckedChanged for the left-to-right direction. A
            // refusal from the view reverts the buttons to vertical.
            if (!this.isSkipDirClickEvent)
            {
                this.CloseElBoardLinkDialog();
                this.spreadsheetGearView.TerminateAddSubRangeFrame();
                if (this.radioButtonHorizontalDir.Checked)
                {
                    this.radioButtonHorizontalDir.FlatStyle = FlatStyle.Standard;
                    bool isDirLeftRight = this.spreadsheetGearView.IsDirLeftRight;
                    this.spreadsheetGearView.IsDirLeftRight = true;
                    if (this.spreadsheetGearView.IsDirLeftRight == isDirLeftRight)
                    {
                        this.isSkipDirClickEvent = true;
                        this.radioButtonVerticalDir.Checked = true;
                        this.radioButtonVerticalDir.FlatStyle = FlatStyle.Standard;
                        this.radioButtonHorizontalDir.Checked = false;
                        this.radioButtonHorizontalDir.FlatStyle = FlatStyle.Flat;
                        this.isSkipDirClickEvent = false;

                        Application.MessageBox.ShowError("Excelの範囲外にセル枠を作成することはできません。", this.Text);
                        this.UpdateButtonState();
                        return;
                    }
                    this.ClearValueMappingSetting();
                    this.spreadsheetGearView.ClearPartsCountRanges();
                    DataLinkCellLength.Swap(ref this.wkCellLength, ref this.backupCellLength);
                    this.UpdateButtonState();
                }
                else
                {
                    this.radioButtonHorizontalDir.FlatStyle = FlatStyle.Flat;
                }
                GC.KeepAlive(this);
            }
        }

        private void FlatButtonChartSetting_ButtonClick(object sender, EventArgs e)
        {
            // Chart settings need a main range; without one, the click does nothing.
            DataLinkCellRangeFrame mainCellRangeFrame = this.spreadsheetGearView.FrameList.GetMainCellRangeFrame();
            if (mainCellRangeFrame == null)
            {
                GC.KeepAlive(this);
                return;
            }
            DataLinkDefineChartSettingDialog dataLinkDefineChartSettingDialog = new DataLinkDefineChartSettingDialog(mainCellRangeFrame, this.wkCellLength);
            dataLinkDefineChartSettingDialog.IsDirLeftRight = this.IsDirLeftRight;
            // The chart dialog starts from the main frame, the current wkCellLength and the
            // current direction. Only OK replaces wkCellLength with its GetData result. Its window
            // size is kept under its own parameter key.
            if (Application.ModalDialog.Show(dataLinkDefineChartSettingDialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineChartSettingDialog.Size") == DialogResult.OK)
            {
                this.wkCellLength = dataLinkDefineChartSettingDialog.GetData();
            }
            GC.KeepAlive(this);
        }

        private void FlatComboBoxTypes_ButtonClick(object sender, EventArgs e)
        {
            // The type list is rebuilt on the button click only in drawing marker design mode.
            if (this.isDrawingMarkerDesignMode)
            {
                this.UpdateDrawingMarkerTypeItemComboBox();
            }
        }
        private void FlatComboBoxTypes_SelectedChanged(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            // A negative selection is forced back to the first item, and the rest of the handler
            // is skipped for this call.
            if (this.flatComboBoxTypes.Selected < 0)
            {
                this.flatComboBoxTypes.Selected = 0;
                GC.KeepAlive(this);
                return;
            }
            // Only static text mode lets cells inside the main range be edited. Parts count,
            // ElBoard and every other mode lock them.
            switch (this.Mode)
            {
                case DialogMode.StaticTextToCell:
                    this.spreadsheetGearView.AllowCellEditInMainRange = true;
                    break;
                case DialogMode.PartsCountToCell:
                    this.spreadsheetGearView.AllowCellEditInMainRange = false;
                    break;
                case DialogMode.ElBoardToCell:
                    this.spreadsheetGearView.AllowCellEditInMainRange = false;
                    break;
                default:
                    this.spreadsheetGearView.AllowCellEditInMainRange = false;
                    break;
            }
            this.dataGridViewResult.Refresh();
            this.UpdateButtonState();
            this.SetOperationMessage();
            this.Invalidate();
        }
        private void DropDownButtonOption_Click(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            this.spreadsheetGearView.TerminateAddSubRangeFrame();
            // The option panel is configured per mode and shown only when the switch ends with
            // break. Cases that return leave it unshown.
            DataLinkDefineExcelOptionPanel dataLinkDefineExcelOptionPanel = new DataLinkDefineExcelOptionPanel();
            switch (this.Mode)
            {
                case DialogMode.PropertyIDToCellWithMapping:
                    {
                        dataLinkDefineExcelOptionPanel.SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.OneButton);
                        IList<PropertyIDItem> selectedPropertyInfoList = this.dgvResultManager.GetSelectedPropertyInfoList();
                        string text;
                        // In mapping mode the panel's button is enabled only when exactly one grid
                        // row is selected. With zero or several rows the ID is empty and the
                        // button is disabled.
                        if (selectedPropertyInfoList.Count == 1)
                        {
                            text = selectedPropertyInfoList[0].ID;
                        }
                        else
                        {
                            text = "";
                        }
                        dataLinkDefineExcelOptionPanel.EnabledFlatButton = !string.IsNullOrEmpty(text);
                        dataLinkDefineExcelOptionPanel.FlatButtonClicked += new EventHandler(this.OnDropDownFlatButtonClicked);
                        break;
                    }
                case DialogMode.PartsCountToCell:
                    dataLinkDefineExcelOptionPanel.SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.PartsCount);
                    dataLinkDefineExcelOptionPanel.EnabledFloorCheckButton = true;
                    // The floor check boxes start from the stored isUseFloor and
                    // isRoomFloorFromDrawing flags. The two handlers attached below write the
                    // user's changes back.
                    dataLinkDefineExcelOptionPanel.CheckedFloorCheckButton = this.isUseFloor;
                    dataLinkDefineExcelOptionPanel.CheckedFromDrawingCheckButton = this.isRoomFloorFromDrawing;
                    dataLinkDefineExcelOptionPanel.FloorSettingCheckedChanged += this.OnFloorSettingCheckedChanged;
                    dataLinkDefineExcelOptionPanel.FromDrawingCheckedChanged += this.OnFromDrawingCheckedChanged;
                    break;
                case DialogMode.ElBoardToCell:
                    dataLinkDefineExcelOptionPanel.SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.OneButton);
                    dataLinkDefineExcelOptionPanel.EnabledFlatButton = true;
                    dataLinkDefineExcelOptionPanel.FlatButtonText = "盤の項目の設定";
                    dataLinkDefineExcelOptionPanel.FlatButtonClicked += new EventHandler(this.OnDropDownFlatButtonClicked);
                    break;
                default:
                    {
                        // Of the remaining modes, only PropertyIDToCell can show the panel. It
                        // needs exactly one selected row whose ID is "Marker.Comments" or an
                        // image-type property; every other case returns without showing anything.
                        if (this.Mode != DialogMode.PropertyIDToCell)
                            return;

                        IList<PropertyIDItem> selectedPropertyInfoList = this.dgvResultManager.GetSelectedPropertyInfoList();
                        if (selectedPropertyInfoList.Count == 1)
                        {
                            string text = "Marker.Comments";     // Markerのコメント情報
                            if (selectedPropertyInfoList[0].ID == text)
                            {
                                dataLinkDefineExcelOptionPanel.SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.OneButton);
                                dataLinkDefineExcelOptionPanel.EnabledFlatButton = true;
                                dataLinkDefineExcelOptionPanel.FlatButtonText = "コメントの設定";
                                dataLinkDefineExcelOptionPanel.FlatButtonClicked += new EventHandler(this.OnDropDownFlatButtonClicked);
                                break;
                            }
                            if (IsImageTypePropertyID(selectedPropertyInfoList[0].ID))
                            {
                                dataLinkDefineExcelOptionPanel.SetMode(DataLinkDefineExcelOptionPanel.ModeFlag.OneButton);
                                dataLinkDefineExcelOptionPanel.EnabledFlatButton = true;
                                dataLinkDefineExcelOptionPanel.FlatButtonText = "画像の設定";
                                dataLinkDefineExcelOptionPanel.FlatButtonClicked += new EventHandler(this.OnDropDownFlatButtonClicked);
                                break;
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    }
            }
            // The panel is placed at the drop-down button and shown with this form as its owner.
            dataLinkDefineExcelOptionPanel.SetBounds(this.dropDownButtonOption);
            dataLinkDefineExcelOptionPanel.Show(this);
        }
        private void OnDropDownFlatButtonClicked(object sender, EventArgs e)
        {
            this.CloseElBoardLinkDialog();
            // In mapping mode, a single selected "Marker.Condition" opens the condition mapping
            // dialog and any other single ID opens the value mapping dialog. Zero or several
            // selected rows do nothing.
            if (this.Mode == DialogMode.PropertyIDToCellWithMapping)
            {
                IList<PropertyIDItem> selectedPropertyInfoList = this.dgvResultManager.GetSelectedPropertyInfoList();
                string text;
                if (selectedPropertyInfoList.Count == 1)
                {
                    text = selectedPropertyInfoList[0].ID;
                }
                else
                {
                    text = "";
                }
                if (!string.IsNullOrEmpty(text))
                {
                    if (text == "Marker.Condition")
                    {
                        this.ShowMarkerConditionMappingSettingDialog(text);
                    }
                    else
                    {
                        this.ShowValueMappingSettingDialog(text);
                    }
                }
            }
            else
            {
                if (this.Mode == DialogMode.ElBoardToCell)
                {
                    DataLinkCellRangeFrame mainCellRangeFrame = this.spreadsheetGearView.FrameList.GetMainCellRangeFrame();
                    IRange rangeSelection = this.spreadsheetGearView.RangeSelection;
                    // ElBoard mode needs both the in-memory link and its "ElBoardLink" frame on
                    // the sheet. Without either, no dialog opens.
                    if (this.elBoardLink == null)
                    {
                        return;
                    }

                    string elBoardLinkPropertyID = "ElBoardLink";
                    if (this.spreadsheetGearView.FrameList.GetAttrItemFrame(elBoardLinkPropertyID) == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // 現状の枠からExcel範囲を計算し直す
                    this.UpdateElBoardLinkRange();

                    // The link range's row and column are added to the main frame's origin to get
                    // the end row and column. For example, main frame column 3 and link range
                    // column 2 give endCol 5. The titles are read from the selection's worksheet.
                    int col = mainCellRangeFrame.Column;
                    int endCol = this.elBoardLink.Range.Column + col;
                    int row = mainCellRangeFrame.Row;
                    int endRow = this.elBoardLink.Range.Row + row;

                    DataLinkCellRange range = this.elBoardLink.Range;
                    List<string> excelTitleList = this.GetExcelTitleList(range, rangeSelection.Worksheet.Index, endRow, endCol);
                    // A new link dialog is created only when none is held, so a second click while
                    // one exists does nothing. Its mouse and Closed handlers are attached once.
                    // Its window size is restored from the "DataLinkDefineExcelDialog2" parameter,
                    // and it is shown modeless with this form as owner.
                    if (this.elBoardLinkDialog == null)
                    {
                        this.elBoardLinkDialog = new DataLinkElBoardLinkDialog(this.elBoardLink, this.elBoardSetting, excelTitleList);
                        this.elBoardLinkDialog.MouseEnter += this.ElBoardLinkDialog_MouseEnter;
                        this.elBoardLinkDialog.MouseLeave += this.ElBoardLinkDialog_MouseLeave;
                        this.elBoardLinkDialog.Closed += this.ElBoardLinkDialog_Closed;

                        Control dialog = this.elBoardLinkDialog;
                        string sizePrefix = "DataLinkDefineExcelDialog2";
                        Application.Parameters.GetWindowSize(sizePrefix, dialog);

                        this.elBoardLinkDialog.Show(this);
                    }
                }
                else if (this.Mode == DialogMode.PropertyIDToCell)
                {
                    IList<PropertyIDItem> selectedPropertyInfoList = this.dgvResultManager.GetSelectedPropertyInfoList();
                    if (selectedPropertyInfoList.Count == 1)
                    {
                        string iD = selectedPropertyInfoList[0].ID;
                        const string strPropCommet = "Marker.Comments";    // Markerのコメント情報
                        switch (iD)
                        {
                            case strPropCommet:
                                {
                                    List<string> list = new List<string>();
                                    // For "Marker.Comments", TryCreateMarkerCommentCell is called
                                    // with false and fills the list with property IDs. Their
                                    // positions are pushed to the grid only when it succeeds.
                                    if (this.TryCreateMarkerCommentCell(false, selectedPropertyInfoList[0].ID, list))
                                    {
                                        foreach (string propertyID in list)
                                        {
                                            this.dgvResultManager.UpdateCellPos(propertyID);
                                        }
                                    }
                                    break;
                                }
                            default:
                                // Image-type IDs open the image setting dialog. Any other single
                                // ID does nothing here.
                                if (IsImageTypePropertyID(iD))
                                {
                                    this.ShowImageSettingDialog(selectedPropertyInfoList[0].ID);
                                }
                                break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void OnFloorSettingCheckedChanged(object sender, EventArgs e)
        {
            this.isUseFloor = ((DataLinkDefineExcelOptionPanel)sender).CheckedFloorCheckButton;
            string propertyIDPartsCountCell = "DataLink.Count";
            // A floor column needs the parts count frame "DataLink.Count" inside the main range.
            // Without it, only the button state is refreshed and isUseFloor keeps the user's
            // choice.
            DataLinkAttrItemFrame attrItemInMainRangeFrame = this.spreadsheetGearView.FrameList.GetAttrItemInMainRangeFrame(propertyIDPartsCountCell);
            if (attrItemInMainRangeFrame == null)
            {
                this.UpdateButtonState();
                return;
            }

            if (this.isUseFloor)
            {
                Rectangle[] areaRangeFrameRectangles;

                int sheetIndex = attrItemInMainRangeFrame.SheetIndex;
                int row = attrItemInMainRangeFrame.Row;
                int column = attrItemInMainRangeFrame.Column;
                int width = attrItemInMainRangeFrame.Width;
                int height = attrItemInMainRangeFrame.Height;
                // Asks the view for candidate rectangles next to the count frame. In these
                // rectangles, Y is used as the row and X as the column.
                areaRangeFrameRectangles = this.spreadsheetGearView.GetAreaRangeFrameRectangles(row, column, width, height, false);
                if (areaRangeFrameRectangles.Length != 0)
                {
                    // Walks outward. It takes the first candidate; if no frame on that sheet
                    // intersects it, that rectangle becomes the floor area group and the handler
                    // ends. Otherwise the search continues with the candidates next to that
                    // occupied rectangle, until none are returned.
                    do
                    {
                        Rectangle areaRangeFrameRectangle = areaRangeFrameRectangles[0];
                        if (this.spreadsheetGearView.FrameList.GetIntersectedFrameData(sheetIndex, areaRangeFrameRectangle.Y, areaRangeFrameRectangle.X, areaRangeFrameRectangle.Width, areaRangeFrameRectangle.Height).Length == 0)
                        {
                            this.spreadsheetGearView.AddGroupForAreaFrame(sheetIndex, areaRangeFrameRectangle.Y, areaRangeFrameRectangle.X, areaRangeFrameRectangle.Width, areaRangeFrameRectangle.Height);
                            return;
                        }
                        areaRangeFrameRectangles = this.spreadsheetGearView.GetAreaRangeFrameRectangles(areaRangeFrameRectangle.Y, areaRangeFrameRectangle.X, areaRangeFrameRectangle.Width, areaRangeFrameRectangle.Height, false);
                    }
                    while (areaRangeFrameRectangles.Length != 0);
                }

                // No free area was found. The message names the side where space is needed: left
                // for left-to-right direction, otherwise the top. The panel's floor box is then
                // unchecked.
                string text = this.IsDirLeftRight ? "左" : "上";
                string itemName = "フロア";
                Application.MessageBox.ShowError(string.Format("{0}の項目を設定するための領域がありません。\n器具数を設定する場合は、基準枠の{1}に領域が必要です。", itemName, text), this.Text);
                ((DataLinkDefineExcelOptionPanel)sender).CheckedFloorCheckButton = false;
                return;
            }
            // Unchecking the floor option removes the floor area group from the sheet.
            this.spreadsheetGearView.ClearGroupForAreaFrame();
            GC.KeepAlive(this);
        }
        private void OnFromDrawingCheckedChanged(object sender, EventArgs e)
        {
            // Only stores the choice; nothing on the sheet changes when this box toggles.
            this.isRoomFloorFromDrawing = ((DataLinkDefineExcelOptionPanel)sender).CheckedFromDrawingCheckButton;
            GC.KeepAlive(this);
        }
    }
}
