/*
 * A mesh vertex with a position and a normal, stored as six floats. Position components are
 * multiplied by 1000 on Read and divided by 1000 on Write, while normals are copied unscaled.
 */
using PointSingle = ValleLia.Math.PointF;

namespace ValleLia.Tools
{
  public class VizitVertex
  {
    public PointSingle Point;
    public PointSingle Normal;
    public VizitVertex()
    { }
    public void Read(System.IO.BinaryReader reader)
    {
      float val = default;
      float val2 = default;
      float val3 = default;
      float normalX = default;
      float normalY = default;
      // Example: a stored 0.25 becomes 250 in Point.X. Float rounding in the multiply and divide
      // means a round trip need not return identical bits.
      float x = reader.ReadSingle() * 1000f;
      val = reader.ReadSingle() * 1000f;
      val2 = reader.ReadSingle() * 1000f;
      PointSingle pointSingle;
      pointSingle = new PointSingle(x, val, val2);
      this.Point = pointSingle;

      normalX = reader.ReadSingle();
      normalY = reader.ReadSingle();
      val3 = reader.ReadSingle();
      PointSingle pointSingle2;
      pointSingle2 = new PointSingle(normalX, normalY, val3);
      this.Normal = pointSingle2;
    }
    public void Write(System.IO.BinaryWriter writer)
    {
      writer.Write(this.Point.X / 1000f);
      writer.Write(this.Point.Y / 1000f);
      writer.Write(this.Point.Z / 1000f);
      writer.Write(this.Normal.X);
      writer.Write(this.Normal.Y);
      writer.Write(this.Normal.Z);
    }
  }
}
