/*
 * Holds the layout that Setting.CreateDrawingData produces: one point and one measured box per
 * string position, one record per line, and the overall range, all in a space where the font is
 * 1000 high. The constructor sizes both arrays to the string length.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Drawing.Text
{
  public class DrawingData
  {
    public string String;
    public string FamilyName;
    public FontStyle FontStyle;
    public StringFormat StringFormat;
    public bool Scaling;
    public int ScalingReviseNumber;
    public float CharacterHeight;
    public float CharacterWidth;
    public RectangleF Range;
    public PointF[] Points;
    public RectangleF[] Ranges;
    public List<LineWidth> LineWidths;

    public DrawingData(int stringLength)
    {
      this.StringFormat = new StringFormat();
      this.Points = new PointF[stringLength];
      this.Ranges = new RectangleF[stringLength];
      this.LineWidths = new List<LineWidth>();
    }
  }    
}
