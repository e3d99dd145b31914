/*
 * Moves a diffuser's size and frame settings between the object and a SettingsProvider, exports
 * its placement as name/value pairs, and finds where a line meets the outline of a round or
 * rectangular part. GetSpotPartsParameters and SetSpotPartsParameters are a matched pair: both
 * choose one diffuser kind through the same ordered chain of kind checks and handle only that
 * kind's keys. On the way in, Set falls back to a default for each absent key. The two private
 * connect-point helpers intersect a line with a circle or rectangle centred on the part's
 * alignment point, project the chosen hit back onto that line, and retry once from the base point
 * when nothing is hit.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Entities;
  using ValleLia.Math;
  using ValleLia.Tools;
  using System;
  using System.Collections.Generic;
  using System.Text;

  public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
  {
    /// <summary>
    /// Builds a SettingsProvider holding the supply/exhaust setting, the abbreviation and the size
    /// keys of the first kind check that matches. If no kind matches, only those first two keys are
    /// returned. For the weather cover kind, property names come from the language-specific
    /// "PartsTranslate" list, and the method returns null when that list is missing.
    /// </summary>
    public override SettingsProvider GetSpotPartsParameters()
    {
      SettingsProvider spotPartsParameters = new SettingsProvider();
      string temp;

      spotPartsParameters.set_String("給排の区別", this.GetPropertyValue("給排の区別"));

      spotPartsParameters.set_String("略号", this.GetPropertyValue("略号"));

      // The kinds are tested in a fixed order and only the first match contributes keys, so the
      // key set a caller receives depends on this order.
      if (IsRegister2())
      {
        spotPartsParameters.set_String("縦サイズ", this.GetPropertyValue("縦サイズ"));

        spotPartsParameters.set_String("横サイズ", this.GetPropertyValue("横サイズ"));

        spotPartsParameters.set_String("FW(外枠の横)", this.GetPropertyValue("FW(外枠の横)"));

        spotPartsParameters.set_String("FH(外枠の縦)", this.GetPropertyValue("FH(外枠の縦)"));

        spotPartsParameters.set_String("FD(外枠の厚み)", this.GetPropertyValue("FD(外枠の厚み)"));
      }
      else if (IsLinear2())
      {
        spotPartsParameters.set_String("長さ", this.GetPropertyValue("長さ"));

        spotPartsParameters.set_String("幅", this.GetPropertyValue("幅"));

        spotPartsParameters.set_String("FW(外枠の横)", this.GetPropertyValue("FW(外枠の横)"));

        spotPartsParameters.set_String("FH(外枠の縦)", this.GetPropertyValue("FH(外枠の縦)"));

        spotPartsParameters.set_String("FD(外枠の厚み)", this.GetPropertyValue("FD(外枠の厚み)"));
      }
      else if (IsAnemo2() || IsPan2())
      {
        // Anemo and pan diffusers store different frame keys by shape: square ("角型") gives
        // FW/FH/FD, round ("丸型") gives diameter and thickness. Any other 種別 value adds no frame
        // keys.
        temp = this.GetPropertyValue("種別");
        if (temp == "角型")
        {
          spotPartsParameters.set_String("FW(外枠の横)", this.GetPropertyValue("FW(外枠の横)"));

          spotPartsParameters.set_String("FH(外枠の縦)", this.GetPropertyValue("FH(外枠の縦)"));

          spotPartsParameters.set_String("FD(外枠の厚み)", this.GetPropertyValue("FD(外枠の厚み)"));
        }
        else if (temp == "丸型")
        {
          spotPartsParameters.set_String("FD(外枠の直径)", this.GetPropertyValue("FD(外枠の直径)"));

          spotPartsParameters.set_String("FH(外枠の厚み)", this.GetPropertyValue("FH(外枠の厚み)"));
        }
      }
      else if (IsGallery2())
      {
        spotPartsParameters.set_String("幅", this.GetPropertyValue("幅"));

        spotPartsParameters.set_String("高さ", this.GetPropertyValue("高さ"));

        spotPartsParameters.set_String("FW(外枠の横)", this.GetPropertyValue("FW(外枠の横)"));

        spotPartsParameters.set_String("FH(外枠の縦)", this.GetPropertyValue("FH(外枠の縦)"));

        spotPartsParameters.set_String("FD(外枠の厚み)", this.GetPropertyValue("FD(外枠の厚み)"));
      }
      else if (IsSmoke2())
      {
        spotPartsParameters.set_String("縦サイズ", this.GetPropertyValue("縦サイズ"));

        spotPartsParameters.set_String("横サイズ", this.GetPropertyValue("横サイズ"));

        spotPartsParameters.set_String("FW(外枠の横)", this.GetPropertyValue("FW(外枠の横)"));

        spotPartsParameters.set_String("FH(外枠の縦)", this.GetPropertyValue("FH(外枠の縦)"));

        spotPartsParameters.set_String("FD(外枠の厚み)", this.GetPropertyValue("FD(外枠の厚み)"));
      }
      else if (IsHood())
      {
        spotPartsParameters.set_String("縦", this.GetPropertyValue("縦"));

        spotPartsParameters.set_String("横", this.GetPropertyValue("横"));

        spotPartsParameters.set_String("高さ", this.GetPropertyValue("高さ"));

        // Passes "False" as the fallback when the object has no Taper property, so the key is
        // always present for hoods.
        spotPartsParameters.set_String("Taper", this.GetPropertyValue("Taper", "False"));

        // The provider uses short keys W2/H2/L1/L2 while the object's properties carry
        // parenthesised suffixes; SetSpotPartsParameters maps them back the same way.
        spotPartsParameters.set_String("W2", this.GetPropertyValue("W2(横)"));

        spotPartsParameters.set_String("H2", this.GetPropertyValue("H2(縦)"));

        spotPartsParameters.set_String("L1", this.GetPropertyValue("L1(長さ)"));

        spotPartsParameters.set_String("L2", this.GetPropertyValue("L2(長さ)"));

        spotPartsParameters.set_String("揃え(横)", this.GetPropertyValue("揃え(横)"));

        spotPartsParameters.set_String("揃え(縦)", this.GetPropertyValue("揃え(縦)"));

        spotPartsParameters.set_String("OffsetX", this.GetPropertyValue("OffsetX"));

        spotPartsParameters.set_String("OffsetY", this.GetPropertyValue("OffsetY"));
      }
      else if (IsWeatherCover())
      {
        var parts = GetPartsIDLanguage();
        // The weather cover's parameter names are looked up per language, so the same logical
        // parameter can have different stored names on different parts.
        var partsTranslate = ValleLia.Application.get_ValueLists(parts)["PartsTranslate"];
        if (partsTranslate == null)
        {
          // GC.KeepAlive keeps this object reachable until the early return.
          GC.KeepAlive(this);
          return null;
        }
        // Each translated name is read through GetParametricValue rather than GetPropertyValue,
        // and is stored under a fixed Japanese key that SetSpotPartsParameters reads back.
        var WidthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width");
        spotPartsParameters.set_String("W(幅)", GetParametricValue(WidthName));
        var HeightName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height");
        spotPartsParameters.set_String("H(高さ)", GetParametricValue(HeightName));
        var DepthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Depth");
        spotPartsParameters.set_String("D(厚み)", GetParametricValue(DepthName));
        var LengthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Length");
        spotPartsParameters.set_String("L(カット部の高さ)", GetParametricValue(LengthName));
        var Width2Name = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width2");
        spotPartsParameters.set_String("W2(外枠の幅)", GetParametricValue(Width2Name));
        var Height2Name = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height2");
        spotPartsParameters.set_String("H2(外枠の高さ)", GetParametricValue(Height2Name));
      }

      GC.KeepAlive(this);
      return spotPartsParameters;
    }

    /// <summary>
    /// Applies a SettingsProvider to this diffuser, the reverse of GetSpotPartsParameters, using
    /// the same kind order. Each key that is absent falls back to a per-kind default, for example
    /// 500 for body sizes and 15 or 30 for frame sizes. SetChainedItem runs at the end for every
    /// kind except the weather cover case whose translation list is missing.
    /// </summary>
    public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
    {
      string temp;


      // The HideCenterLine parameter is always written, defaulting to "False". The view entry
      // below is added only when icon-creation mode and HideCenterLine are both true.
      SetParameter("HideCenterLine", @params.GetString("HideCenterLine", "False"));
      if (@params.GetBoolean("CreateIconMode", false) && @params.GetBoolean("HideCenterLine", false))
      {
        // The dictionary is created on first use, so a diffuser that never meets this case keeps
        // it null.
        if (hideCenterLineViews == null)
        {
          this.hideCenterLineViews = new Dictionary<uint, bool>();
        }
        hideCenterLineViews[0x80000003u] = true;
      }

      // When the key is absent, the supply/exhaust setting falls back to "吸込口" instead of keeping
      // the current value.
      this.SetPropertyValue("給排の区別", @params.GetString("給排の区別", "吸込口"));

      // The abbreviation is written only when the key is present, so a provider without it leaves
      // the existing abbreviation unchanged.
      if (@params.ContainsKey("略号"))
      {
        this.SetPropertyValue("略号", @params.GetString("略号", ""));
      }

      if (IsRegister2())
      {
        this.SetPropertyValue("縦サイズ", @params.GetString("縦サイズ", "500"));

        this.SetPropertyValue("横サイズ", @params.GetString("横サイズ", "500"));

        this.SetPropertyValue("FW(外枠の横)", @params.GetString("FW(外枠の横)", "15"));

        this.SetPropertyValue("FH(外枠の縦)", @params.GetString("FH(外枠の縦)", "15"));

        this.SetPropertyValue("FD(外枠の厚み)", @params.GetString("FD(外枠の厚み)", "10"));
      }
      else if (IsLinear2())
      {
        this.SetPropertyValue("長さ", @params.GetString("長さ", "500"));

        this.SetPropertyValue("幅", @params.GetString("幅", "500"));

        this.SetPropertyValue("FW(外枠の横)", @params.GetString("FW(外枠の横)", "15"));

        this.SetPropertyValue("FH(外枠の縦)", @params.GetString("FH(外枠の縦)", "15"));

        this.SetPropertyValue("FD(外枠の厚み)", @params.GetString("FD(外枠の厚み)", "10"));
      }
      else if (IsAnemo2() || IsPan2())
      {
        // The shape is read from the object's current 種別 property, not from @params, so the shape
        // must already be set for the frame keys to apply. With any other value, nothing in this
        // branch is written.
        temp = this.GetPropertyValue("種別");
        if (temp == "角型")
        {
          temp = "FW(外枠の横)";
          this.SetPropertyValue(temp, @params.GetString("FW(外枠の横)", "285"));

          temp = "FH(外枠の縦)";
          this.SetPropertyValue(temp, @params.GetString("FH(外枠の縦)", "285"));

          temp = "FD(外枠の厚み)";
          this.SetPropertyValue(temp, @params.GetString("FD(外枠の厚み)", "10"));
        }
        else if (temp == "丸型")
        {
          temp = "FD(外枠の直径)";
          this.SetPropertyValue(temp, @params.GetString("FD(外枠の直径)", "290"));

          temp = "FH(外枠の厚み)";
          this.SetPropertyValue(temp, @params.GetString("FH(外枠の厚み)", "10"));
        }
      }
      else if (IsGallery2())
      {
        this.SetPropertyValue("幅", @params.GetString("幅", "500"));

        temp = "高さ";
        this.SetPropertyValue(temp, @params.GetString("高さ", "500"));

        temp = "FW(外枠の横)";
        this.SetPropertyValue(temp, @params.GetString("FW(外枠の横)", "30"));

        temp = "FH(外枠の縦)";
        this.SetPropertyValue(temp, @params.GetString("FH(外枠の縦)", "30"));

        temp = "FD(外枠の厚み)";
        this.SetPropertyValue(temp, @params.GetString("FD(外枠の厚み)", "30"));
      }
      else if (IsSmoke2())
      {
        this.SetPropertyValue("縦サイズ", @params.GetString("縦サイズ", "500"));
        this.SetPropertyValue("横サイズ", @params.GetString("横サイズ", "500"));
        this.SetPropertyValue("FW(外枠の横)", @params.GetString("FW(外枠の横)", "15"));
        this.SetPropertyValue("FH(外枠の縦)", @params.GetString("FH(外枠の縦)", "15"));
        this.SetPropertyValue("FD(外枠の厚み)", @params.GetString("FD(外枠の厚み)", "10"));
      }
      else if (IsHood())
      {
        this.SetPropertyValue("縦", @params.GetString("縦", "500"));

        this.SetPropertyValue("横", @params.GetString("横", "500"));

        this.SetPropertyValue("高さ", @params.GetString("高さ", "500"));

        this.SetPropertyValue("Taper", @params.GetString("Taper", "False"));

        // Short provider keys map onto the suffixed property names; W2, H2, L1 and L2 default to
        // "0" and both alignments default to "中心".
        this.SetPropertyValue("W2(横)", @params.GetString("W2", "0"));

        this.SetPropertyValue("H2(縦)", @params.GetString("H2", "0"));

        this.SetPropertyValue("L1(長さ)", @params.GetString("L1", "0"));

        this.SetPropertyValue("L2(長さ)", @params.GetString("L2", "0"));

        this.SetPropertyValue("揃え(横)", @params.GetString("揃え(横)", "中心"));

        this.SetPropertyValue("OffsetX", @params.GetString("OffsetX", "0"));

        this.SetPropertyValue("揃え(縦)", @params.GetString("揃え(縦)", "中心"));

        this.SetPropertyValue("OffsetY", @params.GetString("OffsetY", "0"));
      }
      else if (IsWeatherCover())
      {
        // Resolves the translated parameter names the same way the getter does. A missing list
        // returns before SetChainedItem, so nothing is written for this kind.
        var parts = GetPartsIDLanguage();
        var partsTranslate = ValleLia.Application.get_ValueLists(parts)["PartsTranslate"];
        if (partsTranslate == null)
        {
          GC.KeepAlive(this);
          return;
        }

        var WidthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width");
        SetParametricValue(WidthName, @params.GetString("W(幅)", "200"));
        var HeightName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height");
        SetParametricValue(HeightName, @params.GetString("H(高さ)", "200"));
        var DepthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Depth");
        SetParametricValue(DepthName, @params.GetString("D(厚み)", "150"));
        var LengthName = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Length");
        SetParametricValue(LengthName, @params.GetString("L(カット部の高さ)", "60"));
        var Width2Name = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width2");
        SetParametricValue(Width2Name, @params.GetString("W2(外枠の幅)", "250"));
        var Height2Name = partsTranslate.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height2");
        SetParametricValue(Height2Name, @params.GetString("H2(外枠の高さ)", "250"));

        // Width and height are also copied into the ChainedSize_1 duct parameters with the same
        // defaults (200), so the chained size follows the cover's width and height.
        SetParameter("ChainedSize_1_DuctW", @params.GetString("W(幅)", "200"));
        SetParameter("ChainedSize_1_DuctH", @params.GetString("H(高さ)", "200"));
      }
      // Runs after all property writes so it sees the final values.
      SetChainedItem();
    }


    /// <summary>
    /// 外部アプリケーションに渡すパラメータを取得
    /// </summary>
    /// <param name="params">パラメータを格納するリスト</param>
    public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
    {
      // Appends entries in a fixed order. SD is always "Single" or "Double" from IsSingle for the
      // given viewport. SE is added only when the supply/exhaust value is non-empty.
      string @string;
      double deg;
      @params.Add(Tuple.Create("PartsID", this.PartsID.FullID));
      @params.Add(Tuple.Create("Layer", this.LayerName));
      // "0.##" keeps at most two decimals, so Z = 1200.5 gives "1200.5" and Z = 3.14159 gives
      // "3.14".
      @params.Add(Tuple.Create("Height", this.BasePoint.Z.ToString("0.##")));
      @params.Add(Tuple.Create("Floor", this.BaseFloorName));
      if (IsSingle(viewportID))
      {
        @params.Add(Tuple.Create("SD", ("Single")));
      }
      else
      {
        @params.Add(Tuple.Create("SD", ("Double")));
      }
      @string = this.GetPropertyValue("給排の区別");
      if (!string.IsNullOrEmpty(@string))
      {
        @params.Add(Tuple.Create("SE", @string));
      }
      Point zvector = Point.ZVector;
      // Rotate is added only when the part's normal is near the Z axis, for example a direction
      // angle of 45.678 becomes "45.68". Parts facing elsewhere get no Rotate entry.
      if (this.Normal.IsNear(zvector))
      {
        deg = this.Vector.AngleXY();
        @params.Add(Tuple.Create("Rotate", deg.ToString("0.##")));
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns the point on the line from farPoint through nearPoint where it meets a circle of the
    /// given radius around the alignment point. Each hit is projected onto the line: with farPoint
    /// (0,0,0), nearPoint (10,0,0) and a hit at (7,1,0), the component along (1,0,0) is 7, giving
    /// (7,0,0).
    /// </summary>
    private Point GetCircleConnectPoint(Point farPoint, Point nearPoint, double radius, bool singleLineMode)
    {
      PointArray pointArray;
      Point point = nearPoint - farPoint;
      Point unitVector = point.UnitVector();
      Circle circle = new Circle
      {
        Center = base.PartsAlignmentInfo.Point,
        Normal = base.PartsAlignmentInfo.Normal,
        Vector = base.PartsAlignmentInfo.Vector,
        Radius = radius
      };
      pointArray = circle.GetCrossPoint(farPoint, nearPoint);
      if (pointArray != null && pointArray.Count != 0)
      {
        if (pointArray.Count == 1)
        {
          Point point1 = pointArray[0] - farPoint;
          Point point2 = unitVector * point1.ComponentsOfVector(unitVector);
          Point point3 = farPoint + point2;

          GC.KeepAlive(this);
          return point3;
        }
        Point item = pointArray[0];
        Point point4 = pointArray[1];
        // With two crossings, the one nearer farPoint is used, which is the first boundary met
        // when coming from that side.
        if (farPoint.Distance(item) < farPoint.Distance(point4))
        {
          Point item1 = pointArray[0] - farPoint;
          Point point5 = unitVector * item1.ComponentsOfVector(unitVector);
          Point point6 = farPoint + point5;

          GC.KeepAlive(this);
          return point6;
        }
        Point point7 = pointArray[1] - farPoint;
        Point point8 = unitVector * point7.ComponentsOfVector(unitVector);
        Point point9 = farPoint + point8;

        GC.KeepAlive(this);
        return point9;
      }
      // In single-line mode a miss projects the alignment point onto the line, which ends any
      // retry.
      if (singleLineMode)
      {
        Point point10 = base.PartsAlignmentInfo.Point - farPoint;
        Point point11 = unitVector * point10.ComponentsOfVector(unitVector);
        Point point12 = farPoint + point11;

        GC.KeepAlive(this);
        return point12;
      }

      GC.KeepAlive(this);
      // On a miss outside single-line mode, the method retries once with a line ending at
      // BasePoint and starting 10000 units out along the original direction. Passing true stops
      // any further recursion.
      return this.GetCircleConnectPoint(BasePoint + (unitVector * 10000), BasePoint, radius, true);
    }


    /// <summary>
    /// Rectangle version of the circle helper. It also returns through vector a unit direction from
    /// the hit edge's midpoint toward the rectangle centre, mapped back out of the plane, or the
    /// line direction when nothing is hit.
    /// </summary>
    private Point GetRectangleConnectPoint(Point farPoint, Point nearPoint, double width, double height, bool singleLineMode, ref Point vector)
    {
      PointArray item;
      int edgeIndex;
      Point point = nearPoint - farPoint;
      Point unitVector = point.UnitVector();
      Rectangle rectangle = new Rectangle()
      {
        Center = base.PartsAlignmentInfo.Point,
        Normal = base.PartsAlignmentInfo.Normal,
        Vector = base.PartsAlignmentInfo.Vector,
        Height = height,
        Width = width
      };
      // Both points and the rectangle are moved into the alignment plane so the edge crossings can
      // be tested in XY.
      Matrix matrix = Matrix.ToPlane(base.PartsAlignmentInfo.Normal, base.PartsAlignmentInfo.Vector);
      Point point1 = farPoint * matrix;
      Point point2 = nearPoint * matrix;
      PointArray pointArray = new PointArray();
      PointArray pointArrays = new PointArray();
      rectangle.op_MultiplicationAssignment(matrix);
      edgeIndex = 0;
      // Checks edges 0 to 3 and stops at two crossings or after the fourth edge. A crossing counts
      // only if it lies within the edge, and each crossing is paired by index with its edge's
      // inward direction.
      while (pointArray.Count < 2)
      {
        Line edgeLine = rectangle.get_EdgeLine(edgeIndex);
        Point point3 = new Point();
        if (edgeLine.GetCrossPointXY(point1, point2, ref point3) && edgeLine.IsOnLineXY(point3))
        {
          pointArray.Add(point3);
          Point middle = edgeLine.Middle;
          Point center = rectangle.Center - middle;
          Point point4 = center.UnitVector();
          pointArrays.Add(point4);
        }
        edgeIndex++;
        if (edgeIndex >= 4)
        {
          break;
        }
      }
      if (pointArray.Count == 0)
      {
        if (singleLineMode)
        {
          vector = unitVector;
          Point point5 = base.PartsAlignmentInfo.Point - farPoint;
          Point point6 = unitVector * point5.ComponentsOfVector(unitVector);
          Point point7 = farPoint + point6;

          GC.KeepAlive(this);
          return point7;
        }
        Point basePoint = BasePoint;
        Point point8 = BasePoint + (unitVector * 10000);

        GC.KeepAlive(this);
        return GetRectangleConnectPoint(point8, basePoint, width, height, true, ref vector);
      }
      // Crossings were found in plane coordinates, so the hit and its edge direction are mapped
      // back with FromPlane before being projected onto the original line.
      Matrix matrix1 = Matrix.FromPlane(base.PartsAlignmentInfo.Normal, base.PartsAlignmentInfo.Vector);
      if (pointArray.Count == 1)
      {
        Point item1 = pointArrays[0] * matrix1;
        vector = item1;
        Point item2 = pointArray[0] * matrix1 - farPoint;
        Point point9 = unitVector * item2.ComponentsOfVector(unitVector);
        Point point10 = farPoint + point9;

        GC.KeepAlive(this);
        return point10;
      }
      Point point11 = pointArray[0];
      Point item3 = pointArray[1];
      // The nearer crossing is chosen by distance from farPoint in plane coordinates, the same
      // rule as the circle helper.
      if (point1.Distance(point11) < point1.Distance(item3))
      {
        Point item4 = pointArrays[0] * matrix1;
        vector = item4;
        Point item5 = pointArray[0] * matrix1 - farPoint;
        Point point12 = unitVector * item5.ComponentsOfVector(unitVector);
        Point point13 = farPoint + point12;

        GC.KeepAlive(this);
        return point13;
      }
      Point item6 = pointArrays[1] * matrix1;
      vector = item6;
      Point item7 = pointArray[1] * matrix1 - farPoint;
      Point point14 = unitVector * item7.ComponentsOfVector(unitVector);
      Point item8 = farPoint + point14;

      GC.KeepAlive(this);
      return item8;
    }

  }
}
