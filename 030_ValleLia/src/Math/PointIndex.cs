/*
 * Holds three integer grid cell numbers, one per axis, with no behavior.
 */
using System;

namespace ValleLia.Math {

  /// <summary>ピッチで区切った格子の番号 (Point.ToPointIndex)</summary>
  [Serializable]
  public struct PointIndex {
    public int X;
    public int Y;
    public int Z;
  }
}
