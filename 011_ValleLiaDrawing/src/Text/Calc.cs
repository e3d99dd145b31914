/*
 * Tells whether a vector's angle, after Angle.Revise360, lies in the range [95, 275).
 */
using ValleLia.Math;

namespace ValleLia.Drawing.Text
{
  public class Calc
  {
    public static bool IsReverse(Point vector)
    {
      double angle = Angle.Revise360(vector.AngleXY());
      return angle >= 95.0 && angle < 275.0;
    }
  }
}
