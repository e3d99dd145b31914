/*
 * Bit flags for a point's place relative to a shape; most names are aliases of the four basic
 * bits, so either name tests the same bit, and only members from 16 up add new bits.
 */
using System;

namespace ValleLia.Math {

  /// <summary>
  /// 点と図形の位置関係。値はビットで、OnLine | OnEdge のように重ねて返すことがある。
  /// OnLine は辺の上、OnEdge は頂点の上。
  /// </summary>
  [Flags]
  public enum SpatialResult {
    None = 0,
    InSide = 1,
    OutSide = 2,
    OnLine = 4,
    OnEdge = 8,
    Inside = InSide,
    Inner = InSide,
    Outside = OutSide,
    OutOver = OutSide,
    Cross = OnLine,
    Edge = OnLine,
    On = OnLine,
    OnTheLine = OnLine,
    OnPoint = OnEdge,
    In = InSide,
    Out = OutSide,
    Outer = OutSide,
    OUTSIDE = OutSide,
    OutPosition = OutSide,
    Left = InSide,
    Begin = OnEdge,
    OutsideCrossing = OnLine,
    Overlapping = OnLine,
    /// <summary>
    /// Error and Empty equal None, so a zero result cannot say which of them was meant.
    /// </summary>
    Error = None,
    Empty = None,
    Equal_EndPoint = 16,
    Equal_Point = 32,
    InOnLine = 64,
    InOrOnPlane = 128,
    NoIntersect = 256,
    OutExterior = 512,
    OutInterior = 1024,
    OutsideOfPolygon = 2048,
    PointInArea = 4096,
    PointOnEdge = 8192,
  }
}
