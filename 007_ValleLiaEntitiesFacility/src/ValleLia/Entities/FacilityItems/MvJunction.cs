/*
 * Models a joint that sits at one point with an orientation. All of its geometry lives in a single
 * PartsAlignmentInfo, which holds the point, normal and vector. Move, Rotate, Scale, Reverse, Tilt
 * and AdjustHeight edit that info in place. Read and Write persist it, together with the shape
 * type, under the key suffixes ".Info" and ".ShapeType". Clone and Copy carry over the shape type
 * field and the info object.
 */
namespace ValleLia.Entities.FacilityItems
{
  using System;
  using ValleLia.Databases;
  using ValleLia.Math;
  using ValleLia.Tools;

  [Serializable]
  public class MvJunction : Movement
  {
    /// <summary>
    /// 継手位置情報
    /// </summary>
    protected PartsAlignmentInfo partsAlignmentInfo;

    /// <summary>
    /// 継手形状種類
    /// </summary>
    protected string shapeType = null;

    /// <summary>
    /// When the stored type is null or empty the property reports "J", so callers never see an
    /// empty shape type.
    /// </summary>
    public override string ShapeType
    {
      get
      {
        if (string.IsNullOrEmpty(this.shapeType))
        {
          GC.KeepAlive(this);
          return "J";
        }

        return this.shapeType;
      }
    }

    public override Point OrignPoint
    {
      get
      {
        return this.partsAlignmentInfo.Point;
      }
    }

    /// <summary>
    /// 継ぎ手回転行列
    /// </summary>
    public override Matrix PartsRotateMatrix
    {
      get
      {
        Matrix matrix = this.partsAlignmentInfo.RotateMatrix;
        GC.KeepAlive(this);
        return matrix;
      }
    }

    public override PartsAlignmentInfo PartsAlignmentInfo
    {
      get { return this.partsAlignmentInfo; }
    }

    public override Point Normal
    {
      get
      {
        return this.partsAlignmentInfo.Normal;
      }
    }

    public override Point Vector
    {
      get
      {
        return this.partsAlignmentInfo.Vector;
      }
    }

    /// <summary>
    /// The third axis of the local frame is the cross product of normal and vector, in that order;
    /// swapping the operands would flip its sign.
    /// </summary>
    public override Point YVector
    {
      get
      {
        Point result = Point.Cross(this.partsAlignmentInfo.Normal, this.partsAlignmentInfo.Vector);
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// The match uses the distance to the origin checked with Calc.IsNearZero, not exact equality,
    /// so rounding noise still counts as on the origin.
    /// </summary>
    public override bool IsOnOrignPoint(Point point)
    {
      Point temp = this.OrignPoint;
      Point vector = point - temp;

      if (Calc.IsNearZero(vector.Length()))
      {
        GC.KeepAlive(this);
        return true;
      }
      else
      {
        return false;
      }
    }

    public override bool IsJunction()
    {
      return true;
    }

    /// <summary>
    /// A junction is movable only when its shape type is something other than "J". ShapeType
    /// substitutes "J" for a null or empty field, so a junction with no type set cannot move.
    /// </summary>
    public override bool CanMove()
    {
      string string_J_ = "J";
      if (this.ShapeType != string_J_)
      {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    public override void Move(Point move)
    {
      this.partsAlignmentInfo.Point += move;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// The matrix is applied to the position and to both direction vectors, so the orientation
    /// turns together with the point.
    /// </summary>
    public override void Rotate(Matrix matrix)
    {
      this.partsAlignmentInfo.Point *= matrix;
      this.partsAlignmentInfo.Normal *= matrix;
      this.partsAlignmentInfo.Vector *= matrix;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Only the position is scaled; normal and vector are left as they are.
    /// </summary>
    public override void Scale(double scale)
    {
      this.partsAlignmentInfo.Point *= scale;
      GC.KeepAlive(this);
    }

    public override void Reverse(bool x, bool y, bool z)
    {
      this.partsAlignmentInfo.Point.Reverse(x, y, z);
      this.partsAlignmentInfo.Normal.Reverse(x, y, z);
      this.partsAlignmentInfo.Vector.Reverse(x, y, z);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Z becomes the horizontal distance from the origin times grade. The sign comes from
    /// Vector.ComponentsOfVector(Point). For example, a point at (3,4,·) with grade 0.02 gets Z =
    /// 0.1 when that value is positive and -0.1 otherwise.
    /// </summary>
    public override void Tilt(double grade)
    {
      if (this.partsAlignmentInfo.Vector.ComponentsOfVector(this.partsAlignmentInfo.Point) > 0.0)
      {
        this.partsAlignmentInfo.Point.Z = this.partsAlignmentInfo.Point.LengthXY() * grade;
      }
      else
      {
        this.partsAlignmentInfo.Point.Z = -this.partsAlignmentInfo.Point.LengthXY() * grade;
      }

      GC.KeepAlive(this);
    }

    public override void AdjustHeight(double height)
    {
      this.partsAlignmentInfo.Point.Z = height;
    }

    /// <summary>
    /// Anything that is not an MvJunction is ignored. The raw shapeType field is copied rather than
    /// the ShapeType property, so an unset type stays unset.
    /// </summary>
    public override void Copy(Movement movement)
    {
      MvJunction mvsegment = movement as MvJunction;

      if (mvsegment != null)
      {
        this.shapeType = mvsegment.shapeType;
        PartsAlignmentInfo value = mvsegment.PartsAlignmentInfo;
        this.partsAlignmentInfo = value;
        GC.KeepAlive(this);
      }
    }

    public override void Read(DictionaryReader reader, string key)
    {
      // The key suffixes match those used by Write, so a round trip restores both the alignment
      // info and the shape type.
      this.partsAlignmentInfo.Read(reader, key + ".Info");
      reader.ReadString(key + ".ShapeType", ref this.shapeType);
      GC.KeepAlive(this);
    }

    public override void Write(DictionaryWriter writer, string key)
    {
      this.partsAlignmentInfo.Write(writer, key + ".Info");
      string temp = this.shapeType;
      writer.WriteString(key + ".ShapeType", temp);
      GC.KeepAlive(this);
    }

    public override Movement Clone()
    {
      MvJunction movement = new MvJunction();
      movement.Copy(this);
      return movement;
    }

    /// <summary>
    /// Every value is accepted and the call always reports success; passing null or empty makes
    /// ShapeType fall back to "J".
    /// </summary>
    public override bool Set(string type)
    {
      this.shapeType = type;
      return true;
    }

    public override bool Set(PartsAlignmentInfo info)
    {
      this.partsAlignmentInfo = info;
      return true;
    }

    public override bool Set(Point p0)
    {
      this.partsAlignmentInfo.Point = p0;
      return true;
    }

    public override string ToString()
    {
      Point orfin = this.OrignPoint;
      string body = "MvJunction (";
      string tail = ")";
      string result = body + orfin + tail;
      GC.KeepAlive(this);
      return result;
    }
  }
}
