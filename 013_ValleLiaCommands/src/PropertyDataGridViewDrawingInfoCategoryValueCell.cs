/*
 * Shows which target a drawing-info change applies to and lets the user pick another target from a
 * drop-down. Paint looks up the display name of DrawingInfoTarget in ValueList, draws it on the
 * left, and draws a drop-down glyph in a strip at the right. OnClick opens a DropDownFormListBox
 * over the cell, filled from ValueList with the current value preselected. The Selected handler
 * turns the chosen entry's Value string back into the enum and passes it to SetDrawingInfoTarget,
 * which updates the field and forwards the change to Command. ValueList must be set before
 * painting or clicking, and Command must be set before a different value is chosen.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Entities.Drawing.DocumentSettings;
using ValleLia.Entities.Facility;

using System.Drawing;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands
{
  public class PropertyDataGridViewDrawingInfoCategoryValueCell : PropertyDataGridViewCategoryValueCell
  {
    #region Public Fields

    /// <summary>
    /// Current target; it is matched against ValueList entries by its ToString name.
    /// </summary>
    public DrawingInfoTargets DrawingInfoTarget;

    /// <summary>
    /// Name/value pairs used both for the displayed name and for the drop-down items.
    /// </summary>
    public ValueList ValueList = null;

    /// <summary>
    /// Receives each changed target through SetDrawingInfoTarget.
    /// </summary>
    public PropertyCommand Command = null;

    #endregion Public Fields

    #region Constructors

    public PropertyDataGridViewDrawingInfoCategoryValueCell()
    {
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Replaces the base empty text with a fixed description.
    /// </summary>
    public override string Explanation
    {
      get { return "図面情報を変更した場合に、対象となるレイアウトを選択します。";}
    }

    #endregion Public Properties

    #region Protected Methods
    protected override void Paint(
      Graphics graphics,
      Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
      DataGridViewElementStates cellState,
      object value,
      object formattedValue, string errorText,
      DataGridViewCellStyle cellStyle,
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
      DataGridViewPaintParts paintParts)
    {
      graphics.FillRectangle(System.Drawing.SystemBrushes.Control, cellBounds);

      string displayText = ValueList.get_NameOfValue(DrawingInfoTarget.ToString());

      // A 1-pixel margin, a 22-pixel icon strip and an 11-pixel icon, all scaled to the device
      // DPI.
      int margin = Application.DpiHelper.ToDevice(1);
      int area = Application.DpiHelper.ToDevice(22);
      int width = Application.DpiHelper.ToDevice(11);

      Rectangle rect = cellBounds;

      rect.X += margin;
      // Text area at 100% scaling: a cell at X 0 with Width 100 gives X 1 and Width 77, which ends
      // before the strip that starts at 78.
      rect.Width -= area + margin;

      int x = cellBounds.Right - area;

      Point point = new Point(x, cellBounds.Top);
      // Centers the 11-pixel icon in the strip: (22-11+1)/2 = 6 across, and for a 20-pixel-high
      // cell (20+1-11)/2 = 5 down.
      point.Offset((area - width + 1) / 2, (cellBounds.Height + (1 - width)) / 2);

      Color color = cellStyle.ForeColor;

      ValleLia.Forms.ControlPaint.DrawDropDownIcon(graphics, color, point.X, point.Y);

      // When the cell is too narrow to leave room beside the icon, the text is skipped.
      if (rect.Width > 0)
      {
        Color color2 = cellStyle.ForeColor;

        ValleLia.Forms.ControlPaint.DrawTextItem(graphics, displayText, cellStyle.Font, rect, color2);
      }

      GC.KeepAlive(this);
    }

    protected override void OnClick(DataGridViewCellEventArgs e)
    {
      DataGridView dataGridView = this.DataGridView;

      Point mousePos = Control.MousePosition;

      Point point = dataGridView.PointToClient(mousePos);
      var rect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

      // Clicks within 6 pixels of the left edge do not open the list.
      if (point.X - rect.Left < 6)
      {
        GC.KeepAlive(this);
        return;
      }

      // The cell rectangle is shrunk by one pixel and converted to screen coordinates, because
      // CalcBounds positions the list from it.
      rect.Width -= 1;
      rect.Height -= 1;
      rect = this.DataGridView.RectangleToScreen(rect);

      DropDownFormListBox dropDownListBox = new DropDownFormListBox();
      dropDownListBox.SetDropDownItems(this.ValueList);
      ValueList valueList = this.ValueList;
      // Preselects the entry whose value matches the current target's name.
      dropDownListBox.SelectedIndex = valueList.get_IndexOfValue(this.DrawingInfoTarget.ToString());

      dropDownListBox.CalcBounds(rect);

      // The handler is attached before Show so that the selection is reported back to this cell.
      dropDownListBox.Selected +=
        new SelectedIndexEventHandler(DropDownListBox_Selected);

      dropDownListBox.Show(this.DataGridView);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// An empty override, so a double-click here no longer triggers the base class's collapse
    /// toggle.
    /// </summary>
    protected override void OnDoubleClick(DataGridViewCellEventArgs e)
    {
    }

    public override object Clone()
    {
      // Copies the target, the list and the command so that a clone displays and reports the same
      // way.
      object obj = base.Clone();
      PropertyDataGridViewDrawingInfoCategoryValueCell cell = obj as PropertyDataGridViewDrawingInfoCategoryValueCell;

      if (cell != null)
      {
        cell.DrawingInfoTarget = this.DrawingInfoTarget;
        cell.ValueList = this.ValueList;
        cell.Command = this.Command;
      }

      return obj;
    }

    #endregion Protected Methods

    #region Public Methods

    public void SetDrawingInfoTarget(DrawingInfoTargets drawingInfoTarget)
    {
      // Choosing the current target again does not call the command.
      if (this.DrawingInfoTarget != drawingInfoTarget)
      {
        this.DrawingInfoTarget = drawingInfoTarget;

        this.Command.SetDrawingInfoTarget(drawingInfoTarget);
      }
      GC.KeepAlive(this);
    }

    #endregion Public Methods

    #region Event Handlers

    private void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
    {
      // A negative index (no selection) or an index past the end of ValueList is ignored.
      if(e.Index >= 0)
      {
        int count = ValueList.Count;

        if (e.Index < count)
        {
          ValueList valueList = ValueList;
          // Converts the entry's Value string to the enum with StringConvert.ToEnum.
          SetDrawingInfoTarget(StringConvert.ToEnum<DrawingInfoTargets>(valueList[e.Index].Value));
        }
      }
      GC.KeepAlive(this);
    }

    #endregion Event Handlers
  }
}
