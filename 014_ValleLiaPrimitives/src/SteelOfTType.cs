/*
 * Models a T-shaped section extruded along Normal. BasePoint sits at the middle of the flange's
 * top edge. HeightB and ThicknessA size the flange, ThicknessB and HeightA size the web, and Depth
 * is split evenly around BasePoint. GetPoints turns these values into sixteen corners: an
 * eight-point outline on the −Normal end (0–7) and the same outline shifted by Depth (8–15). The
 * drawing, hidden-line, shading, mesh, explode and snap routines all work from that numbering. For
 * line output, GetDirectionFlag reduces the view to one bit per axis sign, and AddDrawItemTo,
 * AddHatchItemTo and the AddPaintItemTo overloads pick faces and edges from that flag.
 */
namespace ValleLia.Primitives;

using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

/// <summary>
/// T形鋼を表すクラス。
/// </summary>
[Serializable]
public class SteelOfTType : Primitive
{
public override bool Is2D => false;

/// <summary>
/// Palette index used for lines, hatching, paint and hidden-line pens; Read also uses it to look up
/// a fallback CGColor in Application.Colors.
/// </summary>
public short PenColor;

/// <summary>
/// Pen width for outline items; hatch items get theirs from GetDrawingHatchPenWidth instead.
/// </summary>
public short PenWidth;

/// <summary>
/// Line pattern for outline items; hatch items always use pattern 1 and broken web lines use
/// pattern 2.
/// </summary>
public short PenPattern;

/// <summary>
/// Hatch style index. 0 turns hatching off in drawing, hidden-line and explode output; any other
/// value is resolved through Application.HatchStyles together with HatchPitch.
/// </summary>
public short HatchStyle;

public float HatchPitch;

/// <summary>
/// Passed with the resolved hatch style to Primitive.GetDrawingHatchPenWidth to get the hatch pen
/// width.
/// </summary>
public short HatchWidth;

/// <summary>
/// Packed color used by shading. When stored data lacks the key, Read derives it from PenColor's
/// palette ARGB or sets 0.
/// </summary>
public uint CGColor;

/// <summary>
/// Equals the literal pen pattern 2 that the broken-line branches assign to the web edges under the
/// flange.
/// </summary>
public const short BrokenLinePenPattern = 2;

/// <summary>
/// Middle of the flange's top edge in cross-section and middle of the length along Normal;
/// GetPoints steps back half of Depth from here to reach the 0–7 end.
/// </summary>
public ValleLia.Math.Point BasePoint;

/// <summary>
/// Length direction; the 8–15 end lies Depth further along it than the 0–7 end. GetPoints
/// multiplies it by Depth without normalizing, so its length enters the geometry.
/// </summary>
public ValleLia.Math.Point Normal;

/// <summary>
/// Direction across the flange; HeightB and ThicknessB are laid out symmetrically along it about
/// BasePoint.
/// </summary>
public ValleLia.Math.Point Vector;

/// <summary>
/// Cross(Normal, Vector), the section's up direction: the flange top sits at BasePoint and the web
/// runs HeightA down along −YVector. Example: Normal (0,0,1) and Vector (1,0,0) give (0,1,0).
/// </summary>
public ValleLia.Math.Point YVector
{
get
{
ValleLia.Math.Point yVector;
yVector = ValleLia.Math.Point.Cross(this.Normal, this.Vector);
System.GC.KeepAlive(this);
return yVector;
}
}

/// <summary>
/// Overall section height, from the flange top down to the web bottom along −YVector.
/// </summary>
public double HeightA;

/// <summary>
/// Overall flange width along Vector.
/// </summary>
public double HeightB;

/// <summary>
/// Flange thickness, measured down from the top along −YVector.
/// </summary>
public double ThicknessA;

/// <summary>
/// Web width along Vector, centered on BasePoint.
/// </summary>
public double ThicknessB;

/// <summary>
/// Length along Normal, split evenly on both sides of BasePoint.
/// </summary>
public double Depth;

/// <summary>
/// When set and the top face is in view (flags 8, 9, 10), the web edges 3–11 and 6–14 under the
/// flange are emitted as a separate item with pen pattern 2.
/// </summary>
public bool HaveBrokenLine;

/// <summary>
/// Point on the 0–7 end plane, half of HeightA below BasePoint on the section's center line.
/// Example: BasePoint at the origin, Normal (0,0,1), Vector (1,0,0), HeightA 100 and Depth 200 give
/// (0,−50,−100).
/// </summary>
public ValleLia.Math.Point CenterOfLower
{
get
{
ValleLia.Math.Point centerOfLower;
ValleLia.Math.Point point;
ValleLia.Math.Point point2;
point = this.Normal * (this.Depth * 0.5);
point2 = this.YVector * (this.HeightA * 0.5);
centerOfLower = this.BasePoint - point2 - point;
System.GC.KeepAlive(this);
return centerOfLower;
}
}

/// <summary>
/// Describes the enclosing HeightA-by-HeightB rectangle of the section at CenterOfLower, not the T
/// outline itself; Normal and Vector give its orientation.
/// </summary>
public ValleLia.Math.Rectangle ShapeOfLower
{
get
{
ValleLia.Math.Rectangle shapeOfLower;
ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
rectangle.Normal = this.Normal;
rectangle.Vector = this.Vector;
rectangle.Center = this.CenterOfLower;
rectangle.Height = this.HeightA;
rectangle.Width = this.HeightB;
shapeOfLower = rectangle;
return shapeOfLower;
}
}

/// <summary>
/// All sixteen corners in model space, with no drawing-surface transform applied; AddSearchPoints
/// reads from it.
/// </summary>
public PointArray Edges
{
get
{
PointArray edges;
edges = SteelOfTType.GetPoints(this.BasePoint, this.Normal, this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth);
System.GC.KeepAlive(this);
return edges;
}
}

/// <summary>
/// Adds the edges of the solid for one view flag. showItem gets edges on faces turned toward +Z,
/// and hideItem gets edges behind them; either may be null to skip that half. Loops over 0–7 or
/// 8–15 draw a whole end outline. Every flag that GetDirectionFlag can produce has a case except 0,
/// which draws nothing. The empty cases (3, 7, 11–15, 19, 23, 27–31, 35, 39) set both bits of one
/// axis pair, which GetDirectionFlag never does.
/// </summary>
private void AddDrawItemTo(IAddDrawItem? showItem, IAddDrawItem? hideItem, PointArray points, byte direction)
{
switch (direction)
{
// Normal points away from +Z, so only the 0–7 end faces the view, and its closed outline is the
// whole picture.
case 1:
if (showItem != null)
{
for (int i = 0; i < 8; i++)
{
ValleLia.Math.Point item;
// The index wraps so the last pass joins corner 7 back to corner 0, closing the outline.
ValleLia.Math.Point point = points[i + 1 == 8 ? 0 : i + 1];
item = points[i];
showItem.AddLine(item, point);
}
}
break;
// Counterpart of case 1 for the 8–15 end, wrapping 15 back to 8.
case 2:
if (showItem != null)
{
for (int j = 8; j < 16; j++)
{
ValleLia.Math.Point item2;
ValleLia.Math.Point point2 = points[j + 1 == 16 ? 8 : j + 1];
item2 = points[j];
showItem.AddLine(item2, point2);
}
}
break;
case 3:
break;
// YVector points away from +Z, so the undersides show: the flange undersides 2-3-11-10 and
// 6-7-15-14 and the web bottom 4-5-13-12. Length edges are drawn at the outer corners 2, 4, 5 and
// 7, and the concave junctions at 3 and 6 are left out.
case 4:
if (showItem != null)
{
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
break;
// Flag 1|4: the 0–7 outline plus the underside edges; only the far end's flange top edge 8–9 goes
// to the hidden item.
case 5:
if (showItem != null)
{
for (int k = 0; k < 8; k++)
{
showItem.AddLine(points[k], points[(k + 1 == 8) ? 0 : (k + 1)]);
}
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[8], points[9]);
}
break;
// Flag 2|4, the 8–15 counterpart of case 5, hiding the near flange top edge 0–1.
case 6:
if (showItem != null)
{
for (int l = 8; l < 16; l++)
{
showItem.AddLine(points[l], points[(l + 1 == 16) ? 8 : (l + 1)]);
}
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[0], points[1]);
}
break;
case 7:
break;
// Top face 0-1-9-8 faces the view, so its rectangle is visible. The junction edges 3–11 and 6–14
// under the flange go to the hidden item unless HaveBrokenLine is set; in that case the callers
// draw them with pattern 2 instead.
case 8:
if (showItem != null)
{
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
}
if (hideItem != null && !HaveBrokenLine)
{
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 1|8: near end 0–7 with the top face; the far end's flange underside and web bottom edges
// and both junction edges are hidden.
case 9:
if (showItem != null)
{
for (int m = 0; m < 8; m++)
{
showItem.AddLine(points[m], points[(m + 1 == 8) ? 0 : (m + 1)]);
}
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
}
if (hideItem != null)
{
hideItem.AddLine(points[10], points[11]);
hideItem.AddLine(points[12], points[13]);
hideItem.AddLine(points[14], points[15]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 2|8: far end 8–15 with the top face; the near end's underside edges and both junction edges
// are hidden.
case 10:
if (showItem != null)
{
for (int n = 8; n < 16; n++)
{
showItem.AddLine(points[n], points[(n + 1 == 16) ? 8 : (n + 1)]);
}
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
}
if (hideItem != null)
{
hideItem.AddLine(points[2], points[3]);
hideItem.AddLine(points[4], points[5]);
hideItem.AddLine(points[6], points[7]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[6], points[14]);
}
break;
case 11:
case 12:
case 13:
case 14:
case 15:
break;
// Vector points away from +Z, so the −Vector faces show: the left flange end 1-2-10-9 and the
// web's left side 3-4-12-11, without the concave junction 3–11.
case 16:
if (showItem != null)
{
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
}
break;
// Flag 1|16: near outline plus the −Vector faces; the far end's right-hand edges 13–14 and 15–8
// are hidden.
case 17:
if (showItem != null)
{
for (int lowerIndex = 0; lowerIndex < 8; lowerIndex++)
{
showItem.AddLine(points[lowerIndex], points[(lowerIndex + 1 == 8) ? 0 : (lowerIndex + 1)]);
}
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
}
if (hideItem != null)
{
hideItem.AddLine(points[13], points[14]);
hideItem.AddLine(points[15], points[8]);
}
break;
// Flag 2|16: far outline plus the −Vector faces; the near end's right-hand edges 0–7, 7–6 and 6–5
// are hidden.
case 18:
if (showItem != null)
{
for (int upperIndex = 8; upperIndex < 16; upperIndex++)
{
showItem.AddLine(points[upperIndex], points[(upperIndex + 1 == 16) ? 8 : (upperIndex + 1)]);
}
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[4], points[12]);
}
if (hideItem != null)
{
hideItem.AddLine(points[0], points[7]);
hideItem.AddLine(points[7], points[6]);
hideItem.AddLine(points[6], points[5]);
}
break;
case 19:
break;
// Flag 4|16: underside and −Vector faces together, drawn with their shared length edges; the
// length edges at corners 0 and 6 are hidden.
case 20:
if (showItem != null)
{
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[3], points[11]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[0], points[8]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 1|4|16: case 20 plus the whole 0–7 outline; the far end's top and right-hand edges are
// hidden as well.
case 21:
if (showItem != null)
{
for (int lowerIndex2 = 0; lowerIndex2 < 8; lowerIndex2++)
{
showItem.AddLine(points[lowerIndex2], points[(lowerIndex2 + 1 == 8) ? 0 : (lowerIndex2 + 1)]);
}
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[3], points[11]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[8], points[9]);
hideItem.AddLine(points[13], points[14]);
hideItem.AddLine(points[15], points[8]);
hideItem.AddLine(points[0], points[8]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 2|4|16: case 20 plus the whole 8–15 outline, hiding the near end's top and right-hand
// edges.
case 22:
if (showItem != null)
{
for (int upperIndex2 = 8; upperIndex2 < 16; upperIndex2++)
{
showItem.AddLine(points[upperIndex2], points[(upperIndex2 + 1 == 16) ? 8 : (upperIndex2 + 1)]);
}
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[3], points[11]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[0], points[1]);
hideItem.AddLine(points[5], points[6]);
hideItem.AddLine(points[7], points[0]);
hideItem.AddLine(points[0], points[8]);
hideItem.AddLine(points[6], points[14]);
}
break;
case 23:
break;
// Flag 8|16: top face with the −Vector faces; the length edges at corners 3, 5, 6 and 7 are
// hidden.
case 24:
if (showItem != null)
{
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
}
if (hideItem != null)
{
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[5], points[13]);
hideItem.AddLine(points[6], points[14]);
hideItem.AddLine(points[7], points[15]);
}
break;
// Flag 1|8|16: case 24 plus the 0–7 outline; the remaining far-end edges are hidden.
case 25:
if (showItem != null)
{
for (int o = 0; o < 8; o++)
{
showItem.AddLine(points[o], points[(o + 1 == 8) ? 0 : (o + 1)]);
}
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[9], points[10]);
showItem.AddLine(points[11], points[12]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
}
if (hideItem != null)
{
hideItem.AddLine(points[10], points[11]);
hideItem.AddLine(points[12], points[13]);
hideItem.AddLine(points[13], points[14]);
hideItem.AddLine(points[14], points[15]);
hideItem.AddLine(points[15], points[8]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[5], points[13]);
hideItem.AddLine(points[6], points[14]);
hideItem.AddLine(points[7], points[15]);
}
break;
// Flag 2|8|16: case 24 plus the 8–15 outline; the remaining near-end edges are hidden.
case 26:
if (showItem != null)
{
for (int p = 8; p < 16; p++)
{
showItem.AddLine(points[p], points[(p + 1 == 16) ? 8 : (p + 1)]);
}
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[1], points[2]);
showItem.AddLine(points[3], points[4]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
}
if (hideItem != null)
{
hideItem.AddLine(points[2], points[3]);
hideItem.AddLine(points[4], points[5]);
hideItem.AddLine(points[5], points[6]);
hideItem.AddLine(points[6], points[7]);
hideItem.AddLine(points[7], points[0]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[5], points[13]);
hideItem.AddLine(points[6], points[14]);
hideItem.AddLine(points[7], points[15]);
}
break;
case 27:
case 28:
case 29:
case 30:
case 31:
break;
// Vector points toward +Z, so the +Vector faces show: the web's right side 5-6-14-13 and the right
// flange end 7-0-8-15, without the concave junction 6–14.
case 32:
if (showItem != null)
{
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
showItem.AddLine(points[0], points[8]);
}
break;
// Flag 1|32: near outline plus the +Vector faces; the far end's left-hand edges 9–10 and 11–12 are
// hidden.
case 33:
if (showItem != null)
{
for (int q = 0; q < 8; q++)
{
showItem.AddLine(points[q], points[(q + 1 == 8) ? 0 : (q + 1)]);
}
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
showItem.AddLine(points[0], points[8]);
}
if (hideItem != null)
{
hideItem.AddLine(points[9], points[10]);
hideItem.AddLine(points[11], points[12]);
}
break;
// Flag 2|32: far outline plus the +Vector faces; the near end's left-hand edges 1–2 and 3–4 are
// hidden.
case 34:
if (showItem != null)
{
for (int r = 8; r < 16; r++)
{
showItem.AddLine(points[r], points[(r + 1 == 16) ? 8 : (r + 1)]);
}
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
showItem.AddLine(points[0], points[8]);
}
if (hideItem != null)
{
hideItem.AddLine(points[1], points[2]);
hideItem.AddLine(points[3], points[4]);
}
break;
case 35:
break;
// Flag 4|32: underside and +Vector faces; the length edges at corners 1 and 3 are hidden.
case 36:
if (showItem != null)
{
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[6], points[14]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[1], points[9]);
hideItem.AddLine(points[3], points[11]);
}
break;
// Flag 1|4|32: case 36 plus the 0–7 outline, with the far end's top and left-hand edges hidden.
case 37:
if (showItem != null)
{
for (int s = 0; s < 8; s++)
{
showItem.AddLine(points[s], points[(s + 1 == 8) ? 0 : (s + 1)]);
}
showItem.AddLine(points[10], points[11]);
showItem.AddLine(points[12], points[13]);
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[14], points[15]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[6], points[14]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[8], points[9]);
hideItem.AddLine(points[9], points[10]);
hideItem.AddLine(points[11], points[12]);
hideItem.AddLine(points[1], points[9]);
hideItem.AddLine(points[3], points[11]);
}
break;
// Flag 2|4|32: case 36 plus the 8–15 outline, with the near end's top and left-hand edges hidden.
case 38:
if (showItem != null)
{
for (int t = 8; t < 16; t++)
{
showItem.AddLine(points[t], points[(t + 1 == 16) ? 8 : (t + 1)]);
}
showItem.AddLine(points[2], points[3]);
showItem.AddLine(points[4], points[5]);
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[6], points[7]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[2], points[10]);
showItem.AddLine(points[4], points[12]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[6], points[14]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[0], points[1]);
hideItem.AddLine(points[1], points[2]);
hideItem.AddLine(points[3], points[4]);
hideItem.AddLine(points[1], points[9]);
hideItem.AddLine(points[3], points[11]);
}
break;
case 39:
break;
// Flag 8|32: top face with the +Vector faces; the length edges at corners 2, 3, 4 and 6 are
// hidden.
case 40:
if (showItem != null)
{
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[2], points[10]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[4], points[12]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 1|8|32: case 40 plus the 0–7 outline; the far end's remaining edges are hidden.
case 41:
if (showItem != null)
{
for (int u = 0; u < 8; u++)
{
showItem.AddLine(points[u], points[(u + 1 == 8) ? 0 : (u + 1)]);
}
showItem.AddLine(points[8], points[9]);
showItem.AddLine(points[13], points[14]);
showItem.AddLine(points[15], points[8]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[9], points[10]);
hideItem.AddLine(points[10], points[11]);
hideItem.AddLine(points[11], points[12]);
hideItem.AddLine(points[12], points[13]);
hideItem.AddLine(points[14], points[15]);
hideItem.AddLine(points[2], points[10]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[4], points[12]);
hideItem.AddLine(points[6], points[14]);
}
break;
// Flag 2|8|32: case 40 plus the 8–15 outline; the near end's remaining edges are hidden.
case 42:
if (showItem != null)
{
for (int v = 8; v < 16; v++)
{
showItem.AddLine(points[v], points[(v + 1 == 16) ? 8 : (v + 1)]);
}
showItem.AddLine(points[0], points[1]);
showItem.AddLine(points[5], points[6]);
showItem.AddLine(points[7], points[0]);
showItem.AddLine(points[0], points[8]);
showItem.AddLine(points[1], points[9]);
showItem.AddLine(points[5], points[13]);
showItem.AddLine(points[7], points[15]);
}
if (hideItem != null)
{
hideItem.AddLine(points[1], points[2]);
hideItem.AddLine(points[2], points[3]);
hideItem.AddLine(points[3], points[4]);
hideItem.AddLine(points[4], points[5]);
hideItem.AddLine(points[6], points[7]);
hideItem.AddLine(points[2], points[10]);
hideItem.AddLine(points[3], points[11]);
hideItem.AddLine(points[4], points[12]);
hideItem.AddLine(points[6], points[14]);
}
break;
}
}

