/*
 * Edits plan-height settings inside a local settings dialog. Two numeric text boxes hold vertical
 * piping heights, and a three-column grid holds one row per PlanHeightSettings.HeightKeys name.
 * ImportSettings fills the controls from LocalSettings and ExportSettings writes them back, with
 * each row's Tag carrying its key between the two. A right-click on a height cell opens a
 * CalculateDialog under it, and the calculateCell field routes the chosen result back to that
 * cell. Column 2 is custom-painted with a label around its value, and its rows 1 and 5 are blocked
 * from editing and from the calculator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// LocalSettingsPanel for the plan heights.
    /// </summary>
    public class OptionPlanHeightPanel
        : UserControl, ILocalSettingsPanel
    {
        private TextBoxWithHeadline textBoxWithHeadlineVerticalHeight1;
        private TextBoxWithHeadline textBoxWithHeadlineVerticalHeight2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.DataGridView heightGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn attributeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn heightColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn roomColumn;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Target of the open calculator: set on right-click before the dialog is shown and read in
        /// CalculateDialog_Selected, so a later right-click replaces the target of any dialog still
        /// open.
        /// </summary>
        private DataGridViewCell calculateCell;

        public OptionPlanHeightPanel()
            : base()
        {
            // This call is required by the designer.
            InitializeComponent();

            // the default font of the system may be replaced
            DpiHelper.SetupDefaultFont(this);

            this.Text = "设计作图";
        }

        /// <summary>
        /// InitializeComponent never assigns components, so it stays null and only the base
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column order fixes the indices 0, 1 and 2 used by the handlers below; the attribute
        /// column is read-only and users cannot add rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPlanHeightPanel));
            System.Windows.Forms.DataGridViewCellStyle attributeCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.textBoxWithHeadlineVerticalHeight1 = new TextBoxWithHeadline();
            this.textBoxWithHeadlineVerticalHeight2 = new TextBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.heightGridView = new ValleLia.Forms.Controls.DataGridView();
            this.attributeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.heightColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.roomColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.heightGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineVerticalHeight1
            // 
            resources.ApplyResources(this.textBoxWithHeadlineVerticalHeight1, "textBoxWithHeadlineVerticalHeight1");
            this.textBoxWithHeadlineVerticalHeight1.Name = "textBoxWithHeadlineVerticalHeight1";
            this.textBoxWithHeadlineVerticalHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWithHeadlineVerticalHeight2
            // 
            resources.ApplyResources(this.textBoxWithHeadlineVerticalHeight2, "textBoxWithHeadlineVerticalHeight2");
            this.textBoxWithHeadlineVerticalHeight2.Name = "textBoxWithHeadlineVerticalHeight2";
            this.textBoxWithHeadlineVerticalHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalHeight1);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalHeight2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.heightGridView);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // heightGridView
            // 
            resources.ApplyResources(this.heightGridView, "heightGridView");
            this.heightGridView.AllowDrop = true;
            this.heightGridView.AllowUserToAddRows = false;
            this.heightGridView.AllowUserToResizeRows = false;
            this.heightGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.heightGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.heightGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.attributeColumn,
            this.heightColumn,
            this.roomColumn});
            this.heightGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.heightGridView.MultiSelect = false;
            this.heightGridView.Name = "heightGridView";
            this.heightGridView.NotSelectColumns = null;
            this.heightGridView.RowHeadersVisible = false;
            this.heightGridView.RowsDownButton = null;
            this.heightGridView.RowsUpButton = null;
            this.heightGridView.RowTemplate.Height = 20;
            this.heightGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.heightGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.heightGridView_CellBeginEdit);
            this.heightGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.HeightGridView_CellMouseClick);
            this.heightGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.heightGridView_CellPainting);
            // 
            // attributeColumn
            // 
            attributeCellStyle.NullValue = null;
            this.attributeColumn.DefaultCellStyle = attributeCellStyle;
            this.attributeColumn.FillWeight = 65F;
            resources.ApplyResources(this.attributeColumn, "attributeColumn");
            this.attributeColumn.Name = "attributeColumn";
            this.attributeColumn.ReadOnly = true;
            this.attributeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // heightColumn
            // 
            this.heightColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.heightColumn, "heightColumn");
            this.heightColumn.Name = "heightColumn";
            this.heightColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // roomColumn
            // 
            this.roomColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.roomColumn, "roomColumn");
            this.roomColumn.Name = "roomColumn";
            this.roomColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // OptionPlanHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Name = "OptionPlanHeightPanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.heightGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        ///   Set up initial control values
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // The second argument is passed as the default value for each key.
            textBoxWithHeadlineVerticalHeight1.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", -1500.0);
            textBoxWithHeadlineVerticalHeight2.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", 4000.0);
            {
                PlanHeightSettings settings = new PlanHeightSettings();
                settings.Load(data.LocalSettings);
                ValueList values = Application.ValueLists["HeightTitlePlan"];
                // When the value list is missing, the method asserts in debug builds and returns
                // before Rows.Clear, so the grid keeps any rows it already had.
                if (values == null)
                {
                    System.Diagnostics.Debug.Assert(false);
                    return;
                }
                // Rows follow the enum's declaration order, and each row's Tag keeps the key name
                // so ExportSettings can map rows back without relying on the displayed text.
                string[] keys = System.Enum.GetNames(typeof(ValleLia.Tools.PlanHeightSettings.HeightKeys));
                heightGridView.Rows.Clear();
                for (int i = 0; i < keys.Length; i++)
                {
                    string level = keys[i];
                    int r = heightGridView.Rows.Add();
                    // Rows.Add returns the new row's index, and only non-negative indices are
                    // filled.
                    if (r >= 0)
                    {
                        heightGridView.Rows[r].Tag = level;
                        heightGridView.Rows[r].Cells[0].Value = values.get_NameOfValue(level);
                        // Columns 1 and 2 are both filled from the same settings entry.
                        double v = settings[level];
                        heightGridView.Rows[r].Cells[1].Value = v.ToString();
                        double w = settings[level];
                        heightGridView.Rows[r].Cells[2].Value = w.ToString();
                    }
                }
            }
         }
        public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
        {
            data.LocalSettings.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", textBoxWithHeadlineVerticalHeight1.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", textBoxWithHeadlineVerticalHeight2.ValueDouble);
            {
                PlanHeightSettings settings = new PlanHeightSettings();
                foreach (DataGridViewRow row in heightGridView.Rows)
                {
                    // Rows without a string Tag are skipped.
                    string key = row.Tag as string;
                    if (string.IsNullOrEmpty(key))
                    { continue; }
                    // Cell values are cast to string, which matches how ImportSettings and the
                    // calculator store them.
                    settings[key] = StringConvert.ToDouble((string)row.Cells[1].Value);
                    settings[key] = StringConvert.ToDouble((string)row.Cells[2].Value);
                }
                // Settings are saved once, after every row has been read.
                settings.Save(data.LocalSettings);
            }
        }
        /// <summary>
        /// update values while nothing is changed in local settings settings
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
        private void HeightGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // RowIndex -1 is the header row, so only data cells respond to the right-click.
            if (e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                if ((e.ColumnIndex == 1)
                )
                {
                    Rectangle cellRect = heightGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    cellRect = heightGridView.RectangleToScreen(cellRect);
                    calculateCell = heightGridView[e.ColumnIndex, e.RowIndex];
                    CalculateDialog dialog = new CalculateDialog();
                    dialog.Value = calculateCell.Value as string;
                    // The dialog's own size is placed as a drop-down relative to the cell's screen
                    // rectangle.
                    Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellRect, dialog.Size);
                    dialog.Bounds = bounds;
                    // Each right-click creates a new dialog, so the handler is attached to that
                    // instance only.
                    dialog.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                    dialog.Show(heightGridView);
                }
                else if (e.ColumnIndex == 2
                        && e.RowIndex != 1
                        && e.RowIndex != 5
                        )
                {
                    Rectangle cellRect = heightGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    cellRect = heightGridView.RectangleToScreen(cellRect);
                    calculateCell = heightGridView[e.ColumnIndex, e.RowIndex];
                    CalculateDialog dialog = new CalculateDialog();
                    dialog.Value = calculateCell.Value as string;
                    Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellRect, dialog.Size);
                    dialog.Bounds = bounds;
                    dialog.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                    dialog.Show(heightGridView);
                }
            }
        }
        private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            // Empty results are ignored, and a null DataGridView means the cell has left the grid,
            // for example after ImportSettings cleared the rows.
            if (!string.IsNullOrEmpty(e.Value)
                     && calculateCell.DataGridView != null)
            {
                calculateCell.Value = e.Value;
                // When the cell is in the last row, focus returns to the grid.
                int lastRow = calculateCell.DataGridView.Rows.Count - 1;
                if (calculateCell.RowIndex == lastRow)
                { calculateCell.DataGridView.Focus(); }
            }
        }
        private void heightGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Cancels editing for column 2 in rows 1 and 5.
            if ( e.ColumnIndex == 2)
            {
                if ( e.RowIndex == 1
                  || e.RowIndex == 5)
                { e.Cancel = true; }
            }
        }
        /// <summary>
        /// index is the grid row index, and an empty value is shown as "0". Example: row 3 with
        /// "2400" takes the last branch and returns the second label followed by 2400; row 0 uses
        /// the first label, and rows 1 and 5 always show " - ".
        /// </summary>
        private String ToFormattedValue(int index, string value)
        {
            if (string.IsNullOrEmpty(value)) value = "0";
            if ( index == 0) 
            {
                return string.Format("距离吊顶  {0}", value ); 
            }
            else if (index == 1 || index == 5)
            {
                return " - ";
            }
            else
            {
                return string.Format("比 地面高  {0} ", value);
            }
        }
        private void heightGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // The range check also rules out the header row (-1).
            if (e.ColumnIndex == 2 && e.RowIndex >= 0 && e.RowIndex < heightGridView.Rows.Count)
            {
                DataGridViewCell cell = heightGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Value != null)
                {
                    string value = ToFormattedValue(e.RowIndex,(string)cell.Value);
                    Color fore, back;
                    Rectangle paintBounds = e.CellBounds;
                    // The XOR toggles the ContentForeground flag, so the usual text drawing is
                    // dropped while the background, borders and selection are still painted;
                    // masking with All keeps only valid flags.
                    e.Paint(paintBounds, (e.PaintParts ^ DataGridViewPaintParts.ContentForeground) & DataGridViewPaintParts.All);
                    Rectangle rect = e.CellBounds;
                    // The text rectangle is one pixel smaller than the cell in width and height.
                    rect.Width = rect.Width - 1;
                    rect.Height = rect.Height - 1;
                    back = e.CellStyle.BackColor;
                    fore = e.CellStyle.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, e.CellStyle.Font, rect, fore, back);
                    // Marking the event handled stops the grid's default painting from drawing the
                    // raw value over the formatted text.
                    e.Handled = true;
                }

            }
        }
    }
}
