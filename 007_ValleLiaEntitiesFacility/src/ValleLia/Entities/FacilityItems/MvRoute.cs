/*
 * Models a straight route segment from lowerPoint to upperPoint. It keeps a unit direction vector
 * and a normal, and both ends share that normal; the upper-end vector is the negated vector. The
 * Set overloads, EdgeMove and AdjustHeight rebuild vector and normal through GetVector and
 * GetNormal, while Move, Rotate, Scale and Reverse transform the fields in place. Hit tests
 * project points onto the line through lowerPoint along vector, in model space or after a paper
 * matrix. Read and Write persist the four points and the shape type under key suffixes.
 */
namespace ValleLia.Entities.FacilityItems
{
  using System;
  using System.Collections.Generic;
  using ValleLia.Databases;
  using ValleLia.Math;
  using ValleLia.Tools;

  [Serializable]
  public class MvRoute : Movement
  {
    private Point normal;
    /// <summary>
    /// Whenever the endpoints differ, GetVector sets this to the unit vector from lowerPoint toward
    /// upperPoint.
    /// </summary>
    private Point vector;
    private Point lowerPoint;
    private Point upperPoint;
    private string shapeType = null;

    /// <summary>
    /// An unset or empty type is reported as "S(T)"; IsShapeFlexible compares against "S(F)".
    /// </summary>
    public override string ShapeType
    {
      get
      {
        if (string.IsNullOrEmpty(this.shapeType))
        {
          GC.KeepAlive(this);
          return "S(T)";
        }

        return this.shapeType;
      }
    }

    public override Point Normal
    {
      get
      {
        return this.normal;
      }
    }

    public override Point Vector
    {
      get
      {
        return this.vector;
      }
    }

    public override Point YVector
    {
      get
      {
        Point result = Point.Cross(this.normal, this.vector);
        GC.KeepAlive(this);
        return result;
      }
    }

    public override Point UpperNormal
    {
      get
      {
        return this.normal;
      }

      set
      {
        this.normal = value;
      }
    }

    /// <summary>
    /// The upper end faces back along the segment, so it reports and stores the negation of vector.
    /// </summary>
    public override Point UpperVector
    {
      get
      {
        Point result = -this.vector;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        Point reverse = -value;

        if (this.vector == reverse)
        {
          GC.KeepAlive(this);
        }
        else
        {
          Point vector = -value;
          this.vector = vector;
          GC.KeepAlive(this);
        }
      }
    }

    public override Point LowerNormal
    {
      get
      {
        return this.normal;
      }

      set
      {
        this.normal = value;
      }
    }

    public override Point LowerVector
    {
      get
      {
        return this.vector;
      }

      set
      {
        if (this.vector == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.vector = value;
        }
      }
    }

