/*
 * Renders list view subitems whose text may hold link markup of the form <link
 * arg="...">text</link>. Link runs are drawn underlined, in a hot-track colour when not
 * highlighted, and a left click on one raises LinkClick. OnDrawOriginalSubItem splits the text
 * with DivideText and lays the runs out left to right after any indent and small image. Mouse
 * handling uses HitTest and then GetLink, which measures the same markup with the control font to
 * find the link under the pointer, parsing it with StringToXml to read its inner text and arg
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml;

namespace ValleLia.Forms.Controls
{
  public class LinkedListView : ListView
  {
    private Container components;

    public LinkedListView()
    {
      // doneCreate stays false if any setup step throws, so the finally block disposes the
      // half-built control before the exception propagates.
      bool doneCreate = false;
      try
      {
        this.InitializeComponent();
        this.OwnerDraw = true;
        this.View = View.Details;
        // EnableNotifyMessage makes OnNotifyMessage receive the control's window messages.
        this.SetStyle(ControlStyles.EnableNotifyMessage, true);
        doneCreate = true;
      }
      finally
      {
        if (!doneCreate)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// The null-conditional call is a no-op while no container exists, and InitializeComponent
    /// assigns none.
    /// </summary>
    private void DisposeComponents() => ((IDisposable) this.components)?.Dispose();

    private void InitializeComponent()
    {
    }

    public event LinkedListView.LinkClickEventHandler LinkClick;

    [SpecialName]
    protected void raise_LinkClick(LinkedListView.LinkClickEventArg value0)
    {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the call cannot cause a NullReferenceException.
      LinkedListView.LinkClickEventHandler linkClickEventHandler = this.LinkClick;
      if (linkClickEventHandler == null)
        return;
      linkClickEventHandler(value0);
    }

    protected override void OnDrawItem(DrawListViewItemEventArgs e)
    {
      base.OnDrawItem(e);
    }

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
      // Headers are left to the default renderer; only subitems are custom drawn.
      e.DrawDefault = true;
      base.OnDrawColumnHeader(e);
    }

    protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
    {
      base.OnDrawSubItem(e);
    }

    protected override void OnDrawOriginalSubItem(DrawListViewSubItemEventArgs e)
    {
      // Each pair's Key is true for link text and false for plain text, in display order.
      List<KeyValuePair<bool, string>> keyValuePairList = this.DivideText(e.SubItem.Text);
      this.DrawBackground(e);
      float left = e.Bounds.Left;
      // In the first column the text start moves right one image width per indent level, e.g.
      // IndentCount 2 with 16-pixel images shifts it 32 pixels.
      if (e.ColumnIndex == 0 && e.Item.IndentCount > 0 && this.SmallImageList != null)
        left = (float) (e.Item.IndentCount * this.SmallImageList.ImageSize.Width) + left;
      if (e.ColumnIndex == 0 && this.SmallImageList != null && (!string.IsNullOrEmpty(e.Item.ImageKey) || e.Item.ImageIndex >= 0))
      {
        // ImageKey takes precedence over ImageIndex, and the image slot width is reserved even
        // when the lookup returns null.
        Image image = !string.IsNullOrEmpty(e.Item.ImageKey) ? this.SmallImageList.Images[e.Item.ImageKey] : this.SmallImageList.Images[e.Item.ImageIndex];
        if (image != null)
          e.Graphics.DrawImage(image, left, (float) e.Bounds.Top);
        left = (float) this.SmallImageList.ImageSize.Width + left;
      }
      // columnsLeft ends as the total width of all columns left of this one; with widths 100 and 80,
      // column 2 gets 180.
      int columnsLeft = 0;
      int index = 0;
      if (0 < e.ColumnIndex)
      {
        do
        {
          columnsLeft += this.Columns[index].Width;
          ++index;
        }
        while (index < e.ColumnIndex);
      }
      Font font = new Font(this.Font, FontStyle.Underline);
      // Highlight colours apply only when the item is selected and the control has focus, the same
      // case in which DrawBackground fills the highlight.
      bool highlighted = e.Item.Selected && this.Focused;
      Brush brush1;
      Brush brush2;
      if (highlighted)
      {
        brush1 = SystemBrushes.HighlightText;
        brush2 = SystemBrushes.HighlightText;
      }
      else
      {
        // This is the only brush created here; the system brushes are shared, which is why only
        // brush1 is disposed at the end.
        brush1 = new SolidBrush(this.ForeColor);
        brush2 = SystemBrushes.HotTrack;
      }
      SizeF sizeF;
      StringFormat format = new StringFormat();
      // Runs wider than the remaining column width are cut with an ellipsis.
      format.Trimming = StringTrimming.EllipsisCharacter;
      List<KeyValuePair<bool, string>>.Enumerator enumerator = keyValuePairList.GetEnumerator();
      if (enumerator.MoveNext())
      {
        float columnLeftEdge = columnsLeft;
        do
        {
          KeyValuePair<bool, string> current = enumerator.Current;
          sizeF = !current.Key ? e.Graphics.MeasureString(current.Value, this.Font) : e.Graphics.MeasureString(current.Value, font);
          Rectangle bounds = e.Bounds;
          // Centres the run vertically: a 20-pixel row with 14-pixel text gives an offset of 3.
          double offset = ((double) bounds.Height - (double) sizeF.Height) * 0.5;
          // The layout width is the column width minus how far left has advanced past
          // columnLeftEdge; with width 120, columnLeftEdge 180 and left 200 it is 100.
          RectangleF layoutRectangle = new RectangleF(
            new PointF(left, (float) (bounds.Top + offset)),
            new SizeF((float) this.Columns[e.ColumnIndex].Width - (left - columnLeftEdge), (float) (bounds.Height - offset)));
          if (current.Key)
            e.Graphics.DrawString(current.Value, font, brush2, layoutRectangle, format);
          else
            e.Graphics.DrawString(current.Value, this.Font, brush1, layoutRectangle, format);
          // Each run starts where the previous measured run ended, so runs are drawn side by side.
          left = sizeF.Width + left;
        }
        while (enumerator.MoveNext());
      }
      // brush1 is a new SolidBrush only in the non-highlighted branch.
      if (!highlighted && brush1 != null)
        brush1.Dispose();
      if (font == null)
        return;
      font.Dispose();
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      // Only left-button clicks can activate a link.
      if (e.Button != MouseButtons.Left)
        return;
      Point location = e.Location;
      ListViewHitTestInfo listViewHitTestInfo = this.HitTest(location);
      string linkText1 = (string) null;
      string arg1 = (string) null;
      // GetLink fills linkText1 and arg1 by ref; a click on plain text or outside any subitem
      // raises nothing.
      if (listViewHitTestInfo.SubItem == null || !this.GetLink(listViewHitTestInfo.SubItem, e.Location, ref linkText1, ref arg1))
        return;
      LinkedListView.LinkClickEventArg linkClickEventArg = new LinkedListView.LinkClickEventArg();
      linkClickEventArg.Item = listViewHitTestInfo.Item;
      linkClickEventArg.SubItem = listViewHitTestInfo.SubItem;
      linkClickEventArg.Text = linkText1;
      linkClickEventArg.Arg = arg1;
      this.raise_LinkClick(linkClickEventArg);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      Point location = e.Location;
      string linkText1 = (string) null;
      string arg1 = (string) null;
      ListViewHitTestInfo listViewHitTestInfo = this.HitTest(location);
      // The pointer becomes a hand only over link text, found the same way as in OnMouseClick.
      if (listViewHitTestInfo != null && listViewHitTestInfo.SubItem != null && this.GetLink(listViewHitTestInfo.SubItem, location, ref linkText1, ref arg1))
        this.Cursor = Cursors.Hand;
      else
        this.Cursor = Cursors.Default;
    }

    protected override void OnNotifyMessage(Message m)
    {
      // Only when grid lines are shown, and only for these two message codes, is the whole control
      // invalidated for repainting; the base handler is not called.
      if (!this.GridLines || m.Msg != 276 && m.Msg != 277)
        return;
      this.Invalidate();
    }

    /// <summary>
    /// Splits text into runs with the tags dropped: "a&lt;link&gt;b&lt;/link&gt;c" yields
    /// (false,"a"), (true,"b"), (false,"c"). Empty text yields an empty list, a leading link adds
    /// an empty plain run first, and a link with no closing tag runs to the end of the text.
    /// </summary>
    private List<KeyValuePair<bool, string>> DivideText(string text)
    {
      List<KeyValuePair<bool, string>> keyValuePairList = new List<KeyValuePair<bool, string>>();
      int startIndex = 0;
      while (startIndex < text.Length)
      {
        int linkStart = text.IndexOf("<link", startIndex);
        if (linkStart < 0)
        {
          keyValuePairList.Add(new KeyValuePair<bool, string>(false, text.Substring(startIndex)));
          break;
        }
        keyValuePairList.Add(new KeyValuePair<bool, string>(false, text.Substring(startIndex, linkStart - startIndex)));
        // Moves past the opening tag's closing bracket so attributes such as arg are not drawn as
        // text.
        startIndex = text.IndexOf(">", startIndex) + 1;
        int linkEnd = text.IndexOf("</link>", startIndex);
        if (linkEnd < 0)
        {
          keyValuePairList.Add(new KeyValuePair<bool, string>(true, text.Substring(startIndex)));
          break;
        }
        keyValuePairList.Add(new KeyValuePair<bool, string>(true, text.Substring(startIndex, linkEnd - startIndex)));
        // 7 is the length of "</link>".
        startIndex = linkEnd + 7;
      }
      return keyValuePairList;
    }

    /// <summary>
    /// Walks the markup as DivideText does, adding measured widths from the subitem's left edge,
    /// and returns true once point.X falls within a link's width. It returns false as soon as X
    /// falls in plain text before a link, or when a link is unclosed or fails to parse. linkText
    /// and arg keep the last parsed link even when false is returned.
    /// </summary>
    private bool GetLink(
      ListViewItem.ListViewSubItem subItem,
      Point point,
      ref string linkText,
      ref string arg)
    {
      string text = subItem.Text;
      // A new Graphics is needed for measuring outside a paint event and is disposed before the
      // final return.
      Graphics graphics = this.CreateGraphics();
      if (graphics == null)
        return false;
      float textRight = subItem.Bounds.Left;
      SizeF sizeF = new SizeF();
      int startIndex = 0;
      bool found = false;
      while (startIndex < text.Length && (float) point.X > textRight)
      {
        int linkStart = text.IndexOf("<link", startIndex);
        if (linkStart < 0)
          break;
        sizeF = graphics.MeasureString(text.Substring(startIndex, linkStart - startIndex), this.Font);
        textRight = sizeF.Width + textRight;
        if ((float) point.X <= textRight)
          break;
        int index = text.IndexOf("</link>", linkStart);
        if (index < 0)
          break;
        XmlNode xmlNode = this.StringToXml(text.Substring(linkStart, index - linkStart + 7));
        if (xmlNode == null)
          break;
        linkText = xmlNode.InnerText;
        // A missing arg attribute gives an empty string rather than null.
        arg = xmlNode.Attributes["arg"] == null ? "" : xmlNode.Attributes["arg"].Value;
        sizeF = graphics.MeasureString(linkText, this.Font);
        textRight = sizeF.Width + textRight;
        if ((float) point.X <= textRight)
        {
          found = true;
          break;
        }
        startIndex = index + 7;
      }
      graphics.Dispose();
      return found;
    }

    private XmlNode StringToXml(string @string)
    {
      XmlDocument xmlDocument = new XmlDocument();
      // A null XmlResolver keeps the parser from resolving external entities or DTDs.
      xmlDocument.XmlResolver = null;
      try
      {
        xmlDocument.InnerXml = @string;
      }
      catch (XmlException)
      {
        // Markup that does not parse, such as a bare & in the link text, holds no link.
        return (XmlNode) null;
      }
      // FirstChild is the link element, whose InnerText and attributes GetLink reads.
      return xmlDocument.FirstChild;
    }

    /// <summary>
    /// Fills the cell with the control colour when disabled, then the highlight colour when the
    /// item is selected and focused, or the control colour when it is selected and unfocused with
    /// HideSelection off. With GridLines on it draws the bottom and right edges one pixel higher.
    /// </summary>
    private void DrawBackground(DrawListViewSubItemEventArgs e)
    {
      if (this.Enabled)
        e.DrawBackground();
      else
        e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
      if (e.Item.Selected)
      {
        if (this.Focused)
          e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
        else if (!this.HideSelection)
          e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
      }
      if (!this.GridLines)
        return;
      int index = 0;
      if (0 >= this.Columns.Count)
        return;
      do
      {
        Rectangle bounds = e.SubItem.Bounds;
        bounds.Offset(0, -1);
        e.Graphics.DrawLine(SystemPens.Control, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
        e.Graphics.DrawLine(SystemPens.Control, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
        ++index;
      }
      while (index < this.Columns.Count);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.DisposeComponents();
        }
        finally
        {
          // Running base.Dispose in finally releases the control's own resources even if disposing
          // the components throws.
          base.Dispose(disposing);
        }
      }
      else
        base.Dispose(disposing);
    }

    public delegate void LinkClickEventHandler(LinkedListView.LinkClickEventArg e);

    /// <summary>
    /// Payload of LinkClick: the clicked item and subitem, the link's inner text, and its arg
    /// attribute or an empty string.
    /// </summary>
    public class LinkClickEventArg
    {
      public ListViewItem Item;
      public ListViewItem.ListViewSubItem SubItem;
      public string Text;
      public string Arg;

      public LinkClickEventArg()
      {
      }
    }
  }
}
