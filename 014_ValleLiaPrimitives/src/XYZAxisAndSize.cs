/*
 * Gives an axis frame extent along each of its three directions, and turns those extents into
 * centred line segments that are drawn, scaled, serialized and exposed as named parameters. Each
 * override runs the inherited behaviour first and then handles the three size fields. Read, Write,
 * GetParameter and SetParameter all use the given key or target name plus "XSize", "YSize" or
 * "ZSize", so a value written by one is found by the matching reader.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
  [Serializable]
  public class XYZAxisAndSize : XYZAxis
  {
    #region フィールド
    /// <summary>
    /// Full extent along XVector. It is split evenly on both sides of BasePoint, and a value of
    /// zero stops the X line from being drawn.
    /// </summary>
    public double  XSize;
    public double  YSize;
    public double  ZSize;
    #endregion

    #region プロパティ
    /// <summary>
    /// Segment centred on BasePoint, running from BasePoint minus half of XVector*XSize to
    /// BasePoint plus that half. For example, BasePoint (0,0,0), XVector (1,0,0) and XSize 4 give
    /// (-2,0,0) to (2,0,0). Its length is XSize times the length of XVector.
    /// </summary>
    public Math.Line LineX
    {
      get
      {
        ValleLia.Math.Line result;
        Math.Point point  = this.XVector * this.XSize * 0.5;
        Math.Point point2 = this.BasePoint + point;
        point = this.XVector * this.XSize * 0.5;
        Math.Point point3 = this.BasePoint - point;
        result = new ValleLia.Math.Line(point3, point2);
        Math.Line result2 = result;
        GC.KeepAlive(this);
        return result2;
      }
    }
    /// <summary>
    /// Same construction as LineX, using YVector and YSize.
    /// </summary>
    public Math.Line LineY
    {
      get
      {
        ValleLia.Math.Line result;
        Math.Point point  = this.YVector * this.YSize * 0.5;
        Math.Point point2 = this.BasePoint + point;
        point = this.YVector * this.YSize * 0.5;
        Math.Point point3 =  this.BasePoint - point;
        result = new ValleLia.Math.Line(point3, point2);
        Math.Line result2 = result;
        GC.KeepAlive(this);
        return result2;
      }
    }
    /// <summary>
    /// Same construction as LineX, using ZVector and ZSize.
    /// </summary>
    public Math.Line LineZ
    {
      get
      {
        ValleLia.Math.Line result;
        Math.Point point  = this.ZVector * this.ZSize * 0.5;
        Math.Point point2 = this.BasePoint + point;
        point = this.ZVector * this.ZSize * 0.5;
        Math.Point point3 = this.BasePoint - point;
        result = new ValleLia.Math.Line(point3, point2);
        Math.Line result2 = result;
        GC.KeepAlive(this);
        return result2;
      }
    }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// The sizes are left at zero, so no size lines are drawn until they are set.
    /// </summary>
    public XYZAxisAndSize() : base()
    {
      Length = 10;
    }
    #endregion

    /// <summary>
    /// Builds an empty instance and fills it through Copy, so both the base state and the three
    /// sizes are carried over.
    /// </summary>
    public override Primitive Clone()
    {
      XYZAxisAndSize xyzAxisAndSize = new XYZAxisAndSize();
      xyzAxisAndSize.Copy(this);
      return xyzAxisAndSize;
    }

    public override void Copy(Primitive sourcePrimitive)
    {
      base.Copy(sourcePrimitive);
      // When the source is a plain base primitive, only the base state is copied and the sizes
      // keep their current values.
      XYZAxisAndSize xyzAxisAndSize = sourcePrimitive as XYZAxisAndSize;
      if (xyzAxisAndSize != null)
      {
        this.XSize = xyzAxisAndSize.XSize;
        this.YSize = xyzAxisAndSize.YSize;
        this.ZSize = xyzAxisAndSize.ZSize;
      }
    }

    public override void Read(DictionaryReader reader, string key)
    {
      base.Read(reader, key);
      // Keys are the caller's key with a size suffix. They must match the keys written in Write
      // for a round trip to restore the sizes.
      reader.ReadDouble(key + "XSize", ref this.XSize);
      reader.ReadDouble(key + "YSize", ref this.YSize);
      reader.ReadDouble(key + "ZSize", ref this.ZSize);
      GC.KeepAlive(this);
    }

    public override void Write(DictionaryWriter writer, string key)
    {
      base.Write(writer, key);
      double value = this.XSize;
      writer.WriteDouble(key + "XSize", value);
      double value2 = this.YSize;
      writer.WriteDouble(key + "YSize", value2);
      double value3 = this.ZSize;
      writer.WriteDouble(key + "ZSize", value3);
      GC.KeepAlive(this);
    }

    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
      // Each axis gets a fresh item, so the three lines stay separate draw items with their own
      // colours.
      GdiItem gdiItem = new ValleLia.Drawing.GdiItem();
      // A line is skipped when its direction equals Point.Empty or its size is zero, because
      // either gives a segment of no length.
      if (this.XVector != ValleLia.Math.Point.Empty && this.XSize != 0.0)
      {
        Math.Line line = this.LineX;
        if (drawingSurface != null)
        {
          // The matrix is applied before the scale. Without a drawing surface the line is added in
          // model coordinates.
          line.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
          line.op_MultiplicationAssignment(drawingSurface.TransformScale);
        }
        gdiItem.NotSearch       = NotSearch;
        gdiItem.NoneDrawPoint   = NoneDrawPoint;
        gdiItem.Hide            = HideShowPart;
        gdiItem.EraseBackground = EraseBackground;
        // The pen uses the palette index nearest to the axis colour's RGB, not the RGB value
        // itself.
        gdiItem.PenColor        = (short)Application.Colors.NearIndexOf(AxisColorX.R, AxisColorX.G, AxisColorX.B);
        gdiItem.PenWidth        = 1;
        gdiItem.PenPattern      = 21;
      
        gdiItem.AddLine(line);
        drawEntity.AddGdiItem(gdiItem);
      }

      gdiItem = new ValleLia.Drawing.GdiItem();
      if (this.YVector != ValleLia.Math.Point.Empty && this.YSize != 0.0)
      {
        Math.Line line = this.LineY;
        if (drawingSurface != null)
        {
          line.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
          line.op_MultiplicationAssignment(drawingSurface.TransformScale);
        }
        gdiItem.NotSearch       = NotSearch;
        gdiItem.NoneDrawPoint   = NoneDrawPoint;
        gdiItem.Hide            = HideShowPart;
        gdiItem.EraseBackground = EraseBackground;
        gdiItem.PenColor        = (short)Application.Colors.NearIndexOf(AxisColorY.R, AxisColorY.G, AxisColorY.B);
        gdiItem.PenWidth        = 1;
        gdiItem.PenPattern      = 21;
      
        gdiItem.AddLine(line);
        drawEntity.AddGdiItem(gdiItem);
      }

      gdiItem = new ValleLia.Drawing.GdiItem();
      if (this.ZVector != ValleLia.Math.Point.Empty && this.ZSize != 0.0)
      {
        Math.Line line = this.LineZ;
        if (drawingSurface != null)
        {
          line.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
          line.op_MultiplicationAssignment(drawingSurface.TransformScale);
        }
        gdiItem.NotSearch       = NotSearch;
        gdiItem.NoneDrawPoint   = NoneDrawPoint;
        gdiItem.Hide            = HideShowPart;
        gdiItem.EraseBackground = EraseBackground;
        gdiItem.PenColor        = (short)Application.Colors.NearIndexOf(AxisColorZ.R, AxisColorZ.G, AxisColorZ.B);
        gdiItem.PenWidth        = 1;
        gdiItem.PenPattern      = 21;
              
        gdiItem.AddLine(line);
        drawEntity.AddGdiItem(gdiItem);
      }
      // The inherited draw items are added after the size lines, so they follow them in the draw
      // entity.
      base.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
    }

    /// <summary>
    /// 指示されたスケール倍率で寸法を変更します
    /// </summary>
    /// <param name="scale">スケール倍率</param>
    public override void Scale(double scale)
    {
      // Sizes scale by the same factor as the base geometry. For example, a scale of 2 turns an
      // XSize of 5 into 10.
      base.Scale(scale);
      this.XSize = this.XSize * scale;
      this.YSize = this.YSize * scale;
      this.ZSize = this.ZSize * scale;
    }

    public override ValleLia.Math.Box GetBoundingBox()
    {
      // Width, height and depth are overwritten by the sizes alone, whatever directions the three
      // vectors point.
      Box box = base.GetBoundingBox();
      box.Width  = this.XSize;
      box.Height = this.YSize;
      box.Depth  = this.ZSize;
      return box;
    }

    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
      // Publishes the inherited parameters first, then the three sizes under the target name plus
      // a suffix.
      base.GetParameter(targetName, parameter);
      double value = this.XSize;
      parameter.SetValue<double>(targetName + "XSize", value);
      double value2 = this.YSize;
      parameter.SetValue<double>(targetName + "YSize", value2);
      double value3 = this.ZSize;
      parameter.SetValue<double>(targetName + "ZSize", value3);
      GC.KeepAlive(this);
    }

    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
      // Reads the sizes back under the same names that GetParameter publishes.
      base.SetParameter(targetName, parameter);
      parameter.GetValue(targetName + "XSize", ref this.XSize);
      parameter.GetValue(targetName + "YSize", ref this.YSize);
      parameter.GetValue(targetName + "ZSize", ref this.ZSize);
      GC.KeepAlive(this);
    }

    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
      // Publishes the inherited point parameters before choosing an axis.
      base.GetParametricPointParameter(targetName, parameter);
      Math.Point[] a3 = new Math.Point[3];
      a3[0] = this.XVector;
      a3[1] = this.YVector;
      a3[2] = this.ZVector;
      // Decides which of this frame's X, Y and Z vectors GetNearAxis matches to the requested
      // axis. Only that one size is published, and if no axis matches, no size is published.
      ParameterAxis nearAxis = GetNearAxis(axis, vectorBaseAxis, a3);
      if (nearAxis != ParameterAxis.X)
      {
        if (nearAxis != ParameterAxis.Y)
        {
          if (nearAxis == ParameterAxis.Z)
          {
            double value = this.ZSize;
            parameter.SetValue<double>(targetName + "ZSize", value);
          }
        }
        else
        {
          double value2 = this.YSize;
          parameter.SetValue<double>(targetName + "YSize", value2);
        }
      }
      else
      {
        double value3 = this.XSize;
        parameter.SetValue<double>(targetName + "XSize", value3);
      }
      GC.KeepAlive(this);
    }
  }
}
