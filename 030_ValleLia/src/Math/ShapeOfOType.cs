using System;

namespace ValleLia.Math {

  [Serializable]
  public struct ShapeOfOType {
    public ValleLia.Math.Point BasePoint;
    public ValleLia.Math.Point Normal;
    public ValleLia.Math.Point Vector;
    public double Width;
    public double Height;
    public double FlangeThickness;

    /// <summary>Yベクトルの取得</summary>
    /// <returns>Yベクトル</returns>
    public ValleLia.Math.Point YVector {
      // Cross of Normal and Vector; it is perpendicular to both only when they are not parallel.
      get { return ValleLia.Math.Point.Cross(Normal,Vector); }
    }

    /// <summary>移動</summary>
    /// <param name="vector">移動ベクトル</param>
    public void Move(ValleLia.Math.Point vector) {
      BasePoint+=vector;
    }

    /// <summary>回転</summary>
    /// <param name="mat">回転行列</param>
    public void Rotate(ValleLia.Math.Matrix mat) {
      // Only points and directions are transformed; Width, Height and FlangeThickness keep their
      // values.
      BasePoint*=mat;
      Normal*=mat;
      Vector*=mat;
    }

    /// <summary>拡大縮小</summary>
    /// <param name="scale">拡大縮小値</param>
    public void Scale(double scale) {
      // Neither Normal nor Vector is scaled, so a scale of 2 doubles the outer size and the
      // wall thickness.
      BasePoint*=scale;
      Width*=scale;
      Height*=scale;
      FlangeThickness*=scale;
    }

    /// <summary>指定した軸の向きに反転する</summary>
    /// <param name="x">X軸反転</param>
    /// <param name="y">Y軸反転</param>
    /// <param name="z">Z軸反転</param>
    public void Reverse(bool x,bool y,bool z) {
      BasePoint.Reverse(x,y,z);
      Normal.Reverse(x,y,z);
      Vector.Reverse(x,y,z);
    }

    /// <summary>乗算代入演算子のオーバーロード</summary>
    /// <param name="s">スカラ</param>
    public void op_MultiplicationAssignment(double s) {
      Scale(s);
    }

    /// <summary>乗算代入演算子のオーバーロード</summary>
    /// <param name="mat">回転行列</param>
    public void op_MultiplicationAssignment(ValleLia.Math.Matrix mat) {
      Rotate(mat);
    }

    /// <summary>加算代入演算子のオーバーロード</summary>
    /// <param name="p">点</param>
    public void op_AdditionAssignment(ValleLia.Math.Point p) {
      BasePoint+=p;
    }

    // 演算子 (*=, += もこれで使える)
    public static ShapeOfOType operator *(ShapeOfOType shape, ValleLia.Math.Matrix mat) { shape.op_MultiplicationAssignment(mat); return shape; }
    public static ShapeOfOType operator *(ShapeOfOType shape, double s) { shape.op_MultiplicationAssignment(s); return shape; }
    public static ShapeOfOType operator +(ShapeOfOType shape, ValleLia.Math.Point p) { shape.op_AdditionAssignment(p); return shape; }
  }
}
