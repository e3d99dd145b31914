/*
 * Builds geometry and drawing primitives for facility entities. It trims a line or an arc against
 * a circle in that circle's own plane, and draws section marks inside a circle or a rectangle. It
 * also copies the entity's hatching onto luminaire primitives, finds where lines cross the
 * entity's bounding box, and measures bounding boxes with some parts left out. Finally it adds or
 * moves a speaker's range circle. The view-dependent methods bring screen X and Z into world space
 * through the drawing surface's TransformReverseMatrix, so the results follow the current view.
 * Both cross-point methods take their box from GetBoundingBoxByEnableSprinklerWaterCircle, which
 * clears a valve's per-viewport flag around GetBoundingBox and then restores it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Circle = ValleLia.Math.Circle;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity,
		IMove, IRotate, IScale, IReverse, IDeleteRange,
		IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,
		IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
    /// <summary>
    /// 円とその円の中心を通る法線ベクトルで表現される円弧を交差する線分を円弧側からカットして、円弧外側の円の接線と交差する線分にします。
    /// </summary>
    /// <param name="radius">円の半径</param>
    /// <param name="center">円と円弧の中心点</param>
    /// <param name="normal">円と円弧の中心を通る法線ベクトル</param>
    protected void TrimLineforCircle( double radius, Point center, Point normal, ref Point lineS, ref Point lineE )
	{
      // offsetLine keeps the segment in world coordinates, because line is rotated in place below;
      // the parameter t found on the rotated copy is applied to this one.
      Line offsetLine = new Line( lineS, lineE );
      Line line = new Line( lineS, lineE );
      Circle circle = new Circle();
      circle.Center = center;
      Point v = normal.Vertical();
      circle.Vector = v;
      circle.Normal = normal;
      circle.Radius = radius;
      // Rotating the circle and the line by the same matrix lays the circle's plane on XY, which
      // the XY-only crossing and distance calls below rely on.
      Matrix m = Matrix.ToPlane( circle.Normal, circle.Vector );
      circle.Rotate( m );
      line.Rotate( m );

      PointArray pts = circle.GetCrossPointXY( line.S, line.E );
      if( pts != null && 0 < pts.Count )
      {
        // Only the first crossing that lies on the segment is used; when none does, index ends at
        // pts.Count and both endpoints stay as they are.
        int index;
        for( index = 0; index < pts.Count; index++ )
        {
          Point v2 = pts[index];
          if( line.IsOnLineXY( v2 ) )
            break;
        }

        if( index < pts.Count )
        {
          Point cp = pts[index];
          // Rotation keeps the interpolation parameter, so lerping the world segment by t gives
          // the crossing in world coordinates.
          double t = line.GetProjectInterpolaterXY( cp );
          Point lerpPoint = offsetLine.Lerp( t );
          double lineSDis = circle.Center.DistanceXY( line.S );
          double lineEDis = circle.Center.DistanceXY( line.E );
          double circleRadius = circle.Radius;

          // Only the endpoint inside the circle is replaced, and only when the other endpoint is
          // outside; if both are inside or both outside, nothing changes. Example: radius 10 at
          // the origin with segment (5,0)-(20,0) gives distances 5 and 20, so lineS moves to the
          // crossing (10,0).
          if( lineSDis < circleRadius && lineEDis > circleRadius )
          {
            lineS = lerpPoint;
          }
          else  if( lineEDis < circleRadius && lineSDis > circleRadius )
          {
            lineE = lerpPoint;
          }
          GC.KeepAlive( this );
        }
      }
      return;
		}

    /// <summary>
    /// 円とその円の中心を通る法線ベクトルで表現される円弧を交差する円を円弧側からカットして、円弧外側の円の接線と交差する円にします。
    /// </summary>
    /// <param name="arc">円弧</param>
    /// <param name="center">円と円弧の中心点</param>
    /// <param name="normal">円と円弧の中心を通る法線ベクトル</param>
    protected void TrimArcforCircle( Arc arc, Point center, Point normal, ref double startAngle, ref double sweepAngle )
    {
      // The outputs start as the arc's own angles and stay that way unless exactly two crossings
      // are found.
      startAngle = arc.StartAngle;
      sweepAngle = arc.SweepAngle;

      // The arc is rotated into its own plane. arcCircle copies the rotated arc, and trimCircle,
      // which has the same radius, gets the same rotation, so all angles below are in that local
      // frame.
      Matrix m = Matrix.ToPlane( arc.Normal, arc.Vector );
      arc.Rotate( m );

      Circle arcCircle = new Circle();
      arcCircle.Center = arc.Center;
      arcCircle.Vector = arc.Vector;
      arcCircle.Normal = arc.Normal;
      arcCircle.Radius = arc.Radius;
      Circle trimCircle = new Circle();
      trimCircle.Center = center;
      Point v = normal.Vertical();
      trimCircle.Vector = v;
      trimCircle.Normal = normal;
      trimCircle.Radius = arc.Radius;
      trimCircle.Rotate( m );

      PointArray p1 = arcCircle.Divide();
      PointArray p2 = trimCircle.Divide();

      // Each point of trimCircle is projected along Z onto the plane through the arc circle's
      // center, which flattens it into the arc's XY plane before the crossing test.
      for( int index = 0; index < p2.Count; index++ )
      {
        Point center2 = p2[index];
        Point v0 = Point.ZVector;
        Point po = Plane.Project( arcCircle.Center, v0, center2 );//最近接
        p2[index] = po;
      }

      // Crossings use a tolerance of 0.001; any count other than two leaves the angles from the
      // arc.
      PointArray pts = p1.GetCrossPointXY( false, p2, true, 0.001 );
      if( pts != null && pts.Count == 2 )
      {
        Point p = pts[0];
        double ang1 = arc.GetAngle( p );
        ang1 = Angle.Revise360( ang1 );

        Point p3 = pts[1];
        double ang2 = arc.GetAngle( p3 );
        ang2 = Angle.Revise360( ang2 );

        double d;
        if (ang2 > ang1)
        {
          d = ang2 - ang1;
        }
        else
        {
          d = ang1 - ang2;
        }

        // The larger of d and 360 - d becomes the sweep, and start plus half the sweep is 180 in
        // both branches, so the kept arc is centered on 180 degrees. Example: crossings at 60 and
        // 300 give d = 240, sweep 240 and start 60; crossings at 10 and 110 give d = 100, sweep
        // 260 and start 50.
        if (d > 180.0)
        {
          sweepAngle = d;
          startAngle = ((360.0 - d) * 0.5);
        }
        else
        {
          sweepAngle = 360.0 - d;
          startAngle = (d * 0.5);
        }
      }
      GC.KeepAlive(this);
      return;
    }

    public virtual Primitives.Primitives GetPrimitivesHiddenEntity( IDrawingSurface drawingSurface )
    {
      // The base returns null, so callers must accept null.
      return null;
    }

    /// <summary>
    /// 器具のハッチング情報を格納します
    /// </summary>
    protected void GetLuminaireHatching( Primitives.Primitives primitives)
    {
      // Each Luminaire primitive takes the entity's hatch style, pitch and width. It is skipped
      // when ID is 0 or when its circle or rect style is already Transparent.
      foreach (Primitive value in primitives.Values)
      {
        Luminaire l = value as Luminaire;
        if (l == null || ID == 0 ||
            l.CircleStyle == Luminaire.CircleHatchStyles.Transparent ||
            l.RectStyle == Luminaire.RectHatchStyles.Transparent)
          continue;
        
        // 元々の値が透過モードで、円もしくは矩形について行うようなのでそう設定する。
        value.SetHatchStyle(HatchStyle);
        value.SetHatchPitch(HatchPitch);
        value.SetHatchWidth(HatchWidth);

        // A nonzero hatch style turns the Circle and Rect styles Transparent, so a luminaire
        // handled once is skipped by the check above on a later pass.
        if (HatchStyle != 0)
        {
          if (l.CircleStyle == Luminaire.CircleHatchStyles.Circle)
            l.CircleStyle = Luminaire.CircleHatchStyles.Transparent;
          if (l.RectStyle == Luminaire.RectHatchStyles.Rect)
            l.RectStyle = Luminaire.RectHatchStyles.Transparent;
        }
      }
    }

    public Primitives.Primitives GetPrimitivesSectionMark(int type, double radius, Point center, IDrawingSurface drawingSurface)
    {      

      // Out-of-range types return null; type 0 returns an empty collection.
      if (type < 0 || 4 < type)
        return null;

      Primitives.Primitives prims = new Primitives.Primitives();
      Matrix tm2v = drawingSurface.TransformReverseMatrix;
      // The diagonals are screen X turned 45 and 135 degrees about the viewing direction, so the
      // mark keeps the same on-screen slant in any view.
      Point xVector = Point.XVector * tm2v;

      Matrix tm2v2 = drawingSurface.TransformReverseMatrix;
      Point zVector = Point.ZVector * tm2v2;

      Point unitVector1 = xVector;
      Point unitVector2 = xVector;

      unitVector1.RotateV( zVector, 45 );
      unitVector2.RotateV( zVector, 135 );

      switch (type)
      {
        case 0:
          break;
        case 1:
          {
            // Type 1 draws both diagonals across the full diameter, making an X.
            string key = "line2";
            Point p = unitVector2 * radius;
            prims.Add( key, GetPrimitiveLine( center - p, center + p ) );

            key = "line1";
            p = unitVector1 * radius;
            prims.Add( key, GetPrimitiveLine( center - p, center + p ) );

            break;
          }
        case 2:
          {
            string key = "line1";
            Point p = unitVector1 * radius;
            prims.Add( key, GetPrimitiveLine( center - p, center + p ) );

            break;
          }
        case 3:
          {
            // Type 3 draws the full 45-degree diagonal plus half of the 135-degree one, from the
            // center to center - p.
            string key = "line1";
            Point p = unitVector1 * radius;
            prims.Add( key, GetPrimitiveLine( center - p, center + p ) );

            key = "line2";
            p = unitVector2 * radius;
            prims.Add( key, GetPrimitiveLine( center, center - p ) );

            break;
          }
        case 4:
          {
            // Type 4 draws two lines parallel to the 45-degree diagonal, offset by defaultXing to
            // either side. The 0.5 gap is divided by the transform scale, and it is used as is
            // when the scale is 0.
            double defaultXing = 0.5;
            if (drawingSurface.TransformScale != 0)
            {
              defaultXing = (0.5) / drawingSurface.TransformScale;
            }
            // a is the half-chord at that offset, so the line ends land on the circle; radius 5
            // and offset 0.5 give a = sqrt(24.75), about 4.975.
            double a = System.Math.Sqrt((radius * radius) - (defaultXing * defaultXing));

            string key = "line1";
            Point p = unitVector1 * a;
            Point q = unitVector2 * defaultXing;
            prims.Add( key, GetPrimitiveLine( center - p + q, center + p + q ) );

            key = "line2";
            p = unitVector1 * a;
            q = unitVector2 * defaultXing;
            prims.Add( key, GetPrimitiveLine( center - p - q, center + p - q ) );

            break;
          }
        default:
          break;
      }

      // Every line gets the same visibility and hidden-line flags, as in the rectangle overload.
      foreach (Primitive prim in prims.Values)
      {
        prim.NoneShowPart = false;
        prim.NoneHidePart = true;
        prim.HideShowPart = false;
        prim.HL_NoneHiddenLine = true;
        prim.HL_NoneHideMesh = false;
        prim.HL_NoneGapHideMesh = false;
        prim.HL_NoneCrossLineMesh = false;
        prim.HL_NoneHideMeshInEntity = true;
        prim.HL_NoneCrossLineMeshInEntity = true;
        prim.HL_NotHiddenInEntity = true;
      }

      GC.KeepAlive( this );
      return prims;

    }

    public Primitives.Primitives GetPrimitivesSectionMark( int type, double width, double height, Point center, Point normal, Point yVector, IDrawingSurface drawingSurface )
    {
      if (type < 0 || 4 < type)
        return null;

      Point viewDirect = Point.ZVector;
      Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
      viewDirect = viewDirect * reverseMatrix;
      viewDirect = viewDirect.UnitVector();

      // The rectangle lies in the plane of normal and yVector, and their cross product is that
      // plane's normal.
      Point plateCutNormalUnitVector = Point.Cross(normal, yVector);
      double angleToPlateCutNormal = Calc.Round(Point.Angle(plateCutNormalUnitVector.UnitVector(), viewDirect));
      // The mark is drawn only when the plane normal is within 75 degrees of the view direction or
      // its reverse. Between 75 and 105 degrees the rectangle is seen nearly edge-on and null is
      // returned; for example, 0 degrees is drawn and 90 degrees is not.
      if (0 <= angleToPlateCutNormal && angleToPlateCutNormal <= 75 || 
          105 <= angleToPlateCutNormal && angleToPlateCutNormal <= 180)
      {
        // 断面図記を描画する場合
        Primitives.Primitives prims = new Primitives.Primitives();
        // q runs along from over half of h, and p runs along to over half of w. By default, from
        // is -yVector paired with width, and to is normal paired with height.
        double h = width, w = height;
        Matrix tmr2v = drawingSurface.TransformReverseMatrix;
        Point from = -yVector;
        Point to = normal;
        // The angle between screen X and -yVector picks the axes, their signs and whether width
        // and height swap, so the diagonals follow the rectangle's on-screen turn. Outside the
        // three ranges the defaults stand.
        double angleX = Angle.Revise(Point.Angle(Point.XVector * tmr2v, -yVector));
        if (angleX > 45 && angleX <= 135)
        {
          Matrix tm2v = drawingSurface.TransformMatrix;
          // In the 45 to 135 range, the sign of -yVector's screen Y chooses between (-normal,
          // -yVector) and (normal, yVector).
          if ((from * tm2v).Y < 0)
          {
            from = -normal;
            to = -yVector;
          }
          else
          {
            from = normal;
            to = yVector;
          }
          h = height;
          w = width;
        }
        else if (angleX > 135 && angleX <= 225)
        {
          from *= -1;
          to *= -1;
        }
        else if (angleX > 225 && angleX <= 315)
        {
          from = -normal;
          to = -yVector;
          h = height;
          w = width;
        }

        switch (type)
        {
          case 0:
            break;
          case 1:
            {
              // Type 1 joins both pairs of opposite corners.
              string key = "line2";
              Point p = to * w * 0.5;
              Point q = from * h * 0.5;
              prims.Add( key, GetPrimitiveLine( center - q - p, center + q + p ) );

              key = "line1";
              p = to * w * 0.5;
              q = from * h * 0.5;
              prims.Add( key, GetPrimitiveLine( center - q + p, center + q - p ) );
              break;
            }
          case 2:
            {
              string key = "line1";
              Point p = to * w * 0.5;
              Point q = from * h * 0.5;
              prims.Add( key, GetPrimitiveLine( center - q + p, center + q - p ) );
              break;
            }
          case 3:
            {
              // Types 2 and 3 share the diagonal from center - q + p to center + q - p; type 3
              // adds the half-diagonal from the center to the corner center + q + p.
              string key = "line1";
              Point p = to * w * 0.5;
              Point q = from * h * 0.5;
              prims.Add( key, GetPrimitiveLine( center - q + p, center + q - p ) );

              key = "line2";
              p = to * w * 0.5;
              q = from * h * 0.5;
              prims.Add( key, GetPrimitiveLine( center, center + q + p ) );

              break;
            }
          case 4:
            {
              double defaultXing = 0.5;
              if (drawingSurface.TransformScale != 0)
              {
                defaultXing = (0.5) / drawingSurface.TransformScale;
              }

              // A near-zero side yields no lines and avoids dividing by zero below.
              if (Calc.IsNearZero(h) || Calc.IsNearZero(w))
                break;
              // dx and dy are how far each line's ends move along to and along from so that the
              // line sits defaultXing away from the diagonal. Example: a 4 by 4 rectangle at scale
              // 1 gives 45 degrees and dx = dy = 0.5 / 0.7071, about 0.707.
              double angle = System.Math.Atan2( w, h );
              double dy = defaultXing / System.Math.Sin( angle );
              double dx = defaultXing / System.Math.Cos( angle );

              // A shift longer than its side would push the ends off the rectangle, so no lines
              // are drawn.
              if (dy > h || dx > w)
                break;

              string key = "line1";
              Point p = to * w * 0.5;
              Point q = from * h * 0.5;
              Point r = to * dx;
              Point s = from * dy;
              // line1 runs from the -q edge to the -p edge, and line2 from the +p edge to the +q
              // edge, so the two lines sit on opposite sides of the diagonal.
              prims.Add( key, GetPrimitiveLine( center - q + p - r, center + q - p - s ) );

              key = "line2";
              p = to * w * 0.5;
              q = from * h * 0.5;
              r = to * dx;
              s = from * dy;
              prims.Add( key, GetPrimitiveLine( center - q + p + s, center + q - p + r ) );

              break;
            }
          default:
            break;
        }

        foreach (Primitive prim in prims.Values)
        {
          prim.NoneShowPart = false;
          prim.NoneHidePart = true;
          prim.HideShowPart = false;
          prim.HL_NoneHiddenLine = true;
          prim.HL_NoneHideMesh = false;
          prim.HL_NoneGapHideMesh = false;
          prim.HL_NoneCrossLineMesh = false;
          prim.HL_NoneHideMeshInEntity = true;
          prim.HL_NoneCrossLineMeshInEntity = true;
          prim.HL_NotHiddenInEntity = true;
        }
        GC.KeepAlive( this );
        return prims;
      }

      GC.KeepAlive( this );
      return null;
    }
    public int GetSectionMarkType()
    {
      Purpose purpose = GetPurpose();
      // An entity without a purpose falls back to type 1.
      if (purpose == null)
        return 1;
      int type = purpose.SectionMarkType;
      GC.KeepAlive( this );
      return type;
    }

    /// <summary>
    /// バウンディングボックスと指定された線分の交点を求めます
    /// </summary>
    /// <param name="drawingSurface">ビューポート</param>
    /// <param name="point">線分の端点</param>
    /// <returns>交点</returns>
    public PointArray GetCrossPointsByBoundingBox(IDrawingSurface drawingSurface, Point point)
    {
      Box box = GetBoundingBoxByEnableSprinklerWaterCircle( drawingSurface );
      Matrix rt2v = drawingSurface.TransformReverseMatrix;
      // The line through point runs along the viewing direction, so the crossings are where that
      // sight line meets the box.
      Point wDirect = Point.ZVector * rt2v;
      PointArray pts =  box.GetCrossPoints( point, wDirect );
      GC.KeepAlive( this );
      return pts;
    }

    /// <summary>
    /// バウンディングボックスと指定された直線の交点のうち最も接近している交点を求めます
    /// 交点がない場合は渡された点を返します
    /// </summary>
    /// <param name="drawingSurface">ビューポート</param>
    /// <param name="point">直線上の点</param>
    /// <param name="vector">方向ベクトル</param>
    /// <returns>交点</returns>
    public Point GetCrossPointByXYBoundingBox(IDrawingSurface drawingSurface, Point point, Point vector)
    {
      bool retCrossPoint = false;
      return GetCrossPointByXYBoundingBox( drawingSurface, point, vector, ref retCrossPoint);
    }    

    /// <summary>
    /// バウンディングボックスと指定された直線の交点のうち最も接近している交点を求めます
    /// 交点がない場合は渡された点を返します
    /// </summary>
    /// <param name="drawingSurface">ビューポート</param>
    /// <param name="point">直線上の点</param>
    /// <param name="vector">方向ベクトル</param>
    /// <param name="retCrossPoint">trueが返れば交点が考慮されます．</param>
    /// <returns>交点</returns>
    public Point GetCrossPointByXYBoundingBox(IDrawingSurface drawingSurface, Point point, Point vector, ref bool retCrossPoint)
    {
      retCrossPoint = false;
      Matrix rt2v = drawingSurface.TransformReverseMatrix;
      Point wDirect = Point.ZVector * rt2v;

      // A vector parallel to the view direction has no on-screen direction, so point is returned
      // with retCrossPoint false.
      if (wDirect.IsParallel( vector ))
      {
        GC.KeepAlive( this );
        return point;
      }

      Box box = GetBoundingBoxByEnableSprinklerWaterCircle( drawingSurface );
      Point boxMedian = box.Median;
      Point parallel = point + wDirect;
      // point and intersection both lie on the sight line, so the shift slides the box along the
      // view direction until its median is at point's depth; the line along vector then meets the
      // box as it appears on screen.
      Point intersection = Line.Project( point, parallel, boxMedian );
      Point shift = point - intersection;
      box.Center = box.Center + shift;

      Point retPoint;

      PointArray pts = box.GetCrossPoints( point, vector );
      if (pts != null)
      {
        // A single crossing is returned as is.
        if (pts.Count == 1)
        {
          retCrossPoint = true;
          retPoint = pts[0];
          GC.KeepAlive( this );
          return retPoint;
        }
        else if (pts.Count == 2)
        {
          retCrossPoint = true;
          Point secondPt = pts[1];
          // With two crossings, v1 points from the second to the first, and a positive component
          // of v1 along vector picks the first, so the crossing farther along vector wins.
          // Example: vector (1,0,0) with crossings (2,0,0) and (-2,0,0) gives v1 = (4,0,0) and
          // returns (2,0,0).
          Point v1 = pts[0] - secondPt;

          if (v1.ComponentsOfVector( vector ) > 0)
          {
            retPoint = pts[0];
            GC.KeepAlive( this );
            return retPoint;
          }
          else
          {
            retPoint = pts[1];
            GC.KeepAlive( this );
            return retPoint;
          }
        }
      }
      GC.KeepAlive( this );

      // With no crossings, or more than two, point is returned and retCrossPoint stays false.
      return point;
    }

    public Box GetBoundingBoxByEnableSprinklerWaterCircle(IDrawingSurface drawingSurface)
    {
      Valve val = this as Valve;
      bool wasCircleShown = false;

      // Only a Valve whose IsPipe_Sprinkler is true has its flag for the base viewport checked; a
      // set flag is cleared so that GetBoundingBox measures without it.
      if (val != null && val.IsPipe_Sprinkler())
      {
        wasCircleShown = val[drawingSurface.BaseViewportID];
        if (wasCircleShown)
        {
          val[drawingSurface.BaseViewportID] = false;
        }
      }
      Box res = GetBoundingBox(drawingSurface);
      // The flag is restored only if it was cleared here.
      if (wasCircleShown)
      {
        val[drawingSurface.BaseViewportID] = true;
      }

      GC.KeepAlive(this);
      return res;
    }

    public Box GetBoundingBoxByEnableEmergencyLightingCircle(IDrawingSurface drawingSurface, bool containsSubscript)
    {
      Box box = default(Box);
      box.Normal = base.Normal;
      box.Vector = base.Vector;
      // The first measured primitive moves the center, so BasePoint remains the center only when
      // nothing is measured.
      box.Center = this.BasePoint;
      Primitives.Primitives prims = this.GetPrimitives(drawingSurface);
      if (prims != null)
      {
        // Matching keys are gathered first and removed afterwards, so the collection isn't changed
        // while its keys are enumerated.
        List<string> removeKeys = new List<string>();
        foreach (string key in prims.Keys)
        {
          if (key.StartsWith("EmergencyLightingEllipse"))
          {
            removeKeys.Add(key);
          }
        }
        foreach (string key in removeKeys)
        {
          prims.Remove(key);
        }
        bool first = true;
        foreach (string key in prims.Keys)
        {
          Primitive primitive = prims[key];
          // A Text primitive counts only when containsSubscript is true or its key starts with
          // NotSubScriptText; every other primitive counts.
          if (containsSubscript || !typeof(Primitives.Text).IsInstanceOfType(primitive) || key.StartsWith("NotSubScriptText"))
          {
            Point vector = this.Vector;
            Point normal = this.Normal;
            Box boundingBox = primitive.GetBoundingBox(normal, vector);
            if (first)
            {
              box.Center = boundingBox.Center;
              first = false;
            }
            // All eight corners of each primitive's box, taken in the entity's Normal and Vector
            // frame, widen the result.
            for (int index = 0; index < 8; index++)
            {
              Point edge = boundingBox.get_Edge(index);
              box.ExpandArea(edge);
            }
          }
        }
      }

      GC.KeepAlive(this);
      return box;
    }

    public Box GetBoundingBoxByEnableEmergencyLightingCircle(IDrawingSurface drawingSurface)
    {
      return this.GetBoundingBoxByEnableEmergencyLightingCircle(drawingSurface, true);
    }

    /// <summary>
    /// 放送エリア円のプリミティブをセットします
    /// </summary>
    public void SetSpeakerRangeCirclePrimitives(Primitives.Primitives prims, IDrawingSurface drawingSurface)
    {
      // Nothing is added unless the entity is a speaker, the circle is shown in this base
      // viewport, speakerSetting exists and it yields a circle at BasePoint.
      if (!IsSpeaker())
        return;

      if (!get_ShowSpeakerRangeCircle(drawingSurface.BaseViewportID))
        return;
      if (speakerSetting == null)
        return;
      Circle speakerRangeCircle = new Circle();
      if( speakerSetting.TryGetShape( BasePoint, ref speakerRangeCircle ) == false)
        return;

      Primitives.Circle speakerRangeCirclePrimitive = new Primitives.Circle();
      speakerRangeCirclePrimitive.Shape = speakerRangeCircle;
      speakerRangeCirclePrimitive.PenColor = SpeakerRangeCircleColor;
      speakerRangeCirclePrimitive.PenWidth = SpeakerRangeCircleWidth;
      speakerRangeCirclePrimitive.PenPattern = SpeakerRangeCirclePattern;
      speakerRangeCirclePrimitive.Paint = this.SpeakerRangeCirclePaint;
      speakerRangeCirclePrimitive.HL_NoneHideMesh = true;
      speakerRangeCirclePrimitive.HL_NoneGapHideMesh = true;
      speakerRangeCirclePrimitive.HL_NoneCrossLineMesh = true;
      speakerRangeCirclePrimitive.HL_NoneHideMeshInEntity = true;
      speakerRangeCirclePrimitive.HL_NoneCrossLineMeshInEntity = true;
      prims.Add( "SpeakerRangeCircle", speakerRangeCirclePrimitive );
    }

    
    /// <summary>
    /// 放送範囲円の距離測定の処理を行います
    /// </summary>
    public bool SpeakerMeasureMove(MeasureArg arg)
    {
      // Every check and parameter lookup returns false before anything changes; identical point
      // names also return false.
      if (arg.BasePointName == arg.MovePointName)
        return false;
      if (!IsSpeaker())
        return false;
      if (speakerSetting == null)
        return false;
      Circle speakerRangeCircle = new Circle();
      if (speakerSetting.TryGetShape( this.BasePoint, ref speakerRangeCircle )== false)
        return false;

      string s = null;
      // The old and new positions come from the named parameters as text; s is reused for both
      // lookups.
      if (GetParameter( arg.BasePointName, ref s ) == false)
        return false;
      Point basePntOld = Point.Parse( s );

      if (GetParameter( arg.MovePointName, ref s ) == false)
        return false;
      Point basePntNew = Point.Parse( s );

      if (arg.MeasureMoveCircle( ref speakerRangeCircle, basePntOld, basePntNew ) == false)
        return false;

      // Backup runs only after MeasureMoveCircle succeeds, and before BasePoint and the radius
      // take the new circle's values.
      Backup();

      this.BasePoint = speakerRangeCircle.Center;
      this.SpeakerRangeCircleRadius = speakerRangeCircle.Radius;

      return true;
    }


    private void ExpandCubeArea( ref Primitives.Cube cube, Point point)
    {
      // A null cube becomes a zero-size box at point, with the entity's pens, color and
      // orientation.
      if (cube == null)
      {
        cube = new Primitives.Cube();
        cube.PenColor = this.PenColor;
        cube.PenWidth = SinglePenWidth;
        cube.PenPattern = SinglePenPattern;
        cube.CGColor = this.CGColor;
        cube.ShapeOfLower.Center = point;
        cube.ShapeOfLower.Width = 0;
        cube.ShapeOfLower.Height = 0;
        cube.ShapeOfLower.Normal = Normal;
        cube.ShapeOfLower.Vector = Vector;
        cube.Depth = 0;
      }
      else
      {
        // The point is taken relative to the lower face's center and turned into the cube's frame:
        // X along Vector, Y along YVector, Z along Normal.
        Point v = point - cube.ShapeOfLower.Center;

        Matrix m = Matrix.ToPlane( cube.ShapeOfLower.Normal, cube.ShapeOfLower.Vector );
        v = v * m;

        double length = cube.ShapeOfLower.Width;
        double w = length * 0.5;
        double x = v.X;

        // A side grows only by the overshoot, and the center moves half of it, so the opposite
        // edge stays fixed. Example: width 4 and x = 5 give d = 3, width 7 and a 1.5 shift,
        // spanning -2 to 5; x = -5 gives d = -3 and a -1.5 shift.
        if (w < x)
        {
          double d = x - w;
          cube.ShapeOfLower.Width = (length + d);
          Point shift = cube.ShapeOfLower.Vector * d * 0.5;
          cube.ShapeOfLower.Center += shift;
        }
        else if ((-length * 0.5) > x)
        {
          double d = x + w;
          cube.ShapeOfLower.Width = (length - d);
          Point shift = cube.ShapeOfLower.Vector * d * 0.5;
          cube.ShapeOfLower.Center += shift;
        }

        length = cube.ShapeOfLower.Height;
        w = length * 0.5;
        double y = v.Y;

        if (w < y)
        {
          double d = y - w;
          cube.ShapeOfLower.Height = (length + d);
          Point shift = cube.ShapeOfLower.YVector * d * 0.5;
          cube.ShapeOfLower.Center += shift;
        }
        else if ((-length * 0.5) > y)
        {
          double d = y + w;
          cube.ShapeOfLower.Height = (length - d);
          Point shift = cube.ShapeOfLower.YVector * d * 0.5;
          cube.ShapeOfLower.Center += shift;
        }

        // A z above the depth becomes the new depth. A negative z adds -z to the depth and lowers
        // the face by that amount along Normal; depth 3 and z = -2 give depth 5, and the top stays
        // where it was.
        length = cube.Depth;
        double z = v.Z;

        if (z > length)
        {
          cube.Depth = (z);
        }
        else if (z < 0)
        {
          double d = z;
          cube.Depth = (length - d);
          Point shift = cube.ShapeOfLower.Normal * d;
          cube.ShapeOfLower.Center += shift;
        }
      }
      GC.KeepAlive( this );
      return;
    }
  }
}
