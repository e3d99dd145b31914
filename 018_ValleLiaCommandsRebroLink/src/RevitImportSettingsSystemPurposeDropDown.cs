/*
 * Shows a drop-down list of non-electric purposes, grouped by category, and reports back the
 * purpose ID the user picks. GetPurposes filters the purpose entities by the pipe and duct flags
 * and orders them by purposeOrder. SetPurposes uses it to build the list groups, and the static
 * GetDefaultPurposeID uses the same ordering to return the first purpose ID. The caller sets
 * Colors, Widths and Patterns, fills the list, may preset SelectedPurposeID, and positions the
 * form with CalcBounds before showing it. Hovering moves the selection, and a click or Enter
 * confirms it. OnClosed then calls the Selected callback once with the chosen ID, while owner
 * drawing paints colour swatches, symbol images, and pattern and width samples.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Container = System.ComponentModel.Container;
using ListView = System.Windows.Forms.ListView;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.RebroLink
{
    public class RevitImportSettingsSystemPurposeDropDown : Form
    {
        /// <summary>
        /// Palette for the column 0 swatches. The draw handler dereferences it, so it must be
        /// assigned before the list first paints. A pen colour index that IsEnableIndex rejects is
        /// drawn with entry 1 instead.
        /// </summary>
        public Colors Colors;
        /// <summary>
        /// Width table for the column 4 samples. It is needed before drawing, and an index that
        /// IsEnableIndex rejects falls back to entry 1.
        /// </summary>
        public Widths Widths;
        /// <summary>
        /// Pattern table for the column 3 samples. A pattern that Contains does not find is drawn
        /// as pattern 1.
        /// </summary>
        public PatternsEx Patterns;
        /// <summary>
        /// Holds one row per purpose, with the Purpose object in the item Tag. The columns are
        /// name, note text code, joint mark, pattern and width, and the draw handler dispatches on
        /// these column indices.
        /// </summary>
        private ListView purposeListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private Container components;
        /// <summary>
        /// Callback set through the Selected property. OnClosed invokes it at most once, with the
        /// confirmed purpose ID.
        /// </summary>
        private DropDownFormPurposeListSelectedEventHandler eventHandler;
        /// <summary>
        /// Set on the first OnClosed, so a repeated close notification cannot fire the callback a
        /// second time.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Becomes true only through a list click or the Enter key. Escape and any other close
        /// leave it false, so no callback is made.
        /// </summary>
        private bool selected;

        public RevitImportSettingsSystemPurposeDropDown()
        {
            // If the constructor fails partway, constructed being still false makes sure the form's
            // resources are released before the exception propagates.
            bool constructed = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                constructed = true;
            }
            finally
            {
                if (!constructed) { base.Dispose(true); }
            }
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RevitImportSettingsSystemPurposeDropDown));
            this.purposeListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // purposeListView
            // 
            this.purposeListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.purposeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            resources.ApplyResources(this.purposeListView, "purposeListView");
            this.purposeListView.FullRowSelect = true;
            this.purposeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.purposeListView.MultiSelect = false;
            this.purposeListView.Name = "purposeListView";
            this.purposeListView.OwnerDraw = true;
            this.purposeListView.UseCompatibleStateImageBehavior = false;
            this.purposeListView.View = System.Windows.Forms.View.Details;
            this.purposeListView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.PurposeListView_DrawColumnHeader);
            this.purposeListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.PurposeListView_DrawSubItem);
            this.purposeListView.Click += new System.EventHandler(this.PurposeListView_Click);
            this.purposeListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PurposeListView_MouseMove);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // RevitImportSettingsSystemPurposeDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.purposeListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsSystemPurposeDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RevitImportSettingsSystemPurposeDropDown_Load);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// A plain settable delegate rather than an event, so assigning it replaces any earlier
        /// handler, and null means closing reports nothing.
        /// </summary>
        public DropDownFormPurposeListSelectedEventHandler Selected
        {
            get { return this.eventHandler; }
            set { this.eventHandler = value; }
        }
        public uint SelectedPurposeID
        {
            get
            {
                // Only the first selected item is used; MultiSelect is off.
                ListViewItem itemSelected = null;
                foreach (ListViewItem item in this.purposeListView.SelectedItems)
                {
                    itemSelected = item;
                    break;
                }

                // Stays 0 when no row is selected or the row's Tag is not a Purpose.
                uint purposeID = 0;
                if (itemSelected != null)
                {
                    if (itemSelected.Tag is Purpose purpose)
                    {
                        purposeID = purpose.ID;
                    }
                }
                GC.KeepAlive(this);
                return purposeID;
            }
            set
            {
                // Every existing selection is cleared during the scan, so a value that matches no
                // item leaves the list with nothing selected.
                ListViewItem foundItemSelected = null;
                foreach (ListViewItem item in this.purposeListView.Items)
                {
                    if (item.Selected)
                    {
                        item.Selected = false;
                    }

                    if (item.Tag is Purpose purpose)
                    {
                        if (purpose.ID == value)
                        {
                            // The loop does not stop here, so when several items share the ID the
                            // last of them is the one selected.
                            foundItemSelected = item;
                        }
                    }
                }

                if (foundItemSelected != null)
                {
                    foundItemSelected.Selected = true;
                    // Scrolls the match into view; OnShown scrolls the first selected row into
                    // view again once the form is displayed.
                    this.purposeListView.EnsureVisible(foundItemSelected.Index);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fills categoryList with "rank|category" strings sorted by rank and purposeLists with the
        /// purposes of each category. It returns the ID of the first purpose in the first category,
        /// or 0 when no purpose survives the filter. Both callers pass in empty collections.
        /// </summary>
        private static uint GetPurposes(DbEntities purposeEntities, PurposeOrder purposeOrder, [MarshalAs(UnmanagedType.U1)] bool includePipe, [MarshalAs(UnmanagedType.U1)] bool includeDuct, List<string> categoryList, Dictionary<string, List<Purpose>> purposeLists)
        {
            Purpose purpose = null;
            List<Purpose> purposeList = null;
            List<Purpose> categoryPurposes = null;
            Dictionary<string, Purpose> dictionary = new Dictionary<string, Purpose>();
            // Electric purposes are always dropped, and pipe and duct purposes only when their
            // flag is false. Keying by Name means that, for a repeated name, only the last entity
            // is kept.
            foreach (DbEntity entity in purposeEntities)
            {
                purpose = ((DbEntity)entity) as Purpose;
                if (purpose == null)
                {
                    continue;
                }
                if (purpose.IsElectric())
                {
                    continue;
                }
                if (purpose.IsPipe() && (!includePipe))
                {
                    continue;
                }
                if (purpose.IsDuct() && (!includeDuct))
                {
                    continue;
                }
                dictionary[purpose.Name] = purpose;
            }

            // Purposes named in purposeOrder are placed first, in that order. Each one is removed
            // from the dictionary so that the next loop appends only the remaining ones.
            for (int index = 0; index < purposeOrder.Count; index++)
            {
                purpose = null;
                if (dictionary.TryGetValue(purposeOrder[index], out purpose))
                {
                    purposeList = null;
                    if (!purposeLists.TryGetValue(purpose.Category, out purposeList))
                    {
                        purposeList = new List<Purpose>();
                        purposeLists[purpose.Category] = purposeList;
                    }
                    purposeList.Add(purpose);
                    dictionary.Remove(purposeOrder[index]);
                }
            }
            // Purposes not named in purposeOrder follow the ordered ones within their category, in
            // dictionary enumeration order.
            foreach (Purpose purpose2 in dictionary.Values)
            {
                categoryPurposes = null;
                if (!purposeLists.TryGetValue(purpose2.Category, out categoryPurposes))
                {
                    categoryPurposes = new List<Purpose>();
                    purposeLists[purpose2.Category] = categoryPurposes;
                }
                categoryPurposes.Add(purpose2);
            }
            foreach (string key in purposeLists.Keys)
            {
                // The rank of a category is its position as given by purposeOrder.IndexOfCategory,
                // or -1 when it is not listed there.
                int categoryListIndex = purposeOrder.IndexOfCategory(key);
                if (categoryListIndex != -1)
                {
                    int count = categoryList.Count;
                    for (int index2 = 0; index2 < categoryList.Count; index2++)
                    {
                        // Parses the number before "|" in each existing entry and inserts before
                        // the first entry whose rank is greater. For example, with ["2|A","5|B"]
                        // and category C at rank 3, the index is 1 and the list becomes
                        // ["2|A","3|C","5|B"]. Equal ranks go after the existing entry because the
                        // test is strict.
                        if (categoryListIndex < StringConvert.ToInt32(categoryList[index2].Substring(0, categoryList[index2].IndexOf("|"))))
                        {
                            count = index2;
                            break;
                        }
                    }
                    categoryList.Insert(count, categoryListIndex.ToString() + "|" + key);
                }
                else
                {
                    // Unranked categories get rank 1000 and are appended, so a later ranked
                    // category with a rank below 1000 is still inserted ahead of them.
                    categoryList.Add("1000|" + key);
                }
            }

            // The inner loop returns on its first pass, so the result is the ID of the first
            // purpose of the first listed category. The final return of 0 is reached only when
            // categoryList is empty.
            foreach (string item in categoryList)
            {
                string str = item.Substring(item.IndexOf("|") + 1);
                foreach (Purpose _purpose in purposeLists[str])
                {
                    uint count = _purpose.ID;
                    return count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sizes the form and places it against a cell rectangle in screen terms. Width is the
        /// widest item text plus two border widths plus the vertical scroll bar width, raised to at
        /// least the cell width, then clamped between ToDevice(550) and ToDevice(1000). For
        /// example, text 200 wide, border 1 and scroll bar 17 give 219, and a 400-wide cell raises
        /// that to 400 before the clamp. Height is fixed.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, [MarshalAs(UnmanagedType.U1)] bool dropup)
        {
            Size borderSize = SystemInformation.BorderSize;
            Size size = new Size(0, 0);
            ListView itemListView = null;
            Size size2 = new Size(0, 0);
            for (int index = 0; index < this.purposeListView.Items.Count; index++)
            {
                itemListView = this.purposeListView;
                // Measures only each item's Text, which is the first column.
                size2 = ControlPaint.MeasureTextItem(this.purposeListView.Items[index].Text, itemListView.Font);
                if (size.Width < size2.Width)
                {
                    size.Width = size2.Width;
                }
            }
            int borderWidths = borderSize.Width * 2;
            size.Width += borderWidths;
            // The height does not depend on the item count; the list scrolls instead.
            size.Height = Application.DpiHelper.ToDevice(300);
            size.Width += SystemInformation.VerticalScrollBarWidth;
            if (size.Width < cellBounds.Width)
            {
                size.Width = cellBounds.Width;
            }
            if (size.Width < Application.DpiHelper.ToDevice(550))
            {
                size.Width = Application.DpiHelper.ToDevice(550);
            }
            if (size.Width > Application.DpiHelper.ToDevice(1000))
            {
                size.Width = Application.DpiHelper.ToDevice(1000);
            }
            // ControlPaint chooses the final rectangle: above the cell when dropup is true, below
            // it otherwise.
            if (dropup)
            {
                var rectangle2 = ControlPaint.GetDropUpBounds(cellBounds, size);
                Bounds = rectangle2;
            }
            else
            {
                var rectangle = ControlPaint.GetDropDownBounds(cellBounds, size);
                Bounds = rectangle;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens below the cell.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// Applies the same filtering and ordering as SetPurposes, so the result equals the ID in
        /// the first row the drop-down would list, or 0 when it would list none.
        /// </summary>
        public static uint GetDefaultPurposeID(DbEntities purposeEntities, PurposeOrder purposeOrder, [MarshalAs(UnmanagedType.U1)] bool includePipe, [MarshalAs(UnmanagedType.U1)] bool includeDuct)
        {
            var list = new List<string>();
            var dictionary = new Dictionary<string, List<Purpose>>();
            return GetPurposes(purposeEntities, purposeOrder, includePipe, includeDuct, list, dictionary);
        }

        /// <summary>
        /// Adds one group per category, in rank order. The group key is the full "rank|category"
        /// string, and the header is the category's DisplayName when Application.PurposeList has a
        /// matching Name, otherwise the raw name. Rows are added to whatever the list already
        /// holds.
        /// </summary>
        public void SetPurposes(DbEntities purposeEntities, PurposeOrder purposeOrder, [MarshalAs(UnmanagedType.U1)] bool includePipe, [MarshalAs(UnmanagedType.U1)] bool includeDuct)
        {
            var list = new List<string>();
            var dictionary = new Dictionary<string, List<Purpose>>();
            GetPurposes(purposeEntities, purposeOrder, includePipe, includeDuct, list, dictionary);
            foreach (string str2 in list)
            {
                string categoryKeyName = str2.Substring(str2.IndexOf("|") + 1);
                string categoryName = categoryKeyName;
                PurposeList purposeList = Application.PurposeList;
                if (purposeList != null)
                {
                    foreach (PurposeCategory category in purposeList)
                    {
                        if (category.Name == categoryKeyName)
                        {
                            categoryName = category.DisplayName;
                            break;
                        }
                    }
                }
                ListViewGroup group = this.purposeListView.Groups.Add(str2, categoryName);
                foreach (Purpose purpose in dictionary[categoryKeyName])
                {
                    // Each row is added to the list's Items and to its group, which places it
                    // under that category header.
                    ListViewItem item = this.purposeListView.Items.Add(purpose.Name);
                    group.Items.Add(item);
                    item.Tag = purpose;
                    item.SubItems.Add(purpose.GetNoteTextCode());
                    // This subitem is tagged with the Purpose, which column 2 drawing uses to
                    // choose the duct or the general symbol value list.
                    item.SubItems.Add(PurposeList.SymbolSubSetNameToListName(purpose.JointMarkSubSet)).Tag = purpose;
                    string text = "";
                    // The text is empty; the Tag carries the pattern value that column 3 draws as
                    // a sample.
                    item.SubItems.Add(text).Tag = purpose.SinglePenPattern;
                    string candidate = "";
                    // The text is empty; the Tag carries the width value that column 4 draws as a
                    // sample.
                    item.SubItems.Add(candidate).Tag = purpose.SinglePenWidth;
                }
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter confirms the current selection, which may come from hovering, and Escape
            // closes without confirming. Both return true so the key is consumed.
            if (keyData == Keys.Return)
            {
                this.selected = true;
                this.Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registers the form with the form manager while it is open; OnClosed removes it.
            Application.FormManager.AddDropDown(this);
            // Brings a preselected row, such as one set through SelectedPurposeID, into view.
            foreach (ListViewItem item in this.purposeListView.SelectedItems)
            {
                item.EnsureVisible();
                break;
            }
            GC.KeepAlive(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
            // Guards against a second callback if OnClosed runs again.
            if (!this.closed)
            {
                this.closed = true;
                if (this.selected && (this.eventHandler != null))
                {
                    // Reads the selection at close time, which after hovering is the last row the
                    // pointer rested on.
                    this.eventHandler(this, SelectedPurposeID);
                }
            }
        }

        private void PurposeListView_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering with no button held moves the selection, so the row under the pointer is
            // the one a click or Enter confirms.
            if (e.Button == MouseButtons.None)
            {
                Point location = e.Location;
                ListViewItem itemAt = this.purposeListView.GetItemAt(e.Location.X, location.Y);
                if (itemAt != null)
                {
                    itemAt.Selected = true;
                }
            }
            GC.KeepAlive(this);
        }

        private void PurposeListView_Click(object sender, EventArgs e)
        {
            // Any click on the list confirms the selection and closes the form.
            this.selected = true;
            this.Close();
        }

        /// <summary>
        /// Paints every cell itself, dispatching on column index: 0 draws the colour swatch with
        /// the name, 1 the mark, 2 the symbol image, 3 the pattern sample and 4 the width sample.
        /// Cells that do not match a case get plain text.
        /// </summary>
        private void PurposeListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            Color foreColor = e.SubItem.ForeColor;
            Color backColor = e.SubItem.BackColor;
            // A selected row uses the system highlight colours in every column.
            if (this.purposeListView.FullRowSelect && this.purposeListView.SelectedIndices.Contains(e.ItemIndex))
            {
                foreColor = SystemColors.HighlightText;
                backColor = SystemColors.Highlight;
            }
            if ((e.ColumnIndex == 3) && (e.SubItem.Tag != null))
            {
                // The Tag is unboxed as short, matching the pattern value stored by SetPurposes.
                short patternAuto = (short)e.SubItem.Tag;
                if (this.Patterns.Contains(patternAuto))
                {
                    ControlPaint.DrawPatternItem(e.Graphics, this.Patterns, (int)patternAuto, 0, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                }
                else
                {
                    ControlPaint.DrawPatternItem(e.Graphics, this.Patterns, 1, 0, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                }
            }
            else if ((e.ColumnIndex == 4) && (e.SubItem.Tag != null))
            {
                short widthAuto = (short)e.SubItem.Tag;
                if (this.Widths.IsEnableIndex((int)widthAuto))
                {
                    ControlPaint.DrawWidthItem(e.Graphics, this.Widths, (int)widthAuto, 0, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                }
                else
                {
                    ControlPaint.DrawWidthItem(e.Graphics, this.Widths, 1, 0, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                }
            }
            else
            {
                // The joint mark text is translated with SymbolKeyNameToLanguageName, then
                // resolved to an image name through a value list. Duct purposes use the duct list,
                // all others the general list. If the list is missing, the translated key itself
                // is used as the name.
                if (e.ColumnIndex == 2)
                {
                    string subItem = e.SubItem.Text;
                    string key = PurposeList.SymbolKeyNameToLanguageName(subItem);
                    Purpose tag = e.SubItem.Tag as Purpose;
                    if (tag != null)
                    {
                        try
                        {
                            string str2 = key;
                            if (tag.IsDuct())
                            {
                                // This duct key draws two images side by side through
                                // JointMarkComboBox. Clearing str2 skips the single-image drawing
                                // below.
                                if (subItem == "ダクト4")
                                {
                                    string name = "Facility.PurposeSymbol1.Branch";
                                    Image image2 = Application.OtherImages[name];
                                    string str = "Facility.PurposeSymbol1.Bump";
                                    Image image = Application.OtherImages[str];
                                    Rectangle bounds = e.Bounds;
                                    ListView listView = this.purposeListView;
                                    string jointMarkBump = "ドン付け";
                                    string jointMarkBranch = "割込み";
                                    JointMarkComboBox.DrawImageItem(e.Graphics, jointMarkBranch, image2, jointMarkBump, image, subItem, listView.Font, bounds, foreColor, backColor);
                                    str2 = "";
                                }
                                else
                                {
                                    string str3 = "PurposeEditDialog.DuctSymbol";
                                    ValueList list = Application.ValueLists[str3];
                                    if (list != null)
                                    {
                                        str2 = list.get_ValueOfName(key);
                                    }
                                }
                            }
                            else
                            {
                                string str5 = "PurposeEditDialog.Symbol";
                                ValueList valueList = Application.ValueLists[str5];
                                if (valueList != null)
                                {
                                    str2 = valueList.get_ValueOfName(key);
                                }
                            }
                            // When no name resolves or no image is found under
                            // "Facility.PurposeSymbol." plus the name, this cell gets no painting.
                            if (!string.IsNullOrEmpty(str2))
                            {
                                string str6 = "Facility.PurposeSymbol." + str2;
                                Image image3 = Application.OtherImages[str6];
                                if (image3 != null)
                                {
                                    ControlPaint.DrawImageItem(e.Graphics, image3, key, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure during the lookup falls back to the untranslated subitem
                            // text.
                            ControlPaint.DrawTextItem(e.Graphics, subItem, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                        }
                    }
                }
                else if (e.ColumnIndex == 0)
                {
                    // Entry 1 is the default colour. The row Tag may hold a Purpose or a
                    // PurposeInfo, and either one supplies PenColor.
                    short fillColorAuto = 1;
                    if (this.purposeListView.Items[e.ItemIndex].Tag != null)
                    {
                        Purpose tag = this.purposeListView.Items[e.ItemIndex].Tag as Purpose;
                        if (tag != null)
                        {
                            fillColorAuto = tag.PenColor;
                        }
                        else
                        {
                            PurposeInfo info = this.purposeListView.Items[e.ItemIndex].Tag as PurposeInfo;
                            if (info != null)
                            {
                                fillColorAuto = info.PenColor;
                            }
                        }
                    }
                    if (Colors.IsEnableIndex((int)fillColorAuto))
                    {
                        var color = Colors[(int)fillColorAuto].Color;
                        ControlPaint.DrawColorItem(e.Graphics, color, e.Item.Text, false, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                    }
                    else
                    {
                        var color2 = Colors[1].Color;
                        ControlPaint.DrawColorItem(e.Graphics, color2, e.Item.Text, false, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                    }
                }
                else if ((e.ColumnIndex == 1) && (e.SubItem.Tag != null))
                {
                    // A true Tag means the text is a path. Only the part after the last backslash
                    // is kept, so "a\b\X" becomes "X", and it is looked up as
                    // "Facility.PurposeMark.X", with plain text when no image is found.
                    bool tag = (bool)e.SubItem.Tag;
                    if (tag)
                    {
                        int length = e.SubItem.Text.LastIndexOf('\\') + 1;
                        string candidate = e.SubItem.Text.Substring(length);
                        try
                        {
                            string str7 = "Facility.PurposeMark." + candidate;
                            Image image4 = Application.OtherImages[str7];
                            if (image4 != null)
                            {
                                ControlPaint.DrawImageItem(e.Graphics, image4, candidate, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                            }
                            else
                            {
                                ControlPaint.DrawTextItem(e.Graphics, candidate, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                            }
                        }
                        catch (Exception)
                        {
                            ControlPaint.DrawTextItem(e.Graphics, candidate, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                        }
                    }
                    else
                    {
                        ControlPaint.DrawTextItem(e.Graphics, e.SubItem.Text, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                    }
                }
                else
                {
                    ControlPaint.DrawTextItem(e.Graphics, e.SubItem.Text, this.purposeListView.Font, e.Bounds, foreColor, backColor);
                }
            }
            // Turns off default painting so only the custom drawing above appears.
            e.DrawDefault = false;
            GC.KeepAlive(this);
        }

        private void PurposeListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Column headers keep the standard system appearance.
            e.DrawDefault = true;
            GC.KeepAlive(this);
        }

        private void RevitImportSettingsSystemPurposeDropDown_Load(object sender, EventArgs e)
        {
            // The column widths from the resources are scaled to device pixels once, when the form
            // loads.
            foreach (ColumnHeader header in this.purposeListView.Columns)
            {
                header.Width = Application.DpiHelper.ToDevice(header.Width);
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The components container is disposed first. base.Dispose(true) sits in finally, so
            // it still runs after the early return or if the container throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            // Finalizer path: only the base class releases its resources here.
            base.Dispose(false);
        }

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }
    }
}
