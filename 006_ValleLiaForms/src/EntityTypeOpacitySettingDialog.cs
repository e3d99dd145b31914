/*
 * Lets the user edit per-entity-type opacity and category fold state in a three-column grid: a
 * display toggle, an opacity pie and an indented name tree. OnShown builds entityTypeItems and
 * InitDataGridView makes one row per item, with the item kept in the row's Tag; clicks change the
 * EntityTypeItem objects and the paint handler redraws from them. Category rows hold no opacity of
 * their own, so GetDisplay, GetOpacity and SetOpacity aggregate over, or fan out to, the
 * non-category items that BelongsCategory matches. UpdateDataGridHide turns expand flags into row
 * visibility. GetEntityTypeOpacitySetting and GetEntityCategoryExpandSetting copy the edits back
 * into the setting object given to the constructor.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public partial class EntityTypeOpacitySettingDialog : Form
    {
        /// <summary>
        /// One tree row, either a category (IsCategory true) or an entity type; Level drives
        /// indentation and the click area of the expand box.
        /// </summary>
        public class EntityTypeItem
        {
            public string Name;
            /// <summary>
            /// Dot-separated category path; BelongsCategory splits it for entity types, and for
            /// categories it is also the key into the setting's expand indexer.
            /// </summary>
            public string CategoryName;
            /// <summary>
            /// May hold several IDs joined by '|'; GetEntityTypeOpacitySetting writes the same
            /// opacity to each of them.
            /// </summary>
            public string EntityTypeID;
            /// <summary>
            /// Percentage used as the pie sweep; the grid clicks only ever set 0, 25, 50, 75 or
            /// 100.
            /// </summary>
            public int Opacity;
            public bool IsCategory;
            public int Level;
            /// <summary>
            /// Fold state, read for categories only by UpdateDataGridHide and written back to the
            /// setting indexer.
            /// </summary>
            public bool IsExpand;
            /// <summary>
            /// Derived by UpdateDataGridHide on every refresh, then copied into the row's Visible
            /// flag.
            /// </summary>
            public bool IsHide;
        }

        /// <summary>
        /// Null until OnShown builds it, so the setting getters need the dialog to have been shown.
        /// UpdateDataGridHide walks it in order as a tree, each category followed by what it
        /// contains.
        /// </summary>
        List<EntityTypeItem> entityTypeItems;

        /// <summary>
        /// These match the designer's column order, and the designer lists 0 and 1 as
        /// NotSelectColumns, so clicks there go to dataGridView_NotSelectColumnCellClick instead of
        /// selecting.
        /// </summary>
        public const int DisplayColumnIndex = 0;
        public const int OpacityColumnIndex = 1;
        public const int EntityColumnIndex = 2;

        /// <summary>
        /// The getters change this same instance in place and return it.
        /// </summary>
        private EntityTypeOpacitySetting entityTypeOpacitySetting;

        public EntityTypeOpacitySettingDialog(EntityTypeOpacitySetting entityTypeOpacitySetting)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // Items are not built here; OnShown builds them once the form is displayed.
            this.entityTypeOpacitySetting = entityTypeOpacitySetting;
        }

        /// <summary>
        /// Right after this runs, row i holds entityTypeItems[i] in Tag, so edits made through a
        /// row's Tag reach the shared list; a null list leaves the grid untouched.
        /// </summary>
        private void InitDataGridView()
        {
            if (entityTypeItems != null)
            {
                SuspendLayout();

                dataGridView.Rows.Clear();

                DataGridViewRow[] viewRows = new DataGridViewRow[entityTypeItems.Count];
                for (int i = 0; i < entityTypeItems.Count; i++)
                {
                    DataGridViewRow viewRow = new DataGridViewRow();
                    viewRow.Tag = entityTypeItems[i];
                    // The name lands in the first cell only; the paint handler draws every column
                    // from Tag, so cell values never appear on screen.
                    viewRow.CreateCells(dataGridView, new object[] { entityTypeItems[i].Name });
                    viewRows[i] = viewRow;
                }

                dataGridView.Rows.AddRange(viewRows);

                // Applies the initial fold state before layout resumes, so collapsed children
                // start out hidden.
                UpdateDataGridHide();

                ResumeLayout(false);
                PerformLayout();
            }
        }

        /// <summary>
        /// Compares Name, not CategoryName, against category items only; the first hit returns
        /// true.
        /// </summary>
        private bool ContainsSameCategoryName(string categoryName)
        {
            for (int i = 0; i < entityTypeItems.Count; i++)
            {
                if (entityTypeItems[i].IsCategory && categoryName == entityTypeItems[i].Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A category matches when the first Level valvavan-separated parts of the item's CategoryName,
        /// rejoined with dots, equal the category's CategoryName. Example: item "A.B.C" belongs to
        /// the level-2 category "A.B". Sub-categories are skipped by callers, so membership covers
        /// every nested level.
        /// </summary>
        private bool BelongsCategory(EntityTypeItem entityTypeItem, EntityTypeItem entityCategoryItem)
        {
            string[] categoryNames = entityTypeItem.CategoryName.Split('.');
            int level = entityCategoryItem.Level;
            // An item with fewer parts than the category's level cannot match, e.g. "A" against
            // level-2 "A.B"; returning here also keeps the loop below inside the array.
            if (categoryNames.Length < level)
            {
                return false;
            }

            string categoryName = "";
            for (int i = 0; i < level; i++)
            {
                categoryName += categoryNames[i];
                // A dot goes only between parts, so level 2 on "A.B.C" builds "A.B" without a
                // trailing dot.
                if (i != entityCategoryItem.Level - 1)
                {
                    categoryName += ".";
                }
            }

            if (entityCategoryItem.CategoryName == categoryName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only non-category items are searched, and both name and category must match; the first
        /// match wins and null means none.
        /// </summary>
        private EntityTypeItem GetEntityTypeItem(string entityName, string entityCategory)
        {
            for (int i = 0; i < entityTypeItems.Count; i++)
            {
                if (!entityTypeItems[i].IsCategory && entityName == entityTypeItems[i].Name && entityCategory == entityTypeItems[i].CategoryName)
                {
                    return entityTypeItems[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The level is the number of valvavan-separated parts, so "A" is 1 and "A.B" is 2. An empty
        /// string still counts as level 1.
        /// </summary>
        private int GetLevel(string categoryName)
        {
            string[] categoryNames = categoryName.Split('.');
            return categoryNames.Length;
        }

        /// <summary>
        /// Returns 2 when shown, 0 when hidden, 1 when a category's members are mixed, and -1 for a
        /// category with no members. Example: members with opacity 0, 0, 50 give 0 from the first,
        /// stay 0, then become 1 at the third.
        /// </summary>
        private short GetDisplay(EntityTypeItem entityTypeItem)
        {
            short display = -1;
            if (entityTypeItem.IsCategory)
            {
                for (int i = 0; i < entityTypeItems.Count; i++)
                {
                    if (!entityTypeItems[i].IsCategory && BelongsCategory(entityTypeItems[i], entityTypeItem))
                    {
                        if (display == -1)
                        {
                            // The first member seeds the state, so later members only have to be
                            // checked against it.
                            display = (entityTypeItems[i].Opacity == 0) ? (short)0 : (short)2;
                        }
                        else
                        {
                            if (display == 0)
                            {
                                if (entityTypeItems[i].Opacity > 0)
                                {
                                    display = 1;
                                    // Once mixed, no later member can change the result, so the
                                    // scan stops.
                                    break;
                                }
                            }
                            else // display=2
                            {
                                if (entityTypeItems[i].Opacity == 0)
                                {
                                    display = 1;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                display = (short)entityTypeItem.Opacity;
                // Any positive opacity maps to 2; zero stays 0, so an entity item never reports 1.
                display = (display > 0) ? (short)2 : display;
            }
            return display;
        }

        /// <summary>
        /// A category fans out to every non-category member, including items under its
        /// sub-categories; category items themselves keep no value.
        /// </summary>
        private void SetOpacity(EntityTypeItem entityTypeItem, short opacity)
        {
            if (entityTypeItem.IsCategory)
            {
                for (int i = 0; i < entityTypeItems.Count; i++)
                {
                    if (!entityTypeItems[i].IsCategory && BelongsCategory(entityTypeItems[i], entityTypeItem))
                    {
                        entityTypeItems[i].Opacity = opacity;
                    }
                }
            }
            else
            {
                entityTypeItem.Opacity = opacity;
            }
        }

        private short GetOpacity(EntityTypeItem entityTypeItem)
        {
            // -2 marks "no member seen yet" and is what an empty category returns; -1 means
            // members differ. Example: 50, 50 gives 50, while 50, 75 gives -1.
            short opacity = -2;
            if (entityTypeItem.IsCategory)
            {
                for (int i = 0; i < entityTypeItems.Count; i++)
                {
                    if (!entityTypeItems[i].IsCategory && BelongsCategory(entityTypeItems[i], entityTypeItem))
                    {
                        if (opacity == -2)
                        {
                            opacity = (short)entityTypeItems[i].Opacity;
                        }
                        else if (opacity != entityTypeItems[i].Opacity)
                        {
                            opacity = -1;
                            break;
                        }
                    }
                }
            }
            else
            {
                opacity = (short)entityTypeItem.Opacity;
            }
            return opacity;
        }

        /// <summary>
        /// Works in two phases: it first derives IsHide for every item, then rebuilds the grid rows
        /// with matching visibility and restores selection, current cell and scrolling.
        /// </summary>
        private void UpdateDataGridHide()
        {
            // expandLevel and isExpand describe the nearest category above the current item that
            // decides its visibility.
            int expandLevel = 0;
            bool isExpand = false;
            for (int i = 0; i < entityTypeItems.Count; i++)
            {
                // Top-level categories are always visible and reset the tracking state.
                if (entityTypeItems[i].IsCategory && entityTypeItems[i].Level == 1)
                {
                    isExpand = entityTypeItems[i].IsExpand;
                    expandLevel = entityTypeItems[i].Level;
                    entityTypeItems[i].IsHide = false;
                }
                else if (!isExpand)
                {
                    // Inside a collapsed category, only a category at the same or a higher level
                    // takes over. Example: under collapsed level-1 "A", a level-2 category gives 1
                    // >= 2 false and is hidden, and so is everything after it until the next
                    // level-1 category.
                    if (entityTypeItems[i].IsCategory && expandLevel >= entityTypeItems[i].Level)
                    {
                        isExpand = entityTypeItems[i].IsExpand;
                        expandLevel = entityTypeItems[i].Level;
                        entityTypeItems[i].IsHide = false;
                    }
                    else if (expandLevel > entityTypeItems[i].Level)
                    {
                        entityTypeItems[i].IsHide = false;
                    }
                    else
                    {
                        entityTypeItems[i].IsHide = true;
                    }
                }
                else if (entityTypeItems[i].IsCategory)
                {
                    isExpand = entityTypeItems[i].IsExpand;
                    expandLevel = entityTypeItems[i].Level;
                    entityTypeItems[i].IsHide = false;
                }
                else
                {
                    entityTypeItems[i].IsHide = false;
                }
            }

            // Scroll positions are read before Rows.Clear, which drops the grid's rows.
            int horizontalScrollingOffset = dataGridView.HorizontalScrollingOffset;
            int firstDisplayedScrollingRowIndex = dataGridView.FirstDisplayedScrollingRowIndex;

            // The same row objects, with their Tag, are kept so they can be added back after the
            // clear.
            DataGridViewRow[] rows = new DataGridViewRow[dataGridView.RowCount];
            dataGridView.Rows.CopyTo(rows, 0);

            List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();
            // Only rows visible before the rebuild are remembered as selected.
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                if (row.Visible)
                {
                    selectedRows.Add(row);
                }
            }
            DataGridViewCell currentCell = dataGridView.CurrentCell;

            dataGridView.Rows.Clear();

            for (int i = 0; i < rows.Length; i++)
            {
                EntityTypeItem entityTypeItem = rows[i].Tag as EntityTypeItem;
                if (entityTypeItem != null)
                {
                    // Visible is assigned only when it changes.
                    if (rows[i].Visible != !entityTypeItem.IsHide)
                    {
                        rows[i].Visible = !entityTypeItem.IsHide;
                    }
                }
            }
            dataGridView.Rows.AddRange(rows);

            dataGridView.ClearSelection();
            // The old current cell is kept only if it is still visible and its row was among the
            // selected rows.
            if (currentCell != null && currentCell.Visible && selectedRows.Contains(currentCell.OwningRow))
            {
                dataGridView.CurrentCell = currentCell;
            }
            else if (selectedRows.Count >= 1)
            {
                // Otherwise the current cell moves to the name column of the first remembered row
                // that is still visible.
                for (int i = 0; i < selectedRows.Count; i++)
                {
                    if (selectedRows[i].Visible)
                    {
                        dataGridView.CurrentCell = selectedRows[i].Cells[EntityColumnIndex];
                        break;
                    }
                }
            }
            // The selection is applied after the current cell is set, so the remembered rows end
            // up selected.
            for (int i = 0; i < selectedRows.Count; i++)
            {
                selectedRows[i].Selected = true;
            }

            dataGridView.HorizontalScrollingOffset = horizontalScrollingOffset;

            // Only an existing, visible row index is restored as the first displayed row.
            if (firstDisplayedScrollingRowIndex >= 0 && firstDisplayedScrollingRowIndex < dataGridView.RowCount && dataGridView.Rows[firstDisplayedScrollingRowIndex].Visible)
            {
                dataGridView.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
            }
        }

        /// <summary>
        /// The cell is filled with the grid background, not the selection color, so this column
        /// shows no highlight. An empty category (-1) falls into the "off" branch.
        /// </summary>
        private void DrawDisplayCell(EntityTypeItem entityTypeItem, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            System.Drawing.Image displayImage = null;
            System.Drawing.Color dataGridBackColor = dataGridView.BackgroundColor;
            var rect = e.CellBounds;
            ControlPaint.FillRectangle(e.Graphics, rect, dataGridBackColor);

            var type = GetDisplay(entityTypeItem);

            if (type == 1)
            {
                string imageKey = "DisplayOn_Question";
                displayImage = SmallImages[imageKey];
            }
            else if (type == 2)
            {
                string imageKey = "DisplayOn";
                displayImage = SmallImages[imageKey];
            }
            else
            {
                string imageKey = "DisplayOff";
                displayImage = SmallImages[imageKey];
            }

            if (displayImage != null)
            {
                // The image is placed ToDevice(8) up and left of the cell center.
                int x = e.CellBounds.X + e.CellBounds.Width / 2 - DpiHelper.ToDevice(8);
                int y = e.CellBounds.Y + e.CellBounds.Height / 2 - DpiHelper.ToDevice(8);
                e.Graphics.DrawImage(displayImage, x, y, displayImage.Width, displayImage.Height);
            }
        }

        /// <summary>
        /// Draws a pie filled clockwise from the top, in a square ToDevice(13) wide centered in the
        /// cell; a mixed category (-1) shows a question image instead.
        /// </summary>
        private void DrawOpacityCell(EntityTypeItem entityTypeItem, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            System.Drawing.Image opacityImage;
            System.Drawing.Color dataGridBackColor = dataGridView.BackgroundColor;
            var rect = e.CellBounds;
            ControlPaint.FillRectangle(e.Graphics, rect, dataGridBackColor);

            var opacity = GetOpacity(entityTypeItem);
            System.Drawing.Rectangle rectOpacity = new System.Drawing.Rectangle();
            rectOpacity.Width = DpiHelper.ToDevice(13);
            rectOpacity.Height = DpiHelper.ToDevice(13);
            rectOpacity.X = e.CellBounds.X + (e.CellBounds.Width - rectOpacity.Width) / 2;
            rectOpacity.Y = e.CellBounds.Y + (e.CellBounds.Height - rectOpacity.Height) / 2;

            if (opacity != -1)
            {
                System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
                // Dividing by 100.0 avoids integer division, so 75 gives a 270-degree sweep; -90
                // starts the sweep at the top of the ellipse.
                e.Graphics.FillPie(myBrush, rectOpacity, -90, (float)(opacity / 100.0 * 360.0));
                myBrush.Dispose();
                System.Drawing.Pen pen = new System.Drawing.Pen(dataGridView.ForeColor);
                // The outline drawn over the pie keeps a 0% value visible as an empty circle.
                e.Graphics.DrawEllipse(pen, rectOpacity);
                pen.Dispose();
            }
            else
            {
                string imageKey = "Opacity_Question";
                opacityImage = SmallImages[imageKey];
                if (opacityImage != null)
                {
                    int x = e.CellBounds.X + e.CellBounds.Width / 2 - DpiHelper.ToDevice(8);
                    int y = e.CellBounds.Y + e.CellBounds.Height / 2 - DpiHelper.ToDevice(8);
                    e.Graphics.DrawImage(opacityImage, x, y, opacityImage.Width, opacityImage.Height);
                }
            }
        }

        /// <summary>
        /// Uses the selection-aware backColor. Entity text starts at 20 plus 20 per Level; category
        /// text starts at 20 per Level, with the plus or minus box 15 units left of it. Example: a
        /// level-2 category has text at 40 and its box at 25, in device units.
        /// </summary>
        private void DrawEntityCell(EntityTypeItem entityTypeItem, DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            var rect = e.CellBounds;
            ControlPaint.FillRectangle(e.Graphics, rect, backColor);

            if (entityTypeItem == null)
            {
                return;
            }

            if (!entityTypeItem.IsCategory)
            {
                // draw text
                int x = e.CellBounds.X + DpiHelper.ToDevice(20);
                int level = entityTypeItem.Level;
                for (int i = 0; i < level; i++)
                {
                    x += DpiHelper.ToDevice(20);
                }
                Rectangle rectText = new Rectangle();
                rectText.X = x;
                rectText.Y = e.CellBounds.Y;
                rectText.Width = e.CellBounds.X + e.CellBounds.Width - x;
                rectText.Height = e.CellBounds.Height;
                var itemText = entityTypeItem.Name;
                var resID = "EntityType";
                ControlPaint.DrawImageItem(e.Graphics, resID, itemText, e.CellStyle.Font, rectText, foreColor, backColor);
            }
            else
            {
                // draw expand mark
                int x = e.CellBounds.X;
                int level = entityTypeItem.Level;
                for (int i = 0; i < level; i++)
                {
                    x += DpiHelper.ToDevice(20);
                }
                // Centers a box ToDevice(11) high in the row vertically.
                int y = e.CellBounds.Y + (e.CellBounds.Height - DpiHelper.ToDevice(11)) / 2;
                if (!entityTypeItem.IsExpand)
                {
                    // draw plus box
                    int focusX = x - DpiHelper.ToDevice(15);
                    ControlPaint.DrawPlusBoxIcon(e.Graphics, foreColor, backColor, focusX, y);
                }
                else
                {
                    // draw minus box
                    int focusX = x - DpiHelper.ToDevice(15);
                    ControlPaint.DrawMinusBoxIcon(e.Graphics, foreColor, backColor, focusX, y);
                }
                // draw text
                Rectangle rectText = new Rectangle();
                rectText.X = x;
                rectText.Y = e.CellBounds.Y;
                rectText.Width = e.CellBounds.X + e.CellBounds.Width - x;
                rectText.Height = e.CellBounds.Height;
                var itemText = entityTypeItem.Name;
                var resID = "EntityCategory";
                ControlPaint.DrawImageItem(e.Graphics, resID, itemText, e.CellStyle.Font, rectText, foreColor, backColor);
            }
        }

        /// <summary>
        /// Writes back only values that differ: the fold state of each category, then each entity's
        /// opacity under every one of its '|'-separated IDs. Returns the constructor's instance.
        /// </summary>
        public EntityTypeOpacitySetting GetEntityTypeOpacitySetting()
        {
            for (int i = 0; i < entityTypeItems.Count; i++)
            {
                if (entityTypeItems[i].IsCategory)
                {
                    var categoryName = entityTypeItems[i].CategoryName;
                    // The indexer is keyed by the category path, not the display name.
                    if (entityTypeOpacitySetting[categoryName] != entityTypeItems[i].IsExpand)
                    {
                        bool isExpand = entityTypeItems[i].IsExpand;
                        string catgoryName = entityTypeItems[i].CategoryName;
                        entityTypeOpacitySetting[catgoryName] = isExpand;
                    }
                }
                else
                {
                    string[] entityTypeIDs = entityTypeItems[i].EntityTypeID.Split('|');
                    for (int j = 0; j < entityTypeIDs.Length; j++)
                    {
                        int value = entityTypeItems[i].Opacity;
                        // The same opacity is compared and written once per ID, so an item with
                        // IDs "a|b" updates both.
                        if (entityTypeOpacitySetting.get_Opacity(entityTypeIDs[j]) != value)
                        {
                            var opc = (short)entityTypeItems[i].Opacity;
                            entityTypeOpacitySetting.set_Opacity(entityTypeIDs[j], opc);
                        }
                    }
                }
            }

            return entityTypeOpacitySetting;
        }

        /// <summary>
        /// Copies back only the category fold states; opacity edits are left out of the setting.
        /// </summary>
        public EntityTypeOpacitySetting GetEntityCategoryExpandSetting()
        {
            for (int i = 0; i < entityTypeItems.Count; i++)
            {
                if (entityTypeItems[i].IsCategory)
                {
                    var categoryName = entityTypeItems[i].CategoryName;
                    if (entityTypeOpacitySetting[categoryName] != entityTypeItems[i].IsExpand)
                    {
                        bool isExpand = entityTypeItems[i].IsExpand;
                        string catgoryName = entityTypeItems[i].CategoryName;
                        entityTypeOpacitySetting[catgoryName] = isExpand;
                    }
                }
            }

            return entityTypeOpacitySetting;
        }

        /// <summary>
        /// Builds a fresh item list on every show, after the base handler, then fills the grid from
        /// it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            entityTypeItems = new List<EntityTypeItem>();
            InitEntityTypeItems();
            InitDataGridView();
        }
        /// <summary>
        /// The header row and rows without an item keep the default painting; for the three known
        /// columns Handled is set to true so only the custom drawing shows.
        /// </summary>
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            var entityTypeItem = dataGridView.Rows[e.RowIndex].Tag as EntityTypeItem;
            if (entityTypeItem == null)
            {
                return;
            }

            System.Drawing.Color foreColor = new System.Drawing.Color();
            System.Drawing.Color backColor = new System.Drawing.Color();
            // Selected rows use the selection colors, which only the name column applies as its
            // cell background.
            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;
                backColor = e.CellStyle.BackColor;
            }

            switch (e.ColumnIndex)
            {
                case DisplayColumnIndex:
                    DrawDisplayCell(entityTypeItem, e, foreColor, backColor);
                    break;

                case OpacityColumnIndex:
                    DrawOpacityCell(entityTypeItem, e, foreColor, backColor);
                    break;

                case EntityColumnIndex:
                    DrawEntityCell(entityTypeItem, e, foreColor, backColor);
                    break;

                default:
                    // Columns other than the three known ones fall back to default painting.
                    e.Handled = false;
                    return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Only a left click inside the name column toggles expansion, and only when the click
        /// falls in the band between 20*(Level-1) and 20*Level from the cell's left edge. Example:
        /// Level 2 gives 20 to 40, which covers the box drawn at 25.
        /// </summary>
        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < dataGridView.Rows.Count)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    if (e.ColumnIndex == EntityColumnIndex)
                    {
                        var entityTypeItem = dataGridView.Rows[e.RowIndex].Tag as EntityTypeItem;
                        if (entityTypeItem == null)
                        {
                            return;
                        }
                        int level = entityTypeItem.Level;
                        int clickMax = DpiHelper.ToDevice(20) * level;
                        int clickMin = clickMax - DpiHelper.ToDevice(20);
                        if (e.X >= clickMin && e.X <= clickMax)
                        {
                            var isExpand = !entityTypeItem.IsExpand;
                            entityTypeItem.IsExpand = isExpand;
                            // The row is repainted for the new plus or minus box, then visibility
                            // is recomputed for its children.
                            dataGridView.InvalidateRow(e.RowIndex);
                            UpdateDataGridHide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles clicks in the display and opacity columns, which do not select rows. If the
        /// clicked row is selected, the new value is also applied to every other selected row;
        /// otherwise only the clicked row changes.
        /// </summary>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            var entityTypeItem = dataGridView.Rows[e.RowIndex].Tag as EntityTypeItem;
            if (entityTypeItem == null)
            {
                return;
            }

            short opacity;
            switch (e.ColumnIndex)
            {
                case DisplayColumnIndex:
                    {
                        opacity = 0;
                        if (entityTypeItem.IsCategory)
                        {
                            // A fully shown category turns off; a hidden, mixed or empty category
                            // turns everything on at 100.
                            opacity = (GetDisplay(entityTypeItem) == 2) ? (short)0 : (short)100;
                            SetOpacity(entityTypeItem, opacity);
                        }
                        else
                        {
                            opacity = ((short)entityTypeItem.Opacity > 0) ? (short)0 : (short)100;
                            SetOpacity(entityTypeItem, opacity);
                        }
                        if (dataGridView.Rows[e.RowIndex].Selected)
                        {
                            foreach (DataGridViewRow viewRow in dataGridView.SelectedRows)
                            {
                                var selectRowIndex = viewRow.Index;
                                if (selectRowIndex != e.RowIndex)
                                {
                                    var selectEntityTypeItem = dataGridView.Rows[selectRowIndex].Tag as EntityTypeItem;
                                    if (selectEntityTypeItem != null)
                                    {
                                        SetOpacity(selectEntityTypeItem, opacity);
                                    }
                                }
                            }
                        }
                        // Both columns are repainted in full because category rows aggregate
                        // values from other rows.
                        dataGridView.InvalidateColumn(DisplayColumnIndex);
                        dataGridView.InvalidateColumn(OpacityColumnIndex);
                        break;
                    }

                case OpacityColumnIndex:
                    {
                        opacity = GetOpacity(entityTypeItem);
                        // Steps down one quarter and wraps: 100 to 75, 50, 25, then back to 100.
                        // Example: 60 gives 60/25*25-25 = 25, and 30 gives 0, which is raised to
                        // 25. Mixed (-1) and empty (-2) categories start at 100.
                        if (opacity <= 25)
                        {
                            opacity = 100;
                        }
                        else
                        {
                            opacity = (short)(opacity / 25 * 25 - 25);
                            opacity = (opacity >= 25) ? opacity : (short)25;
                        }
                        SetOpacity(entityTypeItem, opacity);
                        if (dataGridView.Rows[e.RowIndex].Selected)
                        {
                            foreach (DataGridViewRow viewRow in dataGridView.SelectedRows)
                            {
                                var selectRowIndex = viewRow.Index;
                                if (selectRowIndex != e.RowIndex)
                                {
                                    var selectEntityTypeItem = dataGridView.Rows[selectRowIndex].Tag as EntityTypeItem;
                                    if (selectEntityTypeItem != null)
                                    {
                                        SetOpacity(selectEntityTypeItem, opacity);
                                    }
                                }
                            }
                        }
                        dataGridView.InvalidateColumn(DisplayColumnIndex);
                        dataGridView.InvalidateColumn(OpacityColumnIndex);
                        break;
                    }
            }
        }

        /// <summary>
        /// Walks every grid row, hidden ones included, and sets each entity item to 100; category
        /// rows follow because they aggregate.
        /// </summary>
        private void flatButtonDispAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                var entityTypeItem = dataGridView.Rows[i].Tag as EntityTypeItem;
                if (entityTypeItem != null && !entityTypeItem.IsCategory)
                {
                    SetOpacity(entityTypeItem, 100);
                }
            }
            dataGridView.InvalidateColumn(DisplayColumnIndex);
            dataGridView.InvalidateColumn(OpacityColumnIndex);
        }

        /// <summary>
        /// Same walk as show-all, setting each entity item to 0.
        /// </summary>
        private void flatButtonDispAllOff_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                var entityTypeItem = dataGridView.Rows[i].Tag as EntityTypeItem;
                if (entityTypeItem != null && !entityTypeItem.IsCategory)
                {
                    SetOpacity(entityTypeItem, 0);
                }
            }
            dataGridView.InvalidateColumn(DisplayColumnIndex);
            dataGridView.InvalidateColumn(OpacityColumnIndex);
        }

        /// <summary>
        /// Expands every category row, then recomputes visibility so all items appear.
        /// </summary>
        private void buttonPlus_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow viewRow in dataGridView.Rows)
            {
                var entityTypeItem = viewRow.Tag as EntityTypeItem;
                if (entityTypeItem != null)
                {
                    if (entityTypeItem.IsCategory)
                    {
                        entityTypeItem.IsExpand = true;
                    }
                }
            }
            UpdateDataGridHide();
        }

        /// <summary>
        /// Collapses every category row; after the recompute, only top-level categories and items
        /// outside any collapsed range remain visible.
        /// </summary>
        private void buttonMinus_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow viewRow in dataGridView.Rows)
            {
                var entityTypeItem = viewRow.Tag as EntityTypeItem;
                if (entityTypeItem != null)
                {
                    if (entityTypeItem.IsCategory)
                    {
                        entityTypeItem.IsExpand = false;
                    }
                }
            }
            UpdateDataGridHide();
        }
    }
}