/// <summary>
/// Hatches every face group whose bit is set, using the same bit-to-face mapping as AddDrawItemTo.
/// Bits are tested independently, so any combination works and flag 0 adds nothing. The end outline
/// is not convex, so each end is hatched as two quads: the flange (0,7,2,1) and the web below it
/// (6,5,4,3). Example with HeightB 100, ThicknessA 10, ThicknessB 10 and HeightA 100: the flange
/// quad spans x −50..50, y −10..0, and the web quad spans x −5..5, y −100..−10.
/// </summary>
private void AddHatchItemTo(IAddDrawItem item, HatchStyle hatchStyle, PointArray points, byte direction)
{
// Bit 1: the 0–7 end, flange quad then web quad.
if ((direction & 1) != 0)
{
item.AddHatch(points[0], points[7], points[2], points[1], hatchStyle);
item.AddHatch(points[6], points[5], points[4], points[3], hatchStyle);
}
// Bit 2: the 8–15 end, split the same way.
if ((direction & 2) != 0)
{
item.AddHatch(points[8], points[9], points[10], points[15], hatchStyle);
item.AddHatch(points[11], points[12], points[13], points[14], hatchStyle);
}
// Bit 4: the two flange undersides and the web bottom.
if ((direction & 4) != 0)
{
item.AddHatch(points[2], points[3], points[11], points[10], hatchStyle);
item.AddHatch(points[4], points[5], points[13], points[12], hatchStyle);
item.AddHatch(points[6], points[7], points[15], points[14], hatchStyle);
}
// Bit 8: the flange top.
if ((direction & 8) != 0)
{
item.AddHatch(points[0], points[1], points[9], points[8], hatchStyle);
}
// Bit 16: the left flange end and the web's left side.
if ((direction & 16) != 0)
{
item.AddHatch(points[1], points[2], points[10], points[9], hatchStyle);
item.AddHatch(points[3], points[4], points[12], points[11], hatchStyle);
}
// Bit 32: the web's right side and the right flange end.
if ((direction & 32) != 0)
{
item.AddHatch(points[5], points[6], points[14], points[13], hatchStyle);
item.AddHatch(points[7], points[0], points[8], points[15], hatchStyle);
}
}

