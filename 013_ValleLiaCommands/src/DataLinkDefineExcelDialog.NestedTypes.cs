/*
 * Nested helper types of the Excel data-link dialog, built around a grid in which each row's Tag
 * holds one PropertyIDItem. EntityProperties reads rows, selects them, repaints cells and hides
 * columns, and it finds a row by scanning every row for a matching ID. DataGridViewResultManager
 * wraps EntityProperties: it rejects an ID that is already in the grid, replaces or refreshes a
 * row by looking it up and applying an item again, and answers selection queries in ascending row
 * order. PropertyIDToCellsInfo holds pane and cell-selection state, while InitDataLinkArg and the
 * two enums carry setup values and modes.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Forms = ValleLia.Forms;
using Cmd = ValleLia.Commands;
using Math = ValleLia.Math;
using Web = ValleLia.Web;
using ElectricBoardTypeSetting = ValleLia.Tools.ElectricBoardTypeSetting;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// Groups the setup values into one object; every field is public and starts at the
        /// language default (null or false) until a caller sets it.
        /// </summary>
        public class InitDataLinkArg
        {
            public string TypeName;
            public DataLinkSetting Setting;
            public DataLinkSearchResults SearchResults;
            public ElectricBoardTypeSetting ElboardSetting;
            public bool IsShownWithSearch;
            public bool DrawingMarkerDesignMode;
            public bool IsSpuitResume;
        }
        
        /// <summary>
        /// Modes of the dialog; Default is an alias that shares its underlying value with
        /// PropertyIDToCell.
        /// </summary>
        private enum DialogMode
        {
            PropertyIDToCell,
            PropertyIDToCellWithMapping,
            StaticTextToCell,
            PartsCountToCell,
            ElBoardToCell,
            /// <summary>The plain mode: properties put out as they are.</summary>
            Default = PropertyIDToCell
        }

        /// <summary>
        /// Both is the first member, so an IconType field that is never assigned holds Both.
        /// </summary>
        private enum IconType
        {
            Both,
            Dropper,
            Cancel
        }

        /// <summary>
        /// PropertyIDをExcelセルに紐づけするクラス
        /// </summary>
        private partial class EntityProperties
        {
            #region プロパティと取得メソッド
            /// <summary>
            /// Builds a new list in grid row order; a row whose Tag is not a PropertyIDItem adds a
            /// null entry rather than being skipped.
            /// </summary>
            public IEnumerable<PropertyIDItem> Get()
            {
                var properties = new List<PropertyIDItem>();
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    properties.Add(row.Tag as PropertyIDItem);
                }

                GC.KeepAlive(this);
                return properties;
            }

            /// <summary>
            /// Linear scan that returns the first row whose item ID equals propertyID under
            /// ordinal, case-sensitive string equality, or null if none does; every row's Tag must
            /// be a PropertyIDItem, or reading info.ID throws.
            /// </summary>
            public DataGridViewRow Get(string propertyID)
            {
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    PropertyIDItem info = row.Tag as PropertyIDItem;
                    if (info.ID == propertyID)
                    {
                        GC.KeepAlive(this);
                        return row;
                    }
                }

                GC.KeepAlive(this);
                return null;
            }

            public PropertyIDItem GetPropertyInfo(int rowIndex)
            {
                // A negative index or an index at or past the row count returns null instead of
                // throwing.
                if (rowIndex >= 0 && rowIndex < this.dataGridView.Rows.Count)
                {
                    PropertyIDItem item = this.dataGridView.Rows[rowIndex].Tag as PropertyIDItem;
                    GC.KeepAlive(this);
                    return item;
                }

                GC.KeepAlive(this);
                return null;
            }
            #endregion
            #region 選択取得
            /// <summary>
            /// Keys the items by row index, so the result is in grid order whatever order
            /// SelectedRows reports; for example, selecting row 5 and then row 2 yields the items
            /// of rows 2 and 5.
            /// </summary>
            public IList<PropertyIDItem> GetSelected()
            {
                var items = new SortedList<int, PropertyIDItem>();
                foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                {
                    items.Add(row.Index, row.Tag as PropertyIDItem);
                }

                var list = items.Values;
                GC.KeepAlive(this);
                return list;
            }

            /// <summary>
            /// Returns the selected row indexes in ascending order, which RemoveSelectedProperties
            /// depends on when it reverses the list.
            /// </summary>
            public IList<int> GetSelectedIndex()
            {
                var items = new SortedList<int, PropertyIDItem>();
                foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                {
                    items.Add(row.Index, row.Tag as PropertyIDItem);
                }

                var list = items.Keys;
                GC.KeepAlive(this);
                return list;
            }
            #endregion
            #region 選択
            /// <summary>
            /// Leaves a single row selected and moves the current cell to that row's first column;
            /// an out-of-range index changes nothing, so any existing selection stays.
            /// </summary>
            public void Select(int rowIndex)
            {
                if (rowIndex >= 0 && rowIndex < this.dataGridView.Rows.Count)
                {
                    this.dataGridView.ClearSelection();
                    this.dataGridView.Rows[rowIndex].Selected = true;
                    this.dataGridView.CurrentCell = this.dataGridView.Rows[rowIndex].Cells[0];
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            #endregion
            #region メソッド
            
            /// <summary>
            /// 指定した名前の列が選択中の場合、変更を更視覚的に画面に反映させるために、
            /// その列に対応するカレントセルを再描画します。
            /// </summary>
            /// <param name="columnName">列名</param>
            public void UpdateCurrentCell(string columnName)
            {
                // An unknown column name is a no-op, and so is a grid that has no current cell.
                if (!dataGridView.Columns.Contains(columnName))
                {
                    GC.KeepAlive(this);
                    return;
                }

                DataGridViewCell current = dataGridView.CurrentCell;
                if (current == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Only the named column's cell in the current row is repainted; no cell value is
                // changed.
                DataGridViewCell cell = current.OwningRow.Cells[columnName];
                dataGridView.InvalidateCell(cell);
                GC.KeepAlive(this);
                return;
            }
            #endregion
            #region 列状態の操作
            /// <summary>
            /// Names that are not columns are ignored; this method only hides columns and never
            /// shows them again.
            /// </summary>
            public void HideColumns(params string[] columnNames)
            {
                for (int i = 0; i < columnNames.Length; i++)
                {
                    string name = columnNames[i];
                    if (dataGridView.Columns.Contains(name))
                    {
                        dataGridView.Columns[name].Visible = false;
                    }
                }

                GC.KeepAlive(this);
            }
            #endregion
        }

        /// <summary>
        /// 検索結果一覧の各行をExcelセルに紐
        /// づける操作を管理するクラス
        /// </summary>
        private class DataGridViewResultManager
        {
            /// <summary>
            /// PopertyIDを表示するダイアログ<br/>
            /// の行を管理するクラスのインスタンスを取得または設定します。
            /// </summary>
            EntityProperties properties;
            List<DataLinkKeyEntity> entityIDs;

            /// <summary>
            /// All row operations go through the EntityProperties instance built over the grid and
            /// the spreadsheet view given here.
            /// </summary>
            public DataGridViewResultManager(Forms.Controls.DataGridView dgv, DataLinkSpreadsheetGearView sgv)
            {
                this.properties = new EntityProperties(dgv, sgv);
                this.entityIDs = new List<DataLinkKeyEntity>();
            }
            
            /// <summary>
            /// PropertyIDを列挙するダイアログ<br/>
            /// に表示されている総行数を取得します。
            /// </summary>
            public int Count
            {
                get
                {
                    int count = properties.Count;
                    GC.KeepAlive(this);
                    return count;
                }
            }

            /// <summary>
            /// PropertyIDを列挙するダイアログ<br/>
            /// で選択されている総行数を取得します。
            /// </summary>
            public int SelectedCount
            {
                get
                {
                    int count = properties.SelectedCount;
                    GC.KeepAlive(this);
                    return count;
                }
            }

            #region メソッド

            /// <summary>
            /// PropertyIDを削除します。
            /// </summary>
            public void ClearProperties()
            {
                properties.Clear();
                GC.KeepAlive(this);
            }
            
            /// <summary>
            ///  選択している行を削除します。
            /// </summary>
            public void RemoveSelectedProperties()
            {
                // Copied into a new list so it can be reversed; for example, with rows 1 and 3
                // selected, row 3 is removed before row 1, whereas removing row 1 first would move
                // the old row 3 to index 2.
                var index = new List<int>(properties.GetSelectedIndex());
                // 後ろから削除すれば番号がずれない
                index.Reverse();

                foreach (int i in index)
                {
                    properties.Remove(i, false);
                }
                
                GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定したPropertyIDに該当するプロパティ情報を保持しているかどうかを
            /// 示す値を返します。
            /// </summary>
            public bool ContainsProperty(string propertyID)
            {
                // True when some row's item has exactly this ID, found with the same linear scan
                // as GetPropertyInfo.
                return GetPropertyInfo(propertyID) != null;
            }

            /// <summary>Adds the property's row with an empty value.</summary>
            public bool AddPropertyInfo(PropertyIDItem item)
            {
                return AddPropertyInfo(item, "");
            }

            /// <summary>
            /// PropertyIDを列挙するダイアログ<br/>
            /// にPropertyID情報を渡して1行を追加します。
            /// </summary>
            /// <param name="item">PropertyID情報</param>
            /// <returns>
            /// 指定したプロパティがダイアログで保持している場合はfalseを返します。<br/>
            /// 保持していない場合は、新規に行が追加されtrueを返します。
            /// </returns>
            public bool AddPropertyInfo(PropertyIDItem item, string value)
            {
                // Rejects a second row with the same ID, so at most one row exists per ID; a null
                // item throws when item.ID is read.
                if (properties.Get(item.ID) != null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                properties.Add(item);
                // The value is written after Add by scanning for the row again, so Add must leave
                // a row whose Tag carries item.ID, or this line throws on a null row.
                properties.Get(item.ID).Cells["ColumnValue"].Value = value;

                GC.KeepAlive(this);
                return true;
            }

            /// <summary>
            /// PropertyIDを列挙するダイアログ<br/>
            /// の変更されたPropertyID行を置き換えます。
            /// </summary>
            /// <param name="propertyID">変更前のPropertyID</param>
            /// <param name="newitem">変更後のPropertyID情報</param>
            /// <returns>
            /// 置き換えが出来た場合はtrueを返します。<br/>
            /// 指定したプロパティ値が存在しない場合はfalseを返します。
            /// </returns>
            public bool ReplacePropertyInfo(string propertyID, PropertyIDItem newitem)
            {
                // A null or empty ID, or a null newitem, returns false without touching the grid.
                if (!string.IsNullOrEmpty(propertyID) && newitem != null)
                {
                    DataGridViewRow row = this.properties.Get(propertyID);
                    if (row == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // Passes true as the third argument to Set, while the cell-position and key
                    // refreshes below pass false.
                    properties.Set(row, newitem, true);
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            #endregion
            #region PropertyInfo取得
            /// <summary>
            /// プロパティ情報一覧を取得します。
            /// </summary>
            public IEnumerable<PropertyIDItem> GetProperties()
            {
                var items = properties.Get();
                GC.KeepAlive(this);
                return items;
            }

            public PropertyIDItem GetPropertyInfo(string propertyID)
            {
                DataGridViewRow row = properties.Get(propertyID);
                if (row == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                PropertyIDItem item = row.Tag as PropertyIDItem;
                GC.KeepAlive(this);
                return item;
            }

            public PropertyIDItem GetPropertyInfo(int rowIndex)
            {
                var info = properties.GetPropertyInfo(rowIndex);
                GC.KeepAlive(this);
                return info;
            }
            #endregion

            #region PropertyInfo更新
            /// <summary>
            /// PropertyIDに表示値を更新します。
            /// </summary>
            /// <param name="propertyID">プロパティID</param>
            /// <param name="value">更新値</param>
            /// <returns>更新ができた場合はtrue。それ以外はfalse</returns>
            public bool UpdatePropertyValue(string propertyID, string value)
            {
                // Writes only the ColumnValue cell; the row's PropertyIDItem itself is not
                // changed.
                DataGridViewRow row = properties.Get(propertyID);
                if (row != null)
                {
                    row.Cells["ColumnValue"].Value = value;
                    GC.KeepAlive(this);
                    return true;
                }

                return false;
            }

            #endregion

            #region セルの再描画
            public void UpdateCellPos()
            {
                // Iterates a list built up front, then looks each ID up again, so n rows take n
                // full scans.
                foreach (PropertyIDItem item in properties.Get())
                {
                    UpdateCellPos(item.ID);
                }

                GC.KeepAlive(this);
            }

            /// <summary>
            /// セル位置だけが変更された場合に描画をし直すのに使用します。
            /// </summary>
            /// <param name="propertyID"></param>
            public void UpdateCellPos(string propertyID)
            {
                DataGridViewRow row = properties.Get(propertyID);
                if (row != null)
                {
                    // Applies the row's own item to it again so that the displayed cell position
                    // follows the item.
                    properties.Set(row, row.Tag as PropertyIDItem, false);
                }

                GC.KeepAlive(this);
            }

            /// <summary>
            /// カレントセルを再描画
            /// </summary>
            public void UpdateCurrentCellPos()
            {
                // Repaints only the ColumnCell cell of the current row, through
                // EntityProperties.UpdateCurrentCell.
                properties.UpdateCurrentCell("ColumnCell");
                GC.KeepAlive(this);
            }
            #endregion

            #region キー項目に関するメソッド

            public void UpdateCellKey(string propertyID, bool isSet)
            {
                DataGridViewRow row = this.properties.Get(propertyID);
                if (row != null)
                {
                    PropertyIDItem item = row.Tag as PropertyIDItem;
                    // Set is called only when the key flag actually changes; the flag is written
                    // on the Tag object itself, so any other holder of that same item sees the
                    // change.
                    if (item.IsKey != isSet)
                    {
                        item.IsKey = isSet;
                        properties.Set(row, item, false);
                    }
                }

                GC.KeepAlive(this);
            }
            #endregion

            #region 選択関連
            /// <summary>
            /// 選択されたPropertyID情報一覧を取得します。
            /// </summary>
            public IList<PropertyIDItem> GetSelectedPropertyInfoList()
            {
                IList<PropertyIDItem> results = properties.GetSelected();

                GC.KeepAlive(this);
                return results;
            }
            
            /// <summary>
            /// 選択された行番号を取得します。
            /// </summary>
            public IList<int> GetSelectedRowIndexList()
            {
                IList<int> results = properties.GetSelectedIndex();

                GC.KeepAlive(this);
                return results;
            }


            /// <summary>
            /// 選択された先頭行のPropertyIDを取得します。
            /// </summary>
            public PropertyIDItem GetTopSelectedPropertyInfo()
            {
                // Returns the item of the lowest selected row index, which is the topmost selected
                // row and not necessarily the current cell; with no selection it returns null.
                var values = properties.GetSelected();
                foreach (PropertyIDItem value in values)
                {
                    GC.KeepAlive(this);
                    return value;
                }

                GC.KeepAlive(this);
                return null;
            }

            /// <summary>
            /// 指定したPropertyIDのプロパティ情報行を選択します。
            /// </summary>
            /// <param name="propertyID"></param>
            public void SelectPropertyInfo(string propertyID)
            {
                // An unknown ID leaves the selection as it was, because no row is found.
                DataGridViewRow row = properties.Get(propertyID);
                if (row != null)
                {
                    int index = row.Index;
                    properties.Select(index);
                    GC.KeepAlive(this);
                }

                GC.KeepAlive(this);
            }

            public void SelectPropertyInfo(int rowIndex)
            {
                properties.Select(rowIndex);
                GC.KeepAlive(this);
            }
            #endregion
            #region 判定

            /// <summary>
            /// 選択されているプロパティが指定したプロパティかどうかを判定します。
            /// </summary>
            public bool ContainsSelectedPropertyIDs(string propertyID)
            {
                // Exact ID comparison over the selected items only; with nothing selected the
                // result is false.
                var items = properties.GetSelected();
                GC.KeepAlive(this);

                foreach (PropertyIDItem item in items)
                {
                    if (item.ID == propertyID)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                GC.KeepAlive(this);
                return false;
            }
            
            /// <summary>
            /// 選択されているプロパティが指定したプロパティで始まるかどうかを判定します。
            /// </summary>
            public bool ContainsSelectedPropertyIDsStartsWith(params string[] prefixs)
            {
                // True when any selected ID starts with any prefix; for example, prefixes "A" and
                // "B" with a selected ID "B12" give true, while calling with no prefixes always
                // gives false.
                var items = properties.GetSelected();
                GC.KeepAlive(this);

                foreach (PropertyIDItem item in items)
                {
                    foreach (string prefix in prefixs)
                    {
                        // string.StartsWith(string) uses a culture-sensitive comparison, and an
                        // empty prefix matches every ID.
                        if (item.ID.StartsWith(prefix))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }

                GC.KeepAlive(this);
                return false;
            }
            #endregion
            #region 列の表示設定メソッド
            /// <summary>
            /// パーツ配置挿入専用表示にします。
            /// </summary>
            public void HideColumnsForPartsArrangement()
            {
                // Hides the category and value columns; a column name the grid does not have is
                // skipped.
                properties.HideColumns("ColumnCategory", "ColumnValue");
                GC.KeepAlive(this);
            }
            #endregion
        }

        /// <summary>
        /// PropertyIDからセルへのマッピング情報を管理するクラスです。
        /// </summary>
        private class PropertyIDToCellsInfo
        {
            /// <summary>
            /// Excelシートのシート情報を取得または設定します。
            /// </summary>
            public IPane Pane;

            /// <summary>
            /// 取込作図した場合のAll選択かどうか
            /// </summary>
            public bool FirstClicked;
            public Math.Point2D StartPos;
            public int SelectCells;
            public IRange[] SelectedCells;

            /// <summary>
            /// Pane and FirstClicked are set to the values they would default to anyway; StartPos,
            /// SelectCells and SelectedCells keep the language defaults for their types.
            /// </summary>
            public PropertyIDToCellsInfo()
            {
                this.Pane = null;
                this.FirstClicked = false;
            }
        }
    }
}
