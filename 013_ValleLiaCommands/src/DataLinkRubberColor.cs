/*
 * Keeps a list of spreadsheet ranges to highlight over a DataLinkSpreadsheetGearView and paints
 * them onto a Graphics. Add and AddFrame append entries, RemoveByFrame and RemoveByRange take them
 * out, and GetItems finds the entries that touch one cell. Draw paints only the entries whose
 * worksheet name equals the active sheet's name. It maps each range to screen coordinates through
 * the view, then paints fills grouped by color, then white underlays, and finally colored frames
 * on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using SpreadsheetGear;
using SpreadsheetGear.Controls;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using Microsoft.CSharp;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Reflection.Emit;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities;

using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands {
  public partial class DataLinkRubberColor {
    /// <summary>
    /// Supplies the active sheet name, the lock around workbook access and the mapping from cells
    /// to screen coordinates.
    /// </summary>
    private DataLinkSpreadsheetGearView view;
    private List<Item> items;

    public DataLinkRubberColor(DataLinkSpreadsheetGearView view) {
      this.view = view;
      this.items = new List<Item>();
    }

    public List<Item> Items {
      get { return this.items; }
    }

    /// <summary>
    /// A null range, or one with zero rows or columns, is silently dropped. A width of zero or less
    /// leaves the frame fields at their defaults, so FrameWidth stays 0 and Draw paints only the
    /// fill.
    /// </summary>
    public void Add(IRange range, Color fillColor, Color frameColor, float width, bool withBorder) {
      if (range != null && range.ColumnCount != 0 && range.RowCount != 0) {
        Item item = new Item();
        item.Range = range;
        item.FillColor = fillColor;
        if (width > 0) {
          item.FrameColor = frameColor;
          item.FrameWidth = width;
          item.HasFrameBorder = withBorder;
        }
        items.Add(item);
        GC.KeepAlive(this);
      } else {
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Creates a frame-only entry: FillColor stays null, so the fill pass in Draw skips it. A width
    /// of zero or less adds nothing.
    /// </summary>
    public void AddFrame(IRange range, Color color, float width, bool withBorder) {
      if (range != null && range.ColumnCount != 0 && range.RowCount != 0) {
        if(!(width <= 0)) {
          Item item = new Item();
          item.Range = range;
          item.FrameColor = color;
          item.FrameWidth = width;
          item.HasFrameBorder = withBorder;
          items.Add(item);
          GC.KeepAlive(this);
        }
      } else {
        GC.KeepAlive(this);
      }
    }
    
    /// <summary>
    /// A null or empty sheetname matches every sheet. Matches are collected first and removed
    /// afterwards, because removing from items inside the foreach would break its enumerator. The
    /// removed entries are returned.
    /// </summary>
    public Item[] RemoveByFrame(string sheetname, Color frameColor) {
      List<Item> removeItems = new List<Item>();
      foreach (Item i in items) {
        if(string.IsNullOrEmpty(sheetname) || i.Range.Worksheet.Name == sheetname) {
          if (i.FrameColor == frameColor) {
            removeItems.Add(i);
          }
        }
      }
      foreach (Item i in removeItems) { items.Remove(i); }
      Item[] retItems = removeItems.ToArray();
      GC.KeepAlive(this);
      return retItems;
    }

    /// <summary>
    /// An entry is removed when SpreadsheetGearTools.Contains(range, entry range) is true. Matches
    /// are gathered before removal, for the same reason as in RemoveByFrame.
    /// </summary>
    public Item[] RemoveByRange(IRange range) {
      List<Item> removeItems = new List<Item>();
      foreach (Item i in items) {
        if (SpreadsheetGearTools.Contains(range, i.Range)) {
          removeItems.Add(i);
        }
      }
      foreach(Item i in removeItems) { items.Remove(i); }
      Item[] retItems = removeItems.ToArray();
      GC.KeepAlive(this);
      return retItems;
    }
    
    public Item[] GetItems(int row, int column) {
      List<Item> retItems;
      // The cell becomes a 1x1 rectangle with the column as X and the row as Y. An entry at row 2,
      // column 3, spanning 2 rows and 4 columns, gives (3,2,4,2). Cell (row 3, column 6)
      // intersects it, but (row 4, column 3) does not, because 4 < 2+2 fails.
      Rectangle rect = new Rectangle(column, row, 1, 1);
      retItems = new List<Item>();
      foreach (Item i in items) {
        IRange range = i.Range;
        IRange range2 = i.Range;
        IRange range3 = i.Range;
        IRange range4 = i.Range;
        Rectangle rect2 = new Rectangle(range4.Column, range3.Row, range2.ColumnCount, range.RowCount);
        if (rect2.IntersectsWith(rect)) {
          retItems.Add(i);
        }
      }
      Item[] result = retItems.ToArray();
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// The order of the passes sets the stacking: fills, then the white underlays, then the colored
    /// frames, so frames always stay on top of fills.
    /// </summary>
    public void Draw(Graphics graphics, RangeLocationFlags paneFlag) {
      // Filter the items of the active sheet.
      List<Item> filterItems = FilterActiveSheetItems();
      if (filterItems.Count == 0) {
        GC.KeepAlive(this);
        return;
      }

      // Create the necessary data
      Dictionary<Pen, List<RectangleF>> penGroupList;
      Dictionary<Color, List<RectangleF>> colorGroupList = new Dictionary<Color, List<RectangleF>>();
      Dictionary<float, List<RectangleF>> widthGroupList = new Dictionary<float, List<RectangleF>>();
      foreach (Item i in filterItems) {
        RectangleF rectF = ToScreenCoordinates(i.Range, paneFlag);
        if (i.FillColor != null) {
          // Only the fill rectangle is adjusted by the range's own cell borders. The frame passes
          // use the unadjusted rectangle.
          RectangleF rectF2 = OffsetBorders(rectF, graphics, i.Range.Borders);
          if (!colorGroupList.ContainsKey(i.FillColor.Value)) { colorGroupList[i.FillColor.Value] = new List<RectangleF>(); };
          colorGroupList[i.FillColor.Value].Add(rectF2);
        }
      }

      // Draw the rectangles first
      using (SolidBrush fillBrush = new SolidBrush(Color.Empty)) {
        foreach(Color penColor in colorGroupList.Keys) {
          fillBrush.Color = penColor;
          graphics.FillRectangles(fillBrush, colorGroupList[penColor].ToArray());
        }
      }

      penGroupList = new Dictionary<Pen, List<RectangleF>>();
      foreach (Item i in filterItems) {
        RectangleF rectF = ToScreenCoordinates(i.Range, paneFlag);
        // Frames with zero width or a fully transparent color are skipped.
        if (i.FrameWidth > 0 && i.FrameColor.A > 0) {
          // Reset the white overline first
          if (i.HasFrameBorder) {
            if (!widthGroupList.ContainsKey(i.FrameWidth)) { widthGroupList[i.FrameWidth] = new List<RectangleF>(); };
            widthGroupList[i.FrameWidth].Add(rectF);
          }

          // Create the frame line in the frame color
          Pen pen = FindOrCreatePen(penGroupList.Keys, i.FrameColor, i.FrameWidth);
          if (!penGroupList.ContainsKey(pen)) { penGroupList[pen] = new List<RectangleF>(); };
          penGroupList[pen].Add(rectF);
        }
      }

      // Draw the reset white borders next.
      using (Pen pen = new Pen(Color.White, 1F)) {
        foreach(float penWidth in widthGroupList.Keys) {
          // The white line is 2 units wider than the frame before device conversion. For a frame
          // of width 1, the white line is 3 wide on the same edge and leaves a white margin of 1
          // on each side of the colored line.
          pen.Width = (float)DpiHelper.ToDevice(penWidth + 2.0);
          graphics.DrawRectangles(pen, widthGroupList[penWidth].ToArray());
        }

      }

      // Draw the color based frames
      foreach (Pen pen in penGroupList.Keys) {
        graphics.DrawRectangles(pen, penGroupList[pen].ToArray());
        // The pens come from FindOrCreatePen and are used only for this frame, so they are
        // disposed after drawing.
        pen?.Dispose();
      }
      GC.KeepAlive(this);
    }
    
    /// <summary>
    /// The sheet name is read while the view's lock is held. With no active workbook or sheet, the
    /// result is empty and Draw returns early.
    /// </summary>
    private List<Item> FilterActiveSheetItems() {
      string sheetName = null;
      view.GetLock();
      if (view.ActiveWorkbook != null && view.ActiveWorkbook.ActiveSheet != null) {
        sheetName = view.ActiveWorkbook.ActiveSheet.Name;
      }
      view.ReleaseLock();
      List<Item> ret = new List<Item>();
      if (!string.IsNullOrEmpty(sheetName)) {
        foreach (Item rectf in items) {
          if (rectf.Range.Worksheet.Name == sheetName) {
            ret.Add(rectf);
          }
        }
      }
      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// The requested width is converted first, because pens are stored with device widths and the
    /// comparison must use the same units.
    /// </summary>
    private Pen FindOrCreatePen(IEnumerable<Pen> pens, Color penColor, float penWidth) {
      penWidth = (float)DpiHelper.ToDevice(penWidth);
      foreach(Pen pen in pens) {
        if (pen.Color == penColor && pen.Width == penWidth) {
          GC.KeepAlive(this);
          return pen;
        }
      }
      GC.KeepAlive(this);
      return new Pen(penColor, penWidth);
    }
    
    /// <summary>
    /// The point at Column+ColumnCount, Row+RowCount is the top-left of the cell just past the
    /// range, so the rectangle reaches the range's outer right and bottom edges. RangeToLocation
    /// takes the row first.
    /// </summary>
    private RectangleF ToScreenCoordinates(IRange range, RangeLocationFlags paneFlag) {
      double x1, y1, x2, y2;
      Point2D pt1, pt2;
      x1 = range.Column; y1 = range.Row;
      view.RangeToLocation(y1, x1, out pt1.X, out pt1.Y, paneFlag);
      x2 = range.Column + range.ColumnCount; y2 = range.Row + range.RowCount;
      view.RangeToLocation(y2, x2, out pt2.X, out pt2.Y, paneFlag);
      RectangleF rectF = RectangleF.FromLTRB((float)(pt1.X), (float)(pt1.Y), (float)(pt2.X), (float)(pt2.Y));
      GC.KeepAlive(this);
      return rectF;
    }

    /// <summary>
    /// Each edge adjustment gets the result of the previous one, in the order right, left, top,
    /// bottom. All four run while the view's lock is held.
    /// </summary>
    private RectangleF OffsetBorders(RectangleF rectF, Graphics graphics, IBorders borders) {
      view.GetLock();
      rectF = OffsetBorder(rectF, graphics, borders, BordersIndex.EdgeRight);
      rectF = OffsetBorder(rectF, graphics, borders, BordersIndex.EdgeLeft);
      rectF = OffsetBorder(rectF, graphics, borders, BordersIndex.EdgeTop);
      rectF = OffsetBorder(rectF, graphics, borders, BordersIndex.EdgeBottom);
      view.ReleaseLock();
      GC.KeepAlive(this);
      return rectF;
    }

    /// <summary>
    /// A highlight entry: a null FillColor means no fill, and a FrameWidth of 0 means no frame.
    /// </summary>
    public class Item {
      public IRange Range;
      public Color? FillColor;
      public Color FrameColor;
      public float FrameWidth;
      public bool HasFrameBorder;
    }
  }
}