/// <summary>
/// Same face selection and corner order as AddHatchItemTo, emitted as paint primitives for
/// Explode2D.
/// </summary>
private void AddPaintItemTo(PrimitiveCreator items, PointArray points, byte direction)
{
if ((direction & 1) != 0)
{
items.AddPaint(points[0], points[7], points[2], points[1]);
items.AddPaint(points[6], points[5], points[4], points[3]);
}
if ((direction & 2) != 0)
{
items.AddPaint(points[8], points[9], points[10], points[15]);
items.AddPaint(points[11], points[12], points[13], points[14]);
}
if ((direction & 4) != 0)
{
items.AddPaint(points[2], points[3], points[11], points[10]);
items.AddPaint(points[4], points[5], points[13], points[12]);
items.AddPaint(points[6], points[7], points[15], points[14]);
}
if ((direction & 8) != 0)
{
items.AddPaint(points[0], points[1], points[9], points[8]);
}
if ((direction & 16) != 0)
{
items.AddPaint(points[1], points[2], points[10], points[9]);
items.AddPaint(points[3], points[4], points[12], points[11]);
}
if ((direction & 32) != 0)
{
items.AddPaint(points[5], points[6], points[14], points[13]);
items.AddPaint(points[7], points[0], points[8], points[15]);
}
}

/// <summary>
/// Same faces again, as polylines in a FillItem for AddDrawItemsToDrawEntity. The three face tables
/// share their order, so hatch, paint and fill cover identical areas.
/// </summary>
private void AddPaintItemTo(FillItem item, PointArray points, byte direction)
{
if ((direction & 1) != 0)
{
item.AddPolyline(points[0], points[7], points[2], points[1]);
item.AddPolyline(points[6], points[5], points[4], points[3]);
}
if ((direction & 2) != 0)
{
item.AddPolyline(points[8], points[9], points[10], points[15]);
item.AddPolyline(points[11], points[12], points[13], points[14]);
}
if ((direction & 4) != 0)
{
item.AddPolyline(points[2], points[3], points[11], points[10]);
item.AddPolyline(points[4], points[5], points[13], points[12]);
item.AddPolyline(points[6], points[7], points[15], points[14]);
}
if ((direction & 8) != 0)
{
item.AddPolyline(points[0], points[1], points[9], points[8]);
}
if ((direction & 16) != 0)
{
item.AddPolyline(points[1], points[2], points[10], points[9]);
item.AddPolyline(points[3], points[4], points[12], points[11]);
}
if ((direction & 32) != 0)
{
item.AddPolyline(points[5], points[6], points[14], points[13]);
item.AddPolyline(points[7], points[0], points[8], points[15]);
}
}

/// <summary>
/// Packs the signs of the Z components of Normal, YVector and Vector into the bit pairs 1/2, 4/8
/// and 16/32. A face group's bit is set when its outward direction has positive Z: bit 1 for the
/// 0–7 end when Normal.Z is negative and bit 2 for the 8–15 end when it is positive. Bits 4/8 work
/// the same way for the bottom and top, and bits 16/32 for the −Vector and +Vector sides. Example:
/// Normal (0,0,1) with Vector (1,0,0) gives 2, which draws only the 8–15 outline.
/// </summary>
private byte GetDirectionFlag(ValleLia.Math.Point normal, ValleLia.Math.Point vector)
{
byte directionFlag;
double z;
// YVector is recomputed from the arguments because callers pass directions that the drawing
// surface has already transformed, not the stored fields.
ValleLia.Math.Point point = ValleLia.Math.Point.Cross(normal, vector);
byte b = 0;
z = normal.Z;
// Components within 0.001 of zero set no bit, so a face seen edge-on drops out of the flag.
if (z <= -0.001)
{
b = 1;
}
else if (z >= 0.001)
{
b = 2;
}
z = point.Z;
if (z <= -0.001)
{
b |= (byte)4u;
}
else if (z >= 0.001)
{
b |= (byte)8u;
}
z = vector.Z;
if (z <= -0.001)
{
b |= (byte)16u;
}
else if (z >= 0.001)
{
b |= (byte)32u;
}
// At most one bit of each pair is set, so results range from 0 to 42 (32|8|2).
directionFlag = b;
return directionFlag;
}

/// <summary>
/// Builds sixteen corners. 0–7 trace the T outline on the end at BasePoint − Normal·Depth/2, and
/// 8–15 repeat it shifted by Normal·Depth. With Vector as +x, YVector as +y, HeightB 100, HeightA
/// 100, ThicknessA 10 and ThicknessB 10, corners 0–7 are (50,0), (−50,0), (−50,−10), (−5,−10),
/// (−5,−100), (5,−100), (5,−10), (50,−10).
/// </summary>
private static PointArray GetPoints(ValleLia.Math.Point basePoint, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double heightA, double heightB, double thicknessA, double thicknessB, double depth)
{
PointArray points;
PointArray pointArray;
int index;
ValleLia.Math.Point point;
ValleLia.Math.Point point2;
ValleLia.Math.Point point3;
pointArray = new PointArray();
ValleLia.Math.Point point4 = ValleLia.Math.Point.Cross(normal, vector);
ValleLia.Math.Point point5 = normal * (depth * 0.5);
ValleLia.Math.Point point6 = vector * (heightB * 0.5);
ValleLia.Math.Point point7 = point4 * heightA;
// point3 first holds the center of the flange top on the 0–7 end; point and point2 are the
// flange's top corners on either side of it.
point3 = basePoint - point5;
point = point3 + point6;
point2 = point3 - point6;
// point8 and point9 are the bottom corners of the enclosing rectangle; the web's bottom corners
// are stepped in from them.
ValleLia.Math.Point point8 = point3 - point6 - point7;
ValleLia.Math.Point point9 = point3 + point6 - point7;
// point3 is reused as the step from a flange end to the nearer web face, (HeightB − ThicknessB)/2;
// with 100 and 10 that is 45.
point3 = vector * ((heightB - thicknessB) * 0.5);
ValleLia.Math.Point thicknessVector = point4 * thicknessA;
pointArray.Add(point);
pointArray.Add(point2);
pointArray.Add(point2 - thicknessVector);
pointArray.Add(point2 - thicknessVector + point3);
pointArray.Add(point8 + point3);
pointArray.Add(point9 - point3);
pointArray.Add(point - thicknessVector - point3);
pointArray.Add(point - thicknessVector);
// point2 is reused as the full-length offset for the 8–15 copy; the loop reads indices 0–7 while
// appending, so the new points land at 8–15 in the same order.
point2 = normal * depth;
index = 0;
while (index < 8)
{
ValleLia.Math.Point point10;
point10 = pointArray[index] + point2;
pointArray.Add(point10);
index++;
}
points = pointArray;
return points;
}

