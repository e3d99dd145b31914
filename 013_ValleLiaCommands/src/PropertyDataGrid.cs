/*
 * Implements the value cells of a property grid. An abstract DataGridViewCell paints a value area
 * with a strip of square buttons on its right edge, tracks which button the pointer hovers over
 * and presses, and turns a completed left click into StartEditValue or HyperLinkClicked. Three
 * subclasses handle text values and two kinds of point values. Paint, the mouse handlers and the
 * hit tests all use the geometry from GetValueBounds and GetButtonsBounds, so those helpers and
 * their callers must change together. Subclasses supply the value, ButtonCount and the DrawValue
 * and DrawButton drawing, and report edits through ChangedValue, which raises the grid's
 * CellValueChanged.
 */
namespace ValleLia.Commands {
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Cursors = System.Windows.Forms.Cursors;
    using SystemColors = System.Drawing.SystemColors;

    /// <summary>
    /// Base for every value cell here. The hit-test indices use one encoding: -2 means none, -1
    /// means the value area of a hyperlink cell, and 0 to ButtonCount-1 are the buttons counted
    /// from the left end of the strip.
    /// </summary>
    public abstract class PropertyDataGridViewValueCell : DataGridViewCell {
        /// <summary>
        /// Index captured when the left button went down. It stays -2 unless a press began over a
        /// button or the value area and the pointer has not moved to another index since.
        /// </summary>
        private int mouseDownButtonIndex;
        /// <summary>
        /// Index under the pointer as last found by OnMouseMove, reset to -2 when the pointer
        /// leaves the cell.
        /// </summary>
        private int mouseMoveButtonIndex;
        public string ID;
        public string ParameterName;
        public string SubParameter;
        public bool UpdateAutoEnvelope;
        public bool UpdateAutoWiringHiddenLine;
        /// <summary>
        /// Clone copies this reference, so a cloned cell shares the same dictionary with its
        /// source.
        /// </summary>
        public Dictionary<EntityKey, PropertyInfo> PropertyInfoPerEntityKey;

