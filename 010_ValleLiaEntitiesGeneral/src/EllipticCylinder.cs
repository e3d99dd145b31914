/*
 * Wraps a primitive elliptic cylinder and exposes it as a drawing entity whose geometry is a lower
 * ellipse (center, normal, X direction, two radii) plus a depth; the upper ellipse is only ever
 * read from the primitive, and every edit in this class writes the lower ellipse or the depth.
 * Each setter and editing operation calls Backup() before it mutates the primitive, and most
 * setters return early on an unchanged value so no backup is taken. BasePoint is the shared
 * anchor: arrangeBaseID picks which point it reports, and the center-point setters, Depth and
 * MeasureMove-style edits move the solid through it. Named parameters and property IDs map string
 * names onto these properties, and the drawing, hidden-line and shading methods hand the primitive
 * (or a recoloured clone) to the renderer.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using Ellipse = ValleLia.Math.Ellipse;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
  //================================================================================
	/// <summary>
	/// 楕円柱エンティティ
	/// </summary>
  //================================================================================
  [Serializable]
	public class EllipticCylinder :
    CommonEntity,
  	IMove,
  	IRotate,
  	IScale,
  	IReverse,
  	IMeasure,
    ICreatePrimitiveList,
		IModifyOnAxis,
		IModifyRadiusOfCircle,
    IDeleteRange,
    IPrimitiveHL_Flags,
		IShadingAlphaType,
    IStretch
	{
    //================================================================================
    // member variables
    //================================================================================
    ValleLia.Primitives.EllipticCylinder primitive;
    /// <summary>
    /// Chooses which point BasePoint reports and moves: 0 is the lower center, 1 the upper center,
    /// 2 the midpoint of the two; any other value reads as the lower center and makes the BasePoint
    /// setter change nothing. It is kept by Copy, Read and Write alongside the primitive.
    /// </summary>
    int arrangeBaseID;

    //================================================================================
    // constructors
    //================================================================================
    public EllipticCylinder()
    {
      // Starts with a new primitive; arrangeBaseID keeps its default of 0, so BasePoint begins as
      // the lower center.
      primitive = new ValleLia.Primitives.EllipticCylinder();
    }

    //================================================================================
    // public properties
    //================================================================================
    public Math.Point Normal
    {
      get { return primitive.ShapeOfLower.Normal; }
      set
      {
        // An equal value returns before Backup(), so assigning the current normal leaves no undo
        // state; the same guard pattern is used by most setters below.
        if (Normal == value) { GC.KeepAlive(this); return; }
        Backup();
        primitive.ShapeOfLower.Normal = value;
      }
    }
    public Math.Point Vector
    {
      get { return primitive.ShapeOfLower.Vector; }
      set
      {
        if (Vector == value) { GC.KeepAlive(this); return; }
        Backup();
        primitive.ShapeOfLower.Vector = value;
      }
    }
    public Math.Point YVector
    {
      // Read-only: only Normal and Vector can be assigned, and SetParameter has no "YVector"
      // branch, so the Y direction follows whatever the lower ellipse derives.
      get
      {
        Math.Point ret = primitive.ShapeOfLower.YVector;
        GC.KeepAlive(this);
        return ret;
      }
    }
		public override short PenColor
		{
			get { return primitive.PenColor; }
			set
			{
        if (primitive.PenColor != value)
        {
          Backup();
  				primitive.PenColor = value;
        }
			}
		}
		public override short PenWidth
		{
			get { return primitive.PenWidth; }
			set
			{
        if (primitive.PenWidth != value)
        {
          Backup();
  				primitive.PenWidth = value;
        }
			}
		}
		public override short PenPattern
		{
			get { return primitive.PenPattern; }
			set
			{
        if (primitive.PenPattern != value)
        {
          Backup();
  				primitive.PenPattern = value;
        }
			}
		}
		public override short HatchStyle
		{
			get { return primitive.HatchStyle; }
			set
			{
        if (primitive.HatchStyle != value)
        {
          Backup();
    			primitive.HatchStyle = value;
		      // Choosing a new style also resets the pitch to the table pitch for that style, so
		      // any custom pitch is discarded on a style change.
		      primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
          GC.KeepAlive(this);
        }
			}
		}
		public override short HatchStyleType
		{
			get
      {
        short ret = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
        GC.KeepAlive(this);
        return ret;
      }
			set
			{
        // The type is turned into a concrete style id by GetNearID using the current pitch;
        // nothing happens if that id equals the stored style.
        short style = ValleLia.Application.HatchStyles.GetNearID(value, HatchPitch);
        if (primitive.HatchStyle != style)
        {
		      Backup();
  			  primitive.HatchStyle = style;
          ValleLia.Primitives.EllipticCylinder primitive2 = primitive;
          short hs = primitive2.HatchStyle;
          // A pitch below 0.1 is treated as unset throughout this class: here it is filled from
          // the table when the new style is positive, the getter substitutes the table pitch, and
          // the setter refuses such values.
          if (hs > 0)
          {
            if (primitive2.HatchPitch < 0.1f)
            {
              float hatchPitch = Application.HatchStyles.GetHatchPitch(hs);
    				  primitive.HatchPitch = hatchPitch;
            }
          }
          GC.KeepAlive(this);
        }
			}
		}
		public override float HatchPitch
		{
			get
			{
        float ret;
        ValleLia.Primitives.EllipticCylinder primitive2 = primitive;
        ret = primitive2.HatchPitch;
        // Example: a stored pitch of 0 with style 3 reports GetHatchPitch(3) rather than 0, so
        // callers never see the unset value.
        if (ret < 0.1f)
        {
          ret = Application.HatchStyles.GetHatchPitch(primitive2.HatchStyle);
        }
        GC.KeepAlive(this);
        return ret;
			}
			set
			{
        if ((double)primitive.HatchPitch != (double)value)
        {
          // Values under 0.1 are ignored entirely, which keeps the stored pitch from being set to
          // the value the getter treats as unset.
          if (!(value < 0.1f))
          {
  		      Backup();
  				primitive.HatchPitch = value;
  				// After the new pitch is stored, the style id is recomputed from the current
  				// style's type and the new pitch, so a pitch of 2.5 picks GetNearID(type, 2.5) and
  				// style and pitch stay paired.
  				primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
	          GC.KeepAlive(this);
           }
        }
			}
		}
		public override short HatchWidth
		{
			get
      {
        short ret0 = primitive.HatchWidth;
        // A stored width of 0 is reported as 1, and the setter below refuses 0, so callers always
        // see a width of at least 1 through this property.
        int ret = ret0 == 0 ? 1 : ret0;
        return (short)ret;
      }
			set
			{
        if ((primitive.HatchWidth != value) && (value != 0))
        {
          Backup();
    			primitive.HatchWidth = value;
        }
			}
		}
    public override PaintFlags Paint
    {
      get
      {
        PaintFlags ret = primitive.Paint;
        GC.KeepAlive(this);
        return ret;
      }
      set
      {
        if (primitive.Paint == value) { GC.KeepAlive(this); return; }
        Backup();
        primitive.Paint = value;
        GC.KeepAlive(this);
      }
    }
    public override uint CGColor
    {
      get { return primitive.CGColor; }
      set
      {
        if (primitive.CGColor != value)
        {
          Backup();
    			primitive.CGColor = value;
        }
      }
    }
    public override bool UsedBaseFloor
    {
      // Mirrors IsModel from the base entity rather than keeping its own state.
      get { return IsModel; }
    }

    // 自身プロパティ
    public bool HideShapeOfUpper
    {
      get { return primitive.HideShapeOfUpper; }
      set
      {
        if (HideShapeOfUpper != value)
        {
            Backup();
          primitive.HideShapeOfUpper = value;
        }
      }
    }
    public bool HideShapeOfLower
    {
      get { return primitive.HideShapeOfLower; }
      set
      {
        if (HideShapeOfLower != value)
        {
            Backup();
          primitive.HideShapeOfLower = value;
        }
      }
    }
    public double Diameter
    {
      get { return RadiusX * 2; }
      set
      {
        // Rounding happens before the comparison so a value that rounds to the current diameter
        // causes no backup. Only XRadius is set, to half the value (10 gives 5); YRadius is
        // untouched, so FlatRatio changes with the diameter.
        value = Calc.RoundEntity(value);
        if (Diameter != value)
        {
            Backup();
          primitive.ShapeOfLower.XRadius = value * 0.5;
        }
      }
    }
    public double FlatRatio
    {
      // Ratio of Y radius to X radius; with RadiusX 5 and RadiusY 3 it is 0.6. A zero X radius
      // gives a non-finite double result.
      get { return RadiusY / RadiusX; }
      set
      {
        value = Calc.RoundEntity(value);
        if (FlatRatio != value)
        {
            Backup();
          // The new Y radius is derived from the current X radius: RadiusX 5 and ratio 0.6 give
          // YRadius 3. Parameters carry this ratio as a percentage, so "60" arrives here as 0.6.
          double yRadius = RadiusX * value;
          primitive.ShapeOfLower.YRadius = yRadius;
        }
      }
    }
    public double RadiusX
    {
      get { return primitive.ShapeOfLower.XRadius; }
      set
      {
        value = Calc.RoundEntity(value);
        if (RadiusX != value)
        {
            Backup();
          primitive.ShapeOfLower.XRadius = value;
        }
      }
    }
    public double RadiusY
    {
      get { return primitive.ShapeOfLower.YRadius; }
      set
      {
        value = Calc.RoundEntity(value);
        if (RadiusY != value)
        {
            Backup();
          primitive.ShapeOfLower.YRadius = value;
        }
      }
    }
    public double Depth
    {
      get { return primitive.Depth; }
      set
      {
        // BasePoint is captured before the depth changes and reassigned after, so the chosen
        // anchor stays fixed: with ArrangeBaseID 0 the setter sees no change, with 1 the lower
        // center shifts so the upper center stays put, and with 2 the midpoint stays put.
        value = Calc.RoundEntity(value);
        if (primitive.Depth != value)
        {
            Backup();
          Math.Point basePoint = BasePoint;
    			primitive.Depth = value;
          BasePoint = basePoint;
        }
      }
    }
    public int ArrangeBaseID
    {
      get { return arrangeBaseID; }
      set
      {
        if (arrangeBaseID != value)
        {
          Backup();
          arrangeBaseID = value;
        }
      }
    }

    // 基本ジオメトリプロパティ
    public override Math.Point BasePoint
    {
      get
      {
        // Recomputed on each read from the primitive's current centers; nothing is cached.
        switch (ArrangeBaseID)
        {
        case 0:
          return CenterPointOfLower;
        case 1:
          return CenterPointOfUpper;
        case 2:
          Math.Point p = CenterPointOfUpper;
          Math.Point ret = (CenterPointOfLower + p) / 2.0;
          GC.KeepAlive(this);
          return ret;
        default:
          GC.KeepAlive(this);
          return CenterPointOfLower;
        }
      }
      set
      {
        // Only the lower center is stored, so each case solves for the lower center that puts the
        // chosen anchor at value. Case 1 example: lower (0,0,0), upper (0,0,10), value (0,0,20)
        // gives lower (0,0,10). Case 2 subtracts half the axis instead; the default case only
        // takes the backup.
        if (BasePoint == value) { GC.KeepAlive(this); return; }
        Backup();
        switch (ArrangeBaseID)
        {
        case 0:
          primitive.ShapeOfLower.Center = value;
          break;
        case 1:
          {
            Math.Point d = CenterPointOfLower;
            d = CenterPointOfUpper - d;
            d = value - d;
            primitive.ShapeOfLower.Center = d;
          }
          break;
        case 2:
          {
            Math.Point d = CenterPointOfLower;
            d = (CenterPointOfUpper - d) / 2.0;
            d = value - d;
            primitive.ShapeOfLower.Center = d;
          }
          break;
        default:
          break;
        }
        GC.KeepAlive(this);
      }
    }

    public Math.Point CenterPoint
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = (primitive.ShapeOfLower.Center + ellipseUpper.Center) / 2.0;
        GC.KeepAlive(this);
        return ret;
      }
    }

    public Math.Point CenterPointOfLower
    {
      get { return primitive.ShapeOfLower.Center; }
      set
      {
        // Uses IsNear instead of equality, so a value within the point tolerance is ignored. The
        // whole solid is translated through BasePoint by the difference, so moving the lower
        // center never changes depth or radii; the upper center moves by the same vector.
        if (CenterPointOfLower.IsNear(value)) { GC.KeepAlive(this); return; }
        Backup();
				Math.Point vector = CenterPointOfLower;
        vector = value - vector;
        Math.Point basePoint = BasePoint + vector;
        BasePoint = basePoint;
        GC.KeepAlive(this);
      }
    }
    public Math.Point RightPointOfLower
    {
      get
      {
        // Edge indices 0 to 3 are the right, top, left and bottom points of the lower ellipse, the
        // same order GetEllipticCylinderEdgePoints uses.
        Math.Point ret = primitive.ShapeOfLower.get_Edge(0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point TopPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.get_Edge(1);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.get_Edge(2);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point BottomPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.get_Edge(3);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point RightTopPointOfLower
    {
      get
      {
        // The diagonal points sit at 45, 135, 225 and 315 on the ellipse's circumference, between
        // the four edge points, in the same angle units that get_OnLineCircumOfLower forwards.
        Math.Point ret = primitive.ShapeOfLower.GetPointInCircumference(45.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftTopPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.GetPointInCircumference(135.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftBottomPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.GetPointInCircumference(225.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point RightBottomPointOfLower
    {
      get
      {
        Math.Point ret = primitive.ShapeOfLower.GetPointInCircumference(315.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point CenterPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.Center;
        GC.KeepAlive(this);
        return ret;
      }
      set
      {
        if (CenterPointOfUpper.IsNear(value)) { GC.KeepAlive(this); return; }
        Backup();
        Math.Point vector = CenterPointOfUpper;
        vector = value - vector;
        Math.Point basePoint = BasePoint + vector;
        BasePoint = basePoint;
        GC.KeepAlive(this);
      }
    }
    public Math.Point RightPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.get_Edge(0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point TopPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.get_Edge(1);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.get_Edge(2);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point BottomPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.get_Edge(3);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point RightTopPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.GetPointInCircumference(45.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftTopPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.GetPointInCircumference(135.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point LeftBottomPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.GetPointInCircumference(225.0);
        GC.KeepAlive(this);
        return ret;
      }
    }
    public Math.Point RightBottomPointOfUpper
    {
      get
      {
        ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
        Math.Point ret = ellipseUpper.GetPointInCircumference(315.0);
        GC.KeepAlive(this);
        return ret;
      }
    }

    /// <summary>
    /// Backs the "OnLineOfLower" parameter; the angle is passed straight to the ellipse with no
    /// normalising here.
    /// </summary>
    public Math.Point get_OnLineCircumOfLower(double angle)
    {
      Math.Point ret = primitive.ShapeOfLower.GetPointInCircumference(angle);
      GC.KeepAlive(this);
      return ret;
    }
    /// <summary>
    /// Same as the lower version but on the upper ellipse, so equal angles give points on the same
    /// ridge line of the side surface.
    /// </summary>
    public Math.Point get_OnLineCircumOfUpper(double angle)
    {
      ValleLia.Math.Ellipse ellipseUpper = primitive.ShapeOfUpper;
      Math.Point ret = ellipseUpper.GetPointInCircumference(angle);
      GC.KeepAlive(this);
      return ret;
    }
    /// <summary>
    /// Exposed under the name OnLineRidge and used by GetParameter: takes the points at one angle
    /// on both ellipses and blends them with Math.Line.Lerp by interpolater, giving a point on the
    /// straight ridge between the two faces.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("OnLineRidge")]
    public Math.Point this[double angle, double interpolater]
    {
      get
      {
        Math.Point pl = get_OnLineCircumOfLower(angle);
        Math.Point pu = get_OnLineCircumOfUpper(angle);
        Math.Point ret = Math.Line.Lerp(pl, pu, interpolater);
        GC.KeepAlive(this);
        return ret;
      }
    }

    //================================================================================
    // private method
    //================================================================================
    PointArray GetEllipticCylinderEdgePoints(Viewport viewport)
    {
      // Builds eight points in a fixed order: indices 0 to 3 are the lower right, top, left and
      // bottom edges, 4 to 7 the same edges of the upper ellipse. GetStretchType reads selection
      // flags by these indices, so the order must not change.
      PointArray solid = new PointArray();
      Math.Point p;
      p = primitive.ShapeOfLower.get_Edge(0); // 右辺下
      solid.Add(p);
      p = primitive.ShapeOfLower.get_Edge(1); // 上辺下
      solid.Add(p);
      p = primitive.ShapeOfLower.get_Edge(2); // 左辺下
      solid.Add(p);
      p = primitive.ShapeOfLower.get_Edge(3); // 下辺下
      solid.Add(p);
      ValleLia.Math.Ellipse ellipse = primitive.ShapeOfUpper;
      p = ellipse.get_Edge(0); // 右辺上
      solid.Add(p);
      ellipse = primitive.ShapeOfUpper;
      p = ellipse.get_Edge(1); // 上辺上
      solid.Add(p);
      ellipse = primitive.ShapeOfUpper;
      p = ellipse.get_Edge(2); // 左辺上
      solid.Add(p);
      ellipse = primitive.ShapeOfUpper;
      p = ellipse.get_Edge(3); // 下辺上
      solid.Add(p);
      GC.KeepAlive(this);
      return solid;
    }
    Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag)
    {
      // Returns an empty list when fewer than eight flags are given or when all eight are inside
      // the selection, so Stretch does nothing in those cases.
      Int32Collection stretchTypes = new Int32Collection();
      // 面で選択
      if (cornerFlag.Length >= 8)
      {
        if (cornerFlag[0] &&
            cornerFlag[1] &&
            cornerFlag[2] &&
            cornerFlag[3] &&
            cornerFlag[4] &&
            cornerFlag[5] &&
            cornerFlag[6] &&
            cornerFlag[7])
        {
          return stretchTypes;
        }
        else if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
        {
          // All four lower points selected means the lower face is dragged (type 4); the upper
          // four give type 5. Face types keep the side checks below from running.
          stretchTypes.Add(4);
        }
        else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
        {
          stretchTypes.Add(5);
        }
        // 辺で選択
        if (stretchTypes.Count == 0)
        {
          // Side stretching is allowed only when the cylinder's axis is roughly across the view:
          // rotateAngle is 90 minus the angle between view normal and axis, so an axis at 90
          // degrees to the view normal gives 0 and passes, while one at 30 degrees gives 60 and is
          // refused.
          Math.Point normal = Normal;
          Math.Point viewNormal = viewport.Normal;
          double rotateAngle = 90.0 - viewNormal.Angle(normal);
          if (rotateAngle > -45 && rotateAngle < 45)
          {
            // A type needs the same edge selected on both faces: top pair (1, 5) gives 0, left
            // pair (2, 6) gives 1, bottom pair (3, 7) gives 2, right pair (0, 4) gives 3. Several
            // pairs can be added together.
            if (cornerFlag[1] && cornerFlag[5])
            {
              stretchTypes.Add(0); // 上方向移動
            }
            if (cornerFlag[2] && cornerFlag[6])
            {
              stretchTypes.Add(1); // 右方向移動
            }
            if (cornerFlag[3] && cornerFlag[7])
            {
              stretchTypes.Add(2); // 下方向移動
            }
            if (cornerFlag[0] && cornerFlag[4])
            {
              stretchTypes.Add(3); // 左方向移動
            }
          }
        }
      }
      GC.KeepAlive(this);
      return stretchTypes;
    }
    void EllipticCylinderStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
    {
      // Applies the types from GetStretchType. Side types build v0 pointing outward from the
      // selected edges (top +YVector, left -Vector, bottom -YVector, right +Vector) and face types
      // build v2 along the face normal; the drag amount is read from arg along that direction.
      double ry, rx, depth;
      Math.Point v0 = Math.Point.Empty;
      Math.Point v1;
      double a0, a1, dp;
      double dx, dy;
      Math.Point v2 = Math.Point.Empty;
      Math.Point v3;
      double dn;
      // 横移動点算出
      if (stretchTypes.Contains(0))
      {
        v0 += primitive.ShapeOfLower.YVector; // 上方向
      }
      if (stretchTypes.Contains(1))
      {
        v0 -= primitive.ShapeOfLower.Vector;  // 右方向
      }
      if (stretchTypes.Contains(2))
      {
        v0 -= primitive.ShapeOfLower.YVector; // 下方向
      }
      if (stretchTypes.Contains(3))
      {
        v0 += primitive.ShapeOfLower.Vector;  // 左方向
      }
      // 深さ方向移動点算出
      if (stretchTypes.Contains(4))
      {
        v2 -= primitive.ShapeOfLower.Normal;  // 下面（負方向）
      }
      if (stretchTypes.Contains(5))
      {
        v2 += primitive.ShapeOfUpper.Normal;  // 上面（正方向）
      }
      // 横移動点から半径、中心点算出
      if (stretchTypes.Contains(0) ||
          stretchTypes.Contains(1) ||
          stretchTypes.Contains(2) ||
          stretchTypes.Contains(3))
      {
        // dp is the drag distance along the unit side direction, split into X and Y components;
        // the sign of each component is flipped when Math.Point.Valvavan of v0 with that axis is
        // negative.
        v0 = v0.UnitVector();
        v0 = v0.UnitVector();
        dp = arg.GetStretchValue(v0);
        dx = v0.ComponentsOfVector(primitive.ShapeOfLower.Vector) * dp;
        dy = v0.ComponentsOfVector(primitive.ShapeOfLower.YVector) * dp;
        a0 = Math.Point.Valvavan(v0, primitive.ShapeOfLower.Vector);
        a1 = Math.Point.Valvavan(v0, primitive.ShapeOfLower.YVector);
        if (a0 < 0)
        {
          dx = -dx;
        }
        if (a1 < 0)
        {
          dy = -dy;
        }
        // Only the dragged edge moves, so each radius grows by half the drag and the center shifts
        // by the same half. Example without sign flips: RadiusX 5, right edge dragged 4, rx 7, v1
        // = Vector*(-2), the center moves 2 along Vector and the left edge stays where it was.
        rx = RadiusX + (dx * 0.5);
        ry = RadiusY + (dy * 0.5);
        v1 = Vector * (RadiusX - rx);
        v3 = YVector * (RadiusY - ry);
        if (a0 < 0)
        {
          v1 = -v1;
        }
        if (a1 < 0)
        {
          v3 = -v3;
        }
        // A radius below 0.01 removes the entity with Delete() and stops, so no face stretch is
        // applied afterwards.
        if (rx >= 0.01 && ry >= 0.01)
        {
          v1.Round();
          v3.Round();
          primitive.ShapeOfLower.Center -= v1;
          primitive.ShapeOfLower.Center -= v3;
          rx = Calc.Round(rx);
          ry = Calc.Round(ry);
          primitive.ShapeOfLower.XRadius = rx;
          primitive.ShapeOfLower.YRadius = ry;
        }
        else
        {
          Delete();
          return;
        }
      }
      // 深さ方向移動点から高さ算出
      if (stretchTypes.Contains(4) || stretchTypes.Contains(5))
      {
        // The new depth is the current depth plus the drag along the face normal, and the upper
        // center follows automatically from the depth.
        v2 = v2.UnitVector();
        dn = arg.GetStretchValue(v2);
        depth = Depth + dn;
        if (depth >= 0.01)
        {
          // Dragging the lower face must leave the upper face fixed, so the lower center moves
          // back along the normal by the growth. Example: depth 10, drag 3, depth 13, lower center
          // moves 3 against Normal.
          if (stretchTypes.Contains(4))
          {
            v3 = Normal * (Depth - depth);
            v3.Round();
            primitive.ShapeOfLower.Center += v3;
          }
          depth = Calc.Round(depth);
          primitive.Depth = depth;
        }
        else
        {
          // A depth below 0.01 deletes the entity instead of storing it.
          Delete();
        }
      }
    }

    //================================================================================
    // EntityType
    //================================================================================
    public override string EntityType
    {
      // Type key for this entity; it should stay stable if saved data or other code refers to
      // entities by it.
      get { return "General.EllipticCylinder.EllipticCylinder"; }
    }

    //================================================================================
    // Clone
    //================================================================================
    public override DbEntity Clone()
    {
      // Clones by creating a fresh entity and copying into it, so the clone gets its own state
      // rather than a shared reference to this primitive.
      EllipticCylinder e = new EllipticCylinder();
      e.Copy(this);
      return e;
    }

    //================================================================================
    // Copy
    //================================================================================
    public override void Copy(DbEntity sourceEntity)
    {
      base.Copy(sourceEntity);
      // Base fields are always copied; primitive and arrangeBaseID are copied only when the source
      // is also an EllipticCylinder, otherwise they keep their current values.
      EllipticCylinder entity = sourceEntity as EllipticCylinder;
      if (entity != null)
      {
        primitive.Copy(entity.primitive);
        arrangeBaseID = entity.arrangeBaseID;
      }
    }

    //================================================================================
    // Read
    //================================================================================
    public override void Read(DictionaryReader reader)
    {
      // Read and Write use the same keys ("BaseFloorName", "ArrangeBaseID") and an empty prefix
      // for the primitive; renaming a key in one method needs the same change in the other or
      // saved files no longer restore.
      string baseFloor = null;
      reader.ReadString("BaseFloorName", ref baseFloor);
      this.baseFloor = baseFloor;
      base.Read(reader);
      primitive.Read(reader, "");
      reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
      GC.KeepAlive(this);
    }

    //================================================================================
    // Write
    //================================================================================
    public override void Write(DictionaryWriter writer)
    {
      // Writes the base fields, the primitive, the floor name and the base ID; the matching reads
      // are in Read.
      base.Write(writer);
      primitive.Write(writer, "");
      writer.WriteString("BaseFloorName", baseFloor);
      writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
      GC.KeepAlive(this);
    }

    //================================================================================
    // パラメータ(PrmNameSettings)の取得と設定
    //================================================================================
    public override bool GetParameter(string name, ref string value)
    {
      // The base class answers first. The lookup name comes from
      // StringConvert.GetParameterName(name), while bracketed arguments for the on-line names are
      // read from the full name. Returns true whenever a branch filled value, and false only when
      // nothing matched.
      if (base.GetParameter(name, ref value)) { return true; }
      string prmName = StringConvert.GetParameterName(name);
      if (prmName == "Normal")
      {
        Math.Point npoint = Normal;
        value = npoint.ToString();
      }
      else if (prmName == "Vector")
      {
        Math.Point vpoint = Vector;
        value = vpoint.ToString();
      }
      else if (prmName == "YVector")
      {
        Math.Point vpoint = YVector;
        value = vpoint.ToString();
      }
      else if (prmName == "PenColor")
      {
        short color = PenColor;
        value = color.ToString();
      }
      else if (prmName == "PenWidth")
      {
        short width = PenWidth;
        value = width.ToString();
      }
      else if (prmName == "PenPattern")
      {
        short pattern = PenPattern;
        value = pattern.ToString();
      }
      else if (prmName == "HatchStyleType")
      {
        short hstype = HatchStyleType;
        value = hstype.ToString();
      }
      else if (prmName == "HatchPitch")
      {
        float pitch = HatchPitch;
        value = pitch.ToString();
      }
      else if (prmName == "HatchWidth")
      {
        short width = HatchWidth;
        value = width.ToString();
      }
      else if (prmName == "Paint")
      {
        // Paint is converted through int back to PaintFlags so the enum's name form is produced
        // rather than a number.
        int paint = (int)Paint;
        value = ((PaintFlags)paint).ToString();
      }
      else if (prmName == "CGColor")
      {
        uint cgcolor = CGColor;
        value = cgcolor.ToString();
      }
      else if (prmName == "Diameter")
      {
        // Lengths are rounded with RoundEntity before formatting, matching the rounding the
        // setters apply to incoming values.
        double diameter = Calc.RoundEntity(Diameter);
        value = diameter.ToString();
      }
      else if (prmName == "FlatRatio")
      {
        // Reported as a percentage: radii 5 and 3 give "60", which SetParameter turns back into
        // 0.6.
        double ratio = FlatRatio * 100.0;
        value = ratio.ToString();
      }
      else if (prmName == "RadiusX")
      {
        double rx = Calc.RoundEntity(RadiusX);
        value = rx.ToString();
      }
      else if (prmName == "RadiusY")
      {
        double ry = Calc.RoundEntity(RadiusY);
        value = ry.ToString();
      }
      else if (prmName == "Depth")
      {
        double depth = Calc.RoundEntity(Depth);
        value = depth.ToString();
      }
      else if (prmName == "HideShapeOfUpper")
      {
        bool hideUpper = HideShapeOfUpper;
        value = hideUpper.ToString();
      }
      else if (prmName == "HideShapeOfLower")
      {
        bool hideLower = HideShapeOfLower;
        value = hideLower.ToString();
      }
      else if (prmName == "ArrangeBaseOfCylinder")
      {
        int id = ArrangeBaseID;
        value = id.ToString();
      }
      else if (prmName == "BasePoint")
      {
        Math.Point base_ = BasePoint;
        value = base_.ToString();
      }
      else if (prmName == "CenterPoint")
      {
        Math.Point center = CenterPoint;
        value = center.ToString();
      }
      else if (prmName == "CenterPointOfLower")
      {
        Math.Point center = CenterPointOfLower;
        value = center.ToString();
      }
      else if (prmName == "RightPointOfLower")
      {
        Math.Point point = RightPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "TopPointOfLower")
      {
        Math.Point point = TopPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "LeftPointOfLower")
      {
        Math.Point point = LeftPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "BottomPointOfLower")
      {
        Math.Point point = BottomPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "RightTopPointOfLower")
      {
        Math.Point point = RightTopPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "LeftTopPointOfLower")
      {
        Math.Point point = LeftTopPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "LeftBottomPointOfLower")
      {
        Math.Point point = LeftBottomPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "RightBottomPointOfLower")
      {
        Math.Point point = RightBottomPointOfLower;
        value = point.ToString();
      }
      else if (prmName == "CenterPointOfUpper")
      {
        Math.Point center = CenterPointOfUpper;
        value = center.ToString();
      }
      else if (prmName == "RightPointOfUpper")
      {
        Math.Point point = RightPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "TopPointOfUpper")
      {
        Math.Point point = TopPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "LeftPointOfUpper")
      {
        Math.Point point = LeftPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "BottomPointOfUpper")
      {
        Math.Point point = BottomPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "RightTopPointOfUpper")
      {
        Math.Point point = RightTopPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "LeftTopPointOfUpper")
      {
        Math.Point point = LeftTopPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "LeftBottomPointOfUpper")
      {
        Math.Point point = LeftBottomPointOfUpper;
        value = point.ToString();
      }
      else if (prmName == "RightBottomPointOfUpper")
      {
        Math.Point point = RightBottomPointOfUpper;
        value = point.ToString();
      }
      else
      {
        // Both bracket arguments are parsed for any unmatched name, including names that then
        // return false; index 0 is the angle and index 1 the ridge interpolation.
        double angle = StringConvert.GetParameterBracketToDouble(name, 0);
        double ipr = StringConvert.GetParameterBracketToDouble(name, 1);
        if (prmName == "OnLineOfLower")
        {
          Math.Point point = get_OnLineCircumOfLower(angle);
          value = point.ToString();
        }
        else if (prmName == "OnLineOfUpper")
        {
          Math.Point point = get_OnLineCircumOfUpper(angle);
          value = point.ToString();
        }
        else if (prmName == "OnLineRidge")
        {
          Math.Point point = this[angle, ipr];
          value = point.ToString();
        }
        else
        {
          GC.KeepAlive(this);
          return false;
        }
      }
      return true;
    }
    public override bool SetParameter(string name, string value)
    {
      // Unlike GetParameter, names are compared as given, without GetParameterName. Only a subset
      // is settable: YVector, CenterPoint, edge, diagonal and on-line points can be read but not
      // written. Each assignment goes through its property, so rounding, no-op checks and Backup
      // apply.
      if (base.SetParameter(name, value)) { return true; }
      if (name == "Normal")
      {
        Math.Point normal = Math.Point.Parse(value);
        Normal = normal;
      }
      else if (name == "Vector")
      {
        Math.Point vector = Math.Point.Parse(value);
        Vector = vector;
      }
      else if (name == "PenColor")
      {
        PenColor = StringConvert.ToInt16(value);
      }
      else if (name == "PenWidth")
      {
        PenWidth = StringConvert.ToInt16(value);
      }
      else if (name == "PenPattern")
      {
        PenPattern = StringConvert.ToInt16(value);
      }
      else if (name == "HatchStyleType")
      {
        HatchStyleType = StringConvert.ToInt16(value);
      }
      else if (name == "HatchPitch")
      {
        HatchPitch = StringConvert.ToSingle(value);
      }
      else if (name == "HatchWidth")
      {
        HatchWidth = StringConvert.ToInt16(value);
      }
      else if (name == "Paint")
      {
        Paint = StringConvert.ToEnum<PaintFlags>(value);
      }
      else if (name == "CGColor")
      {
        CGColor = StringConvert.ToUInt32(value);
      }
      else if (name == "Diameter")
      {
        Diameter = StringConvert.ToDouble(value);
      }
      else if (name == "FlatRatio")
      {
        // The incoming value is a percentage, so "60" sets a ratio of 0.6 and YRadius becomes 0.6
        // times the current X radius.
        FlatRatio = StringConvert.ToDouble(value) * 0.01;
      }
      else if (name == "RadiusX")
      {
        RadiusX = StringConvert.ToDouble(value);
      }
      else if (name == "RadiusY")
      {
        RadiusY = StringConvert.ToDouble(value);
      }
      else if (name == "Depth")
      {
        Depth = StringConvert.ToDouble(value);
      }
      else if (name == "ArrangeBaseOfCylinder")
      {
        ArrangeBaseID = StringConvert.ToInt32(value);
      }
      else if (name == "HideShapeOfUpper")
      {
        HideShapeOfUpper = StringConvert.ToBoolean(value);
      }
      else if (name == "HideShapeOfLower")
      {
        HideShapeOfLower = StringConvert.ToBoolean(value);
      }
      else if (name == "BasePoint")
      {
        Math.Point value2 = Math.Point.Parse(value);
        BasePoint = value2;
      }
      else if (name == "CenterPointOfLower")
      {
        Math.Point center = Math.Point.Parse(value);
        CenterPointOfLower = center;
      }
      else if (name == "CenterPointOfUpper")
      {
        Math.Point center = Math.Point.Parse(value);
        CenterPointOfUpper = center;
      }
      else
      {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }

    //================================================================================
    // パラメータ(PromptParamsSettings)の取得と設定
    //================================================================================
    public override bool CheckParameters(StringCollection errs)
    {
      // Every failing check is collected, not just the first; with errs null only the true or
      // false result is given. The 0.01 minimum matches the limits used by stretching and
      // ModifyOnAxis.
      bool ret = true;
      if (RadiusX < 0.01)
      {
        ret = false;
        if (errs != null)
        {
          errs.Add("横半径に0以下の数値は指定できません　横半径は直径の半分の値になります");
        }
      }
      if (RadiusY < 0.01)
      {
        ret = false;
        if (errs != null)
        {
          errs.Add("縦半径に0以下の数値は指定できません　縦半径は扁平率を乗じた値になります");
        }
      }
      if (Depth < 0.01)
      {
        ret = false;
        if (errs != null)
        {
          errs.Add("高さに0以下の数値は指定できません");
        }
      }
      GC.KeepAlive(this);
      return ret;
    }

    //================================================================================
    // パラメータリンク取得(PrmNameLinkSettings)
    //================================================================================
    public override StringCollection GetParameterNamesOfParameterLink()
    {
      // Adds category-prefixed names to the base list. Unlike GetPropertyIDs it leaves out Normal,
      // Vector and BasePoint and includes both center points.
      StringCollection names = base.GetParameterNamesOfParameterLink();

      names.Add("Design.PenColor");
      names.Add("Design.PenWidth");
      names.Add("Design.PenPattern");
      names.Add("Design.HatchStyleType");
      names.Add("Design.HatchPitch");
      names.Add("Design.HatchWidth");
      names.Add("Design.Paint");
      names.Add("Design.CGColor");

      names.Add("Shape.Diameter");
      names.Add("Shape.FlatRatio");
      names.Add("Shape.RadiusX");
      names.Add("Shape.RadiusY");
      names.Add("Shape.Depth");

      names.Add("Display.HideShapeOfUpper");
      names.Add("Display.HideShapeOfLower");

      names.Add("Geometry.ArrangeBaseOfCylinder");
      names.Add("Geometry.CenterPointOfLower");
      names.Add("Geometry.CenterPointOfUpper");

      GC.KeepAlive(this);
      return names;
    }

    //================================================================================
    // プロパティ取得(プロパティウィンドウ)
    //================================================================================
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
      // Normal and Vector are listed for display, and GetPropertyState marks them read-only.
      StringCollection ids = base.GetPropertyIDs(arg);

      ids.Add("Design.PenColor");
      ids.Add("Design.PenWidth");
      ids.Add("Design.PenPattern");
      ids.Add("Design.HatchStyleType");
      ids.Add("Design.HatchPitch");
      ids.Add("Design.HatchWidth");
      ids.Add("Design.Paint");
      ids.Add("Design.CGColor");

      ids.Add("Shape.Diameter");
      ids.Add("Shape.FlatRatio");
      ids.Add("Shape.RadiusX");
      ids.Add("Shape.RadiusY");
      ids.Add("Shape.Depth");

      ids.Add("Display.HideShapeOfUpper");
      ids.Add("Display.HideShapeOfLower");
      ids.Add("Geometry.ArrangeBaseOfCylinder");
      ids.Add("Geometry.BasePoint");
      ids.Add("Geometry.Normal");
      ids.Add("Geometry.Vector");

      GC.KeepAlive(this);
      return ids;
    }

    //================================================================================
    // プロパティ状態取得(プロパティウィンドウ)
    //================================================================================
    public override PropertyState GetPropertyState(string propertyID)
    {
      // The base class decides first; only when it returns None does this class assign a state,
      // and unknown IDs stay None. Hatch pitch and width are read-only while HatchStyleType is 0
      // or less.
      PropertyState ret = base.GetPropertyState(propertyID);
      if (ret == PropertyState.None)
      {
        if (propertyID == "Design.PenColor")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.PenWidth")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.PenPattern")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.HatchStyleType")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.HatchPitch")
        {
          ret = HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
        }
        else if (propertyID == "Design.HatchWidth")
        {
          ret = HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
        }
        else if (propertyID == "Design.Paint")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.CGColor")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Shape.Diameter")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Shape.FlatRatio")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Shape.RadiusX")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Shape.RadiusY")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Shape.Depth")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Display.HideShapeOfUpper")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Display.HideShapeOfLower")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Geometry.ArrangeBaseOfCylinder")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Geometry.BasePoint")
        {
          ret = PropertyState.Normal;
        }
        else if (propertyID == "Geometry.Normal")
        {
          ret = PropertyState.ReadOnly;
        }
        else if (propertyID == "Geometry.Vector")
        {
          ret = PropertyState.ReadOnly;
        }
      }
      GC.KeepAlive(this);
      return ret;
    }

    //================================================================================
    // 描画図形作成
    //================================================================================
    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
      // The local primitive shadows the field so display changes go to a clone. In comparison mode
      // a line-only primitive is cloned and drawn with both line and fill; in check mode it is
      // recoloured, and cloned only if not already cloned, so the stored entity is never changed
      // by drawing.
      DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
      if (drawEntity == null) { return null; }
      Primitive primitive = this.primitive;
      bool cloned = false;
      if (DrawingsComparison)
      {
        if (primitive.Paint == PaintFlags.Line)
        {
          cloned = true;
          primitive = primitive.Clone();
          primitive.Paint = PaintFlags.Both;
        }
      }
      if (CheckMode)
      {
        if (!cloned) { primitive = primitive.Clone(); }
        System.Drawing.Color c = GetDisplayCheckColor();
        primitive.SetPenColor(c);
      }
      primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
      GC.KeepAlive(this);
      return drawEntity;
    }

    //================================================================================
    // 探索ポイント作成(ビューポート表示中のみ)
    //================================================================================
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
      // Snap points are registered under the same names GetParameter accepts, which lets code such
      // as MeasureMove turn a snapped name back into a coordinate.
      SearchPoints sps = new SearchPoints();

      // 下面
      Math.Point p;
      p = CenterPointOfLower;
      sps.AddPoint("CenterPointOfLower", p, drawingSurface);
      p = RightPointOfLower;
      sps.AddPoint("RightPointOfLower", p, drawingSurface);
      p = LeftPointOfLower;
      sps.AddPoint("LeftPointOfLower", p, drawingSurface);
      p = TopPointOfLower;
      sps.AddPoint("TopPointOfLower", p, drawingSurface);
      p = BottomPointOfLower;
      sps.AddPoint("BottomPointOfLower", p, drawingSurface);
      p = RightTopPointOfLower;
      sps.AddPoint("RightTopPointOfLower", p, drawingSurface);
      p = LeftTopPointOfLower;
      sps.AddPoint("LeftTopPointOfLower", p, drawingSurface);
      p = LeftBottomPointOfLower;
      sps.AddPoint("LeftBottomPointOfLower", p, drawingSurface);
      p = RightBottomPointOfLower;
      sps.AddPoint("RightBottomPointOfLower", p, drawingSurface);

      // 上面
      p = CenterPointOfUpper;
      sps.AddPoint("CenterPointOfUpper", p, drawingSurface);
      p = RightPointOfUpper;
      sps.AddPoint("RightPointOfUpper", p, drawingSurface);
      p = LeftPointOfUpper;
      sps.AddPoint("LeftPointOfUpper", p, drawingSurface);
      p = TopPointOfUpper;
      sps.AddPoint("TopPointOfUpper", p, drawingSurface);
      p = BottomPointOfUpper;
      sps.AddPoint("BottomPointOfUpper", p, drawingSurface);
      p = RightTopPointOfUpper;
      sps.AddPoint("RightTopPointOfUpper", p, drawingSurface);
      p = LeftTopPointOfUpper;
      sps.AddPoint("LeftTopPointOfUpper", p, drawingSurface);
      p = LeftBottomPointOfUpper;
      sps.AddPoint("LeftBottomPointOfUpper", p, drawingSurface);
      p = RightBottomPointOfUpper;
      sps.AddPoint("RightBottomPointOfUpper", p, drawingSurface);

      // 楕円柱の中心
      p = CenterPoint;
      sps.AddPoint("CenterPoint", p, drawingSurface);

      // 外周線
      sps.AddOnLine("OnLineOfLower", primitive.ShapeOfLower, drawingSurface);
      ValleLia.Math.Ellipse ellipse = primitive.ShapeOfUpper;
      sps.AddOnLine("OnLineOfUpper", ellipse, drawingSurface);

      Math.Point vector = this.Vector;
      if (drawingSurface != null)
      {
        Math.Point normal = Normal;
        normal *= drawingSurface.TransformMatrix;
        vector = normal.Vertical();
        vector *= drawingSurface.TransformReverseMatrix;
      }
      // Two ridge lines are offered for snapping, at the angle the primitive reports for this
      // surface and 180 degrees beyond it, both passed through Revise360 and rounded. Each joins
      // the same-angle points of the lower and upper ellipse and is named by
      // PrmName.get_OnLineRidges(angle).
      double a1 = primitive.GetAngle1(drawingSurface);
      a1 = Angle.Revise360(a1);
      double a2 = Angle.Revise360(a1 + 180.0);
      a1 = Calc.Round(a1);
      a2 = Calc.Round(a2);
      Math.Point p2u = get_OnLineCircumOfUpper(a1);
      Math.Point p2d = get_OnLineCircumOfLower(a1);
      Math.Line line1 = new Math.Line(p2d, p2u);
      sps.AddOnLine(PrmName.get_OnLineRidges(a1), line1, drawingSurface);
      p2u = get_OnLineCircumOfUpper(a2);
      p2d = get_OnLineCircumOfLower(a2);
      Math.Line line2 = new Math.Line(p2d, p2u);
      sps.AddOnLine(PrmName.get_OnLineRidges(a2), line2, drawingSurface);

      GC.KeepAlive(this);
      return sps;
    }

    //================================================================================
    // トラッカー作成(コマンド実行中のみ)
    //================================================================================
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
      // Four radius trackers sit on the lower ellipse edges with outward directions YVector,
      // -YVector, -Vector and Vector and the matching radius; their names are the ones
      // ModifyRadiusOfCircle checks. Two axis trackers on the centers use +Normal and -Normal and
      // feed ModifyOnAxis, and the rotate and move trackers sit at BasePoint.
      Trackers trackers = new Trackers();

      Math.Point npoint = YVector;
      Math.Point p = Normal;
      Tracker tracker =
        CreateModifyRadiusOfCircleTracker(
          drawingSurface,
          "TopPointOfLower",
          TopPointOfLower,
          CenterPointOfLower,
          p,
          npoint,
          RadiusY,
          true, false);
      trackers.Add(tracker);

      npoint = YVector * -1.0;
      p = Normal;
      tracker =
        CreateModifyRadiusOfCircleTracker(
          drawingSurface,
          "BottomPointOfLower",
          BottomPointOfLower,
          CenterPointOfLower,
          p,
          npoint,
          RadiusY,
          true, false);
      trackers.Add(tracker);

      npoint = Vector * -1;
      p = Normal;
      tracker =
        CreateModifyRadiusOfCircleTracker(
          drawingSurface,
          "LeftPointOfLower",
          LeftPointOfLower,
          CenterPointOfLower,
          p,
          npoint,
          RadiusX,
          true, false);
      trackers.Add(tracker);

      npoint = Vector;
      p = Normal;
      tracker =
        CreateModifyRadiusOfCircleTracker(
          drawingSurface,
          "RightPointOfLower",
          RightPointOfLower,
          CenterPointOfLower,
          p,
          npoint,
          RadiusX,
          true, false);
      trackers.Add(tracker);

      p = Normal;
      Math.Point p2 = CenterPointOfUpper;
      Math.Point p3 = CenterPointOfUpper;
      // The current upper center is passed twice, as both tracker points, and the drag direction
      // is +Normal; the lower tracker below mirrors this with -Normal.
      tracker =
        CreateModifyOnAxisTracker(
          drawingSurface,
          "CenterPointOfUpper",
          p3,
          p2,
          p);
      trackers.Add(tracker);

      p = Normal * -1;
      p2 = CenterPointOfLower;
      p3 = CenterPointOfLower;
      tracker =
        CreateModifyOnAxisTracker(
          drawingSurface,
          "CenterPointOfLower",
          p3,
          p2,
          p);
      trackers.Add(tracker);

      npoint = Vector;
      p = Normal;
      p3 = BasePoint;
      tracker =
        CreateRotateTracker(
          drawingSurface,
          p3,
          GetRotateTrackerAngle(p, npoint, null));
      trackers.Add(tracker);

      p = BasePoint;
      tracker =
        CreateMoveTracker(
          drawingSurface,
          p);
      trackers.Add(tracker);

      GC.KeepAlive(this);
      return trackers;
    }

    //================================================================================
    // 隠線図形作成
    //================================================================================
    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
      // Returns null when the base class produces no hidden-line entity; otherwise the primitive
      // adds its own items.
      HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
      if (hiddenEntity == null) { return null; }
      primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
      GC.KeepAlive(this);
      return hiddenEntity;
    }

    //================================================================================
    // シェーディング図形作成
    //================================================================================
    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
      ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
      if (shadingEntity == null) { return null; }
      // Check mode recolours a clone through its CG color so the entity's stored color is
      // unchanged; otherwise the stored primitive itself is used.
      if (CheckMode)
      {
        Primitive primitive = this.primitive.Clone();
        System.Drawing.Color c = GetDisplayCheckColor();
        primitive.SetCGColor(c);
        primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
      }
      else
      {
        primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
      }
      GC.KeepAlive(this);
      return shadingEntity;
    }

    //================================================================================
    // GetBoundingBox
    //================================================================================
    public override Box GetBoundingBox()
    {
      // The box comes straight from the primitive, so it covers both faces and the side.
      Box ret = primitive.GetBoundingBox();
      GC.KeepAlive(this);
      return ret;
    }

    //================================================================================
    // IntersectsViewportClipBox
    //================================================================================
    public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
    {
      bool ret;
      // Only BasePoint is tested against the clip box, so which point decides depends on
      // ArrangeBaseID; with 1, for example, the upper center is tested.
      Math.Point point = BasePoint;
      ret = clipBox.Intersects(point);
      GC.KeepAlive(this);
      return ret;
    }

    //================================================================================
    // GetSleeveBoundingBox
    //================================================================================
    public override Box GetSleeveBoundingBox(Math.Point routeVector, Math.Point routePoint, bool isMaxBox)
    {
      // When the box normal is not parallel to the route, the box is turned so its Vector follows
      // the route: a point 10 units along the route from the box center is projected onto the
      // box's plane, and the unit direction from the center to that projection becomes the box
      // vector.
      Box box = primitive.GetBoundingBox();
      if (!box.Normal.IsParallel(routeVector))
      {
        Math.Point p;
        Math.Point p2;
        p = routeVector * 10.0;
        p2 = box.Center + p;
        p = Plane.Project(box.Center, box.Normal, p2) - box.Center;
        p2 = p.UnitVector();
        box.Vector = p2;
      }
      GC.KeepAlive(this);
      return box;
    }

    //================================================================================
    // IsNearShape
    //================================================================================
    public override bool IsNearShape(Entity entity)
    {
      // Only another EllipticCylinder can match. External entities are compared at their placed
      // position by moving a clone by ExternalBasePoint, leaving both stored primitives untouched;
      // shapes match within 0.001.
      EllipticCylinder entity2 = entity as EllipticCylinder;
      if (entity2 == null) { return false; }
      ValleLia.Primitives.EllipticCylinder thisPrimitive = this.primitive;
      ValleLia.Primitives.EllipticCylinder primitive = entity2.primitive;
      if (IsExternal)
      {
        thisPrimitive = (ValleLia.Primitives.EllipticCylinder)thisPrimitive.Clone();
        Math.Point vector = ExternalBasePoint;
        thisPrimitive.Move(vector);
      }
      if (entity2.IsExternal)
      {
        primitive = (ValleLia.Primitives.EllipticCylinder)primitive.Clone();
        Math.Point vector = entity2.ExternalBasePoint;
        primitive.Move(vector);
      }
      if (!thisPrimitive.IsNear(primitive, 0.001))
      {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }

    //================================================================================
    // GetInterferenceNormal
    //================================================================================
    public override Math.Point GetInterferenceNormal()
    {
      return Normal;
    }

    //================================================================================
    // GetInterferenceVector
    //================================================================================
    public override Math.Point GetInterferenceVector()
    {
      return Vector;
    }

    //================================================================================
    // 移動(IMove)
    //================================================================================
    public virtual void Move(MoveArg arg)
    {
      // Translates the primitive by the move vector; center, depth and radii keep their values
      // relative to each other.
      Backup();
      primitive.Move(arg.MoveVector);
      GC.KeepAlive(this);
    }

    //================================================================================
    // 回転(IRotate)
    //================================================================================
    public virtual void Rotate(RotateArg arg)
    {
      Backup();
      Math.Point v;
      // Moving by the negated base point, rotating and moving back rotates about arg.BasePoint
      // instead of the origin; Scale and Reverse use the same three steps.
      v = -arg.BasePoint; primitive.Move(v);
      primitive.Rotate(arg.RotateMatrix);
      primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }

    //================================================================================
    // スケール(IScale)
    //================================================================================
    public virtual void Scale(ScaleArg arg)
    {
      Backup();
      Math.Point v;
      v = -arg.BasePoint; primitive.Move(v);
      // Scales about arg.BasePoint by the move, scale, move-back sequence.
      primitive.Scale(arg.Scale);
      primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }

    //================================================================================
    // 反転(IReverse)
    //================================================================================
    public virtual void Reverse(ReverseArg arg)
    {
      Backup();
      Math.Point v;
      v = -arg.BasePoint; primitive.Move(v);
      // Reverses each selected axis about arg.BasePoint by the same move-around pattern.
      primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
      primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }

    //================================================================================
    // 複数図形作成(ICreatePrimitiveList)
    //================================================================================
    /// <summary>
    /// 測定移動: a measure along the normal changes the depth, one across it scales the base shape
    /// about the measure's base point (MeasureArg.AfterRate); any other direction is refused.
    /// </summary>
    public virtual bool MeasureMove(MeasureArg arg)
    {
        // Both names are resolved through GetParameter and parsed as points, so they must be names
        // that method knows, such as the snap names from CreateSearchPoints. Backup is taken only
        // after the MeasureArg helper accepts the change, so any refusal returns false without an
        // undo entry.
        if (arg.BasePointName == arg.MovePointName)
        {
            return false;
        }
        string s = null;
        if (!this.GetParameter(arg.BasePointName, ref s))
        {
            return false;
        }
        Math.Point basePoint = Math.Point.Parse(s);
        if (!this.GetParameter(arg.MovePointName, ref s))
        {
            return false;
        }
        Math.Point movePoint = Math.Point.Parse(s);
        // The lower ellipse and depth are worked on as local values and written back only on
        // success.
        Math.Ellipse shape = this.primitive.ShapeOfLower;
        double depth = this.primitive.Depth;
        switch (arg.GetAxisType(shape.Normal))
        {
            case MeasureArg.AxisTypes.AXIS_Z:
                if (!arg.MeasureMoveDepth(shape, ref depth, basePoint, movePoint, false))
                {
                    return false;
                }
                this.Backup();
                this.primitive.Depth = depth;
                break;
            case MeasureArg.AxisTypes.AXIS_X:
                if (!arg.MeasureMoveEllipse(ref shape, basePoint, movePoint))
                {
                    return false;
                }
                this.Backup();
                this.primitive.ShapeOfLower = shape;
                break;
            default:
                return false;
        }
        GC.KeepAlive(this);
        return true;
    }

    public virtual PrimitiveList CreatePrimitiveList()
    {
      // A clone is handed out, so changes to the returned list do not reach this entity.
      PrimitiveList list = new PrimitiveList();
      list.Add(primitive.Clone());
      GC.KeepAlive(this);
      return list;
    }

    //================================================================================
    // 軸上移動(IModifyOnAxis)
    //================================================================================
    public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
    {
      // Backup is taken even when the tracker name matches neither center, in which case nothing
      // else changes.
      Backup();
      if (arg.Name == "CenterPointOfUpper" ||
          arg.Name == "CenterPointOfLower")
      {
        if (!arg.basePointIsCenter)
        {
          // The drag is added to the depth. Dragging the lower center pulls the lower face back so
          // the upper face stays: depth 10 and drag 4 give depth 14 with the lower center moved 4
          // against Normal. A result of 0 becomes 0.01.
          double d = arg.Value;
          double depth = Depth + d;
          if (depth >= 0)
          {
            depth = System.Math.Max(depth, 0.01);
            if (arg.Name == "CenterPointOfLower")
            {
              Math.Point v3 = Normal * (Depth - depth);
              primitive.ShapeOfLower.Center += v3;
            }
            primitive.Depth = depth;
          }
          else
          {
            // A negative depth means the dragged face crossed the other one, so the solid is
            // flipped: its size is |depth|, at least 0.01. Dragging the lower center moves it onto
            // the old upper center; dragging the upper one moves the lower center back by the new
            // depth. Example: depth 10, upper drag -15, depth 5, lower center moves 5 against
            // Normal.
            depth = System.Math.Max(System.Math.Abs(depth), 0.01);
            if (arg.Name == "CenterPointOfLower")
            {
              Math.Point v3 = Normal * Depth;
              primitive.ShapeOfLower.Center += v3;
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
              Math.Point v3 = Normal * depth;
              primitive.ShapeOfLower.Center -= v3;
            }
            primitive.Depth = depth;
          }
        }
        else
        {
          // With the center as base both faces move, so the drag counts twice; shifting the lower
          // center by half the depth change keeps the midpoint fixed. Example: depth 10, value 3,
          // requested 16, lower center moves 3 against Normal and the upper face moves 3 forward.
          double d = arg.Value * 2.0;
          double depth = Calc.GetAboveMinimumValue(false, Depth, d);
          Math.Point v3;
          v3 = Normal * ((Depth - depth) * 0.5);
          primitive.ShapeOfLower.Center += v3;
          primitive.Depth = depth;
        }
      }
    }

    //================================================================================
    // 半径変更(IModifyRadiusOfCircle)
    //================================================================================
    public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
    {
      // Backup is taken even when the tracker name matches none of the four edge points.
      Backup();
      if (arg.Name == "TopPointOfLower" ||
          arg.Name == "BottomPointOfLower")
      {
        // With the opposite point as base, that edge must stay put, so the center shifts by the
        // radius change. Example: TopPointOfLower with RadiusY 5 dragged to 8 gives v =
        // YVector*(-3), the center moves 3 along YVector, and the bottom edge stays at its old
        // position.
        if (arg.IsBaseOppositePoint)
        {
          double r = Calc.RoundEntity(arg.Radius);
          Math.Point v;
          if (arg.Name == "TopPointOfLower")
          {
            v = YVector * (RadiusY - r);
            primitive.ShapeOfLower.Center -= v;
          }
          else
          {
            v = YVector * (RadiusY - r);
            primitive.ShapeOfLower.Center += v;
          }
          primitive.ShapeOfLower.YRadius = r;
        }
        else
        {
          // Without the opposite-point base the radius changes about the fixed center, so both
          // edges move.
          primitive.ShapeOfLower.YRadius = Calc.RoundEntity(arg.Radius);
        }
      }
      else if (arg.Name == "RightPointOfLower" ||
               arg.Name == "LeftPointOfLower")
      {
        // Same rule for the X radius: dragging RightPointOfLower keeps the left edge fixed and
        // dragging LeftPointOfLower keeps the right edge fixed.
        if (arg.IsBaseOppositePoint)
        {
          double r = Calc.RoundEntity(arg.Radius);
          Math.Point v;
          if (arg.Name == "RightPointOfLower")
          {
            v = Vector * (RadiusX - r);
            primitive.ShapeOfLower.Center -= v;
          }
          else
          {
            v = Vector * (RadiusX - r);
            primitive.ShapeOfLower.Center += v;
          }
          primitive.ShapeOfLower.XRadius = r;
        }
        else
        {
          primitive.ShapeOfLower.XRadius = Calc.RoundEntity(arg.Radius);
        }
      }
      GC.KeepAlive(this);
    }

    //================================================================================
    // 隠線切替(IPrimitiveHL_Flags)
    //================================================================================
    public virtual ushort PrimitiveHL_Flags
    {
      // Passes the primitive's hidden-line flags through; the setter takes a backup only when the
      // value changes.
      get
      {
        ushort ret = primitive.HL_Flags;
        GC.KeepAlive(this);
        return ret;
      }
      set
      {
        if (PrimitiveHL_Flags != value)
        {
          Backup();
          primitive.HL_Flags = value;
        }
        GC.KeepAlive(this);
      }
    }

    //================================================================================
    // シェーディング透過方法(IShadingAlphaType)
    //================================================================================
    public virtual ShadingSettings.AlphaTypes ShadingAlphaType
    {
      // Passes the primitive's transparency mode through, with Backup only on a real change.
      get
      {
        ShadingSettings.AlphaTypes ret = primitive.ShadingAlphaType;
        GC.KeepAlive(this);
        return ret;
      }
      set
      {
        if (primitive.ShadingAlphaType != value)
        {
          Backup();
          primitive.ShadingAlphaType = value;
        }
        GC.KeepAlive(this);
      }
    }

    //================================================================================
    // ドラッグで図形を変形する(IStretch)
    //================================================================================
    public virtual void Stretch(StretchArg arg)
    {
      // Stretching runs in three steps: the eight edge points are tested against the selection
      // range, the flags become stretch types, and the types are applied. Backup is taken only
      // when at least one type applies, so a selection that covers the whole solid or no matching
      // edges leaves no undo entry.
      Viewport viewport = arg.DrawingSurface as Viewport;
      PointArray solid = GetEllipticCylinderEdgePoints(viewport);
      bool[] insideFlags = arg.SelectRange.GetIndexOfInsideEdgePoints(solid);
      Int32Collection stretchTypes = GetStretchType(viewport, insideFlags);
      if (stretchTypes.Count > 0)
      {
        Backup();
        EllipticCylinderStretch(arg, solid, stretchTypes);
      }
    }
	}
}
