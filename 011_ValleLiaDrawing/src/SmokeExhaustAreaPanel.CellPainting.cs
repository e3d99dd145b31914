using System;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System.Drawing;
using System.Windows.Forms;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 区画設定用のパネル。
    /// </summary>
    public partial class SmokeExhaustAreaPanel : UserControl
    {
        #region イベント ハンドラー

        /// <summary>区画名フォーマット済みのセルの描画をします。</summary>
        private void AreaNameCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            // Only acts when the sender is a cell. With any other sender nothing is drawn here and
            // Handled stays unset.
            if (sender is DataGridViewCell cell)
            {
                // The cell is treated as selected when the Selected flag is among its states. This
                // picks the selection pair or the normal pair of colours, a step every painting
                // handler below repeats.
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Only the isAutoValue flag is used here. The text that is drawn still comes from
                // FormattedValue.
                AreaNameCell_GetCellDisplayValue(cell, out bool isAutoValue);

                // Derived names turn blue only while the cell is not selected, so the selection
                // foreground colour is kept for selected cells.
                if (isAutoValue && ! selected)
                {
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                        foreColor, backColor);

                // Set after drawing, so the content drawn here is what the cell shows.
                e.Handled = true;
            }
        }

        /// <summary>隣接区画の表示用文字列を取得します。</summary>
        private string AdjacentAreasCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // The row's Tag holds the SmokeExhaustArea for that row. The IDs that are listed come
            // from the area object, not from the cell's Value.
            SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;
            var adjacentAreaIDs = (List<uint>)cell.Value;

            string result = "";
            // Names are joined in the order of AdjacentAreaIDs with the separator 、. For IDs 3 and
            // 9, where only 3 resolves to an area named A, the result is A、Unknown compartment. An
            // empty ID list gives an empty string.
            foreach (var adjacentAreaID in area.AdjacentAreaIDs)
            {
                // The separator test looks at the text built so far. So no separator goes before
                // the first name, and an area with an empty name adds nothing and lets the next
                // name follow without a separator.
                if (! string.IsNullOrEmpty(result))
                {
                    result += "、";
                }
                SmokeExhaustArea adjacentArea = document.SmokeExhaustAreas[adjacentAreaID];
                if (adjacentArea != null)
                {
                    result += adjacentArea.Name;
                }
                else
                {
                    // Bug 22265 不正な区画が指定されていた場合でもエラーにならないように「不明な区画」を表示するようにした。
                    result += "Unknown compartment";
                }
            }

            return result;
        }

        /// <summary>セルの描画をします。</summary>
        private void AdjacentAreasCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            // No derived-value colouring applies here. The column has no auto/manual state, so the
            // formatted text is drawn as it is.
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                foreColor, backColor);

                e.Handled = true;
            }
        }

        /// <summary>隣接区画を編集します。</summary>
        private void AdjacentAreasCell_DropDownButtonClicked(object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                // The area is needed only for its ID, which goes into the command argument.
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                // 同じ基準階の区画一覧を作成
                document.SmokeExhaustAreas.GetAreasByBaseFloorName(
                    cell.OwningRow.Cells[(int)ColumnID.BaseFloorName].Value.ToString())
                    .Insert(0, SmokeExhaustArea.CreateInvalidSmokeExhaustArea());

                // GetCellDisplayRectangle with cutOverflow true gives the visible part of the cell
                // in grid client coordinates. Offsetting by the grid's screen origin turns it into
                // screen coordinates for the editor the command opens.
                Rectangle rect = areaDataGridView.GetCellDisplayRectangle(
                    e.ColumnIndex, (e.RowIndex), true);
                // The rectangle is widened by diff on each side, after the amount goes through
                // Application.DpiHelper.ToDevice. With diff 7, X 100 and width 80 become X 93 and
                // width 94.
                int diff = Application.DpiHelper.ToDevice(7);
                rect.Offset(areaDataGridView.PointToScreen(new Point(0, 0)));
                rect.X -= diff;
                rect.Width += diff * 2;

                // The argument takes the form |ID|x,y,width,height, with a trailing comma. For
                // area 5 and rectangle (93, 200, 94, 22) it reads |5|93,200,94,22,.
                string text = $"|{area.ID}|{rect.X},{rect.Y},{rect.Width},{rect.Height},";
                OnCommand("Cmd.Parts.SmokeExhaustAreaRelatedAreaEdit.Adjacent", text);
            }
        }

        /// <summary>隣接区画をルート検索で入力するコマンドを実行します。</summary>
        private void AdjacentAreasCell_ImageButtonClicked(object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                // Only the area ID is passed, as |ID, so this command carries no screen position.
                OnCommand("Cmd.Facility.SmokeExhaustAreaSetAdjacentAreasByRoute",
                    $"|{area.ID}");
            }
        }

        /// <summary>同時排煙区画の表示用文字列を取得します。</summary>
        private string SynchronousAreasCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;
            var adjacentAreaIDs = (List<uint>)cell.Value;

            string result = "";
            // Builds the text the same way as the adjacent-areas helper, but from
            // SynchronousAreaIDs. Names are joined with 、, the fallback text stands in for IDs
            // that do not resolve, and no IDs gives an empty string.
            foreach (var synchronousAreaID in area.SynchronousAreaIDs)
            {
                if (! string.IsNullOrEmpty(result))
                {
                    result += "、";
                }
                SmokeExhaustArea synchronousArea = document.SmokeExhaustAreas[synchronousAreaID];
                if (synchronousArea != null)
                {
                    result += synchronousArea.Name;
                }
                else
                {
                    // Bug 22265 不正な区画が指定されていた場合でもエラーにならないように「不明な区画」を表示するようにした。
                    result += "Unknown compartment";
                }
            }

            return result;
        }
        
        /// <summary>セルの描画をします。</summary>
        private void SynchronousAreasCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            // Drawn like the adjacent-areas column: plain formatted text with no derived-value
            // colouring.
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                    foreColor, backColor);

                e.Handled = true;
            }
        }

        /// <summary>同時排煙区画を編集します。</summary>
        private void SynchronousAreasCell_DropDownButtonClicked(object sender,
            DataGridViewCellEventArgs e)
        {
            // Follows the same steps as the adjacent-areas drop-down and differs only in the
            // command name. Both editors therefore receive the same widened screen rectangle and
            // the same |ID|x,y,w,h, format.
            if (sender is DataGridViewCell cell)
            {
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                // 同じ基準階の区画一覧を作成
                document.SmokeExhaustAreas.GetAreasByBaseFloorName(
                    cell.OwningRow.Cells[(int)ColumnID.BaseFloorName].Value.ToString())
                    .Insert(0, SmokeExhaustArea.CreateInvalidSmokeExhaustArea());

                Rectangle rect = areaDataGridView.GetCellDisplayRectangle(
                    e.ColumnIndex, (e.RowIndex), true);
                int diff = Application.DpiHelper.ToDevice(7);
                rect.Offset(areaDataGridView.PointToScreen(new Point(0, 0)));
                rect.X -= diff;
                rect.Width += diff * 2;

                string text = $"|{area.ID}|{rect.X},{rect.Y},{rect.Width},{rect.Height},";
                OnCommand("Cmd.Parts.SmokeExhaustAreaRelatedAreaEdit.Synchronous", text);
            }
        }

        /// <summary>区画面積の表示用文字列を取得します。</summary>
        private double AreaSizeCell_GetCellDisplayValue(DataGridViewCell cell,
            out bool isAutoValue)
        {
            // A negative stored size marks a derived value: the area's own AreaSize is returned
            // and isAutoValue is set. Zero or more is returned as entered, so -1 yields
            // area.AreaSize and 42.5 yields 42.5.
            isAutoValue = false;
            // The cast requires the cell's Value to be a boxed double.
            double areaSize = (double)cell.Value;

            if (areaSize < 0.0)
            {
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                isAutoValue = true;
                areaSize = area.AreaSize;
            }

            return areaSize;
        }

        /// <summary>セルの描画をします。</summary>
        private void AreaSizeCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Called for the flag only. The text shown is the cell's FormattedValue.
                AreaSizeCell_GetCellDisplayValue(cell, out bool isAutoValue);

                if (isAutoValue && ! selected)
                {
                    foreColor = Color.FromKnownColor(KnownColor.Blue);
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                // The numeric columns pass an extra true to DrawTextItem, which the name and
                // related-area columns do not.
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                    foreColor, backColor, true);

                e.Handled = true;
            }
        }

        /// <summary>必要有効給気量の表示用文字列を取得します。</summary>
        private double RequiredAirVolumeCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // Uses the effective area size, so a derived size feeds this column too. The size is
            // multiplied by 60, so 50 gives 3000.
            var areaSize = AreaSizeCell_GetCellDisplayValue(cell.OwningRow.Cells[(int)ColumnID.AreaSize], out bool isAutoValue);
            return areaSize * 60.0;
        }

        /// <summary>セルの描画をします。</summary>
        private void RequiredAirVolumeCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            // This computed column gets no auto/manual colouring and draws its formatted text in
            // the plain style.
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                    foreColor, backColor, true);

                e.Handled = true;
            }
        }

        /// <summary>セルの描画をします。</summary>
        private void AirSpeedCell_CellContentPainting(object sender,
              DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Air speed text is drawn only when the row's effective diffuser count, read
                // through the check helper, is nonzero. A count of 0 draws an empty string in the
                // cell's colours.
                bool hasValue = DiffuserCheckCell_GetCellDisplayValue(cell, out bool isAutoValue);
                string s = "";
                if (hasValue) s = cell.FormattedValue.ToString();

                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                    foreColor, backColor, true);

                e.Handled = true;
            }
        }

        /// <summary>吸込み気流必要断面積の表示用文字列を取得します。</summary>
        private double RequiredApertureAreaCell_GetCellDisplayValue(DataGridViewCell cell)
        {
            // Required air volume (area size × 60) is divided by air speed × 3600. With area size
            // 50 and air speed 1, that is 3000 / 3600 ≈ 0.833.
            var requiredAirVolume = RequiredAirVolumeCell_GetCellDisplayValue(cell.OwningRow.Cells[(int)ColumnID.RequiredAirVolume]);
            // Air speed is read raw from its cell and cast to double, not resolved through a
            // helper.
            var airSpeed = (double)cell.OwningRow.Cells[(int)ColumnID.AirSpeed].Value;
            return requiredAirVolume / (airSpeed * 3600.0);
        }

        /// <summary>セルの描画をします。</summary>
        private void RequiredApertureAreaCell_CellContentPainting(object sender,
              DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                string s = cell.FormattedValue.ToString();
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds,
                    foreColor, backColor, true);

                e.Handled = true;
            }
        }

        /// <summary>給気口開口率の表示用文字列を取得します。</summary>
        private List<double> ApertureRatioCell_GetCellDisplayValue(DataGridViewCell cell,
            out bool isAutoValue)
        {
            isAutoValue = false;
            List<double> apertureRatios;

            // A negative stored ratio marks a derived value, and the ratios come from
            // cacheDiffusersByAreas for the area. A non-negative value is returned as a
            // one-element list.
            if ((double)cell.Value < 0.0)
            {
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                apertureRatios = cacheDiffusersByAreas.GetDiffuserApertureRatios(area.ID);
                // When the diffuser count was entered by hand (stored value 0 or more), the cached
                // ratios are kept only if there is exactly one; zero, two or more ratios give an
                // empty list. With a derived count, the cached list is returned whatever its
                // length.
                if ((int)cell.OwningRow.Cells[colIndexDiffuserCount].Value >= 0 &&
                    apertureRatios.Count != 1)
                {
                    apertureRatios = new List<double>();
                }

                // Set in both derived cases, even when the list was replaced by an empty one.
                isAutoValue = true;
            }
            else
            {
                apertureRatios = new List<double>();
                apertureRatios.Add((double)cell.Value);
            }

            return apertureRatios;
        }

        /// <summary>セルの描画をします。</summary>
        private void ApertureRatioCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Derived ratios are drawn blue when not selected. Entered ratios are drawn in a
                // bold copy of the style's font, whether selected or not.
                ApertureRatioCell_GetCellDisplayValue(cell, out bool isAutoValue);
                var font = e.Style.Font;
                if (isAutoValue)
                {
                    if (! selected)
                    {
                        foreColor = Color.FromKnownColor(KnownColor.Blue);
                    }
                }
                else
                {
                    font = new Font(font, FontStyle.Bold);
                }

                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, cell.FormattedValue.ToString(), font, bounds,
                    foreColor, backColor, true);

                e.Handled = true;
            }
        }

        /// <summary>給気口個数の表示用文字列を取得します。</summary>
        private int DiffuserCountCell_GetCellDisplayValue(DataGridViewCell cell,
               out bool isAutoValue)
        {
            isAutoValue = false;
            int diffuserCount;

            // A negative stored count marks a derived value, taken from cacheDiffusersByAreas for
            // the area. Zero or more is returned as entered, so -1 gives the cached count and 3
            // gives 3.
            if ((int)cell.Value < 0)
            {
                SmokeExhaustArea area = cell.OwningRow.Tag as SmokeExhaustArea;

                diffuserCount = cacheDiffusersByAreas.GetDiffuserCount(area.ID);
                isAutoValue = true;
            }
            else
            {
                diffuserCount = (int)cell.Value;
            }

            return diffuserCount;
        }

        /// <summary>セルの描画をします。</summary>
        private void DiffuserCountCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Same colouring rule as the aperture ratio column: blue when derived and not
                // selected, bold when entered.
                DiffuserCountCell_GetCellDisplayValue(cell, out bool isAutoValue);
                var font = e.Style.Font;
                if (isAutoValue)
                {
                    if (! selected)
                    {
                        foreColor = Color.FromKnownColor(KnownColor.Blue);
                    }
                }
                else
                {
                    font = new Font(font, FontStyle.Bold);
                }

                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, cell.FormattedValue.ToString(), font, bounds,
                    foreColor, backColor);

                e.Handled = true;
            }
        }

        /// <summary>給気口個数を設定するリストボックスを作成します。</summary>
        private void DiffuserCountCell_DropDownButtonClicked(object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool isAutoValue = false;
                int diffuserCount = DiffuserCountCell_GetCellDisplayValue(cell, out isAutoValue);
                // The list opens only for a nonzero effective count. A count of 0 is set through
                // the diffuser check column's list.
                if (diffuserCount != 0)
                {
                    ValueList valueList = new ValueList();
                    // Offers counts 1 to 8, labelled with the suffix 個. Item index i holds count
                    // i+1, which is why SelectedIndex is the count minus 1 and the selection
                    // handler adds 1 back.
                    for (int index = 1; index <= 8; index++)
                    {
                        valueList.Add($"{index.ToString()} 個", index.ToString());
                    }
                    Rectangle rect = areaDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, (cell.RowIndex), true);
                    rect.Offset(areaDataGridView.PointToScreen(new Point(0, 0)));
                    // The ValueList is stored in Tag and also handed to SetDropDownItems under the
                    // name CountValueList.
                    var listBox = new DropDownFormListBox
                    {
                        Tag = valueList
                    };
                    listBox.SetDropDownItems("CountValueList", valueList);
                    listBox.SelectedIndex = diffuserCount - 1;
                    // The list is placed from the cell's screen rectangle, which is not widened
                    // here, unlike the related-area editors.
                    listBox.CalcBounds(rect);
                    // Each click creates a new list box and subscribes the handler to it.
                    listBox.Selected += DiffuserCountCell_DropDownSelected;
                    listBox.Show(areaDataGridView);
                }
            }
        }

        /// <summary>給気口個数を設定します。</summary>
        private void DiffuserCountCell_DropDownSelected(object sender,
            SelectedIndexEventArgs e)
        {
            // The list box does not pass the cell, so the grid's current cell stands for the cell
            // whose button opened the list. With no current cell, nothing is written.
            var cell = areaDataGridView.CurrentCell;
            if (cell == null)
            {
                return;
            }

            // Maps the list index back to a count: index 0 is 1 and index 7 is 8.
            var newDiffuserCount = e.Index + 1;
            DiffuserCountCell_SetDiffuserCount(cell, newDiffuserCount);
        }

        /// <summary>給気口個数を設定します。</summary>
        private void DiffuserCountCell_SetDiffuserCount(DataGridViewCell cell, int diffuserCount)
        {
            // Compares against the effective old count. A derived count equal to the new one
            // therefore leaves the cell untouched and still derived; for example, a cached 2 and a
            // chosen 2 change nothing.
            int diffuserCountOld = DiffuserCountCell_GetCellDisplayValue(
                cell, out bool isAutoValueOld);

            // 現在の給気口数と異なっていれば
            if (diffuserCountOld != diffuserCount)
            {
                // 表示を更新します。
                cell.Value = diffuserCount;
                // The non-negative value written above turns a derived count into an entered one.
                // Only when the old effective count was 0 is AutoSelectionDiffuserRow called on
                // the row, after the new value is stored.
                if (diffuserCountOld == 0)
                {
                    AutoSelectionDiffuserRow(cell.OwningRow);
                }

                // 給気口数が自動値から手動値に変わる場合は、DocumentにApplyする必要があり
                // ます。
                string commandLine = "";
                // AddUpdateCommandLine fills commandLine through ref, starting from an empty
                // string. The command runs only when it returns true.
                if (AddUpdateCommandLine(cell, ref commandLine))
                {
                    OnCommand(commandLine);
                }
            }
        }

        /// <summary>給気口を設置を設定するチェックボックスを表示しているかどうか
        /// を返す。</summary>
        private bool DiffuserCheckCell_GetCellDisplayValue(DataGridViewCell cell,
            out bool isAutoValue)
        {
            // Both the result and isAutoValue come from the diffuser count cell of the same row,
            // so any cell of the row can be passed in. The result is true for any nonzero
            // effective count.
            int result = DiffuserCountCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexDiffuserCount], out isAutoValue);
            return result != 0;
        }

        /// <summary>セルの描画をします。</summary>
        private void DiffuserCheckCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                // Colouring follows the diffuser count's auto/manual state, because the flag is
                // read from that column.
                DiffuserCheckCell_GetCellDisplayValue(cell, out bool isAutoValue);
                var font = e.Style.Font;
                if (isAutoValue)
                {
                    if (! selected)
                    {
                        foreColor = Color.FromKnownColor(KnownColor.Blue);
                    }
                }
                else
                {
                    font = new Font(font, FontStyle.Bold);
                }
                Rectangle bounds = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, cell.FormattedValue.ToString(), font, bounds,
                    foreColor, backColor);

                e.Handled = true;
            }
        }

        /// <summary>給気口を設置を設定するコンボボックスを表示します。</summary>
        private void DiffuserCheckCell_DropDownButtonClicked(object sender,
            DataGridViewCellEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                // The list has two entries: しない at index 0 with value False, and する at index 1
                // with value True. The current selection is する whenever the effective diffuser
                // count is nonzero.
                bool isChecked = DiffuserCheckCell_GetCellDisplayValue(cell, out bool isAutoValue);
                ValueList valueList = new ValueList();
                bool value0 = false;
                valueList.Add("しない", value0.ToString());
                bool value1 = true;
                valueList.Add("する", value1.ToString());

                // Opens at the cell's unwidened screen rectangle, like the diffuser count list.
                Rectangle rect = areaDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, (cell.RowIndex), true);
                rect.Offset(areaDataGridView.PointToScreen(new Point(0, 0)));
                var listBox = new DropDownFormListBox
                {
                    Tag = valueList
                };
                listBox.SetDropDownItems("ValueList", valueList);
                int selectedIndex = isChecked == false ? 0 : 1;
                listBox.SelectedIndex = selectedIndex;
                listBox.CalcBounds(rect);
                listBox.Selected += DiffuserCheckCell_DropDownSelected;
                listBox.Show(areaDataGridView);
            }
        }

        /// <summary>選択された給気口の設置有無に応じて給気口個数を設定します。</summary>
        private void DiffuserCheckCell_DropDownSelected(object sender,
            SelectedIndexEventArgs e)
        {
            var diffuserCheckCell = areaDataGridView.CurrentCell;
            if (diffuserCheckCell == null)
            {
                return;
            }

            // Index 0 sets count 0 and any other index sets count 1. If the effective count
            // already equals that value, SetDiffuserCount changes nothing.
            var diffuserCount = e.Index == 0 ? 0 : 1;
            // The value is written to the count column of the same row, not to the check cell
            // itself.
            var diffuserCountCell = diffuserCheckCell.OwningRow.Cells[colIndexDiffuserCount];
            DiffuserCountCell_SetDiffuserCount(diffuserCountCell, diffuserCount);
        }

        /// <summary>給気口の断面の表示用文字列を取得します。</summary>
        private List<Tuple<double, double>> DiffuserSizeCell_GetCellDisplayValue(
            DataGridViewCell cell, out bool isAutoValue)
        {
            isAutoValue = false;
            List<Tuple<double, double>> diffuserSizes;
            // Here null, not a negative number, marks a derived value, and the sizes for the area
            // come from cacheDiffusersByAreas. Otherwise the cell holds a single Tuple<double,
            // double>, which is returned as a one-element list.
            if (cell.Value == null)
            {
                SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

                diffuserSizes = cacheDiffusersByAreas.GetDiffuserSizes(area.ID);
                isAutoValue = true;
            }
            else
            {
                diffuserSizes = new List<Tuple<double, double>>();
                diffuserSizes.Add((Tuple<double, double>)cell.Value);
            }
            return diffuserSizes;
        }

        /// <summary>セルの描画をします。</summary>
        private void DiffuserSizeCell_CellContentPainting(object sender,
            DataGridViewCellContentPaintingEventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color foreColor, backColor;
                if (selected)
                {
                    foreColor = e.Style.SelectionForeColor;
                    backColor = e.Style.SelectionBackColor;
                }
                else
                {
                    foreColor = e.Style.ForeColor;
                    backColor = e.Style.BackColor;
                }

                DiffuserSizeCell_GetCellDisplayValue(cell, out bool isAutoValue);
                var font = e.Style.Font;
                if (isAutoValue)
                {
                    if (! selected)
                    {
                        foreColor = Color.FromKnownColor(KnownColor.Blue);
                    }
                }
                else
                {
                    // Entered sizes get a bold copy of the style's font. Derived ones keep the
                    // style's font and turn blue when not selected.
                    font = new Font(font, FontStyle.Bold);
                }

                var area = (SmokeExhaustArea)cell.OwningRow.Tag;
                Image image;
                // The icon depends on the fixture type cached for the area. Diffuser and
                // EdgeWovenWire each have an image, and any other type gets none.
                switch (cacheDiffusersByAreas.GetFixtureType(area.ID))
                {
                    case SmokeExhaustFixtureType.Diffuser:
                        image = Application.SmallImages["Cmd.Parts.SpotPartsCreate.Smoke"];
                        break;

                    case SmokeExhaustFixtureType.EdgeWovenWire:
                        image = Application.SmallImages["Cmd.Parts.SpotPartsCreate.EdgeWovenWire"];
                        break;

                    default:
                        image = null;
                        break;
                }

                // Icon and text are drawn only when the diffuser availability cell of the row
                // resolves to a nonzero diffuser count. Otherwise an empty string is drawn in
                // place of the size. The out value is not used.
                if (DiffuserCheckCell_GetCellDisplayValue(cell.OwningRow.Cells[(int)ColumnID.DiffuserAvailability], out bool dummy))
                {
                    Rectangle bounds = e.Bounds;
                    ControlPaint.DrawImageItem(
                        e.Graphics, image, cell.FormattedValue.ToString(),
                        font, bounds, foreColor, backColor);
                }
                else
                {
                    Rectangle bounds = e.Bounds;
                    string displayString = "";
                    ControlPaint.DrawTextItem(e.Graphics, displayString, font, bounds,
                        foreColor, backColor);
                }

                e.Handled = true;
            }
        }

        #endregion
    }
}