        /// <summary>
        /// Both indices start at -2, so no button is drawn hot or pressed until the mouse moves
        /// over the cell.
        /// </summary>
        public PropertyDataGridViewValueCell() {
            try {
                this.mouseMoveButtonIndex = -2;
                this.mouseDownButtonIndex = -2;
            } catch {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Number of square buttons drawn at the right edge while the cell is selected and
        /// editable. Each button is as wide as the cell is high, so this count also sets how much
        /// width the value area loses.
        /// </summary>
        public virtual int ButtonCount {
            get {
                return 0;
            }
        }

        /// <summary>
        /// Index reported when the pointer is over the value area of a non-hyperlink cell. It is -1
        /// by default, so a click there reaches StartEditValue(-1) unless a subclass maps it to a
        /// button.
        /// </summary>
        public virtual int ButtonIndexOnValue {
            get {
                return -1;
            }
        }

        /// <summary>
        /// Returns the text before the first valvavan of ID. For example, "Parts.Length" gives "Parts".
        /// An ID with no valvavan, or a null or empty ID, gives an empty string.
        /// </summary>
        public string CategoryID {
            get {
                if (!string.IsNullOrEmpty(this.ID) && (this.ID.IndexOf(".") >= 0)) {
                    string str = this.ID.Substring(0, this.ID.IndexOf("."));
                    return str;
                }
                return string.Empty;
            }
        }

        public abstract string DisplayText { get; }

        /// <summary>
        /// True for the categories Parts, Parametric and Custom. CategoryID compares the text
        /// before the first dot, so "Custom.Width" qualifies and an ID without a dot never does.
        /// </summary>
        public bool ToNextRowInEnterKey {
            get {
                return ((this.CategoryID == "Parts") || ((this.CategoryID == "Parametric") || (this.CategoryID == "Custom")));
            }
        }

        /// <summary>
        /// The base value is empty and ignores writes. Subclasses with storage override both
        /// accessors, and ChangeValue works through them.
        /// </summary>
        public virtual string Value {
            get {
                return "";
            }
            set {
            }
        }

        /// <summary>
        /// When true, the value is painted underlined in HotTrack colour, the hand cursor shows
        /// over the value area, and a click there calls HyperLinkClicked.
        /// </summary>
        public virtual bool IsHyperLinkDisplay {
            get {
                return false;
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
            Color foreColor = cellStyle.ForeColor;
            Color backColor = cellStyle.BackColor;
            Font font = cellStyle.Font;
            Font font2 = null;
            Color color3 = cellStyle.BackColor;
            // The whole cell is filled first, so a DrawValue override that draws nothing still
            // leaves a clean background.
            ValleLia.Forms.ControlPaint.FillRectangle(graphics, cellBounds, color3);
            // Hyperlink styling applies only on an enabled grid. The underlined font is created
            // here and disposed once drawing is done.
            if (this.IsHyperLinkDisplay && base.DataGridView.Enabled) {
                foreColor = SystemColors.HotTrack;
                font2 = new Font(cellStyle.Font, FontStyle.Underline);
                font = font2;
            }
            // Read-only cells never show buttons: the value fills the cell minus the one-pixel
            // grid lines, in ReadOnlyProperty colour unless it is a hyperlink. This branch is
            // tested first, so a cell that is both read-only and selected is drawn this way.
            if (base.DataGridView.Enabled && ((cellState & DataGridViewElementStates.ReadOnly) != DataGridViewElementStates.None)) {
                Rectangle bounds = cellBounds;
                bounds.Width--;
                bounds.Height--;
                if ((bounds.Width > 0) && (bounds.Height > 0)) {
                    if (!this.IsHyperLinkDisplay) {
                        foreColor = ValleLia.Application.SystemColors.ReadOnlyProperty;
                    }
                    this.DrawValue(graphics, bounds, foreColor, backColor, font);
                }
            } else if (base.DataGridView.Enabled && ((cellState & DataGridViewElementStates.Selected) != DataGridViewElementStates.None)) {
                Rectangle valueBounds = this.GetValueBounds(cellBounds);
                if ((valueBounds.Width > 0) && (valueBounds.Height > 0)) {
                    this.DrawValue(graphics, valueBounds, foreColor, backColor, font);
                }
                Rectangle buttonsBounds = this.GetButtonsBounds(cellBounds);
                // Each button is a square of the strip's height, and the next one starts that many
                // pixels further right.
                buttonsBounds.Width = buttonsBounds.Height;
                for (int i = 0; i < this.ButtonCount; i++) {
                    // Stops once a button would start at or past the cell's right edge, so a
                    // narrow cell shows only the buttons that begin inside it.
                    if (buttonsBounds.Left >= cellBounds.Right) {
                        break;
                    }
                    Forms.ButtonState buttonStateUp = Forms.ButtonState.Normal;
                    // With nothing pressed, the hovered button is Hot. A pressed button shows
                    // Pressed while the pointer stays on it and Hot once it leaves. All other
                    // buttons stay Normal.
                    if (this.mouseDownButtonIndex == -2) {
                        if (this.mouseMoveButtonIndex == i) {
                            buttonStateUp = Forms.ButtonState.Hot;
                        }
                    } else if (this.mouseDownButtonIndex == i) {
                        buttonStateUp = (this.mouseMoveButtonIndex != i) ? Forms.ButtonState.Hot : Forms.ButtonState.Pressed;
                    }
                    Color color4 = cellStyle.BackColor;
                    Color color5 = cellStyle.ForeColor;
                    this.DrawButton(graphics, buttonsBounds, color5, color4, cellStyle.Font, i, buttonStateUp);
                    buttonsBounds.X += buttonsBounds.Width;
                }
            } else {
                // On a disabled grid, or for an unselected cell, only the value is drawn, over the
                // cell minus the grid lines.
                Rectangle rectangle2 = cellBounds;
                rectangle2.Width--;
                rectangle2.Height--;
                if ((rectangle2.Width > 0) && (rectangle2.Height > 0)) {
                    this.DrawValue(graphics, rectangle2, foreColor, backColor, font);
                }
            }
            if (font2 != null) {
                font2.Dispose();
            }
            // Grid lines go last, along the bottom and right inner edges in the Control system
            // colour. This is the pixel row and column that every bounds helper subtracts.
            int y = cellBounds.Bottom - 1;
            int right = cellBounds.Right - 1;
            int lineY = cellBounds.Bottom - 1;
            graphics.DrawLine(SystemPens.Control, cellBounds.Left, lineY, right, y);
            int bottom = cellBounds.Bottom - 1;
            int lineEndX = cellBounds.Right - 1;
            int lineX = cellBounds.Right - 1;
            graphics.DrawLine(SystemPens.Control, lineX, cellBounds.Top, lineEndX, bottom);
        }

        /// <summary>
        /// A left press counts only when left is the sole button held. It then captures the hovered
        /// index, which may be -2, and repaints the strip to show the pressed state.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e) {
            if ((e.Button & MouseButtons.Left) != MouseButtons.None) {
                if (Control.MouseButtons == MouseButtons.Left) {
                    this.mouseDownButtonIndex = this.mouseMoveButtonIndex;
                    Rectangle buttonsBounds = this.GetButtonsBounds();
                    base.DataGridView.Invalidate(buttonsBounds);
                }
            } else if (this.mouseDownButtonIndex != -2) {
                this.mouseDownButtonIndex = -2;
                Rectangle rectangle2 = this.GetButtonsBounds();
                base.DataGridView.Invalidate(rectangle2);
            }
        }

        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e) {
            if (this.mouseDownButtonIndex != -2) {
                int mouseDownButtonIndex = this.mouseDownButtonIndex;
                this.mouseDownButtonIndex = -2;
                // Repaints only when there are buttons, to clear their pressed look.
                if (this.ButtonCount > 0) {
                    Rectangle buttonsBounds = this.GetButtonsBounds();
                    base.DataGridView.Invalidate(buttonsBounds);
                }
                // A click completes only when released over the same index it went down on, with
                // the left button, and with no mouse button still held. Otherwise the press is
                // just cancelled.
                if ((mouseDownButtonIndex != this.mouseMoveButtonIndex) || ((e.Button & MouseButtons.Left) == MouseButtons.None)) {
                    return;
                }
                if (Control.MouseButtons != MouseButtons.None) {
                    return;
                }
                // Inside a PropertyDataGrid, the grid is asked to show the selected row before any
                // action.
                PropertyDataGrid view = base.DataGridView as PropertyDataGrid;
                if (view != null) {
                    view.DisplaySelectedRow();
                }
                // Actions need the cell to be selected. Index -1 on a hyperlink cell opens the
                // link; any other index on an editable cell starts editing with that index, for
                // example 0 for the first button.
                if (base.Selected) {
                    if (this.IsHyperLinkDisplay && (mouseDownButtonIndex == -1)) {
                        this.HyperLinkClicked();
                    } else if (!base.ReadOnly) {
                        this.StartEditValue(mouseDownButtonIndex);
                    }
                }
            }
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e) {
            int buttonNo = -2;
            // e.X and e.Y are relative to the cell. GetValueBounds never moves X or Y, so adding
            // the value area's location yields grid client coordinates; a cell at (120, 40) with
            // the pointer at (5, 3) tests (125, 43).
            Rectangle valueBounds = this.GetValueBounds();
            Point location = valueBounds.Location;
            location.X = e.X + location.X;
            location.Y = e.Y + location.Y;
            // The value area is tested first. For an unselected or read-only cell it spans the
            // whole width, so the pointer over the strip's place reports the value index.
            if (valueBounds.Contains(location)) {
                if (this.IsHyperLinkDisplay) {
                    buttonNo = -1;
                } else {
                    buttonNo = this.ButtonIndexOnValue;
                }
            } else {
                // Buttons are tested as squares from the strip's left end. A point past the last
                // button leaves -2.
                Rectangle buttonsBounds = this.GetButtonsBounds();
                buttonsBounds.Width = buttonsBounds.Height;
                for (int i = 0; i < this.ButtonCount; i++) {
                    if (buttonsBounds.Contains(location)) {
                        buttonNo = i;
                        break;
                    }
                    buttonsBounds.X += buttonsBounds.Width;
                }
            }
            // The rest runs only when the hovered index changes, which avoids a repaint on every
            // mouse move.
            if (buttonNo != this.mouseMoveButtonIndex) {
                this.mouseMoveButtonIndex = buttonNo;
                // The strip is repainted only where it is visible, that is, for a selected
                // editable cell.
                if (base.Selected && !base.ReadOnly) {
                    Rectangle rectangle3 = this.GetButtonsBounds();
                    base.DataGridView.Invalidate(rectangle3);
                }
                if (this.IsHyperLinkDisplay && (this.mouseMoveButtonIndex == -1)) {
                    base.DataGridView.Cursor = Cursors.Hand;
                } else {
                    base.DataGridView.Cursor = Cursors.Default;
                }
            }
            // A pending press is cancelled once left is no longer the only button held, or once
            // the pointer moves to another index. Releasing elsewhere then does nothing.
            if (this.mouseDownButtonIndex != -2) {
                if (Control.MouseButtons != MouseButtons.Left) {
                    this.mouseDownButtonIndex = -2;
                    Rectangle rectangle4 = this.GetButtonsBounds();
                    base.DataGridView.Invalidate(rectangle4);
                } else if (this.mouseMoveButtonIndex != this.mouseDownButtonIndex) {
                    this.mouseDownButtonIndex = -2;
                    Rectangle rectangle5 = this.GetButtonsBounds();
                    base.DataGridView.Invalidate(rectangle5);
                }
            }
        }

        protected override void OnMouseLeave(int rowIndex) {
            // Leaving the cell clears hover and press, and restores the default cursor if the hand
            // was showing.
            if (this.mouseMoveButtonIndex != -2) {
                if (this.IsHyperLinkDisplay && (this.mouseMoveButtonIndex == -1)) {
                    base.DataGridView.Cursor = Cursors.Default;
                }
                this.mouseMoveButtonIndex = -2;
                this.mouseDownButtonIndex = -2;
                Rectangle buttonsBounds = this.GetButtonsBounds();
                base.DataGridView.Invalidate(buttonsBounds);
            }
        }

        /// <summary>
        /// Subclasses draw the value into bounds; the base draws nothing.
        /// </summary>
        protected virtual void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font) {
        }

