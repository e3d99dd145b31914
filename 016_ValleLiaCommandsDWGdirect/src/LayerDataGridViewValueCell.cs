/*
 * Owner-drawn grid cells that show a value, with optional push buttons at the right edge, and turn
 * clicks on those buttons or on the value into an edit action. The base cell paints the cell,
 * hit-tests the pointer and tracks hover and press state in two index fields. When the left button
 * is released over the same target that was pressed, it calls the virtual StartEditValue.
 * Subclasses supply the button count, the value text, the drawing and the edit behaviour, and
 * report edits back through ChangedValue, which raises the grid's cell-value-changed event. The
 * text cell opens the grid's text box, the layer cell a layer drop-down, and the width cell a list
 * drop-down.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ButtonState = ValleLia.Forms.ButtonState;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.DWGdirect
{
  public class LayerDataGridViewValueCell : DataGridViewCell
  {
    /// <summary>
    /// Marks "nothing tracked". It is kept at -2 so it stays distinct from -1, which
    /// ButtonIndexOnValue returns for a value area that has no button of its own.
    /// </summary>
    private const int UNDEFINED = -2;

    /// <summary>
    /// Index of the target pressed with the left button, or UNDEFINED; it is cleared whenever the
    /// press is cancelled or released.
    /// </summary>
    private int mouseDownButtonIndex;
    /// <summary>
    /// Index of the target under the pointer: a button index, ButtonIndexOnValue when over the
    /// value area, or UNDEFINED.
    /// </summary>
    private int mouseMoveButtonIndex;

    /// <summary>
    /// Carried over to copies made by Clone.
    /// </summary>
    public string ID;

    public LayerDataGridViewValueCell()
    {
      mouseMoveButtonIndex = UNDEFINED;
      mouseDownButtonIndex = UNDEFINED;
    }

    // 使用ボタン数を返す。
    public virtual int ButtonCount
    {
      get
      {
        return 0;
      }
    }

    // ボタンに値を含むときの値のボタン番号
    public virtual int ButtonIndexOnValue
    {
      get
      {
        return -1;
      }
    }

    /// <summary>
    /// Each button is as wide as a vertical scroll bar, so the layout follows the system metrics.
    /// </summary>
    public int ButtonWidth
    {
      get
      {
        return SystemInformation.VerticalScrollBarWidth;
      }
    }

    /// <summary>
    /// The base value is always empty and ignores assignment; the subclasses below keep real
    /// storage.
    /// </summary>
    public virtual string Value
    {
      get
      {
        return string.Empty;
      }
      set
      {
      }
    }

    /// <summary>
    /// Paints in one of three modes. A read-only cell shows its value greyed across the whole cell.
    /// A selected cell in a grid with exactly one selected row shows its value plus its buttons.
    /// Any other cell shows its value across the whole cell. Grid lines are drawn last in every
    /// mode.
    /// </summary>
    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
      LayerDataGrid dataGrid;

      int selectedRowCount;

      dataGrid = this.DataGridView as LayerDataGrid;

      // Stays 0 when the grid is not a LayerDataGrid, so buttons are never drawn in that case.
      selectedRowCount = 0;
      if (dataGrid != null)
      {
        selectedRowCount = dataGrid.SelectedRows.Count;
      }

      if ((cellState & DataGridViewElementStates.ReadOnly) != 0)
      {
        Rectangle valueBounds = cellBounds;

        // One pixel is kept back on the right and bottom for the grid lines drawn at the end.
        valueBounds.Width -= 1;
        valueBounds.Height -= 1;
        if (valueBounds.Width > 0 && valueBounds.Height > 0)
        {
          Color backColor;
          Color foreColor;

          backColor = cellStyle.BackColor;

          foreColor = SystemColors.GrayText;

          this.DrawValue(
            graphics,
            valueBounds,
            foreColor,
            backColor,
            cellStyle.Font
          );
        }
      }
      else if (selectedRowCount == 1 && (cellState & DataGridViewElementStates.Selected) != 0)
      {
        Rectangle valueBounds;
        Rectangle buttonBounds;

        int count;

        valueBounds = GetValueBounds(cellBounds);
        if (valueBounds.Width > 0 && valueBounds.Height > 0)
        {
          Color backColor;
          Color foreColor;

          backColor = cellStyle.BackColor;
          foreColor = cellStyle.ForeColor;

          this.DrawValue(
            graphics,
            valueBounds,
            foreColor,
            backColor,
            cellStyle.Font
          );
        }

        buttonBounds = GetButtonsBounds(cellBounds);
        // Only the first button's rectangle is built; the loop shifts it right by one button width
        // per step.
        buttonBounds.Width = this.ButtonWidth;

        count = this.ButtonCount;
        for (int index=0; index<count; ++index)
        {
          // In a narrow cell, buttons that would start past the right edge are not drawn.
          if (buttonBounds.Left >= cellBounds.Right)
            break;

          ButtonState state;

          state = ButtonState.Normal;

          // With no press in progress, a hovered button looks hot. A pressed button looks pressed
          // only while the pointer is still over it.
          if(mouseDownButtonIndex == UNDEFINED)
          {
            if (mouseMoveButtonIndex == index)
              state = ButtonState.Hot;
          }
          else if (mouseDownButtonIndex == index)
          {
            if (mouseMoveButtonIndex == index)
              state = ButtonState.Pressed;
            else
              state = ButtonState.Hot;
          }

          Color backColor;
          Color foreColor;

          backColor = cellStyle.BackColor;
          foreColor = cellStyle.ForeColor;

          this.DrawButton(
            graphics,
            buttonBounds,
            foreColor,
            backColor,
            cellStyle.Font,
            index,
            state
          );

          buttonBounds.X += buttonBounds.Width;
        }
      }
      else
      {
        Rectangle valueBounds = cellBounds;

        valueBounds.Width -= 1;
        valueBounds.Height -= 1;
        if (valueBounds.Width > 0 && valueBounds.Height > 0)
        {
          Color backColor;
          Color foreColor;

          backColor = cellStyle.BackColor;
          foreColor = cellStyle.ForeColor;

          this.DrawValue(
            graphics,
            valueBounds,
            foreColor,
            backColor,
            cellStyle.Font
          );
        }
      }
      {
        // Draws the bottom and right grid lines inside the cell, on the pixels the value area left
        // free.
        int x0 = cellBounds.Left;
        int x1 = cellBounds.Right - 1;

        int y0 = cellBounds.Top;
        int y1 = cellBounds.Bottom - 1;

        graphics.DrawLine(SystemPens.Control, x0, y1, x1, y1);
        graphics.DrawLine(SystemPens.Control, x1, y0, x1, y1);
      }
    }

    /// <summary>
    /// Records a press only when the left button alone is held; any other button cancels a pending
    /// press. The pressed target is whatever OnMouseMove last found under the pointer, so a press
    /// outside both the value and the buttons stores UNDEFINED.
    /// </summary>
    protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Left) != 0)
      {
        if (Control.MouseButtons == MouseButtons.Left)
        {
          mouseDownButtonIndex = mouseMoveButtonIndex;

          Rectangle buttonBounds = this.GetButtonsBounds();

          // Repaints the buttons area so the pressed look shows at once.
          this.DataGridView.Invalidate(buttonBounds);
        }
      }
      else if (mouseDownButtonIndex != UNDEFINED)
      {
        mouseDownButtonIndex = UNDEFINED;

        Rectangle buttonBounds = this.GetButtonsBounds();

        this.DataGridView.Invalidate(buttonBounds);
      }
    }

    /// <summary>
    /// Fires an edit only when the release is over the same target that was pressed, comes from the
    /// left button with no buttons still held, and happens on a selected, editable cell. Example:
    /// in a text cell (no buttons, ButtonIndexOnValue -1), pressing and releasing over the value
    /// gives -1 on both sides, so StartEditValue(-1) runs.
    /// </summary>
    protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
    {
      int buttonIndex = mouseDownButtonIndex;

      if (buttonIndex != UNDEFINED)
      {
        // The press is cleared before any check, so an early return still ends it.
        mouseDownButtonIndex = UNDEFINED;

        if (this.ButtonCount > 0)
        {
          Rectangle buttonBounds = this.GetButtonsBounds();
          this.DataGridView.Invalidate(buttonBounds);
        }

        if (buttonIndex == mouseMoveButtonIndex)
        {
          if ((e.Button & MouseButtons.Left) == 0)
            return;

          if (Control.MouseButtons != MouseButtons.None)
            return;

          if (this.Selected && !this.ReadOnly)
          {
            LayerDataGrid dataGrid = this.DataGridView as LayerDataGrid;

            if (dataGrid != null)
            {
              // The grid's selected-row handling runs before the edit starts.
              dataGrid.DisplaySelectedRow();
            }

            this.StartEditValue(buttonIndex);
          }
        }
      }
    }

    /// <summary>
    /// Hit-tests the pointer and updates the hover index. It cancels a press once the pointer
    /// leaves the pressed target or the left button is no longer the only one held.
    /// </summary>
    protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
    {
      int moveButtonIndex = UNDEFINED;

      Rectangle valueBounds = this.GetValueBounds();
      // e.X and e.Y are relative to the cell, and the value area starts at the cell's display
      // origin, so adding that origin gives grid coordinates. Example: a cell at (100, 40) with
      // the pointer at (5, 3) tests the point (105, 43).
      Point point = valueBounds.Location;
      point.X = e.X + point.X;
      point.Y = e.Y + point.Y;

      if (valueBounds.Contains(point))
      {
        // Over the value, the target is ButtonIndexOnValue: 0 in the width cell, so its value acts
        // as its button, and -1 in the other cells.
        moveButtonIndex = this.ButtonIndexOnValue;
      }
      else
      {
        Rectangle buttonBounds = this.GetButtonsBounds();
        buttonBounds.Width = this.ButtonWidth;

        int buttonCount = this.ButtonCount;

        // Walks the buttons left to right, one ButtonWidth apart; a point past all of them keeps
        // UNDEFINED.
        for (int i = 0; i < buttonCount; ++i)
        {
          if (buttonBounds.Contains(point))
          {
            moveButtonIndex = i;
            break;
          }

          buttonBounds.X += buttonBounds.Width;
        }
      }

      if (moveButtonIndex != mouseMoveButtonIndex)
      {
        mouseMoveButtonIndex = moveButtonIndex;

        // Buttons are only drawn for selected cells, so unselected or read-only cells skip the
        // repaint.
        if (this.Selected && !this.ReadOnly)
        {
          Rectangle buttonBounds = this.GetButtonsBounds();
          this.DataGridView.Invalidate(buttonBounds);
        }
      }

      if (mouseDownButtonIndex != UNDEFINED)
      {
        if (Control.MouseButtons != MouseButtons.Left)
        {
          mouseDownButtonIndex = UNDEFINED;

          Rectangle buttonBounds = this.GetButtonsBounds();

          this.DataGridView.Invalidate(buttonBounds);
        }
        else
        {
          // Dragging off the pressed target drops the press, so returning to it and releasing does
          // not fire the edit.
          if (mouseMoveButtonIndex != mouseDownButtonIndex)
          {
            mouseDownButtonIndex = UNDEFINED;

            Rectangle buttonBounds = this.GetButtonsBounds();

            this.DataGridView.Invalidate(buttonBounds);
          }
        }
      }
    }

    /// <summary>
    /// Clears hover and press together, so a later release cannot start an edit; nothing happens
    /// when no hover was tracked.
    /// </summary>
    protected override void OnMouseLeave(int rowIndex)
    {
      if (mouseMoveButtonIndex != UNDEFINED)
      {
        mouseMoveButtonIndex = UNDEFINED;
        mouseDownButtonIndex = UNDEFINED;

        Rectangle buttonBounds = this.GetButtonsBounds();
        this.DataGridView.Invalidate(buttonBounds);
      }
    }

    /// <summary>
    /// Drawing hooks for subclasses; the base cell draws neither its value nor its buttons.
    /// </summary>
    protected virtual void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
    {
    }

    protected virtual void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
    {
    }

    /// <summary>
    /// Raises the grid's cell-value-changed event for this cell's column and row.
    /// </summary>
    protected void ChangedValue()
    {
      this.RaiseCellValueChanged(new DataGridViewCellEventArgs(this.ColumnIndex, this.RowIndex));
    }

    /// <summary>
    /// Hands the cell to the grid's text box when the grid is a LayerDataGrid; otherwise it does
    /// nothing.
    /// </summary>
    protected void ShowTextBox()
    {
      LayerDataGrid dataGrid = this.DataGridView as LayerDataGrid;

      if (dataGrid != null)
      {
        dataGrid.ShowTextBox(this);
      }
    }

    /// <summary>
    /// The value area is the cell minus the grid-line pixel and all buttons, clamped at zero width.
    /// Example: a cell 81 wide with one 17-pixel button leaves 80 - 17 = 63.
    /// </summary>
    public Rectangle GetValueBounds(Rectangle cellBounds)
    {
      cellBounds.Width -= 1;
      cellBounds.Height -= 1;

      int buttonWidth = this.ButtonCount * this.ButtonWidth;

      cellBounds.Width -= buttonWidth;
      if (cellBounds.Width < 0)
      {
        cellBounds.Width = 0;
      }

      return cellBounds;
    }

    /// <summary>
    /// Works from the cell's display rectangle in grid coordinates.
    /// </summary>
    public Rectangle GetValueBounds()
    {
      Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);

      Rectangle valueBounds = this.GetValueBounds(cellBounds);

      return valueBounds;
    }

    /// <summary>
    /// Places the buttons flush with the right edge of the trimmed cell and clips them to it.
    /// Because overRight equals -X, the clipped width is the cell's right minus X. Example: a cell
    /// at X 100 and 10 wide has right 109 after the trim; a 17-pixel button start is clamped from
    /// 92 to 100, giving a width of 109 - 100 = 9.
    /// </summary>
    public Rectangle GetButtonsBounds(Rectangle cellBounds)
    {
      cellBounds.Width -= 1;
      cellBounds.Height -= 1;

      Rectangle buttonBounds = cellBounds;
      buttonBounds.Width = this.ButtonCount * this.ButtonWidth;

      buttonBounds.X = cellBounds.Right - buttonBounds.Width;
      if (buttonBounds.X < cellBounds.X)
      {
        buttonBounds.X = cellBounds.X;
      }

      if (buttonBounds.Right > cellBounds.Right)
      {
        int overRight = buttonBounds.Width - buttonBounds.Right;
        buttonBounds.Width = cellBounds.Right + overRight;
      }

      // Covers cells whose width is zero or less after the one-pixel trim.
      if (buttonBounds.Width < 0)
      {
        buttonBounds.Width = 0;
      }

      return buttonBounds;
    }

    public Rectangle GetButtonsBounds()
    {
      Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);

      Rectangle buttonBounds = this.GetButtonsBounds(cellBounds);

      return buttonBounds;
    }

    /// <summary>
    /// Returns the whole cell, less the grid-line pixel, in screen coordinates; the drop-downs are
    /// positioned from it.
    /// </summary>
    public Rectangle GetValueAndButtonsBoundsOnScreen()
    {
      Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);

      cellBounds.Width -= 1;
      cellBounds.Height -= 1;

      Rectangle screenBounds = this.DataGridView.RectangleToScreen(cellBounds);

      return screenBounds;
    }

    public Rectangle GetValueBoundsOnScreen()
    {
      Rectangle valueBounds = this.GetValueBounds();

      Rectangle screenBounds = this.DataGridView.RectangleToScreen(valueBounds);

      return screenBounds;
    }

    /// <summary>
    /// Centres one text line vertically in the value area with scroll = (height - fontHeight + 1) /
    /// 2. Example: a height of 21 with a 13-pixel font gives (21 - 12) / 2 = 4, so Y moves down 4
    /// and the height becomes 17; a 2-pixel left inset is added.
    /// </summary>
    public Rectangle GetTextBoxBounds()
    {
      int scroll;
      int margin;

      Rectangle bounds = this.GetValueBounds();

      margin = 1 - this.DataGridView.Font.Height;
      scroll = (bounds.Height + margin) / 2;

      bounds.X += 2;
      bounds.Y += scroll;
      bounds.Width -= 2;
      bounds.Height -= scroll;

      return bounds;
    }

    /// <summary>
    /// Equal values are skipped; otherwise the value is stored and the change event is raised.
    /// </summary>
    public void ChangeValue(string value)
    {
      if (this.Value == value)
        return;

      this.Value = value;
      this.ChangedValue();
    }

    /// <summary>
    /// No-op hook; the mouse path here only calls the int overload.
    /// </summary>
    public virtual void StartEditValue(string value)
    {
    }

    /// <summary>
    /// Called by OnMouseUp with the released target index, which is -1 for a value area without a
    /// button.
    /// </summary>
    public virtual void StartEditValue(int buttonNo)
    {
    }

    /// <summary>
    /// Copies ID onto the copy made by base.Clone; the type check lets subclass copies pass
    /// through.
    /// </summary>
    public override object Clone()
    {
      object cell = base.Clone();
      LayerDataGridViewValueCell cellValue = cell as LayerDataGridViewValueCell;
      if (cellValue != null)
      {
        cellValue.ID = this.ID;
      }
      return cell;
    }
  }

  /// <summary>
  /// A text cell with no buttons, so a click on its value yields index -1 and opens the text box.
  /// </summary>
  public class LayerDataGridViewTextValueCell : LayerDataGridViewValueCell
  {
    private string value;

    public LayerDataGridViewTextValueCell()
      : base()
    {
    }

    // 使用ボタン数を返す。
    public override int ButtonCount
    {
      get
      {
        return 0;
      }
    }

    // ボタンに値を含むときの値のボタン番号
    public override int ButtonIndexOnValue
    {
      get
      {
        return -1;
      }
    }

    public override string Value
    {
      get
      {
        return this.value;
      }
      set
      {
        this.value = value;
      }
    }


    /// <summary>
    /// Draws the stored text. DrawButton is never reached from Paint, because ButtonCount is 0.
    /// </summary>
    protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
    {
      ControlPaint.DrawTextItem(graphics, this.value, font, bounds, foreColor, backColor);
    }

    protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
    {
      ControlPaint.DrawComboButton(graphics, bounds, state);
    }

    /// <summary>
    /// Stores text coming from the editor and raises the change event only when it differs.
    /// </summary>
    public void ValueEditer_ValueChanged(string value)
    {
      if (this.value != value)
      {
        this.value = value;

        this.ChangedValue();
      }
    }

    /// <summary>
    /// Every index, including -1 from a click on the value, opens the grid's text box.
    /// </summary>
    public override void StartEditValue(int buttonNo)
    {
      this.ShowTextBox();
    }


    /// <summary>
    /// Copies the stored text onto the copy.
    /// </summary>
    public override object Clone()
    {
      object cell = base.Clone();
      LayerDataGridViewTextValueCell cellValue = cell as LayerDataGridViewTextValueCell;
      if (cellValue != null)
      {
        cellValue.value = this.value;
      }
      return cell;
    }
  }

  /// <summary>
  /// A layer-name cell with one drop-down button; its value area is not a button.
  /// </summary>
  public class LayerDataGridViewLayerValueCell : LayerDataGridViewValueCell
  {
    private string layerName;
    /// <summary>
    /// Its values are extra names listed in the drop-down after the layers and folders; the keys
    /// are not read here.
    /// </summary>
    private Dictionary<string, string> importLayerNames;

    public Layers Layers;
    public Colors Colors;
    public LayerComparer Comparer;

    public LayerDataGridViewLayerValueCell()
      : base()
    {
      importLayerNames = new Dictionary<string, string>();
    }

    // 使用ボタン数を返す。
    public override int ButtonCount
    {
      get
      {
        return 1;
      }
    }

    // ボタンに値を含むときの値のボタン番号
    public override int ButtonIndexOnValue
    {
      get
      {
        return -1;
      }
    }

    public override string Value
    {
      get
      {
        return this.layerName;
      }
      set
      {
        this.layerName = value;
      }
    }

    public virtual Dictionary<string, string> ImportLayerNames
    {
      get
      {
        return this.importLayerNames;
      }
      set
      {
        this.importLayerNames = value;
      }
    }

    protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
    {
      ControlPaint.DrawTextItem(graphics, this.layerName, font, bounds, foreColor, backColor);
    }

    protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
    {
      ControlPaint.DrawComboButton(graphics, bounds, state);
    }

    /// <summary>
    /// Handles the drop-down's choice. Empty choices are ignored. Picking the name already shown,
    /// when it matches an existing layer, swaps in that layer's stored Name; any other pick is
    /// stored as given. The change event is raised on every non-empty pick, even when the name is
    /// unchanged.
    /// </summary>
    protected void ValueChangedFromDropDownLayer(string value)
    {
      if (string.IsNullOrEmpty(value))
        return;

      Layer layer;

      layer = this.Layers.FindLayer(value);
      if (layer == null)
      {
        this.layerName = value;
      }
      else if (this.layerName != value)
      {
        this.layerName = value;
      }
      else
      {
        this.layerName = layer.Name;
      }

      this.ChangedValue();
    }

    /// <summary>
    /// Button 0 opens the layer drop-down; any other index, such as -1 from a click on the value
    /// area, opens the text box instead.
    /// </summary>
    public override void StartEditValue(int buttonNo)
    {
      if (buttonNo != 0)
      {
        this.ShowTextBox();
        return;
      }

      DropDownFormLayer ddfl = new DropDownFormLayer();
      {
        List<LayerTreeView.Item> nodes = new List<LayerTreeView.Item>();
        // Layers are copied into a list so they can be sorted by Comparer without touching the
        // collection; they stay unsorted when Comparer is null.
        List<Layer> files = new List<Layer>();

        foreach (Layer layer in this.Layers.LayerCollection)
        {
          files.Add(layer);
        }

        if (this.Comparer != null)
        {
          files.Sort(this.Comparer);
        }

        foreach (Layer layer in files)
        {
          LayerTreeView.Item item = new LayerTreeView.Item();
          {
            item.Name = layer.Name;

            short colorNo;

            colorNo = layer.PenColor;
            // A layer color number of 0 falls back to entry 7 of Colors.
            if (colorNo != 0)
            {
              item.Color = this.Colors[colorNo].Color;
            }
            else
            {
              item.Color = this.Colors[7].Color;
            }
          }
          nodes.Add(item);
        }

        // Folders and then imported names follow the layers, unsorted and without colors.
        foreach (LayerFolder folder in this.Layers.LayerFolderCollection)
        {
          LayerTreeView.Item item = new LayerTreeView.Item();
          {
            item.Name = folder.Name;
          }
          nodes.Add(item);
        }

        // The imported names are copied into an array in dictionary enumeration order.
        Dictionary<string, string>.ValueCollection values = new Dictionary<string, string>.ValueCollection(this.importLayerNames);
        {
          string[] names = new string[values.Count];
          {
            values.CopyTo(names, 0);

            for (int i = 0; i < names.Length; ++i)
            {
              LayerTreeView.Item item = new LayerTreeView.Item();
              {
                item.Name = names[i];
              }
              nodes.Add(item);
            }
          }
        }

        ddfl.SetNodes(nodes, string.Empty);
        {
          // Preselects the layer's stored name when the layer exists, otherwise the raw text, so
          // names not in Layers can still be shown as selected.
          Layer layer = this.Layers.FindLayer(this.layerName);
          if (layer != null)
          {
            ddfl.SelectedNode = layer.Name;
          }
          else
          {
            ddfl.SelectedNode = this.layerName;
          }
        }
      }

      Rectangle bounds = this.GetValueAndButtonsBoundsOnScreen();
      {
        ddfl.CalcBounds(bounds);
      }
      // The drop-down reports its choice through ValueChangedFromDropDownLayer.
      ddfl.Selected += new DropDownFormLayerSelectedEventHandler(ValueChangedFromDropDownLayer);
      ddfl.Show(this.DataGridView);
    }


    /// <summary>
    /// The copy shares Layers, Colors, Comparer and the same importLayerNames dictionary with the
    /// original, so changes to that dictionary through one cell are seen by the other.
    /// </summary>
    public override object Clone()
    {
      object cell = base.Clone();
      LayerDataGridViewLayerValueCell cellValue = cell as LayerDataGridViewLayerValueCell;
      if (cellValue != null)
      {
        cellValue.layerName = this.layerName;

        cellValue.Layers = this.Layers;
        cellValue.Colors = this.Colors;
        cellValue.importLayerNames = this.importLayerNames;
        cellValue.Comparer = this.Comparer;
      }
      return cell;
    }
  }

  /// <summary>
  /// A width cell whose value is itself button 0 (ButtonIndexOnValue 0), so clicking either the
  /// value or the button opens the list.
  /// </summary>
  public class LayerDataGridViewWidthValueCell : LayerDataGridViewValueCell
  {
    /// <summary>
    /// The width number; -1 means no value and is painted as bare background. A new cell starts at
    /// 0.
    /// </summary>
    private short widthNo;

    public Widths Widths;

    public LayerDataGridViewWidthValueCell()
      : base()
    {
    }

    // 使用ボタン数を返す。
    public override int ButtonCount
    {
      get
      {
        return 1;
      }
    }

    // ボタンに値を含むときの値のボタン番号
    public override int ButtonIndexOnValue
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// A negative number reads as an empty string. Setting null or empty stores -1; any other text
    /// is parsed by StringConvert.ToInt16.
    /// </summary>
    public override string Value
    {
      get
      {
        short value = this.widthNo;

        if (value < 0)
          return string.Empty;

        return value.ToString();
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          widthNo = -1;
        }
        else
        {
          widthNo = StringConvert.ToInt16(value);
        }
      }
    }

    /// <summary>
    /// A non-negative number is drawn through DrawWidthItem from Widths; otherwise only the
    /// background is filled.
    /// </summary>
    protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
    {
      short value = this.widthNo;

      if (value >= 0)
      {
        ControlPaint.DrawWidthItem(
          graphics,
          this.Widths,
          value,
          0,
          font,
          bounds,
          foreColor,
          backColor
        );
      }
      else
      {
        ControlPaint.FillRectangle(
          graphics,
          bounds,
          backColor
        );
      }
    }

    protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
    {
      ControlPaint.DrawComboButton(graphics, bounds, state);
    }

    /// <summary>
    /// Ignores negative indexes and those above Widths.Count. A different index is narrowed to
    /// short, stored, and reported through the change event.
    /// </summary>
    protected void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
    {
      int index = e.Index;

      if (index < 0)
        return;

      if(index > this.Widths.Count)
        return;

      if (this.widthNo != index)
      {
        this.widthNo = (short)index;

        this.ChangedValue();
      }
    }

    /// <summary>
    /// Only index 0 opens the list, and the value area maps to 0 as well. The current widthNo is
    /// preselected, which is -1 when the cell is empty.
    /// </summary>
    public override void StartEditValue(int buttonNo)
    {
      if (buttonNo != 0)
        return;
      {
        DropDownFormListBox dlb = new DropDownFormListBox();
        {
          dlb.SetDropDownItems(this.Widths, 0);
          dlb.SelectedIndex = this.widthNo;
        }

        Rectangle bounds = this.GetValueAndButtonsBoundsOnScreen();
        {
          dlb.CalcBounds(bounds);
        }
        dlb.Selected += new SelectedIndexEventHandler(DropDownListBox_Selected);
        dlb.Show(this.DataGridView);
      }
    }

    /// <summary>
    /// Copies widthNo and shares the same Widths with the original.
    /// </summary>
    public override object Clone()
    {
      object cell = base.Clone();
      LayerDataGridViewWidthValueCell cellValue = cell as LayerDataGridViewWidthValueCell;
      if (cellValue != null)
      {
        cellValue.widthNo = this.widthNo;

        cellValue.Widths = this.Widths;
      }
      return cell;
    }
  }
}