    /// <summary>
    /// When CanTilt accepts the current Grade, the result is the unit horizontal heading; otherwise
    /// it is the full 3D vector.
    /// </summary>
    public override Point XYVector
    {
      get
      {
        Point result = this.Vector;

        if (this.CanTilt())
        {
          result = result.UnitVectorXY();
        }

        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// Grade is rise over horizontal run. For example, vector (0.8,0,0.6) gives 0.6/0.8 = 0.75. A
    /// purely vertical vector gives plus or minus infinity by the sign of Z, and a zero vector
    /// gives NaN.
    /// </summary>
    public double Grade
    {
      get
      {
        double length = this.vector.LengthXY();

        if (length == 0.0)
        {
          double temp = this.vector.Z;

          if (temp > 0.0)
          {
            return double.PositiveInfinity;
          }
          else if (temp < 0.0)
          {
            return double.NegativeInfinity;
          }
          else
          {
            return double.NaN;
          }
        }
        else
        {
          return this.vector.Z / length;
        }
      }
    }

    public override List<Line> GetLines()
    {
      List<Line> lines = new List<Line>();
      Line line = this.GetLine();
      lines.Add(line);
      GC.KeepAlive(this);
      return lines;
    }

    public override Line GetLine()
    {
      Line result = new Line(this.lowerPoint, this.upperPoint);
      GC.KeepAlive(this);
      return result;
    }

    public override Line GetLineForTextPoint()
    {
      Line result = new Line(this.lowerPoint, this.upperPoint);
      GC.KeepAlive(this);
      return result;
    }

    public override Line GetUpperVectorLine()
    {
      Point up = this.UpperVector;
      Point upper = this.upperPoint + up;
      Line result = new Line(upper, this.upperPoint);
      GC.KeepAlive(this);
      return result;
    }

    public override Line GetLowerVectorLine()
    {
      Point low = this.LowerVector;
      Point lowr = this.lowerPoint + low;
      Line result = new Line(this.lowerPoint, lowr);
      GC.KeepAlive(this);
      return result;
    }

    public override Line GetUpperLine()
    {
      return this.GetLine();
    }

    public override Line GetLowerLine()
    {
      return this.GetLine();
    }

    /// <summary>
    /// The point is projected in paper space to get the parameter t along
    /// lowerPoint→lowerPoint+vector. That same t is then applied in model space, so the result lies
    /// on the 3D line. Because t is measured in lengths of vector, not of the segment, the result
    /// can fall outside the segment.
    /// </summary>
    public override Point GetOnLinePoint(Point point, Matrix toPaperMatrix)
    {
      Point temp = point * toPaperMatrix;
      Point b = (this.lowerPoint + this.vector) * toPaperMatrix;
      Point linePoint = Line.ProjectXY(this.lowerPoint * toPaperMatrix, b, temp);
      Point a2 = (this.lowerPoint + this.vector) * toPaperMatrix;
      double interpolater = Line.GetProjectInterpolaterXY(this.lowerPoint * toPaperMatrix, a2, linePoint);
      Point b2 = this.lowerPoint + this.vector;
      Point result = Line.Lerp(this.lowerPoint, b2, interpolater);
      GC.KeepAlive(this);
      return result;
    }

    public override Point GetOnLinePoint(Point point, Point vector)
    {
      return this.GetOnLinePoint(point);
    }

    /// <summary>
    /// This projects onto the infinite line through lowerPoint along vector, so the result can lie
    /// beyond either endpoint.
    /// </summary>
    public override Point GetOnLinePoint(Point point)
    {
      Point linePoint = this.lowerPoint + this.vector;
      Point result = Line.Project(this.lowerPoint, linePoint, point);
      GC.KeepAlive(this);
      return result;
    }

    public override PointArray GetPassPoint()
    {
      PointArray result = new PointArray();
      result.Add(this.lowerPoint);
      result.Add(this.upperPoint);
      GC.KeepAlive(this);
      return result;
    }

    public override bool IsOnLowerPoint(Point point)
    {
      Point a = this.lowerPoint - point;

      if (a.IsNear())
      {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    public override bool IsOnUpperPoint(Point point)
    {
      Point a = this.upperPoint - point;

      if (a.IsNear())
      {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    public override bool IsOnLine(Point point, Matrix toPaperMatrix, bool vertical)
    {
      bool result = Movement.IsOnLine(point, this.lowerPoint, this.upperPoint, toPaperMatrix, vertical);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// The open interval (0,1) excludes both endpoints. With vertical set, the distance test is
    /// skipped, so any point whose projection falls strictly inside the segment counts as on the
    /// line.
    /// </summary>
    public override bool IsOnLine(Point point, bool vertical)
    {
      double interpolater = Line.GetProjectInterpolater(this.lowerPoint, this.upperPoint, point);

      if (interpolater > 0.0 && interpolater < 1.0)
      {
        if (vertical)
        {
          GC.KeepAlive(this);
          return true;
        }
        else if (Calc.IsNearZero(Line.Distance(this.lowerPoint, this.upperPoint, point)))
        {
          GC.KeepAlive(this);
          return true;
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Endpoints are included within tolerance. For a zero-length segment the result is true unless
    /// the point differs from both endpoints.
    /// </summary>
    public override bool IsOnLineWithEdge(Point point)
    {
      Point dv = this.upperPoint - this.lowerPoint;

      if (dv.Length() > 0.0)
      {
        double pe = Line.GetProjectInterpolater(this.lowerPoint, this.upperPoint, point);

        if (Calc.IsNearZero(pe) || (pe > 0.0 && pe < 1.0) || Calc.IsNearValue(pe, 1.0))
        {
          GC.KeepAlive(this);
          return true;
        }

        return false;
      }
      else
      {
        Point a = this.upperPoint - point;

        if (a.Length() > 0.0)
        {
          Point b = this.lowerPoint - point;

          if (b.Length() > 0.0)
          {
            // ラインを越えているならラインと判定しない
            return false;
          }
        }
      }

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// A zero-length input or a direction that is not parallel to vector returns false. Otherwise
    /// the result is the direction flag that IsParallel reports.
    /// </summary>
    public override bool IsInversion(Point upperpoint, Point lowerpoint)
    {
      Point vector = upperpoint - lowerpoint;

      if (vector.IsNear())
      {
        GC.KeepAlive(this);
        return false;
      }

      Point rv = (upperpoint - lowerpoint).UnitVector();
      bool direction = false;
      if (this.vector.IsParallel(rv, ref direction))
      {
        GC.KeepAlive(this);
        return direction;
      }
      return false;
    }

    public override bool IsInversion(Point checkVector)
    {
      if (checkVector.IsNear())
      {
        GC.KeepAlive(this);
        return false;
      }

      bool direction = false;
      if (this.vector.IsParallel(checkVector, ref direction))
      {
        GC.KeepAlive(this);
        return direction;
      }
      return false;
    }

    /// <summary>
    /// ベクトルとの向きをチェックする
    /// </summary>
    /// <returns>規定されているベクトルと反対向きならば true</returns>
    public override bool IsInversion()
    {
      return IsInversion(upperPoint, lowerPoint);
    }

    public override bool IsStraight()
    {
      return true;
    }

    public override bool IsRoute()
    {
      return true;
    }

    /// <summary>
    /// A route counts as vertical when its horizontal component is near zero but the vector as a
    /// whole is not.
    /// </summary>
    public override bool IsVertical()
    {
      if (this.Vector.IsNearXY() && !this.Vector.IsNear())
      {
        return true;
      }
      return false;
    }

    public override bool IsShapeFlexible()
    {
      string string_S_F_ = "S(F)";
      if (this.ShapeType == string_S_F_)
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    public override bool CanTrim()
    {
      return true;
    }

    public override bool CanDivide()
    {
      return true;
    }

    public override bool CanChangeSize()
    {
      return true;
    }

    public override bool CanInversion()
    {
      return true;
    }

    public override bool CanTilt()
    {
      bool result = Movement.CanTilt(this.Grade);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// Number 1 moves lowerPoint and number 2 moves upperPoint; any other number changes nothing
    /// but still returns true. The new endpoint is projected onto the current line, so vector and
    /// normal stay valid and are not recomputed.
    /// </summary>
    public override bool Trim(short no, Point movePoint)
    {
      if (no == 1)
      {
        Point linePoint = this.GetOnLinePoint(movePoint);
        this.lowerPoint = linePoint;
      }
      else if (no == 2)
      {
        Point linePoint = this.GetOnLinePoint(movePoint);
        this.upperPoint = linePoint;
      }
      return true;
    }

    /// <summary>
    /// Unlike Trim, the endpoint is placed exactly where given, and vector is rebuilt from the new
    /// endpoints. If the new direction is not parallel to the old one, normal is rebuilt from the
    /// old vector. If it is parallel and IsParallel sets the direction flag, the old vector is put
    /// back.
    /// </summary>
    public override bool EdgeMove(short no, Point movePoint)
    {
      if (no == 1)
      {
        this.lowerPoint = movePoint;
      }
      else if (no == 2)
      {
        this.upperPoint = movePoint;
      }

      Point oldVector = this.vector;
      this.vector = this.GetVector(this.vector);

      bool direction = false;
      if (!oldVector.IsParallel(this.vector, ref direction))
      {
        this.normal = this.GetNormal(oldVector);
      }
      else
      {
        if (direction)
        {
          this.vector = oldVector;
        }
      }

      return true;
    }

    public override void Move(Point move)
    {
      this.lowerPoint += move;
      this.upperPoint += move;
      GC.KeepAlive(this);
    }

    public override void Rotate(Matrix matrix)
    {
      this.lowerPoint *= matrix;
      this.upperPoint *= matrix;
      this.normal *= matrix;
      this.vector *= matrix;
      GC.KeepAlive(this);
    }

    public override void Scale(double scale)
    {
      this.lowerPoint *= scale;
      this.upperPoint *= scale;
      GC.KeepAlive(this);
    }

    public override void Reverse(bool x, bool y, bool z)
    {
      this.lowerPoint.Reverse(x, y, z);
      this.upperPoint.Reverse(x, y, z);
      this.normal.Reverse(x, y, z);
      this.vector.Reverse(x, y, z);
      GC.KeepAlive(this);
    }

    public override void Tilt(double grade)
    {
      Point z = Point.ZVector;

      if (this.Vector.IsParallel(z))
      {
        GC.KeepAlive(this);
        return;
      }
      else if (this.Grade == double.NaN)
      {
        return;
      }

      // 経路の勾配を垂直にする傾斜角を求める
      Point v = this.Vector;
      // The heading is kept and the slope set to grade. For example, vector (1,0,0) with grade 0.5
      // becomes (1,0,0.5) normalized, about (0.894,0,0.447).
      v.Z = 0.0;
      v = v.UnitVector();
      v.Z = grade;
      v = v.UnitVector();

      Line line = new Line();
      Point point = Point.Empty;
      Point p2 = Point.ZVector;
      Point p1 = this.lowerPoint + p2;
      // Each endpoint is replaced by line.S from Line.GetCrossPoint, taken between the vertical
      // line through that endpoint and the line through Point.Empty along v.
      Line.GetCrossPoint(this.lowerPoint, p1, point, v, ref line);
      this.lowerPoint = line.S;

      Point p3 = Point.Empty;
      Point p4 = Point.ZVector;
      Point upper = this.upperPoint + p4;
      Line.GetCrossPoint(this.upperPoint, upper, p3, v, ref line);
      this.upperPoint = line.S;

      Point vector = this.Vector;
      this.vector = v;
      // The normal is rebuilt from the pre-tilt vector saved just above, after the new vector is
      // stored.
      this.normal = this.GetNormal(vector);
    }

    /// <summary>
    /// Vertical routes are left untouched. Otherwise both endpoints are set to the given height, so
    /// the segment becomes horizontal and vector is recomputed from the endpoints. A normal with
    /// near-zero Z becomes the new vector turned 90 degrees about Z; any other normal becomes the Z
    /// axis. If the endpoints end up coincident, vector and normal are kept as they were.
    /// </summary>
    public override void AdjustHeight(double height, bool lowerVectorFlag, bool upperVectorFlag)
    {
      Point vertical = Point.ZVector;

      if (vertical.IsParallel(this.vector))
      {
        GC.KeepAlive(this);
        return;
      }

      this.lowerPoint.Z = height;
      this.upperPoint.Z = height;

      if (this.lowerPoint.IsNear(this.upperPoint))
      {
        GC.KeepAlive(this);
      }
      else
      {
        this.vector = (this.upperPoint - this.lowerPoint).UnitVector();
        Point zNormal = Point.ZVector;

        if (Calc.IsNearZero(this.normal.ComponentsOfVector(zNormal)))
        {
          this.normal = this.vector;
          this.normal.RotateZ(90.0);
        }
        else
        {
          Point vec = Point.ZVector;
          this.normal = vec;
        }

        GC.KeepAlive(this);
      }
    }

    public override bool Divide(short no, Point movePoint)
    {
      return this.Trim(no, movePoint);
    }

    /// <summary>
    /// Swapping the endpoints and negating vector keeps vector pointing from lowerPoint to
    /// upperPoint; normal is not changed.
    /// </summary>
    public override void ReverseRoute()
    {
      Point temp = this.lowerPoint;
      this.lowerPoint = this.upperPoint;
      this.upperPoint = temp;
      this.vector *= -1.0;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 勾配を反転させる
    /// </summary>
    public override void ReverseTilt()
    {
      // Only routes that CanTilt accepts are changed. lowerPoint stays fixed and the slope is
      // mirrored. For example, vector (0.8,0,0.6) on a segment of length 10 puts upperPoint at
      // lowerPoint+(8,0,-6). If the new vector is not perpendicular to the normal, the normal
      // becomes the unit cross product of the new vector and the old YVector.
      if (this.CanTilt())
      {
        Point normal = this.YVector;
        double distance = this.upperPoint.Distance(this.lowerPoint);

        this.vector.Z = -this.vector.Z;
        this.vector = this.vector.UnitVector();

        Point movePoint = this.vector * distance;
        Point point2 = this.lowerPoint + movePoint;
        this.upperPoint = point2;
        Point n = this.Normal;

        if (!this.Vector.IsVertical(n))
        {
          Point cross = Point.Cross(this.Vector, normal);
          Point newNormal = cross.UnitVector();
          Line line = this.GetLine();
          Point newVector = this.Vector;
          this.Set(line.S, line.E, newVector, newNormal);
        }
      }
    }

    /// <summary>
    /// The normal is replaced by the cross product of normal and vector, which turns it a quarter
    /// turn about vector when the two are perpendicular.
    /// </summary>
    public override void SwapRectDuctNormal()
    {
      Point newNormal = this.YVector;
      this.normal = newNormal;
    }

    public override bool Set(string type)
    {
      this.shapeType = type;
      return true;
    }

    public override bool Set(Point vector)
    {
      return true;
    }

    /// <summary>
    /// Vector comes from the endpoints, falling back to the X axis when they coincide. The normal
    /// is then derived from that vector with Point.Empty as the hint, so vector must be set before
    /// GetNormal runs.
    /// </summary>
    public override bool Set(Point lowerpoint, Point upperpoint)
    {
      this.lowerPoint = lowerpoint;
      this.upperPoint = upperpoint;
      Point v = Point.XVector;
      Point newVector = this.GetVector(v);
      GC.KeepAlive(this);
      this.vector = newVector;
      Point e = Point.Empty;
      Point newNormal = this.GetNormal(e);
      GC.KeepAlive(this);
      this.normal = newNormal;
      return true;
    }

    /// <summary>
    /// v_normal serves both as the fallback direction for coincident endpoints and as the hint for
    /// the normal.
    /// </summary>
    public override bool Set(Point lowerpoint, Point upperpoint, Point v_normal)
    {
      this.lowerPoint = lowerpoint;
      this.upperPoint = upperpoint;
      Point newVector = this.GetVector(v_normal);
      this.vector = newVector;
      Point newNormal = this.GetNormal(v_normal);
      this.normal = newNormal;
      return true;
    }

    public override bool Set(Point lowerpoint, Point upperpoint, Point v_vector, Point v_normal)
    {
      this.lowerPoint = lowerpoint;
      this.upperPoint = upperpoint;
      Point newVector = this.GetVector(v_vector);
      this.vector = newVector;
      Point newNormal = this.GetNormal(v_normal);
      this.normal = newNormal;
      return true;
    }

    /// <summary>
    /// Only the vector is negated; the endpoints are not swapped, unlike in ReverseRoute.
    /// </summary>
    public override bool Set(bool rev)
    {
      if (rev)
      {
        this.vector *= -1.0;
      }
      GC.KeepAlive(this);
      return true;
    }

    public override void Copy(Movement movement)
    {
      // Anything that is not an MvRoute is ignored.
      MvRoute r = movement as MvRoute;

      if (r != null)
      {
        this.lowerPoint = r.lowerPoint;
        this.upperPoint = r.upperPoint;

        Point normal = r.Normal;
        this.normal = normal;

        Point vector = r.Vector;
        this.vector = vector;
        this.shapeType = r.shapeType;
      }
    }

    public override void Read(DictionaryReader reader, string key)
    {
      reader.ReadVector(key + ".Normal", ref this.normal);
      reader.ReadVector(key + ".Vector", ref this.vector);
      reader.ReadPoint(key + ".LowerPoint", ref this.lowerPoint);
      reader.ReadPoint(key + ".UpperPoint", ref this.upperPoint);
      // shapeType is cleared before its read, while the other fields are passed by ref with their
      // current values.
      this.shapeType = null;
      reader.ReadString(key + ".ShapeType", ref this.shapeType);

      GC.KeepAlive(this);
    }

    public override void Write(DictionaryWriter writer, string key)
    {
      writer.WriteVector(key + ".Normal", this.normal);
      writer.WriteVector(key + ".Vector", this.vector);
      writer.WritePoint(key + ".LowerPoint", this.lowerPoint);
      writer.WritePoint(key + ".UpperPoint", this.upperPoint);
      string temp = this.shapeType;
      writer.WriteString(key + ".ShapeType", temp);
      GC.KeepAlive(this);
    }

    public override Movement Clone()
    {
      MvRoute newRoute = new MvRoute();
      newRoute.Copy(this);
      return newRoute;
    }

    public override string ToString()
    {
      string body = "MvRoute(";
      string part = ")-(";
      string tail = ")";
      string result = body + this.lowerPoint + part + this.upperPoint + tail;
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// Returns the unit vector from lowerPoint to upperPoint. When the endpoints coincide it
    /// returns value instead, or the X axis if value is also near zero.
    /// </summary>
    private Point GetVector(Point value)
    {
      Point df = this.upperPoint - this.lowerPoint;

      if (df.IsNear())
      {
        if (value.IsNear())
        {
          Point result = Point.XVector;
          GC.KeepAlive(this);
          return result;
        }
        else
        {
          GC.KeepAlive(this);
          return value;
        }
      }
      else
      {
        Point temp = this.upperPoint - this.lowerPoint;
        Point result = temp.UnitVector();
        GC.KeepAlive(this);
        return result;
      }
    }

    private Point GetVector()
    {
      Point v = Point.XVector;
      Point result = this.GetVector(v);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// When vector has no horizontal component, the helper vector comes from value, or from the X
    /// axis if value is near zero; otherwise it comes from vector itself. The result is the cross
    /// product of vector with the negated Vertical() of that source.
    /// </summary>
    private Point GetNormal(Point value)
    {
      Point temp;

      if (this.vector.IsNearXY())
      {
        Point d = value;

        if (d.IsNear())
        {
          Point z = Point.XVector;
          temp = -z.Vertical();
        }
        else
        {
          temp = -value.Vertical();
        }

        Point normal = Point.Cross(this.vector, temp);
        GC.KeepAlive(this);
        return normal;
      }
      else
      {
        temp = -this.vector.Vertical();

        Point normal = Point.Cross(this.vector, temp);
        GC.KeepAlive(this);
        return normal;
      }
    }

    private Point GetNormal()
    {
      Point v = Point.Empty;
      Point result = this.GetNormal(v);
      GC.KeepAlive(this);
      return result;
    }
  }
}