        /// <summary>
        /// Subclasses draw the button with this index in the given state; the base draws nothing.
        /// </summary>
        protected virtual void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, Forms.ButtonState state) {
        }

        /// <summary>
        /// Raises CellValueChanged at the cell's current column and row. Every value change in the
        /// subclasses ends here.
        /// </summary>
        protected void ChangedValue() {
            base.RaiseCellValueChanged(new DataGridViewCellEventArgs(this.ColumnIndex, this.RowIndex));
        }

        /// <summary>
        /// Hands text editing to the owning grid. Nothing happens when the cell sits in a grid that
        /// is not a PropertyDataGrid.
        /// </summary>
        protected void ShowTextBox(PropertyCellType cellType) {
            PropertyDataGrid view = base.DataGridView as PropertyDataGrid;
            if (view != null) {
                view.ShowTextBox(this, cellType);
            }
        }

        /// <summary>
        /// As with ShowTextBox, the link is opened only through a PropertyDataGrid owner.
        /// </summary>
        protected void OpenHyperLink() {
            PropertyDataGrid view = base.DataGridView as PropertyDataGrid;
            if (view != null) {
                view.OpenHyperLink(this);
            }
        }

        /// <summary>
        /// The value area is the cell minus the grid lines, less ButtonCount squares of the reduced
        /// height when selected and editable, never narrower than 0. A 100x20 cell with one button
        /// becomes 99x19, then 80x19.
        /// </summary>
        public Rectangle GetValueBounds(Rectangle cellBounds) {
            cellBounds.Width--;
            cellBounds.Height--;
            if (base.Selected && !base.ReadOnly) {
                int buttonsWidth = this.ButtonCount * cellBounds.Height;
                cellBounds.Width -= buttonsWidth;
            }
            if (cellBounds.Width < 0) {
                cellBounds.Width = 0;
            }
            return cellBounds;
        }