/// <summary>
/// T形鋼の底面ポイントリストを返します。
/// </summary>
/// <returns>ポイントリスト</returns>
public PointArray GetLowerEdges()
{
// Computes the same eight points as indices 0–7 of Edges, using the stored fields and YVector
// directly; its formulas must stay in step with GetPoints for the two to agree.
PointArray pointArray;
PointArray result;
ValleLia.Math.Point point;
ValleLia.Math.Point point2;
pointArray = new PointArray();
ValleLia.Math.Point point3 = Normal * (Depth * 0.5);
ValleLia.Math.Point point4 = Vector * HeightB * 0.5;
ValleLia.Math.Point point5 = YVector * HeightA;
point2 = BasePoint - point3;
ValleLia.Math.Point point6 = point2 + point4;
ValleLia.Math.Point point7 = point2 - point4;
ValleLia.Math.Point point8 = point2 - point4 - point5;
ValleLia.Math.Point point9 = point2 + point4 - point5;
point = Vector * ((HeightB - ThicknessB) * 0.5);
point2 = YVector * ThicknessA;
pointArray.Add(point6);
pointArray.Add(point7);
pointArray.Add(point7 - point2);
pointArray.Add(point7 - point2 + point);
pointArray.Add(point8 + point);
pointArray.Add(point9 - point);
pointArray.Add(point6 - point2 - point);
pointArray.Add(point6 - point2);
result = pointArray;
return result;
}

/// <summary>
/// T形鋼のメッシュを作成して返します。
/// </summary>
/// <param name="divideSetting">分割数</param>
/// <returns>メッシュ</returns>
public override ValleLia.Math.Mesh? CreateMesh(DivideSetting divideSetting)
{
ValleLia.Math.Mesh? result;
// Delegates with gap 0, so the mesh corners equal Edges.
result = SteelOfTType.CreateMesh(this.BasePoint, this.Normal, this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth, 0.0);
return result;
}

/// <summary>
/// 端からgapの距離だけ広げたメッシュを作成して返します。
/// </summary>
/// <param name="basePoint">基準点</param>
/// <param name="normal">法線ベクトル</param>
/// <param name="vector">水平方向ベクトル</param>
/// <param name="heightA">高さA</param>
/// <param name="heightB">高さB</param>
/// <param name="thicknessA">厚さA</param>
/// <param name="thicknessB">厚さB</param>
/// <param name="depth">奥行</param>
/// <param name="gap">隙間</param>
/// <returns>メッシュ</returns>
public static ValleLia.Math.Mesh? CreateMesh(ValleLia.Math.Point basePoint, ValleLia.Math.Point normal, ValleLia.Math.Point vector, double heightA, double heightB, double thicknessA, double thicknessB, double depth, double gap)
{
ValleLia.Math.Mesh? result;
ValleLia.Math.Mesh mesh;
PointArray points;
// A nonzero gap offsets every face outward by gap. BasePoint moves up gap along YVector and each
// size grows by 2·gap, so the top, bottom, flange ends, end faces, flange undersides and web sides
// all move out by gap. Example with gap 1, HeightA 100 and ThicknessA 10: the top moves to 1, the
// bottom to −101, and the flange underside to 1 − 12 = −11.
if (gap != 0.0)
{
ValleLia.Math.Point point = ValleLia.Math.Point.Cross(normal, vector) * gap;
basePoint += point;
double growth;
growth = gap * 2.0;
heightA = growth + heightA;
heightB = growth + heightB;
depth = growth + depth;
thicknessA = growth + thicknessA;
thicknessB = growth + thicknessB;
}
points = SteelOfTType.GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth);
mesh = new ValleLia.Math.Mesh();
// Vertices keep the GetPoints numbering, so the face indices below refer to the same corners as
// the drawing code.
mesh.AddVertex(points);
mesh.AddLoopFace(0, 8, 8);
// Both ends are closed as two quads each, flange then web, split as in the hatching. The 8–15 end
// lists its corners in the reverse order of the 0–7 end.
mesh.AddFace(0, 7, 2, 1);
mesh.AddFace(6, 5, 4, 3);
mesh.AddFace(8, 9, 10, 15);
mesh.AddFace(11, 12, 13, 14);
result = mesh;
return result;
}

/// <summary>
/// 複製を作成して返します。
/// </summary>
/// <returns>図形データ</returns>
public override Primitive? Clone()
{
Primitive? clone;
SteelOfTType? steelOfTType;
// Starts from a new instance and lets Copy fill both the base fields and the T-section fields.
steelOfTType = new SteelOfTType();
steelOfTType.Copy(this);
clone = steelOfTType;
return clone;
}

/// <summary>
/// 図形データを複製します。
/// </summary>
/// <param name="sourcePrimitive">複製する図形データ</param>
public override void Copy(Primitive? sourcePrimitive)
{
SteelOfTType? steelOfTType;
// Base data is copied for any source. The T-section fields are copied only when the source is a
// SteelOfTType; otherwise they keep their current values.
base.Copy(sourcePrimitive);
steelOfTType = sourcePrimitive as SteelOfTType;
if (steelOfTType != null)
{
this.PenColor = steelOfTType.PenColor;
this.PenWidth = steelOfTType.PenWidth;
this.PenPattern = steelOfTType.PenPattern;
this.HatchStyle = steelOfTType.HatchStyle;
this.HatchPitch = steelOfTType.HatchPitch;
this.HatchWidth = steelOfTType.HatchWidth;
this.CGColor = steelOfTType.CGColor;
this.BasePoint = steelOfTType.BasePoint;
this.Normal = steelOfTType.Normal;
this.Vector = steelOfTType.Vector;
this.HeightA = steelOfTType.HeightA;
this.HeightB = steelOfTType.HeightB;
this.ThicknessA = steelOfTType.ThicknessA;
this.ThicknessB = steelOfTType.ThicknessB;
this.Depth = steelOfTType.Depth;
this.HaveBrokenLine = steelOfTType.HaveBrokenLine;
}
}

/// <summary>
/// 辞書からデータを読み込みます。
/// </summary>
/// <param name="reader">辞書リーダー</param>
/// <param name="key">キー</param>
public override void Read(DictionaryReader reader, String key)
{
// Keys are the given prefix plus the field name, matching Write.
base.Read(reader, key);
reader.ReadInt16(key + "PenColor", ref PenColor);
reader.ReadInt16(key + "PenWidth", ref PenWidth);
reader.ReadInt16(key + "PenPattern", ref PenPattern);
reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
// PenColor is read before this so that a missing CGColor can fall back to that palette entry's
// ARGB; an index the palette rejects yields 0.
if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
{
if (Application.Colors.IsEnableIndex(this.PenColor))
{
CGColor = (uint)Application.Colors[this.PenColor].Color.ToArgb();
}
else
{
CGColor = 0u;
}
}
reader.ReadPoint(key + "BasePoint", ref BasePoint);
// Normal and Vector use ReadVector while BasePoint uses ReadPoint, matching WriteVector and
// WritePoint in Write.
reader.ReadVector(key + "Normal", ref Normal);
reader.ReadVector(key + "Vector", ref Vector);
reader.ReadDouble(key + "HeightA", ref HeightA);
reader.ReadDouble(key + "HeightB", ref HeightB);
reader.ReadDouble(key + "ThicknessA", ref ThicknessA);
reader.ReadDouble(key + "ThicknessB", ref ThicknessB);
reader.ReadDouble(key + "Depth", ref Depth);
reader.ReadBoolean(key + "HaveBrokenLine", ref HaveBrokenLine);
}

/// <summary>
/// 辞書にデータを書き込みます。
/// </summary>
/// <param name="writer">辞書ライター</param>
/// <param name="key">キー</param>
public override void Write(DictionaryWriter writer, String key)
{
bool haveBrokenLine;
double depth;
double thicknessB;
double thicknessA;
double heightB;
double heightA;
uint cGColor;
short hatchWidth;
float hatchPitch;
short hatchStyle;
short penPattern;
short penWidth;
short penColor;
// Writes the base data first, then the sixteen keys that Read expects, each prefixed by key.
base.Write(writer, key);
penColor = this.PenColor;
writer.WriteInt16(key + "PenColor", penColor);
penWidth = this.PenWidth;
writer.WriteInt16(key + "PenWidth", penWidth);
penPattern = this.PenPattern;
writer.WriteInt16(key + "PenPattern", penPattern);
hatchStyle = this.HatchStyle;
writer.WriteInt16(key + "HatchStyle", hatchStyle);
hatchPitch = this.HatchPitch;
writer.WriteSingle(key + "HatchPitch", hatchPitch);
hatchWidth = this.HatchWidth;
writer.WriteInt16(key + "HatchWidth", hatchWidth);
cGColor = this.CGColor;
writer.WriteUInt32(key + "CGColor", cGColor);
writer.WritePoint(key + "BasePoint", this.BasePoint);
writer.WriteVector(key + "Normal", this.Normal);
writer.WriteVector(key + "Vector", this.Vector);
heightA = this.HeightA;
writer.WriteDouble(key + "HeightA", heightA);
heightB = this.HeightB;
writer.WriteDouble(key + "HeightB", heightB);
thicknessA = this.ThicknessA;
writer.WriteDouble(key + "ThicknessA", thicknessA);
thicknessB = this.ThicknessB;
writer.WriteDouble(key + "ThicknessB", thicknessB);
depth = this.Depth;
writer.WriteDouble(key + "Depth", depth);
haveBrokenLine = this.HaveBrokenLine;
writer.WriteBoolean(key + "HaveBrokenLine", haveBrokenLine);
}

