using System.Drawing;
using SpreadsheetGear;

namespace ValleLia.Commands {
  public partial class DataLinkRubberColor {
    /// <summary>
    /// The rectangle drawn inside the cell's border on the edge: it gives up the border line's
    /// width (1, 2 or 3 pixels by weight at 96 dpi) on that side; an edge with no line keeps it.
    /// </summary>
    private RectangleF OffsetBorder(RectangleF rectF, Graphics graphics, IBorders borders, BordersIndex index) {
      IBorder border = borders[index];
      if (border == null || border.LineStyle == LineStyle.None) {
        return rectF;
      }
      float width = border.Weight == BorderWeight.Thick ? 3f : border.Weight == BorderWeight.Medium ? 2f : 1f;
      width *= graphics.DpiX / 96f;
      switch (index) {
        case BordersIndex.EdgeLeft:
          rectF.X += width;
          rectF.Width -= width;
          break;
        case BordersIndex.EdgeRight:
          rectF.Width -= width;
          break;
        case BordersIndex.EdgeTop:
          rectF.Y += width;
          rectF.Height -= width;
          break;
        case BordersIndex.EdgeBottom:
          rectF.Height -= width;
          break;
      }
      return rectF;
    }
  }
}
