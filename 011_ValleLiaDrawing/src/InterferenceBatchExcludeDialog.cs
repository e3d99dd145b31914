/*
 * Lets the user choose groups of interference IDs to exclude, grouped by entity name, in a modal
 * form. On Load it reads saved settings and groups the rows of the given DataTable by the entity 1
 * name (column 6), the entity 2 name (column 11) and both names merged. It caches the three name
 * lists in sorted order, and the two check boxes decide which list fills the grid. Rows get
 * checked by clicking the check column, by the filter lines in the text box, or are all cleared; a
 * child dialog can append filter lines taken from the listed names. After the dialog closes, the
 * caller reads GetSelectedInterferenceIDs and the properties, and FormClosed writes the settings
 * back.
 */
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using DataGridView = System.Windows.Forms.DataGridView;
using SplitContainer = System.Windows.Forms.SplitContainer;
using CheckBox = ValleLia.Forms.Controls.CheckBox;
using Label = ValleLia.Forms.Controls.Label;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Drawing
{
    public class InterferenceBatchExcludeDialog : Form
    {
        private Label label1;
        private CheckBox entity1CheckBox;
        private CheckBox entity2CheckBox;
        private TextBox filtersTextBox;
        private FlatButton addCheckButton;
        private Button cancelButton;
        private Button okButton;
        private Label label2;
        private FlatButton getEntityNamesButton;
        private HelpIcon helpIcon3;
        private FlatButton uncheckAllButton;
        private ValleLia.Forms.Controls.DataGridView checkedDataGridView;
        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn textColumn;
        private ValleLia.Forms.Controls.SplitContainer splitContainer;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Source rows for the name lists, read only in the Load handler: column 0 must hold a
        /// boxed uint ID, and columns 6 and 11 hold the entity names.
        /// </summary>
        private DataTable dataTableInterference;

        /// <summary>
        /// 干渉抑止設定ダイアログの構築
        /// </summary>
        /// <param name="dataTableInterference">干渉情報DataTable</param>
        public InterferenceBatchExcludeDialog(DataTable dataTableInterference)
        {
            // Stays false if InitializeComponent or the font setup throws, so the finally block
            // releases the partly built controls while the exception still propagates to the
            // caller.
            bool constructed = false;
            try
            {
                InitializeComponent();

                // Overrides the None border style that InitializeComponent sets, making the dialog
                // resizable; the splitter keeps Panel2 fixed, so only the list widens.
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

                Application.DpiHelper.SetupDefaultFont(this);

                this.dataTableInterference = dataTableInterference;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The clean up.
        /// </summary>
        /// <param name="disposing">
        /// <para>Represents the disposing.</para>
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The designer container is disposed first; base.Dispose sits in finally so
                    // the form is still torn down if that throws.
                    System.ComponentModel.IContainer toDispose = components;
                    if (toDispose != null)
                        toDispose.Dispose();
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: managed child objects are not touched here.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Column 0 is registered in NotSelectColumns, so clicks on it go to
        /// CheckedDataGridView_NotSelectColumnCellClick. EditProgrammatically means check values
        /// change only through code in this class.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterferenceBatchExcludeDialog));
            splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            checkedDataGridView = new ValleLia.Forms.Controls.DataGridView();
            checkColumn = new DataGridViewCheckBoxColumn();
            textColumn = new DataGridViewTextBoxColumn();
            uncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            addCheckButton = new ValleLia.Forms.Controls.FlatButton();
            entity1CheckBox = new CheckBox();
            entity2CheckBox = new CheckBox();
            label2 = new Label();
            filtersTextBox = new TextBox();
            helpIcon3 = new ValleLia.Forms.Controls.HelpIcon();
            getEntityNamesButton = new ValleLia.Forms.Controls.FlatButton();
            label1 = new Label();
            cancelButton = new Button();
            okButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).BeginInit();
            ((SplitContainer)(splitContainer)).Panel1.SuspendLayout();
            ((SplitContainer)(splitContainer)).Panel2.SuspendLayout();
            ((Control)(splitContainer)).SuspendLayout();
            ((ISupportInitialize)(checkedDataGridView)).BeginInit();
            SuspendLayout();

            resources.ApplyResources(splitContainer, "splitContainer");
            ((SplitContainer)(splitContainer)).FixedPanel = FixedPanel.Panel2;
            ((Control)(splitContainer)).Name = "splitContainer";
            ((SplitContainer)(splitContainer)).Panel1.Controls.Add(checkedDataGridView);
            ((SplitContainer)(splitContainer)).Panel1.Controls.Add(uncheckAllButton);
            ((SplitContainer)(splitContainer)).Panel1.Controls.Add(addCheckButton);
            ((SplitContainer)(splitContainer)).Panel1.Controls.Add(entity1CheckBox);
            ((SplitContainer)(splitContainer)).Panel1.Controls.Add(entity2CheckBox);
            ((SplitContainer)(splitContainer)).Panel2.Controls.Add(label2);
            ((SplitContainer)(splitContainer)).Panel2.Controls.Add(filtersTextBox);
            ((SplitContainer)(splitContainer)).Panel2.Controls.Add(helpIcon3);
            ((SplitContainer)(splitContainer)).Panel2.Controls.Add(getEntityNamesButton);

            // 
            // checkedDataGridView
            // 
            ((DataGridView)(checkedDataGridView)).AllowUserToAddRows = false;
            ((DataGridView)(checkedDataGridView)).AllowUserToDeleteRows = false;
            ((DataGridView)(checkedDataGridView)).AllowUserToResizeColumns = false;
            ((DataGridView)(checkedDataGridView)).AllowUserToResizeRows = false;
            resources.ApplyResources(checkedDataGridView, "checkedDataGridView");
            Color color8 = SystemColors.Window;
            ((DataGridView)(checkedDataGridView)).BackgroundColor = color8;
            ((DataGridView)(checkedDataGridView)).CellBorderStyle = DataGridViewCellBorderStyle.None;
            checkedDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            ((DataGridView)(checkedDataGridView)).ColumnHeadersVisible = false;
            DataGridViewColumn[] dataGridViewColumnArray3 = { checkColumn, textColumn };
            ((DataGridView)(checkedDataGridView)).Columns.AddRange(dataGridViewColumnArray3);
            ((DataGridView)(checkedDataGridView)).EditMode = DataGridViewEditMode.EditProgrammatically;
            checkedDataGridView.Name = "checkedDataGridView";
            int[] intArray9 = { 0 };
            checkedDataGridView.NotSelectColumns = intArray9;
            ((DataGridView)(checkedDataGridView)).RowHeadersVisible = false;
            checkedDataGridView.RowHeightTemplate = 16;
            ((DataGridView)(checkedDataGridView)).SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            checkedDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(CheckedDataGridView_NotSelectColumnCellClick);
            ((DataGridView)(checkedDataGridView)).CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(CheckedDataGridView_CellPainting);
            // 
            // checkColumn
            // 
            checkColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(checkColumn, "checkColumn");
            checkColumn.Name = "checkColumn";
            // 
            // textColumn
            // 
            textColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(textColumn, "textColumn");
            textColumn.Name = "textColumn";
            // 
            // uncheckAllButton
            // 
            resources.ApplyResources(uncheckAllButton, "uncheckAllButton");
            ((FlatButton)(uncheckAllButton)).FlatStyle = false;
            uncheckAllButton.Name = "uncheckAllButton";
            ((FlatButton)(uncheckAllButton)).TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(uncheckAllButton)).TextVerticalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(uncheckAllButton)).ButtonClick += new EventHandler(UncheckAllButton_ButtonClick);
            // 
            // addCheckButton
            // 
            resources.ApplyResources(addCheckButton, "addCheckButton");
            ((FlatButton)(addCheckButton)).ButtonImageKey = "ArrowLeft";
            ((FlatButton)(addCheckButton)).FlatStyle = false;
            addCheckButton.Name = "addCheckButton";
            ((FlatButton)(addCheckButton)).ShowImage = true;
            ((FlatButton)(addCheckButton)).TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(addCheckButton)).TextVerticalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(addCheckButton)).ButtonClick += new EventHandler(AddCheckButton_ButtonClick);
            // 
            // entity1CheckBox
            // 
            resources.ApplyResources(entity1CheckBox, "entity1CheckBox");
            entity1CheckBox.Name = "entity1CheckBox";
            entity1CheckBox.UseVisualStyleBackColor = true;
            entity1CheckBox.CheckedChanged += new EventHandler(EntityCheckBox_CheckedChanged);
            // 
            // entity2CheckBox
            // 
            resources.ApplyResources(entity2CheckBox, "entity2CheckBox");
            entity2CheckBox.Name = "entity2CheckBox";
            entity2CheckBox.UseVisualStyleBackColor = true;
            entity2CheckBox.CheckedChanged += new EventHandler(EntityCheckBox_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // filtersTextBox
            // 
            filtersTextBox.AcceptsReturn = true;
            resources.ApplyResources(filtersTextBox, "filtersTextBox");
            filtersTextBox.Name = "filtersTextBox";
            // 
            // helpIcon3
            // 
            resources.ApplyResources(helpIcon3, "helpIcon3");
            ((Control)(helpIcon3)).Name = "helpIcon3";
            helpIcon3.PageName = "InterferenceBatchExcludeDialog";
            // 
            // getEntityNamesButton
            // 
            resources.ApplyResources(getEntityNamesButton, "getEntityNamesButton");
            ((FlatButton)(getEntityNamesButton)).FlatStyle = false;
            getEntityNamesButton.Name = "getEntityNamesButton";
            ((FlatButton)(getEntityNamesButton)).TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(getEntityNamesButton)).TextVerticalAlignment = FlatButton.TextAlignment.Center;
            ((FlatButton)(getEntityNamesButton)).ButtonClick += new EventHandler(GetEntityNamesButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            // 
            // InterferenceBatchExcludeDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            this.Controls.Add(splitContainer);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InterferenceBatchExcludeDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosed += new System.Windows.Forms.FormClosedEventHandler(InterferenceBatchExcludeDialog_FormClosed);
            Load += new System.EventHandler(InterferenceBatchExcludeDialog_Load);
            ((SplitContainer)(splitContainer)).Panel1.ResumeLayout(false);
            ((SplitContainer)(splitContainer)).Panel2.ResumeLayout(false);
            ((SplitContainer)(splitContainer)).Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
            ((Control)(splitContainer)).ResumeLayout(false);
            ((ISupportInitialize)(checkedDataGridView)).EndInit();
            ResumeLayout(false);
        }
        /// <summary>
        /// エンティティ1を除外するかどうかを設定または取得します。
        /// </summary>
        public bool IsExcludeEntity1
        {
            // Setting this raises CheckedChanged, which rebuilds the grid and drops every existing
            // check mark.
            get
            {
                bool b = entity1CheckBox.Checked;
                GC.KeepAlive(this);
                return b;
            }
            set
            {
                entity1CheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// エンティティ2を除外するかどうかを設定または取得します。
        /// </summary>
        public bool IsExcludeEntity2
        {
            get
            {
                bool b = entity2CheckBox.Checked;
                GC.KeepAlive(this);
                return b;
            }
            set
            {
                entity2CheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 除外文字列のテキストを設定または取得します。
        /// </summary>
        public string FiltersText
        {
            // Holds the filter strings, one per line; GetFilterTexts splits, trims and sorts them.
            get
            {
                string s = filtersTextBox.Text;
                GC.KeepAlive(this);
                return s;
            }
            set
            {
                filtersTextBox.Text = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 設定した干渉精査におけるチェクされている干渉項目を抽出します。
        /// </summary>
        /// <returns>除外干渉IDのリスト</returns>
        public UInt32Collection GetSelectedInterferenceIDs()
        {
            // Joins the ID lists stored in the Tag of each checked row, in row order. No
            // duplicates are removed, so with the merged list an ID under two checked names
            // appears twice.
            UInt32Collection retval = new UInt32Collection();
            int rowIndex;
            for (rowIndex = 0; rowIndex < checkedDataGridView.Rows.Count; rowIndex++)
            {
                // The cast needs a bool in every check cell, which SetCheckedListNames provides by
                // writing false for each new row.
                bool isChecked = (bool)checkedDataGridView.Rows[rowIndex].Cells[0].Value;
                if (isChecked)
                {
                    UInt32Collection interferenceIDs = (UInt32Collection)checkedDataGridView.Rows[rowIndex].Tag;
                    retval.AddRange(interferenceIDs);
                }
            }
            GC.KeepAlive(this);
            return retval;
        }
        /// <summary>
        /// 工事名の一覧を表示します。
        /// </summary>
        /// <param name="entityNameItems">工事名一覧</param>
        private void SetCheckedListNames(List<InterferenceNameItem> entityNameItems)
        {
            // Clearing first means switching lists always resets all checks; a null list leaves
            // the grid empty. Column 1 shows the name and the row Tag carries the IDs read by
            // GetSelectedInterferenceIDs.
            checkedDataGridView.Rows.Clear();
            if (entityNameItems == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int rowIndex;
            foreach (InterferenceNameItem entityNameItem in entityNameItems)
            {
                rowIndex = checkedDataGridView.Rows.Add();
                checkedDataGridView.Rows[rowIndex].Cells[0].Value = false;
                NameString name = entityNameItem.Name;
                checkedDataGridView.Rows[rowIndex].Cells[1].Value = name.OriginalString;
                UInt32Collection interferenceIDs = entityNameItem.InterferenceIDs;
                checkedDataGridView.Rows[rowIndex].Tag = interferenceIDs;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Keeps a name together with the parts from StringConvert.DivideString, computed once in
        /// the constructor so sorting does not split the same string on every comparison.
        /// </summary>
        private class NameString : IComparable
        {
            public string strItem;
            public List<object> strObject;

            public NameString(string item)
            {
                strItem = item;
                strObject = StringConvert.DivideString(item);
                GC.KeepAlive(this);
            }
            public string OriginalString
            {
                get { return strItem; }
            }

            /// <summary>
            /// Empty names sort after non-empty ones. For example, "" compared with "A" returns 1,
            /// and "A" compared with "" returns -1. Two empty names give 0, and any non-NameString
            /// argument gives -1, or 0 when this name is empty. Non-empty pairs are ordered by
            /// StringConvert.CompareDivideNumber.
            /// </summary>
            public virtual int CompareTo(object x)
            {
                NameString other = x as NameString;
                if (other != null && !string.IsNullOrEmpty(other.strItem))
                {
                    if (string.IsNullOrEmpty(strItem))
                    {
                        GC.KeepAlive(this);
                        return 1;
                    }
                    else
                    {
                        int v = StringConvert.CompareDivideNumber(strItem, strObject, other.strItem, other.strObject);
                        GC.KeepAlive(this);
                        return v;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(strItem))
                    {
                        GC.KeepAlive(this);
                        return 0;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// One grid row's data: a display name and the interference IDs filed under it; List.Sort
        /// orders these by name.
        /// </summary>
        private class InterferenceNameItem : IComparable
        {
            public NameString Name;
            public UInt32Collection InterferenceIDs;

            public InterferenceNameItem(NameString name, UInt32Collection interferenceIDs)
            {
                Name = name;
                InterferenceIDs = interferenceIDs;
            }

            public virtual int CompareTo(object x)
            {
                // A hard cast, so comparing with any other type throws InvalidCastException.
                InterferenceNameItem item = (InterferenceNameItem)x;
                int v = Name.CompareTo(item.Name);
                GC.KeepAlive(this);
                return v;
            }
        }

        /// <summary>
        /// Built by the Load handler and null until then; any CheckedChanged before that shows an
        /// empty grid.
        /// </summary>
        private List<InterferenceNameItem> entity1NameItems;
        private List<InterferenceNameItem> entity2NameItems;
        /// <summary>
        /// Merged list: one entry per name found in either entity column, holding the IDs from
        /// both.
        /// </summary>
        private List<InterferenceNameItem> entityXNameItems;

        /// <summary>
        /// 工事名フィルターを取得します。
        /// </summary>
        /// <returns>工事名のリスト</returns>
        private List<string> GetFilterTexts()
        {
            // Splits on '\n' only; Trim also strips the '\r' that multi-line text input leaves
            // before each line break. For example, "  abc\r\n\r\nab\r\n" gives ["ab", "abc"] after
            // trimming, dropping blanks and sorting. Empty text returns an empty list.
            List<string> filterTexts = new List<string>();
            string filtersText = filtersTextBox.Text;
            if (string.IsNullOrEmpty(filtersText))
            {
                GC.KeepAlive(this);
                return filterTexts;
            }
            string[] texts = filtersText.Split(new char[] { '\n' });
            int i;
            for (i = 0; i < texts.Length; i++)
            {
                string text = texts[i];
                if (string.IsNullOrEmpty(text))
                    continue;
                string item = text.Trim();
                if (string.IsNullOrEmpty(item))
                    continue;
                filterTexts.Add(item);
            }
            filterTexts.Sort();
            GC.KeepAlive(this);
            return filterTexts;
        }
        /// <summary>
        /// 重複がないフィルターのリストに変更します。
        /// </summary>
        /// <returns>フィルターのリスト</returns>
        private List<string> GetFilterTextsNonOverlap()
        {
            // Drops a later filter when it contains an earlier one, since any name matching the
            // longer one also matches the shorter. For example, ["ab", "abc", "b"] becomes ["ab",
            // "b"]. Only later entries are tested, so a containing string that sorts earlier is
            // kept.
            List<string> filterTexts = GetFilterTexts();
            int i, j;
            for (i = 0; i < filterTexts.Count; i++)
            {
                for (j = i + 1; j < filterTexts.Count; j++)
                {
                    if (filterTexts[j].Contains(filterTexts[i]))
                    {
                        // After RemoveAt the next entry moves into slot j, and the decrement makes
                        // the loop test that slot again.
                        filterTexts.RemoveAt(j);
                        j--;
                    }
                }
            }
            GC.KeepAlive(this);
            return filterTexts;
        }
        /// <summary>
        /// 工事名フィルターに含まれるかどうか判定します
        /// </summary>
        /// <param name="itemText">工事名一覧から取り出した工事名</param>
        /// <param name="filterTexts">工事名のリスト</param>
        /// <param name="activeFilterText">含まれるように用いられた工事名の文字列</param>
        /// <returns>true/false</returns>
        private bool ContainsText(string itemText, List<string> filterTexts, ref string activeFilterText)
        {
            // Returns on the first filter, in list order, that is a substring of the name.
            // activeFilterText is written only on a match and is left unchanged otherwise.
            foreach (string filterText in filterTexts)
            {
                if (itemText.Contains(filterText))
                {
                    activeFilterText = filterText;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// パラメータを読み取ります。
        /// </summary>
        public void AcquireParameters()
        {
            // Defaults are both check boxes on and no filters. Each check box assignment can fire
            // CheckedChanged, which only clears the grid while the cached lists are still null.
            IsExcludeEntity1 = Application.Parameters.GetBoolean(
                "Drawing.InterferenceBatchExcludeDialog.IsExcludeEntity1", true);
            IsExcludeEntity2 = Application.Parameters.GetBoolean(
                "Drawing.InterferenceBatchExcludeDialog.IsExcludeEntity2", true);
            FiltersText = Application.Parameters.GetString(
                "Drawing.InterferenceBatchExcludeDialog.FiltersText", "");
            // The current designer sizes serve as defaults, so a first run keeps the layout from
            // resources.
            Width = Application.Parameters.GetDots("Drawing.InterferenceBatchExcludeDialog.Width", Width, false);
            Height = Application.Parameters.GetDots("Drawing.InterferenceBatchExcludeDialog.Height", Height, false);
            splitContainer.SplitterDistance = Application.Parameters.GetDots(
                "Drawing.InterferenceBatchExcludeDialog.SplitContainerWidth", splitContainer.SplitterDistance, false);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// パラメータを書き込みます。
        /// </summary>
        public void UpdateParameters()
        {
            // Writes back under the same keys AcquireParameters reads, so the next dialog starts
            // in the same state.
            Application.Parameters.set_Boolean("Drawing.InterferenceBatchExcludeDialog.IsExcludeEntity1", IsExcludeEntity1);
            Application.Parameters.set_Boolean("Drawing.InterferenceBatchExcludeDialog.IsExcludeEntity2", IsExcludeEntity2);
            Application.Parameters.set_String("Drawing.InterferenceBatchExcludeDialog.FiltersText", FiltersText);
            Application.Parameters.SetDots("Drawing.InterferenceBatchExcludeDialog.Width", Width);
            Application.Parameters.SetDots("Drawing.InterferenceBatchExcludeDialog.Height", Height);
            Application.Parameters.SetDots(
                "Drawing.InterferenceBatchExcludeDialog.SplitContainerWidth", splitContainer.SplitterDistance);

            GC.KeepAlive(this);
        }

        private void EntityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Both boxes show the merged list, one box shows its own list, and none shows an empty
            // grid.
            if (entity1CheckBox.Checked)
                if (entity2CheckBox.Checked)
                    SetCheckedListNames(entityXNameItems);
                else
                    SetCheckedListNames(entity1NameItems);
            else
                if (entity2CheckBox.Checked)
                SetCheckedListNames(entity2NameItems);
            else
                SetCheckedListNames(null);
        }

        private void CheckedDataGridView_NotSelectColumnCellClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // The new value is the inverse of the clicked row's state. When that row is part of
            // the selection, every selected row receives that same value rather than each being
            // flipped. For example, clicking an unchecked selected row with two checked selected
            // rows leaves all three checked.
            bool isChecked = (bool)checkedDataGridView.Rows[e.RowIndex].Cells[0].Value;
            bool isSelected = checkedDataGridView.Rows[e.RowIndex].Selected;
            bool newChecked = !isChecked;
            if (isSelected)
            {
                // 選択行群を反転させる。
                HashSet<int> doneRowIndices = new HashSet<int>();
                // GetSelectedCells returns one cell per column of each selected row, so the set
                // makes each row get written once.
                DataGridViewCell[] gridDisplayedCells = checkedDataGridView.GetSelectedCells();
                int i;
                for (i = 0; i < gridDisplayedCells.Length; i++)
                {
                    DataGridViewCell displayedCell = gridDisplayedCells[i];
                    if (!doneRowIndices.Contains(displayedCell.RowIndex))
                    {
                        checkedDataGridView.Rows[displayedCell.RowIndex].Cells[0].Value = newChecked;
                        doneRowIndices.Add(displayedCell.RowIndex);
                    }
                }
            }
            else
            {
                // フォーカスのあった行を反転させる。
                checkedDataGridView.Rows[e.RowIndex].Cells[0].Value = newChecked;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the check column by hand, which rows cannot edit, as a glyph centred in the cell
        /// over the selection or normal back color. e.Handled stops the grid's default painting.
        /// For example, a cell at X 0 and 30 wide with a 13-pixel glyph draws at X 15 - 6 = 9.
        /// </summary>
        private void CheckedDataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                var grid = checkedDataGridView;
                // Guards against paint calls for a row index no longer in the grid, for example
                // during Rows.Clear.
                if (e.RowIndex < grid.Rows.Count)
                {
                    bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
                    bool isChecked = (bool)checkedDataGridView.Rows[e.RowIndex].Cells[0].Value;
                    System.Windows.Forms.VisualStyles.CheckBoxState checkBoxState;
                    if (!isChecked)
                        checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                    else
                        checkBoxState = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;

                    System.Drawing.Size checkSize = System.Windows.Forms.CheckBoxRenderer.GetGlyphSize(e.Graphics, checkBoxState);
                    var pt = new Point(e.CellBounds.X + e.CellBounds.Width / 2, e.CellBounds.Y + e.CellBounds.Height / 2);
                    pt.X -= checkSize.Width / 2;
                    pt.Y -= checkSize.Height / 2;
                    if (isSelected)
                        ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, e.CellStyle.SelectionBackColor);
                    else
                        ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, e.CellStyle.BackColor);
                    System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(e.Graphics, pt, checkBoxState);

                    e.Handled = true;
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hands the currently listed names to the child dialog. On OK, it appends each returned
        /// text that is not already a trimmed filter line, keeping the user's existing text as it
        /// is.
        /// </summary>
        private void GetEntityNamesButton_ButtonClick(object sender, EventArgs e)
        {
            List<string> checkedListTexts = new List<string>();
            int i;
            for (i = 0; i < checkedDataGridView.Rows.Count; i++)
                checkedListTexts.Add((string)checkedDataGridView.Rows[i].Cells[1].Value);

            InterferenceBatchExcludeGetFilterTextsDialog dialog =
                new InterferenceBatchExcludeGetFilterTextsDialog(checkedListTexts);
            if (Application.ModalDialog.Show(dialog, this) == System.Windows.Forms.DialogResult.OK)
            {
                List<string> dialogFilterTexts = dialog.GetCheckedFilterTexts();

                List<string> existingFilterTexts = GetFilterTexts();
                HashSet<string> existingSet = new HashSet<string>();
                foreach (string existingFilterText in existingFilterTexts)
                {
                    if (!existingSet.Contains(existingFilterText))
                        existingSet.Add(existingFilterText);
                }

                StringBuilder strBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(filtersTextBox.Text))
                {
                    strBuilder.Append(filtersTextBox.Text);
                    // Makes sure the first new entry starts on its own line instead of joining the
                    // last filter.
                    if (strBuilder[strBuilder.Length - 1] != '\n')
                        strBuilder.AppendLine();
                }
                foreach (string dialogFilterText in dialogFilterTexts)
                {
                    if (!existingSet.Contains(dialogFilterText))
                        strBuilder.AppendLine(dialogFilterText);
                }
                filtersTextBox.Text = strBuilder.ToString();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Checks and selects every unchecked row whose name contains a filter. Rows that were
        /// already checked are neither changed nor selected, so the selection shows only this
        /// click's additions.
        /// </summary>
        private void AddCheckButton_ButtonClick(object sender, EventArgs e)
        {
            if (checkedDataGridView.Rows.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            checkedDataGridView.ClearSelection();

            List<string> filterTexts = GetFilterTextsNonOverlap();
            // データグリッドビューの表示範囲を取得する。
            int rowIndexFirstDisplayed = -1;
            DataGridViewCell firstDisplayedCell = checkedDataGridView.FirstDisplayedCell;
            if (firstDisplayedCell != null)
                rowIndexFirstDisplayed = firstDisplayedCell.RowIndex;
            int rowsCountDisplayed = checkedDataGridView.DisplayedRowCount(false);
            // テキストを含む行を見つける。
            // すでにチェックされている行はスキップする。
            int dataIndex;
            bool isOutOfDisplay = true;
            int rowIndexFirstInclusive = -1;
            string activeFilterText = "";
            for (dataIndex = 0; dataIndex < checkedDataGridView.Rows.Count; dataIndex++)
            {
                bool isChecked = (bool)checkedDataGridView.Rows[dataIndex].Cells[0].Value;
                if (!isChecked)
                {
                    string itemText = (string)checkedDataGridView.Rows[dataIndex].Cells[1].Value;
                    // The filter that matched last is tried first, because sorted neighbouring
                    // names often share it. ContainsText runs only when that fails and then
                    // updates activeFilterText.
                    if ((!string.IsNullOrEmpty(activeFilterText) && itemText.Contains(activeFilterText))
                        || ContainsText(itemText, filterTexts, ref activeFilterText))
                    {
                        // この行をチェックとして選択行を設定する。
                        checkedDataGridView.Rows[dataIndex].Cells[0].Value = true;
                        checkedDataGridView.Rows[dataIndex].Selected = true;
                        // 最初の行を記録しておく。既に記録がなければ記録しておく。
                        if (rowIndexFirstInclusive < 0)
                            rowIndexFirstInclusive = dataIndex;
                        // 表示範囲内の行であればスクロールしない。
                        if (isOutOfDisplay)
                            if (dataIndex >= rowIndexFirstDisplayed
                                && dataIndex < (rowsCountDisplayed + rowIndexFirstDisplayed))
                                isOutOfDisplay = false;
                    }
                }
            }
            // チェックした行が表示範囲内になければ、最初の行にスクロールする。
            if (isOutOfDisplay && rowIndexFirstInclusive >= 0)
                checkedDataGridView.FirstDisplayedScrollingRowIndex = rowIndexFirstInclusive;

            GC.KeepAlive(this);
        }

        private void UncheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            // Clears the selection too, so the selected-rows toggle in the click handler does not
            // apply to rows picked by an earlier filter run.
            checkedDataGridView.ClearSelection();

            for (int i = 0; i < checkedDataGridView.Rows.Count; i++)
                checkedDataGridView.Rows[i].Cells[0].Value = false;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Settings load first so the check boxes and filters are in place. The grid itself fills
        /// only at the end, once the three lists exist.
        /// </summary>
        private void InterferenceBatchExcludeDialog_Load(object sender, EventArgs e)
        {
            AcquireParameters();

            // 検索用の辞書を構築する。
            Dictionary<string, ValleLia.Tools.UInt32Collection> entity1Dictionary = new Dictionary<string, ValleLia.Tools.UInt32Collection>();
            Dictionary<string, ValleLia.Tools.UInt32Collection> entity2Dictionary = new Dictionary<string, ValleLia.Tools.UInt32Collection>();
            ValleLia.Tools.UInt32Collection entity1Collection = null;
            ValleLia.Tools.UInt32Collection entity2Collection = null;
            ValleLia.Tools.UInt32Collection entityXCollection = null;
            foreach (DataRow row in dataTableInterference.Rows)
            {
                object[] values = row.ItemArray;
                // An unboxing cast: the column value must be stored as exactly UInt32, or it
                // throws InvalidCastException.
                uint interferenceID = (uint)values[0];
                // A value that is not a string, is null or is empty falls under the key "", which
                // sorts last in the list.
                string entity1 = values[6] as string;
                if (string.IsNullOrEmpty(entity1))
                    entity1 = "";
                entity1Collection = null;
                if (!entity1Dictionary.TryGetValue(entity1, out entity1Collection))
                {
                    entity1Collection = new ValleLia.Tools.UInt32Collection();
                    entity1Dictionary[entity1] = entity1Collection;
                }
                // An ID is added once per name, even if several rows repeat the same pair.
                if (!entity1Collection.Contains(interferenceID))
                    entity1Collection.Add(interferenceID);
                string entity2 = values[11] as string;
                if (string.IsNullOrEmpty(entity2))
                    entity2 = "";
                entity2Collection = null;
                if (!entity2Dictionary.TryGetValue(entity2, out entity2Collection))
                {
                    entity2Collection = new ValleLia.Tools.UInt32Collection();
                    entity2Dictionary[entity2] = entity2Collection;
                }
                if (!entity2Collection.Contains(interferenceID))
                    entity2Collection.Add(interferenceID);
            }
            // The entity 1 lists are copied into new collections, so adding entity 2 IDs leaves
            // the cached entity 1 lists untouched. No duplicate check is made here: a row whose
            // two names are equal, say both "A" with ID 5, puts 5 twice in the merged "A" entry.
            Dictionary<string, ValleLia.Tools.UInt32Collection> dictionaryX = new Dictionary<string, UInt32Collection>();
            foreach (string entity in entity1Dictionary.Keys)
            {
                UInt32Collection idCollection = new ValleLia.Tools.UInt32Collection();
                idCollection.AddRange(entity1Dictionary[entity]);
                dictionaryX[entity] = idCollection;
            }
            foreach (string entity in entity2Dictionary.Keys)
            {
                entityXCollection = null;
                if (!dictionaryX.TryGetValue(entity, out entityXCollection))
                {
                    entityXCollection = new ValleLia.Tools.UInt32Collection();
                    dictionaryX[entity] = entityXCollection;
                }
                entityXCollection.AddRange(entity2Dictionary[entity]);
            }

            // データグリッドビューに登録とキャッシュをする。
            entity1NameItems = new List<InterferenceNameItem>();
            foreach (string entityName in entity1Dictionary.Keys)
            {
                entity1NameItems.Add(new InterferenceNameItem(
                    new NameString(entityName),
                    entity1Dictionary[entityName]));
            }
            // Sorting uses InterferenceNameItem.CompareTo, which places names with numbers in the
            // order given by StringConvert.CompareDivideNumber.
            entity1NameItems.Sort();
            entity2NameItems = new List<InterferenceNameItem>();
            foreach (string entityName in entity2Dictionary.Keys)
            {
                entity2NameItems.Add(new InterferenceNameItem(
                    new NameString(entityName),
                    entity2Dictionary[entityName]));
            }
            entity2NameItems.Sort();
            entityXNameItems = new List<InterferenceNameItem>();
            foreach (string entityName in dictionaryX.Keys)
            {
                entityXNameItems.Add(new InterferenceNameItem(
                    new NameString(entityName),
                    dictionaryX[entityName]));
            }
            entityXNameItems.Sort();

            // Called directly because the check box events fired by AcquireParameters came before
            // these lists existed; the handler ignores its arguments, so null is fine.
            EntityCheckBox_CheckedChanged(this, null);
        }

        /// <summary>
        /// Runs on both OK and Cancel, so size, splitter position, check boxes and filter text are
        /// saved either way.
        /// </summary>
        private void InterferenceBatchExcludeDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            UpdateParameters();
        }
    }
}
