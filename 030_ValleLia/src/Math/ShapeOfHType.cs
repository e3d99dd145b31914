/*
 * Plain fields for one H section: a center, two direction points and four sizes, with no checks or
 * computation.
 */
using System;

namespace ValleLia.Math {

  /// <summary>H形断面。BasePoint は断面の中心、Vector はフランジの幅方向。</summary>
  [Serializable]
  public struct ShapeOfHType {
    public ValleLia.Math.Point BasePoint;
    public ValleLia.Math.Point Normal;
    public ValleLia.Math.Point Vector;
    public double Width;
    public double Height;
    public double FlangeWidth;
    public double FlangeHeight;
  }
}
