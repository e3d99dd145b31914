/*
 * Builds the buttons of a custom ribbon group from a list of RibbonInfo.Button entries and places
 * them on a grid of three rows. CreateButtons walks the list once, keeping the current column's
 * left and right edges, the row index and the previous control, and calls CreateButton for each
 * entry. The kind-specific creators all end in SetupButton, which adds the control to the panel
 * and to controlInfoList, so CreateButtons clears that list before it starts. In preview mode the
 * creators also attach the panel's preview click handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Forms
{
    public partial class RibbonCustomPanel
    {
        /// <summary>
        /// A ribbon group holds three rows of small or medium buttons; a large button fills a
        /// whole column.
        /// </summary>
        private const int RowCount = 3;
        private const int RowHeightBase = 22;
        private const int LargeWidthBase = 48;
        private const int ImageWidthBase = 22;
        private const int MarginBase = 2;

        /// <summary>
        /// Lays the buttons out in columns, left to right. FirstLine starts a new column, NextLine
        /// goes one row down in the same column (a new column after the third row), SameLine goes
        /// to the right of the previous button, Separator draws a separator line first and starts a
        /// new column. A large button takes a column of its own. Each finished column is trimmed to
        /// its widest button and the panel is widened to hold every column.
        /// </summary>
        private void CreateButtons(bool preview, List<RibbonInfo.Button> buttons)
        {
            this.controlInfoList.Clear();
            // All measures are converted from base units once per call. If ToDevice leaves values
            // unchanged, margin is 2 and rowHeight is 22, so the three rows start at y = 2, 24 and
            // 46.
            int margin = DpiHelper.ToDevice(MarginBase);
            int rowHeight = DpiHelper.ToDevice(RowHeightBase);
            int columnLeft = margin;
            int columnRight = margin;
            // A row of -1 means no column has been started yet. The first button always opens a
            // column, and the later row >= 0 checks tell a real column break apart from that first
            // one.
            int row = -1;
            Control previous = null;
            // Holds, for each row, the first small or medium button placed in it; these are the
            // buttons handed to TrimmingButtons.
            Control[] column = new Control[RowCount];
            bool previousLarge = false;

            foreach (RibbonInfo.Button button in buttons)
            {
                bool large = button.Size == RibbonInfo.ButtonSize.Large;
                // A new column starts for the first button, for any large button, for the button
                // after a large one, for FirstLine and Separator, and for NextLine once the third
                // row is used. For example, with row at 2, row + 1 = 3 is not below RowCount.
                bool newColumn = row < 0 || large || previousLarge
                    || button.Position == RibbonInfo.ButtonPosition.FirstLine
                    || button.Position == RibbonInfo.ButtonPosition.Separator
                    || (button.Position == RibbonInfo.ButtonPosition.NextLine && row + 1 >= RowCount);
                Point location;
                if (newColumn)
                {
                    if (row >= 0)
                    {
                        // The column being left is finished at its right edge before the left edge
                        // moves one margin past it.
                        this.TrimmingButtons(column, columnRight);
                        columnLeft = columnRight + margin;
                    }
                    // A Separator at the very start of the list draws no line; it only opens the
                    // first column.
                    if (button.Position == RibbonInfo.ButtonPosition.Separator && row >= 0)
                    {
                        Control separator = this.CreateSeparator(new Point(columnLeft, 0));
                        columnLeft = separator.Right + margin;
                    }
                    row = 0;
                    columnRight = columnLeft;
                    location = new Point(columnLeft, margin);
                }
                else if (button.Position == RibbonInfo.ButtonPosition.SameLine && previous != null)
                {
                    location = new Point(previous.Right, previous.Top);
                }
                else
                {
                    // NextLine, and any other position not handled above, moves one row down.
                    // Going from row 0 to row 1 puts the button at y = margin + rowHeight.
                    row++;
                    location = new Point(columnLeft, margin + row * rowHeight);
                }

                Control control = this.CreateButton(preview, location, button);
                if (large)
                {
                    // A large button spans all three rows: 48 by 66 when ToDevice leaves values
                    // unchanged.
                    control.Size = new Size(DpiHelper.ToDevice(LargeWidthBase), rowHeight * RowCount);
                }
                else
                {
                    // A small or medium button is the image width plus, when text is shown, the
                    // measured text width and a margin. Text measuring 40 gives 22 + 40 + 2 = 64.
                    int width = DpiHelper.ToDevice(ImageWidthBase);
                    if (button.ShowText && !string.IsNullOrEmpty(button.Text))
                        width += TextRenderer.MeasureText(button.Text, this.Font).Width + margin;
                    control.Size = new Size(width, rowHeight);
                    // Only the first button of a row is widened to the column edge by TrimmingButtons.
                    if (column[row] == null)
                        column[row] = control;
                }
                // columnRight follows the rightmost edge of any button in the column, including
                // SameLine buttons that sit further right.
                if (control.Right > columnRight)
                    columnRight = control.Right;
                previous = control;
                previousLarge = large;
            }
            // Inside the loop a column is only finished when the next one starts, so the last
            // column is finished here.
            this.TrimmingButtons(column, columnRight);
            // The panel only grows to fit; an existing Width that is already wider is kept.
            if (columnRight + margin > this.Width)
                this.Width = columnRight + margin;
        }

        /// <summary>
        /// No Command is set on a menu button. Each non-separator menu item becomes a command item,
        /// and its ControlMenuInfo pairs the item data with the command item just added
        /// (control[control.Count - 1]). Separators go to the control but not to MenuInfoList, so
        /// MenuInfoList indexes don't follow the control's indexes.
        /// </summary>
        private Control CreateMenuButton(bool preview, Point location, RibbonInfo.Button button)
        {
            CommandListButton control = new CommandListButton();
            control.PreviewMode = preview;
            ControlInfo info = this.SetupButton(control, location, button);
            info.MenuInfoList = new List<ControlMenuInfo>();
            foreach (RibbonInfo.MenuItem menuItem in button.MenuItems)
            {
                if (menuItem.IsSeparator)
                {
                    control.AddSeparator();
                    continue;
                }
                control.Add(menuItem.ID, null, menuItem.Text);
                info.MenuInfoList.Add(new ControlMenuInfo { MenuItem = menuItem, CommandItem = control[control.Count - 1] });
            }
            if (preview)
                control.DropDownButtonClick += new DropDownFormCmdButtonClickEventHandler(this.PreviewCommandButton_DropDownButtonClick);
            return control;
        }

        /// <summary>
        /// The main part of a split button runs the button's own ID as its command, and its menu is
        /// built the same way as in CreateMenuButton. In preview, both the main click and the
        /// drop-down click are hooked.
        /// </summary>
        private Control CreateSplitButton(bool preview, Point location, RibbonInfo.Button button)
        {
            CommandSplitButton control = new CommandSplitButton();
            control.PreviewMode = preview;
            control.Command = button.ID;
            ControlInfo info = this.SetupButton(control, location, button);
            info.MenuInfoList = new List<ControlMenuInfo>();
            foreach (RibbonInfo.MenuItem menuItem in button.MenuItems)
            {
                if (menuItem.IsSeparator)
                {
                    control.AddSeparator();
                    continue;
                }
                control.Add(menuItem.ID, null, menuItem.Text);
                info.MenuInfoList.Add(new ControlMenuInfo { MenuItem = menuItem, CommandItem = control[control.Count - 1] });
            }
            if (preview)
            {
                control.ButtonClick += new System.EventHandler(this.PreviewCommandButton_ButtonClick);
                control.DropDownFormButtonClick += new DropDownFormCmdButtonClickEventHandler(this.PreviewCommandButton_DropDownButtonClick);
            }
            return control;
        }

        /// <summary>
        /// A plain button runs button.ID; in preview, only its click is hooked.
        /// </summary>
        private Control CreateNormalButton(bool preview, Point location, RibbonInfo.Button button)
        {
            CommandButton control = new CommandButton();
            control.PreviewMode = preview;
            control.Command = button.ID;
            this.SetupButton(control, location, button);
            if (preview)
                control.ButtonClick += new System.EventHandler(this.PreviewCommandButton_ButtonClick);
            return control;
        }

        /// <summary>
        /// Common settings of every kind of button; the button is added to the panel and listed
        /// in controlInfoList.
        /// </summary>
        private ControlInfo SetupButton(Control control, Point location, RibbonInfo.Button button)
        {
            control.Location = location;
            // A null or empty Text leaves the control's own text untouched.
            if (!string.IsNullOrEmpty(button.Text))
                control.Text = button.Text;
            // FlatButton and SplitFlatButton are handled by separate checks, and only FlatButton
            // gets Vertical, which is set for large buttons.
            FlatButton flatButton = control as FlatButton;
            if (flatButton != null)
            {
                flatButton.ShowImage = button.ShowImage;
                flatButton.ShowText = button.ShowText;
                flatButton.Vertical = button.Size == RibbonInfo.ButtonSize.Large;
            }
            SplitFlatButton splitButton = control as SplitFlatButton;
            if (splitButton != null)
            {
                splitButton.ShowImage = button.ShowImage;
                splitButton.ShowText = button.ShowText;
            }
            // The control is registered only after its location, text and flags are set. The
            // returned ControlInfo lets the menu creators attach their MenuInfoList.
            this.Controls.Add(control);
            ControlInfo info = new ControlInfo { Control = control, ButtonInfo = button };
            this.controlInfoList.Add(info);
            return info;
        }
    }
}