        public Rectangle GetValueBounds() {
            Rectangle cellDisplayRectangle = base.DataGridView.GetCellDisplayRectangle(base.ColumnIndex, base.RowIndex, false);
            return this.GetValueBounds(cellDisplayRectangle);
        }

        /// <summary>
        /// Gives one button's square. With a strip starting at X 61 and height 19, index 1 starts
        /// at 80. An index out of range gives an empty rectangle at the origin.
        /// </summary>
        public Rectangle GetButtonsBounds(int buttonNo) {
            if ((buttonNo >= 0) && (buttonNo < this.ButtonCount)) {
                Rectangle buttonsBounds = this.GetButtonsBounds();
                buttonsBounds.Width = buttonsBounds.Height;
                int offsetX = buttonsBounds.Height * buttonNo;
                buttonsBounds.X += offsetX;
                return buttonsBounds;
            }
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// The strip is right-aligned inside the cell minus the grid lines and is ButtonCount
        /// squares wide. A 100x20 cell with one button gives X 80 and width 19. The strip is
        /// computed whether or not the cell is selected.
        /// </summary>
        public Rectangle GetButtonsBounds(Rectangle cellBounds) {
            cellBounds.Width--;
            cellBounds.Height--;
            Rectangle rectangle = cellBounds;
            rectangle.Width = this.ButtonCount * cellBounds.Height;
            rectangle.X = cellBounds.Right - rectangle.Width;
            // A strip wider than the cell starts at the cell's left edge, and its width is then
            // cut to the cell's right minus X. A 30x20 cell at X 0 with two buttons gives width 38
            // and X -9, clamped to 0, so the width becomes 29.
            if (rectangle.X < cellBounds.X) {
                rectangle.X = cellBounds.X;
            }
            if (rectangle.Right > cellBounds.Right) {
                int overflow = rectangle.Width - rectangle.Right;
                rectangle.Width = cellBounds.Right + overflow;
            }
            if (rectangle.Width < 0) {
                rectangle.Width = 0;
            }
            return rectangle;
        }

        public Rectangle GetButtonsBounds() {
            Rectangle cellDisplayRectangle = base.DataGridView.GetCellDisplayRectangle(base.ColumnIndex, base.RowIndex, false);
            return this.GetButtonsBounds(cellDisplayRectangle);
        }

        /// <summary>
        /// Whole cell minus the grid lines, in screen coordinates. The point cells below use it to
        /// anchor their drop-down forms.
        /// </summary>
        public Rectangle GetValueAndButtonsBoundsOnScreen() {
            Rectangle cellDisplayRectangle = base.DataGridView.GetCellDisplayRectangle(base.ColumnIndex, base.RowIndex, false);
            cellDisplayRectangle.Width--;
            cellDisplayRectangle.Height--;
            return base.DataGridView.RectangleToScreen(cellDisplayRectangle);
        }

        public Rectangle GetValueBoundsOnScreen() {
            Rectangle valueBounds = this.GetValueBounds();
            return base.DataGridView.RectangleToScreen(valueBounds);
        }

        /// <summary>
        /// Places a text box of the given height in the value area: centred vertically, one device
        /// pixel lower, and inset three device pixels from the left with the width cut to match.
        /// For an 80x19 area and height 15 the centre offset is 2; if ToDevice returns its
        /// argument, the box is 77x15 at X+3, Y+3.
        /// </summary>
        public Rectangle GetTextBoxBounds(int textBoxHeight) {
            Rectangle valueBounds = this.GetValueBounds();
            int centreOffset = (valueBounds.Height - textBoxHeight) / 2;
            int topOffset = ValleLia.Application.DpiHelper.ToDevice(1) + centreOffset;
            int leftInset = ValleLia.Application.DpiHelper.ToDevice(3);
            valueBounds.X += leftInset;
            valueBounds.Y += topOffset;
            valueBounds.Width -= leftInset;
            valueBounds.Height = textBoxHeight;
            return valueBounds;
        }

        /// <summary>
        /// Stores the value and raises CellValueChanged only on a real change. A null current value
        /// and a null or empty new one count as equal. Replacing "" with null does raise the event,
        /// because the strings differ.
        /// </summary>
        public void ChangeValue(string value) {
            if (this.Value == null) {
                if (!string.IsNullOrEmpty(value)) {
                    this.Value = value;
                    this.ChangedValue();
                }
            } else if (this.Value != value) {
                this.Value = value;
                this.ChangedValue();
            }
        }

        /// <summary>
        /// Editing and link hooks; the base versions do nothing.
        /// </summary>
        public virtual void StartEditValue(string value) {
        }

        public virtual void StartEditValue(int buttonNo) {
        }

        public virtual void HyperLinkClicked() {
        }

        /// <summary>
        /// DataGridViewCell.Clone makes the copy of the same type; this adds the public fields.
        /// </summary>
        public override object Clone() {
            object clone = base.Clone();
            PropertyDataGridViewValueCell cell = clone as PropertyDataGridViewValueCell;
            if (cell != null) {
                cell.ID = this.ID;
                cell.ParameterName = this.ParameterName;
                cell.SubParameter = this.SubParameter;
                cell.UpdateAutoEnvelope = this.UpdateAutoEnvelope;
                cell.UpdateAutoWiringHiddenLine = this.UpdateAutoWiringHiddenLine;
                cell.PropertyInfoPerEntityKey = this.PropertyInfoPerEntityKey;
            }
            return clone;
        }
    }