/// <summary>
/// 図形の描画要素を描画エンティティに追加します。
/// </summary>
/// <param name="drawEntity">描画エンティティ</param>
/// <param name="drawingSurface">DrawingSurface</param>
public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface? drawingSurface)
{
// Works on local copies so the surface transform never changes the stored fields.
ValleLia.Math.Point basePoint = this.BasePoint;
ValleLia.Math.Point normal = this.Normal;
ValleLia.Math.Point vector2 = this.Vector;
double depth = this.Depth;
double thicknessA = this.ThicknessA;
double thicknessB = this.ThicknessB;
double heightA = this.HeightA;
double heightB = this.HeightB;
// Positions get the matrix and then TransformScale. Directions get only the matrix, and lengths
// get only the scale. The direction flag is taken from the transformed directions, so the face
// choice follows the current view.
if (drawingSurface != null)
{
basePoint *= drawingSurface.TransformMatrix;
basePoint *= drawingSurface.TransformScale;
normal *= drawingSurface.TransformMatrix;
vector2 *= drawingSurface.TransformMatrix;
depth *= drawingSurface.TransformScale;
thicknessA *= drawingSurface.TransformScale;
thicknessB *= drawingSurface.TransformScale;
heightA *= drawingSurface.TransformScale;
heightB *= drawingSurface.TransformScale;
}
byte directionFlag = this.GetDirectionFlag(normal, vector2);
PointArray points = SteelOfTType.GetPoints(basePoint, normal, vector2, heightA, heightB, thicknessA, thicknessB, depth);
GdiItem? gdiItem = null;
GdiItem? gdiItem2 = null;
// No visible item is made when NoneShowPart is set. None is made either when the entity has
// finished hidden-line processing, this piece takes part in it (HL_NoneHiddenLine off) and it is
// not HideShowPart.
if (!(this.NoneShowPart || drawEntity.FinishedHiddenLine && !this.HL_NoneHiddenLine && !this.HideShowPart))
{
gdiItem = new GdiItem();
gdiItem.Hide = this.HideShowPart;
gdiItem.PenColor = this.PenColor;
gdiItem.PenWidth = this.PenWidth;
gdiItem.PenPattern = this.PenPattern;
// With HaveBrokenLine set and the top face in view (flags 8, 9, 10), the web edges under the
// flange go into their own item with pen pattern 2. That item is added to the entity before the
// main visible one.
if (this.HaveBrokenLine)
{
switch (directionFlag)
{
case 8:
case 9:
case 10:
GdiItem gdiItem3 = new GdiItem();
gdiItem3.Hide = this.HideShowPart;
gdiItem3.PenColor = this.PenColor;
gdiItem3.PenWidth = this.PenWidth;
gdiItem3.PenPattern = 2;
ValleLia.Math.Point point = points[11];
ValleLia.Math.Point point2 = points[3];
gdiItem3.AddLine(point2, point);
ValleLia.Math.Point point3 = points[14];
ValleLia.Math.Point point4 = points[6];
gdiItem3.AddLine(point4, point3);
drawEntity.AddGdiItem(gdiItem3);
break;
}
}
}
// The hidden item is always flagged Hide and receives the edges that AddDrawItemTo marks as
// behind.
if (!this.NoneHidePart)
{
gdiItem2 = new GdiItem();
gdiItem2.Hide = true;
gdiItem2.PenColor = this.PenColor;
gdiItem2.PenWidth = this.PenWidth;
gdiItem2.PenPattern = this.PenPattern;
}
// A single AddDrawItemTo call fills whichever items exist; a null item simply loses its half of
// the edges.
if (gdiItem != null || gdiItem2 != null)
{
this.AddDrawItemTo(gdiItem, gdiItem2, points, directionFlag);
if (gdiItem != null)
{
drawEntity.AddGdiItem(gdiItem);
}
if (gdiItem2 != null)
{
drawEntity.AddGdiItem(gdiItem2);
}
}
// Hatching uses the same suppression rule as the visible lines and is also skipped for HatchStyle
// 0 or when GetHatchStyle returns null.
if (!(this.NoneShowPart || this.HatchStyle == 0 || drawEntity.FinishedHiddenLine && !this.HL_NoneHiddenLine && !this.HideShowPart))
{
float hatchPitch = this.HatchPitch;
short hatchStyle = this.HatchStyle;
HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
if (hatchStyle2 != null)
{
GdiItem gdiItem3 = new GdiItem();
gdiItem3.Hide = this.HideShowPart;
gdiItem3.PenColor = this.PenColor;
gdiItem3.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle2, this.HatchWidth);
gdiItem3.PenPattern = 1;
this.AddHatchItemTo(gdiItem3, hatchStyle2, points, directionFlag);
drawEntity.AddGdiItem(gdiItem3);
}
}
// Paint does not depend on the line rules; it needs only ShowPaint and an entity without
// NonePaint.
if (this.ShowPaint && !drawEntity.NonePaint)
{
FillItem fillItem = new FillItem();
fillItem.PenColor = this.PenColor;
fillItem.Alpha = this.AlphaPaint;
fillItem.Always = this.AlwaysPaint;
this.AddPaintItemTo(fillItem, points, directionFlag);
drawEntity.AddFillItem(fillItem);
}
}

/// <summary>
/// 図形の隠線情報を隠線要素リストに追加します。
/// </summary>
/// <param name="hiddenEntity">隠線エンティティ</param>
/// <param name="drawingSurface">DrawingSurface</param>
public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface? drawingSurface)
{
// Applies the same local transform as AddDrawItemsToDrawEntity, so the edges, hatching and meshes
// here line up with the drawn ones.
ValleLia.Math.Point point = this.BasePoint;
ValleLia.Math.Point point2 = this.Normal;
ValleLia.Math.Point vector2 = this.Vector;
double depth = this.Depth;
double thicknessA = this.ThicknessA;
double thicknessB = this.ThicknessB;
double heightA = this.HeightA;
double heightB = this.HeightB;
if (drawingSurface != null)
{
point *= drawingSurface.TransformMatrix;
point *= drawingSurface.TransformScale;
point2 *= drawingSurface.TransformMatrix;
vector2 *= drawingSurface.TransformMatrix;
depth *= drawingSurface.TransformScale;
thicknessA *= drawingSurface.TransformScale;
thicknessB *= drawingSurface.TransformScale;
heightA *= drawingSurface.TransformScale;
heightB *= drawingSurface.TransformScale;
}
HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
hiddenEntityItem.CrossLinePenColor = this.PenColor;
hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
// Edges and hatching are supplied only when the part is shown, not hidden, takes part in
// hidden-line removal, and the entity has not finished it. The meshes below are added in every
// case.
if (!(this.NoneShowPart || this.HideShowPart || this.HL_NoneHiddenLine || hiddenEntity.FinishedHiddenLine))
{
byte directionFlag = this.GetDirectionFlag(point2, vector2);
PointArray points = SteelOfTType.GetPoints(point, point2, vector2, heightA, heightB, thicknessA, thicknessB, depth);
// A single-bit flag means one face group faces the view. For any combination HiddenLineInItem is
// set true; for single bits it keeps its initial value.
switch (directionFlag)
{
case 1:
case 2:
case 4:
case 8:
case 16:
case 32:
break;
default:
hiddenEntityItem.HiddenLineInItem = true;
break;
}
// The broken web lines go in a separate item with both hidden-line switches false, added to the
// entity before the main item, and carry pattern 2 as in drawing.
if (this.HaveBrokenLine)
{
switch (directionFlag)
{
case 8:
case 9:
case 10:
HiddenLine hiddenLine = new HiddenLine();
hiddenLine.PenColor = this.PenColor;
hiddenLine.PenWidth = this.PenWidth;
hiddenLine.PenPattern = 2;
ValleLia.Math.Point point3 = points[11];
ValleLia.Math.Point point4 = points[3];
hiddenLine.AddLine(point4, point3);
ValleLia.Math.Point point5 = points[14];
ValleLia.Math.Point point6 = points[6];
hiddenLine.AddLine(point6, point5);
HiddenEntityItem hiddenEntityItem2 = new HiddenEntityItem();
hiddenEntityItem2.HiddenLineInEntity = false;
hiddenEntityItem2.HiddenLineInItem = false;
hiddenEntityItem2.CrossLinePenColor = this.PenColor;
hiddenEntityItem2.CrossLinePenWidth = this.PenWidth;
hiddenEntityItem2.CrossLinePenPattern = this.PenPattern;
hiddenEntityItem2.HiddenLines.Add(hiddenLine);
hiddenEntity.Add(hiddenEntityItem2);
break;
}
}
HiddenLine hiddenLine2 = new HiddenLine();
hiddenLine2.PenColor = this.PenColor;
hiddenLine2.PenWidth = this.PenWidth;
hiddenLine2.PenPattern = this.PenPattern;
// Only visible edges are collected here: hideItem is null, so the behind edges of each case are
// dropped.
this.AddDrawItemTo(hiddenLine2, null, points, directionFlag);
hiddenEntityItem.HiddenLines.Add(hiddenLine2);
short hatchStyle = this.HatchStyle;
if (hatchStyle != 0)
{
float hatchPitch = this.HatchPitch;
HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
if (hatchStyle2 != null)
{
HiddenLine hiddenLine3 = new HiddenLine();
hiddenLine3.PenColor = this.PenColor;
hiddenLine3.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle2, this.HatchWidth);
hiddenLine3.PenPattern = 1;
this.AddHatchItemTo(hiddenLine3, hatchStyle2, points, directionFlag);
hiddenEntityItem.HiddenLines.Add(hiddenLine3);
}
}
}
// The mesh is built from the transformed values, then DeleteBackFace and PurgeVertex are applied.
// The static CreateMesh always returns a new mesh, so the dereference holds.
ValleLia.Math.Mesh? mesh = SteelOfTType.CreateMesh(point, point2, vector2, heightA, heightB, thicknessA, thicknessB, depth, 0.0);
mesh.DeleteBackFace();
mesh.PurgeVertex();
// The same mesh instance is added to up to four lists, so a change made through one list shows in
// the others.
if (!this.HL_NoneHideMesh)
{
hiddenEntityItem.HideMeshes.Add(mesh);
// A gap mesh is made only when hide meshes are on, gap meshes are not suppressed and the entity's
// Gap is positive. The gap is applied to the already transformed sizes.
if (!this.HL_NoneGapHideMesh)
{
float gap = hiddenEntity.Gap;
if (0.0f < gap)
{
ValleLia.Math.Mesh? mesh2 = SteelOfTType.CreateMesh(point, point2, vector2, heightA, heightB, thicknessA, thicknessB, depth, gap);
mesh2.DeleteBackFace();
mesh2.PurgeVertex();
hiddenEntityItem.GapHideMeshes.Add(mesh2);
}
}
}
if (!this.HL_NoneCrossLineMesh)
{
hiddenEntityItem.CrossLineMeshes.Add(mesh);
}
if (!this.HL_NoneHideMeshInEntity)
{
hiddenEntityItem.HideMeshesInEntity.Add(mesh);
}
if (!this.HL_NoneCrossLineMeshInEntity)
{
hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
}
hiddenEntity.Add(hiddenEntityItem);
}

