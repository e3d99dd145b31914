/*
 * Restores and saves the parts search dialog's state through the application's Parameters store,
 * and wires its keyboard and drop-down events. OnLoad restores window size, splitter, column
 * count, table mode, column fill weights and the keyword, condition-name and condition-value
 * histories, and OnFormClosed writes the same keys back. Size and layout keys carry the
 * parameterKey suffix, so each key keeps its own layout, while the histories and replace settings
 * are shared by all keys. Closing stops the search and image work before the parameters are saved.
 * Drop-down forms for settings, keyword history and condition cells are placed in screen
 * coordinates and report back through Selected, FormClosed or custom events.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Message = System.Windows.Forms.Message;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 部品検索ダイアログクラス
    /// </summary>
    public partial class PartsSearchDialog : Form, ValleLia.Forms.IMoveFocusByEnterKey
    {
        //*********************************************************************
        // メソッド
        //*********************************************************************
        /// <summary>
        /// 履歴を読み込み
        /// </summary>
        private void LoadHistory(SearchHistory history)
        {
            // Replaces the whole condition grid with the history's conditions, in stored order,
            // with one row per condition holding name, value and type.
            keywordValueBox.Value = history.Keyword;
            conditionDataGridView.Rows.Clear();
            for (int i = 0; i < history.SearchConditions.Length; i++)
            {
                SearchCondition condition = history.SearchConditions[i];
                conditionDataGridView.Rows.Add(condition.Name, condition.Value, condition.Type);
            }
            // A trailing blank row is always added, so the grid keeps an empty row for a new
            // condition even when the history has none.
            conditionDataGridView.Rows.Add();
        }

        /// <summary>
        /// パラメータを読み込み
        /// </summary>
        private void LoadParameters()
        {
            // Each layout key ends with parameterKey, so dialogs opened with different keys keep
            // separate sizes; the current value is the fallback when no key is stored.
            Width = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.Size.Width." + parameterKey, Width);
            Height = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.Size.Height." + parameterKey, Height);
            mainSplitContainer.SplitterDistance = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.SplitterDistance." + parameterKey, mainSplitContainer.SplitterDistance);
            // Falls back to 3 columns and list mode when nothing is stored.
            columnCountValueBox.ValueInteger = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.Column." + parameterKey, 3);
            TableMode = Parameters.GetBoolean("Cmd.Parts.PartsSearchDialog.TableMode." + parameterKey, false);
            // Replace mode defaults to "selected parts"; the second radio button is set to the
            // opposite so exactly one is checked.
            selectPartsReplaceRadioButton.Checked = Parameters.GetBoolean("Cmd.Parts.PartsSearchDialog.IsSelectPartsReplace", true);
            samePartsReplaceRadioButton.Checked = !selectPartsReplaceRadioButton.Checked;

            // Fill weights are percentages that sum to 100: a stored name weight of 30 gives the
            // value column 70, and the default gives 50 and 50.
            propertyNameColumn.FillWeight = Parameters.GetSingle("Cmd.Parts.PartsSearchDialog.FillWeight.Entity." + parameterKey, 50.0f);
            var propertyValueColumnWidth = (float)(100.0 - propertyNameColumn.FillWeight);
            propertyValueColumn.FillWeight = propertyValueColumnWidth;
            partsListView.DefaultPropertyNameFillWeight = Parameters.GetSingle("Cmd.Parts.PartsSearchDialog.FillWeight.Result." + parameterKey, 50.0f);

            searchHistories.Clear();
            // Histories are stored as a count plus indexed keys; an index whose keyword reads back
            // empty is skipped, so the loaded list can be shorter than the stored count.
            int searchHistoryCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.History.Count", 0);
            for (int i = 0; i < searchHistoryCount; i++)
            {
                string keyword = Parameters.GetString("Cmd.Parts.PartsSearchDialog.History." + i + ".Keyword", "");
                if (!string.IsNullOrEmpty(keyword))
                {
                    int conditionCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.History." + i + ".Count", 0);
                    // Each condition's name, value and type are read under the history's index and
                    // the condition's index; a missing type falls back to Contains.
                    var conditions = new SearchCondition[conditionCount];
                    for (int j = 0; j < conditionCount; j++)
                    {
                        var condition = new SearchCondition();
                        condition.Name = Parameters.GetString("Cmd.Parts.PartsSearchDialog.History." + i + ".Name." + j, "");
                        condition.Value = Parameters.GetString("Cmd.Parts.PartsSearchDialog.History." + i + ".Value." + j, "");
                        condition.Type = Parameters.GetEnum<ConditionType>("Cmd.Parts.PartsSearchDialog.History." + i + ".Type." + j, ConditionType.Contains);
                        conditions[j] = condition;
                    }
                    var searchHistory = new SearchHistory();
                    searchHistory.Keyword = keyword;
                    searchHistory.SearchConditions = conditions;
                    searchHistories.Add(searchHistory);
                }
            }

            // Name and value histories use the same count-and-index layout, and empty entries are
            // dropped.
            conditionNameHistories.Clear();
            int conditionNameHistoryCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.NameHistory.Count", 0);
            for (int i = 0; i < conditionNameHistoryCount; i++)
            {
                string name = Parameters.GetString("Cmd.Parts.PartsSearchDialog.NameHistory." + i, "");
                if (!string.IsNullOrEmpty(name))
                {
                    conditionNameHistories.Add(name);
                }
            }

            conditionValueHistories.Clear();
            int conditionValueHistoryCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.ValueHistory.Count", 0);
            for (int i = 0; i < conditionValueHistoryCount; i++)
            {
                string value = Parameters.GetString("Cmd.Parts.PartsSearchDialog.ValueHistory." + i, "");
                if (!string.IsNullOrEmpty(value))
                {
                    conditionValueHistories.Add(value);
                }
            }

            // The replace-time history is read only when entity properties are present and
            // non-empty; otherwise searchHistoryByReplace and aggregateGroupKeysByReplace keep
            // their earlier values.
            if (entityProperties != null && entityProperties.Count >= 1)
            {
                string keyword = Parameters.GetString("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Keyword", "");
                int conditionCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Count", 0);
                var conditions = new SearchCondition[conditionCount];
                for (int i = 0; i < conditionCount; i++)
                {
                    var condition = new SearchCondition();
                    condition.Name = Parameters.GetString("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Name." + i, "");
                    condition.Value = Parameters.GetString("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Value." + i, "");
                    condition.Type = Parameters.GetEnum<ConditionType>("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Type." + i, ConditionType.Contains);
                    conditions[i] = condition;
                }
                int aggregateGroupKeysByReplaceCount = Parameters.GetInt32("Cmd.Parts.PartsSearchDialog.AggregateGroupKeysByReplace.Count", 0);
                var aggregateGroupKeys = new List<string>(aggregateGroupKeysByReplaceCount);
                for (int i = 0; i < aggregateGroupKeysByReplaceCount; i++)
                {
                    string key = Parameters.GetString("Cmd.Parts.PartsSearchDialog.AggregateGroupKeysByReplace." + i, "");
                    if (!string.IsNullOrEmpty(key))
                    {
                        aggregateGroupKeys.Add(key);
                    }
                }
                searchHistoryByReplace = new SearchHistory();
                searchHistoryByReplace.Keyword = keyword;
                searchHistoryByReplace.SearchConditions = conditions;
                aggregateGroupKeysByReplace = aggregateGroupKeys;

                // The replace-time search is applied to the keyword box and grid only if at least
                // one stored group key is among entityAggregateGroupKeys; break keeps it from
                // loading twice when several keys match.
                for (int i = 0; i < aggregateGroupKeysByReplace.Count; i++)
                {
                    if (entityAggregateGroupKeys.Contains(aggregateGroupKeysByReplace[i]))
                    {
                        LoadHistory(searchHistoryByReplace);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// パラメータを保存
        /// </summary>
        private void SaveParameters()
        {
            // Mirrors LoadParameters key for key, so a renamed key here must be renamed there as
            // well or the value is lost on the next load.
            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.Size.Width." + parameterKey, this.Width);
            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.Size.Height." + parameterKey, this.Height);
            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.SplitterDistance." + parameterKey, mainSplitContainer.SplitterDistance);
            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.Column." + parameterKey, columnCountValueBox.ValueInteger);
            Parameters.set_Boolean("Cmd.Parts.PartsSearchDialog.TableMode." + parameterKey, TableMode);

            // The name column's share of the two widths is saved as a percentage rounded to one
            // decimal: widths 120 and 280 give 120 / 400 * 100 = 30.0, and loading that sets the
            // value column to 70.
            var entityPropertyNameWidth = propertyNameColumn.Width;
            var entityPropertyValueWidth = propertyValueColumn.Width;
            double sum = entityPropertyNameWidth;
            var entityPropertyFillWeight = (float)System.Math.Round(sum / (entityPropertyValueWidth + sum) * 100.0, 1);
            Parameters.set_Single("Cmd.Parts.PartsSearchDialog.FillWeight.Entity." + parameterKey, entityPropertyFillWeight);
            // The result list's weight comes from partsListView, not from a column of this dialog.
            Parameters.set_Single("Cmd.Parts.PartsSearchDialog.FillWeight.Result." + parameterKey, partsListView.LastUpdatePropertyNameFillWeight);

            // When the radio button is disabled, the stored choice is left as it was rather than
            // overwritten with the current state.
            if (selectPartsReplaceRadioButton.Enabled)
            {
                Parameters.set_Boolean("Cmd.Parts.PartsSearchDialog.IsSelectPartsReplace", selectPartsReplaceRadioButton.Checked);
            }

            // The count written includes every entry, but entries with a null or empty keyword get
            // no keys; LoadParameters reads such indexes back as empty and skips them.
            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.History.Count", searchHistories.Count);
            for (int i = 0; i < searchHistories.Count; i++)
            {
                SearchHistory searchHistory = searchHistories[i];
                if (searchHistory != null && !string.IsNullOrEmpty(searchHistory.Keyword))
                {
                    Parameters.set_String("Cmd.Parts.PartsSearchDialog.History." + i + ".Keyword", searchHistory.Keyword);
                    Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.History." + i + ".Count", searchHistory.SearchConditions.Length);
                    for (int j = 0; j < searchHistory.SearchConditions.Length; j++)
                    {
                        SearchCondition condition = searchHistory.SearchConditions[j];
                        Parameters.set_String("Cmd.Parts.PartsSearchDialog.History." + i + ".Name." + j, condition.Name);
                        Parameters.set_String("Cmd.Parts.PartsSearchDialog.History." + i + ".Value." + j, condition.Value);
                        Parameters.SetValue("Cmd.Parts.PartsSearchDialog.History." + i + ".Type." + j, condition.Type);
                    }
                }
            }

            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.NameHistory.Count", conditionNameHistories.Count);
            for (int i = 0; i < conditionNameHistories.Count; i++)
            {
                Parameters.set_String("Cmd.Parts.PartsSearchDialog.NameHistory." + i, conditionNameHistories[i]);
            }

            Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.ValueHistory.Count", conditionValueHistories.Count);
            for (int i = 0; i < conditionValueHistories.Count; i++)
            {
                Parameters.set_String("Cmd.Parts.PartsSearchDialog.ValueHistory." + i, conditionValueHistories[i]);
            }

            // The replace-time history and its group keys are written only when they exist; a null
            // value leaves the earlier stored keys in place.
            SearchHistory searchHistory2 = searchHistoryByReplace;
            if (searchHistory2 != null)
            {
                Parameters.set_String("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Keyword", searchHistory2.Keyword);
                Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Count", searchHistoryByReplace.SearchConditions.Length);
                for (int i = 0; i < searchHistoryByReplace.SearchConditions.Length; i++)
                {
                    SearchCondition condition = searchHistoryByReplace.SearchConditions[i];
                    Parameters.set_String("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Name." + i, condition.Name);
                    Parameters.set_String("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Value." + i, condition.Value);
                    Parameters.SetValue("Cmd.Parts.PartsSearchDialog.HistoryByReplace.Type." + i, condition.Type);
                }
            }

            List<string> list = aggregateGroupKeysByReplace;
            if (list != null)
            {
                Parameters.set_Int32("Cmd.Parts.PartsSearchDialog.AggregateGroupKeysByReplace.Count", list.Count);
                for (int i = 0; i < aggregateGroupKeysByReplace.Count; i++)
                {
                    Parameters.set_String("Cmd.Parts.PartsSearchDialog.AggregateGroupKeysByReplace." + i, aggregateGroupKeysByReplace[i]);
                }
            }
        }

        /// <summary>
        /// Parameters are restored before AdjustControls runs, so it works with the restored size,
        /// splitter and mode.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadParameters();
            AdjustControls();
        }

        /// <summary>
        /// Image creation starts first, then ResumeSearch, once the form is on screen.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            StartImageCreate();
            ResumeSearch();
        }

        /// <summary>
        /// If closing is cancelled, the search and image work keep running; otherwise both are
        /// stopped before the form closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            StopSearch();
            StopImageCreate();
        }

        /// <summary>
        /// Saving happens after the form has closed, so the sizes, widths and histories written are
        /// the final ones.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            SaveParameters();
        }

        /// <summary>
        /// Enter starts a search only when the keyword box is the active control; elsewhere it goes
        /// to the base handling. Ctrl+C inside a DataGridView copies the text of the current row's
        /// first cell.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (ActiveControl != keywordValueBox)
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
                StartSearch();
                return true;
            }
            else if (keyData == (Keys.C | Keys.Control) && GetActiveControl() is System.Windows.Forms.DataGridView activeControl)
            {
                string text = activeControl.CurrentRow?.Cells[0].Value as string;
                if (!string.IsNullOrEmpty(text))
                {
                    Clipboard.SetText(text);
                }
                // Ctrl+C is consumed even when nothing was copied, so the grid's own copy does not
                // run.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void SearchButton_ButtonClick(object sender, EventArgs e)
        {
            StartSearch();
        }

        /// <summary>
        /// The settings drop-down opens below the button with values read from Parameters (group
        /// key empty, all three sources on by default), plus the dialog's current UseSharing and
        /// Language.
        /// </summary>
        private void SettingButton_ButtonClick(object sender, EventArgs e)
        {
            var dropDown = new PartsSearchSettingDropDown();
            var rect = settingButton.Bounds;
            Point location = PointToScreen(settingButton.Location);
            rect.Location = location;
            Size size = dropDown.Size;
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, size);
            dropDown.Bounds = bounds;
            string aggregateGroupKey = Parameters.GetString("Cmd.Parts.PartsSearchDialog.AggregateGroupKey", "");
            bool searchSystem = Parameters.GetBoolean("Cmd.Parts.PartsSearchDialog.SearchSystem", true);
            bool searchUser = Parameters.GetBoolean("Cmd.Parts.PartsSearchDialog.SearchUser", true);
            bool searchMaker = Parameters.GetBoolean("Cmd.Parts.PartsSearchDialog.SearchMaker", true);
            dropDown.AggregateGroupKey = aggregateGroupKey;
            dropDown.SearchSystem = searchSystem;
            dropDown.SearchUser = searchUser;
            dropDown.SearchMaker = searchMaker;
            dropDown.UseSharing = UseSharing;
            dropDown.Language = Language;
            dropDown.FormClosed += SettingDropDownClosed;
            dropDown.Show();
        }

        /// <summary>
        /// Every close of the settings drop-down writes its values back to Parameters and to
        /// UseSharing and Language, whatever the close reason; the new values take effect only for
        /// later reads.
        /// </summary>
        private void SettingDropDownClosed(object sender, FormClosedEventArgs e)
        {
            if (!(sender is PartsSearchSettingDropDown searchSetting))
            {
                return;
            }
            string aggregateGroupKey = searchSetting.AggregateGroupKey;
            Parameters.set_String("Cmd.Parts.PartsSearchDialog.AggregateGroupKey", aggregateGroupKey);
            bool searchSystem = searchSetting.SearchSystem;
            Parameters.set_Boolean("Cmd.Parts.PartsSearchDialog.SearchSystem", searchSystem);
            bool searchUser = searchSetting.SearchUser;
            Parameters.set_Boolean("Cmd.Parts.PartsSearchDialog.SearchUser", searchUser);
            bool searchMaker = searchSetting.SearchMaker;
            Parameters.set_Boolean("Cmd.Parts.PartsSearchDialog.SearchMaker", searchMaker);
            UseSharing = searchSetting.UseSharing;
            Language = searchSetting.Language;
        }

        /// <summary>
        /// The running search is stopped before the results are cleared; the grid is left with one
        /// blank row, as LoadHistory leaves it.
        /// </summary>
        private void ClearButton_ButtonClick(object sender, EventArgs e)
        {
            StopSearch();
            keywordValueBox.Value = "";
            conditionDataGridView.Rows.Clear();
            conditionDataGridView.Rows.Add();
            partsListView.Clear();
            completeLabel.Visible = false;
            resultCountLabel.Text = "0";
        }

        /// <summary>
        /// Drop-down origin: the box rectangle is offset by the control's screen location and shows
        /// the keyword histories by their Keyword member.
        /// </summary>
        private void KeywordValueBox_DropDown(object sender, EventArgs e)
        {
            var rect = keywordValueBox.BoxBounds;
            Point location = PointToScreen(keywordValueBox.Location);
            rect.Offset(location);

            var dropDown = new DropDownFormListBox();
            dropDown.SetDropDownItems(searchHistories, "Keyword");
            dropDown.CalcBounds(rect);
            dropDown.Selected += HistorySelected;
            dropDown.Show();
        }

        /// <summary>
        /// Indexes below zero or past the end of searchHistories are ignored; a valid one loads
        /// that history into the keyword box and condition grid.
        /// </summary>
        private void HistorySelected(object sender, SelectedIndexEventArgs e)
        {
            if (e.Index >= 0)
            {
                int count = searchHistories.Count;
                if (e.Index < count)
                {
                    SearchHistory searchHistory = searchHistories[e.Index];
                    LoadHistory(searchHistory);
                }
            }
        }

        /// <summary>
        /// The keyword drop-down is placed under the button and offered GetBaseEntityKeyword's
        /// keywords; a choice comes back through AddKeyword.
        /// </summary>
        private void AddKeywordButton_ButtonClick(object sender, EventArgs e)
        {
            var dropDown = new PartsSearchAddKeywordDropDown();
            var rect = addKeywordButton.Bounds;
            Point location = PointToScreen(addKeywordButton.Location);
            rect.Location = location;
            Size size = dropDown.Size;
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, size);
            dropDown.Bounds = bounds;
            dropDown.SetKeywords(GetBaseEntityKeyword());
            dropDown.AddKeywordEvent += AddKeyword;
            dropDown.Show();
        }

        /// <summary>
        /// Adds a keyword, separated by one space unless the text is empty or already ends in a
        /// space or an ideographic space: "bolt" becomes "bolt M6", while "bolt " and "" become
        /// "bolt M6" and "M6".
        /// </summary>
        private void AddKeyword(string keyword)
        {
            string text = keywordValueBox.Value;
            if (!string.IsNullOrEmpty(text) && !text.EndsWith(" ") && !text.EndsWith("\u3000"))
            {
                keywordValueBox.Value = text + " " + keyword;
            }
            else
            {
                keywordValueBox.Value = text + keyword;
            }
        }

        /// <summary>
        /// Delete clears only the current cell's value and leaves the row in place; other keys and
        /// a null or header cell are ignored.
        /// </summary>
        private void ConditionDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
            {
                return;
            }
            DataGridViewCell currentCell = conditionDataGridView.CurrentCell;
            if (currentCell == null)
            {
                return;
            }
            int rowIndex = currentCell.RowIndex;
            if (rowIndex >= 0)
            {
                int columnIndex = currentCell.ColumnIndex;
                if (columnIndex >= 0)
                {
                    currentCell.Value = null;
                    return;
                }
            }
        }

        /// <summary>
        /// The delete-condition button is enabled only while at least one grid cell is selected.
        /// </summary>
        private void ConditionDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            byte value;
            if (conditionDataGridView.SelectedCells.Count < 1)
            {
                value = 0;
            }
            else
            {
                value = 1;
            }
            bool enabled = value != 0;
            deleteConditionButton.Enabled = enabled;
        }

        /// <summary>
        /// Header rows are skipped. Column 0 shows null as empty and "*" as the all-items label;
        /// column 2 holds an int that indexes ConditionTypeNames for its display text.
        /// </summary>
        private void ConditionDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == 0)
            {
                string text = e.Value as string;
                if (text == null)
                {
                    e.Value = "";
                }
                else if (text == "*")
                {
                    e.Value = "*(すべての項目)";
                }
                e.FormattingApplied = true;
            }
            else if (e.ColumnIndex == 2)
            {
                int conditionTypeIndex = Unboxing<int>(e.Value);
                e.Value = ConditionTypeNames[conditionTypeIndex];
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Each custom text cell in new rows gets the drop-down handler for its column: name, value
        /// or type. Cells of other types and columns past 2 get none.
        /// </summary>
        private void ConditionDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = 0; i < e.RowCount; i++)
            {
                foreach (DataGridViewCell cell in conditionDataGridView.Rows[e.RowIndex + i].Cells)
                {
                    if (!(cell is DataGridViewCustomTextCell valueBoxColumn))
                    {
                        continue;
                    }
                    switch (cell.ColumnIndex)
                    {
                        case 0:
                            valueBoxColumn.DropDownButtonClicked += DropDownConditionName;
                            break;
                        case 1:
                            valueBoxColumn.DropDownButtonClicked += DropDownConditionValue;
                            break;
                        case 2:
                            valueBoxColumn.DropDownButtonClicked += DropDownConditionType;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// EndEdit commits any pending edit before the list opens. The list is placed on the cell's
        /// screen rectangle.
        /// </summary>
        private void DropDownConditionName(object sender, DataGridViewCellEventArgs e)
        {
            conditionDataGridView.EndEdit();

            if (!(sender is DataGridViewCustomTextCell valueBoxCell))
            {
                return;
            }
            var rect = conditionDataGridView.GetCellDisplayRectangle(valueBoxCell.ColumnIndex, valueBoxCell.RowIndex, true);
            Point location = PointToScreen(conditionDataGridView.Location);
            rect.Offset(location);

            // The all-items label is always first, followed by the name history in stored order.
            var conditionNames = new List<string>(conditionNameHistories.Count + 1);
            conditionNames.Add("*(すべての項目)");
            conditionNames.AddRange(conditionNameHistories);

            var dropDown = new DropDownFormListBox();
            dropDown.SetDropDownItems(conditionNames);
            dropDown.CalcBounds(rect);
            dropDown.Selected += ConditionNameSelected;
            dropDown.Show();
        }

        /// <summary>
        /// Value drop-down: shows only the value history, with no wildcard entry, placed on the
        /// cell like the name drop-down.
        /// </summary>
        private void DropDownConditionValue(object sender, DataGridViewCellEventArgs e)
        {
            conditionDataGridView.EndEdit();

            if (!(sender is DataGridViewCustomTextCell valueBoxCell))
            {
                return;
            }
            var rect = conditionDataGridView.GetCellDisplayRectangle(valueBoxCell.ColumnIndex, valueBoxCell.RowIndex, true);
            Point location = PointToScreen(conditionDataGridView.Location);
            rect.Offset(location);

            var dropDown = new DropDownFormListBox();
            dropDown.SetDropDownItems(conditionValueHistories);
            dropDown.CalcBounds(rect);
            dropDown.Selected += ConditionValueSelected;
            dropDown.Show();
        }
    }
}
