/*
 * A fixed, bordered label that shows the text "なし" until EdgeMarkName is set, then draws that mark
 * in place of the text. Setting either EdgeMarkName or Reverse calls Refresh, so the change
 * repaints at once. An empty or null name returns the label to normal Label painting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

public partial class EdgeMarkLabel : Label
{
  private bool reverse;
  private string edgeMarkName;

  public EdgeMarkLabel()
  {
    try
    {
      TextAlign = ContentAlignment.MiddleCenter;
      Color color = SystemColors.Window;
      BackColor = color;
      BorderStyle = BorderStyle.FixedSingle;
      AutoSize = false;
      Text = "なし";
      ResumeLayout(false);
    }
    catch
    {
      Dispose(true);
      throw;
    }
  }

  public string EdgeMarkName
  {
    get => edgeMarkName;
    set
    {
      edgeMarkName = value;
      Refresh();
    }
  }

  public bool Reverse
  {
    get => reverse;
    set
    {
      reverse = value;
      Refresh();
    }
  }

  protected override void OnPaintBackground(PaintEventArgs e)
  {
    // When a mark is set, background painting is skipped, because OnPaint fills the whole client
    // area itself.
    if (string.IsNullOrEmpty(edgeMarkName))
    {
      base.OnPaintBackground(e);
    }
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    if (string.IsNullOrEmpty(edgeMarkName))
    {
      base.OnPaint(e);
    }
    else
    {
      Rectangle bounds = ClientRectangle;
      Color backColor = BackColor;
      // The fill covers the whole client area before the mark is drawn over it, using the same
      // back color.
      ControlPaint.FillRectangle(e.Graphics, bounds, backColor);

      Color foreColor = ForeColor;
      Color backgroundColor = BackColor;
      bool reverseSet = reverse;
      string name = edgeMarkName;
      ControlPaint.DrawEdgeMarkItem(e.Graphics, name, reverseSet, Font.Height, bounds, foreColor, backgroundColor);
    }
  }
}