/// <summary>
/// 図形の陰面生成情報を陰面生成要素リストに追加します。
/// </summary>
/// <param name="shadingEntity">陰面生成エンティティ</param>
/// <param name="createSettings">陰面生成設定</param>
public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
{
// Unlike drawing and hidden-line output, shading uses the stored values with no surface transform.
ValleLia.Math.Point point = this.BasePoint;
ValleLia.Math.Point point2 = this.Normal;
ValleLia.Math.Point vector2 = this.Vector;
double depth = this.Depth;
double thicknessA = this.ThicknessA;
double thicknessB = this.ThicknessB;
double heightA = this.HeightA;
double heightB = this.HeightB;
if (!(this.NoneShowPart || this.HideShowPart))
{
ShadingItem shadingItem = new ShadingItem();
shadingItem.Color = this.CGColor;
shadingItem.AlphaType = this.ShadingAlphaType;
PointArray points = SteelOfTType.GetPoints(point, point2, vector2, heightA, heightB, thicknessA, thicknessB, depth);
// Vertices 0–7 carry −Normal and 8–15 carry +Normal, the outward directions of the two end caps.
ValleLia.Math.Point normal = -point2;
for (int i = 0; i < 8; i++)
{
ValleLia.Math.Point point3 = points[i];
shadingItem.AddVertex(point3, normal);
}
normal = point2;
for (int j = 8; j < 16; j++)
{
ValleLia.Math.Point point4 = points[j];
shadingItem.AddVertex(point4, normal);
}
// Each side face gets four vertices of its own (k, next, next+8, k+8), so face k occupies indices
// 16+4k to 19+4k with its own normal. Example: k=2, the left flange underside, uses corners 2, 3,
// 11, 10 at indices 24–27 with normal −YVector.
for (int k = 0; k < 8; k++)
{
int nextCorner = (k + 1 == 8) ? 0 : (k + 1);
int upperCorner = k + 8;
int index = nextCorner + 8;
// Normals by side: k=0 is the flange top (+YVector); 1 and 3 face −Vector; 2, 4 and 6 face
// −YVector; 5 and 7 face +Vector. k=0 has no switch case, so this branch replaces the +Normal left
// over from the end-cap loop.
if (k == 0)
{
normal = this.YVector;
}
switch (k)
{
case 1:
case 3:
normal = -vector2;
break;
case 2:
case 4:
case 6:
normal = -this.YVector;
break;
case 5:
case 7:
normal = vector2;
break;
}
ValleLia.Math.Point point6 = points[k];
shadingItem.AddVertex(point6, normal);
ValleLia.Math.Point point7 = points[nextCorner];
shadingItem.AddVertex(point7, normal);
ValleLia.Math.Point point8 = points[index];
shadingItem.AddVertex(point8, normal);
ValleLia.Math.Point point9 = points[upperCorner];
shadingItem.AddVertex(point9, normal);
}
// The end caps reuse the flange/web split from hatching and meshing, on the end vertices 0–15
// added first.
shadingItem.AddTriangle(0, 7, 2, 1);
shadingItem.AddTriangle(6, 5, 4, 3);
shadingItem.AddTriangle(8, 9, 10, 15);
shadingItem.AddTriangle(11, 12, 13, 14);
// l runs 18, 22, …, 46, so the eight calls pass (16,17,18,19) through (44,45,46,47), one per side
// face.
for (int l = 18; l < 50; l += 4)
{
shadingItem.AddTriangle((short)(l - 2), (short)(l - 1), (short)l, (short)(l + 1));
}
// Edge lines use only the end vertices 0–15. Each corner adds its length edge m–m+8 and its
// outline edges on both ends, 24 lines in all.
if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
{
for (int m = 0; m < 8; m++)
{
Int32 nextEdgeCorner;
nextEdgeCorner = (m + 1 == 8) ? 0 : (m + 1);
int upperEdgeCorner = m + 8;
Int16 edgeCorner = (short)m;
shadingItem.AddLine(edgeCorner, (short)upperEdgeCorner);
shadingItem.AddLine(edgeCorner, (short)nextEdgeCorner);
shadingItem.AddLine((short)upperEdgeCorner, (short)(nextEdgeCorner + 8));
}
}
shadingEntity.Add(shadingItem);
}
}

/// <summary>
/// 図形の内部で生成した形状を返します。
/// </summary>
/// <param name="explode2DSettings">2D分解の設定データ</param>
/// <param name="envelopeData">外周線生成、投影画層データ</param>
/// <returns>図形リスト</returns>
public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData? envelopeData)
{
PrimitiveList result;
PrimitiveList primitiveList;
ValleLia.Math.Point normal;
ValleLia.Math.Point vector;
Box boundingBox;
double depth;
double thicknessA;
double thicknessB;
double heightA;
double heightB;
byte directionFlag;
PointArray points;
// Works in model coordinates without any surface transform; a bounding box wholly outside the
// range returns an empty list.
primitiveList = new PrimitiveList();
normal = this.Normal;
vector = this.Vector;
boundingBox = this.GetBoundingBox();
if (explode2DSettings.Range.Contains3D(boundingBox) != ValleLia.Math.Rectangle.ContainsRes.Out)
{
depth = this.Depth;
thicknessA = this.ThicknessA;
thicknessB = this.ThicknessB;
heightA = this.HeightA;
heightB = this.HeightB;
directionFlag = this.GetDirectionFlag(normal, vector);
points = SteelOfTType.GetPoints(this.BasePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth);
// Lines and hatching are skipped for NoneShowPart, HideShowPart or PaintOnly, and for a finished
// hidden-line pass this piece takes part in.
if (!(this.NoneShowPart || this.HideShowPart || explode2DSettings.PaintOnly || explode2DSettings.FinishedHiddenLine && !this.HL_NoneHiddenLine))
{
PrimitiveCreator primitiveCreator4;
primitiveCreator4 = new PrimitiveCreator();
primitiveCreator4.PenColor = this.PenColor;
primitiveCreator4.PenWidth = this.PenWidth;
primitiveCreator4.PenPattern = this.PenPattern;
// The PrimitiveCreator collects plain primitives. Each one gets this piece's HL_NoneHiddenLine, is
// exploded again with a null envelope, and its results are appended.
this.AddDrawItemTo(primitiveCreator4, null, points, directionFlag);
System.Collections.Generic.List<Primitive>.Enumerator enumerator = primitiveCreator4.List.GetEnumerator();
try
{
while (enumerator.MoveNext())
{
Primitive current;
current = enumerator.Current;
current.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
}
}
finally
{
((IDisposable)enumerator).Dispose();
}
// Broken web lines for flags 8–10 follow the same path as in drawing, with pen pattern 2.
if (this.HaveBrokenLine)
{
switch (directionFlag)
{
case 8:
case 9:
case 10:
PrimitiveCreator primitiveCreator5 = new PrimitiveCreator();
primitiveCreator5.PenColor = this.PenColor;
primitiveCreator5.PenWidth = this.PenWidth;
primitiveCreator5.PenPattern = 2;
ValleLia.Math.Point point2 = points[11];
ValleLia.Math.Point point3 = points[3];
primitiveCreator5.AddLine(point3, point2);
ValleLia.Math.Point point4 = points[14];
ValleLia.Math.Point point5 = points[6];
primitiveCreator5.AddLine(point5, point4);
System.Collections.Generic.List<Primitive>.Enumerator enumerator2 = primitiveCreator5.List.GetEnumerator();
try
{
while (enumerator2.MoveNext())
{
Primitive current2;
current2 = enumerator2.Current;
current2.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
primitiveList.AddRange(current2.Explode2D(explode2DSettings, null));
}
}
finally
{
((IDisposable)enumerator2).Dispose();
}
break;
}
}
short hatchStyle = this.HatchStyle;
if (hatchStyle != 0)
{
float hatchPitch = this.HatchPitch;
HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
if (hatchStyle2 != null)
{
PrimitiveCreator primitiveCreator6 = new PrimitiveCreator();
primitiveCreator6.PenColor = this.PenColor;
primitiveCreator6.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle2, this.HatchWidth);
primitiveCreator6.PenPattern = 1;
this.AddHatchItemTo(primitiveCreator6, hatchStyle2, points, directionFlag);
System.Collections.Generic.List<Primitive>.Enumerator enumerator3 = primitiveCreator6.List.GetEnumerator();
try
{
while (enumerator3.MoveNext())
{
Primitive current3;
current3 = enumerator3.Current;
current3.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
primitiveList.AddRange(current3.Explode2D(explode2DSettings, null));
}
}
finally
{
((IDisposable)enumerator3).Dispose();
}
}
}
}
// Paint needs ShowPaint. NonePaint blocks it unless AlwaysPaint is set, while PaintOnly blocks it
// when AlwaysPaint is set. Paint primitives do not receive HL_NoneHiddenLine.
if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint))
{
PrimitiveCreator primitiveCreator6;
primitiveCreator6 = new PrimitiveCreator();
primitiveCreator6.PenColor = this.PenColor;
primitiveCreator6.AlphaPaint = this.AlphaPaint;
primitiveCreator6.AlwaysPaint = this.AlwaysPaint;
this.AddPaintItemTo(primitiveCreator6, points, directionFlag);
System.Collections.Generic.List<Primitive>.Enumerator enumerator4 = primitiveCreator6.List.GetEnumerator();
try
{
while (enumerator4.MoveNext())
{
Primitive current4;
current4 = enumerator4.Current;
primitiveList.AddRange(current4.Explode2D(explode2DSettings, null));
}
}
finally
{
((IDisposable)enumerator4).Dispose();
}
}
}
result = primitiveList;
return result;
}

