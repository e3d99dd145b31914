/*
 * Supplies DataGridView pieces. The main one is a text cell that, when it is the only selected
 * editable cell, draws a combo or browse button and raises DropDown when that button is clicked.
 * Alongside it are a column that accepts only that cell type and supplies the button width, a cell
 * that paints a Color value, and two event argument classes. The combo cell keeps its button look
 * in buttonState and an active press in buttonClicking. OnMouseDown starts a press, OnMouseMove
 * switches between Hot, Pressed and Normal, OnMouseUp raises DropDown and ends the press, and
 * OnMouseLeave resets both. Its Paint draws the background, lets DrawItem handlers draw the value,
 * adds the button, and draws the border last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls;




public class
   DataGridViewCustomComboBoxCellDesigner
      :
      ControlDesigner
{
   /// <summary>
   /// The override has an empty body and never calls the base method, so the base property
   /// filtering is skipped for components using this designer.
   /// </summary>
   protected override void
      PostFilterProperties(
         System.Collections.IDictionary
            Properties)
   {
   }
}




[Designer(typeof(DataGridViewCustomComboBoxCellDesigner))]
public class DataGridViewCustomComboBoxCell
   : DataGridViewTextBoxCell
{
   /// <summary>
   /// When true, the button is drawn by ControlPaint.DrawButton with a text caption; when false, a
   /// combo button is drawn. Clone copies this setting.
   /// </summary>
   private bool browseButtonStyle;

   /// <summary>
   /// The look Paint uses for the button. The mouse overrides change it and invalidate the cell so
   /// the new look is painted.
   /// </summary>
   private ButtonState buttonState;

   /// <summary>
   /// True from a press in OnMouseDown until OnMouseUp or OnMouseLeave. While it is set, hovering
   /// over the button zone draws Pressed instead of Hot.
   /// </summary>
   private bool buttonClicking;

   [Browsable(true)]
   [Category("DataGridViewCustomComboBoxCell")]
   [Description("クリックされた時に発生します。")]
   public event EventHandler
      DropDown;

   [Browsable(true)]
   [Category("DataGridViewCustomComboBoxCell")]
   [Description("アイテムに描画が必要な時に発生します。")]
   public event DataGridViewCellPaintingEventHandler
      DrawItem;

   internal bool
      ButtonClicking
   {
      get
      {
         return this.buttonClicking;
      }
   }

   public bool
      BrowseButtonStyle
   {
      get
      {
         return this.browseButtonStyle;
      }
      set
      {
         this.browseButtonStyle = value;
      }
   }

   public
      DataGridViewCustomComboBoxCell()
   {
      // If setting the style throws, the finally block disposes the partly built cell before the
      // exception propagates.
      bool succeeded = false;

      try
      {
         System.Drawing.Color
            foreColor =
               System.Drawing
                  .SystemColors
                     .WindowText;

         // The cell's own Style gets explicit window colours, and these take part in the cellStyle
         // that Paint receives.
         this.Style.ForeColor =
            foreColor;

         System.Drawing.Color
            backColor =
               System.Drawing.SystemColors.Window;

         this.Style.BackColor =
            backColor;

         succeeded = true;
      }
      finally
      {
         if (succeeded == false)
         {
            this.Dispose();
         }
      }
   }

   protected void
      raise_DropDown(
         object sender,
         EventArgs e)
   {
      EventHandler handler = this.DropDown;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   protected void
      raise_DrawItem(
         object sender,
         DataGridViewCellPaintingEventArgs e)
   {
      DataGridViewCellPaintingEventHandler handler = this.DrawItem;

      if (handler != null)
      {
         handler(sender, e);
      }
   }

   public override object
      Clone()
   {
      // Only browseButtonStyle is copied here. buttonState and buttonClicking keep their defaults
      // in the clone, so a copied cell never starts out mid-press. If the cast fails, null is
      // returned.
      var clone =
         base.Clone()
            as DataGridViewCustomComboBoxCell;

      if (clone != null)
      {
         clone.browseButtonStyle =
            this.browseButtonStyle;
      }

      return clone;
   }

   protected override void Paint(
      Graphics graphics,
      Rectangle clipBounds,
      Rectangle cellBounds,
      int rowIndex,
      DataGridViewElementStates cellState,
      object value,
      object formattedValue,
      string errorText,
      DataGridViewCellStyle cellStyle,
      DataGridViewAdvancedBorderStyle advancedBorderStyle,
      DataGridViewPaintParts paintParts)
   {
      // This first pass paints every part except the border, with a null value and formatted value
      // so no text is drawn. The real value reaches handlers only through DrawItem.
      base.Paint(
         graphics,
         clipBounds,
         cellBounds,
         rowIndex,
         cellState,
         null,
         null,
         errorText,
         cellStyle,
         advancedBorderStyle,
         paintParts
            & ~DataGridViewPaintParts.Border);

      bool
         selected =
            (cellState
               & DataGridViewElementStates.Selected)
                  != 0;

      System.Drawing.Color
         foreColor =
            System.Drawing.Color.Empty,
         backColor =
            System.Drawing.Color.Empty;

      // backColor is used as the background of the browse button: Control when the grid is
      // disabled, the style's selection colour when selected, and the style's back colour
      // otherwise.
      if (this.DataGridView.Enabled == false)
      {
         foreColor =
            System.Drawing.SystemColors.GrayText;

         backColor =
            System.Drawing.SystemColors.Control;
      }
      else
      if (selected == true)
      {
         foreColor =
            cellStyle.SelectionForeColor;

         backColor =
            cellStyle.SelectionBackColor;
      }
      else
      {
         foreColor =
            cellStyle.ForeColor;

         backColor =
            cellStyle.BackColor;
      }

      // The arguments carry the real value and formatted value together with the original paint
      // parts, so a handler can draw the text. Setting Handled to true suppresses the button
      // below.
      var drawItemEventArgs =
         new DataGridViewCellPaintingEventArgs(
            this.DataGridView,
            graphics,
            clipBounds,
            cellBounds,
            rowIndex,
            this.ColumnIndex,
            cellState,
            value,
            formattedValue,
            errorText,
            cellStyle,
            advancedBorderStyle,
            paintParts);

      // Cells with no width or height skip DrawItem, but the border pass below still runs.
      if (cellBounds.Width > 0
          &&
          cellBounds.Height > 0)
      {
         this.OnDrawItem(drawItemEventArgs);
      }

      int singleSelected;
      // A button appears only when exactly one cell is selected, or exactly one row in full-row
      // mode. In full-row mode, one selected row of five cells gives SelectedCells.Count 5, which
      // is why the row count is checked as well.
      if (this.DataGridView.SelectedCells.Count == 1
          ||
          (this.DataGridView.SelectionMode
             == DataGridViewSelectionMode.FullRowSelect
           &&
           this.DataGridView.SelectedRows.Count == 1))
      {
         singleSelected = 1;
      }
      else
      {
         singleSelected = 0;
      }

      // The button is also left off read-only cells and the new-row placeholder.
      if (selected == true
          &&
          this.ReadOnly == false
          &&
          drawItemEventArgs.Handled == false
          &&
          singleSelected != 0
          &&
          this.OwningRow.IsNewRow == false)
      {
         int width;
         // In a DataGridViewCustomComboBoxColumn the column's width is used. In any other column
         // the cell computes the same Application.DpiHelper.ToDevice(18) value itself.
         var drawButton =
            this.OwningColumn
               as DataGridViewCustomComboBoxColumn;

         if (drawButton != null)
         {
            width =
               drawButton
                  .DropDownButtonWidth;
         }
         else
         {
            width =
               Application
                  .DpiHelper
                  .ToDevice(18);
         }


         if (this.browseButtonStyle == true)
         {
            var rect =
               cellBounds;

            // The button is right-aligned one pixel inside the cell's right edge and is one pixel
            // shorter than the cell. For a cell at X 100 with width 80 and a button width of 18,
            // Right is 180, so the button covers X 161 to 178.
            rect.X =
               rect.Right
                  - width - 1;

            rect.Width =
               width;

            int height =
               rect.Height - 1;

            rect.Height = height;

            ControlPaint.DrawButton(
               graphics,
               rect,
               "..",
               backColor,
               this.buttonState);
         }
         else
         {
            var rect =
               cellBounds;

            rect.X =
               rect.Right
                  - width - 1;

            rect.Width =
               width;

            int height =
               rect.Height - 1;

            rect.Height = height;

            ControlPaint.DrawComboButton(
               graphics,
               rect,
               this.buttonState);
         }
      }

      // The second pass paints only the border, so the border is drawn over the handler's drawing
      // and the button.
      base.Paint(
         graphics,
         clipBounds,
         cellBounds,
         rowIndex,
         cellState,
         null,
         null,
         errorText,
         cellStyle,
         advancedBorderStyle,
         paintParts
            & DataGridViewPaintParts.Border);
   }

   protected override void
      OnMouseDown(
         DataGridViewCellMouseEventArgs e)
   {
      // Only left clicks on data rows can start a press, because header rows report row index -1.
      if (e.RowIndex >= 0
          &&
          e.Button == MouseButtons.Left)
      {
         int singleSelected;
         if (this.DataGridView.SelectedCells.Count == 1
             ||
             (this.DataGridView.SelectionMode
                == DataGridViewSelectionMode.FullRowSelect
              &&
              this.DataGridView.SelectedRows.Count == 1))
         {
            singleSelected = 1;
         }
         else
         {
            singleSelected = 0;
         }

         // The click position inside the cell is not tested here, so a left click anywhere in a
         // selected, editable, singly selected cell starts a press.
         if (this.Selected == true
             &&
             this.ReadOnly == false
             &&
             singleSelected != 0)
         {
            var bounds =
               this.DataGridView
                  .GetCellDisplayRectangle(
                     e.ColumnIndex,
                     e.RowIndex,
                     false);

            this.buttonState =
               ButtonState.Pressed;

            this.buttonClicking =
               true;

            // Making this cell current and invalidating it repaints the cell with the Pressed
            // button.
            this.DataGridView
               .CurrentCell =
               this;

            this.DataGridView
               .InvalidateCell(this);
         }
      }
      else
      {
         GC.KeepAlive(this);
      }
   }

   protected override void
      OnMouseUp(
         DataGridViewCellMouseEventArgs e)
   {
      // This runs only while a press is active, so a release after OnMouseLeave has cleared the
      // press raises nothing.
      if (this.ReadOnly == false
          &&
          this.buttonClicking == true)
      {
         System.Drawing.Rectangle
            rect;

         this.buttonState =
            ButtonState.Normal;

         this.DataGridView
            .InvalidateCell(this);

         rect =
            this.DataGridView
               .GetCellDisplayRectangle(
                  e.ColumnIndex,
                  e.RowIndex,
                  false);

         var origin =
            new System.Drawing.Point(0, 0);

         var screenOrigin =
            this.DataGridView
               .PointToScreen(origin);

         var location =
            rect.Location;

         location.Offset(
            screenOrigin);

         rect.Location =
            location;

         int top =
            rect.Y - 1;

         rect.Y = top;

         rect.Width =
            rect.Width - 1;

         // buttonState is already back to Normal when DropDown is raised, but buttonClicking stays
         // true until the handlers return.
         this.OnDropDown(EventArgs.Empty);

         this.DataGridView
            .InvalidateCell(this);

         this.buttonClicking =
            false;
      }
   }

   protected override void
      OnMouseLeave(
         int rowIndex)
   {
      // Leaving a selected editable data cell cancels any press and resets the button look, so
      // releasing the mouse later does not raise DropDown.
      if (this.ReadOnly == false
          &&
          rowIndex >= 0
          &&
          this.Selected == true)
      {
         this.buttonState =
            ButtonState.Normal;

         this.buttonClicking =
            false;

         this.DataGridView
            .InvalidateCell(this);
      }
   }

   protected override void
      OnMouseMove(
         DataGridViewCellMouseEventArgs e)
   {
      if (this.ReadOnly == false)
      {
         // Header rows, with row index -1, are ignored.
         if (e.RowIndex < 0)
         {
            GC.KeepAlive(this);
            return;
         }

         if (this.Selected == true)
         {
            var column =
               this.OwningColumn
                  as DataGridViewCustomComboBoxColumn;

            var oldButtonState =
               this.buttonState;

            var rect =
               this.DataGridView
                  .GetCellDisplayRectangle(
                     e.ColumnIndex,
                     e.RowIndex,
                     false);

            int cx = 0;

            if (column != null)
            {
               cx = column.DropDownButtonWidth;
            }

            var location_Y =
               e.Location;

            // The zone is the rightmost DropDownButtonWidth pixels of the cell, tested in
            // coordinates relative to the cell. With width 80 and cx 18, X values 63 to 79 count
            // as inside. Outside a DataGridViewCustomComboBoxColumn, cx stays 0 and no X passes
            // both tests.
            if (location_Y.X
                > (rect.Width - cx))
            {
               var location_X =
                  e.Location;

               if (location_X.X
                   < rect.Width)
               {
                  if (this.buttonClicking == true)
                  {
                     this.buttonState =
                        ButtonState.Pressed;
                  }
                  else
                  {
                     this.buttonState =
                        ButtonState.Hot;
                  }
               }
               else
               {
                  this.buttonState =
                     ButtonState.Normal;
               }
            }
            else
            {
               this.buttonState =
                  ButtonState.Normal;
            }

            // The cell is invalidated only when the look changes, which avoids a repaint on every
            // mouse move.
            if (oldButtonState
                != this.buttonState)
            {
               this.DataGridView
                  .InvalidateCell(this);
            }
         }
      }
   }

   protected virtual void
      OnDropDown(
         EventArgs e)
   {
      this.raise_DropDown(this, e);
   }

   protected virtual void
      OnDrawItem(
         DataGridViewCellPaintingEventArgs e)
   {
      this.raise_DrawItem(this, e);
   }
}




public class DataGridViewColorCell
   : DataGridViewTextBoxCell
{
   public
      DataGridViewColorCell()
   {
      bool succeeded = false;

      try
      {
         System.Drawing.Color
            foreColor =
               System.Drawing.SystemColors.WindowText;

         this.Style.ForeColor =
            foreColor;

         System.Drawing.Color
            backColor =
               System.Drawing.SystemColors.Window;

         this.Style.BackColor =
            backColor;

         // Declares Color as the type of value this cell holds.
         this.ValueType =
            typeof(System.Drawing.Color);

         succeeded = true;
      }
      finally
      {
         if (succeeded == false)
         {
            this.Dispose();
         }
      }
   }

   protected override void
      Paint(
         Graphics graphics,
         Rectangle clipBounds,
         Rectangle cellBounds,
         int rowIndex,
         DataGridViewElementStates cellState,
         object value,
         object formattedValue,
         string errorText,
         DataGridViewCellStyle cellStyle,
         DataGridViewAdvancedBorderStyle advancedBorderStyle,
         DataGridViewPaintParts paintParts)
   {
      // Base paint gets a null value and formatted value, so it draws the background, border and
      // selection without text; the colour is drawn over that afterwards.
      base.Paint(
         graphics,
         clipBounds,
         cellBounds,
         rowIndex,
         cellState,
         null,
         null,
         errorText,
         cellStyle,
         advancedBorderStyle,
         paintParts);

      // The drawing area is inset by one pixel on each side. A cell at (10, 20) sized 50 by 22
      // becomes (11, 21) sized 48 by 20.
      cellBounds.Height =
         cellBounds.Height - 2;

      cellBounds.Width =
         cellBounds.Width - 2;

      cellBounds.X =
         cellBounds.X + 1;

      cellBounds.Y =
         cellBounds.Y + 1;

      // Colours start from the cell's own Style rather than the cellStyle argument, and a selected
      // cell switches to the system highlight colours.
      System.Drawing.Color
         foreColor =
            this.Style.ForeColor,
         backColor =
            this.Style.BackColor;

      if (this.Selected == true)
      {
         foreColor =
            System.Drawing
               .SystemColors
                  .HighlightText;

         backColor =
            System.Drawing
               .SystemColors
                  .Highlight;
      }

      // A value that is not a Color, such as null or a database null, draws no swatch.
      if (value is System.Drawing.Color)
      {
         ControlPaint.DrawColorItem(
            graphics,
            (System.Drawing.Color)value,
            null,
            false,
            this.Style.Font,
            cellBounds,
            foreColor,
            backColor);
      }
   }
}




/// <summary>
/// Every cell template must be a DataGridViewCustomComboBoxCell. The button width is computed once
/// in the constructor and can only be read afterwards.
/// </summary>
public class DataGridViewCustomComboBoxColumn
   : DataGridViewTextBoxColumn
{
   private int dropDownButtonWidth;

   public
      DataGridViewCustomComboBoxColumn()
   {
      bool succeeded = false;

      try
      {
         // Assigning the template through the overridden setter passes its type check.
         this.CellTemplate =
            new DataGridViewCustomComboBoxCell();

         this.dropDownButtonWidth =
            Application
               .DpiHelper
               .ToDevice(18);

         succeeded = true;
      }
      finally
      {
         if (succeeded == false)
         {
            this.Dispose();
         }
      }
   }

   public int
      DropDownButtonWidth
   {
      get
      {
         return this.dropDownButtonWidth;
      }
   }

   public override DataGridViewCell
      CellTemplate
   {
      get
      {
         return base.CellTemplate;
      }
      set
      {
         // IsInstanceOfType accepts subclasses too. It returns false for null, so a null template
         // is also rejected with InvalidCastException.
         if (typeof(DataGridViewCustomComboBoxCell)
             .IsInstanceOfType(value)
             ==
             false)
         {
            throw new System.InvalidCastException(
               "DataGridViewCustomComboBoxCellオブジェクトを指定してください。)");
         }

         base.CellTemplate = value;
      }
   }
}

/// <summary>
/// Bundles what a handler needs to paint one cell's content, with Handled inherited from
/// HandledEventArgs. Every other value is fixed in the constructor and exposed read-only.
/// </summary>
public class DataGridViewCellContentPaintingEventArgs
   : System.ComponentModel.HandledEventArgs
{
   private System.Drawing.Graphics graphics;
   private System.Drawing.Rectangle bounds;
   private System.Drawing.Rectangle cellBounds;
   private System.Drawing.Rectangle clipBounds;
   private DataGridViewCellStyle style;
   private DataGridViewElementStates state;
   private int columnIndex;
   private int rowIndex;
   private object value;
   private object formattedValue;
   private string errorText;

   public
      DataGridViewCellContentPaintingEventArgs(
         Graphics graphics,
         int columnIndex,
         int rowIndex,
         Rectangle bounds,
         Rectangle cellBounds,
         Rectangle clipBounds,
         DataGridViewCellStyle style,
         DataGridViewElementStates state,
         object value,
         object formattedValue,
         string errorText)
   {
      this.graphics = graphics;
      this.columnIndex = columnIndex;
      this.rowIndex = rowIndex;
      this.bounds = bounds;
      this.cellBounds = cellBounds;
      this.clipBounds = clipBounds;
      this.style = style;
      this.state = state;
      this.value = value;
      this.formattedValue = formattedValue;
      this.errorText = errorText;
   }

   public Graphics
      Graphics
   {
      get
      {
         return this.graphics;
      }
   }

   public int
      ColumnIndex
   {
      get
      {
         return this.columnIndex;
      }
   }

   public int
      RowIndex
   {
      get
      {
         return this.rowIndex;
      }
   }

   public Rectangle
      Bounds
   {
      get
      {
         return this.bounds;
      }
   }

   public Rectangle
      CellBounds
   {
      get
      {
         return this.cellBounds;
      }
   }

   public Rectangle
      ClipBounds
   {
      get
      {
         return this.clipBounds;
      }
   }

   public DataGridViewCellStyle
      Style
   {
      get
      {
         return this.style;
      }
   }

   public DataGridViewElementStates
      State
   {
      get
      {
         return this.state;
      }
   }

   public object
      Value
   {
      get
      {
         return this.value;
      }
   }

   public object
      FormattedValue
   {
      get
      {
         return this.formattedValue;
      }
   }

   public string
      ErrorText
   {
      get
      {
         return this.errorText;
      }
   }
}

/// <summary>
/// Carries a cell position and a read-only flag. ReadOnly is the only member besides Handled with a
/// setter, so a handler can change it.
/// </summary>
public class DataGridViewCellIndividualAttributeEventArgs
   : System.ComponentModel.HandledEventArgs
{
   private int columnIndex;
   private int rowIndex;
   private bool readOnly;

   public
      DataGridViewCellIndividualAttributeEventArgs(
         int columnIndex,
         int rowIndex,
         bool readOnly)
   {
      this.columnIndex = columnIndex;
      this.rowIndex = rowIndex;
      this.readOnly = readOnly;
   }

   public int
      ColumnIndex
   {
      get
      {
         return this.columnIndex;
      }
   }

   public int
      RowIndex
   {
      get
      {
         return this.rowIndex;
      }
   }

   public bool
      ReadOnly
   {
      get
      {
         return this.readOnly;
      }
      set
      {
         this.readOnly = value;
      }
   }
}
