/*
 * Shows a checklist of floor names that the caller fills through AddFloor before showing the form,
 * then reads back per floor with GetCheckState. When the form is shown, each enabled row's state
 * is replaced by the value saved under that floor's name. On every close, Cancel included, each
 * row's checked flag is written back, so choices carry over between uses. OK closes the dialog
 * only while at least one enabled row is checked.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class FloorSpecifiedDialog : Form
    {
        const string CheckStateKeyPrefix = "FloorSpecifiedDialog.CheckState.";

        SettingsProvider settings;

        public FloorSpecifiedDialog(SettingsProvider settingsProvider)
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // half-built form before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.settings = settingsProvider;

                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads return the state of any row, but writes to a disabled row are ignored, so Check
        /// all, Uncheck all and LoadDialogData leave disabled rows as AddFloor set them.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CheckState")]
        private CheckState this[int rowIndex]
        {
            get
            {
                return this.checkedListBox.get_ItemCheckState(rowIndex);
            }
            set
            {
                if (this.checkedListBox.get_ItemDisabled(rowIndex))
                    return;

                this.checkedListBox.set_ItemCheckState(rowIndex, value);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            this.LoadDialogData();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            this.SaveDialogData();
        }

        public void AddFloor(string floorName, CheckState state, bool disable)
        {
            this.checkedListBox.Add(floorName, state, disable);
        }

        public void AddFloor(string floorName, CheckState state)
        {
            this.checkedListBox.Add(floorName, state);
        }

        /// <summary>
        /// Matches the display text exactly and returns the first matching row; an unknown name
        /// yields Indeterminate.
        /// </summary>
        public CheckState GetCheckState(string floorName)
        {
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                if (this.checkedListBox.get_ItemText(i) == floorName)
                    return this[i];
            }

            return CheckState.Indeterminate;
        }

        private void SaveDialogData()
        {
            // Disabled rows are saved too, and an Indeterminate row is stored as false.
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                bool isChecked = this.checkedListBox.get_ItemCheckState(i) == CheckState.Checked;
                this.settings.set_Boolean(CheckStateKeyPrefix + this.checkedListBox.get_ItemText(i), isChecked);
            }
        }

        private void LoadDialogData()
        {
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                // A floor with no saved value defaults to true, so it opens checked.
                if (this.settings.GetBoolean(CheckStateKeyPrefix + this.checkedListBox.get_ItemText(i), true))
                    this[i] = CheckState.Checked;
                else
                    this[i] = CheckState.Unchecked;
            }
        }

        private void SetCheckAll(CheckState state)
        {
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                this[i] = state;
            }
        }

        private int GetCheckedCount()
        {
            int count = 0;
            for (int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                // Checked disabled rows do not count: with A checked but disabled and B unchecked,
                // the count is 0.
                if (this.checkedListBox.get_ItemCheckState(i) == CheckState.Checked && !this.checkedListBox.get_ItemDisabled(i))
                    count++;
            }

            return count;
        }

        private void buttonCheck_Click(object sender, EventArgs e)
        {
            this.SetCheckAll(CheckState.Checked);
        }

        private void buttonUncheck_Click(object sender, EventArgs e)
        {
            this.SetCheckAll(CheckState.Unchecked);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With a count of 0, DialogResult stays unset and the form stays open.
            if (this.GetCheckedCount() != 0)
                this.DialogResult = DialogResult.OK;
        }
    }
}