/// <summary>
/// DrawingSurfaceで指定された設定を適用し、検索ポイントを追加します。
/// </summary>
/// <param name="searchPoints">検索ポイント一覧</param>
/// <param name="drawingSurface">DrawingSurface</param>
public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface? drawingSurface)
{
// Snap targets come from Edges in model space; drawingSurface is handed on to each call.
PointArray edges = this.Edges;
// Points: the web-bottom midpoints on both ends, and the two top corners plus their midpoint on
// each end.
searchPoints.AddPrimitivePoint((edges[12] + edges[13]) * 0.5, drawingSurface);
searchPoints.AddPrimitivePoint((edges[5] + edges[4]) * 0.5, drawingSurface);
searchPoints.AddPrimitivePoint(edges[9], drawingSurface);
searchPoints.AddPrimitivePoint((edges[9] + edges[8]) * 0.5, drawingSurface);
searchPoints.AddPrimitivePoint(edges[8], drawingSurface);
searchPoints.AddPrimitivePoint(edges[0], drawingSurface);
searchPoints.AddPrimitivePoint((edges[0] + edges[1]) * 0.5, drawingSurface);
searchPoints.AddPrimitivePoint(edges[1], drawingSurface);
// Lines: the top-face rectangle 9-8-0-1, the flange-end verticals on both ends, and the rectangle
// 10-15-7-2 at flange-underside level.
searchPoints.AddPrimitiveLine(edges[9], edges[8], drawingSurface);
searchPoints.AddPrimitiveLine(edges[8], edges[0], drawingSurface);
searchPoints.AddPrimitiveLine(edges[0], edges[1], drawingSurface);
searchPoints.AddPrimitiveLine(edges[1], edges[9], drawingSurface);
searchPoints.AddPrimitiveLine(edges[10], edges[9], drawingSurface);
searchPoints.AddPrimitiveLine(edges[15], edges[8], drawingSurface);
searchPoints.AddPrimitiveLine(edges[7], edges[0], drawingSurface);
searchPoints.AddPrimitiveLine(edges[2], edges[1], drawingSurface);
searchPoints.AddPrimitiveLine(edges[10], edges[15], drawingSurface);
searchPoints.AddPrimitiveLine(edges[15], edges[7], drawingSurface);
searchPoints.AddPrimitiveLine(edges[7], edges[2], drawingSurface);
searchPoints.AddPrimitiveLine(edges[2], edges[10], drawingSurface);
searchPoints.AddPrimitiveLine((edges[12] + edges[13]) * 0.5, (edges[5] + edges[4]) * 0.5, drawingSurface);
searchPoints.AddPrimitiveLine((edges[11] + edges[14]) * 0.5, (edges[6] + edges[3]) * 0.5, drawingSurface);
searchPoints.AddPrimitiveLine(edges[12], edges[13], drawingSurface);
searchPoints.AddPrimitiveLine(edges[13], edges[5], drawingSurface);
searchPoints.AddPrimitiveLine(edges[5], edges[4], drawingSurface);
searchPoints.AddPrimitiveLine(edges[4], edges[12], drawingSurface);
searchPoints.AddPrimitiveLine(edges[14], edges[6], drawingSurface);
searchPoints.AddPrimitiveLine(edges[3], edges[11], drawingSurface);
searchPoints.AddPrimitiveLine(edges[12], edges[11], drawingSurface);
searchPoints.AddPrimitiveLine(edges[13], edges[14], drawingSurface);
searchPoints.AddPrimitiveLine(edges[5], edges[6], drawingSurface);
searchPoints.AddPrimitiveLine(edges[4], edges[3], drawingSurface);
}

/// <summary>
/// 平行移動します。
/// </summary>
/// <param name="vector">移動ベクトル</param>
public override void Move(ValleLia.Math.Point vector)
{
// Only BasePoint moves; directions and sizes do not depend on position.
this.BasePoint += vector;
}

/// <summary>
/// 回転します。
/// </summary>
/// <param name="mat">回転行列</param>
public override void Rotate(Matrix mat)
{
// BasePoint turns about the origin with the matrix, and Normal and Vector turn with it, so YVector
// follows.
this.BasePoint *= mat;
this.Normal *= mat;
this.Vector *= mat;
}

/// <summary>
/// 拡大、縮小します。
/// </summary>
/// <param name="scale">スケール</param>
public override void Scale(double scale)
{
// Scales about the origin: BasePoint and every length are multiplied, while Normal and Vector stay
// as they are. Example: scale 2 moves (10,0,0) to (20,0,0) and HeightA 100 to 200.
this.BasePoint *= scale;
this.HeightA = this.HeightA * scale;
this.HeightB = this.HeightB * scale;
this.ThicknessA = this.ThicknessA * scale;
this.ThicknessB = this.ThicknessB * scale;
this.Depth = this.Depth * scale;
}

/// <summary>
/// 図形データを反転します。
/// </summary>
/// <param name="x">X軸反転</param>
/// <param name="y">Y軸反転</param>
/// <param name="z">Z軸反転</param>
public override void Reverse(bool x, bool y, bool z)
{
// Nothing changes when no axis is chosen. Normal gets the parameterless Reverse before the axis
// mirror, while BasePoint and Vector get only the mirror. YVector is not stored; it follows from
// the results through Cross(Normal, Vector).
if (x || y || z)
{
this.BasePoint.Reverse(x, y, z);
this.Vector.Reverse(x, y, z);
this.Normal.Reverse();
this.Normal.Reverse(x, y, z);
}
}

/// <summary>
/// 図形のバウンディングボックスを返します。
/// </summary>
/// <returns>ボックス</returns>
public override Box GetBoundingBox()
{
Box result;
Box box;
// The box uses the enclosing HeightB-by-HeightA section, not the T outline. It is oriented by
// Normal and Vector and placed at CenterOfLower; Explode2D tests it against its range.
box = new Box();
box.Width = this.HeightB;
box.Height = this.HeightA;
box.Depth = this.Depth;
box.Center = this.CenterOfLower;
box.Normal = this.Normal;
box.Vector = this.Vector;
result = box;
return result;
}

/// <summary>
/// パラメータを取得し、パラメータプロバイダに設定します。
/// targetNameはパラメータの名前の先頭に付けられます。
/// </summary>
/// <param name="targetName">パラメータ名の付属文字列</param>
/// <param name="parameter">パラメータプロバイダ</param>
public override void GetParameter(String targetName, SettingsProvider parameter)
{
uint cGColor;
short hatchWidth;
float hatchPitch;
short hatchStyle;
short penPattern;
short penWidth;
short penColor;
// Publishes the same sixteen values under the same names as Write, each prefixed with targetName;
// SetParameter reads them back.
penColor = this.PenColor;
parameter.SetValue(targetName + "PenColor", penColor);
penWidth = this.PenWidth;
parameter.SetValue(targetName + "PenWidth", penWidth);
penPattern = this.PenPattern;
parameter.SetValue(targetName + "PenPattern", penPattern);
hatchStyle = this.HatchStyle;
parameter.SetValue(targetName + "HatchStyle", hatchStyle);
hatchPitch = this.HatchPitch;
parameter.SetValue(targetName + "HatchPitch", hatchPitch);
hatchWidth = this.HatchWidth;
parameter.SetValue<Int16>(targetName + "HatchWidth", hatchWidth);
cGColor = this.CGColor;
parameter.SetValue(targetName + "CGColor", cGColor);
parameter.SetValue(targetName + "BasePoint", this.BasePoint);
parameter.SetValue(targetName + "Normal", this.Normal);
parameter.SetValue(targetName + "Vector", this.Vector);
double heightA = this.HeightA;
parameter.SetValue(targetName + "HeightA", heightA);
double heightB = this.HeightB;
parameter.SetValue(targetName + "HeightB", heightB);
double thicknessA = this.ThicknessA;
parameter.SetValue(targetName + "ThicknessA", thicknessA);
double thicknessB = this.ThicknessB;
parameter.SetValue(targetName + "ThicknessB", thicknessB);
double depth = this.Depth;
parameter.SetValue(targetName + "Depth", depth);
bool haveBrokenLine = this.HaveBrokenLine;
parameter.SetValue(targetName + "HaveBrokenLine", haveBrokenLine);
}