    public partial class PropertyDataGridViewTextValueCell : PropertyDataGridViewValueCell {
        public PropertyCellType CellType;
        public string Format;
        public Forms.ValueEditor ValueEditor;
        public ValueList ValueList;
        public string Command;
        /// <summary>
        /// Hides the base field with a property over the same storage, so reads and writes through
        /// either type see one value.
        /// </summary>
        public new string ID { get { return base.ID; } set { base.ID = value; } }
        /// <summary>
        /// Backing store for Value. The handlers below write it directly and raise ChangedValue
        /// themselves.
        /// </summary>
        private string value;

        /// <summary>
        /// Indexes outside ValueList are ignored entirely. Otherwise the entry's Value is stored,
        /// the event is raised only if it differs, and the grid is notified even when the same
        /// entry is picked again.
        /// </summary>
        public void DropDownListBox_Selected(object sender, Forms.Controls.SelectedIndexEventArgs e) {
            if (e.Index >= 0) {
                PropertyDataGrid view;
                int count = this.ValueList.Count;
                if (e.Index < count) {
                    string str = this.ValueList[e.Index].Value;
                    if (this.value != str) {
                        this.value = str;
                        this.ChangedValue();
                    }
                    view = base.DataGridView as PropertyDataGrid;
                    if (view != null) {
                        view.DropDownListBox_Selected_FromCell();
                    }
                }
            }
        }

