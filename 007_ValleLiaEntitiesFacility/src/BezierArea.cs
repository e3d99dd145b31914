/*
 * Keeps an ordered PointArray plus start and end indices that begin at -1, a Hide flag and a
 * Color; LastPoint reads the final point.
 */
using System;
using ValleLia.Math;
using System.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
  public class BezierArea {
    private PointArray points;
    public Int32 MyPointS;
    public Int32 MyPointE;
    public Boolean Hide;
    public Color Color;
    public BezierArea() {
      this.points = new PointArray();
      this.MyPointS = -1;
      this.MyPointE = -1;
      this.Hide = false;
    }
    public PointArray Points {
      get {
        return this.points;
      }
    }
    /// <summary>
    /// Needs at least one stored point.
    /// </summary>
    public Point LastPoint {
      get {
        return points[points.Count - 1];
      }
    }
  }
}