/// <summary>
/// パラメータプロバイダの情報を取得し、設定します。
/// targetNameはパラメータの名前の先頭に付けられます。
/// </summary>
/// <param name="targetName">パラメータ名の付属文字列</param>
/// <param name="parameter">パラメータプロバイダ</param>
public override void SetParameter(String targetName, SettingsProvider parameter)
{
// Reads the sixteen names that GetParameter writes, directly into the fields by ref.
parameter.GetValue(targetName + "PenColor", ref PenColor);
parameter.GetValue(targetName + "PenWidth", ref PenWidth);
parameter.GetValue(targetName + "PenPattern", ref PenPattern);
parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
parameter.GetValue(targetName + "CGColor", ref CGColor);
parameter.GetValue(targetName + "BasePoint", ref BasePoint);
parameter.GetValue(targetName + "Normal", ref Normal);
parameter.GetValue(targetName + "Vector", ref Vector);
parameter.GetValue(targetName + "HeightA", ref HeightA);
parameter.GetValue(targetName + "HeightB", ref HeightB);
parameter.GetValue(targetName + "ThicknessA", ref ThicknessA);
parameter.GetValue(targetName + "ThicknessB", ref ThicknessB);
parameter.GetValue(targetName + "Depth", ref Depth);
parameter.GetValue(targetName + "HaveBrokenLine", ref HaveBrokenLine);
}

/// <summary>
/// パラメトリック点のパラメータを取得し、パラメータプロバイダに設定します。
/// targetNameはパラメータの名前の先頭に付けられます。
/// </summary>
/// <param name="targetName">パラメータ名の付属文字列</param>
/// <param name="parameter">パラメータプロバイダ</param>
public override void GetParametricPointParameter(String targetName, SettingsProvider parameter)
{
// BasePoint is the only parametric point this shape exposes.
parameter.SetValue(targetName + "BasePoint", this.BasePoint);
}

/// <summary>
/// パラメトリック軸のパラメータを取得し、パラメータプロバイダに設定します。
/// targetNameはパラメータの名前の先頭に付けられます。
/// </summary>
/// <param name="vectorBaseAxis">基準となる軸</param>
/// <param name="axis">ベクトルの軸</param>
/// <param name="targetName">パラメータ名の付属文字列</param>
/// <param name="parameter">パラメータプロバイダ</param>
public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, String? targetName, SettingsProvider parameter)
{
ValleLia.Math.Point[] array;
double depth;
double heightA;
double heightB;
// The order Vector, YVector, Normal maps the piece's own axes to X, Y and Z for GetNearAxis.
array = new [] {
    this.Vector,
    this.YVector,
    this.Normal
};
ParameterAxis nearAxis = this.GetNearAxis(axis, vectorBaseAxis, array);
// X publishes HeightB, Y publishes HeightA and Z publishes Depth, each the size along that local
// axis; any other result publishes nothing.
switch (nearAxis)
{
case ParameterAxis.X:
heightB = this.HeightB;
parameter.SetValue(targetName + "HeightB", heightB);
break;
case ParameterAxis.Y:
heightA = this.HeightA;
parameter.SetValue(targetName + "HeightA", heightA);
break;
case ParameterAxis.Z:
depth = this.Depth;
parameter.SetValue(targetName + "Depth", depth);
break;
}
}

/// <summary>
/// ペン色を返します。
/// </summary>
/// <returns>ペン色</returns>
public override Int16 GetPenColor()
{
Int16 result;
result = this.PenColor;
return result;
}

/// <summary>
/// ペン幅を返します。
/// </summary>
/// <returns>ペン幅</returns>
public override Int16 GetPenWidth()
{
Int16 result;
result = this.PenWidth;
return result;
}

/// <summary>
/// ペンパターンを返します。
/// </summary>
/// <returns>ペンパターン</returns>
public override Int16 GetPenPattern()
{
Int16 result;
result = this.PenPattern;
return result;
}

/// <summary>
/// ハッチングスタイルを返します。
/// </summary>
/// <returns>ハッチングスタイル</returns>
public override Int16 GetHatchStyle()
{
Int16 result;
result = this.HatchStyle;
return result;
}

/// <summary>
/// ハッチングピッチを返します。
/// </summary>
/// <returns>ハッチングピッチ</returns>
public override Single GetHatchPitch()
{
Single result;
result = this.HatchPitch;
return result;
}

/// <summary>
/// ハッチングペンの比率を返します。
/// </summary>
/// <returns>ハッチングペンの比率</returns>
public override Int16 GetHatchWidth()
{
Int16 result;
result = this.HatchWidth;
return result;
}

/// <summary>
/// CG色を返します。
/// </summary>
/// <returns>CG色</returns>
public override UInt32 GetCGColor()
{
UInt32 result;
result = this.CGColor;
return result;
}

/// <summary>
/// ペン色を設定します。
/// </summary>
/// <param name="penColor">ペン色</param>
public override void SetPenColor(Int16 penColor)
{
this.PenColor = penColor;
}

/// <summary>
/// ペン幅を設定します。
/// </summary>
/// <param name="penWidth">ペン幅</param>
public override void SetPenWidth(Int16 penWidth)
{
this.PenWidth = penWidth;
}

/// <summary>
/// ペンパターンを設定します。
/// </summary>
/// <param name="penPattern">ペンパターン</param>
public override void SetPenPattern(Int16 penPattern)
{
this.PenPattern = penPattern;
}

/// <summary>
/// ハッチングスタイルを設定します。
/// </summary>
/// <param name="hatchStyle">ハッチングスタイル</param>
public override void SetHatchStyle(Int16 hatchStyle)
{
this.HatchStyle = hatchStyle;
}

/// <summary>
/// ハッチングピッチを設定します。
/// </summary>
/// <param name="hatchPitch">ハッチングピッチ</param>
public override void SetHatchPitch(Single hatchPitch)
{
this.HatchPitch = hatchPitch;
}

/// <summary>
/// ハッチングペンの比率を設定します。
/// </summary>
/// <param name="hatchWidth">ハッチングペンの比率</param>
public override void SetHatchWidth(Int16 hatchWidth)
{
this.HatchWidth = hatchWidth;
}

/// <summary>
/// CG色を設定します。
/// </summary>
/// <param name="cgColor">CG色</param>
public override void SetCGColor(UInt32 cgColor)
{
this.CGColor = cgColor;
}

/// <summary>
/// 基準点を返します。
/// </summary>
/// <returns>基準点</returns>
public override ValleLia.Math.Point GetBasePoint()
{
ValleLia.Math.Point result;
result = this.BasePoint;
return result;
}

/// <summary>
/// 図形がIfcSweptShapeで表現可能かどうかを返します。
/// </summary>
/// <returns>True: IfcSweptShape, False: IfcSweptShape以外</returns>
public override Boolean IsIfcSweptShape()
{
Boolean result;
// Reported true unconditionally, whatever the sizes.
result = true;
return result;
}

/// <summary>
/// 図形がIfcSurfaceModelで表現可能かどうかを返します。
/// </summary>
/// <returns>True: IfcSurfaceModel, False: IfcSurfaceModel以外</returns>
public override Boolean IsIfcSurfaceModelShape()
{
bool result;
// True as soon as any one of the five sizes is under 0.1, including negative sizes. Example:
// ThicknessB 0.05 with all other sizes at 10 gives true.
if (this.HeightA < 0.1 || this.HeightB < 0.1 || this.ThicknessA < 0.1 || this.ThicknessB < 0.1 || this.Depth < 0.1)
{
result = true;
return result;
}
result = false;
return result;
}

/// <summary>
/// 指定した図形データが指定した誤差の範囲内で近似しているかどうか返します。
/// </summary>
/// <param name="primitive">図形データ</param>
/// <param name="epsilon">誤差の範囲</param>
/// <returns>True:近似している、False:近似していない</returns>
public override Boolean IsNear(Primitive? primitive, Double epsilon)
{
Boolean result;
SteelOfTType? steelOfTType;
steelOfTType = primitive as SteelOfTType;
// Null or another primitive type is never near.
if (steelOfTType == null)
{
result = false;
return result;
}
// Placement and directions are compared first, then the five sizes, stopping at the first
// mismatch. Pen, hatch, color and HaveBrokenLine values are not compared.
if (!this.BasePoint.IsNear(steelOfTType.BasePoint, epsilon))
{
result = false;
return result;
}
if (!this.Normal.IsNear(steelOfTType.Normal, epsilon))
{
result = false;
return result;
}
if (!this.Vector.IsNear(steelOfTType.Vector, epsilon))
{
result = false;
return result;
}
if (!Calc.IsNearValue(this.HeightA, steelOfTType.HeightA, epsilon))
{
result = false;
return result;
}
if (!Calc.IsNearValue(this.HeightB, steelOfTType.HeightB, epsilon))
{
result = false;
return result;
}
if (!Calc.IsNearValue(this.ThicknessA, steelOfTType.ThicknessA, epsilon))
{
result = false;
return result;
}
if (!Calc.IsNearValue(this.ThicknessB, steelOfTType.ThicknessB, epsilon))
{
result = false;
return result;
}
result = Calc.IsNearValue(this.Depth, steelOfTType.Depth, epsilon);
return result;
}
}
