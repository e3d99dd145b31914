/*
 * Models a straight lipped channel (a web, a flange at each side of it and a lip turned inward at
 * each flange tip) from a base point, two direction vectors and five lengths, with either end
 * optionally cut at an angle. GetPoints turns these fields into a 56-point table that the other
 * methods index by fixed position: two 12-point end profiles, ten cut-axis points per end and six
 * lip-border points per end. For screen drawing, hidden-line output and 2D export, an uncut member
 * picks edges and faces from the table by the view mask of GetDirectionFlag. A member with a cut
 * at either end is meshed by CreateMesh and drawn from that mesh instead. Shading, snapping and
 * the bounding box read the table directly, and the remaining methods copy, persist, compare and
 * transform the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives{
 [Serializable()]
 public class SteelOfLipType:Primitive{
  /// <summary>
  /// Selects how one end of the member is cut. For the four cut values, GetPoints keeps one edge of
  /// the end profile fixed and tilts the end about it: Left keeps the web's outer edge (points 2
  /// and 3), Right keeps the flange tips carrying the lips (points 0, 1, 4 and 5), Top keeps the
  /// 3–4 flange and Bottom keeps the 1–2 flange. None leaves the end square.
  /// </summary>
  public enum CutTypeFlag{
   None,
   Left,
   Right,
   Top,
   Bottom,
   // other names the callers use: an end redrawn square is uncut
   Straight = None,
  };

  /// <summary>
  /// Palette index used for every line, hatch and fill this class emits. Read also uses it to
  /// derive CGColor when that value is absent.
  /// </summary>
  public short PenColor;
  public short PenWidth;
  /// <summary>
  /// Line pattern for outlines only. Broken lines use BrokenLinePenPattern and hatch lines use
  /// pattern 1.
  /// </summary>
  public short PenPattern;
  /// <summary>
  /// Hatch style number; 0 turns hatching off in every output path. This field has the same name as
  /// the type ValleLia.Tools.HatchStyle, so the class writes the type fully qualified wherever it
  /// needs it.
  /// </summary>
  public short HatchStyle;
  /// <summary>
  /// Passed together with HatchStyle to Application.HatchStyles.GetHatchStyle. A null result from
  /// that call also suppresses the hatch.
  /// </summary>
  public float HatchPitch;
  /// <summary>
  /// Converted by GetDrawingHatchPenWidth into the pen width of the hatch lines.
  /// </summary>
  public short HatchWidth;
  /// <summary>
  /// ARGB colour read only by shading output. It is kept separate from the palette index PenColor.
  /// </summary>
  public uint CGColor;
  
  /// <summary>
  /// Outer corner where the web meets the 1–2 flange, placed halfway along the member. GetPoints
  /// puts the lower end profile at BasePoint - Normal*Depth/2 and the upper one at BasePoint +
  /// Normal*Depth/2.
  /// </summary>
  public Math.Point BasePoint;
  /// <summary>
  /// Member axis, pointing from the lower end (profile points 0–11) to the upper end (points
  /// 12–23).
  /// </summary>
  public Math.Point Normal;
  /// <summary>
  /// Flange direction: the flanges run from the web toward +Vector. YVector = Normal × Vector gives
  /// the web direction.
  /// </summary>
  public Math.Point Vector;
  /// <summary>
  /// Web length, measured from BasePoint toward -YVector. It equals the distance between the outer
  /// faces of the two flanges.
  /// </summary>
  public double HeightA;
  /// <summary>
  /// Flange width, measured along Vector from the web's outer face to the flange tips.
  /// </summary>
  public double HeightB;
  /// <summary>
  /// Lip length, measured inward along YVector from each flange's outer face.
  /// </summary>
  public double HeightLip;
  /// <summary>
  /// Plate thickness. GetPoints offsets the inner contour (points 6–11) from the outer one by this
  /// amount.
  /// </summary>
  public double Thickness;
  /// <summary>
  /// Member length along Normal, centred on BasePoint.
  /// </summary>
  public double Depth;
  /// <summary>
  /// Turns on the broken-line layer for the view masks that IsShowBrokenLine accepts. AddDrawItemTo
  /// then leaves out the hidden lines that this layer redraws, so they are not drawn twice.
  /// </summary>
  public bool HaveBrokenLine;
  /// <summary>
  /// Pen pattern of the broken-line layer. It overrides PenPattern for those lines only.
  /// </summary>
  public const short BrokenLinePenPattern=2;
 
  /// <summary>
  /// Lower means the -Normal end (profile points 0–11) and upper means the +Normal end (points
  /// 12–23). Angles are in degrees. An angle of 0 gives tan 0 = 0, so it moves no point even when
  /// the type is not None.
  /// </summary>
  public CutTypeFlag CutTypeOfLower;
  public double CutAngleOfLower;
  public CutTypeFlag CutTypeOfUpper;
  public double CutAngleOfUpper;
 
  /// <summary>
  /// Layout of the GetPoints table: 0–11 lower profile loop, 12–23 upper loop, 24–33 and 34–43
  /// cut-axis points of the lower and upper ends, 44–49 and 50–55 lip-border points of the lower
  /// and upper ends. The draw, mesh and search code all index this layout directly.
  /// </summary>
  public const short SideIndexCount=12;
  public const short OtherSideIndexOffset=12;
  public const short CutAxisIndexOffset=24;
  public const short CutAxisIndexCount=10;
  public const short OtherSideCutAxisIndexOffset=34;
  public const short LipBorderIndexOffset=44;
  public const short LipBorderIndexCount=6;
  public const short OtherSideLipBorderIndexOffset=50;


  /// <summary>
  /// Cross product Normal × Vector, which completes the member's frame. GC.KeepAlive only keeps
  /// this instance reachable until the getter returns.
  /// </summary>
  public Math.Point YVector{
   get{
    try{
     Math.Point yVector=Math.Point.Cross(Normal,Vector);
     return yVector;
    }finally{
     GC.KeepAlive(this);
    }
   }
  }
  
  /// <summary>
  /// Centre of the lower end's bounding rectangle, ignoring any cut. From BasePoint it steps half
  /// of HeightB along Vector, half of HeightA toward -YVector and half of Depth back along Normal.
  /// Example: BasePoint at the origin, Normal (0,0,1), Vector (1,0,0) so YVector (0,1,0), HeightA
  /// 100, HeightB 50, Depth 200 gives (25,-50,-100).
  /// </summary>
  public Math.Point CenterOfLower{
   get{
    try{
     Math.Point offsetToBasePoint;

     Math.Point offsetFromCLtoTL=Normal*(Depth*0.5);

     Math.Point offsetFromCLtoCenter=YVector*(HeightA*0.5);
     Math.Point offsetToMiddle=Vector*(HeightB*0.5);
   
     offsetToBasePoint=offsetToMiddle-offsetFromCLtoCenter-offsetFromCLtoTL;
   
     Math.Point center=BasePoint+offsetToBasePoint;

     return center;
    }finally{
     GC.KeepAlive(this);
    }
   }
  }

  /// <summary>
  /// Bounding rectangle of the lower end in the plane of Vector and YVector, ignoring any cut.
  /// Height takes the web length HeightA and Width the flange width HeightB.
  /// </summary>
  public Math.Rectangle ShapeOfLower{
   get{
    Math.Point center;

    Math.Rectangle r=new Math.Rectangle();
    r.Normal=Normal;
    r.Vector=Vector;
    center=CenterOfLower;
    r.Center=center;
    r.Height=HeightA;
    r.Width=HeightB;
   
    return r;
   }
  }

  /// <summary>
  /// The full 56-point table for the stored fields, rebuilt on every access. Callers that index it
  /// several times keep it in a local, as GetLowerEdges and AddSearchPoints do.
  /// </summary>
  public PointArray Edges{
   get{
    try{
     PointArray borderPoints=
     GetPoints(BasePoint,Normal,Vector,HeightA,HeightB,HeightLip,Thickness,Depth,CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper);
   
     return borderPoints;
    }finally{
     GC.KeepAlive(this);
    }
   }
  }

  #region CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper付の頂点を求める

  /// <summary>
  /// Shifts p1 along normal by its distance from p2 times tan(angle). Points farther from the
  /// reference therefore move more, and the end becomes tilted by angle about the reference edge.
  /// Example: p1 50 away from p2 at angle 30 moves 50 × tan 30° ≈ 28.9; angle 0 leaves p1 in place.
  /// The angle goes through Angle.ToRadian before System.Math.Tan.
  /// </summary>
  private static Math.Point Cutting(Math.Point p1,Math.Point p2,Math.Point normal,double angle){
   double length;
   Math.Point p;

   length = p2.Distance(p1);
   p = normal * length * System.Math.Tan(Angle.ToRadian(angle));
   
   return p1+p;
  }

  #endregion

  /// <summary>
  /// Always false: the member is a 3D solid.
  /// </summary>
  public override bool Is2D{
   [return:MarshalAs(UnmanagedType.U1)]get{return false;}
  }

  #region AddItemTo系

  /// <summary>
  /// Emits the outline of an uncut member for one view mask from GetDirectionFlag, listing edges of
  /// the 24 profile points by hand for each mask. Masks with bit 1 draw the whole lower loop 0–11,
  /// masks with bit 2 the whole upper loop 12–23, and side bits add edges running along the member.
  /// Lines facing the viewer go to showItem and lines behind it to hideItem; either may be null and
  /// is then skipped. A mask without a case, 0 included, draws nothing.
  /// </summary>
  private void AddDrawItemTo(IAddDrawItem showItem,IAddDrawItem hideItem,PointArray points,byte direction){
   switch(direction){
    // Bit 1 alone: the lower end is seen face on, so only its closed profile is drawn.
    case 1:
    if(showItem!=null){
     // j is i+1 except when i is 11, where it wraps back to point 0; the loop adds 12 segments.
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
    }
    break;

    // Bit 2 alone: the same closed profile for the upper end, 12 indices further on.
    case 2:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
    }
    break;

    case 4:
    if(showItem!=null){
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
    }
    if(hideItem!=null){
     if(HaveBrokenLine==false){
      hideItem.AddLine(points[7],points[19]);
      hideItem.AddLine(points[8],points[20]);
     }
    }
    break;

    // Bit 1 plus bit 4: the full lower loop, the upper-end edges still in view and the lines
    // joining them. The remaining upper-end edges and the inner corners go to the hidden item. The
    // cases below follow the same scheme for other pairs and triples of bits.
    case 5:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[12],points[23]);
     showItem.AddLine(points[21],points[22]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[11],points[23]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[13],points[14]);
     hideItem.AddLine(points[17],points[18]);
     hideItem.AddLine(points[19],points[20]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[18],points[19]);
     hideItem.AddLine(points[20],points[21]);
    }
    break;

    case 6:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[9],points[10]);
     showItem.AddLine(points[11],points[0]);
     showItem.AddLine(points[12],points[0]);
     showItem.AddLine(points[15],points[3]);
     showItem.AddLine(points[16],points[4]);
     showItem.AddLine(points[23],points[11]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[1],points[2]);
     hideItem.AddLine(points[5],points[6]);
     hideItem.AddLine(points[7],points[8]);
     hideItem.AddLine(points[19],points[7]);
     hideItem.AddLine(points[20],points[8]);
     hideItem.AddLine(points[6],points[7]);
     hideItem.AddLine(points[8],points[9]);
    }
    break;

    case 8:
    if(showItem!=null){
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
    }
    if(hideItem!=null){
     if(HaveBrokenLine==false){
      hideItem.AddLine(points[9],points[21]);
      hideItem.AddLine(points[10],points[22]);
     }
    }
    break;

    case 9:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[17],points[18]);
     showItem.AddLine(points[19],points[20]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[6],points[18]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[21],points[22]);
     hideItem.AddLine(points[12],points[23]);
     hideItem.AddLine(points[15],points[16]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[22],points[23]);
     hideItem.AddLine(points[20],points[21]);
    }
    break;

    case 10:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[5],points[6]);
     showItem.AddLine(points[7],points[8]);
     showItem.AddLine(points[13],points[1]);
     showItem.AddLine(points[14],points[2]);
     showItem.AddLine(points[17],points[5]);
     showItem.AddLine(points[18],points[6]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[3],points[4]);
     hideItem.AddLine(points[9],points[10]);
     hideItem.AddLine(points[11],points[0]);
     hideItem.AddLine(points[21],points[9]);
     hideItem.AddLine(points[22],points[10]);
     hideItem.AddLine(points[8],points[9]);
     hideItem.AddLine(points[10],points[11]);
    }
    break;

    // Bit 16 alone: the outer web face 2–3 is outlined. Four inner lines run behind it as hidden
    // lines unless HaveBrokenLine is set.
    case 16:
    if(showItem!=null){
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[3],points[15]);
    }
    if(hideItem!=null){
     if(HaveBrokenLine==false){
      hideItem.AddLine(points[6],points[18]);
      hideItem.AddLine(points[8],points[20]);
      hideItem.AddLine(points[9],points[21]);
      hideItem.AddLine(points[11],points[23]);
     }
    }
    break;

    case 17:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[18],points[19]);
     showItem.AddLine(points[22],points[23]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[6],points[18]);
     showItem.AddLine(points[11],points[23]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[21],points[22]);
     hideItem.AddLine(points[19],points[20]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[13],points[12]);
     hideItem.AddLine(points[17],points[16]);
     hideItem.AddLine(points[20],points[21]);
    }
    break;

    case 18:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[6],points[7]);
     showItem.AddLine(points[10],points[11]);
     showItem.AddLine(points[14],points[2]);
     showItem.AddLine(points[15],points[3]);
     showItem.AddLine(points[18],points[6]);
     showItem.AddLine(points[23],points[11]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[7],points[8]);
     hideItem.AddLine(points[9],points[10]);
     hideItem.AddLine(points[20],points[8]);
     hideItem.AddLine(points[21],points[9]);
     hideItem.AddLine(points[0],points[1]);
     hideItem.AddLine(points[4],points[5]);
     hideItem.AddLine(points[8],points[9]);
    }
    break;

    // Bit 4 plus bit 16: the web face and the 3–4 flange face are both shown, and every other line
    // along the member is hidden. IsShowBrokenLine rejects this mask, so these hidden lines are
    // emitted whatever HaveBrokenLine holds.
    case 20:
    if(showItem!=null){
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[14],points[15]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[0],points[12]);
     hideItem.AddLine(points[1],points[13]);
     hideItem.AddLine(points[5],points[17]);
     hideItem.AddLine(points[6],points[18]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[11],points[23]);
    }
    break;

    case 21:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[21],points[22]);
     showItem.AddLine(points[22],points[23]);
     showItem.AddLine(points[23],points[12]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[11],points[23]);
     showItem.AddLine(points[10],points[22]);
     showItem.AddLine(points[6],points[18]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[13],points[14]);
     hideItem.AddLine(points[19],points[20]);
     hideItem.AddLine(points[17],points[18]);
     hideItem.AddLine(points[1],points[13]);
     hideItem.AddLine(points[5],points[17]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[12],points[13]);
     hideItem.AddLine(points[16],points[17]);
     hideItem.AddLine(points[20],points[21]);
     hideItem.AddLine(points[18],points[19]);
    }
    break;

    case 22:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[6],points[7]);
     showItem.AddLine(points[9],points[10]);
     showItem.AddLine(points[10],points[11]);
     showItem.AddLine(points[11],points[0]);
     showItem.AddLine(points[12],points[0]);
     showItem.AddLine(points[14],points[2]);
     showItem.AddLine(points[15],points[3]);
     showItem.AddLine(points[16],points[4]);
     showItem.AddLine(points[18],points[6]);
     showItem.AddLine(points[22],points[10]);
     showItem.AddLine(points[23],points[11]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[1],points[2]);
     hideItem.AddLine(points[5],points[6]);
     hideItem.AddLine(points[7],points[8]);
     hideItem.AddLine(points[13],points[1]);
     hideItem.AddLine(points[17],points[5]);
     hideItem.AddLine(points[19],points[7]);
     hideItem.AddLine(points[20],points[8]);
     hideItem.AddLine(points[21],points[9]);
     hideItem.AddLine(points[0],points[1]);
     hideItem.AddLine(points[4],points[5]);
     hideItem.AddLine(points[8],points[9]);
    }
    break;

    case 24:
    if(showItem!=null){
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[14],points[15]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[0],points[12]);
     hideItem.AddLine(points[4],points[16]);
     hideItem.AddLine(points[5],points[17]);
     hideItem.AddLine(points[6],points[18]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[11],points[23]);
    }
    break;

    case 25:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[17],points[18]);
     showItem.AddLine(points[18],points[19]);
     showItem.AddLine(points[19],points[20]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[6],points[18]);
     showItem.AddLine(points[7],points[19]);
     showItem.AddLine(points[11],points[23]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[15],points[16]);
     hideItem.AddLine(points[21],points[22]);
     hideItem.AddLine(points[23],points[12]);
     hideItem.AddLine(points[0],points[12]);
     hideItem.AddLine(points[4],points[16]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[12],points[13]);
     hideItem.AddLine(points[16],points[17]);
     hideItem.AddLine(points[20],points[21]);
     hideItem.AddLine(points[22],points[23]);
    }
    break;

    case 26:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[5],points[6]);
     showItem.AddLine(points[6],points[7]);
     showItem.AddLine(points[7],points[8]);
     showItem.AddLine(points[13],points[1]);
     showItem.AddLine(points[14],points[2]);
     showItem.AddLine(points[15],points[3]);
     showItem.AddLine(points[17],points[5]);
     showItem.AddLine(points[18],points[6]);
     showItem.AddLine(points[19],points[7]);
     showItem.AddLine(points[23],points[11]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[3],points[4]);
     hideItem.AddLine(points[9],points[10]);
     hideItem.AddLine(points[11],points[0]);
     hideItem.AddLine(points[12],points[0]);
     hideItem.AddLine(points[16],points[4]);
     hideItem.AddLine(points[20],points[8]);
     hideItem.AddLine(points[21],points[9]);
     hideItem.AddLine(points[22],points[10]);
     hideItem.AddLine(points[0],points[1]);
     hideItem.AddLine(points[4],points[5]);
     hideItem.AddLine(points[8],points[9]);
     hideItem.AddLine(points[10],points[11]);
    }
    break;

    // Bit 32 alone: the lip faces 0–1 and 4–5 are outlined at both ends. Cut-axis points 25–26
    // (35–36 at the upper end) give the stretch of web seen between the lip tips, because they lie
    // HeightLip in from the web's outer corners.
    case 32:
    if(showItem!=null){
     showItem.AddLine(points[25],points[26]);
     showItem.AddLine(points[35],points[36]);
     showItem.AddLine(points[5],points[4]);
     showItem.AddLine(points[1],points[0]);
     showItem.AddLine(points[17],points[16]);
     showItem.AddLine(points[13],points[12]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[0],points[12]);
    }
    if(hideItem!=null){
     if(HaveBrokenLine==false){
      hideItem.AddLine(points[7],points[19]);
      hideItem.AddLine(points[10],points[22]);
     }
    }
    break;

    case 33:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[12],points[13]);
     showItem.AddLine(points[17],points[16]);
     showItem.AddLine(points[20],points[21]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[5],points[17]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[19],points[20]);
     hideItem.AddLine(points[21],points[22]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[14],points[15]);
     hideItem.AddLine(points[18],points[19]);
     hideItem.AddLine(points[22],points[23]);
    }
    break;

    case 34:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[0],points[1]);
     showItem.AddLine(points[4],points[5]);
     showItem.AddLine(points[8],points[9]);
     showItem.AddLine(points[12],points[0]);
     showItem.AddLine(points[13],points[1]);
     showItem.AddLine(points[16],points[4]);
     showItem.AddLine(points[17],points[5]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[7],points[8]);
     hideItem.AddLine(points[9],points[10]);
     hideItem.AddLine(points[19],points[7]);
     hideItem.AddLine(points[22],points[10]);
     hideItem.AddLine(points[2],points[3]);
     hideItem.AddLine(points[6],points[7]);
     hideItem.AddLine(points[10],points[11]);
    }
    break;

    // Bit 4 plus bit 32: the 3–4 flange face, both lip faces and their corners with the flanges
    // are shown. The inner corners behind them go to the hidden item.
    case 36:
    if(showItem!=null){
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[9],points[21]);
     showItem.AddLine(points[11],points[23]);
     showItem.AddLine(points[0],points[1]);
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[4],points[5]);
     showItem.AddLine(points[11],points[0]);
     showItem.AddLine(points[12],points[13]);
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[16],points[17]);
     showItem.AddLine(points[23],points[12]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[2],points[14]);
     hideItem.AddLine(points[6],points[18]);
     hideItem.AddLine(points[10],points[22]);
    }
    break;

    case 37:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[12],points[13]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[16],points[17]);
     showItem.AddLine(points[20],points[21]);
     showItem.AddLine(points[21],points[22]);
     showItem.AddLine(points[23],points[12]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[11],points[23]);
     showItem.AddLine(points[3],points[15]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[9],points[21]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[13],points[14]);
     hideItem.AddLine(points[17],points[18]);
     hideItem.AddLine(points[19],points[20]);
     hideItem.AddLine(points[2],points[14]);
     hideItem.AddLine(points[8],points[20]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[6],points[18]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[14],points[15]);
     hideItem.AddLine(points[18],points[19]);
     hideItem.AddLine(points[22],points[23]);
    }
    break;

    case 38:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[0],points[1]);
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[4],points[5]);
     showItem.AddLine(points[8],points[9]);
     showItem.AddLine(points[9],points[10]);
     showItem.AddLine(points[11],points[0]);
     showItem.AddLine(points[12],points[0]);
     showItem.AddLine(points[13],points[1]);
     showItem.AddLine(points[15],points[3]);
     showItem.AddLine(points[16],points[4]);
     showItem.AddLine(points[17],points[5]);
     showItem.AddLine(points[21],points[9]);
     showItem.AddLine(points[23],points[11]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[1],points[2]);
     hideItem.AddLine(points[5],points[6]);
     hideItem.AddLine(points[7],points[8]);
     hideItem.AddLine(points[14],points[2]);
     hideItem.AddLine(points[18],points[6]);
     hideItem.AddLine(points[19],points[7]);
     hideItem.AddLine(points[20],points[8]);
     hideItem.AddLine(points[22],points[10]);
     hideItem.AddLine(points[2],points[3]);
     hideItem.AddLine(points[6],points[7]);
     hideItem.AddLine(points[10],points[11]);
    }
    break;

    // Bit 8 plus bit 32: the counterpart of the previous case for the 1–2 flange, with the web's
    // far corners and the 3–4 flange's edges hidden.
    case 40:
    if(showItem!=null){
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[6],points[18]);
     showItem.AddLine(points[8],points[20]);
     showItem.AddLine(points[0],points[1]);
     showItem.AddLine(points[2],points[3]);
     showItem.AddLine(points[3],points[4]);
     showItem.AddLine(points[4],points[5]);
     showItem.AddLine(points[5],points[6]);
     showItem.AddLine(points[7],points[8]);
     showItem.AddLine(points[8],points[9]);
     showItem.AddLine(points[12],points[13]);
     showItem.AddLine(points[14],points[15]);
     showItem.AddLine(points[15],points[16]);
     showItem.AddLine(points[16],points[17]);
     showItem.AddLine(points[17],points[18]);
     showItem.AddLine(points[19],points[20]);
     showItem.AddLine(points[20],points[21]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[3],points[15]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[11],points[23]);
    }
    break;

    case 41:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i];
      Math.Point second=points[j];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[12],points[13]);
     showItem.AddLine(points[13],points[14]);
     showItem.AddLine(points[16],points[17]);
     showItem.AddLine(points[17],points[18]);
     showItem.AddLine(points[19],points[20]);
     showItem.AddLine(points[20],points[21]);
     showItem.AddLine(points[0],points[12]);
     showItem.AddLine(points[1],points[13]);
     showItem.AddLine(points[2],points[14]);
     showItem.AddLine(points[4],points[16]);
     showItem.AddLine(points[5],points[17]);
     showItem.AddLine(points[6],points[18]);
     showItem.AddLine(points[8],points[20]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[15],points[16]);
     hideItem.AddLine(points[21],points[22]);
     hideItem.AddLine(points[23],points[12]);
     hideItem.AddLine(points[3],points[15]);
     hideItem.AddLine(points[7],points[19]);
     hideItem.AddLine(points[9],points[21]);
     hideItem.AddLine(points[10],points[22]);
     hideItem.AddLine(points[11],points[23]);
     hideItem.AddLine(points[14],points[15]);
     hideItem.AddLine(points[18],points[19]);
     hideItem.AddLine(points[22],points[23]);
    }
    break;

    case 42:
    if(showItem!=null){
     for(int i=0;i<12;i++){
      int j;
      if(i!=11){j=i+1;}
       else{j=0;}
      Math.Point first=points[i+12];
      Math.Point second=points[j+12];
      showItem.AddLine(first,second);
     }
     showItem.AddLine(points[0],points[1]);
     showItem.AddLine(points[1],points[2]);
     showItem.AddLine(points[4],points[5]);
     showItem.AddLine(points[5],points[6]);
     showItem.AddLine(points[7],points[8]);
     showItem.AddLine(points[8],points[9]);
     showItem.AddLine(points[12],points[0]);
     showItem.AddLine(points[13],points[1]);
     showItem.AddLine(points[14],points[2]);
     showItem.AddLine(points[16],points[4]);
     showItem.AddLine(points[17],points[5]);
     showItem.AddLine(points[18],points[6]);
     showItem.AddLine(points[20],points[8]);
    }
    if(hideItem!=null){
     hideItem.AddLine(points[3],points[4]);
     hideItem.AddLine(points[9],points[10]);
     hideItem.AddLine(points[11],points[0]);
     hideItem.AddLine(points[15],points[3]);
     hideItem.AddLine(points[19],points[7]);
     hideItem.AddLine(points[21],points[9]);
     hideItem.AddLine(points[22],points[10]);
     hideItem.AddLine(points[23],points[11]);
     hideItem.AddLine(points[2],points[3]);
     hideItem.AddLine(points[6],points[7]);
     hideItem.AddLine(points[10],points[11]);
    }
    break;

    default:
    break;
   }
  }

  /// <summary>
  /// Hatches each quad from GetPaintItemPointsList with the given style. The paint overloads use
  /// the same quads, so hatch and fill always cover the same faces.
  /// </summary>
  private void AddHatchItemTo(IAddDrawItem item,ValleLia.Tools.HatchStyle hatchStyle,PointArray points,byte direction){
   foreach(Math.Point[] points4 in GetPaintItemPointsList(points,direction)){
    item.AddHatch(points4[0],points4[1],points4[2],points4[3],hatchStyle);
   }
  }

  /// <summary>
  /// Fill overload for Explode2D: each quad becomes a paint primitive in the creator.
  /// </summary>
  private void AddPaintItemTo(PrimitiveCreator items,PointArray points,byte direction){
   foreach(Math.Point[] points4 in GetPaintItemPointsList(points,direction)){
    items.AddPaint(points4[0],points4[1],points4[2],points4[3]);
   }
  }

  /// <summary>
  /// Fill overload for screen drawing: each quad is added to the fill item as a four-point
  /// polyline.
  /// </summary>
  private void AddPaintItemTo(FillItem item,PointArray points,byte direction){
   foreach(Math.Point[] points4 in GetPaintItemPointsList(points,direction)){
    item.AddPolyline(points4[0],points4[1],points4[2],points4[3]);
   }
  }

  #endregion

  #region GetPaintItemPointsList

  /// <summary>
  /// Lists the four-point quads that hatch and fill an uncut member for a view mask. Each bit adds
  /// the faces whose outward normal points toward +Z for that mask: bits 1 and 2 tile an end
  /// profile, bits 4 and 8 add faces facing -YVector and +YVector, and bits 16 and 32 add faces
  /// facing -Vector and +Vector. Mask 0 yields an empty list.
  /// </summary>
  private List<Math.Point[]> GetPaintItemPointsList(PointArray points, byte direction){
   List<Math.Point[]> points4list=new List<Math.Point[]>();

   // Five quads tile the lower profile, each pairing an outer segment with its inner offset: lip
   // 0–1/10–11, flange 1–2/9–10, web 2–3/8–9, flange 3–4/7–8 and lip 4–5/6–7.
   if((direction&1)!=0){
    points4list.Add(new Math.Point[]{points[0],points[1],points[10],points[11]});
    points4list.Add(new Math.Point[]{points[1],points[2],points[9],points[10]});
    points4list.Add(new Math.Point[]{points[2],points[3],points[8],points[9]});
    points4list.Add(new Math.Point[]{points[3],points[4],points[7],points[8]});
    points4list.Add(new Math.Point[]{points[4],points[5],points[6],points[7]});
   }
   // The same five quads for the upper profile, 12 indices further on.
   if((direction&2)!=0){
    points4list.Add(new Math.Point[]{points[12],points[13],points[22],points[23]});
    points4list.Add(new Math.Point[]{points[13],points[14],points[21],points[22]});
    points4list.Add(new Math.Point[]{points[14],points[15],points[20],points[21]});
    points4list.Add(new Math.Point[]{points[15],points[16],points[19],points[20]});
    points4list.Add(new Math.Point[]{points[16],points[17],points[18],points[19]});
   }

   // Faces facing +YVector: the outer face of the 1–2 flange, the end of the 4–5 lip and the inner
   // face of the 3–4 flange. When the mask is exactly 8 only the first face is listed; the other
   // two are added only when another bit is also set.
   if((direction&8)!=0){
    points4list.Add(new Math.Point[]{points[1],points[2],points[14],points[13]});
    if(direction!=8){
     points4list.Add(new Math.Point[]{points[5],points[6],points[18],points[17]});
     points4list.Add(new Math.Point[]{points[7],points[8],points[20],points[19]});
    }
   }

   // Faces facing -Vector: the web's outer face first, then the inner faces of both lips when the
   // mask also has another bit.
   if((direction&16)!=0){
    points4list.Add(new Math.Point[]{points[2],points[3],points[15],points[14]});
    if(direction!=16){
     points4list.Add(new Math.Point[]{points[6],points[7],points[19],points[18]});
     points4list.Add(new Math.Point[]{points[10],points[11],points[23],points[22]});
    }
   }

   // Faces facing -YVector: the outer face of the 3–4 flange first, then the end of the 0–1 lip
   // and the inner face of the 1–2 flange when the mask also has another bit.
   if((direction&4)!=0){
    points4list.Add(new Math.Point[]{points[3],points[4],points[16],points[15]});
    if(direction!=4){
     points4list.Add(new Math.Point[]{points[0],points[11],points[23],points[12]});
     points4list.Add(new Math.Point[]{points[9],points[10],points[22],points[21]});
    }
   }

   // Faces facing +Vector: the outer faces of both lips and the inner face of the web, listed
   // whatever other bits are set.
   if((direction&32)!=0){
    points4list.Add(new Math.Point[]{points[0],points[1],points[13],points[12]});
    points4list.Add(new Math.Point[]{points[5],points[4],points[16],points[17]});
    points4list.Add(new Math.Point[]{points[8],points[9],points[21],points[20]});
   }

   return points4list;
  }

  #endregion


  #region GetDirectionFlag

  /// <summary>
  /// Turns a frame into a view mask from the Z components of Normal, YVector and Vector. Bits 1/2
  /// mean Normal.Z is negative/positive, bits 4/8 the same for YVector.Z, and bits 16/32 the same
  /// for Vector.Z. Example: Normal (0,-0.6,-0.8) with Vector (1,0,0) gives YVector (0,-0.8,0.6), so
  /// the mask is 1|8 = 9: the lower end is drawn together with the 1–2 flange side.
  /// </summary>
  private byte GetDirectionFlag(Math.Point normal,Math.Point vector){
   byte direction;
   double d;
   Math.Point y;
   
   y=Math.Point.Cross(normal,vector);

   direction = 0;

   // The ±0.001 band treats an axis lying almost in the XY plane as sideways, so that axis
   // contributes no bit.
   d=normal.Z;
   if(d<=-0.001){
    direction |= 1;
   }else if(0.001<=d){
    direction |= 2;
   }

   d=y.Z;
   if(d<=-0.001){
    direction |= 4;
   }else if(0.001<=d){
    direction |= 8;
   }

   d=vector.Z;
   if(d<=-0.001){
    direction |= 16;
   }else if(0.001<=d){
    direction |= 32;
   }
   
   return direction;
  }

  #endregion

  #region GetPoints2

  /// <summary>
  /// Builds the 56-point table in two passes: first the uncut layout, then each end's cut applied
  /// in place. The worked example below uses BasePoint at the origin, Normal (0,0,1), Vector
  /// (1,0,0), HeightA 100, HeightB 50, HeightLip 20, Thickness 3 and Depth 200, and gives points as
  /// (x,y).
  /// </summary>
  private static PointArray GetPoints(Math.Point basePoint,Math.Point normal,Math.Point vector,double heightA,double heightB,double heightLip,double thickness,double depth,
                                      CutTypeFlag cutTypeOfLower,double cutAngleOfLower,CutTypeFlag cutTypeOfUpper,double cutAngleOfUpper){
   PointArray points=new PointArray();
   
   Math.Point y,offsetFromCLtoSide,offsetFromCLtoRadio,offsetFromThicknessToDepth;

   y=Math.Point.Cross(normal,vector);
   offsetFromCLtoRadio=vector*heightB;
   offsetFromCLtoSide=y*heightA;
   Math.Point offsetFromThicknessToLip;
   offsetFromThicknessToLip=y*heightLip;

   Math.Point v;
   // Moves to the lower end so that Depth is centred on the given base point. In the example the
   // lower end lies at z = -100.
   v=normal*(depth*0.5);
   basePoint-=v;

   // Outer contour of the lower end: lip tip 0, flange corner 1, web corners 2 and 3, flange
   // corner 4 and lip tip 5. Example: 0 (50,-20), 1 (50,0), 2 (0,0), 3 (0,-100), 4 (50,-100), 5
   // (50,-80).
   points.Add(basePoint+offsetFromCLtoRadio-offsetFromThicknessToLip);
   points.Add(basePoint+offsetFromCLtoRadio);
   points.Add(basePoint);
   points.Add(basePoint-offsetFromCLtoSide);
   points.Add(basePoint+offsetFromCLtoRadio-offsetFromCLtoSide);
   points.Add(basePoint+offsetFromCLtoRadio-offsetFromCLtoSide+offsetFromThicknessToLip);
   
   // Both offsets are reset to Thickness length to build the inner contour 6–11, each point set in
   // from an outer point. The inner points run in reverse order, so 0–11 form one closed loop.
   // Example: 6 (47,-80), 7 (47,-97), 8 (3,-97), 9 (3,-3), 10 (47,-3), 11 (47,-20).
   offsetFromCLtoRadio=vector*thickness;
   offsetFromCLtoSide=y*thickness;
   points.Add(points[5]-offsetFromCLtoRadio);
   points.Add(points[4]-offsetFromCLtoRadio+offsetFromCLtoSide);
   points.Add(points[3]+offsetFromCLtoRadio+offsetFromCLtoSide);
   points.Add(points[2]+offsetFromCLtoRadio-offsetFromCLtoSide);
   points.Add(points[1]-offsetFromCLtoRadio-offsetFromCLtoSide);
   points.Add(points[0]-offsetFromCLtoRadio);

   // Upper end: points 12–23 repeat 0–11 one full Depth along Normal.
   offsetFromThicknessToDepth=normal*depth;
   int i;
   for(i=0;i<12;i++){points.Add(points[i]+offsetFromThicknessToDepth);}
   // Cut-axis points for each end. They sit on the outer faces level with the inner corners, and
   // two of them (25 and 26) sit on the web level with the lip tips. Example for the lower end: 24
   // (0,-3), 25 (0,-20), 26 (0,-80), 27 (0,-97), 28 (50,-3), 29 (50,-97), 30 (47,-100), 31
   // (3,-100), 32 (3,0), 33 (47,0).
   for(i=0;i<2;i++){
    int j;
    j=i*12;
    points.Add(points[j+2]-offsetFromCLtoSide);
    points.Add(points[j+2]-offsetFromThicknessToLip);
    points.Add(points[j+3]+offsetFromThicknessToLip);
    points.Add(points[j+3]+offsetFromCLtoSide);
    points.Add(points[j+1]-offsetFromCLtoSide);
    points.Add(points[j+4]+offsetFromCLtoSide);
    points.Add(points[j+7]-offsetFromCLtoSide);
    points.Add(points[j+8]-offsetFromCLtoSide);
    points.Add(points[j+9]+offsetFromCLtoSide);
    points.Add(points[j+10]+offsetFromCLtoSide);
   }
   // Lip-border points start as copies of profile points 10, 11, 0, 5, 6 and 7 of each end. The
   // cut pass may later rebuild them so that they no longer match those points.
   for(i=0;i<2;i++){
    int j;
    j=i*12;
    points.Add(points[j+10]);
    points.Add(points[j+11]);
    points.Add(points[j]);
    points.Add(points[j+5]);
    points.Add(points[j+6]);
    points.Add(points[j+7]);
   }

   // Cut pass. i = 0 handles the lower end, whose points move along +Normal; i = 1 handles the
   // upper end, whose points move along -Normal. For angles between 0 and 90 both ends therefore
   // shorten toward the middle. s, c and k mark where this end's profile, cut-axis and lip-border
   // blocks start in the table.
   for(i=0;i<2;i++){
    Math.Point normalOfCutAxis;
    CutTypeFlag ctFlag;
    double caFlag;
    int edgeIndexOffset;
    int cutAxisIndexOffset;
    short lipBorderIndexOffset;

    if(i==0){
     normalOfCutAxis=normal;

     ctFlag=cutTypeOfLower;
     caFlag=cutAngleOfLower;
     edgeIndexOffset=0;
     cutAxisIndexOffset=CutAxisIndexOffset;
     lipBorderIndexOffset=LipBorderIndexOffset;
    }else{
     normalOfCutAxis=-normal;

     ctFlag=cutTypeOfUpper;
     caFlag=cutAngleOfUpper;
     edgeIndexOffset=OtherSideIndexOffset;
     cutAxisIndexOffset=OtherSideCutAxisIndexOffset;
     lipBorderIndexOffset=OtherSideLipBorderIndexOffset;
    }

    int k;
    k=lipBorderIndexOffset;
    int s=edgeIndexOffset;
    int c=cutAxisIndexOffset;

    // Left keeps points 2 and 3 and cut-axis points 24–27 (the web's outer face) fixed and moves
    // the rest of this end by their distance from those points. In every branch the reference
    // points are never moved by that same branch, so every shift uses uncut distances. Example at
    // 30°: point 1 is 50 from point 2 and moves about 28.9.
    if(ctFlag==CutTypeFlag.Left){
     points[s+1]=Cutting(points[s+1],points[s+2],normalOfCutAxis,caFlag);
     points[c+4]=Cutting(points[c+4],points[c],normalOfCutAxis,caFlag);
     points[s]=Cutting(points[s],points[c+1],normalOfCutAxis,caFlag);
     points[s+5]=Cutting(points[s+5],points[c+2],normalOfCutAxis,caFlag);
     points[c+5]=Cutting(points[c+5],points[c+3],normalOfCutAxis,caFlag);
     points[s+4]=Cutting(points[s+4],points[s+3],normalOfCutAxis,caFlag);

     // Lip-border slots are refreshed from the moved points, so these copies must come after the
     // Cutting calls they copy.
     points[k+2]=points[s];
     points[k+3]=points[s+5];

     points[s+10]=Cutting(points[s+10],points[c],normalOfCutAxis,caFlag);
     points[s+11]=Cutting(points[s+11],points[c+1],normalOfCutAxis,caFlag);
     points[s+6]=Cutting(points[s+6],points[c+2],normalOfCutAxis,caFlag);
     points[s+7]=Cutting(points[s+7],points[c+3],normalOfCutAxis,caFlag);

     points[k+0]=points[s+10];
     points[k+1]=points[s+11];
     points[k+4]=points[s+6];
     points[k+5]=points[s+7];

     points[s+9]=Cutting(points[s+9],points[c],normalOfCutAxis,caFlag);
     points[s+8]=Cutting(points[s+8],points[c+3],normalOfCutAxis,caFlag);

     // Cut-axis points 30–33 on the flanges' outer faces move by their distance from the web
     // corners.
     points[c+9]=Cutting(points[c+9],points[s+2],normalOfCutAxis,caFlag);
     points[c+8]=Cutting(points[c+8],points[s+2],normalOfCutAxis,caFlag);
     points[c+7]=Cutting(points[c+7],points[s+3],normalOfCutAxis,caFlag);
     points[c+6]=Cutting(points[c+6],points[s+3],normalOfCutAxis,caFlag);
    }else if(ctFlag==CutTypeFlag.Right){
     points[s+2]=Cutting(points[s+2],points[s+1],normalOfCutAxis,caFlag);
     points[c]=Cutting(points[c],points[c+4],normalOfCutAxis,caFlag);
     points[c+1]=Cutting(points[c+1],points[s],normalOfCutAxis,caFlag);
     points[c+2]=Cutting(points[c+2],points[s+5],normalOfCutAxis,caFlag);
     points[c+3]=Cutting(points[c+3],points[c+5],normalOfCutAxis,caFlag);
     points[s+3]=Cutting(points[s+3],points[s+4],normalOfCutAxis,caFlag);

     points[s+9]=Cutting(points[s+9],points[c+4],normalOfCutAxis,caFlag);
     points[s+8]=Cutting(points[s+8],points[c+5],normalOfCutAxis,caFlag);
     points[s+10]=Cutting(points[s+10],points[c+4],normalOfCutAxis,caFlag);
     points[s+11]=Cutting(points[s+11],points[s],normalOfCutAxis,caFlag);
     points[s+6]=Cutting(points[s+6],points[s+5],normalOfCutAxis,caFlag);
     points[s+7]=Cutting(points[s+7],points[c+5],normalOfCutAxis,caFlag);

     // The lip border is rebuilt here instead of copied. The moved inner web corners 9 and 8 are
     // projected onto the plane through point 10 normal to Vector. Lip-border slots 0, 1, 4 and 5
     // are then projected onto the line through those two projections. Slots 2 and 3 are skipped
     // because the next lines set them.
     Plane pl=new Plane();
     pl.Point=points[s+10];
     pl.Normal=vector;
     Math.Point p8,p9;
     p8=pl.Project(points[s+8]);
     p9=pl.Project(points[s+9]);
     Math.Line lipLine=new Math.Line(p9,p8);
     for(int m=0;m<6;m++){
      if(m!=2&&m!=3){
       points[m+k]=lipLine.Project(points[m+k]);
      }
     }
     // Slots 2 and 3 sit one Thickness further along Vector than slots 1 and 4, just as points 0
     // and 5 sit beyond points 11 and 6 in the uncut table.
     points[k+2]=points[k+1]+vector*thickness;
     points[k+3]=points[k+4]+vector*thickness;

     points[c+8]=Cutting(points[c+8],points[s+1],normalOfCutAxis,caFlag);
     points[c+9]=Cutting(points[c+9],points[s+1],normalOfCutAxis,caFlag);
     points[c+7]=Cutting(points[c+7],points[s+4],normalOfCutAxis,caFlag);
     points[c+6]=Cutting(points[c+6],points[s+4],normalOfCutAxis,caFlag);
    }else if(ctFlag==CutTypeFlag.Top){
     points[s+1]=Cutting(points[s+1],points[s+4],normalOfCutAxis,caFlag);
     points[c+9]=Cutting(points[c+9],points[c+6],normalOfCutAxis,caFlag);
     points[c+8]=Cutting(points[c+8],points[c+7],normalOfCutAxis,caFlag);
     points[s+2]=Cutting(points[s+2],points[s+3],normalOfCutAxis,caFlag);
     points[s+9]=Cutting(points[s+9],points[c+7],normalOfCutAxis,caFlag);
     points[s+10]=Cutting(points[s+10],points[c+6],normalOfCutAxis,caFlag);
     points[k]=points[s+10];
     points[c+4]=Cutting(points[c+4],points[s+4],normalOfCutAxis,caFlag);
     points[s+11]=Cutting(points[s+11],points[c+6],normalOfCutAxis,caFlag);
     points[s]=Cutting(points[s],points[s+4],normalOfCutAxis,caFlag);
     points[k+1]=points[s+11];
     points[k+2]=points[s];
     points[c]=Cutting(points[c],points[s+3],normalOfCutAxis,caFlag);
     points[c+1]=Cutting(points[c+1],points[s+3],normalOfCutAxis,caFlag);
     points[c+2]=Cutting(points[c+2],points[s+3],normalOfCutAxis,caFlag);
     points[c+3]=Cutting(points[c+3],points[s+3],normalOfCutAxis,caFlag);
     points[s+5]=Cutting(points[s+5],points[s+4],normalOfCutAxis,caFlag);
     points[s+6]=Cutting(points[s+6],points[c+6],normalOfCutAxis,caFlag);
     points[c+5]=Cutting(points[c+5],points[s+4],normalOfCutAxis,caFlag);

     // Slot 3 still holds the uncut copy of point 5, so the plane through it normal to YVector
     // lies at the 4–5 lip tip's level. The moved points 0 and 11 are projected onto that plane
     // and keep their position along the member.
     Plane pl=new Plane();
     pl.Point=points[k+3];
     pl.Normal=y;
     points[k+3]=pl.Project(points[s]);
     points[k+4]=pl.Project(points[s+11]);

     points[s+7]=Cutting(points[s+7],points[c+6],normalOfCutAxis,caFlag);
     points[s+8]=Cutting(points[s+8],points[c+7],normalOfCutAxis,caFlag);
     points[k+5]=points[s+7];
    }else if(ctFlag==CutTypeFlag.Bottom){
     points[s+3]=Cutting(points[s+3],points[s+2],normalOfCutAxis,caFlag);
     points[c+7]=Cutting(points[c+7],points[c+8],normalOfCutAxis,caFlag);
     points[c+6]=Cutting(points[c+6],points[c+9],normalOfCutAxis,caFlag);
     points[s+4]=Cutting(points[s+4],points[s+1],normalOfCutAxis,caFlag);
     points[s+7]=Cutting(points[s+7],points[c+9],normalOfCutAxis,caFlag);
     points[s+8]=Cutting(points[s+8],points[c+8],normalOfCutAxis,caFlag);
     points[k+5]=points[s+7];
     points[c+5]=Cutting(points[c+5],points[s+1],normalOfCutAxis,caFlag);
     points[s+5]=Cutting(points[s+5],points[s+1],normalOfCutAxis,caFlag);
     points[s+6]=Cutting(points[s+6],points[c+9],normalOfCutAxis,caFlag);
     points[k+4]=points[s+6];
     points[k+3]=points[s+5];
     points[c]=Cutting(points[c],points[s+2],normalOfCutAxis,caFlag);
     points[c+1]=Cutting(points[c+1],points[s+2],normalOfCutAxis,caFlag);
     points[c+2]=Cutting(points[c+2],points[s+2],normalOfCutAxis,caFlag);
     points[c+3]=Cutting(points[c+3],points[s+2],normalOfCutAxis,caFlag);
     points[s+11]=Cutting(points[s+11],points[c+9],normalOfCutAxis,caFlag);
     points[s]=Cutting(points[s],points[s+1],normalOfCutAxis,caFlag);
     points[c+4]=Cutting(points[c+4],points[s+1],normalOfCutAxis,caFlag);

     // Slot 2 still holds the uncut copy of point 0. The moved points 5 and 6 are therefore
     // projected onto the 0–1 lip tip's level along YVector.
     Plane pl=new Plane();
     pl.Point=points[k+2];
     pl.Normal=y;
     points[k+2]=pl.Project(points[s+5]);
     points[k+1]=pl.Project(points[s+6]);

     points[s+9]=Cutting(points[s+9],points[c+8],normalOfCutAxis,caFlag);
     points[s+10]=Cutting(points[s+10],points[c+9],normalOfCutAxis,caFlag);
     points[k]=points[s+10];
    }
   }

   return points;
  }

  #endregion


  #region IsShowBrokenLine,GetBrokenLines

  /// <summary>
  /// True only when HaveBrokenLine is set and the view mask is an end view alone (1 or 2), a single
  /// side bit (4, 8, 16 or 32), or an end bit combined with bit 4 or bit 8. An end bit combined
  /// with bit 16 or bit 32 gives false.
  /// </summary>
  [return:MarshalAs(UnmanagedType.U1)]
   private bool IsShowBrokenLine(byte direction){
   if(HaveBrokenLine==true){
    switch(direction){
     case 1:
     case 2:
     case 3:
     case 4:
     case 5:
     case 6:
     case 8:
     case 9:
     case 10:
     case 16:
     case 32:
     return true;
     default:
     break;
    }
   }
   return false;
  }

  /// <summary>
  /// Chooses lines by the first side bit found, in the order 4, 8, 16, 32. For the end-only masks 1
  /// and 2 no branch matches and the list is empty. Lines ending at 45, 48, 51 or 54 use lip-border
  /// slots, which hold copies of points 11, 6, 23 and 18 until a cut rebuilds them.
  /// </summary>
  private List<Math.Line> GetBrokenLines(PointArray points,byte direction){
   List<Math.Line> brokenLines=new List<Math.Line>();
   
   if((direction&4)!=0){
    Math.Point p08=points[8];
    Math.Point p20=points[20];
    Math.Line lineYZ=new Math.Line(p08,p20);
    brokenLines.Add(lineYZ);
   
    Math.Point p45=points[45];
    Math.Point p51=points[51];
    Math.Line lineWX=new Math.Line(p45,p51);
    brokenLines.Add(lineWX);
   }else if((direction&8)!=0){
    Math.Point p09=points[9];
    Math.Point p21=points[21];
    Math.Line lineYZ=new Math.Line(p09,p21);
    brokenLines.Add(lineYZ);
   
    Math.Point p48=points[48];
    Math.Point p54=points[54];
    Math.Line lineWX=new Math.Line(p48,p54);
    brokenLines.Add(lineWX);
   }else if((direction&16)!=0){
    Math.Point p09=points[9];
    Math.Point p21=points[21];
    Math.Line lineYZ=new Math.Line(p09,p21);
    brokenLines.Add(lineYZ);
    
    Math.Point p08=points[8];
    Math.Point p20=points[20];
    Math.Line zxLine=new Math.Line(p08,p20);
    brokenLines.Add(zxLine);

    // A Left cut at either end also adds the lip-side inner corners 10–22 and 7–19.
    if(CutTypeOfLower==CutTypeFlag.Left||CutTypeOfUpper==CutTypeFlag.Left){
     Math.Point p10=points[10];
     Math.Point p22=points[22];
     Math.Line xyLine=new Math.Line(p10,p22);
     brokenLines.Add(xyLine);

     Math.Point p07=points[7];
     Math.Point p19=points[19];
     Math.Line xzLine=new Math.Line(p07,p19);
     brokenLines.Add(xzLine);
    }

    Math.Point p51=points[51];
    Math.Point p45=points[45];
    Math.Line lineWX=new Math.Line(p45,p51);
    brokenLines.Add(lineWX);

    Math.Point p54=points[54];
    Math.Point p48=points[48];
    Math.Line lineVW=new Math.Line(p48,p54);
    brokenLines.Add(lineVW);

    // After a Top or Bottom cut at an end, that end's lip-border copies may no longer coincide
    // with points 11 and 6 (or 23 and 18 for the upper end), so lines join each pair.
    if(CutTypeOfLower==CutTypeFlag.Top||CutTypeOfLower==CutTypeFlag.Bottom){
     Math.Point p11=points[11];
     Math.Point p45b=points[45];
     Math.Line lineLower=new Math.Line(p45b,p11);
     brokenLines.Add(lineLower);

     Math.Point p06=points[6];
     Math.Point p48b=points[48];
     Math.Line lineLower2=new Math.Line(p48b,p06);
     brokenLines.Add(lineLower2);
    }

    if(CutTypeOfUpper==CutTypeFlag.Top||CutTypeOfUpper==CutTypeFlag.Bottom){
     Math.Point p23=points[23];
     Math.Point p51b=points[51];
     Math.Line lineUpper=new Math.Line(p51b,p23);
     brokenLines.Add(lineUpper);

     Math.Point p18=points[18];
     Math.Point p54b=points[54];
     Math.Line lineUpper2=new Math.Line(p54b,p18);
     brokenLines.Add(lineUpper2);
    }
   }else if((direction&32)!=0){
    Math.Point p10=points[10];
    Math.Point p22=points[22];
    Math.Line lineXY=new Math.Line(p10,p22);
    brokenLines.Add(lineXY);
    Math.Point p07=points[7];
    Math.Point p19=points[19];
    Math.Line lineXZ=new Math.Line(p07,p19);
    brokenLines.Add(lineXZ);
   }

   return brokenLines;
  }

  #endregion


  #region GetLowerEdges

  /// <summary>
  /// Returns the 12 lower-profile points, after any lower cut, in loop order as listed by
  /// GetSideIndexList(true).
  /// </summary>
  public PointArray GetLowerEdges(){
   PointArray points=new PointArray();

   PointArray edges=Edges;
   int[] indexes=GetSideIndexList(true);
   int i,j;
   Math.Point p;
   for(i=0;i<indexes.Length;i++){
    j=indexes[i];
    p=edges[j];
    points.Add(p);
   }

   return points;
  }
 
  #endregion
 
  #region CreateMesh

  /// <summary>
  /// divideSetting is not read: the member is meshed at its stored size with no gap.
  /// </summary>
  public override Math.Mesh CreateMesh(DivideSetting divideSetting){
   return CreateMesh(BasePoint,Normal,Vector,HeightA,HeightB,HeightLip,Thickness,Depth,CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper,0);
  }

  /// <summary>
  /// Builds a closed quad mesh over the GetPoints table, optionally grown by gap on every side.
  /// Each table point becomes a vertex, so the face indices below are table indices. Edges are
  /// flagged borrow or bend per face.
  /// </summary>
  public static Math.Mesh CreateMesh(Math.Point basePoint,Math.Point normal,Math.Point vector,double heightA,double heightB,double heightLip,double thickness,double depth,
                                CutTypeFlag cutTypeOfLower,double cutAngleOfLower,CutTypeFlag cutTypeOfUpper,double cutAngleOfUpper,double gap){
   Math.Mesh mesh;
   PointArray points;
   // Gap example with gap 2: BasePoint moves 2 back along Vector and 2 along YVector, so corner 2
   // ends up 2 outside both outer faces. Every length grows by 4; HeightA 100 becomes 104. Depth
   // grows by 4 without moving BasePoint along Normal, and because GetPoints centres Depth, each
   // end extends by 2.
   if(0!=gap){
    double x;

    {
     Math.Point xOffset;
     xOffset=vector*gap;
     basePoint-=xOffset;
    }
    {
     Math.Point yOffset;
     Math.Point yVector;
     yVector=Math.Point.Cross(normal,vector);
     yOffset=yVector*gap;
     basePoint+=yOffset;
    }

    x=gap*2;
    heightA+=x;
    heightB+=x;
    heightLip+=x;
    depth+=x;
    thickness+=x;
   }
   
   // Lengths are rounded with Calc.Round after the gap is added and before the table is built. The
   // base point and the angles are not rounded.
   heightA=Calc.Round(heightA);
   heightB=Calc.Round(heightB);
   heightLip=Calc.Round(heightLip);
   depth=Calc.Round(depth);
   thickness=Calc.Round(thickness);

   points=GetPoints(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth,
                      cutTypeOfLower,cutAngleOfLower,cutTypeOfUpper,cutAngleOfUpper);
   mesh=new Math.Mesh();
   mesh.AddVertex(points);

   Math.Mesh.FaceEdgeFlags fel,fesl,fesr,fer;
   Math.Mesh.FaceEdgeFlags borrow=Math.Mesh.FaceEdgeFlags.Borrow;
   Math.Mesh.FaceEdgeFlags bend=Math.Mesh.FaceEdgeFlags.Bend;

   // The inner face of the 0–1 lip. When neither end has a Bottom or Right cut with a non-zero
   // angle, lip-border points 44–46 and 50–52 still equal their profile points, so two plain quads
   // cover the face.
   if(((cutTypeOfLower!=CutTypeFlag.Bottom&&cutTypeOfLower!=CutTypeFlag.Right)||Calc.IsNearZero(cutAngleOfLower))&&
      ((cutTypeOfUpper!=CutTypeFlag.Bottom&&cutTypeOfUpper!=CutTypeFlag.Right)||Calc.IsNearZero(cutAngleOfUpper))){
    mesh.AddFace(10,11,23,22,borrow,borrow,borrow,borrow);
    mesh.AddFace(11,0,12,23,borrow,borrow,borrow,borrow);
   }else{
    // Otherwise the face is built through the lip-border points. Where point 11 (or 23) no longer
    // coincides with its copy 45 (or 51), an extra quad bridges the gap and the shared edge is
    // flagged bend instead of borrow.
    if(points[11].IsNear(points[45])){fel=borrow;}
     else{fel=bend;
      mesh.AddFace(10,11,45,44,borrow,borrow,bend,borrow);
     }

    if(points[23].IsNear(points[51])){fer=borrow;}
     else{fer=bend;
      mesh.AddFace(50,51,23,22,bend,borrow,borrow,borrow);
     }

    mesh.AddFace(44,45,51,50,fel,borrow,fer,borrow);

    if(fel==bend){
     mesh.AddFace(11,0,46,45,borrow,borrow,bend,borrow);
    }
    
    mesh.AddFace(45,46,52,51,fel,borrow,fer,borrow);
    
    if(fer==bend){
     mesh.AddFace(51,52,12,23,bend,borrow,borrow,borrow);
    }
   }
   
   // The side faces along the member, split at the cut-axis vertices into quads. This part is the
   // same for every cut type.
   mesh.AddFace(0,28,38,12,borrow,bend,borrow,borrow);
   mesh.AddFace(28,1,13,38,borrow,borrow,borrow,bend);
   mesh.AddFace(1,33,43,13,borrow,bend,borrow,borrow);
   mesh.AddFace(33,32,42,43,borrow,bend,borrow,bend);
   mesh.AddFace(9,10,22,21,borrow,bend,borrow,bend);
   mesh.AddFace(2,14,42,32,borrow,borrow,bend,borrow);
   mesh.AddFace(2,24,34,14,borrow,bend,borrow,borrow);
   mesh.AddFace(24,27,37,34,borrow,bend,borrow,bend);
   mesh.AddFace(9,21,20,8,borrow,borrow,borrow,borrow);
   mesh.AddFace(27,3,15,37,borrow,borrow,borrow,bend);
   mesh.AddFace(3,31,41,15,borrow,bend,borrow,borrow);
   mesh.AddFace(31,30,40,41,borrow,bend,borrow,bend);
   mesh.AddFace(7,8,20,19,borrow,bend,borrow,bend);
   mesh.AddFace(4,16,40,30,borrow,borrow,bend,borrow);
   mesh.AddFace(4,29,39,16,borrow,bend,borrow,borrow);
   mesh.AddFace(5,17,39,29,borrow,borrow,bend,borrow);

   // The same treatment for the 4–5 lip's inner face through lip-border points 47–49 and 53–55.
   // This face needs it when either end has a Top or Right cut with a non-zero angle.
   if(((cutTypeOfLower!=CutTypeFlag.Top&&cutTypeOfLower!=CutTypeFlag.Right)||Calc.IsNearZero(cutAngleOfLower))&&
      ((cutTypeOfUpper!=CutTypeFlag.Top&&cutTypeOfUpper!=CutTypeFlag.Right)||Calc.IsNearZero(cutAngleOfUpper))){
    mesh.AddFace(5,6,18,17,borrow,borrow,borrow,borrow);
    mesh.AddFace(6,7,19,18,borrow,borrow,borrow,borrow);
   }else{
    if(points[5].IsNear(points[47])){fesl=borrow;}
     else{fesl=bend;
      mesh.AddFace(5,6,48,47,borrow,borrow,bend,borrow);
     }

    if(points[53].IsNear(points[17])){fesr=borrow;}
     else{fesr=bend;
      mesh.AddFace(53,54,18,17,bend,borrow,borrow,borrow);
     }

    mesh.AddFace(47,48,54,53,fesl,borrow,fesr,borrow);

    if(fesl==bend){
     mesh.AddFace(6,7,49,48,borrow,borrow,bend,borrow);
    }
    
    mesh.AddFace(48,49,55,54,fesl,borrow,fesr,borrow);
    
    if(fesr==bend){
     mesh.AddFace(54,55,19,18,bend,borrow,borrow,borrow);
    }
   }
   
   // End caps: quads over the lower profile and cut-axis points 24–33, then over the upper profile
   // and points 34–43.
   mesh.AddFace(0,11,10,28,borrow,borrow,bend,borrow);
   mesh.AddFace(1,28,10,33,borrow,bend,bend,borrow);
   mesh.AddFace(33,10,9,32,bend,borrow,bend,borrow);
   mesh.AddFace(2,32,9,24,borrow,bend,bend,borrow);
   mesh.AddFace(24,9,8,27,bend,borrow,bend,borrow);
   mesh.AddFace(3,27,8,31,borrow,bend,bend,borrow);
   mesh.AddFace(31,8,7,30,bend,borrow,bend,borrow);
   mesh.AddFace(4,30,7,29,borrow,bend,bend,borrow);
   mesh.AddFace(5,29,7,6,borrow,bend,borrow,borrow);
   mesh.AddFace(12,38,22,23,borrow,bend,borrow,borrow);
   mesh.AddFace(13,43,22,38,borrow,bend,bend,borrow);
   mesh.AddFace(43,42,21,22,borrow,bend,borrow,bend);
   mesh.AddFace(14,34,21,42,borrow,bend,bend,borrow);
   mesh.AddFace(34,37,20,21,borrow,bend,borrow,bend);
   mesh.AddFace(15,41,20,37,borrow,bend,bend,borrow);
   mesh.AddFace(41,40,19,20,borrow,bend,borrow,bend);
   mesh.AddFace(16,39,19,40,borrow,bend,bend,borrow);
   mesh.AddFace(17,18,19,39,borrow,borrow,bend,borrow);

   return mesh;
  }

  #endregion


  #region GetNormalDirOuterLines

  /// <summary>
  /// Four lines through the outer corners 1, 2, 3 and 4, each running from the upper end to the
  /// lower end. Cuts only shift points along Normal, so these lines stay parallel to it.
  /// </summary>
  public List<Math.Line> GetNormalDirOuterLines(){
   PointArray edges;
   edges=Edges;
   
   List<Math.Line> lines=new List<Math.Line>();
   Math.Line line;

   line=new Math.Line(edges[13],edges[1]);
   lines.Add(line);
   
   line=new Math.Line(edges[14],edges[2]);
   lines.Add(line);
   
   line=new Math.Line(edges[16],edges[4]);
   lines.Add(line);
   
   line=new Math.Line(edges[15],edges[3]);
   lines.Add(line);

   return lines;
  }

  #endregion


  #region GetSideIndexList

  /// <summary>
  /// Indices of one end's 12 profile points: 0–11 for the lower end when isNormalStartSide is true,
  /// otherwise 12–23. MarshalAs makes the bool a one-byte value for interop.
  /// </summary>
  public int[] GetSideIndexList(
   [MarshalAs(UnmanagedType.U1)]
   bool isNormalStartSide
  ){
   int[] indexes=new int[SideIndexCount];
   
   int i,j;
   
   for(i=0;i<SideIndexCount;i++){
    if(isNormalStartSide){
     j=i+0;
    }else{
     j=i+OtherSideIndexOffset;
    }
    indexes[i]=j;
   }

   return indexes;
  }
  
  #endregion


  #region Clone

  /// <summary>
  /// A new instance filled through Copy, so it carries both the base state and all of this class's
  /// fields.
  /// </summary>
  public override Primitive Clone(){
   SteelOfLipType newSteelOfLip=new SteelOfLipType();
   
   newSteelOfLip.Copy(this);
   
   return newSteelOfLip;
  }
 
  #endregion

  #region Copy

  /// <summary>
  /// Copies the base state first. This class's fields are copied only when the source is a
  /// SteelOfLipType; from any other primitive type only the base part changes.
  /// </summary>
  public override void Copy(Primitive sourcePrimitive){
   base.Copy(sourcePrimitive);

   SteelOfLipType psp;
   psp=sourcePrimitive as SteelOfLipType;

   if(null!=psp){
    PenColor=psp.PenColor;
    PenWidth=psp.PenWidth;
    PenPattern=psp.PenPattern;
    HatchStyle=psp.HatchStyle;
    HatchPitch=psp.HatchPitch;
    HatchWidth=psp.HatchWidth;
    CGColor=psp.CGColor;    

    BasePoint=psp.BasePoint;
    Normal=psp.Normal;
    Vector=psp.Vector;
    HeightA=psp.HeightA;
    HeightB=psp.HeightB;
    HeightLip=psp.HeightLip;
    Thickness=psp.Thickness;
    Depth=psp.Depth;
    HaveBrokenLine=psp.HaveBrokenLine;

    CutTypeOfLower=psp.CutTypeOfLower;
    CutAngleOfLower=psp.CutAngleOfLower;
    CutTypeOfUpper=psp.CutTypeOfUpper;
    CutAngleOfUpper=psp.CutAngleOfUpper;
   }
  }

  #endregion

  #region Read,Write

  /// <summary>
  /// Reads each field under key plus the field name, the same names Write uses.
  /// </summary>
  public override void Read(DictionaryReader reader,string key){
   base.Read(reader,key);
   reader.ReadInt16(key+"PenColor",ref PenColor);
   reader.ReadInt16(key+"PenWidth",ref PenWidth);
   reader.ReadInt16(key+"PenPattern",ref PenPattern);

   reader.ReadInt16(key+"HatchStyle",ref HatchStyle);
   reader.ReadSingle(key+"HatchPitch",ref HatchPitch);
   reader.ReadInt16(key+"HatchWidth",ref HatchWidth);

   // ReadUInt32 reports false when the entry is absent. CGColor then takes the ARGB value of
   // palette entry PenColor when that index is valid, and 0 otherwise. This fallback relies on
   // PenColor having been read just above.
   if(!reader.ReadUInt32(key+"CGColor",ref CGColor)){
    int penColor=PenColor;
    if(ValleLia.Application.Colors.IsEnableIndex(penColor)){
     int index;
     index=PenColor;
     CGColor=(uint)ValleLia.Application.Colors[index].Color.ToArgb();
    } else{
     CGColor=0;
    }
   }

   reader.ReadPoint(key+"BasePoint",ref BasePoint);
   reader.ReadVector(key+"Normal",ref Normal);
   reader.ReadVector(key+"Vector",ref Vector);
   reader.ReadDouble(key+"HeightA",ref HeightA);
   reader.ReadDouble(key+"HeightB",ref HeightB);
   reader.ReadDouble(key+"HeightLip",ref HeightLip);
   reader.ReadDouble(key+"Thickness",ref Thickness);
   reader.ReadDouble(key+"Depth",ref Depth);
   reader.ReadBoolean(key+"HaveBrokenLine",ref HaveBrokenLine);
   reader.ReadEnum(key+"CutTypeOfLower",ref CutTypeOfLower);
   reader.ReadDouble(key+"CutAngleOfLower",ref CutAngleOfLower);
   reader.ReadEnum(key+"CutTypeOfUpper",ref CutTypeOfUpper);
   reader.ReadDouble(key+"CutAngleOfUpper",ref CutAngleOfUpper);
  }

  /// <summary>
  /// Writes every field under key plus the field name, the names Read expects. CGColor is always
  /// written, so Read's palette fallback only applies to data that lacks it.
  /// </summary>
  public override void Write(DictionaryWriter writer,string key){
   base.Write(writer,key);
   
   {
    short penColor;
    penColor=PenColor;
    writer.WriteInt16(key+"PenColor",penColor);
   }
   {
    short penWidth;
    penWidth=PenWidth;
    writer.WriteInt16(key+"PenWidth",penWidth);
   }
   {
    short penPattern;
    penPattern=PenPattern;
    writer.WriteInt16(key+"PenPattern",penPattern);
   }

   {
    short hatchStyle;
    hatchStyle=HatchStyle;
    writer.WriteInt16(key+"HatchStyle",hatchStyle);
   }
   {
    float hatchPitch;
    hatchPitch=HatchPitch;
    writer.WriteSingle(key+"HatchPitch",hatchPitch);
   }
   {
    short hatchWidth;
    hatchWidth=HatchWidth;
    writer.WriteInt16(key+"HatchWidth",hatchWidth);
   } 
   {
    uint cgColor;
    cgColor=CGColor;
    writer.WriteUInt32(key+"CGColor",cgColor);
   }

   writer.WritePoint(key+"BasePoint",BasePoint);
   writer.WriteVector(key+"Normal",Normal);
   writer.WriteVector(key+"Vector",Vector);
   
   {
    double heightA,heightB,heightLip,thickness,depth;
    
    heightA=HeightA;
    writer.WriteDouble(key+"HeightA",heightA);
    heightB=HeightB;
    writer.WriteDouble(key+"HeightB",heightB);
    heightLip=HeightLip;
    writer.WriteDouble(key+"HeightLip",heightLip);
    thickness=Thickness;
    writer.WriteDouble(key+"Thickness",thickness);
    depth=Depth;
    writer.WriteDouble(key+"Depth",depth);
   }

   {
    bool haveBrokenLine;
    haveBrokenLine=HaveBrokenLine;
    writer.WriteBoolean(key+"HaveBrokenLine",haveBrokenLine);
   }

   CutTypeFlag ctfl;
   ctfl=CutTypeOfLower;
   writer.WriteEnum(key+"CutTypeOfLower",ctfl);
   double ca;
   ca=CutAngleOfLower;
   writer.WriteDouble(key+"CutAngleOfLower",ca);
   ctfl=CutTypeOfUpper;
   writer.WriteEnum(key+"CutTypeOfUpper",ctfl);
   ca=CutAngleOfUpper;
   writer.WriteDouble(key+"CutAngleOfUpper",ca);
  }

  #endregion

  /// <summary>
  /// Adds this member's screen output to drawEntity: an optional broken-line layer, visible and
  /// hidden outlines, hatch and fill. An uncut member is drawn from the point table by view mask.
  /// With any cut type other than None at either end, outline, hatch and fill come from a mesh
  /// instead.
  /// </summary>
  public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity,IDrawingSurface drawingSurface){

   PointArray points;

   double thickness,heightA,heightB,heightLip,depth;
   Math.Point normal,vector,basePoint;
   byte direction;

   CutTypeFlag ctLower,ctUpper;
   double caLower,caUpper;

   basePoint=BasePoint;
   normal=Normal;
   vector=Vector;
   depth=this.Depth;
   thickness=this.Thickness;
   heightA=this.HeightA;
   heightB=this.HeightB;
   heightLip=this.HeightLip;
   ctLower=CutTypeOfLower;
   caLower=CutAngleOfLower;
   ctUpper=CutTypeOfUpper;
   caUpper=CutAngleOfUpper;

   // Working copies are moved into drawing-surface space, and the stored fields stay unchanged.
   // The base point is multiplied by TransformMatrix and then by TransformScale, the two axes by
   // the matrix only, and the lengths by the scale. The view mask is then taken from the
   // transformed axes.
   if(null!=drawingSurface){
    Matrix surfaceMatrix;
    surfaceMatrix=drawingSurface.TransformMatrix;
    basePoint*=surfaceMatrix;
    basePoint*=drawingSurface.TransformScale;
    surfaceMatrix=drawingSurface.TransformMatrix;
    normal*=surfaceMatrix;
    surfaceMatrix=drawingSurface.TransformMatrix;
    vector*=surfaceMatrix;
    depth*=drawingSurface.TransformScale;
    thickness*=drawingSurface.TransformScale;
    heightA*=drawingSurface.TransformScale;
    heightB*=drawingSurface.TransformScale;
    heightLip*=drawingSurface.TransformScale;
   }
   
   direction=GetDirectionFlag(normal,vector);

   points=GetPoints(basePoint,normal,vector,
               heightA,heightB,heightLip,thickness,depth,
               ctLower,caLower,ctUpper,caUpper);

   // Both ends are uncut: edges come from AddDrawItemTo and faces from the quad list.
   if(ctLower==CutTypeFlag.None&&ctUpper==CutTypeFlag.None){
    GdiItem showItem,hideItem,hatchItem;
    showItem=null;hideItem=null;

    // The visible outline is created unless the shown part is suppressed. Even then it is created
    // only if hidden-line removal has not already run for the entity, or this primitive opts out
    // of it, or its shown part is drawn as hidden.
    if(!NoneShowPart){
     if(drawEntity.FinishedHiddenLine==false||
         HL_NoneHiddenLine==true||
          HideShowPart==true){
      showItem=new GdiItem();
      showItem.Hide=HideShowPart;
      showItem.PenColor=PenColor;
      showItem.PenWidth=PenWidth;
      showItem.PenPattern=PenPattern;

      // The broken-line item is added to drawEntity before the outline items.
      if(IsShowBrokenLine(direction)){
       GdiItem brokenLineItem=new GdiItem();
       brokenLineItem.Hide=HideShowPart;
       brokenLineItem.PenColor=PenColor;
       brokenLineItem.PenWidth=PenWidth;
       brokenLineItem.PenPattern=BrokenLinePenPattern;
       foreach(Math.Line brokenLine in GetBrokenLines(points,direction)){
        brokenLineItem.AddLine(brokenLine);
       }
       drawEntity.AddGdiItem(brokenLineItem);
      }
     }
    }
    // hideItem always has Hide set to true. It is null only when NoneHidePart is set.
    hideItem=null;
    if(NoneHidePart==false){
     hideItem=new GdiItem();
     hideItem.Hide=true;
     hideItem.PenColor=PenColor;
     hideItem.PenWidth=PenWidth;
     hideItem.PenPattern=PenPattern;
    }
    
    // A single AddDrawItemTo call fills both items; each non-null item is then added to the
    // entity.
    if(null!=showItem||null!=hideItem){
     AddDrawItemTo(showItem,hideItem,points,direction);
     if(null!=showItem){drawEntity.AddGdiItem(showItem);}
     if(null!=hideItem){drawEntity.AddGdiItem(hideItem);}
    }

    // Hatch uses the same visibility test as the outline and is skipped when HatchStyle is 0 or
    // the style lookup returns null.
    if(!NoneShowPart){
     if((drawEntity.FinishedHiddenLine==false||HL_NoneHiddenLine==true||HideShowPart==true)&&
        HatchStyle!=0){
      float hatchPitch;
      short hatchStyle;
      ValleLia.Tools.HatchStyle ht;
      
      hatchPitch=HatchPitch;
      hatchStyle=HatchStyle;
      ht=Application.HatchStyles.GetHatchStyle(hatchStyle,hatchPitch);
      if(null!=ht){
       hatchItem=new GdiItem();
       hatchItem.Hide=HideShowPart;
       hatchItem.PenColor=PenColor;
       hatchItem.PenWidth=(short)GetDrawingHatchPenWidth(ht,HatchWidth);
       hatchItem.PenPattern=1;
       AddHatchItemTo(hatchItem,ht,points,direction);
       drawEntity.AddGdiItem(hatchItem);
      }
     }
    }

    // Fill is added only when ShowPaint is set and the entity does not suppress paint.
    if(ShowPaint==true){
     if(drawEntity.NonePaint==false){
      FillItem item;
      item=new FillItem();
      item.PenColor=PenColor;
      item.Alpha=AlphaPaint;
      item.Always=this.AlwaysPaint;
      AddPaintItemTo(item,points,direction);
      drawEntity.AddFillItem(item);
     }
    }
   }else{
    List<PointFArray> points1,points2;
    points1=new List<PointFArray>();
    points2=new List<PointFArray>();
    Math.Mesh mesh=CreateMesh(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth,
                      ctLower,caLower,ctUpper,caUpper,0);
    // points1 feeds the visible item and points2 the hidden item.
    mesh.GetDrawLine(points1,points2);
    
    Math.Line line;
    List<Math.Line> lines;
    lines=new List<Math.Line>();

    GdiItem show,hide;
    show=null;hide=null;
    if(!NoneShowPart){
     if(drawEntity.FinishedHiddenLine==false||
         HL_NoneHiddenLine==true||
          HideShowPart==true){
      show=new GdiItem();
      show.Hide=HideShowPart;
      show.PenColor=PenColor;
      show.PenWidth=PenWidth;
      show.PenPattern=PenPattern;

      if(IsShowBrokenLine(direction)){
       GdiItem brokenLineItem=new GdiItem();
       brokenLineItem.Hide=HideShowPart;
       brokenLineItem.PenColor=PenColor;
       brokenLineItem.PenWidth=PenWidth;
       brokenLineItem.PenPattern=BrokenLinePenPattern;
       foreach(Math.Line brokenLine in GetBrokenLines(points,direction)){
        brokenLineItem.AddLine(brokenLine);
        lines.Add(brokenLine);
       }
       drawEntity.AddGdiItem(brokenLineItem);
      }
     }
    }

    hide=null;
    if(NoneHidePart==false){
     hide=new GdiItem();
     hide.Hide=true;
     hide.PenColor=PenColor;
     hide.PenWidth=PenWidth;
     hide.PenPattern=PenPattern;
    }

    // Each polyline is split into segments. A segment matching one already in lines, in either
    // direction and compared in XY only, is dropped. lines starts with the broken lines, so those
    // edges are not drawn again in the solid pattern. It keeps growing, so the hidden pass also
    // skips segments already shown.
    if(show!=null){
     for(int i=0;i<points1.Count;i++){
      for(int j=0;j<points1[i].Count-1;j++){
       {
        PointF pef2=points1[i][j+1];
        Math.Point pe2=pef2;
        PointF pef1=points1[i][j];
        Math.Point pe1=pef1;
        line=new Math.Line(pe1,pe2);
       }
       bool found=false;
       foreach(Math.Line l in lines){
        if((line.S.IsNearXY(l.S)&&line.E.IsNearXY(l.E))||
           (line.E.IsNearXY(l.S)&&line.S.IsNearXY(l.E))){
         found=true;
         break;
        }
       }
       if(!found){
        show.AddLine(line);
        lines.Add(line);
       }
      }
     }
     drawEntity.AddGdiItem(show);
    }
    if(hide!=null){
     for(int i=0;i<points2.Count;i++){
      for(int j=0;j<points2[i].Count-1;j++){
       {
        PointF pef2=points2[i][j+1];
        Math.Point pe2=pef2;
        PointF pef1=points2[i][j];
        Math.Point pe1=pef1;
        line=new Math.Line(pe1,pe2);
       }
       bool found=false;
       foreach(Math.Line l in lines){
        if((line.S.IsNearXY(l.S)&&line.E.IsNearXY(l.E))||
           (line.E.IsNearXY(l.S)&&line.S.IsNearXY(l.E))){
         found=true;
         break;
        }
       }
       if(!found){
        hide.AddLine(line);
        lines.Add(line);
       }
      }
     }
     drawEntity.AddGdiItem(hide);
    }
    
    // For a cut member the hatch comes from the mesh instead of from the profile quads. The
    // variable show is reused for it after the outline item has been added.
    if(!NoneShowPart){
     if((drawEntity.FinishedHiddenLine==false||HL_NoneHiddenLine==true||HideShowPart==true)&&
        HatchStyle!=0){
      float hatchPitch;
      short hatchStyle;
      ValleLia.Tools.HatchStyle ht;
      
      hatchPitch=HatchPitch;
      hatchStyle=HatchStyle;
      ht=Application.HatchStyles.GetHatchStyle(hatchStyle,hatchPitch);
      if(null!=ht){
       show=new GdiItem();
       show.Hide=HideShowPart;
       show.PenColor=PenColor;
       show.PenWidth=(short)GetDrawingHatchPenWidth(ht,HatchWidth);
       show.PenPattern=1;
       show.AddHatch(mesh,ht);
       drawEntity.AddGdiItem(show);
      }
     }
    }
    
    if(ShowPaint==true){
     if(drawEntity.NonePaint==false){
      FillItem item;
      item=new FillItem();
      item.PenColor=PenColor;
      item.Alpha=AlphaPaint;
      item.Always=this.AlwaysPaint;
      item.AddMesh(mesh);
      drawEntity.AddFillItem(item);
     }
    }
   }
  }

  /// <summary>
  /// Fills one HiddenEntityItem for hidden-line removal. It holds the outline and hatch lines when
  /// this member's own lines take part, plus the back-face-culled mesh in the hide, gap-hide and
  /// cross-line lists the HL_ flags allow. The broken-line layer goes into a separate item whose
  /// lines are flagged as not hidden.
  /// </summary>
  public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity,IDrawingSurface drawingSurface){
   HiddenEntityItem item;
   byte direction;
   double thickness,heightA,heightB,heightLip,depth,angleOfUpper,angleOfLower;
   Math.Point normal,vector,basePoint;
   CutTypeFlag ctLower,ctUpper;

   Math.Mesh mesh;
   float gap;

   basePoint=BasePoint;
   normal=Normal;
   vector=Vector;
   depth=this.Depth;
   thickness=this.Thickness;
   heightA=this.HeightA;
   heightB=this.HeightB;
   heightLip=this.HeightLip;
   ctLower=CutTypeOfLower;
   angleOfLower=CutAngleOfLower;
   ctUpper=CutTypeOfUpper;
   angleOfUpper=CutAngleOfUpper;

   // The same surface transform as in screen drawing, applied to local copies.
   if(null!=drawingSurface){
    Matrix surfaceMatrix;
    
    surfaceMatrix=drawingSurface.TransformMatrix;
    basePoint*=surfaceMatrix;
    basePoint*=drawingSurface.TransformScale;
    surfaceMatrix=drawingSurface.TransformMatrix;
    normal*=surfaceMatrix;
    surfaceMatrix=drawingSurface.TransformMatrix;
    vector*=surfaceMatrix;
    depth*=drawingSurface.TransformScale;
    thickness*=drawingSurface.TransformScale;
    heightA*=drawingSurface.TransformScale;
    heightB*=drawingSurface.TransformScale;
    heightLip*=drawingSurface.TransformScale;
   }

   item=new HiddenEntityItem();
   // The item is flagged for hidden lines within the entity unless HL_NotHiddenInEntity is set.
   item.HiddenLineInEntity=HL_NotHiddenInEntity==true?false:true;
   item.Insulation=this.InsulationMesh;
   item.CrossLinePenColor=PenColor;
   item.CrossLinePenWidth=PenWidth;
   item.CrossLinePenPattern=this.PenPattern;

   // Outline and hatch lines are added only when the shown part is visible and drawn normally,
   // this primitive takes part in hidden-line removal, and the entity has not finished that
   // removal yet.
   if(!NoneShowPart){
    if(!HideShowPart&&
       !HL_NoneHiddenLine&&
       !hiddenEntity.FinishedHiddenLine){
     direction=GetDirectionFlag(normal,vector);

     PointArray points;
     points=GetPoints(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth,
                      ctLower,angleOfLower,ctUpper,angleOfUpper);

     if(ctLower==CutTypeFlag.None&&ctUpper==CutTypeFlag.None){
      // A single-bit view mask keeps HiddenLineInItem at its default value; any combined mask sets
      // it to true.
      switch(direction){
       case 1:
       case 2:
       case 4:
       case 8:
       case 16:
       case 32:
       break;

       default:
       item.HiddenLineInItem=true;
       break;
      }
      
      if(IsShowBrokenLine(direction)){
       HiddenLine brokenLine;
       brokenLine=new HiddenLine();
       brokenLine.PenColor=PenColor;
       brokenLine.PenWidth=PenWidth;
       brokenLine.PenPattern=BrokenLinePenPattern;
       foreach(Math.Line line in GetBrokenLines(points,direction)){
        brokenLine.AddLine(line);
       }
       HiddenEntityItem brokenItem=new HiddenEntityItem();
       brokenItem.HiddenLineInEntity=false;
       brokenItem.HiddenLineInItem=false;
       brokenItem.CrossLinePenColor=PenColor;
       brokenItem.CrossLinePenWidth=PenWidth;
       brokenItem.CrossLinePenPattern=this.PenPattern;
       brokenItem.HiddenLines.Add(brokenLine);
       hiddenEntity.Add(brokenItem);
      }

      HiddenLine bl;
      bl=new HiddenLine();
      bl.PenColor=PenColor;
      bl.PenWidth=PenWidth;
      bl.PenPattern=PenPattern;
      // AddDrawItemTo runs with no hidden item here, so only the edges facing the viewer are
      // listed.
      AddDrawItemTo(bl,null,points,direction);
      item.HiddenLines.Add(bl);

      {
       float hatchPitc;
       short hatchStyl;
       hatchPitc=this.HatchPitch;
       hatchStyl=this.HatchStyle;
       if(hatchStyl!=0){
        ValleLia.Tools.HatchStyle hs;
        hs=Application.HatchStyles.GetHatchStyle(hatchStyl,hatchPitc);
        if(null!=hs){
         HiddenLine hl;
         hl=new HiddenLine();
         hl.PenColor=PenColor;
         hl.PenWidth=(short)GetDrawingHatchPenWidth(hs,HatchWidth);
         hl.PenPattern=1;
         AddHatchItemTo(hl,hs,points,direction);
         item.HiddenLines.Add(hl);
        }
       }
      }
     }else{
      if(IsShowBrokenLine(direction)){
       HiddenLine brokenLine;
       brokenLine=new HiddenLine();
       brokenLine.PenColor=PenColor;
       brokenLine.PenWidth=PenWidth;
       brokenLine.PenPattern=BrokenLinePenPattern;
       foreach(Math.Line line in GetBrokenLines(points,direction)){
        brokenLine.AddLine(line);
       }
       HiddenEntityItem brokenItem=new HiddenEntityItem();
       brokenItem.HiddenLineInEntity=false;
       brokenItem.HiddenLineInItem=false;
       brokenItem.CrossLinePenColor=PenColor;
       brokenItem.CrossLinePenWidth=PenWidth;
       brokenItem.CrossLinePenPattern=this.PenPattern;
       brokenItem.HiddenLines.Add(brokenLine);
       hiddenEntity.Add(brokenItem);
      }

      HiddenLine bl=new HiddenLine();
      bl.PenColor=PenColor;
      bl.PenWidth=PenWidth;
      bl.PenPattern=PenPattern;
      List<PointFArray> points1;
      points1=new List<PointFArray>();
      mesh=CreateMesh(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth,
                      ctLower,angleOfLower,ctUpper,angleOfUpper,0);
      mesh.GetDrawLine(points1,null);
      bl.AddPolyline(points1);
      item.HiddenLineInItem=true;
      item.HiddenLines.Add(bl);
      
      {
       float hatchPitc;
       short hatchStyl;
       hatchPitc=this.HatchPitch;
       hatchStyl=this.HatchStyle;
       if(hatchStyl!=0){
        ValleLia.Tools.HatchStyle hs;
        hs=Application.HatchStyles.GetHatchStyle(hatchStyl,hatchPitc);
        if(null!=hs){
         HiddenLine hl;
         hl=new HiddenLine();
         hl.PenColor=PenColor;
         hl.PenWidth=(short)GetDrawingHatchPenWidth(hs,HatchWidth);
         hl.PenPattern=1;
         hl.AddHatch(mesh,hs);
         item.HiddenLines.Add(hl);
        }
       }
      }
     }
    }
   }

   // This mesh is built whether or not lines were added above, then trimmed with DeleteBackFace
   // and PurgeVertex. The same mesh object goes into every list enabled below.
   mesh=CreateMesh(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth,
                   ctLower,angleOfLower,ctUpper,angleOfUpper,0);

   mesh.DeleteBackFace();

   mesh.PurgeVertex();

   if(!HL_NoneHideMesh){
    item.HideMeshes.Add(mesh);
    if(!HL_NoneGapHideMesh){
     gap=hiddenEntity.Gap;
     // The gap mesh grows the member by hiddenEntity.Gap on each side through CreateMesh's gap
     // argument. No gap mesh is built for a gap of 0 or less.
     if(gap>0){
      Math.Mesh gapMesh;
      gapMesh=CreateMesh(basePoint,normal,vector,heightA,heightB,heightLip,thickness,depth
                        ,ctLower,angleOfLower,ctUpper,angleOfUpper,gap);
      gapMesh.DeleteBackFace();
      gapMesh.PurgeVertex();
      item.GapHideMeshes.Add(gapMesh);
     }
    }
   }
   if(!HL_NoneCrossLineMesh){
    item.CrossLineMeshes.Add(mesh);
   }

   if(!HL_NoneHideMeshInEntity){
    item.HideMeshesInEntity.Add(mesh);
   }
   if(!HL_NoneCrossLineMeshInEntity){
    item.CrossLineMeshesInEntity.Add(mesh);
   }

   hiddenEntity.Add(item);
  }

  /// <summary>
  /// Emits the member as one shading item with flat per-face normals, unless the shown part is
  /// suppressed or hidden. Vertex positions come straight from the point table, so cuts move the
  /// caps and the side quads. The normals come from Normal, Vector and YVector alone.
  /// </summary>
  public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
  {
   if (NoneShowPart==false&&HideShowPart==false)
   {
    ShadingItem shadingItem;
    shadingItem=new ShadingItem();
    shadingItem.Color=this.CGColor;
    shadingItem.AlphaType=ShadingAlphaType;
    PointArray points;
    points=GetPoints(BasePoint,Normal,Vector,HeightA,HeightB,HeightLip,Thickness,Depth,CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper);
    Math.Point yVector;
    Math.Point surfaceNormal;
    yVector=YVector;
    // Shading vertices 0–11 are the lower end with normal -Normal; vertices 12–23 are the upper
    // end with +Normal.
    surfaceNormal=-Normal;
    for(int i=0;i<12;i++)
    {
     shadingItem.AddVertex(points[i],surfaceNormal);
    }
    surfaceNormal=Normal;
    for(int i=12;i<24;i++)
    {
     shadingItem.AddVertex(points[i],surfaceNormal);
    }
    // Each side face then gets its own four vertices, i, j, j+12 and i+12, at shading indices
    // 24+4i to 27+4i, so that it can carry its own normal.
    for(int i=0;i<12;i++)
    {
     int j;
     if (i==11)
     {
      j=0;
     }
     else
     {
      j=i+1;
     }
     // Normal of the side face for profile edge i→j. Edges 0, 4 and 8 face +Vector; edges 1, 5 and
     // 7 face +YVector; edges 2, 6 and 10 face -Vector; edges 3, 9 and 11 face -YVector. Example:
     // edge 1→2 runs along the outer face of the 1–2 flange, so it gets YVector.
     switch(i)
     {
      case 1:
      case 5:
      case 7:
       surfaceNormal=yVector;
       break;
      case 2:
      case 6:
      case 10:
       surfaceNormal=-Vector;
       break;
      case 3:
      case 9:
      case 11:
       surfaceNormal=-yVector;
       break;
      default:
       surfaceNormal=Vector;
       break;
     }
     shadingItem.AddVertex(points[i],surfaceNormal);
     shadingItem.AddVertex(points[j],surfaceNormal);
     shadingItem.AddVertex(points[j+12],surfaceNormal);
     shadingItem.AddVertex(points[i+12],surfaceNormal);
    }
    // Lower cap as five quads over vertices 0–11, split the same way as GetPaintItemPointsList.
    // The upper cap over vertices 12–23 lists its corners in the opposite order.
    shadingItem.AddTriangle(0,11,10,1);
    shadingItem.AddTriangle(1,10,9,2);
    shadingItem.AddTriangle(2,9,8,3);
    shadingItem.AddTriangle(3,8,7,4);
    shadingItem.AddTriangle(4,7,6,5);
    shadingItem.AddTriangle(12,13,22,23);
    shadingItem.AddTriangle(13,14,21,22);
    shadingItem.AddTriangle(14,15,20,21);
    shadingItem.AddTriangle(15,16,19,20);
    shadingItem.AddTriangle(16,17,18,19);
    // sideVertex-2 steps from 24 to 68, one quad per side face.
    for(int sideVertex=26;sideVertex<74;sideVertex+=4)
    {
     // Side quad for profile edge i, in the order its four vertices were added.
     shadingItem.AddTriangle((short)(sideVertex-2),(short)(sideVertex-1),(short)sideVertex,(short)(sideVertex+1));
    }
    bool isShadingEdgeLine;
    // Edge lines are added only when the settings ask for them for this entity's material type.
    isShadingEdgeLine=createSettings.get_CreateEdgeLine(shadingEntity.MaterialType);
    if (isShadingEdgeLine)
    {
     // For each profile edge the loop adds the line i to i+12 along the member, the lower-end
     // segment i–j and the upper-end segment. j wraps from 11 to 0.
     for(int a2=0;a2<12;a2++)
     {
      int j3;
      int k;
      short i3;
      if (a2==11)
      {
       j3=0;
      }
      else
      {
       j3=a2+1;
      }
      k=a2+12;
      i3=(short)a2;
      shadingItem.AddLine(i3,(short)k);
      shadingItem.AddLine(i3,(short)j3);
      shadingItem.AddLine((short)k,(short)(j3+12));
     }
    }
    shadingEntity.Add(shadingItem);
   }
  }

  /// <summary>
  /// Breaks the member into 2D primitives inside explode2DSettings.Range. If the bounding box lies
  /// wholly outside the range, the list comes back empty. This method uses the stored,
  /// untransformed fields, so the view mask comes from world Z.
  /// </summary>
  public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings,
                                          EnvelopeData envelopeData){
   PrimitiveList ret=new PrimitiveList();
   
   byte direction;
   PointArray points;

   Box box=GetBoundingBox();
   if(explode2DSettings.Range.Contains3D(box)!=Math.Rectangle.ContainsRes.Outer){
    direction=GetDirectionFlag(Normal,Vector);
    points=GetPoints(BasePoint,Normal,Vector,HeightA,HeightB,HeightLip,Thickness,Depth,
                      CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper);

    // Uncut member: lines come from AddDrawItemTo and fill comes from the quad list.
    if(CutTypeOfLower==CutTypeFlag.None&&CutTypeOfUpper==CutTypeFlag.None){
     PrimitiveCreator showItem,hatchItem,paintItem;
     showItem=new PrimitiveCreator();
     showItem.PenColor=PenColor;
     showItem.PenWidth=PenWidth;
     showItem.PenPattern=PenPattern;
     // showItem is filled before the visibility checks; its lines are used only if those checks
     // pass.
     AddDrawItemTo(showItem,null,points,direction);

     // Lines, broken lines and hatch are emitted only for a shown, normally drawn part when the
     // export is not paint-only. Even then, hidden-line removal must not have run yet, unless this
     // primitive opts out of it. Each resulting primitive takes this one's HL_NoneHiddenLine.
     if(false==NoneShowPart&&
        false==HideShowPart&&
        false==explode2DSettings.PaintOnly){//塗りオンリー
      if(explode2DSettings.FinishedHiddenLine==false||
         HL_NoneHiddenLine==true){
       foreach(Primitive line in showItem.List){
        line.HL_NoneHiddenLine=HL_NoneHiddenLine;
        ret.AddRange(line.Explode2D(explode2DSettings,null));
       }
       if(IsShowBrokenLine(direction)){
        PrimitiveCreator brokenLine;
        brokenLine=new PrimitiveCreator();
        brokenLine.PenColor=PenColor;
        brokenLine.PenWidth=PenWidth;
        brokenLine.PenPattern=BrokenLinePenPattern;
        foreach(Math.Line line in GetBrokenLines(points,direction)){
         brokenLine.AddLine(line);
        }
        foreach(Primitive line in brokenLine.List){
         line.HL_NoneHiddenLine=HL_NoneHiddenLine;
         ret.AddRange(line.Explode2D(explode2DSettings,null));
        }
       }
       if(HatchStyle!=0){
        float hatchPitch;
        short hatchStyle;
        ValleLia.Tools.HatchStyle ht;
      
        hatchPitch=HatchPitch;
        hatchStyle=HatchStyle;
        ht=Application.HatchStyles.GetHatchStyle(hatchStyle,hatchPitch);
        if(null!=ht){
         hatchItem=new PrimitiveCreator();
         hatchItem.PenColor=PenColor;
         hatchItem.PenWidth=(short)GetDrawingHatchPenWidth(ht,HatchWidth);
         hatchItem.PenPattern=1;
         AddHatchItemTo(hatchItem,ht,points,direction);
         foreach(Primitive hl in hatchItem.List){
          hl.HL_NoneHiddenLine=HL_NoneHiddenLine;
          ret.AddRange(hl.Explode2D(explode2DSettings,null));
         }
        }
       }
      }
     }

     // Fill needs ShowPaint. AlwaysPaint overrides the settings' NonePaint, and when PaintOnly and
     // AlwaysPaint are both true the fill is left out.
     if(true==ShowPaint&&
        (false==explode2DSettings.NonePaint||true==AlwaysPaint)&&
        (false==explode2DSettings.PaintOnly||false==AlwaysPaint)){//塗りオンリー
      paintItem=new PrimitiveCreator();
      paintItem.PenColor=PenColor;
      paintItem.AlphaPaint=AlphaPaint;
      paintItem.AlwaysPaint=AlwaysPaint;
      AddPaintItemTo(paintItem,points,direction);
      foreach(Primitive pi in paintItem.List){
       ret.AddRange(pi.Explode2D(explode2DSettings,null));
      }
     }
    }else{
     List<PointFArray> points1;
     points1=new List<PointFArray>();
     Math.Mesh mesh=CreateMesh(BasePoint,Normal,Vector,HeightA,HeightB,HeightLip,Thickness,Depth,
                      CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper,0);
     mesh.GetDrawLine(points1,null);

     if(false==NoneShowPart&&
        false==HideShowPart&&
        false==explode2DSettings.PaintOnly){//塗りオンリー
      if(explode2DSettings.FinishedHiddenLine==false||
         HL_NoneHiddenLine==true){
       PrimitiveCreator showItem,hatchItem;
       
       showItem=new PrimitiveCreator();
       showItem.PenColor=PenColor;
       showItem.PenWidth=PenWidth;
       showItem.PenPattern=PenPattern;
       showItem.AddPolyline(points1);
       foreach(Primitive line in showItem.List){
        line.HL_NoneHiddenLine=HL_NoneHiddenLine;
        ret.AddRange(line.Explode2D(explode2DSettings,null));
       }

       if(IsShowBrokenLine(direction)){
        PrimitiveCreator brokenLine;
        brokenLine=new PrimitiveCreator();
        brokenLine.PenColor=PenColor;
        brokenLine.PenWidth=PenWidth;
        brokenLine.PenPattern=BrokenLinePenPattern;
        foreach(Math.Line line in GetBrokenLines(points,direction)){
         brokenLine.AddLine(line);
        }
        foreach(Primitive line in brokenLine.List){
         line.HL_NoneHiddenLine=HL_NoneHiddenLine;
         ret.AddRange(line.Explode2D(explode2DSettings,null));
        }
       }
       if(HatchStyle!=0){
        float hatchPitch;
        short hatchStyle;
        ValleLia.Tools.HatchStyle ht;
      
        hatchPitch=HatchPitch;
        hatchStyle=HatchStyle;
        ht=Application.HatchStyles.GetHatchStyle(hatchStyle,hatchPitch);
        if(null!=ht){
         hatchItem=new PrimitiveCreator();
         hatchItem.PenColor=PenColor;
         hatchItem.PenWidth=(short)GetDrawingHatchPenWidth(ht,HatchWidth);
         hatchItem.PenPattern=1;
         hatchItem.AddHatch(mesh,ht);
         foreach(Primitive hl in hatchItem.List){
          hl.HL_NoneHiddenLine=HL_NoneHiddenLine;
          ret.AddRange(hl.Explode2D(explode2DSettings,null));
         }
        }
       }
      }
     }

     if(true==ShowPaint){
      if(false==explode2DSettings.NonePaint||true==AlwaysPaint){
       if(false==explode2DSettings.PaintOnly||false==AlwaysPaint){//塗りオンリー
        PrimitiveCreator paintItem;
        paintItem=new PrimitiveCreator();
        paintItem.PenColor=PenColor;
        paintItem.AlphaPaint=AlphaPaint;
        paintItem.AlwaysPaint=AlwaysPaint;
        paintItem.AddPaint(mesh);
        foreach(Primitive pi in paintItem.List){
         ret.AddRange(pi.Explode2D(explode2DSettings,null));
        }
       }
      }
     }
    }
   }
   
   return ret;
  }

  /// <summary>
  /// Registers snap points and lines from Edges, so cuts move them too. The points are the flange
  /// and lip corners of both ends and each end's bounding centre. The lines are outer and inner
  /// edges plus a few lines to cut-axis points.
  /// </summary>
  public override void AddSearchPoints(SearchPoints searchPoints,IDrawingSurface drawingSurface){
   PointArray edges=Edges;
   searchPoints.AddPrimitivePoint(edges[15],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[16],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[4],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[3],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[14],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[13],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[1],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[2],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[12],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[0],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[17],drawingSurface);
   searchPoints.AddPrimitivePoint(edges[5],drawingSurface);
   // Midpoint of the diagonal from flange corner 13 to web corner 15. With the uncut example
   // (BasePoint origin, Normal (0,0,1), HeightA 100, HeightB 50, Depth 200), 13 is (50,0,100) and
   // 15 is (0,-100,100), giving (25,-50,100). The next line gives (25,-50,-100) for the lower end,
   // matching CenterOfLower.
   searchPoints.AddPrimitivePoint((edges[13]+edges[15])*0.5,drawingSurface);
   searchPoints.AddPrimitivePoint((edges[1]+edges[3])*0.5,drawingSurface);

   searchPoints.AddPrimitiveLine(edges[15],edges[16],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[16],edges[4],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[4],edges[3],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[3],edges[15],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[14],edges[13],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[13],edges[1],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[1],edges[2],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[2],edges[14],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[15],edges[14],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[16],edges[13],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[3],edges[2],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[4],edges[1],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[20],edges[19],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[19],edges[7],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[7],edges[8],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[8],edges[20],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[21],edges[22],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[22],edges[10],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[10],edges[9],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[9],edges[21],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[37],edges[27],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[34],edges[24],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[37],edges[24],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[20],edges[21],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[8],edges[9],drawingSurface);
   searchPoints.AddPrimitiveLine(edges[27],edges[24],drawingSurface);
  }

  #region 移動,回転,拡大

  /// <summary>
  /// Only BasePoint moves; every other point is derived from it.
  /// </summary>
  public override void Move(Math.Point vector){
   BasePoint+=vector;
  }

  /// <summary>
  /// Base point and both axes are multiplied by the same matrix. Lengths and cut settings stay as
  /// stored.
  /// </summary>
  public override void Rotate(Matrix mat){
   BasePoint*=mat;
   Normal*=mat;
   Vector*=mat;
  }

  /// <summary>
  /// BasePoint and all five lengths are multiplied by scale. Hatch pitch and pen settings are left
  /// as they are.
  /// </summary>
  public override void Scale(double scale){
   BasePoint*=scale;
   HeightA*=scale;
   HeightB*=scale;
   HeightLip*=scale;
   Thickness*=scale;
   Depth*=scale;
  }

  /// <summary>
  /// Does nothing unless at least one axis flag is set. BasePoint and Vector are mirrored on the
  /// chosen axes. Normal first gets the parameterless Reverse and then the same mirror.
  /// </summary>
  public override void Reverse(
   [MarshalAs(UnmanagedType.U1)]
   bool x,
   [MarshalAs(UnmanagedType.U1)]
   bool y,
   [MarshalAs(UnmanagedType.U1)]
   bool z
  ){
   if(x==true||y==true||z==true){
    BasePoint.Reverse(x,y,z);
    Vector.Reverse(x,y,z);
    Normal.Reverse();
    Normal.Reverse(x,y,z);    
    // Lower and upper cut settings are exchanged as pairs, because which physical end GetPoints
    // treats as lower follows the sense of Normal.
    Calc.Swap(ref CutTypeOfUpper,ref CutTypeOfLower);
    Calc.Swap(ref CutAngleOfUpper,ref CutAngleOfLower);
   }
  }
  
  #endregion

  #region GetBoundingBox

  /// <summary>
  /// Box across the section is HeightB by HeightA, oriented by Normal and Vector. Its depth adds
  /// the largest distances from the plane through BasePoint normal to Normal, taken over outer
  /// corners 1–4 of the lower end and 13–16 of the upper end; each maximum starts at 0. The centre
  /// lies the lower maximum back along Normal, half a height across in each section direction.
  /// </summary>
  public override Box GetBoundingBox(){
   int[] indexesA={13,14,15,16};
   int[] indexesB={1,2,3,4};

   double heightA;
   double heightB;
   heightA=HeightA;
   heightB=HeightB;

   Box box=new Box();
   box.Width=heightB;
   box.Height=heightA;
   box.Normal=Normal;
   box.Vector=Vector;

   PointArray points;
   points=GetPoints(BasePoint,Normal,Vector,heightA,heightB,HeightLip,Thickness,Depth,
                    CutTypeOfLower,CutAngleOfLower,CutTypeOfUpper,CutAngleOfUpper);
   
   int i;
   double distA,distB;
   double maxDistA,maxDistB;
   Math.Point toP;

   Plane basePlane;
   basePlane=new Plane();
   basePlane.Point=BasePoint;
   basePlane.Normal=Normal;

   maxDistA=0;
   for(i=0;i<indexesB.Length;i++){
    toP=points[indexesB[i]];
    distB=basePlane.GetDistance(toP);
    if(maxDistA<distB){maxDistA=distB;}
   }

   maxDistB=0;
   for(i=0;i<indexesA.Length;i++){
    toP=points[indexesA[i]];
    distA=basePlane.GetDistance(toP);
    if(maxDistB<distA){maxDistB=distA;}
   }

   box.Depth=maxDistB+maxDistA;
   box.Center=BasePoint-YVector*HeightA/2+Vector*HeightB/2-Normal*maxDistA;

   return box;
  }

  #endregion


  /// <summary>
  /// Writes every stored field under targetName plus the field name, the same names Read and Write
  /// use. SetParameter reads back the same set.
  /// </summary>
  public override void GetParameter(string targetName, SettingsProvider parameter)
  {
   parameter.SetValue(targetName+"PenColor",PenColor);
   parameter.SetValue(targetName+"PenWidth",PenWidth);
   parameter.SetValue(targetName+"PenPattern",PenPattern);
   parameter.SetValue(targetName+"HatchStyle",HatchStyle);
   parameter.SetValue(targetName+"HatchPitch",HatchPitch);
   parameter.SetValue(targetName+"HatchWidth",HatchWidth);
   parameter.SetValue(targetName+"CGColor",CGColor);
   parameter.SetValue(targetName+"BasePoint",BasePoint);
   parameter.SetValue(targetName+"Normal",Normal);
   parameter.SetValue(targetName+"Vector",Vector);
   parameter.SetValue(targetName+"HeightA",HeightA);
   parameter.SetValue(targetName+"HeightB",HeightB);
   parameter.SetValue(targetName+"HeightLip",HeightLip);
   parameter.SetValue(targetName+"Thickness",Thickness);
   parameter.SetValue(targetName+"Depth",Depth);
   parameter.SetValue(targetName+"HaveBrokenLine",HaveBrokenLine);
   parameter.SetValue(targetName+"CutTypeOfLower",CutTypeOfLower);
   parameter.SetValue(targetName+"CutAngleOfLower",CutAngleOfLower);
   parameter.SetValue(targetName+"CutTypeOfUpper",CutTypeOfUpper);
   parameter.SetValue(targetName+"CutAngleOfUpper",CutAngleOfUpper);
  }

  public override void SetParameter(string targetName,SettingsProvider parameter)
  {
   parameter.GetValue(targetName+"PenColor",ref PenColor);
   parameter.GetValue(targetName+"PenWidth",ref PenWidth);
   parameter.GetValue(targetName+"PenPattern",ref PenPattern);
   parameter.GetValue(targetName+"HatchStyle",ref HatchStyle);
   parameter.GetValue(targetName+"HatchPitch",ref HatchPitch);
   parameter.GetValue(targetName+"HatchWidth",ref HatchWidth);
   parameter.GetValue(targetName+"CGColor",ref CGColor);
   parameter.GetValue(targetName+"BasePoint",ref BasePoint);
   parameter.GetValue(targetName+"Normal",ref Normal);
   parameter.GetValue(targetName+"Vector",ref Vector);
   parameter.GetValue(targetName+"HeightA",ref HeightA);
   parameter.GetValue(targetName+"HeightB",ref HeightB);
   parameter.GetValue(targetName+"HeightLip",ref HeightLip);
   parameter.GetValue(targetName+"Thickness",ref Thickness);
   parameter.GetValue(targetName+"Depth",ref Depth);
   parameter.GetValue(targetName+"HaveBrokenLine",ref HaveBrokenLine);
   parameter.GetValue(targetName+"CutTypeOfLower",ref CutTypeOfLower);
   parameter.GetValue(targetName+"CutAngleOfLower",ref CutAngleOfLower);
   parameter.GetValue(targetName+"CutTypeOfUpper",ref CutTypeOfUpper);
   parameter.GetValue(targetName+"CutAngleOfUpper",ref CutAngleOfUpper);

  }

  /// <summary>
  /// Only BasePoint is exposed as the parametric point.
  /// </summary>
  public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
  {
   parameter.SetValue(targetName+"BasePoint",BasePoint);
  }

  /// <summary>
  /// Matches the requested axis to the member's own frame (X = Vector, Y = YVector, Z = Normal)
  /// through GetNearAxis and reports the length along it: HeightB, HeightA or Depth. Any other
  /// result writes nothing.
  /// </summary>
  public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis,string targetName, SettingsProvider parameter)
  {
   Math.Point[] vectorAxis=new Math.Point[3];
   vectorAxis[0]=Vector;
   vectorAxis[1]=YVector;
   vectorAxis[2]=Normal;

   switch (GetNearAxis(axis,vectorBaseAxis,vectorAxis))
   {
    case Primitive.ParameterAxis.X:
    {
     double heightB;
     heightB=HeightB;
     parameter.SetValue(targetName+"HeightB",heightB);
     break;
    }

    case Primitive.ParameterAxis.Y:
    {
     double heightA;
     heightA=HeightA;
     parameter.SetValue(targetName+"HeightA",heightA);
     break;
    }

    case Primitive.ParameterAxis.Z:
    {
     double depth;
     depth=Depth;
     parameter.SetValue(targetName+"Depth",depth);
     break;
    }

    default:
    break;
   }
  }

  /// <summary>
  /// The Get and Set pen, hatch and colour accessors below read and write the matching fields
  /// directly.
  /// </summary>
  public override short GetPenColor()
  {
   return this.PenColor;
  }

  public override short GetPenWidth()
  {
   return this.PenWidth;
  }

  public override short GetPenPattern()
  {
   return this.PenPattern;
  }

  public override short GetHatchStyle()
  {
   return this.HatchStyle;
  }

  public override float GetHatchPitch()
  {
   return this.HatchPitch;
  }

  public override short GetHatchWidth()
  {
   return this.HatchWidth;
  }

  public override uint GetCGColor()
  {
   return this.CGColor;
  }

  public override void SetPenColor(short penColor)
  {
   PenColor=penColor;
  }

  public override void SetPenWidth(short penWidth)
  {
   PenWidth=penWidth;
  }

  public override void SetPenPattern(short penPattern)
  {
   PenPattern=penPattern;
  }

  public override void SetHatchStyle(short hatchStyle)
  {
   HatchStyle=hatchStyle;
  }

  public override void SetHatchPitch(float hatchPitch)
  {
   HatchPitch=hatchPitch;
  }

  public override void SetHatchWidth(short hatchWidth)
  {
   HatchWidth=hatchWidth;
  }

  public override void SetCGColor(uint cgColor)
  {
   CGColor=cgColor;
  }

  /// <summary>
  /// True only when both cut angles are exactly 0, whatever the cut types. Any non-zero angle gives
  /// false, however small.
  /// </summary>
  public override bool IsIfcSweptShape()
  {
   if(CutAngleOfLower==0&&CutAngleOfUpper==0)
   {
    return true;
   }
   return false;
  }

  /// <summary>
  /// True when any of the five lengths is below 0.1, negative values included.
  /// </summary>
  public override bool IsIfcSurfaceModelShape()
  {
   if (HeightA<.1||
       HeightB<.1||
       HeightLip<.1||
       Thickness<.1||
       Depth<.1)
   {
    return true;
   }
   return false;
  }

  public override Math.Point GetBasePoint()
  {
   return BasePoint;
  }

  /// <summary>
  /// Compares geometry only: pen, hatch, colour and HaveBrokenLine are not checked. Points, vectors
  /// and lengths must agree within epsilon, and cut types must match exactly.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool IsNear(Primitive primitive,double epsilon)
  {
   SteelOfLipType primitiveSteelOfLipType;
   primitiveSteelOfLipType=primitive as SteelOfLipType;
   if(primitiveSteelOfLipType==null)
   {
    return false;
   }
   if(!this.BasePoint.IsNear(primitiveSteelOfLipType.BasePoint,epsilon))
   {
    return false;
   }
   if(!this.Normal.IsNear(primitiveSteelOfLipType.Normal,epsilon))
   {
    return false;
   }
   if(!this.Vector.IsNear(primitiveSteelOfLipType.Vector,epsilon))
   {
    return false;
   }
   if(!Calc.IsNearValue(this.HeightA,primitiveSteelOfLipType.HeightA,epsilon)) 
   {
    return false;
   }
   if(!Calc.IsNearValue(this.HeightB,primitiveSteelOfLipType.HeightB,epsilon))
   {
    return false;
   }
   if(!Calc.IsNearValue(this.HeightLip,primitiveSteelOfLipType.HeightLip,epsilon))
   {
    return false;
   }
   if(!Calc.IsNearValue(this.Thickness,primitiveSteelOfLipType.Thickness,epsilon))
   {
    return false;
   }
   if(!Calc.IsNearValue(this.Depth,primitiveSteelOfLipType.Depth,epsilon))
   {
    return false;
   }
   CutTypeFlag cutType;
   cutType=this.CutTypeOfLower;
   if(cutType!=primitiveSteelOfLipType.CutTypeOfLower)
   {
    return false;
   }
   // An end's cut angle is compared only when its cut type is not None, so two uncut ends match
   // whatever angles they store.
   if(cutType!=CutTypeFlag.None)
   {
    if(!Calc.IsNearValue(this.CutAngleOfLower,primitiveSteelOfLipType.CutAngleOfLower,epsilon))
    {
     return false;
    }
   }
   cutType=this.CutTypeOfUpper;
   if(cutType!=primitiveSteelOfLipType.CutTypeOfUpper)
   {
    return false;
   }
   if(cutType!=CutTypeFlag.None)
   {
    if (!Calc.IsNearValue(this.CutAngleOfUpper,primitiveSteelOfLipType.CutAngleOfUpper,epsilon))
    {
     return false;
    }
   }
   return true;
  }
 }
}
