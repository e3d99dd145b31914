/*
 * Holds an ordered list of FillItem objects and passes drawing and export to each of them in list
 * order. Add appends non-null items as they are. Compose first tries to merge a new item into an
 * existing one, widening that item's FillRange and clearing the new one, and appends it only when
 * no existing item matches. FillSymbol and ExportSymbol make two passes, so the backgrounds of
 * alpha items come before every non-alpha item.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
  public class FillItems
  {
    private List<FillItem> list;
    public FillItems()
    {
      this.list = new List<FillItem>();
    }

    public int Count
    {
      get
      {
        int count = this.list.Count;
        GC.KeepAlive((object) this);
        return count;
      }
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made through it alter this collection and skip
    /// the null checks in Add and Compose.
    /// </summary>
    public List<FillItem> List
    {
      get
      {
        return this.list;
      }
    }

    public void Add(FillItems items)
    {
      if (items == null)
        return;
      foreach (FillItem fillItem in items.list)
      {
        if (fillItem != null)
        {
          this.list.Add(fillItem);
          GC.KeepAlive((object) this);
        }
      }
    }

    public void Add(FillItem item)
    {
      if (item == null)
        return;
      this.list.Add(item);
      GC.KeepAlive((object) this);
    }

    public void Compose(FillItems items)
    {
      if (items == null)
        return;
      foreach (FillItem fillItem in items.list)
        this.Compose(fillItem);
    }

    /// <summary>
    /// Empty items are dropped. An item marked NotCompose, or one with a Count of 2000 or more, is
    /// appended unchanged. Otherwise it joins the first listed item that is not NotCompose and has
    /// the same PenColor, Alpha and Always, provided the two counts sum below 2000. For example,
    /// counts 1500 and 400 give 1900, so they merge; 1500 and 600 give 2100, so the next candidate
    /// is tried.
    /// </summary>
    public void Compose(FillItem item)
    {
      if (item == null)
        return;
      if (item.Empty)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        if (!item.NotCompose && item.Count < 2000)
        {
          foreach (FillItem fillItem in this.list)
          {
            if (!fillItem.NotCompose && fillItem.Count + item.Count < 2000 && (fillItem.PenColor == item.PenColor && fillItem.Alpha == item.Alpha) && fillItem.Always == item.Always)
            {
              fillItem.AddFillItem(item);
              System.Drawing.RectangleF rectangleF = System.Drawing.RectangleF.Union(item.FillRange, fillItem.FillRange);
              fillItem.FillRange = rectangleF;
              // Once merged, the passed item is cleared and is never added to this list itself.
              item.Clear();
              GC.KeepAlive((object) this);
              return;
            }
          }
        }
        this.list.Add(item);
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Each item is cleared before the list is emptied, so items still referenced elsewhere are
    /// emptied too.
    /// </summary>
    public void Clear()
    {
      foreach (FillItem fillItem in this.list)
        fillItem.Clear();
      this.list.Clear();
      GC.KeepAlive((object) this);
    }

    public void Fill(DrawingResource drawingResource)
    {
      foreach (FillItem fillItem in this.list)
        fillItem.Fill(drawingResource);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Alpha items only get FillBackground, and only when NotFillBackgroundOfSymbolDraw is false.
    /// Non-alpha items are filled in a second pass, after all backgrounds.
    /// </summary>
    public void FillSymbol(DrawingResource drawingResource)
    {
      if (!drawingResource.NotFillBackgroundOfSymbolDraw)
      {
        foreach (FillItem fillItem in this.list)
        {
          if (fillItem.Alpha)
            fillItem.FillBackground(drawingResource);
        }
      }
      foreach (FillItem fillItem in this.list)
      {
        if (!fillItem.Alpha)
          fillItem.Fill(drawingResource);
      }
      GC.KeepAlive((object) this);
    }

    public void Export(ExportResource exportResource)
    {
      foreach (FillItem fillItem in this.list)
        fillItem.Export(exportResource);
      GC.KeepAlive((object) this);
    }

    public void ExportSymbol(ExportResource exportResource)
    {
      foreach (FillItem fillItem in this.list)
      {
        if (fillItem.Alpha)
          fillItem.ExportBackground(exportResource);
      }
      foreach (FillItem fillItem in this.list)
      {
        if (!fillItem.Alpha)
          fillItem.Export(exportResource);
      }
      GC.KeepAlive((object) this);
    }
  }
}