        public void ValueEditor_ValueChanged(string value) {
            // Null and empty count as equal here, so clearing a value that was never set raises
            // nothing.
            if ((this.value == null) && string.IsNullOrEmpty(value)) {
                return;
            }
            if (this.value != value) {
                this.value = value;
                this.ChangedValue();
            }
        }

        public void CalculateDialog_Selected(object sender, Forms.Controls.SelectedValueEventArgs e) {
            // An empty result is ignored, so this dialog never clears the value.
            if (!string.IsNullOrEmpty(e.Value)) {
                if (this.value != e.Value) {
                    this.value = e.Value;
                    this.ChangedValue();
                }
            }
        }

        public override int ButtonCount {
            get {
                int count = 0;
                // One button whenever a command, an editor, a value list or a hyperlink is
                // present. DrawButton picks the button's look in this same order.
                if ((((this.Command != null) || (this.ValueEditor != null)) || (this.ValueList != null)) || this.IsHyperLinkDisplay) {
                    count = 1;
                }
                return count;
            }
        }

        /// <summary>
        /// Plain store with no event. ChangeValue and the handlers raise CellValueChanged.
        /// </summary>
        public override string Value {
            get {
                return this.value;
            }
            set {
                this.value = value;
            }
        }

        public override string DisplayText {
            get {
                return this.GetValueText();
            }
        }

        /// <summary>
        /// The text shown for the value: the name of the value-list entry holding it, else the
        /// number written with Format (a .NET number format, or a composite "{0:...}" one), else
        /// the value itself.
        /// </summary>
        public string GetValueText() {
            // A null value shows as empty. A value-list name takes precedence over Format.
            string text = this.value ?? string.Empty;
            if (this.ValueList != null) {
                string name = this.ValueList.get_NameOfValue(text);
                if (name != null) {
                    return name;
                }
            }
            double number;
            // The text is parsed with the invariant culture but formatted with the current one.
            // With Format "0.00", "3.14159" shows as "3.14", or "3,14" where the culture uses a
            // comma. A composite "{0:0.0} mm" gives "3.1 mm".
            if (!string.IsNullOrEmpty(this.Format) && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) {
                try {
                    return this.Format.Contains("{0") ? string.Format(this.Format, number) : number.ToString(this.Format);
                } catch (FormatException) {
                    return text;
                }
            }
            return text;
        }

        protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font) {
            string valueText = this.GetValueText();
            // When the grid's SubParameter table has an entry for this key, that entry decorates
            // the text. A template holding "{0}", such as "({0})", gives "(3.14)"; any other text,
            // such as "mm", is appended after a space as "3.14 mm". Only the exact "{0}" token
            // triggers substitution, and a missing or empty entry leaves the text as is.
            if (!string.IsNullOrEmpty(this.SubParameter)) {
                PropertyDataGrid view = base.DataGridView as PropertyDataGrid;
                if (view != null) {
                    string subParameter;
                    if (view.SubParameter.ContainsKey(this.SubParameter)) {
                        subParameter = this.SubParameter;
                        string format = view.SubParameter[subParameter];
                        if (!string.IsNullOrEmpty(format)) {
                            if (format.Contains("{0}")) {
                                valueText = string.Format(format, valueText);
                            } else {
                                subParameter = this.SubParameter;
                                valueText = valueText + " " + view.SubParameter[subParameter];
                            }
                        }
                    }
                }
            }
            ValleLia.Forms.ControlPaint.DrawTextItem(graphics, valueText, font, bounds, foreColor, backColor);
        }

        protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, Forms.ButtonState state) {
            // Only the first button has a look, and the first source that is set wins. A cell with
            // both a command and a value list shows the drop-right arrow. A dialog editor shows
            // "...", other editors a drop-down arrow.
            if (index == 0) {
                if (this.Command != null) {
                    ValleLia.Forms.ControlPaint.DrawDropRightCellButton(graphics, bounds, state);
                } else if (this.ValueEditor != null) {
                    if (this.ValueEditor.IsDialog) {
                        ValleLia.Forms.ControlPaint.DrawCellButton(graphics, bounds, "...", state);
                    } else {
                        ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
                    }
                } else if (this.ValueList != null) {
                    ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
                } else if (this.IsHyperLinkDisplay) {
                    ValleLia.Forms.ControlPaint.DrawDropLeftCellButton(graphics, bounds, state);
                }
            }
        }

        /// <summary>
        /// This class's ID passes through to the base field, so base.Clone copies it and the copy
        /// here sets the same field. CategoryID reads the base field.
        /// </summary>
        public override object Clone() {
            object clone = base.Clone();
            PropertyDataGridViewTextValueCell cell = clone as PropertyDataGridViewTextValueCell;
            if (cell != null) {
                cell.value = this.value;
                cell.CellType = this.CellType;
                cell.Format = this.Format;
                // Editor, list and command are shared by reference with the copy.
                cell.ValueEditor = this.ValueEditor;
                cell.ValueList = this.ValueList;
                cell.Command = this.Command;
                cell.ID = this.ID;
            }
            return clone;
        }
    }

    /// <summary>
    /// Point value edited through a drop-down point form and stored as the text that
    /// ValleLia.Math.Point gives for it.
    /// </summary>
    public class PropertyDataGridViewPointValueCell : PropertyDataGridViewValueCell {
        private string value;

        /// <summary>
        /// Writes the field directly, so text from the form is stored as given, without the parsing
        /// and Round(2) of the Value setter. The event fires only on a change.
        /// </summary>
        public void ValueEditor_ValueChanged(string value) {
            if (this.value != value) {
                this.value = value;
                this.ChangedValue();
            }
        }

        /// <summary>
        /// buttonNo is not read, so the button and, through ButtonIndexOnValue, the value area both
        /// open the form. The form is anchored to the cell's screen rectangle, allows an empty
        /// point, starts from the current text and reports back through ValueEditor_ValueChanged.
        /// </summary>
        public override void StartEditValue(int buttonNo) {
            ValleLia.Forms.Controls.DropDownFormPoint form = new ValleLia.Forms.Controls.DropDownFormPoint();
            form.EnabledEmpty = true;
            Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
            string value = this.value;
            form.SetCellData(valueAndButtonsBoundsOnScreen, value, new ValleLia.Forms.ValueChangedEventHandler(this.ValueEditor_ValueChanged));
            form.Show(base.DataGridView);
        }

        public override int ButtonCount {
            get {
                return 1;
            }
        }

        /// <summary>
        /// Maps hover and clicks on the value area to button 0, so the drop-down button lights up
        /// and opens from anywhere in the cell.
        /// </summary>
        public override int ButtonIndexOnValue {
            get {
                return 0;
            }
        }

        public override string Value {
            get {
                return this.value;
            }
            set {
                // Non-empty text is parsed, passed through Round(2) and stored in Point's ToString
                // form. Null or empty is stored unchanged.
                if (!string.IsNullOrEmpty(value)) {
                    ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
                    point.Round(2);
                    this.value = point.ToString();
                } else {
                    this.value = value;
                }
            }
        }

        public override string DisplayText {
            get {
                string str;
                // Reparsed on each read, so the shown text follows Point.ToString. An empty value
                // yields an empty string.
                if (!string.IsNullOrEmpty(this.value)) {
                    ValleLia.Math.Point point = ValleLia.Math.Point.Parse(this.value);
                    str = point.ToString();
                } else {
                    str = string.Empty;
                }
                return str;
            }
        }

        protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font) {
            // An empty value leaves only the background.
            if (string.IsNullOrEmpty(this.value)) {
                ValleLia.Forms.ControlPaint.FillRectangle(graphics, bounds, backColor);
            } else {
                ValleLia.Math.Point point = ValleLia.Math.Point.Parse(this.value);
                ValleLia.Forms.ControlPaint.DrawTextItem(graphics, point.ToString(), font, bounds, foreColor, backColor);
            }
        }

        protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, Forms.ButtonState state) {
            ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
        }

        public override object Clone() {
            object clone = base.Clone();
            PropertyDataGridViewPointValueCell cell = clone as PropertyDataGridViewPointValueCell;
            if (cell != null) {
                cell.value = this.value;
            }
            return clone;
        }
    }

    /// <summary>
    /// Works like the point cell above, except that assignment keeps the parsed point without Round
    /// and the form does not get EnabledEmpty set.
    /// </summary>
    public class PropertyDataGridViewPointNoRoundValueCell : PropertyDataGridViewValueCell {
        private string value;

        public void ValueEditor_ValueChanged(string value) {
            if (this.value != value) {
                this.value = value;
                this.ChangedValue();
            }
        }

        /// <summary>
        /// buttonNo is not read, and EnabledEmpty is left at the form's own setting.
        /// </summary>
        public override void StartEditValue(int buttonNo) {
            ValleLia.Forms.Controls.DropDownFormPoint form = new ValleLia.Forms.Controls.DropDownFormPoint();
            Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
            string value = this.value;
            form.SetCellData(valueAndButtonsBoundsOnScreen, value, new ValleLia.Forms.ValueChangedEventHandler(this.ValueEditor_ValueChanged));
            form.Show(base.DataGridView);
        }

        public override int ButtonCount {
            get {
                return 1;
            }
        }

        public override int ButtonIndexOnValue {
            get {
                return 0;
            }
        }

        public override string Value {
            get {
                return this.value;
            }
            set {
                // Non-empty text is reformatted through Point.Parse and ToString, without
                // rounding.
                if (!string.IsNullOrEmpty(value)) {
                    ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
                    this.value = point.ToString();
                } else {
                    this.value = value;
                }
            }
        }

        public override string DisplayText {
            get {
                string str;
                if (!string.IsNullOrEmpty(this.value)) {
                    ValleLia.Math.Point point = ValleLia.Math.Point.Parse(this.value);
                    str = point.ToString();
                } else {
                    str = string.Empty;
                }
                return str;
            }
        }

        protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font) {
            // An empty value fills the background only.
            if (string.IsNullOrEmpty(this.value)) {
                ValleLia.Forms.ControlPaint.FillRectangle(graphics, bounds, backColor);
            } else {
                ValleLia.Math.Point point = ValleLia.Math.Point.Parse(this.value);
                ValleLia.Forms.ControlPaint.DrawTextItem(graphics, point.ToString(), font, bounds, foreColor, backColor);
            }
        }

        protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, Forms.ButtonState state) {
            ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
        }

        public override object Clone() {
            object clone = base.Clone();
            PropertyDataGridViewPointNoRoundValueCell cell = clone as PropertyDataGridViewPointNoRoundValueCell;
            if (cell != null) {
                cell.value = this.value;
            }
            return clone;
        }
    }
}
