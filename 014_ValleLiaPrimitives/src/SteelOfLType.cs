using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
  [Serializable()]
  public class SteelOfLType : Primitive
  {
    /// <summary>
    /// Cut settings for the lower end, the one at BasePoint - Normal*Depth/2. GetPoints slants that
    /// end according to this type and CutAngleOfLower, then pushes the profile toward the upper end
    /// by CutTopOfLower and CutCenterOfLower.
    /// </summary>
    public SteelOfLType.CutTypeFlag CutTypeOfLower;
    /// <summary>
    /// Slope in degrees, converted with Angle.ToRadian. A point's shift is its distance from the
    /// cut's pivot edge times tan(angle), so 45 degrees shifts a point lying 100 from the pivot by
    /// 100. IsNear ignores it when the type is Individual.
    /// </summary>
    public double CutAngleOfLower;
    /// <summary>
    /// Shift along Normal, toward the other end, for the leg that runs along Vector (profile points
    /// 0, 1, 4, 5 and 12).
    /// </summary>
    public double CutTopOfLower;
    /// <summary>
    /// Shift for the rest of the leg along -YVector (points 2, 3, 14 and 15). When it differs from
    /// CutTopOfLower the end has a step at the line ThicknessA in from the outer face, and
    /// CreateMesh caps the two parts at different levels.
    /// </summary>
    public double CutCenterOfLower;
    /// <summary>
    /// Same four settings for the upper end at BasePoint + Normal*Depth/2. There the shifts run
    /// along -Normal, so positive values still move the end toward the middle of the member.
    /// </summary>
    public SteelOfLType.CutTypeFlag CutTypeOfUpper;
    public double CutAngleOfUpper;
    public double CutTopOfUpper;
    public double CutCenterOfUpper;
    /// <summary>
    /// Switched on in GetPoints and compared in IsNear. Only Left, Right, Top and Bottom have slant
    /// cases in GetPoints; every other value keeps the end square and applies only the two offsets.
    /// </summary>
    public enum CutTypeFlag
    {
      /// <summary>
      /// When both ends are None, the drawing, hidden-line and explode paths draw from the 18-point
      /// array by direction flag instead of building a mesh.
      /// </summary>
      None,
      /// <summary>
      /// No slant case in GetPoints; IsNear compares only its two offsets and not the angle.
      /// </summary>
      Individual,
      /// <summary>
      /// Pivot is the outer face of the -YVector leg (x = 0 in the profile), so the shift grows
      /// along Vector: zero at points 1, 2 and 12, HeightB*tan at point 0, ThicknessB*tan at points
      /// 3 and 4.
      /// </summary>
      Left,
      /// <summary>
      /// Pivot is the far corner at HeightB along Vector and HeightA down, so the shift grows
      /// toward the outer face: HeightB*tan at points 1 and 2, zero at points 0 and 5.
      /// </summary>
      Right,
      /// <summary>
      /// Pivot is the bottom edge at HeightA down, so the shift grows toward the Vector leg:
      /// HeightA*tan at points 0 and 1, zero at points 2 and 3.
      /// </summary>
      Top,
      /// <summary>
      /// Pivot is the outer face of the Vector leg, so the shift grows toward the tip of the other
      /// leg: HeightA*tan at points 2 and 3, zero at points 0 and 1.
      /// </summary>
      Bottom,
      // the 45-degree end cut that 010's brackets set with CutAngleOf* 45, and the A/B side cuts
      // that 010's entity keeps apart from Top and Bottom; the outline has no slant of its own
      // for them
      Angle45 = 6,
      /// <summary>
      /// Upper and Lower have no case in GetPoints either, so they also give a square end with
      /// offsets only.
      /// </summary>
      Upper = 7,
      Lower = 8,
    }
    /// <summary>
    /// Palette index used by every pen and fill this member draws; Read also uses it to rebuild
    /// CGColor when that key is missing.
    /// </summary>
    public short PenColor;
    public short PenWidth;
    public short PenPattern;
    /// <summary>
    /// Zero turns hatching off in every drawing path. Other values are looked up with HatchPitch
    /// through Application.HatchStyles, and a null result also skips the hatch.
    /// </summary>
    public short HatchStyle;
    public float HatchPitch;
    /// <summary>
    /// Turned into a pen width by GetDrawingHatchPenWidth together with the resolved hatch style.
    /// </summary>
    public short HatchWidth;
    /// <summary>
    /// ARGB value used as the shading colour; the line-drawing paths use PenColor instead.
    /// </summary>
    public uint CGColor;
    /// <summary>
    /// Outer corner of the L, where the outer faces of both legs meet, at mid-depth. GetPoints
    /// places the lower end at BasePoint - Normal*Depth/2 and the upper end Depth further along
    /// Normal.
    /// </summary>
    public ValleLia.Math.Point BasePoint;
    /// <summary>
    /// Extrusion direction; the two ends lie at minus and plus Depth/2 from BasePoint along it.
    /// </summary>
    public ValleLia.Math.Point Normal;
    /// <summary>
    /// Direction of the leg of length HeightB. YVector = Cross(Normal, Vector) completes the frame,
    /// and the other leg runs HeightA along -YVector.
    /// </summary>
    public ValleLia.Math.Point Vector;
    /// <summary>
    /// Length of the leg along -YVector; that leg is ThicknessB thick, measured along Vector.
    /// </summary>
    public double HeightA;
    /// <summary>
    /// Length of the leg along Vector; that leg is ThicknessA thick, measured along -YVector.
    /// </summary>
    public double HeightB;
    public double ThicknessA;
    public double ThicknessB;
    /// <summary>
    /// Member length along Normal before the end offsets and slants are applied.
    /// </summary>
    public double Depth;
    /// <summary>
    /// Adds the inner-corner line along the member with pen pattern 2 for directions 8, 9, 10, 16,
    /// 17 and 18. It also stops AddDrawItemTo from adding its hidden long edge in directions 8 and
    /// 16.
    /// </summary>
    public bool HaveBrokenLine;
    /// <summary>
    /// Recomputed on every read and not normalised here, so it is a unit vector only when Normal
    /// and Vector are perpendicular unit vectors.
    /// </summary>
    public ValleLia.Math.Point YVector
    {
      get
      {
        ValleLia.Math.Point ret = ValleLia.Math.Point.Cross(this.Normal, this.Vector);
        GC.KeepAlive(this);
        return ret;
      }
    }
    /// <summary>
    /// Centre of the HeightB by HeightA rectangle that bounds the lower end's profile, ignoring
    /// cuts. With HeightB 100 and HeightA 60 it lies 50 along Vector and 30 along -YVector from the
    /// lower outer corner.
    /// </summary>
    public ValleLia.Math.Point CenterOfLower
    {
      get
      {
        ValleLia.Math.Point temp;
        ValleLia.Math.Point dv = this.Normal * (this.Depth * 0.5);
        ValleLia.Math.Point cv_b = this.YVector * (this.HeightA * 0.5);

        temp = this.Vector * (this.HeightB * 0.5) -cv_b-dv;
        ValleLia.Math.Point ret = this.BasePoint + temp;
        GC.KeepAlive(this);
        return ret;
      }
    }

    /// <summary>
    /// The same bounding rectangle as a Rectangle: Width from HeightB, Height from HeightA, sharing
    /// the member's Normal and Vector.
    /// </summary>
    public ValleLia.Math.Rectangle ShapeOfLower
    {
      get
      {
        ValleLia.Math.Point cv_a;
        ValleLia.Math.Rectangle shapeOfLower = new ValleLia.Math.Rectangle();
        {
          ValleLia.Math.Point cv_normal = this.Normal;
          shapeOfLower.Normal = cv_normal;
          ValleLia.Math.Point cv_Vector = this.Vector;
          shapeOfLower.Vector = cv_Vector;
          cv_a = this.CenterOfLower;
          shapeOfLower.Center = cv_a;
          shapeOfLower.Height = this.HeightA;
          shapeOfLower.Width = this.HeightB;
        }
        return shapeOfLower;
      }
    }
    /// <summary>
    /// The 18-point array from GetPoints, built from the stored fields in model coordinates. Points
    /// 0–5 are the lower end profile and 6–11 the upper one; 12 and 13 are the outer-face step
    /// points; 14–17 are the centre-level copies of 4, 12, 10 and 13.
    /// </summary>
    public ValleLia.Math.PointArray Edges
    {
      get
      {
        ValleLia.Math.PointArray edges = GetPoints(this.BasePoint, this.Normal,
          this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
          this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
          this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper);
        GC.KeepAlive(this);
        return edges;
      }
    }
    /// <summary>
    /// Plane through three points of the lower end's Vector leg (0, 1 and 12, all shifted by
    /// CutTopOfLower). It is anchored at the midpoint of 0 and 12 and uses the unit normal of
    /// Cross(p1 - p0, p1 - p12), so it follows the slant of a cut end rather than Normal.
    /// </summary>
    public ValleLia.Math.Plane PlaneOfTopLower
    {
      get
      {
        ValleLia.Math.PointArray cv_a = this.Edges;
        ValleLia.Math.Plane ret_q;
        ValleLia.Math.Plane planeOfTopLower = new ValleLia.Math.Plane();
        ValleLia.Math.Point temp_pt_b = cv_a[12];
        ValleLia.Math.Point cv_b = (cv_a[0] + temp_pt_b) * 0.5;
        planeOfTopLower.Point = cv_b;
        ValleLia.Math.Point temp_pt_c = cv_a[12];
        ValleLia.Math.Point cv_c = cv_a[1] - temp_pt_c;
        ValleLia.Math.Point cv_normal = cv_a[0];
        ValleLia.Math.Point cv_d = ValleLia.Math.Point.Cross((cv_a[1] - cv_normal), cv_c);
        ValleLia.Math.Point cv_e = cv_d.UnitVector();
        planeOfTopLower.Normal = cv_e;
        ret_q = planeOfTopLower;
        return ret_q;
      }
    }
    /// <summary>
    /// Plane through points 2, 3 and 15, which carry CutCenterOfLower, anchored at the midpoint of
    /// 3 and 15. It describes the lower end face of the -YVector leg.
    /// </summary>
    public ValleLia.Math.Plane PlaneOfCenterLower
    {
      get
      {
        ValleLia.Math.PointArray cv_a = this.Edges;
        ValleLia.Math.Plane ret_q;
        ValleLia.Math.Plane planeOfCenterLower = new ValleLia.Math.Plane();
        ValleLia.Math.Point temp_pt_b = cv_a[15];
        ValleLia.Math.Point cv_b = (cv_a[3] + temp_pt_b) * 0.5;
        planeOfCenterLower.Point = cv_b;
        ValleLia.Math.Point temp_pt_c = cv_a[2];
        ValleLia.Math.Point cv_c = cv_a[15] - temp_pt_c;
        ValleLia.Math.Point cv_normal = cv_a[3];
        ValleLia.Math.Point cv_d = ValleLia.Math.Point.Cross((cv_a[2] - cv_normal), cv_c);
        ValleLia.Math.Point cv_e = cv_d.UnitVector();
        planeOfCenterLower.Normal = cv_e;
        ret_q = planeOfCenterLower;
        return ret_q;
      }
    }
    /// <summary>
    /// Upper-end counterpart of PlaneOfTopLower, built from points 6, 11 and 13 and anchored midway
    /// between 6 and 13.
    /// </summary>
    public ValleLia.Math.Plane PlaneOfTopUpper
    {
      get
      {
        ValleLia.Math.PointArray cv_a = this.Edges;
        ValleLia.Math.Plane ret_q;
        ValleLia.Math.Plane planeOfTopUpper = new ValleLia.Math.Plane();
        ValleLia.Math.Point temp_pt_b = cv_a[13];
        ValleLia.Math.Point cv_b = (cv_a[6] + temp_pt_b) * 0.5;
        planeOfTopUpper.Point = cv_b;
        ValleLia.Math.Point temp_pt_c = cv_a[11];
        ValleLia.Math.Point cv_c = cv_a[6] - temp_pt_c;
        ValleLia.Math.Point cv_normal = cv_a[13];
        ValleLia.Math.Point cv_d = ValleLia.Math.Point.Cross((cv_a[11] - cv_normal), cv_c);
        ValleLia.Math.Point cv_e = cv_d.UnitVector();
        planeOfTopUpper.Normal = cv_e;
        ret_q = planeOfTopUpper;
        return ret_q;
      }
    }
    /// <summary>
    /// Upper-end counterpart of PlaneOfCenterLower, built from points 8, 9 and 16 and anchored
    /// midway between 8 and 16.
    /// </summary>
    public ValleLia.Math.Plane PlaneOfCenterUpper
    {
      get
      {
        ValleLia.Math.PointArray cv_a = this.Edges;
        ValleLia.Math.Plane ret_q;
        ValleLia.Math.Plane planeOfCenterUpper = new ValleLia.Math.Plane();
        ValleLia.Math.Point temp_pt_b = cv_a[16];
        ValleLia.Math.Point cv_b = (cv_a[8] + temp_pt_b) * 0.5;
        planeOfCenterUpper.Point = cv_b;
        ValleLia.Math.Point temp_pt_c = cv_a[9];
        ValleLia.Math.Point cv_c = cv_a[16] - temp_pt_c;
        ValleLia.Math.Point cv_normal = cv_a[8];
        ValleLia.Math.Point cv_d = ValleLia.Math.Point.Cross((cv_a[9] - cv_normal), cv_c);
        ValleLia.Math.Point cv_e = cv_d.UnitVector();
        planeOfCenterUpper.Normal = cv_e;
        ret_q = planeOfCenterUpper;
        return ret_q;
      }
    }
    /// <summary>
    /// The broken-line pens below are set with the literal 2, the same value as this constant.
    /// </summary>
    public const short BrokenLinePenPattern = 2;
    public override bool Is2D
    {
      get
      {
        return false;
      }
    }
    /// <summary>
    /// Returns p1 shifted along normal by |p2 - p1| * tan(angle), with angle in degrees; p2 is the
    /// pivot and does not move. With angle 30 and p1 lying 200 from p2, the shift is 200 * 0.577,
    /// about 115.5. An angle of 0 returns p1 unchanged.
    /// </summary>
    static private ValleLia.Math.Point Cutting(ValleLia.Math.Point p1, ValleLia.Math.Point p2, ValleLia.Math.Point normal, double angle)
    {
      ValleLia.Math.Point vec = normal * p2.Distance(p1) * System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle));
      return (p1 + vec);
    }
    /// <summary>
    /// Adds the edges of a square-ended member for one flag from GetDirectionFlag. Each bit marks a
    /// face group whose outward side points toward +Z: 1 lower end, 2 upper end, 4 the -YVector
    /// faces, 8 the +YVector face, 16 the -Vector face, 32 the +Vector faces. Edges bounding a seen
    /// face go to showItem; far edges showing through go to hideItem. Either item may be null. Only
    /// points 0–11 are read, and callers use it only when both cut types are None, since it draws
    /// no step edges.
    /// </summary>
    private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.PointArray points, byte direction)
    {
      int i;
      int next;
      switch (direction)
      {
        // Only the lower end faces +Z, so its six-edge outline is the whole view and nothing is
        // hidden.
        case 1:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
          }
          break;
        // Only the upper end faces +Z; its loop 6–11 is the whole view.
        case 2:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
          }
          break;
        // Only the -YVector faces are seen: the underside of the Vector leg (4–5, 10–11), the
        // bottom of the other leg (2–3, 8–9), and the long edges 2–8, 3–9 and 5–11 that bound
        // them.
        case 4:
          if (showItem != null)
          {
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          break;
        // Combined flags draw the full end loop plus the side edges not already in it, and send
        // the far edges that show through to hideItem. Here the top edge 6–7 of the upper end lies
        // behind the seen faces.
        case 5:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[6], points[7]);
          }
          break;
        case 6:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[0], points[1]);
          }
          break;
        // Only the +YVector face is seen. The inner-corner edge 4–10 behind it goes to hideItem
        // unless HaveBrokenLine is set; in that case the callers draw 4–10 themselves with the
        // broken-line pen.
        case 8:
          if (showItem != null)
          {
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
          }
          if (hideItem != null && !this.HaveBrokenLine)
          {
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 9:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[8], points[9]);
            hideItem.AddLine(points[10], points[11]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 10:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[2], points[3]);
            hideItem.AddLine(points[4], points[5]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        // Only the -Vector outer face (1–2–8–7) is seen; the long edge 5–11 behind it is hidden
        // unless HaveBrokenLine is set.
        case 16:
          if (showItem != null)
          {
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null && !this.HaveBrokenLine)
          {
            hideItem.AddLine(points[5], points[11]);
          }
          break;
        case 17:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[9], points[10]);
            hideItem.AddLine(points[11], points[6]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 18:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[3], points[4]);
            hideItem.AddLine(points[5], points[0]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        // Two side groups at once (4 and 16): the corner edge 0–6 and the inner-corner edge 4–10
        // lie behind them.
        case 20:
          if (showItem != null)
          {
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[0], points[6]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 21:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[6], points[7]);
            hideItem.AddLine(points[9], points[10]);
            hideItem.AddLine(points[11], points[6]);
            hideItem.AddLine(points[0], points[6]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 22:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[0], points[1]);
            hideItem.AddLine(points[3], points[4]);
            hideItem.AddLine(points[5], points[0]);
            hideItem.AddLine(points[0], points[6]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 24:
          if (showItem != null)
          {
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[3], points[9]);
            hideItem.AddLine(points[4], points[10]);
            hideItem.AddLine(points[5], points[11]);
          }
          break;
        case 25:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[7], points[8]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[8], points[9]);
            hideItem.AddLine(points[9], points[10]);
            hideItem.AddLine(points[10], points[11]);
            hideItem.AddLine(points[11], points[6]);
            hideItem.AddLine(points[3], points[9]);
            hideItem.AddLine(points[4], points[10]);
            hideItem.AddLine(points[5], points[11]);
          }
          break;
        case 26:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[1], points[2]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[2], points[8]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[2], points[3]);
            hideItem.AddLine(points[3], points[4]);
            hideItem.AddLine(points[4], points[5]);
            hideItem.AddLine(points[5], points[0]);
            hideItem.AddLine(points[3], points[9]);
            hideItem.AddLine(points[4], points[10]);
            hideItem.AddLine(points[5], points[11]);
          }
          break;
        // Only the +Vector faces are seen: the inner face 3–4–10–9 and the leg end 5–0–6–11, with
        // their long edges. Nothing is passed to hideItem.
        case 32:
          if (showItem != null)
          {
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          break;
        case 33:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[7], points[8]);
          }
          break;
        case 34:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[1], points[2]);
          }
          break;
        case 36:
          if (showItem != null)
          {
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[4], points[10]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[1], points[7]);
          }
          break;
        case 37:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[8], points[9]);
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[10], points[11]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[4], points[10]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[6], points[7]);
            hideItem.AddLine(points[7], points[8]);
            hideItem.AddLine(points[1], points[7]);
          }
          break;
        case 38:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[2], points[3]);
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[4], points[5]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[2], points[8]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[4], points[10]);
            showItem.AddLine(points[5], points[11]);
            showItem.AddLine(points[0], points[6]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[0], points[1]);
            hideItem.AddLine(points[1], points[2]);
            hideItem.AddLine(points[1], points[7]);
          }
          break;
        case 40:
          if (showItem != null)
          {
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[2], points[8]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 41:
          if (showItem != null)
          {
            for (i = 0; i < 6; i++)
            {
              next = (i == 5) ? 0 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[6], points[7]);
            showItem.AddLine(points[9], points[10]);
            showItem.AddLine(points[11], points[6]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[7], points[8]);
            hideItem.AddLine(points[8], points[9]);
            hideItem.AddLine(points[10], points[11]);
            hideItem.AddLine(points[2], points[8]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
        case 42:
          if (showItem != null)
          {
            for (i = 6; i < 12; i++)
            {
              next = (i == 11) ? 6 : i + 1;
              showItem.AddLine(points[i], points[next]);
            }
            showItem.AddLine(points[0], points[1]);
            showItem.AddLine(points[3], points[4]);
            showItem.AddLine(points[5], points[0]);
            showItem.AddLine(points[0], points[6]);
            showItem.AddLine(points[1], points[7]);
            showItem.AddLine(points[3], points[9]);
            showItem.AddLine(points[5], points[11]);
          }
          if (hideItem != null)
          {
            hideItem.AddLine(points[1], points[2]);
            hideItem.AddLine(points[2], points[3]);
            hideItem.AddLine(points[4], points[5]);
            hideItem.AddLine(points[2], points[8]);
            hideItem.AddLine(points[4], points[10]);
          }
          break;
      }
    }
    private void AddHatchItemTo(IAddDrawItem item, ValleLia.Tools.HatchStyle hatchStyle, ValleLia.Math.PointArray points, byte direction)
    {
      // direction 1 and 2

      if ((direction & 1) != 0)
      {
        item.AddHatch(points[0], points[5],
          points[4], points[1], hatchStyle);
        item.AddHatch(points[1], points[4],
          points[3], points[2], hatchStyle);
      }
      if ((direction & 2) != 0)
      {
        item.AddHatch(points[6], points[7],
          points[10], points[11], hatchStyle);
        item.AddHatch(points[7], points[8],
          points[9], points[10], hatchStyle);
      }

      // direction 4, 8, 16 and 32

      if ((direction & 8) != 0)
      {
        item.AddHatch(points[0], points[1],
          points[7], points[6], hatchStyle);
      }
      // The -Vector outer face of the -YVector leg, running from edge 1–2 to edge 7–8.
      if ((direction & 16) != 0)
      {
        item.AddHatch(points[1], points[2],
          points[8], points[7], hatchStyle);
      }

      // The two -YVector faces: the underside of the Vector leg (4–5) and the bottom of the other
      // leg (2–3).
      if ((direction & 4) != 0)
      {
        item.AddHatch(points[4], points[5],
          points[11], points[10], hatchStyle);
        item.AddHatch(points[2], points[3],
          points[9], points[8], hatchStyle);
      }
      // The two +Vector faces: the inner face of the -YVector leg (3–4) and the end of the Vector
      // leg (5–0).
      if ((direction & 32) != 0)
      {
        item.AddHatch(points[3], points[4],
          points[10], points[9], hatchStyle);
        item.AddHatch(points[5], points[0],
          points[6], points[11], hatchStyle);
      }
    }
    /// <summary>
    /// Same face quads as AddHatchItemTo, emitted as paint on a PrimitiveCreator; Explode2D uses
    /// this for square-ended members.
    /// </summary>
    private void AddPaintItemTo(PrimitiveCreator items, ValleLia.Math.PointArray points, byte direction)
    {
      // direction 1 and 2

      if ((direction & 1) != 0)
      {
        items.AddPaint(points[0], points[5],
          points[4], points[1]);
        items.AddPaint(points[1], points[4],
          points[3], points[2]);
      }
      if ((direction & 2) != 0)
      {
        items.AddPaint(points[6], points[7],
          points[10], points[11]);
        items.AddPaint(points[7], points[8],
          points[9], points[10]);
      }

      // direction 4, 8, 16 and 32

      if ((direction & 8) != 0)
      {
        items.AddPaint(points[0], points[1],
          points[7], points[6]);
      }
      if ((direction & 16) != 0)
      {
        items.AddPaint(points[1], points[2],
          points[8], points[7]);
      }

      if ((direction & 4) != 0)
      {
        items.AddPaint(points[4], points[5],
          points[11], points[10]);
        items.AddPaint(points[2], points[3],
          points[9], points[8]);
      }
      if ((direction & 32) != 0)
      {
        items.AddPaint(points[3], points[4],
          points[10], points[9]);
        items.AddPaint(points[5], points[0],
          points[6], points[11]);
      }
    }
    /// <summary>
    /// FillItem version used by AddDrawItemsToDrawEntity; each face becomes a four-point polyline
    /// in the same corner order as the hatch quads.
    /// </summary>
    private void AddPaintItemTo(FillItem item, ValleLia.Math.PointArray points, byte direction)
    {
      // direction 1 and 2

      if ((direction & 1) != 0)
      {
        item.AddPolyline(points[0], points[5],
          points[4], points[1]);
        item.AddPolyline(points[1], points[4],
          points[3], points[2]);
      }
      if ((direction & 2) != 0)
      {
        item.AddPolyline(points[6], points[7],
          points[10], points[11]);
        item.AddPolyline(points[7], points[8],
          points[9], points[10]);
      }

      // direction 4, 8, 16 and 32

      if ((direction & 8) != 0)
      {
        item.AddPolyline(points[0], points[1],
          points[7], points[6]);
      }
      if ((direction & 16) != 0)
      {
        item.AddPolyline(points[1], points[2],
          points[8], points[7]);
      }

      if ((direction & 4) != 0)
      {
        item.AddPolyline(points[4], points[5],
          points[11], points[10]);
        item.AddPolyline(points[2], points[3],
          points[9], points[8]);
      }
      if ((direction & 32) != 0)
      {
        item.AddPolyline(points[3], points[4],
          points[10], points[9]);
        item.AddPolyline(points[5], points[0],
          points[6], points[11]);
      }
    }
    /// <summary>
    /// Builds the face-group flag from three independent choices on the Z components of Normal,
    /// Cross(Normal, Vector) and Vector. Values within ±0.001 set no bit, so a face seen edge-on
    /// drops out. Normal (0,0,-1) with Vector (1,0,0) gives a cross of (0,-1,0) and flag 1, so only
    /// the lower outline is drawn. Normal (1,0,0) with Vector (0,1,0) gives a cross of (0,0,1) and
    /// flag 8. Each of the 26 non-zero results has a case in AddDrawItemTo; a zero flag draws
    /// nothing.
    /// </summary>
    private byte GetDirectionFlag(ValleLia.Math.Point normal, ValleLia.Math.Point vector)
    {
      byte ret;
      double val;
      ValleLia.Math.Point temp = ValleLia.Math.Point.Cross(normal, vector);        
      ret = 0;
      val = normal.Z;
      if (val <= -0.001)
      {
        ret = 1;
      }
      else if (val >= 0.001)
      {
        ret = 2;
      }
      val = temp.Z;
      if (val <= -0.001)
      {
        ret |= 4;
      }
      else if (val >= 0.001)
      {
        ret |= 8;
      }
      val = vector.Z;
      if (val <= -0.001)
      {
        ret |= 16;
      }
      else if (val >= 0.001)
      {
        ret |= 32;
      }
      return (ret);
    }
    /// <summary>
    /// Builds the 18-point outline of both ends in world coordinates. Points 0–5 trace the lower
    /// profile: 0 tip of the Vector leg, 1 outer corner, 2 tip of the -YVector leg, 3 its inner
    /// tip, 4 inner corner, 5 underside of the Vector leg's tip. Points 6–11 repeat them Depth
    /// along Normal. Points 12/13 sit on the outer face level with the inner corner, and 14–17
    /// start as copies of 4, 12, 10 and 13, so each end can carry two different offsets. Each end
    /// is then slanted by its cut type and shifted by its two offsets.
    /// </summary>
    static private ValleLia.Math.PointArray GetPoints
      (ValleLia.Math.Point basePoint,
      ValleLia.Math.Point normal, ValleLia.Math.Point vector,
      double heightA,double heightB, double thicknessA, double thicknessB, double depth,
      SteelOfLType.CutTypeFlag cutTypeOfLower, double cutAngleOfLower,
      double cutTopOfLower, double cutCenterOfLower,
      SteelOfLType.CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper,
      double cutTopOfUpper, double cutCenterOfUpper)
    {
      ValleLia.Math.PointArray points = new ValleLia.Math.PointArray();
      int index;
      int pos;
      int i;
      double angle;
      double top;
      double center;
      double pitWidth;
      double wk;
      bool pitFlag;
      SteelOfLType.CutTypeFlag cutType;
      ValleLia.Math.Point normalTemp;
      ValleLia.Math.Point dir;
      ValleLia.Math.Point pivot;

      // Local frame: x along vector and y along yVectorLocal. The L spans x from 0 to heightB and
      // y from 0 down to -heightA.
      ValleLia.Math.Point yVectorLocal = ValleLia.Math.Point.Cross(normal, vector);
      ValleLia.Math.Point widthVector = vector * heightB;
      ValleLia.Math.Point heightVector = yVectorLocal * heightA;
      ValleLia.Math.Point halfDepth = normal * (depth * 0.5);
      // origin is the outer corner on the lower end plane, half the depth back from basePoint.
      ValleLia.Math.Point origin = basePoint - halfDepth;
      ValleLia.Math.Point right = origin + widthVector;
      ValleLia.Math.Point bottom = origin - heightVector;
      ValleLia.Math.Point thicknessVectorB = vector * thicknessB;
      ValleLia.Math.Point thicknessVectorA = yVectorLocal * thicknessA;
      // The profile walks the L perimeter. With heightB 100, heightA 80, thicknessA 10 and
      // thicknessB 8, the local (x, y) values are 0:(100,0), 1:(0,0), 2:(0,-80), 3:(8,-80),
      // 4:(8,-10), 5:(100,-10).
      points.Add(right);
      points.Add(origin);
      points.Add(bottom);
      points.Add(bottom + thicknessVectorB);
      points.Add(origin + thicknessVectorB - thicknessVectorA);
      points.Add(right - thicknessVectorA);
      ValleLia.Math.Point depthVector = normal * depth;
      // The upper profile keeps the same order, shifted depth along normal, so points i and i+6
      // are always the two ends of one long edge.
      for (i = 0; i < 6; i++)
      {
        points.Add(points[i] + depthVector);
      }
      // Points 12 and 13 lie on the outer face at y = -thicknessA on the lower and upper ends: the
      // inner corner moved back by thicknessB.
      points.Add(points[4] - thicknessVectorB);
      points.Add(points[10] - thicknessVectorB);
      // Points 14–17 start as copies of 4, 12, 10 and 13. After the cut they are copied again and
      // then take the centre offset instead of the top one.
      points.Add(points[4]);
      points.Add(points[12]);
      points.Add(points[10]);
      points.Add(points[13]);
      // Each pass handles one end. normalTemp points into the member (normal for the lower end,
      // -normal for the upper), so positive angles and offsets always move the end toward the
      // middle.
      for (pos = 0; pos < 2; pos++)
      {
        if (pos == 0)
        {
          normalTemp = normal;
          cutType = cutTypeOfLower;
          angle = cutAngleOfLower;
          top = cutTopOfLower;
          center = cutCenterOfLower;
        }
        else
        {
          normalTemp = -normal;
          cutType = cutTypeOfUpper;
          angle = cutAngleOfUpper;
          top = cutTopOfUpper;
          center = cutCenterOfUpper;
        }
        // index picks the lower profile (0–5) or the upper one (6–11).
        index = pos * 6;
        // Every case measures its shifts from pivot points it does not move, so all distances come
        // from the unshifted profile. Cut types with no case here leave the end square.
        switch (cutType)
        {
          // Left keeps 1, 2 and the step point on the pivot line x = 0. Points 5 and 4 are
          // measured from 12/13, so they get heightB*tan and thicknessB*tan.
          case SteelOfLType.CutTypeFlag.Left:
            if (pos == 0)
            {
              pivot = points[12];
            }
            else
            {
              pivot = points[13];
            }
            points[index] = Cutting(points[index], points[index + 1], normalTemp, angle);
            points[index + 5] = Cutting(points[index + 5], pivot, normalTemp, angle);
            points[index + 4] = Cutting(points[index + 4], pivot, normalTemp, angle);
            points[index + 3] = Cutting(points[index + 3], points[index + 2], normalTemp, angle);
            break;
          case SteelOfLType.CutTypeFlag.Right:
            // The pivot is the far corner (heightB, -heightA), built from 3, 4 and 5 before any of
            // them moves; building it after the shifts would change the measured distances. Points
            // 1 and 2 get heightB*tan; points 4 and 3 get (heightB - thicknessB)*tan.
            pivot = points[index + 3] + (points[index + 5] - points[index + 4]);
            points[index + 1] = Cutting(points[index + 1], points[index], normalTemp, angle);
            points[index + 2] = Cutting(points[index + 2], pivot, normalTemp, angle);
            points[index + 4] = Cutting(points[index + 4], points[index + 5], normalTemp, angle);
            points[index + 3] = Cutting(points[index + 3], pivot, normalTemp, angle);
            if (pos == 0)
            {
              // The step point lies heightB from point 5 along the same level, so it gets the same
              // shift as point 1.
              points[12] = Cutting(points[12], points[5], normalTemp, angle);
            }
            else
            {
              points[13] = Cutting(points[13], points[11], normalTemp, angle);
            }
            break;
          case SteelOfLType.CutTypeFlag.Top:
            // Top uses the same far-corner pivot but measures across the other leg: 0 and 1 get
            // heightA*tan, 5, 4 and 12 get (heightA - thicknessA)*tan, and 2 and 3 stay.
            pivot = points[index + 3] + (points[index + 5] - points[index + 4]);
            points[index] = Cutting(points[index], pivot, normalTemp, angle);
            points[index + 1] = Cutting(points[index + 1], points[index + 2], normalTemp, angle);
            points[index + 5] = Cutting(points[index + 5], pivot, normalTemp, angle);
            points[index + 4] = Cutting(points[index + 4], points[index + 3], normalTemp, angle);
            if (pos == 0)
            {
              points[12] = Cutting(points[12], points[2], normalTemp, angle);
            }
            else
            {
              points[13] = Cutting(points[13], points[8], normalTemp, angle);
            }
            break;
          case SteelOfLType.CutTypeFlag.Bottom:
            // The pivot is (thicknessB, 0) on the outer face of the Vector leg: 5, 4 and the step
            // point get thicknessA*tan, 3 and 2 get heightA*tan, and 0 and 1 stay.
            pivot = points[index + 4] + (points[index] - points[index + 5]);
            points[index + 5] = Cutting(points[index + 5], points[index], normalTemp, angle);
            points[index + 4] = Cutting(points[index + 4], pivot, normalTemp, angle);
            points[index + 3] = Cutting(points[index + 3], pivot, normalTemp, angle);
            points[index + 2] = Cutting(points[index + 2], points[index + 1], normalTemp, angle);
            if (pos == 0)
            {
              points[12] = Cutting(points[12], points[1], normalTemp, angle);
            }
            else
            {
              points[13] = Cutting(points[13], points[7], normalTemp, angle);
            }
            break;
        }
        // Copy again after slanting, so 14/15 (16/17 at the upper end) share the slanted positions
        // of 4 and 12 (10 and 13) before the two offsets are added separately.
        if (pos == 0)
        {
          points[14] = points[4];
          points[15] = points[12];
        }
        else
        {
          points[16] = points[10];
          points[17] = points[13];
        }

        // hole point

        pitFlag = false;
        // Half the slant's rise across thicknessB; with angle 45 and thicknessB 8 it is 4. It is
        // computed for every cut type but used only when pitFlag is set.
        pitWidth = System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * thicknessB * 0.5;
        // dir is the direction in which point 3 lies ahead of point 2 after a Left or Right slant,
        // so the corrections below pull the two toward each other.
        if (cutType == SteelOfLType.CutTypeFlag.Left)
        {
          dir = normalTemp;
        }
        else
        {
          dir = -normalTemp;
        }
        // Only Left and Right slant across thicknessB. Levelling applies when the step |top -
        // center| exceeds pitWidth by more than IsNearZero's tolerance: with top 0, center 20 and
        // pitWidth 4, pitFlag is set; with center 3 it is not.
        if ((cutType == SteelOfLType.CutTypeFlag.Left) || (cutType == SteelOfLType.CutTypeFlag.Right))
        {
          wk = System.Math.Abs(top - center);
          if (wk > pitWidth)
          {
            if (!ValleLia.Math.Calc.IsNearZero(wk - pitWidth))
            {
              pitFlag = true;
            }
          }
        }
        // The top offset moves the Vector leg's points (0, 1, 4, 5 and 12/13), and the centre
        // offset moves 2, 3 and 14–17. Different values leave a step face between 4–12 and 14–15.
        points[index] = points[index] + normalTemp * top;
        points[index + 1] = points[index + 1] + normalTemp * top;
        points[index + 5] = points[index + 5] + normalTemp * top;
        points[index + 4] = points[index + 4] + normalTemp * top;
        points[index + 3] = points[index + 3] + normalTemp * center;
        points[index + 2] = points[index + 2] + normalTemp * center;
        if (pos == 0)
        {
          points[12] = points[12] + normalTemp * top;
          points[14] = points[14] + normalTemp * center;
          points[15] = points[15] + normalTemp * center;
          // Levels the end of the -YVector leg across its thickness: 14 and 3 move back by
          // pitWidth, and 15 and 2 move forward, so both sides land at the slant's middle value.
          // With Left, 45 degrees and thicknessB 8, points 3 and 2 had shifts of 8 and 0, and both
          // end at 4.
          if (pitFlag)
          {
            points[14] = points[14] - dir * pitWidth;
            points[3] = points[3] - dir * pitWidth;
            points[15] = points[15] + dir * pitWidth;
            points[2] = points[2] + dir * pitWidth;
          }
        }
        else
        {
          points[13] = points[13] + normalTemp * top;
          points[16] = points[16] + normalTemp * center;
          points[17] = points[17] + normalTemp * center;
          if (pitFlag)
          {
            points[16] = points[16] - dir * pitWidth;
            points[9] = points[9] - dir * pitWidth;
            points[17] = points[17] + dir * pitWidth;
            points[8] = points[8] + dir * pitWidth;
          }
        }
      }
      return (points);
    }
    /// <summary>
    /// Returns the lower profile points 0–5 computed afresh from the fields, with no slant or
    /// offset applied even when cut settings are set.
    /// </summary>
    public ValleLia.Math.PointArray GetLowerEdges()
    {
      ValleLia.Math.PointArray edges = new ValleLia.Math.PointArray();
      ValleLia.Math.Point temp;
      ValleLia.Math.Point yVector;
      ValleLia.Math.Point ret;
      ValleLia.Math.Point tempvec;
      ValleLia.Math.Point right;

      temp = this.Normal * (this.Depth * 0.5);

      ret = this.BasePoint - temp;

      tempvec= this.Vector * this.HeightB;
      yVector = this.YVector * HeightA;
      right = ret + tempvec;

      edges.Add(right);
      edges.Add(ret);
      // The third point is the tip of the -YVector leg, HeightA below the outer corner.
      edges.Add(ret - yVector);


      temp = this.Vector * this.ThicknessB;
      tempvec = this.YVector * this.ThicknessA;
      edges.Add(ret - yVector + temp);
      edges.Add(ret + temp - tempvec);
      edges.Add(right - tempvec);
      return edges;
    }
    /// <summary>
    /// divideSetting is not used; the mesh is built from the stored fields with no gap.
    /// </summary>
    public override ValleLia.Math.Mesh CreateMesh(ValleLia.Math.DivideSetting divideSetting)
    {
      return (CreateMesh(this.BasePoint, this.Normal,
        this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
        this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
        this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, 0));
    }
    /// <summary>
    /// Builds a closed quad mesh of the member. After GetPoints it adds 14 derived vertices (18–31)
    /// so that each end can be capped at two levels. It then adds the caps, the long side faces
    /// and, where an end's two offsets differ, the faces that close whichever part reaches further.
    /// Edge flags mark which face edges are drawn as outline lines, so seams between faces of one
    /// plane stay unmarked.
    /// </summary>
    static public ValleLia.Math.Mesh CreateMesh(ValleLia.Math.Point basePoint, ValleLia.Math.Point normal, ValleLia.Math.Point vector,
      double heightA, double heightB, double thicknessA, double thicknessB, double depth,
      SteelOfLType.CutTypeFlag cutTypeOfLower, double cutAngleOfLower,
      double cutTopOfLower, double cutCenterOfLower,
      SteelOfLType.CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper,
      double cutTopOfUpper, double cutCenterOfUpper, double gap)
    {
      ValleLia.Math.PointArray points;
      ValleLia.Math.Mesh mesh;
      ValleLia.Math.Mesh.FaceEdgeFlags line0, line3, line13, line16;
      short[] lower;
      short[] upper;
      // A non-zero gap inflates the member: the outer corner moves gap along -Vector and +YVector,
      // and every length and both offsets of each end grow by 2*gap. The hidden-line path uses
      // this for its gap mesh.
      if (gap != 0)
      {
        ValleLia.Math.Point cv_gapVector = vector * gap;
        basePoint.op_SubtractionAssignment(cv_gapVector);
        ValleLia.Math.Point cv_gapYVector = ValleLia.Math.Point.Cross(normal, vector) * gap;
        basePoint.op_AdditionAssignment(cv_gapYVector);
        double wk;
        wk = gap * 2;
        heightA = wk + heightA;
        heightB = wk + heightB;
        depth = wk + depth;
        thicknessA = wk + thicknessA;
        thicknessB = wk + thicknessB;
        cutTopOfLower = wk + cutTopOfLower;
        cutTopOfUpper = wk + cutTopOfUpper;
        cutCenterOfLower = wk + cutCenterOfLower;
        cutCenterOfUpper = wk + cutCenterOfUpper;
      }
      // Lengths and offsets are rounded with Calc.Round, but angles and the frame are not, so the
      // top-versus-centre comparisons below work on the rounded values.
      heightA = ValleLia.Math.Calc.Round(heightA);
      heightB = ValleLia.Math.Calc.Round(heightB);
      depth = ValleLia.Math.Calc.Round(depth);
      thicknessA = ValleLia.Math.Calc.Round(thicknessA);
      thicknessB = ValleLia.Math.Calc.Round(thicknessB);
      cutTopOfLower = ValleLia.Math.Calc.Round(cutTopOfLower);
      cutTopOfUpper = ValleLia.Math.Calc.Round(cutTopOfUpper);
      cutCenterOfLower = ValleLia.Math.Calc.Round(cutCenterOfLower);
      cutCenterOfUpper = ValleLia.Math.Calc.Round(cutCenterOfUpper);
      points = GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
        cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
        cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper);

      // Each derived vertex carries a point across to the other offset level by adding the
      // difference between two points already on that level. 18/19 are points 5/11 placed at the
      // centre level; 20/21 lie on the outer +YVector edge above the inner corner (x = thicknessB,
      // y = 0) at the top level.
      points.Add(points[14] + (points[5] - points[4]));
      points.Add(points[16] + (points[11] - points[10]));
      points.Add(points[4] + (points[1] - points[12]));
      points.Add(points[10] + (points[7] - points[13]));
      // 22–24 (25–27 at the upper end) are points 0, 20 and 1 placed at the centre level; they are
      // used when the Vector leg reaches past the other leg.
      points.Add(points[18] + (points[0] - points[5]));
      points.Add(points[14] + (points[20] - points[4]));
      points.Add(points[15] + (points[1] - points[12]));
      points.Add(points[19] + (points[6] - points[11]));
      points.Add(points[16] + (points[21] - points[10]));
      points.Add(points[17] + (points[7] - points[13]));
      // 28/29 (30/31 at the upper end) are points 3 and 2 placed at the top level; they are used
      // when the -YVector leg reaches past the Vector leg.
      points.Add(points[4] + (points[3] - points[14]));
      points.Add(points[12] + (points[2] - points[15]));
      points.Add(points[10] + (points[9] - points[16]));
      points.Add(points[13] + (points[8] - points[17]));

      mesh = new ValleLia.Math.Mesh();
      mesh.AddVertex(points);
      // line0 and line3 flag the lower and upper end edges of the long faces on the Vector leg;
      // line13 and line16 flag those on the -YVector leg.
      line0 = ValleLia.Math.Mesh.FaceEdgeFlags.LineNone;
      line3 = ValleLia.Math.Mesh.FaceEdgeFlags.LineNone;
      line13 = ValleLia.Math.Mesh.FaceEdgeFlags.LineNone;
      line16 = ValleLia.Math.Mesh.FaceEdgeFlags.LineNone;
      // A smaller top offset means the Vector leg reaches further toward the lower end than the
      // other leg. Its long faces then start from the centre-level vertices (14, 18, 22–24), six
      // extra faces close the projecting block, and only the other leg's end edges are marked
      // (line13).
      if (cutTopOfLower < cutCenterOfLower)
      {
        lower = new short[] { 14, 18, 22, 23, 18, 22, 23, 24, 24, 15, 3, 14, 2, 15, 2, 3 };
        line13 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
        mesh.AddFace(4, 5, 18, 14,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
        mesh.AddFace(12, 4, 14, 15,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(0, 20, 23, 22,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(20, 1, 24, 23,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
        mesh.AddFace(5, 0, 22, 18,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(1, 12, 15, 24,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      }
      else
      {
        // Otherwise the long faces start at the top level. Vertices 28 and 29 carry the -YVector
        // leg's faces up to that level, and the Vector leg's end edges are marked (line0).
        lower = new short[] { 4, 5, 0, 20, 5, 0, 20, 1, 1, 12, 28, 4, 29, 12, 29, 28 };
        line0 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      // Same choice for the upper end. Both arrays are ordered so that lower[k], lower[k+1] and
      // upper[k], upper[k+1] form one long face.
      if (cutTopOfUpper < cutCenterOfUpper)
      {
        upper = new short[] { 19, 16, 26, 25, 25, 19, 27, 26, 17, 27, 16, 9, 17, 8, 9, 8 };
        line16 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
        mesh.AddFace(16, 19, 11, 10,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
        mesh.AddFace(17, 16, 10, 13,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(25, 26, 21, 6,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(26, 27, 7, 21,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
        mesh.AddFace(19, 25, 6, 11,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(27, 17, 13, 7,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      }
      else
      {
        upper = new short[] { 11, 10, 21, 6, 6, 11, 7, 21, 13, 7, 10, 30, 13, 31, 30, 31 };
        line3 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      // When an end's two offsets are equal within tolerance there is no step, so the end edges on
      // both legs are marked.
      if (ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower))
      {
        line0 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      if (ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper))
      {
        line3 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      // Long faces from the lower arrays to the upper: the underside of the Vector leg, the
      // +YVector face in two parts split at 20/21, the +Vector end of the Vector leg, and the
      // upper part of the -Vector outer face.
      mesh.AddFace(lower[0], lower[1], upper[0], upper[1], line0,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, line3, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(lower[2], lower[3], upper[2], upper[3], line0,
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, line3, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(lower[4], lower[5], upper[4], upper[5], line0,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, line3, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(lower[6], lower[7], upper[6], upper[7], line0,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, line3, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
      mesh.AddFace(lower[8], lower[9], upper[8], upper[9], line0,
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, line3, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      if (ValleLia.Math.Calc.IsNearValue(cutTopOfLower, cutCenterOfLower))
      {
        line13 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      if (ValleLia.Math.Calc.IsNearValue(cutTopOfUpper, cutCenterOfUpper))
      {
        line16 = ValleLia.Math.Mesh.FaceEdgeFlags.Front;
      }
      // Long faces on the -YVector leg: its inner face, the lower part of the -Vector outer face
      // (listed upper-first, in reversed order), and its bottom.
      mesh.AddFace(lower[10], lower[11], upper[10], upper[11], line13,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, line16, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(upper[13], upper[12], lower[13], lower[12], line16,
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, line13, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(lower[14], lower[15], upper[14], upper[15], line13,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, line16, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      // When the -YVector leg reaches past the Vector leg at the lower end, four faces close that
      // block: its inner and outer side faces, the step face 14–15–12–4 and its bottom strip. With
      // equal offsets the block has zero size.
      if (cutTopOfLower >= cutCenterOfLower)
      {
        mesh.AddFace(3, 14, 4, 28, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(15, 2, 29, 12, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(14, 15, 12, 4, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(2, 3, 28, 29, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      }
      // Same closing faces for a projecting -YVector leg at the upper end.
      if (cutTopOfUpper >= cutCenterOfUpper)
      {
        mesh.AddFace(16, 9, 30, 10, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(8, 17, 13, 31, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(17, 16, 10, 13, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
        mesh.AddFace(9, 8, 31, 30, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.Front,
          ValleLia.Math.Mesh.FaceEdgeFlags.LineNone, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      }
      // End caps, always added: the Vector leg's end at the top level as two quads split at 4–20,
      // and the -YVector leg's end (3, 2, 15, 14) at the centre level. When the offsets are equal,
      // the edge 4–12 between the caps is not marked.
      mesh.AddFace(5, 4, 20, 0,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(4, 12, 1, 20,
        cutTopOfLower == cutCenterOfLower ?
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone : ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
      mesh.AddFace(3, 2, 15, 14,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        cutTopOfLower == cutCenterOfLower ?
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone : ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      // Upper-end caps, built the same way from 10, 11, 6, 21, 13, 7 and 8, 9, 16, 17.
      mesh.AddFace(10, 11, 6, 21,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.LineNone);
      mesh.AddFace(13, 10, 21, 7,
        cutTopOfUpper == cutCenterOfUpper ?
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone : ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      mesh.AddFace(8, 9, 16, 17,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front, ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        cutTopOfUpper == cutCenterOfUpper ?
        ValleLia.Math.Mesh.FaceEdgeFlags.LineNone : ValleLia.Math.Mesh.FaceEdgeFlags.Front,
        ValleLia.Math.Mesh.FaceEdgeFlags.Front);
      return (mesh);
    }
    /// <summary>
    /// A new instance filled by Copy, so it carries exactly the fields Copy copies.
    /// </summary>
    public override Primitive Clone()
    {
      SteelOfLType clone = new SteelOfLType();
      clone.Copy(this);
      return (clone);
    }
    /// <summary>
    /// base.Copy runs first. The member fields are copied only when the source is a SteelOfLType;
    /// otherwise this instance keeps its own values.
    /// </summary>
    public override void Copy(Primitive sourcePrimitive)
    {
      base.Copy(sourcePrimitive);
      SteelOfLType nowSourcePrimitive = sourcePrimitive as SteelOfLType;
      if (nowSourcePrimitive != null)
      {
        this.PenColor = nowSourcePrimitive.PenColor;
        this.PenWidth = nowSourcePrimitive.PenWidth;
        this.PenPattern = nowSourcePrimitive.PenPattern;
        this.HatchStyle = nowSourcePrimitive.HatchStyle;
        this.HatchPitch = nowSourcePrimitive.HatchPitch;
        this.HatchWidth = nowSourcePrimitive.HatchWidth;
        this.CGColor = nowSourcePrimitive.CGColor;
        this.Depth = nowSourcePrimitive.Depth;
        this.ThicknessA = nowSourcePrimitive.ThicknessA;
        this.ThicknessB = nowSourcePrimitive.ThicknessB;
        this.HeightA = nowSourcePrimitive.HeightA;
        this.HeightB = nowSourcePrimitive.HeightB;
        this.BasePoint = nowSourcePrimitive.BasePoint;
        this.Normal = nowSourcePrimitive.Normal;
        this.Vector = nowSourcePrimitive.Vector;
        this.HaveBrokenLine = nowSourcePrimitive.HaveBrokenLine;
        this.CutTypeOfLower = nowSourcePrimitive.CutTypeOfLower;
        this.CutAngleOfLower = nowSourcePrimitive.CutAngleOfLower;
        this.CutTopOfLower = nowSourcePrimitive.CutTopOfLower;
        this.CutCenterOfLower = nowSourcePrimitive.CutCenterOfLower;
        this.CutTypeOfUpper = nowSourcePrimitive.CutTypeOfUpper;
        this.CutAngleOfUpper = nowSourcePrimitive.CutAngleOfUpper;
        this.CutTopOfUpper = nowSourcePrimitive.CutTopOfUpper;
        this.CutCenterOfUpper = nowSourcePrimitive.CutCenterOfUpper;
      }
    }
    /// <summary>
    /// Reads each field under key plus the field name, the same names Write, GetParameter and
    /// SetParameter use.
    /// </summary>
    public override void Read(DictionaryReader reader, string key)
    {
      base.Read(reader, key);
      reader.ReadInt16(key + "PenColor", ref this.PenColor);
      reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
      reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
      reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
      reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
      reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
      // Data without a CGColor entry gets one from the palette entry at PenColor, or 0 when that
      // index is not valid.
      if (reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
      {
        int wkColorIndex = this.PenColor;
        if (Application.Colors.IsEnableIndex(wkColorIndex))
        {
          wkColorIndex = this.PenColor;
          this.CGColor = (uint)Application.Colors[wkColorIndex].Color.ToArgb();
        }
        else
        {
          this.CGColor = 0;
        }
      }
      reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
      reader.ReadVector(key + "Normal", ref this.Normal);
      reader.ReadVector(key + "Vector", ref this.Vector);
      reader.ReadDouble(key + "HeightA", ref this.HeightA);
      reader.ReadDouble(key + "HeightB", ref this.HeightB);
      reader.ReadDouble(key + "ThicknessA", ref this.ThicknessA);
      reader.ReadDouble(key + "ThicknessB", ref this.ThicknessB);
      reader.ReadDouble(key + "Depth", ref this.Depth);
      reader.ReadBoolean(key + "HaveBrokenLine", ref this.HaveBrokenLine);
      reader.ReadEnum<SteelOfLType.CutTypeFlag>(key + "CutTypeOfLower",
        ref this.CutTypeOfLower);
      reader.ReadDouble(key + "CutAngleOfLower", ref this.CutAngleOfLower);
      reader.ReadDouble(key + "CutTopOfLower", ref this.CutTopOfLower);
      reader.ReadDouble(key + "CutCenterOfLower", ref this.CutCenterOfLower);
      reader.ReadEnum<SteelOfLType.CutTypeFlag>(key + "CutTypeOfUpper",
        ref this.CutTypeOfUpper);
      reader.ReadDouble(key + "CutAngleOfUpper", ref this.CutAngleOfUpper);
      reader.ReadDouble(key + "CutTopOfUpper", ref this.CutTopOfUpper);
      reader.ReadDouble(key + "CutCenterOfUpper", ref this.CutCenterOfUpper);
    }
    /// <summary>
    /// Writes every field under the names Read expects; a field added to the class needs a matching
    /// entry in both methods.
    /// </summary>
    public override void Write(DictionaryWriter writer, string key)
    {
      base.Write(writer, key);
      short penColor = this.PenColor;
      writer.WriteInt16(key + "PenColor", penColor);
      short penWidth = this.PenWidth;
      writer.WriteInt16(key + "PenWidth", penWidth);
      short penPattern = this.PenPattern;
      writer.WriteInt16(key + "PenPattern", penPattern);
      short hatchStyle = this.HatchStyle;
      writer.WriteInt16(key + "HatchStyle", hatchStyle);
      float hatchPitch = this.HatchPitch;
      writer.WriteSingle(key + "HatchPitch", hatchPitch);
      short hatchWidth = this.HatchWidth;
      writer.WriteInt16(key + "HatchWidth", hatchWidth);
      uint cgColor = this.CGColor;
      writer.WriteUInt32(key + "CGColor", cgColor);
      writer.WritePoint(key + "BasePoint", this.BasePoint);
      writer.WriteVector(key + "Normal", this.Normal);
      writer.WriteVector(key + "Vector", this.Vector);
      double heightA = this.HeightA;
      writer.WriteDouble(key + "HeightA", heightA);
      double heightB = this.HeightB;
      writer.WriteDouble(key + "HeightB", heightB);
      double thicknessA = this.ThicknessA;
      writer.WriteDouble(key + "ThicknessA", thicknessA);
      double thicknessB = this.ThicknessB;
      writer.WriteDouble(key + "ThicknessB", thicknessB);
      double depth = this.Depth;
      writer.WriteDouble(key + "Depth", depth);
      bool haveBrokenLine = this.HaveBrokenLine;
      writer.WriteBoolean(key + "HaveBrokenLine", haveBrokenLine);
      SteelOfLType.CutTypeFlag cutTypeOfLower = this.CutTypeOfLower;
      writer.WriteEnum<SteelOfLType.CutTypeFlag>(key + "CutTypeOfLower", cutTypeOfLower);
      double cutAngleOfLower = this.CutAngleOfLower;
      writer.WriteDouble(key + "CutAngleOfLower", cutAngleOfLower);
      double cutTopOfLower = this.CutTopOfLower;
      writer.WriteDouble(key + "CutTopOfLower", cutTopOfLower);
      double cutCenterOfLower = this.CutCenterOfLower;
      writer.WriteDouble(key + "CutCenterOfLower", cutCenterOfLower);
      SteelOfLType.CutTypeFlag cutTypeOfUpper = this.CutTypeOfUpper;
      writer.WriteEnum<SteelOfLType.CutTypeFlag>(key + "CutTypeOfUpper", cutTypeOfUpper);
      double cutAngleOfUpper = this.CutAngleOfUpper;
      writer.WriteDouble(key + "CutAngleOfUpper", cutAngleOfUpper);
      double cutTopOfUpper = this.CutTopOfUpper;
      writer.WriteDouble(key + "CutTopOfUpper", cutTopOfUpper);
      double cutCenterOfUpper = this.CutCenterOfUpper;
      writer.WriteDouble(key + "CutCenterOfUpper", cutCenterOfUpper);
    }
    /// <summary>
    /// Fills a DrawEntity with outline, hidden, broken-line, hatch and paint items. It works on
    /// local copies of the fields, so the drawing surface's transform never changes the stored
    /// member. Square-ended members draw from the 18-point array by direction flag; cut members
    /// draw the outline polylines of their mesh.
    /// </summary>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
      byte direction;
      GdiItem showItem;
      GdiItem hideItem;
      GdiItem item;
      FillItem fillItem;
      ValleLia.Math.PointArray points;
      ValleLia.Tools.HatchStyle hatchStyle;
      int index;
      int index2;
      int lowerIndex;
      int upperIndex;
      ValleLia.Math.Point basePoint = this.BasePoint;
      ValleLia.Math.Point normal = this.Normal;
      ValleLia.Math.Point vector = this.Vector;
      double depth = this.Depth;
      double thicknessA = this.ThicknessA;
      double thicknessB = this.ThicknessB;
      double heightA = this.HeightA;
      double heightB = this.HeightB;
      SteelOfLType.CutTypeFlag cutTypeOfLower = this.CutTypeOfLower;
      double cutAngleOfLower = this.CutAngleOfLower;
      double cutTopOfLower = this.CutTopOfLower;
      double cutCenterOfLower = this.CutCenterOfLower;
      SteelOfLType.CutTypeFlag cutTypeOfUpper = this.CutTypeOfUpper;
      double cutAngleOfUpper = this.CutAngleOfUpper;
      double cutTopOfUpper = this.CutTopOfUpper;
      double cutCenterOfUpper = this.CutCenterOfUpper;
      // BasePoint gets the matrix and then the scale; Normal and Vector get the matrix only;
      // lengths and offsets get the scale; angles stay. A TransformScale of 0.5 turns Depth 200
      // into 100.
      if (drawingSurface != null)
      {
        ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
        basePoint.op_MultiplicationAssignment(matrix);
        basePoint.op_MultiplicationAssignment(drawingSurface.TransformScale);
        ValleLia.Math.Matrix matrix2 = drawingSurface.TransformMatrix;
        normal.op_MultiplicationAssignment(matrix2);
        ValleLia.Math.Matrix matrix3 = drawingSurface.TransformMatrix;
        vector.op_MultiplicationAssignment(matrix3);
        depth = drawingSurface.TransformScale * depth;
        thicknessA = drawingSurface.TransformScale * thicknessA;
        thicknessB = drawingSurface.TransformScale * thicknessB;
        heightA = drawingSurface.TransformScale * heightA;
        heightB = drawingSurface.TransformScale * heightB;
        cutTopOfLower = drawingSurface.TransformScale * cutTopOfLower;
        cutCenterOfLower = drawingSurface.TransformScale * cutCenterOfLower;
        cutTopOfUpper = drawingSurface.TransformScale * cutTopOfUpper;
        cutCenterOfUpper = drawingSurface.TransformScale * cutCenterOfUpper;
      }
      // The flag comes from the transformed frame, so the choice of faces follows the view on the
      // surface.
      direction = GetDirectionFlag(normal, vector);
      points = GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
        cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
        cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper);
      if ((cutTypeOfLower == SteelOfLType.CutTypeFlag.None) && (cutTypeOfUpper == SteelOfLType.CutTypeFlag.None))
      {
        showItem = null;
        hideItem = null;
        if (!this.NoneShowPart)
        {
          // The shown part is built when the entity's hidden lines are not yet finished, when
          // hidden-line removal is turned off for this member, or when the shown part is itself
          // hidden.
          if ((!drawEntity.FinishedHiddenLine) || (this.HL_NoneHiddenLine) || (this.HideShowPart))
          {
            showItem = new GdiItem();
            showItem.Hide = this.HideShowPart;
            showItem.PenColor = this.PenColor;
            showItem.PenWidth = this.PenWidth;
            showItem.PenPattern = this.PenPattern;
            // The broken line applies when the +YVector face or the -Vector face is the seen side,
            // with or without one end. The inner corner 4–10 goes into its own item with pen
            // pattern 2, added before the outline item.
            if (this.HaveBrokenLine)
            {
              switch (direction)
              {
                case 8:
                case 9:
                case 10:
                case 16:
                case 17:
                case 18:
                  item = new GdiItem();
                  item.Hide = this.HideShowPart;
                  item.PenColor = this.PenColor;
                  item.PenWidth = this.PenWidth;
                  item.PenPattern = 2;
                  item.AddLine(points[4], points[10]);
                  drawEntity.AddGdiItem(item);
                  break;
              }
            }
          }
        }
        // Hidden edges always get Hide = true and are built whenever NoneHidePart is off, whether
        // or not the shown part exists.
        if (!this.NoneHidePart)
        {
          hideItem = new GdiItem();
          hideItem.Hide = true;
          hideItem.PenColor = this.PenColor;
          hideItem.PenWidth = this.PenWidth;
          hideItem.PenPattern = this.PenPattern;
        }
        if ((showItem != null) || (hideItem != null))
        {
          // One call fills whichever of the two items exist; a null item just receives nothing.
          this.AddDrawItemTo(showItem, hideItem, points, direction);
          if (showItem != null)
          {
            drawEntity.AddGdiItem(showItem);
          }
          if (hideItem != null)
          {
            drawEntity.AddGdiItem(hideItem);
          }
        }
        // Hatching uses the same shown-part conditions and needs a non-zero HatchStyle that
        // resolves to a style.
        if ((!this.NoneShowPart) && (this.HatchStyle != 0))
        {
          if ((drawEntity.FinishedHiddenLine == false) || (this.HL_NoneHiddenLine == true) || (this.HideShowPart == true))
          {
            hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
            if (hatchStyle != null)
            {
              item = new GdiItem();
              item.Hide = this.HideShowPart;
              item.PenColor = this.PenColor;
              item.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
              item.PenPattern = 1;
              AddHatchItemTo(item, hatchStyle, points, direction);
              drawEntity.AddGdiItem(item);
            }
          }
        }
        // Paint goes into a FillItem unless the entity suppresses paint; NoneShowPart does not
        // stop it.
        if ((this.ShowPaint) && (!drawEntity.NonePaint))
        {
          fillItem = new FillItem();
          fillItem.PenColor = this.PenColor;
          fillItem.Alpha = this.AlphaPaint;
          fillItem.Always = this.AlwaysPaint;
          this.AddPaintItemTo(fillItem, points, direction);
          drawEntity.AddFillItem(fillItem);
        }
      }
      else
      {
        // For cut members, GetDrawLine turns the mesh edge flags into visible and hidden
        // polylines.
        List<ValleLia.Math.PointFArray> outLines = new List<ValleLia.Math.PointFArray>();
        List<ValleLia.Math.PointFArray> hiddenLines = new List<ValleLia.Math.PointFArray>();
        ValleLia.Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
          cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
          cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, 0);
        mesh.GetDrawLine(outLines, hiddenLines);
        List<ValleLia.Math.Line> lines = new List<ValleLia.Math.Line>();
        showItem = null;
        if (!this.NoneShowPart)
        {
          if ((!drawEntity.FinishedHiddenLine) || (this.HL_NoneHiddenLine) || (this.HideShowPart))
          {
            showItem = new GdiItem();
            showItem.Hide = this.HideShowPart;
            showItem.PenColor = this.PenColor;
            showItem.PenWidth = this.PenWidth;
            showItem.PenPattern = this.PenPattern;
            if (this.HaveBrokenLine)
            {
              switch (direction)
              {
                case 8:
                case 9:
                case 10:
                case 16:
                case 17:
                case 18:
                  // The broken line joins the inner-corner points on the level with the larger
                  // offset at each end: 4 or 14 at the lower end, 10 or 16 at the upper. It is
                  // added to lines, so the outline pass below skips any segment lying on it.
                  if (cutTopOfLower > cutCenterOfLower)
                  {
                    lowerIndex = 4;
                  }
                  else
                  {
                    lowerIndex = 14;
                  }
                  if (cutTopOfUpper > cutCenterOfUpper)
                  {
                    upperIndex = 10;
                  }
                  else
                  {
                    upperIndex = 16;
                  }
                  item = new GdiItem();
                  item.Hide = this.HideShowPart;
                  item.PenColor = this.PenColor;
                  item.PenWidth = this.PenWidth;
                  item.PenPattern = 2;
                  item.AddLine(points[lowerIndex], points[upperIndex]);
                  lines.Add(new ValleLia.Math.Line(points[lowerIndex], points[upperIndex]));
                  drawEntity.AddGdiItem(item);
                  break;
              }
            }
          }
        }
        hideItem = null;
        if (!this.NoneHidePart)
        {
          hideItem = new GdiItem();
          hideItem.Hide = true;
          hideItem.PenColor = this.PenColor;
          hideItem.PenWidth = this.PenWidth;
          hideItem.PenPattern = this.PenPattern;
        }
        if (showItem != null)
        {
          // Each polyline is split into segments. A segment is skipped when one already in lines
          // has the same endpoints in X and Y by IsNearXY, in either order. Z is ignored, so
          // segments that overlap in plan collapse to one.
          for (index = 0; index < outLines.Count; index++)
          {
            for (index2 = 0; index2 < outLines[index].Count - 1; index2++)
            {
              ValleLia.Math.Point lineStart = outLines[index][index2];
              ValleLia.Math.Point lineEnd = outLines[index][index2 + 1];
              ValleLia.Math.Line tryLine = new ValleLia.Math.Line(lineStart, lineEnd);
              bool exists = false;
              foreach (ValleLia.Math.Line addedLine in lines)
              {
                if ((tryLine.S.IsNearXY(addedLine.S) && tryLine.E.IsNearXY(addedLine.E))
                  || (tryLine.E.IsNearXY(addedLine.S) && tryLine.S.IsNearXY(addedLine.E)))
                {
                  exists = true;
                  break;
                }
              }
              if (!exists)
              {
                showItem.AddLine(tryLine);
                lines.Add(tryLine);
              }
            }
          }
          drawEntity.AddGdiItem(showItem);
        }
        // Hidden segments are checked against everything already added, visible segments included,
        // so a hidden edge lying on a visible one in plan is dropped. Each check is a linear
        // search through lines.
        if (hideItem != null)
        {
          for (index = 0; index < hiddenLines.Count; index++)
          {
            for (index2 = 0; index2 < hiddenLines[index].Count - 1; index2++)
            {
              ValleLia.Math.Point lineStart = hiddenLines[index][index2];
              ValleLia.Math.Point lineEnd = hiddenLines[index][index2 + 1];
              ValleLia.Math.Line tryLine = new ValleLia.Math.Line(lineStart, lineEnd);
              bool exists = false;
              foreach (ValleLia.Math.Line addedLine in lines)
              {
                if ((tryLine.S.IsNearXY(addedLine.S) && tryLine.E.IsNearXY(addedLine.E))
                  || (tryLine.E.IsNearXY(addedLine.S) && tryLine.S.IsNearXY(addedLine.E)))
                {
                  exists = true;
                  break;
                }
              }
              if (!exists)
              {
                hideItem.AddLine(tryLine);
                lines.Add(tryLine);
              }
            }
          }
          drawEntity.AddGdiItem(hideItem);
        }
        if ((!this.NoneShowPart) && (this.HatchStyle != 0))
        {
          if ((drawEntity.FinishedHiddenLine == false) || (this.HL_NoneHiddenLine == true) || (this.HideShowPart == true))
          {
            hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
            if (hatchStyle != null)
            {
              item = new GdiItem();
              item.Hide = this.HideShowPart;
              item.PenColor = this.PenColor;
              item.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
              item.PenPattern = 1;
              // Every mesh face is hatched from its first four vertices, whichever way it faces;
              // CreateMesh adds only four-vertex faces.
              foreach (ValleLia.Math.Mesh.Face face in mesh.Faces)
              {
                ValleLia.Math.Point vertex0 = face.Vertexs[0].Point;
                ValleLia.Math.Point vertex1 = face.Vertexs[1].Point;
                ValleLia.Math.Point vertex2 = face.Vertexs[2].Point;
                ValleLia.Math.Point vertex3 = face.Vertexs[3].Point;
                item.AddHatch(vertex0, vertex1, vertex2, vertex3, hatchStyle);
              }
              drawEntity.AddGdiItem(item);
            }
          }
        }
        if (this.ShowPaint && !drawEntity.NonePaint)
        {
          fillItem = new FillItem();
          fillItem.PenColor = this.PenColor;
          fillItem.Alpha = this.AlphaPaint;
          fillItem.Always = this.AlwaysPaint;
          // Paint covers the whole mesh rather than the direction-selected faces.
          fillItem.AddMesh(mesh);
          drawEntity.AddFillItem(fillItem);
        }
      }
    }
    /// <summary>
    /// Feeds the hidden-line processor: one HiddenEntityItem with the member's lines and meshes,
    /// plus a separate item when a broken line is drawn. The same local transform as in
    /// AddDrawItemsToDrawEntity is applied first.
    /// </summary>
    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
    {
      byte direction;
      HiddenEntityItem hiddenItem;
      HiddenEntityItem hiddenItemBroken;
      HiddenLine hil;
      HiddenLine hilBroken;
      ValleLia.Math.Mesh mesh;
      ValleLia.Math.PointArray points;
      ValleLia.Tools.HatchStyle hatchStyle;
      int lowerIndex;
      int upperIndex;
      ValleLia.Math.Point basePoint = this.BasePoint;
      ValleLia.Math.Point normal = this.Normal;
      ValleLia.Math.Point vector = this.Vector;
      double depth = this.Depth;
      double thicknessA = this.ThicknessA;
      double thicknessB = this.ThicknessB;
      double heightA = this.HeightA;
      double heightB = this.HeightB;
      SteelOfLType.CutTypeFlag cutTypeOfLower = this.CutTypeOfLower;
      double cutAngleOfLower = this.CutAngleOfLower;
      double cutTopOfLower = this.CutTopOfLower;
      double cutCenterOfLower = this.CutCenterOfLower;
      SteelOfLType.CutTypeFlag cutTypeOfUpper = this.CutTypeOfUpper;
      double cutAngleOfUpper = this.CutAngleOfUpper;
      double cutTopOfUpper = this.CutTopOfUpper;
      double cutCenterOfUpper = this.CutCenterOfUpper;
      if (drawingSurface != null)
      {
        ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
        basePoint.op_MultiplicationAssignment(matrix);
        basePoint.op_MultiplicationAssignment(drawingSurface.TransformScale);
        ValleLia.Math.Matrix matrix2 = drawingSurface.TransformMatrix;
        normal.op_MultiplicationAssignment(matrix2);
        ValleLia.Math.Matrix matrix3 = drawingSurface.TransformMatrix;
        vector.op_MultiplicationAssignment(matrix3);
        depth = drawingSurface.TransformScale * depth;
        thicknessA = drawingSurface.TransformScale * thicknessA;
        thicknessB = drawingSurface.TransformScale * thicknessB;
        heightA = drawingSurface.TransformScale * heightA;
        heightB = drawingSurface.TransformScale * heightB;
        cutTopOfLower = drawingSurface.TransformScale * cutTopOfLower;
        cutTopOfUpper = drawingSurface.TransformScale * cutTopOfUpper;
        cutCenterOfLower = drawingSurface.TransformScale * cutCenterOfLower;
        cutCenterOfUpper = drawingSurface.TransformScale * cutCenterOfUpper;
      }
      hiddenItem = new HiddenEntityItem();
      // With HL_NotHiddenInEntity set, HiddenLineInEntity is false for this item.
      hiddenItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
      hiddenItem.Insulation = this.InsulationMesh;
      hiddenItem.CrossLinePenColor = this.PenColor;
      hiddenItem.CrossLinePenWidth = this.PenWidth;
      hiddenItem.CrossLinePenPattern = this.PenPattern;
      // Lines are supplied only when the shown part is drawn normally and the entity's hidden
      // lines are still to be computed; the meshes further down are added in either case.
      if ((!this.NoneShowPart) && (!this.HideShowPart) && (!this.HL_NoneHiddenLine) && (!hiddenEntity.FinishedHiddenLine))
      {
        direction = GetDirectionFlag(normal, vector);
        points = GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
          cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
          cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper);
        if ((cutTypeOfLower == SteelOfLType.CutTypeFlag.None) && (cutTypeOfUpper == SteelOfLType.CutTypeFlag.None))
        {
          // A single direction bit means one face group faces +Z, and HiddenLineInItem is left as
          // it is; any combined flag sets it to true.
          switch (direction)
          {
            case 1:
            case 2:
            case 4:
            case 8:
            case 16:
            case 32:
              break;

            default:
              hiddenItem.HiddenLineInItem = true;
              break;
          }
          // The broken line goes into its own HiddenEntityItem with HiddenLineInEntity and
          // HiddenLineInItem both false, using the same direction rule as the drawing path.
          if (this.HaveBrokenLine)
          {
            switch (direction)
            {
              case 8:
              case 9:
              case 10:
              case 16:
              case 17:
              case 18:
                hilBroken = new HiddenLine();
                hilBroken.PenColor = this.PenColor;
                hilBroken.PenWidth = this.PenWidth;
                hilBroken.PenPattern = 2;
                hilBroken.AddLine(points[4], points[10]);
                hiddenItemBroken = new HiddenEntityItem();
                hiddenItemBroken.HiddenLineInEntity = false;
                hiddenItemBroken.HiddenLineInItem = false;
                hiddenItemBroken.CrossLinePenColor = this.PenColor;
                hiddenItemBroken.CrossLinePenWidth = this.PenWidth;
                hiddenItemBroken.CrossLinePenPattern = this.PenPattern;
                hiddenItemBroken.HiddenLines.Add(hilBroken);
                hiddenEntity.Add(hiddenItemBroken);
                break;
            }
          }
          HiddenLine showHil = new HiddenLine();
          showHil.PenColor = this.PenColor;
          showHil.PenWidth = this.PenWidth;
          showHil.PenPattern = this.PenPattern;
          // hideItem is null here, so AddDrawItemTo adds only the shown edges of the square-ended
          // member.
          this.AddDrawItemTo(showHil, null, points, direction);
          hiddenItem.HiddenLines.Add(showHil);
          if (this.HatchStyle != 0)
          {
            hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
            if (hatchStyle != null)
            {
              hil = new HiddenLine();
              hil.PenColor = this.PenColor;
              hil.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
              hil.PenPattern = 1;
              this.AddHatchItemTo(hil, hatchStyle, points, direction);
              hiddenItem.HiddenLines.Add(hil);
            }
          }
        }
        else
        {
          // Same broken-line rule as for cut members in AddDrawItemsToDrawEntity: the corner
          // points come from the level with the larger offset at each end.
          if (this.HaveBrokenLine)
          {
            switch (direction)
            {
              case 8:
              case 9:
              case 10:
              case 16:
              case 17:
              case 18:
                if (cutTopOfLower > cutCenterOfLower)
                {
                  lowerIndex = 4;
                }
                else
                {
                  lowerIndex = 14;
                }
                if (cutTopOfUpper > cutCenterOfUpper)
                {
                  upperIndex = 10;
                }
                else
                {
                  upperIndex = 16;
                }
                hil = new HiddenLine();
                hil.PenColor = this.PenColor;
                hil.PenWidth = this.PenWidth;
                hil.PenPattern = 2;
                hil.AddLine(points[lowerIndex], points[upperIndex]);
                hiddenItemBroken = new HiddenEntityItem();
                hiddenItemBroken.HiddenLineInEntity = false;
                hiddenItemBroken.HiddenLineInItem = false;
                hiddenItemBroken.CrossLinePenColor = this.PenColor;
                hiddenItemBroken.CrossLinePenWidth = this.PenWidth;
                hiddenItemBroken.CrossLinePenPattern = this.PenPattern;
                hiddenItemBroken.HiddenLines.Add(hil);
                hiddenEntity.Add(hiddenItemBroken);
                break;
            }
          }
          // For cut members the whole mesh outline (hidden list null) goes into one HiddenLine,
          // and HiddenLineInItem is always set.
          hilBroken = new HiddenLine();
          hilBroken.PenColor = this.PenColor;
          hilBroken.PenWidth = this.PenWidth;
          hilBroken.PenPattern = this.PenPattern;
          List<ValleLia.Math.PointFArray> wkPolyline = new List<ValleLia.Math.PointFArray>();
          mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
            cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
            cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, 0);
          mesh.GetDrawLine(wkPolyline, null);
          hilBroken.AddPolyline(wkPolyline);
          hiddenItem.HiddenLineInItem = true;
          hiddenItem.HiddenLines.Add(hilBroken);
          if (this.HatchStyle != 0)
          {
            hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
            if (hatchStyle != null)
            {
              hil = new HiddenLine();
              hil.PenColor = this.PenColor;
              hil.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
              hil.PenPattern = 1;
              hil.AddHatch(mesh, hatchStyle);
              hiddenItem.HiddenLines.Add(hil);
            }
          }
        }
      }
      // A mesh of the transformed member is built whether or not lines were supplied, passed
      // through DeleteBackFace and PurgeVertex, and then added to each list whose HL_None flag is
      // off. The same mesh variable goes into every list.
      mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
        cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
        cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, 0);
      mesh.DeleteBackFace();
      mesh.PurgeVertex();
      if (!this.HL_NoneHideMesh)
      {
        float wkGap;
        hiddenItem.HideMeshes.Add(mesh);
        // A second mesh, inflated by the entity's Gap through CreateMesh's gap argument, goes into
        // GapHideMeshes when Gap is positive.
        if (!this.HL_NoneGapHideMesh)
        {
          wkGap = hiddenEntity.Gap;
          if (wkGap > 0)
          {
            ValleLia.Math.Mesh wkMesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth,
              cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower,
              cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, (double)wkGap);
            wkMesh.DeleteBackFace();
            wkMesh.PurgeVertex();
            hiddenItem.GapHideMeshes.Add(wkMesh);
          }
        }
      }
      if (!this.HL_NoneCrossLineMesh)
      {
        hiddenItem.CrossLineMeshes.Add(mesh);
      }
      if (!this.HL_NoneHideMeshInEntity)
      {
        hiddenItem.HideMeshesInEntity.Add(mesh);
      }
      if (!this.HL_NoneCrossLineMeshInEntity)
      {
        hiddenItem.CrossLineMeshesInEntity.Add(mesh);
      }
      hiddenEntity.Add(hiddenItem);
    }
    /// <summary>
    /// Builds one ShadingItem from the untransformed fields, only when the shown part is neither
    /// suppressed nor hidden. Each face gets its own vertices carrying that face's normal, so
    /// shared corners are repeated. Ends use -Normal for the lower end and Normal for the upper
    /// end.
    /// </summary>
    public override void AddShadingItemsToShadingEntity(ValleLia.Shading.ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
    {
      int next;

      if ((this.NoneShowPart == false) && (this.HideShowPart == false))
      {
        ShadingItem item = new ShadingItem();
        ValleLia.Math.Point normalTemp;
        item.Color = this.CGColor;
        item.AlphaType = this.ShadingAlphaType;
        ValleLia.Math.PointArray points = GetPoints(this.BasePoint, this.Normal,
          this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
          this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
          this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper);
        ValleLia.Math.Point yVector = this.YVector;
        short i, j;
        // Square-ended members: 12 end vertices (0–11), then 24 side vertices, four per profile
        // edge. Four-index AddTriangle calls then build the two L ends as two quads each and the
        // six sides.
        if ((this.CutTypeOfLower == SteelOfLType.CutTypeFlag.None) && (this.CutTypeOfUpper == SteelOfLType.CutTypeFlag.None))
        {
          normalTemp = -this.Normal;
          for (i = 0; i < 6; i++)
          {
            item.AddVertex(points[i], normalTemp);
          }
          normalTemp = this.Normal;
          for (i = 6; i < 12; i++)
          {
            item.AddVertex(points[i], normalTemp);
          }

          // side

          for (i = 0; i < 6; i++)
          {
            if (i == 5)
            {
              next = 0;
            }
            else
            {
              next = i + 1;
            }
            // Side normals follow the profile edge: 0–1 faces +YVector, 1–2 faces -Vector, 2–3 and
            // 4–5 face -YVector, 3–4 and 5–0 face +Vector.
            if (i == 0)
            {
              normalTemp = yVector;
            }
            else if (i == 1)
            {
              normalTemp = -this.Vector;
            }
            else if ((i == 2) || (i == 4))
            {
              normalTemp = -yVector;
            }
            else if ((i == 3) || (i == 5))
            {
              normalTemp = this.Vector;
            }
            item.AddVertex(points[i], normalTemp);
            item.AddVertex(points[next], normalTemp);
            item.AddVertex(points[next + 6], normalTemp);
            item.AddVertex(points[i + 6], normalTemp);
          }
          item.AddTriangle(0, 5, 4, 1);
          item.AddTriangle(1, 4, 3, 2);
          item.AddTriangle(6, 7, 10, 11);
          item.AddTriangle(7, 8, 9, 10);
          // Side vertices start at index 12, so i = 14 gives the quad 12–15 and the last, i = 34,
          // gives 32–35.
          for (i = 14; i < 38; i += 4)
          {
            item.AddTriangle((short)(i - 2), (short)(i - 1), (short)i, (short)(i + 1));
          }

          // edge

          if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) == true)
          {
            // Edge lines use the end vertices 0–11: for each profile edge, the long edge i to i+6
            // and the two end edges.
            for (i = 0; i < 6; i++)
            {
              if (i == 5)
              {
                next = 0;
              }
              else
              {
                next = i + 1;
              }
              j = (short)(i + 6);
              item.AddLine(i, j);
              item.AddLine(i, (short)next);
              item.AddLine(j, (short)(next + 6));
            }
          }
        }
        else
        {
          // Cut members add the step points 12–17 to the end vertices (18 in all), then four
          // groups of eight side vertices, one group per side normal.
          normalTemp = -this.Normal;
          for (i = 0; i < 6; i++)
          {
            item.AddVertex(points[i], normalTemp);
          }
          normalTemp = this.Normal;
          for (i = 6; i < 12; i++)
          {
            item.AddVertex(points[i], normalTemp);
          }
          item.AddVertex(points[12], -this.Normal);
          item.AddVertex(points[13], this.Normal);
          item.AddVertex(points[14], -this.Normal);
          item.AddVertex(points[15], -this.Normal);
          item.AddVertex(points[16], this.Normal);
          item.AddVertex(points[17], this.Normal);

          // side

          foreach (int index in new int[] { 0, 1, 7, 6, 14, 15, 17, 16 })
          {
            // The +YVector group; 0, 1, 7 and 6 form the outer top face of the Vector leg.
            item.AddVertex(points[index], yVector);
          }
          normalTemp = -this.Vector;
          foreach (int index in new int[] { 1, 12, 13, 7, 15, 2, 8, 17 })
          {
            item.AddVertex(points[index], normalTemp);
          }
          normalTemp = this.Vector;
          foreach (int index in new int[] { 3, 14, 16, 9, 5, 0, 6, 11 })
          {
            item.AddVertex(points[index], normalTemp);
          }
          normalTemp = -yVector;
          foreach (int index in new int[] { 12, 5, 11, 13, 2, 3, 9, 8 })
          {
            item.AddVertex(points[index], normalTemp);
          }
          // End caps split at the step: the Vector leg's end (5, 12, 1, 0) and the other leg's end
          // (3, 2, 15, 14), each repeated at the upper end.
          item.AddTriangle(5, 12, 1, 0);
          item.AddTriangle(13, 11, 6, 7);
          item.AddTriangle(3, 2, 15, 14);
          item.AddTriangle(8, 9, 16, 17);
          // Eight side quads covering vertices 18–49, two per normal group, in the order the
          // groups were added.
          for (i = 20; i < 52; i += 4)
          {
            item.AddTriangle((short)(i - 2), (short)(i - 1), (short)i, (short)(i + 1));
          }

          // edge

          if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) == true)
          {
            // Edge lines use only the 18 end vertices; the step edges are added only for an end
            // whose top and centre offsets differ.
            item.AddLine(0, 6);
            item.AddLine(1, 7);
            item.AddLine(2, 8);
            item.AddLine(3, 9);
            item.AddLine(14, 16);
            item.AddLine(5, 11);
            if (this.CutTopOfLower != this.CutCenterOfLower)
            {
              item.AddLine(4, 12);
              item.AddLine(14, 15);
              item.AddLine(12, 15);
            }
            if (this.CutTopOfUpper != this.CutCenterOfUpper)
            {
              item.AddLine(10, 13);
              item.AddLine(16, 17);
              item.AddLine(13, 17);
            }
            item.AddLine(0, 1);
            item.AddLine(1, 12);
            item.AddLine(4, 5);
            item.AddLine(5, 0);
            item.AddLine(15, 2);
            item.AddLine(14, 3);
            item.AddLine(3, 2);
            item.AddLine(6, 7);
            item.AddLine(7, 13);
            item.AddLine(10, 11);
            item.AddLine(11, 6);
            item.AddLine(17, 8);
            item.AddLine(16, 9);
            item.AddLine(9, 8);
          }
        }
        shadingEntity.Add(item);
      }
    }
    /// <summary>
    /// Converts the member to 2D primitives by building them through PrimitiveCreator and exploding
    /// each one with a null envelope. Nothing is produced when Range reports the bounding box as
    /// wholly inside.
    /// </summary>
    public override PrimitiveList Explode2D
      (Explode2DSettings explode2DSettings, ValleLia.Drawing.EnvelopeData envelopeData)
    {
      PrimitiveList list = new PrimitiveList();
      int index;
      int index2;
      if (explode2DSettings.Range.Contains3D(GetBoundingBox())
        != ValleLia.Math.Rectangle.ContainsRes.Inside)
      {
        // Uses the stored frame, with no drawing-surface transform.
        byte direction = this.GetDirectionFlag(this.Normal, this.Vector);
        ValleLia.Math.PointArray points = GetPoints(this.BasePoint, this.Normal,
          this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
          this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
          this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper);
        if ((this.CutTypeOfLower == SteelOfLType.CutTypeFlag.None) && (this.CutTypeOfUpper == SteelOfLType.CutTypeFlag.None))
        {
          if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
          {
            // Line work needs the shown part to be neither suppressed nor hidden and PaintOnly to
            // be off. It also needs the hidden lines to be unfinished, unless HL_NoneHiddenLine is
            // set. Each created primitive takes this member's HL_NoneHiddenLine.
            if ((!explode2DSettings.FinishedHiddenLine) || (this.HL_NoneHiddenLine))
            {
              PrimitiveCreator prmCreator1 = new PrimitiveCreator();
              prmCreator1.PenColor = this.PenColor;
              prmCreator1.PenWidth = this.PenWidth;
              prmCreator1.PenPattern = this.PenPattern;
              this.AddDrawItemTo(prmCreator1, null, points, direction);
              foreach (Primitive prm in prmCreator1.List)
              {
                prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                list.AddRange(prm.Explode2D(explode2DSettings, null));
              }
              if (this.HaveBrokenLine)
              {
                switch (direction)
                {
                  case 8:
                  case 9:
                  case 10:
                  case 16:
                  case 17:
                  case 18:
                    PrimitiveCreator prmCreator2 = new PrimitiveCreator();
                    prmCreator2.PenColor = this.PenColor;
                    prmCreator2.PenWidth = this.PenWidth;
                    prmCreator2.PenPattern = 2;
                    prmCreator2.AddLine(points[4], points[10]);
                    foreach (Primitive prm in prmCreator2.List)
                    {
                      prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                      list.AddRange(prm.Explode2D(explode2DSettings, null));
                    }
                    break;
                }
              }
              if (this.HatchStyle != 0)
              {
                ValleLia.Tools.HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                if (hatchStyle != null)
                {
                  PrimitiveCreator prmCreator3 = new PrimitiveCreator();
                  prmCreator3.PenColor = this.PenColor;
                  prmCreator3.PenWidth =
                    (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                  prmCreator3.PenPattern = 1;
                  this.AddHatchItemTo(prmCreator3, hatchStyle, points, direction);
                  foreach (Primitive prm in prmCreator3.List)
                  {
                    prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                    list.AddRange(prm.Explode2D(explode2DSettings, null));
                  }
                }
              }
            }
          }
          // Paint needs ShowPaint, then NonePaint off or AlwaysPaint on, then PaintOnly off or
          // AlwaysPaint off. So PaintOnly with AlwaysPaint gives no paint here, while NonePaint
          // with AlwaysPaint still paints.
          if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint)
            && (!explode2DSettings.PaintOnly || !this.AlwaysPaint))
          {
            PrimitiveCreator prmCreator = new PrimitiveCreator();
            prmCreator.PenColor = this.PenColor;
            prmCreator.AlphaPaint = this.AlphaPaint;
            prmCreator.AlwaysPaint = this.AlwaysPaint;
            this.AddPaintItemTo(prmCreator, points, direction);
            foreach (Primitive prm in prmCreator.List)
            {
              list.AddRange(prm.Explode2D(explode2DSettings, null));
            }
          }
        }
        else
        {
          // Cut members use the mesh's outline polylines; hatch and paint cover the whole mesh.
          List<ValleLia.Math.PointFArray> wkPolyline = new List<ValleLia.Math.PointFArray>();
          ValleLia.Math.Mesh wkMesh = CreateMesh(this.BasePoint, this.Normal,
            this.Vector, this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
            this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
            this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, 0);
          wkMesh.GetDrawLine(wkPolyline, null);
          if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
          {
            if ((!explode2DSettings.FinishedHiddenLine) || (this.HL_NoneHiddenLine))
            {
              PrimitiveCreator prmCreator1 = new PrimitiveCreator();
              prmCreator1.PenColor = this.PenColor;
              prmCreator1.PenWidth = this.PenWidth;
              prmCreator1.PenPattern = this.PenPattern;
              prmCreator1.AddPolyline(wkPolyline);
              foreach (Primitive prm in prmCreator1.List)
              {
                prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                list.AddRange(prm.Explode2D(explode2DSettings, null));
              }

              // add broken line

              if (this.HaveBrokenLine)
              {
                switch (direction)
                {
                  case 8:
                  case 9:
                  case 10:
                  case 16:
                  case 17:
                  case 18:
                    // Same corner choice as the drawing paths: the point on the level with the
                    // larger offset at each end.
                    if (this.CutTopOfLower > this.CutCenterOfLower)
                    {
                      index = 4;
                    }
                    else
                    {
                      index = 14;
                    }
                    if (this.CutTopOfUpper > this.CutCenterOfUpper)
                    {
                      index2 = 10;
                    }
                    else
                    {
                      index2 = 16;
                    }
                    PrimitiveCreator prmCreator2 = new PrimitiveCreator();
                    prmCreator2.PenColor = this.PenColor;
                    prmCreator2.PenWidth = this.PenWidth;
                    prmCreator2.PenPattern = 2;
                    ValleLia.Math.Point cv_lineEs = points[index2];
                    ValleLia.Math.Point cv_lineSs = points[index];
                    prmCreator2.AddLine(cv_lineSs, cv_lineEs);
                    foreach (Primitive prm in prmCreator2.List)
                    {
                      prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                      list.AddRange(prm.Explode2D(explode2DSettings, null));
                    }
                    break;
                }
              }
              if (this.HatchStyle != 0)
              {
                ValleLia.Tools.HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                if (hatchStyle != null)
                {
                  PrimitiveCreator prmCreator3 = new PrimitiveCreator();
                  prmCreator3.PenColor = this.PenColor;
                  prmCreator3.PenWidth =
                    (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                  prmCreator3.PenPattern = 1;
                  prmCreator3.AddHatch(wkMesh, hatchStyle);
                  foreach (Primitive prm in prmCreator3.List)
                  {
                    prm.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                    list.AddRange(prm.Explode2D(explode2DSettings, null));
                  }
                }
              }
            }
          }
          if (this.ShowPaint)
          {
            if (!explode2DSettings.NonePaint || this.AlwaysPaint)
            {
              if (!explode2DSettings.PaintOnly || !this.AlwaysPaint)
              {
                PrimitiveCreator prmCreator = new PrimitiveCreator();
                prmCreator.PenColor = this.PenColor;
                prmCreator.AlphaPaint = this.AlphaPaint;
                prmCreator.AlwaysPaint = this.AlwaysPaint;
                prmCreator.AddPaint(wkMesh);
                foreach (Primitive prm in prmCreator.List)
                {
                  list.AddRange(prm.Explode2D(explode2DSettings, null));
                }
              }
            }
          }
        }
      }
      return (list);
    }
    /// <summary>
    /// Snap data comes from Edges, so it follows cuts in model coordinates. Points 0, 1, 2 and 6,
    /// 7, 8 are offered as snap points, and a fixed set of edges, step lines included, as snap
    /// lines.
    /// </summary>
    public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
    {
      ValleLia.Math.PointArray points = Edges;
      searchPoints.AddPrimitivePoint(points[8], drawingSurface);
      searchPoints.AddPrimitivePoint(points[2], drawingSurface);
      searchPoints.AddPrimitivePoint(points[7], drawingSurface);
      searchPoints.AddPrimitivePoint(points[6], drawingSurface);
      searchPoints.AddPrimitivePoint(points[0], drawingSurface);
      searchPoints.AddPrimitivePoint(points[1], drawingSurface);
      searchPoints.AddPrimitiveLine(points[2], points[8], drawingSurface);
      searchPoints.AddPrimitiveLine(points[7], points[6], drawingSurface);
      searchPoints.AddPrimitiveLine(points[6], points[0], drawingSurface);
      searchPoints.AddPrimitiveLine(points[0], points[1], drawingSurface);
      searchPoints.AddPrimitiveLine(points[1], points[7], drawingSurface);
      searchPoints.AddPrimitiveLine(points[13], points[11], drawingSurface);
      searchPoints.AddPrimitiveLine(points[11], points[5], drawingSurface);
      searchPoints.AddPrimitiveLine(points[5], points[12], drawingSurface);
      searchPoints.AddPrimitiveLine(points[12], points[13], drawingSurface);
      searchPoints.AddPrimitiveLine(points[9], points[3], drawingSurface);
      searchPoints.AddPrimitiveLine(points[15], points[17], drawingSurface);
      searchPoints.AddPrimitiveLine(points[16], points[14], drawingSurface);
      searchPoints.AddPrimitiveLine(points[8], points[17], drawingSurface);
      searchPoints.AddPrimitiveLine(points[9], points[16], drawingSurface);
      searchPoints.AddPrimitiveLine(points[3], points[14], drawingSurface);
      searchPoints.AddPrimitiveLine(points[2], points[15], drawingSurface);
    }
    /// <summary>
    /// Only BasePoint moves; the frame and sizes stay as they are.
    /// </summary>
    public override void Move(ValleLia.Math.Point vector)
    {
      this.BasePoint.op_AdditionAssignment(vector);
    }
    /// <summary>
    /// Applies mat to BasePoint, Normal and Vector; lengths and cut values are untouched.
    /// </summary>
    public override void Rotate(ValleLia.Math.Matrix mat)
    {
      this.BasePoint.op_MultiplicationAssignment(mat);
      this.Normal.op_MultiplicationAssignment(mat);
      this.Vector.op_MultiplicationAssignment(mat);
    }
    /// <summary>
    /// Scales about the coordinate origin: BasePoint is multiplied, along with every length and
    /// offset. Angles are kept, so slants keep their shape.
    /// </summary>
    public override void Scale(double scale)
    {
      this.BasePoint.op_MultiplicationAssignment(scale);
      this.HeightA *= scale;
      this.HeightB *= scale;
      this.ThicknessA *= scale;
      this.ThicknessB *= scale;
      this.Depth *= scale;
      this.CutTopOfLower *= scale;
      this.CutCenterOfLower *= scale;
      this.CutTopOfUpper *= scale;
      this.CutCenterOfUpper *= scale;
    }
    /// <summary>
    /// Normal is negated as well as mirrored. Since BasePoint sits at mid-depth, this turns the
    /// member end for end in place, so the lower and upper cut settings are swapped to stay with
    /// their physical ends.
    /// </summary>
    public override void Reverse(bool x, bool y, bool z)
    {
      if ((x == true) || (y == true) || (z == true))
      {
        SteelOfLType.CutTypeFlag tmp;
        double cutTop;
        double cutCenter, wk;
        this.BasePoint.Reverse(x, y, z);
        this.Vector.Reverse(x, y, z);
        this.Normal.Reverse();
        this.Normal.Reverse(x, y, z);
        tmp = this.CutTypeOfLower;
        wk = this.CutAngleOfLower;
        cutTop = this.CutTopOfLower;
        cutCenter = this.CutCenterOfLower;
        this.CutTypeOfLower = this.CutTypeOfUpper;
        this.CutAngleOfLower = this.CutAngleOfUpper;
        this.CutTopOfLower = this.CutTopOfUpper;
        this.CutCenterOfLower = this.CutCenterOfUpper;
        this.CutTypeOfUpper = tmp;
        this.CutAngleOfUpper = wk;
        this.CutTopOfUpper = cutTop;
        this.CutCenterOfUpper = cutCenter;
      }
    }
    /// <summary>
    /// Box aligned with Vector and Normal, with width HeightB and height HeightA. Its depth is
    /// measured from the plane through BasePoint with Normal: the largest distance among the
    /// lower-end points plus the largest among the upper-end points, each starting at zero. For a
    /// square-ended member of Depth 100, every listed point lies 50 from that plane.
    /// </summary>
    public override ValleLia.Math.Box GetBoundingBox()
    {
      int index;
      int[] lowerLine, upperLine;
      double depth, depth2;
      double wkDistance;
      ValleLia.Math.PointArray points;
      ValleLia.Math.Plane plane;
      ValleLia.Math.Box box;
      box = new ValleLia.Math.Box();
      box.Width = this.HeightB;
      box.Height = this.HeightA;
      box.Normal = this.Normal;
      box.Vector = this.Vector;
      points = GetPoints(this.BasePoint, this.Normal, this.Vector,
        this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
        this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower,
        this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper);
      plane = new ValleLia.Math.Plane();
      plane.Point = this.BasePoint;
      plane.Normal = this.Normal;
      // Outline points of each end, including the step points 12–17; 4 and 10 are left out, since
      // 14 and 16 start as their copies.
      lowerLine = new int[] { 0, 1, 5, 12, 14, 15, 3, 2 };
      upperLine = new int[] { 6, 7, 11, 13, 16, 17, 9, 8 };
      depth = 0;
      for (index = 0; index < lowerLine.Length; index++)
      {
        wkDistance = plane.GetDistance(points[lowerLine[index]]);
        if (depth < wkDistance)
        {
          depth = wkDistance;
        }
      }
      depth2 = 0;
      for (index = 0; index < upperLine.Length; index++)
      {
        wkDistance = plane.GetDistance(points[upperLine[index]]);
        if (depth2 < wkDistance)
        {
          depth2 = wkDistance;
        }
      }
      box.Depth = depth2 + depth;
      ValleLia.Math.Point depthVector = this.Normal * depth;
      ValleLia.Math.Point widthVector = this.Vector * this.HeightB / 2;
      ValleLia.Math.Point heightVector = this.YVector * this.HeightA / 2;
      // The centre is placed from BasePoint half the width along Vector, half the height along
      // -YVector, and the lower-end depth along -Normal.
      box.Center = this.BasePoint - heightVector + widthVector - depthVector;
      return (box);
    }
    /// <summary>
    /// Publishes every field under targetName plus its name; SetParameter reads back the same
    /// names.
    /// </summary>
    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
      bool haveBrokenLine;
      SteelOfLType.CutTypeFlag cutTypeOfLower;
      double cutTopOfLower;
      double cutCenterOfLower;
      SteelOfLType.CutTypeFlag cutTypeOfUpper;
      double cutAngleOfUpper;
      double cutTopOfUpper;
      double cutCenterOfUpper;
      double cutAngleOfLower, heightA, heightB, thicknessA, thicknessB, depth;
      uint cgColor;
      short penColor, penWidth, penPattern, hatchStyle, hatchWidth;
      float hatchPitch;
      penColor = this.PenColor; parameter.SetValue(targetName + "PenColor", penColor);
      penWidth = this.PenWidth; parameter.SetValue(targetName + "PenWidth", penWidth);
      penPattern = this.PenPattern; parameter.SetValue(targetName + "PenPattern", penPattern);
      hatchStyle = this.HatchStyle; parameter.SetValue(targetName + "HatchStyle", hatchStyle);
      hatchPitch = this.HatchPitch; parameter.SetValue(targetName + "HatchPitch", hatchPitch);
      hatchWidth = this.HatchWidth; parameter.SetValue(targetName + "HatchWidth", hatchWidth);
      cgColor = this.CGColor; parameter.SetValue(targetName + "CGColor", cgColor);
      parameter.SetValue(targetName + "BasePoint", this.BasePoint);
      parameter.SetValue(targetName + "Normal", this.Normal);
      parameter.SetValue(targetName + "Vector", this.Vector);
      heightA = this.HeightA; parameter.SetValue(targetName + "HeightA", heightA);
      heightB = this.HeightB; parameter.SetValue(targetName + "HeightB", heightB);
      thicknessA = this.ThicknessA; parameter.SetValue(targetName + "ThicknessA", thicknessA);
      thicknessB = this.ThicknessB; parameter.SetValue(targetName + "ThicknessB", thicknessB);
      depth = this.Depth; parameter.SetValue(targetName + "Depth", depth);
      haveBrokenLine = this.HaveBrokenLine;
      parameter.SetValue(targetName + "HaveBrokenLine", haveBrokenLine);
      cutTypeOfLower = this.CutTypeOfLower;
      parameter.SetValue(targetName + "CutTypeOfLower", cutTypeOfLower);
      cutAngleOfLower = this.CutAngleOfLower;
      parameter.SetValue(targetName + "CutAngleOfLower", cutAngleOfLower);
      cutTopOfLower = this.CutTopOfLower;
      parameter.SetValue(targetName + "CutTopOfLower", cutTopOfLower);
      cutCenterOfLower = this.CutCenterOfLower;
      parameter.SetValue(targetName + "CutCenterOfLower", cutCenterOfLower);
      cutTypeOfUpper = this.CutTypeOfUpper;
      parameter.SetValue(targetName + "CutTypeOfUpper", cutTypeOfUpper);
      cutAngleOfUpper = this.CutAngleOfUpper;
      parameter.SetValue(targetName + "CutAngleOfUpper", cutAngleOfUpper);
      cutTopOfUpper = this.CutTopOfUpper;
      parameter.SetValue(targetName + "CutTopOfUpper", cutTopOfUpper);
      cutCenterOfUpper = this.CutCenterOfUpper;
      parameter.SetValue(targetName + "CutCenterOfUpper", cutCenterOfUpper);
    }
    /// <summary>
    /// Reads the names GetParameter writes straight into the fields; nothing derived is recomputed.
    /// </summary>
    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
      parameter.GetValue(targetName + "PenColor", ref this.PenColor);
      parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
      parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
      parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
      parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
      parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
      parameter.GetValue(targetName + "CGColor", ref this.CGColor);
      parameter.GetValue(targetName + "BasePoint", ref this.BasePoint);
      parameter.GetValue(targetName + "Normal", ref this.Normal);
      parameter.GetValue(targetName + "Vector", ref this.Vector);
      parameter.GetValue(targetName + "HeightA", ref this.HeightA);
      parameter.GetValue(targetName + "HeightB", ref this.HeightB);
      parameter.GetValue(targetName + "ThicknessA", ref this.ThicknessA);
      parameter.GetValue(targetName + "ThicknessB", ref this.ThicknessB);
      parameter.GetValue(targetName + "Depth", ref this.Depth);
      parameter.GetValue(targetName + "HaveBrokenLine", ref this.HaveBrokenLine);
      parameter.GetValue(targetName + "CutTypeOfLower", ref this.CutTypeOfLower);
      parameter.GetValue(targetName + "CutAngleOfLower", ref this.CutAngleOfLower);
      parameter.GetValue(targetName + "CutTopOfLower", ref this.CutTopOfLower);
      parameter.GetValue(targetName + "CutCenterOfLower", ref this.CutCenterOfLower);
      parameter.GetValue(targetName + "CutTypeOfUpper", ref this.CutTypeOfUpper);
      parameter.GetValue(targetName + "CutAngleOfUpper", ref this.CutAngleOfUpper);
      parameter.GetValue(targetName + "CutTopOfUpper", ref this.CutTopOfUpper);
      parameter.GetValue(targetName + "CutCenterOfUpper", ref this.CutCenterOfUpper);
    }
    /// <summary>
    /// Only BasePoint is published as the parametric point.
    /// </summary>
    public override void GetParametricPointParameter(string targetName,
      SettingsProvider parameter)
    {
      parameter.SetValue(targetName + "BasePoint", this.BasePoint);
    }
    /// <summary>
    /// Maps the requested axis onto the member axes (Vector, YVector, Normal, in that order) with
    /// GetNearAxis and publishes the matching size: HeightB for X, HeightA for Y, Depth for Z.
    /// </summary>
    public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis,
      Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
      ValleLia.Math.Point[] vectorAxis = new ValleLia.Math.Point[3];
      vectorAxis[0] = this.Vector;
      vectorAxis[1] = this.YVector;
      vectorAxis[2] = this.Normal;
      Primitive.ParameterAxis axis2 = GetNearAxis(axis, vectorBaseAxis, vectorAxis);
      switch (axis2)
      {
        case Primitive.ParameterAxis.X:

          {
            double heightB = this.HeightB;
            parameter.SetValue(targetName + "HeightB", heightB);
          }
          break;
        case Primitive.ParameterAxis.Y:

          {
            double heightA = this.HeightA;
            parameter.SetValue(targetName + "HeightA", heightA);
          }
          break;
        case Primitive.ParameterAxis.Z:

          {
            double depth = this.Depth;
            parameter.SetValue(targetName + "Depth", depth);
          }
          break;
      }
    }
    /// <summary>
    /// The getters and setters from here to IsIfcSweptShape read and write the pen, hatch and
    /// colour fields directly, with no checks.
    /// </summary>
    public override short GetPenColor()
    {
      return (this.PenColor);
    }
    public override short GetPenWidth()
    {
      return (this.PenWidth);
    }
    public override short GetPenPattern()
    {
      return (this.PenPattern);
    }
    public override short GetHatchStyle()
    {
      return (this.HatchStyle);
    }
    public override float GetHatchPitch()
    {
      return (this.HatchPitch);
    }
    public override short GetHatchWidth()
    {
      return (this.HatchWidth);
    }
    public override uint GetCGColor()
    {
      return (this.CGColor);
    }
    public override void SetPenColor(short penColor)
    {
      this.PenColor = penColor;
    }
    public override void SetPenWidth(short penWidth)
    {
      this.PenWidth = penWidth;
    }
    public override void SetPenPattern(short penPattern)
    {
      this.PenPattern = penPattern;
    }
    public override void SetHatchStyle(short hatchStyle)
    {
      this.HatchStyle = hatchStyle;
    }
    public override void SetHatchPitch(float hatchPitch)
    {
      this.HatchPitch = hatchPitch;
    }
    public override void SetHatchWidth(short hatchWidth)
    {
      this.HatchWidth = hatchWidth;
    }
    public override void SetCGColor(uint cgColor)
    {
      this.CGColor = cgColor;
    }
    /// <summary>
    /// True only when all six cut angles and offsets are exactly zero; the cut types themselves are
    /// not checked.
    /// </summary>
    public override bool IsIfcSweptShape()
    {
      if ((0 == this.CutAngleOfLower) &&
          (0 == this.CutTopOfLower) &&
          (0 == this.CutCenterOfLower) &&
          (0 == this.CutAngleOfUpper) &&
          (0 == this.CutTopOfUpper) &&
          (0 == this.CutCenterOfUpper))
      {
        return true;
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// True when any of the five sizes is below 0.1; for example, ThicknessA 0.05 makes it true
    /// whatever the others are.
    /// </summary>
    public override bool IsIfcSurfaceModelShape()
    {
      if (!((this.HeightA < 0.1) || (this.HeightB < 0.1) || (this.ThicknessA < 0.1) ||
            (this.ThicknessB < 0.1) || (this.Depth < 0.1)))
      {
        return false;
      }
      return true;
    }
    public override ValleLia.Math.Point GetBasePoint()
    {
      return (this.BasePoint);
    }
    /// <summary>
    /// Compares the frame and the sizes within epsilon, then the cut settings of each end. Pens,
    /// hatches, colour and HaveBrokenLine are not compared.
    /// </summary>
    public override bool IsNear(Primitive primitive, double epsilon)
    {
      SteelOfLType sourceSteel = primitive as SteelOfLType;
      if (sourceSteel == null)
      {
        return (false);
      }
      if (this.BasePoint.IsNear(sourceSteel.BasePoint, epsilon) == false)
      {
        return (false);
      }
      if (this.Normal.IsNear(sourceSteel.Normal, epsilon) == false)
      {
        return (false);
      }
      if (this.Vector.IsNear(sourceSteel.Vector, epsilon) == false)
      {
        return (false);
      }
      if (ValleLia.Math.Calc.IsNearValue(this.HeightA, sourceSteel.HeightA, epsilon) == false)
      {
        return (false);
      }
      if (ValleLia.Math.Calc.IsNearValue(this.HeightB, sourceSteel.HeightB, epsilon) == false)
      {
        return (false);
      }
      if (ValleLia.Math.Calc.IsNearValue(this.ThicknessA, sourceSteel.ThicknessA, epsilon) == false)
      {
        return (false);
      }
      if (ValleLia.Math.Calc.IsNearValue(this.ThicknessB, sourceSteel.ThicknessB, epsilon) == false)
      {
        return (false);
      }
      if (ValleLia.Math.Calc.IsNearValue(this.Depth, sourceSteel.Depth, epsilon) == false)
      {
        return (false);
      }
      {
        SteelOfLType.CutTypeFlag cutType = this.CutTypeOfLower;
        // Cut types must match exactly. With None (0) the cut values are ignored, and with
        // Individual the angle is ignored. The cut values use the two-argument IsNearValue
        // tolerance, not epsilon.
        if (cutType != sourceSteel.CutTypeOfLower)
        {
          return (false);
        }
        if (cutType != 0)
        {
          if (cutType != SteelOfLType.CutTypeFlag.Individual)
          {
            if (ValleLia.Math.Calc.IsNearValue(this.CutAngleOfLower,
              sourceSteel.CutAngleOfLower) == false)
            {
              return (false);
            }
          }
          if (ValleLia.Math.Calc.IsNearValue(this.CutTopOfLower,
            sourceSteel.CutTopOfLower) == false)
          {
            return (false);
          }
          if (ValleLia.Math.Calc.IsNearValue(this.CutCenterOfLower,
            sourceSteel.CutCenterOfLower) == false)
          {
            return (false);
          }
        }
        cutType = this.CutTypeOfUpper;
        if (cutType != sourceSteel.CutTypeOfUpper)
        {
          return (false);
        }
        if (cutType != 0)
        {
          if (cutType != SteelOfLType.CutTypeFlag.Individual)
          {
            if (ValleLia.Math.Calc.IsNearValue(this.CutAngleOfUpper,
              sourceSteel.CutAngleOfUpper) == false)
            {
              return (false);
            }
          }
          if (ValleLia.Math.Calc.IsNearValue(this.CutTopOfUpper,
            sourceSteel.CutTopOfUpper) == false)
          {
            return (false);
          }
          if (ValleLia.Math.Calc.IsNearValue(this.CutCenterOfUpper,
            sourceSteel.CutCenterOfUpper) == false)
          {
            return (false);
          }
        }
      }
      return (true);
    }
  }
}
