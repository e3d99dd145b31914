/*
 * Edits a named group of ribbon buttons as a flat grid. Each row's first cell holds a Button, a
 * MenuItem, or null for a separator, and menu rows belong to the nearest Button row above them.
 * SetButtons flattens a button list into rows and GetButtons rebuilds the list from those rows.
 * Each insert, delete or move ends by relabelling separators and rebuilding the preview from
 * GetButtons. Moves, whether by the up/down buttons or by dragging, are checked in the RowsMove
 * handlers so that a button carries its menu rows and a menu item stays in its own menu. Clicks in
 * the preview find their grid row through the Tag objects that GetButtons leaves on the cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
    public partial class CustomRibbonGroupDialog : Form
    {
        /// <summary>
        /// Together with upButton, this is handed to the grid as RowsDownButton/RowsUpButton in
        /// InitializeComponent. No click handler is attached here, so those moves reach this class
        /// only through the grid's RowsMove events.
        /// </summary>
        private FlatButton downButton;

        private FlatButton upButton;

        private FlatButton deleteButton;

        private FlatButton editButton;

        private SplitFlatButton addButton;

        /// <summary>
        /// Column 0 holds the Button, MenuItem or null separator object, column 1 the size label
        /// and column 2 the command name. Only column 0 is read back by GetButtons.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;

        private GroupBox previewGroupBox;

        private Panel previewPanel;

        private System.Windows.Forms.Button buttonCancel;

        private System.Windows.Forms.Button buttonOK;

        private ValueBox nameTextBox;

        private DataGridViewTextBoxColumn itemColumn;

        private DataGridViewTextBoxColumn sizeColumn;

        private DataGridViewTextBoxColumn commandColumn;

        private Container components;

        /// <summary>
        /// Passed on to the command-button and menu-item dialogs; the menu-button dialog is created
        /// without it.
        /// </summary>
        private bool electricMode;

        /// <summary>
        /// Rebuilt from GetButtons by UpdatePreview; its ButtonClick event selects the matching
        /// grid row.
        /// </summary>
        private RibbonCustomPanel customPanel;

        /// <summary>
        /// Hosts customPanel inside previewPanel. Its Text shows the group name, and UpdateSize is
        /// called after each rebuild.
        /// </summary>
        private RibbonItem ribbonItem;

        /// <summary>
        /// Static, so the last accepted menu item prefills the next add in any instance of this
        /// dialog; the two fields below work the same way for menu buttons and command buttons.
        /// </summary>
        private static ValleLia.Tools.RibbonInfo.MenuItem previousMenuItem;

        private static ValleLia.Tools.RibbonInfo.Button previousMenuButton;

        private static ValleLia.Tools.RibbonInfo.Button previousButton;

        /// <summary>
        /// InitializeComponent leaves the form borderless. After the DPI font setup, the form gets
        /// a sizable border and its current size becomes the minimum, so it can grow but not shrink
        /// below the laid-out size. The preview host is built here and routes panel clicks back to
        /// row selection.
        /// </summary>
        public CustomRibbonGroupDialog(bool electricMode)
        {
            this.electricMode = electricMode;
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            Size size = this.Size;
            this.MinimumSize = size;
            RibbonItem ribbonItem;
            this.customPanel = new RibbonCustomPanel();
            this.customPanel.ButtonClick += new RibbonCustomPanel.ButtonClickEventHandler(CustomPanel_ButtonClick);
            ribbonItem = new RibbonItem(null, this.customPanel, RibbonItem.VisibleMode.Always);
            this.ribbonItem = ribbonItem;
            this.previewPanel.Controls.Add(ribbonItem);
        }

        /// <summary>
        /// The grid is single-select with read-only, unsortable columns, because row order carries
        /// the structure and the move handlers read only the first row index. AllowDrop plus
        /// EnabledRowsMoveInsertByDragDrop enables drag moves.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomRibbonGroupDialog));
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.deleteButton = new FlatButton();
            this.editButton = new FlatButton();
            this.addButton = new SplitFlatButton();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.previewGroupBox = new GroupBox();
            this.previewPanel = new Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.nameTextBox = new ValueBox();
            this.itemColumn = new DataGridViewTextBoxColumn();
            this.sizeColumn = new DataGridViewTextBoxColumn();
            this.commandColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.dataGridView).BeginInit();
            this.previewGroupBox.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.FlatStyle = false;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.deleteButton.ButtonClick += new EventHandler(DeleteButton_ButtonClick);
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.editButton.ButtonClick += new EventHandler(EditButton_ButtonClick);
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.HelpTopic = null;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = SplitFlatButton.TextAlignment.Center;
            this.addButton.DropDownButtonClick += new EventHandler(AddButton_DropDownButtonClick);
            this.addButton.ButtonClick += new EventHandler(AddButton_ButtonClick);
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.Columns.AddRange(this.itemColumn, this.sizeColumn, this.commandColumn);
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.RowsMoveInserted += new DataGridViewRowsMoveInsertEventHandler(DataGridView_RowsMoveInserted);
            this.dataGridView.RowsMoveInsert += new DataGridViewRowsMoveInsertEventHandler(DataGridView_RowsMoveInsert);
            this.dataGridView.RowsMove += new DataGridViewRowsMoveEventHandler(DataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(DataGridView_CellDoubleClick);
            this.dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(DataGridView_CellPainting);
            this.dataGridView.SelectionChanged += new EventHandler(DataGridView_SelectionChanged);
            resources.ApplyResources(this.previewGroupBox, "previewGroupBox");
            this.previewGroupBox.Controls.Add(this.previewPanel);
            this.previewGroupBox.Name = "previewGroupBox";
            this.previewGroupBox.TabStop = false;
            resources.ApplyResources(this.previewPanel, "previewPanel");
            this.previewPanel.Name = "previewPanel";
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ValueChanged += new EventHandler(NameTextBox_ValueChanged);
            resources.ApplyResources(this.itemColumn, "itemColumn");
            this.itemColumn.Name = "itemColumn";
            this.itemColumn.ReadOnly = true;
            this.itemColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            resources.ApplyResources(this.sizeColumn, "sizeColumn");
            this.sizeColumn.Name = "sizeColumn";
            this.sizeColumn.ReadOnly = true;
            this.sizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.commandColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.commandColumn, "commandColumn");
            this.commandColumn.Name = "commandColumn";
            this.commandColumn.ReadOnly = true;
            this.commandColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.previewGroupBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomRibbonGroupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)this.dataGridView).EndInit();
            this.previewGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The name box's text. OnFormClosing refuses an OK close while it is empty.
        /// </summary>
        public string GroupName
        {
            get
            {
                string value = this.nameTextBox.Value;
                return value;
            }
            set
            {
                this.nameTextBox.Value = value;
            }
        }

        /// <summary>
        /// Replaces every row with a flattened view of buttonList, storing Clone() results of each
        /// Button and MenuItem, then refreshes the preview.
        /// </summary>
        public void SetButtons(List<ValleLia.Tools.RibbonInfo.Button> buttonList)
        {
            this.dataGridView.Rows.Clear();
            foreach (ValleLia.Tools.RibbonInfo.Button current in buttonList)
            {
                // A button flagged AfterSeparator gets its own separator row before it; GetButtons
                // turns that row back into the flag.
                if (current.Position == ValleLia.Tools.RibbonInfo.ButtonPosition.AfterSeparator)
                {
                    DataGridViewRowCollection rows = this.dataGridView.Rows;
                    object[] values = new object[3] { null, "", "" };
                    rows.Add(values);
                }
                DataGridViewRowCollection rows2 = this.dataGridView.Rows;
                object[] values2 = new object[3]
                {
                    current.Clone(),
                    this.GetSizeText(current.Size),
                    this.GetCommandText(current.ID)
                };
                rows2.Add(values2);
                // Separator menu items get no row of their own. The sep flag only records that one
                // was seen, and a single menu-labelled separator row is added before the next real
                // item. So runs collapse and trailing separators vanish: items A, sep, sep, B, sep
                // give rows A, separator, B.
                bool sep = false;
                foreach (ValleLia.Tools.RibbonInfo.MenuItem current2 in current.MenuItems)
                {
                    if (!current2.IsSeparator)
                    {
                        if (sep)
                        {
                            DataGridViewRowCollection rows3 = this.dataGridView.Rows;
                            object[] values3 = new object[3] { null, "メニュー", "" };
                            rows3.Add(values3);
                        }
                        DataGridViewRowCollection rows4 = this.dataGridView.Rows;
                        object[] values4 = new object[3]
                        {
                            current2.Clone(),
                            "メニュー",
                            this.GetCommandText(current2.ID)
                        };
                        rows4.Add(values4);
                        sep = false;
                    }
                    else
                    {
                        sep = true;
                    }
                }
            }
            this.UpdatePreview();
        }

        /// <summary>
        /// Rebuilds the list top to bottom. A Button row starts a new button with its menu cleared,
        /// a MenuItem row joins the latest button, and a null row sets sep for the next row to
        /// consume. Example: rows B1, I1, null, I2, null, B2 give B1 with menu I1, separator item,
        /// I2, and B2 with Position AfterSeparator.
        /// </summary>
        public List<ValleLia.Tools.RibbonInfo.Button> GetButtons()
        {
            List<ValleLia.Tools.RibbonInfo.Button> list = new List<ValleLia.Tools.RibbonInfo.Button>();
            ValleLia.Tools.RibbonInfo.Button lastButton = null;
            bool sep = false;
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                ValleLia.Tools.RibbonInfo.Button button = this.dataGridView.Rows[i].Cells[0].Value as ValleLia.Tools.RibbonInfo.Button;
                ValleLia.Tools.RibbonInfo.MenuItem menuItem = this.dataGridView.Rows[i].Cells[0].Value as ValleLia.Tools.RibbonInfo.MenuItem;
                if (button != null)
                {
                    lastButton = button.Clone();
                    lastButton.MenuItems.Clear();
                    // CustomPanel_ButtonClick matches preview clicks against these Tags by
                    // reference, so the Tag must be the same object that goes into the returned
                    // list.
                    this.dataGridView.Rows[i].Cells[0].Tag = lastButton;
                    // Position is derived only from the rows. A stored AfterSeparator flag is
                    // cleared, then set again if any null row lies between this row and the
                    // previous Button or MenuItem row.
                    if (lastButton.Position == ValleLia.Tools.RibbonInfo.ButtonPosition.AfterSeparator)
                    {
                        lastButton.Position = ValleLia.Tools.RibbonInfo.ButtonPosition.Normal;
                    }
                    if (sep)
                    {
                        lastButton.Position = ValleLia.Tools.RibbonInfo.ButtonPosition.AfterSeparator;
                    }
                    list.Add(lastButton);
                    sep = false;
                }
                else if (menuItem != null)
                {
                    // Menu rows with no Button above them belong to no button and are left out of
                    // the result.
                    if (lastButton != null)
                    {
                        if (sep)
                        {
                            // A default-constructed MenuItem is added in place of the separator
                            // row or rows between two menu items.
                            lastButton.MenuItems.Add(new ValleLia.Tools.RibbonInfo.MenuItem());
                        }
                        ValleLia.Tools.RibbonInfo.MenuItem menuItem2 = menuItem.Clone();
                        lastButton.MenuItems.Add(menuItem2);
                        this.dataGridView.Rows[i].Cells[0].Tag = menuItem2;
                    }
                    sep = false;
                }
                else
                {
                    sep = true;
                }
            }
            return list;
        }

        /// <summary>
        /// Large and Medium get their own labels; any other size falls through to the small label.
        /// </summary>
        private string GetSizeText(ValleLia.Tools.RibbonInfo.ButtonSize size)
        {
            if (size == ValleLia.Tools.RibbonInfo.ButtonSize.Large)
            {
                return "大";
            }
            if (size == ValleLia.Tools.RibbonInfo.ButtonSize.Medium)
            {
                return "中";
            }
            return "小";
        }

        /// <summary>
        /// An empty id gives an empty cell. An id missing from Application.CommandInfos gives a
        /// fixed unknown-command label rather than an indexer lookup.
        /// </summary>
        private string GetCommandText(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return "";
            }
            if (Application.CommandInfos.Contains(id))
            {
                string name = Application.CommandInfos[id].Name;
                return name;
            }
            return "不明なコマンド";
        }

        /// <summary>
        /// Out-of-range indexes count as non-separators, so callers may pass index - 1 or Count
        /// without checking.
        /// </summary>
        private bool IsSeparator(int index)
        {
            return index >= 0 && index < this.dataGridView.Rows.Count && this.dataGridView.Rows[index].Cells[0].Value == null;
        }

        private bool IsMenuSeparator(int index)
        {
            if (!this.IsSeparator(index))
            {
                return false;
            }
            for (int rowIndex = index + 1; rowIndex < this.dataGridView.Rows.Count; rowIndex++)
            {
                if (this.dataGridView.Rows[rowIndex].Cells[0].Value is ValleLia.Tools.RibbonInfo.Button)
                {
                    return false;
                }
                if (this.dataGridView.Rows[rowIndex].Cells[0].Value is ValleLia.Tools.RibbonInfo.MenuItem)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the nearest Button row starting at index itself, scanning toward 0 when upper is
        /// true and toward the end otherwise. It returns -1 if there is none or index is out of
        /// range, which is why callers pass index - 1 or index + 1 to skip the starting row.
        /// </summary>
        private int FindButtonMenu(int index, bool upper)
        {
            if (index >= 0 && index < this.dataGridView.Rows.Count)
            {
                if (upper)
                {
                    for (int rowIndex = index; rowIndex >= 0; rowIndex--)
                    {
                        if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[rowIndex].Cells[0].Value))
                        {
                            return rowIndex;
                        }
                    }
                    return -1;
                }
                for (int i = index; i < this.dataGridView.Rows.Count; i++)
                {
                    if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[i].Cells[0].Value))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Collects the rows between index and the nearest Button in one direction, excluding both,
        /// sorted ascending. Example: for rows B0, I1, null2, I3, B4, index 3 upward gives [1, 2]
        /// and index 1 downward gives [2, 3].
        /// </summary>
        private List<int> GetSiblingsSubMenuIndexes(int index, bool upper)
        {
            List<int> list = new List<int>();
            if (index >= 0 && index < this.dataGridView.Rows.Count)
            {
                IEnumerable<int> enumerable = upper ? Enumerable.Reverse(Enumerable.Range(0, index)) : Enumerable.Range(index + 1, this.dataGridView.Rows.Count - index - 1);
                foreach (int current in enumerable)
                {
                    if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[current].Cells[0].Value))
                    {
                        break;
                    }
                    list.Add(current);
                }
                list.Sort();
            }
            return list;
        }

        /// <summary>
        /// Returns the block that index belongs to. A Button, menu item or menu separator yields
        /// the owning Button plus its GetDependentsRows; a standalone separator yields only itself.
        /// The result is empty when index is out of range or a menu row has no Button above it.
        /// </summary>
        private List<int> GetFamilyIndexes(int index)
        {
            List<int> list = new List<int>();
            if (index >= 0 && index < this.dataGridView.Rows.Count)
            {
                int index2 = index;
                if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[index].Cells[0].Value))
                {
                    index2 = this.FindButtonMenu(index - 1, true);
                }
                else if (this.IsSeparator(index))
                {
                    if (this.IsMenuSeparator(index))
                    {
                        index2 = this.FindButtonMenu(index - 1, true);
                    }
                    else
                    {
                        list.Add(index);
                        return list;
                    }
                }
                if (index2 >= 0)
                {
                    if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[index2].Cells[0].Value))
                    {
                        DataGridViewRow[] dependentsRows = this.GetDependentsRows(index2);
                        foreach (DataGridViewRow row in dependentsRows)
                        {
                            list.Add(row.Index);
                        }
                    }
                }
                else
                {
                    return list;
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the last row that deleting row index takes with it. A non-Button row goes alone. A
        /// Button takes everything up to the next Button, minus any trailing separators. Example:
        /// for B0, I1, null2, I3, null4, B5 at index 0, null2 is reset by I3 and null4 opens the
        /// trailing run, so the result is 3.
        /// </summary>
        private int GetDeletableLastRowIndex(int index)
        {
            if (index >= 0 && index < this.dataGridView.Rows.Count)
            {
                int lastIndex = index;
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[index].Cells[0].Value))
                {
                    // First index of the current run of null rows. Any non-null row resets it, so
                    // after the loop it marks only a run that reaches the next Button or the end.
                    int trailingSeparatorIndex = -1;
                    int rowIndex = index + 1;
                    if (rowIndex < this.dataGridView.Rows.Count)
                    {
                        for (; rowIndex < this.dataGridView.Rows.Count; rowIndex++)
                        {
                            if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[rowIndex].Cells[0].Value))
                            {
                                break;
                            }
                            if (this.dataGridView.Rows[rowIndex].Cells[0].Value == null)
                            {
                                if (trailingSeparatorIndex < 0)
                                {
                                    trailingSeparatorIndex = rowIndex;
                                }
                            }
                            else
                            {
                                trailingSeparatorIndex = -1;
                            }
                            lastIndex = rowIndex;
                        }
                        if (trailingSeparatorIndex >= 0)
                        {
                            lastIndex = trailingSeparatorIndex - 1;
                        }
                    }
                }
                return lastIndex;
            }
            return -1;
        }

        /// <summary>
        /// Inserts and moves can change whether a separator sits inside a menu, for example when a
        /// menu item is added right after a standalone separator. So every separator's size cell is
        /// relabelled: menu separators get the menu label, the others an empty label.
        /// </summary>
        private void UpdateSizeColumnOfSeparator()
        {
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                if (!this.IsSeparator(i))
                {
                    continue;
                }
                if (this.IsMenuSeparator(i))
                {
                    this.dataGridView.Rows[i].Cells[1].Value = "メニュー";
                }
                else
                {
                    this.dataGridView.Rows[i].Cells[1].Value = "";
                }
            }
        }

        /// <summary>
        /// Going through GetButtons also refreshes the cell Tags that CustomPanel_ButtonClick
        /// relies on.
        /// </summary>
        private void UpdatePreview()
        {
            this.customPanel.SetButtons(true, this.GetButtons());
            this.ribbonItem.UpdateSize();
        }

        /// <summary>
        /// Adjusts a one-step move from the up/down buttons, where TargetRowIndex is an
        /// insert-before index. A Button jumps over the whole neighbouring block, with its menu
        /// rows following in DataGridView_RowsMoveInsert. A MenuItem moves one row only while it
        /// stays below its own Button, and a zero-distance move is cancelled.
        /// </summary>
        private void CanMoveRowByButton(DataGridViewRowsMoveEventArgs e)
        {
            int movingIndex = e.RowIndexes[0];
            if (e.TargetRowIndex < movingIndex)
            {
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    // The block just above sets the target. For B0, I1, B2, moving B2 up finds
                    // family [0, 1], so B2 is inserted before row 0. At row 0, index -1 gives an
                    // empty family and the move is cancelled.
                    List<int> familyIndexes = this.GetFamilyIndexes(movingIndex - 1);
                    if (familyIndexes.Count > 0)
                    {
                        e.TargetRowIndex = familyIndexes[0];
                    }
                    else
                    {
                        e.RowsMove = false;
                    }
                }
                else if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    List<int> siblingsSubMenuIndexes = this.GetSiblingsSubMenuIndexes(movingIndex, true);
                    int previousIndex = movingIndex - 1;
                    // Only the row directly above is considered. If that row is the owning Button
                    // it is not a sibling, so the item cannot leave its menu.
                    if (siblingsSubMenuIndexes.Contains(previousIndex))
                    {
                        e.TargetRowIndex = previousIndex;
                    }
                    else
                    {
                        e.RowsMove = false;
                    }
                }
            }
            else if (e.TargetRowIndex > movingIndex)
            {
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    // First the moving Button's own block is found, then the block starting just
                    // after it, and the target is one past that next block. For B0, I1, null2, B3,
                    // the own family is [0, 1] and the next is the standalone separator [2], so
                    // the target is 3. When the own block reaches the end, the next family is
                    // empty and the move is cancelled.
                    List<int> familyIndexes2 = this.GetFamilyIndexes(movingIndex);
                    if (familyIndexes2.Count > 0)
                    {
                        familyIndexes2 = this.GetFamilyIndexes(familyIndexes2[familyIndexes2.Count - 1] + 1);
                        if (familyIndexes2.Count > 0)
                        {
                            e.TargetRowIndex = familyIndexes2[familyIndexes2.Count - 1] + 1;
                        }
                        else
                        {
                            e.RowsMove = false;
                        }
                    }
                    else
                    {
                        e.RowsMove = false;
                    }
                }
                else if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    if (this.GetSiblingsSubMenuIndexes(movingIndex, false).Contains(movingIndex + 1))
                    {
                        // The target is movingIndex + 2 because it is an insert-before index. Inserting
                        // before row movingIndex+2 puts this item just after its next sibling.
                        e.TargetRowIndex = movingIndex + 2;
                    }
                    else
                    {
                        e.RowsMove = false;
                    }
                }
            }
            else
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// Validates a drop, where TargetRowIndex is the insert-before row and may equal Count. A
        /// Button may land only before another Button or a standalone separator, outside its own
        /// block. A MenuItem may land only between its own Button and the next one.
        /// </summary>
        private void CanMoveRowByDrag(DataGridViewRowsMoveEventArgs e)
        {
            int movingIndex = e.RowIndexes[0];
            if (e.TargetRowIndex < movingIndex)
            {
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[e.TargetRowIndex].Cells[0].Value))
                    {
                        e.RowsMove = true;
                    }
                    else if (this.IsSeparator(e.TargetRowIndex))
                    {
                        // Inserting before a menu separator would put the button inside another
                        // button's menu, so only standalone separators qualify.
                        e.RowsMove = !this.IsMenuSeparator(e.TargetRowIndex);
                    }
                    else
                    {
                        e.RowsMove = false;
                    }
                }
                else if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    List<int> siblingsSubMenuIndexes = this.GetSiblingsSubMenuIndexes(movingIndex, true);
                    e.RowsMove = siblingsSubMenuIndexes.Contains(e.TargetRowIndex);
                }
            }
            else if (e.TargetRowIndex > movingIndex)
            {
                int rowCount;
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    rowCount = this.dataGridView.Rows.Count;
                    if (e.TargetRowIndex <= rowCount)
                    {
                        List<int> familyIndexes = this.GetFamilyIndexes(movingIndex);
                        if (familyIndexes.Count > 0)
                        {
                            // The row just after the block is included as well, since inserting
                            // before it leaves everything where it was.
                            familyIndexes.Add(familyIndexes[familyIndexes.Count - 1] + 1);
                        }
                        if (familyIndexes.Contains(e.TargetRowIndex))
                        {
                            e.RowsMove = false;
                        }
                        else
                        {
                            rowCount = this.dataGridView.Rows.Count;
                            // A drop at exactly Count passes the family test but skips this check,
                            // leaving RowsMove as the event supplied it.
                            if (e.TargetRowIndex < rowCount)
                            {
                                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[e.TargetRowIndex].Cells[0].Value))
                                {
                                    e.RowsMove = true;
                                }
                                else if (this.IsSeparator(e.TargetRowIndex))
                                {
                                    e.RowsMove = !this.IsMenuSeparator(e.TargetRowIndex);
                                }
                                else
                                {
                                    e.RowsMove = false;
                                }
                            }
                        }
                    }
                }
                else if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
                {
                    List<int> siblingsSubMenuIndexes = this.GetSiblingsSubMenuIndexes(movingIndex, false);
                    rowCount = this.dataGridView.Rows.Count;
                    if (e.TargetRowIndex < rowCount)
                    {
                        if (siblingsSubMenuIndexes.Count > 0)
                        {
                            // Adding the index after the last sibling lets the item become the
                            // menu's last entry, just before the next Button.
                            siblingsSubMenuIndexes.Add(siblingsSubMenuIndexes.Last() + 1);
                        }
                        e.RowsMove = siblingsSubMenuIndexes.Contains(e.TargetRowIndex);
                    }
                    else
                    {
                        // Dropping past the last row is allowed only when that last row lies in
                        // this item's menu.
                        e.RowsMove = siblingsSubMenuIndexes.Contains(e.TargetRowIndex - 1);
                    }
                }
            }
            else
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// Returns the row at startIndex followed by its menu items and menu separators, stopping
        /// at the next Button or standalone separator. The trailing rows are kept only if a
        /// MenuItem is among them, so a Button without a menu yields a one-row array.
        /// </summary>
        private DataGridViewRow[] GetDependentsRows(int startIndex)
        {
            List<DataGridViewRow> list = new List<DataGridViewRow>();
            list.Add(this.dataGridView.Rows[startIndex]);
            List<DataGridViewRow> trailingRows = new List<DataGridViewRow>();
            bool hasMenuItem = false;
            for (int i = startIndex + 1; i < this.dataGridView.Rows.Count; i++)
            {
                if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[i].Cells[0].Value) || (this.IsSeparator(i) && !this.IsMenuSeparator(i)))
                {
                    break;
                }
                trailingRows.Add(this.dataGridView.Rows[i]);
                if (typeof(ValleLia.Tools.RibbonInfo.MenuItem).IsInstanceOfType(this.dataGridView.Rows[i].Cells[0].Value))
                {
                    hasMenuItem = true;
                }
            }
            if (hasMenuItem)
            {
                list.AddRange(trailingRows);
            }
            DataGridViewRow[] result = list.ToArray();
            return result;
        }

        /// <summary>
        /// Base handlers run first. Then an OK close with an empty name shows an error built from
        /// the box's Title, is cancelled, and returns focus to the name box.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.OK && string.IsNullOrEmpty(this.nameTextBox.Value))
            {
                ValueBox valueBox = this.nameTextBox;
                ValleLia.Application.MessageBox.ShowError(string.Format("{0}を入力してください。", valueBox.Title), this.Text);
                e.Cancel = true;
                this.nameTextBox.Focus();
            }
        }

        /// <summary>
        /// The context menu is rebuilt on every click, so the submenu entry's Enabled state follows
        /// the current selection. It is on only when a Button lies at or above the selected row for
        /// the new item to join. The menu opens at the split button's bottom-left corner.
        /// </summary>
        protected void AddButton_DropDownButtonClick(object sender, EventArgs e)
        {
            SplitFlatButton splitButton = sender as SplitFlatButton;
            if (splitButton != null)
            {
                ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();
                ValleLia.Forms.Controls.ToolStripMenuItem menuButtonItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
                menuButtonItem.Text = "メニューボタンの追加";
                menuButtonItem.Click += new EventHandler(AddMenuButton_ButtonClick);
                menu.Items.Add(menuButtonItem);
                ValleLia.Forms.Controls.ToolStripMenuItem subMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
                subMenuItem.Text = "サブメニューの追加";
                int selectedRowIndex = this.dataGridView.SelectedRowIndex;
                subMenuItem.Enabled = selectedRowIndex >= 0 && this.FindButtonMenu(selectedRowIndex, true) >= 0;
                subMenuItem.Click += new EventHandler(AddMenuItem_ButtonClick);
                menu.Items.Add(subMenuItem);
                ValleLia.Forms.Controls.ToolStripMenuItem separatorItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
                separatorItem.Text = "セパレータの追加";
                separatorItem.Click += new EventHandler(AddSeparator_ButtonClick);
                menu.Items.Add(separatorItem);
                Point location = new Point(splitButton.ClientRectangle.Left, splitButton.ClientRectangle.Bottom);
                ValleLia.Application.ContextMenu.Show(menu, splitButton, location);
            }
        }

        /// <summary>
        /// The new command button goes before the next Button below the selection, or at the end
        /// when nothing is selected or no Button follows. For B0, I1, null2, B3 with I1 selected,
        /// FindButtonMenu(2, false) gives 3, so the row lands between the separator and B3.
        /// </summary>
        protected void AddButton_ButtonClick(object sender, EventArgs e)
        {
            int insertIndex = this.dataGridView.SelectedRowIndex;
            if (insertIndex >= 0)
            {
                insertIndex = this.FindButtonMenu(insertIndex + 1, false);
            }
            if (insertIndex < 0)
            {
                insertIndex = this.dataGridView.Rows.Count;
            }
            CustomRibbonButtonDialog dialog = new CustomRibbonButtonDialog(this.electricMode);
            dialog.Text = "コマンドボタンの追加";
            if (previousButton != null)
            {
                dialog.SetValue(previousButton);
            }
            if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonButtonDialog") != DialogResult.OK)
            {
                return;
            }
            ValleLia.Tools.RibbonInfo.Button button = new ValleLia.Tools.RibbonInfo.Button();
            dialog.GetValue(button);
            // The row keeps button itself, while previousButton gets its Clone() for the next
            // prefill.
            previousButton = button.Clone();
            DataGridViewRowCollection rows = this.dataGridView.Rows;
            object[] values = new object[3]
            {
                button,
                this.GetSizeText(button.Size),
                this.GetCommandText(button.ID)
            };
            rows.Insert(insertIndex, values);
            this.dataGridView.SelectedRowIndex = insertIndex;
            this.dataGridView.SetDisplayedScrollingRowIndex(insertIndex);
            this.UpdateSizeColumnOfSeparator();
            this.UpdatePreview();
        }

        /// <summary>
        /// Uses the same insertion point rule as AddButton_ButtonClick, but the row's Button comes
        /// from the menu-button dialog.
        /// </summary>
        protected void AddMenuButton_ButtonClick(object sender, EventArgs e)
        {
            int insertIndex = this.dataGridView.SelectedRowIndex;
            if (insertIndex >= 0)
            {
                insertIndex = this.FindButtonMenu(insertIndex + 1, false);
            }
            if (insertIndex < 0)
            {
                insertIndex = this.dataGridView.Rows.Count;
            }
            CustomRibbonMenuButtonDialog dialog = new CustomRibbonMenuButtonDialog();
            dialog.Text = "メニューボタンの追加";
            if (previousMenuButton != null)
            {
                // The remembered label is blanked on the static object before prefilling, so only
                // the other settings carry over to the new menu button.
                previousMenuButton.Text = "";
                dialog.SetValue(previousMenuButton);
            }
            if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonMenuButtonDialog") != DialogResult.OK)
            {
                return;
            }
            ValleLia.Tools.RibbonInfo.Button button = new ValleLia.Tools.RibbonInfo.Button();
            dialog.GetValue(button);
            previousMenuButton = button.Clone();
            DataGridViewRowCollection rows = this.dataGridView.Rows;
            object[] values = new object[3]
            {
                button,
                this.GetSizeText(button.Size),
                this.GetCommandText(button.ID)
            };
            rows.Insert(insertIndex, values);
            this.dataGridView.SelectedRowIndex = insertIndex;
            this.dataGridView.SetDisplayedScrollingRowIndex(insertIndex);
            this.UpdateSizeColumnOfSeparator();
            this.UpdatePreview();
        }

        /// <summary>
        /// Inserts directly after the selected row, or appends, so a selected Button gets the item
        /// as its first menu entry. This handler does no ownership check of its own; the drop-down
        /// entry is disabled when no Button lies at or above the selection.
        /// </summary>
        protected void AddMenuItem_ButtonClick(object sender, EventArgs e)
        {
            int insertIndex = this.dataGridView.SelectedRowIndex;
            if (insertIndex < 0)
            {
                insertIndex = this.dataGridView.Rows.Count;
            }
            else
            {
                insertIndex++;
            }
            CustomRibbonMenuItemDialog dialog = new CustomRibbonMenuItemDialog(this.electricMode);
            dialog.Text = "サブメニューの追加";
            if (previousMenuItem != null)
            {
                dialog.SetValue(previousMenuItem);
            }
            if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonMenuItemDialog") == DialogResult.OK)
            {
                ValleLia.Tools.RibbonInfo.MenuItem menuItem = new ValleLia.Tools.RibbonInfo.MenuItem();
                dialog.GetValue(menuItem);
                previousMenuItem = menuItem.Clone();
                DataGridViewRowCollection rows = this.dataGridView.Rows;
                object[] values = new object[3] { menuItem, "メニュー", this.GetCommandText(menuItem.ID) };
                rows.Insert(insertIndex, values);
                this.dataGridView.SelectedRowIndex = insertIndex;
                this.dataGridView.SetDisplayedScrollingRowIndex(insertIndex);
                this.UpdateSizeColumnOfSeparator();
                this.UpdatePreview();
            }
        }

        /// <summary>
        /// Inserts a bare separator after the selection or at the end. Whether it is a menu
        /// separator is decided afterwards from its neighbours.
        /// </summary>
        protected void AddSeparator_ButtonClick(object sender, EventArgs e)
        {
            int insertIndex = this.dataGridView.SelectedRowIndex;
            if (insertIndex >= 0)
            {
                insertIndex++;
            }
            else
            {
                insertIndex = this.dataGridView.Rows.Count;
            }
            DataGridViewRowCollection rows = this.dataGridView.Rows;
            object[] values = new object[3] { null, "", "" };
            rows.Insert(insertIndex, values);
            this.dataGridView.SelectedRowIndex = insertIndex;
            this.dataGridView.SetDisplayedScrollingRowIndex(insertIndex);
            this.UpdateSizeColumnOfSeparator();
            this.UpdatePreview();
        }

        /// <summary>
        /// Removes the selected row plus the rows GetDeletableLastRowIndex ties to it, asking for
        /// Yes first when that is more than one row. Selection then moves to the row now at the
        /// same index, or to the last row if the block was at the end.
        /// </summary>
        protected void DeleteButton_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                int index = this.dataGridView.SelectedRows[0].Index;
                int deletableLastRowIndex = this.GetDeletableLastRowIndex(index);
                if (index != deletableLastRowIndex && ValleLia.Application.MessageBox.ShowWarningYesNo("選択中のボタンに含まれるサブメニューも削除されますがよろしいですか？", this.Text) != DialogResult.Yes)
                {
                    return;
                }
                int removeCount = deletableLastRowIndex - index + 1;
                for (int i = 0; i < removeCount; i++)
                {
                    // Each removal shifts the next row up into index, so the same index is removed
                    // removeCount times.
                    this.dataGridView.Rows.RemoveAt(index);
                }
                if (this.dataGridView.Rows.Count > 0)
                {
                    if (index >= this.dataGridView.Rows.Count)
                    {
                        index = this.dataGridView.Rows.Count - 1;
                    }
                    this.dataGridView.SelectedRowIndex = index;
                    this.dataGridView.SetDisplayedScrollingRowIndex(index);
                }
                this.UpdateSizeColumnOfSeparator();
                this.UpdatePreview();
            }
        }

        /// <summary>
        /// RowIndex is -1 for header clicks, which are ignored.
        /// </summary>
        protected void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                this.EditButton_ButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Owner-draws column 0 from the stored object instead of its text. Other columns get their
        /// background and border here but are not marked Handled, so the grid still paints them
        /// itself.
        /// </summary>
        protected void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Rectangle cellBounds = e.CellBounds;
            e.Paint(cellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && e.RowIndex < this.dataGridView.Rows.Count)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Color color;
                Color color2;
                if (selected)
                {
                    color = e.CellStyle.SelectionForeColor;
                    color2 = e.CellStyle.SelectionBackColor;
                }
                else
                {
                    color = e.CellStyle.ForeColor;
                    color2 = e.CellStyle.BackColor;
                }
                Rectangle cellBounds2 = e.CellBounds;
                ControlPaint.FillRectangle(e.Graphics, cellBounds2, color2);
                Rectangle cellBounds3 = e.CellBounds;
                e.Paint(cellBounds3, DataGridViewPaintParts.Border);
                Rectangle bounds = e.CellBounds;
                Padding padding = e.CellStyle.Padding;
                // Content starts 3 logical pixels inside the cell padding, scaled to the current
                // DPI.
                int leftMargin = DpiHelper.ToDevice(3);
                bounds.X = padding.Left + bounds.X + leftMargin;
                bounds.Y = padding.Top + bounds.Y;
                bounds.Width = bounds.Width - leftMargin - padding.Right - padding.Left;
                bounds.Height = bounds.Height - padding.Bottom - padding.Top;
                ValleLia.Tools.RibbonInfo.Button button = e.Value as ValleLia.Tools.RibbonInfo.Button;
                ValleLia.Tools.RibbonInfo.MenuItem menuItem = e.Value as ValleLia.Tools.RibbonInfo.MenuItem;
                if (button != null)
                {
                    // A Button with an ID is drawn as a command. Its caption is its own Text, or
                    // the command name when that is empty, and stays empty when ShowText is off.
                    if (!string.IsNullOrEmpty(button.ID))
                    {
                        string text = "";
                        if (button.ShowText)
                        {
                            text = button.Text;
                            if (string.IsNullOrEmpty(text))
                            {
                                CommandInfo commandInfo = Application.CommandInfos[button.ID];
                                if (commandInfo != null)
                                {
                                    text = commandInfo.Name;
                                }
                            }
                        }
                        if (button.ShowImage)
                        {
                            ControlPaint.DrawImageItem(e.Graphics, button.ID, text, e.CellStyle.Font, bounds, color);
                        }
                        else
                        {
                            ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, color);
                        }
                    }
                    else
                    {
                        // A Button with no ID is drawn as its Text plus a drop-down arrow 11
                        // logical pixels wide, right-aligned and vertically centred.
                        string menuText = button.Text;
                        ControlPaint.DrawTextItem(e.Graphics, menuText, e.CellStyle.Font, bounds, color);
                        int arrowSize = DpiHelper.ToDevice(11);
                        int x = bounds.X - arrowSize + bounds.Width;
                        int y = bounds.Y + (bounds.Height - arrowSize) / 2;
                        ControlPaint.DrawDropDownIcon(e.Graphics, color, x, y, arrowSize);
                    }
                }
                else if (menuItem != null)
                {
                    // Menu items are indented by one row height to sit under their Button. One
                    // with no ID draws nothing beyond the background.
                    bounds.X = bounds.X + bounds.Height;
                    bounds.Width = bounds.Width - bounds.Height;
                    if (!string.IsNullOrEmpty(menuItem.ID))
                    {
                        string itemText = menuItem.Text;
                        if (string.IsNullOrEmpty(itemText))
                        {
                            CommandInfo commandInfo2 = Application.CommandInfos[menuItem.ID];
                            if (commandInfo2 != null)
                            {
                                itemText = commandInfo2.Name;
                            }
                        }
                        ControlPaint.DrawImageItem(e.Graphics, menuItem.ID, itemText, e.CellStyle.Font, bounds, color);
                    }
                }
                else
                {
                    if (this.IsMenuSeparator(e.RowIndex))
                    {
                        bounds.X = bounds.X + bounds.Height;
                        bounds.Width = bounds.Width - bounds.Height;
                    }
                    // The line is inset half the row height at each end and centred vertically.
                    // With height 20 and a 1-pixel line, X moves right by 10, Width shrinks by 20,
                    // and Y moves down by 10 - 1 = 9.
                    int lineThickness = DpiHelper.ToDevice(1);
                    int halfHeight = bounds.Height / 2;
                    bounds.X = bounds.X + halfHeight;
                    bounds.Width = bounds.Width - bounds.Height;
                    int lineOffset = bounds.Height / 2 - (lineThickness + 1) / 2;
                    bounds.Y = bounds.Y + lineOffset;
                    bounds.Height = lineThickness;
                    ControlPaint.FillRectangle(e.Graphics, bounds, color);
                }
                // Handled stops the grid from drawing the cell's raw value over this drawing.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Editing needs an object, so Edit is off for separator rows; Delete works on any selected
        /// row.
        /// </summary>
        protected void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                this.editButton.Enabled = this.dataGridView.SelectedRows[0].Cells[0].Value != null;
                this.deleteButton.Enabled = true;
            }
            else
            {
                this.editButton.Enabled = false;
                this.deleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// An empty TargetPoint is treated as an up/down button move and anything else as a drag.
        /// Either validator may rewrite TargetRowIndex or cancel through RowsMove.
        /// </summary>
        protected void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            if (e.TargetPoint.IsEmpty)
            {
                this.CanMoveRowByButton(e);
            }
            else
            {
                this.CanMoveRowByDrag(e);
            }
        }

        /// <summary>
        /// A Button with menu rows (two or more dependent rows) is moved as one block by hand.
        /// Manually is set so the grid skips its own move; any other row is left to the grid.
        /// </summary>
        protected void DataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            int movingIndex = e.RowIndexes[0];
            if (typeof(ValleLia.Tools.RibbonInfo.Button).IsInstanceOfType(this.dataGridView.Rows[movingIndex].Cells[0].Value))
            {
                DataGridViewRow[] dependentsRows = this.GetDependentsRows(movingIndex);
                if (dependentsRows.Length >= 2)
                {
                    if (e.TargetRowIndex < movingIndex)
                    {
                        e.Manually = true;
                        // Each RemoveAt shifts the next block row up into movingIndex. Moving up,
                        // the target lies above the block and keeps its index.
                        for (int i = 0; i < dependentsRows.Length; i++)
                        {
                            this.dataGridView.Rows.RemoveAt(movingIndex);
                        }
                        this.dataGridView.Rows.InsertRange(e.TargetRowIndex, dependentsRows);
                        this.dataGridView.Rows[e.TargetRowIndex].Selected = true;
                    }
                    else if (e.TargetRowIndex > movingIndex)
                    {
                        e.Manually = true;
                        for (int i = 0; i < dependentsRows.Length; i++)
                        {
                            this.dataGridView.Rows.RemoveAt(movingIndex);
                        }
                        // Removing the block shifts a lower target up by the block size. For B0,
                        // I1, null2, B3 with target 3, two rows go and inserting at 1 gives null2,
                        // B0, I1, B3.
                        int count = dependentsRows.Length;
                        int targetIndex = e.TargetRowIndex - count;
                        this.dataGridView.Rows.InsertRange(targetIndex, dependentsRows);
                        this.dataGridView.Rows[targetIndex].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after every completed move, manual or not, because a move can change separator
        /// membership and the preview.
        /// </summary>
        protected void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            this.UpdateSizeColumnOfSeparator();
            this.UpdatePreview();
        }

        /// <summary>
        /// The preview caption follows the name box; Invalidate repaints it without rebuilding the
        /// panel.
        /// </summary>
        protected void NameTextBox_ValueChanged(object sender, EventArgs e)
        {
            ((UserControl)this.ribbonItem).Text = this.nameTextBox.Value;
            this.ribbonItem.Invalidate();
        }

        /// <summary>
        /// Selects the grid row of a button or menu item clicked in the preview, matching by
        /// reference against the Tags set by GetButtons. A non-null e.Menu is matched first,
        /// otherwise e.Button. Only the first match is used, and an already selected row is left
        /// alone.
        /// </summary>
        protected void CustomPanel_ButtonClick(object sender, RibbonCustomPanel.ButtonClickEventArgs e)
        {
            for (int rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; rowIndex++)
            {
                bool found;
                if (e.Menu != null)
                {
                    found = this.dataGridView.Rows[rowIndex].Cells[0].Tag == (object)e.Menu;
                }
                else
                {
                    found = this.dataGridView.Rows[rowIndex].Cells[0].Tag == (object)e.Button;
                }
                if (!found)
                {
                    continue;
                }
                if (!this.dataGridView.Rows[rowIndex].Selected)
                {
                    int firstShownIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
                    int endShownIndex = this.dataGridView.DisplayedRowCount(false) + firstShownIndex;
                    // Scrolls only when the row is out of view; if it is above the view, it
                    // becomes the first shown row.
                    if (rowIndex < firstShownIndex)
                    {
                        this.dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
                    }
                    else if (rowIndex >= endShownIndex)
                    {
                        // This works out to rowIndex - DisplayedRowCount + 1, which puts the row at the
                        // bottom of the view.
                        this.dataGridView.FirstDisplayedScrollingRowIndex = firstShownIndex - endShownIndex + rowIndex + 1;
                    }
                    this.dataGridView.Rows[rowIndex].Selected = true;
                }
                break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
