/*
 * Lets the user pick a destination: a combo box chooses a named set from DestinationSettings, and
 * a list box shows that set's entries, each carrying a '|'-delimited save string. Changing the
 * combo rebuilds the list. Changing the list selection copies the entry's fourth field into the
 * height box, unless the height check box is ticked; in that case the user types a height, which
 * SelectedDestinationValue splices into that field. AcquireParameters and UpdateParameters keep
 * the chosen set, selection and scroll position in Parameters. DestinationSettings must be
 * assigned before AcquireParameters or ResetDestinationSetting, or both lists stay empty.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    public partial class RouteEdgeStartUpPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private DestinationSettings destinationSettings = null;
        private string destinationSetting = null;
        /// <summary>
        /// Gate for the combo box events. It is cleared while SetupDestinationsComboBox refills the
        /// items, and set again only when a non-empty title list was loaded; while it is false,
        /// combo changes leave the list untouched.
        /// </summary>
        private bool isCheckedChangedComboBox = false;
        private SizeF scaleFactor;
        /// <summary>
        /// Top index read by AcquireParameters; the Load handler applies it again.
        /// </summary>
        private int destinationAcquireTopIndex = 0;
        private int destinationSelectedIndex = 0;

        public RouteEdgeStartUpPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this); //高DPI対策
            this.Text = "行き先";
            this.isCheckedChangedComboBox = true;
            // The height box starts disabled to match the unticked check box, so heights come from
            // the selected entry until the user ticks it.
            this.destinationHeightCheckBox.Checked = false;
            this.destinationHeightTextBox.Enabled = false;
        }

        public DestinationSettings DestinationSettings
        {
            get { return this.destinationSettings; }
            set { this.destinationSettings = value; }
        }

        /// <summary>
        /// 選択されている行き先設定
        /// </summary>
        public string DestinationSetting
        {
            get { return this.destinationsComboBox.Text; }
            set { this.destinationsComboBox.Text = value; }
        }

        /// <summary>
        /// 取得文字列
        /// </summary>
        public string SelectedKey
        {
            get
            {
                // Null when nothing is selected or the item is not a DestinationSettingsItem.
                if (this.SelectedDestinationIndex >= 0)
                {
                    var item = this.destinationListBox.SelectedItem as DestinationSettingsItem;
                    if (item != null) return item.ID;
                }
                return null;
            }
        }

        /// <summary>
        /// 選択されている行き先
        /// </summary>
        public string SelectedDestinationValue
        {
            get
            {
                //行き先設定に高さが含まれているか確認
                string key = this.SelectedKey;
                if (!String.IsNullOrEmpty(key))
                {
                    // The fourth field (index 3) holds the height. When there are at least four
                    // fields and the height box is non-empty, the box text replaces that field and
                    // the fields are rejoined. For example, "A|B|C|10|E" with "12" in the box
                    // gives "A|B|C|12|E"; entries with three or fewer fields come back unchanged.
                    string[] Values = key.Split('|');
                    if (Values != null)
                    {
                        int count = Values.Length;
                        if (count > 0)
                        {
                            if (count > 3 && !String.IsNullOrEmpty(this.destinationHeightTextBox.Text))
                            {
                                Values[3] = this.destinationHeightTextBox.Text; 
                            }
                            string retVal = Values[0];
                            for (int index = 1; index < Values.Length; index++)
                            {
                                retVal += "|" + Values[index];
                            }
                            return retVal;
                        }
                    }
                }
                return this.SelectedKey;
            }
        }

        public int SelectedDestinationIndex
        {
            get 
            {
                // Any out-of-range selection, including none, maps to -1.
                if (this.destinationListBox.SelectedIndex >= 0 && 
                    this.destinationListBox.SelectedIndex <= this.destinationListBox.Items.Count - 1)
                {
                    return this.destinationListBox.SelectedIndex;
                }
                else return -1;
            }
            set 
            {
                // Values outside 0..Count-1 are ignored, so -1 does not clear the selection;
                // DestinationTopIndex applies the same range check.
                if (value > -1 && value <= this.destinationListBox.Items.Count - 1)
                {
                    this.destinationListBox.SelectedIndex = value;
                }
            }
        }

        public int DestinationTopIndex
        {
            get
            {
                return this.destinationListBox.TopIndex;
            }
            set
            {
                if (value > -1 && value <= this.destinationListBox.Items.Count - 1)
                {
                    this.destinationListBox.TopIndex = value;
                }
            }
        }

        public bool DestinationHeightChecked
        {
            get { return this.destinationHeightCheckBox.Checked; }
            set
            {
                // A change raises DestinationHeightCheckBox_CheckedChanged, which clears the
                // height box for typing or refills it from the selection.
                if (this.destinationHeightCheckBox.Checked != value)
                    this.destinationHeightCheckBox.Checked = value;
            }
        }

        public string DestinationHeight
        {
            get { return this.destinationHeightTextBox.Text; }
            set
            {
                // Ignored while the check box is unticked, because the height box then mirrors the
                // selected entry's stored height.
                if (this.destinationHeightCheckBox.Checked)
                    this.destinationHeightTextBox.Text = value;
            }
        }

        #region AcquireParameters(パラメータ読み込み)
        public virtual void AcquireParameters()
        {
            string preStr = "DestinationSettings.";
            // Defaults are an empty title and zero indices. An unknown title falls back to the
            // first set, and out-of-range indices fall back to the first entry.
            this.destinationSetting = Parameters.GetString(preStr + "CurrentSetting", "");
            this.destinationAcquireTopIndex = Parameters.GetInt32(preStr + "DestinationTopIndex", 0);
            this.destinationSelectedIndex = Parameters.GetInt32(preStr + "DestinationSelectedIndex", 0);

            SetupDestinationsComboBox(this.destinationSetting);
            SetupDestinationListBox(this.destinationAcquireTopIndex, this.destinationSelectedIndex);
        }
        #endregion

        #region UpdateParameters(パラメータ書き込み)
        public virtual void UpdateParameters()
        {
            string preStr = "DestinationSettings.";
            // The list's live indices are stored as they are; SelectedIndex is -1 when nothing is
            // selected.
            Parameters.set_String(preStr + "CurrentSetting", this.destinationsComboBox.Text);
            Parameters.set_Int32(preStr + "DestinationTopIndex",this.destinationListBox.TopIndex);
            Parameters.set_Int32(preStr + "DestinationSelectedIndex",this.destinationListBox.SelectedIndex);
        }
        #endregion

        /// <summary>
        /// 高dpi対応
        /// </summary>
        /// <param name="factor"></param>
        /// <param name="specified"></param>
        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.scaleFactor = factor;
        }

        public void ResetDestinationSetting()
        {
            // Captures the title and list positions before rebuilding, so the user's place
            // survives a refresh of the settings. If the title is no longer in the new title list,
            // the list restarts at its first entry.
            string sDestinationString = this.DestinationSetting;
            int index = this.SelectedDestinationIndex;
            int topIndex = this.DestinationTopIndex;
            this.SetupDestinationsComboBox(sDestinationString);
            if (this.destinationsComboBox.IndexOf(sDestinationString) < 0)
            {
                this.SetupDestinationListBox(0, 0);
            }
            else
            {
                this.SetupDestinationListBox(topIndex, index);
            }
        }

        #region SetupDestinationsComboBox(行き先設定ComboBoxの設定)
        private void SetupDestinationsComboBox(string destination)
        {
            // Combo events are muted during the clear and refill so they do not rebuild the list
            // midway; callers rebuild the list themselves afterwards.
            this.isCheckedChangedComboBox = false;
            this.destinationsComboBox.Items.Clear();
            this.destinationsComboBox.Text = "";
            DestinationSettings ds = this.destinationSettings as DestinationSettings;
            if (ds != null)
            {
                List<string> staList = ds.GetTitleList();
                if (staList != null && staList.Count > 0)
                {
                    foreach (string value in staList)
                    {
                        this.destinationsComboBox.Items.Add(value);
                    }
                    if (this.destinationsComboBox.Items.Count > 0)
                    {
                        int index = this.destinationsComboBox.IndexOf(destination);
                        // Falls back to the first title when the requested one is absent, so a
                        // non-empty combo ends with a selection.
                        this.destinationsComboBox.SelectedIndex = index >= 0 ? index : 0; 
                    }
                    this.isCheckedChangedComboBox = true;
                }
            }
        }
        #endregion

        #region SetupDestinationListBox(行き先ListBoxの設定)
        private void SetupDestinationListBox(int topIndex, int selectedIndex)
        {
            this.destinationListBox.Items.Clear();
            if (this.destinationSettings != null)
            {
                var st = this.destinationSettings.GetList(this.destinationsComboBox.Text);
                if (st != null && st.Count > 0)
                {
                    // Each Destination is padded to one more than the longest Destination before
                    // Name is appended, so the names line up by character count. For example, with
                    // destinations of lengths 3 and 5, both become 6 characters (3 spaces and 1
                    // space added), followed by another space and the Name.
                    int staLength = 0;
                    for (int index = 0; index < st.Count; index++)
                    {
                        if (staLength < st[index].Destination.Length)
                        {
                            staLength = st[index].Destination.Length;
                        }
                    }

                    for (int index = 0; index < st.Count; index++)
                    {
                        string staName = st[index].Destination;
                        //行き先の長さが一定以下であるは、文字追加する
                        if (staName.Length <= staLength)
                        {
                            for (int num = 0; staName.Length <= staLength; num++)
                            {
                                staName += " ";
                            }
                        }
                        // ToString shows the padded text, while ID keeps the SaveString that
                        // SelectedKey and the height logic read.
                        var item = new DestinationSettingsItem();
                        item.ID = st[index].SaveString;
                        item.Name = staName + " " + st[index].Name;
                        this.destinationListBox.Items.Add(item);
                    }
                    // Requested positions are restored only when both fall inside the new list;
                    // otherwise both reset to 0. Setting SelectedIndex raises
                    // DestinationListBox_SelectedIndexChanged, which refreshes the height box.
                    if (selectedIndex >= 0 && selectedIndex < this.destinationListBox.Items.Count &&
                        topIndex >= 0 && topIndex < this.destinationListBox.Items.Count)
                    {
                        this.destinationListBox.SelectedIndex = selectedIndex;
                        this.destinationListBox.TopIndex = topIndex;
                    }
                    else
                    {
                        this.destinationListBox.SelectedIndex = 0;
                        this.destinationListBox.TopIndex = 0;
                    }
                    ChangeTopIndexToSelectedIndex();
                }
            }
        }
        /// <summary>
        /// Scrolls the selection to the top only when its item rectangle lies wholly above or below
        /// the client area, so a partly visible selection keeps the current scroll.
        /// </summary>
        private void ChangeTopIndexToSelectedIndex()
        {
            if (this.destinationListBox.SelectedIndex < 0) return;
            var client = this.destinationListBox.ClientRectangle;
            var selected = this.destinationListBox.GetItemRectangle(this.destinationListBox.SelectedIndex);
            if (selected.Top >= client.Bottom || selected.Bottom <= client.Top)
            {
                this.destinationListBox.TopIndex = this.destinationListBox.SelectedIndex;
            }
        }
        #endregion

        #region 行き先設定COmboBox
        /// <summary>
        /// SelectedIndexChanged and TextChanged both lead here, and each reset the list to the
        /// first entry of the chosen set.
        /// </summary>
        private void DestinationsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.isCheckedChangedComboBox == false) return;
            SetupDestinationListBox(0, 0);
        }
        private void DestinationsComboBox_TextChanged(object sender, EventArgs e)
        {
            if (this.isCheckedChangedComboBox == false) return;
            SetupDestinationListBox(0, 0);
        }
        #endregion

        #region 行き先ListBox
        private void DestinationListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With the box unticked, the height box shows the fourth field of the selected ID. An
            // empty ID clears it, and an ID with three or fewer fields leaves the previous text in
            // place.
            if (this.destinationHeightCheckBox.Checked == false)
            {
                if (this.SelectedDestinationIndex >= 0)
                {
                    DestinationSettingsItem item = this.destinationListBox.SelectedItem as DestinationSettingsItem;
                    if (!String.IsNullOrEmpty(item.ID))
                    {
                        string[] Values = item.ID.Split('|');
                        if (Values != null && Values.Length > 3)
                        {
                            this.destinationHeightTextBox.Text = Values[3];
                        }
                    }
                    else this.destinationHeightTextBox.Text = "";
                }
            }
        }
        #endregion

        private void DestinationHeightCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking enables the height box and clears it for typing. Unticking disables it and
            // reruns the list handler to restore the stored height.
            this.destinationHeightTextBox.Enabled = this.destinationHeightCheckBox.Checked;
            if (this.destinationHeightTextBox.Enabled)
            {
                this.destinationHeightTextBox.Text = "";
            }
            else
            {
                this.DestinationListBox_SelectedIndexChanged(null, null);
            }
        }

        private void RouteEdgeStartUpPanel_Load(object sender, EventArgs e)
        {
            // After loading, this applies the top index from AcquireParameters again, then scrolls
            // the selection back into view if that position hides it.
            this.destinationListBox.TopIndex = destinationAcquireTopIndex;
            ChangeTopIndexToSelectedIndex();
        }
    }

    /// <summary>
    /// Pairs the padded display text (Name, shown through ToString) with the entry's save string
    /// (ID).
    /// </summary>
    public class DestinationSettingsItem
    {
        public string ID;
        public string Name;
        public override string ToString()
        {
            return this.Name;
        }
    }

}
