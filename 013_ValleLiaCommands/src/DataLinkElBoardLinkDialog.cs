/*
 * Lets the user pair each title column of a sheet range with one board item of a chosen board
 * type, and writes that pairing into a DataLinkElBoardLink. The constructor builds one grid row
 * per title, fills the type list, selects the link's saved type and maps the saved items back onto
 * the rows. Changing the type rebuilds the item choices through UpdateItems. The itemInfos map,
 * keyed by the text shown in the item column, turns a row's text back into the item object.
 * ValidateLinkData is shared by the OK button and outside callers; passing true rebuilds the
 * link's item list from the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ElectricBoardTypeSetting = ValleLia.Tools.ElectricBoardTypeSetting;
using Texts = ValleLia.Commands.LanguageText.DataLinkElBoardLinkDialog;

namespace ValleLia.Commands
{
    /// <summary>
    /// Links the board range of the sheet to a board type of the drawing: the type, and for each
    /// title column of the range the board item put out there (an item of the board itself, 1次側,
    /// or of its circuits, 2次側, or none). Shown modeless beside the data-link dialog; OK writes
    /// the choice into the link and closes. Built in code; it has no designer resources.
    /// </summary>
    public class DataLinkElBoardLinkDialog : Form
    {
        private readonly DataLinkElBoardLink link;
        private readonly ElectricBoardTypeSetting setting;
        /// <summary>
        /// A null title list becomes an empty list, which gives a grid with no rows.
        /// </summary>
        private readonly List<string> excelTitles;
        private readonly Label labelType = new Label();
        private readonly ComboBox comboBoxType = new ComboBox();
        private readonly DataGridView dataGridView = new DataGridView();
        private readonly DataGridViewTextBoxColumn columnTitle = new DataGridViewTextBoxColumn();
        private readonly DataGridViewComboBoxColumn columnItem = new DataGridViewComboBoxColumn();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();
        /// <summary>The board items of the chosen type by the text the item column shows.</summary>
        private readonly Dictionary<string, object> itemInfos = new Dictionary<string, object>();

        /// <summary>Whether the link was made just now (a cancel then takes the board frame away again).</summary>
        public bool IsFirstTime { get; set; }

        public DataLinkElBoardLinkDialog(DataLinkElBoardLink elBoardLink, ElectricBoardTypeSetting elBoardSetting, List<string> excelTitleList)
        {
            this.link = elBoardLink;
            this.setting = elBoardSetting;
            this.excelTitles = excelTitleList ?? new List<string>();

            this.Text = "盤の管理";
            this.ClientSize = new Size(400, 320);
            this.MinimumSize = new Size(320, 240);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            this.labelType.Text = "盤のタイプ";
            this.labelType.SetBounds(8, 11, 90, 20);
            this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxType.SetBounds(104, 8, 288, 22);
            this.comboBoxType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxType.SelectedIndexChanged += (sender, e) => this.UpdateItems();

            this.columnTitle.HeaderText = "表題の列";
            this.columnTitle.ReadOnly = true;
            this.columnTitle.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.columnItem.HeaderText = Texts.Text01;
            this.columnItem.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.columnTitle, this.columnItem });
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.SetBounds(8, 38, 384, 238);
            this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.buttonOK.Text = "OK";
            this.buttonOK.SetBounds(236, 286, 75, 26);
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.SetBounds(317, 286, 75, 26);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Close is called explicitly because the dialog is shown modeless, and setting
            // DialogResult alone does not close a modeless form.
            this.buttonCancel.Click += (sender, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };
            this.Controls.AddRange(new Control[] { this.labelType, this.comboBoxType, this.dataGridView, this.buttonOK, this.buttonCancel });

            foreach (string title in this.excelTitles)
                this.dataGridView.Rows.Add(title, Texts.Text02);
            if (this.setting != null)
            {
                foreach (ElectricBoardTypeSettingTypeInfo type in this.setting.TypeList)
                    this.comboBoxType.Items.Add(type.TypeName);
            }
            if (this.link != null && !string.IsNullOrEmpty(this.link.BoardType))
                this.comboBoxType.SelectedItem = this.link.BoardType;
            this.LoadLinkItems();
        }

        private ElectricBoardTypeSettingTypeInfo SelectedType
        {
            get
            {
                ElectricBoardTypeSettingTypeInfo info = null;
                string name = this.comboBoxType.SelectedItem as string;
                // Returns null when there is no setting, no selected type, or a name that
                // TryGetTypeInfo does not find.
                if (this.setting == null || name == null || !this.setting.TryGetTypeInfo(name, ref info))
                    return null;
                return info;
            }
        }

        /// <summary>Fills the item choices from the chosen type: none, the board's own items, then its circuits' items.</summary>
        private void UpdateItems()
        {
            this.itemInfos.Clear();
            this.columnItem.Items.Clear();
            this.columnItem.Items.Add(Texts.Text02);
            ElectricBoardTypeSettingTypeInfo type = this.SelectedType;
            if (type != null)
            {
                foreach (ElectricBoardTypeSettingPrimaryItemInfo info in type.PrimaryItemList)
                    this.AddItem(Texts.Text06 + ": " + info.ItemTitle, info);
                foreach (ElectricBoardTypeSettingSecondaryItemInfo info in type.SecondaryItemList)
                    this.AddItem(Texts.Text07 + ": " + info.ItemTitle, info);
            }
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                // A row whose text is no longer among the choices, for example an item of the
                // previous type, is reset to none.
                if (!this.columnItem.Items.Contains(row.Cells[1].Value))
                    row.Cells[1].Value = Texts.Text02;
            }
        }

        private void AddItem(string text, object info)
        {
            // When two items give the same text, the first one wins and the later one is not
            // offered.
            if (this.itemInfos.ContainsKey(text))
                return;
            this.itemInfos[text] = info;
            this.columnItem.Items.Add(text);
        }

        /// <summary>Shows the link's items on the rows of their columns.</summary>
        private void LoadLinkItems()
        {
            this.UpdateItems();
            if (this.link == null || this.link.ColumnTypeItems == null)
                return;
            foreach (DataLinkElBoardLinkItem item in this.link.ColumnTypeItems)
            {
                // Saved items whose column index is outside the current rows are dropped, for
                // example when the range now has fewer title columns.
                if (item.Index < 0 || item.Index >= this.dataGridView.Rows.Count)
                    continue;
                foreach (KeyValuePair<string, object> pair in this.itemInfos)
                {
                    ElectricBoardTypeSettingPrimaryItemInfo primary = pair.Value as ElectricBoardTypeSettingPrimaryItemInfo;
                    ElectricBoardTypeSettingSecondaryItemInfo secondary = pair.Value as ElectricBoardTypeSettingSecondaryItemInfo;
                    // Board items are matched with EqualPrimary and circuit items with
                    // EqualTitleAndType. The first matching choice is shown; a saved item with no
                    // match leaves its row on none.
                    if ((primary != null && item.EqualPrimary(primary)) || (secondary != null && item.EqualTitleAndType(secondary)))
                    {
                        this.dataGridView.Rows[item.Index].Cells[1].Value = pair.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The error in the link as the dialog shows it (no board type, an item chosen for two
        /// columns); null when there is none. With reflectOriginal a valid choice is written into the link.
        /// </summary>
        public string ValidateLinkData(bool reflectOriginal)
        {
            // EndEdit commits a drop-down still open in a cell, so the value read below is the one
            // the user sees.
            this.dataGridView.EndEdit();
            ElectricBoardTypeSettingTypeInfo type = this.SelectedType;
            if (type == null)
                return Texts.ErrorMsg04;
            HashSet<string> chosen = new HashSet<string>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string text = Convert.ToString(row.Cells[1].Value);
                // Rows on none are skipped. The second row with the same choice fails the Add, so
                // if rows A and B both show the same item, the result is ErrorMsg01.
                if (text != Texts.Text02 && !chosen.Add(text))
                    return Texts.ErrorMsg01;
            }
            if (reflectOriginal)
                this.WriteLink(type);
            return null;
        }

        private void WriteLink(ElectricBoardTypeSettingTypeInfo type)
        {
            // BoardType and BoardTypeName both receive the type name.
            this.link.BoardType = type.TypeName;
            this.link.BoardTypeName = type.TypeName;
            this.link.BoardTypeID = type.TypeId;
            // The item list is rebuilt from scratch, so an item whose row was set back to none
            // drops out of the link.
            this.link.ColumnTypeItems.Clear();
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                object info;
                // The none choice is never a key in itemInfos, so rows on none produce no item.
                if (!this.itemInfos.TryGetValue(Convert.ToString(this.dataGridView.Rows[i].Cells[1].Value), out info))
                    continue;
                DataLinkElBoardLinkItem item = new DataLinkElBoardLinkItem();
                if (info is ElectricBoardTypeSettingPrimaryItemInfo)
                    item.SetElBoardTypeInfo((ElectricBoardTypeSettingPrimaryItemInfo)info);
                else
                    item.SetElBoardTypeInfo((ElectricBoardTypeSettingSecondaryItemInfo)info);
                // The row index is the position of the title in excelTitles, and LoadLinkItems
                // uses it to find the row again.
                item.Index = i;
                this.link.ColumnTypeItems.Add(item);
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // The choice is written into the link before the dialog closes. On an error nothing is
            // written and the dialog stays open.
            string message = this.ValidateLinkData(true);
            if (message != null)
            {
                Application.MessageBox.ShowError(message, this.Text);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
