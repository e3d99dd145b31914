/*
 * Shows a tool window without a control box: a text box above an owner-drawn list, filled once
 * from the "PurposeMarkImage" value list. It reports the user's choice through the handler given
 * to SetCellData. The marks list and the list box items are filled together, so their indexes
 * match; drawing and picking rely on that. Decide lets only the first choice through, and closing
 * without a choice calls no handler. The form registers itself with FormManager when shown and
 * removes itself when closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// Drop-down of a purpose-mark cell: the marks of the "PurposeMarkImage" list, each drawn with
    /// its image (value "CodePartsPath:" and the mark's path), and a box for a mark given as text
    /// (value "Code:" and the text). Picking a mark, or Enter in the box, reports the value and
    /// closes; Escape or leaving the drop-down closes without a change.
    /// </summary>
    public class DropDownFormPurposeMark : Form
    {
        /// <summary>
        /// A mark's image key is appended to this prefix to look up its picture in OtherImages.
        /// </summary>
        private const string ImagePath = "Facility.PurposeMark.";

        private readonly TextBox codeTextBox = new TextBox();
        private readonly ListBox listBox = new ListBox();
        /// <summary>
        /// Key is the item's Name (the path), Value its image key, in the same order as
        /// listBox.Items.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> marks = new List<KeyValuePair<string, string>>();
        private ValueChangedEventHandler eventHandler;
        /// <summary>
        /// Set once a value has been reported; later Decide calls, including from the close that
        /// follows, do nothing.
        /// </summary>
        private bool decided;

        public DropDownFormPurposeMark()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = System.Drawing.SystemColors.Window;

            codeTextBox.Dock = DockStyle.Top;
            listBox.Dock = DockStyle.Fill;
            listBox.BorderStyle = BorderStyle.None;
            listBox.DrawMode = DrawMode.OwnerDrawFixed;
            listBox.ItemHeight = Application.DpiHelper.ToDevice(20);
            listBox.DrawItem += ListBox_DrawItem;
            // A click below the last item yields an index outside the marks, which Pick ignores.
            listBox.MouseClick += (sender, e) => Pick(listBox.IndexFromPoint(e.Location));
            Controls.Add(listBox);
            // The list is added before the text box, so the Top text box docks first and the list
            // fills the space under it.
            Controls.Add(codeTextBox);

            // The list maps each mark's path (name) to its image key (value).
            ValueList valueList = Application.ValueLists["PurposeMarkImage"];
            // Without the value list only the text box is usable.
            if (valueList != null)
            {
                foreach (ValueListItem item in valueList)
                {
                    marks.Add(new KeyValuePair<string, string>(item.Name, item.Value));
                    listBox.Items.Add(item.Name);
                }
            }
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Places the drop-down under the cell, shows the current value and keeps the handler that
        /// receives the value picked.
        /// </summary>
        public void SetCellData(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;
            if (!string.IsNullOrEmpty(value))
            {
                if (value.StartsWith("Code:"))
                {
                    // For example "Code:A1" puts "A1" in the box. Values with any other prefix
                    // select nothing.
                    codeTextBox.Text = value.Substring("Code:".Length);
                }
                else if (value.StartsWith("CodePartsPath:"))
                {
                    // A path not in the list gives -1, which leaves no item selected.
                    listBox.SelectedIndex = marks.FindIndex(mark => mark.Key == value.Substring("CodePartsPath:".Length));
                }
            }
            // Between 1 and 12 rows are shown: 30 marks give 12 rows and a scrolling list, and no
            // marks still give one row.
            int rows = System.Math.Min(System.Math.Max(marks.Count, 1), 12);
            // The width is at least the cell's width and at least 200 scaled pixels. The height is
            // the text box plus the rows plus two borders; 5 marks at an item height of 20 add
            // 100.
            Size size = new Size(System.Math.Max(cellBounds.Width, Application.DpiHelper.ToDevice(200)),
                codeTextBox.PreferredHeight + rows * listBox.ItemHeight + SystemInformation.BorderSize.Height * 2);
            Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Guards against -1 and any index past the marks.
            if (e.Index < 0 || e.Index >= marks.Count)
            {
                return;
            }
            e.DrawBackground();
            Image image = Application.OtherImages[ImagePath + marks[e.Index].Value];
            if (image != null)
            {
                ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, image, marks[e.Index].Key, e.Font, e.Bounds, e.ForeColor, e.BackColor);
            }
            else
            {
                // With no image found the mark is drawn as text only.
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, marks[e.Index].Key, e.Font, e.Bounds, e.ForeColor, e.BackColor);
            }
            e.DrawFocusRectangle();
        }

        private void Pick(int index)
        {
            if (index >= 0 && index < marks.Count)
            {
                Decide("CodePartsPath:" + marks[index].Key);
            }
        }

        private void Decide(string value)
        {
            if (decided)
            {
                return;
            }
            decided = true;
            eventHandler?.Invoke(value);
            Close();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (codeTextBox.Focused)
                {
                    // Enter in the box reports an empty string for empty text and "Code:" plus the
                    // text otherwise, so an empty box still reports a value.
                    Decide(string.IsNullOrEmpty(codeTextBox.Text) ? string.Empty : "Code:" + codeTextBox.Text);
                }
                else
                {
                    // Enter elsewhere picks the selected mark. With nothing selected, -1 is
                    // ignored and the drop-down stays open.
                    Pick(listBox.SelectedIndex);
                }
                // Returning true keeps Enter and Escape from any further key handling.
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Losing activation closes the drop-down; if no choice was made, no value is reported.
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }
    }
}
