/*
 * Shows symbol templates for the replace command in a grid, with one row added per template by
 * SetTemplates. Each row has an enable check kept in the check cell's Tag, a rotated thumbnail, an
 * editable name and height, an alignment picker and a count. When exactly one row is selected, the
 * panel renders a larger preview and a checklist of that template's replacement texts, and both
 * write changes straight back into the template. Name, height and alignment edits started on an
 * already-selected row apply to every selected row through the shared selectedRowIndexs list,
 * which MouseDown fills and CellEndEdit or the drop-down close consume. A click in a cell's
 * dropper zone closes the host form with Abort, after which SpuitType and SpuitingTemplateInfos
 * describe the target; GetTemplates returns the templates after copying the check states into
 * them.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static ValleLia.Commands.Electric.ElectricReplace;
using static ValleLia.Tools.PlanHeightSettings;
using ButtonState = ValleLia.Forms.ButtonState;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Electric
{
    // 表記の置き換えのコマンドパネルです。
    public partial class ElectricReplaceSymbolPanel : UserControl
    {
        /// <summary>
        /// Column indexes into symbolDataGridView: 0 is the enable check, drawn by CellPainting
        /// from the cell's bool Tag, and 4 is the alignment cell, whose Tag holds an Alignment.
        /// Other code uses the literals 1 (thumbnail), 2 (name), 3 (height) and 5 (count).
        /// </summary>
        private const int colCheck = 0;
        private const int colAlignment = 4;

        /// <summary>
        /// Builds every preview bitmap and resolves a template's EntityIDs into entities; both the
        /// row thumbnails and the large preview go through it.
        /// </summary>
        private ElectricReplace command;
        private Layout layout;
        private Viewport viewport;

        /// <summary>
        /// One ButtonState per grid column, sized in the constructor. CellPainting reads it when
        /// drawing the dropper button in columns 2 and 3 and the combo button in column 4.
        /// </summary>
        private ButtonState[] buttonStates;

        /// <summary>
        /// Created by MouseDown on the alignment column; OnAlignmentDropDownClosed reads its
        /// BaseAlignment and then sets this back to null.
        /// </summary>
        private TextCreatePanelAlignmentDropDown alignmentDropDown;
        /// <summary>
        /// Cell hit by the last qualifying MouseDown in columns 2, 3 or 4 of a selected row.
        /// SpuitType and SpuitingTemplateInfos derive their answers from it, and
        /// OnAlignmentDropDownClosed resets it to null.
        /// </summary>
        private DataGridViewCell editingCell;
        /// <summary>
        /// The Load handler compares this with the row count to decide whether to scroll to the
        /// current row.
        /// </summary>
        private int startSelectionRowIndex;

        /// <summary>
        /// Templates a dropper pick applies to: the rows recorded in selectedRowIndexs when there
        /// are any, otherwise the row of editingCell. The list is empty when neither exists.
        /// </summary>
        public List<ElectricSymbolTemplateInfo> SpuitingTemplateInfos
        {
            get
            {
                List<ElectricSymbolTemplateInfo> ret = new List<ElectricSymbolTemplateInfo>();
                if (this.selectedRowIndexs.Count > 0)
                {
                    foreach (int index in this.selectedRowIndexs)
                    {
                        ret.Add((ElectricSymbolTemplateInfo)this.symbolDataGridView.Rows[index].Tag);
                    }
                }
                else
                {
                    if (this.editingCell != null)
                    {
                        if (this.editingCell.RowIndex >= 0 && this.editingCell.RowIndex < this.symbolDataGridView.Rows.Count)
                        {
                            ret.Add((ElectricSymbolTemplateInfo)this.symbolDataGridView.Rows[this.editingCell.RowIndex].Tag);
                        }
                        else
                        {
                            // An editingCell whose row index no longer fits the grid yields null
                            // here, unlike the empty list returned when editingCell is null.
                            return null;
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Returns Name when editingCell is in column 2 and Height when it is in column 3. It
        /// returns None when editingCell is null, is the alignment cell, or has a row index outside
        /// the grid.
        /// </summary>
        public SpuitTypes SpuitType
        {
            get
            {
                if (this.editingCell != null)
                {
                    if (this.editingCell.RowIndex >= 0 && 
                        this.editingCell.RowIndex < this.symbolDataGridView.Rows.Count)
                    {
                        if (this.editingCell.ColumnIndex == 2)
                        {
                            return SpuitTypes.Name;
                        }
                        else if (this.editingCell.ColumnIndex == 3)
                        {
                            return SpuitTypes.Height;
                        }
                    }
                    return SpuitTypes.None;
                }
                return SpuitTypes.None;
            }
        }
        /// <summary>
        /// The getter falls back to 0 when the grid has no current row, so "no row" and the first
        /// row read the same. The setter ignores out-of-range indexes and hidden rows; otherwise it
        /// makes column 1 of that row the current cell and marks the row selected.
        /// </summary>
        public int CurrentRowIndex
        {
            get
            {
                if (this.symbolDataGridView.CurrentRow != null)
                {
                    return this.symbolDataGridView.CurrentRow.Index;
                }
                return 0;
            }
            set
            {
                if (value >= 0 && value < this.symbolDataGridView.Rows.Count)
                {
                    if (this.symbolDataGridView.Rows[value].Visible)
                    {
                        this.symbolDataGridView.CurrentCell = this.symbolDataGridView.Rows[value].Cells[1];
                        this.symbolDataGridView.Rows[value].Selected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Template tagged on the single selected row. It is null when zero or several rows are
        /// selected, or when the Tag isn't an ElectricSymbolTemplateInfo.
        /// </summary>
        private ElectricSymbolTemplateInfo SelectedTemplateInfo
        {
            get
            {
                DataGridViewRow row = this.SelectedRow;
                if (row != null)
                {
                    return row.Tag as ElectricSymbolTemplateInfo;
                }
                return null;
            }
            set
            {

            }
        }
        /// <summary>
        /// Returns a row only when exactly one row is selected. With a multi-selection, the
        /// preview, rotation and checklist handlers, which read SelectedTemplateInfo, act as if
        /// nothing were selected.
        /// </summary>
        private DataGridViewRow SelectedRow
        {
            get
            {
                if (this.symbolDataGridView.SelectedRows.Count == 1)
                {
                    DataGridViewRow row = null;
                    foreach (DataGridViewRow a in this.symbolDataGridView.SelectedRows)
                    {
                        row = a;
                        break;
                    }
                    if (row != null)
                    {
                        return row;
                    }
                }
                return null;
            }
            set
            {

            }
        }

        /// <summary>
        /// Linear scan that returns the first row whose Tag compares equal to templateInfo with ==,
        /// or null when none does.
        /// </summary>
        private DataGridViewRow GetRowOfTemplateInfo(ElectricSymbolTemplateInfo templateInfo)
        {
            foreach (DataGridViewRow row in this.symbolDataGridView.Rows)
            {
                if ((row.Tag as ElectricSymbolTemplateInfo) == templateInfo)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Row indexes that an edit or drop-down applies to, created in the constructor. MouseDown
        /// clears it and refills it from the selected rows when it starts a name, height or
        /// alignment action; CellEndEdit adds to it and clears it when done. CellPainting draws
        /// every listed row as selected even if the grid's own selection differs.
        /// </summary>
        public List<int> selectedRowIndexs;

        /// <summary>
        /// The thumbnail is three quarters of the symbol column's width and of the row template
        /// height, using integer division. An 80-pixel column and 30-pixel rows give 60 by 22,
        /// since 90 / 4 truncates to 22.
        /// </summary>
        public Size GetBitmapSize()
        {
            Size ret = new Size();
            ret.Width = this.symbolDataGridView.Columns[1].Width * 3 / 4;
            ret.Height = this.symbolDataGridView.RowTemplate.Height * 3 / 4;
            return ret;
        }
        /// <summary>
        /// Rebuilds the symbol thumbnails of the template's row at GetBitmapSize, turned by the
        /// template's angle: the checked image as drawn, the unchecked one greyed. The symbol
        /// cell keeps both in its Tag (the check click swaps them) and shows the one for the
        /// row's current check state.
        /// </summary>
        private void UpdateTemplateImage(ElectricSymbolTemplateInfo template)
        {
            // Every row tagged with this template is refreshed; rows holding other templates are
            // skipped.
            foreach (DataGridViewRow row in this.symbolDataGridView.Rows)
            {
                if (row.Tag != template)
                {
                    continue;
                }
                PreviewBitmapArg arg1 = new PreviewBitmapArg();
                // The view carries the template's RotateAngle, so thumbnails turn with the rotate
                // buttons.
                arg1.View = new ValleLia.Math.View(0.0, 0.0, template.Setting.RotateAngle);
                arg1.ViewScale = 0.0;
                arg1.BitmapSize = GetBitmapSize();
                // The bitmap background is the grid's default cell back color, which
                // DrawImageDisabled also receives below for the greyed copy.
                arg1.BackColor = this.symbolDataGridView.DefaultCellStyle.BackColor;
                arg1.Hidden = false;
                arg1.ShowBasepoint = false;
                PreviewBitmapEntitiesArg arg2 = new PreviewBitmapEntitiesArg();
                arg2.EnabledMinWH = true;

                SymbolImages images = new SymbolImages();
                images.ImageOfChecked = this.command.CreatePreviewBitmap(this.command.GetEntitiesOfIDs(template.EntityIDs), arg1, arg2);
                // If CreatePreviewBitmap returns null, both images stay null and the cell shows no
                // image. Otherwise the unchecked image is a greyed copy made with the WinForms
                // ControlPaint, written out in full because ControlPaint is aliased to the
                // ValleLia class in this file.
                if (images.ImageOfChecked != null)
                {
                    images.ImageOfUnchecked = new Bitmap(images.ImageOfChecked.Width, images.ImageOfChecked.Height);
                    using (Graphics g = Graphics.FromImage(images.ImageOfUnchecked))
                    {
                        System.Windows.Forms.ControlPaint.DrawImageDisabled(g, images.ImageOfChecked, 0, 0, arg1.BackColor);
                    }
                }

                // The old pair is disposed only after the cell points at the new one, so the cell
                // is never left holding a disposed bitmap during the swap.
                SymbolImages old = row.Cells[1].Tag as SymbolImages;
                row.Cells[1].Tag = images;
                // A check Tag that is not a bool, such as null, counts as checked; only an
                // explicit false picks the greyed image.
                row.Cells[1].Value = (row.Cells[colCheck].Tag is bool check && !check) ? images.ImageOfUnchecked : images.ImageOfChecked;
                if (old != null)
                {
                    old.ImageOfChecked?.Dispose();
                    old.ImageOfUnchecked?.Dispose();
                }
                // Repaints just this cell, because CellPainting draws column 1 from e.Value.
                this.symbolDataGridView.InvalidateCell(row.Cells[1]);
            }
        }
        // 表記の置き換えのコマンドパネルに表示するリストのデータを設定します。
        public void SetTemplates(Layout layout, Viewport viewport, List<ElectricSymbolTemplateInfo> templateInfos, bool firstSet)
        {
            this.layout = layout;
            this.viewport = viewport;
            // The counter advances only for templates with no name, so names "", "A", "" become
            // "Symbol 1", "A", "Symbol 2". The generated name is written into the template's
            // Setting, not only into the cell.
            int i = 0;
            foreach (ElectricSymbolTemplateInfo template in templateInfos)
            {
                if (string.IsNullOrEmpty(template.Setting.Name))
                {
                    i++;
                    template.Setting.Name = string.Format("Symbol {0}", i);
                }
                // Each template gets a new row after any rows already present. The row's Tag is
                // the template itself, which every handler uses to write edits back.
                int newRowIndex = this.symbolDataGridView.Rows.Add();
                DataGridViewRow row = this.symbolDataGridView.Rows[newRowIndex];

                row.Tag = template;

                bool enabled = template.Setting.Enabled;
                // The enabled flag lives in the check cell's Tag, not its Value; CellPainting, the
                // check-click handler and GetTemplateEnabled all read it from there.
                row.Cells[colCheck].Tag = enabled;

                string name = template.Setting.Name;
                row.Cells[2].Value = name;


                double height = template.Setting.Height;
                // Stored as a double. CellEndEdit also writes a double back, and
                // GetTemplateHeight's cast relies on that.
                row.Cells[3].Value = height;

                Alignment aligment = template.Setting.Aligment;
                // The alignment is kept in the Tag; CellPainting turns it into an image name and
                // the alignment drop-down writes it back.
                row.Cells[colAlignment].Tag = aligment;

                row.Cells[5].Value = template.GetGroupingEntitiesCount();

                // This must come after the check Tag is set, because the image shown depends on
                // the check state.
                UpdateTemplateImage(template);
            }

            // Called directly with null arguments to refresh the preview and subscript list for
            // whatever selection the grid holds after the rows were added.
            this.SymbolDataGridView_SelectionChanged(null, null);
        }
        /// <summary>
        /// Returns the tagged templates in row order. It first copies each row's check state into
        /// Setting.Enabled, because the check-click handler only changes the cell Tag.
        /// </summary>
        public List<ElectricSymbolTemplateInfo> GetTemplates()
        {
            List<ElectricSymbolTemplateInfo> ret = new List<ElectricSymbolTemplateInfo>();
            foreach (DataGridViewRow row in this.symbolDataGridView.Rows)
            {
                ElectricSymbolTemplateInfo template = row.Tag as ElectricSymbolTemplateInfo;
                if (template != null)
                {
                    template.Setting.Enabled = GetTemplateEnabled(row.Index);
                    ret.Add(template);
                }
            }
            return ret;
        }
        /// <summary>
        /// Unboxes the check cell's Tag, so a row whose Tag is not a bool throws. Rows created by
        /// SetTemplates always get a bool there.
        /// </summary>
        public bool GetTemplateEnabled(int index)
        {
            return (bool)this.symbolDataGridView.Rows[index].Cells[colCheck].Tag;
        }
        /// <summary>
        /// The cast expects a string in cell 2; SetTemplates and CellEndEdit store only strings or
        /// null there.
        /// </summary>
        public string GetTemplateName(int index)
        {
            return (string)this.symbolDataGridView.Rows[index].Cells[2].Value;
        }
        public double GetTemplateHeight(int index)
        {
            // Cell 3 holds the height as a double, set in SetTemplates and CellEndEdit.
            return (double)this.symbolDataGridView.Rows[index].Cells[3].Value;
        }
        /// <summary>
        /// Pair of thumbnails kept in the symbol cell's Tag: the rendered image and its greyed
        /// copy. One of them is moved into the cell's Value as the row's check state changes, and
        /// UpdateTemplateImage disposes a pair it replaces.
        /// </summary>
        public class SymbolImages
        {
            public Bitmap ImageOfChecked;
            public Bitmap ImageOfUnchecked;
        }
        /// <summary>
        /// Handles left clicks in the grid's non-selecting columns; the designer lists only column
        /// 0. The new state is the opposite of the clicked row's. It goes to every selected row
        /// when the clicked row is selected, otherwise to the clicked row only. For example,
        /// clicking an unchecked row that is selected together with two checked rows checks all
        /// three.
        /// </summary>
        private void SymbolDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (e.RowIndex < this.symbolDataGridView.Rows.Count &&
                    e.Button == MouseButtons.Left)
                {
                    bool check = !(bool)this.symbolDataGridView.Rows[e.RowIndex].Cells[colCheck].Tag;
                    List<DataGridViewRow> rows = new List<DataGridViewRow>();

                    if (this.symbolDataGridView.Rows[e.RowIndex].Selected && this.symbolDataGridView.SelectedRows != null)
                    {
                        foreach (DataGridViewRow row in this.symbolDataGridView.SelectedRows)
                        {
                            rows.Add(row);
                        }
                    }
                    else
                    {
                        rows.Add(this.symbolDataGridView.Rows[e.RowIndex]);
                    }

                    foreach (DataGridViewRow row in rows)
                    {
                        row.Cells[colCheck].Tag = check;
                        this.symbolDataGridView.InvalidateCell(row.Cells[colCheck]);

                        // The cast expects UpdateTemplateImage to have stored a SymbolImages pair
                        // already. If that row's preview failed, both images are null and the cell
                        // shows nothing.
                        SymbolImages si = (SymbolImages)row.Cells[1].Tag;
                        if (check)
                        {
                            Bitmap image = si.ImageOfChecked;
                            row.Cells[1].Value = image;
                        }
                        else
                        {
                            Bitmap image = si.ImageOfUnchecked;
                            row.Cells[1].Value = image;
                        }
                        this.symbolDataGridView.InvalidateCell(row.Cells[1]);
                    }
                }
            }
        }
        /// <summary>
        /// Paints every data cell by hand and sets Handled, so the grid itself draws only the
        /// borders. Header cells, with a row index of −1, fall through to default painting.
        /// </summary>
        private void SymbolDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (e.RowIndex < this.symbolDataGridView.Rows.Count)
                {
                    // Bit 5 of the state is DataGridViewElementStates.Selected (value 32). Rows
                    // listed in selectedRowIndexs are also drawn as selected, so the rows of a
                    // multi-row edit stay highlighted.
                    bool selected = (((int)e.State >> 5) & 1) != 0;
                    if (this.selectedRowIndexs.Contains(e.RowIndex))
                    {
                        selected = true;
                    }

                    if (e.ColumnIndex == colCheck)
                    {
                        bool check = (bool)this.symbolDataGridView.Rows[e.RowIndex].Cells[colCheck].Tag;
                        CheckBoxState state = check ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;

                        if (selected)
                        {
                            Color backColor = e.CellStyle.SelectionBackColor;
                            Rectangle bounds = e.CellBounds;
                            ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
                        }
                        else
                        {
                            Color backColor = e.CellStyle.BackColor;
                            Rectangle bounds = e.CellBounds;
                            ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
                        }

                        Rectangle bounds2 = e.CellBounds;
                        // The check box is drawn from the Tag over the whole cell, after the
                        // background fill.
                        ControlPaint.DrawCheckBox(e.Graphics, bounds2, state);

                    }
                    else if (e.ColumnIndex == 1)
                    {
                        Rectangle rect = e.CellBounds;

                        Color foreColor = default(Color);
                        Color backColor = default(Color);
                        if (selected)
                        {
                            foreColor = e.CellStyle.SelectionForeColor;
                            backColor = e.CellStyle.SelectionBackColor;
                        }
                        else
                        {
                            foreColor = e.CellStyle.ForeColor;
                            backColor = e.CellStyle.BackColor;
                        }

                        Rectangle bounds = e.CellBounds;
                        // e.Value is the bitmap chosen from the row's SymbolImages, drawn through
                        // the ValleLia ControlPaint with empty text.
                        ControlPaint.DrawImageItem(e.Graphics, (Image)e.Value, "", this.symbolDataGridView.Font, bounds, foreColor, backColor);
                    }
                    else
                    {
                        // Name and height share one layout: background, then text, then a square
                        // dropper button at the right edge on selected rows.
                        if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
                        {
                            Rectangle rect = e.CellBounds;

                            Color foreColor = default(Color);
                            Color backColor = default(Color);
                            if (selected)
                            {
                                foreColor = e.CellStyle.SelectionForeColor;
                                backColor = e.CellStyle.SelectionBackColor;
                            }
                            else
                            {
                                foreColor = e.CellStyle.ForeColor;
                                backColor = e.CellStyle.BackColor;
                            }

                            Rectangle bounds = e.CellBounds;
                            ControlPaint.FillRectangle(e.Graphics, bounds, backColor);

                            if (e.ColumnIndex == 2)
                            {
                                ControlPaint.DrawTextItem(e.Graphics, (string)e.Value, e.CellStyle.Font, rect, foreColor);
                            }
                            else if (e.ColumnIndex == 3)
                            {
                                // After an edit the height is a double, so it is drawn through
                                // ToString; a null value draws no text.
                                if (e.Value != null)
                                {
                                    ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font, rect, foreColor);
                                }
                            }

                            if (selected)
                            {

                                Rectangle bounds2 = e.CellBounds;

                                // The square is as wide as the cell is tall and sits flush right:
                                // a 30-pixel-high cell ending at x=200 gets a button from 170 to
                                // 200. MouseDown's fixed 30-pixel hit zone lines up with it when
                                // rows are 30 pixels high.
                                bounds2.X = bounds2.Right - (bounds2.Height);
                                bounds2.Width = bounds2.Height;
                                Color back = e.CellStyle.SelectionBackColor;
                                // buttonStates is indexed by column, so each column draws its
                                // button with its own state.
                                ButtonState state = this.buttonStates[e.ColumnIndex];
                                string imageName = "Dropper";
                                ControlPaint.DrawImageButton(e.Graphics, bounds2, imageName, back, state);
                            }
                        }
                        else if (e.ColumnIndex == colAlignment)
                        {
                            Alignment alignment = (Alignment)this.symbolDataGridView.Rows[e.RowIndex].Cells[colAlignment].Tag;

                            // The image key is a fixed prefix plus the enum member's name. When
                            // the lookup yields null, only the filled background is drawn.
                            string name = "SteelAlignV" + alignment.ToString();
                            Color foreColor = default(Color);
                            Color backColor = default(Color);
                            if (selected)
                            {
                                foreColor = e.CellStyle.SelectionForeColor;
                                backColor = e.CellStyle.SelectionBackColor;
                            }
                            else
                            {
                                foreColor = e.CellStyle.ForeColor;
                                backColor = e.CellStyle.BackColor;
                            }

                            Rectangle tmprectangle1 = e.CellBounds;
                            ControlPaint.FillRectangle(e.Graphics, tmprectangle1, backColor);
                            Image image = SmallImages[name];
                            if (image != null)
                            {
                                string tooltiptext;
                                // Picks the label passed along with the image for each alignment;
                                // an unlisted value gets "Unknown".
                                switch (alignment)
                                {
                                    case Alignment.LeftBottom: tooltiptext = "Lower left"; break;
                                    case Alignment.Bottom: tooltiptext = "Bottom"; break;
                                    case Alignment.RightBottom: tooltiptext = "Lower right"; break;
                                    case Alignment.Left: tooltiptext = "Left"; break;
                                    case Alignment.Center: tooltiptext = "Center"; break;
                                    case Alignment.Right: tooltiptext = "Right"; break;
                                    case Alignment.LeftTop: tooltiptext = "Upper left"; break;
                                    case Alignment.Top: tooltiptext = "Top"; break;
                                    case Alignment.RightTop: tooltiptext = "Upper right"; break;
                                    default: tooltiptext = "Unknown"; break;
                                }

                                // セルの内容をペイントする
                                Rectangle tmprectangle2 = e.CellBounds;
                                ControlPaint.DrawImageItem(e.Graphics,
                                    image, tooltiptext, this.symbolDataGridView.Font, tmprectangle2, foreColor, backColor);
                            }

                            // ドロップダウン ボタンをペイントする
                            if (selected)
                            {
                                // The combo button bounds come from the cell through
                                // GetComboBoxButtonBounds, and the button is drawn only on
                                // selected rows, like the dropper.
                                Rectangle tmprectangle2 = ControlPaint.GetComboBoxButtonBounds(e.CellBounds);
                                ButtonState state = this.buttonStates[e.ColumnIndex];
                                ControlPaint.DrawComboButton(e.Graphics, tmprectangle2, state);
                            }
                        }
                        else if (e.ColumnIndex == 5)
                        {

                            Color foreColor = default(Color);
                            Color backColor = default(Color);
                            if (selected)
                            {
                                foreColor = e.CellStyle.SelectionForeColor;
                                backColor = e.CellStyle.SelectionBackColor;
                            }
                            else
                            {
                                foreColor = e.CellStyle.ForeColor;
                                backColor = e.CellStyle.BackColor;
                            }

                            Rectangle tmprectangle = e.CellBounds;
                            ControlPaint.FillRectangle(e.Graphics, tmprectangle, backColor);
                            // The read-only count is drawn as text; a null value leaves only the
                            // background.
                            if (e.Value != null)
                            {
                                Rectangle tmprectangle2 = e.CellBounds;
                                ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font, tmprectangle2, foreColor);
                            }
                        }
                    }

                    // Only the border part is left to the grid; Handled stops it from painting
                    // over the parts drawn above.
                    Rectangle rect1 = e.CellBounds;
                    e.Paint(rect1, DataGridViewPaintParts.Border);
                    e.Handled = true;

                }
            }

        }


        /// <summary>
        /// Rebuilds the large preview and the replacement-text checklist for the single selected
        /// template. Both are cleared first, so they stay empty when zero or several rows are
        /// selected. The old preview bitmap is disposed before a new one is assigned.
        /// </summary>
        private void SymbolDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            this.subscriptCheckedListBox.Items.Clear();

            if (this.previewPictureBox.Image != null)
            {
                this.previewPictureBox.Image.Dispose();
                this.previewPictureBox.Image = null;
            }

            ElectricSymbolTemplateInfo template = this.SelectedTemplateInfo;
            if (template != null)
            {
                ValleLia.Math.View view = new ValleLia.Math.View(0.0, 0.0, template.Setting.RotateAngle);
                // The preview is rendered at the picture box's current size. The Layout handler
                // reruns this method, so the bitmap follows size changes.
                Size bitmapSize = new Size(this.previewPictureBox.Width, this.previewPictureBox.Height);

                PreviewBitmapArg arg1 = new PreviewBitmapArg();
                arg1.View = view;
                arg1.ViewScale = 0.0;
                arg1.BitmapSize = bitmapSize;
                Color backColor = this.previewPictureBox.BackColor;
                arg1.BackColor = backColor;
                arg1.Hidden = false;
                arg1.ShowBasepoint = false;

                PreviewBitmapEntitiesArg arg2 = new PreviewBitmapEntitiesArg();
                arg2.EnabledMinWH = true;
                this.previewPictureBox.Image = this.command.CreatePreviewBitmap(this.command.GetEntitiesOfIDs(template.EntityIDs), arg1, arg2);

                // Adds one checklist entry per key of CheckedReplacementTexts, checked when its
                // value is true; SubscriptCheckedListBox_CheckBoxClick writes changes back by key.
                foreach (string key in template.CheckedReplacementTexts.Keys)
                {
                    System.Windows.Forms.CheckState state = template.CheckedReplacementTexts[key] ? CheckState.Checked : CheckState.Unchecked;
                    this.subscriptCheckedListBox.Add(key, state);
                }
                // Also refreshes the row's thumbnail, so a rotation shown in the preview also
                // shows in the grid.
                UpdateTemplateImage(template);
            }
        }

        private void SymbolDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void SymbolDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Decides on mouse down whether a click starts a name or height edit, triggers a dropper
        /// pick or opens the alignment drop-down. It first commits any open edit, which runs
        /// CellEndEdit, and clears selectedRowIndexs, so targets from an earlier click are dropped.
        /// Only clicks on an already-selected row in columns 2, 3 or 4 go further.
        /// </summary>
        private void SymbolDataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            this.symbolDataGridView.EndEdit();
            this.selectedRowIndexs.Clear();
            this.symbolDataGridView.Invalidate();

            System.Windows.Forms.DataGridView.HitTestInfo info = this.symbolDataGridView.HitTest(e.X, e.Y);
            if (info.ColumnIndex == 2 || info.ColumnIndex == 3 || info.ColumnIndex == colAlignment)
            {
                if (info.RowIndex >= 0)
                {
                    if (info.RowIndex < this.symbolDataGridView.Rows.Count)
                    {
                        // Uses the same Selected bit test as CellPainting. Rows not yet selected
                        // are left to the grid's normal click handling.
                        bool selected = (((int)this.symbolDataGridView.Rows[info.RowIndex].State >> 5) & 1) != 0;

                        if (selected)
                        {
                            DataGridViewCell cell = this.symbolDataGridView.Rows[info.RowIndex].Cells[info.ColumnIndex];
                            editingCell = cell;
                            if (cell != null)
                            {
                                // Takes a snapshot of the selection, so the edit or drop-down
                                // started by this click applies to every row selected at that
                                // moment.
                                selectedRowIndexs.Clear();
                                foreach (DataGridViewRow a in this.symbolDataGridView.SelectedRows)
                                {
                                    selectedRowIndexs.Add(a.Index);
                                }

                                if (info.ColumnIndex == 2 || info.ColumnIndex == 3)
                                {
                                    this.symbolDataGridView.CurrentCell = editingCell;
                                    // Works out the dropper zone in cell-local coordinates: the
                                    // rightmost 30 pixels of the cell. For a 120-pixel-wide cell
                                    // the zone spans x 90 to 120, and the click point is made
                                    // cell-local by subtracting ColumnX and RowY.
                                    Rectangle rect = this.symbolDataGridView.GetCellDisplayRectangle(info.ColumnIndex, info.RowIndex, false);
                                    rect.X = 0;
                                    rect.Y = 0;
                                    int w = rect.Width - 30;

                                    rect.Width = 30;
                                    rect.X = rect.X + w;
                                    int y = e.Y - info.RowY;
                                    // A hit closes the hosting form with DialogResult.Abort.
                                    // editingCell and selectedRowIndexs are left set, so SpuitType
                                    // and SpuitingTemplateInfos can report the target afterwards.
                                    // Only a Form that is this panel's direct parent is closed.
                                    if (rect.Contains(e.X - info.ColumnX, y))
                                    {
                                        this.editingCell = this.symbolDataGridView.Rows[info.RowIndex].Cells[info.ColumnIndex];
                                        Form form = this.Parent as Form;
                                        if (form != null)
                                        {
                                            form.DialogResult = DialogResult.Abort;
                                            form.Close();
                                        }
                                    }
                                    else
                                    {
                                        // Outside the zone the cell enters edit mode with its text
                                        // selected; CellEndEdit then spreads the result to the
                                        // snapshot rows.
                                        this.symbolDataGridView.BeginEdit(true);
                                    }
                                }
                                else if (info.ColumnIndex == colAlignment)
                                {
                                    // Each click creates a new drop-down, seeded with the clicked
                                    // cell's alignment and placed against the cell in screen
                                    // coordinates. OnAlignmentDropDownClosed applies the result to
                                    // the snapshot rows.
                                    this.alignmentDropDown = new TextCreatePanelAlignmentDropDown(false);
                                    this.alignmentDropDown.DropDownClosed += OnAlignmentDropDownClosed;
                                    Size size = this.alignmentDropDown.Size;
                                    Rectangle cellScreen = this.symbolDataGridView.GetCellDisplayRectangle(info.ColumnIndex, info.RowIndex, false);
                                    Rectangle rect = ControlPaint.GetDropDownBounds(this.symbolDataGridView.RectangleToScreen(cellScreen), size);
                                    this.alignmentDropDown.Bounds = rect;
                                    int align = (int)this.editingCell.Tag;
                                    this.alignmentDropDown.BaseAlignment = (Alignment)align;
                                    this.alignmentDropDown.Show(this);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the text just entered in a name or height cell to the same column of every
        /// selected row and of the edited row, updating each row's template. For example, typing
        /// "2.5" into row 1's height while rows 1 and 3 are selected sets both templates' Height to
        /// the parsed value and both cells to that double.
        /// </summary>
        private void SymbolDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2 || e.ColumnIndex == 3)
            {
                if (e.RowIndex >= 0)
                {
                    if (e.RowIndex < this.symbolDataGridView.Rows.Count)
                    {
                        DataGridViewRow eRow = this.symbolDataGridView.Rows[e.RowIndex];
                        if (eRow == null) return;
                        DataGridViewCell eCell = eRow.Cells[e.ColumnIndex];
                        if (eCell == null) return;

                        string text;

                        // A cleared cell gives null text, which the name and height branches below
                        // handle differently.
                        if (eCell.Value != null)
                        {
                            text = eCell.Value.ToString();
                        }
                        else
                        {
                            text = null;
                        }

                        // Selected rows are added without a duplicate check, and their indexes may
                        // already be present from MouseDown. A row listed twice simply receives
                        // the same value again.
                        foreach (DataGridViewRow row in this.symbolDataGridView.SelectedRows)
                        {
                            this.selectedRowIndexs.Add(row.Index);
                        }
                        if (!this.selectedRowIndexs.Contains(eCell.RowIndex))
                        {
                            this.selectedRowIndexs.Add(eCell.RowIndex);
                        }
                        foreach (int index in this.selectedRowIndexs)
                        {
                            DataGridViewRow row = this.symbolDataGridView.Rows[index];
                            ElectricSymbolTemplateInfo template = (ElectricSymbolTemplateInfo)row.Tag;
                            if (template == null) return;

                            DataGridViewCell cell = row.Cells[e.ColumnIndex];
                            cell.Value = text;
                            if (e.ColumnIndex == 2)
                            {

                                // A null name restores the template's existing name instead of
                                // blanking it.
                                if (cell.Value != null)
                                {
                                    template.Setting.Name = cell.Value.ToString();
                                }
                                else
                                {
                                    cell.Value = template.Setting.Name;
                                }

                            }
                            else if (e.ColumnIndex == 3)
                            {
                                if (text != null)
                                {
                                    template.Setting.Height = StringConvert.ToDouble(text);
                                }
                                else
                                {
                                    template.Setting.Height = 0;
                                }
                                cell.Value = template.Setting.Height;
                            }
                        }
                        // Clearing here ends the multi-row edit, and the full invalidate repaints
                        // the rows that CellPainting had drawn as selected because of the list.
                        this.selectedRowIndexs.Clear();
                        this.symbolDataGridView.Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Subtracts 90 degrees from the selected template's angle, normalized by Angle.Revise360,
        /// then rebuilds the preview through the layout handler and refreshes the row thumbnail.
        /// The designer wires both rotateLButton and rotateL1Button here. With no single selection,
        /// it only clears the preview image.
        /// </summary>
        private void RotateLButton_ButtonClick(object sender, EventArgs e)
        {
            ElectricSymbolTemplateInfo template = this.SelectedTemplateInfo;
            if (template != null)
            {
                template.Setting.RotateAngle = Angle.Revise360(template.Setting.RotateAngle - 90.0);
                FramePictureBox_Layout(null, null);
                UpdateTemplateImage(template);
            }
            else
            {
                if (this.previewPictureBox.Image != null)
                {
                    this.previewPictureBox.Image.Dispose();
                    this.previewPictureBox.Image = null;
                }
            }
        }

        /// <summary>
        /// Same as RotateLButton_ButtonClick but adds 90 degrees; rotateRButton and rotateR1Button
        /// both use it.
        /// </summary>
        private void RotateRButton_ButtonClick(object sender, EventArgs e)
        {
            ElectricSymbolTemplateInfo template = this.SelectedTemplateInfo;
            if (template != null)
            {
                template.Setting.RotateAngle = Angle.Revise360(template.Setting.RotateAngle + 90.0);
                FramePictureBox_Layout(null, null);
                UpdateTemplateImage(template);
            }
            else
            {
                if (this.previewPictureBox.Image != null)
                {
                    this.previewPictureBox.Image.Dispose();
                    this.previewPictureBox.Image = null;
                }
            }
        }

        /// <summary>
        /// When the preview box lays out, the selection handler reruns, so the preview is redrawn
        /// at the box's new size. The rotate handlers call this with nulls for the same rebuild.
        /// </summary>
        private void FramePictureBox_Layout(object sender, LayoutEventArgs e)
        {
            this.SymbolDataGridView_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Applies the drop-down's BaseAlignment to the alignment cell Tag and to Setting.Aligment
        /// of every row in selectedRowIndexs, which MouseDown filled before opening it.
        /// BaseAlignment starts as the clicked cell's value, and whatever it holds at close is
        /// copied to every listed row. Afterwards the drop-down and editingCell are reset to null.
        /// </summary>
        private void OnAlignmentDropDownClosed(object sender, EventArgs e)
        {
            if (this.alignmentDropDown != null)
            {
                foreach (int index in this.selectedRowIndexs)
                {
                    DataGridViewRow row = this.symbolDataGridView.Rows[index];
                    this.editingCell = row.Cells[colAlignment];
                    this.editingCell.Tag = this.alignmentDropDown.BaseAlignment;
                    this.symbolDataGridView.InvalidateCell(this.editingCell);

                    if (row != null)
                    {
                        Alignment aligment = this.alignmentDropDown.BaseAlignment;
                        ((ElectricSymbolTemplateInfo)row.Tag).Setting.Aligment = aligment;
                    }
                }
            }
            this.alignmentDropDown = null;
            this.editingCell = null;
        }
        /// <summary>
        /// Writes the checked state of each listed text back into the selected template's
        /// CheckedReplacementTexts by key; item texts with no matching key are ignored.
        /// </summary>
        private void SubscriptCheckedListBox_CheckBoxClick(object sender, EventArgs e)
        {
            ElectricSymbolTemplateInfo template = this.SelectedTemplateInfo;
            if (template != null)
            {
                for (int i = 0; i < this.subscriptCheckedListBox.Items.Count; i++)
                {
                    string key = this.subscriptCheckedListBox.get_ItemText(i); ;
                    if (template.CheckedReplacementTexts.ContainsKey(key))
                    {
                        template.CheckedReplacementTexts[key] =  this.subscriptCheckedListBox.get_ItemChecked(i);
                    }
                }
            }
        }

        /// <summary>
        /// On load, scrolls the grid so the current row (row 0 when there is none) is the first one
        /// displayed, provided startSelectionRowIndex is below the row count.
        /// </summary>
        private void ElectricReplaceSymbolPanel_Load(object sender, EventArgs e)
        {
            if (this.startSelectionRowIndex < this.symbolDataGridView.Rows.Count)
            {
                this.symbolDataGridView.SetFirstDisplayedScrollingRowIndex(this.CurrentRowIndex);
            }
        }
      
        /// <summary>
        /// Builds the designer layout, applies the default font through DpiHelper, keeps the
        /// command and loads the four rotate button images. buttonStates and selectedRowIndexs are
        /// created here because CellPainting and MouseDown read them.
        /// </summary>
        public ElectricReplaceSymbolPanel(ElectricReplace command)
        {
            // このメソッド呼び出しはデザイナーで必要です。
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.command = command;

                this.rotateLButton.Image = OtherImages["RotateZ0"];

                this.rotateRButton.Image = OtherImages["RotateZ1"];

                this.rotateL1Button.Image = OtherImages["RotateZ3"];

                this.rotateR1Button.Image = OtherImages["RotateZ2"];


                this.buttonStates = new ButtonState[this.symbolDataGridView.Columns.Count];
                this.selectedRowIndexs = new List<int>();
            }
            catch
            {
                // If any step throws, the partly built control is disposed before the exception is
                // rethrown.
                base.Dispose(true);
                throw;
            }
        }


        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Managed disposal releases the designer's component container, and the finally makes
            // the base disposal run even if that throws.
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
