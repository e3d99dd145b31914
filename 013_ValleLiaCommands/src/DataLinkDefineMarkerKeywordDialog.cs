/*
 * A borderless check-box drop-down, built in code, that chooses which marker texts a keyword is
 * searched in. The Settings setter stores a clone and ticks the five boxes; the getter returns
 * another clone with the boxes' current states written over those five flags, so every other field
 * of the stored settings passes through unchanged. Losing activation, Escape or Enter all close it
 * the same way, raising DropDownClosed first so the owner can read Settings before the form
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    /// <summary>
    /// The drop-down that chooses which texts of the drawing markers the keyword is searched in.
    /// It closes when it loses the focus; DropDownClosed then carries the settings as checked.
    /// Built in code; it has no designer resources.
    /// </summary>
    public class DataLinkDefineMarkerKeywordDialog : Form
    {
        private readonly CheckBox checkBoxDrawingMarker = new CheckBox();
        private readonly CheckBox checkBoxClassification = new CheckBox();
        private readonly CheckBox checkBoxTabName = new CheckBox();
        private readonly CheckBox checkBoxTitle = new CheckBox();
        private readonly CheckBox checkBoxContent = new CheckBox();
        /// <summary>
        /// Holds the fields not edited here, so the getter can return them together with the ticked
        /// flags.
        /// </summary>
        private MarkerSearchSettings settings = new MarkerSearchSettings();
        /// <summary>
        /// Set by the first CloseDropDown, so closing happens once however many close requests
        /// arrive.
        /// </summary>
        private bool closing;

        public event EventHandler DropDownClosed;

        public DataLinkDefineMarkerKeywordDialog()
        {
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.Text = "";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ClientSize = new Size(180, 130);
            CheckBox[] boxes = { this.checkBoxDrawingMarker, this.checkBoxClassification, this.checkBoxTabName, this.checkBoxTitle, this.checkBoxContent };
            string[] texts = { "図面配置物", "分類", "タブ名", "タイトル", "内容" };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Text = texts[i];
                // The boxes stack at 24-pixel steps from y = 6; the fifth ends at 124, inside the
                // 130-pixel client height.
                boxes[i].SetBounds(10, 6 + i * 24, 160, 22);
                this.Controls.Add(boxes[i]);
            }
        }

        /// <summary>The texts searched in (a copy).</summary>
        public MarkerSearchSettings Settings
        {
            get
            {
                MarkerSearchSettings value = this.settings.Clone();
                value.KeyDrawingMarker = this.checkBoxDrawingMarker.Checked;
                value.KeyClassification = this.checkBoxClassification.Checked;
                value.KeyTabName = this.checkBoxTabName.Checked;
                value.KeyTitle = this.checkBoxTitle.Checked;
                value.KeyContent = this.checkBoxContent.Checked;
                return value;
            }
            set
            {
                // A null value becomes fresh default settings, so the getter never clones null.
                this.settings = value == null ? new MarkerSearchSettings() : value.Clone();
                this.checkBoxDrawingMarker.Checked = this.settings.KeyDrawingMarker;
                this.checkBoxClassification.Checked = this.settings.KeyClassification;
                this.checkBoxTabName.Checked = this.settings.KeyTabName;
                this.checkBoxTitle.Checked = this.settings.KeyTitle;
                this.checkBoxContent.Checked = this.settings.KeyContent;
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Clicking outside closes the drop-down and keeps the ticks, as Enter does.
            this.CloseDropDown();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape keeps the ticks like Enter; neither discards the edits. Returning true marks
            // the key as handled.
            if (keyData == Keys.Escape || keyData == Keys.Enter)
            {
                this.CloseDropDown();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void CloseDropDown()
        {
            // Deactivation and a key can both ask to close, and Close may itself deactivate the
            // form; the flag keeps DropDownClosed from being raised twice.
            if (this.closing)
                return;
            this.closing = true;
            this.DropDownClosed?.Invoke(this, EventArgs.Empty);
            this.Close();
        }
    }
}
