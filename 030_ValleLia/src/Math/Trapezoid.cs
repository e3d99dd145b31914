/*
 * Holds a trapezoid as plain serializable data: position, orientation vectors, both widths, the
 * height and the top-edge offset, with no behaviour of its own.
 */
using System;

namespace ValleLia.Math {

  /// <summary>台形。BasePoint は高さの中間、Vector は下辺の向き。OffsetOfXVector は上辺の中点が下辺の中点から Vector 方向にずれる量。</summary>
  [Serializable]
  public struct Trapezoid {
    public ValleLia.Math.Point BasePoint;
    public ValleLia.Math.Point Normal;
    public ValleLia.Math.Point Vector;
    public double WidthOfBottom;
    public double WidthOfTop;
    public double Height;
    public double OffsetOfXVector;
  }
}
